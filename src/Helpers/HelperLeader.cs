/*
 * Keeps multileader labels in step with the cable lines they point at. Each leader's record in
 * Globals.Leaders is keyed by the decimal string of its handle value and holds its attachment
 * point, its text and the cable handles it shows. Globals.CabelOfLeader maps each cable handle to
 * the set of leader handles that label it, and the refresh methods keep both maps, each leader's
 * MText and its xrecord in agreement. Cables near a leader are found in one of three ways: an
 * editor crossing selection around a box sized from PICKBOX and the drawing scale, a re-test of
 * stored cables with IsPointOnSegment, or a box test against extents from BuildCableExtents. The
 * methods work in a transaction the caller passes in, except where they open their own for another
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using static TelroVex.BaseUtils;
using static TelroVex.Globals;

namespace TelroVex.Helpers
{
    /// <summary>
    /// Holds no fields: the state it reads and changes is the Globals dictionaries and the objects
    /// of the drawings it is given.
    /// </summary>
    public class HelperLeader
    {
        /// <summary>
        /// Tests whether pt lies on segment a–b in the XY plane only; Z is ignored. The cross
        /// product is compared to tol times the segment length, so tol is the distance allowed
        /// from the line.
        /// </summary>
        public static bool IsPointOnSegment(Point3d pt, Point3d a, Point3d b, double tol = 0.01)
        {
            // Вектор сегмента
            double dx = b.X - a.X;
            // Only X and Y take part, so points that differ only in Z give the same result. For a
            // zero-length segment, where a equals b, dx, dy, cross, dot and len2 are all 0 and
            // every check passes, so any point counts as on it.
            double dy = b.Y - a.Y;

            // Вектор от точки к началу сегмента
            double px = pt.X - a.X;
            double py = pt.Y - a.Y;

            // Векторное произведение (z-компонента)
            double cross = dx * py - dy * px;

            // Если не на одной линии — выходим
            if (Math.Abs(cross) > tol * Math.Sqrt(dx * dx + dy * dy))
                return false;

            // Скалярное произведение
            double dot = px * dx + py * dy;
            // The end checks compare the projection px·dx + py·dy, which is in squared-length
            // units, with tol. Past each end the slack is therefore tol divided by the segment
            // length, not tol. Example: a=(0,0), b=(10,0), pt=(5,0.005) gives cross 0.05, below
            // 0.01·10 = 0.1, and dot 50, inside [-0.01, 100.01], so the result is true. A point at
            // x = 10.002 gives dot 100.02 and is rejected.
            if (dot < -tol)
                return false;

            // Длина сегмента
            double len2 = dx * dx + dy * dy;
            // len2 is the squared length, so this caps the projection just past point b.
            if (dot > len2 + tol)
                return false;

            // Reached only when the point lies within tol of the infinite line and its projection
            // falls between the two ends.
            return true;
        }
        public static void RefreshAfterMovingLeader(Document doc,Transaction tr,ObjectId lead_id)
        {
            if (!lead_id.IsErased)
            {
                // Key format shared with Leaders and CabelOfLeader: the handle's numeric value
                // written in decimal. For example, a handle whose value is 751 becomes "751".
                string Handle = lead_id.Handle.Value.ToString();
                if (Leaders.ContainsKey(Handle))
                {
                    LeaderRecord L = Leaders[Handle];
                    if (L != null)
                    {
                        Point3d LAP = L.AttachmentPoint;
                        MLeader ml = tr.GetObject(lead_id, OpenMode.ForWrite) as MLeader;
                        // This vertex is compared with AttachmentPoint and, after the relabel,
                        // stored as the new AttachmentPoint.
                        Point3d mlFVP = ml.GetFirstVertex(0);
                        // When the vertex has not moved nothing happens: the whole relabel,
                        // including the map rebuild further down, sits inside this branch.
                        if (mlFVP != LAP) 
                        {
                            StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                            double scale = param.Scale;
                            short GripSize = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PICKBOX");
                            // Turns the pick box size in pixels (PICKBOX) into drawing units by
                            // multiplying by the drawing scale and dividing by 16. Example:
                            // PICKBOX 3 and Scale 100 give GripRad 18.75. The offset is then 9.375
                            // on X and Y, so the window is 18.75 units square around the vertex.
                            double GripRad = (GripSize * scale) / 16;
                            Vector3d offset = new Vector3d(GripRad / 2, GripRad / 2, 0);
                            // vec2 is the WCS position of the current UCS origin. Subtracting it
                            // from the vertex shifts the window by the UCS translation only; no
                            // UCS rotation is applied.
                            Point3d origin = Point3d.Origin.TransformBy(Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
                            Vector3d vec2 = Point3d.Origin.GetVectorTo(origin);
                            // Stays empty when nothing is selected or no cable record comes back,
                            // and that empty value triggers the "Пусто" writes below.
                            string LLeaderText = string.Empty;
                            List<string> LCableLines = new List<string>();
                            // A crossing window also selects a cable that only passes through the
                            // window, not just one lying inside it.
                            PromptSelectionResult sel_result = doc.Editor.SelectCrossingWindow(mlFVP - vec2 - offset,
                    mlFVP - vec2 + offset);
                            // A null Value goes to the else branch, which only writes the
                            // placeholder text and leaves the leader with no cables.
                            if (sel_result.Value != null)
                            {
                                if (sel_result.Status == PromptStatus.OK || sel_result.Value.Count > 0)
                                {
                                    ObjectId[] Lobjids= sel_result.Value.GetObjectIds();
                                    // The leader text is built from the records GetCabelsInfo
                                    // returns, in the order it returns them.
                                    List<StructCabel> Lcabs = BaseUtils.GetCabelsInfo(tr, Lobjids);
                                    // With no cable records, or a record without a leader type,
                                    // the xrecord is not written here. The "Пусто" write further
                                    // down covers that case.
                                    if (Lcabs.Count > 0 && L.LeaderType != null) 
                                    {
                                        // Leaders of type KeyLeaderNumCable show each cable's
                                        // lsname; every other type shows its Brand.
                                        bool LeaderTypes = L.LeaderType.Equals(Globals.KeyLeaderNumCable) ? true : false;
                                        string newText = string.Empty;
                                        string newText2 = string.Empty;

                                        foreach (StructCabel cab1 in Lcabs)
                                        {
                                            if (LeaderTypes)
                                            {
                                                newText += cab1.lsname + "\n";
                                                // Two forms are built: newText has one name per line
                                                // for the MText, and newText2 pairs each name with
                                                // its cable handle. Example: cables with lsname A1
                                                // (handle value 751) and A2 (752) give newText
                                                // "A1\nA2\n" and newText2 "A1&751!A2&752!".
                                                newText2 += cab1.lsname + "&" + cab1.ID.Handle.Value.ToString() + "!";
                                            }
                                            else
                                            {
                                                newText += cab1.Brand + "\n";
                                                newText2 += cab1.Brand + "&" + cab1.ID.Handle.Value.ToString() + "!";
                                            }
                                        }
                                        LLeaderText = newText;
                                        // Xrecord layout used by every method here: code 1 holds
                                        // the leader type, code 2 the display text and code 3 the
                                        // name&handle! list. The xrecord is stored under a key
                                        // equal to the leader type.
                                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                                                {
                                                    new TypedValue(1, L.LeaderType),
                                                    new TypedValue(2, newText)
                                                    ,
                                                    new TypedValue(3, newText2)
                                                };
                                        // Добавление произвольного значения в ResultBuffer
                                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                        foreach (TypedValue txtvalue in LtypedValues1)
                                        {
                                            Lresultbuffer1.Add(txtvalue);
                                        }
                                        BaseUtils.SetXrecordByID(tr, ml.ObjectId, L.LeaderType, Lresultbuffer1);
                                    }
                                    if (ml.MText != null)
                                    {
                                        MText mtext_copy = (ml.MText.Clone() as MText);
                                        // Contents is set on a clone, and the clone is assigned
                                        // back to ml.MText. IsNullOrWhiteSpace also catches text
                                        // made only of line breaks, as when every found cable has
                                        // an empty name. In that case the MText shows "Пусто"
                                        // while the xrecord written above keeps the line breaks.
                                        mtext_copy.Contents = !string.IsNullOrWhiteSpace(LLeaderText) ? LLeaderText : "Пусто";

                                        ml.MText = mtext_copy;
                                    }
                                    // When no cable text was built, the xrecord is written with
                                    // "Пусто" in codes 2 and 3. With cable text this block is
                                    // skipped and the earlier write stands.
                                    if (LLeaderText == "")
                                    {
                                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                                                {
                                                    new TypedValue(1, L.LeaderType),
                                                    new TypedValue(2, "Пусто")
                                                    ,
                                                    new TypedValue(3, "Пусто")
                                                };
                                        // Добавление произвольного значения в ResultBuffer
                                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                        foreach (TypedValue txtvalue in LtypedValues1)
                                        {
                                            Lresultbuffer1.Add(txtvalue);
                                        }
                                        BaseUtils.SetXrecordByID(tr, ml.ObjectId, L.LeaderType, Lresultbuffer1);
                                    }

                                    // Handles of every returned cable, in selection order. They
                                    // become the leader's LinesHandlesValues and the keys it is
                                    // added to in CabelOfLeader.
                                    foreach (StructCabel StCab in Lcabs)
                                    {
                                        LCableLines.Add(StCab.ID.Handle.Value.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // Nothing selected: the MText falls back to "Пусто", and the empty
                                // LCableLines clears the leader's links below.
                                if (ml.MText != null)
                                {
                                    MText mtext_copy = (ml.MText.Clone() as MText);
                                    mtext_copy.Contents = !string.IsNullOrWhiteSpace(LLeaderText) ? LLeaderText : "Пусто";

                                    ml.MText = mtext_copy;

                                }

                                if (LLeaderText == "")
                                {
                                    List<TypedValue> LtypedValues1 = new List<TypedValue>
                    {
                        new TypedValue(1,L.LeaderType),
                        new TypedValue(2,"Пусто")
                        ,
                        new TypedValue(3,"Пусто")
                    };
                                    // Добавление произвольного значения в ResultBuffer
                                    ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                    foreach (TypedValue txtvalue in LtypedValues1)
                                    {
                                        Lresultbuffer1.Add(txtvalue);
                                    }
                                    BaseUtils.SetXrecordByID(tr, ml.ObjectId, L.LeaderType, Lresultbuffer1);
                                }
                            }
                            // The record is updated for every moved leader, whichever branch ran.
                            // Storing mlFVP means a later call sees this leader as unmoved until
                            // it moves again.
                            L.LeaderText = LLeaderText;
                            L.AttachmentPoint = mlFVP;
                            L.LinesHandlesValues = LCableLines;
                            // The leader is taken out of every cable's set before it is added
                            // back, so cables it no longer touches lose it. The sets are changed
                            // in place.
                            foreach (var kvp in Globals.CabelOfLeader.Values.ToList())
                            {
                                if (kvp.Contains(Handle))
                                {
                                    kvp.Remove(Handle);
                                }
                            }

                            // Empty sets are removed while enumerating a copy of the dictionary,
                            // because removing keys from a dictionary during its own enumeration
                            // throws InvalidOperationException.
                            var dict = new Dictionary<string, HashSet<string>>(Globals.CabelOfLeader);

                            foreach (var kvp in dict)
                            {
                                if (kvp.Value.Count == 0)
                                {
                                    Globals.CabelOfLeader.Remove(kvp.Key);
                                }
                            }

                            // Adds this leader to each found cable's set, creating the set when
                            // the cable has no entry yet. HashSet membership keeps each leader in
                            // a set only once.
                            if (LCableLines != null && LCableLines.Count > 0)
                            {
                                foreach (string str in LCableLines)
                                {
                                    if (Globals.CabelOfLeader.ContainsKey(str))
                                    {
                                        HashSet<string> ValuesList = Globals.CabelOfLeader[str];
                                        if (!ValuesList.Contains(Handle))
                                        {
                                            ValuesList.Add(Handle);
                                        }
                                    }
                                    else
                                    {
                                        Globals.CabelOfLeader.Add(str, new HashSet<string> { Handle });
                                    }
                                }
                            }
                        }
                    }
                    else 
                    {
                        // Reached when Leaders has the handle but its record is null.
                        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"Ошибка выносок. Пересоздайте выноски, подключенные к данному кабелю");

                    }
                }
                else 
                {
                    // Reached when the leader is not in Leaders at all; erased leaders never reach
                    // here.
                    Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"Ошибка выносок. Пересоздайте выноски, подключенные к данному кабелю");
                }
            }
        }
        /// <summary>
        /// Обновление выносных полок в случае изменения кабеля (добавление кабеля под выноской)
        /// </summary>
        public static void RefreshLineWithLeaders(Document doc, Transaction tr, ObjectId cab_id, List<string> SegmentsWithLeaders)
        {

            try 
            {
                string CabHandle = cab_id.Handle.Value.ToString();
                
                // A null list, which GetSegmentsListByLineID returns when no segment of the line
                // has leaders, makes the method do nothing.
                if (SegmentsWithLeaders != null)
                {
                    // Each entry is a cable handle. Every leader recorded for that cable is
                    // rechecked against its stored cables.
                    foreach (string Han in SegmentsWithLeaders)
                    {
                        // The indexer throws KeyNotFoundException for a handle missing from
                        // CabelOfLeader. The catch at the end turns that into an editor message,
                        // and the rest of the refresh is abandoned.
                        HashSet<string> LHandlesValues = Globals.CabelOfLeader[Han];
                        // Iterates a copy, because ForgetLeader below removes leaders from this
                        // same set during the loop.
                        foreach (string AllLH in LHandlesValues.ToList())
                        {
                            if (Globals.Leaders.ContainsKey(AllLH))
                            {
                                LeaderRecord L = Globals.Leaders[AllLH];
                                // Three cases, depending on which drawing holds the leader. If it
                                // is doc, tr is used. If another document is open, that document
                                // gets its own lock and transaction. If the drawing is not open,
                                // it is read from disk, changed and saved.
                                if (doc.Name == L.DwgName)
                                {
                                    ObjectId Lid = BaseUtils.GetObjectIDByHandle(doc.Database, AllLH);
                                    MLeader lead = tr.GetObject(Lid, OpenMode.ForWrite) as MLeader;
                                    Point3d lVertex = lead.GetFirstVertex(0);
                                    Point3d BasePoint = L.AttachmentPoint;
                                    // Only leaders whose first vertex is still at the stored
                                    // attachment point are rechecked. A leader moved elsewhere is
                                    // left for the selection-based methods.
                                    if (lVertex == BasePoint)
                                    {
                                        string LLeaderText = string.Empty;
                                        string LLeaderText2 = string.Empty;
                                        List<string> LOKCabeHandles = new List<string>();
                                        // Keeps only stored cables that still exist and still pass
                                        // under the vertex within 0.01 units. No new cables are
                                        // searched for; this only drops cables no longer under the
                                        // leader.
                                        foreach (string CabHand in L.LinesHandlesValues)
                                        {
                                            ObjectId Cabid = BaseUtils.GetObjectIDByHandle(doc.Database, CabHand);
                                            if (!Cabid.IsErased && Cabid != ObjectId.Null)
                                            {
                                                Line Lcab = tr.GetObject(Cabid, OpenMode.ForRead) as Line;
                                                if (IsPointOnSegment(lVertex, Lcab.StartPoint, Lcab.EndPoint,0.01))
                                                {
                                                    ObjectId[] Labjids = { Cabid };
                                                    List<StructCabel> LAcab1 = BaseUtils.GetCabelsInfo(tr, Labjids);
                                                    string LTypeStr1 = string.Empty;
                                                    // The type picks lsname or Brand, as in
                                                    // RefreshAfterMovingLeader, and only the first
                                                    // record returned for the single id is used.
                                                    if (L.LeaderType == Globals.KeyLeaderNumCable)
                                                    {
                                                        LTypeStr1 = LAcab1[0].lsname;
                                                    }
                                                    else
                                                    {
                                                        LTypeStr1 = LAcab1[0].Brand;
                                                    }
                                                    // A cable whose text is empty is dropped from the
                                                    // leader as if it were gone.
                                                    if (LTypeStr1 != "" && LTypeStr1 != string.Empty)
                                                    {
                                                        LLeaderText += LTypeStr1 + "\n";
                                                        LLeaderText2 += LTypeStr1 + "&" + CabHand + "!";
                                                        LOKCabeHandles.Add(CabHand);
                                                    }
                                                    

                                                }
                                            }
                                            
                                        }
                                        // A leader with no remaining cables is erased and its
                                        // records are dropped from Leaders and CabelOfLeader.
                                        if (LLeaderText == "" || LLeaderText == string.Empty || LLeaderText2 == "" || LLeaderText2 == string.Empty)
                                        {
                                            // The erase runs inside tr and takes effect only if
                                            // the caller commits. ForgetLeader changes the Globals
                                            // maps right away, and those maps are not part of any
                                            // transaction.
                                            lead.Erase();
                                            ForgetLeader(AllLH);
                                        }
                                        else 
                                        {
                                            // The record and the xrecord both receive only the
                                            // surviving cables, and stale handles leave
                                            // LinesHandlesValues.
                                            L.LeaderText = LLeaderText;
                                            L.LinesHandlesValues = LOKCabeHandles;
                                            List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1,L.LeaderType),
                            new TypedValue(2,L.LeaderText)
                            ,
                            new TypedValue(3,LLeaderText2)
                        };
                                            // Добавление произвольного значения в ResultBuffer
                                            ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                            foreach (TypedValue txtvalue in LtypedValues1)
                                            {
                                                Lresultbuffer1.Add(txtvalue);
                                            }
                                            BaseUtils.SetXrecordByID(tr, Lid, L.LeaderType, Lresultbuffer1);



                                            if (lead.MText != null)
                                            {
                                                MText mtext_copy = (lead.MText.Clone() as MText);
                                                // No "Пусто" fallback is needed here: this branch
                                                // runs only when some cable text was built.
                                                mtext_copy.Contents = LLeaderText;

                                                lead.MText = mtext_copy;

                                            }
                                        }
                                        
                                    }
                                }
                                else 
                                {
                                    // GetOpenedDocument matches the stored path against the open
                                    // documents' names, ignoring case.
                                    Document dochouse = GetOpenedDocument(L.DwgName);
                                    if (dochouse != null)
                                    {
                                        // Writing to another document's database requires locking
                                        // it first. The transaction is committed inside the lock,
                                        // then both are disposed in reverse order.
                                        using (DocumentLock docLock = dochouse.LockDocument())
                                        {
                                            using (Transaction ttr = dochouse.TransactionManager.StartTransaction())
                                            {
                                                Database housedb = dochouse.Database;
                                                ObjectId Lid = BaseUtils.GetObjectIDByHandle(housedb, AllLH);
                                                MLeader lead = ttr.GetObject(Lid, OpenMode.ForWrite) as MLeader;
                                                Point3d lVertex = lead.GetFirstVertex(0);
                                                Point3d BasePoint = L.AttachmentPoint;
                                                if (lVertex == BasePoint)
                                                {
                                                    string LLeaderText = string.Empty;
                                                    string LLeaderText2 = string.Empty;
                                                    List<string> LOKCabeHandles = new List<string>();
                                                    foreach (string CabHand in L.LinesHandlesValues)
                                                    {
                                                        ObjectId Cabid = BaseUtils.GetObjectIDByHandle(housedb, CabHand);
                                                        if (!Cabid.IsErased && Cabid != ObjectId.Null)
                                                        {
                                                            Line Lcab = ttr.GetObject(Cabid, OpenMode.ForRead) as Line;
                                                            // Same on-segment test as in the current-drawing
                                                            // branch, here with the default tolerance of 0.01.
                                                            if (IsPointOnSegment(lVertex, Lcab.StartPoint, Lcab.EndPoint))
                                                            {
                                                                ObjectId[] Labjids = { Cabid };
                                                                List<StructCabel> LAcab1 = BaseUtils.GetCabelsInfo(ttr, Labjids);
                                                                string LTypeStr1 = string.Empty;
                                                                if (L.LeaderType == Globals.KeyLeaderNumCable)
                                                                {
                                                                    LTypeStr1 = LAcab1[0].lsname;
                                                                }
                                                                else
                                                                {
                                                                    LTypeStr1 = LAcab1[0].Brand;
                                                                }
                                                                if (LTypeStr1 != "" && LTypeStr1 != string.Empty)
                                                                {
                                                                    LLeaderText += LTypeStr1 + "\n";
                                                                    LLeaderText2 += LTypeStr1 + "&" + CabHand + "!";
                                                                    LOKCabeHandles.Add(CabHand);
                                                                }


                                                            }
                                                        }

                                                    }
                                                    if (LLeaderText == "" || LLeaderText == string.Empty || LLeaderText2 == "" || LLeaderText2 == string.Empty)
                                                    {
                                                        // Removal from the maps waits for the IsErased check
                                                        // after this block, just before the commit.
                                                        lead.Erase();
                                                        
                                                    }
                                                    else
                                                    {
                                                        L.LeaderText = LLeaderText;

                                                        L.LinesHandlesValues = LOKCabeHandles;
                                                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1,L.LeaderType),
                            new TypedValue(2,L.LeaderText)
                            ,
                            new TypedValue(3,LLeaderText2)
                        };
                                                        // Добавление произвольного значения в ResultBuffer
                                                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                                        foreach (TypedValue txtvalue in LtypedValues1)
                                                        {
                                                            Lresultbuffer1.Add(txtvalue);
                                                        }



                                                        BaseUtils.SetXrecordByID(ttr, Lid, L.LeaderType, Lresultbuffer1);



                                                        if (lead.MText != null)
                                                        {
                                                            MText mtext_copy = (lead.MText.Clone() as MText);
                                                            mtext_copy.Contents = LLeaderText;

                                                            lead.MText = mtext_copy;

                                                        }
                                                    }
                                                   
                                                }
                                                // Drops the leader from Leaders and CabelOfLeader
                                                // only if it was erased above; otherwise its updated
                                                // record stays.
                                                if (lead.IsErased) ForgetLeader(AllLH);
                                                ttr.Commit();


                                            }

                                        }

                                    }
                                    else 
                                    {
                                        // Drawing not open: a side database with no default
                                        // contents and no document is filled from the file.
                                        using (Database db34 = new Database(false, true))
                                        {
                                            db34.ReadDwgFile(L.DwgName, FileShare.ReadWrite, true, "");
                                            // CloseInput(true) reads the whole file into memory
                                            // and releases it, so SaveAs below can write back to
                                            // the same path.
                                            db34.CloseInput(true);
                                            using (Transaction tttr = db34.TransactionManager.StartTransaction())
                                            {
                                                Database housedb = db34;
                                                ObjectId Lid = BaseUtils.GetObjectIDByHandle(housedb, AllLH);
                                                MLeader lead = tttr.GetObject(Lid, OpenMode.ForWrite) as MLeader;
                                                Point3d lVertex = lead.GetFirstVertex(0);
                                                Point3d BasePoint = L.AttachmentPoint;
                                                if (lVertex == BasePoint)
                                                {
                                                    string LLeaderText = string.Empty;
                                                    string LLeaderText2 = string.Empty;
                                                    List<string> LOKCabeHandles = new List<string>();
                                                    foreach (string CabHand in L.LinesHandlesValues)
                                                    {
                                                        ObjectId Cabid = BaseUtils.GetObjectIDByHandle(housedb, CabHand);
                                                        if (!Cabid.IsErased && Cabid != ObjectId.Null)
                                                        {
                                                            Line Lcab = tttr.GetObject(Cabid, OpenMode.ForRead) as Line;
                                                            if (IsPointOnSegment(lVertex, Lcab.StartPoint, Lcab.EndPoint))
                                                            {
                                                                ObjectId[] Labjids = { Cabid };
                                                                List<StructCabel> LAcab1 = BaseUtils.GetCabelsInfo(tttr, Labjids);
                                                                string LTypeStr1 = string.Empty;
                                                                if (L.LeaderType == Globals.KeyLeaderNumCable)
                                                                {
                                                                    LTypeStr1 = LAcab1[0].lsname;
                                                                }
                                                                else
                                                                {
                                                                    LTypeStr1 = LAcab1[0].Brand;
                                                                }
                                                                if (LTypeStr1 != "" && LTypeStr1 != string.Empty)
                                                                {
                                                                    LLeaderText += LTypeStr1 + "\n";
                                                                    LLeaderText2 += LTypeStr1 + "&" + CabHand + "!";
                                                                    LOKCabeHandles.Add(CabHand);
                                                                }


                                                            }
                                                        }

                                                    }
                                                    if (LLeaderText == "" || LLeaderText == string.Empty || LLeaderText2 == "" || LLeaderText2 == string.Empty)
                                                    {
                                                        lead.Erase();
                                                    }
                                                    else 
                                                    {
                                                        L.LeaderText = LLeaderText;

                                                        L.LinesHandlesValues = LOKCabeHandles;
                                                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1,L.LeaderType),
                            new TypedValue(2,L.LeaderText)
                            ,
                            new TypedValue(3,LLeaderText2)
                        };
                                                        // Добавление произвольного значения в ResultBuffer
                                                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                                        foreach (TypedValue txtvalue in LtypedValues1)
                                                        {
                                                            Lresultbuffer1.Add(txtvalue);
                                                        }



                                                        BaseUtils.SetXrecordByID(tttr, Lid, L.LeaderType, Lresultbuffer1);



                                                        if (lead.MText != null)
                                                        {
                                                            MText mtext_copy = (lead.MText.Clone() as MText);
                                                            mtext_copy.Contents = LLeaderText;

                                                            lead.MText = mtext_copy;

                                                        }
                                                    }
                                                    
                                                }
                                                if (lead.IsErased) ForgetLeader(AllLH);
                                                tttr.Commit();

                                            }
                                            // Saves after the transaction has been committed and
                                            // disposed, overwriting L.DwgName in the current DWG
                                            // format. The save runs whether or not any leader
                                            // changed.
                                            db34.SaveAs(L.DwgName, DwgVersion.Current);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(System.Exception ex) 
            {
                // Any exception, including a missing dictionary key, stops the remaining leaders
                // and is written to the active document's command line.
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());

            }
        }
        /// <summary>
        /// Finds the LineList entry for this cable and collects every entry with the same lsName.
        /// It then returns the handles of those entries that have a set in CabelOfLeader. When the
        /// cable is unknown or no segment has leaders, it returns null, never an empty list.
        /// Example: if segments 751, 752 and 753 share an lsName and only 752 has leaders, the
        /// result is ["752"].
        /// </summary>
        public static List<string> GetSegmentsListByLineID(ObjectId cab_id) 
        {
            List<string> SegmentsWithLeaders = new List<string>();
            // Matches by the decimal handle string, the same form used as keys in CabelOfLeader.
            var cabeltest = Globals.LineList.Find(item => item.Handle == cab_id.Handle.Value.ToString());
            if (cabeltest != null)
            {
                string LineName = cabeltest.lsName;
                List<string> LineCabels = new List<string>();
                foreach (var cabel in Globals.LineList)
                {
                    if (cabel.lsName == LineName)
                    {
                        LineCabels.Add(cabel.Handle);
                    }
                }
                SegmentsWithLeaders = new List<string>();
                foreach (var l in LineCabels)
                {
                    if (Globals.CabelOfLeader.ContainsKey(l))
                    {
                        SegmentsWithLeaders.Add(l);
                    }
                }
            }
            if (SegmentsWithLeaders.Count > 0) 
            { 
                return SegmentsWithLeaders; 
            }
            return null;
        }
        /// <summary>
        /// Works like GetSegmentsListByLineID but starts from the line name. It too returns null
        /// rather than an empty list.
        /// </summary>
        public static List<string> GetSegmentsListByLine(string LineName)
        {
            List<string> SegmentsWithLeaders = new List<string>();
            List<string> LineCabels = new List<string>();
            foreach (var cabel in Globals.LineList)
            {
                if (cabel.lsName == LineName)
                {
                    LineCabels.Add(cabel.Handle);
                }
            }
            SegmentsWithLeaders = new List<string>();
            foreach (var l in LineCabels)
            {
                if (Globals.CabelOfLeader.ContainsKey(l))
                {
                    SegmentsWithLeaders.Add(l);
                }
            }
            
            if (SegmentsWithLeaders.Count > 0)
            {
                return SegmentsWithLeaders;
            }
            return null;
        }
        /// <summary>
        /// Returns the open document whose Name equals path, ignoring case, or null.
        /// RefreshLineWithLeaders treats null as meaning the drawing must be read from disk.
        /// </summary>
        public static Document GetOpenedDocument(string path)
        {
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
            {
                if (doc.Name.Equals(path, StringComparison.OrdinalIgnoreCase))
                {
                    return doc;
                }
            }
            return null;
        }
        /// <summary>
        /// Calls RefreshLeadersOnLine for each leader attached to any segment of the named line in
        /// doc. A leader that labels several segments is refreshed once. Leaders of other drawings
        /// are skipped. Any error, such as a leader handle missing from Leaders, ends the loop and
        /// is written to the command line.
        /// </summary>
        public static void RefreshLeadersOnLineWithCrossPolygon(Document doc, Transaction tr, string LineName)
        {
            try 
            {
                List<string> LineCabels = new List<string>();
                foreach (var cabel in Globals.LineList)
                {
                    if (cabel.lsName == LineName)
                    {
                        LineCabels.Add(cabel.Handle);
                    }
                }
                if (LineCabels.Count > 0)
                {
                    List<string> SegmentsWithLeaders = new List<string>();
                    foreach (var l in LineCabels)
                    {
                        if (Globals.CabelOfLeader.ContainsKey(l))
                        {
                            SegmentsWithLeaders.Add(l);
                        }
                    }
                    if (SegmentsWithLeaders.Count > 0)
                    {
                        List<string> allAllsHandles = new List<string>();
                        foreach(string Han in SegmentsWithLeaders)
                        {
                            // Every handle in SegmentsWithLeaders was just checked with
                            // ContainsKey, so this indexer finds its set.
                            HashSet<string> AllsHandles = Globals.CabelOfLeader[Han];
                            foreach(string Han2 in AllsHandles)
                            {
                                // A linear search over the list removes duplicates, so a leader
                                // found on two segments is refreshed only once.
                                if (!allAllsHandles.Contains(Han2)) 
                                {
                                    allAllsHandles.Add(Han2);
                                }
                            }
                        }
                        if (allAllsHandles.Count > 0) 
                        {
                            foreach (string Han in allAllsHandles)
                            {
                                // The indexer throws for a handle not in Leaders, and the catch
                                // below reports it.
                                LeaderRecord L_rec = Globals.Leaders[Han];
                                if (L_rec != null)
                                {
                                    // Only leaders of this drawing are refreshed.
                                    // RefreshLeadersOnLine also returns early unless doc is the
                                    // active document.
                                    if (doc.Name == L_rec.DwgName)
                                    {
                                        RefreshLeadersOnLine(tr, doc, Han, L_rec);


                                    }
                                }
                            }
                        }
                    }


                }
            }
            catch(System.Exception ex) 
            {
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Finds the open document that owns db by reference. Returns null for a side database,
        /// such as one filled with ReadDwgFile.
        /// </summary>
        public static Document GetDoc(Database db)
        {
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
            {
                if (doc.Database == db) return doc;
            }
            return null;
        }
        /// <summary>
        /// Обновление выносных полок, если они были перемещены в границы кабеля
        /// </summary>
        public static void RefreshLeadersOnLine(Transaction tr, Document doc, string lead_han, LeaderRecord Leader)
        {
            // Does nothing for a null doc or one that is not the active document, because the
            // selection below runs in the editor.
            if (doc == null) return;
            if (doc != Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument) return;
            ObjectId Lid = BaseUtils.GetObjectIDByHandle(doc.Database, lead_han);
            if (Lid.IsErased) return;
            MLeader ml = tr.GetObject(Lid, OpenMode.ForWrite) as MLeader;
            // Uses the stored AttachmentPoint, not the leader's current vertex, and this method
            // never changes AttachmentPoint.
            Point3d Lpoint = Leader.AttachmentPoint;
            StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            double scale = param.Scale;
            short GripSize = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PICKBOX");
            double GripRad = (GripSize * scale) / 16;
            Vector3d offset = new Vector3d(GripRad / 2, GripRad / 2, 0);
            Point3d origin = Point3d.Origin.TransformBy(Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
            Vector3d vec2 = Point3d.Origin.GetVectorTo(origin);
            string LeaderText = string.Empty;
            List<string> CableLines = new List<string>();
            Point3dCollection points = new Point3dCollection();
            // The polygon is built in UCS coordinates: the WCS point is moved into the current UCS
            // before the square is formed around it.
            Point3d Point1 = Lpoint.TransformBy(doc.Editor.CurrentUserCoordinateSystem.Inverse());
            // Square of side 2·GripRad centred on the point, twice the size of the window used in
            // RefreshAfterMovingLeader. Example: GripRad 50 gives corners at ±50. Z is set to 0
            // and the point is converted to the current UCS, as the selection expects.
            Point3d Point2 = new Point3d(Point1.X - GripRad, Point1.Y + GripRad, 0);
            Point3d Point3 = new Point3d(Point1.X - GripRad, Point1.Y - GripRad, 0);
            Point3d Point4 = new Point3d(Point1.X + GripRad, Point1.Y - GripRad, 0);
            Point3d Point5 = new Point3d(Point1.X + GripRad, Point1.Y + GripRad, 0);
            points.Add(Point2);
            points.Add(Point3);
            points.Add(Point4);
            points.Add(Point5);

            // A crossing polygon selects cables that pass through the square as well as those
            // inside it.
            PromptSelectionResult sel_result = doc.Editor.SelectCrossingPolygon(points);
            if (sel_result.Value != null)
            {
                if (sel_result.Status == PromptStatus.OK || sel_result.Value.Count > 0)
                {
                    ObjectId[] objids = sel_result.Value.GetObjectIds();
                    List<StructCabel> Lcabs = BaseUtils.GetCabelsInfo(tr, objids);
                    if (Lcabs.Count > 0 && Leader.LeaderType != null)
                    {

                        // Leaders of type KeyLeaderNumCable list lsname; every other type lists
                        // Brand, in the order GetCabelsInfo returns the records.
                        bool LeaderTypes = Leader.LeaderType.Equals(Globals.KeyLeaderNumCable) ? true : false;
                        string newText = string.Empty;
                        string newText2 = string.Empty;
                        foreach (StructCabel cab1 in Lcabs)
                        {

                            if (LeaderTypes)
                            {
                                newText += cab1.lsname + "\n";
                                newText2 += cab1.lsname + "&" + cab1.ID.Handle.Value.ToString() + "!";
                            }
                            else
                            {
                                newText += cab1.Brand + "\n";
                                newText2 += cab1.Brand + "&" + cab1.ID.Handle.Value.ToString() + "!";
                            }

                        }
                        LeaderText = newText;
                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1, Leader.LeaderType),
                            new TypedValue(2, newText)
                            ,
                            new TypedValue(3, newText2)
                        };
                        // Добавление произвольного значения в ResultBuffer
                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                        foreach (TypedValue txtvalue in LtypedValues1)
                        {
                            Lresultbuffer1.Add(txtvalue);
                        }
                        // Written only when cable records were found, using the code 1, 2, 3
                        // layout of RefreshAfterMovingLeader.
                        BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);
                    }
                    if (ml.MText != null)
                    {
                        MText mtext_copy = (ml.MText.Clone() as MText);
                        // Text made only of line breaks, as well as empty text, is shown as
                        // "Пусто".
                        mtext_copy.Contents = !string.IsNullOrWhiteSpace(LeaderText) ? LeaderText : "Пусто";

                        ml.MText = mtext_copy;

                    }
                    // No cable text: the xrecord gets "Пусто" in codes 2 and 3.
                    if (LeaderText == "")
                    {
                        List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1, Leader.LeaderType),
                            new TypedValue(2, "Пусто")
                            ,
                            new TypedValue(3, "Пусто")
                        };
                        // Добавление произвольного значения в ResultBuffer
                        ResultBuffer Lresultbuffer1 = new ResultBuffer();
                        foreach (TypedValue txtvalue in LtypedValues1)
                        {
                            Lresultbuffer1.Add(txtvalue);
                        }
                        BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);
                    }
                    foreach (StructCabel StCab in Lcabs)
                    {
                        // Handles of every returned cable, in selection order, become the leader's
                        // cable list.
                        CableLines.Add(StCab.ID.Handle.Value.ToString());

                    }
                }
            }
            else
            {
                // Nothing selected: the MText shows "Пусто" and the leader ends up with no cables.
                if (ml.MText != null)
                {
                    MText mtext_copy = (ml.MText.Clone() as MText);
                    mtext_copy.Contents = !string.IsNullOrWhiteSpace(LeaderText) ? LeaderText : "Пусто";
                    ml.MText = mtext_copy;

                }

                if (LeaderText == "")
                {
                    List<TypedValue> LtypedValues1 = new List<TypedValue>
                    {
                        new TypedValue(1,Leader.LeaderType),
                        new TypedValue(2,"Пусто")
                        ,
                        new TypedValue(3,"Пусто")
                    };
                    // Добавление произвольного значения в ResultBuffer
                    ResultBuffer Lresultbuffer1 = new ResultBuffer();
                    foreach (TypedValue txtvalue in LtypedValues1)
                    {
                        Lresultbuffer1.Add(txtvalue);
                    }
                    BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);
                }
            }
            // The record takes the found cables. An empty selection leaves LeaderText empty and
            // the cable list empty.
            Leader.LeaderText = LeaderText;
            Leader.LinesHandlesValues = CableLines;
            // Links are only added here. This leader stays in the sets of cables it no longer
            // touches, so those earlier entries remain in CabelOfLeader.
            foreach (string str in CableLines)
            {
                if (Globals.CabelOfLeader.ContainsKey(str))
                {
                    HashSet<string> ValuesList = Globals.CabelOfLeader[str];
                    if (!ValuesList.Contains(lead_han))
                    {
                        ValuesList.Add(lead_han);
                    }
                }
                else
                {
                    Globals.CabelOfLeader.Add(str, new HashSet<string> { lead_han });
                }
            }
        }
        /// <summary>
        /// Runs the same selection-based relabel as RefreshLeadersOnLine for every leader recorded
        /// for doc. The body is inlined here, without the active-document check. Erased leaders are
        /// skipped, and the scale and PICKBOX are read again for each leader. Because the loop runs
        /// directly over Leaders.Values, the body must not add or remove entries in Leaders.
        /// </summary>
        public static void RefreshAllLeadersOnDwg(Document doc, Transaction tr)
        {
            foreach (LeaderRecord Leader in Globals.Leaders.Values)
            {
                if (Leader.DwgName == doc.Name)
                {
                    // The handle comes from the record itself, not from the dictionary key.
                    string lead_han = Leader.LeaderHandleValue;
                    ObjectId Lid = BaseUtils.GetObjectIDByHandle(doc.Database, lead_han);
                    if (Lid.IsErased) continue;
                    MLeader ml = tr.GetObject(Lid, OpenMode.ForWrite) as MLeader;
                    Point3d Lpoint = Leader.AttachmentPoint;
                    StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                    double scale = param.Scale;
                    short GripSize = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PICKBOX");
                    double GripRad = (GripSize * scale) / 16;
                    Vector3d offset = new Vector3d(GripRad / 2, GripRad / 2, 0);
                    Point3d origin = Point3d.Origin.TransformBy(Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
                    Vector3d vec2 = Point3d.Origin.GetVectorTo(origin);
                    string LeaderText = string.Empty;
                    List<string> CableLines = new List<string>();

                    Point3dCollection points = new Point3dCollection();
                    // As in RefreshLeadersOnLine, the square has side 2·GripRad around the stored
                    // attachment point, taken into the current UCS.
                    Point3d Point1 = Lpoint.TransformBy(doc.Editor.CurrentUserCoordinateSystem.Inverse());
                    Point3d Point2 = new Point3d(Point1.X - GripRad, Point1.Y + GripRad, 0);
                    Point3d Point3 = new Point3d(Point1.X - GripRad, Point1.Y - GripRad, 0);
                    Point3d Point4 = new Point3d(Point1.X + GripRad, Point1.Y - GripRad, 0);
                    Point3d Point5 = new Point3d(Point1.X + GripRad, Point1.Y + GripRad, 0);
                    points.Add(Point2);
                    points.Add(Point3);
                    points.Add(Point4);
                    points.Add(Point5);

                    PromptSelectionResult sel_result = doc.Editor.SelectCrossingPolygon(points);
                    if (sel_result.Value != null)
                    {
                        if (sel_result.Status == PromptStatus.OK || sel_result.Value.Count > 0)
                        {
                            ObjectId[] objids = sel_result.Value.GetObjectIds();
                            List<StructCabel> Lcabs = BaseUtils.GetCabelsInfo(tr, objids);
                            if (Lcabs.Count > 0 && Leader.LeaderType != null)
                            {
                                // Type rule: lsname for KeyLeaderNumCable, Brand for every other
                                // type.
                                bool LeaderTypes = Leader.LeaderType.Equals(Globals.KeyLeaderNumCable) ? true : false;
                                string newText = string.Empty;
                                string newText2 = string.Empty;

                                foreach (StructCabel cab1 in Lcabs)
                                {
                                    if (LeaderTypes)
                                    {
                                        newText += cab1.lsname + "\n";
                                        newText2 += cab1.lsname + "&" + cab1.ID.Handle.Value.ToString() + "!";
                                    }
                                    else
                                    {
                                        newText += cab1.Brand + "\n";
                                        newText2 += cab1.Brand + "&" + cab1.ID.Handle.Value.ToString() + "!";
                                    }
                                }
                                LeaderText = newText;
                                List<TypedValue> LtypedValues1 = new List<TypedValue>
                    {
                        new TypedValue(1, Leader.LeaderType),
                        new TypedValue(2, newText)
                        ,
                        new TypedValue(3, newText2)
                    };
                                // Добавление произвольного значения в ResultBuffer
                                ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                foreach (TypedValue txtvalue in LtypedValues1)
                                {
                                    Lresultbuffer1.Add(txtvalue);
                                }
                                BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);

                            }
                            if (ml.MText != null)
                            {
                                MText mtext_copy = (ml.MText.Clone() as MText);
                                // Empty or whitespace-only text is shown as "Пусто".
                                mtext_copy.Contents = !string.IsNullOrWhiteSpace(LeaderText) ? LeaderText : "Пусто";
                                ml.MText = mtext_copy;
                            }
                            // No cable text: "Пусто" goes into codes 2 and 3 of the xrecord.
                            if (LeaderText == "")
                            {
                                List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                        new TypedValue(1,Leader.LeaderType),
                        new TypedValue(2,"Пусто")
                        ,
                        new TypedValue(3,"Пусто")
                        }
                        ;
                                // Добавление произвольного значения в ResultBuffer
                                ResultBuffer Lresultbuffer1 = new ResultBuffer();
                                foreach (TypedValue txtvalue in LtypedValues1)
                                {
                                    Lresultbuffer1.Add(txtvalue);
                                }
                                BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);
                            }
                            foreach (StructCabel StCab in Lcabs)
                            {
                                CableLines.Add(StCab.ID.Handle.Value.ToString());

                            }
                        }
                    }
                    else
                    {
                        // Nothing selected: the MText shows "Пусто" and the cable list stays
                        // empty.
                        if (ml.MText != null)
                        {
                            MText mtext_copy = (ml.MText.Clone() as MText);
                            mtext_copy.Contents = !string.IsNullOrWhiteSpace(LeaderText) ? LeaderText : "Пусто";
                            ml.MText = mtext_copy;
                        }

                        if (LeaderText == "")
                        {
                            List<TypedValue> LtypedValues1 = new List<TypedValue>
                        {
                            new TypedValue(1,Leader.LeaderType),
                            new TypedValue(2,"Пусто")
                            ,
                            new TypedValue(3,"Пусто")
                        };
                            // Добавление произвольного значения в ResultBuffer
                            ResultBuffer Lresultbuffer1 = new ResultBuffer();
                            foreach (TypedValue txtvalue in LtypedValues1)
                            {
                                Lresultbuffer1.Add(txtvalue);
                            }
                            BaseUtils.SetXrecordByID(tr, ml.ObjectId, Leader.LeaderType, Lresultbuffer1);
                        }
                    }
                    // As in RefreshLeadersOnLine, links are only added and AttachmentPoint is left
                    // as stored.
                    Leader.LeaderText = LeaderText;
                    Leader.LinesHandlesValues = CableLines;
                    foreach (string str in CableLines)
                    {
                        if (Globals.CabelOfLeader.ContainsKey(str))
                        {
                            HashSet<string> ValuesList = Globals.CabelOfLeader[str];
                            if (!ValuesList.Contains(lead_han))
                            {
                                ValuesList.Add(lead_han);
                            }
                        }
                        else
                        {
                            Globals.CabelOfLeader.Add(str, new HashSet<string> { lead_han });
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Scans model space once and returns each cable line's record together with its extents,
        /// grown by GripRad on every side, keyed by decimal handle string. A cable is a Line whose
        /// extension dictionary holds the KeyCabel entry. Entities without an extension dictionary,
        /// objects of other classes and lines whose extents cannot be computed are skipped.
        /// Example: with GripRad 18.75, a line from (0,0) to (100,0) gets extents from
        /// (-18.75,-18.75) to (118.75,18.75).
        /// </summary>
        public static Dictionary<string, CABELDATA> BuildCableExtents(Transaction tr,Database db)
        {
            Dictionary<string, CABELDATA> exts = new Dictionary<string, CABELDATA>();
            Dictionary<string, Extents3d> exts2 = new Dictionary<string, Extents3d>();

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // Opened for read only; nothing in model space is changed.
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

            // The scale is looked up by the drawing's file name alone, without its folder.
            StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(db.Filename));
            double scale = param.Scale;
            short GripSize = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PICKBOX");
            double GripRad = (GripSize * scale) / 16;
            // The full GripRad is used here, not the half used for the selection windows.
            Vector3d offset = new Vector3d(GripRad, GripRad, 0);

            foreach (ObjectId id in btr) 
            {
                DBObject ob = tr.GetObject(id,
                                            OpenMode.ForRead);
                if (ob != null)
                {
                    Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)ob;
                    ObjectId dictID = ob.ExtensionDictionary;

                    if (dictID != ObjectId.Null)
                    {
                        DBDictionary dict = (DBDictionary)tr.GetObject(dictID, OpenMode.ForRead);
                        // Both conditions must hold: the object's class is Line, and its extension
                        // dictionary contains KeyCabel.
                        if (id.ObjectClass == RXObject.GetClass(typeof(Line)) && dict.Contains(KeyCabel))
                        {
                            Extents3d entExt;
                            try
                            {
                                entExt = new Extents3d(ent.GeometricExtents.MinPoint - offset,
                        ent.GeometricExtents.MaxPoint + offset);
                            }
                            catch 
                            {
                                // If GeometricExtents throws, that line is left out of the result
                                // instead of ending the scan.
                                continue;
                            }

                            
                            ObjectId[] objids = { id };
                            List<StructCabel> Lcabs = BaseUtils.GetCabelsInfo(tr, objids);
                            if (Lcabs != null)
                            {
                                // Only the first record is kept, and a handle already in the map
                                // is not replaced.
                                StructCabel Lcabel = Lcabs[0];
                                string Handle1 = id.Handle.Value.ToString();
                                if (!exts.ContainsKey(Handle1))
                                {
                                    exts.Add(Handle1, new CABELDATA(Lcabel, entExt));
                                }
                                if (!exts2.ContainsKey(Handle1)) 
                                { 
                                    exts2.Add(Handle1, entExt); 
                                
                                }

                            }


                        }
                    }

                }
            }
            return exts;
        }


        
        /// <summary>
        /// Tests whether two axis-aligned boxes overlap in XY; Z is ignored. Because the tests are
        /// strict, boxes that only touch on an edge count as overlapping. Example: if a spans X
        /// 0..5 and b spans X 5..9, neither 0 &gt; 9 nor 5 &lt; 5 holds, so with Y overlapping the
        /// result is true.
        /// </summary>
        public static bool IsOverlaping(Extents3d a, Extents3d b)
        {
            // Проверка пересечения по X, Y

            if (a.MinPoint.X > b.MaxPoint.X || a.MaxPoint.X < b.MinPoint.X ||
                a.MinPoint.Y > b.MaxPoint.Y || a.MaxPoint.Y < b.MinPoint.Y)
                return false;
           
            return true;
        }
        /// <summary>
        /// Drops a leader from Leaders and from every cable's set in CabelOfLeader.
        /// </summary>
        private static void ForgetLeader(string leaderHandle)
        {
            Globals.Leaders.Remove(leaderHandle);
            // Sets that become empty stay in the map.
            foreach (HashSet<string> leaderSet in Globals.CabelOfLeader.Values)
            {
                leaderSet.Remove(leaderHandle);
            }
        }
        /// <summary>
        /// Tests in XY whether segment a–b passes through the square of half-size half around center.
        /// </summary>
        private static bool SegmentCrossesBox(Point3d a, Point3d b, Point3d center, double half)
        {
            // Clips the segment a + t(b − a), with t in [0,1], against the four box sides
            // (Liang–Barsky). t0 and t1 narrow to the part of the segment inside the box, and an
            // empty range means the segment misses it.
            double t0 = 0.0, t1 = 1.0;
            double[] p = { a.X - b.X, b.X - a.X, a.Y - b.Y, b.Y - a.Y };
            // p[i] and q[i] belong to the left, right, bottom and top sides in that order. The
            // point at parameter t is on the inner side of side i when p[i]·t ≤ q[i].
            double[] q = { a.X - (center.X - half), center.X + half - a.X, a.Y - (center.Y - half), center.Y + half - a.Y };
            for (int i = 0; i < 4; i++)
            {
                // A zero p[i] means the segment runs parallel to that side. It then misses the box
                // only if it lies outside that side, which shows as a negative q[i].
                if (p[i] == 0.0)
                {
                    if (q[i] < 0.0) return false;
                }
                else
                {
                    double t = q[i] / p[i];
                    // A negative p[i] marks where the segment enters across that side and raises
                    // t0; a positive one marks where it leaves and lowers t1.
                    if (p[i] < 0.0) t0 = Math.Max(t0, t); else t1 = Math.Min(t1, t);
                    if (t0 > t1) return false;
                }
            }
            // Example: a=(0,−10), b=(0,10), center (5,0), half 2. Here p[0] is 0 and q[0] = 0 − 3
            // = −3, so the vertical segment at X 0 misses the box spanning X 3..7 and the result
            // is false. With center (1,0) instead, q[0] = 1 passes and the Y sides give t0 = 0.4
            // and t1 = 0.6, so the result is true.
            return true;
        }
        /// <summary>
        /// Обновление выносных полок, если они были перемещены в границы кабеля
        /// </summary>
        public static void RefreshAllLeadersFast(Document doc, Transaction tr)
        {
            // Relabels every leader of doc from its current vertex without any editor selection:
            // cable extents are built once, then each leader's box is tested against them.
            Database db = doc.Database;
            StructDwgParam param = XmlUtils.GetDwgParams(Path.GetFileName(db.Filename));
            double scale = param.Scale;
            short GripSize = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PICKBOX");
            double GripRad = (GripSize * scale) / 16;
            Vector3d offset = new Vector3d(GripRad, GripRad, 0);

            // The cableExtents property is read once, because each read rescans the model space of
            // the active drawing. Every leader then shares that one scan.
            var exts = cableExtents;
            // Takes a ToList snapshot of this drawing's leaders before the loop starts.
            var leaders = Globals.Leaders.Where(x => x.Value.DwgName == doc.Name).ToList();
            // 5️ Перебор выносок
            foreach (var kvp in leaders)
            {
                string leaderHandle = kvp.Key;
                LeaderRecord leader = kvp.Value;

                ObjectId leaderId = GetObjectIDByHandle(db, leaderHandle);
                // A leader whose handle no longer resolves, or whose object is erased, keeps its
                // record and links unchanged.
                if (leaderId.IsNull || leaderId.IsErased)
                    continue;

                MLeader ml = tr.GetObject(leaderId, OpenMode.ForWrite) as MLeader;
                if (ml == null) continue;

                // Unlike RefreshLeadersOnLine, this uses the leader's current vertex and stores it
                // as AttachmentPoint at the end.
                Point3d point = ml.GetFirstVertex(0);
                // Query box of ±GripRad around the current vertex; with cable boxes also grown by
                // GripRad, a cable up to 2·GripRad from the vertex along each axis matches.
                // A box match is then confirmed against the line itself, so diagonal lines far
                // off the vertex do not match.
                Extents3d queryExt = new Extents3d(point - offset, point + offset);

                // 4️ Поиск кабелей, пересекающихся с выноской
                var attachedCables = new List<StructCabel>();
                var attachedHandles = new List<string>();

                foreach (var cabelEntry in exts)
                {
                    // This first pass only compares boxes, so it can admit cables that run
                    // diagonally past the vertex; the segment test below filters those out.
                    if (IsOverlaping(cabelEntry.Value.extents, queryExt))
                    {
                        StructCabel cabel = cabelEntry.Value.cabelRecord;
                        Line cabLine = tr.GetObject(cabel.ID, OpenMode.ForRead) as Line;
                        // The box half-size here is 2·GripRad. When the object is not a Line,
                        // cabLine is null and the match by extents alone is kept.
                        if (cabLine != null && !SegmentCrossesBox(cabLine.StartPoint, cabLine.EndPoint, point, 2 * GripRad))
                            continue;
                        attachedCables.Add(cabel);
                        attachedHandles.Add(cabelEntry.Key);
                    }
                }

                // 5️ Обновление текста выноски
                string newText = "";
                string newText2 = "";
                if (attachedCables.Count > 0 && leader.LeaderType != null)
                {
                    // Same type rule as the other methods: lsname for KeyLeaderNumCable, Brand
                    // otherwise.
                    bool leaderNumCable = leader.LeaderType == Globals.KeyLeaderNumCable;
                    foreach (var cab in attachedCables)
                    {
                        string textValue = leaderNumCable ? cab.lsname : cab.Brand;
                        newText += textValue + "\n";
                        newText2 += textValue + "&" + cab.ID.Handle.Value.ToString() + "!";
                    }
                }

                // Also replaces text made only of line breaks, as when every attached cable has
                // empty text; newText2 keeps its pairs in that case.
                if (string.IsNullOrWhiteSpace(newText))
                    newText = "Пусто";

                if (ml.MText != null)
                {
                    MText mtext_copy = (ml.MText.Clone() as MText);
                    mtext_copy.Contents = newText;
                    ml.MText = mtext_copy;
                }

                // Written for every leader, whether or not cables were found. Code 3 gets "Пусто"
                // only when no cable was attached.
                ResultBuffer rb = new ResultBuffer(
                                        new TypedValue(1, leader.LeaderType),
                                        new TypedValue(2, newText),
                                        new TypedValue(3, string.IsNullOrEmpty(newText2) ? "Пусто" : newText2)
                                    );

                BaseUtils.SetXrecordByID(tr, ml.ObjectId, leader.LeaderType, rb);
                // Old links come from the record's stored cable list. They must be removed before
                // the new ones are added, otherwise a cable the leader still touches would lose it
                // again. Unlike ForgetLeader, this drops sets that become empty.
                var line = leader.LinesHandlesValues ?? new List<string>();
                foreach (var item in line)
                {
                    if (Globals.CabelOfLeader.ContainsKey(item))
                    {
                        Globals.CabelOfLeader[item].Remove(leaderHandle);
                        if (Globals.CabelOfLeader[item].Count==0) 
                        { 
                            Globals.CabelOfLeader.Remove(item); 
                        }
                    }
                }
                // 6️ Обновление связей кабель→выноска
                foreach (string handle in attachedHandles)
                {
                    // HashSet.Add ignores a leader already in the set, and a cable with no set
                    // gets a new one.
                    if (Globals.CabelOfLeader.ContainsKey(handle))
                        Globals.CabelOfLeader[handle].Add(leaderHandle);
                    else
                        Globals.CabelOfLeader[handle] = new HashSet<string> { leaderHandle };
                }

                // 7️ Сохраняем обратно в структуры
                leader.LeaderText = newText;
                // Storing the current vertex means RefreshAfterMovingLeader sees this leader as
                // unmoved until it moves again.
                leader.AttachmentPoint = point;
                leader.LinesHandlesValues = attachedHandles;
            }
        }


        /// <summary>
        /// Extents of the cables of the active drawing (see BuildCableExtents), read in the
        /// transaction the caller has open on it.
        /// </summary>
        private static Dictionary<string, CABELDATA> cableExtents
        {
            get
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                // Uses the top transaction of the active database, so a transaction must already
                // be open there. Nothing is cached, so each read builds the extents again.
                return BuildCableExtents(db.TransactionManager.TopTransaction, db);
            }
        }
    }

}
