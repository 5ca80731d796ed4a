namespace TelroVex
{
    partial class FrmLineEdit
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLineEdit));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgvCabList = new System.Windows.Forms.DataGridView();
            this.Flag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NameLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CabelDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button = new System.Windows.Forms.DataGridViewButtonColumn();
            this.LineType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineObjectId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.cmbRegion = new System.Windows.Forms.ComboBox();
            this.lblPositionName = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnCabelAdd = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dgvCabList);
            this.groupBox1.Controls.Add(this.toolStrip1);
            this.groupBox1.Location = new System.Drawing.Point(12, 41);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(673, 270);
            this.groupBox1.TabIndex = 45;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Выбранные кабели";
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
            this.LineName,
            this.CabelDescription,
            this.button,
            this.LineType,
            this.Layer,
            this.LineObjectId});
            this.dgvCabList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCabList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvCabList.Location = new System.Drawing.Point(3, 41);
            this.dgvCabList.Name = "dgvCabList";
            this.dgvCabList.RowHeadersVisible = false;
            this.dgvCabList.RowHeadersWidth = 20;
            this.dgvCabList.Size = new System.Drawing.Size(667, 226);
            this.dgvCabList.TabIndex = 3;
            this.dgvCabList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCabList_CellClick);
            this.dgvCabList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvCabList_CellContentClick);
            // 
            // Flag
            // 
            this.Flag.FalseValue = "0";
            this.Flag.FillWeight = 18.93891F;
            this.Flag.HeaderText = "";
            this.Flag.MinimumWidth = 6;
            this.Flag.Name = "Flag";
            this.Flag.TrueValue = "1";
            // 
            // NameLC
            // 
            this.NameLC.FillWeight = 118.0525F;
            this.NameLC.HeaderText = "Маркировка";
            this.NameLC.MinimumWidth = 6;
            this.NameLC.Name = "NameLC";
            this.NameLC.ReadOnly = true;
            // 
            // LineName
            // 
            this.LineName.FillWeight = 118.0525F;
            this.LineName.HeaderText = "Тип линии связи";
            this.LineName.MinimumWidth = 6;
            this.LineName.Name = "LineName";
            this.LineName.ReadOnly = true;
            // 
            // CabelDescription
            // 
            this.CabelDescription.FillWeight = 118.0525F;
            this.CabelDescription.HeaderText = "Описание кабеля";
            this.CabelDescription.MinimumWidth = 6;
            this.CabelDescription.Name = "CabelDescription";
            this.CabelDescription.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.CabelDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // button
            // 
            this.button.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.button.FillWeight = 10F;
            this.button.HeaderText = "";
            this.button.MinimumWidth = 6;
            this.button.Name = "button";
            this.button.Width = 20;
            // 
            // LineType
            // 
            this.LineType.HeaderText = "Тип линии";
            this.LineType.MinimumWidth = 6;
            this.LineType.Name = "LineType";
            this.LineType.Visible = false;
            // 
            // Layer
            // 
            this.Layer.HeaderText = "Слой";
            this.Layer.MinimumWidth = 6;
            this.Layer.Name = "Layer";
            this.Layer.Visible = false;
            // 
            // LineObjectId
            // 
            this.LineObjectId.HeaderText = "Id";
            this.LineObjectId.Name = "LineObjectId";
            this.LineObjectId.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCheckAll,
            this.toolStripSeparator1,
            this.btnUnCheckAll});
            this.toolStrip1.Location = new System.Drawing.Point(3, 16);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(667, 25);
            this.toolStrip1.TabIndex = 20;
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
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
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
            this.btnUnCheckAll.Click += new System.EventHandler(this.btnUnCheckAll_Click);
            // 
            // cmbRegion
            // 
            this.cmbRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRegion.FormattingEnabled = true;
            this.cmbRegion.Items.AddRange(new object[] {
            "Сегмент линии",
            "Вся линия связи"});
            this.cmbRegion.Location = new System.Drawing.Point(118, 14);
            this.cmbRegion.Name = "cmbRegion";
            this.cmbRegion.Size = new System.Drawing.Size(198, 21);
            this.cmbRegion.TabIndex = 42;
            // 
            // lblPositionName
            // 
            this.lblPositionName.AutoSize = true;
            this.lblPositionName.Location = new System.Drawing.Point(12, 17);
            this.lblPositionName.Name = "lblPositionName";
            this.lblPositionName.Size = new System.Drawing.Size(100, 13);
            this.lblPositionName.TabIndex = 41;
            this.lblPositionName.Text = "Область действия";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnDelete);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnEdit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 312);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(697, 36);
            this.panel1.TabIndex = 36;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(350, 5);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(107, 27);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Удалить";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(576, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEdit.Enabled = false;
            this.btnEdit.Location = new System.Drawing.Point(463, 5);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(107, 27);
            this.btnEdit.TabIndex = 0;
            this.btnEdit.Text = "Сохранить";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnCabelAdd
            // 
            this.btnCabelAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCabelAdd.Location = new System.Drawing.Point(545, 13);
            this.btnCabelAdd.Name = "btnCabelAdd";
            this.btnCabelAdd.Size = new System.Drawing.Size(141, 23);
            this.btnCabelAdd.TabIndex = 46;
            this.btnCabelAdd.Text = "Добавить марку кабеля";
            this.btnCabelAdd.UseVisualStyleBackColor = true;
            this.btnCabelAdd.Visible = false;
            this.btnCabelAdd.Click += new System.EventHandler(this.BtnCabelAdd_Click);
            // 
            // FrmLineEdit
            // 
            this.AcceptButton = this.btnEdit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(697, 348);
            this.Controls.Add(this.btnCabelAdd);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cmbRegion);
            this.Controls.Add(this.lblPositionName);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 299);
            this.Name = "FrmLineEdit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Редактирование кабеля";
            this.Load += new System.EventHandler(this.FrmCabelEdit_Load);
            this.Shown += new System.EventHandler(this.FrmCabelEdit_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmCabelEdit_KeyDown);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cmbRegion;
        private System.Windows.Forms.Label lblPositionName;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnCabelAdd;
        private System.Windows.Forms.DataGridView dgvCabList;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCheckAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnUnCheckAll;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameLC;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineName;
        private System.Windows.Forms.DataGridViewTextBoxColumn CabelDescription;
        private System.Windows.Forms.DataGridViewButtonColumn button;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Layer;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineObjectId;
        private System.Windows.Forms.Button btnDelete;
    }
}
