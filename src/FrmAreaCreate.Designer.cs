namespace TelroVex
{
    partial class FrmAreaCreate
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAreaCreate));
            this.label1 = new System.Windows.Forms.Label();
            this.edtAreaName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbSelectType = new System.Windows.Forms.ComboBox();
            this.btnSelectArea = new System.Windows.Forms.Button();
            this.listArea = new System.Windows.Forms.CheckedListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnChangeName = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.tbCheckAll = new System.Windows.Forms.ToolStripButton();
            this.tbUncheckAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbChangeName = new System.Windows.Forms.ToolStripButton();
            this.tbDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Название области:";
            // 
            // edtAreaName
            // 
            this.edtAreaName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtAreaName.Location = new System.Drawing.Point(120, 11);
            this.edtAreaName.Name = "edtAreaName";
            this.edtAreaName.Size = new System.Drawing.Size(404, 20);
            this.edtAreaName.TabIndex = 1;
            this.edtAreaName.TextChanged += new System.EventHandler(this.EdtAreaName_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Способ указания:";
            // 
            // cmbSelectType
            // 
            this.cmbSelectType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSelectType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectType.FormattingEnabled = true;
            this.cmbSelectType.Items.AddRange(new object[] {
            "Рамка",
            "Замкнутая полилиния"});
            this.cmbSelectType.Location = new System.Drawing.Point(120, 43);
            this.cmbSelectType.Name = "cmbSelectType";
            this.cmbSelectType.Size = new System.Drawing.Size(404, 21);
            this.cmbSelectType.TabIndex = 3;
            // 
            // btnSelectArea
            // 
            this.btnSelectArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectArea.Enabled = false;
            this.btnSelectArea.Location = new System.Drawing.Point(304, 4);
            this.btnSelectArea.Name = "btnSelectArea";
            this.btnSelectArea.Size = new System.Drawing.Size(107, 27);
            this.btnSelectArea.TabIndex = 4;
            this.btnSelectArea.Text = "Создать";
            this.btnSelectArea.UseVisualStyleBackColor = true;
            this.btnSelectArea.Click += new System.EventHandler(this.BtnSelectArea_Click);
            // 
            // listArea
            // 
            this.listArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listArea.CheckOnClick = true;
            this.listArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listArea.FormattingEnabled = true;
            this.listArea.Location = new System.Drawing.Point(6, 46);
            this.listArea.Name = "listArea";
            this.listArea.Size = new System.Drawing.Size(381, 199);
            this.listArea.TabIndex = 15;
            this.listArea.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListArea_ItemCheck);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnSelectArea);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 335);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(537, 37);
            this.panel1.TabIndex = 37;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(418, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(396, 52);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(107, 27);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Удалить";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // btnChangeName
            // 
            this.btnChangeName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChangeName.Enabled = false;
            this.btnChangeName.Location = new System.Drawing.Point(396, 19);
            this.btnChangeName.Name = "btnChangeName";
            this.btnChangeName.Size = new System.Drawing.Size(107, 27);
            this.btnChangeName.TabIndex = 0;
            this.btnChangeName.Text = "Переименовать";
            this.btnChangeName.UseVisualStyleBackColor = true;
            this.btnChangeName.Click += new System.EventHandler(this.BtnChangeName_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.toolStrip2);
            this.groupBox1.Controls.Add(this.listArea);
            this.groupBox1.Controls.Add(this.btnDelete);
            this.groupBox1.Controls.Add(this.btnChangeName);
            this.groupBox1.Location = new System.Drawing.Point(12, 70);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(512, 254);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.toolStrip2.AutoSize = false;
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbCheckAll,
            this.tbUncheckAll,
            this.toolStripSeparator1,
            this.tbChangeName,
            this.tbDelete,
            this.toolStripSeparator2});
            this.toolStrip2.Location = new System.Drawing.Point(6, 17);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(381, 25);
            this.toolStrip2.TabIndex = 46;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // tbCheckAll
            // 
            this.tbCheckAll.AutoSize = false;
            this.tbCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("tbCheckAll.Image")));
            this.tbCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbCheckAll.Name = "tbCheckAll";
            this.tbCheckAll.Size = new System.Drawing.Size(30, 22);
            this.tbCheckAll.Text = "Установить флажки";
            this.tbCheckAll.Click += new System.EventHandler(this.BtnCheckAll_Click);
            // 
            // tbUncheckAll
            // 
            this.tbUncheckAll.AutoSize = false;
            this.tbUncheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbUncheckAll.Image = ((System.Drawing.Image)(resources.GetObject("tbUncheckAll.Image")));
            this.tbUncheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbUncheckAll.Name = "tbUncheckAll";
            this.tbUncheckAll.Size = new System.Drawing.Size(30, 22);
            this.tbUncheckAll.Text = "Снять флажки";
            this.tbUncheckAll.Click += new System.EventHandler(this.BtnUnCheckAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tbChangeName
            // 
            this.tbChangeName.AutoSize = false;
            this.tbChangeName.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbChangeName.Image = ((System.Drawing.Image)(resources.GetObject("tbChangeName.Image")));
            this.tbChangeName.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbChangeName.Name = "tbChangeName";
            this.tbChangeName.Size = new System.Drawing.Size(30, 22);
            this.tbChangeName.Text = "Изменить";
            this.tbChangeName.Click += new System.EventHandler(this.BtnChangeName_Click);
            // 
            // tbDelete
            // 
            this.tbDelete.AutoSize = false;
            this.tbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbDelete.Enabled = false;
            this.tbDelete.Image = ((System.Drawing.Image)(resources.GetObject("tbDelete.Image")));
            this.tbDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbDelete.Name = "tbDelete";
            this.tbDelete.Size = new System.Drawing.Size(30, 22);
            this.tbDelete.Text = "Удалить";
            this.tbDelete.ToolTipText = "Удалить";
            this.tbDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // FrmAreaCreate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 372);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cmbSelectType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.edtAreaName);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 350);
            this.Name = "FrmAreaCreate";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Области";
            this.Shown += new System.EventHandler(this.FrmArea_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmArea_KeyDown);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox edtAreaName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbSelectType;
        private System.Windows.Forms.Button btnSelectArea;
        private System.Windows.Forms.CheckedListBox listArea;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnChangeName;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton tbCheckAll;
        private System.Windows.Forms.ToolStripButton tbUncheckAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tbChangeName;
        private System.Windows.Forms.ToolStripButton tbDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
