/*
 * Builds a commercial-offer table in AutoCAD from the devices and cables found in the project's
 * drawings, and first shows them as an editable tree. On Shown, LoadSpecification reads each
 * drawing in turn: ObjectHandler gathers cable segments and device blocks, CabelMaker joins the
 * segments into cables and adds height and break lengths, and ReadSpecification turns both into
 * SpecificationLine rows under fixed roots and one root per cabinet. The per-drawing lists are
 * emptied after each drawing, while the roots and Breaks persist for the whole load. Create places
 * a block with a jig and calls DrawKP, which merges rows, fetches prices and draws the offer;
 * closing the form saves Globals.DopEquipList.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BrightIdeasSoftware;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Color = Autodesk.AutoCAD.Colors.Color;
#pragma warning disable IDE0018
#pragma warning disable IDE0090
#pragma warning disable IDE0017

namespace TelroVex
{
    public partial class FrmKP : Form
    {
        /// <summary>
        /// Selects how IsSearchObject filters objects. The value 1 lets every object through; any
        /// other value limits objects to the polylines listed in SearchList for the drawing being
        /// read.
        /// </summary>
        public int SearchType = 1;
        /// <summary>
        /// Search areas, consulted only when SearchType is not 1. Each record names a drawing
        /// through DwgID and gives a polyline either by Handle in that drawing or, when Handle is
        /// empty, directly through ent.
        /// </summary>
        public List<SearchResultRecord> SearchList = new List<SearchResultRecord>();
        /// <summary>
        /// Shared XmlDocument that ReadSpecification reloads with LoadXml for each unit or device
        /// it reads. Each load replaces the previous content, so a node taken from it is valid only
        /// until the next load.
        /// </summary>
        XmlDocument docxml = new XmlDocument();
        /// <summary>
        /// Root lines of the tree, in display order. They accumulate across all drawings of one
        /// load (the fixed roots, one root per cabinet, the additional-products root). The delete
        /// command edits this list and DrawKP walks it.
        /// </summary>
        List<SpecificationLine> EquipmentTopNodes = new List<SpecificationLine>();
        /// <summary>
        /// Devices of the drawing currently being read. ObjectHandler fills it and GetNearestDevice
        /// searches it. The UGO objects are shared by reference with the cables built from them, so
        /// a height written through one cable changes the device for every cable that touches it.
        /// LoadSpecification empties the list after each drawing.
        /// </summary>
        List<UGO> DevicesInProject = new List<UGO>();
        /// <summary>
        /// Cable line segments of the current drawing. CabelMaker removes segments as it chains
        /// them and loops until this list is empty, so the list is empty when CabelMaker returns.
        /// </summary>
        List<Segment> SegmentList = new List<Segment>();
        /// <summary>
        /// Cables assembled by CabelMaker for the current drawing. ReadSpecification adds their
        /// lengths to cable lines, and LoadSpecification then clears the list.
        /// </summary>
        List<Cabel> CabelList = new List<Cabel>();
        /// <summary>
        /// Container contents, fetched once per load. Each entry is matched by Handle and has a
        /// Type that the code compares with "cabinet" and "unit". It also has an OwnerHandle that
        /// points at a unit record, and a Ugos list holding the decimal handle strings of the
        /// devices inside it.
        /// </summary>
        List<EquipmentByContainer> EquipmentByContainer = new List<EquipmentByContainer>();
        /// <summary>
        /// Names of break symbols whose length CountDiferences has already added to a cable. The
        /// list is not cleared between drawings, so a break name adds its length once per load even
        /// when it appears in several drawings.
        /// </summary>
        List<string> Breaks = new List<string>();
        /// <summary>
        /// List handed to treeListView1.Roots. RefreshEquipmentTree rebuilds it from
        /// EquipmentTopNodes on every call.
        /// </summary>
        List<SpecificationLine> data;
        /// <summary>
        /// Only builds the designer controls; the data is loaded later, when the form is first
        /// shown.
        /// </summary>
        public FrmKP()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs the whole load once the form is visible. Setting the two rounding combo boxes
        /// raises their SelectedIndexChanged handlers while the tree is still empty, so those
        /// handlers only refresh an empty tree. The lines created by the load get no Count_Round
        /// from the combo boxes until the user changes a selection.
        /// </summary>
        private void FrmKP_Shown(object sender, EventArgs e)
        {
            // Lets the form finish painting before the long, UI-blocking load starts.
            System.Windows.Forms.Application.DoEvents();
            Icon = Properties.Resources.favicon;
            cmbRoundCabel.SelectedIndex = 0;
            cmbRoundDevice.SelectedIndex = 0;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // Called directly with null arguments; it only enables the Create button.
                CbAutoCAD_Click(null, null);
                LoadSpecification();
            }
            finally
            {
                // Done in finally so that the lines built before any exception are still shown
                // expanded and the wait cursor is reset.
                treeListView1.ExpandAll();
                if (treeListView1.Items.Count > 0)
                    treeListView1.IsSelected(treeListView1.Items[0]);
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// KeyPreview is set on the form, so these keys arrive here before the focused control
        /// handles them. Insert and Delete act only while the tree has focus. Escape closes the
        /// form from anywhere, which still runs FrmKP_FormClosing and therefore SaveDopEquip.
        /// </summary>
        private void FrmKP_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Escape)
                // При нажатии клавиши Esc данный диалог отменяется
                Close();
            else if (e.KeyCode == Keys.Insert && ActiveControl == treeListView1)
                BtnItemAdd_Click(null, null);
            if (e.KeyCode == Keys.Delete && ActiveControl == treeListView1)
                BtnDelete_Click(null, null);
        }
        /// <summary>
        /// Builds the tree for the whole project. It creates the two fixed roots first and
        /// refreshes the tree, because the lookup helpers used by ReadSpecification search
        /// treeListView1.Objects rather than EquipmentTopNodes. Each drawing is read from its open
        /// document if it has one, otherwise from disk into a separate Database. The per-drawing
        /// lists are cleared afterwards, so devices and segments from one drawing never join cables
        /// of the next.
        /// </summary>
        private void LoadSpecification()
        {
            //Формирует список оборудования по подчиненным устройств в каждом шкафу
            EquipmentByContainer = UtilsContainer.GetEquipmentByContainer();
            //Формирование начальных узлов спецификации - оборудование и кабели
            string GUIDEquipment = Guid.NewGuid().ToString();
            // A count of -1 and a true first trailing flag mark a folder line, as in BtnFolderAdd
            // (items get false). The GUIDs given to the fixed roots are new on every load.
            SpecificationLine NodeEquipment = new SpecificationLine("Оборудование", "", "", "", "", -1, "", "", "", "", GUIDEquipment, "", "", true, false);
            EquipmentTopNodes.Add(NodeEquipment);
            string GUIDCabels = Guid.NewGuid().ToString();
            SpecificationLine NodeCabels = new SpecificationLine("Кабели и провода", "", "", "", "", -1, "", "", "", "", GUIDCabels, "", "", true, false);
            EquipmentTopNodes.Add(NodeCabels);
            // The roots must be in the tree before ReadSpecification runs, since
            // FindEquipmentByArticle, FindContainer and FindCabelByType only see what
            // treeListView1 holds.
            RefreshEquipmentTree();
            //Цикл по все чертежам в списке
            XmlDocument xmldoc = new XmlDocument();
            Document acDoc;
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
            //обработчик списка открытых чертежей
            foreach (string currentDwgName in Globals.DwgList)
            {
                // A drawing that is open in the editor is read through its own document; otherwise
                // the file in the project's Dwg folder is loaded from disk below.
                acDoc = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + currentDwgName);
                if (acDoc == null)
                {
                    // The side database has no document of its own, so the active document is
                    // locked instead, and its Editor receives read errors.
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    using (acDoc.LockDocument())
                    {
                        // Empty database without default objects, to be filled by ReadDwgFile.
                        Database db = new Database(false, false);
                        bool dwgRead = false;
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                // A missing file skips the drawing. The continue passes through
                                // the finally, which still clears the per-drawing lists; the using
                                // blocks then dispose the uncommitted transaction and release the
                                // lock.
                                if (!File.Exists(Globals.project_path + "\\Dwg\\" + currentDwgName))
                                    continue;
                                // Opens the file for reading while still letting others read it,
                                // with no code-page conversion and an empty password.
                                db.ReadDwgFile(Globals.project_path + "\\Dwg\\" + currentDwgName, FileShare.Read, false, "");
                                dwgRead = true;
                            }
                            catch (System.Exception ex)
                            {
                                // A failed read is reported on the command line. dwgRead stays
                                // false, so the drawing contributes nothing.
                                acDoc.Editor.WriteMessage("error:" + ex.Message);
                            }
                            finally
                            {
                                // ObjectHandler has to run first, because through CabelMaker it
                                // fills CabelList, which ReadSpecification turns into cable lines.
                                if (dwgRead)
                                {
                                    ObjectHandler(db, tr, Globals.project_path + "\\Dwg\\" + currentDwgName);
                                    ReadSpecification(Globals.project_path + "\\Dwg\\" + currentDwgName, db, tr, NodeEquipment, NodeCabels);
                                }
                                // Cleared whether or not the read succeeded, so the next drawing
                                // starts with empty lists; Breaks and the tree are kept.
                                CabelList.Clear();
                                SegmentList.Clear();
                                DevicesInProject.Clear();
                            }
                            // Nothing in this pass writes to the side database; committing simply
                            // ends the transaction.
                            tr.Commit();
                        }
                    }
                }
                else
                {
                    // An open drawing is read through its own in-memory database under its own
                    // lock, so edits that are not yet saved in the editor are included.
                    using (acDoc.LockDocument())
                    {
                        using (Transaction tr = acDoc.Database.TransactionManager.StartTransaction())
                        {
                            ObjectHandler(acDoc.Database, tr, Globals.project_path + "\\Dwg\\" + currentDwgName);
                            ReadSpecification(Globals.project_path + "\\Dwg\\" + currentDwgName, acDoc.Database, tr, NodeEquipment, NodeCabels);
                            CabelList.Clear();
                            SegmentList.Clear();
                            DevicesInProject.Clear();
                            tr.Commit();
                        }
                    }
                }
            }//конец перебора ДВГ
            data = new List<SpecificationLine>();
            foreach (SpecificationLine sp in EquipmentTopNodes)
            {
                data.Add(sp);
            }
            // A line shows an expander only when it has children. ChildrenGetter hands the tree
            // the live Children list, so a line appears under its parent by being added to that
            // list and refreshing the tree.
            treeListView1.CanExpandGetter = x => (x as SpecificationLine).Children.Count > 0;
            treeListView1.ChildrenGetter = x => (x as SpecificationLine).Children;
            treeListView1.Roots = data;

        }
        /// <summary>
        /// Turns one drawing's contents into tree lines in this order: cabinet roots, then devices
        /// counted per name and container, then cable lengths from CabelList, and finally the
        /// project's additional products. Lines are found again through the tree, so the tree is
        /// refreshed after each new line and before the next lookup.
        /// </summary>
        private void ReadSpecification(string DwgName, Database db, Transaction tr, SpecificationLine NodeEquipment, SpecificationLine NodeCabels)
        {
            // Parameters are looked up by file name. The ratio gives zoom, the factor used below
            // to turn a cable's drawing length into its count in "км".
            StructDwgParam dwgParams = XmlUtils.GetDwgParams(Path.GetFileName(DwgName));
            double zoom = (double)dwgParams.DrawingRatioFrom / (double)dwgParams.DrawingRatioTo;
            //Определяем оборудование в шкафах
            #region EquipmentAndCablesInCabinete
            BlockTable bt;
            bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // A missing or erased block table or model space ends the method before any line is
            // made, and the additional-products region is skipped for this drawing as well.
            if (bt == null || bt.IsErased) return;
            BlockTableRecord ms;
            ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (ms == null || ms.IsErased) return;
            foreach (ObjectId id in ms)
            {
                DBObject obj;
                obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj == null || obj.IsErased) continue;
                // Only objects with xdata under Globals.KeyContainer are considered as cabinets.
                // They are matched to EquipmentByContainer by the decimal string of their handle
                // value.
                ResultBuffer buffer = obj.GetXDataForApplication(Globals.KeyContainer);
                if (buffer != null)
                {
                    EquipmentByContainer Equipment = EquipmentByContainer.Find(Item => Item.Handle == obj.Handle.Value.ToString());
                    // Units and other container types create no root here; their devices are
                    // handled in the device pass.
                    if (Equipment != null && Equipment.Type == "cabinet")
                    {
                        bool InSearch = false;
                        // Whether the cabinet lies in the search area is decided by the unit block
                        // that owns it, found in Globals.UnitList and then in this database by
                        // handle.
                        UnitRecord UnitRec = Globals.UnitList.Find(Item => Item.Handle == Equipment.OwnerHandle);
                        if (UnitRec != null)
                        {
                            ObjectId ObjectIdUnit = BaseUtils.GetObjectIDByHandle(db, UnitRec.Handle);
                            if (ObjectIdUnit != ObjectId.Null)
                            {
                                DBObject objUnit = tr.GetObject(ObjectIdUnit, OpenMode.ForRead);
                                // When a search area is active, IsSearchObject casts the object to
                                // BlockReference, so the owning unit must be a block reference.
                                if (objUnit != null && !objUnit.IsErased) InSearch = IsSearchObject(db, tr, objUnit, DwgName, Globals.KeyUGO);
                                if (InSearch)
                                {
                                    string GUID = Guid.NewGuid().ToString();
                                    // Each cabinet found becomes a new root after those already
                                    // present. Its handle is stored so that FindContainer, which
                                    // compares ColumnTag, returns this root for the devices and
                                    // cables inside the cabinet.
                                    SpecificationLine item = new SpecificationLine("Шкаф монтажный " + Equipment.PositName, "", "", "", "", -1, "", "", "", Equipment.Handle, GUID, "", "", true, false);
                                    EquipmentTopNodes.Add(item);

                                    // The unit's own XML supplies the one child that stands for
                                    // the cabinet itself, counted as one piece.
                                    docxml.LoadXml(UnitRec.XmlContent);
                                    XmlNode firstNode = docxml.DocumentElement;
                                    string Name = XmlUtils.GetAttributValue(firstNode, "name", "");
                                    string Tag = XmlUtils.GetAttributValue(firstNode, "tag", "");
                                    string EquipID = XmlUtils.GetAttributValue(firstNode, "id", "");
                                    string Brand = XmlUtils.GetAttributValue(firstNode, "brand", "");
                                    string Units = XmlUtils.GetAttributValue(firstNode, "units", "");
                                    string doc_code = XmlUtils.GetAttributValue(firstNode, "doc_code", "");
                                    item.Children.Add(new SpecificationLine(Name, Tag, doc_code, Brand, "шт.", 1, "", "", "", "", Guid.NewGuid().ToString(), GUID, "", false, false));
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Makes the new cabinet roots visible to FindContainer before the device pass.
            RefreshEquipmentTree();
            //Обходим все UGO на чертеже и привязываем к ним кол-во, если этого еще не сделали
            #region Equipment
            foreach (ObjectId id in ms)
            {
                // Second pass over model space. Every object whose extension dictionary holds a
                // device record is counted once for each occurrence.
                DBObject obj;
                obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj == null || obj.IsErased) continue;
                ObjectId idExt = obj.ExtensionDictionary;
                if (idExt == ObjectId.Null) continue;
                DBDictionary dictExt = (DBDictionary)tr.GetObject(idExt, OpenMode.ForRead);
                if (dictExt == null || dictExt.IsErased) continue;
                // Reset for each object, so a container found for one device never carries over to
                // the next.
                string ContainerHandle = "";
                //Ниже расчет кол-ва оборудования в втом числе в составе других объектов. те обращаемся к xrecord всех объектов в диапазоне которых
                //попадает оборудование и формируем списки Ugo и кабелей. После из списка делаем рассчет
                if (dictExt.Contains(Globals.KeyUGO))
                {
                    ResultBuffer buf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                    if (buf != null)
                    {
                        bool InCabinete = false;
                        bool InUnit = false;
                        // The first container whose Ugos list holds this object's handle wins;
                        // InCabinete and InUnit record which kind of container it was.
                        foreach (EquipmentByContainer item in EquipmentByContainer)
                        {
                            string Handle = id.Handle.Value.ToString();
                            if (item.Ugos.IndexOf(Handle) >= 0)
                            {
                                ContainerHandle = item.Handle;
                                if (item.Type == "cabinet") InCabinete = true;
                                if (item.Type == "unit")
                                {
                                    InUnit = true;
                                }
                                break;
                            }
                        }
                        // A device outside the search area still counts when it sits in a
                        // container whose owning unit is inside the area, so cabinet contents
                        // follow their cabinet.
                        bool InSearch = IsSearchObject(db, tr, obj, DwgName, Globals.KeyUGO);
                        if (!InSearch && ContainerHandle != "")
                        {
                            ContainerRecord Container = Globals.ContainerList.Find(Item => Item.Handle == ContainerHandle);
                            if (Container != null)
                            {
                                UnitRecord UnitRec = Globals.UnitList.Find(Item => Item.Handle == Container.OwnerHandle);
                                if (UnitRec != null)
                                {
                                    ObjectId ObjectIdUnit = BaseUtils.GetObjectIDByHandle(db, UnitRec.Handle);
                                    if (ObjectIdUnit != ObjectId.Null)
                                    {
                                        DBObject objUnit = tr.GetObject(ObjectIdUnit, OpenMode.ForRead);
                                        if (objUnit != null && !objUnit.IsErased) InSearch = IsSearchObject(db, tr, objUnit, DwgName, Globals.KeyUGO);
                                    }
                                }
                            }
                        }

                        // Device attributes come from the XML stored in the first value of the
                        // object's xrecord.
                        if (InSearch)
                        {
                            TypedValue[] parcelTvs = buf.AsArray();
                            string XMLData = parcelTvs[0].Value.ToString();
                            docxml.LoadXml(XMLData);
                            XmlNode firstNode = docxml.DocumentElement;
                            string Name = XmlUtils.GetAttributValue(firstNode, "name", "");
                            string Tag = XmlUtils.GetAttributValue(firstNode, "tag", "");
                            string EquipID = XmlUtils.GetAttributValue(firstNode, "id", "");
                            string Brand = XmlUtils.GetAttributValue(firstNode, "brand", "");
                            string doc_code = XmlUtils.GetAttributValue(firstNode, "doc_code", "");
                            string strType = "шт.";

                            SpecificationLine item;

                            // Devices in a unit are not grouped under that unit. Clearing the
                            // handle sends them to the general equipment root, the same as free
                            // devices.
                            if (InUnit)
                                ContainerHandle = "";
                            // Only devices with a catalogue id are counted; a device whose XML has
                            // no id adds nothing.
                            if (EquipID != "")
                            {
                                // An existing line with the same name in the same container is
                                // reused, so N identical devices give one line with count N.
                                // Otherwise a new line starts at 1, with Globals.UgoReserve as its
                                // reserve.
                                item = FindEquipmentByArticle(Name, ContainerHandle);
                                if (item == null)
                                {
                                    // Free devices go under the fixed equipment root, and devices
                                    // in a cabinet go under that cabinet's root. If no root exists
                                    // for that handle, the device is not added anywhere.
                                    if (ContainerHandle == "" && !InCabinete)
                                        NodeEquipment.Children.Add(new SpecificationLine(Name, Tag, doc_code, Brand, strType, 1, "", "", Globals.UgoReserve.ToString(), "", Guid.NewGuid().ToString(), NodeEquipment.GUID, "", false, false));
                                    else
                                    {
                                        SpecificationLine ContainerSpecLine = FindContainer(ContainerHandle);
                                        if (ContainerSpecLine != null)
                                            ContainerSpecLine.Children.Add(new SpecificationLine(Name, Tag, doc_code, Brand, strType, 1, "", "", Globals.UgoReserve.ToString(), "", Guid.NewGuid().ToString(), ContainerSpecLine.GUID, "", false, false));
                                    }
                                    // Needed so that the next device with the same name finds this
                                    // line instead of creating a second one.
                                    RefreshEquipmentTree();
                                }
                                else
                                {
                                    // Each repeated device adds one to count_number.
                                    double k = item.count_number;
                                    item.count_number = k + 1;
                                }
                            }

                        }
                    }
                }
            }
            #endregion
            #region Cabel
            //Добавляем найденные кабели в спецификацию
            foreach (Cabel cabel in CabelList)
            {
                // CountDiferences has already run, treating a null ContainerHandle as "no
                // container". From here on the empty string means the same thing, which the
                // lookups and tests below expect.
                if (cabel.ContainerHandle == null)
                    cabel.ContainerHandle = "";
                if (cabel.Cabel_ID != null)
                {
                    // Cable lines are keyed by cable id within a parent. There is one line per id
                    // under the cable root for free cables, and one per id under each cabinet
                    // root.
                    SpecificationLine CabelLine = FindCabelByType(cabel.Cabel_ID, cabel.ContainerHandle);
                    if (CabelLine == null)
                    {
                        if (cabel.ContainerHandle == "")
                        {
                            string strType = "км";
                            // New cable lines start at 0 in "км", with Globals.CabelReserve as
                            // their reserve. The cable id is stored so that FindCabelByType can
                            // match it.
                            CabelLine = new SpecificationLine(cabel.CabelFullName, cabel.Doc_code, "", cabel.Brand, strType, 0, "", "", Globals.CabelReserve.ToString(), cabel.Cabel_ID, Guid.NewGuid().ToString(), NodeCabels.GUID, "", false, true);
                            NodeCabels.Children.Add(CabelLine);
                        }
                        else
                        {
                            // A cable whose cabinet has no root in the tree gets no line and is
                            // dropped.
                            SpecificationLine ContainerSpecLine = FindContainer(cabel.ContainerHandle);
                            if (ContainerSpecLine != null)
                            {
                                string strType = "км";
                                CabelLine = new SpecificationLine(cabel.CabelFullName, cabel.Doc_code, "", cabel.Brand, strType, 0, "", "", Globals.CabelReserve.ToString(), cabel.Cabel_ID, Guid.NewGuid().ToString(), ContainerSpecLine.GUID, "", false, true);
                                ContainerSpecLine.Children.Add(CabelLine);
                            }
                        }
                        RefreshEquipmentTree();
                    }
                    if (CabelLine != null)
                    {
                        if (cabel.ContainerHandle == "" || cabel.ContainerHandle == null)
                        {
                            if (cabel.startUgo != null && cabel.endUgo != null)
                            {
                                // Only free cables that reached a device at both ends add length;
                                // a free cable with an open end adds nothing. The drawing length
                                // is divided by 1 000 000 × zoom, so with zoom 1 a cable of 25 300
                                // units adds 0.0253. The count is then rounded up to three
                                // decimals: ceil(0.0253 × 1000) / 1000 = 0.026.
                                CabelLine.count_number += cabel.Cabel_Length / (1000000 * zoom);
                                CabelLine.Count = (Math.Ceiling(LineUtils.StringToDouble(CabelLine.Count) * 1000) / 1000).ToString();
                                continue;
                            }
                        }
                        // Cables inside a container add no length here; only the rounding of the
                        // line's count is applied again.
                        if (cabel.ContainerHandle != "" && cabel.ContainerHandle != null)
                            CabelLine.Count = (Math.Ceiling(LineUtils.StringToDouble(CabelLine.Count) * 1000) / 1000).ToString();
                    }
                }
            }
            #endregion
            #region DopEquip
            //Добавляем дополнительную продукцию проекта
            if (Globals.DopEquipList != null && Globals.DopEquipList.Count > 0)
            {
                // This region runs once per drawing, because ReadSpecification is called per
                // drawing. The folder lookup and the name check below keep each additional product
                // to a single line across those passes. If the project has no drawings, this
                // region never runs.
                foreach (SpecificationLine DopItem in Globals.DopEquipList)
                {
                    bool FolderFound = false;
                    SpecificationLine DopFolder = null;
                    // The folder is found by its display name among the roots; a root with exactly
                    // that name is reused.
                    foreach (object TopObject in treeListView1.Objects)
                    {
                        SpecificationLine TopLine = TopObject as SpecificationLine;
                        if (TopLine.EquipmentName == "Доп. продукция")
                        {
                            FolderFound = true;
                            DopFolder = TopLine;
                            break;
                        }
                    }
                    if (FolderFound)
                    {
                        if (DopFolder != null)
                        {
                            SpecificationLine item = null;
                            // The folder is a root and therefore a visible row, so GetItemByGUID
                            // finds it. Being a folder, it is used directly as the parent.
                            SpecificationLine ParentItemToAddInto = GetItemByGUID(DopFolder.GUID);
                            if (!ParentItemToAddInto.IsFolder) ParentItemToAddInto = GetItemByGUID(DopFolder.ParentGUID);
                            if (ParentItemToAddInto != null)
                            {
                                string uGUID = Guid.NewGuid().ToString();
                                // The shared Globals item gets a new GUID and the folder as its
                                // parent on every pass, even when it is already in the tree, so
                                // that line's GUID changes with each drawing read.
                                DopItem.GUID = uGUID;
                                DopItem.ParentGUID = ParentItemToAddInto.GUID;
                                item = DopItem;
                                List<string> ChildNames = new List<string>();
                                foreach (SpecificationLine child in ParentItemToAddInto.Children)
                                    ChildNames.Add(child.EquipmentName);
                                // The name is the duplicate key: an item whose name already
                                // appears under the folder is not added again.
                                if (!ChildNames.Contains(item.EquipmentName))
                                    ParentItemToAddInto.Children.Add(item);
                            }
                            RefreshEquipmentTree();
                            //Раскрыть
                            if (item != null)
                            {
                                if (item.ParentGUID != "")
                                {
                                    ParentItemToAddInto = GetItemByGUID(item.ParentGUID);
                                    if (ParentItemToAddInto != null)
                                        treeListView1.Expand(ParentItemToAddInto);
                                }
                                //Установить фокус
                                treeListView1.SelectedObject = item;
                            }
                        }
                    }
                    else
                    {
                        // First additional product of the load. The folder root is created,
                        // appended after the other roots and selected, and then the item is put
                        // into it as in the branch above.
                        string fGUID = Guid.NewGuid().ToString();
                        SpecificationLine NodeDop = new SpecificationLine("Доп. продукция", "", "", "", "", -1, "", "", "", "", fGUID, "", "", true, false);
                        EquipmentTopNodes.Add(NodeDop);
                        RefreshEquipmentTree();
                        if (NodeDop != null)
                        {
                            if (NodeDop.ParentGUID != "")
                            {
                                SpecificationLine TreeNodeParent = GetItemByGUID(NodeDop.ParentGUID);
                                if (TreeNodeParent != null)
                                    treeListView1.Expand(TreeNodeParent);
                            }
                            treeListView1.SelectedObject = NodeDop;
                        }
                        SpecificationLine item = null;
                        SpecificationLine ParentItemToAddInto = GetItemByGUID(NodeDop.GUID);
                        if (!ParentItemToAddInto.IsFolder) ParentItemToAddInto = GetItemByGUID(DopFolder.ParentGUID);
                        if (ParentItemToAddInto != null)
                        {
                            string uGUID = Guid.NewGuid().ToString();
                            DopItem.GUID = uGUID;
                            DopItem.ParentGUID = ParentItemToAddInto.GUID;
                            item = DopItem;
                            List<string> ChildNames = new List<string>();
                            foreach (SpecificationLine child in ParentItemToAddInto.Children)
                                ChildNames.Add(child.EquipmentName);
                            if (!ChildNames.Contains(item.EquipmentName))
                                ParentItemToAddInto.Children.Add(item);
                        }
                        RefreshEquipmentTree();
                        //Раскрыть
                        if (item != null)
                        {
                            if (item.ParentGUID != "")
                            {
                                ParentItemToAddInto = GetItemByGUID(item.ParentGUID);
                                if (ParentItemToAddInto != null)
                                    treeListView1.Expand(ParentItemToAddInto);
                            }
                            //Установить фокус
                            treeListView1.SelectedObject = item;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Collects the material for cable assembly from one drawing's model space. Every Line with
        /// a cable record becomes a Segment, and every block with a device, unit, box, riser or
        /// break record becomes a UGO; both are filtered by IsSearchObject. CabelMaker then runs on
        /// the two lists.
        /// </summary>
        public void ObjectHandler(Database db, Transaction tr, string DwgName)
        {
            // The drawing id is stored on each segment. Where a device sits at a joint, CabelMaker
            // joins only segments with the same DwgID, LineName and Layer.
            string DwgID = BaseUtils.GetDwgID(DwgName);
            // Local document that shadows the field of the same name; it is reloaded for each
            // record.
            XmlDocument docxml = new XmlDocument();
            BlockTable bt;
            bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased) return;
            BlockTableRecord ms;
            ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (ms == null || ms.IsErased) return;
            foreach (ObjectId id in ms)
            {
                DBObject obj;
                obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj == null || obj.IsErased) continue;
                ObjectId idExt = obj.ExtensionDictionary;
                if (idExt == ObjectId.Null) continue;
                DBDictionary dictExt = (DBDictionary)tr.GetObject(idExt, OpenMode.ForRead);
                if (dictExt == null || dictExt.IsErased) continue;
                #region Cabel
                //Ищем кабели среди line на чертеже
                if (dictExt.Contains(Globals.KeyCabel))
                {
                    // A cable object outside the search area skips the rest of the loop body,
                    // including the device handling below.
                    if (!IsSearchObject(db, tr, obj, DwgName, Globals.KeyCabel)) continue;
                    ResultBuffer buf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                    if (buf != null)
                    {
                        TypedValue[] parcelTvs = buf.AsArray();
                        string XMLData = parcelTvs[0].Value.ToString();
                        docxml.LoadXml(XMLData);
                        XmlNode firstNode = docxml.DocumentElement;
                        // Only Line entities become segments; other entities with a cable record
                        // are ignored.
                        if (obj is Line)
                        {
                            Line L = obj as Line;
                            Segment Seg = new Segment();
                            Seg.startPoint = L.StartPoint;
                            Seg.endPoint = L.EndPoint;
                            Seg.SegmentID = L.Id;
                            Seg.SegmentHandle = L.Handle;
                            // The "type" and "line_name" attributes are required here. When one is
                            // missing, the indexer returns null and reading Value throws.
                            Seg.LineType = firstNode.Attributes["type"].Value;
                            Seg.LineName = firstNode.Attributes["line_name"].Value;
                            Seg.DwgID = DwgID;
                            Seg.Layer = L.Layer;
                            Seg.Length = L.Length;

                            string Type = XmlUtils.GetAttributValue(firstNode, "type", "");
                            string doc_code = XmlUtils.GetAttributValue(firstNode, "doc_code", "");
                            string CabelID = XmlUtils.GetAttributValue(firstNode, "id", "");
                            // An empty id becomes "0", so every segment has a non-empty Cabel_ID
                            // for the catalogue lookup and for keying the cable lines.
                            if (CabelID == "") CabelID = "0";
                            Seg.Cabel_ID = CabelID;
                            // Code and brand come from the catalogue cable entry with that id;
                            // without such an entry both are empty.
                            XmlNode equipmentNode = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + CabelID + "']");
                            if (equipmentNode != null)
                            {
                                Seg.Doc_code = XmlUtils.GetAttributValue(equipmentNode, "code", "");
                                Seg.Brand = XmlUtils.GetAttributValue(equipmentNode, "brand", "");
                            }
                            else
                            {
                                Seg.Doc_code = "";
                                Seg.Brand = "";
                            }
                            string CabelFullName = XmlUtils.GetFullCabelName(CabelID);
                            Seg.CabelFullName = CabelFullName;
                            Seg.LineTypeVisual = Type;
                            SegmentList.Add(Seg);
                        }
                    }
                }
                #endregion
                #region Devices
                //Формируем список UGO, что могут относиться к кабелям
                string strValue = "";
                string Handle = "";
                string acronym = "";
                string name = "";
                string position_type = "";
                string UglHandle = "";
                string RiserHandle = "";
                string breack_length = "0";
                // A device without a position number keeps int.MaxValue.
                int PositionNumber = int.MaxValue;
                string master_types = "";
                string mounting_height = "0";
                string cabling_height = "0";
                string path = "";
                string BreakHandle = "";
                string BoxHandle = "";
                // A record of any of these five kinds makes the object a device. Only one kind is
                // read, in the order device, unit, box, riser, break. Units fill only UnitHandle
                // and boxes only BoxHandle; risers and breaks fill Handle plus RiserHandle or
                // BreakHandle; plain devices fill only Handle. SamePorts and the height logic tell
                // the kinds apart by those fields.
                if (dictExt.Contains(Globals.KeyUGO) || dictExt.Contains(Globals.KeyUnit) || dictExt.Contains(Globals.KeyBox) || dictExt.Contains(Globals.KeyRiser) || dictExt.Contains(Globals.KeyBreak))
                {

                    // The object is cast to BlockReference further down, so every object with one
                    // of these records must be a block reference.
                    if (IsSearchObject(db, tr, obj, DwgName, Globals.KeyUGO))
                    {
                        UGO NewUGO = new UGO();
                        if (dictExt.Contains(Globals.KeyUGO))
                        {
                            ResultBuffer buf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                            if (buf != null)
                            {
                                TypedValue[] parcelTvs = buf.AsArray();
                                string XMLData = parcelTvs[0].Value.ToString();
                                docxml.LoadXml(XMLData);
                                XmlNode firstNode = docxml.DocumentElement;

                                Handle = obj.Handle.Value.ToString();
                                // parent_handle becomes the device's ParentHandle.
                                strValue = XmlUtils.GetAttributValue(firstNode, "parent_handle", "");
                                string category = XmlUtils.GetAttributValue(firstNode, "category", "");
                                acronym = XmlUtils.GetAttributValue(firstNode, "acronym", "");
                                name = XmlUtils.GetAttributValue(firstNode, "position_name", "");
                                string PositNumber = XmlUtils.GetAttributValue(firstNode, "position_number", "");
                                position_type = XmlUtils.GetAttributValue(firstNode, "position_type", "");
                                string address_count = XmlUtils.GetAttributValue(firstNode, "address_count", "");
                                mounting_height = XmlUtils.GetAttributValue(firstNode, "mounting_height", "");
                                cabling_height = XmlUtils.GetAttributValue(firstNode, "cabling_height", "");

                                path = XmlUtils.GetAttributValue(firstNode, "path", "");
                                // int.Parse throws on a non-numeric position number, which stops
                                // the load.
                                if (PositNumber != "")
                                    PositionNumber = int.Parse(PositNumber);

                                master_types = BaseUtils.Find_Master_Types(firstNode);
                            }
                        }
                        else if (dictExt.Contains(Globals.KeyUnit))
                        {
                            // Position data is read only for units of type "cabinet", but
                            // UnitHandle is set for every unit. Any unit therefore counts as a
                            // unit end in CabelMaker and SamePorts.
                            ResultBuffer buf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUnit);
                            TypedValue[] parcelTvs = buf.AsArray();
                            string XMLData = parcelTvs[0].Value.ToString();
                            docxml.LoadXml(XMLData);
                            XmlNode firstNode = docxml.DocumentElement;
                            string Type = XmlUtils.GetAttributValue(firstNode, "type", "");
                            if (Type == "cabinet")
                            {
                                acronym = XmlUtils.GetAttributValue(firstNode, "acronym", "");
                                name = XmlUtils.GetAttributValue(firstNode, "position_name", "");
                                string PositNumber = XmlUtils.GetAttributValue(firstNode, "position_number", "");
                                if (PositNumber != "")
                                    PositionNumber = int.Parse(PositNumber);
                                path = XmlUtils.GetAttributValue(firstNode, "path", "");
                            }
                            // Handle stays empty for units and for boxes, so their UGO keeps its
                            // own handle only in UnitHandle or BoxHandle. Container membership in
                            // CabelMaker is tested through Handle.
                            UglHandle = obj.Handle.Value.ToString();
                        }
                        else if (dictExt.Contains(Globals.KeyBox))
                        {
                            ResultBuffer buf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBox);
                            TypedValue[] parcelTvs = buf.AsArray();
                            string XMLData = parcelTvs[0].Value.ToString();
                            docxml.LoadXml(XMLData);
                            XmlNode firstNode = docxml.DocumentElement;
                            // Box heights come from attributes, while the naming data below comes
                            // from child elements of the box XML.
                            if (XmlUtils.GetAttributValue(firstNode, "cabling_height", "") != null)
                                cabling_height = XmlUtils.GetAttributValue(firstNode, "cabling_height", "");
                            else cabling_height = "";
                            if (XmlUtils.GetAttributValue(firstNode, "mounting_height", "") != null)
                                mounting_height = XmlUtils.GetAttributValue(firstNode, "mounting_height", "");
                            else mounting_height = "";
                            acronym = XmlUtils.GetChildNodeValue(firstNode, "acronym", "");
                            name = XmlUtils.GetChildNodeValue(firstNode, "position_name", "");
                            string PositNumber = XmlUtils.GetChildNodeValue(firstNode, "position_number", "");
                            if (PositNumber != "")
                                PositionNumber = int.Parse(PositNumber);
                            BoxHandle = obj.Handle.Value.ToString();
                        }
                        else if (dictExt.Contains(Globals.KeyRiser))
                        {
                            Handle = obj.Handle.Value.ToString();
                            // Risers and breaks take their name and acronym from the project's
                            // lists, matched by the decimal handle string; a missing record leaves
                            // both empty.
                            RiserRecord Riser = Globals.RiserList.Find(Item => Item.Handle == Handle);
                            if (Riser != null)
                            {
                                acronym = Riser.Acronym;
                                name = Riser.RiserName;
                            }
                            RiserHandle = Handle;
                        }
                        else if (dictExt.Contains(Globals.KeyBreak))
                        {
                            Handle = obj.Handle.Value.ToString();
                            BreakRecord Breack = Globals.BreakList.Find(Item => Item.Handle == Handle);
                            if (Breack != null)
                            {
                                acronym = Breack.Acronym;
                                name = Breack.BreakName;
                                // Break length is kept as the string from the record;
                                // CountDiferences multiplies it by 1000.
                                breack_length = Breack.BreakLength;
                            }
                            BreakHandle = Handle;

                        }
                        // The locals are declared inside the loop, so each device starts from the
                        // defaults above and only its own kind's fields are filled.
                        NewUGO.Handle = Handle;
                        NewUGO.ID = id;
                        NewUGO.Position = ((BlockReference)obj).Position;
                        NewUGO.Name = name;
                        NewUGO.Acronym = acronym;
                        NewUGO.PositType = position_type;
                        NewUGO.PositNumber = PositionNumber;
                        NewUGO.ParentHandle = strValue;
                        NewUGO.master_types = master_types;
                        NewUGO.mounting_height = mounting_height;
                        NewUGO.cabling_height = cabling_height;
                        NewUGO.break_length = breack_length;
                        NewUGO.RiserHandle = RiserHandle;
                        NewUGO.UnitHandle = UglHandle;
                        NewUGO.BoxHandle = BoxHandle;
                        NewUGO.BreakHandle = BreakHandle;
                        NewUGO.break_length = breack_length;
                        NewUGO.Path = path;
                        DevicesInProject.Add(NewUGO);
                    }
                }
                #endregion
            }
            // Runs once, after the whole model space has been scanned, because chaining needs
            // every segment and every device of the drawing.
            CabelMaker(db, tr, DwgName);
        }
        /// <summary>
        /// Joins segments into cables. It takes the first remaining segment and walks backwards
        /// from its start point, then forwards from its end point. At each point it stops at a
        /// nearby device whose ports accept the line name, follows a segment that shares the point,
        /// or stops at an open end. Every visited segment is removed. Kept cables get a container,
        /// equalised heights and the first segment's attributes; then SetBoxesHeight and
        /// CountDiferences adjust heights and lengths.
        /// </summary>
        public void CabelMaker(Database db, Transaction tr, string DwgName)
        {
            //Подсчитывает кабели
            StructDwgParam dwgParams = XmlUtils.GetDwgParams(DwgName);
            // The device search radius comes from the drawing scale. GetNearestDevice is given
            // Scale × 0.05 and multiplies it by 3, so with Scale 100 a device counts as attached
            // within 15 units of a line end.
            double Scale = dwgParams.Scale;
            double zoom = (double)dwgParams.DrawingRatioFrom / (double)dwgParams.DrawingRatioTo;
            Cabel cabel = null;
            // Each pass consumes at least the first segment, so the loop ends once all segments
            // are used.
            while (SegmentList.Count > 0)
            {
                // Counts the steps of both walks. After the decrement that follows the walks, a
                // single-segment cable gives 1.
                int CuCount = 0;
                Segment firstSegment = SegmentList[0];
                bool StartDone = false;
                bool EndDone = false;
                // Placeholders whose Name stays null until a device is matched; the test after the
                // walks relies on that.
                UGO startU = new UGO();
                UGO endU = new UGO();
                cabel = new Cabel();
                Segment lineForCycle = firstSegment;
                while (!StartDone)
                {
                    // The nearest device of any kind within the radius of the current start point.
                    UGO startUgo = GetNearestDevice(lineForCycle.startPoint, Scale * 0.05);

                    if (startUgo != null)
                    {
                        // A device ends the cable only when one of its ports carries this line
                        // name; otherwise the walk tries to continue past it.
                        if (SamePorts(startUgo, tr, lineForCycle.LineName, "start"))
                        {
                            StartDone = true;
                            startU = startUgo;
                            cabel.startUgo = startUgo;
                            cabel.startPoint = lineForCycle.startPoint;
                            cabel.Cabel_Length += lineForCycle.Length;
                            SegmentList.Remove(lineForCycle);
                        }
                        else
                        {
                            // When a device sits at the joint but does not accept the line, the
                            // next segment must share LineName, DwgID and Layer, so different
                            // lines meeting at a device are not merged.
                            Segment Line = SegmentList.Find(item => (lineForCycle.startPoint == item.endPoint || lineForCycle.startPoint == item.startPoint) && item.SegmentHandle != lineForCycle.SegmentHandle && item.LineName == lineForCycle.LineName && item.DwgID == lineForCycle.DwgID && item.Layer == lineForCycle.Layer);
                            if (Line != null)
                            {
                                // Flips the next segment so that its end point is the shared point
                                // and its start point is the far end, keeping the backward walk on
                                // startPoint.
                                if (Line.startPoint == lineForCycle.startPoint)
                                    Line.SwapEnds();
                                cabel.Cabel_Length += lineForCycle.Length;
                                SegmentList.Remove(lineForCycle);
                                lineForCycle = Line;
                            }
                            else
                            {
                                // Open end: there is no neighbouring segment, so the cable starts
                                // here without a device.
                                cabel.startPoint = lineForCycle.startPoint;
                                cabel.Cabel_Length += lineForCycle.Length;
                                StartDone = true;
                                SegmentList.Remove(lineForCycle);
                            }
                        }
                    }
                    else
                    {
                        // With no device near the point, any remaining segment touching it
                        // continues the cable, whatever its name or layer.
                        Segment Line = SegmentList.Find(item => (lineForCycle.startPoint == item.endPoint || lineForCycle.startPoint == item.startPoint) && item.SegmentHandle != lineForCycle.SegmentHandle);
                        if (Line != null)
                        {
                            if (Line.startPoint == lineForCycle.startPoint)
                                Line.SwapEnds();
                            cabel.Cabel_Length += lineForCycle.Length;
                            SegmentList.Remove(lineForCycle);
                            lineForCycle = Line;
                        }
                        else
                        {
                            cabel.startPoint = lineForCycle.startPoint;
                            cabel.Cabel_Length += lineForCycle.Length;
                            StartDone = true;
                            SegmentList.Remove(lineForCycle);
                        }
                    }
                    CuCount++;
                }
                // The forward walk starts again from the first segment, which the backward walk
                // has already removed and measured. Its length is added once more here and
                // subtracted after the walks.
                lineForCycle = firstSegment;
                while (!EndDone)
                {
                    UGO endUgo = GetNearestDevice(lineForCycle.endPoint, Scale * 0.05);

                    if (endUgo != null)
                    {
                        if (SamePorts(endUgo, tr, lineForCycle.LineName, "end"))
                        {
                            EndDone = true;
                            endU = endUgo;
                            cabel.endUgo = endUgo;
                            cabel.endPoint = lineForCycle.endPoint;
                            cabel.Cabel_Length += lineForCycle.Length;
                            SegmentList.Remove(lineForCycle);
                        }
                        else
                        {
                            Segment Line = SegmentList.Find(item => (lineForCycle.endPoint == item.startPoint || lineForCycle.endPoint == item.endPoint) && item.SegmentHandle != lineForCycle.SegmentHandle && item.LineName == lineForCycle.LineName && item.DwgID == lineForCycle.DwgID && item.Layer == lineForCycle.Layer);
                            if (Line != null)
                            {
                                // Flips the next segment so that its start point is the shared
                                // point, keeping the forward walk on endPoint.
                                if (lineForCycle.endPoint == Line.endPoint)
                                    Line.SwapEnds();
                                cabel.Cabel_Length += lineForCycle.Length;
                                SegmentList.Remove(lineForCycle);
                                lineForCycle = Line;
                            }
                            else
                            {
                                cabel.endPoint = lineForCycle.endPoint;
                                cabel.Cabel_Length += lineForCycle.Length;
                                EndDone = true;
                                SegmentList.Remove(lineForCycle);
                            }
                        }
                    }
                    else
                    {
                        Segment Line = SegmentList.Find(item => (lineForCycle.endPoint == item.startPoint || lineForCycle.endPoint == item.endPoint) && lineForCycle.SegmentHandle != item.SegmentHandle);
                        if (Line != null)
                        {
                            if (lineForCycle.endPoint == Line.endPoint)
                                Line.SwapEnds();
                            cabel.Cabel_Length += lineForCycle.Length;
                            SegmentList.Remove(lineForCycle);
                            lineForCycle = Line;
                        }
                        else
                        {
                            cabel.endPoint = lineForCycle.endPoint;
                            cabel.Cabel_Length += lineForCycle.Length;
                            EndDone = true;
                            SegmentList.Remove(lineForCycle);
                        }
                    }
                    CuCount++;
                }
                // Example with Scale 1: segments A (0,0)-(10,0) and B (10,0)-(20,0), with
                // accepting devices at both outer ends. The backward walk stops at once on A
                // (length 10, one step). The forward walk adds A again, moves to B and stops at
                // the second device (10 + 10, two steps). The total of 30 is corrected to 20
                // below, and CuCount becomes 3 − 1 = 2.
                CuCount--;
                // At least one end must have reached a device; cables with two open ends are
                // dropped.
                if (startU.Name != null || endU.Name != null)
                {
                    // Drops a one-segment cable whose two ends resolved to the same device.
                    if (CuCount != 1 || cabel.startUgo != cabel.endUgo)
                    {
                        //Определение шкафа, к которому относится кабель
                        foreach (EquipmentByContainer item in EquipmentByContainer)
                        {
                            // The container is taken from the first entry whose Ugos list holds a
                            // device handle of this cable: the end that exists when the other is
                            // open, or either end otherwise.
                            if (cabel.startUgo == null || cabel.endUgo == null)
                            {
                                if (cabel.startUgo == null)
                                {
                                    string Handle = cabel.endUgo.Handle;
                                    if (item.Ugos.IndexOf(Handle) >= 0)
                                    {
                                        cabel.ContainerHandle = item.Handle;
                                        break;
                                    }
                                }
                                else
                                {
                                    string Handle = cabel.startUgo.Handle;
                                    if (item.Ugos.IndexOf(Handle) >= 0)
                                    {
                                        cabel.ContainerHandle = item.Handle;
                                        break;
                                    }
                                }
                            }
                            else if (item.Ugos.IndexOf(startU.Handle) >= 0 || item.Ugos.IndexOf(endU.Handle) >= 0)
                            {
                                cabel.ContainerHandle = item.Handle;
                                break;
                            }
                            // While the container search continues, a cable with a unit at exactly
                            // one end copies the other end's cabling height onto the unit end, as
                            // both its cabling and its mounting height. With units at both ends,
                            // the first positive cabling height is copied to the other end.
                            // Because UGO objects are shared, this changes the device for all of
                            // its cables.
                            if (cabel.startUgo != null && cabel.endUgo != null && cabel.ContainerHandle != "")
                            {
                                if (cabel.startUgo.UnitHandle != "" || cabel.endUgo.UnitHandle != "")
                                {
                                    //Проверяем, если есть связка 2 Ugo подряд(клемники) то выравниваем высоту
                                    {
                                        if (cabel.startUgo.UnitHandle != "" && cabel.endUgo.UnitHandle == "")
                                        {
                                            cabel.startUgo.cabling_height = cabel.endUgo.cabling_height;
                                            cabel.startUgo.mounting_height = cabel.endUgo.cabling_height;
                                        }
                                        else if (cabel.startUgo.UnitHandle == "" && cabel.endUgo.UnitHandle != "")
                                        {
                                            cabel.endUgo.cabling_height = cabel.startUgo.cabling_height;
                                            cabel.endUgo.mounting_height = cabel.startUgo.cabling_height;
                                        }
                                        else
                                        {
                                            if (LineUtils.StringToDouble(cabel.startUgo.cabling_height) > 0)
                                            {
                                                cabel.endUgo.cabling_height = cabel.startUgo.cabling_height;
                                                cabel.endUgo.mounting_height = cabel.startUgo.cabling_height;
                                            }
                                            else if (LineUtils.StringToDouble(cabel.endUgo.cabling_height) > 0)
                                            {
                                                cabel.startUgo.cabling_height = cabel.endUgo.cabling_height;
                                                cabel.startUgo.mounting_height = cabel.endUgo.cabling_height;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Получаем параметры кабеля именно из Segment
                        cabel.CabelFullName = firstSegment.CabelFullName;
                        // Removes the first segment's length, which the two walks counted twice.
                        cabel.Cabel_Length -= firstSegment.Length;
                        cabel.DwgID = firstSegment.DwgID;
                        cabel.LineName = firstSegment.LineName;
                        cabel.LineType = firstSegment.LineType;
                        cabel.Layer = firstSegment.Layer;
                        cabel.Port = firstSegment.LineName;
                        cabel.SegmentHandle = firstSegment.SegmentHandle;
                        cabel.SegmentID = firstSegment.SegmentID;
                        cabel.CabelFullName = firstSegment.CabelFullName;
                        cabel.LineTypeVisual = firstSegment.LineTypeVisual;
                        cabel.Doc_code = firstSegment.Doc_code;
                        cabel.Brand = firstSegment.Brand;
                        // The cable's identity (id, name, code, brand, layer) comes from the first
                        // segment only; segments joined later do not change these values.
                        cabel.Cabel_ID = firstSegment.Cabel_ID;

                        // The same height equalisation as for units, applied to break symbols.
                        if (cabel.startUgo != null && cabel.endUgo != null)
                        {
                            if (cabel.startUgo.BreakHandle != "" || cabel.endUgo.BreakHandle != "")
                            {
                                //Проверяем, если есть связка 2 Ugo подряд(клемники) то выравниваем высоту
                                {
                                    if (cabel.startUgo.BreakHandle != "" && cabel.endUgo.BreakHandle == "")
                                    {
                                        cabel.startUgo.cabling_height = cabel.endUgo.cabling_height;
                                        cabel.startUgo.mounting_height = cabel.endUgo.cabling_height;
                                    }
                                    else if (cabel.startUgo.BreakHandle == "" && cabel.endUgo.BreakHandle != "")
                                    {
                                        cabel.endUgo.cabling_height = cabel.startUgo.cabling_height;
                                        cabel.endUgo.mounting_height = cabel.startUgo.cabling_height;
                                    }
                                    else
                                    {
                                        if (LineUtils.StringToDouble(cabel.startUgo.cabling_height) > 0)
                                        {
                                            cabel.endUgo.cabling_height = cabel.startUgo.cabling_height;
                                            cabel.endUgo.mounting_height = cabel.startUgo.cabling_height;
                                        }
                                        else if (LineUtils.StringToDouble(cabel.endUgo.cabling_height) > 0)
                                        {
                                            cabel.startUgo.cabling_height = cabel.endUgo.cabling_height;
                                            cabel.startUgo.mounting_height = cabel.endUgo.cabling_height;
                                        }
                                    }
                                }
                            }
                        }
                        // Segments of cables that fail the tests above are already gone from
                        // SegmentList, so they disappear without producing a cable.
                        CabelList.Add(cabel);

                    }
                }
            }
            // Box heights must be settled before CountDiferences adds height differences to the
            // lengths.
            SetBoxesHeight();
            CountDiferences();
        }
        /// <summary>
        /// Sets the cabling height of boxes from the devices around them. Cables with a box at one
        /// or both ends are grouped into chains linked through box-to-box cables. A box that joins
        /// exactly two devices gets the higher of their heights. Each chain of more than three
        /// cables then spreads known heights along its box-to-box cables, and each smaller chain
        /// gives its first cable's box end the second-lowest device height.
        /// </summary>
        public void SetBoxesHeight()
        {
            //Собираем кабели которы относятся к Box-у
            List<List<Cabel>> AllUgoGroups = new List<List<Cabel>>();
            // CabelsWithBox is consumed by the grouping; CabelsWithBoxForCounting keeps the full
            // set for the counting steps.
            List<Cabel> CabelsWithBox = new List<Cabel>();
            List<Cabel> CabelsWithBoxForCounting = new List<Cabel>();
            foreach (Cabel item in CabelList)
            {
                if (item.startUgo != null && item.endUgo != null)
                {
                    if (item.startUgo.BoxHandle != "" || item.endUgo.BoxHandle != "")
                    {
                        CabelsWithBox.Add(item);
                        CabelsWithBoxForCounting.Add(item);
                    }
                }
            }
            //Выстраиваем цепочки
            while (CabelsWithBox.Count > 0)
            {
                Cabel enterCabel = CabelsWithBox[0];
                List<Cabel> cabelGroup = new List<Cabel>();

                // Grouping starts from the box end of the entry cable. Every cable in the list has
                // a box end, so a group is formed on each pass.
                if (enterCabel.startUgo.BoxHandle != "" || enterCabel.endUgo.BoxHandle != "" && !(enterCabel.startUgo.BoxHandle != "" && enterCabel.endUgo.BoxHandle != ""))
                    if (enterCabel.startUgo.BoxHandle != "")
                    {
                        cabelGroup.Add(enterCabel);
                        CabelsWithBox.Remove(enterCabel);
                        // FindCabelsInNode removes the cables it collects, so the while loop ends
                        // once every box cable belongs to a group.
                        FindCabelsInNode(enterCabel.startUgo.Position, CabelsWithBox, cabelGroup);
                    }
                    else
                    {
                        cabelGroup.Add(enterCabel);
                        CabelsWithBox.Remove(enterCabel);
                        FindCabelsInNode(enterCabel.endUgo.Position, CabelsWithBox, cabelGroup);
                    }
                if (cabelGroup != null)
                    AllUgoGroups.Add(cabelGroup);
            }
            // Maps a box handle to the number of box-to-device cables at its position; an entry is
            // kept only when that number is 2.
            Dictionary<string, int> Boxes = new Dictionary<string, int>();
            foreach (Cabel item in CabelsWithBoxForCounting)
            {
                // Box-to-box cables are skipped here; only box-to-device cables identify a box.
                if (!(item.startUgo.BoxHandle != "" && item.endUgo.BoxHandle != ""))
                {
                    if (item.startUgo.BoxHandle != "")
                    {
                        if (!Boxes.ContainsKey(item.startUgo.BoxHandle))
                        {
                            int count = CountUgos(item.startUgo.Position, CabelsWithBoxForCounting);
                            if (count == 2)
                                Boxes.Add(item.startUgo.BoxHandle, count);
                        }
                    }
                    else
                    {
                        if (!Boxes.ContainsKey(item.endUgo.BoxHandle))
                        {
                            int count = CountUgos(item.endUgo.Position, CabelsWithBoxForCounting);
                            if (count == 2)
                                Boxes.Add(item.endUgo.BoxHandle, count);
                        }
                    }
                }
            }
            foreach (KeyValuePair<string, int> box in Boxes)
            {
                // The two box-to-device cables of this box. Example: device heights "2.5" and
                // "3.0" give dist 3.0, which is written to the box end of cab1. The box UGO is
                // shared, so cab2 sees the same value.
                Cabel cab1 = CabelsWithBoxForCounting.Find(item => (item.startUgo.BoxHandle == box.Key && item.endUgo.BoxHandle == "") || (item.endUgo.BoxHandle == box.Key && item.startUgo.BoxHandle == ""));
                Cabel cab2 = CabelsWithBoxForCounting.Find(item => ((item.startUgo.BoxHandle == box.Key && item.endUgo.BoxHandle == "") || (item.endUgo.BoxHandle == box.Key && item.startUgo.BoxHandle == "")) && item != cab1);

                double dist1;
                if (cab1.startUgo.BoxHandle == box.Key)
                    dist1 = LineUtils.StringToDouble(cab1.endUgo.cabling_height);
                else
                    dist1 = LineUtils.StringToDouble(cab1.startUgo.cabling_height);

                double dist2;
                if (cab2.startUgo.BoxHandle == box.Key)
                    dist2 = LineUtils.StringToDouble(cab2.endUgo.cabling_height);
                else
                    dist2 = LineUtils.StringToDouble(cab2.startUgo.cabling_height);

                double dist;
                if (dist1 >= dist2)
                    dist = dist1;
                else
                    dist = dist2;
                if (cab1.startUgo.BoxHandle == box.Key)
                    cab1.startUgo.cabling_height = LineUtils.DoubleToString(dist);
                else
                    cab1.endUgo.cabling_height = LineUtils.DoubleToString(dist);
            }

            foreach (List<Cabel> UgoGroup in AllUgoGroups)
            {
                // Longer chains: the box-to-box cables are scanned repeatedly, and whenever one
                // has exactly one empty cabling height, the other end's value is copied over.
                // Every copy fills an empty value, so the loop stops when no such cable is left.
                if (UgoGroup.Count > 3)
                {
                    List<Cabel> newUgoGroup = new List<Cabel>();
                    foreach (Cabel item in UgoGroup)
                    {
                        if (item.startUgo.BoxHandle != "" && item.endUgo.BoxHandle != "")
                            newUgoGroup.Add(item);
                    }
                    while (true)
                    {
                        Cabel cabel = newUgoGroup.Find(item => (item.startUgo.cabling_height != "" && item.endUgo.cabling_height == "") || (item.endUgo.cabling_height != "" && item.startUgo.cabling_height == ""));
                        if (cabel == null) break;
                        if (cabel.startUgo.cabling_height != "")
                            cabel.endUgo.cabling_height = cabel.startUgo.cabling_height;
                        else
                            cabel.startUgo.cabling_height = cabel.endUgo.cabling_height;
                    }
                }
                else
                {
                    // Shorter chains: the height of the non-box end of each cable (the end side
                    // for a box-to-box cable) is collected and sorted. Example: 3.0, 2.5 and 4.0
                    // sort to 2.5, 3.0, 4.0, and the second value, 3.0, is used. With fewer than
                    // two values the height becomes 0.
                    List<double> UgoParams = new List<double>();
                    foreach (Cabel item in UgoGroup)
                    {
                        if (item.startUgo.BoxHandle == "")
                            UgoParams.Add(LineUtils.StringToDouble(item.startUgo.cabling_height));
                        else
                            UgoParams.Add(LineUtils.StringToDouble(item.endUgo.cabling_height));
                    }
                    UgoParams.Sort();
                    double dist = 0;
                    if (UgoParams.Count() > 1)
                        dist = UgoParams[1];

                    Cabel editedCabel = UgoGroup[0];
                    // The cable is found again in CabelList by segment handle, and its box end
                    // receives the chosen height.
                    Cabel cab = CabelList.Find(item => item.SegmentHandle == editedCabel.SegmentHandle);
                    if (cab.startUgo.BoxHandle != "")
                        cab.startUgo.cabling_height = LineUtils.DoubleToString(dist);
                    else
                        cab.endUgo.cabling_height = LineUtils.DoubleToString(dist);
                }
            }
        }
        /// <summary>
        /// Returns how many distinct cables, by segment handle, have a box end at the position and
        /// a non-box other end, counting at most three. SetBoxesHeight acts only on a result of 2.
        /// </summary>
        public int CountUgos(Point3d position, List<Cabel> CabelsWithBox)
        {
            List<string> usedBoxId = new List<string>();
            Cabel head = CabelsWithBox.Find(item => (item.startUgo.BoxHandle != "" && item.startUgo.Position == position && item.endUgo.BoxHandle == "") || (item.endUgo.BoxHandle != "" && item.endUgo.Position == position && item.startUgo.BoxHandle == ""));
            if (head != null)
                usedBoxId.Add(head.SegmentHandle.ToString());
            Cabel head1 = CabelsWithBox.Find(item => ((item.startUgo.BoxHandle != "" && item.startUgo.Position == position && item.endUgo.BoxHandle == "") || (item.endUgo.BoxHandle != "" && item.endUgo.Position == position && item.startUgo.BoxHandle == "")) && !usedBoxId.Contains(item.SegmentHandle.ToString()));
            if (head1 != null)
                usedBoxId.Add(head1.SegmentHandle.ToString());
            Cabel head2 = CabelsWithBox.Find(item => ((item.startUgo.BoxHandle != "" && item.startUgo.Position == position && item.endUgo.BoxHandle == "") || (item.endUgo.BoxHandle != "" && item.endUgo.Position == position && item.startUgo.BoxHandle == "")) && !usedBoxId.Contains(item.SegmentHandle.ToString()));
            if (head2 != null)
                usedBoxId.Add(head2.SegmentHandle.ToString());
            return usedBoxId.Count;
        }
        /// <summary>
        /// Collects up to two not-yet-grouped cables that touch the position, adds them to the
        /// group and removes them from the list. For each one that runs box to box, the walk
        /// continues from its far end, so a chain of boxes is followed recursively until a node has
        /// no further box-to-box cable.
        /// </summary>
        public void FindCabelsInNode(Point3d position, List<Cabel> CabelsWithBox, List<Cabel> GroupOfCabels)
        {
            Cabel Head = CabelsWithBox.Find(item => (item.startUgo.Position == position || item.endUgo.Position == position) && !GroupOfCabels.Contains(item));
            if (Head != null)
                GroupOfCabels.Add(Head);
            Cabel Head2 = CabelsWithBox.Find(item => (item.startUgo.Position == position || item.endUgo.Position == position) && !GroupOfCabels.Contains(item));
            if (Head2 != null)
                GroupOfCabels.Add(Head2);
            CabelsWithBox.Remove(Head);
            CabelsWithBox.Remove(Head2);
            if (Head != null)
            {
                if (Head.startUgo.BoxHandle != "" && Head.endUgo.BoxHandle != "")
                {
                    if (Head.startUgo.Position != position)
                    {
                        CabelsWithBox.Remove(Head);
                        FindCabelsInNode(Head.startUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                    else
                    {
                        CabelsWithBox.Remove(Head);
                        FindCabelsInNode(Head.endUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                }
            }
            if (Head2 != null)
            {
                if (Head2.startUgo.BoxHandle != "" && Head2.endUgo.BoxHandle != "")
                {
                    if (Head2.startUgo.Position != position)
                    {
                        CabelsWithBox.Remove(Head2);
                        FindCabelsInNode(Head2.startUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                    else
                    {
                        CabelsWithBox.Remove(Head2);
                        FindCabelsInNode(Head2.endUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                }
            }
        }
        /// <summary>
        /// Lengthens cables for vertical runs, in drawing-length units, by multiplying heights by
        /// 1000.
        /// </summary>
        public void CountDiferences()
        {
            //Подсчет разницы высот по кабелям
            foreach (Cabel cabel in CabelList)
            {
                if (cabel.startUgo != null && cabel.endUgo != null)
                {
                    // A break adds its length once per break name for the whole load, because
                    // Breaks is not cleared between drawings; the start end is checked first.
                    // Example: break_length "1.5" adds 1500 to the first cable that reaches that
                    // break.
                    if (cabel.startUgo.BreakHandle != "" || cabel.endUgo.BreakHandle != "")
                    {
                        if (cabel.startUgo.BreakHandle != "")
                        {
                            if (!Breaks.Contains(cabel.startUgo.Name))
                            {
                                cabel.Cabel_Length += (LineUtils.StringToDouble(cabel.startUgo.break_length) * 1000);
                                Breaks.Add(cabel.startUgo.Name);
                            }
                        }
                        else
                        {
                            if (!Breaks.Contains(cabel.endUgo.Name))
                            {
                                cabel.Cabel_Length += (LineUtils.StringToDouble(cabel.endUgo.break_length) * 1000);
                                Breaks.Add(cabel.endUgo.Name);
                            }
                        }
                    }
                }
                if ((cabel.startUgo != null && cabel.endUgo != null) || cabel.ContainerHandle != null)
                {
                    // For a device-to-device cable outside any container and without boxes, this
                    // adds the drop at each end and the difference between the two cabling
                    // heights. Example: start mounting 1.0 and cabling 3.0, end mounting 0.5 and
                    // cabling 3.0, give 2000 + 2500 + 0 = 4500.
                    if (cabel.startUgo != null && cabel.endUgo != null && cabel.ContainerHandle == null && cabel.startUgo.BoxHandle == "" && cabel.endUgo.BoxHandle == "")
                    {
                        cabel.Cabel_Length += (Math.Abs(LineUtils.StringToDouble(cabel.startUgo.mounting_height) - LineUtils.StringToDouble(cabel.startUgo.cabling_height)) * 1000);
                        cabel.Cabel_Length += (Math.Abs(LineUtils.StringToDouble(cabel.endUgo.mounting_height) - LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000);
                        cabel.Cabel_Length += (Math.Abs(LineUtils.StringToDouble(cabel.startUgo.cabling_height) - LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000);
                    }
                    else if (cabel.startUgo != null && cabel.endUgo != null && cabel.ContainerHandle == null)
                    {
                        // With a box at one end, only the drop at the non-box end is added. Cables
                        // in a container, or with an open end, get no height addition.
                        if (cabel.startUgo.BoxHandle != "" || cabel.endUgo.BoxHandle != "")
                        {
                            if (cabel.startUgo.BoxHandle != "")
                                cabel.Cabel_Length += (Math.Abs(LineUtils.StringToDouble(cabel.endUgo.mounting_height) - LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000);
                            else
                                cabel.Cabel_Length += (Math.Abs(LineUtils.StringToDouble(cabel.startUgo.mounting_height) - LineUtils.StringToDouble(cabel.startUgo.cabling_height)) * 1000);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tells whether a line named lineName may end at this device, choosing the kind by which
        /// handle field ObjectHandler filled. A box accepts any line if its record parses to an
        /// element. A riser checks line_names_in when the cable starts at it and line_names_out
        /// when it ends there. Breaks and units check line_names, and a plain device checks the
        /// line_name of its port elements. Lists are semicolon-separated; a missing record gives
        /// false.
        /// </summary>
        public bool SamePorts(UGO ugoshka, Transaction tr, string lineName, string position)
        {
            DBObject obj = tr.GetObject(ugoshka.ID, OpenMode.ForRead);//ugo
            ResultBuffer buffer;
            if (ugoshka.BoxHandle != "")
            {
                buffer = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBox);
                if (buffer != null)
                {
                    XmlDocument docxml = new XmlDocument();
                    TypedValue[] parcelTvs = buffer.AsArray();
                    string XMLData = parcelTvs[0].Value.ToString();
                    docxml.LoadXml(XMLData);
                    XmlNode firstNode = docxml.DocumentElement;
                    if (firstNode != null)
                        return true;
                    else return false;
                }
            }
            else if (ugoshka.RiserHandle != "")
            {
                buffer = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyRiser);
                if (buffer != null)
                {
                    XmlDocument docxml = new XmlDocument();
                    TypedValue[] parcelTvs = buffer.AsArray();
                    string XMLData = parcelTvs[0].Value.ToString();
                    docxml.LoadXml(XMLData);
                    XmlNode firstNode = docxml.DocumentElement;
                    if (position == "start")
                    {
                        string Names = firstNode.Attributes["line_names_in"].Value;
                        string[] NamesOut = Names.Split(';');
                        foreach (string NoutLine in NamesOut)
                            if (NoutLine == lineName)
                                return true;
                    }
                    else
                    {
                        string Names = firstNode.Attributes["line_names_out"].Value;
                        string[] NamesOut = Names.Split(';');
                        foreach (string NoutLine in NamesOut)
                            if (NoutLine == lineName)
                                return true;
                    }

                }
            }
            else if (ugoshka.BreakHandle != "")
            {
                buffer = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBreak);
                if (buffer != null)
                {
                    XmlDocument docxml = new XmlDocument();
                    TypedValue[] parcelTvs = buffer.AsArray();
                    string XMLData = parcelTvs[0].Value.ToString();
                    docxml.LoadXml(XMLData);
                    XmlNode firstNode = docxml.DocumentElement;
                    string Names = firstNode.Attributes["line_names"].Value;
                    string[] NamesOut = Names.Split(';');
                    foreach (string NoutLine in NamesOut)
                        if (NoutLine == lineName)
                            return true;
                }
            }
            else if (ugoshka.UnitHandle != "")
            {
                buffer = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUnit);
                if (buffer != null)
                {
                    XmlDocument docxml = new XmlDocument();
                    TypedValue[] parcelTvs = buffer.AsArray();
                    string XMLData = parcelTvs[0].Value.ToString();
                    docxml.LoadXml(XMLData);
                    XmlNode firstNode = docxml.DocumentElement;
                    string Names = firstNode.Attributes["line_names"].Value;
                    string[] NamesOut = Names.Split(';');
                    foreach (string NoutLine in NamesOut)
                        if (NoutLine == lineName)
                            return true;
                }
            }
            else
            {
                buffer = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                if (buffer != null)
                {
                    XmlDocument docxml = new XmlDocument();
                    TypedValue[] parcelTvs = buffer.AsArray();
                    string XMLData = parcelTvs[0].Value.ToString();
                    docxml.LoadXml(XMLData);
                    XmlNode firstNode = docxml.DocumentElement;
                    // The "//ports/port" path searches the whole record document, so a port
                    // anywhere under it counts.
                    XmlNodeList xmlNodePort = firstNode.SelectNodes("//ports/port");
                    string Names = "";
                    if (xmlNodePort != null)
                    {
                        foreach (XmlNode node in xmlNodePort)
                        {
                            if (node != null && node.Attributes != null)
                            {
                                XmlAttribute LName = node.Attributes["line_name"];
                                if (LName != null)
                                {
                                    Names = LName.Value;
                                    if (Names == lineName) return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A linear scan over DevicesInProject that returns the closest device strictly within 3 ×
        /// Scale of the point, or null if there is none. When distances are equal, the device found
        /// first is kept.
        /// </summary>
        public UGO GetNearestDevice(Point3d ppr, double Scale)
        {
            double multiplySC = 3;
            double Distance = 0;
            UGO target = null;
            foreach (UGO item in DevicesInProject)
            {
                double x = item.Position.DistanceTo(ppr);
                if (x < (multiplySC * Scale))
                {
                    if (target == null)
                    {
                        target = item;
                        Distance = x;
                        continue;
                    }
                    else
                    {
                        if (Distance > x)
                        {
                            target = item;
                            Distance = x;
                        }
                    }
                }
            }
            return target;

        }
        /// <summary>
        /// Проверка входит ли символ в облать поиска
        /// </summary>
        /// <param name="db">База для поиска</param>
        /// <param name="tr">Транзакция</param>
        /// <param name="obj">Проверяемый объект</param>
        /// <param name="DwgID">ID файла</param>
        /// <param name="Key">Ключ словаря расширений</param>
        /// <returns></returns>
        private bool IsSearchObject(Database db, Transaction tr, DBObject obj, string DwgID, string Key)
        {
            // Callers pass the drawing's full path as DwgID, so a SearchResultRecord applies only
            // when its DwgID holds that same string. A search polyline is taken from the database
            // by handle (it must be a Polyline) or, when the handle is empty, from ent. Devices
            // pass when their insertion point is inside; cables pass when both end points are
            // inside. Any other key does not pass.
            bool result = false;
            if (SearchType == 1) //если выбран весь проект то все объекты автоматом проходят проверку
                result = true;
            else
            {
                foreach (SearchResultRecord item in SearchList)
                {
                    if (item.DwgID == DwgID)
                    {
                        Polyline Poly = null;
                        if (item.Handle != "")
                        {
                            ObjectId SearchPolyID = BaseUtils.GetObjectIDByHandle(db, item.Handle);
                            if (SearchPolyID != ObjectId.Null && !SearchPolyID.IsErased)
                            {
                                DBObject objSP = tr.GetObject(SearchPolyID, OpenMode.ForRead);
                                if (objSP != null && !objSP.IsErased)
                                {
                                    if (objSP is Polyline)
                                        Poly = objSP as Polyline;
                                }
                            }
                        }
                        else
                            Poly = item.ent;

                        if (Poly != null)
                        {
                            if (Key == Globals.KeyUGO)
                            {
                                BlockReference BlRef = (BlockReference)obj;
                                Point3d Position = BlRef.Position;
                                if (UtilsGraphic.IsPointInside(Position, Poly))
                                {
                                    result = true;
                                    break;
                                }
                            }
                            else if (Key == Globals.KeyCabel)
                            {
                                Line l = obj as Line;
                                Point3d Position = l.StartPoint;
                                Point3d Position1 = l.EndPoint;
                                if (UtilsGraphic.IsPointInside(Position, Poly) && UtilsGraphic.IsPointInside(Position1, Poly))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Обновить отображение данных в дереве
        /// </summary>
        private void RefreshEquipmentTree()
        {
            // Replaces the roots with a fresh copy of EquipmentTopNodes between BeginUpdate and
            // EndUpdate, so the lookup helpers that read treeListView1.Objects see every root
            // added since the last call.
            data = new List<SpecificationLine>();
            foreach (SpecificationLine sp in EquipmentTopNodes)
            {
                data.Add(sp);
            }
            treeListView1.BeginUpdate();
            treeListView1.Roots = data;
            treeListView1.EndUpdate();
        }
        /// <summary>
        /// Ищет устройства с конкретным именем, выбирая первое найденное
        /// </summary>
        /// <param name="Name">Имя оборудования</param>
        /// <param name="ContainerHandle">Хэндл шкафа</param>
        /// <returns></returns>
        private SpecificationLine FindEquipmentByArticle(string Name, string ContainerHandle)
        {
            // Searches two levels. A root whose name matches is returned at once, whatever the
            // container. A child matches only when its parent's ColumnTag equals ContainerHandle,
            // or both are empty. The fixed roots and the additional-products root are all built
            // with an empty tag, so a free device may match a same-named line under any of them.
            SpecificationLine ItemRecord = null;
            foreach (SpecificationLine item in treeListView1.Objects)
            {
                if (item.EquipmentName == Name)
                {
                    ItemRecord = item;
                    break;
                }
                else if (item.Children.Count > 0)
                {
                    foreach (SpecificationLine child in item.Children)
                    {
                        if (child != null && child.EquipmentName == Name)
                        {
                            //Добавил проверку на шкаф
                            if ((item.ColumnTag == ContainerHandle && ContainerHandle != "") || (item.ColumnTag == "" && ContainerHandle == ""))
                            {
                                ItemRecord = child;
                                return ItemRecord;
                            }
                        }
                    }
                }
            }
            return ItemRecord;
        }
        /// <summary>
        /// Returns the first root whose ColumnTag equals the handle. Children are not searched, so
        /// only the cabinet roots created by ReadSpecification can match a real handle.
        /// </summary>
        private SpecificationLine FindContainer(string ContainerHandle)
        {
            SpecificationLine ItemRecord = null;
            foreach (SpecificationLine item in treeListView1.Objects)
            {
                if (item.ColumnTag == ContainerHandle)
                {
                    ItemRecord = item;
                    break;
                }
            }
            return ItemRecord;
        }
        /// <summary>
        /// The same two-level search as FindEquipmentByArticle, matching on ColumnTag holding the
        /// cable id instead of on the name.
        /// </summary>
        private SpecificationLine FindCabelByType(string ID, string ContainerHandle)
        {
            SpecificationLine ItemRecord = null;
            foreach (SpecificationLine item in treeListView1.Objects)
            {
                if (item.ColumnTag == ID)
                {
                    ItemRecord = item;
                    break;
                }
                else if (item.Children.Count > 0)
                {
                    foreach (SpecificationLine child in item.Children)
                    {
                        if (child != null && child.ColumnTag == ID)
                        {
                            //Добавил проверку на шкаф
                            if ((item.ColumnTag == ContainerHandle && ContainerHandle != "") || (item.ColumnTag == "" && ContainerHandle == ""))
                            {
                                ItemRecord = child;
                                return ItemRecord;
                            }
                        }
                    }
                }
            }
            return ItemRecord;
        }
        /// <summary>
        /// Возвращает элемент спецификации по её уникальному идентификатору 
        /// </summary>
        /// <param name="GUID"></param>
        /// <returns></returns>
        private SpecificationLine GetItemByGUID(string GUID)
        {
            // Scans the rows currently in the list, not the model. A child line is therefore found
            // only while its parent is expanded; otherwise the result is null.
            SpecificationLine Item = null;
            for (int i = 0; i < treeListView1.Items.Count; i++)
            {
                ListViewItem TreeNode = treeListView1.Items[i];
                if (TreeNode is OLVListItem)
                {
                    OLVListItem TreeNodeOlvItem = TreeNode as OLVListItem;
                    if (TreeNodeOlvItem.RowObject is SpecificationLine)
                    {
                        SpecificationLine specLine = TreeNodeOlvItem.RowObject as SpecificationLine;
                        if (specLine.GUID == GUID)
                        {
                            Item = specLine;
                            break;
                        }
                    }
                }
            }
            return Item;
        }
        /// <summary>
        /// Enables the Create button.
        /// </summary>
        private void CbAutoCAD_Click(Object sender, EventArgs e)
        {
            btnExport.Enabled = true;
        }
        /// <summary>
        /// Hides the form, creates an empty block definition under a new report name, lets the user
        /// place a reference to it with a jig, and has DrawKP draw the offer. If a block with that
        /// name already exists, it is left as it is. Cancelling the jig returns without a commit,
        /// and an exception sets createdOK to false; either way the transaction is aborted. The
        /// form closes in every case.
        /// </summary>
        private void BtnExport_Click(Object sender, EventArgs e)
        {
            Visible = false;
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Autodesk.AutoCAD.Runtime.RXClass brc =
              Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference));
                StructDwgParam dwgParams = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                // The block name is Globals.KeyReport followed by a generated id.
                string BlockKP = Globals.KeyReport + Rep_Select.GenerateID();
                using (doc.LockDocument())
                {
                    Transaction tr = db.TransactionManager.StartTransaction();
                    using (tr)
                    {
                        bool createdOK = true;
                        try
                        {
                            BlockTable bt;
                            bt = (BlockTable)tr.GetObject(db.BlockTableId,
                                                                    OpenMode.ForRead);
                            if (bt == null || bt.IsErased) return;
                            if (bt.Has(BlockKP))
                            {
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockKP], OpenMode.ForRead);
                                tr.Commit();
                                return;
                            }
                            // This record receives the texts that DrawKP writes through btrRecord,
                            // so the placed reference shows them.
                            using (BlockTableRecord btrecord = new BlockTableRecord())
                            {
                                btrecord.Name = BlockKP;
                                bt.UpgradeOpen();
                                ObjectId btrId = bt.Add(btrecord);
                                tr.AddNewlyCreatedDBObject(btrecord, true);
                                double MaxX = 0;
                                double MaxY = 0;


                                MaxX = 420;
                                MaxY = 297;
                                ObjectId IdTextStyle = BaseUtils.IdTextStyle(db);
                                int i;
                                List<ClassValueList> ValueString = new List<ClassValueList>();
                                // Thirty-one empty name/value pairs are handed to DrawKP as
                                // ValueList.
                                for (i = 0; i < 31; i++)
                                    ValueString.Add(new ClassValueList("", ""));
                                if (bt.Has(BlockKP))
                                {
                                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                    if (modelSpace == null || modelSpace.IsErased) return;
                                    BlockTableRecord btrKP = (BlockTableRecord)tr.GetObject(bt[BlockKP], OpenMode.ForRead);
                                    if (btrKP == null || btrKP.IsErased) return;
                                    BlockReference BlockRef = new BlockReference(new Point3d(0, 0, 0), btrKP.ObjectId);
                                    // The jig starts at the origin with the drawing scale, and the
                                    // location the user picks becomes DrawKP's insertion point.
                                    MoveRotationScaleJig MRSJig = new MoveRotationScaleJig(new Point3d(0, 0, 0), 1, dwgParams.Scale);
                                    MRSJig.AddEntity(BlockRef);
                                    if (MRSJig.Jig())
                                    {
                                        int Count = treeListView1.Items.Count;
                                        Cursor.Current = Cursors.WaitCursor;
                                        try
                                        {
                                            DrawKP(modelSpace, MRSJig.mLocation, tr, btrecord, MaxX, MaxY, IdTextStyle, ValueString, EquipmentTopNodes);
                                        }
                                        finally
                                        {
                                            Cursor.Current = Cursors.Default;
                                        }
                                        StructLayer LayerFrames = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                        // The reference goes on the frames layer only when
                                        // CheckLayer reports that layer as available. Colour index
                                        // 256 makes it follow its layer.
                                        if (BaseUtils.CheckLayer(doc.Database, tr, LayerFrames.LayerName, null))
                                        BlockRef.Layer = LayerFrames.LayerName;
                                        BlockRef.ColorIndex = 256;
                                        modelSpace.AppendEntity(BlockRef);
                                        tr.AddNewlyCreatedDBObject(BlockRef, true);
                                        MRSJig.TransformEntities();
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any exception while drawing aborts the whole transaction, the block
                            // definition included.
                            createdOK = false;
                        }
                        if (createdOK)
                        { tr.Commit(); }
                        else
                        { tr.Abort(); }
                    }
                }
            }
            finally
            {
                // Closing also raises FrmKP_FormClosing, so additional products are saved even
                // when nothing was drawn.
                Close();
            }
        }
        private void BtnClose_Click(Object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// With nothing selected, a root folder is added. Otherwise the new folder goes into the
        /// selected folder, or into the parent of the selected item, which is looked up by GUID
        /// among the visible rows. The tree is then refreshed, the parent expanded and the new
        /// folder selected.
        /// </summary>
        private void BtnFolderAdd_Click(Object sender, EventArgs e)
        {
            SpecificationLine item = null;
            SpecificationLine ItemToAddInto = treeListView1.SelectedObject as SpecificationLine;
            if (ItemToAddInto == null)
            {
                string uGUID = Guid.NewGuid().ToString();
                item = new SpecificationLine("Новая категория", "", "", "", "", -1, "", "", "", "", uGUID, "", "", true, false);
                EquipmentTopNodes.Add(item);
            }
            else
            {
                SpecificationLine ParentItemToAddInto = GetItemByGUID(ItemToAddInto.GUID);
                if (!ParentItemToAddInto.IsFolder) ParentItemToAddInto = GetItemByGUID(ParentItemToAddInto.ParentGUID);
                if (ParentItemToAddInto != null)
                {
                    string uGUID = Guid.NewGuid().ToString();
                    item = new SpecificationLine("Новая категория", "", "", "", "", -1, "", "", "", "", uGUID, ParentItemToAddInto.GUID, "", true, true);
                    ParentItemToAddInto.Children.Add(item);
                }
            }
            RefreshEquipmentTree();
            //Раскрыть
            if (item != null)
            {
                if (item.ParentGUID != "")
                {
                    SpecificationLine TreeNodeParent = GetItemByGUID(item.ParentGUID);
                    if (TreeNodeParent != null)
                        treeListView1.Expand(TreeNodeParent);
                }
                //Установить фокус
                treeListView1.SelectedObject = item;
            }
        }

        /// <summary>
        /// Adds an item inside the selected folder, or next to the selected item in its parent;
        /// with nothing selected the command does nothing. The new item starts with count -1 and
        /// the second trailing flag set, like a new folder.
        /// </summary>
        private void BtnItemAdd_Click(Object sender, EventArgs e)
        {
            SpecificationLine ItemToAddInto = treeListView1.SelectedObject as SpecificationLine;
            if (ItemToAddInto != null)
            {
                SpecificationLine item = null;
                SpecificationLine ParentItemToAddInto = GetItemByGUID(ItemToAddInto.GUID);
                if (!ParentItemToAddInto.IsFolder) ParentItemToAddInto = GetItemByGUID(ItemToAddInto.ParentGUID);
                if (ParentItemToAddInto != null)
                {
                    string uGUID = Guid.NewGuid().ToString();
                    item = new SpecificationLine("Новый элемент", "", "", "", "", -1, "", "", "", "", uGUID, ParentItemToAddInto.GUID, "", false, true);
                    ParentItemToAddInto.Children.Add(item);
                }
                RefreshEquipmentTree();
                //Раскрыть
                if (item != null)
                {
                    if (item.ParentGUID != "")
                    {
                        ParentItemToAddInto = GetItemByGUID(item.ParentGUID);
                        if (ParentItemToAddInto != null)
                            treeListView1.Expand(ParentItemToAddInto);
                    }

                    //Установить фокус
                    treeListView1.SelectedObject = item;
                }
            }
        }

        /// <summary>
        /// A root is removed from EquipmentTopNodes, and any other line from its parent's Children;
        /// its own children go with it. The parent is looked up by GUID among the visible rows.
        /// </summary>
        private void BtnDelete_Click(Object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine ItemToDelete = treeListView1.SelectedObject as SpecificationLine;
                //Если элемент в корне
                SpecificationLine TopItemToDelete = EquipmentTopNodes.Find(Item => Item.GUID == ItemToDelete.GUID);
                if (TopItemToDelete != null)
                    EquipmentTopNodes.Remove(ItemToDelete);
                SpecificationLine ParentItemToDelete = GetItemByGUID(ItemToDelete.ParentGUID);
                if (ParentItemToDelete != null)
                    ParentItemToDelete.Children.Remove(ItemToDelete);
                RefreshEquipmentTree();
            }
        }

        /// <summary>
        /// Moves the selected line one place up among its siblings. Example: with children A, B, C
        /// and C selected, C is removed from index 2 and inserted at index 1, giving A, C, B. Roots
        /// have no parent row and do not move, and the first child stays where it is.
        /// </summary>
        private void BtnUp_Click(Object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine ItemToUp = treeListView1.SelectedObject as SpecificationLine;
                SpecificationLine SelectedItem = null;
                SpecificationLine CurrItemToUp = GetItemByGUID(ItemToUp.GUID);
                SpecificationLine ParentItemToUp = GetItemByGUID(ItemToUp.ParentGUID);
                if (CurrItemToUp != null && ParentItemToUp != null)
                {
                    SelectedItem = CurrItemToUp;
                    int Index = ParentItemToUp.Children.IndexOf(SelectedItem);
                    if (Index > 0)
                    {
                        ParentItemToUp.Children.Remove(ItemToUp);
                        ParentItemToUp.Children.Insert(Index - 1, SelectedItem);
                    }
                }
                RefreshEquipmentTree();
                //Установить фокус
                if (SelectedItem != null)
                    treeListView1.SelectedObject = SelectedItem;
            }
        }

        /// <summary>
        /// Mirror of the up command. Example: with A, B, C and A selected, A is removed from index
        /// 0 and inserted at index 1, giving B, A, C. The last child stays where it is.
        /// </summary>
        private void BtnDown_Click(Object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine ItemToDown = treeListView1.SelectedObject as SpecificationLine;
                SpecificationLine SelectedItem = null;
                SpecificationLine CurrItemToDown = GetItemByGUID(ItemToDown.GUID);
                SpecificationLine ParentItemToDown = GetItemByGUID(ItemToDown.ParentGUID);
                if (CurrItemToDown != null && ParentItemToDown != null)
                {
                    SelectedItem = CurrItemToDown;
                    int Index = ParentItemToDown.Children.IndexOf(SelectedItem);
                    if (Index < ParentItemToDown.Children.Count - 1)
                    {
                        ParentItemToDown.Children.Remove(ItemToDown);
                        ParentItemToDown.Children.Insert(Index + 1, SelectedItem);
                    }
                }
                RefreshEquipmentTree();
                //Установить фокус
                if (SelectedItem != null)
                    treeListView1.SelectedObject = SelectedItem;
            }
        }
        private void FrmSpecification_Load(Object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Draws the offer into the placed block and into model space. The direct children of every
        /// root are merged by name into rows with summed counts. The products are sent to
        /// JsonRec.CrJsAsync, whose answer supplies prices, totals, an offer number, a date and a
        /// QR code, and the table gets one priced row per name, in name order. Totals, images, link
        /// texts and a separator line are then laid out around the table, using offsets derived
        /// from the drawing scale.
        /// </summary>
        [Obsolete]
        private static void DrawKP(BlockTableRecord ms, Point3d InsertPoint, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, List<SpecificationLine> EquipmentTopNodes)
        {
            // Получение текущего документа и БД
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            void Table_frame(Table TableVoltage, double maxx, double maxy)
            {
                // The frame is drawn into the block 20 units wider and 20 units taller than the
                // given size.
                Rep_Select.Frame_for_KP_Draw(acCurDb, tr, btrRecord, maxx + 20, maxy + 20, TextStyleID);
            }

            // Initial row height and column width; AddOfferHeaderRow then sets the actual column
            // widths.
            int TList = 8;
            int LList = 10;

            //Проверка/создание слоя Frame
            StructLayer LayerFrames = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
            StructDwgParam dwgParams = XmlUtils.GetDwgParams(Path.GetFileName(acDoc.Name));
            BaseUtils.CheckLayer(acCurDb, tr, LayerFrames.LayerName, null);
            StructTextSettings TextSettings = XmlUtils.GetTextSettings();
            double TextHeight = TextSettings.TableTextHeight;
            using (acDoc.LockDocument())
            {
                Table TableKP = new Table();
                TableKP.TableStyle = acCurDb.Tablestyle;
                TableKP.SetRowHeight(TList);
                TableKP.SetColumnWidth(LList);
                TableKP.VerticalCellMargin = 0.5;
                TableKP.HorizontalCellMargin = 0.5;
                // Provisional position; the table is moved again once its height is known.
                TableKP.Position = new Point3d(InsertPoint.X + Globals.LeftMargin * dwgParams.Scale, InsertPoint.Y + (MaxY - 5) * dwgParams.Scale, InsertPoint.Z);
                AddOfferHeaderRow(ref TableKP);
                int m = 0;
                int j = 0;
                JsonOut myCollection = new JsonOut();
                // m counts the direct children of all roots, so a nested folder counts as one
                // product and its own children are not exported. m sizes the arrays, so names that
                // are merged leave empty slots at the end.
                foreach (SpecificationLine Node in EquipmentTopNodes)
                    foreach (SpecificationLine item in Node.Children)
                        m++;
                myCollection.ver = 1.0;
                myCollection.products = new Blocks[m];
                // The identifier is built from the project id and the drawing file name; the hash
                // is passed on unchanged.
                myCollection.id = Globals.Project_id + " - " + dwgParams.FileName;
                myCollection.hash = Globals.hash_code;
                string[] Mas_N;
                Mas_N = new string[m];
                string[,] Mas_A;
                Mas_A = new string[m, 5];
                foreach (SpecificationLine Node in EquipmentTopNodes)
                {
                    foreach (SpecificationLine Item in Node.Children)
                    {
                        try
                        {
                            string id = "";
                            string N = Item.EquipmentName.Replace("'", "\\'");
                            // The catalogue id is looked up in this order: equipment whose tag
                            // equals the line's tag; a cable whose name equals the line's name;
                            // equipment whose tag equals the name; equipment whose code equals the
                            // name; and finally the additional-products list, matching its first
                            // column to the tag and taking its sixth column. A line with no match
                            // is sent with an empty id.
                            if (Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@tag='" + Item.Tag + "']") != null)
                                id = Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@tag='" + Item.Tag + "']").Attributes["id"].Value;
                            else if (Globals.xmlEquipment.DocumentElement.SelectSingleNode("//cable_list").SelectSingleNode("*[@name='" + Item.EquipmentName + "']") != null)
                                id = Globals.xmlEquipment.DocumentElement.SelectSingleNode("//cable_list").SelectSingleNode("*[@name='" + Item.EquipmentName + "']").Attributes["id"].Value;
                            else if (id == "" && Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@tag='" + Item.EquipmentName + "']") != null)
                                id = Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@tag='" + Item.EquipmentName + "']").Attributes["id"].Value;

                            if (id == "" && Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@code='" + Item.EquipmentName + "']") != null)
                                id = Globals.xmlEquipment.DocumentElement.SelectSingleNode("//equipment_list").SelectSingleNode("*[@code='" + Item.EquipmentName + "']").Attributes["id"].Value;

                            if(id == "")
                            {
                                string[] d;
                                d = XmlUtils.DopOborudovanieList.Find(item => item[0] == Item.Tag);
                                if(d != null)
                                    id = d[5];
                            }

                        // The first line with a given name opens a new row j, and later lines with
                        // the same name add their count to that row. Example: two lines named X
                        // with counts "3" and "2" give one row X with count 5, and its product
                        // entry is rebuilt with quantity 5.
                        if (!Mas_N.Contains(Item.EquipmentName))
                        {
                                    Mas_N[j] = Item.EquipmentName;
                                    Mas_A[j, 0] = Item.EquipmentName;
                                    Mas_A[j, 1] = Item.Tag;
                                    Mas_A[j, 2] = Item.Count;
                                    Mas_A[j, 3] = Item.Units;
                                    Mas_A[j, 4] = id;
                                    string UnitsForPrice = Item.Units;
                                    // Units of "км" are sent as "км." in the request.
                                    if (UnitsForPrice == "км") UnitsForPrice += ".";
                                    myCollection.products[j] = new Blocks() { name = id, quant = Item.Count, meas = UnitsForPrice };
                            j++;
                        }
                        else
                        {
                            int proverka = -1;
                                    for (int p = 0; p <= j; p++)
                                    {
                                        if (Mas_A[p, 0] == Item.EquipmentName)
                                        {
                                            proverka = p;
                                            break;
                                        }
                                    }
                                    if (proverka != -1)
                                    {
                                        Mas_A[proverka, 2] = (Convert.ToDouble(Item.Count) + Convert.ToDouble(Mas_A[proverka, 2])).ToString();
                                        string UnitsForPrice = Item.Units;
                                        if (UnitsForPrice == "км") UnitsForPrice += ".";
                                        myCollection.products[proverka] = new Blocks() { name = id, quant = Mas_A[proverka, 2], meas = UnitsForPrice };
                                    }
                                    else
                                    {
                                        Mas_N[j] = Item.EquipmentName;
                                        Mas_A[j, 0] = Item.EquipmentName;
                                        Mas_A[j, 1] = Item.Tag;
                                        Mas_A[j, 2] = Item.Count;
                                        Mas_A[j, 3] = Item.Units;
                                        Mas_A[j, 4] = id;
                                        string UnitsForPrice = Item.Units;
                                        if (UnitsForPrice == "км") UnitsForPrice += ".";
                                        myCollection.products[j] = new Blocks() { name = id, quant = Item.Count, meas = UnitsForPrice };
                                        j++;
                                    }
                        }
                        }
                        catch (System.Exception e)
                        {
                            // A failing line is reported on the command line and left out of the
                            // export; the remaining lines are still processed.
                            acDoc.Editor.WriteMessage(e.ToString());
                        }
                    }
                }
                JsonIn JsResult;
                // The request runs on a thread-pool thread and its Result is waited for
                // synchronously, so drawing is blocked until the price service answers. A failure
                // surfaces here as an AggregateException, which reaches the catch in
                // BtnExport_Click.
                JsResult = Task.Run(() => JsonRec.CrJsAsync(myCollection)).Result;
                // Names are sorted to set the output order. Mas_A keeps insertion order, so each
                // sorted name is matched back to its row by scanning.
                Array.Sort(Mas_N);
                {
                    // The QR code is decoded from base64 and saved in the project folder under a
                    // name built from the offer guid. It is written only if no file with that name
                    // exists.
                    string KPQR = Globals.project_path + @"\qrcode_bd " + JsResult.guid;
                    {
                        byte[] QRBytes = Convert.FromBase64String(JsResult.qrcode);
                        if (!File.Exists(KPQR))
                        {
                            using (FileStream fs = File.OpenWrite(KPQR))
                            {
                                fs.Write(QRBytes, 0, QRBytes.Length);
                                fs.Close();
                            }
                        }
                        for (int q = 0; q < Mas_N.Length; q++)
                        {
                            // Slots left empty where names were merged are skipped.
                            if (Mas_N[q] != "" && Mas_N[q] != null)
                            {
                                int k = 0;
                                // k ends on the last row whose name equals the sorted name. Names
                                // are unique in Mas_A, so this is the row for that name.
                                for (int r = 0; r < Mas_N.Length; r++)
                                    if (Mas_N[q] == Mas_A[r, 0])
                                        k = r;
                                {
                                    // One row per distinct name is appended at the bottom, with
                                    // height TList.
                                    TableKP.InsertRows(TableKP.Rows.Count, TList, 1);
                                    try
                                    {
                                        // The sum is count × price. Example: count "5" and price
                                        // 120 give 600, which NumSp shows as " 600 ₽" with a
                                        // leading space. A row whose price lookup or conversion
                                        // fails stays in the table with empty cells.
                                        var price = JsonRec.Price(JsResult, Mas_A[k, 4]).ToString();
                                        var sum = (Convert.ToDouble(Mas_A[k, 2]) * Convert.ToDouble(price)).ToString();
                                        {
                                            Rep_Select.InnerCell(TableKP, TableKP.Rows.Count - 1, 0, Convert.ToString(q + 1), CellAlignment.MiddleCenter);
                                            Rep_Select.InnerCell(TableKP, TableKP.Rows.Count - 1, 1, Mas_A[k, 0], CellAlignment.MiddleLeft);
                                            Rep_Select.InnerCell(TableKP, TableKP.Rows.Count - 1, 2, Mas_A[k, 2].ToString(), CellAlignment.MiddleRight);
                                            Rep_Select.InnerCell(TableKP, TableKP.Rows.Count - 1, 3, NumSp(price), CellAlignment.MiddleRight);
                                            Rep_Select.InnerCell(TableKP, TableKP.Rows.Count - 1, 4, NumSp(sum), CellAlignment.MiddleRight);
                                            TableKP.SetMargin(TableKP.Rows.Count - 1, 1, CellMargins.Left, 1);
                                            TableKP.SetMargin(TableKP.Rows.Count - 1, 1, CellMargins.Bottom, 2);
                                            TableKP.SetMargin(TableKP.Rows.Count - 1, 2, CellMargins.Left, 1);
                                            TableKP.SetMargin(TableKP.Rows.Count - 1, 3, CellMargins.Left, 1);
                                            TableKP.SetMargin(TableKP.Rows.Count - 1, 4, CellMargins.Left, 1);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                            }
                        }
                        {
                            // Worked values with Scale 100 (sc = 1): StartYImage is 2250,
                            // VisotaImage becomes 472 × 3 = 1416, StartXImage 1293 × 3 = 3879, and
                            // PrintImg 600 × 5 = 3000.
                            double sc = dwgParams.Scale / 100.0;
                            {
                                var PrmStart = 10.0; //indent from the left
                                {
                                    double HradiVS = 10.0; //indent from the top
                                    {
                                        var StartXImage = 1293.0; //from left x icon to right x icon
                                        double VisotaImage = 472;
                                        {
                                            var StartYImage = 2250.0 * sc;
                                            {
                                                double PrintImg = 600;
                                                VisotaImage *= 3.0 * sc;
                                                StartXImage *= 3.0 * sc;
                                                PrintImg *= 5.0 * sc;
                                                {
                                                    // Totals come from the service, not from the table
                                                    // rows. The amount without VAT is itogo − nds; for
                                                    // example, 1200 − 200 = 1000.
                                                    int VatPrice = JsResult.nds;
                                                    int TotalPrice = JsResult.itogo;
                                                    try
                                                    {
                                                        // The stamp image goes straight into model space.
                                                        // HradiVS grows by 30 only when the image was
                                                        // inserted, and every summary text below is placed
                                                        // relative to HradiVS, so the texts shift with it.
                                                        // Image errors are swallowed.
                                                        InsertImage(InsertPoint.X + (PrmStart * 100.0 + (18500.0 - PrintImg / sc) - 2000) * sc, InsertPoint.Y + PrintImg + 4.0 * 100.0 * sc, "print", Globals.install_path + @"\Common\Печать.png", PrintImg, PrintImg, LayerFrames.LayerName);
                                                        HradiVS += 30.0;
                                                    }catch { }
                                                    // Texts are written into the block definition in
                                                    // block units, whereas the images and the separator
                                                    // line go to model space at coordinates computed
                                                    // from InsertPoint and sc.
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 5, HradiVS + 5, 0), "Данное коммерческое предложение не является счетом и не подлежит оплате.\n" +
                                                    "Для уточнения цен, наличия на складе и получения счета на оплату обращайтесь в отдел продаж.",
                                                    TextStyleID, AttachmentPoint.MiddleLeft, 180, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 153, HradiVS + 15, 0), "Итого без НДС:",
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 188, HradiVS + 15, 0), NumSp((TotalPrice - VatPrice).ToString()),
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 153, HradiVS + 20, 0), "Сумма НДС:",
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 188, HradiVS + 20, 0), NumSp(VatPrice.ToString()),
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 153, HradiVS + 25, 0), "Всего с НДС:",
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 188, HradiVS + 25, 0), NumSp(TotalPrice.ToString()),
                                                    TextStyleID, AttachmentPoint.MiddleRight, 100, 100, 0, LayerFrames.LayerName, TextSettings.TableTextHeight, 0, null);
                                                    // The table is inserted and formatted first, because
                                                    // its height drives the frame height and the
                                                    // positions below. The frame width of 189 equals the
                                                    // sum of the five column widths (5 + 100 + 25 + 24 +
                                                    // 35).
                                                    Rep_Select.InsertAndFormatTable(acDoc, acCurDb, tr, TableKP, InsertPoint, new Point3d(InsertPoint.X, InsertPoint.Y, InsertPoint.Z), dwgParams.Scale, TextStyleID, TextHeight);
                                                    TableKP.ResetBlock();
                                                    Table_frame(TableKP, 189, ((TableKP.Height + StartYImage + VisotaImage) / 100.0) + HradiVS + 25.0);
                                                    // UX is a running vertical offset in unscaled units.
                                                    // It starts from the table height and is advanced
                                                    // after each block of content.
                                                    var UX = ((TableKP.Height) / sc) + 3000; //from UP label at title

                                                    TableKP.Position = new Point3d(InsertPoint.X + PrmStart * 100.0 * sc, InsertPoint.Y + (UX + HradiVS * 100.0) * sc, InsertPoint.Z);
                                                    UX += 300;
                                                    HyperLink KP_Link = new HyperLink();
                                                    KP_Link.Name = "https://shop.vendor.example/kp/" + JsResult.guid;
                                                    HyperLink Ank = new HyperLink() { Name = "www.vendor.example" };
                                                    HyperLink Ank1 = new HyperLink() { Name = "sales@vendor.example" };
                                                    HyperLink Ank2 = new HyperLink() { Name = "https://shop.vendor.example/kp/" + JsResult.guid };
                                                    try
                                                    {
                                                        // Square QR image with side StartYImage; errors
                                                        // while inserting it are swallowed.
                                                        InsertImage(InsertPoint.X + (PrmStart * 100.0 + (18500.0 - StartYImage / sc)) * sc, InsertPoint.Y + (UX + StartYImage / sc + HradiVS * 100.0) * sc, "QRcode", KPQR, StartYImage, StartYImage, LayerFrames.LayerName);
                                                    }catch { }
                                                    // {\L...} is the MText code for underlined text. The
                                                    // hyperlink object passed alongside attaches the
                                                    // offer link to this text.
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 80, (UX + StartYImage / sc + 300) / 100.0 + HradiVS - 20, 0), @"{\Lhttps://shop.vendor.example/kp/" + JsResult.guid + @"}",
                                                    TextStyleID, AttachmentPoint.MiddleCenter, 200, 100, 0, LayerFrames.LayerName, 3.0, 160, Ank2);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 80, (UX + StartYImage / sc + 300) / 100.0 + HradiVS - 15, 0), "Постоянная ссылка на коммерческое предложение:",
                                                    TextStyleID, AttachmentPoint.MiddleCenter, 200, 100, 0, LayerFrames.LayerName, 2.5, 0, null);
                                                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(PrmStart + 80, (UX + StartYImage / sc + 300) / 100.0 + HradiVS - 10, 0), "Коммерческое предложение № " + JsResult.act + " от " + JsResult.date + " г.",
                                                    TextStyleID, AttachmentPoint.MiddleCenter, 200, 100, 0, LayerFrames.LayerName, 4.0, 0, null);
                                                    // This nested transaction only adds a separator line
                                                    // to model space. The caller's transaction is still
                                                    // open, so this line, like the images from
                                                    // InsertImage, is kept only if that outer
                                                    // transaction commits.
                                                    using (acDoc.LockDocument())
                                                    {
                                                        Transaction btr = acCurDb.TransactionManager.StartTransaction();
                                                        using (btr)
                                                        {
                                                            BlockTable bt2 = btr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                                                            BlockTableRecord ms2 = btr.GetObject(bt2[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                                                            // The line runs from the left margin to 18 900 units
                                                            // to its right, at the current UX level, scaled by
                                                            // sc.
                                                            Line LIN = new Line(new Point3d(InsertPoint.X + PrmStart * 100.0 * sc, InsertPoint.Y + (UX + StartYImage / sc + 300 + HradiVS * 100.0) * sc, 0), new Point3d(InsertPoint.X + (18900.0 + (PrmStart * 100.0)) * sc, InsertPoint.Y + (UX + StartYImage / sc + 300.0 + (HradiVS * 100.0)) * sc, 0));
                                                            LIN.ColorIndex = 7;
                                                            LIN.SetDatabaseDefaults();
                                                            ms2.AppendEntity(LIN);
                                                            btr.AddNewlyCreatedDBObject(LIN, true);
                                                            btr.Commit();
                                                        }
                                                    }
                                                    UX += StartYImage / sc + 400;
                                                    {
                                                        // Horizontal offset of the contact texts, to the
                                                        // right of the logo. With sc 1 it is 3879 / 1 / 100
                                                        // + 10 = 48.79.
                                                        double LogoAY = StartXImage / sc / 100.0 + 10;
                                                        try
                                                        {                                                            
                                                            // Logo image with width StartXImage and height
                                                            // VisotaImage; errors are swallowed like those of
                                                            // the other images.
                                                            InsertImage(InsertPoint.X + (PrmStart * 100.0) * sc, InsertPoint.Y + (UX + VisotaImage / sc + HradiVS * 100.0) * sc, "Tordezo", Globals.install_path + @"\Common\tordezo.png", StartXImage, VisotaImage, LayerFrames.LayerName);
                                                        }catch { }
                                                        BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(LogoAY + PrmStart, ((UX + VisotaImage / sc) / 100.0) + HradiVS, 0), "Примерная обл., г. Примерный,\nул. Примерная, 1",
                                                                TextStyleID, AttachmentPoint.TopLeft, 60, 25, 0, LayerFrames.LayerName, 3, 0, null);
                                                        BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(LogoAY + PrmStart + 75, ((UX + VisotaImage / sc) / 100.0) + HradiVS, 0), @"{\Lwww.vendor.example}",
                                                                TextStyleID, AttachmentPoint.TopCenter, 40, 25, 0, LayerFrames.LayerName, 2.5, 160, Ank);
                                                        BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(LogoAY + PrmStart + 75, ((UX + VisotaImage / sc) / 100.0) + HradiVS - 5, 0), @"{\Lsales@vendor.example}",
                                                                TextStyleID, AttachmentPoint.TopCenter, 40, 25, 0, LayerFrames.LayerName, 2.5, 160, Ank1);
                                                        BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(LogoAY + PrmStart + 135, ((UX + VisotaImage / sc) / 100.0) + HradiVS, 0), "+7 000 000-00-00\n+7 000 000-00-01",
                                                                TextStyleID, AttachmentPoint.TopRight, 40, 25, 0, LayerFrames.LayerName, 3, 0, null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts a space before every group of three characters of the whole part counted from the right, then appends
        /// the rouble sign. "1234567" gives "1 234 567 ₽". When the length is a multiple of three
        /// the result starts with a space, so "123456" gives " 123 456 ₽". "0.00" is not grouped,
        /// and an empty string gives null.
        /// </summary>
        public static string NumSp(string number)
        {
            // Если длина строки меньше 1 то выходим
            if (number.Length < 1) { return null; }
            string answer = null;
            // Разбиваем строку на блоки по три символа

            if (number != "0.00")
            {
                var month1 = 1;

                if (month1.ToString().Length > 0)
                {
                    // IntLength is the length of the part before the first '.' or ','; if neither
                    // is present, it is the whole string.
                    int IntLength = number.IndexOfAny(new[] { '.', ',' });
                    if (IntLength < 0) IntLength = number.Length;
                    // Str_Count1 is the number of full groups of three, and Str_Integer1 is the
                    // number of leading characters before the first group. A sign counts as a
                    // character, so "-1234" gives "-1 234".
                    int Str_Count1 = IntLength / 3;
                    int Str_Integer1 = IntLength % 3;

                    for (int i = 0; i < Str_Count1; i++)
                    {
                        // Adding i to the position allows for the spaces already inserted. Trace
                        // for "1234567.5": IntLength 7, two groups, remainder 1; spaces go in at 1
                        // and then at 5, giving "1 234 567.5".
                        number = number.Insert(i * 3 + Str_Integer1 + i, " ");
                    }
                }
            }
            answer = number + " ₽";
            return answer;
        }
        /// <summary>
        /// Adds a raster image to model space in its own transaction, under a document lock. The
        /// point (x, y) is the top-left corner: the image origin is placed at (x, y − yh), with
        /// width xw and height yh. A failure while loading the file ends the call with an
        /// exception, which the callers catch.
        /// </summary>
        private static void InsertImage(double x, double y, string name, string path, double xw, double yh, string layer)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            using (acDoc.LockDocument())
            {
                using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                {
                    ObjectId dictId = RasterImageDef.GetImageDictionary(acCurDb);

                    if (dictId.IsNull)
                    {
                        dictId = RasterImageDef.CreateImageDictionary(acCurDb);
                    }

                    DBDictionary dict = (DBDictionary)tr.GetObject(dictId, OpenMode.ForRead);
                    if (dict == null || dict.IsErased) return;
                    string key = name;
                    // Image definitions are stored under the name plus the first free number
                    // (print0, print1, …), so a later offer does not overwrite an earlier
                    // definition.
                    int i = 0;
                    string entryName = key + i.ToString();
                    while (dict.Contains(entryName))
                    {
                        i = i + 1;
                        entryName = key + i.ToString();
                    }
                    RasterImageDef ImageDef = new RasterImageDef();
                    ImageDef.SourceFileName = path;
                    ImageDef.Load();
                    dict.UpgradeOpen();
                    ObjectId imageDefId = dict.SetAt(entryName, ImageDef);
                    tr.AddNewlyCreatedDBObject(ImageDef, true);
                    RasterImage acRasterImg = new RasterImage();
                    acRasterImg.ImageDefId = imageDefId;
                    acRasterImg.ShowImage = true;
                    acRasterImg.Layer = layer;
                    // Only the image named "print" gets a true-colour tint; the others use colour
                    // index 7.
                    if (name == "print")
                    {
                        acRasterImg.Color = Color.FromRgb(0, (0x8c), (0xce));
                    }
                    else
                    {
                        acRasterImg.ColorIndex = 7;
                    }
                    // The origin is the bottom-left corner; the u vector runs along X with length
                    // xw and the v vector along Y with length yh.
                    acRasterImg.Orientation = new CoordinateSystem3d(new Point3d(x, y - yh, 0), new Vector3d(xw, 0.0, 0.0), new Vector3d(0.0, yh, 0.0));
                    BlockTable bt2 = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (bt2 == null || bt2.IsErased) return;
                    // получаем запись простанства
                    BlockTableRecord ModelSpace = tr.GetObject(bt2[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    if (ModelSpace != null && !ModelSpace.IsErased)
                    {
                        ModelSpace.AppendEntity(acRasterImg);
                        tr.AddNewlyCreatedDBObject(acRasterImg, true);
                        RasterVariables rasterVariables = new RasterVariables();
                        rasterVariables.ImageFrame = 0;
                        // Enables raster reactors and links the entity to its definition after
                        // both have been added to the database.
                        RasterImage.EnableReactors(true);
                        acRasterImg.AssociateRasterDef(ImageDef);
                    }
                    // The early returns above leave the transaction uncommitted, so nothing is
                    // added in those cases.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Rewrites the dop_equips section of the project file from Globals.DopEquipList. The old
        /// section is removed and saved with LINQ to XML, then the file is reloaded as an
        /// XmlDocument and a new section is built. With an empty list the method returns right
        /// after the removal, leaving the file without the section. ReadSpecification put these
        /// same objects into the tree, so cell edits made to them are what gets written; lines
        /// added by hand are not in the list and are not saved.
        /// </summary>
        public void SaveDopEquip()
        {
            XDocument xdoc;
            xdoc = XDocument.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
            XElement project = xdoc.Element("project");
            if (project != null)
            {
                IEnumerable<XElement> kpElems = project.Elements("dop_equips");
                if (kpElems != null)
                {
                    kpElems.Remove();
                    xdoc.Save(Globals.project_path + "\\" + Globals.ProjectFileName);
                }
                XmlDocument xdoc2 = new XmlDocument();
                xdoc2.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlNode tlfrNodes = xdoc2.SelectSingleNode("project");
                // After the removal this finds nothing, so a fresh element is created and attached
                // together with the first item.
                XmlNode equips = tlfrNodes.SelectSingleNode("dop_equips");
                if (equips == null)
                    equips = xdoc2.CreateElement("dop_equips");

                if (Globals.DopEquipList.Count == 0) return;
                foreach (SpecificationLine item in Globals.DopEquipList)
                {

                    {
                        //Create Node
                        XmlElement node = xdoc2.CreateElement("dop_equip");
                        string name = item.EquipmentName;
                        string tag = item.Tag;
                        string doc_code = item.doc_code;
                        string brand = item.Brand;
                        string units = item.Units;
                        string count = item.Count;
                        string pound = item.Pound;
                        string comment = item.Comment;
                        string reserve = item.Reserve;
                        string guid = item.GUID;
                        string parentGuid = item.ParentGUID;
                        XmlNode prod = null;
                        // The name is the duplicate key. "//dop_equip/name" searches the whole
                        // document, which after the removal holds only entries written in this
                        // pass, so a repeated name is written once. Empty names skip this check.
                        if (name != "")
                            foreach (XmlNode existingName in equips.SelectNodes("//dop_equip/name"))
                                if (existingName.InnerText == name) { prod = existingName.ParentNode; break; }

                        if (prod == null)
                        {
                            //Create Name Node
                            XmlElement nameNode = xdoc2.CreateElement("name");
                            nameNode.InnerText = name;
                            node.AppendChild(nameNode);

                            //Create tag Node
                            XmlElement tagNode = xdoc2.CreateElement("tag");
                            tagNode.InnerText = tag;
                            node.AppendChild(tagNode);

                            //Create doc_code Node
                            XmlElement doc_codeNode = xdoc2.CreateElement("code");
                            doc_codeNode.InnerText = doc_code;
                            node.AppendChild(doc_codeNode);

                            //Create brand Node
                            XmlElement brandNode = xdoc2.CreateElement("brand");
                            brandNode.InnerText = brand;
                            node.AppendChild(brandNode);

                            //Create units Node
                            XmlElement unitsNode = xdoc2.CreateElement("units");
                            unitsNode.InnerText = units;
                            node.AppendChild(unitsNode);

                            //Create count Node
                            XmlElement countNode = xdoc2.CreateElement("count");
                            countNode.InnerText = count;
                            node.AppendChild(countNode);

                            XmlElement poundNode = xdoc2.CreateElement("pound");
                            poundNode.InnerText = pound;
                            node.AppendChild(poundNode);

                            XmlElement commentNode = xdoc2.CreateElement("comment");
                            commentNode.InnerText = comment;
                            node.AppendChild(commentNode);

                            //Create reserve Node
                            XmlElement reserveNode = xdoc2.CreateElement("reserve");
                            reserveNode.InnerText = reserve;
                            node.AppendChild(reserveNode);

                            //Create guid Node
                            XmlElement guidNode = xdoc2.CreateElement("guid");
                            guidNode.InnerText = guid;
                            node.AppendChild(guidNode);

                            //Create parentGuid Node
                            XmlElement parentGuidNode = xdoc2.CreateElement("parentGuid");
                            parentGuidNode.InnerText = parentGuid;
                            node.AppendChild(parentGuidNode);

                            //Append Node
                            equips.AppendChild(node);
                            // Appending the element that is already attached moves it to the end,
                            // so a single dop_equips section remains.
                            tlfrNodes.AppendChild(equips);
                        }
                    }
                }

                // The file is saved once, with all the new entries.
                xdoc2.Save(Globals.project_path + "\\" + Globals.ProjectFileName);
            }
        }

        /// <summary>
        /// Runs on every close, including Escape and the cancel button, so the project file is
        /// rewritten even when no offer was drawn.
        /// </summary>
        private void FrmKP_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveDopEquip();
        }
        /// <summary>
        /// Applies the chosen rounding step to the direct children of the root named "Кабели и
        /// провода"; cable lines under cabinet roots keep their own setting. The tree is then
        /// refreshed so the counts are redrawn.
        /// </summary>
        private void cmbRoundCabel_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (SpecificationLine item in treeListView1.Objects)
            {
                if (item.EquipmentName == "Кабели и провода")
                    foreach (SpecificationLine CabelLine in item.Children)
                    {
                        CabelLine.Count_Round = cmbRoundCabel.SelectedItem.ToString();
                    }

            }
            List<SpecificationLine> ls = new List<SpecificationLine>();
            foreach (SpecificationLine item in treeListView1.Objects)
                ls.Add(item);
            data = ls;
            RefreshEquipmentTree();
        }
        /// <summary>
        /// The same for devices, applied to the children of the "Оборудование" and "Доп. продукция"
        /// roots; devices under cabinet roots are not touched.
        /// </summary>
        private void cmbRoundDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (SpecificationLine item in treeListView1.Objects)
            {
                if (item.EquipmentName == "Оборудование" || item.EquipmentName == "Доп. продукция")
                    foreach (SpecificationLine DeviceLine in item.Children)
                    {
                        DeviceLine.Count_Round = cmbRoundDevice.SelectedItem.ToString();
                    }
            }
            List<SpecificationLine> ls = new List<SpecificationLine>();
            foreach (SpecificationLine item in treeListView1.Objects)
                ls.Add(item);
            data = ls;
            RefreshEquipmentTree();
        }

        private void cmbRoundCabel_Leave(object sender, EventArgs e)
        {

        }

        private void cmbRoundDevice_Leave(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Builds the header row. It appends one row of height 8 and five columns with widths 5,
        /// 100, 25, 24 and 35 (189 in all). It then deletes the row and the column that were at
        /// index 0 before, and writes the five header captions into the remaining last row.
        /// </summary>
        internal static void AddOfferHeaderRow(ref Table tb)
        {
            tb.InsertRows(tb.Rows.Count, 8, 1);
            tb.InsertColumns(tb.Columns.Count, 5, 1);
            tb.InsertColumns(tb.Columns.Count, 100, 1);
            tb.InsertColumns(tb.Columns.Count, 25, 1);
            tb.InsertColumns(tb.Columns.Count, 24, 1);
            tb.InsertColumns(tb.Columns.Count, 35, 1);
            tb.DeleteColumns(0, 1);
            tb.DeleteRows(0, 1);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "№", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "Наименование изделия", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "Количество", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, "Цена", CellAlignment.MiddleCenter);
            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, "Сумма", CellAlignment.MiddleCenter);
        }
    }
}
