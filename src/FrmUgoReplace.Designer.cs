using System;

namespace TelroVex
{
	public partial class FrmUgoReplace
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUgoReplace));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.ListViewDevices = new System.Windows.Forms.ListView();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.большиеИконкиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.маленькиеИконкиToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.списокToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.propertyGrid1 = new PropertyGridExEspace.PropertyGridEx();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorProvider2 = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.splitContainer1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(686, 397);
			this.groupBox1.TabIndex = 34;
			this.groupBox1.TabStop = false;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(3, 16);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panel2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.propertyGrid1);
			this.splitContainer1.Size = new System.Drawing.Size(680, 378);
			this.splitContainer1.SplitterDistance = 255;
			this.splitContainer1.TabIndex = 37;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.ListViewDevices);
			this.panel2.Controls.Add(this.toolStrip1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Margin = new System.Windows.Forms.Padding(2);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(255, 378);
			this.panel2.TabIndex = 8;
			// 
			// ListViewDevices
			// 
			this.ListViewDevices.BackColor = System.Drawing.SystemColors.Window;
			this.ListViewDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ListViewDevices.HideSelection = false;
			this.ListViewDevices.Location = new System.Drawing.Point(0, 27);
			this.ListViewDevices.Name = "ListViewDevices";
			this.ListViewDevices.Size = new System.Drawing.Size(255, 351);
			this.ListViewDevices.TabIndex = 6;
			this.ListViewDevices.UseCompatibleStateImageBehavior = false;
			this.ListViewDevices.View = System.Windows.Forms.View.SmallIcon;
			this.ListViewDevices.SelectedIndexChanged += new System.EventHandler(this.ListViewDevices_SelectedIndexChanged);
			// 
			// toolStrip1
			// 
			this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripDropDownButton1});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(255, 27);
			this.toolStrip1.TabIndex = 8;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(133, 24);
			this.toolStripLabel1.Text = "Выбранные элементы:";
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.большиеИконкиToolStripMenuItem,
            this.маленькиеИконкиToolStripMenuItem1,
            this.списокToolStripMenuItem2});
			this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
			this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new System.Drawing.Size(33, 24);
			this.toolStripDropDownButton1.Text = "Маленькие иконки";
			this.toolStripDropDownButton1.DropDownOpened += new System.EventHandler(this.ToolStripDropDownButton1_DropDownOpened);
			this.toolStripDropDownButton1.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripDropDownButton1_DropDownItemClicked);
			// 
			// большиеИконкиToolStripMenuItem
			// 
			this.большиеИконкиToolStripMenuItem.Name = "большиеИконкиToolStripMenuItem";
			this.большиеИконкиToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
			this.большиеИконкиToolStripMenuItem.Text = "Большие иконки";
			// 
			// маленькиеИконкиToolStripMenuItem1
			// 
			this.маленькиеИконкиToolStripMenuItem1.Name = "маленькиеИконкиToolStripMenuItem1";
			this.маленькиеИконкиToolStripMenuItem1.Size = new System.Drawing.Size(179, 22);
			this.маленькиеИконкиToolStripMenuItem1.Text = "Маленькие иконки";
			// 
			// списокToolStripMenuItem2
			// 
			this.списокToolStripMenuItem2.Name = "списокToolStripMenuItem2";
			this.списокToolStripMenuItem2.Size = new System.Drawing.Size(179, 22);
			this.списокToolStripMenuItem2.Text = "Список";
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.DocCommentDescription.AccessibleName = "";
			this.propertyGrid1.DocCommentDescription.AutoEllipsis = true;
			this.propertyGrid1.DocCommentDescription.Cursor = System.Windows.Forms.Cursors.Default;
			this.propertyGrid1.DocCommentDescription.Location = new System.Drawing.Point(3, 20);
			this.propertyGrid1.DocCommentDescription.Name = "";
			this.propertyGrid1.DocCommentDescription.Size = new System.Drawing.Size(0, 37);
			this.propertyGrid1.DocCommentDescription.TabIndex = 1;
			this.propertyGrid1.DocCommentImage = null;
			// 
			// 
			// 
			this.propertyGrid1.DocCommentTitle.Cursor = System.Windows.Forms.Cursors.Default;
			this.propertyGrid1.DocCommentTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
			this.propertyGrid1.DocCommentTitle.Location = new System.Drawing.Point(3, 3);
			this.propertyGrid1.DocCommentTitle.Name = "";
			this.propertyGrid1.DocCommentTitle.Size = new System.Drawing.Size(0, 15);
			this.propertyGrid1.DocCommentTitle.TabIndex = 0;
			this.propertyGrid1.DocCommentTitle.Text = "New Property";
			this.propertyGrid1.DocCommentTitle.UseMnemonic = false;
			this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid1.DrawFlatToolbar = true;
			this.propertyGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.propertyGrid1.HelpVisible = false;
			this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid1.Margin = new System.Windows.Forms.Padding(2);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.SelectedObject = ((object)(resources.GetObject("propertyGrid1.SelectedObject")));
			this.propertyGrid1.ShowCustomProperties = true;
			this.propertyGrid1.Size = new System.Drawing.Size(421, 378);
			this.propertyGrid1.TabIndex = 39;
			// 
			// 
			// 
			this.propertyGrid1.ToolStrip.AccessibleName = "Панель инструментов";
			this.propertyGrid1.ToolStrip.AllowMerge = false;
			this.propertyGrid1.ToolStrip.AutoSize = false;
			this.propertyGrid1.ToolStrip.CanOverflow = false;
			this.propertyGrid1.ToolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.propertyGrid1.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.propertyGrid1.ToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.propertyGrid1.ToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.propertyGrid1.ToolStrip.Location = new System.Drawing.Point(0, 1);
			this.propertyGrid1.ToolStrip.Name = "";
			this.propertyGrid1.ToolStrip.Padding = new System.Windows.Forms.Padding(2, 0, 1, 0);
			this.propertyGrid1.ToolStrip.Size = new System.Drawing.Size(421, 25);
			this.propertyGrid1.ToolStrip.TabIndex = 1;
			this.propertyGrid1.ToolStrip.TabStop = true;
			this.propertyGrid1.ToolStrip.Text = "PropertyGridToolBar";
			this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid1_PropertyValueChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Controls.Add(this.btnSave);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 397);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(686, 37);
			this.panel1.TabIndex = 33;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.Location = new System.Drawing.Point(567, 5);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(107, 27);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Отмена";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Location = new System.Drawing.Point(454, 5);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(107, 27);
			this.btnSave.TabIndex = 0;
			this.btnSave.Text = "Сохранить";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// errorProvider2
			// 
			this.errorProvider2.ContainerControl = this;
			// 
			// FrmUgoReplace
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(686, 434);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmUgoReplace";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TelroVex - Замена оборудования";
			this.Shown += new System.EventHandler(this.FrmUgoReplace_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmUgoReplace_KeyDown);
			this.groupBox1.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
		private System.Windows.Forms.ToolStripMenuItem большиеИконкиToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem маленькиеИконкиToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem списокToolStripMenuItem2;
		private System.Windows.Forms.ListView ListViewDevices;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.ErrorProvider errorProvider2;
		private PropertyGridExEspace.PropertyGridEx propertyGrid1;
	}
}
