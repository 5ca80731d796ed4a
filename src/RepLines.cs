/*
 * Collects cable lines from project drawings and reports them as a table, either drawn into the
 * current drawing or handed to a PDF, Excel or Word writer. MakeReportTableCabelLines stores its
 * arguments in static fields, reads the records with GetCabelLinesList, and for screen output
 * places a framed block with a jig before DrawReportTableCabelLines lays the rows out page by
 * page. GetCabelLinesList reads the drawing list from the project XML file and opens each drawing
 * named in SearchList, either through the open document or from disk. ReadCabelLines then keeps
 * model-space Line entities that carry cable XML and pass the search filter. CreateLineTypeBlock
 * builds a short sample-line block per layer for the graphic column and saves its preview as a
 * PNG. SearchList and SearchType must be set, normally by MakeReportTableCabelLines, before the
 * readers run.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace TelroVex
{
    /// <summary>
    /// All state is static, so each call to MakeReportTableCabelLines overwrites the settings that
    /// the readers and the header builder then use.
    /// </summary>
    class RepLines
    {
        /// <summary>
        /// Page width in drawing units that AddTableHeader splits among the columns; it starts at
        /// 420 and is replaced by the width accepted in the frame dialog, which is at least 297.
        /// </summary>
        private static int wight = 420;
        /// <summary>
        /// Selects the frame dialog: 0 shows FrmFrame5 and any other value shows FrmFrame3.
        /// </summary>
        private static int FormType = 0;//0 - Форма 5, 1 - форма 3
        /// <summary>
        /// Output target: 1 draws the table in the drawing, 2, 3 and 4 call the PDF, Excel and Word
        /// writers, and any other value writes nothing but still returns true.
        /// </summary>
        private static int FormatType = 1;//1 - Экран, 2 - PDF, 3 - Exel, 4 - Word
        /// <summary>
        /// Passed unchanged to RepUgo.IsSearchObject for every object that carries cable data.
        /// </summary>
        private static int SearchType = 1;
        /// <summary>
        /// Set by the dialog loop according to which frame form was accepted.
        /// </summary>
        private static bool IsForm5 = true;//Если форма 5 - true, иначе - false
        public static List<SearchResultRecord> SearchList = new List<SearchResultRecord>();
        /// <summary>
        /// Tests whether the current page's table is full after a row was added. On a break it
        /// draws the next page's small frame, builds a fresh table with the header and returns the
        /// full table through the return value while tb now refers to the new one; otherwise it
        /// returns null and tb is unchanged. RowNumber counts from 1, and BottomCount rows are
        /// added to the height test.
        /// </summary>
        private static Table CheckPageBreak(ref Table tb, int RowNumber, int RowCount, int BottomCount, ref List<ObjectId> newbr,
                                ref TableContext ctx)
        {
            Table rval; Table tbVoid = null;
            bool NewTable = false;
            // Page 1 keeps the MaxY - 70 limit set by the caller; later pages get MaxY - 30 and so
            // hold more rows. With MaxY 297 that is 227 on page 1 and 267 afterwards.
            if (ctx.PageNumber > 1)
            {
                ctx.MaxHeight = ctx.MaxY - 30;
            }
            // A break is only considered when one more row plus BottomCount rows would overflow,
            // which with rowHeight 8 and BottomCount 4 means a height above MaxHeight - 40. It
            // then happens if even a single further row would overflow, or if this row is the last
            // or next-to-last record (RowCount - RowNumber is 0 or 1).
            if (tb.Height + ctx.rowHeight + BottomCount * ctx.rowHeight > ctx.MaxHeight)
            {
                if (tb.Height + ctx.rowHeight > ctx.MaxHeight)
                {
                    NewTable = true;
                }
                else if (RowCount - RowNumber < 2)
                {
                    NewTable = true;
                }
            }
            else
            {
                NewTable = false;
            }

            if (NewTable)
            {
                // PageNumber is still the page being closed, so the new frame sits one page stride
                // further: on page 1 it goes to 1 * (MaxX + PageOffset), to the right or downwards
                // according to Globals.ReportDirectionRight.
                double XOffset, YOffset;
                if (Globals.ReportDirectionRight)
                {
                    XOffset = ctx.PageNumber * (ctx.MaxX + Globals.PageOffset);
                    YOffset = 0;
                }
                else
                {
                    XOffset = 0;
                    YOffset = ctx.PageNumber * (ctx.MaxY + Globals.PageOffset);
                }
                // The frame id goes into newbr, which DrawReportTableCabelLines returns so that
                // MakeReportTableCabelLines can add the frames to the jig.
                ObjectId ID = Rep_Select.LittleTable_Draw(new Point3d(XOffset, YOffset, ctx.InsertPoint.Z), ctx.tr, ctx.db,
                                                          ctx.PageNumber, ctx.MaxX, ctx.MaxY, ctx.Params.Scale, ctx.TextStyleID, ctx.ValueList);
                newbr.Add(ID);

                Table NewTableTmp = new Table();
                try
                {
                    // Style, sizes, margins and anchor follow the first table's setup, with the
                    // anchor shifted by the page offset multiplied by Params.Scale.
                    NewTableTmp.TableStyle = ctx.db.Tablestyle;

                    NewTableTmp.SetRowHeight(ctx.rowHeight);
                    NewTableTmp.SetColumnWidth(ctx.colWidth);
                    NewTableTmp.VerticalCellMargin = 0.5;
                    NewTableTmp.HorizontalCellMargin = 0.5;
                    NewTableTmp.Position = new Point3d(ctx.InsertPoint.X + Globals.LeftMargin * ctx.Params.Scale + XOffset * ctx.Params.Scale,
                                                       ctx.InsertPoint.Y + (ctx.MaxY - 5) * ctx.Params.Scale - YOffset * ctx.Params.Scale,
                                                       ctx.InsertPoint.Z);

                    AddTableHeader(ref NewTableTmp, ref ctx);

                    // Each continuation table gets two blank rows after its header.
                    NewTableTmp.InsertRows(NewTableTmp.Rows.Count, ctx.rowHeight, 1);
                    NewTableTmp.InsertRows(NewTableTmp.Rows.Count, ctx.rowHeight, 1);
                }
                finally
                {
                    // Runs even if building the new table throws. It stretches the finished
                    // table's middle columns to fill MaxX minus columns 0 and 3 minus 25, split
                    // 3:1. With MaxX 420 and outer widths 30 and 40, ww = 81.25, so column 1
                    // becomes 243.75 and column 2 becomes 81.25.
                    double w0 = tb.ColumnWidth(0);
                    double w3 = tb.ColumnWidth(3);
                    double ww = (ctx.MaxX - w0 - w3 - 25) / 4;
                    tb.Columns[1].Width = ww * 3;
                    tb.Columns[2].Width = ww;

                    // The full table is handed back to the caller for insertion, and later rows go
                    // into the table that tb now refers to.
                    tbVoid = tb;
                    tb = NewTableTmp;
                }
            }
            rval = tbVoid;
            return rval;
        }
        /// <summary>
        /// Turns a fresh table into the four-column layout with a caption row and a numbering row.
        /// The middle widths use integer division on wight: for 420, (420 - 30 - 40) / 4 = 87,
        /// giving columns of 30, 261, 87 and 40.
        /// </summary>
        private static void AddTableHeader(ref Table tb, ref TableContext ctx)
        {
            // The caption row and the four columns are appended after whatever the table already
            // holds, and then the first existing column and row are deleted. All cells are filled
            // at Rows.Count - 1, so they always target the row just added.
            tb.InsertRows(tb.Rows.Count, 16, 1);
            double col = (wight - 30 - 40) / 4;
            tb.InsertColumns(tb.Columns.Count, 30, 1);
            tb.InsertColumns(tb.Columns.Count, col * 3, 1);
            tb.InsertColumns(tb.Columns.Count, col, 1);
            tb.InsertColumns(tb.Columns.Count, 40, 1);
            tb.DeleteColumns(0, 1);
            tb.DeleteRows(0, 1);

            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "Обозначение", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "Марка кабеля", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "Тип линии связи", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "Граф. обозначение", CellAlignment.MiddleCenter);

            // The second header row holds the column numbers 1 to 4 at the normal row height,
            // while the caption row above it is 16 units high.
            tb.InsertRows(tb.Rows.Count, ctx.rowHeight, 1);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "1", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "2", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "3", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "4", CellAlignment.MiddleCenter);
        }
        /// <summary>
        /// Entry point of the cable line report. It copies its arguments into the static fields the
        /// readers rely on. It then either builds the on-screen table (Format 1) or collects the
        /// records and passes them to an exporter. It returns false on dialog cancel, jig cancel,
        /// an unavailable block table or a failed export.
        /// </summary>
        public static bool MakeReportTableCabelLines(int Form, List<SearchResultRecord> Search, int Format, int SearchT)
        {
            FormType = Form;
            SearchList = Search;
            FormatType = Format;
            SearchType = SearchT;
            List<CabelLineRecord> CabelLines;

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            StructDwgParam DwgParams = XmlUtils.GetDwgParams(Path.GetFileName(acDoc.Name));

            // Appending a GUID formatted without dashes gives each report its own block name, so
            // the erase branch below only runs if that exact name is already defined.
            string BlockName = Globals.KeyReport + Guid.NewGuid().ToString("N");

            if (FormatType == 1)
            {
                using (acDoc.LockDocument())
                {
                    bool drawed = true;//Если false - то ничего не добавлено, менять ничего не нужно

                    // Any return inside this using leaves the transaction uncommitted, and
                    // disposing it then rolls back the new block definition and everything drawn
                    // into it.
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        bool ok = true;
                        try
                        {
                            BlockTable bt = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable; if (bt == null || bt.IsErased) return false;
                            if (bt.Has(BlockName))
                            {
                                BlockTableRecord br = acTrans.GetObject(bt[BlockName], OpenMode.ForWrite) as BlockTableRecord;

                                if (br != null && !br.IsErased)
                                {
                                    br.Erase();
                                    br.Dispose();
                                }
                            }

                            // The definition is added to the block table before drawing, so the
                            // frame can be drawn into it and a reference can later be made from
                            // its name.
                            using (BlockTableRecord btrNew = new BlockTableRecord())
                            {
                                btrNew.Name = BlockName;
                                bt.UpgradeOpen();
                                ObjectId btrIdNew = bt.Add(btrNew);
                                acTrans.AddNewlyCreatedDBObject(btrNew, true);

                                int W = 0, H = 0;
                                // Defaults of 420 by 297 that the accepted dialog result replaces.
                                W = 420; H = 297;
                                ObjectId TextStyleID = BaseUtils.IdTextStyle(acCurDb);

                                // Thirty-one empty name/value pairs serve as the default value
                                // list; the dialog's own list replaces it on OK.
                                List<ClassValueList> VL = new List<ClassValueList>(); for (int i = 0; i < 31; i++) VL.Add(new ClassValueList("", ""));
                                string format = "";
                                // Loops until a page at least 297 wide is accepted. A narrower
                                // choice shows a message and reopens the same dialog, and Cancel
                                // ends the whole method with false.
                                while (true)
                                {
                                    if (FormType == 0)
                                    {
                                        FrmFrame5 frDlg = new FrmFrame5();
                                        frDlg.IsFrame = false;
                                        frDlg.ReportName = "Таблица линий связи";
                                        if (Application.ShowModalDialog(frDlg) == DialogResult.OK)
                                        {
                                            VL = frDlg.ValueList;
                                            W = frDlg.MaxX;
                                            H = frDlg.MaxY;
                                            format = frDlg.format;
                                            // ReportDirection 0 lays later pages out to the right,
                                            // and any other value lays them out downwards.
                                            Globals.ReportDirectionRight = frDlg.ReportDirection == 0;
                                            if (W >= 297) { IsForm5 = true; wight = W; break; }
                                            else MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        FrmFrame3 frDlg = new FrmFrame3();
                                        frDlg.IsFrame = false;
                                        frDlg.ReportName = "Таблица линий связи";
                                        if (Application.ShowModalDialog(frDlg) == DialogResult.OK)
                                        {
                                            VL = frDlg.ValueList;
                                            W = frDlg.MaxX;
                                            H = frDlg.MaxY;
                                            format = frDlg.format;
                                            Globals.ReportDirectionRight = frDlg.ReportDirection == 0;
                                            if (W >= 297) { IsForm5 = false; wight = W; break; }
                                            else MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                }
                                // The frame is drawn into the block definition, not into the
                                // current space.
                                Rep_Select.Frame_Draw(acDoc.Database, acTrans, btrNew, W, H, TextStyleID, VL, format);
                                if (bt.Has(BlockName))
                                {
                                    BlockTableRecord space = acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                                    BlockTableRecord btr = acTrans.GetObject(bt[BlockName], OpenMode.ForRead) as BlockTableRecord;

                                    // The reference starts at the origin; the jig then moves,
                                    // rotates and scales it, starting from the drawing scale.
                                    BlockReference MyBlock = new BlockReference(new Point3d(), btr.ObjectId);

                                    MoveRotationScaleJig JigBlockRef = new MoveRotationScaleJig(new Point3d(), 1, DwgParams.Scale);
                                    JigBlockRef.AddEntity(MyBlock);

                                    // Records are read and tables drawn only after the user
                                    // confirms the placement, using the location the jig chose.
                                    if (JigBlockRef.Jig() == true)
                                    {
                                        List<ObjectId> newitems = null;
                                        Cursor.Current = Cursors.WaitCursor;
                                        try
                                        {
                                            CabelLines = GetCabelLinesList();
                                            // Tables are created in the same transaction as the
                                            // frame, so they are committed or rolled back together
                                            // with it.
                                            newitems = DrawReportTableCabelLines(JigBlockRef.mLocation, acTrans, btrNew, W, H, TextStyleID, VL, CabelLines);
                                        }
                                        finally
                                        {
                                            // Page frames returned by the drawing step are added
                                            // to the jig, so the final transformation also applies
                                            // to them. If drawing threw, newitems stays null and
                                            // no frames are added.
                                            if (newitems != null)
                                            {
                                                foreach (ObjectId version in newitems)
                                                {
                                                    BlockReference Right = (BlockReference)acTrans.GetObject(version, OpenMode.ForWrite);
                                                    JigBlockRef.AddEntity(Right);
                                                }
                                            }
                                            Cursor.Current = Cursors.Default;
                                        }

                                        // The frame block goes on the layer configured for frames
                                        // when CheckLayer confirms that layer, and otherwise keeps
                                        // the current layer. Colour index 256 means ByLayer.
                                        StructLayer StructLayer; StructLayer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                        if (BaseUtils.CheckLayer(acDoc.Database, acTrans, StructLayer.LayerName, null) == true)
                                        {
                                            MyBlock.Layer = StructLayer.LayerName;
                                        }
                                        MyBlock.ColorIndex = 256;
                                        space.AppendEntity(MyBlock);
                                        acTrans.AddNewlyCreatedDBObject(MyBlock, true);

                                        Rep_Select.BigFrame_FillAtributes(acDoc.Database, acTrans, MyBlock, TextStyleID, VL, W);

                                        // Applies the jig's final transformation to every entity
                                        // added to it: the main reference and any page frames.
                                        JigBlockRef.TransformEntities();
                                    }
                                    else
                                    {
                                        // Jig cancelled: returning here disposes the transaction
                                        // without a commit, which discards the definition and the
                                        // frame.
                                        drawed = false;
                                        return false;
                                    }
                                }
                            }
                        }
                        catch { ok = false; }
                        finally {; }

                        // A caught exception aborts the transaction, but the method still
                        // continues to the final return true.
                        if (ok == true)
                        {
                            if (drawed == true) acTrans.Commit();
                            else acTrans.Abort();
                        }
                        else
                        {
                            acTrans.Abort();
                        }
                    }
                }
            }
            else//Вывод в PDF, Exel и Word
            {
                // Non-screen formats read the records straight away, with no dialog and no
                // placement.
                CabelLines = GetCabelLinesList();
                using (acDoc.LockDocument())
                {

                    // This transaction is never committed, so the sample-line blocks are discarded
                    // when it is disposed. The PNG previews that CreateLineTypeBlock writes into
                    // the project's Docs folder remain. A failure on one record is ignored and the
                    // loop goes on.
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        //Подготовка блоков для вывода в PDF
                        foreach (CabelLineRecord CL in CabelLines)
                        {
                            try
                            {
                                string bn = CreateLineTypeBlock(acTrans, acCurDb, CL.Layer);
                            }
                            catch
                            { }
                        }

                    }
                }

                // Format 2 goes to PDF, 3 to Excel and 4 to Word, each with its own fixed second
                // argument. A writer returning false makes the method return false.
                if (FormatType == 2)
                {
                    if (TablePDF.PDF(CabelLines, 4) == false)
                    {
                        return false;
                    }
                }
                if (FormatType == 3)
                {
                    if (TableExel.Exel(CabelLines, 2) == false)
                    {
                        return false;
                    }
                }
                if (FormatType == 4)
                {
                    if (TableWord.Word(CabelLines, 3) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gathers records from every project drawing that appears in SearchList into one list, so
        /// that ReadCabelLines removes duplicates across drawings as well. An empty project_path or
        /// a missing project file yields an empty list.
        /// </summary>
        public static List<CabelLineRecord> GetCabelLinesList()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            List<CabelLineRecord> CabelLines = new List<CabelLineRecord>();

            XmlDocument XMLDoc = new XmlDocument();
            if (Globals.project_path != "")
            {
                if (File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName) == false)
                {
                    return CabelLines;
                }
                XMLDoc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);

                XmlElement project = XMLDoc.DocumentElement;
                // //project_file matches such elements at any depth. Entries without a file_name
                // child are skipped.
                XmlNodeList nodeList = project.SelectNodes("//project_file");

                foreach (XmlNode node in nodeList)
                {
                    XmlNode Itemnode = node.SelectSingleNode("file_name"); if (Itemnode == null) continue;
                    string DwgName = Itemnode.InnerText;

                    bool found = false;
                    // Linear search per project entry, using an exact, case-sensitive comparison
                    // of the full path.
                    foreach (SearchResultRecord SRR in SearchList)
                    {
                        if (SRR.DwgID == Globals.project_path + "\\Dwg\\" + DwgName)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == true)
                    {
                        // A drawing already open in the editor is read through its own database.
                        // Otherwise the file is loaded from disk into a side database.
                        Document drawing = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + DwgName);
                        if (drawing == null)
                        {
                            // The active document is locked while the side database is read.
                            drawing = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            using (drawing.LockDocument())
                            {
                                //Если документ не открыт - открываем файл и читаем.
                                using (Database db = new Database(false, true))
                                {
                                    // Database(false, true) creates an empty database with no
                                    // document, ready for ReadDwgFile. The file is opened with
                                    // read sharing, and the password argument is empty.
                                    using (Transaction Tr = db.TransactionManager.StartTransaction())
                                    {
                                        bool tr_ok = true;
                                        try
                                        {
                                            // continue moves to the next project entry; the using
                                            // blocks first dispose the transaction and the side
                                            // database.
                                            if (File.Exists(Globals.project_path + "\\Dwg\\" + DwgName) == false) continue;
                                            db.ReadDwgFile(Globals.project_path + "\\Dwg\\" + DwgName,
                                                            System.IO.FileShare.Read, true, "");
                                            ReadCabelLines(Globals.project_path + "\\Dwg\\" + DwgName, db, Tr, ref CabelLines);
                                        }
                                        catch { tr_ok = false; }
                                        finally { ; }

                                        // Only reads happen here. After an error, records added
                                        // before it stay in the list, but the rest of that drawing
                                        // is skipped.
                                        if (tr_ok == true)
                                        {
                                            Tr.Commit();
                                        }
                                        else
                                        {
                                            Tr.Abort();
                                        }
                                    }
                                        
                                }
                            }
                        }
                        else
                        {
                            //Если документ открыт - используем его
                            using (drawing.LockDocument())
                            {
                                using (Transaction Tr = drawing.Database.TransactionManager.StartTransaction())
                                {
                                    bool tr_ok = true;
                                    try
                                    {
                                        ReadCabelLines(drawing.Name, drawing.Database, Tr, ref CabelLines);
                                    }
                                    catch { tr_ok = false; }
                                    finally { ; }

                                    if (tr_ok == true)
                                    {
                                        Tr.Commit();
                                    }
                                    else
                                    {
                                        Tr.Abort();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return CabelLines;
        }

        /// <summary>
        /// Scans one drawing's model space for Line entities that carry cable XML under
        /// Globals.KeyCabel and pass the search filter. For each distinct visual name it adds one
        /// record to CabelLines. The file name part of DwgName picks the drawing parameters, and
        /// the full DwgName is passed to the filter.
        /// </summary>
        public static void ReadCabelLines(string DwgName, Database db, Transaction tr, ref List<CabelLineRecord> CabelLines)
        {
            RXClass rxc = RXObject.GetClass(typeof(BlockReference));
            StructDwgParam Params; Params = XmlUtils.GetDwgParams(Path.GetFileName(DwgName));

            // One XmlDocument is reused for every object; each LoadXml call replaces its previous
            // content.
            XmlDocument calc = new XmlDocument();

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable; if (bt == null || bt.IsErased) return;
            BlockTableRecord space = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (space == null || space.IsErased) return;
            foreach (ObjectId id in space)
            {
                DBObject SearchObj = tr.GetObject(id, OpenMode.ForRead); if (SearchObj == null || SearchObj.IsErased) continue;
                ObjectId extDict = SearchObj.ExtensionDictionary;
                // An object without an extension dictionary carries no cable data and is skipped.
                if (extDict == ObjectId.Null) continue;

                DBDictionary db1 = (DBDictionary)tr.GetObject(extDict, OpenMode.ForRead); if (db1 == null || db1.IsErased) continue;
                if (!(db1.Contains(Globals.KeyCabel))) continue;

                // The first typed value of the xrecord holds the XML text, and no other value is
                // read. Malformed XML makes LoadXml throw, which ends the whole scan and is caught
                // by the caller.
                ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, SearchObj, Globals.KeyCabel);
                if (rb == null) continue;
                TypedValue[] values = rb.AsArray(); string MyXML = values[0].Value.ToString();
                calc.LoadXml(MyXML);
                XmlNode CalcNode = calc.DocumentElement;

                // The filter runs for every object with cable data, non-lines included, before the
                // Line test below.
                bool ts = false;
                if (SearchObj != null && !SearchObj.IsErased)
                {
                    ts = RepUgo.IsSearchObject(db, tr, SearchObj, DwgName, Globals.KeyCabel, SearchType, SearchList);
                }

                if ((SearchObj is Line) && ts)
                {
                    Line L = SearchObj as Line;
                    Autodesk.AutoCAD.Geometry.Point3d PointStart = L.StartPoint;
                    Autodesk.AutoCAD.Geometry.Point3d PointEnd = L.EndPoint;

                    string PositName = "";
                    string LineType = XmlUtils.GetAttributValue(CalcNode, "type", "");
                    string LineName = XmlUtils.GetAttributValue(CalcNode, "line_name", "");

                    string type_id = XmlUtils.GetAttributValue(CalcNode, "id", "");
                    // A missing id falls back to "0" before the cable name and the default cable
                    // data are looked up.
                    if (type_id == "") type_id = "0";
                    string CabelName = XmlUtils.GetFullCabelName(type_id);
                    StructCabel Cabel = XmlUtils.GetDefaultDataCabel(type_id, LineType);

                    // Lines that IsLineFromMain accepts get "x.y" after the cable's default name
                    // prefix, and all others get "n". A prefix of L would give Lx.y or Ln.
                    if (LineUtils.IsLineFromMain(LineName))
                    {
                        PositName = Cabel.DEf_LS_NAME + "x.y";
                    }
                    else
                    {
                        PositName = Cabel.DEf_LS_NAME + "n";
                    }

                    // A line is skipped when an earlier record's CabelName equals this cable's
                    // Visual_name. The first matching line found therefore supplies the object id,
                    // position name and layer.
                    CabelLineRecord FR = CabelLines.Find(delegate (CabelLineRecord Item) { return Item.CabelName == Cabel.Visual_name; });

                    if (FR == null && type_id != "")
                    {
                        // The line's layer is stored so that CreateLineTypeBlock can draw a sample
                        // in that layer's colour, linetype and lineweight.
                        CabelLineRecord CLR = new CabelLineRecord(id, PositName, CabelName,
                                                          Cabel.Visual_name,
                                                          L.Layer, "");
                        CabelLines.Add(CLR);
                    }
                }
            }
        }
        /// <summary>
        /// Page and drawing state shared by the table builders. Because it is a struct, it is
        /// passed by ref so that changes CheckPageBreak makes to PageNumber and MaxHeight reach
        /// DrawReportTableCabelLines.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        struct TableContext
        {
            /// <summary>
            /// Number of the page being filled, starting at 1.
            /// </summary>
            public int PageNumber;
            /// <summary>
            /// Height limit for the current page's table: MaxY - 70 on page 1 and MaxY - 30
            /// afterwards.
            /// </summary>
            public double MaxHeight;
            public double MaxY;
            /// <summary>
            /// Height of every data row and of the numbering row; 8 in this file.
            /// </summary>
            public int rowHeight;
            public double MaxX;
            /// <summary>
            /// Location chosen in the jig, from which every page position is computed.
            /// </summary>
            public Point3d InsertPoint;
            public Transaction tr;
            public Database db;
            public StructDwgParam Params;
            public ObjectId TextStyleID;
            /// <summary>
            /// Frame value list passed to each small page frame.
            /// </summary>
            public List<ClassValueList> ValueList;
            public int colWidth;
        }


        /// <summary>
        /// Lays the records out as one table per page and inserts each table into the drawing. It
        /// returns the ids of the small frames drawn for pages after the first, or null if the
        /// block table cannot be opened.
        /// </summary>
        public static List<ObjectId> DrawReportTableCabelLines(Point3d InsertPoint, Transaction tr, BlockTableRecord btrRecord,
                                                                 double MaxX, double MaxY, ObjectId TextStyleID,
                                                                 List<ClassValueList> ValueList, List<CabelLineRecord> CabelLines)
        {
            TableContext ctx;
            // The struct is declared without new, so every field is assigned here before it is
            // read.
            ctx.MaxY = MaxY; ctx.MaxX = MaxX; ctx.InsertPoint = InsertPoint; ctx.tr = tr;
            ctx.TextStyleID = TextStyleID; ctx.ValueList = ValueList;

            List<ObjectId> newbr = new List<ObjectId>();
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            ctx.db = acDoc.Database; Editor ed = acDoc.Editor; ctx.rowHeight = 8; ctx.colWidth = 10;


            // Page 1 allows MaxY - 70. With MaxY 297, the table may grow to 227 before rows move
            // to the next page.
            ctx.MaxHeight = ctx.MaxY - 70; ctx.PageNumber = 1; ctx.Params = XmlUtils.GetDwgParams(Path.GetFileName(acDoc.Name));
            Table NewTable;

            StructTextSettings TextSettings; TextSettings = XmlUtils.GetTextSettings();
            double CurTextHeight = TextSettings.TableTextHeight;
            using (acDoc.LockDocument())
            {
                BlockTable bt = ctx.tr.GetObject(ctx.db.BlockTableId, OpenMode.ForRead) as BlockTable; if (bt == null || bt.IsErased) return null;
                NewTable = new Table();
                try
                {
                    NewTable.TableStyle = ctx.db.Tablestyle;

                    NewTable.SetRowHeight(ctx.rowHeight);
                    NewTable.SetColumnWidth(ctx.colWidth);
                    NewTable.VerticalCellMargin = 0.5;
                    NewTable.HorizontalCellMargin = 0.5;
                    // The table is anchored LeftMargin to the right of the insert point and 5
                    // units below the page top, with both distances multiplied by the drawing
                    // scale.
                    NewTable.Position = new Point3d(ctx.InsertPoint.X + Globals.LeftMargin * ctx.Params.Scale,
                                                    ctx.InsertPoint.Y + (ctx.MaxY - 5) * ctx.Params.Scale,
                                                    ctx.InsertPoint.Z);

                    AddTableHeader(ref NewTable, ref ctx);

                    // i counts records from 1, so CheckPageBreak can tell how many remain.
                    int i = 0;
                    foreach (CabelLineRecord CL in CabelLines)
                    {
                        i++;
                        NewTable.InsertRows(NewTable.Rows.Count, ctx.rowHeight, 1);

                        // If filling a row fails, the error is ignored and the row stays in the
                        // table, possibly only partly filled.
                        try
                        {
                            Rep_Select.InnerCell(NewTable, NewTable.Rows.Count - 1, 0, CL.PositName, CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(NewTable, NewTable.Rows.Count - 1, 1, CL.LineType, CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(NewTable, NewTable.Rows.Count - 1, 2, CL.CabelName, CellAlignment.MiddleCenter);

                            // Column 3 shows the sample-line block for the record's layer, which
                            // is created or refreshed for each record. The block is centred in the
                            // cell and kept at its own size instead of being auto-scaled.
                            string bn = CreateLineTypeBlock(ctx.tr, acDoc.Database, CL.Layer);
                            Cell NewCell = NewTable.Cells[NewTable.Rows.Count - 1, 3];
                            if (NewCell != null)
                            {
                                NewCell.Alignment = CellAlignment.BottomLeft;

                                if (bn != "")
                                {
                                    NewCell.BlockTableRecordId = bt[bn];
                                    NewCell.Alignment = CellAlignment.MiddleCenter;
                                    NewCell.ContentLayout = CellContentLayout.BlockCentered;
                                    if (NewCell.Contents.Count > 0)
                                    {
                                        NewCell.Contents[0].IsAutoScale = false;
                                    }
                                }
                            }
                        }
                        catch
                        { }

                        // Four rows are added to the height test. When a page breaks, bnt is the
                        // full table and NewTable already refers to the next page's table.
                        Table bnt = CheckPageBreak(ref NewTable, i, CabelLines.Count, 4, ref newbr, ref ctx);
                        if (bnt != null)
                        {
                            // The full table belongs to page PageNumber, so its offset uses
                            // PageNumber - 1. Page 1 stays at the insert point, and page 2 lies
                            // one stride of MaxX + PageOffset away. PageNumber only increases
                            // after the insert.
                            double XOffset, YOffset;
                            if (Globals.ReportDirectionRight)
                            {
                                XOffset = (ctx.PageNumber - 1) * (ctx.MaxX + Globals.PageOffset);
                                YOffset = 0;
                            }
                            else
                            {
                                XOffset = 0;
                                YOffset = (ctx.PageNumber - 1) * (ctx.MaxY + Globals.PageOffset);
                            }
                            Rep_Select.InsertAndFormatTable(acDoc, ctx.db, ctx.tr, bnt, ctx.InsertPoint, new Point3d(ctx.InsertPoint.X + Globals.LeftMargin * ctx.Params.Scale + XOffset * ctx.Params.Scale,
                                                                                                               ctx.InsertPoint.Y + (ctx.MaxY - 5) * ctx.Params.Scale - YOffset * ctx.Params.Scale,
                                                                                                               ctx.InsertPoint.Z),
                                                                                                       ctx.Params.Scale, ctx.TextStyleID, CurTextHeight);
                    ctx.PageNumber++;
                        }
                    }

                    // A closing row is appended; its first three cells are merged and given empty
                    // text.
                    string CR = "";

                    NewTable.InsertRows(NewTable.Rows.Count, ctx.rowHeight, 1);
                    NewTable.MergeCells(CellRange.Create(NewTable, NewTable.Rows.Count - 1, 0, NewTable.Rows.Count - 1, 2));
                    Rep_Select.InnerCell(NewTable, NewTable.Rows.Count - 1, 0, CR, CellAlignment.MiddleLeft);
                    

                    // The last table goes on the current page, using the same offset rule as the
                    // pages before it.
                    double XO, YO;
                    if (Globals.ReportDirectionRight)
                    {
                        XO = (ctx.PageNumber - 1) * (ctx.MaxX + Globals.PageOffset);
                        YO = 0;
                    }
                    else
                    {
                        XO = 0;
                        YO = (ctx.PageNumber - 1) * (ctx.MaxY + Globals.PageOffset);
                    }
                    Rep_Select.InsertAndFormatTable(acDoc, ctx.db, ctx.tr, NewTable, ctx.InsertPoint,
                            new Point3d(ctx.InsertPoint.X + Globals.LeftMargin * ctx.Params.Scale + XO * ctx.Params.Scale,
                                        ctx.InsertPoint.Y + (ctx.MaxY - 5) * ctx.Params.Scale - YO * ctx.Params.Scale,
                                        ctx.InsertPoint.Z),
                            ctx.Params.Scale, ctx.TextStyleID, CurTextHeight);

                }
                finally
                {
                    // Even if drawing throws, the last table's middle columns are stretched 3:1 to
                    // fill the scaled page width minus the outer columns and 25 scaled units. With
                    // Scale 1, MaxX 420 and outer widths 30 and 40, column 1 becomes 243.75 and
                    // column 2 becomes 81.25.
                    double w0 = NewTable.ColumnWidth(0);
                    double w3 = NewTable.ColumnWidth(3);
                    double ww = (ctx.MaxX * ctx.Params.Scale - w0 - w3 - 25 * ctx.Params.Scale) / 4;
                    NewTable.Columns[1].Width = ww * 3;
                    NewTable.Columns[2].Width = ww;
                }
            }
            return newbr;
        }

        /// <summary>
        /// Returns the name of a block holding a short sample line in the style of LayerName,
        /// creating the block or refreshing it first. In both cases it renders a preview and writes
        /// it as a PNG to project_path\Docs under the block name.
        /// </summary>
        public static string CreateLineTypeBlock(Transaction tr,
                                                 Database db, string LayerName)
        {
            // The name comes from the layer name's hash. For example, a hash of -12345 gives
            // "12345-LineList", and hashes of equal magnitude but opposite sign produce the same
            // name.
            string BlockName = Math.Abs(LayerName.GetHashCode()) + "-LineList";

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // An existing block is refreshed: its lines take the layer's current colour and its
            // preview is rebuilt.
            if (bt.Has(BlockName))
            {
                BlockTableRecord br = tr.GetObject(bt[BlockName], OpenMode.ForWrite)
                                                as BlockTableRecord;
                if (br != null && !br.IsErased)
                {
                    // Layer records are matched by exact name, and each one is opened for write
                    // while the search runs.
                    LayerTableRecord ltr = null;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (lt != null && !lt.IsErased)
                    {
                        foreach (ObjectId id in lt)
                        {
                            LayerTableRecord record = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                            if (record != null && !record.IsErased)
                            {
                                if (record.Name == LayerName)
                                {
                                    ltr = record;
                                    break;
                                }
                            }
                        }
                    }

                    // If the layer is not found, CheckLayer is asked to provide it and the layer
                    // table is searched again.
                    if (ltr == null)
                    {
                        if (BaseUtils.CheckLayer(db, tr, LayerName, null) == true)
                        {
                            lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                            if (lt != null && !lt.IsErased)
                            {
                                foreach (ObjectId id in lt)
                                {
                                    LayerTableRecord record = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                                    if (record != null && !record.IsErased)
                                    {
                                        if (record.Name == LayerName)
                                        {
                                            ltr = record;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every Line in the block takes the layer's colour, without the background
                    // adjustment used when a new block is created.
                    foreach (ObjectId id in br)
                    {
                        Entity NewLine = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                        if (NewLine is Line)
                        {
                            NewLine.Color = ltr.Color;
                        }
                    }

                    // The preview icon is replaced by the image GetImageUgo renders. A null image
                    // leaves the icon null and writes no file.
                    Bitmap bmp = br.PreviewIcon;
                    Bitmap Icon = BaseUtils.GetImageUgo(br);
                    bmp = Icon; br.PreviewIcon = Icon;
                    if (bmp != null)
                    {
                        // The file name matches the block name, so a refresh overwrites the
                        // earlier PNG.
                        using (FileStream png = File.Create(Globals.project_path + "\\Docs\\" + BlockName + ".png")) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        bmp = null;
                    }
                }
            }
            else
            {
                using (Line NewLine = new Line())
                {
                    NewLine.StartPoint = new Point3d(0, 0, 0);
                    NewLine.EndPoint = new Point3d(20, 0, 0);
                    NewLine.LinetypeScale = 5;

                    LayerTableRecord ltr = null;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (lt != null && !lt.IsErased)
                    {
                        foreach (ObjectId id in lt)
                        {
                            LayerTableRecord record = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                            if (record != null && !record.IsErased)
                            {
                                if (record.Name == LayerName)
                                {
                                    ltr = record;
                                    break;
                                }
                            }
                        }
                    }

                    // The line takes the layer's name, linetype and lineweight. Its colour is the
                    // layer colour, except that black becomes white when the model background
                    // setting reads 0, and white becomes black when it reads 16777215. This keeps
                    // the sample distinct from the background.
                    if (ltr != null)
                    {
                        NewLine.Layer = LayerName;
                        Color col = ltr.Color;
                        if (col == Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0) &&
                            ((dynamic)Application.Preferences).Display.GraphicsWinModelBackgrndColor == 0)
                        {
                            col = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);
                        }
                        else
                        {
                            if (col == Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255) &&
                                ((dynamic)Application.Preferences).Display.GraphicsWinModelBackgrndColor == 16777215)
                            {
                                col = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                            }
                        }

                        NewLine.Color = col;
                        // A null linetype id on the layer leaves the line's linetype unchanged.
                        if (ltr.LinetypeObjectId != ObjectId.Null)
                        {
                            NewLine.LinetypeId = ltr.LinetypeObjectId;
                        }
                        NewLine.LineWeight = ltr.LineWeight;

                    }
                    else if (BaseUtils.CheckLayer(db, tr, LayerName, null) == true)
                    {
                        // Same steps as above, after CheckLayer has supplied the missing layer.
                        // When neither branch applies, the line keeps its default properties.
                        lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                        if (lt != null && !lt.IsErased)
                        {
                            foreach (ObjectId id in lt)
                            {
                                LayerTableRecord record = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                                if (record != null && !record.IsErased)
                                {
                                    if (record.Name == LayerName)
                                    {
                                        ltr = record;
                                        break;
                                    }
                                }
                            }
                        }

                        NewLine.Layer = LayerName;
                        Color col = ltr.Color;
                        if (col == Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0) &&
                            ((dynamic)Application.Preferences).Display.GraphicsWinModelBackgrndColor == 0)
                        {
                            col = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);
                        }
                        else
                        {
                            if (col == Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255) &&
                                ((dynamic)Application.Preferences).Display.GraphicsWinModelBackgrndColor == 16777215)
                            {
                                col = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                            }
                        }

                        NewLine.Color = col;
                        if (ltr.LinetypeObjectId != ObjectId.Null)
                        {
                            NewLine.LinetypeId = ltr.LinetypeObjectId;
                        }
                        NewLine.LineWeight = ltr.LineWeight;
                    }

                    // The block is added to the table before the line is appended, so both become
                    // database objects in the caller's transaction.
                    using (BlockTableRecord btrNew = new BlockTableRecord())
                    {
                        bt.UpgradeOpen();
                        btrNew.Name = BlockName;
                        ObjectId btrIdNew = bt.Add(btrNew);
                        tr.AddNewlyCreatedDBObject(btrNew, true);

                        btrNew.AppendEntity(NewLine);
                        tr.AddNewlyCreatedDBObject(NewLine, true);

                        Bitmap bmp = btrNew.PreviewIcon;
                        Bitmap Icon = BaseUtils.GetImageUgo(btrNew);
                        bmp = Icon; btrNew.PreviewIcon = Icon;
                        if (bmp != null)
                        {
                            using (FileStream png = File.Create(Globals.project_path + "\\Docs\\" + BlockName + ".png")) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                            bmp = null;
                        }

                        return BlockName;
                    }
                }
            }
            return BlockName;
        }
    }
}
