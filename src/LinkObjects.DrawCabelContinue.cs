/*
 * Continues communication lines in the drawing one jigged segment at a time, linking each segment
 * to whatever it meets at either end. DrawCabel_Continue chains the segments through APoint and
 * BPoint. For every selected line it works out the end-side line, held in SLN2, from a device's
 * ports, a riser, a break, a unit or cabinet container, or a cable crossing the end point. That
 * choice drives naming, pending splits, line unification and main-device renumbering, after which
 * the segment is created and the riser, break and unit records are refreshed. The shared Globals
 * lists are written to the drawing before each commit and rolled back through CancelDwg whenever a
 * segment is aborted.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using TelroVex.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// Команда Продолжить кабель
        /// </summary>
        public static void DrawCabel_Continue(Autodesk.AutoCAD.ApplicationServices.Document doc, Point3d StartPoint, List<StructSelectedLine> LinesList1)
        {
            // Continues a communication line from StartPoint, one segment per pass of the outer
            // loop. Each segment is jigged, matched at both ends to equipment, a riser, a break, a
            // unit or cabinet, or an existing cable, then named, drawn and committed in its own
            // transaction. The command ends only when the jig is cancelled or a segment cannot be
            // created.
            Editor editor = doc.Editor;
            // The drawing id is taken once from the document name. It is used only as the DwgID of
            // the single placeholder point built when no segments are found at an end, while
            // CreateNewLine calls GetDwgID again for every segment.
            string DocumentID = BaseUtils.GetDwgID(doc.Name);
            // Collects the ids of every segment created by this command. The crossing-cable
            // searches skip these ids so that a freshly drawn segment is never mistaken for an
            // existing cable to split or join.
            ObjectIdCollection RemovedCabels = new ObjectIdCollection();
            //выбранная линия
            string SelectedLineName1 = "";
            // Ids of existing cables that pass through APoint or BPoint without ending there. A
            // non-null id leads to that cable's segments being divided at the point and merged
            // into the left or right segment list. Both are reset for every selected line.
            ObjectId leftGoingLine;
            ObjectId rightGoingLine;
            // The "1" variables describe the selected line being continued. The "2" variables
            // describe the line found at the end of the segment and stay empty when nothing
            // suitable is found there.
            string SelectedLineType1 = "";
            string SelectedLineName2 = "";//пересекаемая линия
            string SelectedLineType2 = "";
            // Set only when the end lies on one specific existing cable, either found
            // automatically or chosen in the dialog. It then becomes the ID of SLN2, while the
            // device, riser, break and unit branches leave it null.
            ObjectId SelectedLineID = ObjectId.Null;
            // A new jig is built on every pass. The variable is kept outside the loop because its
            // start point is read again later in the pass to reset BPoint.
            LineJigger2 LineJigger;
            // Passed by reference to every RenumberUgoCascade call in the command. It therefore
            // accumulates across all segments and all selected lines and is never cleared here.
            List<UgoRecord> ResetUGOList = new List<UgoRecord>();



            // LeftLines and RightLines hold the segments found at APoint and BPoint for the
            // current type and name. The two "GoingLines" lists hold the segments of a cable
            // crossing one of those points, after it has been divided at that point.
            List<CabelRecord> LeftLines;
            List<CabelRecord> RightLines;
            List<CabelRecord> MainGoingLines;
            List<CabelRecord> AdditionalGoingLines;

            // UGO records reached from the left and right points. They feed the main-device
            // search, the name lookup at a point, UnifyLines, and the port assignment made after
            // the segment is drawn.
            List<UgoRecord> LeftLineUGO;
            List<UgoRecord> RightLineUGO;
            // Both lists are created up front so that the fallback branch can Clear and refill
            // them. When segments exist, GetPointsOfLines replaces them with new lists.
            List<StructPoints> LeftPoints = new List<StructPoints>();
            List<StructPoints> RightPoints = new List<StructPoints>();


            Point3d APoint;
            Point3d BPoint;
            // The block, if any, within the search radius of BPoint. It is recomputed for every
            // selected line, because BPoint may have been snapped or reset by the previous line.
            ObjectId RightNearestObject = ObjectId.Null;
            // A non-null value marks a pending split of a crossing cable at that point. The split
            // is applied to the left line with SLN and to the right line with SLN2, and then
            // cleared.
            Point3d? BreakPointLeft = null;
            Point3d? BreakPointRight = null;

            // Main-device data for the left and right ends. MainUgoRight is reset for each
            // selected line, while MainUgoLeft is overwritten whenever a left main UGO is looked
            // up.
            StructMainUGO MainUgoLeft = new StructMainUGO();
            StructMainUGO MainUgoRight = new StructMainUGO();
            // One XmlDocument is reused for the device, riser, break and container XML. Each
            // LoadXml replaces the previous content, so a node taken from an earlier load must not
            // be used after a later load.
            XmlDocument doc1 = new XmlDocument();
            // The drawing parameters are looked up by file name only. Their Scale sizes the pick
            // box, the nearest-object radius, the jig and the inserted boxes.
            StructDwgParam dwgParam = XmlUtils.GetDwgParams(System.IO.Path.GetFileName(doc.Name));
            double Scale = dwgParam.Scale;
            // With no selected lines there is nothing to continue. The method returns before the
            // document is locked or any transaction is started.
            if (LinesList1.Count == 0) return;

            // The PICKBOX system variable is unboxed directly as a short, so the cast relies on
            // the value having exactly that type.
            short PICKBOXsize = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PICKBOX");
            // The pick box is scaled to drawing units. For example, PICKBOX 3 at Scale 100 gives 3
            // * 100 / 16 = 18.75, so vec starts as (9.375, 9.375, 0).
            double pickBox = ((double)PICKBOXsize * Scale) / 16;
            //область выбора
            Vector3d vec = new Vector3d(pickBox / 2, pickBox / 2, 0);
            // The selection window vector holds only the pick box half-size. The crossing windows
            // below take UCS corners, so the WCS points are shifted back by the UCS origin.
            Point3d mUcsOrg = new Point3d().TransformBy(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
            // Set true once a jig is accepted and false again on cancel or when a segment cannot
            // be created. It decides whether boxes are inserted at the segment ends before commit.
            bool editCabel = false;

            // The document stays locked for the whole command, including the jigs and the modal
            // dialogs, and is released only when the method returns.
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLocker = doc.LockDocument())
            {
                // APoint and BPoint both start at StartPoint. After each accepted jig, APoint
                // takes the previous BPoint, so consecutive segments chain end to start.
                APoint = StartPoint;//первая точка слева
                BPoint = StartPoint;//первая

                // Each pass handles one jigged segment. The loop is left only through the return
                // after a cancelled jig, the return when a segment cannot be created, or the
                // return when container data is incomplete. In each case the using block disposes
                // the uncommitted transaction.
                while (true)
                {
                    // Set to false when a segment must be rejected after drawing has begun. A
                    // false result makes the code after the foreach abort the transaction and roll
                    // back the in-memory lists.
                    bool result = true;
                    // UGO records of the devices at the start and end. They are cleared once per
                    // pass, not per selected line, and are assigned only when a record is found,
                    // so a later selected line in the same pass can still see an earlier line's
                    // value.
                    UgoRecord rec1 = null;
                    UgoRecord rec2 = null;
                    // Each jigged segment gets its own transaction. It is committed only when
                    // canCommit and result both stay true; otherwise it is aborted and the
                    // in-memory lists are rolled back.
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        // Cleared by the catch block or by a failed CreateNewLine. Without it, a
                        // partly built segment would be committed.
                        bool canCommit = true;
                        // These are declared outside the try so that, after the linking logic has
                        // run, the blocks found at the two ends can be brought forward in draw
                        // order just before commit.
                        BlockReference blockRefLeft = null;
                        BlockReference blockRefRight = null;
                        // Names of the lines touched in this segment. Only these lines get their
                        // leaders redrawn before commit.
                        List<string> ChangedLines = new List<string>();
                        try
                        {
                            // A zero-length preview line at the current end, handed to the jig as
                            // the entity to stretch.
                            Line line = new Line(BPoint, BPoint);
                            // The preview's linetype scale is a fixed value that does not depend
                            // on the drawing scale.
                            line.LinetypeScale = 5;
                            // The preview line is transformed by the current UCS matrix, so it
                            // appears in the user's coordinate system.
                            line.TransformBy(doc.Editor.CurrentUserCoordinateSystem);
                            // The current object snap mode is saved before the jig overrides it.
                            // The finally block restores it even if the jig or the linking logic
                            // throws.
                            int osmode = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("osmode"));
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("osmode", 193);
                            try
                            {
                                // The jig starts at BPoint, which is the end of the previous
                                // segment, or StartPoint on the first pass.
                                LineJigger = new LineJigger2(BPoint, 1, Scale);
                                // Jig returns false when the user cancels. That path clears
                                // editCabel, disposes the preview and ends the whole command.
                                LineJigger.AddEntity(line);
                                if (LineJigger.Jig())
                                {
                                    editCabel = true;
                                    // Applies the final jig transform to the preview entity before
                                    // its end point is copied out.
                                    LineJigger.TransformEntities();
                                    // The end of the accepted segment becomes the new BPoint. The
                                    // temporary line is collapsed onto it so it does not show the
                                    // old segment.
                                    APoint = BPoint;
                                    BPoint = LineJigger.mEndPoint;
                                    line.StartPoint = BPoint;
                                    line.EndPoint = BPoint;

                                    // Passed by reference to every CreateNewLine call in this
                                    // pass, so the cable XML produced for one selected line is
                                    // visible to the next.
                                    XmlElement XCabel1 = null;
                                    // Break points from the previous segment are cleared so that a
                                    // split is never applied twice.
                                    BreakPointLeft = null;
                                    BreakPointRight = null;
                                    // Selected lines are processed in name order, so prompts and
                                    // merges happen in the same order for the same selection.
                                    var orderResult = LinesList1.OrderBy(p => p.SelectedLineName);
                                    // OrderBy sorts when the foreach begins, so renaming SLN
                                    // inside the loop does not change the order in which the lines
                                    // are visited.
                                    foreach (StructSelectedLine SLN in orderResult)
                                    {
                                        // leftFound is set when the end window holds a cable not
                                        // drawn by this command. rightFound allows the unlinked
                                        // segment to be drawn in the no-link branch.
                                        bool leftFound = false;
                                        bool rightFound = false;

                                        // All per-line state is reset here. A value left over from
                                        // the previous selected line would otherwise leak into
                                        // this line's join decision.
                                        leftGoingLine = ObjectId.Null;
                                        rightGoingLine = ObjectId.Null;
                                        // A non-empty handle means the end is a riser, break or
                                        // unit. This blocks the main-device reconciliation and
                                        // selects the matching record update after drawing.
                                        string RiserHandle = "";
                                        string BreakHandle = "";
                                        string UnitHandle = "";
                                        SelectedLineName1 = SLN.SelectedLineName;
                                        SelectedLineType1 = SLN.SelectedLineType;
                                        SelectedLineType2 = "";
                                        SelectedLineName2 = "";
                                        SelectedLineID = ObjectId.Null;
                                        MainUgoRight = new StructMainUGO();
                                        // These are filled from the chosen main device. path is
                                        // written into the new segment, and truncLineName and
                                        // positionNumber rebuild the two line names.
                                        string path = "";
                                        string EndPositionLocation = "";
                                        string positionNumber = "";
                                        string PositionLocation = "";
                                        string truncLineName = "";
                                        // f means the two lines will be merged. f4 means the user
                                        // declined to merge with an existing cable, so the segment
                                        // is drawn without any linking.
                                        bool f = false;
                                        bool f4 = false;
                                        // A null SLN2 means no end-side line was identified. It
                                        // sends the segment to the branch that asks whether to
                                        // draw over.
                                        StructSelectedLine SLN2 = null;
                                        //определяем начало
                                        ObjectId NearestObject = BaseUtils.GetNearestObject(doc.Database, tr, LineJigger.mStartPoint, Scale);
                                        if (NearestObject != ObjectId.Null)
                                        {
                                            //если начало на оборозовании                                            
                                            blockRefLeft = tr.GetObject(NearestObject, OpenMode.ForRead) as BlockReference;
                                            if (blockRefLeft != null)
                                            {
                                                // A block counts as a device only when it carries an
                                                // xrecord under the UGO key and its handle is in the
                                                // global UGO list.
                                                ResultBuffer? rbUgo = BaseUtils.GetXrecordByObject(tr, blockRefLeft, Globals.KeyUGO);
                                                if (rbUgo != null)
                                                {
                                                    // UGO records are matched by handle written as the
                                                    // decimal string of Handle.Value. The same form is
                                                    // used for riser, break and unit handles below.
                                                    rec1 = Globals.UgoList.Find(Item => Item.Handle == blockRefLeft.Id.Handle.Value.ToString());
                                                    if (rec1 != null)
                                                    {
                                                        rec1.IsChanged = true;
                                                        // The record's cached position is refreshed from the
                                                        // block, and IsChanged flags it for the drawing
                                                        // update before commit.
                                                        rec1.Position = blockRefLeft.Position;
                                                        // A device that is master for this line type
                                                        // contributes its own number to the location. For
                                                        // example, Path "1.2" and PositNumber "3" give
                                                        // "1.2.3", and an empty Path gives "3". A device
                                                        // that is not master passes on only its Path.
                                                        bool b = XmlUtils.IsMasterType(rec1.master_types, SelectedLineType1);
                                                        if (b)
                                                        {
                                                            if (rec1.Path != "")
                                                            {
                                                                PositionLocation = rec1.Path + "." + rec1.PositNumber;
                                                            }
                                                            else PositionLocation = rec1.PositNumber;
                                                        }
                                                        else PositionLocation = rec1.Path;
                                                    }
                                                }
                                                // A unit or cabinet at the start overrides any
                                                // location taken from a UGO on the same block.
                                                rbUgo = BaseUtils.GetXrecordByObject(tr, blockRefLeft, Globals.KeyUnit);
                                                if (rbUgo != null)
                                                {
                                                    // The unit lookup uses the same decimal handle form
                                                    // as the UGO lookup.
                                                    UnitRecord? uLeft = Globals.UnitList.Find(Item => Item.Handle == blockRefLeft.Id.Handle.Value.ToString());
                                                    if (uLeft != null)
                                                    {
                                                        uLeft.Position = blockRefLeft.Position;
                                                        PositionLocation = uLeft.Path;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //если начало в воздухе
                                            PromptSelectionResult result1 = editor.SelectCrossingWindow(APoint - mUcsOrg.GetAsVector() - (vec * 0.7), APoint - mUcsOrg.GetAsVector() + (vec * 0.7));
                                            if (result1.Status == PromptStatus.OK)
                                            {
                                                if (result1.Value.Count > 0)
                                                {
                                                    ObjectId[] idArray = result1.Value.GetObjectIds();
                                                    // Converts the picked entity ids into cable
                                                    // descriptions carrying type, line name, end points,
                                                    // path and id.
                                                    List<StructCabel> cabelJig = BaseUtils.GetCabelsInfo(tr, idArray);
                                                    List<StructCabel> filteredCabels = new List<StructCabel>();
                                                    foreach (StructCabel rec in cabelJig)
                                                    {
                                                        // Only cables of the same type and the same line
                                                        // name as the selected line can be continued from
                                                        // the start.
                                                        if (rec.Type == SelectedLineType1 && rec.lsname == SelectedLineName1)
                                                        {
                                                            filteredCabels.Add(rec);
                                                        }
                                                    }
                                                    foreach (StructCabel rec in filteredCabels)
                                                    {
                                                        if (rec.Type == SelectedLineType1)
                                                        {
                                                            // A cable that merely ends at APoint is already
                                                            // joined there. Only a cable passing through APoint
                                                            // is taken as leftGoingLine, to be split at that
                                                            // point later.
                                                            if (rec.StartPoint != APoint && rec.EndPoint != APoint && rec.StartPoint != null)
                                                            {
                                                                // Segments created earlier in this command are
                                                                // skipped, so the new segment is never split against
                                                                // itself.
                                                                if (RemovedCabels.IndexOf(rec.ID) < 0)
                                                                {
                                                                    leftGoingLine = rec.ID;
                                                                    // The crossing cable's path is taken as the start
                                                                    // location, and the search stops at the first
                                                                    // qualifying cable.
                                                                    PositionLocation = rec.Path;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        //определяем конец
                                        if (Globals.PullLine)
                                        {
                                            // With PullLine on, the end search uses the full Scale
                                            // as its radius. Otherwise it uses a third, so Scale
                                            // 100 gives 33.
                                            RightNearestObject = BaseUtils.GetNearestObject(doc.Database, tr, BPoint, Scale);
                                        }
                                        else
                                        {
                                            RightNearestObject = BaseUtils.GetNearestObject(doc.Database, tr, BPoint, Scale * 0.33);
                                        }

                                        if (RightNearestObject != ObjectId.Null)
                                        {
                                            //если конец на оборудовании
                                            blockRefRight = tr.GetObject(RightNearestObject, OpenMode.ForRead) as BlockReference;

                                            if (blockRefRight != null)
                                            {
                                                Point3d APoint1 = BPoint;
                                                // The end snaps to the block's insertion point.
                                                // APoint1 keeps the clicked point so it can be
                                                // restored if the device has no port for this line
                                                // type.
                                                BPoint = blockRefRight.Position;
                                                // The same block is tested in turn for UGO, riser,
                                                // break and unit data. The tests are independent, so
                                                // a later match overwrites SelectedLineName2, SLN2
                                                // and f set by an earlier one.
                                                ResultBuffer? rbUGO = BaseUtils.GetXrecordByObject(tr, blockRefRight, Globals.KeyUGO);

                                                if (rbUGO != null)
                                                {
                                                    // The end device's UGO record, if any, is marked
                                                    // changed and repositioned like the start device.
                                                    // Its non-null value later blocks splitting a
                                                    // crossing cable at the end and triggers the device
                                                    // prompt in the no-link branch.
                                                    rec2 = Globals.UgoList.Find(Item => Item.Handle == blockRefRight.Id.Handle.Value.ToString());
                                                    if (rec2 != null)
                                                    {
                                                        rec2.IsChanged = true;
                                                        rec2.Position = blockRefRight.Position;

                                                        bool b = XmlUtils.IsMasterType(rec2.master_types, SelectedLineType1);
                                                        if (b)
                                                        {
                                                            if (rec2.Path != "")
                                                            {
                                                                EndPositionLocation = rec2.Path + "." + rec2.PositNumber;
                                                            }
                                                            else EndPositionLocation = rec2.PositNumber;
                                                        }
                                                        else EndPositionLocation = rec2.Path;
                                                    }


                                                    // The first value of the UGO xrecord holds the
                                                    // device XML.
                                                    string UgoXML = ((TypedValue)rbUGO.AsArray().GetValue(0)).Value.ToString();
                                                    doc1.LoadXml(UgoXML);
                                                    XmlNode xUgo = doc1.DocumentElement;
                                                    // The device's master types come from its XML. They
                                                    // decide whether a free port gets a positional name
                                                    // or a new unique name.
                                                    string masterType = BaseUtils.Find_Master_Types(xUgo);
                                                    // PositNumber is read from the acronym attribute and
                                                    // PositName from position_number. PositName is the
                                                    // part that goes into generated port names.
                                                    string PositNumber = XmlUtils.GetAttributValue(xUgo, "acronym", "");
                                                    string PositName = XmlUtils.GetAttributValue(xUgo, "position_number", "");
                                                    string namePosName = XmlUtils.GetAttributValue(xUgo, "position_name", "");
                                                    string AddressCounter = XmlUtils.GetAttributValue(xUgo, "address_count", "");
                                                    string PositType = XmlUtils.GetAttributValue(xUgo, "position_type", "");
                                                    string Locations = XmlUtils.GetAttributValue(xUgo, "path", "");

                                                    List<string> SupportedList = new List<string>();
                                                    // The XPath searches from the document root and
                                                    // takes the first ports element. Without one, ports
                                                    // is null, the loop throws, and the outer catch
                                                    // aborts this segment.
                                                    XmlNode ports = xUgo.SelectSingleNode("//ports");
                                                    foreach (XmlNode port in ports.ChildNodes)
                                                    {
                                                        string type = XmlUtils.GetAttributValue(port, "supported_types", "");
                                                        // supported_types is a semicolon list. SupportedList
                                                        // ends up holding at most the selected line type,
                                                        // and only when some port supports it.
                                                        string[] lists = type.Split(';');
                                                        foreach (string item in lists)
                                                        {
                                                            if (item == SelectedLineType1 && SupportedList.IndexOf(item) < 0) SupportedList.Add(item);
                                                        }
                                                    }
                                                    // Multiline flag for the matching port, read from
                                                    // the multiline attribute of its supported_types
                                                    // entry.
                                                    bool mltl = false;
                                                    if (SupportedList.Count > 0)
                                                    {
                                                        // With ports supporting the type, the end-side type
                                                        // equals the selected type. Without such ports,
                                                        // BPoint is restored to the clicked point and no
                                                        // device link is made.
                                                        SelectedLineType2 = SupportedList[0];
                                                        //проверяем подходящие линии подключенные к оборудованию
                                                        SelectedLineName2 = "";

                                                        // Picks which existing port line the segment joins.
                                                        // When more than one port supports the type, a line
                                                        // numbered "1" takes the first named port line, and
                                                        // line number n takes the name of the n-th matching
                                                        // port. For example, line number "2" with a second
                                                        // matching port named X gives X. A single matching
                                                        // port gives its name when it has one.
                                                        int lineCounter = 0;
                                                        string SelectedLineName = "";
                                                        string FirstFreeLine = "";
                                                        // Only the line number part of the selected name is
                                                        // used in the port choice below.
                                                        StructLineName NameParts1 = LineUtils.DecodeLineName(SelectedLineName1);
                                                        bool foundLinkToLine = false;
                                                        // Iterating an XmlNode enumerates its child nodes,
                                                        // so each element directly under ports is treated as
                                                        // a port with a supported_types child.
                                                        foreach (XmlNode port in ports)
                                                        {
                                                            XmlNodeList suptyp = port.SelectSingleNode("supported_types").ChildNodes;
                                                            foreach (XmlNode sup in suptyp)
                                                            {
                                                                //определяем тип линии
                                                                string seltype = Globals.xmlSettings.DocumentElement.SelectSingleNode("port_types").SelectSingleNode("*[@id='" + XmlUtils.GetAttributValue(sup, "port_type", "") + "']").Attributes["name"].Value;
                                                                if (seltype == SelectedLineType1)
                                                                {
                                                                    // lineCounter counts matching entries, not ports, so
                                                                    // a port listing the type twice counts twice.
                                                                    lineCounter++;
                                                                    string selLine = XmlUtils.GetAttributValue(port, "line_name", "");
                                                                    if (lineCounter > 1)
                                                                    {
                                                                        if (NameParts1.Line_number == "1")
                                                                        {
                                                                            SelectedLineName = FirstFreeLine;
                                                                            foundLinkToLine = true;
                                                                        }
                                                                        else if (lineCounter.ToString() == NameParts1.Line_number)
                                                                        {
                                                                            SelectedLineName = selLine;
                                                                            foundLinkToLine = true;
                                                                        }
                                                                    }
                                                                    // mltl keeps the multiline flag of the last matching
                                                                    // port. It alone decides whether two main-device
                                                                    // lines may join at line 327.
                                                                    mltl = sup.Attributes["multiline"].Value == "true";
                                                                    // FirstFreeLine is the first non-empty line name
                                                                    // among matching ports, in document order.
                                                                    if (FirstFreeLine == "" && selLine != "") FirstFreeLine = selLine;
                                                                }
                                                            }
                                                        }
                                                        // When no rule matched, only a device with exactly
                                                        // one matching entry hands over its line name. With
                                                        // two or more entries and no match,
                                                        // SelectedLineName2 stays empty.
                                                        if (foundLinkToLine) SelectedLineName2 = SelectedLineName;
                                                        else if (lineCounter == 1 && FirstFreeLine != "") SelectedLineName2 = FirstFreeLine;


                                                        // f is true when the device has no line to join. In
                                                        // that case a name is chosen or created below
                                                        // without asking the user.
                                                        f = SelectedLineName2 == "";
                                                        // Identical names need no merge decision, so no
                                                        // prompt is shown and only SLN2 is filled.
                                                        if (SelectedLineName1 != SelectedLineName2)
                                                        {

                                                            // This holds whenever the names differ, since they
                                                            // cannot both be empty.
                                                            if (SelectedLineName1 != "" || SelectedLineName2 != "")
                                                            {
                                                                // Two lines that each come from a main device cannot
                                                                // be merged unless the port is multiline.
                                                                if (LineUtils.IsLineFromMain(SelectedLineName1) && LineUtils.IsLineFromMain(SelectedLineName2) && !mltl)
                                                                {
                                                                    // Shown when both names come from main devices and
                                                                    // the port is not multiline. This selected line is
                                                                    // skipped and the segment still proceeds for the
                                                                    // other lines.
                                                                    MessageBox.Show("Нельзя объединять линии " + SelectedLineName1 + " и " + SelectedLineName2 + " разных ведущих устройств.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                                    BPoint = LineJigger.mStartPoint;
                                                                    line.Dispose();
                                                                    rightGoingLine = ObjectId.Null;
                                                                    BreakPointRight = null;
                                                                    // This continue moves on to the next selected line
                                                                    // in the foreach, not to a new jig. BPoint is reset
                                                                    // to the jig start for that line.
                                                                    continue;
                                                                }

                                                                // No is the default, so with f already true the
                                                                // prompt is not shown and the msResult check below
                                                                // does nothing.
                                                                DialogResult msResult = DialogResult.No;
                                                                // The user is asked about the merge only when an
                                                                // existing line was found. Yes makes the merge
                                                                // proceed.
                                                                if (!f)
                                                                {
                                                                    msResult = MessageBox.Show("Объединить линию связи " + SelectedLineName1 + " с уже построенной?",
                                                        "Сообщение", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                                                    if (msResult == DialogResult.Yes)
                                                                    {
                                                                        f = true;
                                                                    }
                                                                }

                                                                if (f)
                                                                {
                                                                    // Reached when the device offered no line name. The
                                                                    // name is then taken from a dialog or generated.
                                                                    if (SelectedLineName2 == "" || SelectedLineName2 == null)
                                                                    {
                                                                        // busy holds named port lines and free holds
                                                                        // generated names for unnamed ports. Entries carry
                                                                        // only a name with a null id.
                                                                        List<StructCabel> busy = new List<StructCabel>();
                                                                        List<StructCabel> free = new List<StructCabel>();
                                                                        int num = 0;
                                                                        int FirstFreeNumber = 0;
                                                                        // Without a UGO record there are no ports to list,
                                                                        // so busy and free stay empty and the name is
                                                                        // created at line 457.
                                                                        if (rec2 != null)
                                                                        {
                                                                            //выбранная линия не определена, подключаем каб.0 и показываем окно с выбором свободных линий связи

                                                                            XmlNodeList nodes = xUgo.SelectNodes("//port");
                                                                            if (nodes != null)
                                                                            {
                                                                                foreach (XmlNode node in nodes)
                                                                                {
                                                                                    string type = XmlUtils.GetAttributValue(node, "supported_types", "");
                                                                                    string[] lists = type.Split(';');
                                                                                    foreach (string item in lists)
                                                                                    {
                                                                                        if (item == SelectedLineType1)
                                                                                        {
                                                                                            // num counts the ports of this type in document
                                                                                            // order, so it is the port number used in generated
                                                                                            // names.
                                                                                            num++;
                                                                                            string ln = XmlUtils.GetAttributValue(node, "line_name", "");
                                                                                            if (ln != "")
                                                                                            {
                                                                                                // A port that already carries a line name is offered
                                                                                                // as busy.
                                                                                                StructCabel rec = new StructCabel { lsname = ln, ID = ObjectId.Null };
                                                                                                busy.Add(rec);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                //если линия связи не определена - то подключаем первый из свободных или новый
                                                                                                bool b = XmlUtils.IsMasterType(masterType, SelectedLineType1);
                                                                                                if (b)
                                                                                                {
                                                                                                    // A free port on a master device is named from
                                                                                                    // location, acronym, position number and port
                                                                                                    // number. For example, acronym "A", PositName "5"
                                                                                                    // and port 2 give "A5.2", with Locations prefixed
                                                                                                    // when present. A non-master device gets a new
                                                                                                    // unique name of its own type.
                                                                                                    if (Locations == "") ln = XmlUtils.GetAcronymByLineType(SelectedLineType1) + PositName + "." + num.ToString();
                                                                                                    else ln = Locations + XmlUtils.GetAcronymByLineType(SelectedLineType1) + PositName + "." + num.ToString();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // A non-master device's free port is offered a fresh
                                                                                                    // name, the type acronym followed by a unique number
                                                                                                    // for that type.
                                                                                                    ln = XmlUtils.GetAcronymByLineType(SelectedLineType2) + LineUtils.GetUniqueLineNumber(SelectedLineType2, null);

                                                                                                }
                                                                                                StructCabel rec = new StructCabel();
                                                                                                rec.lsname = ln;
                                                                                                rec.ID = ObjectId.Null;
                                                                                                free.Add(rec);
                                                                                                // The first free port is remembered for the
                                                                                                // automatic choice made when no port is busy.
                                                                                                if (FirstFreeNumber == 0) FirstFreeNumber = num;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }

                                                                        // When every port of this type is busy, the dialog
                                                                        // offers only busy lines. When some are free, the
                                                                        // next branch offers both lists.
                                                                        if (busy.Count > 0 && num == busy.Count && xUgo != null)
                                                                        {
                                                                            // Every matching port is busy, so only the busy list
                                                                            // is offered and the user must pick an existing
                                                                            // line.
                                                                            using (FrmLineSelect LineSelect = new FrmLineSelect())
                                                                            {
                                                                                // The dialog is told the device tag, the selected
                                                                                // line type and the device XML's id attribute.
                                                                                LineSelect.MainUGO = XmlUtils.GetAttributValue(xUgo, "tag", "");
                                                                                LineSelect.SelectedLineType = SelectedLineType1;
                                                                                LineSelect.BusyList = busy;
                                                                                LineSelect.CabelDesctiption = "";
                                                                                LineSelect.SelectedLineID = XmlUtils.GetAttributValue(xUgo, "id", "");
                                                                                // The dialog runs as an AutoCAD modal dialog while
                                                                                // the document lock and transaction are held.
                                                                                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(LineSelect) == DialogResult.OK)
                                                                                {
                                                                                    // The chosen name becomes the end-side line, and f
                                                                                    // stays true, so the merge proceeds.
                                                                                    SelectedLineName2 = LineSelect.SelectedLineName;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Cancelling the dialog abandons only this selected
                                                                                    // line. Its splits are cleared and the next selected
                                                                                    // line starts from the jig's start point.
                                                                                    BPoint = LineJigger.mStartPoint;
                                                                                    line.Dispose();
                                                                                    leftGoingLine = ObjectId.Null;
                                                                                    BreakPointLeft = null;
                                                                                    rightGoingLine = ObjectId.Null;
                                                                                    BreakPointRight = null;
                                                                                    continue;
                                                                                }

                                                                            }
                                                                        }
                                                                        else if (busy.Count() > 0 && xUgo != null)
                                                                        {
                                                                            // Busy and free ports are both present, so the
                                                                            // dialog offers joining an existing line or taking a
                                                                            // free port name.
                                                                            using (FrmLineSelect LineSelect = new FrmLineSelect())
                                                                            {
                                                                                LineSelect.MainUGO = XmlUtils.GetAttributValue(xUgo, "tag", "");
                                                                                LineSelect.SelectedLineType = SelectedLineType1;
                                                                                LineSelect.BusyList = busy;
                                                                                LineSelect.FreeList = free;
                                                                                LineSelect.CabelDesctiption = "";
                                                                                LineSelect.SelectedLineID = XmlUtils.GetAttributValue(xUgo, "id", "");
                                                                                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(LineSelect) == DialogResult.OK)
                                                                                {
                                                                                    SelectedLineName2 = LineSelect.SelectedLineName;
                                                                                }
                                                                                else
                                                                                {
                                                                                    BPoint = LineJigger.mStartPoint;
                                                                                    line.Dispose();
                                                                                    leftGoingLine = ObjectId.Null;
                                                                                    BreakPointLeft = null;
                                                                                    rightGoingLine = ObjectId.Null;
                                                                                    BreakPointRight = null;
                                                                                    continue;
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            //нет занятых линий, подключем /0 или первую свободную
                                                                            bool b = XmlUtils.IsMasterType(masterType, SelectedLineType1);
                                                                            // The automatic name is used only for a master
                                                                            // device with at least one free port. For example,
                                                                            // acronym "A", PositName "5" and first free port 3
                                                                            // give "A5.3".
                                                                            if (b && FirstFreeNumber > 0)
                                                                            {
                                                                                if (Locations == "") SelectedLineName2 = XmlUtils.GetAcronymByLineType(SelectedLineType1) + PositName + "." + FirstFreeNumber.ToString();
                                                                                else SelectedLineName2 = Locations + XmlUtils.GetAcronymByLineType(SelectedLineType1) + PositName + "." + FirstFreeNumber.ToString();
                                                                            }
                                                                            else
                                                                            {
                                                                                // A non-master device, or a master one with no free
                                                                                // port, gets a fresh unique name of the end-side
                                                                                // type.
                                                                                SelectedLineName2 = XmlUtils.GetAcronymByLineType(SelectedLineType2) + LineUtils.GetUniqueLineNumber(SelectedLineType2, null);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (msResult != DialogResult.No)
                                                                {
                                                                    // No keeps the lines apart and drawing goes on.
                                                                    // Cancel abandons this selected line.
                                                                    if (msResult == DialogResult.Cancel)
                                                                    {
                                                                        // Cancel leaves this selected line out of the
                                                                        // segment. BPoint goes back to the jig start for the
                                                                        // next selected line.
                                                                        BPoint = LineJigger.mStartPoint;
                                                                        line.Dispose();
                                                                        rightGoingLine = ObjectId.Null;
                                                                        BreakPointRight = null;
                                                                        continue;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // SLN2 describes the end-side line. Later code uses
                                                        // it to decide joining, splitting and renaming.
                                                        SLN2 = new StructSelectedLine
                                                        {
                                                            ID = ObjectId.Null,
                                                            SelectedLineType = SelectedLineType1,
                                                            SelectedLineName = SelectedLineName2
                                                        };
                                                    }
                                                    else BPoint = APoint1;
                                                }

                                                rbUGO = BaseUtils.GetXrecordByObject(tr, blockRefRight, Globals.KeyRiser);
                                                if (rbUGO != null)
                                                {
                                                    TypedValue[] tvs = rbUGO.AsArray();
                                                    // The first xrecord value holds the riser XML.
                                                    // xRiser itself is not read further; the lines come
                                                    // from RiserUtils by handle.
                                                    string bt = tvs[0].Value.ToString();
                                                    doc1.LoadXml(bt);
                                                    XmlNode xRiser = doc1.DocumentElement;
                                                    // Setting RiserHandle marks the end as a riser,
                                                    // which disables main-device reconciliation and
                                                    // enables the riser update after drawing.
                                                    RiserHandle = blockRefRight.Id.Handle.Value.ToString();
                                                    List<string> line_names2 = new List<string>();
                                                    try
                                                    {
                                                        // Only outgoing riser lines of the selected type are
                                                        // considered.
                                                        line_names2 = RiserUtils.GetRiserLineNamesOut(RiserHandle, SelectedLineType1);

                                                        // Only riser lines known in the global line list
                                                        // with the selected type are counted. Their handles
                                                        // are gathered in ContactedCabels to decide whether
                                                        // SLN2 is filled.
                                                        int LineCounter = 0;
                                                        string FirstLine = "";
                                                        List<string> ContactedCabels = new List<string>();
                                                        List<string> FreeNames = new List<string>();
                                                        List<string> UsedNames = new List<string>();
                                                        foreach (string LN in line_names2)
                                                        {
                                                            // Riser lines are resolved by exact name against the
                                                            // global line list.
                                                            CabelRecord rec = Globals.LineList.Find(Item => Item.lsName == LN);
                                                            if (rec != null && rec.type == SelectedLineType1)
                                                            {
                                                                LineCounter++;
                                                                if (ContactedCabels.IndexOf(rec.Handle) < 0) ContactedCabels.Add(rec.Handle);
                                                                if (rec.Path == "")
                                                                {
                                                                    if (FreeNames.IndexOf(rec.Handle) < 0) FreeNames.Add(LN);
                                                                }
                                                                else
                                                                {
                                                                    if (UsedNames.IndexOf(rec.Handle) < 0) UsedNames.Add(LN);
                                                                }
                                                                if (FirstLine == "" && LN != "") FirstLine = LN;
                                                            }
                                                        }
                                                        // A riser carrying exactly one matching line joins
                                                        // it automatically.
                                                        if (LineCounter == 1 && FirstLine != "") SelectedLineName2 = FirstLine;
                                                        // f is true when no riser line was chosen, that is,
                                                        // when none or several matching lines exist.
                                                        f = SelectedLineName2 == "";
                                                        if (f)
                                                        {
                                                            // A selected line without a path prefers a riser
                                                            // line that already has a path, and one with a path
                                                            // prefers a free riser line. The two then complement
                                                            // each other.
                                                            if (SLN.Path == "")
                                                            {
                                                                // With several candidates, an unpathed selected line
                                                                // takes the first riser line that has a path. If
                                                                // there is none, the name stays empty.
                                                                if (UsedNames.Count > 0) SelectedLineName2 = UsedNames[0];

                                                            }
                                                            else
                                                            {
                                                                if (FreeNames.Count > 0) SelectedLineName2 = FreeNames[0];
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A single riser line was found, and f stays false
                                                            // unless the main-device condition below holds.
                                                            if (SelectedLineName2 != "")
                                                            {
                                                                // When exactly one of the two lines comes from a
                                                                // main device, f is forced true, so the lines are
                                                                // merged without asking.
                                                                if ((LineUtils.IsLineFromMain(SelectedLineName2) && !LineUtils.IsLineFromMain(SelectedLineName1))
                                                                                                    || (!LineUtils.IsLineFromMain(SelectedLineName2) && LineUtils.IsLineFromMain(SelectedLineName1)))
                                                                {
                                                                    f = true;
                                                                }
                                                            }
                                                        }
                                                        // SLN2 is built only when the riser carries at least
                                                        // one matching line. Otherwise the segment ends up
                                                        // in the no-link branch.
                                                        if (ContactedCabels.Count > 0)
                                                        {
                                                            //заполняем структуру выбранной линии
                                                            SLN2 = new StructSelectedLine
                                                            {
                                                                ID = ObjectId.Null,
                                                                SelectedLineType = SelectedLineType1,
                                                                SelectedLineName = SelectedLineName2
                                                            };
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // The list is dropped in finally whether or not the
                                                        // name resolution throws.
                                                        line_names2 = null;
                                                    }
                                                }

                                                rbUGO = BaseUtils.GetXrecordByObject(tr, blockRefRight, Globals.KeyBreak);
                                                if (rbUGO != null)
                                                {
                                                    TypedValue[] tvs = rbUGO.AsArray();
                                                    string bt = tvs[0].Value.ToString();
                                                    doc1.LoadXml(bt);
                                                    XmlNode xBreak = doc1.DocumentElement;
                                                    // The break handle marks the end as a break. That
                                                    // disables reconciliation and triggers
                                                    // UpdateBreakLines after drawing.
                                                    BreakHandle = blockRefRight.Id.Handle.Value.ToString();
                                                    // Breaks are grouped by position_name. All records
                                                    // sharing this name contribute their lines, so both
                                                    // halves of a break are considered.
                                                    string BreakName = XmlUtils.GetAttributValue(xBreak, "position_name", "");
                                                    List<BreakRecord> breaks = BreakUtils.GetBreakByName(BreakName);
                                                    List<string> line_names2 = new List<string>();
                                                    try
                                                    {
                                                        foreach (BreakRecord rec in breaks)
                                                        {
                                                            string ln = rec.LineNames;
                                                            // Break records store their lines as a semicolon
                                                            // list. Duplicates, empty parts and other line types
                                                            // are dropped.
                                                            string[] parts = ln.Split(';');
                                                            foreach (string part in parts)
                                                            {
                                                                if (line_names2.IndexOf(part) < 0 && part != "" && LineUtils.GetLineTypeByName(part) == SelectedLineType1)
                                                                    line_names2.Add(part);
                                                            }
                                                        }
                                                        // As with risers, only lines present in the global
                                                        // list and of the selected type are counted.
                                                        int LineCounter = 0;
                                                        string FirstLine = "";
                                                        List<string> ContactedCabels = new List<string>();
                                                        foreach (string LN in line_names2)
                                                        {
                                                            CabelRecord rec = Globals.LineList.Find(Item => Item.lsName == LN);
                                                            if (rec != null && rec.type == SelectedLineType1)
                                                            {
                                                                LineCounter++;
                                                                if (ContactedCabels.IndexOf(rec.Handle) < 0) ContactedCabels.Add(rec.Handle);
                                                                if (FirstLine == "" && LN != "") FirstLine = LN;
                                                            }
                                                        }
                                                        // Exactly one matching line is joined automatically.
                                                        // With several, SelectedLineName2 keeps its earlier
                                                        // value, which may be empty.
                                                        if (LineCounter == 1 && FirstLine != "") SelectedLineName2 = FirstLine;
                                                        // Lines meeting at a break are always merged.
                                                        f = true;
                                                        if (ContactedCabels.Count > 0)
                                                        {
                                                            SLN2 = new StructSelectedLine
                                                            {
                                                                ID = ObjectId.Null,
                                                                SelectedLineType = SelectedLineType1,
                                                                SelectedLineName = SelectedLineName2
                                                            };
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // Both lists are dropped in finally, even if the XML
                                                        // or lookups throw.
                                                        breaks = null;
                                                        line_names2 = null;
                                                    }
                                                }

                                                // A unit or cabinet block at the end is handled last
                                                // and can replace the SLN2 built by the earlier
                                                // checks.
                                                rbUGO = BaseUtils.GetXrecordByObject(tr, blockRefRight, Globals.KeyUnit);
                                                if (rbUGO != null)
                                                {
                                                    TypedValue[] tvs = rbUGO.AsArray();
                                                    string bt = tvs[0].Value.ToString();
                                                    doc1.LoadXml(bt);
                                                    XmlNode xUnit = doc1.DocumentElement;
                                                    // UnitHandle marks the end as a unit. After drawing,
                                                    // UpdateUnitLines runs for the record with this
                                                    // handle.
                                                    UnitHandle = blockRefRight.Id.Handle.Value.ToString();
                                                    string UnitName = XmlUtils.GetAttributValue(xUnit, "position_name", "");
                                                    List<string> line_names1 = new List<string>();
                                                    // line_names1 gathers the names of all global lines
                                                    // that start or end exactly at the command's
                                                    // StartPoint.
                                                    foreach (CabelRecord rec in Globals.LineList)
                                                    {
                                                        // Lines touching the command's StartPoint are
                                                        // excluded, so the line being continued is not
                                                        // offered as a unit line.
                                                        if (rec.StartPoint != StartPoint && rec.EndPoint != StartPoint) continue;
                                                        if (line_names1.IndexOf(rec.lsName) < 0) line_names1.Add(rec.lsName);
                                                    }

                                                    List<string> line_names2 = new List<string>();
                                                    // The unit's line_names attribute is a semicolon
                                                    // list. Empty parts, duplicates and lines touching
                                                    // StartPoint are dropped.
                                                    string ln = XmlUtils.GetAttributValue(xUnit, "line_names", "");
                                                    string[] parts = ln.Split(';');
                                                    foreach (string part in parts)
                                                    {
                                                        if (line_names2.IndexOf(part) < 0 && part != "" && line_names1.IndexOf(part) < 0)
                                                            line_names2.Add(part);
                                                    }
                                                    List<string> ContactedCabels = new List<string>();
                                                    foreach (string LN in line_names2)
                                                    {
                                                        CabelRecord rec = Globals.LineList.Find(Item => Item.lsName == LN);
                                                        if (rec != null && rec.type == SelectedLineType1)
                                                        {
                                                            // Unit cables are counted by segment handle rather
                                                            // than by line name.
                                                            if (ContactedCabels.IndexOf(rec.SegID.Handle.Value.ToString()) < 0) ContactedCabels.Add(rec.SegID.Handle.Value.ToString());
                                                        }
                                                    }
                                                    // SLN2 takes whatever SelectedLineName2 already
                                                    // holds. The unit branch itself never sets a name,
                                                    // so it may be empty here and is resolved later.
                                                    if (ContactedCabels.Count > 0)
                                                    {
                                                        SLN2 = new StructSelectedLine
                                                        {
                                                            ID = ObjectId.Null,
                                                            SelectedLineType = SelectedLineType1,
                                                            SelectedLineName = SelectedLineName2
                                                        };
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //если конец в воздухе
                                            ObjectId[] idArray1 = new ObjectId[0];
                                            // The end probe in open space uses the full pick
                                            // vector, twice the area of the 0.7 window used at the
                                            // start. A failed selection leaves the id array empty.
                                            PromptSelectionResult result2 = editor.SelectCrossingWindow(BPoint - mUcsOrg.GetAsVector() - vec, BPoint - mUcsOrg.GetAsVector() + vec);
                                            if (result2.Status == PromptStatus.OK)
                                            {
                                                idArray1 = result2.Value.GetObjectIds();
                                            }

                                            // Id of an entity in the window that carries container
                                            // xdata.
                                            ObjectId elem = ObjectId.Null;
                                            // If several entities in the window carry container
                                            // data, the last one found wins. If none does, the
                                            // first entity in the window is used.
                                            foreach (ObjectId id in idArray1)
                                            {
                                                DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                                                if (obj != null)
                                                {
                                                    // Every selected object is cast to Entity. A
                                                    // non-entity would throw and abort the segment
                                                    // through the outer catch.
                                                    Entity entity = (Entity)obj;
                                                    ResultBuffer? rb = entity.GetXDataForApplication(Globals.KeyContainer);
                                                    if (rb != null)
                                                    {
                                                        elem = id;
                                                    }
                                                }
                                            }

                                            // An empty window skips all end-side matching, so SLN2
                                            // stays null and the segment falls through to the
                                            // no-link branch.
                                            if (idArray1.Count() > 0)
                                            {
                                                DBObject obj = null;
                                                // Without a container, the first entity is still
                                                // opened but only its xdata is checked. The cable
                                                // search below works on the whole window.
                                                if (elem == ObjectId.Null)
                                                    obj = tr.GetObject(idArray1[0], OpenMode.ForRead);
                                                else
                                                  obj = tr.GetObject(elem, OpenMode.ForRead);
                                                if (obj != null)
                                                {
                                                    //если конец на каунтере
                                                    Entity entity = (Entity)obj;
                                                    ResultBuffer? rb = entity.GetXDataForApplication(Globals.KeyContainer);
                                                    if (rb != null)
                                                    {
                                                        string containerXML = "";
                                                        XmlNode xContainer;
                                                        TypedValue[] tvs = rb.AsArray();
                                                        // Container xdata must hold at least two values, the
                                                        // second being XML. Otherwise the whole command
                                                        // returns, and the open transaction is disposed
                                                        // without commit.
                                                        if (tvs.Count() >= 2)
                                                        {
                                                            // The container XML is the second value. The first
                                                            // is the application name that xdata begins with.
                                                            containerXML = ((TypedValue)tvs.GetValue(1)).Value.ToString();
                                                            doc1.LoadXml(containerXML);
                                                            xContainer = doc1.DocumentElement;
                                                        }
                                                        else return;
                                                        // Container fields are read as child element values,
                                                        // unlike the attribute reads used for UGO, riser and
                                                        // break XML.
                                                        string typ = XmlUtils.GetChildNodeValue(xContainer, "type", "");
                                                        string owner_handle = XmlUtils.GetChildNodeValue(xContainer, "owner", "");
                                                        string LineName = "";
                                                        CabelRecord unitLine;

                                                        // The owner handle is stored even for container
                                                        // types other than unit or cabinet. The unit update
                                                        // later finds nothing for such handles and skips.
                                                        UnitHandle = owner_handle;
                                                        // Only unit and cabinet containers supply line
                                                        // names. Other types leave LineName empty, so no
                                                        // line is matched.
                                                        if (typ == "unit" || typ == "cabinet")
                                                        {
                                                            // The owner must be in the global unit list. A
                                                            // missing record makes the next line throw, and the
                                                            // segment is aborted.
                                                            UnitRecord? unitRec = Globals.UnitList.Find(Item => Item.Handle == owner_handle);
                                                            LineName = unitRec.LineNames;
                                                        }

                                                        List<string> UnitsLines = new List<string>();
                                                        string[] partsUnit = LineName.Split(';');
                                                        foreach (string part in partsUnit)
                                                        {
                                                            if (UnitsLines.IndexOf(part) < 0 && part != "")
                                                                UnitsLines.Add(part);
                                                        }
                                                        // remList keeps distinct unit lines that are present
                                                        // in the global list, have a drawn segment and match
                                                        // the selected type.
                                                        List<CabelRecord> remList = new List<CabelRecord>();
                                                        foreach (string LN in UnitsLines)
                                                        {
                                                            unitLine = Globals.LineList.Find(Item => Item.lsName == LN);
                                                            if (unitLine != null && unitLine.SegID != ObjectId.Null && unitLine.type == SelectedLineType1 && remList.IndexOf(unitLine) < 0)
                                                            {
                                                                remList.Add(unitLine);
                                                            }
                                                        }
                                                        // A container with exactly one matching line joins
                                                        // it automatically.
                                                        if (remList.Count == 1 && remList[0].lsName != "") SelectedLineName2 = remList[0].lsName;
                                                        // A container with several matching lines still
                                                        // fills SLN2, but with whatever SelectedLineName2
                                                        // holds. Naming is then resolved further down.
                                                        if (remList.Count > 0)
                                                        {
                                                            SLN2 = new StructSelectedLine
                                                            {
                                                                ID = ObjectId.Null,
                                                                SelectedLineType = SelectedLineType1,
                                                                SelectedLineName = SelectedLineName2
                                                            };
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // With no container in the window, the cables
                                                        // crossing the window become the candidates for
                                                        // joining or splitting at BPoint.
                                                        List<StructCabel> cabelJig = BaseUtils.GetCabelsInfo(tr, idArray1);
                                                        List<StructCabel> filteredCabels = new List<StructCabel>();
                                                        foreach (StructCabel rec in cabelJig)
                                                        {
                                                            // Candidates must be real, of the selected type,
                                                            // distinct, and not created by this command.
                                                            if (rec.ID != ObjectId.Null && rec.Type == SelectedLineType1 && filteredCabels.IndexOf(rec) < 0 && !RemovedCabels.Contains(rec.ID))
                                                            {
                                                                filteredCabels.Add(rec);
                                                            }
                                                        }
                                                        // A single candidate with a name is taken at once.
                                                        // Its id is kept so SLN2 can point at that cable.
                                                        if (filteredCabels.Count == 1 && filteredCabels[0].lsname != "")
                                                        {
                                                            SelectedLineName2 = filteredCabels[0].lsname;
                                                            SelectedLineID = filteredCabels[0].ID;
                                                        }
                                                        // The split search runs over all cables in the
                                                        // window, not only the filtered ones, but still
                                                        // requires the selected type.
                                                        foreach (StructCabel rec in cabelJig)
                                                        {
                                                            if (rec.Type == SelectedLineType1)
                                                            {
                                                                // As at the start, only a cable passing through
                                                                // BPoint, not one ending there, is split.
                                                                if (rec.StartPoint != BPoint && rec.EndPoint != BPoint && rec.StartPoint != null)
                                                                {
                                                                    if (RemovedCabels.IndexOf(rec.ID) < 0)
                                                                    {
                                                                        rightGoingLine = rec.ID;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (filteredCabels.Count > 0)
                                                        {
                                                            // f is reset so the user is always asked before
                                                            // joining an existing cable.
                                                            f = false;

                                                            // Default cable data for this cable id and type. Its
                                                            // IsCommon value of "1" allows two main-device lines
                                                            // to be joined.
                                                            StructCabel DefaultSolutionItem = XmlUtils.GetDefaultDataCabel(SLN.Cabel_ID, SelectedLineType1);
                                                            // When both names match, no prompt is shown and f
                                                            // stays false. SLN2 is still filled, so the lines
                                                            // are linked without a merge.
                                                            if (SelectedLineName1 != SelectedLineName2)
                                                            {
                                                                DialogResult msResult = DialogResult.No;
                                                                if (!f)
                                                                {
                                                                    msResult = MessageBox.Show("Объединить линию связи " + SelectedLineName1 + " с уже построенной?",
                                                        "Сообщение", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                                                    if (msResult == DialogResult.Yes)
                                                                    {
                                                                        f = true;
                                                                    }
                                                                    else if (msResult == DialogResult.No)
                                                                    {
                                                                        // No sets f4. The segment is then drawn over the
                                                                        // cable without linking, in the branch at line 1359.
                                                                        f4 = true;
                                                                    }
                                                                }

                                                                // When the user answered No, the merge logic is
                                                                // skipped, and the no-link drawing branch runs
                                                                // later.
                                                                if (!f4)
                                                                {
                                                                    if (f)
                                                                    {
                                                                        if (LineUtils.IsLineFromMain(SelectedLineName1) && LineUtils.IsLineFromMain(SelectedLineName2)
                                                                                && DefaultSolutionItem.IsCommon != "1")
                                                                        {
                                                                            MessageBox.Show("Нельзя объединять линии " + SelectedLineName1 + " и " + SelectedLineName2 + " разных ведущих устройств.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                                            BPoint = LineJigger.mStartPoint;
                                                                            line.Dispose();
                                                                            rightGoingLine = ObjectId.Null;
                                                                            BreakPointRight = null;
                                                                            continue;
                                                                        }
                                                                        // f is always true here. The nested check only
                                                                        // groups the naming of the chosen cable.
                                                                        if (f)
                                                                        {
                                                                            //выбранная линия не определена и не просчитана выше
                                                                            if (SelectedLineName2 == "" || SelectedLineName2 == null)
                                                                            {
                                                                                // A single candidate is used directly. With several,
                                                                                // the user picks one.
                                                                                if (filteredCabels.Count == 1)
                                                                                {
                                                                                    SelectedLineName2 = filteredCabels[0].lsname;
                                                                                    SelectedLineID = filteredCabels[0].ID;
                                                                                }
                                                                                else if (filteredCabels.Count > 1)
                                                                                {
                                                                                    //показываем окно с выбором свободной линии связи
                                                                                    using (FrmLineSelect LineSelect = new FrmLineSelect())
                                                                                    {
                                                                                        // Only existing cables are offered, with no free
                                                                                        // list and no device tag.
                                                                                        LineSelect.MainUGO = "";
                                                                                        LineSelect.SelectedLineType = SelectedLineType1;
                                                                                        LineSelect.BusyList = filteredCabels;
                                                                                        LineSelect.CabelDesctiption = "";
                                                                                        // Unlike the device dialog, this one is keyed by the
                                                                                        // selected line's cable id, and the chosen cable's
                                                                                        // handle is resolved back to an id.
                                                                                        LineSelect.SelectedLineID = SLN.Cabel_ID;
                                                                                        if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(LineSelect) == DialogResult.OK)
                                                                                        {
                                                                                            SelectedLineName2 = LineSelect.SelectedLineName;
                                                                                            // The dialog returns a handle, which is converted
                                                                                            // back to an object id in the current database.
                                                                                            SelectedLineID = BaseUtils.GetObjectIDByHandle(doc.Database, LineSelect.SelectedLineHandle);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            BPoint = LineJigger.mStartPoint;
                                                                                            line.Dispose();
                                                                                            leftGoingLine = ObjectId.Null;
                                                                                            BreakPointLeft = null;
                                                                                            rightGoingLine = ObjectId.Null;
                                                                                            BreakPointRight = null;
                                                                                            continue;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (msResult != DialogResult.No)
                                                                    {
                                                                        // Cancel drops this selected line from the segment.
                                                                        // Yes and No were handled above, so only Cancel
                                                                        // reaches here.
                                                                        if (msResult == DialogResult.Cancel)
                                                                        {
                                                                            BPoint = LineJigger.mStartPoint;
                                                                            line.Dispose();
                                                                            rightGoingLine = ObjectId.Null;
                                                                            BreakPointRight = null;
                                                                            continue;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // SLN2 carries the chosen cable's id, or null when
                                                            // the user picked none. In both cases the
                                                            // reconciliation block below runs.
                                                            SLN2 = new StructSelectedLine
                                                            {
                                                                ID = SelectedLineID,
                                                                SelectedLineType = SelectedLineType1,
                                                                SelectedLineName = SelectedLineName2
                                                            };
                                                        }
                                                        // leftFound records that the end window holds some
                                                        // cable not created by this command. It drives the
                                                        // type-mismatch prompt at line 1224.
                                                        foreach (StructCabel rec in cabelJig)
                                                        {
                                                            // Any cable in the window not drawn by this command
                                                            // counts, whatever its type or name.
                                                            if (RemovedCabels.IndexOf(rec.ID) < 0)
                                                            {
                                                                leftFound = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // From here on, the end-side decision is turned into
                                        // splits, names and the new segment. Declined merges skip
                                        // all of it.
                                        if (!f4)
                                        {
                                            // Segments already on the left line at APoint are
                                            // gathered. A cable crossing APoint is split there and
                                            // merged in, so both halves join the new segment.
                                            LeftLines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, APoint, APoint, SelectedLineType1, SelectedLineName1);
                                            // A crossing cable at the start is split only when the
                                            // start is not on a device with a UGO record.
                                            if (leftGoingLine != ObjectId.Null && rec1 == null)
                                            {
                                                // The crossing cable must be a Line. Its start point
                                                // is used to find the segments of its whole line,
                                                // whatever their name.
                                                DBObject Ltmp1 = tr.GetObject(leftGoingLine, OpenMode.ForRead);
                                                AdditionalGoingLines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, ((Line)Ltmp1).StartPoint, ((Line)Ltmp1).StartPoint, SelectedLineType1, "");
                                                // The crossing segment is split at APoint in the
                                                // in-memory list. The drawing itself is split later
                                                // by BreakLineAtPoint.
                                                AdditionalGoingLines = BaseUtils.DivideSegmentAtPoint(AdditionalGoingLines, leftGoingLine, APoint);

                                                // The split pieces are merged with the segments
                                                // already at APoint, giving one left-side set.
                                                LeftLines = BaseUtils.UnifySegments(LeftLines, AdditionalGoingLines);
                                                // A split is recorded only if none is pending, and
                                                // it is applied once at line 984.
                                                if (BreakPointLeft == null) BreakPointLeft = APoint;
                                            }
                                            // The right side is searched under the end-side name,
                                            // which may still be empty at this point.
                                            RightLines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, BPoint, BPoint, SelectedLineType1, SelectedLineName2);
                                            // As on the left, a crossing cable at BPoint is split
                                            // only when the end is not a device with a UGO record.
                                            if (rightGoingLine != ObjectId.Null && rec2 == null)
                                            {
                                                DBObject Ltmp2 = tr.GetObject(rightGoingLine, OpenMode.ForRead);
                                                MainGoingLines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, ((Line)Ltmp2).StartPoint, ((Line)Ltmp2).StartPoint, SelectedLineType1, "");
                                                MainGoingLines = BaseUtils.DivideSegmentAtPoint(MainGoingLines, rightGoingLine, BPoint);
                                                RightLines = BaseUtils.UnifySegments(RightLines, MainGoingLines);
                                                // The split at BPoint is recorded for
                                                // BreakLineAtPoint unless one is already pending.
                                                if (BreakPointRight == null) BreakPointRight = BPoint;
                                            }

                                            // When no segments are found, a single point at the
                                            // segment end stands in, so the UGO search still sees
                                            // that end.
                                            if (LeftLines.Count > 0)
                                            {
                                                // The end points of all gathered segments become the
                                                // search points for UGOs.
                                                LeftPoints = BaseUtils.GetPointsOfLines(LeftLines);
                                            }
                                            else
                                            {
                                                LeftPoints.Clear();
                                                StructPoints PointsTmp = new StructPoints();

                                                PointsTmp.Position = APoint;
                                                PointsTmp.DwgID = DocumentID;
                                                LeftPoints.Add(PointsTmp);
                                            }
                                            if (RightLines.Count > 0)
                                            {
                                                RightPoints = BaseUtils.GetPointsOfLines(RightLines);
                                            }
                                            else
                                            {
                                                RightPoints.Clear();
                                                StructPoints PointsTmp = new StructPoints();

                                                PointsTmp.Position = BPoint;
                                                PointsTmp.DwgID = DocumentID;
                                                RightPoints.Add(PointsTmp);
                                            }
                                            // UGO records are collected from the points on each
                                            // side.
                                            LeftLineUGO = BaseUtils.GetListUgo(LeftPoints, 0, null);
                                            RightLineUGO = BaseUtils.GetListUgo(RightPoints, 0, null);

                                            // Model space is opened for write inside this
                                            // transaction.
                                            BlockTable su = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                                            BlockTableRecord spaceRec = (BlockTableRecord)tr.GetObject(su[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                                            // The path-aware main UGO search runs first. The plain
                                            // search is a fallback when it finds nothing.
                                            UgoRecord? mainUGO = BaseUtils.FindMainUGO_New(SelectedLineType1, SLN.Path, LeftPoints, LeftLineUGO);
                                            if (mainUGO == null)
                                            {
                                                mainUGO = BaseUtils.FindMainUGO(SelectedLineType1, LeftPoints, LeftLineUGO, "");
                                            }
                                            // Only the left main device is resolved here, keyed by
                                            // the selected line's cable id, with no line name.
                                            MainUgoLeft = BaseUtils.GetMainUgoInfo(mainUGO, SelectedLineType1, "", SLN.Cabel_ID);

                                            // An unnamed selected line takes the name at APoint,
                                            // then the main UGO's line name, then a new unique
                                            // name. The result is written back to SLN so later
                                            // passes keep it.
                                            if (SelectedLineName1 == "" || SelectedLineName1 == null)
                                            {
                                                // The name is looked up first from the UGOs at
                                                // APoint.
                                                SelectedLineName1 = GetLineNameAtPoint(APoint, SelectedLineType1, LeftLineUGO);
                                                if (SelectedLineName1 == "" && MainUgoLeft.Xml_UGO != null && MainUgoLeft.Xml_UGO != "" && MainUgoLeft.lsName != "")
                                                {
                                                    SelectedLineName1 = MainUgoLeft.lsName;

                                                }
                                                if (SelectedLineName1 == "")
                                                {
                                                    SelectedLineName1 = XmlUtils.GetAcronymByLineType(SelectedLineType1) + LineUtils.GetUniqueLineNumber(SelectedLineType1, null);
                                                }
                                                SLN.SelectedLineName = SelectedLineName1;
                                            }


                                            // Duplicate segments are dropped from both sets after
                                            // the split merges.
                                            LeftLines = BaseUtils.DeleteSameSegments(LeftLines);
                                            RightLines = BaseUtils.DeleteSameSegments(RightLines);

                                            // Pending splits are applied before unifying, so
                                            // UnifyLines sees the split pieces.
                                            if (BreakPointLeft != null)
                                            {
                                                // The crossing cable at APoint is split in the
                                                // drawing with the selected line's data, before
                                                // names are unified.
                                                BreakLineAtPoint(doc, tr, BreakPointLeft.Value, SLN);
                                                BreakPointLeft = null;
                                            }
                                            if (BreakPointRight != null)
                                            {
                                                // The right split uses SLN2. It is recorded only
                                                // when SLN2 was built from a crossing cable.
                                                BreakLineAtPoint(doc, tr, BreakPointRight.Value, SLN2);
                                                BreakPointRight = null;
                                            }
                                            // Receives the name that UnifyLines keeps. It is empty
                                            // when no unification happened.
                                            string FreeLTypeName = "";
                                            //проверяем объединение разных УГО
                                            StructLineName structName1 = LineUtils.DecodeLineName(SelectedLineName1);
                                            StructLineName structName2 = LineUtils.DecodeLineName(SelectedLineName2);
                                            if (f)
                                            {
                                                // Lines are unified only when at most one name
                                                // carries a UGO number.
                                                if ((structName1.UGO_number == "") && (structName2.UGO_number == "") ||
                                                    (structName1.UGO_number != "") && (structName2.UGO_number == "") ||
                                                    (structName2.UGO_number != "") && (structName1.UGO_number == ""))
                                                {
                                                    // Both unnumbered lines are unified only when the
                                                    // end is not a riser, break or unit, since those
                                                    // ends are handled by their own updates.
                                                    if (structName1.UGO_number != "" || structName2.UGO_number != ""
                                                     || (RiserHandle == "" && BreakHandle == ""
                                                     && UnitHandle == ""))
                                                    {
                                                        // When both names are among the selected lines, they
                                                        // are already continued together and are not
                                                        // unified.
                                                        if (LinesList1.Find(Item => Item.SelectedLineName == SelectedLineName1) == null
                                                        || LinesList1.Find(Item => Item.SelectedLineName == SelectedLineName2) == null)
                                                        {
                                                            if (SelectedLineName1 != "" && SelectedLineName2 != "")
                                                            {
                                                                // Both names must be known to unify. UnifyLines
                                                                // works on the lines at APoint and BPoint and
                                                                // returns the name that survives.
                                                                FreeLTypeName = UnifyLines(doc, SelectedLineName1, SelectedLineName2, SelectedLineType1, APoint, BPoint, LeftLineUGO, RightLineUGO);
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            // MainUgo is left null unless a left main device
                                            // exists and is master for this type. In that case
                                            // path and positionNumber come from it.
                                            StructMainUGO MainUgo = null;
                                            bool b = XmlUtils.IsMasterType(MainUgoLeft.MasterLsTypes, SelectedLineType1);
                                            if (MainUgoLeft.Xml_UGO != null && MainUgoLeft.Xml_UGO != "" && b)
                                            {
                                                MainUgo = MainUgoLeft;
                                            }
                                            if (MainUgo != null)
                                            {
                                                // truncLineName keeps the device's own path. path
                                                // adds its position number, so Path "1.2" with
                                                // PositNumber "4" gives "1.2.4" and an empty Path
                                                // gives "4".
                                                truncLineName = MainUgo.Path;
                                                positionNumber = MainUgo.PositNumber;
                                                if (MainUgo.Path != "")
                                                {
                                                    path = MainUgo.Path + "." + MainUgo.PositNumber;
                                                }
                                                else
                                                {
                                                    path = MainUgo.PositNumber;
                                                }
                                            }
                                            else
                                            {
                                                path = "";
                                                positionNumber = "";
                                            }
                                            // Reconciling main devices applies only when the end
                                            // is a line or device, not a riser, break or unit.
                                            if (SLN2 != null && SLN2.SelectedLineType == SelectedLineType1
                                                && RiserHandle == "" && BreakHandle == "" && UnitHandle == "")
                                            {
                                                // The list is delimited by semicolons at both ends,
                                                // so the test ";" + tag + ";" matches only whole
                                                // entries and never a part of a longer tag.
                                                string typs = ";SW-104;SW-108;SW-204;SW-216;SW-224;SW324;";
                                                string tag1 = "";
                                                string tag2 = "";
                                                bool patchExist = false;
                                                bool patchExist2 = false;
                                                // With equal names there is no second line to
                                                // reconcile. MainUgoRight stays the empty record set
                                                // at the start of this selected line.
                                                if (SelectedLineName1 != SelectedLineName2)
                                                {
                                                    // The end-side name and type are refreshed from
                                                    // SLN2, which may have been filled by a dialog or a
                                                    // container.
                                                    SelectedLineName2 = SLN2.SelectedLineName;
                                                    SelectedLineType2 = SLN2.SelectedLineType;
                                                    // The right main device is searched like the left
                                                    // one, first by path and then by the plain search.
                                                    UgoRecord? mainUGO2 = BaseUtils.FindMainUGO_New(SelectedLineType2, SLN2.Path, RightPoints, RightLineUGO);
                                                    if (mainUGO2 == null)
                                                    {
                                                        mainUGO2 = BaseUtils.FindMainUGO(SelectedLineType2, RightPoints, RightLineUGO, "");
                                                    }
                                                    // The right main device info is keyed by the left
                                                    // line's name and by SLN2's cable id.
                                                    MainUgoRight = BaseUtils.GetMainUgoInfo(mainUGO2, SelectedLineType2, SelectedLineName1, SLN2.Cabel_ID);

                                                    if (SelectedLineName2 == "" || SelectedLineName2 == null)
                                                    {
                                                        // An unnamed right side is named from the UGOs at
                                                        // BPoint, then from the right main device. Only the
                                                        // second case updates structName2.
                                                        SelectedLineName2 = GetLineNameAtPoint(BPoint, SelectedLineType1, RightLineUGO);
                                                        if (SelectedLineName2 == "" && MainUgoRight.Xml_UGO != null && MainUgoRight.Xml_UGO != "" && MainUgoRight.lsName != "")
                                                        {
                                                            SelectedLineName2 = MainUgoRight.lsName;
                                                            structName2 = LineUtils.DecodeLineName(SelectedLineName2);
                                                        }
                                                    }

                                                    // b1 is computed only inside this block. b2 below
                                                    // repeats the test for use outside it.
                                                    bool b1 = XmlUtils.IsMasterType(MainUgoRight.MasterLsTypes, SelectedLineType2);
                                                    // A separate XmlDocument is used so that reading the
                                                    // tags does not disturb doc1.
                                                    XmlDocument docTmp = new XmlDocument();
                                                    // A main device whose tag appears in typs is treated
                                                    // as passing through. Its side then does not count
                                                    // in the conflict check and yields the main role.
                                                    if (MainUgoLeft.Xml_UGO != null && MainUgoLeft.Xml_UGO != "" && b && SLN.SelectedLineType == "interface_eth")
                                                    {
                                                        // The tag test applies only to ethernet interface
                                                        // lines with a master left device.
                                                        docTmp.LoadXml(MainUgoLeft.Xml_UGO);
                                                        tag1 = XmlUtils.GetAttributValue(docTmp.DocumentElement, "tag", "");
                                                        if (typs.Contains(";" + tag1 + ";")) patchExist = true;

                                                    }
                                                    if (MainUgoRight.Xml_UGO != null && MainUgoRight.Xml_UGO != "" && b1 && SLN2.SelectedLineType == "interface_eth")
                                                    {
                                                        docTmp.LoadXml(MainUgoRight.Xml_UGO);
                                                        tag2 = XmlUtils.GetAttributValue(docTmp.DocumentElement, "tag", "");
                                                        if (typs.Contains(";" + tag2 + ";")) patchExist2 = true;
                                                    }
                                                    // The position conflict is checked only when neither
                                                    // side's device is in the tag list.
                                                    if (!patchExist && !patchExist2)
                                                    {

                                                        // Both ends must have a master main device for the
                                                        // conflict check to apply.
                                                        if ((MainUgoLeft.Xml_UGO != null && MainUgoLeft.Xml_UGO != "") && b
                                                         && (MainUgoRight.Xml_UGO != null && MainUgoRight.Xml_UGO != "") && b1)
                                                        {
                                                            // The same line cannot be led by two main devices at
                                                            // different positions. The segment is rejected, and
                                                            // with result false the whole transaction is
                                                            // aborted.
                                                            if (MainUgoLeft.Position != MainUgoRight.Position)
                                                            {
                                                                // When result is false, the foreach still goes
                                                                // through the remaining selected lines, and the
                                                                // transaction is aborted afterwards, discarding
                                                                // their work as well.
                                                                MessageBox.Show(SelectedLineName1 + ": Нельзя связывать одну линию с разными ведущими устройствами.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                                                                BPoint = LineJigger.mStartPoint;
                                                                line.Dispose();
                                                                rightGoingLine = ObjectId.Null;
                                                                BreakPointRight = null;
                                                                result = false;
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                                // When the names were equal, MainUgoRight is the
                                                // fresh record from the start of this selected line,
                                                // so only the left side can become main.
                                                bool b2 = XmlUtils.IsMasterType(MainUgoRight.MasterLsTypes, SelectedLineType2);
                                                // When one side is in the tag list, the main role
                                                // goes to the other side, provided that side is
                                                // master.
                                                if ((patchExist && b2) || (patchExist2 && b))
                                                {
                                                    // The side in the tag list gives up the main role.
                                                    // With both sides in the list, the right side is
                                                    // used.
                                                    if (patchExist)
                                                    {
                                                        MainUgo = MainUgoRight;
                                                    }
                                                    else
                                                    {
                                                        MainUgo = MainUgoLeft;
                                                    }
                                                }
                                                else if ((MainUgoLeft.Xml_UGO != null && MainUgoLeft.Xml_UGO != "") && b)
                                                {
                                                    // With no tag-list case, the left master device wins
                                                    // over the right one.
                                                    MainUgo = MainUgoLeft;
                                                }
                                                else if ((MainUgoRight.Xml_UGO != null && MainUgoRight.Xml_UGO != "") && b2)
                                                {
                                                    MainUgo = MainUgoRight;
                                                }

                                                if (MainUgo != null)
                                                {
                                                    // As for the left-only case, the names are built
                                                    // from the chosen device's path and position number.
                                                    truncLineName = MainUgo.Path;
                                                    positionNumber = MainUgo.PositNumber;
                                                    if (MainUgo.Path != "")
                                                    {
                                                        path = MainUgo.Path + "." + MainUgo.PositNumber;
                                                    }
                                                    else
                                                    {
                                                        path = MainUgo.PositNumber;
                                                    }
                                                }
                                                else
                                                {
                                                    path = "";
                                                    positionNumber = "";
                                                }

                                                // The original names are kept before both names are
                                                // rebuilt from the chosen main device.
                                                string RenamedLine = "";
                                                string LeftLName = SelectedLineName1;
                                                string RightLName = SelectedLineName2;

                                                StructLineName name11 = LineUtils.DecodeLineName(SelectedLineName1);
                                                // Both names are rebuilt from the chosen main
                                                // device's path and position number, keeping each
                                                // one's acronym and line number.
                                                SelectedLineName1 = LineUtils.GetLineName(truncLineName, positionNumber, name11.Acronym, name11.Line_number);
                                                StructLineName name21 = LineUtils.DecodeLineName(SelectedLineName2);
                                                // The right name is rebuilt in the same way, so both
                                                // sides share the main device's prefix.
                                                SelectedLineName2 = LineUtils.GetLineName(truncLineName, positionNumber, name21.Acronym, name21.Line_number);

                                                if (LeftLName != SelectedLineName1) RenamedLine = LeftLName;
                                                else RenamedLine = RightLName;
                                                if (LineUtils.IsLineFromMain(LeftLName) && !LineUtils.IsLineFromMain(RightLName))
                                                {
                                                    RenamedLine = LeftLName;
                                                }
                                                else if (!LineUtils.IsLineFromMain(LeftLName) && LineUtils.IsLineFromMain(RightLName))
                                                {
                                                    RenamedLine = RightLName;
                                                }
                                                // The name carrying a UGO number wins, and the other
                                                // side takes it.
                                                if (structName1.UGO_number != "" && structName2.UGO_number == "") SelectedLineName2 = SelectedLineName1;
                                                else if (structName2.UGO_number != "" && structName1.UGO_number == "")
                                                {
                                                    // The left side adopts the right name, and SLN is
                                                    // updated so later passes continue under it.
                                                    SelectedLineName1 = SelectedLineName2;
                                                    SLN.SelectedLineName = SelectedLineName1;
                                                }
                                                else if (structName1.UGO_number == "" && structName2.UGO_number == "")
                                                {

                                                    // Only merged, unnumbered lines take the UnifyLines
                                                    // result. Otherwise both rebuilt names stand.
                                                    if (f)
                                                    {

                                                        // When both are unnumbered and were merged, the name
                                                        // kept by UnifyLines is applied to both sides.
                                                        if (FreeLTypeName == SelectedLineName1)
                                                        {
                                                            // The right side, and SLN2, take the surviving left
                                                            // name.
                                                            SelectedLineName2 = FreeLTypeName;
                                                            SLN2.SelectedLineName = FreeLTypeName;
                                                        }
                                                        else if (FreeLTypeName == SelectedLineName2 && SelectedLineName2 != "")
                                                        {
                                                            SelectedLineName1 = FreeLTypeName;
                                                            SLN.SelectedLineName = FreeLTypeName;
                                                        }
                                                    }

                                                }

                                                //недобьем дорисовываем линию до нового конца
                                                if (APoint != BPoint)
                                                {
                                                    if (BreakPointLeft != null)
                                                    {
                                                        BreakLineAtPoint(doc, tr, BreakPointLeft.Value, SLN);
                                                        BreakPointLeft = null;
                                                    }
                                                    if (BreakPointRight != null)
                                                    {
                                                        BreakLineAtPoint(doc, tr, BreakPointRight.Value, SLN2);
                                                        BreakPointRight = null;
                                                    }
                                                    if (structName1.UGO_number != "" && structName2.UGO_number == "") SelectedLineName2 = SelectedLineName1;
                                                    else if (structName2.UGO_number != "" && structName1.UGO_number == "")
                                                    {
                                                        SelectedLineName1 = SelectedLineName2;
                                                        SLN.SelectedLineName = SelectedLineName1;
                                                    }

                                                    // The segment is drawn from BPoint to APoint. Its
                                                    // new ids go into RemovedCabels so that later
                                                    // searches ignore them.
                                                    List<ObjectId> lst1 = BaseUtils.CreateNewLine(tr, doc, ref XCabel1, SelectedLineType1, SelectedLineName1, BaseUtils.GetDwgID(doc.Name), SLN.Cabel_ID, BPoint, APoint, path);
                                                    // Every created id is recorded, so neither the start
                                                    // nor the end searches of later segments treat it as
                                                    // an existing cable.
                                                    if (lst1 != null)
                                                    {
                                                        foreach (ObjectId id in lst1)
                                                        {
                                                            RemovedCabels.Add(id);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when there is no end-side line to link. A
                                                // cable at the end of another type or name is
                                                // reported, and No rejects the segment.
                                                if (leftFound)
                                                {
                                                    // Shown when the end window held another cable but
                                                    // no end-side line was identified. Yes draws over it
                                                    // without linking.
                                                    DialogResult result10 = MessageBox.Show(SelectedLineName1 + ": Соединение линий связи невозможно из-за несовпадения типов!\nПродолжить линию связи поверх?", "Сообщение",
                                                     MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                                    // No rejects the segment. After the foreach the
                                                    // whole transaction is aborted.
                                                    if (result10 == DialogResult.No)
                                                    {
                                                        rightGoingLine = ObjectId.Null;
                                                        BreakPointRight = null;
                                                        result = false;
                                                        continue;
                                                    }
                                                    rightFound = true;
                                                }
                                                else
                                                {
                                                    rightFound = true;
                                                }
                                                // A device UGO at the end with no end-side line
                                                // means none of its ports could take this line.
                                                if (rec2 != null)
                                                {
                                                    // Yes draws the segment over the device without
                                                    // linking to it.
                                                    DialogResult result11 = MessageBox.Show(SelectedLineName1 + ": Оборудование не может быть связано.\nПродолжить линию связи поверх?", "Сообщение",
                                                     MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                                    if (result11 == DialogResult.No)
                                                    {
                                                        rightGoingLine = ObjectId.Null;
                                                        BreakPointRight = null;
                                                        result = false;
                                                        continue;
                                                    }
                                                    rightFound = true;
                                                }
                                                // rightFound is always true here, since every path
                                                // that reaches this point sets it.
                                                if (rightFound)
                                                {
                                                    if (BreakPointLeft != null)
                                                    {
                                                        BreakLineAtPoint(doc, tr, BreakPointLeft.Value, SLN);
                                                        BreakPointLeft = null;
                                                    }
                                                    // Only the left split is applied here, because no
                                                    // right-side line takes part in this branch.
                                                    if (APoint != BPoint)
                                                    {
                                                        // The unlinked segment is created with the left name
                                                        // and path, just like a linked one.
                                                        List<ObjectId> lst1 = BaseUtils.CreateNewLine(tr, doc, ref XCabel1, SelectedLineType1, SelectedLineName1, BaseUtils.GetDwgID(doc.Name), SLN.Cabel_ID, BPoint, APoint, path);
                                                        if (lst1 != null && lst1.Count > 0)
                                                        {
                                                            foreach (ObjectId id in lst1)
                                                            {
                                                                RemovedCabels.Add(id);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A segment that could not be created ends the
                                                            // command without commit.
                                                            canCommit = false;
                                                            editCabel = false;
                                                            line.Dispose();
                                                            return;
                                                        }
                                                    }
                                                }
                                            }


                                            // Left-side device ports are set once per selected
                                            // line. Right-side ports are set on every segment.
                                            if (!SLN.IsLink1)
                                            {
                                                // IsLink1 lives on the selected line in LinesList1,
                                                // so the left ports are set on the first segment
                                                // drawn and skipped on later ones.
                                                foreach (UgoRecord ugo in LeftLineUGO)
                                                {
                                                    // Each device at the left end gets its port for this
                                                    // type bound to the line name.
                                                    UgoSetPortByHandle(ugo.Handle, SelectedLineType1, SelectedLineName1);
                                                }
                                                SLN.IsLink1 = true;
                                            }
                                            foreach (UgoRecord ugo in RightLineUGO)
                                            {
                                                // The right-side devices take the left name, which
                                                // by now equals the reconciled or unified name.
                                                UgoSetPortByHandle(ugo.Handle, SelectedLineType1, SelectedLineName1);
                                            }
                                            if (MainUgo != null)
                                            {
                                                // Numbering is cascaded from the main device along
                                                // the line, with the computed path.
                                                UtilsRenumber.RenumberUgoCascade(MainUgo.DwgID, MainUgo.Handle, MainUgo.Position.Value, path, SelectedLineType1, SelectedLineName1, ref ResetUGOList, false, "");

                                            }
                                            #region обновление базы стояка
                                            if (RiserHandle != "")
                                            {
                                                // The riser record is looked up by handle in the
                                                // global list. A missing record skips the update.
                                                RiserRecord riser = Globals.RiserList.Find(Item => Item.Handle == RiserHandle);
                                                if (riser != null)
                                                {
                                                    // The existing line is checked before the riser
                                                    // update, so the message is printed only for a newly
                                                    // added line.
                                                    bool ln = RiserUtils.FindRiserLineName(riser.RiserName, SelectedLineName1);
                                                    RiserUtils.UpdateRiserLines(riser);
                                                    if (!ln)
                                                    {
                                                        doc.Editor.WriteMessage("\n" + "Стояку" + " добавлена линия: " +
                                                            "\"" + SelectedLineName1 + "\"");
                                                    }
                                                }

                                            }
                                            #endregion
                                            #region обновление разрыва
                                            if (BreakHandle != "")
                                            {
                                                // The break record is found by handle, but its lines
                                                // are rebuilt by break name, so every record with
                                                // that name is updated.
                                                BreakRecord brk = Globals.BreakList.Find(Item => Item.Handle == BreakHandle);
                                                if (brk != null)
                                                {


                                                    // As with risers, the membership check runs before
                                                    // the update so that only newly added lines are
                                                    // reported.
                                                    bool ln = BreakUtils.FindBreakLineName(brk.BreakName, SelectedLineName1);
                                                    BreakUtils.UpdateBreakLines(brk.BreakName);
                                                    if (!ln)
                                                    {
                                                        doc.Editor.WriteMessage("\n" + "Разрыву" + " добавлена линия: " +
                                                            "\"" + SelectedLineName1 + "\"");
                                                    }
                                                }

                                            }
                                            #endregion
                                            #region обновление узла и шкафа
                                            if (UnitHandle != "")
                                            {
                                                // The unit or cabinet record is found by the handle
                                                // stored from the block or the container owner.
                                                UnitRecord uc1 = Globals.UnitList.Find(Item => Item.Handle == UnitHandle);
                                                if (uc1 != null)
                                                {
                                                    // A false result from UpdateUnitLines prints the
                                                    // added-line message. The wording depends on whether
                                                    // the record is a unit or a cabinet.
                                                    bool ln = UnitUtils.UpdateUnitLines(uc1.Handle);
                                                    if (!ln)
                                                    {
                                                        if (uc1.Type == "unit")
                                                            doc.Editor.WriteMessage("\n" + "Узлу" + " добавлена линия: " +
                                                            "\"" + SelectedLineName1 + "\"");
                                                        else
                                                            doc.Editor.WriteMessage("\n" + "Шкафу" + " добавлена линия: " +
                                                                        "\"" + SelectedLineName1 + "\"");
                                                    }
                                                }

                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // Reached when the user declined the join. The segment
                                            // is drawn with the left name only, and nothing is
                                            // linked.
                                            if (APoint != BPoint)
                                            {
                                                // Drawn only when the segment has length. A failed
                                                // creation here is not treated as an error, unlike
                                                // in the no-link branch.
                                                List<ObjectId> lst1 = BaseUtils.CreateNewLine(tr, doc, ref XCabel1, SelectedLineType1, SelectedLineName1, BaseUtils.GetDwgID(doc.Name), SLN.Cabel_ID, BPoint, APoint, path);
                                                if (lst1 != null && lst1.Count > 0)
                                                {
                                                    foreach (ObjectId id in lst1)
                                                    {
                                                        RemovedCabels.Add(id);
                                                    }
                                                }
                                            }
                                        }
                                        // The end-side name is preferred for leader refresh
                                        // because it is the name that was joined.
                                        if (SelectedLineName2 != "")
                                        {
                                            // Each name is added once, so a line touched by
                                            // several selected lines gets its leaders refreshed
                                            // once.
                                            if (ChangedLines.IndexOf(SelectedLineName2) < 0)
                                                ChangedLines.Add(SelectedLineName2);
                                        }
                                        else
                                        {
                                            if (ChangedLines.IndexOf(SelectedLineName1) < 0)
                                                ChangedLines.Add(SelectedLineName1);
                                        }

                                    }
                                }
                                else
                                {
                                    // A cancelled jig ends the command. The transaction is
                                    // disposed without commit, and the finally block restores the
                                    // snap mode.
                                    editCabel = false;
                                    line.Dispose();
                                    return;
                                }

                                // The temporary jig line is sent down in draw order.
                                BaseUtils.MoveObjectDown(tr, line);


                            }
                            finally
                            {
                                // Restored before the catch or the commit logic runs, so a failure
                                // never leaves the jig's snap mode in place.
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("osmode", osmode);
                            }
                        }
                        catch
                        {
                            // Any error aborts only this segment. The loop then asks for the next
                            // point.
                            canCommit = false;
                        }
                        // canCommit is false only after an exception. In that case the segment and
                        // the in-memory lists are rolled back without a message.
                        if (canCommit)
                        {
                            // result is false only when the user rejected a conflicting or
                            // unlinkable end.
                            if (result)
                            {
                                // Boxes are considered only for a segment taken from an accepted
                                // jig.
                                if (editCabel)
                                {
                                    // Boxes are inserted at both ends of a nonzero segment where
                                    // IsBox reports a need.
                                    if (APoint != BPoint)
                                    {
                                        // The box checks use the final end points, after any
                                        // snapping of BPoint to a block.
                                        if (BaseUtils.IsBox(APoint))
                                        {
                                            BaseUtils.InsertBoxAtPoint(doc, tr, APoint, Scale);
                                        }
                                        if (BaseUtils.IsBox(BPoint))
                                        {
                                            BaseUtils.InsertBoxAtPoint(doc, tr, BPoint, Scale);
                                        }
                                    }
                                }

                                // The blocks found at the ends are brought above the new segment
                                // in draw order. Either may be null when no block was found.
                                BaseUtils.MoveObjectUp(tr, blockRefLeft);
                                BaseUtils.MoveObjectUp(tr, blockRefRight);
                                // Drawing data is written before leaders are redrawn, and commit
                                // comes last. The leaders therefore read the updated data.
                                BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                                //прорисовка выносок
                                foreach (string LName in ChangedLines)
                                {
                                    // Leaders are redrawn only for the lines collected in
                                    // ChangedLines during this pass.
                                    HelperLeader.RefreshLeadersOnLineWithCrossPolygon(doc, tr, LName);
                                }
                                // A commit makes this segment permanent. The loop then asks for
                                // the next point, starting from the new BPoint.
                                tr.Commit();
                            }
                            else
                            {
                                // The abort discards every change made in this pass, including the
                                // splits and the segments drawn for the other selected lines.
                                tr.Abort();
                                // After a rejected segment, the in-memory lists are rolled back
                                // with the drawing. BPoint returns to APoint so the next jig
                                // starts from the last good end.
                                BaseUtils.CancelDwg(Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                                // The next jig starts again from APoint, the last committed end,
                                // so the rejected segment can be redrawn.
                                BPoint = APoint;
                                continue;
                            }
                        }
                        else
                        {
                            // The lists are rolled back after the abort, so they are reloaded from
                            // the drawing as it was before this segment.
                            tr.Abort();
                            // An error in the pass is rolled back the same way as a rejection, and
                            // the loop then asks for the next point from APoint.
                            BaseUtils.CancelDwg(Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                            BPoint = APoint;
                        }
                    }
                }
            }
        }
    }
}
