/*
 * Keeps the global break records in step with the drawing lines that meet them. BreakUtils finds
 * records in Globals.BreakList by handle or name and matches them to Globals.LineList entries
 * whose start or end point equals a break's position. The collected line names are joined with ';'
 * and written as attributes into each record's XmlContent. They are also mirrored in its
 * LineNames, LineNamesIn or LineNamesOut fields, and IsChanged is set so the record shows as
 * modified.
 */
using Autodesk.AutoCAD.ApplicationServices;
using PdfSharpCore.Pdf.Content.Objects;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml;

namespace TelroVex
{
    public class BreakRecord
    {
        public string DwgID;
        public string EquipmentID;
        /// <summary>
        /// DeleteBreakByID finds a record only when Handle holds the decimal text of the handle
        /// value, as produced by Handle.Value.ToString(); GetBreaksLineNamesIn also compares it as
        /// plain text.
        /// </summary>
        public string Handle;
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
        /// <summary>
        /// Records sharing a BreakName act as one group: the name lookups and both line-name
        /// setters touch every record with that name.
        /// </summary>
        public string BreakName;
        public string Acronym;
        public int BreakNumber;
        public string LineNames;
        public string LineNamesIn;
        public string LineNamesOut;
        /// <summary>
        /// Lines are tied to a break only through an endpoint equal to this point under Point3d ==,
        /// not through any stored link.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3d Position;
        public string TextTop;
        public string TextBottom;
        public string BreakLength;
        /// <summary>
        /// Set to true by both SetBreakLineNames overloads whenever they rewrite the record;
        /// nothing here resets it.
        /// </summary>
        public bool IsChanged;
        /// <summary>
        /// Root element of this XML receives the line_names, line_names_in and line_names_out
        /// attributes; it must parse with XmlDocument.LoadXml or the setters throw.
        /// </summary>
        public string XmlContent;

        public BreakRecord(
            string aDwgID, 
            string aEquipmentID, 
            string aHandle,
            Autodesk.AutoCAD.DatabaseServices.ObjectId aID,
            string aBreakName,
            string aAcronym,
            int aBreakNumber,
            string аLineNames,
            Autodesk.AutoCAD.Geometry.Point3d aPosition,
            string aTextTop, 
            string aTextBottom, 
            string aBreakLength,
            string aXmlContent,
            string аLineNamesIn = "",
            string аLineNamesOut ="")
        {
            DwgID = aDwgID;
            EquipmentID = aEquipmentID;
            Handle = aHandle;
            ID = aID;
            BreakName = aBreakName;
            Acronym = aAcronym;
            BreakNumber = aBreakNumber;
            LineNames = аLineNames;
            LineNamesIn = аLineNamesIn;
            LineNamesOut = аLineNamesOut;
            Position = aPosition;
            TextTop = aTextTop;
            TextBottom = aTextBottom;
            BreakLength = aBreakLength;
            XmlContent = aXmlContent;
        }
    }

    class BreakUtils
    {
        /// <summary>
        /// Removes at most one record, the last one in the list whose Handle matches; a null
        /// ObjectId leaves the list as it is. Scanning from the end and stopping at the first hit
        /// keeps the loop index valid after the removal.
        /// </summary>
        public static void DeleteBreakByID(Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            if (id == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
            {
                return;
            }
            for (int i = Globals.BreakList.Count - 1; i >= 0; i--)
            {
                if (Globals.BreakList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.BreakList.Remove(Globals.BreakList[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a new list, empty when no record has the name, so callers can change it without
        /// altering Globals.BreakList; the records inside are shared.
        /// </summary>
        public static List<BreakRecord> GetBreakByName(string PositionName)
        {
            List<BreakRecord> lpList = new List<BreakRecord>();

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (it.BreakName == PositionName)
                {
                    lpList.Add(it);
                }
            }
            return lpList;
        }

        /// <summary>
        /// True once any break with this name has a line called LineName starting or ending at its
        /// position; DwgID is not compared, so lines from every drawing count.
        /// </summary>
        public static bool FindBreakLineName(string BreakName, string LineName)
        {
            bool LineNameIsFind = false;

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (it.BreakName == BreakName)
                {
                    foreach (CabelRecord ct in Globals.LineList)
                    {
                        if (ct.lsName == LineName && (ct.StartPoint == it.Position || ct.EndPoint == it.Position))
                        {
                            LineNameIsFind = true;
                            break;
                        }
                    }
                }
                if (LineNameIsFind) break;
            }
            return LineNameIsFind;
        }

        /// <summary>
        /// Collects distinct names of lines touching any break of the group at either end, in
        /// first-seen order. Lines A, B, A give "A;B"; no lines give an empty string.
        /// </summary>
        public static string GetBreakLineNames(string BreakName)
        {
            List<string> LineNames = new List<string>();
            string OutStr;

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (it.BreakName == BreakName)
                {
                    foreach (CabelRecord ct in Globals.LineList)
                    {
                        if ((ct.StartPoint == it.Position || ct.EndPoint == it.Position))
                        {
                            if (LineNames.IndexOf(ct.lsName) < 0)
                            {
                                LineNames.Add(ct.lsName);
                            }
                        }
                    }
                }
            }

            OutStr = "";
            foreach (string ct in LineNames)
            {
                if (OutStr == "")
                {
                    OutStr = ct;
                }
                else
                {
                    OutStr = OutStr + ";" + ct;
                }
            }
            return OutStr;
        }

        /// <summary>
        /// Names of lines ending at this break's position, from any drawing, deduplicated and
        /// joined with ';'.
        /// </summary>
        public static string GetBreakLineNamesOut(BreakRecord break1)
        {
            List<string> LineNames = new List<string>();
            string OutStr;

            foreach (CabelRecord ct in Globals.LineList)
            {
                if ((ct.EndPoint == break1.Position))
                {
                    if (LineNames.IndexOf(ct.lsName) < 0)
                    {
                        LineNames.Add(ct.lsName);
                    }
                }
            }

            OutStr = "";
            foreach (string ct in LineNames)
            {
                if (OutStr == "")
                {
                    OutStr = ct;
                }
                else
                {
                    OutStr = OutStr + ";" + ct;
                }
            }
            return OutStr;
        }

        /// <summary>
        /// For the break itself (same handle) it takes lines ending at its position; for its twins
        /// (same name, other handle) it takes lines starting at theirs, each within the record's
        /// own drawing. Example: L1 ends at break H1 in D1, L2 starts at twin H2 in D2; called with
        /// H1, listed first, it returns "L1;L2".
        /// </summary>
        public static string GetBreaksLineNamesIn(string break_handle, string break_name)
        {
            List<string> LineNames = new List<string>();
            string OutStr;

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (break_name == it.BreakName && break_handle != it.Handle)
                {
                    foreach (CabelRecord ct in Globals.LineList)
                    {
                        if ((ct.StartPoint == it.Position && ct.DwgID == it.DwgID))
                        {
                            if (LineNames.IndexOf(ct.lsName) < 0)
                            {
                                LineNames.Add(ct.lsName);
                            }
                        }
                    }
                }
                else
                {
                    if (break_name == it.BreakName)
                    {
                        foreach (CabelRecord ct in Globals.LineList)
                        {
                            if ((ct.EndPoint == it.Position && ct.DwgID == it.DwgID))
                            {
                                if (LineNames.IndexOf(ct.lsName) < 0)
                                {
                                    LineNames.Add(ct.lsName);
                                }
                            }
                        }
                    }
                }
            }

            OutStr = "";
            foreach (string ct in LineNames)
            {
                if (OutStr == "")
                {
                    OutStr = ct;
                }
                else
                {
                    OutStr = OutStr + ";" + ct;
                }
            }
            return OutStr;
        }

        /// <summary>
        /// Names of lines starting at this break's position in the same drawing (matching DwgID),
        /// deduplicated and joined with ';'.
        /// </summary>
        public static string GetBreakLineNamesIn(BreakRecord break1)
        {
            List<string> LineNames = new List<string>();
            string OutStr;

            foreach (CabelRecord ct in Globals.LineList)
            {
                if ((ct.StartPoint == break1.Position && ct.DwgID == break1.DwgID))
                {
                    if (LineNames.IndexOf(ct.lsName) < 0)
                    {
                        LineNames.Add(ct.lsName);
                    }
                }
            }

            OutStr = "";
            foreach (string ct in LineNames)
            {
                if (OutStr == "")
                {
                    OutStr = ct;
                }
                else
                {
                    OutStr = OutStr + ";" + ct;
                }
            }
            return OutStr;
        }

        /// <summary>
        /// One XmlDocument is reused: each LoadXml replaces the previous content, and the root's
        /// OuterXml is stored back. Malformed XmlContent throws and leaves earlier records of the
        /// group already updated.
        /// </summary>
        public static void SetBreakLineNames(string BreakName, string LineNames)
        {
            XmlDocument xmlDoc;
            xmlDoc = new System.Xml.XmlDocument();

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (it.BreakName == BreakName)
                {
                    xmlDoc.LoadXml(it.XmlContent);
                    XmlNode root = xmlDoc.DocumentElement;

                    XmlUtils.SetAttributValue(root, "line_names", LineNames);

                    it.LineNames = LineNames;
                    it.XmlContent = root.OuterXml;
                    it.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Each record of the group gets its own pair: in names from GetBreakLineNamesIn and out
        /// names from GetBreaksLineNamesIn called with that record's handle.
        /// </summary>
        public static void SetBreakLineNames(string BreakName)
        {
            XmlDocument xmlDoc;
            xmlDoc = new System.Xml.XmlDocument();

            foreach (BreakRecord it in Globals.BreakList)
            {
                if (it.BreakName == BreakName)
                {
                    xmlDoc.LoadXml(it.XmlContent);
                    XmlNode root = xmlDoc.DocumentElement;
                    string in_line_names;
                    string out_line_names;

                    in_line_names = GetBreakLineNamesIn(it);
                    out_line_names = GetBreaksLineNamesIn(it.Handle, BreakName);

                    XmlUtils.SetAttributValue(root, "line_names_in", in_line_names);
                    XmlUtils.SetAttributValue(root, "line_names_out", out_line_names);

                    it.LineNamesOut = out_line_names;
                    it.LineNamesIn = in_line_names;
                    it.XmlContent = root.OuterXml;
                    it.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Stores the same combined name list on every break of the group through the two-argument
        /// overload.
        /// </summary>
        public static void UpdateBreakLines(string BreakName)
        {
            string LineNames = GetBreakLineNames(BreakName);
            SetBreakLineNames(BreakName, LineNames);
        }
    }

}
