/*
 * Fills the project settings form from the settings XML in Globals.xmlSettings and the equipment
 * XML in Globals.xmlEquipment. Each loader finds its section by XPath and substitutes a default
 * where a value is absent or empty. It then writes grid rows, combo items, CustomProperty entries
 * or tree nodes. LayerList and FontList are appended to without clearing, while PropGeneral and
 * the range grids are cleared first. LoadFonts must run before LoadGeneralParams, whose font
 * default reads FontList[5], and malformed values such as non-integer text throw and stop the
 * loader that meets them.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using System.Net.Mail;
using DocumentFormat.OpenXml.Wordprocessing;
using Mapping = System.Collections.Generic.Dictionary<string, string>;
using DocumentFormat.OpenXml.Office2010.Excel;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;

namespace TelroVex
{
    /// <summary>
    /// Класс, описывающий окно "Менеджер настроек проекта"
    /// </summary>
    public partial class FrmProjectSettings : System.Windows.Forms.Form
    {
        /*ЭЛЕМЕНТЫ НА ФОРМЕ*/
        /// <summary>
        /// Список слоев
        /// </summary>
        private void LoadLayers()
        {
            // Builds one dgvLayers row per child of the first layers element. The code and section
            // go in as text, and the line type, color and line weight combo cells each get their
            // own item list and a selected value taken from the node's attributes. Items are added
            // to each cell separately, so every row carries its own copy of the lists.
            XmlNode node;

            // i counts the rows added by this loop and serves as the row index, which points at
            // the added row only while dgvLayers holds no data rows before the call.
            int i = 0;
            // These are declared outside the loop and never reset, so a layer node lacking
            // section, line_type, color or line_weight reuses the value read from the previous
            // node; only the first node falls back to empty strings.
            string Code = "", Section = "";
            string Color = "";
            string LineWeight = "";
            string LineType = "";

            System.Windows.Forms.DataGridViewComboBoxCell oCell;

            // Without a document element, or without any layers element (//layers takes the first
            // one anywhere in the document), the method returns before touching the grid or
            // LayerList.
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root == null)
                return;

            XmlNode Layers = root.SelectSingleNode("//layers");
            if (Layers == null)
                return;

            // Layout is suspended for the bulk row additions; the finally below resumes it even
            // when an attribute lookup throws.
            dgvLayers.SuspendLayout();

            // LayerList is appended to, not cleared: a blank entry leads and each layer code
            // follows in document order, so a second call adds a second blank and repeats every
            // code.
            LayerList.Add(new CItemWithValue("", "", ""));

            try
            {
                foreach (XmlNode n in Layers.ChildNodes)
                {
                    // The code attribute is required; a child without it, or a non-element child
                    // such as a comment, throws here and leaves the rows added so far in the grid.
                    Code = n.Attributes["code"].Value;
                    LayerList.Add(new CItemWithValue(Code, Code, Code));

                    node = n.Attributes["section"];
                    if (node != null) Section = node.Value;

                    node = n.Attributes["line_type"];
                    if (node != null) LineType = node.Value;

                    node = n.Attributes["color"];
                    if (node != null) Color = node.Value;

                    node = n.Attributes["line_weight"];
                    if (node != null) LineWeight = node.Value;

                    // The last three cells start empty and are filled through the combo cells set
                    // up below, reached by the row index i.
                    this.dgvLayers.Rows.Add(Code, Section, "", "", "");

                    // DisplayMember and ValueMember bind the cell to the Text and Value properties
                    // of CItemWithValue, so the descriptive label is shown and Value is the member
                    // used for the cell's value.
                    oCell = (System.Windows.Forms.DataGridViewComboBoxCell)dgvLayers.Rows[i].Cells["LayerLineType"];
                    oCell.AutoComplete = true;
                    oCell.DisplayMember = "Text";
                    oCell.ValueMember = "Value";
                    oCell.Items.Add(new CItemWithValue("Сплошная ________________", "continuous", ""));
                    oCell.Items.Add(new CItemWithValue("Осевая ____ _ ____ _ ____", "axis", ""));
                    oCell.Items.Add(new CItemWithValue("Осевая (.5х) __ _ __ _ __", "axis5", ""));
                    oCell.Items.Add(new CItemWithValue("Штрихпунктирная ___.___.___.___", "dash-dotted", ""));
                    oCell.Items.Add(new CItemWithValue("Штрихпунктирная (.5х) _._._._._._", "dash-dotted5", ""));
                    oCell.Items.Add(new CItemWithValue("Штриховая ___ ___ ___ ___ ___", "dash", ""));
                    oCell.Items.Add(new CItemWithValue("Штриховая (.5х) _ _ _ _ _ _ _ _", "dash5", ""));
                    oCell.Items.Add(new CItemWithValue("Штриховая(.2х) __ __ __ __ __ __", "dash2", ""));
                    oCell.Items.Add(new CItemWithValue("Пунктирная . . . . . . . . . .", "dotted", ""));
                    oCell.Items.Add(new CItemWithValue("Пунктирная (.5х) .............", "dotted5", ""));
                    // Layers in section УГО always get the first item, continuous, whatever
                    // line_type says; other layers get the item whose Value equals line_type
                    // ignoring case, e.g. DASH5 selects dash5, and an unknown or empty line_type
                    // leaves the cell without a value.
                    if (Section != "УГО")
                    {
                        for (int j = 0; j <= oCell.Items.Count - 1; j++)
                        {
                            if (((CItemWithValue)oCell.Items[j]).Value.ToUpper() == LineType.ToUpper())
                            {
                                this.dgvLayers.Rows[i].Cells["LayerLineType"].Value = oCell.Items[j];
                                break;
                            }
                        }
                    }
                    else
                    {
                        this.dgvLayers.Rows[i].Cells["LayerLineType"].Value = oCell.Items[0];
                    }

                    // The color cell lists eight base colors whose values are the index strings 0
                    // to 7; the stored color attribute is compared against those strings.
                    oCell = (System.Windows.Forms.DataGridViewComboBoxCell)dgvLayers.Rows[i].Cells["LayerColor"];
                    oCell.AutoComplete = true;
                    oCell.DisplayMember = "Text";
                    oCell.ValueMember = "Value";
                    //Load color list
                    oCell.Items.Add(new CComboBoxItemColor("Чёрный", "0", System.Drawing.Color.Black));
                    oCell.Items.Add(new CComboBoxItemColor("Красный", "1", System.Drawing.Color.Red));
                    oCell.Items.Add(new CComboBoxItemColor("Жёлтый", "2", System.Drawing.Color.Yellow));
                    oCell.Items.Add(new CComboBoxItemColor("Зелёный", "3", System.Drawing.Color.Green));
                    oCell.Items.Add(new CComboBoxItemColor("Голубой", "4", System.Drawing.Color.LightBlue));
                    oCell.Items.Add(new CComboBoxItemColor("Синий", "5", System.Drawing.Color.Blue));
                    oCell.Items.Add(new CComboBoxItemColor("Фиолетовый", "6", System.Drawing.Color.Magenta));
                    oCell.Items.Add(new CComboBoxItemColor("Белый", "7", System.Drawing.Color.White));
                    // An index above 7 adds one extra item labelled with a hex string from
                    // ColorByte_To_RGB; each component is formatted with X and no padding, so red
                    // 0, green 128, blue 255 gives #080FF. Convert.ToByte throws on non-numeric
                    // text or values above 255.
                    if (Color != "" && Convert.ToByte(Color) > 7)
                    {
                        StructRGB stColor = UtilsGraphic.ColorByte_To_RGB(Convert.ToByte(Color));
                        string css_color = "#" + stColor.Red.ToString("X") + stColor.Green.ToString("X") 
                            + stColor.Blue.ToString("X");
                        // The extra item keeps the original index string as its value so the
                        // selection loop below can find it; its swatch is White regardless of the
                        // RGB result.
                        oCell.Items.Add(new CComboBoxItemColor(css_color, Color, System.Drawing.Color.White));
                    }
                    // Selection is an exact string comparison: 5 selects Синий, while 05 passes
                    // the byte check as 5, gets no extra item and matches nothing, leaving the
                    // cell empty; an empty color also leaves it empty.
                    for (int j = 0; j <= oCell.Items.Count - 1; j++)
                    {
                        if ((string)((CComboBoxItemColor)oCell.Items[j]).Value == Color)
                        {
                            this.dgvLayers.Rows[i].Cells["LayerColor"].Value = oCell.Items[j];
                            break;
                        }
                    }

                    // Line weights are plain strings with no display or value members, so the
                    // stored value matches an item only when the text is identical, e.g. 0.25 but
                    // not 0.250 or a comma-decimal form.
                    oCell = (System.Windows.Forms.DataGridViewComboBoxCell)this.dgvLayers.Rows[i].Cells["LayerLineWeight"];
                    oCell.Items.Add("0");
                    oCell.Items.Add("0.05");
                    oCell.Items.Add("0.09");
                    oCell.Items.Add("0.13");
                    oCell.Items.Add("0.15");
                    oCell.Items.Add("0.18");
                    oCell.Items.Add("0.2");
                    oCell.Items.Add("0.25");
                    oCell.Items.Add("0.3");
                    oCell.Items.Add("0.35");
                    oCell.Items.Add("0.4");
                    oCell.Items.Add("0.5");
                    oCell.Items.Add("0.53");
                    oCell.Items.Add("0.6");
                    oCell.Items.Add("0.7");
                    oCell.Items.Add("0.8");
                    oCell.Items.Add("0.9");
                    oCell.Items.Add("1");
                    oCell.Items.Add("1.06");
                    oCell.Items.Add("1.2");
                    oCell.Items.Add("1.4");
                    oCell.Items.Add("1.58");
                    oCell.Items.Add("2");
                    oCell.Items.Add("2.11");
                    // LineWeight is assigned unchanged; an empty or never-read attribute gives an
                    // empty cell value.
                    oCell.Value = LineWeight;
                    // i advances only after the row is fully set up, keeping it aligned with the
                    // next row that Rows.Add appends.
                    i++;
                }
            }
            finally
            {
                dgvLayers.ResumeLayout();
            }
        }
        
        /// <summary>
        /// Список шрифтов
        /// </summary>
        private void LoadFonts()
        {
            // Appends the family name of every installed font to FontList in the order the
            // collection reports them. FontList is not cleared, so repeated calls duplicate names.
            // LoadGeneralParams takes both its font choices and its font default from this list.
            System.Drawing.Text.InstalledFontCollection oFontCol = new System.Drawing.Text.InstalledFontCollection();

            foreach (System.Drawing.FontFamily ff in oFontCol.Families)
            {
                FontList.Add(ff.Name);
            }
        }
        /// <summary>
        /// Список типов линий связи
        /// </summary>
        private void Loadport_types()
        {
            // Adds one dgvCommunicationLines row for each port_types child that has a name and
            // non-empty visual_type_name, position_name and layer attributes. Each row's LayerLC
            // combo lists every layer code, and the code of the layer whose id matches the port's
            // layer is selected.
            XmlNode node;
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root == null)
                return;
            // The layers element is optional here: without it the combo cells stay empty but port
            // rows are still added; only a missing document element or port_types element ends the
            // method early.
            XmlNode Layers = root.SelectSingleNode("//layers");
            XmlNode ports = root.SelectSingleNode("//port_types");
            if (ports == null)
                return;
            // i counts only the rows actually added, because skipped port nodes add none; it
            // indexes the row just added and assumes the grid starts with no data rows.
            int i = 0;

            dgvCommunicationLines.SuspendLayout();

            try
            {
                foreach (XmlNode item in ports.ChildNodes)
                {
                    // type falls back to an empty string when name is absent, but such nodes are
                    // skipped by the next check, so every added row has a non-empty type in its
                    // fourth cell.
                    string type = item.Attributes["name"] != null ? item.Attributes["name"].Value : "";
                    if (item.Attributes["name"] != null)
                    {
                        string VName = "", Layer = "", PosName = "";
                        node = item.Attributes["visual_type_name"];
                        if (node != null) VName = node.Value;
                        node = item.Attributes["position_name"];
                        if (node != null) PosName = node.Value;
                        node = item.Attributes["layer"];
                        if (node != null) Layer = node.Value;
                        // All three attributes must be non-empty; a port missing any one of them
                        // produces no row and does not advance i.
                        if ((VName != "") && (Layer != "") && (PosName != ""))
                        {
                            // The third cell is the layer combo, left empty until the lookup below
                            // selects a code.
                            this.dgvCommunicationLines.Rows.Add(VName, PosName, "", type);

                            System.Windows.Forms.DataGridViewComboBoxCell oCell = (System.Windows.Forms.DataGridViewComboBoxCell)this.dgvCommunicationLines.Rows[i].Cells["LayerLC"];
                            if (Layers != null)
                            {
                                // Every port row receives its own copy of the full layer code list
                                // in document order; a layer child without a code attribute throws
                                // here.
                                foreach (XmlNode item1 in Layers.ChildNodes)
                                {
                                    oCell.Items.Add(item1.Attributes["code"].Value);
                                }
                            }
                            // The port's "layer" attribute holds a layer id, not a code; the layer
                            // node is looked up by @id and its "code" is selected in the cell.
                            // If <layers> is absent or no layer has that id, the cell is left
                            // empty.
                            XmlNode layerNode = Layers != null ? Layers.SelectSingleNode("*[@id='" + Layer + "']") : null;
                            if (layerNode != null && oCell.Items.IndexOf(layerNode.Attributes["code"].Value) >= 0)
                            {
                                oCell.Value = layerNode.Attributes["code"].Value;
                            }
                            // i moves forward only for added rows, so it keeps matching the index
                            // of the next appended row.
                            i++;
                        }
                    }
                }
            }
            finally
            {
                // Resumes layout even if a layer or attribute access above throws.
                dgvCommunicationLines.ResumeLayout();
            }
        }
        /// <summary>
        /// Параметры настроек
        /// </summary>
        private void LoadGeneralParams()
        {
            // Rebuilds PropGeneral from the text and common sections and binds it to pgGeneral.
            // Each setting is the inner text of a child element, and an absent or empty element
            // gets a default. Choice settings resolve to the item of YesNoList, DirectionList,
            // ZoneVisibleList or ZoneTypeList whose ID equals that text exactly, case included.
            // Properties are added in the order below.
            PropGeneral.Clear();
            // The finally binds whatever was added even when a conversion throws, so a bad value
            // leaves a partial property list while the exception still propagates.
            try
            {
                CustomProperty prop;
                XmlNode node;

                XmlElement root = Globals.xmlSettings.DocumentElement;
                if (root != null)
                {
                    // //text and //common search the whole document, so the first element of that
                    // name anywhere is used, not necessarily a direct child of the root.
                    XmlNode Text = root.SelectSingleNode("//text");
                    if (Text != null)
                    {
                        node = Text.SelectSingleNode("text_name");
                        string text_name = "";
                        if (node != null)
                            text_name = node.InnerText;
                        // An empty or missing text_name uses FontList[5], the sixth family in
                        // collection order, so FontList must already hold at least six names;
                        // LoadFonts fills it.
                        if (text_name == "")
                            text_name = FontList[5];
                        // The font property offers the FontList entries through
                        // FormatStringConverter and holds its value as a string.
                        prop = new CustomProperty("text_name", "Настройки текста", "Шрифт", "", text_name, typeof(string), false, true, new FormatStringConverter(FontList));
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("table_text_height");
                        string Theight = "";
                        if (node != null)
                            Theight = node.InnerText;
                        if (Theight == "")
                            Theight = "2.5";
                        // Heights stay strings checked by FloatTypeConverter; each of the four
                        // height settings defaults to 2.5 when absent or empty.
                        prop = new CustomProperty("table_text_height", "Настройки текста", "Высота текста таблиц", "", Theight, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("frame_text_height");
                        Theight = "";
                        if (node != null)
                            Theight = node.InnerText;
                        if (Theight == "")
                            Theight = "2.5";
                        prop = new CustomProperty("frame_text_height", "Настройки текста", "Высота текста выносок", "", Theight, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("text_height");
                        Theight = "";
                        if (node != null)
                            Theight = node.InnerText;
                        if (Theight == "")
                            Theight = "2.5";
                        prop = new CustomProperty("text_height", "Настройки текста", "Настройки текста рамок", "", Theight, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("block_text_height");
                        Theight = "";
                        if (node != null)
                            Theight = node.InnerText;
                        if (Theight == "")
                            Theight = "2.5";
                        prop = new CustomProperty("block_text_height", "Настройки текста", "Высота текста блоков и позиционных обозначений", "", Theight, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("text_angle");
                        string text_angle = "";
                        if (node != null) text_angle = node.InnerText;
                        if (text_angle == "")
                            text_angle = "0";
                        // text_angle is converted to int before being stored, so text such as 12.5
                        // makes Convert.ToInt32 throw FormatException and stops the remaining
                        // properties from loading; the default is 0.
                        prop = new CustomProperty("text_angle", "Настройки текста", "Угол наклона", "", Convert.ToInt32(text_angle), typeof(string), false, true, new IntTypeConverter());
                        PropGeneral.Add(prop);

                        node = Text.SelectSingleNode("text_compression");
                        string compression = "";
                        if (node != null) compression = node.InnerText;
                        if (compression == "")
                            compression = "0.8";
                        // Compression defaults to 0.8 and, like the heights, stays a string.
                        prop = new CustomProperty("text_compression", "Настройки текста", "Степень сжатия", "", compression, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);
                    }

                    XmlNode Common = root.SelectSingleNode("//common");
                    if (Common != null)
                    {
                        // debug_mode is added only when its element exists; if the element is
                        // absent the property does not appear at all, unlike most later choice
                        // settings, which fall back to a default item.
                        object debug_mode = null;
                        node = Common.SelectSingleNode("debug_mode");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    debug_mode = item;
                                    break;
                                }
                            }
                            // Present but unmatched text, e.g. an empty element, selects
                            // YesNoList[0].
                            if (debug_mode == null)
                                debug_mode = YesNoList[0];
                            prop = new CustomProperty("debug_mode", "Общие", "Режим отладки", "", debug_mode, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                            PropGeneral.Add(prop);
                        }

                        node = Common.SelectSingleNode("cabel_reserve");
                        string cabel_reserve = "";
                        if (node != null)
                            cabel_reserve = node.InnerText;
                        // The cable reserve defaults to 0 and is kept as a string checked by
                        // FloatTypeConverter.
                        if (cabel_reserve == "")
                            cabel_reserve = "0";
                        prop = new CustomProperty("cabel_reserve", "Настройки линий связи", "Запас кабеля, %", "", cabel_reserve, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        object cabel_ortog = null;
                        node = Common.SelectSingleNode("cabel_ortog");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    cabel_ortog = item;
                                    break;
                                }
                            }
                        }
                        // An absent element or unmatched text selects YesNoList[0] for
                        // cabel_ortog, whereas save_cabels, pull_object, break_undo, show_zones
                        // and show_radio_zones below fall back to YesNoList[1].
                        if (cabel_ortog == null)
                            cabel_ortog = YesNoList[0];
                        // This is the only property here created with 1 in the fourth argument;
                        // all others pass an empty string.
                        prop = new CustomProperty("cabel_ortog", "Настройки линий связи", "Вести линию связи ортогонально", "1", cabel_ortog, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        object save_cabels = null;
                        node = Common.SelectSingleNode("save_cabels");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    save_cabels = item;
                                    break;
                                }
                            }
                        }
                        if (save_cabels == null)
                            save_cabels = YesNoList[1];
                        prop = new CustomProperty("save_cabels", "Настройки линий связи", "Сохранять кабели по умолчанию", "", save_cabels, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        object pull_object = null;
                        node = Common.SelectSingleNode("pull_object");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    pull_object = item;
                                    break;
                                }
                            }
                        }
                        if (pull_object == null)
                            pull_object = YesNoList[1];
                        prop = new CustomProperty("pull_object", "Общие", "Притягивать линию к УГО", "", pull_object, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        // The element read is break_undo, but the property is registered under the
                        // name undo.
                        object undo = null;
                        node = Common.SelectSingleNode("break_undo");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    undo = item;
                                    break;
                                }
                            }
                        }
                        if (undo == null)
                            undo = YesNoList[1];
                        prop = new CustomProperty("undo", "Общие", "Заблокировать функцию \"Отмены\"", "", undo, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        node = Common.SelectSingleNode("backup_interval");
                        string interval = "";
                        if (node != null)
                            interval = node.InnerText;
                        if (interval == "")
                            interval = "10";
                        // backup_interval defaults to 10 and, like text_angle, goes through
                        // Convert.ToInt32, so non-integer text throws.
                        prop = new CustomProperty("backup_interval", "Общие", "Интервал между созданием резервных копий проекта, мин.", "", Convert.ToInt32(interval), typeof(string), false, true, new IntTypeConverter());
                        PropGeneral.Add(prop);

                        // The ugo_reserve element is read into backup_reserv and stored as a
                        // string under the name ugo_reserve, defaulting to 0.
                        node = Common.SelectSingleNode("ugo_reserve");
                        string backup_reserv = "";
                        if (node != null)
                            backup_reserv = node.InnerText;
                        if (backup_reserv == "")
                            backup_reserv = "0";
                        prop = new CustomProperty("ugo_reserve", "Общие", "Запас устройств, %", "", backup_reserv, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        node = Common.SelectSingleNode("backup_count");
                        string backup_count = "";
                        if (node != null)
                            backup_count = node.InnerText;
                        if (backup_count == "")
                            backup_count = "0";
                        // backup_count defaults to 0, which the label describes as no limit;
                        // non-integer text throws in Convert.ToInt32.
                        prop = new CustomProperty("backup_count", "Общие", "Количество сохраненных резервных копий проекта (0 - без ограничения)", "", Convert.ToInt32(backup_count), typeof(string), false, true, new IntTypeConverter());
                        PropGeneral.Add(prop);

                        // As with debug_mode, report_direction is added only when its element
                        // exists; unmatched text selects DirectionList[0].
                        object report_direction = null;
                        node = Common.SelectSingleNode("report_direction");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in DirectionList)
                            {
                                if (item.ID == settingValue)
                                {
                                    report_direction = item;
                                    break;
                                }
                            }
                            if (report_direction == null)
                                report_direction = DirectionList[0];
                            prop = new CustomProperty("report_direction", "Общие", "Направление вывода отчётов", "", report_direction, typeof(CItemWithValue), false, true, new ObjectStringConverter(DirectionList));
                            PropGeneral.Add(prop);
                        }

                        object zone_visible = null;
                        node = Common.SelectSingleNode("zone_visible");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in ZoneVisibleList)
                            {
                                if (item.ID == settingValue)
                                {
                                    zone_visible = item;
                                    break;
                                }
                            }
                        }            
                        // zone_visible falls back to ZoneVisibleList[0] when the element is absent
                        // or its text is unmatched.
                        if (zone_visible == null)
                            zone_visible = ZoneVisibleList[0];
                        prop = new CustomProperty("zone_visible", "Настройки зоны действия - статическая", "Видимость зон действия", "", zone_visible, typeof(CItemWithValue), false, true, new ObjectStringConverter(ZoneVisibleList));
                        PropGeneral.Add(prop);

                        object show_zones = null;
                        node = Common.SelectSingleNode("show_zones");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    show_zones = item;
                                    break;
                                }
                            }
                        }
                        if (show_zones == null)
                            show_zones = YesNoList[1];
                        prop = new CustomProperty("show_zones", "Настройки зоны действия - статическая", "Видимость зон действия при вставке оборудования", "", show_zones, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        object show_rzones = null;
                        node = Common.SelectSingleNode("show_radio_zones");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in YesNoList)
                            {
                                if (item.ID == settingValue)
                                {
                                    show_rzones = item;
                                    break;
                                }
                            }
                        }
                        if (show_rzones == null)
                            show_rzones = YesNoList[1];
                        prop = new CustomProperty("show_radio_zones", "Настройки зоны действия - статическая", "Видимость зон действия радиооборудования", "", show_rzones, typeof(CItemWithValue), false, true, new ObjectStringConverter(YesNoList));
                        PropGeneral.Add(prop);

                        object zone_type = null;
                        node = Common.SelectSingleNode("zone_type");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in ZoneTypeList)
                            {
                                if (item.ID == settingValue)
                                {
                                    zone_type = item;
                                    break;
                                }
                            }
                        }
                        // The static zone shape falls back to ZoneTypeList[0].
                        if (zone_type == null)
                            zone_type = ZoneTypeList[0];
                        prop = new CustomProperty("zone_type", "Настройки зоны действия - статическая", "Форма зоны видимости", "", zone_type, typeof(CItemWithValue), false, true, new ObjectStringConverter(ZoneTypeList));
                        PropGeneral.Add(prop);

                        node = Common.SelectSingleNode("zone_accuracy");
                        string zone_accuracy = "";
                        if (node != null)
                            zone_accuracy = node.InnerText;
                        // Accuracy defaults to 5 and is held as a string.
                        if (zone_accuracy == "")
                            zone_accuracy = "5";
                        prop = new CustomProperty("zone_accuracy", "Настройки зоны действия - динамическая", "Точность динамической зоны действия", "", zone_accuracy, typeof(string), false, true, new FloatTypeConverter());
                        PropGeneral.Add(prop);

                        // zone_type is reused for d_zone_type, so it must be reset here. Without
                        // this line, a missing d_zone_type element would keep the static zone_type
                        // item and skip the fallback to ZoneTypeList[0].
                        zone_type = null;
                        node = Common.SelectSingleNode("d_zone_type");
                        if (node != null)
                        {
                            string settingValue = node.InnerText;
                            foreach (var item in ZoneTypeList)
                            {
                                if (item.ID == settingValue)
                                {
                                    zone_type = item;
                                    break;
                                }
                            }
                        }
                        if (zone_type == null)
                            zone_type = ZoneTypeList[0];
                        // Both zone shape properties share the display name Форма зоны видимости
                        // and are told apart only by their category.
                        prop = new CustomProperty("d_zone_type", "Настройки зоны действия - динамическая", "Форма зоны видимости", "", zone_type, typeof(CItemWithValue), false, true, new ObjectStringConverter(ZoneTypeList));
                        PropGeneral.Add(prop);
                    }
                }
            }
            finally
            {
                // Refresh runs before SelectedObject is assigned; the assignment hands the rebuilt
                // PropGeneral to the grid.
                this.pgGeneral.Refresh();
                this.pgGeneral.SelectedObject = PropGeneral;
            }
        }
        /// <summary>
        /// Таблицы "Зоны действия"
        /// </summary>
        private void LoadSettingsZones()
        {
            // Clears both range grids and the ZKPS_Count text, then refills them from the Ranges
            // section. Each child of Smokes and of Warms becomes one row of start, max and radius,
            // and ZKPS supplies the device count. If the document element or Ranges is missing,
            // everything stays cleared.
            SmokeDataGrid.Rows.Clear();
            WarmDataGrid.Rows.Clear();
            ZKPS_Count.Clear();
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root != null)
            {
                // Only the document element and Ranges are checked; Smokes and Warms are
                // dereferenced directly, so when Ranges exists both must exist too.
                var Ranges = root.SelectSingleNode("//Ranges");
                if (Ranges != null)
                {
                    // A path starting with // searches from the document root even when called on
                    // Ranges, so this finds the first Smokes element anywhere in the document.
                    var Smokes = Ranges.SelectSingleNode("//Smokes");
                    foreach (XmlNode node in Smokes.ChildNodes)
                    {
                        // Missing max or radius attributes default to 0; both are parsed with
                        // LineUtils.StringToDouble and written back with double.ToString, which
                        // formats with the current culture.
                        string settingValueMax = XmlUtils.GetAttributValue(node, "max", "0");
                        string settingValueRadius = XmlUtils.GetAttributValue(node, "radius", "0");
                        double max = LineUtils.StringToDouble(settingValueMax);
                        double radius = LineUtils.StringToDouble(settingValueRadius);
                        // Копирование предыдущей строки
                        // Copying previous row
                        if (SmokeDataGrid.Rows.Count >= 1)
                        {
                            // Each later row starts at the value in the previous row's
                            // SmokeMaxHeight cell and ends at this node's max. If SmokeMaxHeight
                            // is the second column, maxes 3 and 6 give rows 0–3 and 3–6.
                            int k = SmokeDataGrid.Rows.Count - 1;
                            var dataRow = SmokeDataGrid.Rows[k];
                            DataGridViewRow row = new DataGridViewRow();

                            DataGridViewTextBoxCell maxCell = new DataGridViewTextBoxCell();
                            // The start cell copies the previous row's text as it stands instead
                            // of re-parsing it.
                            maxCell.Value = dataRow.Cells["SmokeMaxHeight"].Value.ToString();
                            DataGridViewTextBoxCell rangeCell = new DataGridViewTextBoxCell();
                            rangeCell.Value = max.ToString();
                            DataGridViewTextBoxCell radiusCell = new DataGridViewTextBoxCell();
                            radiusCell.Value = radius.ToString();

                            row.Cells.AddRange(new DataGridViewCell[] { maxCell, rangeCell, radiusCell });

                            SmokeDataGrid.Rows.Add(row);
                        }
                        // Начало отсчета
                        else
                        {
                            // The first child starts the scale at 0 and ends at its own max.
                            DataGridViewRow row = new DataGridViewRow();

                            DataGridViewTextBoxCell minCell = new DataGridViewTextBoxCell();
                            minCell.Value = "0";
                            DataGridViewTextBoxCell maxCell = new DataGridViewTextBoxCell();
                            maxCell.Value = max.ToString();
                            DataGridViewTextBoxCell radiusCell = new DataGridViewTextBoxCell();
                            radiusCell.Value = radius.ToString();

                            row.Cells.AddRange(new DataGridViewCell[] { minCell, maxCell, radiusCell }); ;

                            SmokeDataGrid.Rows.Add(row);
                        }
                    }
                    SmokeDataGrid.Refresh();

                    // Warms is found the same way, from the document root, and built by the same
                    // rules, carrying over the WarmMaxHeight column.
                    var Warms = Ranges.SelectSingleNode("//Warms");
                    foreach (XmlNode node in Warms.ChildNodes)
                    {
                        string settingValueMax = XmlUtils.GetAttributValue(node, "max", "0");
                        string settingValueRadius = XmlUtils.GetAttributValue(node, "radius", "0");
                        double max = LineUtils.StringToDouble(settingValueMax);
                        double radius = LineUtils.StringToDouble(settingValueRadius);
                        // Копирование предыдущей строки
                        // Copying previous row
                        if (WarmDataGrid.Rows.Count >= 1)
                        {
                            int k = WarmDataGrid.Rows.Count - 1;
                            var dataRow = WarmDataGrid.Rows[k];
                            DataGridViewRow row = new DataGridViewRow();
                            
                            DataGridViewTextBoxCell maxCell = new DataGridViewTextBoxCell();
                            maxCell.Value = dataRow.Cells["WarmMaxHeight"].Value.ToString();
                            DataGridViewTextBoxCell rangeCell = new DataGridViewTextBoxCell();
                            rangeCell.Value = max.ToString();
                            DataGridViewTextBoxCell radiusCell = new DataGridViewTextBoxCell();
                            radiusCell.Value = radius.ToString();

                            row.Cells.AddRange(new DataGridViewCell[] { maxCell, rangeCell, radiusCell });

                            WarmDataGrid.Rows.Add(row);
                        }
                        // Начало отсчета
                        else
                        {
                            DataGridViewRow row = new DataGridViewRow();

                            DataGridViewTextBoxCell minCell = new DataGridViewTextBoxCell();
                            minCell.Value = "0";
                            DataGridViewTextBoxCell maxCell = new DataGridViewTextBoxCell();
                            maxCell.Value = max.ToString();
                            DataGridViewTextBoxCell radiusCell = new DataGridViewTextBoxCell();
                            radiusCell.Value = radius.ToString();

                            row.Cells.AddRange(new DataGridViewCell[] { minCell, maxCell, radiusCell }); ;

                            WarmDataGrid.Rows.Add(row);
                        }
                    }

                    WarmDataGrid.Refresh();

                    var ZKPS = Ranges.SelectSingleNode("//ZKPS");
                    // devices_count defaults to 24 and is converted to an integer and back to text
                    // before display.
                    string count = XmlUtils.GetAttributValue(ZKPS, "devices_count", "24");
                    ZKPS_Count.Text = LineUtils.StringToInt(count).ToString();
                }
            }
        }
        /// <summary>
        /// Таблицы "Обозначения"
        /// </summary>
        private void LoadSettingsUGO()
        {
            // Ensures Globals.xmlEquipmentTreeView holds a Tree_List built from the equipment
            // categories. The tree is then rendered into TreeViewGroups, two info rows are
            // collapsed, blocks are loaded and the first tree node is selected. The tree document
            // lives in Globals, so a tree built by an earlier call is reused when it is large
            // enough.
            if (Globals.xmlEquipmentTreeView.ChildNodes.Count == 0)
            {
                // An empty tree document is built from scratch. A Tree_List root is appended, and
                // SerchTree locates the root category whose parent_id attribute is the literal
                // text null. CreateCategoriesXML then fills the tree with the UGO flag.
                XmlElement xmlEquipment = Globals.xmlEquipment.DocumentElement;
                
                XmlElement eTreeList = Globals.xmlEquipmentTreeView.CreateElement("Tree_List");
                
                Globals.xmlEquipmentTreeView.AppendChild(eTreeList);
                // nlCategory_List[0] needs at least one category_list element in the equipment
                // XML; its //category_list lookup again resolves from the document root to the
                // first such element.
                XmlNodeList nlCategory_List = xmlEquipment.SelectNodes("//category_list");
                XmlNode nlCategory_List2 = SerchTree(nlCategory_List[0].SelectSingleNode("//category_list"), nlCategory_List[0].SelectSingleNode("//category_list").SelectSingleNode("*[@parent_id='null']"));
                // SelectNodes(".") wraps the single node returned by SerchTree in an XmlNodeList,
                // the form CreateCategoriesXML takes.
                XmlNodeList nlCategory = nlCategory_List2.SelectNodes(".");  
                CreateCategoriesXML(eTreeList, nlCategory, "UGO"); // формирование дерева из УГО
            }
            else if (System.IO.File.Exists(Globals.ProjectSettings) && Globals.xmlEquipmentTreeView.ChildNodes.Count == 0)
            {
                string strXmlTreeList = Globals.xmlSettings.SelectSingleNode("//Tree_List").OuterXml;
                Globals.xmlEquipmentTreeView.LoadXml(strXmlTreeList);
            }

            // A tree with fewer than five Type elements, whether just built or kept from an
            // earlier call, is discarded and rebuilt the same way; e.g. a tree with three Type
            // nodes is replaced, one with five is kept.
            if (Globals.xmlEquipmentTreeView.SelectNodes("//Type").Count < 5)
            {
                // RemoveAll empties the document so the new Tree_List becomes its only root
                // element; XmlDocument throws if a second root element is appended.
                Globals.xmlEquipmentTreeView.RemoveAll();
                XmlElement xmlEquipment = Globals.xmlEquipment.DocumentElement;
                
                XmlElement eTreeList = Globals.xmlEquipmentTreeView.CreateElement("Tree_List");
                
                Globals.xmlEquipmentTreeView.AppendChild(eTreeList);
                XmlNodeList nlCategory_List = xmlEquipment.SelectNodes("//category_list");
                XmlNode nlCategory_List2 = SerchTree(nlCategory_List[0].SelectSingleNode("//category_list"), nlCategory_List[0].SelectSingleNode("//category_list").SelectSingleNode("*[@parent_id='null']"));
                XmlNodeList nlCategory = nlCategory_List2.SelectNodes(".");  
                CreateCategoriesXML(eTreeList, nlCategory, "UGO"); // формирование дерева из УГО
            }

            // BuildTreeCategories renders the XML tree into the TreeViewGroups control.
            BuildTreeCategories(TreeViewGroups, Globals.xmlEquipmentTreeView); // построение дерева в меню          
            // Rows 2 and 3 of tlpInfo_Main are switched to absolute sizing first so the zero
            // heights set next are applied as fixed heights, which hides those rows.
            tlpInfo_Main.RowStyles[2].SizeType = System.Windows.Forms.SizeType.Absolute;//Установка типа регулировки
            tlpInfo_Main.RowStyles[3].SizeType = System.Windows.Forms.SizeType.Absolute;
            tlpInfo_Main.RowStyles[2].Height = 0f;//Схлопываем, чтобы сделать их 0
            tlpInfo_Main.RowStyles[3].Height = 0f;
            label5.Visible = false;
            LoadBlocksAll();
            
            // The first root node is expanded only when the tree has nodes and that node is not
            // already expanded.
            if (TreeViewGroups.Nodes.Count > 0)
                if (!TreeViewGroups.Nodes[0].IsExpanded)
                    TreeViewGroups.Nodes[0].Expand();
            tree_load = false; // Для не сохранения текущих настроек изображения, при считывании файла "Settings.xml"
                               // To not save the current image settings when reading the file "Settings.xml"
            TreeViewGroups.Focus();
            // Selecting Nodes[0] requires at least one root node; focus is set both before and
            // after the selection.
            TreeViewGroups.SelectedNode = TreeViewGroups.Nodes[0];
            TreeViewGroups.Focus();
        }
    }
}
