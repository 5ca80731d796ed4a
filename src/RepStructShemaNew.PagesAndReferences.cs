/*
 * Lays out a multi-page schematic along one axis and draws cross-page references between blocks.
 * CreateIntervals splits the axis into numbered pages; GetInterval and GetIntervalByPage look up a
 * page by coordinate or by number; IsDrawBorder draws each page's border, masks and labels once.
 * Globals.ReportDirectionRight switches every method between a rightward (X) and a downward (Y)
 * page layout. Helpers also store data in an entity's extension dictionary, gather radio-channel
 * block trees and place their copies. draw_reference draws paired arrows with page-labelled text
 * whenever two linked points land on different pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Security.Cryptography;
using static TelroVex.RepStructShema;
using System.Windows.Media;
using System.ComponentModel;

namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        //  "Задает значение для записи объекта Xrecord в проекте Autodesk AutoCAD .NET, используя буфер результатов (ResultBuffer)"
        public static ObjectId
            SetXrecord(Database db, Transaction tr, ObjectId id
                       , string key, ResultBuffer resbuf)
        {
            // The document and editor are fetched but not used for the Xrecord work; every
            // database access goes through the caller's transaction.
            Document doc =
              Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            //
            // Открываем объект для чтения
            Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
            // A non-entity object fails the cast, so the method skips everything and returns
            // ObjectId.Null.
            if (ent != null)
            {
                // Проверяем, есть ли расширенный словарь, если нет, то создаем его
                ObjectId dictObjId = ent.ExtensionDictionary;
                if (dictObjId.IsNull)
                {
                    // The entity was opened for read, so it must be upgraded before an extension
                    // dictionary can be created, then downgraded back to read.
                    ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                    ent.DowngradeOpen();
                }
                //
                // Открываем словарь объекта для чтения, чтобы увидеть, есть
                // ли в нем какие-либо данные, записанные программой XRecord
                DBDictionary extDict =
                  (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                //
                // Если указанное значение уже связано с этим объектом,
                // тогда возвращаем ObjectId.Null
                if (extDict.Contains(key) == true)
                {
                    // An existing key is left untouched; callers get ObjectId.Null both here and
                    // when the id is not an entity, so the result alone does not tell the two
                    // apart.
                    return ObjectId.Null;
                }
                else
                {
                    // Если указанное значение отсутствует, то создаем его, и
                    // возвращаем ObjectId
                    if (!extDict.Contains(key))
                    {
                        // If SetAt or AddNewlyCreatedDBObject throws an AutoCAD exception, an
                        // alert is shown and control falls through to the final ObjectId.Null
                        // return.
                        try
                        {
                            // The dictionary is opened for write only for the insert; the new
                            // Xrecord must be registered with the transaction after SetAt so it is
                            // committed or rolled back with it.
                            extDict.UpgradeOpen();
                            Xrecord xRec = new Xrecord();
                            xRec.Data = resbuf;
                            ObjectId xrecId = extDict.SetAt(key, xRec);
                            tr.AddNewlyCreatedDBObject(xRec, true);
                            extDict.DowngradeOpen();
                            return xrecId;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception Ex)
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("The following exception was caught: \n" +
                              Ex.Message + "\n Error adding Xrecord!\n");
                        }
                    }
                    else
                    {
                        extDict.UpgradeOpen();
                        Xrecord xRec = new Xrecord();
                        xRec.Data = resbuf;
                        ObjectId xrecId = extDict.SetAt(key, xRec);
                        tr.AddNewlyCreatedDBObject(xRec, true);
                        extDict.DowngradeOpen();
                        return xrecId;
                    }
                }
            }
            //
            // Возвращаем ObjectId
            return ObjectId.Null;
        }

        /// <summary>
        /// Finds the page whose range holds a coordinate and returns its start, end and page
        /// number. In right mode a page covers (Start, End]; in the other mode Start is above End
        /// and a page covers (End, Start]. Example: pages built from 0 with step 100 going right
        /// give (0,100] as page 1 and (100,200] as page 2, so 150 yields (100, 200, 2). A value on
        /// no page yields (0, 0, 0).
        /// </summary>
        public static (double, double, int) GetInterval(double value)
        {
            double start = 0;
            double end = 0;
            int index = 0;
            // The first matching interval wins, so with the list order from CreateIntervals the
            // lowest-numbered page is returned.
            foreach (var interval in intervals)
            {
                if (Globals.ReportDirectionRight)
                {
                    if (value > interval.Start && value <= interval.End)
                    {
                        start = (double)interval.Start;
                        end = (double)interval.End;
                        index = interval.Index;
                        return (start, end, index);
                    }
                }
                else
                {
                    if (value <= interval.Start && value > interval.End)
                    {
                        start = (double)interval.Start;
                        end = (double)interval.End;
                        index = interval.Index;
                        return (start, end, index);
                    }
                }
            }
            // Page number 0 is the "not found" marker that callers compare against real page
            // numbers.
            return (start, end, index);
        }

        /// <summary>
        /// Looks up a page's start and end by its 1-based number; an unknown number returns (0, 0).
        /// </summary>
        public static (double, double) GetIntervalByPage(int value)
        {
            double start = 0;
            double end = 0;
            foreach (var interval in intervals)
            {
                if (value == interval.Index)
                {
                    start = (double)interval.Start;
                    end = (double)interval.End;
                    return (start, end);
                }
            }
            return (start, end);
        }

        /// <summary>
        /// Builds count consecutive pages of length step starting at Start and numbered from 1.
        /// Each page's end becomes the next page's start, so pages share boundaries with no gaps.
        /// Example: count 3, step 10, Start 0 gives 0–10, 10–20, 20–30 when going right, and 0→-10,
        /// -10→-20, -20→-30 otherwise.
        /// </summary>
        public static List<Interval> CreateIntervals(int count, double step, double Start)
        {
            var list = new List<Interval>();

            for (int i = 0; i < count; i++)
            {
                double end;
                if (Globals.ReportDirectionRight)
                {
                    end = Start + step;
                }
                else
                {
                    end = Start - step;
                }
                var interval = new Interval(Start, end);
                interval.Index = i + 1;
                list.Add(interval);
                // The parameter itself is advanced, so each loop pass starts where the previous
                // page ended.
                Start = end;
            }
            return list;
        }

        /// <summary>
        /// Finds the page holding Value and decorates it the first time it is reached: a small
        /// table for pages after the first, then the border, the wipeout masks and the rotated
        /// house and floor labels. IsProcessed makes later calls for the same page return the
        /// interval without drawing again. Returns null if no page contains Value; each drawn small
        /// table's id is appended to newbrs.
        /// </summary>
        public static Interval IsDrawBorder(Database db, Transaction tr, double Value, String HouseName, int FloorNumber, double MaxX, double MaxY, ref List<ObjectId> newbrs)
        {
            ObjectId newbr = ObjectId.Null;
            foreach (var interval in intervals)
            {
                if (interval.Contains(Value))
                {
                    if (!interval.IsProcessed)
                    {
                        // Page 1 gets no small table here; later pages get one at their own page
                        // origin.
                        if (interval.Index > 1)
                        {
                            if (Globals.ReportDirectionRight)
                            {
                                // Pages sit one after another along X, each LayoutX/scale +
                                // PageOffset wide. Example: page 3 gets its table at X = 2 *
                                // (LayoutX/scale + PageOffset).
                                newbrs.Add(Rep_Select.LittleTable_Draw(new Point3d((interval.Index - 1) * (LayoutX / scale + Globals.PageOffset), 0, 0), tr, db, interval.Index, MaxX, MaxY, scale, TextStyleID, ValueList));
                            }
                            else
                            {
                                // In downward layout the same step is taken along negative Y using
                                // LayoutY, so page 3 is placed at Y = -2 * (LayoutY/scale +
                                // PageOffset).
                                newbrs.Add(Rep_Select.LittleTable_Draw(new Point3d(0, -(interval.Index - 1) * (LayoutY / scale + Globals.PageOffset), 0), tr, db, interval.Index, MaxX, MaxY, scale, TextStyleID, ValueList));
                            }
                        }
                        // In right mode every page shares the user's Y and takes its X from the
                        // page start; in the other mode X is fixed and Y comes from the page
                        // start.
                        if (Globals.ReportDirectionRight)
                        {
                            //рисуем рамку горизонтально
                            draw_border(db, tr, (double)interval.Start, pointUser.Y);
                            //wipeout горизонтально
                            draw_wipeoutHor(db, tr, interval);
                            //блох вертикально
                            if (HouseName != null)
                                mytext(db, tr, HouseName, originPoint.X - 26 * scale, pointUser.Y - 6 * scale, 90, 3 * scale, 7, "right", "0");
                            // Both labels are rotated 90 degrees and placed left of originPoint.X,
                            // 26*scale for the house name and 21.5*scale for the floor; a null
                            // house name skips only its own label.
                            mytext(db, tr, "этаж " + FloorNumber, originPoint.X - 21.5 * scale, pointUser.Y - 6 * scale, 90, 3 * scale, 7, "right", "0");
                        }
                        else
                        {
                            //рисуем рамку вертикально
                            draw_border(db, tr, pointUser.X, (double)interval.Start);
                            //wipeout вертикально
                            draw_wipeoutVert(db, tr, interval);
                            //блох вертикально
                            if (HouseName != null)
                                mytext(db, tr, HouseName, originPoint.X - 26 * scale, (double)interval.Start - 6 * scale, 90, 3 * scale, 7, "right", "0");
                            // The vertical-layout labels differ only in taking their Y from the
                            // page start instead of pointUser.Y.
                            mytext(db, tr, "этаж " + FloorNumber, originPoint.X - 21.5 * scale, (double)interval.Start - 6 * scale, 90, 3 * scale, 7, "right", "0");
                        }
                        // Set after drawing so that a later Value on the same page does not repeat
                        // the border, masks and labels.
                        interval.IsProcessed = true;
                    }
                    // The interval is returned whether or not it was just drawn, so callers always
                    // get the page for Value.
                    return interval;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes page number page, finds its X range, and returns the Y of the placed block with
        /// the lowest Y whose X lies strictly inside that range. Ends equal to the page boundaries
        /// are excluded. If the page number is unknown the range is (0, 0), so no point qualifies.
        /// </summary>
        public static double GetMaxPositionYOnPage(int page)
        {
            double maxPositionY = 0d;
            (double startX, double endX) = GetIntervalByPage(page);
            // Ascending order by Y means FirstOrDefault picks the smallest Y, the lowest block on
            // the page.
            var searchPosition = shema_Handle10_Point.Where(pair => pair.Value.X > startX && pair.Value.X < endX).OrderBy(pair => pair.Value.Y).FirstOrDefault();
            maxPositionY = searchPosition.Value.Y;
            return maxPositionY;
        }

        /// <summary>
        /// Depth-first, parent-before-children walk of a radio-channel tree that adds each block
        /// once, judged by Handle10. The same list is filled in place and returned, so a caller may
        /// pass a list that already holds blocks and they will not be added twice.
        /// </summary>
        public static List<BlockData> createListRadioChanel(BlockData parentBlockData, List<BlockData> curListRadioChanel)
        {
            if (!curListRadioChanel.Any(rc => rc.Handle10 == parentBlockData.Handle10))
            {
                curListRadioChanel.Add(parentBlockData);
            }
            if (parentBlockData.ChildrenRadio.Count > 0)
            {
                foreach (BlockData child in parentBlockData.ChildrenRadio)
                {
                    // The recursive result is assigned back, but it is the same list object, so
                    // siblings see every block their earlier siblings added.
                    curListRadioChanel = createListRadioChanel(child, curListRadioChanel);
                }
            }
            return curListRadioChanel;
        }

        /// <summary>
        /// Breadth-first version of the tree walk: blocks come out level by level, starting with
        /// mainBlock. Duplicates are skipped using List.Contains, which uses the type's equality
        /// rather than Handle10. A null root gives an empty list.
        /// </summary>
        public static List<BlockData> createListRadioChanelBFS(BlockData mainBlock)
        {
            List<BlockData> listRadioChanel = new List<BlockData> ();

            if (mainBlock == null)
            {
                return listRadioChanel;
            }

            Queue<BlockData> queue = new Queue<BlockData>();
            queue.Enqueue(mainBlock);

            while (queue.Count > 0)
            {
                BlockData current = queue.Dequeue();

                if (!listRadioChanel.Contains(current))
                {
                    listRadioChanel.Add(current);
                }

                // Children are queued even when the current block was already listed, so a block
                // reached twice has its subtree visited twice, but each block is still added only
                // once.
                foreach (var child in current.ChildrenRadio)
                {
                    queue.Enqueue(child);
                }
            }
            return listRadioChanel;
        }

        /// <summary>
        /// Copies each listed block from the source drawing into the current one, left to right
        /// from insertionPoint, and records where each went in shema_Handle10_Point. The shared
        /// layout fields bl_x, bl_y and maxPositionY are updated for every block.
        /// </summary>
        public static void insertRadioChanel(Database db, Transaction tr, DwgBC dwgBC, List<BlockData> listBlockData, Point3d insertionPoint)
        {
            foreach (BlockData radioChanel in listBlockData)
            {
                // The copy is made by handle from dwgBC's database and transaction into the
                // current ones; each new id is kept in objectIdsBlocks.
                ObjectId newBlockObject = CopyBlockUniversal(dwgBC.db, dwgBC.tr, CURDB, CURTR, radioChanel.Handle16, insertionPoint);
                objectIdsBlocks.Add(newBlockObject);

                // The indexer overwrites any earlier position stored for the same Handle10.
                shema_Handle10_Point[radioChanel.Handle10] = insertionPoint;

                // The next block goes one distanceBetweenBlocks_x to the right on the same row.
                bl_x = insertionPoint.X + distanceBetweenBlocks_x;
                bl_y = insertionPoint.Y;
                maxPositionY = bl_y;

                insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                // When the next X passes limitX measured from originPoint.X, the row wraps: X
                // restarts two block spacings from the origin and Y drops by one row spacing.
                if (bl_x - originPoint.X > limitX)
                {
                    // брать с тех объектов, родители которых выходит за границы страницы
                    bl_x = originPoint.X + distanceBetweenBlocks_x * 2;
                    bl_y = insertionPoint.Y - distanceBetweenBlocks_y;
                    maxPositionY = bl_y;
                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                }

                // Entries in listClosedTo_NotExist are appended to listClosedTo, so listClosedTo
                // grows again each time the same block is passed in.
                if (radioChanel.listClosedTo_NotExist != null && radioChanel.listClosedTo_NotExist.Count > 0)
                {
                    radioChanel.listClosedTo.AddRange(radioChanel.listClosedTo_NotExist);
                }

                // The marker layout spreads listClosedTo.Count markers, each markerWidth wide,
                // evenly across bChildren, leaving Count + 1 equal gaps.
                if (radioChanel.listClosedTo.Count > 0)
                {
                    double parentY = 0;
                    double markerWidth = 1 * scale;
                    double beginningOfRangeMarkers = bChildren / 2 - markerWidth / 2;
                    double intervalDividingRange = (bChildren - markerWidth) / (radioChanel.listClosedTo.Count + 1);
                }
            }
        }

        /// <summary>
        /// Masks one page of the downward layout with two wipeouts. The first is a rectangle
        /// LayoutX wide that spans from 5*scale into the page down through the gap to the next
        /// page. The second covers the title-block corner at the right edge, 190*scale wide (185 +
        /// 5) and FrameHeightBig_New*scale tall on page 1 or FrameHeightLittle*scale on later
        /// pages.
        /// </summary>
        public static void draw_wipeoutVert(Database db, Transaction tr, Interval interval)
        {
            double posX = pointUser.X;
            double posY = (double)interval.Start;
            //Согласно спецификации формата DXF точки рамки маскирования для фигуры WIPEOUT задается в ПСК бл описания этой фигуры.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            //
            // Открываем таблицу блоков для чтения
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

            // Model space is opened for write because the wipeouts are appended to it.
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            //
            // Создаем коллекцию Point2d с точками рамки маскирования
            Point2dCollection pl = new Point2dCollection();
            // Every Y is negated and every corner is shifted by 0.5, the same way in all corners;
            // the fifth point repeats the first to close the boundary.
            Point2d pt1 = new Point2d(posX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
            pl.Add(pt1);
            Point2d pt2 = new Point2d(posX - 0.5, -(posY - LayoutY - 5 * scale - Globals.PageOffset*scale - 0.5));
            pl.Add(pt2);
            Point2d pt3 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY - 5 * scale - Globals.PageOffset*scale - 0.5));
            pl.Add(pt3);
            Point2d pt4 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
            pl.Add(pt4);
            Point2d pt5 = new Point2d(posX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
            pl.Add(pt5);
            //
            Wipeout wo = new Wipeout();
            // SetClipBoundary with a polygon type takes the closed Point2d outline; the wipeout is
            // appended and then registered with the transaction so it commits with the rest.
            wo.SetClipBoundary(ClipBoundaryType.Poly, pl);
            btr.AppendEntity(wo);
            tr.AddNewlyCreatedDBObject(wo, true);

            Point2dCollection pl_r = new Point2dCollection();
            // Page 1 carries the tall main title block and later pages the short one, so only the
            // height of the corner mask changes between the branches.
            if (interval.Index == 1)
            {
                Point2d pt_r1 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r1);
                Point2d pt_r2 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale + Globals.FrameHeightBig_New * scale - 0.5));
                pl_r.Add(pt_r2);
                Point2d pt_r3 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale + Globals.FrameHeightBig_New * scale - 0.5));
                pl_r.Add(pt_r3);
                Point2d pt_r4 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r4);
                Point2d pt_r5 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r5);
                //
                Wipeout wo_r = new Wipeout();
                wo_r.SetClipBoundary(ClipBoundaryType.Poly, pl_r);
                btr.AppendEntity(wo_r);
                tr.AddNewlyCreatedDBObject(wo_r, true);
            }
            else
            {
                Point2d pt_r1 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r1);
                Point2d pt_r2 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale + Globals.FrameHeightLittle * scale - 0.5));
                pl_r.Add(pt_r2);
                Point2d pt_r3 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale + Globals.FrameHeightLittle * scale - 0.5));
                pl_r.Add(pt_r3);
                Point2d pt_r4 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r4);
                Point2d pt_r5 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl_r.Add(pt_r5);
                //
                Wipeout wo_r = new Wipeout();
                wo_r.SetClipBoundary(ClipBoundaryType.Poly, pl_r);
                btr.AppendEntity(wo_r);
                tr.AddNewlyCreatedDBObject(wo_r, true);
            }
            // Turns off the frames of wipeout objects.
            doc.SendStringToExecute("_.WIPEOUTFRAME 0 ", true, false, false);
        }

        /// <summary>
        /// Masks the title-block corner of one page in the rightward layout. X comes from the page
        /// start and Y from the user point; the mask is 190*scale wide at the page's right edge. It
        /// uses FrameHeightBig_New for page 1 and FrameHeightLittle otherwise. Unlike the vertical
        /// version it draws no mask over the gap between pages.
        /// </summary>
        public static void draw_wipeoutHor(Database db, Transaction tr, Interval interval)
        {
            double posX = (double)interval.Start;
            double posY = pointUser.Y;
            //Согласно спецификации формата DXF точки рамки маскирования для фигуры WIPEOUT задается в ПСК бл описания этой фигуры.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            //
            // Открываем таблицу блоков для чтения
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

            // Model space is opened for write so the wipeout can be appended to it.
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // Создаем коллекцию Point2d с точками рамки маскирования
            Point2dCollection pl = new Point2dCollection();
            // The branches differ only in mask height, chosen by whether this is the first page.
            if (interval.Index == 1)
            {
                Point2d pt1 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt1);
                Point2d pt2 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale + Globals.FrameHeightBig_New * scale - 0.5));
                pl.Add(pt2);
                Point2d pt3 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale + Globals.FrameHeightBig_New * scale - 0.5));
                pl.Add(pt3);
                Point2d pt4 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt4);
                Point2d pt5 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt5);
                //
                Wipeout wo = new Wipeout();
                wo.SetClipBoundary(ClipBoundaryType.Poly, pl);
                btr.AppendEntity(wo);
                tr.AddNewlyCreatedDBObject(wo, true);
            }
            else
            {
                Point2d pt1 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt1);
                Point2d pt2 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale + Globals.FrameHeightLittle * scale - 0.5));
                pl.Add(pt2);
                Point2d pt3 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale + Globals.FrameHeightLittle * scale - 0.5));
                pl.Add(pt3);
                Point2d pt4 = new Point2d(posX - 0.5 + LayoutX - 185 * scale - 5 * scale, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt4);
                Point2d pt5 = new Point2d(posX + LayoutX - 0.5, -(posY - LayoutY + 5 * scale - 0.5));
                pl.Add(pt5);
                //
                Wipeout wo = new Wipeout();
                wo.SetClipBoundary(ClipBoundaryType.Poly, pl);
                btr.AppendEntity(wo);
                tr.AddNewlyCreatedDBObject(wo, true);
            }

            // Turns off the frames of wipeout objects.
            doc.SendStringToExecute("_.WIPEOUTFRAME 0 ", true, false, false);
        }

        /// <summary>
        /// Links a child and parent block that landed on different pages. At each end it draws an
        /// arrow and a rotated label naming the other block's position and page number. Points on
        /// the same page, or on no page (both then give page 0), draw nothing. xArrow is the
        /// reference X shared by the link; the arrows are shifted up by the title-block height when
        /// they would fall over the title-block corner of their page.
        /// </summary>
        public static void draw_reference(Database db, Transaction tr, DwgBC dwgBC, string childHandle10, string parentHandle10, Point3d childPoin, Point3d parentPoint, double xArrow, Autodesk.AutoCAD.Colors.Color color, string layer)
        {
            double child_intervalStart = 0;
            double child_intervalEnd = 0;
            int child_intervalIndex = 0;

            double parent_intervalStart = 0;
            double parent_intervalEnd = 0;
            int parent_intervalIndex = 0;

            double parentPosY_child = 0;
            double childPosY_child = 0;
            double parentPosY_parent = 0;
            double childPosY_parent = 0;
            //
            double childPosX = 0, parentPosX = 0;

            double parentPosY_arrow = 0, childPosY_arrow = 0;

            // Right mode pages along X, so the page lookup uses X; otherwise it uses Y.
            if (Globals.ReportDirectionRight)
            {
                //для child_noCurved point
                (child_intervalStart, child_intervalEnd, child_intervalIndex) = GetInterval(childPoin.X);
                //для parent_noCurved point
                (parent_intervalStart, parent_intervalEnd, parent_intervalIndex) = GetInterval(parentPoint.X);
            }
            else
            {
                //для child_noCurved point
                (child_intervalStart, child_intervalEnd, child_intervalIndex) = GetInterval(childPoin.Y);
                //для parent_noCurved point
                (parent_intervalStart, parent_intervalEnd, parent_intervalIndex) = GetInterval(parentPoint.Y);
            }
            //
            if (child_intervalIndex != parent_intervalIndex)
            {
                // In right mode every page has the same top and bottom arrow rows: 5*scale below
                // pointUser.Y and 5*scale above the page bottom at pointUser.Y - LayoutY.
                if (Globals.ReportDirectionRight)
                {
                    //координата у горизонтального плана
                    childPosY_child = (pointUser.Y - 5 * scale);
                    parentPosY_child = pointUser.Y - LayoutY + 5 * scale;
                    //
                    childPosY_parent = (pointUser.Y - 5 * scale);
                    parentPosY_parent = pointUser.Y - LayoutY + 5 * scale;

                    #region child_parent_posX
                    //если опорная точка находится в промежутке страницы потомка(горизонтальная), то путь ссылки x-arrow,
                    //а на странице родителя ссылка смещается на ту же позицию относительно начала страницы
                    if (child_intervalStart < xArrow && xArrow < child_intervalEnd)
                    {
                        // xArrow on the child's page is used there as is and mapped to the same
                        // offset on the parent's page. Example: child page 100–200, parent page
                        // 300–400, xArrow 150 gives parentPosX 350.
                        childPosX = xArrow;
                        parentPosX = xArrow - child_intervalStart + parent_intervalStart;
                    }
                    //
                    //если опорная точка находится в промежутке страницы родителя(горизонтальная), то путь ссылки x-arrow,
                    //а на странице потомка ссылка смещается на ту же позицию относительно начала страницы
                    if (parent_intervalStart < xArrow && xArrow < parent_intervalEnd)
                    {
                        // Checked after the child case, so if xArrow lies on the parent's page
                        // this mapping wins and the child X is derived from it.
                        parentPosX = xArrow;
                        childPosX = xArrow - parent_intervalStart + child_intervalStart;
                    }
                    //x1 child
                    if (child_intervalIndex == 1 && childPosX > (child_intervalStart + LayoutX - 185 * scale))
                    {
                        // An arrow within 185*scale of the page's right edge would overlap the
                        // title block, so it is raised by that block's height: the big height on
                        // page 1, the little one on later pages.
                        childPosY_arrow = Globals.FrameHeightBig_New * scale;
                    }
                    else if (child_intervalIndex > 1 && childPosX > (child_intervalStart + LayoutX - 185 * scale))
                    {
                        childPosY_arrow = Globals.FrameHeightLittle * scale;
                    }
                    //
                    //x 1 parent
                    if (parent_intervalIndex == 1 && parentPosX > (parent_intervalStart + LayoutX - 185 * scale))
                    {
                        parentPosY_arrow = Globals.FrameHeightBig_New * scale;
                    }
                    else if (parent_intervalIndex > 1 && parentPosX > (parent_intervalStart + LayoutX - 185 * scale))
                    {
                        parentPosY_arrow = Globals.FrameHeightLittle * scale;
                    }
                    #endregion
                }
                else
                {
                    #region child_parent_posY
                    //вертикальный план
                    childPosY_child = (child_intervalStart - 5 * scale);
                    // In vertical layout each page's own start gives its top row, and its end plus
                    // the page gap gives its bottom row; X is xArrow on both pages.
                    parentPosY_child = child_intervalEnd + Globals.PageOffset * scale + 5 * scale;
                    //
                    childPosY_parent = (parent_intervalStart - 5 * scale);
                    parentPosY_parent = parent_intervalEnd + Globals.PageOffset * scale + 5 * scale;
                    //
                    childPosX = xArrow;
                    parentPosX = xArrow;
                    //x1 child
                    if (child_intervalIndex == 1 && childPosX > (pointUser.X + LayoutX - 185 * scale))
                    {
                        childPosY_arrow = Globals.FrameHeightBig_New * scale;
                    }
                    else if (child_intervalIndex > 1 && childPosX > (pointUser.X + LayoutX - 185 * scale))
                    {
                        childPosY_arrow = Globals.FrameHeightLittle * scale;
                    }
                    //x 1 parent
                    if (parent_intervalIndex == 1 && parentPosX > (pointUser.X + LayoutX - 185 * scale))
                    {
                        parentPosY_arrow = Globals.FrameHeightBig_New * scale;
                    }
                    else if (parent_intervalIndex > 1 && parentPosX > (pointUser.X + LayoutX - 185 * scale))
                    {
                        parentPosY_arrow = Globals.FrameHeightLittle * scale;
                    }
                    #endregion
                }
                // Row positions are computed before these checks, but nothing is drawn unless the
                // child handle resolves to a block. A missing parent entry also stops drawing, but
                // a null parent block only empties its label.
                if (childHandle10 == null)
                {
                    return;
                }
                if (!dwgBC.dictionary_Handle10_BlockData.TryGetValue(childHandle10, out BlockData childBlock))
                {
                    return;
                }
                if (childBlock == null)
                {
                    return;
                }
                string childPosName = childBlock.Position_name;
                //
                if (!dwgBC.dictionary_Handle10_BlockData.TryGetValue(parentHandle10, out BlockData parentBlock))
                {
                    return;
                }
                string parentPosName = "";
                if (parentBlock != null)
                {
                    parentPosName = parentBlock.Position_name;
                }
                //
                Point3d insertionPoint;
                insertionPoint = new Point3d();
                Point3d childPosPoint;
                childPosPoint= new Point3d();
                Point3d childPolylinePoint;
                childPolylinePoint = new Point3d();
                Point3d parentPolylinePoint;
                parentPolylinePoint = new Point3d();

                // Parent on an earlier page: the child gets a downward arrow at its page top
                // labelled with the parent. The parent gets an upward arrow at its page bottom
                // labelled with the child, raised by parentPosY_arrow when it falls over the
                // title-block corner.
                if (parent_intervalIndex < child_intervalIndex)
                {
                    childPosPoint = new Point3d(childPosX, childPosY_child, 0);
                    insertionPoint = new Point3d(childPosX, childPosY_child - 3 * scale, 0);
                    
                    parentPolylinePoint = new Point3d(parentPosX, parentPosY_parent + parentPosY_arrow, 0);
                    childPolylinePoint = new Point3d(parentPosX, parentPosY_parent + 3 * scale + parentPosY_arrow, 0);
                    if (parentBlock != null)
                    {
                        // Labels are 1.5*scale high and rotated 90 degrees; the parent-side label
                        // is skipped when the parent block is null.
                        mytext(db, tr, "к " + parentPosName + ", л." + parent_intervalIndex, insertionPoint.X, insertionPoint.Y, 90, 1.5 * scale, 7, "right", "0");
                    }
                    mytext(db, tr, "к " + childPosName + ", л." + child_intervalIndex, childPolylinePoint.X, childPolylinePoint.Y, 90, 1.5 * scale, 7, "left", "0");
                }
                else if (parent_intervalIndex > child_intervalIndex)
                {
                    // Parent on a later page: the roles swap, with the child's arrow at its page
                    // bottom and the parent's arrow at its page top, and the justification of each
                    // label flips to match.
                    childPosPoint = new Point3d(childPosX, parentPosY_child + childPosY_arrow, 0);
                    insertionPoint = new Point3d(childPosX, parentPosY_child + 3 * scale + childPosY_arrow, 0);
                    
                    parentPolylinePoint = new Point3d(parentPosX, childPosY_parent, 0);
                    childPolylinePoint = new Point3d(parentPosX, childPosY_parent - 3 * scale, 0);
                    mytext(db, tr, "к " + parentPosName + ", л." + parent_intervalIndex, insertionPoint.X, insertionPoint.Y, 90, 1.5 * scale, 7, "left", "0");
                    mytext(db, tr, "к " + childPosName + ", л." + child_intervalIndex, childPolylinePoint.X, childPolylinePoint.Y, 90, 1.5 * scale, 7, "right", "0");
                }

                // Each arrow is drawn from its text anchor toward the page edge point, in the
                // caller's color and layer.
                draw_polyline_arrow(db, tr, insertionPoint, childPosPoint, color, layer);
                draw_polyline_arrow(db, tr, childPolylinePoint, parentPolylinePoint, color, layer);
            }
        }
    }
}
