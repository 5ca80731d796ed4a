/*
 * Builds the catalogue side of the block insertion form from the equipment XML held in Globals. On
 * first show, InsertBLocks_Shown nests the flat category list into a tree with SerchTree, converts
 * it with CreateCategoriesXML into the cached Globals.xmlEquipmentTreeView document, binds that to
 * the tree view, then fills the device grid through LoadBlocksAll according to Form_type.
 * addParametrs adds one labelled editor row per property to Table_params. Its handlers validate
 * input, keep the shared err_count of fields shown in error in step with each box's colour, and
 * write accepted values into myProperties.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using System.Linq;
using System.IO;
using MigraDocCore.DocumentObjectModel.Tables;
using System.Xml;
using System.Text.RegularExpressions;

namespace TelroVex
{
    public partial class InsertBLocks : Form
    {
        /// <summary>
        /// Rebuilds the ListDevices grid for the current Form_type, one row per catalogue entry
        /// with a text cell and a favourite-state image cell. "UGO" lists every equipment node,
        /// "UGO_Add" lists the DopOborudovanieList entries, and any other unlisted type lists every
        /// cable node. All three go through the shared sort-and-fill step at the end. "UGO_Replace"
        /// instead adds its rows directly, unsorted, and leaves NodeList null so that shared step
        /// is skipped.
        /// </summary>
        private void LoadBlocksAll()
        {
            // Cleared first so a repeated call replaces the rows instead of appending to them.
            ListDevices.Rows.Clear();
            XmlNodeList NodeList = null;
            if (Form_type == "UGO")
            {
                NodeList = Globals.xmlEquipment.SelectNodes("//equipment");
            }
            else if(Form_type == "UGO_Replace")
            {
                // Both branches look up the UgoRecord whose Handle equals old_product_handle as a
                // whole string. Find returns null when nothing matches and LoadXml then fails, so
                // the handle must belong to a record in Globals.UgoList.
                if (old_product_handle.Contains(";"))
                {
                    UgoRecord group_ugo_rec = Globals.UgoList.Find(item => item.Handle == old_product_handle);

                    XmlDocument ugo_xml = new XmlDocument();
                    ugo_xml.LoadXml(group_ugo_rec.XmlContent);

                    XmlDocument ugo_ports_xml = new XmlDocument();
                    ugo_ports_xml.LoadXml("<ports>" + group_ugo_rec.Ports + "</ports>");
                    XmlNode ugo_ports = ugo_ports_xml.DocumentElement;

                    // The replaced block's XML must carry a grp attribute. Only equipment in that
                    // same group under equipment_list is offered as a replacement.
                    string grp_name = ugo_xml.DocumentElement.Attributes["grp"].Value;
                    XmlNodeList EquipmentNodes = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectNodes("equipment[@grp='" + grp_name + "']");
                    foreach (XmlNode item in EquipmentNodes)
                    {
                        // CheckEquipment compares the existing block's XML with each candidate's
                        // XML, and only candidates it accepts get a row.
                        if (CheckEquipment(group_ugo_rec.XmlContent, item.OuterXml))
                        {
                            // Display text prefers the tag attribute and falls back to name.
                            // Entries with neither are not listed.
                            var name = XmlUtils.GetAttributValue(item, "tag", "");
                            if (name == "")
                                name = XmlUtils.GetAttributValue(item, "name", "");
                            if (name != "")
                            {
                                DataGridViewTextBoxCell TextField = new DataGridViewTextBoxCell();
                                TextField.Value = name;
                                // The cell Tag keeps the equipment XmlNode, so the row carries the
                                // whole entry and not just its label.
                                TextField.Tag = item;
                                DataGridViewImageCell ImageField = new DataGridViewImageCell();
                                // IzIndex on the display name decides the favourite icon. A
                                // non-negative result shows the liked image and tags the cell
                                // "like"; otherwise the cell is tagged "unlike". The string Tag
                                // records the state separately from the bitmap.
                                if (IzIndex(name) >= 0)
                                {
                                    ImageField.Value = Properties.Resources.fav_like;
                                    ImageField.Tag = "like";
                                }
                                else
                                {
                                    ImageField.Value = Properties.Resources.fav_unlike;
                                    ImageField.Tag = "unlike";
                                }
                                DataGridViewRow NewRow = new DataGridViewRow();
                                NewRow.Cells.AddRange(new DataGridViewCell[] { TextField, ImageField });
                                ListDevices.Rows.Add(NewRow);
                            }
                        }
                    }
                }
                else
                {
                    // Handle without ';': the same group lookup, CheckEquipment filter and row
                    // building as the branch above.
                    UgoRecord group_ugo_rec = Globals.UgoList.Find(item => item.Handle == old_product_handle);

                    XmlDocument ugo_xml = new XmlDocument();
                    ugo_xml.LoadXml(group_ugo_rec.XmlContent);

                    XmlDocument ugo_ports_xml = new XmlDocument();
                    ugo_ports_xml.LoadXml("<ports>" + group_ugo_rec.Ports + "</ports>");
                    XmlNode ugo_ports = ugo_ports_xml.DocumentElement;

                    string grp_name = ugo_xml.DocumentElement.Attributes["grp"].Value;
                    XmlNodeList EquipmentNodes = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectNodes("equipment[@grp='" + grp_name + "']");

                    foreach (XmlNode item in EquipmentNodes)
                    {
                        if (CheckEquipment(group_ugo_rec.XmlContent, item.OuterXml))
                        {
                            var name = XmlUtils.GetAttributValue(item, "tag", "");
                            if (name == "")
                                name = XmlUtils.GetAttributValue(item, "name", "");
                            if (name != "")
                            {
                                DataGridViewTextBoxCell TextField = new DataGridViewTextBoxCell();
                                TextField.Value = name;
                                TextField.Tag = item;
                                DataGridViewImageCell ImageField = new DataGridViewImageCell();
                                if (IzIndex(name) >= 0)
                                {
                                    ImageField.Value = Properties.Resources.fav_like;
                                    ImageField.Tag = "like";
                                }
                                else
                                {
                                    ImageField.Value = Properties.Resources.fav_unlike;
                                    ImageField.Tag = "unlike";
                                }
                                DataGridViewRow NewRow = new DataGridViewRow();
                                NewRow.Cells.AddRange(new DataGridViewCell[] { TextField, ImageField });
                                ListDevices.Rows.Add(NewRow);
                            }
                        }
                    }
                }
            }
            else if (Form_type == "UGO_Add")
            {
                // Builds a throwaway XML document so the additional-equipment arrays can flow
                // through the same node-based listing as the catalogue XML.
                XmlDocument xmlAdd = new XmlDocument();
                XmlElement root = xmlAdd.CreateElement("root");
                
                for (int i = 0; i < XmlUtils.DopOborudovanieList.Count();i++)
                {
                    // Each array is read by position and must hold at least six entries: tag,
                    // name, description, doc_code, brand and id, in that order.
                    string[] itemArr = XmlUtils.DopOborudovanieList[i];

                    XmlElement new_eq = xmlAdd.CreateElement("new_node");
                    new_eq.SetAttribute("tag", itemArr[0]);
                    new_eq.SetAttribute("name", itemArr[1]);
                    new_eq.SetAttribute("description", itemArr[2]);
                    new_eq.SetAttribute("doc_code", itemArr[3]);
                    new_eq.SetAttribute("brand", itemArr[4]);
                    new_eq.SetAttribute("id", itemArr[5]);
                    root.AppendChild(new_eq);
                }
                // root is attached to the document before selecting, because the "//new_node"
                // search starts from the document and would find nothing while root is detached.
                xmlAdd.AppendChild(root);
                NodeList = xmlAdd.SelectNodes("//new_node");
            }
            else
            {
                // Any other Form_type value lists cable definitions.
                NodeList = Globals.xmlEquipment.SelectNodes("//cable");
            }

            // NodeList is null only in the "UGO_Replace" case, whose rows were already added
            // above.
            if (NodeList != null)
            {
                List<Items_list_with_image> items_list = new List<Items_list_with_image>();

                foreach (XmlNode item in NodeList)
                {
                    var name = XmlUtils.GetAttributValue(item, "tag", "");
                    if (name == "")
                        name = XmlUtils.GetAttributValue(item, "name", "");

                    // Entries with either of these two id values are left out of every list built
                    // here, even when they have a name.
                    if (XmlUtils.GetAttributValue(item, "id", "") == "2102449075" ||
                        XmlUtils.GetAttributValue(item, "id", "") == "2103938097"
                        )
                        continue;

                    if (name != "")
                    {
                        Bitmap image;
                        string image_name;
                        // Same favourite lookup as in the replace branch. The bitmap and its
                        // "like"/"unlike" label are stored together on the item, so the sorted
                        // rows are built without calling IzIndex again.
                        if (IzIndex(name) >= 0)
                        {
                            image = Properties.Resources.fav_like;
                            image_name = "like";
                        }
                        else
                        {
                            image = Properties.Resources.fav_unlike;
                            image_name = "unlike";
                        }

                        items_list.Add(new Items_list_with_image(name, item, image, image_name));
                    }
                }

                // Rows are ordered by display name. orderby is a stable sort, so entries with
                // equal names keep their XML order.
                var result = from p in items_list
                             orderby p.name
                             select p;

                foreach (var item in result)
                {
                    DataGridViewTextBoxCell TextField = new DataGridViewTextBoxCell();

                    TextField.Value = item.name;
                    TextField.Tag = item.tag;

                    DataGridViewImageCell ImageField = new DataGridViewImageCell();
                    ImageField.Value = item.FavImage;
                    ImageField.Tag = item.FavState;

                    DataGridViewRow NewRow = new DataGridViewRow();
                    NewRow.Cells.AddRange(new DataGridViewCell[] { TextField, ImageField });
                    ListDevices.Rows.Add(NewRow);
                }
            }
        }


        /// <summary>
        /// Recursively turns a flat category list into a nested tree. Every category element in
        /// TreeIn whose parent_id equals Elem's id is appended under Elem, after its own children
        /// have been nested into it the same way. AppendChild moves a node that is already in a
        /// document, so nested categories leave their flat position. Example: A id 1, B id 2 parent
        /// 1, C id 3 parent 2. SerchTree(list, A) finds B, recurses on B to move C under B, then
        /// moves B under A, giving A&gt;B&gt;C. The same Elem is returned, now holding the subtree.
        /// </summary>
        private static XmlNode SerchTree(XmlNode TreeIn, XmlNode Elem)
        {
            XmlNode ElemOut = Elem;
            // Every visited element must have an id attribute; otherwise GetNamedItem yields null
            // and reading its Value fails.
            string id = Elem.Attributes.GetNamedItem("id").Value;
            // Only direct category children of TreeIn are matched, and parent_id is compared with
            // the id as a string.
            XmlNodeList ElemParent_List = TreeIn.SelectNodes("category[@parent_id='" + id + "']");
            foreach (XmlNode ElemParent in ElemParent_List)
            {
                XmlNode ElemOut_Text = ElemParent;
                string id_2 = ElemOut_Text.Attributes.GetNamedItem("id").Value;
                XmlNodeList ElemParent_List2 = TreeIn.SelectNodes("category[@parent_id='" + id_2 + "']");
                // Recursion is entered only for categories that have children of their own, so
                // leaves are moved without a further lookup.
                if (ElemParent_List2.Count > 0)
                {
                    ElemOut_Text = SerchTree(TreeIn, ElemParent);
                }
                ElemOut.AppendChild(ElemParent);
            }
            return ElemOut;
        }


        /// <summary>
        /// Converts the nested category tree into the EquipTreeXmlItem layout in
        /// Globals.xmlEquipmentTreeView, recursing through child nodes. Each item gets a Name, a
        /// Type, a category element listing ids, an initially empty Items element for its children,
        /// and IsExpanded "False". type_cat is the parent's computed Type, so a cable
        /// classification flows down to all descendants.
        /// </summary>
        private void CreateCategoriesXML(XmlElement rootXml, XmlNodeList NodeList, string type_cat = "UGO")
        {
            foreach (XmlNode item in NodeList)
            {
                string _Name = "";
                string _Id = "";
                string _Type = "";

                // A node without attributes keeps an empty name and id, which gives an item with
                // no id in its category list.
                if (item.Attributes.Count > 0)
                {
                    _Name = XmlUtils.GetAttributValue(item, "name", "");
                    _Id = XmlUtils.GetAttributValue(item, "id", "");
                }



                XmlElement TreeItem = Globals.xmlEquipmentTreeView.CreateElement("EquipTreeXmlItem");
                // Type is "Cabel" for the category with this particular id and for everything
                // under a parent already typed that way. Otherwise it is "UGO", except for a
                // category whose name equals the literal below, which gets an empty Type. An empty
                // type passed down is handled like "UGO", so its children are classified by their
                // own name and id.
                if (_Id == "804030197" || (type_cat != "UGO" && type_cat != ""))
                {
                    _Type = "Cabel";
                }
                else if (_Name != "Группы")
                {
                    _Type = "UGO";
                }

                XmlElement nameElem = Globals.xmlEquipmentTreeView.CreateElement("Name");
                nameElem.InnerText = _Name;
                TreeItem.AppendChild(nameElem);

                XmlElement typeElem = Globals.xmlEquipmentTreeView.CreateElement("Type");
                typeElem.InnerText = _Type;
                TreeItem.AppendChild(typeElem);


                XmlElement category = Globals.xmlEquipmentTreeView.CreateElement("category");


                // The item's own id goes first in its category list. The loop below also adds it
                // to every ancestor's list.
                if (!"".Equals(_Id))
                {
                    XmlElement stringElem = Globals.xmlEquipmentTreeView.CreateElement("string");
                    stringElem.InnerText = _Id;
                    category.AppendChild(stringElem);
                }
                TreeItem.AppendChild(category);

                
                // Children created by the recursive call are appended here, not to rootXml.
                XmlElement Items = Globals.xmlEquipmentTreeView.CreateElement("Items");
                Items.InnerText = "";
                TreeItem.AppendChild(Items);

                XmlElement Expanded = Globals.xmlEquipmentTreeView.CreateElement("IsExpanded");
                Expanded.InnerText = "False";
                TreeItem.AppendChild(Expanded);

                rootXml.AppendChild(TreeItem);

                // Walks up the item hierarchy. rootXml is the parent's Items element and its
                // ParentNode is the parent EquipTreeXmlItem; each further step skips an Items
                // element to land on the next EquipTreeXmlItem. Each of those gets this id
                // appended to its category list, so an item ends up listing its own id and all
                // descendant ids. For A>B>C with ids 1, 2, 3: A lists 1,2,3, B lists 2,3 and C
                // lists 3. At the top level rootXml is Tree_List, whose parent is the document;
                // the document has no category child, so nothing is added.
                var parent = rootXml.ParentNode;

                while (parent != null)
                {

                    if (!"".Equals(_Id))
                    {
                        //category
                        XmlNode NodeItem = parent.SelectSingleNode("category");
                        if (NodeItem != null)
                        {
                            XmlElement stringElem = Globals.xmlEquipmentTreeView.CreateElement("string");
                            stringElem.InnerText = _Id;
                            NodeItem.AppendChild(stringElem);
                        }
                    }

                    parent = parent.ParentNode;
                    
                    // Для категорий пропускаем один уровень
                    if(parent != null) parent = parent.ParentNode;
                }

                // After SerchTree, a category's child nodes are its subcategories. They are
                // converted into this item's Items element, with this item's Type as their
                // inherited type.
                if (item.HasChildNodes)
                {
                    CreateCategoriesXML(Items, item.ChildNodes, _Type);
                }
            }
        }

        /// <summary>
        /// Runs when the form is displayed. It ensures the cached category tree exists, fills the
        /// tree view and the device grid, clears the UGO list and optionally shows zones. It then
        /// initialises the parameter panel and seeds a default rotate_ugo setting.
        /// </summary>
        private void InsertBLocks_Shown(object sender, EventArgs e)
        {
            // Globals.xmlEquipmentTreeView is shared state and is built here only when empty, so
            // later showings reuse the tree already built.
            if (Globals.xmlEquipmentTreeView.ChildNodes.Count == 0)
            {
                XmlElement rootNode = Globals.xmlEquipment.DocumentElement;
                XmlElement tree = Globals.xmlEquipmentTreeView.CreateElement("Tree_List");
                Globals.xmlEquipmentTreeView.AppendChild(tree);


                XmlNodeList category_list_nodes = rootNode.SelectNodes("//category_list");
                // An XPath starting with "//" searches the whole document, so both arguments come
                // from the first category_list in the equipment XML, whatever node the search is
                // called on. The root category is the one whose parent_id attribute is the literal
                // text 'null'.
                XmlNode full_list_cat = SerchTree(category_list_nodes[0].SelectSingleNode("//category_list"), category_list_nodes[0].SelectSingleNode("//category_list").SelectSingleNode("*[@parent_id='null']"));

                // "." selects only full_list_cat itself, so CreateCategoriesXML starts from a
                // single root item.
                XmlNodeList Nodes = full_list_cat.SelectNodes(".");
                CreateCategoriesXML(tree, Nodes);
            }
            else
            {
                if (System.IO.File.Exists(Globals.ProjectSettings) && Globals.xmlEquipmentTreeView.ChildNodes.Count == 0)
                {
                    string xmlData = Globals.xmlSettings.SelectSingleNode("//Tree_List").OuterXml;
                    Globals.xmlEquipmentTreeView.LoadXml(xmlData);
                }
            }

            // A tree with fewer than five Type elements is treated as incomplete. The document is
            // cleared with RemoveAll and rebuilt the same way as above.
            if(Globals.xmlEquipmentTreeView.SelectNodes("//Type").Count < 5)
            {
                Globals.xmlEquipmentTreeView.RemoveAll();
                XmlElement rootNode = Globals.xmlEquipment.DocumentElement;
                XmlElement tree = Globals.xmlEquipmentTreeView.CreateElement("Tree_List");
                Globals.xmlEquipmentTreeView.AppendChild(tree);


                XmlNodeList category_list_nodes = rootNode.SelectNodes("//category_list");
                XmlNode full_list_cat = SerchTree(category_list_nodes[0].SelectSingleNode("//category_list"), category_list_nodes[0].SelectSingleNode("//category_list").SelectSingleNode("*[@parent_id='null']"));

                XmlNodeList Nodes = full_list_cat.SelectNodes(".");
                CreateCategoriesXML(tree, Nodes);
            }

            // The category tree view is not filled in replace mode, where only the group-filtered
            // device list is used.
            if (Form_type != "UGO_Replace")
            {
                BuildTreeCategories(TreeViewGroups, Globals.xmlEquipmentTreeView);
            }

            // The grid is filled after the tree is ready. DeviceList_SelectionChanged is then
            // invoked directly, with null sender and arguments, so it sees the loaded rows.
            LoadBlocksAll();
            UgoUtils.ClearUgoList();
            if (Globals.ShowZonesInsert)
            {
                BaseUtils.ShowZones(true, false, false, false, false);
            }

            DeviceList_SelectionChanged(null, null);
           
            // Global settings are changed only when the document has a root and a global_settings
            // element. A missing rotate_ugo element is added with "true", and ParamsChanged is set
            // to mark that the settings changed.
            XmlElement rootGB = Globals.xmlGlobalBC.DocumentElement;
            if (rootGB != null)
            {
                XmlNode GlobalSettings = rootGB.SelectSingleNode("//global_settings");
                if (GlobalSettings != null)
                {
                    XmlNode Scale = Globals.xmlGlobalBC.SelectSingleNode("//rotate_ugo");
                    if (Scale == null)
                    {
                        ParamsChanged = true;
                        XmlElement Elem = Globals.xmlGlobalBC.CreateElement("rotate_ugo");
                        Elem.InnerText = "true";
                        GlobalSettings.AppendChild(Elem);
                    }
                }
            }
            // Expands the first top-level node when the view has any nodes.
            if(TreeViewGroups.Nodes.Count > 0)
            {
                if (!TreeViewGroups.Nodes[0].IsExpanded)
                    TreeViewGroups.Nodes[0].Expand();
            }
        }



        /// <summary>
        /// Appends one row to Table_params for a single property: a label, an info icon with a
        /// tooltip, an editor named box_name and a hidden warning icon, in columns 0 to 3. type_box
        /// "Text" creates a TextBox validated by type_text ("ReadOnly", "Text", "Int" or "Float").
        /// Any other type_box creates a drop-down filled from Items, which defaults to
        /// CeilingHeightList. Editors write accepted values into myProperties, under the property
        /// whose id is box_name.
        /// </summary>
        private void addParametrs(string lab_text, string box_text, string box_name, string type_text = "ReadOnly", string type_box = "Text", List<CItemWithValue> Items = null)
        {
            // The new row goes at the current RowCount index, and RowCount is incremented once the
            // row is added.
            int Crows = Table_params.RowCount;
           
            if (Items == null)
                Items = CeilingHeightList;

            Label MyLabel = new Label()
            {
                Text = lab_text,
                AutoSize = true,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Dock = DockStyle.Fill
            };

            // MyIcon_i is the info icon beside the label. MyIcon, below, is the warning icon,
            // hidden until validation fails.
            PictureBox MyIcon_i = new PictureBox()
            {
                Dock = DockStyle.Fill,
                Image = Properties.Resources.er_p,
                SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(5, 5),
                Margin = new Padding(2),
                Cursor = System.Windows.Forms.Cursors.Help
            };

            PictureBox MyIcon = new PictureBox()
            {
                Dock = DockStyle.Fill,
                Image = Properties.Resources.er_v,
                SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(3, 3),
                Margin = new Padding(2),
                Cursor = System.Windows.Forms.Cursors.Help,
                Visible = false
            };

            // Only some box names have an info text. An empty text hides the info icon.
            string textMassage = "";

            if (box_name == "position_number")
            {
                textMassage = "Позиционный номер блока";
            }
            else if (box_name == "mounting_height")
            {
                textMassage = "";
            }
            else if (box_name == "mounting_angle")
            {
                textMassage = "Угол наклона датчика от потолка";
            }
            else if (box_name == "cabling_height")
            {
                textMassage = "";
            }
            else if (box_name == "acronym")
            {
                textMassage = "Позиционное обозначение блока на чертеже";
            }
            else if (box_name == "riser_name")
            {
                textMassage = "";
            }
            else if (box_name == "zone_type")
            {
                textMassage = "";
            }

            if (textMassage != "")
            {
                ToolTipInfo.SetToolTip(MyIcon_i, textMassage);
            }
            else
            {
                MyIcon_i.Visible = false;
            }

            if (type_box == "Text")
            {
                // Float values are shown with a dot as decimal separator, because the Float
                // pattern below accepts only a dot.
                if (type_text == "Float") box_text = box_text.Replace(",", ".");
                TextBox MyTextBox = new TextBox()
                {
                    Name = box_name,
                    Text = box_text,
                    Multiline = true,
                    BackColor = System.Drawing.Color.White,
                    TextAlign = HorizontalAlignment.Center,
                    Dock = DockStyle.Fill
                };

                // Replace mode makes every text field read-only, and read-only fields get no key
                // or change handlers.
                if (type_text == "ReadOnly" || Form_type == "UGO_Replace")
                {
                    MyTextBox.ReadOnly = true;
                }
                else
                {
                    // Enter locks the current box and moves focus to the next row's editor, or to
                    // ListDevices after the last row. Any other key makes the box editable again.
                    MyTextBox.KeyDown += (s, e) =>
                    {
                        if (e.KeyData == Keys.Enter)
                        {
                            MyTextBox.ReadOnly = true;
                            bool is_focus = false;
                            // i counts groups of four controls in the order they were added, so
                            // i*4+2 is the editor of group i. Once the focused editor is found,
                            // the next iteration focuses the following group's editor. The last
                            // group index is taken as RowCount - 2. Example: with three groups and
                            // RowCount 4, Enter in group 1 focuses group 2's editor, and Enter in
                            // group 2 sends focus to ListDevices.
                            for (int i = 0; i < Table_params.RowCount - 1; i++)
                            {
                                if (is_focus == true)
                                {
                                    Table_params.Controls[(i * 4) + 2].Focus();
                                    return;
                                }
                                if (Table_params.Controls[(i * 4) + 2].Focused == true)
                                {
                                    if (i < Table_params.RowCount - 2)
                                    {
                                        is_focus = true;
                                    }
                                    else
                                    {
                                        ListDevices.Focus();
                                        return;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Non-Enter keys unlock the box only when its type and the form mode
                            // allow editing.
                            if(type_text != "ReadOnly" && Form_type != "UGO_Replace")MyTextBox.ReadOnly = false;
                        }

                    };

                    // Validates on every text change, using a pattern chosen from type_text. A box
                    // turning from white to yellow increments err_count and turning back
                    // decrements it, so err_count tracks the fields currently shown in error.
                    MyTextBox.TextChanged += (s, e) =>
                    {
                        var TextBox = s as TextBox;
                        string reg_patern = "";
                        if (type_text == "Text")
                        {
                            if (box_name == "acronym")
                            {
                                reg_patern = "^[а-яА-Яa-zA-Z]+$";
                            }
                            else
                            {
                                reg_patern = "^[а-яА-Яa-zA-Z0-9!№%?*()-=+_:;' ]+$";
                            }
                        }
                        else if (type_text == "Int")
                        {
                            reg_patern = "^[0-9]+$";
                        }
                        else if (type_text == "Float")
                        {
                            reg_patern = "^[0-9]+(?:[.][0-9]+)?\\z";
                        }

                        // riser_name and break_name replace the type pattern with one that
                        // requires trailing digits.
                        if (box_name == "riser_name" || box_name == "break_name")
                        {
                            reg_patern = "^[а-яА-Яa-zA-Z0-9!№%?*()-=+_:;\\/|' ]+[0-9]+$";
                        }


                        // For zkps, a matching text clears the error state, checks how full the
                        // named ZKPS already is, and stores the text.
                        if (box_name == "zkps")
                        {
                            if (TextBox.Text != "" && Regex.IsMatch(TextBox.Text, reg_patern))
                            {
                                if (TextBox.BackColor != System.Drawing.Color.White) err_count--;
                                TextBox.BackColor = System.Drawing.Color.White;
                                MyIcon.Visible = false;

                                // Handles of the ZKPS record are split on ';', empty parts are
                                // skipped, and only handles that resolve to a UgoRecord are
                                // counted as devices.
                                ZKPSRecord selectZKPS = Globals.ZKPSList.Find(item => item.Name == TextBox.Text);

                                if (selectZKPS != null)
                                {
                                    int count_devices_i = 0;
                                    // The device limit comes from the devices_count attribute of
                                    // the ZKPS element in settings, defaulting to "24".
                                    string ranges = XmlUtils.GetAttributValue(Globals.xmlSettings.DocumentElement.SelectSingleNode("//Ranges").SelectSingleNode("//ZKPS"), "devices_count", "24");
                                    string[] block_handles = selectZKPS.UgoHandle.Split(';');
                                    foreach (var handle in block_handles)
                                    {
                                        if (handle != "")
                                        {
                                            UgoRecord curent_block_i = Globals.UgoList.Find(item => item.Handle == handle);
                                            if (curent_block_i != null)
                                            {
                                                count_devices_i++;
                                            }
                                        }
                                    }
                                    // Warns when the count exceeds the limit minus one, that is
                                    // when the ZKPS is already full: with a limit of 24, 24
                                    // existing devices give 24 > 23.
                                    if (count_devices_i > LineUtils.StringToInt(ranges) - 1)
                                    {
                                        if (TextBox.BackColor == System.Drawing.Color.White) err_count++;
                                        ToolTipWar.SetToolTip(MyIcon, "В данной ЗКСПС уже есть " + ranges + " устройств(а), введите другой номер.");
                                        TextBox.BackColor = System.Drawing.Color.LightYellow;
                                        MyIcon.Visible = true;
                                    }
                                }


                                // The value is stored even when the capacity warning is shown.
                                myProperties.GetPropertyByID(box_name).Value = TextBox.Text;
                            }
                        }
                        else
                        {
                            // For other fields, an empty or non-matching text is an error. A match
                            // clears the error state and stores the value converted according to
                            // type_text.
                            if (TextBox.Text != "" && Regex.IsMatch(TextBox.Text, reg_patern))
                            {
                                if (TextBox.BackColor != System.Drawing.Color.White) err_count--;
                                TextBox.BackColor = System.Drawing.Color.White;
                                MyIcon.Visible = false;
                                // Clamps err_count so it does not drop below zero.
                                if (err_count < 0) err_count = 0;


                                // riser_name and break_name are stored as a CItemWithValue holding
                                // the full text, a prefix and a numeric suffix.
                                if (box_name == "riser_name")
                                {
                                    string prefix = "";
                                    string sufix = "";
                                    // The loop scans right to left down to index 1, and each digit
                                    // position overwrites the split, so the split ends at the
                                    // leftmost digit after the first character. Example: "ST12"
                                    // gives prefix "ST" and suffix "12"; "A1B2" gives "A" and
                                    // "1B2". The pattern requires at least two characters ending
                                    // in a digit, so a split is always found.
                                    for (int i = TextBox.Text.Length - 1; i > 0; i--)
                                    {
                                        if (Regex.IsMatch(TextBox.Text[i].ToString(), "^[0-9]+$"))
                                        {
                                            prefix = TextBox.Text.Substring(0, i);
                                            sufix = TextBox.Text.Substring(i);
                                        }
                                    }

                                    if (TextBox.BackColor != System.Drawing.Color.White) err_count--;
                                    TextBox.BackColor = System.Drawing.Color.White;
                                    MyIcon.Visible = false;
                                    myProperties.GetPropertyByID(box_name).Value = new CItemWithValue(TextBox.Text, prefix, sufix);
                                    return;
                                }
                                else if (box_name == "break_name")
                                {
                                    string prefix = "";
                                    string sufix = "";
                                    for (int i = TextBox.Text.Length - 1; i > 0; i--)
                                    {
                                        if (Regex.IsMatch(TextBox.Text[i].ToString(), "^[0-9]+$"))
                                        {
                                            prefix = TextBox.Text.Substring(0, i);
                                            sufix = TextBox.Text.Substring(i);
                                        }
                                    }

                                    // The number of existing breaks with this name decides the
                                    // length field. More than one is an error; exactly one copies
                                    // that break's length and locks break_length; none resets it
                                    // to "0" and unlocks it. break_length is looked up by name
                                    // among the table's controls, so its row must already exist.
                                    int count_brakes = Globals.BreakList.Count(item => item.BreakName == TextBox.Text);

                                    BreakRecord curent_break = Globals.BreakList.Find(item => item.BreakName == TextBox.Text);
                                    TextBox TextBox_break_length = Table_params.Controls.Find("break_length", true).FirstOrDefault() as TextBox;
                                    if (count_brakes > 1)
                                    {
                                        if (TextBox.BackColor == System.Drawing.Color.White) err_count++;
                                        TextBox_break_length.Text = curent_break.BreakLength;
                                        TextBox_break_length.ReadOnly = true;
                                        ToolTipWar.SetToolTip(MyIcon, "Нельзя устанавливать разрывы с одинаковым позиционным именем больше, чем 2");
                                        TextBox.BackColor = System.Drawing.Color.LightYellow;
                                        MyIcon.Visible = true;
                                    }
                                    else if (count_brakes == 1)
                                    {
                                        TextBox_break_length.Text = curent_break.BreakLength;
                                        TextBox_break_length.ReadOnly = true;
                                    }
                                    else
                                    {
                                        if (TextBox.BackColor != System.Drawing.Color.White) err_count--;
                                        TextBox_break_length.Text = "0";
                                        TextBox_break_length.ReadOnly = false;
                                        TextBox.BackColor = System.Drawing.Color.White;
                                        MyIcon.Visible = false;
                                    }

                                    myProperties.GetPropertyByID(box_name).Value = new CItemWithValue(TextBox.Text, prefix, sufix);
                                    return;
                                }
                                else
                                {
                                    // Text is stored as typed. Int and Float are converted before
                                    // storing.
                                    if (type_text == "Text")
                                    {
                                        myProperties.GetPropertyByID(box_name).Value = TextBox.Text;
                                        return;
                                    }
                                    else if (type_text == "Int")
                                    {
                                        // A long digit string that passes the pattern but does
                                        // not fit an Int32 is marked as an error.
                                        int int_value;
                                        if (Int32.TryParse(TextBox.Text, out int_value))
                                        {
                                            myProperties.GetPropertyByID(box_name).Value = int_value;
                                        }
                                        else
                                        {
                                            if (TextBox.BackColor == System.Drawing.Color.White) err_count++;
                                            ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, могут быть только целые числа");
                                            TextBox.BackColor = System.Drawing.Color.LightYellow;
                                            MyIcon.Visible = true;
                                        }
                                        return;
                                    }
                                    else if (type_text == "Float")
                                    {
                                        // Parsed with the invariant culture so the dot accepted by
                                        // the pattern is read as the decimal separator.
                                        myProperties.GetPropertyByID(box_name).Value = float.Parse(TextBox.Text, System.Globalization.CultureInfo.InvariantCulture);
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Empty or failed input marks the field in error and picks a
                                // tooltip by type.
                                if (TextBox.BackColor == System.Drawing.Color.White) err_count++;

                                if (type_text == "Text")
                                {
                                    if (box_name == "acronym")
                                    {
                                        ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, могут быть только буквы.");
                                    }
                                    else
                                    {
                                        ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, могут быть только буквы или цифры.");
                                    }
                                }
                                else if (type_text == "Int")
                                {
                                    ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, могут быть только целые числа");
                                }
                                else if (type_text == "Float")
                                {
                                    // For Float, a comma gets a specific hint and text starting
                                    // with digits gets a generic message.
                                    if (TextBox.Text.Contains(","))
                                    {
                                        ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, используйте .");
                                    }
                                    else if (Regex.IsMatch(TextBox.Text, "^[0-9]+(.)?"))
                                    {
                                        ToolTipWar.SetToolTip(MyIcon, "Ошибка данных");
                                    }
                                    else
                                    {
                                        ToolTipWar.SetToolTip(MyIcon, "Ошибка данных, могут быть только целые или дробные числа");
                                    }
                                }
                                TextBox.BackColor = System.Drawing.Color.LightYellow;
                                MyIcon.Visible = true;
                            }
                        }
                    };
                }
                // Rows are added in column order: label, info icon, editor, warning icon. The
                // Enter handler relies on this four-control order.
                Table_params.Controls.Add(MyLabel, 0, Crows);
                Table_params.Controls.Add(MyIcon_i, 1, Crows);
                Table_params.Controls.Add(MyTextBox, 2, Crows);
                Table_params.Controls.Add(MyIcon, 3, Crows);
                Table_params.RowCount++;
                Table_params.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            else
            {
                // Drop-down editor for any type_box other than "Text". Its entries are the Text of
                // each element of Items.
                ComboBox MyTextBox = new ComboBox()
                {
                    Name = box_name,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    BackColor = System.Drawing.Color.White,
                    Dock = DockStyle.Fill
                };
                

                foreach(var item in Items)
                {
                    MyTextBox.Items.Add(item.Text);
                }

                // Items must hold at least one element, because the first entry is selected at
                // once. The change handler is attached afterwards, so this initial selection does
                // not write to myProperties.
                MyTextBox.SelectedItem = MyTextBox.Items[0];

                // A single choice is shown but disabled.
                if (Items.Count == 1)
                    MyTextBox.Enabled = false;


                MyTextBox.SelectedIndexChanged += (s, e) =>
                {
                    var TextBox = s as ComboBox;
                    // Most drop-downs store the selected CItemWithValue, while ceiling_height
                    // stores the selected index instead.
                    if (box_name != "ceiling_height")
                    {
                        myProperties.GetPropertyByID(box_name).Value = Items[TextBox.SelectedIndex];
                    }
                    else
                    {
                        myProperties.GetPropertyByID(box_name).Value = TextBox.SelectedIndex;
                    }
                };
                Table_params.Controls.Add(MyLabel, 0, Crows);
                Table_params.Controls.Add(MyIcon_i, 1, Crows);
                Table_params.Controls.Add(MyTextBox, 2, Crows);
                Table_params.Controls.Add(MyIcon, 3, Crows);
                Table_params.RowCount++;
                // Drop-down rows get a fixed height of 25 pixels, while text rows size themselves
                // automatically.
                Table_params.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            }
        }
    }
}
