/*
 * A dialog for renumbering the devices linked to one main record in an AutoCAD drawing. When
 * shown, it finds that record by MainUgo_Handle in Globals.UgoList and gathers two related lists
 * with BaseUtils.GetListRadioUgo. It sorts each list by number and fills one grid per list,
 * leaving out the main record. Both grids share one set of handlers, which tell the grids apart by
 * name and add a "2" suffix to column names for the second grid. Typing a number or clicking the
 * lock image changes a row's fixed flag, and FindDoubleNumbers marks conflicts, which turn red and
 * disable the Renumber button. Renumber copies the changed rows into RenumberList and sets IsOK so
 * the caller can read both after the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace TelroVex
{
	public class FrmRenumberTableRadioChannel : Form
	{
		/// <summary>
		/// Only BtnRenumber_Click sets this to true, so it stays false when the form is closed by
		/// Escape, Cancel or the window button.
		/// </summary>
		public bool IsOK;

		/// <summary>
		/// Must be set before the form is shown; when it is empty, the Shown handler returns and
		/// both grids stay empty.
		/// </summary>
		public string MainUgo_Handle = "";

		/// <summary>
		/// Result for the caller; BtnRenumber_Click clears it before refilling, so only the rows
		/// from the last click remain.
		/// </summary>
		public List<RenumberRecord> RenumberList = new List<RenumberRecord>();

		private IContainer components = null;

		private Panel panel1;

		private Button btnClose;

		private Button btnRenumber;

		private Splitter splitter1;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private DataGridView dgvNumbers;

		private DataGridViewTextBoxColumn PositName;

		private DataGridViewImageColumn Img;

		private DataGridViewTextBoxColumn OldNumber;

		private DataGridViewTextBoxColumn NewNumber;

		private DataGridViewTextBoxColumn IsFixed;

		private DataGridViewTextBoxColumn UgoHandle;

		private DataGridViewTextBoxColumn DwgID;

		private DataGridViewTextBoxColumn IsDouble;

		private TabPage tabPage2;

		private DataGridView dgvSelfNumbers;

		private DataGridViewTextBoxColumn PositName2;

		private DataGridViewImageColumn Img2;

		private DataGridViewTextBoxColumn OldNumber2;

		private DataGridViewTextBoxColumn NewNumber2;

		private DataGridViewTextBoxColumn IsFixed2;

		private DataGridViewTextBoxColumn UgoHandle2;

		private DataGridViewTextBoxColumn DwgID2;

		private DataGridViewTextBoxColumn IsDouble2;

		/// <summary>
		/// The shared handlers compare the sender's Name with this value to choose the "2"-suffixed
		/// column names of the second grid.
		/// </summary>
		private string GridSelfNumbers = "dgvSelfNumbers";

		public FrmRenumberTableRadioChannel()
		{
			InitializeComponent();
			dgvNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgvNumbers.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
			dgvSelfNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgvSelfNumbers.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
			// Both grids get the same five handlers, so each handler has to work out which grid
			// raised it.
			dgvNumbers.CellClick += DgvNumbers_CellClick;
			dgvNumbers.CellValueChanged += DgvNumbers_CellValueChanged;
			dgvNumbers.CellPainting += DgvNumbers_CellPainting;
			dgvNumbers.CellValidating += DgvNumbers_CellValidating;
			dgvNumbers.CurrentCellDirtyStateChanged += DgvNumbers_CurrentCellDirtyStateChanged;
			dgvSelfNumbers.CellClick += DgvNumbers_CellClick;
			dgvSelfNumbers.CellValueChanged += DgvNumbers_CellValueChanged;
			dgvSelfNumbers.CellPainting += DgvNumbers_CellPainting;
			dgvSelfNumbers.CellValidating += DgvNumbers_CellValidating;
			dgvSelfNumbers.CurrentCellDirtyStateChanged += DgvNumbers_CurrentCellDirtyStateChanged;
		}

		private void FrmRenumberTable_Shown(object sender, EventArgs e)
		{
			base.Icon = Properties.Resources.favicon;
			// Lets the form finish painting before the blocking load below, which runs under a
			// wait cursor.
			System.Windows.Forms.Application.DoEvents();
			if (MainUgo_Handle == "")
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// If no record has this handle, or its drawing is not open in AutoCAD, the method
				// returns with both grids empty.
				UgoRecord ugoRecord = Globals.UgoList.Find((UgoRecord Item) => Item.Handle == MainUgo_Handle);
				if (ugoRecord == null)
				{
					return;
				}
				Document doc = BaseUtils.FindAcadDocByName(ugoRecord.DwgID);
				if (doc != null)
				{
					List<UgoRecord> list = new List<UgoRecord>();
					List<UgoRecord> list2 = new List<UgoRecord>();
					// The first grid is filled from a call with -1 and the names "address" and
					// "incr"; the second grid is filled from a call with 1 and "incr" and
					// "addressv".
					BaseUtils.GetListRadioUgo(ugoRecord, -1, ref list, new string[2] { "address", "incr" });
					if (list.Count > 0)
					{
						list = UgoListSort(list);
						foreach (UgoRecord ugo in list)
						{
							Bitmap image = ((!(ugo.IsFixed == "1")) ? Properties.Resources.unfreeze3 : Properties.Resources.freeze3);
							if (ugo.Handle != ugoRecord.Handle)
							{
								// The values must follow the column order set in
								// InitializeComponent. NewNumber starts empty, and IsDouble starts
								// at "0" because the painting handler calls ToString on it.
								dgvNumbers.Rows.Add(new object[8]
								{
									ugo.PositName,
									image,
									ugo.PositNumber,
									"",
									ugo.IsFixed,
									ugo.Handle,
									ugo.DwgID,
									"0"
								});
							}
						}
					}
					BaseUtils.GetListRadioUgo(ugoRecord, 1, ref list2, new string[2] { "incr", "addressv" });
					// This return sits inside the try, so the finally block still restores the
					// cursor.
					if (list2.Count <= 0)
					{
						return;
					}
					list2 = UgoListSort(list2);
					foreach (UgoRecord ugo2 in list2)
					{
						Bitmap image2 = ((!(ugo2.IsFixed == "1")) ? Properties.Resources.unfreeze3 : Properties.Resources.freeze3);
						if (ugo2.Handle != ugoRecord.Handle)
						{
							dgvSelfNumbers.Rows.Add(new object[8]
							{
								ugo2.PositName,
								image2,
								ugo2.PositNumber,
								"",
								ugo2.IsFixed,
								ugo2.Handle,
								ugo2.DwgID,
								"0"
							});
						}
					}
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void FrmRenumberTable_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		/// <summary>
		/// Sorts the list in place by PositNumber read as an integer and returns the same list. An
		/// empty number counts as 0, so "12", "", "3" sort to "", "3", "12". Any other non-digit
		/// value makes int.Parse throw. List.Sort is not stable, so equal numbers may swap places.
		/// </summary>
		private List<UgoRecord> UgoListSort(List<UgoRecord> UgoList)
		{
			UgoList.Sort(delegate(UgoRecord Ugo1, UgoRecord Ugo2)
			{
				int result = 0;
				int number1 = 0;
				int number2 = 0;
				if (Ugo1.PositNumber != "")
				{
					number1 = int.Parse(Ugo1.PositNumber);
				}
				if (Ugo2.PositNumber != "")
				{
					number2 = int.Parse(Ugo2.PositNumber);
				}
				if (number1 > number2)
				{
					result = 1;
				}
				else if (number1 < number2)
				{
					result = -1;
				}
				return result;
			});
			return UgoList;
		}

		/// <summary>
		/// Each grid row is turned into a RenumberRecord. Cells other than NewNumber were all
		/// filled at load, so they are read without a null check.
		/// </summary>
		private void BtnRenumber_Click(object sender, EventArgs e)
		{
			RenumberList.Clear();
			for (int i = 0; i < dgvNumbers.Rows.Count; i++)
			{
				RenumberRecord renumberRecord = new RenumberRecord();
				renumberRecord.DwgID = dgvNumbers.Rows[i].Cells["DwgID"].Value.ToString();
				renumberRecord.UgoHandle = dgvNumbers.Rows[i].Cells["UgoHandle"].Value.ToString();
				renumberRecord.PositName = dgvNumbers.Rows[i].Cells["PositName"].Value.ToString();
				renumberRecord.IsFixed = dgvNumbers.Rows[i].Cells["IsFixed"].Value.ToString();
				renumberRecord.OldNumber = dgvNumbers.Rows[i].Cells["OldNumber"].Value.ToString();
				renumberRecord.NewNumber = "";
				if (dgvNumbers.Rows[i].Cells["NewNumber"].Value != null)
				{
					renumberRecord.NewNumber = dgvNumbers.Rows[i].Cells["NewNumber"].Value.ToString();
				}
				// A first-grid row counts as changed when a new number was typed, or when its
				// fixed flag differs from the one in the global record. The record is expected to
				// exist because the row came from that list.
				UgoRecord ugoRecord = Globals.UgoList.Find((UgoRecord item) => item.Handle == renumberRecord.UgoHandle);
				bool flag = ugoRecord.IsFixed == renumberRecord.IsFixed;
				if (renumberRecord.NewNumber != "" || !flag)
				{
					RenumberList.Add(renumberRecord);
				}
			}
			for (int j = 0; j < dgvSelfNumbers.Rows.Count; j++)
			{
				RenumberRecord renumberRecord2 = new RenumberRecord();
				renumberRecord2.DwgID = dgvSelfNumbers.Rows[j].Cells["DwgID2"].Value.ToString();
				renumberRecord2.UgoHandle = dgvSelfNumbers.Rows[j].Cells["UgoHandle2"].Value.ToString();
				renumberRecord2.PositName = dgvSelfNumbers.Rows[j].Cells["PositName2"].Value.ToString();
				renumberRecord2.IsFixed = dgvSelfNumbers.Rows[j].Cells["IsFixed2"].Value.ToString();
				renumberRecord2.OldNumber = dgvSelfNumbers.Rows[j].Cells["OldNumber2"].Value.ToString();
				renumberRecord2.NewNumber = "";
				if (dgvSelfNumbers.Rows[j].Cells["NewNumber2"].Value != null)
				{
					renumberRecord2.NewNumber = dgvSelfNumbers.Rows[j].Cells["NewNumber2"].Value.ToString();
				}
				// For the second grid, only a typed number puts a row in the result; changing the
				// fixed flag alone is not reported.
				if (renumberRecord2.NewNumber != "")
				{
					RenumberList.Add(renumberRecord2);
				}
			}
			IsOK = true;
			Close();
		}

		private void BtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Acts only on the image column (index 1) and skips header clicks. A click fixes an
		/// unfixed row. A fixed row is unfixed only when no new number is typed, because a typed
		/// number keeps the row fixed.
		/// </summary>
		private void DgvNumbers_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex != 1 || e.RowIndex < 0)
			{
				return;
			}
			DataGridView grid = sender as DataGridView;
			string newNumberColumn = "NewNumber";
			string isFixedColumn = "IsFixed";
			string imgColumn = "Img";
			if (grid.Name == GridSelfNumbers)
			{
				isFixedColumn += "2";
				newNumberColumn += "2";
				imgColumn += "2";
			}
			string newNumber = "";
			if (grid.CurrentRow.Cells[newNumberColumn].Value != null)
			{
				newNumber = grid.CurrentRow.Cells[newNumberColumn].Value.ToString();
			}
			// The handler is detached so that the cell writes below do not run
			// DgvNumbers_CellValueChanged again. The finally block reattaches it even if an
			// exception is thrown.
			grid.CellValueChanged -= DgvNumbers_CellValueChanged;
			try
			{
				if (grid.CurrentRow.Cells[isFixedColumn].Value.ToString() == "1")
				{
					if (newNumber == "")
					{
						grid.CurrentRow.Cells[isFixedColumn].Value = "0";
						grid.CurrentRow.Cells[imgColumn].Value = Properties.Resources.unfreeze3;
					}
				}
				else
				{
					grid.CurrentRow.Cells[isFixedColumn].Value = "1";
					grid.CurrentRow.Cells[imgColumn].Value = Properties.Resources.freeze3;
				}
				// Both grids are checked because the button must stay disabled while either grid
				// has a conflict. Invalidate then repaints the red frames.
				btnRenumber.Enabled = !FindDoubleNumbers(dgvNumbers) && !FindDoubleNumbers(dgvSelfNumbers);
			}
			finally
			{
				grid.CellValueChanged += DgvNumbers_CellValueChanged;
				grid.Invalidate();
			}
		}

		/// <summary>
		/// Any committed value in column 3 (NewNumber) fixes the row, even if the value was
		/// cleared. Only text-box cells get past the first check, so changes to the image column
		/// return early. The flag is written to CurrentRow rather than to e.RowIndex.
		/// </summary>
		private void DgvNumbers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView grid = sender as DataGridView;
			DataGridViewTextBoxCell dataGridViewTextBoxCell = grid[e.ColumnIndex, e.RowIndex] as DataGridViewTextBoxCell;
			if (dataGridViewTextBoxCell == null)
			{
				return;
			}
			string isFixedColumn = "IsFixed";
			string imgColumn = "Img";
			if (grid.Name == GridSelfNumbers)
			{
				isFixedColumn += "2";
				imgColumn += "2";
			}
			grid.CellValueChanged -= DgvNumbers_CellValueChanged;
			try
			{
				if (e.ColumnIndex == 3)
				{
					grid.CurrentRow.Cells[isFixedColumn].Value = "1";
					grid.CurrentRow.Cells[imgColumn].Value = Properties.Resources.freeze3;
				}
				btnRenumber.Enabled = !FindDoubleNumbers(dgvNumbers) && !FindDoubleNumbers(dgvSelfNumbers);
			}
			finally
			{
				grid.CellValueChanged += DgvNumbers_CellValueChanged;
				grid.Invalidate();
			}
		}

		/// <summary>
		/// Commits each keystroke in the NewNumber column at once, so the fixed flag and the
		/// conflict check update while the user is still typing.
		/// </summary>
		private void DgvNumbers_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if ((sender as DataGridView).CurrentCell.ColumnIndex == 3)
			{
				(sender as DataGridView).CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		/// <summary>
		/// Resets every IsDouble cell to "0", then compares every ordered pair of rows in this grid
		/// only. The rules are: a new number equal to the current number of a row with no new
		/// number; two equal new numbers; or a new number equal to the kept number of another row
		/// when both rows are fixed. Example: A holds 1 and B holds 2. Typing 2 into A matches B's
		/// number, so both rows are marked and the method returns true.
		/// </summary>
		private bool FindDoubleNumbers(DataGridView DGV)
		{
			bool result = false;
			string handleColumn = "UgoHandle";
			string oldNumberColumn = "OldNumber";
			string isFixedColumn = "IsFixed";
			string newNumberColumn = "NewNumber";
			string isDoubleColumn = "IsDouble";
			if (DGV.Name == GridSelfNumbers)
			{
				handleColumn += "2";
				oldNumberColumn += "2";
				isFixedColumn += "2";
				newNumberColumn += "2";
				isDoubleColumn += "2";
			}
			for (int i = 0; i <= DGV.Rows.Count - 1; i++)
			{
				DGV.Rows[i].Cells[isDoubleColumn].Value = "0";
			}
			for (int j = 0; j <= DGV.Rows.Count - 1; j++)
			{
				string handle1 = DGV.Rows[j].Cells[handleColumn].Value.ToString();
				string oldNumber1 = DGV.Rows[j].Cells[oldNumberColumn].Value.ToString();
				string isFixed1 = DGV.Rows[j].Cells[isFixedColumn].Value.ToString();
				string newNumber1 = "";
				if (DGV.Rows[j].Cells[newNumberColumn].Value != null)
				{
					newNumber1 = DGV.Rows[j].Cells[newNumberColumn].Value.ToString();
				}
				for (int k = 0; k <= DGV.Rows.Count - 1; k++)
				{
					string handle2 = DGV.Rows[k].Cells[handleColumn].Value.ToString();
					string oldNumber2 = DGV.Rows[k].Cells[oldNumberColumn].Value.ToString();
					string isFixed2 = DGV.Rows[k].Cells[isFixedColumn].Value.ToString();
					string newNumber2 = "";
					if (DGV.Rows[k].Cells[newNumberColumn].Value != null)
					{
						newNumber2 = DGV.Rows[k].Cells[newNumberColumn].Value.ToString();
					}
					// Two rows with the same handle are treated as the same row and are never
					// compared.
					if (!(handle1 != handle2))
					{
						continue;
					}
					if (newNumber2 == "" && newNumber1 != "" && newNumber1 == oldNumber2)
					{
						DGV.Rows[j].Cells[isDoubleColumn].Value = "1";
						DGV.Rows[k].Cells[isDoubleColumn].Value = "1";
						result = true;
					}
					else if (newNumber1 != "" && newNumber1 == newNumber2)
					{
						DGV.Rows[j].Cells[isDoubleColumn].Value = "1";
						DGV.Rows[k].Cells[isDoubleColumn].Value = "1";
						result = true;
					}
					else if (oldNumber1 == newNumber2 && newNumber2 != "" && newNumber1 == "" && isFixed1 == "1" && isFixed2 == "1")
					{
						DGV.Rows[k].Cells[isDoubleColumn].Value = "1";
						result = true;
					}
				}
			}
			return result;
		}

		private void DgvNumbers_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Only NewNumber data cells are custom-painted; every other cell keeps the default
			// painting.
			if (e.ColumnIndex > -1 && e.RowIndex > -1 && e.ColumnIndex == 3)
			{
				string isDoubleColumn = "IsDouble";
				if ((sender as DataGridView).Name == GridSelfNumbers)
				{
					isDoubleColumn += "2";
				}
				if ((sender as DataGridView).Rows[e.RowIndex].Cells[isDoubleColumn].Value.ToString() == "1")
				{
					using (Pen pen = new Pen(Color.Red, 2f))
					{
						// The cell is drawn without the Border part, and a 2-pixel red frame is
						// drawn inside the cell bounds. Setting Handled stops the grid from
						// painting the cell again on top of it.
						e.Paint(new Rectangle(e.ClipBounds.Left + 1, e.ClipBounds.Top + 1, e.ClipBounds.Width - 1, e.ClipBounds.Height - 1), DataGridViewPaintParts.Background | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
						e.Graphics.DrawRectangle(pen, new Rectangle(e.CellBounds.Left + 1, e.CellBounds.Top + 1, e.CellBounds.Width - 2, e.CellBounds.Height - 2));
						e.Handled = true;
					}
				}
				else
				{
					e.Handled = false;
				}
			}
		}

		/// <summary>
		/// Checks only the NewNumber column. An empty value passes, while any non-digit character
		/// cancels leaving the cell and clears the editor. For example, "1a" is rejected and the
		/// editor is emptied.
		/// </summary>
		private void DgvNumbers_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			DataGridViewTextBoxCell cell = (sender as DataGridView)[e.ColumnIndex, e.RowIndex] as DataGridViewTextBoxCell;
			if (cell != null && e.ColumnIndex == 3)
			{
				char[] array = e.FormattedValue.ToString().ToCharArray();
				foreach (char symbol in array)
				{
					if (!char.IsDigit(symbol))
					{
						e.Cancel = true;
						(sender as DataGridView).EditingControl.Text = string.Empty;
						break;
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order passed to Columns.AddRange sets the column indexes that the handlers check by
		/// number: Img is 1 and NewNumber is 3. Reordering the columns would break those checks.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FrmRenumberTable));
			panel1 = new Panel();
			btnClose = new Button();
			btnRenumber = new Button();
			splitter1 = new Splitter();
			tabControl1 = new TabControl();
			tabPage1 = new TabPage();
			dgvNumbers = new DataGridView();
			PositName = new DataGridViewTextBoxColumn();
			Img = new DataGridViewImageColumn();
			OldNumber = new DataGridViewTextBoxColumn();
			NewNumber = new DataGridViewTextBoxColumn();
			IsFixed = new DataGridViewTextBoxColumn();
			UgoHandle = new DataGridViewTextBoxColumn();
			DwgID = new DataGridViewTextBoxColumn();
			IsDouble = new DataGridViewTextBoxColumn();
			tabPage2 = new TabPage();
			dgvSelfNumbers = new DataGridView();
			PositName2 = new DataGridViewTextBoxColumn();
			Img2 = new DataGridViewImageColumn();
			OldNumber2 = new DataGridViewTextBoxColumn();
			NewNumber2 = new DataGridViewTextBoxColumn();
			IsFixed2 = new DataGridViewTextBoxColumn();
			UgoHandle2 = new DataGridViewTextBoxColumn();
			DwgID2 = new DataGridViewTextBoxColumn();
			IsDouble2 = new DataGridViewTextBoxColumn();
			panel1.SuspendLayout();
			tabControl1.SuspendLayout();
			tabPage1.SuspendLayout();
			((ISupportInitialize)dgvNumbers).BeginInit();
			tabPage2.SuspendLayout();
			((ISupportInitialize)dgvSelfNumbers).BeginInit();
			SuspendLayout();
			panel1.Controls.Add(btnClose);
			panel1.Controls.Add(btnRenumber);
			panel1.Dock = DockStyle.Bottom;
			panel1.Location = new Point(0, 281);
			panel1.Name = "panel1";
			panel1.Size = new Size(517, 37);
			panel1.TabIndex = 27;
			btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnClose.Location = new Point(399, 5);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(107, 27);
			btnClose.TabIndex = 2;
			btnClose.Text = "Отмена";
			btnClose.UseVisualStyleBackColor = true;
			btnClose.Click += BtnClose_Click;
			btnRenumber.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnRenumber.DialogResult = DialogResult.OK;
			btnRenumber.Location = new Point(265, 5);
			btnRenumber.Name = "btnRenumber";
			btnRenumber.Size = new Size(125, 27);
			btnRenumber.TabIndex = 0;
			btnRenumber.Text = "Перенумеровать";
			btnRenumber.UseVisualStyleBackColor = true;
			btnRenumber.Click += BtnRenumber_Click;
			splitter1.Dock = DockStyle.Bottom;
			splitter1.Location = new Point(0, 278);
			splitter1.Name = "splitter1";
			splitter1.Size = new Size(517, 3);
			splitter1.TabIndex = 45;
			splitter1.TabStop = false;
			tabControl1.Controls.Add(tabPage1);
			tabControl1.Controls.Add(tabPage2);
			tabControl1.Dock = DockStyle.Fill;
			tabControl1.Location = new Point(0, 0);
			tabControl1.Multiline = true;
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(517, 278);
			tabControl1.TabIndex = 47;
			tabPage1.Controls.Add(dgvNumbers);
			tabPage1.Location = new Point(4, 22);
			tabPage1.Name = "tabPage1";
			tabPage1.Padding = new Padding(3);
			tabPage1.Size = new Size(509, 252);
			tabPage1.TabIndex = 0;
			tabPage1.Text = "Основные устройства";
			tabPage1.UseVisualStyleBackColor = true;
			dgvNumbers.AllowUserToAddRows = false;
			dgvNumbers.AllowUserToDeleteRows = false;
			dgvNumbers.AllowUserToResizeRows = false;
			dgvNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgvNumbers.BackgroundColor = SystemColors.Window;
			dgvNumbers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgvNumbers.Columns.AddRange(new DataGridViewColumn[8] { PositName, Img, OldNumber, NewNumber, IsFixed, UgoHandle, DwgID, IsDouble });
			dgvNumbers.Dock = DockStyle.Fill;
			dgvNumbers.EditMode = DataGridViewEditMode.EditOnEnter;
			dgvNumbers.Location = new Point(3, 3);
			dgvNumbers.MultiSelect = false;
			dgvNumbers.Name = "dgvNumbers";
			dgvNumbers.RowHeadersWidth = 20;
			dgvNumbers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dgvNumbers.Size = new Size(503, 246);
			dgvNumbers.TabIndex = 49;
			PositName.FillWeight = 140f;
			PositName.HeaderText = "Маркировка";
			PositName.Name = "PositName";
			PositName.ReadOnly = true;
			Img.FillWeight = 78.14373f;
			Img.HeaderText = "Фиксация";
			Img.Name = "Img";
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
			OldNumber.DefaultCellStyle = dataGridViewCellStyle1;
			OldNumber.FillWeight = 73.54704f;
			OldNumber.HeaderText = "Номер";
			OldNumber.Name = "OldNumber";
			OldNumber.ReadOnly = true;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
			NewNumber.DefaultCellStyle = dataGridViewCellStyle2;
			NewNumber.FillWeight = 90f;
			NewNumber.HeaderText = "Изменить на";
			NewNumber.Name = "NewNumber";
			IsFixed.FillWeight = 200f;
			IsFixed.HeaderText = "Признак фиксации";
			IsFixed.Name = "IsFixed";
			IsFixed.Resizable = DataGridViewTriState.True;
			IsFixed.Visible = false;
			UgoHandle.HeaderText = "Handle";
			UgoHandle.Name = "UgoHandle";
			UgoHandle.ReadOnly = true;
			UgoHandle.Visible = false;
			DwgID.HeaderText = "DwgID";
			DwgID.Name = "DwgID";
			DwgID.ReadOnly = true;
			DwgID.Visible = false;
			IsDouble.HeaderText = "Дубликат";
			IsDouble.Name = "IsDouble";
			IsDouble.ReadOnly = true;
			IsDouble.Visible = false;
			tabPage2.Controls.Add(dgvSelfNumbers);
			tabPage2.Location = new Point(4, 22);
			tabPage2.Name = "tabPage2";
			tabPage2.Padding = new Padding(3);
			tabPage2.Size = new Size(509, 252);
			tabPage2.TabIndex = 1;
			tabPage2.Text = "Дополнительные";
			tabPage2.UseVisualStyleBackColor = true;
			dgvSelfNumbers.AllowUserToAddRows = false;
			dgvSelfNumbers.AllowUserToDeleteRows = false;
			dgvSelfNumbers.AllowUserToResizeRows = false;
			dgvSelfNumbers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgvSelfNumbers.BackgroundColor = SystemColors.Window;
			dgvSelfNumbers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgvSelfNumbers.Columns.AddRange(new DataGridViewColumn[8] { PositName2, Img2, OldNumber2, NewNumber2, IsFixed2, UgoHandle2, DwgID2, IsDouble2 });
			dgvSelfNumbers.Dock = DockStyle.Fill;
			dgvSelfNumbers.EditMode = DataGridViewEditMode.EditOnEnter;
			dgvSelfNumbers.Location = new Point(3, 3);
			dgvSelfNumbers.MultiSelect = false;
			dgvSelfNumbers.Name = "dgvSelfNumbers";
			dgvSelfNumbers.RowHeadersWidth = 20;
			dgvSelfNumbers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dgvSelfNumbers.Size = new Size(503, 246);
			dgvSelfNumbers.TabIndex = 50;
			PositName2.FillWeight = 140f;
			PositName2.HeaderText = "Маркировка";
			PositName2.Name = "PositName2";
			PositName2.ReadOnly = true;
			Img2.FillWeight = 78.14373f;
			Img2.HeaderText = "Фиксация";
			Img2.Name = "Img2";
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
			OldNumber2.DefaultCellStyle = dataGridViewCellStyle3;
			OldNumber2.FillWeight = 73.54704f;
			OldNumber2.HeaderText = "Номер";
			OldNumber2.Name = "OldNumber2";
			OldNumber2.ReadOnly = true;
			dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleCenter;
			NewNumber2.DefaultCellStyle = dataGridViewCellStyle4;
			NewNumber2.FillWeight = 90f;
			NewNumber2.HeaderText = "Изменить на";
			NewNumber2.Name = "NewNumber2";
			IsFixed2.FillWeight = 200f;
			IsFixed2.HeaderText = "Признак фиксации";
			IsFixed2.Name = "IsFixed2";
			IsFixed2.Resizable = DataGridViewTriState.True;
			IsFixed2.Visible = false;
			UgoHandle2.HeaderText = "Handle";
			UgoHandle2.Name = "UgoHandle2";
			UgoHandle2.ReadOnly = true;
			UgoHandle2.Visible = false;
			DwgID2.HeaderText = "DwgID";
			DwgID2.Name = "DwgID2";
			DwgID2.ReadOnly = true;
			DwgID2.Visible = false;
			IsDouble2.HeaderText = "Дубликат";
			IsDouble2.Name = "IsDouble2";
			IsDouble2.ReadOnly = true;
			IsDouble2.Visible = false;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(517, 318);
			Controls.Add(tabControl1);
			Controls.Add(splitter1);
			Controls.Add(panel1);
			Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FrmRenumberTable";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "TelroVex - Табличная перенумерация";
			Shown += FrmRenumberTable_Shown;
			KeyDown += FrmRenumberTable_KeyDown;
			panel1.ResumeLayout(false);
			tabControl1.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			((ISupportInitialize)dgvNumbers).EndInit();
			tabPage2.ResumeLayout(false);
			((ISupportInitialize)dgvSelfNumbers).EndInit();
			ResumeLayout(false);
		}
	}
}
