/*
 * Builds the form's layout: a toolbar with check-all and uncheck-all buttons, a grid with one
 * checkbox column and twelve text columns (nine of them hidden), and a bottom panel with Draw and
 * Cancel buttons. Draw starts disabled and is the accept button. KeyPreview lets the form see
 * Escape before the grid does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using XmlUtils = TelroVex.XmlUtils;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace TelroVex
{
    partial class FrmLineContinue
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless a designer component was added, so this check avoids
            // calling Dispose on null.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLineContinue));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDraw = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.btnUnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.dgvCabList = new System.Windows.Forms.DataGridView();
            this.Flag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NameLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CabelDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FirstNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SecondNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwgID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StrHandle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cabel_ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnDraw);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 293);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(589, 37);
            this.panel1.TabIndex = 36;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(468, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnDraw
            // 
            this.btnDraw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDraw.Enabled = false;
            this.btnDraw.Location = new System.Drawing.Point(355, 5);
            this.btnDraw.Name = "btnDraw";
            this.btnDraw.Size = new System.Drawing.Size(107, 27);
            this.btnDraw.TabIndex = 0;
            this.btnDraw.Text = "Чертить";
            this.btnDraw.UseVisualStyleBackColor = true;
            this.btnDraw.Click += new System.EventHandler(this.BtnDraw_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCheckAll,
            this.btnUnCheckAll,
            this.toolStripSeparator1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(589, 25);
            this.toolStrip1.TabIndex = 38;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.AutoSize = false;
            this.btnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("btnCheckAll.Image")));
            this.btnCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(30, 22);
            this.btnCheckAll.Text = "Установить флажки";
            this.btnCheckAll.Click += new System.EventHandler(this.BtnCheckAll_Click);
            // 
            // btnUnCheckAll
            // 
            this.btnUnCheckAll.AutoSize = false;
            this.btnUnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUnCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("btnUnCheckAll.Image")));
            this.btnUnCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUnCheckAll.Name = "btnUnCheckAll";
            this.btnUnCheckAll.Size = new System.Drawing.Size(30, 22);
            this.btnUnCheckAll.Text = "Снять флажки";
            this.btnUnCheckAll.ToolTipText = "Снять флажки";
            this.btnUnCheckAll.Click += new System.EventHandler(this.BtnUnCheckAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // dgvCabList
            // 
            this.dgvCabList.AllowUserToAddRows = false;
            this.dgvCabList.AllowUserToDeleteRows = false;
            this.dgvCabList.AllowUserToResizeRows = false;
            this.dgvCabList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvCabList.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvCabList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCabList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Flag,
            this.NameLC,
            this.LineName,
            this.CabelDescription,
            this.LineType,
            this.Layer,
            this.Path,
            this.FirstNumber,
            this.SecondNumber,
            this.ID,
            this.DwgID,
            this.StrHandle,
            this.Cabel_ID});
            this.dgvCabList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCabList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvCabList.Location = new System.Drawing.Point(0, 25);
            this.dgvCabList.Name = "dgvCabList";
            this.dgvCabList.RowHeadersWidth = 20;
            this.dgvCabList.Size = new System.Drawing.Size(589, 268);
            this.dgvCabList.TabIndex = 39;
            this.dgvCabList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvCabList_CellContentClick);
            this.dgvCabList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvCabList_CellValueChanged);
            //
            // Flag
            // 
            this.Flag.FillWeight = 24.36548F;
            this.Flag.HeaderText = "*";
            this.Flag.Name = "Flag";
            // 
            // NameLC
            // 
            this.NameLC.FillWeight = 80.3903F;
            this.NameLC.HeaderText = "Маркировка";
            this.NameLC.Name = "NameLC";
            this.NameLC.ReadOnly = true;
            // 
            // LineName
            // 
            this.LineName.FillWeight = 100.2471F;
            this.LineName.HeaderText = "Тип линии связи";
            this.LineName.Name = "LineName";
            this.LineName.ReadOnly = true;
            // 
            // CabelDescription
            // 
            this.CabelDescription.FillWeight = 194.9971F;
            this.CabelDescription.HeaderText = "Описание кабеля";
            this.CabelDescription.Name = "CabelDescription";
            this.CabelDescription.ReadOnly = true;
            this.CabelDescription.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.CabelDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // LineType
            // 
            this.LineType.HeaderText = "Тип линии";
            this.LineType.Name = "LineType";
            this.LineType.ReadOnly = true;
            this.LineType.Visible = false;
            // 
            // Layer
            // 
            this.Layer.HeaderText = "Слой";
            this.Layer.Name = "Layer";
            this.Layer.ReadOnly = true;
            this.Layer.Visible = false;
            // 
            // Path
            // 
            this.Path.HeaderText = "Путь";
            this.Path.Name = "Path";
            this.Path.Visible = false;
            // 
            // FirstNumber
            // 
            this.FirstNumber.HeaderText = "Номер ведущего УГО";
            this.FirstNumber.Name = "FirstNumber";
            this.FirstNumber.Visible = false;
            // 
            // SecondNumber
            // 
            this.SecondNumber.HeaderText = "Номер линии";
            this.SecondNumber.Name = "SecondNumber";
            this.SecondNumber.Visible = false;
            // 
            // ID
            // 
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Visible = false;
            // 
            // DwgID
            // 
            this.DwgID.HeaderText = "DwgID";
            this.DwgID.Name = "DwgID";
            this.DwgID.ReadOnly = true;
            this.DwgID.Visible = false;
            // 
            // StrHandle
            // 
            this.StrHandle.HeaderText = "StrHandle";
            this.StrHandle.Name = "StrHandle";
            this.StrHandle.ReadOnly = true;
            this.StrHandle.Visible = false;
            // 
            // Cabel_ID
            // 
            this.Cabel_ID.HeaderText = "Cabel_ID";
            this.Cabel_ID.Name = "Cabel_ID";
            this.Cabel_ID.ReadOnly = true;
            this.Cabel_ID.Visible = false;
            // 
            // FrmLineContinue
            // 
            this.AcceptButton = this.btnDraw;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 330);
            this.Controls.Add(this.dgvCabList);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 300);
            this.Name = "FrmLineContinue";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Отведение кабеля";
            this.Shown += new System.EventHandler(this.FrmCabelContinue_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmCabelContinue_KeyDown);
            this.panel1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnDraw;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCheckAll;
        private System.Windows.Forms.ToolStripButton btnUnCheckAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Rows.Add in the Shown handler passes thirteen values by position, so this column order
        /// must match that array, while other handlers find cells by each column's Name.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvCabList;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameLC;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineName;
        private System.Windows.Forms.DataGridViewTextBoxColumn CabelDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Layer;
        private System.Windows.Forms.DataGridViewTextBoxColumn Path;
        private System.Windows.Forms.DataGridViewTextBoxColumn FirstNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn SecondNumber;
        /// <summary>
        /// Holds the segment's ObjectId, which Draw maps back to an ObjectId by matching its string
        /// form against ids.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn DwgID;
        private System.Windows.Forms.DataGridViewTextBoxColumn StrHandle;
        /// <summary>
        /// Receives the configuration id read from the line's XML, set to "0" when that attribute
        /// is empty.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Cabel_ID;
    }
}
