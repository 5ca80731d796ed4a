/*
 * Shows the details of the item picked in this form and compares two equipment XML descriptions.
 * DeviceList_SelectionChanged takes the catalogue XmlNode of the selected row from whichever list
 * has focus and stores it in LastUgoData. From that node it rebuilds the info rows, the parameter
 * table, the picture and the state of the insert buttons, adding links fetched from the site or
 * read from the cached site document. The id of the item last shown is kept in last_ugo, so
 * picking the same item again does no work. CheckEquipment compares per-type port counts of an old
 * and a new description, and CreateCSVTimer writes timing records to a semicolon-separated file.
 */
namespace TelroVex
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Security.AccessControl;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    public partial class InsertBLocks : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handles a selection change in any of the device lists. It first resolves which control
        /// supplied the selection and reads the item's XmlNode into LastUgoData. If nothing is
        /// selected, it clears all panels and returns. Otherwise it fills the panels in one of
        /// three ways, depending on Form_type: "UGO"/"UGO_Replace", "UGO_Add", or any other value.
        /// Exceptions raised while filling the info rows are caught and written to the AutoCAD
        /// editor, so a malformed catalogue node does not escape the event handler.
        /// </summary>
        private void DeviceList_SelectionChanged(object sender, System.EventArgs e)
        {
            // The wait cursor is set back to default only at the end of the full path; the early
            // returns leave it as set here.
            this.Cursor = Cursors.WaitCursor;
            // Collects the link entries (group, link and caption) that become the "Полезная
            // информация" rows. It stays empty unless one of the site or file branches fills it.
            List<Souse_List> my_list = new List<Souse_List>();

                // The control with focus inside splitContainer1 decides which list the item is
                // read from. When focus is on the tab strip itself, the selected tab index picks
                // the list instead: 0 for all devices, 1 for favourites, 2 for recently used.
                if (splitContainer1.ActiveControl == tabControl1)
                {
                    // Set when the list behind the selected tab has no selected row; it triggers
                    // the reset-and-return block below.
                    bool err = false;

                    if (tabControl1.SelectedIndex == 0)
                    {
                        // The XmlNode for a row is kept in the Tag of its first cell, so only
                        // column 0 is read. SelectedRows is checked because Mono raises
                        // SelectionChanged on a click while the row's cells are selected but not the row.
                        if (ListDevices.SelectedRows.Count > 0)
                            LastUgoData = (XmlNode)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                        else err = true;
                    }
                    else if (tabControl1.SelectedIndex == 1)
                    {
                        // Favourites tab: same pattern as tab 0, with the node read from the Tag
                        // of column 0 of the selected row.
                        if (ListFavoriteDevices.SelectedRows.Count > 0)
                            LastUgoData = (XmlNode)ListFavoriteDevices[0, ListFavoriteDevices.SelectedRows[0].Index].Tag;
                        else err = true;
                    }
                    else if (tabControl1.SelectedIndex == 2)
                    {
                        // Recently used tab, read in the same way.
                        if (ListLastDevices.SelectedRows.Count > 0)
                            LastUgoData = (XmlNode)ListLastDevices[0, ListLastDevices.SelectedRows[0].Index].Tag;
                        else err = true;
                    }

                    // With no row selected, every panel is emptied and the placeholder picture is
                    // shown.
                    if (err)
                    {
                        myInfo.Clear();
                        Info_data.Rows.Clear();
                        myProperties.Clear();
                        Table_params.Controls.Clear();
                        Table_params.RowStyles.Clear();
                        TableListPic.Controls.Clear();
                        UGOImage.Image = Properties.Resources.YGO_lost_img;
                        // Clearing last_ugo means the next selection is always redrawn, even if it
                        // is the item that was shown before the reset.
                        last_ugo = "";
                        return;
                    }
                }
                else if (splitContainer1.ActiveControl == ListFavoriteDevices && ListFavoriteDevices.SelectedRows.Count > 0)
                {
                    LastUgoData = (XmlNode)ListFavoriteDevices[0, ListFavoriteDevices.SelectedRows[0].Index].Tag;
                }
                else if (splitContainer1.ActiveControl == ListLastDevices && ListLastDevices.SelectedRows.Count > 0)
                {
                    LastUgoData = (XmlNode)ListLastDevices[0, ListLastDevices.SelectedRows[0].Index].Tag;
                }
                else if (splitContainer1.ActiveControl == ListDevices || splitContainer1.ActiveControl == TreeViewGroups || splitContainer1.ActiveControl == edtFind || splitContainer1.ActiveControl == Find_but)
                {
                    if (ListDevices.SelectedRows.Count > 0)
                        LastUgoData = (XmlNode)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                    else
                    {
                        // Same reset as the tab-strip case when the main list has no selected row.
                        UGOImage.Image = Properties.Resources.YGO_lost_img;
                        myInfo.Clear();
                        Info_data.Rows.Clear();
                        myProperties.Clear();
                        Table_params.Controls.Clear();
                        Table_params.RowStyles.Clear();
                        TableListPic.Controls.Clear();
                        last_ugo = "";
                        return;
                    }
                }
                else if (splitContainer1.ActiveControl == ListViewLastUsed && ListViewLastUsed.SelectedItems.Count > 0)
                {
                    LastUgoData = (XmlNode)ListViewLastUsed.SelectedItems[0].Tag;
                }
                else
                {
                    UGOImage.Image = Properties.Resources.YGO_lost_img;
                    myInfo.Clear();
                    Info_data.Rows.Clear();
                    myProperties.Clear();
                    Table_params.Controls.Clear();
                    Table_params.RowStyles.Clear();
                    TableListPic.Controls.Clear();
                    last_ugo = "";
                    return;
                }

            // The item's display code is its "tag" attribute, or its "name" attribute when tag is
            // missing or empty. It is used as the key for cached images and for the site lookups
            // below.
            string tag = XmlUtils.GetAttributValue(LastUgoData, "tag", "");
            if (tag == "")
                tag = XmlUtils.GetAttributValue(LastUgoData, "name", "");
            // The same id as the last item drawn means the panels are already current, so the
            // handler returns early. "UGO_Add" is excluded and always rebuilds.
            if (last_ugo == XmlUtils.GetAttributValue(LastUgoData, "id", "") && this.Form_type != "UGO_Add")
             return;
            // Everything filled by the previous item is cleared before the new one is drawn.
            myInfo.Clear();

            Info_data.Rows.Clear();
            myProperties.Clear();
            // Paired with ResumeLayout at the end of the handler, so the many rows added below are
            // laid out once.
            Table_params.SuspendLayout();

            Table_params.Controls.Clear();
            Table_params.RowStyles.Clear();
            TableListPic.Controls.Clear();
            fake_space.Checked = false;
            UGOImage.Image = Properties.Resources.YGO_lost_img;
            // The error counter is reset for each item before the parameters are shown again.
            err_count = 0;
            // Full display for insert and replace modes: parameters, picture, info rows, site
            // links and insert buttons.
            if (Form_type == "UGO" || Form_type == "UGO_Replace")
            {
                bool f = true;
                // The result of ShowParameters becomes the initial enabled state of the insert
                // buttons; a missing block file can still turn it off below.
                f = ShowParameters(LastUgoData);

                UgoUtils.LoadImg(LastUgoData, Form_type, false);

                Image my_img;
                string IsoImg = "";
                string upgo_file_name = "";
                if (IsoImg == "")
                {
                    // The picture file name comes from the images child with image_type 2. Dashes
                    // are replaced with underscores and the last four characters (the extension)
                    // are dropped, so "ab-c.png" becomes "ab_c". The block file name comes from
                    // the files child with file_type 3 in the same way. A missing node throws
                    // here, which is not inside the try below.
                    IsoImg = LastUgoData.SelectSingleNode("images").SelectSingleNode("*[@image_type='2']").Attributes["name"].Value.ToString().Replace("-", "_");
                    IsoImg = IsoImg.Substring(0, IsoImg.Length - 4);
                    upgo_file_name = LastUgoData.SelectSingleNode("files").SelectSingleNode("*[@file_type='3']").Attributes["name"].Value.ToString().Replace("-", "_");
                    upgo_file_name = upgo_file_name.Substring(0, upgo_file_name.Length - 4);
                    // The second row of tableLayoutPanel2 is given a height of 20 only when the
                    // item has a file of type 5; otherwise the row is collapsed to 0.
                    if (LastUgoData.SelectSingleNode("files").SelectSingleNode("*[@file_type='5']") != null)
                        tableLayoutPanel2.RowStyles[1].Height = 20;
                    else tableLayoutPanel2.RowStyles[1].Height = 0;
                }
                // The in-memory image cache keyed by tag plus "-0" takes precedence. The PNG in
                // the install Images folder is used only when the cache has no entry.
                if (Globals._ImageListUgo.TryGetValue(tag + "-0", out my_img))
                    UGOImage.Image = my_img;
                else if (System.IO.File.Exists(Globals.install_path + @"\Images\" + IsoImg + ".png"))
                    UGOImage.Image = System.Drawing.Image.FromStream(File.OpenRead(Globals.install_path + @"\Images\" + IsoImg + ".png"));


                // Without the DWG block file in the install Blocks folder the item cannot be
                // inserted, so the buttons are disabled.
                if (!System.IO.File.Exists(Globals.install_path + @"\Blocks\" + upgo_file_name + ".dwg"))
                    f = false;

                // Adds one auto-size row to the parameter table.
                Table_params.RowCount++;
                Table_params.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                {
                    // The info rows and site links are built only when the info panel is enabled.
                    // The picture row and the buttons below are updated either way.
                    if (InfoTable.Enabled == true)
                    {
                        try
                        {
                            // Paired with ResumeLayout on splitContainer1 after the buttons are
                            // set.
                            splitContainer1.SuspendLayout();
                            string name_info = XmlUtils.GetAttributValue(LastUgoData, "name", "");
                            string brand = XmlUtils.GetAttributValue(LastUgoData, "brand", "");
                            string description = XmlUtils.GetAttributValue(LastUgoData, "description", "");
                            string id = XmlUtils.GetAttributValue(LastUgoData, "id", "");
                            string сost = XmlUtils.GetAttributValue(LastUgoData, "price", "");
                            // The "Основное" block is written only if at least one of its five
                            // fields is non-empty. Each field then gets a row of its own only when
                            // it has a value.
                            if (tag != "" || name_info != "" || description != "" || brand != "" || сost != "")
                            {
                                // The caption row is passed with empty value and link arguments.
                                AddInfoRow("Основное", "", "", "");


                                if (tag != "")
                                    AddInfoRow("Шифр", tag, "", "");
                                if (name_info != "")
                                    AddInfoRow("Наименование", name_info, "", "");

                                if (description != "")
                                    AddInfoRow("Описание", description, "", "");

                                if (brand != "")
                                    AddInfoRow("Производитель", brand, "", "");
                                if (сost != "")
                                {
                                    // The fractional part is cut at the first dot: "1500.00"
                                    // becomes "1500". A dot at position 0 is left in place.
                                    int index = сost.IndexOf(".");
                                    if (index > 0)
                                        сost = сost.Substring(0, index);
                                    // The price caption uses the "date" attribute of the telrovex
                                    // node in the equipment catalogue, not a date on the item.
                                    string Data_price = Globals.xmlEquipment.SelectSingleNode("//telrovex").Attributes["date"].Value;

                                    // Inserts a space before each group of three digits, counting
                                    // from the right. For "1234567": length 7 gives 2 groups with
                                    // 1 leading digit. The first insert is at index 1, giving "1
                                    // 234567". The second is at 1*3+1+1 = 5, giving "1 234 567".
                                    // The +i1 term accounts for the spaces already inserted.
                                    int countGroup = сost.Length / 3;
                                    int num1 = сost.Length % 3;
                                    for (int i1 = 0; i1 < countGroup; i1++)
                                    {
                                        сost = сost.Insert(i1 * 3 + num1 + i1, " ");
                                    }

                                    AddInfoRow("Цена от " + Data_price, сost + " ₽", "", "");

                                }
                            }

                            // Properties are grouped by their numeric priority attribute, and each
                            // priority produces one row.
                            var xnProps = LastUgoData.SelectSingleNode("props");
                            if (xnProps != null && xnProps.ChildNodes.Count > 0)
                            {
                                AddInfoRow("Характеристики", "", "", "");

                                // The upper bound is the priority of the last child. Only
                                // priorities 1 through that number are visited, and a number with
                                // no property produces no row.
                                int max_pr = Convert.ToInt16(xnProps.LastChild.Attributes["priority"].Value);

                                for (int k = 1; k <= max_pr; k++)
                                {
                                    XmlNodeList nodes_prop = xnProps.SelectNodes("*[@priority='" + k.ToString() + "']");

                                    string info_prop = "";
                                    string name_prop = "";
                                    // Several properties with the same priority are merged into
                                    // one row. The values are joined with "; ", and the caption is
                                    // the name of the last node plus each "meas" found. For values
                                    // "a" and "b" the text is "a; b; ", trimmed to "a; b".
                                    if (nodes_prop.Count > 1)
                                    {
                                        foreach (XmlNode nodeProp in nodes_prop)
                                        {
                                            name_prop = nodeProp.Attributes["name"].Value;
                                            info_prop += nodeProp.InnerText + "; ";
                                            if (nodeProp.Attributes["meas"] != null)
                                            {
                                                string meas = nodeProp.Attributes["meas"].Value;
                                                if (meas != null) name_prop += ", " + meas;
                                            }
                                        }
                                        info_prop = info_prop.Substring(0, info_prop.Length - 2);
                                        AddInfoRow(name_prop, info_prop, "", "");
                                    }
                                    else if (nodes_prop.Count > 0)
                                    {
                                        // A single match is read again with SelectSingleNode,
                                        // which returns the same node as nodes_prop[0].
                                        XmlNode temp_xNode = xnProps.SelectSingleNode("*[@priority='" + k.ToString() + "']");
                                        name_prop = temp_xNode.Attributes["name"].Value;
                                        info_prop += temp_xNode.InnerText;
                                        if (temp_xNode.Attributes["meas"] != null)
                                        {
                                            string meas = temp_xNode.Attributes["meas"].Value;
                                            if (meas != null) name_prop += ", " + meas;
                                        }
                                        AddInfoRow(name_prop, info_prop, "", "");
                                    }

                                }
                            }
                            // The product type defaults to "UGO" when the params node has no
                            // product_type entry. Only that type gets site links. A missing params
                            // node throws, and the exception is caught below.
                            string type = "UGO";
                            if (LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']") != null)
                                type = XmlUtils.GetAttributValue(LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']"), "default_value", "");

                            // An online lookup is made only when the last connection succeeded and
                            // a hash code is available. Otherwise the offline branch below reads
                            // the cached site document.
                            if (Globals.Connection_successful == true && Globals.hash_code != "" && type == "UGO")
                            {
                                Tordezo_block tordezo = null;
                                try
                                {
                                     // A failed request marks the connection as lost. This call
                                     // then shows no site links, and later selections use the
                                     // cached document.
                                     tordezo = Site_json.CrJsonXNode(tag, Globals.hash_code);
                                }
                                catch
                                {
                                    Globals.Connection_successful = false; 
                                }

                                if (tordezo != null)
                                {

                                    XmlNode data_nouse_vse_products = tordezo.block.SelectSingleNode("//products");  // все документы с сайта
                                    if (data_nouse_vse_products != null)
                                    {
                                        // The product entry on the site is matched on its tag
                                        // attribute against the item's display code.
                                        XmlNode data_nouse_blok = data_nouse_vse_products.SelectSingleNode("*[@tag='" + tag + "']");
                                        if (data_nouse_blok != null)
                                        {
                                            if (data_nouse_blok.SelectSingleNode("files") != null)
                                            {
                                                if (data_nouse_blok.SelectSingleNode("files").ChildNodes.Count > 0)
                                                {
                                                    foreach (XmlNode data_nouse in data_nouse_blok.SelectSingleNode("files").ChildNodes)
                                                    {
                                                        // Site files are added only if Source_list_find
                                                        // reports no entry with the same group, caption and
                                                        // link, so duplicates returned by the site appear
                                                        // once.
                                                        if (!Souse_List.Source_list_find(my_list, data_nouse.Attributes.GetNamedItem("grp").Value, data_nouse.InnerText,
                                                        data_nouse.Attributes.GetNamedItem("url").Value))
                                                            my_list.Add(new Souse_List(data_nouse.Attributes.GetNamedItem("grp").Value,
                                                   data_nouse.Attributes.GetNamedItem("url").Value, data_nouse.InnerText));
                                                    }
                                                }
                                            }


                                        }
                                    }
                                    if (my_list.Count == 0)
                                    { //если поиск по файлов имерет нет результаов, чтобы другие источники не отображались
                                        // The local files node is required here; each child is
                                        // mapped to a group caption by its numeric file_type.
                                        // Values other than 1 to 4 give an empty group, and a
                                        // non-numeric file_type throws and is caught below.
                                        var data_nouse = LastUgoData.SelectSingleNode("files");

                                        if (data_nouse.ChildNodes.Count > 0)
                                            foreach (XmlNode node in data_nouse)
                                            {
                                                string grp = "";
                                                int file_type = Convert.ToInt16(node.Attributes.GetNamedItem("file_type").Value);
                                                if (file_type == 1)
                                                    grp = "Сертификаты";
                                                else if (file_type == 2)
                                                    grp = "Документация";
                                                else if (file_type == 3)
                                                    grp = "УГО";
                                                else if (file_type == 4)
                                                    grp = "Схема подключения";
                                                my_list.Add(new Souse_List(grp,
                                                    node.InnerText, node.Attributes.GetNamedItem("name").Value));
                                            }

                                    }
                                    // Set when no file rows were written, so the "Полезная
                                    // информация" heading is still emitted once, before the first
                                    // forum, video or article row. Each of those blocks clears it
                                    // after use.
                                    bool flag_forum = false;
                                    if (my_list != null)
                                    {
                                        // Link rows are ordered by group caption and then by link
                                        // caption, so entries from the same group appear together.
                                        var my_sort_list = my_list.OrderBy(p => p.name).ThenBy(p => p.url_name);
                                        if (my_list.Count > 0)
                                        {
                                            AddInfoRow("Полезная информация", "", "", "");
                                        }
                                        else flag_forum = true;
                                        foreach (Souse_List source in my_sort_list)
                                            AddInfoRow(source.name, "", source.url, source.url_name);
                                    }

                                    if (data_nouse_vse_products != null)
                                    {
                                        XmlNode productNode = data_nouse_vse_products.SelectSingleNode("*[@tag='" + tag + "']");
                                        if (productNode != null)
                                        {
                                            XmlNode data_forum = productNode.SelectSingleNode("forum");
                                            if (data_forum != null)
                                            {
                                                if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                                flag_forum = false;
                                                string url_name = data_forum.Attributes.GetNamedItem("url").Value;
                                                // The knowledge-base link reuses the text after
                                                // "tid=" in the forum link as its tag id. The forum
                                                // link itself is then added as a separate row.
                                                int ff = url_name.IndexOf("tid=");

                                                AddInfoRow("База знаний", "", "https://vendor.example/support/faq/?tagsID=" + url_name.Substring(ff + 4), "Часто задаваемые вопросы");
                                                AddInfoRow("Форум", "", url_name, data_forum.InnerText);
                                            }

                                            XmlNode data_video = productNode.SelectSingleNode("video");
                                            if (data_video != null)
                                            {
                                                if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                                flag_forum = false;
                                                string url_video = data_video.Attributes.GetNamedItem("url").Value;
                                                int ff = url_video.IndexOf("#webinars");
                                                AddInfoRow("Видео", "", url_video, data_video.InnerText);
                                            }
                                            XmlNode data_articles = productNode.SelectSingleNode("articles");

                                            if (data_articles != null && data_articles.ChildNodes.Count > 0)
                                            {
                                                if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                                flag_forum = false;
                                                foreach (XmlNode node in data_articles)
                                                    AddInfoRow("Статьи", "", node.Attributes.GetNamedItem("url").Value, node.InnerText);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (Globals.Connection_successful == false && type == "UGO" && Globals.site_doc.FirstChild != null)
                            {

                                XmlNode data_nouse_vse_products = Globals.site_doc.SelectSingleNode("//products");  // все документы с сайта
                                if (data_nouse_vse_products != null)
                                {
                                    XmlNode data_nouse_blok = data_nouse_vse_products.SelectSingleNode("*[@tag='" + tag + "']");
                                    if (data_nouse_blok != null)
                                    {
                                        // Unlike the online branch, a matched product here is
                                        // expected to have a files child.
                                        if (data_nouse_blok.SelectSingleNode("files").ChildNodes.Count > 0)
                                        {
                                            foreach (XmlNode data_nouse in data_nouse_blok.SelectSingleNode("files").ChildNodes)
                                            {
                                                if (!Souse_List.Source_list_find(my_list, data_nouse.Attributes.GetNamedItem("grp").Value, data_nouse.InnerText,
                                                    data_nouse.Attributes.GetNamedItem("url").Value))

                                                    my_list.Add(new Souse_List(data_nouse.Attributes.GetNamedItem("grp").Value,
                                               data_nouse.Attributes.GetNamedItem("url").Value, data_nouse.InnerText));
                                            }
                                        }
                                    }
                                }
                                // The local files are used only when the cached site data gave no
                                // file entries.
                                if (my_list.Count == 0)
                                { //если поиск по файлов имерет нет результаов, чтобы другие источники не отображались
                                    var data_nouse = LastUgoData.SelectSingleNode("files");

                                    if (data_nouse.ChildNodes.Count > 0)
                                        foreach (XmlNode node in data_nouse)
                                        {
                                            string grp = "";
                                            int file_type = Convert.ToInt16(node.Attributes.GetNamedItem("file_type").Value);
                                            if (file_type == 1)
                                                grp = "Сертификаты";
                                            else if (file_type == 2)
                                                grp = "Документация";
                                            else if (file_type == 3)
                                                grp = "УГО";
                                            else if (file_type == 4)
                                                grp = "Схема подключения";
                                            my_list.Add(new Souse_List(grp,
                                                node.InnerText, node.Attributes.GetNamedItem("name").Value));
                                        }

                                }
                                // Same one-time heading rule as in the online branch.
                                bool flag_forum = false;
                                if (my_list != null)
                                {
                                    var my_sort_list = my_list.OrderBy(p => p.name).ThenBy(p => p.url_name);
                                    if (my_list.Count > 0)
                                    {
                                        AddInfoRow("Полезная информация", "", "", "");
                                    }
                                    else flag_forum = true;
                                    foreach (Souse_List source in my_sort_list)
                                        AddInfoRow(source.name, "", source.url, source.url_name);
                                }

                                if (data_nouse_vse_products != null)
                                {
                                    XmlNode productNode = data_nouse_vse_products.SelectSingleNode("*[@tag='" + tag + "']");
                                    if (productNode != null)
                                    {
                                        XmlNode data_forum = productNode.SelectSingleNode("forum");
                                        if (data_forum != null)
                                        {
                                            if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                            flag_forum = false;
                                            string url_name = data_forum.Attributes.GetNamedItem("url").Value;
                                            int ff = url_name.IndexOf("tid=");

                                            // Knowledge-base and forum rows are built from the
                                            // forum link, as in the online branch.
                                            AddInfoRow("База знаний", "", "https://vendor.example/support/faq/?tagsID=" + url_name.Substring(ff + 4), "Часто задаваемые вопросы");
                                            AddInfoRow("Форум", "", url_name, data_forum.InnerText);
                                        }

                                        XmlNode data_video = productNode.SelectSingleNode("video");
                                        if (data_video != null)
                                        {
                                            if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                            flag_forum = false;
                                            string url_video = data_video.Attributes.GetNamedItem("url").Value;
                                            int ff = url_video.IndexOf("#webinars");
                                            AddInfoRow("Видео", "", url_video, data_video.InnerText);
                                        }
                                        XmlNode data_articles = productNode.SelectSingleNode("articles");

                                        if (data_articles != null && data_articles.ChildNodes.Count > 0)
                                        {
                                            if (flag_forum) AddInfoRow("Полезная информация", "", "", "");
                                            flag_forum = false;
                                            foreach (XmlNode node in data_articles)
                                                AddInfoRow("Статьи", "", node.Attributes.GetNamedItem("url").Value, node.InnerText);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception error)
                        {

                            // Errors are reported on the command line of the active AutoCAD
                            // document instead of being rethrown.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("err - " + error.Message + "\n");
                        }
                        finally
                        {
                            // Recorded in finally so that an item that failed part-way is still
                            // treated as already shown.
                            last_ugo = XmlUtils.GetAttributValue(this.LastUgoData, "id", "");
                        }
                    }
                    // The info picture row is shown only when a hash code is set and the cache
                    // holds an image keyed by tag plus "-2". Otherwise both rows of InfoTable are
                    // collapsed.
                    if (Globals.hash_code != "")
                    {
                        if (Globals._ImageListUgo.TryGetValue(tag + "-2", out my_img))
                        {
                            // When the row was collapsed, its height is restored from he, the
                            // value saved when it was hidden, and the separator row is set to 8.
                            if (InfoTable.RowStyles[0].Height == 0)
                            {
                                InfoTable.RowStyles[0].Height = he;
                                InfoTable.RowStyles[1].Height = 8;
                            }
                            pic_size(0);
                            InfoTable.SetRow(InfoTable, 0);

                        }
                        else
                            if (InfoTable.RowStyles[0].Height != 0)
                        {
                            // The current height is saved in he before the row is collapsed, so it
                            // can be restored when an item with a picture is selected.
                            he = InfoTable.RowStyles[0].Height;
                            InfoTable.RowStyles[0].Height = 0;
                            InfoTable.RowStyles[1].Height = 0;
                        }
                    }
                    else
                        if (InfoTable.RowStyles[0].Height != 0)
                    {
                        he = InfoTable.RowStyles[0].Height;
                        InfoTable.RowStyles[0].Height = 0;
                        InfoTable.RowStyles[1].Height = 0;
                    }
                    // Both insert buttons follow the same flag: ShowParameters must succeed and
                    // the DWG block file must exist.
                    BtnInsertBlock.Enabled = f;
                    BtnRotateInsertBlock.Enabled = f;
                    splitContainer1.ResumeLayout();
                }
            }
            else if (Form_type == "UGO_Add")
            {
                // Add mode shows only the basic fields, each written even when empty. It makes no
                // site lookup and adds no property rows.
                splitContainer1.SuspendLayout();
                try
                {
                    string name_info = XmlUtils.GetAttributValue(LastUgoData, "name", "");
                    string brand = XmlUtils.GetAttributValue(LastUgoData, "brand", "");
                    string description = XmlUtils.GetAttributValue(LastUgoData, "description", "");
                    string[] temp_ugo_code = description.Split('@');


                    AddInfoRow("Основное", "", "", "");
                    AddInfoRow("Шифр", tag, "", "");
                    AddInfoRow("Описание", description, "", "");
                    AddInfoRow("Производитель", brand, "", "");
                    var xnProps = LastUgoData.SelectSingleNode("props");

                    var my_sort_list = my_list.OrderBy(p => p.name).ThenBy(p => p.url_name);
                    foreach (Souse_List source in my_sort_list)
                        AddInfoRow(source.name, "", source.url, source.url_name);

                    pic_size(0);
                }
                catch (Exception error)
                {

                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("err - " + error.Message + "\n");
                }
                finally
                {
                    // As in the other branches, the id is stored even if building the rows threw.
                    last_ugo = XmlUtils.GetAttributValue(this.LastUgoData, "id", "");
                }
                splitContainer1.ResumeLayout();
            }
            else
            {
                // Any other form type loads the image and shows all basic fields, properties and
                // local files, without contacting the site.
                UgoUtils.LoadImg(LastUgoData, Form_type, false);

                splitContainer1.SuspendLayout();
                try
                {
                    string name_info = XmlUtils.GetAttributValue(LastUgoData, "name", "");
                    string brand = XmlUtils.GetAttributValue(LastUgoData, "brand", "");
                    string description = XmlUtils.GetAttributValue(LastUgoData, "description", "");
                    string[] temp_ugo_code = description.Split('@');


                    AddInfoRow("Основное", "", "", "");
                    AddInfoRow("Шифр", tag, "", "");
                    AddInfoRow("Наименование", name_info, "", "");
                    AddInfoRow("Описание", description, "", "");
                    AddInfoRow("Производитель", brand, "", "");
                    var xnProps = LastUgoData.SelectSingleNode("props");
                    // The props node is required in this branch; if it is missing, the exception
                    // is caught below.
                    if (xnProps.ChildNodes.Count > 0)
                    {

                        AddInfoRow("Характеристики", "", "", "");

                        int max_pr = Convert.ToInt16(xnProps.LastChild.Attributes["priority"].Value);

                        for (int k = 1; k <= max_pr; k++)
                        {
                            XmlNodeList nodes_prop = xnProps.SelectNodes("*[@priority='" + k.ToString() + "']");

                            string info_prop = "";
                            string name_prop = "";
                            // Same priority grouping as in the insert branch: matching properties
                            // are merged into one row.
                            if (nodes_prop.Count > 1)
                            {
                                foreach (XmlNode nodeProp in nodes_prop)
                                {
                                    name_prop = nodeProp.Attributes["name"].Value;
                                    info_prop += nodeProp.InnerText + "; ";
                                    if (nodeProp.Attributes["meas"] != null)
                                    {
                                        string meas = nodeProp.Attributes["meas"].Value;
                                        if (meas != null) name_prop += ", " + meas;
                                    }
                                }
                                info_prop = info_prop.Substring(0, info_prop.Length - 2);
                                AddInfoRow(name_prop, info_prop, "", "");
                            }
                            else if (nodes_prop.Count > 0)
                            {
                                XmlNode temp_xNode = xnProps.SelectSingleNode("*[@priority='" + k.ToString() + "']");
                                name_prop = temp_xNode.Attributes["name"].Value;
                                info_prop += temp_xNode.InnerText;
                                if (temp_xNode.Attributes["meas"] != null)
                                {
                                    string meas = temp_xNode.Attributes["meas"].Value;
                                    if (meas != null) name_prop += ", " + meas;
                                }
                                AddInfoRow(name_prop, info_prop, "", "");
                            }

                        }
                    }
                    // Every local file becomes a link row under a single heading, using the same
                    // file_type mapping as the insert branch.
                    var data_nouse = LastUgoData.SelectSingleNode("files");

                    if (data_nouse.ChildNodes.Count > 0)
                    {
                        AddInfoRow("Полезная информация", "", "", "");
                        foreach (XmlNode node in data_nouse)
                        {
                            string grp = "";
                            int file_type = Convert.ToInt16(node.Attributes.GetNamedItem("file_type").Value);
                            if (file_type == 1)
                                grp = "Сертификаты";
                            else if (file_type == 2)
                                grp = "Документация";
                            else if (file_type == 3)
                                grp = "УГО";
                            else if (file_type == 4)
                                grp = "Схема подключения";
                            my_list.Add(new Souse_List(grp,
                                node.InnerText, node.Attributes.GetNamedItem("name").Value));
                        }
                    }

                    // Rows are sorted by group caption, then by link caption, before they are
                    // added.
                    var my_sort_list = my_list.OrderBy(p => p.name).ThenBy(p => p.url_name);
                    foreach (Souse_List source in my_sort_list)
                        AddInfoRow(source.name, "", source.url, source.url_name);
                    pic_size(0);
                }
                catch (Exception error)
                {

                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("err - " + error.Message + "\n");
                }
                finally
                {
                    last_ugo =  XmlUtils.GetAttributValue(this.LastUgoData, "id", "");
                }
                splitContainer1.ResumeLayout();
            }
            // Ends the layout suspension started before the panels were cleared.
            Table_params.ResumeLayout();
            this.Cursor = Cursors.Default;

            return;
        }
        /// <summary>
        /// Writes timing records to a semicolon-separated file at a fixed path on drive C. The file
        /// is overwritten each time and uses the system's default ANSI encoding. A header line is
        /// written first, then one line per record in list order.
        /// </summary>
        public static void CreateCSVTimer(List<times_csv> data)
        {
            using (StreamWriter stream = new StreamWriter(@"C:\Share\Time.csv", false, System.Text.Encoding.Default))
            {
                stream.WriteLine("Название;Время получение xml;Время обработки данных; Время создание таблицы; Кол-во элементов; Время запроса");
                foreach (times_csv csv in data)
                {
                    stream.WriteLine(csv.name + ";" + csv.dow + ";" + csv.par + ";" + csv.tab + ";" + csv.cou + ";" + csv.time);
                    // A blank line follows each record with this name, splitting the output into
                    // blocks.
                    if (csv.name == "Сигнал-20М") stream.WriteLine("");
                }
            }
        }

        /// <summary>
        /// Decides whether the new equipment description can replace the old one. It returns false
        /// if either string is empty, if both have the same non-empty id, or if the new one has a
        /// different non-empty position_type. It also returns false if any port type of the old
        /// description is missing from the new one or appears fewer times there. Invalid XML throws
        /// from LoadXml.
        /// </summary>
        private bool CheckEquipment(string OldXml, string NewXml)
        {
            bool res = true;
            if (OldXml == "") return false;
            if (NewXml == "") return false;
            string OldEqID = "";
            string NewEqID = "";
            string OldImgPosition = "";
            string NewImgPosition = "";
            XmlDocument old_doc = new XmlDocument();
            XmlDocument new_doc = new XmlDocument();
            // Each list holds one record per port type name, with Count equal to how many ports
            // list that type.
            List<PortRecord> OldPortList = new List<PortRecord>();
            List<PortRecord> NewPortList = new List<PortRecord>();

            // "//port" searches the whole document, not only the children of the root.
            old_doc.LoadXml(OldXml);
            XmlNode old_root = old_doc.DocumentElement;
            if (old_root != null)
            {
                OldEqID = XmlUtils.GetAttributValue(old_root, "id", "");
                OldImgPosition = XmlUtils.GetAttributValue(old_root, "position_type", "");
                XmlNodeList nodes = old_root.SelectNodes("//port");
                foreach (XmlNode node in nodes)
                {
                    string line_name = XmlUtils.GetAttributValue(node, "line_name", "");
                    // Only old ports with a line_name are counted, while every port in the new
                    // description is counted. The check is therefore against the ports in use on
                    // the old item.
                    if (line_name != "")
                    {
                        string supported_types = XmlUtils.GetAttributValue(node, "supported_types", "");
                        // An empty supported_types still yields one empty name, which is counted
                        // like any other type.
                        string[] splt = supported_types.Split(';'); // Ищем разделители
                        foreach (string RecordName in splt)
                        {
                            // нашли
                            PortRecord foundPort = OldPortList.Find(delegate (PortRecord Item) { return Item.Name == RecordName; });
                            // не нашли - добавляем
                            if (foundPort == null)
                            {
                                foundPort = new PortRecord();
                                foundPort.Name = RecordName;
                                OldPortList.Add(foundPort);
                            }
                            // Увеличиваем счетчик найденых совпадений
                            foundPort.Count++;
                        }
                    }
                }
            }
            new_doc.LoadXml(NewXml);
            XmlNode new_root = new_doc.DocumentElement;
            if (new_root != null)
            {
                NewEqID = XmlUtils.GetAttributValue(new_root, "id", "");
                NewImgPosition = XmlUtils.GetAttributValue(new_root, "position_type", "");
                // Every new port contributes to the counts, whatever its line_name.
                XmlNodeList nodes = new_root.SelectNodes("//port");
                foreach (XmlNode node in nodes)
                {
                    string supported_types = XmlUtils.GetAttributValue(node, "supported_types", "");
                    string[] splt = supported_types.Split(';'); // Ищем разделители
                    foreach (string RecordName in splt)
                    {
                        // нашли
                        PortRecord foundPort = NewPortList.Find(delegate (PortRecord Item) { return Item.Name == RecordName; });
                        // не нашли - добавляем
                        if (foundPort == null)
                        {
                            foundPort = new PortRecord();
                            foundPort.Name = RecordName;
                            NewPortList.Add(foundPort);
                        }
                        // Увеличиваем счетчик найденых совпадений
                        foundPort.Count++;
                    }
                }
            }

            // Если равны --> return
            if (OldEqID == NewEqID && NewEqID != "")
            {
                // Replacing an item with the same item is not reported as a valid replacement.
                return false;
            }
            // Если положение разное -> return
            if (OldImgPosition != NewImgPosition && NewImgPosition != "")
            {
                // A new description without a position_type is not rejected on position.
                return false;
            }

            // Сравнение портов
            foreach (PortRecord Rec in OldPortList)
            {
                // Example: old ports "A;B" and "A" (both with line names) give A:2, B:1. A new
                // description with one port "A;B" gives A:1, which is fewer than 2, so the result
                // is false. Adding a new port "A" makes A:2 and the check passes.
                PortRecord foundPort = NewPortList.Find(delegate (PortRecord Item) { return Item.Name == Rec.Name; });
                // не нашли - return
                if (foundPort == null)
                {
                    res = false; break;
                }
                // нашли, ищем количество
                if (foundPort.Count < Rec.Count)
                {
                    res = false; break;
                }
            }
            // True only when no old type failed the name and count checks; an old description with
            // no counted ports also passes.
            return res;
        }

    }

}
