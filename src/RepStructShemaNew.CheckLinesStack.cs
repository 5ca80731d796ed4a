/*
 * Walks connected lines in one or more drawings depth-first, following a single line name from
 * line to line and across riser, break and unit blocks. CheckLinesStack pops lines from an
 * explicit stack and processes each line only once, using the not-visited record of its DwgBC. For
 * each line it pushes the not-visited lines that continue it, reversing a pushed line whose start
 * is not on the shared point, so only a popped line's end point is ever examined. It shares static
 * state with the rest of the partial class: the debug counter num, the scale factor, and the
 * explorePoints queue, which receives points where lines of different names meet. The transaction
 * in each DwgBC must stay open for the whole walk, because lines are opened for write and reversed
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using a = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Colors;
using System.Security.Policy;
using static TelroVex.RepStructShemaNew;

namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Runs until the stack is empty or the loop cap is reached, and returns nothing. Its
        /// effects are visited-set removals, reversed lines in the drawings, points queued in
        /// explorePoints and, in debug mode, labels and arrows on the debug layer. progressForm10
        /// receives the remaining unvisited total each time a new line is visited.
        /// </summary>
        private static void CheckLinesStack(LineWithDwgBC lineWithDwgBC, ProgressForm progressForm10)
        {
            // An explicit stack rather than recursion, so long chains of lines do not deepen the
            // call stack; the last line pushed for a point is the first one followed.
            Stack<LineWithDwgBC> stackLinesForCheck = new Stack<LineWithDwgBC>();
            stackLinesForCheck.Push(lineWithDwgBC);

            // Counts iterations that reach the end of the loop body; iterations that pop an
            // already visited line, or that leave through continue, do not advance it.
            int countLoop = 1;
            while (stackLinesForCheck.Count > 0)
            {
                // Set when a riser, break or unit-frame jump has pushed its continuation; it stops
                // the inner loops and makes the outer loop skip the ordinary continuation at the
                // end point.
                bool isFindContinueLine = false;

                LineWithDwgBC currentLineWithDwgBC = new LineWithDwgBC();

                currentLineWithDwgBC = stackLinesForCheck.Pop();
                // The same line can be pushed more than once before it is popped, for instance
                // from two points or two branches; this check makes every later pop of it do
                // nothing, so each line is processed once.
                if (ContainsObjectIdInNotvisitedLinesListDwgBC(currentLineWithDwgBC.DwgBC, currentLineWithDwgBC.Line.ObjectId))
                {
                    // Marking the line visited before any neighbour search is what keeps the walk
                    // from coming back to it from its own end point or from a later branch.
                    RemoveObjectIdFromNotvisitedLinesListDwgBC(currentLineWithDwgBC.DwgBC, currentLineWithDwgBC.Line.ObjectId);
                    // The value shown is whatever GetTotalUnvisitedCount returns right after this
                    // removal, so the bar reflects lines still left across the data it counts.
                    progressForm10.UpdateProgress(GetTotalUnvisitedCount());

                    // In debug mode, each visited line gets a label at its midpoint on the debug
                    // layer, made of the running counter and the line's handle joined by a hyphen;
                    // for example num 10 and handle 2A4 give the text 10-2A4.
                    Handle handle = currentLineWithDwgBC.Line.ObjectId.Handle;
                    string hd1 = num.ToString();
                    string hd2 = handle.ToString();
                    if (XmlUtils.IsDebugMode())
                        mytext(currentLineWithDwgBC.DwgBC.db, currentLineWithDwgBC.DwgBC.tr, hd1 + "-" + hd2, (currentLineWithDwgBC.Line.StartPoint.X + currentLineWithDwgBC.Line.EndPoint.X) / 2, ((currentLineWithDwgBC.Line.StartPoint.Y + currentLineWithDwgBC.Line.EndPoint.Y) / 2), 0, 100, 3, "right", "BC-ОТЛАДКА");

                    // num grows whether or not debug mode is on, so labels number lines in
                    // visiting order, and the count carries on across calls because num is shared.
                    num++;
                    Point3d endPoint = new Point3d();


                    // Unit vector pointing from the end back towards the start; the Length check
                    // skips normalizing a zero vector, so for a zero-length line the arrow point
                    // below equals the end point.
                    Vector3d direction = currentLineWithDwgBC.Line.StartPoint - currentLineWithDwgBC.Line.EndPoint;
                    if (direction.Length > 0)
                    {
                        direction = direction.GetNormal();
                    }

                    // A point 3 * scale units back along the line from its end: for a line from
                    // (0,0) to (10,0) with scale 1, the direction is (-1,0) and the point is
                    // (7,0).
                    endPoint = currentLineWithDwgBC.Line.EndPoint + direction * 3 * scale;
                    // The colour is built on every pass; only the drawing of the arrow, between
                    // the point above and the end point, depends on debug mode, and it shows the
                    // direction the walk gave the line.
                    Color color = Color.FromColorIndex(ColorMethod.ByAci, 3);
                    if (XmlUtils.IsDebugMode())
                        draw_polyline_arrow(currentLineWithDwgBC.DwgBC.db, currentLineWithDwgBC.DwgBC.tr, endPoint, currentLineWithDwgBC.Line.EndPoint, color, "BC-ОТЛАДКА");

                    
                    LineData currentLine = new LineData();

                    // The LineData record is found by ObjectId in the current drawing's list; its
                    // name drives every matching decision below.
                    currentLine = currentLineWithDwgBC.DwgBC.lineDatalist.FirstOrDefault(ld => ld.id == currentLineWithDwgBC.Line.ObjectId);
                    string lineName_currentLine = currentLine.lineName;
                    string type_currentLine = currentLine.type;

                    var hashSetObjectIdLinesInPoint = new HashSet<ObjectId>();
                    // All lines the finder reports at the end point, visited or not, including the
                    // current line itself.
                    hashSetObjectIdLinesInPoint = currentLineWithDwgBC.DwgBC.lineFinderAll.FindLinesByPoint(currentLineWithDwgBC.Line.EndPoint);

                    HashSet<ObjectId> notvisited_hashSetObjectIdLinesInPoint = new HashSet<ObjectId>(hashSetObjectIdLinesInPoint);
                    // Keeping only not-visited ids means lines already followed are never offered
                    // again from this point.
                    notvisited_hashSetObjectIdLinesInPoint.IntersectWith(currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll);
                    List<ObjectId> notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                    List<ObjectId> notVisited_listObjectIdLinesInPoint_In = new List<ObjectId>();
                    // Splits neighbours by which end touches the point: Out lines already start
                    // there, In lines end there and will need reversing; a line found here with
                    // neither end on the point goes into neither list.
                    foreach (var item in notvisited_hashSetObjectIdLinesInPoint)
                    {
                        Line checkItemLine = new Line();
                        checkItemLine = currentLineWithDwgBC.DwgBC.tr.GetObject(item, OpenMode.ForRead) as Line;

                        if (checkItemLine.StartPoint.IsEqualTo(currentLineWithDwgBC.Line.EndPoint))
                        {
                            notVisited_listObjectIdLinesInPoint_Out.Add(item);
                        }
                        else
                        {
                            if (checkItemLine.EndPoint.IsEqualTo(currentLineWithDwgBC.Line.EndPoint))
                            {
                                notVisited_listObjectIdLinesInPoint_In.Add(item);
                            }
                        }
                    }
                    // Records are taken from lineDatalist, so an id with no LineData entry drops
                    // out at this step.
                    List<LineData> listLineDatasOut = new List<LineData>();
                    listLineDatasOut = currentLineWithDwgBC.DwgBC.lineDatalist
                                           .Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id)).ToList();
                    List<LineData> listLineDatasIn = new List<LineData>();
                    listLineDatasIn = currentLineWithDwgBC.DwgBC.lineDatalist
                                           .Where(obj => notVisited_listObjectIdLinesInPoint_In.Contains(obj.id)).ToList();

                    // Each group is ordered by OrderByLineName, and Out lines come before In
                    // lines; that order decides which neighbour is tested first in the branches
                    // below and which pushed line is popped first.
                    listLineDatasOut = OrderByLineName(listLineDatasOut);
                    listLineDatasIn = OrderByLineName(listLineDatasIn);



                    List<LineData> concatLineDatasOutIn = new List<LineData>();
                    concatLineDatasOutIn.AddRange(listLineDatasOut);
                    concatLineDatasOutIn.AddRange(listLineDatasIn);


                    //проверяем, что во всех линиях в точке названия линий совпадают. Если есть линия с разным названием, 
                    //добавляем в очередь обработки точек дерева
                    List<LineData> lineDatas_at_Point = new List<LineData>();
                    lineDatas_at_Point.AddRange(concatLineDatasOutIn);
                    lineDatas_at_Point.Add(currentLine);
                    // Counts distinct names among the neighbours plus the current line: for
                    // example names A, A and B give two, so the point is queued; lines all named A
                    // give one and nothing is queued.
                    if (lineDatas_at_Point
                            .Select(line1 => line1.lineName)
                            .Distinct()
                            .Count() > 1)
                    {
                        PointWithDwgBC pointWithDwgBC = new PointWithDwgBC();
                        pointWithDwgBC.Point = currentLineWithDwgBC.Line.EndPoint;
                        pointWithDwgBC.DwgBC = currentLineWithDwgBC.DwgBC;
                        // The point is queued in the shared explorePoints queue together with its
                        // DwgBC; this method only adds to that queue.
                        explorePoints.Enqueue(pointWithDwgBC);
                    }


                    BlockData childBlockData = new BlockData();

                    // Looks for a block whose dictionary key is this end point; with no block
                    // there, control goes to the unit-frame check in the else branch.
                    if (currentLineWithDwgBC.DwgBC.dictionary_Point_BlockData.TryGetValue(currentLineWithDwgBC.Line.EndPoint, out childBlockData))
                    {
                        // Only riser, break and unit blocks redirect the walk; BlockData and Box
                        // types, blocks with IsBranching set and any other type fall through to
                        // the ordinary continuation at the end of the loop.
                        if (childBlockData.Type != "BlockData" && childBlockData.Type != "Box" && String.IsNullOrEmpty(childBlockData.IsBranching))
                        {
                            if (childBlockData.Type == "Riser")
                            {
                                // When the current name is an incoming name of this riser, the
                                // walk continues at the counterpart riser points rather than at
                                // this end point.
                                if (childBlockData.Line_names_in.Contains(lineName_currentLine))
                                {
                                    //ищем линию с этим же именем во втором райзере и добавляем её в стэк
                                    Dictionary<DwgBC, List<Point3d>> dictionaryCurrentRiser = new Dictionary<DwgBC, List<Point3d>>();
                                    // GetRiserPointsWithOutLineName gets the riser's position name
                                    // and the current line name and returns points grouped by
                                    // DwgBC, so the continuation may lie in another drawing and
                                    // uses that drawing's finder, lists and transaction.
                                    dictionaryCurrentRiser = GetRiserPointsWithOutLineName(childBlockData.Position_name, lineName_currentLine);

                                    // An empty result, or no matching line at any returned point,
                                    // falls through to the ordinary continuation at the current
                                    // end point.
                                    if (dictionaryCurrentRiser.Count > 0)
                                    {
                                        foreach (var item in dictionaryCurrentRiser)
                                        {
                                            foreach (Point3d item2 in item.Value)
                                            {
                                                HashSet<ObjectId> hashSetObjectIdLinesInPointRiser = new HashSet<ObjectId>();
                                                // The search at each riser point repeats the main
                                                // neighbour search, but with the finder and
                                                // not-visited set of the drawing the point belongs
                                                // to.
                                                hashSetObjectIdLinesInPointRiser = item.Key.lineFinderAll.FindLinesByPoint(item2);

                                                if (hashSetObjectIdLinesInPointRiser.Count() != 0)
                                                {
                                                    HashSet<ObjectId> notvisited_hashSetObjectIdLinesInPointRiser = new HashSet<ObjectId>(hashSetObjectIdLinesInPointRiser);
                                                    notvisited_hashSetObjectIdLinesInPointRiser.IntersectWith(item.Key.notvisitedLines_HashSet_idsAll);
                                                    List<ObjectId> notVisited_listObjectIdLinesInPoint_OutRiser = new List<ObjectId>();
                                                    List<ObjectId> notVisited_listObjectIdLinesInPoint_InRiser = new List<ObjectId>();
                                                    foreach (var item3 in notvisited_hashSetObjectIdLinesInPointRiser)
                                                    {
                                                        Line checkItemLine = new Line();
                                                        checkItemLine = item.Key.tr.GetObject(item3, OpenMode.ForWrite) as Line;

                                                        if (checkItemLine.StartPoint.IsEqualTo(item2))
                                                        {
                                                            notVisited_listObjectIdLinesInPoint_OutRiser.Add(item3);
                                                        }
                                                        else
                                                        {
                                                            if (checkItemLine.EndPoint.IsEqualTo(item2))
                                                            {
                                                                notVisited_listObjectIdLinesInPoint_InRiser.Add(item3);
                                                            }
                                                        }
                                                    }
                                                    List<LineData> listLineDatasOutRiser = new List<LineData>();
                                                    // Unlike the main branch, these lists keep only
                                                    // lines with the current name, so a riser jump never
                                                    // switches the walk to another name.
                                                    listLineDatasOutRiser = item.Key.lineDatalist
                                                                           .Where(obj => notVisited_listObjectIdLinesInPoint_OutRiser.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();
                                                    List<LineData> listLineDatasInRiser = new List<LineData>();
                                                    listLineDatasInRiser = item.Key.lineDatalist
                                                                           .Where(obj => notVisited_listObjectIdLinesInPoint_InRiser.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();

                                                    listLineDatasOutRiser = OrderByLineName(listLineDatasOutRiser);
                                                    listLineDatasInRiser = OrderByLineName(listLineDatasInRiser);

                                                    List<LineData> concatLineDatasOutInRiser = new List<LineData>();
                                                    concatLineDatasOutInRiser.AddRange(listLineDatasOutRiser);
                                                    concatLineDatasOutInRiser.AddRange(listLineDatasInRiser);

                                                    Line checkRiserLine = new Line();
                                                    // Takes the first same-named, still not-visited line
                                                    // in Out-then-In order; only one continuation is
                                                    // pushed per riser jump.
                                                    for (int i = 0; i < concatLineDatasOutInRiser.Count; i++)
                                                    {
                                                        if (concatLineDatasOutInRiser[i].lineName == lineName_currentLine)
                                                        {
                                                            checkRiserLine = item.Key.tr.GetObject(concatLineDatasOutInRiser[i].id, OpenMode.ForWrite) as Line;

                                                            if (item.Key.notvisitedLines_HashSet_idsAll.Contains(checkRiserLine.ObjectId))
                                                            {
                                                                // Reversing changes the line in the drawing so that
                                                                // it starts at the riser point; its end is then the
                                                                // point examined when it is popped.
                                                                if (checkRiserLine.StartPoint != item2)
                                                                {
                                                                    checkRiserLine.ReverseCurve();
                                                                }

                                                                LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                                                lineWithDwgBC1.Line = checkRiserLine;
                                                                lineWithDwgBC1.DwgBC = item.Key;

                                                                stackLinesForCheck.Push(lineWithDwgBC1);
                                                                isFindContinueLine = true;
                                                                // Leaves the per-line loop; the check after the
                                                                // point loop then ends the drawing loop as well.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Stops scanning further drawings once one
                                            // continuation has been pushed.
                                            if (isFindContinueLine)
                                            {
                                                break;
                                            }
                                        }
                                        if (isFindContinueLine)
                                        {
                                            // Skips the ordinary continuation, so same-named lines
                                            // at this end point are not pushed as well.
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // When the name is an outgoing name of the riser instead, the
                                    // continuation is sought at this same end point in the current
                                    // drawing, limited to the current name and to one line.
                                    if (childBlockData.Line_names_out.Contains(lineName_currentLine))
                                    {
                                        //ищем линию с этим же именем в текущем райзере и добавляем её в стэк
                                        HashSet<ObjectId> hashSetObjectIdLinesInPointRiser = new HashSet<ObjectId>();
                                        // The same neighbour search as the main branch, repeated
                                        // here with the name filter applied below.
                                        hashSetObjectIdLinesInPointRiser = currentLineWithDwgBC.DwgBC.lineFinderAll.FindLinesByPoint(currentLineWithDwgBC.Line.EndPoint);

                                        HashSet<ObjectId> notvisited_hashSetObjectIdLinesInPointRiser = new HashSet<ObjectId>(hashSetObjectIdLinesInPointRiser);
                                        notvisited_hashSetObjectIdLinesInPointRiser.IntersectWith(currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll);

                                        List<ObjectId> notVisited_listObjectIdLinesInPoint_OutRiser = new List<ObjectId>();
                                        List<ObjectId> notVisited_listObjectIdLinesInPoint_InRiser = new List<ObjectId>();
                                        foreach (var item in notvisited_hashSetObjectIdLinesInPointRiser)
                                        {
                                            Line checkItemLine = new Line();
                                            checkItemLine = currentLineWithDwgBC.DwgBC.tr.GetObject(item, OpenMode.ForWrite) as Line;

                                            if (checkItemLine.StartPoint.IsEqualTo(currentLineWithDwgBC.Line.EndPoint))
                                            {
                                                notVisited_listObjectIdLinesInPoint_OutRiser.Add(item);
                                            }
                                            else
                                            {
                                                if (checkItemLine.EndPoint.IsEqualTo(currentLineWithDwgBC.Line.EndPoint))
                                                {
                                                    notVisited_listObjectIdLinesInPoint_InRiser.Add(item);
                                                }
                                            }
                                        }
                                        List<LineData> listLineDatasOutRiser = new List<LineData>();
                                        listLineDatasOutRiser = currentLineWithDwgBC.DwgBC.lineDatalist
                                                               .Where(obj => notVisited_listObjectIdLinesInPoint_OutRiser.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();
                                        List<LineData> listLineDatasInRiser = new List<LineData>();
                                        listLineDatasInRiser = currentLineWithDwgBC.DwgBC.lineDatalist
                                                               .Where(obj => notVisited_listObjectIdLinesInPoint_InRiser.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();

                                        listLineDatasOutRiser = OrderByLineName(listLineDatasOutRiser);
                                        listLineDatasInRiser = OrderByLineName(listLineDatasInRiser);

                                        List<LineData> concatLineDatasOutInRiser = new List<LineData>();
                                        concatLineDatasOutInRiser.AddRange(listLineDatasOutRiser);
                                        concatLineDatasOutInRiser.AddRange(listLineDatasInRiser);

                                        Line checkRiserLine = new Line();
                                        for (int i = 0; i < concatLineDatasOutInRiser.Count; i++)
                                        {
                                            if (concatLineDatasOutInRiser[i].lineName == lineName_currentLine)
                                            {
                                                // The line is reopened by id; the not-visited check
                                                // below guards against it having been visited since
                                                // the lists were built.
                                                checkRiserLine = currentLineWithDwgBC.DwgBC.tr.GetObject(concatLineDatasOutInRiser[i].id, OpenMode.ForWrite) as Line;

                                                if (currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll.Contains(checkRiserLine.ObjectId))
                                                {
                                                    // An In line ends at the point, so it is reversed to
                                                    // start there; an Out line is pushed as it is.
                                                    if (checkRiserLine.StartPoint != currentLineWithDwgBC.Line.EndPoint)
                                                    {
                                                        checkRiserLine.ReverseCurve();
                                                    }

                                                    LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                                    lineWithDwgBC1.Line = checkRiserLine;
                                                    lineWithDwgBC1.DwgBC = currentLineWithDwgBC.DwgBC;

                                                    stackLinesForCheck.Push(lineWithDwgBC1);
                                                    isFindContinueLine = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // If nothing was found, control passes the Break and Unit
                                        // checks, which do not match a riser, and reaches the
                                        // ordinary continuation.
                                        if (isFindContinueLine)
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            if (childBlockData.Type == "Break")
                            {
                                // The break applies only when its LineName contains the current
                                // line's name.
                                if (childBlockData.LineName.Contains(lineName_currentLine))
                                {
                                    //ищем линию с этим же именем во втором разрыве и добавляем её в стэк
                                    Dictionary<DwgBC, List<Point3d>> dictionaryCurrentBreak = new Dictionary<DwgBC, List<Point3d>>();
                                    // GetBreakPointsWithOutLineName gets the position name, the
                                    // line name and this end point, and returns the points of the
                                    // paired break grouped by DwgBC.
                                    dictionaryCurrentBreak = GetBreakPointsWithOutLineName(childBlockData.Position_name, lineName_currentLine, currentLineWithDwgBC.Line.EndPoint);

                                    if (dictionaryCurrentBreak.Count > 0)
                                    {
                                        // The first time either break of a pair is reached, the
                                        // one reached becomes start and the block at the first
                                        // returned point becomes end; a later arrival at either
                                        // one finds BreakPosition set and leaves both as they are.
                                        if (childBlockData.BreakPosition == null)
                                        {
                                            childBlockData.BreakPosition = "start";
                                            // The counterpart block is found by a copy of the
                                            // first point of the first drawing's list; only that
                                            // one block is marked even if more points were
                                            // returned.
                                            Point3d point3d = new Point3d(dictionaryCurrentBreak.First().Value.First().X, dictionaryCurrentBreak.First().Value.First().Y, dictionaryCurrentBreak.First().Value.First().Z);
                                            BlockData blockData;
                                            dictionaryCurrentBreak.First().Key.dictionary_Point_BlockData.TryGetValue(point3d, out blockData);
                                            blockData.BreakPosition = "end";
                                        }
                                        // Same search as the riser jump: at each paired point, the
                                        // first not-visited line with the current name, Out before
                                        // In, is reversed if needed and pushed.
                                        foreach (var item in dictionaryCurrentBreak)
                                        {
                                            foreach (Point3d item2 in item.Value)
                                            {
                                                HashSet<ObjectId> hashSetObjectIdLinesInPointBreak = new HashSet<ObjectId>();
                                                hashSetObjectIdLinesInPointBreak = item.Key.lineFinderAll.FindLinesByPoint(item2);

                                                HashSet<ObjectId> notvisited_hashSetObjectIdLinesInPointBreak = new HashSet<ObjectId>(hashSetObjectIdLinesInPointBreak);
                                                notvisited_hashSetObjectIdLinesInPointBreak.IntersectWith(item.Key.notvisitedLines_HashSet_idsAll);

                                                List<ObjectId> notVisited_listObjectIdLinesInPoint_OutBreak = new List<ObjectId>();
                                                List<ObjectId> notVisited_listObjectIdLinesInPoint_InBreak = new List<ObjectId>();
                                                foreach (var item3 in notvisited_hashSetObjectIdLinesInPointBreak)
                                                {
                                                    Line checkItemLine = new Line();
                                                    checkItemLine = item.Key.tr.GetObject(item3, OpenMode.ForWrite) as Line;

                                                    if (checkItemLine.StartPoint.IsEqualTo(item2))
                                                    {
                                                        notVisited_listObjectIdLinesInPoint_OutBreak.Add(item3);
                                                    }
                                                    else
                                                    {
                                                        if (checkItemLine.EndPoint.IsEqualTo(item2))
                                                        {
                                                            notVisited_listObjectIdLinesInPoint_InBreak.Add(item3);
                                                        }
                                                    }
                                                }
                                                List<LineData> listLineDatasOutBreak = new List<LineData>();
                                                listLineDatasOutBreak = item.Key.lineDatalist
                                                                       .Where(obj => notVisited_listObjectIdLinesInPoint_OutBreak.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();
                                                List<LineData> listLineDatasInBreak = new List<LineData>();
                                                listLineDatasInBreak = item.Key.lineDatalist
                                                                       .Where(obj => notVisited_listObjectIdLinesInPoint_InBreak.Contains(obj.id) && lineName_currentLine == obj.lineName).ToList();

                                                listLineDatasOutBreak = OrderByLineName(listLineDatasOutBreak);
                                                listLineDatasInBreak = OrderByLineName(listLineDatasInBreak);

                                                List<LineData> concatLineDatasOutInBreak = new List<LineData>();
                                                concatLineDatasOutInBreak.AddRange(listLineDatasOutBreak);
                                                concatLineDatasOutInBreak.AddRange(listLineDatasInBreak);

                                                Line checkBreakLine = new Line();
                                                for (int i = 0; i < concatLineDatasOutInBreak.Count; i++)
                                                {
                                                    if (concatLineDatasOutInBreak[i].lineName == lineName_currentLine)
                                                    {
                                                        checkBreakLine = item.Key.tr.GetObject(concatLineDatasOutInBreak[i].id, OpenMode.ForWrite) as Line;

                                                        if (item.Key.notvisitedLines_HashSet_idsAll.Contains(checkBreakLine.ObjectId))
                                                        {
                                                            if (checkBreakLine.StartPoint != item2)
                                                            {
                                                                checkBreakLine.ReverseCurve();
                                                            }

                                                            LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                                            lineWithDwgBC1.Line = checkBreakLine;
                                                            lineWithDwgBC1.DwgBC = item.Key;

                                                            stackLinesForCheck.Push(lineWithDwgBC1);
                                                            isFindContinueLine = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (isFindContinueLine)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // A found continuation skips the ordinary one; otherwise
                                        // control falls to the Unit check and then to the ordinary
                                        // continuation.
                                        if (isFindContinueLine)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // With no paired break returned, the iteration ends here:
                                        // the walk goes no further from this end point, not even
                                        // along same-named lines, and countLoop is not advanced.
                                        continue;
                                    }
                                }
                            }
                            // A unit block continues the walk from its frame: the frame record is
                            // the one in unitsList whose ParentHandle equals the block's Handle10.
                            if (childBlockData.Type == "Unit")
                            {
                                ContainerRecord unitrame = currentLineWithDwgBC.DwgBC.unitsList.FirstOrDefault(frame => frame.ParentHandle == childBlockData.Handle10);

                                ObjectId lineId = new ObjectId();
                                lineId = currentLineWithDwgBC.Line.ObjectId;

                                // Looks up the current line's name again by its ObjectId; it
                                // serves as the name filter for lines leaving the frame.
                                string lineName = currentLineWithDwgBC.DwgBC.lineDatalist
                .FirstOrDefault(lineData => lineData.id == lineId)?.lineName;


                                Polyline unitPolyline = new Polyline();
                                // The frame entity is read as a Polyline; every point known to the
                                // line finder is then tested against that outline, so the cost
                                // grows with the number of points in the drawing.
                                unitPolyline = (Polyline)currentLineWithDwgBC.DwgBC.tr.GetObject(unitrame.ID, OpenMode.ForWrite);

                                Line firstLineInPolyline = new Line();
                                ObjectId removedLine = new ObjectId();

                                Point3d pointOnPolyline = new Point3d();

                                foreach (var point in currentLineWithDwgBC.DwgBC.lineFinderAll.pointToLineMap)
                                {
                                    pointOnPolyline = point.Key;

                                    // Only finder points lying on the frame outline are considered
                                    // as places where the walk can leave the unit.
                                    if (IsPointOnPolyline(unitPolyline, pointOnPolyline))
                                    {
                                        var hashSetObjectIdLinesInPointframeUnit = new HashSet<ObjectId>();
                                        hashSetObjectIdLinesInPointframeUnit = currentLineWithDwgBC.DwgBC.lineFinderAll.FindLinesByPoint(pointOnPolyline);

                                        HashSet<ObjectId> notVisited_listIdLinesInPoint_frameUnit = new HashSet<ObjectId>(hashSetObjectIdLinesInPointframeUnit);
                                        notVisited_listIdLinesInPoint_frameUnit.IntersectWith(currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll);

                                        if (notVisited_listIdLinesInPoint_frameUnit.Count > 0)
                                        {
                                            List<LineData> listLineDatasframeUnit = new List<LineData>();
                                            listLineDatasframeUnit = currentLineWithDwgBC.DwgBC.lineDatalist.Where(obj => notVisited_listIdLinesInPoint_frameUnit.Contains(obj.id)).ToList();


                                            List<LineData> listids = new List<LineData>();
                                            // Of the not-visited lines at a frame point, only
                                            // those with the current name qualify, and only the
                                            // first is taken.
                                            listids = listLineDatasframeUnit.Where(obj => obj.lineName == lineName).ToList();

                                            if (listids.Count > 0)
                                            {
                                                if (listids.First() != null)
                                                {
                                                    removedLine = listids.First().id;

                                                    firstLineInPolyline = currentLineWithDwgBC.DwgBC.tr.GetObject(removedLine, OpenMode.ForWrite) as Line;

                                                    if (currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll.Contains(firstLineInPolyline.ObjectId))
                                                    {
                                                        // The line is reversed, if needed, so it starts on
                                                        // the frame and leads away from the unit.
                                                        if (firstLineInPolyline.StartPoint != pointOnPolyline)
                                                        {
                                                            firstLineInPolyline.ReverseCurve();
                                                        }

                                                        LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                                        lineWithDwgBC1.Line = firstLineInPolyline;
                                                        lineWithDwgBC1.DwgBC = currentLineWithDwgBC.DwgBC;

                                                        // Unlike the riser and break branches this neither
                                                        // sets isFindContinueLine nor stops, so one line may
                                                        // be pushed for each frame point that has one, and
                                                        // the ordinary continuation at the block point still
                                                        // runs.
                                                        stackLinesForCheck.Push(lineWithDwgBC1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The end point has no block: if it lies on a unit frame outline, the walk
                        // jumps to the point of the unit block that owns that frame.
                        foreach (ContainerRecord unitrame in currentLineWithDwgBC.DwgBC.unitsList)
                        {
                            Polyline unitPolyline = new Polyline();
                            unitPolyline = (Polyline)currentLineWithDwgBC.DwgBC.tr.GetObject(unitrame.ID, OpenMode.ForWrite);
                            if (IsPointOnPolyline(unitPolyline, currentLineWithDwgBC.Line.EndPoint))
                            {
                                Point3d hf = new Point3d();

                                // The owning block is the dictionary entry whose Handle10 equals
                                // the frame's ParentHandle; its key is the block's point.
                                KeyValuePair<Point3d, BlockData> myPair1 = currentLineWithDwgBC.DwgBC.dictionary_Point_BlockData
.FirstOrDefault(kvp => kvp.Value.Handle10 == unitrame.ParentHandle);
                                // FirstOrDefault yields the default pair when no block matches;
                                // comparing with that default skips frames without an owning
                                // block.
                                if (!myPair1.Equals(default(KeyValuePair<Point3d, BlockData>)))
                                {
                                    hf = myPair1.Key;

                                    // These reassign the outer variables, so if no line is pushed
                                    // below, the ordinary continuation later iterates the lines
                                    // found at the block point rather than at the end point.
                                    hashSetObjectIdLinesInPoint = new HashSet<ObjectId>();
                                    hashSetObjectIdLinesInPoint = currentLineWithDwgBC.DwgBC.lineFinderAll.FindLinesByPoint(hf);

                                    notvisited_hashSetObjectIdLinesInPoint = new HashSet<ObjectId>(hashSetObjectIdLinesInPoint);
                                    notvisited_hashSetObjectIdLinesInPoint.IntersectWith(currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll);
                                    notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                                    notVisited_listObjectIdLinesInPoint_In = new List<ObjectId>();
                                    foreach (var item in notvisited_hashSetObjectIdLinesInPoint)
                                    {
                                        Line checkItemLine = new Line();
                                        checkItemLine = currentLineWithDwgBC.DwgBC.tr.GetObject(item, OpenMode.ForRead) as Line;

                                        // Out and In are decided against the block point hf here,
                                        // not against the line's end point.
                                        if (checkItemLine.StartPoint.IsEqualTo(hf))
                                        {
                                            notVisited_listObjectIdLinesInPoint_Out.Add(item);
                                        }
                                        else
                                        {
                                            if (checkItemLine.EndPoint.IsEqualTo(hf))
                                            {
                                                notVisited_listObjectIdLinesInPoint_In.Add(item);
                                            }
                                        }
                                    }
                                    listLineDatasOut = new List<LineData>();
                                    listLineDatasOut = currentLineWithDwgBC.DwgBC.lineDatalist
                                                           .Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id)).ToList();
                                    listLineDatasIn = new List<LineData>();
                                    listLineDatasIn = currentLineWithDwgBC.DwgBC.lineDatalist
                                                           .Where(obj => notVisited_listObjectIdLinesInPoint_In.Contains(obj.id)).ToList();

                                    listLineDatasOut = OrderByLineName(listLineDatasOut);
                                    listLineDatasIn = OrderByLineName(listLineDatasIn);

                                    concatLineDatasOutIn = new List<LineData>();
                                    concatLineDatasOutIn.AddRange(listLineDatasOut);
                                    concatLineDatasOutIn.AddRange(listLineDatasIn);

                                    // The first not-visited line with the current name, Out lines
                                    // before In lines, becomes the continuation, reversed if
                                    // needed so it starts at the block point.
                                    foreach (LineData item in concatLineDatasOutIn)
                                    {
                                        if (item != null && item.lineName == lineName_currentLine)
                                        {
                                            Line checkBoxLine = new Line();
                                            checkBoxLine = currentLineWithDwgBC.DwgBC.tr.GetObject(item.id, OpenMode.ForWrite) as Line;
                                            if (currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll.Contains(checkBoxLine.ObjectId))
                                            {
                                                if (checkBoxLine.StartPoint != hf)
                                                {
                                                    checkBoxLine.ReverseCurve();
                                                }

                                                LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                                lineWithDwgBC1.Line = checkBoxLine;
                                                lineWithDwgBC1.DwgBC = currentLineWithDwgBC.DwgBC;

                                                stackLinesForCheck.Push(lineWithDwgBC1);
                                                isFindContinueLine = true;
                                                break;
                                            }
                                        }
                                    }
                                    // One continuation is enough; the remaining frames are not
                                    // tested.
                                    if (isFindContinueLine)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // A jump through a unit frame replaces the ordinary continuation at the
                        // end point.
                        if (isFindContinueLine)
                        {
                            continue;
                        }
                    }

                    // Ordinary continuation: every not-visited line with the current name is
                    // pushed, not just one, so a same-named fork is walked branch by branch, and
                    // the line pushed last is followed first; lines of other names are not pushed
                    // here.
                    foreach (LineData item in concatLineDatasOutIn)
                    {
                        if (item != null && item.lineName == lineName_currentLine)
                        {
                            Line checkLine = new Line();
                            checkLine = currentLineWithDwgBC.DwgBC.tr.GetObject(item.id, OpenMode.ForWrite) as Line;
                            if (currentLineWithDwgBC.DwgBC.notvisitedLines_HashSet_idsAll.Contains(checkLine.ObjectId))
                            {
                                // Lines from the In list end at the point, so they are reversed to
                                // start there; lines from the Out list already start there.
                                if (checkLine.StartPoint != currentLineWithDwgBC.Line.EndPoint)
                                {
                                    checkLine.ReverseCurve();
                                }

                                LineWithDwgBC lineWithDwgBC1 = new LineWithDwgBC();
                                lineWithDwgBC1.Line = checkLine;
                                lineWithDwgBC1.DwgBC = currentLineWithDwgBC.DwgBC;

                                // No flag is set and the loop does not stop, so every matching
                                // line at the point goes on the stack.
                                stackLinesForCheck.Push(lineWithDwgBC1);

                            }
                        }
                    }
                    // Limits the number of completed iterations: once countLoop reaches 300000,
                    // the loop stops even if lines remain on the stack, and those lines stay not
                    // visited.
                    countLoop++;
                    int maxloop = 300000;
                    if (countLoop == maxloop)
                    {
                        break;
                    }
                }

            }
        }
    }
}
