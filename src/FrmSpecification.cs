/*
 * Builds an equipment and cable specification from the project's drawings, lets the user edit it
 * as a tree, and writes it out as a table in the drawing or as a PDF, Excel or Word file. On show,
 * LoadSpecification walks Globals.DwgList, keeps the drawings picked by SearchList unless
 * SearchType is 2, and reads each one from its open document or from disk. ObjectHandler fills
 * SegmentList and DevicesInProject, and CabelMaker joins the segments into CabelList.
 * ReadSpecification then turns devices and cables into SpecificationLine nodes under
 * EquipmentTopNodes, and the three lists are cleared after every drawing. Toolbar, menu and key
 * handlers edit the tree, BtnExport_Click draws or exports it, and closing saves the extra
 * equipment.
 */
using System.Xml;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System;
using System.Collections.Generic;
using BrightIdeasSoftware;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Autodesk.AutoCAD.Windows;

namespace TelroVex
{
    public partial class FrmSpecification : Form
    {
        /// <summary>
        /// Page width that AddTableHeader uses to size its flexible columns; BtnExport_Click sets
        /// it to the chosen frame's MaxX. Because it is static, the last width picked carries over
        /// to later instances of this form, and 420 is used until a frame has been chosen.
        /// </summary>
        private static int wight = 420;
        /// <summary>
        /// Static flag that BtnExport_Click sets to true when the frame came from FrmFrame5 and to
        /// false for FrmFrame3. DrawSpecification reads it to decide how much of the sheet height,
        /// 50 or 65 units, is kept free of table rows on the first page.
        /// </summary>
        public static bool IsForm5 = false;
        public FrmSpecification()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs the whole load once the form is on screen. DoEvents first lets the empty window
        /// paint, because reading every drawing can take a while and blocks the UI thread until it
        /// ends.
        /// </summary>
        private void FrmSpecification_Shown(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            // Default rounding steps: index 1 selects "0.01" for cable lengths and index 0 selects
            // "1" for device counts. Setting SelectedIndex raises the SelectedIndexChanged
            // handlers, which only update lines already in the tree, and here they run before any
            // line has been loaded.
            cmbRoundCabel.SelectedIndex = 1;
            cmbRoundDevice.SelectedIndex = 0;
            Icon = Properties.Resources.favicon;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Enables the export button; the handler ignores its arguments, so null is passed
                // for both.
                CbAutoCAD_Click(null, null);
                // Load time is written to the AutoCAD command line as a TimeSpan string, for
                // example 00:00:03.2140000, so slow projects can be spotted.
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                LoadSpecification();
                stopWatch.Stop();
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(stopWatch.Elapsed.ToString());
                stopWatch.Reset();
            }
            finally
            {
                // Runs even when loading throws, so the tree is still expanded and the wait cursor
                // restored. Expanding everything also gives each nested line its own row, which
                // GetItemByGUID depends on because it searches rows rather than the model.
                treeListView1.ExpandAll();
                if (treeListView1.Items.Count > 0)
                {
                    treeListView1.IsSelected(treeListView1.Items[0]);
                }
                Cursor.Current = Cursors.Default;
            }

        }
        /// <summary>
        /// KeyPreview is set on the form, so these keys reach this handler before the focused
        /// control sees them. Escape closes this form and reopens FrmDocuments as a modeless
        /// dialog.
        /// </summary>
        private void FrmSpecification_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                FrmDocuments frm = new FrmDocuments();
                Application.ShowModelessDialog(frm);
            }
            else if (e.KeyCode == Keys.Insert)
            {
                // Insert and Delete act only while the tree has focus, so pressing them while
                // another control is active adds or deletes nothing.
                if (ActiveControl == treeListView1)
                {
                    BtnItemAdd_Click(null, null);
                }
            }
            // A separate if rather than an else-if; Escape and Insert never equal Delete, so at
            // most one branch runs for a key.
            if (e.KeyCode == Keys.Delete)
            {
                if (ActiveControl == treeListView1)
                {
                    BtnDelete_Click(null, null);
                }
            }
        }
        /// <summary>
        /// Builds the whole tree. Two root folders come first, each with a fresh GUID, a count of
        /// -1 and the folder flag: one for devices and one for cables. Cabinet roots and the
        /// extra-equipment folder are appended to EquipmentTopNodes later by ReadSpecification, so
        /// their place in the tree follows the order of the drawing scan.
        /// </summary>
        private void LoadSpecification()
        {
            // Snapshot of containers with their Handle, Type, OwnerHandle and Ugos, which
            // ReadSpecification and CabelMaker use to tell whether a device or cable sits inside a
            // cabinet or unit.
            EquipmentByContainer = UtilsContainer.GetEquipmentByContainer();
            string UGOGUID = Guid.NewGuid().ToString();
            var node_equip = new SpecificationLine("Оборудование", "", "", "", "", -1, "", "", "", "", UGOGUID, "", "", true, false);
            EquipmentTopNodes.Add(node_equip);
            string CabelGUID = Guid.NewGuid().ToString();
            var node_cabel = new SpecificationLine("Кабели и провода", "", "", "", "", -1, "", "", "", "", CabelGUID, "", "", true, false);
            EquipmentTopNodes.Add(node_cabel);
            // Roots are set now because FindEquipmentByCode, FindContainer and FindCabelByType
            // search treeListView1.Objects, not EquipmentTopNodes; without this first refresh they
            // would not see the two folders while the first drawing is read.
            RefreshEquipmentTree();
            var docxml = new XmlDocument();
            var docs = Application.DocumentManager;
            foreach (var dwg in Globals.DwgList)
            {
                // SearchType 2 takes every drawing. Any other value keeps a drawing only when some
                // SearchList record has a DwgID equal to its full path, project_path + "\Dwg\" +
                // file name. Example: with project_path P and file plan.dwg, a record with DwgID
                // P\Dwg\plan.dwg matches, while one holding just plan.dwg does not.
                bool flag = SearchType == 2;
                if (!flag)
                {
                    foreach (SearchResultRecord item in SearchList)
                    {
                        if (item.DwgID == Globals.project_path + "\\Dwg\\" + dwg)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                if (flag)
                {
                    // A drawing already open in the editor is read through its own live database,
                    // so edits not yet saved are included; any other drawing is read from disk
                    // into a temporary database.
                    Document docOpen = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + dwg);
                    if (docOpen == null)
                    {
                        Document doc1 = Application.DocumentManager.MdiActiveDocument;
                        using (doc1.LockDocument())
                        {

                            // Database(false, false) creates an empty database with no default
                            // objects, the form ReadDwgFile expects to fill. Nothing below writes
                            // to it, so the transaction is committed only to end it.
                            using (Database DB = new Database(false, false))
                            using (Transaction tr = DB.TransactionManager.StartTransaction())
                            {
                                bool dwgRead = false;
                                try
                                {
                                    // A missing file skips this drawing. The continue still passes
                                    // through the finally below, which clears the per-drawing
                                    // lists, and the using blocks dispose the transaction and the
                                    // database.
                                    if (!File.Exists(Globals.project_path + "\\Dwg\\" + dwg))
                                    {
                                        continue;
                                    }
                                    // FileShare.Read opens the file for reading while letting
                                    // others read it too; the last two arguments turn off
                                    // code-page conversion and give an empty password.
                                    DB.ReadDwgFile(Globals.project_path + "\\Dwg\\" + dwg, System.IO.FileShare.Read, false, "");
                                    dwgRead = true;
                                }
                                catch (System.Exception ex)
                                {
                                    // A read failure is reported on the command line and the
                                    // drawing is skipped, because dwgRead stays false and the
                                    // finally then only clears the lists.
                                    doc1.Editor.WriteMessage("error:" + ex.Message);
                                }
                                finally
                                {
                                    if (dwgRead)
                                    {
                                        // Order matters: ObjectHandler collects segments and
                                        // devices and ends by calling CabelMaker, which builds
                                        // CabelList, and ReadSpecification then reads CabelList.
                                        // Clearing the three lists afterwards keeps one drawing's
                                        // cables and devices out of the next drawing's counts.
                                        ObjectHandler(DB, tr, Globals.project_path + "\\Dwg\\" + dwg);
                                        ReadSpecification(Globals.project_path + "\\Dwg\\" + dwg, DB, tr, node_equip, node_cabel);
                                    }
                                    CabelList.Clear();
                                    SegmentList.Clear();
                                    DevicesInProject.Clear();
                                }
                                tr.Commit();
                            }
                        }
                    }
                    else
                    {
                        // The same sequence for a drawing already open in the editor, run under
                        // that document's own lock and transaction.
                        using (docOpen.LockDocument())
                        {
                            using (Transaction tr = docOpen.Database.TransactionManager.StartTransaction())
                            {
                                ObjectHandler(docOpen.Database, tr, Globals.project_path + "\\Dwg\\" + dwg);
                                ReadSpecification(Globals.project_path + "\\Dwg\\" + dwg, docOpen.Database, tr, node_equip,
                                    node_cabel);
                                CabelList.Clear();
                                SegmentList.Clear();
                                DevicesInProject.Clear();
                                tr.Commit();
                            }
                        }
                    }
                }
            }
            // Final Roots assignment, now with the getters that give the tree its depth: a line
            // can expand only when it has children, and its Children list is handed over as it is,
            // so later edits to those lists show after the next refresh.
            data = new List<SpecificationLine>();
            foreach (SpecificationLine ch in EquipmentTopNodes)
            {
                data.Add(ch);
            }
            this.treeListView1.CanExpandGetter = delegate (Object x)
            {
                return ((SpecificationLine)x).Children.Count > 0;
            };
            this.treeListView1.ChildrenGetter = delegate (Object x)
            {
                return ((SpecificationLine)x).Children;
            };
            treeListView1.Roots = data;
        }
        /// <summary>
        /// Turns one drawing's model space into tree lines in three passes: cabinets, then devices,
        /// then the cables CabelMaker built, and finally the saved extra equipment. Lines are
        /// matched by name or cable id within a container scope, so repeated devices and cable
        /// pieces add to the count of one line instead of adding rows.
        /// </summary>
        private void ReadSpecification(string DwgName, Database db, Transaction tr,
            SpecificationLine NodeEquipment, SpecificationLine NodeCabels)
        {

            // Drawing ratio as a double; for example DrawingRatioFrom 1 and DrawingRatioTo 2 give
            // 0.5. The cast keeps the division fractional, and the result converts drawn cable
            // lengths into the metre counts in the cable pass below.
            var Params = XmlUtils.GetDwgParams(Path.GetFileName(DwgName));
            double RationScale = (double)Params.DrawingRatioFrom / Params.DrawingRatioTo;
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased)
            {
                return;
            }

            // Make sure it is not erased
            BlockTableRecord btcp = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForRead) as BlockTableRecord;
            if (btcp == null || btcp.IsErased)
            {
                return;
            }
            // First pass: cabinets. An entity with Globals.KeyContainer xdata is matched to its
            // EquipmentByContainer entry through the decimal text of its handle, which is how
            // handles are stored in those records. Only model space is scanned.
            foreach (ObjectId Idbr in btcp)
            {
                DBObject obj = tr.GetObject(Idbr, OpenMode.ForRead);

                if (obj == null || obj.IsErased)
                {
                    continue;
                }
                var datarecord = obj.GetXDataForApplication(Globals.KeyContainer);

                if (datarecord != null)
                {
                    EquipmentByContainer Equipment = EquipmentByContainer.Find(
                        delegate (EquipmentByContainer Item)
                        {
                            return Item.Handle == obj.Handle.Value.ToString();
                        });

                    // Only cabinet containers get a root of their own. The cabinet's owning unit,
                    // found in Globals.UnitList through OwnerHandle, must exist in this drawing
                    // and pass the search filter; otherwise flag stays false, no root is made, and
                    // devices assigned to that cabinet later find no container node.
                    if (Equipment != null && Equipment.Type == "cabinet")
                    {
                        bool flag = false;
                        UnitRecord UnitRec = Globals.UnitList.Find(delegate (UnitRecord Item)
                        {

                            return Item.Handle == Equipment.OwnerHandle;
                        });

                        if (UnitRec != null)
                        {
                            ObjectId objid = BaseUtils.GetObjectIDByHandle(db, UnitRec.Handle);

                            if (objid != ObjectId.Null)
                            {
                                var objUnit = tr.GetObject(objid, OpenMode.ForRead);

                                if (objUnit != null && !objUnit.IsErased)
                                {
                                    flag = RepUgo.IsSearchObject(db, tr, objUnit, DwgName, Globals.KeyUGO, SearchType, SearchList);
                                }


                                if (flag)
                                {
                                    SpecificationLine Node = null;
                                    string UnitGUID = Guid.NewGuid().ToString();
                                    // The root's ColumnTag holds the container handle, which
                                    // FindContainer and the scope tests in FindEquipmentByCode and
                                    // FindCabelByType match on. Its first child is the unit
                                    // itself, read from UnitRec.XmlContent and counted as one
                                    // piece.
                                    Node = new SpecificationLine("Шкаф монтажный " + Equipment.PositName, "", "", "", "", -1, "", "", "", Equipment.Handle, UnitGUID, "", "", true, false);
                                    EquipmentTopNodes.Add(Node);
                                    docxml.LoadXml(UnitRec.XmlContent);
                                    XmlNode root1 = docxml.DocumentElement;
                                    string name1 = XmlUtils.GetAttributValue(root1, "name", "");
                                    string tag1 = XmlUtils.GetAttributValue(root1, "tag", "");
                                    string id1 = XmlUtils.GetAttributValue(root1, "id", "");
                                    string brand1 = XmlUtils.GetAttributValue(root1, "brand", "");
                                    string units1 = XmlUtils.GetAttributValue(root1, "units", "");
                                    string doc_code1 = XmlUtils.GetAttributValue(root1, "doc_code", "");
                                    string acronym1 = XmlUtils.GetAttributValue(root1, "acronym", "");
                                    Node.Children.Add(new SpecificationLine(name1, tag1, doc_code1, brand1, "шт.", 1, "",
                                        "", "", "", Guid.NewGuid().ToString(), UnitGUID, acronym1, false, false));
                                }
                            }
                        }
                    }
                }
            }

            // Cabinet roots are published before the device pass so that FindContainer can find
            // them.
            RefreshEquipmentTree();
            // Second pass: entities whose extension dictionary holds a Globals.KeyUGO record.
            foreach (ObjectId Idbr in btcp)
            {
                DBObject obj = tr.GetObject(Idbr, OpenMode.ForRead);

                if (obj == null || obj.IsErased)
                {
                    continue;
                }
                ObjectId id_extDict = obj.ExtensionDictionary;
                if (id_extDict != ObjectId.Null)
                {
                    DBDictionary ExtDict = (DBDictionary)tr.GetObject(id_extDict, OpenMode.ForRead);
                    if (ExtDict == null || ExtDict.IsErased)
                    {
                        continue;
                    }
                    string ContainerHandle = "";
                    ResultBuffer OwnerBuf;
                    bool flagInCabinet = false;
                    bool flagHasUnitGUID = false;
                    if (ExtDict != null) if (ExtDict.Contains(Globals.KeyUGO))
                        {
                            OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);

                            if (OwnerBuf != null)
                            {
                                // Takes the first container whose Ugos holds this entity's handle.
                                // A cabinet sets flagInCabinet; a unit sets flagHasUnitGUID, and
                                // devices in a unit are later listed with the general equipment
                                // because their ContainerHandle is cleared.
                                foreach (EquipmentByContainer Item in EquipmentByContainer)
                                {
                                    string ID = Idbr.Handle.Value.ToString();
                                    if (Item.Ugos.IndexOf(ID) >= 0)
                                    {
                                        ContainerHandle = Item.Handle;
                                        if (Item.Type == "cabinet")
                                        {
                                            flagInCabinet = true;
                                        }
                                        if (Item.Type == "unit")
                                        {
                                            flagHasUnitGUID = true;
                                            break;
                                        }

                                        break;
                                    }
                                }

                                // A device is included when it matches the search itself or,
                                // failing that, when the unit owning its container matches. So
                                // choosing a cabinet's unit in the search brings in everything
                                // placed in that cabinet.
                                bool flag = RepUgo.IsSearchObject(db, tr, obj, DwgName, Globals.KeyUGO, SearchType, SearchList);

                                if (!flag && ContainerHandle != "")
                                {
                                    ContainerRecord Container = Globals.ContainerList.Find(delegate (ContainerRecord Item)
                                    {
                                        return Item.Handle == ContainerHandle;
                                    });

                                    if (Container != null)
                                    {
                                        UnitRecord UnitRec = Globals.UnitList.Find(delegate (UnitRecord Item)
                                        {
                                            return Item.Handle == Container.OwnerHandle;
                                        });

                                        if (UnitRec != null)
                                        {
                                            ObjectId objid = BaseUtils.GetObjectIDByHandle(db, UnitRec.Handle);

                                            if (objid != ObjectId.Null)
                                            {
                                                var objUnit = tr.GetObject(objid, OpenMode.ForRead);

                                                if (objUnit != null && !objUnit.IsErased)
                                                {
                                                    flag = RepUgo.IsSearchObject(db, tr, objUnit, DwgName, Globals.KeyUGO, SearchType, SearchList);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The first value of the KeyUGO xrecord is an XML string whose
                                // root attributes fill the line's columns; units are always "шт.".
                                // The docxml field is reused and overwritten for each device.
                                if (flag)
                                {
                                    var values = OwnerBuf.AsArray();
                                    string buf_value0 = values[0].Value.ToString();
                                    docxml.LoadXml(buf_value0);
                                    XmlNode root = docxml.DocumentElement;
                                    string name = XmlUtils.GetAttributValue(root, "name", "");
                                    string tag = XmlUtils.GetAttributValue(root, "tag", "");
                                    string id = XmlUtils.GetAttributValue(root, "id", "");
                                    string brand = XmlUtils.GetAttributValue(root, "brand", "");
                                    string doc_code = XmlUtils.GetAttributValue(root, "doc_code", "");
                                    string acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                                    string units = "шт.";
                                    SpecificationLine node;
                                    // Devices in a unit container lose their container scope here
                                    // and fall into the general equipment folder, since
                                    // flagInCabinet is false for them.
                                    if (flagHasUnitGUID)
                                    {
                                        ContainerHandle = "";
                                    }
                                    // A device with no catalog id is left out of the
                                    // specification.
                                    if (id != "")
                                    {
                                        // An existing line with the same name in the same
                                        // container scope has its count raised by one. Otherwise a
                                        // new line with count 1 and reserve Globals.UgoReserve is
                                        // added: to the devices folder when the device is not in a
                                        // container, or else to the cabinet root found by
                                        // ContainerHandle. When no such root exists the device is
                                        // not listed.
                                        node = FindEquipmentByCode(name, ContainerHandle);
                                        if (node == null)
                                        {
                                            if (ContainerHandle == "" && !flagInCabinet)
                                            {
                                                NodeEquipment.Children.Add(new SpecificationLine(name, tag, doc_code, brand, units, 1, "",
                                                        "", Globals.UgoReserve.ToString(), "", Guid.NewGuid().ToString(), NodeEquipment.GUID, acronym, false, false));
                                            }
                                            else
                                            {
                                                var matched_node = FindContainer(ContainerHandle);
                                                if (matched_node != null)
                                                {
                                                    matched_node.Children.Add(new SpecificationLine(name, tag, doc_code, brand, units, 1, "",
                                                        "", Globals.UgoReserve.ToString(), "", Guid.NewGuid().ToString(), matched_node.GUID, acronym, false, false));

                                                }
                                            }
                                            RefreshEquipmentTree();
                                        }
                                        else
                                        {
                                            // Acronyms are kept as a comma-separated set: with
                                            // Acronym "SD1", a second device "SD2" gives
                                            // "SD1,SD2", and a further "SD1" leaves it unchanged.
                                            // An empty acronym is never appended.
                                            double cnt = node.count_number;
                                            node.count_number = cnt + 1;
                                            string acr = node.Acronym;
                                            string[] array = acr.Split(',');
                                            if (acronym != "" && !array.Contains(acronym))
                                            {
                                                node.Acronym = node.Acronym + "," + acronym;
                                            }
                                        }

                                    }

                                }
                            }
                        }
                }
            }
            // Third pass: cables. A null ContainerHandle becomes "" so the scope tests in
            // FindCabelByType work. Port is the position_name of the settings' port_type named
            // after the cable's LineType, quoted through XPathLiteral; the lookup result is
            // dereferenced directly, so a LineType with no port_type entry raises an exception out
            // of the load.
            foreach (var cabel in CabelList)
            {
                if (cabel.ContainerHandle == null)
                {
                    cabel.ContainerHandle = "";
                }
                string Port = Globals.xmlSettings.SelectSingleNode("//port_type[@name=" + XPathLiteral(cabel.LineType) + "]").Attributes["position_name"].Value;
                // Cable lines use the cable id as ColumnTag, units "м", a starting count of 0,
                // reserve Globals.CabelReserve and the port name as their first acronym. A cable
                // whose container has no root node gets no line.
                if (cabel.Cabel_ID != null)
                {
                    var node = FindCabelByType(cabel.Cabel_ID, cabel.ContainerHandle);

                    if (node == null)
                    {
                        if (cabel.ContainerHandle == "")
                        {
                            string units = "м";
                            node = new SpecificationLine(cabel.CabelFullName, cabel.Doc_code, "", cabel.Brand, units, 0, "", "", Globals.CabelReserve.ToString(), cabel.Cabel_ID
                                , Guid.NewGuid().ToString(), NodeCabels.GUID, Port, false, true);
                            NodeCabels.Children.Add(node);
                        }
                        else
                        {
                            var matched_node = FindContainer(cabel.ContainerHandle);
                            if (matched_node != null)
                            {
                                string units = "м";
                                node = new SpecificationLine(cabel.CabelFullName, cabel.Doc_code, "", cabel.Brand, units, 0, "", "", Globals.CabelReserve.ToString(), cabel.Cabel_ID
                                    , Guid.NewGuid().ToString(), matched_node.GUID, Port, false, true);
                                matched_node.Children.Add(node);
                            }
                        }
                        RefreshEquipmentTree();
                    }
                    if (node != null)
                    {
                        // A cable that is not in a container counts only when both of its ends
                        // reached a device. Cabel_Length is in drawing units and is divided by
                        // 1000 * RationScale, so 12345 units at ratio 1 add 12.345. Count is then
                        // reset from its own parsed value rounded up to three decimals, so 12.3451
                        // becomes 12.346.
                        if (cabel.ContainerHandle == "" || cabel.ContainerHandle == null)
                        {
                            if (cabel.startUgo != null && cabel.endUgo != null)
                            {
                                node.count_number = node.count_number + cabel.Cabel_Length / (1000 * RationScale);
                                node.Count = (Math.Ceiling(LineUtils.StringToDouble(node.Count) * 1000.0) / 1000).ToString();
                                string acr = node.Acronym;
                                if (Port != "" && !acr.Split(',').Contains(Port))
                                {
                                    node.Acronym = node.Acronym + "," + Port;
                                }
                            }
                        }
                        // A cable inside a container adds a fixed 500 * RationScale / 1000,
                        // whatever its drawn length: 0.5 at ratio 1, 0.25 at ratio 1/2, once per
                        // cable. Its port name joins the acronyms the same way.
                        if (cabel.ContainerHandle != "" && cabel.ContainerHandle != null)
                        {
                            node.count_number = node.count_number + 500 * RationScale / 1000;
                            node.Count = (Math.Ceiling(LineUtils.StringToDouble(node.Count) * 1000.0) / 1000).ToString();
                            string acr = node.Acronym;
                            if (Port != "" && !acr.Split(',').Contains(Port))
                            {
                                node.Acronym = node.Acronym + "," + Port;
                            }
                        }
                    }
                }
            }

            #region dop_equip

            // Extra equipment saved with the project is attached under a root named "Доп.
            // продукция", created the first time and found by name after that. The
            // SpecificationLine objects of Globals.DopEquipList go into the tree themselves with a
            // new GUID and ParentGUID, so cell edits change the same objects SaveDopEquip writes.
            // This block runs once per drawing read, and the name check stops later drawings from
            // adding the items again.
            if (Globals.DopEquipList != null && Globals.DopEquipList.Count > 0)
            {
                foreach (SpecificationLine item in Globals.DopEquipList)
                {
                    string EquipmentName = item.EquipmentName;
                    string Tag = item.Tag;
                    string doc_code = item.doc_code;
                    string Brand = item.Brand;
                    string Units = item.Units;
                    double Count = item.count_number;
                    string Pound = item.Pound;
                    string Comment = item.Comment;
                    string Reserve = item.Reserve;
                    string ColumnTag = item.ColumnTag;
                    string GUID = item.GUID;
                    string ParentGUID = item.ParentGUID;
                    bool flag = false;
                    SpecificationLine node = null;
                    // The folder is looked up by name among treeListView1.Objects, which is why it
                    // is refreshed into the tree right after being created.
                    foreach (var obj in treeListView1.Objects)
                    {
                        var line = obj as SpecificationLine;
                        if (line.EquipmentName == "Доп. продукция")
                        {
                            flag = true;
                            node = line;
                            break;
                        }
                    }
                    if (flag)
                    {
                        if (node != null)
                        {
                            SpecificationLine new_ParentNode = null;
                            //проверяем выделенную строку и. ежели она папка - то закладываем в нее
                            SpecificationLine selected_Folder = GetItemByGUID(node.GUID);
                            if (!selected_Folder.IsFolder)// если не папка
                            {
                                //ищем родителя
                                selected_Folder = GetItemByGUID(node.ParentGUID);
                            }
                            //добавляем элемент в найденную папку
                            if (selected_Folder != null)
                            {
                                string uGUID = Guid.NewGuid().ToString();
                                item.GUID = uGUID;
                                item.ParentGUID = selected_Folder.GUID;
                                new_ParentNode = item;
                                //проверка существующих
                                List<string> ExistingNames = new List<string>();
                                foreach (SpecificationLine ch in selected_Folder.Children)
                                {
                                    ExistingNames.Add(ch.EquipmentName);
                                }
                                if (!ExistingNames.Contains(new_ParentNode.EquipmentName))
                                {
                                    {
                                        selected_Folder.Children.Add(new_ParentNode);
                                    }
                                }
                            }
                            RefreshEquipmentTree();
                            //выделяем и раскрываем папку
                            if (new_ParentNode != null)
                            {
                                if (new_ParentNode.ParentGUID != "")
                                {
                                    selected_Folder = GetItemByGUID(new_ParentNode.ParentGUID);
                                    if (selected_Folder != null)
                                    {
                                        treeListView1.Expand(selected_Folder);
                                    }
                                }
                                treeListView1.SelectedObject = new_ParentNode;
                            }
                        }
                    }
                    else
                    {
                        //Создаем папку Допы
                        SpecificationLine AdditionNode = null;
                        // First item: create the folder as a new root with count -1 and the folder
                        // flag, refresh so it gets a row, and select it before the item is added.
                        string Folder_add_GUID = Guid.NewGuid().ToString();
                        AdditionNode = new SpecificationLine("Доп. продукция", "", "", "", "", -1, "", "", "", "", Folder_add_GUID, "", "", true, false);
                        EquipmentTopNodes.Add(AdditionNode);
                        RefreshEquipmentTree();
                        if (AdditionNode != null)
                        {
                            if (AdditionNode.ParentGUID != "")
                            {
                                SpecificationLine parent_Folder = GetItemByGUID(AdditionNode.ParentGUID);
                                if (parent_Folder != null)
                                {
                                    treeListView1.Expand(parent_Folder);
                                }
                            }
                            treeListView1.SelectedObject = AdditionNode;
                        }

                        SpecificationLine new_ParentNode = null;
                        //проверяем выделенную строку и. ежели она папка - то закладываем в нее
                        SpecificationLine selected_Folder = GetItemByGUID(AdditionNode.GUID);
                        if (!selected_Folder.IsFolder)// если не папка
                        {
                            //ищем родителя
                            selected_Folder = GetItemByGUID(node.ParentGUID);
                        }

                        //добавляем доп продукцию в новую папку  
                        if (selected_Folder != null)
                        {
                            string uGUID = Guid.NewGuid().ToString();
                            item.GUID = uGUID;
                            item.ParentGUID = selected_Folder.GUID;
                            new_ParentNode = item;
                            //проверка существующих
                            List<string> ExistingNames = new List<string>();
                            foreach (SpecificationLine ch in selected_Folder.Children)
                            {
                                ExistingNames.Add(ch.EquipmentName);
                            }
                            if (!ExistingNames.Contains(new_ParentNode.EquipmentName))
                            {
                                selected_Folder.Children.Add(new_ParentNode);
                            }
                        }
                        RefreshEquipmentTree();
                        //выделяем и раскрываем папку
                        if (new_ParentNode != null)
                        {
                            if (new_ParentNode.ParentGUID != "")
                            {
                                selected_Folder = GetItemByGUID(new_ParentNode.ParentGUID);
                                if (selected_Folder != null)
                                {
                                    treeListView1.Expand(selected_Folder);
                                }
                            }
                            treeListView1.SelectedObject = new_ParentNode;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Обработка элементов чертежа
        /// </summary>
        public void ObjectHandler(Database db, Transaction tr, string DwgName)
        {
            // Collects one drawing's raw data for CabelMaker. Each model-space Line with KeyCabel
            // data becomes a Segment in SegmentList, and each block reference with device, unit,
            // box, riser or break data becomes a UGO in DevicesInProject. Both kinds must pass
            // RepUgo.IsSearchObject; other entity types that carry cable data are not collected.
            string DwgID = BaseUtils.GetDwgID(DwgName);
            var docxml = new XmlDocument();
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased)
            {
                return;
            }

            // Make sure it is not erased
            BlockTableRecord btcp = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForRead) as BlockTableRecord;
            if (btcp == null || btcp.IsErased)
            {
                return;
            }
            // Only model space is scanned; entities in paper space layouts are not collected.
            foreach (ObjectId Idbr in btcp)
            {
                DBObject obj = tr.GetObject(Idbr, OpenMode.ForRead);

                if (obj == null || obj.IsErased)
                {
                    continue;
                }
                // Cable and device data live in xrecords of the extension dictionary, so entities
                // without one are skipped.
                ObjectId id_extDict = obj.ExtensionDictionary;
                if (id_extDict != ObjectId.Null)
                {
                    DBDictionary ExtDict = (DBDictionary)tr.GetObject(id_extDict, OpenMode.ForRead);
                    if (ExtDict == null || ExtDict.IsErased)
                    {
                        continue;
                    }

                    if (ExtDict.Contains(Globals.KeyCabel))
                    {
                        // Cable entities outside the search are dropped before any of their data
                        // is parsed.
                        if (!RepUgo.IsSearchObject(db, tr, obj, DwgName, Globals.KeyCabel, SearchType, SearchList))
                        {
                            continue;
                        }

                        ResultBuffer OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                        if (OwnerBuf != null)
                        {
                            var values = OwnerBuf.AsArray();
                            string buf_value0 = values[0].Value.ToString();
                            docxml.LoadXml(buf_value0);
                            XmlNode root = docxml.DocumentElement;
                            // Only straight Line entities become segments. The type and line_name
                            // attributes are read through the indexer, so a record without them
                            // throws, while the other values fall back to empty strings through
                            // GetAttributValue.
                            if (obj is Line line)
                            {
                                Segment item = new Segment();
                                item.startPoint = line.StartPoint;
                                item.endPoint = line.EndPoint;
                                item.SegmentID = line.Id;
                                item.SegmentHandle = line.Handle;
                                item.LineType = root.Attributes["type"].Value;
                                item.LineName = root.Attributes["line_name"].Value;
                                item.DwgID = DwgID;
                                item.Layer = line.Layer;
                                item.Length = line.Length;
                                string LineTypeVisual = XmlUtils.GetAttributValue(root, "type", "");
                                string doc_code = XmlUtils.GetAttributValue(root, "doc_code", "");
                                string id = XmlUtils.GetAttributValue(root, "id", "");
                                {
                                    // An empty id is stored as "0". The cable catalog
                                    // Globals.xmlEquipment is searched by that id for code and
                                    // brand, which stay empty when no cable element matches;
                                    // CabelFullName comes from XmlUtils.GetFullCabelName for the
                                    // same id.
                                    if (id == "")
                                    {
                                        id = "0";
                                    }
                                    item.Cabel_ID = id;
                                    //ищем в айтомс
                                    XmlNode cable_data = Globals.xmlEquipment.SelectSingleNode("//cable[@id=" + XPathLiteral(id) + "]");
                                    if (cable_data != null)
                                    {
                                        item.Doc_code = XmlUtils.GetAttributValue(cable_data, "code", "");
                                        item.Brand = XmlUtils.GetAttributValue(cable_data, "brand", "");
                                    }
                                    else
                                    {
                                        item.Doc_code = "";
                                        item.Brand = "";
                                    }
                                }

                                string CabelFullName = XmlUtils.GetFullCabelName(id);
                                item.CabelFullName = CabelFullName;
                                item.LineTypeVisual = LineTypeVisual;
                                SegmentList.Add(item);
                            }
                        }
                    }

                    // Defaults for a device: heights "0", break length "0", position number
                    // int.MaxValue when none is given, and empty handles. Only the handle matching
                    // the record read below is filled, which is how CabelMaker, SetBoxesHeight,
                    // CountDiferences and SamePorts later tell a unit, box, riser or break from a
                    // plain device.
                    string Handle = "";
                    string name = "";
                    string path = "";
                    string acronym = "";
                    string position_type = "";
                    string parent_handle = "";
                    int position_number = int.MaxValue;
                    string master_types = "";
                    string mounting_height = "0";
                    string cabling_height = "0";
                    string break_length = "0";
                    string UnitHandle = "";
                    string RiserHandle = "";
                    string BoxHandle = "";
                    string BreakHandle = "";

                    // Keys are checked in a fixed priority, KeyUGO first and then KeyUnit, KeyBox,
                    // KeyRiser and KeyBreak, and only the first one present is read. The search
                    // test always uses KeyUGO, whichever key matched.
                    if (obj is BlockReference && ((ExtDict.Contains(Globals.KeyUGO)
                        || ExtDict.Contains(Globals.KeyUnit)
                        || ExtDict.Contains(Globals.KeyBox)
                        || ExtDict.Contains(Globals.KeyRiser)
                        || ExtDict.Contains(Globals.KeyBreak))))
                    {
                        if (!RepUgo.IsSearchObject(db, tr, obj, DwgName, Globals.KeyUGO, SearchType, SearchList))
                        {
                            continue;
                        }
                        UGO item = new UGO();
                        if (ExtDict.Contains(Globals.KeyUGO))
                        {
                            ResultBuffer OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                            if (OwnerBuf != null)
                            {
                                var values = OwnerBuf.AsArray();
                                string buf_value0 = values[0].Value.ToString();
                                docxml.LoadXml(buf_value0);
                                XmlNode root = docxml.DocumentElement;
                                // Handle is filled for plain devices, risers and breaks only;
                                // units and boxes keep Handle empty and store their handle in
                                // UnitHandle or BoxHandle instead. CabelMaker's container lookup
                                // reads Handle.
                                Handle = obj.Handle.Value.ToString();
                                parent_handle = XmlUtils.GetAttributValue(root, "parent_handle", "");
                                string category = XmlUtils.GetAttributValue(root, "category", "");
                                acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                                name = XmlUtils.GetAttributValue(root, "position_name", "");
                                string position_number_string = XmlUtils.GetAttributValue(root, "position_number", "");
                                position_type = XmlUtils.GetAttributValue(root, "position_type", "");
                                string address_count = XmlUtils.GetAttributValue(root, "address_count", "");
                                mounting_height = XmlUtils.GetAttributValue(root, "mounting_height", "");
                                cabling_height = XmlUtils.GetAttributValue(root, "cabling_height", "");
                                path = XmlUtils.GetAttributValue(root, "path", "");
                                if (position_number_string != "")
                                {
                                    // int.Parse throws on a position number that is not an
                                    // integer; an empty value keeps int.MaxValue.
                                    position_number = int.Parse(position_number_string);
                                }
                                master_types = BaseUtils.Find_Master_Types(root);
                            }
                        }
                        else if (ExtDict.Contains(Globals.KeyUnit))
                        {
                            // Only units of type cabinet take their name, acronym, number and path
                            // from the xrecord, but every unit gets its UnitHandle set.
                            ResultBuffer OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUnit);
                            var values = OwnerBuf.AsArray();
                            string buf_value0 = values[0].Value.ToString();
                            docxml.LoadXml(buf_value0);
                            XmlNode root = docxml.DocumentElement;
                            string type = XmlUtils.GetAttributValue(root, "type", "");
                            if (type == "cabinet")
                            {
                                acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                                name = XmlUtils.GetAttributValue(root, "position_name", "");
                                string position_number_string = XmlUtils.GetAttributValue(root, "position_number", "");
                                if (position_number_string != "")
                                {
                                    position_number = int.Parse(position_number_string);
                                }
                                path = XmlUtils.GetAttributValue(root, "path", "");
                            }

                            UnitHandle = obj.Handle.Value.ToString();
                        }
                        else if (ExtDict.Contains(Globals.KeyBox))
                        {
                            // For boxes the two heights come from attributes, while acronym, name
                            // and position number come from child elements.
                            ResultBuffer OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBox);
                            var values = OwnerBuf.AsArray();
                            string buf_value0 = values[0].Value.ToString();
                            docxml.LoadXml(buf_value0);
                            XmlNode root = docxml.DocumentElement;
                            if (XmlUtils.GetAttributValue(root, "cabling_height", "") != null)
                            {
                                cabling_height = XmlUtils.GetAttributValue(root, "cabling_height", "");
                            }
                            else
                            {
                                cabling_height = "";
                            }
                            if (XmlUtils.GetAttributValue(root, "mounting_height", "") != null)
                            {
                                mounting_height = XmlUtils.GetAttributValue(root, "mounting_height", "");
                            }
                            else
                            {
                                mounting_height = "";
                            }
                            acronym = XmlUtils.GetChildNodeValue(root, "acronym", "");
                            name = XmlUtils.GetChildNodeValue(root, "position_name", "");
                            string position_number_string = XmlUtils.GetChildNodeValue(root, "position_number", "");
                            if (position_number_string != "")
                            {
                                position_number = int.Parse(position_number_string);
                            }
                            BoxHandle = obj.Handle.Value.ToString();
                        }

                        else if (ExtDict.Contains(Globals.KeyRiser))
                        {
                            // Risers and breaks take their name and acronym from Globals.RiserList
                            // or Globals.BreakList by handle, not from the xrecord; a break also
                            // supplies break_length, which CountDiferences adds to cable length.
                            // When no record is found the defaults stay.
                            Handle = obj.Handle.Value.ToString();
                            var DB_Riser = Globals.RiserList.Find(delegate (RiserRecord Item)
                            {
                                return Item.Handle == Handle;
                            });

                            if (DB_Riser != null)
                            {
                                acronym = DB_Riser.Acronym;
                                name = DB_Riser.RiserName;
                            }
                            RiserHandle = Handle;
                        }
                        else if (ExtDict.Contains(Globals.KeyBreak))
                        {
                            Handle = obj.Handle.Value.ToString();
                            var DB_Break = Globals.BreakList.Find(delegate (BreakRecord Item)
                            {
                                return Item.Handle == Handle;
                            });

                            if (DB_Break != null)
                            {
                                acronym = DB_Break.Acronym;
                                name = DB_Break.BreakName;
                                break_length = DB_Break.BreakLength;
                            }
                            BreakHandle = Handle;
                        }
                        item.Handle = Handle;
                        item.ID = Idbr;
                        // The block insertion point; GetNearestDevice measures cable ends against
                        // it.
                        item.Position = (obj as BlockReference).Position;
                        item.Name = name;
                        item.Acronym = acronym;
                        item.PositType = position_type;
                        item.PositNumber = position_number;
                        item.ParentHandle = parent_handle;
                        item.master_types = master_types;
                        item.mounting_height = mounting_height;
                        item.cabling_height = cabling_height;
                        item.break_length = break_length;
                        item.RiserHandle = RiserHandle;
                        item.UnitHandle = UnitHandle;
                        item.BoxHandle = BoxHandle;
                        item.BreakHandle = BreakHandle;
                        item.break_length = break_length;
                        item.Path = path;

                        DevicesInProject.Add(item);
                    }
                }
            }

            // Builds CabelList from what was collected; only the early returns above, for a
            // missing block table or model space, skip it.
            CabelMaker(db, tr, DwgName);
        }

        /// <summary>
        /// Joins segments into cables. It takes the first remaining segment as a seed, walks back
        /// from its start point and forward from its end point through touching segments, and
        /// consumes every segment it passes. A walk stops at a device whose ports accept the line
        /// name, or when no segment continues the chain. The result is one Cabel per chain with its
        /// summed length and end devices; SetBoxesHeight and CountDiferences then adjust heights
        /// and extra lengths.
        /// </summary>
        public void CabelMaker(Database db, Transaction tr, string DwgName)
        {

            // Scale sets the radius used to look for a device at a cable end, and RationScale is
            // passed on to CountDiferences.
            var Params = XmlUtils.GetDwgParams(DwgName);
            double Scale = Params.Scale;
            double RationScale = (double)Params.DrawingRatioFrom / Params.DrawingRatioTo;
            Cabel edited_item = null;
            // The loop ends because each walk step removes a segment from SegmentList, including
            // the seed on the first backward step.
            while (SegmentList.Count > 0)
            {
                int LinesNearingLimit = 0;
                Segment SelectedLine = SegmentList[0];
                bool foundStart = false;
                bool foundEnd = false;
                UGO startUGO = new UGO();
                UGO endUGO = new UGO();

                edited_item = new Cabel();

                Segment lineForCycle = SelectedLine;

                // Backward walk from the seed's start point. The radius passed is Scale * 0.05,
                // which GetNearestDevice multiplies by 3, so Scale 100 searches within 15 drawing
                // units.
                while (!foundStart)
                {
                    var ugoshka = GetNearestDevice(lineForCycle.startPoint, Scale * 0.05);
                    if (ugoshka != null)
                    {
                        // A nearby device ends the walk only if SamePorts accepts this line name
                        // at the start. Otherwise the walk goes on, but the next segment must then
                        // share the line name, drawing and layer, so a line passing a device does
                        // not jump onto another line there.
                        if (SamePorts(ugoshka, tr, lineForCycle.LineName, "start"))
                        {
                            foundStart = true;
                            startUGO = ugoshka;
                            edited_item.startUgo = ugoshka;
                            edited_item.startPoint = lineForCycle.startPoint;
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            SegmentList.Remove(lineForCycle);

                        }
                        else
                        {
                            Segment NextLineStart =
                                SegmentList.Find(delegate (Segment item)
                                {
                                    // A neighbour is any other segment with an end point equal to
                                    // the current segment's start point.
                                    if (lineForCycle.startPoint == item.endPoint || lineForCycle.startPoint == item.startPoint)
                                    {
                                        if (item.SegmentHandle != lineForCycle.SegmentHandle && item.LineName == lineForCycle.LineName
                                        && item.DwgID == lineForCycle.DwgID && item.Layer == lineForCycle.Layer)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                            if (NextLineStart != null)
                            {
                                // A neighbour touching by its own start is reversed with SwapEnds,
                                // so its end meets the current start and the next step again looks
                                // from its start, keeping one walk direction.
                                if (NextLineStart.startPoint == lineForCycle.startPoint)
                                {
                                    NextLineStart.SwapEnds();
                                }
                                edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                                SegmentList.Remove(lineForCycle);
                                lineForCycle = NextLineStart;
                            }
                            else
                            {
                                edited_item.startPoint = lineForCycle.startPoint;
                                edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                                foundStart = true;
                                SegmentList.Remove(lineForCycle);
                            }
                        }
                    }
                    else
                    {
                        // With no device near this point, any touching segment continues the
                        // chain, with no line name, drawing or layer condition.
                        Segment NextLineStart =
                        SegmentList.Find(delegate (Segment item)
                        {
                            if (lineForCycle.startPoint == item.endPoint || lineForCycle.startPoint == item.startPoint)
                            {
                                if (item.SegmentHandle != lineForCycle.SegmentHandle)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        });
                        if (NextLineStart != null)
                        {
                            if (NextLineStart.startPoint == lineForCycle.startPoint)
                            {
                                NextLineStart.SwapEnds();
                            }
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            SegmentList.Remove(lineForCycle);
                            lineForCycle = NextLineStart;
                        }
                        else
                        {
                            // Dead end: the cable's start point is where the chain stops, and no
                            // start device is set.
                            edited_item.startPoint = lineForCycle.startPoint;
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            foundStart = true;
                            SegmentList.Remove(lineForCycle);
                        }
                    }
                    // Counts walk steps; the seed is counted in both walks.
                    LinesNearingLimit = LinesNearingLimit + 1;
                }

                // Forward walk from the seed again, mirroring the backward one with SamePorts
                // checked at "end". The seed's length is added a second time here and taken off
                // later.
                lineForCycle = SelectedLine;
                while (!foundEnd)
                {
                    var ugoshka = GetNearestDevice(lineForCycle.endPoint, Scale * 0.05);
                    if (ugoshka != null)
                    {
                        if (SamePorts(ugoshka, tr, lineForCycle.LineName, "end"))
                        {
                            foundEnd = true;
                            endUGO = ugoshka;
                            edited_item.endUgo = ugoshka;
                            edited_item.endPoint = lineForCycle.endPoint;
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            SegmentList.Remove(lineForCycle);
                        }
                        else
                        {
                            Segment NextLineEnd =
                                SegmentList.Find(delegate (Segment item)
                                {
                                    if (lineForCycle.endPoint == item.startPoint || lineForCycle.endPoint == item.endPoint)
                                    {
                                        if (item.SegmentHandle != lineForCycle.SegmentHandle && item.LineName == lineForCycle.LineName
                                        && item.DwgID == lineForCycle.DwgID && item.Layer == lineForCycle.Layer)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                            if (NextLineEnd != null)
                            {
                                // Here a neighbour touching by its own end is reversed, so its
                                // start meets the current end.
                                if (lineForCycle.endPoint == NextLineEnd.endPoint)
                                {
                                    NextLineEnd.SwapEnds();
                                }
                                edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                                SegmentList.Remove(lineForCycle);
                                lineForCycle = NextLineEnd;
                            }
                            else
                            {
                                // Dead end: the cable's end point is set, and endUgo stays unset.
                                edited_item.endPoint = lineForCycle.endPoint;
                                edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                                foundEnd = true;
                                SegmentList.Remove(lineForCycle);
                            }
                        }
                    }
                    else
                    {
                        Segment NextLineEnd =
                        SegmentList.Find(delegate (Segment item)
                        {
                            if (lineForCycle.endPoint == item.startPoint || lineForCycle.endPoint == item.endPoint)
                            {
                                if (lineForCycle.SegmentHandle != item.SegmentHandle)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        });
                        if (NextLineEnd != null)
                        {
                            if (lineForCycle.endPoint == NextLineEnd.endPoint)
                            {
                                NextLineEnd.SwapEnds();
                            }
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            SegmentList.Remove(lineForCycle);
                            lineForCycle = NextLineEnd;
                        }
                        else
                        {
                            edited_item.endPoint = lineForCycle.endPoint;
                            edited_item.Cabel_Length = edited_item.Cabel_Length + (lineForCycle.Length);
                            foundEnd = true;
                            SegmentList.Remove(lineForCycle);
                        }
                    }
                    LinesNearingLimit = LinesNearingLimit + 1;
                }
                // Removes the seed's double count, so LinesNearingLimit equals the number of
                // segments in the chain.
                LinesNearingLimit = LinesNearingLimit - 1;
                // Keeps the chain only if the UGO at one end has a non-null Name; startUGO and
                // endUGO remain fresh UGO objects unless a walk found a device at that end.
                if (startUGO.Name != null || endUGO.Name != null)
                {
                    // Drops a one-segment cable whose two ends found the same device, for example
                    // a single short segment with both ends inside the search radius of one block.
                    if (LinesNearingLimit != 1 || edited_item.startUgo != edited_item.endUgo)
                    {
                        // The container is the first EquipmentByContainer whose Ugos holds the
                        // Handle of a found end; when one end has no device, only the other end is
                        // tested. If none matches, ContainerHandle keeps the value Cabel starts
                        // with.
                        foreach (EquipmentByContainer Item in EquipmentByContainer)
                        {
                            if (edited_item.startUgo == null || edited_item.endUgo == null)
                            {
                                if (edited_item.startUgo == null)
                                {
                                    var id = edited_item.endUgo.Handle;
                                    if (Item.Ugos.IndexOf(id) >= 0)
                                    {
                                        edited_item.ContainerHandle = Item.Handle;
                                        break;
                                    }
                                }
                                else
                                {
                                    var id = edited_item.startUgo.Handle;
                                    if (Item.Ugos.IndexOf(id) >= 0)
                                    {
                                        edited_item.ContainerHandle = Item.Handle;
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                if (Item.Ugos.IndexOf(startUGO.Handle) >= 0 || Item.Ugos.IndexOf(endUGO.Handle) >= 0)
                                {
                                    edited_item.ContainerHandle = Item.Handle;
                                    break;
                                }
                            }

                        }

                        edited_item.CabelFullName = SelectedLine.CabelFullName;

                        // Subtracts the seed length counted by both walks. Example: segments of
                        // 3000, 2000 and 1000 with the 2000 one as seed sum to 8000 in the walks
                        // and end at 6000.
                        edited_item.Cabel_Length = edited_item.Cabel_Length - SelectedLine.Length;
                        edited_item.DwgID = SelectedLine.DwgID;
                        edited_item.LineName = SelectedLine.LineName;
                        edited_item.LineType = SelectedLine.LineType;
                        edited_item.Layer = SelectedLine.Layer;
                        edited_item.Port = SelectedLine.LineName;
                        edited_item.SegmentHandle = SelectedLine.SegmentHandle;
                        edited_item.SegmentID = SelectedLine.SegmentID;
                        edited_item.CabelFullName = SelectedLine.CabelFullName;
                        edited_item.LineTypeVisual = SelectedLine.LineTypeVisual;
                        edited_item.Doc_code = SelectedLine.Doc_code;
                        edited_item.Brand = SelectedLine.Brand;
                        edited_item.Cabel_ID = SelectedLine.Cabel_ID;

                        // Heights are matched at breaks. When exactly one end is a break, it takes
                        // the other end's cabling height as both its cabling and mounting height,
                        // which makes its vertical drop zero in CountDiferences. When both are
                        // breaks, a positive start height is copied to the end, otherwise the
                        // end's to the start. The UGO objects come from DevicesInProject and are
                        // shared by every cable at that device, so the others see the change.
                        if (edited_item.startUgo != null && edited_item.endUgo != null)
                        {
                            if (edited_item.startUgo.BreakHandle != "" || edited_item.endUgo.BreakHandle != "")
                            {
                                if (edited_item.startUgo.BreakHandle != "" && edited_item.endUgo.BreakHandle == "")
                                {

                                    edited_item.startUgo.cabling_height = edited_item.endUgo.cabling_height;
                                    edited_item.startUgo.mounting_height = edited_item.endUgo.cabling_height;
                                }
                                else if (edited_item.startUgo.BreakHandle == "" && edited_item.endUgo.BreakHandle != "")
                                {

                                    edited_item.endUgo.cabling_height = edited_item.startUgo.cabling_height;
                                    edited_item.endUgo.mounting_height = edited_item.startUgo.cabling_height;
                                }

                                else if (LineUtils.StringToDouble(edited_item.startUgo.cabling_height) > 0)
                                {
                                    edited_item.endUgo.cabling_height = edited_item.startUgo.cabling_height;
                                    edited_item.endUgo.mounting_height = edited_item.startUgo.cabling_height;
                                }
                                else if (LineUtils.StringToDouble(edited_item.endUgo.cabling_height) > 0)
                                {
                                    edited_item.startUgo.cabling_height = edited_item.endUgo.cabling_height;
                                    edited_item.startUgo.mounting_height = edited_item.endUgo.cabling_height;
                                }
                            }
                            // The same rule applied to unit ends of cables whose ContainerHandle
                            // is not empty.
                            if (edited_item.ContainerHandle != "")
                            {
                                if (edited_item.startUgo.UnitHandle != "" || edited_item.endUgo.UnitHandle != "")
                                {
                                    if (edited_item.startUgo.UnitHandle != "" && edited_item.endUgo.UnitHandle == "")
                                    {
                                        edited_item.startUgo.cabling_height = edited_item.endUgo.cabling_height;
                                        edited_item.startUgo.mounting_height = edited_item.endUgo.cabling_height;
                                    }
                                    else if (edited_item.startUgo.UnitHandle == "" && edited_item.endUgo.UnitHandle != "")
                                    {
                                        edited_item.endUgo.cabling_height = edited_item.startUgo.cabling_height;
                                        edited_item.endUgo.mounting_height = edited_item.startUgo.cabling_height;
                                    }

                                    else if (LineUtils.StringToDouble(edited_item.startUgo.cabling_height) > 0)
                                    {
                                        edited_item.endUgo.cabling_height = edited_item.startUgo.cabling_height;
                                        edited_item.endUgo.mounting_height = edited_item.startUgo.cabling_height;
                                    }
                                    else if (LineUtils.StringToDouble(edited_item.endUgo.cabling_height) > 0)
                                    {
                                        edited_item.startUgo.cabling_height = edited_item.endUgo.cabling_height;
                                        edited_item.startUgo.mounting_height = edited_item.endUgo.cabling_height;
                                    }
                                }

                            }
                        }
                        CabelList.Add(edited_item);
                    }
                }
            }

            SetBoxesHeight();
            // RationScale is passed as Size: heights in metres become drawing units through * 1000
            // * Size and come back as the same metres when ReadSpecification divides by 1000 *
            // RationScale.
            CountDiferences(RationScale);



        }
        /// <summary>
        /// Gives box ends a cabling height from the cables around them. Cables with devices at both
        /// ends and a box at one or both are grouped by following box-to-box links through
        /// FindCabelsInNode. A box joined by exactly two cables with a non-box far end takes the
        /// higher far height. Each group then either spreads known heights along its box-to-box
        /// cables, when it has more than three cables, or sets its first cable's box end from the
        /// sorted far heights.
        /// </summary>
        public void SetBoxesHeight()
        {
            List<List<Cabel>> CabelsInGroup = new List<List<Cabel>>();
            List<Cabel> CabelsWithBox = new List<Cabel>();
            List<Cabel> Buffer = new List<Cabel>();
            // CabelsWithBox is used up by the grouping below; Buffer keeps the full set for
            // counting cables at each box.
            foreach (var cabel in CabelList)
            {
                if (cabel.startUgo != null && cabel.endUgo != null)
                {
                    if (cabel.startUgo.BoxHandle != "" || cabel.endUgo.BoxHandle != "")
                    {
                        CabelsWithBox.Add(cabel);
                        Buffer.Add(cabel);
                    }
                }

            }
            // Each round starts a group with the first remaining cable and follows from its box
            // end, taking the start when both ends are boxes. Collected cables leave the pool, so
            // the loop ends once every cable belongs to a group.
            while (CabelsWithBox.Count > 0)
            {
                Cabel item = CabelsWithBox[0];
                List<Cabel> fromOneUGO = new List<Cabel>();
                if (
                    item.startUgo.BoxHandle != "" ||
                    (item.endUgo.BoxHandle != "" &&
                    ((item.startUgo.BoxHandle == "") ||
                    (item.endUgo.BoxHandle == ""))))
                {
                    if (item.startUgo.BoxHandle != "")
                    {
                        fromOneUGO.Add(item);
                        CabelsWithBox.Remove(item);
                        FindCabelsInNode(item.startUgo.Position, CabelsWithBox, fromOneUGO);
                    }
                    else
                    {
                        fromOneUGO.Add(item);
                        CabelsWithBox.Remove(item);
                        FindCabelsInNode(item.endUgo.Position, CabelsWithBox, fromOneUGO);
                    }
                }
                if (fromOneUGO != null)
                {
                    CabelsInGroup.Add(fromOneUGO);
                }
            }

            // Boxes with exactly two single-box cables at their position are recorded by
            // BoxHandle; CountUgos stops counting at three, so a box with three or more such
            // cables is left out.
            Dictionary<string, int> CountOfAllBoxNodes = new Dictionary<string, int>();
            foreach (var cabel in Buffer)
            {
                if (!(cabel.startUgo.BoxHandle != "" && cabel.endUgo.BoxHandle != ""))
                {
                    if (cabel.startUgo.BoxHandle != "")
                    {
                        if (!CountOfAllBoxNodes.ContainsKey(cabel.startUgo.BoxHandle))
                        {
                            var count = CountUgos(cabel.startUgo.Position, Buffer);
                            if (count == 2)
                                CountOfAllBoxNodes.Add(cabel.startUgo.BoxHandle, count);
                        }
                    }
                    else
                    {
                        if (!CountOfAllBoxNodes.ContainsKey(cabel.endUgo.BoxHandle))
                        {
                            var count = CountUgos(cabel.endUgo.Position, Buffer);
                            if (count == 2)
                                CountOfAllBoxNodes.Add(cabel.endUgo.BoxHandle, count);
                        }
                    }

                }
            }
            // For a recorded box, Current and Next are its two single-box cables, p and q are the
            // cabling heights at their other ends, and the box takes the larger; far ends at 2.2
            // and 3.0 give the box 3.0. Writing through Current's UGO is enough, since all cables
            // at that box share the same UGO object.
            foreach (var box in CountOfAllBoxNodes)
            {
                Cabel Current = Buffer.Find(delegate (Cabel item) {
                    return ((item.startUgo.BoxHandle == box.Key) && item.endUgo.BoxHandle == "") ||
                        ((item.endUgo.BoxHandle == box.Key) && item.startUgo.BoxHandle == "");
                });
                Cabel Next = Buffer.Find(delegate (Cabel item) {
                    return (((item.startUgo.BoxHandle == box.Key) && item.endUgo.BoxHandle == "") ||
                        ((item.endUgo.BoxHandle == box.Key) && item.startUgo.BoxHandle == ""))
                    && item != Current;
                });
                double p;
                if (Current.startUgo.BoxHandle == box.Key)
                {
                    p = LineUtils.StringToDouble(Current.endUgo.cabling_height);
                }
                else
                {
                    p = LineUtils.StringToDouble(Current.startUgo.cabling_height);
                }
                double q;
                if (Next.startUgo.BoxHandle == box.Key)
                {
                    q = LineUtils.StringToDouble(Next.endUgo.cabling_height);
                }
                else
                {
                    q = LineUtils.StringToDouble(Next.startUgo.cabling_height);
                }
                double height;
                if (p >= q)
                {
                    height = p;
                }
                else
                {
                    height = q;
                }
                if (Current.startUgo.BoxHandle == box.Key)
                {
                    Current.startUgo.cabling_height = LineUtils.DoubleToString(height);
                }
                else
                {
                    Current.endUgo.cabling_height = LineUtils.DoubleToString(height);
                }
            }


            // In groups of more than three cables, the loop repeats until no box-to-box cable has
            // exactly one empty cabling height, each time copying the known height to the empty
            // end. Every copy replaces an empty value with a non-empty one, so the loop ends.
            foreach (var cabelList in CabelsInGroup)
            {
                if (cabelList.Count > 3)
                {
                    List<Cabel> HasBoxes = new List<Cabel>();
                    foreach (Cabel cabel in cabelList)
                    {
                        if (cabel.startUgo.BoxHandle != "" && cabel.endUgo.BoxHandle != "")
                        {
                            HasBoxes.Add(cabel);
                        }
                    }
                    while (true)
                    {
                        Cabel Edited = HasBoxes.Find(delegate (Cabel item)
                        {
                            return (item.startUgo.cabling_height != "" && item.endUgo.cabling_height == "") ||
                                (item.endUgo.cabling_height != "" && item.startUgo.cabling_height == "");
                        });
                        if (Edited == null) break;
                        else if (Edited.startUgo.cabling_height != "")
                        {
                            Edited.endUgo.cabling_height = Edited.startUgo.cabling_height;
                        }
                        else
                        {
                            Edited.startUgo.cabling_height = Edited.endUgo.cabling_height;
                        }
                    }
                }
                else
                {
                    // Two or three cables: each cable's non-box end height is collected, the end's
                    // height when the start is a box. The list is sorted and the second smallest
                    // taken: 3.0, 2.2 and 2.5 give 2.5, while two cables at 2.2 and 3.0 give 3.0.
                    // The value goes to the box end of the group's first cable, found again in
                    // CabelList by SegmentHandle.
                    List<double> heights = new List<double>();
                    if (cabelList.Count > 1)
                    {
                        foreach (Cabel cabel in cabelList)
                        {
                            if (cabel.startUgo.BoxHandle == "")
                            {
                                heights.Add(LineUtils.StringToDouble(cabel.startUgo.cabling_height));
                            }
                            else
                            {
                                heights.Add(LineUtils.StringToDouble(cabel.endUgo.cabling_height));
                            }
                        }
                        heights.Sort();
                        double height = heights[1];
                        var editedCabel = cabelList[0];
                        var Edited = CabelList.Find(
                        delegate (Cabel item) { return item.SegmentHandle == editedCabel.SegmentHandle; });
                        if (Edited.startUgo.BoxHandle != "")
                        {
                            Edited.startUgo.cabling_height = LineUtils.DoubleToString(height);
                        }
                        else
                        {
                            Edited.endUgo.cabling_height = LineUtils.DoubleToString(height);
                        }
                    }
                    else
                    {
                        // A single cable: its box end takes the height of its own other end.
                        foreach (Cabel cabel in cabelList)
                        {
                            if (cabel.startUgo.BoxHandle == "")
                            {
                                heights.Add(LineUtils.StringToDouble(cabel.startUgo.cabling_height));
                            }
                            else
                            {
                                heights.Add(LineUtils.StringToDouble(cabel.endUgo.cabling_height));
                            }
                        }
                        heights.Sort();
                        double height = heights[0];
                        var editedCabel = cabelList[0];
                        var Edited = CabelList.Find(
                        delegate (Cabel item) { return item.SegmentHandle == editedCabel.SegmentHandle; });
                        if (Edited.startUgo.BoxHandle != "")
                        {
                            Edited.startUgo.cabling_height = LineUtils.DoubleToString(height);
                        }
                        else
                        {
                            Edited.endUgo.cabling_height = LineUtils.DoubleToString(height);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Counts cables in the list that have exactly one box end, with that box end at position.
        /// It makes three searches, each skipping cables already counted by SegmentHandle, so the
        /// result is 0 to 3.
        /// </summary>
        public int CountUgos(Point3d position, List<Cabel> CabelsWithBox)
        {
            List<string> usedBoxId = new List<string>();
            Cabel item1 = CabelsWithBox.Find(delegate (Cabel item)
            {

                return (((item.startUgo.BoxHandle != "")
                 && item.startUgo.Position == position && (item.endUgo.BoxHandle == "")) ||
                 (((item.endUgo.BoxHandle != "") && item.endUgo.Position == position && (item.startUgo.BoxHandle == ""))));
            });
            if (item1 != null)
            {
                usedBoxId.Add(item1.SegmentHandle.ToString());
            }
            Cabel item2 = CabelsWithBox.Find(delegate (Cabel item)
            {
                return (((item.startUgo.BoxHandle != "")
                 && item.startUgo.Position == position && (item.endUgo.BoxHandle == "")) ||
                 ((item.endUgo.BoxHandle != "") && item.endUgo.Position == position && (item.startUgo.BoxHandle == "")))
                 && !(usedBoxId.Contains(item.SegmentHandle.ToString()));
            });
            if (item2 != null)
            {
                usedBoxId.Add(item2.SegmentHandle.ToString());
            }
            Cabel item3 = CabelsWithBox.Find(delegate (Cabel item)
            {
                return (((item.startUgo.BoxHandle != "")
                 && item.startUgo.Position == position && (item.endUgo.BoxHandle == "")) ||
                 ((item.endUgo.BoxHandle != "") && item.endUgo.Position == position && (item.startUgo.BoxHandle == "")))
                 && !usedBoxId.Contains(item.SegmentHandle.ToString());
            });
            if (item3 != null)
            {
                usedBoxId.Add(item3.SegmentHandle.ToString());
            }
            return usedBoxId.Count;

        }
        /// <summary>
        /// Collects up to two not-yet-grouped cables with either end at position, adds them to
        /// GroupOfCabels and removes them from the pool. For each one that runs box to box it
        /// recurses from the far end, so a chain of boxes is followed until it reaches cables with
        /// a non-box end; the recursion depth grows with the length of that chain.
        /// </summary>
        public void FindCabelsInNode(Point3d position, List<Cabel> CabelsWithBox, List<Cabel> GroupOfCabels)
        {
            Cabel item1 = CabelsWithBox.Find(delegate (Cabel item)
            {


                return ((item.startUgo.Position == position || item.endUgo.Position == position) && !(GroupOfCabels.Contains(item)));
            });
            if (item1 != null)
            {
                GroupOfCabels.Add(item1);
            }
            Cabel item2 = CabelsWithBox.Find(delegate (Cabel item)
            {
                return ((item.startUgo.Position == position || item.endUgo.Position == position) && !(GroupOfCabels.Contains(item)));
            });
            if (item2 != null)
            {
                GroupOfCabels.Add(item2);
            }

            // Removing null does nothing, so a missing match needs no check; both found cables
            // leave the pool before recursing, so they are not collected again.
            CabelsWithBox.Remove(item1);
            CabelsWithBox.Remove(item2);
            if (item1 != null)
            {
                if ((item1.startUgo.BoxHandle != "") && item1.endUgo.BoxHandle != "")
                {

                    if (item1.startUgo.Position != position)
                    {
                        CabelsWithBox.Remove(item1);
                        FindCabelsInNode(item1.startUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                    else
                    {
                        CabelsWithBox.Remove(item1);
                        FindCabelsInNode(item1.endUgo.Position, CabelsWithBox, GroupOfCabels);
                    }


                }
            }
            if (item2 != null)
            {
                if ((item2.startUgo.BoxHandle != "") && item2.endUgo.BoxHandle != "")
                {
                    if (item2.startUgo.Position != position)
                    {
                        CabelsWithBox.Remove(item2);
                        FindCabelsInNode(item2.startUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                    else
                    {
                        CabelsWithBox.Remove(item2);
                        FindCabelsInNode(item2.endUgo.Position, CabelsWithBox, GroupOfCabels);
                    }
                }

            }
        }
        /// <summary>
        /// Names of breaks already charged. The list lives on the form and is not cleared between
        /// drawings, so each break name adds its length once per load, to the first cable reaching
        /// it, and two breaks sharing a name are charged once.
        /// </summary>
        List<string> Breaks = new List<string>();
        /// <summary>
        /// Adds length that is not drawn in plan: break lengths and vertical runs, each as metres
        /// times 1000 * Size. Cables without devices at both ends get neither, and cables whose
        /// ContainerHandle is not null get no vertical length here.
        /// </summary>
        public void CountDiferences(double Size)
        {

            foreach (Cabel cabel in CabelList)
            {
                if (cabel.startUgo != null && cabel.endUgo != null)
                {
                    if (cabel.startUgo.BreakHandle != "" || cabel.endUgo.BreakHandle != "")
                    {
                        if (cabel.startUgo.BreakHandle != "")
                        {
                            if (!Breaks.Contains(cabel.startUgo.Name))
                            {
                                // Example: break_length "1.5" with Size 0.5 adds 750, which
                                // ReadSpecification turns back into 1.5 by dividing by 1000 * 0.5.
                                cabel.Cabel_Length += (LineUtils.StringToDouble(cabel.startUgo.break_length) * 1000 * Size);
                                Breaks.Add(cabel.startUgo.Name);
                            }
                        }
                        else
                        {
                            if (!Breaks.Contains(cabel.endUgo.Name))
                            {
                                cabel.Cabel_Length += (LineUtils.StringToDouble(cabel.endUgo.break_length) * 1000 * Size);
                                Breaks.Add(cabel.endUgo.Name);
                            }
                        }
                    }
                }
                if ((cabel.startUgo != null && cabel.endUgo != null) || cabel.ContainerHandle != null)
                {
                    // Device to device with no boxes: the drop at each end from mounting to
                    // cabling height, plus the difference between the two cabling heights.
                    // Example: start mounting 1.0 and cabling 3.0, end mounting 1.5 and cabling
                    // 3.0, give 2.0 + 1.5 + 0 = 3.5, added as 3500 * Size.
                    if (cabel.startUgo != null && cabel.endUgo != null && cabel.ContainerHandle == null
                        && cabel.startUgo.BoxHandle == "" && cabel.endUgo.BoxHandle == "")
                    {
                        cabel.Cabel_Length += Math.Abs(LineUtils.StringToDouble(cabel.startUgo.mounting_height) -
                            LineUtils.StringToDouble(cabel.startUgo.cabling_height)) * 1000 * Size;

                        cabel.Cabel_Length += Math.Abs(LineUtils.StringToDouble(cabel.endUgo.mounting_height) -
                            LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000 * Size;

                        cabel.Cabel_Length += Math.Abs(LineUtils.StringToDouble(cabel.startUgo.cabling_height) -
                            LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000 * Size;

                    }
                    else if (cabel.startUgo != null && cabel.endUgo != null && cabel.ContainerHandle == null)
                    {
                        // With a box at one or both ends only one drop is added: the end device's
                        // drop when the start is a box, otherwise the start device's.
                        if (cabel.startUgo.BoxHandle != "" || cabel.endUgo.BoxHandle != "")
                        {
                            if (cabel.startUgo.BoxHandle != "")
                            {
                                cabel.Cabel_Length += Math.Abs(LineUtils.StringToDouble(cabel.endUgo.mounting_height) -
                                LineUtils.StringToDouble(cabel.endUgo.cabling_height)) * 1000 * Size;
                            }
                            else
                            {
                                cabel.Cabel_Length += Math.Abs(LineUtils.StringToDouble(cabel.startUgo.mounting_height) -
                                LineUtils.StringToDouble(cabel.startUgo.cabling_height)) * 1000 * Size;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a line named lineName connects to the device found near a cable end, by
        /// the device's kind. A box with readable data accepts any line. A riser checks
        /// line_names_in at a cable start and line_names_out at an end, while breaks and units
        /// check line_names either way. Lists are split on ';' and compared exactly, and a missing
        /// attribute throws.
        /// </summary>
        public bool SamePorts(UGO ugoshka, Transaction tr, string lineName, string position)
        {
            // The device entity is reopened read-only to reach the xrecord of its kind.
            DBObject obj = tr.GetObject(ugoshka.ID, OpenMode.ForRead);
            if (ugoshka.BoxHandle != "")
            {
                ResultBuffer DataBox = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBox);
                if (DataBox != null)
                {
                    XmlDocument docXml = new XmlDocument();
                    var values = DataBox.AsArray();
                    string buf_value0 = values[0].Value.ToString();
                    docXml.LoadXml(buf_value0);
                    XmlNode root = docXml.DocumentElement;
                    if (root != null)
                    {
                        return true;
                    }

                }
            }
            else if (ugoshka.RiserHandle != "")
            {
                ResultBuffer DataRiser = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyRiser);
                if (DataRiser != null)
                {
                    XmlDocument docXml = new XmlDocument();
                    var values = DataRiser.AsArray();
                    string buf_value0 = values[0].Value.ToString();
                    docXml.LoadXml(buf_value0);
                    XmlNode root = docXml.DocumentElement;
                    // Exact, case-sensitive comparison: a list "L1;L2" accepts L2 but not l2 or L.
                    if (position == "start")
                    {
                        string LineNamesIn = root.Attributes["line_names_in"].Value;
                        string[] LineNamesInArray = LineNamesIn.Split(';');
                        foreach (string LineNameIn in LineNamesInArray)
                        {
                            if (LineNameIn == lineName)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        string LineNamesOut = root.Attributes["line_names_out"].Value;
                        string[] LineNamesOutArray = LineNamesOut.Split(';');
                        foreach (string LineNameOut in LineNamesOutArray)
                        {
                            if (LineNameOut == lineName)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            else if (ugoshka.BreakHandle != "")
            {
                ResultBuffer DataBreak = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBreak);
                if (DataBreak != null)
                {
                    XmlDocument docXml = new XmlDocument();
                    var values = DataBreak.AsArray();
                    string buf_value0 = values[0].Value.ToString();
                    docXml.LoadXml(buf_value0);
                    XmlNode root = docXml.DocumentElement;
                    string LineNames = root.Attributes["line_names"].Value;
                    string[] LineNameArray = LineNames.Split(';');
                    foreach (string LineNameBreak in LineNameArray)
                    {
                        if (LineNameBreak == lineName)
                        {
                            return true;
                        }
                    }
                }
            }

            else if (ugoshka.UnitHandle != "")
            {
                ResultBuffer DataUnit = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUnit);
                if (DataUnit != null)
                {
                    XmlDocument docXml = new XmlDocument();
                    var values = DataUnit.AsArray();
                    string buf_value0 = values[0].Value.ToString();
                    docXml.LoadXml(buf_value0);
                    XmlNode root = docXml.DocumentElement;
                    string LineNames = root.Attributes["line_names"].Value;
                    string[] LineNameArray = LineNames.Split(';');
                    foreach (string LineNameUnit in LineNameArray)
                    {
                        if (LineNameUnit == lineName)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                ResultBuffer OwnerBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                //если Линия подключена к оборудованию
                if (OwnerBuf != null)
                {
                    XmlDocument docXml = new XmlDocument();
                    var values = OwnerBuf.AsArray();
                    string buf_value0 = values[0].Value.ToString();
                    docXml.LoadXml(buf_value0);
                    XmlNode root = docXml.DocumentElement;
                    // A plain device accepts the line when any ports/port element has a line_name
                    // equal to it; the path is searched from the document root.
                    XmlNodeList portXmlNodes = root.SelectNodes("//ports/port");
                    string PortName = "";
                    if (portXmlNodes != null) foreach (XmlNode portXmlNode in portXmlNodes)
                        {
                            if (portXmlNode != null && portXmlNode.Attributes != null)
                            {
                                XmlAttribute LineNameAttr = portXmlNode.Attributes["line_name"];
                                if (LineNameAttr != null)
                                {
                                    PortName = LineNameAttr.Value;
                                    //если линия присоединилась к нужному порту
                                    if (PortName == lineName)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                }

            }

            return false;
        }
        /// <summary>
        /// Scans DevicesInProject for the insertion point closest to ppr within discrepancy *
        /// Scale. On a tie the earlier device is kept, since only a strictly smaller distance
        /// replaces it, and null is returned when none is in range.
        /// </summary>
        public UGO GetNearestDevice(Point3d ppr, double Scale)
        {
            double discrepancy = 3; //от этого зависит насколько близко ищутся концы линий
            double MaxDist = 0;
            UGO buffer = null;
            foreach (var UGO in DevicesInProject)
            {
                double DistanceTo = UGO.Position.DistanceTo(ppr);
                if (DistanceTo < discrepancy * Scale)
                {
                    if (buffer == null)
                    {
                        buffer = UGO;
                        MaxDist = DistanceTo;
                    }
                    else
                    {
                        if (MaxDist > DistanceTo)
                        {
                            buffer = UGO;
                            MaxDist = DistanceTo;

                        }
                    }
                }
            }
            return buffer;
        }
        /// <summary>
        /// Roots are rebuilt from EquipmentTopNodes between BeginUpdate and EndUpdate, so added or
        /// removed roots and edited child lists all show at once.
        /// </summary>
        private void RefreshEquipmentTree()
        {
            data = new List<SpecificationLine>();
            foreach (SpecificationLine ch in EquipmentTopNodes)
            {
                data.Add(ch);
            }
            this.treeListView1.BeginUpdate();
            treeListView1.Roots = data;
            this.treeListView1.EndUpdate();
        }
        /// <summary>
        /// Finds a device's line by name. A matching object in treeListView1.Objects is returned
        /// whatever the container. Otherwise a direct child is returned only when its parent's
        /// ColumnTag equals a non-empty ContainerHandle, or when both are empty. Example: for
        /// ContainerHandle "4321", a child of the cabinet root tagged "4321" matches, but a
        /// same-named child under the devices folder does not.
        /// </summary>
        private SpecificationLine FindEquipmentByCode(string Name, string ContainerHandle)
        {
            SpecificationLine EquipmentNode = null;
            foreach (SpecificationLine node in treeListView1.Objects)
            {
                if (node.EquipmentName == Name)
                {
                    EquipmentNode = node;
                    break;
                }
                else if (node.Children.Count > 0)
                {
                    foreach (SpecificationLine child in node.Children)
                    {
                        if (child != null && child.EquipmentName == Name)
                        {
                            if (node.ColumnTag == ContainerHandle && ContainerHandle != ""
                             || node.ColumnTag == "" && ContainerHandle == "")
                            {
                                EquipmentNode = child;
                                return EquipmentNode;
                            }

                        }
                    }
                }

            }
            return EquipmentNode;
        }

        /// <summary>
        /// Returns the first object in treeListView1.Objects whose ColumnTag equals
        /// ContainerHandle, without looking at children; cabinet roots carry their container handle
        /// there.
        /// </summary>
        private SpecificationLine FindContainer(string ContainerHandle)
        {
            SpecificationLine ContainerNode = null;
            foreach (SpecificationLine node in treeListView1.Objects)
            {
                if (node.ColumnTag == ContainerHandle)
                {
                    ContainerNode = node;
                    break;
                }
            }
            return ContainerNode;
        }
        /// <summary>
        /// Same scope rule as FindEquipmentByCode, but matched on ColumnTag, which cable lines set
        /// to the cable id.
        /// </summary>
        private SpecificationLine FindCabelByType(string ID, string ContainerHandle)
        {
            SpecificationLine EquipmentNode = null;
            foreach (SpecificationLine node in treeListView1.Objects)
            {
                if (node.ColumnTag == ID)
                {
                    EquipmentNode = node;
                    break;
                }
                else if (node.Children.Count > 0)
                {
                    foreach (SpecificationLine child in node.Children)
                    {
                        if (child != null && child.ColumnTag == ID)
                        {
                            if (node.ColumnTag == ContainerHandle && ContainerHandle != ""
                             || node.ColumnTag == "" && ContainerHandle == "")
                            {
                                EquipmentNode = child;
                                return EquipmentNode;
                            }
                        }
                    }
                }
            }
            return EquipmentNode;
        }

        /// <summary>
        /// Searches the list view's rows, not the model, so a line inside a collapsed folder has no
        /// row and gives null. The tree is fully expanded after loading, and the add handlers
        /// expand the parent before selecting a new line.
        /// </summary>
        private SpecificationLine GetItemByGUID(string GUID)
        {
            SpecificationLine findeditem = null;
            for (int i = 0; i < treeListView1.Items.Count; i++)
            {
                var obj = treeListView1.Items[i];
                if (obj is OLVListItem)
                {
                    OLVListItem olvItem = obj as OLVListItem;
                    if (olvItem.RowObject is SpecificationLine)
                    {
                        SpecificationLine item = (olvItem.RowObject as SpecificationLine);
                        if (item.GUID == GUID)
                        {
                            findeditem = item;
                            break;
                        }
                    }
                }
            }
            return findeditem;
        }

        /// <summary>
        /// Quotes a value for an XPath expression. A value without an apostrophe goes in
        /// apostrophes; one with an apostrophe but no double quote goes in double quotes; one with
        /// both is split into a concat call, so ab'c"d becomes concat('ab', "'", 'c"d'). Null is
        /// treated as an empty string.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
        private void CbAutoCAD_Click(object sender, EventArgs e)
        {
            btnExport.Enabled = true;
        }
        /// <summary>
        /// Hides the form and writes the tree out according to FormatType: 1 draws a framed table
        /// block in the active drawing, and 2, 3 and 4 pass EquipmentTopNodes to TablePDF,
        /// TableExel and TableWord. The finally closes the form on every path, which also runs
        /// SaveDopEquip through FormClosing; a cancelled frame dialog or a failed export sets
        /// DialogResult to Cancel first.
        /// </summary>
        private void BtnExport_Click(object sender, EventArgs e)
        {
            Visible = false;
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;
                StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                //Уникальное имя блока
                string BlockName = Globals.KeyReport + Rep_Select.GenerateID();
                // The block name adds Rep_Select.GenerateID to Globals.KeyReport, so the Has test
                // below normally fails and a new block is created.
                if (FormatType == 1)
                {
                    using (doc.LockDocument())
                    {

                        BlockTableRecord btr;
                        bool flag_Comit = true;
                        using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                BlockTable bt =
                                    (BlockTable)tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

                                if (bt == null || bt.IsErased)
                                {
                                    return;
                                }

                                #region Отмена/ создание блока со спецификацией. 

                                //если блок со спецификацией есть, то закрывается транзакция
                                if (bt.Has(BlockName))
                                {
                                    // A block of that name already exists: the transaction is
                                    // committed untouched and nothing is drawn.
                                    btr = (BlockTableRecord)tr.GetObject(bt[BlockName], OpenMode.ForRead);
                                    tr.Commit();
                                    return;
                                }
                                else
                                {
                                    #region Создание блока со спецификацией

                                    // The new block record is added to the block table and to the
                                    // transaction before anything is drawn into it. Any return
                                    // below that skips the commit leaves the transaction
                                    // uncommitted, so disposing it discards the block.
                                    using (BlockTableRecord Spec = new BlockTableRecord())
                                    {
                                        // Присваиваем новому блоку имя
                                        Spec.Name = BlockName;

                                        // Добавляем блок в таблицу блоков
                                        bt.UpgradeOpen();
                                        ObjectId SpecId = bt.Add(Spec);
                                        tr.AddNewlyCreatedDBObject(Spec, true);
                                        int i;
                                        int MaxX = 0;
                                        int MaxY = 0;
                                        MaxX = 420;
                                        MaxY = 297;
                                        ObjectId TextStyleID = BaseUtils.IdTextStyle(acCurDb);
                                        List<ClassValueList> ValueList = new List<ClassValueList>();
                                        // Thirty-one empty name/value pairs are the default frame
                                        // values; an accepted frame dialog replaces the whole
                                        // list.
                                        for (i = 0; i < 31; i++)
                                        {
                                            ValueList.Add(new ClassValueList("", ""));
                                        }
                                        string format = "";
                                        bool frameSelected = false;
                                        // Asks for a frame until one at least 220 wide is chosen:
                                        // FormType 0 uses FrmFrame5 and sets IsForm5, any other
                                        // value uses FrmFrame3. Cancelling sets DialogResult to
                                        // Cancel and returns, dropping the new block.
                                        // Globals.ReportDirectionRight, taken from the dialog,
                                        // decides whether further pages are laid out along X or
                                        // along Y.
                                        while (!frameSelected)
                                        {
                                            if (FormType == 0)
                                            {
                                                FrmFrame5 mFrame = new FrmFrame5();
                                                mFrame.IsFrame = false;
                                                mFrame.ReportName = "Спецификация оборудования";
                                                if (Application.ShowModalDialog(mFrame) == System.Windows.Forms.DialogResult.OK)
                                                {
                                                    ValueList = mFrame.ValueList;
                                                    MaxX = mFrame.MaxX;
                                                    MaxY = mFrame.MaxY;
                                                    format = mFrame.format;
                                                    Globals.ReportDirectionRight = (mFrame.ReportDirection == 0);
                                                    if (MaxX >= 220)
                                                    {
                                                        IsForm5 = true;
                                                        wight = MaxX;
                                                        frameSelected = true;
                                                    }
                                                    else
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(
                                                            "Отчёт не помещается на лист выбранного формата. Выберите другой формат.",
                                                            "Сообщение", MessageBoxButtons.OK,
                                                            MessageBoxIcon.Information);
                                                    }
                                                }
                                                else
                                                {
                                                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                var mFrame = new FrmFrame3();
                                                mFrame.IsFrame = false;
                                                mFrame.ReportName = "Спецификация оборудования";
                                                if (Application.ShowModalDialog(mFrame) ==
                                                    System.Windows.Forms.DialogResult.OK)
                                                {
                                                    ValueList = mFrame.ValueList;
                                                    MaxX = mFrame.MaxX;
                                                    MaxY = mFrame.MaxY;
                                                    format = mFrame.format;
                                                    Globals.ReportDirectionRight = (mFrame.ReportDirection == 0);
                                                    if (MaxX >= 220)
                                                    {
                                                        IsForm5 = false;
                                                        wight = MaxX;
                                                        frameSelected = true;
                                                    }
                                                    else
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(
                                                            "Отчёт не помещается на лист выбранного формата. Выберите другой формат.",
                                                            "Сообщение", MessageBoxButtons.OK,
                                                            MessageBoxIcon.Information);
                                                    }
                                                }
                                                else
                                                {
                                                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                                                    return;
                                                }
                                            }
                                        }
                                        Rep_Select.Frame_Draw(doc.Database, tr, Spec, MaxX, MaxY, TextStyleID, ValueList, format);
                                        #endregion

                                        //---------------------------------------
                                        #region Вставка блока

                                        if (bt.Has(BlockName))
                                        {
                                            BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
                                            if (curSpace == null || curSpace.IsErased)
                                            {
                                                return;
                                            }
                                            btr = (BlockTableRecord)tr.GetObject(bt[BlockName], OpenMode.ForRead);
                                            if (btr == null || btr.IsErased)
                                            {
                                                return;
                                            }
                                            // The reference starts at the origin, and the jig lets
                                            // the user place it at scale Params.Scale. If the jig
                                            // is cancelled, the method returns before the commit
                                            // below, so the block record is discarded.
                                            BlockReference br = new BlockReference(new Point3d(), btr.ObjectId);
                                            MoveRotationScaleJig Jig = new MoveRotationScaleJig(new Point3d(), 1, Params.Scale);
                                            Jig.AddEntity(br);
                                            if (Jig.Jig())
                                            {
                                                List<ObjectId> ids = null;
                                                Cursor.Current = Cursors.WaitCursor;
                                                try
                                                {
                                                    // The tables are built at the location chosen in the
                                                    // jig. The returned ids are the frames of further
                                                    // pages, and they are added to the jig so that
                                                    // TransformEntities acts on them along with the main
                                                    // reference.
                                                    ids = DrawSpecification(curSpace, Jig.mLocation, tr, Spec, MaxX, MaxY, TextStyleID, ValueList, EquipmentTopNodes);
                                                }
                                                finally
                                                {
                                                    if (ids != null)
                                                        foreach (ObjectId id in ids)
                                                        {
                                                            BlockReference entBr = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);
                                                            Jig.AddEntity(entBr);
                                                        }
                                                    Cursor.Current = Cursors.Default;
                                                }

                                                StructLayer layer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                                if (BaseUtils.CheckLayer(doc.Database, tr, layer.LayerName, null))
                                                {
                                                    br.Layer = layer.LayerName;
                                                }
                                                // Colour index 256 is ByLayer, so the frame takes
                                                // the colour of the frames layer when that layer is
                                                // available.
                                                br.ColorIndex = 256;
                                                curSpace.AppendEntity(br);
                                                tr.AddNewlyCreatedDBObject(br, true);

                                                //Добавляем атрибуты к блоку
                                                Rep_Select.BigFrame_FillAtributes(doc.Database, tr, br, TextStyleID, ValueList, MaxX);
                                                // Attributes are filled only after the reference has
                                                // been appended to the space and the transaction;
                                                // TransformEntities then applies the jig result to
                                                // everything the jig holds.
                                                Jig.TransformEntities();
                                            }
                                            else
                                            {
                                                flag_Comit = true;
                                                return;
                                            }
                                        }
                                        #endregion

                                        #endregion
                                    }
                                }

                            }
                            catch (System.Exception ex)
                            {
                                // Any exception aborts the transaction, undoing what it added, and
                                // the message goes to the command line.
                                flag_Comit = false;
                                doc.Editor.WriteMessage("error:" + ex.Message);
                            }
                            if (flag_Comit)
                            {
                                tr.Commit();
                            }
                            else
                            {
                                tr.Abort();
                            }
                        }
                    }
                }

                if (FormatType == 2)
                {
                    if (!TablePDF.PDF(EquipmentTopNodes, 4))
                    {
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                }
                if (FormatType == 3)
                {
                    if (!TableExel.Exel(EquipmentTopNodes, 2))
                    {
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                }
                if (FormatType == 4)
                {
                    if (!TableWord.Word(EquipmentTopNodes, 3))
                    {
                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                }
            }
            finally
            {
                Close();
            }
        }
        /// <summary>
        /// Also goes through FrmSpecification_FormClosing, so extra equipment is saved even when
        /// the user cancels.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        /// <summary>
        /// Lays the specification out as one or more AutoCAD tables. Each root gives a heading row
        /// and a blank row, then one row per child with acronyms, a running number, tag, code,
        /// brand, units and count. A blank row closes the section unless its last row caused a page
        /// break. CheckPageShift starts a new page table when the current one fills, and the filled
        /// table is inserted at that page's offset. The ids of extra page frames are returned for
        /// the caller's jig.
        /// </summary>
        private static List<ObjectId> DrawSpecification(BlockTableRecord ms, Point3d InsertPoint,
            Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY,
            ObjectId TextStyleID, List<ClassValueList> ValueList, List<SpecificationLine> EquipmentTopNodes)
        {
            List<ObjectId> newbr = new List<ObjectId>();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Cells start 8 high and 10 wide; AddTableHeader then sets the real column widths.
            int rowHeight = 8;
            int colWidth = 10;
            // Usable table height on the first page is MaxY minus 65 for FrmFrame3 or minus 50 for
            // FrmFrame5, so 232 or 247 on a sheet 297 high. CheckPageShift switches to MaxY -
            // Globals.SpaceY from the second page on.
            double MaxHeight = MaxY;
            if (IsForm5 == false)
            {
                MaxHeight = MaxHeight - 65;
            }
            else
            {
                MaxHeight = MaxHeight - 50;
            }

            int PageNumber = 1;
            StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            StructTextSettings TextSettings = XmlUtils.GetTextSettings();
            double DeltaX = 0;
            double DeltaY = 0;

            Table tb;
            double TableTextHeigh = TextSettings.TableTextHeight;

            using (doc.LockDocument())
            {
                BlockTable bt =
                    (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                if (bt == null || bt.IsErased)
                {
                    return null;
                }


                tb = new Table();
                try
                {
                    tb.TableStyle = db.Tablestyle;
                    tb.SetRowHeight(rowHeight);
                    tb.SetColumnWidth(colWidth);
                    tb.VerticalCellMargin = 0.5;
                    tb.HorizontalCellMargin = 0.5;

                    // The table is placed LeftMargin across and MaxY - 5 up from the insertion
                    // point, both scaled by Params.Scale.
                    tb.Position = new Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale,
                            InsertPoint.Y + (MaxY - 5) * Params.Scale, InsertPoint.Z);

                    AddTableHeader(ref tb);
                    {
                        // i numbers rows across all sections without restarting; k counts rows for
                        // CheckPageShift and likewise keeps counting across sections.
                        int i = 1;
                        int k = 0;
                        foreach (SpecificationLine item in EquipmentTopNodes)
                        {
                            bool flag_PageShift = false;

                            // Section heading: the root's name goes in the name column.
                            tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, item.EquipmentName, CellAlignment.MiddleCenter);

                            if (!flag_PageShift)
                            {
                                tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                            }
                            SpecificationLine last = null;
                            foreach (SpecificationLine node in item.Children)
                            {
                                last = node;
                            }
                            if (item.Children.Count() > 0)
                            {
                                foreach (SpecificationLine node in item.Children)
                                {
                                    k = k + 1;
                                    tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                                    try
                                    {
                                        if (flag_PageShift && i.ToString() != "")
                                        {
                                            flag_PageShift = false;
                                        }
                                        // Acronym lists are shown with a space after each comma,
                                        // so "SD1,SD2" appears as "SD1, SD2". Pound and Comment
                                        // are not written. An exception while filling a row is
                                        // swallowed, leaving that row partly filled.
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, node.Acronym.Replace(",", ", "), CellAlignment.MiddleCenter);
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, i.ToString() + ". " + node.EquipmentName, CellAlignment.MiddleLeft);
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, node.Tag, CellAlignment.MiddleLeft);
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 3, node.doc_code, CellAlignment.MiddleLeft);

                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 4, node.Brand, CellAlignment.MiddleLeft);
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 5, node.Units, CellAlignment.MiddleCenter);
                                        Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 6, node.Count, CellAlignment.MiddleCenter);
                                    }
                                    catch
                                    {

                                    }
                                    bool flag = node == last ? true : false;
                                    // Checked after every row. A returned table is the page just
                                    // filled, including the row that caused the break, and tb now
                                    // refers to the new page's table.
                                    Table pageTable = CheckPageShift(ref tb, k, item.Children.Count, 0, ref newbr, flag);

                                    if (pageTable != null)
                                    {
                                        // Page offsets grow by one sheet plus Globals.PageOffset
                                        // per page, along X when ReportDirectionRight is set and
                                        // along Y otherwise. Example: MaxX 420 and a PageOffset of
                                        // 20 put page 2 at 440 and page 3 at 880, each multiplied
                                        // by Params.Scale.
                                        if (Globals.ReportDirectionRight)
                                        {
                                            DeltaX = (PageNumber - 1) * (MaxX + Globals.PageOffset);
                                            DeltaY = 0;
                                        }
                                        else
                                        {
                                            DeltaX = 0;
                                            DeltaY = (PageNumber - 1) * (MaxY + Globals.PageOffset);
                                        }

                                        Rep_Select.InsertAndFormatTable(doc, db, tr, pageTable,
                                        InsertPoint, new Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale + DeltaX * Params.Scale,
                                        InsertPoint.Y + (MaxY - 5) * Params.Scale - DeltaY * Params.Scale
                                        , InsertPoint.Z)
                                        , Params.Scale, TextStyleID, TableTextHeigh);
                                        PageNumber = PageNumber + 1;
                                        flag_PageShift = true;
                                    }
                                    i = i + 1;
                                }
                            }
                            if (!flag_PageShift)
                            {
                                tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                            }
                        }

                    }
                    // The last, partly filled table goes on the current page.
                    if (Globals.ReportDirectionRight)
                    {
                        DeltaX = (PageNumber - 1) * (MaxX + Globals.PageOffset);
                        DeltaY = 0;
                    }
                    else
                    {
                        DeltaX = 0;
                        DeltaY = (PageNumber - 1) * (MaxY + Globals.PageOffset);
                    }
                    Rep_Select.InsertAndFormatTable(doc, db, tr, tb,
                        InsertPoint, new Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale + DeltaX * Params.Scale,
                        InsertPoint.Y + (MaxY - 5) * Params.Scale - DeltaY * Params.Scale
                        , InsertPoint.Z)
                        , Params.Scale, TextStyleID, TableTextHeigh);
                }
                finally
                {
                    // Обновление размеров колонок
                    double width1 = tb.ColumnWidth(0);
                    double width4 = tb.ColumnWidth(3);
                    double width6 = tb.ColumnWidth(5);
                    double width7 = tb.ColumnWidth(6);
                    double width8 = tb.ColumnWidth(7);
                    // Resizes the flexible columns so the table spans MaxX * Scale less 25 *
                    // Scale: what remains after columns 0, 3, 5, 6 and 7 is split 4:2:1:1 over
                    // columns 1, 2, 4 and 8. Example: Scale 1, MaxX 420 and fixed widths 20, 35,
                    // 20, 20, 25 give a1 = 34.375, so 137.5, 68.75, 34.375 and 34.375. It runs in
                    // the finally, after the table was inserted.
                    double a1 = (MaxX * Params.Scale
                        - width1 - width4 - width6 - width7 - width8 - 25 * Params.Scale) / 8;
                    tb.Columns[1].Width = a1 * 4;
                    tb.Columns[2].Width = a1 * 2;
                    tb.Columns[4].Width = a1;
                    tb.Columns[8].Width = a1;

                }
            }
            return newbr;

            // Local function sharing PageNumber, MaxHeight, DeltaX and DeltaY with
            // DrawSpecification. It estimates the table height with BaseUtils.CheckHeightTable and
            // takes the mean row height from it to decide whether the next page must begin.
            // BottomCount is 0 from the only caller, and isLastRow is passed but not read.
            Table CheckPageShift(ref Table table, int RowNumber, int RowCount, int BottomCount,
                ref List<ObjectId> frameIds, bool isLastRow)
            {
                Table filledTable = null;
                if (PageNumber > 1)
                {
                    MaxHeight = MaxY - Globals.SpaceY;
                }

                bool pageShift = false;

                //высота строки вычисляется при создании таблицы
                double TableHeigh = BaseUtils.CheckHeightTable(table
                        , TextSettings.TextName, TextSettings.TableTextHeight);
                // A break is due when one more row would pass MaxHeight, or, once RowCount -
                // RowNumber is below 2, when four more would. Example: 20 rows measuring 200 with
                // MaxHeight 232 give a mean of 10, so 210 fits, but 240 does not near the end.
                // RowNumber is the running k, so the four-row test holds whenever k is at least
                // the section's child count minus one.
                if ((TableHeigh + (BottomCount + 1) * (TableHeigh / table.Rows.Count)) > MaxHeight)
                {
                    pageShift = true;
                }
                else if ((RowCount - RowNumber < 2)
                    && (TableHeigh + (BottomCount + 4) * (TableHeigh / table.Rows.Count)) > MaxHeight)
                {
                    pageShift = true;
                }

                if (pageShift)
                {
                    // On a break, draws the next page's frame with Rep_Select.LittleTable_Draw at
                    // that page's offset from the origin and records its id; in this function a
                    // vertical layout uses a negative DeltaY.
                    if (Globals.ReportDirectionRight)
                    {
                        DeltaX = PageNumber * (MaxX + Globals.PageOffset);
                        DeltaY = 0;
                    }
                    else
                    {
                        DeltaX = 0;
                        DeltaY = -PageNumber * (MaxY + Globals.PageOffset);
                    }
                    ObjectId frameId = Rep_Select.LittleTable_Draw(new Point3d(DeltaX, DeltaY
                        , InsertPoint.Z), tr, db, PageNumber
                        , MaxX, MaxY, Params.Scale, TextStyleID, ValueList);

                    frameIds.Add(frameId);

                    // The new page's table gets the same style, sizes and header as the first,
                    // placed like it but offset by DeltaX and DeltaY.
                    Table newTable = new Table();
                    try
                    {
                        newTable.TableStyle = db.Tablestyle;
                        newTable.SetRowHeight(rowHeight);
                        newTable.SetColumnWidth(colWidth);
                        newTable.VerticalCellMargin = 0.5;
                        newTable.HorizontalCellMargin = 0.5;
                        newTable.Position = new
                                        Point3d(InsertPoint.X + Globals.LeftMargin * Params.Scale + DeltaX * Params.Scale, InsertPoint.Y
                                        + (MaxY - 5) * Params.Scale - DeltaY * Params.Scale,
                                        InsertPoint.Z);
                        AddTableHeader(ref newTable);
                    }
                    finally
                    {
                        // Обновление размеров колонок
                        double width1 = table.ColumnWidth(0);
                        double width4 = table.ColumnWidth(3);
                        double width6 = table.ColumnWidth(5);
                        double width7 = table.ColumnWidth(6);
                        double width8 = table.ColumnWidth(7);
                        // The filled table's flexible columns are resized by the same split as in
                        // DrawSpecification's finally, but from MaxX and 25 without Params.Scale.
                        // The filled table is then handed back and the ref parameter switched to
                        // the new table.
                        double a1 = (MaxX
                            - width1 - width4 - width6 - width7 - width8 - 25) / 8;
                        table.Columns[1].Width = a1 * 4;
                        table.Columns[2].Width = a1 * 2;
                        table.Columns[4].Width = a1;
                        table.Columns[8].Width = a1;
                        filledTable = table;
                        table = newTable;
                    }
                }
                return filledTable;
            }

            // Builds the header: a row 32 high with the column titles and a row numbering the
            // columns 1 to 9. Nine columns are appended after the table's existing first column,
            // then that column and the first row are deleted. Widths are 20, 4*a2, 2*a2, 35, a2,
            // 20, 20, 25 and a2, with a2 = (wight - 120) / 8 in integer arithmetic: wight 420
            // gives 300 / 8 = 37, hence 148, 74 and 37.
            void AddTableHeader(ref Table table)
            {
                table.InsertRows(table.Rows.Count, 32, 1);

                double a2 = ((wight - 20 - 35 - 20 - 20 - 25) / 8);

                table.InsertColumns(table.Columns.Count, 20, 1);
                table.InsertColumns(table.Columns.Count, (a2 * 4), 1);
                table.InsertColumns(table.Columns.Count, (a2 * 2), 1);
                table.InsertColumns(table.Columns.Count, 35, 1);
                table.InsertColumns(table.Columns.Count, (a2), 1);
                table.InsertColumns(table.Columns.Count, 20, 1);
                table.InsertColumns(table.Columns.Count, 20, 1);
                table.InsertColumns(table.Columns.Count, 25, 1);
                table.InsertColumns(table.Columns.Count, a2, 1);
                table.DeleteColumns(0, 1);
                table.DeleteRows(0, 1);

                Rep_Select.InnerCell(table, table.Rows.Count - 1, 0, "Поз.", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 1, "Наименование и техническая характеристика", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 2, "Тип, марка, обозначение документа, опросного листа", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 3, "Код продукции", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 4, "Поставщик", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 5, "Ед. измеренния", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 6, "Кол.", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 7, "Масса, 1 ед., кг.", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 8, "Примечание", CellAlignment.MiddleCenter);

                table.InsertRows(table.Rows.Count, rowHeight, 1);

                Rep_Select.InnerCell(table, table.Rows.Count - 1, 0, "1", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 1, "2", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 2, "3", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 3, "4", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 4, "5", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 5, "6", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 6, "7", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 7, "8", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(table, table.Rows.Count - 1, 8, "9", CellAlignment.MiddleCenter);
            }
        }

        /// <summary>
        /// Adds a category named "Новая категория". With nothing selected it becomes a new root;
        /// otherwise it goes into the selected folder, or into the selected line's parent when that
        /// line is not a folder. The parent is expanded so the new line gets a row, and then it is
        /// selected.
        /// </summary>
        private void BtnFolderAdd_Click(object sender, EventArgs e)
        {
            SpecificationLine Node = null;
            SpecificationLine selected_Folder = treeListView1.SelectedObject as SpecificationLine;
            if (selected_Folder == null)
            {
                //Создаем папку
                string uGUID = Guid.NewGuid().ToString();
                Node = new SpecificationLine("Новая категория", "", "", "", "", -1, "", "", "", "", uGUID, "", "", true, false);
                EquipmentTopNodes.Add(Node);
            }
            else
            {
                SpecificationLine Folder = GetItemByGUID(selected_Folder.GUID);
                // Folder lookups go through GetItemByGUID, so a parent without a row gives null
                // and nothing is added.
                if (!Folder.IsFolder)// если не папка
                {
                    //ищем родителя
                    Folder = GetItemByGUID(Folder.ParentGUID);
                }
                if (Folder != null)
                {
                    string uGUID = Guid.NewGuid().ToString();
                    Node = new SpecificationLine("Новая категория", "", "", "", "", -1, "", "", "", "", uGUID, Folder.GUID, "", true, true);
                    Folder.Children.Add(Node);
                }
            }
            //считываем рефреш.

            RefreshEquipmentTree();
            if (Node != null)
            {
                if (Node.ParentGUID != "")
                {
                    selected_Folder = GetItemByGUID(Node.ParentGUID);
                    if (selected_Folder != null)
                    {
                        treeListView1.Expand(selected_Folder);
                    }
                }
                treeListView1.SelectedObject = Node;
            }
        }
        /// <summary>
        /// Adds "Новый элемент", with a count of -1 and no folder flag, under the selected folder
        /// or under the selected line's parent; with no selection nothing happens.
        /// </summary>
        private void BtnItemAdd_Click(object sender, EventArgs e)
        {
            SpecificationLine selected_Folder = treeListView1.SelectedObject as SpecificationLine;
            if (selected_Folder != null)
            {
                SpecificationLine Node = null;
                //проверяем выделенную строку и. ежели она папка - то закладываем в нее
                SpecificationLine Folder = GetItemByGUID(selected_Folder.GUID);
                if (!Folder.IsFolder)// если не папка
                {
                    //ищем родителя
                    Folder = GetItemByGUID(Folder.ParentGUID);
                }
                //добавляем в найденную папку
                if (Folder != null)
                {
                    string uGUID = Guid.NewGuid().ToString();
                    Node = new SpecificationLine("Новый элемент", "", "", "", "", -1, "", "", "", "", uGUID, Folder.GUID, "", false, true);
                    Folder.Children.Add(Node);
                }
                //считываем рефреш.
                RefreshEquipmentTree();
                if (Node != null)
                {
                    if (Node.ParentGUID != "")
                    {
                        Folder = GetItemByGUID(Node.ParentGUID);
                        if (Folder != null)
                        {
                            treeListView1.Expand(Folder);
                        }
                    }
                    treeListView1.SelectedObject = Node;
                }
            }
        }

        /// <summary>
        /// Removes the selected line from the roots when it is one, and from its parent's Children,
        /// the parent being found through its row. Deleting the "Доп. продукция" folder clears
        /// Globals.DopEquipList, so SaveDopEquip writes nothing. Deleting any other line removes
        /// the DopEquipList entry with the same EquipmentName; the match is by name only, so a
        /// device line sharing that name also drops the entry.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine ItemToDelete = treeListView1.SelectedObject as SpecificationLine;
                //Для папок
                SpecificationLine NodeToDelete = EquipmentTopNodes.Find(delegate (SpecificationLine Item)
                {
                    return Item.GUID == ItemToDelete.GUID;
                });

                if (NodeToDelete != null)
                {
                    EquipmentTopNodes.Remove(ItemToDelete);
                }
                SpecificationLine Folder = GetItemByGUID(ItemToDelete.ParentGUID);
                if (Folder != null)
                {
                    Folder.Children.Remove(ItemToDelete);
                }

                //удаление дополнительного оборудования
                if (ItemToDelete.EquipmentName == "Доп. продукция")
                {
                    Globals.DopEquipList.Clear();
                }
                else
                {
                    SpecificationLine dopItem = Globals.DopEquipList.Find
                    (delegate (SpecificationLine item) { return item.EquipmentName == ItemToDelete.EquipmentName; });
                    Globals.DopEquipList.Remove(dopItem);
                }

                //считываем рефреш.
                RefreshEquipmentTree();

            }
        }
        /// <summary>
        /// Moves the selected line one place up among its parent's children, so [A, B, C] with C
        /// selected becomes [A, C, B]. Roots have no parent row and cannot move, and the first
        /// child stays where it is. The moved line is selected again after the refresh.
        /// </summary>
        private void BtnUp_Click(object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine selected_Folder = treeListView1.SelectedObject as SpecificationLine;
                SpecificationLine foundFolder = null;
                SpecificationLine foundParentFolder = null;
                //Ссылка на выделенный объект
                foundParentFolder = GetItemByGUID(selected_Folder.GUID);
                //ищем родителя
                foundFolder = GetItemByGUID(selected_Folder.ParentGUID);

                if (foundParentFolder != null && foundFolder != null)
                {
                    //Получаем индекс объекта в списке его родителя
                    int index = foundFolder.Children.IndexOf(foundParentFolder);
                    if (index > 0)
                    {
                        foundFolder.Children.Remove(selected_Folder);
                        foundFolder.Children.Insert(index - 1, foundParentFolder);
                    }
                }
                //считываем рефреш.
                RefreshEquipmentTree();
                //возвращаем выделение на изменнную папку.
                if (foundParentFolder != null && foundFolder != null)
                {
                    treeListView1.SelectedObject = foundParentFolder;
                }
            }
        }
        /// <summary>
        /// Mirror of BtnUp_Click: [A, B, C] with A selected becomes [B, A, C], and the last child
        /// stays where it is.
        /// </summary>
        private void BtnDown_Click(object sender, EventArgs e)
        {
            if (treeListView1.SelectedObject != null)
            {
                SpecificationLine selected_Folder = treeListView1.SelectedObject as SpecificationLine;
                SpecificationLine foundFolder = null;
                SpecificationLine foundParentFolder = null;
                foundParentFolder = GetItemByGUID(selected_Folder.GUID);
                foundFolder = GetItemByGUID(selected_Folder.ParentGUID);
                if (foundParentFolder != null && foundFolder != null)
                {
                    int index = foundFolder.Children.IndexOf(foundParentFolder);
                    if (index < foundFolder.Children.Count - 1)
                    {
                        foundFolder.Children.Remove(selected_Folder);
                        foundFolder.Children.Insert(index + 1, foundParentFolder);
                    }
                }
                //считываем рефреш.
                RefreshEquipmentTree();
                //возвращаем выделение на изменнную папку.
                if (foundParentFolder != null && foundFolder != null)
                {
                    treeListView1.SelectedObject = foundParentFolder;
                }
            }
        }
        /// <summary>
        /// Opens the item list modeless in mode "UGO_Add"; the choice is read when that dialog
        /// closes, through AddAdditionDevices.
        /// </summary>
        private void btnAdditionAdd_Click(object sender, EventArgs e)
        {
            InsertBLocks frm = new InsertBLocks("UGO_Add", "");
            Application.ShowModelessDialog(frm);
            frm.FormClosing += AddAdditionDevices;
        }
        /// <summary>
        /// Reads the chosen item from additional_equip, where index 0 is used as tag, 1 as name, 3
        /// as code and 4 as brand; null means nothing was chosen. The item is added with count 1
        /// and units "шт." under the "Доп. продукция" root, which is created first when missing. A
        /// name already in that folder is not added again.
        /// </summary>
        public void AddAdditionDevices(object sender, FormClosingEventArgs e)
        {
            InsertBLocks frm = sender as InsertBLocks;
            string[] ln1 = frm.additional_equip;
            if (ln1 != null)
            {
                string MarkName = ln1[0];
                string NamesDir = ln1[1];
                string code = ln1[3];
                string BrandDir = ln1[4];

                //Проверка есть ли родители
                bool flag = false;
                SpecificationLine node = null;
                // The folder is looked up by name among treeListView1.Objects.
                foreach (var obj in treeListView1.Objects)
                {
                    var line = obj as SpecificationLine;
                    if (line.EquipmentName == "Доп. продукция")
                    {
                        flag = true;
                        node = line;
                        break;
                    }
                }
                if (flag)
                {
                    if (node != null)
                    {
                        SpecificationLine Node = null;
                        //проверяем выделенную строку и. ежели она папка - то закладываем в нее
                        SpecificationLine Folder = GetItemByGUID(node.GUID);
                        if (!Folder.IsFolder)// если не папка
                        {
                            //ищем родителя
                            Folder = GetItemByGUID(node.ParentGUID);
                        }
                        //добавляем элемент в найденную папку
                        if (Folder != null)
                        {
                            string uGUID = Guid.NewGuid().ToString();
                            Node = new SpecificationLine(NamesDir, MarkName, code, BrandDir, "шт.", 1, "", "", "", "", uGUID, Folder.GUID, "", false, true);
                            //проверка существующих
                            List<string> ExistingNames = new List<string>();
                            foreach (SpecificationLine ch in Folder.Children)
                            {
                                ExistingNames.Add(ch.EquipmentName);
                            }
                            if (!ExistingNames.Contains(Node.EquipmentName))
                            {
                                List<string> TableNames = new List<string>();
                                foreach (SpecificationLine Item in Globals.DopEquipList)
                                {
                                    TableNames.Add(Item.EquipmentName);
                                }
                                if (!TableNames.Contains(Node.EquipmentName))
                                {
                                    Globals.DopEquipList.Add(Node);
                                }
                                // Adds the DopEquipList entry with this name: Node when it was
                                // just registered, or an earlier line otherwise, so the tree and
                                // the saved list hold the same object.
                                Folder.Children.Add(Globals.DopEquipList.Find(
                                    delegate (SpecificationLine item) { return item.EquipmentName == Node.EquipmentName; }));
                            }
                        }
                        RefreshEquipmentTree();
                        //выделяем и раскрываем папку
                        if (Node != null)
                        {
                            if (Node.ParentGUID != "")
                            {
                                Folder = GetItemByGUID(Node.ParentGUID);
                                if (Folder != null)
                                {
                                    treeListView1.Expand(Folder);
                                }
                            }
                            treeListView1.SelectedObject = Node;
                        }
                    }
                }
                else
                {
                    //Создаем папку Допы
                    SpecificationLine Node2 = null;
                    // No folder yet: create it as a root, refresh so it gets a row, and select it
                    // before adding the item.
                    string uGUID_try = Guid.NewGuid().ToString();
                    Node2 = new SpecificationLine("Доп. продукция", "", "", "", "", -1, "", "", "", "", uGUID_try, "", "", true, false);
                    EquipmentTopNodes.Add(Node2);
                    RefreshEquipmentTree();
                    if (Node2 != null)
                    {
                        if (Node2.ParentGUID != "")
                        {
                            SpecificationLine Folder = GetItemByGUID(Node2.ParentGUID);
                            if (Folder != null)
                            {
                                treeListView1.Expand(Folder);
                            }
                        }
                        treeListView1.SelectedObject = Node2;
                    }

                    //Добавляем наши доп девайсы по папкам

                    SpecificationLine Node3 = null;
                    //проверяем выделенную строку и. ежели она папка - то закладываем в нее
                    SpecificationLine Folder2 = GetItemByGUID(Node2.GUID);
                    if (!Folder2.IsFolder)// если не папка
                    {
                        //ищем родителя
                        Folder2 = GetItemByGUID(node.ParentGUID);
                    }

                    //добавляем доп продукцию в новую папку  
                    if (Folder2 != null)
                    {
                        string uGUID = Guid.NewGuid().ToString();
                        Node3 = new SpecificationLine(NamesDir, MarkName, code, BrandDir, "шт.", 1, "", "", "", "", uGUID, Folder2.GUID, "", false, true);

                        List<string> TableNames = new List<string>();
                        foreach (SpecificationLine Item in Globals.DopEquipList)
                        {
                            TableNames.Add(Item.EquipmentName);
                        }
                        if (!TableNames.Contains(Node3.EquipmentName))
                        {
                            Globals.DopEquipList.Add(Node3);
                        }

                        //проверка существующих
                        List<string> ExistingNames2 = new List<string>();
                        foreach (SpecificationLine ch in Folder2.Children)
                        {
                            ExistingNames2.Add(ch.EquipmentName);
                        }
                        if (!ExistingNames2.Contains(Node3.EquipmentName))
                        {
                            Folder2.Children.Add(Globals.DopEquipList.Find(
                                delegate (SpecificationLine item) { return item.EquipmentName == Node3.EquipmentName; }));
                        }
                    }
                    RefreshEquipmentTree();
                    //выделяем и раскрываем папку
                    if (Node3 != null)
                    {
                        if (Node3.ParentGUID != "")
                        {
                            Folder2 = GetItemByGUID(Node3.ParentGUID);
                            if (Folder2 != null)
                            {
                                treeListView1.Expand(Folder2);
                            }
                        }
                        treeListView1.SelectedObject = Node3;
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites the dop_equips element of the project file from Globals.DopEquipList. The file
        /// is loaded as an XDocument, every dop_equips element under project is removed and the
        /// file saved; then it is loaded again as an XmlDocument, and a fresh dop_equips element is
        /// filled and saved. With an empty list the method returns after the removal, so the file
        /// keeps no dop_equips. Nothing happens when the root element is not project.
        /// </summary>
        public void SaveDopEquip()
        {
            //Почистим исходник от старых значений:
            XDocument xdoc0 = XDocument.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
            XElement projectelement0 = xdoc0.Element("project");
            if (projectelement0 != null)
            {
                IEnumerable<XElement> old_dop_equips = projectelement0.Elements("dop_equips");
                if (old_dop_equips != null)
                {
                    old_dop_equips.Remove();
                    xdoc0.Save(Globals.project_path + "\\" + Globals.ProjectFileName);
                }

                //начнем записывать
                XmlDocument doc = new XmlDocument();
                doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlNode project = doc.SelectSingleNode("project");
                // The old element was removed above, so this lookup normally returns null and a
                // new element is created; it is attached to project when the first item is
                // appended.
                XmlNode dop_equips = project.SelectSingleNode("dop_equips");

                if (dop_equips == null)
                {
                    dop_equips = doc.CreateElement("dop_equips");
                }
                if (Globals.DopEquipList.Count == 0)
                {
                    return;
                }

                foreach (SpecificationLine item in Globals.DopEquipList)
                {
                    XmlElement dop_equip = doc.CreateElement("dop_equip");
                    string EquipmentName = item.EquipmentName;
                    string Tag = item.Tag;
                    string doc_code = item.doc_code;
                    string Brand = item.Brand;
                    string Units = item.Units;
                    // Count is saved as the displayed string, not as count_number.
                    string Count = item.Count;
                    string Pound = item.Pound;
                    string Comment = item.Comment;
                    string Reserve = item.Reserve;
                    string GUID = item.GUID;
                    string ParentGUID = item.ParentGUID;

                    XmlNode curXmlElement_ = null;
                    // An item whose name is already in dop_equips is skipped, so each name is
                    // written once; empty names are never checked and are always written.
                    if (EquipmentName != "")
                    {
                        curXmlElement_ = dop_equips.SelectSingleNode("//dop_equip[name=" + XPathLiteral(EquipmentName) + "]");
                    }

                    if (curXmlElement_ == null)
                    {
                        XmlElement XEname = doc.CreateElement("name");
                        XEname.InnerText = EquipmentName;
                        dop_equip.AppendChild(XEname);

                        XmlElement XEtag = doc.CreateElement("tag");
                        XEtag.InnerText = Tag;
                        dop_equip.AppendChild(XEtag);

                        XmlElement XEdoc_code = doc.CreateElement("code");
                        XEdoc_code.InnerText = doc_code;
                        dop_equip.AppendChild(XEdoc_code);

                        XmlElement XEbrand = doc.CreateElement("brand");
                        XEbrand.InnerText = Brand;
                        dop_equip.AppendChild(XEbrand);

                        XmlElement XEunits = doc.CreateElement("units");
                        XEunits.InnerText = Units;
                        dop_equip.AppendChild(XEunits);

                        XmlElement XEcount = doc.CreateElement("count");
                        XEcount.InnerText = Count;
                        dop_equip.AppendChild(XEcount);

                        XmlElement XEpound = doc.CreateElement("pound");
                        XEpound.InnerText = Pound;
                        dop_equip.AppendChild(XEpound);

                        XmlElement XEcomment = doc.CreateElement("comment");
                        XEcomment.InnerText = Comment;
                        dop_equip.AppendChild(XEcomment);

                        XmlElement XEreserve = doc.CreateElement("reserve");
                        XEreserve.InnerText = Reserve;
                        dop_equip.AppendChild(XEreserve);

                        XmlElement XEguid = doc.CreateElement("guid");
                        XEguid.InnerText = GUID;
                        dop_equip.AppendChild(XEguid);

                        XmlElement XEparentGuid = doc.CreateElement("parentGuid");
                        XEparentGuid.InnerText = ParentGUID;
                        dop_equip.AppendChild(XEparentGuid);

                        dop_equips.AppendChild(dop_equip);
                        // Appending dop_equips again for each later item keeps it as project's
                        // last child; an XmlNode has only one parent, so AppendChild moves it
                        // instead of copying it.
                        project.AppendChild(dop_equips);
                    }
                }
                doc.Save(Globals.project_path + "\\" + Globals.ProjectFileName);
            }
        }

        /// <summary>
        /// Stores the chosen rounding step, as text such as "0.01", on the direct children of the
        /// "Кабели и провода" root; cables listed under cabinet roots keep their previous step. The
        /// refresh redraws the tree with the new step.
        /// </summary>
        private void cmbRoundCabel_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (SpecificationLine node in treeListView1.Objects)
            {
                if (node.EquipmentName == "Кабели и провода")
                {
                    foreach (SpecificationLine ch in node.Children)
                    {
                        ch.Count_Round = cmbRoundCabel.SelectedItem.ToString();
                    }
                }
            }
            List<SpecificationLine> list = new List<SpecificationLine>();
            foreach (SpecificationLine ch in treeListView1.Objects)
            {
                list.Add(ch);
            }
            data = list;
            RefreshEquipmentTree();
        }

        /// <summary>
        /// Same for device counts, applied to the direct children of the "Оборудование" and "Доп.
        /// продукция" roots; devices under cabinet roots are not changed.
        /// </summary>
        private void cmbRoundDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (SpecificationLine node in treeListView1.Objects)
            {
                if (node.EquipmentName == "Оборудование" || node.EquipmentName == "Доп. продукция")
                {
                    foreach (SpecificationLine ch in node.Children)
                    {
                        ch.Count_Round = cmbRoundDevice.SelectedItem.ToString();
                    }
                }
            }
            List<SpecificationLine> list = new List<SpecificationLine>();
            foreach (SpecificationLine ch in treeListView1.Objects)
            {
                list.Add(ch);
            }
            data = list;
            RefreshEquipmentTree();
        }

        private void cmbRoundCabel_Leave(object sender, EventArgs e)
        {
        }

        private void cmbRoundDevice_Leave(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs on every close, including Escape and the cancel button, so extra equipment is saved
        /// even when nothing was exported.
        /// </summary>
        private void FrmSpecification_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveDopEquip();
        }
    }
}
