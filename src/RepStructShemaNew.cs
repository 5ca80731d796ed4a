/*
 * Copies block references from one drawing into another, queries per-drawing data for riser and
 * break blocks, builds a paper-space layout with a PDF plot setup and one viewport, and opens
 * every drawing named in the project list. These methods share state through static fields:
 * GoThroughAllDrawings stores the active drawing's database and transaction in CURDB and CURTR,
 * and the riser, break and unvisited-line methods all read the dict_dwgBC map of DwgBC entries and
 * use each entry's own transaction. Those transactions have to stay open while the queries run.
 * CreateLayout reads the static scale, and the viewport it builds reads LayoutX and LayoutY, so
 * these must be set before it is called. CopyBlockUniversal handles dynamic blocks here and passes
 * plain blocks to SmartBlockCopy.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Newtonsoft.Json;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using System.Xml.Serialization;
using System.Windows.Input;


namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Set by GoThroughAllDrawings to the database of the drawing that is open and active, with
        /// CURTR as the transaction it uses.
        /// </summary>
        public static Database CURDB;
        public static Transaction CURTR;
        public static bool showBreaks = false;
        public static bool showShkaf = false;
        public static bool showList = false;
        public static bool isFull = false;
        public static List<BlockData> listTrees = new List<BlockData>();
        static int num = 0;
        static int num1 = 0;
        public static List<Point3d> visitedPointRiser = new List<Point3d>();
        public static List<Point3d> visitedPointBreak = new List<Point3d>();
        public static List<Point3d> visitedPointBlockData = new List<Point3d>();
        public static Queue<PointWithDwgBC> explorePoints = new Queue<PointWithDwgBC>();
        public static int lineNumber = 0;
        /// <summary>
        /// Used by CreateLayout as the denominator of the custom print scale 1:scale, so a value of
        /// 100 maps 1 mm of paper to 100 drawing units.
        /// </summary>
        public static double scale = 1;
        public static double bChildren = 0;
        public static ObjectId TextStyleID = new ObjectId();
        public static string styleTextName;
        public static string filePath;
        public static List<ObjectId> objectIdsBlocks = new List<ObjectId>();
        public static List<ObjectId> objectIdsPlylines = new List<ObjectId>();
        public static List<ClassValueList> ValueList = new List<ClassValueList>();
        const int maxDepth = 1000;
        /// <summary>
        /// LayoutY and LayoutX are the paper height and width of the viewport that CreateViewport
        /// places, centred at half of each.
        /// </summary>
        public static double LayoutY;
        public static double LayoutX;
        public static double limitX;
        public static Point3d pointUser;
        public static double bl_x;
        public static double bl_y;
        public static Point3d originPoint;
        public static double originPointMaxX;
        public static double maxPositionY;
        public static int maxPage = 1;
        public static Point3d insertionPoint;
        public static double distanceBetweenBlocks_x; //Расстояние между блоками по горизонтали
        public static double distanceBetweenBlocks_y; //Расстояние между блоками по вертикали
        public static List<Point2d> list_Point2d = new List<Point2d>();
        public static int flagNextRow = 0;
        public static List<Interval> intervals = new List<Interval>();
        public static int pageNumber = 1;
        public static double del_ClosedToRiser;
        public static double del_ClosedToParentHandleNull;
        public static double del_ClosedToRightPart;
        public static double del_EndOfPage;
        public static Dictionary<string, Point3d> shema_Handle10_Point = new Dictionary<string, Point3d>();
        public static double maxHeightNote;
        public static double distanceHorizontalLines;
        public static double hBl;
        public static double distLineX;
        public static double distLineY;


        /// <summary>
        /// Finds the source reference by its handle and inserts a copy into the model space of the
        /// destination drawing. It returns the new id, or ObjectId.Null if the handle does not
        /// resolve to a BlockReference or if any step throws.
        /// </summary>
        public static ObjectId CopyBlockUniversal(Database dbSource, Transaction trSource,
                                         Database dbDest, Transaction trDest,
                                         string blockHandle, Point3d insertionPoint)
        {
            // Every failure, including a bad handle, is caught below, so callers must check for
            // ObjectId.Null rather than expect an exception.
            try
            {
                // 1. Получаем исходный блок
                ObjectId sourceBlockId = HandleToObjectId(blockHandle, dbSource);
                // The `as` cast yields null when the handle belongs to an entity that is not a
                // block reference, and the method then returns Null.
                BlockReference sourceBlock = trSource.GetObject(sourceBlockId, OpenMode.ForRead) as BlockReference;

                if (sourceBlock == null) return ObjectId.Null;

                // 2. Проверяем, динамический ли блок
                if (sourceBlock.IsDynamicBlock)
                {
                    // ДИНАМИЧЕСКИЙ БЛОК

                    // Получаем определение динамического блока
                    ObjectId blockDefId = sourceBlock.DynamicBlockTableRecord;
                    // DynamicBlockTableRecord is the base dynamic definition, not the anonymous
                    // record of this instance, so the name looked up in the destination is the
                    // real block name.
                    BlockTableRecord blockDef = trSource.GetObject(blockDefId, OpenMode.ForRead) as BlockTableRecord;

                    // Имя определения
                    string blockName = blockDef.Name;

                    // Проверяем, есть ли такое определение в конечном чертеже
                    BlockTable destBlockTable = trDest.GetObject(dbDest.BlockTableId, OpenMode.ForRead) as BlockTable;

                    // Only the name is compared. An existing definition with that name is reused
                    // as it stands, even if its contents differ from the source.
                    if (destBlockTable.Has(blockName))
                    {
                        // Определение уже есть - просто вставляем
                        return CreateBlockWithDefinition(destBlockTable[blockName], sourceBlock,
                                                         dbDest, trDest, trSource, insertionPoint);
                    }
                    else
                    {
                        // Определения нет - копируем
                        ObjectIdCollection defColl = new ObjectIdCollection();
                        // Only the definition record is cloned; WblockCloneObjects brings along
                        // the objects it references.
                        defColl.Add(blockDefId);

                        IdMapping mapping = new IdMapping();
                        // This branch runs only when the name is absent, so
                        // DuplicateRecordCloning.Replace does not overwrite anything here; the
                        // mapping collects source-to-destination ids.
                        dbSource.WblockCloneObjects(defColl, dbDest.BlockTableId, mapping,
                                                  DuplicateRecordCloning.Replace, false);

                        // The mapping entry for the source definition gives the id of the cloned
                        // definition in the destination database.
                        ObjectId newBlockDefId = mapping[blockDefId].Value;

                        // Создаем вставку из скопированного определения
                        return CreateBlockWithDefinition(newBlockDefId, sourceBlock,
                                                         dbDest, trDest, trSource, insertionPoint);
                    }
                }
                else
                {
                    // ОБЫЧНЫЙ БЛОК - используем старый способ
                    return SmartBlockCopy.CopyBlockSmart(dbSource, trSource, dbDest, trDest,
                                                        blockHandle, insertionPoint);
                }
            }
            catch (System.Exception ex)
            {
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Appends a new reference to the destination model space and returns its id. It copies the
        /// scale factors, layer and colour, then the dynamic properties, then the attributes.
        /// </summary>
        private static ObjectId CreateBlockWithDefinition(ObjectId blockDefId, BlockReference sourceBlock,
                                                      Database dbDest, Transaction trDest,
                                                      Transaction sourceTr, Point3d insertionPoint)
        {
            BlockTable bt = trDest.GetObject(dbDest.BlockTableId, OpenMode.ForRead) as BlockTable;
            // Model space is opened for write in the destination transaction, which owns the new
            // reference once AddNewlyCreatedDBObject has run.
            BlockTableRecord btr = trDest.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            using (BlockReference newSchemeBC = new BlockReference(insertionPoint, blockDefId))
            {
                // Копируем масштабирование
                newSchemeBC.ScaleFactors = sourceBlock.ScaleFactors;

                // Копируем слой и цвет
                newSchemeBC.Layer = sourceBlock.Layer;
                newSchemeBC.Color = sourceBlock.Color;

                // Добавляем в чертеж
                btr.AppendEntity(newSchemeBC);
                // The dynamic properties and the attributes are handled only after the append,
                // once the new reference belongs to the destination database and transaction.
                trDest.AddNewlyCreatedDBObject(newSchemeBC, true);

                // КОПИРУЕМ ПАРАМЕТРЫ ДИНАМИЧЕСКОГО БЛОКА
                if (sourceBlock.IsDynamicBlock && newSchemeBC.IsDynamicBlock)
                {
                    // This runs only when both references are dynamic, for example when the
                    // definition found by name in the destination is not dynamic it is skipped.
                    CopyDynamicBlockProperties(sourceBlock, newSchemeBC);
                }

                // Копируем атрибуты
                if (sourceBlock.AttributeCollection.Count > 0)
                {
                    // Attributes go through the SmartBlockCopy helper with both transactions,
                    // since the source attributes are read in the source transaction.
                    SmartBlockCopy.CopyAttributesRelativeToBlock(sourceBlock, newSchemeBC, sourceTr, trDest);
                }

                return newSchemeBC.ObjectId;
            }
        }

        /// <summary>
        /// Matches properties by name in a nested loop and skips destination properties that are
        /// read-only. Each assignment has its own try, so an invalid value leaves that property
        /// unchanged and the loop continues. For example, a source with Distance1=500 and
        /// zone_vis=vis_on gives a destination with Distance1=500 and zone_vis=vis_off.
        /// </summary>
        private static void CopyDynamicBlockProperties(BlockReference source, BlockReference dest)
        {
            if (source.IsDynamicBlock)
            {
                // Получаем коллекцию свойств динамического блока
                var sourceProps = source.DynamicBlockReferencePropertyCollection;
                var destProps = dest.DynamicBlockReferencePropertyCollection;

                foreach (DynamicBlockReferenceProperty prop in sourceProps)
                {
                    // Проверяем, есть ли такое свойство в целевом блоке
                    foreach (DynamicBlockReferenceProperty destProp in destProps)
                    {
                        if (destProp.PropertyName == prop.PropertyName && !destProp.ReadOnly)
                        {
                            try
                            {
                                // Для параметра "zone_vis" всегда устанавливаем vis_off
                                if (prop.PropertyName == "zone_vis")
                                {
                                    destProp.Value = "vis_off";
                                }
                                else
                                {
                                    // Копируем значение для остальных параметров
                                    destProp.Value = prop.Value;
                                }
                            }
                            catch
                            {
                                // Игнорируем ошибки при установке значений
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds up the sizes of the unvisited-line sets in every dict_dwgBC entry. For example, two
        /// drawings with 3 and 5 unvisited lines give 8.
        /// </summary>
        public static int GetTotalUnvisitedCount()
        {
            int sum = 0;

            foreach (var kvp in dict_dwgBC)
            {
                sum = sum + kvp.Value.notvisitedLines_HashSet_idsAll?.Count ?? 0;
            }

            return sum;
        }
        /// <summary>
        /// Returns true only when the drawing has an unvisited set and that set holds the id.
        /// </summary>
        public static bool ContainsObjectIdInNotvisitedLinesListDwgBC(DwgBC dwgBC, ObjectId objectId)
        {
            if (dwgBC.notvisitedLines_HashSet_idsAll?.Contains(objectId) ?? false)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when the id was present and has now been removed. A second call with
        /// the same id, or a drawing with no set, returns false.
        /// </summary>
        public static bool RemoveObjectIdFromNotvisitedLinesListDwgBC(DwgBC dwgBC, ObjectId objectId)
        {
            if (dwgBC.notvisitedLines_HashSet_idsAll != null)
            {
                bool removed = dwgBC.notvisitedLines_HashSet_idsAll.Remove(objectId);
                if (removed)
                {
                    return true;
                }
            }
            return false;
        }

        //Поиск точек расположения Стояков
        public static Dictionary<DwgBC, List<Point3d>> GetRiserPointsWithOutLineName(string Position_name, string lineName_currentLine)
        {
            //  ПРЯМОЙ СЛОВАРЬ DWG → СПИСОК ТОЧЕК
            Dictionary<DwgBC, List<Point3d>> dwgToPoints = new Dictionary<DwgBC, List<Point3d>>();

            // Every drawing in dict_dwgBC gets an entry keyed by its DwgBC object, with an empty
            // list when it holds no matching riser.
            foreach (var kvp in dict_dwgBC)
            {
                // 1. Временный список для текущего DWG
                List<Point3d> currentDwgPoints = new List<Point3d>();

                // 2. Ищем точки в текущем DWG
                foreach (var kvp2 in kvp.Value.dictionary_Point_BlockData)
                {
                    BlockData data = kvp2.Value;

                    // A riser matches when its Position_name equals the argument exactly and its
                    // Line_names_out contains the current line name.
                    if (data.Type == "Riser" &&
                        data.Position_name == Position_name &&
                        data.Line_names_out.Contains(lineName_currentLine))
                    {
                       
                        HashSet<ObjectId> idsAll_isector_Collection = new HashSet<ObjectId>();
                        // FindLinesByPoint returns the ids of lines at the block point. They are
                        // copied into a new set before IntersectWith, so the finder's own set is
                        // not changed when the list is narrowed to unvisited lines.
                        idsAll_isector_Collection = kvp.Value.lineFinderAll.FindLinesByPoint(kvp2.Key);
                        HashSet<ObjectId> idsAll_Intersect = new HashSet<ObjectId>(idsAll_isector_Collection);
                        idsAll_Intersect.IntersectWith(kvp.Value.notvisitedLines_HashSet_idsAll);

                        List<ObjectId> notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                        List<ObjectId> visited_listObjectIdLinesInPoint_Out = new List<ObjectId>();

                        // IsEqualTo compares with the default geometric tolerance. Lines that
                        // start at the block go to the first list and lines that end there go to
                        // the second; lines with neither endpoint at the block are dropped.
                        foreach (ObjectId id in idsAll_Intersect)
                        {
                            Line line = new Line();
                            // Each line is read through the transaction of its own drawing, which
                            // must still be open.
                            line = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;

                            if (line.StartPoint.IsEqualTo(kvp2.Key))
                            {
                                notVisited_listObjectIdLinesInPoint_Out.Add(id);
                            }
                            else if (line.EndPoint.IsEqualTo(kvp2.Key))
                            {
                                visited_listObjectIdLinesInPoint_Out.Add(id);
                            }
                        }
                        // 2. Преобразуем ObjectId в LineData
                        List<LineData> notVisited_listLineData_LinesInPoint_Out = new List<LineData>();
                        // Keeps the LineData records whose id is among the lines that start at the
                        // riser point.
                        notVisited_listLineData_LinesInPoint_Out = kvp.Value.lineDatalist
                            .Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id))
                            .ToList();
                        // 3. Добавляем в список для текущего DWG
                        currentDwgPoints.Add(kvp2.Key);
                    }
                }
                dwgToPoints[kvp.Value] = currentDwgPoints;
            }
            return dwgToPoints;
        }

        // блоков "Разрыв"
        public static Dictionary<DwgBC, List<Point3d>> GetBreakPointsWithOutLineName(string Position_name, string lineName_currentLine, Point3d ptCur)
        {
            Dictionary<DwgBC, List<Point3d>> dwgToPoints = new Dictionary<DwgBC, List<Point3d>>();

            foreach (var kvp in dict_dwgBC)
            {

                // 1. Временный список для текущего DWG
                List<Point3d> currentDwgPoints = new List<Point3d>();

                // 2. Ищем точки в текущем DWG
                foreach (var kvp2 in kvp.Value.dictionary_Point_BlockData)
                {
                    BlockData data = kvp2.Value;

                    // Unlike the riser search, the point ptCur is skipped, and Equals compares
                    // coordinates exactly, so a break point that differs from ptCur by rounding is
                    // not excluded. The line name is checked against LineName rather than
                    // Line_names_out.
                    if (!kvp2.Key.Equals(ptCur) &&
                        data.Type == "Break" &&
                        data.Position_name == Position_name &&
                        data.LineName.Contains(lineName_currentLine))
                    {
                        HashSet<ObjectId> idsAll_isector_Collection = new HashSet<ObjectId>();
                        // The same copy-then-intersect step as in the riser search, so the set
                        // returned by lineFinderAll stays unchanged.
                        idsAll_isector_Collection = kvp.Value.lineFinderAll.FindLinesByPoint(kvp2.Key);
                        HashSet<ObjectId> idsAll_Intersect = new HashSet<ObjectId>(idsAll_isector_Collection);
                        idsAll_Intersect.IntersectWith(kvp.Value.notvisitedLines_HashSet_idsAll);

                        List<ObjectId> notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                        List<ObjectId> visited_listObjectIdLinesInPoint_Out = new List<ObjectId>();

                        foreach (ObjectId id in idsAll_Intersect)
                        {
                            Line line = new Line();
                            line = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;

                            // Lines are split by which endpoint lies at the break point, using the
                            // default tolerance of IsEqualTo.
                            if (line.StartPoint.IsEqualTo(kvp2.Key))
                            {
                                notVisited_listObjectIdLinesInPoint_Out.Add(id);
                            }
                            else if (line.EndPoint.IsEqualTo(kvp2.Key))
                            {
                                visited_listObjectIdLinesInPoint_Out.Add(id);
                            }
                        }
                        // 2. Преобразуем ObjectId в LineData
                        List<LineData> notVisited_listLineData_LinesInPoint_Out = new List<LineData>();
                        notVisited_listLineData_LinesInPoint_Out = kvp.Value.lineDatalist
                            .Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id))
                            .ToList();

                        // 3. Добавляем в список для текущего DWG
                        currentDwgPoints.Add(kvp2.Key);
                    }
                }
                // As with risers, each drawing gets a list, which may be empty.
                dwgToPoints[kvp.Value] = currentDwgPoints;
            }
            return dwgToPoints;
        }

        // Метод для создания лэйаута
        public static void CreateLayout(Database db, Transaction tr, Point3d modelPoint1, Point3d modelPoint2, string layoutName, string plotStyle)
        {
            // The editor of the active document is used only to report a failed plot setup.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            LayoutManager lm = LayoutManager.Current;
            ObjectId layoutId;
            Layout layout;

            //  ЕСЛИ ЛАЙАУТ УЖЕ СУЩЕСТВУЕТ — УДАЛЯЕМ ЕГО
            if (lm.LayoutExists(layoutName))
            {
                // If DeleteLayout throws, the error is swallowed and the fallback below removes
                // the layout by hand.
                try
                {
                    lm.DeleteLayout(layoutName);
                }
                catch
                {
                    // Если не удаляется штатно — пробуем через LayoutDictionary
                }

                // After a 50 ms pause the name is checked again. If the layout is still there, its
                // object is erased and its dictionary entry removed, so that CreateLayout can
                // reuse the name.
                Thread.Sleep(50);
                if (lm.LayoutExists(layoutName))
                {
                    // Если всё ещё есть — удаляем как DBObject
                    DBDictionary layoutDict = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForWrite) as DBDictionary;
                    if (layoutDict.Contains(layoutName))
                    {
                        ObjectId layoutId2 = layoutDict.GetAt(layoutName);
                        DBObject layout2 = tr.GetObject(layoutId2, OpenMode.ForWrite);

                        if (layout2 != null && !layout2.IsErased)
                        {
                            layout2.Erase(true);
                        }

                        // Removing the key matters even after Erase, because the lookup by name
                        // goes through this dictionary.
                        layoutDict.Remove(layoutName);
                    }
                }
            }

            // создаём новый лэйаут
            layoutId = lm.CreateLayout(layoutName);
            // The new layout is made current before its viewports are removed, and
            // DeleteDefaultViewport then erases every viewport it holds.
            lm.CurrentLayout = layoutName;
            layout = tr.GetObject(layoutId, OpenMode.ForWrite) as Layout;

            // ПРИНУДИТЕЛЬНОЕ УДАЛЕНИЕ ДЕФОЛТНОВО ВИДОВОГО ЭКРАНА
            DeleteDefaultViewport(layout, tr);

            // The settings are copied from the layout into a PlotSettings object, changed through
            // the validator and then copied back, so an error partway through does not leave the
            // layout half changed.
            using (PlotSettings ps = new PlotSettings(layout.ModelType))
            {
                ps.CopyFrom(layout);
                PlotSettingsValidator psv = PlotSettingsValidator.Current;

                string printerName = "DWG To PDF.pc3";

                try
                {
                    // The third argument of SetPlotConfigurationName is the media name, so the
                    // plotStyle string must be a paper size that the DWG To PDF device knows.
                    psv.SetPlotConfigurationName(ps, printerName, plotStyle);
                    psv.SetPlotRotation(ps, PlotRotation.Degrees090);
                    psv.SetPlotPaperUnits(ps, PlotPaperUnit.Millimeters);
                    // CustomScale(1, scale) means 1 paper unit to scale drawing units; with
                    // millimetres and scale 50, 1 mm shows 50 units.
                    psv.SetCustomPrintScale(ps, new CustomScale(1, scale));

                    layout.CopyFrom(ps);
                }
                catch
                {
                    // When any validator call fails, a message is written and the method returns.
                    // The layout then exists, but without a viewport and with its plot settings
                    // unchanged.
                    ed.WriteMessage("\nВ принтере наименование стиля печати" + plotStyle + "Не существует!");
                    return;
                }
            }
            CreateViewport(db, tr, layout, modelPoint1, modelPoint2);
        }

        // Метод для создания видового экрана
        private static void CreateViewport(Database db, Transaction tr, Layout layout, Point3d modelPoint1, Point3d modelPoint2)
        {
            // The viewport is added to the layout's own block record, and the transaction takes it
            // over.
            BlockTableRecord lay = (BlockTableRecord)tr.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
            Viewport vp = new Viewport();
            lay.AppendEntity(vp);
            tr.AddNewlyCreatedDBObject(vp, true);

            // Sorting the corners with min and max lets the two model points be given in any
            // order.
            double minX = Math.Min(modelPoint1.X, modelPoint2.X);
            double minY = Math.Min(modelPoint1.Y, modelPoint2.Y);
            double maxX = Math.Max(modelPoint1.X, modelPoint2.X);
            double maxY = Math.Max(modelPoint1.Y, modelPoint2.Y);

            double width = maxX - minX;
            double height = maxY - minY;
            double centerX = (minX + maxX) / 2.0;
            double centerY = (minY + maxY) / 2.0;

            double p = LayoutX;
            double v = LayoutY;
            double pR = p / 2.0;
            double vR = v / 2.0;
            // Paper placement uses only LayoutX and LayoutY. For example, 420 by 297 puts the
            // centre at (210, 148.5) and fills the sheet.
            vp.CenterPoint = new Point3d(pR, vR, 0);

            vp.Width = p;
            vp.Height = v;
            vp.Layer = "0";
            // For example, model corners (0,0) and (4200,2970) give a view centre of (2100,1485)
            // and a ViewHeight of 2970. The window width does not set the view; the visible width
            // follows from the viewport's aspect ratio.
            vp.ViewCenter = new Point2d(centerX, centerY);
            vp.ViewHeight = height;

            // For example, a model height of 2970 on a viewport 297 high gives a CustomScale of
            // 0.1.
            double viewScale = vp.Height / vp.ViewHeight;
            vp.CustomScale = viewScale;

            vp.GridOn = false;
            // A target at the origin and a direction along +Z give a plain top view of the model.
            vp.ViewTarget = Point3d.Origin;
            vp.ViewDirection = new Vector3d(0, 0, 1);

            try
            {
                // If the viewport cannot be switched on, the exception is shown in a message box
                // and the method goes on to lock it anyway.
                vp.On = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // Locking keeps the view centre and scale from changing when the user zooms inside the
            // viewport.
            vp.Locked = true;
        }
        // Метод для полного удаления дефолтного видового экрана
        private static void DeleteDefaultViewport(Layout layout, Transaction tr)
        {
            // The ids are collected in a first pass and erased in a second, so the block record is
            // not changed while it is being enumerated. Every viewport is removed, including the
            // paper-space viewport of the layout itself.
            try
            {
                BlockTableRecord lay = (BlockTableRecord)tr.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);

                // Собираем ВСЕ видовые экраны (включая дефолтный)
                List<ObjectId> viewportsToDelete = new List<ObjectId>();

                foreach (ObjectId id in lay)
                {
                    try
                    {
                        // Objects that cannot be opened are skipped, so one bad entity does not
                        // stop the search.
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        if (obj is Viewport)
                        {
                            viewportsToDelete.Add(id);
                        }
                    }
                    catch
                    {
                        // Пропускаем неподдерживаемые объекты
                    }
                }

                // Удаляем ВСЕ видовые экраны
                foreach (ObjectId vpId in viewportsToDelete)
                {
                    try
                    {
                        // Each erase has its own try, so one failure does not stop the others, and
                        // the outer catch lets layout creation go on in any case.
                        DBObject obj = tr.GetObject(vpId, OpenMode.ForWrite);
                        if (!obj.IsErased)
                        {
                            obj.Erase();
                        }
                    }
                    catch
                    {
                        // Игнорируем ошибки при удалении
                    }
                }
            }
            catch
            {
                // Если ничего не работает, просто продолжаем
            }
        }



        // Основной метод, который проходит по всем текущим\внешним\внутренним чертежам
        public static Dictionary<string, DwgBC> GoThroughAllDrawings()
        {
            // The result is keyed by the file name from XmlUtils.GetDwgList. A name whose drawing
            // is not open and whose file is missing under the project's Dwg folder gets no entry.
            Dictionary<string, DwgBC> dictionary_all_Dwg_Data = new Dictionary<string, DwgBC>();
            List<string> dwgNames = XmlUtils.GetDwgList();
            foreach (string dwgName in dwgNames)
            {
                // The file is looked for among the open documents by its full path under the
                // project folder; null means it is not open.
                Document doc = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + dwgName);

                //  ЗАКРЫТЫЙ ВНЕШНИЙ XREF
                if (doc == null)
                {
                    if (System.IO.File.Exists(Globals.project_path + "\\Dwg\\" + dwgName))
                    {
                        // The database is built with no default contents and no document, then
                        // filled from the file. FileShare.ReadWrite allows the file to be read
                        // while another process has it open.
                        Database dbExternal = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                        dbExternal.ReadDwgFile(Globals.project_path + "\\Dwg\\" + dwgName, FileShare.ReadWrite, true, "");

                        DwgBC dwgDataexternal = new DwgBC();
                        dwgDataexternal.docType = DocumentType.ClosedExternal;
                        // doc is null in this branch, so this entry has a database and transaction
                        // but no document.
                        dwgDataexternal.doc = doc;
                        dwgDataexternal.db = dbExternal;

                        // The transaction is kept in the DwgBC and is not committed here, so
                        // objects read through it stay usable by later steps.
                        Transaction tr = dbExternal.TransactionManager.StartTransaction();
                        dwgDataexternal.tr = tr;

                        dwgDataexternal = FindObjectsTelroVexMultiDwg(dbExternal, tr, dwgDataexternal);
                        dictionary_all_Dwg_Data[dwgName] = dwgDataexternal;
                    }
                }


                // ОТКРЫТЫЙ АКТИВНЫЙ ЧЕРТЕЖ

                else if (doc != null && doc.IsActive)
                {
                    DwgBC dwgDataActive = new DwgBC();
                    dwgDataActive.docType = DocumentType.ActiveOpen;
                    dwgDataActive.doc = doc;
                    Database dbActive = doc.Database;
                    dwgDataActive.db = dbActive;
                    // If a transaction is already running on the active drawing it is reused;
                    // otherwise a new one is started and stored.
                    Transaction trActive = dbActive.TransactionManager.TopTransaction == null
                    ? dbActive.TransactionManager.StartTransaction()
                    : dbActive.TransactionManager.TopTransaction;

                    dwgDataActive.tr = trActive;
                    // FindObjectsTelroVexMultiDwg returns the filled DwgBC, which replaces the
                    // local one before it is stored.
                    dwgDataActive = FindObjectsTelroVexMultiDwg(dbActive, trActive, dwgDataActive);
                    dictionary_all_Dwg_Data[dwgName] = dwgDataActive;
                    // Only the active drawing updates CURDB and CURTR; if no listed drawing is
                    // active, they keep their earlier values.
                    CURDB = dbActive;
                    CURTR = trActive;
                }
                else if (doc != null && !doc.IsActive)
                {
                    // This branch handles a drawing that is open but not active; a document is
                    // either active or not, so the three branches cover every listed name.
                    DwgBC dwgDataActive = new DwgBC();
                    dwgDataActive.docType = DocumentType.InactiveOpen;
                    dwgDataActive.doc = doc;
                    Database dbActive = doc.Database;
                    dwgDataActive.db = dbActive;

                    // A drawing that is open but not active has to stay locked while it is read
                    // and changed. Its lock and transaction are stored in the DwgBC and left open,
                    // because later steps write through dwgDataActive.tr; BuildNewStructShema commits the
                    // transaction and then releases the lock.
                    dwgDataActive.docLock = doc.LockDocument();
                    Transaction tr = dbActive.TransactionManager.StartTransaction();
                    dwgDataActive.tr = tr;
                    dwgDataActive = FindObjectsTelroVexMultiDwg(dbActive, tr, dwgDataActive);
                    dictionary_all_Dwg_Data[dwgName] = dwgDataActive;
                }
            }
            // Each value holds an open transaction, so the map is ready for the riser and break
            // searches and the block copying that read it.
            return dictionary_all_Dwg_Data;
        }
    }
}
