/*
 * Keeps the line-name lists of risers in step with the line segments drawn at their positions,
 * working only on the shared lists Globals.RiserList and Globals.LineList. Risers with the same
 * RiserName are handled as one group. A line belongs to a riser when its start point or its end
 * point equals that riser's Position, and the methods differ in which endpoint they test and which
 * group members they include. The Get methods collect these names without repeats and join them
 * with semicolons. The Set methods write the results into each riser's fields and into the root
 * element of its XmlContent, then raise IsChanged; nothing is cached, so each call reflects
 * LineList as it is at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
 
using Autodesk.AutoCAD.DatabaseServices;
using System.Xml;
using System.Windows;


namespace TelroVex
{
    /// <summary>
    /// One riser as kept in Globals.RiserList; several records sharing a RiserName form one group
    /// whose line names are derived from all its members.
    /// </summary>
    public class RiserRecord
    {
        public string DwgID;
        public string EquipmentID;
        /// <summary>
        /// Decimal text of the drawing object's handle value; DeleteRiserByID and the handle-based
        /// lookups compare against this exact form.
        /// </summary>
        public string Handle;
        public ObjectId ID;
        public string RiserName;
        public string Acronym;
        public int RiserNumber;
        /// <summary>
        /// Semicolon-separated names, rewritten together with the line_names_in attribute of
        /// XmlContent whenever a Set method runs.
        /// </summary>
        public string LineNamesIn;
        /// <summary>
        /// Semicolon-separated; GetRiserLineNamesOut(string, string) splits it on ';' and skips
        /// empty pieces.
        /// </summary>
        public string LineNamesOut;
        /// <summary>
        /// Compared exactly with line endpoints to decide which lines touch this riser.
        /// </summary>
        public Point3d Position;

        public string TextTop;
        public string TextBottom;
        public string Height;

        /// <summary>
        /// Set to true by every Set method after it rewrites the XML and the line names.
        /// </summary>
        public bool IsChanged = false;

        /// <summary>
        /// Must be well-formed XML: the Set methods reload it with XmlDocument.LoadXml and store
        /// the root element's OuterXml back.
        /// </summary>
        public string XmlContent;

        // конструктор
        public RiserRecord(string aDwgID,
                     string aEquipmentID,
                     string aHandle,
                     ObjectId aID,
                     string aRiserName,
                     string aAcronym,
                     int aRiserNumber,
                     string аLineNamesIn,
                     string аLineNamesOut,
                     Point3d aPosition,
                     string aTextTop,
                     string aTextBottom,
                     string aHeight,
                     string aXmlContent)
        {
            DwgID = aDwgID;
            EquipmentID = aEquipmentID;
            Handle = aHandle;
            ID = aID;
            RiserName = aRiserName;
            Acronym = aAcronym;
            RiserNumber = aRiserNumber;
            LineNamesIn = аLineNamesIn;
            LineNamesOut = аLineNamesOut;
            Position = aPosition;
            TextTop = aTextTop;
            TextBottom = aTextBottom;
            Height = aHeight;
            XmlContent = aXmlContent;
        }
    }

    internal class RiserUtils
    {
        /// <summary>
        /// Removes the first matching record found while searching from the end, where a match has
        /// a Handle equal to the decimal text of id's handle value, then stops; a null id or an
        /// unmatched handle leaves the list untouched.
        /// </summary>
        public static void DeleteRiserByID(ObjectId id)
        {
            if (id == ObjectId.Null)
                return;

            for (int i = Globals.RiserList.Count - 1; i >= 0; i--)
            {
                if (Globals.RiserList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.RiserList.Remove(Globals.RiserList[i]);
                    return;
                }
            }
        }
        /// <summary>
        /// Returns a new list of every riser whose RiserName equals the argument, in list order, or
        /// an empty list when none match.
        /// </summary>
        public static List<RiserRecord> GetRisersByName(string PositionName)// уникальное имя позиции
        {
            List<RiserRecord> Risers = new List<RiserRecord>();
            foreach (RiserRecord rs in Globals.RiserList)
            {
                if (rs.RiserName == PositionName)
                {
                    Risers.Add(rs);
                }
            }
            return Risers;
        }

        /// <summary>
        /// Returns true when some riser named RiserName has a line named LineName starting or
        /// ending exactly at its position. The inner break only leaves the line loop; the check at
        /// the end of each riser pass then leaves the outer loop.
        /// </summary>
        public static bool FindRiserLineName(string RiserName,string LineName)
        {
            bool isOk = false;
            foreach (RiserRecord r in Globals.RiserList)
            {
                if (r.RiserName == RiserName) // Для этого же riser 
                {
                    foreach (CabelRecord l in Globals.LineList)
                    {
                        if (l.lsName == LineName)
                        {
                            // StartPoint and EndPoint are nullable, so a line missing a point
                            // never matches on that side.
                            if (  l.StartPoint == r.Position || l.EndPoint == r.Position)
                            {
                                isOk = true;
                                break; 
                            
                            }
                        }
                    }
                    
                }
                if (isOk) break; //as r 
            }
            return isOk;
        }

        /// <summary>
        /// Builds the semicolon list for a riser group as seen from one member: for each other
        /// member it takes lines starting at that member's position, and for the member whose
        /// handle is riser_handle it takes lines ending there, each within that member's DwgID.
        /// Example: members A (the handle) and B, with L1 ending at A and L2 starting at B, yield
        /// both names in the order the risers appear in the list. SetRiserLineNames(string) stores
        /// this result as line_names_out.
        /// </summary>
        public static string GetRisersLineNamesIn(string riser_handle, string riser_name)
        {
            List<string> line_names = new List<string>();
            foreach (var riser in Globals.RiserList)
            {
                if (riser_name == riser.RiserName && riser_handle != riser.Handle) // Для этого же риска
                {
                    // Выбираем линии, именно входящие в ригги
                    foreach (var line in Globals.LineList)
                    {
                        if (line.StartPoint == riser.Position && line.DwgID == riser.DwgID && line_names.IndexOf(line.lsName) < 0)//Если линия выходит в этот же ригг то прописываем у линии выходящие имена
                        {
                            line_names.Add(line.lsName);
                        }
                    }
                }
                else
                {
                    // Reached only for the member whose Handle equals riser_handle, since every
                    // other member with this name took the first branch.
                    if (riser_name == riser.RiserName)
                    {
                        // Выбираем линии, именно входящие в ригги
                        foreach (var line in Globals.LineList)
                        {
                            if (line.EndPoint == riser.Position && line.DwgID == riser.DwgID && line_names.IndexOf(line.lsName) < 0)//Если линия выходит в этот же ригг то прописываем у линии выходящие имена
                            {
                                line_names.Add(line.lsName);
                            }
                        }
                    }
                }
            }
            // Joins names in first-seen order; with no names the result is the empty string.
            string lines = "";
            foreach (string s in line_names)
            {
                if (lines == "")
                {
                    lines = s;
                }
                else
                {
                    lines = lines + ";" + s;
                }
            }
            return lines;
        }
        /// <summary>
        /// Collects lines that start at group members other than both given handles, within each
        /// member's own DwgID, joined with ';'. SetRiserLineNames(RiserRecord) uses it so that
        /// neither the member being updated nor the excluded riser contributes.
        /// </summary>
        public static string GetRisersLineNamesIn(string riser_handle1, string riser_handle2, string riser_name)
        {
            List<string> line_names = new List<string>();
            foreach (var riser in Globals.RiserList)
            {
                if (riser_name == riser.RiserName && riser_handle1 != riser.Handle && riser_handle2 != riser.Handle) // Для этого же риска
                {
                    // Выбираем линии, именно входящие в ригги
                    foreach (var line in Globals.LineList)
                    {
                        if (line.StartPoint == riser.Position && line.DwgID == riser.DwgID && line_names.IndexOf(line.lsName) < 0)//Если линия выходит в этот же ригг то прописываем у линии выходящие имена
                        {
                            line_names.Add(line.lsName);
                        }
                    }
                }
            }
            string lines = "";
            foreach (string s in line_names)
            {
                if (lines == "")
                {
                    lines = s;
                }
                else
                {
                    lines = lines + ";" + s;
                }
            }
            return lines;
        }
        /// <summary>
        /// Names of lines whose start point lies on this riser and that share its DwgID, joined
        /// with ';' without repeats.
        /// </summary>
        public static string GetRiserLineNamesIn(RiserRecord riser)
        {
            List<string> line_names = new List<string>();
            // Выбираем линии, именно входящие в ригги
            foreach (var line in Globals.LineList)
            {
                if (line.StartPoint == riser.Position && line.DwgID == riser.DwgID && line_names.IndexOf(line.lsName) < 0)//Если линия выходит в этот же ригг то прописываем у линии выходящие имена
                {
                    line_names.Add(line.lsName);
                }
            }
            string lines = "";
            foreach (string s in line_names)
            {
                if (lines == "")
                {
                    lines = s;
                }
                else
                {
                    lines = lines + ";" + s;
                }
            }
            return lines;
        }
        /// <summary>
        /// Gathers the stored LineNamesOut of every other member of the group containing
        /// riser_handle, splitting each on ';' and keeping distinct non-empty names; when
        /// SelectedLineType is set, only names whose type from LineUtils.GetLineTypeByName equals
        /// it are kept. riser_handle must belong to a record in RiserList, because riser0 is
        /// dereferenced without a check.
        /// </summary>
        public static List<string> GetRiserLineNamesOut(string riser_handle, string SelectedLineType="")
        {
            List<string> res = new List<string>();
            RiserRecord riser0 = Globals.RiserList.Find(item => item.Handle == riser_handle);
            foreach (var riser in Globals.RiserList)
            {
                if (riser.RiserName == riser0.RiserName && riser.Handle != riser_handle) // Для этого же риска  
                {
                    string line_names = riser.LineNamesOut;
                    string[] arr = line_names.Split(';');
                    foreach (string ln in arr)
                    {
                        if (res.IndexOf(ln) < 0 && ln != "") // Выбираем только отсутствующие линии
                        {
                            if (SelectedLineType != "")
                            {
                                if (LineUtils.GetLineTypeByName(ln) == SelectedLineType)
                                    res.Add(ln);
                            }
                            else
                                res.Add(ln);

                        }
                    }
                }

            }
            return res;
        }
        /// <summary>
        /// Names of lines whose end point lies on this riser, joined with ';'; DwgID is not
        /// compared here, so lines from any drawing at the same coordinates count.
        /// </summary>
        public static string GetRiserLineNamesOut(RiserRecord riser)
        {
            List<string> line_names = new List<string>();
            foreach (var line in Globals.LineList)
            {
                if (line.EndPoint == riser.Position && line_names.IndexOf(line.lsName) < 0)//Если линия выходит в этот же ригг то прописываем у линии выходящие имена
                {
                    line_names.Add(line.lsName);
                }
            }
            string lines = "";
            foreach (string s in line_names)
            {
                if (lines == "")
                {
                    lines = s;
                }
                else
                {
                    lines = lines + ";" + s;
                }
            }
            return lines;
        }

        /// <summary>
        /// Rewrites every member of the named group: line_names_in from lines starting at that
        /// member, line_names_out from GetRisersLineNamesIn with that member's own handle. One
        /// XmlDocument is reused, and LoadXml replaces its content on each pass before node is
        /// taken.
        /// </summary>
        public static void SetRiserLineNames(string RiserName)
        {
            XmlDocument doc = new XmlDocument();
            foreach (var riser in Globals.RiserList)
            {
                if (riser.RiserName == RiserName)
                {
                    doc.LoadXml(riser.XmlContent);
                    XmlNode node = doc.DocumentElement;

                    string linesIn = GetRiserLineNamesIn(riser);
                    string linesOut = GetRisersLineNamesIn(riser.Handle, RiserName);

                    XmlUtils.SetAttributValue(node, "line_names_in", linesIn);
                    XmlUtils.SetAttributValue(node, "line_names_out", linesOut);

                    riser.LineNamesOut = linesOut;
                    riser.LineNamesIn = linesIn;
                    riser.XmlContent = node.OuterXml;
                    riser.IsChanged = true;
                }
            }
        }



        /// <summary>
        /// Refreshes every member of riser's group except riser itself; each member's outgoing list
        /// leaves out both its own start lines and riser's, and riser's record stays as it was.
        /// </summary>
        public static void SetRiserLineNames(RiserRecord riser)
        {
            XmlDocument doc = new XmlDocument();
            foreach (var other in Globals.RiserList)
            {
                if (other.RiserName == riser.RiserName && riser.Handle != other.Handle)
                {
                    doc.LoadXml(other.XmlContent);
                    XmlNode node = doc.DocumentElement;

                    string linesIn = GetRiserLineNamesIn(other);
                    string linesOut = GetRisersLineNamesIn(other.Handle, riser.Handle, other.RiserName);

                    XmlUtils.SetAttributValue(node, "line_names_in", linesIn);
                    XmlUtils.SetAttributValue(node, "line_names_out", linesOut);

                    other.LineNamesOut = linesOut;
                    other.LineNamesIn = linesIn;
                    other.XmlContent = node.OuterXml;
                    other.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Refresh of the whole group, riser included.
        /// </summary>
        public static void UpdateRiserLines(RiserRecord riser)
        {
            SetRiserLineNames(riser.RiserName);
        }

        /// <summary>
        /// Refresh of the group members other than riser.
        /// </summary>
        public static void UpdateVariousRiserLines(RiserRecord riser)
        {
            SetRiserLineNames(riser);
        }
        /// <summary>
        /// For every other group member, sets the in-list from its start-point lines and writes
        /// LineNamesOut unchanged as its out-list, which is "-" when the argument is omitted.
        /// </summary>
        public static void SetNamesToOtherRisers(string RiserHandle, string RiserName, string LineNamesOut="-")
        {
            XmlDocument doc = new XmlDocument();
            foreach (var riser in Globals.RiserList)
            {
                if (riser.RiserName == RiserName && riser.Handle != RiserHandle)
                {
                    doc.LoadXml(riser.XmlContent);
                    XmlNode node = doc.DocumentElement;

                    string linesIn = GetRiserLineNamesIn(riser);
                    string linesOut = LineNamesOut;

                    XmlUtils.SetAttributValue(node, "line_names_in", linesIn);
                    XmlUtils.SetAttributValue(node, "line_names_out", linesOut);

                    riser.LineNamesOut = linesOut;
                    riser.LineNamesIn = linesIn;
                    riser.XmlContent = node.OuterXml;
                    riser.IsChanged = true;
                }
            }
        }
    }
}
