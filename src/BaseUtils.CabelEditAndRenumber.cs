/*
 * Lets the user pick drawing objects, reads the XML or handles kept in Xrecords of their extension
 * dictionaries, and hands them to modeless WinForms dialogs whose FormClosing handlers make the
 * actual changes. Edits, deletions, fixing of position numbers and renumbering work on the cached
 * records in Globals.LineList, Globals.UgoList and Globals.UnitList, set IsChanged on them and
 * then call UpdateDwg to write them back. Because the dialogs are modeless, selecting and changing
 * are separate steps: the selecting method returns at once, and the handler later reopens the
 * active document, locks it and starts its own transactions. Deletion can also reach other open
 * drawings, or closed drawing files opened as side databases.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// For each picked object whose extension dictionary holds an Xrecord under
        /// Globals.KeyCabel, collects the string in the first value of that Xrecord, keyed by the
        /// object's ObjectId. The dialog is opened in the outer finally, so it still appears with
        /// whatever was gathered if reading stops part way. With nothing gathered, no dialog is
        /// shown and nothing changes.
        /// </summary>
        public static void SelectAndEditCabel()
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // ShowModelessDialog below returns at once, so this lock is released before the user
            // edits anything in the dialog.
            using (doc.LockDocument())
            {
                // Filled inside the try and read in the finally, so it is declared outside both.
                Dictionary<ObjectId, string> XmlContents = new Dictionary<ObjectId, string>();
                try
                {
                    using (Transaction Tx = db.TransactionManager.StartTransaction())
                    {
                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        // Any exception from the prompt or the reads is swallowed by the empty
                        // catch. The finally still commits the read-only transaction, so it ends
                        // by a commit instead of being aborted when disposed.
                        try
                        {
                            pso.SingleOnly = false;
                            pso.SinglePickInSpace = true;
                            PromptSelectionResult psr = ed.GetSelection(pso);
                            if (psr.Status == PromptStatus.OK)
                            {
                                SelectionSet SS = psr.Value;
                                foreach (SelectedObject so in SS)
                                {
                                    if (so == null) continue;

                                    DBObject DBObj = Tx.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                    ObjectId extId = DBObj.ExtensionDictionary;
                                    if (extId != ObjectId.Null)
                                    {
                                        DBDictionary extDict = (DBDictionary)Tx.GetObject(extId, OpenMode.ForRead);
                                        // Only objects with the Globals.KeyCabel entry are taken.
                                        // Other objects in the selection set are skipped without a
                                        // message.
                                        if (extDict.Contains(Globals.KeyCabel))
                                        {
                                            ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyCabel);
                                            if (rb != null)
                                            {
                                                TypedValue[] tvs = rb.AsArray();
                                                // Only the first TypedValue is used. EditCabelByID
                                                // and DeleteCabelByID parse this same value as XML
                                                // and read its handle attribute.
                                                string XmlCabel = tvs[0].Value.ToString();
                                                XmlContents.Add(so.ObjectId, XmlCabel);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            pso = null;
                            Tx.Commit();
                        }
                    }
                }
                finally
                {
                    if (XmlContents.Count > 0)
                    {
                        // The dialog gets the ObjectId-to-XML map. When it closes,
                        // CabelEdit_OnFormClosing reads its EditLines and DeleteLines.
                        FrmLineEdit dlg = new FrmLineEdit();
                        dlg.xmlContents = XmlContents;
                        dlg.FormClosing += CabelEdit_OnFormClosing;
                        Application.ShowModelessDialog(dlg);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the closed dialog's results: each entry in EditLines, then each entry in
        /// DeleteLines, is passed on only when IsOK is set and its Id is not null. Edits run before
        /// deletions, so an entry listed in both is first given its new id and then removed. The
        /// handler does not look at the close reason, so it runs on any close and relies on IsOK
        /// alone.
        /// </summary>
        private static void CabelEdit_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            FrmLineEdit dlg = sender as FrmLineEdit;
            foreach (EditLineRecord s in dlg.EditLines)
            {
                if (s.IsOK && s.Id != ObjectId.Null)
                    BaseUtils.EditCabelByID(s.Id, s.Cabel_Region, s.Cabel_ID, s.Cabel_Type);
            }

            foreach (EditLineRecord s in dlg.DeleteLines)
            {
                if (s.IsOK && s.Id != ObjectId.Null)
                    BaseUtils.DeleteCabelByID(s.Id, s.Cabel_Region, s.Cabel_ID, s.Cabel_Type);
            }
        }

        /// <summary>
        /// Gives a new id to a line record. The id attribute comes from the XML in
        /// CabelDescription, and the Xrecord of ObjID supplies the handle of the segment record to
        /// change in Globals.LineList. With Region equal to 1 and a non-empty id, every segment
        /// returned by GetListOfSegments from that segment's start point gets the id too. The
        /// changes go only to the cached records; UpdateDwg in the finally writes them to the
        /// drawing. Cabel_Type is not read.
        /// </summary>
        public static void EditCabelByID(ObjectId ObjID, int Region, string CabelDescription, string Cabel_Type)
        {
            SelectedCabel cabel = default(SelectedCabel);
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            cabel.docxml = new XmlDocument();
            // LoadXml runs before the try, so malformed XML throws out to the caller. In
            // CabelEdit_OnFormClosing, that ends the loop over the remaining entries.
            cabel.docxml.LoadXml(CabelDescription);
            XmlNode node1 = cabel.docxml.DocumentElement;
            // A missing id attribute gives "" through the default argument. This turns off the
            // Region propagation below, while the selected segment still gets an empty id written.
            cabel.Cabel_ID = XmlUtils.GetAttributValue(node1, "id", "");
            cabel.CabelFullName = XmlUtils.GetFullCabelName(cabel.Cabel_ID);

            using (doc.LockDocument())
            {
                using (Transaction Tx = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // An id that cannot be opened throws here. The empty catch then goes
                        // straight to the finally, which still runs UpdateDwg and commits.
                        DBObject DBObj = Tx.GetObject(ObjID, OpenMode.ForRead);
                        if (DBObj != null)
                        {
                            if (DBObj.IsErased == false)
                            {
                                ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyCabel);
                                if (rb != null)
                                {
                                    XmlDocument docxml = new XmlDocument();
                                    // lst holds the handles already updated, so the propagation
                                    // loop below does not rewrite the starting segment a second
                                    // time.
                                    List<string> lst = new List<string>();
                                    TypedValue[] tvs = rb.AsArray();
                                    string ss = tvs[0].Value.ToString();
                                    docxml.LoadXml(ss);
                                    XmlNode node = docxml.DocumentElement;
                                    string SegHandle = XmlUtils.GetAttributValue(node, "handle", "");
                                    // An Xrecord without a handle attribute leaves SegHandle
                                    // empty, so no record is changed here.
                                    if (SegHandle != "")
                                    {
                                        if (lst.IndexOf(SegHandle) < 0)
                                            lst.Add(SegHandle);

                                        // The lookup compares the handle string with the cached
                                        // list. A segment missing from Globals.LineList is not
                                        // updated, even though its Xrecord was found.
                                        CabelRecord rcd = Globals.LineList.Find(delegate (CabelRecord Item) { return Item.Handle == SegHandle; });
                                        if (rcd != null)
                                        {
                                            // The cached XmlContent is rewritten, not the Xrecord
                                            // read above, so all other attributes in the cache are
                                            // kept and only id is replaced. For example, with
                                            // cabel.Cabel_ID "K5", the cached root element keeps
                                            // everything else and its id becomes "K5".
                                            docxml.LoadXml(rcd.XmlContent);
                                            node = docxml.DocumentElement;
                                            XmlUtils.SetAttributValue(node, "id", cabel.Cabel_ID);
                                            rcd.XmlContent = docxml.OuterXml;
                                            rcd.IsChanged = true;
                                        }
                                    }

                                    // Reloads the Xrecord string, because docxml was overwritten
                                    // by the cached XML above.
                                    docxml.LoadXml(ss);
                                    XmlNode segNode = docxml.DocumentElement;
                                    // Propagation runs only for Region 1 with a non-empty new id.
                                    // Region 0, or an empty id, changes just the selected segment.
                                    if (cabel.Cabel_ID != "" && Region == 1)
                                    {
                                        CabelRecord rcd = Globals.LineList.Find(delegate (CabelRecord Item) { return Item.Handle == SegHandle; });
                                        if (rcd != null)
                                        {
                                            // The same point, rcd.StartPoint, is passed as both
                                            // search points. The search is limited to the
                                            // segment's type and lsName, with Globals.SEARCH_ALL
                                            // as the mode.
                                            List<CabelRecord> list = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, rcd.StartPoint, rcd.StartPoint,rcd.type, rcd.lsName);
                                            foreach (CabelRecord Seg in list)
                                            {
                                                // Skips the starting segment, which was updated
                                                // above. A segment returned more than once is simply
                                                // rewritten again with the same id.
                                                if (lst.IndexOf(Seg.Handle) < 0)
                                                {
                                                    CabelRecord rcd1 = Globals.LineList.Find(delegate (CabelRecord Item) { return Item.Handle == Seg.Handle; });
                                                    if (rcd1 != null)
                                                    {
                                                        docxml.LoadXml(rcd1.XmlContent);
                                                        XmlNode node2 = docxml.DocumentElement;
                                                        XmlUtils.SetAttributValue(node2, "id", cabel.Cabel_ID);
                                                        rcd1.XmlContent = docxml.OuterXml;
                                                        rcd1.IsChanged = true;
                                                    }

                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        // Because UpdateDwg is in the finally, records changed before an exception
                        // are still written; the rest stay unchanged.
                        UpdateDwg(Tx, Globals.LineList, null, null, null, null);
                        Tx.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Removes a line. The Xrecord of ObjID gives the handle of its record in Globals.LineList.
        /// With Region equal to 1, every segment GetListOfSegments finds from that record's start
        /// point is erased, one drawing at a time; afterwards the selected segment itself is erased
        /// in the active drawing. CabelDescription is parsed first, so malformed XML throws before
        /// anything is erased. Cabel_Type is not read.
        /// </summary>
        public static void DeleteCabelByID(ObjectId ObjID, int Region, string CabelDescription, string Cabel_Type)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(CabelDescription);
            XmlNode node1 = xmlDoc.DocumentElement;

            string SegHandle = "";
            CabelRecord record1 = null;

            using (doc.LockDocument())
            {
                using (Transaction Tx = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The first transaction only reads and is committed before any erasing
                        // starts. A failure here leaves SegHandle empty or record1 null, and the
                        // later steps are skipped.
                        DBObject DBObj = Tx.GetObject(ObjID, OpenMode.ForRead);
                        if (DBObj != null)
                        {
                            if (DBObj.IsErased == false)
                            {
                                ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyCabel);
                                if (rb != null)
                                {
                                    XmlDocument docxml = new XmlDocument();
                                    List<string> lst = new List<string>();

                                    TypedValue[] tvs = rb.AsArray();
                                    string ss = tvs[0].Value.ToString();
                                    
                                    docxml.LoadXml(ss);
                                    XmlNode node = docxml.DocumentElement;
                                    SegHandle = XmlUtils.GetAttributValue(node, "handle", "");
                                    if (SegHandle != "")
                                    {
                                        if (lst.IndexOf(SegHandle) < 0) // The item does not exist yet.
                                            lst.Add(SegHandle);

                                        
                                        // record1 stays null when the handle is not cached. Then
                                        // nothing is erased, and only UpdateDwg and RegXData111
                                        // run at the end.
                                        record1 = Globals.LineList.Find(delegate (CabelRecord Item) { return Item.Handle == SegHandle; });
                                    }                                        
                                }
                            }
                        }
                    }
                    catch { }
                    finally { Tx.Commit(); }
                }
            }


            // Region 1 extends the deletion to every segment found from the record's start point;
            // other values erase only the selected segment further down.
            if (Region == 1 && SegHandle != "" && record1 != null)
            {
                // dwgsList holds each distinct DwgID once, in first-seen order, so each drawing is
                // locked or opened only once. If list is null, dwgsList stays empty, so
                // list.FindAll below is never reached.
                List<string> dwgsList = new List<string>();


                List<CabelRecord> list = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, record1.StartPoint, record1.StartPoint, record1.type, record1.lsName);
                if (list != null)
                {

                    foreach (CabelRecord Seg in list)
                    {
                        if (dwgsList.IndexOf(Seg.DwgID) < 0)
                        {
                            dwgsList.Add(Seg.DwgID);
                        }
                    }
                }

                foreach (string DwgID in dwgsList)
                {
                    // list1 holds the segments of the current drawing only. FindAcadDocByName
                    // matches DwgID against open documents; when none matches, DwgID is used as a
                    // file path below.
                    List<CabelRecord> list1 = list.FindAll(delegate (CabelRecord item) { return item.DwgID == DwgID; });

                    Document doc1 = FindAcadDocByName(DwgID);
                    if (doc1 != null)
                    {
                        // Three cases: the drawing is the active one, it is another open document,
                        // or it is closed and is read from its file into a side database.
                        if (doc1.Name == doc.Name)
                        {
                            // This runs from a modeless form's FormClosing, so the document is
                            // locked before its database is written.
                            using (doc1.LockDocument())
                            {
                                using (Transaction Tx = doc1.Database.TransactionManager.StartTransaction())
                                {
                                    foreach (CabelRecord Seg in list1)
                                    {
                                        if (Seg != null)
                                        {
                                            // The handle is resolved against db, the active
                                            // drawing, which is doc1 on this branch.
                                            ObjectId id = GetObjectIDByHandle(db, Seg.Handle);
                                            if (id != ObjectId.Null)
                                            {
                                                // Already erased objects are skipped, since opening
                                                // an erased object ForWrite throws.
                                                if (id.IsErased == false)
                                                {
                                                    Entity E = Tx.GetObject(id, OpenMode.ForWrite) as Entity;
                                                    if (E != null)
                                                    {
                                                        // DeleteObjectFromDrawing gets the same transaction
                                                        // and id, so its changes are committed together with
                                                        // the erase at Tx.Commit.
                                                        E.Erase();
                                                        E.Dispose();
                                                        LinkObjects.DeleteObjectFromDrawing(doc1, Tx, id);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // One commit per drawing, after all of its segments are
                                    // erased.
                                    Tx.Commit();
                                }
                            }
                            // The regen after the commit redraws the drawing without the erased
                            // segments.
                            doc1.Editor.Regen();
                        }
                        else
                        {
                            using (doc1.LockDocument())
                            {
                                using (Transaction Tx = doc1.Database.TransactionManager.StartTransaction())
                                {
                                    foreach (CabelRecord Seg in list1)
                                    {
                                        if (Seg != null)
                                        {
                                            // For another open document, the handle is resolved in
                                            // that document's own database.
                                            ObjectId id = GetObjectIDByHandle(doc1.Database, Seg.Handle);
                                            if (id != ObjectId.Null)
                                            {
                                                if (id.IsErased == false)
                                                {
                                                    Entity E = Tx.GetObject(id, OpenMode.ForWrite) as Entity;
                                                    if (E != null)
                                                    {
                                                        E.Erase();
                                                        E.Dispose();
                                                        LinkObjects.DeleteObjectFromDrawing(doc1, Tx, id);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    Tx.Commit();
                                }
                            }
                            doc1.Editor.Regen();
                        }
                    }
                    else
                    {
                        // new Database(false, true) creates an empty database with no document,
                        // filled by ReadDwgFile. A path that does not exist is skipped without a
                        // message.
                        using (Database dtb = new Database(false, true))
                        {
                            if (File.Exists(DwgID))
                            {
                                dtb.ReadDwgFile(DwgID, FileOpenMode.OpenForReadAndAllShare, false, "");
                                // CloseInput(true) reads the whole file into memory and releases
                                // it, which lets Save below write back to the same path.
                                dtb.CloseInput(true);
                                using (Transaction Tx = dtb.TransactionManager.StartTransaction())
                                {
                                    foreach (CabelRecord Seg in list1)
                                    {
                                        if (Seg != null)
                                        {
                                            // The handle is resolved in the side database read
                                            // from DwgID.
                                            ObjectId id = GetObjectIDByHandle(dtb, Seg.Handle);
                                            if (id != ObjectId.Null)
                                            {
                                                if (id.IsErased == false)
                                                {
                                                    Entity E = Tx.GetObject(id, OpenMode.ForWrite) as Entity;
                                                    if (E != null)
                                                    {
                                                        E.Erase();
                                                        E.Dispose();
                                                        // doc1 is null on this branch, since no open
                                                        // document was found, so DeleteObjectFromDrawing
                                                        // (which needs a document) is not called; only the
                                                        // cached record of the segment is dropped.
                                                        Globals.LineList.RemoveAll(r => r.Handle == Seg.Handle && r.DwgID == DwgID);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    Tx.Commit();
                                }
                                // Save runs after the transaction is committed and disposed.
                                dtb.Save();
                            }
                        }
                    }
                }
            }

            // Erases the segment the user picked, in the active drawing, after any Region pass.
            // Any exception is swallowed, so the commit in finally still runs.
            if (record1 != null)
            {
                using (doc.LockDocument())
                {
                    using (Transaction Tx = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            if (record1 != null)
                            {
                                // A handle no longer found in db gives ObjectId.Null, and nothing
                                // is erased.
                                ObjectId id = GetObjectIDByHandle(db, record1.Handle);
                                if (id != ObjectId.Null)
                                {
                                    Entity E = Tx.GetObject(id, OpenMode.ForWrite) as Entity;
                                    if (E != null)
                                    {
                                        E.Erase();
                                        E.Dispose();
                                        LinkObjects.DeleteObjectFromDrawing(doc, Tx, id);
                                    }
                                }
                            }
                            // The regen runs inside the transaction, before the commit.
                            doc.Editor.Regen();
                        }
                        catch { }
                        finally
                        {
                            Tx.Commit();
                        }
                    }
                }
            }
            // UpdateDwg gets no transaction here but gets all five global lists, so everything
            // changed above is written back before RegXData111 runs.
            UpdateDwg(null, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
            Commands.RegXData111();
        }

        /// <summary>
        /// Sets or clears the fixed flag of position numbers: IsFix true writes "1" into IsFixed,
        /// false writes "0". This applies to each picked object whose extension dictionary holds a
        /// Globals.KeyUGO or Globals.KeyUnit Xrecord. The flag is set on the cached records, and
        /// UpdateDwg writes them back.
        /// </summary>
        public static void FixNumbers(bool IsFix)
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<string> list = new List<string>();

            // Read before locking, so objects already selected when the command starts are used
            // without a prompt.
            PromptSelectionResult psr = doc.Editor.SelectImplied();
            using (doc.LockDocument())
            {
                try
                {
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    try
                    {
                        // The user is prompted only when the implied selection is empty or failed.
                        if (psr.Status != PromptStatus.OK)
                        {
                            pso.SingleOnly = false;
                            pso.SinglePickInSpace = true;
                            psr = doc.Editor.GetSelection(pso);
                        }
                        if (psr.Status == PromptStatus.OK)
                        {
                            SelectionSet SS = psr.Value;
                            using (Transaction Tx = db.TransactionManager.StartTransaction())
                            {
                                foreach (SelectedObject so in SS)
                                {
                                    if (so == null) continue;

                                    DBObject DBObj = Tx.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                    ObjectId extId = DBObj.ExtensionDictionary;
                                    if (extId != ObjectId.Null)
                                    {
                                        DBDictionary extDict = (DBDictionary)Tx.GetObject(extId, OpenMode.ForRead);
                                        // An object with both keys is treated as a UGO; the Unit
                                        // key is checked only when the UGO key is absent.
                                        if (extDict.Contains(Globals.KeyUGO)) 
                                        {
                                            ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyUGO);
                                            if (rb != null)
                                            {
                                                // Handles are kept as the decimal string of
                                                // Handle.Value, without duplicates. For example, a
                                                // handle shown as 2A1 in hex is stored as "673". The
                                                // lookups below compare this string with the Handle
                                                // of the cached records.
                                                if (list.IndexOf(DBObj.Handle.Value.ToString()) < 0)
                                                    list.Add(DBObj.Handle.Value.ToString());
                                            }
                                        }
                                        else if (extDict.Contains(Globals.KeyUnit))
                                        {
                                            ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyUnit);
                                            if (rb != null)
                                            {
                                                if (list.IndexOf(DBObj.Handle.Value.ToString()) < 0)
                                                    list.Add(DBObj.Handle.Value.ToString());
                                            }
                                        }
                                    }
                                }
                                Tx.Commit();
                            }
                        }
                    }
                    finally { pso = null; }
                }
                finally
                {
                    // This finally also runs when the prompt is cancelled. The list is then empty,
                    // nothing is flagged, UpdateDwg still runs and no message is printed.
                    string num = "0";
                    if (IsFix) num = "1";

                    using (Transaction Tx = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            foreach (string OneHandle in list)
                            {
                                // UgoList is searched first, and UnitList only when no UGO record
                                // has the handle, matching the order in which the keys were
                                // checked above.
                                UgoRecord rcdUgo = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == OneHandle; });
                                if (rcdUgo != null)
                                {
                                    rcdUgo.IsFixed = num;
                                    rcdUgo.IsChanged = true;
                                }
                                else
                                {
                                    UnitRecord rcdUnit = Globals.UnitList.Find(delegate (UnitRecord Item) { return Item.Handle == OneHandle; });
                                    if (rcdUnit != null)
                                    {
                                        rcdUnit.IsFixed = num;
                                        rcdUnit.IsChanged = true;
                                    }
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            // UpdateDwg is passed all global lists in the finally, so it runs even
                            // when no handle matched a record.
                            UpdateDwg(Tx, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                            Tx.Commit();
                            // The message depends only on whether handles were picked, not on
                            // whether a matching record was found. The two messages say that the
                            // numbers of the selected UGO were fixed, or that their fixing was
                            // removed.
                            if (list.Count > 0)
                            {
                                if (IsFix)
                                    ed.WriteMessage("\nНомера выбранных УГО зафиксированы.\n");
                                else
                                    ed.WriteMessage("\nСнята фиксация номеров у выбранных УГО.\n");
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prompts for communication lines or radio equipment. It collects the handles of picked
        /// objects that carry a Globals.KeyCabel Xrecord, as decimal strings of Handle.Value
        /// without duplicates. The chosen action is carried out later, in a FormClosing handler.
        /// </summary>
        public static void RenumberUGO()
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<string> LineHandles = new List<string>();

            Dictionary<string, int> dic = new Dictionary<string, int>(); //таблица количества радиоканалов, ключ - хендл овального с максимальным количеством радиоканалов
            bool IsChannels = false;

            try
            {
                using (doc.LockDocument())
                {
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    try
                    {
                        pso.MessageForAdding = "Выберите линии связи или радиооборудование";
                        pso.SingleOnly = false;
                        pso.SinglePickInSpace = true;
                        PromptSelectionResult psr = doc.Editor.GetSelection(pso);
                        if (psr.Status == PromptStatus.OK)
                        {
                            SelectionSet SS = psr.Value;
                            using (Transaction Tx = db.TransactionManager.StartTransaction())
                            {
                                if (!IsChannels)
                                {
                                    foreach (SelectedObject so in SS)
                                    {
                                        if (so == null) continue;

                                        DBObject DBObj = Tx.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                        ObjectId extId = DBObj.ExtensionDictionary;
                                        if (extId != ObjectId.Null)
                                        {
                                            DBDictionary extDict = (DBDictionary)Tx.GetObject(extId, OpenMode.ForRead);
                                            // Objects without a Globals.KeyCabel entry are not
                                            // collected.
                                            if (extDict.Contains(Globals.KeyCabel))
                                            {
                                                IsChannels = false;
                                                ResultBuffer rb = GetXrecordByObject(Tx, DBObj, Globals.KeyCabel);
                                                if (rb != null)
                                                {
                                                    if (LineHandles.IndexOf(DBObj.Handle.Value.ToString()) < 0)
                                                        LineHandles.Add(DBObj.Handle.Value.ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                                Tx.Commit();
                            }
                        }
                    }
                    finally { pso = null; }
                }

            }
            finally
            {
                if (IsChannels)
                {
                    int Max_Channels = 0;
                    string Ugo_Handle = "";
                    foreach(KeyValuePair<string, int> one in dic)
                    {
                        if(one.Value > Max_Channels)
                            Ugo_Handle = one.Key;
                    }

                    if(Ugo_Handle != "")
                    {
                        // The dialog gets the chosen handle as MainUgo_Handle. Its results are
                        // applied in RenumberTableRadioChannel_OnFormClosing.
                        FrmRenumberTableRadioChannel dlg = new FrmRenumberTableRadioChannel();
                        dlg.MainUgo_Handle = Ugo_Handle;
                        dlg.FormClosing += RenumberTableRadioChannel_OnFormClosing;
                        Application.ShowModelessDialog(dlg);
                    }
                }
                else if (LineHandles.Count > 0)
                {
                    // FrmRenumber gets the handles. Its OutLines and ActionNumber are read when it
                    // closes.
                    FrmRenumber dlg = new FrmRenumber();
                    dlg.LineHandles = LineHandles;
                    dlg.FormClosing += RenumberUGO_OnFormClosing;
                    Application.ShowModelessDialog(dlg);
                }
            }
        }

        /// <summary>
        /// ActionNumber picks what is done for each OutLine. 1 calls RenumberAddressAuto. 2 calls
        /// RenumberAddressHand for lines where IsLineFromMain holds on lsName, and
        /// RenumberNoAddressLine for the rest. 3 opens a FrmRenumberTable for each line that passes
        /// IsLineFromMain and does nothing for the others. Zero, or any value above 3, changes
        /// nothing.
        /// </summary>
        private static void RenumberUGO_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            FrmRenumber dlg = sender as FrmRenumber;
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            if (dlg.ActionNumber > 0)
            {
                foreach (OutLine outLine in dlg.OutLines)
                {
                    if (dlg.ActionNumber == 1)
                    {
                        RenumberAddressAuto(doc, outLine);
                    }
                    else if (dlg.ActionNumber == 2)
                    {
                        dlg.Visible = false;
                        if (LineUtils.IsLineFromMain(outLine.Seg.lsName))
                        {
                            RenumberAddressHand(doc, outLine);
                        }
                        else
                        {
                            RenumberNoAddressLine(doc, outLine);
                        }
                    }
                    else if (dlg.ActionNumber == 3)
                    {
                        dlg.Visible = false;
                        if (LineUtils.IsLineFromMain(outLine.Seg.lsName))
                        {
                            // For action 3 the segments are searched with an empty lsName, and the
                            // points of those segments are passed to FindMainUGO_New.
                            List<CabelRecord> list = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, outLine.Seg.StartPoint, outLine.Seg.StartPoint, outLine.Seg.type, "");
                            List<StructPoints> list1 = GetPointsOfLines(list);
                            UgoRecord MainUGO = FindMainUGO_New(outLine.Seg.type, outLine.Seg.Path, list1, null);
                            // return leaves the whole handler, so when no main UGO is found for
                            // one line, the remaining OutLines get no table either.
                            if (MainUGO == null) return;
                            // One FrmRenumberTable opens for each qualifying line, and each one's
                            // result is applied by RenumberTable_OnFormClosing.
                            FrmRenumberTable dlg1 = new FrmRenumberTable();
                            dlg1.MainUgo_Handle = MainUGO.Handle;
                            dlg1.Line_Handle = outLine.Seg.Handle;
                            dlg1.FormClosing += RenumberTable_OnFormClosing;
                            Application.ShowModelessDialog(dlg1);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Applies the radio channel table only when IsOK is set, matching each RenumberRecord to a
        /// cached UGO by handle. A record changes when its IsFixed differs, or when a non-empty
        /// NewNumber differs from PositNumber; &amp;&amp; binds tighter than ||, so either
        /// condition alone is enough. Example: PositNumber "5", NewNumber "", IsFixed going from
        /// "0" to "1" passes on the flag alone, and PositNumber is set to OldNumber.
        /// </summary>
        private static void RenumberTableRadioChannel_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            FrmRenumberTableRadioChannel dlg = sender as FrmRenumberTableRadioChannel;
            if (dlg.IsOK)
            {
                foreach (RenumberRecord Rec in dlg.RenumberList)
                {
                    UgoRecord rcd = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == Rec.UgoHandle; });
                    if (rcd != null)
                    {
                        if (rcd.PositNumber != Rec.NewNumber && Rec.NewNumber != "" && Rec.NewNumber != null || rcd.IsFixed != Rec.IsFixed)
                        {
                            // An empty NewNumber falls back to OldNumber, so a change of only the
                            // fixed flag does not clear the number.
                            if (Rec.NewNumber != "")
                                rcd.PositNumber = Rec.NewNumber;
                            else
                                rcd.PositNumber = Rec.OldNumber;

                            rcd.IsFixed = Rec.IsFixed;
                            rcd.IsChanged = true;
                        }
                    }
                }

                // Written once, after the loop and without a transaction. Records with no match in
                // UgoList are left out.
                UpdateDwg(null, null, Globals.UgoList, null, null, null);

            }
        }
    }
}
