/*
 * Lists the open project's drawings in a checkable grid and passes the full paths of the checked
 * ones to CheckUtils.DoCheck. The constructor reads every project_file element from the project
 * XML under Globals.project_path and adds one checked row per element, keeping the drawing's full
 * path in a hidden column. The check-all and uncheck-all buttons and the grid's value-change event
 * all call CheckButtonsEnabled, which enables the run button only while at least one row is
 * checked. Column 0 may hold either a bool or the strings "1"/"0", so each reader of it accepts
 * both forms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    public class FrmProjectCheck : Form
    {
        private IContainer components;

        private Panel panel1;
        private Button btnClose;
        private Button btnVerify;
        private Panel panel2;
        private Label label1;

        private DataGridViewCheckBoxColumn Flag;
        private DataGridViewTextBoxColumn DwgName;
        private DataGridViewTextBoxColumn FullName;

        private DataGridView dgvCabList;

        private ToolStrip toolStrip1;
        private ToolStripButton btnCheckAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnUnCheckAll;

        public FrmProjectCheck(bool docs = false)
        {
            this.InitializeComponent();
            // With no project path, or with no project file on disk, the grid stays empty.
            if (Globals.project_path != "" && System.IO.File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                var xDoc = new XmlDocument();
                xDoc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement xRoot = xDoc.DocumentElement;
                XmlNodeList xNodeList = xRoot.SelectNodes("//project_file");
                foreach (XmlNode xProjNode in xNodeList)
                {
                    // Row cells are flag, file name and a path built as
                    // project_path\Dwg\file_name; for example, "A1.dwg" becomes
                    // "<project_path>\Dwg\A1.dwg".
                    var rowIndex = dgvCabList.Rows.Add(false, xProjNode["file_name"].InnerText, Globals.project_path + "\\Dwg\\" + xProjNode["file_name"].InnerText);
                    // The row is added unchecked and then set to true, so every listed drawing
                    // starts checked.
                    dgvCabList.Rows[rowIndex].Cells[0].Value = true;
                }
                // The sort runs once all rows are in; the columns use Programmatic sort mode, so
                // clicking a header does not re-sort them.
                dgvCabList.Sort(dgvCabList.Columns[1], ListSortDirection.Ascending);
            }
        }

        private void FrmProjectCheck_Load(object sender, EventArgs e)
        {
        }

        private void BtnCheckAll_Click(object sender, EventArgs e)
        {
            if (this.dgvCabList.RowCount > 0)
            {
                // The grid uses EditOnEnter, so the current checkbox cell may be in edit mode;
                // ending, committing and refreshing the edit makes it show the value written here.
                // Mono's grid would commit the edit's old state over it: the edit is cancelled first.
                this.dgvCabList.BeginEdit(true);
                for (int index = 0; index < this.dgvCabList.RowCount; ++index)
                    this.dgvCabList[0, index].Value = true;
                this.dgvCabList.CancelEdit();
                this.dgvCabList.EndEdit();
                this.dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
                this.dgvCabList.RefreshEdit();
            }
            // This also runs on an empty grid, where the count is 0 and the run button becomes
            // disabled.
            this.CheckButtonsEnabled();
        }

        private void BtnUnCheckAll_Click(object sender, EventArgs e)
        {
            if (this.dgvCabList.RowCount > 0)
            {
                this.dgvCabList.BeginEdit(true);
                for (int index = 0; index < this.dgvCabList.RowCount; ++index)
                    this.dgvCabList[0, index].Value = false;
                this.dgvCabList.CancelEdit();
                this.dgvCabList.EndEdit();
                this.dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
                this.dgvCabList.RefreshEdit();
            }
            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// The run button is enabled only when at least one row counts as checked.
        /// </summary>
        private void CheckButtonsEnabled()
        {
            int checkedCount = this.GetCheckedCount();
            this.btnVerify.Enabled = checkedCount > 0;
        }

        /// <summary>
        /// Counts the rows whose column-0 value GetBool reads as checked.
        /// </summary>
        private int GetCheckedCount()
        {
            int num = 0;
            for (int index = 0; index < this.dgvCabList.RowCount; ++index)
            {
                if (this.GetBool(this.dgvCabList[0, index].Value))
                    ++num;
            }
            return num;
        }

        /// <summary>
        /// Code writes a bool here, while user clicks write the Flag column's TrueValue "1" or
        /// FalseValue "0"; any other value, including null, counts as unchecked.
        /// </summary>
        private bool GetBool(object Value)
        {
            bool flag = false;
            if (Value is bool)
                flag = (bool)Value;
            else if (Value is string)
                flag = (string)Value == "1";
            return flag;
        }

        /// <summary>
        /// KeyPreview is on, so Escape closes the form even while the grid has focus.
        /// </summary>
        private void FrmProjectCheck_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
                return;
            this.Close();
        }

        private void BtnVerify_Click(object sender, EventArgs e)
        {
            // Collects the full paths from hidden column 2, not the displayed names.
            var dwgNames = new List<string>();
            for (int i = 0; i < dgvCabList.RowCount; i++)
            {
                bool isChecked = false;
                object cellValue = dgvCabList.Rows[i].Cells[0].Value;
                if (cellValue is bool)
                    isChecked = (bool)cellValue;
                else if (cellValue.ToString() == "1")
                    isChecked = true;
                if (isChecked)
                {
                    dwgNames.Add(dgvCabList.Rows[i].Cells[2].Value.ToString());
                }
            }
            // The form is hidden while DoCheck runs and is closed in finally, so it closes even if
            // the check throws.
            Visible = false;
            try
            {
                CheckUtils.DoCheck(dwgNames);
            }
            finally
            {
                Close();
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void dgvCabList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != 0)
                return;
            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// A checkbox click only marks the cell dirty. Committing it here raises CellValueChanged
        /// at once, so the run button follows each click instead of waiting for the cell to lose
        /// focus.
        /// </summary>
        private void dgvCabList_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!this.dgvCabList.IsCurrentCellDirty)
                return;
            this.dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void FrmProjectCheck_Shown(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.favicon;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a bottom button panel, a top label panel, a toolbar and a grid that fills the
        /// rest. Enter is mapped to the run button through AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FrmProjectCheck));
            this.panel1 = new Panel();
            this.btnClose = new Button();
            this.btnVerify = new Button();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.dgvCabList = new DataGridView();
            this.Flag = new DataGridViewCheckBoxColumn();
            this.DwgName = new DataGridViewTextBoxColumn();
            this.FullName = new DataGridViewTextBoxColumn();
            this.toolStrip1 = new ToolStrip();
            this.btnCheckAll = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnUnCheckAll = new ToolStripButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)this.dgvCabList).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add((Control)this.btnClose);
            this.panel1.Controls.Add((Control)this.btnVerify);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 278);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(487, 36);
            this.panel1.TabIndex = 25;
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Location = new Point(370, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.BtnClose_Click);
            this.btnVerify.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnVerify.Location = new Point(257, 5);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new Size(107, 27);
            this.btnVerify.TabIndex = 0;
            this.btnVerify.Text = "Выполнить";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new EventHandler(this.BtnVerify_Click);
            this.panel2.Controls.Add((Control)this.label1);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(487, 27);
            this.panel2.TabIndex = 49;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(177, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Выберите чертежи для проверки:";
            this.dgvCabList.AllowUserToAddRows = false;
            this.dgvCabList.AllowUserToDeleteRows = false;
            this.dgvCabList.AllowUserToResizeColumns = false;
            this.dgvCabList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvCabList.BackgroundColor = SystemColors.Window;
            this.dgvCabList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCabList.Columns.AddRange((DataGridViewColumn)this.Flag, (DataGridViewColumn)this.DwgName, (DataGridViewColumn)this.FullName);
            this.dgvCabList.Dock = DockStyle.Fill;
            this.dgvCabList.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dgvCabList.Location = new Point(0, 51);
            this.dgvCabList.MultiSelect = false;
            this.dgvCabList.Name = "dgvCabList";
            this.dgvCabList.RowHeadersVisible = false;
            this.dgvCabList.RowHeadersWidth = 20;
            this.dgvCabList.Size = new Size(487, 227);
            this.dgvCabList.TabIndex = 50;
            this.dgvCabList.CellValueChanged += new DataGridViewCellEventHandler(this.dgvCabList_CellValueChanged);
            this.dgvCabList.CurrentCellDirtyStateChanged += new EventHandler(this.dgvCabList_CurrentCellDirtyStateChanged);
            this.Flag.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Flag.FalseValue = (object)"0";
            this.Flag.FillWeight = 52.18719f;
            this.Flag.HeaderText = "*";
            this.Flag.MinimumWidth = 6;
            this.Flag.Name = "Flag";
            this.Flag.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.Flag.TrueValue = (object)"1";
            this.Flag.Width = 50;
            this.DwgName.FillWeight = 94.68248f;
            this.DwgName.HeaderText = "Чертёж";
            this.DwgName.MinimumWidth = 6;
            this.DwgName.Name = "DwgName";
            this.DwgName.ReadOnly = true;
            this.DwgName.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.FullName.HeaderText = "Полный путь";
            this.FullName.MinimumWidth = 6;
            this.FullName.Name = "FullName";
            this.FullName.ReadOnly = true;
            this.FullName.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.FullName.Visible = false;
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.ImageScalingSize = new Size(20, 20);
            this.toolStrip1.Items.AddRange(new ToolStripItem[3]
            {
        (ToolStripItem) this.btnCheckAll,
        (ToolStripItem) this.toolStripSeparator1,
        (ToolStripItem) this.btnUnCheckAll
            });
            this.toolStrip1.Location = new Point(0, 27);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(487, 24);
            this.toolStrip1.TabIndex = 53;
            this.toolStrip1.Text = "toolStrip1";
            this.btnCheckAll.AutoSize = false;
            this.btnCheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnCheckAll.Image = (Image)resources.GetObject("btnCheckAll.Image");
            this.btnCheckAll.ImageTransparentColor = Color.Magenta;
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new Size(30, 22);
            this.btnCheckAll.Text = "Установить флажки";
            this.btnCheckAll.Click += new EventHandler(this.BtnCheckAll_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 24);
            this.btnUnCheckAll.AutoSize = false;
            this.btnUnCheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnUnCheckAll.Image = (Image)resources.GetObject("btnUnCheckAll.Image");
            this.btnUnCheckAll.ImageTransparentColor = Color.Magenta;
            this.btnUnCheckAll.Name = "btnUnCheckAll";
            this.btnUnCheckAll.Size = new Size(30, 22);
            this.btnUnCheckAll.Text = "Снять флажки";
            this.btnUnCheckAll.ToolTipText = "Снять флажки";
            this.btnUnCheckAll.Click += new EventHandler(this.BtnUnCheckAll_Click);
            this.AcceptButton = (IButtonControl)this.btnVerify;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(487, 314);
            this.Controls.Add((Control)this.dgvCabList);
            this.Controls.Add((Control)this.toolStrip1);
            this.Controls.Add((Control)this.panel2);
            this.Controls.Add((Control)this.panel1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(399, 249);
            this.Name = "FrmProjectCheck";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Проверка проекта на ошибки";
            this.Load += new EventHandler(this.FrmProjectCheck_Load);
            this.Shown += new EventHandler(this.FrmProjectCheck_Shown);
            this.KeyDown += new KeyEventHandler(this.FrmProjectCheck_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((ISupportInitialize)this.dgvCabList).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
