/*
 * Turns the lines and device blocks of every project drawing into a paged structural schema drawn
 * in the active drawing. All drawings are opened and prepared in fixed passes. Then each house and
 * floor section is scanned: roots are chosen and ordered, and an explicit stack walks the lines
 * from each root into BlockData trees, adding proxy nodes for risers, breaks and units and
 * generating junction boxes. Each section's trees are sorted, placed against page borders and
 * printed. Afterwards line directions are restored, cabinets outlined, sheet records built and the
 * other drawings saved. Most layout and traversal state lives in shared static fields, so the
 * order of the setup steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Microsoft.VisualBasic;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using static TelroVex.BaseUtils;
using static TelroVex.RepStructShemaNew;
using System.Runtime.CompilerServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Returns the id lists gathered while drawing, together with one SheetData per processed
        /// page. The dialog arguments are first copied into shared static fields, because the
        /// helpers called later read them from there and not from parameters. MaxX and MaxY give
        /// the sheet size in paper units, and paramScale multiplies every distance used below. The
        /// active drawing's transaction CURTR must already be open. This method writes into it but
        /// commits only the transactions of the other drawings.
        /// </summary>
        public static (
        List<ObjectId> objectIdsBlocks,
        List<ObjectId> objectIdsPlylines,
        List<ObjectId> objectIdsPoints,
        List<SheetData> listSheetData) BuildNewStructShema(Point3d pointuser, string format, bool isFull_fromDlg, bool showBreaks_fromDlg, bool showShkaf_fromDlg, bool showList_fromDlg, double MaxX, double MaxY, double paramScale, ObjectId textStyleID, List<ClassValueList> valueList)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "Текстовые файлы (*.txt)|*.txt|Все файлы(*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.Title = "Создать текстовый файл";
            dialog.DefaultExt = "txt";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            dialog.InitialDirectory = @"C:\_PROJECTS\___TELROVEX";  // Стартовая папка
            dialog.FileName = $"test_{DateTime.Now:yyyyMMdd_HHmmss}.txt"; // Имя файла по умолчанию с датой/временем
            List<ObjectId> objectIdsPoints = new List<ObjectId>(); // массив с ObjectId сгенерированных точек
            // listNames is read once, as the argument to CloseUnActiveDocuments below. The
            // drawings actually processed are whatever GoThroughAllDrawings returns into
            // dict_dwgBC.
            List<string> listNames = XmlUtils.GetDwgList();//получить из AIN список имен всех исходных файлов
            // explorePoints and ValueList are shared fields, not locals. Resetting the queue here
            // keeps entries from a previous run out of this one.
            explorePoints = new Queue<PointWithDwgBC>(); // Очередь точек для основного модуля
            ValueList = valueList;

            // scale is stored first because the page limits on the next lines, and nearly every
            // spacing value set later, multiply by it.
            scale = paramScale;
            // Sheet size is given in paper units and scaled to drawing units. The 90-unit margin
            // leaves the right strip free. For example, 420 x 297 at scale 1 gives a limit of 330.
            LayoutX = MaxX * scale;
            LayoutY = MaxY * scale;
            limitX = LayoutX - 90 * scale;
            // The four display flags are copied into shared fields. showShkaf and showList are
            // read again near the end of this method, while showBreaks and isFull are not read
            // again here.
            showBreaks = showBreaks_fromDlg;
            isFull = isFull_fromDlg;
            showShkaf = showShkaf_fromDlg;
            showList = showList_fromDlg;

            // listSheetData is returned empty unless showList is set, because it is filled only in
            // the sheet list block near the end.
            List<SheetData> listSheetData = new List<SheetData>();


            ///////////////////////сбор данных по всем dwg файлам////
            CloseUnActiveDocuments(listNames);
            // For each drawing, dict_dwgBC holds its database, transaction, document and collected
            // data: sections, line records, blocks by point and by Handle10, and cabinet frames.
            // Every later loop runs over it, so its enumeration order is the order in which
            // drawings are prepared, traced and stacked on the sheets. Its key becomes the saved
            // file name at the end.
            dict_dwgBC = GoThroughAllDrawings();
            ////////////////////////////////

            TextStyleID = textStyleID; // для функции mytext
            // The style name is resolved in the active drawing from the id set just above. The
            // field must be set before any mytext call, including the debug labels drawn during
            // the walk in other drawings.
            styleTextName = GetTextStyleNameByObjectId(CURDB, CURTR, TextStyleID);


            // Layers are unlocked in every drawing before anything is opened for write. The
            // section scan and the box insertion below open and add entities in these drawings.
            foreach (var item in dict_dwgBC) { UnlockLayers(item.Value.db, item.Value.tr); }
            // Line directions are flipped once here and flipped back once after all drawings are
            // processed, so the traversal sees the reversed orientation. Both calls must stay
            // paired.
            foreach (var item in dict_dwgBC) { ReverseAllLines(item.Value.db, item.Value.tr); }
            // Each preparation step runs over all drawings before the next step starts. CheckLines
            // and AddBreakPosition therefore see every drawing already unlocked, reversed and
            // given its new layer.
            foreach (var item in dict_dwgBC) { CreateNewLayer(item.Value.db, item.Value.tr); }
            num = 1;
            // The counter is reset before CheckLines because it is also used for the debug step
            // labels. It is reset again per section so those labels restart at 1.
            foreach (var item in dict_dwgBC) { CheckLines(item); }
            // Break positions must be assigned before the section loop. That loop takes breaks
            // whose BreakPosition is "end" as roots, and pairs each break with the opposite
            // position by name, house and floor.
            foreach (var item in dict_dwgBC) { AddBreakPosition(item.Value); }




            // Dynamic input and selection cycling are turned off during generation and restored
            // just before returning. The caller's settings are lost if an exception escapes in
            // between.
            short curdyn = Convert.ToInt16(Application.GetSystemVariable("DYNMODE"));
            short curSelectCycling = Convert.ToInt16(Application.GetSystemVariable("SELECTIONCYCLING"));
            // Both variables are set to 0 through the application object. The values read just
            // above are what the end of the method writes back.
            Application.SetSystemVariable("DYNMODE", 0);
            Application.SetSystemVariable("SELECTIONCYCLING", 0);
            pointUser = new Point3d();
            // The user point is taken as the lower-left corner. It is shifted up by one page
            // height so layout proceeds downward from the top edge.
            pointUser = new Point3d(pointuser.X, pointuser.Y + LayoutY, pointuser.Z);
            // The block and polyline id lists are shared fields. They are reset here and returned
            // as they stand at the end; nothing in this method adds to them directly.
            objectIdsBlocks = new List<ObjectId>();
            objectIdsPlylines = new List<ObjectId>();
            // The schema origin sits 50 units right of and 5 units below the page's top-left
            // corner, which leaves the left strip for the rotated house and floor labels. For
            // example, a user point (0,0) with LayoutY 297 at scale 1 gives pointUser (0,297) and
            // origin (50,292).
            Point3d originPoint_test = new Point3d(pointUser.X + 50 * scale, pointUser.Y - 5 * scale, pointUser.Z);
            originPoint = new Point3d(originPoint_test.X, originPoint_test.Y, originPoint_test.Z);
            // originPointMaxX records the furthest-right origin reached, so the page change at the
            // top of a section does not move the origin back left. maxPositionY tracks the lowest
            // Y drawn so far, because the layout grows downward with decreasing Y.
            originPointMaxX = originPoint.X;
            maxPositionY = originPoint.Y;
            // maxPage starts at 0 here. In the right-hand direction it is compared with the
            // current page index when later sections are placed.
            maxPage = 0;


            // insertionPoint starts at the origin. Each drawing's first step lowers it by 15 units
            // before its first section is placed.
            insertionPoint = new Point3d(originPoint_test.X, originPoint_test.Y, originPoint_test.Z);
            // shema_Handle10_Point starts empty here. The cabinet outlining at the end reads it
            // and splits its points by whether their Handle10 keys belong to blocks inside each
            // cabinet.
            shema_Handle10_Point = new Dictionary<string, Point3d>();

            intervals = new List<Interval>();

            // margin is passed only to CreateIntervals. The page start is pointUser.X when pages
            // run right and pointUser.Y when they run down.
            int margin = 50;
            pageNumber = 1;
            // Pages are stacked along X when the report runs to the right, otherwise along Y. The
            // step is the page size plus the page offset.
            if (Globals.ReportDirectionRight)
            {
                // For example, LayoutX 420 and PageOffset 20 at scale 1 give a page step of 440,
                // counted from pointUser.X.
                intervals = CreateIntervals(margin, LayoutX + Globals.PageOffset * scale, pointUser.X);
            }
            else
            {
                intervals = CreateIntervals(margin, LayoutY + Globals.PageOffset * scale, pointUser.Y);
            }

            // idsPolylines gathers polyline ids that are sent to the bottom of the draw order at
            // the end. It is reset so ids from a previous run are not reused.
            idsPolylines = new ObjectIdCollection(); //Дл вставки в Autocad

            foreach (var kvp in dict_dwgBC)
            {

                // Открываем таблицу блоков и пространство модели
                BlockTable bt = (BlockTable)kvp.Value.tr.GetObject(kvp.Value.db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr;
                // Each drawing's model space is opened in that drawing's own transaction. The
                // section scan below enumerates every entity it holds, once for each section.
                btr = (BlockTableRecord)kvp.Value.tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);


                // Each drawing starts 15 units below the current insertion point, at the first
                // origin's X. This balances the +15 applied after the previous drawing's last
                // section, so drawings are separated by one normal section gap.
                insertionPoint = new Point3d(originPoint_test.X, insertionPoint.Y - 15 * scale, originPoint_test.Z);
                distanceBetweenBlocks_x = 30 * scale;
                distanceBetweenBlocks_y = 20 * scale;
                hBl = 6 * scale;                              //Высота блоков
                distLineX = 2 * scale;                             //Расстояние вертикали от блока
                distLineY = 1 * scale;                            //Расстояние вертикали до блока
                // The del_ offsets restart at zero for every drawing except
                // del_ClosedToParentHandleNull, which is 2.5 units. This keeps a shift from one
                // drawing from carrying into the next.
                del_ClosedToRiser = 0;
                del_ClosedToParentHandleNull = 2.5 * scale;
                del_ClosedToRightPart = 0;
                del_EndOfPage = 0;

                // maxHeightNote restarts at zero for each drawing, so a tall note measured in one
                // drawing does not widen the spacing in the next.
                maxHeightNote = 0;
                distanceHorizontalLines = 10 * scale;          //Расстояние горизонтальных линий
                bChildren = 7 * scale;                          //Расстояние горизонтальной линии до блока по горизонтали

                #region Блок 2. Новый метод поиска по избранным линиям(интересуют полилинии)
                // Sections are processed by house and then floor. Each one's tree is drawn below
                // the previous, so this order is the order on the sheets.
                kvp.Value.sectionList = kvp.Value.sectionList.OrderBy(s => s.HouseName).ThenBy(s => s.FloorNumber).ToList();

                // The loop variable holds one section, not a list: an outline polyline id with its
                // house name and floor number. All traversal inside the loop is limited to lines
                // and blocks within that outline.
                foreach (var sectionList in kvp.Value.sectionList)
                {
                    // The unvisited set is rebuilt for each section. A line consumed in one
                    // section is available again to any other section whose outline also holds its
                    // start point.
                    HashSet<ObjectId> notvisitedLines_HashSet_ids = new HashSet<ObjectId>();

                    #region копирую сюда listObjectId_Lines, listLineData и AllLinePoint
                    // The LineFinder is filled only with this section's lines. FindLinesByPoint
                    // and pointToLineMap below therefore never return a line that starts outside
                    // the outline.
                    LineFinder lineFinder = new LineFinder();
                    // num, listTrees and ha restart for each section. listTrees receives the
                    // section's root blocks, and ha holds the Handle10 of every block already
                    // placed in one of its trees.
                    num = 1;
                    listTrees = new List<BlockData>();
                    HashSet<string> ha = new HashSet<string>();
                    // The three visited lists hold points, not handles, and restart for each
                    // section. A point in any of them is not taken as a root again. Contains on a
                    // List scans the whole list, so the cost grows with the number of points
                    // visited.
                    visitedPointRiser = new List<Point3d>();
                    visitedPointBreak = new List<Point3d>();
                    visitedPointBlockData = new List<Point3d>();

                    Polyline polyline1 = new Polyline();
                    // The outline is opened ForRead once and reused for every point-in-outline
                    // test in this section.
                    polyline1 = (Polyline)kvp.Value.tr.GetObject(sectionList.ID, OpenMode.ForRead);
                    // Only lines starting inside the section polygon belong to the section. A line
                    // crossing into another section is traced from the side where it starts.
                    foreach (ObjectId id in btr)
                    {
                        // Every model-space entity is opened ForWrite in this drawing's
                        // transaction, once per section. A drawing with many sections therefore
                        // scans its model space many times.
                        Entity entity = (Entity)kvp.Value.tr.GetObject(id, OpenMode.ForWrite);

                        if (entity is Line line) // Если это линия
                        {
                            if (IsPoitInsidePolyline(polyline1, line.StartPoint))
                            {
                                notvisitedLines_HashSet_ids.Add(id);
                                lineFinder.AddLine(line);
                            }
                        }
                    }
                    #endregion

                    // A section with no line starting inside its outline is skipped entirely. It
                    // gets no progress form, no labels and no page handling, and insertionPoint
                    // stays where it was.
                    if (notvisitedLines_HashSet_ids.Count != 0)
                    {

                        // total is the section's candidate line count and sets the progress range.
                        // The form is then updated with the number of lines still remaining.
                        int total = notvisitedLines_HashSet_ids.Count; // HashSet с ObjectId строк
                        int current = 0;
                        ProgressForm progressForm = new ProgressForm(total, current, "Подготовка схемы...   Здание/секция: " + sectionList.HouseName + "   Этаж: " + sectionList.FloorNumber);
                        // Show opens the form modeless, so generation goes on while it is visible.
                        progressForm.Show();

                        // These lists split the roots into groups whose final order is fixed
                        // below. mainBlockData_ClosedToNull_False first holds the roots inside the
                        // outline, then its sorted copy replaces pointKVP_points_sorted.
                        List<Point3d> mainBlockData_ClosedToNull_False = new List<Point3d>();
                        List<Point3d> pointKVP_points_sorted = new List<Point3d>(); // Упорядочиваем по имени, чтобы стартовали с ВРУ1
                        List<Point3d> mainBlockData_ClosedToNull_True = new List<Point3d>();
                        List<Point3d> mainBlockData_Others = new List<Point3d>();
                        List<Point3d> allMainPoints = new List<Point3d>();

                        // Root devices are blocks without a parent that have at least one true
                        // master line, sorted by position name inside the section polygon.
                        pointKVP_points_sorted = kvp.Value.dictionary_Point_BlockData
                        .Where(bd => bd.Value.Type == "BlockData" && bd.Value.ParentHandle == "" && bd.Value.MasterLinesTrue.Count > 0)
                        .Select(bd => bd.Key).ToList();

                        if (pointKVP_points_sorted.Count > 0)
                        {
                            //Фильтруем по полилинии дома и этажа
                            foreach (var point in pointKVP_points_sorted)
                            {
                                if (IsPoitInsidePolyline(polyline1, point))
                                {
                                    mainBlockData_ClosedToNull_False.Add(point);
                                }
                            }
                            // Сортируем по точкам
                            pointKVP_points_sorted = mainBlockData_ClosedToNull_False.OrderBy(point => kvp.Value.dictionary_Point_BlockData[point].Position_name).ToList();
                        }


                        // Сначала обрабатываем точки с основными акронимами
                        foreach (var mainBlockDataAcronym in mainBlockDataAcronyms)
                        {
                            foreach (var point in pointKVP_points_sorted)
                            {
                                BlockData blockData = new BlockData();
                                if (kvp.Value.dictionary_Point_BlockData.TryGetValue(point, out blockData))
                                {
                                    if (blockData.Acronym == mainBlockDataAcronym)
                                    {
                                        mainBlockData_ClosedToNull_True.Add(point);
                                    }
                                }
                            }
                        }


                        // Теперь остальные точки, которые не встречались в mainBlockDataAcronyms
                        foreach (var point in pointKVP_points_sorted)
                        {
                            BlockData blockData = new BlockData();
                            if (kvp.Value.dictionary_Point_BlockData.TryGetValue(point, out blockData))
                            {
                                if (!mainBlockDataAcronyms.Contains(blockData.Acronym))
                                {
                                    mainBlockData_Others.Add(point);
                                }
                            }
                        }


                        #region Блок с "Break"
                        List<Point3d> points_breakToPoint = new List<Point3d>();
                        List<Point3d> breakBlockData_sorted = new List<Point3d>();
                        List<Point3d> breakBlockData = new List<Point3d>();
                        // Only breaks marked "end" become roots. The "start" side is reached
                        // during the walk and continued at its partner end.
                        breakBlockData = kvp.Value.dictionary_Point_BlockData
                        .Where(bd => bd.Value.Type == "Break" && bd.Value.BreakPosition == "end")
                        .Select(bd => bd.Key).ToList();

                        if (breakBlockData.Count > 0)
                        {
                            //Фильтруем по полилинии дома и этажа
                            foreach (var point in breakBlockData)
                            {
                                if (IsPoitInsidePolyline(polyline1, point))
                                {
                                    points_breakToPoint.Add(point);
                                }
                            }
                            // Сортируем по точкам
                            breakBlockData_sorted = points_breakToPoint.OrderBy(point => kvp.Value.dictionary_Point_BlockData[point].Position_name).ToList();
                        }
                        #endregion


                        #region Блок с "Riser"

                        List<Point3d> pointKVP_points_riser = new List<Point3d>();
                        List<Point3d> pointKVP_points_riser_sorted = new List<Point3d>();
                        // pointKVP_points_riser2 holds every riser of the drawing that has output
                        // names. The outline and line-touch tests below narrow it down to
                        // pointKVP_points_riser.
                        List<Point3d> pointKVP_points_riser2 = new List<Point3d>();

                        // The two OR branches together select every riser with output names,
                        // whatever its inputs. The fallback query below selects the same set.
                        pointKVP_points_riser2 = kvp.Value.dictionary_Point_BlockData
                            .Where(bd => bd.Value.Type == "Riser" && !string.IsNullOrEmpty(bd.Value.Line_names_out) && string.IsNullOrEmpty(bd.Value.Line_names_in) || bd.Value.Type == "Riser" && !string.IsNullOrEmpty(bd.Value.Line_names_out) && !string.IsNullOrEmpty(bd.Value.Line_names_in))
                            .Select(bd => bd.Key).ToList();
                        if (pointKVP_points_riser2.Count == 0)
                        {
                            pointKVP_points_riser2 = kvp.Value.dictionary_Point_BlockData
                            .Where(bd => bd.Value.Type == "Riser" && !string.IsNullOrEmpty(bd.Value.Line_names_out))
                            .Select(bd => bd.Key).ToList();
                        }


                        if (pointKVP_points_riser2.Count > 0)
                        {

                            // A riser inside the outline becomes a root only if at least one
                            // section line touches its point.
                            foreach (var point in pointKVP_points_riser2)
                            {
                                if (IsPoitInsidePolyline(polyline1, point))
                                {
                                    HashSet<ObjectId> listIdLinesInMainPoint = new HashSet<ObjectId>();
                                    listIdLinesInMainPoint = lineFinder.FindLinesByPoint(point);
                                    if (listIdLinesInMainPoint.Count > 0)
                                    {
                                        pointKVP_points_riser.Add(point);
                                    }
                                }
                            }


                            // Risers are ordered by position name, like the other root groups.
                            pointKVP_points_riser_sorted = pointKVP_points_riser
                            .OrderBy(point => kvp.Value.dictionary_Point_BlockData[point].Position_name).ToList();
                        }
                        #endregion


                        #region Поиск замкнутых пунктов на коллекторе внутри полилинии
                        List<Point3d> mainPoint_Closed = new List<Point3d>();
                        List<Point3d> mainPoint_Closed_sorted = new List<Point3d>();
                        List<Point3d> mainPoint_Closed_selected = new List<Point3d>();
                        List<Point3d> mainPoint_Closed2 = new List<Point3d>();

                        // These are parentless blocks with only false master lines, that is,
                        // devices closed on a collector.
                        mainPoint_Closed2 = kvp.Value.dictionary_Point_BlockData
                            .Where(bd => bd.Value.Type == "BlockData" && bd.Value.ParentHandle == "" && bd.Value.MasterLinesTrue.Count == 0 && bd.Value.MasterLinesFalse.Count != 0)
                            .Select(bd => bd.Key).ToList();

                        // Closed collector candidates are gathered from the whole drawing and only
                        // then narrowed to the outline.
                        if (mainPoint_Closed2.Count > 0)
                        {
                            foreach (var point in mainPoint_Closed2)
                            {
                                if (IsPoitInsidePolyline(polyline1, point))
                                {
                                    mainPoint_Closed.Add(point);
                                }
                            }
                            mainPoint_Closed_sorted = mainPoint_Closed
                                .OrderBy(point => kvp.Value.dictionary_Point_BlockData[point].Position_name).ToList();
                        }

                        // Отбираем пункты, из которых линия выходит только один раз
                        foreach (Point3d point in mainPoint_Closed)
                        {
                            BlockData blockDataClosed = new BlockData();
                            if (kvp.Value.dictionary_Point_BlockData.TryGetValue(point, out blockDataClosed))
                            {
                                // Each false master line of the point is tried in turn. The first
                                // one that qualifies adds the point once, and the break ends the
                                // search.
                                foreach (LineData ld in blockDataClosed.MasterLinesFalse)
                                {
                                    HashSet<ObjectId> listIdLinesInPoint_Closed = new HashSet<ObjectId>();
                                    // The lines touching the point do not depend on ld, so every
                                    // iteration looks at the same set.
                                    listIdLinesInPoint_Closed = lineFinder.FindLinesByPoint(point);

                                    HashSet<ObjectId> notVisited_listIdLinesInPoint_Closed = new HashSet<ObjectId>(listIdLinesInPoint_Closed);
                                    // No walk has run yet in this section, so the intersection
                                    // still holds every section line touching the point.
                                    notVisited_listIdLinesInPoint_Closed.IntersectWith(notvisitedLines_HashSet_ids);

                                    List<ObjectId> notVisited_listObjectIdLinesInMainPoint_Out = new List<ObjectId>();
                                    List<ObjectId> notVisited_listObjectIdLinesInMainPoint_In = new List<ObjectId>();

                                    foreach (ObjectId id in notVisited_listIdLinesInPoint_Closed)
                                    {
                                        Line line43 = new Line();
                                        line43 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                        // A line whose start equals the point counts as leaving
                                        // it, and one whose end equals it counts as entering.
                                        // IsEqualTo compares within the global tolerance.
                                        if (line43.StartPoint.IsEqualTo(point))
                                        {
                                            notVisited_listObjectIdLinesInMainPoint_Out.Add(id);
                                        }
                                        else if (line43.EndPoint.IsEqualTo(point))
                                        {
                                            notVisited_listObjectIdLinesInMainPoint_In.Add(id);
                                        }
                                    }

                                    List<LineData> listLineData_mainPoints_Out = new List<LineData>();
                                    // The LineData records are picked from the drawing's
                                    // lineDatalist by id. They follow that list's order, not the
                                    // order of the id lists.
                                    listLineData_mainPoints_Out = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInMainPoint_Out.Contains(obj.id)).ToList();
                                    List<LineData> listLineData_mainPoints_In = new List<LineData>();
                                    listLineData_mainPoints_In = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInMainPoint_In.Contains(obj.id)).ToList();

                                    List<LineData> listLineData_mainPoints_InAndOut = new List<LineData>();
                                    // The combined list holds leaving lines first, then entering
                                    // ones. The test below uses only the count over both and the
                                    // presence of a match among the leaving lines.
                                    listLineData_mainPoints_InAndOut.AddRange(listLineData_mainPoints_Out);
                                    listLineData_mainPoints_InAndOut.AddRange(listLineData_mainPoints_In);

                                    // A closed collector point qualifies as a root only if one of
                                    // its false master lines occurs exactly once among the
                                    // unvisited lines there, and that occurrence leaves the point.
                                    int countLines = listLineData_mainPoints_InAndOut.Count(x => x.lineName.Equals(ld.lineName) && x.type.Equals(ld.type));
                                    if (countLines == 1 && listLineData_mainPoints_Out.Any(x => x.lineName.Equals(ld.lineName) && x.type.Equals(ld.type)))
                                    {
                                        mainPoint_Closed_selected.Add(point);
                                        break;
                                    }
                                }
                            }
                        }

                        List<Point3d> mainPoint_Box = new List<Point3d>(); // Окончательный список в корне в каждой секции
                        // With no qualifying closed point, mainPoint_Box stays empty and no closed
                        // collector roots are added for the section.
                        if (mainPoint_Closed_selected != null && mainPoint_Closed_selected.Count > 0)
                        {
                            // Roots are ordered by acronym priority: main acronyms first, then
                            // second-level ones, then the rest. The OrderBy is stable, so ties
                            // keep their collected order.
                            mainPoint_Box = mainPoint_Closed_selected.OrderBy(p =>
                            {
                                // A point without a BlockData record falls to the lowest priority,
                                // 3.
                                if (kvp.Value.dictionary_Point_BlockData.TryGetValue(p, out var blockDataPriority))
                                {
                                    string acronym = blockDataPriority.Acronym;

                                    // Проверяем, есть ли акроним в mainBlockDataAcronyms
                                    if (mainBlockDataAcronyms.Contains(acronym))
                                        return 1; // Высокий приоритет

                                    // Проверяем, есть ли акроним в secondLevelAcronyms
                                    if (secondLevelAcronyms.Contains(acronym))
                                        return 2; // Второй приоритет
                                }

                                // Все остальные
                                return 3; // Низший приоритет
                            }).ToList();
                        }
                        #endregion


                        #region ДОП. Блок с "Unit"

                        List<Point3d> unitFramePoint_test = new List<Point3d>();
                        List<Point3d> unitFramePoint = new List<Point3d>();
                        List<Point3d> unitFramePoint_sorted = new List<Point3d>();

                        // Parentless blocks with no master lines at all are added as roots only in
                        // debug mode.
                        unitFramePoint_test = kvp.Value.dictionary_Point_BlockData
                            .Where(bd => bd.Value.Type == "BlockData" && bd.Value.ParentHandle == "" && bd.Value.MasterLinesTrue.Count == 0 && bd.Value.MasterLinesFalse.Count == 0)
                            .Select(bd => bd.Key).ToList();

                        if (unitFramePoint_test.Count > 0)
                        {
                            foreach (var point in unitFramePoint_test)
                            {
                                if (IsPoitInsidePolyline(polyline1, point))
                                {
                                    unitFramePoint.Add(point);
                                }
                            }
                            unitFramePoint_sorted = unitFramePoint
                            .OrderBy(point => kvp.Value.dictionary_Point_BlockData[point].Position_name).ToList();
                        }

                        #endregion


                        // Roots are walked in this order: main acronyms, risers, break ends, other
                        // devices, then closed boxes. Earlier roots claim shared lines first,
                        // which fixes which tree owns them.
                        allMainPoints.AddRange(mainBlockData_ClosedToNull_True);
                        allMainPoints.AddRange(pointKVP_points_riser_sorted);
                        allMainPoints.AddRange(breakBlockData_sorted);
                        allMainPoints.AddRange(mainBlockData_Others);
                        allMainPoints.AddRange(mainPoint_Box);

                        if (XmlUtils.IsDebugMode())
                        {
                            allMainPoints.AddRange(unitFramePoint_sorted);
                        }


                        // Sorting, page placement, labels and printing for the section all sit
                        // inside this block. A section with lines but no root therefore draws
                        // nothing and leaves insertionPoint unchanged.
                        if (allMainPoints.Count != 0)
                        {
                            // One stack serves every root and every root line of the section. It
                            // is created here once, before the roots are visited.
                            Stack<BC> ww = new Stack<BC>();

                            // Roots are visited in allMainPoints order. A root that an earlier
                            // root's walk has already reached is in a visited list by then and is
                            // skipped.
                            foreach (var point in allMainPoints)
                            {
                                // A point already used as a root or reached from another tree is
                                // skipped, so each device starts at most one tree per section.
                                if (!visitedPointRiser.Contains(point) && !visitedPointBreak.Contains(point) && !visitedPointBlockData.Contains(point))
                                {
                                    // Находим линии, которые начинаются или заканчиваются в точке
                                    HashSet<ObjectId> listIdLinesInMainPoint = new HashSet<ObjectId>();
                                    // FindLinesByPoint returns a set with no defined order, which
                                    // is why the Out and In lists are sorted by name before use.
                                    listIdLinesInMainPoint = lineFinder.FindLinesByPoint(point);

                                    // Оставляем только не посещенные линии
                                    HashSet<ObjectId> notVisited_listIdLinesInMainPoint = new HashSet<ObjectId>(listIdLinesInMainPoint);
                                    notVisited_listIdLinesInMainPoint.IntersectWith(notvisitedLines_HashSet_ids);

                                    List<ObjectId> notVisited_listObjectIdLinesInMainPoint_Out = new List<ObjectId>();
                                    List<ObjectId> notVisited_listObjectIdLinesInMainPoint_In = new List<ObjectId>();

                                    foreach (ObjectId id in notVisited_listIdLinesInMainPoint)
                                    {
                                        Line line54 = new Line();
                                        line54 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                        if (line54.StartPoint.IsEqualTo(point))
                                        {
                                            notVisited_listObjectIdLinesInMainPoint_Out.Add(id);
                                        }
                                        else if (line54.EndPoint.IsEqualTo(point))
                                        {
                                            notVisited_listObjectIdLinesInMainPoint_In.Add(id);
                                        }
                                    }

                                    //Создаем отсортированный список, вначале Out, потом In
                                    List<LineData> listLineData_mainPoints_Out = new List<LineData>();
                                    listLineData_mainPoints_Out = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInMainPoint_Out.Contains(obj.id)).ToList();
                                    List<LineData> listLineData_mainPoints_In = new List<LineData>();
                                    listLineData_mainPoints_In = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInMainPoint_In.Contains(obj.id)).ToList();
                                    // In the combined list, Out lines come before In lines, each
                                    // group sorted by name. This is the order in which the root's
                                    // lines are walked.
                                    listLineData_mainPoints_Out = OrderByLineName(listLineData_mainPoints_Out);
                                    listLineData_mainPoints_In = OrderByLineName(listLineData_mainPoints_In);

                                    List<LineData> listLineData_mainPoints_InAndOut = new List<LineData>();
                                    listLineData_mainPoints_InAndOut.AddRange(listLineData_mainPoints_Out);
                                    listLineData_mainPoints_InAndOut.AddRange(listLineData_mainPoints_In);

                                    // A name carried by two or more unvisited lines at the root
                                    // may mark a fork, and only such names trigger the DFS2 probe
                                    // below. For example, two leaving L1 lines give L1, and one L1
                                    // leaving with one L1 entering also gives L1. One L1 with one
                                    // L2 gives none.
                                    var linesNameWithCount_main = listLineData_mainPoints_InAndOut
                                    .GroupBy(ld => ld.lineName)
                                    .Where(g => g.Count() >= 2)
                                    .Select(g => g.Key);        // получили перечень имен линий

                                    BlockData parentBlockDataMain = new BlockData();
                                    // The root's BlockData is the record stored in the point
                                    // dictionary. Every field changed here also changes what later
                                    // lookups of that point return.
                                    if (kvp.Value.dictionary_Point_BlockData.TryGetValue(point, out parentBlockDataMain))
                                    {
                                        // The three type checks are separate ifs, but a record has
                                        // a single Type, so at most one of them runs for a root.
                                        if (parentBlockDataMain.Type == "BlockData")
                                        {
                                            parentBlockDataMain.HouseName = sectionList.HouseName;
                                            parentBlockDataMain.FloorNumber = sectionList.FloorNumber;
                                            // A device root's ConnectedLines are its declared
                                            // master lines, true first then false, not the lines
                                            // found at its point.
                                            parentBlockDataMain.ConnectedLines = new List<LineData>();
                                            parentBlockDataMain.ConnectedLines.AddRange(parentBlockDataMain.MasterLinesTrue);
                                            parentBlockDataMain.ConnectedLines.AddRange(parentBlockDataMain.MasterLinesFalse);

                                            List<string> completedNames = new List<string>();
                                            // LineName is the distinct LineNames joined by ';' in
                                            // stored order. For example, ["L1","L2","L1"] gives
                                            // "L1;L2".
                                            completedNames = parentBlockDataMain.LineNames.Distinct().ToList();
                                            parentBlockDataMain.LineName = string.Join(";", completedNames);
                                            // A device already placed in a tree of this section is
                                            // not added again as a root. Its point is still marked
                                            // visited, and its remaining lines are still walked
                                            // under it.
                                            if (!ha.Contains(parentBlockDataMain.Handle10))
                                            {
                                                listTrees.Add(parentBlockDataMain);
                                            }
                                            visitedPointBlockData.Add(point);
                                        }

                                        if (parentBlockDataMain.Type == "Break" && parentBlockDataMain.BreakPosition == "end")
                                        {
                                            parentBlockDataMain.HouseName = sectionList.HouseName;
                                            parentBlockDataMain.FloorNumber = sectionList.FloorNumber;
                                            // ParentHandle is cleared so the break end counts as
                                            // parentless. During the walk, the break handling
                                            // tests top.ParentHandle and skips its ClosedTo step
                                            // for parentless breaks.
                                            parentBlockDataMain.ParentHandle = "";
                                            parentBlockDataMain.ConnectedLines = new List<LineData>();

                                            List<string> completedBreakNames = new List<string>();
                                            completedBreakNames = parentBlockDataMain.LineNames.Distinct().ToList();
                                            parentBlockDataMain.LineName = string.Join(";", completedBreakNames);
                                            // Break roots are appended without the ha check used
                                            // for devices.
                                            listTrees.Add(parentBlockDataMain);
                                            visitedPointBreak.Add(point);
                                        }

                                        // A riser root is named by its own LineNames, and its
                                        // ConnectedLines are rebuilt from its input names below.
                                        if (parentBlockDataMain.Type == "Riser")
                                        {
                                            parentBlockDataMain.HouseName = sectionList.HouseName;
                                            parentBlockDataMain.FloorNumber = sectionList.FloorNumber;
                                            parentBlockDataMain.ParentHandle = "";
                                            parentBlockDataMain.LineName = parentBlockDataMain.Line_names_out;

                                            List<string> completedRiserNames = new List<string>();
                                            completedRiserNames = parentBlockDataMain.LineNames.Distinct().ToList();
                                            parentBlockDataMain.LineName = string.Join(";", completedRiserNames);

                                            // A riser without line names is left out of the trees
                                            // entirely, not even as an empty root.
                                            if (parentBlockDataMain.LineNames == null || parentBlockDataMain.LineNames.Count == 0)
                                            {
                                                continue;
                                            }

                                            // For a riser root only lines whose names the riser
                                            // carries are walked, so foreign lines passing the
                                            // same point are ignored.
                                            listLineData_mainPoints_InAndOut = listLineData_mainPoints_InAndOut
                                            .Where(linedata => parentBlockDataMain.LineNames.Contains(linedata.lineName))
                                            .ToList();

                                            List<LineData> riserConnectedLines = new List<LineData>();
                                            // The riser's ConnectedLines hold one record per input
                                            // name: the first matching record in the drawing's
                                            // line list, with names matched ignoring case. These
                                            // records need not touch the riser point. For example,
                                            // Line_names_in "L1;L2" gives at most two records.
                                            string[] riserInNames = parentBlockDataMain.Line_names_in.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                            HashSet<string> nameSet = new HashSet<string>(riserInNames, StringComparer.OrdinalIgnoreCase);
                                            riserConnectedLines = kvp.Value.lineDatalist
                                            .Where(item => item.lineName != null && nameSet.Contains(item.lineName))
                                            .GroupBy(item => item.lineName)
                                            .Select(group => group.First())
                                            .ToList();

                                            parentBlockDataMain.ConnectedLines = new List<LineData>();
                                            parentBlockDataMain.ConnectedLines = riserConnectedLines;
                                            listTrees.Add(parentBlockDataMain);
                                            visitedPointRiser.Add(point);
                                        }

                                        // Nothing is walked when no unvisited line touches the
                                        // root, or, for a riser, when none of those lines carries
                                        // its names. The root stays in listTrees in either case.
                                        if (listLineData_mainPoints_InAndOut.Count != 0)
                                        {
                                            Line mainLine = new Line();
                                            for (int lineIndex = 0; lineIndex < listLineData_mainPoints_InAndOut.Count; lineIndex++)
                                            {
                                                // Lines are opened one at a time. A line already
                                                // consumed by an earlier root line's walk fails the
                                                // unvisited check and is skipped.
                                                mainLine = kvp.Value.tr.GetObject(listLineData_mainPoints_InAndOut[lineIndex].id, OpenMode.ForRead) as Line;
                                                if (notvisitedLines_HashSet_ids.Contains(mainLine.ObjectId))
                                                {
                                                    // The root's Handle10 enters ha as soon as any
                                                    // unvisited line remains at it. A later root that
                                                    // reaches this block then records a ClosedTo link
                                                    // instead of adding it again.
                                                    ha.Add(parentBlockDataMain.Handle10);
                                                    // Only lines leaving the root are pushed as roots of
                                                    // the walk. Incoming lines are kept only for the
                                                    // name count above.
                                                    if (mainLine.StartPoint == point)
                                                    {
                                                        // The branching probe runs at most once per root.
                                                        // Once IsBranching holds a handle, later lines skip
                                                        // it.
                                                        bool resultMainLinesWithCount = linesNameWithCount_main.Contains(listLineData_mainPoints_InAndOut[lineIndex].lineName);
                                                        if (resultMainLinesWithCount && string.IsNullOrEmpty(parentBlockDataMain.IsBranching))
                                                        {
                                                            // The copy is taken from the set as it stands now,
                                                            // so lines consumed by earlier root lines are
                                                            // already left out of the probe.
                                                            HashSet<ObjectId> notvisitedLinesiIds2 = new HashSet<ObjectId>(notvisitedLines_HashSet_ids);

                                                            Point3d start2 = new Point3d(point.X, point.Y, point.Z);
                                                            // A returned point other than the start marks the
                                                            // root as branching with the probed line's handle. A
                                                            // null result, or the start point itself, leaves
                                                            // IsBranching empty.
                                                            Point3d? result2 = DFS2(kvp.Value, start2, mainLine, listLineData_mainPoints_InAndOut[lineIndex].lineName, notvisitedLinesiIds2);
                                                            if (result2.HasValue)
                                                            {
                                                                Point3d mainLevel = result2.Value;
                                                                if (start2 != mainLevel)
                                                                {
                                                                    // IsBranching holds the probed line's handle as
                                                                    // hexadecimal text. Any non-empty value also stops
                                                                    // further probes for this block.
                                                                    parentBlockDataMain.IsBranching = listLineData_mainPoints_InAndOut[lineIndex].id.Handle.ToString();
                                                                }
                                                            }

                                                            notvisitedLinesiIds2.Clear();
                                                        }

                                                        // The root line is pushed with the root block as its
                                                        // parent, and the loop below pops it first.
                                                        BC mainArrayLine = new BC();
                                                        mainArrayLine.Current = parentBlockDataMain;
                                                        mainArrayLine.currentLine = mainLine;
                                                        ww.Push(mainArrayLine);

                                                        //BFS
                                                        int count_BFS = 1;

                                                        // This is a depth-first walk driven by an explicit
                                                        // stack, despite the BFS label. Each entry pairs the
                                                        // block the line hangs from with the line still to
                                                        // be walked from its end point.
                                                        while (ww.Count > 0)
                                                        {
                                                            bool closedFlag = false;
                                                            BC rr = new BC();
                                                            rr = ww.Pop();
                                                            BlockData top = new BlockData();
                                                            // top is the parent of everything found at this
                                                            // line's end. It may be swapped below for a unit
                                                            // proxy, or stay the owner when the point is passed
                                                            // through.
                                                            top = rr.Current;
                                                            // A line can be pushed several times from different
                                                            // branches. Only the first pop that still finds it
                                                            // unvisited expands it; later pops of the same line
                                                            // fall through to the step counter.
                                                            if (notvisitedLines_HashSet_ids.Contains(rr.currentLine.ObjectId))
                                                            {
                                                                // Removing the line before expanding it is what
                                                                // stops cycles. A line is walked only once per
                                                                // section, no matter how many blocks share its end
                                                                // points.
                                                                notvisitedLines_HashSet_ids.Remove(rr.currentLine.ObjectId);
                                                                // The progress form shows the number of section
                                                                // lines still unvisited.
                                                                progressForm.UpdateProgress(notvisitedLines_HashSet_ids.Count);

                                                                #region Блок отладочной печати (BC1)

                                                                // The label joins the step counter with the line's
                                                                // hexadecimal handle, for example "12_2F". In debug
                                                                // mode it is drawn at the line's midpoint, in the
                                                                // drawing that owns the line.
                                                                string stephandle16 = num + "_" + rr.currentLine.ObjectId.Handle;
                                                                if (XmlUtils.IsDebugMode())
                                                                {
                                                                    mytext(kvp.Value.db, kvp.Value.tr, stephandle16, (rr.currentLine.StartPoint.X + rr.currentLine.EndPoint.X) / 2, (rr.currentLine.StartPoint.Y + rr.currentLine.EndPoint.Y) / 2, 0, 1 * scale, 2, "right", "BC-ОТЛАДКА");
                                                                }
                                                                #endregion


                                                                // num advances whether or not debug mode is on, so
                                                                // the labels number the walk steps within the
                                                                // section.
                                                                num++;
                                                                HashSet<ObjectId> listIdLinesInPoint = new HashSet<ObjectId>();
                                                                // Traversal always continues from the current line's
                                                                // EndPoint. This relies on every line pointing away
                                                                // from its source, as left by the reversal done
                                                                // before the loop.
                                                                listIdLinesInPoint = lineFinder.FindLinesByPoint(rr.currentLine.EndPoint);
                                                                // The current line was just removed from the
                                                                // unvisited set, so it is never among its own
                                                                // neighbours here.
                                                                HashSet<ObjectId> notVisited_listIdLinesInPoint = new HashSet<ObjectId>(listIdLinesInPoint);
                                                                notVisited_listIdLinesInPoint.IntersectWith(notvisitedLines_HashSet_ids);

                                                                LineData lineData_currentLine = new LineData();
                                                                // The name and type are read straight from the
                                                                // record, so every section line must have an entry
                                                                // in lineDatalist.
                                                                lineData_currentLine = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == rr.currentLine.ObjectId);

                                                                string lineName_currentLine = lineData_currentLine.lineName;
                                                                string type_currentLine = lineData_currentLine.type;

                                                                // matchLinesIdAll gathers the parallel lines at this
                                                                // point. Only those whose name the parent carries
                                                                // survive into matchLinesId below.
                                                                List<ObjectId> matchLinesIdAll = new List<ObjectId>();

                                                                // Линии, совпадающие с текущей по началу и концу
                                                                foreach (ObjectId id in notVisited_listIdLinesInPoint)
                                                                {
                                                                    // Lines that share both ends with the current line
                                                                    // but carry another name or type run in the same
                                                                    // cable run. They are collected so the child
                                                                    // receives them as extra ConnectedLines rather than
                                                                    // as separate branches.
                                                                    if (id != rr.currentLine.ObjectId)
                                                                    {
                                                                        // Candidates are compared with both ends of the
                                                                        // current line, so only lines running between the
                                                                        // same two points count as parallels.
                                                                        Line line73 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                                                        if (line73.StartPoint.IsEqualTo(rr.currentLine.StartPoint))
                                                                        {
                                                                            if (line73.EndPoint.IsEqualTo(rr.currentLine.EndPoint))
                                                                            {
                                                                                LineData n = new LineData();
                                                                                n = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == id);
                                                                                if (n != null)
                                                                                {
                                                                                    // A line with the same name and type between the
                                                                                    // same points is not treated as a parallel. It ends
                                                                                    // at this point, so it only appears among the In
                                                                                    // lines below.
                                                                                    if (n.lineName != lineData_currentLine.lineName || n.type != lineData_currentLine.type)
                                                                                    {
                                                                                        matchLinesIdAll.Add(id);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                List<LineData> matchLinesDataAll = new List<LineData>();
                                                                List<LineData> matchLinesData = new List<LineData>();

                                                                matchLinesDataAll = kvp.Value.lineDatalist.Where(obj => matchLinesIdAll.Contains(obj.id)).ToList();

                                                                List<ObjectId> matchLinesId = new List<ObjectId>();
                                                                foreach (LineData ldAll in matchLinesDataAll)
                                                                {
                                                                    // Only parallel lines whose name the parent block
                                                                    // knows are kept. A parallel line of an unrelated
                                                                    // system stays unvisited for its own tree.
                                                                    if (top.LineNames.Contains(ldAll.lineName))
                                                                    {
                                                                        matchLinesData.Add(ldAll);
                                                                        matchLinesId.Add(ldAll.id);
                                                                    }
                                                                }


                                                                // Neighbours are split by which of their ends meets
                                                                // the current end point. Only lines that start here
                                                                // are pushed later; lines ending here take part only
                                                                // in name counting.
                                                                List<ObjectId> notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                                                                List<ObjectId> notVisited_listObjectIdLinesInPoint_In = new List<ObjectId>();

                                                                foreach (ObjectId id in notVisited_listIdLinesInPoint)
                                                                {
                                                                    Line line44 = new Line();
                                                                    line44 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                                                    if (line44.StartPoint.IsEqualTo(rr.currentLine.EndPoint))
                                                                    {
                                                                        notVisited_listObjectIdLinesInPoint_Out.Add(id);
                                                                    }
                                                                    else if (line44.EndPoint.IsEqualTo(rr.currentLine.EndPoint))
                                                                    {
                                                                        notVisited_listObjectIdLinesInPoint_In.Add(id);
                                                                    }
                                                                }

                                                                List<LineData> listLineData_Out = new List<LineData>();
                                                                listLineData_Out = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id)).ToList();
                                                                List<LineData> listLineData_In = new List<LineData>();
                                                                listLineData_In = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_In.Contains(obj.id)).ToList();
                                                                listLineData_Out = OrderByLineName(listLineData_Out);
                                                                listLineData_In = OrderByLineName(listLineData_In);

                                                                // listLineData_InAndOut is the working list for this
                                                                // point. The branches below trim it to the lines
                                                                // still unvisited, then to the names the chosen
                                                                // block carries.
                                                                List<LineData> listLineData_InAndOut = new List<LineData>();
                                                                listLineData_InAndOut.AddRange(listLineData_Out);
                                                                listLineData_InAndOut.AddRange(listLineData_In);

                                                                // At this stage linesName holds every kept parallel
                                                                // plus the current name. Riser and break proxies
                                                                // take this list as their LineNames.
                                                                List<string> linesName = kvp.Value.lineDatalist
                                                                .Where(ld => matchLinesId.Contains(ld.id))
                                                                .Select(ld => ld.lineName)
                                                                .ToList();
                                                                // The joined name includes the current line plus the
                                                                // kept parallels, sorted. For example, parallels "B"
                                                                // and "A" on current line "C" give "A;B;C".
                                                                linesName.Add(lineName_currentLine);
                                                                linesName.Sort();
                                                                string lineNameJoined = String.Join(";", linesName);

                                                                BlockData childBlockData = new BlockData();

                                                                // The end point decides the next step. A registered
                                                                // block takes one of the typed branches below, and a
                                                                // bare point goes to the cabinet frame and junction
                                                                // checks in the else.
                                                                if (kvp.Value.dictionary_Point_BlockData.TryGetValue(rr.currentLine.EndPoint, out childBlockData))
                                                                {
                                                                    // For any block that is not a device, the kept
                                                                    // parallels travelling with the current line are
                                                                    // consumed at once. They are never pushed as walks
                                                                    // of their own.
                                                                    if (childBlockData.Type != "BlockData")
                                                                    {
                                                                        if (matchLinesId.Count > 0)
                                                                        {
                                                                            foreach (ObjectId id in matchLinesId)
                                                                            {
                                                                                notvisitedLines_HashSet_ids.Remove(id);
                                                                            }
                                                                        }
                                                                        // RemoveAll drops every line now marked visited from
                                                                        // the working list, so only lines that can still be
                                                                        // walked may be pushed from this point. The same
                                                                        // step follows each later branch that consumes
                                                                        // lines.
                                                                        listLineData_InAndOut.RemoveAll(item =>
                                                                        !notvisitedLines_HashSet_ids.Contains(item.id)
                                                                        );
                                                                    }

                                                                    #region Блок окончания обработки ответвления замкнутого на коллектор/стояк
                                                                    // The end point holds a device block, but that block
                                                                    // declares no master line matching this line's name
                                                                    // and type. The walk passes through it, keeping the
                                                                    // current parent as the owner of further lines.
                                                                    if (childBlockData.Type == "BlockData" && !childBlockData.MasterLinesTrue.Any(obj => obj.lineName == lineData_currentLine.lineName &&
                                                                        obj.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(lineData_currentLine.type)) &&
                                                                        !childBlockData.MasterLinesFalse.Any(obj => obj.lineName == lineData_currentLine.lineName &&
                                                                        obj.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(lineData_currentLine.type)))
                                                                    {
                                                                        // With top reused, the lines leaving this point are
                                                                        // walked as if they left the parent, and no child
                                                                        // node is added.
                                                                        childBlockData = top;
                                                                    }
                                                                    else if (ha.Contains(childBlockData.Handle10) && childBlockData.Type != "Break")
                                                                    {
                                                                        List<LineData> with_main_matchLinesData = new List<LineData>();
                                                                        with_main_matchLinesData.Add(lineData_currentLine);

                                                                        if (matchLinesData != null && matchLinesData.Count > 0)
                                                                        {
                                                                            with_main_matchLinesData.AddRange(matchLinesData);
                                                                        }

                                                                        // A ClosedTo entry is only added once per Handle10.
                                                                        // A second loop closing onto the same block keeps
                                                                        // the lines of the first one.
                                                                        if (!top.listClosedTo.Any(closedTo => closedTo.Handle10 == childBlockData.Handle10))
                                                                        {
                                                                            ClosedTo cl = new ClosedTo();
                                                                            cl.Handle10 = childBlockData.Handle10;
                                                                            cl.listLineData = with_main_matchLinesData;
                                                                            top.listClosedTo.Add(cl);
                                                                        }
                                                                    }
                                                                    #endregion
                                                                    else if (childBlockData.Type == "BlockData")
                                                                    {
                                                                        // A device reached through a line that matches one
                                                                        // of its master lines becomes a child of top. Its
                                                                        // house and floor come from the section being
                                                                        // traced.
                                                                        childBlockData.HouseName = sectionList.HouseName;
                                                                        childBlockData.FloorNumber = sectionList.FloorNumber;

                                                                        // A match needs the same name and the line's type
                                                                        // among the master line's ';'-separated types. The
                                                                        // name alone is not enough.
                                                                        if (childBlockData.MasterLinesTrue.Any(obj => obj.lineName == lineData_currentLine.lineName && obj.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(lineData_currentLine.type))
                                                                            || childBlockData.MasterLinesFalse.Any(obj => obj.lineName == lineData_currentLine.lineName && obj.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(lineData_currentLine.type)))
                                                                        {
                                                                            //Пересекаем списки
                                                                            List<LineData> mathLinesData_for_master_block = new List<LineData>();
                                                                            // Only parallels that match one of the device's
                                                                            // master lines by name and type are given to it. The
                                                                            // rest stay unvisited for other trees.
                                                                            foreach (LineData ld_Current in matchLinesData)
                                                                            {
                                                                                foreach (LineData ld_master in childBlockData.MasterLinesTrue)
                                                                                {
                                                                                    if (ld_Current.lineName == ld_master.lineName)
                                                                                    {
                                                                                        // A master line's type field may hold several
                                                                                        // ';'-separated types, trimmed of spaces. A line
                                                                                        // matches if its type appears among them. For
                                                                                        // example, master type "T1; T2" matches line type
                                                                                        // "T2".
                                                                                        if (ld_master.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(ld_Current.type))
                                                                                        {
                                                                                            mathLinesData_for_master_block.Add(ld_Current);
                                                                                        }
                                                                                    }
                                                                                }
                                                                                // False master lines are checked the same way as
                                                                                // true ones, so a parallel is kept whether the
                                                                                // device lists it as a true or a false master.
                                                                                foreach (LineData ld_master in childBlockData.MasterLinesFalse)
                                                                                {
                                                                                    if (ld_Current.lineName == ld_master.lineName)
                                                                                    {
                                                                                        if (ld_master.type.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Contains(ld_Current.type))
                                                                                        {
                                                                                            mathLinesData_for_master_block.Add(ld_Current);
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }


                                                                            // The current line is placed first before the name
                                                                            // ordering, so it is included even when no parallel
                                                                            // lines matched.
                                                                            mathLinesData_for_master_block.Insert(0, lineData_currentLine);
                                                                            mathLinesData_for_master_block = OrderByLineName(mathLinesData_for_master_block);

                                                                            childBlockData.ConnectedLines = new List<LineData>();
                                                                            childBlockData.ConnectedLines = mathLinesData_for_master_block;

                                                                            if (mathLinesData_for_master_block.Count > 0)
                                                                            {
                                                                                foreach (LineData item in mathLinesData_for_master_block)
                                                                                {
                                                                                    if (item != null)
                                                                                    {
                                                                                        // Every line given to the child as ConnectedLines is
                                                                                        // marked visited, so the stack never walks a
                                                                                        // parallel line separately.
                                                                                        notvisitedLines_HashSet_ids.Remove(item.id);
                                                                                    }
                                                                                }

                                                                                listLineData_InAndOut.RemoveAll(item =>
                                                                                !notvisitedLines_HashSet_ids.Contains(item.id)
                                                                                );
                                                                            }

                                                                            // linesName is rebuilt from the kept parallels only,
                                                                            // so the child's LineName leaves out parallels that
                                                                            // matched none of its master lines. For example,
                                                                            // current line "L2" with kept parallel "L1" gives
                                                                            // "L1;L2".
                                                                            linesName = new List<string>();
                                                                            linesName = mathLinesData_for_master_block
                                                                            .Where(ld => matchLinesId.Contains(ld.id))
                                                                            .Select(ld => ld.lineName)
                                                                            .ToList();

                                                                            linesName.Add(lineName_currentLine);
                                                                            linesName.Sort();
                                                                            lineNameJoined = String.Join(";", linesName);


                                                                            //если radiochannel master, то заполняем ChildrenRadio и устанавливаем новый блок
                                                                            if (childBlockData.Radiochannel == "master")
                                                                            {

                                                                                // Every radio block in the drawing is scanned. The
                                                                                // master's own record becomes the next child, and
                                                                                // each other radio block is hung under its primary
                                                                                // and backup radio parents.
                                                                                String masterHandle10 = childBlockData.Handle10;
                                                                                BlockData blockData2 = new BlockData();

                                                                                // The scan covers the drawing's whole handle
                                                                                // dictionary, not only this section, so radio links
                                                                                // can cross section outlines.
                                                                                foreach (var radioItem in kvp.Value.dictionary_Handle10_BlockData)
                                                                                {
                                                                                    // Blocks whose Radiochannel is "none" or null take
                                                                                    // no part. The master is recognised by comparing
                                                                                    // Handle10 values.
                                                                                    if (radioItem.Value.Radiochannel != "none" && radioItem.Value.Radiochannel != null)
                                                                                    {
                                                                                        if (radioItem.Value.Handle10 == masterHandle10)
                                                                                        {
                                                                                            blockData2 = radioItem.Value;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A radio block whose primary parent has no channel
                                                                                            // is skipped entirely, backup parent included,
                                                                                            // because continue leaves the whole iteration.
                                                                                            if (radioItem.Value.ParentHandle != null && kvp.Value.dictionary_Handle10_BlockData.TryGetValue(radioItem.Value.ParentHandle, out var parentBlock))
                                                                                            {
                                                                                                if (parentBlock.Radiochannel == "none" || parentBlock.Radiochannel == null)
                                                                                                {
                                                                                                    continue;
                                                                                                }

                                                                                                // The current parent is excluded, and the Contains
                                                                                                // check keeps repeat visits from adding the same
                                                                                                // radio child twice.
                                                                                                if (top.Handle10 != radioItem.Value.Handle10 && !parentBlock.ChildrenRadio.Contains(radioItem.Value))
                                                                                                {
                                                                                                    parentBlock.ChildrenRadio.Add(radioItem.Value);
                                                                                                    // Radio children enter ha, so a later arrival at one
                                                                                                    // of them records a ClosedTo link and not a new
                                                                                                    // child node.
                                                                                                    ha.Add(radioItem.Value.Handle10);
                                                                                                }
                                                                                            }

                                                                                            // Проверяем ParentHandle2
                                                                                            if (radioItem.Value.ParentHandle2 != null && kvp.Value.dictionary_Handle10_BlockData.TryGetValue(radioItem.Value.ParentHandle2, out var parentBlock2))
                                                                                            {
                                                                                                // Пропускаем, если Radiochannel равен "none"
                                                                                                if (parentBlock2.Radiochannel != "none" && parentBlock2.Radiochannel != null)
                                                                                                {
                                                                                                    // Проверяем условия перед добавлением
                                                                                                    if (top.Handle10 != radioItem.Value.Handle10 &&
                                                                                                        !parentBlock2.ChildrenRadio.Contains(radioItem.Value))
                                                                                                    {
                                                                                                        parentBlock2.ChildrenRadio.Add(radioItem.Value);
                                                                                                        ha.Add(radioItem.Value.Handle10);
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                //Конец заполнения

                                                                                childBlockData = new BlockData();
                                                                                // From here on the child is the master's record from
                                                                                // the handle dictionary, which may have received
                                                                                // radio children just above.
                                                                                childBlockData = blockData2;
                                                                            }


                                                                            #region Блок обработки Break
                                                                            // A non-root break whose ancestor in the tree is
                                                                            // also a break in the same house and floor gets a
                                                                            // ClosedTo entry on its own record. That record is
                                                                            // found by converting Handle16 from hex to the
                                                                            // decimal key.
                                                                            if (top.Type == "Break" && top.ParentHandle != "")
                                                                            {
                                                                                BlockData breakBlockData2 = new BlockData();

                                                                                // FindParentInHierarchy searches the section's trees
                                                                                // for the parent of top. The link is added only when
                                                                                // that parent is also a break in the same house and
                                                                                // floor.
                                                                                breakBlockData2 = FindParentInHierarchy(listTrees, top.Handle10);

                                                                                if (breakBlockData2 != null && breakBlockData2.Type == "Break" && top.HouseName == breakBlockData2.HouseName && top.FloorNumber == breakBlockData2.FloorNumber)
                                                                                {
                                                                                    // Handle16 is hexadecimal text and Handle10 its
                                                                                    // decimal form. For example, "1A" becomes "26". This
                                                                                    // lookup relies on that pairing.
                                                                                    long decimalValue = Convert.ToInt64(top.Handle16, 16);
                                                                                    BlockData blockData11 = new BlockData();
                                                                                    if (kvp.Value.dictionary_Handle10_BlockData.TryGetValue(decimalValue.ToString(), out blockData11) && blockData11 != null)
                                                                                    {
                                                                                        ClosedTo cl = new ClosedTo();
                                                                                        cl.Handle10 = childBlockData.Handle10;
                                                                                        // The entry points at the new child's Handle10 and
                                                                                        // carries the lines given to it.
                                                                                        cl.listLineData = mathLinesData_for_master_block;
                                                                                        blockData11.listClosedTo.Add(cl);
                                                                                    }
                                                                                }
                                                                            }
                                                                            #endregion


                                                                            #region Блок обработки Unit
                                                                            if (top.Type == "Unit")
                                                                            {
                                                                                BlockData unitBlockData = new BlockData();

                                                                                // Unit proxies are keyed by the unit's Handle10 with
                                                                                // the line name appended. For example, "1234" plus
                                                                                // "L1" gives "1234L1". The lookup moves the parent
                                                                                // to the proxy for this line, if one exists.
                                                                                string integratedHandle10 = top.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                                unitBlockData = FindInHierarchy(listTrees, integratedHandle10);
                                                                                if (unitBlockData != null)
                                                                                {
                                                                                    top = unitBlockData;
                                                                                }
                                                                            }
                                                                            #endregion


                                                                            // LineName is set after any radio swap, so a master
                                                                            // record carries the names of the lines that reached
                                                                            // it.
                                                                            childBlockData.LineName = lineNameJoined;
                                                                            // Both branches add the child to top, record its
                                                                            // Handle10 in ha and mark the end point visited.
                                                                            // Only the order of the last two steps differs.
                                                                            if (childBlockData.ParentHandle == "" && childBlockData.Children.Count == 0)
                                                                            {
                                                                                top.Children.Add(childBlockData);
                                                                                visitedPointBlockData.Add(rr.currentLine.EndPoint);
                                                                                ha.Add(childBlockData.Handle10);
                                                                            }
                                                                            else
                                                                            {
                                                                                top.Children.Add(childBlockData);
                                                                                ha.Add(childBlockData.Handle10);
                                                                                visitedPointBlockData.Add(rr.currentLine.EndPoint);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            childBlockData = top;
                                                                        }
                                                                    }
                                                                    else if (childBlockData.Type == "Box" || !string.IsNullOrEmpty(childBlockData.IsBranching))
                                                                    {
                                                                        childBlockData.HouseName = sectionList.HouseName;
                                                                        childBlockData.FloorNumber = sectionList.FloorNumber;

                                                                        // собрать ConnectedLines из rr.currentLine и matchLinesData
                                                                        List<LineData> connectedLines = new List<LineData>();
                                                                        // The current line goes first, followed by every
                                                                        // kept parallel, without the master-line filter used
                                                                        // for devices.
                                                                        connectedLines.Insert(0, lineData_currentLine);
                                                                        connectedLines.AddRange(matchLinesData);

                                                                        if (connectedLines.Count > 0)
                                                                        {
                                                                            foreach (LineData item in connectedLines)
                                                                            {
                                                                                if (item != null)
                                                                                {
                                                                                    notvisitedLines_HashSet_ids.Remove(item.id);
                                                                                }
                                                                            }

                                                                            listLineData_InAndOut.RemoveAll(item =>
                                                                            !notvisitedLines_HashSet_ids.Contains(item.id)
                                                                            );
                                                                        }

                                                                        childBlockData.ConnectedLines = new List<LineData>();
                                                                        childBlockData.ConnectedLines = connectedLines;
                                                                        // LineNames comes from the lines still unvisited at
                                                                        // this point, so the box forwards exactly the names
                                                                        // that can still be walked from it.
                                                                        childBlockData.LineNames = listLineData_InAndOut.Select(d => d.lineName).ToList();

                                                                        List<string> completedNames = new List<string>();
                                                                        completedNames = childBlockData.LineNames.Distinct().ToList();
                                                                        childBlockData.LineName = string.Join(";", completedNames);

                                                                        // Handle10 is rebuilt from Handle16 so a box or
                                                                        // branching block is keyed the same way as blocks
                                                                        // read from the drawing.
                                                                        long decimalValue = Convert.ToInt64(childBlockData.Handle16, 16);
                                                                        childBlockData.Handle10 = decimalValue.ToString();

                                                                        #region Блок обработки Unit
                                                                        // The same unit swap is repeated in each branch that
                                                                        // adds a child. Whatever the child type, it hangs
                                                                        // under the unit's proxy for the current line name
                                                                        // when one exists.
                                                                        if (top.Type == "Unit")
                                                                        {
                                                                            BlockData unitBlockData = new BlockData();

                                                                            string integratedHandle10 = top.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                            unitBlockData = FindInHierarchy(listTrees, integratedHandle10);
                                                                            if (unitBlockData != null)
                                                                            {
                                                                                top = unitBlockData;
                                                                            }
                                                                        }
                                                                        #endregion


                                                                        // A box or branching block takes its parent's
                                                                        // ParentHandle, not its Handle10. It is placed as a
                                                                        // sibling level under the same root in later
                                                                        // lookups.
                                                                        childBlockData.ParentHandle = top.ParentHandle;

                                                                        // A second arrival at this box finds its Handle10 in
                                                                        // ha and takes the ClosedTo branch above instead of
                                                                        // being added again.
                                                                        top.Children.Add(childBlockData);
                                                                        ha.Add(childBlockData.Handle10);
                                                                    }
                                                                    else if (childBlockData.Type == "Riser")
                                                                    {

                                                                        if (childBlockData.LineNames != null)
                                                                        {
                                                                            int count_riserLines = childBlockData.LineNames.Count;
                                                                        }

                                                                        // A riser can be reached by several lines, so each
                                                                        // visit creates a separate proxy instead of reusing
                                                                        // the riser record. The proxy key is the riser
                                                                        // handle with its position name appended.
                                                                        BlockData childBlockDataProxy = new BlockData();
                                                                        childBlockDataProxy.Type = "Riser";

                                                                        ObjectId lineId = new ObjectId();
                                                                        lineId = rr.currentLine.ObjectId;

                                                                        string thisLineName = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == lineId)?.lineName;

                                                                        // The proxy takes the names gathered for this
                                                                        // arrival, not the riser's own LineNames, so each
                                                                        // proxy shows the lines that reached it.
                                                                        childBlockDataProxy.LineNames = linesName;

                                                                        List<string> completedRiserNames = new List<string>();
                                                                        completedRiserNames = childBlockDataProxy.LineNames.Distinct().ToList();
                                                                        childBlockDataProxy.LineName = string.Join(";", completedRiserNames);

                                                                        childBlockDataProxy.ParentHandle = top.ParentHandle;
                                                                        // For example, riser Handle10 "1234" with position
                                                                        // name "R1" gives the key "1234R1".
                                                                        childBlockDataProxy.Handle10 = childBlockData.Handle10 + childBlockData.Position_name;
                                                                        childBlockDataProxy.Handle16 = childBlockData.Handle16;
                                                                        // The proxy copies the riser's input and output
                                                                        // names. They decide below whether parallels ride
                                                                        // along and whether the walk continues.
                                                                        childBlockDataProxy.Line_names_in = childBlockData.Line_names_in;
                                                                        childBlockDataProxy.Line_names_out = childBlockData.Line_names_out;

                                                                        childBlockDataProxy.HouseName = sectionList.HouseName;
                                                                        childBlockDataProxy.FloorNumber = sectionList.FloorNumber;
                                                                        childBlockDataProxy.PositionNumber = childBlockData.PositionNumber;
                                                                        childBlockDataProxy.Position_name = childBlockData.Position_name;

                                                                        List<LineData> with_out_matchLinesData = new List<LineData>();

                                                                        // Only lines entering the riser through one of its
                                                                        // Line_names_in take their parallels along. A line
                                                                        // not listed there leaves the proxy without
                                                                        // ConnectedLines.
                                                                        string[] elements_In_Riser = childBlockDataProxy.Line_names_in.Split(';');
                                                                        // Split(';') keeps empty entries, so an empty
                                                                        // Line_names_in gives one empty name, which matches
                                                                        // no named line.
                                                                        if (elements_In_Riser.Contains(lineData_currentLine.lineName))
                                                                        {
                                                                            foreach (LineData ld_Current in matchLinesData)
                                                                            {
                                                                                // A parallel is kept when its name is among the
                                                                                // proxy's LineNames. Those names were built from the
                                                                                // kept parallels themselves, so every kept parallel
                                                                                // rides along.
                                                                                foreach (string ld_master in childBlockDataProxy.LineNames)
                                                                                {
                                                                                    if (ld_Current.lineName == ld_master)
                                                                                    {
                                                                                        with_out_matchLinesData.Add(ld_Current);
                                                                                    }
                                                                                }
                                                                            }
                                                                            with_out_matchLinesData.Insert(0, lineData_currentLine);
                                                                            with_out_matchLinesData = OrderByLineName(with_out_matchLinesData);

                                                                            childBlockDataProxy.ConnectedLines = new List<LineData>();
                                                                            childBlockDataProxy.ConnectedLines = with_out_matchLinesData;

                                                                            if (with_out_matchLinesData.Count > 0)
                                                                            {
                                                                                foreach (LineData item in with_out_matchLinesData)
                                                                                {
                                                                                    if (item != null)
                                                                                    {
                                                                                        notvisitedLines_HashSet_ids.Remove(item.id);
                                                                                    }
                                                                                }

                                                                                listLineData_InAndOut.RemoveAll(item =>
                                                                                !notvisitedLines_HashSet_ids.Contains(item.id)
                                                                                );
                                                                            }
                                                                        }


                                                                        if (top.Type == "Unit")
                                                                        {
                                                                            BlockData unitBlockData = new BlockData();

                                                                            string integratedHandle10 = top.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                            unitBlockData = FindInHierarchy(listTrees, integratedHandle10);
                                                                            if (unitBlockData != null)
                                                                            {
                                                                                top = unitBlockData;
                                                                            }
                                                                        }
                                                                        // The proxy is attached after the unit swap. A riser
                                                                        // reached from a unit therefore hangs under that
                                                                        // unit's proxy for this line when one exists.
                                                                        top.Children.Add(childBlockDataProxy);
                                                                        ha.Add(childBlockDataProxy.Handle10);
                                                                        // The proxy is stored by its composite key so later
                                                                        // handle lookups find the proxy rather than the
                                                                        // original riser.
                                                                        kvp.Value.dictionary_Handle10_BlockData[childBlockDataProxy.Handle10] = childBlockDataProxy; // Обновляем информацию в привязанных линиях

                                                                        childBlockData = new BlockData();
                                                                        childBlockData = childBlockDataProxy;

                                                                        // compareLineData is true when any connected line's
                                                                        // name is among the riser's output names. A proxy
                                                                        // without ConnectedLines always gives false.
                                                                        bool compareLineData = with_out_matchLinesData.Any(ld =>
                                                                        childBlockDataProxy.Line_names_out.Split(';').Contains(ld.lineName)
                                                                        );
                                                                        // If none of the connected lines leave through the
                                                                        // riser's output names, the walk does not continue
                                                                        // from it. The point is still marked visited when
                                                                        // every output name is already among the connected
                                                                        // lines.
                                                                        if (compareLineData == false)
                                                                        {
                                                                            var result_compare_out_and_conneted = childBlockDataProxy.Line_names_out.Split(';')
                                                                               .Except(with_out_matchLinesData.Select(ld => ld.lineName)).ToList();

                                                                            if (result_compare_out_and_conneted.Count == 0)
                                                                            {
                                                                                visitedPointRiser.Add(rr.currentLine.EndPoint);
                                                                            }
                                                                            // continue skips the generic push step at the
                                                                            // bottom, so no line is followed out of this riser.
                                                                            continue;
                                                                        }

                                                                        // A riser that passes lines on is marked visited, so
                                                                        // it is not taken later as a root of its own.
                                                                        visitedPointRiser.Add(rr.currentLine.EndPoint);
                                                                    }
                                                                    else if (childBlockData.Type == "Break")
                                                                    {
                                                                        // Each arrival at a break adds a proxy under top,
                                                                        // then a continuation node for the partner break
                                                                        // under that proxy. The partner's same-named lines
                                                                        // are then pushed with the continuation as their
                                                                        // parent.
                                                                        BlockData childBlockDataProxy = new BlockData();
                                                                        childBlockDataProxy.Type = "Break";
                                                                        childBlockDataProxy.BreakPosition = childBlockData.BreakPosition;

                                                                        ObjectId lineId = new ObjectId();
                                                                        lineId = rr.currentLine.ObjectId;
                                                                        string thisLineName = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == lineId)?.lineName;

                                                                        childBlockDataProxy.LineNames = linesName;
                                                                        childBlockDataProxy.LineName = string.Join(";", childBlockDataProxy.LineNames);

                                                                        childBlockDataProxy.ParentHandle = top.Handle10;
                                                                        // Break proxies use the same key scheme as riser
                                                                        // proxies, the handle followed by the position name.
                                                                        // They take the current parent's Handle10 as
                                                                        // ParentHandle.
                                                                        childBlockDataProxy.Handle10 = childBlockData.Handle10 + childBlockData.Position_name;
                                                                        childBlockDataProxy.Handle16 = childBlockData.Handle16;
                                                                        childBlockDataProxy.HouseName = sectionList.HouseName;
                                                                        childBlockDataProxy.FloorNumber = sectionList.FloorNumber;
                                                                        childBlockDataProxy.PositionNumber = childBlockData.PositionNumber;
                                                                        childBlockDataProxy.Position_name = childBlockData.Position_name;

                                                                        // Parallels ride along only when the current name is
                                                                        // in the proxy's LineName. Otherwise nothing is
                                                                        // marked visited here and ConnectedLines is not set.
                                                                        string[] elements_Break = childBlockDataProxy.LineName.Split(';');
                                                                        if (elements_Break.Contains(lineData_currentLine.lineName))
                                                                        {
                                                                            List<LineData> with_out_matchLinesData = new List<LineData>();
                                                                            foreach (LineData ld_Current in matchLinesData)
                                                                            {
                                                                                foreach (string ld_master in childBlockDataProxy.LineName.Split(';'))
                                                                                {
                                                                                    if (ld_Current.lineName == ld_master)
                                                                                    {
                                                                                        with_out_matchLinesData.Add(ld_Current);
                                                                                    }
                                                                                }
                                                                            }
                                                                            with_out_matchLinesData.Insert(0, lineData_currentLine);
                                                                            with_out_matchLinesData = OrderByLineName(with_out_matchLinesData);

                                                                            childBlockDataProxy.ConnectedLines = new List<LineData>();
                                                                            childBlockDataProxy.ConnectedLines = with_out_matchLinesData;

                                                                            if (with_out_matchLinesData.Count > 0)
                                                                            {
                                                                                foreach (LineData item in with_out_matchLinesData)
                                                                                {
                                                                                    if (item != null)
                                                                                    {
                                                                                        notvisitedLines_HashSet_ids.Remove(item.id);
                                                                                    }
                                                                                }

                                                                                listLineData_InAndOut.RemoveAll(item =>
                                                                                !notvisitedLines_HashSet_ids.Contains(item.id)
                                                                                );
                                                                            }
                                                                        }

                                                                        if (top.Type == "Unit")
                                                                        {
                                                                            BlockData unitBlockData = new BlockData();

                                                                            string integratedHandle10 = top.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                            unitBlockData = FindInHierarchy(listTrees, integratedHandle10);
                                                                            if (unitBlockData != null)
                                                                            {
                                                                                top = unitBlockData;
                                                                            }
                                                                        }

                                                                        top.Children.Add(childBlockDataProxy);
                                                                        ha.Add(childBlockDataProxy.Handle10);
                                                                        kvp.Value.dictionary_Handle10_BlockData[childBlockDataProxy.Handle10] = childBlockDataProxy; // Обновляем информацию в привязанных линиях

                                                                        childBlockData = new BlockData();
                                                                        childBlockData = childBlockDataProxy;

                                                                        List<Point3d> points_breakFromPoint = new List<Point3d>();

                                                                        // A break pair is matched by position name, house
                                                                        // and floor, with the opposite position. A "start"
                                                                        // looks for its "end" and the reverse. With no
                                                                        // partner, the whole walk from this root line stops.
                                                                        if (childBlockDataProxy.BreakPosition == "start")
                                                                        {
                                                                            points_breakFromPoint = kvp.Value.dictionary_Point_BlockData
                                                                            .Where(bd => bd.Value.Type == "Break" && bd.Value.Position_name == childBlockDataProxy.Position_name && bd.Value.BreakPosition == "end" && bd.Value.HouseName == childBlockDataProxy.HouseName && bd.Value.FloorNumber == childBlockDataProxy.FloorNumber)
                                                                            .Select(bd => bd.Key).ToList();
                                                                        }
                                                                        else if (childBlockDataProxy.BreakPosition == "end")
                                                                        {
                                                                            points_breakFromPoint = kvp.Value.dictionary_Point_BlockData
                                                                            .Where(bd => bd.Value.Type == "Break" && bd.Value.Position_name == childBlockDataProxy.Position_name && bd.Value.BreakPosition == "start" && bd.Value.HouseName == childBlockDataProxy.HouseName && bd.Value.FloorNumber == childBlockDataProxy.FloorNumber)
                                                                            .Select(bd => bd.Key).ToList();
                                                                        }

                                                                        if (points_breakFromPoint.Count <= 0)
                                                                        {
                                                                            break;
                                                                        }

                                                                        // Only the first partner point is used when several
                                                                        // breaks share the same name, house, floor and
                                                                        // position.
                                                                        HashSet<ObjectId> listIdLinesInPoint2 = lineFinder.FindLinesByPoint(points_breakFromPoint.First());

                                                                        // Only unvisited lines at the partner point are
                                                                        // considered, so lines already walked from the
                                                                        // partner side are not followed again.
                                                                        HashSet<ObjectId> notVisited_listIdLinesInPoint2 = new HashSet<ObjectId>(listIdLinesInPoint2);
                                                                        notVisited_listIdLinesInPoint2.IntersectWith(notvisitedLines_HashSet_ids);

                                                                        List<ObjectId> notVisited_listObjectIdLinesInPoint_Out_break = new List<ObjectId>();
                                                                        List<ObjectId> notVisited_listObjectIdLinesInPoint_In_break = new List<ObjectId>();
                                                                        foreach (ObjectId id in notVisited_listIdLinesInPoint2)
                                                                        {
                                                                            Line line44 = new Line();
                                                                            line44 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                                                            if (line44.StartPoint.IsEqualTo(points_breakFromPoint.First()))
                                                                            {
                                                                                notVisited_listObjectIdLinesInPoint_Out_break.Add(id);
                                                                            }
                                                                            else if (line44.EndPoint.IsEqualTo(points_breakFromPoint.First()))
                                                                            {
                                                                                notVisited_listObjectIdLinesInPoint_In_break.Add(id);
                                                                            }
                                                                        }

                                                                        List<LineData> listLineData_Out_break = new List<LineData>();
                                                                        listLineData_Out_break = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_Out_break.Contains(obj.id)).ToList();

                                                                        List<LineData> listLineData_In_break = new List<LineData>();
                                                                        listLineData_In_break = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_In_break.Contains(obj.id)).ToList();


                                                                        listLineData_Out_break = OrderByLineName(listLineData_Out_break);

                                                                        // Duplicates with the same name and type at the
                                                                        // partner point are collapsed to the first one. The
                                                                        // In list then adds only pairs not already present
                                                                        // in Out.
                                                                        listLineData_Out_break = listLineData_Out_break
                                                                        .GroupBy(x => new { x.lineName, x.type })
                                                                        .Select(g => g.First())
                                                                        .ToList();

                                                                        listLineData_In_break = OrderByLineName(listLineData_In_break);

                                                                        listLineData_In_break = listLineData_In_break
                                                                        .GroupBy(x => new { x.lineName, x.type })
                                                                        .Select(g => g.First())
                                                                        .ToList();


                                                                        List<LineData> lineDatalistInPoint_break = new List<LineData>();
                                                                        lineDatalistInPoint_break.AddRange(listLineData_Out_break);
                                                                        // In lines are added only when no Out line has the
                                                                        // same name and type. For example, Out L1/T1 with In
                                                                        // L1/T1 and L2/T1 gives L1/T1 and L2/T1.
                                                                        lineDatalistInPoint_break.AddRange(listLineData_In_break
                                                                        .Where(item2 => !lineDatalistInPoint_break
                                                                        .Any(item1 => item1.lineName == item2.lineName && item1.type == item2.type)));

                                                                        //Создаем блок:
                                                                        BlockData bd2 = new BlockData();

                                                                        // The partner point must also be a registered block.
                                                                        // Otherwise this stack entry ends without creating
                                                                        // the continuation.
                                                                        if (!kvp.Value.dictionary_Point_BlockData.TryGetValue(points_breakFromPoint.First(), out bd2))
                                                                        {
                                                                            continue;
                                                                        }

                                                                        BlockData bd3 = new BlockData();
                                                                        bd3.Type = "Break";
                                                                        // The continuation takes the partner's position, so
                                                                        // for a start break it is marked "end", and the
                                                                        // reverse.
                                                                        bd3.BreakPosition = bd2.BreakPosition;

                                                                        lineId = rr.currentLine.ObjectId;
                                                                        thisLineName = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == lineId)?.lineName;

                                                                        bd3.LineNames = linesName;
                                                                        // bd3 and the proxy share the same linesName list
                                                                        // object, so their LineNames stay identical.
                                                                        bd3.LineName = string.Join(";", childBlockDataProxy.LineNames);

                                                                        // The continuation is a child of the proxy in the
                                                                        // tree, but its ParentHandle names top, the proxy's
                                                                        // own parent.
                                                                        bd3.ParentHandle = top.Handle10;
                                                                        // The continuation block is keyed by the partner's
                                                                        // Handle10 plus the line name, so one break pair
                                                                        // yields separate nodes for each line passing
                                                                        // through it.
                                                                        bd3.Handle10 = bd2.Handle10 + thisLineName;
                                                                        bd3.Handle16 = bd2.Handle16;

                                                                        bd3.ConnectedLines = new List<LineData>();
                                                                        // The continuation shares the proxy's ConnectedLines
                                                                        // list object rather than a copy.
                                                                        bd3.ConnectedLines = childBlockDataProxy.ConnectedLines;

                                                                        // When the partner point was already walked from its
                                                                        // own side, the continuation only records a ClosedTo
                                                                        // link back to the partner, instead of duplicating
                                                                        // its subtree.
                                                                        if (visitedPointBreak.Contains(points_breakFromPoint.First()))
                                                                        {
                                                                            ClosedTo cl = new ClosedTo();
                                                                            cl.Handle10 = bd2.Handle10;
                                                                            cl.listLineData = childBlockDataProxy.ConnectedLines;
                                                                            bd3.listClosedTo.Add(cl);
                                                                        }

                                                                        bd3.HouseName = sectionList.HouseName;
                                                                        bd3.FloorNumber = sectionList.FloorNumber;
                                                                        bd3.PositionNumber = bd2.PositionNumber;
                                                                        bd3.Position_name = bd2.Position_name;

                                                                        childBlockDataProxy.Children.Add(bd3);
                                                                        ha.Add(bd3.Handle10);
                                                                        kvp.Value.dictionary_Handle10_BlockData[bd3.Handle10] = bd3; // Обновляем информацию в привязанных линиях
                                                                        // Marking the partner point visited keeps it from
                                                                        // later being chosen as a break-end root in this
                                                                        // section. It also makes a second arrival at the
                                                                        // same pair add a ClosedTo link.
                                                                        visitedPointBreak.Add(points_breakFromPoint.First());

                                                                        Line branchLine1 = new Line();

                                                                        // Продолжаем обход по линии с тем же именем от парной точки разрыва
                                                                        for (int l = 0; l < lineDatalistInPoint_break.Count; l++)
                                                                        {
                                                                            // Lines at the partner point that carry the current
                                                                            // line's name are followed from both the Out and In
                                                                            // lists. Each one still unvisited is pushed with the
                                                                            // continuation as its parent.
                                                                            if (lineDatalistInPoint_break[l].lineName == lineName_currentLine)
                                                                            {
                                                                                branchLine1 = kvp.Value.tr.GetObject(lineDatalistInPoint_break[l].id, OpenMode.ForWrite) as Line;
                                                                                if (notvisitedLines_HashSet_ids.Contains(branchLine1.ObjectId))
                                                                                {
                                                                                    BC dd = new BC();
                                                                                    dd.Current = bd3;
                                                                                    dd.currentLine = branchLine1;
                                                                                    ww.Push(dd);
                                                                                }
                                                                            }
                                                                        }
                                                                        // continue skips the generic push step, since the
                                                                        // partner's lines were pushed above and nothing
                                                                        // continues from the break point itself.
                                                                        continue;
                                                                    }
                                                                    else if (childBlockData.Type == "Unit")
                                                                    {
                                                                        // The unit's record takes the section's house and
                                                                        // floor before its frame is looked up.
                                                                        childBlockData.HouseName = sectionList.HouseName;
                                                                        childBlockData.FloorNumber = sectionList.FloorNumber;

                                                                        ContainerRecord currentFrame = new ContainerRecord();
                                                                        // The frame is found by matching its ParentHandle to
                                                                        // the unit's Handle10. Without a frame record
                                                                        // nothing below runs, and the walk continues from
                                                                        // the unit point through the generic step, with the
                                                                        // unit as parent.
                                                                        currentFrame = kvp.Value.unitsList.FirstOrDefault(frame => frame.ParentHandle == childBlockData.Handle10);

                                                                        if (currentFrame != null)
                                                                        {
                                                                            ObjectId lineId = new ObjectId();
                                                                            lineId = rr.currentLine.ObjectId;
                                                                            // lineName is the current line's name read again
                                                                            // from lineDatalist. For a line that has a record,
                                                                            // it equals lineName_currentLine.
                                                                            string lineName = kvp.Value.lineDatalist.FirstOrDefault(lineData => lineData.id == lineId)?.lineName;

                                                                            // The frame polyline is opened ForRead and tested
                                                                            // against the indexed points, so only end points of
                                                                            // this section's lines are candidates.
                                                                            var unitPolyline = (Polyline)kvp.Value.tr.GetObject(currentFrame.ID, OpenMode.ForRead);
                                                                            Line line98 = null;
                                                                            ObjectId id98 = new ObjectId();
                                                                            Point3d point98 = new Point3d();
                                                                            int count98 = 0;

                                                                            // The frame outline is searched for a point where a
                                                                            // line of the same name starts. When one is found,
                                                                            // tracing resumes from inside the cabinet under the
                                                                            // same parent.
                                                                            foreach (var kvp98 in lineFinder.pointToLineMap)
                                                                            {
                                                                                // Получаем Point3d
                                                                                point98 = kvp98.Key;

                                                                                // Проверяем, находится ли точка на рамке шкафа
                                                                                if (IsPointOnPolyline(unitPolyline, point98))
                                                                                {
                                                                                    HashSet<ObjectId> listIdLinesInPoint_frameUnit = new HashSet<ObjectId>();
                                                                                    listIdLinesInPoint_frameUnit = lineFinder.FindLinesByPoint(point98);

                                                                                    List<LineData> listLineDataIdLinesFrameUnitMainPoint = new List<LineData>();
                                                                                    listLineDataIdLinesFrameUnitMainPoint = kvp.Value.lineDatalist
                                                                                    .Where(obj => listIdLinesInPoint_frameUnit.Contains(obj.id))
                                                                                    .ToList();

                                                                                    // The first record at the point with the same name
                                                                                    // is taken. When several same-named lines meet
                                                                                    // there, only that one is tested for starting on the
                                                                                    // frame.
                                                                                    LineData lineDataIdLinesFrameUnitMainPoint = listLineDataIdLinesFrameUnitMainPoint.FirstOrDefault(lineData => lineData.lineName == lineName);

                                                                                    if (lineDataIdLinesFrameUnitMainPoint != null)
                                                                                    {
                                                                                        id98 = lineDataIdLinesFrameUnitMainPoint.id;
                                                                                        line98 = kvp.Value.tr.GetObject(id98, OpenMode.ForRead) as Line;

                                                                                        // Only X and Y are compared, and exactly, so the
                                                                                        // line must start on the frame point in plan. A
                                                                                        // same-named line that ends there is rejected and
                                                                                        // the scan goes on.
                                                                                        if (line98.StartPoint.X == point98.X && line98.StartPoint.Y == point98.Y)
                                                                                        {
                                                                                            break;
                                                                                        }
                                                                                        line98 = null;
                                                                                    }
                                                                                }

                                                                                count98++;
                                                                            }

                                                                            if (line98 != null)
                                                                            {
                                                                                BC dd = new BC();
                                                                                // The line inside the cabinet is pushed with top as
                                                                                // parent, so the unit adds no node when a
                                                                                // continuation is found.
                                                                                dd.Current = top;
                                                                                dd.currentLine = line98;
                                                                                ww.Push(dd);
                                                                                continue;
                                                                            }

                                                                            BlockData unitBlock = new BlockData();

                                                                            string integratedHandle10 = unitBlock.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                            unitBlock = FindInHierarchy(listTrees, integratedHandle10);
                                                                            if (unitBlock == null)
                                                                            {
                                                                                // When no proxy is found, a new unit node is built.
                                                                                // It is keyed by Handle10 plus position name and has
                                                                                // the current line's name as its only LineNames
                                                                                // entry.
                                                                                unitBlock = new BlockData();
                                                                                unitBlock.Type = "Unit";
                                                                                unitBlock.LineNames.Add(lineName_currentLine);
                                                                                unitBlock.ConnectedLines = new List<LineData>();
                                                                                unitBlock.ParentHandle = top.Handle10;
                                                                                unitBlock.Handle10 = childBlockData.Handle10 + childBlockData.Position_name;
                                                                                unitBlock.Handle16 = childBlockData.Handle16;
                                                                                unitBlock.HouseName = sectionList.HouseName;
                                                                                unitBlock.FloorNumber = sectionList.FloorNumber;
                                                                                unitBlock.PositionNumber = childBlockData.PositionNumber;
                                                                                unitBlock.Position_name = childBlockData.Position_name;
                                                                            }
                                                                            if (top.Type == "Unit")
                                                                            {
                                                                                BlockData unitBlockData = new BlockData();

                                                                                string integratedHandle10_2 = top.Handle10 + lineName_currentLine;  // Интегрированное значение Handle

                                                                                unitBlockData = FindInHierarchy(listTrees, integratedHandle10_2);
                                                                                if (unitBlockData != null)
                                                                                {
                                                                                    top = unitBlockData;
                                                                                }
                                                                            }
                                                                            top.Children.Add(unitBlock);
                                                                            ha.Add(unitBlock.Handle10);
                                                                            // The unit node is still added, so the tree shows
                                                                            // the cabinet even though no line continues inside
                                                                            // it. The warning names it by position. A closed drawing has
                                                                            // no document, so the warning goes to the active one.
                                                                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nВ шкафу " + childBlockData.Position_name + " отсутствуют компоненты!");
                                                                            // break leaves the walk from this root line right
                                                                            // after the warning.
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    #region Проверка замыкания на рамку шкафа
                                                                    // The end point is not a block. If it lies on a
                                                                    // cabinet outline, tracing jumps to the cabinet's
                                                                    // attachment point and continues with the unvisited
                                                                    // line of the same name starting there.
                                                                    foreach (ContainerRecord unitrame in kvp.Value.unitsList)
                                                                    {
                                                                        Polyline framePolyline = new Polyline();
                                                                        framePolyline = (Polyline)kvp.Value.tr.GetObject(unitrame.ID, OpenMode.ForRead);
                                                                        // Frames are tried in unitsList order. The first one
                                                                        // that leads to an unvisited same-named line ends
                                                                        // the search.
                                                                        if (IsPointOnPolyline(framePolyline, rr.currentLine.EndPoint))
                                                                        {
                                                                            Point3d attachmentPoint = new Point3d();
                                                                            // The attachment point is the point of the block
                                                                            // whose Handle10 equals the frame's ParentHandle.
                                                                            // Without such a block the default pair comes back
                                                                            // and this frame is skipped.
                                                                            KeyValuePair<Point3d, BlockData> kvp2 = kvp.Value.dictionary_Point_BlockData.FirstOrDefault(kvp1 => kvp1.Value.Handle10 == unitrame.ParentHandle);
                                                                            if (!kvp2.Equals(default(KeyValuePair<Point3d, BlockData>)))
                                                                            {
                                                                                attachmentPoint = kvp2.Key;

                                                                                // These reassign the working lists, so from here on
                                                                                // they describe the attachment point, not the
                                                                                // original end point.
                                                                                listIdLinesInPoint = new HashSet<ObjectId>();
                                                                                listIdLinesInPoint = lineFinder.FindLinesByPoint(attachmentPoint);
                                                                                notVisited_listIdLinesInPoint = new HashSet<ObjectId>(listIdLinesInPoint);
                                                                                notVisited_listIdLinesInPoint.IntersectWith(notvisitedLines_HashSet_ids);

                                                                                notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                                                                                notVisited_listObjectIdLinesInPoint_In = new List<ObjectId>();
                                                                                foreach (ObjectId id in notVisited_listIdLinesInPoint)
                                                                                {
                                                                                    Line line44 = new Line();
                                                                                    line44 = kvp.Value.tr.GetObject(id, OpenMode.ForRead) as Line;
                                                                                    if (line44.StartPoint.IsEqualTo(attachmentPoint))
                                                                                    {
                                                                                        notVisited_listObjectIdLinesInPoint_Out.Add(id);
                                                                                    }
                                                                                    else if (line44.EndPoint.IsEqualTo(attachmentPoint))
                                                                                    {
                                                                                        notVisited_listObjectIdLinesInPoint_In.Add(id);
                                                                                    }
                                                                                }

                                                                                listLineData_Out = new List<LineData>();
                                                                                listLineData_Out = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id)).ToList();
                                                                                listLineData_In = new List<LineData>();
                                                                                listLineData_In = kvp.Value.lineDatalist.Where(obj => notVisited_listObjectIdLinesInPoint_In.Contains(obj.id)).ToList();
                                                                                listLineData_Out = OrderByLineName(listLineData_Out);
                                                                                listLineData_In = OrderByLineName(listLineData_In);

                                                                                listLineData_InAndOut = new List<LineData>();
                                                                                listLineData_InAndOut.AddRange(listLineData_Out);
                                                                                listLineData_InAndOut.AddRange(listLineData_In);

                                                                                LineData lineData_FirstOut = new LineData();
                                                                                List<LineData> listLineData_sameName = listLineData_InAndOut
                                                                                .Where(ld => ld.lineName == lineName_currentLine)
                                                                                .ToList();
                                                                                // countNear counts same-named lines that start
                                                                                // within IsDistanceLessThan of the attachment point.
                                                                                // lineData_FirstOut ends up as the last such line
                                                                                // found.
                                                                                int countNear = 0;
                                                                                foreach (LineData item in listLineData_sameName)
                                                                                {
                                                                                    if (item != null)
                                                                                    {
                                                                                        ObjectId nearId = item.id;
                                                                                        Line lineNear = new Line();
                                                                                        lineNear = kvp.Value.tr.GetObject(nearId, OpenMode.ForRead) as Line;
                                                                                        if (IsDistanceLessThan(lineNear.StartPoint, attachmentPoint))
                                                                                        {
                                                                                            lineData_FirstOut = item;
                                                                                            countNear++;
                                                                                        }
                                                                                    }
                                                                                }

                                                                                // Exactly two same-named lines at the attachment
                                                                                // point with one starting there means a
                                                                                // pass-through, not a fork, so the branching mark is
                                                                                // cleared.
                                                                                if (listLineData_sameName.Count == 2 && countNear == 1)
                                                                                {
                                                                                    top.IsBranching = null;
                                                                                }

                                                                                if (lineData_FirstOut.lineName != null)
                                                                                {
                                                                                    // The found line is moved to the front. If it is
                                                                                    // still unvisited, it is pushed with top as parent,
                                                                                    // so tracing resumes inside the cabinet under the
                                                                                    // same owner.
                                                                                    listLineData_InAndOut.Remove(lineData_FirstOut);
                                                                                    listLineData_InAndOut.Insert(0, lineData_FirstOut);

                                                                                    Line line45 = new Line();
                                                                                    line45 = kvp.Value.tr.GetObject(listLineData_InAndOut[0].id, OpenMode.ForRead) as Line;
                                                                                    if (notvisitedLines_HashSet_ids.Contains(line45.ObjectId))
                                                                                    {
                                                                                        childBlockData = top;
                                                                                        BC currentArrayLine = new BC();
                                                                                        currentArrayLine.Current = childBlockData;
                                                                                        currentArrayLine.currentLine = line45;
                                                                                        ww.Push(currentArrayLine);
                                                                                        // The flag makes the outer loop skip the generic
                                                                                        // handling below, because the jump has already
                                                                                        // pushed the next line.
                                                                                        closedFlag = true;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    #endregion

                                                                    if (closedFlag)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    // These are the names carried by two or more
                                                                    // remaining lines at this point. A junction with the
                                                                    // current name among them is a fork of that line.
                                                                    List<string> linesName_InOut_Masters_BreakesAndClosedTo = listLineData_InAndOut
                                                                    .GroupBy(ld => ld.lineName)                    // группируем по имени
                                                                    .Where(g => g.Count() >= 2)               // оставляем только те, у которых количество >= 2
                                                                    .Select(g => g.Key)                         // получили перечень имен линий
                                                                    .ToList();

                                                                    // A bare junction, where the current line's name
                                                                    // appears on two or more unvisited lines and IsBox
                                                                    // allows a box, becomes a generated "Box" block. That
                                                                    // block is stored in the drawing and added to the tree.
                                                                    bool resultLinesName_InOut_Masters_BreakesAndClosedTo = linesName_InOut_Masters_BreakesAndClosedTo.Contains(lineName_currentLine);
                                                                    if (resultLinesName_InOut_Masters_BreakesAndClosedTo == true && IsBox(rr.currentLine.EndPoint))
                                                                    {
                                                                        var xmlElement = new XmlDocument();  //дата
                                                                        var root = xmlElement.CreateElement("Root");
                                                                        xmlElement.AppendChild(root);

                                                                        XmlNode node_idRoot = root;

                                                                        // Добавляем ID
                                                                        int handle10_BlockData = random10.Next(1, 1000000000);
                                                                        XmlElement idElement = xmlElement.CreateElement("ID");
                                                                        idElement.InnerText = handle10_BlockData.ToString();
                                                                        root.AppendChild(idElement);

                                                                        // Добавляем DwgID
                                                                        XmlElement dwgIDElement = xmlElement.CreateElement("DwgID");
                                                                        // DwgID is written empty and the acronym is fixed to
                                                                        // "XD". The position name is "XD" plus the new
                                                                        // number, for example "XD8".
                                                                        dwgIDElement.InnerText = "";
                                                                        root.AppendChild(dwgIDElement);

                                                                        // Добавляем acronym
                                                                        XmlElement acronym_BlockData_Element = xmlElement.CreateElement("acronym");
                                                                        acronym_BlockData_Element.InnerText = "XD";
                                                                        root.AppendChild(acronym_BlockData_Element);


                                                                        // The new box number is one more than the highest
                                                                        // numeric PositionNumber among existing boxes.
                                                                        // Non-numeric numbers count as 0. For example, boxes
                                                                        // "3" and "7" give 8, and no boxes give 1.
                                                                        var maxValue = kvp.Value.dictionary_Point_BlockData.Values
                                                                                            .Where(b => b.Type == "Box") // фильтруем
                                                                                            .Select(b => int.TryParse(b.PositionNumber, out int parsed) ? parsed : 0) // пробуем преобразовать в число
                                                                                            .DefaultIfEmpty(0).Max(); //макс значение

                                                                        maxValue += 1;


                                                                        XmlElement positionNumber_BlockData_Element = xmlElement.CreateElement("position_number");
                                                                        positionNumber_BlockData_Element.InnerText = maxValue.ToString();
                                                                        root.AppendChild(positionNumber_BlockData_Element);


                                                                        XmlElement positionName_BlockData_Element = xmlElement.CreateElement("position_name");
                                                                        string inputName_positionName_BlockData_Element;
                                                                        inputName_positionName_BlockData_Element = "XD" + maxValue.ToString();
                                                                        positionName_BlockData_Element.InnerText = inputName_positionName_BlockData_Element;
                                                                        root.AppendChild(positionName_BlockData_Element);


                                                                        // OuterXml gives the whole record as one string,
                                                                        // which is stored as a single text value in the
                                                                        // result buffer attached below.
                                                                        string xdata1 = node_idRoot.OuterXml;
                                                                        ResultBuffer rb = new ResultBuffer(
                                                                        new TypedValue((int)DxfCode.Text, xdata1));

                                                                        Point3d isBox = rr.currentLine.EndPoint;

                                                                        // Проверка на наличие Frame без Unit с одной из сторон
                                                                        if (IsBox(isBox))
                                                                        {
                                                                            InsertBoxAtPoint(kvp.Value.doc, kvp.Value.tr, isBox, scale);
                                                                        }

                                                                        // The inserted block is taken as the last entity
                                                                        // created. The XData record is attached to it, so
                                                                        // nothing else may create an entity between the
                                                                        // insert and this call.
                                                                        ObjectId klKonectId99 = Autodesk.AutoCAD.Internal.Utils.EntLast();
                                                                        Handle klKonect99 = klKonectId99.Handle;
                                                                        // The handle from EntLast is looked up in this
                                                                        // drawing's database to get the id that SetXrecord
                                                                        // writes the "Box" record to.
                                                                        ObjectId klKonectD99 = kvp.Value.db.GetObjectId(false, klKonect99, 0);
                                                                        SetXrecord(kvp.Value.db, kvp.Value.tr, klKonectD99, "Box", rb);

                                                                        // The new box record is built in memory after the
                                                                        // drawing entity, and its Handle16 is the inserted
                                                                        // block's handle text.
                                                                        childBlockData = new BlockData();

                                                                        List<LineData> ld_list_box = new List<LineData>();
                                                                        ld_list_box.Insert(0, lineData_currentLine);

                                                                        childBlockData.ConnectedLines = ld_list_box;
                                                                        childBlockData.Type = "Box";
                                                                        childBlockData.Handle16 = klKonect99.ToString();

                                                                        // Handle10 is the decimal form of the new block's
                                                                        // hexadecimal handle, which matches how the other
                                                                        // blocks are keyed.
                                                                        long decimalValue_box = Convert.ToInt64(klKonect99.ToString(), 16);
                                                                        childBlockData.ParentHandle = top.ParentHandle;
                                                                        childBlockData.Handle10 = decimalValue_box.ToString();

                                                                        childBlockData.PositionNumber = maxValue.ToString();
                                                                        childBlockData.Position_name = inputName_positionName_BlockData_Element;

                                                                        // LineNames lists every line remaining at the
                                                                        // junction, so the walk continues along all of them
                                                                        // from the box.
                                                                        childBlockData.LineNames = listLineData_InAndOut.Select(d => d.lineName).ToList();

                                                                        List<string> completedBoxNames = new List<string>();
                                                                        completedBoxNames = childBlockData.LineNames.Distinct().ToList();
                                                                        childBlockData.LineName = string.Join(";", completedBoxNames);

                                                                        top.Children.Add(childBlockData);
                                                                        ha.Add(childBlockData.Handle10);
                                                                        // The point is mapped to the new box, so a later
                                                                        // arrival at the same junction finds a box and takes
                                                                        // the box branch above.
                                                                        kvp.Value.dictionary_Point_BlockData[rr.currentLine.EndPoint] = childBlockData; // Обновляем информацию в привязанных линиях
                                                                    }
                                                                    else
                                                                    {
                                                                        // A junction that is not a fork of the current line,
                                                                        // or one where IsBox refuses a box, is passed
                                                                        // through with top as owner.
                                                                        childBlockData = top;
                                                                    }
                                                                }

                                                                // Оставляем только линии текущего блока и ставим первой линию с текущим именем
                                                                List<LineData> filteredLineData = new List<LineData>();
                                                                List<string> completedChildNames = new List<string>();
                                                                completedChildNames = childBlockData.LineNames.Distinct().ToList();
                                                                // Only lines whose names the chosen block carries
                                                                // are followed on. Lines of other systems at the
                                                                // same point stay unvisited for their own trees.
                                                                filteredLineData = listLineData_InAndOut.Where(item => childBlockData.LineNames.Contains(item.lineName)).ToList();
                                                                listLineData_InAndOut.Clear();
                                                                listLineData_InAndOut.AddRange(filteredLineData);

                                                                // Same-named lines are moved to the front one at a
                                                                // time. Each goes to index 0, so the last one
                                                                // processed ends up first and is popped first.
                                                                List<LineData> sameNameLineData = new List<LineData>();
                                                                sameNameLineData = listLineData_InAndOut.Where(item => item.lineName == lineName_currentLine).ToList();
                                                                if (sameNameLineData.Count() > 0)
                                                                {
                                                                    Line lineSameName = new Line();
                                                                    foreach (LineData item in sameNameLineData)
                                                                    {
                                                                        if (item != null)
                                                                        {
                                                                            lineSameName = kvp.Value.tr.GetObject(item.id, OpenMode.ForRead) as Line;
                                                                            if (lineSameName.StartPoint.IsEqualTo(rr.currentLine.EndPoint))
                                                                            {
                                                                                listLineData_InAndOut.Remove(item);
                                                                                listLineData_InAndOut.Insert(0, item);
                                                                            }
                                                                            else
                                                                            {
                                                                                listLineData_InAndOut.Remove(item);
                                                                                listLineData_InAndOut.Insert(0, item);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (listLineData_InAndOut.Count() > 0)
                                                                {
                                                                    string nextOtherLinename = listLineData_InAndOut.First().lineName;
                                                                    sameNameLineData = listLineData_InAndOut.Where(item => item.lineName == nextOtherLinename).ToList();
                                                                    Line lineOtherName = new Line();
                                                                    foreach (LineData item in sameNameLineData)
                                                                    {
                                                                        if (item != null)
                                                                        {
                                                                            lineOtherName = kvp.Value.tr.GetObject(item.id, OpenMode.ForRead) as Line;
                                                                            if (lineOtherName.StartPoint.IsEqualTo(rr.currentLine.EndPoint))
                                                                            {
                                                                                listLineData_InAndOut.Remove(item);
                                                                                listLineData_InAndOut.Insert(0, item);
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                Line line46 = new Line();
                                                                if (listLineData_InAndOut != null || listLineData_InAndOut.Count != 0)
                                                                {
                                                                    // colLevel starts at the end point and is replaced
                                                                    // by the probe result. Only whether it differs from
                                                                    // the start matters.
                                                                    Point3d colLevel = new Point3d(rr.currentLine.EndPoint.X, rr.currentLine.EndPoint.Y, rr.currentLine.EndPoint.Z);
                                                                    // Lines are pushed from the end of the list
                                                                    // backwards, so the first entry, the same-named line
                                                                    // moved to the front above, is popped first.
                                                                    for (int l = listLineData_InAndOut.Count - 1; l >= 0; l--)
                                                                    {
                                                                        line46 = kvp.Value.tr.GetObject(listLineData_InAndOut[l].id, OpenMode.ForRead) as Line;
                                                                        // Only unvisited lines that start here are pushed.
                                                                        // Lines ending here were counted for names but are
                                                                        // not walked from this point.
                                                                        if (notvisitedLines_HashSet_ids.Contains(line46.ObjectId) && line46.StartPoint == rr.currentLine.EndPoint)
                                                                        {
                                                                            // The probe is skipped when fewer than two lines
                                                                            // remain, since one line cannot share its name with
                                                                            // another.
                                                                            if (listLineData_InAndOut.Count >= 2)
                                                                            {
                                                                                var linesNameWithCount = listLineData_InAndOut
                                                                                .GroupBy(ld => ld.lineName)
                                                                                .Where(g => g.Count() >= 2)
                                                                                .Select(g => g.Key);        // получили перечень имен линий

                                                                                bool resultLinesWithCount = linesNameWithCount.Contains(listLineData_InAndOut[l].lineName);
                                                                                // The DFS probe runs on a copy of the unvisited set,
                                                                                // so it can mark lines without consuming them. A
                                                                                // result different from the start point means the
                                                                                // same-named line forks, and the block is marked as
                                                                                // branching by that line's handle.
                                                                                if (resultLinesWithCount && string.IsNullOrEmpty(childBlockData.IsBranching))
                                                                                {
                                                                                    HashSet<ObjectId> notvisitedLinesiIds3 = new HashSet<ObjectId>(notvisitedLines_HashSet_ids);

                                                                                    Point3d start3 = new Point3d
                                                                                    (
                                                                                        rr.currentLine.EndPoint.X,
                                                                                        rr.currentLine.EndPoint.Y,
                                                                                        rr.currentLine.EndPoint.Z
                                                                                    );
                                                                                    Point3d? result3 = DFS2(kvp.Value, start3, line46, listLineData_InAndOut[l].lineName, notvisitedLinesiIds3);
                                                                                    if (result3.HasValue)
                                                                                    {
                                                                                        colLevel = result3.Value;
                                                                                        if (start3 != colLevel)
                                                                                        {
                                                                                            childBlockData.IsBranching = listLineData_InAndOut[l].id.Handle.ToString();
                                                                                        }
                                                                                    }

                                                                                    notvisitedLinesiIds3.Clear();
                                                                                }
                                                                            }
                                                                            // Each entry carries childBlockData as parent: the
                                                                            // new child, the box, the proxy, or top when the
                                                                            // point was passed through.
                                                                            BC currentArrayLine = new BC();
                                                                            currentArrayLine.Current = childBlockData;
                                                                            currentArrayLine.currentLine = line46;
                                                                            ww.Push(currentArrayLine);
                                                                        }
                                                                    }
                                                                }

                                                                count_BFS++;
                                                                // This caps a single root walk at 300000 steps,
                                                                // after which it stops even if lines remain
                                                                // unvisited.
                                                                if (count_BFS == 300000)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }   // Цикл перебора точек на обработку


                            // After all roots are walked, the children are reordered by
                            // SortChildrenInHierarchy_LastCloseTo and then by
                            // SortChildrenInHierarchy_LastARK_stack. The second call works on the
                            // result of the first.
                            SortChildrenInHierarchy_LastCloseTo(listTrees);
                            SortChildrenInHierarchy_LastARK_stack(listTrees);


                            string inSection = sectionList.HouseName;
                            int inFloorNumber = sectionList.FloorNumber;
                            // x_or_y gives IsDrawBorder the coordinate along which pages are
                            // stacked in the current direction.
                            double x_or_y;

                            if (Globals.ReportDirectionRight)
                            {
                                x_or_y = originPoint.X;
                            }
                            else
                            {
                                x_or_y = insertionPoint.Y;
                            }


                            // IsDrawBorder receives the sheet size divided back by scale, which
                            // equals MaxX and MaxY. Its Interval result supplies Index and End
                            // below, and a null result skips the page check.
                            Interval transport1 = IsDrawBorder(CURDB, CURTR, x_or_y, inSection, inFloorNumber, LayoutX / scale, LayoutY / scale, ref objectIdsPoints);

                            if (transport1 != null)
                            {
                                double difFloor;
                                // The first page reserves more room (70 against 30) before a new
                                // section. If the space left to the page end is smaller, the
                                // section starts on the next page.
                                if (transport1.Index == 1)
                                {
                                    // For example, with PageOffset 20 at scale 1 the first page
                                    // needs 90 units left, and later pages need 50.
                                    difFloor = 70 * scale + Globals.PageOffset * scale;
                                }
                                else
                                {
                                    difFloor = 30 * scale + Globals.PageOffset * scale;
                                }

                                double end;
                                if (Globals.ReportDirectionRight)
                                {
                                    // Moving right, the page end lies one LayoutY plus the offset
                                    // below pointUser. Moving down, it is the End of the returned
                                    // interval.
                                    end = pointUser.Y - LayoutY - Globals.PageOffset * scale;
                                }
                                else
                                {
                                    end = (double)transport1.End;
                                }

                                if (Globals.ReportDirectionRight)
                                {
                                    // Math.Abs measures the space left between the insertion point
                                    // and the page end. Below the threshold, the section moves to
                                    // a new page.
                                    if (Math.Abs(end - insertionPoint.Y) < difFloor)
                                    {
                                        // Moving right starts the section at the top of the next
                                        // page. The origin never moves left of the furthest page
                                        // already used.
                                        bl_x = bl_x + LayoutX + Globals.PageOffset * scale;
                                        // bl_x moves one page step right of its last value, and
                                        // bl_y restarts one block row below the top of the sheet
                                        // row.
                                        bl_y = pointUser.Y - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                                        double intervalStart = 0;
                                        double intervalEnd = 0;
                                        int intervalIndex = 0;
                                        // GetInterval returns the start, end and index of the page
                                        // holding X. Only the start is used, to place the origin
                                        // 50 units inside that page.
                                        var interval_current = GetInterval(insertionPoint.X);
                                        intervalStart = interval_current.Item1;
                                        intervalEnd = interval_current.Item2;
                                        intervalIndex = interval_current.Item3;

                                        Point3d originPoint_new = new Point3d(intervalStart + 50 * scale, originPoint.Y, originPoint.Z);
                                        if (originPoint_new.X > originPointMaxX)
                                        {
                                            originPointMaxX = originPoint_new.X;
                                            originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                        }
                                        else if (originPoint_new.X <= originPointMaxX)
                                        {
                                            originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                        }
                                        // maxPositionY is reset to the new top because nothing has
                                        // been drawn on the new page yet.
                                        maxPositionY = insertionPoint.Y;
                                    }
                                }
                                else
                                {
                                    if (Math.Abs(end - insertionPoint.Y) < difFloor)
                                    {
                                        // Moving down, the section starts one block row, 20 units
                                        // at scale 1, below the interval End.
                                        bl_y = transport1.End - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        if (insertionPoint.Y <= maxPositionY)
                                        {
                                            // The check keeps maxPositionY at the lowest Y seen; a
                                            // higher insertion point leaves it unchanged.
                                            maxPositionY = insertionPoint.Y;
                                        }
                                    }
                                }
                            }


                            if (sectionList.HouseName != null)
                            {
                                // The house and floor labels go into the active drawing, rotated
                                // 90 degrees, 26 and 21.5 units left of the origin and 14 units
                                // above the insertion point. A null house name skips only the
                                // house label.
                                mytext(CURDB, CURTR, sectionList.HouseName, originPoint.X - 26 * scale, insertionPoint.Y + 14 * scale, 90.0, 3.0 * scale, 7, "right", "0");
                            }

                            mytext(CURDB, CURTR, "этаж " + sectionList.FloorNumber.ToString(), originPoint.X - 21.5 * scale, insertionPoint.Y + 14 * scale, 90.0, 3.0 * scale, 7, "right", "0");


                            // bl_x and bl_y are shared fields. bl_y is lowered one block row below
                            // the insertion point before printing.
                            bl_x = insertionPoint.X;
                            bl_y = insertionPoint.Y;

                            bl_y -= distanceBetweenBlocks_y;
                            // Запись в чертеж ветвей схемы начиная с ВРУ1 и тд.
                            int uz = 1;

                            // The section's trees are printed into the active drawing, even when
                            // they were traced from another drawing, starting at insertionPoint.
                            // objectIdsPoints is passed by reference so the call can extend it.
                            PrintBlockTreeStack(CURDB, CURTR, kvp.Value, listTrees, insertionPoint, ref uz, ref objectIdsPoints);


                            string houseName2 = sectionList.HouseName;
                            int floorNumber2 = sectionList.FloorNumber;
                            double x_or_y2;
                            if (Globals.ReportDirectionRight)
                            {
                                x_or_y2 = originPoint.X;
                                // In both directions the insertion point drops to maxPositionY, so
                                // the checks after printing measure from that level.
                                insertionPoint = new Point3d(insertionPoint.X, maxPositionY, insertionPoint.Z);
                            }
                            else
                            {
                                insertionPoint = new Point3d(insertionPoint.X, maxPositionY, insertionPoint.Z);
                                x_or_y2 = insertionPoint.Y;
                            }
                            // The border check is repeated after printing, from the lowered
                            // insertion point and with the stricter thresholds below.
                            Interval transport99 = IsDrawBorder(CURDB, CURTR, x_or_y2, houseName2, floorNumber2, LayoutX / scale, LayoutY / scale, ref objectIdsPoints);


                            if (transport99 != null)
                            {

                                double difFloor;
                                // After drawing, the stricter thresholds (90 for the first page,
                                // 70 for others) decide whether the next section moves to a new
                                // page.
                                if (transport99.Index == 1)
                                {
                                    difFloor = 90 * scale + Globals.PageOffset * scale;
                                }
                                else
                                {
                                    difFloor = 70 * scale + Globals.PageOffset * scale;
                                }

                                double end99;
                                if (Globals.ReportDirectionRight)
                                {
                                    end99 = pointUser.Y - LayoutY - Globals.PageOffset * scale;
                                }
                                else
                                {
                                    end99 = (double)transport99.End;
                                }

                                // For example, with PageOffset 20 at scale 1, a later page with 60
                                // units left forces a new page, since 60 is below 90.
                                if (Math.Abs(end99 - insertionPoint.Y) < difFloor)
                                {
                                    if (Globals.ReportDirectionRight)
                                    {
                                        // Переход на следующий лист
                                        bl_x = originPoint.X + LayoutX + Globals.PageOffset * scale;
                                        // The next page starts 5 units below the top, with its
                                        // origin 20 units below the top, one page step right of
                                        // the current origin.
                                        bl_y = pointUser.Y - 5 * scale;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        originPoint = new Point3d(originPoint.X + LayoutX + Globals.PageOffset * scale, pointUser.Y - 20 * scale, insertionPoint.Z);
                                        maxPositionY = insertionPoint.Y;
                                    }
                                    else
                                    {
                                        // Moving down, the next section starts 5 units below the
                                        // End of the current interval.
                                        bl_y = transport99.End - 5 * scale;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        if (insertionPoint.Y <= maxPositionY)
                                        {
                                            maxPositionY = insertionPoint.Y;
                                        }
                                    }
                                }
                                else if (kvp.Value.sectionList.Count > 0)
                                {
                                    if (Globals.ReportDirectionRight)
                                    {
                                        // The current page's start and index come from the
                                        // insertion point's X. The interval end is not needed
                                        // here.
                                        var interval_transport7 = GetInterval(insertionPoint.X);
                                        double interval_transport7Start = interval_transport7.Item1;
                                        int interval_transport7Index = interval_transport7.Item3;

                                        // When drawing already reached a later page than the
                                        // current one, the next section continues on that page at
                                        // the same offset within it, below its lowest drawn point.
                                        var vertikalLevel = GetIntervalByPage(maxPage);
                                        double vertikalLevelStart = vertikalLevel.Item1;

                                        if (maxPage > interval_transport7Index)
                                        {
                                            // currentPage_xLength is the insertion point's offset
                                            // from its page start, and it is reapplied on maxPage.
                                            // For example, page start 0 with X 70, and maxPage
                                            // starting at 880, gives X 950.
                                            double currentPage_xLength = insertionPoint.X - interval_transport7Start;

                                            // GetMaxPositionYOnPage supplies the lowest used Y on
                                            // that page, and the section starts one block row
                                            // below it.
                                            maxPositionY = GetMaxPositionYOnPage(maxPage);

                                            bl_x = vertikalLevelStart + currentPage_xLength;
                                            bl_y = maxPositionY - distanceBetweenBlocks_y;

                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                            originPoint = new Point3d(vertikalLevelStart + 50 * scale, originPoint.Y, originPoint.Z);
                                        }
                                        else
                                        {
                                            // On the same page, the next section starts one block
                                            // row below the lowest drawn point.
                                            bl_y = maxPositionY - distanceBetweenBlocks_y;
                                            maxPositionY = bl_y;
                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        }
                                    }
                                    else
                                    {
                                        // Moving down, the next section starts one block row below
                                        // the lowest drawn point, at the current bl_x.
                                        insertionPoint = new Point3d(bl_x, maxPositionY - distanceBetweenBlocks_y, insertionPoint.Z);
                                    }

                                    // A horizontal divider separates sections drawn on the same
                                    // page.
                                    myline(CURDB, CURTR, new Point3d(originPoint.X - 30 * scale, insertionPoint.Y, originPoint.Z),
                                    new Point3d(originPoint.X + LayoutX - 55 * scale, insertionPoint.Y, originPoint.Z), 7);
                                    if (insertionPoint.Y <= maxPositionY)
                                    {
                                        maxPositionY = insertionPoint.Y;
                                    }
                                }
                            }


                            if (Globals.ReportDirectionRight)
                            {
                                // Each section leaves a gap of 15 units below the previous. The
                                // step after the last section of a drawing undoes it, so the next
                                // drawing starts without an extra gap.
                                insertionPoint = new Point3d(originPoint.X, insertionPoint.Y - 15 * scale, originPoint_test.Z);
                            }
                            else
                            {
                                insertionPoint = new Point3d(originPoint_test.X, insertionPoint.Y - 15 * scale, originPoint_test.Z);
                            }
                            progressForm.Close();
                        }
                    }
                }

                if (Globals.ReportDirectionRight)
                {
                    insertionPoint = new Point3d(originPoint.X, insertionPoint.Y + 15 * scale, originPoint_test.Z);
                }
                else
                {
                    insertionPoint = new Point3d(originPoint_test.X, insertionPoint.Y + 15 * scale, originPoint_test.Z);
                }
                #endregion


            }// Конец цикла выбора dwg

            // This second reversal restores the directions flipped before the traversal. It must
            // run before the non-active drawings are committed and saved below, or they are stored
            // reversed.
            foreach (var item in dict_dwgBC) { ReverseAllLines(item.Value.db, item.Value.tr); }

            // Обводка шкафов контуром
            if (showShkaf && !Globals.ReportDirectionRight)
            {
                int colorIndex = 3;
                foreach (var item in dict_dwgBC)
                {

                    foreach (ContainerRecord item2 in item.Value.unitsList)
                    {
                        // unitExist holds the Handle10 of every block whose point lies inside this
                        // frame in its source drawing.
                        HashSet<string> unitExist = new HashSet<string>();
                        Polyline polylineTemp = new Polyline();
                        polylineTemp = (Polyline)item.Value.tr.GetObject(item2.ID, OpenMode.ForRead);

                        // Every block point of the drawing is tested, not only those of one
                        // section, so a block inside the frame is counted whatever section it
                        // belongs to.
                        foreach (var kvp89 in item.Value.dictionary_Point_BlockData)
                        {
                            if (IsPoitInsidePolyline(polylineTemp, kvp89.Key) == true)
                            {
                                unitExist.Add(kvp89.Value.Handle10);
                            }
                        }


                        List<Point3d> unitExist_point3d = new List<Point3d>();
                        List<Point3d> lackOfUnit_point3d = new List<Point3d>();

                        // Every printed schema point is sorted into inside or outside this cabinet
                        // by its Handle10 key, and both groups go to the contour creator.
                        foreach (var kvp90 in shema_Handle10_Point)
                        {
                            if (unitExist.Contains(kvp90.Key))
                            {
                                unitExist_point3d.Add(kvp90.Value);
                            }
                            else
                            {
                                lackOfUnit_point3d.Add(kvp90.Value);
                            }
                        }


                        // Each point becomes a square of four corners 9 units from its centre, 18
                        // by 18 at scale 1. The corners are listed top-left, bottom-left,
                        // bottom-right, top-right.
                        List<Point2d> pointsFrameUnitExist2 = new List<Point2d>();
                        foreach (Point3d frameUnitExist_point3d in unitExist_point3d)
                        {
                            // Добавление дополнительных точек
                            pointsFrameUnitExist2.Add(new Point2d(frameUnitExist_point3d.X - 9 * scale, frameUnitExist_point3d.Y + 9 * scale)); // Слева сверху
                            pointsFrameUnitExist2.Add(new Point2d(frameUnitExist_point3d.X - 9 * scale, frameUnitExist_point3d.Y - 9 * scale)); // Слева снизу
                            pointsFrameUnitExist2.Add(new Point2d(frameUnitExist_point3d.X + 9 * scale, frameUnitExist_point3d.Y - 9 * scale)); // Справа снизу
                            pointsFrameUnitExist2.Add(new Point2d(frameUnitExist_point3d.X + 9 * scale, frameUnitExist_point3d.Y + 9 * scale)); // Справа сверху
                        }

                        List<Point2d> pointsFrameUnitLack2 = new List<Point2d>();
                        foreach (Point3d frameUnitLack_point3d in lackOfUnit_point3d)
                        {
                            // Добавление дополнительных точек
                            pointsFrameUnitLack2.Add(new Point2d(frameUnitLack_point3d.X - 9 * scale, frameUnitLack_point3d.Y + 9 * scale)); // Слева сверху
                            pointsFrameUnitLack2.Add(new Point2d(frameUnitLack_point3d.X - 9 * scale, frameUnitLack_point3d.Y - 9 * scale)); // Слева снизу
                            pointsFrameUnitLack2.Add(new Point2d(frameUnitLack_point3d.X + 9 * scale, frameUnitLack_point3d.Y - 9 * scale)); // Справа снизу
                            pointsFrameUnitLack2.Add(new Point2d(frameUnitLack_point3d.X + 9 * scale, frameUnitLack_point3d.Y + 9 * scale)); // Справа сверху
                        }

                        // Вызов класса для создания контура
                        ContourCreator contourCreator = new ContourCreator();
                        // The contours are built in the active drawing from both corner lists in
                        // the current colour, then labelled at their top-left corner.
                        List<Polyline> contours = contourCreator.Create(CURDB, CURTR, pointsFrameUnitExist2, pointsFrameUnitLack2, colorIndex);

                        // Вывод полилиний контура на экран
                        if (contours.Count > 0)
                        {
                            for (int k = 0; k < contours.Count; k++)
                            {
                                Polyline contour = contours[k];

                                // Создаем список точек контура
                                List<Point2d> rectanglePoints = new List<Point2d>();

                                for (int l = 0; l < contour.NumberOfVertices; l++)
                                {
                                    for (int i = 0; i < contour.NumberOfVertices; i++)
                                    {
                                        rectanglePoints.Add(contour.GetPoint2dAt(i));
                                    }
                                }

                                // Ищем левую верхнюю точку
                                Point2d topLeftPoint = new Point2d();
                                // FindTopLeftPoint picks the label anchor from the collected
                                // contour vertices.
                                topLeftPoint = FindTopLeftPoint(rectanglePoints);
                                // The first contour of a cabinet is labelled with its name. Each
                                // further piece, split by the layout, gets the continuation
                                // suffix.
                                if (k == 0)
                                {
                                    mytext(CURDB, CURTR, item2.PositName, topLeftPoint.X, topLeftPoint.Y, 0, 3.0 * scale, colorIndex, "left", "0");
                                }
                                else
                                {
                                    mytext(CURDB, CURTR, item2.PositName + "(продолжение)", topLeftPoint.X, topLeftPoint.Y, 0, 3.0 * scale, colorIndex, "left", "0");
                                }
                            }

                            // The color advances only for cabinets that produced a contour, so
                            // neighbouring outlines differ.
                            colorIndex++;
                        }


                    }
                }
            }


            #region Формирование перечня листов
            if (showList == true)
            {
                string listSheet = "";

                // Any format outside A0 to A4 leaves the size empty in the plot style name.
                switch (format)
                {
                    case "Формат A0":
                        listSheet = "A0";
                        break;
                    case "Формат A1":
                        listSheet = "A1";
                        break;
                    case "Формат A2":
                        listSheet = "A2";
                        break;
                    case "Формат A3":
                        listSheet = "A3";
                        break;
                    case "Формат A4":
                        listSheet = "A4";
                        break;
                }



                // There is one SheetData per processed interval, in the order of the intervals
                // list. Each covers a full page rectangle from its top-left to its bottom-right
                // corner.
                foreach (var block_interval in intervals)
                {
                    SheetData sheetData = new SheetData();

                    Point3d pintOne;
                    Point3d pintTwo;

                    if (Globals.ReportDirectionRight)
                    {
                        // Рассчитываем координаты для вставки
                        pintOne = new Point3d(block_interval.Start, pointUser.Y, 0.0);
                        // Moving right, pages share the top edge pointUser.Y and start at the
                        // interval start. Moving down, they share pointUser.X, and the interval
                        // start is their top edge.
                        pintTwo = new Point3d(block_interval.Start + LayoutX, pointUser.Y - LayoutY, 0.0);
                    }
                    else
                    {
                        // Рассчитываем координаты для вставки
                        pintOne = new Point3d(pointUser.X, block_interval.Start, 0.0);
                        pintTwo = new Point3d(pointUser.X + LayoutX, block_interval.Start - LayoutY, 0.0);
                    }


                    // Only page intervals marked processed become sheets, so empty pages are not
                    // listed. Sheet names follow the interval index.
                    if (block_interval.IsProcessed == true)
                    {
                        // For example, interval index 3 gives the sheet name "СС3".
                        sheetData.SheetName = "СС" + (block_interval.Index).ToString();
                        // The plot style name puts the height before the width. For example, A3
                        // with MaxX 420 and MaxY 297 gives
                        // "ISO_full_bleed_A3_(297.00_x_420.00_MM)".
                        sheetData.PlotStyle = "ISO_full_bleed_" + listSheet + "_(" + MaxY.ToString() + ".00_x_" + MaxX.ToString() + ".00_MM)";
                        sheetData.ModelPointStart = pintOne;
                        sheetData.ModelPointEnd = pintTwo;



                        listSheetData.Add(sheetData);
                    }

                }

            }


            #endregion


            if (idsPolylines.Count > 0)
            {
                // The draw order is changed in the active drawing, so idsPolylines is expected to
                // hold ids from that drawing.
                BlockTable bt = (BlockTable)CURTR.GetObject(CURDB.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)CURTR.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                DrawOrderTable dot = (DrawOrderTable)CURTR.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                // The collected polylines are sent to the bottom of the draw order so the schema
                // text and blocks stay visible above them.
                dot.MoveToBottom(idsPolylines);
            }

            foreach (var item in dict_dwgBC)
            {
                // The active drawing's transaction belongs to the caller. Only the other opened
                // drawings are committed and saved into the project folder here.
                if (item.Value.tr != CURTR)
                {
                    // Each other drawing is committed after the second reversal, saved into the
                    // project Dwg folder under its dictionary key, and then its document lock is
                    // released.
                    item.Value.tr.Commit();
                    item.Value.db.SaveAs(Globals.project_path + "\\Dwg\\" + item.Key, true, Globals.DwgVersionTelrovex, item.Value.db.SecurityParameters);
                    // The null-conditional call skips drawings whose docLock is null.
                    item.Value.docLock?.Dispose();
                }

            }

            Application.SetSystemVariable("DYNMODE", curdyn);
            Application.SetSystemVariable("SELECTIONCYCLING", curSelectCycling);

            // objectIdsPoints is the local list extended through ref by the border and printing
            // helpers. The other two lists are the shared fields reset near the start.
            return (objectIdsBlocks, objectIdsPlylines, objectIdsPoints, listSheetData);
        }
    }
}
