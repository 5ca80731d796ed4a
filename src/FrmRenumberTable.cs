/*
 * Shows a dialog in AutoCAD that lists the devices found along one line and lets the user enter
 * new numbers and toggle a fixed flag for each device. When the form is shown it resolves the main
 * device and the line by handle from the shared Globals lists. It then collects the line's
 * segments and their points from the drawing, and fills two grids with devices sorted by number,
 * leaving out the main device. Both grids share one set of handlers, which switch to the
 * "2"-suffixed column names when the sender is the second grid. Every edit or fixed toggle reruns
 * duplicate detection on both grids, marks clashing rows in a hidden column, outlines them in red
 * and enables the renumber button only when no clash remains. Confirming copies the changed rows
 * into RenumberList and sets IsOK, and the caller reads both after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace TelroVex
{
    /// <summary>
    /// The caller sets MainUgo_Handle and Line_Handle before the form is shown, and reads IsOK and
    /// RenumberList after it closes.
    /// </summary>
    public class FrmRenumberTable : Form
    {
        /// <summary>
        /// Only BtnRenumber_Click sets this to true, so closing with Escape or the cancel button
        /// leaves it false.
        /// </summary>
        public bool IsOK = false;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// If this is empty, the Shown handler returns at once and both grids stay empty. The
        /// matching device is also left out of both grids.
        /// </summary>
        public string MainUgo_Handle = "";
        public string Line_Handle = "";
        /// <summary>
        /// Cleared and rebuilt on each renumber click, so it holds only the rows from the last
        /// confirmation.
        /// </summary>
        public List<RenumberRecord> RenumberList = new List<RenumberRecord>();
        /// <summary>
        /// Compared with DataGridView.Name to pick the column-name suffix, so it must match the
        /// Name given to the second grid in InitializeComponent.
        /// </summary>
        private string GridSelfNumbers = "dgvSelfNumbers";
        public FrmRenumberTable()
        {
            InitializeComponent();
            dgvNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvNumbers.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            dgvSelfNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvSelfNumbers.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            // The same handlers serve both grids, and each handler works out which column names to
            // use from the sender's Name.
            dgvNumbers.CellClick += DgvNumbers_CellClick;
            dgvNumbers.CellValueChanged += DgvNumbers_CellValueChanged;
            dgvNumbers.CellPainting += DgvNumbers_CellPainting;
            dgvNumbers.CellValidating += DgvNumbers_CellValidating;
            dgvNumbers.CurrentCellDirtyStateChanged += DgvNumbers_CurrentCellDirtyStateChanged;
            dgvSelfNumbers.CellClick += DgvNumbers_CellClick;
            dgvSelfNumbers.CellValueChanged += DgvNumbers_CellValueChanged;
            dgvSelfNumbers.CellPainting += DgvNumbers_CellPainting;
            dgvSelfNumbers.CellValidating += DgvNumbers_CellValidating;
            dgvSelfNumbers.CurrentCellDirtyStateChanged += DgvNumbers_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// DoEvents lets the form paint before the drawing is queried. The method returns without
        /// adding rows when the main device, the line or the drawing document cannot be found.
        /// </summary>
        private void FrmRenumberTable_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            System.Windows.Forms.Application.DoEvents();
            if (MainUgo_Handle == "") return;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var mainUgo = Globals.UgoList.Find((Item) => { return Item.Handle == MainUgo_Handle; });
                if (mainUgo == null) return;
                var l = Globals.LineList.Find((Item) => { return Item.Handle == Line_Handle; });
                if (l == null) return;
                StructLineName lineName = LineUtils.DecodeLineName(l.lsName);
                Document doc = BaseUtils.FindAcadDocByName(mainUgo.DwgID);
                if (doc != null)
                {
                    // Segments are then filtered by lsName, so only segments that carry the chosen
                    // line's name add points to pts.
                    List<CabelRecord> lines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, l.StartPoint, l.StartPoint, l.type, "");
                    List<CabelRecord> Lines2 = new List<CabelRecord>();
                    foreach (CabelRecord Item in lines)
                    {
                        if (Item.lsName == l.lsName)
                        {
                            Lines2.Add(Item);
                        }
                    }
                    List<StructPoints> pts = BaseUtils.GetPointsOfLines(Lines2);
                    // The same points are queried twice, with a different second argument and
                    // attribute list for each grid.
                    List<UgoRecord> list1 = BaseUtils.GetListUgo(pts, -1, new string[] { "address", "incr" });
                    if (list1.Count > 0)
                    {
                        list1 = UgoListSort(list1);
                        foreach (var Item in list1)
                        {
                            Bitmap img;
                            if (Item.IsFixed == "1")
                            {
                                img = Properties.Resources.freeze3;
                            }
                            else
                            {
                                img = Properties.Resources.unfreeze3;
                            }

                            // The main device is skipped, so it cannot be renumbered from this
                            // table.
                            if (Item.Handle != mainUgo.Handle)
                            {
                                // Values follow the designer's column order: name, fixed icon, old
                                // number, empty new number, fixed flag, handle, drawing id and
                                // IsDouble "0". The painting handler calls ToString on IsDouble,
                                // so the "0" must be there.
                                dgvNumbers.Rows.Add(Item.PositName, img, Item.PositNumber, "", Item.IsFixed, Item.Handle, Item.DwgID, "0");
                            }
                        }

                    }

                    List<UgoRecord> listSelf = BaseUtils.GetListUgo(pts, 1, new string[] { "address", "incr", "addressv" });
                    if (listSelf.Count > 0)
                    {
                        listSelf = UgoListSort(listSelf);
                        foreach (var Item in listSelf)
                        {
                            Bitmap img2;
                            if (Item.IsFixed == "1")
                            {
                                img2 = Properties.Resources.freeze3;
                            }
                            else
                            {
                                img2 = Properties.Resources.unfreeze3;
                            }

                            if (Item.Handle != mainUgo.Handle)
                            {
                                dgvSelfNumbers.Rows.Add(Item.PositName, img2, Item.PositNumber, "", Item.IsFixed, Item.Handle, Item.DwgID, "0");
                            }
                        }

                    }
                }
            }
            finally
            {
                // Runs on the early returns inside the try as well, so the wait cursor never stays
                // on.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// KeyPreview is true, so Escape reaches the form even while a grid cell has focus. The
        /// dialog closes with IsOK still false.
        /// </summary>
        private void FrmRenumberTable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Sorts the list in place and returns the same instance. An empty number counts as 0, so
        /// "10", "" and "2" sort as "", "2", "10" by numeric and not text order. int.Parse throws
        /// on any non-numeric number, and List.Sort is unstable, so equal numbers may swap places.
        /// </summary>
        private List<UgoRecord> UgoListSort(List<UgoRecord> UgoList)
        {
            UgoList.Sort((UgoRecord Ugo1, UgoRecord Ugo2) =>
            {
                int ret = 0;
                int n1 = 0;
                int n2 = 0;
                if (Ugo1.PositNumber != "")
                {
                    n1 = int.Parse(Ugo1.PositNumber);
                }
                if (Ugo2.PositNumber != "")
                {
                    n2 = int.Parse(Ugo2.PositNumber);
                }
                if (n1 > n2)
                {
                    ret = 1;
                }
                else if (n1 < n2)
                {
                    ret = -1;
                }

                return ret;
            });
            return UgoList;
        }

        /// <summary>
        /// A main-grid row is recorded when it has a new number, or when its fixed flag now differs
        /// from the value in Globals.UgoList. A second-grid row is recorded only when it has a new
        /// number, so toggling its fixed flag alone is not returned.
        /// </summary>
        private void BtnRenumber_Click(object sender, EventArgs e)
        {
            RenumberList.Clear();
            for (int i = 0; i < dgvNumbers.Rows.Count; i++)
            {
                RenumberRecord Item = new RenumberRecord();
                Item.DwgID = dgvNumbers.Rows[i].Cells["DwgID"].Value.ToString();
                Item.UgoHandle = dgvNumbers.Rows[i].Cells["UgoHandle"].Value.ToString();
                Item.PositName = dgvNumbers.Rows[i].Cells["PositName"].Value.ToString();
                Item.IsFixed = dgvNumbers.Rows[i].Cells["IsFixed"].Value.ToString();
                Item.OldNumber = dgvNumbers.Rows[i].Cells["OldNumber"].Value.ToString();
                Item.NewNumber = "";
                if (dgvNumbers.Rows[i].Cells["NewNumber"].Value != null)
                {
                    Item.NewNumber = dgvNumbers.Rows[i].Cells["NewNumber"].Value.ToString();
                }
                UgoRecord ugoInfo = Globals.UgoList.Find((item) => { return item.Handle == Item.UgoHandle; });
                // Compares against the flag stored in the global list, not the value loaded into
                // the grid. A row toggled twice back to its start therefore counts as unchanged.
                var flag1 = ugoInfo.IsFixed == Item.IsFixed;
                if ((Item.NewNumber != "") || (!flag1))
                {
                    RenumberList.Add(Item);
                }
            }
            for (int i = 0; i < dgvSelfNumbers.Rows.Count; i++)
            {
                RenumberRecord Item = new RenumberRecord();
                Item.DwgID = dgvSelfNumbers.Rows[i].Cells["DwgID2"].Value.ToString();
                Item.UgoHandle = dgvSelfNumbers.Rows[i].Cells["UgoHandle2"].Value.ToString();
                Item.PositName = dgvSelfNumbers.Rows[i].Cells["PositName2"].Value.ToString();
                Item.IsFixed = dgvSelfNumbers.Rows[i].Cells["IsFixed2"].Value.ToString();
                Item.OldNumber = dgvSelfNumbers.Rows[i].Cells["OldNumber2"].Value.ToString();
                Item.NewNumber = "";
                if (dgvSelfNumbers.Rows[i].Cells["NewNumber2"].Value != null)
                {
                    Item.NewNumber = dgvSelfNumbers.Rows[i].Cells["NewNumber2"].Value.ToString();
                }
                if (Item.NewNumber != "")
                {
                    RenumberList.Add(Item);
                }
            }
            IsOK = true;
            Close();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clicking the icon column toggles the row's fixed flag. An unfixed row becomes fixed. A
        /// fixed row becomes unfixed only while it has no new number: a fixed row with new number 5
        /// stays fixed, because a typed number keeps its row fixed.
        /// </summary>
        private void DgvNumbers_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row, which has no cells to toggle.
            if (e.ColumnIndex == 1 && e.RowIndex > -1)  
            {
                string NewNumberCol = "NewNumber";
                string IsFixedCol = "IsFixed";
                string ImageCol = "Img";
                if ((sender as DataGridView).Name == GridSelfNumbers)
                {
                    IsFixedCol += "2";
                    NewNumberCol += "2";
                    ImageCol += "2";
                }
                string newNumber = "";
                if ((sender as DataGridView).CurrentRow.Cells[NewNumberCol].Value != null)
                {
                    newNumber = (sender as DataGridView).CurrentRow.Cells[NewNumberCol].Value.ToString();
                }
                (sender as DataGridView).CellValueChanged -= DgvNumbers_CellValueChanged;
                try
                {
                    if ((sender as DataGridView).CurrentRow.Cells[IsFixedCol].Value.ToString() == "1")
                    {
                        if (newNumber == "")
                        {
                            (sender as DataGridView).CurrentRow.Cells[IsFixedCol].Value = "0";
                            (sender as DataGridView).CurrentRow.Cells[ImageCol].Value = Properties.Resources.unfreeze3;
                        }
                    }
                    else
                    {
                        (sender as DataGridView).CurrentRow.Cells[IsFixedCol].Value = "1";
                        (sender as DataGridView).CurrentRow.Cells[ImageCol].Value = Properties.Resources.freeze3;
                    }
                    // Both grids are rechecked, and a clash in either one disables the button.
                    btnRenumber.Enabled = (!FindDoubleNumbers(dgvNumbers) && !FindDoubleNumbers(dgvSelfNumbers));
                }
                finally
                {
                    (sender as DataGridView).CellValueChanged += DgvNumbers_CellValueChanged;
                    (sender as DataGridView).Invalidate();
                }
            }
        }

        /// <summary>
        /// The cast fails for the image column, so icon changes made by CellClick are ignored here.
        /// Typing into the new-number column (index 3) forces the row fixed, which matches
        /// CellClick refusing to unfix a row that has a new number.
        /// </summary>
        private void DgvNumbers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var cl = (sender as DataGridView)[e.ColumnIndex, e.RowIndex] as DataGridViewTextBoxCell;
            if (cl == null) return;
            string IsFixedCol = "IsFixed";
            string ImageCol = "Img";
            if ((sender as DataGridView).Name == GridSelfNumbers)
            {
                IsFixedCol += "2";
                ImageCol += "2";
            }
            (sender as DataGridView).CellValueChanged -= DgvNumbers_CellValueChanged;
            try
            {
                // Index 3 is the new-number column in both grids, by the column order set in
                // InitializeComponent.
                if (e.ColumnIndex == 3) 
                {
                    (sender as DataGridView).CurrentRow.Cells[IsFixedCol].Value = "1";
                    (sender as DataGridView).CurrentRow.Cells[ImageCol].Value = Properties.Resources.freeze3;
                }
                // Runs for any text-cell change, so clearing a new number also re-enables the
                // button once the clash is gone.
                btnRenumber.Enabled = (!FindDoubleNumbers(dgvNumbers) && !FindDoubleNumbers(dgvSelfNumbers));
            }
            finally
            {
                (sender as DataGridView).CellValueChanged += DgvNumbers_CellValueChanged;
                (sender as DataGridView).Invalidate();
            }

        }

        /// <summary>
        /// Commits each keystroke in the new-number column, so CellValueChanged, and with it the
        /// duplicate check, runs while the user types and not only when the cell is left.
        /// </summary>
        private void DgvNumbers_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if ((sender as DataGridView).CurrentCell.ColumnIndex == 3)
            {
                (sender as DataGridView).CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Marks duplicate numbers within one grid and returns true if any pair clashes. IsDouble
        /// is cleared on every row first, so marks left from an earlier edit do not linger. A pair
        /// clashes when row i's new number equals row j's old number and j has no new number; for
        /// example, row A (old 3, new 5) and row B (old 5, new empty) are both marked. A pair also
        /// clashes when both rows are fixed, i has no new number, and j's new number takes i's old
        /// number; for example, A (old 3, fixed) and B (old 7, new 3, fixed) marks only B. Two
        /// rows given the same new number are both marked.
        /// </summary>
        private bool FindDoubleNumbers(DataGridView DGV)
        {
            bool ret = false;
            string HandleCol = "UgoHandle";
            string OldNumberCol = "OldNumber";
            string IsFixedCol = "IsFixed";
            string NewNumberCol = "NewNumber";
            string IsDoubleCol = "IsDouble";
            if (DGV.Name == GridSelfNumbers)
            {
                HandleCol += "2";
                OldNumberCol += "2";
                IsFixedCol += "2";
                NewNumberCol += "2";
                IsDoubleCol += "2";
            }
            for (int i = 0; i <= DGV.Rows.Count - 1; i++)
            {
                DGV.Rows[i].Cells[IsDoubleCol].Value = "0";
            }

            // Every ordered pair (i, j) is visited, so each unordered pair is checked twice. The
            // first two rules therefore mark both rows whichever row comes first, while the third
            // rule marks only the row whose new number takes the other's old number.
            for (int i = 0; i <= DGV.Rows.Count - 1; i++)
            {
                var Handle1 = DGV.Rows[i].Cells[HandleCol].Value.ToString();
                var OldNumber1 = DGV.Rows[i].Cells[OldNumberCol].Value.ToString();
                var IsFixed1 = DGV.Rows[i].Cells[IsFixedCol].Value.ToString();
                var NewNumber1 = "";
                if (DGV.Rows[i].Cells[NewNumberCol].Value != null)
                {
                    NewNumber1 = DGV.Rows[i].Cells[NewNumberCol].Value.ToString();
                }

                for (int j = 0; j <= DGV.Rows.Count - 1; j++)
                {
                    var Handle2 = DGV.Rows[j].Cells[HandleCol].Value.ToString();
                    var OldNumber2 = DGV.Rows[j].Cells[OldNumberCol].Value.ToString();
                    var IsFixed2 = DGV.Rows[j].Cells[IsFixedCol].Value.ToString();
                    var NewNumber2 = "";
                    if (DGV.Rows[j].Cells[NewNumberCol].Value != null)
                    {
                        NewNumber2 = DGV.Rows[j].Cells[NewNumberCol].Value.ToString();
                    }
                    // Rows are told apart by handle, so a row is never compared with itself.
                    if (Handle1 != Handle2)
                    {
                        if (((NewNumber2 == "") &&
                            (NewNumber1 != "") &&
                            (NewNumber1 == OldNumber2)))
                        {
                            DGV.Rows[i].Cells[IsDoubleCol].Value = "1";
                            DGV.Rows[j].Cells[IsDoubleCol].Value = "1";
                            ret = true;
                        }
                        else if ((NewNumber1 != "") && (NewNumber1 == NewNumber2))
                        {
                            DGV.Rows[i].Cells[IsDoubleCol].Value = "1";
                            DGV.Rows[j].Cells[IsDoubleCol].Value = "1";
                            ret = true;
                        }
                        else if ((OldNumber1 == NewNumber2) &&
                                (NewNumber2 != "") &&
                                (NewNumber1 == "") &&
                                (IsFixed1 == "1") &&
                                (IsFixed2 == "1"))
                        {
                            DGV.Rows[j].Cells[IsDoubleCol].Value = "1";
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only cells in the new-number column of rows whose IsDouble is "1" are custom-painted.
        /// Every part except the border is painted first, then a 2-pixel red rectangle is drawn one
        /// pixel inside the cell bounds. Handled = true stops the grid's own painting from covering
        /// it.
        /// </summary>
        private void DgvNumbers_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (((e.ColumnIndex > -1) & (e.RowIndex > -1)) &
                (e.ColumnIndex == 3))
            {
                string IsDoubleCol = "IsDouble";
                if ((sender as DataGridView).Name == GridSelfNumbers)
                {
                    IsDoubleCol += "2";
                }
                if ((sender as DataGridView).Rows[e.RowIndex].Cells[IsDoubleCol].Value.ToString() == "1")
                {
                    using (Pen p = new Pen(Color.Red, 2))
                    {
                        Point top_left = new Point(e.CellBounds.Left, e.CellBounds.Top);
                        Point top_right = new Point(e.CellBounds.Right - 1, e.CellBounds.Top);
                        Point bottom_right = new Point(e.CellBounds.Right - 1,
                            e.CellBounds.Bottom - 1);
                        Point bottom_left = new Point(e.CellBounds.Left, e.CellBounds.Bottom - 1);
                        e.Paint(new Rectangle(e.ClipBounds.Left + 1,
                            e.ClipBounds.Top + 1, e.ClipBounds.Width - 1, e.ClipBounds.Height - 1),
                            DataGridViewPaintParts.Background |
                            DataGridViewPaintParts.ContentBackground |
                            DataGridViewPaintParts.ContentForeground |
                            DataGridViewPaintParts.ErrorIcon |
                            DataGridViewPaintParts.Focus |
                            DataGridViewPaintParts.SelectionBackground);                        
                        e.Graphics.DrawRectangle(p, new Rectangle(e.CellBounds.Left + 1,
                            e.CellBounds.Top + 1, e.CellBounds.Width - 2, e.CellBounds.Height - 2));
                        e.Handled = true;
                    }
                }
                else
                {
                    // Unmarked cells fall back to the grid's default painting.
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// Rejects any character that is not a digit in the new-number column: "12a" is refused,
        /// while "" passes and clears the new number. Cancelling keeps focus in the cell, and the
        /// editor text is emptied so the user starts over.
        /// </summary>
        private void DgvNumbers_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var cl = (sender as DataGridView)[e.ColumnIndex, e.RowIndex] as DataGridViewTextBoxCell;
            if (cl != null && e.ColumnIndex == 3)
            {
                // char.IsDigit also accepts Unicode decimal digits from other scripts, not only 0
                // to 9.
                char[] chars = e.FormattedValue.ToString().ToCharArray();
                foreach (char c in chars)
                {
                    if (!char.IsDigit(c))
                    {
                        e.Cancel = true;
                        (sender as DataGridView).EditingControl.Text = string.Empty;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The grid column order fixes the indexes the handlers depend on: index
        /// 1 is the fixed icon and index 3 is the new number. The flag, handle, drawing id and
        /// IsDouble columns are hidden but carry row state. The renumber button's DialogResult is
        /// OK, and KeyPreview is turned on for the Escape handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRenumberTable));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnRenumber = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dgvNumbers = new System.Windows.Forms.DataGridView();
            this.PositName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Img = new System.Windows.Forms.DataGridViewImageColumn();
            this.OldNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsFixed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UgoHandle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwgID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsDouble = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dgvSelfNumbers = new System.Windows.Forms.DataGridView();
            this.PositName2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Img2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.OldNumber2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewNumber2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsFixed2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UgoHandle2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwgID2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsDouble2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvNumbers)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelfNumbers)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnRenumber);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 281);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(517, 37);
            this.panel1.TabIndex = 27;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(399, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnRenumber
            // 
            this.btnRenumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRenumber.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRenumber.Location = new System.Drawing.Point(265, 5);
            this.btnRenumber.Name = "btnRenumber";
            this.btnRenumber.Size = new System.Drawing.Size(125, 27);
            this.btnRenumber.TabIndex = 0;
            this.btnRenumber.Text = "Перенумеровать";
            this.btnRenumber.UseVisualStyleBackColor = true;
            this.btnRenumber.Click += new System.EventHandler(this.BtnRenumber_Click);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 278);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(517, 3);
            this.splitter1.TabIndex = 45;
            this.splitter1.TabStop = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(517, 278);
            this.tabControl1.TabIndex = 47;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dgvNumbers);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(509, 252);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Основные устройства";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dgvNumbers
            // 
            this.dgvNumbers.AllowUserToAddRows = false;
            this.dgvNumbers.AllowUserToDeleteRows = false;
            this.dgvNumbers.AllowUserToResizeRows = false;
            this.dgvNumbers.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvNumbers.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvNumbers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvNumbers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PositName,
            this.Img,
            this.OldNumber,
            this.NewNumber,
            this.IsFixed,
            this.UgoHandle,
            this.DwgID,
            this.IsDouble});
            this.dgvNumbers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvNumbers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvNumbers.Location = new System.Drawing.Point(3, 3);
            this.dgvNumbers.MultiSelect = false;
            this.dgvNumbers.Name = "dgvNumbers";
            this.dgvNumbers.RowHeadersWidth = 20;
            this.dgvNumbers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvNumbers.Size = new System.Drawing.Size(503, 246);
            this.dgvNumbers.TabIndex = 49;
            // 
            // PositName
            // 
            this.PositName.FillWeight = 140F;
            this.PositName.HeaderText = "Маркировка";
            this.PositName.Name = "PositName";
            this.PositName.ReadOnly = true;
            // 
            // Img
            // 
            this.Img.FillWeight = 78.14373F;
            this.Img.HeaderText = "Фиксация";
            this.Img.Name = "Img";
            // 
            // OldNumber
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.OldNumber.DefaultCellStyle = dataGridViewCellStyle1;
            this.OldNumber.FillWeight = 73.54704F;
            this.OldNumber.HeaderText = "Номер";
            this.OldNumber.Name = "OldNumber";
            this.OldNumber.ReadOnly = true;
            // 
            // NewNumber
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.NewNumber.DefaultCellStyle = dataGridViewCellStyle2;
            this.NewNumber.FillWeight = 90F;
            this.NewNumber.HeaderText = "Изменить на";
            this.NewNumber.Name = "NewNumber";
            // 
            // IsFixed
            // 
            this.IsFixed.FillWeight = 200F;
            this.IsFixed.HeaderText = "Признак фиксации";
            this.IsFixed.Name = "IsFixed";
            this.IsFixed.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.IsFixed.Visible = false;
            // 
            // UgoHandle
            // 
            this.UgoHandle.HeaderText = "Handle";
            this.UgoHandle.Name = "UgoHandle";
            this.UgoHandle.ReadOnly = true;
            this.UgoHandle.Visible = false;
            // 
            // DwgID
            // 
            this.DwgID.HeaderText = "DwgID";
            this.DwgID.Name = "DwgID";
            this.DwgID.ReadOnly = true;
            this.DwgID.Visible = false;
            // 
            // IsDouble
            // 
            this.IsDouble.HeaderText = "Дубликат";
            this.IsDouble.Name = "IsDouble";
            this.IsDouble.ReadOnly = true;
            this.IsDouble.Visible = false;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dgvSelfNumbers);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(509, 252);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Дополнительные";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dgvSelfNumbers
            // 
            this.dgvSelfNumbers.AllowUserToAddRows = false;
            this.dgvSelfNumbers.AllowUserToDeleteRows = false;
            this.dgvSelfNumbers.AllowUserToResizeRows = false;
            this.dgvSelfNumbers.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvSelfNumbers.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvSelfNumbers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSelfNumbers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PositName2,
            this.Img2,
            this.OldNumber2,
            this.NewNumber2,
            this.IsFixed2,
            this.UgoHandle2,
            this.DwgID2,
            this.IsDouble2});
            this.dgvSelfNumbers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSelfNumbers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvSelfNumbers.Location = new System.Drawing.Point(3, 3);
            this.dgvSelfNumbers.MultiSelect = false;
            this.dgvSelfNumbers.Name = "dgvSelfNumbers";
            this.dgvSelfNumbers.RowHeadersWidth = 20;
            this.dgvSelfNumbers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSelfNumbers.Size = new System.Drawing.Size(503, 246);
            this.dgvSelfNumbers.TabIndex = 50;
            // 
            // PositName2
            // 
            this.PositName2.FillWeight = 140F;
            this.PositName2.HeaderText = "Маркировка";
            this.PositName2.Name = "PositName2";
            this.PositName2.ReadOnly = true;
            // 
            // Img2
            // 
            this.Img2.FillWeight = 78.14373F;
            this.Img2.HeaderText = "Фиксация";
            this.Img2.Name = "Img2";
            // 
            // OldNumber2
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.OldNumber2.DefaultCellStyle = dataGridViewCellStyle3;
            this.OldNumber2.FillWeight = 73.54704F;
            this.OldNumber2.HeaderText = "Номер";
            this.OldNumber2.Name = "OldNumber2";
            this.OldNumber2.ReadOnly = true;
            // 
            // NewNumber2
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.NewNumber2.DefaultCellStyle = dataGridViewCellStyle4;
            this.NewNumber2.FillWeight = 90F;
            this.NewNumber2.HeaderText = "Изменить на";
            this.NewNumber2.Name = "NewNumber2";
            // 
            // IsFixed2
            // 
            this.IsFixed2.FillWeight = 200F;
            this.IsFixed2.HeaderText = "Признак фиксации";
            this.IsFixed2.Name = "IsFixed2";
            this.IsFixed2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.IsFixed2.Visible = false;
            // 
            // UgoHandle2
            // 
            this.UgoHandle2.HeaderText = "Handle";
            this.UgoHandle2.Name = "UgoHandle2";
            this.UgoHandle2.ReadOnly = true;
            this.UgoHandle2.Visible = false;
            // 
            // DwgID2
            // 
            this.DwgID2.HeaderText = "DwgID";
            this.DwgID2.Name = "DwgID2";
            this.DwgID2.ReadOnly = true;
            this.DwgID2.Visible = false;
            // 
            // IsDouble2
            // 
            this.IsDouble2.HeaderText = "Дубликат";
            this.IsDouble2.Name = "IsDouble2";
            this.IsDouble2.ReadOnly = true;
            this.IsDouble2.Visible = false;
            // 
            // FrmRenumberTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 318);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmRenumberTable";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Табличная перенумерация";
            this.Shown += new System.EventHandler(this.FrmRenumberTable_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmRenumberTable_KeyDown);
            this.panel1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvNumbers)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelfNumbers)).EndInit();
            this.ResumeLayout(false);

        }

        private Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnRenumber;
        private System.Windows.Forms.Splitter splitter1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        /// <summary>
        /// Its columns are reached by name, and the second grid holds the same columns with the
        /// suffix "2", which the handlers build by appending to these names.
        /// </summary>
        private DataGridView dgvNumbers;
        private DataGridViewTextBoxColumn PositName;
        private DataGridViewImageColumn Img;
        private DataGridViewTextBoxColumn OldNumber;
        private DataGridViewTextBoxColumn NewNumber;
        private DataGridViewTextBoxColumn IsFixed;
        private DataGridViewTextBoxColumn UgoHandle;
        private DataGridViewTextBoxColumn DwgID;
        private DataGridViewTextBoxColumn IsDouble;
        /// <summary>
        /// Named "dgvSelfNumbers", which GridSelfNumbers must equal for the suffixed column names
        /// to be used.
        /// </summary>
        private DataGridView dgvSelfNumbers;
        private DataGridViewTextBoxColumn PositName2;
        private DataGridViewImageColumn Img2;
        private DataGridViewTextBoxColumn OldNumber2;
        private DataGridViewTextBoxColumn NewNumber2;
        private DataGridViewTextBoxColumn IsFixed2;
        private DataGridViewTextBoxColumn UgoHandle2;
        private DataGridViewTextBoxColumn DwgID2;
        private DataGridViewTextBoxColumn IsDouble2;
    }
}
