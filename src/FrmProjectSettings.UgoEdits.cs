/*
 * Code-behind for the project settings form that edits per-device settings and pushes them into
 * the project XML and the drawings. Typing in the search box runs an XPath query over the
 * equipment catalogue and fills ListDevices, one row per device. Each row's Tag holds a UgoChanges
 * object, taken from a pending change, the saved settings or catalogue defaults. writeTextChanges
 * copies the height text boxes into those objects and records them in listOfChanges.
 * SaveUgoSettings and SaveRange write the XML, then reopen every project drawing and update block
 * colours or detection-radius circles through AutoCAD transactions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Xml;
using System.Xml.Xsl;

namespace TelroVex
{
	public partial class FrmProjectSettings : Form
	{
        private void txtBox_SearchDevice_TextChanged(object sender, EventArgs e)
		{
            // Only the gray placeholder is skipped; a typed "Поиск" is searched like any text.
            if (!(txtBox_SearchDevice.Text == "Поиск" && txtBox_SearchDevice.ForeColor == SystemColors.GrayText))
            {
                // activate_serach is raised only while the Enter handler clears the placeholder.
                // Without it, that clear would fire a search for an empty string and list the
                // whole catalogue.
                if (activate_serach)
                    return;
                // Each search rebuilds the list from scratch, so rows from the previous query
                // never stay behind.
                ListDevices.Rows.Clear();
                // Lowercasing matches the translate() calls below, which fold both Latin and
                // Cyrillic capitals to lowercase on the XML side. Apostrophes are removed because
                // the text is placed inside single-quoted XPath literals. For example, "ИП"
                // becomes "ип" and matches an article such as "ИП-212".
                string searchString = txtBox_SearchDevice.Text.ToLower().Replace("'", "");
                // Four contains() tests on article, name, tag and code are joined with "|". An
                // XPath union is a node-set, so a device that matches in several attributes still
                // appears once, in document order. An empty search string matches every equipment
                // node, because contains(x, '') is true.
                string xPath = "//equipment[contains(translate(@article, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', 'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'),'" + searchString + "')]"
                    + " | //equipment[contains(translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', 'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'),'" + searchString + "')]"
                    + " | //equipment[contains(translate(@tag, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', 'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'),'" + searchString + "')]"
                    + " | //equipment[contains(translate(@code, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', 'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'),'" + searchString + "')]";
                // The XPath starts with "//", so it searches the whole equipment catalogue, not
                // just one branch.
                XmlNodeList devices_xml_list = Globals.xmlEquipment.SelectNodes(xPath);
                foreach (XmlNode nd in devices_xml_list)
                {
                    string category = XmlUtils.GetAttributValue(nd, "category", "");
                    // Equipment with this category value is never listed.
                    if (category == "2102449097")
                        continue;
                    string ugoId = XmlUtils.GetAttributValue(nd, "id", "");
                    // The project's saved settings entry for this device, if any, decides where
                    // the row's default values come from when there is no pending change.
                    XmlNode ugoSettingsNode = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");
                    {
                        // A pending edit from this session takes priority. The row shows the
                        // edited name, and its Tag is the same object held in listOfChanges, so
                        // later edits through the row also update the list entry.
                        UgoChanges UGO = listOfChanges.Find(item => item.id == ugoId);
                        if (UGO != null)
                        {
                            DataGridViewTextBoxCell tBoxCellF = new DataGridViewTextBoxCell();
                            tBoxCellF.Value = UGO.name;
                            tBoxCellF.Tag = UGO;
                            DataGridViewRow r1 = new DataGridViewRow();
                            r1.Cells.AddRange(tBoxCellF);
                            ListDevices.Rows.Add(r1);
                        }
                        else
                        {
                            // No pending change exists. If the project settings hold a UGO entry
                            // with this id, the heights and colours come from that entry.
                            if(ugoSettingsNode!=null)
                            {
                                // The display name falls back from tag to code to name. For
                                // example, tag="" and code="D-1" shows "D-1".
                                string name = XmlUtils.GetAttributValue(nd, "tag", "");
                                if (name == null || name == "")
                                {
                                    name = XmlUtils.GetAttributValue(nd, "code", "");
                                    if (name == null || name == "")
                                        name = XmlUtils.GetAttributValue(nd, "name", "");
                                }
                                string id = XmlUtils.GetAttributValue(ugoSettingsNode, "id", "");
                                category = XmlUtils.GetAttributValue(ugoSettingsNode, "category", "");
                                string cabel_height = XmlUtils.GetAttributValue(ugoSettingsNode, "cabling_height", "");
                                string mount_height = XmlUtils.GetAttributValue(ugoSettingsNode, "mounting_height", "");
                                short color = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color", ""));
                                // color_f defaults to "256" when the attribute is absent, whereas
                                // color is parsed from whatever the attribute holds.
                                short color_f = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color_f", "256"));

                                DataGridViewTextBoxCell tBoxCell = new DataGridViewTextBoxCell();
                                tBoxCell.Value = name;
                                // The Tag object is new and is not added to listOfChanges. It only
                                // joins that list once writeTextChanges records an edit for it.
                                tBoxCell.Tag = new UgoChanges(name, id, category, cabel_height, mount_height, color, color_f);

                                DataGridViewRow r = new DataGridViewRow();
                                r.Cells.AddRange(tBoxCell);
                                ListDevices.Rows.Add(r);
                            }
                            else
                            {
                                // No saved settings exist, so values are taken from the catalogue
                                // entry itself, using the same name fallback as above.
                                string name = XmlUtils.GetAttributValue(nd, "tag", "");
                                if (name == null || name == "")
                                {
                                    name = XmlUtils.GetAttributValue(nd, "code", "");
                                    if (name == null || name == "")
                                        name = XmlUtils.GetAttributValue(nd, "name", "");
                                }
                                string id = XmlUtils.GetAttributValue(nd, "id", "");
                                category = XmlUtils.GetAttributValue(nd, "category", "");
                                XmlNode param = nd.SelectSingleNode("params");
                                // The heights are the default_value of the params children whose
                                // name attribute is cabling_height or mounting_height.
                                string cabel_height = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='cabling_height']"), "default_value", "");
                                string mount_height = XmlUtils.GetAttributValue(param.SelectSingleNode("*[@name='mounting_height']"), "default_value", "");
                                // Both colours fall back to 256 when the device has no saved
                                // settings.
                                short color = 256;
                                short color_f = 256;

                                DataGridViewTextBoxCell tBoxCell = new DataGridViewTextBoxCell();
                                tBoxCell.Value = name;
                                tBoxCell.Tag = new UgoChanges(name, id, category, cabel_height, mount_height, color, color_f);

                                DataGridViewRow r = new DataGridViewRow();
                                r.Cells.AddRange(tBoxCell);
                                ListDevices.Rows.Add(r);
                            }
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Removes the gray "Поиск" placeholder when the box gains focus. The search is suppressed
        /// while the text is cleared.
        /// </summary>
        private void txtBox_SearchDevice_Enter(object sender, EventArgs e)
		{
			if (txtBox_SearchDevice.Text == "Поиск" && txtBox_SearchDevice.ForeColor == SystemColors.GrayText)
			{
                activate_serach = true;
				txtBox_SearchDevice.Text = "";
				txtBox_SearchDevice.ForeColor = SystemColors.WindowText;
                activate_serach = false;
            }
		}

		/// <summary>
		/// Restores the placeholder when the box is left empty. ForeColor is set before Text
		/// because setting Text fires TextChanged, and that handler only skips the search once the
		/// text is gray "Поиск".
		/// </summary>
		private void txtBox_SearchDevice_Leave(object sender, EventArgs e)
		{
			if (txtBox_SearchDevice.Text == "")
			{
				txtBox_SearchDevice.ForeColor = SystemColors.GrayText;
				txtBox_SearchDevice.Text = "Поиск";
			}
		}

		/// <summary>
		/// Escape closes the form. Enter reruns the search when the search box has focus, or
		/// triggers save when the save button has focus.
		/// </summary>
		private void FrmProjectSettings_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
			if (e.KeyCode == Keys.Enter)
			{
				if (ActiveControl == txtBox_SearchDevice)
				{
					// The handler ignores its arguments, so nulls are passed. The return keeps
					// this Enter press from also reaching the save branch.
					txtBox_SearchDevice_TextChanged(null, null);
					return;
				}
				if (ActiveControl == btnSave)
				{
					BtnSave_Click(null, null);
				}
			}
		}
        /// <summary>
        /// Scans column 0 of ListDevices for the row whose UgoChanges Tag has this id. Returns -1
        /// when no row matches.
        /// </summary>
        private int FindRowIndexById(string id)
        {
            for (int i = 0; i < ListDevices.Rows.Count; i++)
                if (((UgoChanges)ListDevices[0, i].Tag).id == id)
                    return i;
            return -1;
        }

        /// <summary>
        /// Validates a height box and shows or hides its warning icon with a tooltip. That icon's
        /// visibility is also what blocks writeTextChanges.
        /// </summary>
        public void checkTextError(object sender)
        {
            TextBox tb = sender as TextBox;
            // This exact text is left alone: neither the colour nor the icon changes.
            if (tb.Text == "*Различные данные*")
                return;
            //Проверка на корректность введения данных
            if (tb.Name == "txtB_mounting_height")
            {
                // Accepts digits with an optional dot fraction, such as "3" or "2.75". "2,5" gets
                // the comma hint, "2." or "2a" matches the looser pattern and gets the generic
                // message, and "abc" gets the numbers-only message.
                if (!Regex.IsMatch(tb.Text, "^[0-9]+(?:[.][0-9]+)?\\z", RegexOptions.Compiled))
                {
                    if (tb.Text.Contains(","))
                        ToolTipWar.SetToolTip(err_picMount, "Ошибка данных, используйте .");
                    else if (Regex.IsMatch(tb.Text, "^[0-9]+(.)?", RegexOptions.Compiled))
                        ToolTipWar.SetToolTip(err_picMount, "Ошибка данных");
                    else
                        ToolTipWar.SetToolTip(err_picMount, "Ошибка данных, могут быть только целые или дробные числа");
                    // The yellow background and visible icon mark the box as invalid until a later
                    // check passes.
                    tb.BackColor = Color.LightYellow;
                    err_picMount.Visible = true;
                }
                else
                {
                    tb.BackColor = Color.White;
                    err_picMount.Visible = false;
                }
            }
            else if (tb.Name == "txtB_cabling_height")
            {
                if (!Regex.IsMatch(tb.Text, "^[0-9]+(?:[.][0-9]+)?\\z", RegexOptions.Compiled))
                {
                    if (tb.Text.Contains(","))
                        ToolTipWar.SetToolTip(err_picCab, "Ошибка данных, используйте .");
                    else if (Regex.IsMatch(tb.Text, "^[0-9]+(.)?", RegexOptions.Compiled))
                        ToolTipWar.SetToolTip(err_picCab, "Ошибка данных");
                    else
                        ToolTipWar.SetToolTip(err_picCab, "Ошибка данных, могут быть только целые или дробные числа");
                    tb.BackColor = Color.LightYellow;
                    err_picCab.Visible = true;
                }
                else
                {
                    tb.BackColor = Color.White;
                    err_picCab.Visible = false;
                }
            }
        }
        /// <summary>
        /// Copies the height text boxes into UgoChanges entries and records them in listOfChanges.
        /// It does nothing while either height box shows an error icon. Which rows are affected
        /// depends on the selection state: all rows, rows matching the selected listView_UGO items,
        /// or the selected grid rows. In every branch the row Tag and the listOfChanges entry end
        /// up as the same object.
        /// </summary>
        public void writeTextChanges(object sender)
        {
            if (err_picCab.Visible || err_picMount.Visible)
                return;
            // With no current grid cell and nothing selected in listView_UGO, both heights are
            // applied to every listed device.
            if (ListDevices.CurrentCell == null && listView_UGO.SelectedItems.Count == 0)
            {
                string cabelHeight = txtB_cabling_height.Text;
                string mounHeight = txtB_mounting_height.Text;
                foreach (DataGridViewRow r in ListDevices.Rows)
                {
                    int index = r.Cells[0].RowIndex;
                    // The Tag object itself is changed, so the row already reflects the new
                    // heights before it is stored.
                    UgoChanges UGO = (UgoChanges)r.Cells[0].Tag;
                    UGO.cabel_height = cabelHeight;
                    UGO.mount_height = mounHeight;
                    ListDevices[0, index].Tag = UGO;

                    var ugoId = UGO.id;
                    // Upsert by id: add the entry if it is new, otherwise replace the old entry at
                    // its index so each id appears once.
                    UgoChanges oldUgo = listOfChanges.Find(item => item.id == ugoId);
                    if (oldUgo == null)
                        listOfChanges.Add(UGO);
                    else
                        listOfChanges[listOfChanges.IndexOf(oldUgo)] = UGO;
                }
            }
            else if(listView_UGO.SelectedItems.Count > 0 && ListDevices.SelectedRows.Count == 0)
            {
                List<string> SelectedIds = new List<string>();
                foreach (ListViewItem item in listView_UGO.SelectedItems)
                {
                    SelectedIds.Add(((UgoChanges)item.Tag).id);
                }
                List<UgoChanges> UGOs = new List<UgoChanges>();
                foreach (DataGridViewRow row in ListDevices.Rows) 
                { 
                    if(SelectedIds.Contains(((UgoChanges)row.Cells[0].Tag).id))
                    {
                        UGOs.Add((UgoChanges)row.Cells[0].Tag);
                    }
                }
                // For each matched device, either a new change entry is created or the existing
                // one has only the edited field updated.
                foreach(var UGO in UGOs)
                {
                    var ugoId = UGO.id;
                    UgoChanges UGO_Changed = listOfChanges.Find(item => item.id == ugoId);
                    if (UGO_Changed == null)
                    {
                        // A new entry starts from the saved settings, and only the field that
                        // belongs to the sender box is overwritten. For example, editing mounting
                        // height keeps the saved cabling height.
                        XmlNode ugoSettingsNode = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");
                        if (ugoSettingsNode != null)
                        {
                            string local_cabel_height = ugoSettingsNode.Attributes["cabling_height"].Value;
                            string local_mount_height = ugoSettingsNode.Attributes["mounting_height"].Value;
                            if (sender == txtB_mounting_height)
                                local_mount_height = txtB_mounting_height.Text;
                            if (sender == txtB_cabling_height)
                                local_cabel_height = txtB_cabling_height.Text;

                            short color = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color", ""));
                            // color_f stays -1 when the attribute is missing or cannot be parsed,
                            // because the parse exception is swallowed.
                            short color_f = -1;
                            try
                            {
                                color_f = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color_f", ""));
                            }
                            catch { };

                            var category = XmlUtils.GetAttributValue(ugoSettingsNode, "category", "");
                            var name = XmlUtils.GetAttributValue(ugoSettingsNode, "name", "");
                            listOfChanges.Add(new UgoChanges(name, ugoId, category, local_cabel_height, local_mount_height, color, color_f));
                            // The entry just added is looked up again, remembered as
                            // lastChoosenUgo and placed in the row Tag, so the row and the list
                            // share one object.
                            lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                            ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
                        }
                        else
                        {

                            // Without saved settings, the new entry starts from the row's current
                            // Tag values, with colour 256 and color_f -1.
                            string name = UGO.name;
                            string category = UGO.category;
                            string mounting_height = UGO.mount_height;
                            string cabling_height = UGO.cabel_height;
                            if (sender == txtB_mounting_height)
                                mounting_height = txtB_mounting_height.Text;
                            if (sender == txtB_cabling_height)
                                cabling_height = txtB_cabling_height.Text;

                            short color = 256;
                            short color_f = -1;

                            listOfChanges.Add(new UgoChanges(name, ugoId, category, cabling_height, mounting_height, color, color_f));
                            lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                            ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
                        }
                    }
                    else
                    {
                        // Only the height that belongs to the sender box is changed on the
                        // existing entry. Any other sender leaves both heights as they are.
                        if (sender == txtB_mounting_height)
                            UGO_Changed.mount_height = txtB_mounting_height.Text;
                        else if (sender == txtB_cabling_height)
                            UGO_Changed.cabel_height = txtB_cabling_height.Text;
                        lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                        ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
                    }
                }

            }
            else
            {
                // The default case covers the selected grid rows. A new entry here takes both
                // heights from the text boxes, regardless of which box sent the change.
                foreach (DataGridViewRow row in ListDevices.SelectedRows)
                {
                    UgoChanges UGO = (UgoChanges)ListDevices[0, row.Index].Tag;
                    string LastUgoId = UGO.id;
                    // The entry is looked up by the row's id, so a device already edited elsewhere
                    // is updated, not added twice.
                    UgoChanges UGO_Changed = listOfChanges.Find(item => item.id == LastUgoId);
                    if (UGO_Changed == null)
                    {
                        XmlNode ugoSettingsNode = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + LastUgoId + "']");
                        if (ugoSettingsNode != null)
                        {
                            // Unlike the listView branch, both heights come from the boxes, not
                            // from the saved settings. Only the colours and name are read from the
                            // XML.
                            string local_cabel_height = txtB_cabling_height.Text;
                            string local_mount_height = txtB_mounting_height.Text;
                            
                            short color = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color", ""));
                            short color_f = -1;
                            try
                            {
                                color_f = short.Parse(XmlUtils.GetAttributValue(ugoSettingsNode, "color_f", ""));
                            }
                            catch { };
                            var category = XmlUtils.GetAttributValue(ugoSettingsNode, "category", "");
                            var name = XmlUtils.GetAttributValue(ugoSettingsNode, "name", "");
                            listOfChanges.Add(new UgoChanges(name, LastUgoId, category, local_cabel_height, local_mount_height, color, color_f));
                            lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
                            ListDevices[0, row.Index].Tag = lastChoosenUgo;
                        }
                        else
                        {

                            // The name and category come from this row's Tag.
                            string name = UGO.name;
                            string category = UGO.category;
                            string cabling_height_text = txtB_cabling_height.Text;
                            string mounting_height_text = txtB_mounting_height.Text;
                            short color = 256;
                            short color_f = -1;

                            listOfChanges.Add(new UgoChanges(name, LastUgoId, category, cabling_height_text, mounting_height_text, color, color_f));
                            lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
                            ListDevices[0, row.Index].Tag = lastChoosenUgo;
                        }
                    }
                    else
                    {
                        // An existing entry again changes only the field that belongs to the
                        // sender.
                        if (sender == txtB_mounting_height)
                            UGO_Changed.mount_height = txtB_mounting_height.Text;
                        else if (sender == txtB_cabling_height)
                            UGO_Changed.cabel_height = txtB_cabling_height.Text;
                        lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
                        ListDevices[0, row.Index].Tag = lastChoosenUgo;
                    }
                }
            }
        }


        /// <summary>
        /// Only validates, and only while the user is typing in this box with skipChanging off.
        /// Text set from code while another control is focused is not checked.
        /// </summary>
        private void txtB_mounting_height_TextChanged(object sender, EventArgs e)
        {
            if (ActiveControl == txtB_mounting_height && !skipChanging)
            {
                checkTextError(sender);
            }
        }

        private void txtB_cabling_height_TextChanged(object sender, EventArgs e)
        {
            if (ActiveControl == txtB_cabling_height && !skipChanging)
            {
                checkTextError(sender);
            }
        }
        /// <summary>
        /// Writes the smoke and heat radius tables and the device count into the Ranges node of the
        /// settings XML, then redraws the radius circles in every project drawing.
        /// </summary>
        private void SaveRange()
        {
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root != null)
            {
                // When Ranges is missing, it is created with empty ZKPS, Smokes and Warms
                // children, and ZKPS gets devices_count "24".
                XmlNode rangesNode = root.SelectSingleNode("//Ranges");
                if(rangesNode == null)
                {
                    rangesNode = Globals.xmlSettings.CreateElement("Ranges");
                    var segnalNode = Globals.xmlSettings.CreateNode("element", "Smokes", "");
                    var warnNode = Globals.xmlSettings.CreateNode("element", "Warms", "");
                    var zkpsNode = Globals.xmlSettings.CreateNode("element", "ZKPS", "");
                    var zkpsAttr = Globals.xmlSettings.CreateAttribute("devices_count");
                    zkpsAttr.Value = "24";
                    zkpsNode.Attributes.Append(zkpsAttr);
                    rangesNode.AppendChild(zkpsNode);
                    rangesNode.AppendChild(segnalNode);
                    rangesNode.AppendChild(warnNode);
                    root.AppendChild(rangesNode);
                }
                // The paths start with "//", so they search the whole settings document, not just
                // rangesNode.
                var segnalNodeX = rangesNode.SelectSingleNode("//Smokes");
                var warnNodeX = rangesNode.SelectSingleNode("//Warms");
                // RemoveAll clears both the children and the attributes, so each table is fully
                // rebuilt from its grid. Rows deleted in the grid therefore disappear from the
                // XML.
                segnalNodeX.RemoveAll();
                warnNodeX.RemoveAll();
                foreach (DataGridViewRow nd in SmokeDataGrid.Rows)
                {
                    // Each grid row becomes one element whose max and radius attributes are the
                    // cell values converted with ToString.
                    var segnal = Globals.xmlSettings.CreateNode("element", "Smoke", "");
                    var smokeMAx = Globals.xmlSettings.CreateAttribute("max");
                    smokeMAx.Value = nd.Cells["SmokeMaxHeight"].Value.ToString();
                    segnal.Attributes.Append(smokeMAx);
                    var smokeRadius = Globals.xmlSettings.CreateAttribute("radius");
                    smokeRadius.Value = nd.Cells["SmokeRaduis"].Value.ToString();
                    segnal.Attributes.Append(smokeRadius);
                    segnalNodeX.AppendChild(segnal);
                }
                foreach (DataGridViewRow nd in WarmDataGrid.Rows)
                {
                    var warn = Globals.xmlSettings.CreateNode("element", "Warm", "");
                    var warnMAx = Globals.xmlSettings.CreateAttribute("max");
                    warnMAx.Value = nd.Cells["WarmMaxHeight"].Value.ToString();
                    warn.Attributes.Append(warnMAx);
                    var warmRadius = Globals.xmlSettings.CreateAttribute("radius");
                    warmRadius.Value = nd.Cells["WarmRadius"].Value.ToString();
                    warn.Attributes.Append(warmRadius);
                    warnNodeX.AppendChild(warn);
                }

                XmlNode zkpsNodeX = rangesNode.SelectSingleNode("//ZKPS");
                if (zkpsNodeX != null)
                {
                    // The count text goes through LineUtils.StringToInt and back to a string
                    // before being stored on ZKPS.
                    XmlUtils.SetAttributValue(zkpsNodeX, "devices_count", LineUtils.StringToInt(ZKPS_Count.Text).ToString());
                }
            }
            // The drawings are updated only after the XML has been rewritten.
            ChangeUgoRangeDwg();
        }
        /// <summary>
        /// Stores every pending UgoChanges entry as a UGO node under settings_UGO, then recolours
        /// the blocks in the drawings.
        /// </summary>
        private void SaveUgoSettings(List<UgoChanges> listOfChanges)
        {
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root != null)
            {
                // settings_UGO is created under the root element if the document lacks it.
                XmlNode rootSettings = root.SelectSingleNode("//settings_UGO");
                if (rootSettings == null)
                {
                    rootSettings = Globals.xmlSettings.CreateElement("settings_UGO");
                    root.AppendChild(rootSettings);
                }
                foreach (UgoChanges item in listOfChanges)
                {
                    var ugoId = item.id;
                    // Any existing UGO node with this id, found anywhere in the document, is
                    // removed and replaced by a node built from the entry. If the list holds the
                    // same id twice, the later entry wins.
                    XmlNode currentNode = root.SelectSingleNode("//UGO[@id='" + ugoId + "']");
                    if (currentNode != null)
                    {
                        XmlNode parent = currentNode.ParentNode;
                        if (parent != null)
                            parent.RemoveChild(currentNode);
                    }
                    XmlElement newChild = createNewUgoSettingsNode(item);
                    rootSettings.AppendChild(newChild);
                }
            }
            ChangeUgoColorOnDwg();
        }
        /// <summary>
        /// Applies RedrawRange to each drawing named by XmlUtils.GetDwgList under the project's Dwg
        /// folder, whether or not it is open.
        /// </summary>
        public void ChangeUgoRangeDwg()
        {
            foreach (String nameDwg in XmlUtils.GetDwgList())
            {
                // A drawing open in AutoCAD is edited through its own Document. Otherwise the file
                // is read into a side database.
                Document doc = BaseUtils.FindAcadDocByName(Globals.project_path+ "\\Dwg\\" + nameDwg);
                if (doc == null)
                {
                    // For a closed file, the lock is taken on the active document while the side
                    // database is loaded, changed and saved.
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                    using (doc.LockDocument())
                    {
                        // new Database(false, true) creates an empty database with no document.
                        // ReadDwgFile then fills it from disk.
                        using (Database acActDb = new Database(false, true))
                        {
                            // A listed drawing that does not exist on disk is skipped. The
                            // continue leaves both using blocks, so the database is disposed and
                            // the lock is released.
                            if (!System.IO.File.Exists(Globals.project_path + "\\Dwg\\" + nameDwg))
                                continue;
                            acActDb.ReadDwgFile(Globals.project_path + "\\Dwg\\" + nameDwg, System.IO.FileShare.ReadWrite, true, "");
                            StructDwgParam Params = XmlUtils.GetDwgParams(Globals.project_path + "\\Dwg\\" + nameDwg);
                            RedrawRange(acActDb, Params);
                            // The file is saved back under the same path in the version given by
                            // Globals.DwgVersionTelrovex.
                            acActDb.SaveAs(Globals.project_path + "\\Dwg\\" + nameDwg, Globals.DwgVersionTelrovex);
                        }
                    }
                }
                else
                {
                    using (doc.LockDocument())
                    {
                        StructDwgParam Params = XmlUtils.GetDwgParams(Globals.project_path + "\\Dwg\\" + nameDwg);
                        RedrawRange(doc.Database, Params);
                        Document curAcadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        // Only the active drawing is regenerated right away. Other open drawings
                        // are added once to Globals.ChangedDocuments, since the IndexOf check
                        // prevents duplicates.
                        if (doc == curAcadDoc)
                        {
                            doc.Editor.ApplyCurDwgLayerTableChanges();
                            doc.Editor.Regen();
                        }
                        else
                        {
                            if (Globals.ChangedDocuments.IndexOf(doc.Name) < 0)
                                Globals.ChangedDocuments.Add(doc.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks model space in one transaction and resizes the radius circle of each tagged
        /// dynamic block from its stored zone type and mounting height. Commit makes the changes
        /// persist.
        /// </summary>
        public void RedrawRange(Database db, StructDwgParam Params)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord modelSpaceRecord = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (var id in modelSpaceRecord)
                {
                    var obj = tr.GetObject(id, OpenMode.ForRead);
                    if (obj == null) continue;
                    ResultBuffer UGOsettings;
                    string zoneTypeID = "";
                    XmlDocument doc = new XmlDocument();
                    var extDict = obj.ExtensionDictionary;
                    // Only block references that have an extension dictionary can carry the
                    // settings record under Globals.KeyUGO.
                    if (obj is BlockReference && extDict != ObjectId.Null)
                    {
                        DBDictionary ext = (DBDictionary)tr.GetObject(extDict, OpenMode.ForRead);

                        if (ext.Contains(Globals.KeyUGO))
                        {
                            UGOsettings = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                            if (UGOsettings != null)
                            {
                                BlockReference blRef = obj as BlockReference;
                                TypedValue[] _values = UGOsettings.AsArray();
                                // The record's first value is an XML string. Its root attributes
                                // supply zone_type, mounting_height and radiochannel.
                                zoneTypeID = _values[0].Value.ToString();
                                doc.LoadXml(zoneTypeID);
                                try
                                {
                                    XmlNode root = doc.DocumentElement;
                                    string zone_type_XMLID = XmlUtils.GetAttributValue(root, "zone_type", "");
                                    string mounting_height_XMLID = XmlUtils.GetAttributValue(root, "mounting_height", "");
                                    string template_XMLID = XmlUtils.GetAttributValue(root, "radiochannel", "");

                                    // Dynamic blocks whose radiochannel is "master" or "repeater"
                                    // are left unchanged.
                                    if (blRef.IsDynamicBlock && template_XMLID != "master" && template_XMLID != "repeater")
                                    {
                                        foreach (DynamicBlockReferenceProperty prop in blRef.DynamicBlockReferencePropertyCollection)
                                        {
                                            if (!prop.ReadOnly)
                                            {
                                                // Only a writable radius_circle property is changed,
                                                // and only when a mounting height is stored.
                                                if (prop.PropertyName == "radius_circle" && mounting_height_XMLID != "")
                                                {
                                                    double NewValue = XmlUtils.GetRadius(zone_type_XMLID, mounting_height_XMLID);
                                                    try
                                                    {
                                                        // The radius is divided by the drawing ratio. For
                                                        // example, a radius of 6000 with DrawingRatioTo 1000
                                                        // sets the property to 6. A value the property
                                                        // rejects is ignored, and the loop continues with
                                                        // the next property.
                                                        prop.Value = NewValue / Params.DrawingRatioTo;
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Applies RedrawUGO to each project drawing. It uses the same open-or-side-database
        /// handling, saving and regeneration rules as ChangeUgoRangeDwg.
        /// </summary>
        public void ChangeUgoColorOnDwg()
        {
            foreach (String nameDwg in XmlUtils.GetDwgList())
            {
                Document doc = BaseUtils.FindAcadDocByName(Globals.project_path+ "\\Dwg\\" + nameDwg);
                if (doc == null)
                {
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                    using (doc.LockDocument())
                    {
                        using (Database acActDb = new Database(false, true))
                        {
                            // Missing files are skipped. Leaving the using blocks disposes the
                            // side database and releases the lock.
                            if (!System.IO.File.Exists(Globals.project_path + "\\Dwg\\" + nameDwg))
                                continue;
                            acActDb.ReadDwgFile(Globals.project_path + "\\Dwg\\" + nameDwg, System.IO.FileShare.ReadWrite, true, "");
                            RedrawUGO(acActDb);
                            acActDb.SaveAs(Globals.project_path + "\\Dwg\\" + nameDwg, Globals.DwgVersionTelrovex);
                        }
                    }
                }
                else
                {
                    using (doc.LockDocument())
                    {
                        RedrawUGO(doc.Database);

                        Document curAcadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        // The active drawing is regenerated so the new colours show at once. Other
                        // open drawings are recorded once in Globals.ChangedDocuments.
                        if (doc == curAcadDoc)
                        {
                            doc.Editor.ApplyCurDwgLayerTableChanges();
                            doc.Editor.Regen();
                        }
                        else
                        {
                            if (Globals.ChangedDocuments.IndexOf(doc.Name) < 0)
                                Globals.ChangedDocuments.Add(doc.Name);
                        }
                    }

                }
            }
        }
    }
}
