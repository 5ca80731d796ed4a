using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TelroVex
{
    public partial class InsertBLocks : Form
    {

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertBLocks));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            imageList1 = new System.Windows.Forms.ImageList(components);
            pnlFind = new System.Windows.Forms.Panel();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            rootPanel = new System.Windows.Forms.TableLayoutPanel();
            Devices_table = new System.Windows.Forms.TableLayoutPanel();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabYGO = new System.Windows.Forms.TabPage();
            ListDevices = new System.Windows.Forms.DataGridView();
            Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            tabFav = new System.Windows.Forms.TabPage();
            ListFavoriteDevices = new System.Windows.Forms.DataGridView();
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            tabLast = new System.Windows.Forms.TabPage();
            ListLastDevices = new System.Windows.Forms.DataGridView();
            dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ListViewLastUsed = new System.Windows.Forms.ListView();
            Search_table = new System.Windows.Forms.TableLayoutPanel();
            edtFind = new System.Windows.Forms.TextBox();
            Find_but = new System.Windows.Forms.Button();
            TableButtonandParams = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            BtnInsertBlock = new System.Windows.Forms.Button();
            BtnRotateInsertBlock = new System.Windows.Forms.Button();
            BtnExit = new System.Windows.Forms.Button();
            Table_ParamsandPic = new System.Windows.Forms.TableLayoutPanel();
            panel_Table_params = new System.Windows.Forms.Panel();
            Table_params = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            UGOImage = new System.Windows.Forms.PictureBox();
            fake_space = new System.Windows.Forms.CheckBox();
            lab_par = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            Split_butt = new System.Windows.Forms.Button();
            imageList2 = new System.Windows.Forms.ImageList(components);
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            TreeViewGroups = new System.Windows.Forms.TreeView();
            panel4 = new System.Windows.Forms.Panel();
            tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            lab_kat = new System.Windows.Forms.Label();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            label_timer = new System.Windows.Forms.Label();
            label_suc = new System.Windows.Forms.Label();
            label_pod = new System.Windows.Forms.Label();
            InfoTable = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            Info_data = new System.Windows.Forms.DataGridView();
            name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            opis = new System.Windows.Forms.DataGridViewTextBoxColumn();
            im = new System.Windows.Forms.DataGridViewImageColumn();
            tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            lab_inf = new System.Windows.Forms.Label();
            ImagePanel = new System.Windows.Forms.TableLayoutPanel();
            panel5 = new System.Windows.Forms.Panel();
            tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
            lab_img = new System.Windows.Forms.Label();
            Pic_lab = new System.Windows.Forms.Panel();
            TableListPic = new System.Windows.Forms.TableLayoutPanel();
            panel3 = new System.Windows.Forms.Panel();
            SplitterInfo = new System.Windows.Forms.Button();
            imageList5 = new System.Windows.Forms.ImageList(components);
            imageList3 = new System.Windows.Forms.ImageList(components);
            imageList4 = new System.Windows.Forms.ImageList(components);
            ToolTipInfo = new System.Windows.Forms.ToolTip(components);
            ToolTipWar = new System.Windows.Forms.ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            rootPanel.SuspendLayout();
            Devices_table.SuspendLayout();
            tabControl1.SuspendLayout();
            tabYGO.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ListDevices).BeginInit();
            tabFav.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ListFavoriteDevices).BeginInit();
            tabLast.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ListLastDevices).BeginInit();
            Search_table.SuspendLayout();
            TableButtonandParams.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            Table_ParamsandPic.SuspendLayout();
            panel_Table_params.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)UGOImage).BeginInit();
            panel1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel4.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            tableLayoutPanel7.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            InfoTable.SuspendLayout();
            tableLayoutPanel9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)Info_data).BeginInit();
            tableLayoutPanel10.SuspendLayout();
            ImagePanel.SuspendLayout();
            panel5.SuspendLayout();
            tableLayoutPanel13.SuspendLayout();
            Pic_lab.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // imageList1
            // 
            imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "folder1op.png");
            imageList1.Images.SetKeyName(1, "folder3.png");
            imageList1.Images.SetKeyName(2, "folder1.png");
            imageList1.Images.SetKeyName(3, "fav_like.png");
            imageList1.Images.SetKeyName(4, "fav_unlike.png");
            // 
            // pnlFind
            // 
            pnlFind.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlFind.Location = new System.Drawing.Point(3, 571);
            pnlFind.Name = "pnlFind";
            pnlFind.Size = new System.Drawing.Size(501, 24);
            pnlFind.TabIndex = 2;
            // 
            // splitContainer1
            // 
            splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            splitContainer1.Cursor = System.Windows.Forms.Cursors.SizeWE;
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(rootPanel);
            splitContainer1.Panel1.Cursor = System.Windows.Forms.Cursors.Default;
            splitContainer1.Panel1MinSize = 700;
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            splitContainer1.Panel2.Controls.Add(InfoTable);
            splitContainer1.Panel2.Cursor = System.Windows.Forms.Cursors.Default;
            splitContainer1.Panel2MinSize = 300;
            splitContainer1.Size = new System.Drawing.Size(1008, 611);
            splitContainer1.SplitterDistance = 700;
            splitContainer1.TabIndex = 106;
            splitContainer1.TabStop = false;
            // 
            // rootPanel
            // 
            rootPanel.ColumnCount = 3;
            rootPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            rootPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            rootPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            rootPanel.Controls.Add(Devices_table, 2, 0);
            rootPanel.Controls.Add(panel1, 1, 0);
            rootPanel.Controls.Add(tableLayoutPanel1, 0, 0);
            rootPanel.Cursor = System.Windows.Forms.Cursors.Default;
            rootPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            rootPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            rootPanel.Location = new System.Drawing.Point(0, 0);
            rootPanel.Margin = new System.Windows.Forms.Padding(0);
            rootPanel.Name = "rootPanel";
            rootPanel.RowCount = 1;
            rootPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            rootPanel.Size = new System.Drawing.Size(700, 611);
            rootPanel.TabIndex = 100;
            // 
            // Devices_table
            // 
            Devices_table.BackColor = System.Drawing.SystemColors.Control;
            Devices_table.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            Devices_table.ColumnCount = 1;
            Devices_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            Devices_table.Controls.Add(tabControl1, 0, 1);
            Devices_table.Controls.Add(Search_table, 0, 0);
            Devices_table.Controls.Add(TableButtonandParams, 0, 3);
            Devices_table.Controls.Add(lab_par, 0, 2);
            Devices_table.Cursor = System.Windows.Forms.Cursors.Default;
            Devices_table.Dock = System.Windows.Forms.DockStyle.Fill;
            Devices_table.Location = new System.Drawing.Point(215, 0);
            Devices_table.Margin = new System.Windows.Forms.Padding(0);
            Devices_table.MinimumSize = new System.Drawing.Size(420, 510);
            Devices_table.Name = "Devices_table";
            Devices_table.RowCount = 4;
            Devices_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            Devices_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            Devices_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            Devices_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            Devices_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            Devices_table.Size = new System.Drawing.Size(485, 611);
            Devices_table.TabIndex = 105;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabYGO);
            tabControl1.Controls.Add(tabFav);
            tabControl1.Controls.Add(tabLast);
            tabControl1.Cursor = System.Windows.Forms.Cursors.Default;
            tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            tabControl1.Location = new System.Drawing.Point(1, 30);
            tabControl1.Margin = new System.Windows.Forms.Padding(0);
            tabControl1.MinimumSize = new System.Drawing.Size(207, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(483, 358);
            tabControl1.TabIndex = 4;
            tabControl1.DrawItem += TabControlOnDrawItem;
            tabControl1.Selecting += tabControl1_Selecting;
            // 
            // tabYGO
            // 
            tabYGO.BackColor = System.Drawing.Color.White;
            tabYGO.Controls.Add(ListDevices);
            tabYGO.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            tabYGO.Location = new System.Drawing.Point(4, 22);
            tabYGO.Margin = new System.Windows.Forms.Padding(0);
            tabYGO.Name = "tabYGO";
            tabYGO.Size = new System.Drawing.Size(475, 332);
            tabYGO.TabIndex = 0;
            tabYGO.Text = "Список устройств ";
            // 
            // ListDevices
            // 
            ListDevices.AllowUserToAddRows = false;
            ListDevices.AllowUserToDeleteRows = false;
            ListDevices.AllowUserToResizeColumns = false;
            ListDevices.AllowUserToResizeRows = false;
            ListDevices.BackgroundColor = System.Drawing.SystemColors.Window;
            ListDevices.BorderStyle = System.Windows.Forms.BorderStyle.None;
            ListDevices.ColumnHeadersVisible = false;
            ListDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Column1, Column3 });
            ListDevices.Cursor = System.Windows.Forms.Cursors.Default;
            ListDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            ListDevices.Location = new System.Drawing.Point(0, 0);
            ListDevices.Margin = new System.Windows.Forms.Padding(0);
            ListDevices.MultiSelect = false;
            ListDevices.Name = "ListDevices";
            ListDevices.ReadOnly = true;
            ListDevices.RowHeadersVisible = false;
            ListDevices.RowTemplate.ReadOnly = true;
            ListDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            ListDevices.ShowCellToolTips = false;
            ListDevices.ShowEditingIcon = false;
            ListDevices.ShowRowErrors = false;
            ListDevices.Size = new System.Drawing.Size(475, 332);
            ListDevices.TabIndex = 5;
            ListDevices.TabStop = false;
            ListDevices.CellMouseClick += new DataGridViewCellMouseEventHandler(this.DeviceList_CellMouseClick);
            ListDevices.CellMouseDoubleClick += ListDevices_CellMouseDoubleClick;
            ListDevices.Scroll += new ScrollEventHandler(this.ListDevices_Scroll);
            ListDevices.SelectionChanged += new EventHandler(this.DeviceList_SelectionChanged);
            ListDevices.Enter += new EventHandler(this.ListViewDevices_Enter);
            ListDevices.MouseMove += new MouseEventHandler(this.ListDevices_MouseMove);
            // 
            // Column1
            // 
            Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column1.HeaderText = "Column1";
            Column1.Name = "Column1";
            Column1.ReadOnly = true;
            // 
            // Column3
            // 
            Column3.FillWeight = 16F;
            Column3.HeaderText = "Column3";
            Column3.MinimumWidth = 16;
            Column3.Name = "Column3";
            Column3.ReadOnly = true;
            Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Column3.Width = 16;
            // 
            // tabFav
            // 
            tabFav.BackColor = System.Drawing.Color.White;
            tabFav.Controls.Add(ListFavoriteDevices);
            tabFav.Location = new System.Drawing.Point(4, 22);
            tabFav.Margin = new System.Windows.Forms.Padding(0);
            tabFav.Name = "tabFav";
            tabFav.Size = new System.Drawing.Size(475, 332);
            tabFav.TabIndex = 1;
            tabFav.Text = "Избранное ";
            // 
            // ListFavoriteDevices
            // 
            ListFavoriteDevices.AllowUserToAddRows = false;
            ListFavoriteDevices.AllowUserToDeleteRows = false;
            ListFavoriteDevices.AllowUserToResizeColumns = false;
            ListFavoriteDevices.AllowUserToResizeRows = false;
            ListFavoriteDevices.BackgroundColor = System.Drawing.SystemColors.Window;
            ListFavoriteDevices.BorderStyle = System.Windows.Forms.BorderStyle.None;
            ListFavoriteDevices.ColumnHeadersVisible = false;
            ListFavoriteDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { dataGridViewTextBoxColumn1, dataGridViewImageColumn1 });
            ListFavoriteDevices.Cursor = System.Windows.Forms.Cursors.Default;
            ListFavoriteDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            ListFavoriteDevices.Location = new System.Drawing.Point(0, 0);
            ListFavoriteDevices.Margin = new System.Windows.Forms.Padding(0);
            ListFavoriteDevices.MultiSelect = false;
            ListFavoriteDevices.Name = "ListFavoriteDevices";
            ListFavoriteDevices.ReadOnly = true;
            ListFavoriteDevices.RowHeadersVisible = false;
            ListFavoriteDevices.RowTemplate.ReadOnly = true;
            ListFavoriteDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            ListFavoriteDevices.ShowCellToolTips = false;
            ListFavoriteDevices.ShowEditingIcon = false;
            ListFavoriteDevices.ShowRowErrors = false;
            ListFavoriteDevices.Size = new System.Drawing.Size(475, 332);
            ListFavoriteDevices.TabIndex = 6;
            ListFavoriteDevices.CellMouseClick += new DataGridViewCellMouseEventHandler(this.DeviceList_CellMouseClick);
            ListFavoriteDevices.CellMouseDoubleClick += ListFavoriteDevice_CellMouseDoubleClick;
            ListFavoriteDevices.SelectionChanged += new EventHandler(this.DeviceList_SelectionChanged);
            ListFavoriteDevices.Enter += new EventHandler(this.ListFavoriteDevices_Enter);
            ListFavoriteDevices.MouseMove += new MouseEventHandler(this.ListDevices_MouseMove);
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTextBoxColumn1.HeaderText = "Column1";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewImageColumn1
            // 
            dataGridViewImageColumn1.FillWeight = 16F;
            dataGridViewImageColumn1.HeaderText = "Column3";
            dataGridViewImageColumn1.MinimumWidth = 16;
            dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            dataGridViewImageColumn1.ReadOnly = true;
            dataGridViewImageColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            dataGridViewImageColumn1.Width = 16;
            // 
            // tabLast
            // 
            tabLast.BackColor = System.Drawing.Color.White;
            tabLast.Controls.Add(ListLastDevices);
            tabLast.Controls.Add(ListViewLastUsed);
            tabLast.Location = new System.Drawing.Point(4, 22);
            tabLast.Margin = new System.Windows.Forms.Padding(0);
            tabLast.Name = "tabLast";
            tabLast.Size = new System.Drawing.Size(475, 332);
            tabLast.TabIndex = 2;
            tabLast.Text = "Недавние ";
            // 
            // ListLastDevices
            // 
            ListLastDevices.AllowUserToAddRows = false;
            ListLastDevices.AllowUserToDeleteRows = false;
            ListLastDevices.AllowUserToResizeColumns = false;
            ListLastDevices.AllowUserToResizeRows = false;
            ListLastDevices.BackgroundColor = System.Drawing.SystemColors.Window;
            ListLastDevices.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            ListLastDevices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            ListLastDevices.ColumnHeadersVisible = false;
            ListLastDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { dataGridViewTextBoxColumn2 });
            ListLastDevices.Cursor = System.Windows.Forms.Cursors.Default;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            ListLastDevices.DefaultCellStyle = dataGridViewCellStyle2;
            ListLastDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            ListLastDevices.Location = new System.Drawing.Point(0, 0);
            ListLastDevices.Margin = new System.Windows.Forms.Padding(0);
            ListLastDevices.MultiSelect = false;
            ListLastDevices.Name = "ListLastDevices";
            ListLastDevices.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            ListLastDevices.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            ListLastDevices.RowHeadersVisible = false;
            ListLastDevices.RowTemplate.ReadOnly = true;
            ListLastDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            ListLastDevices.ShowCellToolTips = false;
            ListLastDevices.ShowEditingIcon = false;
            ListLastDevices.ShowRowErrors = false;
            ListLastDevices.Size = new System.Drawing.Size(475, 332);
            ListLastDevices.TabIndex = 8;
            ListLastDevices.TabStop = false;
            ListLastDevices.CellMouseClick += DeviceList_CellMouseClick;
            ListLastDevices.CellMouseDoubleClick += ListLastDevices_CellMouseDoubleClick;
            ListLastDevices.SelectionChanged += DeviceList_SelectionChanged;
            ListLastDevices.Enter += ListViewLastUsed_Enter;
            ListLastDevices.MouseMove += ListDevices_MouseMove;
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTextBoxColumn2.HeaderText = "Column1";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // ListViewLastUsed
            // 
            ListViewLastUsed.Activation = System.Windows.Forms.ItemActivation.OneClick;
            ListViewLastUsed.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            ListViewLastUsed.BorderStyle = System.Windows.Forms.BorderStyle.None;
            ListViewLastUsed.Dock = System.Windows.Forms.DockStyle.Fill;
            ListViewLastUsed.HideSelection = false;
            ListViewLastUsed.Location = new System.Drawing.Point(0, 0);
            ListViewLastUsed.MultiSelect = false;
            ListViewLastUsed.Name = "ListViewLastUsed";
            ListViewLastUsed.Size = new System.Drawing.Size(475, 332);
            ListViewLastUsed.Sorting = System.Windows.Forms.SortOrder.Ascending;
            ListViewLastUsed.TabIndex = 7;
            ListViewLastUsed.UseCompatibleStateImageBehavior = false;
            ListViewLastUsed.View = System.Windows.Forms.View.Tile;
            // 
            // Search_table
            // 
            Search_table.ColumnCount = 2;
            Search_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            Search_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            Search_table.Controls.Add(edtFind, 0, 0);
            Search_table.Controls.Add(Find_but, 1, 0);
            Search_table.Dock = System.Windows.Forms.DockStyle.Fill;
            Search_table.Location = new System.Drawing.Point(1, 1);
            Search_table.Margin = new System.Windows.Forms.Padding(0);
            Search_table.Name = "Search_table";
            Search_table.RowCount = 1;
            Search_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            Search_table.Size = new System.Drawing.Size(483, 28);
            Search_table.TabIndex = 8;
            // 
            // edtFind
            // 
            edtFind.Dock = System.Windows.Forms.DockStyle.Fill;
            edtFind.ForeColor = System.Drawing.SystemColors.GrayText;
            edtFind.Location = new System.Drawing.Point(3, 4);
            edtFind.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            edtFind.Name = "edtFind";
            edtFind.Size = new System.Drawing.Size(477, 20);
            edtFind.TabIndex = 2;
            edtFind.Text = "Поиск";
            edtFind.TextChanged += new EventHandler(this.edtFind_TextChanged);
            edtFind.Enter += new EventHandler(this.edtFind_Enter);
            edtFind.Leave += new EventHandler(this.edtFind_Leave);
            // 
            // Find_but
            // 
            Find_but.Location = new System.Drawing.Point(486, 3);
            Find_but.Name = "Find_but";
            Find_but.Size = new System.Drawing.Size(1, 23);
            Find_but.TabIndex = 3;
            Find_but.Text = "Найти";
            Find_but.UseVisualStyleBackColor = true;
            Find_but.Click += new EventHandler(this.BtnFind_Click);
            // 
            // TableButtonandParams
            // 
            TableButtonandParams.ColumnCount = 1;
            TableButtonandParams.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            TableButtonandParams.Controls.Add(tableLayoutPanel4, 0, 1);
            TableButtonandParams.Controls.Add(Table_ParamsandPic, 0, 0);
            TableButtonandParams.Dock = System.Windows.Forms.DockStyle.Fill;
            TableButtonandParams.Location = new System.Drawing.Point(1, 410);
            TableButtonandParams.Margin = new System.Windows.Forms.Padding(0);
            TableButtonandParams.Name = "TableButtonandParams";
            TableButtonandParams.RowCount = 2;
            TableButtonandParams.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            TableButtonandParams.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            TableButtonandParams.Size = new System.Drawing.Size(483, 200);
            TableButtonandParams.TabIndex = 104;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 4;
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 210F));
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 125F));
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            tableLayoutPanel4.Controls.Add(BtnRotateInsertBlock, 0, 0);
            tableLayoutPanel4.Controls.Add(BtnExit, 3, 0);
            tableLayoutPanel4.Controls.Add(BtnInsertBlock, 1, 0);
            tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel4.Location = new System.Drawing.Point(0, 160);
            tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new System.Drawing.Size(483, 40);
            tableLayoutPanel4.TabIndex = 112;
            // 
            // BtnInsertBlock
            // 
            BtnInsertBlock.Cursor = System.Windows.Forms.Cursors.Hand;
            BtnInsertBlock.Dock = System.Windows.Forms.DockStyle.Fill;
            BtnInsertBlock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            BtnInsertBlock.Image = ((System.Drawing.Image)(resources.GetObject("BtnInsertBlock.Image")));
            BtnInsertBlock.Location = new System.Drawing.Point(213, 3);
            BtnInsertBlock.MinimumSize = new System.Drawing.Size(119, 34);
            BtnInsertBlock.Name = "BtnInsertBlock";
            BtnInsertBlock.Size = new System.Drawing.Size(119, 34);
            BtnInsertBlock.TabIndex = 17;
            BtnInsertBlock.Text = "Вставить";
            BtnInsertBlock.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            BtnInsertBlock.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            BtnInsertBlock.UseVisualStyleBackColor = true;
            BtnInsertBlock.Click += new EventHandler(this.BtnInsertBlock_Click);
            // 
            // BtnRotateInsertBlock
            // 
            BtnRotateInsertBlock.Cursor = System.Windows.Forms.Cursors.Hand;
            BtnRotateInsertBlock.Dock = System.Windows.Forms.DockStyle.Fill;
            BtnRotateInsertBlock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            BtnRotateInsertBlock.Image = ((System.Drawing.Image)(resources.GetObject("BtnRotateInsertBlock.Image")));
            BtnRotateInsertBlock.Location = new System.Drawing.Point(3, 3);
            BtnRotateInsertBlock.MinimumSize = new System.Drawing.Size(204, 34);
            BtnRotateInsertBlock.Name = "BtnRotateInsertBlock";
            BtnRotateInsertBlock.Size = new System.Drawing.Size(204, 34);
            BtnRotateInsertBlock.TabIndex = 13;
            BtnRotateInsertBlock.Text = "Вставить и повернуть";
            BtnRotateInsertBlock.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            BtnRotateInsertBlock.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            BtnRotateInsertBlock.UseVisualStyleBackColor = true;
            BtnRotateInsertBlock.Click += new EventHandler(this.BtnInsertBlock_Click);
            // 
            // BtnExit
            // 
            BtnExit.AutoSize = true;
            BtnExit.Cursor = System.Windows.Forms.Cursors.Hand;
            BtnExit.Dock = System.Windows.Forms.DockStyle.Fill;
            BtnExit.Image = (System.Drawing.Image)resources.GetObject("BtnExit.Image");
            BtnExit.Location = new System.Drawing.Point(386, 3);
            BtnExit.MinimumSize = new System.Drawing.Size(94, 34);
            BtnExit.Name = "BtnExit";
            BtnExit.Size = new System.Drawing.Size(94, 34);
            BtnExit.TabIndex = 14;
            BtnExit.Text = "Отмена";
            BtnExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            BtnExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            BtnExit.UseVisualStyleBackColor = true;
            BtnExit.Click += new EventHandler(this.BtnExit_Click);
            // 
            // Table_ParamsandPic
            // 
            Table_ParamsandPic.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            Table_ParamsandPic.ColumnCount = 2;
            Table_ParamsandPic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            Table_ParamsandPic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            Table_ParamsandPic.Controls.Add(panel_Table_params, 1, 0);
            Table_ParamsandPic.Controls.Add(tableLayoutPanel2, 0, 0);
            Table_ParamsandPic.Dock = System.Windows.Forms.DockStyle.Fill;
            Table_ParamsandPic.Location = new System.Drawing.Point(0, 0);
            Table_ParamsandPic.Margin = new System.Windows.Forms.Padding(0);
            Table_ParamsandPic.Name = "Table_ParamsandPic";
            Table_ParamsandPic.RowCount = 1;
            Table_ParamsandPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            Table_ParamsandPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 159F));
            Table_ParamsandPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 159F));
            Table_ParamsandPic.Size = new System.Drawing.Size(483, 160);
            Table_ParamsandPic.TabIndex = 0;
            // 
            // panel_Table_params
            // 
            panel_Table_params.AutoScroll = true;
            panel_Table_params.BackColor = System.Drawing.SystemColors.Control;
            panel_Table_params.Controls.Add(Table_params);
            panel_Table_params.Cursor = System.Windows.Forms.Cursors.Default;
            panel_Table_params.Dock = System.Windows.Forms.DockStyle.Fill;
            panel_Table_params.Location = new System.Drawing.Point(202, 1);
            panel_Table_params.Margin = new System.Windows.Forms.Padding(0);
            panel_Table_params.Name = "panel_Table_params";
            panel_Table_params.Size = new System.Drawing.Size(280, 158);
            panel_Table_params.TabIndex = 19;
            // 
            // Table_params
            // 
            Table_params.AutoScroll = true;
            Table_params.AutoSize = true;
            Table_params.ColumnCount = 4;
            Table_params.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Table_params.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            Table_params.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Table_params.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            Table_params.Dock = System.Windows.Forms.DockStyle.Fill;
            Table_params.Location = new System.Drawing.Point(0, 0);
            Table_params.Margin = new System.Windows.Forms.Padding(0);
            Table_params.Name = "Table_params";
            Table_params.RowCount = 1;
            Table_params.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 172F));
            Table_params.Size = new System.Drawing.Size(280, 158);
            Table_params.TabIndex = 20;
            Table_params.MouseDown += new MouseEventHandler(ParamsPanel_MouseDown);
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(UGOImage, 0, 0);
            tableLayoutPanel2.Controls.Add(fake_space, 0, 1);
            tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel2.Location = new System.Drawing.Point(1, 1);
            tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel2.Size = new System.Drawing.Size(200, 158);
            tableLayoutPanel2.TabIndex = 20;
            // 
            // UGOImage
            // 
            UGOImage.BackColor = System.Drawing.SystemColors.Window;
            UGOImage.Dock = System.Windows.Forms.DockStyle.Fill;
            UGOImage.ErrorImage = (System.Drawing.Image)resources.GetObject("UGOImage.ErrorImage");
            UGOImage.Location = new System.Drawing.Point(0, 0);
            UGOImage.Margin = new System.Windows.Forms.Padding(0);
            UGOImage.Name = "UGOImage";
            UGOImage.Size = new System.Drawing.Size(200, 138);
            UGOImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            UGOImage.TabIndex = 18;
            UGOImage.TabStop = false;
            UGOImage.MouseDown += new MouseEventHandler(ParamsPanel_MouseDown);
            // 
            // fake_space
            // 
            fake_space.AutoSize = true;
            fake_space.Location = new System.Drawing.Point(0, 140);
            fake_space.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            fake_space.Name = "fake_space";
            fake_space.Size = new System.Drawing.Size(200, 17);
            fake_space.TabIndex = 19;
            fake_space.Text = "Установка в фальш-пространство";
            fake_space.UseVisualStyleBackColor = true;
            fake_space.CheckedChanged += new EventHandler(this.fake_space_CheckedChanged);
            // 
            // lab_par
            // 
            lab_par.AutoSize = true;
            lab_par.Dock = System.Windows.Forms.DockStyle.Fill;
            lab_par.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lab_par.Location = new System.Drawing.Point(1, 389);
            lab_par.Margin = new System.Windows.Forms.Padding(0);
            lab_par.Name = "lab_par";
            lab_par.Size = new System.Drawing.Size(483, 20);
            lab_par.TabIndex = 15;
            lab_par.Text = "Параметры вставки";
            lab_par.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lab_par.MouseDown += new MouseEventHandler(ParamsPanel_MouseDown);
            // 
            // panel1
            // 
            panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel1.Controls.Add(Split_butt);
            panel1.Cursor = System.Windows.Forms.Cursors.SizeWE;
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(207, 0);
            panel1.Margin = new System.Windows.Forms.Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(8, 611);
            panel1.TabIndex = 98;
            // 
            // Split_butt
            // 
            Split_butt.Anchor = System.Windows.Forms.AnchorStyles.Left;
            Split_butt.Cursor = System.Windows.Forms.Cursors.Hand;
            Split_butt.FlatAppearance.BorderSize = 0;
            Split_butt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            Split_butt.ImageIndex = 0;
            Split_butt.ImageList = imageList2;
            Split_butt.Location = new System.Drawing.Point(0, 240);
            Split_butt.Margin = new System.Windows.Forms.Padding(0);
            Split_butt.MaximumSize = new System.Drawing.Size(8, 120);
            Split_butt.MinimumSize = new System.Drawing.Size(8, 120);
            Split_butt.Name = "Split_butt";
            Split_butt.Size = new System.Drawing.Size(8, 120);
            Split_butt.TabIndex = 97;
            Split_butt.TabStop = false;
            Split_butt.UseVisualStyleBackColor = true;
            Split_butt.Click += new EventHandler(this.Splitter_but_Click);
            Split_butt.MouseEnter += new EventHandler(this.Split_butt_MouseEnter);
            Split_butt.MouseLeave += new EventHandler(this.Split_butt_MouseLeave);
            // 
            // imageList2
            // 
            imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            imageList2.TransparentColor = System.Drawing.Color.Transparent;
            imageList2.Images.SetKeyName(0, "butt0.png");
            imageList2.Images.SetKeyName(1, "butt1.png");
            imageList2.Images.SetKeyName(2, "butt2.png");
            imageList2.Images.SetKeyName(3, "butt3.png");
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(TreeViewGroups, 0, 1);
            tableLayoutPanel1.Controls.Add(panel4, 0, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 2);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            tableLayoutPanel1.Size = new System.Drawing.Size(207, 611);
            tableLayoutPanel1.TabIndex = 99;
            tableLayoutPanel1.MouseDown += new MouseEventHandler(TreeViewGroups_MouseDown);
            // 
            // TreeViewGroups
            // 
            TreeViewGroups.BackColor = System.Drawing.SystemColors.Window;
            TreeViewGroups.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            TreeViewGroups.Cursor = System.Windows.Forms.Cursors.Arrow;
            TreeViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            TreeViewGroups.HideSelection = false;
            TreeViewGroups.HotTracking = true;
            TreeViewGroups.ImageIndex = 0;
            TreeViewGroups.ImageList = imageList1;
            TreeViewGroups.Location = new System.Drawing.Point(0, 21);
            TreeViewGroups.Margin = new System.Windows.Forms.Padding(0);
            TreeViewGroups.Name = "TreeViewGroups";
            TreeViewGroups.SelectedImageIndex = 0;
            TreeViewGroups.Size = new System.Drawing.Size(207, 590);
            TreeViewGroups.TabIndex = 0;
            TreeViewGroups.AfterCollapse += new TreeViewEventHandler(this.TreeViewGroups_AfterCollapse);
            TreeViewGroups.AfterExpand += new TreeViewEventHandler(this.TreeViewGroups_AfterExpand);
            TreeViewGroups.AfterSelect += new TreeViewEventHandler(this.TreeViewGroups_AfterSelect);
            TreeViewGroups.MouseDown += new MouseEventHandler(TreeViewGroups_MouseDown);
            // 
            // panel4
            // 
            panel4.Controls.Add(tableLayoutPanel5);
            panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            panel4.Location = new System.Drawing.Point(0, 0);
            panel4.Margin = new System.Windows.Forms.Padding(0);
            panel4.MaximumSize = new System.Drawing.Size(0, 20);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(207, 20);
            panel4.TabIndex = 1;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.ColumnCount = 2;
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel5.Controls.Add(tableLayoutPanel7, 0, 0);
            tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Top;
            tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel5.MaximumSize = new System.Drawing.Size(0, 20);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 229F));
            tableLayoutPanel5.Size = new System.Drawing.Size(207, 20);
            tableLayoutPanel5.TabIndex = 0;
            // 
            // tableLayoutPanel7
            // 
            tableLayoutPanel7.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            tableLayoutPanel7.ColumnCount = 1;
            tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel7.Controls.Add(lab_kat, 0, 0);
            tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Top;
            tableLayoutPanel7.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel7.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel7.MaximumSize = new System.Drawing.Size(0, 20);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            tableLayoutPanel7.RowCount = 1;
            tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 502F));
            tableLayoutPanel7.Size = new System.Drawing.Size(207, 20);
            tableLayoutPanel7.TabIndex = 1;
            // 
            // lab_kat
            // 
            lab_kat.AutoSize = true;
            lab_kat.Dock = System.Windows.Forms.DockStyle.Fill;
            lab_kat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lab_kat.Location = new System.Drawing.Point(1, 1);
            lab_kat.Margin = new System.Windows.Forms.Padding(0);
            lab_kat.MaximumSize = new System.Drawing.Size(0, 20);
            lab_kat.MinimumSize = new System.Drawing.Size(0, 20);
            lab_kat.Name = "lab_kat";
            lab_kat.Size = new System.Drawing.Size(205, 20);
            lab_kat.TabIndex = 1;
            lab_kat.Text = "Каталог";
            lab_kat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 3;
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 79F));
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 168F));
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 129F));
            tableLayoutPanel3.Controls.Add(label_timer, 0, 0);
            tableLayoutPanel3.Controls.Add(label_suc, 0, 0);
            tableLayoutPanel3.Controls.Add(label_pod, 0, 0);
            tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel3.Location = new System.Drawing.Point(3, 614);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel3.Size = new System.Drawing.Size(201, 1);
            tableLayoutPanel3.TabIndex = 2;
            // 
            // label_timer
            // 
            label_timer.AutoSize = true;
            label_timer.Dock = System.Windows.Forms.DockStyle.Fill;
            label_timer.Location = new System.Drawing.Point(247, 0);
            label_timer.Margin = new System.Windows.Forms.Padding(0);
            label_timer.Name = "label_timer";
            label_timer.Size = new System.Drawing.Size(129, 1);
            label_timer.TabIndex = 5;
            label_timer.Text = "30";
            label_timer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_suc
            // 
            label_suc.AutoSize = true;
            label_suc.Dock = System.Windows.Forms.DockStyle.Fill;
            label_suc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            label_suc.Location = new System.Drawing.Point(79, 0);
            label_suc.Margin = new System.Windows.Forms.Padding(0);
            label_suc.Name = "label_suc";
            label_suc.Size = new System.Drawing.Size(168, 1);
            label_suc.TabIndex = 4;
            label_suc.Text = "повторное подключение через -";
            label_suc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_pod
            // 
            label_pod.AutoSize = true;
            label_pod.Dock = System.Windows.Forms.DockStyle.Fill;
            label_pod.Location = new System.Drawing.Point(0, 0);
            label_pod.Margin = new System.Windows.Forms.Padding(0);
            label_pod.Name = "label_pod";
            label_pod.Size = new System.Drawing.Size(79, 1);
            label_pod.TabIndex = 3;
            label_pod.Text = "Подключение: ";
            label_pod.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // InfoTable
            // 
            InfoTable.ColumnCount = 1;
            InfoTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            InfoTable.Controls.Add(tableLayoutPanel9, 0, 2);
            InfoTable.Controls.Add(ImagePanel, 0, 0);
            InfoTable.Controls.Add(panel3, 0, 1);
            InfoTable.Dock = System.Windows.Forms.DockStyle.Fill;
            InfoTable.Location = new System.Drawing.Point(0, 0);
            InfoTable.Name = "InfoTable";
            InfoTable.RowCount = 3;
            InfoTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.5F));
            InfoTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            InfoTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 62.5F));
            InfoTable.Size = new System.Drawing.Size(304, 611);
            InfoTable.TabIndex = 4;
            // 
            // tableLayoutPanel9
            // 
            tableLayoutPanel9.ColumnCount = 1;
            tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel9.Controls.Add(Info_data, 0, 1);
            tableLayoutPanel9.Controls.Add(tableLayoutPanel10, 0, 0);
            tableLayoutPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel9.Location = new System.Drawing.Point(0, 234);
            tableLayoutPanel9.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel9.Name = "tableLayoutPanel9";
            tableLayoutPanel9.RowCount = 2;
            tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel9.Size = new System.Drawing.Size(304, 377);
            tableLayoutPanel9.TabIndex = 114;
            tableLayoutPanel9.TabStop = true;
            // 
            // Info_data
            // 
            Info_data.AllowUserToAddRows = false;
            Info_data.AllowUserToDeleteRows = false;
            Info_data.AllowUserToResizeRows = false;
            Info_data.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            Info_data.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            Info_data.BackgroundColor = System.Drawing.SystemColors.Window;
            Info_data.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.ControlDark;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            Info_data.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            Info_data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            Info_data.ColumnHeadersVisible = false;
            Info_data.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { name, opis, im });
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            Info_data.DefaultCellStyle = dataGridViewCellStyle6;
            Info_data.Dock = System.Windows.Forms.DockStyle.Fill;
            Info_data.Location = new System.Drawing.Point(0, 20);
            Info_data.Margin = new System.Windows.Forms.Padding(0);
            Info_data.MultiSelect = false;
            Info_data.Name = "Info_data";
            Info_data.ReadOnly = true;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            Info_data.RowHeadersDefaultCellStyle = dataGridViewCellStyle7;
            Info_data.RowHeadersVisible = false;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            Info_data.RowsDefaultCellStyle = dataGridViewCellStyle4;
            Info_data.RowTemplate.ReadOnly = true;
            Info_data.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            Info_data.Size = new System.Drawing.Size(304, 357);
            Info_data.TabIndex = 103;
            Info_data.TabStop = false;
            Info_data.CellClick += new DataGridViewCellEventHandler(this.Info_data_CellClick);
            Info_data.RowStateChanged += new DataGridViewRowStateChangedEventHandler(this.Info_data_RowStateChanged);
            Info_data.MouseDown += new MouseEventHandler(Info_data_MouseDown);
            // 
            // name
            // 
            name.FillWeight = 134.7716F;
            name.HeaderText = "Имя";
            name.Name = "name";
            name.ReadOnly = true;
            name.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // opis
            // 
            opis.FillWeight = 134.7716F;
            opis.HeaderText = "Описание";
            opis.Name = "opis";
            opis.ReadOnly = true;
            opis.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // im
            // 
            im.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            im.FillWeight = 30.45686F;
            im.HeaderText = "Картинка";
            im.Name = "im";
            im.ReadOnly = true;
            im.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            im.Width = 20;
            // 
            // tableLayoutPanel10
            // 
            tableLayoutPanel10.ColumnCount = 2;
            tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            tableLayoutPanel10.Controls.Add(lab_inf, 0, 0);
            tableLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel10.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel10.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel10.Name = "tableLayoutPanel10";
            tableLayoutPanel10.RowCount = 1;
            tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel10.Size = new System.Drawing.Size(304, 20);
            tableLayoutPanel10.TabIndex = 3;
            // 
            // lab_inf
            // 
            lab_inf.AutoSize = true;
            lab_inf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            lab_inf.Dock = System.Windows.Forms.DockStyle.Fill;
            lab_inf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lab_inf.Location = new System.Drawing.Point(0, 0);
            lab_inf.Margin = new System.Windows.Forms.Padding(0);
            lab_inf.Name = "lab_inf";
            lab_inf.Size = new System.Drawing.Size(304, 20);
            lab_inf.TabIndex = 1;
            lab_inf.Text = "Основная информация";
            lab_inf.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lab_inf.MouseDown += new MouseEventHandler(Info_data_MouseDown);
            // 
            // ImagePanel
            // 
            ImagePanel.ColumnCount = 1;
            ImagePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            ImagePanel.Controls.Add(panel5, 0, 0);
            ImagePanel.Controls.Add(Pic_lab, 0, 1);
            ImagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            ImagePanel.Location = new System.Drawing.Point(0, 0);
            ImagePanel.Margin = new System.Windows.Forms.Padding(0);
            ImagePanel.Name = "ImagePanel";
            ImagePanel.RowCount = 2;
            ImagePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            ImagePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            ImagePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            ImagePanel.Size = new System.Drawing.Size(304, 226);
            ImagePanel.TabIndex = 112;
            // 
            // panel5
            // 
            panel5.Controls.Add(tableLayoutPanel13);
            panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            panel5.Location = new System.Drawing.Point(0, 0);
            panel5.Margin = new System.Windows.Forms.Padding(0);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(304, 20);
            panel5.TabIndex = 102;
            // 
            // tableLayoutPanel13
            // 
            tableLayoutPanel13.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            tableLayoutPanel13.ColumnCount = 1;
            tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel13.Controls.Add(lab_img, 0, 0);
            tableLayoutPanel13.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel13.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel13.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel13.Name = "tableLayoutPanel13";
            tableLayoutPanel13.RowCount = 1;
            tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel13.Size = new System.Drawing.Size(304, 20);
            tableLayoutPanel13.TabIndex = 105;
            // 
            // lab_img
            // 
            lab_img.AutoSize = true;
            lab_img.Dock = System.Windows.Forms.DockStyle.Fill;
            lab_img.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lab_img.Location = new System.Drawing.Point(1, 1);
            lab_img.Margin = new System.Windows.Forms.Padding(0);
            lab_img.Name = "lab_img";
            lab_img.Size = new System.Drawing.Size(302, 18);
            lab_img.TabIndex = 1;
            lab_img.Text = "Изображения";
            lab_img.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Pic_lab
            // 
            Pic_lab.AutoScroll = true;
            Pic_lab.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Pic_lab.Controls.Add(TableListPic);
            Pic_lab.Dock = System.Windows.Forms.DockStyle.Fill;
            Pic_lab.Location = new System.Drawing.Point(0, 20);
            Pic_lab.Margin = new System.Windows.Forms.Padding(0);
            Pic_lab.Name = "Pic_lab";
            Pic_lab.Size = new System.Drawing.Size(304, 206);
            Pic_lab.TabIndex = 104;
            Pic_lab.Resize += new EventHandler(this.TableListPic_Resize);
            // 
            // TableListPic
            // 
            TableListPic.AutoSize = true;
            TableListPic.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            TableListPic.BackColor = System.Drawing.SystemColors.Window;
            TableListPic.ColumnCount = 2;
            TableListPic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            TableListPic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 151F));
            TableListPic.Dock = System.Windows.Forms.DockStyle.Left;
            TableListPic.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            TableListPic.Location = new System.Drawing.Point(0, 0);
            TableListPic.Margin = new System.Windows.Forms.Padding(0);
            TableListPic.Name = "TableListPic";
            TableListPic.RowCount = 3;
            TableListPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            TableListPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            TableListPic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            TableListPic.Size = new System.Drawing.Size(161, 206);
            TableListPic.TabIndex = 0;
            // 
            // panel3
            // 
            panel3.Controls.Add(SplitterInfo);
            panel3.Cursor = System.Windows.Forms.Cursors.SizeNS;
            panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            panel3.Location = new System.Drawing.Point(0, 226);
            panel3.Margin = new System.Windows.Forms.Padding(0);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(304, 8);
            panel3.TabIndex = 115;
            // 
            // SplitterInfo
            // 
            SplitterInfo.Anchor = System.Windows.Forms.AnchorStyles.Top;
            SplitterInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            SplitterInfo.FlatAppearance.BorderSize = 0;
            SplitterInfo.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            SplitterInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            SplitterInfo.ImageIndex = 0;            
            SplitterInfo.ImageList = imageList5;
            SplitterInfo.Location = new System.Drawing.Point(96, 0);
            SplitterInfo.Margin = new System.Windows.Forms.Padding(0);
            SplitterInfo.MaximumSize = new System.Drawing.Size(120, 8);
            SplitterInfo.MinimumSize = new System.Drawing.Size(120, 8);
            SplitterInfo.Name = "SplitterInfo";
            SplitterInfo.Size = new System.Drawing.Size(120, 8);
            SplitterInfo.TabIndex = 0;
            SplitterInfo.UseVisualStyleBackColor = true;
            SplitterInfo.Click += new EventHandler(this.SplitterInfo_Click);
            // 
            // imageList5
            //
            imageList5.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList5.ImageStream")));
            imageList5.TransparentColor = System.Drawing.Color.Transparent;
            imageList5.Images.SetKeyName(0, "ybutt0.png");
            imageList5.Images.SetKeyName(1, "ybutt1.png");
            imageList5.Images.SetKeyName(2, "ybutt2.png");
            imageList5.Images.SetKeyName(3, "ybutt3.png");                        
            // 
            // imageList3
            // 
            imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
            imageList3.TransparentColor = System.Drawing.Color.Transparent;
            imageList3.Images.SetKeyName(0, "pic_u.png");
            imageList3.Images.SetKeyName(1, "pic_d.png");
            // 
            // imageList4
            // 
            imageList4.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList4.ImageStream")));
            imageList4.TransparentColor = System.Drawing.Color.Transparent;
            imageList4.Images.SetKeyName(0, "er_c.png");
            imageList4.Images.SetKeyName(1, "er_v.png");
            imageList4.Images.SetKeyName(2, "er_p.png");
            // 
            // ToolTipInfo
            // 
            ToolTipInfo.AutoPopDelay = 5000;
            ToolTipInfo.BackColor = System.Drawing.SystemColors.Window;
            ToolTipInfo.InitialDelay = 200;
            ToolTipInfo.ReshowDelay = 100;
            // 
            // ToolTipWar
            // 
            ToolTipWar.AutoPopDelay = 5000;
            ToolTipWar.InitialDelay = 200;
            ToolTipWar.ReshowDelay = 100;
            // 
            // InsertBLocks
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1008, 611);
            Controls.Add(splitContainer1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MinimumSize = new System.Drawing.Size(1024, 600);
            Name = "InsertBLocks";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "TelroVex - Вставка условно-графического обозначения";
            TopMost = true;
            FormClosed += new FormClosedEventHandler(this.InsertBLocks_FormClosed);
            Load += new EventHandler(this.InsertBLocks_Load);
            Shown += new EventHandler(this.InsertBLocks_Shown);
            KeyDown += new KeyEventHandler(this.InsertBLocks_KeyDown);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            rootPanel.ResumeLayout(false);
            Devices_table.ResumeLayout(false);
            Devices_table.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabYGO.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)ListDevices).EndInit();
            tabFav.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)ListFavoriteDevices).EndInit();
            tabLast.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)ListLastDevices).EndInit();
            Search_table.ResumeLayout(false);
            Search_table.PerformLayout();
            TableButtonandParams.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            Table_ParamsandPic.ResumeLayout(false);
            panel_Table_params.ResumeLayout(false);
            panel_Table_params.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)UGOImage).EndInit();
            panel1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            panel4.ResumeLayout(false);
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel7.ResumeLayout(false);
            tableLayoutPanel7.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            InfoTable.ResumeLayout(false);
            tableLayoutPanel9.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)Info_data).EndInit();
            tableLayoutPanel10.ResumeLayout(false);
            tableLayoutPanel10.PerformLayout();
            ImagePanel.ResumeLayout(false);
            panel5.ResumeLayout(false);
            tableLayoutPanel13.ResumeLayout(false);
            tableLayoutPanel13.PerformLayout();
            Pic_lab.ResumeLayout(false);
            Pic_lab.PerformLayout();
            panel3.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
