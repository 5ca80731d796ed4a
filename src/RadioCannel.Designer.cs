namespace TelroVex
{
    partial class RadioCannel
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
            this.dgvUgo = new System.Windows.Forms.DataGridView();
            this.colPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colChannel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colParent1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colParent2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUgo)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvUgo
            // 
            this.dgvUgo.AllowUserToAddRows = false;
            this.dgvUgo.AllowUserToDeleteRows = false;
            this.dgvUgo.AllowUserToResizeRows = false;
            this.dgvUgo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgvUgo.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvUgo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUgo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPosition,
            this.colChannel,
            this.colParent1,
            this.colParent2});
            this.dgvUgo.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvUgo.Location = new System.Drawing.Point(12, 12);
            this.dgvUgo.Name = "dgvUgo";
            this.dgvUgo.RowHeadersVisible = false;
            this.dgvUgo.Size = new System.Drawing.Size(576, 260);
            this.dgvUgo.TabIndex = 0;
            this.dgvUgo.CurrentCellDirtyStateChanged += new System.EventHandler(this.DgvUgo_CurrentCellDirtyStateChanged);
            // 
            // colPosition
            // 
            this.colPosition.HeaderText = "Позиция";
            this.colPosition.Name = "colPosition";
            this.colPosition.ReadOnly = true;
            this.colPosition.Width = 140;
            // 
            // colChannel
            // 
            this.colChannel.HeaderText = "Радиоканал";
            this.colChannel.Name = "colChannel";
            this.colChannel.ReadOnly = true;
            this.colChannel.Width = 100;
            // 
            // colParent1
            // 
            this.colParent1.HeaderText = "Основное ведущее";
            this.colParent1.Name = "colParent1";
            this.colParent1.Width = 160;
            // 
            // colParent2
            // 
            this.colParent2.HeaderText = "Резервное ведущее";
            this.colParent2.Name = "colParent2";
            this.colParent2.Width = 160;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnApply);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 280);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 37);
            this.panel1.TabIndex = 1;
            // 
            // btnApply
            // 
            this.btnApply.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnApply.Location = new System.Drawing.Point(368, 5);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(107, 27);
            this.btnApply.TabIndex = 0;
            this.btnApply.Text = "Применить";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(481, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // RadioCannel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 317);
            this.Controls.Add(this.dgvUgo);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 250);
            this.Name = "RadioCannel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Радиоканал";
            this.Shown += new System.EventHandler(this.RadioCannel_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RadioCannel_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUgo)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgvUgo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPosition;
        private System.Windows.Forms.DataGridViewTextBoxColumn colChannel;
        private System.Windows.Forms.DataGridViewComboBoxColumn colParent1;
        private System.Windows.Forms.DataGridViewComboBoxColumn colParent2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnClose;
    }
}
