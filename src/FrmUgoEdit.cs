/*
 * Lets the user view and edit the properties of drawing objects whose handles the caller puts in
 * UgoHandles: devices, units and cabinets, risers, breaks, cable lines, sections and floors, and
 * areas. On Shown, LoadListView matches each handle against the Globals record lists and builds
 * grouped ListView items; each item's Tag is an ItemData holding the handle, a kind key and an XML
 * copy of the record. Selecting items makes LoadProperties fill myProperties, which propertyGrid1
 * displays. A grid edit reaches ChangeDevices, which writes the value into the ItemData XML and
 * sets IsChanged. Save runs SaveDevices on every item inside one locked document and transaction,
 * then calls BaseUtils.UpdateDwg and commits. ShowParameters and addParametrs build a second,
 * row-per-field editor in Table_params that also writes into myProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using UserGraph;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms.VisualStyles;


namespace TelroVex
{
    public partial class FrmUgoEdit : Form
    {
        /// <summary>
        /// The single property bag shown in propertyGrid1. LoadProperties clears and refills it on
        /// every selection, ChangeDevices reads the edited values back from it, and the
        /// Table_params editors write into it through GetPropertyByID. Because the field is
        /// readonly, the grid's SelectedObject is always reassigned to the same instance, and a
        /// Refresh is enough to show new content.
        /// </summary>
        readonly CustomClass myProperties = new CustomClass();
        /// <summary>
        /// Static and therefore shared by every instance of the form. LoadProperties and
        /// ShowParameters clear and rebuild it from the selected device's "zones" attribute before
        /// creating a zone_type property. The same list object is also passed to the
        /// ObjectStringConverter that the static constructor builds for UgoDescription.
        /// </summary>
        static private List<CItemWithValue> zones = new List<CItemWithValue>();

        /// <summary>
        /// The five ceiling-height bands. The ceiling_height XML attribute stores a band's ID, and
        /// the loaders find the band whose ID equals the attribute. For example, an attribute of
        /// "2" selects the third band. The value "-1", or any ID other than "0" to "4", produces no
        /// ceiling property at all. addParametrs also falls back to this list when it builds a
        /// combo box without its own items.
        /// </summary>
        static private List<CItemWithValue> CeilingHeightList = new List<CItemWithValue>()
        {
            new CItemWithValue("до 3,5 метров", "", "0"),
            new CItemWithValue("от 3,5 до 6 метров", "", "1"),
            new CItemWithValue("от 6 до 10 метров", "", "2"),
            new CItemWithValue("от 10 до 12 метров", "", "3"),
            new CItemWithValue("выше 12 метров", "", "4")
        };

        /// <summary>
        /// The two choices for a cable line's action area. Index 0 is the default whenever the
        /// action_area attribute is empty or missing. SaveDevices compares the stored text with the
        /// literal of the second entry to decide whether a new cable type is spread over every
        /// segment of the line, so the texts here and that literal must stay identical.
        /// </summary>
        static private List<String> ActionAreaList = new List<String>()
        {
            "Выбранные отрезки",
            "Вся линия связи"
        };

        /// <summary>
        /// Built once, during static initialization, from Globals.xmlEquipment. The catalogue must
        /// therefore be loaded before the form class is first touched. Static field initializers
        /// run before the static constructor body, so LineDescription already sees this list when
        /// the constructor builds it.
        /// </summary>
        static private List<CItemWithValue> CabelTypes = GetCabelTypes();
        /// <summary>
        /// Handles of the drawing objects to edit. The caller must set it before the form is shown,
        /// because LoadListView enumerates it and a null list throws. Duplicate handles of lines,
        /// sections or areas collapse into one item. Duplicate handles of devices, units, risers or
        /// breaks produce duplicate items.
        /// </summary>
        public List<string> UgoHandles;
        /// <summary>
        /// Set to true only in BtnSave_Click, after every item has been passed to SaveDevices and
        /// before the transaction commits. Closing with Escape or the cancel button leaves it at
        /// its initial value, so the caller can tell a save from a cancel.
        /// </summary>
        public bool IsOK;

        /// <summary>
        /// Scratch document reused by almost every method. Each LoadXml replaces the whole content,
        /// so a node taken from it describes the old content only until the next load. For that
        /// reason, methods copy OuterXml into strings before loading again.
        /// </summary>
        private readonly XmlDocument xmldoc = new XmlDocument();
        /// <summary>
        /// A second scratch document. ChangeDevices uses it to edit child segment XML while the
        /// parent's node, which lives in xmldoc, must stay usable for the rest of its loop.
        /// </summary>
        private readonly XmlDocument xmldoc2 = new XmlDocument();
        /// <summary>
        /// Per-kind tables of editable or displayable attributes: XML id, grid category, display
        /// name, value type, read-only flag and converter, as read back through desc.ID, Category,
        /// Name, PropType, ReadOnly and Converter. Multi-selection editing uses them through
        /// GetDescriptionByKey. An attribute with no entry here never becomes a grid row when
        /// several items are selected.
        /// </summary>
        static readonly List<PropertyDescription> UgoDescription;
        static readonly List<PropertyDescription> RiserDescription;
        static readonly List<PropertyDescription> BreakDescription;
        static readonly List<PropertyDescription> UnitDescription;
        static readonly List<PropertyDescription> LineDescription;

        /// <summary>
        /// Group headers in the ListView. LoadProperties also compares Data.Handle with some of
        /// them, so an ItemData whose handle equals a header text is treated as a group placeholder
        /// rather than a real object.
        /// </summary>
        static string UgosAll = "Устройства";
        static String UnitsAll = "Узлы и шкафы";
        static String RisersAll = "Стояки";
        static String BreaksAll = "Разрывы";
        static String LinesAll = "Линии связи";
        static String SectionsAll = "Секции/Этажи";
        static String AreasAll = "Области";
        /// <summary>
        /// Fixed priority order used by LoadListView to pick the item selected first: the first
        /// group in this array that has any item wins.
        /// </summary>
        string[] GroupNames = new string[] { UgosAll, UnitsAll, RisersAll, BreaksAll, LinesAll, SectionsAll, AreasAll };

        /// <summary>
        /// Static, so the chosen view mode is remembered across form instances for the rest of the
        /// session. The value must equal one of the drop-down menu texts, because GetListViewType
        /// and the check-mark logic compare by exact text.
        /// </summary>
        static String ListViewName = "Маленькие иконки";
        /// <summary>
        /// Number of Table_params text boxes currently marked invalid. The TextChanged handlers
        /// raise it when a box turns from white to yellow and lower it on the way back. BackColor
        /// is the per-box flag, so repeated invalid keystrokes do not count twice. It is clamped so
        /// it never drops below zero.
        /// </summary>
        private int err_count;

        /// <summary>
        /// Runs once per application domain, before the first use of the class and after all static
        /// field initializers. An exception here, for example from GetCabelTypes through
        /// CabelTypes, surfaces as a TypeInitializationException on first use of the form.
        /// </summary>
        static FrmUgoEdit()
        {
            // Device attributes. The ones marked read-only are catalogue data. The editable ones
            // are the placement parameters, and two of them pick from lists through
            // ObjectStringConverter. For ceiling_height and zone_type the stored XML value is the
            // chosen item's ID, not its display text.
            UgoDescription = new List<PropertyDescription>()
            {
                new PropertyDescription("position_name", "Свойства", "Позиционное обозначение", typeof(string), true, null),
                new PropertyDescription("position_number", "Свойства", "Номер позиции", typeof(string), true, null),
                new PropertyDescription("name", "Основное", "Наименование", typeof(string), true, null),
                new PropertyDescription("brand", "Основное", "Производитель", typeof(string), true, null),
                new PropertyDescription("description", "Основное", "Описание", typeof(string), true, null),
                new PropertyDescription("category", "Основное", "Категория", typeof(string), true, null),
                new PropertyDescription("tag", "Основное", "Шифр", typeof(string), true, null),
                new PropertyDescription("price", "Основное", "Цена", typeof(string), true, null),
                new PropertyDescription("comment", "Параметры вставки", "Комментарий", typeof(string), false, null),
                new PropertyDescription("ceiling_height", "Параметры вставки", "Высота помещения", typeof(CItemWithValue), false, new ObjectStringConverter(CeilingHeightList)),
                new PropertyDescription("zone_type", "Параметры вставки", "Зона обнаружения", typeof(CItemWithValue), false, new ObjectStringConverter(zones)),
                new PropertyDescription("mounting_angle", "Параметры вставки", "Угол наклона", typeof(string), false, new FloatTypeConverter()),
                new PropertyDescription("mounting_height", "Параметры вставки", "Высота установки, м", typeof(string), false, new FloatTypeConverter()),
                new PropertyDescription("cabling_height", "Параметры вставки", "Высота прокладки кабеля, м", typeof(string), false, new FloatTypeConverter()),
                new PropertyDescription("zkps", "Параметры вставки", "ЗКСПС", typeof(string), false, null)
            };
            //-------------------------
            RiserDescription = new List<PropertyDescription>()
            {
                new PropertyDescription("position_name", "Свойства", "Позиционное обозначение", typeof(string), true, null),
                new PropertyDescription("text_top", "Параметры вставки", "Текст верхней выноски", typeof(string), false, null),
                new PropertyDescription("text_bottom", "Параметры вставки", "Текст нижней выноски", typeof(string), false, null),
                new PropertyDescription("height", "Параметры вставки", "Высота стояка от нулевой точки, м", typeof(string), false, null)
            };
            //-------------------------
            BreakDescription = new List<PropertyDescription>()
            {
                new PropertyDescription("position_name", "Свойства", "Позиционное обозначение", typeof(string), true, null),
                new PropertyDescription("break_length", "Параметры вставки", "Длина разрыва, м", typeof(string), false, null)
            };
            //-------------------------
            UnitDescription = new List<PropertyDescription>()
            {
                new PropertyDescription("position_name", "Свойства", "Позиционное обозначение", typeof(string), true, null),
                new PropertyDescription("position_number", "Свойства", "Номер позиции", typeof(string), true, null),
                new PropertyDescription("comment", "Параметры вставки", "Комментарий", typeof(string), false, null)
            };
            //-------------------------
            LineDescription = new List<PropertyDescription>()
            {
                new PropertyDescription("line_name", "Свойства", "Название линии", typeof(string), true, null),
                new PropertyDescription("type", "Свойства", "Тип", typeof(string), true, null),
                new PropertyDescription("id", "Параметры вставки", "Тип кабеля", typeof(CItemWithValue), false, new ObjectStringConverter(CabelTypes)),
                new PropertyDescription("action_area", "Параметры вставки", "Область действия", typeof(string), false, new FormatStringConverter(ActionAreaList)),
                new PropertyDescription("all_segments", "Параметры вставки", "Тип кабеля выбранных отрезков", typeof(string), true, null),
                new PropertyDescription("name", "Описание", "Наименование", typeof(string), true, null),
                new PropertyDescription("article", "Описание", "Артикул", typeof(string), true, null),
                new PropertyDescription("brand", "Описание", "Марка", typeof(string), true, null),
                new PropertyDescription("manufacturer", "Описание", "Производитель", typeof(string), true, null),
                new PropertyDescription("group_count", "Описание", "Количество групп", typeof(string), true, null),
                new PropertyDescription("cores_count", "Описание", "Количество жил кабеля", typeof(string), true, null),
                new PropertyDescription("cross", "Описание", "Площадь сечения жилы", typeof(string), true, null),
                new PropertyDescription("units", "Описание", "Единица измерения", typeof(string), true, null)
            };
        }

        /// <summary>
        /// Only builds the controls. Loading data is deferred to the Shown event, so UgoHandles can
        /// be assigned between construction and ShowDialog or Show.
        /// </summary>
        public FrmUgoEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once, when the form first appears. DoEvents lets the window paint before the slow
        /// drawing and catalogue lookups start. The icon from resources replaces the one set by the
        /// designer. The finally block restores the cursor even if LoadListView throws.
        /// </summary>
        private void FrmUgoEdit_Shown(object sender, EventArgs e)
        {
            Application.DoEvents();
            Icon = Properties.Resources.favicon;

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                LoadListView();
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }


        /// <summary>
        /// Every handle is tried against the global lists in a fixed order: devices, units, risers,
        /// breaks, lines, sections, areas. The first list holding a record with that handle decides
        /// the item's kind, and a handle found in none of them is skipped silently. Each item's Tag
        /// receives an ItemData, which later methods read for the handle, the kind key and the XML.
        /// </summary>
        private void LoadListView()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            //---------------------------------------------
            ListViewDevices.LargeImageList = Globals.Imagelist1;
            ListViewDevices.SmallImageList = Globals.Imagelist2;
            ListViewDevices.View = GetListViewType(ListViewName);

            // Groups are rebuilt each time. The Add calls below return each group's index, which
            // is how items are assigned to groups later.
            ListViewDevices.Groups.Clear();
            ListViewItem DevItem = null;
            //----------------------------
            //группы для устройств
            int IndexGroupObjects = ListViewDevices.Groups.Add(new ListViewGroup("Ugos", UgosAll));
            int IndexGroupUnits = ListViewDevices.Groups.Add(new ListViewGroup("Units", UnitsAll));
            int IndexGroupRisers = ListViewDevices.Groups.Add(new ListViewGroup("Risers", RisersAll));
            int IndexGroupBreaks = ListViewDevices.Groups.Add(new ListViewGroup("Breaks", BreaksAll));
            int IndexGroupLines = ListViewDevices.Groups.Add(new ListViewGroup("Lines", LinesAll));
            int IndexGroupSections = ListViewDevices.Groups.Add(new ListViewGroup("Sections", SectionsAll));
            int IndexGroupAreas = ListViewDevices.Groups.Add(new ListViewGroup("Areas", AreasAll));

            foreach (string UgoHandle in UgoHandles)
            {
                //------------------------
                UgoRecord UgoRecord = Globals.UgoList.Find(Item => Item.Handle == UgoHandle);
                // The device list is searched first; Find returns the first record whose handle
                // matches.
                if (UgoRecord != null)
                {
                    // The ItemData is the form's working copy of the record. Edits change its
                    // XmlContent and IsChanged flag, never the global record, until SaveDevices
                    // runs.
                    ItemData ItemData = new ItemData();
                    ItemData.Handle = UgoRecord.Handle;
                    ItemData.KeyCode = Globals.KeyUGO;
                    ItemData.XmlContent = UgoRecord.XmlContent;

                    // The comment is not taken from the record XML. It is read from the block's
                    // "comment" attribute in the drawing and injected into the working XML, so the
                    // grid shows it as an ordinary attribute. SaveDevices reverses this: it writes
                    // the value back to the block and strips it from the record XML.
                    string comment = GetCommentByHandle(doc, UgoRecord.Handle);
                    xmldoc.LoadXml(ItemData.XmlContent);
                    XmlNode Node = xmldoc.DocumentElement;

                    XmlUtils.SetAttributValue(Node, "comment", comment);
                    ItemData.XmlContent = xmldoc.OuterXml;

                    // The device id from the XML selects the catalogue entry whose block file and
                    // image names are looked up.
                    String DevID = XmlUtils.GetAttributValue(Node, "id", "");
                    String BlockName = "";
                    // A separate, read-only transaction on the active drawing. It is never
                    // committed; disposing it aborts it, which discards nothing because nothing
                    // was changed. The cast to BlockReference throws if the handle resolves to
                    // some other object type.
                    Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction trans2 = db.TransactionManager.StartTransaction())
                    {
                        // DynamicBlockTableRecord is used so that an anonymous copy created for a
                        // dynamic block still yields the name of the block definition it came
                        // from.
                        BlockReference br = (BlockReference)trans2.GetObject(BaseUtils.GetObjectIDByHandle(db, UgoHandle), OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)trans2.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead);
                        BlockName = btr.Name;
                    }

                    String DevImage = "";
                    // Picks the image variant. When the block file configured for the device id
                    // (the true variant), without path or extension, equals the block definition's
                    // name, that variant's image is used; otherwise the false variant's image is
                    // used. For example, a configured file "blocks/DetA.dwg" and a definition
                    // named "DetA" choose the true variant.
                    if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlBlockName(DevID, true)) == BlockName)
                    {
                        DevImage = XmlUtils.GetXmlImageName(DevID, true);
                    }
                    else
                    {
                        DevImage = XmlUtils.GetXmlImageName(DevID, false);
                    }

                    String szTempa = Path.GetFileNameWithoutExtension(DevImage);
                    // IndexOfKey returns -1 when there is no image with that key, and the item is
                    // then shown without an icon.
                    int itemIndex = Globals.Imagelist1.Images.IndexOfKey(szTempa);

                    DevItem = new ListViewItem();
                    // Devices are labelled by position name, and the later ascending sort orders
                    // them by that text inside the group.
                    DevItem.Text = UgoRecord.PositName;
                    DevItem.ImageIndex = itemIndex;
                    DevItem.Group = ListViewDevices.Groups[IndexGroupObjects];
                    DevItem.Tag = ItemData;
                    ListViewDevices.Items.Add(DevItem);
                }
                else
                {
                    //----------------------------------
                    UnitRecord UnitRecord = Globals.UnitList.Find(Item => Item.Handle == UgoHandle);
                    // Units follow the same path as devices, including the comment injection, but
                    // always use the false image variant and skip the block-name check.
                    if (UnitRecord != null)
                    {
                        ItemData ItemData = new ItemData();
                        ItemData.Handle = UnitRecord.Handle;
                        ItemData.KeyCode = Globals.KeyUnit;
                        ItemData.XmlContent = UnitRecord.XmlContent;

                        string comment = GetCommentByHandle(doc, UnitRecord.Handle);
                        xmldoc.LoadXml(ItemData.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;
                        XmlUtils.SetAttributValue(Node, "comment", comment);
                        ItemData.XmlContent = xmldoc.OuterXml;

                        String DevID = XmlUtils.GetAttributValue(Node, "id", "");
                        String DevImage = XmlUtils.GetXmlImageName(DevID, false);

                        String szTempa = Path.GetFileNameWithoutExtension(DevImage);
                        int itemIndex = Globals.Imagelist1.Images.IndexOfKey(szTempa);

                        DevItem = new ListViewItem();
                        DevItem.Text = UnitRecord.PositName;
                        DevItem.ImageIndex = itemIndex;
                        DevItem.Group = ListViewDevices.Groups[IndexGroupUnits];
                        DevItem.Tag = ItemData;
                        ListViewDevices.Items.Add(DevItem);
                    }
                    else
                    {
                        //-------------------------
                        RiserRecord RiserRecord = Globals.RiserList.Find(Item => Item.Handle == UgoHandle);
                        // Risers carry no comment injection; their XML is loaded only to read the
                        // id for the icon. The stored XmlContent is the record's unchanged text.
                        if (RiserRecord != null)
                        {
                            xmldoc.LoadXml(RiserRecord.XmlContent);
                            XmlNode Node = xmldoc.DocumentElement;

                            ItemData ItemData = new ItemData();
                            ItemData.Handle = RiserRecord.Handle;
                            ItemData.KeyCode = Globals.KeyRiser;
                            ItemData.XmlContent = RiserRecord.XmlContent;

                            String DevID = XmlUtils.GetAttributValue(Node, "id", "");
                            String DevImage = XmlUtils.GetXmlImageName(DevID, false);

                            String szTempa = Path.GetFileNameWithoutExtension(DevImage);
                            int itemIndex = Globals.Imagelist1.Images.IndexOfKey(szTempa);

                            DevItem = new ListViewItem();
                            DevItem.Text = RiserRecord.RiserName;
                            DevItem.ImageIndex = itemIndex;
                            DevItem.Group = ListViewDevices.Groups[IndexGroupRisers];
                            DevItem.Tag = ItemData;
                            ListViewDevices.Items.Add(DevItem);
                        }
                        else
                        {
                            //-------------------------
                            BreakRecord BreakRecord = Globals.BreakList.Find(Item => Item.Handle == UgoHandle);
                            // Breaks follow the same path as risers, labelled by BreakName.
                            if (BreakRecord != null)
                            {

                                xmldoc.LoadXml(BreakRecord.XmlContent);
                                XmlNode Node = xmldoc.DocumentElement;

                                ItemData ItemData = new ItemData();
                                ItemData.Handle = BreakRecord.Handle;
                                ItemData.KeyCode = Globals.KeyBreak;
                                ItemData.XmlContent = BreakRecord.XmlContent;

                                String DevID = XmlUtils.GetAttributValue(Node, "id", "");
                                String DevImage = XmlUtils.GetXmlImageName(DevID, false);

                                String szTempa = Path.GetFileNameWithoutExtension(DevImage);
                                int itemIndex = Globals.Imagelist1.Images.IndexOfKey(szTempa);

                                DevItem = new ListViewItem();
                                DevItem.Text = BreakRecord.BreakName;
                                DevItem.ImageIndex = itemIndex;
                                DevItem.Group = ListViewDevices.Groups[IndexGroupBreaks];
                                DevItem.Tag = ItemData;
                                ListViewDevices.Items.Add(DevItem);
                            }
                            else
                            {
                                //-------------------------
                                CabelRecord CabelRecord = Globals.LineList.Find(Item => Item.Handle == UgoHandle);
                                // A cable line is stored as several segment records that share one
                                // lsName. The first segment found creates the item and sets its
                                // Name to lsName, so that later segments of the same line find it
                                // through Items.Find and join it instead of adding a new item. The
                                // item's Handle and XmlContent are those of the first segment.
                                if (CabelRecord != null)
                                {
                                    // Items.Find matches item Name keys. Only line, section and
                                    // area items set Name, so device, unit, riser and break items
                                    // can never be returned here.
                                    ListViewItem[] res = ListViewDevices.Items.Find(CabelRecord.lsName, true);
                                    if (res.Length == 0)
                                    {
                                        ItemData ItemData = new ItemData();
                                        ItemData.Handle = CabelRecord.Handle;
                                        ItemData.ID = CabelRecord.lsName;
                                        ItemData.KeyCode = Globals.KeyCabel;
                                        ItemData.XmlContent = CabelRecord.XmlContent;

                                        String DevImage = Globals.LineBlockName;
                                        int itemIndex = Globals.Imagelist1.Images.IndexOfKey(DevImage);
                                        DevItem = new ListViewItem();
                                        DevItem.Text = CabelRecord.lsName;
                                        DevItem.Name = CabelRecord.lsName;
                                        DevItem.ImageIndex = itemIndex;
                                        DevItem.Group = ListViewDevices.Groups[IndexGroupLines];
                                        DevItem.Tag = ItemData;
                                        ListViewDevices.Items.Add(DevItem);
                                    }
                                    else
                                    {
                                        DevItem = res[0];
                                    }

                                    // Every segment's XML is added to ChildList, skipping exact
                                    // duplicates of the same string. For example, segments A, B
                                    // and C of line "L1" give one item whose ChildList holds three
                                    // XML strings. ChangeDevices and SaveDevices later edit these
                                    // strings to set the cable type on each segment.
                                    if ((DevItem != null) && ((DevItem.Tag as ItemData).ChildList.IndexOf(CabelRecord.XmlContent) < 0))
                                    {
                                        (DevItem.Tag as ItemData).ChildList.Add(CabelRecord.XmlContent);
                                    }

                                }
                                else
                                {
                                    //-------------------------
                                    SectionRecord SectionRecord = Globals.SectionList.Find(Item => Item.Handle == UgoHandle);
                                    // Sections are keyed by GetSectionName, so several section
                                    // records with the same house and floor collapse into one
                                    // item, which keeps the first record's handle.
                                    if (SectionRecord != null)
                                    {
                                        string SectionName = GetSectionName(SectionRecord.HouseName, SectionRecord.FloorNumber);
                                        //-------------------------
                                        ListViewItem[] res = ListViewDevices.Items.Find(SectionName, true);
                                        if (res.Length == 0)
                                        {
                                            ItemData ItemData = new ItemData();
                                            ItemData.Handle = SectionRecord.Handle;
                                            ItemData.ID = SectionName;
                                            ItemData.KeyCode = Globals.KeyFloor;

                                            // Section records have no XML, so one is built: a
                                            // "floor" element with house_name, floor_number and
                                            // floor_height attributes. Only root.OuterXml is
                                            // stored, so the declaration is not part of the
                                            // content; the area branch below stores doc2.OuterXml,
                                            // which includes it. LoadXml accepts both forms.
                                            XmlDocument doc2 = new XmlDocument();
                                            XmlDeclaration xmldecl = doc2.CreateXmlDeclaration("1.0", "UTF-8", null);
                                            XmlElement root = doc2.DocumentElement;
                                            doc2.InsertBefore(xmldecl, root);
                                            root = doc2.CreateElement(string.Empty, "floor", string.Empty);
                                            doc2.AppendChild(root);
                                            //---------------------------
                                            XmlAttribute att;
                                            att = doc2.CreateAttribute("house_name");
                                            att.Value = SectionRecord.HouseName;
                                            root.Attributes.Append(att);
                                            //---------------------------
                                            att = doc2.CreateAttribute("floor_number");
                                            // ToString uses the current culture. SaveDevices
                                            // compares the edited text with the same ToString
                                            // output, so an unchanged value is recognised as
                                            // unchanged.
                                            att.Value = SectionRecord.FloorNumber.ToString();
                                            root.Attributes.Append(att);
                                            //---------------------------
                                            att = doc2.CreateAttribute("floor_height");
                                            att.Value = SectionRecord.FloorHeight.ToString();
                                            root.Attributes.Append(att);
                                            //---------------------------
                                            ItemData.XmlContent = root.OuterXml;

                                            String DevImage = Globals.FloorBlockName;
                                            int itemIndex = Globals.Imagelist1.Images.IndexOfKey(DevImage);
                                            DevItem = new ListViewItem();
                                            DevItem.Text = SectionName;
                                            DevItem.Name = SectionName;
                                            DevItem.ImageIndex = itemIndex;
                                            DevItem.Group = ListViewDevices.Groups[IndexGroupSections];
                                            DevItem.Tag = ItemData;
                                            ListViewDevices.Items.Add(DevItem);
                                        }
                                        else
                                        {
                                            DevItem = res[0];
                                        }
                                    }
                                    else
                                    {
                                        //-------------------------
                                        AreaRecord AreaRecord = Globals.AreaList.Find(Item => Item.Handle == UgoHandle);
                                        // Areas collapse by AreaName in the same way. Their
                                        // synthetic root element is also named "floor", but
                                        // LoadProperties reads only the area_name attribute, so
                                        // the element name has no effect.
                                        if (AreaRecord != null)
                                        {
                                            //-------------------------
                                            ListViewItem[] res = ListViewDevices.Items.Find(AreaRecord.AreaName, true);
                                            if (res.Length == 0)
                                            {
                                                ItemData ItemData = new ItemData();
                                                ItemData.Handle = AreaRecord.Handle;
                                                ItemData.ID = AreaRecord.AreaName;
                                                ItemData.KeyCode = Globals.KeyArea;

                                                XmlDocument doc2 = new XmlDocument();
                                                XmlDeclaration xmldecl = doc2.CreateXmlDeclaration("1.0", "UTF-8", null);
                                                XmlElement root = doc2.DocumentElement;
                                                doc2.InsertBefore(xmldecl, root);
                                                root = doc2.CreateElement(string.Empty, "floor", string.Empty);
                                                doc2.AppendChild(root);
                                                //---------------------------
                                                XmlAttribute att;
                                                att = doc2.CreateAttribute("area_name");
                                                att.Value = AreaRecord.AreaName;
                                                root.Attributes.Append(att);
                                                ItemData.XmlContent = doc2.OuterXml;

                                                String DevImage = Globals.AreaBlockName;
                                                int itemIndex = Globals.Imagelist1.Images.IndexOfKey(DevImage);
                                                DevItem = new ListViewItem();
                                                DevItem.Text = AreaRecord.AreaName;
                                                DevItem.Name = AreaRecord.AreaName;
                                                DevItem.ImageIndex = itemIndex;
                                                DevItem.Group = ListViewDevices.Groups[IndexGroupAreas];
                                                DevItem.Tag = ItemData;
                                                ListViewDevices.Items.Add(DevItem);
                                            }
                                            else
                                            {
                                                DevItem = res[0];
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

            }

            // Sorts items by Text in ascending order. In the grouped views, items still appear
            // under their own group headers.
            ListViewDevices.Sorting = SortOrder.Ascending;
            //now actually sort it
            ListViewDevices.Sort();

            // With a single item, selecting it raises SelectedIndexChanged, which makes
            // LoadProperties fill the grid at once.
            if (ListViewDevices.Items.Count == 1)
            {
                ListViewDevices.Items[0].Selected = true;
                return;
            }

            // Otherwise exactly one item is selected: the first item, in the sorted Items order,
            // that belongs to the earliest group in GroupNames. For example, a list holding only
            // units and lines selects the first unit. With no items at all, nothing is selected
            // and the grid stays empty.
            for (int i = 0; i < GroupNames.Length; i++)
            {
                string name = GroupNames[i];
                foreach (ListViewItem item in ListViewDevices.Items)
                {
                    if (item.Group != null && item.Group.Header == name)
                    {
                        item.Selected = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one row to Table_params: a label in column 0, a help icon in column 1, the
        /// editor in column 2 and an error icon in column 3. type_box "Text" gives a TextBox, and
        /// any other value gives a drop-down ComboBox filled from Items. type_text "ReadOnly" makes
        /// the text box read-only; "Text", "Int" and "Float" choose its validation. box_name
        /// doubles as the myProperties ID that the editor writes to.
        /// </summary>
        private void addParametrs(string lab_text, string box_text, string box_name, string type_text = "ReadOnly", string type_box = "Text", List<CItemWithValue> Items = null)
        {
            // The current RowCount is the index of the new row; RowCount is incremented only after
            // the controls are placed.
            int countRow = this.Table_params.RowCount;

            //--------------------
            if (Items == null)
            {
                Items = CeilingHeightList;
            }


            //-----------------------
            System.Windows.Forms.Label lab = new Label()
            {
                Text = lab_text,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Dock = DockStyle.Fill,
            };
            // The help icon is shown only when a tooltip text exists for box_name.
            PictureBox Hel = new PictureBox()
            {
                Dock = DockStyle.Fill,
                Image = Properties.Resources.er_p,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(2),
                Cursor = Cursors.Help,
            };
            // The error icon starts hidden; the TextChanged handler shows it together with a
            // tooltip that explains the problem.
            PictureBox Error = new PictureBox()
            {
                Dock = DockStyle.Fill,
                Image = Properties.Resources.er_v,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(2),
                Cursor = Cursors.Help,
                Visible = false
            };

            // Tooltip text is chosen by editor name. Several names map to an empty text, and for
            // those the help icon is hidden below.
            var tip = "";
            if (box_name == "position_number")
            {
                tip = "Позиционный номер блока";
            }
            else if (box_name == "mounting_height")
            {
                tip = "";
            }
            else if (box_name == "mounting_angle")
            {
                tip = "Угол наклона датчика от потолка";
            }
            else if (box_name == "cabling_height")
            {
                tip = "";
            }
            else if (box_name == "acronym")
            {
                tip = "Позиционное обозначение блока на чертеже";
            }
            else if (box_name == "riser_name")
            {
                tip = "";
            }
            else if (box_name == "break_name")
            {
                tip = "";
            }
            else if (box_name == "zone_type")
            {
                tip = "";
            }

            if (tip != "")
            {
                this.ToolTipInfo.SetToolTip(Hel, tip);
            }
            else
            {
                Hel.Visible = false;
            }
            //-----------------------
            if (type_box == "Text")
            {
                //-----------------------
                TextBox box = new TextBox()
                {
                    Name = box_name,
                    Text = box_text,
                    BackColor = Color.White,
                    TextAlign = HorizontalAlignment.Center,
                    Dock = DockStyle.Fill,
                };
                if (type_text == "ReadOnly")
                {
                    box.ReadOnly = true;
                }
                else
                {
                    // Runs on every keystroke. BackColor serves as the per-box validity flag:
                    // white means valid and light yellow means invalid, and err_count changes only
                    // on a transition between the two. For example, typing "a" into an Int box
                    // turns it yellow and raises err_count from 0 to 1; replacing it with "5"
                    // turns it white and lowers err_count back to 0.
                    box.TextChanged += delegate (object s, EventArgs e)
                    {
                        TextBox textbox = s as TextBox;
                        string SearchPattern = "";
                        if (type_text == "Text")
                        {
                            // Letters of the Cyrillic and Latin alphabets, digits, a set of
                            // punctuation and space. Inside the character class, ")-=" is a range
                            // from ')' to '=', so characters in that span, such as ',', '.', '/'
                            // and '<', also pass. An unknown type_text leaves the pattern empty,
                            // which matches any text.
                            SearchPattern = @"^[а-яА-Яa-zA-Z0-9!№%?*()-=+_:;' ]+$";
                        }
                        else if (type_text == "Int")
                        {
                            // Int accepts one or more ASCII digits only, so signs, spaces and
                            // separators are rejected at this stage.
                            SearchPattern = "^[0-9]+$";
                        }
                        else
                            if (type_text == "Float")
                        {
                            // Float accepts digits with an optional '.' followed by more digits;
                            // \z anchors at the very end. For example, "3.5" and "12" pass, while
                            // "3," and "3." fail.
                            SearchPattern = "^[0-9]+(?:[.][0-9]+)?\\z";
                        }

                        if (box_name == "riser_name")
                        {
                            // Riser names must end in at least one digit. The number is split off
                            // from that tail below.
                            SearchPattern = @"^[а-яА-Яa-zA-Z0-9!№%?*()-=+_:;\/|' ]+[0-9]+$";
                        }
                        //------------------------
                        if ((textbox.Text != "") && System.Text.RegularExpressions.Regex.IsMatch(textbox.Text, SearchPattern))
                        {
                            {
                                if (textbox.BackColor != Color.White)
                                {
                                    err_count--;
                                }
                                textbox.BackColor = Color.White;
                                Error.Visible = false;
                                if (err_count < 0)
                                {
                                    err_count = 0;

                                }
                                // Splits a riser name into a prefix and a trailing number by
                                // scanning backwards while the characters are digits. For "R12":
                                // at i=2, '2' gives prefix "R1" and num "2"; at i=1, '1' gives
                                // prefix "R" and num "12"; at i=0 the loop ends. The result is
                                // ("R12", "R", "12"). Index 0 is never examined, so for "12" the
                                // split is "1" and "2".
                                if (box_name == "riser_name")
                                {
                                    String prefix = "";
                                    String num = "";
                                    for (int i = textbox.Text.Length - 1; i > 0; i--)
                                    {
                                        if (System.Text.RegularExpressions.Regex.IsMatch(textbox.Text[i].ToString(), @"^[0-9]+$"))
                                        {
                                            prefix = textbox.Text.Substring(0, i);
                                            num = textbox.Text.Substring(i);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    // The matching CustomProperty must already be in myProperties
                                    // when the box is edited; ShowParameters adds each one before
                                    // calling addParametrs.
                                    myProperties.GetPropertyByID(box_name).Value = new CItemWithValue(textbox.Text, prefix, num);
                                }
                                else
                                    if (type_text == "Text")
                                {
                                    // Text values are stored as typed.
                                    myProperties.GetPropertyByID(box_name).Value = textbox.Text;
                                }
                                else
                                    if (type_text == "Int")
                                {
                                    // The pattern has already ensured that the text is digits
                                    // only; a number too long for an Int32 is marked as an error.
                                    int int_value;
                                    if (int.TryParse(textbox.Text, out int_value))
                                    {
                                        myProperties.GetPropertyByID(box_name).Value = int_value;
                                    }
                                    else
                                    {
                                        err_count++;
                                        ToolTipWar.SetToolTip(Error, "Ошибка данных, могут быть только целые числа");
                                        textbox.BackColor = Color.LightYellow;
                                        Error.Visible = true;
                                    }
                                }
                                else
                                    if (type_text == "Float")
                                {
                                    // float.Parse follows the current culture's number format.
                                    myProperties.GetPropertyByID(box_name).Value = float.Parse(textbox.Text);
                                }
                            }
                        }
                        else
                        {
                            {
                                // Invalid input raises err_count only on the white-to-yellow
                                // transition, so repeated bad keystrokes count once.
                                if (textbox.BackColor == Color.White)
                                {
                                    err_count++;
                                }
                                // The tooltip message depends on the expected type.
                                if (type_text == "Text")
                                {
                                    ToolTipWar.SetToolTip(Error, "Ошибка данных, могут быть только буквы или цифры.");
                                }
                                else
                                    if (type_text == "Int")
                                {
                                    ToolTipWar.SetToolTip(Error, "Ошибка данных, могут быть только целые числа");
                                }
                                else
                                    if (type_text == "Float")
                                {
                                    // Float errors are explained in three tiers: a comma gets a
                                    // hint to use '.', text that starts with digits gets a generic
                                    // message, and anything else is told that only whole or
                                    // decimal numbers are allowed.
                                    if (textbox.Text.Contains(","))
                                    {
                                        ToolTipWar.SetToolTip(Error, "Ошибка данных, используйте .");
                                    }
                                    else
                                        if (System.Text.RegularExpressions.Regex.IsMatch(textbox.Text, "^[0-9]+(.)?"))
                                    {
                                        ToolTipWar.SetToolTip(Error, "Ошибка данных");
                                    }
                                    else
                                    {
                                        ToolTipWar.SetToolTip(Error, "Ошибка данных, могут быть только целые или дробные числа");
                                    }
                                }
                                textbox.BackColor = Color.LightYellow;
                                Error.Visible = true;
                            }
                        }
                    };
                }
                // Text rows have a fixed height of 25 pixels; the same layout is repeated for
                // combo rows below.
                this.Table_params.Controls.Add(lab, 0, countRow);
                this.Table_params.Controls.Add(Hel, 1, countRow);
                this.Table_params.Controls.Add(box, 2, countRow);
                this.Table_params.Controls.Add(Error, 3, countRow);
                this.Table_params.RowCount++;
                this.Table_params.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            }
            //-----------------------
            else
            {
                // Combo boxes hold only the display texts. The selected index maps back to Items
                // by position, so the box order must stay identical to the Items order.
                System.Windows.Forms.ComboBox box = new ComboBox()
                {
                    Name = box_name,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    BackColor = Color.White,
                    Dock = DockStyle.Fill,
                };
                foreach (CItemWithValue item in Items)
                {
                    box.Items.Add(item.Text);
                }
                // The first entry is preselected before the handler is attached, so the initial
                // selection does not write into myProperties. Empty Items makes Items[0] throw
                // ArgumentOutOfRangeException.
                box.SelectedItem = box.Items[0];

                // A single choice leaves nothing to pick, so the box is disabled.
                if (Items.Count == 1)
                {
                    box.Enabled = false;
                }

                box.SelectedIndexChanged += delegate (object s, EventArgs e)
                {
                    ComboBox comboBox = s as ComboBox;
                    // ceiling_height stores the selected index as an int, while every other combo
                    // stores the CItemWithValue itself. For example, choosing the third band
                    // stores 2.
                    if (box_name == "ceiling_height")
                    {
                        myProperties.GetPropertyByID(box_name).Value = comboBox.SelectedIndex;
                    }
                    else
                    {
                        myProperties.GetPropertyByID(box_name).Value = Items[comboBox.SelectedIndex];
                    }
                };
                this.Table_params.Controls.Add(lab, 0, countRow);
                this.Table_params.Controls.Add(Hel, 1, countRow);
                this.Table_params.Controls.Add(box, 2, countRow);
                this.Table_params.Controls.Add(Error, 3, countRow);
                this.Table_params.RowCount++;
                this.Table_params.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            }
        }

        /// <summary>
        /// Rebuilds Table_params for a definition node Data and a type string. For each field it
        /// adds a CustomProperty to myProperties first and then the matching editor row. Layout is
        /// suspended during the rebuild. The finally block appends a trailing auto-size row and
        /// resumes layout even if an XPath lookup throws. The return value is always true.
        /// </summary>
        private Boolean ShowParameters(XmlNode Data, string UgoType)
        {
            Boolean res = true;

            this.Table_params.SuspendLayout();
            // All previous rows, controls and styles are dropped, so the table only ever shows the
            // current item's fields.
            this.Table_params.RowCount = 0;
            this.Table_params.Controls.Clear();
            this.Table_params.RowStyles.Clear();

            CustomProperty CustomProperty;
            string val = null;
            try
            {
                // Every type string starting with "riser" takes this branch.
                if (UgoType.StartsWith("riser"))
                {
                    String TextTop = "";
                    String TextBottom = "";
                    String Height = "0";

                    // Which leader texts exist depends on the riser type. "riser",
                    // "riser_from_bot_to_top", "riser_from_top_to_bot" and "riser_to_top_to_bot"
                    // get both texts. "riser_to_top" and "riser_from_top" get only the top text,
                    // and "riser_from_bot" and "riser_to_bot" only the bottom one.
                    bool bTop = UgoType == "riser" || UgoType == "riser_from_bot_to_top" || UgoType == "riser_to_top" ||
                        UgoType == "riser_from_top_to_bot" || UgoType == "riser_from_top" || UgoType == "riser_to_top_to_bot";

                    bool bBot = UgoType == "riser" || UgoType == "riser_from_bot" || UgoType == "riser_from_bot_to_top" || UgoType == "riser_to_bot"||
                        UgoType == "riser_from_top_to_bot" || UgoType == "riser_to_top_to_bot";

                    if (bTop)
                    {
                        CustomProperty = new CustomProperty("text_top", "Свойства", "Текст верхней выноски", "", TextTop, typeof(string), false, true, null);
                        myProperties.Add(CustomProperty);

                        addParametrs("Текст верхней выноски", TextTop, "text_top", "Text", "Text");
                    }
                    if (bBot)
                    {
                        CustomProperty = new CustomProperty("text_bottom", "Свойства", "Текст нижней выноски", "", TextBottom, typeof(string), false, true, null);
                        myProperties.Add(CustomProperty);

                        addParametrs("Текст нижней выноски", TextBottom, "text_bottom", "Text", "Text");
                    }

                    // The height starts at "0", which passes the Float validation of its editor.
                    CustomProperty = new CustomProperty("height", "Монтаж", "Высота стояка от нулевой точки, м", "", Height.Replace('.',','), typeof(string), false, true, new FloatTypeConverter());
                    myProperties.Add(CustomProperty);

                    addParametrs("Высота стояка от нулевой точки, м", Height.Replace('.', ','), "height", "Float", "Text");

                    // The default position name comes from the params child whose name attribute
                    // is position_name. If Data has no params child, the chained SelectSingleNode
                    // throws a NullReferenceException.
                    string PositName = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']"), "default_value", "");
                    
                    // Offers designations numbered 1 to (highest existing RiserNumber + 1). For
                    // example, existing numbers 1 and 3 give index 4, so the items are P1 to P4
                    // for a position name "P". The first item is preselected.
                    int index = 0;
                    foreach (RiserRecord rec in Globals.RiserList)
                    {
                        if (rec.RiserNumber > index)
                        {
                            index = rec.RiserNumber;
                        }
                    }
                    index++;
                    List<CItemWithValue> items = new List<CItemWithValue>();

                    for (int i = 1; i <= index; i++)
                    {
                        items.Add(new CItemWithValue(PositName + i.ToString(), PositName, i.ToString()));
                    }

                    object val2 = null;
                    if (items.Count > 0)
                    {
                        val2 = items[0];
                    }
                    CustomProperty = new CustomProperty("riser_name", "Свойства", "Позиционное обозначение", "", val2, typeof(CItemWithValue), false, true, new ObjectStringConverter(items));
                    myProperties.Add(CustomProperty);
                    addParametrs("Позиционное обозначение", val2.ToString(), "riser_name", "Text", "Text");
                }
                else
                    if (UgoType == "break")
                {
                    // Breaks get the same handling: a length field starting at "0", then a
                    // designation list built from the highest BreakNumber + 1.
                    String Length = "0";

                    CustomProperty = new CustomProperty("break_length", "Монтаж", "Длина разрыва, м", "", Length.Replace('.', ','), typeof(string), false, true, new FloatTypeConverter());
                    myProperties.Add(CustomProperty);

                    addParametrs("Длина разрыва, м", Length.Replace('.', ','), "break_length", "Float", "Text");
                    //--------------------
                    string PositName = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']"), "default_value", "");
                    
                    int index = 0;
                    foreach (BreakRecord rec in Globals.BreakList)
                    {
                        if (rec.BreakNumber > index)
                        {
                            index = rec.BreakNumber;
                        }
                    }
                    index++;
                    List<CItemWithValue> items = new List<CItemWithValue>();
                    for (int i = 1; i <= index; i++)
                    {
                        items.Add(new CItemWithValue(PositName + i.ToString(), PositName, i.ToString()));
                    }

                    object val2 = null;
                    if (items.Count > 0)
                    {
                        val2 = items[0];
                    }
                    CustomProperty = new CustomProperty("break_name", "Свойства", "Позиционное обозначение", "", val2, typeof(CItemWithValue), false, true, new ObjectStringConverter(items));
                    myProperties.Add(CustomProperty);
                    addParametrs("Позиционное обозначение", val2.ToString(), "break_name", "Text", "Text");
                }
                else
                        if (UgoType == "joint")
                {
                    val = null;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        val = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (val != null)
                    {
                        String PositTypeDefa = XmlUtils.GetAttributValue(Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_type']"), "default_value", "");

                        //-------------------------
                        CustomProperty = new CustomProperty("acronym", "Свойства", "Обозначение", "", val, typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);
                        addParametrs("Обозначение", val, "acronym");

                        //-------------------------
                        CustomProperty = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", UnitUtils.GetUniqueUnitNumber(val), typeof(int), false, true, new IntTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Позиционный номер", UnitUtils.GetUniqueUnitNumber(val), "position_number", "Int", "Text");
                    }
                }
                else
                    if (UgoType == "case")
                {
                    val = null;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        val = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (val != null)
                    {
                        //-------------------------
                        CustomProperty = new CustomProperty("acronym", "Свойства", "Обозначение", "", val, typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);
                        addParametrs("Обозначение", val, "acronym");

                        //-------------------------
                        CustomProperty = new CustomProperty("position_number", "Свойства", "Позиционный номер", "", UtilsBox.GetUniqueBoxNumber(val), typeof(int), false, true, new IntTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Позиционный номер", UtilsBox.GetUniqueBoxNumber(val), "position_number", "Int", "Text");
                    }
                }
                else
                    if (UgoType == "cabinet")
                {
                    val = null;
                    if (Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']") != null)
                    {
                        val = Data.SelectSingleNode("params").SelectSingleNode("*[@name='position_name']").Attributes["default_value"].Value.ToString();
                    }
                    if (val != null)
                    {
                        //-------------------------
                        CustomProperty = new CustomProperty("acronym", "Свойства", "Обозначение", "", val, typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);
                        addParametrs("Обозначение", val, "acronym");

                        //-------------------------
                        CustomProperty = new CustomProperty("position_namber", "Свойства", "Позиционный номер", "", UnitUtils.GetUniqueUnitNumber(val), typeof(int), false, true, new IntTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Позиционный номер", UnitUtils.GetUniqueUnitNumber(val), "position_namber", "Int", "Text");
                    }
                }
                else
                    if (UgoType == "UGO")
                {
                    //-------------------------
                    String Ceiling_name = XmlUtils.GetAttributValue(Data, "ceiling_height", "");
                    String zone_type = XmlUtils.GetAttributValue(Data, "zone_type", "");
                    String Height = XmlUtils.GetAttributValue(Data, "mounting_height", "");
                    String Angle = XmlUtils.GetAttributValue(Data, "mounting_angle", "");
                    String Cabel = XmlUtils.GetAttributValue(Data, "cabling_height", "");
                    String Brand = XmlUtils.GetAttributValue(Data, "brand", "");
                    //-------------------------

                    //ZKPS
                    CustomProperty = myProperties.GetPropertyByName("zkps");
                    if (CustomProperty == null)
                    {
                        // The unusual default string is passed so that a missing zkps attribute
                        // can be told apart from a present but empty one. The field is added only
                        // when the attribute exists, even if it is empty.
                        if (XmlUtils.GetAttributValue(Data, "zkps", "awf123a`146") != "awf123a`146")
                        {
                            CustomProperty = new CustomProperty("zkps", "Параметры вставки", "ЗКСПС", "", XmlUtils.GetAttributValue(Data, "zkps", ""), typeof(string), false, true, null);
                            myProperties.Add(CustomProperty);

                            addParametrs("ЗКСПС", XmlUtils.GetAttributValue(Data, "zkps", ""), "zkps", "Text", "Text");
                        }
                    }

                    //-------------------------
                    if (Ceiling_name != "")
                    {
                        // "-1", or any ID not in CeilingHeightList, yields no ceiling row.
                        if (Ceiling_name != "-1")
                        {
                            CItemWithValue val2 = null;
                            foreach(CItemWithValue item in CeilingHeightList)
                            {
                                if (item.ID == Ceiling_name)
                                {
                                    val2 = item;
                                    break;
                                }
                            }
                            if (val2 != null)
                            {
                                CustomProperty = new CustomProperty("ceiling_height", "Параметры вставки", "Высота помещения", "", val2, typeof(CItemWithValue), false, true, new ObjectStringConverter(CeilingHeightList));
                                myProperties.Add(CustomProperty);

                                addParametrs("Высота помещения", val2.ToString(), "ceiling_height", "ReadOnly", "Combo");
                            }
                        }
                    }

                    //-------------------------
                    if (Height != "")
                    {
                        CustomProperty = new CustomProperty("mounting_height", "Параметры вставки", "Высота установки, м", "", Height, typeof(string), false, true, new FloatTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Высота установки, м", Height, "mounting_height", "Float", "Text");
                    }

                    //-------------------------
                    if (Angle != "")
                    {
                        CustomProperty = new CustomProperty("mounting_angle", "Параметры вставки", "Угол наклона", "", Angle, typeof(string), false, true, new FloatTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Угол наклона", Angle, "mounting_angle", "Float", "Text");
                    }

                    //-------------------------
                    if (Cabel != "")
                    {
                        CustomProperty = new CustomProperty("cabling_height", "Параметры вставки", "Высота прокладки кабеля, м", "", Cabel, typeof(string), false, true, new FloatTypeConverter());
                        myProperties.Add(CustomProperty);

                        addParametrs("Высота прокладки кабеля, м", Cabel, "cabling_height", "Float", "Text");
                    }

                    //-------------------------
                    
                    if (zone_type != "")
                    {
                        // The zones attribute is a ';'-separated list whose last character is
                        // dropped before splitting. The position of the entry equal to zone_type
                        // becomes the preselection. For example, "A;B;C;" gives zones A, B and C,
                        // and zone_type "B" gives index 1. An empty zones attribute makes
                        // Substring(0, -1) throw ArgumentOutOfRangeException.
                        zones.Clear();
                        int index = 0;
                        int resZone = 0;
                        string temp_zone = XmlUtils.GetAttributValue(Data, "zone_type", "");
                        string zone_me = XmlUtils.GetAttributValue(Data, "zones", "");
                        zone_me = zone_me.Substring(0, zone_me.Length - 1);
                        foreach (string zone in zone_me.Split(';'))
                        {
                            if (zone != "" || zone != " " || zone != null)
                            {
                                if(temp_zone == zone)
                                {
                                    index = resZone;
                                }
                                zones.Add(new CItemWithValue(zone, "", zone));
                                resZone++;
                            }
                        }

                        // The combo row receives the zones list, so its choices and the stored
                        // CItemWithValue come from the same objects.
                        if (zones.Count > 0)
                        {
                            object val2 = zones[index];
                            CustomProperty = new CustomProperty("zone_type", "Параметры вставки", "Зона обнаружения", "", val2, typeof(CItemWithValue), false, true, new ObjectStringConverter(zones));
                            myProperties.Add(CustomProperty);
                            addParametrs("Зона обнаружения", val2.ToString(), "zone_type", "ReadOnly", "Combo", zones);
                        }

                    }
                }

                //-------------------------
                String Comment = XmlUtils.GetAttributValue(Data, "comment", "");
                CustomProperty = new CustomProperty("comment", "Параметры вставки", "Комментарий", "", Comment, typeof(string), false, true, null);
                myProperties.Add(CustomProperty);

                addParametrs("Комментарий", Comment, "comment");
            }
            finally
            {
                // The trailing auto-size row absorbs the leftover height, so the fixed 25-pixel
                // rows stay at the top.
                this.Table_params.RowCount++;
                this.Table_params.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                this.Table_params.ResumeLayout();
            }
            //--------------
            return res;
        }
    

        /// <summary>
        /// Fills myProperties for the current selection. A single item takes a per-kind branch that
        /// reads its XML, the drawing and the catalogues. Several items get only the attributes
        /// they all share, and a value that differs between them is shown blank. The finally block
        /// rebinds the grid even after an early return, so the grid never shows stale rows.
        /// </summary>
        private void LoadProperties(IList SelectedNodes)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // Because the bag is cleared first, the GetPropertyByName checks below only prevent
            // duplicates added within this same call.
            myProperties.Clear();
            try
            {
                // With no selection, the finally block binds an empty bag.
                if( SelectedNodes.Count < 1)
                {
                    return;
                }

                CustomProperty CustomProperty;
                if (SelectedNodes.Count == 1)
                {
                    ItemData Data = null;
                    // Both TreeNode and ListViewItem tags are accepted, so the method works with
                    // either control. In this form the selection always comes from the ListView.
                    if (SelectedNodes[0] is TreeNode)
                    {
                        Data = (SelectedNodes[0] as TreeNode).Tag as ItemData;
                    }
                    else if (SelectedNodes[0] is ListViewItem)
                    {
                        Data = (SelectedNodes[0] as ListViewItem).Tag as ItemData;
                    }
                    if (Data == null)
                    {
                        return;
                    }
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyUGO) && (Data.XmlContent != "") && (Data.Handle != UgosAll))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;

                        String Ceiling_height = XmlUtils.GetAttributValue(Node, "ceiling_height", "");
                        String zone_type = XmlUtils.GetAttributValue(Node, "zone_type", "");
                        String Mounting_height = XmlUtils.GetAttributValue(Node, "mounting_height", "");
                        String Mounting_angle = XmlUtils.GetAttributValue(Node, "mounting_angle", "");
                        String Cabling_height = XmlUtils.GetAttributValue(Node, "cabling_height", "");
                        String Brand = XmlUtils.GetAttributValue(Node, "brand", "");
                        String Comment = XmlUtils.GetAttributValue(Node, "comment", "");
                        String Price = XmlUtils.GetAttributValue(Node, "price", "");
                        String Equip_id = XmlUtils.GetAttributValue(Node, "equipment_id", "");

                        //-------------------------
                        CustomProperty = myProperties.GetPropertyByName("Позиционное обозначение");
                        if (CustomProperty == null)
                        {
                            CustomProperty = new CustomProperty("position_name", "Свойства", "Позиционное обозначение", "", XmlUtils.GetAttributValue(Node, "position_name", ""),
                                typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }

                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Номер позиции");
                        if (CustomProperty == null)
                        {
                            CustomProperty = new CustomProperty("position_number", "Свойства", "Номер позиции", "", XmlUtils.GetAttributValue(Node, "position_number", ""),
                                typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }

                        //--------------------------
                        if (XmlUtils.IsDebugMode())
                        {
                            CustomProperty = myProperties.GetPropertyByName("Тип обозначения");
                            if (CustomProperty == null)
                            {
                                CustomProperty = new CustomProperty("position_type", "Свойства", "Тип обозначения", "", XmlUtils.GetAttributValue(Node, "position_type", ""),
                                    typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Слой");
                        if (CustomProperty == null)
                        {
                            // The layer is read from the drawing entity. If the handle no longer
                            // resolves, the row is simply omitted.
                            ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                            if (blockId != ObjectId.Null)
                            {
                                CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Позиция");
                        if (CustomProperty == null)
                        {
                            // The position comes from the in-memory device record, not from its
                            // XML.
                            UgoRecord UgoRecord = Globals.UgoList.Find(Item => Item.Handle == Data.Handle);
                            if (UgoRecord != null)
                            {
                                CustomProperty = new CustomProperty("position", "Свойства", "Позиция", "", UgoRecord.Position.ToString(), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Наименование");
                        if ((CustomProperty == null) && (XmlUtils.GetAttributValue(Node, "name", "") != ""))
                        {
                            CustomProperty = new CustomProperty("name", "Основное", "Наименование", "", XmlUtils.GetAttributValue(Node, "name", ""), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Описание");
                        if ((CustomProperty == null) && (XmlUtils.GetAttributValue(Node, "description", "") != ""))
                        {
                            CustomProperty = new CustomProperty("description", "Основное", "Описание", "", XmlUtils.GetAttributValue(Node, "description", ""), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Производитель");
                        if ((CustomProperty == null) && (XmlUtils.GetAttributValue(Node, "brand", "") != ""))
                        {
                            CustomProperty = new CustomProperty("brand", "Основное", "Производитель", "", XmlUtils.GetAttributValue(Node, "brand", ""), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Шифр");
                        if ((CustomProperty == null) && (XmlUtils.GetAttributValue(Node, "description", "") != ""))
                        {
                            CustomProperty = new CustomProperty("tag", "Основное", "Шифр", "", XmlUtils.GetAttributValue(Node, "tag", ""), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Цена");
                        // Digits after a '.' are dropped, unless the '.' is the first character.
                        // The label includes the catalogue date, and spaces are then inserted
                        // every three digits counted from the right. For "1234567": countBloc is 2
                        // and remain is 1; i=0 inserts at index 1, giving "1 234567", and i=1
                        // inserts at 3+1+1=5, giving "1 234 567". The ruble sign is appended
                        // afterwards.
                        if ((CustomProperty == null) && (XmlUtils.GetAttributValue(Node, "description", "") != "") && (Price != ""))
                        {
                            int indCM = Price.IndexOf(".");
                            if (indCM > 0)
                            {
                                Price = Price.Substring(0, indCM);
                            }
                            // The date attribute of the catalogue's telrovex element goes into the
                            // label. This throws if the catalogue lacks that element or attribute.
                            string res = Globals.xmlEquipment.SelectSingleNode("//telrovex").Attributes["date"].Value;

                            int countBloc = Price.Length / 3;
                            int remain = Price.Length % 3;

                            for (int i = 0; i < countBloc; i++)
                            {
                                Price = Price.Insert(i * 3 + remain + i, " ");
                            }
                            CustomProperty = new CustomProperty("price", "Основное", "Цена от " + res, "", Price + " ₽", typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("Категория");
                        // The category id stored on the device is resolved to its display name
                        // through the catalogue's category_list. An unknown id gives an empty name
                        // and no row.
                        string category = XmlUtils.GetAttributValue(Globals.xmlEquipment.SelectSingleNode("//category_list").
                            SelectSingleNode("category[@id='" + XmlUtils.GetAttributValue(Node, "category", "") + "']"), "name", "");
                        if ((CustomProperty == null) && (category != ""))
                        {
                            CustomProperty = new CustomProperty("category", "Основное", "Категория", "", category, typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        CustomProperty = myProperties.GetPropertyByName("zkps");
                        if (CustomProperty == null)
                        {
                            // The same missing-versus-empty test as in ShowParameters; zkps stays
                            // editable.
                            if (XmlUtils.GetAttributValue(Node, "zkps", "awf123a`146") != "awf123a`146")
                            {
                                CustomProperty = new CustomProperty("zkps", "Параметры вставки", "ЗКСПС", "", XmlUtils.GetAttributValue(Node, "zkps", ""), typeof(string), false, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                        //-------------------------
                        if (Ceiling_height != "")
                        {
                            if (Ceiling_height != "-1")
                            {
                                CItemWithValue val2 = null;
                                foreach (CItemWithValue item in CeilingHeightList)
                                {
                                    if (item.ID == Ceiling_height)
                                    {
                                        val2 = item;
                                        break;
                                    }
                                }
                                if (val2 != null)
                                {
                                    CustomProperty = new CustomProperty("ceiling_height", "Параметры вставки", "Высота помещения", "", val2,
                                        typeof(CItemWithValue), false, true, new ObjectStringConverter(CeilingHeightList));
                                    myProperties.Add(CustomProperty);
                                }
                            }
                        }
                        //--------------------------
                        if (Mounting_height != "")
                        {
                            CustomProperty = new CustomProperty("mounting_height", "Параметры вставки", "Высота установки, м", "",
                                    Mounting_height, typeof(string), false, true, new FloatTypeConverter());
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        if (Mounting_angle != "")
                        {
                            CustomProperty = new CustomProperty("mounting_angle", "Параметры вставки", "Угол наклона", "", 
                                Mounting_angle, typeof(string), false, true, new FloatTypeConverter());
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        if (Cabling_height != "")
                        {
                            CustomProperty = new CustomProperty("cabling_height", "Параметры вставки", "Высота прокладки кабеля, м", "",
                                Cabling_height, typeof(string), false, true, new FloatTypeConverter());
                            myProperties.Add(CustomProperty);
                        }
                        //-------------------------
                        if (zone_type != "")
                        {
                            // The same zones parsing as in ShowParameters. The shared static zones
                            // list is rebuilt before the converter for this property is created.
                            zones.Clear();
                            int index = 0;
                            int res = 0;
                            string temp_zone = XmlUtils.GetAttributValue(Node, "zone_type", "");
                            string zone_me = XmlUtils.GetAttributValue(Node, "zones", "");
                            zone_me = zone_me.Substring(0, zone_me.Length - 1);
                            foreach (string zone in zone_me.Split(';'))
                            {
                                if (zone != "" || zone != " " || zone != null)
                                {
                                    if (temp_zone == zone)
                                    {
                                        index = res;

                                    }
                                    zones.Add(new CItemWithValue(zone, "", zone));
                                    res++;
                                }
                            }

                            if (zones.Count > 0)
                            {
                                object val2 = zones[index];
                                CustomProperty = new CustomProperty("zone_type", "Параметры вставки", "Зона обнаружения", "", val2, typeof(CItemWithValue), false, true, new ObjectStringConverter(zones));
                                myProperties.Add(CustomProperty);
                            }

                        }
                        //--------------------------
                        XmlNode xmlDevice = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + Equip_id + "']");
                        if (xmlDevice != null)
                        {
                            XmlNode xmlProps = xmlDevice.SelectSingleNode(".//props");
                            if (xmlProps != null)
                            {
                                if (xmlProps.ChildNodes.Count > 0)
                                {
                                    // The last child must carry a numeric priority attribute. A
                                    // missing one throws a NullReferenceException, and a
                                    // non-numeric one a FormatException from Convert.ToInt16.
                                    int max = Convert.ToInt16(xmlProps.LastChild.Attributes["priority"].Value);
                                    for (int i = 1; i <= max; i++)
                                    {
                                        XmlNodeList xmlProps2 = xmlProps.SelectNodes("*[@priority='" + i.ToString() + "']");

                                        string ResultMeas = "";
                                        string Name = "";
                                        // When one priority has several nodes, every distinct name
                                        // is collected. For each name, all nodes with that name
                                        // are joined with "; ", whatever their priority. For
                                        // example, two "Voltage" nodes with texts 12 and 24 and
                                        // meas "V" give a row labelled "Voltage, V" with the value
                                        // "12; 24".
                                        if (xmlProps2.Count > 1)
                                        {
                                            string[] arrayString = { xmlProps2[0].Attributes["name"].Value };
                                            foreach (XmlNode domNode in xmlProps2)
                                            {
                                                var newName = domNode.Attributes["name"].Value;
                                                if (!arrayString.Contains(newName))
                                                {
                                                    arrayString = arrayString.Append(newName).ToArray();
                                                }
                                            }

                                            if (arrayString.Count() > 0)
                                            {
                                                foreach (string item in arrayString)
                                                {
                                                    ResultMeas = "";
                                                    XmlNodeList Props = xmlProps.SelectNodes("*[@name='" + item + "']");
                                                    foreach (XmlNode node2 in Props)
                                                    {
                                                        Name = node2.Attributes["name"].Value;
                                                        ResultMeas = ResultMeas + node2.InnerText + "; ";
                                                    }
                                                    // The last two characters, the trailing "; ", are
                                                    // removed; the join always leaves them because at
                                                    // least one node matched the name.
                                                    ResultMeas = ResultMeas.Substring(0, ResultMeas.Length - 2);
                                                    try
                                                    {
                                                        string b = XmlUtils.GetAttributValue(Props[0], "meas", "");
                                                        if (b != "")
                                                        {
                                                            Name = Name + ", " + b;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    CustomProperty = myProperties.GetPropertyByName(Name);
                                                    if (CustomProperty == null)
                                                    {
                                                        CustomProperty = new CustomProperty(Name, "Характеристики", Name, "",
                                                            ResultMeas, typeof(CItemWithValue), true, true, null);
                                                        myProperties.Add(CustomProperty);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        if (xmlProps2.Count > 0)
                                        {
                                            // A single node per priority gives its text as the
                                            // value, with the meas unit appended to the label when
                                            // present.
                                            XmlNode Props = xmlProps.SelectSingleNode("*[@priority='" + i.ToString() + "']");
                                            Name = Props.Attributes["name"].Value;
                                            ResultMeas = ResultMeas + Props.InnerText + " ";
                                            ResultMeas = ResultMeas.Substring(0, ResultMeas.Length - 1);
                                            try
                                            {
                                                string b = XmlUtils.GetAttributValue(Props, "meas", "");
                                                if (b != "")
                                                {
                                                    Name = Name + ", " + b;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            CustomProperty = myProperties.GetPropertyByName(Name);
                                            if (CustomProperty == null)
                                            {
                                                CustomProperty = new CustomProperty(Name, "Характеристики", Name, "",
                                                    ResultMeas, typeof(CItemWithValue), true, true, null);
                                                myProperties.Add(CustomProperty);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //--------------------------
                        CustomProperty = new CustomProperty("comment", "Монтаж", "Комментарий", "", Comment, typeof(string), false, true, null);
                        myProperties.Add(CustomProperty);
                    }
                    else
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyRiser) && (Data.XmlContent != ""))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;

                        // The riser's doc_code decides which leader texts are editable. Codes
                        // 10001, 10003, 10004, 10006, 10007 and 10008 show the top text; 10001,
                        // 10002, 10003, 10005, 10006 and 10008 show the bottom text. For example,
                        // 10002 shows only the bottom text and 10001 shows both.
                        String DocCode = XmlUtils.GetAttributValue(Node, "doc_code", "");
                        bool bTop = DocCode == "10001" || DocCode == "10003" || DocCode == "10004" || DocCode == "10006" || DocCode == "10007" || DocCode == "10008";
                        bool bBot = DocCode == "10001" || DocCode == "10002" || DocCode == "10003" || DocCode == "10005" || DocCode == "10006" || DocCode == "10008";

                        CustomProperty = new CustomProperty("position_name", "Свойства", "Позиционное обозначение", "", XmlUtils.GetAttributValue(Node, "position_name", ""),
                            typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);

                        CustomProperty = myProperties.GetPropertyByName("Слой");
                        if (CustomProperty == null)
                        {
                            ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                            if (blockId != ObjectId.Null)
                            {
                                CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                        CustomProperty = myProperties.GetPropertyByName("Позиция");
                        if (CustomProperty == null)
                        {
                            RiserRecord RiserRecord = Globals.RiserList.Find(Item => Item.Handle == Data.Handle);
                            if (RiserRecord != null)
                            {
                                CustomProperty = new CustomProperty("position", "Свойства", "Позиция", "", RiserRecord.Position.ToString(), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }

                        if (bTop)
                        {
                            CustomProperty = new CustomProperty("text_top", "Свойства", "Текст верхней выноски", "", XmlUtils.GetAttributValue(Node, "text_top", ""),
                                    typeof(string), false, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        if (bBot)
                        {
                            CustomProperty = new CustomProperty("text_bottom", "Свойства", "Текст нижней выноски", "", XmlUtils.GetAttributValue(Node, "text_bottom", ""),
                                    typeof(string), false, true, null);
                            myProperties.Add(CustomProperty);
                        }

                        // Height is always present and editable, converted through
                        // FloatTypeConverter.
                        CustomProperty = new CustomProperty("height", "Параметры вставки", "Высота стояка от нулевой точки, м", "", XmlUtils.GetAttributValue(Node, "height", ""),
                                typeof(string), false, true, new FloatTypeConverter());
                        myProperties.Add(CustomProperty);
                    }
                    else
                            if ((Data.KeyCode == Globals.KeyBreak) && (Data.XmlContent != ""))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;

                        String DocCode = XmlUtils.GetAttributValue(Node, "doc_code", "");

                        CustomProperty = new CustomProperty("position_name", "Свойства", "Позиционное обозначение", "", XmlUtils.GetAttributValue(Node, "position_name", ""),
                            typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);

                        CustomProperty = myProperties.GetPropertyByName("Слой");
                        if (CustomProperty == null)
                        {
                            ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                            if (blockId != ObjectId.Null)
                            {
                                CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }

                        CustomProperty = myProperties.GetPropertyByName("Позиция");
                        if (CustomProperty == null)
                        {
                            BreakRecord BreakRecord = Globals.BreakList.Find(Item => Item.Handle == Data.Handle);
                            if (BreakRecord != null)
                            {
                                CustomProperty = new CustomProperty("position", "Свойства", "Позиция", "", BreakRecord.Position.ToString(), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }

                        CustomProperty = new CustomProperty("break_length", "Параметры вставки", "Длина разрыва, м", "", XmlUtils.GetAttributValue(Node, "break_length", ""),
                                typeof(string), false, true, new FloatTypeConverter());
                        myProperties.Add(CustomProperty);
                    }
                    else
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyUnit) && (Data.XmlContent != "") && (Data.Handle != UnitsAll))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;

                        CustomProperty = new CustomProperty("position_name", "Свойства", "Позиционное обозначение", "", XmlUtils.GetAttributValue(Node, "position_name", ""),
                            typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);
                        //--------------------------
                        CustomProperty = new CustomProperty("position_number", "Свойства", "Номер позиции", "", XmlUtils.GetAttributValue(Node, "position_number", ""),
                            typeof(string), true, true, null);
                        myProperties.Add(CustomProperty);

                        //---------------------------
                        ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                        if (blockId != ObjectId.Null)
                        {
                            CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                        //--------------------------
                        UnitRecord UnitRecord = Globals.UnitList.Find(Item => Item.Handle == Data.Handle);
                        if (UnitRecord != null)
                        {
                            CustomProperty = new CustomProperty("position", "Свойства", "Позиция", "", UnitRecord.Position.ToString(), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }

                        //--------------------------
                        CustomProperty = new CustomProperty("comment", "Параметры вставки", "Комментарий", "", XmlUtils.GetAttributValue(Node, "comment", ""), typeof(string), false, true, null);
                        myProperties.Add(CustomProperty);
                    }
                    else
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyCabel) && (Data.XmlContent != ""))
                    {
                        xmldoc.LoadXml(Data.XmlContent);

                        XmlNode Node = xmldoc.DocumentElement;
                        XmlNode NodeCabel = Node.SelectSingleNode("//cable");

                        if (NodeCabel != null)
                        {
                            CustomProperty = new CustomProperty("line_name", "Свойства", "Название линии", "", XmlUtils.GetAttributValue(Node, "line_name", ""),
                            typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);

                            String PortType = XmlUtils.GetAttributValue(Node, "type", "");
                            String VisType = "";


                            // The port type stored on the line is mapped to a visual type name
                            // through the port_types list in the settings. With no matching entry,
                            // the row shows an empty type.
                            XmlElement settings = Globals.xmlSettings.DocumentElement;
                            XmlNode xmlPortTypes = settings.SelectSingleNode("//port_types");

                            if (xmlPortTypes != null)
                            {
                                foreach (XmlNode cat in xmlPortTypes.ChildNodes)
                                {
                                    if (cat.Attributes["name"].Value == PortType)
                                    {
                                        if (cat.Attributes["visual_type_name"] != null)
                                        {
                                            VisType = cat.Attributes["visual_type_name"].Value;
                                        }

                                        break;
                                    }
                                }
                            }


                            CustomProperty = new CustomProperty("type", "Свойства", "Тип", "", VisType, typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);

                            //-------------------------
                            String ID = XmlUtils.GetAttributValue(NodeCabel, "id", "");
                            // An empty cable id is treated as "0", the id of the cable list's
                            // placeholder entry (GetCabelTypes places it first).
                            if (ID == "")
                            {
                                ID = "0";//если кабель не выбран
                            }
                            ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                            if (blockId != ObjectId.Null)
                            {
                                CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                            //-------------------------

                            String Area = XmlUtils.GetAttributValue(Node, "action_area", "");
                            if (Area == "")
                            {
                                Area = ActionAreaList[0];
                            }

                            CustomProperty = new CustomProperty("action_area", "Параметры вставки", "Область действия", "",
                                    Area, typeof(string), false, true, new FormatStringConverter(ActionAreaList));
                            myProperties.Add(CustomProperty);

                            //-------------------------
                            object val2 = null;
                            // The current cable type is the CabelTypes item with the same ID. With
                            // no match the property value stays null and the grid shows it blank.
                            foreach (CItemWithValue item in CabelTypes)
                            {
                                if (item.ID == ID)
                                {
                                    val2 = item;
                                    break;
                                }
                            }

                            CustomProperty = new CustomProperty("id", "Параметры вставки", "Тип кабеля", "", val2,
                                    typeof(CItemWithValue), false, true, new ObjectStringConverter(CabelTypes));
                            myProperties.Add(CustomProperty);

                            // Compares the cable ids of all segments in ChildList; one differing
                            // id switches the summary. For example, ids "5", "5" and "" become
                            // "5", "5" and "0", so the summary is the second text. This loop
                            // reloads xmldoc, so Node and NodeCabel above no longer describe the
                            // line; the catalogue lookup below uses the ID string saved earlier.
                            String CabelAllID = "Одинаковый";
                            String Prev = null;
                            foreach (String item in Data.ChildList)
                            {
                                xmldoc.LoadXml(item);
                                XmlNode Node2 = xmldoc.DocumentElement;
                                XmlNode NodeCabel2 = Node2.SelectSingleNode("//cable");

                                if (NodeCabel2 != null)
                                {
                                    String ID2 = XmlUtils.GetAttributValue(NodeCabel2, "id", "");
                                    if (ID2 == "")
                                    {
                                        ID2 = "0";//если кабель не выбран
                                    }
                                    if (Prev == null)
                                    {
                                        Prev = ID2;
                                    }

                                    if ((Prev != ID2) && (Prev != null))
                                    {
                                        CabelAllID = "Разный";
                                        break;
                                    }
                                }
                            }
                            CustomProperty = new CustomProperty("all_segments", "Параметры вставки", "Тип кабеля выбранных отрезков", "", CabelAllID, typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);

                            // Cable characteristics are read from the catalogue with the same
                            // priority grouping as device characteristics.
                            XmlNode xmlCable = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + ID + "']");
                            if (xmlCable != null)
                            {
                                XmlNode xmlProps = xmlCable.SelectSingleNode(".//props");
                                if (xmlProps != null)
                                {
                                    
                                    if (xmlProps.ChildNodes.Count > 0)
                                    {
                                        int max = Convert.ToInt16(xmlProps.LastChild.Attributes["priority"].Value);
                                        for (int i = 1; i <= max; i++)
                                        {
                                            XmlNodeList xmlProps2 = xmlProps.SelectNodes("*[@priority='" + i.ToString() + "']");

                                            string ResultMeas = "";
                                            string Name = "";
                                            if (xmlProps2.Count > 1)
                                            {
                                                string[] arrayString = { xmlProps2[0].Attributes["name"].Value };
                                                foreach (XmlNode domNode in xmlProps2)
                                                {
                                                    var newName = domNode.Attributes["name"].Value;
                                                    if (!arrayString.Contains(newName))
                                                    {
                                                        arrayString = arrayString.Append(newName).ToArray();
                                                    }
                                                }

                                                if (arrayString.Count() > 0)
                                                {
                                                    foreach (string item in arrayString)
                                                    {
                                                        ResultMeas = "";
                                                        XmlNodeList Props = xmlProps.SelectNodes("*[@name='" + item + "']");
                                                        foreach (XmlNode node2 in Props)
                                                        {
                                                            Name = node2.Attributes["name"].Value;
                                                            ResultMeas = ResultMeas + node2.InnerText + "; ";
                                                        }
                                                        ResultMeas = ResultMeas.Substring(0, ResultMeas.Length - 2);
                                                        try
                                                        {
                                                            string b = XmlUtils.GetAttributValue(Props[0], "meas", "");
                                                            if (b != "")
                                                            {
                                                                Name = Name + ", " + b;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        CustomProperty = myProperties.GetPropertyByName(Name);
                                                        if (CustomProperty == null)
                                                        {
                                                            CustomProperty = new CustomProperty(Name, "Характеристики", Name, "",
                                                                ResultMeas, typeof(CItemWithValue), true, true, null);
                                                            myProperties.Add(CustomProperty);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            if (xmlProps2.Count > 0)
                                            {
                                                XmlNode Props = xmlProps.SelectSingleNode("*[@priority='" + i.ToString() + "']");
                                                Name = Props.Attributes["name"].Value;
                                                ResultMeas = ResultMeas + Props.InnerText + " ";
                                                ResultMeas = ResultMeas.Substring(0, ResultMeas.Length - 1);
                                                try
                                                {
                                                    string b = XmlUtils.GetAttributValue(Props, "meas", "");
                                                    if (b != "")
                                                    {
                                                        Name = Name + ", " + b;
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                CustomProperty = myProperties.GetPropertyByName(Name);
                                                if (CustomProperty == null)
                                                {
                                                    CustomProperty = new CustomProperty(Name, "Характеристики", Name, "",
                                                        ResultMeas, typeof(CItemWithValue), true, true, null);
                                                    myProperties.Add(CustomProperty);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyFloor) && (Data.Handle != SectionsAll))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;
                        if (Node != null)
                        {
                            CustomProperty = new CustomProperty("house_name", "Свойства", "Имя здания/секции", "", XmlUtils.GetAttributValue(Node, "house_name", ""),
                                typeof(string), false, true, null);
                            myProperties.Add(CustomProperty);

                            //-------------------------
                            {
                                List<CItemWithValue> items = new List<CItemWithValue>();
                                for (int i = -3; i <= 50; i++)
                                {
                                    items.Add(new CItemWithValue(i.ToString(), "", i.ToString()));
                                }
                                object val = null;
                                if (items.Count > 0)
                                {
                                    val = items[0];
                                }

                                CustomProperty = new CustomProperty("floor_number", "Свойства", "Номер этажа", "", XmlUtils.GetAttributValue(Node, "floor_number", ""),
                                    typeof(string), false, true, new ObjectStringConverter(items));
                                myProperties.Add(CustomProperty);
                            }

                            //--------------------------
                            CustomProperty = new CustomProperty("floor_height", "Свойства", "Высота этажа", "Высота этажа, м", XmlUtils.GetAttributValue(Node, "floor_height", ""),
                                typeof(string), false, true, null);
                            myProperties.Add(CustomProperty);

                            //--------------------------
                            ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                            if (blockId != ObjectId.Null)
                            {
                                CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                                myProperties.Add(CustomProperty);
                            }
                        }
                    }
                    else
                    //-------------------------
                    if ((Data.KeyCode == Globals.KeyArea) && (Data.Handle != AreasAll))
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;
                        //--------------------------

                        CustomProperty = new CustomProperty("area_name", "Свойства", "Название области", "", XmlUtils.GetAttributValue(Node, "area_name", ""),
                                typeof(string), false, true, null);
                        myProperties.Add(CustomProperty);

                        //--------------------------
                        ObjectId blockId = BaseUtils.GetObjectIDByHandle(doc.Database, Data.Handle);
                        if (blockId != ObjectId.Null)
                        {
                            CustomProperty = new CustomProperty("layer", "Свойства", "Слой", "", BaseUtils.GetLayer(doc.Database, blockId), typeof(string), true, true, null);
                            myProperties.Add(CustomProperty);
                        }
                    }
                    else
                    //-------------------------
                    {
                        Table_params.RowCount++;
                        this.Table_params.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    }
                }
                else
                {
                    //-------------------------
                    Boolean EditValid = true;
                    string prev_key_code = null;
                    int prev_level = 0;
                    string prev_category = "";
                    foreach (dynamic SelectedItem in SelectedNodes)
                    {
                        ItemData Data = null;
                        if (SelectedItem is TreeNode)
                        {
                            Data = (SelectedItem as TreeNode).Tag as ItemData;
                        }
                        else if (SelectedItem is ListViewItem)
                        {
                            Data = (SelectedItem as ListViewItem).Tag as ItemData;
                        }
                        if (Data == null)
                        {
                            return;
                        }

                        if (SelectedItem is TreeNode)
                        {
                            if (prev_key_code == null)
                            {
                                prev_key_code = Data.KeyCode;
                                prev_level = (SelectedItem as TreeNode).Level;
                            }
                            else if ((prev_key_code != Data.KeyCode) || (prev_level != (SelectedItem as TreeNode).Level))
                            {
                                EditValid = false;
                                break;
                            }
                        }
                        else
                        if (SelectedItem is ListViewItem)
                        {
                            if (prev_key_code == null)
                            {
                                prev_key_code = Data.KeyCode;
                                
                                if ((SelectedItem as ListViewItem).Group != null)
                                {
                                    prev_category = (SelectedItem as ListViewItem).Group.Name;
                                }
                            }
                            else
                                if (prev_key_code != Data.KeyCode)
                            {
                                string category = "";
                                if ((SelectedItem as ListViewItem).Group != null)
                                {
                                    category = (SelectedItem as ListViewItem).Group.Name;
                                }
                                if(prev_category != category)
                                {
                                    EditValid = false;
                                    break;
                                }
                            }
                        }
                        //-------------------------
                    }
                    if (!EditValid)
                    {
                        return;
                    }

                    // Property IDs start as all attribute names of the first selected item.
                    List<OneProperty> Properties = new List<OneProperty>();
                    //-------------------------
                    ItemData Data2 = null;
                    XmlNode Node = null;
                    if (SelectedNodes.Count > 0)
                    {
                        if (SelectedNodes[0] is TreeNode)
                        {
                            Data2 = (SelectedNodes[0] as TreeNode).Tag as ItemData;
                        }
                        else if (SelectedNodes[0] is ListViewItem)
                        {
                            Data2 = (SelectedNodes[0] as ListViewItem).Tag as ItemData;
                        }
                        if (Data2 == null)
                        {
                            return;
                        }
                        xmldoc.LoadXml(Data2.XmlContent);
                        Node = xmldoc.DocumentElement;
                        foreach (XmlAttribute attr in Node.Attributes)
                        {
                            OneProperty OneProperty = Properties.Find(Item => Item.PropID == attr.Name);
                            if (OneProperty == null)
                            {
                                OneProperty = new OneProperty();
                                OneProperty.PropID = attr.Name;
                                Properties.Add(OneProperty);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                    if (Data2 == null)
                    {
                        return;
                    }

                    // Removes any ID missing from at least one selected item, leaving the
                    // intersection. For example, {a, b, c} and {a, c} leave {a, c}. The loop runs
                    // backwards so removals do not shift the indexes still to be visited.
                    if (Properties.Count > 0)
                    {
                        for (int i = Properties.Count - 1; i >= 0; i--)
                        {

                            Boolean res = false;
                            for (int i2 = 0; i2 < SelectedNodes.Count; i2++)
                            {
                                ItemData Data = null;
                                if (SelectedNodes[i2] is TreeNode)
                                {
                                    Data = (SelectedNodes[i2] as TreeNode).Tag as ItemData;
                                }
                                else if (SelectedNodes[i2] is ListViewItem)
                                {
                                    Data = (SelectedNodes[i2] as ListViewItem).Tag as ItemData;
                                }

                                if (Data != null)
                                {
                                    xmldoc.LoadXml(Data.XmlContent);
                                    Node = xmldoc.DocumentElement;

                                    Boolean Finded = false;
                                    foreach (XmlAttribute attr in Node.Attributes)
                                    {
                                        if (attr.Name == Properties[i].PropID)
                                        {
                                            {
                                                Finded = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!Finded)
                                    {
                                        res = true;
                                        break;
                                    }
                                }
                            }
                            if (res)
                            {
                                Properties.Remove(Properties[i]);
                            }
                        }
                    }
                    //ZKPS
                    if (prev_key_code == Globals.KeyUGO)
                    {
                        OneProperty prop = Properties.Find(Item => Item.PropID == "layer");
                        if (prop != null)
                        {
                            prop = new OneProperty();
                            prop.PropID = "layer";
                            prop.DoClear = false;
                            Properties.Add(prop);
                        }
                    }
                    else
                    if (prev_key_code == Globals.KeyCabel)
                    {
                        String[] list = { "id", "action_area", "name", "article", "brand", "manufacturer", "group_count", "cores_count", "cross", "units" };

                        xmldoc.LoadXml(Data2.XmlContent);
                        Node = xmldoc.DocumentElement;
                        String cabel_id = XmlUtils.GetAttributValue(Node, "id", "");
                        StructCabelType strc = XmlUtils.GetDataCabelByID(cabel_id);
                        foreach (string s in list)
                        {
                            OneProperty prop = Properties.Find(Item => Item.PropID == s);
                            if (prop == null)
                            {
                                prop = new OneProperty();
                                prop.PropID = s;
                                // The action area defaults to the first entry; the catalogue
                                // fields are then filled from strc.
                                if (s == "action_area")
                                {
                                    prop.PropValue = ActionAreaList[0];
                                }
                                else
                                {
                                    prop.PropValue = null;
                                }
                                prop.DoClear = false;
                                prop.DescriptionList = GetDescriptionByKey(prev_key_code);
                                
                                if (s == "name")
                                {
                                    prop.PropValue = strc.Name;
                                }
                                else
                                if (s == "doc_code")
                                {
                                    prop.PropValue = strc.doc_code;
                                }
                                else
                                if (s == "brand")
                                {
                                    prop.PropValue = strc.Tag;
                                }
                                else
                                if (s == "group_count")
                                {
                                    prop.PropValue = strc.GroupCount;
                                }
                                else
                                if (s == "cores_count")
                                {
                                    prop.PropValue = strc.CoresCount;
                                }
                                else
                                if (s == "cross")
                                {
                                    prop.PropValue = strc.Cross;
                                }
                                else
                                if (s == "units")
                                {
                                    prop.PropValue = strc.Units;
                                    
                                }
                                Properties.Add(prop);
                            }
                            else
                            {
                                prop.DoClear = false;
                            }
                        }
                    }
                    else
                    if (prev_key_code == Globals.KeyRiser)
                    {
                        OneProperty prop = Properties.Find(Item => Item.PropID == "doc_code");
                        if (prop != null)
                        {
                            xmldoc.LoadXml(Data2.XmlContent);
                            string strVal = XmlUtils.GetAttributValue(xmldoc.DocumentElement, "doc_code", "");
                            Boolean bTop = strVal == "10001" || strVal == "10003" || strVal == "10004" || strVal == "10006" || strVal == "10007" || strVal == "10008";
                            Boolean bBot = strVal == "10001" || strVal == "10002" || strVal == "10003" || strVal == "10005" || strVal == "10006" || strVal == "10008";


                            if (!bTop)
                            {
                                prop = Properties.Find(Item => Item.PropID == "text_top");
                                if (prop != null)
                                {
                                    Properties.Remove(prop);
                                }
                            }
                            if (!bBot)
                            {
                                prop = Properties.Find(Item => Item.PropID == "text_bottom");
                                if (prop != null)
                                {
                                    Properties.Remove(prop);
                                }
                            }
                        }
                    }
                    else
                    if (prev_key_code == Globals.KeyBreak)
                    {
                        OneProperty prop = Properties.Find(Item => Item.PropID == "doc_code");
                    }

                    // Resolves each property's value from the first selected item. The description
                    // table for the kind supplies the converter. List-backed values become the
                    // converter item with the matching ID, and others stay raw strings. A property
                    // with no description stops here and is not shown later.
                    if (Properties.Count > 0)
                    {
                        if (prev_key_code != null)
                        {
                            xmldoc.LoadXml(Data2.XmlContent);
                            Node = xmldoc.DocumentElement;

                            foreach (OneProperty Prop in Properties)
                            {
                                if (Node.Attributes.Count > 0)
                                {
                                    foreach (XmlAttribute attr in Node.Attributes)
                                    {
                                        if (Prop.PropID == attr.Name)
                                        {
                                            {
                                                Prop.DescriptionList = GetDescriptionByKey(prev_key_code);
                                                if (Prop.DescriptionList == null)
                                                {
                                                    break;
                                                }

                                                PropertyDescription desc = Prop.DescriptionList.Find(Item => Item.ID == Prop.PropID);
                                                if (desc == null)
                                                {
                                                    break;
                                                }

                                                if (desc.Converter is ObjectStringConverter)
                                                {
                                                    string id = XmlUtils.GetAttributValue(Node, attr.Name, "");
                                                    foreach (CItemWithValue item in (desc.Converter as ObjectStringConverter).Items)
                                                    {
                                                        if (item.ID == id)
                                                        {
                                                            Prop.PropValue = item;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Prop.PropValue = XmlUtils.GetAttributValue(Node, attr.Name, "");
                                                }

                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // For every selected item, a property whose DoClear is set gets its
                            // value compared with that item's attribute, mapped through the same
                            // converter. The first difference sets PropValue to null, so the grid
                            // shows the field blank. For example, mounting heights "2.5" and "3"
                            // give a blank field. Converter values are taken from the same item
                            // list, so equal IDs give the same object.
                            foreach (OneProperty Prop in Properties)
                            {
                                for (int i2 = 0; i2 < SelectedNodes.Count; i2++)
                                {
                                    ItemData Data = null;
                                    if (SelectedNodes[i2] is TreeNode)
                                    {
                                        Data = (SelectedNodes[i2] as TreeNode).Tag as ItemData;
                                    }
                                    else if (SelectedNodes[i2] is ListViewItem)
                                    {
                                        Data = (SelectedNodes[i2] as ListViewItem).Tag as ItemData;
                                    }

                                    if (Data != null)
                                    {
                                        xmldoc.LoadXml(Data.XmlContent);
                                        Node = xmldoc.DocumentElement;

                                        if (Node.Attributes.Count > 0)
                                        {
                                            foreach (XmlAttribute attr in Node.Attributes)
                                            {
                                                if (Prop.PropID == attr.Name)
                                                {
                                                    if (Prop.PropValue == null)
                                                    {
                                                        break;
                                                    }
                                                    if (Prop.DoClear)
                                                    {
                                                        object val = "";
                                                        String val2 = XmlUtils.GetAttributValue(Node, attr.Name, "");
                                                        PropertyDescription desc = Prop.DescriptionList.Find(Item => Item.ID == Prop.PropID);
                                                        if (desc != null)
                                                        {
                                                            if (desc.Converter is ObjectStringConverter)
                                                            {
                                                                foreach (CItemWithValue item in (desc.Converter as ObjectStringConverter).Items)
                                                                {
                                                                    if (item.ID == val2)
                                                                    {
                                                                        val = item;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                val = XmlUtils.GetAttributValue(Node, attr.Name, "");
                                                            }
                                                        }
                                                        if (!Prop.PropValue.Equals(val))
                                                        {
                                                            Prop.PropValue = null;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Only properties with a description entry become rows. Category,
                            // label, type, read-only flag and converter come from the description,
                            // and the value is the resolved or blanked PropValue.
                            foreach (OneProperty Prop in Properties)
                            {
                                if (Prop.DescriptionList != null)
                                {
                                    PropertyDescription desc = Prop.DescriptionList.Find(Item => Item.ID == Prop.PropID);
                                    if (desc != null)
                                    {
                                        
                                        CustomProperty = new CustomProperty(desc.ID, desc.Category, desc.Name, "", Prop.PropValue, desc.PropType, desc.ReadOnly, true, desc.Converter);
                                        myProperties.Add(CustomProperty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The grid is refreshed and rebound even after an early return, so it never keeps
                // rows from a previous selection.
                this.propertyGrid1.Refresh();
                propertyGrid1.SelectedObject = myProperties;
            }
        }

        /// <summary>
        /// Builds the display text that is also the ListView key for sections. For example, ("A",
        /// 3) gives "A, этаж 3", so two records with the same house and floor share one item.
        /// </summary>
        public static string GetSectionName(string HouseName, int FloorNumber)
        {
            return HouseName + ", этаж " + FloorNumber.ToString();
        }

        /// <summary>
        /// Every grid edit is applied to all items currently selected in the list.
        /// </summary>
        private void PropertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            ChangeDevices(ListViewDevices.SelectedItems, e);
        }
        /// <summary>
        /// Takes the ID of the edited property from its descriptor. For each selected item, that
        /// property's value is written into the XML attribute with the same name, provided the
        /// property is editable and visible. A list item contributes its ID and any other value its
        /// ToString. All selected items receive the same value, which replaces mixed values. For
        /// cable lines the value is also written into every segment's XML in ChildList. For
        /// example, choosing a cable with ID "7" sets id="7" on the line and on each segment.
        /// </summary>
        private void ChangeDevices(IList SelectedNodes, PropertyValueChangedEventArgs e)
        {
            string ID = ((e.ChangedItem.PropertyDescriptor) as CustomPropertyDescriptor).m_Property.ID;
            foreach (dynamic SelectedItem in SelectedNodes)
            {
                ItemData Data = null;
                if ((SelectedItem as TreeNode) != null)
                {
                    Data = (SelectedItem as TreeNode).Tag as ItemData;
                }
                else if ((SelectedItem as ListViewItem) != null)
                {
                    Data = (SelectedItem as ListViewItem).Tag as ItemData;
                }
                if (Data != null)
                {
                    Boolean res = false;
                    xmldoc.LoadXml(Data.XmlContent);
                    XmlNode Node = xmldoc.DocumentElement;

                    for (int i = 0; i < myProperties.Count; i++)
                    {
                        CustomProperty CustomProperty = myProperties[i];
                        if (CustomProperty.ReadOnly != true)
                        {
                            if (CustomProperty.Visible == true)
                            {
                                if (CustomProperty.ID == ID)
                                {
                                    Data.IsChanged = true;
                                    String val;
                                    if (CustomProperty.Value is CItemWithValue)
                                    {
                                         val = (CustomProperty.Value as CItemWithValue).ID;
                                    }
                                    else
                                    {
                                        val = CustomProperty.Value.ToString();
                                    }
                                    //--------------------------
                                    XmlUtils.SetAttributValue(Node, CustomProperty.ID, val);

                                    // The edited XML is stored back at once, because xmldoc is
                                    // reloaded for the next selected item.
                                    Data.XmlContent = Node.OuterXml;

                                    //--------------------------
                                    if (Data.ChildList.Count > 0)
                                    {
                                        // Segments are edited in xmldoc2 so that Node, which lives
                                        // in xmldoc, stays valid for the rest of the property
                                        // loop.
                                        for (int i2 = 0; i2 < Data.ChildList.Count; i2++)
                                        {
                                            xmldoc2.LoadXml(Data.ChildList[i2]);
                                            XmlNode Node2 = xmldoc2.DocumentElement;
                                            if (Node2 != null)
                                            {
                                                XmlUtils.SetAttributValue(Node2, CustomProperty.ID, val);
                                                Data.ChildList[i2] = Node2.OuterXml;
                                            }
                                        }
                                        // A non-string change on an item with segments, such as a
                                        // new cable type, triggers a reload of the grid below. The
                                        // reload refreshes dependent read-only rows such as the
                                        // segment summary and the cable characteristics.
                                        if(!(CustomProperty.Value is String))
                                        {
                                            res = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (res)
                    {
                        if (SelectedNodes.Count > 0)
                        { 
                            if (SelectedNodes[0] is ListViewItem)
                            {
                                // The handler ignores its arguments, so passing null is fine; it
                                // reloads the grid from the current selection.
                                ListViewDevices_SelectedIndexChanged(null, null);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The designer sets KeyPreview, so Escape reaches the form even when a child control has
        /// focus. Closing this way saves nothing and leaves IsOK unchanged.
        /// </summary>
        private void FrmUgoEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Saves every item in the list, not just the selected ones; SaveDevices skips items whose
        /// IsChanged flag is not set. The document lock and the outer transaction wrap the whole
        /// save. If SaveDevices throws, the transaction is disposed without commit, so drawing
        /// changes are rolled back, but record fields already updated in the Globals lists keep
        /// their new values.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (doc.LockDocument())
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    {
                        foreach (ListViewItem DevItem in ListViewDevices.Items)
                        {
                            {
                                SaveDevices(doc, DevItem.Tag as ItemData);
                            }
                        }
                    }
                    IsOK = true;
                    // UpdateDwg receives the open transaction, so the drawing is updated from the
                    // changed records before the commit.
                    BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                    tr.Commit();
                }
            }

            Close();
        }

        /// <summary>
        /// Pushes one item's edits into the global records and the drawing. Only items with
        /// IsChanged set are handled, and each kind has its own branch. The helper calls and the
        /// radius update open their own locks and transactions inside the outer ones from
        /// BtnSave_Click.
        /// </summary>
        private void SaveDevices(Autodesk.AutoCAD.ApplicationServices.Document doc, ItemData Data)
        {
            if (Data.IsChanged)
            {
                if (Data.KeyCode == Globals.KeyUGO)
                {
                    UgoRecord UgoRecord = Globals.UgoList.Find(Item => Item.Handle == Data.Handle);
                    if (UgoRecord != null)
                    {

                        // Nothing happens unless the edited XML differs from the record's stored
                        // XML.
                        if (UgoRecord.XmlContent != Data.XmlContent)
                        {
                            XmlDocument xmldoc3 = new XmlDocument();
                            xmldoc3.LoadXml(UgoRecord.XmlContent);
                            XmlNode Node3 = xmldoc3.DocumentElement;

                            

                            // The old zkps and zone_type values are read from the record before it
                            // is overwritten. The unusual default string marks an attribute that
                            // is absent.
                            String ZKPSNameOld = XmlUtils.GetAttributValue(Node3, "zkps", "awf123a`146");

                            String zone_type = XmlUtils.GetAttributValue(Node3, "zone_type", "awf123a`146");
                            String Mounting_height2 = XmlUtils.GetAttributValue(Node3, "mounting_height", "");

                            xmldoc.LoadXml(Data.XmlContent);
                            XmlNode Node = xmldoc.DocumentElement;

                            String ZKPSName = XmlUtils.GetAttributValue(Node, "zkps", "awf123a`146");
                            //Высота установки
                            String Mounting_height = XmlUtils.GetAttributValue(Node, "mounting_height", "");

                            // Zone group membership is updated only when the edited XML has a zkps
                            // attribute. An empty name removes the device from its old group. A
                            // name with no group record yet creates one holding this device and
                            // removes it from the old group. A move into an existing, different
                            // group is refused when that group is full: a message is printed and
                            // zkps is cleared. Otherwise the device is removed from the old group
                            // and added to the new one.
                            if (ZKPSName != "awf123a`146")
                            {
                                if (ZKPSName != "")
                                {
                                    // The capacity comes from devices_count under the ZKPS node of
                                    // the settings, defaulting to "24". A group counts as full
                                    // when CountUgo() > capacity - 1, so with 24 a group that
                                    // already holds 24 devices refuses the move.
                                    double countUgo = LineUtils.StringToInt(XmlUtils.GetAttributValue(Globals.xmlSettings.DocumentElement.SelectSingleNode("//Ranges").SelectSingleNode("//ZKPS"), "devices_count", "24"));
                                    ZKPSRecord ZKPSRecord = Globals.ZKPSList.Find(item => item.Name == ZKPSName);
                                    if (ZKPSRecord == null)
                                    {
                                        //добавляем ZKPS
                                        ZKPSRecord ZKPSRecordOld = Globals.ZKPSList.Find(item => item.Name == ZKPSNameOld);
                                        if (ZKPSRecordOld != null)
                                        {
                                            ZKPSRecordOld.Del_UGO(UgoRecord.Handle);
                                        }
                                        // The new group record lists its members as handles, each
                                        // followed by ';'.
                                        Globals.ZKPSList.Add(new ZKPSRecord(ZKPSName, "ZIGZAG", "0", "0", "", UgoRecord.Handle + ";"));
                                    }
                                    else
                                    if ((ZKPSName != ZKPSNameOld) && (ZKPSRecord.CountUgo() > countUgo - 1))
                                    {
                                        doc.Editor.WriteMessage("В данном ЗКСПС уже 32 устройства. \n");
                                        XmlUtils.SetAttributValue(Node, "zkps", "");
                                    }
                                    else
                                    {
                                        ZKPSRecord ZKPSRecordOld = Globals.ZKPSList.Find(item => item.Name == ZKPSNameOld);
                                        if (ZKPSRecordOld != null)
                                        {
                                            ZKPSRecordOld.Del_UGO(UgoRecord.Handle);
                                        }

                                        //добавляем в ZKPS
                                        ZKPSRecord.Add_UGO(UgoRecord.Handle);
                                    }

                                }
                                else
                                {
                                    ZKPSRecord ZKPSRecordOld = Globals.ZKPSList.Find(item => item.Name == ZKPSNameOld);
                                    if (ZKPSRecordOld != null)
                                    {
                                        ZKPSRecordOld.Del_UGO(UgoRecord.Handle);
                                    }
                                }
                            }

                            // The comment is written to the block's attribute and then removed
                            // from the XML, so the stored record XML never carries it;
                            // LoadListView re-injects it on the next load.
                            String Comment = XmlUtils.GetAttributValue(Node, "comment", "");
                            SetCommentByHandle(doc, UgoRecord.Handle, Comment);
                            //--------------------
                            XmlUtils.DeleteAttributValue(Node, "comment");
                            //----------------

                            UgoRecord.XmlContent = Node.OuterXml;
                            UgoRecord.IsChanged = true;
                            Autodesk.AutoCAD.ApplicationServices.Document doc2 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            Database acCurDb = doc2.Database;
                            // The coverage circle is redrawn only when the mounting height changed
                            // and the old record had a zone_type attribute. Erase_range clears the
                            // drawn range first. Then radius_circle is set to GetRadius(zone type,
                            // height) divided by the drawing's DrawingRatioTo; a radius of 6 with
                            // a ratio of 2 gives 3.
                            if ((Mounting_height != Mounting_height2) && (zone_type != "awf123a`146"))
                            {
                                using (doc.LockDocument())
                                {
                                    using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                                    {
                                        //-------------------------
                                        ObjectId BlockId = BaseUtils.GetObjectIDByHandle(doc.Database, UgoRecord.Handle);
                                        if (BlockId != ObjectId.Null)
                                        {
                                            //-------------------------
                                            BlockReference BlkRef = (acTrans.GetObject(BlockId, OpenMode.ForRead) as BlockReference);
                                            if (BlkRef.IsDynamicBlock)
                                            {

                                                Commands.Erase_range(BlkRef, acTrans, doc2.Database, true, "clear");

                                                foreach (DynamicBlockReferenceProperty prop in BlkRef.DynamicBlockReferencePropertyCollection)
                                                {
                                                    if (!prop.ReadOnly)
                                                    {
                                                        if (prop.PropertyName == "radius_circle")
                                                        {
                                                            if (Mounting_height != "")
                                                            {
                                                                double Radius = XmlUtils.GetRadius(zone_type, Mounting_height);
                                                                // A failure while reading the drawing parameters or
                                                                // setting the value is printed to the command line
                                                                // and does not abort the save.
                                                                try
                                                                {
                                                                    StructDwgParam param = XmlUtils.GetDwgParams(doc.Name);
                                                                    prop.Value = Radius / param.DrawingRatioTo;
                                                                }
                                                                catch (System.Exception ex)
                                                                {
                                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // This inner transaction is nested in the outer one from
                                        // BtnSave_Click, so its changes become permanent only when
                                        // the outer transaction commits.
                                        acTrans.Commit();
                                    }
                                }
                            }
                        }
                    }
                }
                else
                //-------------------------
                if (Data.KeyCode == Globals.KeyRiser)
                {
                    // Risers copy height and both leader texts from the edited XML into the
                    // record's fields and flag the record; the record's XmlContent itself is not
                    // replaced.
                    RiserRecord RiserRecord = Globals.RiserList.Find(Item => Item.Handle == Data.Handle);
                    if (RiserRecord != null)
                    {
                        if (RiserRecord.XmlContent != Data.XmlContent)
                        {
                            xmldoc.LoadXml(Data.XmlContent);
                            XmlNode Node = xmldoc.DocumentElement;

                            RiserRecord.Height = XmlUtils.GetAttributValue(Node, "height", "");
                            RiserRecord.TextTop = XmlUtils.GetAttributValue(Node, "text_top", "");
                            RiserRecord.TextBottom = XmlUtils.GetAttributValue(Node, "text_bottom", "");
                            RiserRecord.IsChanged = true;
                        }
                    }
                }
                else
                    //-------------------------
                    if (Data.KeyCode == Globals.KeyBreak)
                {
                    // The new length is copied to every other break with the same BreakName, so
                    // breaks sharing a name stay equal in length. For example, two breaks named
                    // "B1" both receive the new value.
                    BreakRecord BreakRecord = Globals.BreakList.Find(Item => Item.Handle == Data.Handle);
                    if (BreakRecord != null)
                    {
                        if (BreakRecord.XmlContent != Data.XmlContent)
                        {
                            xmldoc.LoadXml(Data.XmlContent);
                            XmlNode Node = xmldoc.DocumentElement;

                            BreakRecord.BreakLength = XmlUtils.GetAttributValue(Node, "break_length", "");
                            BreakRecord.IsChanged = true;

                            foreach (BreakRecord rec in Globals.BreakList)
                            {
                                if (rec.Handle != BreakRecord.Handle)
                                {
                                    if (rec.BreakName == BreakRecord.BreakName)
                                    {
                                        rec.BreakLength = BreakRecord.BreakLength;
                                        rec.IsChanged = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                //-------------------------
                if (Data.KeyCode == Globals.KeyUnit)
                {
                    // For units, only the comment is written to the drawing; the record is then
                    // flagged as changed.
                    UnitRecord UnitRecord = Globals.UnitList.Find(Item => Item.Handle == Data.Handle);
                    if (UnitRecord != null)
                    {
                        if (UnitRecord.XmlContent != Data.XmlContent)
                        {
                            xmldoc.LoadXml(Data.XmlContent);
                            XmlNode Node = xmldoc.DocumentElement;
                            //--------------------
                            string Comment = XmlUtils.GetAttributValue(Node, "comment", "");
                            SetCommentByHandle(doc, UnitRecord.Handle, Comment);
                            //--------------------
                            XmlUtils.DeleteAttributValue(Node, "comment");

                            UnitRecord.IsChanged = true;
                        }
                    }
                }
                else
                //-------------------------
                if (Data.KeyCode == Globals.KeyCabel)
                {
                    // Each segment XML in ChildList carries its own handle and the cable id that
                    // ChangeDevices wrote. The matching line record gets that id and is flagged.
                    // Segments collects the handles already handled for the whole-line step below.
                    List<String> Segments = new List<string>();
                    foreach (String itemCabel in Data.ChildList)
                    {
                        xmldoc.LoadXml(itemCabel);
                        XmlNode Node = xmldoc.DocumentElement;
                        String SegHandle = XmlUtils.GetAttributValue(Node, "handle", "");
                        string CabId = XmlUtils.GetAttributValue(Node, "id", "");
                        
                        if (SegHandle != "")
                        {
                            if (Segments.IndexOf(SegHandle) < 0)
                            {
                                Segments.Add(SegHandle);
                            }
                            
                            CabelRecord CabelRecord = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                            if (CabelRecord != null)
                            {
                                xmldoc.LoadXml(CabelRecord.XmlContent);
                                Node = xmldoc.DocumentElement;
                                //--------------------
                                XmlUtils.SetAttributValue(Node, "id", CabId);
                                CabelRecord.XmlContent = xmldoc.OuterXml;
                                CabelRecord.IsChanged = true;
                            }
                        }
                    }

                    xmldoc.LoadXml(Data.XmlContent);
                    XmlNode NodeCabl = xmldoc.DocumentElement;

                    string Area = XmlUtils.GetAttributValue(NodeCabl, "action_area", "");
                    string CabId2 = XmlUtils.GetAttributValue(NodeCabl, "id", "");
                    // When the action area is the whole-line choice and a cable id is set, every
                    // segment of the line found by GetListOfSegments gets the same id. The search
                    // starts at the first segment's StartPoint with the same type and lsName. For
                    // example, with segments A and B selected out of a line A to D, C and D are
                    // updated too.
                    if ((CabId2 != "") && (Area == "Вся линия связи"))
                    {
                        CabelRecord CabelRecord = Globals.LineList.Find(Item => Item.Handle == Data.Handle);
                        if (CabelRecord != null)
                        {
                            List<CabelRecord> Lines = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, CabelRecord.StartPoint, CabelRecord.StartPoint, CabelRecord.type, CabelRecord.lsName);
                            foreach (CabelRecord Seg in Lines)
                            {
                                if (Segments.IndexOf(Seg.Handle) < 0)
                                {
                                    CabelRecord CabelRecord2 = Globals.LineList.Find(Item => Item.Handle == Seg.Handle);

                                    if (CabelRecord2 != null)
                                    {
                                        xmldoc.LoadXml(CabelRecord2.XmlContent);
                                        XmlNode Node = xmldoc.DocumentElement;
                                        //--------------------
                                        XmlUtils.SetAttributValue(Node, "id", CabId2);
                                        CabelRecord2.XmlContent = xmldoc.OuterXml;
                                        CabelRecord2.IsChanged = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                //-------------------------
                if (Data.KeyCode == Globals.KeyFloor)
                {
                    // Floors: an empty house name stops the save for this item, leaving number and
                    // height unchanged. The floor number is parsed with int.Parse, which throws on
                    // a non-integer. The height is applied only when double.TryParse accepts it.
                    SectionRecord SectionRecord = Globals.SectionList.Find(Item => Item.Handle == Data.Handle);
                    if (SectionRecord != null)
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;
                        //-------------------
                        string val = XmlUtils.GetAttributValue(Node, "house_name", "");
                        if (val == "")
                        {
                            return;
                        }
                        if (val != SectionRecord.HouseName)
                        {
                            SectionRecord.HouseName = val;
                            SectionRecord.IsChanged = true;
                        }
                        //-------------------
                        val = XmlUtils.GetAttributValue(Node, "floor_number", "");
                        if (val != SectionRecord.FloorNumber.ToString())
                        {
                            SectionRecord.FloorNumber = int.Parse(val);
                            SectionRecord.IsChanged = true;
                        }
                        //-------------------
                        val = XmlUtils.GetAttributValue(Node, "floor_height", "");
                        double floorHeight;
                        if ((val != SectionRecord.FloorHeight.ToString()) && double.TryParse(val, out floorHeight))
                        {
                            SectionRecord.FloorHeight = floorHeight;
                            SectionRecord.IsChanged = true;
                        }

                    }
                }
                else
                //-------------------------
                if (Data.KeyCode == Globals.KeyArea)
                {
                    // The area name is copied to the record when it differs; the comparison is
                    // exact and case-sensitive.
                    AreaRecord AreaRecord = Globals.AreaList.Find(Item => Item.Handle == Data.Handle);
                    if (AreaRecord != null)
                    {
                        xmldoc.LoadXml(Data.XmlContent);
                        XmlNode Node = xmldoc.DocumentElement;
                        //--------------------
                        string val = XmlUtils.GetAttributValue(Node, "area_name", "");
                        if (val != AreaRecord.AreaName)
                        {
                            AreaRecord.AreaName = val;
                            AreaRecord.IsChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the block attribute whose tag equals "comment", ignoring case. An
        /// unresolved handle, an erased object, a non-block object or a missing attribute all give
        /// "". Locking and the transaction nest inside any lock the caller already holds.
        /// </summary>
        private String GetCommentByHandle(Autodesk.AutoCAD.ApplicationServices.Document doc, string BlockHandle)
        {
            string Result = "";
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {

                    ObjectId BlockId = BaseUtils.GetObjectIDByHandle(doc.Database, BlockHandle);
                    if (BlockId != ObjectId.Null)
                    {
                        DBObject obj = acTrans.GetObject(BlockId, OpenMode.ForRead);
                        if (!obj.IsErased)
                        {
                            if (obj is BlockReference)
                            {
                                BlockReference br = obj as BlockReference;

                                foreach (ObjectId id in br.AttributeCollection)
                                {
                                    AttributeReference ar = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                                    if (ar.Tag.Equals("comment", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        Result = ar.TextString;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    acTrans.Commit();

                    return Result;
                }
            }
        }

        /// <summary>
        /// Writes the comment into the block's "comment" attribute, creating the attribute if the
        /// block has none. The returned string is always empty. Opened for write within its own
        /// transaction, which nests inside the caller's.
        /// </summary>
        private String SetCommentByHandle(Autodesk.AutoCAD.ApplicationServices.Document doc, string BlockHandle, string attValue)
        {
            using (doc.LockDocument())
            {
                string Result = "";
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    ObjectId BlockId = BaseUtils.GetObjectIDByHandle(doc.Database, BlockHandle);
                    if (BlockId != ObjectId.Null)
                    {
                        DBObject obj = acTrans.GetObject(BlockId, OpenMode.ForWrite, false);
                        if (!obj.IsErased)
                        {
                            if (obj is BlockReference)
                            {
                                BlockReference br = obj as BlockReference;
                                Boolean bFinded = false;
                                // iterate its attributes
                                foreach (ObjectId id in br.AttributeCollection)
                                {
                                    AttributeReference ar = (AttributeReference)acTrans.GetObject(id, OpenMode.ForWrite);
                                    // if the tag matches, then set the attribute
                                    if (ar.Tag.Equals("comment", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        {
                                            ar.TextString = attValue;
                                            bFinded = true;
                                        }
                                        break;
                                    }
                                }
                                // The new attribute is invisible and placed at the block's
                                // insertion point with rotation 0. Colour index 256 means ByLayer.
                                // It goes on the layer configured for Globals.Const_PositName only
                                // when CheckLayer accepts that layer; otherwise the attribute
                                // keeps its default layer.
                                if (!bFinded)
                                {
                                    StructLayer structLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

                                    AttributeReference attRef = new AttributeReference();
                                    attRef.Tag = "comment";
                                    attRef.TextString = attValue;
                                    attRef.Visible = false;
                                    attRef.Position = new Point3d(br.Position.X, br.Position.Y, br.Position.Z);
                                    attRef.Rotation = 0;
                                    attRef.ColorIndex = 256;

                                    if (BaseUtils.CheckLayer(doc.Database, acTrans, structLayer.LayerName, null))
                                    {
                                        attRef.Layer = structLayer.LayerName;
                                    }
                                    //--------------------
                                    br.AttributeCollection.AppendAttribute(attRef);
                                    // The new attribute must be registered with the transaction
                                    // after it is appended, or it would not be saved with the
                                    // drawing.
                                    acTrans.AddNewlyCreatedDBObject(attRef, true);
                                }
                            }
                        }
                    }
                    acTrans.Commit();

                    return Result;
                }
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds the cable choices from every cable element in the catalogue; each item holds the
        /// name as Text, the cable's OuterXml as Value, and its ID. The entry with id "0" goes
        /// first, if it has a name, and the rest are sorted by name. For example, 0 "None", 5 "B"
        /// and 3 "A" give None, A, B. With several "0" entries the last one wins. The finally block
        /// runs even when the catalogue is missing, and the exception then still propagates.
        /// </summary>
        private static List<CItemWithValue> GetCabelTypes()
        {
            string Empty="";
            string EmptyXML = "";
            List<CItemWithValue> res = new List<CItemWithValue>();
            List<CItemWithValue> res2 = new List<CItemWithValue>();
            //---------------------
            try
            {
                XmlNodeList NodeCabelList = Globals.xmlEquipment.SelectNodes("//cable");
                foreach (XmlNode NodeCabel in NodeCabelList)
                {
                    string Name = XmlUtils.GetAttributValue(NodeCabel, "name", "");
                    string ID = XmlUtils.GetAttributValue(NodeCabel, "id", "");
                    if (ID == "0")
                    {
                        Empty = Name;
                        EmptyXML = NodeCabel.OuterXml;
                    }
                    else
                    {
                        res.Add(new CItemWithValue(Name, NodeCabel.OuterXml, ID));
                    }
                }
            }
            finally
            {
                if ((Empty != "") && (EmptyXML != ""))
                {
                    res2.Add(new CItemWithValue(Empty, EmptyXML, "0"));
                }
                // CompareTo on strings sorts in culture-sensitive order.
                res.Sort((Item1, Item2) => Item1.Text.CompareTo(Item2.Text));
                foreach (CItemWithValue item in res)
                {
                    res2.Add(new CItemWithValue(item.Text, item.Value, item.ID));
                }
                res = null;
            }
            //---------------------
            return res2;
        }

        /// <summary>
        /// Maps a kind key to its description table. Floors, areas and unknown keys give null, so
        /// multi-selection editing shows no rows for them.
        /// </summary>
        private static List<PropertyDescription> GetDescriptionByKey(string KeyCode)
        {
            List<PropertyDescription> Result = null;
            if (KeyCode == Globals.KeyUGO)
            {
                Result = UgoDescription;
            }
            else if (KeyCode == Globals.KeyRiser)
            {
                Result = RiserDescription;
            }
            else if (KeyCode == Globals.KeyBreak)
            {
                Result = BreakDescription;
            }
            else if (KeyCode == Globals.KeyUnit)
            {
                Result = UnitDescription;
            }
            else if (KeyCode == Globals.KeyCabel)
            {
                Result = LineDescription;
            }
            return Result;
        }

        /// <summary>
        /// Called by the ListView and by ChangeDevices with null arguments. With nothing selected
        /// the grid keeps its previous content.
        /// </summary>
        private void ListViewDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ListViewDevices.SelectedItems.Count > 0)
            {
                LoadProperties(ListViewDevices.SelectedItems);
            }
        }
        /// <summary>
        /// Stores the chosen menu text in the shared ListViewName and switches the view. The check
        /// marks of the other entries are corrected the next time the menu opens.
        /// </summary>
        private void ToolStripDropDownButton1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem != null)
            {
                ListViewName = e.ClickedItem.Text;
                ListViewDevices.View = GetListViewType(ListViewName);
                (e.ClickedItem as ToolStripMenuItem).Checked = true;
            }

        }

        /// <summary>
        /// Checks exactly the menu entry whose text equals the remembered view name.
        /// </summary>
        private void toolStripDropDownButton1_DropDownOpened(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in this.toolStripDropDownButton1.DropDownItems)
            {
                if (item is ToolStripMenuItem)
                {
                    (item as ToolStripMenuItem).Checked = (item as ToolStripMenuItem).Text == ListViewName;
                }
            }

        }

        /// <summary>
        /// Maps a menu text to a ListView view; an unknown text falls back to large icons.
        /// </summary>
        private  System.Windows.Forms.View GetListViewType(string ItemName)
        {
            System.Windows.Forms.View Result = System.Windows.Forms.View.LargeIcon;
            if (ItemName == "Большие иконки")
            {
                Result = System.Windows.Forms.View.LargeIcon;
            }
            else
                if (ItemName == "Маленькие иконки")
            {
                Result = System.Windows.Forms.View.SmallIcon;
            }
            else
                if (ItemName == "Список")
            {
                Result = System.Windows.Forms.View.List;
            }
            return Result;
        }
    }
}
