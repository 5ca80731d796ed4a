/*
 * Shows a dialog that lists the cable lines picked in the drawing (or every known line), lets the
 * user tick lines and choose a renumbering mode for each, and hands the choice back to the caller.
 * The caller fills LineHandles before the form is shown; on Shown the form deduplicates and sorts
 * the lines, reads each line's fixed position numbers from the drawing, and fills one grid row per
 * line. The grid's check and mode edits drive which of the three action buttons are enabled. Each
 * action button records ActionNumber and collects the ticked rows into OutLines before closing, so
 * the caller reads both after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Form = System.Windows.Forms.Form;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;
using DataGridViewCellPaintingEventArgs = System.Windows.Forms.DataGridViewCellPaintingEventArgs;
using DataGridViewCellPaintingEventHandler = System.Windows.Forms.DataGridViewCellPaintingEventHandler;

namespace TelroVex
{
    public partial class FrmRenumber : Form
    {
        /// <summary>
        /// Set to 1, 2 or 3 by the automatic, manual and table buttons; closing through Cancel or
        /// Escape leaves it at its default of 0.
        /// </summary>
        public int ActionNumber;

        /// <summary>
        /// Handles of the selected lines, filled by the caller before showing; when empty, the form
        /// falls back to every record in Globals.LineList.
        /// </summary>
        public List<string> LineHandles = new List<string>();
        /// <summary>
        /// One record per distinct lsName, built and sorted in FrmRenumber_Shown; its order is the
        /// row order of the grid.
        /// </summary>
        public List<CabelRecord> Lines = new List<CabelRecord>();
        /// <summary>
        /// Output list of ticked lines with their chosen mode; GetOutLines appends to it and does
        /// not clear it.
        /// </summary>
        public List<OutLine> OutLines = new List<OutLine>();

        public FrmRenumber()
        {
            InitializeComponent();

            // These three grid handlers are attached here rather than in the designer file;
            // painting draws the line sample, content clicks refresh the buttons, and
            // editing-control showing fixes the mode list's selection.
            dgvCabList.CellPainting += new DataGridViewCellPaintingEventHandler(DgvCabList_CellPainting);
            dgvCabList.CellContentClick += new DataGridViewCellEventHandler(DgvCabList_CellContentClick);
            dgvCabList.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(DgvCabList_EditingControlShowing);
        }

        private void FrmRenumber_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            // Processes pending window messages, so the form is drawn before the slower loading
            // that follows.
            System.Windows.Forms.Application.DoEvents();
            dgvCabList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvCabList.Columns[0].Width = 50;   // Флажок
            dgvCabList.Columns[1].Width = 100;  // Маркировка
            dgvCabList.Columns[2].Width = 230;  // Режим перенумерации
            dgvCabList.Columns[3].Width = 200;  // Фиксированные номера
            dgvCabList.Columns[4].Width = 120;  // Тип линии, цвет

            Autodesk.AutoCAD.ApplicationServices.Document doc = Core.Application.DocumentManager.MdiActiveDocument;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Получение списка выделенных линий == Lines
                List<CabelRecord> FullLines = new List<CabelRecord>();
                // For each handle, only the first record in Globals.LineList with that handle is
                // taken; handles with no match add nothing.
                if (LineHandles.Count > 0)
                {
                    foreach (string Cab_Handle in LineHandles)
                    {
                        foreach (CabelRecord Seg in Globals.LineList)
                        {
                            if (Seg.Handle == Cab_Handle)
                            {
                                FullLines.Add(Seg);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Assigns the global list itself, not a copy; it is only read below.
                    FullLines = Globals.LineList;
                }

                // Keeps the first record for each lsName, so several segments of one line give a
                // single row.
                foreach (CabelRecord Seg in FullLines)
                {
                    CabelRecord FoundRec = Lines.Find(delegate (CabelRecord Item) { return (Item.lsName == Seg.lsName); });
                    if (FoundRec == null)
                    {
                        Lines.Add(Seg);
                    }
                }

                // Сортировка списка Лиинй --------------------------------------------------------------
                Lines.Sort(
                    delegate (CabelRecord Line1, CabelRecord Line2)
                    {
                        int iCompareResult = 0;
                        // Ordering: lines with a non-empty UGO_number come first, then by type,
                        // then numerically by UGO_number, then numerically by Line_number. The
                        // numeric compare puts a Line_number of "2" before "10", which a string
                        // compare would not.
                        StructLineName Name1 = LineUtils.DecodeLineName(Line1.lsName);
                        StructLineName Name2 = LineUtils.DecodeLineName(Line2.lsName);

                        // Межгенераторные вперёд
                        if (Name1.UGO_number != "" && Name2.UGO_number == "")
                        {
                            // When this mixed case decides the order, the type and number
                            // comparisons below are skipped.
                            iCompareResult = -1;
                        }
                        else if (Name1.UGO_number == "" && Name2.UGO_number != "")
                        {
                            iCompareResult = 1;
                        }

                        // Сравнение по типу линии
                        if (iCompareResult == 0) iCompareResult = Line1.type.CompareTo(Line2.type);
                        if (iCompareResult == 0)
                        {
                            // Сравнение по первому номеру
                            int LineNumber1 = 0;
                            // An empty number counts as 0; this only matters when both names lack
                            // it, since the mixed case was settled above. int.Parse throws on a
                            // non-numeric part.
                            if (Name1.UGO_number != "") LineNumber1 = int.Parse(Name1.UGO_number);
                            int LineNumber2 = 0;
                            if (Name2.UGO_number != "") LineNumber2 = int.Parse(Name2.UGO_number);
                            if (LineNumber1 > LineNumber2)
                            {
                                iCompareResult = 1;
                            }
                            else if (LineNumber1 < LineNumber2)
                            {
                                iCompareResult = -1;
                            }

                            if (iCompareResult == 0)
                            {
                                // Сравнение по второму номеру
                                LineNumber1 = 0;
                                if (Name1.Line_number != "") LineNumber1 = int.Parse(Name1.Line_number);
                                LineNumber2 = 0;
                                if (Name2.Line_number != "") LineNumber2 = int.Parse(Name2.Line_number);
                                if (LineNumber1 > LineNumber2)
                                {
                                    iCompareResult = 1;
                                }
                                else if (LineNumber1 < LineNumber2)
                                {
                                    iCompareResult = -1;
                                }
                            }
                        }
                        return iCompareResult;
                    }
                );

                // Масштаб
                StructDwgParam Params = XmlUtils.GetDwgParams(System.IO.Path.GetFileName(doc.Name));
                double Scale = Params.Scale;

                // The document is locked and a transaction opened around the per-line drawing
                // queries; the transaction is committed once after all rows are added.
                using (DocumentLock acLckDoc = doc.LockDocument())
                {
                    using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                    {
                        foreach (CabelRecord Seg in Lines)
                        {
                            // Cabel and SL give the layer's color and line type that fill the
                            // LineColor and LineStyle cells used by the painting handler.
                            StructCabel Cabel = XmlUtils.GetDefaultDataCabel(Seg.Cabel_ID, Seg.type);
                            StructLayer SL = XmlUtils.GetLayerFromXML(Cabel.Layer);

                            // Получение списка сегментов
                            List<CabelRecord> RawLineList = BaseUtils.GetListOfSegments(doc.Name,
                                                                                        Globals.SEARCH_ALL,
                                                                                        Seg.StartPoint,
                                                                                        Seg.StartPoint,
                                                                                        Seg.type, "");
                            // Получение списка точек слоёв
                            List<StructPoints>LayerPoints = BaseUtils.GetPointsOfLines(RawLineList);

                            // Получение списка генераторов и заполнение их точек
                            List<UgoRecord> UgoList = BaseUtils.GetListUgo(LayerPoints, 0, null);
                            
                            // Collects every position number held by a fixed generator. A record
                            // with PositNumber "5" and address_count "3" adds 5, 6 and 7. An empty
                            // PositNumber counts as 0 and an empty address_count as 1. Numbers
                            // already in the list are not added twice.
                            List<int> PositNumbers = new List<int>();
                            foreach (UgoRecord rec in UgoList)
                            {
                                if (rec.IsFixed == "1")
                                {
                                    
                                    int PosNumber = 0;
                                    if (rec.PositNumber != "") PosNumber = int.Parse(rec.PositNumber);
                                    int Addr_count = 1;
                                    if (rec.address_count != "") Addr_count = int.Parse(rec.address_count);
                                    for (int i = PosNumber; i < PosNumber + Addr_count; i++)
                                    {
                                        if (PositNumbers.IndexOf(i) < 0)
                                        {
                                            PositNumbers.Add(i);
                                        }
                                    }
                                }
                            }
                            var FixedNumbers = "";
                            // The sorted numbers are joined with commas, for example 5,6,7,12;
                            // with no fixed generators the cell stays empty.
                            if (PositNumbers.Count > 0)
                            {
                                PositNumbers.Sort();
                                foreach (int i in PositNumbers)
                                {
                                    if (FixedNumbers == "")
                                    {
                                        FixedNumbers = i.ToString();
                                    }
                                    else
                                    {
                                        FixedNumbers = FixedNumbers + "," + i.ToString();
                                    }
                                }
                            }

                            // The value order must match the column order set in the designer:
                            // Flag, NameLC, RenumberMode, FixNumbers, LineColor, Layer, LineStyle,
                            // SecondNumber, ID, DwgID, StrHandle.
                            int r = dgvCabList.Rows.Add(new object[] {
                                      false, //Flag
                                      Seg.lsName,//Marking
                                      "", //RenumberMode
                                      FixedNumbers,//Fixed numbers
                                      SL.Color.ToString(),//Color
                                      SL.LayerName, //Layer
                                      SL.LineType, //Linetype
                                      "",//SecondNumber
                                      Seg.SegID,//SegID
                                      Seg.DwgID,//DwgID
                                      Seg.Handle//Handle
                            });

                            // The mode list is set per cell. Its items show their Text and store
                            // their Value, and every row starts in mode "1".
                            DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)dgvCabList.Rows[r].Cells["RenumberMode"];
                            cb.AutoComplete = true;
                            cb.DisplayMember = "Text";
                            cb.ValueMember = "Value";
                            cb.Items.Add(new CItemWithValue("Назначить свободные номера", "1", "1"));
                            cb.Items.Add(new CItemWithValue("Упорядочить имеющиеся номера", "2", "2"));
                            dgvCabList.Rows[r].Cells["RenumberMode"].Value = "1"; ;
                            enableCell(dgvCabList.Rows[r].Cells["RenumberMode"], true);
                        }

                        trans.Commit();
                    }
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                // Mono's grid puts the first new row's check cell in edit mode unticked and writes
                // that edit back when the grid loses focus, over the tick below.
                dgvCabList.CancelEdit();
                // With exactly one line the row is ticked right away and the buttons are updated,
                // so the user can act without ticking it.
                if (dgvCabList.Rows.Count == 1)
                {
                    dgvCabList.Rows[0].Cells["Flag"].Value = true;
                    this.Refresh();
                    CheckButtonsEnabled();
                }
                panel1.Focus();
            }
        }

        /// <summary>
        /// Makes a cell editable with its column's default colors, or read-only and greyed out; the
        /// colors are set in the cell's own style, so other cells keep theirs.
        /// </summary>
        private void enableCell(DataGridViewCell dc, bool enabled)
        {
            dc.ReadOnly = !enabled;
            if (enabled)
            {
                dc.Style.BackColor = dc.OwningColumn.DefaultCellStyle.BackColor;
                dc.Style.ForeColor = dc.OwningColumn.DefaultCellStyle.ForeColor;
            }
            else
            {
                dc.Style.BackColor = Color.LightGray;
                dc.Style.ForeColor = Color.DimGray;
            }
        }

        private void FrmRenumber_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape reaches the form even while a grid cell has focus, because KeyPreview is on
            // in the designer; closing this way leaves ActionNumber at 0 and OutLines empty.
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnCheckAll_Click(object sender, EventArgs e)
        {
            // Writes the flag straight into every row's cell, then recomputes which buttons are
            // enabled from the new values.
            for (int r = 0; r <= dgvCabList.Rows.Count - 1; r++)
            {
                dgvCabList.Rows[r].Cells["Flag"].Value = true;
            }
            CheckButtonsEnabled();
            // Mono's grid has no editor to refresh for a check cell (RefreshEdit throws) and would
            // commit its edit's old state over the current row: the edit is cancelled.
            dgvCabList.CancelEdit();
            dgvCabList.RefreshEdit();
        }

        private void BtnUnCheckAll_Click(object sender, EventArgs e)
        {
            // Mirror of BtnCheckAll_Click: clears every flag, which disables all three action
            // buttons.
            for (int r = 0; r <= dgvCabList.Rows.Count - 1; r++)
            {
                dgvCabList.Rows[r].Cells["Flag"].Value = false;
            }
            CheckButtonsEnabled();
            dgvCabList.CancelEdit();
            dgvCabList.RefreshEdit();
        }

        /// <summary>
        /// Replaces the LineColor column's text with a drawn sample of the line in its color and
        /// dash style; header cells and other columns paint normally.
        /// </summary>
        private void DgvCabList_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                e.Handled = false;
                return;
            }
            if (e.ColumnIndex == 4) 
            {
                string Line_Color = dgvCabList.Rows[e.RowIndex].Cells["LineColor"].Value.ToString();
                string Line_style = dgvCabList.Rows[e.RowIndex].Cells["LineStyle"].Value.ToString();
                // The color cell must hold a whole number from 0 to 255, or byte.Parse throws
                // while painting; UtilsGraphic turns that index into RGB.
                byte byte_color = byte.Parse(Line_Color);
                StructRGB RGB_Color = UtilsGraphic.ColorByte_To_RGB(byte_color);
                System.Drawing.Color clr = System.Drawing.Color.FromArgb(RGB_Color.Red, RGB_Color.Green, RGB_Color.Blue);

                // The sample bitmap is 16 pixels high and 20 pixels narrower than the column.
                int wImage = dgvCabList.Columns[e.ColumnIndex].Width - 20;

                Rectangle rec = new Rectangle(e.CellBounds.Left - 1, e.CellBounds.Top - 1, e.CellBounds.Width - 2, e.CellBounds.Height - 2);
                var bmp = new Bitmap(wImage, 16);
                Graphics g = Graphics.FromImage(bmp);

                Pen pen = new Pen(clr, 2);

                if (Line_style == "continuous")
                {
                    // Не меняется
                }
                else if (Line_style == "axis")
                {
                    // Dash pattern entries are multiples of the pen width of 2, so this pattern
                    // draws a 10-pixel dash, a 2-pixel gap, a 2-pixel dot and a 2-pixel gap.
                    pen.DashPattern = new float[] { 5, 1, 1, 1 };
                }
                else if (Line_style == "axis5")
                {
                    pen.DashPattern = new float[] { 3, 0.5f, 0.5f, 0.5f };
                }
                else if (Line_style == "dash-dotted")
                {
                    pen.DashPattern = new float[] { 2, 1, 0.5f, 1 };
                }
                else if (Line_style == "dash-dotted5")
                {
                    pen.DashPattern = new float[] { 1f, 0.5f, 0.5f, 0.5f };
                }
                else if (Line_style == "dash")
                {
                    pen.DashPattern = new float[] { 2, 1 };
                }
                else if (Line_style == "dash2")
                {
                    pen.DashPattern = new float[] { 4, 2 };
                }
                else if (Line_style == "dash5")
                {
                    pen.DashPattern = new float[] { 1f, 0.5f };
                }
                else if (Line_style == "dotted")
                {
                    pen.DashPattern = new float[] { 0.5f, 1 };
                }
                else if (Line_style == "dotted5")
                {
                    pen.DashPattern = new float[] { 0.5f, 0.5f };
                }
                // A style name not listed above keeps the solid pen. The line runs at y=12 from
                // x=10 to the bitmap's right edge.
                g.DrawLine(pen, new Point(10, 12), new Point(wImage, 12));
                // The cell background is painted first, then the bitmap is drawn at the cell's
                // top-left corner shifted by one pixel.
                e.PaintBackground(e.ClipBounds, false);
                e.Graphics.DrawImage(bmp, rec.Left, rec.Top, wImage, 16);
                pen.Dispose();
                g.Dispose();
                bmp.Dispose();
                // Marking the event handled stops the grid from also drawing the color number as
                // text.
                e.Handled = true;
            }
        }

        private void DgvCabList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // После любого редактирования - обработка
            dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // The edit is committed before counting, so a checkbox click is already reflected in
            // the Flag value that GetCheckedCount reads.
            CheckButtonsEnabled();
        }

        private void DgvCabList_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono's list editor opens with no item chosen (it looks for the cell's text among the
            // items) and stores "" when left without a pick: the cell's mode is chosen in it.
            ComboBox list = e.Control as ComboBox;
            // Selects the item whose Value or Text equals the cell's current value, so a cell
            // holding "1" or the text of the first item opens with that item chosen.
            if (list != null && list.SelectedIndex < 0)
                foreach (CItemWithValue item in list.Items) if (item.Value == Convert.ToString(dgvCabList.CurrentCell.Value) || item.Text == Convert.ToString(dgvCabList.CurrentCell.Value)) list.SelectedItem = item;
        }

        private void CheckButtonsEnabled()
        {
            // Automatic renumbering needs at least one ticked row. Manual and table renumbering
            // need exactly one ticked row whose name LineUtils.IsLineFromMain accepts. For
            // example, three ticked rows with one such line enable all three buttons, and two such
            // lines leave only automatic renumbering.
            int Addr_Count = 0;
            int ChechedCount = GetCheckedCount(ref Addr_Count);
            btnRenumber.Enabled = (ChechedCount > 0);
            btnHandNumbering.Enabled = (Addr_Count == 1);
            btnTableNumbering.Enabled = (Addr_Count == 1);
        }

        /// <summary>
        /// Returns the number of ticked rows and adds the count of ticked main lines to Addr_Count,
        /// which the caller must start at 0.
        /// </summary>
        private int GetCheckedCount(ref int Addr_Count)
        {
            int Result = 0;
            for (int line_Index = 0; line_Index < dgvCabList.RowCount; ++line_Index)
            {
                if (GetBool(dgvCabList[0, line_Index].Value))
                {
                    Result++;
                    // The name is read from column 1, the marking column filled with lsName.
                    if (LineUtils.IsLineFromMain(dgvCabList[1, line_Index].Value.ToString()))
                    {
                        Addr_Count = Addr_Count + 1;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Accepts a bool, or a string that is true only when it is "1"; null and any other type
        /// count as unticked.
        /// </summary>
        private bool GetBool(object Value)
        {
            bool Result = false;
            if (Value is System.Boolean)
            {
                Result = (bool)Value;
            }
            else if (Value is System.String)
            {
                Result = ((string)Value == "1");
            }
            return Result;
        }

        private void GetOutLines()
        {
            for (int line_Index = 0; line_Index < dgvCabList.Rows.Count; ++line_Index)
            {
                // A ticked cell holds a bool, whose ToString gives "True"; any other value is
                // treated as unticked here.
                string Checked = dgvCabList.Rows[line_Index].Cells["Flag"].Value.ToString();
                if (Checked == "True")
                {
                    // The hidden handle column links a row back to its record in Globals.LineList;
                    // a row whose handle is no longer found there is skipped.
                    string SegHandle = dgvCabList.Rows[line_Index].Cells["StrHandle"].Value.ToString();
                    CabelRecord Seg = Globals.LineList.Find(delegate (CabelRecord Item) { return (Item.Handle == SegHandle); });
                    if (Seg != null)
                    {
                        OutLine ol = new OutLine();
                        ol.Seg = Seg;
                        ol.RenumberMode = dgvCabList.Rows[line_Index].Cells["RenumberMode"].Value.ToString();
                        // Mono's list cell holds the picked item's text, not its value.
                        foreach (CItemWithValue item in ((DataGridViewComboBoxCell)dgvCabList.Rows[line_Index].Cells["RenumberMode"]).Items) if (item.Text == ol.RenumberMode) ol.RenumberMode = item.Value;
                        OutLines.Add(ol);
                    }
                }
            }
        }

        /// <summary>
        /// Each action button sets its number, gathers the ticked rows and closes; its
        /// DialogResult, set to OK in the designer, is what the caller sees.
        /// </summary>
        private void BtnRenumber_Click(object sender, EventArgs e)
        {
            ActionNumber = 1;
            GetOutLines();
            Close();
        }

        /// <summary>
        /// Only enabled when exactly one ticked row is a main line, as decided in
        /// CheckButtonsEnabled.
        /// </summary>
        private void BtnHandNumbering_Click(object sender, EventArgs e)
        {
            ActionNumber = 2;
            GetOutLines();
            Close();
        }

        /// <summary>
        /// Same condition as manual renumbering; only ActionNumber differs.
        /// </summary>
        private void BtnTableNumbering_Click(object sender, EventArgs e)
        {
            ActionNumber = 3;
            GetOutLines();
            Close();
        }
    }
}
