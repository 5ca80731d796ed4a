namespace TelroVex
{
    partial class FrmFloorCreate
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
            this.label1 = new System.Windows.Forms.Label();
            this.edtHouseName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nudFloorNumber = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.edtFloorHeight = new System.Windows.Forms.TextBox();
            this.lblExists = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.listFloors = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudFloorNumber)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Здание (корпус):";
            // 
            // edtHouseName
            // 
            this.edtHouseName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edtHouseName.Location = new System.Drawing.Point(12, 27);
            this.edtHouseName.Name = "edtHouseName";
            this.edtHouseName.Size = new System.Drawing.Size(316, 20);
            this.edtHouseName.TabIndex = 1;
            this.edtHouseName.TextChanged += new System.EventHandler(this.EdtHouseName_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Номер этажа:";
            // 
            // nudFloorNumber
            // 
            this.nudFloorNumber.Location = new System.Drawing.Point(12, 73);
            this.nudFloorNumber.Maximum = new decimal(new int[] { 300, 0, 0, 0 });
            this.nudFloorNumber.Minimum = new decimal(new int[] { 10, 0, 0, -2147483648 });
            this.nudFloorNumber.Name = "nudFloorNumber";
            this.nudFloorNumber.Size = new System.Drawing.Size(100, 20);
            this.nudFloorNumber.TabIndex = 3;
            this.nudFloorNumber.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFloorNumber.ValueChanged += new System.EventHandler(this.NudFloorNumber_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(140, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Высота этажа, м:";
            // 
            // edtFloorHeight
            // 
            this.edtFloorHeight.Location = new System.Drawing.Point(140, 73);
            this.edtFloorHeight.Name = "edtFloorHeight";
            this.edtFloorHeight.Size = new System.Drawing.Size(100, 20);
            this.edtFloorHeight.TabIndex = 5;
            this.edtFloorHeight.Text = "3";
            this.edtFloorHeight.TextChanged += new System.EventHandler(this.EdtFloorHeight_TextChanged);
            // 
            // lblExists
            // 
            this.lblExists.AutoSize = true;
            this.lblExists.ForeColor = System.Drawing.Color.Red;
            this.lblExists.Location = new System.Drawing.Point(12, 100);
            this.lblExists.Name = "lblExists";
            this.lblExists.Size = new System.Drawing.Size(150, 13);
            this.lblExists.TabIndex = 6;
            this.lblExists.Text = "Такой этаж уже есть в проекте";
            this.lblExists.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 122);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(108, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Этажи в проекте:";
            // 
            // listFloors
            // 
            this.listFloors.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listFloors.FormattingEnabled = true;
            this.listFloors.Location = new System.Drawing.Point(12, 139);
            this.listFloors.Name = "listFloors";
            this.listFloors.Size = new System.Drawing.Size(316, 134);
            this.listFloors.Sorted = true;
            this.listFloors.TabIndex = 8;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCreate);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 283);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(340, 37);
            this.panel1.TabIndex = 9;
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCreate.Location = new System.Drawing.Point(108, 5);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(107, 27);
            this.btnCreate.TabIndex = 0;
            this.btnCreate.Text = "Создать";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.BtnCreate_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(221, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmFloorCreate
            // 
            this.AcceptButton = this.btnCreate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 320);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.edtHouseName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nudFloorNumber);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.edtFloorHeight);
            this.Controls.Add(this.lblExists);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.listFloors);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "FrmFloorCreate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Этажи";
            this.Shown += new System.EventHandler(this.FrmFloorCreate_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmFloorCreate_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.nudFloorNumber)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox edtHouseName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nudFloorNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox edtFloorHeight;
        private System.Windows.Forms.Label lblExists;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListBox listFloors;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnClose;
    }
}
