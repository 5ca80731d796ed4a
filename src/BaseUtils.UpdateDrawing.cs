/*
 * Writes edited in-memory records back into the drawings they belong to. The record kinds are line
 * segments, symbols, units, risers, breaks, sections and areas. UpdateDwg first gathers the
 * distinct drawing identifiers of every record flagged IsChanged. For each drawing it opens that
 * drawing's database and runs the local UpdateDwg_Internal inside a transaction. That pass
 * rebuilds each changed record's XML, stores it on its entity in an Xrecord under a per-kind key,
 * clears IsChanged, and refreshes dependent visuals such as block attributes, leader text and
 * captions. A drawing is reached as the active document, as another open document, or as a file on
 * disk read into a side database and saved back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Exception = System.Exception;
using Autodesk.Windows;
using MigraDocCore.DocumentObjectModel.Tables;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using static TelroVex.CommonUtils;
using static TelroVex.DB;
using General = TelroVex.CommonUtils;
using static TelroVex.Globals;
using BlockTableRecord = Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        #region Методы, работающие с базой            

        /// <summary>
        /// Метод обновляет все xml-данные объектов списков впередаваемых параметров
        /// </summary>
        public static void UpdateDwg(Transaction tr, List<CabelRecord> Segments, List<UgoRecord> UgoList,
            List<UnitRecord> UnitList = null, List<RiserRecord> RiserList = null, List<BreakRecord> BreakList = null)
        {
            // The active document is captured once. Its editor receives every error message, even
            // while a different drawing is being updated. Its name tells the active drawing apart
            // from the other open ones in the routing loop at the end.
            var doc = Application.DocumentManager.MdiActiveDocument;
            // One XmlDocument is shared by every record in every drawing. Each LoadXml replaces
            // its whole content, so DocumentElement is fetched again after every load and never
            // carried from one record to the next.
            var docxml = new XmlDocument();

            // Drawing identifiers are used below both as document names and as file paths. The
            // list keeps each identifier once, in first-seen order. For example, segments in a.dwg
            // and b.dwg plus a changed symbol in a.dwg give [a.dwg, b.dwg]. Only records with
            // IsChanged set contribute, so a call with nothing changed opens no drawing at all.
            List<String> ListDwgs = new List<string>();
            if (Segments != null)
            {
                foreach (var item in Segments)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }
            // Only this list has its null entries skipped; the internal pass repeats the same null
            // check for symbols.
            if (UgoList != null)
            {
                foreach (var item in UgoList)
                {
                    if (item != null)
                    {
                        if (item.IsChanged)
                        {
                            if (ListDwgs.IndexOf(item.DwgID) < 0)
                            {
                                ListDwgs.Add(item.DwgID);
                            }
                        }
                    }
                }
            }
            if (UnitList != null)
            {
                foreach (var item in UnitList)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }
            if (RiserList != null)
            {
                foreach (var item in RiserList)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }

            // Break records join the list under the same rule: changed only, each drawing once.
            if (BreakList != null)
            {
                foreach (var item in BreakList)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }

            // SectionList is not a parameter of this method but shared state in scope. Its changed
            // records therefore join the list whenever it is not null, whatever lists the caller
            // passed.
            if (SectionList != null)
            {
                foreach (var item in SectionList)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }

            // Для каждого необходимого шаблона обновляются параметры
            void UpdateDwg_Internal(String _DwgID, Database _db, Transaction _tr)
            {
                // This local function runs once per drawing, with that drawing's database and
                // transaction. Every list is scanned in full and filtered by _DwgID, so a record
                // is written only into the database of its own drawing. IsChanged is cleared
                // before the write is attempted. A record whose write throws therefore stays
                // cleared and is not picked up again by a later call.
                StructDwgParam dwgParam = XmlUtils.GetDwgParams(doc.Name);
                ObjectId oid;
                ResultBuffer resBuf;

                if (Segments != null)
                {
                    foreach (var Segment in Segments)
                    {
                        if (_DwgID == Segment.DwgID)
                        {
                            if (Segment.IsChanged)
                            {
                                Segment.IsChanged = false;
                                try
                                {
                                    // The previous line name is read from the stored XML before it
                                    // is overwritten. The label rename further down needs both the
                                    // old and the new name.
                                    docxml.LoadXml(Segment.XmlContent);
                                    var dataXml = docxml.DocumentElement;
                                    string oldLineName = "";
                                    if (dataXml != null)
                                    {
                                        oldLineName = XmlUtils.GetAttributValue(dataXml, "line_name", "");
                                    }

                                    string newLineName = Segment.lsName;

                                    // The handle is resolved in the database being updated, which
                                    // may not be the active document's database.
                                    oid = GetObjectIDByHandle(_db, Segment.Handle);

                                    // An erased entity is skipped entirely, yet its record has
                                    // already lost its IsChanged flag above.
                                    if (!oid.IsErased)
                                    {
                                        // The name, dwgId and path attributes are all rewritten
                                        // from the record, so the stored XML carries the record's
                                        // current values for these three fields.
                                        XmlUtils.SetAttributValue(dataXml, "line_name", Segment.lsName);
                                        XmlUtils.SetAttributValue(dataXml, "dwgId", Segment.DwgID);
                                        XmlUtils.SetAttributValue(dataXml, "path", Segment.Path);
                                        // An empty name only produces a message naming the handle.
                                        // The update still goes ahead and stores the empty name.
                                        if (Segment.lsName == "")
                                            doc.Editor.WriteMessage("Ошибка линии:" + Segment.Handle);

                                        // XmlContent is refreshed from the edited XML so the
                                        // in-memory record and the stored Xrecord hold the same
                                        // text. Type code 1 stores it as a plain string value.
                                        Segment.XmlContent = dataXml.OuterXml;
                                        resBuf = new ResultBuffer(
                                                    new TypedValue(1, Segment.XmlContent)
                                                    );
                                        // The entity is opened only for read here; the Xrecord
                                        // itself is written through SetXrecordByObject under the
                                        // segment key.
                                        var obj = _tr.GetObject(oid, OpenMode.ForRead);
                                        if (obj != null)
                                        {
                                            SetXrecordByObject(_tr, obj, KeyCabel, resBuf);

                                            // The label rename runs only when both names are
                                            // known. Old L1 and new L2 trigger it, while a first
                                            // naming (old name empty) or a cleared name (new name
                                            // empty) does not.
                                            if (oldLineName != "" && newLineName != "")
                                            {
                                                // Изменяем метку линии в односхеме (текст в мтекст ввыноске)
                                                LineUtils.ChangeLineName(Segment.Handle, oldLineName, newLineName);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Errors are reported per record, and the loop carries on with
                                    // the next segment.
                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                }
                            }
                        }
                    }
                }

                List<String> ugoParentTwice = new List<String>() { "6626473", "6626469", "6679586", "6679606", "8354078", "6879618", "6879624" };

                if (UgoList != null)
                {
                    foreach (UgoRecord Ugo in UgoList)
                    {
                        if (!(Ugo is null))
                        {
                            if (ugoParentTwice.Contains(Ugo.Handle))
                            {
                                docxml.LoadXml(Ugo.XmlContent);
                                var dataXml = docxml.DocumentElement;
                                var ports = dataXml.SelectSingleNode("//ports");
                            }
                            if (_DwgID == Ugo.DwgID)
                            {
                                if (Ugo.IsChanged)
                                {
                                    Ugo.IsChanged = false;
                                    // A symbol is handled only when its entity is found and not
                                    // erased in the drawing being updated.
                                    oid = GetObjectIDByHandle(_db, Ugo.Handle);
                                    if (!oid.IsErased)
                                    {
                                        try
                                        {
                                            // The XML is loaded before the parent check. A failed
                                            // parent lookup rewrites the position fields, which
                                            // are then written into this same document below.
                                            docxml.LoadXml(Ugo.XmlContent);

                                            // The parent's drawing is looked up in the shared
                                            // Globals.UgoList, not in the UgoList parameter. A
                                            // parent is thus found even when it is not among the
                                            // records being saved.
                                            if (Ugo.ParentHandle != "")
                                            {
                                                UgoRecord parent = Globals.UgoList.Find(item => item.Handle == Ugo.ParentHandle);
                                                string parentDwgID = "";
                                                if (parent != null)
                                                {
                                                    parentDwgID = parent.DwgID;
                                                }

                                                Document parentDoc = null;
                                                ObjectId parentId = ObjectId.Null;
                                                // If the parent has no known drawing, parentId stays
                                                // Null and the parent link is cleared further down.
                                                // Otherwise the handle is first looked up in the
                                                // database being updated, which covers parents in
                                                // the same drawing.
                                                if (parentDwgID != "")
                                                {
                                                    parentDoc = FindAcadDocByName(parentDwgID);

                                                    parentId = GetObjectIDByHandle(_db, Ugo.ParentHandle);
                                                }

                                                // This is the fallback when the handle is not found
                                                // in the current database. If the parent's drawing
                                                // is open, its database is searched while that
                                                // document is locked.
                                                if (parentId.IsNull)
                                                {
                                                    if (!(parentDoc is null))
                                                    {
                                                        if (parentDoc.Name == doc.Name)
                                                        {
                                                            using (parentDoc.LockDocument())
                                                            {
                                                                parentId = GetObjectIDByHandle(parentDoc.Database, Ugo.ParentHandle);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            using (parentDoc.LockDocument())
                                                            {
                                                                parentId = GetObjectIDByHandle(parentDoc.Database, Ugo.ParentHandle);
                                                            }
                                                        }
                                                    }
                                                    else if (parentDwgID != "")
                                                    {
                                                        // If the parent's drawing is not open, it is read
                                                        // from disk into a side database with shared read
                                                        // access, only to test the handle. The side database
                                                        // is disposed straight after the lookup.
                                                        using (Database db = new Database(false, true))
                                                        {
                                                            db.ReadDwgFile(parentDwgID,
                                                            FileOpenMode.OpenForReadAndAllShare,
                                                            false, "");

                                                            // CloseInput(true) finishes reading the file into
                                                            // memory and closes it before the lookup runs.
                                                            db.CloseInput(true);

                                                            parentId = GetObjectIDByHandle(db, Ugo.ParentHandle);
                                                        }
                                                    }
                                                }
                                                // closed or deleted - errase parent
                                                if (parentId.IsErased || parentId.IsNull)
                                                {
                                                    // An unresolved or erased parent detaches the
                                                    // symbol. The parent handle, parent line and path
                                                    // are emptied, and a fresh unique position number is
                                                    // drawn for the acronym and position type. The
                                                    // position name is then rebuilt with empty parent
                                                    // parts. Example: a parent handle with no record in
                                                    // Globals.UgoList gives an empty parentDwgID and a
                                                    // Null parentId, which leads to this reset.
                                                    Ugo.ParentHandle = "";
                                                    Ugo.ParentLine = "";
                                                    Ugo.Path = "";
                                                    String posit_number = UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType);
                                                    Ugo.PositNumber = posit_number;
                                                    Ugo.PositName = UgoUtils.GetUgoName("", "", Ugo.PositType, Ugo.Acronym, posit_number, Ugo.address_count, Ugo.self_number);
                                                }


                                            }

                                            // Every position field is written back even when
                                            // unchanged, so the stored XML mirrors the record
                                            // after any parent reset above.
                                            var dataXml = docxml.DocumentElement;
                                            XmlUtils.SetAttributValue(dataXml, "position_type", Ugo.PositType);
                                            XmlUtils.SetAttributValue(dataXml, "dwgId", Ugo.DwgID);
                                            XmlUtils.SetAttributValue(dataXml, "acronym", Ugo.Acronym);
                                            XmlUtils.SetAttributValue(dataXml, "position_number", Ugo.PositNumber);
                                            XmlUtils.SetAttributValue(dataXml, "position_name", Ugo.PositName);
                                            XmlUtils.SetAttributValue(dataXml, "path", Ugo.Path);
                                            XmlUtils.SetAttributValue(dataXml, "parent_handle", Ugo.ParentHandle);
                                            // parent_handle_2 is written only for symbols whose
                                            // own XML marks radiochannel as slave or repeater. For
                                            // other symbols any existing value in the XML is left
                                            // as it is.
                                            if (XmlUtils.GetAttributValue(dataXml,"radiochannel","") == "slave" || XmlUtils.GetAttributValue(dataXml, "radiochannel", "") == "repeater")
                                            {
                                                XmlUtils.SetAttributValue(dataXml, "parent_handle_2", Ugo.ParentHandle2);
                                            }
                                            XmlUtils.SetAttributValue(dataXml, "parent_line", Ugo.ParentLine);
                                            // Counts of 0 or 1 are stored as empty, and the record
                                            // itself is changed too, so afterwards its
                                            // address_count reads empty. A count of 2 or more is
                                            // kept as it is.
                                            if (Ugo.address_count == "0" || Ugo.address_count == "1")
                                            {
                                                Ugo.address_count = "";
                                            }
                                            XmlUtils.SetAttributValue(dataXml, "address_count", Ugo.address_count);
                                            XmlUtils.SetAttributValue(dataXml, "is_fixed", Ugo.IsFixed);

                                            // The inner XML of the first ports element anywhere in
                                            // the document is replaced wholesale with the record's
                                            // Ports string. If the XML has no ports element, the
                                            // port data is not written.
                                            var ports = dataXml.SelectSingleNode("//ports");
                                            if (ports != null)
                                            {
                                                ports.InnerXml = Ugo.Ports;
                                            }

                                            // The record keeps the exact text that goes into the
                                            // Xrecord under the symbol key.
                                            Ugo.XmlContent = dataXml.OuterXml;
                                            resBuf = new ResultBuffer(
                                                        new TypedValue(1, Ugo.XmlContent)
                                                        );

                                            // The Xrecord is written first, then the block's
                                            // attributes are brought in line with the new position
                                            // name.
                                            var obj = _tr.GetObject(oid, OpenMode.ForRead);
                                            if (obj != null)
                                            {
                                                SetXrecordByObject(_tr, obj, KeyUGO, resBuf);

                                                // The object is treated as a block reference. Only
                                                // the attribute tagged PSTN is compared, and it is
                                                // upgraded to write only when its text differs, so
                                                // unchanged attributes stay open for read.
                                                foreach (ObjectId attID in (obj as BlockReference).AttributeCollection)
                                                {
                                                    AttributeReference att = _tr.GetObject(attID, OpenMode.ForRead) as AttributeReference;

                                                    if (att == null) continue;

                                                    if (att.Tag == "PSTN")
                                                    {
                                                        if (att.TextString != Ugo.PositName)
                                                        {
                                                            att.UpgradeOpen();
                                                            att.TextString = Ugo.PositName;
                                                        }
                                                    }
                                                }

                                                // EditPosition receives the final position values,
                                                // after any parent reset and after the Xrecord and
                                                // attribute updates.
                                                UgoUtils.EditPosition(Ugo.Handle, Ugo.Acronym, Ugo.PositNumber, Ugo.PositName, Ugo.Path);
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure here leaves this symbol's Xrecord as it
                                            // was; the loop goes on with the next symbol.
                                            doc.Editor.WriteMessage("error:" + ex.Message);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // Units follow the same pattern as segments: load, set attributes, store under the
                // unit key. line_names is taken from the record, and no visual on the drawing is
                // refreshed.
                if (UnitList != null)
                {
                    foreach (var Unit in UnitList)
                    {
                        if (_DwgID == Unit.DwgID)
                        {
                            if (Unit.IsChanged)
                            {
                                Unit.IsChanged = false;
                                oid = GetObjectIDByHandle(_db, Unit.Handle);
                                if (!oid.IsErased)
                                {

                                    try
                                    {
                                    docxml.LoadXml(Unit.XmlContent);
                                    var dataXml = docxml.DocumentElement;
                                    XmlUtils.SetAttributValue(dataXml, "acronym", Unit.Acronym);
                                    XmlUtils.SetAttributValue(dataXml, "dwgId", Unit.DwgID);
                                    XmlUtils.SetAttributValue(dataXml, "position_number", Unit.PositNumber);
                                    XmlUtils.SetAttributValue(dataXml, "position_name", Unit.PositName);
                                    XmlUtils.SetAttributValue(dataXml, "path", Unit.Path);
                                    XmlUtils.SetAttributValue(dataXml, "line_names", Unit.LineNames);

                                    Unit.XmlContent = dataXml.OuterXml;

                                                    // The refreshed XML is stored as a type-1 string in
                                                    // the unit's Xrecord.
                                                    resBuf = new ResultBuffer(
                                                                new TypedValue(1, Unit.XmlContent)
                                                                );

                                        var obj = _tr.GetObject(oid, OpenMode.ForRead);
                                        if (obj != null)
                                        {
                                            SetXrecordByObject(_tr, obj, KeyUnit, resBuf);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        doc.Editor.WriteMessage("error:" + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }

                // Risers store their number as position_number and their name as position_name.
                // Top and bottom texts are written only for the ends the article allows.
                if (RiserList != null)
                {
                    foreach (var Riser in RiserList)
                    {
                        if (_DwgID == Riser.DwgID)
                        {
                            if (Riser.IsChanged)
                            {
                                Riser.IsChanged = false;
                                oid = GetObjectIDByHandle(_db, Riser.Handle);
                                if (!oid.IsErased)
                                {

                                    try
                                    {
                                        docxml.LoadXml(Riser.XmlContent);
                                        var dataXml = docxml.DocumentElement;
                                        XmlUtils.SetAttributValue(dataXml, "acronym", Riser.Acronym);
                                        XmlUtils.SetAttributValue(dataXml, "dwgId", Riser.DwgID);
                                        XmlUtils.SetAttributValue(dataXml, "position_number", Riser.RiserNumber.ToString());
                                        XmlUtils.SetAttributValue(dataXml, "position_name", Riser.RiserName);
                                        XmlUtils.SetAttributValue(dataXml, "line_names_in", Riser.LineNamesIn);
                                        XmlUtils.SetAttributValue(dataXml, "line_names_out", Riser.LineNamesOut);
                                        // The article stored in the XML, not a record field,
                                        // decides which ends carry text. Articles 10001, 10003,
                                        // 10006 and 10008 set both flags. 10004 and 10007 set only
                                        // the top flag, and 10002 and 10005 only the bottom one.
                                        // Any other article sets neither, and then text_top,
                                        // text_bottom and both leaders are left untouched.
                                        string article = XmlUtils.GetAttributValue(dataXml, "article", "");
                                        bool up_flag = (article == "10001" || article == "10003" ||
                                                        article == "10004" || article == "10006" ||
                                                        article == "10007" || article == "10008");
                                        bool down_flag = (article == "10001" || article == "10002" ||
                                                         article == "10003" || article == "10005" ||
                                                         article == "10006" || article == "10008");

                                        string uid_top = "";
                                        string uid_bottom = "";
                                    
                                        // The leader handles are read from the XML here and used
                                        // after the Xrecord write. Example: article 10004 writes
                                        // text_top, reads top_handle, and later updates only the
                                        // top leader.
                                        if (up_flag)
                                        {
                                            XmlUtils.SetAttributValue(dataXml, "text_top", Riser.TextTop);
                                            uid_top = XmlUtils.GetAttributValue(dataXml, "top_handle", "");
                                        }
                                        if (down_flag)
                                        {
                                            XmlUtils.SetAttributValue(dataXml, "text_bottom", Riser.TextBottom);
                                            uid_bottom = XmlUtils.GetAttributValue(dataXml, "bottom_handle", "");
                                        }

                                        // Height is written for every riser regardless of article.
                                        XmlUtils.SetAttributValue(dataXml, "height", Riser.Height);

                                        Riser.XmlContent = dataXml.OuterXml;

                                        resBuf = new ResultBuffer(
                                                                    new TypedValue(1, Riser.XmlContent)
                                                                    );

                                        var obj = _tr.GetObject(oid, OpenMode.ForRead);

                                        if (obj != null)
                                        {
                                            SetXrecordByObject(_tr, obj, KeyRiser, resBuf);

                                            // The top leader is updated only when its flag is set
                                            // and a handle was stored. A handle that resolves to
                                            // something other than a multileader is ignored.
                                            if (up_flag && uid_top != "")
                                            {
                                                ObjectId uid = GetObjectIDByHandle(_db, uid_top);
                                                if (uid != ObjectId.Null)
                                                {
                                                    DBObject dbObj = _tr.GetObject(uid, OpenMode.ForRead);
                                                    if (dbObj is MLeader)
                                                    {
                                                        (dbObj as MLeader).UpgradeOpen();

                                                        // A new MText built with database defaults takes
                                                        // over the old text's location, style and height.
                                                        // Colour index 256 is ByLayer. The whole MText
                                                        // object is assigned to the leader, which was
                                                        // upgraded to write just before.
                                                        using (var tmText = new MText())
                                                        {
                                                            tmText.SetDatabaseDefaults();
                                                            tmText.Location = (dbObj as MLeader).MText.Location;
                                                            tmText.TextStyleId = (dbObj as MLeader).MText.TextStyleId;
                                                            tmText.TextHeight = (dbObj as MLeader).MText.TextHeight;
                                                            tmText.ColorIndex = 256;
                                                            tmText.Contents = Riser.TextTop;

                                                            (dbObj as MLeader).MText = tmText;
                                                        }
                                                    }
                                                }
                                            }
                                            // The bottom leader gets the same replacement, with
                                            // TextBottom as the contents.
                                            if (down_flag && uid_bottom != "")
                                            {
                                                ObjectId uid = GetObjectIDByHandle(_db, uid_bottom);
                                            if (uid != ObjectId.Null)
                                            {
                                                    DBObject dbObj = _tr.GetObject(uid, OpenMode.ForRead);
                                                    if (dbObj is MLeader)
                                                    {
                                                        (dbObj as MLeader).UpgradeOpen();

                                                        using (var tmText = new MText())
                                                        {
                                                            tmText.SetDatabaseDefaults();

                                                            tmText.Location = (dbObj as MLeader).MText.Location;
                                                            tmText.TextStyleId = (dbObj as MLeader).MText.TextStyleId;
                                                            tmText.TextHeight = (dbObj as MLeader).MText.TextHeight;
                                                            tmText.ColorIndex = 256;
                                                            tmText.Contents = Riser.TextBottom;

                                                            (dbObj as MLeader).MText = tmText;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        doc.Editor.WriteMessage("error:" + ex.Message);
                                    }
                                }

                            }
                        }
                    }
                }

                // Breaks store their number, name, line names and break_length under the break
                // key, following the unit pattern, with no visual refresh.
                if (BreakList != null)
                {
                    foreach (var Item in BreakList)
                    {
                        if (_DwgID == Item.DwgID)
                        {
                            if (Item.IsChanged)
                            {
                                Item.IsChanged = false;
                                oid = GetObjectIDByHandle(_db, Item.Handle);
                                if (!oid.IsErased)
                                {

                                    try
                                    {
                                        docxml.LoadXml(Item.XmlContent);
                                        var dataXml = docxml.DocumentElement;
                                        XmlUtils.SetAttributValue(dataXml, "acronym", Item.Acronym);
                                        XmlUtils.SetAttributValue(dataXml, "dwgId", Item.DwgID);
                                        XmlUtils.SetAttributValue(dataXml, "position_number", Item.BreakNumber.ToString());
                                        XmlUtils.SetAttributValue(dataXml, "position_name", Item.BreakName);
                                        XmlUtils.SetAttributValue(dataXml, "line_names", Item.LineNames);
                                        XmlUtils.SetAttributValue(dataXml, "break_length", Item.BreakLength);

                                        Item.XmlContent = dataXml.OuterXml;

                                        resBuf = new ResultBuffer(
                                                                    new TypedValue(1, Item.XmlContent)
                                                                    );

                                        var obj = _tr.GetObject(oid, OpenMode.ForRead);
                                        if (obj != null)
                                        {
                                            SetXrecordByObject(_tr, obj, KeyBreak, resBuf);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        doc.Editor.WriteMessage("error:" + ex.Message);
                                    }
                                }

                            }
                        }
                    }
                }
                // Section data lives in the entity's XData under KeyFloor and is mirrored into an
                // Xrecord. The entity is opened for write because its XData is replaced.
                if (SectionList != null)
                {
                    foreach (var Item in SectionList)
                    {
                        if (_DwgID == Item.DwgID)
                        {
                            if (Item.IsChanged)
                            {
                                Item.IsChanged = false;
                                oid = GetObjectIDByHandle(_db, Item.Handle);
                                if (!oid.IsErased)
                                {
                                    DBObject acLine = _tr.GetObject(oid, OpenMode.ForWrite);
                                    if (acLine != null)
                                    {
                                        
                                        // An entity without this XData is skipped. The XML is
                                        // expected in the second entry of the buffer, after the
                                        // application name in the first.
                                        ResultBuffer rb = acLine.GetXDataForApplication(Globals.KeyFloor);
                                        if (!(rb is null))
                                        {
                                            TypedValue[] buff = rb.AsArray();
                                            if (buff.Count() >= 2)
                                            {
                                                String strSurData = buff[1].Value.ToString();
                                                try
                                                {
                                                    docxml.LoadXml(strSurData);
                                                    XmlNode surData = docxml.DocumentElement;

                                                    if (!(surData is null))
                                                    {
                                                        // The caption is read before any edit so
                                                        // ChangeCaption can find the old text and replace it
                                                        // with the name built from the house name and floor
                                                        // number. Each //name, //number and //height search
                                                        // takes the first matching element anywhere in the
                                                        // document; a missing element is simply not updated.
                                                        string oldCaption = XmlUtils.GetChildNodeValue(surData, "caption", "");
                                                        XmlNode name_node = surData.SelectSingleNode("//name");
                                                        if (!(name_node is null))
                                                        {
                                                            name_node.InnerText = Item.HouseName;
                                                        }

                                                        name_node = surData.SelectSingleNode("//number");
                                                        if (!(name_node is null))
                                                        {
                                                            name_node.InnerText = Item.FloorNumber.ToString();
                                                        }
                                                        

                                                        name_node = surData.SelectSingleNode("//height");
                                                        if (!(name_node is null))
                                                        {
                                                            name_node.InnerText = Item.FloorHeight.ToString();
                                                        }

                                                        // update attributes
                                                        String strXml = docxml.OuterXml;

                                                        // XData may only use an application name registered
                                                        // in the RegApp table. The name is therefore added
                                                        // in this transaction when missing, before the XData
                                                        // is assigned.
                                                        RegAppTable regAppTable = (RegAppTable)_tr.GetObject(_db.RegAppTableId, OpenMode.ForRead);

                                                        if (!regAppTable.Has(Globals.KeyFloor))
                                                        {
                                                            regAppTable.UpgradeOpen();
                                                            using (RegAppTableRecord rat = new RegAppTableRecord())
                                                            {
                                                                rat.Name = Globals.KeyFloor;
                                                                regAppTable.Add(rat);
                                                                _tr.AddNewlyCreatedDBObject(rat, true);
                                                            }
                                                        }

                                                        // Assigning XData under this application name
                                                        // replaces that application's data on the entity
                                                        // with exactly two values: the name (1001) and the
                                                        // updated XML as a string (1000).
                                                        acLine.XData = new ResultBuffer(new TypedValue(1001, Globals.KeyFloor), new TypedValue(1000, strXml));

                                                        // The same XML also goes into an Xrecord under
                                                        // KeyFloor, after the caption change, so the XData
                                                        // and the Xrecord hold identical text.
                                                        ResultBuffer resBuf2 = new ResultBuffer(
                                                                    new TypedValue(1, strXml)
                                                                    );

                                                        // update and check caption
                                                        ChangeCaption(_db, _tr, oldCaption, RepStructShema.GetSectionName(Item.HouseName, Item.FloorNumber));

                                                        SetXrecordByObject(_tr, acLine, Globals.KeyFloor, resBuf2);

                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // An XML parse failure or a failure in any of these
                                                    // steps is reported, and the next section is tried.
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // AreaList also comes from shared state rather than the parameters. Areas follow
                // the section pattern under KeyArea, but only the name element is updated. Nothing
                // at all is written when the XML has no name element.
                if (AreaList != null)
                {
                    foreach (var Item in AreaList)
                    {
                        if (_DwgID == Item.DwgID)
                        {
                            if (Item.IsChanged)
                            {
                                Item.IsChanged = false;
                                oid = GetObjectIDByHandle(_db, Item.Handle);
                                if (!oid.IsErased)
                                {
                                    DBObject acLine = _tr.GetObject(oid, OpenMode.ForWrite);
                                    if (acLine != null)
                                    {

                                        ResultBuffer rb = acLine.GetXDataForApplication(Globals.KeyArea);
                                        if (!(rb is null))
                                        {
                                            TypedValue[] buff = rb.AsArray();
                                            if (buff.Count() >= 2)
                                            {
                                                String strSurData = buff[1].Value.ToString();
                                                try
                                                {
                                                    docxml.LoadXml(strSurData);
                                                    XmlNode surData = docxml.DocumentElement;

                                                    if (!(surData is null))
                                                    {
                                                        XmlNode name_node = surData.SelectSingleNode("//name");
                                                        if (!(name_node is null))
                                                        {
                                                            name_node.InnerText = Item.AreaName;

                                                            // update attributes
                                                            String strXml = docxml.OuterXml;

                                                            // Registering KeyArea before assigning XData follows
                                                            // the same rule as for sections.
                                                            RegAppTable regAppTable = (RegAppTable)_tr.GetObject(_db.RegAppTableId, OpenMode.ForRead);

                                                            if (!regAppTable.Has(Globals.KeyArea))
                                                            {
                                                                regAppTable.UpgradeOpen();
                                                                using (RegAppTableRecord rat = new RegAppTableRecord())
                                                                {
                                                                    rat.Name = Globals.KeyArea;
                                                                    regAppTable.Add(rat);
                                                                    _tr.AddNewlyCreatedDBObject(rat, true);
                                                                }
                                                            }

                                                            // The XData is replaced with the application name
                                                            // and the updated XML, and the Xrecord receives the
                                                            // same XML.
                                                            acLine.XData = new ResultBuffer(new TypedValue(1001, Globals.KeyArea), new TypedValue(1000, strXml));

                                                            ResultBuffer resBuf2 = new ResultBuffer(new TypedValue(1, strXml));

                                                            SetXrecordByObject(_tr, acLine, Globals.KeyArea, resBuf2);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    doc.Editor.WriteMessage("error:" + ex.Message);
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

            // Changed areas join the drawing list only here, after the local function is declared.
            // Because this still happens before the loop below, their drawings are processed too.
            if (AreaList != null)
            {
                foreach (var item in AreaList)
                {
                    if (item.IsChanged)
                    {
                        if (ListDwgs.IndexOf(item.DwgID) < 0)
                        {
                            ListDwgs.Add(item.DwgID);
                        }
                    }
                }
            }

            // Each drawing is routed one of three ways: the active document, another open
            // document, or a file on disk. An identifier that matches neither an open document nor
            // an existing file is skipped without a message.
            foreach (String src in ListDwgs)
            {
                Document oNewDoc = FindAcadDocByName(src);

                if (!(oNewDoc is null))
                {
                    // For the active document, a caller's transaction is reused and left for the
                    // caller to commit. Only when none is given is a local transaction started and
                    // committed here. The document is locked in both cases.
                    if (oNewDoc.Name == doc.Name)
                    {
                        if (!(tr is null))
                        {
                            using (oNewDoc.LockDocument())
                            {
                                UpdateDwg_Internal(src, oNewDoc.Database, tr);
                            }
                        }
                        else
                        {
                            using (oNewDoc.LockDocument())
                            {
                                using (Transaction oTr = oNewDoc.Database.TransactionManager.StartTransaction())
                                {
                                    UpdateDwg_Internal(src, oNewDoc.Database, oTr);
                                    oTr.Commit();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Another open document gets its own locked transaction, committed here.
                        // Its name is added once to Globals.ChangedDocuments, whereas the active
                        // document is never added.
                        using (oNewDoc.LockDocument())
                        {
                            using (Transaction oTr = oNewDoc.Database.TransactionManager.StartTransaction())
                            {
                                UpdateDwg_Internal(src, oNewDoc.Database, oTr);
                                oTr.Commit();

                                if (Globals.ChangedDocuments.IndexOf(oNewDoc.Name) < 0)
                                {
                                    Globals.ChangedDocuments.Add(oNewDoc.Name);
                                }
                            }
                        }
                    }
                }
                else if (File.Exists(src))
                {
                    // A drawing that is not open is read into a side database with no document.
                    // CloseInput(true) finishes the read and releases the file, so SaveAs below
                    // can write back to the same path.
                    using (Database tmpDb = new Database(false, true))
                    {
                        tmpDb.ReadDwgFile(src,
                            FileOpenMode.OpenForReadAndAllShare,
                            false, "");

                        tmpDb.CloseInput(true);

                        using (Transaction oTr = tmpDb.TransactionManager.StartTransaction())
                        {
                            bool flgOk = true;

                            // The working database is switched to the side database for the pass,
                            // because helpers may act on the working database. It is restored on
                            // both the commit and the abort path.
                            Database curWorkingDatabase = HostApplicationServices.WorkingDatabase;

                            try
                            {
                                HostApplicationServices.WorkingDatabase = tmpDb;

                                // Any exception escaping the pass turns the commit into an Abort,
                                // with no message shown.
                                UpdateDwg_Internal(src, tmpDb, oTr);
                            }
                            catch
                            {
                                flgOk = false;
                            }

                            if (flgOk)
                            {
                                oTr.Commit();

                                HostApplicationServices.WorkingDatabase = curWorkingDatabase;
                            }
                            else
                            {
                                HostApplicationServices.WorkingDatabase = curWorkingDatabase;
                                oTr.Abort();
                            }
                        }

                        // The file is saved back to its own path in the AC1800 format whether the
                        // transaction was committed or aborted.
                        tmpDb.SaveAs(src, DwgVersion.AC1800);
                    }
                }
            }
        }
        #endregion
    }
}
