/*
 * A WinForms dialog that lets the user list the communication lines (cables) to lead out of a
 * device and then starts drawing them in the active AutoCAD document. The caller sets Xml_UGO (the
 * device XML, which may be empty), doc and StartPoint before showing the form, because nothing is
 * read until the Shown event. On Shown, the line types come from Globals.xmlEquipment, filtered by
 * the device's ports when a device is known, and FillMarking offers the free markings for the
 * chosen type. Add puts the chosen marking into the grid with a cable picker, and Delete removes
 * it; both rebuild the markings so that names in the grid are never offered twice. Draw writes the
 * current row's cable id back to the line type's configuration, gathers every row into
 * StructSelectedLine items and passes them with StartPoint to LinkObjects.DrawCabel_Continue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Microsoft.VisualBasic;

using TelroVex.Properties;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace TelroVex
{
    // =============================================================================
    // Форма отведения кабеля
    // =============================================================================
    public class FrmLineCreate : System.Windows.Forms.Form
    {
        /// <summary>
        /// Device XML set by the caller before the form is shown; an empty or null value makes the
        /// form work without a device and offer all configured line types.
        /// </summary>
        public string Xml_UGO = "";
        /// <summary>
        /// Drawing that is locked and passed to LinkObjects.DrawCabel_Continue when Draw is
        /// pressed; it must be set before that button is used.
        /// </summary>
        public Document doc;
        /// <summary>
        /// Point handed unchanged to LinkObjects.DrawCabel_Continue with the collected lines.
        /// </summary>
        public Point3d StartPoint;

        /// <summary>
        /// Root element of the parsed device XML; it stays null when Xml_UGO is empty, and
        /// FillMarking uses that null to pick its no-device branch.
        /// </summary>
        XmlNode NodeUGO;
        /// <summary>
        /// doc1 owns the parsed device XML that NodeUGO points into; doc2 is scratch space reloaded
        /// with a cable's XML each time a cable id has to be read.
        /// </summary>
        XmlDocument doc1 = new XmlDocument();
        XmlDocument doc2 = new XmlDocument();

        /// <summary>
        /// vName is only shown in edtDevice, vMasterLsTypes preselects a line type and is passed to
        /// XmlUtils.IsMasterType, and vPath is copied into the hidden Path column of every added
        /// row.
        /// </summary>
        private string vName = "";
        private string vMasterLsTypes = "";
        /// <summary>
        /// Filled from the device's position_number attribute, but in no-device mode FillMarking
        /// overwrites it on every call with a fresh number from LineUtils.GetUniqueLineNumber.
        /// </summary>
        private string vPositNumber = "";
        private string vPath = "";

        public FrmLineCreate()
        {
            // Only the designer controls are built here; the data loading waits for the Shown
            // event so that the public fields set after construction are already in place.
            InitializeComponent();
        }

        // =============================================================================
        // Обработка события формы - отображение
        // =============================================================================
        private void FrmCabelTrack_Shown(object sender, EventArgs e)
        {
            // Replaces the icon set by the designer with the one from the project resources.
            Icon = TelroVex.Properties.Resources.favicon;

            if ((Xml_UGO != "") && (Xml_UGO != null))
            {
                // The device attributes are read once here; a missing attribute gives an empty
                // string, so an empty master_types matches no line type and leaves the default
                // selection to the check after loading.
                doc1.LoadXml(Xml_UGO);
                NodeUGO = doc1.DocumentElement;
                vName = XmlUtils.GetAttributValue(NodeUGO, "name", "");
                vMasterLsTypes = XmlUtils.GetAttributValue(NodeUGO, "master_types", "");
                vPositNumber = XmlUtils.GetAttributValue(NodeUGO, "position_number", "");
                vPath = XmlUtils.GetAttributValue(NodeUGO, "path", "");
                edtDevice.Text = vName;
            }

            // Globals.xmlEquipment must already be loaded. Only the first line_types element found
            // anywhere in it is used, and each of its child element names is one line type.
            XmlElement rootNode = Globals.xmlEquipment.DocumentElement;
            XmlNode parent_1 = rootNode.SelectSingleNode("//line_types");

            if (parent_1 != null)
            {
                if (NodeUGO != null)
                {
                    // Если данные устройства знаем (объект вставлен с чертежа), то загружаем коннекторы устройства
                    XmlNode node;

                    // The absolute path searches the whole of doc1, which holds only the device
                    // XML, so this returns every port element in it.
                    XmlNodeList xml_nodelist = NodeUGO.SelectNodes("//port");

                    foreach (XmlNode port in xml_nodelist)
                    {
                        string strSupported_Types = XmlUtils.GetAttributValue(port, "supported_types", "");

                        // supported_types holds line type names separated by semicolons. An empty
                        // attribute splits into one empty string, which no child element name can
                        // equal, so such a port adds nothing.
                        string[] strSupportedTypes = strSupported_Types.Split(';');

                        foreach (string str in strSupportedTypes)
                        {
                            // Запоминаем конфигурацию порта, только если подобного порта ранее нет в списке
                            if (!FindLsTypes(str) == true)
                            {
                                string strLineTypeName = "";
                                string strVisualTypeName = "";
                                string strPosition_Name = "";
                                string strCurrentLayer = "";
                                string strCabel_ID = "";

                                bool blnDataFromPortType = false;

                                // This searches the line_types children for an element named like
                                // the supported type. One without a position_name does not count,
                                // and the search then goes on to any later child with the same
                                // name.
                                foreach (XmlNode n in parent_1.ChildNodes)
                                {
                                    strLineTypeName = n.Name; // Имя конфигурации порта

                                    if (str == strLineTypeName)
                                    {
                                        node = n.SelectSingleNode("visual_type_name");
                                        if (node != null)
                                        {
                                            strVisualTypeName = node.InnerText; // Тип линии связи
                                        }

                                        node = n.SelectSingleNode("position_name");
                                        if (node != null)
                                        {
                                            strPosition_Name = node.InnerText; // Маркер при нумерации
                                        }

                                        node = n.SelectSingleNode("layer");
                                        if (node != null)
                                        {
                                            strCurrentLayer = node.InnerText; // Слой кабеля, заданный в конфигурации порта
                                        }

                                        node = n.SelectSingleNode("cable_id");
                                        if (node != null)
                                        {
                                            strCabel_ID = node.InnerText; // Ссылка на кабель, заданная в конфигурации порта
                                        }

                                        // A match counts only if it has a position_name, so line
                                        // types without a numbering marker are never offered.
                                        if ((strPosition_Name != "") && (strLineTypeName != ""))
                                        {
                                            blnDataFromPortType = true;
                                            break;
                                        }
                                    }
                                }

                                if (blnDataFromPortType == true) // Если нашли точь в точь такую же конфигурацию порта в данных устройства                            
                                {
                                    CRSLineTypeRecord _record = new CRSLineTypeRecord(
                                        strVisualTypeName,
                                        strLineTypeName,
                                        strPosition_Name,
                                        strCurrentLayer,
                                        strCabel_ID,
                                        strSupported_Types, // Если конфигурация порта не связнна с конфигурацией конкретного устройства
                                        port);  // Если конфигурация порта из данных устройства найдена

                                    // Items.Add returns the new index. Setting SelectedIndex here
                                    // raises CmbLineType_SelectedIndexChanged, so FillMarking
                                    // already runs during loading.
                                    int ind = cmbLineType.Items.Add(_record);
                                    if (strLineTypeName == vMasterLsTypes)
                                    {
                                        // Текущая позиция.
                                        cmbLineType.SelectedIndex = ind;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Данные об устройстве отсутствуют. Загружаем типы линий связи из базы данных
                    foreach (XmlNode n in parent_1.ChildNodes)
                    {
                        XmlNode node;

                        string strVisualTypeName = "";
                        string strPosition_Name = "";
                        string strCurrentLayer = "";
                        string strCabel_ID = "";

                        // With no device, every line_types child with a position_name is offered,
                        // and its own name stands in for the supported types while the port is
                        // null.
                        string strLineTypeName = n.Name;

                        node = n.SelectSingleNode("visual_type_name");
                        if (node != null)
                        {
                            strVisualTypeName = node.InnerText; // Тип линии связи
                        }

                        node = n.SelectSingleNode("position_name");
                        if (node != null)
                        {
                            strPosition_Name = node.InnerText; // Маркер при нумерации
                        }

                        node = n.SelectSingleNode("layer");
                        if (node != null)
                        {
                            strCurrentLayer = node.InnerText; // Слой кабеля, заданный в конфигурации порта
                        }

                        node = n.SelectSingleNode("cable_id");
                        if (node != null)
                        {
                            strCabel_ID = node.InnerText; // Ссылка на кабель, заданная в конфигурации порта
                        }

                        if ((strPosition_Name != "") && (strLineTypeName != ""))
                        {
                            string strSupported_Types = strLineTypeName;

                            CRSLineTypeRecord _record = new CRSLineTypeRecord(
                                strVisualTypeName,
                                strLineTypeName,
                                strPosition_Name,
                                strCurrentLayer,
                                strCabel_ID,
                                strSupported_Types, // Если конфигурация порта не связнна с конфигурацией конкретного устройства
                                null);// Нет данных об устройстве

                            int ind = cmbLineType.Items.Add(_record);
                            if (strLineTypeName == vMasterLsTypes)
                            {
                                // Текущая позиция.
                                cmbLineType.SelectedIndex = ind;
                            }
                        }
                    }
                }
            }
            // If no loaded type equals the device's master_types, the first type is chosen, so a
            // non-empty combo always has a selection before FillMarking is called.
            if ((cmbLineType.SelectedIndex < 0) && (cmbLineType.Items.Count > 0))
            {
                cmbLineType.SelectedIndex = 0;
            }

            if (cmbLineType.Items.Count > 0)
            {
                // Both values come from the selected record. This call depends on the selection
                // guaranteed just above, because SelectedIndex would be -1 for a non-empty list
                // with nothing selected.
                FillMarking((cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                        (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).LineType);
            }

            // Sets the widths of the two leading visible columns, the marking (NameLC) and the
            // line type name (LineName).
            dgvCabList.Columns[0].Width = 100;
            dgvCabList.Columns[1].Width = 100;
        }

        // =============================================================================
        // Проверка на включение типа линии в список
        // =============================================================================
        private bool FindLsTypes(string LineType)
        {
            // Linear scan that compares the records' LineType exactly and case-sensitively; it is
            // used to keep each line type once in cmbLineType.
            bool Result = false;

            foreach (CRSLineTypeRecord item in cmbLineType.Items)
            {
                if (item.LineType == LineType)
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        // =============================================================================
        // Определение занятой линии в текущей позиции
        // =============================================================================
        public bool FindBusyLine(string aName)
        {
            // A marking counts as busy when some grid row already has exactly this text in its
            // NameLC column. FillMarking uses this to leave such names out, and BtnAdd uses it to
            // refuse duplicates.
            bool result = false;

            foreach (DataGridViewRow item in this.dgvCabList.Rows)
            {
                if (item.Cells["NameLC"].Value.ToString() == aName)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        // =============================================================================
        // Заполнение списка возможных меток
        // =============================================================================
        private void FillMarking(string Acronym, string LsType)
        {
            string CurrentLineName;

            // listLines collects the line names already handed out in this call, whether entered
            // by hand in line_names or generated, and it is passed to
            // LineUtils.GetUniqueLineNumber so new numbers avoid them.
            List<string> listLines = new List<string>();

            // Chooses the numbering scheme. A master type numbers lines by their position among
            // the matching ports, while other types use hand-given names first and generated
            // unique numbers for the rest.
            bool blnMasterLsType = XmlUtils.IsMasterType(vMasterLsTypes, LsType);

            List<CMarkingRecord> listMarking = new List<CMarkingRecord>();

            // The list is rebuilt from scratch on each call, so its content always reflects the
            // current grid rows.
            cmbMarking.Items.Clear();

            if (NodeUGO != null)
            {
                // Если данные устройства доступны, то собираем маркера по устройству
                cmbMarking.DropDownStyle = ComboBoxStyle.DropDownList;
                // With a known device the user picks from a fixed list, whereas the no-device
                // branch turns the combo into a disabled text display.
                cmbMarking.Enabled = true;
                cmbMarking.Sorted = false;
                richTextBox1.Text = "";

                if ((cmbLineType.Items.Count > 0) && (cmbLineType.SelectedIndex >= 0))
                {
                    // Заполняем список линий для выбранного типа линии
                    XmlNodeList xml_nodelist = NodeUGO.SelectNodes("//port");

                    if (blnMasterLsType)
                    {
                        // ind counts every port that supports LsType, including ports whose names
                        // are busy, so each port keeps the same number. For example, with two
                        // matching ports the names are built from "1" and "2", and after "1" is
                        // added to the grid only the "2" name is offered.
                        int ind = 0;

                        foreach (XmlNode port in xml_nodelist)
                        {
                            string strLineNames = XmlUtils.GetAttributValue(port, "line_names", "");
                            string strSupported_Types = XmlUtils.GetAttributValue(port, "supported_types", "");

                            string[] strSupportedTypes = strSupported_Types.Split(';');

                            foreach (string str in strSupportedTypes)
                            {
                                if (str == LsType)
                                {
                                    ind++;
                                    CurrentLineName = LineUtils.GetLineName(vPath, vPositNumber,
                                        (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                                        Convert.ToString(ind));

                                    // The name is offered only if it is not already in this list
                                    // and not already in the grid.
                                    if (
                                        listMarking.Find(Item =>
                                        {
                                            return (Item.Text == CurrentLineName);
                                        }
                                        ) == null
                                        &&
                                        (FindBusyLine(CurrentLineName) == false)
                                        )
                                    {
                                        // The fifth argument records whether the port has
                                        // hand-given line_names; the selection loop at the end
                                        // looks at IsBusy when choosing the default entry.
                                        listMarking.Add(new CMarkingRecord(CurrentLineName,
                                            (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                                            vPositNumber,
                                            Convert.ToString(ind),
                                            strLineNames != ""));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // First pass: collect the hand-entered line_names of every port that
                        // supports LsType.
                        listLines.Clear();
                        // Первым делом заполняем список линий из ручного ввода
                        foreach (XmlNode port in xml_nodelist)
                        {
                            string strLineNames = XmlUtils.GetAttributValue(port, "line_names", "");
                            string strSupported_Types = XmlUtils.GetAttributValue(port, "supported_types", "");

                            if (strLineNames != "")
                            {
                                bool blnFound = false;

                                string[] strSupportedTypes = strSupported_Types.Split(';');

                                foreach (string str in strSupportedTypes)
                                {
                                    if (str == LsType)
                                    {
                                        blnFound = true;
                                        break;
                                    }
                                }

                                if (blnFound == true)
                                {
                                    // Several names are separated by semicolons; empty pieces and
                                    // names already collected are skipped. A single name without a
                                    // semicolon is added without a duplicate check, because the
                                    // marking list filters repeats anyway.
                                    if (strLineNames.IndexOf(";") >= 0)
                                    {
                                        strSupportedTypes = strLineNames.Split(';');

                                        if (strSupportedTypes.Length > 0)
                                        {
                                            foreach (string str in strSupportedTypes)
                                            {
                                                if ((str != "") && (!(listLines.IndexOf(str) >= 0)))
                                                {
                                                    listLines.Add(str);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        listLines.Add(strLineNames);
                                    }

                                    // The whole accumulated list is walked again for each port, so
                                    // earlier ports' names are revisited; the Find on the marking
                                    // text keeps each name from being added twice.
                                    foreach (string str in listLines)
                                    {
                                        CurrentLineName = str;

                                        if (
                                            listMarking.Find(Item =>
                                                {
                                                    return (Item.Text == CurrentLineName);
                                                }
                                            ) == null)
                                        {
                                            // The decoded parts supply the record's leading-symbol
                                            // number (UGO_number) and line number, which end up in
                                            // the hidden FirstNumber and SecondNumber columns.
                                            StructLineName strctLineName = LineUtils.DecodeLineName(CurrentLineName);

                                            if (FindBusyLine(CurrentLineName) == false)
                                            {
                                                listMarking.Add(new CMarkingRecord(CurrentLineName,
                                                (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                                                strctLineName.UGO_number,
                                                strctLineName.Line_number,
                                                str != ""));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Second pass: each port that supports LsType but has no line_names gets a
                        // generated name made of the type's acronym and a number from
                        // LineUtils.GetUniqueLineNumber, which is given the names gathered so far.
                        foreach (XmlNode port in xml_nodelist)
                        {
                            string strLineNames = XmlUtils.GetAttributValue(port, "line_names", "");
                            string strSupported_Types = XmlUtils.GetAttributValue(port, "supported_types", "");

                            string[] strSupportedTypes = strSupported_Types.Split(';');

                            foreach (string str in strSupportedTypes)
                            {
                                if ((str == LsType) && (strLineNames == ""))
                                {
                                    // The generated name depends on listLines, which already holds
                                    // the hand-entered names from the first pass and the names
                                    // generated for earlier ports in this pass.
                                    CurrentLineName = XmlUtils.GetAcronymByLineType(LsType) + LineUtils.GetUniqueLineNumber(LsType, listLines);
                                    StructLineName strctLineName = LineUtils.DecodeLineName(CurrentLineName);

                                    if (
                                        listMarking.Find(Item =>
                                            {
                                                return (Item.Text == CurrentLineName);
                                            }
                                            ) == null
                                        )
                                    {
                                        if (FindBusyLine(CurrentLineName) == false)
                                        {
                                            listMarking.Add(new CMarkingRecord(CurrentLineName,
                                            (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                                            strctLineName.UGO_number,
                                            strctLineName.Line_number,
                                            strLineNames != ""));
                                        }

                                        // The name is remembered even when it is busy in the grid,
                                        // so the next port's call to GetUniqueLineNumber sees it
                                        // in listLines.
                                        listLines.Add(CurrentLineName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a device there is exactly one candidate. For example, acronym "K" with a
                // returned number "3" shows "K3" in the disabled combo, and it is offered only if
                // no grid row already uses "K3".
                vPositNumber = LineUtils.GetUniqueLineNumber(LsType, null);
                cmbMarking.DropDownStyle = ComboBoxStyle.Simple;
                cmbMarking.Enabled = false;
                cmbMarking.Text = Acronym + vPositNumber;

                CurrentLineName = Acronym + vPositNumber;
                StructLineName strctLineName = LineUtils.DecodeLineName(CurrentLineName);

                if (
                    listMarking.Find(Item =>
                        {
                            return (Item.Text == CurrentLineName);
                        }
                        ) == null
                     &&
                    (FindBusyLine(CurrentLineName) == false)
                    )
                {
                    listMarking.Add(new CMarkingRecord(CurrentLineName, Acronym, strctLineName.UGO_number, strctLineName.Line_number, false));
                }
            }

            // The list is sorted by CMarkingRecord's own ordering before it is shown, so the
            // display order does not depend on the order of the ports.
            listMarking.Sort();

            // Заполнение списка маркеров
            cmbMarking.Items.AddRange(listMarking.ToArray());
            // The first entry whose IsBusy is false is selected by default; if every entry is
            // busy, the first entry is kept.
            if (cmbMarking.Items.Count > 0)
            {
                // Ищем первый свободный
                for (int i = 0; i < cmbMarking.Items.Count; i++)
                {
                    CMarkingRecord item = (CMarkingRecord) cmbMarking.Items[i];
                    if (item.IsBusy == false)
                    {
                        cmbMarking.SelectedIndex = i;
                        return;
                    }
                }

                // Все линии заняты, оставляем первую запись
                cmbMarking.SelectedIndex = 0;
            }
        }

        // =============================================================================
        // Обработка события нажатия кнопки "Добавить"
        // =============================================================================
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // Adds the chosen marking as a grid row and attaches a cable picker to it. The method
            // does nothing without a line type, without any marking, or when the marking is
            // already in the grid.
            int i;
            int CabelIndex = 0;
            string addedCabelName = "";
            string addedCabelData = "";

            if (cmbLineType.SelectedIndex < 0)
            {
                return;
            }

            string LsType = (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).LineType;
            string CabelID = (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Cabel_ID;
            string Layer = (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Layer;

            if (cmbMarking.Items.Count < 1)
            {
                return;
            }

            if (FindBusyLine((cmbMarking.SelectedItem as CMarkingRecord).Text))
                return;

            // The values follow the column order: marking, line type text, cable (filled below),
            // then the hidden line type, layer, path, leading-symbol number and line number.
            // SaveCurrentCabel and BtnSave_Click read these cells by name.
            i = dgvCabList.Rows.Add(new object[] {
                    (cmbMarking.SelectedItem as CMarkingRecord).Text,
                    (cmbLineType.SelectedItem as CRSLineTypeRecord).Text,
                    null,
                    LsType,
                    Layer,
                    vPath,
                    (cmbMarking.SelectedItem as CMarkingRecord).FirstNumber,
                    (cmbMarking.SelectedItem as CMarkingRecord).SecondNumber
                });

            // Each row gets its own item list. Items are CItemWithValue objects that show Text and
            // whose Value is the cable's whole XML.
            DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)dgvCabList.Rows[i].Cells["CabelDescription"];
            cb.AutoComplete = true;
            cb.DisplayMember = "Text";
            cb.ValueMember = "Value";

            dgvCabList.CurrentCell = dgvCabList.Rows[i].Cells[0];

            List<CItemWithValue> itemsList = new List<CItemWithValue>();
            try
            {
                // Every cable element anywhere in Globals.xmlEquipment is offered. One with id "0"
                // is kept apart and placed first; if several have that id, the last one wins.
                XmlNodeList xml_nodelist = Globals.xmlEquipment.SelectNodes("//cable");

                foreach (XmlNode cab in xml_nodelist)
                {
                    string strText = XmlUtils.GetAttributValue(cab, "name", "");
                    string strID = XmlUtils.GetAttributValue(cab, "id", "");
                    string strTag = XmlUtils.GetAttributValue(cab, "tag", "");
                    string strBrand = XmlUtils.GetAttributValue(cab, "brand", "");

                    if (strID == "0")
                    {
                        addedCabelName = strText;
                        addedCabelData = cab.OuterXml;
                    }
                    else
                    {
                        itemsList.Add(new CItemWithValue(strText, cab.OuterXml, strID));
                    }
                }
            }
            finally 
            {
                // This runs in finally so the picker is filled even if reading the cables throws
                // partway; the exception still leaves the method afterwards.
                if ((addedCabelName != "") && (addedCabelData != ""))
                {
                    cb.Items.Add(new CItemWithValue(addedCabelName, addedCabelData, "0"));
                }

                // The other cables are sorted by name with string.CompareTo, which compares
                // culturally rather than by ordinal.
                itemsList.Sort(
                    delegate(CItemWithValue Item1, CItemWithValue Item2)
                    {
                        return Item1.Text.CompareTo(Item2.Text);
                    }
                );
                foreach (CItemWithValue item in itemsList)
                {
                    int ind = cb.Items.Add(new CItemWithValue(item.Text, item.Value, item.ID));
                    // CabelIndex is the picker index of the cable whose id equals the line type's
                    // configured Cabel_ID. For example, with an id "0" entry followed by sorted
                    // cables "A" and "B" where "B" matches, the indices are 0, 1 and 2, so
                    // CabelIndex is 2. With no match it stays 0.
                    if (item.ID == CabelID)
                    {
                        CabelIndex = ind;
                    }
                }

                itemsList = null;
            }     
        

            if (cb.Items.Count > 0)
            {
                if (CabelIndex < cb.Items.Count)
                {
                    // The cell value is set to the CItemWithValue object itself, which is why
                    // SaveCurrentCabel and BtnSave_Click handle both an item and a plain string.
                    dgvCabList.Rows[i].Cells[CabelDescription.Name].Value = ((DataGridViewComboBoxCell)dgvCabList.Rows[i].Cells[CabelDescription.Name]).Items[CabelIndex];
                }
            }

            // После того как внесли маркер в таблицу, формируем правило для маркеров
            FillMarking((cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).LineType);

            // После того как внесли маркер в таблицу, запускаем определение количества линий связи в таблице
            // Чтобы потом прокладывать кабель по количеству найденных.
            int CurLines = -1;
            if (dgvCabList.CurrentCell != null)
            {
                CurLines = dgvCabList.CurrentCell.RowIndex;
            }
            // Drawing is possible once the grid has a current cell, which means at least one row
            // exists.
            btnDraw.Enabled = (CurLines >= 0);
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (dgvCabList.CurrentCell != null)
            {
                // Only the row holding the current cell is removed. FillMarking then runs again so
                // the freed marking can be offered once more.
                int indSelectedRow = dgvCabList.CurrentCell.RowIndex;
                if (indSelectedRow >= 0)
                {
                    DataGridViewRow row = dgvCabList.Rows[indSelectedRow];
                    dgvCabList.Rows.Remove(row);

                    FillMarking((cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                        (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).LineType);
                }
            }
            // После того как внесли маркер в таблицу, запускаем определение количества линий связи в таблице
            // Чтобы потом прокладывать кабель по количеству найденных.
            int CurLines = -1;
            if (dgvCabList.CurrentCell != null)
            {
                CurLines = dgvCabList.CurrentCell.RowIndex;
            }
            // After deleting the last row there is no current cell, so the Draw button is disabled
            // again.
            btnDraw.Enabled = (CurLines >= 0);
        }

        /// <summary>
        /// Writes the cable chosen in the current row into the cable_id element of that row's line
        /// type configuration. Only the current row is handled; the other rows' cables are not
        /// stored in the configuration.
        /// </summary>
        private void SaveCurrentCabel()
        {
            if (dgvCabList.CurrentCell != null)
            {
                XmlNode node;

                int indSelectedRow = dgvCabList.CurrentCell.RowIndex;
                if (indSelectedRow >= 0)
                {
                    // The hidden LineType column holds the line_types child element name, which is
                    // why it can be used as a step in the XPath below.
                    string LineType = dgvCabList.Rows[indSelectedRow].Cells["LineType"].Value.ToString();

                    string value;
                    // BtnAdd_Click sets the cell value to the CItemWithValue itself. Once the user
                    // picks from the dropdown, the cell holds the ValueMember string instead (on
                    // Mono the shown text): the cell's item of that value or text gives the
                    // cable's OuterXml.
                    if (dgvCabList.Rows[indSelectedRow].Cells["CabelDescription"].Value is CItemWithValue)
                    {
                        value = (dgvCabList.Rows[indSelectedRow].Cells["CabelDescription"].Value as CItemWithValue).Value;
                    }
                    else
                    {
                        value = dgvCabList.Rows[indSelectedRow].Cells["CabelDescription"].Value.ToString();
                        foreach (CItemWithValue item in ((DataGridViewComboBoxCell)dgvCabList.Rows[indSelectedRow].Cells["CabelDescription"]).Items) if (item.Value == value || item.Text == value) value = item.Value;
                    }

                    doc2 = new XmlDocument();
                    // The resolved value must be a cable's XML. LoadXml throws for anything else,
                    // for example an empty string.
                    doc2.LoadXml(value);
                    XmlNode NodeCurrentCabel = doc2.DocumentElement;

                    string CabelID = XmlUtils.GetAttributValue(NodeCurrentCabel, "id", "");

                    XmlElement rootNode = Globals.xmlEquipment.DocumentElement;

                    XmlNode parent_1 = rootNode.SelectSingleNode("//layers");

                    // Записываем выбранный кабль в конфигурацию порта
                    XmlNode ConfigNode = rootNode.SelectSingleNode("//line_types//" + LineType);
                    if (ConfigNode != null)
                    {
                        node = ConfigNode.SelectSingleNode("cable_id");
                        if (node != null)
                        {
                            node.InnerText = CabelID;
                        }
                    }

                    // After the in-memory update, Globals.xmlSettings is saved to the path in
                    // Globals.ProjectSettings.
                    Globals.xmlSettings.Save(Globals.ProjectSettings);
                }
            }
        }

        // =============================================================================
        // Обработка события нажатия кнопки "Закрыть"
        // =============================================================================
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmCabelTrack_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is true, so the form receives these keys before its controls. Escape
            // closes the form from anywhere.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
                return;
            }
            if (this.ActiveControl == dgvCabList)
            {
                // Keys.Add is the numeric keypad plus. The shortcuts act only while the grid has
                // focus, so typing in the combos is not affected.
                if (e.KeyCode == Keys.Add)
                {
                    BtnAdd_Click(null, null);
                    return;
                }
                if (e.KeyCode == Keys.Delete)
                {
                    BtnDelete_Click(null, null);
                    return;
                }
            }
        }

        private void CmbLineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each change of line type rebuilds the offered markings for the new type.
            FillMarking((cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Acronym,
                (cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).LineType);
        }

        private void DgvCabList_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono's list editor opens with no item chosen (it looks for the cell's text among the
            // cables) and stores "" when left without a pick: the cable the cell shows is chosen.
            ComboBox list = e.Control as ComboBox;
            // When several cables share the shown text, the loop keeps assigning and the last
            // match ends up selected.
            if (list != null && list.SelectedIndex < 0)
                foreach (CItemWithValue item in list.Items) if (item.Text == Convert.ToString(dgvCabList.CurrentCell.Value)) list.SelectedItem = item;
        }

        private void CmbMarking_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The description comes from the selected line type's Cabel_ID as loaded on Shown, not
            // from the marking, so every marking of one type shows the same text.
            string strCabelName = XmlUtils.GetFullCabelName((cmbLineType.Items[cmbLineType.SelectedIndex] as CRSLineTypeRecord).Cabel_ID);

            this.richTextBox1.Text = strCabelName;
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Сохраняем данные о текущем кабеле
            SaveCurrentCabel();

            // The form is hidden rather than closed so its grid can still be read below; the outer
            // finally closes it at the end.
            this.Visible = false;

            try
            {
                List<StructSelectedLine> selectedItems = new List<StructSelectedLine>();
                // AutoCAD requires a document lock to change the drawing from a form; the lock and
                // the transaction are held until DrawCabel_Continue returns.
                using (DocumentLock thisDrawingLock = doc.LockDocument())
                {
                    // Занесение введенных кабелей в список
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        // Any exception while reading the rows is swallowed and makes the
                        // transaction abort instead of commit. DrawCabel_Continue still runs in
                        // finally with the items collected before the failure.
                        bool blnCommitedState = true;
                        try
                        {
                            foreach (DataGridViewRow row in this.dgvCabList.Rows)
                            {
                                string LineType = row.Cells["LineType"].Value.ToString();

                                StructSelectedLine _item = new StructSelectedLine();

                                // If reading the name or type throws, the finally part still fills
                                // the remaining fields and adds the item, and only then does the
                                // exception reach the outer catch and end the loop.
                                try
                                {
                                    _item.SelectedLineName = row.Cells["NameLC"].Value.ToString();
                                    _item.SelectedLineType = row.Cells["LineType"].Value.ToString();
                                }
                                finally
                                {
                                    _item.Path = row.Cells["Path"].Value.ToString();
                                    _item.FirstNumber = row.Cells["FirstNumber"].Value.ToString();
                                    _item.SecondNumber = row.Cells["SecondNumber"].Value.ToString();
                                    _item.SelectedLineLayer = row.Cells["Layer"].Value.ToString();
                                    if (row.Cells["CabelDescription"].Value is CItemWithValue)
                                    {
                                        _item.CabelDescription = (row.Cells["CabelDescription"].Value as CItemWithValue).Value;
                                    }
                                    else
                                    {
                                        _item.CabelDescription = row.Cells["CabelDescription"].Value.ToString();
                                        foreach (CItemWithValue item in ((DataGridViewComboBoxCell)row.Cells["CabelDescription"]).Items) if (item.Value == _item.CabelDescription || item.Text == _item.CabelDescription) _item.CabelDescription = item.Value;
                                    }
                                    // DrawCabel_Continue takes the cable from Cabel_ID: the id of the chosen cable's XML
                                    doc2.LoadXml(_item.CabelDescription);
                                    _item.Cabel_ID = XmlUtils.GetAttributValue(doc2.DocumentElement, "id", "");

                                    // Items are added in grid row order, and that order is the one
                                    // DrawCabel_Continue receives.
                                    selectedItems.Add(_item);
                                }
                            }
                        }
                        catch
                        {
                            blnCommitedState = false;
                        }
                        finally
                        {
                            if (blnCommitedState == true)
                            {
                                tr.Commit();
                            }
                            else
                            {
                                tr.Abort();                            
                            }

                            LinkObjects.DrawCabel_Continue(doc, StartPoint, selectedItems);
                        }
                    }
                }
            }
            finally
            {
                // The form is closed whether drawing succeeds or throws.
                this.Close();
            }
        }

        /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Designer-generated cleanup that releases the component container when it was created.
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLineCreate));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDraw = new System.Windows.Forms.Button();
            this.lblDevice = new System.Windows.Forms.Label();
            this.lblLineType = new System.Windows.Forms.Label();
            this.cmbLineType = new System.Windows.Forms.ComboBox();
            this.lblPositionName = new System.Windows.Forms.Label();
            this.cmbMarking = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgvCabList = new System.Windows.Forms.DataGridView();
            this.NameLC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LineName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CabelDescription = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.LineType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FirstNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SecondNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.edtDevice = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnDraw);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 375);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(654, 37);
            this.panel1.TabIndex = 26;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(534, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // btnDraw
            // 
            this.btnDraw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDraw.Enabled = false;
            this.btnDraw.Location = new System.Drawing.Point(421, 5);
            this.btnDraw.Name = "btnDraw";
            this.btnDraw.Size = new System.Drawing.Size(107, 27);
            this.btnDraw.TabIndex = 0;
            this.btnDraw.Text = "Чертить";
            this.btnDraw.UseVisualStyleBackColor = true;
            this.btnDraw.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // lblDevice
            // 
            this.lblDevice.AutoSize = true;
            this.lblDevice.Location = new System.Drawing.Point(12, 15);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(70, 13);
            this.lblDevice.TabIndex = 27;
            this.lblDevice.Text = "Устройство:";
            // 
            // lblLineType
            // 
            this.lblLineType.AutoSize = true;
            this.lblLineType.Location = new System.Drawing.Point(12, 48);
            this.lblLineType.Name = "lblLineType";
            this.lblLineType.Size = new System.Drawing.Size(92, 13);
            this.lblLineType.TabIndex = 29;
            this.lblLineType.Text = "Тип линии связи";
            // 
            // cmbLineType
            // 
            this.cmbLineType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLineType.FormattingEnabled = true;
            this.cmbLineType.Location = new System.Drawing.Point(125, 45);
            this.cmbLineType.Name = "cmbLineType";
            this.cmbLineType.Size = new System.Drawing.Size(517, 21);
            this.cmbLineType.TabIndex = 30;
            this.cmbLineType.SelectedIndexChanged += new System.EventHandler(this.CmbLineType_SelectedIndexChanged);
            // 
            // lblPositionName
            // 
            this.lblPositionName.AutoSize = true;
            this.lblPositionName.Location = new System.Drawing.Point(12, 80);
            this.lblPositionName.Name = "lblPositionName";
            this.lblPositionName.Size = new System.Drawing.Size(70, 13);
            this.lblPositionName.TabIndex = 31;
            this.lblPositionName.Text = "Маркировка";
            // 
            // cmbMarking
            // 
            this.cmbMarking.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMarking.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMarking.FormattingEnabled = true;
            this.cmbMarking.Location = new System.Drawing.Point(125, 80);
            this.cmbMarking.Name = "cmbMarking";
            this.cmbMarking.Size = new System.Drawing.Size(516, 21);
            this.cmbMarking.TabIndex = 32;
            this.cmbMarking.SelectedIndexChanged += new System.EventHandler(this.CmbMarking_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 117);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "Описание кабеля:";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(125, 114);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(517, 44);
            this.richTextBox1.TabIndex = 34;
            this.richTextBox1.Text = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dgvCabList);
            this.groupBox1.Controls.Add(this.toolStrip1);
            this.groupBox1.Location = new System.Drawing.Point(12, 167);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(631, 206);
            this.groupBox1.TabIndex = 35;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Список отводимых кабелей";
            // 
            // dgvCabList
            // 
            this.dgvCabList.AllowUserToAddRows = false;
            this.dgvCabList.AllowUserToDeleteRows = false;
            this.dgvCabList.AllowUserToResizeRows = false;
            this.dgvCabList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvCabList.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvCabList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCabList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.NameLC,
            this.LineName,
            this.CabelDescription,
            this.LineType,
            this.Layer,
            this.Path,
            this.FirstNumber,
            this.SecondNumber});
            this.dgvCabList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCabList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvCabList.Location = new System.Drawing.Point(3, 41);
            this.dgvCabList.MultiSelect = false;
            this.dgvCabList.Name = "dgvCabList";
            this.dgvCabList.RowHeadersWidth = 20;
            this.dgvCabList.Size = new System.Drawing.Size(625, 162);
            this.dgvCabList.TabIndex = 3;
            this.dgvCabList.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DgvCabList_EditingControlShowing);
            // 
            // NameLC
            // 
            this.NameLC.HeaderText = "Маркировка";
            this.NameLC.Name = "NameLC";
            this.NameLC.ReadOnly = true;
            // 
            // LineName
            // 
            this.LineName.HeaderText = "Тип линии связи";
            this.LineName.Name = "LineName";
            this.LineName.ReadOnly = true;
            // 
            // CabelDescription
            // 
            this.CabelDescription.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CabelDescription.HeaderText = "Описание кабеля";
            this.CabelDescription.Name = "CabelDescription";
            // 
            // LineType
            // 
            this.LineType.HeaderText = "Тип линии";
            this.LineType.Name = "LineType";
            this.LineType.Visible = false;
            // 
            // Layer
            // 
            this.Layer.HeaderText = "Слой";
            this.Layer.Name = "Layer";
            this.Layer.Visible = false;
            // 
            // Path
            // 
            this.Path.HeaderText = "Путь";
            this.Path.Name = "Path";
            this.Path.Visible = false;
            // 
            // FirstNumber
            // 
            this.FirstNumber.HeaderText = "Номер ведущего УГО";
            this.FirstNumber.Name = "FirstNumber";
            this.FirstNumber.Visible = false;
            // 
            // SecondNumber
            // 
            this.SecondNumber.HeaderText = "Номер линии";
            this.SecondNumber.Name = "SecondNumber";
            this.SecondNumber.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.toolStripSeparator1,
            this.btnDelete});
            this.toolStrip1.Location = new System.Drawing.Point(3, 16);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(625, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnAdd
            // 
            this.btnAdd.AutoSize = false;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(80, 22);
            this.btnAdd.Text = "Добавить";
            this.btnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnDelete
            // 
            this.btnDelete.AutoSize = false;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(80, 22);
            this.btnDelete.Text = "Удалить";
            this.btnDelete.ToolTipText = "Удалить";
            this.btnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // edtDevice
            // 
            this.edtDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edtDevice.Location = new System.Drawing.Point(125, 13);
            this.edtDevice.Name = "edtDevice";
            this.edtDevice.ReadOnly = true;
            this.edtDevice.Size = new System.Drawing.Size(517, 20);
            this.edtDevice.TabIndex = 36;
            // 
            // FrmLineCreate
            // 
            this.AcceptButton = this.btnDraw;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(654, 412);
            this.Controls.Add(this.edtDevice);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbMarking);
            this.Controls.Add(this.lblPositionName);
            this.Controls.Add(this.cmbLineType);
            this.Controls.Add(this.lblLineType);
            this.Controls.Add(this.lblDevice);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(670, 450);
            this.Name = "FrmLineCreate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Отведение кабеля";
            this.Shown += new System.EventHandler(this.FrmCabelTrack_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmCabelTrack_KeyDown);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCabList)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClose;
        /// <summary>
        /// Draw button, wired to BtnSave_Click and set as the form's AcceptButton, so Enter
        /// triggers it once it is enabled; it starts disabled until a row is added.
        /// </summary>
        private System.Windows.Forms.Button btnDraw;
        private System.Windows.Forms.Label lblDevice;
        private System.Windows.Forms.Label lblLineType;
        /// <summary>
        /// Holds CRSLineTypeRecord items; its selection drives FillMarking and provides the type,
        /// layer and cable id for new rows.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbLineType;
        private System.Windows.Forms.Label lblPositionName;
        /// <summary>
        /// Holds CMarkingRecord items built by FillMarking; the selected item's Text becomes the
        /// NameLC value of a new row.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbMarking;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Grid of lines to draw; users cannot add or delete rows directly, so rows change only
        /// through BtnAdd_Click and BtnDelete_Click.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvCabList;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.TextBox edtDevice;
        /// <summary>
        /// Marking column that FindBusyLine checks to keep names unique across rows.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn NameLC;
        private System.Windows.Forms.DataGridViewTextBoxColumn LineName;
        /// <summary>
        /// The only editable column. Its cell value is either a CItemWithValue set by BtnAdd_Click
        /// or a string stored by the editor after the user picks a cable.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn CabelDescription;
        /// <summary>
        /// Hidden columns from here on carry the line type, layer, path and the two numbers that
        /// BtnSave_Click copies into each StructSelectedLine.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn LineType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Layer;
        private System.Windows.Forms.DataGridViewTextBoxColumn Path;
        private System.Windows.Forms.DataGridViewTextBoxColumn FirstNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn SecondNumber;
    }
}
