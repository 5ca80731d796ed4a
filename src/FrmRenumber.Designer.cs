namespace TelroVex
{
    partial class FrmRenumber
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRenumber));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnTableNumbering = new System.Windows.Forms.Button();
            this.btnHandNumbering = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnRenumber = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.btnUnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.dgvCabList = new System.Windows.Forms.DataGridView();
            this.Flag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NameLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RenumberMode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.FixNumbers = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineStyle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SecondNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwgID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StrHandle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnTableNumbering);
            this.panel1.Controls.Add(this.btnHandNumbering);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnRenumber);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(641, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(137, 421);
            this.panel1.TabIndex = 2;
            // 
            // btnTableNumbering
            // 
            this.btnTableNumbering.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnTableNumbering.Enabled = false;
            this.btnTableNumbering.Location = new System.Drawing.Point(14, 85);
            this.btnTableNumbering.Name = "btnTableNumbering";
            this.btnTableNumbering.Size = new System.Drawing.Size(110, 27);
            this.btnTableNumbering.TabIndex = 2;
            this.btnTableNumbering.Text = "Табличная";
            this.toolTip1.SetToolTip(this.btnTableNumbering, "Табличная перенумерация");
            this.btnTableNumbering.UseVisualStyleBackColor = true;
            this.btnTableNumbering.Click += new System.EventHandler(this.BtnTableNumbering_Click);
            // 
            // btnHandNumbering
            // 
            this.btnHandNumbering.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnHandNumbering.Enabled = false;
            this.btnHandNumbering.Location = new System.Drawing.Point(14, 51);
            this.btnHandNumbering.Name = "btnHandNumbering";
            this.btnHandNumbering.Size = new System.Drawing.Size(110, 27);
            this.btnHandNumbering.TabIndex = 1;
            this.btnHandNumbering.Text = "Ручная";
            this.toolTip1.SetToolTip(this.btnHandNumbering, "Ручная перенумерация");
            this.btnHandNumbering.UseVisualStyleBackColor = true;
            this.btnHandNumbering.Click += new System.EventHandler(this.BtnHandNumbering_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(14, 119);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(110, 27);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnRenumber
            // 
            this.btnRenumber.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRenumber.Enabled = false;
            this.btnRenumber.Location = new System.Drawing.Point(14, 16);
            this.btnRenumber.Name = "btnRenumber";
            this.btnRenumber.Size = new System.Drawing.Size(110, 27);
            this.btnRenumber.TabIndex = 0;
            this.btnRenumber.Text = "Автонумерация";
            this.toolTip1.SetToolTip(this.btnRenumber, "Автонумерация");
            this.btnRenumber.UseVisualStyleBackColor = true;
            this.btnRenumber.Click += new System.EventHandler(this.BtnRenumber_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCheckAll,
            this.btnUnCheckAll,
            this.toolStripSeparator1,
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(641, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.AutoSize = false;
            this.btnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("btnCheckAll.Image")));
            this.btnCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(30, 22);
            this.btnCheckAll.Text = "Установить флажки";
            this.btnCheckAll.Click += new System.EventHandler(this.BtnCheckAll_Click);
            // 
            // btnUnCheckAll
            // 
            this.btnUnCheckAll.AutoSize = false;
            this.btnUnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUnCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("btnUnCheckAll.Image")));
            this.btnUnCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUnCheckAll.Name = "btnUnCheckAll";
            this.btnUnCheckAll.Size = new System.Drawing.Size(30, 22);
            this.btnUnCheckAll.Text = "Снять флажки";
            this.btnUnCheckAll.ToolTipText = "Снять флажки";
            this.btnUnCheckAll.Click += new System.EventHandler(this.BtnUnCheckAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(98, 22);
            this.toolStripButton1.Text = "Автонумерация";
            this.toolStripButton1.Visible = false;
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(114, 22);
            this.toolStripButton2.Text = "Ручная нумерация";
            this.toolStripButton2.Visible = false;
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(134, 22);
            this.toolStripButton3.Text = "Табличная нумерация";
            this.toolStripButton3.Visible = false;
            // 
            // dgvCabList
            // 
            this.dgvCabList.AllowUserToAddRows = false;
            this.dgvCabList.AllowUserToDeleteRows = false;
            this.dgvCabList.AllowUserToResizeRows = false;
            this.dgvCabList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvCabList.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvCabList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCabList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Flag,
            this.NameLC,
            this.RenumberMode,
            this.FixNumbers,
            this.LineColor,
            this.Layer,
            this.LineStyle,
            this.SecondNumber,
            this.ID,
            this.DwgID,
            this.StrHandle});
            this.dgvCabList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCabList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvCabList.Location = new System.Drawing.Point(0, 25);
            this.dgvCabList.Name = "dgvCabList";
            this.dgvCabList.RowHeadersWidth = 20;
            this.dgvCabList.Size = new System.Drawing.Size(641, 396);
            this.dgvCabList.TabIndex = 1;
            // 
            // Flag
            // 
            this.Flag.FillWeight = 50F;
            this.Flag.HeaderText = "*";
            this.Flag.Name = "Flag";
            // 
            // NameLC
            // 
            this.NameLC.FillWeight = 86.97356F;
            this.NameLC.HeaderText = "Маркировка";
            this.NameLC.Name = "NameLC";
            this.NameLC.ReadOnly = true;
            // 
            // RenumberMode
            // 
            this.RenumberMode.FillWeight = 147.855F;
            this.RenumberMode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RenumberMode.HeaderText = "Режим перенумерации";
            this.RenumberMode.Name = "RenumberMode";
            this.RenumberMode.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RenumberMode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // FixNumbers
            // 
            this.FixNumbers.FillWeight = 156.5524F;
            this.FixNumbers.HeaderText = "Фиксированные номера";
            this.FixNumbers.Name = "FixNumbers";
            this.FixNumbers.ReadOnly = true;
            this.FixNumbers.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.FixNumbers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // LineColor
            // 
            this.LineColor.FillWeight = 180.0352F;
            this.LineColor.HeaderText = "Тип линии и цвет";
            this.LineColor.Name = "LineColor";
            this.LineColor.ReadOnly = true;
            // 
            // Layer
            // 
            this.Layer.FillWeight = 110F;
            this.Layer.HeaderText = "Слой";
            this.Layer.Name = "Layer";
            this.Layer.ReadOnly = true;
            this.Layer.Visible = false;
            // 
            // LineStyle
            // 
            this.LineStyle.FillWeight = 110F;
            this.LineStyle.HeaderText = "Стиль линии";
            this.LineStyle.Name = "LineStyle";
            this.LineStyle.Visible = false;
            // 
            // SecondNumber
            // 
            this.SecondNumber.FillWeight = 110F;
            this.SecondNumber.HeaderText = "Номер линии";
            this.SecondNumber.Name = "SecondNumber";
            this.SecondNumber.Visible = false;
            // 
            // ID
            // 
            this.ID.FillWeight = 110F;
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Visible = false;
            // 
            // DwgID
            // 
            this.DwgID.FillWeight = 110F;
            this.DwgID.HeaderText = "DwgID";
            this.DwgID.Name = "DwgID";
            this.DwgID.ReadOnly = true;
            this.DwgID.Visible = false;
            // 
            // StrHandle
            // 
            this.StrHandle.FillWeight = 110F;
            this.StrHandle.HeaderText = "StrHandle";
            this.StrHandle.Name = "StrHandle";
            this.StrHandle.ReadOnly = true;
            this.StrHandle.Visible = false;
            // 
            // FrmRenumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(778, 421);
            this.Controls.Add(this.dgvCabList);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmRenumber";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Перенумерация оборудования";
            this.Shown += new System.EventHandler(this.FrmRenumber_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmRenumber_KeyDown);
            this.panel1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnRenumber;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCheckAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnUnCheckAll;
        private System.Windows.Forms.DataGridView dgvCabList;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.Button btnTableNumbering;
        private System.Windows.Forms.Button btnHandNumbering;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameLC;
        private System.Windows.Forms.DataGridViewComboBoxColumn RenumberMode;
        private System.Windows.Forms.DataGridViewTextBoxColumn FixNumbers;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineColor;
        private System.Windows.Forms.DataGridViewTextBoxColumn Layer;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineStyle;
        private System.Windows.Forms.DataGridViewTextBoxColumn SecondNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn DwgID;
        private System.Windows.Forms.DataGridViewTextBoxColumn StrHandle;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
