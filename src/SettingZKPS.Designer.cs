namespace TelroVex
{
    partial class SettingZKPS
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
            this.dgvZKPS = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHatch = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colAngle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAlgorithm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvZKPS)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvZKPS
            // 
            this.dgvZKPS.AllowUserToAddRows = false;
            this.dgvZKPS.AllowUserToDeleteRows = false;
            this.dgvZKPS.AllowUserToResizeRows = false;
            this.dgvZKPS.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgvZKPS.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvZKPS.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvZKPS.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colCount,
            this.colHatch,
            this.colAngle,
            this.colColor,
            this.colAlgorithm});
            this.dgvZKPS.Location = new System.Drawing.Point(12, 12);
            this.dgvZKPS.MultiSelect = false;
            this.dgvZKPS.Name = "dgvZKPS";
            this.dgvZKPS.RowHeadersVisible = false;
            this.dgvZKPS.Size = new System.Drawing.Size(616, 280);
            this.dgvZKPS.TabIndex = 0;
            this.dgvZKPS.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvZKPS_CellDoubleClick);
            this.dgvZKPS.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DgvZKPS_CellFormatting);
            this.dgvZKPS.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DgvZKPS_DataError);
            // 
            // colName
            // 
            this.colName.HeaderText = "ЗКПС";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.Width = 140;
            // 
            // colCount
            // 
            this.colCount.HeaderText = "Устройств";
            this.colCount.Name = "colCount";
            this.colCount.ReadOnly = true;
            this.colCount.Width = 70;
            // 
            // colHatch
            // 
            this.colHatch.HeaderText = "Штриховка";
            this.colHatch.Name = "colHatch";
            this.colHatch.Width = 100;
            // 
            // colAngle
            // 
            this.colAngle.HeaderText = "Угол";
            this.colAngle.Name = "colAngle";
            this.colAngle.Width = 60;
            // 
            // colColor
            // 
            this.colColor.HeaderText = "Цвет";
            this.colColor.Name = "colColor";
            this.colColor.ToolTipText = "Номер цвета; двойной щелчок - выбор из палитры";
            this.colColor.Width = 60;
            // 
            // colAlgorithm
            // 
            this.colAlgorithm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colAlgorithm.HeaderText = "Алгоритм";
            this.colAlgorithm.Name = "colAlgorithm";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnDelete);
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 300);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(640, 37);
            this.panel1.TabIndex = 1;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.btnDelete.Location = new System.Drawing.Point(12, 5);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(107, 27);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Удалить ЗКПС";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSave.Location = new System.Drawing.Point(408, 5);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(107, 27);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Сохранить";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(521, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // SettingZKPS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 337);
            this.Controls.Add(this.dgvZKPS);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 250);
            this.Name = "SettingZKPS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Настройки ЗКПС";
            this.Shown += new System.EventHandler(this.SettingZKPS_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingZKPS_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvZKPS)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgvZKPS;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCount;
        private System.Windows.Forms.DataGridViewComboBoxColumn colHatch;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAngle;
        private System.Windows.Forms.DataGridViewTextBoxColumn colColor;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAlgorithm;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
    }
}
