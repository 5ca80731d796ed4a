using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelroVex
{
	public partial class FrmProjectClose : Form
	{
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProjectClose));
            this.checkedListBoxDwgs = new System.Windows.Forms.CheckedListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.ProjectCatalog = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ProjectName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkedListBoxDwgs
            // 
            this.checkedListBoxDwgs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBoxDwgs.CheckOnClick = true;
            this.checkedListBoxDwgs.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.checkedListBoxDwgs.FormattingEnabled = true;
            this.checkedListBoxDwgs.Location = new Point(12, 150);
            this.checkedListBoxDwgs.Name = "checkedListBoxDwgs";
            this.checkedListBoxDwgs.Size = new Size(537, 124);
            this.checkedListBoxDwgs.TabIndex = 15;
            this.checkedListBoxDwgs.ItemCheck += new ItemCheckEventHandler(this.CheckedListBoxDwgs_ItemCheck);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 285);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(551, 36);
            this.panel1.TabIndex = 17;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Location = new Point(434, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.BtnClose_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.Location = new Point(321, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(107, 27);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Закрыть проект";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.label1.Location = new Point(9, 102);
            this.label1.Name = "label1";
            this.label1.Size = new Size(187, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Отметьте чертежи для сохранения:";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Dock = DockStyle.None;
            this.toolStrip1.Items.AddRange(new ToolStripItem[]
            {
                this.btnCheckAll,
                this.toolStripSeparator1,
                this.btnUnCheckAll
            });
            this.toolStrip1.Location = new Point(12, 124);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(537, 25);
            this.toolStrip1.TabIndex = 19;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.AutoSize = false;
            this.btnCheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnCheckAll.Image = (Image)resources.GetObject("btnCheckAll.Image");
            this.btnCheckAll.ImageTransparentColor = Color.Magenta;
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new Size(30, 22);
            this.btnCheckAll.Text = "Установить флажки";
            this.btnCheckAll.Click += new EventHandler(this.btnCheckAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // btnUnCheckAll
            // 
            this.btnUnCheckAll.AutoSize = false;
            this.btnUnCheckAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnUnCheckAll.Image = (Image)resources.GetObject("btnUnCheckAll.Image");
            this.btnUnCheckAll.ImageTransparentColor = Color.Magenta;
            this.btnUnCheckAll.Name = "btnUnCheckAll";
            this.btnUnCheckAll.Size = new Size(30, 22);
            this.btnUnCheckAll.Text = "Снять флажки";
            this.btnUnCheckAll.ToolTipText = "Снять флажки";
            this.btnUnCheckAll.Click += new EventHandler(this.btnUnCheckAll_Click);
            // 
            // ProjectCatalog
            // 
            this.ProjectCatalog.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ProjectCatalog.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.ProjectCatalog.Location = new Point(12, 75);
            this.ProjectCatalog.Name = "ProjectCatalog";
            this.ProjectCatalog.ReadOnly = true;
            this.ProjectCatalog.Size = new Size(526, 20);
            this.ProjectCatalog.TabIndex = 23;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.label2.Location = new Point(12, 56);
            this.label2.Name = "label2";
            this.label2.Size = new Size(92, 13);
            this.label2.TabIndex = 22;
            this.label2.Text = "Каталог проекта";
            // 
            // ProjectName
            // 
            this.ProjectName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ProjectName.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.ProjectName.Location = new Point(12, 29);
            this.ProjectName.Name = "ProjectName";
            this.ProjectName.ReadOnly = true;
            this.ProjectName.Size = new Size(526, 20);
            this.ProjectName.TabIndex = 21;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.label3.Location = new Point(12, 10);
            this.label3.Name = "label3";
            this.label3.Size = new Size(73, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Имя проекта";
            // 
            // FrmProjectClose
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(551, 321);
            this.Controls.Add(this.ProjectCatalog);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ProjectName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkedListBoxDwgs);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 350);
            this.Name = "FrmProjectClose";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Сохранение чертежей проекта";
            this.Shown += new EventHandler(this.FrmProjectClose_Shown);
            this.KeyDown += new KeyEventHandler(this.FrmProjectClose_KeyDown);
            this.panel1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
