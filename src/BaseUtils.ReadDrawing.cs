/*
 * Reads one DWG file into a separate database, walks its model space, and turns the XML stored in
 * tagged entities into records appended to the shared Globals lists. Most data comes from
 * extension-dictionary xrecords: zones, UGO blocks, cables, boxes, risers, breaks, units and
 * leaders. The rest comes from xdata: containers, sections and areas. For UGO blocks and cables,
 * the entity's layer is compared with the layer named in Globals.xmlEquipment or
 * Globals.xmlSettings; on a mismatch the entity is moved and its xrecord rewritten. All work runs
 * in one transaction, and UpdateDwg receives the lists before the commit. When any layer changed,
 * the file is saved over itself.
 */
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using WinForms = System.Windows.Forms;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// Builds global records from a single drawing path. It returns without doing anything when
        /// the path is empty or names no existing file; that check comes before FlagClear, so
        /// earlier entries stay in place in that case. With FlagClear set, the path goes to
        /// ClearGlobalList before any entity is read. Without it, new records are appended to
        /// whatever the Globals lists already hold.
        /// </summary>
        public static void ReadOneDwgFile(string DwgName, bool FlagClear)
        {
            // A null path passes this test, but File.Exists returns false for null, so the next
            // check also ends the call.
            if (DwgName == "")
                return;

            if (!File.Exists(DwgName))
            {
                return;
            }

            if (FlagClear)
            {
                ClearGlobalList(DwgName);
            }
            
            // DwgID is computed once and stored on most records created below. Containers are the
            // exception: they use the hash code of the path instead.
            string DwgID = GetDwgID(DwgName);

            // One XmlDocument serves every entity, and each LoadXml replaces its content. Each
            // branch therefore copies what it needs into strings, or into OuterXml, before the
            // next entity is loaded.
            XmlDocument objXmlDoc = new XmlDocument();

            try
            {
                // The active document supplies the editor used for error messages and the lock.
                // The drawing itself is read into a separate database, so it does not have to be
                // open in the editor.
                var doc = Acad.DocumentManager.MdiActiveDocument;
                // new Database(false, true) creates an empty database with no default objects and
                // no document attached. The using block disposes it after the optional save at its
                // end.
                using (var db = new Database(false, true))
                {
                    try
                    {
                        // The file is checked again right before the read. Returning here leaves
                        // the using block, which disposes the still-empty database.
                        if (!File.Exists(DwgName))
                            return;
                        
                        // The file is opened with full sharing, so another process holding it open
                        // does not block the read. The false argument turns off code-page
                        // conversion.
                        db.ReadDwgFile(DwgName, FileOpenMode.OpenForReadAndAllShare, false, "");
                        // CloseInput(true) loads every object into memory and releases the file.
                        // This is what lets SaveAs write to the same path at the end.
                        db.CloseInput(true);
                    }
                    catch (System.Exception ex)
                    {
                        doc.Editor.WriteMessage("error:" + ex.Message);
                    }

                    // Every later step reports through doc.Editor and locks doc, so a null active
                    // document ends the call before any transaction starts.
                    if (doc == null)
                        return;

                    var PortTypesNode = Globals.xmlSettings.SelectSingleNode("//port_types");
                    var LayersNode = Globals.xmlSettings.SelectSingleNode("//layers");

                    // needSave becomes true only when a UGO block or a cable is moved to a new
                    // layer and its xrecord is rewritten. It alone decides whether the file is
                    // saved after the transaction.
                    var needSave = false;
                    var param = XmlUtils.GetDwgParams(Path.GetFileName(db.Filename));
                    var scaleFactor = param.Scale;
                    var pickboxSize = (short)Acad.GetSystemVariable("PICKBOX");
                    double delta = pickboxSize * scaleFactor / 16;
                    var vectorPickbox = new Vector3d(delta, delta, 0);

                    // The lock covers the whole transaction, including the UpdateDwg call in the
                    // finally block and the commit.
                    using (doc.LockDocument())
                    {
                        // A single transaction covers every entity, so all layer moves and xrecord
                        // rewrites in this drawing are committed together.
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            bool doComit = true;
                            try
                            {
                                // Model space is opened for read only. Entities are also opened
                                // for read and upgraded one at a time, just before their layer
                                // changes, so untouched entities are never opened for write.
                                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                                // Each entity is tested against the dictionary keys in a fixed
                                // order: hatch with KeyZKPS; block with KeyUGO; line with
                                // KeyCabel; block with KeyBox, KeyRiser, KeyBreak and KeyUnit;
                                // multileader with the leader keys. A branch that finds its
                                // xrecord ends with continue, so that entity goes into one list
                                // only and skips the xdata checks. Leaders that were read,
                                // entities without a dictionary, and entities whose xrecord came
                                // back null fall through to the xdata checks.
                                foreach (var idEntity in btr)
                                {
                                    var dbObj = tr.GetObject(idEntity, OpenMode.ForRead);
                                    if (dbObj == null)
                                        continue;
                                    // Every entry of model space is an Entity, so the direct cast
                                    // holds. ent and dbObj are the same object, used below under
                                    // both types.
                                    var ent = (Entity)dbObj;

                                    ResultBuffer rb;
                                    string XMLString = "";
                                    // An entity without an extension dictionary skips every
                                    // xrecord branch and goes straight to the xdata checks.
                                    var dbExtDict = dbObj.ExtensionDictionary;

                                    if (dbExtDict != ObjectId.Null)
                                    {
                                        DBDictionary ExtDict = (DBDictionary)tr.GetObject(dbExtDict, OpenMode.ForRead);

                                        // The class is compared before the xrecord is opened, so a
                                        // KeyZKPS entry on anything other than a hatch is not read
                                        // here.
                                        if (idEntity.ObjectClass == RXObject.GetClass(typeof(Hatch)) && ExtDict.Contains(Globals.KeyZKPS))
                                        {
                                            // GetXrecordByObject returns the xrecord data as a
                                            // ResultBuffer, and the XML sits in its first value.
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyZKPS);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();

                                                // In this branch and the UGO branch, rbArray[0] and
                                                // LoadXml sit outside the inner try. An empty buffer
                                                // or malformed XML therefore throws to the outer
                                                // catch, and no later entity of this drawing is
                                                // read.
                                                objXmlDoc.LoadXml(XMLString);

                                                try
                                                {
                                                    XmlNode newNode = objXmlDoc.DocumentElement;

                                                    // Добавляем в список найденных ГУО
                                                    if (XmlUtils.GetAttributValue(newNode, "zkps", "") != "")
                                                    {
                                                        // Zones in ZKPSList are matched by name. The first
                                                        // entity naming a zone creates the ZKPSRecord, and
                                                        // later ones are added to it through Add_UGO.
                                                        // Example: a hatch whose handle value is 419 starts
                                                        // a new record with the string "419;", the decimal
                                                        // handle followed by a semicolon.
                                                        ZKPSRecord item = Globals.ZKPSList.Find(i => i.Name == XmlUtils.GetAttributValue(newNode, "zkps", ""));

                                                        if (item != null)
                                                        {
                                                            item.Add_UGO(dbObj.Handle.Value.ToString());
                                                        }
                                                        else
                                                        {
                                                            Globals.ZKPSList.Add(new ZKPSRecord(XmlUtils.GetAttributValue(newNode, "zkps", ""),
                                                                "ZIGZAG", "0", "0", "", dbObj.Handle.Value.ToString() + ";"));
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                // continue keeps a hatch that carried a zone out of
                                                // the block branches and the xdata checks.
                                                continue;
                                            }
                                        }

                                        // For a UGO block, missing radiochannel and zkps
                                        // attributes are first filled from the equipment library.
                                        // Its zone is then recorded, its layer checked against the
                                        // library, and the block added to UgoList and, if dynamic,
                                        // to RangeUgoList.
                                        if (idEntity.ObjectClass == ConstBlockClass && ExtDict.Contains(Globals.KeyUGO))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyUGO);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();

                                                objXmlDoc.LoadXml(XMLString);
                                                try
                                                {
                                                    XmlNode newNode = objXmlDoc.DocumentElement;

                                                    // These attributes are read with explicit defaults:
                                                    // empty text for most, "-1" for parent_handle_2.
                                                    // They are captured before the library defaults
                                                    // below change newNode, so the locals keep the
                                                    // values as stored in the drawing.
                                                    string id = XmlUtils.GetAttributValue(newNode, "equipment_id", "");
                                                    string pos_type = XmlUtils.GetAttributValue(newNode, "position_type", "");
                                                    string acronym = XmlUtils.GetAttributValue(newNode, "acronym", "");
                                                    string pos_num = XmlUtils.GetAttributValue(newNode, "position_number", "");
                                                    string pos_name = XmlUtils.GetAttributValue(newNode, "position_name", "");
                                                    // Find_Master_Types receives the whole node rather
                                                    // than a single attribute value.
                                                    string try_type = Find_Master_Types(newNode);
                                                    string address_buse = XmlUtils.GetAttributValue(newNode, "address_count", "");
                                                    string path = XmlUtils.GetAttributValue(newNode, "path", "");  // путь к файлу УГО, если он брался из библиотеки, иначе - пустое значение
                                                    string parent_handle = XmlUtils.GetAttributValue(newNode, "parent_handle", "");
                                                    string parent_handle_2 = XmlUtils.GetAttributValue(newNode, "parent_handle_2", "-1");
                                                    string parent_line = XmlUtils.GetAttributValue(newNode, "parent_line", "");
                                                    string fixed_UGO = XmlUtils.GetAttributValue(newNode, "is_fixed", "");
                                                    string self_number = XmlUtils.GetAttributValue(newNode, "self_number", "");

                                                    // Each test passes a value as the default and
                                                    // compares the result with that same value, so it is
                                                    // true when the attribute is absent from the XML. An
                                                    // attribute present with an empty value does not
                                                    // count as absent. The library is consulted only
                                                    // when at least one of radiochannel or zkps is
                                                    // absent.
                                                    if (XmlUtils.GetAttributValue(newNode, "radiochannel", "-13@#Ada41a") == "-13@#Ada41a"
                                                        || XmlUtils.GetAttributValue(newNode, "zkps", "-13@#Ada41a") == "-13@#Ada41a")
                                                    {
                                                        // The library entry must be an equipment element
                                                        // whose id equals the block's equipment_id. When
                                                        // none exists, no defaults are applied and the block
                                                        // is still recorded.
                                                        var equipment_node = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode("equipment[@id='" + id + "']");

                                                        if (equipment_node != null)
                                                        {
                                                            if (XmlUtils.GetAttributValue(newNode, "radiochannel", "-13@#Ada41a") == "-13@#Ada41a")
                                                            {
                                                                // The default_value of the library's wireless
                                                                // parameter becomes the block's radiochannel only
                                                                // when it is non-empty. Otherwise the attribute
                                                                // stays absent, and this lookup runs again the next
                                                                // time the drawing is read.
                                                                string radiochannel = XmlUtils.GetAttributValue(
                                                                    equipment_node.SelectSingleNode("params").SelectSingleNode("*[@name='wireless']"), "default_value", "");
                                                                if (radiochannel != "")
                                                                {
                                                                    // These changes touch newNode in memory only. They
                                                                    // reach the xrecord only if the layer rewrite below
                                                                    // happens; otherwise they appear just in the XML
                                                                    // handed to UgoRecord.
                                                                    XmlUtils.SetAttributValue(newNode, "radiochannel", radiochannel);
                                                                }
                                                            }

                                                            if (XmlUtils.GetAttributValue(newNode, "zkps", "-13@#Ada41a") == "-13@#Ada41a")
                                                            {
                                                                string have_zone = XmlUtils.GetAttributValue(
                                                                    equipment_node.SelectSingleNode("params").SelectSingleNode("*[@name='control_zone']"), "default_value", "");
                                                                // Only the exact string "true" counts. zkps is then
                                                                // added with an empty value, which makes the
                                                                // attribute present without naming a zone, so the
                                                                // zone list below is left alone.
                                                                if (have_zone == "true")
                                                                {
                                                                    XmlUtils.SetAttributValue(newNode, "zkps", "");
                                                                }
                                                            }

                                                            // When the library names a non-empty position_type
                                                            // that differs from the block's, the library value
                                                            // replaces it in newNode.
                                                            string ptype = XmlUtils.GetAttributValue(
                                                                equipment_node.SelectSingleNode("params").SelectSingleNode("*[@name='position_type']"), "default_value", "");
                                                            if (ptype != "" && pos_type != ptype)
                                                            {
                                                                XmlUtils.SetAttributValue(newNode, "position_type", ptype);
                                                            }
                                                        }
                                                    }

                                                    // Добавляем зону в список, если она указана у УГО
                                                    if (XmlUtils.GetAttributValue(newNode, "zkps", "") != "")
                                                    {
                                                        // This is the same zone bookkeeping as for hatches,
                                                        // using the block's handle. A block naming an
                                                        // existing zone is added to it; otherwise it starts
                                                        // a new ZKPSRecord.
                                                        ZKPSRecord item = Globals.ZKPSList.Find(i => i.Name == XmlUtils.GetAttributValue(newNode, "zkps", ""));

                                                        if (item != null)
                                                        {
                                                            item.Add_UGO(dbObj.Handle.Value.ToString());
                                                        }
                                                        else
                                                        {
                                                            Globals.ZKPSList.Add(new ZKPSRecord(XmlUtils.GetAttributValue(newNode, "zkps", ""),
                                                                "ZIGZAG", "0", "0", "", dbObj.Handle.Value.ToString() + ";"));
                                                        }
                                                    }

                                                    string ports = "";
                                                    // An XPath that starts with // searches the whole
                                                    // document from its root. Because newNode is the
                                                    // document element, this finds the first ports
                                                    // element anywhere in the block's XML and keeps its
                                                    // inner XML as text. With no ports element, the
                                                    // string stays empty.
                                                    var temp_ports = newNode.SelectSingleNode("//ports");
                                                    if (temp_ports != null)
                                                    {
                                                        ports = temp_ports.InnerXml;
                                                    }

                                                    string port_type = "";
                                                    XmlNodeList newChildList = newNode.SelectNodes("//port");
                                                    foreach (XmlNode node in newChildList)
                                                    {
                                                        string portTypes = XmlUtils.GetAttributValue(node, "supported_types", "");
                                                        string[] arrTypes = portTypes.Split(new char[] { ';' });
                                                        foreach (var type in arrTypes)
                                                        {
                                                            port_type = type; // здесь берем ПЕРВЫЙ ТИП
                                                            break;
                                                        }
                                                        break;
                                                    }

                                                    string curLayer = ent.Layer;
                                                    // layer is the layer name the block's XML last
                                                    // recorded. It is compared with the entity's actual
                                                    // layer and with the library's layer below.
                                                    string layer = XmlUtils.GetAttributValue(newNode, "Layer", "");

                                                    // The library is searched by id, then by tag, then
                                                    // by code when code is non-empty. The * matches any
                                                    // element name under equipment_list, unlike the
                                                    // earlier lookup, which required an equipment
                                                    // element. An empty tag still runs its query and
                                                    // matches only an element whose tag attribute is
                                                    // present and empty.
                                                    var equipment = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode(@"*[@id='" + id + "']");
                                                    if (equipment == null)
                                                    {
                                                        // Если не нашли такой УГО по id, поищем по tag - они теперь уникальны
                                                        equipment = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode(@"*[@tag='" +
                                                            XmlUtils.GetAttributValue(newNode, "tag", "") + "']");

                                                        if (equipment == null && XmlUtils.GetAttributValue(newNode, "code", "") != "")
                                                        {
                                                            // Если не нашли такой УГО по id и tag, поищем по code    - они теперь уникальны
                                                            equipment = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode(@"*[@code='" +
                                                                XmlUtils.GetAttributValue(newNode, "code", "") + "']");
                                                        }
                                                    }

                                                    if (equipment != null)
                                                    {
                                                        // The library entry's layer attribute goes through
                                                        // LayerName to give the layer the block should be
                                                        // on. An entry without that attribute throws; the
                                                        // catch below reports it, and the block is not added
                                                        // to UgoList.
                                                        string new_layer = LayerName(equipment.Attributes["layer"].Value);

                                                        // Обновляем ТОЛЬКО xrecord. ИЗМЕНЕНИЕ ВИДА ИЛИ ЧЕГО-ЛИБО - в TelroVex.Object_ChangeImage(...)

                                                        if (ent.Layer != layer || ent.Layer != new_layer)
                                                        {
                                                            // This is reached unless the entity's layer equals
                                                            // both the recorded Layer and new_layer. Example: an
                                                            // entity on A whose XML says A, with library layer
                                                            // B, gets here and moves to B; with all three equal
                                                            // to B, nothing is written. CheckLayer then gets the
                                                            // database and transaction and gates the change:
                                                            // when it returns false, the entity and its xrecord
                                                            // stay as they are.
                                                            if (CheckLayer(db, tr, new_layer, null))
                                                            {
                                                                // The entity was opened for read. UpgradeOpen makes
                                                                // it writable within the same transaction, which
                                                                // both setting ent.Layer and rewriting the xrecord
                                                                // require.
                                                                dbObj.UpgradeOpen();

                                                                // The layer name is written to "Layer", the same
                                                                // attribute whose value is compared above.
                                                                XmlUtils.SetAttributValue(newNode, "Layer", new_layer);
                                                                ent.Layer = new_layer;

                                                                // добавляем строку в XRecord
                                                                var resBuf = new ResultBuffer(new TypedValue(1, newNode.OuterXml));

                                                                // The XML is stored as a single text value with type
                                                                // code 1, the same first value the read path takes
                                                                // from rbArray[0]. It now also carries any library
                                                                // defaults applied above.
                                                                SetXrecordByObject(tr, dbObj, Globals.KeyUGO, resBuf);

                                                                // The change exists only in the separate database
                                                                // until SaveAs, after the commit, writes it to disk.
                                                                needSave = true;
                                                            }
                                                        }
                                                    }

                                                    // The record is built after any layer update, from
                                                    // the locals read at the top and from
                                                    // newNode.OuterXml. Its XML therefore includes the
                                                    // filled-in attributes even when the xrecord was not
                                                    // rewritten.
                                                    var block = (BlockReference)dbObj;
                                                    var item_ugo = new UgoRecord(DwgID, id, dbObj.Handle.Value.ToString(), parent_handle, parent_line, idEntity, pos_type, pos_name,
                                                        acronym, pos_num, block.Position, fixed_UGO, self_number, try_type, address_buse, path, ports, newNode.OuterXml, parent_handle_2);
                                                    Globals.UgoList.Add(item_ugo);

                                                    // Only dynamic blocks enter RangeUgoList: master or
                                                    // repeater under "radio", slave or none under
                                                    // "noradio". Any other radiochannel value, including
                                                    // an empty one, leaves the block out. The
                                                    // ContainsKey checks stop the same record from being
                                                    // added twice.
                                                    if (block.IsDynamicBlock)
                                                    {
                                                        if (XmlUtils.GetAttributValue(newNode, "radiochannel", "") == "master" || XmlUtils.GetAttributValue(newNode, "radiochannel", "") == "repeater")
                                                        {
                                                            if (!Globals.RangeUgoList.ContainsKey(item_ugo))
                                                                Globals.RangeUgoList.Add(item_ugo, "radio");
                                                        }
                                                        else if (XmlUtils.GetAttributValue(newNode, "radiochannel", "") == "slave" || XmlUtils.GetAttributValue(newNode, "radiochannel", "") == "none")
                                                        {
                                                            if (!Globals.RangeUgoList.ContainsKey(item_ugo))
                                                                Globals.RangeUgoList.Add(item_ugo, "noradio");
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        // Lines carrying KeyCabel become CabelRecords. Their
                                        // target layer comes from the port_types settings entry
                                        // whose name equals the cable's type attribute.
                                        if (idEntity.ObjectClass == ConstLineClass && ExtDict.Contains(Globals.KeyCabel))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyCabel);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();
                                                try
                                                {
                                                    // Here LoadXml is inside the try, so a malformed
                                                    // cable xrecord is reported and only that cable is
                                                    // skipped.
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;
                                                    string line_name = XmlUtils.GetAttributValue(newNode, "line_name", "");
                                                    string line_type = XmlUtils.GetAttributValue(newNode, "type", "");
                                                    string line_path = XmlUtils.GetAttributValue(newNode, "path", "");    // путь к файлу кабеля, если он брался из библиотеки, иначе - пустое значение
                                                    string id = XmlUtils.GetAttributValue(newNode, "id", "");

                                                    string curLayer = ent.Layer;
                                                    // The current layer name is read from the cable's "Layer"
                                                    // attribute, the same one written below.
                                                    string currLayer = XmlUtils.GetAttributValue(newNode, "Layer", "");

                                                    // A type with no matching port_types entry, or an
                                                    // entry without a layer attribute, throws. The catch
                                                    // reports it, and the cable is left out of LineList.
                                                    string new_layer = LayerName(Globals.xmlSettings.DocumentElement.SelectSingleNode("//port_types").
                                                        SelectSingleNode("*[@name='" + line_type + "']").Attributes["layer"].Value);

                                                    // При изменении видов кабелей легенду не делаем. Ее обновит пользователь. А то начнет запаривать изменениями
                                                    if (ent.Layer != currLayer || ent.Layer != new_layer)
                                                    {
                                                        if (CheckLayer(db, tr, new_layer, null))
                                                        {
                                                            dbObj.UpgradeOpen();

                                                            XmlUtils.SetAttributValue(newNode, "Layer", new_layer);
                                                            ent.Layer = new_layer;

                                                            // добавляем строку в XRecord
                                                            var resBuf = new ResultBuffer(new TypedValue(1, newNode.OuterXml));

                                                            // The rewritten XML goes back under KeyCabel, the
                                                            // key it was read from, so the next read sees the
                                                            // new Layer value.
                                                            SetXrecordByObject(tr, dbObj, Globals.KeyCabel, resBuf);

                                                            needSave = true;
                                                        }
                                                    }

                                                    // The record takes the line's current endpoints and
                                                    // XMLString. XMLString is the text as read, so it
                                                    // does not include the Layer value written above.
                                                    Globals.LineList.Add(new CabelRecord(idEntity, idEntity.Handle.Value.ToString(), DwgID,
                                                        line_name, line_type, (dbObj as Line).StartPoint, (dbObj as Line).EndPoint, line_path,
                                                        id, XMLString));
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        // Box data is stored as child elements rather than
                                        // attributes, so the values are read with
                                        // GetChildNodeValue.
                                        if (idEntity.ObjectClass == ConstBlockClass && ExtDict.Contains(Globals.KeyBox))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyBox);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();

                                                try
                                                {
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;

                                                    string acronym = XmlUtils.GetChildNodeValue(newNode, "acronym", "");
                                                    string num = XmlUtils.GetChildNodeValue(newNode, "position_number", "");
                                                    string name = XmlUtils.GetChildNodeValue(newNode, "position_name", "");
                                                    // A box record keeps the handle as decimal text and
                                                    // the insertion point, but no ObjectId.
                                                    Globals.BoxList.Add(new BoxRecord(idEntity.Handle.Value.ToString(), DwgID, name, acronym, num, (dbObj as BlockReference).Position));
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        if (idEntity.ObjectClass == ConstBlockClass && ExtDict.Contains(Globals.KeyRiser))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyRiser);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();

                                                try
                                                {
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;
                                                    string equipment_id = XmlUtils.GetAttributValue(newNode, "equipment_id", "");
                                                    string acronym = XmlUtils.GetAttributValue(newNode, "acronym", "");
                                                    string num = XmlUtils.GetAttributValue(newNode, "position_number", "");
                                                    string name = XmlUtils.GetAttributValue(newNode, "position_name", "");
                                                    string line_names_in = XmlUtils.GetAttributValue(newNode, "line_names_in", "");
                                                    string line_names_out = XmlUtils.GetAttributValue(newNode, "line_names_out", "");
                                                    string text_top = XmlUtils.GetAttributValue(newNode, "text_top", "");
                                                    string text_bottom = XmlUtils.GetAttributValue(newNode, "text_bottom", "");
                                                    string height = XmlUtils.GetAttributValue(newNode, "height", "");
                                                    int n_num = 0;
                                                    // An empty position_number gives 0. A non-numeric
                                                    // one makes int.Parse throw, and the riser is
                                                    // reported and left out of RiserList.
                                                    if (num != "")
                                                        n_num = int.Parse(num);
                                                    var block = (BlockReference)dbObj;
                                                    // Besides the parsed values, the record keeps the
                                                    // ObjectId, the insertion point and the original XML
                                                    // text.
                                                    Globals.RiserList.Add(new RiserRecord(DwgID, equipment_id, idEntity.Handle.Value.ToString(), idEntity,
                                                        name, acronym, n_num, line_names_in, line_names_out, block.Position,
                                                        text_top, text_bottom, height, XMLString));
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        if (idEntity.ObjectClass == ConstBlockClass && ExtDict.Contains(Globals.KeyBreak))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyBreak);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();
                                                try
                                                {
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;
                                                    string equipment_id = XmlUtils.GetAttributValue(newNode, "equipment_id", "");
                                                    string acronym = XmlUtils.GetAttributValue(newNode, "acronym", "");
                                                    string num = XmlUtils.GetAttributValue(newNode, "position_number", "");
                                                    string name = XmlUtils.GetAttributValue(newNode, "position_name", "");
                                                    string line_names = XmlUtils.GetAttributValue(newNode, "line_names", "");
                                                    string text_top = XmlUtils.GetAttributValue(newNode, "text_top", "");
                                                    string text_bottom = XmlUtils.GetAttributValue(newNode, "text_bottom", "");
                                                    string break_length = XmlUtils.GetAttributValue(newNode, "break_length", "");
                                                    int n_num = 0;
                                                    // The number follows the same rule as for risers:
                                                    // empty gives 0, and non-numeric text leaves the
                                                    // break out of BreakList.
                                                    if (num != "")
                                                        n_num = int.Parse(num);

                                                    var block = (BlockReference)dbObj;
                                                    // Both parent flags start empty, and nothing in this
                                                    // method sets them.
                                                    string is_parent_out = "", is_parent_in = "";

                                                    Globals.BreakList.Add(new BreakRecord(DwgID, equipment_id, idEntity.Handle.Value.ToString(), idEntity,
                                                        name, acronym, n_num, line_names, block.Position,
                                                        text_top, text_bottom, break_length, XMLString, is_parent_out, is_parent_in));
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        if (idEntity.ObjectClass == ConstBlockClass && ExtDict.Contains(Globals.KeyUnit))
                                        {
                                            rb = GetXrecordByObject(tr, dbObj, Globals.KeyUnit);

                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                XMLString = rbArray[0].Value.ToString();

                                                try
                                                {
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;
                                                    string equipment_id = XmlUtils.GetAttributValue(newNode, "equipment_id", "");
                                                    string acronym = XmlUtils.GetAttributValue(newNode, "acronym", "");
                                                    // Unlike risers and breaks, a unit keeps
                                                    // position_number as raw text, so a non-numeric
                                                    // value does not stop it from being recorded.
                                                    string num = XmlUtils.GetAttributValue(newNode, "position_number", "");
                                                    string name = XmlUtils.GetAttributValue(newNode, "position_name", "");
                                                    string line_names = XmlUtils.GetAttributValue(newNode, "line_names", "");
                                                    string type = XmlUtils.GetAttributValue(newNode, "type", "");
                                                    string path = XmlUtils.GetAttributValue(newNode, "path", "");
                                                    string fixed_UGO = XmlUtils.GetAttributValue(newNode, "is_fixed", "");
                                                    // The parent_handle attribute is passed to
                                                    // UnitRecord as the parent id, as text.
                                                    string parent_ID = XmlUtils.GetAttributValue(newNode, "parent_handle", "");

                                                    var block = (BlockReference)dbObj;
                                                    Globals.UnitList.Add(new UnitRecord(DwgID, equipment_id, idEntity.Handle.Value.ToString(), parent_ID, idEntity,
                                                        name, acronym, num, line_names, block.Position, fixed_UGO, type, path, XMLString));
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                                continue;
                                            }
                                        }

                                        // A multileader qualifies if its dictionary holds either
                                        // leader key. KeyLeaderNumCable is read first, and
                                        // KeyLeaderBrandCable only when the first gives nothing.
                                        if (idEntity.ObjectClass == ConstMLeaderClass && (ExtDict.Contains(Globals.KeyLeaderNumCable) || ExtDict.Contains(Globals.KeyLeaderBrandCable)))
                                        {
                                            var resBuf = GetXrecordByID(tr, dbObj.Id, Globals.KeyLeaderNumCable);
                                            if (resBuf == null) { resBuf = GetXrecordByID(tr, dbObj.Id, Globals.KeyLeaderBrandCable); }
                                            // A leader whose data cannot be read is reported with
                                            // its handle so it can be recreated. continue skips
                                            // it, including the xdata checks.
                                            if (resBuf == null)
                                            {
                                                Acad.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка выносок. Пересоздайте выноску с Handle: " + idEntity.Handle.Value.ToString());
                                                continue;
                                            }

                                            if (resBuf != null)
                                            {
                                                MLeader leader = dbObj as MLeader;

                                                Point3d ptPos = leader.GetFirstVertex(0);

                                                string num = string.Empty;
                                                string marka = string.Empty;
                                                string values = string.Empty;

                                                // Values are picked out by type code: 1 for the
                                                // number, 2 for the brand, 3 for the packed cable
                                                // list. A later value with the same code replaces an
                                                // earlier one, and a missing code leaves its string
                                                // empty.
                                                foreach (TypedValue tv in resBuf)
                                                {
                                                    if (tv.TypeCode == 1) { num = tv.Value.ToString(); }
                                                    else if (tv.TypeCode == 2) { marka = tv.Value.ToString(); }
                                                    else if (tv.TypeCode == 3) { values = tv.Value.ToString(); }
                                                }

                                                // Splitting "#end1&419!#end2&420!" on '!' gives
                                                // "#end1&419", "#end2&420" and a trailing empty
                                                // part, which is skipped. Each remaining part is
                                                // split on '&', and the handle is the text after it.
                                                // A part without '&' throws, and since this branch
                                                // has no inner try, the exception leaves the entity
                                                // loop.
                                                var arrValues = values.Split('!');
                                                var lst = new List<string>();
                                                //#endcabel1&cabel1!#endcabel2&cabel2!
                                                foreach (var v in arrValues)
                                                {
                                                    if (v != "")
                                                    {
                                                        var vv = v.Split('&');
                                                        var vv1 = vv[0]; // #endcabel
                                                        var vv2 = vv[1]; // cabel handle

                                                        // The handle text is resolved in the drawing being
                                                        // read, and only cables that are not erased are
                                                        // listed. lst receives the handle as decimal text
                                                        // taken from the resolved ObjectId.
                                                        var handleCable = GetObjectIDByHandle(db, vv[1]);
                                                        if (!handleCable.IsErased)
                                                        {
                                                            lst.Add(handleCable.Handle.Value.ToString());
                                                            // CabelOfLeader maps the cable handle text, exactly
                                                            // as written in the xrecord, to the set of leaders
                                                            // pointing at it. Because the set is a HashSet, a
                                                            // leader listed twice for one cable is kept once.
                                                            if (!Globals.CabelOfLeader.ContainsKey(vv2))
                                                            {
                                                                Globals.CabelOfLeader.Add(vv2, new HashSet<string> { { leader.ObjectId.Handle.Value.ToString() } });
                                                            }
                                                            else
                                                            {
                                                                Globals.CabelOfLeader[vv2].Add(leader.ObjectId.Handle.Value.ToString());
                                                            }
                                                        }
                                                    }
                                                }
                                                // Leaders are keyed by handle; an entry with the same
                                                // handle already present, for example when a drawing
                                                // is read again without clearing, is replaced.
                                                Globals.Leaders[leader.ObjectId.Handle.Value.ToString()] = new LeaderRecord(leader.ObjectId.Handle.Value.ToString(), num, marka, ptPos, lst, DwgName);
                                            }
                                            else
                                            {
                                                Acad.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка выносок. Пересоздайте выноску с Handle: " + idEntity.Handle.Value.ToString());
                                                continue;
                                            }
                                        }
                                    }

                                    //проверяем Polylines на наличие контейнеров и трасс
                                    rb = dbObj.GetXDataForApplication(Globals.KeyContainer);
                                    // Every entity that reaches this point is tested for xdata,
                                    // whatever its type: container first, then section, then area.
                                    // An entity with container xdata is never tested for the other
                                    // two.
                                    if (rb != null)
                                    {
                                        // The container's extent is taken from the entity read as
                                        // a polyline.
                                        var ntmp = dbObj as Polyline;

                                        // преобразуем в массив
                                        TypedValue[] rbArray = rb.AsArray();
                                        // выводим его содержимое в окно редактора:
                                        if (rbArray.Count() >= 2)
                                        {
                                            // The first xdata value for an application is its
                                            // registered name, so the XML is the second value.
                                            // Buffers with fewer than two values are ignored.
                                            XMLString = rbArray[1].Value.ToString();
                                            try
                                            {
                                                objXmlDoc.LoadXml(XMLString);
                                                XmlNode newNode = objXmlDoc.DocumentElement;

                                                string acronym = XmlUtils.GetChildNodeValue(newNode, "acronym", "");
                                                string num = XmlUtils.GetChildNodeValue(newNode, "num", "");
                                                string name = XmlUtils.GetChildNodeValue(newNode, "name", "");
                                                string type = XmlUtils.GetChildNodeValue(newNode, "type", "");
                                                string firma = XmlUtils.GetChildNodeValue(newNode, "owner", "");
                                                string difference = XmlUtils.GetChildNodeValue(newNode, "caption", "");
                                                // GetLimitsOfRectangle gives the polyline's limits,
                                                // which are stored below as the top-left and
                                                // bottom-right corners.
                                                var rt = UtilsGraphic.GetLimitsOfRectangle(ntmp);

                                                // The container's drawing id is the hash code of the
                                                // path as text, not DwgID, and its handle is stored
                                                // as decimal text.
                                                Globals.ContainerList.Add(new ContainerRecord(DwgName.GetHashCode().ToString(), dbObj.Handle.Value.ToString(), idEntity, name, acronym, num, type, firma, difference, new Point3d(rt.Left, rt.Top, 0), new Point3d(rt.Right, rt.Bottom, 0)));
                                            }
                                            catch (System.Exception ex)
                                            {
                                                doc.Editor.WriteMessage("error:" + ex.Message);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // проверяем наличие секций на чертеже
                                        rb = ent.GetXDataForApplication(Globals.KeyFloor);
                                        // Section xdata is read only when the entity has no
                                        // container xdata.
                                        if (rb != null)
                                        {
                                            // преобразуем в массив
                                            TypedValue[] rbArray = rb.AsArray();

                                            // выводим его содержимое в окно редактора:
                                            if (rbArray.Count() >= 2)
                                            {
                                                XMLString = rbArray[1].Value.ToString();
                                                try
                                                {
                                                    objXmlDoc.LoadXml(XMLString);
                                                    XmlNode newNode = objXmlDoc.DocumentElement;
                                                    int FloorNumber = 0;
                                                    string HouseName = "";
                                                    string bstr = "";
                                                    HouseName = XmlUtils.GetChildNodeValue(newNode, "name", "");
                                                    bstr = XmlUtils.GetChildNodeValue(newNode, "number", "");
                                                    // An empty number gives floor 0. A non-numeric one
                                                    // throws, the entity is reported, and no section is
                                                    // added.
                                                    if (bstr != "")
                                                        FloorNumber = int.Parse(bstr);
                                                    // Смотрим -- есть ли такая секция в нашем списке
                                                    var CurSection = Globals.SectionList.Find(delegate (SectionRecord Item)
                                                    {
                                                        // Номер корпуса соответствует, и номер этажа
                                                        return Item.HouseName == HouseName && Item.FloorNumber == FloorNumber;
                                                    });
                                                    // A section is kept once per house name and floor
                                                    // number across the whole list. A later entity with
                                                    // the same pair, in this drawing or one read
                                                    // earlier, adds nothing, and the first entity's
                                                    // handle stays.
                                                    if (CurSection == null)
                                                    {
                                                        CurSection = new SectionRecord();
                                                        try
                                                        {
                                                            CurSection.DwgID = DwgID;
                                                            CurSection.ID = idEntity;
                                                            CurSection.Handle = idEntity.Handle.Value.ToString();
                                                            CurSection.HouseName = HouseName;
                                                            CurSection.FloorNumber = FloorNumber;
                                                            // Добавляем в список
                                                            Globals.SectionList.Add(CurSection);
                                                        }
                                                        finally
                                                        {
                                                            CurSection = null;
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Area xdata is tested only when the entity has
                                            // neither container nor section xdata.
                                            rb = dbObj.GetXDataForApplication(Globals.KeyArea);
                                            if (rb != null)
                                            {
                                                // преобразуем в массив
                                                TypedValue[] rbArray = rb.AsArray();

                                                // выводим его содержимое в окно редактора:
                                                if (rbArray.Count() >= 2)
                                                {
                                                    XMLString = rbArray[1].Value.ToString();

                                                    try
                                                    {
                                                        objXmlDoc.LoadXml(XMLString);
                                                        XmlNode newNode = objXmlDoc.DocumentElement;
                                                        // //name finds the first name element anywhere in
                                                        // the XML. Without one, the entity adds nothing.
                                                        XmlNode Found = newNode.SelectSingleNode("//name");
                                                        if (Found != null)
                                                        {
                                                            // Смотрим -- есть ли такая ПС в нашем списке
                                                            var CurArea = Globals.AreaList.Find(delegate (AreaRecord Item)
                                                            {
                                                                // Номер корпуса соответствует, и номер ПС
                                                                return Item.AreaName == Found.InnerText;
                                                            });
                                                            // Areas are unique by name alone. The first entity
                                                            // with a given name supplies the DwgID and handle.
                                                            if (CurArea == null)
                                                            {
                                                                CurArea = new AreaRecord();
                                                                try
                                                                {
                                                                    CurArea.DwgID = DwgID;
                                                                    CurArea.Handle = idEntity.Handle.Value.ToString();
                                                                    CurArea.AreaName = Found.InnerText;
                                                                    // Добавляем в список
                                                                    Globals.AreaList.Add(CurArea);
                                                                }
                                                                finally
                                                                {
                                                                    CurArea = null;
                                                                }
                                                            }
                                                        }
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
                            catch
                            {
                                // Any exception not caught inside a branch lands here and ends the
                                // entity loop. Records already added stay in the lists.
                                doComit = false;
                            }
                            finally
                            {
                                // UpdateDwg runs in the finally block, so it receives the
                                // transaction whether or not the loop finished. It also gets the
                                // shared UGO, unit, riser and break lists, which include entries
                                // from drawings read earlier when the lists were not cleared.
                                UpdateDwg(tr, null, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                                doComit = true;
                            }

                            if (doComit)
                                tr.Commit();
                            else
                                tr.Abort();
                        }
                    }

                    // SaveAs runs after the transaction is closed, so the committed changes are
                    // written. It writes over the file that was read, in the version set by
                    // Globals.DwgVersionTelrovex.
                    if (needSave)
                    {
                        db.SaveAs(DwgName, Globals.DwgVersionTelrovex);// сохраняем в текущей версии DWG\DXF
                    }
                }// using db
            }
            finally
            {
                objXmlDoc = null;
            }
        }
    }
}
