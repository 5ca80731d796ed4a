/*
 * Creates, renames and deletes named areas, which are closed polylines in AutoCAD drawings. On
 * Create, the form closes and, by the chosen method, has the user drag either a rectangle
 * (RectangleJigger) or a multi-point outline (DrawJiggerPolyline). The shape is stored as a
 * polyline carrying XData with an XML string that holds the area's name and layer, and it is
 * recorded in Globals.AreaList with its drawing ID and handle. Rename and delete find the drawing
 * from the record's DwgID. If that drawing is not open, they load it into a side database and save
 * it back. They scan its current space for entities whose XML name matches, and add the document's
 * name to Globals.ChangedDocuments. The static doc1 is the one parser both scans reuse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Xml;

namespace TelroVex
{
    public partial class FrmAreaCreate : Form
    {
        /// <summary>
        /// Shared by every instance and by both the rename and delete scans; each LoadXml replaces
        /// its whole content, and the rename path edits the loaded tree in place and then
        /// serializes it back into XData.
        /// </summary>
        static public XmlDocument doc1 = new XmlDocument();
        /// <summary>
        /// Only builds the controls; the list and the default method are filled in when the form is
        /// first shown.
        /// </summary>
        public FrmAreaCreate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the form is visible, so the list is filled from Globals.AreaList as it is at
        /// that moment rather than at construction.
        /// </summary>
        private void FrmArea_Shown(object sender, EventArgs e)
        {
            // Index 0 is the rectangle branch and 1 the polyline branch in BtnSelectArea_Click;
            // with no selection the index would be -1, which matches neither branch, so Create
            // would just close the form.
            cmbSelectType.SelectedIndex = 0;
            Icon = Properties.Resources.favicon;
            GetListOfArea();
        }

        /// <summary>
        /// KeyPreview is set in the designer, so Escape reaches this handler even when a text box
        /// or list has focus.
        /// </summary>
        private void FrmArea_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The emptiness test uses the raw text but the duplicate test uses the trimmed text,
        /// compared exactly and case-sensitively. Example: with "Zone A" listed, "Zone A " is
        /// rejected, "zone a" is accepted, and "   " is accepted because its length is 3.
        /// </summary>
        private void EdtAreaName_TextChanged(object sender, EventArgs e)
        {
            bool exists = edtAreaName.Text.Length > 0;
            bool isExists = false;
            foreach (string s in listArea.Items)
            {
                if (s == edtAreaName.Text.Trim())
                {
                    isExists = true;
                    break;
                }
            }
            btnSelectArea.Enabled = exists && !isExists;
        }

        /// <summary>
        /// Items are only appended, never cleared, and a name already present is skipped, so
        /// records for the same name in several drawings show as one entry.
        /// </summary>
        private void GetListOfArea()
        {
            listArea.BeginUpdate();
            try
            {
                foreach (AreaRecord Record in Globals.AreaList)
                {
                    if (listArea.Items.IndexOf(Record.AreaName) < 0)
                    {
                        listArea.Items.Add(Record.AreaName);
                    }
                }
            }
            finally
            {
                // Runs in finally so that, even if reading AreaList throws, the first entry is
                // selected and Rename is enabled exactly when the list has entries.
                if (listArea.Items.Count > 0)
                {
                    listArea.SelectedIndex = 0;
                }
                btnChangeName.Enabled = listArea.Items.Count > 0;
                listArea.EndUpdate();
            }
        }

        /// <summary>
        /// Closes the dialog before prompting in the drawing. Then, by the selected method, it
        /// builds a polyline, tags it with area XData and adds a record to AreaList if the name is
        /// new.
        /// </summary>
        private void BtnSelectArea_Click(object sender, EventArgs e)
        {
            // Captured before Close and untrimmed, so the stored name keeps any leading or
            // trailing spaces the user typed.
            string SaveName = edtAreaName.Text;
            Close();
            Document MdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = MdiActiveDocument.Database;
            Editor ed = MdiActiveDocument.Editor;
            StructDwgParam StDwgParams = XmlUtils.GetDwgParams(Path.GetFileName(MdiActiveDocument.Name));
            double Scale = StDwgParams.Scale;
            // The document is locked because this runs from a form event, not a command, and the
            // drawing is modified.
            if (cmbSelectType.SelectedIndex == 0)   //Рамка
            {
                using (MdiActiveDocument.LockDocument())
                {
                    try
                    {
                        // Select First Corner
                        var ptops1 = new PromptPointOptions("\nУгол1:");
                        PromptPointResult pr1 = ed.GetPoint(ptops1);
                        // Cancelling the first corner leaves without creating anything.
                        if (pr1.Status != PromptStatus.OK) return;
                        // Select Other Corners
                        var jig = new RectangleJigger(pr1.Value);
                        // The jig starts from the first corner; its Corners list and UCS are read
                        // afterwards to build the outline.
                        if (ed.Drag(jig).Status != PromptStatus.OK) return;
                        // Create Entites
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                // The outline goes into the current space, model or paper, of the
                                // active drawing.
                                var cs = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                //
                                var plRect = new Polyline();
                                plRect.SetDatabaseDefaults();
                                //
                                for (int i = 0; i < jig.Corners.Count; i++)
                                {
                                    Point3d item = jig.Corners[i];
                                    Point2d p2 = new Point2d(item.X, item.Y);
                                    // Each corner becomes a straight segment vertex (bulge 0),
                                    // with the drawing's default polyline width at both ends; the
                                    // Z value is dropped.
                                    plRect.AddVertexAt(i, p2, 0, db.Plinewid, db.Plinewid);
                                }
                                plRect.Closed = true;
                                // Vertices were added from raw X and Y values, so the jig's UCS
                                // matrix is applied afterwards to place the polyline.
                                plRect.TransformBy(jig.UCS);

                                string str = BaseUtils.LayerName(Globals.Const_Area);
                                // The area layer is applied only when CheckLayer reports it
                                // usable; otherwise the polyline keeps the default layer from
                                // SetDatabaseDefaults, and that layer is what the XML records.
                                if (BaseUtils.CheckLayer(db, tr, str, null))
                                {
                                    plRect.Layer = str;
                                }
                                plRect.ColorIndex = 256; //установить цвет объекта по слою
                                //
                                cs.AppendEntity(plRect);
                                // Registering the new entity with the transaction before XData is
                                // set lets the transaction commit or dispose it with everything
                                // else.
                                tr.AddNewlyCreatedDBObject(plRect, true);
                                //Записываен XDATA
                                XmlDocument doc = new XmlDocument();
                                //Создадим корень дерева
                                XmlElement Root = doc.CreateElement("area");
                                // The stored string has the shape
                                // <area><name>N</name><layer>L</layer></area>. For name "North" on
                                // layer "A1" it is
                                // "<area><name>North</name><layer>A1</layer></area>". Appending
                                // Root a second time below moves the same node to the same place,
                                // so the document still has one root.
                                doc.AppendChild(Root);
                                //Имя
                                XmlElement ElName = doc.CreateElement("name");
                                ElName.InnerText = SaveName;
                                Root.AppendChild(ElName);
                                //Слой
                                XmlElement ElLayer = doc.CreateElement("layer");
                                ElLayer.InnerText = plRect.Layer;
                                Root.AppendChild(ElLayer);
                                //добавим в дерево корень и сохраним строку xml
                                doc.AppendChild(Root);
                                string strXML = doc.OuterXml;
                                //
                                RegAppTable regAppTable = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                                // XData can only be attached under a registered application name,
                                // so the name is added to the RegApp table the first time a
                                // drawing gets an area.
                                if (!regAppTable.Has(Globals.KeyArea))//если KEY не прописано в таблице регистрации приложения
                                {
                                    regAppTable.UpgradeOpen();
                                    using (RegAppTableRecord newRegAppTable = new RegAppTableRecord())
                                    {
                                        newRegAppTable.Name = Globals.KeyArea;
                                        regAppTable.Add(newRegAppTable);
                                        tr.AddNewlyCreatedDBObject(newRegAppTable, true);
                                    }
                                }
                                // Group 1001 names the application and group 1000 holds the XML
                                // string; the delete and rename scans read the value at index 1 of
                                // this buffer.
                                plRect.XData = new ResultBuffer(
                                    new TypedValue(1001, Globals.KeyArea), //Имя приложения, под которым сохраняем
                                    new TypedValue(1000, strXML)); //XData
                                //
                                var findItem = Globals.AreaList.Find(Item => Item.AreaName == SaveName);
                                // One record per name. If another drawing already has this name,
                                // the polyline is still created but no new record is added. The
                                // handle is stored as the decimal form of its value: handle 2A
                                // becomes "42".
                                if (findItem == null)
                                {
                                    AreaRecord rec = new AreaRecord();
                                    try
                                    {
                                        rec.DwgID = BaseUtils.GetDwgID(MdiActiveDocument.Name);
                                        rec.Handle = plRect.ObjectId.Handle.Value.ToString();
                                        rec.AreaName = SaveName;
                                        Globals.AreaList.Add(rec);
                                    }
                                    finally
                                    {
                                        rec = null;
                                    }
                                }
                            }
                            catch
                            {
                                // On an exception here the transaction is still committed, so
                                // objects already appended stay in the drawing, and nothing is
                                // reported because the outer catch is not reached.
                                tr.Commit();
                                return;
                            }
                            tr.Commit();
                        }
                    }

                    catch (System.Exception ex)
                    {
                        // Errors from prompting or the transaction setup are written in full to
                        // the command line of the active document.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
                    }
                }
            }
            if (cmbSelectType.SelectedIndex == 1) //Замкнутая полилиния 
            {
                using (MdiActiveDocument.LockDocument())
                {
                    bool Closed = false;
                    try
                    {
                        var jig = new DrawJiggerPolyline();
                        PromptResult prEntity;
                        PromptStatus status;
                        do
                        {
                            // Each OK result appends the jig's current point to mAllVertexes and
                            // prompts again; the loop ends on the first non-OK status, which is
                            // kept in status.
                            prEntity = MdiActiveDocument.Editor.Drag(jig);
                            status = prEntity.Status;
                            if (prEntity.Status == PromptStatus.OK) 
                            {
                                jig.mAllVertexes.Add(jig.mLastVertex);
                            }
                        }
                        while (prEntity.Status == PromptStatus.OK);

                        // Only an end by keyword with more than four collected vertices goes on.
                        // Example: five accepted points give a count of 5, and the shape is
                        // created; four points, or any cancel, return with nothing drawn.
                        if (status == PromptStatus.Keyword && jig.mAllVertexes.Count > 4)
                        {
                            Closed = true;
                        }
                        else
                        {
                            return;
                        }
                        // Create Entites
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                var cs = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                //
                                var plNew = new Polyline();
                                plNew.SetDatabaseDefaults();
                                //
                                for (int i = 0; i < jig.mAllVertexes.Count; i++)
                                {
                                    Point3d item = jig.mAllVertexes[i];
                                    Point2d p2 = new Point2d(item.X, item.Y);
                                    plNew.AddVertexAt(i, p2, 0, db.Plinewid, db.Plinewid);
                                }
                                // Closed is always true by this point, because every other outcome
                                // of the loop returned above.
                                if (Closed == true) plNew.Closed = true;
                                string str = BaseUtils.LayerName(Globals.Const_Area);
                                if (BaseUtils.CheckLayer(db, tr, str, null))
                                {
                                    plNew.Layer = str;
                                }
                                plNew.ColorIndex = 256; //установить цвет объекта по слою
                                // The UCS transform is applied after layer and colour, which do
                                // not depend on it; the vertices were built from raw X and Y
                                // values as in the rectangle branch.
                                plNew.TransformBy(jig.UCS);
                                //
                                cs.AppendEntity(plNew);
                                tr.AddNewlyCreatedDBObject(plNew, true);
                                //Записываен XDATA
                                XmlDocument doc = new XmlDocument();
                                //Создадим корень дерева
                                XmlElement Root = doc.CreateElement("area");
                                doc.AppendChild(Root);
                                //Имя
                                XmlElement ElName = doc.CreateElement("name");
                                ElName.InnerText = SaveName;
                                Root.AppendChild(ElName);
                                //Слой
                                XmlElement ElLayer = doc.CreateElement("layer");
                                ElLayer.InnerText = plNew.Layer;
                                Root.AppendChild(ElLayer);
                                //добавим в дерево корень и сохраним строку xml
                                doc.AppendChild(Root);
                                string strXML = doc.OuterXml;
                                //
                                RegAppTable regAppTable = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                                if (!regAppTable.Has(Globals.KeyArea))//если KEY не прописано в таблице регистрации приложения
                                {
                                    regAppTable.UpgradeOpen();
                                    using (RegAppTableRecord newRegAppTable = new RegAppTableRecord())
                                    {
                                        newRegAppTable.Name = Globals.KeyArea;
                                        regAppTable.Add(newRegAppTable);
                                        tr.AddNewlyCreatedDBObject(newRegAppTable, true);
                                    }
                                }
                                plNew.XData = new ResultBuffer(
                                    new TypedValue(1001, Globals.KeyArea), //Имя приложения, под которым сохраняем
                                    new TypedValue(1000, strXML)); //XData
                                // Same rule as the rectangle branch: a record is added only for a
                                // name not yet in AreaList.
                                var findItem = Globals.AreaList.Find(Item => Item.AreaName == SaveName);
                                if (findItem == null)
                                {
                                    AreaRecord rec = new AreaRecord();
                                    try
                                    {
                                        rec.AreaName = SaveName;
                                        rec.DwgID = BaseUtils.GetDwgID(MdiActiveDocument.Name);
                                        rec.Handle = plNew.ObjectId.Handle.Value.ToString();
                                        Globals.AreaList.Add(rec);
                                    }
                                    finally
                                    {
                                        rec = null;
                                    }
                                }
                            }
                            catch
                            {
                                tr.Commit();
                                return;
                            }
                            tr.Commit();
                        }
                    }

                    catch (System.Exception Ex)
                    {
                        MdiActiveDocument.Editor.WriteMessage(Ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// ItemCheck fires before CheckedItems reflects the change, so the pending change is
        /// applied to a copy. Example: with only A checked, unchecking A gives [A] minus A, which
        /// is empty, and Delete is disabled. Only btnDelete is set here; tbDelete is set by
        /// CheckButtonsEnabled and BtnDelete_Click.
        /// </summary>
        private void ListArea_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            List<string> CheckedItems = new List<string>();
            foreach (object Item in listArea.CheckedItems)
            {
                CheckedItems.Add(Item.ToString());
            }
            if (e.NewValue == CheckState.Checked)
            {
                CheckedItems.Add(listArea.Items[e.Index].ToString());
            }
            else
            {
                CheckedItems.Remove(listArea.Items[e.Index].ToString());
            }
            if (CheckedItems.Count == 0)
            {
                btnDelete.Enabled = false;
            }
            else
            {
                btnDelete.Enabled = true;
            }
        }

        /// <summary>
        /// Shows FrmAreaEdit modally with the selected name. If the returned name differs, it
        /// rewrites XData in the drawing of the first AreaList record with the old name, and only
        /// then updates the list entry and that record. A failed rewrite shows the message and
        /// leaves both unchanged.
        /// </summary>
        private void BtnChangeName_Click(object sender, EventArgs e)
        {
            FrmAreaEdit FrmEdit = new FrmAreaEdit();
            // With no selection the edit form opens without a name, and its result is ignored by
            // the check below.
            if (listArea.Items.Count > 0 && listArea.SelectedIndex >= 0)
            {
                FrmEdit.AreaName = listArea.Items[listArea.SelectedIndex].ToString();
            }
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(FrmEdit);
            if (listArea.Items.Count > 0 && listArea.SelectedIndex >= 0)
            {
                if (FrmEdit.AreaName != listArea.Items[listArea.SelectedIndex].ToString())
                {
                    var findItem = Globals.AreaList.Find(Item => Item.AreaName == listArea.Items[listArea.SelectedIndex].ToString());
                    if (findItem != null)
                    {
                        try
                        {
                            ChangeAreaName(findItem.DwgID, listArea.Items[listArea.SelectedIndex].ToString(), FrmEdit.AreaName);
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                        listArea.Items[listArea.SelectedIndex] = FrmEdit.AreaName;
                        findItem.AreaName = FrmEdit.AreaName;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the list from the end so removing entry i does not shift the entries not yet
        /// visited. Example: with 3 entries and 0 and 2 checked, i=2 is removed first, then i=0. A
        /// failed delete shows its message and keeps that entry and its record.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            for (int i = listArea.Items.Count - 1; i >= 0; i--)
            {
                if (listArea.GetItemChecked(i))
                {
                    var findItem = Globals.AreaList.Find(Item => Item.AreaName == listArea.Items[i].ToString());
                    if (findItem != null)
                    {
                        try
                        {
                            DeleteAreaByName(findItem.DwgID, listArea.Items[i].ToString());
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            continue;
                        }
                        listArea.Items.Remove(listArea.Items[i]);
                        Globals.AreaList.Remove(findItem);
                    }
                }
            }
            // After removals, Rename needs at least one entry, and both delete controls follow
            // whatever is still checked.
            if (listArea.Items.Count == 0) btnChangeName.Enabled = false;
            btnDelete.Enabled = listArea.CheckedItems.Count > 0;
            tbDelete.Enabled = listArea.CheckedItems.Count > 0;
        }

        /// <summary>
        /// Deletes every area with this name from the drawing identified by DwgID. An open document
        /// is edited in place. Otherwise the file is read into a side database while the active
        /// document is locked, edited and saved back in Globals.DwgVersionTelrovex format. A
        /// missing file returns before commit and save, so the transaction is discarded and nothing
        /// is written.
        /// </summary>
        private void DeleteAreaByName(string DwgID, string AreaName)
        {
            Document Doc = BaseUtils.FindAcadDocByName(DwgID);
            if (Doc == null)
            {
                Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Doc.LockDocument())
                {
                    // The arguments create an empty database with no attached document, which
                    // ReadDwgFile then fills.
                    using (Database db = new Database(false, true))
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                if (File.Exists(DwgID) == false) return;
                                db.ReadDwgFile(DwgID, FileShare.Read, true, "");
                                // Loads every object into memory and releases the file, so SaveAs
                                // can write back to the same path.
                                db.CloseInput(true);
                                // The active document is passed along, so its name, not DwgID, is
                                // what gets added to ChangedDocuments for a drawing that is not
                                // open.
                                DeleteAreaByName_Internal(Doc, db, tr, AreaName);
                            }
                            catch { tr.Abort(); throw; }
                            tr.Commit();
                        }
                        db.SaveAs(DwgID, Globals.DwgVersionTelrovex);
                    }
                }
            }
            else
            {
                using (Doc.LockDocument())
                {
                    using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            DeleteAreaByName_Internal(Doc, Doc.Database, tr, AreaName);
                        }
                        catch { tr.Abort(); throw; }
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Scans only the current space of db and erases every entity whose area XML has a name
        /// equal to AreaName, so duplicates are all removed. Entities with fewer than two XData
        /// values are skipped, and malformed XML makes LoadXml throw, which aborts the whole pass
        /// in the caller.
        /// </summary>
        void DeleteAreaByName_Internal(Document Doc, Database db, Transaction tr, string AreaName)
        {
            BlockTableRecord blk = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
            foreach (ObjectId id in blk)
            {
                // Every entity is opened for read and upgraded only when erased; an upgrade on a
                // locked layer throws, and the caller's catch rolls back what was erased.
                DBObject dbObj = tr.GetObject(id, OpenMode.ForRead, false);
                if (dbObj != null)
                {
                    ResultBuffer rb = dbObj.GetXDataForApplication(Globals.KeyArea);
                    if (rb != null)
                    {
                        string xDataString = "";
                        TypedValue[] tvax = rb.AsArray();
                        if (tvax.Count() >= 2)
                        {
                            xDataString = tvax[1].Value.ToString();
                            doc1.LoadXml(xDataString);
                            XmlNode doc1Element = doc1.DocumentElement;
                            // "//name" returns the first name element anywhere in the document,
                            // which for the XML written above is the child of area.
                            XmlNode ItemName = doc1Element.SelectSingleNode("//name");
                            if (ItemName != null && ItemName.InnerText == AreaName)
                            {
                                dbObj.UpgradeOpen();
                                dbObj.Erase();
                                dbObj.Dispose();
                            }
                        }
                    }
                }
            }
            // Each document name is added to ChangedDocuments once, however many areas were
            // removed or how often this runs.
            if (Globals.ChangedDocuments.IndexOf(Doc.Name) < 0)
            {
                Globals.ChangedDocuments.Add(Doc.Name);
            }

        }

        /// <summary>
        /// Same open-or-side-database path as DeleteAreaByName, with the same abort, rethrow and
        /// save rules, but it rewrites names instead of erasing.
        /// </summary>
        private void ChangeAreaName(string DwgID, string OldAreaName, string NewAreaName)
        {
            Document Doc = BaseUtils.FindAcadDocByName(DwgID);
            if (Doc == null)
            {
                Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Doc.LockDocument())
                {
                    using (Database db = new Database(false, true))
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                if (File.Exists(DwgID) == false) return;
                                db.ReadDwgFile(DwgID, FileShare.Read, true, "");
                                db.CloseInput(true);
                                ChangeAreaName_Internal(Doc, db, tr, OldAreaName, NewAreaName);
                            }
                            catch { tr.Abort(); throw; }
                            tr.Commit();
                        }
                        db.SaveAs(DwgID, Globals.DwgVersionTelrovex);
                    }
                }
            }
            else
            {
                using (Doc.LockDocument())
                {
                    using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            ChangeAreaName_Internal(Doc, Doc.Database, tr, OldAreaName, NewAreaName);
                        }
                        catch { tr.Abort(); throw; }
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Every entity in the current space that has area XML with a name element is opened for
        /// write and gets its XData rewritten. Only those whose name equals OldAreaName get the new
        /// name; the rest get their same XML back.
        /// </summary>
        void ChangeAreaName_Internal(Document Doc, Database db, Transaction tr, string OldAreaName, string NewAreaName)
        {
            BlockTableRecord blk = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
            foreach (ObjectId id in blk)
            {
                DBObject dbObj = tr.GetObject(id, OpenMode.ForRead, false);
                if (dbObj != null)
                {
                    ResultBuffer rb = dbObj.GetXDataForApplication(Globals.KeyArea);
                    if (rb != null)
                    {
                        string xDataString = "";
                        TypedValue[] tvax = rb.AsArray();
                        if (tvax.Count() >= 2)
                        {
                            xDataString = tvax[1].Value.ToString();
                            doc1.LoadXml(xDataString);
                            XmlNode doc1Element = doc1.DocumentElement;
                            XmlNode ItemName = doc1Element.SelectSingleNode("//name");
                            if (ItemName != null)
                            {
                                if (ItemName.InnerText == OldAreaName) ItemName.InnerText = NewAreaName;
                                string strXML = doc1.OuterXml;

                                // Normally the name is already registered, since the entity
                                // carries XData under it; the check mirrors the create path.
                                RegAppTable regAppTable = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                                if (!regAppTable.Has(Globals.KeyArea))//если KEY не прописано в таблице регистрации приложения
                                {
                                    regAppTable.UpgradeOpen();
                                    using (RegAppTableRecord newRegAppTable = new RegAppTableRecord())
                                    {
                                        newRegAppTable.Name = Globals.KeyArea;
                                        regAppTable.Add(newRegAppTable);
                                        tr.AddNewlyCreatedDBObject(newRegAppTable, true);
                                    }
                                }
                                dbObj.UpgradeOpen();
                                dbObj.XData = new ResultBuffer(
                                    new TypedValue(1001, Globals.KeyArea), //Имя приложения, под которым сохраняем
                                    new TypedValue(1000, strXML)); //XData
                            }
                        }
                    }
                }
            }
            if (Globals.ChangedDocuments.IndexOf(Doc.Name) < 0)
            {
                Globals.ChangedDocuments.Add(Doc.Name);
            }

        }
        /// <summary>
        /// SetItemChecked raises ItemCheck for each entry. The checked set is then read again so
        /// both delete controls match it; an empty list leaves them disabled.
        /// </summary>
        private void BtnCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i <= listArea.Items.Count - 1; i++) listArea.SetItemChecked(i, true);
            List<string> CheckedItems = new List<string>();
            foreach (object Item in listArea.CheckedItems)
            {
                CheckedItems.Add(Item.ToString());
            }
            CheckButtonsEnabled(CheckedItems);
        }

        /// <summary>
        /// Same as check-all in reverse: after clearing, the checked set is empty, so both delete
        /// controls end up disabled.
        /// </summary>
        private void BtnUnCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i <= listArea.Items.Count - 1; i++) listArea.SetItemChecked(i, false);
            List<string> CheckedItems = new List<string>();
            foreach (object Item in listArea.CheckedItems)
            {
                CheckedItems.Add(Item.ToString());
            }
            CheckButtonsEnabled(CheckedItems);
        }

        /// <summary>
        /// Any nonzero count enables both the button and the toolbar delete, and zero disables
        /// both; the one-item and many-item branches set the same state.
        /// </summary>
        private void CheckButtonsEnabled(List<string> checkedItems)
        {
            if (checkedItems.Count == 0)
            {
                btnDelete.Enabled = false;
                tbDelete.Enabled = false;
            }
            else if (checkedItems.Count == 1)
            {
                btnDelete.Enabled = true;
                tbDelete.Enabled = true;
            }
            else
            {
                btnDelete.Enabled = true;
                tbDelete.Enabled = true;
            }
        }
    }
}
