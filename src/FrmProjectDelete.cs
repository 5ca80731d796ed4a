/*
 * Confirmation dialog for deleting a project. The caller sets MessageText, and optionally
 * CheckBoxText, before showing it, and reads IsDelete and DeleteFiles afterwards. The Delete
 * button records both flags and closes the dialog with OK through its DialogResult. Cancel, Escape
 * and Enter close it with IsDelete left false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace TelroVex
{
    public class FrmProjectDelete : Form
    {
        private IContainer components;

        private Panel panel1;
        private Button btnClose;
        private Button btnDelete;
        private CheckBox cbDeleteFiles;
        private PictureBox pictureBox1;
        private Label lblMessageText;
        public bool IsDelete;
        public bool DeleteFiles;
        public string MessageText = "";
        public string CheckBoxText { get => cbDeleteFiles.Text; set => cbDeleteFiles.Text = value; }

        public FrmProjectDelete()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MessageText is copied to the label only here, so changing it after the form is shown has
        /// no effect. Focus starts on Cancel.
        /// </summary>
        private void FrmProjectDelete_Shown(object sender, EventArgs e)
        {
            Icon = TelroVex.Properties.Resources.favicon;
            lblMessageText.Text = MessageText;
            pictureBox1.Image = SystemIcons.Warning.ToBitmap();
            this.btnClose.Focus();
        }

        /// <summary>
        /// DeleteFiles takes the checkbox state only when Delete is clicked.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            this.IsDelete = true;
            this.DeleteFiles = this.cbDeleteFiles.Checked;
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FrmProjectDelete_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
                return;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FrmProjectDelete));
            this.panel1 = new Panel();
            this.btnClose = new Button();
            this.btnDelete = new Button();
            this.cbDeleteFiles = new CheckBox();
            this.pictureBox1 = new PictureBox();
            this.lblMessageText = new Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            this.panel1.Controls.Add((Control)this.btnClose);
            this.panel1.Controls.Add((Control)this.btnDelete);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 99);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(438, 37);
            this.panel1.TabIndex = 25;
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Location = new Point(320, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.BtnClose_Click);
            this.btnDelete.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDelete.DialogResult = DialogResult.OK;
            this.btnDelete.Location = new Point(207, 5);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(107, 27);
            this.btnDelete.TabIndex = 0;
            this.btnDelete.Text = "Удалить";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.BtnSave_Click);
            this.cbDeleteFiles.AutoSize = true;
            this.cbDeleteFiles.Location = new Point(74, 73);
            this.cbDeleteFiles.Name = "cbDeleteFiles";
            this.cbDeleteFiles.Size = new Size(149, 17);
            this.cbDeleteFiles.TabIndex = 26;
            this.cbDeleteFiles.Text = "Удалить проект с диска";
            this.cbDeleteFiles.UseVisualStyleBackColor = true;
            this.pictureBox1.Location = new Point(12, 26);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(50, 50);
            this.pictureBox1.TabIndex = 28;
            this.pictureBox1.TabStop = false;
            this.lblMessageText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMessageText.Location = new Point(71, 26);
            this.lblMessageText.Name = "lblMessageText";
            this.lblMessageText.Size = new Size(353, 43);
            this.lblMessageText.TabIndex = 29;
            this.lblMessageText.Text = "Message";
            this.AcceptButton = (IButtonControl)this.btnClose;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(438, 136);
            this.Controls.Add((Control)this.lblMessageText);
            this.Controls.Add((Control)this.pictureBox1);
            this.Controls.Add((Control)this.cbDeleteFiles);
            this.Controls.Add((Control)this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmProjectDelete";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Удаление проекта";
            this.Shown += new EventHandler(this.FrmProjectDelete_Shown);
            this.KeyDown += new KeyEventHandler(this.FrmProjectDelete_KeyDown);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
