namespace TelroVex
{
    partial class FrmColorSelect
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
            this.pnlPalette = new System.Windows.Forms.Panel();
            this.lblColor = new System.Windows.Forms.Label();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.btnByLayer = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPalette
            // 
            this.pnlPalette.Location = new System.Drawing.Point(12, 12);
            this.pnlPalette.Name = "pnlPalette";
            this.pnlPalette.Size = new System.Drawing.Size(384, 224);
            this.pnlPalette.TabIndex = 0;
            this.pnlPalette.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlPalette_Paint);
            this.pnlPalette.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PnlPalette_MouseClick);
            this.pnlPalette.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.PnlPalette_MouseDoubleClick);
            // 
            // lblColor
            // 
            this.lblColor.AutoSize = true;
            this.lblColor.Location = new System.Drawing.Point(12, 246);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(35, 13);
            this.lblColor.TabIndex = 1;
            this.lblColor.Text = "Цвет:";
            // 
            // pnlPreview
            // 
            this.pnlPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlPreview.Location = new System.Drawing.Point(90, 241);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(60, 22);
            this.pnlPreview.TabIndex = 2;
            // 
            // btnByLayer
            // 
            this.btnByLayer.Location = new System.Drawing.Point(289, 239);
            this.btnByLayer.Name = "btnByLayer";
            this.btnByLayer.Size = new System.Drawing.Size(107, 27);
            this.btnByLayer.TabIndex = 3;
            this.btnByLayer.Text = "По слою";
            this.btnByLayer.UseVisualStyleBackColor = true;
            this.btnByLayer.Visible = false;
            this.btnByLayer.Click += new System.EventHandler(this.BtnByLayer_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 274);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(408, 37);
            this.panel1.TabIndex = 4;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.Location = new System.Drawing.Point(176, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(107, 27);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(289, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmColorSelect
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 311);
            this.Controls.Add(this.pnlPalette);
            this.Controls.Add(this.lblColor);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.btnByLayer);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmColorSelect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Выбор цвета";
            this.Shown += new System.EventHandler(this.FrmColorSelect_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmColorSelect_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel pnlPalette;
        private System.Windows.Forms.Label lblColor;
        private System.Windows.Forms.Panel pnlPreview;
        private System.Windows.Forms.Button btnByLayer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnClose;
    }
}
