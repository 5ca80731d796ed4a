/*
 * Shows a dialog that lists project drawings from DwgList, each checked by default, and on
 * confirmation goes through the open AutoCAD documents. Each document whose name matches a listed
 * path is saved and closed if checked, or closed without saving if unchecked; documents not in the
 * list stay open. After that, BaseUtils.CloseProject runs and the dialog closes. Escape or the
 * cancel button closes the dialog without touching any document. DwgList must be set before the
 * form is shown, because the Shown handler reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace TelroVex
{
	public partial class FrmProjectClose : Form
	{
		public FrmProjectClose()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// This runs on Shown rather than in the constructor, so a DwgList assigned after
		/// construction is picked up; the name boxes come from Globals.project_path.
		/// </summary>
		private void FrmProjectClose_Shown(object sender, EventArgs e)
		{
			this.Icon = Properties.Resources.favicon;
			this.ProjectName.Text = System.IO.Path.GetFileName(Globals.project_path);
			this.ProjectCatalog.Text = Globals.project_path;
			
			// A null DwgList leaves the list empty, so OK saves and discards nothing but still
			// closes the project.
			if (this.DwgList != null)
			{
				foreach (string dwgFullPath in this.DwgList)
				{
					CFileDataRecord item = new CFileDataRecord();
					try
					{
						item.FileName = System.IO.Path.GetFileName(dwgFullPath);
						item.FullPath = dwgFullPath;
						
						// Add returns the new item's position, which is then used to check it; the
						// third path, for example, gets index 2.
						int index = this.checkedListBoxDwgs.Items.Add(item);
						// По умолчанию все файлы отмечены для сохранения
						this.checkedListBoxDwgs.SetItemChecked(index, true);
					}
					finally
					{
						item = null;
					}
				}
			}
		}

		/// <summary>
		/// Escape reaches this handler even when a child control has focus, because KeyPreview is
		/// set on the form.
		/// </summary>
		private void FrmProjectClose_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				base.Close();
			}
		}

		/// <summary>
		/// Drawings are saved or discarded before BaseUtils.CloseProject is called; the window
		/// stays hidden while this happens.
		/// </summary>
		private void BtnOk_Click(object sender, EventArgs e)
		{
			// Скрываем окно
			this.Visible = false;
			
			// Сохраняем выбранные чертежи
			this.SaveSelectedDrawings();
			
			// Закрываем проект
			BaseUtils.CloseProject();
			
			this.Close();
		}
		
		private void BtnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void SaveSelectedDrawings()
		{
			DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
			// ToList takes a snapshot, so closing documents does not change the sequence being
			// enumerated.
			foreach (Document doc in docs.Cast<Document>().ToList())
			{
				int itemIndex = -1;
				// Проверяем открытые чертежи, есть ли они в списке
				for (int i = 0; i <= this.checkedListBoxDwgs.Items.Count - 1; i++)
				{
					// This is an exact, case-sensitive string match against FullPath, and the
					// first match wins. A document whose name differs from its listed path only in
					// letter case keeps itemIndex at -1 and is left open.
					if (doc.Name == (this.checkedListBoxDwgs.Items[i] as CFileDataRecord).FullPath)
					{
						itemIndex = i;
						break;
					}
				}
				
				if (itemIndex != -1)
				{
					// Чертеж есть в списке
					
					/* 
					 * GetItemChecked() - этот метод возвращает значение true, если 
					 * заданный элемент выбран. В противном случае метод возвращает false.
					 */ 
					if (this.checkedListBoxDwgs.GetItemChecked(itemIndex) == true)
					{
						// Элемент отмечен галочкой (флажком)
						// Сохраняем чертеж
						
						// Проверяем состояние открытого чертежа.
						if (doc.CommandInProgress != "" && doc.CommandInProgress != "TORDEZO-PROJECT-CLOSE")
						{
							// When the document is running a command other than the one named
							// above, this string is sent through the COM document's SendCommand by
							// late binding, before the document is closed.
							object[] param = new object[] { "\u0003\u0003 " };
							doc.GetAcadDocument().GetType().InvokeMember(
								"SendCommand", 
								System.Reflection.BindingFlags.InvokeMethod, 
								null,
								doc.GetAcadDocument(), 
								param);
						}
							
						// Проверяем чертеж на "Только чтение"
						if (doc.IsReadOnly)
						{
							// Уведомляем пользователя об этом событии.
							doc.Editor.WriteMessage("\n\"{0}\" is read only", doc.Name);
							// A read-only drawing is discarded even when it is checked, after a
							// message is written to that document's command line.
							doc.CloseAndDiscard();
						}
						else
						{
							// The drawing is saved under its current name, then closed.
							Autodesk.AutoCAD.ApplicationServices.DocumentExtension.CloseAndSave(doc, doc.Name);
						}
					}
					else
					{
						// Элемент НЕ отмечен галочкой (флажком)
						// Не сохраняем чертеж и закрываем
						doc.CloseAndDiscard();
					}
				}
			}
		}
		
		private void CloseDrawings()
		{
			DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
			foreach (Document doc in docs.Cast<Document>().ToList())
			{
				int itemIndex = -1;
				// Проверяем открытые чертежи, есть ли они в списке
				for (int i = 0; i <= this.checkedListBoxDwgs.Items.Count - 1; i++)
				{
					if (doc.Name == (this.checkedListBoxDwgs.Items[i] as CFileDataRecord).FullPath)
					{
						itemIndex = i;
						break;
					}
				}

				if (itemIndex != -1)
				{
					// Чертеж есть в списке
					// Закрываем без сохранения
					doc.CloseAndDiscard();
				}
			}
		}

		private void CheckedListBoxDwgs_ItemCheck(object sender, ItemCheckEventArgs e)
		{
		}
		
		private void btnCheckAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i <= this.checkedListBoxDwgs.Items.Count - 1; i++)
			{
				this.checkedListBoxDwgs.SetItemChecked(i, true);
			}
			this.CheckButtonsEnabled();
		}
		
		private void btnUnCheckAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i <= this.checkedListBoxDwgs.Items.Count - 1; i++)
			{
				this.checkedListBoxDwgs.SetItemChecked(i, false);
			}
			this.CheckButtonsEnabled();
		}
		
		private void CheckButtonsEnabled()
		{
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// These are full paths, matched against Document.Name when saving.
		/// </summary>
		public List<string> DwgList;
		
		private IContainer components;
		
		private CheckedListBox checkedListBoxDwgs;
		
		private Panel panel1;
		
		private Button btnClose;
		
		private Button btnOk;
		
		private Label label1;
		
		private ToolStrip toolStrip1;
		
		private ToolStripButton btnCheckAll;
		
		private ToolStripSeparator toolStripSeparator1;
		
		private ToolStripButton btnUnCheckAll;
		
		private TextBox ProjectCatalog;
		
		private Label label2;
		
		private TextBox ProjectName;
		
		private Label label3;
	}
}
