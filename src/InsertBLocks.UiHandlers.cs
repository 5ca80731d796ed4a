/*
 * Event handlers and one drawing helper for the block-insertion form, which lists devices or
 * cables from Globals.xmlEquipment in three grids: search results, favorites and recent. A click
 * on a name cell refreshes the selection details, and a click on the heart image adds or removes a
 * favorite in both the grid and a global list. Form_type decides which global list and which XPath
 * query are used. Form fields shared across calls carry UI state between handlers: saved panel
 * sizes for collapse and restore, last_col for the hover highlight, and last_bold for the bold
 * caption. The static InsertLeaderAtPoint adds a multileader to a block table record inside the
 * caller's transaction and returns its handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

// Драйвер AutoCAD.
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;

using System.Xml;
using System.Drawing;
using Color = System.Drawing.Color;

namespace TelroVex
{
    public partial class InsertBLocks : System.Windows.Forms.Form
    {
        /// <summary>
        /// Chooses a branch from the grid that has focus inside splitContainer1 and from the Tag of
        /// the clicked cell. In all three grids, column 0 holds the name with its XmlNode in Tag,
        /// and column 1 holds the heart image with the string "like" or "unlike" in Tag. A click on
        /// a name cell only refreshes the detail view. A click on the image in ListDevices toggles
        /// the favorite in both directions, while the favorites grid only supports removal.
        /// </summary>
        private void DeviceList_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (splitContainer1.ActiveControl == ListDevices && ListDevices.Rows.Count > 0)
            {
                // The type name is compared as text, so only cells whose Tag is an XmlElement
                // count as name cells; every other cell falls through to the string tests below.
                if (ListDevices[e.ColumnIndex, e.RowIndex].Tag.GetType().Name == "XmlElement")
                {
                    DeviceList_SelectionChanged(null, null);
                }
                // если изображение - лайк
                else if (ListDevices[e.ColumnIndex, e.RowIndex].Tag.ToString() == "unlike")
                {
                    // меняем иконку
                    ListDevices[e.ColumnIndex, e.RowIndex].Value = TelroVex.Properties.Resources.fav_like;
                    // The Tag string is the toggle state, so flipping it here makes the next click
                    // on the same cell take the removal branch.
                    ListDevices[e.ColumnIndex, e.RowIndex].Tag = "like";

                    // The three UGO form types keep favorites in Globals.Product_Iz_list, and any
                    // other Form_type uses Globals.Cabel_Iz_list. The same test repeats in the
                    // removal branches, so an entry is always removed from the list it was added
                    // to.
                    if (Form_type == "UGO" || Form_type == "UGO_Replace" || Form_type == "UGO_Add")
                    {
                        // добавляем устройство в избранное
                        Globals.Product_Iz_list.Add(new Items_list_with_image(ListDevices[0, e.RowIndex].Value.ToString(),
                            (XmlNode)ListDevices[0, e.RowIndex].Tag,
                            TelroVex.Properties.Resources.fav_like, "like"));

                        // сортируем избранные по имени
                        IOrderedEnumerable<Items_list_with_image> listNameSort = from p in Globals.Product_Iz_list orderby p.name select p;

                        // чистим избранное
                        ListFavoriteDevices.Rows.Clear();

                        // вывод устройств, которые добавили в избранное
                        foreach (Items_list_with_image ilist in listNameSort)
                        {
                            // The favorites grid is rebuilt from the sorted list after every
                            // addition instead of having a single row inserted. For example, with
                            // favorites B and C, adding A clears the grid and refills it as A, B,
                            // C. Each row uses the same two-cell layout as ListDevices, so the
                            // click handler reads both grids the same way.
                            DataGridViewTextBoxCell tb = new DataGridViewTextBoxCell();
                            tb.Value = ilist.name;
                            tb.Tag = ilist.tag;
                            DataGridViewImageCell ic = new DataGridViewImageCell();
                            ic.Value = ilist.FavImage;
                            ic.Tag = ilist.FavState;
                            DataGridViewRow dr = new DataGridViewRow();
                            dr.Cells.AddRange(tb, ic);

                            // The cells are built by hand and added as a whole row so that each
                            // cell keeps its Tag (the XmlNode or the state string), which Rows.Add
                            // with plain values would not set.
                            ListFavoriteDevices.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        // добавляем устройство в избранное
                        Globals.Cabel_Iz_list.Add(new Items_list_with_image(ListDevices[0, e.RowIndex].Value.ToString(),
                            (XmlNode)ListDevices[0, e.RowIndex].Tag,
                            TelroVex.Properties.Resources.fav_like, "like"));

                        // сортируем избранные по имени
                        IOrderedEnumerable<Items_list_with_image> listNameSort = from p in Globals.Cabel_Iz_list orderby p.name select p;

                        // чистим избранное
                        ListFavoriteDevices.Rows.Clear();

                        // вывод устройств, которые добавили в избранное
                        foreach (Items_list_with_image ilist in listNameSort)
                        {
                            // Same rebuild as the product branch, but driven by the cable
                            // favorites list.
                            DataGridViewTextBoxCell tb = new DataGridViewTextBoxCell();
                            tb.Value = ilist.name;
                            tb.Tag = ilist.tag;
                            DataGridViewImageCell ic = new DataGridViewImageCell();
                            ic.Value = ilist.FavImage;
                            ic.Tag = ilist.FavState;
                            DataGridViewRow dr = new DataGridViewRow();
                            dr.Cells.AddRange(tb, ic);

                            ListFavoriteDevices.Rows.Add(dr);
                        }
                    }
                }
                // если изображение - не лайк
                else if (ListDevices[e.ColumnIndex, e.RowIndex].Tag.ToString() == "like")
                {
                    // меняем иконку
                    ListDevices[e.ColumnIndex, e.RowIndex].Value = TelroVex.Properties.Resources.fav_unlike;
                    // The icon and Tag go back to the "unlike" state before the entry is taken out
                    // of the global list and the favorites grid.
                    ListDevices[e.ColumnIndex, e.RowIndex].Tag = "unlike";

                    // IzIndexList finds the entry by the device name in column 0, and that index
                    // is passed straight to RemoveAt on the same list.
                    if (Form_type == "UGO" || Form_type == "UGO_Replace" || Form_type == "UGO_Add")
                    {
                        // удаляем устр-во из избранного
                        Globals.Product_Iz_list.RemoveAt(IzIndexList(ListDevices[0, e.RowIndex].Value.ToString(), Globals.Product_Iz_list));
                    }
                    else
                    {
                        // удаляем устр-во из избранного
                        Globals.Cabel_Iz_list.RemoveAt(IzIndexList(ListDevices[0, e.RowIndex].Value.ToString(), Globals.Cabel_Iz_list));
                    }

                    // удаляем устр-во из избранного
                    int fav_index = IzIndex(ListDevices[0, e.RowIndex].Value.ToString());
                    // IzIndex gets the same name, and its result is used as a row index in
                    // ListFavoriteDevices. Removing from both the global list and the grid keeps
                    // the two in step.
                    ListFavoriteDevices.Rows.RemoveAt(fav_index);
                }
            }
            // вкладка "Избранное"
            else if (splitContainer1.ActiveControl == ListFavoriteDevices && ListFavoriteDevices.Rows.Count > 0)
            {
                // In the favorites grid every image is in the "like" state, so only removal is
                // handled here.
                if (ListFavoriteDevices[e.ColumnIndex, e.RowIndex].Tag.GetType().Name == "XmlElement")
                {
                    DeviceList_SelectionChanged(null, null);
                }
                else if (ListFavoriteDevices[e.ColumnIndex, e.RowIndex].Tag.ToString() == "like")
                {
                    // меняем иконку
                    ListFavoriteDevices[e.ColumnIndex, e.RowIndex].Value = TelroVex.Properties.Resources.fav_unlike;
                    // The icon and Tag of the clicked cell are changed even though the row is
                    // removed a few lines later.
                    ListFavoriteDevices[e.ColumnIndex, e.RowIndex].Tag = "unlike";

                    if (Form_type == "UGO" || Form_type == "UGO_Replace" || Form_type == "UGO_Add")
                    {
                        // удаляем устр-во из избранного
                        Globals.Product_Iz_list.RemoveAt(IzIndexList(ListFavoriteDevices[0, e.RowIndex].Value.ToString(), Globals.Product_Iz_list));
                    }
                    else
                    {
                        // удаляем устр-во из избранного
                        Globals.Cabel_Iz_list.RemoveAt(IzIndexList(ListFavoriteDevices[0, e.RowIndex].Value.ToString(), Globals.Cabel_Iz_list));
                    }

                    // родителя основного списка обновляем
                    int dev_ind = DevIndex(ListFavoriteDevices[0, e.RowIndex].Value.ToString());

                    // удаляем устр-во из избранного
                    int fav_index = IzIndex(ListFavoriteDevices[0, e.RowIndex].Value.ToString());
                    // Both dev_ind and fav_index are read before this removal. Once the row is
                    // gone, e.RowIndex would point at the next row or past the end.
                    ListFavoriteDevices.Rows.RemoveAt(fav_index);

                    // родителя основного списка обновляем
                    if (dev_ind >= 0)
                    {
                        // dev_ind is negative when the device is not in ListDevices, which may
                        // hold only search results. When it is present, column 1 of that row gets
                        // the "unlike" icon so the two grids agree.
                        ListDevices[1, dev_ind].Value = TelroVex.Properties.Resources.fav_unlike;
                        ListDevices[1, dev_ind].Tag = "unlike";
                    }
                }
            }
            // вкладка "Последние"
            else if (splitContainer1.ActiveControl == ListLastDevices && ListLastDevices.Rows.Count > 0)
            {
                // The recent list has no favorite toggling, so only a click on a name cell does
                // anything here.
                if (ListLastDevices[e.ColumnIndex, e.RowIndex].Tag.GetType().Name == "XmlElement")
                {
                    DeviceList_SelectionChanged(null, null);
                }
            }
        }
        
        /// <summary>
        /// Collapses or restores the first row of InfoTable. col2 true means expanded, and he keeps
        /// the height to restore. ImageIndex 0 and 1 are the expanded and collapsed icons, and the
        /// hover handlers shift them by 2.
        /// </summary>
        private void SplitterInfo_Click(object sender, EventArgs e)
        {
            // Layout is suspended so the size and icon changes are applied in one layout pass.
            InfoTable.SuspendLayout();
            if (col2 == true)
            {
                SplitterInfo.ImageIndex = 1;
                // The current height is stored before it is set to zero, so the next click can
                // restore it.
                he = InfoTable.RowStyles[0].Height;
                InfoTable.RowStyles[0].Height = 0;
                col2 = false;
            }
            else
            {
                SplitterInfo.ImageIndex = 0;
                InfoTable.RowStyles[0].Height = he;
                col2 = true;
            }
            InfoTable.ResumeLayout();
        }
        
        /// <summary>
        /// Collapses or restores column 0 of rootPanel, with col and wi working like col2 and he in
        /// SplitterInfo_Click.
        /// </summary>
        private void Splitter_but_Click(object sender, EventArgs e)
        {
            rootPanel.SuspendLayout();
            if (col == true)
            {
                Split_butt.ImageIndex = 1;
                wi = rootPanel.ColumnStyles[0].Width;
                rootPanel.ColumnStyles[0].Width = 0 ;
                // A collapsed side column lowers Panel1MinSize to 450, and restoring it raises the
                // minimum back to 750. Show_pic_Click uses the same pair of values.
                splitContainer1.Panel1MinSize = 450;
                col = false;
            }
            else 
            {
                Split_butt.ImageIndex = 0;
                rootPanel.ColumnStyles[0].Width = wi;
                col = true;
                splitContainer1.Panel1MinSize = 750;
            }
            rootPanel.ResumeLayout();
        }

        /// <summary>
        /// Highlights the row under the pointer in the grid of the selected tab, with tab indexes 0
        /// for search, 1 for favorites and 2 for recent. The row is worked out from the pointer Y
        /// and a fixed 22-pixel row height, offset by the first displayed row. For example, Y = 50
        /// with first row 10 gives 50 / 22 = 2, so row 12. last_col holds the highlighted row
        /// across all three tabs, and -1 means none.
        /// </summary>
        private void ListDevices_MouseMove(object sender, MouseEventArgs e)
        {
            if (tabControl1.SelectedIndex == 0)
            {
                int first_vis_row = ListDevices.FirstDisplayedScrollingRowIndex;
                int new_col = (e.Location.Y / 22) + first_vis_row;
                // The highlight changes only when the pointer moves to another existing row, so
                // moving inside one row repaints nothing.
                if (new_col != last_col && ListDevices.RowCount > 0 && new_col < ListDevices.RowCount)
                {
                    ListDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    // last_col may come from another tab or from a list that has since been
                    // refilled, so it is checked against this grid's row count before its colour
                    // is reset.
                    if (last_col != -1 && last_col < ListDevices.RowCount)
                    {
                        ListDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
            else if (tabControl1.SelectedIndex == 1)
            {
                // Same calculation for the favorites grid.
                int first_vis_row = ListFavoriteDevices.FirstDisplayedScrollingRowIndex;
                int new_col = (e.Location.Y / 22) + first_vis_row;
                if (new_col != last_col && ListFavoriteDevices.RowCount > 0 && new_col < ListFavoriteDevices.RowCount)
                {
                    ListFavoriteDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    if (last_col != -1 && last_col < ListFavoriteDevices.RowCount)
                    {
                        ListFavoriteDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
            else if (tabControl1.SelectedIndex == 2)
            {
                // Same calculation for the recent grid.
                int first_vis_row = ListLastDevices.FirstDisplayedScrollingRowIndex;
                int new_col = (e.Location.Y / 22) + first_vis_row;
                if (new_col != last_col && ListLastDevices.RowCount > 0 && new_col < ListLastDevices.RowCount)
                {
                    ListLastDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    if (last_col != -1 && last_col < ListLastDevices.RowCount)
                    {
                        ListLastDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
        }

        /// <summary>
        /// Moves the hover highlight by the scroll distance so it follows the list under a still
        /// pointer. The difference between the new and old scroll values is treated as a number of
        /// rows. For example, with last_col 12 and a scroll from 10 to 13, direction is 3 and row
        /// 15 is highlighted.
        /// </summary>
        private void ListDevices_Scroll(object sender, ScrollEventArgs e)
        {
            int direction = e.NewValue - e.OldValue;

            if (tabControl1.SelectedIndex == 0)
            {
                // A negative result means the list was scrolled up past the top; the range check
                // allows only indexes from zero up to below the row count.
                int new_col = last_col + direction;
                if (new_col != last_col && new_col >= 0 && ListDevices.RowCount > 0 && new_col < ListDevices.RowCount)
                {
                    ListDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    if (last_col != -1 && last_col < ListDevices.RowCount)
                    {
                        ListDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
            else if (tabControl1.SelectedIndex == 1)
            {
                // Same shift for the favorites grid.
                int new_col = last_col + direction;
                if (new_col != last_col && new_col >= 0 && ListFavoriteDevices.RowCount > 0 && new_col < ListFavoriteDevices.RowCount)
                {
                    ListFavoriteDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    if (last_col != -1 && last_col < ListFavoriteDevices.RowCount)
                    {
                        ListFavoriteDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
            else if (tabControl1.SelectedIndex == 2)
            {
                // Same shift for the recent grid.
                int new_col = last_col + direction;
                if (new_col != last_col && new_col >= 0 && ListLastDevices.RowCount > 0 && new_col < ListLastDevices.RowCount)
                {
                    ListLastDevices.Rows[new_col].DefaultCellStyle.BackColor = SystemColors.ControlLight;
                    if (last_col != -1 && last_col < ListLastDevices.RowCount)
                    {
                        ListLastDevices.Rows[last_col].DefaultCellStyle.BackColor = SystemColors.Window;
                    }
                    last_col = new_col;
                }
            }
        }

        /// <summary>
        /// Adding 2 switches to the hover version of the current icon, so indexes 0 and 1 are
        /// normal and 2 and 3 are hover.
        /// </summary>
        private void Split_butt_MouseEnter(object sender, EventArgs e)
        {
            Split_butt.ImageIndex += 2;
        }

        private void Split_butt_MouseLeave(object sender, EventArgs e)
        {
            // The subtraction happens only above 1, so the index never goes negative when a click
            // has already reset it to 0 or 1 while the pointer was over the button.
            if (Split_butt.ImageIndex > 1)
            {
                Split_butt.ImageIndex -= 2;
            }
        }

        /// <summary>
        /// Same hover shift for the InfoTable toggle.
        /// </summary>
        private void SplitterInfo_MouseEnter(object sender, EventArgs e)
        {
            SplitterInfo.ImageIndex += 2;
        }

        private void SplitterInfo_MouseLeave(object sender, EventArgs e)
        {
            // Same guard as for Split_butt.
            if (SplitterInfo.ImageIndex > 1)
            {
                SplitterInfo.ImageIndex -= 2;
            }
        }

        /// <summary>
        /// Rows whose second cell is an empty string cannot stay selected. Any selection of such a
        /// row is cleared as soon as its state changes.
        /// </summary>
        private void Info_data_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            DataGridViewRow dataGridViewRow1 = e.Row;

            if (dataGridViewRow1.Cells[1].Value.ToString() == "")
            {
                dataGridViewRow1.Selected = false;
            }
        }

        /// <summary>
        /// Makes one area caption bold at a time. last_bold holds the code of the current area: 0
        /// tree, 1 params, 2 image, 3 info, 4 tab control. The previous area's label is set back to
        /// regular, then the new one is set bold. For example, going from 0 to 2 makes lab_kat
        /// regular, makes lab_img bold and stores 2. Code 4 has no label, so it only clears the
        /// previous one; TabBold reads it instead.
        /// </summary>
        public void SetBoldCaption(int new_bold)
        {
            
            if (new_bold != last_bold)
            {
                try
                {
                    /*
                    * 0 - tree
                    * 1 - vars
                    * 2 - img
                    * 3 - info
                    * 4 - tab control
                    */

                    
                    if (last_bold == 0 && lab_kat.Font.Bold == true)
                    {
                        // Both states use GenericSansSerif at 8.25 points, whatever font the label
                        // had from the designer.
                        lab_kat.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
                    }
                    if (last_bold == 1 && lab_par.Font.Bold == true)
                    {
                        lab_par.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
                    }
                    if (last_bold == 2 && lab_img.Font.Bold == true)
                    {
                        lab_img.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
                    }
                    if (last_bold == 3 && lab_inf.Font.Bold == true)
                    {
                        lab_inf.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
                    }

                    if (new_bold == 0 && lab_kat.Font.Bold == false)
                    {
                        lab_kat.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Bold);
                    }
                    else if (new_bold == 1 && lab_par.Font.Bold == false)
                    {
                        lab_par.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Bold);
                    }
                    else if (new_bold == 2 && lab_img.Font.Bold == false)
                    {
                        lab_img.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Bold);
                    }
                    else if (new_bold == 3 && lab_inf.Font.Bold == false)
                    {
                        lab_inf.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Bold);
                    }
                    
                }
                finally
                {
                    // Because this is in finally, last_bold is updated even if creating a font
                    // throws, so the next call starts from the new area.
                    last_bold = new_bold;
                }
            }
        }

        /// <summary>
        /// Returns bold only for a tab whose text is exactly "Notes", using a case-sensitive
        /// comparison. All other tabs are regular.
        /// </summary>
        private FontStyle HasNotification(string tabText)
        {
            if (!tabText.Equals("Notes"))
                return FontStyle.Regular;

            return FontStyle.Bold;
        }

        /// <summary>
        /// Order matters here: TabBold runs while last_bold still holds the previous area, so the
        /// selected tab is drawn bold only if the tab control was already the active area.
        /// SetBoldCaption(4) then makes the tab control the active area and clears the previous
        /// label.
        /// </summary>
        private void TabControlOnDrawItem(object sender, DrawItemEventArgs e)
        {
            TabBold(e.Index);

            SetBoldCaption(4);
        }

        /// <summary>
        /// Draws the caption of one tab on a Graphics object taken from tabControl1 rather than
        /// from the event. The selected tab is drawn bold and black on a white fill when last_bold
        /// is 4. Every other tab, and the selected one while another area is active, is drawn in
        /// regular dark gray. The text is centered both ways inside GetTabRect.
        /// </summary>
        private void TabBold(int index)
        {
            Brush the_sol;
            TabPage tab = tabControl1.TabPages[index];
            Graphics g = tabControl1.CreateGraphics();
            Font tabFont;
            if (tabControl1.SelectedIndex == index && last_bold == 4)
            {
                the_sol = new SolidBrush(Color.Black);
                g.FillRectangle(Brushes.White, tab.Bounds);
                tabFont = new Font(tab.Font.FontFamily, 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            }
            else
            {
                the_sol = new SolidBrush(Color.DarkGray);
                tabFont = new Font(tab.Font.FontFamily, 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            }

            Rectangle paddedBounds = tabControl1.GetTabRect(index);

            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            // A copy of the centered format is passed, so strFormat itself is not handed to
            // DrawString.
            g.DrawString(tabControl1.TabPages[index].Text, tabFont, the_sol, paddedBounds, new StringFormat(strFormat));
        }

        /// <summary>
        /// Pressing the mouse in an area makes its caption bold: the tree is code 0 here, and
        /// params, image and info use 1, 2 and 3 below.
        /// </summary>
        private void TreeViewGroups_MouseDown(object sender, MouseEventArgs e)
        {
            SetBoldCaption(0);
        }

        [Browsable(true)]
        private void ParamsPanel_MouseDown(object sender, MouseEventArgs e)
        {
            SetBoldCaption(1);
        }

        private void ListViewPic_MouseDown(object sender, MouseEventArgs e)
        {
            SetBoldCaption(2);
        }

        private void Info_data_MouseDown(object sender, MouseEventArgs e)
        {
            SetBoldCaption(3);
        }

        /// <summary>
        /// An alternative caption painter that uses the event's own Graphics and bounds. Every tab
        /// is drawn in black at the control's font size, with bold only for "Notes". Like
        /// TabControlOnDrawItem, it then makes the tab control the active area.
        /// </summary>
        private void TabControl_DrawCaption(object sender, DrawItemEventArgs e)
        {
            TabControl tb = (TabControl)sender;
            string tabText = tb.TabPages[e.Index].Text;

            e.Graphics.DrawString(
                tabText,
                new Font(tb.Font.FontFamily, tb.Font.Size,
                HasNotification(tabText)),
                Brushes.Black,
                e.Bounds,
                new StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                }
            );

            SetBoldCaption(4);
        }

        /// <summary>
        /// Saves Globals settings, then the window size and location. When the form is maximized or
        /// minimized, RestoreBounds is stored so the normal-state geometry is what gets reopened.
        /// Each dimension is then raised to MinimumSize on its own. For example, a saved 300 x 500
        /// with a minimum of 600 x 400 becomes 600 x 500. Save persists the settings.
        /// </summary>
        private void InsertBLocks_FormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.Save_Settings();

            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.InsertBlocksSize = this.Size;
            }
            else
            {
                Properties.Settings.Default.InsertBlocksSize = this.RestoreBounds.Size;
            }

            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.InsertBlocksLocation = this.Location;
            }
            else
            {
                Properties.Settings.Default.InsertBlocksLocation = this.RestoreBounds.Location;
            }

            if (TelroVex.Properties.Settings.Default.InsertBlocksSize.Height < this.MinimumSize.Height)
            {
                TelroVex.Properties.Settings.Default.InsertBlocksSize = new System.Drawing.Size(TelroVex.Properties.Settings.Default.InsertBlocksSize.Width, this.MinimumSize.Height);
            }
            if (TelroVex.Properties.Settings.Default.InsertBlocksSize.Width < this.MinimumSize.Width)
            {
                TelroVex.Properties.Settings.Default.InsertBlocksSize = new System.Drawing.Size(this.MinimumSize.Width, TelroVex.Properties.Settings.Default.InsertBlocksSize.Height);
            }

            Properties.Settings.Default.Save();
        }

        private void BtnExit_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, so the settings are saved on this path too.
            this.Close();
        }

        /// <summary>
        /// Hides or shows the image row. The state is read from the height of ImagePanel row 2.
        /// Hiding stores the height of InfoTable row 0, sets that row to an absolute 41 pixels and
        /// sets the image row to an absolute 0. Showing switches both back to Percent, with the
        /// stored value and 100 respectively.
        /// </summary>
        private void Hide_pic_Click(object sender, EventArgs e)
        {
            InfoTable.SuspendLayout();
            if (ImagePanel.RowStyles[2].Height != 0)
            {
                last_pic_he = InfoTable.RowStyles[0].Height;
                InfoTable.RowStyles[0].SizeType = SizeType.Absolute;
                InfoTable.RowStyles[0].Height = 41;
                ImagePanel.RowStyles[2].SizeType = SizeType.Absolute;
                ImagePanel.RowStyles[2].Height = 0;
            }
            else
            {
                InfoTable.RowStyles[0].SizeType = SizeType.Percent;
                InfoTable.RowStyles[0].Height = last_pic_he;
                ImagePanel.RowStyles[2].SizeType = SizeType.Percent;
                ImagePanel.RowStyles[2].Height = 100;
            }
            InfoTable.ResumeLayout();
        }

        /// <summary>
        /// Collapses column 0 of rootPanel to an absolute 20 pixels or restores it to its stored
        /// percentage. The current SizeType decides which, instead of a flag. The stored width is
        /// kept in root_panel_col1, separate from the wi used by Splitter_but_Click.
        /// </summary>
        private void Show_pic_Click(object sender, EventArgs e)
        {
            rootPanel.SuspendLayout();
            if (rootPanel.ColumnStyles[0].SizeType == SizeType.Percent)
            {
                root_panel_col1 = rootPanel.ColumnStyles[0].Width;
                rootPanel.ColumnStyles[0].SizeType = SizeType.Absolute;
                rootPanel.ColumnStyles[0].Width = 20;
                splitContainer1.Panel1MinSize = 450;
            }
            else
            {
                rootPanel.ColumnStyles[0].SizeType = SizeType.Percent;
                rootPanel.ColumnStyles[0].Width = root_panel_col1;
                splitContainer1.Panel1MinSize = 750;
            }
            rootPanel.ResumeLayout();
        }

        /// <summary>
        /// Fills ListDevices with case-insensitive search results. It does nothing in the
        /// UGO_Replace and UGO_Add forms. It always switches to the search tab and clears the list
        /// first. Matching nodes are taken from Globals.xmlEquipment, sorted by display name and
        /// shown with a heart that reflects whether the name is in the favorites grid. Afterwards,
        /// the selection details and the insert buttons are updated to match the new list.
        /// </summary>
        private void edtFind_TextChanged(object sender, EventArgs e)
        {
            if (Form_type == "UGO_Replace" || Form_type == "UGO_Add")
                return;

            // Gray text is the placeholder, put in or cleared by focus changes, and not a real
            // query. This stops focus changes from refilling the list.
            if (edtFind.ForeColor != SystemColors.GrayText)
            {
                if (tabControl1.SelectedIndex != 0)
                {
                    tabControl1.SelectedIndex = 0;
                }

                ListDevices.Rows.Clear();

                try
                {
                    // Input is lowercased and apostrophes are removed because the query wraps the
                    // text in apostrophes as an XPath literal. For example, "Ab'C" becomes "abc".
                    string s1 = edtFind.Text.ToLower().Replace("'", "");
                    string question = "";

                    // "UGO" searches equipment elements, and any other form type that gets this
                    // far searches cable elements.
                    if (Form_type == "UGO")
                    {
                        // Each branch lowercases one attribute with translate, covering Latin and
                        // Cyrillic capitals, so both sides of contains are lowercase. The union
                        // returns each matching node once, even when several attributes match.
                        // Under XPath contains, empty input is found in every string, so an empty
                        // search lists every equipment element.
                        question = "//equipment[contains" +
                            "(translate(@article,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                             '\u0027' + s1 + '\u0027' + ") " +
                             "] | " +
                             "//equipment[contains" +
                            "(translate(@name,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                             '\u0027' + s1 + '\u0027' + ") " +
                             "] | " +
                             "//equipment[contains" +
                            "(translate(@tag,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'), " +
                             '\u0027' + s1 + '\u0027' + ") " +
                             "] | " +
                             "//equipment[contains" +
                            "(translate(@code,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                             '\u0027' + s1 + '\u0027' + ") " +
                             "]";
                    }
                    else
                    {
                        // The same pattern, applied to the description, grp, brand and code
                        // attributes of cable elements.
                        question = "//cable[contains" +
                            "(translate(@description,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                            '\u0027' + s1 + '\u0027' + ") " +
                            "] | " +
                            "//cable[contains" +
                            "(translate(@grp,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                            '\u0027' + s1 + '\u0027' + ") " +
                            "] | " +
                            "//cable[contains" +
                            "(translate(@brand,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                            '\u0027' + s1 + '\u0027' + ") " +
                            "] | " +
                            "//cable[contains" +
                            "(translate(@code,'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                            "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," +
                            '\u0027' + s1 + '\u0027' + ") " +
                            "]";
                    }

                    // list of good nodes
                    XmlNodeList good_list = Globals.xmlEquipment.SelectNodes(question);

                    // массив элементов, который будет отсортирован
                    List<Items_list_with_image> sortedList = new List<Items_list_with_image>();

                    // The display name is the tag attribute, or the name attribute when tag is
                    // empty. Nodes that end up with an empty name are not listed, and nodes with
                    // either of the two listed id values are skipped.
                    foreach (XmlNode node in good_list)
                    {
                        string cat = XmlUtils.GetAttributValue(node, "category", "");
                        string tag = XmlUtils.GetAttributValue(node, "tag", "");
                        if (tag == "")
                            tag = XmlUtils.GetAttributValue(node, "name", "");

                        if (XmlUtils.GetAttributValue(node, "id", "") == "2102449075" ||
                            XmlUtils.GetAttributValue(node, "id", "") == "2103938097")
                            continue;

                        // если имя в любом свойстве не пустое
                        if (tag != "")
                        {
                            // если в избранном существует элемент с таким тэгом
                            string iz;
                            Bitmap img;
                            // Favorite state is found by looking the display name up with IzIndex,
                            // the same lookup the click handler uses when removing, so the heart
                            // matches the favorites grid.
                            if (IzIndex(tag) >= 0)
                            {
                                img = TelroVex.Properties.Resources.fav_like;
                                iz = "like";
                            }
                            else
                            {
                                img = TelroVex.Properties.Resources.fav_unlike;
                                iz = "unlike";
                            }

                            // добавляем элемент в массив
                            sortedList.Add(new Items_list_with_image(tag, node, img, iz));
                        }
                    }

                    // сортировка массива по названию
                    IOrderedEnumerable<Items_list_with_image> listNameSort = from p in sortedList orderby p.name select p;

                    // заполнение таблицы отсортированными данными
                    foreach (Items_list_with_image ilist in listNameSort)
                    {
                        // The row uses the two-cell layout the click handler expects: name with
                        // its XmlNode in column 0, heart with its state string in column 1.
                        DataGridViewTextBoxCell tb2 = new DataGridViewTextBoxCell();
                        tb2.Value = ilist.name;
                        tb2.Tag = ilist.tag;
                        DataGridViewImageCell ic = new DataGridViewImageCell();
                        ic.Value = ilist.FavImage;
                        ic.Tag = ilist.FavState;
                        DataGridViewRow dr = new DataGridViewRow();
                        dr.Cells.AddRange(tb2, ic);

                        ListDevices.Rows.Add(dr);
                    }
                }
                finally
                {
                    // This runs in finally, so even when the query throws, the detail view is
                    // refreshed and the buttons follow the list. The insert and rotate buttons
                    // change only when the list's emptiness disagrees with their current state.
                    DeviceList_SelectionChanged(null, null);

                    // если в списке есть место выбора, то кнопки обозначения и поворота становятся активными
                    if (ListDevices.Rows.Count > 0 && BtnInsertBlock.Enabled == false)
                    {
                        BtnInsertBlock.Enabled = true;
                        BtnRotateInsertBlock.Enabled = true;
                    }
                    // если в списке нет место выбора, то кнопки обозначения и поворота становятся неактивными
                    else if (ListDevices.Rows.Count < 1 && BtnInsertBlock.Enabled == true)
                    {
                        BtnInsertBlock.Enabled = false;
                        BtnRotateInsertBlock.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the gray "Поиск" placeholder back when the box is left empty. The placeholder is
        /// recognized by text and colour together, so typing that same word in normal colour still
        /// counts as a search.
        /// </summary>
        private void edtFind_Leave(object sender, EventArgs e)
        {
            if (edtFind.Text == "")
            {
                // Gray first, so TextChanged sees the placeholder and does not search for it.
                edtFind.ForeColor = SystemColors.GrayText;
                edtFind.Text = "Поиск";
            }
        }

        private void edtFind_Enter(object sender, EventArgs e)
        {
            if (edtFind.Text == "Поиск" &&
                edtFind.ForeColor == SystemColors.GrayText)
            {
                // The text is cleared while still gray, so the resulting TextChanged is skipped.
                // Only then does the colour switch to normal for typing.
                edtFind.Text = "";
                edtFind.ForeColor = SystemColors.WindowText;
            }
        }
        
        /// <summary>
        /// Builds an MLeader with MText content inside the caller's transaction and appends it to
        /// btr. The caller must commit for it to persist. The leader runs from StartPoint to
        /// StartPoint plus (DeltaX, DeltaY) times Scale, with Z set to 0. The text sits 2·Scale
        /// further right, matching DoglegLength. For example, a start of (100, 50), a delta of (10,
        /// 5) and Scale 2 give a last vertex of (120, 60) and text at (124, 60). The return value
        /// is the new object's handle as a decimal string.
        /// </summary>
        public static string InsertLeaderAtPoint(BlockTableRecord btr, Transaction tr, Point3d StartPoint, double DeltaX, double DeltaY, double Scale, double TextHeight, string LineName, bool ShowFrame, bool ShowArrow, bool TextRight, ObjectId style)
        {
            // Драйвер AutoCAD
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The layer check uses the active document's database, so btr and tr are expected to
            // belong to that same database.
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            string handle = "";

            // The using block disposes only the managed wrapper, after the leader has been added
            // to the database and its handle read.
            using (MLeader MpLeader = new MLeader())
            {
                MpLeader.SetDatabaseDefaults();
                MpLeader.ContentType = ContentType.MTextContent;

                Autodesk.AutoCAD.DatabaseServices.MText mText = new Autodesk.AutoCAD.DatabaseServices.MText();
                mText.SetDatabaseDefaults();
                mText.Contents = LineName;
                mText.Location = new Point3d(StartPoint.X + 2 * Scale + DeltaX * Scale, StartPoint.Y + DeltaY * Scale, 0);
                // Colour index 256 is ByLayer, set here on the text and further down on the
                // leader.
                mText.ColorIndex = 256;


                MpLeader.MText = mText;

                MpLeader.TextHeight = TextHeight;

                // Without a style id, the text style stays at the database default set above.
                if (style != ObjectId.Null)
                {
                    MpLeader.TextStyleId = style;
                }

                MpLeader.Scale = Scale;

                MpLeader.EnableDogleg = true;
                MpLeader.EnableFrameText = ShowFrame;
                MpLeader.EnableLanding = true;
                MpLeader.LandingGap = 0.5;

                MpLeader.Scale = Scale;
                // The arrowhead is sized to the text height.
                MpLeader.ArrowSize = TextHeight;
                MpLeader.DoglegLength = 2 * Scale;

                if (ShowArrow == false)
                {
                    // When the "_NONE" lookup returns ObjectId.Null, the default arrowhead stays
                    // in place.
                    ObjectId objectId = GetArrowObjectId("_NONE");
                    if (objectId != ObjectId.Null)
                    {
                        MpLeader.ArrowSymbolId = objectId;
                    }
                }

                // A leader cluster is created first, and its index is used to add one line with
                // exactly two vertices.
                int LeaderIndex = MpLeader.AddLeader();
                MpLeader.AddLeaderLine(LeaderIndex);
                MpLeader.AddFirstVertex(LeaderIndex, new Point3d(StartPoint.X, StartPoint.Y, 0));
                MpLeader.AddLastVertex(LeaderIndex, new Point3d(StartPoint.X + DeltaX * Scale, StartPoint.Y + DeltaY * Scale, 0));

                if (TextRight == true)
                {
                    MpLeader.TextAlignmentType = TextAlignmentType.RightAlignment;
                }
                else
                {
                    MpLeader.TextAlignmentType = TextAlignmentType.LeftAlignment;
                }
                MpLeader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                // Text attaches at the middle for both left- and right-pointing leaders, so the
                // anchor does not depend on the leader's direction.
                MpLeader.SetTextAttachmentType(TextAttachmentType.AttachmentMiddle, LeaderDirectionType.LeftLeader);
                MpLeader.SetTextAttachmentType(TextAttachmentType.AttachmentMiddle, LeaderDirectionType.RightLeader);

                // The leader layer is read from the XML configuration through Globals.Const_Leads.
                // It is applied to the leader and the text only when CheckLayer returns true;
                // otherwise the database default layer stays.
                StructLayer layer = XmlUtils.GetLayerFromXML(Globals.Const_Leads);
                if (BaseUtils.CheckLayer(db, tr, layer.LayerName))
                {
                    MpLeader.Layer = layer.LayerName;
                    mText.Layer = layer.LayerName;
                }

                MpLeader.ColorIndex = 256;

                // The entity must be appended to btr before it is registered with the transaction.
                // Only after appending does it have a valid ObjectId and handle.
                btr.AppendEntity(MpLeader);

                tr.AddNewlyCreatedDBObject(MpLeader, true);

                ObjectId objectId2 = MpLeader.ObjectId;
                // Handle.Value is a 64-bit integer, so the returned string is its decimal form.
                handle = objectId2.Handle.Value.ToString();
            }
            return handle;
        }
    }
}
