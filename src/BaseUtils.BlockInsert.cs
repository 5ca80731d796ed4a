/*
 * Brings freshly cloned drawing objects and newly inserted blocks into the plugin's bookkeeping.
 * ChangeObjectAfterClone reads the XML kept in an Xrecord of an object's extension dictionary. It
 * resets the identity fields the copy inherited from its source, writes the XML back and adds a
 * record to the matching list in Globals. CheckBlockAndLoad makes sure a block definition exists
 * and matches an MD5 hash of its DWG file, redefining it from the file when needed;
 * InsertBlockAtPoint calls it before placing a reference in the current space.
 * InsertAttributToBlock then stores name/value pairs as XML on that reference and adds attribute
 * references showing the position name, all inside a transaction the caller owns.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// Must run inside the caller's transaction, with id pointing at the copy rather than the
        /// source, since the handles written back into the XML come from id. Only the first of the
        /// UGO, cable, riser, break and unit keys found in the extension dictionary is handled. An
        /// object without an extension dictionary, or without any of these keys, is left unchanged.
        /// </summary>
        public static void ChangeObjectAfterClone(Document doc, Transaction tr, ObjectId id)
        {
            // The drawing identifier derived from the document name goes into every record created
            // below, tying the record to this drawing.
            string dwgid = GetDwgID(doc.Name);
            XmlDocument xml = new XmlDocument();
            DBObject dbobj = tr.GetObject(id, OpenMode.ForRead);
            if (dbobj != null)
            {
                ObjectId objId = dbobj.ExtensionDictionary;
                if (objId != ObjectId.Null)
                {
                    DBDictionary extDict = (DBDictionary)tr.GetObject(objId, OpenMode.ForRead);
                    if (extDict.Contains(Globals.KeyUGO))
                    {
                        ResultBuffer rb = GetXrecordByObject(tr, dbobj, Globals.KeyUGO);
                        if (rb != null)
                        {
                            // The first typed value of the Xrecord holds the whole XML text; any
                            // further values are ignored.
                            TypedValue[] tvs = rb.AsArray();
                            string value = tvs[0].Value.ToString();
                            xml.LoadXml(value);
                            XmlNode ugonode = xml.DocumentElement;
                            string equipment_id = XmlUtils.GetAttributValue(ugonode, "equipment_id");
                            string position_type = XmlUtils.GetAttributValue(ugonode, "position_type");
                            string acronym = XmlUtils.GetAttributValue(ugonode, "acronym");
                            string category = XmlUtils.GetAttributValue(ugonode, "category");
                            // The fallback "-1" marks a copy with no second parent; any other
                            // value is cleared further down so the copy is not linked to its
                            // source's parent.
                            string parent_handle = XmlUtils.GetAttributValue(ugonode, "parent_handle_2", "-1");
                            string float_zone = Find_Master_Types(ugonode);
                            string address_count = XmlUtils.GetAttributValue(ugonode, "address_count");
                            string self_number = XmlUtils.GetAttributValue(ugonode, "self_number");
                            string ports_type = "";
                            // The circle and hatch handles point at entities drawn for the source,
                            // so the copy drops both.
                            if (XmlUtils.GetAttributValue(ugonode, "Circle_Handle") != "")
                            {
                                XmlUtils.SetAttributValue(ugonode, "Circle_Handle", "");
                                XmlUtils.SetAttributValue(ugonode, "Hatch_Handle", "");
                            }
                            // A radio device copied with a slave link loses that link. Its address
                            // count is reloaded from the equipment catalogue entry with the same
                            // equipment_id, or set empty when no such entry exists.
                            if (XmlUtils.GetAttributValue(ugonode, "radiochannel") != "none" && XmlUtils.GetAttributValue(ugonode, "RadioSlave") != "")
                            {
                                XmlUtils.SetAttributValue(ugonode, "RadioSlave", "");

                                var fIndex_Freq = Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode("equipment[@id='" + equipment_id + "']");
                                if (fIndex_Freq != null)
                                {
                                    address_count = XmlUtils.GetAttributValue(fIndex_Freq, "address_count");
                                }
                                else address_count = "";
                                XmlUtils.SetAttributValue(ugonode, "address_count", address_count);
                            }

                            // A copy of a grouped device tries to join the same group, registering
                            // its own handle rather than the source's.
                            string zkps = XmlUtils.GetAttributValue(ugonode, "zkps");
                            if (zkps != "")
                            {
                                ZKPSRecord zrec = Globals.ZKPSList.Find(item => item.Name == zkps);
                                if (zrec != null)
                                {
                                    // A group may hold at most devices_count devices, 24 when the
                                    // setting is absent. Once the group is already full, the
                                    // copy is removed from the group instead of being added.
                                    if ((zrec.CountUgo()) >= LineUtils.StringToInt(XmlUtils.GetAttributValue(Globals.xmlSettings.DocumentElement.SelectSingleNode("//Ranges").SelectSingleNode("//ZKPS"), "devices_count", "24")))
                                        XmlUtils.SetAttributValue(ugonode, "zkps", "");
                                    else
                                        zrec.Add_UGO(id.Handle.Value.ToString());
                                }
                            }

                            XmlNodeList ports = ugonode.SelectNodes("//port");
                            foreach (XmlNode port in ports)
                            {
                                string supported_types = XmlUtils.GetAttributValue(port, "supported_types");
                                string[] supported_types_split = supported_types.Split(';');
                                foreach (var fitem in supported_types_split)
                                {
                                    ports_type = fitem;
                                    break;
                                }
                                break;
                            }

                            // A fresh position number, unique for this acronym and position type,
                            // is drawn and the display name is built from it, so the copy does not
                            // share its source's name.
                            string position_number = UgoUtils.GetUniquePosition(acronym, position_type);
                            string position_name = UgoUtils.GetUgoName("", "", position_type, acronym, position_number.ToString(), address_count, "0");

                            // The handle becomes the copy's own handle. The path, parent links and
                            // fixed flag are cleared so the copy starts unattached, while
                            // self_number is written back unchanged.
                            XmlUtils.SetAttributValue(ugonode, "handle", dbobj.Id.Handle.Value.ToString());
                            XmlUtils.SetAttributValue(ugonode, "position_name", position_name);
                            XmlUtils.SetAttributValue(ugonode, "position_number", position_number.ToString());
                            XmlUtils.SetAttributValue(ugonode, "path", "");
                            if (parent_handle != "-1")
                            {
                                XmlUtils.SetAttributValue(ugonode, "parent_handle_2", "");
                                parent_handle = "";
                            }
                            XmlUtils.SetAttributValue(ugonode, "parent_handle", "");
                            XmlUtils.SetAttributValue(ugonode, "is_fixed", "0");
                            XmlUtils.SetAttributValue(ugonode, "self_number", self_number);

                            // Every attribute of the reference is set to show the new position
                            // name; UGO objects are expected to be block references, as this cast
                            // requires.
                            foreach (ObjectId attId in (dbobj as BlockReference).AttributeCollection)
                            {
                                AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                if (attRef != null)
                                {
                                    attRef.UpgradeOpen();
                                    attRef.TextString = position_name;
                                }
                            }


                            // Port line names belong to the source's connections, so each port of
                            // the copy gets an empty line_name. Because the query begins with //,
                            // it reaches every port element in this XML, not only those under the
                            // ports container.
                            XmlNode portsCont = ugonode.SelectSingleNode("//ports");
                            if (portsCont != null)
                            {
                                XmlNodeList newports = portsCont.SelectNodes("//port");
                                newports = ugonode.SelectNodes("//port");
                                foreach (XmlNode port in newports)
                                {
                                    XmlUtils.SetAttributValue(port, "line_name", "");
                                }
                            }

                            // The ports XML kept in the record is taken after the line names were
                            // cleared; it is an empty string when the device has no ports
                            // container.
                            string ugoPorts = portsCont != null ? portsCont.InnerXml : "";
                            string valueda2 = ugonode.OuterXml;
                            rb = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, valueda2) });
                            // The rewritten XML replaces the stored Xrecord, so the drawing data
                            // and the in-memory record carry the same values.
                            SetXrecordByObject(tr, dbobj, Globals.KeyUGO, rb);

                            // The record receives the copy's handle and ObjectId, the block's
                            // insertion point and is_fixed "0". Its parent value is the one left
                            // after the check above: "-1" when the source had no second parent,
                            // otherwise empty.
                            UgoRecord urec = new UgoRecord(dwgid,
                                equipment_id,
                                dbobj.Id.Handle.Value.ToString(),
                                "",
                                "",
                                id,
                                position_type,
                                position_name,
                                acronym,
                                position_number,
                                (dbobj as BlockReference).Position,
                                "0",
                                self_number,
                                float_zone,
                                address_count,
                                "",
                                ugoPorts,
                                ugonode.OuterXml,
                                parent_handle);

                            Globals.UgoList.Add(urec);
                            BlockReference blockRef = dbobj as BlockReference;
                            // Only dynamic blocks are sorted into RangeUgoList: master and
                            // repeater channels as "radio", slave and none as "noradio". Other
                            // channel values add nothing, and the ContainsKey checks stop the same
                            // record from being added twice.
                            if (blockRef.IsDynamicBlock)
                            {
                                var tmp = XmlUtils.GetAttributValue(ugonode, "radiochannel");
                                if (tmp == "master" || tmp == "repeater")
                                {
                                    if (!Globals.RangeUgoList.ContainsKey(urec))
                                        Globals.RangeUgoList.Add(urec, "radio");
                                }
                                else if (tmp == "slave" || tmp == "none")
                                {
                                    if (!Globals.RangeUgoList.ContainsKey(urec))
                                        Globals.RangeUgoList.Add(urec, "noradio");
                                }
                            }
                        }
                    }
                    else if (extDict.Contains(Globals.KeyCabel))
                    {
                        // Cable objects are expected to be Line entities, as the casts used to
                        // build the record require.
                        ResultBuffer rb = GetXrecordByObject(tr, dbobj, Globals.KeyCabel);
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string value = tvs[0].Value.ToString();
                            xml.LoadXml(value);
                            XmlNode cabelrecNodeXml = xml.DocumentElement;
                            if (cabelrecNodeXml != null)
                            {
                                string line_type = XmlUtils.GetAttributValue(cabelrecNodeXml, "type");
                                string path = XmlUtils.GetAttributValue(cabelrecNodeXml, "path");
                                string idxml = XmlUtils.GetAttributValue(cabelrecNodeXml, "id");
                                // The new line name joins the acronym for the line type with a
                                // number unique for that type; with acronym "K" and number "7" the
                                // name is "K7".
                                string cabelName = XmlUtils.GetAcronymByLineType(line_type) + LineUtils.GetUniqueLineNumber(line_type);
                                XmlUtils.SetAttributValue(cabelrecNodeXml, "line_name", cabelName);
                                XmlUtils.SetAttributValue(cabelrecNodeXml, "path", "");
                                // The handle comes from id, the copy, and the path is cleared. The
                                // start and end points for the record are read from the copied
                                // line.
                                XmlUtils.SetAttributValue(cabelrecNodeXml, "handle", id.Handle.Value.ToString());
                                string valueda = cabelrecNodeXml.OuterXml;
                                rb = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, valueda) });
                                SetXrecordByObject(tr, dbobj, Globals.KeyCabel, rb);
                                Globals.LineList.Add(new CabelRecord(id, id.Handle.Value.ToString(), dwgid, cabelName, line_type, (dbobj as Line).StartPoint, (dbobj as Line).EndPoint, path, idxml, valueda));
                            }
                        }
                    }
                    else if (extDict.Contains(Globals.KeyRiser))
                    {
                        ResultBuffer rb = GetXrecordByObject(tr, dbobj, Globals.KeyRiser);
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string value = tvs[0].Value.ToString();
                            xml.LoadXml(value);
                            XmlNode riserNodeXml = xml.DocumentElement;
                            // For a riser copy only the handle changes; position_name and
                            // position_number stay those of the source.
                            XmlUtils.SetAttributValue(riserNodeXml, "handle", dbobj.Handle.Value.ToString());
                            string valueda = riserNodeXml.OuterXml;
                            rb = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, valueda) });
                            SetXrecordByObject(tr, dbobj, Globals.KeyRiser, rb);
                            // The names of lines passing through the riser are looked up by its
                            // position name and stored with the record.
                            string lines = RiserUtils.GetRisersLineNamesIn("", XmlUtils.GetAttributValue((riserNodeXml), "position_name"));
                            // position_number must be an integer string, because int.Parse throws
                            // on anything else, an empty value included.
                            Globals.RiserList.Add(new RiserRecord(dwgid, XmlUtils.GetAttributValue(riserNodeXml, "id"), dbobj.Handle.Value.ToString(), id, XmlUtils.GetAttributValue(riserNodeXml, "position_name"), XmlUtils.GetAttributValue(riserNodeXml, "acronym"), int.Parse(XmlUtils.GetAttributValue(riserNodeXml, "position_number")), "", lines, (dbobj as BlockReference).Position, XmlUtils.GetAttributValue(riserNodeXml, "text_top"), XmlUtils.GetAttributValue(riserNodeXml, "text_bottom"), XmlUtils.GetAttributValue(riserNodeXml, "height"), valueda));
                        }
                    }
                    else if (extDict.Contains(Globals.KeyBreak))
                    {
                        ResultBuffer rb = GetXrecordByObject(tr, dbobj, Globals.KeyBreak);
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string value = tvs[0].Value.ToString();
                            xml.LoadXml(value);
                            XmlNode breakNodeXml = xml.DocumentElement;
                            // A break copy is registered only while at most two breaks with the
                            // same position name are listed. With three or more already present,
                            // the method returns before rewriting the XML. For example, two
                            // existing entries give kol 2, and the copy is added as the third.
                            var kol = Globals.BreakList.Count(item => item.BreakName == XmlUtils.GetAttributValue((breakNodeXml), "position_name"));
                            if (kol > 2) return;
                            XmlUtils.SetAttributValue(breakNodeXml, "handle", dbobj.Handle.Value.ToString());
                            string valueda = breakNodeXml.OuterXml;
                            rb = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, valueda) });
                            SetXrecordByObject(tr, dbobj, Globals.KeyBreak, rb);
                            // As with risers, position_number must parse as an integer.
                            Globals.BreakList.Add(new BreakRecord(dwgid, XmlUtils.GetAttributValue(breakNodeXml, "id"), dbobj.Handle.Value.ToString(), id, XmlUtils.GetAttributValue(breakNodeXml, "position_name"), XmlUtils.GetAttributValue(breakNodeXml, "acronym"), int.Parse(XmlUtils.GetAttributValue(breakNodeXml, "position_number")), XmlUtils.GetAttributValue(breakNodeXml, "line_names"), (dbobj as BlockReference).Position, XmlUtils.GetAttributValue(breakNodeXml, "text_top"), XmlUtils.GetAttributValue(breakNodeXml, "text_bottom"), XmlUtils.GetAttributValue(breakNodeXml, "break_length"), valueda, "", ""));
                        }
                    }
                    else if (extDict.Contains(Globals.KeyUnit))
                    {
                        GetXrecordByObject(tr, dbobj, Globals.KeyUnit);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the block definition named valueUgoName, loading or redefining it from the DWG
        /// file at BlockPath when needed. It returns null when the definition neither exists nor
        /// can be loaded. The definition's Comments field holds the hash it was last stamped with,
        /// and block_hash is the hash the caller expects the file to have.
        /// </summary>
        public static BlockTableRecord CheckBlockAndLoad(Transaction tr, Document doc, string BlockPath, string valueUgoName, string block_hash)
        {
            Database db = doc.Database;
            BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord btr = null;
            string comment = "";
            // An empty name is never looked up, so btr stays null and comment stays empty for it.
            if (blockTable.Has(valueUgoName) && valueUgoName != "")
            {
                btr = (BlockTableRecord)tr.GetObject(blockTable[valueUgoName], OpenMode.ForRead);
                comment = btr.Comments;
            }

            string hash = "";
            // hash is the MD5 of the file's bytes, written as 32 uppercase hex characters without
            // separators; it stays empty when the file is missing.
            if (System.IO.File.Exists(BlockPath))
            {
                byte[] bytes = File.ReadAllBytes(BlockPath);
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    hash = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "");
                }
            }

            // A missing definition, or one stamped differently from block_hash, has three
            // outcomes. If the file matches block_hash, it is inserted and stamped with
            // block_hash. If it does not match but no definition exists yet, the file is still
            // inserted, stamped with its actual hash. If it does not match and a definition
            // exists, that definition is returned unchanged. Example: stamp "B", expected "A" and
            // file hash "A" give a redefinition stamped "A".
            if (comment != block_hash || btr == null)
            {
                if (System.IO.File.Exists(BlockPath))
                {
                    if (block_hash == hash)
                    {
                        btr?.Dispose();
                        using (Database BlockElements = new Database(false, true))
                        {
                            if (System.IO.File.Exists(BlockPath))
                            {
                                try
                                {
                                    BlockElements.ReadDwgFile(BlockPath, System.IO.FileShare.Read, true, "");
                                    // Insert with true as its last argument leaves the source
                                    // database intact and creates or replaces the definition of
                                    // this name. The record is then reopened by name for writing
                                    // so the stamp can be set. A failure is only reported on the
                                    // command line.
                                    ObjectId n = db.Insert(valueUgoName, BlockElements, true);
                                    btr = (BlockTableRecord)tr.GetObject(blockTable[valueUgoName], OpenMode.ForWrite);
                                    btr.Comments = block_hash;
                                }
                                catch (System.Exception ex)
                                {
                                    doc.Editor.WriteMessage("error - " + ex.Message);
                                }
                            }
                            else
                            {
                                doc.Editor.WriteMessage("Файл не найден: " + BlockPath);
                            }
                        }
                    }
                    else if (btr == null)
                    {
                        using (Database BlockElements = new Database(false, true))
                        {
                            if (System.IO.File.Exists(BlockPath))
                            {
                                try
                                {
                                    BlockElements.ReadDwgFile(BlockPath, System.IO.FileShare.Read, true, "");
                                    // These are the same loading steps as above, but the stamp is
                                    // the file's own hash, because that hash differs from
                                    // block_hash.
                                    ObjectId n = db.Insert(valueUgoName, BlockElements, true);
                                    btr = (BlockTableRecord)tr.GetObject(blockTable[valueUgoName], OpenMode.ForWrite);
                                    btr.Comments = hash;
                                }
                                catch (System.Exception ex)
                                {
                                    doc.Editor.WriteMessage("error - " + ex.Message);
                                }
                            }
                            else
                            {
                                doc.Editor.WriteMessage("Файл не найден: " + BlockPath);
                            }
                        }
                    }
                }
            }
            else if (comment != hash)
            {
                // The record was opened for read, so it is upgraded for the change and downgraded
                // again to match how it was opened.
                btr.UpgradeOpen();
                btr.Comments = hash;
                btr.DowngradeOpen();
            }
            return btr;
        }

        /// <summary>
        /// Places one reference to BlockName in the current space and returns its ObjectId. It
        /// returns ObjectId.Null when the definition could not be obtained.
        /// </summary>
        public static ObjectId InsertBlockAtPoint(Document doc, Transaction tr, Point3d Position, string BlockName, string BlockPath, string BlockHash, string LayerName, double Scale, double Rotation)
        {
            Database db = doc.Database;
            BlockTableRecord btr = null;
            ObjectId objId = ObjectId.Null;
            btr = CheckBlockAndLoad(tr, doc, BlockPath, BlockName, BlockHash);
            if (btr == null) return objId;

            BlockTableRecord ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            using (BlockReference entity = new BlockReference(new Point3d(0, 0, 0), btr.ObjectId))
            {
                // Position and Rotation are given in the current UCS; transforming by the UCS
                // matrix afterwards moves both into world coordinates, so the block lands where
                // the user sees the point.
                entity.Position = Position;
                entity.Rotation = Rotation;
                entity.TransformBy(doc.Editor.CurrentUserCoordinateSystem);
                // Layer names starting with "20" are treated as keys and replaced by the layer
                // name read from the XML layer table. The layer is only assigned when CheckLayer
                // returns true.
                if (LayerName.StartsWith("20")) LayerName = XmlUtils.GetLayerFromXML(LayerName).LayerName;
                if (CheckLayer(db, tr, LayerName))
                    entity.Layer = LayerName;
                // Color index 256 means ByLayer. The scale is uniform, so Scale 2 gives factors
                // (2, 2, 2).
                entity.ColorIndex = 256;
                entity.ScaleFactors = new Scale3d(Scale);
                // The reference must be appended to the space and registered with the transaction,
                // or it is not kept when the transaction commits.
                ms.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                objId = entity.ObjectId;
            }
            return objId;
        }

        /// <summary>
        /// Writes the name/value pairs to the reference ID as XML under the KeyBox Xrecord. When
        /// one pair is position_name, it also adds an attribute reference showing that value for
        /// each non-constant attribute definition of BlockName. Nothing happens when Values is
        /// empty, the definition is missing or ID is null.
        /// </summary>
        public static void InsertAttributToBlock(Document doc, Transaction tr, string BlockName, ObjectId ID, System.Collections.Generic.List<StructNameValue> Values, double TextHeight, double Scale)
        {
            if (Values.Count == 0) return;
            Database db = doc.Database;
            BlockTableRecord btr = null;
            BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (blockTable.Has(BlockName))
                btr = (BlockTableRecord)tr.GetObject(blockTable[BlockName], OpenMode.ForRead);

            if (btr == null) return;
            if (ID == ObjectId.Null) return;

            DBObject dbObj = tr.GetObject(ID, OpenMode.ForRead);
            if (dbObj != null && dbObj is BlockReference)
            {
                BlockReference bref = dbObj as BlockReference;

                string PosName = "";
                XmlDocument xml = new XmlDocument();
                // The XML takes the form <Root><ID>…</ID><name>value</name>…</Root>, so each Name
                // must be a valid XML element name, since CreateElement throws on anything else.
                // For example, the pair (position_name, "D1") becomes
                // <position_name>D1</position_name>.
                XmlElement xel = xml.CreateElement("Root");
                xml.AppendChild(xel);

                var elx = xml.CreateElement("ID");
                elx.InnerText = bref.ObjectId.ToString();
                xel.AppendChild(elx);
                using (List<StructNameValue>.Enumerator enumerator = Values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        StructNameValue currItem = enumerator.Current;
                        elx = xml.CreateElement(currItem.Name);
                        elx.InnerText = currItem.Value;
                        xel.AppendChild(elx);
                        // When position_name appears more than once, the last value wins.
                        if (currItem.Name == "position_name") PosName = currItem.Value;
                    }
                }
                xml.AppendChild(xel);
                var valueda = xml.OuterXml;
                ResultBuffer result2 = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, valueda) });
                SetXrecordByObject(tr, dbObj as BlockReference, Globals.KeyBox, result2);



                // Attribute references are appended without looking for existing ones, so a second
                // call on the same reference adds a second set.
                if (PosName != "")
                {
                    foreach (ObjectId asId in btr)
                    {
                        DBObject dbo = tr.GetObject(asId, OpenMode.ForRead);
                        AttributeDefinition ad = dbo as AttributeDefinition;
                        if (ad != null && !ad.Constant)
                        {
                            // The text style comes from IdTextStyle, and the width factor and
                            // oblique angle from the text settings. The angle is stored in degrees
                            // and converted to radians, so 15 degrees gives about 0.2618.
                            ObjectId textStyleId = IdTextStyle(db);
                            using (AttributeReference ar = new AttributeReference())
                            {
                                var tms = XmlUtils.GetTextSettings();
                                // SetAttributeFromBlock copies the definition's properties through
                                // the reference's transform; the properties set after it override
                                // those copied values.
                                ar.SetAttributeFromBlock(ad, bref.BlockTransform);
                                ar.TextString = PosName;
                                ar.WidthFactor = tms.TextCompression;
                                ar.Oblique = tms.TextAngle * Math.PI / 180.0;
                                ar.TextStyleId = textStyleId;
                                ar.Rotation = 0;
                                ar.ColorIndex = 256;
                                ar.Layer = bref.Layer;

                                // A TextHeight of zero or less keeps the definition's height.
                                // Otherwise the height is scaled with the block, so 2.5 at Scale
                                // 100 gives 250.
                                if (TextHeight > 0) ar.Height = TextHeight * Scale;

                                bref.AttributeCollection.AppendAttribute(ar);
                                tr.AddNewlyCreatedDBObject(ar, true);
                                // AdjustAlignment runs after the attribute is added to the
                                // database and recomputes the attribute's position for
                                // justifications other than the default.
                                ar.AdjustAlignment(db);
                            }
                        }
                    }
                }
            }
        }
    }
}
