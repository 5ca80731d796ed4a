/*
 * Keeps the shared record lists in Globals (line, UGO, unit, riser, break and container records)
 * in step with the drawing when an object is edited or a riser or break node is removed. The
 * delete handlers find the segments meeting at the removed node. For each distinct line name they
 * either release the line from its main UGO through DeleteMainUgo or split it through
 * BreakSegmentsNoAddress. The helpers rename LineList records, re-point UGO ports and refresh
 * units, risers and breaks standing on affected points. Renamed line records and changed unit and
 * riser lists are flagged IsChanged, and the delete and split routines end by passing the line,
 * UGO, unit, riser and break lists to BaseUtils.UpdateDwg inside the caller's transaction, so list
 * edits must come before that call.
 */
using System.Collections.Generic;
using System.Xml;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.IO;
using Autodesk.AutoCAD.Colors;
using System.Drawing;
using Autodesk.AutoCAD.BoundaryRepresentation;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// Re-syncs the Globals record that shares an object's handle with the object's current
        /// state in the drawing. Only objects carrying an extension dictionary are handled, and
        /// only two kinds: a BlockReference is matched in UgoList and a Line in LineList. Any other
        /// object, or one with no matching record, is left as is. Attribute and xrecord edits go
        /// through tr, so they take effect only when the caller commits.
        /// </summary>
        public static void ModifyUndosObjectOnDrawing(Document doc, Transaction tr, ObjectId id)
        {
            // The id must be live and belong to a database before it is opened, so GetObject is
            // asked only for objects that still exist.
            if (id.Database != null && !id.IsErased && id.IsValid)
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj != null)
                {
                    ObjectId extDictId = obj.ExtensionDictionary;
                    // Objects without an extension dictionary are skipped entirely, even when a
                    // record with their handle exists in a list.
                    if (extDictId != ObjectId.Null)
                    {
                        // Drawing parameters are looked up by the bare file name, without its
                        // folder; the scale is passed on only to LinkUgoOnPosition.
                        StructDwgParam par = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                        double scale = par.Scale;
                        if (obj is BlockReference)
                        {
                            // Records store handles as text, so the ObjectId's handle is converted
                            // to its string form for the comparison; Find returns the first match
                            // or null.
                            UgoRecord ugoRec = Globals.UgoList.Find(delegate (UgoRecord Item)
                            {
                                return Item.Handle == Convert.ToString(id.Handle);
                            });
                            if(ugoRec != null)
                            {
                                bool isPositionChanged = false;
                                Point3d old_position = new Point3d();
                                if (ugoRec != null)
                                {
                                    // old_position keeps the stored value so it can be handed to
                                    // LinkUgoOnPosition after the record takes the block's actual
                                    // position.
                                    if (ugoRec.Position != ((obj as BlockReference).Position))
                                    {
                                        old_position = ugoRec.Position;
                                        ugoRec.Position = (obj as BlockReference).Position; // Если позиция юго на чертеже не совпадает с позицией в списке юго - меняем на фактическую позицию
                                        isPositionChanged = true;
                                    }
                                }
                                // Every attribute of the block is reset to rotation 0, so its text
                                // stays at zero angle whatever the block's own rotation.
                                foreach (ObjectId attId in (obj as BlockReference).AttributeCollection)
                                {
                                    AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                    if (attRef != null)
                                    {
                                        // The attribute was opened ForRead, and AutoCAD refuses
                                        // property changes on a read-only object, so it is
                                        // upgraded before Rotation is set.
                                        attRef.UpgradeOpen();
                                        attRef.Rotation = 0;
                                        double y_dlt = 0;
                                        if ((obj as BlockReference).Bounds != null)
                                        {
                                            Extents3d blockBounds = (obj as BlockReference).Bounds.Value;
                                            y_dlt = (blockBounds.MaxPoint.X - blockBounds.MinPoint.X) / 2;
                                        }
                                    }
                                }
                                DBDictionary dic = (DBDictionary)tr.GetObject(extDictId, OpenMode.ForRead);
                                // The KeyUGO xrecord is written back from the record's XmlContent
                                // only when missing; an existing entry is never overwritten here.
                                // LoadXml throws on content that is not well-formed XML, which
                                // would end the method before the position is relinked.
                                if (!dic.Contains(Globals.KeyUGO))
                                {
                                    XmlDocument xmlUGO = new XmlDocument();
                                    xmlUGO.LoadXml(ugoRec.XmlContent);
                                    ResultBuffer rb1 = new ResultBuffer(new TypedValue((int)DxfCode.Text, xmlUGO.OuterXml));
                                    BaseUtils.SetXrecordByObject(tr, obj, Globals.KeyUGO, rb1);
                                }

                                if (ugoRec != null & isPositionChanged)
                                {
                                    // Relinking runs last, after the block's xrecord is in place,
                                    // and only when the position actually moved.
                                    LinkUgoOnPosition(doc, ugoRec.Handle, scale, old_position);
                                }
                            }
                        }
                        else if(obj is Line)
                        {
                            // Same handle-text lookup as for blocks, here against the line
                            // records.
                            CabelRecord cabRec = Globals.LineList.Find(delegate (CabelRecord Item)
                            {
                                return Item.Handle == Convert.ToString(id.Handle);
                            });
                            if (cabRec != null)
                            {
                                if (cabRec != null)
                                {
                                    // Nothing happens for a line whose endpoints match its record;
                                    // unlike the block branch, the xrecord is restored only when
                                    // one of the endpoints moved.
                                    if (cabRec.StartPoint != (obj as Line).StartPoint || cabRec.EndPoint != (obj as Line).EndPoint)
                                    {
                                        cabRec.StartPoint = (obj as Line).StartPoint;
                                        cabRec.EndPoint = (obj as Line).EndPoint;
                                        DBDictionary dic = (DBDictionary)tr.GetObject(extDictId, OpenMode.ForRead);

                                        // The KeyCabel xrecord is rebuilt from the record's
                                        // XmlContent only when the dictionary lacks it.
                                        if (!dic.Contains(Globals.KeyCabel))
                                        {
                                            XmlDocument xmlLINE = new XmlDocument();
                                            xmlLINE.LoadXml(cabRec.XmlContent);
                                            ResultBuffer rb1 = new ResultBuffer(new TypedValue((int)DxfCode.Text, xmlLINE.OuterXml));
                                            BaseUtils.SetXrecordByObject(tr, obj, Globals.KeyCabel, rb1);
                                        }
                                        // Once the record and xrecord are updated, the line is
                                        // handed to BaseUtils.MoveObjectDown.
                                        BaseUtils.MoveObjectDown(tr, obj as Line);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates links after a riser record is removed: segments ending exactly at the riser's
        /// position are grouped by line name, and each name is handled once. A name for which
        /// LineUtils.IsLineFromMain holds is released through DeleteMainUgo when FindMainUGO_New
        /// finds no main UGO for it. Any other name is split at the riser by
        /// BreakSegmentsNoAddress, but only if another riser with the same RiserName still has a
        /// line of that name and type attached. All lists are written through UpdateDwg at the end.
        /// </summary>
        public static void DeleteRiserLinks(Document doc, Transaction tr, XmlDocument docxml, RiserRecord DeletedRiser)
        {
            StructDwgParam par = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            double scale = par.Scale;
            List<string> OldLineNames = new List<string>();
            foreach(RiserRecord Item in Globals.RiserList)
            {
                if(Item.RiserName == DeletedRiser.RiserName && Item.Handle != DeletedRiser.Handle)
                {
                    foreach(CabelRecord Line in Globals.LineList)
                    {
                        if(Line.StartPoint == Item.Position || Line.EndPoint == Item.Position)
                        {
                            if (Line.DwgID == Item.DwgID && Line.lsName != "" && OldLineNames.IndexOf(Line.lsName) < 0)
                            {
                                OldLineNames.Add(Line.lsName);
                            }
                        }
                    }
                }
            }
            string FileNamesIn = "";
            foreach(string LineName in OldLineNames)
            {
                if(FileNamesIn == "")
                {
                    FileNamesIn = FileNamesIn + LineName;
                }
                else
                {
                    FileNamesIn = FileNamesIn + ";" + LineName;
                }
            }
            // The deleted riser's own line lists are refreshed before the surrounding segments are
            // searched.
            RiserUtils.UpdateRiserLines(DeletedRiser);

            string DwgID = BaseUtils.GetDwgID(doc.Name);
            // From here OldLineNames serves as the set of line names already handled at the riser.
            OldLineNames.Clear();
            // Both ends of the search are the riser position and the type and name filters are
            // empty; the loop then keeps only segments having an endpoint exactly at that point.
            List<CabelRecord> Segments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, DeletedRiser.Position, DeletedRiser.Position, "", "");
            List<CabelRecord> SegmentOfNode = new List<CabelRecord>();
            foreach (CabelRecord Cabel in Segments)
            {
                if (Cabel.StartPoint == DeletedRiser.Position || Cabel.EndPoint == DeletedRiser.Position)
                {
                    SegmentOfNode.Add(Cabel);
                }
            }

            foreach (CabelRecord Seg in SegmentOfNode)
            {
                // Each line name is processed once: if two segments of line K meet at the riser,
                // the first one triggers the handling for K and the second is skipped. An empty
                // name is also handled once like any other.
                if(OldLineNames.IndexOf(Seg.lsName) < 0)
                {
                    OldLineNames.Add(Seg.lsName);
                    string OldLsName = Seg.lsName;
                    string LineType = Seg.type;
                    // The replacement name is the acronym for the line type followed by a number
                    // from LineUtils.GetUniqueLineNumber, and is built for each distinct name
                    // before a branch is chosen.
                    string NEW_LINE_NAME = XmlUtils.GetAcronymByLineType(LineType) + LineUtils.GetUniqueLineNumber(LineType, null);
                    StructLineName ParsingStruct = LineUtils.DecodeLineName(OldLsName);
                    if (LineUtils.IsLineFromMain(OldLsName))
                    {

                        // The main UGO is searched over the points of every segment found at the
                        // riser, not just those of this line.
                        List<StructPoints> Points = BaseUtils.GetPointsOfLines(Segments);
                        List<UgoRecord> Ugos = BaseUtils.GetListUgo(Points);
                        UgoRecord ugo = BaseUtils.FindMainUGO_New(LineType, Seg.Path, Points, Ugos);
                        if (ugo == null)
                        {
                            // The empty handle makes DeleteMainUgo clear ParentHandle and
                            // ParentLine on the UGOs it finds along the line.
                            DeleteMainUgo(doc, tr, "", DeletedRiser.Position, LineType, OldLsName, NEW_LINE_NAME);
                        }
                    }
                    else
                    {   
                        bool IsExistsAnotherCon = false;
                        // Looks for another riser with the same name whose attached line has this
                        // name and type in the same drawing; only with such a match is the line
                        // split at the deleted riser under the new name, otherwise nothing is done
                        // for this name.
                        foreach (RiserRecord Item in Globals.RiserList)
                        {
                            if (Item.RiserName == DeletedRiser.RiserName && Item.Handle != DeletedRiser.Handle)
                            {
                                foreach (CabelRecord Line in Globals.LineList)
                                {
                                    if (Line.StartPoint == Item.Position || Line.EndPoint == Item.Position)
                                    {
                                        if (Line.DwgID == Item.DwgID && Line.lsName != "" && Line.lsName == OldLsName && Line.type == LineType)
                                        {
                                            IsExistsAnotherCon = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // The inner break leaves only the LineList loop; this second check
                            // stops the RiserList loop once a match is found.
                            if (IsExistsAnotherCon)
                            {
                                break;
                            }
                        }

                        if (IsExistsAnotherCon)
                        {
                            BreakSegmentsNoAddress(doc, tr, DeletedRiser.Position, DeletedRiser.Position, LineType, OldLsName, NEW_LINE_NAME);
                        }
                    }
                }
            }
            // Runs even when no branch changed anything.
            BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                        
        }

        /// <summary>
        /// Same procedure as DeleteRiserLinks, applied to a removed break. Segments ending at the
        /// break's position are grouped by line name, and main-derived names are released through
        /// DeleteMainUgo when no main UGO remains. Other names are split by BreakSegmentsNoAddress
        /// only when another break with the same BreakName still carries a line of that name and
        /// type. Unlike the riser version, nothing is refreshed on the deleted record before the
        /// search.
        /// </summary>
        public static void DeleteBreakLinks(Document doc, Transaction tr, XmlDocument docxml, BreakRecord DeletedBreak)
        {
            StructDwgParam par = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            double scale = par.Scale;
            List<string> OldLineNames = new List<string>();
            string DwgID = BaseUtils.GetDwgID(doc.Name);
            OldLineNames.Clear();
            List<CabelRecord> Segments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, DeletedBreak.Position, DeletedBreak.Position, "", "");
            List<CabelRecord> SegmentOfNode = new List<CabelRecord>();
            foreach (CabelRecord Cabel in Segments)
            {
                if (Cabel.StartPoint == DeletedBreak.Position || Cabel.EndPoint == DeletedBreak.Position)
                {
                    SegmentOfNode.Add(Cabel);
                }
            }

            foreach (CabelRecord Seg in SegmentOfNode)
            {
                if (OldLineNames.IndexOf(Seg.lsName) < 0)
                {
                    OldLineNames.Add(Seg.lsName);
                    string OldLsName = Seg.lsName;
                    string LineType = Seg.type;
                    string NEW_LINE_NAME = XmlUtils.GetAcronymByLineType(LineType) + LineUtils.GetUniqueLineNumber(LineType, null);
                    StructLineName ParsingStruct = LineUtils.DecodeLineName(OldLsName);
                    if (LineUtils.IsLineFromMain(OldLsName))
                    {
                        
                        List<StructPoints> Points = BaseUtils.GetPointsOfLines(Segments);
                        List<UgoRecord> Ugos = BaseUtils.GetListUgo(Points);
                        UgoRecord ugo = BaseUtils.FindMainUGO_New(LineType, Seg.Path, Points, Ugos);
                        if (ugo == null)
                        {
                            DeleteMainUgo(doc, tr, "", DeletedBreak.Position, LineType, OldLsName, NEW_LINE_NAME);
                        }
                    }
                    else
                    {
                        bool IsExistsAnotherCon = false;
                        // A sibling break is one with the same BreakName but another handle; only
                        // its lines in its own drawing count.
                        foreach (BreakRecord Item in Globals.BreakList)
                        {
                            if (Item.BreakName == DeletedBreak.BreakName && Item.Handle != DeletedBreak.Handle)
                            {
                                foreach (CabelRecord Line in Globals.LineList)
                                {
                                    if (Line.StartPoint == Item.Position || Line.EndPoint == Item.Position)
                                    {
                                        if (Line.DwgID == Item.DwgID && Line.lsName != "" && Line.lsName == OldLsName && Line.type == LineType)
                                        {
                                            IsExistsAnotherCon = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (IsExistsAnotherCon)
                            {
                                break;
                            }
                        }
                        if (IsExistsAnotherCon)
                        {
                            BreakSegmentsNoAddress(doc, tr, DeletedBreak.Position, DeletedBreak.Position, LineType, OldLsName, NEW_LINE_NAME);
                        }
                    }
                    
                }
            }
            BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
        }

        /// <summary>
        /// Releases the line called OldLsName of type LineType from the main UGO at MainUgoPoint.
        /// The segments found from that point are renamed to NewLsName with an empty path through
        /// ClearLinesNames, and every point they reach is visited. At each point the first UGO is
        /// unlinked unless it is the main UGO itself, and the first unit and the first riser get
        /// their line lists rebuilt. The record edits are written by UpdateDwg at the end.
        /// </summary>
        public static void DeleteMainUgo(Document doc, Transaction tr, string MainUgoHandle, Point3d MainUgoPoint, string LineType, string OldLsName, string NewLsName)
        {
            XmlDocument docxml = new XmlDocument();
            try
            {
                string FilePath = BaseUtils.GetDwgID(doc.Name);
              
                // Start and end of the search are the same point, and the type and old name narrow
                // the search to this one line.
                List<CabelRecord> Segments = BaseUtils.GetListOfSegments(FilePath, Globals.SEARCH_ALL, MainUgoPoint, MainUgoPoint, LineType, OldLsName);
                List<StructPoints> Points = BaseUtils.GetPointsOfLines(Segments);
                if (Segments != null)
                {
                    ClearLinesNames("", Segments, NewLsName);
                }
                if (Points != null)
                {
                    foreach (StructPoints Point in Points)
                    {
                        foreach (UgoRecord mUgo in Globals.UgoList)
                        {
                            if (mUgo.Position == Point.Position && mUgo.DwgID == Point.DwgID)
                            {
                                // With an empty MainUgoHandle, which both callers in this file
                                // pass, each UGO found loses its ParentHandle and ParentLine as
                                // well.
                                if (MainUgoHandle == "")
                                {
                                    mUgo.ParentHandle = "";
                                    mUgo.ParentLine = "";
                                }
                                // A UGO whose handle equals MainUgoHandle keeps its link; every
                                // other UGO at the point goes through ClearUgoLink.
                                if (mUgo.Handle == MainUgoHandle)
                                { }
                                else
                                {
                                    ClearUgoLink(docxml, mUgo.Handle, MainUgoHandle, LineType, OldLsName, NewLsName);
                                }
                                
                                // Only the first UGO at a point is handled; the same holds for
                                // units and risers below.
                                break;
                            }
                        }
                        foreach (UnitRecord Unit in Globals.UnitList)
                        {
                            if (Unit.Position == Point.Position && Unit.DwgID == Point.DwgID)
                            {
                                UnitUtils.UpdateUnitLines(Unit.Handle);
                                break;
                            }
                        }
                        foreach (RiserRecord Riser in Globals.RiserList)
                        {
                            if (Riser.Position == Point.Position && Riser.DwgID == Point.DwgID)
                            {
                                RiserUtils.UpdateRiserLines(Riser);
                                break;
                            }
                        }
                    }
                }
                BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
            }
            finally
            {
                docxml = null;
            }
        }

        /// <summary>
        /// Splits the line OldLsName between StartPoint and EndPoint into two sides and renames the
        /// side that lost its main UGO. Segments_First is searched from StartPoint toward EndPoint
        /// and Segments_Second the other way, and each side's point list also gets its own end
        /// point. A side is picked only when exactly one side has a main UGO. The other side's
        /// segments are renamed to NewLsName, and the UGOs, units, risers and breaks on its points
        /// are updated.
        /// </summary>
        public static void BreakSegmentsAddress(Document doc, Transaction tr, Point3d StartPoint, Point3d EndPoint, string LineType, string OldLsName, string NewLsName)
        {
            XmlDocument docxml = new XmlDocument();
            try
            {
                UgoRecord ugo = null;
                string deleted_ugo_handle = "";
                string FileName = BaseUtils.GetDwgID(doc.Name);
                List<CabelRecord> Segments = null;
                List<StructPoints> Points = null;

                // The two searches swap the start and end arguments, giving one segment list per
                // direction from the split.
                List<CabelRecord> Segments_First = BaseUtils.GetListOfSegments(FileName, Globals.SEARCH_ALL, StartPoint, EndPoint, LineType, OldLsName);
                List<CabelRecord> Segments_Second = BaseUtils.GetListOfSegments(FileName, Globals.SEARCH_ALL, EndPoint, StartPoint, LineType, OldLsName);
                List<StructPoints> FP = BaseUtils.GetPointsOfLines(Segments_First);
                List<StructPoints> SP = BaseUtils.GetPointsOfLines(Segments_Second);
                // The split points themselves are added so FindMainUGO also checks the point the
                // split is made at.
                StructPoints startp = new StructPoints();
                startp.Position = StartPoint;
                startp.DwgID = FileName;
                FP.Add(startp);
                StructPoints endp = new StructPoints();
                endp.Position = EndPoint;
                endp.DwgID = FileName;
                SP.Add(endp);

                if (ugo == null)
                {
                    // Case main UGO on the start side only: ugo is set from FP, nothing is found
                    // on SP, so the second side becomes the one to rename. If SP has a main UGO
                    // too, Segments stays null and nothing is renamed.
                    ugo = BaseUtils.FindMainUGO(LineType, FP);
                    if (ugo != null)
                    {
                        deleted_ugo_handle = ugo.Handle;
                        UgoRecord P_ugo = BaseUtils.FindMainUGO(LineType, SP);
                        if (P_ugo == null)
                        {
                            Segments = Segments_Second;
                            Points = SP;
                        }
                    }
                }
                if (ugo == null)
                {
                    // Mirror case, reached only when the start side had no main UGO: a main UGO on
                    // SP alone makes the first side the one to rename. If neither side has one,
                    // ugo and Segments both stay null.
                    ugo = BaseUtils.FindMainUGO(LineType, SP);
                    if (ugo != null) 
                    {
                        deleted_ugo_handle = ugo.Handle;
                        UgoRecord P_ugo = BaseUtils.FindMainUGO(LineType, FP);
                        if (P_ugo == null)
                        {
                            Segments = Segments_First;
                            Points = FP;
                        }
                    }
                }

                // The link between the main UGO and its parent is cleared only when a side was
                // chosen.
                if (ugo != null && Segments != null && Points != null)
                {
                    ClearUgoLink(docxml, deleted_ugo_handle, ugo.ParentHandle, LineType, OldLsName, NewLsName); 
                }
                // With no side chosen the handle is reset; Points is then null too, so the loops
                // below are skipped and only UpdateDwg runs.
                if (Segments == null)
                {
                    deleted_ugo_handle = "";
                }
                

                if (Segments != null)
                {
                    ClearLinesNames("", Segments, NewLsName);
                }
                if (Points != null)
                {
                    foreach (StructPoints Point in Points)
                    {
                        foreach (UgoRecord mUgo in Globals.UgoList)
                        {
                            // Only UGOs whose PositName contains a dot are relinked here, unlike
                            // DeleteMainUgo, which takes any UGO at the point.
                            if (mUgo.Position == Point.Position && mUgo.DwgID == Point.DwgID && mUgo.PositName.Contains("."))
                            {
                                if (deleted_ugo_handle == "")
                                {
                                    mUgo.ParentHandle = "";
                                    mUgo.ParentLine = "";
                                }
                                ClearUgoLink(docxml, mUgo.Handle, deleted_ugo_handle, LineType, OldLsName, NewLsName);
                                break;
                            }
                        }
                        foreach (UnitRecord Unit in Globals.UnitList)
                        {
                            if (Unit.Position == Point.Position && Unit.DwgID == Point.DwgID)
                            {
                                UnitUtils.UpdateUnitLines(Unit.Handle);
                                break;
                            }
                        }
                        foreach (RiserRecord Riser in Globals.RiserList)
                        {
                            if (Riser.Position == Point.Position && Riser.DwgID == Point.DwgID)
                            {
                                RiserUtils.UpdateRiserLines(Riser);
                                break;
                            }
                        }
                        foreach(BreakRecord Break in Globals.BreakList)
                        {
                            if (Break.Position == Point.Position && Break.DwgID == Point.DwgID)
                            {
                                // Breaks are refreshed by name, so every break sharing that
                                // BreakName is covered by one call.
                                BreakUtils.UpdateBreakLines(Break.BreakName);
                                break;
                            }
                        }
                    }
                }
                
                BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
            }
            finally
            {
                docxml = null;
            }
        }

        /// <summary>
        /// Renames the LineList records behind the given segments to NewLsName and sets their path
        /// to NewPath. The name is tested on the segment entry: only names for which
        /// LineUtils.IsLineFromMain holds are changed, and the edit is made on the LineList record
        /// found by handle. A record already flagged IsChanged is skipped, so it is renamed at most
        /// once while that flag stays set.
        /// </summary>
        public static void ClearLinesNames(string NewPath, List<CabelRecord> Segments, string NewLsName)
        {
            foreach (CabelRecord Seg in Segments)
            {
                string OldLsName = Seg.lsName;
                if (LineUtils.IsLineFromMain(OldLsName))
                {
                    CabelRecord Cabel = Globals.LineList.Find(delegate (CabelRecord Item)
                    {
                        return Item.Handle == Seg.Handle;
                    });
                    if (Cabel != null && !Cabel.IsChanged)
                    {
                        Cabel.lsName = NewLsName;
                        Cabel.Path = NewPath;
                        Cabel.IsChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the line OldLsName of type OldLineType at StartPoint and EndPoint. At each end,
        /// if no segment with the old name remains on that side, the UGO standing there has its
        /// port for the old name set to empty. Risers, breaks, units and containers at that end
        /// then get their line lists refreshed. When both sides still carry the old name, the start
        /// side is renamed to NewLsName: the UGO ports on its points and its cables switch to the
        /// new name. Callers in this file pass the same point as StartPoint and EndPoint.
        /// </summary>
        public static void BreakSegmentsNoAddress(Document doc, Transaction tr, Point3d StartPoint, Point3d EndPoint, string OldLineType, string OldLsName, string NewLsName)
        {
            XmlDocument docxml = new XmlDocument();

            string DwgID = BaseUtils.GetDwgID(doc.Name);
            List<CabelRecord> SegmentsStartPoint = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, StartPoint, EndPoint, OldLineType, OldLsName);
            int ContSegmentsStartPointWithOldLineName = 0;
            // Counts the segments carrying the old name on the start side; zero means the line
            // ends at StartPoint.
            foreach (CabelRecord CheckSeg in SegmentsStartPoint)
            {
                if (CheckSeg.lsName == OldLsName)
                {
                    ContSegmentsStartPointWithOldLineName = ContSegmentsStartPointWithOldLineName + 1;
                }
            }
            if (ContSegmentsStartPointWithOldLineName == 0)
            {

                foreach (UgoRecord uStart in Globals.UgoList)
                {
                    if ( uStart.Position == StartPoint && uStart.DwgID == DwgID )
                    {
                        // An empty new name detaches the old line from the port of the UGO at that
                        // end.
                        UgoSetPortByLineName(docxml, uStart.Handle, OldLineType, OldLsName, "");
                        break;
                    }
                }
            }
            
            foreach (RiserRecord riserStart in Globals.RiserList)
            {       
                if (riserStart.Position == StartPoint && riserStart.DwgID == DwgID )
                {
                    RiserUtils.UpdateRiserLines(riserStart);
                    break;
                }
            }

            foreach (BreakRecord breakStart in Globals.BreakList)
            {
                if (breakStart.Position == StartPoint && breakStart.DwgID == DwgID )
                {
                    BreakUtils.UpdateBreakLines(breakStart.BreakName);
                    break;
                }
            }

            foreach (UnitRecord unitStart in Globals.UnitList)
            {
                if (unitStart.Position == StartPoint && unitStart.DwgID == DwgID )
                {
                    UnitUtils.UpdateUnitLines(unitStart.Handle);
                    break;
                }
            }

            foreach (ContainerRecord containerStart in Globals.ContainerList)
            {
                // A container matches when StartPoint lies on the polyline built from its record.
                // The refresh goes to the owner unit through OwnerHandle, and only the first
                // matching container counts.
                Polyline cntPoly = UtilsGraphic.CreatePolylineByContainer(containerStart);
                if (UtilsGraphic.IsPointOnPolyline(cntPoly, StartPoint) )
                {
                    UnitUtils.UpdateUnitLines(containerStart.OwnerHandle);
                    break;
                }
            }

            // Arguments are swapped from the start-side search to get the segments on the EndPoint
            // side.
            List<CabelRecord> SegmentsEndPoint = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, EndPoint, StartPoint, OldLineType, OldLsName);
            int ContSegmentsEndPointWithOldLineName = 0;
            foreach (CabelRecord Seg1 in SegmentsEndPoint)
            {
                if (Seg1.lsName == OldLsName)
                {
                    ContSegmentsEndPointWithOldLineName = ContSegmentsEndPointWithOldLineName + 1;
                }
            }
            if (ContSegmentsEndPointWithOldLineName == 0)
            {
                foreach (UgoRecord u in Globals.UgoList)
                {
                    if ( u.Position == EndPoint && u.DwgID == DwgID )
                    {
                        UgoSetPortByLineName(docxml, u.Handle, OldLineType, OldLsName, "");
                        break;
                    }
                }
            }
            
            foreach (RiserRecord riser in Globals.RiserList)
            {
                if ( riser.Position == EndPoint && riser.DwgID == DwgID)
                {
                    RiserUtils.UpdateRiserLines(riser);
                    break;
                }
            }
            foreach (BreakRecord breakEnd in Globals.BreakList)
            {
                if (breakEnd.Position == EndPoint && breakEnd.DwgID == DwgID )
                {
                    BreakUtils.UpdateBreakLines(breakEnd.BreakName);
                    break;
                }
            }
            foreach (UnitRecord unit in Globals.UnitList)
            {
                if (unit.Position == EndPoint && unit.DwgID == DwgID)
                {
                    UnitUtils.UpdateUnitLines(unit.Handle);
                    break;
                }
            }
            foreach (ContainerRecord containerEnd in Globals.ContainerList)
            {
                Polyline cntPoly = UtilsGraphic.CreatePolylineByContainer(containerEnd);
                if (UtilsGraphic.IsPointOnPolyline(cntPoly, EndPoint))
                {
                    UnitUtils.UpdateUnitLines(containerEnd.OwnerHandle);
                    break;
                }
            }


            // Example: a riser removed from the middle of line K leaves K segments on both sides,
            // so both counts are above zero and the start side becomes NewLsName while the end
            // side keeps K. If one side has no K segment, no rename happens; that end was already
            // released above. An empty, null or unchanged new name also prevents the rename.
            if (ContSegmentsStartPointWithOldLineName > 0 && ContSegmentsEndPointWithOldLineName > 0 && OldLsName != NewLsName && NewLsName != "" && NewLsName != null)
            {
                List<StructPoints> Points = BaseUtils.GetPointsOfLines(SegmentsStartPoint);
                StructPoints ferstPoint = new StructPoints();
                ferstPoint.Position = StartPoint;
                ferstPoint.DwgID = BaseUtils.GetDwgID(doc.Name);
                // StartPoint itself is added so the UGO and riser standing on the split point are
                // updated too.
                Points.Add(ferstPoint);
                foreach (StructPoints Point in Points)
                {
                    foreach (UgoRecord mUgo in Globals.UgoList)
                    {
                        if (mUgo.Position == Point.Position && mUgo.DwgID == Point.DwgID )
                        {
                            // UGO ports are switched before the cable records are renamed.
                            UgoSetPortByLineName(docxml, mUgo.Handle, OldLineType, OldLsName, NewLsName);
                            break;
                        }
                    }
                }
                ClearCabelsNoAddress(docxml, SegmentsStartPoint, OldLsName, NewLsName);

                // Risers on the renamed side are refreshed after the cables carry the new name.
                foreach (StructPoints Point in Points)
                {
                    foreach (RiserRecord Riser in Globals.RiserList)
                    {
                        if (Riser.Position == Point.Position && Riser.DwgID == Point.DwgID )
                        {
                            RiserUtils.UpdateRiserLines(Riser);
                            break;
                        }
                    }
                }
            }
    
            BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
        }

        /// <summary>
        /// Renames to NewLsName the LineList records, found by handle, behind segments whose name
        /// equals OldLsName and for which IsLineFromMain is false. Their path is cleared and
        /// IsChanged set. Unlike ClearLinesNames, records already flagged IsChanged are renamed
        /// again.
        /// </summary>
        public static void ClearCabelsNoAddress(XmlDocument docxml, List<CabelRecord> Segments1, string OldLsName, string NewLsName)
        {
           foreach (CabelRecord Seg in Segments1)
            {
                string LineType = Seg.type;
                string LineName = Seg.lsName;
                if (!LineUtils.IsLineFromMain(LineName) && LineName == OldLsName)
                {
                    CabelRecord Cabel = Globals.LineList.Find(delegate (CabelRecord Item)
                    {
                        return Item.Handle == Seg.Handle;
                    });
                    if (Cabel != null)
                    {
                        Cabel.Path = "";
                        Cabel.lsName = NewLsName;
                        Cabel.IsChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the LineList record with Cabel's handle the name new_line_name and the path
        /// MainPath. Renaming a line whose old name satisfies IsLineFromMain is refused and leaves
        /// everything untouched; with equal names such a line still gets its path updated.
        /// </summary>
        public static void EditLineLink(string MainPath, CabelRecord Cabel, string type, string old_line_name, string new_line_name)
        {
            XmlDocument docxml = new XmlDocument();
            if (old_line_name != new_line_name)
            {
                if (LineUtils.IsLineFromMain(old_line_name))
                {
                    return;
                }
            }

            CabelRecord LookedCabel = Globals.LineList.Find(delegate (CabelRecord Item)
            {
                return Item.Handle == Cabel.Handle;
            });
            if (LookedCabel != null)
            {
                // The old name is read from Cabel before the record is edited; if Cabel is the
                // same object as LookedCabel, reading it after the assignment would give the new
                // name and ChangeLineName would be skipped.
                string OldName = Cabel.lsName;
                LookedCabel.lsName = new_line_name;
                LookedCabel.Path = MainPath;
                LookedCabel.IsChanged = true;
                if (OldName != new_line_name)
                {
                    LineUtils.ChangeLineName(LookedCabel.Handle, OldName, new_line_name);
                }
            }
        }

        /// <summary>
        /// Replaces or adds a line name in the ';'-separated LineNames of the unit at Position in
        /// drawing DwgID. When both names are main-derived but carry different line numbers,
        /// nothing is changed. An empty old name appends the new one if it is not already listed.
        /// IsChanged is set only when the text really changes, and a missing unit means no change.
        /// </summary>
        public static void EditUnitLink(string DwgID, Point3d Position, string old_line_name, string new_line_name)
        {
            if (LineUtils.IsLineFromMain(old_line_name) && LineUtils.IsLineFromMain(new_line_name))
            {
                string oldNumber = LineUtils.GetLineNumberFromName(old_line_name);
                string newNumber = LineUtils.GetLineNumberFromName(new_line_name);
                if (oldNumber != newNumber)
                {
                    return;
                }
            }
            XmlDocument docxml = new XmlDocument();
            UnitRecord LookedUnit = Globals.UnitList.Find(delegate (UnitRecord Item)
            {
                return Item.Position == Position && Item.DwgID == DwgID;
            });
            if (LookedUnit != null)
            {
                string LineNames = LookedUnit.LineNames;
                if (old_line_name != "")
                {
                    // IndexOf and LastIndexOf differ when the old name occurs more than once as a
                    // substring, even inside a longer entry. Example: "A;AB" with old "A" gives 0
                    // and 2, so the list is rebuilt: entry A becomes the new name C and AB stays,
                    // giving "C;AB;". The rebuild drops empty entries and ends every entry with
                    // ';'.
                    if (LineNames.IndexOf(old_line_name) != LineNames.LastIndexOf(old_line_name))
                    {
                        string NewLine_Names = "";
                        foreach (string name in LineNames.Split(';'))
                        {
                            if (name != "")
                            {
                                if (name != old_line_name)
                                {
                                    NewLine_Names = NewLine_Names + name + ";";
                                }
                                else
                                {
                                    NewLine_Names = NewLine_Names + new_line_name + ";";
                                }
                            }
                        }
                        LineNames = NewLine_Names;
                    }
                    else
                    {
                        // A single occurrence is swapped only where a whole entry equals it.
                        LineNames = ReplaceLineName(LineNames, old_line_name, new_line_name);
                    }
                }
                else
                {
                    // Example: "A;B" plus new "B" tests "A;B;" for "B;", finds it and leaves the
                    // list; new "C" gives "A;B;C".
                    if(!(LineNames + ";").Contains(new_line_name + ";"))
                    {
                        LineNames = LineNames + ";" + new_line_name;
                    }
                }
                // Comparing before assigning keeps unchanged units from being flagged.
                if(LookedUnit.LineNames != LineNames)
                {
                    LookedUnit.LineNames = LineNames;
                    LookedUnit.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Replaces old_line_name by new_line_name in both the incoming and outgoing name lists of
        /// the riser at Position in drawing DwgID, with the same main-number guard as EditUnitLink.
        /// Unlike the unit case, an empty old name adds nothing. IsChanged is set when either list
        /// text changes.
        /// </summary>
        public static void EditRiserLink(string DwgID, Point3d Position, string old_line_name, string new_line_name)
        {
            if (LineUtils.IsLineFromMain(old_line_name) && LineUtils.IsLineFromMain(new_line_name))
            {
                string oldNumber = LineUtils.GetLineNumberFromName(old_line_name);
                string newNumber = LineUtils.GetLineNumberFromName(new_line_name);
                if (oldNumber != newNumber)
                {
                    return;
                }
            }
            XmlDocument docxml = new XmlDocument();
            RiserRecord LookedRiser = Globals.RiserList.Find(delegate (RiserRecord Item)
            {
                return Item.Position == Position && Item.DwgID == DwgID;
            });
            if (LookedRiser != null)
            {
                string LineNamesIn = LookedRiser.LineNamesIn;
                string LineNamesOut = LookedRiser.LineNamesOut;
                // An empty old name has nothing to replace, so nothing is replaced in that case.
                if (old_line_name.Length > 0)
                {
                    LineNamesIn = ReplaceLineName(LineNamesIn, old_line_name, new_line_name);
                    LineNamesOut = ReplaceLineName(LineNamesOut, old_line_name, new_line_name);
                }
                if(LookedRiser.LineNamesIn != LineNamesIn)
                {
                    LookedRiser.LineNamesIn = LineNamesIn;
                    LookedRiser.IsChanged = true;
                }
                if (LookedRiser.LineNamesOut != LineNamesOut)
                {
                    LookedRiser.LineNamesOut = LineNamesOut;
                    LookedRiser.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Splits names on ';', swaps every entry exactly equal to old_line_name and joins the
        /// parts back in order, keeping empty entries. Example: "A;AB;;A" with old "A" and new "C"
        /// gives "C;AB;;C"; AB is untouched because only whole entries match.
        /// </summary>
        private static string ReplaceLineName(string names, string old_line_name, string new_line_name)
        {
            string[] parts = names.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == old_line_name)
                {
                    parts[i] = new_line_name;
                }
            }
            return string.Join(";", parts);
        }

        /// <summary>
        /// Removes every entry exactly equal to entry from a ';'-separated list and rejoins the
        /// rest in order. Example: "A;B;A" without "A" gives "B".
        /// </summary>
        private static string RemoveListEntry(string list, string entry)
        {
            return string.Join(";", Array.FindAll(list.Split(';'), part => part != entry));
        }
    }
}
