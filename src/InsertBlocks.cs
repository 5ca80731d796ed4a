/*
 * A Windows Forms dialog that lets the user pick an equipment symbol or a cable product from a
 * list and insert it into the active AutoCAD drawing. The constructor reads the form type string
 * ("UGO", "UGO_Replace", "UGO_Add", or anything else for cable products) and hides or collapses
 * rows, columns, tabs and buttons to suit it. It then fills the favourites and recent lists from
 * shared Globals collections and sets up the connection-status area. While the dialog is open,
 * pic_size and addListPic lay out a strip of preview thumbnails for the current symbol, and
 * hovering a thumbnail shows an enlarged copy in a separate BigImage popup. The two splitter
 * panels are dragged with mouse handlers that are attached in the Load event.
 */
using TelroVex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace TelroVex
{
	public partial class InsertBLocks : Form
    {
		public static int width_n;
		public static string old_product_handle;
		/// <summary>
		/// Number of thumbnail picture columns currently built in TableListPic; each one is paired
		/// with a 15-pixel spacer column before it, so picture columns sit at odd indices i*2+1.
		/// </summary>
		private int count_col_pic;
		/// <summary>
		/// Primary screen height and width, read once in the constructor; they bound the restored
		/// window position and the hover popup's placement.
		/// </summary>
		private int Monit_h ;
		private int Monit_w ;
		private int err_count;
		public string Form_type ;
		public string new_equipment_id;
		public string new_equipment_name;
		public string[] additional_equip;
		public bool new_equipment_fake ;
		public CItemWithValue cabel;
		private List<CItemWithValue> zones ;
		/// <summary>
		/// Static, so the image found for the hovered thumbnail is held across calls and handed to
		/// the popup form.
		/// </summary>
		public static Image Big_img;
		public BigImage form_big_img;

		private int splitPointX;
		private int splitPointY;
		public XmlNode LastUgoData;
		public bool ParamsChanged;
		private StructTextSettings TextSettings;
		private XmlDocument docxml;
		private CustomClass myProperties;
		private CustomClass myInfo;
		private string last_ugo;
		private bool col2;
		/// <summary>
		/// Last non-zero height of InfoTable row 0, saved before the row is collapsed so that
		/// timer_link can restore it once the connection comes back.
		/// </summary>
		private float he;
		private bool col;
		private float wi;
		private int last_col;
		public int last_bold;
		private float last_pic_he;
		private float root_panel_col1;

		private IContainer components;
		private Panel pnlFind;
		private ImageList imageList1;
		private SplitContainer splitContainer1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private TableLayoutPanel rootPanel;
		private TableLayoutPanel Devices_table;
		private TabPage tabYGO;
		private DataGridView ListDevices;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewImageColumn Column3;
		private TabPage tabFav;
		private DataGridView ListFavoriteDevices;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewImageColumn dataGridViewImageColumn1;
		private TabPage tabLast;
		private ListView ListViewLastUsed;
		private TableLayoutPanel TableButtonandParams;
		private ImageList imageList2;
		private ImageList imageList3;
		private Label lab_par;
		private TableLayoutPanel tableLayoutPanel1;
		private TreeView TreeViewGroups;
		private ImageList imageList4;
		private TableLayoutPanel tableLayoutPanel4;
		private Button BtnInsertBlock;
		private Button BtnRotateInsertBlock;
		private Button BtnExit;
		private TableLayoutPanel Table_ParamsandPic;
		private PictureBox UGOImage;
		private Panel panel_Table_params;
		private TableLayoutPanel Table_params;
		private Panel panel1;
		private Button Split_butt;
		private ImageList imageList5;
		private Panel panel4;
		private TableLayoutPanel tableLayoutPanel5;
		private TableLayoutPanel InfoTable;
		private TableLayoutPanel tableLayoutPanel9;
		private DataGridView Info_data;
		private DataGridViewTextBoxColumn name;
		private DataGridViewTextBoxColumn opis;
		private DataGridViewImageColumn big_img;
		private Panel panel3;
		private Button SplitterInfo;
		private TabControl tabControl1;
		private DataGridView ListLastDevices;
		private TableLayoutPanel tableLayoutPanel10;
		private Label lab_inf;
		private TableLayoutPanel ImagePanel;
		private Panel panel5;
		private DataGridViewImageColumn im;
		private Panel Pic_lab;
		private TableLayoutPanel TableListPic;
		private TableLayoutPanel tableLayoutPanel3;
		internal Label label_timer;
		internal Label label_suc;
		internal Label label_pod;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private TableLayoutPanel Search_table;
		private TextBox edtFind;
		private TableLayoutPanel tableLayoutPanel7;
		private Label lab_kat;
		private TableLayoutPanel tableLayoutPanel13;
		private Label lab_img;
		private Button Find_but;
		private ToolTip ToolTipInfo;
		private ToolTip ToolTipWar;
		private TableLayoutPanel tableLayoutPanel2;
		private CheckBox fake_space;

		/// <summary>
		/// Most recently constructed instance of the dialog, set in the constructor so other code
		/// can reach the open form.
		/// </summary>
		public static InsertBLocks inst { get; private set; }
		/// <summary>
		/// type picks the layout mode; old_prod is stored in the static old_product_handle and
		/// defaults to an empty string.
		/// </summary>
		public InsertBLocks(string type, string old_prod="")
		{
			// Screen size is taken from the primary screen only, so on a multi-monitor setup the
			// bounds checks below use that one screen.
			Rectangle refa = Screen.PrimaryScreen.Bounds;
			this.Monit_h = refa.Height;
			refa = Screen.PrimaryScreen.Bounds;
			this.Monit_w = refa.Width;
			this.Form_type = "";
			this.new_equipment_id = "";
			this.new_equipment_name = "";
			this.zones = new List<CItemWithValue>();
			this.form_big_img = new BigImage() { Visible = false };
			this.TextSettings = XmlUtils.GetTextSettings();
            this.docxml = new XmlDocument();
            this.myProperties = new CustomClass();
            this.myInfo = new CustomClass();
			this.last_ugo = "";
			this.col2 = true;
			this.col = true;
			last_col = -1;
			last_bold = -1;
			this.InitializeComponent();
			// Made now, while the lists are empty: Mono makes it when the first list box is added
			// to the parameters and then reselects the device list, which filled the info twice.
			this.BindingContext = new BindingContext();
			this.SetDoubleBuffer(this.Table_params);
			this.SetDoubleBuffer(this.Info_data);
			this.SetDoubleBuffer(this.ImagePanel);
			inst = this;
			this.splitContainer1.SplitterWidth = 4;
			Form_type = type;
			old_product_handle = old_prod.ToString();
			// "UGO" is the plain insert mode; its title means "insertion of a conventional graphic
			// symbol".
			if (Form_type == "UGO")
			{
				this.Text = "TelroVex - Вставка условно-графического обозначения";
				// With no hash code the info rows and the status row are collapsed to zero height;
				// the old row-0 height is kept in he so it can be restored later.
				if (Globals.hash_code == null || Globals.hash_code == "")
				{
					this.InfoTable.Enabled = true;
					this.InfoTable.Visible = true;
					if (this.InfoTable.RowStyles[0].Height != 0)
					{
						this.he = this.InfoTable.RowStyles[0].Height;
						this.InfoTable.RowStyles[0].Height = 0;
						this.InfoTable.RowStyles[1].Height = 0;
					}
					if (this.tableLayoutPanel1.RowStyles[2].Height != 0)
					{
						this.tableLayoutPanel1.RowStyles[2].Height = 0;
					}
				}
				else
				{
					if (this.tableLayoutPanel1.RowStyles[2].Height == 0)
					{
						this.tableLayoutPanel1.RowStyles[2].Height = 20;
					}
					this.InfoTable.Enabled = true;
					this.InfoTable.Visible = true;

				}					
			}
			else if (Form_type == "UGO_Replace")
			{
				this.Text = "TelroVex - Замена условно-графического обозначения";
				// Replace mode hides the search row and the first two root columns, leaving only
				// the symbol list and parameters.
				this.Devices_table.RowStyles[0].Height = 0;
				this.Search_table.Enabled = false;
				this.rootPanel.ColumnStyles[0].Width = 0;
				this.rootPanel.ColumnStyles[1].Width = 0;
				// Removing index 1 twice removes what were originally the second and third tab
				// pages, because the indices shift after the first removal.
				this.tabControl1.TabPages.Remove(this.tabControl1.TabPages[1]);
				this.tabControl1.TabPages.Remove(this.tabControl1.TabPages[1]);
				this.BtnRotateInsertBlock.Visible = false;
				this.BtnRotateInsertBlock.Enabled = false;
				this.BtnInsertBlock.Text = "Выбрать";
				this.new_equipment_id = "";
				this.new_equipment_name = "";
			}
			else if (Form_type == "UGO_Add")
			{
				this.Text = "TelroVex - Добавление оборудования из списка";
				this.BtnRotateInsertBlock.Visible = false;
				this.BtnRotateInsertBlock.Enabled = false;
				this.InfoTable.Enabled = true;
				this.InfoTable.Visible = true;
				this.InfoTable.RowStyles[0].Height = 0;
				this.InfoTable.RowStyles[1].Height = 0;
				this.Devices_table.RowStyles[0].Height = 0;
				this.Devices_table.RowStyles[2].Height = 0;
				this.Devices_table.RowStyles[3].Height = 0;
				this.ListDevices.Columns[1].Visible = false;
				this.Search_table.Enabled = false;
				this.rootPanel.ColumnStyles[0].Width = 0;
				this.rootPanel.ColumnStyles[1].Width = 0;
				// The row must become Absolute before a height of 0 collapses it; a percent style
				// with height 0 would be handled by the percent logic instead.
				this.TableButtonandParams.RowStyles[0].SizeType = SizeType.Absolute;
				this.TableButtonandParams.RowStyles[0].Height = 0;
				this.tabControl1.TabPages.Remove(this.tabControl1.TabPages[1]);
				this.tabControl1.TabPages.Remove(this.tabControl1.TabPages[1]);
				this.BtnInsertBlock.Text = "Выбрать";
				this.new_equipment_id = "";
				this.new_equipment_name = "";
			}
			else
			{
				this.Text = "TelroVex - Выбор кабельной продукции";
				this.BtnRotateInsertBlock.Visible = false;
				this.BtnRotateInsertBlock.Enabled = false;
				this.InfoTable.Enabled = true;
				this.InfoTable.Visible = true;
				this.lab_par.Text = "";
				this.Devices_table.RowStyles[2].Height = 0;
				// The cable selection mode shows row 3 at a fixed 40 and hides the parameter
				// caption.
				this.Devices_table.RowStyles[3].Height = 40;
				this.TableButtonandParams.RowStyles[0].SizeType = SizeType.Absolute;
				this.TableButtonandParams.RowStyles[0].Height = 0;
			}

			// The designer columns are replaced by two plain text columns, name and description,
			// sized 35% and 65% of the grid's current width.
			this.Info_data.Columns.Clear();
			DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn.Name = "name";
			DataGridViewTextBoxColumn dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn2.Name = "opis";
			this.Info_data.Columns.AddRange(new DataGridViewColumn[]{dataGridViewTextBoxColumn,dataGridViewTextBoxColumn2});
			this.Info_data.Columns[0].Width = (int)(this.Info_data.Width * 0.35);
			this.Info_data.Columns[1].Width = (int)(this.Info_data.Width * 0.65);
			// Lists are loaded after the layout has been adjusted, and timer_link runs last so
			// that the status row reflects the current connection state.
			this.Load_list_iz();
			this.Load_list_last();
			this.timer_link();
		}
		/// <summary>
		/// Sets the non-public DoubleBuffered property through reflection, since it cannot be set
		/// from outside a Control subclass; this reduces flicker when these tables redraw.
		/// </summary>
		private void SetDoubleBuffer(Control control)
		{
			typeof(Control).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, control, new object[]{true});
		}
		/// <summary>
		/// Updates the connection status area from Globals; it reads and writes the he field shared
		/// with the constructor, so the order of collapsing and restoring matters.
		/// </summary>
		public void timer_link()
		{
			if (Globals.hash_code != "")
			{
				if (this.tableLayoutPanel1.RowStyles[2].Height == 0)
				{
					this.tableLayoutPanel1.RowStyles[2].Height = 20;
				}
				// The label text means "established"; the countdown label is cleared.
				if (Globals.Connection_successful)
				{
					this.label_suc.Text = "установлено";
					this.label_suc.ForeColor = Color.Green;
					this.label_timer.Text = "";
					// Only the cable mode gets its info row restored here, to the saved he height
					// with an 8-pixel separator row.
					if (!(this.Form_type == "UGO") && !(this.Form_type == "UGO_Replace") && !(this.Form_type == "UGO_Add") && this.InfoTable.RowStyles[0].Height == 0)
					{
						this.InfoTable.RowStyles[0].Height = this.he;
						this.InfoTable.RowStyles[1].Height = 8;
						return;
					}
				}
				else
				{
					// The label text means "reconnect in -", and label_timer shows the
					// Globals.Connection_failed value after it.
					this.label_suc.Text = "повторное подключение через -";
					this.label_suc.ForeColor = Color.Red;
					this.label_timer.Text = Globals.Connection_failed.ToString();
					if (this.Form_type == "UGO" || this.Form_type == "UGO_Replace" || this.Form_type == "UGO_Add")
					{
						if (Globals.hash_code != "")
						{
							this.InfoTable.Enabled = true;
							this.InfoTable.Visible = true;
							// In the symbol modes the info panel stays visible, and the selection
							// handler is called with null arguments to refresh its contents for
							// the current device.
							this.DeviceList_SelectionChanged(null, null);
							return;
						}
					}
					else if (this.InfoTable.RowStyles[0].Height != 0)
					{
						this.he = this.InfoTable.RowStyles[0].Height;
						this.InfoTable.RowStyles[0].Height = 0;
						this.InfoTable.RowStyles[1].Height = 0;
						return;
					}
				}
			}
			else
			{
				// Without a hash code, the info rows and the status row are collapsed; he is only
				// overwritten when the row still has a height, so an earlier saved value is not
				// lost.
				if (this.InfoTable.RowStyles[0].Height != 0)
				{
					this.he = this.InfoTable.RowStyles[0].Height;
					this.InfoTable.RowStyles[0].Height = 0;
					this.InfoTable.RowStyles[1].Height = 0;
				}
				if (this.tableLayoutPanel1.RowStyles[2].Height != 0)
				{
					this.tableLayoutPanel1.RowStyles[2].Height = 0;
				}
			}
		}
		/// <summary>
		/// Passes 1 so that a resize only re-lays out the existing columns and does not reload the
		/// pictures.
		/// </summary>
		private void TableListPic_Resize(object sender, EventArgs e)
		{
			pic_size(1);
		}
		/// <summary>
		/// Fits the thumbnail strip into Pic_lab; refa 0 also reloads the thumbnails through
		/// Ygo_list_pic_load. Layout is suspended and the table hidden while it is rebuilt.
		/// </summary>
		public void pic_size(int refa = 0)
		{	
			this.TableListPic.SuspendLayout();
			this.TableListPic.Visible = false;
			int num = this.Pic_lab.Width;
			int num2 = this.Pic_lab.Height;
			float height = this.TableListPic.RowStyles[1].Height;
			// When a scrollbar is showing, 15 pixels are taken off for it before the row height is
			// worked out.
			if (this.TableListPic.VerticalScroll.Enabled)
			{
				num2 -= 15;
			}
			// Thumbnail row height is the available height minus 30, clamped to 50..150; for
			// example, 200 gives 150, 60 gives 50, and 110 gives 80.
			int num3 = num2 - 30;
			if (num3 > 150)
			{
				num3 = 150;
			}
			if (num3 < 50)
			{
				num3 = 50;
			}
			// Relayout happens when the row height changes, the table is narrower than the panel,
			// the columns do not fill the panel, or the table is wider than the panel while its
			// filler column is wider than 15.
			if (num3 != this.TableListPic.RowStyles[1].Height || this.TableListPic.Width < num || (this.TableListPic.ColumnStyles[1].Width + 15f) * this.count_col_pic < (float)num || this.TableListPic.Width > num && this.TableListPic.ColumnStyles[this.TableListPic.ColumnCount - 1].Width > 15f)
			{
				if (this.count_col_pic > 0)
				{
					if (num3 != this.TableListPic.RowStyles[1].Height)
					{
						this.TableListPic.RowStyles[1].Height = (float)num3;
						for (int i = 0; i < this.count_col_pic; i++)
						{
							// Each picture column keeps its aspect ratio: with an old height of
							// 100, a width of 150 and a new height of 120, the ratio is 1.5 and
							// the new width is 180.
							float num4 = this.TableListPic.ColumnStyles[i * 2 + 1].Width / height;
							this.TableListPic.ColumnStyles[i * 2 + 1].Width = (float)num3 * num4;
						}
					}
					// The last column is a filler that takes the remaining panel width, estimated
					// as count × (row height + 15); the filler never goes below 15 pixels.
					if ((float)this.Pic_lab.Width > this.count_col_pic * (this.TableListPic.RowStyles[1].Height + 15f))
					{
						this.TableListPic.ColumnStyles[this.TableListPic.ColumnCount - 1].Width = (float)this.Pic_lab.Width - this.count_col_pic * (this.TableListPic.RowStyles[1].Height + 15f);
					}
					else
					{
						this.TableListPic.ColumnStyles[this.TableListPic.ColumnCount - 1].Width = 15f;
					}
				}
			}
			// refa is 0 only when the caller wants the pictures reloaded; the Resize handler
			// passes 1.
			if (refa == 0)
			{
				this.Ygo_list_pic_load();
			}
			this.TableListPic.ResumeLayout();
			this.TableListPic.Visible = true;
		}
		/// <summary>
		/// Gathers the preview images for the last selected symbol from Globals._ImageListUgo under
		/// keys of the form tag-N. If the tag attribute is empty, the name attribute is used
		/// instead.
		/// </summary>
		public void Ygo_list_pic_load()
		{
			int num = 0;
			// Symbol modes start numbering at 2 and the cable mode at 0.
			if (this.Form_type == "UGO" || this.Form_type == "UGO_Replace" || this.Form_type == "UGO_Add")
			{
				num = 2;
			}
			string text = XmlUtils.GetAttributValue(this.LastUgoData, "tag", "");
			if (text == "")
			{
				text = XmlUtils.GetAttributValue(this.LastUgoData, "name", "");
			}
			string key = text + "-" + num.ToString();
			List<Image> list = new List<Image>();
			List<string> list2 = new List<string>();
			Image Laste_img;
			// Keys are tried in sequence until the first missing one; for example, with tag X in a
			// symbol mode, X-2 and X-3 are taken and the loop stops if X-4 is absent.
			while (Globals._ImageListUgo.TryGetValue(key, out Laste_img))
			{
				list.Add(Laste_img);
				list2.Add(key);
				num++;
				key = text + "-" + num.ToString();
			}
			addListPic(list, list2);
		}
		/// <summary>
		/// Places one PictureBox per image in row 1 of TableListPic, each with its key as Tag for
		/// the hover handlers. Column styles are rebuilt only when the picture count differs from
		/// count_col_pic.
		/// </summary>
		private void addListPic(List<Image> pics, List<string> tags)
		{
			bool flag = false;
			if (pics.Count > 0)
			{
				// flag marks a full rebuild: all column styles are cleared and then re-added as a
				// spacer/picture pair for each image.
				if (this.count_col_pic != pics.Count)
				{
					this.TableListPic.ColumnStyles.Clear();
					this.TableListPic.ColumnCount = 0;
					flag = true;
				}
				for (int i = 0; i < pics.Count; i++)
				{
					PictureBox pictureBox = new PictureBox();
					pictureBox.Dock =  DockStyle.Fill;
					pictureBox.Image = pics[i];
					pictureBox.Tag = tags[i];
					pictureBox.SizeMode =  PictureBoxSizeMode.Zoom;
					// Column width follows the image's aspect ratio at the current row height; for
					// example, a 300×200 image at a row height of 100 gets a width of 150.
					float num = this.TableListPic.RowStyles[1].Height * ((float)pics[i].Width / (float)pics[i].Height);
					pictureBox.MouseMove +=  new MouseEventHandler(this.ListPic_PictureBox_MouseMove);
					pictureBox.MouseLeave +=  new EventHandler(this.ListPic_PictureBox_MouseLeave);
					if (flag)
					{
						this.TableListPic.ColumnCount += 2;
						this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, 15f));
						this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, num));
					}
					else
					{
						// Without a rebuild, only widths that differ are updated, which avoids
						// triggering extra layout passes.
						if (this.TableListPic.ColumnStyles[i * 2 + 1].Width != num)
						{
							this.TableListPic.ColumnStyles[i * 2 + 1].Width = num;
						}
					}
					// Pictures go in odd columns of row 1; the even columns are the 15-pixel
					// spacers.
					this.TableListPic.Controls.Add(pictureBox, i * 2 + 1, 1);
				}
				// After a rebuild, one more column is added as the filler for the leftover width,
				// or 15 pixels if the pictures already fill the panel.
				if (flag)
				{
					this.count_col_pic = pics.Count;
					this.TableListPic.ColumnCount++;
					if ((float)this.Pic_lab.Width > this.count_col_pic * (this.TableListPic.RowStyles[1].Height + 15f))
					{
						this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, (float)this.Pic_lab.Width - this.count_col_pic * (this.TableListPic.RowStyles[1].Height + 15f)));
						return;
					}
					this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, 15f));
					return;
				}
			}
			else if (this.count_col_pic != 1)
			{
				// With no images, a single square placeholder column is built between a spacer and
				// a filler; count_col_pic is set to 1 so this is skipped on later empty calls.
				this.TableListPic.ColumnStyles.Clear();
				this.TableListPic.ColumnCount = 0;
				this.count_col_pic = 1;
				this.TableListPic.ColumnCount += 3;
				this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, 15f));
				this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, this.TableListPic.RowStyles[1].Height));
				this.TableListPic.ColumnStyles.Add(new ColumnStyle( SizeType.Absolute, (float)this.Pic_lab.Width - this.count_col_pic * (this.TableListPic.RowStyles[1].Height + 15f)));
			}
		}
		/// <summary>
		/// Shows the enlarged popup for the hovered thumbnail; the PictureBox Tag holds the image
		/// key set in addListPic.
		/// </summary>
		private void ListPic_PictureBox_MouseMove(object sender, MouseEventArgs e)
		{
			string text = (string)(sender as PictureBox).Tag;
			if (text == null)
			{
				Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Изображение не найдено\n ");
				return;
			}
			// Moving within the same thumbnail returns early, so the popup is not repositioned on
			// every mouse move.
			if (text == TelroVex.InsertBLocks.last_pic_name)
			{
				return;
			}
			// The popup is placed relative to the thumbnail's screen rectangle, which is treated
			// as a square with the row height as its side.
			if (Globals._ImageListUgo.TryGetValue(text, out TelroVex.InsertBLocks.Big_img))
			{
                int height = (int)this.TableListPic.RowStyles[1].Height;
				Point screen_up_left = (sender as PictureBox).PointToScreen(new Point(0,0));
				Point screen_down_right = new Point(screen_up_left.X + height, screen_up_left.Y + height);
				TelroVex.InsertBLocks.last_pic_name = text;
				if (this.form_big_img.Ygo_img.Dock != DockStyle.Fill)
				{
					this.form_big_img.Ygo_img.Dock = DockStyle.Fill;
				}
				int height2;
				int width;
				// The shorter side is scaled to 200 and the longer side keeps the aspect ratio;
				// for example, a 400×200 image becomes 400 wide and 200 high.
				if (InsertBLocks.Big_img.Height < InsertBLocks.Big_img.Width)
				{
					int num3 = 200;
					height2 = num3;
					width = Convert.ToInt32((float)num3 / (float)InsertBLocks.Big_img.Height * (float)InsertBLocks.Big_img.Width);
				}
				else
				{
					int num3 = 200;
					height2 = Convert.ToInt32((float)num3 / (float)InsertBLocks.Big_img.Width * (float)InsertBLocks.Big_img.Height);
					width = num3;
				}
				int num4 = screen_up_left.X;
				int num5 = screen_down_right.X - width;
				int num6 = screen_up_left.Y - height2;
				int num7 = screen_down_right.Y;
				int num8;
				// The popup aligns to the thumbnail's left edge unless it would pass the monitor
				// width or the thumbnail starts beyond the form's right edge; in that case it
				// aligns its right edge with the thumbnail's right edge.
				if (num4 + width > this.Monit_w || num4 > this.PointToScreen(new Point(0, 0)).X + this.Width)
				{
					num8 = num5;
				}
				else
				{
					num8 = num4;
				}
				int num9;
				// Normally the popup sits below the thumbnail, overlapping it by 10 pixels; if
				// that would pass the monitor or the form's bottom, it goes above, also
				// overlapping by 10.
				if (num7 + height2 > this.Monit_h || num7 > this.PointToScreen(new Point(0, 0)).Y + this.Height)
				{
					num9 = num6 + 10;
				}
				else
				{
					num9 = num7 - 10;
				}
				this.form_big_img.Size = new Size(width, height2);
				this.form_big_img.Location = new Point(num8, num9);
				this.form_big_img.Ygo_img.Image = InsertBLocks.Big_img;
				if (this.form_big_img.Visible)
				{
					this.form_big_img.Visible = true;
				}
				// Big_Img_act works as a Hide/Show state flag, so Show is called only once per
				// hover rather than on each move.
				if ( TelroVex.InsertBLocks.Big_Img_act == "Hide")
				{
					TelroVex.InsertBLocks.Big_Img_act = "Show";
					this.form_big_img.Show(this);
				}
			}
		}
		/// <summary>
		/// Hides the popup and clears last_pic_name so the next hover is treated as new; it does
		/// nothing while the popup's mouse flag is set.
		/// </summary>
		public void ListPic_PictureBox_MouseLeave(object sender, EventArgs e)
		{
			if (TelroVex.InsertBLocks.Big_Img_act != "Hide" && !this.form_big_img.mouse )
			{
				TelroVex.InsertBLocks.Big_Img_act = "Hide";
				last_pic_name = "";
				this.form_big_img.Hide();
			}
		}
		/// <summary>
		/// Fills the favourites grid, sorted by name, from the product list in "UGO"/"UGO_Add"
		/// modes or from the cable list in the cable mode; "UGO_Replace" adds no rows.
		/// </summary>
		public void Load_list_iz()
		{
			if (Form_type == "UGO" || Form_type == "UGO_Add")
			{
				foreach (Items_list_with_image items_list_with_image in from p in Globals.Product_Iz_list
				                                                       orderby p.name
				                                                       select p)
				{
					DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
					dataGridViewTextBoxCell.Value =  items_list_with_image.name;
					// The text cell's Tag carries the item tag used to identify it; the image
					// cell's Tag carries the favourite state shown by its image.
					dataGridViewTextBoxCell.Tag =  items_list_with_image.tag;
					DataGridViewImageCell dataGridViewImageCell = new DataGridViewImageCell();
					dataGridViewImageCell.Value =  items_list_with_image.FavImage;
					dataGridViewImageCell.Tag =  items_list_with_image.FavState;
					DataGridViewRow dataGridViewRow = new DataGridViewRow();
					dataGridViewRow.Cells.AddRange( new DataGridViewCell[]
					{
						dataGridViewTextBoxCell,
						dataGridViewImageCell
					});
					this.ListFavoriteDevices.Rows.Add(dataGridViewRow);
				}
			}
			else if ( this.Form_type != "UGO_Replace")
			{
				foreach (Items_list_with_image items_list_with_image2 in from p in Globals.Cabel_Iz_list
				                                                        orderby p.name
				                                                        select p)
				{
					DataGridViewTextBoxCell dataGridViewTextBoxCell2 = new DataGridViewTextBoxCell();
					dataGridViewTextBoxCell2.Value =  items_list_with_image2.name;
					dataGridViewTextBoxCell2.Tag =  items_list_with_image2.tag;
					DataGridViewImageCell dataGridViewImageCell2 = new DataGridViewImageCell();
					dataGridViewImageCell2.Value =  items_list_with_image2.FavImage;
					dataGridViewImageCell2.Tag =  items_list_with_image2.FavState;
					DataGridViewRow dataGridViewRow2 = new DataGridViewRow();
					dataGridViewRow2.Cells.AddRange( new DataGridViewCell[]
					{
						dataGridViewTextBoxCell2,
						dataGridViewImageCell2
					});
					this.ListFavoriteDevices.Rows.Add(dataGridViewRow2);
				}
			}
			// The first cell is selected only when there is at least one row; an empty grid is
			// left without a selection.
			if (this.ListFavoriteDevices.RowCount > 0)
			{
				this.ListFavoriteDevices.Rows[0].Cells[0].Selected = true;
			}
		}
		/// <summary>
		/// Rebuilds the recent grid from scratch, walking the global list from its end so the last
		/// added item is shown first.
		/// </summary>
		public void Load_list_last()
		{
			this.ListLastDevices.Rows.Clear();
			if (Form_type == "UGO" || Form_type == "UGO_Add")
			{
				for (int i = Globals.Product_Last_list.Count - 1; i >= 0; i--)
				{
					Items_list_with_image items_list_with_image = Globals.Product_Last_list[i];
					DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
					dataGridViewTextBoxCell.Value =  items_list_with_image.name;
					dataGridViewTextBoxCell.Tag =  items_list_with_image.tag;
					DataGridViewRow dataGridViewRow = new DataGridViewRow();
					dataGridViewRow.Cells.AddRange( new DataGridViewCell[]
					{
						dataGridViewTextBoxCell
					});
					this.ListLastDevices.Rows.Add(dataGridViewRow);
				}
			}
			else if( this.Form_type != "UGO_Replace")
			{
				for (int i = Globals.Cabel_Last_list.Count - 1; i >= 0; i--)
				{
					Items_list_with_image items_list_with_image2 = Globals.Cabel_Last_list[i];
					DataGridViewTextBoxCell dataGridViewTextBoxCell2 = new DataGridViewTextBoxCell();
					dataGridViewTextBoxCell2.Value =  items_list_with_image2.name;
					dataGridViewTextBoxCell2.Tag =  items_list_with_image2.tag;
					DataGridViewRow dataGridViewRow2 = new DataGridViewRow();
					dataGridViewRow2.Cells.AddRange( new DataGridViewCell[]
					{
						dataGridViewTextBoxCell2
					});
					this.ListLastDevices.Rows.Add(dataGridViewRow2);
				}
			}
			if (this.ListLastDevices.RowCount > 0)
			{
				this.ListLastDevices.Rows[0].Cells[0].Selected = true;
			}
		}
		/// <summary>
		/// Restores the saved window position and size, and attaches the drag handlers for the two
		/// splitter panels.
		/// </summary>
		private void InsertBLocks_Load(object sender, EventArgs e)
		{
			Point inserBlocksLocation = TelroVex.Properties.Settings.Default.InsertBlocksLocation;
			
			// The saved position is used only if it lies strictly inside the primary screen;
			// otherwise the window's top-left corner is put at the screen centre.
			if (TelroVex.Properties.Settings.Default.InsertBlocksLocation.X > 0 && TelroVex.Properties.Settings.Default.InsertBlocksLocation.X < this.Monit_w && TelroVex.Properties.Settings.Default.InsertBlocksLocation.Y > 0 && TelroVex.Properties.Settings.Default.InsertBlocksLocation.Y < this.Monit_h)
			{
				base.Location = TelroVex.Properties.Settings.Default.InsertBlocksLocation;
			}
			else
			{
				base.Location = new Point(this.Monit_w / 2, this.Monit_h / 2);
			}
			Size inserBlocksSize = TelroVex.Properties.Settings.Default.InsertBlocksSize;
			// The saved size is applied without any bounds check.
			base.Size = TelroVex.Properties.Settings.Default.InsertBlocksSize;
			// Dragging panel1 with the left button held resizes root columns 0 and 2 as
			// percentages of rootPanel's width.
			this.panel1.MouseMove += delegate(object s, MouseEventArgs e2)
			{
				if (e2.Button == MouseButtons.Left && (s as Control).Capture)
				{
					this.rootPanel.SuspendLayout();
					this.TableButtonandParams.SuspendLayout();
					Point point = (s as Control).PointToScreen(e2.Location);
					int x = this.rootPanel.PointToClient(Control.MousePosition).X;
					int num = x - this.splitPointX;
					// num2 / width is the cursor's X position as a percent of the panel; for
					// example, x 300 of 800 gives 37.5, so column 2 would become 62.5.
					float num2 = (float)x * 100f;
					float width = (float)this.rootPanel.Width;
					// When column 2 shrinks below 50% it snaps to 50/50, and when it grows beyond
					// 75% it snaps to 25/75, so the drag keeps it roughly between 50 and 75
					// percent.
					if (this.rootPanel.ColumnStyles[2].Width > 100f - num2 / width)
					{
						if (this.rootPanel.ColumnStyles[2].Width < 50f || 100f - num2 / width < 50f)
						{
							this.rootPanel.ColumnStyles[0].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[0].Width = 50f;
							this.rootPanel.ColumnStyles[2].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[2].Width = 50f;
						}
						else
						{
							this.rootPanel.ColumnStyles[0].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[0].Width = num2 / width;
							this.rootPanel.ColumnStyles[2].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[2].Width = 100f - num2 / width;
						}
					}
					else if (this.rootPanel.ColumnStyles[2].Width < 100f - num2 / width)
					{
						if (this.rootPanel.ColumnStyles[2].Width > 75f || 100f - num2 / width > 75f)
						{
							this.rootPanel.ColumnStyles[0].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[0].Width = 25f;
							this.rootPanel.ColumnStyles[2].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[2].Width = 75f;
						}
						else
						{
							this.rootPanel.ColumnStyles[0].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[0].Width = num2 / width;
							this.rootPanel.ColumnStyles[2].SizeType = SizeType.Percent;
							this.rootPanel.ColumnStyles[2].Width = 100f - num2 / width;
						}
					}
					this.rootPanel.ResumeLayout(false);
					this.TableButtonandParams.ResumeLayout(false);
					return;
				}
			};
			// Dragging panel3 splits InfoTable rows 0 and 2 by the cursor's Y position as a
			// percent of the table's height; negative values are clamped to 0.
			this.panel3.MouseMove += delegate(object s, MouseEventArgs e2)
			{
				if (e2.Button == MouseButtons.Left && (s as Control).Capture)
				{
					Point point2 = (s as Control).PointToScreen(e2.Location);
					int y = this.InfoTable.PointToClient(Control.MousePosition).Y;
					int num3 = y - this.splitPointY;
					float num4 = (float)y * 100f;
					float height = (float)this.InfoTable.Height;
					if (num4 < 0f)
					{
						num4 = 0f;
					}
					// At 100% or more, row 0 takes the full height and row 2 collapses to 0.
					if (num4 / height >= 100f)
					{
						this.InfoTable.RowStyles[0].SizeType = SizeType.Percent;
						this.InfoTable.RowStyles[0].Height = 100f;
						this.InfoTable.RowStyles[2].SizeType = SizeType.Percent;
						this.InfoTable.RowStyles[2].Height = 0f;
						return;
					}
					this.InfoTable.RowStyles[0].SizeType = SizeType.Percent;
					this.InfoTable.RowStyles[0].Height = num4 / height;
					this.InfoTable.RowStyles[2].SizeType = SizeType.Percent;
					this.InfoTable.RowStyles[2].Height = 100f - num4 / height;
				}
			};
		}

		/// <summary>
		/// Escape closes the form. Enter either runs the search or inserts the selected item,
		/// depending on which control inside splitContainer1 is active.
		/// </summary>
		private void InsertBLocks_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				base.Close();
				return;
			}
			// Enter does nothing unless the search box, the search table, or one of the three
			// device lists is active.
			if (e.KeyCode == Keys.Return)
			{
				if(splitContainer1.ActiveControl == edtFind || splitContainer1.ActiveControl == Search_table)
				{
					BtnFind_Click(null, null);
				}else
				if ((splitContainer1.ActiveControl == ListDevices || splitContainer1.ActiveControl == ListFavoriteDevices || splitContainer1.ActiveControl == ListLastDevices) )
				{
					BtnInsertBlock_Click(null, null);
				}
			}
		}

	}
}
