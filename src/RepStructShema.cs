/*
 * Builds a structural-diagram report in the active drawing. It recreates a block definition under
 * a fresh key and asks for sheet format and title values through one of two dialogs. It then draws
 * a frame into that definition and lets the user place a reference to it with a move/rotate/scale
 * preview. The diagram comes either from RepStructShemaNew, which also returns per-sheet data, or
 * from the BuildStructShema and DrawStructShema pair, which report overflow through the IsOutPage
 * flag and can send the user back to the dialog. All drawing changes run in one transaction under
 * a document lock, and the returned sheet data can afterwards be turned into layouts in a second
 * transaction.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;
using System.Runtime.CompilerServices;
using static TelroVex.Rep_Select;
using System.Collections.Generic;

namespace TelroVex
{
    internal static partial class RepStructShema
    {
        /// <summary>
        /// Returns false when a dialog or the placement preview is cancelled, when the block table
        /// is unusable, when the new builder returns no ids at all, or when AutoCAD throws a
        /// runtime exception; otherwise true. New picks the RepStructShemaNew builder. Coeff
        /// reaches only DrawStructShema. Bre and Shk reach only the new builder, and Lis is passed
        /// to it and also drives the layout step at the end.
        /// </summary>
        public static bool MakeReportStructShema(bool IsFull, string Coeff, int Form, bool Bre = false, bool Shk = false, bool Lis = false, bool New = true)
        {
            // Filled only on the New path; on the DrawStructShema path it stays empty, so the
            // layout step at the end creates nothing.
            List<RepStructShemaNew.SheetData> sheet_data_list = new List<RepStructShemaNew.SheetData>();

            // FormType selects the dialog below: 0 shows FrmFrame5, any other value shows
            // FrmFrame3.
            FormType = Form;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // Cleared so section data is read fresh for this call; inside the dialog loop it is
            // then fetched at most once and reused across format retries.
            ReportSectionList = null;
            int Page = 1;
            List<StructUGOPosition> PositionList = new List<StructUGOPosition>();

            // Parameters are looked up by the drawing's file name only; param.Scale feeds the
            // placement jig and both diagram builders.
            StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));

            // A new ID per call gives the report block its own name; the Has check below still
            // erases any definition already stored under it.
            string Key = Globals.KeyReport + GenerateID();

            // Everything up to the Regen runs under this lock in one transaction; any return
            // before Commit leaves the transaction uncommitted, so disposing it discards the new
            // definition and frame.
            using (doc.LockDocument())
            {
                BlockTableRecord btr;
                bool Commited = true;
                using (Transaction tr2 = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        BlockTable bt = (BlockTable)tr2.GetObject(db.BlockTableId, OpenMode.ForRead);
                        if (bt == null || bt.IsErased) return false;

                        if (bt.Has(Key) == true)
                        {
                            btr = (BlockTableRecord)tr2.GetObject(bt[Key], OpenMode.ForWrite);
                            if (btr != null && !btr.IsErased)
                            {
                                btr.Erase();
                                btr.Dispose();
                            }
                        }
                        using (BlockTableRecord btr2 = new BlockTableRecord())
                        {
                            btr2.Name = Key;
                            // The table was opened ForRead above, so it has to be upgraded before
                            // Add.
                            bt.UpgradeOpen();
                            ObjectId BlkRecId = bt.Add(btr2);
                            tr2.AddNewlyCreatedDBObject(btr2, true);

                            double MaxX = 420.0;
                            double MaxY = 277.0;
                            ObjectId TextStyleId = BaseUtils.IdTextStyle(db);

                            // Starts as 31 empty name/value pairs; an accepted dialog replaces the
                            // whole list, and later code reads and writes entries by name, such as
                            // TB7 and TB8.
                            List<ClassValueList> ValueList = new List<ClassValueList>();
                            for (int i = 0; i < 31; i++)
                                ValueList.Add(new ClassValueList("", ""));
                            string format = "";

                            // Repeats until the layout fits: the dialog is shown, the old builder
                            // does a trial draw, and if that sets IsOutPage the user is told and
                            // asked again. With New set, IsOutPage has just been cleared and
                            // nothing runs before the check, so the loop always ends after the
                            // first OK.
                            while (true)
                            {
                                if (FormType == 0)
                                {
                                    FrmFrame5 form = new FrmFrame5();
                                    form.IsFrame = false;
                                    form.ReportName = "Структурная схема";
                                    // Cancelling either dialog returns false with nothing
                                    // committed.
                                    if (Application.ShowModalDialog(form) == DialogResult.OK)
                                    {
                                        ValueList = form.ValueList;
                                        MaxX = form.MaxX;
                                        MaxY = form.MaxY;
                                            format = form.format;
                                        // ReportDirection 0 sets ReportDirectionRight; any other
                                        // value clears it.
                                        Globals.ReportDirectionRight = form.ReportDirection == 0;
                                    }
                                    else
                                        return false;
                                }
                                else
                                {

                                    FrmFrame3 form = new FrmFrame3();
                                    form.IsFrame = false;
                                    form.ReportName = "Структурная схема";
                                    if (Application.ShowModalDialog(form) == DialogResult.OK)
                                    {
                                        ValueList = form.ValueList;
                                        MaxX = form.MaxX;
                                        MaxY = form.MaxY;

                                        format = form.format;
                                        Globals.ReportDirectionRight = form.ReportDirection == 0;
                                    }
                                    else
                                        return false;
                                }

                                // Reset on every attempt so an earlier oversized try leaves
                                // neither IsOutPage set nor Page advanced.
                                IsOutPage = false;
                                Page = 1;

                                if (!New)
                                {
                                    Cursor.Current = Cursors.WaitCursor;
                                    try
                                    {
                                        // Read only on the first attempt; later format retries
                                        // reuse the same sections.
                                        if (ReportSectionList == null)
                                        {
                                            ReportSectionList = GetDataBySections();
                                        }   
                                        BuildStructShema(IsFull);
                                        // Trial call with false at the origin before any
                                        // placement; the loop reads only IsOutPage afterwards, and
                                        // the draw at the chosen point happens later with true.
                                        DrawStructShema(false, doc, tr2, new Point3d(0, 0, 0), MaxX, MaxY, param.Scale, TextStyleId, IsFull, Coeff, ValueList, ref PositionList, ref Page);
                                    }
                                    finally
                                    {
                                        // The wait cursor is restored even if building or drawing
                                        // throws.
                                        Cursor.Current = Cursors.Default;
                                    }
                                }

                                if (IsOutPage == false)
                                {
                                    break;
                                }

                                System.Windows.Forms.MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            // The frame goes into the new definition using the size, values and
                            // format from the last accepted dialog.
                            Frame_Draw(doc.Database, tr2, btr2, MaxX, MaxY, TextStyleId, ValueList, format);

                            // The key was added just above, so this holds on the normal path.
                            if (bt.Has(Key))
                            {
                                BlockTableRecord spaceRec = (BlockTableRecord)tr2.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                if (spaceRec == null || spaceRec.IsErased) return false;
                                btr = (BlockTableRecord)tr2.GetObject(bt[Key], OpenMode.ForRead);
                                if (btr == null || btr.IsErased) return false;


                                // The reference starts at the origin; the jig positions it before
                                // it is appended to the current space.
                                BlockReference BlkRef = new BlockReference(new Point3d(), btr.ObjectId);//создаем блок по имени
                                MoveRotationScaleJig moveJig = new MoveRotationScaleJig(new Point3d(), 1, param.Scale);
                                moveJig.AddEntity(BlkRef);
                                // A cancelled preview clears Commited and returns false, leaving
                                // the transaction uncommitted.
                                if (moveJig.Jig() == true)
                                {
                                    List<ObjectId> IdList = null;

                                    Cursor.Current = Cursors.WaitCursor;
                                    StructLayer _StructLayer;
                                    try
                                    {
                                        // New path: the builder works from the jig's chosen point
                                        // and returns model-space, paper-space and last-added
                                        // paper-space ids plus per-sheet data.
                                        if (New)                                        
                                        {
                                            var (ids_modelspace, ids_paperspace, _ids_last_added_paperspace, sheet_datas) = RepStructShemaNew.BuildNewStructShema(
                                                moveJig.mLocation,
                                                format,
                                                IsFull,
                                                Bre,
                                                Shk,
                                                Lis,
                                                MaxX,
                                                MaxY,
                                                param.Scale,
                                                TextStyleId,
                                                ValueList
                                            );

                                            // Only the last-added paper-space ids are raised in
                                            // draw order and attached to the jig in the finally
                                            // block.
                                            IdList = _ids_last_added_paperspace;
                                            sheet_data_list = sheet_datas;

                                            // All three id lists being null counts as failure; the
                                            // finally block then sees a null IdList and touches
                                            // nothing.
                                            if (ids_modelspace == null && ids_paperspace == null && _ids_last_added_paperspace == null)
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // Old path: the real draw at the chosen point. Page
                                            // comes back with the value DrawStructShema left in
                                            // it, which is written to TB8 while TB7 is set to 1.
                                            IdList = DrawStructShema(true, doc, tr2, moveJig.mLocation, MaxX, MaxY, param.Scale, TextStyleId, IsFull, Coeff, ValueList, ref PositionList, ref Page);

                                            ClassUtils.SetValueByName(ref ValueList, "TB7", "1");
                                            ClassUtils.SetValueByName(ref ValueList, "TB8", Page.ToString());
                                            // Only positions with a handle that is neither empty
                                            // nor "0", resolving to a live BlockReference, are
                                            // raised with MoveObjectUp; anything else is skipped.
                                            foreach (StructUGOPosition pos in PositionList)
                                            {
                                                if (pos.DrawHandle != "0" && pos.DrawHandle != "")
                                                {
                                                    ObjectId ID = BaseUtils.GetObjectIDByHandle(db, pos.DrawHandle);
                                                    if (ID != ObjectId.Null & !ID.IsErased)
                                                    {
                                                        DBObject pObj = tr2.GetObject(ID, OpenMode.ForWrite);
                                                        if (pObj != null && !pObj.IsErased)
                                                        {
                                                            if (pObj is BlockReference)
                                                            {
                                                                BaseUtils.MoveObjectUp(tr2, pObj as BlockReference);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }


                                    }
                                    finally
                                    {
                                        // Runs even when a builder throws, so the cursor is always
                                        // reset and any ids already returned are still ordered and
                                        // attached.
                                        Cursor.Current = Cursors.Default;

                                        if (IdList != null)
                                        {
                                            foreach (ObjectId id in IdList)
                                            {
                                                BlockReference blk1 = (BlockReference)tr2.GetObject(id, OpenMode.ForWrite);
                                                // Each id is brought to the top of the current
                                                // space's draw order and added to the jig, so
                                                // TransformEntities below handles it together with
                                                // the frame reference.
                                                DrawOrderTable dot1 = (DrawOrderTable)tr2.GetObject(spaceRec.DrawOrderTableId, OpenMode.ForWrite);
                                                dot1.MoveToTop(new ObjectIdCollection() { id });
                                                moveJig.AddEntity(blk1);
                                            }
                                        }
                                    }
                                    // The frame reference goes on the layer configured for frames
                                    // only when CheckLayer returns true for it.
                                    _StructLayer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                    if (BaseUtils.CheckLayer(doc.Database, tr2, _StructLayer.LayerName, null))
                                    {
                                        BlkRef.Layer = _StructLayer.LayerName;
                                    }
                                    // Colour index 256 is ByLayer.
                                    BlkRef.ColorIndex = 256;
                                    spaceRec.AppendEntity(BlkRef);
                                    tr2.AddNewlyCreatedDBObject(BlkRef, true);  //структурную схему в пространство модели сделана



                                    // Attributes are filled once the reference is in the database,
                                    // and the jig's entities are transformed last.
                                    BigFrame_FillAtributes(doc.Database, tr2, BlkRef, TextStyleId, ValueList, MaxX);
                                    moveJig.TransformEntities();
                                }
                                else
                                {
                                    Commited = false;
                                    return false;
                                }

                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        // Only AutoCAD runtime exceptions are caught here; they end in false with
                        // the transaction disposed uncommitted, while other exceptions propagate.
                        return false;
                    }
                    // Commited is cleared only when the placement preview is cancelled, so a
                    // cancel rolls back the block definition and frame; every other path that
                    // reaches here commits.
                    if (Commited)
                        tr2.Commit();
                    else
                        tr2.Abort();
                }
                // Regeneration runs after the transaction has closed, and only when it was
                // committed.
                if (Commited)
                    doc.Editor.Regen();
            }
            // Reached only after a successful placement; layouts are built under a separate lock
            // and transaction once the diagram is committed.
            if (Lis)
            {
                using (doc.LockDocument())
                {
                    using (Transaction tr2 = db.TransactionManager.StartTransaction())
                    {
                        // Each sheet's model-space start and end points, name and plot style
                        // define one layout.
                        if (sheet_data_list.Count > 0)
                        {
                            foreach (var item in sheet_data_list)
                            {
                                RepStructShemaNew.CreateLayout(
                                    db,
                                    tr2,
                                    item.ModelPointStart,
                                    item.ModelPointEnd,
                                    item.SheetName,
                                    item.PlotStyle
                                    );
                            }
                        }
                        tr2.Commit();
                    }

                    // Switches to Model, then to each new layout with a regen, then back to Model,
                    // pausing 50 ms around each switch; with two sheets that is four layout
                    // switches and three regens.
                    LayoutManager.Current.CurrentLayout = "Model";
                    System.Threading.Thread.Sleep(50);
                    foreach (var item in sheet_data_list)
                    {
                        LayoutManager.Current.CurrentLayout = item.SheetName;
                        System.Threading.Thread.Sleep(50);
                        doc.Editor.Regen();
                        System.Threading.Thread.Sleep(50);
                    }
                    LayoutManager.Current.CurrentLayout = "Model";
                    System.Threading.Thread.Sleep(50);
                    doc.Editor.Regen();
                }
            }
            return true;
        }

        /// <summary>
        /// Turns on listed viewports that are currently off and returns how many it switched on. An
        /// id is skipped if it is not a Viewport, is erased, sits in model space, has no owner, or
        /// has an anonymous owner whose name does not start with *Paper_Space. For example, an
        /// owner named *Paper_Space0 passes, while an anonymous block named *U12 is skipped.
        /// </summary>
        private static int ActivateViewportsInList(
            List<ObjectId> vpIds,
            Transaction tr,
            ObjectId modelSpaceBtrId)
        {
            // Counts only viewports actually switched on by this call, not ones that were already
            // on.
            int count = 0;

            foreach (ObjectId vpId in vpIds)
            {
                try
                {
                    var vp = tr.GetObject(vpId, OpenMode.ForWrite) as Viewport;
                    if (vp == null) continue;
                    if (vp.IsErased) continue;
                    // Comparing the owner with the given model-space record keeps model-space
                    // viewports untouched.
                    if (vp.OwnerId == modelSpaceBtrId) continue;
                    if (vp.On) continue;

                    var ownerId = vp.OwnerId;
                    if (ownerId.IsNull) continue;
                    var ownerBtr = tr.GetObject(vp.OwnerId, OpenMode.ForRead) as BlockTableRecord;
                    if (ownerBtr == null) continue;
                    // Non-anonymous owners pass this test; among anonymous owners only those whose
                    // name starts with *Paper_Space are accepted.
                    if (ownerBtr.IsAnonymous && !ownerBtr.Name.StartsWith("*Paper_Space"))
                        continue;

                    vp.On = true;
                    count++;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                catch
                {
                }
            }

            // Any exception for one id skips only that id, so the count covers the viewports that
            // succeeded.
            return count;
        }
    }
}
