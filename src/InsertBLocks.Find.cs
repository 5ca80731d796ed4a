/*
 * Searches the loaded equipment XML for elements with an attribute containing the text in the find
 * box, ignoring case, and fills the device grid with the matches sorted by name, each with a
 * favourite marker. The form mode decides whether equipment elements (article, short_name,
 * full_name, tag) or cable elements (description, grp, brand, code) are searched. The typed text
 * is quoted as an XPath string literal before it goes into the query. Once the grid is rebuilt,
 * the selection handler runs so controls that depend on it match the new rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    public partial class InsertBLocks : Form
    {
        /// <summary>
        /// XPath 1.0 strings have no escape character, so this picks quotes the value lacks, or
        /// splits it with concat when it has both kinds. For a'b"c it returns
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private void BtnFind_Click(object sender, EventArgs e)
        {
            // Returns before the grid is cleared, so the Find button leaves the current rows
            // untouched in this mode.
            if (Form_type == "UGO_Replace")
            {
                return;
            }
            ListDevices.Rows.Clear();
            try
            {
                // The query lowercases attributes with translate, which maps only Latin A–Z and
                // Cyrillic uppercase letters, so the search text is lowercased here to match.
                string find = edtFind.Text.ToLower();
                string find_literal = XPathLiteral(find);
                string filter_param;
                // Any mode other than these two searches cable elements instead.
                if (Form_type == "UGO" || Form_type == "UGO_Add")
                {
                    // The four matches are joined with XPath union, so an element that matches
                    // several attributes is returned once. An empty search matches every element,
                    // because contains with an empty second string is true.
                    filter_param = "//equipment[contains(translate(@article, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', 'abcdefghijklmnopqrstuvwxyz" +
                                "абвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")] | //equipment[contains(translate(@short_name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                                " 'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")] | //equipment[contains(translate(@full_name, 'ABCDEFGHIJKLMNOPQRSTU" +
                                "VWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', " +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")] | //equipment[contains(translate(@tag, 'ABCDEFG" +
                                "HIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', " +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")]";
                }
                else
                {
                    filter_param = "//cable[contains(translate(@description, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', " +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")] | //cable[contains(" +
                                "translate(@grp, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', " +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")] | " +
                                "//cable[contains(translate(@brand, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ', " +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя'"+")," +
                                find_literal + ")] | " +
                                "//cable[contains(translate(@code, 'ABCDEFGHIJKLMNOPQRSTUVWXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ'," +
                                "'abcdefghijklmnopqrstuvwxyzабвгдеёжзийклмнопрстуфхцчшщъыьэюя')," + find_literal + ")]";
                }
                XmlNodeList snodes = Globals.xmlEquipment.SelectNodes(filter_param);

                List<Items_list_with_image> UnsortedList = new List<Items_list_with_image>();
                foreach (XmlNode node in snodes)
                {
                    // Read but not used further in this method.
                    string el_category = XmlUtils.GetAttributValue(node, "category", "");
                    // The tag attribute is the display name, with name as the fallback. Elements
                    // that have neither are dropped at the check below.
                    string name = XmlUtils.GetAttributValue(node, "tag", "");
                    if (name == "")
                    {
                        name = XmlUtils.GetAttributValue(node, "name", "");
                    }

                    // Elements with these two id values are left out of the results.
                    if (XmlUtils.GetAttributValue(node, "id", "") == "2102449075" ||
                        XmlUtils.GetAttributValue(node, "id", "") == "2103938097")
                    {
                        continue;
                    }
                    if (name != "")
                    {
                        string iz_name;
                        Bitmap iz_Image;
                        // A non-negative IzIndex result marks the item as a favourite. The state
                        // string is stored next to the image so code can read it without comparing
                        // bitmaps.
                        if (IzIndex(name) >= 0)
                        {
                            iz_Image = Properties.Resources.fav_like;
                            iz_name = "like";
                        }
                        else
                        {
                            iz_Image = Properties.Resources.fav_unlike;
                            iz_name = "unlike";
                        }
                        UnsortedList.Add(new Items_list_with_image(name, node, iz_Image, iz_name));
                    }
                }

                // Sorts by the display name with the default string comparison. Items with equal
                // names keep their document order.
                var SortedList = UnsortedList.OrderBy(p => p.name);
                foreach (Items_list_with_image item in SortedList)
                {
                    DataGridViewTextBoxCell txtCell = new DataGridViewTextBoxCell();
                    txtCell.Value = item.name;
                    // The text cell Tag holds the item's tag value, and the image cell Tag holds
                    // the like or unlike state.
                    txtCell.Tag = item.tag;

                    DataGridViewImageCell imgCell = new DataGridViewImageCell();
                    imgCell.Value = item.FavImage;
                    imgCell.Tag = item.FavState;

                    DataGridViewRow row = new DataGridViewRow();
                    row.Cells.AddRange(new DataGridViewCell[] { txtCell, imgCell });

                    ListDevices.Rows.Add(row);
                }
            }
            finally
            {
                // Runs after success, after an empty result and after an exception, so dependent
                // controls always refresh. Any exception still propagates, because there is no
                // catch.
                DeviceList_SelectionChanged(null, null);
            }
        }
    }
}
