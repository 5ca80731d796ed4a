using System;
using System.Collections.Generic;

namespace TelroVex
{
    partial class FrmProjectOpen
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCreateProject;
        private System.Windows.Forms.ToolStripButton btnAddProject;
        private System.Windows.Forms.ToolStripButton btnDeleteProject;
        private System.Windows.Forms.ToolStripButton btnOpenProject;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnEditProject;
        private System.Windows.Forms.DataGridView dgvDwg;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProjectOpen));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCreateProject = new System.Windows.Forms.ToolStripButton();
            this.btnAddProject = new System.Windows.Forms.ToolStripButton();
            this.btnEditProject = new System.Windows.Forms.ToolStripButton();
            this.btnDeleteProject = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenProject = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.dgvDwg = new System.Windows.Forms.DataGridView();
            this.Flag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwgName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProjectDir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwg)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCreateProject,
            this.btnAddProject,
            this.btnEditProject,
            this.btnDeleteProject,
            this.toolStripSeparator1,
            this.btnOpenProject});
            this.toolStrip1.Location = new System.Drawing.Point(12, 13);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(554, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnCreateProject
            // 
            this.btnCreateProject.AutoSize = false;
            this.btnCreateProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCreateProject.Image = ((System.Drawing.Image)(resources.GetObject("btnCreateProject.Image")));
            this.btnCreateProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCreateProject.Name = "btnCreateProject";
            this.btnCreateProject.Size = new System.Drawing.Size(30, 22);
            this.btnCreateProject.Text = "Создать новый";
            this.btnCreateProject.Click += new System.EventHandler(this.BtnCreateProject_Click);
            // 
            // btnAddProject
            // 
            this.btnAddProject.AutoSize = false;
            this.btnAddProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddProject.Image = ((System.Drawing.Image)(resources.GetObject("btnAddProject.Image")));
            this.btnAddProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddProject.Name = "btnAddProject";
            this.btnAddProject.Size = new System.Drawing.Size(30, 22);
            this.btnAddProject.Text = "Добавить существующий";
            this.btnAddProject.Click += new System.EventHandler(this.BtnOpenProject_Click);
            // 
            // btnEditProject
            // 
            this.btnEditProject.AutoSize = false;
            this.btnEditProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEditProject.Image = ((System.Drawing.Image)(resources.GetObject("btnEditProject.Image")));
            this.btnEditProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEditProject.Name = "btnEditProject";
            this.btnEditProject.Size = new System.Drawing.Size(30, 22);
            this.btnEditProject.Text = "Изменить";
            this.btnEditProject.Click += new System.EventHandler(this.BtnEditProject_Click);
            // 
            // btnDeleteProject
            // 
            this.btnDeleteProject.AutoSize = false;
            this.btnDeleteProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDeleteProject.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteProject.Image")));
            this.btnDeleteProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeleteProject.Name = "btnDeleteProject";
            this.btnDeleteProject.Size = new System.Drawing.Size(30, 22);
            this.btnDeleteProject.Text = "Удалить";
            this.btnDeleteProject.Click += new System.EventHandler(this.BtnDeleteProject_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenProject
            // 
            this.btnOpenProject.AutoSize = false;
            this.btnOpenProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenProject.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenProject.Image")));
            this.btnOpenProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenProject.Name = "btnOpenProject";
            this.btnOpenProject.Size = new System.Drawing.Size(30, 22);
            this.btnOpenProject.Text = "Открыть";
            this.btnOpenProject.Click += new System.EventHandler(this.BtnOpen_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnOpen);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 300);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(578, 37);
            this.panel1.TabIndex = 3;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(460, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpen.Location = new System.Drawing.Point(344, 5);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(107, 27);
            this.btnOpen.TabIndex = 2;
            this.btnOpen.Text = "Открыть";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.BtnOpen_Click);
            // 
            // dgvDwg
            // 
            this.dgvDwg.AllowUserToAddRows = false;
            this.dgvDwg.AllowUserToDeleteRows = false;
            this.dgvDwg.AllowUserToResizeRows = false;
            this.dgvDwg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDwg.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDwg.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvDwg.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDwg.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDwg.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Flag,
            this.DwgName,
            this.ProjectDir});
            this.dgvDwg.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvDwg.Location = new System.Drawing.Point(13, 41);
            this.dgvDwg.Name = "dgvDwg";
            this.dgvDwg.RowHeadersVisible = false;
            this.dgvDwg.RowHeadersWidth = 20;
            this.dgvDwg.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDwg.Size = new System.Drawing.Size(553, 253);
            this.dgvDwg.TabIndex = 46;
            this.dgvDwg.DoubleClick += new System.EventHandler(this.BtnOpen_Click);
            // 
            // Flag
            // 
            this.Flag.FillWeight = 20.81991F;
            this.Flag.HeaderText = "*";
            this.Flag.Name = "Flag";
            this.Flag.ReadOnly = true;
            this.Flag.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Flag.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DwgName
            // 
            this.DwgName.FillWeight = 81.27756F;
            this.DwgName.HeaderText = "Название";
            this.DwgName.Name = "DwgName";
            this.DwgName.ReadOnly = true;
            // 
            // ProjectDir
            // 
            this.ProjectDir.FillWeight = 171.3373F;
            this.ProjectDir.HeaderText = "Каталог проекта";
            this.ProjectDir.Name = "ProjectDir";
            this.ProjectDir.ReadOnly = true;
            // 
            // FrmProjectOpen
            // 
            this.AcceptButton = this.btnOpen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(578, 337);
            this.Controls.Add(this.dgvDwg);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "FrmProjectOpen";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Менеджер проектов";
            this.Shown += new System.EventHandler(this.FrmProjectOpen_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmProjectOpen_KeyDown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwg)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.DataGridViewTextBoxColumn Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn DwgName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProjectDir;
    }
}
