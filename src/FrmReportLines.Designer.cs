namespace TelroVex
{
    partial class FrmReportLines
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmReportLines));
            this.treeListView1 = new BrightIdeasSoftware.TreeListView();
            this.LineName = new BrightIdeasSoftware.OLVColumn();
            this.UGO1_NAME = new BrightIdeasSoftware.OLVColumn();
            this.UGO2_NAME = new BrightIdeasSoftware.OLVColumn();
            this.LineTypeVisual = new BrightIdeasSoftware.OLVColumn();
            this.CabelFullName = new BrightIdeasSoftware.OLVColumn();
            this.CabelLength = new BrightIdeasSoftware.OLVColumn();
            this.Count = new BrightIdeasSoftware.OLVColumn();
            this.Comment = new BrightIdeasSoftware.OLVColumn();
            this.LineType = new BrightIdeasSoftware.OLVColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDD = new System.Windows.Forms.ToolStripButton();
            this.btnBE = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnFind = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.RoundBox = new System.Windows.Forms.ToolStripComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbFind = new System.Windows.Forms.CheckBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeListView1
            // 
            this.treeListView1.AllColumns.Add(this.LineName);
            this.treeListView1.AllColumns.Add(this.UGO1_NAME);
            this.treeListView1.AllColumns.Add(this.UGO2_NAME);
            this.treeListView1.AllColumns.Add(this.LineTypeVisual);
            this.treeListView1.AllColumns.Add(this.CabelFullName);
            this.treeListView1.AllColumns.Add(this.CabelLength);
            this.treeListView1.AllColumns.Add(this.Count);
            this.treeListView1.AllColumns.Add(this.Comment);
            this.treeListView1.AllColumns.Add(this.LineType);
            this.treeListView1.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.DoubleClick;
            this.treeListView1.CellEditUseWholeCell = false;
            this.treeListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LineName,
            this.UGO1_NAME,
            this.UGO2_NAME,
            this.LineTypeVisual,
            this.CabelFullName,
            this.CabelLength,
            this.Count,
            this.Comment});
            this.treeListView1.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListView1.FullRowSelect = true;
            this.treeListView1.HideSelection = false;
            this.treeListView1.Location = new System.Drawing.Point(0, 25);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.ShowGroups = false;
            this.treeListView1.Size = new System.Drawing.Size(1413, 403);
            this.treeListView1.TabIndex = 47;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.View = System.Windows.Forms.View.Details;
            this.treeListView1.VirtualMode = true;
            this.treeListView1.SelectionChanged += new System.EventHandler(this.TreeListView1_SelectionChanged);
            // 
            // LineName
            // 
            this.LineName.AspectName = "LineName";
            this.LineName.Text = "Маркировка кабеля";
            this.LineName.Width = 120;
            // 
            // UGO1_NAME
            // 
            this.UGO1_NAME.AspectName = "UGO1_NAME";
            this.UGO1_NAME.Text = "Кабельная трасса - Начало";
            this.UGO1_NAME.Width = 155;
            // 
            // UGO2_NAME
            // 
            this.UGO2_NAME.AspectName = "UGO2_NAME";
            this.UGO2_NAME.Text = "Кабельная трасса - Конец";
            this.UGO2_NAME.Width = 155;
            // 
            // LineTypeVisual
            // 
            this.LineTypeVisual.AspectName = "LineTypeVisual";
            this.LineTypeVisual.Text = "Тип линии";
            this.LineTypeVisual.Width = 200;
            // 
            // CabelFullName
            // 
            this.CabelFullName.AspectName = "CabelFullName";
            this.CabelFullName.Text = "Марка кабеля";
            this.CabelFullName.Width = 370;
            // 
            // CabelLength
            // 
            this.CabelLength.AspectName = "CabelLength";
            this.CabelLength.Text = "Длина кабеля, м";
            this.CabelLength.Width = 100;
            // 
            // Count
            // 
            this.Count.AspectName = "Count";
            this.Count.Text = "Количество кабелей и число жил, сечение";
            this.Count.Width = 100;
            // 
            // Comment
            // 
            this.Comment.AspectName = "Comment";
            this.Comment.Text = "Примечание";
            this.Comment.Width = 120;
            // 
            // LineType
            // 
            this.LineType.AspectName = "LineType";
            this.LineType.DisplayIndex = 8;
            this.LineType.IsVisible = false;
            this.LineType.Text = "ТипЛинии";
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnDelete,
            this.toolStripSeparator3,
            this.btnUp,
            this.btnDown,
            this.toolStripSeparator1,
            this.btnDD,
            this.btnBE,
            this.toolStripSeparator2,
            this.btnFind,
            this.toolStripSeparator4,
            this.toolStripLabel1,
            this.RoundBox});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1413, 25);
            this.toolStrip1.TabIndex = 46;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnAdd
            // 
            this.btnAdd.AutoSize = false;
            this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(30, 22);
            this.btnAdd.Text = "Добавить";
            this.btnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.AutoSize = false;
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(30, 22);
            this.btnDelete.Text = "Удалить";
            this.btnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUp
            // 
            this.btnUp.AutoSize = false;
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(30, 22);
            this.btnUp.Text = "Переместить вверх";
            this.btnUp.Click += new System.EventHandler(this.BtnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.AutoSize = false;
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(30, 22);
            this.btnDown.Text = "Переместить вниз";
            this.btnDown.Click += new System.EventHandler(this.BtnDown_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnDD
            // 
            this.btnDD.BackColor = System.Drawing.SystemColors.Control;
            this.btnDD.Checked = true;
            this.btnDD.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnDD.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDD.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDD.Name = "btnDD";
            this.btnDD.Size = new System.Drawing.Size(104, 22);
            this.btnDD.Text = "Прибор-Прибор";
            this.btnDD.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.btnDD.Click += new System.EventHandler(this.ToolShape_Click);
            // 
            // btnBE
            // 
            this.btnBE.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBE.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBE.Name = "btnBE";
            this.btnBE.Size = new System.Drawing.Size(92, 22);
            this.btnBE.Text = "Начало-Конец";
            this.btnBE.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.btnBE.Click += new System.EventHandler(this.ToolShape_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnFind
            // 
            this.btnFind.Image = ((System.Drawing.Image)(resources.GetObject("btnFind.Image")));
            this.btnFind.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(130, 22);
            this.btnFind.Text = "Найти на чертеже";
            this.btnFind.Click += new System.EventHandler(this.BtnFind_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(166, 22);
            this.toolStripLabel1.Text = "Округление длины кабелей: ";
            // 
            // RoundBox
            // 
            this.RoundBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RoundBox.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.RoundBox.Items.AddRange(new object[] {
            "0.01",
            "0.1",
            "1",
            "10",
            "100",
            "1000"});
            this.RoundBox.Name = "RoundBox";
            this.RoundBox.Size = new System.Drawing.Size(121, 25);
            this.RoundBox.SelectedIndexChanged += new System.EventHandler(this.RoundBox_SelectedIndexChanged);
            this.RoundBox.Leave += new System.EventHandler(this.RoundBox_Leave);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbFind);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnExport);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 428);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1413, 37);
            this.panel1.TabIndex = 45;
            // 
            // cbFind
            // 
            this.cbFind.AutoSize = true;
            this.cbFind.Location = new System.Drawing.Point(12, 11);
            this.cbFind.Name = "cbFind";
            this.cbFind.Size = new System.Drawing.Size(119, 17);
            this.cbFind.TabIndex = 3;
            this.cbFind.Text = "Автопоиск кабеля";
            this.cbFind.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(1292, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExport.Location = new System.Drawing.Point(1179, 5);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(107, 27);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Создать";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.BtnExport_Click);
            // 
            // FrmReportLines
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1413, 465);
            this.Controls.Add(this.treeListView1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(699, 499);
            this.Name = "FrmReportLines";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Менеджер кабельного журнала";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmReportLines_FormClosed);
            this.Shown += new System.EventHandler(this.FrmReportCabel_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmReportCabel_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private BrightIdeasSoftware.TreeListView treeListView1;
        private BrightIdeasSoftware.OLVColumn LineName;
        private BrightIdeasSoftware.OLVColumn UGO1_NAME;
        private BrightIdeasSoftware.OLVColumn UGO2_NAME;
        private BrightIdeasSoftware.OLVColumn LineTypeVisual;
        private BrightIdeasSoftware.OLVColumn CabelFullName;
        private BrightIdeasSoftware.OLVColumn CabelLength;
        private BrightIdeasSoftware.OLVColumn Comment;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.ToolStripButton btnDD;
        private System.Windows.Forms.ToolStripButton btnBE;
        private BrightIdeasSoftware.OLVColumn LineType;
        private BrightIdeasSoftware.OLVColumn Count;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnUp;
        private System.Windows.Forms.ToolStripButton btnDown;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnFind;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.CheckBox cbFind;
        private System.Windows.Forms.ToolStripComboBox RoundBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    }
}
