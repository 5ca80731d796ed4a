namespace TelroVex
{
    partial class FrmProjectSettings
    {
        // The fields of these controls are declared in FrmProjectSettings.cs, Dispose is in
        // FrmProjectSettings.UgoPanelAndDispose.cs.

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.pgGeneral = new System.Windows.Forms.PropertyGrid();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dgvCommunicationLines = new System.Windows.Forms.DataGridView();
            this.NameLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AcronymLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LayerLC = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.LineName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.dgvLayers = new System.Windows.Forms.DataGridView();
            this.LayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Section = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LayerLineType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.LayerColor = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColorBox = new System.Windows.Forms.DataGridViewButtonColumn();
            this.LayerLineWeight = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.tabUGOSettings = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tlpCatalog = new System.Windows.Forms.TableLayoutPanel();
            this.lab_kat = new System.Windows.Forms.Label();
            this.TreeViewGroups = new System.Windows.Forms.TreeView();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tlpDevices = new System.Windows.Forms.TableLayoutPanel();
            this.txtBox_SearchDevice = new System.Windows.Forms.TextBox();
            this.ListDevices = new System.Windows.Forms.DataGridView();
            this.InitColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tlpInfo = new System.Windows.Forms.TableLayoutPanel();
            this.Pic_lab = new System.Windows.Forms.Panel();
            this.listView_UGO = new System.Windows.Forms.ListView();
            this.tlpInfo_Main = new System.Windows.Forms.TableLayoutPanel();
            this.tlpInfo_Inner = new System.Windows.Forms.TableLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.txtB_mounting_height = new System.Windows.Forms.TextBox();
            this.err_picMount = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtB_cabling_height = new System.Windows.Forms.TextBox();
            this.err_picCab = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnUGOColour = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnUGOColour_F = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.smoke_add_row = new System.Windows.Forms.ToolStripButton();
            this.smoke_remove_row = new System.Windows.Forms.ToolStripButton();
            this.SmokeDataGrid = new System.Windows.Forms.DataGridView();
            this.SmokeMinHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SmokeMaxHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SmokeRaduis = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.warn_add_row = new System.Windows.Forms.ToolStripButton();
            this.warn_remove_row = new System.Windows.Forms.ToolStripButton();
            this.WarmDataGrid = new System.Windows.Forms.DataGridView();
            this.WarmMinHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WarmMaxHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WarmRadius = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.ZKPS_Count = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ToolTipWar = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCommunicationLines)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLayers)).BeginInit();
            this.tabUGOSettings.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tlpCatalog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tlpDevices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ListDevices)).BeginInit();
            this.tlpInfo.SuspendLayout();
            this.Pic_lab.SuspendLayout();
            this.tlpInfo_Main.SuspendLayout();
            this.tlpInfo_Inner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.err_picMount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.err_picCab)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SmokeDataGrid)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WarmDataGrid)).BeginInit();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabUGOSettings);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(884, 524);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.pgGeneral);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(876, 498);
            this.tabPage5.TabIndex = 0;
            this.tabPage5.Text = "Общие параметры";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // pgGeneral
            // 
            this.pgGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgGeneral.Location = new System.Drawing.Point(3, 3);
            this.pgGeneral.Name = "pgGeneral";
            this.pgGeneral.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgGeneral.Size = new System.Drawing.Size(870, 492);
            this.pgGeneral.TabIndex = 0;
            this.pgGeneral.ToolbarVisible = false;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dgvCommunicationLines);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(876, 498);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Типы линий";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dgvCommunicationLines
            // 
            this.dgvCommunicationLines.AllowUserToAddRows = false;
            this.dgvCommunicationLines.AllowUserToDeleteRows = false;
            this.dgvCommunicationLines.AllowUserToResizeRows = false;
            this.dgvCommunicationLines.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvCommunicationLines.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCommunicationLines.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.NameLC,
            this.AcronymLC,
            this.LayerLC,
            this.LineName});
            this.dgvCommunicationLines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCommunicationLines.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvCommunicationLines.Location = new System.Drawing.Point(3, 3);
            this.dgvCommunicationLines.Name = "dgvCommunicationLines";
            this.dgvCommunicationLines.RowHeadersVisible = false;
            this.dgvCommunicationLines.Size = new System.Drawing.Size(870, 492);
            this.dgvCommunicationLines.TabIndex = 0;
            // 
            // NameLC
            // 
            this.NameLC.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.NameLC.HeaderText = "Тип линии";
            this.NameLC.Name = "NameLC";
            this.NameLC.ReadOnly = true;
            // 
            // AcronymLC
            // 
            this.AcronymLC.HeaderText = "Обозначение";
            this.AcronymLC.Name = "AcronymLC";
            this.AcronymLC.Width = 120;
            // 
            // LayerLC
            // 
            this.LayerLC.HeaderText = "Слой";
            this.LayerLC.Name = "LayerLC";
            this.LayerLC.Width = 220;
            // 
            // LineName
            // 
            this.LineName.HeaderText = "Тип порта";
            this.LineName.Name = "LineName";
            this.LineName.ReadOnly = true;
            this.LineName.Width = 150;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.dgvLayers);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(876, 498);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Слои";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dgvLayers
            // 
            this.dgvLayers.AllowUserToAddRows = false;
            this.dgvLayers.AllowUserToDeleteRows = false;
            this.dgvLayers.AllowUserToResizeRows = false;
            this.dgvLayers.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvLayers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvLayers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.LayerName,
            this.Section,
            this.LayerLineType,
            this.LayerColor,
            this.ColorBox,
            this.LayerLineWeight});
            this.dgvLayers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvLayers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvLayers.Location = new System.Drawing.Point(3, 3);
            this.dgvLayers.Name = "dgvLayers";
            this.dgvLayers.RowHeadersVisible = false;
            this.dgvLayers.Size = new System.Drawing.Size(870, 492);
            this.dgvLayers.TabIndex = 0;
            this.dgvLayers.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvLayers_CellContentClick);
            this.dgvLayers.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvLayers_CellFormatting);
            this.dgvLayers.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvLayers_CellValueChanged);
            this.dgvLayers.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgvLayers_EditingControlShowing);
            // 
            // LayerName
            // 
            this.LayerName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.LayerName.HeaderText = "Слой";
            this.LayerName.Name = "LayerName";
            this.LayerName.ReadOnly = true;
            // 
            // Section
            // 
            this.Section.HeaderText = "Раздел";
            this.Section.Name = "Section";
            this.Section.ReadOnly = true;
            this.Section.Width = 120;
            // 
            // LayerLineType
            // 
            this.LayerLineType.HeaderText = "Тип линий";
            this.LayerLineType.Name = "LayerLineType";
            this.LayerLineType.Width = 150;
            // 
            // LayerColor
            // 
            this.LayerColor.HeaderText = "Цвет";
            this.LayerColor.Name = "LayerColor";
            this.LayerColor.Width = 110;
            // 
            // ColorBox
            // 
            this.ColorBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ColorBox.HeaderText = "";
            this.ColorBox.Name = "ColorBox";
            this.ColorBox.Text = "...";
            this.ColorBox.ToolTipText = "Выбрать цвет";
            this.ColorBox.Width = 30;
            // 
            // LayerLineWeight
            // 
            this.LayerLineWeight.HeaderText = "Вес линий";
            this.LayerLineWeight.Name = "LayerLineWeight";
            this.LayerLineWeight.Width = 110;
            // 
            // tabUGOSettings
            // 
            this.tabUGOSettings.Controls.Add(this.panel2);
            this.tabUGOSettings.Location = new System.Drawing.Point(4, 22);
            this.tabUGOSettings.Name = "tabUGOSettings";
            this.tabUGOSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabUGOSettings.Size = new System.Drawing.Size(876, 498);
            this.tabUGOSettings.TabIndex = 3;
            this.tabUGOSettings.Text = "Настройки УГО";
            this.tabUGOSettings.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.splitContainer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(870, 492);
            this.panel2.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tlpCatalog);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(870, 492);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 0;
            // 
            // tlpCatalog
            // 
            this.tlpCatalog.ColumnCount = 1;
            this.tlpCatalog.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCatalog.Controls.Add(this.lab_kat, 0, 0);
            this.tlpCatalog.Controls.Add(this.TreeViewGroups, 0, 1);
            this.tlpCatalog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpCatalog.Location = new System.Drawing.Point(0, 0);
            this.tlpCatalog.Name = "tlpCatalog";
            this.tlpCatalog.RowCount = 2;
            this.tlpCatalog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tlpCatalog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCatalog.Size = new System.Drawing.Size(220, 492);
            this.tlpCatalog.TabIndex = 0;
            // 
            // lab_kat
            // 
            this.lab_kat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lab_kat.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Regular);
            this.lab_kat.Location = new System.Drawing.Point(3, 0);
            this.lab_kat.Name = "lab_kat";
            this.lab_kat.Size = new System.Drawing.Size(214, 24);
            this.lab_kat.TabIndex = 0;
            this.lab_kat.Text = "Категории";
            this.lab_kat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TreeViewGroups
            // 
            this.TreeViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeViewGroups.HideSelection = false;
            this.TreeViewGroups.Location = new System.Drawing.Point(3, 27);
            this.TreeViewGroups.Name = "TreeViewGroups";
            this.TreeViewGroups.Size = new System.Drawing.Size(214, 462);
            this.TreeViewGroups.TabIndex = 1;
            this.TreeViewGroups.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewGroups_AfterCollapse);
            this.TreeViewGroups.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewGroups_AfterExpand);
            this.TreeViewGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewGroups_AfterSelect);
            this.TreeViewGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeViewGroups_MouseDown);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.tlpDevices);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tlpInfo);
            this.splitContainer2.Size = new System.Drawing.Size(646, 492);
            this.splitContainer2.SplitterDistance = 300;
            this.splitContainer2.TabIndex = 0;
            // 
            // tlpDevices
            // 
            this.tlpDevices.ColumnCount = 1;
            this.tlpDevices.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDevices.Controls.Add(this.txtBox_SearchDevice, 0, 0);
            this.tlpDevices.Controls.Add(this.ListDevices, 0, 1);
            this.tlpDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDevices.Location = new System.Drawing.Point(0, 0);
            this.tlpDevices.Name = "tlpDevices";
            this.tlpDevices.RowCount = 2;
            this.tlpDevices.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpDevices.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDevices.Size = new System.Drawing.Size(300, 492);
            this.tlpDevices.TabIndex = 0;
            // 
            // txtBox_SearchDevice
            // 
            this.txtBox_SearchDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBox_SearchDevice.ForeColor = System.Drawing.SystemColors.GrayText;
            this.txtBox_SearchDevice.Location = new System.Drawing.Point(3, 3);
            this.txtBox_SearchDevice.Name = "txtBox_SearchDevice";
            this.txtBox_SearchDevice.Size = new System.Drawing.Size(294, 20);
            this.txtBox_SearchDevice.TabIndex = 0;
            this.txtBox_SearchDevice.Text = "Поиск";
            this.txtBox_SearchDevice.TextChanged += new System.EventHandler(this.txtBox_SearchDevice_TextChanged);
            this.txtBox_SearchDevice.Enter += new System.EventHandler(this.txtBox_SearchDevice_Enter);
            this.txtBox_SearchDevice.Leave += new System.EventHandler(this.txtBox_SearchDevice_Leave);
            // 
            // ListDevices
            // 
            this.ListDevices.AllowUserToAddRows = false;
            this.ListDevices.AllowUserToDeleteRows = false;
            this.ListDevices.AllowUserToResizeRows = false;
            this.ListDevices.BackgroundColor = System.Drawing.SystemColors.Window;
            this.ListDevices.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ListDevices.ColumnHeadersVisible = false;
            this.ListDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.InitColumn});
            this.ListDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListDevices.Location = new System.Drawing.Point(3, 29);
            this.ListDevices.Name = "ListDevices";
            this.ListDevices.ReadOnly = true;
            this.ListDevices.RowHeadersVisible = false;
            this.ListDevices.RowTemplate.Height = 22;
            this.ListDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ListDevices.Size = new System.Drawing.Size(294, 460);
            this.ListDevices.TabIndex = 1;
            this.ListDevices.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.ListDevices_DataBindingComplete);
            this.ListDevices.SelectionChanged += new System.EventHandler(this.ListDevices_SelectionChanged);
            this.ListDevices.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListDevices_MouseMove);
            // 
            // InitColumn
            // 
            this.InitColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.InitColumn.HeaderText = "Устройство";
            this.InitColumn.Name = "InitColumn";
            this.InitColumn.ReadOnly = true;
            // 
            // tlpInfo
            // 
            this.tlpInfo.ColumnCount = 1;
            this.tlpInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfo.Controls.Add(this.Pic_lab, 0, 0);
            this.tlpInfo.Controls.Add(this.tlpInfo_Main, 0, 1);
            this.tlpInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpInfo.Location = new System.Drawing.Point(0, 0);
            this.tlpInfo.Name = "tlpInfo";
            this.tlpInfo.RowCount = 2;
            this.tlpInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tlpInfo.Size = new System.Drawing.Size(342, 492);
            this.tlpInfo.TabIndex = 0;
            // 
            // Pic_lab
            // 
            this.Pic_lab.Controls.Add(this.listView_UGO);
            this.Pic_lab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Pic_lab.Location = new System.Drawing.Point(3, 3);
            this.Pic_lab.Name = "Pic_lab";
            this.Pic_lab.Size = new System.Drawing.Size(336, 316);
            this.Pic_lab.TabIndex = 0;
            // 
            // listView_UGO
            // 
            this.listView_UGO.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_UGO.HideSelection = false;
            this.listView_UGO.Location = new System.Drawing.Point(0, 0);
            this.listView_UGO.Name = "listView_UGO";
            this.listView_UGO.Size = new System.Drawing.Size(336, 316);
            this.listView_UGO.TabIndex = 0;
            this.listView_UGO.UseCompatibleStateImageBehavior = false;
            this.listView_UGO.SelectedIndexChanged += new System.EventHandler(this.listView_UGO_SelectedIndexChanged);
            // 
            // tlpInfo_Main
            // 
            this.tlpInfo_Main.ColumnCount = 2;
            this.tlpInfo_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tlpInfo_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfo_Main.Controls.Add(this.tlpInfo_Inner, 0, 0);
            this.tlpInfo_Main.Controls.Add(this.label3, 0, 1);
            this.tlpInfo_Main.Controls.Add(this.btnUGOColour, 1, 1);
            this.tlpInfo_Main.Controls.Add(this.label5, 0, 3);
            this.tlpInfo_Main.Controls.Add(this.btnUGOColour_F, 1, 3);
            this.tlpInfo_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpInfo_Main.Location = new System.Drawing.Point(3, 325);
            this.tlpInfo_Main.Name = "tlpInfo_Main";
            this.tlpInfo_Main.RowCount = 5;
            this.tlpInfo_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tlpInfo_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tlpInfo_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tlpInfo_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tlpInfo_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfo_Main.Size = new System.Drawing.Size(336, 164);
            this.tlpInfo_Main.TabIndex = 1;
            this.tlpInfo_Main.SetColumnSpan(this.tlpInfo_Inner, 2);
            // 
            // tlpInfo_Inner
            // 
            this.tlpInfo_Inner.ColumnCount = 3;
            this.tlpInfo_Inner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 164F));
            this.tlpInfo_Inner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfo_Inner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tlpInfo_Inner.Controls.Add(this.label4, 0, 0);
            this.tlpInfo_Inner.Controls.Add(this.txtB_mounting_height, 1, 0);
            this.tlpInfo_Inner.Controls.Add(this.err_picMount, 2, 0);
            this.tlpInfo_Inner.Controls.Add(this.label2, 0, 1);
            this.tlpInfo_Inner.Controls.Add(this.txtB_cabling_height, 1, 1);
            this.tlpInfo_Inner.Controls.Add(this.err_picCab, 2, 1);
            this.tlpInfo_Inner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpInfo_Inner.Location = new System.Drawing.Point(0, 0);
            this.tlpInfo_Inner.Margin = new System.Windows.Forms.Padding(0);
            this.tlpInfo_Inner.Name = "tlpInfo_Inner";
            this.tlpInfo_Inner.RowCount = 2;
            this.tlpInfo_Inner.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpInfo_Inner.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpInfo_Inner.Size = new System.Drawing.Size(336, 60);
            this.tlpInfo_Inner.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Name = "label4";
            this.label4.TabIndex = 0;
            this.label4.Text = "Высота монтажа, м:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtB_mounting_height
            // 
            this.txtB_mounting_height.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtB_mounting_height.Name = "txtB_mounting_height";
            this.txtB_mounting_height.TabIndex = 1;
            this.txtB_mounting_height.TextChanged += new System.EventHandler(this.txtB_mounting_height_TextChanged);
            this.txtB_mounting_height.Enter += new System.EventHandler(this.txtB_mounting_height_Enter);
            this.txtB_mounting_height.Leave += new System.EventHandler(this.txtB_mounting_height_Leave);
            // 
            // err_picMount
            // 
            this.err_picMount.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.err_picMount.Image = System.Drawing.SystemIcons.Error.ToBitmap();
            this.err_picMount.Name = "err_picMount";
            this.err_picMount.Size = new System.Drawing.Size(16, 16);
            this.err_picMount.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.err_picMount.TabIndex = 2;
            this.err_picMount.TabStop = false;
            this.err_picMount.Visible = false;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Name = "label2";
            this.label2.TabIndex = 3;
            this.label2.Text = "Высота кабельной трассы, м:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtB_cabling_height
            // 
            this.txtB_cabling_height.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtB_cabling_height.Name = "txtB_cabling_height";
            this.txtB_cabling_height.TabIndex = 4;
            this.txtB_cabling_height.TextChanged += new System.EventHandler(this.txtB_cabling_height_TextChanged);
            this.txtB_cabling_height.Enter += new System.EventHandler(this.txtB_cabling_height_Enter);
            this.txtB_cabling_height.Leave += new System.EventHandler(this.txtB_cabling_height_Leave);
            // 
            // err_picCab
            // 
            this.err_picCab.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.err_picCab.Image = System.Drawing.SystemIcons.Error.ToBitmap();
            this.err_picCab.Name = "err_picCab";
            this.err_picCab.Size = new System.Drawing.Size(16, 16);
            this.err_picCab.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.err_picCab.TabIndex = 5;
            this.err_picCab.TabStop = false;
            this.err_picCab.Visible = false;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Name = "label3";
            this.label3.TabIndex = 1;
            this.label3.Text = "Цвет УГО:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnUGOColour
            // 
            this.btnUGOColour.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnUGOColour.Name = "btnUGOColour";
            this.btnUGOColour.TabIndex = 2;
            this.btnUGOColour.Text = "Выберите цвет УГО";
            this.btnUGOColour.UseVisualStyleBackColor = false;
            this.btnUGOColour.Click += new System.EventHandler(this.btnUGOColour_Click);
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Name = "label5";
            this.label5.TabIndex = 3;
            this.label5.Text = "Цвет заливки:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label5.Visible = false;
            // 
            // btnUGOColour_F
            // 
            this.btnUGOColour_F.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnUGOColour_F.Name = "btnUGOColour_F";
            this.btnUGOColour_F.TabIndex = 4;
            this.btnUGOColour_F.Text = "Выберите цвет УГО";
            this.btnUGOColour_F.UseVisualStyleBackColor = false;
            this.btnUGOColour_F.Click += new System.EventHandler(this.btnUGOColour_F_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.TableLayoutPanel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(876, 498);
            this.tabPage1.TabIndex = 4;
            this.tabPage1.Text = "Зоны обнаружения";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 0);
            this.TableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 2;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.TableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel4, 2);
            this.TableLayoutPanel1.Size = new System.Drawing.Size(870, 492);
            this.TableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.SmokeDataGrid, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripSeparator1,
            this.smoke_add_row,
            this.smoke_remove_row});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Text = "Дымовые извещатели";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // smoke_add_row
            // 
            this.smoke_add_row.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.smoke_add_row.Name = "smoke_add_row";
            this.smoke_add_row.Text = "Добавить";
            this.smoke_add_row.ToolTipText = "Добавить строку";
            this.smoke_add_row.Click += new System.EventHandler(this.smoke_add_row_Click);
            // 
            // smoke_remove_row
            // 
            this.smoke_remove_row.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.smoke_remove_row.Name = "smoke_remove_row";
            this.smoke_remove_row.Text = "Удалить";
            this.smoke_remove_row.ToolTipText = "Удалить последнюю строку";
            this.smoke_remove_row.Click += new System.EventHandler(this.smoke_remove_row_Click);
            // 
            // SmokeDataGrid
            // 
            this.SmokeDataGrid.AllowUserToAddRows = false;
            this.SmokeDataGrid.AllowUserToDeleteRows = false;
            this.SmokeDataGrid.AllowUserToResizeRows = false;
            this.SmokeDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.SmokeDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SmokeDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SmokeMinHeight,
            this.SmokeMaxHeight,
            this.SmokeRaduis});
            this.SmokeDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SmokeDataGrid.Name = "SmokeDataGrid";
            this.SmokeDataGrid.RowHeadersVisible = false;
            this.SmokeDataGrid.TabIndex = 1;
            // 
            // SmokeMinHeight
            // 
            this.SmokeMinHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SmokeMinHeight.HeaderText = "Высота от, м";
            this.SmokeMinHeight.Name = "SmokeMinHeight";
            this.SmokeMinHeight.ReadOnly = true;
            // 
            // SmokeMaxHeight
            // 
            this.SmokeMaxHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SmokeMaxHeight.HeaderText = "Высота до, м";
            this.SmokeMaxHeight.Name = "SmokeMaxHeight";
            // 
            // SmokeRaduis
            // 
            this.SmokeRaduis.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SmokeRaduis.HeaderText = "Радиус, м";
            this.SmokeRaduis.Name = "SmokeRaduis";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.toolStrip2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.WarmDataGrid, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.toolStripSeparator2,
            this.warn_add_row,
            this.warn_remove_row});
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Text = "Тепловые извещатели";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // warn_add_row
            // 
            this.warn_add_row.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.warn_add_row.Name = "warn_add_row";
            this.warn_add_row.Text = "Добавить";
            this.warn_add_row.ToolTipText = "Добавить строку";
            this.warn_add_row.Click += new System.EventHandler(this.warn_add_row_Click);
            // 
            // warn_remove_row
            // 
            this.warn_remove_row.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.warn_remove_row.Name = "warn_remove_row";
            this.warn_remove_row.Text = "Удалить";
            this.warn_remove_row.ToolTipText = "Удалить последнюю строку";
            this.warn_remove_row.Click += new System.EventHandler(this.warn_remove_row_Click);
            // 
            // WarmDataGrid
            // 
            this.WarmDataGrid.AllowUserToAddRows = false;
            this.WarmDataGrid.AllowUserToDeleteRows = false;
            this.WarmDataGrid.AllowUserToResizeRows = false;
            this.WarmDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.WarmDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.WarmDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.WarmMinHeight,
            this.WarmMaxHeight,
            this.WarmRadius});
            this.WarmDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WarmDataGrid.Name = "WarmDataGrid";
            this.WarmDataGrid.RowHeadersVisible = false;
            this.WarmDataGrid.TabIndex = 1;
            // 
            // WarmMinHeight
            // 
            this.WarmMinHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.WarmMinHeight.HeaderText = "Высота от, м";
            this.WarmMinHeight.Name = "WarmMinHeight";
            this.WarmMinHeight.ReadOnly = true;
            // 
            // WarmMaxHeight
            // 
            this.WarmMaxHeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.WarmMaxHeight.HeaderText = "Высота до, м";
            this.WarmMaxHeight.Name = "WarmMaxHeight";
            // 
            // WarmRadius
            // 
            this.WarmRadius.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.WarmRadius.HeaderText = "Радиус, м";
            this.WarmRadius.Name = "WarmRadius";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.TabIndex = 2;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 260F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel5.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.ZKPS_Count, 1, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(340, 24);
            this.tableLayoutPanel5.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Количество устройств в ЗКПС:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ZKPS_Count
            // 
            this.ZKPS_Count.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ZKPS_Count.Name = "ZKPS_Count";
            this.ZKPS_Count.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 524);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(884, 37);
            this.panel1.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSave.Location = new System.Drawing.Point(652, 5);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(107, 27);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Сохранить";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(765, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FrmProjectSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(700, 450);
            this.Name = "FrmProjectSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Параметры программы";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmProjectSettings_FormClosed);
            this.Shown += new System.EventHandler(this.FrmProjectSettings_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmProjectSettings_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCommunicationLines)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLayers)).EndInit();
            this.tabUGOSettings.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tlpCatalog.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tlpDevices.ResumeLayout(false);
            this.tlpDevices.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ListDevices)).EndInit();
            this.tlpInfo.ResumeLayout(false);
            this.Pic_lab.ResumeLayout(false);
            this.tlpInfo_Main.ResumeLayout(false);
            this.tlpInfo_Inner.ResumeLayout(false);
            this.tlpInfo_Inner.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.err_picMount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.err_picCab)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.TableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SmokeDataGrid)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WarmDataGrid)).EndInit();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
