namespace TelroVex
{
    partial class FrmProjectManager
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
            System.Windows.Forms.DataGridViewCellStyle centerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.edtProjectName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.edtProjectPath = new System.Windows.Forms.TextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tbNewDwgName = new System.Windows.Forms.TextBox();
            this.btnNewDwg = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddDwg = new System.Windows.Forms.ToolStripButton();
            this.btnOpenDwg = new System.Windows.Forms.ToolStripButton();
            this.btnRemoveDwg = new System.Windows.Forms.ToolStripButton();
            this.dgvDwg = new System.Windows.Forms.DataGridView();
            this.colNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDrawingRatio = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPrintRatio = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colScale = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCloseProject = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwg)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Имя проекта";
            // 
            // edtProjectName
            // 
            this.edtProjectName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edtProjectName.Location = new System.Drawing.Point(12, 27);
            this.edtProjectName.Name = "edtProjectName";
            this.edtProjectName.ReadOnly = true;
            this.edtProjectName.Size = new System.Drawing.Size(576, 20);
            this.edtProjectName.TabIndex = 1;
            this.edtProjectName.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Каталог проекта";
            // 
            // edtProjectPath
            // 
            this.edtProjectPath.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edtProjectPath.Location = new System.Drawing.Point(12, 71);
            this.edtProjectPath.Name = "edtProjectPath";
            this.edtProjectPath.ReadOnly = true;
            this.edtProjectPath.Size = new System.Drawing.Size(576, 20);
            this.edtProjectPath.TabIndex = 3;
            this.edtProjectPath.TabStop = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNewDwg,
            this.toolStripSeparator1,
            this.btnAddDwg,
            this.btnOpenDwg,
            this.btnRemoveDwg});
            this.toolStrip1.Location = new System.Drawing.Point(168, 100);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(420, 25);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tbNewDwgName
            // 
            this.tbNewDwgName.Location = new System.Drawing.Point(12, 102);
            this.tbNewDwgName.Name = "tbNewDwgName";
            this.tbNewDwgName.Size = new System.Drawing.Size(150, 20);
            this.tbNewDwgName.TabIndex = 4;
            // 
            // btnNewDwg
            // 
            this.btnNewDwg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnNewDwg.Name = "btnNewDwg";
            this.btnNewDwg.Size = new System.Drawing.Size(96, 22);
            this.btnNewDwg.Text = "Создать чертёж";
            this.btnNewDwg.Click += new System.EventHandler(this.BtnNewDwg_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddDwg
            // 
            this.btnAddDwg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAddDwg.Name = "btnAddDwg";
            this.btnAddDwg.Size = new System.Drawing.Size(64, 22);
            this.btnAddDwg.Text = "Добавить";
            this.btnAddDwg.ToolTipText = "Добавить чертежи в проект";
            this.btnAddDwg.Click += new System.EventHandler(this.BtnAddDwg_Click);
            // 
            // btnOpenDwg
            // 
            this.btnOpenDwg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnOpenDwg.Name = "btnOpenDwg";
            this.btnOpenDwg.Size = new System.Drawing.Size(54, 22);
            this.btnOpenDwg.Text = "Открыть";
            this.btnOpenDwg.ToolTipText = "Открыть выбранные чертежи";
            this.btnOpenDwg.Click += new System.EventHandler(this.BtnOpenDwg_Click);
            // 
            // btnRemoveDwg
            // 
            this.btnRemoveDwg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRemoveDwg.Name = "btnRemoveDwg";
            this.btnRemoveDwg.Size = new System.Drawing.Size(70, 22);
            this.btnRemoveDwg.Text = "Исключить";
            this.btnRemoveDwg.ToolTipText = "Исключить выбранные чертежи из проекта";
            this.btnRemoveDwg.Click += new System.EventHandler(this.BtnRemoveDwg_Click);
            // 
            // dgvDwg
            // 
            this.dgvDwg.AllowUserToAddRows = false;
            this.dgvDwg.AllowUserToDeleteRows = false;
            this.dgvDwg.AllowUserToResizeRows = false;
            this.dgvDwg.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgvDwg.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDwg.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDwg.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNum,
            this.colFileName,
            this.colDrawingRatio,
            this.colPrintRatio,
            this.colScale});
            this.dgvDwg.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnKeystrokeOrF2;
            this.dgvDwg.Location = new System.Drawing.Point(12, 128);
            this.dgvDwg.Name = "dgvDwg";
            this.dgvDwg.RowHeadersVisible = false;
            this.dgvDwg.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDwg.Size = new System.Drawing.Size(576, 250);
            this.dgvDwg.TabIndex = 5;
            this.dgvDwg.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvDwg_CellDoubleClick);
            this.dgvDwg.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvDwg_CellEndEdit);
            this.dgvDwg.SelectionChanged += new System.EventHandler(this.DgvDwg_SelectionChanged);
            // 
            // colNum
            // 
            centerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colNum.DefaultCellStyle = centerStyle;
            this.colNum.HeaderText = "№";
            this.colNum.Name = "colNum";
            this.colNum.ReadOnly = true;
            this.colNum.Width = 40;
            // 
            // colFileName
            // 
            this.colFileName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colFileName.HeaderText = "Чертёж";
            this.colFileName.Name = "colFileName";
            this.colFileName.ReadOnly = true;
            // 
            // colDrawingRatio
            // 
            this.colDrawingRatio.DefaultCellStyle = centerStyle;
            this.colDrawingRatio.HeaderText = "Единицы чертежа";
            this.colDrawingRatio.Name = "colDrawingRatio";
            this.colDrawingRatio.Width = 110;
            // 
            // colPrintRatio
            // 
            this.colPrintRatio.DefaultCellStyle = centerStyle;
            this.colPrintRatio.HeaderText = "Масштаб печати";
            this.colPrintRatio.Name = "colPrintRatio";
            this.colPrintRatio.Width = 110;
            // 
            // colScale
            // 
            this.colScale.DefaultCellStyle = centerStyle;
            this.colScale.HeaderText = "Коэффициент";
            this.colScale.Name = "colScale";
            this.colScale.ReadOnly = true;
            this.colScale.Width = 90;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCloseProject);
            this.panel1.Controls.Add(this.btnOpen);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 386);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 37);
            this.panel1.TabIndex = 6;
            // 
            // btnCloseProject
            // 
            this.btnCloseProject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.btnCloseProject.Location = new System.Drawing.Point(12, 5);
            this.btnCloseProject.Name = "btnCloseProject";
            this.btnCloseProject.Size = new System.Drawing.Size(107, 27);
            this.btnCloseProject.TabIndex = 2;
            this.btnCloseProject.Text = "Закрыть проект";
            this.btnCloseProject.UseVisualStyleBackColor = true;
            this.btnCloseProject.Click += new System.EventHandler(this.BtnCloseProject_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOpen.Location = new System.Drawing.Point(368, 5);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(107, 27);
            this.btnOpen.TabIndex = 0;
            this.btnOpen.Text = "Открыть";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.BtnOpenDwg_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(481, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Закрыть";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmProjectManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 423);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.edtProjectName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.edtProjectPath);
            this.Controls.Add(this.tbNewDwgName);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.dgvDwg);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 350);
            this.Name = "FrmProjectManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Менеджер проекта";
            this.Shown += new System.EventHandler(this.FrmProjectManager_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmProjectManager_KeyDown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwg)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox edtProjectName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox edtProjectPath;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.TextBox tbNewDwgName;
        private System.Windows.Forms.ToolStripButton btnNewDwg;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnAddDwg;
        private System.Windows.Forms.ToolStripButton btnOpenDwg;
        private System.Windows.Forms.ToolStripButton btnRemoveDwg;
        private System.Windows.Forms.DataGridView dgvDwg;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNum;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDrawingRatio;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPrintRatio;
        private System.Windows.Forms.DataGridViewTextBoxColumn colScale;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCloseProject;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnClose;
    }
}
