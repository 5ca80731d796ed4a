using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    /// <summary>
    /// Builds the table of fire alarm control zones (ЗКСПС): one row per zone of Globals.ZKPSList
    /// with the position names of its devices found in SearchList. The full layout adds the zone's
    /// algorithm and a sample of its hatch; the short one has the zone number and devices only.
    /// Like RepUgo and RepLines, the settings of the last call are kept in static fields.
    /// </summary>
    class RepZKPS
    {
        private static int wight = 420;
        private static int FormType = 0;//0 - Форма 5, 1 - форма 3
        private static int FormatType = 1;//1 - Экран, 2 - PDF, 3 - Exel, 4 - Word
        private static bool IsFull = true;
        public static List<SearchResultRecord> SearchList = new List<SearchResultRecord>();

        /// <summary>
        /// Format 1 places the table in the drawing as a framed block, placed with the jig; 2, 3
        /// and 4 export it to PDF, Excel and Word. Returns false when the user cancels or an export
        /// fails.
        /// </summary>
        public static bool MakeReportZKPS(int Form, List<SearchResultRecord> Search, bool Full, int Format)
        {
            FormType = Form;
            SearchList = Search;
            // The zone table's scope is fixed to the project's drawings: the documents window hides
            // its selection grid and hands the list over unfilled, so it is filled here.
            SearchList.Clear();
            foreach (string dwg in Globals.DwgList)
                SearchList.Add(new SearchResultRecord { Name = Path.GetFileNameWithoutExtension(dwg), DwgID = Globals.project_path + "\\Dwg\\" + dwg, Handle = "", Type = "file" });
            IsFull = Full;
            FormatType = Format;

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            StructDwgParam DwgParams = XmlUtils.GetDwgParams(Path.GetFileName(acDoc.Name));
            List<ZKPSRecord> ZKPSList = Globals.ZKPSList;

            if (FormatType == 1)
            {
                string BlockName = Globals.KeyReport + Guid.NewGuid().ToString("N");
                using (acDoc.LockDocument())
                {
                    bool drawed = true;
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        bool ok = true;
                        try
                        {
                            BlockTable bt = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable; if (bt == null || bt.IsErased) return false;
                            using (BlockTableRecord btrNew = new BlockTableRecord())
                            {
                                btrNew.Name = BlockName;
                                bt.UpgradeOpen();
                                bt.Add(btrNew);
                                acTrans.AddNewlyCreatedDBObject(btrNew, true);

                                int W = 420, H = 297;
                                ObjectId TextStyleID = BaseUtils.IdTextStyle(acCurDb);
                                List<ClassValueList> VL = new List<ClassValueList>(); for (int i = 0; i < 31; i++) VL.Add(new ClassValueList("", ""));
                                string format = "";
                                // As in the other table reports, the sheet must be at least 297 wide.
                                while (true)
                                {
                                    if (FormType == 0)
                                    {
                                        FrmFrame5 frDlg = new FrmFrame5();
                                        frDlg.IsFrame = false;
                                        frDlg.ReportName = "Таблица ЗКСПС";
                                        if (Application.ShowModalDialog(frDlg) != DialogResult.OK) return false;
                                        VL = frDlg.ValueList; W = frDlg.MaxX; H = frDlg.MaxY; format = frDlg.format;
                                        Globals.ReportDirectionRight = frDlg.ReportDirection == 0;
                                        if (W >= 297) { wight = W; break; }
                                    }
                                    else
                                    {
                                        FrmFrame3 frDlg = new FrmFrame3();
                                        frDlg.IsFrame = false;
                                        frDlg.ReportName = "Таблица ЗКСПС";
                                        if (Application.ShowModalDialog(frDlg) != DialogResult.OK) return false;
                                        VL = frDlg.ValueList; W = frDlg.MaxX; H = frDlg.MaxY; format = frDlg.format;
                                        Globals.ReportDirectionRight = frDlg.ReportDirection == 0;
                                        if (W >= 297) { wight = W; break; }
                                    }
                                    MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                                Rep_Select.Frame_Draw(acCurDb, acTrans, btrNew, W, H, TextStyleID, VL, format);

                                BlockTableRecord space = acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                                BlockReference MyBlock = new BlockReference(new Point3d(), btrNew.ObjectId);
                                MoveRotationScaleJig JigBlockRef = new MoveRotationScaleJig(new Point3d(), 1, DwgParams.Scale);
                                JigBlockRef.AddEntity(MyBlock);
                                if (JigBlockRef.Jig() == true)
                                {
                                    List<ObjectId> newitems = null;
                                    Cursor.Current = Cursors.WaitCursor;
                                    try
                                    {
                                        newitems = DrawReportZKPS(JigBlockRef.mLocation, acTrans, W, H, TextStyleID, VL, ZKPSList);
                                    }
                                    finally
                                    {
                                        // Extra page frames move with the main frame.
                                        if (newitems != null)
                                        {
                                            foreach (ObjectId id in newitems)
                                            {
                                                JigBlockRef.AddEntity((BlockReference)acTrans.GetObject(id, OpenMode.ForWrite));
                                            }
                                        }
                                        Cursor.Current = Cursors.Default;
                                    }

                                    StructLayer StructLayer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                    if (BaseUtils.CheckLayer(acCurDb, acTrans, StructLayer.LayerName, null) == true)
                                    {
                                        MyBlock.Layer = StructLayer.LayerName;
                                    }
                                    MyBlock.ColorIndex = 256;
                                    space.AppendEntity(MyBlock);
                                    acTrans.AddNewlyCreatedDBObject(MyBlock, true);
                                    Rep_Select.BigFrame_FillAtributes(acCurDb, acTrans, MyBlock, TextStyleID, VL, W);
                                    JigBlockRef.TransformEntities();
                                }
                                else
                                {
                                    drawed = false;
                                    return false;
                                }
                            }
                        }
                        catch { ok = false; }

                        if (ok && drawed) acTrans.Commit();
                        else acTrans.Abort();
                    }
                }
            }
            else//Вывод в PDF, Exel и Word
            {
                // The zone samples are drawn only to write their "<Name>-ZKPSList.png" previews to
                // Docs for the exporters; the transaction is not committed, so the drawing keeps
                // no trace of them.
                if (IsFull)
                {
                    using (acDoc.LockDocument())
                    {
                        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            foreach (ZKPSRecord zone in ZKPSList)
                            {
                                try
                                {
                                    CreateZKPSBlock(acTrans, acCurDb, zone);
                                }
                                catch
                                { }
                            }
                        }
                    }
                }

                if (FormatType == 2)
                {
                    if (TablePDF.PDF(ZKPSList, 4, SearchList, IsFull) == false) return false;
                }
                if (FormatType == 3)
                {
                    if (TableExel.Exel(ZKPSList, 2, SearchList, IsFull) == false) return false;
                }
                if (FormatType == 4)
                {
                    if (TableWord.Word(ZKPSList, 3, SearchList, IsFull) == false) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The sorted position names, joined by ", ", of the zone's devices that are in
        /// Globals.UgoList and whose drawing is in SearchList; "" when there is none.
        /// </summary>
        public static string GetZoneEquipment(ZKPSRecord zone)
        {
            List<string> ElemList = new List<string>();
            foreach (string handle in zone.UgoHandle.Split(';'))
            {
                if (handle != "")
                {
                    UgoRecord Ugo = Globals.UgoList.Find(item => item.Handle == handle);
                    if (Ugo != null && SearchList.Find(item => item.DwgID == Ugo.DwgID) != null)
                    {
                        ElemList.Add(Ugo.PositName);
                    }
                }
            }
            ElemList.Sort();
            return string.Join(", ", ElemList);
        }

        /// <summary>
        /// Draws the table into the drawing below the frame, page by page: the header, then one
        /// row per zone with devices. Each further page gets a small frame; their ids are returned.
        /// </summary>
        public static List<ObjectId> DrawReportZKPS(Point3d InsertPoint, Transaction tr, double MaxX, double MaxY,
                                                    ObjectId TextStyleID, List<ClassValueList> ValueList, List<ZKPSRecord> ZKPSList)
        {
            List<ObjectId> newbr = new List<ObjectId>();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(acDoc.Name));
            double CurTextHeight = XmlUtils.GetTextSettings().TableTextHeight;
            int rowHeight = IsFull ? 16 : 8;
            // Page 1 leaves room under the frame's stamp; later pages hold more rows.
            double MaxHeight = MaxY - 70;
            int PageNumber = 1;

            List<KeyValuePair<ZKPSRecord, string>> rows = new List<KeyValuePair<ZKPSRecord, string>>();
            foreach (ZKPSRecord zone in ZKPSList)
            {
                string equipment = GetZoneEquipment(zone);
                if (equipment != "")
                    rows.Add(new KeyValuePair<ZKPSRecord, string>(zone, equipment));
            }

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable; if (bt == null || bt.IsErased) return null;
            Table NewTable = NewZKPSTable(db, InsertPoint, Params, MaxX, MaxY, 0, 0, rowHeight);
            for (int i = 0; i < rows.Count; i++)
            {
                ZKPSRecord zone = rows[i].Key;
                NewTable.InsertRows(NewTable.Rows.Count, rowHeight, 1);
                int r = NewTable.Rows.Count - 1;
                try
                {
                    Rep_Select.InnerCell(NewTable, r, 0, zone.Name, CellAlignment.MiddleCenter);
                    if (IsFull)
                    {
                        Rep_Select.InnerCell(NewTable, r, 1, zone.Algorithm, CellAlignment.MiddleCenter);
                        string bn = CreateZKPSBlock(tr, db, zone);
                        Cell NewCell = NewTable.Cells[r, 2];
                        if (NewCell != null && bn != "")
                        {
                            NewCell.BlockTableRecordId = bt[bn];
                            NewCell.Alignment = CellAlignment.MiddleCenter;
                            NewCell.ContentLayout = CellContentLayout.BlockCentered;
                        }
                        Rep_Select.InnerCell(NewTable, r, 3, rows[i].Value, CellAlignment.MiddleLeft);
                    }
                    else
                    {
                        Rep_Select.InnerCell(NewTable, r, 1, rows[i].Value, CellAlignment.MiddleLeft);
                    }
                }
                catch
                { }

                // A new page starts when the next row would not fit, unless this was the last row.
                if (NewTable.Height + rowHeight > MaxHeight && i < rows.Count - 1)
                {
                    PlaceTable(acDoc, db, tr, NewTable, InsertPoint, Params, MaxX, MaxY, PageNumber, TextStyleID, CurTextHeight);
                    double XOffset = Globals.ReportDirectionRight ? PageNumber * (MaxX + Globals.PageOffset) : 0;
                    double YOffset = Globals.ReportDirectionRight ? 0 : PageNumber * (MaxY + Globals.PageOffset);
                    newbr.Add(Rep_Select.LittleTable_Draw(new Point3d(XOffset, YOffset, InsertPoint.Z), tr, db,
                                                          PageNumber, MaxX, MaxY, Params.Scale, TextStyleID, ValueList));
                    PageNumber++;
                    MaxHeight = MaxY - 30;
                    NewTable = NewZKPSTable(db, InsertPoint, Params, MaxX, MaxY, XOffset, YOffset, rowHeight);
                }
            }
            PlaceTable(acDoc, db, tr, NewTable, InsertPoint, Params, MaxX, MaxY, PageNumber, TextStyleID, CurTextHeight);
            return newbr;
        }

        /// <summary>
        /// A new table at the page's offset with the header rows: captions and column numbers.
        /// The full layout has number, algorithm, designation and equipment columns; the short one
        /// number and equipment. The equipment column takes the rest of the sheet width.
        /// </summary>
        private static Table NewZKPSTable(Database db, Point3d InsertPoint, StructDwgParam Params, double MaxX, double MaxY,
                                          double XOffset, double YOffset, int rowHeight)
        {
            Table tb = new Table();
            tb.TableStyle = db.Tablestyle;
            tb.SetRowHeight(8);
            tb.SetColumnWidth(10);
            tb.VerticalCellMargin = 0.5;
            tb.HorizontalCellMargin = 0.5;
            tb.Position = new Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale + XOffset * Params.Scale,
                                      InsertPoint.Y + (MaxY - 5) * Params.Scale - YOffset * Params.Scale,
                                      InsertPoint.Z);

            string[] captions = IsFull ? new[] { "Номер ЗКСПС", "Алгоритм", "Обозначение", "Наименование оборудования" }
                                       : new[] { "Номер ЗКСПС", "Наименование оборудования" };
            double[] widths = IsFull ? new double[] { 30, 30, 40, wight - 30 - 30 - 40 - 25 }
                                     : new double[] { 30, wight - 30 - 25 };
            tb.InsertRows(tb.Rows.Count, 16, 1);
            foreach (double width in widths)
                tb.InsertColumns(tb.Columns.Count, width, 1);
            // A new table has one default row and column; they go once the new ones are in.
            tb.DeleteColumns(0, 1);
            tb.DeleteRows(0, 1);
            for (int c = 0; c < captions.Length; c++)
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, c, captions[c], CellAlignment.MiddleCenter);
            tb.InsertRows(tb.Rows.Count, 8, 1);
            for (int c = 0; c < captions.Length; c++)
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, c, (c + 1).ToString(), CellAlignment.MiddleCenter);
            return tb;
        }

        /// <summary>Puts the table of a page into the drawing at that page's place.</summary>
        private static void PlaceTable(Document acDoc, Database db, Transaction tr, Table tb, Point3d InsertPoint, StructDwgParam Params,
                                       double MaxX, double MaxY, int PageNumber, ObjectId TextStyleID, double TextHeight)
        {
            double XO = Globals.ReportDirectionRight ? (PageNumber - 1) * (MaxX + Globals.PageOffset) : 0;
            double YO = Globals.ReportDirectionRight ? 0 : (PageNumber - 1) * (MaxY + Globals.PageOffset);
            Rep_Select.InsertAndFormatTable(acDoc, db, tr, tb, InsertPoint,
                new Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale + XO * Params.Scale,
                            InsertPoint.Y + (MaxY - 5) * Params.Scale - YO * Params.Scale,
                            InsertPoint.Z),
                Params.Scale, TextStyleID, TextHeight);
        }

        /// <summary>
        /// The zone's sample block "&lt;Name&gt;-ZKPSList": a 20 × 8 frame filled with the zone's
        /// hatch pattern, angle and colour. It is made once per drawing; its preview is written
        /// to Docs as "&lt;Name&gt;-ZKPSList.png" each time. Returns the block name.
        /// </summary>
        public static string CreateZKPSBlock(Transaction tr, Database db, ZKPSRecord zone)
        {
            string BlockName = zone.Name + "-ZKPSList";
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr;
            if (bt.Has(BlockName))
            {
                btr = tr.GetObject(bt[BlockName], OpenMode.ForWrite) as BlockTableRecord;
            }
            else
            {
                btr = new BlockTableRecord();
                btr.Name = BlockName;
                bt.UpgradeOpen();
                bt.Add(btr);
                tr.AddNewlyCreatedDBObject(btr, true);

                Polyline frame = new Polyline();
                frame.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                frame.AddVertexAt(1, new Point2d(20, 0), 0, 0, 0);
                frame.AddVertexAt(2, new Point2d(20, 8), 0, 0, 0);
                frame.AddVertexAt(3, new Point2d(0, 8), 0, 0, 0);
                frame.Closed = true;
                btr.AppendEntity(frame);
                tr.AddNewlyCreatedDBObject(frame, true);

                Hatch hatch = new Hatch();
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                hatch.SetHatchPattern(HatchPatternType.PreDefined, string.IsNullOrEmpty(zone.Hatch) ? "ZIGZAG" : zone.Hatch);
                double angle;
                double.TryParse(zone.Angle, out angle);
                hatch.PatternAngle = angle * Math.PI / 180;
                short colorIndex;
                if (short.TryParse(zone.Color, out colorIndex))
                {
                    hatch.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex);
                    frame.Color = hatch.Color;
                }
                ObjectIdCollection loop = new ObjectIdCollection();
                loop.Add(frame.ObjectId);
                hatch.AppendLoop((int)HatchLoopTypes.Default, loop);
                hatch.EvaluateHatch(true);
            }

            Bitmap Icon = BaseUtils.GetImageUgo(btr);
            btr.PreviewIcon = Icon;
            if (Icon != null)
            {
                using (FileStream png = File.Create(Globals.project_path + "\\Docs\\" + BlockName + ".png")) Icon.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            return BlockName;
        }
    }
}
