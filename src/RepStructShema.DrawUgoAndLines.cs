/*
 * Places block references for tree nodes into the current drawing space and records each placement
 * in a shared list of StructUGOPosition entries, then walks each cable line of a section to draw
 * the segments between its nodes and to the nodes of other lines that touch them. Draw_Ugo fills
 * UGOPositions, and the line and link methods receive that list, so it must be filled before they
 * run. Block and position data for a handle are read from the XML of the matching record in
 * Globals.UgoList, or failing that Globals.UnitList. GetLinesFrom reads the same records to list
 * the line names attached to a handle.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace TelroVex
{
    internal static partial class RepStructShema
    {
        /// <summary>
        /// Walks a tree node and, when Rec is true, all of its descendants depth-first. For each
        /// node tagged with a StructUGOPosition, it sets OffsetY on the record that ReadUgo returns
        /// for that handle.
        /// </summary>
        public static void ShiftNodesDown(TreeNode Node, double DeltaY, bool Rec)
        {
            // A null node ends the call, so empty branches and a missing root need no check by the
            // caller.
            if (Node != null)
            {
                if (Node.Tag != null)
                {
                    if (Node.Tag is StructUGOPosition)
                    {
                        // The record is looked up again by handle rather than taken from the tag,
                        // and a handle that ReadUgo cannot resolve is skipped silently.
                        StructUGOPosition cNode = RepStructShema.ReadUgo(((StructUGOPosition)Node.Tag).Handle);
                        if (cNode != null)
                        {
                            // The value is assigned, not added, so calling this twice with 10
                            // leaves OffsetY at 10, not 20.
                            cNode.OffsetY = DeltaY;
                        }
                    }
                }

                // Children are visited even when the parent's tag is null or of another type, so
                // untagged grouping nodes still pass the shift down.
                if (Rec)
                {
                    foreach (TreeNode child in Node.Nodes)
                    {
                        ShiftNodesDown(child, DeltaY, Rec);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the block for one tree node and, on the first call for its handle only, inserts
        /// that block at (StartX, StartY) when Draw is set. It adds one entry to UGOPositions on
        /// that first call, whether or not anything was drawn. Returns null when the node has no
        /// handle or its line has no cable in the section, and otherwise returns the insertion
        /// point.
        /// </summary>
        public static Point3d? Draw_Ugo(bool Draw, TreeNode UgoNode, Document doc, Transaction tr, BlockTableRecord btr, BlockTable bt,
                                       SectionRecord Section,
                                       double StartX, double StartY, double Scale, double TextHeight, string PositionLayer,
                                       int PageNumber,
                                       double CurX, double CurY,
                                       string TopNodeHandle,
                                       ref List<StructUGOPosition> UGOPositions)
        {
            string PositionName = "";
            string BlockName = "";
            string BlockPath = "";

            string ID = "";
            // The location comes only from StartX and StartY and is never changed later, so the
            // value returned is always that input point.
            Point3d? UgoLocation = new Point3d(StartX, StartY, 0);

            UgoRecord BoxItem = null;
            UnitRecord UnitItem = null;
            XmlDocument XmlDoc = new XmlDocument();
            string Category = "";
            string BoxLayerName = "";

            Database db = doc.Database;

            StructUGOPosition UgoData = (StructUGOPosition)UgoNode.Tag;

            // Both an empty and a null handle stop the call before any lookup, and nothing is
            // added to UGOPositions.
            if (UgoData.Handle == "" || UgoData.Handle == null)
            {
                return null;
            }

            // A non-null match means this handle was already placed by an earlier call, which
            // skips all insertion and recording further down.
            StructUGOPosition UgoFind = UGOPositions.Find(Item => Item.Handle == UgoData.Handle);

            string DrawHandle = "";
            // The cable is matched by line name, and the first one with that name supplies the
            // layer. With no match the node is abandoned, even though its block could otherwise be
            // found.
            CABEL_BY_LINE CabelByLine = Section.Cabels.Find(Item => Item.LineName == UgoData.LineName);
            if (CabelByLine == null)
                return null;
            string SectionLayer = CabelByLine.Layer;
            // The layer is only checked or created when drawing, so a dry run with Draw false
            // leaves the layer table untouched.
            if (Draw)
            {
                BaseUtils.CheckLayer(db, tr, SectionLayer, null);
            }

            // Box records take priority: a handle present in both lists is read from UgoList, and
            // UnitList is searched only when no box matches.
            BoxItem = Globals.UgoList.Find(Item => Item.Handle == UgoData.Handle);
            //Если это ящик, то ищем в списке ящиков
            if (BoxItem != null)
            {
                string boxxmlcontent = BoxItem.XmlContent;
                XmlDoc.LoadXml(boxxmlcontent);
                XmlNode node = XmlDoc.DocumentElement;
                ID = XmlUtils.GetAttributValue(node, "id", "");
                PositionName = XmlUtils.GetAttributValue(node, "position_name", "");
                // An element missing position_name falls back to positName, and with neither the
                // label text stays empty.
                if (PositionName == "")
                {
                    PositionName = XmlUtils.GetAttributValue(node, "positName", "");
                }
                Category = XmlUtils.GetAttributValue(node, "category", "");
            }
            else
            {
                //Если это прибор, то ищем в списке приборов
                UnitItem = Globals.UnitList.Find(Item => Item.Handle == UgoData.Handle);
                if (UnitItem != null)
                {
                    string unitondevice_xmlcontent = UnitItem.XmlContent;
                    XmlDoc.LoadXml(unitondevice_xmlcontent);
                    XmlNode node = XmlDoc.DocumentElement;
                    ID = XmlUtils.GetAttributValue(node, "id", "");
                    PositionName = XmlUtils.GetAttributValue(node, "position_name", "");
                    if (PositionName == "")
                    {
                        PositionName = XmlUtils.GetAttributValue(node, "positName", "");
                    }
                    Category = XmlUtils.GetAttributValue(node, "category", "");
                }
            }

            //Если ID не пустой...
            if (ID != "")
            {
                // CurName ends up holding the name of the block definition behind the box's own
                // reference. It stays empty for unit records and for box drawings that cannot be
                // read.
                string CurName = "";
                if (BoxItem != null)
                {
                    ObjectId idbtr = ObjectId.Null;
                    // The box's source drawing is looked up among the open documents by its DwgID.
                    // An open one is read in place, and a closed one is loaded from disk.
                    Document BoxDoc = BaseUtils.FindAcadDocByName(BoxItem.DwgID);

                    //Если документ с ящиком закрыт, то открываем его и ищем
                    if (BoxDoc == null)
                    {
                        // For a closed drawing, the file is read into a separate database. The
                        // active document is locked while the file is read.
                        BoxDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        using (BoxDoc.LockDocument())
                        {
                            using (Database BoxDb = new Database(false, true))
                            {
                                // If the file is missing, CurName stays empty and the name
                                // comparison below fails.
                                if (File.Exists(BoxItem.DwgID))
                                {
                                    BoxDb.ReadDwgFile(BoxItem.DwgID, FileShare.ReadWrite, true, "");
                                    idbtr = BaseUtils.GetObjectIDByHandle(BoxDb, BoxItem.Handle);
                                    using (Transaction BoxTr = BoxDb.TransactionManager.StartTransaction())
                                    {
                                        BlockReference BoxBlockReference = (BlockReference)BoxTr.GetObject(idbtr, OpenMode.ForRead);
                                        // DynamicBlockTableRecord gives the name of the defining
                                        // block even when the reference is a dynamic block stored
                                        // as an anonymous copy, so the name is comparable with the
                                        // XML block name.
                                        BlockTableRecord BoxBlockTableRecord = (BlockTableRecord)BoxTr.GetObject(BoxBlockReference.DynamicBlockTableRecord, OpenMode.ForRead);
                                        CurName = BoxBlockTableRecord.Name;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        using (BoxDoc.LockDocument())
                        {
                            idbtr = BaseUtils.GetObjectIDByHandle(BoxDoc.Database, BoxItem.Handle);
                            using (Transaction BoxTr = BoxDoc.Database.TransactionManager.StartTransaction())
                            {
                                BlockReference BoxBlockReference = (BlockReference)BoxTr.GetObject(idbtr, OpenMode.ForRead);
                                BlockTableRecord BoxBlockTableRecord = (BlockTableRecord)BoxTr.GetObject(BoxBlockReference.DynamicBlockTableRecord, OpenMode.ForRead);
                                CurName = BoxBlockTableRecord.Name;
                            }
                        }
                    }
                }

                bool IsInCurDwg = false;
                string XmlBlockName = XmlUtils.GetXmlBlockName(ID, true);
                string XmlBlockPath = Path.GetFileNameWithoutExtension(XmlBlockName);
                // Example: if the XML gives "Box_A.dwg" and the box's reference uses a definition
                // named "Box_A", IsInCurDwg becomes true, and the name is asked for again with
                // that flag.
                if (XmlBlockPath == CurName)
                {
                    IsInCurDwg = true;
                }
                BlockName = XmlUtils.GetXmlBlockName(ID, IsInCurDwg);
                // The block file is expected under the Blocks folder of the install path. This
                // path is used only when the current drawing has no definition with that name.
                BlockPath = Globals.install_path + "\\Blocks\\" + BlockName;
            }

            // Only the first call for a handle inserts and records anything. Later calls for the
            // same handle just return the location.
            if (UgoFind == null)
            {
                if (BoxItem != null || UnitItem != null)
                {
                    BlockTableRecord btr_ugo = null;
                    BlockReference NewUGO;

                    // An existing definition of the same name is reused, so a changed file on disk
                    // is not picked up once the name exists in the drawing.
                    if (bt.Has(BlockName))
                    {
                        btr_ugo = (BlockTableRecord)tr.GetObject(bt[BlockName], OpenMode.ForRead);
                    }
                    else
                    {
                        using (Database OpenDB = new Database(false, true))
                        {
                            if (File.Exists(BlockPath))
                            {
                                // Any failure reading or inserting the file is swallowed and
                                // leaves btr_ugo null. In that case nothing is drawn and no entry
                                // is recorded for this handle.
                                try
                                {
                                    OpenDB.ReadDwgFile(BlockPath, FileShare.Read, true, "");
                                    // The whole external drawing is inserted as a new block
                                    // definition named BlockName. It is then fetched through the
                                    // block table, so later calls find it with bt.Has.
                                    ObjectId btrId = db.Insert(BlockName, OpenDB, true);
                                    btr_ugo = (BlockTableRecord)tr.GetObject(bt[BlockName], OpenMode.ForRead);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                    if (btr_ugo != null)
                    {
                        if (!btr_ugo.IsErased)
                        {
                            // The reference is built even when it will not be drawn, because the
                            // attribute step below reads its block table record.
                            NewUGO = new BlockReference(default(Point3d), btr_ugo.ObjectId);

                            //Если рисуем, то отрисовать УГО
                            if (Draw && UgoData.IsLink == false)
                            {
                                // The layer comes from the record's id. If CheckLayer fails, the
                                // reference keeps its default layer.
                                BoxLayerName = XmlUtils.GetLayerNameByCategory(ID);

                                if (BaseUtils.CheckLayer(db, tr, BoxLayerName, null))
                                {
                                    NewUGO.Layer = BoxLayerName;
                                }
                                // Colour index 256 is ByLayer, so the symbol takes its colour from
                                // the layer set above.
                                NewUGO.ColorIndex = 256;
                                NewUGO.Position = UgoLocation.Value;
                                NewUGO.ScaleFactors = new Scale3d(Scale);

                                // The reference must be in the database and the transaction before
                                // attributes can be appended to it at the end of the method.
                                btr.AppendEntity(NewUGO);
                                tr.AddNewlyCreatedDBObject(NewUGO, true);
                                // The handle is stored as the decimal text of its numeric value.
                                // It stays empty when nothing was drawn, for example for link
                                // nodes.
                                DrawHandle = NewUGO.Handle.Value.ToString();
                            }

                            //Сохраняем УГО в общий список УГО
                            StructUGOPosition Ugo = new StructUGOPosition();
                            // The entry is recorded for links and for dry runs too. This lets
                            // later line drawing find positions for every placed handle.
                            try
                            {
                                if (UgoFind == null)
                                {
                                    Ugo.Handle = UgoData.Handle;
                                    Ugo.Position = UgoLocation.Value;
                                    Ugo.NAME = PositionName;
                                    Ugo.PageNumber = PageNumber;
                                    Ugo.LineName = UgoData.LineName;
                                    Ugo.FloorNumber = Section.FloorNumber;
                                    Ugo.IsFirst = UgoData.IsFirst;
                                    Ugo.IsLast = UgoData.IsLast;
                                    Ugo.IsLink = UgoData.IsLink;
                                    Ugo.Hor_LinkHandle = UgoData.Hor_LinkHandle;
                                    Ugo.Ver_LinkHandle = UgoData.Ver_LinkHandle;
                                    // X and Y keep the caller's CurX and CurY alongside the
                                    // drawing-space Position, so both are available to the line
                                    // methods that read this list.
                                    Ugo.X = CurX;
                                    Ugo.Y = CurY;
                                    Ugo.TopNodeHandle = TopNodeHandle;
                                    Ugo.OffsetY = UgoData.OffsetY;
                                    Ugo.Acronym = UgoData.Acronym;
                                    Ugo.PositNumber = UgoData.PositNumber;
                                    Ugo.DrawHandle = DrawHandle;
                                    UGOPositions.Add(Ugo);
                                }
                            }
                            finally
                            {
                                Ugo = null;
                            }

                            //Если рисуем, и нет предыдущего УГО, то вставляем атрибуты
                            if (Draw && UgoData.IsLink == false)
                            {
                                // Every non-constant attribute definition in the block gets an
                                // attribute on the new reference, and each one shows the same
                                // PositionName.
                                BlockTableRecord btrSource = (BlockTableRecord)tr.GetObject(NewUGO.BlockTableRecord, OpenMode.ForWrite);

                                if (btrSource != null && !btrSource.IsErased)
                                {
                                    foreach (ObjectId id in btrSource)
                                    {
                                        DBObject obj = id.GetObject(OpenMode.ForRead);
                                        AttributeDefinition attDef = (obj as AttributeDefinition);
                                        if (attDef != null && !attDef.Constant)
                                        {
                                            using (AttributeReference attRef = new AttributeReference())
                                            {
                                                // BlockTransform carries the position and scale set
                                                // earlier, so attributes land scaled and in place.
                                                // This is why those values are set before this step.
                                                attRef.SetAttributeFromBlock(attDef, NewUGO.BlockTransform);
                                                attRef.TextString = PositionName;

                                                if (TextHeight > 0)
                                                {
                                                    // A non-positive TextHeight keeps the definition's
                                                    // height. Example: TextHeight 2.5 with Scale 100
                                                    // gives an attribute height of 250.
                                                    attRef.Height = TextHeight * Scale;
                                                }

                                                if (BaseUtils.CheckLayer(db, tr, PositionLayer, null))
                                                {
                                                    attRef.Layer = PositionLayer;
                                                }
                                                attRef.ColorIndex = 256;
                                                // The attribute is appended to the reference and
                                                // then registered with the transaction. The using
                                                // block disposes the managed wrapper once the
                                                // transaction has it.
                                                NewUGO.AttributeCollection.AppendAttribute(attRef);
                                                tr.AddNewlyCreatedDBObject(attRef, true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Callers get the same point for a fresh insert, an already placed handle, or a failed
            // block load. Only a null result signals that the node was rejected.
            return UgoLocation;
        }

        /// <summary>
        /// Visits every node of the section tree in order and passes each one to DrawLink on the
        /// current space, using the layer named by the position-name setting.
        /// </summary>
        public static void DrawSection_Links(bool Draw, ref System.Windows.Forms.TreeView tree_section, Document doc, Transaction tr,
                                             SectionRecord Section,
                                             double MaxX, double Scale, string Coeff,
                                             double TextHeight,
                                             ObjectId TextStyleID,
                                             ref List<StructUGOPosition> UGOPositions, ref List<StructLines> Lines)
        {
            Database db = doc.Database;
            // The current space is opened for write once here and shared by every DrawLink call.
            // If it is null or erased, nothing is drawn.
            BlockTableRecord btr_Plan = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);//Получаем области чертежа на запись

            if (btr_Plan == null || btr_Plan.IsErased)
            {
                return;
            }

            StructLayer PositionLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

            // The traversal uses the tree helpers' first and next order, so every node is visited,
            // not only the top-level ones.
            for (TreeNode LinkNode = UtilsTreeViewList.Tree_GetFirstNode(tree_section); LinkNode != null; LinkNode = UtilsTreeViewList.Tree_GetNextNode(LinkNode))
            {
                // With Draw false the walk runs but does nothing, so links have no dry-run
                // counterpart that fills shared lists.
                if (Draw)
                {
                    DrawLink(doc, tr, btr_Plan, Section, MaxX, Scale, Coeff, TextHeight, TextStyleID, PositionLayer.LayerName, LinkNode, UGOPositions, ref Lines);
                }
            }
        }

        /// <summary>
        /// Вычисляет и отрисовывает все линии, латинские буквы на схеме
        /// </summary>
        public static void DrawSection_Lines(bool Draw,
                                             TreeView tree_section, Document doc, Transaction tr,
                                             SectionRecord Section,
                                             double Scale,
                                             ObjectId TextStyleID,
                                             bool IsFull,
                                             string Coeff,
                                             ref List<StructUGOPosition> UGOPositions,
                                             ref List<string> SegmentPositions,
                                             ref List<StructLinePosition> LinePositions,
                                             ref List<StructLines> Lines)
        {

            // For each cable, the matching tree node's children are taken in order. Each adjacent
            // pair is joined with a segment, and segments are then drawn from each node of the
            // pair to the first node of any other line that touches it.
            Database db = doc.Database;
            BlockTableRecord btr_Plan = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

            if (btr_Plan == null || btr_Plan.IsErased)
            {
                return;
            }

            StructLayer PositionLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

            foreach (CABEL_BY_LINE Cabel in Section.Cabels)
            {
                string LineName = Cabel.LineName;
                string LayerName = "0";
                // This re-finds the cable by name, so with duplicate line names the first cable's
                // layer is used. The layer is only ensured here and is not passed on.
                CABEL_BY_LINE CurCabel = Section.Cabels.Find(Item=>Item.LineName == LineName);
                if (CurCabel != null)
                {
                    LayerName = CurCabel.Layer;
                    if(Draw)
                    {
                        BaseUtils.CheckLayer(db, tr, LayerName, null);
                    }
                }
                
                // A cable with no tree node, or a node with no children, draws nothing.
                TreeNode LineNode = FindLineByName(LineName, tree_section);
                if (LineNode != null)
                {
                    if (LineNode.Nodes.Count >= 1)
                    {
                        TreeNode NodeUGO1 = null;
                        TreeNode NodeUGO2 = null;

                        List<CabelLine> CloseSegments = new List<CabelLine>();
                        List<CabelLine> CloseSegments2 = new List<CabelLine>();

                        //Если один УГО
                        if (LineNode.Nodes.Count == 1)
                        {
                            // A single node has no pair to join, so only its neighbours are drawn.
                            NodeUGO1 = LineNode.Nodes[0];
                            DrawNeighbor(Draw, NodeUGO1, tree_section, doc, tr, Section, Scale, TextStyleID, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);
                        }
                        else //Если больше одного УГО
                        {
                            string UGO_Handle_1 = "";
                            string UGO_Handle_2 = "";

                            // Example: children A, B and C form the pairs (A,B) and (B,C).
                            // Segments A–B and B–C are drawn, and B's links to other lines are
                            // handled in both iterations.
                            for (int i = 0; i < LineNode.Nodes.Count - 1; i++)
                            {
                                NodeUGO1 = LineNode.Nodes[i];
                                NodeUGO2 = LineNode.Nodes[i + 1];

                                // Neighbours are drawn only for the first child, once per line,
                                // and not for later nodes.
                                if (NodeUGO1 == LineNode.Nodes[0])
                                {
                                    DrawNeighbor(Draw, NodeUGO1, tree_section, doc, tr, Section, Scale, TextStyleID, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);
                                }

                                UGO_Handle_1 = "";
                                UGO_Handle_2 = "";

                                if (NodeUGO1.Tag != null)
                                {
                                    if (NodeUGO1.Tag is StructUGOPosition)
                                    {
                                        UGO_Handle_1 = ((StructUGOPosition)NodeUGO1.Tag).Handle;
                                    }
                                }

                                if (NodeUGO2.Tag != null)
                                {
                                    if (NodeUGO2.Tag is StructUGOPosition)
                                    {
                                        UGO_Handle_2 = ((StructUGOPosition)NodeUGO2.Tag).Handle;
                                    }
                                }

                                // A pair is skipped when either node has no StructUGOPosition tag
                                // or an empty handle. A gap in the tags therefore breaks the chain
                                // at that pair.
                                if (UGO_Handle_1 != "" && UGO_Handle_2 != "")
                                {
                                    //Если есть еще УГО, с которыми соединен данный УГО
                                    DrawSegment(Draw, tree_section, doc, tr, Section, LineName, UGO_Handle_1, UGO_Handle_2, Scale, TextStyleID, PositionLayer.LayerName, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);

                                    //Получаем близкораположенные УГО

                                    CloseSegments.Clear();
                                    CloseSegments2.Clear();

                                    string EndUGO_Handle = "";
                                    string StartUGO_Handle = "";
                                    // Segments from every cable of the section are scanned for
                                    // those on a different line that end at the first node of the
                                    // pair.
                                    foreach (CABEL_BY_LINE CurrentSection in Section.Cabels)
                                    {
                                        foreach (CabelLine Segment in CurrentSection.Segments)
                                        {
                                            if (Segment.LineName != LineName)
                                            {
                                                if (Segment.UGO_1.Handle == UGO_Handle_1 || Segment.UGO_2.Handle == UGO_Handle_1)
                                                {
                                                    CloseSegments.Add(Segment);
                                                }
                                            }
                                        }
                                    }

                                    // The collected list is filtered in place by DeleteSegments
                                    // for the first handle before any of it is drawn.
                                    DeleteSegments(ref CloseSegments, UGO_Handle_1);

                                    foreach (CabelLine Close1 in CloseSegments)
                                    {
                                        EndUGO_Handle = UGO_Handle_1;
                                        if (Close1.UGO_1.Handle == EndUGO_Handle)
                                        {
                                            StartUGO_Handle = Close1.UGO_2.Handle;
                                        }
                                        else
                                        {
                                            StartUGO_Handle = Close1.UGO_1.Handle;
                                        }
                                        // Each touching segment is redrawn as a link from this
                                        // node to the first entry in the other line's
                                        // Short_UGO_list. Lines with an empty list are skipped.
                                        CABEL_BY_LINE cCabel = Section.Cabels.Find(Item=>Item.LineName == Close1.LineName);
                                        if (cCabel != null)
                                        {
                                            if (cCabel.Short_UGO_list.Count > 0)
                                            {
                                                DrawSegment(Draw, tree_section, doc, tr, Section, Close1.LineName, EndUGO_Handle, cCabel.Short_UGO_list[0].Handle, Scale, TextStyleID, PositionLayer.LayerName, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);
                                            }
                                        }
                                    }

                                    // This repeats the same search and drawing for the second node
                                    // of the pair, using the separate list CloseSegments2.
                                    foreach (CABEL_BY_LINE CurrentSection in Section.Cabels)
                                    {

                                        foreach (CabelLine Segment in CurrentSection.Segments)
                                        {
                                            if (Segment.LineName != LineName)
                                            {
                                                if (Segment.UGO_1.Handle == UGO_Handle_2 || Segment.UGO_2.Handle == UGO_Handle_2)
                                                {
                                                    CloseSegments2.Add(Segment);
                                                }
                                            }
                                        }
                                    }

                                    DeleteSegments(ref CloseSegments2, UGO_Handle_2);

                                    foreach (CabelLine Close2 in CloseSegments2)
                                    {
                                        EndUGO_Handle = UGO_Handle_2;
                                        if (Close2.UGO_1.Handle == EndUGO_Handle)
                                        {
                                            StartUGO_Handle = Close2.UGO_2.Handle;
                                        }
                                        else
                                        {
                                            StartUGO_Handle = Close2.UGO_1.Handle;
                                        }
                                        CABEL_BY_LINE cCabel = Section.Cabels.Find(Item=>Item.LineName == Close2.LineName);
                                        if (cCabel != null)
                                        {
                                            if (cCabel.Short_UGO_list.Count > 0)
                                            {
                                                DrawSegment(Draw, tree_section, doc, tr, Section, Close2.LineName, EndUGO_Handle, cCabel.Short_UGO_list[0].Handle, Scale, TextStyleID, PositionLayer.LayerName, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Collects the distinct line names attached to a handle, keeping the order in which they
        /// are first met. Box records are checked before unit records, and an unknown handle gives
        /// an empty list.
        /// </summary>
        public static List<string> GetLinesFrom(string Handle)
        {
            List<string> Result = new List<string>();

            XmlDocument UgoXml = new XmlDocument();
            XmlNode node = null;

            string PortContent;

            UgoRecord BoxItem = Globals.UgoList.Find(Item => Item.Handle == Handle);
            //Если это ящик, то ищем в списке ящиков
            if (BoxItem != null)
            {
                UgoXml.LoadXml(BoxItem.XmlContent);
                node = UgoXml.DocumentElement;

                // The path starts with "//", so it matches every port element anywhere in the
                // box's XML, not only children of the root.
                XmlNodeList PortNodes = node.SelectNodes("//port");
                foreach (XmlNode Port in PortNodes)
                {
                    PortContent = XmlUtils.GetAttributValue(Port, "line_name", "");
                    if (PortContent != "")
                    {
                        // Example: a port with line_name "L1;L2" and another with "L2;L3" yield
                        // L1, L2 and L3, each listed once.
                        string[] LineArray = PortContent.Split(new char[] { ';' });
                        //Возможно, что в линии будет несколько Имен Линий, через ;
                        foreach (string LineItem in LineArray)
                        {
                            int idx = Result.IndexOf(LineItem);
                            if (idx < 0)
                            {
                                Result.Add(LineItem);
                            }
                        }
                    }
                }
            }
            else
            {
                //Если это прибор, то ищем в списке приборов
                UnitRecord UnitonDeviceItem = Globals.UnitList.Find(Item => Item.Handle == Handle);
                if (UnitonDeviceItem != null)
                {
                    UgoXml.LoadXml(UnitonDeviceItem.XmlContent);
                    node = UgoXml.DocumentElement;

                    // Unit records keep all names in a single line_names attribute on the root
                    // element rather than on separate ports.
                    PortContent = XmlUtils.GetAttributValue(node, "line_names", "");
                    if (PortContent != "")
                    {
                        string[] LineArray = PortContent.Split(new char[] { ';' });
                        //Возможно, что в линии будет несколько Имен Линий, через ;
                        foreach (string LineItem in LineArray)
                        {
                            int idx = Result.IndexOf(LineItem);
                            if (idx < 0)
                            {
                                Result.Add(LineItem);
                            }
                        }
                    }

                }
            }

            // The list is newly built on each call, so callers may change it without affecting the
            // global records.
            return Result;
        }
    }
}
