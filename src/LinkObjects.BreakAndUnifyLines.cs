/*
 * Helpers of the static partial class LinkObjects for finding ports in XML, breaking AutoCAD cable
 * lines and merging two named cable lines. The methods share the Globals.LineList cache of
 * CabelRecord segments, the Globals.UgoList and the Globals.xmlSettings document, and they keep
 * the cache in step with the drawing objects they change. BreakLineAtPoint must be called inside
 * an open Transaction. It shortens a Line, then either adds a second piece carrying the same cable
 * xrecord or gives the Line back its end. UnifyLines picks the name that survives, renames the
 * matching segments and their unit, riser and break links, rewrites the UGO ports, and then
 * deletes the old name.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;
using Cntrl = System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using DWPoint = System.Windows.Point;
using System.Xml;
using System.Linq;

namespace TelroVex
{
    static partial class LinkObjects
    {
        /// <summary>
        /// Looks up the id of the named port_type in the settings, then selects port elements that
        /// have a supported_type descendant with that id and the given multiline text. The default
        /// multiline is the string "false". Because the XPath starts with //, the search covers the
        /// whole document that owns ports, not only its children. If no port_type has that name,
        /// SelectSingleNode returns null and reading Attributes throws.
        /// </summary>
        public static XmlNodeList GetPortsByType(XmlNode ports, string port_type, string multiline = "false")
        {
            string port_type_id = Globals.xmlSettings.SelectSingleNode(
                "//port_type[@name='" + port_type + "']").Attributes["id"].Value;

            return ports.SelectNodes("//port[descendant::supported_type[@port_type='" + port_type_id + "' and @multiline='" + multiline + "']]");
        }

        /// <summary>
        /// Segments are checked in list order. For each segment, every UGO in the same drawing that
        /// sits at its start or end point and has non-empty master_types is tested. The handle of
        /// the first one whose master types accept LineType is returned, or null if none do.
        /// </summary>
        public static string GetMainUgo(string LineType, List<CabelRecord> Segments)
        {
            foreach (CabelRecord R in Segments)
            {
                foreach (UgoRecord U in Globals.UgoList)
                {
                    if (U.Position != R.StartPoint && U.Position != R.EndPoint) continue;
                    if (U.DwgID == R.DwgID && U.master_types != null && U.master_types != "")
                    {
                        bool bFlag = XmlUtils.IsMasterType(U.master_types, LineType);
                        if (bFlag) return U.Handle;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a line name only when it is unambiguous for the first UGO at the point whose
        /// Ports text is not empty. If that UGO has two ports supporting the type, ccount reaches 2
        /// and the result is an empty string.
        /// </summary>
        public static string GetLineNameAtPoint(Point3d? StartPoint, string SelectedLineType, List<UgoRecord> UgoList)
        {
            string result = "";
            string line_name = "";
            XmlDocument docxml = new XmlDocument();
            // если в ugo много multiline портов в точке, то выбрать тот, по которому только одна
            try
            {
                // UGOs at the point with empty Ports are skipped and the search goes on. The break
                // below stops at the first UGO that has ports, even if none of them matched.
                foreach (UgoRecord U in UgoList)
                {

                    if (U.Position != StartPoint) continue;
                    int ccount = 0;
                    if ((U.Ports != null) && (U.Ports != ""))
                    {

                        // Ports holds a fragment of sibling port elements, so it is wrapped in a
                        // single root to make it parse. Each call to LoadXml replaces what the
                        // reused document held before.
                        docxml.LoadXml("<ports>" + U.Ports + "</ports>");
                        XmlNode r = docxml.DocumentElement;
                        if (r != null)
                        {
                            XmlNodeList OrderNodes = r.SelectNodes("//port");
                            if (OrderNodes != null)
                            {
                                foreach (XmlNode node in OrderNodes)
                                {

                                    string ptyps = XmlUtils.GetAttributValue(node, "supported_types", "");
                                    // supported_types is a semicolon-separated list compared token
                                    // by token for an exact match. A port that lists the type
                                    // twice adds 2 to ccount.
                                    string[] ptyp_single_array = ptyps.Split(';');
                                    foreach (var ptyp_single in ptyp_single_array)
                                    {
                                        if (ptyp_single == SelectedLineType)
                                        {
                                            var ln = XmlUtils.GetAttributValue(node, "line_name", "");
                                            if (ln != "")
                                            {
                                                // Only the first non-empty line_name is kept, while
                                                // every match still counts toward ccount.
                                                if (line_name == "") line_name = ln;
                                            }
                                            ccount++;
                                        } //.if (ptyp_single == SelectedLineType)
                                    }// foreach (var ptyp_single...
                                }
                            }
                            if (ccount == 1 && line_name != "")
                            {
                                result = line_name;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                docxml = null;
            }
            return result;
        }

        /// <summary>
        /// Splits the selected Line at BreakPoint1. For example, (0,0)-(10,0) broken at (4,0)
        /// becomes (0,0)-(4,0) plus a new line (4,0)-(10,0). Nothing happens if the id is null or
        /// the object is not a Line.
        /// </summary>
        public static void BreakLineAtPoint(Document doc, Transaction tr, Point3d BreakPoint1, StructSelectedLine SelectedLine)
        {
            if (SelectedLine.ID != ObjectId.Null)
            {
                BlockTable bt = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject((bt)[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                DBObject obj = null;
                obj = tr.GetObject(SelectedLine.ID, OpenMode.ForRead);
                if (obj != null & obj is Line)
                {
                    // The original end point is kept so it can become the far end of the new
                    // piece, or be restored if no piece is added.
                    Point3d pt2 = (obj as Line).EndPoint;
                    bool bPieceAdded = false;
                    obj.UpgradeOpen();
                    (obj as Line).EndPoint = BreakPoint1;
                    // The cached record is matched by the handle's decimal string and updated
                    // together with the entity.
                    CabelRecord CR = Globals.LineList.Find(Item => Item.Handle == SelectedLine.ID.Handle.Value.ToString());
                    if (CR != null)
                    {
                        CR.EndPoint = BreakPoint1;
                        CR.IsChanged = true;
                    }
                   BaseUtils.MoveObjectDown(tr, obj as Line);
                    // A second piece is made only when the Line carries the cable xrecord under
                    // Globals.KeyCabel and has a cached record.
                    ObjectId xDictID = obj.ExtensionDictionary;
                    if (xDictID != ObjectId.Null)
                    {
                        DBDictionary xDict = (DBDictionary)tr.GetObject(xDictID, OpenMode.ForRead);
                        if (xDict.Contains(Globals.KeyCabel))
                        {
                            ResultBuffer rbD = null;
                            rbD = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                            if (rbD != null)
                            {
                                CabelRecord CRec = Globals.LineList.Find(Item => Item.Handle == obj.ObjectId.Handle.Value.ToString());
                                if (CRec != null)
                                {
                                    string LineName = CRec.lsName;
                                    string PathName = CRec.Path;
                                    string LineType = CRec.type;
                                    // The second piece is created only when the segment's line
                                    // name equals the selected name; otherwise the line is given
                                    // back its original end point below.
                                    if (SelectedLine.SelectedLineName == LineName)
                                    {

                                        // The new piece copies color, color index and layer from
                                        // the shortened Line. It is appended to model space before
                                        // its xrecord is set.
                                        using (Line acLine = new Line(((obj as Line).EndPoint), pt2))
                                        {
                                            acLine.Color = (obj as Line).Color;
                                            acLine.ColorIndex = (obj as Line).ColorIndex;
                                            acLine.Layer = (obj as Line).Layer;
                                            btr.AppendEntity(acLine);
                                            tr.AddNewlyCreatedDBObject(acLine, true);

                                            string CabelData = CRec.XmlContent;
                                            // Group code 1 stores the cable's XmlContent as a
                                            // string. The same XML is then registered with a new
                                            // CabelRecord for the piece, keeping the name, type,
                                            // path and Cabel_ID of the original.
                                            ResultBuffer rbP = new ResultBuffer(new TypedValue(1, CabelData));
                                            BaseUtils.SetXrecordByObject(tr, acLine, Globals.KeyCabel, rbP);
                                            Globals.LineList.Add(new CabelRecord(acLine.Id, acLine.Id.Handle.Value.ToString(), BaseUtils.GetDwgID(doc.Name),
                                                LineName, LineType, acLine.StartPoint, acLine.EndPoint, PathName, CRec.Cabel_ID, CRec.XmlContent));

                                            BaseUtils.MoveObjectDown(tr, acLine);
                                            bPieceAdded = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Without this restore, a Line that was not split would stay shortened at the
                    // break point, and so would its cached record.
                    if (!bPieceAdded)
                    {
                        (obj as Line).EndPoint = pt2;
                        if (CR != null) CR.EndPoint = pt2;
                    }
                }
            }
        }
        /// <summary>
        /// Merges two lines of LineType that meet at pt1 and pt2 under one name and returns that
        /// name. It returns an empty string when both points lead to the same segments.
        /// </summary>
        public static string UnifyLines(Document doc, string LineName1, string LineName2, string LineType, Point3d pt1, Point3d pt2, List<UgoRecord> UgoList1, List<UgoRecord> UgoList2)
        {
            XmlDocument docxml = new XmlDocument();
            string NewLineName = "";
            string OldLineName = "";

            // Renames one cached segment only when its type is LineType and its name equals
            // Old_LineName. The unit, riser and break links at both of its end points are moved
            // from OldLineName to the new name.
            void InnerChangeLineName(string SegHandle, string Old_LineName, string New_LineName)
            {
                CabelRecord CRec = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                if (CRec == null) return;
                if (CRec.type == LineType)
                {
                    if (CRec.lsName == Old_LineName)
                    {
                        // заменить имя, изменить ugo и в ugolist
                        EditUnitLink(CRec.DwgID, (Point3d)CRec.StartPoint, OldLineName, New_LineName);
                        EditUnitLink(CRec.DwgID, (Point3d)CRec.EndPoint, OldLineName, New_LineName);
                        EditRiserLink(CRec.DwgID, (Point3d)CRec.StartPoint, OldLineName, New_LineName);
                        EditRiserLink(CRec.DwgID, (Point3d)CRec.EndPoint, OldLineName, New_LineName);
                        EditBreakLink(CRec.DwgID, (Point3d)CRec.StartPoint, OldLineName, New_LineName);
                        EditBreakLink(CRec.DwgID, (Point3d)CRec.EndPoint, OldLineName, New_LineName);
                        CRec.lsName = New_LineName;
                        CRec.IsChanged = true;
                    }
                }
            }
            // Rewrites the port line names of every UGO in the list, sharing the docxml document
            // of the enclosing method.
            void InnerChangeUgo(List<UgoRecord> UgoList, string Old_LineName, string New_LineName)
            {  //change ugo
               //for change line Names in Ugo
                foreach (UgoRecord U in UgoList)
                {
                    UgoSetPortByLineName(docxml, U.Handle,
                        LineType, Old_LineName, New_LineName);
                }

            }

            StructLineName SLine1, SLine2;
            SLine1 = LineUtils.DecodeLineName(LineName1);
            SLine2 = LineUtils.DecodeLineName(LineName2);
            string[] Path1 = { }, Path2 = { };
            // Splitting an empty string would give one empty element, so an empty path is left as
            // a zero-length array.
            if (SLine1.Path.Length > 0)
            {
                Path1 = SLine1.Path.Split('.');
            }
            if (SLine2.Path.Length > 0)
            {
                Path2 = SLine2.Path.Split('.');
            }

            // определить основной и резервный
            if (Path1.Length > Path2.Length)
            {
                NewLineName = LineName1;
                OldLineName = LineName2;
            }
            else
                if (Path2.Length > Path1.Length)
            {
                NewLineName = LineName2;
                OldLineName = LineName1;
            }
            else
            { //если только одна ветвь
                // With equal path depth, the lower line number survives, and an empty number
                // counts as 0. A tie keeps LineName1. int.Parse throws if the number is not
                // numeric.
                if (SLine1.Line_number == "") SLine1.Line_number = "0";
                if (SLine2.Line_number == "") SLine2.Line_number = "0";
                int Line_number1 = int.Parse(SLine1.Line_number);
                int Line_number2 = int.Parse(SLine2.Line_number);
                if (Line_number1 < Line_number2)
                {
                    NewLineName = LineName1;
                    OldLineName = LineName2;

                }
                else if (Line_number2 < Line_number1)
                {
                    NewLineName = LineName2;
                    OldLineName = LineName1;

                }
                else
                {
                    NewLineName = LineName1;
                    OldLineName = LineName2;
                }
            }
            // Segments are gathered from each point with Globals.SEARCH_ALL, limited to LineType
            // and that side's line name.
            List<CabelRecord> segments1 = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, pt1, pt1, LineType, LineName1);
            List<CabelRecord> segments2 = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, pt2, pt2, LineType, LineName2);
            //проверка
            if (IsSameSegments(segments1, segments2)) return "";
            bool bFlag = false;
            foreach (CabelRecord CR in segments1)
            {
                if (CR.type == LineType)
                {
                    // Only segments still named OldLineName that are not main-line names are
                    // renamed. The inner check skips the case where both names are equal.
                    if (!LineUtils.IsLineFromMain(CR.lsName) && CR.lsName != "" && CR.lsName != null && CR.lsName == OldLineName)
                    {
                        if (CR.lsName != NewLineName)
                        {
                            InnerChangeLineName(CR.Handle, CR.lsName, NewLineName);
                           
                            // для дальнейшего изменения Ugo
                            bFlag = true;
                        }
                    }
                }
            }
            // UGO ports are rewritten only for the side where at least one segment was renamed.
            if (bFlag)
            {
                InnerChangeUgo(UgoList1, OldLineName, NewLineName);
            }
            // The flag is reset so the second side's UGOs depend only on its own renames.
            bFlag = false;
            foreach (CabelRecord CR in segments2)
            {
                if (CR.type == LineType)
                {
                    if (!LineUtils.IsLineFromMain(CR.lsName) && CR.lsName != "" && CR.lsName != null && CR.lsName == OldLineName)
                    {
                        if (CR.lsName != NewLineName)
                        {
                            InnerChangeLineName(CR.Handle, CR.lsName, NewLineName);
                            // для дальнейшего изменения Ugo
                            bFlag = true;
                        }
                    }
                }
            }
            if (bFlag)
            {
                InnerChangeUgo(UgoList2, OldLineName, NewLineName);
            }
            // The old name is deleted only after every segment and UGO has been moved to the new
            // name.
            LineUtils.DeleteLineByName(OldLineName);
            return NewLineName;
        }
        /// <summary>
        /// Returns true when both lists have the same count and each segment in Segments1 has a
        /// segment in Segments2 with the same end points, in either direction. Two empty lists give
        /// true. The match is not one-to-one, so duplicates in Segments1 may all match one entry in
        /// Segments2.
        /// </summary>
        public static bool IsSameSegments(List<CabelRecord> Segments1, List<CabelRecord> Segments2)
        {
            bool bFlag = false;
            if (Segments1.Count == Segments2.Count)
            {
                bFlag = true;
                foreach (CabelRecord seg1 in Segments1)
                {
                    bool DFlag = false;
                    foreach (CabelRecord seg2 in Segments2)
                    {
                        if ((seg1.StartPoint == seg2.StartPoint && seg1.EndPoint == seg2.EndPoint) ||
                            (seg1.EndPoint == seg2.StartPoint && seg1.StartPoint == seg2.EndPoint))
                        {
                            DFlag = true;
                            break;
                        }
                    }
                    if (!DFlag) return false;
                }
            }
            return bFlag;
        }

    }
}
