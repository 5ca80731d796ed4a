/*
 * Checks a list of DWG drawings for errors in cables and in the devices connected to them. It
 * collects each problem as a ProjectErrorRecord and shows the list in a modeless FrmErrorList
 * window, or shows a message box when nothing is found. CheckDrawings calls GetCabelsErrorList,
 * which opens one transaction per path: on the matching open AutoCAD document if there is one,
 * otherwise on a side database read from disk. Inside that transaction it runs GetCabelsErrors and
 * then CheckAssistiveDevices. An exception from either aborts the transaction and leaves a single
 * "failed to check drawing" record; otherwise the transaction commits and a side database is saved
 * back to its file. CheckAssistiveDevices reads its records from model space, but it pairs breaks
 * and risers, looks up UGOs and searches for disconnected lines through the shared Globals lists,
 * and it also rewrites drawing data, so its results depend on those lists and it changes drawings
 * as it checks them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DocumentFormat.OpenXml.Wordprocessing;
using MigraDocCore.DocumentObjectModel.Shapes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace TelroVex
{
    /// <summary>
    /// Static helpers only; no instance state is kept, and everything shared between checks goes
    /// through the Globals class or the error list passed by reference.
    /// </summary>
    class CheckUtils
    {
        /// <summary>
        /// Entry point for a check run; it forwards the path list unchanged, so the order of the
        /// paths decides the order of the records in the result window.
        /// </summary>
        public static void DoCheck(List<String> DwgFilesToCheck)
        {
           CheckDrawings(DwgFilesToCheck);

        }
        /// <summary>
        /// Runs all checks with a wait cursor, then reports the result. If GetCabelsErrorList
        /// throws, the finally block still restores the cursor, but the exception leaves this
        /// method and no dialog or message is shown.
        /// </summary>
        public static void CheckDrawings(List<String> DwgFilesToCheck)
        {
            // Flat copy target for the records from every check; it stays empty when no drawing
            // produced a record, which selects the message-box branch below.
            List<ProjectErrorRecord> ErrorsList = new List<ProjectErrorRecord>();

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                List<ProjectErrorRecord> CabelsErrorList = GetCabelsErrorList(DwgFilesToCheck);

                foreach(ProjectErrorRecord rec in CabelsErrorList)
                {
                    ErrorsList.Add(rec);
                }


            }
            finally
            {

                // Restoring the cursor here rather than after the loop keeps AutoCAD from staying
                // in the busy cursor when a check throws.
                Cursor.Current = Cursors.Default;

            }

            // The window opens only when at least one record was produced.
            if(ErrorsList!=null && ErrorsList.Count>0)
            {
                FrmErrorList frmErrorList = new FrmErrorList();
                frmErrorList.ErrorList = ErrorsList;
                // The form receives this same list instance; being modeless, it stays open after
                // the command returns, so the user can go on working in the drawing while reading
                // the list.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frmErrorList);
            }
            else
            {
                // No records from any drawing: a plain information box is shown instead of the
                // window.
                MessageBox.Show("Ошибок не найдено.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            
        }

        /// <summary>
        /// Checks each path in turn and returns every record in path order. A drawing that is
        /// already open is checked in place; any other drawing is loaded into a separate Database,
        /// checked and saved back. One drawing that fails to check does not stop the loop: it adds
        /// one generic record with an empty handle and the next path is processed.
        /// </summary>
        public static List<ProjectErrorRecord> GetCabelsErrorList(List<String> DwgFilesToCheck)
        {
            Autodesk.AutoCAD.ApplicationServices.Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database curDb = curDoc.Database;
            Autodesk.AutoCAD.ApplicationServices.Document doc;
            List<ProjectErrorRecord> CabelsErrorList = new List<ProjectErrorRecord>();
            // Each path gets its own lock and transaction, so a failure in one drawing can only
            // abort that drawing's changes.
            foreach (String stringDwg in DwgFilesToCheck)
            {
                // выясняем, не был ли открыт этот файл в AutoCAD для редактирования
                doc = BaseUtils.FindAcadDocByName(stringDwg);

                // считываем данные из файла
                if (doc == null)
                {
                    // The drawing is not open, so the active document is locked only to serialize
                    // the database access and the save with AutoCAD's own work; the data itself
                    // comes from the side database.
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                    // мы сейчас не на осноном устройстве, поэтому считываем данные без Selectionset'a.
                    using (doc.LockDocument())
                    {
                        // Database(false, true) builds an empty database with no default content
                        // and no document attached; ReadDwgFile fills it.
                        using (Database db1 = new Database(false, true))
                        {
                            using (Transaction tr = db1.TransactionManager.StartTransaction())
                            {
                                Boolean comitRet = true;
                                try
                                {
                                    // A missing file is skipped without any record, so it silently
                                    // drops out of the results; leaving the using blocks disposes
                                    // the uncommitted transaction.
                                    if (File.Exists(stringDwg) == false)
                                    {
                                        continue;
                                    }

                                    // The file is opened with read sharing, code-page conversion
                                    // allowed and an empty password.
                                    db1.ReadDwgFile(stringDwg, System.IO.FileShare.Read, true, "");
                                    // CloseInput(true) loads the whole drawing into memory and
                                    // releases the file, which SaveAs needs before it can write
                                    // back to the same path below.
                                    db1.CloseInput(true);

                                    //считывание данных из чертежа
                                    GetCabelsErrors( stringDwg, db1, tr,ref CabelsErrorList);
                                    // The order matters: GetCabelsErrors reads the drawing before
                                    // CheckAssistiveDevices erases zero-length lines and rewrites
                                    // XML in the same transaction.
                                    CheckAssistiveDevices(stringDwg, db1, tr, ref CabelsErrorList);
                                    
                                }
                                catch
                                {
                                    // Any exception from either check ends up here: the whole
                                    // drawing is reported once, and the transaction is aborted so
                                    // none of its changes are kept or saved.
                                    comitRet = false;
                                    ProjectErrorRecord recProjError = new ProjectErrorRecord();
                                    recProjError.DwgName = stringDwg;
                                    recProjError.Handle = "";
                                    recProjError.ErrorType = "Не удалось проверить чертеж";
                                    recProjError.PositName = "";
                                    CabelsErrorList.Add(recProjError);
                                }
                                if (comitRet)
                                {
                                    // Commits the erasures and XML rewrites made by
                                    // CheckAssistiveDevices before the side database is written
                                    // back in the Globals.DwgVersionTelrovex format.
                                    tr.Commit();
                                    // A drawing that is not open keeps its repairs only when
                                    // written back.
                                    db1.SaveAs(stringDwg, Globals.DwgVersionTelrovex);
                                }
                                else
                                {
                                    tr.Abort();
                                }
                            }
                        }
                    }

                }
                else
                {
                    // The open document is locked because the checks may write to its database;
                    // committed changes stay in that document and are not saved to disk by this
                    // method.
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                        {
                            Boolean comitRet = true;
                            try
                            {
                              
                                //считывание данных из чертежа
                                GetCabelsErrors(stringDwg, doc.Database, tr, ref CabelsErrorList);
                                CheckAssistiveDevices(stringDwg, doc.Database, tr, ref CabelsErrorList);
                            }
                            catch
                            {
                                comitRet = false;
                                ProjectErrorRecord recProjError = new ProjectErrorRecord();
                                recProjError.DwgName = stringDwg;
                                recProjError.Handle = "";
                                recProjError.ErrorType = "Не удалось проверить чертеж";
                                recProjError.PositName = "";
                                CabelsErrorList.Add(recProjError);
                            }
                            if (comitRet)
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
            }
            // Holds the records from all drawings, including the failure records, in the order
            // they were added.
            return CabelsErrorList;
        }

        /// <summary>
        /// Reports cables with no assigned cable mark and devices with no connection.
        /// BaseUtils.GetDataFromDrawing fills the cable and UGO lists from db; the first loop flags
        /// each cable whose Cabel_ID is "0", and the second decides for each UGO whether it is
        /// connected, from its XML. Nothing is caught here: a malformed UGO XML string stops this
        /// method, and the caller records the whole drawing as failed.
        /// </summary>
        public static void GetCabelsErrors(String DwgID, Database db,Transaction tr,ref List<ProjectErrorRecord> CabelsErrorList)
        {
            List<StructCabel> CabelList = new List<StructCabel>();
            List<UgoRecord> UgoList = new List<UgoRecord>();
            try
            {
                BaseUtils.GetDataFromDrawing(DwgID, db, tr, ref CabelList, ref UgoList);

                foreach (StructCabel recCabel in CabelList)
                {
                    if (recCabel.Cabel_ID == "0")
                    {
                        ProjectErrorRecord recProjError = new ProjectErrorRecord();
                        recProjError.DwgName = DwgID;
                        // Handles are stored as the decimal text of Handle.Value; for example,
                        // handle 2A becomes "42". The handle conversion in GetDisconnectedCables
                        // depends on this form.
                        recProjError.Handle =recCabel.ID.Handle.Value.ToString();
                        recProjError.ErrorType = "Не назначена марка кабеля для линии связи";
                        recProjError.PositName = recCabel.lsname;
                        CabelsErrorList.Add(recProjError);
                    }
                }
                
                foreach(UgoRecord recUgo in UgoList)
                {
                    XmlDocument doc = new XmlDocument();
                    // XmlContent must be well-formed XML; LoadXml throws otherwise, and only the
                    // finally block below runs before the exception reaches GetCabelsErrorList.
                    doc.LoadXml(recUgo.XmlContent);
                    XmlNode xmlNode = doc.DocumentElement;
                    Boolean isConnected = false;

                    // An absent radiochannel attribute yields "", which falls into the
                    // parent-handle branch rather than the position test.
                    String strRadioChannel= XmlUtils.GetAttributValue(xmlNode, "radiochannel", "");
                    if (strRadioChannel == "none" || strRadioChannel == "master")
                    {
                        

                        foreach (StructCabel recCabel in CabelList)
                        {
                            // For wired devices ("none" or "master") the insertion point must
                            // equal a cable's start or end point under Point3d ==; a cable that
                            // only passes through the device does not count.
                            if(recUgo.Position==recCabel.StartPoint || recUgo.Position == recCabel.EndPoint)
                            {
                                isConnected = true;
                                break;
                            }
                        }

                    }
                    else
                    {
                        // Any other radiochannel value is treated as connected when either parent
                        // handle string is non-empty, whatever cables lie at the position.
                        if(recUgo.ParentHandle!="" || recUgo.ParentHandle2 != "")
                        {
                            isConnected = true;
                        }
                    }

                    // Each unconnected UGO adds one record, keyed by its own handle and position
                    // name.
                    if(!isConnected)
                    {
                        ProjectErrorRecord recProjError = new ProjectErrorRecord();
                        recProjError.DwgName = DwgID;
                        recProjError.Handle = recUgo.ID.Handle.Value.ToString();
                        recProjError.ErrorType = "Устройство не подключено к линии связи";
                        recProjError.PositName = recUgo.PositName;
                        CabelsErrorList.Add(recProjError);
                    }
                }
            

            }
            finally
            {
                CabelList = null;
            }
        }
        /// <summary>
        /// Reads model space into local records, checks break pairs, riser groups, unit line names,
        /// disconnected lines and the ports on each UGO, and writes corrected data back through
        /// BaseUtils.UpdateDwg. Scanning errors are swallowed, so the later checks run on whatever
        /// was collected. The break, riser and line checks group and look up objects through the
        /// Globals lists rather than the local ones.
        /// </summary>
        public static void CheckAssistiveDevices(String DwgID, Database db, Transaction tr, ref List<ProjectErrorRecord> CabelsErrorList)
        {
            List<UnitRecord> UnitList = new List<UnitRecord>();
            List<ContainerRecord> ContainerList = new List<ContainerRecord>();
            List<UgoRecord> UgoList = new List<UgoRecord>();
            Dictionary<UgoRecord, String> UgoErrors = new Dictionary<UgoRecord, string>();
            List<CabelRecord> LineList = new List<CabelRecord>();
            List<RiserRecord> RiserList = new List<RiserRecord>();
            List<BreakRecord> BreakList = new List<BreakRecord>();

            // One XmlDocument is reused for every entity; each LoadXml replaces its contents, so a
            // node is only valid until the next entity is loaded.
            XmlDocument doc = new XmlDocument();

            try
            {

                // Only model space is walked; entities in paper space or inside block definitions
                // are never checked.
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                List<ObjectId> objIds = new List<ObjectId>();
                foreach (ObjectId objId in btr)
                {
                    DBObject obj = tr.GetObject(objId, OpenMode.ForRead);

                    if (obj == null)
                    {
                        continue;
                    }

                    String strXmlContent = "";
                    ResultBuffer resBuf;
                    // Risers, breaks, units, UGOs and cables need an extension dictionary; the
                    // container test further down runs for every entity, with or without one.
                    ObjectId extensionDic = obj.ExtensionDictionary;
                    if (extensionDic != ObjectId.Null)
                    {
                        DBDictionary xrecDic = (DBDictionary)tr.GetObject(extensionDic, OpenMode.ForRead);
                        // Compares the exact runtime class, so only entities whose class is
                        // exactly BlockReference enter this branch, and only entities whose class
                        // is exactly Line enter the cable branch below.
                        if (objId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference)))
                        {
                            #region Riser

                            // The keys are tried in order (riser, break, unit, UGO), so a block
                            // carrying several of them is read only as the first one found.
                            if (xrecDic.Contains(Globals.KeyRiser))
                            {
                                resBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyRiser);
                                if (resBuf != null)
                                {
                                    TypedValue[] tvs = resBuf.AsArray();
                                    // Only the first typed value of the xrecord is read; it must
                                    // hold the whole XML string.
                                    strXmlContent = tvs[0].Value.ToString();
                                    try
                                    {
                                        doc.LoadXml(strXmlContent);
                                        XmlNode node = doc.DocumentElement;

                                        #region Считывание параметров стояка
                                        String equipment_id = XmlUtils.GetAttributValue(node, "equipment_id", "");
                                        String acronym = XmlUtils.GetAttributValue(node, "acronym", "");
                                        String position_number = XmlUtils.GetAttributValue(node, "position_number", "");
                                        String position_name = XmlUtils.GetAttributValue(node, "position_name", "");
                                        String line_names_in = XmlUtils.GetAttributValue(node, "line_names_in", "");
                                        String line_names_out = XmlUtils.GetAttributValue(node, "line_names_out", "");
                                        String text_top = XmlUtils.GetAttributValue(node, "text_top", "");
                                        String text_bottom = XmlUtils.GetAttributValue(node, "text_bottom", "");
                                        String height = XmlUtils.GetAttributValue(node, "height", "");
                                        int pos;
                                        pos = 0;
                                        if (position_number != "")
                                        {
                                            // int.Parse throws on non-numeric text; the catch
                                            // below then skips this riser without reporting it.
                                            pos = int.Parse(position_number);
                                        }
                                        #endregion Считывание параметров стояка


                                        BlockReference blockRef = (BlockReference)obj;
                                        RiserList.Add(new RiserRecord(DwgID, equipment_id, objId.Handle.Value.ToString(), objId, position_name, acronym, pos, line_names_in, line_names_out, blockRef.Position, text_top, text_bottom, height, strXmlContent));
                                        // This continue also skips the container xdata test for
                                        // this entity.
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A riser whose XML cannot be read is dropped silently and
                                        // takes no part in the pairing checks.
                                        continue;
                                    }
                                }
                            }

                            #endregion Riser
                            #region Break

                            else if (xrecDic.Contains(Globals.KeyBreak))
                            {
                                resBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBreak);
                                if (resBuf != null)
                                {
                                    TypedValue[] tvs = resBuf.AsArray();
                                    strXmlContent = tvs[0].Value.ToString();
                                    try
                                    {
                                        doc.LoadXml(strXmlContent);
                                        XmlNode node = doc.DocumentElement;

                                        #region Считывание параметров разрыва
                                        String equipment_id = XmlUtils.GetAttributValue(node, "equipment_id", "");
                                        String acronym = XmlUtils.GetAttributValue(node, "acronym", "");
                                        String position_number = XmlUtils.GetAttributValue(node, "position_number", "");
                                        String position_name = XmlUtils.GetAttributValue(node, "position_name", "");
                                        String line_names = XmlUtils.GetAttributValue(node, "line_names", "");
                                        String text_top = XmlUtils.GetAttributValue(node, "text_top", "");
                                        String text_bottom = XmlUtils.GetAttributValue(node, "text_bottom", "");
                                        String break_length = XmlUtils.GetAttributValue(node, "break_length", "");
                                        int pos;
                                        pos = 0;
                                        if (position_number != "")
                                        {
                                            pos = int.Parse(position_number);
                                        }
                                        #endregion Считывание параметров разрыва


                                        BlockReference blockRef = (BlockReference)obj;
                                        // Breaks store position_number as an int, parsed the same
                                        // way as for risers; the last two constructor arguments
                                        // are passed as empty strings.
                                        BreakList.Add(new BreakRecord(DwgID, equipment_id, objId.Handle.Value.ToString(), objId, position_name, acronym, pos, line_names, blockRef.Position, text_top, text_bottom, break_length, strXmlContent, "", ""));
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                }
                            }
                            #endregion Break
                            #region Unit
                            else if (xrecDic.Contains(Globals.KeyUnit))
                            {
                                resBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUnit);
                                if (resBuf != null)
                                {
                                    TypedValue[] tvs = resBuf.AsArray();
                                    strXmlContent = tvs[0].Value.ToString();
                                    try
                                    {
                                        doc.LoadXml(strXmlContent);
                                        XmlNode node = doc.DocumentElement;
                                        String equipment_id = XmlUtils.GetAttributValue(node, "equipment_id", "");
                                        String acronym = XmlUtils.GetAttributValue(node, "acronym", "");
                                        String position_number = XmlUtils.GetAttributValue(node, "position_number", "");
                                        String position_name = XmlUtils.GetAttributValue(node, "position_name", "");
                                        String line_names = XmlUtils.GetAttributValue(node, "line_names", "");
                                        String type = XmlUtils.GetAttributValue(node, "type", "");
                                        String path = XmlUtils.GetAttributValue(node, "path", "");
                                        String is_fixed = XmlUtils.GetAttributValue(node, "is_fixed", "");
                                        String parent_handle = XmlUtils.GetAttributValue(node, "parent_handle", "");
                                        BlockReference blockRef = (BlockReference)obj;
                                        // Units keep position_number as text, so a non-numeric
                                        // value does not cause the unit to be skipped.
                                        UnitList.Add(new UnitRecord(DwgID, equipment_id, objId.Handle.Value.ToString(), parent_handle, objId, position_name, acronym, position_number, line_names, blockRef.Position, is_fixed, type, path, strXmlContent));
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                }
                            }


                            #endregion Unit

                            #region UGO
                            else if (xrecDic.Contains(Globals.KeyUGO))
                            {
                                resBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                                if (resBuf != null)
                                {
                                    TypedValue[] tvs = resBuf.AsArray();
                                    strXmlContent = tvs[0].Value.ToString();
                                    // Unlike the other branches, this LoadXml sits outside the
                                    // inner try: malformed UGO XML jumps to the outer catch, which
                                    // ends the whole model-space scan.
                                    doc.LoadXml(strXmlContent);
                                    try
                                    {
                                        XmlNode node = doc.DocumentElement;
                                        String equipment_id = XmlUtils.GetAttributValue(node, "equipment_id", "");
                                        String position_type = XmlUtils.GetAttributValue(node, "position_type", "");
                                        String acronym = XmlUtils.GetAttributValue(node, "acronym", "");
                                        String position_number = XmlUtils.GetAttributValue(node, "position_number", "");
                                        String position_name = XmlUtils.GetAttributValue(node, "position_name", "");
                                        String master_types = BaseUtils.Find_Master_Types(node);
                                        String address_count = XmlUtils.GetAttributValue(node, "address_count", "");
                                        String path = XmlUtils.GetAttributValue(node, "path", "");
                                        String parent_handle = XmlUtils.GetAttributValue(node, "parent_handle", "");
                                        // parent_handle_2 falls back to "-1" instead of "".
                                        String parent_handle2 = XmlUtils.GetAttributValue(node, "parent_handle_2", "-1");
                                        String parent_line = XmlUtils.GetAttributValue(node, "parent_line", "");
                                        String is_fixed = XmlUtils.GetAttributValue(node, "is_fixed", "");
                                        String self_number = XmlUtils.GetAttributValue(node, "self_number", "");

                                        // The literal is passed as the default and compared back,
                                        // so this branch runs when either radiochannel or zkps
                                        // came back as that default; missing values are then taken
                                        // from the equipment entry with the same id in
                                        // Globals.xmlEquipment.
                                        if (XmlUtils.GetAttributValue(node, "radiochannel", "-13@#Ada41a") == "-13@#Ada41a" || XmlUtils.GetAttributValue(node, "zkps", "-13@#Ada41a") == "-13@#Ada41a")
                                        {
                                            XmlNode nodeNeq = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode("equipment[@id='" + equipment_id + "']");
                                            if (nodeNeq != null)
                                            {
                                                if (XmlUtils.GetAttributValue(node, "radiochannel", "-13@#Ada41a") == "-13@#Ada41a")
                                                {
                                                    // The "wireless" parameter's default_value becomes
                                                    // the radiochannel attribute, but only when that
                                                    // default is non-empty.
                                                    String defRadioValue = XmlUtils.GetAttributValue(nodeNeq.SelectSingleNode("params").SelectSingleNode("*[@name='" + "wireless" + "']"), "default_value", "");
                                                    if (defRadioValue != "")
                                                    {
                                                        XmlUtils.SetAttributValue(node, "radiochannel", defRadioValue);
                                                    }

                                                }
                                                if (XmlUtils.GetAttributValue(node, "zkps", "-13@#Ada41a") == "-13@#Ada41a")
                                                {
                                                    String defZKPSValue = XmlUtils.GetAttributValue(nodeNeq.SelectSingleNode("params").SelectSingleNode("*[@name='" + "control_zone" + "']"), "default_value", "");
                                                    if (defZKPSValue != "" || defZKPSValue != "false")
                                                    {
                                                        // zkps is added, with an empty value, only when the
                                                        // catalog default is the text "true"; for any other
                                                        // default the attribute stays absent.
                                                        if (defZKPSValue == "true")
                                                        {
                                                            XmlUtils.SetAttributValue(node, "zkps", "");
                                                        }

                                                    }
                                                }
                                                String defType = XmlUtils.GetAttributValue(nodeNeq.SelectSingleNode("params").SelectSingleNode("*[@name='" + "position_type" + "']"), "default_value", "");
                                                if (defType != "" && position_type != defType)
                                                {
                                                    XmlUtils.SetAttributValue(node, "position_type", defType);
                                                }
                                            }
                                        }

                                        String strPorts = "";
                                        // The "//ports" XPath searches the whole document from its
                                        // root, which here is this UGO's XML, and takes the first
                                        // ports element; its inner XML is stored as the port list.
                                        XmlNode nodePorts = node.SelectSingleNode("//ports");
                                        if (nodePorts != null)
                                        {
                                            strPorts = nodePorts.InnerXml;
                                        }
                                    

                                        String supportedTypes = "";
                                        XmlNodeList nodesPort = node.SelectNodes("//port");
                                        foreach (XmlNode xmlPort in nodesPort)
                                        {
                                            String CurPortSuppTypes = XmlUtils.GetAttributValue(xmlPort, "supported_types", "");
                                            String[] curPortSuppType = CurPortSuppTypes.Split(';');
                                            foreach(String suppType in curPortSuppType)
                                            {
                                                supportedTypes = suppType;
                                                break;
                                            }
                                            break;
                                        }
                                        BlockReference blockRef = (BlockReference)obj;
                                        // The record stores node.OuterXml, which includes any
                                        // catalog defaults written above, rather than the raw
                                        // xrecord text in strXmlContent.
                                        UgoRecord ugo = new UgoRecord(DwgID, equipment_id, objId.Handle.Value.ToString(), parent_handle, parent_line, objId, position_type, position_name, acronym, position_number, blockRef.Position, is_fixed, self_number, master_types, address_count, path, strPorts, node.OuterXml,parent_handle2);
                                        UgoList.Add(ugo);
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                }
                            }
                            #endregion UGO
                        }
                        else if (objId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Line)))
                        {
                            if (xrecDic.Contains(Globals.KeyCabel))
                            {
                                resBuf = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                                if (resBuf != null)
                                {
                                    TypedValue[] tvs = resBuf.AsArray();

                                    strXmlContent = tvs[0].Value.ToString();

                                    try
                                    {
                                        doc.LoadXml(strXmlContent);
                                        XmlNode node = doc.DocumentElement;
                                        String line_name = XmlUtils.GetAttributValue(node, "line_name", "");
                                        String type = XmlUtils.GetAttributValue(node, "type", "");
                                        String path = XmlUtils.GetAttributValue(node, "path", "");
                                        String new_id = XmlUtils.GetAttributValue(node, "id", "");

                                        // The same entity is reopened as a Curve so its length can
                                        // be measured as the distance at its end parameter.
                                        Curve ctmp = (Curve)tr.GetObject(objId, OpenMode.ForRead);
                                        // A line shorter than the global point tolerance is erased
                                        // and kept out of LineList; when the drawing is read from
                                        // disk, the erasure is saved only if the caller commits.
                                        if (ctmp.GetDistanceAtParameter(ctmp.EndParam) < Tolerance.Global.EqualPoint)
                                        {
                                            // Erase needs write access, so the object is upgraded,
                                            // erased and downgraded again inside the same
                                            // transaction.
                                            ctmp.UpgradeOpen();
                                            ctmp.Erase();
                                            ctmp.DowngradeOpen();
                                        }
                                        else
                                        {

                                            // The cable record keeps the Line's own start and end
                                            // points; the UGO check later matches them exactly
                                            // against device positions.
                                            LineList.Add(new CabelRecord(objId, objId.Handle.Value.ToString(), DwgID, line_name, type, ((Line)obj).StartPoint, ((Line)obj).EndPoint, path, new_id, strXmlContent));

                                        }

                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                }

                            }
                        }
                    }

                    #region Containers

                    //KeyContainer
                    resBuf = obj.GetXDataForApplication(Globals.KeyContainer);
                    // Containers are stored as xdata, not as an xrecord. The first typed value is
                    // the registered application name, so the XML is read from the second value,
                    // which needs at least two entries.
                    if (resBuf != null)
                    {
                        // The as cast gives null for anything that is not a Polyline; the bounds
                        // call below then runs on that null, and the inner catch skips the entity.
                        Polyline container = obj as Polyline;
                        TypedValue[] tvs = resBuf.AsArray();
                        if (tvs.Count() >= 2)
                        {
                            strXmlContent = tvs[1].Value.ToString();
                            try
                            {
                                doc.LoadXml(strXmlContent);
                                XmlNode node = doc.DocumentElement;
                                String acronym = XmlUtils.GetChildNodeValue(node, "acronym", "");
                                String num = XmlUtils.GetChildNodeValue(node, "num", "");
                                String name = XmlUtils.GetChildNodeValue(node, "name", "");
                                String type = XmlUtils.GetChildNodeValue(node, "type", "");
                                String owner = XmlUtils.GetChildNodeValue(node, "owner", "");
                                String caption = XmlUtils.GetChildNodeValue(node, "caption", "");

                                StructRectangle structRect = UtilsGraphic.GetLimitsOfRectangle(container);

                                // This record's first argument is the hash code of the drawing
                                // path rather than the path itself. The rectangle corners become
                                // two points at Z = 0, from Left/Top to Right/Bottom.
                                ContainerList.Add(new ContainerRecord(DwgID.GetHashCode().ToString(), objId.Handle.Value.ToString(), objId, name, acronym, num, type, owner, caption, new Point3d(structRect.Left, structRect.Top, 0), new Point3d(structRect.Right, structRect.Bottom, 0)));
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }

                    #endregion Containers

                }
            }
            catch
            {

            }

            // Collects each break and riser name once, in first-seen order, so each group is
            // checked only once even when several of its objects are in this drawing.
            List<String> brakerName = new List<string>();
            List<String> riserName = new List<string>();

            foreach (BreakRecord rec in BreakList)
            {
                if (!brakerName.Contains(rec.BreakName))
                {
                    brakerName.Add(rec.BreakName);
                }
            }
            foreach (RiserRecord rec in RiserList)
            {
                if (!riserName.Contains(rec.RiserName))
                {
                    riserName.Add(rec.RiserName);
                }
            }

            #region Проверка	разрывов и стояков
            foreach (String name in brakerName)
            {
                // The matching breaks are looked up in Globals.BreakList, not in the local
                // BreakList; a name missing from the shared list gives a count of 0, and no check
                // is made.
                List<BreakRecord> curBreakList = Globals.BreakList.FindAll(item => item.BreakName == (name));
                if (curBreakList.Count > 0)
                {
                    // A single break with this name is reported as an unpaired count. With more
                    // than two, only the first two are compared.
                    if (curBreakList.Count < 2)
                    {
                        ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                        PErrorRec.DwgName = DwgID;
                        PErrorRec.Handle = curBreakList[0].Handle.ToString();
                        PErrorRec.ErrorType = "Разрывов не парное колличество";
                        PErrorRec.PositName = name;
                        CabelsErrorList.Add(PErrorRec);
                    }
                    else
                    {
                        // For each of the two breaks, the line names computed by BreakUtils are
                        // compared with the line_names attribute stored in its XML; each mismatch
                        // adds its own record under that break's handle.
                        String xml0LineNames = BreakUtils.GetBreakLineNames(curBreakList[0].BreakName);
                        String xml0LineNamesIn = BreakUtils.GetBreakLineNamesIn(curBreakList[0]);
                        String xml0LineNamesOut = BreakUtils.GetBreakLineNamesOut(curBreakList[0]);

                        String xml1LineNames = BreakUtils.GetBreakLineNames(curBreakList[1].BreakName);
                        String xml1LineNamesIn = BreakUtils.GetBreakLineNamesIn(curBreakList[1]);
                        String xml1LineNamesOut = BreakUtils.GetBreakLineNamesOut(curBreakList[1]);

                        XmlDocument doc0 = new XmlDocument();
                        XmlDocument doc1 = new XmlDocument();

                        doc0.LoadXml(curBreakList[0].XmlContent);
                        doc1.LoadXml(curBreakList[1].XmlContent);

                        String b0_line_names = XmlUtils.GetAttributValue(doc0.DocumentElement, "line_names", "");
                        String b1_line_names = XmlUtils.GetAttributValue(doc1.DocumentElement, "line_names", "");

                        if (xml0LineNames != b0_line_names)
                        {
                            ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                            PErrorRec.DwgName = DwgID;
                            PErrorRec.Handle = curBreakList[0].Handle.ToString();
                            PErrorRec.ErrorType = "У разрыва неверные параметры подключенных линий (Исправлено)";
                            PErrorRec.PositName = name;
                            CabelsErrorList.Add(PErrorRec);
                        }

                        if (xml1LineNames != b1_line_names)
                        {
                            ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                            PErrorRec.DwgName = DwgID;
                            PErrorRec.Handle = curBreakList[1].Handle.ToString();
                            PErrorRec.ErrorType = "У разрыва неверные параметры подключенных линий (Исправлено)";
                            PErrorRec.PositName = name;
                            CabelsErrorList.Add(PErrorRec);
                        }


                        // The break lines are updated and the names rewritten for every pair
                        // found, not only for pairs with a mismatch; both calls use the first
                        // break's name, which is shared by the pair.
                        BreakUtils.UpdateBreakLines(curBreakList[0].BreakName);
                        BreakUtils.SetBreakLineNames(curBreakList[0].BreakName);
                    }

                }
            }

            foreach (String name in riserName)
            {
                // Risers are grouped by name through Globals.RiserList in the same way as breaks;
                // a lone riser adds one record.
                List<RiserRecord> curRiserList = Globals.RiserList.FindAll(item => item.RiserName == (name));
                if (curRiserList.Count > 0)
                {
                    if (curRiserList.Count < 2)
                    {
                        ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                        PErrorRec.DwgName = DwgID;
                        PErrorRec.Handle = curRiserList[0].Handle.ToString();
                        PErrorRec.ErrorType = "Стояков должно быть больше одного";
                        PErrorRec.PositName = name;
                        CabelsErrorList.Add(PErrorRec);
                    }
                    else
                    {

                        // Maps each riser handle to its computed incoming line names split on ';'.
                        // Risers with no incoming names are left out and impose nothing on the
                        // others. Two risers with the same handle would make Add throw, and the
                        // caller would record the whole drawing as failed.
                        Dictionary<String, List<String>> dicHandleLines = new Dictionary<string, List<string>>();
                        foreach (RiserRecord rec in curRiserList)
                        {
                            String strNamesIn = RiserUtils.GetRiserLineNamesIn(rec);
                            if (strNamesIn != "")
                            {
                                dicHandleLines.Add(rec.Handle, strNamesIn.Split(';').ToList());
                            }

                        }
                        Boolean isChanged = false;

                        foreach (RiserRecord rec in curRiserList)
                        {

                            XmlDocument docRiser = new XmlDocument();
                            docRiser.LoadXml(rec.XmlContent);
                            // The stored line_names_in and line_names_out attributes are the
                            // values compared against what RiserUtils computes.
                            String recXmlNamesIn = XmlUtils.GetAttributValue(docRiser.DocumentElement, "line_names_in", "");
                            String recXmlNamesOut = XmlUtils.GetAttributValue(docRiser.DocumentElement, "line_names_out", "");
                            String strNamesIn = RiserUtils.GetRiserLineNamesIn(rec);
                            List<String> xmlNamesOut = RiserUtils.GetRiserLineNamesOut(rec.Handle, "");
                            String strNamesOut = RiserUtils.GetRiserLineNamesOut(rec);
                            Boolean linesIsCorrect = true;
                            foreach (KeyValuePair<String, List<String>> lines in dicHandleLines)
                            {
                                if (lines.Key != rec.Handle)
                                {
                                    // Each other riser must share at least one incoming line name; a
                                    // mismatch on any riser of the group flags this one.
                                    if (!lines.Value.Any(recXmlNamesOut.Contains))
                                    {
                                        linesIsCorrect = false;
                                    }
                                }
                            }

                            // A riser is flagged when its stored incoming names differ from the
                            // computed ones, or when the other risers' incoming names fail the
                            // test above; each flagged riser adds its own record.
                            if (recXmlNamesIn != strNamesIn || !linesIsCorrect)
                            {
                                ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                                PErrorRec.DwgName = DwgID;
                                PErrorRec.Handle = rec.Handle.ToString();
                                PErrorRec.ErrorType = "У стояка неверные параметры подключенных линий (Исправлено)";
                                PErrorRec.PositName = name;
                                CabelsErrorList.Add(PErrorRec);
                                isChanged = true;
                            }

                        }
                        if (isChanged)
                        {
                            // The lines of the whole riser group are updated once, through the
                            // first riser, if any riser in the group was flagged.
                            RiserUtils.UpdateRiserLines(curRiserList[0]);
                        }
                    }
                }
            }



            #endregion Проверка	разрывов и стояков

            #region поиск неподключенных линий связи
            // Each unit's stored LineNames is compared with the names computed from its handle; on
            // a mismatch one record is added, naming it a node when Type is "unit" and a cabinet
            // otherwise, and its lines are updated right away.
            foreach (UnitRecord rec in UnitList)
            {
                String strLines = UnitUtils.GetUnitLines(rec.Handle);
                String strLinesCont = UnitUtils.GetContainerLines(rec.Handle);
                if (rec.LineNames != strLines)
                {
                    String posType = "узла";
                    if (rec.Type != "unit")
                    {
                        posType = "шкафа";
                    }

                    ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                    PErrorRec.DwgName = DwgID;
                    PErrorRec.Handle = rec.Handle.ToString();
                    PErrorRec.ErrorType = "У " + posType + " неверные параметры подключенных линий (Исправлено)";
                    PErrorRec.PositName = rec.PositName;
                    CabelsErrorList.Add(PErrorRec);
                    UnitUtils.UpdateUnitLines(rec.Handle);

                }

            }
            // The disconnected-line search works on the Globals lists, not on the LineList
            // collected above; db and tr are used only to open container polylines.
            List<CabelRecord> _LineList = GetDisconnectedCables(db,tr);
            foreach (CabelRecord rec in _LineList)
            {
                ProjectErrorRecord recProjError = new ProjectErrorRecord();
                recProjError.DwgName = DwgID;
                recProjError.Handle = rec.Handle;
                recProjError.ErrorType = "Отсутствует соединение у линии связи";
                recProjError.PositName = rec.lsName;
                CabelsErrorList.Add(recProjError);
            }

            #endregion поиск неподключенных линий связи

            // Checks that every line touching each UGO is bound to one of its ports.
            // Globals.UgoList must hold a UGO with the same handle: otherwise Find returns null,
            // XmlContent throws, and the caller reports the drawing as failed.
            foreach (UgoRecord Ugo in UgoList)
            {
                XmlDocument docCur = new XmlDocument();
                XmlDocument docUgo = new XmlDocument();

                docCur.LoadXml(Ugo.XmlContent);
                docUgo.LoadXml(Globals.UgoList.Find(item => item.Handle == Ugo.Handle).XmlContent);
                Boolean haveErrors = false;
                // A line touches the device only when one of its end points equals the device's
                // insertion point.
                List<CabelRecord> curLines = LineList.FindAll(item => (item.StartPoint == Ugo.Position || item.EndPoint == Ugo.Position));
                XmlNodeList nodeSLaves = docCur.DocumentElement.SelectNodes("//port");

                // Master counts are ports per supported_types string, taken whole; for example,
                // two ports of "A;B" and one of "C" give {"A;B": 2, "C": 1}.
                Dictionary<String, int> PortCountMasterType = new Dictionary<string, int>();
                Dictionary<String, int> PortCountSlaveType = new Dictionary<string, int>();
                foreach (XmlNode node in nodeSLaves)
                {
                    String supportedTypes = XmlUtils.GetAttributValue(node, "supported_types", "");
                    if (PortCountMasterType.ContainsKey(supportedTypes))
                    {
                        PortCountMasterType[supportedTypes] += 1;
                    }
                    else
                    {
                        PortCountMasterType[supportedTypes] = 1;
                    }
                    String line_name = XmlUtils.GetAttributValue(node, "line_name", "");
                    if (line_name != "")
                    {
                        int linesCount = curLines.FindAll(item => item.lsName == line_name).Count;
                    }
                }

                List<String> CurLineTypeList = new List<String>();

                // Slave counts are distinct line names per cable type, taken from the lines
                // touching the device: segments sharing a name count once, and a name already seen
                // under one type is not counted again under another.
                foreach (CabelRecord rec in curLines)
                {
                    if (!CurLineTypeList.Contains(rec.lsName))
                    {
                        CurLineTypeList.Add(rec.lsName);
                        if (PortCountSlaveType.ContainsKey(rec.type))
                        {
                            PortCountSlaveType[rec.type] += 1;
                        }
                        else
                        {
                            PortCountSlaveType[rec.type] = 1;
                        }
                    }
                }

                // Removals and additions are collected and applied after the loop, because the key
                // set of a Dictionary cannot change while it is being enumerated.
                List<String> listToRemove = new List<String>();
                Dictionary<String, int> dicToAdd = new Dictionary<string, int>();
                foreach (KeyValuePair<String, int> masterLine in PortCountMasterType)
                {

                    // A composite key is narrowed to the types actually present among the touching
                    // lines. With none present it is dropped; with one present its count moves to
                    // that single type; with two or more present (isActive) it is kept as it is.
                    String[] strTypes = masterLine.Key.Split(';');
                    if (strTypes.Count() > 1)
                    {
                        Boolean isActive = false;
                        String curSupportedType = "";
                        foreach (string str in strTypes)
                        {

                            if (PortCountSlaveType.ContainsKey(str))
                            {
                                if (curSupportedType == "")
                                {
                                    curSupportedType = str;
                                }
                                else
                                {
                                    curSupportedType = curSupportedType + ";" + str;
                                    isActive = true;
                                }
                            }
                        }
                        // For example, ports {"A;B": 2, "C": 1} with touching lines of type A
                        // only: "A;B" narrows to "A", its 2 goes to dicToAdd["A"], and "C" is
                        // dropped because no line has that type, leaving {"A": 2}.
                        if (curSupportedType == "")
                        {
                            listToRemove.Add(masterLine.Key);
                        }
                        else if (!isActive)
                        {
                            if (PortCountMasterType.ContainsKey(curSupportedType))
                            {
                                PortCountMasterType[curSupportedType] += PortCountMasterType[masterLine.Key];
                            }
                            else if (dicToAdd.ContainsKey(curSupportedType))
                            {
                                dicToAdd[curSupportedType] += PortCountMasterType[masterLine.Key];
                            }
                            else
                            {
                                dicToAdd[curSupportedType] = PortCountMasterType[masterLine.Key];
                            }

                            listToRemove.Add(masterLine.Key);
                        }
                    }
                    else
                    {
                        // A single-type port whose type matches no touching line is dropped.
                        if (!PortCountSlaveType.ContainsKey(masterLine.Key))
                        {
                            listToRemove.Add(masterLine.Key);
                        }
                    }

                }
                foreach (String key in listToRemove)
                {
                    PortCountMasterType.Remove(key);
                }
                foreach (KeyValuePair<String, int> key in dicToAdd)
                {
                    PortCountMasterType.Add(key.Key, key.Value);
                }

                List<String> listToRemove2 = new List<String>();

                // A line type that is not itself a port key but appears inside a remaining
                // composite key is treated as covered and removed; for example, master {"A;B"}
                // removes slave types A and B.
                foreach (KeyValuePair<String, int> line in PortCountSlaveType)
                {
                    Boolean isSub = false;
                    if (!PortCountMasterType.ContainsKey(line.Key))
                    {
                        foreach (KeyValuePair<String, int> masterLine in PortCountMasterType)
                        {
                            String[] strTypes = masterLine.Key.Split(';');

                            if (strTypes.Contains(line.Key))
                            {
                                isSub = true;
                                break;
                            }
                        }
                    }

                    if (isSub)
                    {
                        listToRemove2.Add(line.Key);
                    }
                }
                foreach (String key in listToRemove2)
                {
                    PortCountSlaveType.Remove(key);
                }

                List<String> matchedMaster = new List<string>();
                List<String> errMatches = new List<String>();
                String mt = "";
                // Every line of each remaining slave type is tested; a line is reported when
                // LinkObjects.CanChangeUgo allows it and no port in this UGO's XML carries its
                // line_name.
                foreach (KeyValuePair<String, int> line in PortCountSlaveType)
                {

                    Boolean isMaster = XmlUtils.IsMasterType(Ugo.master_types, line.Key);
                    List<CabelRecord> lineRecords = curLines.FindAll(item => item.type == line.Key);
                    foreach (CabelRecord rec in lineRecords)
                    {
                        XmlNode matchNode = docCur.DocumentElement.SelectSingleNode("//port[@line_name='" + rec.lsName + "']");
                        if ((LinkObjects.CanChangeUgo(Ugo.Handle, line.Key, rec.lsName) && matchNode == null) ||
                           (LinkObjects.CanChangeUgo(Ugo.Handle, line.Key, rec.lsName) && matchNode == null))
                        {
                            if (mt != "")
                            {
                                // The report text is built as a ", "-separated list and checked
                                // before each append, so each line name appears only once.
                                if (!mt.Split(new[] { ", " }, StringSplitOptions.None).Contains(rec.lsName))
                                {
                                    mt += ", " + rec.lsName;
                                }
                            }
                            else
                            {
                                mt = rec.lsName;
                            }
                        }
                    }
                }


                // One record per UGO lists all the offending line names, and the record's XML is
                // reassigned before the write-back below.
                if (mt != "")
                {
                    ProjectErrorRecord PErrorRec = new ProjectErrorRecord();
                    PErrorRec.DwgName = DwgID;
                    PErrorRec.Handle = Ugo.Handle.ToString();
                    PErrorRec.ErrorType = "Неправильное подключение линий - " + mt;
                    PErrorRec.PositName = Ugo.PositName;
                    CabelsErrorList.Add(PErrorRec);
                    Ugo.XmlContent = docCur.OuterXml;
                }
            }

            // Writes the local UGO records and the shared unit, riser and break lists back inside
            // the caller's transaction, so these writes are kept or dropped together with
            // everything else the check changed.
            BaseUtils.UpdateDwg(tr, null, UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
        }

        /// <summary>
        /// Returns every line in Globals.LineList that has an end not connected to anything. The
        /// method counts how often each point occurs among the positions of all device kinds and
        /// the end points of all lines. An end is connected when its point occurs at least twice,
        /// since the line's own end counts once, or when it lies on a container polyline. For
        /// example, a line from (0,0) to (10,0) with a device at (0,0) gives counts (0,0)=2 and
        /// (10,0)=1, so the far end must lie on a container.
        /// </summary>
        public static List<CabelRecord> GetDisconnectedCables(Database db, Transaction tr)
        {
            // Словарь для хранения точек и их количества
            Dictionary<Point3d, int> pointCounts = new Dictionary<Point3d, int>();

            // Считаем все точки устройств
            foreach (var device in Globals.UgoList)
            {
                Point3d position = device.Position;
                if (pointCounts.ContainsKey(position))
                {
                    pointCounts[position]++;
                }
                else
                {
                    pointCounts[position] = 1;
                }
            }

            foreach (var device in Globals.RiserList)
            {
                Point3d position = device.Position;
                if (pointCounts.ContainsKey(position))
                {
                    pointCounts[position]++;
                }
                else
                {
                    pointCounts[position] = 1;
                }
            }

            foreach (var device in Globals.BreakList)
            {
                Point3d position = device.Position;
                if (pointCounts.ContainsKey(position))
                {
                    pointCounts[position]++;
                }
                else
                {
                    pointCounts[position] = 1;
                }
            }
            foreach (var device in Globals.BoxList)
            {
                Point3d position = device.Position;
                if (pointCounts.ContainsKey(position))
                {
                    pointCounts[position]++;
                }
                else
                {
                    pointCounts[position] = 1;
                }
            }
            foreach (var device in Globals.UnitList)
            {
                Point3d position = device.Position;
                if (pointCounts.ContainsKey(position))
                {
                    pointCounts[position]++;
                }
                else
                {
                    pointCounts[position] = 1;
                }
            }

            // Считаем все точки начала и конца соединительных линий
            foreach (var line in Globals.LineList)
            {
                // An end point with no value is never counted and makes the line disconnected
                // below.
                if (line.StartPoint.HasValue)
                {
                    if (pointCounts.ContainsKey(line.StartPoint.Value))
                    {
                        pointCounts[line.StartPoint.Value]++;
                    }
                    else
                    {
                        pointCounts[line.StartPoint.Value] = 1;
                    }
                }

                if (line.EndPoint.HasValue)
                {
                    if (pointCounts.ContainsKey(line.EndPoint.Value))
                    {
                        pointCounts[line.EndPoint.Value]++;
                    }
                    else
                    {
                        pointCounts[line.EndPoint.Value] = 1;
                    }
                }
            }

            // Список для хранения отсоединённых соединительных линий
            List<CabelRecord> disconnectedLines = new List<CabelRecord>();

            foreach (var line in Globals.LineList)
            {
                bool isStartConnected = false;
                bool isEndConnected = false;
                if (line.StartPoint.HasValue)
                {
                    int count;
                    if (pointCounts.TryGetValue(line.StartPoint.Value, out count))
                    {
                        // Two lines sharing an end count each other as connected. A line whose
                        // start and end are the same point reaches 2 on its own.
                        isStartConnected = count >= 2;
                        if (!isStartConnected)
                        {
                            if(Globals.ContainerList!=null && Globals.ContainerList.Count > 0)
                            {
                                Polyline polyline = new Polyline();
                                foreach (ContainerRecord container in Globals.ContainerList)
                                {
                                    ObjectId objId = ObjectId.Null;
                                    // Container handles are kept as decimal text and turned back
                                    // into upper-case hex before lookup; for example, "42" becomes
                                    // "2A". Text that is not numeric makes ToInt64 throw, and no
                                    // catch here stops it.
                                    String handle = System.Convert.ToString(System.Convert.ToInt64(container.Handle), 16).ToUpper();
                                    objId = RepStructShemaNew.HandleToObjectId(handle, db);
                                    // The handle must name a Polyline in db; any other object type
                                    // makes this cast throw.
                                    polyline = (Polyline)tr.GetObject(objId, OpenMode.ForRead);
                                    // A lone end is still accepted when it lies on any container
                                    // outline; the loop stops at the first container that matches.
                                    if (RepStructShemaNew.IsPointOnPolyline(polyline, line.StartPoint.Value))
                                    {
                                        isStartConnected = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isStartConnected = false;
                    }
                }
                else
                {
                    isStartConnected = false;
                }

                if (line.EndPoint.HasValue)
                {
                    int count;
                    if (pointCounts.TryGetValue(line.EndPoint.Value, out count))
                    {
                        // The end point is checked the same way: the count first, then the
                        // container outlines.
                        isEndConnected = count >= 2;
                        if (!isEndConnected)
                        {
                            if (Globals.ContainerList != null && Globals.ContainerList.Count > 0)
                            {
                                Polyline polyline = new Polyline();
                                foreach (ContainerRecord container in Globals.ContainerList)
                                {
                                    ObjectId objId = ObjectId.Null;
                                    String handle = System.Convert.ToString(System.Convert.ToInt64(container.Handle), 16).ToUpper();
                                    objId = RepStructShemaNew.HandleToObjectId(handle, db);
                                    polyline = (Polyline)tr.GetObject(objId, OpenMode.ForRead);
                                    if (RepStructShemaNew.IsPointOnPolyline(polyline, line.EndPoint.Value))
                                    {
                                        isEndConnected = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isEndConnected = false;
                    }
                }
                else
                {
                    isEndConnected = false;
                }

                // A line is reported when either end is unconnected, so a line that is free at
                // both ends appears only once.
                if (!isStartConnected || !isEndConnected)
                {
                    disconnectedLines.Add(line);
                }

            }
            return disconnectedLines;
        }


    }
}
