/*
 * Lets the user pick device blocks in the active AutoCAD drawing and swap each one for another
 * equipment type from the catalog in Globals.xmlEquipment. SelectItems_Click gathers the picked
 * entities through SelectUgo and fills the left grid from their UgoRecord entries in
 * Globals.UgoList. Each change of selection there filters the catalog into the right grid, through
 * DeviceCompatibilityService when the first picked device has ports and by matching category
 * otherwise. Choosing one candidate fills the property grid and enables Replace_button. Save_Click
 * then rebuilds every picked device's XML from the chosen catalog node, carries over placement,
 * zone and port-line data, updates its record, swaps the block reference when the block name
 * differs, and redraws through one BaseUtils.UpdateDwg call. Ctrl plus the mouse wheel zooms each
 * device grid on its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Color = Autodesk.AutoCAD.Colors.Color;
using Point = System.Windows.Point;

namespace TelroVex
{
    /// <summary>
    /// Логика взаимодействия для UgoReplace.xaml
    /// </summary>
    public partial class UgoReplace : Window
    {
        /// <summary>
        /// Devices taken from the drawing, bound to oldDataGrid. The list is refilled by
        /// SelectItems_Click, and its CollectionChanged handler resets the status labels whenever
        /// it becomes empty.
        /// </summary>
        private ObservableCollection<ImageItem> _listOldItems;
        /// <summary>
        /// Candidate replacement devices built from catalog nodes and bound to newDataGrid. Every
        /// branch of OldDataGrid_SelectionChanged clears it before refilling, so it only ever
        /// reflects the current left-hand selection.
        /// </summary>
        private ObservableCollection<ImageItem> _listNewItems;
        /// <summary>
        /// Name/value rows shown in InfoDataGrid for the single chosen replacement; rows with
        /// IsHeader set act as section titles ("main" and "characteristics").
        /// </summary>
        private ObservableCollection<PropertyRow> _listInfoItems;

        /// <summary>
        /// Grid currently under the mouse pointer. It is set on MouseEnter and cleared on
        /// MouseLeave, and the wheel handler zooms a grid only while it is this one.
        /// </summary>
        private DataGrid _activeDataGrid = null;
        /// <summary>
        /// Zoom factors kept separately for oldDataGrid (1) and newDataGrid (2), so zooming one
        /// grid does not change the other; both start at 1.0 (unscaled).
        /// </summary>
        private double _currentScale1 = 1.0;
        private double _currentScale2 = 1.0;
        /// <summary>
        /// Each Ctrl+wheel notch moves the scale by 0.1, clamped to the range 0.5 to 2.0. For
        /// example 1.0 becomes 1.1 on a forward notch, while at 2.0 a further forward notch leaves
        /// it at 2.0.
        /// </summary>
        private const double ScaleStep = 0.1;
        private const double MinScale = 0.5;
        private const double MaxScale = 2.0;

        /// <summary>
        /// Every equipment element anywhere in the catalog, selected once per window. As a field
        /// initializer it runs before the constructor body, so Globals.xmlEquipment must already be
        /// loaded when the window is created; both category loops and FindNewDevices read this same
        /// list.
        /// </summary>
        XmlNodeList globalsEquipmentNodes = Globals.xmlEquipment.SelectNodes("//equipment");
        /// <summary>
        /// Binds the three collections to their grids and hooks the selection handlers. Only the
        /// old list's CollectionChanged is watched; the new list is managed directly by the
        /// selection handlers.
        /// </summary>
        public UgoReplace()
        {
            InitializeComponent();

            _listOldItems = new ObservableCollection<ImageItem>();
            _listNewItems = new ObservableCollection<ImageItem>();
            _listInfoItems = new ObservableCollection<PropertyRow>();

            oldDataGrid.ItemsSource = _listOldItems;
            newDataGrid.ItemsSource = _listNewItems;
            InfoDataGrid.ItemsSource = _listInfoItems;

            oldDataGrid.SelectionChanged += OldDataGrid_SelectionChanged;
            newDataGrid.SelectionChanged += NewDataGrid_SelectionChanged;
            _listOldItems.CollectionChanged += _listOldItems_CollectionChanged;
        }

        /// <summary>
        /// Reacts only when the old list becomes empty, which happens on each Clear in
        /// SelectItems_Click before it refills. It restores the initial prompts (bold black for the
        /// old grid, grey for the new one) and disables Replace; adding items does nothing here.
        /// </summary>
        private void _listOldItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_listOldItems.Count == 0)
            {
                StatusTextOld.Text = "Выбрать заменяемые устройства:";
                StatusTextOld.Foreground = Brushes.Black;
                StatusTextOld.FontWeight = FontWeights.Bold;

                StatusTextNew.Text = "Заменяющее устройство...";
                StatusTextNew.Foreground = Brushes.Gray;
                StatusTextNew.FontWeight = FontWeights.Normal;

                Replace_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Drives the candidate list from the left-hand selection in three cases by count. None
        /// selected resets everything. One selected filters by ports through FindNewDevices when
        /// the device XML has any port element, and by category otherwise. Several selected first
        /// checks that they can share a replacement: by common ports when the first one has ports,
        /// or by all sharing the first one's category; incompatible selections show a red message
        /// and an empty candidate list. Replace stays disabled in every branch until a candidate is
        /// picked in the right grid.
        /// </summary>
        private void OldDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (oldDataGrid.SelectedItems.Count == 0) // не выбран ни один объект
            {
                StatusTextOld.Text = "Выбрать заменяемые устройства:";
                StatusTextOld.Foreground = Brushes.Black;
                StatusTextOld.FontWeight = FontWeights.Bold;

                StatusTextNew.Text = "Заменяющее устройство...";
                StatusTextNew.Foreground = Brushes.Gray;
                StatusTextNew.FontWeight = FontWeights.Normal;

                _listNewItems.Clear();

                Replace_button.IsEnabled = false;
            }
            else if (oldDataGrid.SelectedItems.Count == 1) // выбрано одно устройство
            {
                // The stored XmlContent is parsed afresh on each selection change; ".//port"
                // counts port elements at any depth under the device root, so nested ports still
                // send the device down the port-based branch.
                var Item = oldDataGrid.SelectedItems[0] as ImageItem;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Item.XmlContent);
                var dataNode = xmlDoc.DocumentElement;
                var portNodes = dataNode.SelectNodes(".//port");
                // Null when the device has no category attribute. The category loop below then
                // keeps only catalog entries that also lack the attribute, since null compared
                // with null is equal.
                string categoryValue = dataNode.Attributes?["category"]?.Value;

                if (portNodes.Count > 0) // если есть порты, то есть предварительное ограничение на совместимые объекты
                {
                    StatusTextOld.Text = $"Выбрано заменяемое устройство: {oldDataGrid.SelectedItems.Count} шт.";
                    StatusTextOld.Foreground = Brushes.Blue;
                    StatusTextOld.FontWeight = FontWeights.Bold;

                    StatusTextNew.Text = "Выбрать заменяющее устройство:";
                    StatusTextNew.Foreground = Brushes.Black;
                    StatusTextNew.FontWeight = FontWeights.Bold;

                    _listNewItems.Clear();

                    // With a single selection this list holds just that one root node, but
                    // FindNewDevices takes the same list shape used in the multi-selection branch.
                    List<XmlNode> oldsellist = new List<XmlNode>();
                    int CountOldSelected = oldDataGrid.SelectedItems.Count;
                    for (int i = 0; i < CountOldSelected; i++)
                    {
                        var OldItem = oldDataGrid.SelectedItems[i] as ImageItem;
                        XmlDocument xmldocold = new XmlDocument();
                        xmldocold.LoadXml(OldItem.XmlContent);
                        var dataNodeold = xmldocold.DocumentElement;
                        oldsellist.Add(dataNodeold);
                    }
                    // Null for the common ports means no port set is handed to the compatibility
                    // service; how it filters in that case is decided inside
                    // DeviceCompatibilityService.
                    FindNewDevices(oldsellist, null);
                    Replace_button.IsEnabled = false;
                }
                else // предварительного ограничения нет
                {
                    // пробегаем по всем объектам панели Equipment, отбираем совместимые
                    StatusTextOld.Text = $"Выбрано заменяемое устройство: {oldDataGrid.SelectedItems.Count} шт.";
                    // No port constraint exists, so every catalog equipment with exactly the same
                    // category string as the selected device becomes a candidate.
                    StatusTextOld.Foreground = Brushes.Blue;
                    StatusTextOld.FontWeight = FontWeights.Bold;

                    StatusTextNew.Text = "Выбрать заменяющее устройство:";
                    StatusTextNew.Foreground = Brushes.Black;
                    StatusTextNew.FontWeight = FontWeights.Bold;

                    _listNewItems.Clear();

                    // Walks the whole catalog list. Entries whose category differs are skipped;
                    // each remaining one becomes an ImageItem whose image is looked up in
                    // Globals.Imagelist3 by the image file name without its extension.
                    foreach (XmlNode child in globalsEquipmentNodes)
                    {
                        if (child.Attributes?["category"]?.Value != categoryValue) // категория не соответствует
                            continue;
                        string id = child.Attributes?["id"]?.Value;
                        string fileName = XmlUtils.GetXmlImageName(id, false);
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                        BitmapImage imageNew = Globals.Imagelist3[fileNameWithoutExtension];
                        // Catalog candidates are not yet in the drawing, so Handle, Name and
                        // Acronym stay null; Tag holds the catalog code shown later in the status
                        // line, and XmlContent keeps the catalog node for
                        // NewDataGrid_SelectionChanged.
                        _listNewItems.Add(new ImageItem
                        {
                            Handle = null,
                            Name = null,
                            equipmentId = id,
                            Tag = XmlUtils.GetAttributValue(child, "code", ""),
                            Description = XmlUtils.GetAttributValue(child, "name", ""),
                            Image = imageNew,
                            Acronym = null,
                            XmlContent = child.OuterXml
                        });
                    }
                }
            }
            else if (oldDataGrid.SelectedItems.Count > 1) // выбрано несколько устройств 
            {
                // Only the first selected item decides which multi-selection branch runs: its
                // ports decide between port checking and category checking, and its category is
                // the one the others must match.
                var Item = oldDataGrid.SelectedItems[0] as ImageItem;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Item.XmlContent);
                var dataNode = xmlDoc.DocumentElement;
                var portNodes = dataNode.SelectNodes(".//port");
                string categoryValue = dataNode.Attributes?["category"]?.Value;

                if (portNodes.Count > 0) // ПЕРВЫЙ выбранный объект из многих имеет порты
                {
                    // проверяем выбранные объекты на совместимость по первому выбранному порту
                    // если несколько совместимых портов, то берем первый попавшийся соединяющий эти объекты 
                    HashSet<string> commonPorts = CheckPortsCompatibility();
                    // CheckPortsCompatibility returns either null or a non-empty set, so this test
                    // passes exactly when the service found ports common to every selected device.
                    if (commonPorts != null && commonPorts.Count > 0)
                    {
                        StatusTextOld.Text = $"Выбрано заменяемых устройств: {oldDataGrid.SelectedItems.Count} шт.";
                        StatusTextOld.Foreground = Brushes.Blue;
                        StatusTextOld.FontWeight = FontWeights.Bold;

                        StatusTextNew.Text = "Выбрать заменяющее устройство:";
                        StatusTextNew.Foreground = Brushes.Black;
                        StatusTextNew.FontWeight = FontWeights.Bold;
                        Replace_button.IsEnabled = false;

                        _listNewItems.Clear();

                        List<XmlNode> oldsellist = new List<XmlNode>();
                        int CountOldSelected = oldDataGrid.SelectedItems.Count;
                        for (int i = 0; i < CountOldSelected; i++)
                        {
                            var OldItem = oldDataGrid.SelectedItems[i] as ImageItem;
                            XmlDocument xmldocold = new XmlDocument();
                            xmldocold.LoadXml(OldItem.XmlContent);
                            var dataNodeold = xmldocold.DocumentElement;
                            oldsellist.Add(dataNodeold);
                        }
                        // The common port set narrows the catalog search, so candidates must fit
                        // the port every selected device shares.
                        FindNewDevices(oldsellist, commonPorts);

                        // After the search the status line is chosen by the result: the normal
                        // prompt when candidates exist, a red "no compatible replacement" message
                        // otherwise. Replace stays disabled either way until one is picked.
                        if (_listNewItems.Count > 0)
                        {
                            StatusTextNew.Text = "Выбрать заменяющее устройство:";
                            StatusTextNew.Foreground = Brushes.Black;
                            StatusTextNew.FontWeight = FontWeights.Bold;
                            Replace_button.IsEnabled = false;
                        }
                        else
                        {
                            StatusTextNew.Text = "Нет совместимых заменяющих устройств!";
                            StatusTextNew.Foreground = Brushes.Red;
                            StatusTextNew.FontWeight = FontWeights.Bold;
                            Replace_button.IsEnabled = false;
                        }
                    }
                    else if (commonPorts == null || commonPorts.Count == 0)
                    {
                        StatusTextOld.Text = "Выбраны несовместимые устройства!";
                        StatusTextOld.Foreground = Brushes.Red;
                        StatusTextOld.FontWeight = FontWeights.Bold;

                        StatusTextNew.Text = "Заменяющее устройство...";
                        StatusTextNew.Foreground = Brushes.Gray;
                        StatusTextNew.FontWeight = FontWeights.Normal;

                        _listNewItems.Clear();
                        Replace_button.IsEnabled = false;
                    }
                }
                else
                {
                    // ПЕРВЫЙ выбранный объект из многих не имеет портов
                    // проверяем выделенные объекты на совпадение категорий
                    bool IsModeSelectIsValid = false;
                    // The loop starts at index 1 and compares each later item with the first one's
                    // category. The flag ends true only if every comparison matched; the first
                    // mismatch sets it false and stops. For categories A, A, B: i=1 sets true, i=2
                    // finds B and breaks with false. Because this branch has at least two items,
                    // the loop runs at least once.
                    _listNewItems.Clear();
                    Replace_button.IsEnabled = false;

                    int CountOldSelected = oldDataGrid.SelectedItems.Count;
                    for (int i = 1; i < CountOldSelected; i++)
                    {
                        var OldItem = oldDataGrid.SelectedItems[i] as ImageItem;
                        XmlDocument xmldocold = new XmlDocument();
                        xmldocold.LoadXml(OldItem.XmlContent);
                        var dataNodeold = xmldocold.DocumentElement;
                        string checkcategory = dataNodeold.Attributes?["category"]?.Value;
                            
                        if (checkcategory != categoryValue) // категории не совпадают
                        {
                            IsModeSelectIsValid = false;
                            break;
                        }
                        else
                        {
                            IsModeSelectIsValid = true;
                        }
                    }

                    if (!IsModeSelectIsValid) // выбраны несовместимые в режиме "за один раз несколько объектов!"
                    {
                        StatusTextOld.Text = "Выбраны несовместимые устройства!";
                        StatusTextOld.Foreground = Brushes.Red;
                        StatusTextOld.FontWeight = FontWeights.Bold;

                        StatusTextNew.Text = "Заменяющее устройство...";
                        StatusTextNew.Foreground = Brushes.Gray;
                        StatusTextNew.FontWeight = FontWeights.Normal;
                        _listNewItems.Clear();
                        Replace_button.IsEnabled = false;
                    }
                    else // режим за один раз несколько объектов
                    {
                        StatusTextOld.Text = $"Выбрано заменяемых устройств: {oldDataGrid.SelectedItems.Count} шт.";
                        StatusTextOld.Foreground = Brushes.Blue;
                        StatusTextOld.FontWeight = FontWeights.Bold;

                        StatusTextNew.Text = "Выбрать заменяющее устройство:";
                        StatusTextNew.Foreground = Brushes.Black;
                        StatusTextNew.FontWeight = FontWeights.Bold;

                        Replace_button.IsEnabled = false;
                        _listNewItems.Clear();

                        // Same category scan as in the single-selection case, using the first
                        // item's category, which all selected items were just shown to share.
                        foreach (XmlNode child in globalsEquipmentNodes)
                        {
                            if (child.Attributes?["category"]?.Value != categoryValue) // категория не соответствует
                                continue;
                            string id = child.Attributes?["id"]?.Value;
                            string fileName = XmlUtils.GetXmlImageName(id, false);
                            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                            BitmapImage imageNew = Globals.Imagelist3[fileNameWithoutExtension];
                            _listNewItems.Add(new ImageItem
                            {
                                Handle = null,
                                Name = null,
                                equipmentId = id,
                                Tag = XmlUtils.GetAttributValue(child, "code", ""),
                                Description = XmlUtils.GetAttributValue(child, "name", ""),
                                Image = imageNew,
                                Acronym = null,
                                XmlContent = child.OuterXml
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the status line and property grid from the right-hand selection. With nothing
        /// picked the prompt depends on whether old devices are selected; with exactly one picked,
        /// its code becomes the status text, Replace is enabled and the property rows are rebuilt.
        /// With more than one picked, no branch runs and the previous state stays.
        /// </summary>
        private void NewDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (newDataGrid.SelectedItems.Count == 0 && oldDataGrid.SelectedItems.Count > 0) // не выбран ни один объект для замены
            {
                StatusTextNew.Text = "Выбрать заменяющее устройство:";
                StatusTextNew.Foreground = Brushes.Black;
                StatusTextNew.FontWeight = FontWeights.Bold;
                Replace_button.IsEnabled = false;
            }
            else if (newDataGrid.SelectedItems.Count == 0 && oldDataGrid.SelectedItems.Count == 0) // не выбран ни один объект для замены
            {
                StatusTextNew.Text = "Заменяющее устройство...";
                StatusTextNew.Foreground = Brushes.Gray;
                StatusTextNew.FontWeight = FontWeights.Normal;
                Replace_button.IsEnabled = false;
            }
            else if (newDataGrid.SelectedItems.Count == 1) // выбрано одно устройство для замены
            {
                var newSelection = new ImageItem();
                 newSelection = newDataGrid.SelectedItems[0] as ImageItem;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(newSelection.XmlContent);
                var dataNode = xmlDoc.DocumentElement;
                // Tag was filled from the catalog "code" attribute when the candidate was built; a
                // null code shows as an empty status line.
                var FileName = newSelection.Tag;
                StatusTextNew.Text = FileName ?? "";
                StatusTextNew.Foreground = Brushes.Blue;
                StatusTextNew.FontWeight = FontWeights.Bold;
                Replace_button.IsEnabled = true;

                // заносим данные в свойства выбранного объекта
                _listInfoItems.Clear();
                // Reads the "date" attribute of the catalog's telrovex element and puts it into
                // the price row label, so the catalog must carry that element and attribute
                // whenever a candidate is picked.
                string DateMode = Globals.xmlEquipment.SelectSingleNode("//telrovex").Attributes["date"].Value;
                string newNodeId = newSelection.equipmentId;

                XmlNode globalsequipmentRoot = Globals.xmlEquipment.DocumentElement;
                if (globalsequipmentRoot != null)
                {
                    // The full catalog node is fetched again by id rather than reusing the item's
                    // XmlContent; the id is placed inside single quotes in the XPath predicate.
                    XmlNode nodenew = globalsequipmentRoot.SelectSingleNode($"//equipment[@id='{newNodeId}']");
                    if (nodenew != null)
                    {
                        string nodenewsource = nodenew.OuterXml;
                        XmlDocument xmlDocnewsource = new XmlDocument();
                        // The node is reparsed into its own document so that the "//prop" query
                        // below searches only this equipment; on the node inside the catalog
                        // document "//prop" would return props from every equipment.
                        xmlDocnewsource.LoadXml(nodenewsource);
                        var dataNodenewsource = xmlDocnewsource.DocumentElement;
                        // Rows: a header, then name, description, brand and price. A missing
                        // attribute gives a null value; for price, null plus " ₽" yields just "
                        // ₽", so a device without a price shows only the currency sign.
                        _listInfoItems.Add(new PropertyRow { Name = "Основные", Value = "", IsHeader = true });
                        _listInfoItems.Add(new PropertyRow { Name = "Наименование", Value = dataNodenewsource.Attributes?["name"]?.Value, IsHeader = false });
                        _listInfoItems.Add(new PropertyRow { Name = "Описание", Value = dataNodenewsource?.Attributes?["description"]?.Value, IsHeader = false });
                        _listInfoItems.Add(new PropertyRow { Name = "Производитель", Value = dataNodenewsource?.Attributes?["brand"]?.Value, IsHeader = false });
                        _listInfoItems.Add(new PropertyRow { Name = "Цена от " + DateMode, Value = dataNodenewsource?.Attributes?["price"]?.Value + " ₽", IsHeader = false });
                        // Any prop element in this equipment becomes a characteristic row of its
                        // name attribute and inner text, listed under a second header only when at
                        // least one exists.
                        XmlNodeList propsNewNodes = dataNodenewsource.SelectNodes("//prop");
                        if (propsNewNodes.Count > 0)
                        {
                            _listInfoItems.Add(new PropertyRow { Name = "Характиристики", Value = "", IsHeader = true });
                            foreach (XmlNode child in propsNewNodes)
                            {
                                _listInfoItems.Add(new PropertyRow { Name = child?.Attributes?["name"]?.Value, Value = child?.InnerText, IsHeader = false });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks DeviceCompatibilityService which catalog nodes can replace the selected devices,
        /// passing the whole catalog list, the first selected device's root as reference, all
        /// selected roots and the optional common port set, then rebuilds the candidate list from
        /// the result in the order returned. Candidate ids are read with an empty-string default.
        /// </summary>
        private void FindNewDevices(List<XmlNode> oldsellist, HashSet<string> commonPorts)
        {
            // старый объект

            var oldSelection = new ImageItem();
            // The reference device is always the first selected one, matching the rule that the
            // first selection decides the branch in OldDataGrid_SelectionChanged.
            oldSelection = oldDataGrid.SelectedItems[0] as ImageItem;
            XmlDocument xmlDocold = new XmlDocument();
            xmlDocold.LoadXml(oldSelection.XmlContent);
            var dataNodeold = xmlDocold.DocumentElement;

            List<XmlNode> compatibles = new List<XmlNode>();
            DeviceCompatibilityService deviceService = new DeviceCompatibilityService();
            compatibles = deviceService.FindCompatibleDevices(globalsEquipmentNodes, dataNodeold, oldsellist, commonPorts);
            // The list is cleared here as well, so the candidates always equal the service result
            // regardless of what the caller cleared before.
            _listNewItems.Clear();

            foreach (XmlNode compatibleNode in compatibles)
            {
                string id = XmlUtils.GetAttributValue(compatibleNode, "id", "");

                string fileName = XmlUtils.GetXmlImageName(id, false);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                BitmapImage imageNew = Globals.Imagelist3[fileNameWithoutExtension];
                _listNewItems.Add(new ImageItem
                {
                    Handle = null,
                    Name = null,
                    equipmentId = id,
                    Tag = XmlUtils.GetAttributValue(compatibleNode, "code", ""),
                    Description = XmlUtils.GetAttributValue(compatibleNode, "name", ""),
                    Image = imageNew,
                    Acronym = null,
                    XmlContent = compatibleNode.OuterXml
                });
            }
        }

        /// <summary>
        /// Parses every selected device's XML and asks
        /// DeviceCompatibilityService.AreAllDevicesCompatible for the ports they have in common. An
        /// empty result is turned into null, so callers see either null or a non-empty set.
        /// </summary>
        private HashSet<string> CheckPortsCompatibility()
        {
            DeviceCompatibilityService service = new DeviceCompatibilityService();
            //  собираем xml узлы выбранных объектов
            List<XmlNode> oldSel = new List<XmlNode>();
            // The count is read once before the loop; the selection cannot change while this runs
            // on the UI thread.
            int numOldSelected = oldDataGrid.SelectedItems.Count;
            for (int i = 0; i < numOldSelected; i++)
            {
                var Item = oldDataGrid.SelectedItems[i] as ImageItem;
                XmlDocument xmlDocold = new XmlDocument();
                xmlDocold.LoadXml(Item.XmlContent);
                var dataNodeold = xmlDocold.DocumentElement;
                oldSel.Add(dataNodeold);
            }
            // проверяем на совместимость по первому порту 
            HashSet <string> commonPorts =  service.AreAllDevicesCompatible(oldSel);
            if (commonPorts != null && commonPorts.Count > 0)
            {
                return commonPorts;
            }
            else return null;
        }

        /// <summary>
        /// Lets the user pick devices in the drawing and shows them in the left grid. SelectUgo
        /// returns null when nothing usable was picked, and then the grid keeps its previous
        /// contents. Each handle is matched to its UgoRecord; handles without a record are skipped.
        /// The image variant is chosen by comparing the drawing's block name with the catalog's
        /// block name for the device id.
        /// </summary>
        private void SelectItems_Click(object sender, RoutedEventArgs e)
        {
            List<string> UgoHandleList = TelroVex.UgoReplace.SelectUgo();
            if (UgoHandleList != null)
            {
                List<ImageItem> list = new List<ImageItem>();
                foreach (string UgoHandle in UgoHandleList)
                {
                    // The record is matched by handle string; SelectUgo produces handles as the
                    // decimal form of Handle.Value, so UgoRecord.Handle has to use the same form
                    // to be found.
                    UgoRecord Record = Globals.UgoList.Find((Item) => Item.Handle == UgoHandle);
                    if (Record != null)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(Record.XmlContent);
                        XmlNode dataNode = xmlDoc.DocumentElement;

                        string BlockName = "";
                        // A short read-only transaction per device; it is disposed without Commit,
                        // which in AutoCAD aborts it and is enough for reading.
                        Database db = Application.DocumentManager.MdiActiveDocument.Database;
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            BlockReference blRef = (BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, UgoHandle), OpenMode.ForRead);
                            // DynamicBlockTableRecord gives the dynamic block definition rather
                            // than the anonymous one a modified dynamic reference points to, so
                            // BlockName is the name the catalog knows.
                            BlockTableRecord blkDef = (BlockTableRecord)tr.GetObject(blRef.DynamicBlockTableRecord, OpenMode.ForRead);
                            BlockName = blkDef.Name;
                        }
                        string Id = XmlUtils.GetAttributValue(dataNode, "id", "");
                        string Code = XmlUtils.GetAttributValue(dataNode, "code", "");
                        string description = XmlUtils.GetAttributValue(dataNode, "name", "");

                        string ImageFileName = "";

                        // If the drawing uses the block that GetXmlBlockName returns for the
                        // "true" variant, the matching "true" image is shown; otherwise the
                        // "false" image. The chosen name is stored in
                        // ImageFileNameWithoutExtension so Save_Click can tell which variant the
                        // device used.
                        if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlBlockName(Id, true)) == BlockName)
                        {
                            ImageFileName = XmlUtils.GetXmlImageName(Id, true);
                        }
                        else
                        {
                            ImageFileName = XmlUtils.GetXmlImageName(Id, false);
                        }

                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(ImageFileName);
                        var image = Globals.Imagelist3[fileNameWithoutExtension];

                        // Name comes from the record's position name and equipmentId from the
                        // record, while Tag and Description come from the device XML; XmlContent
                        // is the record's XML, which Save_Click later parses.
                        list.Add(new ImageItem()
                        {
                            Handle = UgoHandle,
                            Name = Record.PositName,
                            equipmentId = Record.EquipmentID,
                            Tag = Code,
                            Description = description,
                            Image = image,
                            Acronym = Record.Acronym,
                            ImageFileNameWithoutExtension = fileNameWithoutExtension,
                            XmlContent = Record.XmlContent
                        });
                    }
                }

                // Sorted by acronym, then by position name, so devices of one kind sit together.
                // OrderBy is stable, so equal keys keep the drawing selection order.
                list = list.OrderBy(item => item.Acronym).ThenBy(item => item.Name).ToList();

                // Clearing fires _listOldItems_CollectionChanged with an empty list, resetting the
                // status labels before the sorted items are added one by one.
                _listOldItems.Clear();

                foreach (ImageItem item in list)
                {
                    _listOldItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Turns a GDI image into a frozen WPF BitmapImage by encoding it as PNG into memory and
        /// decoding it back. A null image gives null.
        /// </summary>
        private BitmapImage ConvertToBitmapImage(System.Drawing.Image img, int decodeSize = 64)
        {
            if (img == null)
                return null;

            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Writing left the stream at its end; rewinding lets the decoder read the PNG from
                // the first byte.
                ms.Position = 0;

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = ms;
                // OnLoad makes EndInit read the whole stream at once; without it the image would
                // try to read the MemoryStream after the using block has disposed it.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze(); // важно для кроссдоменного доступа

                return bitmap;
            }
        }

        // Отслеживание фокуса
        private void DataGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Records the grid the mouse entered; a sender that is not a DataGrid stores null and
            // so disables zooming.
            _activeDataGrid = sender as DataGrid;
        }

        private void DataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only the grid that is active clears it, so a late leave event from one grid cannot
            // wipe the grid just entered.
            if (_activeDataGrid == sender)
            {
                _activeDataGrid = null;
            }
        }

        // Обработчик колесика мыши с проверкой
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooms a device grid with Ctrl+wheel. The wheel is acted on only for the grid under
            // the mouse and only while either Ctrl key is held; otherwise the event passes on and
            // the grid scrolls as usual.
            var senderGrid = sender as DataGrid;

            // Выполняем только если это активный DataGrid
            if (senderGrid == _activeDataGrid)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Works on a copy of the grid's own factor. For example, at 1.9 a forward
                    // notch (positive Delta) gives min(2.0, 2.0) = 2.0 and a backward notch from
                    // 0.6 gives max(0.5, 0.5) = 0.5.
                    double currentScale;

                    // Определяем, какой DataGrid прокручивается
                    if (senderGrid == oldDataGrid)
                    {
                        currentScale = _currentScale1;
                    }
                    else if (senderGrid == newDataGrid)
                    {
                        currentScale = _currentScale2;
                    }
                    else
                    {
                        // Any grid other than the two device grids is left alone and the event is
                        // not marked handled.
                        return;
                    }

                    // Вычисляем новый масштаб
                    if (e.Delta > 0)
                        currentScale = Math.Min(MaxScale, currentScale + ScaleStep);
                    else
                        currentScale = Math.Max(MinScale, currentScale - ScaleStep);

                    // Применяем новый масштаб
                    if (senderGrid == oldDataGrid)
                    {
                        // The new factor is stored back into the field of the grid that scrolled
                        // and applied to that grid only.
                        _currentScale1 = currentScale;
                        ApplyScaleToDataGrid(oldDataGrid, currentScale);
                    }
                    else if (senderGrid == newDataGrid)
                    {
                        _currentScale2 = currentScale;
                        ApplyScaleToDataGrid(newDataGrid, currentScale);
                    }

                    // Marking the event handled keeps the Ctrl+wheel from also scrolling the
                    // grid's rows.
                    e.Handled = true;
                }
            }
        }

        // Масштабируем только указанный DataGrid
        private void ApplyScaleToDataGrid(DataGrid dataGrid, double scale)
        {
            // Resizes one device grid for the given factor. Column indexes are fixed: the old grid
            // needs at least three columns and the new one at least two. At scale 1.5 the image
            // column and row height both become 96, the second column's minimum 120, the old
            // grid's third column 300 to 1500 wide, and the font 21.
            if (dataGrid == null) return;

            // Только для этого DataGrid меняем размеры
            if (dataGrid == oldDataGrid)
            {
                // Масштабируем только колонки изображения
                dataGrid.Columns[0].Width = 64 * scale;
                // Width is reset to Auto after the minimum is changed so the column fits its
                // content again, but never below the scaled minimum.
                dataGrid.Columns[1].MinWidth = 80 * scale;
                dataGrid.Columns[1].Width = DataGridLength.Auto;
                dataGrid.Columns[2].MinWidth = 200 * scale;
                dataGrid.Columns[2].MaxWidth = 1000 * scale;
                dataGrid.Columns[2].Width = DataGridLength.Auto;
            }

            if (dataGrid == newDataGrid)
            {
                // Масштабируем только колонки изображения
                dataGrid.Columns[0].Width = 64 * scale;
                dataGrid.Columns[1].MinWidth = 80 * scale;
                dataGrid.Columns[1].Width = DataGridLength.Auto;
            }

            // Масштабируем только строки этого DataGrid
            dataGrid.RowHeight = 64 * scale;
            // Row height follows the image column width (both 64 × scale), so thumbnails grow
            // evenly; the font grows from the base size of 14.
            dataGrid.FontSize = 14 * scale;

            // Перерисовываем только этот DataGrid
            dataGrid.UpdateLayout();
        }

        /// <summary>
        /// Escape clears the left selection, which runs the zero-selection branch of
        /// OldDataGrid_SelectionChanged and so empties the candidate list.
        /// </summary>
        private void ImagesDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                oldDataGrid.SelectedItems.Clear();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A right click deselects every device in the left grid; marking it handled stops the
        /// default right-button handling.
        /// </summary>
        private void ImagesDataGrid_RightButtonHandler(object sender, MouseButtonEventArgs e)
        {
            oldDataGrid.UnselectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Replaces every selected old device with the single chosen catalog device. For each one
        /// it builds a new XML node from the catalog entry, carries over zones, circle and hatch
        /// handles, the zkps value, layer, handle, mounting heights, tree position and port line
        /// names, then updates the matching UgoRecord. When the block names differ, the old entity
        /// is erased and a new reference with its position-name attribute is inserted; otherwise
        /// only the record's XML changes. One UpdateDwg call redraws everything and the window
        /// closes.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            XmlDocument xmlDocold = new XmlDocument();
            XmlDocument xmlDocnew = new XmlDocument();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            string curDwgNumStr = BaseUtils.GetDwgID(doc.Name);

            // The drawing scale read here sets the new block's scale factors and the attribute
            // text height.
            StructDwgParam dwgparam = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            double CurrentDwgScale = dwgparam.Scale;

            // Set when an old device's controlled zone type is not among the new device's zones
            // and the first new zone type has to be used instead.
            bool HasChangedZKPSforDwg = false;
            foreach (object obj in oldDataGrid.SelectedItems)
            {
                string OldZKPS;

                ImageItem Data = null;
                string oldsource = "";
                string newsource = "";
                ImageItem imageItem = obj as ImageItem;
                if (imageItem != null)
                {
                    Data = obj as ImageItem;
                }
                // Items without XML are skipped. xmlDocold is reused, and each LoadXml replaces
                // the previous device's content.
                if (Data != null && Data.XmlContent != "")
                {
                    xmlDocold.LoadXml(Data.XmlContent);
                    var dataNodeold = xmlDocold.DocumentElement;
                    if (dataNodeold != null)
                    {
                        ImageItem nitemtemp = null;
                        // The replacement is always the first item picked in the right grid and is
                        // the same for every old device; Save_Click expects one to be picked.
                        nitemtemp = newDataGrid.SelectedItems[0] as ImageItem;

                        string PositType = XmlUtils.GetAttributValue(dataNodeold, "position_type", "");
                        string Acronym = XmlUtils.GetAttributValue(dataNodeold, "acronym", "");
                        string PositNumber = XmlUtils.GetAttributValue(dataNodeold, "position_number", "");
                        string PositName = XmlUtils.GetAttributValue(dataNodeold, "position_name", "");
                        string master_types = BaseUtils.Find_Master_Types(dataNodeold);
                        string address_count = XmlUtils.GetAttributValue(dataNodeold, "address_count", "");
                        // This local named Path hides System.IO.Path for the rest of the block,
                        // which is why later file-name calls spell out System.IO.Path.
                        string Path = XmlUtils.GetAttributValue(dataNodeold, "path", "");
                        string ParentHandle = XmlUtils.GetAttributValue(dataNodeold, "parent_handle", "");
                        string ParentLine = XmlUtils.GetAttributValue(dataNodeold, "parent_line", "");
                        string IsFixed = XmlUtils.GetAttributValue(dataNodeold, "is_fixed", "");
                        string self_number = XmlUtils.GetAttributValue(dataNodeold, "self_number", "");

                        string oldzones = XmlUtils.GetAttributValue(dataNodeold, "zones", "");

                        // для устройства, которое меняется, получим его тип контролируемой зоны
                        // чтобы перенести обратно на новое устройство
                        string oldzone_type = XmlUtils.GetAttributValue(dataNodeold, "zone_type", "");

                        // для устройства, которое меняется, получим Circle_Handle 
                        // чтобы перенести обратно на новое устройство
                        string Circle_Handle = XmlUtils.GetAttributValue(dataNodeold, "Circle_Handle", "");

                        // для устройства, которое меняется, получим Hatch_Handle 
                        // чтобы перенести обратно на новое устройство
                        string Hatch_Handle = XmlUtils.GetAttributValue(dataNodeold, "Hatch_Handle", "");

                        // для устройства, которое меняется, получим значение ЗКПС
                        // Логика: если ZKPS, есть, используем; иначе, у нового устройства без ЗКПС, атрибут присваиваем;
                        // в противном случае, если был контроль по ЗКПС, а для нового устройства отсутствует, атрибут запишется с пустой строкой
                        OldZKPS = XmlUtils.GetAttributValue(dataNodeold, "zkps", "-1s1aadg3xx23ssdf1");

                        // The resolved layer name is used for the new block reference; when it
                        // comes back empty, layer "0", which every drawing has, is used.
                        string layerName = BaseUtils.LayerName(XmlUtils.GetAttributValue(dataNodeold, "layer", ""));
                        if(layerName == "")
                            layerName = "0";
                            
                        string oldEquipmentId = XmlUtils.GetAttributValue(dataNodeold, "id", "");
                        string newEquipmentId = nitemtemp.equipmentId;
                            
                        bool IsHasZKPSChanged = false;
                        oldsource = Data.XmlContent;

                        // The drawing record is found by the handle the item came from; without a
                        // record the device is left unchanged.
                        UgoRecord OldRecord = Globals.UgoList.Find(I => I.Handle == Data.Handle);

                        if (OldRecord != null)
                        {
                            XmlNode globalsequipmentRoot = Globals.xmlEquipment.DocumentElement;
                            if(globalsequipmentRoot != null)
                            {
                                XmlNode nodenew = globalsequipmentRoot.SelectSingleNode($"//equipment[@id='{newEquipmentId}']");
                                if (nodenew != null)
                                {
                                    newsource = nodenew.OuterXml;
                                     
                                    // The catalog node is deep-copied into xmlDocnew so that
                                    // attributes created by xmlDocnew can be appended to it;
                                    // attributes from another document cannot be added to a node.
                                    // The copy is not appended to xmlDocnew itself.
                                    XmlNode nodecopy = xmlDocnew.ImportNode(nodenew, true);
                                        
                                    // ZonesStr lists the zone types the new device controls, each
                                    // once and ending with ";". The three differential or maximum
                                    // heat modes map to the heat type, the smoke mode to smoke,
                                    // and the combined mode to heat then smoke. For control types
                                    // [differential, combined] the result is "Тепловой;Дымовой;".
                                    string ZonesStr = "";
                                    string ZoneTypeStr = "";
                                    // Reads control_type values from the copied node's props
                                    // child, so this must run before props is removed from the
                                    // copy further down; the catalog entry is expected to have a
                                    // props child.
                                    foreach (XmlNode propnode in nodecopy.SelectSingleNode("props").SelectNodes("*[@var='@control_type']"))
                                    {
                                        string ZoneTypeTemp = "";
                                        if (propnode.InnerText == "Максимально-дифференциальный" || propnode.InnerText == "Дифференциальный" || propnode.InnerText == "Максимальный")
                                            ZoneTypeTemp = "Тепловой";
                                        else if (propnode.InnerText == "Дымовой")
                                            ZoneTypeTemp = "Дымовой";
                                        else if (propnode.InnerText == "Комбинированный")
                                        {
                                            ZoneTypeTemp = "Тепловой";
                                            if (!ZonesStr.Contains(ZoneTypeTemp))
                                                ZonesStr = ZonesStr + ZoneTypeTemp + ";";
                                            ZoneTypeTemp = "Дымовой";
                                        }

                                        if ((ZoneTypeTemp != "") && (!ZonesStr.Contains(ZoneTypeTemp)))
                                            ZonesStr = ZonesStr + ZoneTypeTemp + ";";
                                    }

                                    if (ZonesStr != "")
                                    {
                                        // The zones attribute is written only when at least one
                                        // zone type was found.
                                        XmlAttribute zoneattr = xmlDocnew.CreateAttribute("zones");
                                        zoneattr.Value = ZonesStr;
                                        nodecopy.Attributes.Append(zoneattr);
                                    }
                                    if (ZonesStr != "")
                                    {
                                        // The old zone type is kept when the new zones contain it;
                                        // otherwise the first listed type is taken. For old
                                        // "Дымовой" and new zones "Тепловой;" the substring up to
                                        // the first ";" gives "Тепловой" and the flag is raised.
                                        // The check is a substring search over the joined list.
                                        if (ZonesStr.Contains(oldzone_type))
                                        {
                                            ZoneTypeStr = oldzone_type;
                                        }
                                        else
                                        {
                                            ZoneTypeStr = ZonesStr.Substring(0, ZonesStr.IndexOf(';'));
                                            HasChangedZKPSforDwg = true;
                                        }
                                        XmlAttribute zonetypeattr = xmlDocnew.CreateAttribute("zone_type");
                                        zonetypeattr.Value = ZoneTypeStr;
                                        nodecopy.Attributes.Append(zonetypeattr);
                                    }

                                    // Circle and hatch handles tied to the old device move to the
                                    // new XML only when the old one had them.
                                    if (Circle_Handle != "")
                                    {
                                        XmlAttribute zonetypeattr = xmlDocnew.CreateAttribute("Circle_Handle");
                                        zonetypeattr.Value = Circle_Handle;
                                        nodecopy.Attributes.Append(zonetypeattr);
                                    }

                                    if (Hatch_Handle != "")
                                    {
                                        XmlAttribute zonetypeattr = xmlDocnew.CreateAttribute("Hatch_Handle");
                                        zonetypeattr.Value = Hatch_Handle;
                                        nodecopy.Attributes.Append(zonetypeattr);
                                    }


                                    // если oldZKPS "-1s1aadg3xx23ssdf1"
                                    // то у старого устройства не было атрибута zkps
                                    // и у нового устройства eго оформлять не нужно,
                                    // поэтому ждем пока не придет строка "", что означает, что для старого устройства контроль был, но не по ZKPS 
                                    if (OldZKPS != "-1s1aadg3xx23ssdf1")
                                    {
                                        // Both branches add zkps only when the new catalog entry
                                        // has a control_zone param whose default_value is "true".
                                        // This branch copies the old value, and the flag is set
                                        // only for a non-empty value; the flag later makes the
                                        // ZKPS record point at the new block's handle.
                                        XmlNode attrcontrolzone = nodenew.SelectSingleNode("params").SelectSingleNode("*[@name='control_zone']");
                                        if (attrcontrolzone != null && attrcontrolzone.Attributes["default_value"] != null &&
                                            attrcontrolzone.Attributes["default_value"].Value == "true")
                                        {
                                            XmlAttribute zkpsattr = xmlDocnew.CreateAttribute("zkps");
                                            zkpsattr.Value = OldZKPS;
                                            nodecopy.Attributes.Append(zkpsattr);

                                            if (OldZKPS != "")
                                                IsHasZKPSChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        // The old device had no zkps attribute, so a controlling
                                        // new device gets an empty zkps value.
                                        XmlNode attrcontrolzone = nodenew.SelectSingleNode("params").SelectSingleNode("*[@name='control_zone']");
                                        if (attrcontrolzone != null && attrcontrolzone.Attributes["default_value"] != null &&
                                            attrcontrolzone.Attributes["default_value"].Value == "true")
                                        {
                                            XmlAttribute zkpsattr = xmlDocnew.CreateAttribute("zkps");
                                            zkpsattr.Value = "";
                                            nodecopy.Attributes.Append(zkpsattr);     
                                            
                                            if (OldZKPS != "")
                                                IsHasZKPSChanged = true;
                                        }
                                    }
                                        

                                    // The layer attribute copies the old device's raw layer value,
                                    // not the name resolved above for the block reference.
                                    XmlAttribute attrLayer = xmlDocnew.CreateAttribute("layer");
                                    attrLayer.Value = XmlUtils.GetAttributValue(dataNodeold, "layer", "");
                                    nodecopy.Attributes.Append(attrLayer);

                                    // Handle and drawing id come from the old record so the new
                                    // XML still refers to the same drawing entity; the handle is
                                    // overwritten later if a new block reference is inserted.
                                    XmlAttribute attrhandle = xmlDocnew.CreateAttribute("handle");
                                    attrhandle.Value = OldRecord.Handle;
                                    nodecopy.Attributes.Append(attrhandle);

                                    XmlAttribute attrdwgId = xmlDocnew.CreateAttribute("dwgId");
                                    attrdwgId.Value = OldRecord.DwgID;
                                    nodecopy.Attributes.Append(attrdwgId);

                                    XmlAttribute attrequipmentid = xmlDocnew.CreateAttribute("equipment_id");
                                    attrequipmentid.Value = newEquipmentId;
                                    nodecopy.Attributes.Append(attrequipmentid);

                                    XmlNode Param_position_name = nodenew.SelectSingleNode("*//param[@name='position_name']");
                                    string Acronym1 = XmlUtils.GetAttributValue(Param_position_name, "default_value", "");
                                    XmlUtils.SetAttributValue(nodecopy, "acronym", Acronym1);

                                    XmlNode Param_position_type = nodenew.SelectSingleNode("*//param[@name='position_type']");
                                    string PositType1 = XmlUtils.GetAttributValue(Param_position_type, "default_value", "");

                                    XmlUtils.SetAttributValue(nodecopy, "position_type", PositType1);

                                    // address_count comes from the catalog prop with var
                                    // "@address_count", or is written empty when the entry has no
                                    // such prop.
                                    string address_count1 = "";
                                    if (nodenew.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']") != null)
                                    {
                                        address_count1 = nodenew.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']").InnerText;

                                    }
                                    XmlUtils.SetAttributValue(nodecopy, "address_count", address_count1);

                                    // Ceiling, mounting and cabling heights and the mounting angle
                                    // are copied only when the old device had them, so the new XML
                                    // gains no attributes the old one lacked.
                                    if (dataNodeold.Attributes["ceiling_height"] != null)
                                    {
                                        XmlAttribute attrceilingheight = xmlDocnew.CreateAttribute("ceiling_height");
                                        attrceilingheight.Value = dataNodeold.Attributes["ceiling_height"].Value;
                                        nodecopy.Attributes.Append(attrceilingheight);
                                    }

                                    if (dataNodeold.Attributes["mounting_angle"] != null)
                                    {
                                        XmlAttribute attrmountingangle = xmlDocnew.CreateAttribute("mounting_angle");
                                        attrmountingangle.Value = dataNodeold.Attributes["mounting_angle"].Value;
                                        nodecopy.Attributes.Append(attrmountingangle);
                                    }

                                    if (dataNodeold.Attributes["mounting_height"] != null)
                                    {
                                        XmlAttribute attrmountingheight = xmlDocnew.CreateAttribute("mounting_height");
                                        attrmountingheight.Value = dataNodeold.Attributes["mounting_height"].Value;
                                        nodecopy.Attributes.Append(attrmountingheight);
                                    }

                                    if (dataNodeold.Attributes["cabling_height"] != null)
                                    {
                                        XmlAttribute attrcablingheight = xmlDocnew.CreateAttribute("cabling_height");
                                        attrcablingheight.Value = dataNodeold.Attributes["cabling_height"].Value;
                                        nodecopy.Attributes.Append(attrcablingheight);
                                    }
                                        
                                    // The new position name is built from the old tree path, the
                                    // line part taken from the old name, the new type, acronym and
                                    // address count, and the old number and self number, so the
                                    // label reflects the new device while keeping its place and
                                    // number.
                                    string LineLimbers = UgoUtils.GetLineLimbersFromUgo(PositName);
                                    string NewPositName = UgoUtils.GetUgoName(Path, LineLimbers, XmlUtils.GetAttributValue(nodecopy, "position_type", ""), XmlUtils.GetAttributValue(nodecopy, "acronym", ""), PositNumber, XmlUtils.GetAttributValue(nodecopy, "address_count", ""), self_number);


                                    // Tree links (parent handle and line, path), self number and
                                    // the fixed flag come from the old device so the replacement
                                    // keeps its place in the device tree.
                                    XmlUtils.SetAttributValue(nodecopy, "parent_handle", ParentHandle);
                                    XmlUtils.SetAttributValue(nodecopy, "parent_line", ParentLine);
                                    XmlUtils.SetAttributValue(nodecopy, "path", Path);
                                    XmlUtils.SetAttributValue(nodecopy, "self_number", self_number);
                                    XmlUtils.SetAttributValue(nodecopy, "is_fixed", IsFixed);
                                    XmlUtils.SetAttributValue(nodecopy, "position_name", NewPositName);
                                                                          
                                    // Catalog-only children (props, images, files, params) are
                                    // removed from the copy when found, so the stored device XML
                                    // keeps attributes and ports; all reads of props and params
                                    // are done before this point.
                                    if(nodecopy.SelectSingleNode("//props") != null)
                                    {
                                       nodecopy.RemoveChild(nodecopy.SelectSingleNode("//props"));
                                    }
                                    if(nodecopy.SelectSingleNode("//images") != null)
                                    {
                                       nodecopy.RemoveChild(nodecopy.SelectSingleNode("//images"));
                                    }
                                    if(nodecopy.SelectSingleNode("//files") != null)
                                    {
                                        nodecopy.RemoveChild(nodecopy.SelectSingleNode("//files"));
                                    }
                                    if(nodecopy.SelectSingleNode("//params") != null)
                                    {
                                        nodecopy.RemoveChild(nodecopy.SelectSingleNode("//params"));
                                    }



                                    // Moves cable line names from old ports to new ones. For each
                                    // old port with a line name, the first free new port (one
                                    // without line_name) with the same sort_order and at least one
                                    // shared supported type is taken; failing that, any free port
                                    // with a shared type. Example: old port sort 1 types "A;B" on
                                    // line L1; new ports p (sort 2, "B") and q (sort 1, "C"). The
                                    // first pass finds none, since q shares no type, and the
                                    // second gives L1 to p. An old line with no matching port is
                                    // not carried over.
                                    XmlNodeList nlold = dataNodeold.SelectNodes("//port");
                                    XmlNodeList nlnew = nodecopy.SelectNodes("//port");

                                    foreach (XmlNode portold in nlold)
                                    {
                                        string line_name = XmlUtils.GetAttributValue(portold, "line_name", "");
                                        if (line_name != "")
                                        {
                                            string supported_typesold = XmlUtils.GetAttributValue(portold, "supported_types", "");
                                            string sort_orderold = XmlUtils.GetAttributValue(portold, "sort_order", "");

                                            // The supported types are split on ";" and duplicates
                                            // dropped; only overlap between the two lists matters
                                            // in IsSamePort.
                                            List<string> supportArray = new List<string>();
                                            string[] supportedTypesTempArray2 = supported_typesold.Split(';');
                                            foreach (string value in supportedTypesTempArray2)
                                            {
                                                if (supportArray.IndexOf(value) < 0)
                                                    supportArray.Add(value);
                                            }

                                            // Reset for each old port; the second pass runs only
                                            // when the first found no port.
                                            bool HasSamePortFound = false;

                                            // в первую очередь ищем СВОБОДНЫЙ порт с той же сигнатурой и тем же SortOrder
                                            if (!HasSamePortFound)
                                            {
                                                foreach (XmlNode portnew in nlnew)
                                                {
                                                    string supported_typesnew = XmlUtils.GetAttributValue(portnew, "supported_types", "");
                                                    string sort_ordernew = XmlUtils.GetAttributValue(portnew, "sort_order", "");
                                                    string oldportname = XmlUtils.GetAttributValue(portnew, "line_name", "");

                                                    if (oldportname == "")
                                                    {
                                                        List<string> supportArray1 = new List<string>();
                                                        string[] supportedTypesTempArray1 = supported_typesnew.Split(';');
                                                        foreach (string value in supportedTypesTempArray1)
                                                        {
                                                            if (supportArray1.IndexOf(value) < 0)
                                                                supportArray1.Add(value);
                                                        }

                                                        // A new port counts as taken once line_name is set,
                                                        // so a later old port cannot claim it, and break
                                                        // stops at the first match.
                                                        if ((sort_ordernew == sort_orderold) && (IsSamePort(supportArray, supportArray1) == true))
                                                        {
                                                            XmlUtils.SetAttributValue(portnew, "line_name", line_name);
                                                            HasSamePortFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // затем ищем СВОБОДНЫЙ порт с той же сигнатурой и разным SortOrder, если не нашли порта по предыдущей команде
                                            if (!HasSamePortFound)
                                            {
                                                foreach (XmlNode portnew in nlnew)
                                                {
                                                    string supported_typesnew = XmlUtils.GetAttributValue(portnew, "supported_types", "");
                                                    string sort_ordernew = XmlUtils.GetAttributValue(portnew, "sort_order", "");
                                                    string oldportname = XmlUtils.GetAttributValue(portnew, "line_name", "");

                                                    if (oldportname == "")
                                                    {
                                                        List<string> supportArray1 = new List<string>();
                                                        string[] supportedTypesTempArray1 = supported_typesnew.Split(';');
                                                        foreach (string value in supportedTypesTempArray1)
                                                        {
                                                            if (supportArray1.IndexOf(value) < 0)
                                                                supportArray1.Add(value);
                                                        }

                                                        if (IsSamePort(supportArray, supportArray1) == true)
                                                        {
                                                            XmlUtils.SetAttributValue(portnew, "line_name", line_name);
                                                            HasSamePortFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // The ports element of the new XML; its inner XML becomes the
                                    // record's Ports value when present.
                                    XmlNode xmlportsnode = nodecopy.SelectSingleNode("//ports");
                                    // The record is updated before any block swap. An exception
                                    // while doing so is written to the command line and the
                                    // replacement goes on with what was set.
                                    try
                                    {
                                        OldRecord.PositNumber = PositNumber;
                                        OldRecord.Acronym = XmlUtils.GetAttributValue(nodecopy, "acronym", "");
                                        OldRecord.PositName = NewPositName;
                                        OldRecord.PositType = PositType;
                                        OldRecord.Path = Path;
                                        // Master types come from the rebuilt node, so they reflect
                                        // the new device's ports.
                                        OldRecord.master_types = BaseUtils.Find_Master_Types(nodecopy);
                                        OldRecord.address_count = XmlUtils.GetAttributValue(nodecopy, "address_count", "");
                                        OldRecord.ParentHandle = ParentHandle;
                                        OldRecord.ParentLine = ParentLine;
                                        OldRecord.IsFixed = IsFixed;
                                        OldRecord.self_number = self_number;
                                        if (xmlportsnode != null)
                                            OldRecord.Ports = xmlportsnode.InnerXml;
                                        // Marks the record as modified for later processing of the
                                        // global lists.
                                        OldRecord.IsChanged = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        doc.Editor.WriteMessage("error:" + ex.Message);
                                    }


                                    //  Достоверность нового и старого FileName определяется по 
                                    //   Data.ImageFileName 
                                    string OldFileName = Data.ImageFileNameWithoutExtension;

                                    // isTrueFileNameOld is true when the old device showed the
                                    // "true" image variant for its own id; isTrueFileNameNew is
                                    // true when the new id's "true" image name equals that same
                                    // old image name. Each flag then picks the block name variant
                                    // for its device.
                                    bool isTrueFileNameOld = false;
                                    bool isTrueFileNameNew = false;
                                    if (System.IO.Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(oldEquipmentId, true)) == OldFileName)
                                    {
                                        isTrueFileNameOld = true;
                                    }
                                    if (System.IO.Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(newEquipmentId, true)) == OldFileName)
                                    {
                                        isTrueFileNameNew = true;
                                    }


                                    string OldBlockName = XmlUtils.GetXmlBlockName(oldEquipmentId, isTrueFileNameOld);
                                    string NewBlockName = XmlUtils.GetXmlBlockName(newEquipmentId, isTrueFileNameNew);
                                    // The drawing entity is replaced only when the block names
                                    // differ; the swap runs in a locked document with its own
                                    // transaction for each device.
                                    if (OldBlockName != NewBlockName)
                                    {
                                        using (doc.LockDocument())
                                        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                                        {

                                            // удаление старого блока
                                            ObjectId OldObjectId = BaseUtils.GetObjectIDByHandle(db, OldRecord.Handle);


                                            // An old entity already erased is not opened again;
                                            // the new reference is still inserted.
                                            if (!OldObjectId.IsErased)
                                            {
                                                Entity blRefold = (Entity)tr.GetObject(OldObjectId, OpenMode.ForWrite);
                                                blRefold.Erase();
                                            }
                                            BlockTableRecord blkDefnew = null;


                                            // вставка нового блока

                                            string path1 = Globals.install_path + "\\Blocks\\" + NewBlockName;
                                            // The new block definition comes from the Blocks
                                            // folder under the install path, and its hash from the
                                            // catalog is passed to BaseUtils.CheckBlockAndLoad
                                            // along with the block name.
                                            BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                            string hash = XmlUtils.GetXmlBlockHash(newEquipmentId, isTrueFileNameNew);
                                            blkDefnew = BaseUtils.CheckBlockAndLoad(tr, doc, path1, System.IO.Path.GetFileNameWithoutExtension(NewBlockName), hash);


                                            // The new reference goes into the current space, model
                                            // or paper, whichever is active.
                                            BlockTableRecord cspace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                                            using (var blRef = new BlockReference(new Point3d(0, 0, 0), blkDefnew.ObjectId))
                                            {
                                                // The record's stored position is set first and the
                                                // whole reference is then transformed by the current
                                                // UCS, so that position is read as UCS coordinates
                                                // and the rotation starts from zero before the UCS
                                                // rotation applies.
                                                blRef.Position = OldRecord.Position;
                                                blRef.Rotation = 0;

                                                blRef.TransformBy(doc.Editor.CurrentUserCoordinateSystem);

                                                // The old device's layer is applied only when
                                                // BaseUtils.CheckLayer reports it usable.
                                                if (BaseUtils.CheckLayer(db, tr, layerName))
                                                    blRef.Layer = layerName;

                                                // если есть УГО с цветом ByLayer и с заранее заданными цветами,
                                                // то при вставке задаем цвет, как было в исходном устройстве

                                                XmlNode nodeugosetting = Globals.xmlSettings.SelectSingleNode($"//UGO[@id='{newEquipmentId}']");
                                                // A UGO settings entry for the new equipment id
                                                // gives a color index. A value from 0 to 256
                                                // recolors every entity in the block definition to
                                                // that index with the ByBlock method, changing it
                                                // for every reference of that block; any other value
                                                // sets this reference to ByLayer (256). The color
                                                // attribute is expected to parse as a short.
                                                if (nodeugosetting != null)
                                                {
                                                    short value = short.Parse(XmlUtils.GetAttributValue(nodeugosetting, "color", ""));
                                                    if ((value >= 0) && (value <= 256))
                                                    {
                                                        foreach (ObjectId id in blkDefnew)
                                                        {
                                                            Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                                                            if (ent != null)
                                                            {
                                                                ent.UpgradeOpen();
                                                                ent.Color = Color.FromColorIndex(ColorMethod.ByBlock, value);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        blRef.ColorIndex = 256;
                                                    }
                                                }

                                                // Uniform scale from the drawing parameters; a
                                                // drawing scale of 2 gives factors (2, 2, 2).
                                                blRef.ScaleFactors = new Scale3d(CurrentDwgScale);


                                                // The entity is appended and registered with the
                                                // transaction before its handle is read, because it
                                                // gets its handle only when added to the database.
                                                cspace.AppendEntity(blRef);
                                                tr.AddNewlyCreatedDBObject(blRef, true);
                                                // The new handle is stored as the decimal string of
                                                // Handle.Value, the same form SelectUgo returns, and
                                                // written into the XML before the XML is saved.
                                                OldRecord.Handle = blRef.Id.Handle.Value.ToString();
                                                XmlUtils.SetAttributValue(nodecopy, "handle", OldRecord.Handle);
                                                if (IsHasZKPSChanged == true)
                                                {
                                                    // The ZKPS record named by the old zkps value has
                                                    // its ";"-separated handle list updated: the old
                                                    // device's handle is replaced by the new one. For
                                                    // "101;205" with old 205 and new 330 the list
                                                    // becomes "101;330".
                                                    ZKPSRecord ZKPSRecordOld = Globals.ZKPSList.Find(item => item.Name == OldZKPS);
                                                    if (ZKPSRecordOld != null)
                                                    {
                                                        ZKPSRecordOld.UgoHandle = string.Join(";", Array.ConvertAll(ZKPSRecordOld.UgoHandle.Split(';'), h => h == XmlUtils.GetAttributValue(dataNodeold, "handle", "") ? OldRecord.Handle : h));
                                                    }
                                                }
                                                // Set after the handle update so the record holds
                                                // the final XML with the new handle.
                                                OldRecord.XmlContent = nodecopy.OuterXml;

                                                // теперь нужно скопировать  OldRecord.XmlContent в Xrecord записанный внутри блока
                                                // чтобы не делать сложностей с UGO.xml
                                                string strxmlForXrecord = nodecopy.OuterXml;
                                                // The same XML is stored as one text value in the
                                                // KeyUGO Xrecord of the new reference; SelectUgo
                                                // recognises devices by this entry.
                                                ResultBuffer buffer = new ResultBuffer(
                                                    new TypedValue((int)DxfCode.Text, strxmlForXrecord)
                                                );
                                                BaseUtils.SetXrecordByObject(tr, blRef, Globals.KeyUGO, buffer);




                                                // The layer for the position-name text comes from
                                                // the layer settings entry named by
                                                // Globals.Const_PositName.
                                                StructLayer LayerAttrText = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
                                                // Adds one attribute reference, carrying the new
                                                // position name, for the first non-constant
                                                // attribute definition in the block, and only when a
                                                // name was built.
                                                if (NewPositName != "")
                                                {
                                                    // Пересоздание атрибута
                                                    foreach (ObjectId id in blkDefnew)
                                                    {
                                                        DBObject obj13 = tr.GetObject(id, OpenMode.ForRead);
                                                        AttributeDefinition attDef = obj13 as AttributeDefinition;

                                                        if (attDef != null && !attDef.Constant)
                                                        {
                                                            using (AttributeReference attRef = new AttributeReference())
                                                            {
                                                                TextStyleTable textStyleTbl = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                                                                StructTextSettings TextSettings = XmlUtils.GetTextSettings();
                                                                // SetAttributeFromBlock copies the definition's
                                                                // properties and places the attribute through the
                                                                // reference's transform, so it must come before the
                                                                // overrides below or it would replace them.
                                                                attRef.SetAttributeFromBlock(attDef, blRef.BlockTransform);
                                                                attRef.TextString = NewPositName;
                                                                attRef.Rotation = 0;
                                                                // Height scales with the drawing, e.g. a text height
                                                                // setting of 2.5 at scale 2 gives 5; the oblique
                                                                // angle is converted from degrees to radians, 15°
                                                                // giving about 0.262.
                                                                attRef.Height = TextSettings.BlocksTextHeight * dwgparam.Scale;
                                                                attRef.WidthFactor = TextSettings.TextCompression;
                                                                attRef.Oblique = TextSettings.TextAngle * Math.PI / 180;
                                                                // Looks up the "TelroVex" text style by name in the
                                                                // text style table.
                                                                attRef.TextStyleId = textStyleTbl["TelroVex"];
                                                                if (BaseUtils.CheckLayer(db, tr, LayerAttrText.LayerName))
                                                                    attRef.Layer = LayerAttrText.LayerName;

                                                                // The attribute is attached to the reference and
                                                                // registered with the transaction before
                                                                // AdjustAlignment, which needs it in the database to
                                                                // recompute its alignment point.
                                                                blRef.AttributeCollection.AppendAttribute(attRef);
                                                                tr.AddNewlyCreatedDBObject(attRef, true);

                                                                attRef.AdjustAlignment(db);

                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Each swapped device is committed on its own, so
                                            // devices already handled stay replaced if a later one
                                            // throws.
                                            tr.Commit();
                                            // Only the block-swap path reaches this line, and it
                                            // ends the iteration for this device. When the old and
                                            // new block names match, the drawing entity is left as
                                            // it is. The record was already updated above, its XML
                                            // is set in the else branch below, and the drawing
                                            // (Xrecord and label) is refreshed later by the
                                            // single UpdateDwg call after the loop.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Same block: the drawing entity stays and only the
                                        // record's XML is replaced by the rebuilt node.
                                        OldRecord.XmlContent = nodecopy.OuterXml;
                                    }
                                }
                            }

                        }
                            
                        
                    }
                }
            }            
            // Runs once after the loop, even when nothing was replaced, and redraws from all the
            // global lists in one committed transaction before the window closes.
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                tr.Commit();
            }
            Close();
        }

        /// <summary>
        /// Returns true as soon as any string appears in both lists and false otherwise; Flag is
        /// never changed. For ["A","B"] and ["C","B"] the match B gives true; two empty lists give
        /// false.
        /// </summary>
        private bool IsSamePort(List<string> list1, List<string> list2)
        {
            bool Flag = false;
            foreach (var i1 in list1)
            {
                foreach (var i2 in list2)
                {
                    if (i1 == i2)
                    {
                        return true;
                    }
                }
            }
            return Flag;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // отписываемся  
            oldDataGrid.SelectionChanged -= OldDataGrid_SelectionChanged;
            // Handlers are detached first so closing the window cannot trigger selection logic;
            // setting DialogResult also closes a window shown as a dialog.
            newDataGrid.SelectionChanged -= NewDataGrid_SelectionChanged;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns the handles of picked entities that carry a KeyUGO Xrecord in their extension
        /// dictionary, as decimal strings of Handle.Value without duplicates. The pickfirst set is
        /// used when present; otherwise the user is prompted. Null means nothing qualifying was
        /// picked or the prompt was cancelled.
        /// </summary>
        public static List<string> SelectUgo()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            List<string> UgoHandleList = new List<string>();

            // The preselection is read before any prompt, so objects already selected in the
            // drawing are used without asking.
            PromptSelectionResult psrsOrg = doc.Editor.SelectImplied();
            using (doc.LockDocument())
            {
                PromptSelectionOptions psoOrg = new PromptSelectionOptions();

                try
                {
                    if (psrsOrg.Status != PromptStatus.OK)
                    {
                        // Several objects may be picked in one prompt.
                        psoOrg.SingleOnly = false;
                        psoOrg.SinglePickInSpace = true;
                        psrsOrg = doc.Editor.GetSelection(psoOrg);
                    }

                    if (psrsOrg.Status == PromptStatus.OK)
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            foreach (SelectedObject so in psrsOrg.Value)
                            {
                                if (so != null)
                                {
                                    // Erased objects are not opened (openErased false); objects
                                    // without an extension dictionary are skipped.
                                    DBObject obj = tr.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                    ObjectId extDictId = obj.ExtensionDictionary;
                                    if (extDictId != ObjectId.Null)
                                    {
                                        DBDictionary dict = (DBDictionary)tr.GetObject(extDictId, OpenMode.ForRead);

                                        if (dict.Contains(Globals.KeyUGO))
                                        {
                                            ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                                            if (rb != null)
                                            {
                                                // The handle is converted to the same decimal string
                                                // used for matching UgoRecord.Handle, and a repeated
                                                // handle is added only once.
                                                if (UgoHandleList.IndexOf(obj.Handle.Value.ToString()) < 0)
                                                    UgoHandleList.Add(obj.Handle.Value.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            // Nothing is written here; committing simply ends the read-only
                            // transaction.
                            tr.Commit();
                        }
                    }
                }
                finally
                {
                    psoOrg = null;
                }
            }
            // Null rather than an empty list, which SelectItems_Click treats as "keep the current
            // list".
            if (UgoHandleList.Count > 0)
                return UgoHandleList;
            else
                return null;
        }

    }
}
