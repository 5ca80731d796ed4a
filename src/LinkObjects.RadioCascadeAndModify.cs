/*
 * Renumbers radio-linked devices in cascade and keeps in-memory records of drawing objects in step
 * with edits on the drawing. UgoRadioUpdateCascade takes one device record from Globals.UgoList
 * and gives it a position number. It then walks its RadioSlave handles level by level through
 * UgoRadioUpdate, counts the addresses the device spans, and writes the collected records to the
 * active drawing in one transaction. DeleteObjectByHandle erases a drawing object inside the
 * caller's transaction and notes its id in Globals._ids_deleted. ModifyObjectOnDrawing copies a
 * changed object's position, line ends or rectangle into the matching record, choosing the list by
 * a key in its extension dictionary or by container XData on a polyline.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TelroVex.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TelroVex
{
    internal static partial class LinkObjects
    {

        /// <summary>
        /// Renumbers the device with handle ugo_handle and the radio devices reached through its
        /// RadioSlave chain, then writes the touched records to the active drawing. A non-master
        /// with empty parent_handle gets a fresh number, and its subtree is walked with empty path
        /// arguments. A non-master with a parent and a master follow the same steps: they keep or
        /// shift numbers, prune dead handles and compute address_count. It returns silently when
        /// the handle is not in Globals.UgoList. number_is_full is passed by ref to every
        /// UgoRadioUpdate call, so its final value depends on that method.
        /// </summary>
        public static void UgoRadioUpdateCascade(string MainUgoPath, string MainLines, string ugo_handle, string parent_handle = "", bool number_is_full = false)
        {
            // Records in this list are the ones written to the drawing at the end; UgoRadioUpdate
            // receives it by ref and can add to it.
            var UgoDicList = new List<UgoRecord>();
            // Passed by ref to FindFixedNumberRadio in the parent and master branches, and its
            // entries are the ones shifted by sub_number; the parentless branch hands it to
            // UgoRadioUpdate without that call.
            var ListRadioDevises = new List<UgoRecord>();
            // Handles already handled in this cascade; the filters below do not queue a repeater
            // whose handle is here, and the final count reads the numbers of every handle in it.
            var ListSelectedHandle = new List<string>();
            var ListFixedNumbers = new List<int>();
            if (ListSelectedHandle.Contains(ugo_handle))
                return;
            // Lookup is by exact string equality on Handle; with no record nothing is renumbered
            // and nothing is written to the drawing.
            var Ugo = Globals.UgoList.Find(item => item.Handle == ugo_handle);
            if (Ugo == null) 
                return;
            XmlDocument XmlDoc = new XmlDocument();
            // LoadXml throws XmlException when XmlContent is not well-formed XML, and nothing in
            // this method catches it.
            XmlDoc.LoadXml(Ugo.XmlContent);
            XmlNode XmlRoot = XmlDoc.DocumentElement;
            // "master" selects the last branch and any other value is treated as a dependent
            // device; "slave" devices are renumbered, but their own RadioSlave list is not walked.
            var RadioChannel = XmlUtils.GetAttributValue(XmlRoot, "radiochannel");
            var Path = XmlUtils.GetAttributValue(XmlRoot, "path");
            bool IsFixed = Ugo.IsFixed == "1" ? true : false;
            bool IsMaster = false;
            int new_number = 1;
            int sub_number = 0;
            if (RadioChannel == "master")
            {
                IsMaster = true;
            }
            if (!IsMaster)
            {
                //Нижележащей ПС нет
                if (parent_handle == "")
                {
                    // With no parent the device takes the free position that GetUniquePosition
                    // gives for its acronym and position type; Convert.ToInt32 throws if that
                    // value cannot be converted.
                    new_number = Convert.ToInt32(UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType));
                    Ugo.PositNumber = new_number.ToString();
                    Ugo.PositName = UgoUtils.GetUgoName(MainUgoPath, MainLines, Ugo.PositType, Ugo.Acronym, (Ugo.PositNumber), Ugo.address_count, Ugo.self_number);
                    // The number was just reassigned, so the record is marked not fixed and
                    // changed.
                    Ugo.IsFixed = "0";
                    Ugo.IsChanged = true;
                    if (RadioChannel != "slave") //то есть повторитель
                    {
                        var ListToCheck = new List<Tuple<UgoRecord, string>>();
                        var ListCurrLevel = new List<Tuple<UgoRecord, string>>();
                        // RadioSlave holds child handles separated by ';', so "1A2;1B7" gives two
                        // entries and a trailing ';' gives an extra empty one.
                        var HandleList = XmlUtils.GetAttributValue(XmlRoot, "RadioSlave").Split(';');
                        foreach (string handle in HandleList)
                        {
                            // Empty parts and single spaces are skipped; in this branch a handle
                            // with no record is ignored rather than pruned from the attribute.
                            if (handle != "" && handle != " ")
                            {
                                var Item = Globals.UgoList.Find(item => item.Handle == handle);
                                if (Item != null)
                                {
                                    XmlDocument XmlDocItem = new XmlDocument();
                                    XmlDocItem.LoadXml(Item.XmlContent);
                                    XmlNode XmlRootItem = XmlDocItem.DocumentElement;
                                    var RadioChannelItem = XmlUtils.GetAttributValue(XmlRootItem, "radiochannel");
                                    // Because && binds tighter than ||, a slave is always queued
                                    // while a repeater is queued only if its handle is not yet in
                                    // ListSelectedHandle; any other radiochannel value, "master"
                                    // included, is never queued.
                                    if (RadioChannelItem == "slave" || RadioChannelItem == "repeater" && !ListSelectedHandle.Contains(handle))
                                    {
                                        // Each tuple pairs the child record with the handle of the
                                        // device that lists it, so the next step knows the parent.
                                        ListCurrLevel.Add(new Tuple<UgoRecord, string>(Item, Ugo.Handle));
                                    }
                                }
                            }
                        }
                        // Level-by-level walk: whatever a UgoRadioUpdate call puts into
                        // ListToCheck becomes the current level, and a fresh ListToCheck is made
                        // because the old one is now in use. The loop ends once a call leaves
                        // ListToCheck empty.
                        while (ListCurrLevel.Count > 0)
                        {
                            // This parentless walk passes empty path arguments and a start fixed
                            // number of 0; new_number is shared by ref, so numbering continues
                            // across levels.
                            UgoRadioUpdate("", "", ListCurrLevel, ListRadioDevises, 0, ref new_number, ref ListToCheck, ref ListSelectedHandle, ref UgoDicList, ref number_is_full);
                            ListCurrLevel = ListToCheck;
                            ListToCheck = new List<Tuple<UgoRecord, string>>();
                        }
                    }
                    // The device is added after anything the walk added, and its address_count is
                    // left as it was in this branch.
                    UgoDicList.Add(Ugo);
                }
                else
                {
                    var ListHandleInDwgProject = new List<string>();
                    // The returned value is the start fixed number handed to every later
                    // UgoRadioUpdate call.
                    var start_fixed_number = FindFixedNumberRadio(ugo_handle, ref ListRadioDevises, ref ListHandleInDwgProject);
                    // Both MainUgoPath and MainLines must be non-empty for the device to keep its
                    // number and take parent_handle; otherwise it gets a new free number as in the
                    // parentless case.
                    if (MainUgoPath != "" && MainLines != "") //Нижележащая ПС есть
                    {
                        Ugo.ParentHandle = parent_handle;
                        if (XmlUtils.GetAttributValue(XmlRoot, "path") == MainUgoPath) //Устройство находится в той же линии
                        {//то смещаем все устройства ниже на величину смещения источника
                            // The XML still holds the old position_number while PositNumber holds
                            // the current one, and their difference is the shift. Example: "5" in
                            // the XML and PositNumber "8" give sub_number 3, so a dependent at 6
                            // moves to 9. On another path sub_number stays 0 and nothing is
                            // shifted.
                            int main_position_number_old = Convert.ToInt32(XmlUtils.GetAttributValue(XmlRoot, "position_number"));
                            new_number = Convert.ToInt32(Ugo.PositNumber);
                            sub_number = new_number - main_position_number_old;
                        }
                    }
                    else
                    {
                        new_number = Convert.ToInt32(UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType));
                        Ugo.PositNumber = new_number.ToString();
                        Ugo.PositName = UgoUtils.GetUgoName(MainUgoPath, MainLines, Ugo.PositType, Ugo.Acronym, (Ugo.PositNumber), Ugo.address_count, Ugo.self_number);
                        Ugo.IsChanged = true;
                    }
                    //смещаем наебру номер подчиненных радиоустройств
                    if (sub_number != 0)
                    {
                        // Numbers are rewritten as text; a PositNumber that is not integer text
                        // makes Convert.ToInt32 throw.
                        foreach (UgoRecord item in ListRadioDevises)
                        {
                            item.PositNumber =
                                (Convert.ToInt32(item.PositNumber) + sub_number).ToString();
                        }
                    }
                    // The cascade starts counting from the number after the device itself, so a
                    // device at 8 hands 9 to the walk.
                    new_number += 1;
                    // The device is recorded before its children are read, so the repeater filter
                    // and the list given to UgoRadioUpdate already contain it.
                    ListSelectedHandle.Add(ugo_handle);
                    if (RadioChannel != "slave") //то есть повторитель
                    {
                        var ListToCheck = new List<Tuple<UgoRecord, string>>();
                        var ListCurrLevel = new List<Tuple<UgoRecord, string>>();
                        var ListHandleInvalid = new List<string>();
                        var HandleList = XmlUtils.GetAttributValue(XmlRoot, "RadioSlave").Split(';');
                        foreach (string handle in HandleList)
                        {
                            if (handle != "" && handle != " ")
                            {
                                var Item = Globals.UgoList.Find(item => item.Handle == handle);
                                if (Item != null)
                                {
                                    XmlDocument XmlDocItem = new XmlDocument();
                                    XmlDocItem.LoadXml(Item.XmlContent);
                                    XmlNode XmlRootItem = XmlDocItem.DocumentElement;
                                    var RadioChannelItem = XmlUtils.GetAttributValue(XmlRootItem, "radiochannel");
                                    if (RadioChannelItem == "slave" || RadioChannelItem == "repeater" && !ListSelectedHandle.Contains(handle))
                                    {
                                        ListCurrLevel.Add(new Tuple<UgoRecord, string>(Item, Ugo.Handle));
                                    }
                                }
                                else
                                {
                                    // Unlike the parentless branch, handles with no record in
                                    // Globals.UgoList are collected so they can be dropped from
                                    // the stored RadioSlave list.
                                    ListHandleInvalid.Add(handle);
                                }
                            }
                        }
                        // The raw attribute is re-read so that entries are removed from the text
                        // as stored, not from the split array.
                        var RadioSlaveValue = XmlUtils.GetAttributValue(XmlRoot, "RadioSlave");
                        foreach (string handle_invalid in ListHandleInvalid)
                        {
                            // Only entries equal to the handle are removed, so a longer handle
                            // that contains it is kept.
                            RadioSlaveValue = RemoveListEntry(RadioSlaveValue, handle_invalid);
                        }
                        // Doubled separators already stored, for example "a;;c", collapse to "a;c".
                        RadioSlaveValue = RadioSlaveValue.Replace(";;", ";");
                        // The pruned list is set on XmlDoc, the document parsed from
                        // Ugo.XmlContent at the start of this method.
                        XmlUtils.SetAttributValue(XmlRoot, "RadioSlave", RadioSlaveValue);
                        while (ListCurrLevel.Count > 0)
                        {
                            // Here the real path arguments and start_fixed_number go to every
                            // level, unlike the parentless walk.
                            UgoRadioUpdate(MainUgoPath, MainLines, ListCurrLevel, ListRadioDevises, start_fixed_number, ref new_number, ref ListToCheck, ref ListSelectedHandle, ref UgoDicList, ref number_is_full);
                            ListCurrLevel = ListToCheck;
                            ListToCheck = new List<Tuple<UgoRecord, string>>();
                        }
                    }
                    // last_number starts at the next free new_number and is raised to any higher
                    // PositNumber among handled devices. Example: a device at 8, new_number 12
                    // after the walk and a highest child at 11 give last_number 12 and
                    // address_count 12 − 8 = 4.
                    var last_number = new_number;
                    // Handles whose record is no longer in Globals.UgoList are skipped.
                    foreach (string handle in ListSelectedHandle)
                    {
                        var Item = Globals.UgoList.Find(item => item.Handle == handle);
                        if (Item != null)
                        {
                            int position_number = Convert.ToInt32(Item.PositNumber);
                            if (position_number > last_number)
                            {
                                last_number = position_number;
                            }
                        }
                    }
                    // PositNumber is by now the kept or new number; PositName is rebuilt after
                    // address_count so that the name uses the new count.
                    Ugo.address_count = (last_number - Convert.ToInt32(Ugo.PositNumber)).ToString();
                    Ugo.PositName = UgoUtils.GetUgoName(MainUgoPath, MainLines, Ugo.PositType, Ugo.Acronym, (Ugo.PositNumber), Ugo.address_count, Ugo.self_number);
                    Ugo.IsChanged = true;
                    UgoDicList.Add(Ugo);
                }
            }
            else //то есть основная ПС
            {
                // The master branch repeats the steps of the branch with a parent, but it runs
                // whether or not parent_handle is given; parent_handle is stored only when both
                // path arguments are set.
                var ListHandleInDwgProject = new List<string>();
                var start_fixed_number = FindFixedNumberRadio(ugo_handle, ref ListRadioDevises, ref ListHandleInDwgProject);
                if (MainUgoPath != "" && MainLines != "") //Нижележащая ПС есть
                {
                    Ugo.ParentHandle = parent_handle;
                    // As for a dependent device, only a master on MainUgoPath shifts its
                    // dependents; on another path it keeps its number and sub_number stays 0.
                    if (XmlUtils.GetAttributValue(XmlRoot, "path") == MainUgoPath) //Устройство находится в той же линии
                    {//то смещаем все устройства ниже на величину смещения источника
                        int main_position_number_old = Convert.ToInt32(XmlUtils.GetAttributValue(XmlRoot, "position_number"));
                        new_number = Convert.ToInt32(Ugo.PositNumber);
                        sub_number = new_number - main_position_number_old;
                    }
                }
                else
                {
                    new_number = Convert.ToInt32(UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType));
                    Ugo.PositNumber = new_number.ToString();
                    Ugo.PositName = UgoUtils.GetUgoName(MainUgoPath, MainLines, Ugo.PositType, Ugo.Acronym, (Ugo.PositNumber), Ugo.address_count, Ugo.self_number);
                    Ugo.IsChanged = true;
                }
                //смещаем наебру номер подчиненных радиоустройств
                if (sub_number != 0)
                {
                    foreach (UgoRecord item in ListRadioDevises)
                    {
                        item.PositNumber =
                            (Convert.ToInt32(item.PositNumber) + sub_number).ToString();
                    }
                }
                new_number += 1;
                ListSelectedHandle.Add(ugo_handle);
                if (RadioChannel != "slave")
                {
                    var ListToCheck = new List<Tuple<UgoRecord, string>>();
                    var ListCurrLevel = new List<Tuple<UgoRecord, string>>();
                    var ListHandleInvalid = new List<string>();
                    var HandleList = XmlUtils.GetAttributValue(XmlRoot, "RadioSlave").Split(';');
                    foreach (string handle in HandleList)
                    {
                        if (handle != "" && handle != " ")
                        {
                            var Item = Globals.UgoList.Find(item => item.Handle == handle);
                            if (Item != null)
                            {
                                XmlDocument XmlDocItem = new XmlDocument();
                                XmlDocItem.LoadXml(Item.XmlContent);
                                XmlNode XmlRootItem = XmlDocItem.DocumentElement;
                                var RadioChannelItem = XmlUtils.GetAttributValue(XmlRootItem, "radiochannel");
                                // Same filter as above: slaves always, repeaters only while their
                                // handle is not yet in ListSelectedHandle.
                                if (RadioChannelItem == "slave" || RadioChannelItem == "repeater" && !ListSelectedHandle.Contains(handle))
                                {
                                    ListCurrLevel.Add(new Tuple<UgoRecord, string>(Item, Ugo.Handle));
                                }
                            }
                            else
                            {
                                ListHandleInvalid.Add(handle);
                            }
                        }
                    }
                    var RadioSlaveValue = XmlUtils.GetAttributValue(XmlRoot, "RadioSlave");
                    foreach (string handle_invalid in ListHandleInvalid)
                    {
                        RadioSlaveValue = RemoveListEntry(RadioSlaveValue, handle_invalid);
                    }
                    // This collapses doubled separators already stored, for example "a;;c"
                    // becomes "a;c".
                    RadioSlaveValue = RadioSlaveValue.Replace(";;", ";");
                    XmlUtils.SetAttributValue(XmlRoot, "RadioSlave", RadioSlaveValue);
                    while (ListCurrLevel.Count > 0)
                    {
                        UgoRadioUpdate(MainUgoPath, MainLines, ListCurrLevel, ListRadioDevises, start_fixed_number, ref new_number, ref ListToCheck, ref ListSelectedHandle, ref UgoDicList, ref number_is_full);
                        ListCurrLevel = ListToCheck;
                        ListToCheck = new List<Tuple<UgoRecord, string>>();
                    }
                }
                // Same count as in the dependent branch: address_count is last_number minus the
                // master's own number.
                var last_number = new_number;
                foreach (string handle in ListSelectedHandle)
                {
                    var Item = Globals.UgoList.Find(item => item.Handle == handle);
                    if (Item != null)
                    {
                        int position_number = Convert.ToInt32(Item.PositNumber);
                        if (position_number > last_number)
                        {
                            last_number = position_number;
                        }
                    }
                }
                Ugo.address_count = (last_number - Convert.ToInt32(Ugo.PositNumber)).ToString();
                Ugo.PositName = UgoUtils.GetUgoName(MainUgoPath, MainLines, Ugo.PositType, Ugo.Acronym, (Ugo.PositNumber), Ugo.address_count, Ugo.self_number);
                Ugo.IsChanged = true;
                UgoDicList.Add(Ugo);
            }
            // Every record collected in this call is written in one transaction on the active
            // document. The lock is required because the database is changed, and without Commit
            // the changes are rolled back when the transaction is disposed.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using (var locker = doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Only the UGO list argument is filled; the other record kinds are passed as null.
                BaseUtils.UpdateDwg(tr, null, UgoDicList, null, null, null);
                tr.Commit();
            }

        }

        /// <summary>
        /// Erases the object with the given handle text inside the caller's transaction, and the
        /// caller must commit tr for the erase to persist. An empty handle, an id that resolves to
        /// ObjectId.Null, or an object already erased leaves everything unchanged.
        /// </summary>
        public static void DeleteObjectByHandle(Database DB, Transaction tr, string object_handle)
        {
            if (object_handle == "")
            {
                return;
            }
            ObjectId id = BaseUtils.GetObjectIDByHandle(DB, object_handle);
            if (id != ObjectId.Null && !id.IsErased)
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
                if (obj != null)
                {
                    // The id is added only when it is not already listed, so repeated calls leave
                    // no duplicates.
                    if (Globals._ids_deleted.IndexOf(id) < 0)
                    {
                        Globals._ids_deleted.Add(id);
                    }
                    obj.Erase();
                    obj.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies the current geometry of a changed drawing object into its record in the Globals
        /// lists. The kind is set by the first key found in the extension dictionary, in this
        /// order: UGO, unit, riser, break, cable, box, then the two leader kinds. Separately, a
        /// polyline carrying XData for Globals.KeyContainer updates its container rectangle.
        /// </summary>
        public static void ModifyObjectOnDrawing(Autodesk.AutoCAD.ApplicationServices.Document doc, Transaction tr, ObjectId id)
        {
            Database DB = id.Database;
            // Ids that are erased, invalid or without a database are ignored; the object is opened
            // read-only, and attributes are upgraded one by one where they are written.
            if (DB != null && !id.IsErased && id.IsValid)
            {
                DBObject object_item = tr.GetObject(id, OpenMode.ForRead, false);
                if (object_item != null)
                {
                    // Class descriptor compared with id.ObjectClass at the end to recognise
                    // polylines.
                    var PolylineType = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Polyline));
                    ObjectId extdic_id = object_item.ExtensionDictionary;
                    if (extdic_id != ObjectId.Null)
                    {
                        // Scale comes from per-drawing settings looked up by file name without
                        // folder, and it is used only when a UGO block has moved.
                        var dwg_param = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                        var Scale = dwg_param.Scale;
                        DBDictionary extdic_object = tr.GetObject(extdic_id, OpenMode.ForRead) as DBDictionary;
                        // Objects under the UGO, unit, riser, break and box keys are cast to
                        // BlockReference, and cable objects to Line; an object of another type
                        // makes the cast null and the next member access throws.
                        if (extdic_object.Contains(Globals.KeyUGO)) //УГО
                        {
                            var ugo_changed = false;
                            var old_pnt = new Point3d();
                            // Handle.Value.ToString() gives the handle in decimal form, so records
                            // must store handles in that form to be found.
                            var Ugo = Globals.UgoList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            // Only a real change of insertion point counts as a move; ugo_changed
                            // then decides whether links are redrawn.
                            if (Ugo != null && Ugo.Position != (object_item as BlockReference).Position)
                            {
                                old_pnt = Ugo.Position;
                                Ugo.Position = (object_item as BlockReference).Position;
                                ugo_changed = true;
                            }
                            //Ищем текст УГО для монтажной схемы
                            foreach (ObjectId AttId in (object_item as BlockReference).AttributeCollection)
                            {
                                var DbObj = tr.GetObject(AttId, OpenMode.ForRead) as AttributeReference;
                                if (DbObj != null)
                                {
                                    // Each attribute is opened for write and set to rotation 0, so
                                    // its text stays horizontal even when the block is rotated.
                                    DbObj.UpgradeOpen();
                                    DbObj.Rotation = 0;
                                    BlockReference br = object_item as BlockReference;
                                    double width_ugo = 0;
                                    if (br.Bounds != null) 
                                    { 
                                        Extents3d ext = br.Bounds.Value;
                                        width_ugo = (ext.MaxPoint.X - ext.MinPoint.X) / 2;                                        
                                    }
                                }
                            }
                            //обновляем шлейф если девайс перемещён
                            if (Ugo != null && ugo_changed)
                            {
                                // Links are rebuilt only after a move, with the drawing scale and
                                // the new insertion point.
                                LinkUgoOnPosition(doc, Ugo.Handle, Scale, (object_item as BlockReference).Position);
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyUnit)) //ВУ
                        {
                            // Units get the same position copy and attribute rotation as UGO
                            // blocks, but no link update.
                            var Unit = Globals.UnitList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            if (Unit != null && Unit.Position != (object_item as BlockReference).Position)
                            {
                                Unit.Position = (object_item as BlockReference).Position;
                            }
                            foreach (ObjectId AttId in (object_item as BlockReference).AttributeCollection)
                            {
                                var DbObj = tr.GetObject(AttId, OpenMode.ForRead) as AttributeReference;
                                if (DbObj != null)
                                {
                                    DbObj.UpgradeOpen();
                                    DbObj.Rotation = 0;
                                    BlockReference br = object_item as BlockReference;
                                    double width_unit = 0;
                                    if (br.Bounds != null)
                                    {
                                        Extents3d ext = br.Bounds.Value;
                                        width_unit = (ext.MaxPoint.X - ext.MinPoint.X) / 2;
                                    }
                                }
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyRiser)) //Стояк
                        {
                            // Risers, breaks and boxes only have their stored position brought in
                            // line with the block.
                            var Riser = Globals.RiserList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            if (Riser != null && Riser.Position != (object_item as BlockReference).Position)
                            {
                                Riser.Position = (object_item as BlockReference).Position;
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyBreak)) //Разрыв
                        {
                            var Break = Globals.BreakList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            if (Break != null && Break.Position != (object_item as BlockReference).Position)
                            {
                                Break.Position = (object_item as BlockReference).Position;
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyCabel)) //Кабель
                        {
                            var CabelLine = Globals.LineList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            // A cable counts as changed when either end differs; then both ends
                            // are copied so the record matches the whole line.
                            if (CabelLine != null && !(
                                (CabelLine.StartPoint == (object_item as Line).StartPoint && CabelLine.EndPoint == (object_item as Line).EndPoint)))
                            {
                                CabelLine.StartPoint = (object_item as Line).StartPoint;
                                CabelLine.EndPoint = (object_item as Line).EndPoint;
                                // MoveObjectDown runs only for a cable whose ends changed.
                                BaseUtils.MoveObjectDown(tr, object_item as Line);
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyBox))//BOX
                        {
                            var Box = Globals.BoxList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            if (Box != null && Box.Position != (object_item as BlockReference).Position)
                            {
                                Box.Position = (object_item as BlockReference).Position;
                            }
                        }
                        else if (extdic_object.Contains(Globals.KeyLeaderNumCable))//Выноска (коммутации)
                        {
                            // Both leader kinds use the same refresh, which receives the document,
                            // the transaction and the id rather than a record.
                            TelroVex.Helpers.HelperLeader.RefreshAfterMovingLeader(doc, tr, id);
                        }
                        else if (extdic_object.Contains(Globals.KeyLeaderBrandCable))//Выноска (марка кабеля)
                        {
                            TelroVex.Helpers.HelperLeader.RefreshAfterMovingLeader(doc, tr, id);
                        }
                    }
                    // This test runs whether or not the object had an extension dictionary, so a
                    // polyline can update a container after one of the branches above.
                    if (id.ObjectClass == PolylineType)
                    {
                        // Null means the polyline has no XData for that application name, so it is
                        // not treated as a container.
                        var ResBuf = object_item.GetXDataForApplication(Globals.KeyContainer);
                        if (ResBuf != null)
                        {
                            var Container = Globals.ContainerList.Find(Item => Item.Handle == id.Handle.Value.ToString());
                            if (Container != null)
                            {
                                Polyline pline_changed = object_item as Polyline;
                                // The rectangle limits become the left-top and right-bottom
                                // corners with Z set to 0, whatever the polyline's elevation.
                                var rect = UtilsGraphic.GetLimitsOfRectangle(pline_changed);
                                Container.LeftTop = new Point3d(rect.Left, rect.Top, 0);
                                Container.RightBottom = new Point3d(rect.Right, rect.Bottom, 0);
                            }
                        }
                    }
                }
            }
        }

    }
}
