/*
 * Lists project check errors in a grid and takes the user to the offending entity in its drawing.
 * The caller fills ErrorList, and the grid is filled from it when the form is shown. Find, Enter
 * or a double-click opens or activates the row's drawing, highlights the entity found by its
 * handle and zooms to it. Return hides this form, opens the project check dialog and closes this
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using System.IO;

namespace TelroVex
{
	public class FrmErrorList : Form
	{
		private IContainer components = null;

		private DataGridView dgvErrorList;

		private DataGridViewTextBoxColumn DwgName;

		private DataGridViewTextBoxColumn PositName;

		private DataGridViewTextBoxColumn ErrorType;

		private DataGridViewTextBoxColumn FullName;

		private DataGridViewTextBoxColumn EntityHandle;

		private Panel panel1;

		private Button btnClose;

		private Button btnFind;

		private Button btnReturn;

		/// <summary>
		/// Read only in the Shown handler, so it must be set before the form is displayed; null
		/// leaves the grid empty.
		/// </summary>
		public List<ProjectErrorRecord> ErrorList;

		public FrmErrorList()
		{
			InitializeComponent();
		}

		private void FrmErrorList_Shown(object sender, EventArgs e)
		{
			base.Icon = TelroVex.Properties.Resources.favicon;
			LoadErrors();
		}

		private void LoadErrors()
		{
			dgvErrorList.Rows.Clear();
			if (ErrorList is null)
			{
				return;
			}
			foreach (ProjectErrorRecord item in ErrorList)
			{
				// The cell order must match the column order: BtnFind_Click reads the full path
				// from cell 3 and the handle from cell 4. The first column shows only the file
				// name, so "C:\p\a.dwg" shows as "a.dwg".
				dgvErrorList.Rows.Add(Path.GetFileName(item.DwgName), item.PositName, item.ErrorType, item.DwgName, item.Handle);
			}
		}

		private void FrmErrorList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		private void DgvErrorList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Acts on the selected row, wherever the double-click lands.
			BtnFind_Click(null, null);
		}

		private void BtnFind_Click(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one row is ever selected.
			if (dgvErrorList.Rows.Count <= 0 || dgvErrorList.SelectedRows.Count <= 0)
			{
				return;
			}
			int index = dgvErrorList.SelectedRows[0].Index;
			if (index >= 0)
			{
				string dwgName = dgvErrorList.Rows[index].Cells[3].Value.ToString();
				string errHandle = dgvErrorList.Rows[index].Cells[4].Value.ToString();
				ShowError(dwgName, errHandle);
			}
		}

		private void ShowError(string DwgName, string ErrHandle)
		{
			Autodesk.AutoCAD.ApplicationServices.DocumentCollection documentManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
			// A drawing that no longer exists on disk, or a row without a handle (a drawing that
			// could not be checked), is skipped without any message.
			if (!File.Exists(DwgName) || ErrHandle == "")
			{
				return;
			}
			Document document = BaseUtils.FindAcadDocByName(DwgName);
			// A drawing that is not open yet is opened for writing and gets the plug-in's events;
			// an open one is only made active if it is not already.
			if (document == null)
			{
				document = documentManager.Open(DwgName, forReadOnly: false);
				Globals.LinkEventsToDocument(document, LoadBasePoints: true);
			}
			else if (documentManager.MdiActiveDocument.Name != DwgName)
			{
				documentManager.MdiActiveDocument = document;
			}
			using (document.LockDocument())
			{
				ObjectId objectIDByHandle = BaseUtils.GetObjectIDByHandle(document.Database, ErrHandle);
				if (!(objectIDByHandle != ObjectId.Null))
				{
					return;
				}
				using (Transaction transaction = document.TransactionManager.StartTransaction())
				{
					try
					{
						BlockTable blockTable = transaction.GetObject(document.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
						BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
						// Clears highlights on every model-space entity first, so only the newly
						// found entity stays highlighted after earlier finds.
						foreach (ObjectId item in blockTableRecord)
						{
							DBObject dBObject = transaction.GetObject(item, OpenMode.ForRead);
							if (!(dBObject == null))
							{
								Entity entity = dBObject as Entity;
								if (entity != null)
								{
									entity.Unhighlight();
								}
							}
						}
						Entity entity2 = (Entity)transaction.GetObject(objectIDByHandle, OpenMode.ForRead);
						entity2.Highlight();
						using (ObjectIdCollection objectIdCollection = new ObjectIdCollection())
						{
							objectIdCollection.Add(objectIDByHandle);
							BaseUtils.ZoomObjects(document, transaction, objectIdCollection, 5);
						}
					}
					catch
					{
					}
					// Runs even when the block above throws, because the exception is caught.
					transaction.Commit();
				}
			}
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			// Hidden before the check dialog opens, then closed.
			base.Visible = false;
			FrmProjectCheck ff = new FrmProjectCheck(false);
			Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(ff);
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmErrorList));
			dgvErrorList = new System.Windows.Forms.DataGridView();
			DwgName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			PositName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ErrorType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			FullName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			EntityHandle = new System.Windows.Forms.DataGridViewTextBoxColumn();
			panel1 = new System.Windows.Forms.Panel();
			btnReturn = new System.Windows.Forms.Button();
			btnClose = new System.Windows.Forms.Button();
			btnFind = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)dgvErrorList).BeginInit();
			panel1.SuspendLayout();
			SuspendLayout();
			dgvErrorList.AllowUserToAddRows = false;
			dgvErrorList.AllowUserToDeleteRows = false;
			dgvErrorList.AllowUserToResizeRows = false;
			dgvErrorList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			dgvErrorList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dgvErrorList.BackgroundColor = System.Drawing.SystemColors.Window;
			dgvErrorList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgvErrorList.Columns.AddRange(DwgName, PositName, ErrorType, FullName, EntityHandle);
			dgvErrorList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			dgvErrorList.Location = new System.Drawing.Point(12, 12);
			dgvErrorList.MultiSelect = false;
			dgvErrorList.Name = "dgvErrorList";
			dgvErrorList.ReadOnly = true;
			dgvErrorList.RowHeadersVisible = false;
			dgvErrorList.RowHeadersWidth = 20;
			dgvErrorList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			dgvErrorList.Size = new System.Drawing.Size(586, 233);
			dgvErrorList.TabIndex = 52;
			dgvErrorList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(DgvErrorList_MouseDoubleClick);
			DwgName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			DwgName.FillWeight = 149.585f;
			DwgName.HeaderText = "Чертёж";
			DwgName.Name = "DwgName";
			DwgName.ReadOnly = true;
			DwgName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			PositName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			PositName.FillWeight = 72.54873f;
			PositName.HeaderText = "Обозначение";
			PositName.Name = "PositName";
			PositName.ReadOnly = true;
			ErrorType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			ErrorType.FillWeight = 72.54873f;
			ErrorType.HeaderText = "Тип ошибки";
			ErrorType.Name = "ErrorType";
			ErrorType.ReadOnly = true;
			FullName.HeaderText = "Полный путь";
			FullName.Name = "FullName";
			FullName.ReadOnly = true;
			FullName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			FullName.Visible = false;
			EntityHandle.HeaderText = "Handle-объекта";
			EntityHandle.Name = "EntityHandle";
			EntityHandle.ReadOnly = true;
			EntityHandle.Visible = false;
			panel1.Controls.Add(btnReturn);
			panel1.Controls.Add(btnClose);
			panel1.Controls.Add(btnFind);
			panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			panel1.Location = new System.Drawing.Point(0, 246);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(609, 36);
			panel1.TabIndex = 51;
			btnReturn.Location = new System.Drawing.Point(10, 5);
			btnReturn.Name = "btnReturn";
			btnReturn.Size = new System.Drawing.Size(139, 27);
			btnReturn.TabIndex = 4;
			btnReturn.Text = "Вернуться к выбору";
			btnReturn.UseVisualStyleBackColor = true;
			btnReturn.Click += new System.EventHandler(btnReturn_Click);
			btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			btnClose.Location = new System.Drawing.Point(492, 5);
			btnClose.Name = "btnClose";
			btnClose.Size = new System.Drawing.Size(107, 27);
			btnClose.TabIndex = 2;
			btnClose.Text = "Отмена";
			btnClose.UseVisualStyleBackColor = true;
			btnClose.Click += new System.EventHandler(BtnClose_Click);
			btnFind.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			btnFind.Location = new System.Drawing.Point(379, 5);
			btnFind.Name = "btnFind";
			btnFind.Size = new System.Drawing.Size(107, 27);
			btnFind.TabIndex = 0;
			btnFind.Text = "Найти объект";
			btnFind.UseVisualStyleBackColor = true;
			btnFind.Click += new System.EventHandler(BtnFind_Click);
			AcceptButton = btnFind;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(609, 282);
			base.Controls.Add(dgvErrorList);
			base.Controls.Add(panel1);
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimumSize = new System.Drawing.Size(550, 300);
			base.Name = "FrmErrorList";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "TelroVex - Список ошибок";
			base.Shown += new System.EventHandler(FrmErrorList_Shown);
			base.KeyDown += new System.Windows.Forms.KeyEventHandler(FrmErrorList_KeyDown);
			((System.ComponentModel.ISupportInitialize)dgvErrorList).EndInit();
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
