/*
 * Holds the program's shared state in static fields and runs a project's life cycle in memory.
 * StartProject loads the settings, the equipment catalogue, the images and the favourites. It then
 * starts the connection thread, reads the current project from the shared project list, fills the
 * object lists and subscribes to drawing events. StopProject undoes each of these, and
 * StartProject calls it first when a project is already running. For each project drawing,
 * database events collect modified, erased and appended objects during a user command, and the
 * command-end handler replays them through LinkObjects and BaseUtils inside one transaction.
 * Settings.xml is read into fields on start and written back by Save_Settings with the account,
 * the catalogue tree, the favourites and the recent items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace TelroVex
{
    /// <summary>
    /// Общие данные программы: пути, настройки, справочник оборудования, списки объектов
    /// открытого проекта, ключи записей в чертежах и запуск/остановка проекта.
    /// </summary>
    internal static class Globals
    {
        #region Пути и файлы

        /// <summary>
        /// LoadSettings, LoadEquipment and LoadImages build their paths by joining this value with
        /// backslash-led suffixes such as \Xml\bcad.xml, so it is read on every start.
        /// </summary>
        public static string install_path = "";
        /// <summary>Общий файл списка проектов (в папке данных приложения пользователя).</summary>
        public static string GlobalBC = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelroVex", "GlobalBC.xml");
        /// <summary>
        /// Loaded from GlobalBC in StartProject only when that file exists, then passed through
        /// XmlUtils.CheckGlobalBC before current_project is read from it.
        /// </summary>
        public static XmlDocument xmlGlobalBC = new XmlDocument();
        /// <summary>install_path\Settings.xml</summary>
        public static string ProjectSettings = "";
        /// <summary>
        /// Replaced by a fresh document on each LoadSettings, and Save_Settings writes this same
        /// instance back, so changes made to it between the two reach the file.
        /// </summary>
        public static XmlDocument xmlSettings = new XmlDocument();
        /// <summary>Справочник оборудования и кабелей (install_path\Xml\bcad.xml и Cables.xml).</summary>
        public static XmlDocument xmlEquipment = new XmlDocument();
        /// <summary>Копия справочника в папке проекта (project_path\Xml\bcad.xml).</summary>
        public static XmlDocument xmlProjEquipment = new XmlDocument();
        /// <summary>
        /// Holds a copy of the Tree_List element from Settings.xml when that element has children.
        /// Save_Settings writes it back only when its root is named Tree_List, so an empty document
        /// leaves the stored tree untouched.
        /// </summary>
        public static XmlDocument xmlEquipmentTreeView = new XmlDocument();
        /// <summary>Сведения с сайта о продуктах, сохранённые на случай отсутствия связи.</summary>
        public static XmlDocument site_doc = new XmlDocument();

        /// <summary>
        /// Empty before any project is opened, and set to none when the current project's folder
        /// holds no .bcad file; IsProjectDocument treats both values as no project. A start that
        /// finds no usable current_project returns before this is assigned, so the earlier value
        /// stays.
        /// </summary>
        public static string project_path = "";
        /// <summary>
        /// Reset to BCP.bcad on each start; when that file is missing, the first *.bcad found in
        /// the project folder is used instead.
        /// </summary>
        public static string ProjectFileName = "BCP.bcad";
        /// <summary>
        /// Taken from project_name in the project file, falling back to the name of the project
        /// folder.
        /// </summary>
        public static string Project_id = "";
        /// <summary>
        /// Set only at the very end of StartProject, so any early return leaves it false;
        /// OnBackupTimer does nothing while it is false.
        /// </summary>
        public static bool project_is_started = false;
        /// <summary>
        /// File names relative to project_path\Dwg; IsProjectDocument compares project_path + \Dwg\
        /// + name with the document name, ignoring case.
        /// </summary>
        public static List<string> DwgList = new List<string>();
        public static DwgVersion DwgVersionTelrovex = DwgVersion.Current;

        /// <summary>
        /// Version of the running assembly as text, read once when the class is initialised.
        /// </summary>
        public static string Tordezo_verion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Filled from the ACADVER system variable on the first start that can read it; a failed
        /// read leaves it empty, so the next start tries again.
        /// </summary>
        public static string AutocadVer = "";

        #endregion

        #region Блоки

        /// <summary>
        /// Block names, with the paths of the block files below; only the Break, Arc and Box paths
        /// are hashed by LoadEquipment.
        /// </summary>
        public static string BreakBlockName = "Break";
        public static string BoxBlockName = "Box";
        public static string ArcBlockName = "Arc";
        public static string LineBlockName = "Line";
        public static string FloorBlockName = "Floor";
        public static string AreaBlockName = "Area";
        /// <summary>
        /// An empty path, or a path to a missing file, produces an empty hash in FileHash.
        /// </summary>
        public static string BreakBlockPath = "";
        public static string BoxBlockPath = "";
        public static string ArcBlockPath = "";
        public static string LineBlockPath = "";
        /// <summary>MD5 файлов блоков, как их сверяет BaseUtils.CheckBlockAndLoad.</summary>
        public static string BreakBlockHash = "";
        public static string ArcBlockHash = "";
        public static string BoxBlockHash = "";

        #endregion

        #region Ключи записей в чертежах

        /// <summary>
        /// Names of records attached to project objects; IsProjectObject treats an entity as a
        /// project object when it carries XData under KeyArea, KeyFloor or KeyContainer.
        /// </summary>
        public static string KeyUGO = "TelroVex_UGO";
        public static string KeyCabel = "TelroVex_Cabel";
        public static string KeyRiser = "TelroVex_Riser";
        public static string KeyBreak = "TelroVex_Break";
        public static string KeyUnit = "TelroVex_Unit";
        public static string KeyBox = "TelroVex_Box";
        public static string KeyContainer = "TelroVex_Container";
        public static string KeyZKPS = "TelroVex_ZKPS";
        public static string KeyFloor = "TelroVex_Floor";
        public static string KeyArea = "TelroVex_Area";
        public static string KeyLayer = "TelroVex_Layer";
        public static string KeyReport = "TelroVex_Report_";
        public static string KeyLeaderNumCable = "LeaderNumCable";
        public static string KeyLeaderBrandCable = "LeaderBrandCable";

        // Флаги поиска сегментов (BaseUtils.GetListOfSegments)
        public const int SEARCH_UNITS = 1;
        public const int SEARCH_RISERS = 2;
        public const int SEARCH_BREAKS = 4;
        /// <summary>
        /// Each flag is a separate bit, and flags combine with OR: 1 | 2 | 4 gives 7 for all kinds,
        /// and a search for units and breaks only passes 1 | 4 = 5.
        /// </summary>
        public const int SEARCH_ALL = SEARCH_UNITS | SEARCH_RISERS | SEARCH_BREAKS;

        #endregion

        #region Слои (id слоёв в Settings.xml, //layers/layer/@id)

        public static string Const_Frames = "2000000001";
        public static string Const_Tables = "2000000002";
        public static string Const_Leads = "2000000003";
        public static string Const_PositName = "2000000004";
        public static string Const_Breaks = "2000000005";
        public static string Const_Area = "2000000006";
        public static string Const_Hatch_Smoke = "2000000007";
        public static string Const_Hatch_Heat = "2000000008";

        #endregion

        #region Оформление отчётов, мм

        public static double LeftMargin = 20;
        public static double RightMargin = 5;
        public static double TopMargin = 5;
        public static double BottomMargin = 5;
        public static double PageOffset = 20;
        public static double SpaceY = 25;
        public static double DeltaX = 40;
        public static double DeltaY = 30;
        public static double FrameHeightBig_New = 55;
        public static double FrameHeightLittle = 15;
        /// <summary>
        /// LoadSettings sets this to false only when report_direction is down; any other value, or
        /// a missing one, gives true.
        /// </summary>
        public static bool ReportDirectionRight = true;
        public static string SimplePositionType = "simple";

        #endregion

        #region Списки объектов проекта

        /// <summary>
        /// StopProject clears every list in this region. OnCommandEnded passes LineList, UgoList,
        /// UnitList, RiserList and BreakList to BaseUtils.UpdateDwg after each batch of changes.
        /// </summary>
        public static List<UgoRecord> UgoList = new List<UgoRecord>();
        public static List<CabelRecord> LineList = new List<CabelRecord>();
        public static List<RiserRecord> RiserList = new List<RiserRecord>();
        public static List<UnitRecord> UnitList = new List<UnitRecord>();
        public static List<BreakRecord> BreakList = new List<BreakRecord>();
        public static List<BoxRecord> BoxList = new List<BoxRecord>();
        public static List<SectionRecord> SectionList = new List<SectionRecord>();
        public static List<AreaRecord> AreaList = new List<AreaRecord>();
        public static List<ContainerRecord> ContainerList = new List<ContainerRecord>();
        /// <summary>
        /// This list and DopEquipList are appended from XmlUtils in StartProject. StopProject
        /// clears them before a restart, so a second start does not double their contents.
        /// </summary>
        public static List<ZKPSRecord> ZKPSList = new List<ZKPSRecord>();
        public static List<SpecificationLine> DopEquipList = new List<SpecificationLine>();
        public static Dictionary<UgoRecord, string> RangeUgoList = new Dictionary<UgoRecord, string>();
        /// <summary>
        /// Keyed by the handle's numeric value written as decimal text
        /// (id.Handle.Value.ToString()), the same form that OnCommandEnded and AddLeadersOfCabel
        /// use for lookups.
        /// </summary>
        public static Dictionary<string, LeaderRecord> Leaders = new Dictionary<string, LeaderRecord>();
        /// <summary>Хэндл кабеля -> хэндлы выносок, где он указан.</summary>
        public static Dictionary<string, HashSet<string>> CabelOfLeader = new Dictionary<string, HashSet<string>>();
        /// <summary>Объекты, удалённые самой программой (не пользователем).</summary>
        public static List<ObjectId> _ids_deleted = new List<ObjectId>();
        /// <summary>Чертежи, изменённые в фоне; обрабатываются при активации.</summary>
        public static List<string> ChangedDocuments = new List<string>();
        public static List<string> NotSavedDocuments = new List<string>();

        #endregion

        #region Избранное, недавние, изображения

        /// <summary>
        /// Favourite products. The Cabel list beside it holds favourite cables, and the two Last
        /// lists hold recent items. All four are rebuilt by LoadFavorites and saved by id in
        /// Save_Settings.
        /// </summary>
        public static List<Items_list_with_image> Product_Iz_list = new List<Items_list_with_image>();
        public static List<Items_list_with_image> Cabel_Iz_list = new List<Items_list_with_image>();
        public static List<Items_list_with_image> Product_Last_list = new List<Items_list_with_image>();
        public static List<Items_list_with_image> Cabel_Last_list = new List<Items_list_with_image>();

        public static Dictionary<string, Image> _ImageListUgo = new Dictionary<string, Image>();
        /// <summary>Изображения install_path\Images по имени файла без расширения.</summary>
        public static ImageList Imagelist1 = new ImageList() { ImageSize = new Size(64, 64), ColorDepth = ColorDepth.Depth32Bit };
        /// <summary>
        /// Uses the same keys as Imagelist1 at 16 by 16 pixels; LoadImages adds a separate Bitmap
        /// copy of each file to each list.
        /// </summary>
        public static ImageList Imagelist2 = new ImageList() { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
        /// <summary>
        /// Те же изображения для окна WPF. Загружаются при первом обращении: типы WPF
        /// нужны только этому окну.
        /// </summary>
        public static Dictionary<string, BitmapImage> Imagelist3 => WpfImages.List;

        #endregion

        #region Параметры работы (Settings.xml, //common)

        /// <summary>
        /// CommonDouble's result is cast to int, which drops the fraction: a parsed 2.7 becomes 2.
        /// </summary>
        public static int CabelReserve = 0;
        public static int UgoReserve = 0;
        /// <summary>
        /// A boolean setting becomes true only for the exact text true, and any other non-empty
        /// text gives false. A missing or empty element keeps the current value, because the
        /// default passed to CommonText is built from it.
        /// </summary>
        public static bool PullLine = true;
        public static bool SaveCabel = true;
        public static bool СabelOrtog = false;
        public static bool UNDOBreak = true;
        public static bool ShowZonesInsert = false;
        public static bool ShowZonesRadio = true;
        public static bool IsSZones = false;
        public static int ZonesAreaType = 0;
        public static double ZoneAccuracy = 5;
        public static int DinZonesAreaType = 0;
        public static bool IsDZones = false;
        public static bool IsZones = false;
        public static bool IsIntersections = false;
        public static int BackupCount = 0;
        /// <summary>Таймер резервного копирования проекта.</summary>
        public static System.Windows.Forms.Timer aTimer = new System.Windows.Forms.Timer() { Interval = 600000 };

        #endregion

        #region Пользователь и связь

        /// <summary>
        /// Save_Settings writes credentials only while login is non-empty, and ChecksUpdate runs
        /// the program update check only in that case.
        /// </summary>
        public static string login = "";
        public static string password = "";
        public static string FIO = "";
        public static string hash_code = "";
        public static bool Connection_successful = false;
        public static int Connection_failed = 0;

        /// <summary>
        /// Открытие ссылки или файла программой системы (UseShellExecute). Под Mono 6.8 это
        /// исключение для любой ссылки, поэтому там ссылку получает xdg-open.
        /// </summary>
        public static System.Diagnostics.ProcessStartInfo ShellStartInfo(string uri)
        {
            // Type.GetType returns a type for Mono.Runtime only when running on Mono, which
            // selects the xdg-open branch. The uri is wrapped in double quotes so that a path with
            // spaces reaches xdg-open as one argument.
            if (Type.GetType("Mono.Runtime") != null)
                return new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + uri + "\"") { UseShellExecute = false };
            return new System.Diagnostics.ProcessStartInfo { FileName = uri, UseShellExecute = true };
        }

        #endregion

        /// <summary>
        /// Connection thread running Site_json.reg_site. StartProject creates a new one only when
        /// none is alive, and StopProject aborts it and drops the reference.
        /// </summary>
        private static Thread siteThread;
        /// <summary>Made on the thread of the program's windows; the connection thread opens the update window through it.</summary>
        private static Control uiControl;
        /// <summary>
        /// Guards the Tick subscription so that repeated starts do not add OnBackupTimer more than
        /// once; StopProject stops the timer but keeps the handler attached.
        /// </summary>
        private static bool timerLinked;
        /// <summary>
        /// Set on the first ChecksUpdate call and never reset, so the update checks run once per
        /// session, even across project restarts.
        /// </summary>
        private static bool updatesChecked;
        /// <summary>
        /// Documents whose events are currently subscribed; LinkEventsToDocument refuses a document
        /// that is already here, which keeps handlers from being attached twice.
        /// </summary>
        private static readonly List<Document> linkedDocuments = new List<Document>();

        #region Проект

        /// <summary>
        /// Открывает текущий проект из GlobalBC (current_project): настройки, справочник, файл
        /// проекта, записи его чертежей, события открытых чертежей проекта, таймер резервных
        /// копий. IsNewProject - проект только что создан, чертежей ещё нет.
        /// </summary>
        public static void StartProject(bool IsNewProject)
        {
            // Starting over an open project first tears it down, so that lists and event handlers
            // are not doubled.
            if (project_is_started)
                StopProject();

            // LoadFavorites looks ids up in xmlSettings and xmlEquipment, so LoadSettings and
            // LoadEquipment must run before it.
            LoadSettings();
            LoadEquipment();
            LoadImages();
            LoadFavorites();
            if (AutocadVer == "")
            {
                try { AutocadVer = Convert.ToString(Application.GetSystemVariable("ACADVER")); }
                catch { }
            }
            // The control is created on the thread that calls StartProject. CreateControl gives it
            // a handle, which Invoke in ChecksUpdate needs in order to run code on this thread.
            if (uiControl == null)
            {
                uiControl = new Control();
                uiControl.CreateControl();
            }
            // A thread that has finished is replaced; a live one is left running.
            if (siteThread == null || !siteThread.IsAlive)
            {
                // As a background thread it does not keep the process alive when the application
                // exits.
                siteThread = new Thread(Site_json.reg_site) { IsBackground = true, Name = "TelroVex connection" };
                siteThread.Start();
            }

            // When the file is missing, xmlGlobalBC keeps whatever it already holds before it goes
            // to CheckGlobalBC.
            if (File.Exists(GlobalBC))
                xmlGlobalBC.Load(GlobalBC);
            XmlUtils.CheckGlobalBC();
            string current = "";
            XmlNode node = xmlGlobalBC.SelectSingleNode("//current_project");
            if (node != null)
                current = node.InnerText.Trim().TrimEnd('\\', '/');
            // An empty value, none, or a folder that no longer exists means there is no project:
            // the method returns with project_is_started still false, no drawing events subscribed
            // and the timer not started.
            if (current == "" || current == "none" || !Directory.Exists(current))
                return;

            project_path = current;
            ProjectFileName = "BCP.bcad";
            // If BCP.bcad is absent, the first *.bcad returned by Directory.GetFiles is used, and
            // that order is not defined. With no .bcad file at all, project_path becomes none and
            // the start ends.
            if (!File.Exists(project_path + "\\" + ProjectFileName))
            {
                string[] files = Directory.GetFiles(project_path, "*.bcad");
                if (files.Length == 0)
                {
                    project_path = "none";
                    return;
                }
                ProjectFileName = Path.GetFileName(files[0]);
            }
            XmlDocument project = new XmlDocument();
            // Load throws on a malformed file, and the exception leaves StartProject before any
            // lists or events are set up.
            project.Load(project_path + "\\" + ProjectFileName);
            Project_id = XmlUtils.GetChildNodeValue(project.DocumentElement, "project_name", Path.GetFileName(project_path));

            xmlProjEquipment = new XmlDocument();
            // The project keeps its own copy of the catalogue. Without one, it starts as a copy of
            // the installed catalogue, and with no installed catalogue it stays an empty document.
            if (File.Exists(project_path + @"\Xml\bcad.xml"))
                xmlProjEquipment.Load(project_path + @"\Xml\bcad.xml");
            else if (xmlEquipment.DocumentElement != null)
                xmlProjEquipment.LoadXml(xmlEquipment.OuterXml);

            // DwgList must be filled before the loop below, because IsProjectDocument matches
            // documents against it.
            DwgList = XmlUtils.GetDwgList();
            ZKPSList.AddRange(XmlUtils.GetZKPSList());
            DopEquipList.AddRange(XmlUtils.GetDopEquipList());
            // A new project has no drawings yet, so reading them is skipped.
            if (!IsNewProject)
                BaseUtils.ReadDwgFiles();

            // Open drawings of the project are linked with LoadBasePoints false, so ReadOneDwgFile
            // is not called for them.
            foreach (Document doc in Application.DocumentManager)
            {
                if (IsProjectDocument(doc))
                    LinkEventsToDocument(doc, false);
            }
            // Drawings opened later are linked as they are created and unlinked as they close;
            // StopProject removes both subscriptions, so each start adds them only once.
            Application.DocumentManager.DocumentCreated += OnDocumentCreated;
            Application.DocumentManager.DocumentToBeDestroyed += OnDocumentToBeDestroyed;

            if (!timerLinked)
            {
                aTimer.Tick += OnBackupTimer;
                timerLinked = true;
            }
            // The interval comes in minutes: 15 gives 15 * 60000 = 900000 ms, and zero or a
            // negative value falls back to 10 minutes, which is 600000 ms.
            int interval = XmlUtils.GetBackupTimerInterval();
            aTimer.Interval = (interval > 0 ? interval : 10) * 60000;
            aTimer.Start();

            project_is_started = true;
        }

        /// <summary>
        /// Закрывает проект в памяти: таймер, события чертежей, поток проверки связи, списки.
        /// </summary>
        public static void StopProject()
        {
            // The timer and all event handlers are detached before any list is cleared.
            aTimer.Stop();
            Application.DocumentManager.DocumentCreated -= OnDocumentCreated;
            Application.DocumentManager.DocumentToBeDestroyed -= OnDocumentToBeDestroyed;
            // ToList takes a copy, because UnlinkEventsFromDocument removes each document from
            // linkedDocuments while the loop is running.
            foreach (Document doc in linkedDocuments.ToList())
                UnlinkEventsFromDocument(doc);
            linkedDocuments.Clear();
            if (siteThread != null && siteThread.IsAlive)
            {
                // Any exception from Abort is ignored; the reference is dropped either way, so the
                // next start creates a new thread.
                try { siteThread.Abort(); } catch { }
            }
            siteThread = null;

            UgoList.Clear();
            LineList.Clear();
            RiserList.Clear();
            UnitList.Clear();
            BreakList.Clear();
            BoxList.Clear();
            SectionList.Clear();
            AreaList.Clear();
            ContainerList.Clear();
            ZKPSList.Clear();
            DopEquipList.Clear();
            RangeUgoList.Clear();
            Leaders.Clear();
            CabelOfLeader.Clear();
            _ids_deleted.Clear();
            ChangedDocuments.Clear();
            NotSavedDocuments.Clear();
            DwgList.Clear();
            // The project catalogue is replaced rather than cleared; project_path and Project_id
            // keep their values.
            xmlProjEquipment = new XmlDocument();
            project_is_started = false;
        }

        /// <summary>
        /// Returns false for a null document, an empty path or none. Otherwise it needs
        /// project_path\Dwg\ plus a DwgList name to equal doc.Name, ignoring case, so a drawing
        /// with the same name opened from another folder is not linked.
        /// </summary>
        private static bool IsProjectDocument(Document doc)
        {
            if (doc == null || project_path == "" || project_path == "none")
                return false;
            foreach (string file in DwgList)
            {
                if (string.Equals(project_path + "\\Dwg\\" + file, doc.Name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static void OnDocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            if (IsProjectDocument(e.Document))
                LinkEventsToDocument(e.Document, false);
        }

        /// <summary>
        /// A Windows Forms timer ticks on the thread of the program's windows. A backup failure is
        /// written to the active drawing's command line instead of propagating, and nothing is
        /// shown when no drawing is active.
        /// </summary>
        private static void OnBackupTimer(object sender, EventArgs e)
        {
            if (!project_is_started)
                return;
            try
            {
                UtilsArchivate.ArchivateProjectFiles();
            }
            catch (Exception ex)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                    doc.Editor.WriteMessage("\nОшибка резервного копирования: " + ex.Message + "\n");
            }
        }

        #endregion

        #region Настройки

        /// <summary>
        /// Читает install_path\Settings.xml и переносит параметры //common в поля.
        /// </summary>
        private static void LoadSettings()
        {
            // An empty ProjectSettings is derived from install_path once; a value set earlier is
            // kept.
            if (ProjectSettings == "")
                ProjectSettings = install_path + @"\Settings.xml";
            xmlSettings = new XmlDocument();
            // A missing file gives a skeleton with empty common, layers and port_types, so the
            // lookups below find their parent elements but keep the field defaults.
            if (File.Exists(ProjectSettings))
                xmlSettings.Load(ProjectSettings);
            else
                xmlSettings.LoadXml("<settings><common/><layers/><port_types/></settings>");

            XmlNode common = xmlSettings.SelectSingleNode("//common");
            // Without //common, every field keeps its value and Tree_List is not read either.
            if (common == null)
                return;
            CabelReserve = (int)CommonDouble(common, "cabel_reserve", CabelReserve);
            UgoReserve = (int)CommonDouble(common, "ugo_reserve", UgoReserve);
            PullLine = CommonText(common, "pull_object", PullLine ? "true" : "false") == "true";
            SaveCabel = CommonText(common, "save_cabels", SaveCabel ? "true" : "false") == "true";
            СabelOrtog = CommonText(common, "cabel_ortog", СabelOrtog ? "true" : "false") == "true";
            UNDOBreak = CommonText(common, "break_undo", UNDOBreak ? "true" : "false") == "true";
            // show_zones хранится в обратном смысле (см. FrmProjectSettings.SaveGeneralParams)
            ShowZonesInsert = CommonText(common, "show_zones", ShowZonesInsert ? "false" : "true") == "false";
            ShowZonesRadio = CommonText(common, "show_radio_zones", ShowZonesRadio ? "true" : "false") == "true";
            // Becomes true only for zone_vis; a missing value keeps the current setting, because
            // the default is built from it.
            IsSZones = CommonText(common, "zone_visible", IsSZones ? "zone_vis" : "zone_off") == "zone_vis";
            // Gives 1 when zone_type is vis_hatch and 0 otherwise. Unlike the boolean settings, a
            // missing value resets it to 0 instead of keeping it, and the same holds for
            // d_zone_type below.
            ZonesAreaType = CommonText(common, "zone_type", "vis_circle") == "vis_hatch" ? 1 : 0;
            DinZonesAreaType = CommonText(common, "d_zone_type", "vis_circle") == "vis_hatch" ? 1 : 0;
            // Parsed by LineUtils.StringToDouble; an absent or empty element keeps 5, or the last
            // value read.
            ZoneAccuracy = CommonDouble(common, "zone_accuracy", ZoneAccuracy);
            BackupCount = (int)CommonDouble(common, "backup_count", BackupCount);
            ReportDirectionRight = CommonText(common, "report_direction", "right") != "down";

            XmlNode tree = xmlSettings.SelectSingleNode("//Tree_List");
            // The tree is copied into its own document only when it has children; an empty
            // Tree_List leaves the previous tree in xmlEquipmentTreeView.
            if (tree != null && tree.HasChildNodes)
            {
                xmlEquipmentTreeView = new XmlDocument();
                xmlEquipmentTreeView.LoadXml(tree.OuterXml);
            }
        }

        /// <summary>
        /// Finds the child by a relative XPath under common; empty text counts as missing, so an
        /// empty element also returns def.
        /// </summary>
        private static string CommonText(XmlNode common, string name, string def)
        {
            XmlNode node = common.SelectSingleNode(name);
            return node != null && node.InnerText != "" ? node.InnerText : def;
        }

        /// <summary>
        /// Follows the same missing-or-empty rule as CommonText, with the text converted by
        /// LineUtils.StringToDouble.
        /// </summary>
        private static double CommonDouble(XmlNode common, string name, double def)
        {
            XmlNode node = common.SelectSingleNode(name);
            if (node == null || node.InnerText == "")
                return def;
            return LineUtils.StringToDouble(node.InnerText);
        }

        /// <summary>
        /// Записывает install_path\Settings.xml: xmlSettings с учётной записью (//aut/@user),
        /// деревом каталога (Tree_List), избранным и недавними.
        /// </summary>
        public static void Save_Settings()
        {
            // When xmlSettings was never loaded, it is read from the file first, so saving before
            // any start keeps what the file already holds.
            if (ProjectSettings == "")
                ProjectSettings = install_path + @"\Settings.xml";
            if (xmlSettings.DocumentElement == null)
            {
                if (File.Exists(ProjectSettings))
                    xmlSettings.Load(ProjectSettings);
                else
                    xmlSettings.LoadXml("<settings><common/><layers/><port_types/></settings>");
            }
            XmlElement root = xmlSettings.DocumentElement;

            // //aut searches the whole document, not only the root's children; a new aut is added
            // under the root only when none exists anywhere.
            XmlNode aut = root.SelectSingleNode("//aut");
            if (aut == null)
                aut = root.AppendChild(xmlSettings.CreateElement("aut"));
            // The user attribute holds the login and the password in one string passed through
            // Encrypt; with no login it is set to empty text.
            string user = login == "" ? "" : Encrypt("<login>='" + login + "' <password>='" + password + "'");
            XmlUtils.SetAttributValue(aut, "user", user);

            if (xmlEquipmentTreeView.DocumentElement != null && xmlEquipmentTreeView.DocumentElement.Name == "Tree_List")
            {
                // ImportNode brings the tree into xmlSettings, because a node can only be inserted
                // into the document that owns it.
                XmlNode newTree = xmlSettings.ImportNode(xmlEquipmentTreeView.DocumentElement, true);
                XmlNode oldTree = root.SelectSingleNode("//Tree_List");
                // An existing tree is replaced in place, so the file keeps a single Tree_List.
                if (oldTree != null)
                    oldTree.ParentNode.ReplaceChild(newTree, oldTree);
                else
                    root.AppendChild(newTree);
            }

            // Favourites and recent items are rebuilt from the in-memory lists, one element per
            // item carrying only its catalogue id.
            SaveFavoriteList(root, "favorites", Product_Iz_list, Cabel_Iz_list);
            SaveFavoriteList(root, "recent", Product_Last_list, Cabel_Last_list);

            xmlSettings.Save(ProjectSettings);
        }

        /// <summary>
        /// Looks for the element among the root's direct children only. RemoveAll drops both its
        /// children and its attributes before the products, then the cables, are written as product
        /// and cable elements.
        /// </summary>
        private static void SaveFavoriteList(XmlElement root, string name, List<Items_list_with_image> products, List<Items_list_with_image> cables)
        {
            XmlNode list = root.SelectSingleNode(name);
            if (list == null)
                list = root.AppendChild(xmlSettings.CreateElement(name));
            list.RemoveAll();
            foreach (var item in products)
            {
                XmlElement el = xmlSettings.CreateElement("product");
                el.SetAttribute("id", XmlUtils.GetAttributValue(item.tag, "id"));
                list.AppendChild(el);
            }
            foreach (var item in cables)
            {
                XmlElement el = xmlSettings.CreateElement("cable");
                el.SetAttribute("id", XmlUtils.GetAttributValue(item.tag, "id"));
                list.AppendChild(el);
            }
        }

        /// <summary>
        /// Избранное и недавние из Settings.xml, по id справочника.
        /// </summary>
        private static void LoadFavorites()
        {
            Product_Iz_list.Clear();
            Cabel_Iz_list.Clear();
            Product_Last_list.Clear();
            Cabel_Last_list.Clear();
            LoadFavoriteList("favorites", Product_Iz_list, Cabel_Iz_list);
            LoadFavoriteList("recent", Product_Last_list, Cabel_Last_list);
        }

        /// <summary>
        /// The element name picks the list: cable goes to cables and any other name goes to
        /// products, and the id is looked up as a cable or an equipment element to match.
        /// </summary>
        private static void LoadFavoriteList(string name, List<Items_list_with_image> products, List<Items_list_with_image> cables)
        {
            XmlNode list = xmlSettings.DocumentElement?.SelectSingleNode(name);
            if (list == null)
                return;
            foreach (XmlNode item in list.ChildNodes)
            {
                string id = XmlUtils.GetAttributValue(item, "id");
                // Entries with an empty id, and ids no longer in the catalogue, are skipped, so
                // stale favourites drop out on the next save.
                if (id == "")
                    continue;
                bool isCable = item.Name == "cable";
                XmlNode tag = xmlEquipment.SelectSingleNode((isCable ? "//cable[@id='" : "//equipment[@id='") + id + "']");
                if (tag == null)
                    continue;
                // Every restored item gets the fav_like image and the like tag, whether it came
                // from favourites or from recent items.
                string itemName = XmlUtils.GetAttributValue(tag, "name");
                (isCable ? cables : products).Add(new Items_list_with_image(itemName, tag, Properties.Resources.fav_like, "like"));
            }
        }

        /// <summary>
        /// Запись учётных данных в файле настроек программы (Base64 от UTF-8 текста).
        /// </summary>
        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Text that is not valid Base64 returns an empty string instead of throwing.
        /// </summary>
        public static string Decrypt(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                return "";
            }
        }

        #endregion

        #region Справочник и изображения

        /// <summary>
        /// install_path\Xml\bcad.xml, с добавлением списка кабелей из Xml\Cables.xml.
        /// </summary>
        private static void LoadEquipment()
        {
            string bcad = install_path + @"\Xml\bcad.xml";
            string cables = install_path + @"\Xml\Cables.xml";
            // Loaded aside, then set at once: the connection thread reloads it while windows read it.
            XmlDocument equipment = new XmlDocument();
            // With no bcad.xml, the catalogue starts as an empty skeleton with category, equipment
            // and cable lists.
            if (File.Exists(bcad))
                equipment.Load(bcad);
            else
                equipment.LoadXml("<telrovex date=\"\"><category_list/><equipment_list/><cable_list/></telrovex>");
            // Cables.xml is merged only when the catalogue holds no cable at all, so a catalogue
            // that already lists cables is never extended from that file.
            if (File.Exists(cables) && equipment.SelectSingleNode("//cable") == null)
            {
                XmlDocument cablesDoc = new XmlDocument();
                cablesDoc.Load(cables);
                XmlNode target = equipment.SelectSingleNode("//cable_list");
                // A catalogue without cable_list gets one added under its root.
                if (target == null)
                    target = equipment.DocumentElement.AppendChild(equipment.CreateElement("cable_list"));
                foreach (XmlNode cable in cablesDoc.SelectNodes("//cable"))
                    target.AppendChild(equipment.ImportNode(cable, true));
            }
            xmlEquipment = equipment;
            // The block hashes are refreshed with every catalogue load, including the reload after
            // an update in ChecksUpdate.
            BreakBlockHash = FileHash(BreakBlockPath);
            ArcBlockHash = FileHash(ArcBlockPath);
            BoxBlockHash = FileHash(BoxBlockPath);
        }

        /// <summary>
        /// Returns the MD5 digest as 32 upper-case hex characters: BitConverter writes pairs such
        /// as 0A-1B, and removing the dashes gives 0A1B.
        /// </summary>
        private static string FileHash(string path)
        {
            if (path == "" || !File.Exists(path))
                return "";
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path))).Replace("-", "");
        }

        /// <summary>
        /// Both lists are cleared and refilled from every PNG in install_path\Images, keyed by the
        /// file name without its extension.
        /// </summary>
        private static void LoadImages()
        {
            Imagelist1.Images.Clear();
            Imagelist2.Images.Clear();
            string dir = install_path + @"\Images";
            if (!Directory.Exists(dir))
                return;
            foreach (string file in Directory.GetFiles(dir, "*.png"))
            {
                // A file that cannot be read or decoded is skipped, and the remaining files still
                // load.
                try
                {
                    // The file is read into memory, and each list gets its own Bitmap copy, so the
                    // stream and the decoded image can be disposed here and the file is not held
                    // open.
                    using (var stream = new MemoryStream(File.ReadAllBytes(file)))
                    using (var image = Image.FromStream(stream))
                    {
                        string key = Path.GetFileNameWithoutExtension(file);
                        Imagelist1.Images.Add(key, new Bitmap(image));
                        Imagelist2.Images.Add(key, new Bitmap(image));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The images here are loaded once per session and never refreshed, even when LoadImages
        /// runs again on a later start.
        /// </summary>
        private static class WpfImages
        {
            public static readonly Dictionary<string, BitmapImage> List = Load();

            private static Dictionary<string, BitmapImage> Load()
            {
                var list = new Dictionary<string, BitmapImage>();
                string dir = install_path + @"\Images";
                if (!Directory.Exists(dir))
                    return list;
                foreach (string file in Directory.GetFiles(dir, "*.png"))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad makes EndInit read the whole stream, so the image no longer depends
                    // on the stream afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(File.ReadAllBytes(file));
                    image.EndInit();
                    list[Path.GetFileNameWithoutExtension(file)] = image;
                }
                return list;
            }
        }

        #endregion

        #region Обновления и меню

        /// <summary>
        /// Вызывается потоком проверки связи при доступном сайте. Один раз за сеанс: справочник
        /// оборудования (UpdateBC) и версия программы (XmlFilesTordezoUpdate).
        /// </summary>
        public static void ChecksUpdate()
        {
            // The flag is set before any work, so an exception further down still prevents a
            // second run.
            if (updatesChecked)
                return;
            updatesChecked = true;

            // check_xml is cleared before UpdateEqup runs, so the catalogue is requested at most
            // once.
            if (UpdateBC.check_xml)
            {
                UpdateBC.check_xml = false;
                string xml = UpdateBC.UpdateEqup();
                if (!string.IsNullOrEmpty(xml))
                {
                    // Only XmlException is caught: unparsable text leaves the current catalogue in
                    // place.
                    try
                    {
                        XmlDocument newEquipment = new XmlDocument();
                        newEquipment.LoadXml(xml);
                        string newDate = XmlUtils.GetAttributValue(newEquipment.SelectSingleNode("//telrovex"), "date");
                        string oldDate = XmlUtils.GetAttributValue(xmlEquipment.SelectSingleNode("//telrovex"), "date");
                        string[] formats = { "dd.MM.yyyy", "yyyy-MM-dd" };
                        DateTime dNew, dOld;
                        // A new date that fails to parse never saves. An old date that fails to
                        // parse lets any parsable new date through. Otherwise the new date must be
                        // strictly later, so equal dates do not save.
                        if (DateTime.TryParseExact(newDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dNew)
                            && (!DateTime.TryParseExact(oldDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dOld) || dNew > dOld))
                        {
                            // The file is written first and LoadEquipment then rereads it, which
                            // also refreshes the block hashes.
                            newEquipment.Save(install_path + @"\Xml\bcad.xml");
                            LoadEquipment();
                        }
                    }
                    catch (XmlException)
                    {
                    }
                }
            }

            // The update window may open: a form belongs on the thread of the program's windows.
            if (login != "")
                uiControl.Invoke(new Action(XmlFilesTordezoUpdate.UpdateFileToSite));
        }

        /// <summary>
        /// Подключает меню TelroVex (частичный файл install_path\bin\TelroVex.cuix) к основному
        /// меню, заново - чтобы значки соответствовали теме (COLORTHEME).
        /// </summary>
        public static void Check_CUI()
        {
            // Returns without change when the partial menu file is missing. Otherwise an already
            // loaded menu is unloaded first, only when a drawing is active, and the file is then
            // loaded again.
            string cuix = install_path + @"\bin\TelroVex.cuix";
            if (!File.Exists(cuix))
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                CuiUnload(doc);
            Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuix);
        }

        /// <summary>
        /// Выгружает частичное меню TelroVex, если оно загружено.
        /// </summary>
        public static void CuiUnload(Document doc)
        {
            // .cuix is appended to the MENUNAME value to open the main menu as a
            // CustomizationSection; an empty value ends the method.
            string menuName = Convert.ToString(Application.GetSystemVariable("MENUNAME"));
            if (menuName == "")
                return;
            CustomizationSection main_cs = new CustomizationSection(menuName + ".cuix");
            foreach (string path in main_cs.PartialCuiFiles)
            {
                // Only the first partial menu whose lower-cased file name contains the searched
                // text is unloaded; doc is used only for the message.
                if (Path.GetFileName(path).ToLower().Contains("telrovex"))
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(path);
                    doc.Editor.WriteMessage("\nМеню TelroVex выгружено.\n");
                    break;
                }
            }
        }

        #endregion

        #region События чертежей

        /// <summary>
        /// Per-database buffer of object ids seen during one user command. Processing is raised
        /// while OnCommandEnded replays them, so changes made by that replay are not collected
        /// again.
        /// </summary>
        private class PendingChanges
        {
            public readonly List<ObjectId> Modified = new List<ObjectId>();
            public readonly List<ObjectId> Erased = new List<ObjectId>();
            public readonly List<ObjectId> Appended = new List<ObjectId>();
            public bool Processing;
        }

        /// <summary>
        /// Keyed by Database. An entry is made in LinkEventsToDocument and removed on unlink, and
        /// Collecting ignores events from databases that have no entry.
        /// </summary>
        private static readonly Dictionary<Database, PendingChanges> pending = new Dictionary<Database, PendingChanges>();

        /// <summary>
        /// Подключает к чертежу обработчики изменений: изменённые, удалённые и скопированные
        /// пользователем объекты проекта собираются во время команды и по её окончании
        /// передаются в LinkObjects/BaseUtils. LoadBasePoints - перечитать записи чертежа из
        /// файла (чертёж только что открыт программой), чтобы исходные положения объектов в
        /// списках совпали с чертежом.
        /// </summary>
        public static void LinkEventsToDocument(Document doc, bool LoadBasePoints)
        {
            // A document that is already linked is left alone, so its handlers are not attached
            // twice.
            if (doc == null || linkedDocuments.Contains(doc))
                return;
            // Records are reread only when the drawing exists as a file under its name; a new,
            // unsaved drawing skips this step.
            if (LoadBasePoints && File.Exists(doc.Name))
                BaseUtils.ReadOneDwgFile(doc.Name, true);

            // A fresh buffer replaces any buffer left from an earlier link of the same database.
            pending[doc.Database] = new PendingChanges();
            doc.Database.ObjectModified += OnObjectModified;
            doc.Database.ObjectErased += OnObjectErased;
            doc.Database.ObjectAppended += OnObjectAppended;
            doc.CommandEnded += OnCommandEnded;
            // Cancelled commands run the same handler, so changes made before a cancel are still
            // processed.
            doc.CommandCancelled += OnCommandEnded;
            linkedDocuments.Add(doc);
        }

        private static void UnlinkEventsFromDocument(Document doc)
        {
            // Any exception while detaching is ignored, and the document is removed from
            // linkedDocuments either way.
            try
            {
                doc.Database.ObjectModified -= OnObjectModified;
                doc.Database.ObjectErased -= OnObjectErased;
                doc.Database.ObjectAppended -= OnObjectAppended;
                doc.CommandEnded -= OnCommandEnded;
                doc.CommandCancelled -= OnCommandEnded;
                pending.Remove(doc.Database);
            }
            catch (Exception)
            {
            }
            linkedDocuments.Remove(doc);
        }

        private static void OnDocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            if (linkedDocuments.Contains(e.Document))
                UnlinkEventsFromDocument(e.Document);
        }

        /// <summary>
        /// Изменения записываются только во время команд пользователя: команды программы
        /// (tordezo-...) сами ведут записи объектов.
        /// </summary>
        private static PendingChanges Collecting(object sender)
        {
            // Returns null, meaning the event is ignored, when the sender is not a linked
            // database, its changes are being replayed, no command is running, or the running
            // command's name starts with TORDEZO in any case.
            Database db = sender as Database;
            PendingChanges changes;
            if (db == null || !pending.TryGetValue(db, out changes) || changes.Processing)
                return null;
            Document doc = linkedDocuments.Find(d => d.Database == db);
            if (doc == null)
                return null;
            string command = doc.CommandInProgress ?? "";
            if (command == "" || command.ToUpper().StartsWith("TORDEZO"))
                return null;
            return changes;
        }

        private static bool IsProjectObject(DBObject obj)
        {
            // Any object with an extension dictionary and any MLeader counts as a project object,
            // as does an entity carrying XData under KeyArea, KeyFloor or KeyContainer.
            return obj.ExtensionDictionary != ObjectId.Null || obj is MLeader
                || (obj is Entity && (obj.GetXDataForApplication(KeyArea) != null || obj.GetXDataForApplication(KeyFloor) != null || obj.GetXDataForApplication(KeyContainer) != null));
        }

        private static void OnObjectModified(object sender, ObjectEventArgs e)
        {
            PendingChanges changes = Collecting(sender);
            // Erased objects are left to OnObjectErased, and each id is kept only once, however
            // many times it changes during the command.
            if (changes == null || e.DBObject.IsErased || !IsProjectObject(e.DBObject))
                return;
            ObjectId id = e.DBObject.ObjectId;
            if (!changes.Modified.Contains(id))
                changes.Modified.Add(id);
        }

        private static void OnObjectErased(object sender, ObjectErasedEventArgs e)
        {
            // An id the program erased itself is removed from _ids_deleted and ignored. This check
            // runs before Collecting, so it also applies during program commands and replays.
            ObjectId id = e.DBObject.ObjectId;
            if (e.Erased && _ids_deleted.Remove(id))
                return;
            PendingChanges changes = Collecting(sender);
            if (changes == null)
                return;
            // An unerase in the same command (e.Erased false) removes the id again, so an erase
            // followed by its undo leaves nothing to process.
            if (e.Erased)
            {
                if (!changes.Erased.Contains(id))
                    changes.Erased.Add(id);
            }
            else
                changes.Erased.Remove(id);
        }

        private static void OnObjectAppended(object sender, ObjectEventArgs e)
        {
            PendingChanges changes = Collecting(sender);
            // Копия получает словарь расширения после добавления, поэтому отбор - при обработке.
            if (changes == null || !(e.DBObject is Entity))
                return;
            changes.Appended.Add(e.DBObject.ObjectId);
        }

        private static void OnCommandEnded(object sender, CommandEventArgs e)
        {
            Document doc = sender as Document;
            PendingChanges changes;
            // There is nothing to do when the document has no buffer, a replay is already running,
            // or all three lists are empty.
            if (doc == null || !pending.TryGetValue(doc.Database, out changes) || changes.Processing)
                return;
            if (changes.Modified.Count == 0 && changes.Erased.Count == 0 && changes.Appended.Count == 0)
                return;
            string command = (e.GlobalCommandName ?? "").ToUpper();
            // For undo and redo commands, modified objects go to ModifyUndosObjectOnDrawing
            // instead of ModifyObjectOnDrawing.
            bool isUndo = command == "U" || command == "UNDO" || command == "REDO" || command == "MREDO";

            // Each id is handled in one role only: erased takes precedence over appended, and
            // appended over modified. An entity copied and then moved in the same command is
            // treated only as appended.
            List<ObjectId> erased = changes.Erased.ToList();
            List<ObjectId> appended = changes.Appended.Where(id => !erased.Contains(id)).ToList();
            List<ObjectId> modified = changes.Modified.Where(id => !erased.Contains(id) && !appended.Contains(id)).ToList();
            // The buffers are emptied before the replay, so the next command starts clean even if
            // the replay throws.
            changes.Erased.Clear();
            changes.Appended.Clear();
            changes.Modified.Clear();

            // Processing blocks both collection and re-entry while the replay itself modifies,
            // erases or appends objects.
            changes.Processing = true;
            try
            {
                // The document is locked, and all changes go through one transaction that is
                // committed only if every step succeeds. An exception discards the whole batch and
                // is written to the command line.
                using (doc.LockDocument())
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // Handles of leaders to refresh, gathered from erased and modified objects and
                    // kept unique by the set.
                    HashSet<string> leaders = new HashSet<string>();
                    // The leaders of an erased cable are collected before DeleteObjectFromDrawing
                    // runs for it.
                    foreach (ObjectId id in erased)
                    {
                        AddLeadersOfCabel(leaders, id);
                        LinkObjects.DeleteObjectFromDrawing(doc, tr, id);
                    }
                    foreach (ObjectId id in appended)
                    {
                        // Appended objects that are already erased by the time of the replay are
                        // skipped.
                        if (!id.IsErased)
                            BaseUtils.ChangeObjectAfterClone(doc, tr, id);
                    }
                    foreach (ObjectId id in modified)
                    {
                        if (id.IsErased)
                            continue;
                        string handle = id.Handle.Value.ToString();
                        // A modified leader is only queued for refresh and is not passed to the
                        // modify methods.
                        if (Leaders.ContainsKey(handle))
                        {
                            leaders.Add(handle);
                            continue;
                        }
                        // Leaders that list this object as their cable are queued for refresh as
                        // well.
                        AddLeadersOfCabel(leaders, id);
                        if (isUndo)
                            LinkObjects.ModifyUndosObjectOnDrawing(doc, tr, id);
                        else
                            LinkObjects.ModifyObjectOnDrawing(doc, tr, id);
                    }
                    foreach (string handle in leaders)
                    {
                        LeaderRecord leader;
                        if (!Leaders.TryGetValue(handle, out leader))
                            continue;
                        // The leader is found by handle in this drawing; a leader whose record
                        // exists but whose object is missing or erased is skipped.
                        ObjectId leaderId = BaseUtils.GetObjectIDByHandle(doc.Database, handle);
                        if (leaderId != ObjectId.Null && !leaderId.IsErased)
                            LinkObjects.RefreshLeaderAfterModifying(doc, tr, leaderId, leader.LeaderType);
                    }
                    // UpdateDwg runs once per batch, after all objects and leaders have been
                    // handled, inside the same transaction.
                    BaseUtils.UpdateDwg(tr, LineList, UgoList, UnitList, RiserList, BreakList);
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                doc.Editor.WriteMessage("\nerror: " + ex.Message + "\n");
            }
            finally
            {
                // Processing is cleared even after an error, so later commands are collected
                // again.
                changes.Processing = false;
            }
        }

        /// <summary>
        /// Adds every leader handle recorded for the object's handle in CabelOfLeader; an object
        /// with no entry adds nothing.
        /// </summary>
        private static void AddLeadersOfCabel(HashSet<string> leaders, ObjectId id)
        {
            HashSet<string> set;
            if (CabelOfLeader.TryGetValue(id.Handle.Value.ToString(), out set))
                leaders.UnionWith(set);
        }

        #endregion
    }
}
