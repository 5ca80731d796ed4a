/*
 * Keeps the port lists of UGO records in Globals.UgoList consistent with the names of the lines
 * connected to them, across drawings that may be active, open in the background or closed on disk.
 * UpdateCascadeUgoAndLines starts at one UGO and walks its branches. It renames every line
 * segment, re-paths the child UGOs it reaches, updates their ports through UgoSetPortByLineName
 * and UgoUpdatePath, and calls itself for child UGOs that are not master for the branch type.
 * CanChangeUgo only checks whether a line name can go on a port, while UgoSetPortByHandle writes
 * it, and both count ports of a type so that line number n matches the n-th such port. Port lists
 * are stored as XML fragments that are wrapped in a ports element before parsing. They are written
 * back, with IsChanged set, only when their text changes, and the cascade also uses IsChanged as a
 * visited mark.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.IO;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal.Calculator;
using OpenXmlPowerTools;
using static System.Collections.Specialized.BitVector32;
using IdAndClass;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// Renames the line segments of every branch whose main UGO is this UGO and carries the new
        /// names and path into the UGOs, units, risers and breaks at the segment ends. The caller's
        /// XmlDocument is reused as scratch space throughout, and so is every method this one calls
        /// with it.
        /// </summary>
        public static void UpdateCascadeUgoAndLines(XmlDocument docxml, string UgoHandle, string MainPath, string line_type, string OldLineName, string NewLineName)
        {
            UgoRecord Item;
            XmlNode root;
            string RadioSlave, radiochannel;
            // List.Find returns the first record with this handle. An unknown handle ends the
            // method before the radio step at the end.
            Item = Globals.UgoList.Find(delegate (UgoRecord Temp)
            {
                return Temp.Handle == UgoHandle;
            });

            if (Item == null)
                return;

            // A UGO with no master types renames nothing and goes straight to the radio step
            // below.
            if (Item.master_types != "")
            {

                List<CabelRecord> Lines = new List<CabelRecord>();
                foreach (CabelRecord cabel in Globals.LineList)
                {
                    // Lines of the type passed in are left out. In a recursive call this is the
                    // branch type that led here, so the child does not walk back along it and
                    // follows its other types.
                    if (cabel.type != line_type)
                    {
                        if (!((cabel.StartPoint == Item.Position) ||
                          (cabel.EndPoint == Item.Position)))
                            continue;
                        Lines.Add(cabel);
                    }
                }

                // Distinct line names with their type; if two touching lines share a name, the
                // type of the first one in LineList is kept.
                Dictionary<string, string> new_line = new Dictionary<string, string>();
                foreach (CabelRecord cab in Lines)
                {
                    if (!new_line.ContainsKey(cab.lsName))
                        new_line.Add(cab.lsName, cab.type);
                }

                List<StructBranch> Branchs = new List<StructBranch>();
                foreach (var chtype in new_line)
                {
                    StructBranch newBranch = new StructBranch();
                    newBranch.LineType = chtype.Value;
                    // Each name/type pair becomes a branch: its segments, found from this UGO's
                    // drawing and position, and the handle of its main UGO.
                    newBranch.Segments = BaseUtils.GetListOfSegments(Item.DwgID, Globals.SEARCH_ALL, Item.Position, Item.Position, chtype.Value, chtype.Key);
                    newBranch.MainUgoHandle = LinkObjects.GetMainUgo(chtype.Value, newBranch.Segments);

                    // A branch owned by another main UGO is dropped; one with an empty main handle
                    // is kept here but is stopped by the handle check below.
                    if (newBranch.MainUgoHandle != "" && newBranch.MainUgoHandle != Item.Handle)
                    {
                        newBranch = null;
                        continue;
                    }
                    Branchs.Add(newBranch);
                }

                foreach (StructBranch Branch in Branchs)
                {
                    string InputPath = "";
                    UgoRecord UgoMain = Globals.UgoList.Find(delegate (UgoRecord Temp)
                    {
                        return Temp.Handle == Branch.MainUgoHandle;
                    });
                    // Only branches whose main UGO is this very UGO get past this point.
                    if (Branch.MainUgoHandle != Item.Handle)
                        continue;

                    if (UgoMain != null)
                    {
                        InputPath = "";

                        // The path handed down is the main UGO's path plus its position number,
                        // e.g. Path "A1" and PositNumber "3" give "A1.3", while an empty Path
                        // gives just "3".
                        if (UgoMain.Path.Length == 0)
                            InputPath = UgoMain.PositNumber;
                        else if (UgoMain.Path.Length > 0)
                            InputPath = UgoMain.Path + "." + UgoMain.PositNumber;
                    }
                    else
                    {
                        InputPath = MainPath;
                    }

                    // Each segment is looked up again in LineList so the global record, not the
                    // copy returned for the branch, is the one that gets edited.
                    foreach (CabelRecord Seg in Branch.Segments)
                    {
                        CabelRecord Line = Globals.LineList.Find(delegate (CabelRecord Temp)
                        {
                            return Temp.Handle == Seg.Handle;
                        });
                        if (Line == null)
                            continue;

                        // Segments already flagged as changed are skipped, so a segment that an
                        // earlier step or recursive call renamed is not renamed twice.
                        if (Line.IsChanged)
                            continue;
                        // LoadXml replaces the shared document's content, so every value needed
                        // from a line's XML is read into locals before the next call that reloads
                        // docxml.
                        docxml.LoadXml(Line.XmlContent);
                        XmlNode docroot = docxml.DocumentElement;
                        string old_name = XmlUtils.GetAttributValue(docroot, "line_name", "");

                        string newLineName = old_name;
                        if (UgoMain != null)
                        {
                            // On a main UGO with an empty position number, a line whose name is
                            // exactly OldLineName takes NewLineName verbatim. Every other name is
                            // split into acronym and line number and rebuilt with the main UGO's
                            // path and position number.
                            if (UgoMain.PositNumber == "" && old_name == OldLineName)
                            {
                                newLineName = NewLineName;
                            }
                            else
                            {
                                StructLineName strLocal = LineUtils.DecodeLineName(old_name);
                                newLineName = LineUtils.GetLineName(UgoMain.Path, UgoMain.PositNumber, strLocal.Acronym, strLocal.Line_number);
                            }
                        }
                        else
                        {
                            // With no main UGO record, the name is rebuilt from the caller's
                            // MainPath and an empty position number.
                            StructLineName strLocal = LineUtils.DecodeLineName(old_name);
                            newLineName = LineUtils.GetLineName(MainPath, "", strLocal.Acronym, strLocal.Line_number);
                        }
                        Line.lsName = newLineName;

                        Line.Path = InputPath;
                        // The flag is set before neighbours are handled and recursion starts, so
                        // nested calls that meet this segment skip it.
                        Line.IsChanged = true;
                        foreach (UgoRecord Ugo in Globals.UgoList)
                        {
                            // Only UGOs sitting on either end of the renamed segment, in the same
                            // drawing and not yet changed, are considered.
                            if (!((Ugo.Position == Line.StartPoint) || (Ugo.Position == Line.EndPoint)))
                                continue;

                            if (Ugo.DwgID == Line.DwgID)
                            {
                                if (Ugo.IsChanged == false)
                                {
                                    // The main UGO itself is not touched. Of the others, only
                                    // direct children of the main UGO are updated, and simple
                                    // positions are left alone.
                                    if (Ugo.Handle != Branch.MainUgoHandle)
                                    {
                                        if (Ugo.ParentHandle != Branch.MainUgoHandle)
                                            continue;
                                        if (Ugo.PositType == Globals.SimplePositionType)
                                            continue;

                                        // The child's stored path and position name are read from
                                        // its own XML before the calls below reload the shared
                                        // document.
                                        docxml.LoadXml(Ugo.XmlContent);
                                        XmlNode docroot2 = docxml.DocumentElement;
                                        string ugoPath = XmlUtils.GetAttributValue(docroot2, "path", "");

                                        string ugoNewPositName = XmlUtils.GetAttributValue(docroot2, "position_name", "");
                                        // The new position name is built from the handed-down
                                        // path, the limber number taken from the current position
                                        // name, and the record's type, acronym, number, address
                                        // count and self number.
                                        string limberNumber = UgoUtils.GetLineLimbersFromUgo(ugoNewPositName);
                                        string newPositName = UgoUtils.GetUgoName(InputPath, limberNumber, Ugo.PositType, Ugo.Acronym, Ugo.PositNumber, Ugo.address_count, Ugo.self_number);
                                        Ugo.PositName = newPositName;

                                        Ugo.Path = InputPath;

                                        string RadioSlave_2 = XmlUtils.GetAttributValue(docroot2, "RadioSlave", "");
                                        if (RadioSlave_2.Split(';').Count() > 0)
                                        {
                                            // A child with a RadioSlave value other than "" or ";"
                                            // is passed to UpdateBeforeCascade, keyed by its
                                            // handle, with its two parent handles joined by ';'.
                                            if (RadioSlave_2 != "" && RadioSlave_2 != ";")
                                                LinkObjects.UpdateBeforeCascade(new Dictionary<string, string>
                                                {
                                                    { XmlUtils.GetAttributValue(docroot2, "handle", ""), XmlUtils.GetAttributValue(docroot2, "parent_handle", "") + ";" + XmlUtils.GetAttributValue(docroot2, "parent_handle_2", "") }
                                                }, null);
                                        }
                                        // Marks the child so later steps of the cascade do not
                                        // update it again.
                                        Ugo.IsChanged = true;

                                        // Renames the child's port entry for this line from the
                                        // segment's old name to its new one, and may clear it,
                                        // depending on which lines with those names still exist.
                                        UgoSetPortByLineName(docxml, Ugo.Handle, Line.type, old_name, newLineName);

                                        // Port names are rebuilt only when the child's stored path
                                        // differs from the path it now takes.
                                        if (ugoPath != InputPath)
                                        {
                                            UgoUpdatePath(Ugo.Handle); //change UGO.Ports - Lines from main
                                        }
                                        // A child that is master for the branch type ends the walk
                                        // there. Otherwise the cascade continues from the child
                                        // with the new path, the branch type to skip, and the
                                        // original old and new names.
                                        bool UgoIsMainStructType = XmlUtils.IsMasterType(Ugo.master_types, Branch.LineType);
                                        if (!UgoIsMainStructType)
                                            UpdateCascadeUgoAndLines(docxml, Ugo.Handle, InputPath, Branch.LineType, OldLineName, NewLineName);
                                    }
                                }
                            }
                        }

                        // Units, risers and breaks on either end of the segment in the same
                        // drawing, if not yet changed, have their link text moved from the old
                        // name to the new one.
                        foreach (UnitRecord unitItem in Globals.UnitList)
                        {
                            if (!((unitItem.Position == Line.StartPoint) || (unitItem.Position == Line.EndPoint)))
                                continue;


                            if (unitItem.DwgID == Line.DwgID)
                            {
                                if (unitItem.IsChanged == false)
                                    LinkObjects.EditUnitLink(unitItem.DwgID, unitItem.Position, old_name, newLineName);
                            }
                        }

                        foreach (RiserRecord Riser in Globals.RiserList)
                        {
                            if (!((Riser.Position == Line.StartPoint) || (Riser.Position == Line.EndPoint)))
                                continue;

                            if (Riser.DwgID == Line.DwgID)
                            {
                                if (Riser.IsChanged == false)
                                    LinkObjects.EditRiserLink(Riser.DwgID, Riser.Position, old_name, newLineName);
                            }
                        }
                        foreach (BreakRecord Break in Globals.BreakList)
                        {
                            if (!((Break.Position == Line.StartPoint) || (Break.Position == Line.EndPoint)))
                                continue;

                            if (Break.DwgID == Line.DwgID)
                            {
                                if (Break.IsChanged == false)
                                    LinkObjects.EditBreakLink(Break.DwgID, Break.Position, old_name, newLineName);
                            }
                        }
                    }
                }
            }
            // Runs for every UGO that was found, including those with no master types. It reloads
            // the UGO's XML because the steps above replaced the shared document's content.
            docxml.LoadXml(Item.XmlContent);

            root = docxml.DocumentElement;
            RadioSlave = XmlUtils.GetAttributValue(root, "RadioSlave", "");
            radiochannel = XmlUtils.GetAttributValue(root, "radiochannel", "");
            // At least one ';' is needed, e.g. "a;b" splits into 2 parts and qualifies while "a"
            // or "" give 1. The UGO is then passed to UpdateBeforeCascade unless its radio channel
            // is "none".
            if (RadioSlave.Split(';').Count() > 1 && radiochannel != "none")
            {
                UpdateBeforeCascade(new Dictionary<string, string>
                       {
                            { Item.Handle, Item.ParentHandle + ";" + Item.ParentHandle2 }
                       }, null);
            }
        }

        /// <summary>
        /// Rebuilds the main-device line names in a UGO's port list from its current Path and
        /// PositNumber, keeping each name's acronym and line number.
        /// </summary>
        public static void UgoUpdatePath(string UgoHandle)
        {
            UgoRecord Item = Globals.UgoList.Find(delegate (UgoRecord Temp)
            {
                return Temp.Handle == UgoHandle;
            });

            if (Item == null)
                return;

            if (Item.Ports == null || Item.Ports == "")
                return;

            XmlDocument dX = new XmlDocument();
            // Ports holds sibling port elements with no single root; the wrapper makes it one
            // document, and InnerXml later gives back the fragment without it.
            dX.LoadXml("<ports>" + Item.Ports + "</ports>");

            XmlNode docroot = dX.DocumentElement;

            if (docroot != null)
            {
                // The text before editing is kept so the record is only written back and flagged
                // when something really changed.
                string oldText = docroot.InnerXml;

                XmlNodeList ports = docroot.SelectNodes("//port");

                foreach (XmlNode port in ports)
                {
                    string line_name = XmlUtils.GetAttributValue(port, "line_name", "");

                    // Ports without a line name have nothing to rebuild.
                    if (line_name == "")
                        continue;

                    bool isChangePath = false;

                    string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "");
                    //supported_type массив
                    string[] supported_typesArray = supported_types.Split(';');

                    // With a non-empty Path, a port is handled only if one of its supported types
                    // is a master type of this UGO. With an empty Path, every named port is
                    // handled.
                    if (Item.Path != "")
                    {
                        foreach (string supported_type in supported_typesArray)
                            if (XmlUtils.IsMasterType(Item.master_types, supported_type))
                            {
                                isChangePath = true;
                                break;
                            }

                        if (!isChangePath)
                            continue;
                    }

                    if(line_name.IndexOf(";") < 0)
                    {
                        // A single name that is not from a main device stays as it is.
                        if (LineUtils.IsLineFromMain(line_name))
                        {
                            StructLineName strStruct = LineUtils.DecodeLineName(line_name);
                            string newLineName = LineUtils.GetLineName(Item.Path, Item.PositNumber, strStruct.Acronym, strStruct.Line_number);
                            // The attribute is written only when the rebuilt name differs.
                            if (line_name != newLineName)
                            {
                                XmlUtils.SetAttributValue(port, "line_name", newLineName);
                            }
                        }
                    }
                    else
                    {
                        // In a list, names from the main device are renamed; the other names are
                        // kept as they are.
                        List<string> lineNameList = new List<string>();
                        //line_name массив
                        string[] line_nameArray = line_name.Split(';');
                        //замена для <port line_name="R0.3:3)12;R0.3:3)14"
                        if(line_nameArray.Length>0)
                        {
                            // Each entry of the list is rebuilt or kept in its original order.
                            for (int i=0;i< line_nameArray.Length;i++)
                                if (LineUtils.IsLineFromMain(line_nameArray[i]))
                                {
                                    string options = line_nameArray[i];
                                    StructLineName strStruct = LineUtils.DecodeLineName(options);
                                    string newLineName = LineUtils.GetLineName(Item.Path, Item.PositNumber, strStruct.Acronym, strStruct.Line_number);
                                    lineNameList.Add(newLineName);
                                }
                                else
                                    lineNameList.Add(line_nameArray[i]);

                        }
                        // Rejoins the entries and drops empty ones, e.g. "A;;B" becomes "A;B", so
                        // the port text can change even when no name was rebuilt.
                        string line_nameNew = "";
                        foreach(string ss in lineNameList)
                        {
                            if (ss != "")
                            {
                                if (line_nameNew == "") line_nameNew = ss;
                                else line_nameNew = line_nameNew + ";" + ss;
                            }
                        }
                        if (line_name != line_nameNew)
                        {
                            XmlUtils.SetAttributValue(port, "line_name", line_nameNew);
                        }


                    }
                }
                // Only a changed port list is stored back, and only then is the UGO flagged as
                // changed.
                if (docroot.InnerXml != oldText)
                {
                    Item.Ports = docroot.InnerXml;
                    Item.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Checks, without editing anything, whether NewLineName of LineType can be placed on a
        /// port of the UGO. An unknown UGO gives false, a name not from a main device gives true,
        /// and otherwise the first port that qualifies decides.
        /// </summary>
        public static bool CanChangeUgo(string UgoHandle, string LineType, string NewLineName)
        {
            bool result = false;
            UgoRecord Item = Globals.UgoList.Find(delegate (UgoRecord Temp)
            {
                return Temp.Handle == UgoHandle;
            });

            if (Item == null)
                return result;

            XmlDocument dX = new XmlDocument();
            dX.LoadXml(Item.XmlContent);

            XmlNode docroot = dX.DocumentElement;

            if (docroot != null)
            {
                // The master types are read from the UGO's XML here, not from the record's
                // master_types field.
                string uMasterType = BaseUtils.Find_Master_Types(docroot);
                string uID = XmlUtils.GetAttributValue(docroot, "id", "");
                bool uIsMasterType = XmlUtils.IsMasterType(uMasterType, LineType);

                // The line number of the new name as text, compared below with port counters and
                // with the numbers of existing names.
                string newLineNumber = LineUtils.GetLineNumberFromName(NewLineName, "1");

                XmlNodeList ports = docroot.SelectNodes("//port");

                if (!LineUtils.IsLineFromMain(NewLineName))
                    result = true;
                else
                {
                    int i = 1;
                    bool canChange = false;
                    bool newLineFind = false;
                    XmlNode portOldName = null;
                    try
                    {
                        // The XPath matches only a port whose whole line_name equals the new name,
                        // not a list that contains it. A quote in the name makes the expression
                        // invalid, and the catch leaves the result null.
                        portOldName = docroot.SelectSingleNode("//port[@line_name='" + NewLineName + "']");
                    }
                    catch (System.Exception)
                    {
                    }

                    // If a port already carries the name, only that port can be chosen below.
                    if (portOldName != null)
                        newLineFind = true;

                    foreach (XmlNode port in ports)
                    {
                        string uLineName = XmlUtils.GetAttributValue(port, "line_name", ""); ;

                        //Значение каждого провода по умолчанию
                        StructCabel defCabel = XmlUtils.GetDefaultDataCabel(uID, LineType);

                        string multiLine = "";
                        if (port.SelectSingleNode(".//supported_type") != null && port.SelectSingleNode(".//supported_type").Attributes["multiline"] != null &&
                             port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value != null && port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value == "true")
                            multiLine = "1";

                        string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "");
                        //supported_type массив //p k -- типа провода
                        string[] supported_typesArray = supported_types.Split(';');

                        if (newLineFind)
                        {
                            if (uLineName == NewLineName)
                                canChange = true;
                        }
                        else
                            foreach (string supported_type in supported_typesArray)
                            {
                                // i counts supported-type entries equal to LineType, port by port.
                                // E.g. with newLineNumber "2" and two ports of that type both
                                // holding main-device names, the first fails at i=1 and the second
                                // is chosen at i=2.
                                if (supported_type == LineType)
                                {
                                    // An empty port of the right type can always be chosen.
                                    if (uLineName == "")
                                    {
                                        canChange = true;
                                        break;
                                    }
                                    else
                                    {
                                        // i counts ports of this type, so line number n matches
                                        // the n-th such port.
                                        if (i.ToString() == newLineNumber)
                                        {
                                            canChange = true;
                                            break;
                                        }
                                        else if (LineUtils.IsLineFromMain(NewLineName) && !LineUtils.IsLineFromMain(uLineName) ||
                                                !LineUtils.IsLineFromMain(NewLineName) && LineUtils.IsLineFromMain(uLineName))
                                        {
                                            // NewLineName is from a main device in this branch, so
                                            // this accepts a port whose current name is not from
                                            // one.
                                            canChange = true;
                                            break;
                                        }
                                    }
                                    // Reached only when this entry did not choose the port, so the
                                    // counter advances to the next port of the type.
                                    i = i + 1;
                                }
                            }

                        // The first port that can be chosen ends the loop on every path below, so
                        // its contents alone set the result.
                        if (canChange)
                        {
                            if (uIsMasterType)
                            {
                                // On a master UGO, the chosen port must be empty or already hold
                                // exactly the new name; anything else gives false.
                                if (!(uLineName == "" || uLineName == NewLineName))
                                    break;

                                result = true;
                                break;
                            }
                            else
                            {
                                // On a non-master UGO, an empty chosen port accepts the name.
                                if (uLineName == "") { result = true; break; }

                                if (uLineName.IndexOf(";") < 0)
                                {
                                    string portLinenumber = LineUtils.GetLineNumberFromName(uLineName, "1");
                                    // A single main-device name blocks the port only if its number
                                    // differs, e.g. a port name with number "3" rejects a new name
                                    // with number "2", while a name not from a main device is
                                    // accepted.
                                    if (LineUtils.IsLineFromMain(uLineName) && portLinenumber != newLineNumber)
                                        break;
                                    result = true;
                                    break;
                                }
                                else
                                {
                                    // For a list, the port accepts the name only if one
                                    // main-device entry has the same line number. If none does,
                                    // the break below leaves result false.
                                    string[] portOldNameArray_1 = uLineName.Split(';');
                                    foreach (string ss in portOldNameArray_1)
                                        if (LineUtils.IsLineFromMain(ss))
                                        {
                                            // The number is read from this entry of the list.
                                            string portLinenumber = LineUtils.GetLineNumberFromName(ss, "1");
                                            if (portLinenumber == newLineNumber)
                                            {
                                                result = true;
                                                // The goto leaves both the entry loop and the port
                                                // loop at once.
                                                goto exitLable;
                                            }
                                        }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        exitLable:
            return result;
        }

        /// <summary>
        /// Replaces OldName with NewName in the UGO's port list after checking, drawing by drawing,
        /// which connected lines with either name still exist. Line objects that are already erased
        /// are deleted by handle. Depending on what remains, the port is renamed, cleared or left
        /// unchanged.
        /// </summary>
        public static void UgoSetPortByLineName(XmlDocument docxml, string UgoHandle, string LineType, string OldName, string NewName)
        {
            UgoRecord Item = Globals.UgoList.Find(delegate (UgoRecord Temp)
            {
                return Temp.Handle == UgoHandle;
            });

            if (Item == null)
                return;

            // A UGO with no port list has nothing to rename.
            if (Item.Ports == null || Item.Ports == "")
                return;

            // Lines gathers records whose object was erased and then deleted. Lines_other gathers
            // those still present, and its count drives the decisions after the loop.
            List<CabelRecord> Lines = new List<CabelRecord>();
            List<CabelRecord> Lines_other = new List<CabelRecord>();


            foreach (CabelRecord cabel in Globals.LineList)
            {
                // Only lines ending on the UGO, in its drawing, and carrying the old or the new
                // name are checked.
                if (!((cabel.StartPoint == Item.Position) || (cabel.EndPoint == Item.Position)))
                    continue;

                if (cabel.DwgID == Item.DwgID)
                {
                    if (!(cabel.lsName == OldName || cabel.lsName == NewName))
                        continue;

                    Document curdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Document doc_a = null; //nado obyavit null
                    // The line's DwgID is used as the drawing name to find an open document; null
                    // means the drawing is not open.
                    doc_a = BaseUtils.FindAcadDocByName(cabel.DwgID);

                    if (doc_a != null)
                    {
                        // The active document and any other open document go through the same
                        // steps. Both are locked before the transaction starts.
                        if (doc_a.Name == curdoc.Name)
                        {
                            using (doc_a.LockDocument())
                                using (Transaction tr = doc_a.Database.TransactionManager.StartTransaction())
                            {
                                bool commit = true;
                                try
                                {
                                    ObjectId id = BaseUtils.GetObjectIDByHandle(doc_a.Database, cabel.Handle);

                                    // A handle that resolves to an erased object means the line is
                                    // gone, so its entry is deleted and the record is counted as
                                    // removed.
                                    if (id.IsErased)
                                    {
                                        LinkObjects.DeleteObjectByHandle(doc_a.Database, tr, cabel.Handle);
                                        Lines.Add(cabel);
                                    }
                                    else
                                        Lines_other.Add(cabel);
                                }
                                catch
                                {
                                    // Any exception aborts the transaction so nothing partial is
                                    // committed, and the record lands in neither list.
                                    commit = false;
                                }

                                if (commit)
                                    tr.Commit();
                                else
                                    tr.Abort();
                            }

                            // Skips the branches for background and closed drawings.
                            continue;
                        }
                        using (doc_a.LockDocument())
                            using (Transaction tr = doc_a.Database.TransactionManager.StartTransaction())
                        {
                            bool commit = true;
                            try
                            {
                                ObjectId id = BaseUtils.GetObjectIDByHandle(doc_a.Database, cabel.Handle);

                                if (id.IsErased)
                                {
                                    LinkObjects.DeleteObjectByHandle(doc_a.Database, tr, cabel.Handle);
                                    Lines.Add(cabel);
                                }
                                else
                                    Lines_other.Add(cabel);
                            }
                            catch
                            {
                                commit = false;
                            }

                            if (commit)
                                tr.Commit();
                            else
                                tr.Abort();
                        }
                        continue;
                    }

                    // A drawing that is not open is read into a side database with no document and
                    // written back to the same file afterwards.
                    using (Database db = new Database(false, true))
                    {
                        db.ReadDwgFile(cabel.DwgID, FileOpenMode.OpenForReadAndAllShare, false, "");
                        // CloseInput(true) loads the whole file into memory, which lets SaveAs
                        // below overwrite the file it was read from.
                        db.CloseInput(true);

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            bool commit = true;
                            try
                            {
                                ObjectId id1 = BaseUtils.GetObjectIDByHandle(db, cabel.Handle);

                                if (id1.IsErased)
                                {
                                    LinkObjects.DeleteObjectByHandle(db, tr, cabel.Handle);
                                    Lines.Add(cabel);
                                }
                                else
                                    Lines_other.Add(cabel);
                            }
                            catch
                            {
                                commit = false;
                            }

                            if (commit)
                                tr.Commit();
                            else
                                tr.Abort();
                        }

                        // The file is saved whether the transaction was committed or aborted.
                        db.SaveAs(cabel.DwgID, Globals.DwgVersionTelrovex);
                    }
                }
            }

            // Clearing is refused while a line with either name still exists, so the port keeps
            // its name.
            if (NewName == "" && Lines_other.Count > 0)
                return;

            // With no remaining line, NewName is emptied and the entry for OldName is removed from
            // the port instead of renamed.
            if (Lines_other.Count == 0)
                NewName = "";

            string uMasterType = Item.master_types;
            bool uIsMasterType = XmlUtils.IsMasterType(uMasterType, LineType);

            // A port on a master UGO for this type is never renamed to a non-empty name; clearing
            // it still goes ahead.
            if (NewName != "" & uIsMasterType)
                return;

            if (OldName != "")
            {
                // docxml is reloaded with the wrapped port list, replacing whatever the caller
                // last loaded into it.
                docxml.LoadXml("<ports>" + Item.Ports + "</ports>");

                XmlNode docroot = docxml.DocumentElement;

                if (docroot == null)
                    return;

                string oldText = docroot.InnerXml;

                XmlNodeList ports = docroot.SelectNodes("//port");

                // Only the first port whose text changes is edited; the loop stops after it.
                bool finded = false;

                foreach (XmlNode port in ports)
                {
                    if (finded)
                        break;

                    string line_name = XmlUtils.GetAttributValue(port, "line_name", "");

                    if (line_name.IndexOf(";") < 0)
                    {
                        // A single exact match is replaced; with an empty NewName the port becomes
                        // unnamed.
                        if (line_name == OldName)
                        {
                            XmlUtils.SetAttributValue(port, "line_name", NewName);
                            finded = true;
                        }
                    }
                    else
                    {
                        // Every list entry equal to OldName is replaced, not just the first.
                        string[] portOldNameArray = line_name.Split(';');

                        if (portOldNameArray.Length > 0)
                        {
                            for (int i = 0; i < portOldNameArray.Length; i++)
                            {
                                if (portOldNameArray[i] == OldName)
                                    portOldNameArray[i] = NewName;
                            }
                        }

                        // Rejoining drops empty entries, so clearing removes the entry, e.g. "A;B"
                        // with OldName "B" and NewName "" becomes "A".
                        string line_nameNew = "";

                        foreach (string ss in portOldNameArray)
                        {
                            if (ss != "")
                            {
                                if (line_nameNew == "") line_nameNew = ss;
                                else line_nameNew = line_nameNew + ";" + ss;
                            }
                        }

                        // A list port counts as found only when its text actually changed.
                        if (line_name != line_nameNew)
                        {
                            XmlUtils.SetAttributValue(port, "line_name", line_nameNew);
                            finded = true;
                        }
                    }

                }
                // The record is written back and flagged only when the port list text differs from
                // what was loaded.
                if (docroot.InnerXml != oldText)
                {
                    Item.Ports = docroot.InnerXml;
                    Item.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Places NewLineName on a port of the UGO that supports LineType and returns true when a
        /// port took it. The name must belong to a line of that type already connected to the UGO,
        /// and a name that is already on a port is not placed again.
        /// </summary>
        public static bool UgoSetPortByHandle(string UgoHandle, string LineType, string NewLineName)
        {
            bool result = false;
            UgoRecord Item = Globals.UgoList.Find(delegate (UgoRecord Temp)
            {
                return Temp.Handle == UgoHandle;
            });

            if (Item == null)
                return result;

            if (Item.Ports == null || Item.Ports == "")
                return result;

            List<CabelRecord> Lines = new List<CabelRecord>();
            // Connected lines are those ending on the UGO's position in the same drawing.
            foreach (CabelRecord cabel in Globals.LineList)
            {
                if (!((cabel.StartPoint == Item.Position) || (cabel.EndPoint == Item.Position)))
                    continue;

                if (cabel.DwgID == Item.DwgID)
                    Lines.Add(cabel);
            }

            // Distinct names of the connected lines of LineType.
            List<string> allChannels = new List<string>();
            foreach (CabelRecord line in Lines)
            {
                if (line.type == LineType && allChannels.IndexOf(line.lsName) < 0)
                    allChannels.Add(line.lsName);
            }

            // A name that no connected line of this type carries gives false.
            if (allChannels.IndexOf(NewLineName) < 0)
                return result;

            XmlDocument docxml = new XmlDocument();
            docxml.LoadXml(Item.XmlContent);

            XmlNode rootnode = docxml.DocumentElement;

            string masterTypes = Item.master_types;
            string Uid = XmlUtils.GetAttributValue(rootnode, "id", "");

            bool isMain = XmlUtils.IsMasterType(masterTypes, LineType);
            // int.Parse throws FormatException if the number taken from the name is not integer
            // text.
            int LineNumber = int.Parse(LineUtils.GetLineNumberFromName(NewLineName, "1"));

            // The same document is cleared and reused for the port list once the UGO's id and
            // master status have been read.
            docxml.RemoveAll();

            docxml.LoadXml("<ports>" + Item.Ports + "</ports>");
            XmlNode docroot = docxml.DocumentElement;

            if (docroot == null)
                return result;

            // A main-device name already present on any port is not assigned again.
            if (LineUtils.IsLineFromMain(NewLineName) && docroot.SelectNodes("//port").Cast<XmlNode>()
                    .Any(p => XmlUtils.GetAttributValue(p, "line_name", "").Split(';').Contains(NewLineName)))
                return result;
            string oldText = docroot.InnerXml;

            XmlNodeList ports = docroot.SelectNodes("//port");

            bool finded = false;

            // A name not from a main device goes through two passes: one checks that no port
            // already has it, the other fills the first empty port.
            if (!LineUtils.IsLineFromMain(NewLineName))
            {
                finded = false;
                // A port of this type already holding exactly the name sets finded, which skips
                // the second pass and leaves result false.
                foreach (XmlNode port in ports)
                {
                    string line_name = XmlUtils.GetAttributValue(port, "line_name", "");
                    string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "");
                    string[] supported_typesArray = supported_types.Split(';');

                    foreach (string supported_type in supported_typesArray)
                    {
                        if (supported_type == LineType)
                        {
                            if (line_name == NewLineName)
                            {
                                if (NewLineName != "")
                                {
                                    finded = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Second pass: the first port whose supported types include LineType and whose
                // line_name is empty is chosen.
                if (!finded)
                    foreach (XmlNode port in ports)
                    {
                        if (result)
                            break;

                        string line_name = XmlUtils.GetAttributValue(port, "line_name", "");
                        string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "");
                        string[] supported_typesArray = supported_types.Split(';');

                        foreach (string supported_type in supported_typesArray)
                        {
                            if (supported_type == LineType)
                            {
                                if (line_name == "")
                                {
                                    finded = true;
                                    break;
                                }
                            }
                        }

                        if (finded)
                        {
                            // Only an empty port is chosen in this pass, so the name is always
                            // written into it.
                            if (line_name != NewLineName)
                                if (line_name == "")
                                    XmlUtils.SetAttributValue(port, "line_name", NewLineName);

                            result = true;
                            break;
                        }
                    }
            }
            else
            {
                // For a main-device name, i is the ordinal of the port among those supporting
                // LineType, in document order.
                int i = 1;
                foreach (XmlNode port in ports)
                {
                    if (result)
                        break;

                    string line_name = XmlUtils.GetAttributValue(port, "line_name", "");

                    //Значение каждого провода по умолчанию
                    StructCabel defCabel = XmlUtils.GetDefaultDataCabel(Uid, LineType);

                    // A port allows several names when the multiline attribute on its first
                    // supported_type descendant is "true".
                    string multiLine = "";
                    if (port.SelectSingleNode(".//supported_type") != null && port.SelectSingleNode(".//supported_type").Attributes["multiline"] != null &&
                         port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value != null && port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value == "true")
                        multiLine = "1";

                    // Appending ";" lets the last type entry match too, e.g. "p;k" becomes "p;k;",
                    // which contains "k;".
                    string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "") + ";";



                    if (supported_types.Contains(LineType + ";"))
                    {
                        if (isMain)
                        {
                            // On a master UGO, only the port whose ordinal equals the line number
                            // can take the name, and only if it is empty. E.g. with number 2, an
                            // occupied second port means no port is chosen, since later ports have
                            // higher ordinals.
                            if (i == LineNumber)
                            {
                                if (line_name == "")
                                    finded = true;
                            }
                        }
                        else if (!isMain)
                        {
                            // On a non-master UGO, a port qualifies if it holds a name not from a
                            // main device, or a main-device name with the same number; for a list,
                            // any one qualifying entry is enough.
                            bool canSetLine = false;
                            if (line_name.IndexOf(";") < 0)
                            {
                                if (!LineUtils.IsLineFromMain(line_name))
                                    canSetLine = true;
                                else if (LineUtils.GetLineNumberFromName(line_name, "1") == LineNumber.ToString())
                                    canSetLine = true;
                            }
                            else
                            {
                                string[] portOldNameArray = line_name.Split(';');

                                foreach (string ss in portOldNameArray)
                                {
                                    if (!LineUtils.IsLineFromMain(ss))
                                        canSetLine = true;
                                    else if (LineUtils.GetLineNumberFromName(ss, "1") == LineNumber.ToString())
                                        canSetLine = true;
                                }
                            }


                            // An empty port always qualifies.
                            if (line_name == "" | canSetLine)
                                finded = true;
                        }
                        // The ordinal advances for every port of the type, whether or not it was
                        // chosen.
                        i = i + 1;

                    }


                    // The first chosen port gets the name, and the loop ends there.
                    if (finded)
                    {
                        if (line_name == "")
                            XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                        else if (multiLine == "1") //есть линия создаем "узду"
                        {
                            bool isFind = false;

                            // On a multiline port holding a list, the first entry not from a main
                            // device is replaced by the new name.
                            if (line_name.IndexOf(";") >= 0)
                            {
                                string[] portOldNameArray = line_name.Split(';');

                                if (portOldNameArray.Length > 0)
                                {
                                    for (int i1 = 0; i1 < portOldNameArray.Length; i1++)
                                    {
                                        if (!LineUtils.IsLineFromMain(portOldNameArray[i1]))
                                        {
                                            portOldNameArray[i1] = NewLineName;
                                            isFind = true;
                                            break;
                                        }
                                    }

                                    if (isFind)
                                    {
                                        string line_nameNew = "";
                                        foreach (string ss in portOldNameArray)
                                        {
                                            if (ss != "")
                                            {
                                                if (line_nameNew == "") line_nameNew = ss;
                                                else line_nameNew = line_nameNew + ";" + ss;
                                            }
                                        }
                                        XmlUtils.SetAttributValue(port, "line_name", line_nameNew);
                                    }
                                }
                            }
                            else
                                if (!LineUtils.IsLineFromMain(line_name))
                            {
                                XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                                isFind = true;
                            }

                            // If nothing was replaced, the name is appended with ';', e.g. "M1"
                            // becomes "M1;New", unless line_name already contains the name text.
                            if (!isFind) //add NewName to Ugo
                                if (line_name.IndexOf(NewLineName) < 0)
                                    XmlUtils.SetAttributValue(port, "line_name", line_name + ";" + NewLineName);
                        }
                        else
                            XmlUtils.SetAttributValue(port, "line_name", NewLineName);

                        // The result is true once a port is chosen, even when its text ends up
                        // unchanged.
                        result = true;
                        break;
                    }

                }
            }

            // The record is written back and flagged only if the port list text changed.
            if (docroot.InnerXml != oldText)
            {
                Item.Ports = docroot.InnerXml;
                Item.IsChanged = true;
            }
            return result;
        }


    }
}
