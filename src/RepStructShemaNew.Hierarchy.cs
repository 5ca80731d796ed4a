using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelroVex
{
    /// <summary>
    /// Texts of the schema, the hierarchy searches and sorts, the probe walks along lines, the
    /// break sides and the block copy between drawings.
    /// </summary>
    public partial class RepStructShemaNew
    {
        #region Текст на схеме

        /// <summary>
        /// Writes a single-line text into model space at (x, y): angle in degrees, height, colour
        /// index, "left" or "right" alignment at the point, on the given layer (created when
        /// missing), in the schema's text style.
        /// </summary>
        public static void mytext(Database db, Transaction tr, string text, double x, double y, double angle, double height, int colorIndex, string align, string layer)
        {
            BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            DBText dbText = new DBText();
            dbText.SetDatabaseDefaults(db);
            dbText.TextString = text;
            dbText.Height = height;
            dbText.Rotation = angle * Math.PI / 180.0;
            dbText.ColorIndex = colorIndex;
            if (!TextStyleID.IsNull)
                dbText.TextStyleId = TextStyleID;
            if (BaseUtils.CheckLayer(db, tr, layer, null))
                dbText.Layer = layer;
            Point3d point = new Point3d(x, y, 0);
            dbText.Position = point;
            if (align == "right")
            {
                dbText.Justify = AttachmentPoint.BaseRight;
                dbText.AlignmentPoint = point;
            }
            ms.AppendEntity(dbText);
            tr.AddNewlyCreatedDBObject(dbText, true);
            if (align == "right")
                dbText.AdjustAlignment(db);
        }

        #endregion

        #region Геометрия

        /// <summary>
        /// True when the point lies inside the closed polyline or on it.
        /// </summary>
        public static bool IsPoitInsidePolyline(Polyline polyline, Point3d point)
        {
            return UtilsGraphic.IsPointInside(point, polyline);
        }

        public static bool IsDistanceLessThan(Point3d point1, Point3d point2, double distance = 0.0001)
        {
            return point1.DistanceTo(point2) < distance;
        }

        #endregion

        #region Иерархия блоков

        /// <summary>
        /// The block with this Handle10 anywhere in the trees (roots, children and radio
        /// children), or null.
        /// </summary>
        public static BlockData FindInHierarchy(List<BlockData> trees, string handle10)
        {
            Stack<BlockData> stack = new Stack<BlockData>(trees);
            HashSet<BlockData> seen = new HashSet<BlockData>();
            while (stack.Count > 0)
            {
                BlockData node = stack.Pop();
                if (node == null || !seen.Add(node))
                    continue;
                if (node.Handle10 == handle10)
                    return node;
                foreach (BlockData child in node.Children) stack.Push(child);
                foreach (BlockData child in node.ChildrenRadio) stack.Push(child);
            }
            return null;
        }

        /// <summary>
        /// The block that holds the block with this Handle10 among its children, or null.
        /// </summary>
        public static BlockData FindParentInHierarchy(List<BlockData> trees, string handle10)
        {
            Stack<BlockData> stack = new Stack<BlockData>(trees);
            HashSet<BlockData> seen = new HashSet<BlockData>();
            while (stack.Count > 0)
            {
                BlockData node = stack.Pop();
                if (node == null || !seen.Add(node))
                    continue;
                if (node.Children.Any(child => child != null && child.Handle10 == handle10)
                    || node.ChildrenRadio.Any(child => child != null && child.Handle10 == handle10))
                    return node;
                foreach (BlockData child in node.Children) stack.Push(child);
                foreach (BlockData child in node.ChildrenRadio) stack.Push(child);
            }
            return null;
        }

        // Все узлы деревьев, каждый один раз
        private static List<BlockData> AllNodes(List<BlockData> trees)
        {
            List<BlockData> nodes = new List<BlockData>();
            Stack<BlockData> stack = new Stack<BlockData>(trees);
            HashSet<BlockData> seen = new HashSet<BlockData>();
            while (stack.Count > 0)
            {
                BlockData node = stack.Pop();
                if (node == null || !seen.Add(node))
                    continue;
                nodes.Add(node);
                foreach (BlockData child in node.Children) stack.Push(child);
            }
            return nodes;
        }

        /// <summary>
        /// In every node, children that close on another block (with ClosedTo entries) are moved
        /// after the others, keeping their order.
        /// </summary>
        public static void SortChildrenInHierarchy_LastCloseTo(List<BlockData> trees)
        {
            foreach (BlockData node in AllNodes(trees))
            {
                List<BlockData> sorted = node.Children.OrderBy(child => child.listClosedTo.Count > 0 ? 1 : 0).ToList();
                node.Children.Clear();
                node.Children.AddRange(sorted);
            }
        }

        /// <summary>
        /// In every node (walked with a stack), second-level devices (ARK, RFA, CA) are moved after
        /// the other children, keeping their order.
        /// </summary>
        public static void SortChildrenInHierarchy_LastARK_stack(List<BlockData> trees)
        {
            foreach (BlockData node in AllNodes(trees))
            {
                List<BlockData> sorted = node.Children
                    .OrderBy(child => child.Acronym != null && secondLevelAcronyms.Contains(child.Acronym) ? 1 : 0)
                    .ToList();
                node.Children.Clear();
                node.Children.AddRange(sorted);
            }
        }

        // Глубина поддерева: лист - 1
        private static int Depth(BlockData node)
        {
            int depth = 0;
            Stack<Tuple<BlockData, int>> stack = new Stack<Tuple<BlockData, int>>();
            HashSet<BlockData> seen = new HashSet<BlockData>();
            stack.Push(Tuple.Create(node, 1));
            while (stack.Count > 0)
            {
                var item = stack.Pop();
                if (item.Item1 == null || !seen.Add(item.Item1))
                    continue;
                depth = Math.Max(depth, item.Item2);
                foreach (BlockData child in item.Item1.Children)
                    stack.Push(Tuple.Create(child, item.Item2 + 1));
            }
            return depth;
        }

        /// <summary>
        /// Orders the block's children by the depth of their subtrees, shallow ones first, keeping
        /// the order of children of equal depth.
        /// </summary>
        public static void SortChildrenByDepth(BlockData node)
        {
            List<BlockData> sorted = node.Children.OrderBy(child => Depth(child)).ToList();
            node.Children.Clear();
            node.Children.AddRange(sorted);
        }

        #endregion

        #region Обход линий

        // Имя линии по ее id в данных чертежа
        private static string LineNameOf(DwgBC dwgBC, ObjectId id)
        {
            LineData data = dwgBC.lineDatalist.FirstOrDefault(ld => ld.id == id);
            return data?.lineName;
        }

        /// <summary>
        /// Probe walk along the lines named lineName, starting with the given line from start and
        /// taking each line once (lines are removed from notvisited). Returns the first point where
        /// the same-named line forks into two or more unvisited lines; a walk that ends at blocks
        /// or loose ends without a fork returns start.
        /// </summary>
        public static Point3d? DFS2(DwgBC dwgBC, Point3d start, Line line, string lineName, HashSet<ObjectId> notvisited)
        {
            Stack<Tuple<Point3d, Line>> stack = new Stack<Tuple<Point3d, Line>>();
            stack.Push(Tuple.Create(start, line));
            while (stack.Count > 0)
            {
                var item = stack.Pop();
                Point3d from = item.Item1;
                Line current = item.Item2;
                if (current == null || !notvisited.Remove(current.ObjectId))
                    continue;
                Point3d far = current.StartPoint.IsEqualTo(from) ? current.EndPoint : current.StartPoint;

                List<Line> next = new List<Line>();
                foreach (ObjectId id in dwgBC.lineFinderAll.FindLinesByPoint(far))
                {
                    if (!notvisited.Contains(id) || LineNameOf(dwgBC, id) != lineName)
                        continue;
                    Line nextLine = dwgBC.tr.GetObject(id, OpenMode.ForRead) as Line;
                    if (nextLine != null)
                        next.Add(nextLine);
                }
                if (next.Count >= 2)
                    return far;
                // На блоке ветка заканчивается
                if (dwgBC.dictionary_Point_BlockData.ContainsKey(far))
                    continue;
                foreach (Line nextLine in next)
                    stack.Push(Tuple.Create(far, nextLine));
            }
            return start;
        }

        /// <summary>
        /// Walks on from every queued point (explorePoints): each unvisited line at the point is
        /// turned to start there and followed with CheckLinesStack, which may queue further
        /// points; ends when the queue is empty.
        /// </summary>
        private static void CheckLinesUnusedLines(ProgressForm progressForm)
        {
            while (explorePoints.Count > 0)
            {
                PointWithDwgBC pointWithDwgBC = explorePoints.Dequeue();
                DwgBC dwgBC = pointWithDwgBC.DwgBC;
                foreach (ObjectId id in dwgBC.lineFinderAll.FindLinesByPoint(pointWithDwgBC.Point))
                {
                    if (!ContainsObjectIdInNotvisitedLinesListDwgBC(dwgBC, id))
                        continue;
                    Line line = dwgBC.tr.GetObject(id, OpenMode.ForWrite) as Line;
                    if (line == null)
                        continue;
                    if (!line.StartPoint.IsEqualTo(pointWithDwgBC.Point))
                        line.ReverseCurve();
                    LineWithDwgBC lineWithDwgBC = new LineWithDwgBC();
                    lineWithDwgBC.Line = line;
                    lineWithDwgBC.DwgBC = dwgBC;
                    CheckLinesStack(lineWithDwgBC, progressForm);
                }
            }
        }

        /// <summary>
        /// Marks the breaks of the drawing not yet marked: a break where a line starts (the walk
        /// goes on from it) is the "end" of its pair, one where lines only end is the "start".
        /// </summary>
        public static void AddBreakPosition(DwgBC dwgBC)
        {
            foreach (var kvp in dwgBC.dictionary_Point_BlockData)
            {
                BlockData block = kvp.Value;
                if (block.Type != "Break" || block.BreakPosition != null)
                    continue;
                bool outgoing = false;
                bool incoming = false;
                foreach (ObjectId id in dwgBC.lineFinderAll.FindLinesByPoint(kvp.Key))
                {
                    Line line = dwgBC.tr.GetObject(id, OpenMode.ForRead) as Line;
                    if (line == null)
                        continue;
                    if (line.StartPoint.IsEqualTo(kvp.Key))
                        outgoing = true;
                    else if (line.EndPoint.IsEqualTo(kvp.Key))
                        incoming = true;
                }
                if (outgoing)
                    block.BreakPosition = "end";
                else if (incoming)
                    block.BreakPosition = "start";
            }
        }

        #endregion

        #region Копирование блока между чертежами

        public static partial class SmartBlockCopy
        {
            /// <summary>
            /// Model and paper space records are not blocks to copy.
            /// </summary>
            public static bool IsSystemBlock(string blockName)
            {
                string name = blockName.ToUpperInvariant();
                return name.StartsWith("*MODEL_SPACE") || name.StartsWith("*PAPER_SPACE");
            }

            /// <summary>
            /// Anonymous blocks (*U, *D, *X, ...) have names starting with '*'.
            /// </summary>
            public static bool IsAnonymousBlock(string blockName)
            {
                return blockName.StartsWith("*");
            }

            /// <summary>
            /// The definition of the source reference's block in the destination: the one with
            /// the same name when it is there, otherwise a copy cloned from the source drawing.
            /// </summary>
            public static ObjectId GetOrCreateBlockDefinition(Database dbSource, Transaction trSource,
                Database dbDest, Transaction trDest, BlockReference sourceBlock)
            {
                BlockTableRecord sourceBtr = trSource.GetObject(sourceBlock.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                if (sourceBtr == null)
                    return ObjectId.Null;
                BlockTable destBt = trDest.GetObject(dbDest.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (destBt.Has(sourceBtr.Name))
                    return destBt[sourceBtr.Name];

                ObjectIdCollection ids = new ObjectIdCollection();
                ids.Add(sourceBtr.ObjectId);
                IdMapping mapping = new IdMapping();
                dbSource.WblockCloneObjects(ids, dbDest.BlockTableId, mapping, DuplicateRecordCloning.Ignore, false);
                return mapping[sourceBtr.ObjectId].Value;
            }

            /// <summary>
            /// A reference to the definition in the destination's model space at the point, with
            /// the source's scale, rotation, layer (when the destination has it) and colour, and
            /// copies of its attributes.
            /// </summary>
            public static ObjectId CreateBlockReference(Database dbDest, Transaction trDest, ObjectId blockDefId,
                BlockReference sourceBlock, Point3d insertionPoint, Transaction trSource)
            {
                BlockTable bt = trDest.GetObject(dbDest.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms = trDest.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                LayerTable lt = trDest.GetObject(dbDest.LayerTableId, OpenMode.ForRead) as LayerTable;

                BlockReference newRef = new BlockReference(insertionPoint, blockDefId);
                newRef.ScaleFactors = sourceBlock.ScaleFactors;
                newRef.Rotation = sourceBlock.Rotation;
                if (lt.Has(sourceBlock.Layer))
                    newRef.Layer = sourceBlock.Layer;
                newRef.Color = sourceBlock.Color;
                ms.AppendEntity(newRef);
                trDest.AddNewlyCreatedDBObject(newRef, true);

                if (sourceBlock.AttributeCollection.Count > 0)
                    CopyAttributesRelativeToBlock(sourceBlock, newRef, trSource, trDest);
                return newRef.ObjectId;
            }

            /// <summary>
            /// Gives the target reference a copy of each attribute of the source, placed at the
            /// same offset from the target's position as it had from the source's.
            /// </summary>
            public static void CopyAttributesRelativeToBlock(BlockReference sourceBlock, BlockReference targetBlock,
                Transaction trSource, Transaction trDest)
            {
                Database dbDest = targetBlock.Database;
                TextStyleTable tst = trDest.GetObject(dbDest.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                foreach (ObjectId id in sourceBlock.AttributeCollection)
                {
                    AttributeReference source = trSource.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (source == null)
                        continue;
                    AttributeReference copy = new AttributeReference();
                    copy.SetDatabaseDefaults(dbDest);
                    copy.Tag = source.Tag;
                    copy.TextString = source.TextString;
                    copy.Height = source.Height;
                    copy.Rotation = source.Rotation;
                    copy.Position = targetBlock.Position + (source.Position - sourceBlock.Position);
                    copy.Layer = targetBlock.Layer;
                    copy.ColorIndex = source.ColorIndex;
                    TextStyleTableRecord style = trSource.GetObject(source.TextStyleId, OpenMode.ForRead) as TextStyleTableRecord;
                    if (style != null && tst.Has(style.Name))
                        copy.TextStyleId = tst[style.Name];
                    targetBlock.AttributeCollection.AppendAttribute(copy);
                    trDest.AddNewlyCreatedDBObject(copy, true);
                }
            }
        }

        #endregion
    }
}
