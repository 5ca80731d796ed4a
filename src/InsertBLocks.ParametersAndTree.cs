/*
 * Builds the parameter rows and property-grid entries for a chosen catalog item, and fills the
 * category tree and device list of the insertion form. ShowParameters reads the item's "params"
 * and "props" XML and branches on product_type. Each field it creates goes both into myProperties
 * as a CustomProperty and into Table_params through addParametrs. For UGO items, values stored on
 * the product named by old_product_handle and per-id entries in the settings XML can replace
 * catalog defaults. BuildTreeCategories and AddChildNodes turn a Tree_List XML into TreeView nodes
 * keyed by a comma-wrapped category list, with the source XmlNode kept in Tag.
 * TreeViewGroups_AfterSelect uses that key to filter equipment or cables into ListDevices, and the
 * expand and collapse handlers write the node state back into the same XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using adWindows = Autodesk.Windows;
using Ap = Autodesk.AutoCAD.ApplicationServices.Application;
using AcCui = Autodesk.AutoCAD.Customization;
using Microsoft.VisualBasic;



namespace TelroVex
{
    public partial class InsertBLocks : System.Windows.Forms.Form
    {

        /// <summary>
        /// Returns true except when a UGO item has no position_name default; every other branch
        /// returns true, even when it adds nothing. Properties are appended to myProperties, which
        /// is not cleared here. The try/finally means every exit, including the early returns of
        /// the non-UGO branches and any exception, ends by adding one trailing AutoSize row to
        /// Table_params.
        /// </summary>
        private bool ShowParameters(XmlNode Data)
        {
            XmlNode xtemp;
            bool bRet = true;

            // An item whose params lack a product_type entry is handled as "UGO". The lookup needs
            // Data to have a "params" child.
            string product_type = "UGO";
            if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']") != null)
            {
                product_type = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']"), "default_value", "");
            }

            // Rows are rebuilt from zero on each call; addParametrs grows the table again, and the
            // finally block adds the closing row.
            Table_params.RowCount = 0;

            // One variable is reused for every property object; each instance is added to
            // myProperties before the next is built.
            CustomProperty objProp;
            String mounting_height = null;
            String mounting_angle = null;
            String cabling_height = null;
            String position_name = null;
            String position_number = null;
            String position_type = null;

            try
            {
                // Every product_type starting with "riser" takes this branch, and the two flags
                // below decide which label fields appear.
                if (product_type.StartsWith("riser"))
                {
                    String text_top = "";
                    String text_bottom = "";
                    String height = "0";

                    // Plain "riser", "riser_to_top_to_bot" and "riser_from_top_to_bot" get both
                    // labels. Examples: "riser_from_bot" gets only the bottom label, and
                    // "riser_to_top" gets only the top one.
                    Boolean need_text_top = (product_type == "riser" || product_type == "riser_from_bot_to_top" || product_type == "riser_to_top" || product_type == "riser_from_top_to_bot" ||
                                            product_type == "riser_from_top" || product_type == "riser_to_top_to_bot");
                    Boolean need_text_bottom = (product_type == "riser" || product_type == "riser_from_bot" || product_type == "riser_from_bot_to_top" ||
                                            product_type == "riser_to_bot" || product_type == "riser_from_top_to_bot" || product_type == "riser_to_top_to_bot");

                    if (need_text_top)
                    {
                        objProp = new CustomProperty("text_top", "Свойства", "Текст верхней выноски", "", text_top, typeof(string), false, true);
                        myProperties.Add(objProp);
                        addParametrs("Текст верхней выноски", text_top, "text_top", "Text", "Text");
                    }

                    if (need_text_bottom)
                    {
                        objProp = new CustomProperty("text_bottom", "Свойства", "Текст нижней выноски", "", text_bottom, typeof(string), false, true);
                        myProperties.Add(objProp);
                        addParametrs("Текст нижней выноски", text_bottom, "text_bottom", "Text", "Text");
                    }

                    // The height starts at "0". Replace('.', ',') gives the comma decimal form for
                    // both the grid and the row, and FloatTypeConverter handles grid editing.
                    objProp = new CustomProperty("height", "Монтаж", "Высота стояка от нулевой точки, м", "", height.Replace('.', ','), typeof(string), false, true, new FloatTypeConverter());
                    myProperties.Add(objProp);
                    addParametrs("Высота стояка от нулевой точки, м", height.Replace('.', ','), "height", "Float", "Text");

                    // The riser names offered below are this prefix followed by a number.
                    String riser_prefix = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']"), "default_value", "");

                    // The next free number is the largest RiserNumber plus one. For example,
                    // existing numbers 1 and 3 give 4, and an empty RiserList gives 1.
                    int riser_number = 0;
                    foreach (RiserRecord rr in Globals.RiserList)
                    {
                        if (rr.RiserNumber > riser_number) riser_number = rr.RiserNumber;
                    }
                    riser_number++;

                    // Every number from 1 up to that value is offered, used ones included. With 4
                    // the choices are prefix1 through prefix4.
                    List < CItemWithValue > position_names = new List<CItemWithValue>();
                    for (int i = 1; i <= riser_number; i++)
                    {
                        position_names.Add(new CItemWithValue(riser_prefix + i.ToString(), riser_prefix, i.ToString()));
                    }

                    // The list always has at least one entry here, so the default is prefix+"1".
                    object defaultValue = null;
                    if (position_names.Count > 0)
                    {
                        defaultValue = position_names[0];
                    }

                    // The grid shows riser_name as a drop-down whose choices come from
                    // ObjectStringConverter over position_names. The table row gets the default's
                    // text.
                    objProp = new CustomProperty("riser_name", "Свойства", "Позиционное обозначение", "", defaultValue, typeof(CItemWithValue), false, true, new ObjectStringConverter(position_names));
                    myProperties.Add(objProp);
                    addParametrs("Позиционное обозначение", defaultValue.ToString(), "riser_name", "Text", "Text");

                    // Returning here skips all the UGO handling; the finally block still adds the
                    // trailing row.
                    return bRet;
                }


                // A break always gets both label fields, plus a length and a position name.
                if (product_type == "break")
                {
                    String text_top = "";
                    String text_bottom = "";

                    objProp = new CustomProperty("text_top", "Свойства", "Текст верхней выноски", "", text_top, typeof(string), false, true);
                    myProperties.Add(objProp);
                    addParametrs("Текст верхней выноски", text_top, "text_top", "Text", "Text");

                    objProp = new CustomProperty("text_bottom", "Свойства", "Текст нижней выноски", "", text_bottom, typeof(string), false, true);
                    myProperties.Add(objProp);
                    addParametrs("Текст нижней выноски", text_bottom, "text_bottom", "Text", "Text");

                    String break_prefix = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']"), "default_value", "");

                    // As for risers, break_number ends as the highest BreakNumber in BreakList
                    // plus one.
                    int break_number = 0;
                    foreach (BreakRecord rr in Globals.BreakList)
                    {
                        if (rr.BreakNumber > break_number) break_number = rr.BreakNumber;
                    }
                    break_number++;

                    List<CItemWithValue> position_names = new List<CItemWithValue>();
                    // The loop stops at the first number whose name occurs at most once in
                    // BreakList, so the list holds at most one entry. For example, with names P1,
                    // P1 and P2 and prefix "P", P1 is skipped and P2 is offered.
                    for (int i = 1; i <= break_number; i++)
                    {
                        int count = (from ent in Globals.BreakList where ent.BreakName == break_prefix + i.ToString() select ent).Count<BreakRecord>();
                        if(count <= 1)
                        {
                            position_names.Add(new CItemWithValue(break_prefix + i.ToString(), break_prefix, i.ToString()));
                            break;

                        }
                    }

                    object defaultValue = null;
                    if (position_names.Count > 0)
                    {
                        defaultValue = position_names[0];
                    }

                    // When a record already carries the chosen name, its stored length is reused
                    // below.
                    var BreakValue = Globals.BreakList.Find(item => item.BreakName == defaultValue.ToString());

                    String break_length = "0";
                    if(BreakValue != null)
                    {
                        break_length = BreakValue.BreakLength;
                    }
                    // A reused length other than "0" makes both the grid property and the table
                    // row read-only. Otherwise the length is an editable Int starting at "0". For
                    // example, a matching record with length "12" shows a fixed 12.
                    objProp = new CustomProperty("break_length", "Свойства", "Длина разрыва, м", "", break_length, typeof(int), break_length != "0", true);
                    myProperties.Add(objProp);
                    string PropType = "Int";
                    if(break_length != "0")
                        PropType = "ReadOnly";
                    addParametrs("Длина разрыва, м", break_length, "break_length", PropType, "Text");

                    // The grid drop-down for break_name offers only the single name picked above.
                    objProp = new CustomProperty("break_name", "Свойства", "Позиционное обозначение", "", defaultValue, typeof(CItemWithValue), false, true, new ObjectStringConverter(position_names));
                    myProperties.Add(objProp);
                    addParametrs("Позиционное обозначение", defaultValue.ToString(), "break_name", "Text", "Text");

                    return bRet;
                }


                if (product_type == "joint")
                {

                    // For a joint, the position name is the default_value of the position_name
                    // param. Without that param the branch returns true and adds no rows.
                    position_name = null;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        position_name = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (position_name == null) return bRet;

                    string acronym = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_type']"), "default_value", "");
                    // Here the designation is read-only in the grid and shown as a "ReadOnly" row.
                    objProp = new CustomProperty("acronym", "Свойства", "Обозначение", "", position_name, typeof(string), true, true);
                    myProperties.Add(objProp);
                    addParametrs("Обозначение", position_name, "acronym", "ReadOnly", "Text");

                    // UnitUtils.GetUniqueUnitNumber supplies the starting position number for this
                    // name. The user can edit it as an Int.
                    String def_position_number = UnitUtils.GetUniqueUnitNumber(position_name);
                    objProp = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", def_position_number, typeof(int), false, true, new IntTypeConverter());
                    myProperties.Add(objProp);
                    addParametrs("Позиционный номер", def_position_number, "position_number", "Int", "Text");

                    return bRet;
                }


                if (product_type == "case")
                {

                    // The case branch reads the position name the same way as the joint branch and
                    // also returns early when it is missing.
                    position_name = null;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        position_name = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (position_name == null) return bRet;

                    // The designation is read-only in the grid, but its table row uses type
                    // "Text".
                    objProp = new CustomProperty("acronym", "Свойства", "Обозначение", "", position_name, typeof(string), true, true);
                    myProperties.Add(objProp);
                    addParametrs("Обозначение", position_name, "acronym", "Text", "Text");

                    // The starting number comes from UtilsBox.GetUniqueBoxNumber, which is called
                    // once for the grid and once for the row.
                    objProp = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", UtilsBox.GetUniqueBoxNumber(position_name), typeof(int), false, true, new IntTypeConverter());
                    myProperties.Add(objProp);
                    addParametrs("Позиционный номер", UtilsBox.GetUniqueBoxNumber(position_name), "position_number", "Int", "Text");

                    return bRet;
                }

                if (product_type == "cabinet")
                {

                    // The cabinet branch matches the case branch except that its number comes from
                    // UnitUtils.GetUniqueUnitNumber.
                    position_name = null; ;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        position_name = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (position_name == null) return bRet;

                    objProp = new CustomProperty("acronym", "Свойства", "Обозначение", "", position_name, typeof(string), true, true);
                    myProperties.Add(objProp);
                    addParametrs("Обозначение", position_name, "acronym", "Text", "Text");

                    objProp = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", UnitUtils.GetUniqueUnitNumber(position_name), typeof(int), false, true, new IntTypeConverter());
                    myProperties.Add(objProp);
                    addParametrs("Позиционный номер", UnitUtils.GetUniqueUnitNumber(position_name), "position_number", "Int", "Text");

                    return bRet;
                }

                if (product_type == "UGO")
                {

                    // The item's id attribute selects its entry under settings_UGO, whose mounting
                    // and cabling heights take priority below.
                    string UGO_Id = XmlUtils.GetAttributValue(Data, "id", "");

                    bool save_position_number = false;


                    // When old_product_handle is set, the stored XmlContent of that product in
                    // Globals.UgoList is loaded. Its non-empty attributes then replace catalog
                    // defaults for height, angle, position and zone. For a new insertion nothing
                    // is loaded.
                    XmlDocument xDocument = new XmlDocument();
                    if (InsertBLocks.old_product_handle != "")
                    {
                        UgoRecord UgoValue = Globals.UgoList.Find(item => item.Handle == InsertBLocks.old_product_handle);
                        xDocument.LoadXml(UgoValue.XmlContent);

                    }


                    XmlNode Params = Data.SelectSingleNode("params");
                    if (Params != null)
                    {
                        // A mounting height field appears only when the catalog declares the param
                        // with a default_value.
                        xtemp = Params.SelectSingleNode("*[@name='mounting_height']");
                        if (xtemp != null)
                        {
                            if (xtemp.Attributes["default_value"] != null)
                            {
                                mounting_height = xtemp.Attributes["default_value"].Value.ToString();
                                // Precedence runs catalog default, then the saved product
                                // attribute if non-empty, then the settings_UGO entry for this id.
                                // The current value is passed as that lookup's fallback. For
                                // example, catalog "2.5", saved "3" and a settings value of "2.8"
                                // yield "2.8".
                                if (xDocument != null)
                                {
                                    string x_mounting_height = XmlUtils.GetAttributValue(xDocument.DocumentElement, "mounting_height");
                                    if (x_mounting_height != "")
                                    {
                                        mounting_height = x_mounting_height;
                                    }

                                }

                                if (Globals.xmlSettings.SelectSingleNode("//settings_UGO") != null && Globals.xmlSettings.SelectSingleNode("//settings_UGO").SelectSingleNode("*[@id='" + UGO_Id + "']") != null)
                                    mounting_height = XmlUtils.GetAttributValue(Globals.xmlSettings.SelectSingleNode("//settings_UGO").SelectSingleNode("*[@id='" + UGO_Id + "']"), "mounting_height", mounting_height);

                                // The grid gets the dot form and the table row gets the comma form
                                // of the same value. For example, "2,5" appears as "2.5" in the
                                // grid and "2,5" in the row.
                                objProp = new CustomProperty("mounting_height", "Монтаж", "Высота установки, м", "", mounting_height.Replace(',', '.'), typeof(string), false, true, new FloatTypeConverter());
                                myProperties.Add(objProp);
                                addParametrs("Высота установки, м", mounting_height.Replace('.', ','), "mounting_height", "Float", "Text");
                            }
                        }

                        xtemp = Params.SelectSingleNode("*[@name='mounting_angle']");
                        if (xtemp != null)
                        {
                            if (xtemp.Attributes["default_value"] != null)
                            {
                                // The mounting angle can be replaced only by the saved product
                                // value; settings_UGO is not consulted for it.
                                mounting_angle = xtemp.Attributes["default_value"].Value.ToString();

                                if (xDocument != null)
                                {
                                    string x_mounting_angle = XmlUtils.GetAttributValue(xDocument.DocumentElement, "mounting_angle");
                                    if (x_mounting_angle != "")
                                    {
                                        mounting_angle = x_mounting_angle;
                                    }

                                }

                                objProp = new CustomProperty("mounting_angle", "Монтаж", "Угол наклона", "", mounting_angle.Replace(',', '.'), typeof(string), false, true, new FloatTypeConverter());
                                myProperties.Add(objProp);
                                addParametrs("Угол наклона", mounting_angle.Replace('.', ','), "mounting_angle", "Float", "Text");
                            }
                        }

                        xtemp = Params.SelectSingleNode("*[@name='control_zone']");
                        if (xtemp != null)
                        {
                            if (xtemp.Attributes["default_value"] != null)
                            {
                                string control_zone = xtemp.Attributes["default_value"].Value.ToString();

                                // Only the exact string "true" adds the empty zkps text field. Its
                                // value is not restored from the saved product.
                                if (control_zone == "true")
                                {
                                    objProp = new CustomProperty("zkps", "Монтаж", "ЗКСПС", "", "", typeof(string), false, true);
                                    myProperties.Add(objProp);
                                    addParametrs("ЗКСПС", "", "zkps", "Text", "Text");
                                }
                            }
                        }


                        xtemp = Params.SelectSingleNode("*[@name='cabling_height']");
                        if (xtemp != null)
                        {
                            if (xtemp.Attributes["default_value"] != null)
                            {
                                // The cabling height follows the same precedence as the mounting
                                // height, but the grid and the row both get the comma form.
                                cabling_height = xtemp.Attributes["default_value"].Value.ToString();

                                if (xDocument != null)
                                {
                                    string x_cabling_height = XmlUtils.GetAttributValue(xDocument.DocumentElement, "cabling_height");
                                    if (x_cabling_height != "")
                                    {
                                        cabling_height = x_cabling_height;
                                    }

                                }

                                if (Globals.xmlSettings.SelectSingleNode("//settings_UGO") != null && Globals.xmlSettings.SelectSingleNode("//settings_UGO").SelectSingleNode("*[@id='" + UGO_Id + "']") != null)
                                    cabling_height = XmlUtils.GetAttributValue(Globals.xmlSettings.SelectSingleNode("//settings_UGO").SelectSingleNode("*[@id='" + UGO_Id + "']"), "cabling_height", cabling_height);

                                objProp = new CustomProperty("cabling_height", "Монтаж", "Высота прокладки кабеля, м", "", cabling_height.Replace('.', ','), typeof(string), false, true, new FloatTypeConverter());
                                myProperties.Add(objProp);
                                addParametrs("Высота прокладки кабеля, м", cabling_height.Replace('.', ','), "cabling_height", "Float", "Text");
                            }
                        }


                        // Only the position name is captured here; the designation and number
                        // fields are built after the params block.
                        xtemp = Params.SelectSingleNode("*[@name='position_name']");
                        if (xtemp != null)
                        {
                            if (xtemp.Attributes["default_value"] != null)
                            {
                                position_name = xtemp.Attributes["default_value"].Value.ToString();
                            }
                        }

                    }

                    save_position_number = (position_type != null);

                    // With a position name, the designation and number fields are built. Without
                    // one, the method reports false, but the detection zone is still processed.
                    if (position_name != null)
                    {
                        // The acronym is the position_type default_value and is passed to
                        // GetUniquePosition together with the name.
                        string acronym = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_type']"), "default_value", "");
                        if (xDocument != null)
                        {
                            string x_position_name = XmlUtils.GetAttributValue(xDocument.DocumentElement, "position_name");
                            if (x_position_name != "")
                            {
                                // The saved acronym inside the saved position_name is swapped for
                                // the catalog's name. For example, saved name "BK1" with saved
                                // acronym "BK" and catalog name "HL" gives "HL1".
                                position_name = x_position_name.Replace(XmlUtils.GetAttributValue(xDocument.DocumentElement, "acronym"), position_name);
                            }

                        }

                        objProp = new CustomProperty("acronym", "Свойства", "Обозначение", "", position_name, typeof(string), true, true);
                        myProperties.Add(objProp);
                        addParametrs("Обозначение", position_name, "acronym", "Text", "Text");



                        // int.Parse needs plain integer text from GetUniquePosition or from the
                        // saved attribute. Other text raises FormatException out of the method,
                        // after the finally block adds its row. A saved non-empty position_number
                        // replaces the generated one.
                        int def_position_number = int.Parse(UgoUtils.GetUniquePosition(position_name, acronym));
                        if (xDocument != null)
                        {
                            string x_position_number = XmlUtils.GetAttributValue(xDocument.DocumentElement, "position_number");
                            if (x_position_number != "")
                            {
                                def_position_number = int.Parse(x_position_number);
                            }

                        }

                        objProp = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", def_position_number, typeof(int), false, true, new IntTypeConverter());
                        myProperties.Add(objProp);
                        addParametrs("Позиционный номер", def_position_number.ToString(), "position_number", "Int", "Text");


                    }
                    else
                    {
                        bRet = false;
                    }


                    // A saved zone type is used only to preselect a matching entry from the zones
                    // built below.
                    String saved_zone_type = "";
                    if (xDocument != null)
                    {
                        string x_zone_type = XmlUtils.GetAttributValue(xDocument.DocumentElement, "zone_type");
                        if (x_zone_type != "")
                        {
                            saved_zone_type = x_zone_type;
                        }

                    }

                    // zones is a form-level list shared by the grid converter and the combo row.
                    // It is emptied on every call so it only holds this item's zones.
                    zones.Clear();
                    // The detector kinds are the "props" children whose var attribute is
                    // '@control_type'. This lookup needs Data to have a "props" child.
                    XmlNodeList control_list = Data.SelectSingleNode("props").SelectNodes("*[@var='@control_type']");
                    string detect_zone;
                    detect_zone = "";
                    if (Data.SelectSingleNode("props").SelectSingleNode("*[@name='Зона обнаружения']") != null)
                    {
                        detect_zone = Data.SelectSingleNode("props").SelectSingleNode("*[@name='Зона обнаружения']").InnerText;
                    }

                    // Zone choices are built only when the props entry named "Зона обнаружения"
                    // has the exact text "Точечная". Any other value leaves zones empty.
                    if (detect_zone == "Точечная")
                    {
                        foreach (XmlNode node_xml in control_list)
                        {
                            string ztype;
                            ztype = "";
                            // The three "…дифференциальный"/"Максимальный" kinds map to
                            // "Тепловой", "Дымовой" maps to itself, and "Комбинированный" adds
                            // both. For example, [Максимальный, Комбинированный] yields [Тепловой,
                            // Дымовой].
                            if (node_xml.InnerText == "Максимально-дифференциальный" || node_xml.InnerText == "Дифференциальный" || node_xml.InnerText == "Максимальный")
                            {
                                ztype = "Тепловой";
                            }
                            else if (node_xml.InnerText == "Дымовой")
                            {
                                ztype = "Дымовой";
                            }
                            else if (node_xml.InnerText == "Комбинированный")
                            {
                                ztype = "Тепловой";
                                // The IndexOf guard adds an entry only when the list reports no
                                // equal item. It therefore removes duplicates as far as
                                // CItemWithValue equality allows.
                                if (zones.IndexOf(new CItemWithValue(ztype, "", ztype)) == -1)
                                {
                                    zones.Add(new CItemWithValue(ztype, "", ztype));
                                }
                                ztype = "Дымовой";
                            }

                            if (ztype != "")
                            {
                                if (zones.IndexOf(new CItemWithValue(ztype, "", ztype)) == -1)
                                {
                                    zones.Add(new CItemWithValue(ztype, "", ztype));
                                }
                            }
                        }
                    }


                    // The zone property exists only when at least one zone was found. It defaults
                    // to the first zone, or to the entry whose Text equals the saved zone type.
                    if (zones.Count > 0)
                    {
                        object defaultValue;
                        defaultValue = zones[0];
                        if (saved_zone_type != "")
                        {
                            foreach (CItemWithValue item in zones)
                            {
                                if (item.Text == saved_zone_type)
                                {
                                    defaultValue = item;
                                    break;
                                }
                            }
                        }
                        objProp = new CustomProperty("zone_type", "Монтаж", "Зона обнаружения", "", defaultValue, typeof(CItemWithValue), false, true, new ObjectStringConverter(zones));
                        myProperties.Add(objProp);
                        // The row is "ReadOnly" but is given the "Combo" layout and the zones
                        // list, so the choice is made from that list.
                        addParametrs("Зона обнаружения", defaultValue.ToString(), "zone_type", "ReadOnly", "Combo", zones);
                    }

                }
            }
            finally
            {
                // This runs on every exit, so Table_params always ends with one AutoSize row after
                // the rows added above.
                Table_params.RowCount++;
                Table_params.RowStyles.Add(
                new RowStyle(SizeType.AutoSize)
                );

            }
            return bRet;

        }

        /// <summary>
        /// Writes the node's current expansion state as "True" or "False" into the IsExpanded child
        /// of the XmlNode in its Tag. The tree builders read it back on the next rebuild. Tag must
        /// be an XmlNode or null, and nodes whose XML has no IsExpanded child are left alone.
        /// </summary>
        private void ExpandTreeNode(TreeViewEventArgs e)
        {
            TreeNode xx = e.Node;
            if (xx != null)
            {

                XmlNode xx2 = (XmlNode)xx.Tag;
                if (xx2 != null)
                {
                    XmlNode x_isExpanded = xx2.SelectSingleNode("IsExpanded");
                    if (x_isExpanded != null)
                    {

                        if (xx.IsExpanded == true)
                        {
                            x_isExpanded.InnerText = "True";
                        }
                        else
                        {
                            x_isExpanded.InnerText = "False";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// IsExpanded already reflects the new state when this event fires, so one helper serves
        /// both expanding and collapsing.
        /// </summary>
        private void TreeViewGroups_AfterExpand(object sender, TreeViewEventArgs e)
        {
            ExpandTreeNode(e);
        }

        private void TreeViewGroups_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            ExpandTreeNode(e);
        }

        /// <summary>
        /// Clears the tree, then adds one bold top-level node per EquipTreeXmlItem child of the
        /// first Tree_List element, with children added recursively. The document must contain a
        /// Tree_List element. BeginUpdate/EndUpdate in try/finally keeps redrawing suspended until
        /// the rebuild ends, even on an exception.
        /// </summary>
        private void BuildTreeCategories(TreeView tView, XmlDocument docXML)
        {
            tView.Nodes.Clear();

            tView.BeginUpdate();
            try
            {
                XmlElement rootElement = docXML.DocumentElement;
                XmlNodeList nodeList;

                //выбрать все ноды с именем Tree_List
                nodeList = rootElement.SelectNodes("//Tree_List");

                XmlNodeList childnodelist = nodeList[0].ChildNodes;

                //вывести их в цикле
                foreach (XmlNode node in childnodelist)
                {
                    string node_name = "";
                    string node_cat = "";

                    if (node.Name == "EquipTreeXmlItem")
                    {
                        XmlNode xtemp = node.SelectSingleNode("Name");
                        if (xtemp != null)
                        {
                            node_name = xtemp.InnerText;
                        }

                        xtemp = node.SelectSingleNode("category");
                        if (xtemp != null)
                        {
                            // The node key wraps every category in commas, e.g. children "10" and
                            // "12" give ",10,12,". AfterSelect looks for ","+cat+",", so category
                            // "1" does not match "10". A node with no category element gets an
                            // empty key.
                            node_cat = ",";
                            foreach (XmlNode al in xtemp.ChildNodes)
                            {
                                node_cat += (al.InnerText + ",");
                            }


                        }

                        // Добавление в дерево новой ноды
                        TreeNode newNode = tView.Nodes.Add(node_cat, node_name);
                        // Unlike child nodes, top-level nodes skip the type and emptiness checks
                        // and are always added bold with image 1.
                        newNode.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                        newNode.Tag = node;
                        newNode.ImageIndex = 1;
                        newNode.SelectedImageIndex = 1;

                        // Each top-level item must have an Items child, because its child count is
                        // read directly.
                        XmlNode node_items = node.SelectSingleNode("Items");
                        if (node_items.ChildNodes.Count > 0)
                        {
                            AddChildNodes(node_items, newNode);
                        }

                        // The saved "True" state is applied only after the children exist, so
                        // expanding shows them.
                        XmlNode x_isExpanded = node.SelectSingleNode("IsExpanded");
                        if (x_isExpanded != null)
                        {
                            string str_isExpanded = x_isExpanded.InnerText;
                            if (str_isExpanded == "True")
                            {
                                newNode.Expand();
                            }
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
        /// Adds the children of one Items node under TreeNodeAct and recurses into each added
        /// child. A node that is filtered out takes its whole subtree with it, because recursion
        /// happens only for added nodes.
        /// </summary>
        private void AddChildNodes(XmlNode nodeact, TreeNode TreeNodeAct)
        {
            if (nodeact == null) return;

            if (nodeact.HasChildNodes)
            {
                foreach (XmlNode tagNode in nodeact.ChildNodes)   // ChildNodes – свойство, возвращающее список дочерних узлов, расположенных на 
                {

                    string node_name = "";
                    string node_cat = "";

                    string type_node = "";
                    if (tagNode.SelectSingleNode("Type") != null)
                    {
                        type_node = tagNode.SelectSingleNode("Type").InnerText;
                    }


                    // A node passes when its Type equals Form_type or it has no Type. In "UGO_Add"
                    // mode every type passes.
                    if (type_node == Form_type || type_node == "" || Form_type == "UGO_Add")
                    {

                        XmlNode xtemp = tagNode.SelectSingleNode("Name");
                        if (xtemp != null)
                        {
                            node_name = xtemp.InnerText;
                        }

                        xtemp = tagNode.SelectSingleNode("category");
                        if (xtemp != null)
                        {
                            node_cat = ",";
                            foreach (XmlNode al in xtemp.ChildNodes)
                            {
                                node_cat += (al.InnerText + ",");
                            }


                        }
                        XmlNode node_items = tagNode.SelectSingleNode("Items");

                        //определить  node не пустой
                        bool empty = true;
                        // Splitting ",10,12," gives "", "10", "12", "", so the empty category is
                        // queried too. The node counts as non-empty when any piece matches an
                        // element of equipment_list (UGO forms) or cable_list (other forms) by its
                        // category attribute. A node without categories is therefore kept only if
                        // some element has category="".
                        foreach (string cat in node_cat.Split(','))  // Разделитель
                        {
                            if (Form_type == "UGO" || Form_type == "UGO_Add")
                            {
                                if (Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode("*[@category='" + cat + "']") != null)
                                {
                                    empty = false;
                                }

                            }
                            else
                            {
                                if (Globals.xmlEquipment.SelectSingleNode("//cable_list").SelectSingleNode("*[@category='" + cat + "']") != null)
                                {
                                    empty = false;
                                }
                            }
                        }

                        // A node also needs a non-empty Name to be added.
                        if (node_name != "" && empty ==false)
                        {
                            // Добавление в дерево новой ноды
                            TreeNode newNode = TreeNodeAct.Nodes.Add(node_cat, node_name);
                            newNode.Tag = tagNode;
                            newNode.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);

                            // Children are built before the saved expansion is applied, so Expand
                            // below has nodes to show.
                            AddChildNodes(node_items, newNode);


                            if (newNode.Nodes.Count > 0)
                            {
                                newNode.ImageIndex = 1;
                                newNode.SelectedImageIndex = 1;
                            }
                            else
                            {
                                newNode.ImageIndex = 1;
                                newNode.SelectedImageIndex = 1;
                            }



                            // This restores the expansion state written earlier by ExpandTreeNode.
                            XmlNode x_isExpanded = tagNode.SelectSingleNode("IsExpanded");
                            if (x_isExpanded != null)
                            {
                                string str_isExpanded = x_isExpanded.InnerText;
                                if (str_isExpanded == "True")
                                {
                                    newNode.Expand();
                                }
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Recursively sets the style of every node from one combined key. Nodes whose Name appears
        /// as a substring of name_bold become bold with image 1, and all others become regular with
        /// image 0. A new Font is made only when the style has to change. For example, name_bold
        /// ",10,12,15," matches ",12," and ",10,12,". A node with an empty Name is always treated
        /// as matching.
        /// </summary>
        private void allNodes(TreeNodeCollection nodes, string name_bold)
        {
            foreach (TreeNode n in nodes)
            {
                if (name_bold.Contains(n.Name))
                {

                    if (n.NodeFont.Style != FontStyle.Bold)
                    {
                        n.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
                        n.ImageIndex = 1;
                    }
                }
                else
                {
                    if (n.NodeFont.Style == FontStyle.Bold)
                    {
                        n.NodeFont = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Regular);
                        n.ImageIndex = 0;
                    }

                }

                allNodes(n.Nodes, name_bold);
            }
        }

        /// <summary>
        /// In "UGO_Add" mode the list is filled once from XmlUtils.DopOborudovanieList and later
        /// selections change nothing while rows exist. In other modes the list is rebuilt from the
        /// selected node's category key.
        /// </summary>
        private void TreeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (Form_type == "UGO_Add")
            {
                if (ListDevices.Rows.Count == 0)
                {
                    for (int i = 0; i < XmlUtils.DopOborudovanieList.Count(); i++)
                    {
                        // Each entry is read as at least five strings: name, tag, doc_code, brand
                        // and description. They become attributes of a detached new_node element
                        // kept in the cell's Tag. These rows have only a text cell and no favorite
                        // image.
                        String[] ob = XmlUtils.DopOborudovanieList[i];
                        DataGridViewTextBoxCell t = new DataGridViewTextBoxCell();
                        t.Value = ob[0];

                        XmlDocument xDocument = new XmlDocument();
                        XmlElement rootElem = xDocument.CreateElement("root");
                        XmlElement NewNode = xDocument.CreateElement("new_node");
                        NewNode.SetAttribute("name", ob[0]);
                        NewNode.SetAttribute("tag", ob[1]);
                        NewNode.SetAttribute("doc_code", ob[2]);
                        NewNode.SetAttribute("brand", ob[3]);
                        NewNode.SetAttribute("description", ob[4]);
                        t.Tag = NewNode;

                        DataGridViewImageCell e4 = new DataGridViewImageCell();
                        DataGridViewRow r = new DataGridViewRow();
                        r.Cells.AddRange(t);
                        ListDevices.Rows.Add(r);
                    }
                    return;
                }

            }
            else
            {
                // Outside "UGO_Add", selecting a node switches to the first tab and replaces
                // ListDevices with the matching items.
                tabControl1.SelectedIndex = 0;

                TreeNode node = TreeViewGroups.SelectedNode;

                if (node != null)
                {
                    string s = node.Name;

                    ListDevices.Rows.Clear();
                    try
                    {
                        XmlNodeList NodeList;
                        // UGO forms list //equipment elements, and every other form lists //cable
                        // elements.
                        if (Form_type == "UGO")
                            NodeList = Globals.xmlEquipment.SelectNodes("//equipment");
                        else
                            NodeList = Globals.xmlEquipment.SelectNodes("//cable");

                        // An element qualifies when ","+category+"," occurs in the node key. Its
                        // shown tag is the tag attribute, or the name attribute when the tag is
                        // empty. Elements with an empty resulting tag and the two listed ids are
                        // dropped. The favorite image and state depend on whether IzIndex finds
                        // the tag in ListFavoriteDevices.
                        var dataGridRows = (
                            from XmlNode EquipmentNode in NodeList
                            let cat = XmlUtils.GetAttributValue(EquipmentNode, "category", "")

                            where s.Contains("," + cat + ",")

                            let tag_attr = XmlUtils.GetAttributValue(EquipmentNode, "tag", "")
                            let tag = (tag_attr == "") ? XmlUtils.GetAttributValue(EquipmentNode, "name", "") : tag_attr
                            where XmlUtils.GetAttributValue(EquipmentNode, "id", "") != "2102449075"
                                && XmlUtils.GetAttributValue(EquipmentNode, "id", "") != "2103938097" // Пожарная стремянка для монтажника, Монтажная люлька
                                && tag != ""

                            let image = (IzIndex(tag) < 0) ? TelroVex.Properties.Resources.fav_unlike : TelroVex.Properties.Resources.fav_like
                            let image_name = (IzIndex(tag) < 0) ? "unlike" : "like"

                            select new Items_list_with_image(tag, EquipmentNode, image, image_name)

                        );

                       // The query is deferred and runs here, sorted by name. Each row gets a text
                       // cell carrying item.tag and an image cell carrying the favorite image and
                       // its state.
                       foreach (Items_list_with_image item in dataGridRows.OrderBy(p => p.name))
                        {
                            DataGridViewTextBoxCell t = new DataGridViewTextBoxCell();
                            t.Value = item.name;
                            t.Tag = item.tag;

                            DataGridViewImageCell e4 = new DataGridViewImageCell();
                            e4.Value = item.FavImage;
                            e4.Tag = item.FavState;

                            DataGridViewRow r = new DataGridViewRow();
                            r.Cells.AddRange(t, e4);

                            ListDevices.Rows.Add(r);
                        }
                    }
                    finally
                    {
                        // last_col is reset to -1 after every rebuild, even one that throws.
                        last_col = -1;
                    }

                    int lastIndex = node.Name.Length > 2 ? node.Name.IndexOf(",", 2) : -1;
                }
            }

        }

        /// <summary>
        /// Returns the index of the first entry whose name equals the given string exactly, or -1
        /// when none matches.
        /// </summary>
        public int IzIndexList(String name, List<Items_list_with_image> items)
        {
            int I = -1;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].name == name)
                {
                    return i;
                }
            }
            return I;
        }

        /// <summary>
        /// Scans the first column of ListFavoriteDevices and returns the first row whose text
        /// equals name, or -1. AfterSelect uses it to choose the like or unlike image. Every
        /// scanned cell needs a non-null value.
        /// </summary>
        public int IzIndex(String name)
        {
            int I = -1;
            for (int i = 0; i < ListFavoriteDevices.Rows.Count; i++)
            {
                if (ListFavoriteDevices[0, i].Value.ToString() == name)
                {
                    return i;
                }
            }
            return I;
        }

        /// <summary>
        /// This is the same linear first-column search as IzIndex, run over ListLastDevices.
        /// </summary>
        public int LastIndex(String name)
        {
            int I = -1;
            for (int i = 0; i < ListLastDevices.Rows.Count; i++)
            {
                if (ListLastDevices[0, i].Value.ToString() == name)
                {
                    return i;
                }
            }
            return I;
        }

        /// <summary>
        /// This is the same search over ListDevices. In "UGO_Add" mode that column holds the first
        /// string of each extra-equipment entry.
        /// </summary>
        public int DevIndex(String name)
        {
            int I = -1;
            for (int i = 0; i < ListDevices.Rows.Count; i++)
            {
                if (ListDevices[0, i].Value.ToString() == name)
                {
                    return i;
                }
            }
            return I;
        }



    }


}
