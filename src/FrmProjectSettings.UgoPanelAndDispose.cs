/*
 * Edits symbol (UGO) settings on the project settings form and writes symbol colors back into the
 * drawing. When items are selected in listView_UGO, LoadUgoData collects the matching UgoChanges
 * tags from ListDevices rows and fills the height text boxes and the two color buttons, showing a
 * marker text wherever the selected items disagree. The height boxes replace that marker on Enter,
 * then restore it or pass the edit to writeTextChanges on Leave; these handlers share
 * previousMount, previousCabel and skipChanging. RedrawUGO applies every entry of listOfChanges to
 * block definitions in a single transaction, and createNewUgoSettingsNode turns one change into a
 * settings XML element. The remaining handlers manage row hover, the Smoke and Warm grids, and
 * disposal.
 */
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Autodesk.AutoCAD.Colors;

namespace TelroVex
{
    public partial class FrmProjectSettings : Form
    {
        /// <summary>
        /// For each item in listOfChanges, finds the equipment node with that id in
        /// Globals.xmlEquipment and takes its files of type 3 and type 5. Each file name gives a
        /// block name, and every entity in that block definition gets the indexed color UgoColor
        /// (type 3) or UgoColorF (type 5). Every id must match an equipment node that has a files
        /// child, or the chained SelectSingleNode calls throw.
        /// </summary>
        public void RedrawUGO(Database db)
        {
            // All changes share one transaction, so an exception before Commit discards every
            // recolor made so far when the transaction is disposed.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)(tr.GetObject(db.BlockTableId, OpenMode.ForRead, false));
                BlockTableRecord btr = null;
                foreach (var change_item in listOfChanges)
                {
                    var id_ugo = change_item.id;
                    var ugo = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + id_ugo + "']");
                    XmlNode file_ugo_usual = ugo.SelectSingleNode("files").SelectSingleNode("*[@file_type='3']");
                    XmlNode file_ugo_flash = ugo.SelectSingleNode("files").SelectSingleNode("*[@file_type='5']");
                    string block_name = "";
                    if (file_ugo_usual != null)
                    {
                        // The block name comes from the file name with "-" turned into "_" and
                        // ".dwg" removed, so "A-1.dwg" maps to block "A_1". A file node without a
                        // name attribute throws here.
                        block_name = file_ugo_usual.Attributes["name"].Value.ToString().Replace("-", "_").Replace(".dwg", "");
                        // A symbol whose block is not defined in this drawing is skipped without
                        // error.
                        if (bt.Has(block_name) && block_name != "")
                        {
                            btr = (BlockTableRecord)tr.GetObject(bt[block_name], OpenMode.ForWrite);
                            if (btr != null)
                            {
                                foreach (ObjectId idEnt in btr)
                                {
                                    // Each entity is opened for read and upgraded only for the
                                    // color write, then downgraded, so it stays read-open for the
                                    // rest of the transaction.
                                    Entity ent = (Entity)tr.GetObject(idEnt, OpenMode.ForRead);
                                    if (ent != null)
                                    {
                                        ent.UpgradeOpen();
                                        // The stored short is used as an AutoCAD color index.
                                        // LoadUgoData reads the same value to paint the button
                                        // swatch.
                                        ent.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByColor, change_item.UgoColor);
                                        ent.DowngradeOpen();
                                    }
                                }
                            }
                        }
                    }
                    // Repeats the steps above for the type 5 file with UgoColorF. block_name is
                    // reused, so an equipment item that has both files recolors two separate
                    // blocks.
                    if (file_ugo_flash != null)
                    {
                        block_name = file_ugo_flash.Attributes["name"].Value.ToString().Replace("-", "_").Replace(".dwg", "");
                        if (bt.Has(block_name) && block_name != "")
                        {
                            btr = (BlockTableRecord)tr.GetObject(bt[block_name], OpenMode.ForWrite);
                            if (btr != null)
                            {
                                foreach (ObjectId idEnt in btr)
                                {
                                    Entity ent = (Entity)tr.GetObject(idEnt, OpenMode.ForRead);
                                    if (ent != null)
                                    {
                                        ent.UpgradeOpen();
                                        ent.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByColor, change_item.UgoColorF);
                                        ent.DowngradeOpen();
                                    }
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }


        }
        /// <summary>
        /// Builds a UGO element owned by Globals.xmlSettings but not attached to it, so the caller
        /// must still append it. A null node yields an element with no attributes. Colors are
        /// written as decimal index strings, so UgoColor 7 becomes "7". cabel_height is stored as
        /// cabling_height and mount_height as mounting_height.
        /// </summary>
        private XmlElement createNewUgoSettingsNode(UgoChanges node)
        {
            XmlElement xmlelem = Globals.xmlSettings.CreateElement("UGO");
            if (node != null)
            {
                xmlelem.SetAttribute("id", node.id);
                xmlelem.SetAttribute("category", node.category);
                xmlelem.SetAttribute("cabling_height", node.cabel_height);
                xmlelem.SetAttribute("mounting_height", node.mount_height);
                xmlelem.SetAttribute("color", node.UgoColor.ToString());
                xmlelem.SetAttribute("color_f", node.UgoColorF.ToString());
            }
            return xmlelem;
        }
        /// <summary>
        /// Метод, очищающий все элементы добавленные в интерфейс плагина
        /// </summary>
        public void ClearUgoInterface()
        {

            txtB_cabling_height.Clear();
            txtB_mounting_height.Clear();
            btnUGOColour.Text = "Выберите цвет УГО";
            btnUGOColour_F.Text = "Выберите цвет УГО";
            btnUGOColour.BackColor = SystemColors.Control;
            btnUGOColour_F.BackColor = SystemColors.Control;
            // ListView.Clear removes the columns as well as the items.
            listView_UGO.Clear();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Leaves no active cell in ListDevices after the user switches tabs.
            ListDevices.CurrentCell = null;
        }

        /// <summary>
        /// Метод, необходимый для заполнения текстовый полей списком из высоты монтажа и высоты малонагружной консоли
        /// </summary>
        /// <param name="ids">Список контрольных номеров элементов на которых установкой курсора мыши обновляется область с текстовыми полями</param>
        public void LoadUgoData(List<string> ids)
        {
            // Each flag stays true only while every collected item matches the first item: p1 on
            // cabel_height, p2 on mount_height, p3 on UgoColor, p4 on UgoColorF.
            bool p1 = true;
            bool p2 = true;
            bool p3 = true;
            bool p4 = true;
            List<UgoChanges> tmp = new List<UgoChanges>();
            // Rows are matched by id through the UgoChanges tag on their first cell, and every row
            // must carry such a tag or the cast throws. An id that appears in no row adds nothing.
            foreach (DataGridViewRow row in ListDevices.Rows)
            {
                if (ids.Contains(((UgoChanges)row.Cells[0].Tag).id))
                {
                    tmp.Add((UgoChanges)row.Cells[0].Tag);
                }
            }

            // At least one id must match a row. If tmp is empty, this index throws.
            UgoChanges first_item = tmp[0];
            // The variable mount holds cabel_height and feeds the cabling box, while cabel holds
            // mount_height and feeds the mounting box.
            string mount = first_item.cabel_height;
            string cabel = first_item.mount_height;
            short cl = first_item.UgoColor;
            short cl_f = first_item.UgoColorF;

            foreach (UgoChanges item in tmp)
            {
                if (mount != item.cabel_height)
                {
                    p1 = false;
                }
                if (cabel != item.mount_height)
                {
                    p2 = false;
                }
                if (cl != item.UgoColor)
                {
                    p3 = false;
                }
                if (cl_f != item.UgoColorF)
                {
                    p4 = false;
                }
            }
            // For example, two items with cabling heights "2.5" and "3" set p1 to false and the
            // box shows the mixed-data marker. If both are "2.5", the box shows "2.5".
            if (p1)
            {
                txtB_cabling_height.Text = mount;
            }
            else
            {
                txtB_cabling_height.Text = "*Различные данные*";
            }
            if (p2)
            {
                txtB_mounting_height.Text = cabel;
            }
            else
            {
                txtB_mounting_height.Text = "*Различные данные*";
            }
            if (p3)
            {
                // An index above 255 cannot become a byte, so the button shows the by-layer label
                // instead of a swatch.
                if (cl > 255)
                {
                    btnUGOColour.Text = "По слою";
                    btnUGOColour.BackColor = SystemColors.Control;
                }
                else
                {
                    // An index from 0 to 255 is converted to RGB and shown as #RRGGBB with two
                    // uppercase hex digits per channel, so 255,0,0 gives "#FF0000". A negative
                    // index makes Convert.ToByte throw.
                    StructRGB clr = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(cl));
                    string clr_string = "#" + clr.Red.ToString("X2") + clr.Green.ToString("X2") + clr.Blue.ToString("X2");
                    btnUGOColour.Text = clr_string;
                    btnUGOColour.BackColor = Color.FromArgb(Convert.ToInt32(clr.Red), Convert.ToInt32(clr.Green), Convert.ToInt32(clr.Blue));
                }
            }
            else
            {
                btnUGOColour.BackColor = SystemColors.Control;
                btnUGOColour.Text = "Различные цвета";
            }
            // The second button follows the same rules for UgoColorF.
            if (p4)
            {
                if (cl_f > 255)
                {
                    btnUGOColour_F.Text = "По слою";
                    btnUGOColour_F.BackColor = SystemColors.Control;
                }
                else
                {
                    StructRGB clr = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(cl_f));
                    string clr_string = "#" + clr.Red.ToString("X2") + clr.Green.ToString("X2") + clr.Blue.ToString("X2");
                    btnUGOColour_F.Text = clr_string;
                    btnUGOColour_F.BackColor = Color.FromArgb(Convert.ToInt32(clr.Red), Convert.ToInt32(clr.Green), Convert.ToInt32(clr.Blue));
                }
            }
            else
            {
                btnUGOColour_F.BackColor = SystemColors.Control;
                btnUGOColour_F.Text = "Различные цвета";
            }
        }
        private void listView_UGO_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Acts only when a group is selected in TreeViewGroups, no ListDevices row is selected
            // and listView_UGO has a selection. The single & evaluates both counts, which has no
            // side effects.
            if (TreeViewGroups.SelectedNode == null)
            {
            }
            else
            {
                if (ListDevices.SelectedRows.Count == 0 & listView_UGO.SelectedItems.Count > 0) // если выбрано что-то в списке новых элементов
                {
                    List<string> temp = new List<string>();
                    foreach (ListViewItem Node_Item in listView_UGO.SelectedItems)
                    {
                        // Each item's Tag must be a UgoChanges. LoadUgoData looks these ids up
                        // again in the ListDevices rows, so an item whose id is not in the grid
                        // contributes nothing.
                        temp.Add(((UgoChanges)Node_Item.Tag).id);
                    }
                    LoadUgoData(temp);
                }
            }


        }
        private void txtB_mounting_height_Enter(object sender, EventArgs e)
        {
            // The text on entry is saved so that Leave can put it back if the box is left empty.
            previousMount = txtB_mounting_height.Text;
            if (txtB_mounting_height.Text == "*Различные данные*")
            {
                // skipChanging is true only while this assignment runs. err_picMount and the
                // yellow background then mark that the box was entered from the mixed-data marker.
                skipChanging = true;
                txtB_mounting_height.Text = "";
                skipChanging = false;
                err_picMount.Visible = true;
                txtB_mounting_height.BackColor = Color.LightYellow;
            }
        }
        private void txtB_mounting_height_Leave(object sender, EventArgs e)
        {
            // A visible err_picMount means editing began from the marker. There are three
            // outcomes: left empty after the marker, the marker is restored; left empty otherwise,
            // the previous text returns; any typed text, an error box appears and focus returns
            // with the marker state still shown.
            if (err_picMount.Visible == true)
            {
                if (previousMount == "*Различные данные*" && txtB_mounting_height.Text == "")
                {
                    skipChanging = true;
                    txtB_mounting_height.Text = "*Различные данные*";
                    skipChanging = false;
                    err_picMount.Visible = false;
                    txtB_mounting_height.BackColor = Color.White;
                }
                else
                {
                    if (txtB_mounting_height.Text == "")
                    {
                        txtB_mounting_height.Text = previousMount;
                        err_picMount.Visible = false;
                        txtB_mounting_height.BackColor = Color.White;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка данных. Исправьте содержимое текстового поля", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        txtB_mounting_height.Focus();
                    }
                }
            }
            else
            {
                // With no marker state, the edit goes to writeTextChanges with this text box as
                // sender.
                writeTextChanges(sender);
            }
        }
        private void txtB_cabling_height_Enter(object sender, EventArgs e)
        {
            // Works the same way as the mounting-height handlers, using previousCabel and
            // err_picCab.
            previousCabel = txtB_cabling_height.Text;
            if (txtB_cabling_height.Text == "*Различные данные*")
            {
                skipChanging = true;
                txtB_cabling_height.Text = "";
                skipChanging = false;
                err_picCab.Visible = true;
                txtB_cabling_height.BackColor = Color.LightYellow;
            }
        }
        private void txtB_cabling_height_Leave(object sender, EventArgs e)
        {
            // Has the same three outcomes as the mounting-height Leave, for the cabling box.
            if (err_picCab.Visible == true)
            {
                if (previousCabel == "*Различные данные*" && txtB_cabling_height.Text == "")
                {
                    skipChanging = true;
                    txtB_cabling_height.Text = "*Различные данные*";
                    skipChanging = false;
                    err_picCab.Visible = false;
                    txtB_cabling_height.BackColor = Color.White;
                }
                else
                {
                    if (txtB_cabling_height.Text == "")
                    {
                        txtB_cabling_height.Text = previousCabel;
                        err_picCab.Visible = false;
                        txtB_cabling_height.BackColor = Color.White;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка данных. Исправьте содержимое текстового поля", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        txtB_cabling_height.Focus();
                    }
                }
            }
            else
            {
                writeTextChanges(sender);
            }
        }

        private void ListDevices_MouseMove(object sender, MouseEventArgs e)
        {
            // Estimates the hovered row from fixed 22-pixel rows. For example, Y = 50 with first
            // displayed row 3 gives 50 / 22 = 2, so row 5.
            var i = ListDevices.FirstDisplayedScrollingRowIndex;
            var row = (e.Location.Y / 22) + i;       // высота строки 22 пикс.
            // Runs only when the pointer reaches a different row that exists in the grid, so
            // moving within one row changes nothing.
            if ((row != last_col) && ListDevices.RowCount > 0 && (row < ListDevices.RowCount))
            {
                ListDevices.Rows[row].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                // The previously highlighted row goes back to the window color, so only one row is
                // highlighted at a time. A last_col of -1 skips this reset.
                if (last_col != -1 && last_col < ListDevices.RowCount)
                {
                    ListDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                }
                last_col = row;
            }
        }
        private void ListDevices_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // After binding, the grid starts with no selection. listView_UGO_SelectedIndexChanged
            // acts only while no ListDevices row is selected.
            ListDevices.ClearSelection();
            ListDevices.CurrentCell = null;
        }
        private void smoke_add_row_Click(object sender, EventArgs e)
        {
            // The new row continues from the last one. Its cells, in column order, are the last
            // SmokeMaxHeight, that value plus one, and the last SmokeRaduis. For example, max "4"
            // and radius "3" give "4", "5", "3". Both source cells must hold non-null values, or
            // ToString throws.
            if (SmokeDataGrid.Rows.Count >= 1)
            {
                int row = SmokeDataGrid.Rows.Count - 1;
                DataGridViewRow dgv_row = SmokeDataGrid.Rows[row];
                string max = dgv_row.Cells["SmokeMaxHeight"].Value.ToString();
                string raduis = dgv_row.Cells["SmokeRaduis"].Value.ToString();
                var double_max = LineUtils.StringToDouble(max);
                // The value is parsed with LineUtils.StringToDouble, incremented, and written back
                // with default double formatting.
                string max_add = ((double_max) + 1).ToString();
                DataGridViewRow newDataRow = new DataGridViewRow();
                DataGridViewTextBoxCell newCell_max = new DataGridViewTextBoxCell();
                newCell_max.Value = dgv_row.Cells["SmokeMaxHeight"].Value.ToString();
                DataGridViewTextBoxCell newCell_max_add = new DataGridViewTextBoxCell();
                newCell_max_add.Value = max_add;
                DataGridViewTextBoxCell newCell_raduis = new DataGridViewTextBoxCell();
                newCell_raduis.Value = raduis;
                newDataRow.Cells.AddRange(newCell_max, newCell_max_add, newCell_raduis);
                SmokeDataGrid.Rows.Add(newDataRow);
            }
            else
            {
                // An empty grid gets the starting row "0", "1", "2".
                DataGridViewRow newDataRow = new DataGridViewRow();
                DataGridViewTextBoxCell newCell_max = new DataGridViewTextBoxCell();
                newCell_max.Value = "0";
                DataGridViewTextBoxCell newCell_max_add = new DataGridViewTextBoxCell();
                newCell_max_add.Value = "1";
                DataGridViewTextBoxCell newCell_raduis = new DataGridViewTextBoxCell();
                newCell_raduis.Value = "2";
                newDataRow.Cells.AddRange(newCell_max, newCell_max_add, newCell_raduis);
                SmokeDataGrid.Rows.Add(newDataRow);
            }
            SmokeDataGrid.Refresh();
        }
        /// <summary>
        /// Works like smoke_add_row_Click, using WarmDataGrid with the WarmMaxHeight and WarmRadius
        /// cells.
        /// </summary>
        private void warn_add_row_Click(object sender, EventArgs e)
        {
            if (WarmDataGrid.Rows.Count >= 1)
            {
                int row = WarmDataGrid.Rows.Count - 1;
                DataGridViewRow dgv_row = WarmDataGrid.Rows[row];
                string max = dgv_row.Cells["WarmMaxHeight"].Value.ToString();
                string raduis = dgv_row.Cells["WarmRadius"].Value.ToString();
                var double_max = LineUtils.StringToDouble(max);
                string max_add = ((double_max) + 1).ToString();
                DataGridViewRow newDataRow = new DataGridViewRow();
                DataGridViewTextBoxCell newCell_max = new DataGridViewTextBoxCell();
                newCell_max.Value = dgv_row.Cells["WarmMaxHeight"].Value.ToString();
                DataGridViewTextBoxCell newCell_max_add = new DataGridViewTextBoxCell();
                newCell_max_add.Value = max_add;
                DataGridViewTextBoxCell newCell_raduis = new DataGridViewTextBoxCell();
                newCell_raduis.Value = raduis;
                newDataRow.Cells.AddRange(newCell_max, newCell_max_add, newCell_raduis);
                WarmDataGrid.Rows.Add(newDataRow);
            }
            else
            {
                DataGridViewRow newDataRow = new DataGridViewRow();
                DataGridViewTextBoxCell newCell_max = new DataGridViewTextBoxCell();
                newCell_max.Value = "0";
                DataGridViewTextBoxCell newCell_max_add = new DataGridViewTextBoxCell();
                newCell_max_add.Value = "1";
                DataGridViewTextBoxCell newCell_raduis = new DataGridViewTextBoxCell();
                newCell_raduis.Value = "2";
                newDataRow.Cells.AddRange(newCell_max, newCell_max_add, newCell_raduis);
                WarmDataGrid.Rows.Add(newDataRow);
            }
            WarmDataGrid.Refresh();
        }
        private void smoke_remove_row_Click(object sender, EventArgs e)
        {
            // Removes the last row. An empty grid is left unchanged.
            if (SmokeDataGrid.Rows.Count >= 1)
            {
                SmokeDataGrid.Rows.RemoveAt(SmokeDataGrid.Rows.Count - 1);
            }
        }
        private void warn_remove_row_Click(object sender, EventArgs e)
        {
            // Removes the last row of WarmDataGrid, and does nothing when the grid is empty.
            if (WarmDataGrid.Rows.Count >= 1)
            {
                WarmDataGrid.Rows.RemoveAt(WarmDataGrid.Rows.Count - 1);
            }
        }
        /// <summary>
        /// Returns true when ugo has a files/file child whose file_type is "5", the type RedrawUGO
        /// recolors with UgoColorF. result only moves from false to true, so a later file cannot
        /// reset it. A missing files node gives false, and a null ugo throws.
        /// </summary>
        bool CheckFalshSpace(XmlNode ugo)
        {
            bool result = false;
            XmlNode file_node = null;
            file_node = ugo.SelectSingleNode("files");
            if (file_node != null)
            {
                var selectNodes = file_node.SelectNodes("file");
                if (selectNodes != null)
                    foreach (XmlNode f_item in selectNodes)
                    {
                        var file_type = XmlUtils.GetAttributValue(f_item, "file_type", "");
                        if (file_type == "5")
                        {
                            result = true;
                        }

                    }
            }
            return result;
        }
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, while the base form is
            // disposed in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
