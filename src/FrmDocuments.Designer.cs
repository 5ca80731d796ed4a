namespace TelroVex
{
    partial class FrmDocuments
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDocuments));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnReport = new System.Windows.Forms.Button();
            this.pnlReports = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel2 = new System.Windows.Forms.Panel();
            this.TreeViewReports = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlCenter = new System.Windows.Forms.Panel();
            this.pnlProperties = new System.Windows.Forms.Panel();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.pnlSelectFiles = new System.Windows.Forms.Panel();
            this.dgvSelect = new System.Windows.Forms.DataGridView();
            this.Flag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DwgName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Хэндл = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Тип = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.pnlButtons.SuspendLayout();
            this.pnlReports.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlCenter.SuspendLayout();
            this.pnlProperties.SuspendLayout();
            this.pnlSelectFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelect)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnClose);
            this.pnlButtons.Controls.Add(this.btnReport);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 418);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(834, 37);
            this.pnlButtons.TabIndex = 46;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(715, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnReport
            // 
            this.btnReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReport.Location = new System.Drawing.Point(602, 5);
            this.btnReport.Name = "btnReport";
            this.btnReport.Size = new System.Drawing.Size(107, 27);
            this.btnReport.TabIndex = 0;
            this.btnReport.Text = "Выполнить";
            this.btnReport.UseVisualStyleBackColor = true;
            this.btnReport.Click += new System.EventHandler(this.BtnReport_Click);
            // 
            // pnlReports
            // 
            this.pnlReports.Controls.Add(this.splitContainer1);
            this.pnlReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlReports.Location = new System.Drawing.Point(0, 0);
            this.pnlReports.Name = "pnlReports";
            this.pnlReports.Size = new System.Drawing.Size(834, 418);
            this.pnlReports.TabIndex = 47;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlCenter);
            this.splitContainer1.Size = new System.Drawing.Size(834, 418);
            this.splitContainer1.SplitterDistance = 313;
            this.splitContainer1.TabIndex = 46;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.TreeViewReports);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(313, 418);
            this.panel2.TabIndex = 8;
            // 
            // TreeViewReports
            // 
            this.TreeViewReports.BackColor = System.Drawing.SystemColors.Window;
            this.TreeViewReports.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TreeViewReports.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.TreeViewReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeViewReports.HideSelection = false;
            this.TreeViewReports.ImageIndex = 0;
            this.TreeViewReports.ImageList = this.imageList1;
            this.TreeViewReports.Indent = 19;
            this.TreeViewReports.ItemHeight = 19;
            this.TreeViewReports.Location = new System.Drawing.Point(0, 0);
            this.TreeViewReports.Margin = new System.Windows.Forms.Padding(0);
            this.TreeViewReports.Name = "TreeViewReports";
            this.TreeViewReports.SelectedImageIndex = 0;
            this.TreeViewReports.Size = new System.Drawing.Size(313, 418);
            this.TreeViewReports.TabIndex = 1;
            this.TreeViewReports.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewReports_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "reports.png");
            this.imageList1.Images.SetKeyName(1, "doc.png");
            // 
            // pnlCenter
            // 
            this.pnlCenter.Controls.Add(this.pnlProperties);
            this.pnlCenter.Controls.Add(this.pnlSelectFiles);
            this.pnlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCenter.Location = new System.Drawing.Point(0, 0);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new System.Drawing.Size(517, 418);
            this.pnlCenter.TabIndex = 55;
            // 
            // pnlProperties
            // 
            this.pnlProperties.Controls.Add(this.propertyGrid1);
            this.pnlProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProperties.Location = new System.Drawing.Point(0, 0);
            this.pnlProperties.Name = "pnlProperties";
            this.pnlProperties.Size = new System.Drawing.Size(517, 168);
            this.pnlProperties.TabIndex = 56;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.propertyGrid1.HelpVisible = false;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid1.Size = new System.Drawing.Size(517, 168);
            this.propertyGrid1.TabIndex = 42;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid1_PropertyValueChanged);
            // 
            // pnlSelectFiles
            // 
            this.pnlSelectFiles.Controls.Add(this.dgvSelect);
            this.pnlSelectFiles.Controls.Add(this.toolStrip1);
            this.pnlSelectFiles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSelectFiles.Location = new System.Drawing.Point(0, 168);
            this.pnlSelectFiles.Name = "pnlSelectFiles";
            this.pnlSelectFiles.Size = new System.Drawing.Size(517, 250);
            this.pnlSelectFiles.TabIndex = 55;
            // 
            // dgvSelect
            // 
            this.dgvSelect.AllowUserToAddRows = false;
            this.dgvSelect.AllowUserToDeleteRows = false;
            this.dgvSelect.AllowUserToResizeRows = false;
            this.dgvSelect.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvSelect.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvSelect.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSelect.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Flag,
            this.DwgName,
            this.FileName,
            this.Хэндл,
            this.Тип});
            this.dgvSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSelect.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvSelect.Location = new System.Drawing.Point(0, 25);
            this.dgvSelect.Name = "dgvSelect";
            this.dgvSelect.RowHeadersVisible = false;
            this.dgvSelect.RowHeadersWidth = 20;
            this.dgvSelect.Size = new System.Drawing.Size(517, 225);
            this.dgvSelect.TabIndex = 55;
            // 
            // Flag
            // 
            this.Flag.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Flag.FalseValue = "0";
            this.Flag.FillWeight = 20.81991F;
            this.Flag.HeaderText = "*";
            this.Flag.Name = "Flag";
            this.Flag.TrueValue = "1";
            this.Flag.Width = 17;
            // 
            // DwgName
            // 
            this.DwgName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DwgName.FillWeight = 81.27756F;
            this.DwgName.HeaderText = "Название";
            this.DwgName.Name = "DwgName";
            this.DwgName.ReadOnly = true;
            this.DwgName.Width = 82;
            // 
            // FileName
            // 
            this.FileName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FileName.FillWeight = 171.3373F;
            this.FileName.HeaderText = "Файл";
            this.FileName.Name = "FileName";
            this.FileName.ReadOnly = true;
            // 
            // Хэндл
            // 
            this.Хэндл.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Хэндл.HeaderText = "Хэндл";
            this.Хэндл.Name = "Хэндл";
            this.Хэндл.ReadOnly = true;
            this.Хэндл.Visible = false;
            // 
            // Тип
            // 
            this.Тип.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Тип.HeaderText = "Тип";
            this.Тип.Name = "Тип";
            this.Тип.ReadOnly = true;
            this.Тип.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(517, 25);
            this.toolStrip1.TabIndex = 54;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.BtnCheckAll_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.BtnUnCheckAll_Click);
            // 
            // FrmDocuments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(834, 455);
            this.Controls.Add(this.pnlReports);
            this.Controls.Add(this.pnlButtons);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "FrmDocuments";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Выходная документация";
            this.Shown += new System.EventHandler(this.FrmDocuments_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmDocuments_KeyDown);
            this.pnlButtons.ResumeLayout(false);
            this.pnlReports.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlCenter.ResumeLayout(false);
            this.pnlProperties.ResumeLayout(false);
            this.pnlSelectFiles.ResumeLayout(false);
            this.pnlSelectFiles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelect)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnReport;
        private System.Windows.Forms.Panel pnlReports;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TreeView TreeViewReports;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel pnlCenter;
        private System.Windows.Forms.Panel pnlProperties;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Panel pnlSelectFiles;
        private System.Windows.Forms.DataGridView dgvSelect;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn DwgName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Хэндл;
        private System.Windows.Forms.DataGridViewTextBoxColumn Тип;
    }
}
