/*
 * Lets the user browse the equipment records in Globals.UgoList, filter them, read each one's XML
 * attributes and find it in its AutoCAD drawing. On load each record becomes an Items_list_handle
 * in All_UGOs, sorted by tag and then position name, and is shown in ListDevices. The search box
 * and both combo boxes rebuild that grid from All_UGOs on every change. Selecting a row fills
 * Info_data through AddInfoRow. ShowUGO highlights and zooms to an entity by handle and records it
 * in last_show, so each later call first unhighlights that entry, and closing the form does the
 * same.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Colors;

namespace TelroVex
{
    public partial class FindUGO : Form
    {
        /// <summary>
        /// Every record found on load, already sorted; each filter handler reads from this list and
        /// never changes it, so clearing a filter brings back the full set.
        /// </summary>
        List<Items_list_handle> All_UGOs = new List<Items_list_handle>();

        public FindUGO()
        {
            InitializeComponent();
        }



        private void FindUGO_Shown(object sender, EventArgs e)
        {
            // Replaces the icon that InitializeComponent loaded from the form's resources with the
            // one in the project resources.
            this.Icon = Properties.Resources.favicon;
        }

        private void FindUGO_Load(object sender, EventArgs e)
        {
            // Holds each distinct DwgID in first-seen order, so its Count gives each new drawing
            // entry a value of "1", "2" and so on; the value "0" is kept for the entry that
            // matches all drawings.
            List<string> all_dwgs = new List<string>();
            cmbDWGFilter.Items.Add(new CItemWithValue("по всем чертежам", "0", "0"));
            // The item values are read by the filters: "0" matches tag or position name, "1"
            // matches tag only, and any other value matches position name only.
            cmbTypeFiler.Items.Add(new CItemWithValue("шифру и позиционному обозначению", "0", "0"));
            cmbTypeFiler.Items.Add(new CItemWithValue("шифру", "1", "1"));
            cmbTypeFiler.Items.Add(new CItemWithValue("позиционному обозначению", "2", "2"));

            List<Items_list_handle> devices = new List<Items_list_handle>();
            foreach (UgoRecord ugo in Globals.UgoList)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ugo.XmlContent);
                XmlNode root_dev = doc.DocumentElement;
                string tag = XmlUtils.GetAttributValue(root_dev, "tag");
                // Records without a "tag" attribute are listed under their "code" attribute
                // instead, so the first column is filled either way.
                if (tag == "") tag = XmlUtils.GetAttributValue(root_dev, "code");
                if (!all_dwgs.Contains(ugo.DwgID))
                {
                    all_dwgs.Add(ugo.DwgID);
                    string num = all_dwgs.Count.ToString();
                    // The shown name is the path with leading blanks trimmed and the project's Dwg
                    // folder prefix removed; for example, "<project>\Dwg\floor1.dwg" shows as
                    // "floor1.dwg". The filters strip each row's path the same way and compare the
                    // result with this text, so both must stay alike.
                    string name = ugo.DwgID.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "");
                    cmbDWGFilter.Items.Add(new CItemWithValue(name, num, num));
                }
                devices.Add(new Items_list_handle(tag, ugo.PositName, ugo.DwgID, ugo.Handle));
            }
            // Setting these indexes fires the SelectedIndexChanged handlers while All_UGOs is
            // still empty and the search box still shows its gray placeholder, so they leave the
            // grid empty and the loop below fills it.
            cmbDWGFilter.SelectedIndex = 0;
            cmbTypeFiler.SelectedIndex = 0;

            // LINQ orderby is stable and uses the default string comparer, so rows with the same
            // tag keep their order by PositName.
            All_UGOs = (from p in devices orderby p.tag, p.PositName select p).ToList();

            foreach (Items_list_handle d in All_UGOs)
            {
                // Both cells carry the same Items_list_handle in Tag; the rest of the form reads
                // it from column 0 of the selected row.
                DataGridViewCell new_c = new DataGridViewTextBoxCell();
                new_c.Value = d.tag;
                new_c.Tag = d;
                DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                new_c2.Value = d.PositName;
                new_c2.Tag = d;
                DataGridViewRow new_row = new DataGridViewRow();
                new_row.Cells.AddRange(new_c, new_c2);
                ListDevices.Rows.Add(new_row);
            }



        }

        /// <summary>
        /// Flat list of pairs (drawing path, handle) for entities highlighted by ShowUGO; callers
        /// treat items 0 and 1 as the entity to unhighlight before showing the next one.
        /// </summary>
        List<string> last_show = new List<string>();

        /// <summary>
        /// Does nothing when the drawing file is missing or the handle does not resolve to a live
        /// object. Otherwise the drawing is opened, or made active if it is already open, and
        /// locked; every entity in model space is unhighlighted, and then the target is highlighted
        /// and zoomed to, or only unhighlighted.
        /// </summary>
        private void ShowUGO(string DwgName, string Handle, bool IsHighlight)
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (System.IO.File.Exists(DwgName))
            {
                Document open_doc = BaseUtils.FindAcadDocByName(DwgName);
                if (open_doc == null)
                {
                    // A newly opened drawing is passed to Globals.LinkEventsToDocument; a drawing
                    // that was already open is only made active.
                    open_doc = acDocMgr.Open(DwgName, false);
                    Globals.LinkEventsToDocument(open_doc, true);
                }
                else
                {
                    // Plain string comparison with the stored path, so a path that differs only in
                    // case or form still switches the active document.
                    if (acDocMgr.MdiActiveDocument.Name != DwgName)
                    {
                        acDocMgr.MdiActiveDocument = open_doc;
                    }
                }

                // The lock is needed because the document may not be the one AutoCAD is running a
                // command in, and the transaction below reads its database.
                using (DocumentLock lock_doc = open_doc.LockDocument())
                {
                    ObjectId obj_id = BaseUtils.GetObjectIDByHandle(open_doc.Database, Handle); ;
                    if (obj_id != ObjectId.Null && !obj_id.IsErased)
                    {
                        using (Transaction ws_t = open_doc.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                BlockTable ws_bt = ws_t.GetObject(open_doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                                if (ws_bt != null && !ws_bt.IsErased)
                                {
                                    BlockTableRecord ms = ws_t.GetObject(ws_bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                                    // Clears any highlight left on model space entities, not only
                                    // the one recorded in last_show, so only the target stays
                                    // highlighted.
                                    foreach (ObjectId Id in ms)
                                    {
                                        DBObject b = ws_t.GetObject(Id, OpenMode.ForRead);
                                        if (b != null && !b.IsErased)
                                        {
                                            Entity en = b as Entity;
                                            if (en != null)
                                            {
                                                en.Unhighlight();
                                            }
                                        }
                                    }
                                    // The cast throws if the handle points to an object that is
                                    // not an Entity; the catch below then commits and leaves
                                    // without changing last_show.
                                    Entity acent = (Entity)ws_t.GetObject(obj_id, OpenMode.ForRead);
                                    if (IsHighlight)
                                    {
                                        acent.Highlight();
                                        using (ObjectIdCollection ids = new ObjectIdCollection())
                                        {
                                            ids.Add(obj_id);
                                            // Zoom is limited to this one entity; the 5 is passed
                                            // to BaseUtils.ZoomObjects as it stands.
                                            BaseUtils.ZoomObjects(open_doc, ws_t, ids, 5);
                                        }

                                        // Appends the pair at the end, while callers read the
                                        // first pair; the unhighlight branch removes the first
                                        // occurrence of each string.
                                        last_show.Add(DwgName);
                                        last_show.Add(Handle);
                                    }
                                    else
                                    {
                                        last_show.Remove(DwgName);
                                        last_show.Remove(Handle);
                                        acent.Unhighlight();
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure in the block above commits what the transaction read
                                // and returns quietly, so the form shows no error.
                                ws_t.Commit();
                                return;
                            }
                            ws_t.Commit();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Index of the ListDevices row tinted as hovered, or -1 before any row is tinted;
        /// MouseMove and Scroll both move it.
        /// </summary>
        int last_col = -1;

        /// <summary>
        /// Adds one name/value row to Info_data. With an empty value the row is a section header:
        /// both cells get a dark background and the name is bold. Info_data_RowStateChanged depends
        /// on this empty value to keep headers from being selected.
        /// </summary>
        public void AddInfoRow(string name, string value = "")
        {
            DataGridViewCell cell_name = new DataGridViewTextBoxCell();
            cell_name.Value = name;

            DataGridViewCell cell_value = new DataGridViewTextBoxCell();
            cell_value.Value = value;
            if (value == "")
            {
                cell_name.Style.BackColor = SystemColors.ControlDark;
                cell_name.Style.Font = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                cell_value.Style.BackColor = SystemColors.ControlDark;
            }

            DataGridViewRow new_row = new DataGridViewRow();
            new_row.Cells.AddRange(cell_name, cell_value);
            Info_data.Rows.Add(new_row);
        }

        /// <summary>
        /// Single click only highlights in the drawing when automatic search is on; in that mode
        /// the previous entity is unhighlighted before the clicked row is shown.
        /// </summary>
        private void ListDevices_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (ListDevices.SelectedCells.Count > 0)
            {
                Items_list_handle sel_l = (Items_list_handle)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                if (cbFind.Checked)
                {
                    if (last_show.Count > 0)
                    {
                        ShowUGO(last_show[0], last_show[1], false);
                    }
                    ShowUGO(sel_l.DWGId, sel_l.Handle, true);
                }
            }
        }

        /// <summary>
        /// A double click always shows the row in the drawing, whatever the checkbox says. The info
        /// panel is refreshed first, and any previously shown entity is unhighlighted before the
        /// new one is highlighted.
        /// </summary>
        private void ListDevices_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (ListDevices.SelectedCells.Count > 0)
            {
                ListDevices_SelectionChanged(null, null);
                Items_list_handle sel_l = (Items_list_handle)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                if (last_show.Count > 0)
                {
                    ShowUGO(last_show[0], last_show[1], false);
                }
                ShowUGO(sel_l.DWGId, sel_l.Handle, true);
            }
        }

        /// <summary>
        /// Works out the row under the pointer from a fixed 22-pixel header and 22-pixel rows. For
        /// example, with row 10 at the top and Y = 70, (70 - 22) / 22 = 2, so row 12 is tinted. The
        /// old row goes back to the window color only when a different row is reached.
        /// </summary>
        private void ListDevices_MouseMove(object sender, MouseEventArgs e)
        {
            int rowIndex = ListDevices.FirstDisplayedScrollingRowIndex;
            int cur_l = 0;

            // Integer division rounds toward zero, so any Y inside the header gives 0 and tints
            // the first displayed row.
            cur_l = (e.Location.Y - 22) / 22 + rowIndex;
            if (cur_l < 0)
            {
                cur_l = 0;
            }


            if (cur_l != last_col && ListDevices.RowCount > 0 && cur_l < ListDevices.RowCount)
            {
                ListDevices.Rows[cur_l].DefaultCellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                if (last_col != -1 && last_col < ListDevices.RowCount)
                {
                    ListDevices.Rows[last_col].DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
                }
                last_col = cur_l;
            }
        }

        /// <summary>
        /// Moves the hover tint by the scroll distance, so it follows the same content row. For
        /// example, with last_col 5 and a scroll from 3 to 6, row 8 is tinted and row 5 is reset. A
        /// result outside the grid leaves the tint where it is.
        /// </summary>
        private void ListDevices_Scroll(object sender, ScrollEventArgs e)
        {
            int dif_step = (e.NewValue - e.OldValue);
            int cur_l = last_col + dif_step;

            if (cur_l != last_col && cur_l >= 0 && ListDevices.RowCount > 0 && cur_l < ListDevices.RowCount)
            {
                ListDevices.Rows[cur_l].DefaultCellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                if (last_col != -1 && last_col < ListDevices.RowCount)
                {
                    ListDevices.Rows[last_col].DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
                }
                last_col = cur_l;
            }
        }


        /// <summary>
        /// The item whose details Info_data is showing, kept so that reselecting the same row does
        /// not rebuild the panel.
        /// </summary>
        Items_list_handle Last_Ugo;
        private void ListDevices_Enter(object sender, EventArgs e)
        {
            // Entering the grid refreshes the detail panel for the row that is already selected,
            // since focus alone raises no selection change.
            ListDevices_SelectionChanged(null, null);
        }


        /// <summary>
        /// Rebuilds Info_data from the selected record's XML, and also highlights the entity in the
        /// drawing when automatic search is on. Several handlers call it directly with null
        /// arguments, so it uses neither argument.
        /// </summary>
        private void ListDevices_SelectionChanged(object sender, EventArgs e)
        {
            if (ListDevices.SelectedRows.Count < 1) { return; }
            Items_list_handle Item = (Items_list_handle)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
            // The casts to object make this a reference check. The panel is rebuilt when the item
            // differs or when it holds two rows or fewer, as after a filter has cleared it.
            if((object)Last_Ugo == (object)Item && Info_data.Rows.Count > 2)
            {
                return;
            }
            Last_Ugo = Item;
            // Matches on Handle within the row's own drawing, and the first record found wins.
            UgoRecord u_rec = Globals.UgoList.Find(item => item.Handle == Item.Handle && item.DwgID == Item.DWGId);
            Info_data.Rows.Clear();
            if (u_rec != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(u_rec.XmlContent);
                XmlNode root_dev = doc.DocumentElement;
                string Name = XmlUtils.GetAttributValue(root_dev, "name");
                string Brand = XmlUtils.GetAttributValue(root_dev, "brand");
                string Description = XmlUtils.GetAttributValue(root_dev, "description");
                
                string Height = XmlUtils.GetAttributValue(root_dev, "mounting_height");
                string Cabling = XmlUtils.GetAttributValue(root_dev, "cabling_height");

                string Parent = XmlUtils.GetAttributValue(root_dev, "parent_handle");
                string ConnectedTo = "";
                if (Parent != "")
                {
                    // The parent is looked up by handle alone, across all drawings, and the first
                    // match wins. If none is found, "Подключен к" is shown with an empty value.
                    UgoRecord par = Globals.UgoList.Find(item => item.Handle == Parent);
                    if (par != null)
                    {
                        ConnectedTo = par.PositName;
                    }
                }

                string Zone = XmlUtils.GetAttributValue(root_dev, "zone_type");
                // The Number row is added only when the returned value differs from this third
                // argument. An empty returned value is shown as "*Не присвоен*", and any other
                // value is shown as it is.
                string Number = XmlUtils.GetAttributValue(root_dev, "zkps", "-12jkasd6an2");
                string Radiochannel = XmlUtils.GetAttributValue(root_dev, "radiochannel");
                string IsFix = XmlUtils.GetAttributValue(root_dev, "is_fixed");

                // Header rows, those called with one argument, split the panel into sections.
                // Optional rows (parent, zone, number, radio channel) appear only when their
                // attribute has a usable value.
                AddInfoRow("Основное");
                AddInfoRow("Шифр", Name);
                AddInfoRow("Описание", Description);
                AddInfoRow("Производитель", Brand);
                AddInfoRow("Параметры");
                if (Parent != "")
                {
                    AddInfoRow("Подключен к", ConnectedTo);
                }
                if (IsFix == "1")
                {
                    AddInfoRow("Фиксация номера", "Зафиксирован");
                }
                else
                {
                    AddInfoRow("Фиксация номера", "Не зафиксирован");
                }
                AddInfoRow("Высота установки", Height);
                AddInfoRow("Высота прокладки кабелей", Cabling);
                if (Zone != "")
                {
                    AddInfoRow("Зона действия", Zone);
                }
                if (Number != "-12jkasd6an2")
                {
                    if (Number == "")
                    {
                        AddInfoRow("Номер ЗКСПС", "*Не присвоен*");
                    }
                    else
                    {
                        AddInfoRow("Номер ЗКСПС", Number);
                    }
                }
                // "none" is treated the same as a missing radio channel, so no row is added.
                if (Radiochannel != "" && Radiochannel != "none")
                {
                    AddInfoRow("Радиоканал", Radiochannel);
                }

                // The "//ports" XPath searches the whole document from its root, so the first
                // ports element at any depth is used, not only a direct child of root_dev.
                XmlNode ports_root = root_dev.SelectSingleNode("//ports");
                if (ports_root != null && ports_root.ChildNodes.Count > 0)
                {
                    AddInfoRow("Порты");
                    foreach (XmlNode port in ports_root.ChildNodes)
                    {
                        string Ln = XmlUtils.GetAttributValue(port, "line_name");
                        string Port_name = XmlUtils.GetAttributValue(port, "port_name");
                        // A port with an empty line_name is shown as free ("*Не занят*");
                        // otherwise the line name is shown.
                        if (Ln == "")
                        {
                            AddInfoRow(Port_name, "*Не занят*");
                        }
                        else
                        {
                            AddInfoRow(Port_name, Ln);
                        }
                    }
                }
            }

            // Automatic search runs here as well, so moving the selection with the keyboard also
            // shows the entity in its drawing.
            if (ListDevices.SelectedCells.Count > 0 && cbFind.Checked)
            {
                if (last_show.Count > 0)
                {
                    ShowUGO(last_show[0], last_show[1], false);
                }
                ShowUGO(Item.DWGId, Item.Handle, true);
            }
        }

        /// <summary>
        /// Same filter as edtFind_TextChanged, but with case-sensitive Contains, no lower-casing,
        /// and a placeholder check based on color alone. It rebuilds both grids from All_UGOs, so
        /// earlier results never narrow later ones.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {

            string f_name = edtFind.Text;

            CItemWithValue cur_type = (CItemWithValue)cmbTypeFiler.SelectedItem;
            CItemWithValue cur_dwg = (CItemWithValue)cmbDWGFilter.SelectedItem;

            List<Items_list_handle> Devices_Filter = new List<Items_list_handle>();


            foreach (Items_list_handle d in All_UGOs)
            {
                bool is_add = true;
                // A drawing filter value other than "0" keeps only rows whose stripped path equals
                // the combo item's text, built in the same way as in FindUGO_Load.
                if (cur_dwg.Value != "0")
                {
                    if (d.DWGId.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "") != cur_dwg.Text)
                    {
                        is_add = false;
                    }
                }

                if (is_add)
                {
                    if (f_name != "" && this.edtFind.ForeColor != System.Drawing.SystemColors.GrayText)
                    {
                        if (cur_type.Value == "0")
                        {
                            if (!d.tag.Contains(f_name) && !d.PositName.Contains(f_name))
                            {
                                is_add = false;
                            }
                        }
                        else
                        {
                            if (cur_type.Value == "1")
                            {
                                if (!d.tag.Contains(f_name))
                                {
                                    is_add = false;
                                }
                            }
                            else
                            {
                                if (!d.PositName.Contains(f_name))
                                {
                                    is_add = false;
                                }
                            }
                        }

                    }

                    if (is_add)
                    {
                        Devices_Filter.Add(d);
                    }
                }
            }


            Devices_Filter = (from p in Devices_Filter orderby p.tag, p.PositName select p).ToList();


            this.ListDevices.Rows.Clear();
            this.Info_data.Rows.Clear();
            foreach (Items_list_handle d in Devices_Filter)
            {
                DataGridViewCell new_c = new DataGridViewTextBoxCell();
                new_c.Value = d.tag;
                new_c.Tag = d;
                DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                new_c2.Value = d.PositName;
                new_c2.Tag = d;
                DataGridViewRow new_row = new DataGridViewRow();
                new_row.Cells.AddRange(new_c, new_c2);
                this.ListDevices.Rows.Add(new_row);
            }
        }

        /// <summary>
        /// Clears the placeholder only when both its text and its gray color are present, so a
        /// typed "Поиск" in normal color stays. Setting Text to "" while the color is still gray
        /// fires TextChanged, which then lists every row allowed by the drawing filter.
        /// </summary>
        private void edtFind_Enter(object sender, EventArgs e)
        {
            if (edtFind.Text == "Поиск" && edtFind.ForeColor == SystemColors.GrayText)
            {
                edtFind.Text = "";
                edtFind.ForeColor = SystemColors.WindowText;
            }
        }

        private void edtFind_Leave(object sender, EventArgs e)
        {
            if(edtFind.Text == "")
            {
                // Restores the gray placeholder whenever the box is left empty. Gray comes
                // first, so TextChanged takes it as the placeholder, not as a typed "Поиск".
                edtFind.ForeColor = SystemColors.GrayText;
                edtFind.Text = "Поиск";
            }
        }

        private void Info_data_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Deselects every row whose value cell is empty, so section headers never show as
            // selected. This relies on AddInfoRow always putting a non-null string in cell 1.
            if (e.Row.Cells[1].Value.ToString() == "")
            {
                e.Row.Selected = false;
            }
        }

        /// <summary>
        /// KeyPreview is set on the form, so these keys reach it even while a child control has
        /// focus. Escape closes the form; Return in the device grid shows the selected row only
        /// when automatic search is off, because selection already does so when it is on.
        /// </summary>
        private void FindUGO_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            if (e.KeyCode == Keys.Return)
            {
                if (ActiveControl == ListDevices)
                {
                    if (!cbFind.Checked && ListDevices.SelectedRows.Count > 0)
                    {
                        Items_list_handle sel_l = (Items_list_handle)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                        if (last_show.Count > 0)
                        {
                            ShowUGO(last_show[0], last_show[1], false);
                        }
                        ShowUGO(sel_l.DWGId, sel_l.Handle, true);
                    }
                }
            }
        }

        /// <summary>
        /// Unhighlights the entity recorded first in last_show so that none stays highlighted in
        /// the drawing after the form closes.
        /// </summary>
        private void FindUGO_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (last_show.Count > 0)
            {
                ShowUGO(last_show[0], last_show[1], false);
            }
        }

        /// <summary>
        /// Filters as the user types, skipping the gray placeholder. The search text and both
        /// columns are lower-cased, so the match ignores case. For example, "DE" becomes "de": a
        /// row with tag "sde-1" and PositName "X2" is kept for the "0" and "1" modes and dropped
        /// for mode "2".
        /// </summary>
        private void edtFind_TextChanged(object sender, EventArgs e)
        {
            if (!(edtFind.Text == "Поиск" && edtFind.ForeColor == SystemColors.GrayText))
            {

                // ListDevices is cleared before the try and again before it is refilled, so if the
                // filter throws, the swallowed exception leaves an empty grid rather than stale
                // rows.
                this.ListDevices.Rows.Clear();
                try
                {
                    string f_name_1 = edtFind.Text.ToLower();


                    CItemWithValue cur_type = (CItemWithValue)cmbTypeFiler.SelectedItem;
                    CItemWithValue cur_dwg = (CItemWithValue)cmbDWGFilter.SelectedItem;

                    List<Items_list_handle> Devices_Filter = new List<Items_list_handle>();


                    foreach (Items_list_handle d in All_UGOs)
                    {
                        bool is_add = true;
                        if (cur_dwg.Value != "0")
                        {
                            if (d.DWGId.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "") != cur_dwg.Text)
                            {
                                is_add = false;
                            }
                        }

                        if (is_add)
                        {

                            if (f_name_1 != "" && f_name_1 != "Поиск" && this.edtFind.ForeColor != System.Drawing.SystemColors.GrayText)
                            {
                                if (cur_type.Value == "0")
                                {
                                    if (!d.tag.ToLower().Contains(f_name_1) && !d.PositName.ToLower().Contains(f_name_1))
                                    {
                                        is_add = false;
                                    }
                                }
                                else
                                {
                                    if (cur_type.Value == "1")
                                    {
                                        if (!d.tag.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!d.PositName.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                }

                            }

                            if (is_add)
                            {
                                Devices_Filter.Add(d);
                            }
                        }
                    }


                    Devices_Filter = (from p in Devices_Filter orderby p.tag, p.PositName select p).ToList();


                    this.ListDevices.Rows.Clear();
                    // Clearing Info_data here means the next selection fails the row-count check
                    // in ListDevices_SelectionChanged and the detail panel is rebuilt.
                    this.Info_data.Rows.Clear();
                    foreach (Items_list_handle d in Devices_Filter)
                    {
                        DataGridViewCell new_c = new DataGridViewTextBoxCell();
                        new_c.Value = d.tag;
                        new_c.Tag = d;
                        DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                        new_c2.Value = d.PositName;
                        new_c2.Tag = d;
                        DataGridViewRow new_row = new DataGridViewRow();
                        new_row.Cells.AddRange(new_c, new_c2);
                        this.ListDevices.Rows.Add(new_row);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// With real search text, this applies the same drawing, type and text filter as
        /// edtFind_TextChanged. While the placeholder shows, the else branch below filters by
        /// drawing only, since there is no text to match.
        /// </summary>
        private void cmbDWGFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            if (!(edtFind.Text == "Поиск" && edtFind.ForeColor == SystemColors.GrayText))
            {
                this.ListDevices.Rows.Clear();
                try
                {
                    string f_name_1 = edtFind.Text.ToLower();


                    CItemWithValue cur_type = (CItemWithValue)cmbTypeFiler.SelectedItem;
                    CItemWithValue cur_dwg = (CItemWithValue)cmbDWGFilter.SelectedItem;

                    List<Items_list_handle> Devices_Filter = new List<Items_list_handle>();


                    foreach (Items_list_handle d in All_UGOs)
                    {
                        bool is_add = true;
                        if (cur_dwg.Value != "0")
                        {
                            if (d.DWGId.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "") != cur_dwg.Text)
                            {
                                is_add = false;
                            }
                        }

                        if (is_add)
                        {

                            if (f_name_1 != "" && f_name_1 != "Поиск" && this.edtFind.ForeColor != System.Drawing.SystemColors.GrayText)
                            {
                                if (cur_type.Value == "0")
                                {
                                    if (!d.tag.ToLower().Contains(f_name_1) && !d.PositName.ToLower().Contains(f_name_1))
                                    {
                                        is_add = false;
                                    }
                                }
                                else
                                {
                                    if (cur_type.Value == "1")
                                    {
                                        if (!d.tag.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!d.PositName.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                }

                            }

                            if (is_add)
                            {
                                Devices_Filter.Add(d);
                            }
                        }
                    }


                    Devices_Filter = (from p in Devices_Filter orderby p.tag, p.PositName select p).ToList();


                    this.ListDevices.Rows.Clear();
                    this.Info_data.Rows.Clear();
                    foreach (Items_list_handle d in Devices_Filter)
                    {
                        DataGridViewCell new_c = new DataGridViewTextBoxCell();
                        new_c.Value = d.tag;
                        new_c.Tag = d;
                        DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                        new_c2.Value = d.PositName;
                        new_c2.Tag = d;
                        DataGridViewRow new_row = new DataGridViewRow();
                        new_row.Cells.AddRange(new_c, new_c2);
                        this.ListDevices.Rows.Add(new_row);
                    }
                }
                catch { }
            }
            else
            {
                ListDevices.Rows.Clear();
                try
                {
                    CItemWithValue cur_dwg = (CItemWithValue)cmbDWGFilter.SelectedItem;

                    List<Items_list_handle> Devices_Filter = new List<Items_list_handle>();


                    foreach (Items_list_handle d in All_UGOs)
                    {
                        bool is_add = true;
                        if (cur_dwg.Value != "0")
                        {
                            if (d.DWGId.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "") != cur_dwg.Text)
                            {
                                is_add = false;
                            }
                        }

                        if (is_add)
                        {
                            Devices_Filter.Add(d);
                        }
                    }


                    Devices_Filter = (from p in Devices_Filter orderby p.tag, p.PositName select p).ToList();


                    this.ListDevices.Rows.Clear();
                    this.Info_data.Rows.Clear();
                    foreach (Items_list_handle d in Devices_Filter)
                    {
                        DataGridViewCell new_c = new DataGridViewTextBoxCell();
                        new_c.Value = d.tag;
                        new_c.Tag = d;
                        DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                        new_c2.Value = d.PositName;
                        new_c2.Tag = d;
                        DataGridViewRow new_row = new DataGridViewRow();
                        new_row.Cells.AddRange(new_c, new_c2);
                        ListDevices.Rows.Add(new_row);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Only rebuilds the grid when real search text is present; with the placeholder showing,
        /// the search type has nothing to act on and the grid is left unchanged.
        /// </summary>
        private void cmbTypeFiler_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            if (!(edtFind.Text == "Поиск" && edtFind.ForeColor == SystemColors.GrayText))
            {
                this.ListDevices.Rows.Clear();
                try
                {
                    string f_name_1 = edtFind.Text.ToLower();


                    CItemWithValue cur_type = (CItemWithValue)cmbTypeFiler.SelectedItem;
                    CItemWithValue cur_dwg = (CItemWithValue)cmbDWGFilter.SelectedItem;

                    List<Items_list_handle> Devices_Filter = new List<Items_list_handle>();


                    foreach (Items_list_handle d in All_UGOs)
                    {
                        bool is_add = true;
                        if (cur_dwg.Value != "0")
                        {
                            if (d.DWGId.TrimStart().Replace(Globals.project_path + "\\Dwg\\", "") != cur_dwg.Text)
                            {
                                is_add = false;
                            }
                        }

                        if (is_add)
                        {

                            if (f_name_1 != "" && f_name_1 != "Поиск" && this.edtFind.ForeColor != System.Drawing.SystemColors.GrayText)
                            {
                                if (cur_type.Value == "0")
                                {
                                    if (!d.tag.ToLower().Contains(f_name_1) && !d.PositName.ToLower().Contains(f_name_1))
                                    {
                                        is_add = false;
                                    }
                                }
                                else
                                {
                                    if (cur_type.Value == "1")
                                    {
                                        if (!d.tag.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!d.PositName.ToLower().Contains(f_name_1))
                                        {
                                            is_add = false;
                                        }
                                    }
                                }

                            }

                            if (is_add)
                            {
                                Devices_Filter.Add(d);
                            }
                        }
                    }


                    Devices_Filter = (from p in Devices_Filter orderby p.tag, p.PositName select p).ToList();


                    this.ListDevices.Rows.Clear();
                    this.Info_data.Rows.Clear();
                    foreach (Items_list_handle d in Devices_Filter)
                    {
                        DataGridViewCell new_c = new DataGridViewTextBoxCell();
                        new_c.Value = d.tag;
                        new_c.Tag = d;
                        DataGridViewCell new_c2 = new DataGridViewTextBoxCell();
                        new_c2.Value = d.PositName;
                        new_c2.Tag = d;
                        DataGridViewRow new_row = new DataGridViewRow();
                        new_row.Cells.AddRange(new_c, new_c2);
                        this.ListDevices.Rows.Add(new_row);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Manual "find on drawing" button: refreshes the detail panel, unhighlights any previously
        /// shown entity, and then highlights and zooms to the selected one.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (ListDevices.SelectedCells.Count > 0)
            {
                ListDevices_SelectionChanged(null, null);

                Items_list_handle sel_l = (Items_list_handle)ListDevices[0, ListDevices.SelectedRows[0].Index].Tag;
                if (last_show.Count > 0)
                {
                    ShowUGO(last_show[0], last_show[1], false);
                }
                ShowUGO(sel_l.DWGId, sel_l.Handle, true);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// While automatic search is on, selection already highlights in the drawing, so the manual
        /// button is disabled; it is enabled again when the box is cleared.
        /// </summary>
        private void cbFind_CheckedChanged(object sender, EventArgs e)
        {
            if (cbFind.Checked)
            {
                this.button1.Enabled = false;
            }
            else
            {
                this.button1.Enabled = true;
            }
        }
    }
}
