/*
 * Keeps the shared list of symbol records, Globals.UgoList, in step with a project's drawings, and
 * derives position numbers and display names from it. ClearUgoList walks every drawing in
 * Globals.DwgList, using the open document or reading the file into a side database. For each
 * drawing, DwgClearUGO scans model space, reusing records already in the list and parsing new ones
 * from each object's XML entry. Records found in no drawing are then dropped. The position and
 * name helpers read the same list, so their answers reflect whatever it holds at the time. LoadImg
 * fills the shared image cache for a catalog node from URLs or local files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Drawing;
using System.Windows.Forms;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace TelroVex
{
    class UgoUtils
    {
        //определение уникальности позиции
        public static bool IsUniquePosition(string UgoHandle)
        {
            bool result = true;
            // Looks the record up by handle. If no record has this handle there is nothing to
            // compare, so the handle counts as unique.
            UgoRecord CurRecord = Globals.UgoList.Find(Item => Item.Handle == UgoHandle);
            if (CurRecord == null)
            {
                return result;
            }
            for (int i = 0; i <= Globals.UgoList.Count - 1; i++)
            {
                // Only other records with the same acronym, a non-empty number and no dot in their
                // name compete, and the record's own name is not checked for a dot. Numbers are
                // compared as strings, so "01" and "1" do not clash.
                if (CurRecord.Acronym == Globals.UgoList[i].Acronym && Globals.UgoList[i].Handle != UgoHandle &&
                    Globals.UgoList[i].PositNumber != "" && Globals.UgoList[i].PositName.IndexOf(".") < 0)
                    if (CurRecord.PositNumber == Globals.UgoList[i].PositNumber)
                    {
                        return false;
                    }
            }
            return result;
        }

        //подбор доступной позиции
        public static string GetUniquePosition(string Acronym, string PositType)
        {
            // Returns the lowest number from 1 upward that FindPosition does not find for the
            // acronym. Example: with 1, 2 and 4 in use, 1 and 2 are found but 3 is not, so "3" is
            // returned. For the type "none" FindPosition always gives -1, so the answer is "1".
            int result = 1;
            int MaxPos = GetMaxPosition(Acronym, PositType);
            if (MaxPos >= 1)
            {
                for (int i = 1; i <= MaxPos; i++)
                {
                    int tmp = FindPosition(Acronym, PositType, i);
                    if (tmp < 0)
                    {
                        result = i;
                        return result.ToString();
                    }
                }
                result = MaxPos + 1;
            }
            return result.ToString();
        }

        //максимальное значение позиции
        public static int GetMaxPosition(string Acronym, string PositType)
        {
            // Positions are unbounded, so GetUniquePosition's search has no upper limit of its own
            // and stops at the first free number.
            return Int32.MaxValue;  //позиции не ограничены
        }

        //очистка списка интеллектуалок
        public static void ClearUgoList()
        {
            // Collects every record still present in some drawing. DwgClearUGO returns the same
            // instances it finds in Globals.UgoList, so Contains below matches them by reference,
            // since UgoRecord does not override Equals.
            List<UgoRecord> MarkedUgo = new List<UgoRecord>();
            bool ReadFailed = false;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            foreach (string DwgName in Globals.DwgList)
            {
                //uploading xml-part to list
                Document DwgDoc = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + DwgName);

                // A drawing that is not open in the editor is read from the project's Dwg folder
                // into a side database, and the active document is locked meanwhile.
                if (DwgDoc == null)
                {
                    DwgDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    using (DwgDoc.LockDocument())
                    {
                        using (Database MyDb = new Database(false, true))
                        {
                            try
                            {
                                // OpenForReadAndAllShare lets others keep using the file while it
                                // is read. CloseInput(true) loads the whole file before the scan.
                                MyDb.ReadDwgFile(Globals.project_path + "\\Dwg\\" + DwgName, FileOpenMode.OpenForReadAndAllShare, false, "");
                                MyDb.CloseInput(true);
                            }
                            catch (System.Exception ee)
                            {
                                // A failed read is reported. The finally block still scans
                                // the side database, so a drawing that failed to load contributes
                                // no records, and the list is then left unpruned.
                                doc.Editor.WriteMessage("error:" + ee.Message);
                                ReadFailed = true;
                            }
                            finally
                            {
                                MarkedUgo.AddRange(DwgClearUGO(doc, MyDb, DwgName));
                            }
                        }
                    }
                }
                else
                {
                    // An open drawing is scanned through its own database while its document is
                    // locked.
                    using (DwgDoc.LockDocument())
                    {
                        MarkedUgo.AddRange(DwgClearUGO(doc, DwgDoc.Database, DwgName));
                    }
                }
            }


            // A drawing that could not be read gives no record of its symbols, so nothing is removed.
            if (ReadFailed)
            {
                return;
            }

            // Removals go through a separate list because removing from Globals.UgoList inside the
            // foreach over it would throw.
            List<UgoRecord> DeleteList = new List<UgoRecord>();
            foreach (UgoRecord ug in Globals.UgoList)
            {
                if (!MarkedUgo.Contains(ug))
                {
                    DeleteList.Add(ug);
                }
            }
            foreach (UgoRecord ug in DeleteList)
            {
                Globals.UgoList.Remove(ug);
            }
        }


        //вычищаем список интеллектуалок открытого в данный момент чертежа
        public static List<UgoRecord> DwgClearUGO(Document doc, Database db, string DwgName)
        {
            // Returns the records for every model-space object that carries the Globals.KeyUGO
            // entry. Objects already in Globals.UgoList keep their record; new ones are parsed
            // from XML, added to the global list and returned too. The result is therefore the
            // drawing's full set of live records, which ClearUgoList relies on to decide what to
            // keep.
            List<UgoRecord> result = new List<UgoRecord>();
            string DwgID = BaseUtils.GetDwgID(DwgName);

            using (OpenCloseTransaction tran = db.TransactionManager.StartOpenCloseTransaction())
            {
                if (db.BlockTableId == ObjectId.Null)
                {  //just in case
                    return result;
                }

                BlockTable blkTbl = (BlockTable)tran.GetObject(db.BlockTableId, OpenMode.ForRead);
                //дано: таблица блоков
                //нужно: модель - пространство листов
                BlockTableRecord mspace = tran.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // An erased model space yields no records.
                if (mspace.IsErased)
                {
                    return result;
                }

                foreach (ObjectId objId in mspace)
                {
                    if (objId.IsErased)
                    {
                        continue;
                    }
                    DBObject dbObj = tran.GetObject(objId, OpenMode.ForRead);
                    if (dbObj == null)
                    {
                        continue;
                    }

                    // Only objects whose extension dictionary holds the Globals.KeyUGO entry are
                    // treated as symbols; everything else is skipped.
                    ObjectId extention = dbObj.ExtensionDictionary;
                    if (extention == ObjectId.Null)
                    {
                        continue;
                    }

                    DBDictionary dict = (DBDictionary)tran.GetObject(extention, OpenMode.ForRead);
                    if (!(dict.Contains(Globals.KeyUGO)))
                    {
                        continue;
                    }

                    // Handles are stored as the decimal string of Handle.Value, the same form that
                    // DeleteUgoByID compares against.
                    string StrHandle = (dbObj.Handle.Value).ToString();

                    // A known handle is returned as it is and not parsed again, so changes made to
                    // the record in memory survive a rescan.
                    UgoRecord previus = Globals.UgoList.Find(item => item.Handle == StrHandle);
                    if (previus != null)
                    {
                        result.Add(previus);
                        continue;
                    }

                    ResultBuffer rb = BaseUtils.GetXrecordByObject(tran, dbObj, Globals.KeyUGO);
                    if (rb == null)
                    {
                        continue;
                    }
                    if (dbObj.IsErased)
                    {
                        continue;
                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    string StrRec = "";
                    // The XML text is taken from the first value of the object's Xrecord.
                    TypedValue[] arrValue = rb.AsArray();
                    StrRec = arrValue[0].Value.ToString();
                    xmlDoc.LoadXml(StrRec);

                    try
                    {
                        XmlNode SelectedNode = xmlDoc.DocumentElement;

                        string EquipmentID = XmlUtils.GetAttributValue(SelectedNode, "equipment_id");
                        string PositType = XmlUtils.GetAttributValue(SelectedNode, "position_type");
                        string Acronym = XmlUtils.GetAttributValue(SelectedNode, "acronym");
                        string PositNumber = XmlUtils.GetAttributValue(SelectedNode, "position_number");
                        string PositName = XmlUtils.GetAttributValue(SelectedNode, "position_name");
                        string Master_Types = BaseUtils.Find_Master_Types(SelectedNode);
                        string address_count = XmlUtils.GetAttributValue(SelectedNode, "address_count");
                        string path = XmlUtils.GetAttributValue(SelectedNode, "path");
                        string parent_handle = XmlUtils.GetAttributValue(SelectedNode, "parent_handle");
                        // A missing second parent becomes "-1", which the UgoRecord constructor
                        // treats as none.
                        string parent_handle_2 = XmlUtils.GetAttributValue(SelectedNode, "parent_handle_2", "-1");
                        string parent_line = XmlUtils.GetAttributValue(SelectedNode, "parent_line");

                        string IsFixed = XmlUtils.GetAttributValue(SelectedNode, "is_fixed");
                        string self_number = XmlUtils.GetAttributValue(SelectedNode, "self_number");

                        // If the zkps name matches no ZKPS record, Find returns null and the call
                        // throws. The catch below reports it, and this object then gets no record.
                        if (XmlUtils.GetAttributValue(SelectedNode, "zkps") != "")
                        {
                            ZKPSRecord ZKPS_Rec = Globals.ZKPSList.Find(item => item.Name == XmlUtils.GetAttributValue(SelectedNode, "zkps"));
                            ZKPS_Rec.Add_UGO(dbObj.Handle.Value.ToString());
                        }

                        string Ports = "";
                        // The leading // searches the whole XML document, so the first ports
                        // element anywhere in it is used. Its inner markup is kept as a string.
                        XmlNode PortsNode = SelectedNode.SelectSingleNode("//ports");

                        if (PortsNode != null)
                        {
                            Ports = PortsNode.InnerXml;
                        }

                        // An object with the key that is not a block reference throws here. The
                        // catch reports it, and no record is created for it.
                        BlockReference BkRef = (BlockReference)dbObj;
                        UgoRecord ug = new UgoRecord(DwgID, EquipmentID, StrHandle, parent_handle, parent_line, objId, PositType,
                            PositName, Acronym, PositNumber, BkRef.Position, IsFixed, self_number, Master_Types, address_count, path, Ports, StrRec, parent_handle_2);

                        // The new record joins Globals.UgoList at once, so a later rescan finds it
                        // by handle and reuses it.
                        Globals.UgoList.Add(ug);
                        // Dynamic blocks are also registered in RangeUgoList by their radiochannel
                        // value: master or repeater as "radio", slave or none as "noradio". Any
                        // other value registers nothing, and ContainsKey keeps a record from being
                        // added twice.
                        if (BkRef.IsDynamicBlock)
                        {
                            string repeater_type = XmlUtils.GetAttributValue(SelectedNode, "radiochannel");
                            if (repeater_type == "master" || repeater_type == "repeater")
                            {
                                if (!Globals.RangeUgoList.ContainsKey(ug))
                                {
                                    Globals.RangeUgoList.Add(ug, "radio");
                                }
                            }
                            else if (repeater_type == "slave" || repeater_type == "none")
                            {
                                if (!Globals.RangeUgoList.ContainsKey(ug))
                                {
                                    Globals.RangeUgoList.Add(ug, "noradio");
                                }
                            }
                        }

                        result.Add(ug);

                        BaseUtils.MoveObjectUp(tran, BkRef);
                    }
                    catch (System.Exception ee)
                    {
                        doc.Editor.WriteMessage("error:" + ee.Message);
                    }
                }
                tran.Commit();
            }
            return result;
        }



        //определение индекса позиции по обозначению и имени
        public static int FindPosition(string Acronym, string PositType, int PositionNumber)
        {
            // Returns the index in Globals.UgoList of the first record with the acronym, a
            // non-empty number and no dot in its name whose PositNumber equals the number's
            // decimal text, or -1. PositType matters only when it is "none", which always gives
            // -1. Example: 7 matches a record numbered "7" but not one numbered "07".
            int result = -1;
            if (PositType == "none")
            {
                return result;
            }
            for (int i = 0; i <= Globals.UgoList.Count - 1; i++)
            {
                if (Acronym == Globals.UgoList[i].Acronym && Globals.UgoList[i].PositNumber != "" &&
                    Globals.UgoList[i].PositName.IndexOf(".") < 0)
                    if (PositionNumber.ToString() == Globals.UgoList[i].PositNumber)
                    {
                        return i;
                    }
            }
            return result;
        }

        //изменение позиций по хэндлу
        public static void EditPosition(string StrHandle, string Acronym, string PositNumber, string PositName, string Path)
        {
            // Updates the first record with the handle and stops; an unknown handle changes
            // nothing. IsChanged is not set here.
            for (int i = 0; i <= Globals.UgoList.Count - 1; i++)
            {
                if (Globals.UgoList[i].Handle == StrHandle)
                {
                    Globals.UgoList[i].Acronym = Acronym;
                    Globals.UgoList[i].PositNumber = PositNumber;
                    Globals.UgoList[i].PositName = PositName;
                    Globals.UgoList[i].Path = Path;
                    return;
                }
            }
        }

        //определение линии по name интеллектуалки
        public static string GetLineLimbersFromUgo(string lsName)
        {
            // Takes the trailing run of digits, dots, commas and asterisks and returns the part
            // before its first dot, or "" when the run has no dot. Example: "AB12.5" gives the run
            // "12.5" and the result "12". "K3" gives "3", which has no dot, so the result is "".
            // "X.7" gives "" because nothing precedes the dot.
            string MainUgo_Lines = "";
            if (lsName != "")
            {
                // Characters are appended while scanning from the end, so the run is built
                // backwards and reversed afterwards.
                for (int i = lsName.Length - 1; i >= 0; i--)
                {
                    if (!char.IsDigit(lsName[i]) &&
                        lsName[i] != '.' && lsName[i] != ',' &&
                        lsName[i] != '*')
                    {
                        break;
                    }
                    else
                    {
                        MainUgo_Lines += lsName[i].ToString();
                    }
                }

                if (MainUgo_Lines.Length > 0)
                {
                    MainUgo_Lines = ClassUtils.Reverse(MainUgo_Lines);
                }

            }
            if (MainUgo_Lines.IndexOf(".") >= 0)
            {
                string[] tmp_mass = MainUgo_Lines.Split(new char[] { '.' });
                // Splitting a string that contains a dot yields at least two parts, so the first
                // part is used whenever a dot is present.
                if (tmp_mass.Count() >= 2)
                {
                    MainUgo_Lines = tmp_mass[0];
                }
            }
            else
            {
                MainUgo_Lines = "";
            }

            return MainUgo_Lines;
        }



        //значение name для типа привязки
        public static string GetUgoName(string Path, string MainUgo_Lines, string PositType, string Acronym, string UgoNumber, string addressCnt, string SelfNumber)
        {
            // Builds the display name by position type. For address, incr and addressv with a line
            // number, the name is Path, then Acronym, then the lines, a dot and the number;
            // without an acronym a dot follows Path. Example: Path "", Acronym "KL", lines "2",
            // number "5" and count "3" give "KL2.5..7".
            string name;
            if (PositType == "address" || PositType == "incr" || PositType == "addressv")
            {
                if (MainUgo_Lines != "")
                {
                    // An empty or null count is treated as one address, which leaves the number as
                    // a single value.
                    if (addressCnt == "" || addressCnt == null)
                    {
                        addressCnt = "1";
                    }
                    // A count or number that is not an integer makes int.Parse throw, and this
                    // method does not catch it.
                    int adrCnt = int.Parse(addressCnt);
                    if (adrCnt > 1 && UgoNumber != "")
                    {
                        // With several addresses the number becomes a range from the number to
                        // number + count - 1. int.Parse also drops leading zeros, so "05" with a
                        // count of 2 gives "5..6".
                        UgoNumber = int.Parse(UgoNumber).ToString() + ".." + (int.Parse(UgoNumber) + adrCnt - 1).ToString(); ;
                    }
                    if (Acronym != "" && Acronym != null)
                    {
                        if (Path != "")
                        {
                            name = Path + Acronym + MainUgo_Lines + "." + UgoNumber;
                        }
                        else
                        {
                            name = Acronym + MainUgo_Lines + "." + UgoNumber;
                        }
                    }
                    else
                    {
                        if (Path != "")
                        {
                            name = Path + "." + MainUgo_Lines + "." + UgoNumber;
                        }
                        else
                        {
                            name = MainUgo_Lines + "." + UgoNumber;
                        }
                    }

                }
                else
                {
                    // Without a line number, Path, acronym and number run together with no dot.
                    if (Path != "")
                    {
                        name = Path + Acronym + UgoNumber;
                    }
                    else
                    {
                        name = Acronym + UgoNumber;
                    }
                }

                // The asterisk is added only for the line-based form. A SelfNumber with no line
                // number leaves the name unmarked.
                if (SelfNumber != "" && MainUgo_Lines != "")
                {
                    name = name + "*";
                }
            }
            else if (PositType == Globals.SimplePositionType)
            {
                // The simple type ignores Path and the line number.
                name = Acronym + UgoNumber;
            }
            else if (PositType == "none")
            {
                // Type "none" has no displayed name.
                name = "";
            }
            else
            {
                // Any other type uses the plain form of Path, Acronym and number.
                if (Path != "")
                {
                    name = Path + Acronym + UgoNumber;
                }
                else
                {
                    name = Acronym + UgoNumber;
                }
            }

            return name;
        }

        //удаление вставок из списка по id
        public static void DeleteUgoByID(ObjectId id)
        {
            // Removes the first record whose handle equals the object's handle in decimal form.
            // When the record's XML names a ZKPS record, the record is first released from it. An
            // object with no record changes nothing.
            for (int i = 0; i <= Globals.UgoList.Count - 1; i++)
            {
                if (Globals.UgoList[i].Handle == id.Handle.Value.ToString())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(Globals.UgoList[i].XmlContent);

                    // A failure while releasing from the ZKPS record, such as an unknown zkps
                    // name, is ignored so that the record is still removed.
                    try
                    {
                        XmlNode SelectedNode = doc.DocumentElement;
                        if (XmlUtils.GetAttributValue(SelectedNode, "zkps") != "")
                        {
                            ZKPSRecord ZKPS_Rec = Globals.ZKPSList.Find(item => item.Name == XmlUtils.GetAttributValue(SelectedNode, "zkps"));
                            ZKPS_Rec.Del_UGO(Globals.UgoList[i].Handle);
                        }
                    }
                    catch
                    {

                    }
                    Globals.UgoList.Remove(Globals.UgoList[i]);
                    // Returning right after Remove keeps the loop from running on over shifted
                    // indices.
                    return;
                }
            }
        }

        //Загрузка картинки для узла images
        public static void LoadImg(XmlNode xmlnode, string Form_type, bool only_firts = false)
        {
            // Fills Globals._ImageListUgo with a catalog node's images, keyed by the node's code
            // plus a suffix, and never replaces a key that already exists. Any exception,
            // including one from a node without an images child, is swallowed by the outer catch,
            // so callers never see an error.
            try
            {
                // For UGO forms the keys are fixed: code-0 for image type 2, code-1 for type 3,
                // and code-2 upward for each type 1 image in order. Example: tag "T" with three
                // type 1 images fills T-2, T-3 and T-4.
                if (Form_type == "UGO" || Form_type == "UGO_Replace")
                {
                    int i = 2;

                    // The tag attribute takes precedence; code is used only when tag is empty.
                    string code = XmlUtils.GetAttributValue(xmlnode, "tag");
                    if (code == "")
                    {
                        code = XmlUtils.GetAttributValue(xmlnode, "code");
                    }

                    string img_index = code + "-" + i.ToString();
                    XmlNode imgNode = xmlnode.SelectSingleNode("images");

                    // When Globals.Connection_successful is set and only_firts is false, images
                    // are downloaded by URL. Otherwise only types 2 and 3 are loaded from the
                    // local Images folder.
                    if (Globals.Connection_successful && !only_firts)
                    {
                        if (imgNode.ChildNodes.Count > 0)
                        {
                            // The type 2 and type 3 downloads each have their own try, so a
                            // failure in one still lets the other and the type 1 images load.
                            try
                            {
                                XmlNode temp_img = imgNode.SelectSingleNode("*[@image_type='2']");
                                if (temp_img != null)
                                {
                                    string Url_img = temp_img.InnerText;
                                    img_index = code + "-0";
                                    if (!Globals._ImageListUgo.ContainsKey(img_index))
                                    {
                                        using (WebClient wc = new WebClient())
                                        {
                                            using (System.IO.Stream stream = wc.OpenRead(Url_img))
                                            {
                                                System.Drawing.Bitmap img_ugo = new System.Drawing.Bitmap(stream);
                                                if (img_ugo != null)
                                                {
                                                    Globals._ImageListUgo.Add(img_index, img_ugo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                XmlNode temp_img = imgNode.SelectSingleNode("*[@image_type='3']");
                                if (temp_img != null)
                                {
                                    string Url_img = temp_img.InnerText;
                                    img_index = code + "-1";
                                    if (!Globals._ImageListUgo.ContainsKey(img_index))
                                    {
                                        using (WebClient wc = new WebClient())
                                        {
                                            using (System.IO.Stream stream = wc.OpenRead(Url_img))
                                            {
                                                System.Drawing.Bitmap img_ugo = new System.Drawing.Bitmap(stream);
                                                if (img_ugo != null)
                                                {
                                                    Globals._ImageListUgo.Add(img_index, img_ugo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // The image_type test inside the loop always passes for these nodes,
                            // because the query already selects type 1.
                            XmlNodeList temp_img_list = imgNode.SelectNodes("*[@image_type='1']");
                            foreach (XmlNode temp_img in temp_img_list)
                            {
                                bool load_img = true;
                                if (temp_img != null)
                                {
                                    // The counter advances for every type 1 node, loaded or not.
                                    // Each node therefore keeps its slot even when its download
                                    // fails or its key is already cached.
                                    img_index = code + "-" + i.ToString();

                                    if (!Globals._ImageListUgo.ContainsKey(img_index))
                                    {

                                        string Url_img;
                                        if (temp_img.Attributes.GetNamedItem("image_type").Value == "1")
                                        {
                                            // Type 1 downloads use the URL with _m inserted before
                                            // .png.
                                            Url_img = temp_img.InnerText.Replace(".png", "_m.png");
                                        }
                                        else
                                        {
                                            load_img = false;
                                            Url_img = "";
                                        }

                                        if (load_img)
                                        {
                                            try
                                            {
                                                using (WebClient wc = new WebClient())
                                                {
                                                    using (System.IO.Stream stream = wc.OpenRead(Url_img))
                                                    {
                                                        System.Drawing.Bitmap img_ugo = new System.Drawing.Bitmap(stream);
                                                        if (img_ugo != null)
                                                        {
                                                            Globals._ImageListUgo.Add(img_index, img_ugo);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.Exception ee)
                                            {
                                                // A failed type 1 download is reported with its URL
                                                // in the active document's editor, and the loop goes
                                                // on.
                                                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                                                ed.WriteMessage(Url_img + " - " + ee.Message + "\n");
                                            }
                                        }
                                    }

                                    i++;
                                }
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            XmlNode temp_img = imgNode.SelectSingleNode("*[@image_type='2']");
                            if (temp_img != null)
                            {
                                // The file name comes from the name attribute with hyphens turned
                                // into underscores and is looked up under the install path's
                                // Images folder. A missing file is skipped.
                                string Url_img = temp_img.Attributes["name"].Value.ToString().Replace("-", "_");
                                img_index = code + "-0";
                                if (!Globals._ImageListUgo.ContainsKey(img_index))
                                {
                                    if (File.Exists(Globals.install_path + @"\Images\" + Url_img))
                                    {
                                        System.Drawing.Image img_ugo = System.Drawing.Image.FromStream(File.OpenRead(Globals.install_path + @"\Images\" + Url_img));
                                        Globals._ImageListUgo.Add(img_index, img_ugo);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            XmlNode temp_img = imgNode.SelectSingleNode("*[@image_type='3']");
                            if (temp_img != null)
                            {
                                string Url_img = temp_img.Attributes["name"].Value.ToString().Replace("-", "_");
                                img_index = code + "-1";
                                if (!Globals._ImageListUgo.ContainsKey(img_index))
                                {
                                    if (File.Exists(Globals.install_path + @"\Images\" + Url_img))
                                    {
                                        System.Drawing.Image img_ugo = System.Drawing.Image.FromStream(File.OpenRead(Globals.install_path + @"\Images\" + Url_img));
                                        Globals._ImageListUgo.Add(img_index, img_ugo);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                }
                else
                {
                    // Other form types number their keys code-0, code-1 and so on, in the order of
                    // all image children.
                    int i = 0;

                    string code = XmlUtils.GetAttributValue(xmlnode, "code");

                    string img_index = code + "-" + i.ToString();
                    XmlNode imgNode = xmlnode.SelectSingleNode("images");

                    if (Globals.Connection_successful)
                    {
                        if (imgNode.ChildNodes.Count > 0)
                        {
                            foreach (XmlNode temp_img in imgNode)
                            {
                                bool load_img = true;
                                if (temp_img != null)
                                {
                                    img_index = code + "-" + i.ToString();

                                    if (!Globals._ImageListUgo.ContainsKey(img_index))
                                    {

                                        string Url_img;
                                        // Only children with a name attribute are downloaded, but
                                        // the URL is still the element text with _m inserted
                                        // before .png.
                                        if (temp_img.Attributes.GetNamedItem("name") != null)
                                        {
                                            Url_img = temp_img.InnerText.Replace(".png", "_m.png");
                                        }
                                        else
                                        {
                                            load_img = false;
                                            Url_img = "";
                                        }

                                        if (load_img)
                                        {
                                            try
                                            {
                                                using (WebClient wc = new WebClient())
                                                {
                                                    using (System.IO.Stream stream = wc.OpenRead(Url_img))
                                                    {
                                                        System.Drawing.Bitmap img_ugo = new System.Drawing.Bitmap(stream);
                                                        if (!Globals._ImageListUgo.ContainsKey(img_index))
                                                        {
                                                            if (img_ugo != null)
                                                            {
                                                                Globals._ImageListUgo.Add(img_index, img_ugo);
                                                            }
                                                        }
                                                    }
                                                }

                                                // Here the counter advances only after a download
                                                // completes, so a child that fails or is skipped
                                                // does not use up a key. When the current key is
                                                // already cached, the counter does not move.
                                                i++;
                                            }
                                            catch (System.Exception ee)
                                            {
                                                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                                                ed.WriteMessage(Url_img + " - " + ee.Message + "\n");
                                            }
                                        }
                                    }


                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
