/*
 * Builds and drives a settings form that lists equipment entries from Globals.xmlEquipment, groups
 * them under a category tree, and shows each entry's heights, colours and preview images. On Shown
 * it turns on grid double buffering and runs its loaders. Selecting a tree node fills ListDevices
 * with one row per matching entry. Each row's cell Tag holds a UgoChanges taken first from pending
 * edits in listOfChanges, then from a matching UGO element in Globals.xmlSettings, and otherwise
 * from the entry's own params defaults. Selecting a row sets lastChoosenUgo, which LoadUGOSettings
 * and LoadUgoImages then render. The fields tree_load, last_ugo, last_bold and lastChoosenUgo are
 * shared across handlers to ignore grid events during loading and to skip redundant reloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TelroVex.Properties;

namespace TelroVex
{
    public partial class FrmProjectSettings : Form
    {

        /// <summary>
        /// Runs once when the form is first shown. Visual setup is done before the per-tab loaders
        /// fill the controls.
        /// </summary>
        private void FrmProjectSettings_Shown(object sender, EventArgs e) {

            // DoubleBuffered is a non-public DataGridView property, so it is set through
            // reflection with SetProperty on each grid instance to cut flicker when many rows
            // repaint.
            this.Icon = Resources.favicon;
            //change double buffer to all DataGrids
            typeof(DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.SetProperty,
                    null,
                    dgvCommunicationLines,
                    new object[] { true });

            // Same reflection call for the second grid; each DataGridView instance needs its own
            // call.
            typeof(DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.SetProperty,
                    null,
                    dgvLayers,
                    new object[] { true });


            /////////////////////////////////////////////////////////////
            //TAB Общие параметры
            Loadport_types();
            LoadLayers();
            LoadFonts();
            LoadGeneralParams();
            //TAB Основные параметры
            LoadSettingsUGO();
            LoadSettingsZones();
        }


        /// <summary>
        /// Rebuilds the tree from the first Tree_List element. Each EquipTreeXmlItem child becomes
        /// a top-level node whose key (Name) is a comma-wrapped list of its category ids; for
        /// example, categories 5 and 7 give ",5,7,". TreeViewGroups_AfterSelect later matches that
        /// key with Contains("," + cat + ","), and allNodes uses it to decide which nodes to bold.
        /// The node Tag keeps the XML element so that the expand state can be written back to it.
        /// </summary>
        void BuildTreeCategories(TreeView tView, XmlDocument docXML)
        {
            tView.Nodes.Clear();
            // BeginUpdate suspends repainting while nodes are added; the finally block ensures
            // EndUpdate runs even if reading the XML throws part way through.
            tView.BeginUpdate();

            try
            {
                
                XmlElement root = docXML.DocumentElement;

                //Получить список узлов для каждой категории
                XmlNodeList nl = root.SelectNodes("//Tree_List");

                XmlNodeList nlTreeCategories = nl[0].ChildNodes;
                //Обработка каждой категории
                foreach (XmlNode nodeTreeCategory in nlTreeCategories)
                {
                    // A category without a Name element gets an empty caption, and one without a
                    // category element gets an empty key. An empty key matches no equipment in
                    // TreeViewGroups_AfterSelect.
                    string strTitle = "";
                    string nodeTag = "";

                    if (nodeTreeCategory.Name == "EquipTreeXmlItem")
                    {
                        //Получить заголовок для раздела
                        XmlNode xnTitle = nodeTreeCategory.SelectSingleNode("Name");
                        if (xnTitle != null)
                        {
                            strTitle = xnTitle.InnerText;
                        }


                        XmlNode category = nodeTreeCategory.SelectSingleNode("category");

                        if (category != null)
                        {
                            // The key starts with a comma and every id is followed by one, so each
                            // id is enclosed in commas. As a result, a search for ",12," cannot
                            // match inside ",112,". Items whose text equals the excluded id are
                            // left out of the key.
                            nodeTag = ",";
                            foreach (XmlNode innerItem in category.ChildNodes)
                            {
                                if (innerItem.InnerText != "2102449097") //Если не Надпись...
                                    nodeTag = nodeTag + innerItem.InnerText + ",";
                            }
                        }


                        // Nodes.Add(key, text) stores the key as node.Name, which is read back in
                        // TreeViewGroups_AfterSelect and allNodes.
                        TreeNode nodeRoot = tView.Nodes.Add(nodeTag, strTitle);
                        // Top-level nodes start bold with image 1. allNodes later switches nodes
                        // between bold/image 1 and regular/image 0 according to the current
                        // selection.
                        nodeRoot.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                        nodeRoot.Tag = nodeTreeCategory;
                        
                        nodeRoot.ImageIndex = 1;
                        nodeRoot.SelectedImageIndex = 1;

                        XmlNode xnItems = nodeTreeCategory.SelectSingleNode("Items");
                        // An Items element is expected on every category; AddChildNodes is called
                        // only when it has children.
                        if (xnItems.ChildNodes.Count > 0)
                            AddChildNodes(xnItems, nodeRoot);

                        //Получить статус развёртывания for node
                        XmlNode xnIsExpanded = nodeTreeCategory.SelectSingleNode("IsExpanded");
                        // The expand state is stored as text. Only the exact string "True" expands
                        // the node; any other value, or a missing element, leaves it collapsed.
                        if (xnIsExpanded != null)
                        {
                            string strIsExpanded = xnIsExpanded.InnerText;
                            if (strIsExpanded == "True")
                                nodeRoot.Expand();
                        }
                    }
                }
            }
            finally
            {
                tView.EndUpdate();
            }
        }

        /// <summary>
        /// Fills ListDevices with every equipment element regardless of category, in document order
        /// and without sorting. It chooses the data source for each row the same way
        /// TreeViewGroups_AfterSelect does.
        /// </summary>
        private void LoadBlocksAll()
        {
            ListDevices.Rows.Clear();
            try
            {
                XmlNodeList categories = null;

                categories = Globals.xmlEquipment.SelectNodes("//equipment");

                if (categories != null)
                {
                    foreach (XmlNode category in categories)
                    {
                        string ugoId = XmlUtils.GetAttributValue(category, "id");
                        // The XPath is built by string concatenation of the id and looks up the
                        // saved settings for that equipment id.
                        XmlNode ugo = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");
                        // A pending edit from listOfChanges wins over saved and default data, so
                        // unsaved changes survive a reload of the list.
                        var new_item = listOfChanges.Find(item => item.id == ugoId);
                        if (new_item != null)
                        {
                            var newCell = new DataGridViewTextBoxCell();
                            newCell.Value = new_item.name;
                            newCell.Tag = new_item;

                            var newRow = new DataGridViewRow();
                            newRow.Cells.AddRange(newCell);

                            ListDevices.Rows.Add(newRow);
                        }
                        else if (ugo != null)
                        {
                            // The display name prefers the "tag" attribute and falls back to
                            // "name" when tag is null or empty.
                            string name = XmlUtils.GetAttributValue(category, "tag", "");
                            if (name == null || name == "")
                            {
                                name = XmlUtils.GetAttributValue(category, "name");
                            }

                            string id = XmlUtils.GetAttributValue(ugo, "id");
                            string cat = XmlUtils.GetAttributValue(ugo, "category");

                            string cabling = XmlUtils.GetAttributValue(ugo, "cabling_height");
                            string mounting = XmlUtils.GetAttributValue(ugo, "mounting_height");
                            // color must parse as a short. If it is missing or not numeric,
                            // Int16.Parse throws and ends the loop; rows added so far stay, and
                            // the finally block still runs.
                            short color = Int16.Parse(XmlUtils.GetAttributValue(ugo, "color"));
                            // 256 is the fallback when color_f is absent or unparsable. Values
                            // above 255 are displayed as the by-layer caption ("По слою") by the
                            // colour code below.
                            short color_f = 256;
                            try
                            {
                                color_f = Int16.Parse(XmlUtils.GetAttributValue(ugo, "color_f"));
                            }
                            catch { }

                            var newCell = new DataGridViewTextBoxCell();
                            newCell.Value = name;
                            newCell.Tag = new UgoChanges(name, id, cat, cabling, mounting, color, color_f);

                            var newRow = new DataGridViewRow();
                            newRow.Cells.AddRange(newCell);

                            ListDevices.Rows.Add(newRow);

                        }
                        else
                        {
                            string name = XmlUtils.GetAttributValue(category, "name", "");
                            if (name == null || name == "")
                            {
                                name = XmlUtils.GetAttributValue(category, "name");
                            }

                            string id = XmlUtils.GetAttributValue(category, "id");
                            string cat = XmlUtils.GetAttributValue(category, "category");

                            // Without saved settings, the heights come from the default_value of
                            // the params children named cabling_height and mounting_height, and
                            // both colours default to 256. A params element must exist for this
                            // branch.
                            XmlNode param = category.SelectSingleNode("params");

                            string cabling = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='cabling_height']"), "default_value");
                            string mounting = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='mounting_height']"), "default_value");
                            short color = 256;
                            short color_f = 256;

                            var newCell = new DataGridViewTextBoxCell();
                            newCell.Value = name;
                            newCell.Tag = new UgoChanges(name, id, cat, cabling, mounting, color, color_f);

                            var newRow = new DataGridViewRow();
                            newRow.Cells.AddRange(newCell);

                            ListDevices.Rows.Add(newRow);

                        }

                    }


                }

            }
            finally
            {
                // Leaving no selection and no current cell means ListDevices_SelectionChanged sees
                // zero selected cells afterwards.
                ListDevices.ClearSelection();
                ListDevices.CurrentCell = null;
            }

        }

        /// <summary>
        /// Summarises all rows against the first one. A field shows the shared value when every row
        /// agrees and the placeholder "*Различные данные*" otherwise. For example, cabling heights
        /// "3", "3", "2.5" make cabel_check false. ListDevices[0, 0] is read first, so the grid
        /// must have at least one row. Only UgoColor is compared, and btnUGOColour_F is touched
        /// only when the colours differ.
        /// </summary>
        public void LoadUgoData()
        {
            bool cabel_check = true;
            bool mount_check = true;
            bool color_check = true;
            var first_row = (UgoChanges)ListDevices[0, 0].Tag;
            string cabel = first_row.cabel_height;
            string mountHeight = first_row.mount_height;
            short color = first_row.UgoColor;
            foreach (DataGridViewRow row in ListDevices.Rows)
            {
                var ugoRow = (UgoChanges)row.Cells[0].Tag;


                if (cabel != ugoRow.cabel_height)
                {
                    cabel_check = false;
                }
                if (mountHeight != ugoRow.mount_height)
                {
                    mount_check = false;
                }
                if (color != ugoRow.UgoColor)
                {
                    color_check = false;
                }
            }
            if (cabel_check)
            {
                txtB_cabling_height.Text = cabel;
            }
            else
            {
                txtB_cabling_height.Text = "*Различные данные*";
            }
            if (mount_check)
            {
                txtB_mounting_height.Text = mountHeight;
            }
            else
            {
                txtB_mounting_height.Text = "*Различные данные*";
            }
            if (color_check)
            {
                // Values above 255, such as the loaders' default 256, mean the colour comes from
                // the layer. This case shows the by-layer caption on the control's default
                // background.
                if (color > 255)
                {
                    btnUGOColour.Text = "По слою";
                    btnUGOColour.BackColor = SystemColors.Control;
                }
                else
                {
                    // A value from 0 to 255 is converted to a byte and mapped to RGB. The hex text
                    // uses "X" without padding, so components below 16 give one digit; for
                    // example, RGB(255,0,8) gives "#FF08".
                    StructRGB colorSelected = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(color));
                    string u = "#" + colorSelected.Red.ToString("X") + colorSelected.Green.ToString("X") + colorSelected.Blue.ToString("X");
                    btnUGOColour.Text = u;
                    btnUGOColour.BackColor = Color.FromArgb(colorSelected.Red, colorSelected.Green, colorSelected.Blue);
                }
            }
            else
            {
                btnUGOColour.BackColor = SystemColors.Control;
                btnUGOColour.Text = "Различные цвета";
                btnUGOColour_F.Text = "Различные цвета";
            }
        }

        /// <summary>
        /// Rebuilds the device list for the selected node. Only equipment whose category id appears
        /// in the node's comma-wrapped key, and is not the excluded id, is listed, sorted by name.
        /// The tree_load flag makes ListDevices_SelectionChanged ignore the row additions and is
        /// reset in the finally block.
        /// </summary>
        private void TreeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            listView_UGO.Enabled = true;

            TreeNode selectedNode = TreeViewGroups.SelectedNode;
            if (selectedNode != null)
            {

                this.Cursor = Cursors.WaitCursor;

                // The node Name is the comma-wrapped category key, for example ",5,7,".
                string tag = selectedNode.Name;
                List<string> idList = new List<string>();

                ListDevices.Rows.Clear();


                try
                {
                    List<Items_List> items_List = new List<Items_List>();

                    XmlNodeList categories = Globals.xmlEquipment.SelectNodes("//equipment");

                    foreach (XmlNode category in categories)
                    {


                        string cat = XmlUtils.GetAttributValue(category, "category");
                        // With tag ",5,7," and cat "7", the search text ",7," is found. With cat
                        // "17", the search text ",17," is not found, even though "7" occurs in the
                        // key.
                        if (cat != "2102449097" && tag.Contains("," + cat + ","))
                        {
                            string ugoId = XmlUtils.GetAttributValue(category, "id");
                            // Every matched id is collected, even if reading its data later
                            // throws, and the list is passed to LoadUgoData in the finally block.
                            idList.Add(ugoId);
                            XmlNode ugo = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");

                            // Pending edits take precedence here exactly as in LoadBlocksAll.
                            var new_item = listOfChanges.Find(item => item.id == ugoId);

                            if (new_item != null)
                            {
                                items_List.Add(new Items_List(new_item.name, new_item));

                            }
                            else if (ugo != null)
                            {

                                string name = XmlUtils.GetAttributValue(category, "tag", "");
                                if (name == null || name == "")
                                {
                                    name = XmlUtils.GetAttributValue(category, "name");
                                }



                                string id = XmlUtils.GetAttributValue(ugo, "id");
                                string cat_id = XmlUtils.GetAttributValue(ugo, "category");

                                string cabling = XmlUtils.GetAttributValue(ugo, "cabling_height");
                                string mounting = XmlUtils.GetAttributValue(ugo, "mounting_height");
                                // A missing or non-numeric color throws, skips the remaining
                                // entries and the sorted row fill, and goes straight to the
                                // finally block.
                                short color = Int16.Parse(XmlUtils.GetAttributValue(ugo, "color"));
                                short color_f = 256;
                                try
                                {
                                    color_f = Int16.Parse(XmlUtils.GetAttributValue(ugo, "color_f"));
                                }
                                catch { }

                                items_List.Add(new Items_List(name, new UgoChanges(name, id, cat_id, cabling, mounting, color, color_f)));
                            }
                            else
                            {
                                string name = XmlUtils.GetAttributValue(category, "tag", "");
                                if (name == null || name == "")
                                {
                                    name = XmlUtils.GetAttributValue(category, "name");
                                }

                                string id = XmlUtils.GetAttributValue(category, "id");
                                string cat_id = XmlUtils.GetAttributValue(category, "category");

                                short color = 256;
                                short color_f = 256;

                                XmlNode param = category.SelectSingleNode("params");

                                // Heights fall back to the params defaults; this branch requires a
                                // params element.
                                string cabling = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='cabling_height']"), "default_value");
                                string mounting = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='mounting_height']"), "default_value");

                                items_List.Add(new Items_List(name, new UgoChanges(name, id, cat_id, cabling, mounting, color, color_f)));
                            }
                        }

                    }
                    // Set just before the rows are added so that the selection events they raise
                    // return early in ListDevices_SelectionChanged.
                    tree_load = true;
                    // OrderBy is stable and compares names with the default culture-sensitive
                    // string comparer.
                    var items_sort = items_List.OrderBy(p => p.name);
                    foreach (var item in items_sort)
                    {
                        var newCell = new DataGridViewTextBoxCell();
                        newCell.Value = item.name;
                        newCell.Tag = item.tag;

                        var newRow = new DataGridViewRow();
                        newRow.Cells.AddRange(newCell);

                        ListDevices.Rows.Add(newRow);
                    }
                }
                finally
                {
                    // This runs even after an exception. last_col is reset to -1 and no cell is
                    // left current, so the grid starts with nothing chosen.
                    LoadUgoData(idList);

                    last_col = -1;
                    ListDevices.CurrentCell = null;
                    tree_load = false;
                }

                int n_towar = selectedNode.Name.Length >= 2 ? selectedNode.Name.IndexOf(",", 2) : -1;
                // Re-marks the tree so that nodes whose key is contained in the selected key
                // appear bold.
                allNodes(TreeViewGroups.Nodes, selectedNode.Name);

                // With no cells selected after the rebuild, LoadUgoImages takes its multi-item
                // path and shows every listed row.
                LoadUgoImages(lastChoosenUgo);

                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Walks the whole tree recursively. A node becomes bold with image 1 when its Name is a
        /// substring of name_bold, and regular with image 0 otherwise. For example, a node keyed
        /// ",5," is highlighted when the selected key is ",5,7,". The selected node always matches
        /// itself. The font is replaced only when its style actually needs to change.
        /// </summary>
        void allNodes(TreeNodeCollection nodes, string name_bold)
        {
            foreach (TreeNode node in nodes)
            {

                if (name_bold.Contains(node.Name))
                {
                    if (node.NodeFont.Style != FontStyle.Bold)
                    {
                        node.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                        node.ImageIndex = 1;
                    }
                }
                else
                {
                    if (node.NodeFont.Style == FontStyle.Bold)
                    {
                        node.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Regular);
                        node.ImageIndex = 0;
                    }
                }

                allNodes(node.Nodes, name_bold);
            }
        }

        /// <summary>
        /// Collapsing and expanding both go through ExpandTreeNode, which records the node's
        /// current state.
        /// </summary>
        private void TreeViewGroups_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            ExpandTreeNode(e);
        }

        private void TreeViewGroups_AfterExpand(object sender, TreeViewEventArgs e)
        {
            ExpandTreeNode(e);
        }

        /// <summary>
        /// Writes "True" or "False" into the IsExpanded element of the XML node held in the tree
        /// node's Tag, so the next BuildTreeCategories restores the same state. Nodes without a Tag
        /// or without an IsExpanded element are left unchanged.
        /// </summary>
        private void ExpandTreeNode(TreeViewEventArgs e)
        {
            //Развёрнутые  элементы
            TreeNode currNode = e.Node;
            if (currNode != null)
            {
                XmlNode node = (XmlNode)currNode.Tag;
                if (node != null)
                {
                    XmlNode xnIsExpanded = node.SelectSingleNode("IsExpanded");
                    if (xnIsExpanded != null)
                    {
                        if (currNode.IsExpanded)
                        {
                            xnIsExpanded.InnerText = "True";
                        }
                        else
                        {
                            xnIsExpanded.InnerText = "False";
                        }
                    }
                }
            }
        }


        private void TreeViewGroups_MouseDown(object sender, MouseEventArgs e)
        {
            // A click anywhere on the tree makes caption index 0 (lab_kat) the bold one.
            SetBoldCaption(0);
        }

        /// <summary>
        /// last_bold records which caption index is currently bold, and only index 0 maps to
        /// lab_kat here. Moving away from 0 un-bolds lab_kat, and moving to 0 bolds it. Passing the
        /// current value does nothing. The finally block stores new_bold even if creating the font
        /// throws.
        /// </summary>
        public void SetBoldCaption(int new_bold)
        {
            if (new_bold != last_bold)
            {
                try
                {
                    if (last_bold == 0 && lab_kat.Font.Bold)
                    {
                        lab_kat.Font = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Regular);
                    }
                    if (new_bold == 0 && !lab_kat.Font.Bold)
                    {
                        lab_kat.Font = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                    }

                }
                finally
                {
                    last_bold = new_bold;
                }
            }
        }

        /// <summary>
        /// Saves the global settings first, then the window geometry. When the form is maximised or
        /// minimised, RestoreBounds supplies the normal-state size and location, so those are what
        /// get persisted.
        /// </summary>
        private void FrmProjectSettings_FormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.Save_Settings();

            if (this.WindowState == FormWindowState.Normal)
            {
                Settings.Default.InsertBlocksSize = this.Size;
            }
            else
            {
                Settings.Default.InsertBlocksSize = this.RestoreBounds.Size;
            }

            if (this.WindowState == FormWindowState.Normal)
            {
                Settings.Default.InsertBlocksLocation = this.Location;
            }
            else
            {
                Settings.Default.InsertBlocksLocation = this.RestoreBounds.Location;
            }

            // Вдруг вернет свойства в минимальные размеры.
            if (Settings.Default.InsertBlocksSize.Height < this.MinimumSize.Height)
            {
                Settings.Default.InsertBlocksSize = new System.Drawing.Size(
                    Settings.Default.InsertBlocksSize.Width, this.MinimumSize.Height);
            }
            if (Settings.Default.InsertBlocksSize.Width < this.MinimumSize.Width)
            {
                Settings.Default.InsertBlocksSize = new System.Drawing.Size(
                    this.MinimumSize.Width, Settings.Default.InsertBlocksSize.Height);
            }
            Settings.Default.Save();
        }

        /// <summary>
        /// First asks UgoUtils.LoadImg to load images, either for the single selected entry or for
        /// every row (with the true flag). It then fills listView_UGO. With a selection, it shows
        /// 128-pixel tiles of every cached image for lastUgo, falling back to a PNG in the install
        /// Images folder. Otherwise, it shows one 50-pixel tile per row. Any exception is
        /// swallowed, leaving whatever items were already added.
        /// </summary>
        public void LoadUgoImages(UgoChanges lastUgo)
        {

            try
            {
                // The selected-cell count chooses the mode here and again below. In single mode,
                // lastUgo must be non-null.
                if (ListDevices.SelectedCells.Count > 0)
                {
                    XmlNode ugo = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + lastUgo.id + "']");
                    UgoUtils.LoadImg(ugo, "UGO");
                }
                else
                {
                    foreach (DataGridViewRow row in ListDevices.Rows)
                    {
                        var ugoChoosenRow = (UgoChanges)row.Cells[0].Tag;
                        
                        
                        XmlNode ugo2 = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + ugoChoosenRow.id + "']");
                        UgoUtils.LoadImg(ugo2, "UGO", true);
                    }

                }


                if (ListDevices.SelectedCells.Count > 0) //Одно УГО
                {
                    listView_UGO.MultiSelect = false;

                    XmlNode ugo = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + lastUgo.id + "']");
                    XmlNode images = ugo.SelectSingleNode("images");
                    ImageList i_ls = new ImageList();
                    i_ls.ImageSize = new Size(128, 128);
                    listView_UGO.LargeImageList = i_ls;

                    // Cache keys use the tag attribute as a prefix, or code when tag is empty,
                    // followed by "-" and an index.
                    string UgoTag = XmlUtils.GetAttributValue(ugo, "tag");
                    if (UgoTag == "")
                    {
                        UgoTag = XmlUtils.GetAttributValue(ugo, "code");
                    }


                    if (images.ChildNodes.Count > 0)
                    {
                        // With two image children, this tries keys "X-0", "X-1" and "X-2". Keys
                        // not in the cache give a null image and are skipped.
                        for (int i = 0; i < images.ChildNodes.Count + 1; i++)
                        {


                            string widget_path = UgoTag + "-" + i;

                            Image img;
                            Globals._ImageListUgo.TryGetValue(widget_path, out img);

                            if (img != null)
                            {
                                // Non-square images are centred on a square transparent bitmap, so
                                // the ImageList's square size does not distort them. For example,
                                // a 100x60 image gives n_size 100, x 0 and y 20.
                                if (img.Height != img.Width)
                                {
                                    int n_size = 0;
                                    if (img.Height > img.Width)
                                    {
                                        n_size = img.Height;
                                    }
                                    else
                                    {
                                        n_size = img.Width;
                                    }

                                    Bitmap bitmap = new Bitmap(n_size, n_size);
                                    using (Graphics g = Graphics.FromImage(bitmap))
                                    {
                                        int x = (n_size - img.Width) / 2;
                                        int y = (n_size - img.Height) / 2;
                                        g.DrawImage(img, x, y, img.Width, img.Height);
                                    }
                                    img = bitmap;
                                }


                                i_ls.Images.Add(widget_path, img);
                                ListViewItem itm = new ListViewItem();

                                itm.ImageIndex = i_ls.Images.IndexOfKey(widget_path);
                                listView_UGO.Items.Add(itm);
                            }

                        }
                    }

                    // The fallback is used only when no cached image produced an item.
                    if (listView_UGO.Items.Count == 0)
                    {
                        // Takes the name attribute of the images child with image_type '2',
                        // replaces '-' with '_' and drops the last four characters. For example,
                        // "a-b.ext" becomes "a_b", and the code then looks for Images\a_b.png
                        // under install_path.
                        string name =
                        Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + lastChoosenUgo.id + "']").SelectSingleNode("images").SelectSingleNode("*[@image_type='2']").Attributes["name"].Value.ToString().Replace('-', '_');
                        name = name.Substring(0, name.Length - 4);


                        if (File.Exists(Globals.install_path + "\\Images\\" + name + ".png"))
                        {
                            Image img = Image.FromStream(File.OpenRead(Globals.install_path + "\\Images\\" + name + ".png"));
                            if (img.Height != img.Width)
                            {
                                int n_size = 0;
                                if (img.Height > img.Width)
                                {
                                    n_size = img.Height;
                                }
                                else
                                {
                                    n_size = img.Width;
                                }

                                Bitmap bitmap = new Bitmap(n_size, n_size);
                                using (Graphics g = Graphics.FromImage(bitmap))
                                {
                                    int x = (n_size - img.Width) / 2;
                                    int y = (n_size - img.Height) / 2;
                                    g.DrawImage(img, x, y, img.Width, img.Height);
                                }
                                img = bitmap;
                            }


                            i_ls.Images.Add(name, img);
                            ListViewItem itm = new ListViewItem();

                            itm.ImageIndex = i_ls.Images.IndexOfKey(name);
                            listView_UGO.Items.Add(itm);
                        }
                    }
                }
                else //Несколько УГО
                {
                    // Multi-item mode clears previous items, allows multiple selection and gives
                    // each item its row's UgoChanges as Tag, so a list selection can be mapped
                    // back to grid data.
                    listView_UGO.BringToFront();
                    listView_UGO.Items.Clear();
                    listView_UGO.MultiSelect = true;


                    ImageList i_ls = new ImageList();
                    i_ls.ImageSize = new Size(50, 50);
                    listView_UGO.LargeImageList = i_ls;

                    foreach (DataGridViewRow row in ListDevices.Rows)
                    {
                        var ugoChoosenRow = (UgoChanges)row.Cells[0].Tag;
                        XmlNode ugo = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + ugoChoosenRow.id + "']");
                        string UgoTag = XmlUtils.GetAttributValue(ugo, "tag");
                        if (UgoTag == "")
                        {
                            UgoTag = XmlUtils.GetAttributValue(ugo, "code");
                        }


                        // Only the first image ("-0") of each entry is shown in this mode.
                        string widget_path = UgoTag + "-0";



                        if (Globals._ImageListUgo.ContainsKey(widget_path))
                        {
                            Image img;
                            Globals._ImageListUgo.TryGetValue(widget_path, out img);

                            if (img != null)
                            {
                                if (img.Height != img.Width)
                                {
                                    int n_size = 0;
                                    if (img.Height > img.Width)
                                    {
                                        n_size = img.Height;
                                    }
                                    else
                                    {
                                        n_size = img.Width;
                                    }

                                    Bitmap bitmap = new Bitmap(n_size, n_size);
                                    using (Graphics g = Graphics.FromImage(bitmap))
                                    {
                                        int x = (n_size - img.Width) / 2;
                                        int y = (n_size - img.Height) / 2;
                                        g.DrawImage(img, x, y, img.Width, img.Height);
                                    }
                                    img = bitmap;
                                }


                                i_ls.Images.Add(widget_path, img);
                                ListViewItem itm = new ListViewItem();

                                itm.ImageIndex = i_ls.Images.IndexOfKey(widget_path);
                                itm.Text = ugoChoosenRow.name;
                                itm.Tag = ugoChoosenRow;
                                listView_UGO.Items.Add(itm);
                            }
                        }
                        else
                        {
                            // Fallback PNG lookup, using the same name rules as the single-item
                            // path.
                            string id = ugoChoosenRow.id;
                            string name = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + id + "']").SelectSingleNode("images").SelectSingleNode("*[@image_type='2']").Attributes["name"].Value.ToString().Replace('-', '_');
                            name = name.Substring(0, name.Length - 4);


                            if (File.Exists(Globals.install_path + "\\Images\\" + name + ".png"))
                            {
                                Image img = Image.FromStream(File.OpenRead(Globals.install_path + "\\Images\\" + name + ".png"));
                                if (img.Height != img.Width)
                                {
                                    int n_size = 0;
                                    if (img.Height > img.Width)
                                    {
                                        n_size = img.Height;
                                    }
                                    else
                                    {
                                        n_size = img.Width;
                                    }

                                    Bitmap bitmap = new Bitmap(n_size, n_size);
                                    using (Graphics g = Graphics.FromImage(bitmap))
                                    {
                                        int x = (n_size - img.Width) / 2;
                                        int y = (n_size - img.Height) / 2;
                                        g.DrawImage(img, x, y, img.Width, img.Height);
                                    }
                                    img = bitmap;
                                }


                                i_ls.Images.Add(ugoChoosenRow.name, img);
                                ListViewItem itm = new ListViewItem();

                                itm.ImageIndex = i_ls.Images.IndexOfKey(ugoChoosenRow.name);
                                // The caption is the row name up to its last '-'; for example,
                                // "Lamp-01" becomes "Lamp". A name without '-' makes LastIndexOf
                                // return -1, Substring throws, and the outer catch ends the fill.
                                itm.Text = ugoChoosenRow.name.Substring(0, ugoChoosenRow.name.LastIndexOf('-'));
                                itm.Tag = ugoChoosenRow;
                                listView_UGO.Items.Add(itm);
                            }

                        }



                    }


                }
            }
            catch { }

        }
        /// <summary>
        /// Shows the stored values of lastChoosenUgo: its images, both colour buttons and both
        /// heights. A null height shows "не нашлось". Nothing happens when no entry is chosen.
        /// </summary>
        void LoadUGOSettings()
        {

            if (lastChoosenUgo != null)
            {
                string id = lastChoosenUgo.id;
                string cabel = lastChoosenUgo.cabel_height;
                string mount = lastChoosenUgo.mount_height;
                short color = lastChoosenUgo.UgoColor;
                short fcolor = lastChoosenUgo.UgoColorF;

                LoadUgoImages(lastChoosenUgo);

                // Uses the same rule as LoadUgoData: above 255 shows the by-layer caption, and 0
                // to 255 shows the mapped RGB as unpadded hex plus a matching background.
                if (color > 255)
                {
                    btnUGOColour.Text = "По слою";
                    btnUGOColour.BackColor = SystemColors.Control;
                }
                else
                {
                    StructRGB colorSelected = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(color));
                    string u = "#" + colorSelected.Red.ToString("X") + colorSelected.Green.ToString("X") + colorSelected.Blue.ToString("X");
                    btnUGOColour.Text = u;
                    btnUGOColour.BackColor = Color.FromArgb(colorSelected.Red, colorSelected.Green, colorSelected.Blue);
                }

                // The second colour follows the same rule, applied to btnUGOColour_F.
                if (fcolor > 255)
                {
                    btnUGOColour_F.Text = "По слою";
                    btnUGOColour_F.BackColor = SystemColors.Control;
                }
                else
                {
                    StructRGB colorSelected = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(fcolor));
                    string u = "#" + colorSelected.Red.ToString("X") + colorSelected.Green.ToString("X") + colorSelected.Blue.ToString("X");
                    btnUGOColour_F.Text = u;
                    btnUGOColour_F.BackColor = Color.FromArgb(colorSelected.Red, colorSelected.Green, colorSelected.Blue);
                }


                txtB_mounting_height.Text = mount != null ? mount : "не нашлось";
                txtB_cabling_height.Text = cabel != null ? cabel : "не нашлось";
            }
        }



        /// <summary>
        /// Ignored while tree_load is set or when focus is not in splitContainer1, so selection
        /// changes made by code during loading do not reload the panel. When an entry is selected,
        /// it stores lastChoosenUgo and shows or hides rows 2 and 3 of tlpInfo_Main and label5
        /// depending on CheckFalshSpace. It then reloads the panel only if the id differs from
        /// last_ugo.
        /// </summary>
        private void ListDevices_SelectionChanged(object sender, EventArgs e)
        {
            if (tree_load)
            {
                return;
            }
            if (!(this.ActiveControl == splitContainer1))
            {
                return;
            }

            bool erase = false;

            if (ListDevices.SelectedCells.Count > 0)
            {


                // Reads the first selected row. SelectedRows must be non-empty whenever any cell
                // is selected, which holds with full-row selection.
                lastChoosenUgo = (UgoChanges)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;

                XmlNode ugo = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + lastChoosenUgo.id + "']");
                bool f_space = CheckFalshSpace(ugo);
                if (!f_space)
                {
                    // Giving rows 2 and 3 an absolute height of 0 collapses them together with
                    // their contents.
                    tlpInfo_Main.RowStyles[2].SizeType = SizeType.Absolute;
                    tlpInfo_Main.RowStyles[3].SizeType = SizeType.Absolute;
                    tlpInfo_Main.RowStyles[2].Height = 0;
                    tlpInfo_Main.RowStyles[3].Height = 0;
                    label5.Visible = false;
                }
                else
                {
                    // Row 2 becomes a fixed 8 pixels, and row 3 sizes itself to its content.
                    tlpInfo_Main.RowStyles[2].SizeType = SizeType.Absolute;
                    tlpInfo_Main.RowStyles[3].SizeType = SizeType.AutoSize;
                    tlpInfo_Main.RowStyles[2].Height = 8;



                    label5.Visible = true;
                }
            }
            else
            {
                erase = true;
            }


            if (erase)
            {
                ClearUgoInterface();
                // Clearing last_ugo ensures that selecting the same entry again fails the equality
                // check below and triggers a full reload.
                last_ugo = "";
                return;
            }
            else
            {
                // Re-selecting the entry already shown returns early, avoiding a redundant clear
                // and image reload.
                if (last_ugo == lastChoosenUgo.id)
                {
                    return;
                }
                else
                {
                    ClearUgoInterface();
                    last_ugo = lastChoosenUgo.id;
                    LoadUGOSettings();
                }
            }
        }
    }
}
