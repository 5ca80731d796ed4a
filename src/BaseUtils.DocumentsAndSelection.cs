/*
 * Helpers for a drawing-based project add-in: they erase block references in model space, create
 * MText, react to document activation and closing, save or close every open drawing in the
 * project's Dwg folder, and collect selected entities into editing forms. State is shared through
 * Globals. LineList drives box deletion, ChangedDocuments is consumed on activation, and
 * NotSavedDocuments is filled by OnDocumentToBeDestroyed and emptied by OnDocumentDestroyed.
 * DwgList and project_path decide which drawings belong to the project. CloseAll calls
 * CloseProject directly only when no project drawing still has unsaved changes. The three Select
 * methods follow one pattern: use the pickfirst set or prompt, read tags in a transaction, collect
 * decimal handle strings, and show a modeless form in a finally block.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;
using System.Data.SqlClient;
using System.Xml;
using System.Runtime.InteropServices; // for Marshal.ReleaseComObject
using System.IO.Packaging; // for working with packages e.g. xlsx,...
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using AcMPolygonObj;
using System.Reflection;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// Erases box block references named BlockName that sit exactly at StartPoint or EndPoint,
        /// but only where fewer than three cable records of this drawing meet that point. The
        /// document is not locked here, and all erasures are committed together or not at all.
        /// </summary>
        public static void DeleteBoxes(Autodesk.AutoCAD.ApplicationServices.Document doc , Point3d StartPoint , Point3d EndPoint , string BlockName)
        {
                Database db = doc.Database;
                // A record counts for a point if either of its ends equals it. Records are matched
                // to this drawing by DwgID equal to doc.Name. Example: two cables ending at
                // StartPoint give lnStart.Count 2, so a box there is removed; a third cable keeps
                // it.
                List<CabelRecord> lnStart = Globals.LineList.FindAll(item => item.DwgID == doc.Name && (item.StartPoint == StartPoint || item.EndPoint == StartPoint));
                List<CabelRecord> lnEnd = Globals.LineList.FindAll(item => item.DwgID == doc.Name && (item.StartPoint == EndPoint || item.EndPoint == EndPoint));
                // Any exception inside the try clears allOk1, so the transaction is aborted and
                // none of the collected erasures persist.
                using (Transaction tr1 = db.TransactionManager.StartTransaction())
                {
                    bool allOk1 = true;
                    ObjectIdCollection ids =new ObjectIdCollection();
                    try
                    {
                        
                        Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr1.GetObject(db.BlockTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                        BlockTableRecord btr = tr1.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                        // First pass only reads model space and gathers ids. The erasing happens
                        // in a separate loop, so the enumeration of btr is never interleaved with
                        // writes.
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in btr)
                        {
                            DBObject ent = tr1.GetObject(oid, OpenMode.ForRead);
                            if (ent == null)
                                continue;
                            // Only block references that have an extension dictionary containing
                            // Globals.KeyBox qualify; other block references with the same name
                            // are left alone.
                            ObjectId extId = ent.ExtensionDictionary;
                            if (extId != ObjectId.Null)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockReference bref = ent as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                                if (bref != null)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.DBDictionary dict = (Autodesk.AutoCAD.DatabaseServices.DBDictionary)tr1.GetObject(extId, OpenMode.ForRead);
                                    if (dict.Contains(Globals.KeyBox))
                                    {
                                        // Start and end are tested independently, so one call can
                                        // remove a box at each end, each under its own cable
                                        // count.
                                        if (bref.Name == BlockName && bref.Position == StartPoint && lnStart.Count<3)
                                        {
                                            ids.Add(oid);

                                        }
                                        
                                        if (bref.Name == BlockName && bref.Position == EndPoint && lnEnd.Count<3)
                                        {
                                            ids.Add(oid);

                                        }
                                    }
                                }
                            }
                        }
                        // Each id is reopened for write, erased, and then passed to
                        // UtilsBox.DeleteBoxByID.
                        foreach (ObjectId id1 in ids)
                        {
                            var ent = (Autodesk.AutoCAD.DatabaseServices.Entity)tr1.GetObject(id1, OpenMode.ForWrite);
                            ent.Erase();
                            UtilsBox.DeleteBoxByID(id1);
                        }
                    }
                    catch
                    {
                        allOk1 = false;
                    }
                    finally
                    {
                    }
                    // Commit happens only when the whole scan and erase loop finished without an
                    // exception.
                    if (allOk1)
                    {
                        tr1.Commit();
                        ids=null;
                    }
                    else
                        tr1.Abort();

                }



        }
        /// <summary>
        /// Erases every model-space block reference whose block name equals BlockName and whose
        /// insertion point equals Position. Unlike DeleteBoxes, this applies no
        /// extension-dictionary or cable-count condition, and it does not lock the document itself.
        /// </summary>
        public static void DeleteBlockAtPosition(Autodesk.AutoCAD.ApplicationServices.Document doc, Point3d Position  , string BlockName)
        {
            Database db = doc.Database;
            using (Transaction tr1 = db.TransactionManager.StartTransaction())
            {
                bool allOk1 = true;
                ObjectIdCollection ids =new ObjectIdCollection();
                try
                {

                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr1.GetObject(db.BlockTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    BlockTableRecord btr = tr1.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    // Matches are collected first and erased in a second loop, so model space is
                    // not written while it is being enumerated.
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId oid in btr)
                    {
                        DBObject ent = tr1.GetObject(oid, OpenMode.ForRead);
                        if (ent == null)
                            continue;
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference bref = ent as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                            if (bref != null)
                            {
                                if (bref.Name == BlockName && bref.Position == Position)
                                {
                                    ids.Add(oid);
                                }
                            }
                        }
                    }
                    foreach (ObjectId id1 in ids)
                    {
                        var ent = (Autodesk.AutoCAD.DatabaseServices.Entity)tr1.GetObject(id1, OpenMode.ForWrite);
                        ent.Erase();
                    }
                }
                catch
                {
                    allOk1 = false;
                }
                finally
                {
                }
                if (allOk1)
                {
                    tr1.Commit();
                    ids=null;
                }
                else
                    tr1.Abort();

            }



        }
        /// <summary>
        /// Creates an MText with the given placement, style, layer and size, then appends it to btr
        /// and registers it with tr. The caller must supply a block table record opened for write
        /// and must commit tr for the text to be kept.
        /// </summary>
        public static void InsertTextAtPoint(Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr , Transaction tr , Point3d Position , string strText, ObjectId StyleID,
            AttachmentPoint Attachment, double Width ,double Height , double Rotation , string Layer,double size, int col = 0, Autodesk.AutoCAD.DatabaseServices.HyperLink link = null)
        {
            MText txt = new MText();
            txt.SetDatabaseDefaults();
            txt.Location = Position;
            txt.Contents = strText;
            // With col left at its default of 0 the text ends up with color index 7, because of
            // the check further down; any other value is kept. For example, col 3 gives color 3.
            txt.ColorIndex = col;
            txt.Rotation = Rotation;
            txt.Attachment = Attachment;

            // The size argument, not Height, sets the character height; Width and Height set the
            // MText frame.
            txt.TextHeight = size;

            txt.Width = Width;
            txt.Height = Height;
            txt.Layer = Layer;
            txt.TextStyleId = StyleID;
            if (col == 0) txt.ColorIndex = 7;
            // A hyperlink is attached only when one is passed.
            if (link != null) txt.Hyperlinks.Add(link);

            btr.AppendEntity(txt);
            // AddNewlyCreatedDBObject ties the new entity to the transaction, so aborting tr also
            // discards it.
            tr.AddNewlyCreatedDBObject(txt, true);
        }
        /// <summary>
        /// Variant of InsertTextAtPoint with no color or link arguments. Its character height is
        /// derived from a scale factor instead of being passed directly.
        /// </summary>
        public static void InsertTextAtPoint2(Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr, Transaction tr, Point3d Position, string strText, ObjectId StyleID,
AttachmentPoint Attachment, double Width, double Height, double Rotation,double Scale, string Layer)
        {
            MText txt = new MText();
            txt.SetDatabaseDefaults();
            txt.Location = Position;
            txt.Contents = strText;
            txt.ColorIndex = 0;
            txt.Rotation = Rotation;
            txt.Attachment = Attachment;
            // Height is 2.5 drawing units times Scale; for example, Scale 2 gives 5.0 and Scale
            // 0.5 gives 1.25.
            txt.TextHeight = 2.5*Scale;
            txt.Width = Width;
            txt.Height = Height;
            // This later assignment overrides the earlier 0, so the text is created with color
            // index 256, which AutoCAD treats as ByLayer.
            txt.ColorIndex = 256;
            txt.Layer = Layer;
            txt.TextStyleId = StyleID;

            btr.AppendEntity(txt);
            tr.AddNewlyCreatedDBObject(txt, true);
        }
        /// <summary>
        /// Handler for document activation. It does its work only when the newly current document's
        /// name is listed in Globals.ChangedDocuments, and it removes the name first, so one
        /// listing produces one pass.
        /// </summary>
        public static void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (sender is Autodesk.AutoCAD.ApplicationServices.DocumentCollection)
            {
                Autodesk.AutoCAD.ApplicationServices.DocumentCollection dm = sender as Autodesk.AutoCAD.ApplicationServices.DocumentCollection;
                if (dm != null)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = dm.CurrentDocument;
                    if (doc != null && Globals.ChangedDocuments.IndexOf(doc.Name) >= 0)
                    {
                        Globals.ChangedDocuments.Remove(doc.Name);
                        // Layer table changes are applied and the drawing regenerated before the
                        // document lock is taken and the layers are rewritten.
                        doc.Editor.ApplyCurDwgLayerTableChanges();

                        doc.Editor.Regen();
                        // Writing layer records from an event handler needs the document lock; the
                        // transaction runs inside it.
                        using (DocumentLock acLckDoc = doc.LockDocument())
                        {

                            using (Transaction tr =
                doc.Database.TransactionManager.StartTransaction())
                            {
                                LayerTable lt =
                    tr.GetObject(doc.Database.LayerTableId,
                                 OpenMode.ForRead) as LayerTable;
                                LayerTableRecord ltr;
                                foreach (ObjectId layerID in lt)
                                {
                                    ltr = tr.GetObject(
                      layerID, OpenMode.ForWrite)
                      as LayerTableRecord;
                                    // The current layer, layer 0 and layers that are already off
                                    // are skipped. Every other layer is opened for write and
                                    // retagged.
                                    if (ltr != null && ltr.ObjectId != doc.Database.Clayer
                        && ltr.ObjectId != doc.Database.LayerZero && !ltr.IsOff)
                                    {
                                        ltr.IsOff = false;
                                        // ltr.XData returns the layer's extended data for all
                                        // applications, so any existing xdata counts here, not
                                        // only entries under Globals.KeyLayer.
                                        ResultBuffer rb = ltr.XData;    // Get the xDatafor the layer
                                        //будем отслеживать только слои зажженные 
                                        if (rb == null)        // Check if it exists
                                        {
                                            // The application name must exist in the registered
                                            // application table before xdata group 1001 can refer
                                            // to it.
                                            AddRegAppTableRecord(doc, Globals.KeyLayer);        // If not, add it

                                            ltr.XData = new ResultBuffer(new TypedValue(1001, Globals.KeyLayer),
                                                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "1"));                  // and then add xData
                                        }
                                        else
                                        {
                                            // A layer that already carries xdata has it all
                                            // removed. On a later pass for the same document, a
                                            // layer tagged the previous time is therefore
                                            // stripped, and an untagged layer is tagged.
                                            RemoveAllXdata(ltr);
                                        }
                                    }
                                }
                                // All layer edits are committed as one transaction.
                                tr.Commit();
                            }

                        }
                    }

                }
            }
        }


        /// <summary>
        /// Reads the COM document's Saved property through late-bound reflection. It is true when
        /// the drawing has no unsaved changes.
        /// </summary>
        public static bool IsSavedDocument(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            bool saved = (bool)document.GetAcadDocument().GetType().InvokeMember("Saved", BindingFlags.GetProperty, null, document.GetAcadDocument(), null);
            return saved;
        }
        /// <summary>
        /// Runs before a document closes and records the name of every unsaved document, for
        /// OnDocumentDestroyed to act on after the close.
        /// </summary>
        public static void OnDocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            bool status = IsSavedDocument(e.Document);
            if (!status)
            {
                Globals.NotSavedDocuments.Add(e.Document.Name);
            }


        }
        /// <summary>
        /// After a document closed without being saved, re-reads it through ReadOneDwgFile when it
        /// is one of the project drawings, then forgets its name. The name stored earlier must
        /// equal e.FileName for this to happen.
        /// </summary>
        public static void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            if (Globals.NotSavedDocuments.IndexOf(e.FileName) >= 0)
            {
                bool IsDbDoc = false;
                foreach (string file in Globals.DwgList)
                {
                    // Membership is an exact string comparison against the project path, then
                    // \Dwg\, then the list entry. For example, project_path C:\P and entry a.dwg
                    // give C:\P\Dwg\a.dwg; a difference in case or separators does not match.
                    if (Globals.project_path + "\\Dwg\\" + file == e.FileName)
                    {
                        IsDbDoc = true;
                        break;

                    }
                }
                if (IsDbDoc)
                {
                    ReadOneDwgFile(e.FileName, true);
                }
                // The name is removed whether or not the file was re-read, so each recorded close
                // is handled once.
                Globals.NotSavedDocuments.Remove(e.FileName);
            }
        }






        /// <summary>
        /// Saves every unsaved drawing open from the project's Dwg folder. It does nothing when
        /// project_path is empty or is the value none that CloseProject writes.
        /// </summary>
        public static void SaveAll()
        {
            if (Globals.project_path != "" && Globals.project_path != "none")
                {
                Autodesk.AutoCAD.ApplicationServices.DocumentCollection dm = Application.DocumentManager;
                List<Autodesk.AutoCAD.ApplicationServices.Document> toClose = new List<Autodesk.AutoCAD.ApplicationServices.Document>();
                foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in dm)
                {
                    // The second if is the body of this one, so both conditions must hold. The
                    // document's directory must equal the full path of the project's Dwg folder.
                    if (doc.Database != null)
                    //если это чертеж
                    if (doc.Name != null && Path.GetDirectoryName(doc.Name) == Path.GetFullPath(Globals.project_path + "\\Dwg"))
                    {
                        using (DocumentLock docLock = doc.LockDocument())
                        {
                            // If any command other than this save command is running, an escape
                            // character is sent to the active document's command line, not
                            // necessarily to doc.
                            if (doc.CommandInProgress != "" && doc.CommandInProgress != "TORDEZO-PROJECT-SAVE")
                            {
                                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(((char)27).ToString(), false, true, true);
                            }

                            bool status = IsSavedDocument(doc);

                            // Read-only drawings cannot be saved, so they are reported and queued
                            // for closing without saving.
                            if (!status)
                            {
                                if (doc.IsReadOnly)
                                {
                                    doc.Editor.WriteMessage("\n\"{0}\" is read only", doc.Name);
                                    toClose.Add(doc);
                                }
                                else
                                {
                                    
                                    // The COM Save method is called first, and then SaveDocument
                                    // receives the same document.
                                    doc.GetAcadDocument().GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, doc.GetAcadDocument(), null);
                                    SaveDocument(doc);
                                }
                            }
                        }
                    }
                }
                // Read-only documents are closed only after the loop, so the document collection
                // is not changed while it is being enumerated.
                foreach (Autodesk.AutoCAD.ApplicationServices.Document closeDoc in toClose)
                {
                    closeDoc.CloseAndDiscard();
                }
            }
        }
        /// <summary>
        /// Closes open project drawings. Read-only and unmodified ones are discarded, and the names
        /// of modified ones are passed to FrmProjectClose. CloseProject is called directly only
        /// when no modified drawing remains.
        /// </summary>
        public static void CloseAll()
        {
            List<string> DwgList = new List<string>();
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection dm = Application.DocumentManager;
            try
            {
                // The collection is copied to a list first because CloseAndDiscard removes
                // documents from it during the loop.
                foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in dm.Cast<Autodesk.AutoCAD.ApplicationServices.Document>().ToList())
                {
                    if (Path.GetDirectoryName(doc.Name) == Path.GetFullPath(Globals.project_path + "\\Dwg"))
                    {
                        
                        {
                            var doc1 = doc.GetAcadDocument();
                            if (doc.CommandInProgress != "" && doc.CommandInProgress != "TORDEZO-PROJECT-CLOSE")
                            {
                                // If a foreign command is active, two character-3 cancels followed
                                // by a space are sent through the COM SendCommand method to cancel
                                // it.
                                doc1.GetType().InvokeMember("SendCommand", BindingFlags.InvokeMethod, null, doc.GetAcadDocument(), new Object[] { ((char)3).ToString()+ ((char)3).ToString() + " " });
                            }

                            if (doc.IsReadOnly)
                            {
                                doc.CloseAndDiscard();
                            }
                            else
                            {
                                // The document is made active before DBMOD is read, because the
                                // system variable is read from the active document.
                                if (dm.MdiActiveDocument != doc)
                                {
                                    dm.MdiActiveDocument = doc;
                                }
                                int curValue = Convert.ToInt32(Application.GetSystemVariable("DBMOD"));

                                // A DBMOD value of 0 means no changes since the last save, so the
                                // drawing is discarded. Any other value keeps the drawing open and
                                // queues its name.
                                if (curValue == 0)
                                {
                                    doc.CloseAndDiscard();
                                }
                                else
                                    DwgList.Add(doc.Name);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e1)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc1 = dm.MdiActiveDocument;
                doc1.Editor.WriteMessage("error:" + e1.Message);

            }
            // With unsaved drawings pending, the modeless form receives their names, and
            // CloseProject is not called here.
            if (DwgList.Count > 0)
            {
                FrmProjectClose frm = new FrmProjectClose();
                frm.DwgList = DwgList;
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frm);
            }
            else
                CloseProject();
        }



        /// <summary>
        /// Stops the project, sets the current_project entry of the XML file at Globals.GlobalBC to
        /// none, and clears the in-memory project path and id. The value none is also the value
        /// that makes SaveAll do nothing.
        /// </summary>
        public static void CloseProject()
        {

            Globals.StopProject();
            XmlDocument doc = new XmlDocument();
            doc.Load(Globals.GlobalBC);
            // The XPath expression finds the first current_project element at any depth. If no
            // such element exists, the file is saved back unchanged.
            XmlNode currentNode = doc.SelectSingleNode("//current_project");
            if (currentNode != null)
            {
                currentNode.InnerText = "none";
            }
            doc.Save(Globals.GlobalBC);
            Globals.project_path = "none";
            Globals.Project_id = "";
        }

        /// <summary>
        /// Collects block references whose KeyUGO xrecord holds XML with a radiochannel attribute
        /// other than none, and opens the RadioCannel form on their handles.
        /// </summary>
        public static void SelectAndRadioChannel()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<string> UgoHandles = new List<string>();
            // A pickfirst selection made before the command is used as it is. The INSERT filter
            // below applies only when the user is prompted instead.
            PromptSelectionResult psr = doc.Editor.SelectImplied();
            using (doc.LockDocument())
            {
                try
                {
                    using (PromptSelectionOptions pso = new PromptSelectionOptions())
                    {
                        if (psr.Status != PromptStatus.OK)
                        {
                            pso.SingleOnly = false;
                            pso.SinglePickInSpace = true;
                            // DXF code 0 is the entity type, so this filter restricts the prompt
                            // to block references.
                            TypedValue[] filList = new TypedValue[1] { new TypedValue(0, "INSERT") };
                            SelectionFilter sf = new SelectionFilter(filList);
                            psr = doc.Editor.GetSelection(pso, sf);
                        }

                        if (psr.Status == PromptStatus.OK)
                        {
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                foreach (SelectedObject so in psr.Value)
                                {
                                    if (so != null)
                                    {
                                        DBObject ent = tr.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                        ObjectId extId = ent.ExtensionDictionary;
                                        if (extId != ObjectId.Null)
                                        {
                                            bool b2 = false;
                                            DBDictionary dict = (DBDictionary)tr.GetObject(extId, OpenMode.ForRead);
                                            if (dict.Contains(Globals.KeyUGO))
                                            {
                                                // The first value of the xrecord is taken as an XML
                                                // string. Malformed XML makes LoadXml throw, which
                                                // ends the loop.
                                                ResultBuffer rb = GetXrecordByObject(tr, ent, Globals.KeyUGO);
                                                if (rb != null)
                                                {
                                                    TypedValue[] tvs = rb.AsArray();
                                                    string str = tvs[0].Value.ToString();
                                                    XmlDocument xmlDoc = new XmlDocument();
                                                    xmlDoc.LoadXml(str);
                                                    string name = XmlUtils.GetAttributValue(xmlDoc.DocumentElement, "radiochannel", "");
                                                    // Any value other than none adds the handle.
                                                    if (name != "none")
                                                    {

                                                        // Handles are stored as the decimal text of
                                                        // Handle.Value, so handle 2A becomes 42, and each
                                                        // handle is added once.
                                                        if (UgoHandles.IndexOf(ent.Handle.Value.ToString()) < 0)
                                                        {
                                                            UgoHandles.Add(ent.Handle.Value.ToString());
                                                        }

                                                    }
                                                }
                                            }





                                        }
                                    }
                                }

                                // Nothing was written, so the commit just ends the read-only
                                // transaction.
                                tr.Commit();


                            }
                        }
                    }
                }
                finally
                {
                    // This runs in finally, so the form opens with the handles gathered so far
                    // even when the loop threw. The exception still propagates afterwards.
                    if (UgoHandles.Count > 0)
                    {
                        RadioCannel frmEd = new RadioCannel();
                        frmEd.UgoHandles = UgoHandles;
                        Application.ShowModelessDialog(frmEd);
                    }
                }
            }
        }



        /// <summary>
        /// Collects selected entities that carry one of several tags and opens FrmUgoEdit on their
        /// handles. There is no entity-type filter on the prompt.
        /// </summary>
        public static void SelectAndEditUgo()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<string> UgoHandles = new List<string>();
            PromptSelectionResult psr = doc.Editor.SelectImplied();
            using (doc.LockDocument())
            {
                try
                {
                    using (PromptSelectionOptions pso = new PromptSelectionOptions())
                    {
                        if (psr.Status != PromptStatus.OK)
                        {
                            pso.SingleOnly = false;
                            pso.SinglePickInSpace = true;
                            psr = doc.Editor.GetSelection(pso);
                        }

                        if (psr.Status == PromptStatus.OK)
                        {
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                foreach (SelectedObject so in psr.Value)
                                {
                                    if (so != null)
                                    {
                                        ResultBuffer rb;
                                        DBObject ent = tr.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                        ObjectId extId = ent.ExtensionDictionary;
                                        if (extId != ObjectId.Null)
                                        {
                                            bool b2 = false;
                                            DBDictionary dict = (DBDictionary)tr.GetObject(extId, OpenMode.ForRead);
                                            // The dictionary keys are tried in a fixed order:
                                            // KeyUGO, KeyRiser, KeyBreak, KeyUnit, KeyCabel. Only
                                            // the first key present is read. If its xrecord comes
                                            // back null, the later keys are not tried.
                                            if (dict.Contains(Globals.KeyUGO))
                                            {
                                                rb = GetXrecordByObject(tr, ent, Globals.KeyUGO);
                                                if (rb != null)
                                                {

                                                    b2 = true;

                                                }
                                            }
                                            else if (dict.Contains(Globals.KeyRiser))
                                            {
                                                rb = GetXrecordByObject(tr, ent, Globals.KeyRiser);
                                                if (rb != null)
                                                {

                                                    b2 = true;

                                                }
                                            }
                                            else if (dict.Contains(Globals.KeyBreak))
                                            {
                                                rb = GetXrecordByObject(tr, ent, Globals.KeyBreak);
                                                if (rb != null)
                                                {

                                                    b2 = true;

                                                }
                                            }
                                            else if (dict.Contains(Globals.KeyUnit))
                                            {
                                                rb = GetXrecordByObject(tr, ent, Globals.KeyUnit);
                                                if (rb != null)
                                                {

                                                    b2 = true;

                                                }
                                            }
                                            else if (dict.Contains(Globals.KeyCabel))
                                            {
                                                rb = GetXrecordByObject(tr, ent, Globals.KeyCabel);
                                                if (rb != null)
                                                {

                                                    b2 = true;

                                                }
                                            }
                                            if (b2)
                                            {
                                                if (UgoHandles.IndexOf(ent.Handle.Value.ToString()) < 0)
                                                {
                                                    UgoHandles.Add(ent.Handle.Value.ToString());
                                                }
                                            }


                                        }
                                        // Xdata is checked for every selected object, with or
                                        // without an extension dictionary. GetXDataForApplication
                                        // returns the application-name entry first, so at least
                                        // two values means the entity holds data after that name.
                                        rb = ent.GetXDataForApplication(Globals.KeyFloor);
                                        if (rb != null)
                                        {
                                            TypedValue[] tvs = rb.AsArray();
                                            if (tvs.Count() >= 2)
                                            {
                                                bool b1 = true;
                                                if (b1)
                                                {
                                                    if (UgoHandles.IndexOf(ent.Handle.Value.ToString()) < 0)
                                                    {
                                                        UgoHandles.Add(ent.Handle.Value.ToString());
                                                    }
                                                }


                                            }
                                        }
                                        // The same test is repeated for KeyArea. An entity found
                                        // by several checks is still listed once.
                                        rb = ent.GetXDataForApplication(Globals.KeyArea);
                                        if (rb != null)
                                        {
                                            TypedValue[] tvs = rb.AsArray();
                                            if (tvs.Count() >= 2)
                                            {
                                                bool b1 = true;
                                                if (b1)
                                                {
                                                    if (UgoHandles.IndexOf(ent.Handle.Value.ToString()) < 0)
                                                    {
                                                        UgoHandles.Add(ent.Handle.Value.ToString());
                                                    }
                                                }


                                            }
                                        }
                                    }
                                }

                                tr.Commit();


                            }
                        }
                    }
                }
                finally
                {
                    // As in the other Select methods, the form opens from finally with whatever
                    // handles were collected before any exception.
                    if (UgoHandles.Count > 0)
                    {
                        FrmUgoEdit frmEd = new FrmUgoEdit();
                        frmEd.UgoHandles = UgoHandles;
                        Application.ShowModelessDialog(frmEd);
                    }
                }
            }
        }


        /// <summary>
        /// Collects selected entities whose extension dictionary holds a readable KeyUGO xrecord
        /// and opens FrmUgoReplace on their handles.
        /// </summary>
        public static void SelectAndChangeUgo()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<string> UgoHandles = new List<string>();
            PromptSelectionResult psr = doc.Editor.SelectImplied();
            using (doc.LockDocument())
            {
                try
                {
                    using (PromptSelectionOptions pso = new PromptSelectionOptions())
                    {
                        if (psr.Status != PromptStatus.OK)
                        {
                            pso.SingleOnly = false;
                            pso.SinglePickInSpace = true;

                            psr = doc.Editor.GetSelection(pso);
                        }

                        if (psr.Status == PromptStatus.OK)
                        {
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                foreach (SelectedObject so in psr.Value)
                                {
                                    if (so != null)
                                    {
                                        DBObject ent = tr.GetObject(so.ObjectId, OpenMode.ForRead, false);
                                        ObjectId extId = ent.ExtensionDictionary;
                                        if (extId != ObjectId.Null)
                                        {
                                            DBDictionary dict = (DBDictionary)tr.GetObject(extId, OpenMode.ForRead);
                                            if (dict.Contains(Globals.KeyUGO))
                                            {
                                                // The xrecord contents are not examined; a non-null
                                                // result is enough to select the entity.
                                                ResultBuffer rb = GetXrecordByObject(tr, ent, Globals.KeyUGO);
                                                if (rb != null)
                                                {

                                                    if (UgoHandles.IndexOf(ent.Handle.Value.ToString()) < 0)
                                                    {
                                                        UgoHandles.Add(ent.Handle.Value.ToString());
                                                    }


                                                }
                                            }
                                        }

                                    }
                                }

                                // The read-only transaction is committed to end it normally.
                                tr.Commit();


                            }
                        }
                    }
                }
                finally
                {
                    if (UgoHandles.Count > 0)
                    {
                        FrmUgoReplace frmEd = new FrmUgoReplace();
                        frmEd.UgoHandles = UgoHandles;
                        Application.ShowModelessDialog(frmEd);
                    }
                }
            }
        }
    }
}
