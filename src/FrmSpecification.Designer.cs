using System.Xml;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System;
using System.Collections.Generic;
using BrightIdeasSoftware;
using System.Linq;
using Autodesk.AutoCAD.Windows;

namespace TelroVex
{
    partial class FrmSpecification
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSpecification));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.treeListView1 = new BrightIdeasSoftware.TreeListView();
            this.EquipmentName = new BrightIdeasSoftware.OLVColumn();
            this.Tag = new BrightIdeasSoftware.OLVColumn();
            this.doc_code = new BrightIdeasSoftware.OLVColumn();
            this.Brand = new BrightIdeasSoftware.OLVColumn();
            this.Units = new BrightIdeasSoftware.OLVColumn();
            this.Count = new BrightIdeasSoftware.OLVColumn();
            this.Pound = new BrightIdeasSoftware.OLVColumn();
            this.Comment = new BrightIdeasSoftware.OLVColumn();
            this.Reserve = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnFolderAdd = new System.Windows.Forms.ToolStripButton();
            this.btnItemAdd = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cmbRoundCabel = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.cmbRoundDevice = new System.Windows.Forms.ToolStripComboBox();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnExport);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 427);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1084, 37);
            this.panel1.TabIndex = 38;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(965, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отменить";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExport.Location = new System.Drawing.Point(854, 5);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(107, 27);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Создать";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.BtnExport_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1242F));
            this.tableLayoutPanel1.Controls.Add(this.treeListView1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1084, 427);
            this.tableLayoutPanel1.TabIndex = 41;
            // 
            // treeListView1
            // 
            this.treeListView1.AllColumns.Add(this.EquipmentName);
            this.treeListView1.AllColumns.Add(this.Tag);
            this.treeListView1.AllColumns.Add(this.doc_code);
            this.treeListView1.AllColumns.Add(this.Brand);
            this.treeListView1.AllColumns.Add(this.Units);
            this.treeListView1.AllColumns.Add(this.Count);
            this.treeListView1.AllColumns.Add(this.Pound);
            this.treeListView1.AllColumns.Add(this.Comment);
            this.treeListView1.AllColumns.Add(this.Reserve);
            this.treeListView1.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.DoubleClick;
            this.treeListView1.CellEditUseWholeCell = false;
            this.treeListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.EquipmentName,
            this.Tag,
            this.doc_code,
            this.Brand,
            this.Units,
            this.Count,
            this.Pound,
            this.Comment,
            this.Reserve});
            this.treeListView1.ContextMenuStrip = this.contextMenuStrip1;
            this.treeListView1.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListView1.FullRowSelect = true;
            this.treeListView1.HideSelection = false;
            this.treeListView1.Location = new System.Drawing.Point(3, 28);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.ShowGroups = false;
            this.treeListView1.Size = new System.Drawing.Size(1236, 396);
            this.treeListView1.TabIndex = 44;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.View = System.Windows.Forms.View.Details;
            this.treeListView1.VirtualMode = true;
            // 
            // EquipmentName
            // 
            this.EquipmentName.AspectName = "EquipmentName";
            this.EquipmentName.CellEditUseWholeCell = true;
            this.EquipmentName.Text = "Наименование и техническая характеристика";
            this.EquipmentName.Width = 380;
            // 
            // Tag
            // 
            this.Tag.AspectName = "Tag";
            this.Tag.Text = "Тип, марка, обозначение документа";
            this.Tag.Width = 230;
            // 
            // doc_code
            // 
            this.doc_code.AspectName = "doc_code";
            this.doc_code.CellEditUseWholeCell = true;
            this.doc_code.Text = "Код оборудования";
            this.doc_code.Width = 140;
            // 
            // Brand
            // 
            this.Brand.AspectName = "Brand";
            this.Brand.CellEditUseWholeCell = true;
            this.Brand.Text = "Поставщик";
            this.Brand.Width = 170;
            // 
            // Units
            // 
            this.Units.AspectName = "Units";
            this.Units.CellEditUseWholeCell = true;
            this.Units.Text = "Единица измерения";
            this.Units.Width = 115;
            // 
            // Count
            // 
            this.Count.AspectName = "Count";
            this.Count.CellEditUseWholeCell = true;
            this.Count.Text = "Количество";
            this.Count.Width = 75;
            // 
            // Pound
            // 
            this.Pound.AspectName = "Pound";
            this.Pound.CellEditUseWholeCell = true;
            this.Pound.Text = "Масса единицы";
            this.Pound.Width = 95;
            // 
            // Comment
            // 
            this.Comment.AspectName = "Comment";
            this.Comment.CellEditUseWholeCell = true;
            this.Comment.Text = "Примечание";
            this.Comment.Width = 200;
            // 
            // Reserve
            // 
            this.Reserve.AspectName = "Reserve";
            this.Reserve.CellEditUseWholeCell = true;
            this.Reserve.Text = "Резерв,%";
            this.Reserve.Width = 75;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem5,
            this.toolStripMenuItem4,
            this.toolStripMenuItem6});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(193, 140);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem1.Image")));
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(192, 26);
            this.toolStripMenuItem1.Text = "Добавить категорию";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.BtnFolderAdd_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem2.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(192, 26);
            this.toolStripMenuItem2.Text = "Добавить элемент";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.BtnItemAdd_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem3.Image")));
            this.toolStripMenuItem3.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(192, 26);
            this.toolStripMenuItem3.Text = "Удалить";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(189, 6);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem4.Image")));
            this.toolStripMenuItem4.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(192, 26);
            this.toolStripMenuItem4.Text = "Переместить вверх";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.BtnUp_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem6.Image")));
            this.toolStripMenuItem6.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(192, 26);
            this.toolStripMenuItem6.Text = "Переместить вниз";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.BtnDown_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFolderAdd,
            this.btnItemAdd,
            this.btnDelete,
            toolStripButton1,
            this.toolStripSeparator1,
            this.btnUp,
            this.btnDown,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.cmbRoundCabel,
            this.toolStripSeparator3,
            this.toolStripLabel2,
            this.cmbRoundDevice});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1242, 25);
            this.toolStrip1.TabIndex = 43;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnFolderAdd
            // 
            this.btnFolderAdd.AutoSize = false;
            this.btnFolderAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFolderAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnFolderAdd.Image")));
            this.btnFolderAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFolderAdd.Name = "btnFolderAdd";
            this.btnFolderAdd.Size = new System.Drawing.Size(30, 22);
            this.btnFolderAdd.Text = "Добавить категорию";
            this.btnFolderAdd.Click += new System.EventHandler(this.BtnFolderAdd_Click);
            // 
            // btnItemAdd
            // 
            this.btnItemAdd.AutoSize = false;
            this.btnItemAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnItemAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnItemAdd.Image")));
            this.btnItemAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnItemAdd.Name = "btnItemAdd";
            this.btnItemAdd.Size = new System.Drawing.Size(30, 22);
            this.btnItemAdd.Text = "Добавить элемент";
            this.btnItemAdd.Click += new System.EventHandler(this.BtnItemAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.AutoSize = false;
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(30, 22);
            this.btnDelete.Text = "Удалить";
            this.btnDelete.ToolTipText = "Удалить";
            this.btnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // toolStripButton1
            // 
            toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButton1.Image = global::TelroVex.Properties.Resources.UGOAdd;
            toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Size = new System.Drawing.Size(24, 22);
            toolStripButton1.Text = "Добавить из списка";
            toolStripButton1.Click += new System.EventHandler(this.btnAdditionAdd_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUp
            // 
            this.btnUp.AutoSize = false;
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(30, 22);
            this.btnUp.Text = "Переместить вверх";
            this.btnUp.ToolTipText = "Переместить вверх";
            this.btnUp.Click += new System.EventHandler(this.BtnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.AutoSize = false;
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(30, 22);
            this.btnDown.Text = "Переместить вниз";
            this.btnDown.Click += new System.EventHandler(this.BtnDown_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(166, 22);
            this.toolStripLabel1.Text = "Округление длины кабелей: ";
            // 
            // cmbRoundCabel
            // 
            this.cmbRoundCabel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoundCabel.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.cmbRoundCabel.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.cmbRoundCabel.Items.AddRange(new object[] {
            "0.001",
            "0.01",
            "0.1",
            "1",
            "10",
            "100",
            "1000"});
            this.cmbRoundCabel.Name = "cmbRoundCabel";
            this.cmbRoundCabel.Size = new System.Drawing.Size(150, 25);
            this.cmbRoundCabel.SelectedIndexChanged += new System.EventHandler(this.cmbRoundCabel_SelectedIndexChanged);
            this.cmbRoundCabel.Leave += new System.EventHandler(this.cmbRoundCabel_Leave);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(200, 22);
            this.toolStripLabel2.Text = "Округление количества устройств:";
            // 
            // cmbRoundDevice
            // 
            this.cmbRoundDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoundDevice.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.cmbRoundDevice.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.cmbRoundDevice.Items.AddRange(new object[] {
            "1",
            "10",
            "100",
            "1000"});
            this.cmbRoundDevice.Name = "cmbRoundDevice";
            this.cmbRoundDevice.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmbRoundDevice.Size = new System.Drawing.Size(150, 25);
            this.cmbRoundDevice.SelectedIndexChanged += new System.EventHandler(this.cmbRoundDevice_SelectedIndexChanged);
            this.cmbRoundDevice.Leave += new System.EventHandler(this.cmbRoundDevice_Leave);
            // 
            // FrmSpecification
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1084, 464);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(699, 499);
            this.Name = "FrmSpecification";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Спецификация";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmSpecification_FormClosing);
            this.Shown += new System.EventHandler(this.FrmSpecification_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmSpecification_KeyDown);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        private Panel panel1;
        private Button btnClose;
        private Button btnExport;
        private TableLayoutPanel tableLayoutPanel1;
        private ToolStrip toolStrip1;
        private ToolStripButton btnFolderAdd;
        private ToolStripButton btnItemAdd;
        private ToolStripButton btnDelete;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem4;
        private TreeListView treeListView1;
        private OLVColumn EquipmentName;
        private OLVColumn doc_code;
        private OLVColumn Brand;
        private OLVColumn Units;
        private OLVColumn Count;
        private OLVColumn Pound;
        private OLVColumn Comment;
        private OLVColumn Reserve;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem6;
        public int FormType;
        public int FormatType;
        public int SearchType = 1;
        public List<SearchResultRecord> SearchList = new List<SearchResultRecord>();
        private XmlDocument docxml = new XmlDocument();
        private List<SpecificationLine> data;
        private List<SpecificationLine> EquipmentTopNodes = new List<SpecificationLine>();

        private List<UGO> DevicesInProject = new List<UGO>();
        private List<Segment> SegmentList = new List<Segment>();
        private List<Cabel> CabelList = new List<Cabel>();
        private List<EquipmentByContainer> EquipmentByContainer;
        private OLVColumn Tag;
        private ToolStripButton toolStripButton1;
        private ToolStripComboBox cmbRoundDevice;
        private ToolStripComboBox cmbRoundCabel;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel toolStripLabel1;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripLabel toolStripLabel2;
    }
}
