namespace TelroVex
{
    partial class BigImage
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
            this.Ygo_img = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.Ygo_img)).BeginInit();
            this.SuspendLayout();
            // 
            // Ygo_img
            // 
            this.Ygo_img.BackColor = System.Drawing.Color.White;
            this.Ygo_img.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Ygo_img.Location = new System.Drawing.Point(0, 0);
            this.Ygo_img.Name = "Ygo_img";
            this.Ygo_img.Size = new System.Drawing.Size(200, 200);
            this.Ygo_img.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Ygo_img.TabIndex = 0;
            this.Ygo_img.TabStop = false;
            this.Ygo_img.MouseEnter += new System.EventHandler(this.Ygo_img_MouseEnter);
            this.Ygo_img.MouseLeave += new System.EventHandler(this.Ygo_img_MouseLeave);
            // 
            // BigImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(200, 200);
            this.Controls.Add(this.Ygo_img);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BigImage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BigImage";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.Ygo_img)).EndInit();
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.PictureBox Ygo_img;
    }
}
