/*
 * Keeps device (УГО) records in Globals.UgoList in step with the lines drawn to them. Each record
 * stores its ports as a fragment of port elements without a root; the methods wrap it, change
 * line_name attributes and write the fragment back to rec.Ports with IsChanged set.
 * UgoSetOnePortByHandle puts one line name into a fitting port, and GetUgoLinesByType collects the
 * main-line numbers wired to a device, which UgoSetPathByHandle uses to rebuild the device name.
 * LinkUgo works inside one drawing transaction: it selects lines near the device, clears its
 * ports, may move the block onto a line, breaks lines at it and relinks each one, then commits, or
 * aborts and hands the cached lists to CancelDwg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TelroVex.Helpers;

namespace TelroVex
{
    static partial class LinkObjects
    {
        /// <summary>
        /// Returns true only when the local or add branch placed NewLineName in a port. The replace
        /// branch never sets IsSet, so it returns false even after editing a port, and it returns
        /// false at once when no port holds OldLineName. In every branch the record is updated only
        /// if the port XML text differs from what was loaded.
        /// </summary>
        public static bool UgoSetOnePortByHandle(string UgoHandle, string LineType, string OldLineName, string NewLineName) //Заполнение новыми линиями порта УГО по типу линии
        {
            bool IsSet = false;
            // Find returns the first record whose Handle matches, or null, which ends the method
            // with false.
            UgoRecord rec = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoHandle; });
            if (rec == null) return IsSet;
            if (rec.Ports == null || rec.Ports == "") return IsSet;

            List<CabelRecord> lines = new List<CabelRecord>();

            foreach (CabelRecord item in Globals.LineList)
            {
                // A line counts as connected only when its start or end point equals the device
                // position exactly and it lies in the same drawing (same DwgID).
                if (item.StartPoint != rec.Position && item.EndPoint != rec.Position) continue;
                if (item.DwgID == rec.DwgID) lines.Add(item);
            }

            List<string> lineNames = new List<string>();

            foreach (CabelRecord item in lines)
            {
                // lineNames keeps each name once, so several segments of one line of LineType add
                // a single entry.
                if (item.type == LineType && lineNames.IndexOf(item.lsName) < 0) lineNames.Add(item.lsName); //добавляем только из подключенных к УГО
            }
            // NewLineName must already belong to a line of LineType touching the device; otherwise
            // no port is touched and false is returned.
            if (lineNames.IndexOf(NewLineName) < 0) return IsSet; //проверка, есть ли нужная линия среди линий УГО

            XmlDocument doc = new XmlDocument();
            // The device XML is loaded only to read its id attribute, which becomes component.
            doc.LoadXml(rec.XmlContent); // записали конетент
            XmlNode ugoNode = doc.DocumentElement;

            string master_types = rec.master_types;
            string component = XmlUtils.GetAttributValue(ugoNode, "id", "");

            // isMasterType decides the matching rule in the add branch below: fixed slot by number
            // for a master type, shared or local ports otherwise.
            bool isMasterType = XmlUtils.IsMasterType(master_types, LineType);

            // The helper is given "1" as its fallback; Int32.Parse throws FormatException if the
            // text it returns is not a whole number.
            int numLine = Int32.Parse(LineUtils.GetLineNumberFromName(NewLineName, "1"));

            // The same XmlDocument is reused; rec.Ports has no single root, so it is wrapped in a
            // ports element to be parseable.
            doc.RemoveAll();
            doc.LoadXml("<ports>" + rec.Ports + "</ports>");

            XmlNode portsNode = doc.DocumentElement;
            if (portsNode == null) return IsSet;
            // OldPorts is the snapshot compared at the end to decide whether the record really
            // changed.
            string OldPorts = portsNode.InnerXml;

            // "//port" finds port elements at any depth, not just direct children of the wrapper.
            var all_ports = portsNode.SelectNodes("//port");
            bool find = false;
            // Three cases follow: a local line takes the first free port of its type; a main line
            // with no old name is placed by its number or shared with a port; otherwise the port
            // holding OldLineName is rewritten.
            if (!LineUtils.IsLineFromMain(NewLineName)) /////////////Вносим локальную (не МАГ) линию
            {
                find = false;

                // If any port already carries NewLineName and lists LineType among its
                // supported_types, the line is already placed and the method returns false.
                foreach (XmlNode port in all_ports)
                {
                    string ln = XmlUtils.GetAttributValue(port, "line_name", "");
                    string st = XmlUtils.GetAttributValue(port, "supported_types", "");
                    // supported_types is a semicolon list compared element by element, so "a;b"
                    // matches LineType "a" but "ab" does not.
                    string[] asst = st.Split(';');
                    foreach (string sl in asst)
                    {
                        if (sl == LineType && ln == NewLineName && NewLineName != "")
                        {
                            find = true;
                            break;
                        }
                    }
                }
                if (find) return IsSet;

                ///////////////ищем свободную линию
                foreach (XmlNode port in all_ports)
                {
                    // The first port that supports LineType and has an empty line_name receives
                    // NewLineName; once IsSet is true the loop stops, so at most one port is
                    // filled.
                    if (IsSet) break;

                    string ln = XmlUtils.GetAttributValue(port, "line_name", "");
                    string st = XmlUtils.GetAttributValue(port, "supported_types", "");
                    string[] asst = st.Split(';');
                    foreach (string sl in asst)
                    {
                        if (sl == LineType && ln == "")
                        {
                            find = true;
                            break;
                        }
                    }
                    if (find)
                    {
                        if (ln != NewLineName && ln == "")
                        {
                            XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                        }
                        IsSet = true;
                        break;
                    }
                }
            }
            else if (OldLineName == "") //////////////Добавляем новую линию, получаем OldLineName
            {
                // Num counts only ports that support LineType, in document order, so the n-th such
                // port is the slot for main line number n. Example: numLine 2 with ports P1
                // (supports it), P2 (does not), P3 (supports it) makes P3 the slot checked for a
                // master type.
                int Num = 1;
                foreach (XmlNode port in all_ports)
                {
                    if (IsSet) break;

                    string ln = XmlUtils.GetAttributValue(port, "line_name", "");
                    StructCabel scabel = XmlUtils.GetDefaultDataCabel(component, LineType);
                    string multiline = "";
                    // The multiline flag is read from the first supported_type element of this
                    // port.
                    if (port.SelectSingleNode(".//supported_type") != null &&
                        port.SelectSingleNode(".//supported_type").Attributes["multiline"] != null &&
                        port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value != null &&
                        port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value == "true")
                    {
                        multiline = "1";
                    }

                    // A trailing ';' is added so Contains(LineType + ";") also matches the last
                    // list element, e.g. "rs;power;" contains "power;".
                    string aSttypes = XmlUtils.GetAttributValue(port, "supported_types", "") + ";";

                    if (aSttypes.Contains(LineType + ";"))
                    {
                        // For a master type a port is taken only when it is the numLine-th port of
                        // that type and still empty; an occupied slot is passed over and Num moves
                        // on.
                        if (isMasterType)
                        {
                            if (Num == numLine)
                            {
                                if (ln == "")
                                {
                                    find = true;
                                }
                            }
                        }
                        else if (!isMasterType)
                        {
                            // For other types a port qualifies when it is empty, or when any of
                            // its semicolon-separated names is a local line or a main line whose
                            // number equals numLine.
                            bool test_MAIN = false;
                            if (ln.IndexOf(";") < 0)
                            {
                                if (!LineUtils.IsLineFromMain(ln))
                                {
                                    test_MAIN = true;
                                }
                                else if (LineUtils.GetLineNumberFromName(ln, "1") == numLine.ToString())
                                {
                                    test_MAIN = true;
                                }
                            }
                            else
                            {
                                string[] spl_ln = ln.Split(';');
                                foreach (string tsp_ln in spl_ln)
                                {
                                    if (!LineUtils.IsLineFromMain(tsp_ln))
                                    {
                                        test_MAIN = true;
                                    }
                                    else if (LineUtils.GetLineNumberFromName(tsp_ln, "1") == numLine.ToString())
                                    {
                                        test_MAIN = true;
                                    }
                                }
                            }

                            if (ln == "" || test_MAIN)
                            {
                                find = true;
                            }
                        }
                        Num++;
                    }
                    if (find)
                    {
                        // Writing rule for the chosen port: empty gets the name; a multiline port
                        // replaces its first local name or appends; any other port is overwritten
                        // with NewLineName.
                        if (ln == "")
                        {
                            XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                        }
                        else if (multiline == "1")
                        {
                            bool test_property = false;

                            if (ln.IndexOf(";") >= 0)
                            {
                                string[] spl_line_name = ln.Split(';');
                                if (spl_line_name.Length != 0)
                                {
                                    // Only the first local entry in the list is replaced; entries
                                    // of main lines keep their place.
                                    for (int a = 0; a < spl_line_name.Length; a++)
                                    {
                                        if (!LineUtils.IsLineFromMain(spl_line_name[a]))
                                        {
                                            spl_line_name[a] = NewLineName;
                                            test_property = true;
                                            break;
                                        }
                                    }

                                    if (test_property)
                                    {
                                        string new_line_name = "";
                                        // The list is rejoined skipping empty entries, e.g.
                                        // entries "", "A", "", "B" become "A;B".
                                        foreach (string ps in spl_line_name)
                                        {
                                            if (ps != "")
                                            {
                                                if (new_line_name == "")
                                                {
                                                    new_line_name = ps;
                                                }
                                                else
                                                {
                                                    new_line_name = new_line_name + ";" + ps;
                                                }
                                            }
                                        }
                                        XmlUtils.SetAttributValue(port, "line_name", new_line_name);
                                    }
                                }
                            }
                            else
                            {
                                // A single local name on a multiline port is replaced; a single
                                // main-line name falls through to the append below.
                                if (!LineUtils.IsLineFromMain(ln))
                                {
                                    XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                                    test_property = true;
                                }
                            }


                            // When nothing local was replaced, NewLineName is appended unless it
                            // already appears in ln as a substring.
                            if (!test_property && ln.IndexOf(NewLineName) < 0)
                            {
                                XmlUtils.SetAttributValue(port, "line_name", ln + ";" + NewLineName);
                            }
                        }
                        else
                        {
                            XmlUtils.SetAttributValue(port, "line_name", NewLineName);
                        }

                        IsSet = true;
                        break;
                    }
                }
            }
            else //////Заменяем линию
            {
                // The XPath matches a direct child of the wrapper whose line_name equals
                // OldLineName exactly, so a port holding "A;B" is not found for "A".
                XmlNode old_port = portsNode.SelectSingleNode("*[@line_name='" + OldLineName + "']");
                if (old_port == null) return false;

                string multiline = "";
                if (old_port.SelectSingleNode(".//supported_type") != null &&
                    old_port.SelectSingleNode(".//supported_type").Attributes["multiline"] != null &&
                    old_port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value != null &&
                    old_port.SelectSingleNode(".//supported_type").Attributes["multiline"].Value == "true")
                {
                    multiline = "1";
                }
                // On a multiline port a local old name is replaced and a main old name gets
                // NewLineName appended, unless OldLineName already contains it; other ports are
                // simply overwritten.
                if (multiline == "1")
                {
                    bool test_property = false;
                    if (!LineUtils.IsLineFromMain(OldLineName))
                    {
                        XmlUtils.SetAttributValue(old_port, "line_name", NewLineName);
                        test_property = true;
                    }


                    if (!test_property && OldLineName.IndexOf(NewLineName) < 0)
                    {
                        XmlUtils.SetAttributValue(old_port, "line_name", OldLineName + ";" + NewLineName);
                    }
                }
                else
                {
                    XmlUtils.SetAttributValue(old_port, "line_name", NewLineName);
                }


            }

            // Comparing the serialized XML means IsChanged is set only when some attribute
            // actually changed.
            if (portsNode.InnerXml != OldPorts)
            {
                rec.Ports = portsNode.InnerXml;
                rec.IsChanged = true;
            }

            return IsSet;
        }

        /// <summary>
        /// Sets Path and rebuilds PositName from it; the record's ParentLine is passed to
        /// GetUgoLinesByType as the line type, and its numbers go into the name.
        /// </summary>
        public static void UgoSetPathByHandle(string UgoHandle, string Path) //Заполнение Path и УГО по Handle УГО
        {
            UgoRecord rec = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoHandle; });
            if (rec == null) return;
            string numLines = GetUgoLinesByType(rec.Handle, rec.ParentLine);
            rec.Path = Path;
            // numLines may be a single number or a comma list such as "1,3" for interface_485
            // devices.
            rec.PositName = UgoUtils.GetUgoName(Path, numLines, rec.PositType, rec.Acronym, rec.PositNumber , rec.address_count, rec.self_number); 
            rec.IsChanged = true;
        }

        /// <summary>
        /// Returns line numbers as text. For interface_485 it gathers the distinct numbers of main
        /// lines on every matching port, sorted and comma-joined; for any other type it takes the
        /// number from the first port that matches. Returns "" when the handle is unknown, the
        /// device has no ports, or no main line is found.
        /// </summary>
        public static string GetUgoLinesByType(string UgoHandle, string line_type)  //получем список номеров линий подключенных к УГО по типу
        {
            string numLines = "";

            UgoRecord rec = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoHandle; });
            if (rec == null) return numLines;
            if (rec.Ports == null || rec.Ports == "") return numLines;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<ports>" + rec.Ports + "</ports>");
            XmlNode portsNode = doc.DocumentElement;
            if (portsNode == null) return numLines;

            bool find = false;
            bool main_is_find = false;

            List<string> num_lines_list = new List<string>();
            // ChildNodes walks only direct children of the wrapper, unlike the "//port" search
            // above.
            foreach (XmlNode port in portsNode.ChildNodes)
            {
                // After a non-485 port has matched, the loop stops at the next port; for
                // interface_485 main_is_find stays true and every port is read.
                if (find && !main_is_find)
                {
                    break;
                }
                string supported_types = XmlUtils.GetAttributValue(port, "supported_types", "");
                string line_name = XmlUtils.GetAttributValue(port, "line_name", "");
                // Each port's supported_types child lists type elements whose port_type id is
                // looked up under port_types in the settings XML; the name attribute found there
                // is compared with line_type.
                foreach (XmlNode type in port.SelectSingleNode("supported_types").ChildNodes)
                {
                    if (Globals.xmlSettings.DocumentElement.SelectSingleNode("port_types").SelectSingleNode("*[@id='" + XmlUtils.GetAttributValue(type, "port_type", "") + "']") != null)
                    {
                        var type_xml_name = Globals.xmlSettings.DocumentElement.SelectSingleNode("port_types").SelectSingleNode("*[@id='" + XmlUtils.GetAttributValue(type, "port_type", "") + "']").Attributes["name"].Value;
                        if (type_xml_name == line_type)
                        {
                            // Ports whose type is one of the device's master types are not
                            // counted.
                            if (!XmlUtils.IsMasterType(rec.master_types, type_xml_name))
                            {
                                find = true;
                                if (line_type == "interface_485")
                                {
                                    main_is_find = true;
                                    if (LineUtils.IsLineFromMain(line_name))
                                    {
                                        string tnum_line = LineUtils.GetLineNumberFromName(line_name, "1");

                                        // Each number is added once, so several ports on one main
                                        // line give a single entry.
                                        if (num_lines_list.IndexOf(tnum_line) < 0) num_lines_list.Add(tnum_line);
                                    }
                                }
                                else
                                {
                                    if (main_is_find)
                                    {
                                        main_is_find = false;
                                    }
                                    if (LineUtils.IsLineFromMain(line_name))
                                    {
                                        numLines = LineUtils.GetLineNumberFromName(line_name, "1");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (num_lines_list.Count > 0)
            {
                // Sort is by string, so "10" comes before "2".
                num_lines_list.Sort();
                foreach (string ls in num_lines_list)
                {
                    if (numLines == "")
                    {
                        numLines = ls;
                    }
                    else
                    {
                        numLines = numLines + "," + ls;
                    }
                }
            }


            return numLines;
        }

        /// <summary>
        /// Relinks a device after it has been placed or moved: Scale turns the PICKBOX size into
        /// drawing units for the search window around the device position.
        /// </summary>
        public static void LinkUgo(Document doc, string UgoHandle, double Scale)
        {
            Editor ed = doc.Editor;
            XmlDocument Linedoc = new XmlDocument();
            // PICKBOX comes back boxed as a short, hence the cast; the tolerance is that size
            // times Scale, e.g. 3 × 0.5 gives 1.5 units on each side.
            short pickBoxSize = (short)Application.GetSystemVariable("PICKBOX");
            double tolerance = pickBoxSize * Scale;
            Vector3d pickBoxVector = new Vector3d(tolerance, tolerance, 0);

            // Without PullLine the window shrinks to 45%, e.g. 1.5 becomes 0.675, so only lines
            // that nearly touch the device are picked.
            if (!Globals.PullLine)
                pickBoxVector = pickBoxVector * 0.45;

            Point3d res = Point3d.Origin.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);

            // The device position is converted to the current UCS because the selection points are
            // taken relative to it.
            Matrix3d wcsToUcs = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse();


            // The transaction is committed only when both OleDone and write are still true at the
            // end.
            bool OleDone = true;
            BlockReference ReplacedBloc = null;

            // linesNames gathers the main-line names created below, so leaders on them are
            // refreshed before the commit.
            List<string> linesNames = new List<string>();

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                bool write = true;
                try
                {
                    UgoRecord rec = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoHandle; });
                    if (rec != null)
                    {
                        Point3d ucsPosition = rec.Position.TransformBy(wcsToUcs);
                        // The crossing window picks every entity inside or crossing the box; if
                        // the prompt fails or finds nothing, the record is left as it was.
                        PromptSelectionResult selAr = ed.SelectCrossingWindow(ucsPosition - pickBoxVector, ucsPosition + pickBoxVector);

                        if (selAr.Status == PromptStatus.OK && selAr.Value.Count > 0)
                        {
                            ObjectId[] objectIds = selAr.Value.GetObjectIds();
                            List<StructCabel> attachedLines = BaseUtils.GetCabelsInfo(tr, objectIds);
                            List<StructCabel> Res_attachedLines = new List<StructCabel>();
                            Dictionary<string, int> tp = new Dictionary<string, int>();
                            // Ports and all_Ports keep the nodes from this first load after
                            // Linedoc is reloaded with the device XML, and those nodes are the
                            // ones edited and written back to rec.Ports.
                            Linedoc.LoadXml("<ports>" + rec.Ports + "</ports>");
                            XmlNode Ports = Linedoc.DocumentElement;

                            XmlNodeList all_Ports = Ports.SelectNodes("//port");

                            Linedoc.LoadXml(rec.XmlContent);
                            XmlNode ugoNode = Linedoc.DocumentElement;

                            string position_type = XmlUtils.GetAttributValue(ugoNode, "position_type", "");
                            string category = XmlUtils.GetAttributValue(ugoNode, "category", "");
                            string acronym = XmlUtils.GetAttributValue(ugoNode, "acronym", "");
                            string number = XmlUtils.GetAttributValue(ugoNode, "position_number", "");
                            string address_count = XmlUtils.GetAttributValue(ugoNode, "address_count", "");
                            string name = XmlUtils.GetAttributValue(ugoNode, "position_name", "");

                            string master_types = BaseUtils.Find_Master_Types(ugoNode);
                            string is_fixed = XmlUtils.GetAttributValue(ugoNode, "is_fixed", "");

                            // With empty path and line numbers the name is built as for an
                            // unlinked device, and the parent, line and path fields are cleared to
                            // match.
                            string name_new = UgoUtils.GetUgoName("", "", position_type, acronym, number, address_count, rec.self_number);

                            rec.Acronym = acronym;
                            rec.PositNumber = number;
                            rec.PositName = name_new;
                            rec.ParentHandle = "";
                            rec.ParentLine = "";
                            rec.Path = "";
                            rec.ParentHandle = "";
                            rec.IsChanged = true;

                            master_types = BaseUtils.Find_Master_Types(ugoNode);

                            // tp counts ports per supported_types string, e.g. two "power" ports
                            // and one "rs;power" give {"power":2, "rs;power":1}. Every occupied
                            // port is emptied, and each master type found in its supported_types
                            // triggers DeleteMainUgo with a freshly numbered line name.
                            foreach (XmlNode nd in all_Ports)
                            {
                                string support_type = XmlUtils.GetAttributValue(nd, "supported_types", "");
                                if (support_type != "")
                                {
                                    if (tp.ContainsKey(support_type))
                                    {
                                        tp[support_type] += 1;
                                    }
                                    else
                                    {
                                        tp.Add(support_type, 1);
                                    }
                                }

                                string line_name = XmlUtils.GetAttributValue(nd, "line_name", "");
                                if (line_name != "")
                                {
                                    string[] sp_type = master_types.Split(';');
                                    if (master_types != "")
                                    {
                                        foreach (string code in sp_type)
                                        {
                                            // Contains is a substring test on the port's
                                            // supported_types string.
                                            if (support_type.Contains(code))
                                            {
                                                string n_line = XmlUtils.GetAcronymByLineType(code) + LineUtils.GetUniqueLineNumber(code);
                                                DeleteMainUgo(doc, tr, "", rec.Position, code, line_name, n_line);
                                            }
                                        }
                                    }
                                    XmlUtils.SetAttributValue(nd, "line_name", "");
                                }

                            }
                            // The cleared ports are stored before any line is relinked, so the
                            // port helpers called below start from empty ports.
                            rec.Ports = Ports.InnerXml;
                            #region General_Func

                            foreach (StructCabel attachedLine in attachedLines)
                            {
                                // A line is kept only if CanChangeUgo allows it and tp still has a
                                // free port: first the exact type key, else the first key
                                // containing the type. A key that reaches zero is removed, so
                                // surplus lines of that type are dropped.
                                bool needMove = CanChangeUgo(rec.Handle, attachedLine.Type, attachedLine.lsname);

                                if (needMove)
                                {
                                    if (tp.ContainsKey(attachedLine.Type))
                                    {
                                        Res_attachedLines.Add(attachedLine);
                                        tp[attachedLine.Type] -= 1;
                                        if (tp[attachedLine.Type] < 1)
                                        {
                                            tp.Remove(attachedLine.Type);
                                        }
                                    }
                                    else
                                    {
                                        foreach (string str in tp.Keys)
                                        {
                                            if (str.Contains(attachedLine.Type))
                                            {
                                                Res_attachedLines.Add(attachedLine);
                                                tp[str] -= 1;
                                                if (tp[str] < 1)
                                                {
                                                    tp.Remove(str);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Only when PullLine is set, the device is moved to the closest point
                            // on the first accepted line that does not end at it. The loop stops
                            // at that first such line whether or not the device moved.
                            foreach (StructCabel attachedLine in Res_attachedLines)
                            {
                                if (attachedLine.StartPoint != rec.Position && attachedLine.EndPoint != rec.Position)
                                {
                                    if (attachedLine.StartPoint == null || attachedLine.EndPoint == null) continue;

                                    DBObject line = tr.GetObject(attachedLine.ID, OpenMode.ForRead);
                                    if (!(line.Id != ObjectId.Null && line is Line)) break;

                                    // With extend false the closest point is clamped to the
                                    // segment itself.
                                    Point3d response = ((Line)line).GetClosestPointTo(rec.Position, false);

                                    if (rec.Position == response || !Globals.PullLine) break;

                                    ObjectId id = BaseUtils.GetObjectIDByHandle(doc.Database, rec.Handle);
                                    if (id != ObjectId.Null)
                                    {
                                        DBObject blockObj = tr.GetObject(id, OpenMode.ForWrite);
                                        if (blockObj is BlockReference)
                                        {
                                            ReplacedBloc = blockObj as BlockReference;
                                            // ReplacedBloc stays null when no block was moved; it
                                            // is passed to MoveObjectUp before the commit.
                                            ReplacedBloc.Position = response;
                                        }
                                    }

                                    rec.Position = response;
                                    rec.IsChanged = true;

                                    break;
                                }
                            }

                            #endregion

                            // Second pass over accepted lines: a line that passes through the
                            // device without ending there is broken at the device position, then
                            // the main device along its segments is found and the line is linked.
                            foreach (StructCabel attachedLine in Res_attachedLines)
                            {
                                if (attachedLine.StartPoint != rec.Position && attachedLine.EndPoint != rec.Position &&
                                    attachedLine.StartPoint != null && attachedLine.EndPoint != null)
                                {
                                    StructSelectedLine SelectedLine = new StructSelectedLine();

                                    SelectedLine.ID = attachedLine.ID;
                                    SelectedLine.SelectedLineType = attachedLine.Type;
                                    SelectedLine.SelectedLineName = attachedLine.lsname;

                                    BreakLineAtPoint(doc, tr, rec.Position, SelectedLine);
                                }

                                // Segments of this type at the line's start point are collected;
                                // if none are found, the line's own two end points are used
                                // instead.
                                List<CabelRecord> Free_cabels = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, attachedLine.StartPoint, attachedLine.StartPoint, attachedLine.Type, "");

                                List<StructPoints> all_cabels = new List<StructPoints>();

                                if (Free_cabels.Count > 0)
                                {
                                    all_cabels = BaseUtils.GetPointsOfLines(Free_cabels);
                                }
                                else
                                {
                                    StructPoints sp = new StructPoints();
                                    sp.Position = (Point3d)attachedLine.StartPoint;
                                    sp.DwgID = BaseUtils.GetDwgID(doc.Name);
                                    all_cabels.Add(sp);

                                    sp = new StructPoints();
                                    sp.Position = (Point3d)attachedLine.EndPoint;
                                    sp.DwgID = BaseUtils.GetDwgID(doc.Name);
                                    all_cabels.Add(sp);

                                }



                                // Devices at those points are listed; FindMainUGO_New picks the
                                // main device for the line's type and path, and GetMainUgoInfo
                                // gives its line name, path and handle.
                                List<UgoRecord> list_of_ugo = BaseUtils.GetListUgo(all_cabels, 0);  //УГО в которые упираются start_end
                                UgoRecord mainUGO = BaseUtils.FindMainUGO_New(attachedLine.Type, attachedLine.Path, all_cabels, list_of_ugo);
                                StructMainUGO main_ugo_info = BaseUtils.GetMainUgoInfo(mainUGO, attachedLine.Type, attachedLine.lsname, attachedLine.Cabel_ID);




                                // Nline is the line's own name unless the main device reports a
                                // main-line name, which then takes its place.
                                string Nline = attachedLine.lsname;
                                if (main_ugo_info.Xml_UGO != "" && main_ugo_info.Xml_UGO != null)
                                {
                                    if (LineUtils.IsLineFromMain(main_ugo_info.lsName))
                                    {
                                        Nline = main_ugo_info.lsName;
                                    }
                                }

                                // way_for_cab joins the main device path and position number with
                                // '.', e.g. path "1.2" and number "4" give "1.2.4"; with no main
                                // record it falls back to the info path.
                                string way_for_cab = "";
                                if (mainUGO != null)
                                {
                                    if (mainUGO.Path != "")
                                    {
                                        way_for_cab = mainUGO.Path + "." + mainUGO.PositNumber;
                                    }
                                    else
                                    {
                                        way_for_cab = mainUGO.PositNumber;
                                    }
                                }
                                else
                                {
                                    way_for_cab = main_ugo_info.Path;
                                }
                                // When a main device is found, the line is linked through
                                // EditUgoLink, using busy numbers from segments at the main
                                // device. For interface_485 every segment counts; for other types
                                // only segments named Nline or holding local lines.
                                if (main_ugo_info.Xml_UGO != "" && main_ugo_info.Xml_UGO != null) ////УГО с нужным типом линии найдено
                                {

                                    List<UgoRecord> ugoList2 = new List<UgoRecord>();
                                    // A line of one of this device's own master types is skipped
                                    // here.
                                    if (rec.master_types.Split(';').Contains(attachedLine.Type))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        string port_485 = "0";
                                        if (attachedLine.Type == "interface_485")
                                        {
                                            port_485 = "1";
                                        }
                                        string dwg_ID = BaseUtils.GetDwgID(doc.Name);
                                        StructDwgParam struc_param = XmlUtils.GetDwgParams(dwg_ID);
                                        List<CabelRecord> Cabels = new List<CabelRecord>();
                                        List<CabelRecord> cabels = BaseUtils.GetListOfSegments(dwg_ID, Globals.SEARCH_ALL, main_ugo_info.Position, main_ugo_info.Position, attachedLine.Type, "");

                                        if (port_485 == "1")
                                        {
                                            Cabels = cabels;
                                        }
                                        else
                                        {
                                            foreach (CabelRecord vh in cabels)
                                            {
                                                if (vh.lsName == Nline || !LineUtils.IsLineFromMain(vh.lsName))
                                                {
                                                    Cabels.Add(vh);
                                                }
                                            }
                                        }

                                        List<UgoRecord> occupied_UGO = UtilsRenumber.GetBusyNumbers(Cabels, main_ugo_info.Handle);
                                        EditUgoLink(dwg_ID, rec.Position, attachedLine.Type, Nline, Nline, way_for_cab, main_ugo_info.Handle, ref occupied_UGO, false, "");
                                    }
                                }
                                else
                                {
                                    // Without a main device: a type not found in master_types (a
                                    // substring test) just fills a port. Otherwise a new name is
                                    // built from this device's path, position number and the type
                                    // acronym with number "1"; the lines are unified under it, the
                                    // port is set, and the devices on it are renumbered.
                                    if (!rec.master_types.Contains(attachedLine.Type))
                                    {
                                        UgoSetPortByHandle(rec.Handle, attachedLine.Type, attachedLine.lsname);
                                    }
                                    else
                                    {
                                        List<UgoRecord> SAVE2 = new List<UgoRecord>();

                                        List<UgoRecord> list_of_ugo2 = BaseUtils.GetListUgo(all_cabels, 0);

                                        string newName = LineUtils.GetLineName(rec.Path, rec.PositNumber, XmlUtils.GetAcronymByLineType(attachedLine.Type), "1");
                                        linesNames.Add(newName);
                                        string nameOLD = UnifyLines(doc, Nline, newName, attachedLine.Type, rec.Position, rec.Position, list_of_ugo, list_of_ugo2);
                                        UgoSetPortByHandle(rec.Handle, attachedLine.Type, nameOLD);

                                        UtilsRenumber.RenumberUgoCascade(BaseUtils.GetDwgID(doc.Name), rec.Handle, rec.Position, rec.PositNumber, attachedLine.Type, nameOLD, ref SAVE2, true, "");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any exception cancels the whole operation; the record edits made above are
                    // followed by an abort and CancelDwg on every cached list.
                    write = false;
                }
                if (write)
                {
                    if (OleDone)
                    {
                        BaseUtils.MoveObjectUp(tr, ReplacedBloc);
                        // The cached lists are written into the drawing inside this transaction
                        // before leaders are refreshed and the commit is made.
                        BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);

                        foreach (string lineName in linesNames)
                        {
                            HelperLeader.RefreshLeadersOnLineWithCrossPolygon(doc, tr, lineName);
                        }

                        tr.Commit();
                    }
                    else
                    {
                        tr.Abort();
                        BaseUtils.CancelDwg(Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                    }
                }
                else
                {
                    tr.Abort();
                    BaseUtils.CancelDwg(Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                }

            }
        }
    }


}
