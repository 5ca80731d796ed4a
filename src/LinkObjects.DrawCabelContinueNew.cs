/*
 * Lets the user continue one or more selected communication lines one segment at a time, using a
 * rubber-band jig that starts from the previous end point. For each segment the code looks at what
 * lies at both ends: a block carrying UGO, riser, break or unit records, a container entity, or an
 * existing cable of the same type. Then, for each selected line, it resolves the line's name and
 * master device, creates the new segment and updates ports, renumbering and the riser, break and
 * unit line lists. Each segment runs in its own transaction. On success it calls UpdateDwg and
 * commits; on rejection it aborts and calls CancelDwg, so the shared LineList, UgoList, UnitList,
 * RiserList and BreakList stay in step with the drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using ACSp = Autodesk.Windows.ACSp;
using static TelroVex.XmlUtils;
using static TelroVex.BaseUtils;
using static TelroVex.Globals;
using System.Xml.XPath;
using GroundCAD;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.BoundaryRepresentation;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// StartPoint is the first anchor of the jig, and it is also the point used to exclude a
        /// unit's own cables at the end side. The LinesList1 entries are edited in place (name and
        /// IsLink1), so later segments of the same command reuse what earlier ones resolved.
        /// </summary>
        public static void DrawCabel_Continue_NEW(Document doc, Point3d StartPoint, List<StructSelectedLine> LinesList1)
        {
            // Drawing identifier, stamped on the single fallback point used when no segments exist
            // at an end.
            string curDwgID = GetDwgID(doc.Name);
            // Collects the ids of every segment this command creates, across all loop passes. The
            // cable searches at the start and end points skip these ids, so a freshly drawn
            // segment is never picked as a cable to split.
            ObjectIdCollection DeletedIDs = new ObjectIdCollection();
            string SelectedLineName1 = "";
            ObjectId startBlockId;
            ObjectId endBlockId;
            string SelectedLineType1 = "";
            string SelectedLineName2 = "";
            string SelectedLineType = "";
            ObjectId cabelId1 = ObjectId.Null;
            ObjectId cabelId2 = ObjectId.Null;
            // Accumulator passed by ref to RenumberUgoCascade. It is declared outside both loops,
            // so it gathers results across all lines and segments of the command.
            List<UgoRecord> UGO_list_line = new List<UgoRecord>();
            List<CabelRecord> seg1 = new List<CabelRecord>();
            List<CabelRecord> seg2 = new List<CabelRecord>();
            List<CabelRecord> sub_seg1;
            List<CabelRecord> sub_seg2;
            List<UgoRecord> UGO_list_1 = new List<UgoRecord>();
            List<UgoRecord> UGO_list_2 = new List<UgoRecord>();
            List<StructPoints> points_list_1 = new List<StructPoints>();
            List<StructPoints> points_list_2 = new List<StructPoints>();
            Point3d start_pt;
            Point3d end_pt;
            // Points where an existing cable is to be split. Each is consumed and nulled by the
            // first BreakLineAtPoint call that uses it, so a cable is split at most once per
            // segment.
            Point3d? brake1_point = null;
            Point3d? brake2_point = null;
            StructMainUGO main_ugo_info1 = new StructMainUGO();
            StructMainUGO main_ugo_info2 = new StructMainUGO();
            // One XmlDocument is reused for every xrecord and xdata payload. Each LoadXml replaces
            // the previous content, so a node taken from it is only valid until the next load.
            XmlDocument xDoc = new XmlDocument();

            //<READ PARAMS>
            StructDwgParam dwg_params = GetDwgParams(System.IO.Path.GetFileName(doc.Name));
            // Drawing scale, used to size the pick window and passed to the jig, GetNearestObject
            // and InsertBoxAtPoint.
            double scale = dwg_params.Scale;
            // An empty selection ends the command before the document is locked or any system
            // variable is changed.
            if (LinesList1.Count == 0)
            {
                return;
            }

            // PICKBOX is returned as a boxed short, hence the direct cast.
            short pickboxSize = (short)Application.GetSystemVariable("PICKBOX");
            // Converts the pick box to a drawing-unit window size. For example, PICKBOX 3 and
            // scale 100 give 3 * 100 / 16 = 18.75, so CrossingArea is (9.375, 9.375, 0) and each
            // search window is an 18.75-unit square centred on the point.
            double pickboxSize2 = pickboxSize * scale / 16.0;
            Vector3d CrossingArea = new Vector3d(pickboxSize2 / 2, pickboxSize2 / 2, 0);
            // UCS origin offset. Window corners are taken in the current UCS, so a WCS point is
            // shifted back by it before the window is built around it.
            Vector3d UcsOffset = (Point3d.Origin.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem)- Point3d.Origin);
            //</READ PARAMS>

            bool has_line = false;

            // The document lock is held for the whole interactive loop, so every transaction and
            // system-variable change below runs under it.
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock thislock = doc.LockDocument())
            {
                Editor ed = doc.Editor;
                start_pt = StartPoint;
                end_pt = StartPoint;
                // This loop has no exit condition. It ends only through a return inside it (a
                // cancelled jig or container data with fewer than two values) or through an
                // exception thrown outside the inner try.
                while (true)
                {

                    // Per-segment success flag. Any rejection below clears it, and the code after
                    // the try then aborts the transaction and restores the lists instead of
                    // committing.
                    bool main_success_flag = true;
                    UgoRecord startBlock_info = null;
                    UgoRecord endBlock_info = null;
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        // Stays true after the finally below, so the commit-or-abort decision
                        // rests on main_success_flag alone.
                        bool line_is_finished = true;
                        BlockReference startBlock = null;
                        BlockReference endBlock = null;
                        try
                        {

                            //the first line
                            Line tempLine = new Line(end_pt, end_pt);
                            // Preview line built at the current end point and moved from UCS to
                            // WCS so the jig draws it where the user sees the cursor.
                            tempLine.LinetypeScale = 5;
                            tempLine.TransformBy(doc.Editor.CurrentUserCoordinateSystem);

                            // The object snap mode is replaced only while the jig and the segment
                            // processing run. The finally below always puts the stored value back,
                            // including on a cancel return or an exception.
                            int osmode_store = Convert.ToInt32(Application.GetSystemVariable("osmode"));
                            Application.SetSystemVariable("osmode", 193);

                            try
                            {
                                // The jig starts at end_pt, which on the first pass is StartPoint
                                // and afterwards is the end of the previous accepted segment.
                                LineJigger2 mJig = new LineJigger2(end_pt, 1, scale);
                                mJig.AddEntity(tempLine);
                                // A false result means the user cancelled. The preview line is
                                // disposed and the command returns; the using block disposes the
                                // transaction without a commit, so nothing from this pass is kept.
                                has_line = mJig.Jig();
                                if (!has_line)
                                {
                                    tempLine.Dispose();
                                    return;
                                }

                                mJig.TransformEntities();

                                //start_pt
                                start_pt = end_pt;
                                // The new segment runs from the previous end to the jigged point.
                                // end_pt may still be snapped onto a block's insertion point
                                // further down.
                                end_pt = mJig.mEndPoint;

                                // The preview line is collapsed onto the new end point once the
                                // jig has finished.
                                tempLine.StartPoint = end_pt;
                                tempLine.EndPoint = end_pt;

                                // Passed by ref to every CreateNewLine call of this segment, so a
                                // value set by one selected line is visible to the next.
                                XmlElement Ports = null;
                                brake1_point = null;
                                brake2_point = null;

                                // OrderBy is lazy, so the order is rebuilt on each pass of the
                                // outer loop and takes into account names assigned to the lines on
                                // earlier segments. LinesList1 is known to be non-empty here, so
                                // First cannot throw.
                                var SelectedLines = LinesList1.OrderBy(p => (p.SelectedLineName));
                                // The end searches below run before the per-line loop and filter
                                // by the first selected line's type.
                                SelectedLineType1 = SelectedLines.First().SelectedLineType;

                                string RiserHandle = "";
                                string BreakHandle = "";
                                string UnitHandle = "";
                                string start_type = "";
                                string end_type = "";

                                // Stays null unless the end-point search finds existing lines of
                                // the first selected type that the new segment can join.
                                StructSelectedLine struct_selected_line_search = null;
                                bool line1_is_agree = false;

                                // A block near the jig start is read to derive start_type. The
                                // xrecord checks that follow decide whether the block is a UGO
                                // device, a unit, or both.
                                startBlockId = GetNearestObject(doc.Database, tr, mJig.mStartPoint, scale);
                                if (startBlockId != ObjectId.Null)
                                {
                                    startBlock = tr.GetObject(startBlockId, OpenMode.ForRead, false) as BlockReference;
                                    if (startBlock != null)
                                    {
                                        ResultBuffer pUGObuf = GetXrecordByObject(tr, startBlock, KeyUGO);
                                        if (pUGObuf != null)
                                        {
                                            startBlock_info = UgoList.Find(delegate (UgoRecord Item)
                                            {
                                                // UGO records are keyed by the decimal string of the
                                                // block's handle value, so the comparison uses
                                                // Handle.Value.ToString rather than the hex form.
                                                return Item.Handle == startBlock.Id.Handle.Value.ToString();
                                            });
                                            if (startBlock_info != null)
                                            {
                                                startBlock_info.IsChanged = true;
                                                // IsChanged marks the record for UpdateDwg, and the
                                                // position is refreshed from the block in case it
                                                // was moved.
                                                startBlock_info.Position = startBlock.Position;
                                                // SelectedLineType1 holds the first selected line's
                                                // type here; the per-line loop further down sets
                                                // each line's own.
                                                bool type2_has_master = IsMasterType(startBlock_info.master_types, SelectedLineType1);
                                                if (type2_has_master)
                                                {
                                                    if (startBlock_info.Path != "")
                                                    {
                                                        // For a master device the type is the dotted path
                                                        // plus the position number. For example, Path "1.2"
                                                        // and PositNumber "5" give "1.2.5"; an empty path
                                                        // gives just "5".
                                                        start_type = startBlock_info.Path + "." + startBlock_info.PositNumber;
                                                    }
                                                    else
                                                    {
                                                        start_type = startBlock_info.PositNumber;
                                                    }
                                                }
                                                else
                                                {
                                                    start_type = startBlock_info.Path;
                                                }
                                            }
                                        }
                                        // The unit xrecord is checked after the UGO one, so a
                                        // block carrying both ends up with the unit's path in
                                        // start_type.
                                        pUGObuf = GetXrecordByObject(tr, startBlock, KeyUnit);
                                        if (pUGObuf != null)
                                        {
                                            UnitRecord unit_info = UnitList.Find(delegate (UnitRecord Item)
                                            {
                                                return Item.Handle == startBlock.Id.Handle.Value.ToString();
                                            });
                                            if (unit_info != null)
                                            {
                                                unit_info.Position = startBlock.Position;
                                                start_type = unit_info.Path;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no block at the start, a crossing window around the
                                    // start point looks for a cable of the first selected type.
                                    PromptSelectionResult pSelRes1 = ed.SelectCrossingWindow(start_pt - UcsOffset - CrossingArea, start_pt - UcsOffset + CrossingArea);
                                    if (pSelRes1.Status == PromptStatus.OK)
                                    {
                                        if (pSelRes1.Value.Count > 0)
                                        {
                                            ObjectId[] Ids = pSelRes1.Value.GetObjectIds();
                                            List<StructCabel> Cabels = GetCabelsInfo(tr, Ids);
                                            foreach (StructCabel Cabel in Cabels)
                                            {
                                                if (Cabel.Type == SelectedLineType1)
                                                {
                                                    // A cable whose ends both differ from start_pt is
                                                    // one the point lies inside. Only such a cable is
                                                    // taken, and only if this command did not draw it.
                                                    if (Cabel.StartPoint != start_pt && Cabel.EndPoint != start_pt)
                                                    {
                                                        if (Cabel.StartPoint != null && DeletedIDs.IndexOf(Cabel.ID) < 0)
                                                        {
                                                            cabelId1 = Cabel.ID;
                                                            start_type = Cabel.Path;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }

                                endBlockId = GetNearestObject(doc.Database, tr, mJig.mEndPoint, scale);
                                if (endBlockId != ObjectId.Null)
                                {
                                    endBlock = tr.GetObject(endBlockId, OpenMode.ForRead, false) as BlockReference;
                                    if (endBlock != null)
                                    {
                                        // The segment end is snapped to the block's insertion
                                        // point, so the new line finishes exactly on the device
                                        // rather than where the user clicked.
                                        end_pt = endBlock.Position;
                                        ResultBuffer pUGObuf = GetXrecordByObject(tr, endBlock, KeyUGO);

                                        if (pUGObuf != null)
                                        {
                                            // Same handle lookup as for the start block. The
                                            // resulting endBlock_info later decides whether the
                                            // user is asked to draw over equipment that cannot be
                                            // linked.
                                            endBlock_info = UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == endBlock.Id.Handle.Value.ToString(); });


                                            if (endBlock_info != null)
                                            {
                                                endBlock_info.IsChanged = true;
                                                endBlock_info.Position = endBlock.Position;
                                                // The master check uses the first selected line's
                                                // type, since the per-line loop has not run yet.
                                                bool type1_has_master = IsMasterType(endBlock_info.master_types, SelectedLineType1);
                                                if (type1_has_master)
                                                {
                                                    if (endBlock_info.Path != "")
                                                    {
                                                        end_type = endBlock_info.Path + "." + endBlock_info.PositNumber;
                                                    }
                                                    else
                                                    {
                                                        end_type = endBlock_info.PositNumber;
                                                    }
                                                }
                                                else
                                                {
                                                    end_type = endBlock_info.Path;
                                                }
                                            }



                                            {
                                                // The first typed value of the UGO xrecord holds the
                                                // device description as XML text.
                                                TypedValue[] ugo_info_TV = pUGObuf.AsArray();

                                                string xml_UGO = (ugo_info_TV[0].Value).ToString();
                                                xDoc.LoadXml(xml_UGO);
                                                var ugo_node = xDoc.DocumentElement;

                                                string type = Find_Master_Types(ugo_node);
                                                string ugo_acronim = GetAttributValue(ugo_node, "acronym", "");

                                                string ugo_number = GetAttributValue(ugo_node, "position_number", "");
                                                string ugo_name = GetAttributValue(ugo_node, "position_name", "");
                                                string ugo_address_count = GetAttributValue(ugo_node, "address_count", "");
                                                string ugo_type = GetAttributValue(ugo_node, "position_type", "");
                                                string ugo_path = GetAttributValue(ugo_node, "path", "");
                                                string ugo_acceptable_attribute;


                                                List<string> ugo_supported_cabelTypes = new List<string>();

                                                // The XPath starts with //, so it searches from the
                                                // document root. Because the loaded document is this
                                                // UGO record, that is the same as searching under
                                                // ugo_node.
                                                var supported_ports = ugo_node.SelectSingleNode("//ports");
                                                var pemitted_ports = GetPortsByType(supported_ports, SelectedLineType1, "false");
                                                foreach (XmlNode port in pemitted_ports)
                                                {
                                                    ugo_acceptable_attribute = GetAttributValue(port, "supported_types", "");
                                                    // supported_types is a semicolon list. For example,
                                                    // "A;B" splits into "A" and "B", and only a code
                                                    // equal to the first selected type is kept, once.
                                                    var supported_cabCodes = ugo_acceptable_attribute.Split(';');

                                                    foreach (string supported_cabCode in supported_cabCodes)
                                                    {
                                                        if (supported_cabCode == SelectedLineType1 && ugo_supported_cabelTypes.IndexOf(supported_cabCode) < 0)
                                                        {
                                                            ugo_supported_cabelTypes.Add(supported_cabCode);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The riser, break and unit xrecords are tested one after
                                        // another, so a single block can set more than one of the
                                        // three handles.
                                        if ((pUGObuf = GetXrecordByObject(tr, endBlock, KeyRiser)) != null)
                                        {
                                            TypedValue[] riser_info_TV = pUGObuf.AsArray();
                                            string xml_Riser = (riser_info_TV[0].Value).ToString();
                                            xDoc.LoadXml(xml_Riser);
                                            var Riser_node = xDoc.DocumentElement;
                                            // A non-empty RiserHandle later causes the line name
                                            // to be added to that riser and blocks the join branch
                                            // for this segment.
                                            RiserHandle = endBlock.Id.Handle.Value.ToString();
                                            List<string> riser_supported_cabelTypes = new List<string>();
                                        }
                                        if ((pUGObuf = GetXrecordByObject(tr, endBlock, KeyBreak)) != null)
                                        {
                                            TypedValue[] break_info_TV = pUGObuf.AsArray();
                                            string xml_Break = (break_info_TV[0].Value).ToString();
                                            xDoc.LoadXml(xml_Break);
                                            var Break_node = xDoc.DocumentElement;
                                            // A non-empty BreakHandle has the same two effects for
                                            // the break record.
                                            BreakHandle = endBlock.Id.Handle.Value.ToString();
                                            string pos_name = GetAttributValue(Break_node, "position_name", "");
                                            List<BreakRecord> break_device = BreakUtils.GetBreakByName(pos_name);
                                            List<string> break_supported_cabelTypes = new List<string>();
                                        }
                                        if ((pUGObuf = GetXrecordByObject(tr, endBlock, KeyUnit)) != null)
                                        {
                                            TypedValue[] unit_info_TV = pUGObuf.AsArray();
                                            string xml_Unit = (unit_info_TV[0].Value).ToString();
                                            xDoc.LoadXml(xml_Unit);
                                            var unit_node = xDoc.DocumentElement;
                                            UnitHandle = endBlock.Id.Handle.Value.ToString();
                                            string pos_name = GetAttributValue(unit_node, "position_name", "");
                                            List<string> cabel_names = new List<string>();
                                            // Gathers the names of cables touching the command's
                                            // original StartPoint, not the current start_pt. These
                                            // names are excluded from the unit's list below.
                                            foreach (CabelRecord SL1 in LineList)
                                            {
                                                if (SL1.StartPoint == StartPoint || SL1.EndPoint == StartPoint)
                                                {
                                                    if (cabel_names.IndexOf(SL1.lsName) < 0)
                                                    {
                                                        cabel_names.Add(SL1.lsName);
                                                    }
                                                }
                                            }

                                            List<string> cabelNames_NODE = new List<string>();
                                            string ns1 = GetAttributValue(unit_node, "line_names", "");

                                            // line_names is a semicolon list. For example,
                                            // "L1;L2;;L3" with L1 touching StartPoint leaves L2
                                            // and L3; empty entries are dropped.
                                            string[] names1 = ns1.Split(';');
                                            foreach (string nam in names1)
                                            {
                                                if (cabelNames_NODE.IndexOf(nam) < 0 && nam != "" && cabel_names.IndexOf(nam) < 0)
                                                {
                                                    cabelNames_NODE.Add(nam);
                                                }
                                            }

                                            List<string> node_Seg_Names = new List<string>();
                                            foreach (string LN in cabelNames_NODE)
                                            {
                                                CabelRecord SL = LineList.Find(delegate (CabelRecord Item) { return Item.lsName == LN; });
                                                if (SL != null)
                                                {
                                                    // Matching cables are collected by segment handle,
                                                    // so two cables that share one segment count only
                                                    // once.
                                                    if (SL.type == SelectedLineType1 && node_Seg_Names.IndexOf(SL.SegID.Handle.Value.ToString()) < 0)
                                                    {
                                                        node_Seg_Names.Add(SL.SegID.Handle.Value.ToString());
                                                    }
                                                }
                                            }


                                            // Any matching segment produces a search object with a
                                            // null ID and the first selected type. Its name is
                                            // whatever SelectedLineName2 holds at this point.
                                            if (node_Seg_Names.Count > 0)
                                            {
                                                struct_selected_line_search = new StructSelectedLine();
                                                struct_selected_line_search.ID = ObjectId.Null;
                                                struct_selected_line_search.SelectedLineType = SelectedLineType1;
                                                struct_selected_line_search.SelectedLineName = SelectedLineName2;
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // Ids starts empty, so a failed or cancelled window selection
                                    // simply skips the block below.
                                    ObjectId[] Ids = new ObjectId[0];
                                    PromptSelectionResult pSelRes1 = ed.SelectCrossingWindow(end_pt - UcsOffset - CrossingArea, end_pt - UcsOffset + CrossingArea);
                                    if (pSelRes1.Status == PromptStatus.OK)
                                    {
                                        Ids = pSelRes1.Value.GetObjectIds();
                                    }
                                    if (Ids.Count() > 0)
                                    {
                                        // Only the first entity in the window is examined.
                                        DBObject obj = tr.GetObject(Ids[0], OpenMode.ForRead);
                                        if (obj != null)
                                        {
                                            Entity ent = (Entity)obj;
                                            ResultBuffer resBuf = ent.GetXDataForApplication(KeyContainer);
                                            if (resBuf != null)
                                            {
                                                string xml_string = "";
                                                XmlNode cont_node;
                                                TypedValue[] tva = resBuf.AsArray();
                                                // The container xdata carries its XML in the second
                                                // typed value. With fewer than two values the whole
                                                // command returns; the transaction is disposed
                                                // uncommitted and the snap mode is restored by the
                                                // finally.
                                                if (tva.Count() >= 2)
                                                {

                                                    xml_string = tva[1].Value.ToString();
                                                    xDoc.LoadXml(xml_string);
                                                    cont_node = xDoc.DocumentElement;
                                                }
                                                else return;

                                                string cont_type = GetChildNodeValue(cont_node, "type", "");
                                                string owner_handle = GetChildNodeValue(cont_node, "owner", "");
                                                string line_names = "";


                                                // Only unit and cabinet containers supply line
                                                // names. For other types line_names stays empty and
                                                // splits into a single empty entry, which is
                                                // filtered out, so no cables are found.
                                                if (cont_type == "unit" || cont_type == "cabinet")
                                                {
                                                    UnitRecord unit = UnitList.Find(delegate (UnitRecord Item) { return Item.Handle == owner_handle; });
                                                    line_names = unit.LineNames;
                                                }
                                                // UnitHandle is set to the container's owner
                                                // whatever the container type, which later routes
                                                // this segment to the unit update instead of the
                                                // join branch.
                                                UnitHandle = owner_handle;
                                                List<string> cabel_names = new List<string>();

                                                var names1 = line_names.Split(';');
                                                foreach (string nam in names1)
                                                {
                                                    if (cabel_names.IndexOf(nam) < 0 && nam != "")
                                                    {
                                                        cabel_names.Add(nam);
                                                    }
                                                }

                                                List<CabelRecord> node_Cabel_names = new List<CabelRecord>();
                                                foreach (string LN in cabel_names)
                                                {
                                                    CabelRecord cabel = LineList.Find(delegate (CabelRecord Item) { return Item.lsName == LN; });
                                                    if (cabel != null)
                                                    {
                                                        if (cabel.SegID != ObjectId.Null && cabel.type == SelectedLineType1 && node_Cabel_names.IndexOf(cabel) < 0)
                                                        {
                                                            node_Cabel_names.Add(cabel);
                                                        }
                                                    }
                                                }

                                                // A name is taken only when exactly one cable of the
                                                // type belongs to the container. With several, the
                                                // search object is still created, but
                                                // SelectedLineName2 keeps its earlier value.
                                                if (node_Cabel_names.Count == 1 && node_Cabel_names[0].lsName != "")
                                                {
                                                    SelectedLineName2 = node_Cabel_names[0].lsName;
                                                }

                                                if (node_Cabel_names.Count > 0)
                                                {
                                                    struct_selected_line_search = new StructSelectedLine();
                                                    struct_selected_line_search.ID = ObjectId.Null;
                                                    struct_selected_line_search.SelectedLineType = SelectedLineType1;
                                                    struct_selected_line_search.SelectedLineName = SelectedLineName2;
                                                }
                                            }
                                            else
                                            {
                                                // Without container xdata, the window contents are
                                                // read directly as cables.
                                                List<StructCabel> Cabels = GetCabelsInfo(tr, Ids);

                                                List<StructCabel> node_Cabel_names = new List<StructCabel>();
                                                foreach (StructCabel scab in Cabels)
                                                {
                                                    if (scab.ID != ObjectId.Null && scab.Type == SelectedLineType1 && node_Cabel_names.IndexOf(scab) < 0)
                                                    {
                                                        node_Cabel_names.Add(scab);
                                                    }
                                                }
                                                if (node_Cabel_names.Count == 1 && node_Cabel_names[0].lsname != "")
                                                {
                                                    SelectedLineName2 = node_Cabel_names[0].lsname;
                                                }
                                                foreach (StructCabel Cabel in Cabels)
                                                {
                                                    if (Cabel.Type == SelectedLineType1)
                                                    {
                                                        // As at the start point, only a cable that the end
                                                        // point lies inside, and that this command did not
                                                        // draw, is chosen for splitting.
                                                        if (Cabel.StartPoint != end_pt && Cabel.EndPoint != end_pt)
                                                        {
                                                            if (Cabel.StartPoint != null && DeletedIDs.IndexOf(Cabel.ID) < 0)
                                                            {
                                                                cabelId2 = Cabel.ID;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                                // Everything below runs once per selected line, in name order,
                                // inside the segment's single transaction. A rejection for one
                                // line clears the flag for the whole segment.
                                foreach (StructSelectedLine SelectedLine in SelectedLines)
                                {
                                    // Both ids and the second name are reset at the start of each
                                    // selected line.
                                    cabelId1 = ObjectId.Null;
                                    cabelId2 = ObjectId.Null;

                                    SelectedLineName1 = SelectedLine.SelectedLineName;
                                    SelectedLineType1 = SelectedLine.SelectedLineType;
                                    SelectedLineType = "";
                                    SelectedLineName2 = "";

                                    string type1 = "";
                                    string deviceLinePath = "";
                                    string element1_posit_number = "";

                                    // Existing segments of this line's type that touch the start
                                    // point. These become the points used to find the devices
                                    // connected on that side.
                                    seg1 = GetListOfSegments(doc.Name, SEARCH_ALL, start_pt, start_pt, SelectedLineType1, "");

                                    // Only when the start is not a UGO device: the gathered
                                    // segments of the found cable are split at start_pt and merged
                                    // with those already at the point. The break point is recorded
                                    // once.
                                    if (cabelId1 != ObjectId.Null && startBlock_info == null)
                                    {
                                        DBObject dbobj = tr.GetObject(cabelId1, OpenMode.ForRead);
                                        // The cable's own start point is used to gather the chain
                                        // of segments the cable belongs to before it is divided.
                                        sub_seg1 = GetListOfSegments(doc.Name, SEARCH_ALL, (dbobj as Line).StartPoint, (dbobj as Line).StartPoint, SelectedLineType1, "");
                                        sub_seg1 = DivideSegmentAtPoint(sub_seg1, cabelId1, start_pt);

                                        seg1 = UnifySegments(seg1, sub_seg1);

                                        if (!brake1_point.HasValue)
                                        {
                                            brake1_point = start_pt;
                                        }
                                    }


                                    //second line
                                    seg2 = GetListOfSegments(doc.Name, SEARCH_ALL, end_pt, end_pt, SelectedLineType1, "");


                                    // Same split-and-merge at the end point, for a cable found
                                    // there when the end is not a UGO device.
                                    if (cabelId2 != ObjectId.Null && endBlock_info == null)
                                    {
                                        DBObject dbobj = tr.GetObject(cabelId2, OpenMode.ForRead);
                                        sub_seg2 = GetListOfSegments(doc.Name, SEARCH_ALL, (dbobj as Line).StartPoint, (dbobj as Line).StartPoint, SelectedLineType1, "");
                                        sub_seg2 = DivideSegmentAtPoint(sub_seg2, cabelId2, end_pt);

                                        seg2 = UnifySegments(seg2, sub_seg2);

                                        if (!brake2_point.HasValue)
                                        {
                                            brake2_point = end_pt;
                                        }
                                    }


                                    // With no segments at the start, a single point at start_pt
                                    // carrying the current drawing id stands in, so the device
                                    // lookup still searches at the clicked location.
                                    if (seg1.Count > 0)
                                    {
                                        points_list_1 = GetPointsOfLines(seg1);
                                    }
                                    else
                                    {
                                        points_list_1.Clear();
                                        StructPoints point = new StructPoints();
                                        point.Position = start_pt;
                                        point.DwgID = curDwgID;
                                        points_list_1.Add(point);
                                    }


                                    // Same fallback for the end side, using end_pt.
                                    if (seg2.Count > 0)
                                    {
                                        points_list_2 = GetPointsOfLines(seg2);
                                    }
                                    else
                                    {
                                        points_list_2.Clear();
                                        StructPoints point = new StructPoints();
                                        point.Position = end_pt;
                                        point.DwgID = curDwgID;
                                        points_list_2.Add(point);
                                    }


                                    // Devices connected to each side, found from the collected
                                    // points.
                                    UGO_list_1 = GetListUgo(points_list_1, 0, null);
                                    UGO_list_2 = GetListUgo(points_list_2, 0, null);

                                    // The lookup by the line's stored path is tried first. The
                                    // older search by points is used only when it finds nothing.
                                    UgoRecord main_device1 = FindMainUGO_New(SelectedLineType1, SelectedLine.Path, points_list_1, UGO_list_1);
                                    if (main_device1 == null)
                                    {
                                        main_device1 = FindMainUGO(SelectedLineType1, points_list_1, UGO_list_1, "");
                                    }

                                    // main_ugo_info1 describes the start-side master device. Its
                                    // Xml_UGO is empty when none was found, and the checks below
                                    // rely on that.
                                    main_ugo_info1 = GetMainUgoInfo(main_device1, SelectedLineType1, "", SelectedLine.Cabel_ID);
                                    // Name resolution order: the name of a line already at the
                                    // start point, then the master device's line name, then a new
                                    // name made of the type's acronym and a unique number (for
                                    // example "K" and 7 give "K7"). The result is stored back on
                                    // the selected line so later segments reuse it.
                                    if (SelectedLineName1 == "" || SelectedLineName1 == null)
                                    {
                                        SelectedLineName1 = GetLineNameAtPoint(start_pt, SelectedLineType1, UGO_list_1);
                                        if (SelectedLineName1 == "" && main_ugo_info1.Xml_UGO != null && main_ugo_info1.Xml_UGO != "" && main_ugo_info1.lsName != "")
                                        {
                                            SelectedLineName1 = main_ugo_info1.lsName;
                                        }
                                        if (SelectedLineName1 == "")
                                        {
                                            SelectedLineName1 = GetAcronymByLineType(SelectedLineType1) + LineUtils.GetUniqueLineNumber(SelectedLineType1, null);
                                        }
                                        SelectedLine.SelectedLineName = SelectedLineName1;
                                    }

                                    // Duplicates are removed before the break calls below.
                                    seg1 = DeleteSameSegments(seg1);
                                    seg2 = DeleteSameSegments(seg2);


                                    // Pending splits are applied now and their points nulled. The
                                    // end-side split is given the search object describing the
                                    // line found at the end, which may be null.
                                    if (brake1_point.HasValue)
                                    {
                                        BreakLineAtPoint(doc, tr, brake1_point.Value, SelectedLine);
                                        brake1_point = null;
                                    }

                                    if (brake2_point.HasValue)
                                    {
                                        BreakLineAtPoint(doc, tr, brake2_point.Value, struct_selected_line_search);
                                        brake2_point = null;
                                    }

                                    // Both names are decoded before any renaming, so the
                                    // UGO_number checks further down compare the names as they
                                    // stood here.
                                    StructLineName struct_name1 = LineUtils.DecodeLineName(SelectedLineName1);
                                    StructLineName struct_name2 = LineUtils.DecodeLineName(SelectedLineName2);

                                    StructMainUGO curr_ugo = null;
                                    // The start-side device counts as the line's master only if
                                    // its XML is present and its master types include this line
                                    // type.
                                    bool pos1_type_is_master = IsMasterType(main_ugo_info1.MasterLsTypes, SelectedLineType1);
                                    if (main_ugo_info1.Xml_UGO != null && main_ugo_info1.Xml_UGO != "" && pos1_type_is_master)
                                    {
                                        curr_ugo = main_ugo_info1;
                                    }

                                    if (curr_ugo != null)
                                    {
                                        deviceLinePath = curr_ugo.Path;
                                        element1_posit_number = curr_ugo.PositNumber;
                                        if (curr_ugo.Path != "")
                                        {
                                            // type1 follows the same Path.PositNumber format as
                                            // the start and end types above, and it is passed to
                                            // CreateNewLine and the renumbering.
                                            type1 = curr_ugo.Path + "." + curr_ugo.PositNumber;
                                        }
                                        else
                                        {
                                            type1 = curr_ugo.PositNumber;
                                        }
                                    }
                                    else
                                    {
                                        type1 = "";
                                        element1_posit_number = "";
                                    }

                                    string popName = "";

                                    // Join branch: a line of the same type was found at the end,
                                    // and the end is not a riser, break or unit. The two sides'
                                    // names and master devices are reconciled before drawing.
                                    if (struct_selected_line_search != null && struct_selected_line_search.SelectedLineType == SelectedLineType1 && RiserHandle == "" && BreakHandle == "" && UnitHandle == "")
                                    {
                                        string true_name1 = "";
                                        string true_name2 = "";
                                        StructLineName struct_name;

                                        // When both names already match, the second side is not
                                        // resolved again, and main_ugo_info2 keeps the value it
                                        // had before.
                                        if (SelectedLineName1 != SelectedLineName2)
                                        {
                                            SelectedLineName2 = struct_selected_line_search.SelectedLineName;

                                            SelectedLineType = struct_selected_line_search.SelectedLineType;
                                            UgoRecord ugo2 = FindMainUGO_New(SelectedLineType, struct_selected_line_search.Path, points_list_2, UGO_list_2);
                                            if (ugo2 == null)
                                            {
                                                ugo2 = FindMainUGO(SelectedLineType, points_list_2, UGO_list_2, "");
                                            }
                                            main_ugo_info2 = GetMainUgoInfo(ugo2, SelectedLineType, SelectedLineName1, struct_selected_line_search.Cabel_ID);
                                            if (SelectedLineName2 == "" || SelectedLineName2 == null)
                                            {
                                                // The end-side name falls back to a line at the end
                                                // point, then to the end device's line name. Unlike
                                                // the start side, no new name is generated here.
                                                SelectedLineName2 = GetLineNameAtPoint(end_pt, SelectedLineType1, UGO_list_2);
                                                if (SelectedLineName2 == "" && main_ugo_info2.Xml_UGO != null && main_ugo_info2.Xml_UGO != "" && main_ugo_info2.lsName != "")
                                                {
                                                    SelectedLineName2 = main_ugo_info2.lsName;
                                                }
                                            }
                                            bool type2_contain_master = IsMasterType(main_ugo_info2.MasterLsTypes, SelectedLineType);
                                            // Both sides have a master device for the line type.
                                            // If their positions differ, the user is told that one
                                            // line cannot be linked to different master devices,
                                            // and the segment is rejected.
                                            if (
                                                (main_ugo_info1.Xml_UGO != null && main_ugo_info1.Xml_UGO != "") && pos1_type_is_master
                                                && (main_ugo_info2.Xml_UGO != null && main_ugo_info2.Xml_UGO != "") && type2_contain_master
                                                )
                                            {
                                                Point3d? position1 = main_ugo_info1.Position;
                                                Point3d? position2 = main_ugo_info2.Position;
                                                if (position1 != position2)
                                                {
                                                    MessageBox.Show(SelectedLineName1 + ": Нельзя связывать одну линию с разными ведущими устройствами.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                    end_pt = mJig.mStartPoint;
                                                    tempLine.Dispose();
                                                    cabelId2 = ObjectId.Null;
                                                    brake2_point = null;
                                                    main_success_flag = false;
                                                    // This continue moves to the next selected line, not
                                                    // to the next segment. The cleared flag still makes
                                                    // the code after the try abort the whole segment and
                                                    // restore the lists.
                                                    continue;
                                                }
                                            }
                                        }

                                        // The start side's master device wins. The end side's
                                        // device is used only when the start side has none.
                                        bool type1_contain_master = IsMasterType(main_ugo_info2.MasterLsTypes, SelectedLineType);
                                        if ((main_ugo_info1.Xml_UGO != null && main_ugo_info1.Xml_UGO != "") && pos1_type_is_master)
                                        {
                                            curr_ugo = main_ugo_info1;
                                        }
                                        else if ((main_ugo_info2.Xml_UGO != null && main_ugo_info2.Xml_UGO != "") && type1_contain_master)
                                        {
                                            curr_ugo = main_ugo_info2;
                                        }
                                        if (curr_ugo != null)
                                        {
                                            deviceLinePath = curr_ugo.Path;
                                            element1_posit_number = curr_ugo.PositNumber;
                                            if (curr_ugo.Path != "")
                                            {
                                                type1 = curr_ugo.Path + "." + curr_ugo.PositNumber;
                                            }
                                            else
                                            {
                                                type1 = curr_ugo.PositNumber;
                                            }
                                        }
                                        else
                                        {
                                            type1 = "";
                                            element1_posit_number = "";
                                        }
                                        true_name1 = SelectedLineName1;
                                        true_name2 = SelectedLineName2;
                                        struct_name = LineUtils.DecodeLineName(SelectedLineName1);
                                        // Both names are rebuilt from the chosen device's path and
                                        // position number, keeping each name's own acronym and
                                        // line number, so both sides carry the master device's
                                        // prefix.
                                        SelectedLineName1 = LineUtils.GetLineName(deviceLinePath, element1_posit_number, struct_name.Acronym, struct_name.Line_number);
                                        struct_name = LineUtils.DecodeLineName(SelectedLineName2);
                                        SelectedLineName2 = LineUtils.GetLineName(deviceLinePath, element1_posit_number, struct_name.Acronym, struct_name.Line_number);

                                        if (true_name1 != SelectedLineName1)
                                            popName = true_name1;
                                        else
                                            popName = true_name2;

                                        if (LineUtils.IsLineFromMain(true_name1) && !LineUtils.IsLineFromMain(true_name2))
                                            popName = true_name1;
                                        else if (!LineUtils.IsLineFromMain(true_name1) && LineUtils.IsLineFromMain(true_name2))
                                            popName = true_name2;

                                        // A zero-length segment (the user picked the start point
                                        // again) draws nothing but still goes through the port and
                                        // list updates below.
                                        if (start_pt != end_pt)
                                        {
                                            struct_name = LineUtils.DecodeLineName(SelectedLineName1);
                                            if (brake1_point.HasValue)
                                            {
                                                BreakLineAtPoint(doc, tr, brake1_point.Value, SelectedLine);
                                                brake1_point = null;
                                            }
                                            if (brake2_point.HasValue)
                                            {
                                                BreakLineAtPoint(doc, tr, brake2_point.Value, struct_selected_line_search);
                                                brake2_point = null;
                                            }
                                            // A name that carries a device number is copied onto
                                            // the side whose name carries none. When the start
                                            // side receives it, the selected line is updated too,
                                            // so later segments use it.
                                            if (struct_name1.UGO_number != "" && struct_name2.UGO_number == "")
                                            {
                                                SelectedLineName2 = SelectedLineName1;
                                            }
                                            else if (struct_name2.UGO_number != "" && struct_name1.UGO_number == "")
                                            {
                                                SelectedLineName1 = SelectedLineName2;
                                                SelectedLine.SelectedLineName = SelectedLineName1;
                                            }

                                            // The new segment is created from end_pt to start_pt
                                            // with the resolved type and name. The returned ids
                                            // are recorded so later cable searches skip them.
                                            List<ObjectId> ids = CreateNewLine(tr, doc, ref Ports, SelectedLineType1, SelectedLineName1, GetDwgID(doc.Name), SelectedLine.Cabel_ID, end_pt, start_pt, type1);

                                            if (ids != null)
                                            {
                                                foreach (ObjectId id in ids)
                                                {
                                                    DeletedIDs.Add(id);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when nothing joinable lies at the end, or when
                                        // the end is a riser, break or unit. The segment is drawn
                                        // as a plain continuation of the selected line.
                                        line1_is_agree = true;

                                        // A UGO device at the end that could not be joined makes
                                        // the user choose. The message asks whether to continue
                                        // the line over the equipment; No rejects the segment for
                                        // the whole transaction and moves to the next selected
                                        // line.
                                        if (endBlock_info != null)
                                        {
                                            DialogResult dialogResult = MessageBox.Show(SelectedLineName1 + ": Оборудование не может быть связано.\nПродолжить линию связи поверх?", "Сообщение", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (dialogResult == DialogResult.No)
                                            {
                                                cabelId2 = ObjectId.Null;
                                                brake2_point = null;
                                                main_success_flag = false;
                                                continue;
                                            }
                                            else
                                            {
                                                line1_is_agree = true;
                                            }
                                        }

                                        if (line1_is_agree)
                                        {
                                            // Only the start-side split is applied on this path.
                                            if (brake1_point.HasValue)
                                            {
                                                BreakLineAtPoint(doc, tr, brake1_point.Value, SelectedLine);
                                                brake1_point = null;
                                            }



                                            if (start_pt != end_pt)
                                            {

                                                List<ObjectId> ids = CreateNewLine(tr, doc, ref Ports, SelectedLineType1, SelectedLineName1, GetDwgID(doc.Name), SelectedLine.Cabel_ID, end_pt, start_pt, type1);

                                                if (ids != null)
                                                {
                                                    foreach (ObjectId id in ids)
                                                    {
                                                        DeletedIDs.Add(id);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The same name propagation is applied on both paths, so ports
                                    // and lists below receive the reconciled name.
                                    if (struct_name1.UGO_number != "" && struct_name2.UGO_number == "")
                                    {
                                        SelectedLineName2 = SelectedLineName1;
                                    }
                                    else if (struct_name2.UGO_number != "" && struct_name1.UGO_number == "")
                                    {
                                        SelectedLineName1 = SelectedLineName2;
                                        SelectedLine.SelectedLineName = SelectedLineName1;
                                    }


                                    // Start-side device ports are set only once per selected line.
                                    // IsLink1 stays set on the list entry, so later segments skip
                                    // this step.
                                    if (!SelectedLine.IsLink1)
                                    {
                                        foreach (UgoRecord ugo in UGO_list_1)
                                        {
                                            UgoSetPortByHandle(ugo.Handle, SelectedLineType1, SelectedLineName1);
                                        }
                                        SelectedLine.IsLink1 = true;
                                    }



                                    // End-side device ports are set on every segment, always with
                                    // the start-side name.
                                    foreach (UgoRecord ugo in UGO_list_2)
                                    {
                                        UgoSetPortByHandle(ugo.Handle, SelectedLineType1, SelectedLineName1);
                                    }

                                    if (curr_ugo != null)
                                    {
                                        // Renumbering starts from the master device chosen above,
                                        // using its drawing, handle and position. It runs only
                                        // when a master device exists.
                                        UtilsRenumber.RenumberUgoCascade(curr_ugo.DwgID, curr_ugo.Handle, curr_ugo.Position.Value, type1, SelectedLineType1, SelectedLineName1, ref UGO_list_line, false, "");
                                    }


                                    if (RiserHandle != "")
                                    {
                                        RiserRecord risRec = RiserList.Find(delegate (RiserRecord Item) { return Item.Handle == RiserHandle; });
                                        if (risRec != null)
                                        {
                                            // Whether the name was already listed is checked
                                            // before the riser's lines are refreshed, so the
                                            // message reports only a newly added line.
                                            bool IsLineone1 = RiserUtils.FindRiserLineName(risRec.RiserName, SelectedLineName1);
                                            RiserUtils.UpdateRiserLines(risRec);
                                            if (!IsLineone1)
                                            {
                                                // Reports that the line was added to the riser.
                                                doc.Editor.WriteMessage("\nСтояку добавлена линия: \"" + SelectedLineName1 + "\"");
                                            }
                                        }
                                    }


                                    if (BreakHandle != "")
                                    {
                                        BreakRecord brrec = BreakList.Find(delegate (BreakRecord Item) { return Item.Handle == BreakHandle; });
                                        if (brrec != null)
                                        {
                                            // Same check-then-update for the break, followed by a
                                            // message that the line was added to the break.
                                            bool IsLineone1 = BreakUtils.FindBreakLineName(brrec.BreakName, SelectedLineName1);
                                            BreakUtils.UpdateBreakLines(brrec.BreakName);
                                            if (!IsLineone1)
                                            {
                                                doc.Editor.WriteMessage("\nРазрыву добавлена линия: \"" + SelectedLineName1 + "\"");
                                            }
                                        }

                                    }

                                    if (UnitHandle != "")
                                    {
                                        UnitRecord unit = UnitList.Find(delegate (UnitRecord Item) { return Item.Handle == UnitHandle; });
                                        if (unit != null)
                                        {
                                            // For a unit the update call itself reports whether
                                            // the name was already present. The message says the
                                            // line was added to a node or to a cabinet, depending
                                            // on the unit's type.
                                            bool IsLineone1 = UnitUtils.UpdateUnitLines(unit.Handle);
                                            if (!IsLineone1)
                                            {
                                                if (unit.Type == "unit")
                                                {
                                                    doc.Editor.WriteMessage("\nУзлу добавлена линия: \"" + SelectedLineName1 + "\"");
                                                }
                                                else
                                                {
                                                    doc.Editor.WriteMessage("\nШкафу добавлена линия: \"" + SelectedLineName1 + "\"");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Restores the user's object snap mode on every exit from the
                                // block above.
                                Application.SetSystemVariable("osmode", osmode_store);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The finally below always sets the flag back to true, so the
                            // segment is rejected through main_success_flag and rolled back.
                            line_is_finished = false;
                            main_success_flag = false;
                            // The exception text is shown and the segment is rolled back below.
                            ed.WriteMessage("\n" + ex.Message);
                        }
                        finally
                        {
                            line_is_finished = true;

                        }
                        if (line_is_finished)
                        {
                            if (main_success_flag == true)
                            {
                                if (has_line)
                                {
                                    if (start_pt != end_pt)
                                    {
                                        // Box blocks are inserted at whichever ends of a non-empty
                                        // segment IsBox reports.
                                        if (IsBox(start_pt))
                                        {
                                            InsertBoxAtPoint(doc, tr, start_pt, scale);
                                        }
                                        if (IsBox(end_pt))
                                        {
                                            InsertBoxAtPoint(doc, tr, end_pt, scale);
                                        }
                                    }
                                }
                                // Both blocks are raised in draw order, whichever of them was
                                // found.
                                MoveObjectUp(tr, startBlock);
                                MoveObjectUp(tr, endBlock);
                                // The in-memory lists are written into the drawing inside the same
                                // transaction, just before it is committed, and the loop goes on
                                // to the next segment.
                                UpdateDwg(tr, LineList, UgoList, UnitList, RiserList, BreakList);
                                tr.Commit();
                                continue;
                            }
                            // A rejected segment is rolled back in the drawing, and CancelDwg
                            // restores the lists. Resetting end_pt makes the next jig start again
                            // from the last accepted point.
                            tr.Abort();
                            CancelDwg(LineList, UgoList, UnitList, RiserList, BreakList);
                            end_pt = start_pt;
                            continue;
                        }
                        tr.Abort();
                    }
                }
            }

        }
    }
}
