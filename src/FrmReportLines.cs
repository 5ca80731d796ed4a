/*
 * Builds and exports a cable journal inside AutoCAD. InitializeData reads each project drawing
 * named in SearchList, and ReadCabels turns every tagged cable line into a CabelLine in data1 that
 * records the devices found at its two ends. DeleteVoidCabels_CalcLength1 stitches runs through
 * risers, breaks and linked units, and the survivors are grouped per line name into Cabels and
 * ordered. FillTable flattens Cabels into the rows in data, either one row per device-to-device
 * run or one per line, and the toolbar edits those rows in place. BtnExport_Click draws them as a
 * paged AutoCAD table through DrawReportCabels or passes them to the PDF, Excel or Word writers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AD = Autodesk.AutoCAD.DatabaseServices;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Xml;
using TelroVex.Helpers;

namespace TelroVex
{
    public partial class FrmReportLines : Form
    {
        /// <summary>
        /// Win32 PostMessage from user32. It queues the message on the window's thread and returns
        /// without waiting, so the receiving WndProc runs only after the current event handler has
        /// finished and control is back in the message loop.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Equipment per container, loaded from UtilsContainer at the start of InitializeData,
        /// before any drawing is read.
        /// </summary>
        List<EquipmentByContainer> ContainerEquipment;
        /// <summary>
        /// Rows bound to treeListView1. FillTable clears and refills this list from Cabels. BtnAdd,
        /// BtnDelete, BtnUp and BtnDown change it directly and then rebind it. Manual edits are
        /// therefore replaced the next time a mode button makes FillTable run.
        /// </summary>
        List<CabelLine> data = new List<CabelLine>();
        /// <summary>
        /// All CabelLine segments gathered by ReadCabels across every scanned drawing. A segment
        /// whose handle is already present is not added again. InitializeData replaces this list
        /// with the stitched result of DeleteVoidCabels_CalcLength1 before grouping.
        /// </summary>
        List<CabelLine> data1 = new List<CabelLine>();
        /// <summary>
        /// Staging list for segments found next to risers, units and breaks during the second phase
        /// of ReadCabels. It is cleared at the start of that phase and copied into data1 at the
        /// end, because data1 is being enumerated while this list fills.
        /// </summary>
        List<CabelLine> data2 = new List<CabelLine>();
        /// <summary>
        /// Sheet width read by the static DrawCabLinesHeader to size the columns. It is static, so
        /// every instance of the form shares it. BtnExport_Click overwrites it with the width
        /// returned by the frame dialog, so the initial value only holds until the first drawing
        /// export.
        /// </summary>
        static int wight = 420; //ширина А3
        /// <summary>
        /// Cables built by CabelMaker, split by end type. Runs touching a riser go to CabelHelpDev,
        /// runs touching a break but no riser go to CabelBreaks, and every other run goes here.
        /// </summary>
        List<Cabel> CabelList = new List<Cabel>();
        List<Cabel> CabelHelpDev = new List<Cabel>();
        List<Cabel> CabelBreaks = new List<Cabel>();
        /// <summary>
        /// Cable line segments collected by ObjectHandler. CabelMaker consumes the list: every
        /// segment it starts from or chains through is removed, and it loops until the list is
        /// empty.
        /// </summary>
        List<Segment> SegmentList = new List<Segment>();
        /// <summary>
        /// Devices built by ObjectHandler. CabelMaker looks up the device at a cable end in here by
        /// ObjectId, and a device that is not listed leaves that end null.
        /// </summary>
        List<UGO> DevicesInProject = new List<UGO>();
        /// <summary>
        /// Distinct line names taken from data1 in first-seen order. They are the keys for building
        /// Cabels.
        /// </summary>
        List<string> LineNames = new List<string>();
        /// <summary>
        /// One CABEL_BY_LINE per line name, holding that line's segments. InitializeData fills,
        /// sorts and orders it, and FillTable reads it every time the mode changes.
        /// </summary>
        List<CABEL_BY_LINE> Cabels = new List<CABEL_BY_LINE>();
        /// <summary>
        /// Chooses the title-block dialog at export time: 0 opens FrmFrame5, and any other value
        /// opens FrmFrame3.
        /// </summary>
        public int FormType;
        /// <summary>
        /// Output target for BtnExport_Click. 1 draws into the active drawing, 2 calls TablePDF, 3
        /// calls TableExel and 4 calls TableWord. Any other value writes nothing and the form
        /// simply closes.
        /// </summary>
        public int FormatType = 1;
        /// <summary>
        /// Search filter handed to RepUgo.IsSearchObject for each cable object in ReadCabels.
        /// </summary>
        public int SearchType = 1;
        /// <summary>
        /// Search results. InitializeData reads only drawings whose full path equals the DwgID of
        /// some record, and ReadCabels passes this list on to RepUgo.IsSearchObject.
        /// </summary>
        public List<SearchResultRecord> SearchList = new List<SearchResultRecord>();
        /// <summary>
        /// Set by BtnExport_Click when the FrmFrame5 dialog is used and cleared when FrmFrame3 is
        /// used. DrawReportCabels then reserves 50 rather than 65 units of sheet height outside the
        /// table. It is static, so the value carries over between form instances.
        /// </summary>
        public static bool IsForm5 = false;
        /// <summary>
        /// Message number that TreeListView1_SelectionChanged posts to this form. WndProc answers
        /// it by activating the form.
        /// </summary>
        public static readonly int WM_USER_1 = 10;
        /// <summary>
        /// The constructor only builds the controls. Drawing data is read in the Shown handler, so
        /// the window appears before the slow scan starts.
        /// </summary>
        public FrmReportLines()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Default processing runs first. Then the posted WM_USER_1 message brings this form back
        /// to the front after BtnFind_Click has switched or zoomed the AutoCAD document and taken
        /// the focus.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_USER_1)
            {
                Activate();
            }
        }
        /// <summary>
        /// DoEvents lets the window paint before InitializeData blocks the UI thread. Setting
        /// SelectedIndex to 0 picks the first rounding step and raises
        /// RoundBox_SelectedIndexChanged. The wait cursor is reset in finally, so it is restored
        /// even if loading throws.
        /// </summary>
        private void FrmReportCabel_Shown(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            RoundBox.SelectedIndex = 0;
            Icon = Properties.Resources.favicon;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                InitializeData();
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Checks after each data row whether table tb still fits the current sheet. If it fits,
        /// the method returns null and changes nothing. If it does not fit, it draws the next
        /// sheet's frame (the frame id goes into newbr) and starts a fresh table holding only the
        /// header. It then widens the full table's free columns to the sheet, returns the full
        /// table and leaves the new table in tb. The caller must place the returned table and
        /// increase a.PageNumber. Because a is a struct passed by ref, changes to DeltaX, DeltaY
        /// and MaxHeight reach the caller.
        /// </summary>
        static Autodesk.AutoCAD.DatabaseServices.Table DrawCabLines(ref Autodesk.AutoCAD.DatabaseServices.Table tb, int RowNumber, int RowCount, int BottomCount, ref List<ObjectId> newbr, ref ReportTableState a)
        {
            Autodesk.AutoCAD.DatabaseServices.Table Table_Out = null;
            // From the second sheet on, the usable height is the whole sheet height less
            // Globals.SpaceY, instead of the first-sheet reserve set in DrawReportCabels.
            if (a.PageNumber > 1)
            {
                a.MaxHeight = a.MaxY - Globals.SpaceY;
            }
            bool flag_resume = false;
            // The next row is estimated at the average row height so far. Example: a measured
            // height of 120 over 12 rows gives 10 per row. With BottomCount 0 and a.MaxHeight 232
            // the test is 120 + 10 = 130 > 232, which is false, so the table still fits.
            double Table_Heigth = BaseUtils.CheckHeightTable(tb, a.TextSettings.TextName, a.TextSettings.TableTextHeight);
            if (Table_Heigth + ((BottomCount + 1) * (Table_Heigth / tb.Rows.Count)) > a.MaxHeight)
            {
                flag_resume = true;
            }
            else
            {
                // When RowCount - RowNumber is below 2, meaning the current row is the last one or
                // the one before it, the test is repeated with room for one more average row. Near
                // the end of the list a sheet therefore breaks one row earlier.
                if ((RowCount - RowNumber) < 2)
                {
                    if (Table_Heigth + ((BottomCount + 2) * (Table_Heigth / tb.Rows.Count)) > a.MaxHeight)
                    {
                        flag_resume = true;
                    }
                }
            }
            if (flag_resume == true)
            {
                // The next sheet is placed after a.PageNumber full sheets plus gaps, either to the
                // right or downward. Example: PageNumber 1, MaxX 420 and PageOffset 20 give DeltaX
                // 440 for the new frame.
                if (Globals.ReportDirectionRight)
                {
                    a.DeltaX = (a.PageNumber) * (a.MaxX + Globals.PageOffset);
                    a.DeltaY = 0;
                }
                else
                {
                    a.DeltaX = 0;
                    a.DeltaY = -1 * (a.PageNumber) * (a.MaxY + Globals.PageOffset);
                }
                // Draws the frame block of the next sheet and keeps its id, so BtnExport_Click can
                // move it with the jig together with the main frame.
                ObjectId newbrid = Rep_Select.LittleTable_Draw(new Point3d(a.DeltaX, a.DeltaY, a.InsertPoint.Z), a.tr, a.db, a.PageNumber, a.MaxX, a.MaxY, a.Params.Scale, a.TextStyleID, a.ValueList);
                newbr.Add(newbrid);

                // The replacement table gets the same style, row height and column width as the
                // table being closed, so every sheet uses the same layout.
                Autodesk.AutoCAD.DatabaseServices.Table newtable = new Autodesk.AutoCAD.DatabaseServices.Table();
                try
                {
                    newtable.TableStyle = a.db.Tablestyle;
                    newtable.SetRowHeight(a.rowHeight);
                    newtable.SetColumnWidth(a.colWidth);
                    tb.VerticalCellMargin = 0.5;
                    tb.HorizontalCellMargin = 0.5;
                    // The position uses DeltaX and DeltaY in sheet units, multiplied by the
                    // drawing scale and counted from the insert point chosen with the jig.
                    newtable.Position = new Point3d(a.InsertPoint.X + Globals.LeftMargin * a.Params.Scale + a.DeltaX * a.Params.Scale, a.InsertPoint.Y + ((a.MaxY - 5) * a.Params.Scale) - (a.DeltaY * a.Params.Scale), a.InsertPoint.Z);

                    // Gives the new table the same header rows, so the rows that follow start
                    // under a repeated header.
                    DrawCabLinesHeader(ref newtable, ref a);
                }
                finally
                {
                    // This runs in finally, so the hand-over happens even if building the header
                    // throws. Columns 0, 1, 2, 5 and 7 keep their widths. What remains of a.MaxX
                    // after a 25 margin is split 2 : 5.25 : 4.75 over columns 3, 4 and 6. Example:
                    // MaxX 420 and widths 25, 25, 25, 15, 15 leave 290, so newWidth is about 24.17
                    // and the three columns become about 48.3, 126.9 and 114.8.
                    double ColW_0 = tb.ColumnWidth(0);
                    double ColW_1 = tb.ColumnWidth(1);
                    double ColW_2 = tb.ColumnWidth(2);
                    double ColW_5 = tb.ColumnWidth(5);
                    double ColW_7 = tb.ColumnWidth(7);
                    double newWidth = (a.MaxX - ColW_0 - ColW_1 - ColW_2 - ColW_5 - ColW_7 - 25) / 12.0;
                    tb.Columns[3].Width = newWidth * 2;
                    tb.Columns[4].Width = newWidth * 5.25;
                    tb.Columns[6].Width = newWidth * 4.75;
                    // Because tb is passed by ref, this assignment swaps the caller's table. The
                    // caller keeps filling the new table, while the returned table is the finished
                    // sheet.
                    Table_Out = tb;
                    tb = newtable;
                }
            }
            return Table_Out;
        }
        /// <summary>
        /// Builds the journal table header in place. It adds a 16-unit title row, eight columns,
        /// two more header rows of a.rowHeight, merged category cells, the labels and one extra
        /// empty row. The column indices used here must match the cell writes in DrawReportCabels:
        /// 0 name, 1 and 2 route ends, 3 laying method, 4 and 5 design mark and length, 6 and 7
        /// laid mark and length.
        /// </summary>
        static void DrawCabLinesHeader(ref Autodesk.AutoCAD.DatabaseServices.Table tb, ref ReportTableState a)
        {
            tb.InsertRows(tb.Rows.Count, 16, 1);

            // This is integer arithmetic, since wight and the literals are int, so the quotient is
            // truncated before it becomes a double. With wight 420: 420 - 105 = 315, and 315 / 12
            // = 26. Columns 3, 4 and 6 then get 52, 136.5 and 123.5, and all eight columns add up
            // to 417.
            double colW = (wight - 25 - 25 - 25 - 15 - 15) / 12;
            // вызываем вставку столбца
            tb.InsertColumns(tb.Columns.Count, 25, 1); // 0
            tb.InsertColumns(tb.Columns.Count, 25, 1); // 1
            tb.InsertColumns(tb.Columns.Count, 25, 1); // 2
            tb.InsertColumns(tb.Columns.Count, colW * 2, 1); // 3
            tb.InsertColumns(tb.Columns.Count, colW * 5.25, 1); // 4
            tb.InsertColumns(tb.Columns.Count, 15, 1); // 5
            tb.InsertColumns(tb.Columns.Count, colW * 4.75, 1); // 6
            tb.InsertColumns(tb.Columns.Count, 15, 1); // 7

            // Удаляем первый столбец и строку
            tb.DeleteColumns(0, 1);
            // The column and row the new table already had are removed only after the new ones are
            // appended. That leaves exactly the eight inserted columns, with the 16-unit row as
            // row 0.
            tb.DeleteRows(0, 1);

            // Присваиваем значение ячейкам
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "", CellAlignment.MiddleCenter);
            // Each of the three header rows is first filled with empty text in all eight columns.
            // The labels are written later into the top-left cell of each merged range.
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 7, "", CellAlignment.MiddleCenter);

            // Second and third header rows. Together with the 16-unit row they form rows 0, 1 and
            // 2, which is what Rows.Count - 3, - 2 and - 1 address below.
            tb.InsertRows(tb.Rows.Count, a.rowHeight, 1);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 7, "", CellAlignment.MiddleCenter);

            tb.InsertRows(tb.Rows.Count, a.rowHeight, 1);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, "", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 7, "", CellAlignment.MiddleCenter);
            // Объединяем ячейки основных категорий
            tb.MergeCells(CellRange.Create(tb, 0, 0, 2, 0));
            tb.MergeCells(CellRange.Create(tb, 0, 1, 0, 2));
            tb.MergeCells(CellRange.Create(tb, 1, 1, 2, 1));
            tb.MergeCells(CellRange.Create(tb, 1, 2, 2, 2));
            tb.MergeCells(CellRange.Create(tb, 0, 3, 2, 3));
            tb.MergeCells(CellRange.Create(tb, 0, 4, 0, 7));
            tb.MergeCells(CellRange.Create(tb, 1, 4, 1, 5));
            tb.MergeCells(CellRange.Create(tb, 1, 6, 1, 7));

            // Заполняем таблицу текстом

            Rep_Select.InnerCell(tb, tb.Rows.Count - 3, 0, "Обозначение кабеля, провода", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 3, 1, "Трасса", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 2, 1, "Начало", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 2, 2, "Конец", CellAlignment.MiddleCenter);

            Rep_Select.InnerCell(tb, tb.Rows.Count - 3, 3, "Способ прокладки", CellAlignment.MiddleCenter);

            Rep_Select.InnerCell(tb, tb.Rows.Count - 3, 4, "Кабель", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 2, 4, "По проекту", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 2, 6, "Проложен", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, "Марка", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, "Длина, м", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, "Марка", CellAlignment.MiddleCenter);
            // After the last caption, one more empty row of a.rowHeight is appended, and
            // DrawReportCabels adds each data row after it.
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 7, "Длина, м", CellAlignment.MiddleCenter);
            // добавляем строку и разводку
            tb.InsertRows(tb.Rows.Count, a.rowHeight, 1);
        }
        /// <summary>
        /// KeyPreview is on, so these keys reach the form before the focused control. Escape closes
        /// the window and opens the documents dialog as a modeless AutoCAD dialog. Insert and
        /// Delete act as the Add and Delete buttons only while the tree list has focus, so other
        /// controls receive those keys as usual.
        /// </summary>
        private void FrmReportCabel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                FrmDocuments f = new FrmDocuments();
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(f);
            }
            if (e.KeyCode == Keys.Insert)
            {
                if (this.ActiveControl == treeListView1)
                {
                    BtnAdd_Click(null, null);
                }
            }
            if (e.KeyCode == Keys.Delete)
            {
                if (this.ActiveControl == treeListView1)
                {
                    BtnDelete_Click(null, null);
                }
            }
        }
        /// <summary>
        /// With auto search ticked, each selection change locates the row on the drawing and then
        /// posts WM_USER_1 to this form. Because PostMessage is asynchronous, WndProc re-activates
        /// the form after AutoCAD has handled the document switch and the zoom.
        /// </summary>
        private void TreeListView1_SelectionChanged(object sender, EventArgs e)
        {
            if (cbFind.Checked)
            {
                BtnFind_Click(null, null);
                PostMessage(this.Handle, WM_USER_1, new IntPtr(0), new IntPtr(0));
            }
        }

        /// <summary>
        /// Reads the model space of db once. Each Line carrying the cable record becomes a Segment
        /// in SegmentList. Each object carrying a device, unit, box, riser or break record becomes
        /// a UGO in DevicesInProject. One XmlDocument is reloaded for every record, and the xrecord
        /// text is taken from the first TypedValue of the buffer. CabelMaker expects both lists
        /// filled for the drawing before it runs.
        /// </summary>
        public void ObjectHandler(Database db, Autodesk.AutoCAD.DatabaseServices.Transaction tr, string DwgName)
        {
            string DwgID = BaseUtils.GetDwgID(DwgName);
            XmlDocument xmlDoc = new XmlDocument();

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased)
            {
                return;
            }
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (btr == null || btr.IsErased)
            {
                return;
            }
            foreach (ObjectId id in btr)
            {
                DBObject dbObj = tr.GetObject(id, OpenMode.ForRead);
                if (dbObj == null || dbObj.IsErased)
                {
                    continue;
                }
                // Если объект имеет словарь расширений
                ObjectId ExtensionDictionary = dbObj.ExtensionDictionary;
                if (ExtensionDictionary != ObjectId.Null)
                {
                    DBDictionary extDict = (DBDictionary)tr.GetObject(ExtensionDictionary, OpenMode.ForRead);
                    if (extDict == null || extDict.IsErased) continue;

                    #region Сегмент

                    // Only Line entities become segments. Other entity types that carry a cable
                    // record are read but ignored.
                    if (extDict.Contains(Globals.KeyCabel))
                    {
                        // Получим записи из Xrecord
                        ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, dbObj, Globals.KeyCabel);
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string data = tvs[0].Value.ToString();
                            xmlDoc.LoadXml(data);
                            XmlNode el = xmlDoc.DocumentElement;
                            if (dbObj is Autodesk.AutoCAD.DatabaseServices.Line)
                            {
                                Segment seg;
                                Autodesk.AutoCAD.DatabaseServices.Line line = (Autodesk.AutoCAD.DatabaseServices.Line)dbObj;
                                if (line != null)
                                {
                                    seg = new Segment();
                                    seg.startPoint = line.StartPoint;
                                    seg.endPoint = line.EndPoint;
                                    seg.SegmentID = line.Id;
                                    seg.SegmentHandle = line.Handle;
                                    // type and line_name are read through the attribute indexer,
                                    // so both must be present on the root element. A missing one
                                    // makes Value throw NullReferenceException.
                                    seg.LineType = el.Attributes["type"].Value;
                                    seg.LineName = el.Attributes["line_name"].Value;
                                    seg.DwgID = DwgID;
                                    seg.Layer = line.Layer;
                                    seg.Length = line.Length;

                                    string LineType = XmlUtils.GetAttributValue(el, "type", "");
                                    string Cabel_id_str = XmlUtils.GetAttributValue(el, "id", "");
                                    // A missing or empty cable id is replaced by "0" before the
                                    // full cable name is looked up, so the lookup always receives
                                    // a value.
                                    if (Cabel_id_str == "")
                                    {
                                        Cabel_id_str = "0";
                                    }

                                    string Cabel_fullname = XmlUtils.GetFullCabelName(Cabel_id_str);
                                    seg.CabelFullName = Cabel_fullname;
                                    seg.LineTypeVisual = LineType;
                                    SegmentList.Add(seg);
                                }
                            }
                        }
                    }
                    #endregion


                    // Если есть блок с данными устройства
                    string newHandle = "";
                    string newName = "";
                    string newPositType = "";
                    string newPositAcronym = "";
                    // Defaults for every device field. PositNumber int.MaxValue makes unnumbered
                    // devices sort after numbered ones, and both heights start as "0".
                    int newPositNumber = int.MaxValue;
                    string newParentIdhandle = "";
                    string newPath = "";
                    string newmaster_type = "";
                    string newmounting_height = "0";
                    string newcabling_height = "0";
                    string newriser_handle = "";
                    string newbreak_handle = "";
                    string newbreak_length = "0";
                    string newunit_handle = "";
                    string newbox_handle = "";
                    // A device record is read from the first matching key in the order device,
                    // unit, box, riser, break. An object with several keys takes its data only
                    // from the first of them.
                    if (extDict.Contains(Globals.KeyUGO) || extDict.Contains(Globals.KeyUnit) || extDict.Contains(Globals.KeyBox) || extDict.Contains(Globals.KeyRiser) || extDict.Contains(Globals.KeyBreak))
                    {

                        UGO dev = new UGO();
                        if (extDict.Contains(Globals.KeyUGO))
                        {
                            // Получим записи из Xrecord
                            ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, dbObj, Globals.KeyUGO);
                            if (rb != null)
                            {
                                TypedValue[] tvs = rb.AsArray();
                                string data = tvs[0].Value.ToString();
                                xmlDoc.LoadXml(data);
                                XmlNode el = xmlDoc.DocumentElement;
                                newParentIdhandle = XmlUtils.GetAttributValue(el, "parent_handle", "");
                                string newCategory = XmlUtils.GetAttributValue(el, "category", "");
                                newPositAcronym = XmlUtils.GetAttributValue(el, "acronym", "");
                                newName = XmlUtils.GetAttributValue(el, "position_name", "");
                                string pn = XmlUtils.GetAttributValue(el, "position_number", "");
                                newPositType = XmlUtils.GetAttributValue(el, "position_type", "");
                                string Ac = XmlUtils.GetAttributValue(el, "address_count", "");
                                newmounting_height = XmlUtils.GetAttributValue(el, "mounting_height", "");
                                newcabling_height = XmlUtils.GetAttributValue(el, "cabling_height", "");
                                newPath = XmlUtils.GetAttributValue(el, "path", "");
                                if (pn != "")
                                {
                                    // int.Parse is used, so a non-numeric position_number throws
                                    // FormatException, while an empty one keeps int.MaxValue.
                                    newPositNumber = int.Parse(pn);
                                }
                                newmaster_type = BaseUtils.Find_Master_Types(el);
                            }
                        }
                        else if (extDict.Contains(Globals.KeyUnit))
                        {
                            // Получим записи из Xrecord
                            ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, dbObj, Globals.KeyUnit);
                            TypedValue[] tvs = rb.AsArray();
                            string data = tvs[0].Value.ToString();
                            xmlDoc.LoadXml(data);
                            XmlNode el = xmlDoc.DocumentElement;
                            string newCategory = XmlUtils.GetAttributValue(el, "type", "");
                            // Name, acronym, number and path are taken only for units of type
                            // cabinet. Every unit still records its own handle in UnitHandle.
                            if (newCategory == "cabinet")
                            {
                                newPositAcronym = XmlUtils.GetAttributValue(el, "acronym", "");
                                newName = XmlUtils.GetAttributValue(el, "position_name", "");
                                string pn = XmlUtils.GetAttributValue(el, "position_number", "");
                                if (pn != "")
                                {
                                    newPositNumber = int.Parse(pn);
                                }
                                newPath = XmlUtils.GetAttributValue(el, "path", "");
                            }
                            newunit_handle = dbObj.Handle.Value.ToString();
                        }
                        else if (extDict.Contains(Globals.KeyBox))
                        {
                            // Получим записи из Xrecord
                            ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, dbObj, Globals.KeyBox);
                            TypedValue[] tvs = rb.AsArray();
                            string data = tvs[0].Value.ToString();
                            xmlDoc.LoadXml(data);
                            XmlNode el = xmlDoc.DocumentElement;
                            // Box records keep these values as child elements, so they are read
                            // with GetChildNodeValue rather than as attributes.
                            newPositAcronym = XmlUtils.GetChildNodeValue(el, "acronym", "");
                            newName = XmlUtils.GetChildNodeValue(el, "position_name", "");
                            string pn = XmlUtils.GetChildNodeValue(el, "position_number", "");
                            if (pn != "")
                            {
                                newPositNumber = int.Parse(pn);
                            }
                            newbox_handle = dbObj.Handle.Value.ToString();
                        }
                        else if (extDict.Contains(Globals.KeyRiser))
                        {
                            // Risers and breaks are described by the global lists rather than
                            // their own xrecord. They are matched by handle against
                            // Globals.RiserList or Globals.BreakList, and one not listed keeps an
                            // empty name and acronym.
                            newHandle = dbObj.Handle.Value.ToString();
                            RiserRecord riser = Globals.RiserList.Find(Item => Item.Handle == newHandle);
                            if (riser != null)
                            {
                                newPositAcronym = riser.Acronym;
                                newName = riser.RiserName;
                            }
                            newriser_handle = newHandle;
                        }
                        else if (extDict.Contains(Globals.KeyBreak))
                        {
                            newHandle = dbObj.Handle.Value.ToString();
                            BreakRecord br = Globals.BreakList.Find(Item => Item.Handle == newHandle);
                            if (br != null)
                            {
                                newPositAcronym = br.Acronym;
                                newName = br.BreakName;
                                newbreak_length = br.BreakLength;
                            }
                            newbreak_handle = newHandle;
                        }

                        // Handle is filled only by the riser and break branches. Device, unit and
                        // box entries keep an empty Handle and are identified by ID.
                        dev.Handle = newHandle;
                        dev.ID = id;
                        // The cast requires every tagged device object to be a BlockReference. Any
                        // other entity type throws InvalidCastException here.
                        dev.Position = ((BlockReference)dbObj).Position;
                        dev.Name = newName;
                        dev.Acronym = newPositAcronym;
                        dev.PositType = newPositType;
                        dev.PositNumber = newPositNumber;
                        dev.ParentHandle = newParentIdhandle;
                        dev.master_types = newmaster_type;
                        dev.mounting_height = newmounting_height;
                        dev.cabling_height = newcabling_height;
                        dev.break_length = newbreak_length;
                        dev.RiserHandle = newriser_handle;
                        dev.UnitHandle = newunit_handle;
                        dev.BoxHandle = newbox_handle;
                        dev.BreakHandle = newbreak_handle;
                        dev.break_length = newbreak_length;
                        dev.Path = newPath;
                        DevicesInProject.Add(dev);
                    }
                }
            }
        }
        /// <summary>
        /// Turns SegmentList into whole cables by chaining. It takes the first remaining segment,
        /// walks backward from its start point and forward from its end point. At each step the
        /// walk either stops at a device whose ports carry this line name, follows a connected
        /// segment of the same type, name, drawing and layer, or stops at a free end. Every segment
        /// visited is removed, so each segment belongs to one cable. ObjectHandler must have filled
        /// SegmentList and DevicesInProject first.
        /// </summary>
        public void CabelMaker(Database db, Autodesk.AutoCAD.DatabaseServices.Transaction tr, string DwgName)
        {
            StructDwgParam Params = XmlUtils.GetDwgParams(DwgName);
            double Scale = Params.Scale;
            double round_coeff = (double)Params.DrawingRatioFrom / (double)Params.DrawingRatioTo; //коэффициент округления
            Cabel Cabel_Gen = null;
            // Each pass removes at least the seed segment, so the loop ends once every segment has
            // been assigned to a cable.
            while (SegmentList.Count > 0)
            {
                int cycle_count = 0;
                Segment Seg = SegmentList[0];
                SegmentList.Remove(Seg);
                bool startStop = false; //Флаг нахождения начала кабеля
                bool endStop = false; //Флаг нахождения конца кабеля
                UGO StartUgo = new UGO();
                UGO EndUgo = new UGO();
                Cabel_Gen = new Cabel();
                //Ищем начало и конец кабеля
                Segment seg = Seg;
                //Тыкаем в начало
                while (startStop == false)
                {
                    // A device counts as touching the point when BaseUtils.GetNearestObject finds
                    // one within 5 % of the drawing scale. Example: scale 100 gives a search
                    // distance of 5.
                    ObjectId current_ugo = BaseUtils.GetNearestObject(db, tr, seg.startPoint, Scale * 0.05);
                    if ((current_ugo != ObjectId.Null))
                    {
                        //Проверяем портом совпадает
                        bool samePort = SamePorts(current_ugo, tr, seg.LineName, "start");
                        // A device is an end only when SamePorts confirms it is wired to this line
                        // on the start side. Otherwise the walk goes on from that point as if no
                        // object were there.
                        if (samePort == true)
                        {
                            startStop = true;
                            StartUgo = DevicesInProject.Find(Item => Item.ID == current_ugo);
                            Cabel_Gen.startUgo = StartUgo;
                            Cabel_Gen.startPoint = seg.startPoint;
                            Cabel_Gen.Cabel_Length += seg.Length;
                        }
                        else
                        {
                            // A connected segment must share the exact point and match line type,
                            // name, drawing and layer. The first such segment in list order is
                            // taken.
                            Segment findSeg = SegmentList.Find(Item => seg.startPoint == Item.endPoint || seg.startPoint == Item.startPoint);
                            if (findSeg != null && findSeg.LineType == seg.LineType && findSeg.LineName == seg.LineName && findSeg.DwgID == seg.DwgID && findSeg.Layer == seg.Layer)
                            {
                                // The walk goes backward, so the connected segment is flipped when
                                // needed to put its end point on the current start point. Its
                                // start point then becomes the next point to probe.
                                if (findSeg.startPoint == seg.startPoint)
                                {
                                    findSeg.SwapEnds();
                                }
                                Cabel_Gen.Cabel_Length += seg.Length;
                                // Each step adds the current segment's length before moving on, so
                                // the seed and every chained segment are summed once in this walk.
                                seg = findSeg;
                            }
                            else
                            {
                                Cabel_Gen.startPoint = seg.startPoint;
                                Cabel_Gen.Cabel_Length += seg.Length;
                                startStop = true;
                            }
                        }
                    }
                    else
                    {
                        Segment findSeg = SegmentList.Find(Item => seg.startPoint == Item.endPoint || seg.startPoint == Item.startPoint);
                        if (findSeg != null && findSeg.LineType == seg.LineType && findSeg.LineName == seg.LineName && findSeg.DwgID == seg.DwgID && findSeg.Layer == seg.Layer)
                        {
                            if (findSeg.startPoint == seg.startPoint)
                            {
                                findSeg.SwapEnds();
                            }
                            Cabel_Gen.Cabel_Length += seg.Length;
                            seg = findSeg;
                        }
                        else
                        {
                            Cabel_Gen.startPoint = seg.startPoint;
                            Cabel_Gen.Cabel_Length += seg.Length;
                            startStop = true;
                        }
                    }
                    // Removing the segment just reached keeps it from being found again by this
                    // cable or any later one.
                    SegmentList.Remove(seg);
                }

                // The forward walk restarts from the seed. This is why the seed's length is added
                // a second time here and subtracted again further down.
                seg = Seg;
                //Тыкаем в конец
                while (endStop == false)
                {
                    ObjectId current_ugo = BaseUtils.GetNearestObject(db, tr, seg.endPoint, Scale * 0.05);
                    if ((current_ugo != ObjectId.Null))
                    {
                        //Проверяем портом совпадает
                        bool samePort = SamePorts(current_ugo, tr, seg.LineName, "end");
                        if (samePort == true)
                        {
                            endStop = true;
                            EndUgo = DevicesInProject.Find(Item => Item.ID == current_ugo);
                            Cabel_Gen.endUgo = EndUgo;
                            Cabel_Gen.endPoint = seg.endPoint;
                            Cabel_Gen.Cabel_Length += seg.Length;
                        }
                        else
                        {
                            // Mirror of the backward walk: the connected segment is flipped if
                            // needed so that its start point meets the current end point.
                            Segment findSeg = SegmentList.Find(Item => seg.endPoint == Item.startPoint || seg.endPoint == Item.endPoint);

                            if (findSeg != null && findSeg.LineType == seg.LineType && findSeg.LineName == seg.LineName && findSeg.DwgID == seg.DwgID && findSeg.Layer == seg.Layer)
                            {
                                if (seg.endPoint == findSeg.endPoint)
                                {
                                    findSeg.SwapEnds();
                                }
                                Cabel_Gen.Cabel_Length += seg.Length;
                                seg = findSeg;
                            }
                            else
                            {
                                Cabel_Gen.endPoint = seg.endPoint;
                                Cabel_Gen.Cabel_Length += seg.Length;
                                endStop = true;
                            }
                        }
                    }
                    else
                    {
                        Segment findSeg = SegmentList.Find(Item => seg.endPoint == Item.startPoint || seg.endPoint == Item.endPoint);
                        if (findSeg != null && findSeg.LineType == seg.LineType && findSeg.LineName == seg.LineName && findSeg.DwgID == seg.DwgID && findSeg.Layer == seg.Layer)
                        {
                            if (seg.endPoint == findSeg.endPoint)
                            {
                                findSeg.SwapEnds();
                            }
                            Cabel_Gen.Cabel_Length += seg.Length;
                            seg = findSeg;
                        }
                        else
                        {
                            Cabel_Gen.endPoint = seg.endPoint;
                            Cabel_Gen.Cabel_Length += seg.Length;
                            endStop = true;
                        }
                    }
                    SegmentList.Remove(seg);
                }

                //Удаляем совпадения устройств
                if (Cabel_Gen.startUgo != null && Cabel_Gen.endUgo != null)
                {
                    // Only cables whose two ends both resolved to a device in DevicesInProject get
                    // here. Runs that end at a free point are not stored.
                    if (!(cycle_count == 1 && Cabel_Gen.startUgo.ID == Cabel_Gen.endUgo.ID))
                    {
                        // Vertical runs are added at both ends: mounting height minus cabling
                        // height at each device, plus the difference of the two mounting heights.
                        // Example: start 2.5 and 3.0, end 1.0 and 3.0 give 0.5 + 2.0 + 1.5 = 4.0.
                        // The height strings must parse as numbers for double.Parse.
                        Cabel_Gen.Cabel_Length += Math.Abs((double.Parse(StartUgo.mounting_height) - double.Parse(StartUgo.cabling_height)));
                        Cabel_Gen.Cabel_Length += Math.Abs((double.Parse(EndUgo.mounting_height) - double.Parse(EndUgo.cabling_height)));
                        Cabel_Gen.Cabel_Length += Math.Abs((double.Parse(StartUgo.mounting_height) - double.Parse(EndUgo.mounting_height)));
                        // The seed segment was summed by both the backward and the forward walk,
                        // so one copy of its length is taken off here.
                        Cabel_Gen.Cabel_Length -= Seg.Length;
                        Cabel_Gen.DwgID = Seg.DwgID;
                        Cabel_Gen.LineName = Seg.LineName;
                        Cabel_Gen.LineType = Seg.LineType;
                        Cabel_Gen.Layer = Seg.Layer;
                        Cabel_Gen.Port = Seg.LineName;
                        Cabel_Gen.SegmentHandle = Seg.SegmentHandle;
                        Cabel_Gen.SegmentID = Seg.SegmentID;
                        Cabel_Gen.CabelFullName = Seg.CabelFullName;
                        Cabel_Gen.LineTypeVisual = Seg.LineTypeVisual;
                        // A cable touching a riser goes to CabelHelpDev even if it also touches a
                        // break. Only runs with neither end on a riser or break reach CabelList.
                        if (Cabel_Gen.startUgo.RiserHandle != "" || Cabel_Gen.endUgo.RiserHandle != "")
                        {
                            CabelHelpDev.Add(Cabel_Gen);
                        }
                        else if (Cabel_Gen.startUgo.BreakHandle != "" || Cabel_Gen.endUgo.BreakHandle != "")
                        {
                            CabelBreaks.Add(Cabel_Gen);
                        }
                        else
                        {
                            CabelList.Add(Cabel_Gen);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tells whether the object with this id is connected to lineName. A device record matches
        /// when the line_name of its first port that has one equals lineName. A riser matches
        /// against its semicolon-separated line_names_in when position is "start" and against
        /// line_names_out otherwise. A break matches against line_names. The first match returns
        /// true. An erased object, or one without an extension dictionary or any of the five keys,
        /// returns false.
        /// </summary>
        public bool SamePorts(ObjectId id, Autodesk.AutoCAD.DatabaseServices.Transaction tr, string lineName, string position)
        {
            DBObject obj = tr.GetObject(id, OpenMode.ForRead);
            if (obj == null)
            {
                return false;
            }
            if (obj.IsErased == true)
            {
                return false;
            }
            ObjectId ExtensionDictionary = obj.ExtensionDictionary;
            if (ExtensionDictionary == ObjectId.Null)
            {
                return false;
            }
            AD.DBDictionary extDict = (AD.DBDictionary)tr.GetObject(ExtensionDictionary, OpenMode.ForRead);
            if (extDict == null || extDict.IsErased)
            {
                return false;
            }
            // Если есть блок с данными устройства
            if (extDict.Contains(Globals.KeyUGO) || extDict.Contains(Globals.KeyUnit) || extDict.Contains(Globals.KeyBox) || extDict.Contains(Globals.KeyRiser) || extDict.Contains(Globals.KeyBreak))
            {
                // Получим записи из Xrecord
                ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                // The device record is fetched even when only another key exists. The
                // extDict.Contains check below keeps a non-device object from being tested as a
                // device.
                if (rb != null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    if (extDict.Contains(Globals.KeyUGO) && rb != null)
                    {
                        AD.TypedValue[] tvs = rb.AsArray();
                        string data = tvs[0].Value.ToString();
                        xmlDoc.LoadXml(data);
                        XmlNode el = xmlDoc.DocumentElement;
                        // The XPath starts with //, so it searches the whole xrecord document for
                        // port elements. Only the first port that has a line_name attribute is
                        // compared.
                        XmlNodeList ports = el.SelectNodes("//ports/port");
                        string portName = "";
                        if (ports != null)
                        {
                            foreach (XmlNode port in ports) // Проходим по всем узлам <port>
                            {
                                if (port != null && port.Attributes != null)
                                {
                                    XmlAttribute namePort = port.Attributes["line_name"];
                                    if (namePort != null)
                                    {
                                        portName = namePort.Value;
                                        break;
                                    }
                                }
                            }

                            if (portName == lineName)
                            {
                                return true;
                            }
                        }
                    }
                }
                rb = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyRiser);
                if (rb != null)
                {
                    XmlDocument xmlDoc1 = new XmlDocument();
                    if (extDict.Contains(Globals.KeyRiser) && rb != null)
                    {
                        AD.TypedValue[] tvs = rb.AsArray();
                        string data = tvs[0].Value.ToString();
                        xmlDoc1.LoadXml(data);
                        XmlNode el = xmlDoc1.DocumentElement;
                        // Risers list incoming and outgoing line names separately, so the list to
                        // test depends on which end of the cable is being probed. The attribute
                        // must exist on the root element, otherwise reading Value throws.
                        if (position == "start")
                        {
                            string inlineNames = el.Attributes["line_names_in"].Value;
                            string[] resultArray = inlineNames.Split(';');
                            foreach (string s in resultArray)
                            {
                                if (s == lineName)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            string outlineNames = el.Attributes["line_names_out"].Value;
                            string[] resultArray = outlineNames.Split(';');
                            foreach (string s in resultArray)
                            {
                                if (s == lineName)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                rb = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBreak);
                if (rb != null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    if (extDict.Contains(Globals.KeyBreak) && rb != null)
                    {
                        AD.TypedValue[] tvs = rb.AsArray();
                        string data = tvs[0].Value.ToString();
                        xmlDoc.LoadXml(data);
                        XmlNode el = xmlDoc.DocumentElement;
                        // Breaks keep one list for both directions. Each semicolon-separated entry
                        // is compared exactly, so spaces around an entry prevent a match.
                        string portName = el.Attributes["line_names"].Value;
                        string[] resultArray = portName.Split(';');
                        foreach (string s in resultArray)
                        {
                            if (s == lineName)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Goes through CabelList and, for each cable with a riser at either end, picks that riser
        /// end and looks up a cable with the same line name. It only reads CabelList and changes no
        /// state.
        /// </summary>
        public void ConnectSpaces()
        {
            foreach (Cabel currentCab in CabelList)
            {
                if (currentCab.startUgo.RiserHandle != "" || currentCab.endUgo.RiserHandle != "")
                {
                    UGO riser;
                    if (currentCab.startUgo.RiserHandle != "")
                    {
                        riser = currentCab.startUgo;
                    }
                    else
                    {
                        riser = currentCab.endUgo;
                    }
                    Cabel cabel = CabelList.Find(Item => currentCab.LineName == Item.LineName);
                }
            }
        }
        /// <summary>
        /// Чтение кабелей
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="DwgName"></param>
        private void ReadCabels(Database db, Autodesk.AutoCAD.DatabaseServices.Transaction tr, string DwgName)
        {
            // Works in two phases. First, every Line in model space that carries the cable record
            // and passes the search filter becomes a CabelLine in data1, with UGO_1 and UGO_2
            // describing the object at its start and end point. Then, for every cable ending at a
            // known riser, unit or break, the segments BaseUtils.GetListOfSegments reports at that
            // point are added, with their ends resolved from the global lists. Each drawing adds
            // to the same data1.
            string DwgID = BaseUtils.GetDwgID(DwgName);
            StructDwgParam Params = XmlUtils.GetDwgParams(DwgName);
            double Scale = Params.Scale;
            // Length divisor taken from the drawing ratio. Example: DrawingRatioFrom 1 and
            // DrawingRatioTo 1 give 1, so a segment 2500 drawing units long yields 2500 / (1000 *
            // 1) = 2.5.
            double round_coeff = (double)Params.DrawingRatioFrom / (double)Params.DrawingRatioTo; //коэффициент округления
            XmlDocument xmlDoc = new XmlDocument();
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased)
            {
                return;
            }
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (btr == null || btr.IsErased)
            {
                return;
            }
            #region Сегменты
            //Устройства
            ObjectId id_1; ObjectId id_2;
            // The end-point values are declared once and reset before every segment and every
            // linked segment, so nothing carries over from the previous object.
            string Handle_1 = ""; string Handle_2 = "";
            string UGOName_1 = ""; string UGOName_2 = "";
            string UGOAcronym_1 = ""; string UGOAcronym_2 = "";
            string UGOType_1 = ""; string UGOType_2 = "";
            string UGOPath_1 = ""; string UGOPath_2 = "";
            int UGONumber_1 = Int32.MaxValue; int UGONumber_2 = Int32.MaxValue;
            string ParentID_1 = ""; string ParentID_2 = "";
            string cabel_param_1 = ""; string cabel_param_2 = "";
            string mod_name_1 = ""; string mod_name_2 = "";
            string riser_handle_1 = ""; string break_handle_1 = ""; string unit_handle_1 = ""; string box_handle_1 = "";
            string riser_handle_2 = ""; string break_handle_2 = ""; string unit_handle_2 = ""; string box_handle_2 = "";
            string mounting_height_1 = "0"; string mounting_height_2 = "0";
            string cabling_height_1 = "0"; string cabling_height_2 = "0";
            string break_length_1 = "0"; string break_length_2 = "0";

            foreach (ObjectId id in btr)
            {
                DBObject dbObj = tr.GetObject(id, OpenMode.ForRead);
                if (dbObj == null || dbObj.IsErased)
                {
                    continue;
                }
                // Если объект имеет словарь расширений
                ObjectId ExtensionDictionary = dbObj.ExtensionDictionary;
                if (ExtensionDictionary != ObjectId.Null)
                {
                    DBDictionary extDict = (DBDictionary)tr.GetObject(ExtensionDictionary, OpenMode.ForRead);
                    if (extDict == null || extDict.IsErased) { continue; }

                    // Если есть блок с данными устройства
                    if (extDict.Contains(Globals.KeyCabel))
                    {

                        // Objects rejected by RepUgo.IsSearchObject for the current SearchType and
                        // SearchList are skipped, even though they carry a cable record.
                        bool isObjectInCabel = false;
                        if (dbObj != null && dbObj.IsErased == false)
                        {
                            isObjectInCabel = RepUgo.IsSearchObject(db, tr, dbObj, DwgName, Globals.KeyCabel, SearchType, SearchList);
                        }
                        // Получим записи из Xrecord
                        ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, dbObj, Globals.KeyCabel);
                        if (rb != null & isObjectInCabel == true)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string data = tvs[0].Value.ToString();
                            xmlDoc.LoadXml(data);
                            XmlNode el = xmlDoc.DocumentElement;
                            // Only Line entities are read. Other entities with a cable record are
                            // ignored.
                            if (dbObj is Autodesk.AutoCAD.DatabaseServices.Line)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Line Seg = (Autodesk.AutoCAD.DatabaseServices.Line)dbObj;
                                Point3d StartSegPoint = Seg.StartPoint; Point3d EndSegPoint = Seg.EndPoint;
                                string SegName = XmlUtils.GetAttributValue(el, "line_name", "");
                                string LineType = "";
                                string Cabel_id_str = "";

                                LineType = XmlUtils.GetAttributValue(el, "type", "");
                                Cabel_id_str = XmlUtils.GetAttributValue(el, "id", "");
                                // A missing or empty cable id is looked up as "0" for both the
                                // full cable name and the default cable data.
                                if (Cabel_id_str == "")
                                {
                                    Cabel_id_str = "0";
                                }

                                string Cabel_fullname = XmlUtils.GetFullCabelName(Cabel_id_str);
                                StructCabel t = XmlUtils.GetDefaultDataCabel(Cabel_id_str, LineType);

                                Handle_1 = ""; Handle_2 = "";
                                UGOName_1 = ""; UGOName_2 = "";
                                UGOAcronym_1 = ""; UGOAcronym_2 = "";
                                UGOType_1 = ""; UGOType_2 = "";
                                UGONumber_1 = Int32.MaxValue; UGONumber_2 = Int32.MaxValue;
                                UGOPath_1 = ""; UGOPath_2 = "";
                                riser_handle_1 = ""; break_handle_1 = ""; unit_handle_1 = ""; box_handle_1 = "";
                                riser_handle_2 = ""; break_handle_2 = ""; unit_handle_2 = ""; box_handle_2 = "";
                                mod_name_1 = ""; mod_name_2 = "";
                                ParentID_1 = ""; ParentID_2 = "";
                                mounting_height_1 = "0"; mounting_height_2 = "0";
                                cabling_height_1 = "0"; cabling_height_2 = "0";
                                break_length_1 = "0"; break_length_2 = "0";

                                UGO UGO_1 = new UGO();
                                UGO UGO_2 = new UGO();
                                UGO UGOTempVar = new UGO();
                                Point3d newStartSegPoint = Seg.StartPoint;
                                Point3d newEndSegPoint = Seg.EndPoint;
                                // The lookup at each end uses a tolerance of 0.1 % of the scale,
                                // far tighter than the 5 % used by CabelMaker. Example: scale 100
                                // gives 0.1. When nothing is found, the end keeps empty fields and
                                // an empty Handle.
                                id_1 = BaseUtils.GetNearestObject(db, tr, Seg.StartPoint, Scale * 0.001);
                                if (id_1 != ObjectId.Null)
                                {
                                    DBObject t1 = tr.GetObject(id_1, OpenMode.ForRead);
                                    // Если объект имеет словарь расширений
                                    if (t1 != null && t1.IsErased == false)
                                    {
                                        // Handle_1 is set for any object found at the point, even
                                        // one without device data. Such an end still takes part in
                                        // the same-handle check further down.
                                        Handle_1 = t1.Handle.Value.ToString();
                                        ObjectId ExtensionDictionary1 = t1.ExtensionDictionary;
                                        if (ExtensionDictionary1 != ObjectId.Null)
                                        {
                                            DBDictionary extDict1 = (DBDictionary)tr.GetObject(ExtensionDictionary1, OpenMode.ForRead);
                                            if (extDict1 != null && extDict1.IsErased == false)
                                            {

                                                // Если есть блок с данными устройства
                                                if (extDict1.Contains(Globals.KeyUGO))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyUGO);
                                                    if (rb1 != null)
                                                    {
                                                        TypedValue[] tvs1 = rb1.AsArray();
                                                        string data1 = tvs1[0].Value.ToString();
                                                        xmlDoc.LoadXml(data1);
                                                        XmlNode el1 = xmlDoc.DocumentElement;
                                                        ParentID_1 = XmlUtils.GetAttributValue(el1, "parent_handle", "");
                                                        string Category = XmlUtils.GetAttributValue(el1, "category", "");
                                                        UGOAcronym_1 = XmlUtils.GetAttributValue(el1, "acronym", "");
                                                        UGOName_1 = XmlUtils.GetAttributValue(el1, "position_name", "");
                                                        string PortName = XmlUtils.GetAttributValue(el1, "position_number", "");
                                                        UGOType_1 = XmlUtils.GetAttributValue(el1, "position_type", "");
                                                        string addresscount = XmlUtils.GetAttributValue(el1, "address_count", "");
                                                        mounting_height_1 = XmlUtils.GetAttributValue(el1, "mounting_height", "");
                                                        cabling_height_1 = XmlUtils.GetAttributValue(el1, "cabling_height", "");
                                                        UGOPath_1 = XmlUtils.GetAttributValue(el1, "path", "");
                                                        // As in ObjectHandler, an empty position_number
                                                        // keeps Int32.MaxValue and a non-numeric one throws.
                                                        if (PortName != "")
                                                        {
                                                            UGONumber_1 = Int32.Parse(PortName);
                                                        }
                                                        mod_name_1 = BaseUtils.Find_Master_Types(el1);
                                                    }
                                                }
                                                else if (extDict1.Contains(Globals.KeyUnit))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyUnit);
                                                    TypedValue[] tvs1 = rb1.AsArray();
                                                    string data1 = tvs1[0].Value.ToString();
                                                    xmlDoc.LoadXml(data1);
                                                    XmlNode el1 = xmlDoc.DocumentElement;
                                                    string category = XmlUtils.GetAttributValue(el1, "type", "");
                                                    // Only cabinet units supply name, acronym, number
                                                    // and path. Other unit types give an unnamed end
                                                    // that still carries unit_handle_1.
                                                    if (category == "cabinet")
                                                    {
                                                        UGOAcronym_1 = XmlUtils.GetAttributValue(el1, "acronym", "");
                                                        UGOName_1 = XmlUtils.GetAttributValue(el1, "position_name", "");
                                                        string pn1 = XmlUtils.GetAttributValue(el1, "position_number", "");
                                                        if (pn1 != "")
                                                        {
                                                            UGONumber_1 = Int32.Parse(pn1);
                                                        }
                                                        UGOPath_1 = XmlUtils.GetAttributValue(el1, "path", "");
                                                    }
                                                    unit_handle_1 = t1.Handle.Value.ToString();
                                                }
                                                else if (extDict1.Contains(Globals.KeyBox))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyBox);
                                                    TypedValue[] tvs1 = rb1.AsArray();
                                                    string data1 = tvs1[0].Value.ToString();
                                                    xmlDoc.LoadXml(data1);
                                                    XmlNode el1 = xmlDoc.DocumentElement;
                                                    UGOAcronym_1 = XmlUtils.GetChildNodeValue(el1, "acronym", "");
                                                    UGOName_1 = XmlUtils.GetChildNodeValue(el1, "position_name", "");
                                                    string pn1 = XmlUtils.GetChildNodeValue(el1, "position_number", "");
                                                    if (pn1 != "")
                                                    {
                                                        UGONumber_1 = Int32.Parse(pn1);
                                                    }
                                                    box_handle_1 = t1.Handle.Value.ToString();
                                                }
                                                else if (extDict1.Contains(Globals.KeyRiser))
                                                {
                                                    // Risers and breaks are identified by the handle
                                                    // just read and described from Globals.RiserList or
                                                    // Globals.BreakList. The lambda captures Handle_1,
                                                    // which already holds this object's handle.
                                                    RiserRecord riser = Globals.RiserList.Find(Item => Item.Handle == Handle_1);
                                                    if (riser != null)
                                                    {
                                                        UGOAcronym_1 = riser.Acronym;
                                                        UGOName_1 = riser.RiserName;
                                                    }
                                                    riser_handle_1 = Handle_1;
                                                }
                                                else if (extDict1.Contains(Globals.KeyBreak))
                                                {
                                                    BreakRecord bre = Globals.BreakList.Find(Item => Item.Handle == Handle_1);
                                                    if (bre != null)
                                                    {
                                                        UGOAcronym_1 = bre.Acronym;
                                                        UGOName_1 = bre.BreakName;
                                                        break_length_1 = bre.BreakLength;
                                                    }
                                                    break_handle_1 = Handle_1;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Position is the segment's own start point, not the device
                                // insertion point. Later joins therefore compare the segments' end
                                // coordinates exactly.
                                UGO_1.Handle = Handle_1;
                                UGO_1.ID = id_1;
                                UGO_1.Position = StartSegPoint;
                                UGO_1.Name = UGOName_1;
                                UGO_1.Acronym = UGOAcronym_1;
                                UGO_1.PositType = UGOType_1;
                                UGO_1.PositNumber = UGONumber_1;
                                UGO_1.ParentHandle = ParentID_1;
                                UGO_1.master_types = mod_name_1;
                                UGO_1.mounting_height = mounting_height_1;
                                UGO_1.cabling_height = cabling_height_1;
                                UGO_1.break_length = break_length_1;
                                UGO_1.RiserHandle = riser_handle_1;
                                UGO_1.UnitHandle = unit_handle_1;
                                UGO_1.BoxHandle = box_handle_1;
                                UGO_1.BreakHandle = break_handle_1;
                                UGO_1.break_length = break_length_1;
                                UGO_1.Path = UGOPath_1;
                                // The same resolution is done for the end point, filling the _2
                                // variables and then UGO_2.
                                id_2 = BaseUtils.GetNearestObject(db, tr, Seg.EndPoint, Scale * 0.001);
                                if (id_2 != ObjectId.Null)
                                {
                                    DBObject t1 = tr.GetObject(id_2, OpenMode.ForRead);
                                    // Если объект имеет словарь расширений
                                    if (t1 != null && t1.IsErased == false)
                                    {
                                        Handle_2 = t1.Handle.Value.ToString();
                                        ObjectId ExtensionDictionary1 = t1.ExtensionDictionary;
                                        if (ExtensionDictionary1 != ObjectId.Null)
                                        {
                                            DBDictionary extDict1 = (DBDictionary)tr.GetObject(ExtensionDictionary1, OpenMode.ForRead);
                                            if (extDict1 != null && extDict1.IsErased == false)
                                            {
                                                // Если есть блок с данными устройства
                                                if (extDict1.Contains(Globals.KeyUGO))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyUGO);
                                                    if (rb1 != null)
                                                    {
                                                        TypedValue[] tvs1 = rb1.AsArray();
                                                        string data1 = tvs1[0].Value.ToString();
                                                        xmlDoc.LoadXml(data1);
                                                        XmlNode el1 = xmlDoc.DocumentElement;
                                                        ParentID_2 = XmlUtils.GetAttributValue(el1, "parent_handle", "");
                                                        string Category = XmlUtils.GetAttributValue(el1, "category", "");
                                                        UGOAcronym_2 = XmlUtils.GetAttributValue(el1, "acronym", "");
                                                        UGOName_2 = XmlUtils.GetAttributValue(el1, "position_name", "");
                                                        string PortName = XmlUtils.GetAttributValue(el1, "position_number", "");
                                                        UGOType_2 = XmlUtils.GetAttributValue(el1, "position_type", "");
                                                        string addresscount = XmlUtils.GetAttributValue(el1, "address_count", "");
                                                        mounting_height_2 = XmlUtils.GetAttributValue(el1, "mounting_height", "");
                                                        cabling_height_2 = XmlUtils.GetAttributValue(el1, "cabling_height", "");
                                                        UGOPath_2 = XmlUtils.GetAttributValue(el1, "path", "");
                                                        if (PortName != "")
                                                        {
                                                            UGONumber_2 = Int32.Parse(PortName);
                                                        }
                                                        mod_name_2 = BaseUtils.Find_Master_Types(el1);
                                                    }
                                                }
                                                else if (extDict1.Contains(Globals.KeyUnit))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyUnit);
                                                    TypedValue[] tvs1 = rb1.AsArray();
                                                    string data1 = tvs1[0].Value.ToString();
                                                    xmlDoc.LoadXml(data1);
                                                    XmlNode el1 = xmlDoc.DocumentElement;
                                                    string category = XmlUtils.GetAttributValue(el1, "type", "");
                                                    if (category == "cabinet")
                                                    {
                                                        UGOAcronym_2 = XmlUtils.GetAttributValue(el1, "acronym", "");
                                                        UGOName_2 = XmlUtils.GetAttributValue(el1, "position_name", "");
                                                        string pn1 = XmlUtils.GetAttributValue(el1, "position_number", "");
                                                        if (pn1 != "")
                                                        {
                                                            UGONumber_2 = Int32.Parse(pn1);
                                                        }
                                                        UGOPath_2 = XmlUtils.GetAttributValue(el1, "path", "");

                                                    }
                                                    unit_handle_2 = t1.Handle.Value.ToString();
                                                }
                                                else if (extDict1.Contains(Globals.KeyBox))
                                                {
                                                    // Получим записи из Xrecord
                                                    ResultBuffer rb1 = BaseUtils.GetXrecordByObject(tr, t1, Globals.KeyBox);
                                                    TypedValue[] tvs1 = rb1.AsArray();
                                                    string data1 = tvs1[0].Value.ToString();
                                                    xmlDoc.LoadXml(data1);
                                                    XmlNode el1 = xmlDoc.DocumentElement;
                                                    UGOAcronym_2 = XmlUtils.GetChildNodeValue(el1, "acronym", "");
                                                    UGOName_2 = XmlUtils.GetChildNodeValue(el1, "position_name", "");
                                                    string pn2 = XmlUtils.GetChildNodeValue(el1, "position_number", "");
                                                    if (pn2 != "")
                                                    {
                                                        UGONumber_2 = Int32.Parse(pn2);
                                                    }
                                                    box_handle_2 = t1.Handle.Value.ToString();
                                                }
                                                else if (extDict1.Contains(Globals.KeyRiser))
                                                {
                                                    RiserRecord riser = Globals.RiserList.Find(Item => Item.Handle == Handle_2);
                                                    if (riser != null)
                                                    {
                                                        UGOAcronym_2 = riser.Acronym;
                                                        UGOName_2 = riser.RiserName;
                                                    }
                                                    riser_handle_2 = Handle_2;
                                                }
                                                else if (extDict1.Contains(Globals.KeyBreak))
                                                {
                                                    BreakRecord bre = Globals.BreakList.Find(Item => Item.Handle == Handle_2);
                                                    if (bre != null)
                                                    {
                                                        UGOAcronym_2 = bre.Acronym;
                                                        UGOName_2 = bre.BreakName;
                                                        break_length_2 = bre.BreakLength;
                                                    }
                                                    break_handle_2 = Handle_2;
                                                }
                                            }
                                        }
                                    }
                                }
                                UGO_2.Handle = Handle_2;
                                UGO_2.ID = id_2;
                                UGO_2.Position = EndSegPoint;
                                UGO_2.Name = UGOName_2;
                                UGO_2.Acronym = UGOAcronym_2;
                                UGO_2.PositType = UGOType_2;
                                UGO_2.PositNumber = UGONumber_2;
                                UGO_2.ParentHandle = ParentID_2;
                                UGO_2.master_types = mod_name_2;
                                UGO_2.mounting_height = mounting_height_2;
                                UGO_2.cabling_height = cabling_height_2;
                                UGO_2.break_length = break_length_2;
                                UGO_2.RiserHandle = riser_handle_2;
                                UGO_2.UnitHandle = unit_handle_2;
                                UGO_2.BoxHandle = box_handle_2;
                                UGO_2.BreakHandle = break_handle_2;
                                UGO_2.break_length = break_length_2;
                                UGO_2.Path = UGOPath_2;
                                // A segment whose handle is already in data1 is not added again,
                                // for example one added by the second phase for an earlier cable.
                                if (data1.Find(Item => Item.SegmentHandle == dbObj.Handle.Value.ToString()) == null)
                                {
                                    // The length is rounded to 4 decimals before scaling; see
                                    // round_coeff above for a worked value.
                                    double cab_temp = Math.Round(EndSegPoint.DistanceTo(StartSegPoint), 4);
                                    double cab_number = cab_temp / (1000 * round_coeff);
                                    // Both distances are measured from the segment end to the
                                    // position stored on the matching end. They feed the tie-break
                                    // below when both ends resolved to the same object.
                                    double dist_start = Seg.StartPoint.DistanceTo(UGO_1.Position);
                                    double dist_end = Seg.EndPoint.DistanceTo(UGO_2.Position);
                                    // Orients the segment. If only the start object has a
                                    // parent_handle, the ends are swapped so that object becomes
                                    // UGO_2, and the two distances are swapped with them.
                                    if (ParentID_2 == "" && ParentID_1 != "")
                                    {
                                        UGOTempVar = UGO_1;
                                        UGO_1 = UGO_2;
                                        UGO_2 = UGOTempVar;
                                        double temp_dist = dist_start;
                                        dist_start = dist_end;
                                        dist_end = temp_dist;
                                    }
                                    // A break at the start with none at the end also swaps, so the
                                    // break ends up as UGO_2. This runs after the parent check and
                                    // can reverse it.
                                    if (UGO_1.BreakHandle != "" && UGO_2.BreakHandle == "")
                                    {
                                        UGOTempVar = UGO_1;
                                        UGO_1 = UGO_2;
                                        UGO_2 = UGOTempVar;
                                        double temp_dist = dist_start;
                                        dist_start = dist_end;
                                        dist_end = temp_dist;
                                    }
                                    // When both ends resolved to the same non-empty handle, the
                                    // end farther from its stored position is cleared, so the
                                    // segment keeps only one attachment. On a tie, UGO_1 keeps the
                                    // object.
                                    if (UGO_1.Handle == UGO_2.Handle && UGO_1.Handle != "")
                                    {
                                        if (dist_start <= dist_end)
                                        {
                                            UGO_2.Handle = "";
                                            UGO_2.ID = ObjectId.Null;
                                            if (UGOTempVar == UGO_1)
                                            {
                                                UGO_2.Position = EndSegPoint;
                                            }
                                            else
                                            {
                                                UGO_2.Position = StartSegPoint;
                                            }
                                            UGO_2.Name = "";
                                            UGO_2.Acronym = "";
                                            UGO_2.PositType = "";
                                            UGO_2.PositNumber = Int32.MaxValue;
                                            UGO_2.ParentHandle = "";
                                            UGO_2.master_types = "";
                                            UGO_2.mounting_height = "";
                                            UGO_2.cabling_height = "";
                                            UGO_2.break_length = "";
                                            UGO_2.RiserHandle = "";
                                            UGO_2.UnitHandle = "";
                                            UGO_2.BoxHandle = "";
                                            UGO_2.BreakHandle = "";
                                            UGO_2.break_length = "";
                                            UGO_2.Path = "";
                                        }
                                        else
                                        {
                                            UGO_1.Handle = "";
                                            UGO_1.ID = ObjectId.Null;
                                            if (UGOTempVar == UGO_1)
                                            {
                                                UGO_2.Position = StartSegPoint;
                                            }
                                            else
                                            {
                                                UGO_2.Position = EndSegPoint;
                                            }
                                            UGO_1.Name = "";
                                            UGO_1.Acronym = "";
                                            UGO_1.PositType = "";
                                            UGO_1.PositNumber = Int32.MaxValue;
                                            UGO_1.ParentHandle = "";
                                            UGO_1.master_types = "";
                                            UGO_1.mounting_height = "";
                                            UGO_1.cabling_height = "";
                                            UGO_1.break_length = "";
                                            UGO_1.RiserHandle = "";
                                            UGO_1.UnitHandle = "";
                                            UGO_1.BoxHandle = "";
                                            UGO_1.BreakHandle = "";
                                            UGO_1.break_length = "";
                                            UGO_1.Path = "";
                                        }
                                    }
                                    // A segment is kept when its scaled length exceeds 0.1. A
                                    // shorter one is kept only when its two ends are not the same
                                    // resolved object. Example with round_coeff 1: 80 units give
                                    // 0.08, which is kept between two different devices but
                                    // dropped when both ends carry the same handle.
                                    if (cab_number > 0.1 || (cab_number <= 0.1 && (UGO_1.Handle != UGO_2.Handle || UGO_1.Handle == "")))
                                    {
                                        // Count 0 and an empty comment are passed for every new
                                        // row. The drawing id and the Line's ObjectId and handle
                                        // tie the row back to the drawing for BtnFind_Click.
                                        CabelLine Cabel = new CabelLine(DwgID, id, dbObj.Handle.Value.ToString(), SegName, UGO_1, UGO_2, LineType, t.Visual_name, Cabel_fullname, 0, cab_number, "", t.Layer);
                                        data1.Add(Cabel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Second phase. data1 is enumerated here, so new segments go to data2 and are appended
            // after the loop; adding to data1 inside the foreach would throw
            // InvalidOperationException.
            data2.Clear();
            foreach (CabelLine Cabel in data1)
            {

                // The start end is tested as a riser first, then a unit, then a break. Each test
                // runs only if the previous lookup by handle found nothing in its global list.
                bool isRiser = false;
                bool isUnit = false;
                bool isBreak = false;
                RiserRecord riser = null;
                UnitRecord unit = null;
                BreakRecord _break = null;
                if (Cabel.UGO_1.RiserHandle != "")
                {
                    riser = Globals.RiserList.Find(Item => Item.Handle == Cabel.UGO_1.RiserHandle);
                }
                if (riser != null)
                {
                    isRiser = true;
                }
                else
                {
                    if (Cabel.UGO_1.UnitHandle != "")
                    {
                        unit = Globals.UnitList.Find(Item => Item.Handle == Cabel.UGO_1.UnitHandle);
                    }
                    if (unit != null)
                    {
                        isUnit = true;
                    }
                    else
                    {
                        if (Cabel.UGO_1.BreakHandle != "")
                        {
                            _break = Globals.BreakList.Find(Item => Item.Handle == Cabel.UGO_1.BreakHandle);
                        }
                        if (_break != null)
                        {
                            isBreak = true;
                        }
                    }
                }
                if (isRiser || isUnit || isBreak)
                {
                    // Asks BaseUtils.GetListOfSegments for segments of the same line type at this
                    // end point. Each one not yet in data1 gets its ends resolved from the global
                    // lists.
                    List<CabelRecord> Segments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, Cabel.UGO_1.Position, Cabel.UGO_1.Position, Cabel.LineType, "");
                    foreach (CabelRecord Seg1 in Segments)
                    {
                        // Numbers default to 1 here, not Int32.MaxValue as in the first phase, so
                        // linked ends without a number sort like position 1.
                        Handle_1 = ""; Handle_2 = "";
                        UGOName_1 = ""; UGOName_2 = "";
                        UGOAcronym_1 = ""; UGOAcronym_2 = "";
                        UGOType_1 = ""; UGOType_2 = "";
                        UGONumber_1 = 1; UGONumber_2 = 1;
                        ParentID_1 = ""; ParentID_2 = "";
                        cabel_param_1 = ""; cabel_param_2 = ""; mod_name_1 = ""; mod_name_2 = "";
                        riser_handle_1 = ""; break_handle_1 = ""; unit_handle_1 = ""; box_handle_1 = "";
                        riser_handle_2 = ""; break_handle_2 = ""; unit_handle_2 = ""; box_handle_2 = "";
                        UGOPath_1 = ""; UGOPath_2 = "";
                        mounting_height_1 = "0"; mounting_height_2 = "0";
                        cabling_height_1 = "0"; cabling_height_2 = "0";
                        break_length_1 = "0"; break_length_2 = "0";

                        // Segments already in data1 are skipped before any lookups are made, and
                        // the same check is repeated before adding.
                        CabelLine FindSegment = data1.Find(Item => Item.SegmentHandle == Seg1.Handle);
                        if (FindSegment == null)
                        {
                            // Ends are matched by exact position and drawing id, in the order
                            // devices, cabinet units, boxes, risers, breaks. The first list with a
                            // hit wins, because each later lookup runs only while Handle_1 is
                            // still empty.
                            UGO UGO_1 = new UGO(); UGO_1.Position = (Point3d)Seg1.StartPoint;
                            if (Handle_1 == "")
                            {
                                UgoRecord uddev1 = Globals.UgoList.Find(Item => Item.Position == Seg1.StartPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev1 != null)
                                {
                                    Handle_1 = uddev1.Handle;
                                    UGOName_1 = uddev1.PositName;
                                    UGOType_1 = uddev1.PositType;
                                    UGOAcronym_1 = uddev1.Acronym;
                                    UGOPath_1 = uddev1.Path;
                                    if (uddev1.PositNumber != "")
                                    {
                                        UGONumber_1 = Int32.Parse(uddev1.PositNumber);
                                    }
                                    ParentID_1 = uddev1.ParentHandle;
                                    UGO_1.ID = uddev1.ID;
                                    UGO_1.Handle = uddev1.Handle;
                                    UGO_1.master_types = uddev1.master_types;
                                    // Heights of a device found this way are set to "0", so
                                    // FillTable adds no vertical allowance for it.
                                    UGO_1.mounting_height = "0";
                                    UGO_1.cabling_height = "0";
                                }
                            }
                            if (Handle_1 == "")
                            {
                                UnitRecord uddev1 = Globals.UnitList.Find(Item => Item.Position == Seg1.StartPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev1 != null)
                                {
                                    if (uddev1.Type == "cabinet")
                                    {
                                        UGO_1.ID = uddev1.ID;
                                        UGO_1.Handle = uddev1.Handle;
                                        UGOName_1 = uddev1.PositName;
                                        UGOAcronym_1 = uddev1.Acronym;
                                        Handle_1 = uddev1.Handle;
                                        unit_handle_1 = uddev1.Handle;
                                        UGOPath_1 = uddev1.Path;
                                        // A cabinet takes its line type from the first of its
                                        // semicolon-separated line names that exists in
                                        // Globals.LineList. That type is stored on the end as
                                        // LineType, and stays empty when none is found.
                                        string cabName = uddev1.LineNames;
                                        string[] resultArray = cabName.Split(';');
                                        foreach (string s in resultArray)
                                        {
                                            CabelRecord cab = Globals.LineList.Find(Item => Item.lsName == s);
                                            if (cab != null)
                                            {
                                                cabel_param_1 = cab.type;
                                                break;
                                            }
                                        }
                                        string pn1 = uddev1.PositNumber;
                                        if (pn1 != "")
                                        {
                                            UGONumber_1 = Int32.Parse(pn1);
                                        }

                                    }

                                }
                            }
                            if (Handle_1 == "")
                            {
                                BoxRecord uddev1 = Globals.BoxList.Find(Item => Item.Position == Seg1.StartPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev1 != null)
                                {
                                    Handle_1 = uddev1.Handle;
                                    UGOName_1 = uddev1.PositName;
                                    UGOAcronym_1 = uddev1.Acronym;
                                    string pn1 = uddev1.PositNumber;
                                    if (pn1 != "")
                                    {
                                        UGONumber_1 = Int32.Parse(pn1);
                                    }
                                    box_handle_1 = uddev1.Handle;
                                }
                            }
                            if (Handle_1 == "")
                            {
                                RiserRecord uddev1 = Globals.RiserList.Find(Item => Item.Position == Seg1.StartPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev1 != null)
                                {
                                    Handle_1 = uddev1.Handle;
                                    UGOName_1 = uddev1.RiserName;
                                    UGOAcronym_1 = uddev1.Acronym;
                                    riser_handle_1 = uddev1.Handle;
                                }
                            }
                            if (Handle_1 == "")
                            {
                                BreakRecord uddev1 = Globals.BreakList.Find(Item => Item.Position == Seg1.StartPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev1 != null)
                                {
                                    Handle_1 = uddev1.Handle;
                                    UGOName_1 = uddev1.BreakName;
                                    UGOAcronym_1 = uddev1.Acronym;
                                    break_length_1 = uddev1.BreakLength;
                                    break_handle_1 = uddev1.Handle;
                                }
                            }
                            UGO_1.Handle = Handle_1;
                            UGO_1.Name = UGOName_1;
                            UGO_1.PositType = UGOType_1;
                            UGO_1.Acronym = UGOAcronym_1;
                            UGO_1.PositNumber = UGONumber_1;
                            UGO_1.ParentHandle = ParentID_1;
                            UGO_1.LineType = cabel_param_1;
                            UGO_1.break_length = break_length_1;
                            UGO_1.RiserHandle = riser_handle_1;
                            UGO_1.UnitHandle = unit_handle_1;
                            UGO_1.BoxHandle = box_handle_1;
                            UGO_1.BreakHandle = break_handle_1;
                            UGO_1.Path = UGOPath_1;
                            UGO UGO_2 = new UGO(); UGO_2.Position = (Point3d)Seg1.EndPoint;
                            if (Handle_2 == "")
                            {
                                UgoRecord uddev2 = Globals.UgoList.Find(Item => Item.Position == Seg1.EndPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev2 != null)
                                {
                                    UGOName_2 = uddev2.PositName;
                                    UGOType_2 = uddev2.PositType;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    Handle_2 = uddev2.Handle;
                                    UGOPath_2 = uddev2.Path;
                                    if (uddev2.PositNumber != "")
                                    {
                                        UGONumber_2 = Int32.Parse(uddev2.PositNumber);
                                    }
                                    ParentID_2 = uddev2.ParentHandle;
                                    UGO_2.ID = uddev2.ID;
                                    UGO_2.Handle = uddev2.Handle;
                                    UGO_2.master_types = uddev2.master_types;
                                    UGO_2.mounting_height = "0";
                                    UGO_2.cabling_height = "0";
                                }
                            }
                            if (Handle_2 == "")
                            {
                                UnitRecord uddev2 = Globals.UnitList.Find(Item => Item.Position == Seg1.EndPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev2 != null)
                                {
                                    if (uddev2.Type == "cabinet")
                                    {
                                        UGO_2.ID = uddev2.ID;
                                        UGO_2.Handle = uddev2.Handle;
                                        UGOName_2 = uddev2.PositName;
                                        UGOAcronym_2 = uddev2.Acronym;
                                        Handle_2 = uddev2.Handle;
                                        unit_handle_2 = uddev2.Handle;
                                        UGOPath_2 = uddev2.Path;
                                        string cabName = uddev2.LineNames;
                                        string[] resultArray = cabName.Split(';');
                                        foreach (string s in resultArray)
                                        {
                                            CabelRecord cab = Globals.LineList.Find(Item => Item.lsName == s);
                                            if (cab != null)
                                            {
                                                cabel_param_2 = cab.type;
                                                break;
                                            }
                                        }
                                        string pn1 = uddev2.PositNumber;
                                        if (pn1 != "")
                                        {
                                            UGONumber_2 = Int32.Parse(pn1);
                                        }

                                    }
                                }
                            }
                            if (Handle_2 == "")
                            {
                                BoxRecord uddev2 = Globals.BoxList.Find(Item => Item.Position == Seg1.EndPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.PositName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    string pn2 = uddev2.PositNumber;
                                    if (pn2 != "")
                                    {
                                        UGONumber_2 = Int32.Parse(pn2);
                                    }
                                    box_handle_2 = uddev2.Handle;
                                }
                            }
                            if (Handle_2 == "")
                            {
                                RiserRecord uddev2 = Globals.RiserList.Find(Item => Item.Position == Seg1.EndPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.RiserName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    riser_handle_2 = uddev2.Handle;
                                }
                            }
                            if (Handle_2 == "")
                            {
                                BreakRecord uddev2 = Globals.BreakList.Find(Item => Item.Position == Seg1.EndPoint && Item.DwgID == Seg1.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.BreakName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    break_length_2 = uddev2.BreakLength;
                                    break_handle_2 = uddev2.Handle;
                                }
                            }
                            UGO_2.Handle = Handle_2;
                            UGO_2.Name = UGOName_2;
                            UGO_2.PositType = UGOType_2;
                            UGO_2.Acronym = UGOAcronym_2;
                            UGO_2.PositNumber = UGONumber_2;
                            UGO_2.ParentHandle = ParentID_2;
                            UGO_2.LineType = cabel_param_2;
                            UGO_2.break_length = break_length_2;
                            UGO_2.RiserHandle = riser_handle_2;
                            UGO_2.UnitHandle = unit_handle_2;
                            UGO_2.BoxHandle = box_handle_2;
                            UGO_2.BreakHandle = break_handle_2;
                            UGO_2.Path = UGOPath_2;
                            if (data1.Find(Item => Item.SegmentHandle == Seg1.Handle) == null)
                            {
                                UGO UGOTempVar = new UGO();
                                // Same orientation rules as the first phase: a parent handle only
                                // at the start, or a break only at the start, moves that end to
                                // UGO_2. Distances are not tracked here.
                                if (ParentID_2 == "" && ParentID_1 != "")
                                {
                                    UGOTempVar = UGO_1;
                                    UGO_1 = UGO_2;
                                    UGO_2 = UGOTempVar;
                                }
                                if (UGO_1.BreakHandle != "" && UGO_2.BreakHandle == "")
                                {
                                    UGOTempVar = UGO_1;
                                    UGO_1 = UGO_2;
                                    UGO_2 = UGOTempVar;
                                }
                                // The length here is the straight distance between the two end
                                // positions, which are the segment's end points, rounded and
                                // scaled with round_coeff.
                                double cab_temp = Math.Round(UGO_1.Position.DistanceTo(UGO_2.Position), 4);
                                double cab_number = cab_temp / (1000 * round_coeff);

                                string Cabel_fullname = XmlUtils.GetFullCabelName(Seg1.Cabel_ID);
                                StructCabel t = XmlUtils.GetDefaultDataCabel(Seg1.Cabel_ID, Seg1.type);
                                // The layer comes from the cable that led to this segment, not
                                // from the linked segment itself.
                                CabelLine NewCabel = new CabelLine(Seg1.DwgID, Seg1.SegID, Seg1.Handle, Seg1.lsName, UGO_1, UGO_2, Seg1.type, t.Visual_name, t.FullName, 0, cab_number, "", Cabel.Layer);
                                data2.Add(NewCabel);
                            }
                        }

                    }
                }
                // The same search is repeated from the cable's UGO_2 point. Flags and records are
                // reset first so the start-point result does not carry over.
                isRiser = false;
                isUnit = false;
                isBreak = false;
                riser = null;
                unit = null;
                _break = null;
                if (Cabel.UGO_2.RiserHandle != "")
                {
                    riser = Globals.RiserList.Find(Item => Item.Handle == Cabel.UGO_2.RiserHandle);
                }
                if (riser != null)
                {
                    isRiser = true;
                }
                else
                {
                    if (Cabel.UGO_2.UnitHandle != "")
                    {
                        unit = Globals.UnitList.Find(Item => Item.Handle == Cabel.UGO_2.UnitHandle);
                    }
                    if (unit != null)
                    {
                        isUnit = true;
                    }
                    else
                    {
                        if (Cabel.UGO_2.BreakHandle != "")
                        {
                            _break = Globals.BreakList.Find(Item => Item.Handle == Cabel.UGO_2.BreakHandle);
                        }
                        if (_break != null)
                        {
                            isBreak = true;
                        }
                    }
                }
                if (isRiser || isUnit || isBreak)
                {
                    List<CabelRecord> Segments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, Cabel.UGO_2.Position, Cabel.UGO_2.Position, Cabel.LineType, "");
                    foreach (CabelRecord Seg2 in Segments)
                    {
                        Handle_1 = ""; Handle_2 = "";
                        UGOName_1 = ""; UGOName_2 = "";
                        UGOAcronym_1 = ""; UGOAcronym_2 = "";
                        UGOType_1 = ""; UGOType_2 = "";
                        UGONumber_1 = 1; UGONumber_2 = 1;
                        ParentID_1 = ""; ParentID_2 = "";
                        cabel_param_1 = ""; cabel_param_2 = ""; mod_name_1 = ""; mod_name_2 = "";
                        riser_handle_1 = ""; break_handle_1 = ""; unit_handle_1 = ""; box_handle_1 = "";
                        riser_handle_2 = ""; break_handle_2 = ""; unit_handle_2 = ""; box_handle_2 = "";
                        UGOPath_1 = ""; UGOPath_2 = "";
                        mounting_height_1 = "0"; mounting_height_2 = "0";
                        cabling_height_1 = "0"; cabling_height_2 = "0";
                        break_length_1 = "0"; break_length_2 = "0";

                        CabelLine FindSegment = data1.Find(Item => Item.SegmentHandle == Seg2.Handle);
                        if (FindSegment == null)
                        {
                            UGO UGO_1 = new UGO(); UGO_1.Position = (Point3d)Seg2.StartPoint;
                            if (Handle_1 == "")
                            {
                                UgoRecord uddev2 = Globals.UgoList.Find(Item => Item.Position == Seg2.StartPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    UGOName_1 = uddev2.PositName;
                                    UGOType_1 = uddev2.PositType;
                                    UGOAcronym_1 = uddev2.Acronym;
                                    Handle_1 = uddev2.Handle;
                                    UGOPath_1 = uddev2.Path;
                                    if (uddev2.PositNumber != "")
                                    {
                                        UGONumber_1 = Int32.Parse(uddev2.PositNumber);
                                    }
                                    ParentID_1 = uddev2.ParentHandle;
                                    UGO_1.ID = uddev2.ID;
                                    UGO_1.Handle = uddev2.Handle;
                                    UGO_1.master_types = uddev2.master_types;
                                    UGO_1.mounting_height = "0";
                                    UGO_1.cabling_height = "0";
                                }
                            }
                            if (Handle_1 == "")
                            {
                                UnitRecord uddev2 = Globals.UnitList.Find(Item => Item.Position == Seg2.StartPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    if (uddev2.Type == "cabinet")
                                    {
                                        UGO_1.ID = uddev2.ID;
                                        UGO_1.Handle = uddev2.Handle;
                                        UGOName_1 = uddev2.PositName;
                                        UGOAcronym_1 = uddev2.Acronym;
                                        Handle_1 = uddev2.Handle;
                                        unit_handle_1 = uddev2.Handle;
                                        UGOPath_1 = uddev2.Path;
                                        string cabName = uddev2.LineNames;
                                        string[] resultArray = cabName.Split(';');
                                        foreach (string s in resultArray)
                                        {
                                            CabelRecord cab = Globals.LineList.Find(Item => Item.lsName == s);
                                            if (cab != null)
                                            {
                                                cabel_param_1 = cab.type;
                                                break;
                                            }
                                        }
                                        string pn1 = uddev2.PositNumber;
                                        if (pn1 != "")
                                        {
                                            UGONumber_1 = Int32.Parse(pn1);
                                        }

                                    }

                                }
                            }
                            if (Handle_1 == "")
                            {
                                BoxRecord uddev2 = Globals.BoxList.Find(Item => Item.Position == Seg2.StartPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_1 = uddev2.Handle;
                                    UGOName_1 = uddev2.PositName;
                                    UGOAcronym_1 = uddev2.Acronym;
                                    string pn2 = uddev2.PositNumber;
                                    if (pn2 != "")
                                    {
                                        UGONumber_1 = Int32.Parse(pn2);
                                    }
                                    box_handle_1 = uddev2.Handle;
                                }
                            }
                            // For segments found from the UGO_2 side, breaks are tried before
                            // risers, which is the reverse of the start-side order.
                            if (Handle_1 == "")
                            {
                                BreakRecord uddev2 = Globals.BreakList.Find(Item => Item.Position == Seg2.StartPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_1 = uddev2.Handle;
                                    UGOName_1 = uddev2.BreakName;
                                    UGOAcronym_1 = uddev2.Acronym;
                                    break_length_1 = uddev2.BreakLength;
                                    break_handle_1 = uddev2.Handle;
                                }
                            }
                            if (Handle_1 == "")
                            {
                                RiserRecord uddev2 = Globals.RiserList.Find(Item => Item.Position == Seg2.StartPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_1 = uddev2.Handle;
                                    UGOName_1 = uddev2.RiserName;
                                    UGOAcronym_1 = uddev2.Acronym;
                                    riser_handle_1 = uddev2.Handle;
                                }
                            }
                            UGO_1.Handle = Handle_1;
                            UGO_1.Name = UGOName_1;
                            UGO_1.PositType = UGOType_1;
                            UGO_1.Acronym = UGOAcronym_1;
                            UGO_1.PositNumber = UGONumber_1;
                            UGO_1.ParentHandle = ParentID_1;
                            UGO_1.LineType = cabel_param_1;
                            UGO_1.break_length = break_length_1;
                            UGO_1.RiserHandle = riser_handle_1;
                            UGO_1.UnitHandle = unit_handle_1;
                            UGO_1.BoxHandle = box_handle_1;
                            UGO_1.BreakHandle = break_handle_1;
                            UGO_1.Path = UGOPath_1;
                            UGO UGO_2 = new UGO(); UGO_2.Position = (Point3d)Seg2.EndPoint;
                            if (Handle_2 == "")
                            {
                                UgoRecord uddev2 = Globals.UgoList.Find(Item => Item.Position == Seg2.EndPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    UGOName_2 = uddev2.PositName;
                                    UGOType_2 = uddev2.PositType;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    Handle_2 = uddev2.Handle;
                                    UGOPath_2 = uddev2.Path;
                                    if (uddev2.PositNumber != "")
                                    {
                                        UGONumber_2 = Int32.Parse(uddev2.PositNumber);
                                    }
                                    ParentID_2 = uddev2.ParentHandle;
                                    UGO_2.ID = uddev2.ID;
                                    UGO_2.Handle = uddev2.Handle;
                                    UGO_2.master_types = uddev2.master_types;
                                    UGO_2.mounting_height = "0";
                                    UGO_2.cabling_height = "0";
                                }
                            }
                            if (Handle_2 == "")
                            {
                                UnitRecord uddev2 = Globals.UnitList.Find(Item => Item.Position == Seg2.EndPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    if (uddev2.Type == "cabinet")
                                    {
                                        UGO_2.ID = uddev2.ID;
                                        UGO_2.Handle = uddev2.Handle;
                                        UGOName_2 = uddev2.PositName;
                                        UGOAcronym_2 = uddev2.Acronym;
                                        Handle_2 = uddev2.Handle;
                                        unit_handle_2 = uddev2.Handle;
                                        UGOPath_2 = uddev2.Path;
                                        string cabName = uddev2.LineNames;
                                        string[] resultArray = cabName.Split(';');
                                        foreach (string s in resultArray)
                                        {
                                            CabelRecord cab = Globals.LineList.Find(Item => Item.lsName == s);
                                            if (cab != null)
                                            {
                                                cabel_param_2 = cab.type;
                                                break;
                                            }
                                        }
                                        string pn1 = uddev2.PositNumber;
                                        if (pn1 != "")
                                        {
                                            UGONumber_2 = Int32.Parse(pn1);
                                        }

                                    }
                                }
                            }
                            if (Handle_2 == "")
                            {
                                BoxRecord uddev2 = Globals.BoxList.Find(Item => Item.Position == Seg2.EndPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.PositName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    string pn2 = uddev2.PositNumber;
                                    if (pn2 != "")
                                    {
                                        UGONumber_2 = Int32.Parse(pn2);
                                    }
                                    box_handle_2 = uddev2.Handle;
                                }
                            }
                            if (Handle_2 == "")
                            {
                                BreakRecord uddev2 = Globals.BreakList.Find(Item => Item.Position == Seg2.EndPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.BreakName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    break_length_2 = uddev2.BreakLength;
                                    break_handle_2 = uddev2.Handle;
                                }
                            }
                            if (Handle_2 == "")
                            {
                                RiserRecord uddev2 = Globals.RiserList.Find(Item => Item.Position == Seg2.EndPoint && Item.DwgID == Seg2.DwgID);
                                if (uddev2 != null)
                                {
                                    Handle_2 = uddev2.Handle;
                                    UGOName_2 = uddev2.RiserName;
                                    UGOAcronym_2 = uddev2.Acronym;
                                    riser_handle_2 = uddev2.Handle;
                                }
                            }
                            UGO_2.Handle = Handle_2;
                            UGO_2.Name = UGOName_2;
                            UGO_2.PositType = UGOType_2;
                            UGO_2.Acronym = UGOAcronym_2;
                            UGO_2.PositNumber = UGONumber_2;
                            UGO_2.ParentHandle = ParentID_2;
                            UGO_2.LineType = cabel_param_2;
                            UGO_2.break_length = break_length_2;
                            UGO_2.RiserHandle = riser_handle_2;
                            UGO_2.UnitHandle = unit_handle_2;
                            UGO_2.BoxHandle = box_handle_2;
                            UGO_2.BreakHandle = break_handle_2;
                            UGO_2.Path = UGOPath_2;
                            if (data1.Find(Item => Item.SegmentHandle == Seg2.Handle) == null)
                            {
                                UGO UGOTempVar = new UGO();
                                if (ParentID_2 == "" && ParentID_1 != "")
                                {
                                    UGOTempVar = UGO_1;
                                    UGO_1 = UGO_2;
                                    UGO_2 = UGOTempVar;
                                }
                                if (UGO_1.BreakHandle != "" && UGO_2.BreakHandle == "")
                                {
                                    UGOTempVar = UGO_1;
                                    UGO_1 = UGO_2;
                                    UGO_2 = UGOTempVar;
                                }
                                // Length is computed from the two end positions, as on the start
                                // side.
                                double cab_temp = Math.Round(UGO_1.Position.DistanceTo(UGO_2.Position), 4);
                                double cab_number = cab_temp / (1000 * round_coeff);
                                if (cab_number < 0.15)
                                {
                                    MessageBox.Show("asd");
                                }
                                string Cabel_fullname = XmlUtils.GetFullCabelName(Seg2.Cabel_ID);
                                StructCabel t = XmlUtils.GetDefaultDataCabel(Seg2.Cabel_ID, Seg2.type);
                                CabelLine NewCabel = new CabelLine(Seg2.DwgID, Seg2.SegID, Seg2.Handle, Seg2.lsName, UGO_1, UGO_2, Seg2.type, t.Visual_name, t.FullName, 0, cab_number, "", Cabel.Layer);
                                data2.Add(NewCabel);
                            }
                        }
                    }
                }
            }
            // Linked segments join data1 only now, after its enumeration has finished.
            foreach (CabelLine Cabel in data2)
            {
                data1.Add(Cabel);
            }
            #endregion
        }
        /// <summary>
        /// Чтение кабелей из чертежей проекта и формирование списка кабельных линий
        /// </summary>
        private void InitializeData()
        {
            // Loads the project file and reads every drawing listed there that appears in
            // SearchList. It then builds the per-line structure: stitching through
            // DeleteVoidCabels_CalcLength1, grouping by line name, marking address lines,
            // orienting and sorting segments, ordering each line along its geometry and moving
            // branches from the first device to the end. FillTable runs last. Nothing happens when
            // the project path is empty or the project file is missing.
            XmlDocument xmlDoc = new XmlDocument();
            UGO TempVar = new UGO();
            if (Globals.project_path != "" && File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                xmlDoc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = xmlDoc.DocumentElement;
                // //project_file matches such elements anywhere in the project document. Each one
                // needs a file_name child, and entries without one are skipped.
                XmlNodeList fileNodes = root.SelectNodes("//project_file");
                ContainerEquipment = UtilsContainer.GetEquipmentByContainer();
                ConnectSpaces();
                foreach (XmlNode fileNode in fileNodes)
                {
                    XmlNode nameNode = fileNode.SelectSingleNode("file_name");
                    if (nameNode == null)
                    {
                        continue;
                    }
                    // Drawings are expected in the Dwg folder under the project path. The full
                    // path built here is compared with SearchResultRecord.DwgID, so only drawings
                    // with at least one search hit are read.
                    string DwgName = Globals.project_path + "\\Dwg\\" + nameNode.InnerText;
                    bool isInSearch = false;
                    foreach (SearchResultRecord rec in SearchList)
                    {
                        if (rec.DwgID == DwgName)
                        {
                            isInSearch = true;
                            break;
                        }
                    }
                    if (!isInSearch)
                    {
                        continue;
                    }
                    // An already open drawing is read through its own database; a closed one is
                    // loaded into a separate side database.
                    Document doc = BaseUtils.FindAcadDocByName(DwgName);
                    if (doc == null)
                    {
                        // The working database is switched to the drawing being read and restored
                        // in finally, so later AutoCAD calls see the user's drawing again even
                        // after an error.
                        Database oldDb = HostApplicationServices.WorkingDatabase;
                        try
                        {
                            using (Database db = new Database(false, false))
                            {
                                // GetDocument returns a document only when the database belongs to
                                // one. For a fresh side database the lock is skipped by passing
                                // null to using, which C# allows.
                                doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(db);
                                HostApplicationServices.WorkingDatabase = db;
                                using (doc != null ? doc.LockDocument() : null)
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                                    {
                                        // continue inside the usings still disposes the
                                        // transaction, the lock and the database and runs the
                                        // finally, so a missing file just moves on to the next
                                        // entry.
                                        if (!File.Exists(DwgName))
                                        {
                                            continue;
                                        }
                                        // Any exception from reading the file or its cables is
                                        // swallowed and the transaction still commits. What
                                        // ReadCabels had already added to data1 stays, and the
                                        // scan continues with the next drawing.
                                        try
                                        {
                                            db.ReadDwgFile(DwgName, FileShare.Read, true, "");
                                            ReadCabels(db, tr, DwgName);
                                        }
                                        catch
                                        {
                                        }
                                        tr.Commit();
                                    }
                                }
                            }
                        }
                        finally
                        {
                            HostApplicationServices.WorkingDatabase = oldDb;
                        }
                    }
                    else
                    {
                        Database oldDb = HostApplicationServices.WorkingDatabase;
                        try
                        {
                            HostApplicationServices.WorkingDatabase = doc.Database;
                            using (doc.LockDocument())
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.Database.TransactionManager.StartTransaction())
                                {
                                    try
                                    {
                                        ReadCabels(doc.Database, tr, DwgName);
                                    }
                                    catch
                                    {
                                    }
                                    tr.Commit();
                                }
                            }
                        }
                        finally
                        {
                            HostApplicationServices.WorkingDatabase = oldDb;
                        }
                    }
                }
                // Stitching replaces data1 with runs between named ends, and everything below
                // works on that result.
                data1 = DeleteVoidCabels_CalcLength1(data1);
                foreach (CabelLine Cab in data1)
                {
                    // IndexOf keeps only the first appearance of each name, so Cabels follows
                    // data1 order until it is sorted.
                    if (LineNames.IndexOf(Cab.LineName) < 0)
                    {
                        LineNames.Add(Cab.LineName);
                    }
                }
                foreach (string name in LineNames)
                {
                    // DecodeLineName yields the path part of the name. Its length drives both the
                    // ordering and the address test.
                    StructLineName decodedName = LineUtils.DecodeLineName(name);
                    int pathLength = ClassUtils.GetPathLength(decodedName.Path);
                    CABEL_BY_LINE CabelBL = new CABEL_BY_LINE();
                    CabelBL.LineName = name;
                    CabelBL.Path = decodedName.Path;
                    CabelBL.PathLength = pathLength;
                    CabelBL.LineType = "";
                    CabelBL.Layer = "";
                    // Every segment with this name is collected, and LineType and Layer end up
                    // taken from the last one.
                    foreach (CabelLine Cab in data1)
                    {
                        if (Cab.LineName == name)
                        {
                            CabelBL.LineType = Cab.LineType;
                            CabelBL.Layer = Cab.Layer;
                            CabelBL.Segments.Add(Cab);
                        }
                    }
                    Cabels.Add(CabelBL);
                }
                // Отмечаем адресные линии
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    // A line is an address line when one of its segments touches a device of
                    // position_type address and the decoded line path is not empty. One such
                    // segment is enough.
                    foreach (CabelLine Cab in CabelBL.Segments)
                    {
                        if (Cab.UGO_1.PositType == "address" || Cab.UGO_2.PositType == "address")
                        {
                            StructLineName decodedName = LineUtils.DecodeLineName(Cab.LineName);
                            int pathLength = ClassUtils.GetPathLength(decodedName.Path);
                            if (pathLength > 0)
                            {
                                CabelBL.IsAddress = true;
                                break;
                            }
                        }
                    }
                }
                // Выравниваем направление сегментов
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    foreach (CabelLine Cab in CabelBL.Segments)
                    {
                        // Direction rules in priority order. An address device goes to UGO_1.
                        // Otherwise a box, then a break, then a riser at UGO_1 with none at UGO_2
                        // is moved to UGO_2, tested one after another, so a later rule can reverse
                        // an earlier swap.
                        if (Cab.UGO_1.PositType != "address" && Cab.UGO_2.PositType == "address")
                        {
                            TempVar = Cab.UGO_1;
                            Cab.UGO_1 = Cab.UGO_2;
                            Cab.UGO_2 = TempVar;
                        }
                        else
                        {
                            if (Cab.UGO_1.BoxHandle != "" && Cab.UGO_2.BoxHandle == "")
                            {
                                TempVar = Cab.UGO_1;
                                Cab.UGO_1 = Cab.UGO_2;
                                Cab.UGO_2 = TempVar;
                            }
                            if (Cab.UGO_1.BreakHandle != "" && Cab.UGO_2.BreakHandle == "")
                            {
                                TempVar = Cab.UGO_1;
                                Cab.UGO_1 = Cab.UGO_2;
                                Cab.UGO_2 = TempVar;
                            }
                            if (Cab.UGO_1.RiserHandle != "" && Cab.UGO_2.RiserHandle == "")
                            {
                                TempVar = Cab.UGO_1;
                                Cab.UGO_1 = Cab.UGO_2;
                                Cab.UGO_2 = TempVar;
                            }
                        }
                        // Between two address devices, the one with the shorter path becomes
                        // UGO_1. Equal lengths keep the current order.
                        if (Cab.UGO_1.PositType == "address" && Cab.UGO_2.PositType == "address")
                        {
                            int pathLength1 = ClassUtils.GetPathLength(Cab.UGO_1.Path);
                            int pathLength2 = ClassUtils.GetPathLength(Cab.UGO_2.Path);
                            if (pathLength1 > pathLength2)
                            {
                                TempVar = Cab.UGO_1;
                                Cab.UGO_1 = Cab.UGO_2;
                                Cab.UGO_2 = TempVar;
                            }
                        }
                    }
                }
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    // Segments with an address start come first. Ties are broken by start path
                    // length ascending, then address ends first, then end path length, and finally
                    // start and end position numbers. Full ties return 0, and List.Sort is not
                    // stable, so equal segments may change order.
                    CabelBL.Segments.Sort(delegate (CabelLine Seg1, CabelLine Seg2)
                    {
                        int RetVal = 0;
                        if (Seg1.UGO_1.PositType != "address" && Seg2.UGO_1.PositType == "address")
                        {
                            RetVal = 1;
                        }
                        else if (Seg1.UGO_1.PositType == "address" && Seg2.UGO_1.PositType != "address")
                        {
                            RetVal = -1;
                        }
                        else
                        {
                            int len1 = ClassUtils.GetPathLength(Seg1.UGO_1.Path);
                            int len2 = ClassUtils.GetPathLength(Seg2.UGO_1.Path);
                            if (len1 > len2)
                            {
                                RetVal = 1;
                            }
                            else if (len1 < len2)
                            {
                                RetVal = -1;
                            }
                            if (RetVal == 0)
                            {
                                if (Seg1.UGO_2.PositType != "address" && Seg2.UGO_2.PositType == "address")
                                {
                                    RetVal = 1;
                                }
                                else if (Seg1.UGO_2.PositType == "address" && Seg2.UGO_2.PositType != "address")
                                {
                                    RetVal = -1;
                                }
                            }
                            if (RetVal == 0)
                            {
                                len1 = ClassUtils.GetPathLength(Seg1.UGO_2.Path);
                                len2 = ClassUtils.GetPathLength(Seg2.UGO_2.Path);
                                if (len1 > len2)
                                {
                                    RetVal = 1;
                                }
                                else if (len1 < len2)
                                {
                                    RetVal = -1;
                                }
                            }
                            if (RetVal == 0)
                            {
                                int num1 = Seg1.UGO_1.PositNumber;
                                int num2 = Seg2.UGO_1.PositNumber;
                                if (num1 > num2)
                                {
                                    RetVal = 1;
                                }
                                else if (num1 < num2)
                                {
                                    RetVal = -1;
                                }
                                if (RetVal == 0)
                                {
                                    num1 = Seg1.UGO_2.PositNumber;
                                    num2 = Seg2.UGO_2.PositNumber;
                                    if (num1 > num2)
                                    {
                                        RetVal = 1;
                                    }
                                    else if (num1 < num2)
                                    {
                                        RetVal = -1;
                                    }
                                }
                            }
                        }
                        return RetVal;
                    });
                }
                // Lines are ordered with address lines first, and within each group by path length
                // ascending. Ties fall back to LineType and then LineName, using culture-aware
                // string comparison.
                Cabels.Sort(delegate (CABEL_BY_LINE CabelLine1, CABEL_BY_LINE CabelLine2)
                {
                    int RetVal = 0;
                    if (CabelLine1.IsAddress && CabelLine2.IsAddress)
                    {
                        int len1 = ClassUtils.GetPathLength(CabelLine1.Path);
                        int len2 = ClassUtils.GetPathLength(CabelLine2.Path);
                        if (len1 > len2)
                        {
                            RetVal = 1;
                        }
                        else if (len1 < len2)
                        {
                            RetVal = -1;
                        }
                    }
                    else
                    {
                        if (!CabelLine1.IsAddress && CabelLine2.IsAddress)
                        {
                            RetVal = 1;
                        }
                        else if (CabelLine1.IsAddress && !CabelLine2.IsAddress)
                        {
                            RetVal = -1;
                        }
                        if (RetVal == 0)
                        {
                            int len1 = ClassUtils.GetPathLength(CabelLine1.Path);
                            int len2 = ClassUtils.GetPathLength(CabelLine2.Path);
                            if (len1 > len2)
                            {
                                RetVal = 1;
                            }
                            else if (len1 < len2)
                            {
                                RetVal = -1;
                            }
                        }
                    }
                    if (RetVal == 0)
                    {
                        RetVal = CabelLine1.LineType.CompareTo(CabelLine2.LineType);
                        if (RetVal == 0)
                        {
                            RetVal = CabelLine1.LineName.CompareTo(CabelLine2.LineName);
                        }
                    }
                    return RetVal;
                });
                // Упорядочиваем сегменты вдоль линии
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    // Single-segment lines need no walk. Longer lines are walked from the first
                    // sorted segment and its UGO_2 point. Segments the walk cannot reach are
                    // appended afterwards in sorted order, so none are lost.
                    if (CabelBL.Segments.Count > 1)
                    {
                        List<CabelLine> SortedSegments = new List<CabelLine>();
                        SortSegmentsByLine(CabelBL.LineName, CabelBL.Segments[0], CabelBL.Segments[0].UGO_2.Position, CabelBL.Segments[0].UGO_1.Position, CabelBL.Segments, ref SortedSegments);
                        foreach (CabelLine OneUgo in CabelBL.Segments)
                        {
                            CabelLine found = SortedSegments.Find(Item => Item.SegmentHandle == OneUgo.SegmentHandle);
                            if (found == null)
                            {
                                SortedSegments.Add(OneUgo);
                            }
                        }
                        CabelBL.Segments = SortedSegments;
                    }
                }
                // Ответвления от первого устройства переносим в конец
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    // Segments from the same start device (UGO_1 name) as the first segment but to
                    // a different end device count as branches. They are taken out and re-added at
                    // the end with their ends swapped, so each branch reads from its far device
                    // back toward the first one.
                    if (CabelBL.Segments.Count > 0)
                    {
                        CabelLine FirstSegment = CabelBL.Segments[0];
                        List<CabelLine> Branches = new List<CabelLine>();
                        foreach (CabelLine Cab1 in CabelBL.Segments)
                        {
                            if (Cab1.SegmentID == FirstSegment.SegmentID)
                            {
                                foreach (CabelLine Cab2 in CabelBL.Segments)
                                {
                                    if (Cab2.UGO_1.Name == Cab1.UGO_1.Name && Cab2.UGO_2.Name != Cab1.UGO_2.Name && Cab2.SegmentID != Cab1.SegmentID)
                                    {
                                        // A branch is recorded only once, even if several entries
                                        // share the first segment's SegmentID.
                                        CabelLine found = Branches.Find(Item => Item.SegmentID == Cab2.SegmentID || Item.SegmentID == Cab1.SegmentID);
                                        if (found == null)
                                        {
                                            // A copy is made, but it shares the UGO objects with
                                            // the original. Only the copy's references are swapped
                                            // below.
                                            CabelLine Branch = new CabelLine(Cab2.DwgID, Cab2.SegmentID, Cab2.SegmentHandle, Cab2.LineName, Cab2.UGO_1, Cab2.UGO_2, Cab2.LineType, Cab2.LineTypeVisual, Cab2.CabelFullName, Cab2.count_number, Cab2.Cabel_Length_Number, Cab2.Comment, Cab2.Layer);
                                            Branches.Add(Branch);
                                        }
                                    }
                                }
                            }
                        }
                        // Originals are removed by SegmentID. The loop lowers count after each
                        // removal to stay inside the list.
                        foreach (CabelLine Branch in Branches)
                        {
                            for (int i = 0, count = CabelBL.Segments.Count; i < count; i++)
                            {
                                CabelLine Seg = CabelBL.Segments[i];
                                if (Seg.SegmentID == Branch.SegmentID)
                                {
                                    CabelBL.Segments.Remove(Seg);
                                    count--;
                                }
                            }
                        }
                        foreach (CabelLine Branch in Branches)
                        {
                            TempVar = Branch.UGO_1;
                            Branch.UGO_1 = Branch.UGO_2;
                            Branch.UGO_2 = TempVar;
                            CabelBL.Segments.Add(Branch);
                        }
                    }
                }
                // Rows are produced only after all ordering is finished.
                FillTable();
            }
        }
        /// <summary>
        /// Упорядочивает сегменты линии от начальной точки
        /// </summary>
        private void SortSegmentsByLine(string LineName, CabelLine StartSegment, Point3d StartPoint, Point3d EndPoint, List<CabelLine> Segments, ref List<CabelLine> Segments_out)
        {
            // Depth-first walk along one line from StartPoint, with EndPoint as the point just
            // come from. The segment is appended to Segments_out unless already there, which also
            // stops cycles. It is flipped in place so that UGO_2 lies at StartPoint, the point the
            // walk continues from. Neighbours at StartPoint are then visited with their far end as
            // the new StartPoint.
            CabelLine found = Segments_out.Find(Item => Item.SegmentHandle == StartSegment.SegmentHandle);
            if (found == null)
            {
                UGO TempVar = new UGO();
                CabelLine Seg = Segments.Find(Item => Item.SegmentHandle == StartSegment.SegmentHandle);
                if (Seg != null)
                {
                    // For the first segment StartPoint already is UGO_2, so no swap happens. Later
                    // segments arrive with StartPoint at their far end and are turned to run away
                    // from the shared point.
                    if (StartPoint == Seg.UGO_1.Position)
                    {
                        TempVar = Seg.UGO_1;
                        Seg.UGO_1 = Seg.UGO_2;
                        Seg.UGO_2 = TempVar;
                    }
                    Segments_out.Add(Seg);
                }
                List<CabelLine> NextSegs = new List<CabelLine>();
                foreach (CabelLine NextSeg in Segments)
                {
                    if (NextSeg.LineName == LineName)
                    {
                        // A neighbour shares StartPoint at either end. One whose other end is
                        // EndPoint is the way back and is skipped, along with any parallel segment
                        // between the same two points.
                        if (NextSeg.UGO_1.Position == StartPoint && NextSeg.UGO_2.Position != EndPoint)
                        {
                            NextSegs.Add(NextSeg);
                        }
                        else if (NextSeg.UGO_2.Position == StartPoint && NextSeg.UGO_1.Position != EndPoint)
                        {
                            NextSegs.Add(NextSeg);
                        }
                    }
                }
                if (NextSegs.Count > 1)
                {
                    // Branches leaving the point are visited in ascending position number of the
                    // device at their far end. For example, a branch to device 2 is walked, with
                    // all its continuation, before a branch to device 5.
                    NextSegs.Sort(delegate (CabelLine Seg1, CabelLine Seg2)
                    {
                        int RetVal = 0;
                        if (Seg1.LineName == Seg2.LineName)
                        {
                            int? number1 = null;
                            int? number2 = null;
                            if (Seg1.UGO_1.Position == StartPoint)
                            {
                                number1 = Seg1.UGO_2.PositNumber;
                            }
                            else if (Seg1.UGO_2.Position == StartPoint)
                            {
                                number1 = Seg1.UGO_1.PositNumber;
                            }
                            if (Seg2.UGO_1.Position == StartPoint)
                            {
                                number2 = Seg2.UGO_2.PositNumber;
                            }
                            else if (Seg2.UGO_2.Position == StartPoint)
                            {
                                number2 = Seg2.UGO_1.PositNumber;
                            }
                            if (number1.HasValue && number2.HasValue)
                            {
                                if (number1 > number2)
                                {
                                    RetVal = 1;
                                }
                                else if (number1 < number2)
                                {
                                    RetVal = -1;
                                }
                            }
                        }
                        return RetVal;
                    });
                }
                foreach (CabelLine NewSeg in NextSegs)
                {
                    Point3d NextLinePoint;
                    if (NewSeg.UGO_1.Position == StartPoint)
                    {
                        NextLinePoint = NewSeg.UGO_2.Position;
                    }
                    else
                    {
                        NextLinePoint = NewSeg.UGO_1.Position;
                    }
                    SortSegmentsByLine(LineName, NewSeg, NextLinePoint, StartPoint, Segments, ref Segments_out);
                }
            }
        }
        /// <summary>
        /// Удаляет пустые кабели после сшивки шин. Удаляет пустоты
        /// </summary>
        /// <param name="Cabels"></param>
        /// <returns></returns>
        private List<CabelLine> DeleteVoidCabels_CalcLength1(List<CabelLine> Cabels)
        {
            // Collapses the raw segments into runs between named ends. Riser and break ends with
            // the same name are moved to one common point and unnamed. Segments ending at a linked
            // unit are moved onto that unit's point. Segments with both ends named pass through
            // unchanged. A segment with one unnamed end is traced through its line to every named
            // device beyond it, giving one CabelLine per device with summed length. Cabels is
            // changed in place; the returned list is new.
            List<CabelLine> newCabelsPass1 = new List<CabelLine>();
            List<CabelLine> newCabels = new List<CabelLine>();
            List<string> RiserNames = new List<string>();
            List<string> BreakNames = new List<string>();
            List<StructPoints> UnitList = new List<StructPoints>();
            // The first pass collects distinct riser names, break names and unit handles, keeping
            // for each unit the position of its first appearance. StructPoints.LineNames is used
            // to hold the unit handle.
            foreach (CabelLine Cab in Cabels)
            {
                if (Cab.UGO_1.RiserHandle != "" && Cab.UGO_1.RiserHandle != null)
                {
                    if (RiserNames.IndexOf(Cab.UGO_1.Name) < 0)
                    {
                        RiserNames.Add(Cab.UGO_1.Name);
                    }
                }
                if (Cab.UGO_2.RiserHandle != "" && Cab.UGO_2.RiserHandle != null)
                {
                    if (RiserNames.IndexOf(Cab.UGO_2.Name) < 0)
                    {
                        RiserNames.Add(Cab.UGO_2.Name);
                    }
                }
                if (Cab.UGO_1.BreakHandle != "" && Cab.UGO_1.BreakHandle != null)
                {
                    if (BreakNames.IndexOf(Cab.UGO_1.Name) < 0)
                    {
                        BreakNames.Add(Cab.UGO_1.Name);
                    }
                }
                if (Cab.UGO_2.BreakHandle != "" && Cab.UGO_2.BreakHandle != null)
                {
                    if (BreakNames.IndexOf(Cab.UGO_2.Name) < 0)
                    {
                        BreakNames.Add(Cab.UGO_2.Name);
                    }
                }
                if (Cab.UGO_1.UnitHandle != "" && Cab.UGO_1.UnitHandle != null)
                {
                    StructPoints SP = UnitList.Find(Item => Item.LineNames == Cab.UGO_1.UnitHandle);
                    if (SP == null)
                    {
                        SP = new StructPoints();
                        SP.DwgID = Cab.DwgID;
                        SP.Position = Cab.UGO_1.Position;
                        SP.LineNames = Cab.UGO_1.UnitHandle;
                        UnitList.Add(SP);
                    }
                }
                if (Cab.UGO_2.UnitHandle != "" && Cab.UGO_2.UnitHandle != null)
                {
                    StructPoints SP = UnitList.Find(Item => Item.LineNames == Cab.UGO_2.UnitHandle);
                    if (SP == null)
                    {
                        SP = new StructPoints();
                        SP.DwgID = Cab.DwgID;
                        SP.Position = Cab.UGO_2.Position;
                        SP.LineNames = Cab.UGO_2.UnitHandle;
                        UnitList.Add(SP);
                    }
                }

            }
            // Every riser end with this name is moved to the first position seen for it, and its
            // name is cleared. Unnamed ends are what the tracing below walks through, so all
            // risers of one name act as one junction point.
            foreach (string resName in RiserNames)
            {
                Point3d? find_p = null;
                foreach (CabelLine Cab in Cabels)
                {
                    if (Cab.UGO_1.RiserHandle != "" && Cab.UGO_1.Name == resName)
                    {
                        if (find_p == null)
                        {
                            find_p = Cab.UGO_1.Position;
                        }
                        if (Cab.UGO_1.Position != find_p && find_p != null)
                        {
                            Cab.UGO_1.Position = (Point3d)find_p;
                        }
                        Cab.UGO_1.Name = "";
                    }
                    if (Cab.UGO_2.RiserHandle != "" && Cab.UGO_2.Name == resName)
                    {
                        if (find_p == null)
                        {
                            find_p = Cab.UGO_2.Position;
                        }
                        if (Cab.UGO_2.Position != find_p && find_p != null)
                        {
                            Cab.UGO_2.Position = (Point3d)find_p;
                        }
                        Cab.UGO_2.Name = "";

                    }
                }
            }
            // Breaks are merged by name in the same way as risers.
            foreach (string brName in BreakNames)
            {
                Point3d? find_p = null;
                foreach (CabelLine Cab in Cabels)
                {
                    if (Cab.UGO_1.BreakHandle != "" && Cab.UGO_1.Name == brName)
                    {
                        if (find_p == null)
                        {
                            find_p = Cab.UGO_1.Position;
                        }
                        if (Cab.UGO_1.Position != find_p && find_p != null)
                        {
                            Cab.UGO_1.Position = (Point3d)find_p;
                        }
                        Cab.UGO_1.Name = "";
                    }
                    if (Cab.UGO_2.BreakHandle != "" && Cab.UGO_2.Name == brName)
                    {
                        if (find_p == null)
                        {
                            find_p = Cab.UGO_2.Position;
                        }
                        if (Cab.UGO_2.Position != find_p && find_p != null)
                        {
                            Cab.UGO_2.Position = (Point3d)find_p;
                        }
                        Cab.UGO_2.Name = "";

                    }
                }
            }
            // For each unit, every cable end lying at one of the points
            // BaseUtils.GetPointsFromOtherDwg returns for it is moved onto the unit's own
            // position. The segments then meet at one point and the tracing can cross from one to
            // the other.
            foreach (StructPoints p in UnitList)
            {
                List<StructPoints> NextUnitPoints = BaseUtils.GetPointsFromOtherDwg(p.DwgID, Globals.SEARCH_UNITS, p.Position);
                foreach (StructPoints nextP in NextUnitPoints)
                {
                    foreach (CabelLine Cab in Cabels)
                    {
                        if (Cab.UGO_1.Position == nextP.Position)
                        {
                            Cab.UGO_1.Position = p.Position;
                        }
                        if (Cab.UGO_2.Position == nextP.Position)
                        {
                            Cab.UGO_2.Position = p.Position;
                        }
                    }
                }
            }

            // When both ends are named, the segment already is a complete run. It is kept as it
            // is, and also added to newCabels so it is not traced again.
            foreach (CabelLine Cab in Cabels)
            {
                if (Cab.UGO_1.Name != "" && Cab.UGO_2.Name != "")
                {
                    newCabelsPass1.Add(Cab);
                    newCabels.Add(Cab);
                }
                else
                {
                    //Объект не уникальный ищем его в списке
                    CabelLine finde1 = newCabels.Find(Item => Item.SegmentID == Cab.SegmentID);
                    // newCabels holds segments already used as a tracing start, so each segment
                    // starts a trace at most once.
                    if (finde1 == null)
                    {
                        Point3d p1;
                        Point3d p2;
                        string name;
                        // Exactly one end must be named: p2 is the named end and p1 the open end
                        // the trace leaves from. Segments with no named end are skipped here and
                        // appear only inside traced runs.
                        if (Cab.UGO_1.Name == "" && Cab.UGO_2.Name != "")
                        {
                            p2 = Cab.UGO_2.Position;
                            name = Cab.UGO_2.Name;
                            p1 = Cab.UGO_1.Position;
                        }
                        else
                        {
                            if (Cab.UGO_1.Name != "" && Cab.UGO_2.Name == "")
                            {
                                p2 = Cab.UGO_1.Position;
                                name = Cab.UGO_1.Name;
                                p1 = Cab.UGO_2.Position;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        newCabels.Add(Cab);

                        List<VoidLine> VoidLines = new List<VoidLine>();

                        // Collects every named device reachable from p1 without going back through
                        // p2, each together with the segments crossed to reach it.
                        GetNextUgoList(Cab.LineName, p1, p2, Cab, Cabels, ref VoidLines);
                        if (VoidLines.Count > 1)
                        {
                            // Found devices are ordered by position number, so runs to
                            // lower-numbered devices come first.
                            VoidLines.Sort(delegate (VoidLine VL1, VoidLine VL2)
                            {
                                int RetVal = 0;
                                if (VL1.UgoNext.PositNumber > VL2.UgoNext.PositNumber)
                                {
                                    RetVal = 1;
                                }
                                else
                                {
                                    if (VL1.UgoNext.PositNumber < VL2.UgoNext.PositNumber)
                                    {
                                        RetVal = -1;
                                    }

                                }
                                return RetVal;
                            });

                        }
                        if (VoidLines.Count > 0)
                        {
                            foreach (VoidLine VoidL in VoidLines)
                            {
                                ObjectId Segid;
                                string Seghandle;
                                string DwgI;
                                // The run takes its drawing and handle from the last segment
                                // crossed, so locating it on the drawing goes to the far segment.
                                // With no crossed segments it keeps the starting segment's values.
                                if (VoidL.Lines.Count > 0)
                                {
                                    DwgI = VoidL.Lines[VoidL.Lines.Count - 1].DwgID;
                                    Segid = VoidL.Lines[VoidL.Lines.Count - 1].SegmentID;
                                    Seghandle = VoidL.Lines[VoidL.Lines.Count - 1].SegmentHandle;
                                }
                                else
                                {
                                    DwgI = Cab.DwgID;
                                    Segid = Cab.SegmentID;
                                    Seghandle = Cab.SegmentHandle;
                                }
                                CabelLine CabelOut = new CabelLine(DwgI, Segid, Seghandle, Cab.LineName, Cab.UGO_1, Cab.UGO_2, Cab.LineType, Cab.LineTypeVisual, Cab.CabelFullName, Cab.count_number, Cab.Cabel_Length_Number, Cab.Comment, Cab.Layer);
                                // The named end stays and the open end is replaced by the device
                                // found. The new row shares its other UGO reference with Cab.
                                if (name == Cab.UGO_1.Name)
                                {
                                    CabelOut.UGO_2 = VoidL.UgoNext;
                                }
                                else
                                {
                                    if (name == Cab.UGO_2.Name)
                                    {
                                        CabelOut.UGO_1 = VoidL.UgoNext;
                                    }
                                }
                                // The crossed segments are kept so that ShowObject can highlight
                                // the whole run.
                                CabelOut.SearchSegments = new List<CabelLine>();
                                CabelOut.SearchSegments = VoidL.Lines;
                                double CabLength = 0;

                                // Length is the sum of the crossed segments plus the length of
                                // each break passed. A break length counts once per break name:
                                // after adding it, ClearBreakLength sets it to "0" on every end
                                // with a break of that name. Example: segments of 3.2 and 4.1
                                // through a break of length 5 give 12.3. break_length must be an
                                // integer string for int.Parse.
                                foreach (CabelLine seg in VoidL.Lines)
                                {
                                    CabLength = CabLength + seg.Cabel_Length_Number;
                                    if (seg.UGO_1.BreakHandle != "" && seg.UGO_1.BreakHandle != null)
                                    {
                                        if (seg.UGO_1.break_length != "0")
                                        {
                                            CabLength = CabLength + int.Parse(seg.UGO_1.break_length);
                                            ClearBreakLength(Cabels, seg.UGO_1.BreakHandle);
                                        }
                                    }
                                    if (seg.UGO_2.BreakHandle != "" && seg.UGO_2.BreakHandle != null)
                                    {
                                        if (seg.UGO_2.break_length != "0")
                                        {
                                            CabLength = CabLength + int.Parse(seg.UGO_2.break_length);
                                            ClearBreakLength(Cabels, seg.UGO_2.BreakHandle);
                                        }
                                    }
                                }
                                CabelOut.Cabel_Length_Number = CabLength;
                                // UniqueHandle is the two end handles joined by a space. A run
                                // whose handles match an existing run of the same line in either
                                // order is not added, so A to B and B to A count once.
                                CabelOut.UniqueHandle = CabelOut.UGO_1.Handle + " " + CabelOut.UGO_2.Handle;
                                CabelLine cbl1 = newCabelsPass1.Find(Item => (Item.UniqueHandle == CabelOut.UGO_1.Handle + " " + CabelOut.UGO_2.Handle || Item.UniqueHandle == CabelOut.UGO_2.Handle + " " + CabelOut.UGO_1.Handle) && Item.LineName == Cab.LineName);
                                if (cbl1 == null)
                                {
                                    newCabelsPass1.Add(CabelOut);
                                }
                            }
                        }
                    }
                }
            }
            // Only complete runs are returned; the half-open source segments are not in the
            // result.
            return newCabelsPass1;
        }
        /// <summary>
        /// Очищает длину брейка у дублирующих брейков
        /// </summary>
        /// <param name="Cabels"></param>
        /// <param name="BreakHandle"></param>
        private void ClearBreakLength(List<CabelLine> Cabels, string BreakHandle)
        {
            // Sets break_length to "0" on every cable end whose break handle belongs to a break
            // with the same BreakName as the given one. A break that appears on several sheets
            // therefore adds its length only once. An unknown handle changes nothing.
            BreakRecord br = Globals.BreakList.Find(Item => Item.Handle == BreakHandle);
            if (br != null)
            {
                List<string> BreakHandles = new List<string> { };
                foreach (BreakRecord breakitem in Globals.BreakList)
                {
                    if (breakitem.BreakName == br.BreakName)
                    {
                        if (BreakHandles.IndexOf(breakitem.Handle) < 0)
                        {
                            BreakHandles.Add(breakitem.Handle);
                        }
                    }
                }
                if (BreakHandles.Count > 0)
                {
                    foreach (CabelLine Cab in Cabels)
                    {
                        if (BreakHandles.IndexOf(Cab.UGO_1.BreakHandle) >= 0)
                        {
                            Cab.UGO_1.break_length = "0";
                        }
                        if (BreakHandles.IndexOf(Cab.UGO_2.BreakHandle) >= 0)
                        {
                            Cab.UGO_2.break_length = "0";
                        }
                    }
                }
            }
        }
        private void GetNextUgoList(string LineName, Point3d StartPoint, Point3d EndPoint, CabelLine Cabel, List<CabelLine> Cabels, ref List<VoidLine> VoidLines)
        {
            // Calls the recursive search repeatedly, each time with a fresh visited list. Each
            // round returns one named device not yet in FoundUGOs, recorded with the segments
            // visited to reach it. The loop ends when a round finds nothing. Every success adds
            // the device to FoundUGOs, and devices are compared by Handle, so a device is not
            // returned twice.
            List<UGO> FoundUGOs = new List<UGO>();
            while (true)
            {
                List<CabelLine> CheckedCabels = new List<CabelLine>();
                UGO NextUGo = GetNextUgoListRecursive(LineName, StartPoint, EndPoint, Cabel, Cabels, ref CheckedCabels, ref FoundUGOs);
                if (NextUGo == null)
                {
                    break;
                }
                FoundUGOs.Add(NextUGo);
                VoidLine VL = new VoidLine();
                VL.UgoNext = NextUGo;
                VL.Lines = CheckedCabels;
                VoidLines.Add(VL);
            }
        }
        /// <summary>
        /// Получает следующее ещё не найденное УГО по линии
        /// </summary>
        /// <param name="LineName"></param>
        /// <param name="StartPoint"></param>
        /// <param name="EndPoint"></param>
        /// <param name="StartSeg"></param>
        /// <param name="Cabels"></param>
        /// <returns></returns>
        private UGO GetNextUgoListRecursive(string LineName, Point3d StartPoint, Point3d EndPoint, CabelLine StartSeg, List<CabelLine> Cabels, ref List<CabelLine> CheckedCabels, ref List<UGO> FoundUGOs)
        {
            // Depth-first search from StartSeg, leaving through StartPoint. If StartSeg's end at
            // StartPoint is named, that device is returned unless already found, and the branch
            // stops either way. Otherwise same-line segments touching StartPoint, except those
            // leading back to EndPoint, are tried in list order with their far end as the next
            // point, and the first device returned wins. A segment met a second time is taken off
            // CheckedCabels and yields null.
            UGO RetVal = null;
            CabelLine find = CheckedCabels.Find(Item => Item.SegmentHandle == StartSeg.SegmentHandle && Item.LineName == LineName);
            if (find == null)
            {
                // A copy of the segment is recorded, sharing UGO objects with the original.
                // GetNextUgoList stores this list as the run's segments.
                CheckedCabels.Add(new CabelLine(StartSeg.DwgID, StartSeg.SegmentID, StartSeg.SegmentHandle, StartSeg.LineName, StartSeg.UGO_1, StartSeg.UGO_2, StartSeg.LineType, StartSeg.LineTypeVisual, StartSeg.CabelFullName, StartSeg.count_number, StartSeg.Cabel_Length_Number, StartSeg.Comment, StartSeg.Layer));
                // Only named ends stop the search. Risers, breaks and stitched units had their
                // names cleared earlier, so they are walked through.
                if (StartSeg.UGO_1.Position == StartPoint && StartSeg.UGO_1.Name != "")
                {
                    UGO temp = FoundUGOs.Find(Item => Item.Handle == StartSeg.UGO_1.Handle);
                    if (temp == null)
                    {
                        RetVal = StartSeg.UGO_1;
                    }
                    return RetVal;
                }
                if (StartSeg.UGO_2.Position == StartPoint && StartSeg.UGO_2.Name != "")
                {
                    UGO temp = FoundUGOs.Find(Item => Item.Handle == StartSeg.UGO_2.Handle);
                    if (temp == null)
                    {
                        RetVal = StartSeg.UGO_2;
                    }
                    return RetVal;
                }
                List<CabelLine> NextSegs = new List<CabelLine>();
                foreach (CabelLine Seg in Cabels)
                {
                    if (Seg.LineName == StartSeg.LineName)
                    {
                        if (Seg.UGO_1.Position == StartPoint && Seg.UGO_2.Position != EndPoint)
                        {
                            NextSegs.Add(Seg);
                            continue;
                        }
                        if (Seg.UGO_2.Position == StartPoint && Seg.UGO_1.Position != EndPoint)
                        {
                            NextSegs.Add(Seg);
                            continue;
                        }
                    }
                }
                foreach (CabelLine NewSeg in NextSegs)
                {
                    Point3d NextLinePoint;
                    if (NewSeg.UGO_1.Position == StartPoint)
                    {
                        NextLinePoint = NewSeg.UGO_2.Position;
                    }
                    else
                    {
                        NextLinePoint = NewSeg.UGO_1.Position;
                    }
                    RetVal = GetNextUgoListRecursive(LineName, NextLinePoint, StartPoint, NewSeg, Cabels, ref CheckedCabels, ref FoundUGOs);
                    if (RetVal != null)
                    {
                        return RetVal;
                    }
                }
            }
            else
            {
                CheckedCabels.Remove(find);
            }
            return RetVal;
        }
        private void FillTable()
        {
            // Rebuilds data from Cabels for the checked mode and rebinds the tree list. With btnDD
            // checked each segment is one row; otherwise each line becomes one row spanning its
            // first to last device.
            data.Clear();
            if (btnDD.Checked)
            {
                List<CABEL_BY_LINE> sortedCabels = new List<CABEL_BY_LINE>();

                // Lines are grouped by UtilSort.LetterCod of their name, and groups keep the order
                // of their first member. Inside a group lines are sorted by the first number in
                // the name, then UtilSort.CountNumbersBeforeLetters, then the remaining numbers
                // via NumberSequenceComparer. For a name such as 10A2 the numbers are [10, 2]. A
                // name without digits sorts with 0 as its first number, and a digit run beyond
                // Int32 range makes int.Parse throw.
                var groupsByLetterCode = Cabels.GroupBy(x => UtilSort.LetterCod(x.LineName));

                foreach (var group in groupsByLetterCode)
                {
                    // Сортируем каждую группу, разбивая LineName на части и сравнивая каждую отдельно
                    var sortedGroup = group
                        .Select(s => new { Original = s, Numbers = Regex.Matches(s.LineName, @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToList(), Level = UtilSort.CountNumbersBeforeLetters(s.LineName) })
                        .OrderBy(x => x.Numbers.FirstOrDefault()) // Сначала сортируем по первому числу
                        .ThenBy(x => x.Level) // Затем сравниваем по количеству чисел до первой буквы
                        .ThenBy(x => x.Numbers.Skip(1), new NumberSequenceComparer()) // Затем сравниваем остальные числа
                        .Select(x => x.Original) // Сопоставляем обратно с первоначальными объектами
                        .ToList();
                    sortedCabels.AddRange(sortedGroup);
                }

                foreach (CABEL_BY_LINE cbl in sortedCabels)
                {
                    foreach (CabelLine Cab in cbl.Segments)
                    {
                        // Vertical allowances are each end's mounting height minus its cabling
                        // height, plus the difference of the two cabling heights. Example: start
                        // 2.5/3.0 and end 1.0/3.0 give 0.5 + 2.0 + 0 = 2.5 added to the segment
                        // length.
                        double dist1 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_1.mounting_height) - LineUtils.StringToDouble(Cab.UGO_1.cabling_height));
                        double dist2 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_2.mounting_height) - LineUtils.StringToDouble(Cab.UGO_2.cabling_height));
                        double dist3 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_1.cabling_height) - LineUtils.StringToDouble(Cab.UGO_2.cabling_height));
                        // The row is a copy, so the allowance does not change the stored segment's
                        // length; the UGO ends are shared.
                        CabelLine new_CL = new CabelLine(Cab.DwgID, Cab.SegmentID, Cab.SegmentHandle, Cab.LineName, Cab.UGO_1, Cab.UGO_2, Cab.LineType, Cab.LineTypeVisual, Cab.CabelFullName, Cab.count_number, Cab.Cabel_Length_Number, Cab.Comment, Cab.Layer);
                        new_CL.Cabel_Length_Number = new_CL.Cabel_Length_Number + dist1 + dist2 + dist3;
                        new_CL.SearchSegments = Cab.SearchSegments;
                        // Rows with the same name at both ends, including two empty names, or with
                        // a length below about 1e-6 are left out.
                        if (!(Cab.UGO_1.Name == Cab.UGO_2.Name) && !(Cab.Cabel_Length_Number < 0.0000011))
                        {
                            string CabelFullName = new_CL.CabelFullName;
                            // Takes the core-count part of the cable name: digits joined by Latin
                            // x or Cyrillic х, optionally ending in a decimal comma part. Example:
                            // "1x2x0,5" in the name gives Count "1x2x0,5". When nothing matches,
                            // Count is empty.
                            string patternCount = @"\b(\d+(?:[хx]\d+)+(?:[хx]\d+)?(?:,\d+)?)\b";
                            string countCabel = Regex.Match(CabelFullName, patternCount).Value;

                            new_CL.Count = countCabel;
                            data.Add(new_CL);
                        }
                    }
                }
            }
            else
            {
                // One row per line, starting from a copy of the line's first segment. Its length
                // adds up all segment lengths plus the vertical allowances.
                UGO TempVar = new UGO();
                ObjectIdCollection uniqueObjs = new ObjectIdCollection();
                foreach (CABEL_BY_LINE CabelBL in Cabels)
                {
                    if (CabelBL.Segments.Count > 0)
                    {
                        double len = 0;
                        // uniqueObjs is cleared per line, so each device's own drop counts once
                        // per line even when several segments touch it.
                        uniqueObjs.Clear();
                        // DwgID is left empty here, so BtnFind_Click and the close handler do
                        // nothing for rows built in this mode.
                        CabelLine newCabel = new CabelLine("", CabelBL.Segments[0].SegmentID, CabelBL.Segments[0].SegmentHandle, CabelBL.Segments[0].LineName, CabelBL.Segments[0].UGO_1, CabelBL.Segments[0].UGO_2, CabelBL.Segments[0].LineType, CabelBL.Segments[0].LineTypeVisual, CabelBL.Segments[0].CabelFullName, CabelBL.Segments[0].count_number, CabelBL.Segments[0].Cabel_Length_Number, CabelBL.Segments[0].Comment, CabelBL.Segments[0].Layer);
                        CabelLine lastcab = CabelBL.Segments[CabelBL.Segments.Count - 1];
                        foreach (CabelLine Cab in CabelBL.Segments)
                        {
                            len = len + Cab.Cabel_Length_Number;
                            double l1 = 0;
                            double l2 = 0;
                            double l3 = 0;
                            if (Cab.UGO_1.ID != ObjectId.Null && uniqueObjs.IndexOf(Cab.UGO_1.ID) < 0)
                            {
                                uniqueObjs.Add(Cab.UGO_1.ID);
                                l1 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_1.mounting_height) - LineUtils.StringToDouble(Cab.UGO_1.cabling_height));
                            }
                            if (Cab.UGO_2.ID != ObjectId.Null && uniqueObjs.IndexOf(Cab.UGO_2.ID) < 0)
                            {
                                uniqueObjs.Add(Cab.UGO_2.ID);
                                l2 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_2.mounting_height) - LineUtils.StringToDouble(Cab.UGO_2.cabling_height));
                            }
                            // The cabling-height difference is added for every segment whose two
                            // ends are real objects, without the once-per-device rule.
                            if (Cab.UGO_1.ID != ObjectId.Null && Cab.UGO_2.ID != ObjectId.Null)
                            {
                                l3 = Math.Abs(LineUtils.StringToDouble(Cab.UGO_1.cabling_height) - LineUtils.StringToDouble(Cab.UGO_2.cabling_height));
                            }
                            len = len + l1 + l2 + l3;
                        }
                        newCabel.Cabel_Length_Number = len;
                        // The row runs from the lower position number to the higher.
                        if (newCabel.UGO_2.PositNumber < newCabel.UGO_1.PositNumber)
                        {
                            TempVar = newCabel.UGO_1;
                            newCabel.UGO_1 = newCabel.UGO_2;
                            newCabel.UGO_2 = TempVar;
                        }
                        // The last segment's ends are swapped in place, so the segment stored in
                        // Cabels changes too.
                        if (lastcab.UGO_2.PositNumber < lastcab.UGO_1.PositNumber)
                        {
                            TempVar = lastcab.UGO_1;
                            lastcab.UGO_1 = lastcab.UGO_2;
                            lastcab.UGO_2 = TempVar;
                        }
                        // For lines with more than one segment, the row's end becomes the named
                        // end of the last segment, preferring its UGO_2. When neither is named,
                        // the first segment's end stays.
                        if (lastcab.SegmentID != newCabel.SegmentID)
                        {
                            if (lastcab.UGO_2.Name != "")
                            {
                                TempVar = lastcab.UGO_2;
                            }
                            else
                            {
                                if (lastcab.UGO_1.Name != "")
                                {
                                    TempVar = lastcab.UGO_1;
                                }
                                else
                                {
                                    TempVar = null;
                                }
                            }
                            if (TempVar != null)
                            {
                                newCabel.UGO_2 = TempVar;
                            }
                        }
                        string CabelFullName = newCabel.CabelFullName;
                        string patternCount = @"\b(\d+(?:[хx]\d+)+(?:[хx]\d+)?(?:,\d+)?)\b";
                        string countCabel = Regex.Match(CabelFullName, patternCount).Value;

                        newCabel.Count = countCabel;
                        data.Add(newCabel);
                    }
                }
            }
            // Roots is replaced between BeginUpdate and EndUpdate so the list redraws only once.
            treeListView1.BeginUpdate();
            treeListView1.Roots = data;
            treeListView1.EndUpdate();
        }


        /// <summary>
        /// The mode buttons act as a radio pair: the clicked one is checked and every other
        /// ToolStripButton on the strip is unchecked. FillTable then rebuilds the rows, dropping
        /// manual edits.
        /// </summary>
        private void ToolShape_Click(object sender, EventArgs e)
        {
            SelectToolStripButton((ToolStripButton)sender, toolStrip1.Items);
            FillTable();
        }
        private void SelectToolStripButton(ToolStripButton selected_button, ToolStripItemCollection buttons)
        {
            foreach (ToolStripItem item in buttons)
            {
                if (item is ToolStripButton)
                {
                    (item as ToolStripButton).Checked = (item == selected_button);
                }
            }
        }

        /// <summary>
        /// Hides the form, writes the rows currently in the list, and closes the form in finally on
        /// every path, including cancel and errors. For drawing output it asks for the sheet
        /// through a frame dialog, builds a frame block, lets the user place it with a jig and
        /// draws the paged table. The transaction commits only when the jig succeeded.
        /// </summary>
        private void BtnExport_Click(object sender, EventArgs e)
        {
            this.Hide();

            // flag turns false only when the jig is cancelled. It decides between commit and
            // abort, including after an exception.
            bool flag = true;
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                RXClass b_rxclass = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference));
                StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                Double scale = Params.Scale;
                // выводим таблицу на экран
                string block_name = Globals.KeyReport + Rep_Select.GenerateID();
                // Only FormatType 1 draws into the active drawing, under a document lock and one
                // transaction.
                if (this.FormatType == 1)
                {
                    using (doc.LockDocument())
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                // Проверим, может на имя создаваемого блока уже существует другой блок
                                if (bt == null || bt.IsErased)
                                {
                                    return;
                                }
                                // A block with the same name is erased before a new one is defined
                                // under that name.
                                if (bt.Has(block_name))
                                {
                                    BlockTableRecord btrObsolete = (BlockTableRecord)tr.GetObject(bt[block_name], OpenMode.ForWrite);
                                    if (btrObsolete != null && !btrObsolete.IsErased)
                                    {
                                        btrObsolete.Erase();
                                        btrObsolete.Dispose();
                                    }
                                }
                                using (BlockTableRecord btrRecord = new BlockTableRecord())
                                {
                                    btrRecord.Name = block_name;
                                    // Добавим BlockTableRecord в таблицу блоков, а так же в транзакцию
                                    bt.UpgradeOpen();
                                    ObjectId btrId = bt.Add(btrRecord);
                                    tr.AddNewlyCreatedDBObject(btrRecord, true);
                                    // Создадим вставку таблицы
                                    int MaxX;
                                    int MaxY;
                                    MaxX = 420;
                                    MaxY = 297;
                                    ObjectId TextStyleID = BaseUtils.IdTextStyle(db);
                                    List<ClassValueList> ValueList = new List<ClassValueList>();
                                    // 31 empty title-block values are the default, and the frame
                                    // dialog replaces them.
                                    for (int i = 0; i < 31; i++)
                                    {
                                        ValueList.Add(new ClassValueList("", ""));
                                    }
                                    string format = "";
                                    if (this.FormType == 0)
                                    {
                                        // The dialog repeats until a sheet at least 220 wide is
                                        // chosen. Cancelling sets DialogResult Cancel and returns,
                                        // which still closes the form. The chosen width goes to
                                        // wight, which sizes the header columns.
                                        while (true)
                                        {
                                            FrmFrame5 f5 = new FrmFrame5();
                                            f5.IsFrame = false;
                                            f5.ReportName = "Кабельный журнал";
                                            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(f5) == DialogResult.OK)
                                            {
                                                ValueList = f5.ValueList;
                                                MaxX = f5.MaxX;
                                                MaxY = f5.MaxY;
                                                format = f5.format;
                                                if (f5.ReportDirection == 0)
                                                {
                                                    Globals.ReportDirectionRight = true;
                                                }
                                                else
                                                {
                                                    Globals.ReportDirectionRight = false;
                                                }
                                                if (MaxX >= 220)
                                                {
                                                    IsForm5 = true;
                                                    wight = MaxX;
                                                    break;
                                                }
                                                else
                                                {
                                                    MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                }
                                            }
                                            else
                                            {
                                                this.DialogResult = DialogResult.Cancel;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        while (true)
                                        {
                                            FrmFrame3 f3 = new FrmFrame3();
                                            f3.IsFrame = false;
                                            f3.ReportName = "Кабельный журнал";
                                            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(f3) == DialogResult.OK)
                                            {
                                                ValueList = f3.ValueList;
                                                MaxX = f3.MaxX;
                                                MaxY = f3.MaxY;
                                                format = f3.format;
                                                if (f3.ReportDirection == 0)
                                                {
                                                    Globals.ReportDirectionRight = true;
                                                }
                                                else
                                                {
                                                    Globals.ReportDirectionRight = false;
                                                }
                                                if (MaxX >= 220)
                                                {
                                                    IsForm5 = false;
                                                    wight = MaxX;
                                                    break;
                                                }
                                                else
                                                {
                                                    MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                }

                                            }
                                            else
                                            {
                                                this.DialogResult = DialogResult.Cancel;
                                                return;
                                            }
                                        }
                                    }
                                    // The frame is drawn into the new block definition. A
                                    // reference to it is created at the origin and moved by the
                                    // jig.
                                    Rep_Select.Frame_Draw(doc.Database, tr, btrRecord, MaxX, MaxY, TextStyleID, ValueList, format);
                                    if (bt.Has(block_name))
                                    {
                                        BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                        if (space == null || space.IsErased)
                                        {
                                            return;
                                        }
                                        BlockTableRecord btrNew = (BlockTableRecord)tr.GetObject(bt[block_name], OpenMode.ForRead);
                                        if (btrNew == null || btrNew.IsErased)
                                        {
                                            return;
                                        }
                                        BlockReference br = new BlockReference(new Point3d(), btrNew.ObjectId);
                                        // After Jig() succeeds, the jig's mLocation is the
                                        // insertion point for the tables.
                                        MoveRotationScaleJig MoveRotationScaleJig = new MoveRotationScaleJig(new Point3d(), 1, scale);
                                        MoveRotationScaleJig.AddEntity(br);
                                        if (MoveRotationScaleJig.Jig() == true)
                                        {
                                            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                                            List<ObjectId> newbr = null;

                                            try
                                            {
                                                List<CabelLine> Cabels = new List<CabelLine>();
                                                // Rows are taken from the list control, so added,
                                                // deleted and reordered rows are exported as shown.
                                                foreach (CabelLine cl in treeListView1.Objects)
                                                {
                                                    Cabels.Add(cl);
                                                }
                                                newbr = DrawReportCabels(space, MoveRotationScaleJig.mLocation, tr, btrRecord, MaxX, MaxY, TextStyleID, ValueList, Cabels);
                                            }
                                            finally
                                            {
                                                // Extra sheet frames from DrawReportCabels are added
                                                // to the jig, so TransformEntities below moves them
                                                // with the main frame.
                                                if (newbr != null)
                                                {
                                                    foreach (ObjectId id in newbr)
                                                    {
                                                        AD.BlockReference brAtt1 = (AD.BlockReference)tr.GetObject(id, OpenMode.ForWrite);
                                                        MoveRotationScaleJig.AddEntity(brAtt1);
                                                    }
                                                }
                                                System.Windows.Forms.Cursor.Current = Cursors.Default;
                                            }
                                            // Задаем слой для вставляемого блока
                                            StructLayer layer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                            // The frame layer from the settings is used only if
                                            // BaseUtils.CheckLayer confirms it; otherwise the
                                            // reference keeps the current layer. ColorIndex 256 is
                                            // ByLayer.
                                            if (BaseUtils.CheckLayer(doc.Database, tr, layer.LayerName, null))
                                            {
                                                br.Layer = layer.LayerName;
                                            }
                                            br.ColorIndex = 256;
                                            space.AppendEntity(br);
                                            tr.AddNewlyCreatedDBObject(br, true);
                                            Rep_Select.BigFrame_FillAtributes(doc.Database, tr, br, TextStyleID, ValueList, MaxX);
                                            MoveRotationScaleJig.TransformEntities();
                                        }
                                        else
                                        {
                                            // Cancelling the jig aborts everything drawn in this
                                            // transaction, including the new block definition.
                                            flag = false;
                                            tr.Abort();
                                            return;
                                        }
                                    }
                                }
                                if (flag)
                                {
                                    tr.Commit();
                                }
                                else
                                {
                                    tr.Abort();
                                }
                            }
                            catch
                            {
                                // After an exception the transaction is still committed unless the
                                // jig was cancelled, so a partly drawn table stays in the drawing.
                                if (flag)
                                {
                                    tr.Commit();
                                }
                                else
                                {
                                    tr.Abort();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The file outputs also use the rows in the list. A false result from the
                    // writer sets DialogResult Cancel.
                    List<CabelLine> Cabels = new List<CabelLine>();
                    foreach (CabelLine cl in treeListView1.Objects)
                    {
                        Cabels.Add(cl);
                    }
                    if (this.FormatType == 2)
                    {
                        if (TablePDF.PDF(Cabels, 4) == false)
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }
                    }
                    else if (this.FormatType == 3)
                    {
                        if (TableExel.Exel(Cabels, 2) == false)
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }
                    }
                    else if (this.FormatType == 4)
                    {
                        if (TableWord.Word(Cabels, 3) == false)
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }
                    }
                }
            }
            finally
            {
                // Close runs on every path, so each export click ends the form.
                this.Close();
            }
        }
        #region Заполнение таблиц / формы

        /// <summary>
        /// Rebinds data after an in-place edit; data is the very list the control shows.
        /// </summary>
        private void RefreshEquipmentTree()
        {
            treeListView1.BeginUpdate();
            treeListView1.Roots = data;
            treeListView1.EndUpdate();
        }

        /// <summary>
        /// Получить линию кабельного журнала по GUID.
        /// </summary>
        /// <param name="GUID"></param>
        /// <returns></returns>
        private CabelLine EquipmentLineByGUID(string GUID)
        {
            // Finds the displayed row whose SegmentHandle equals GUID by scanning the list items,
            // and returns null when there is none. Rows added by BtnAdd get a new Guid string as
            // their handle, so they can be found as well.
            CabelLine RetVal = null;

            for (int i = 0; i < treeListView1.Items.Count; i++)
            {
                ListViewItem Item = treeListView1.Items[i];
                if (Item is BrightIdeasSoftware.OLVListItem)
                {
                    BrightIdeasSoftware.OLVListItem olvlist = Item as BrightIdeasSoftware.OLVListItem;
                    if (olvlist.RowObject is CabelLine)
                    {
                        CabelLine Obj = olvlist.RowObject as CabelLine;
                        if (Obj.SegmentHandle == GUID)
                        {
                            RetVal = Obj;
                            break;
                        }
                    }
                }
            }

            return RetVal;
        }
        #endregion
        #region События формы

        /// <summary>
        /// Closing returns to the documents dialog, shown modeless so AutoCAD stays usable.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
            FrmDocuments f = new FrmDocuments();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(f);
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // Inserts a blank row right under the selected one; for example, a selection at index
            // 3 gives an insertion at 4. The row has null ends, empty texts, no drawing id and a
            // fresh Guid as its handle.
            CabelLine Obj = treeListView1.SelectedObject as CabelLine;
            if (Obj != null)
            {
                CabelLine NewObj = null;

                CabelLine evlLastUse = EquipmentLineByGUID(Obj.SegmentHandle);
                if (evlLastUse != null)
                {
                    string GUIDN = Guid.NewGuid().ToString();

                    NewObj = new CabelLine("", ObjectId.Null, GUIDN, "", null, null, "", "", "", 0, 0, "", "");
                    int Index = treeListView1.IndexOf(Obj);
                    if (Index < 0)
                    {
                        Index = treeListView1.Items.Count - 1;
                    }
                    else
                    {
                        Index++;
                    }
                    data.Insert(Index, NewObj);

                }
                RefreshEquipmentTree();
                if (NewObj != null)
                {
                    treeListView1.SelectedObject = NewObj;
                }
            }
        }
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            // Removes the selected row from data after confirming that a row with the same handle
            // exists there.
            if (treeListView1.SelectedObject != null)
            {
                CabelLine ItemToDelete = treeListView1.SelectedObject as CabelLine;
                CabelLine evl = data.Find(Item => Item.SegmentHandle == ItemToDelete.SegmentHandle);
                if (evl != null)
                {
                    data.Remove(ItemToDelete);
                }
                RefreshEquipmentTree();
            }
        }

        private void BtnUp_Click(object sender, EventArgs e)
        {
            // Moves the selected row one place up by removing it and inserting it at index - 1, so
            // index 3 becomes 2. The first row stays where it is.
            if (treeListView1.SelectedObject != null)
            {
                CabelLine Obj = treeListView1.SelectedObject as CabelLine;

                CabelLine NewObj = null;

                CabelLine evlLastUse = EquipmentLineByGUID(Obj.SegmentHandle);
                if (evlLastUse != null)
                {

                    NewObj = evlLastUse;
                    int Index = treeListView1.IndexOf(NewObj);
                    if (Index > 0)
                    {
                        data.Remove(Obj);
                        data.Insert(Index - 1, NewObj);
                    }
                }
                RefreshEquipmentTree();
                if (NewObj != null)
                {
                    treeListView1.SelectedObject = NewObj;
                }
            }
        }
        private void BtnDown_Click(object sender, EventArgs e)
        {
            // Moves the row down. After the removal, inserting at index + 1 places it behind the
            // row that followed it. The last row stays where it is.
            if (treeListView1.SelectedObject != null)
            {
                CabelLine Obj = treeListView1.SelectedObject as CabelLine;

                CabelLine NewObj = null;

                CabelLine evlLastUse = EquipmentLineByGUID(Obj.SegmentHandle);
                if (evlLastUse != null)
                {
                    NewObj = evlLastUse;
                    int Index = treeListView1.IndexOf(NewObj);
                    if (Index < treeListView1.Items.Count - 1)
                    {
                        data.Remove(Obj);
                        data.Insert(Index + 1, NewObj);
                    }
                }
                RefreshEquipmentTree();
                if (NewObj != null)
                {
                    treeListView1.SelectedObject = NewObj;
                }
            }
        }
        private void BtnFind_Click(object sender, EventArgs e)
        {
            // Only rows with a drawing id and a segment handle can be located. Rows added by
            // BtnAdd and rows of the start-end mode have an empty DwgID.
            CabelLine Obj = treeListView1.SelectedObject as CabelLine;
            if (Obj != null)
            {
                if (Obj.DwgID != "" && Obj.SegmentHandle != "")
                {
                    ShowObject(Obj.DwgID, Obj.SegmentHandle, Obj.SearchSegments, true, true);
                }
            }
        }

        private void ShowObject(string DwgName, string ObjHandle, List<CabelLine> Segments, bool IsZoom, bool IsHighlight)
        {
            // Makes the drawing active, opening it and linking its events if needed, then clears
            // highlighting on every entity in its model space. It highlights or un-highlights the
            // object with ObjHandle and the segments of Segments in this drawing, and optionally
            // zooms to them all. Nothing happens if the file does not exist or the handle is not
            // found.
            Document doc;
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (File.Exists(DwgName))
            {
                doc = BaseUtils.FindAcadDocByName(DwgName);
                if (doc == null)
                {
                    //открываем документ
                    doc = dm.Open(DwgName, false);
                    // A drawing opened here gets the add-in's document events linked, as other
                    // drawings do.
                    Globals.LinkEventsToDocument(doc, true);
                }
                else
                {
                    if (dm.MdiActiveDocument.Name != DwgName)
                    {
                        dm.MdiActiveDocument = doc;
                    }
                }

                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.TransactionManager;
                using (doc.LockDocument())
                {
                    ObjectId IDobj = BaseUtils.GetObjectIDByHandle(doc.Database, ObjHandle);
                    if (IDobj != ObjectId.Null && IDobj.IsErased == false)
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = tm.StartTransaction())
                        {
                            try
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                                if (bt == null && bt.IsErased == true)
                                {
                                    return;
                                }
                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                                // Снимаем подсветку со всех объектов
                                foreach (ObjectId id in btr)
                                {
                                    DBObject dbObj = tr.GetObject(id, OpenMode.ForRead);
                                    if (dbObj == null || dbObj.IsErased)
                                    {
                                        continue;
                                    }
                                    Entity ent = dbObj as Entity;
                                    if (ent != null)
                                    {
                                        ent.Unhighlight();
                                    }
                                }
                                Autodesk.AutoCAD.DatabaseServices.Entity entSearch = tr.GetObject(IDobj, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                // Подсвечиваем найденный объект
                                if (IsHighlight == true)
                                {
                                    entSearch.Highlight();
                                }
                                else
                                {
                                    entSearch.Unhighlight();
                                }
                                if (Segments != null)
                                {
                                    foreach (CabelLine cl in Segments)
                                    {
                                        // Only segments recorded for this drawing are highlighted.
                                        if (cl.DwgID == DwgName)
                                        {
                                            ObjectId IDobjSearch = BaseUtils.GetObjectIDByHandle(doc.Database, cl.SegmentHandle);
                                            if (IDobjSearch != ObjectId.Null)
                                            {
                                                DBObject dbObjSearch = tr.GetObject(IDobjSearch, OpenMode.ForRead);
                                                if (dbObjSearch != null && dbObjSearch.IsErased == false)
                                                {
                                                    Entity entSearchSegments = dbObjSearch as Entity;
                                                    if (entSearchSegments != null)
                                                    {
                                                        if (IsHighlight == true)
                                                        {
                                                            entSearchSegments.Highlight();
                                                        }
                                                        else
                                                        {
                                                            entSearchSegments.Unhighlight();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                using (ObjectIdCollection ids = new ObjectIdCollection())
                                {
                                    ids.Add(IDobj);
                                    if (Segments != null)
                                    {
                                        foreach (CabelLine cl in Segments)
                                        {
                                            ObjectId IDobjSearch = BaseUtils.GetObjectIDByHandle(doc.Database, cl.SegmentHandle);
                                            if ((IDobjSearch != ObjectId.Null && (IDobj != IDobjSearch)))
                                            {
                                                ids.Add(IDobjSearch);
                                            }
                                        }
                                    }
                                    if (IsZoom == true)
                                    {
                                        if (IDobj != ObjectId.Null)
                                        {
                                            BaseUtils.ZoomObjects(doc, tr, ids, 5);

                                        }
                                    }
                                }
                                tr.Commit();
                            }
                            catch
                            {
                                // Any error aborts the transaction and is not reported.
                                tr.Abort();
                            }

                        }

                    }
                }
            }
        }
        private void FrmReportLines_FormClosed(object sender, FormClosedEventArgs e)
        {
            // On closing, the selected row's objects are un-highlighted without zooming. Errors
            // are ignored, so closing always succeeds.
            CabelLine Obj = treeListView1.SelectedObject as CabelLine;
            if (Obj != null)
            {
                if (Obj.DwgID != "" && Obj.SegmentHandle != "")
                {
                    try
                    {
                        ShowObject(Obj.DwgID, Obj.SegmentHandle, Obj.SearchSegments, false, false);
                    }
                    catch { }
                }
            }
        }

        private static List<ObjectId> DrawReportCabels(BlockTableRecord ms, Point3d InsertPoint, Autodesk.AutoCAD.DatabaseServices.Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, List<CabelLine> Cabels)
        {
            // Draws the journal starting at InsertPoint: a header table, then one row per cable.
            // After each row DrawCabLines checks the sheet height. On overflow it hands back the
            // full table, which is inserted at the current sheet offset before PageNumber is
            // increased. The last, partly filled table is inserted after the loop. Returns the ids
            // of the extra sheet frames.
            ReportTableState a = default(ReportTableState);
            a.MaxY = MaxY;
            a.MaxX = MaxX;
            a.InsertPoint = InsertPoint;
            a.tr = tr;
            a.TextStyleID = TextStyleID;
            a.ValueList = ValueList;
            List<ObjectId> newbr = new List<ObjectId>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            a.db = db;
            Editor ed = doc.Editor;
            // Row height 8 and column width 10 are the starting sizes of every table, including
            // all header rows except the 16-unit title row.
            a.rowHeight = 8;
            a.colWidth = 10;
            a.MaxHeight = a.MaxY;
            a.PageNumber = 1;
            // Height left for rows on the first sheet. Example: MaxY 297 gives 232 with FrmFrame3
            // and 247 with FrmFrame5.
            if (IsForm5 == false)
            {
                a.MaxHeight = a.MaxHeight - 65;
            }
            else
            {
                a.MaxHeight = a.MaxHeight - 50;
            }
            a.Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            a.TextSettings = XmlUtils.GetTextSettings();
            double TextHeight = a.TextSettings.TableTextHeight;
            using (doc.LockDocument())
            {
                BlockTable bt = (BlockTable)a.tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (bt == null && bt.IsErased == true)
                {
                    return null;
                }
                // DrawCabLines replaces tb at each page break, so after the loop tb refers to the
                // last sheet's table.
                Autodesk.AutoCAD.DatabaseServices.Table tb = new Autodesk.AutoCAD.DatabaseServices.Table();
                try
                {
                    // задаём стиль таблицы и текст в ней
                    tb.TableStyle = db.Tablestyle;
                    tb.SetRowHeight(a.rowHeight);
                    tb.SetColumnWidth(a.colWidth);
                    tb.VerticalCellMargin = 0.5;
                    tb.HorizontalCellMargin = 0.5;

                    // задаём координаты расположения таблицы
                    tb.Position = new Point3d(a.InsertPoint.X + Globals.LeftMargin * a.Params.Scale, a.InsertPoint.Y + ((a.MaxY - 5) * a.Params.Scale), a.InsertPoint.Z);

                    //вызываем процедуру заполнения заголовка таблицы
                    DrawCabLinesHeader(ref tb, ref a);
                    int cab_count = 0;
                    foreach (CabelLine cbl in Cabels)
                    {
                        cab_count++;
                        tb.InsertRows(tb.Rows.Count, a.rowHeight, 1);
                        // Any error while filling a row is swallowed, and the row keeps whatever
                        // cells were already written. A row added with BtnAdd has null ends, so
                        // reading UGO_1.Name throws and only its line-name cell is set.
                        try
                        {
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, cbl.LineName, CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, cbl.UGO_1.Name, CellAlignment.MiddleLeft);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, cbl.UGO_2.Name, CellAlignment.MiddleLeft);
                            // Column 5 receives the design length as formatted by
                            // CabelLine.CabelLength. Columns 3, 6 and 7 (laying method and the
                            // laid mark and length) are left blank.
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "", CellAlignment.MiddleLeft);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, cbl.CabelFullName, CellAlignment.MiddleLeft);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, cbl.CabelLength, CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, "", CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 7, "", CellAlignment.MiddleCenter);

                        }
                        catch
                        {
                        }
                        // Пересчитываем высоту таблицы; при выходе за границы листа переносим строки на новый лист
                        Autodesk.AutoCAD.DatabaseServices.Table newTable = DrawCabLines(ref tb, cab_count, Cabels.Count, 0, ref newbr, ref a);
                        // A finished sheet table is placed PageNumber - 1 sheets plus gaps from
                        // the insert point. Example: at the first overflow PageNumber is 1, so
                        // DeltaX is 0 and the full table stays on sheet 1. PageNumber then becomes
                        // 2, and the next overflow places its table at 440 with MaxX 420 and
                        // PageOffset 20.
                        if (newTable != null)
                        {
                            if (Globals.ReportDirectionRight)
                            {
                                a.DeltaX = (a.PageNumber - 1) * (a.MaxX + Globals.PageOffset);
                                a.DeltaY = 0;
                            }
                            else
                            {
                                a.DeltaX = 0;
                                a.DeltaY = (a.PageNumber - 1) * (a.MaxY + Globals.PageOffset);
                            }
                            Rep_Select.InsertAndFormatTable(doc, a.db, a.tr, newTable, a.InsertPoint, new Point3d(a.InsertPoint.X + Globals.LeftMargin * a.Params.Scale + a.DeltaX * a.Params.Scale, a.InsertPoint.Y + ((a.MaxY - 5) * a.Params.Scale) - (a.DeltaY * a.Params.Scale), a.InsertPoint.Z), a.Params.Scale, TextStyleID, TextHeight);
                            a.PageNumber = a.PageNumber + 1;
                        }
                    }
                    // The remaining table goes on the sheet given by the current PageNumber.
                    if (Globals.ReportDirectionRight)
                    {
                        a.DeltaX = (a.PageNumber - 1) * (a.MaxX + Globals.PageOffset);
                        a.DeltaY = 0;
                    }
                    else
                    {
                        a.DeltaX = 0;
                        a.DeltaY = (a.PageNumber - 1) * (a.MaxY + Globals.PageOffset);
                    }
                    Rep_Select.InsertAndFormatTable(doc, a.db, a.tr, tb, a.InsertPoint, new Point3d(a.InsertPoint.X + Globals.LeftMargin * a.Params.Scale + a.DeltaX * a.Params.Scale, a.InsertPoint.Y + ((a.MaxY - 5) * a.Params.Scale) - (a.DeltaY * a.Params.Scale), a.InsertPoint.Z), a.Params.Scale, TextStyleID, TextHeight);
                }
                finally
                {
                    // Пересчитываем ширину столбцов
                    double ColW_0 = tb.ColumnWidth(0);
                    // Columns 3, 4 and 6 are resized as in DrawCabLines, but in scaled units: the
                    // sheet width and the 25 margin are multiplied by the scale. This only touches
                    // the last table.
                    double ColW_1 = tb.ColumnWidth(1);
                    double ColW_2 = tb.ColumnWidth(2);
                    double ColW_5 = tb.ColumnWidth(5);
                    double ColW_7 = tb.ColumnWidth(7);
                    double newWidth = ((a.MaxX * a.Params.Scale) - ColW_0 - ColW_1 - ColW_2 - ColW_5 - ColW_7 - 25 * a.Params.Scale) / 12.0;
                    tb.Columns[3].Width = newWidth * 2;
                    tb.Columns[4].Width = newWidth * 5.25;
                    tb.Columns[6].Width = newWidth * 4.75;
                }
            }
            return newbr;
        }
        #endregion
        private void RoundBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Count_Round receives the text of the chosen item, for example "0.1", on every row
            // currently in the list.
            foreach (CabelLine Cabel in treeListView1.Objects)
            {
                Cabel.Count_Round = RoundBox.Text;
            }
        }
        private void RoundBox_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Параметры вывода таблицы кабельного журнала на листы
        /// </summary>
        private struct ReportTableState
        {
            /// <summary>
            /// ReportTableState is a struct, so DrawCabLines and DrawCabLinesHeader take it by ref;
            /// a copy would lose updates to PageNumber, DeltaX, DeltaY and MaxHeight. PageNumber
            /// starts at 1 and names the sheet being filled.
            /// </summary>
            public int PageNumber;
            /// <summary>
            /// Usable height for rows on the current sheet: MaxY minus the frame reserve on sheet
            /// 1, and MaxY minus Globals.SpaceY afterwards.
            /// </summary>
            public double MaxHeight;
            public double MaxY;
            public StructTextSettings TextSettings;
            /// <summary>
            /// Sheet offsets in unscaled units, multiplied by Params.Scale whenever positions are
            /// computed.
            /// </summary>
            public double DeltaX;
            public double MaxX;
            public double DeltaY;
            public Point3d InsertPoint;
            /// <summary>
            /// Transaction and database that all tables and frames are written with, set once in
            /// DrawReportCabels.
            /// </summary>
            public Autodesk.AutoCAD.DatabaseServices.Transaction tr;
            public Database db;
            public StructDwgParam Params;
            public ObjectId TextStyleID;
            public List<ClassValueList> ValueList;
            /// <summary>
            /// Initial row height and column width, set to 8 and 10 in DrawReportCabels and reused
            /// for each new sheet table.
            /// </summary>
            public int rowHeight;
            public int colWidth;
        }
    }
}
