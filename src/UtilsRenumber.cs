/*
 * Renumbers UGO records along one cable line and passes the old and new line names to the
 * LinkObjects edit methods, for the line's segments and for the units, risers, breaks and UGOs on
 * it. A cascade starts at a main position and picks candidate segments of one line type.
 * ScanSegments then walks the connected segments by exact endpoint matching, across drawings too.
 * The cascade edits segment links, gathers numbers already taken into a shared BusyNumbers list,
 * and visits each found point in discovery order. At each junction the walk orders branches with
 * FindPositionNumber, which follows a branch to the first numbered UGO or unit on each path. The
 * free-number helpers treat each busy UGO as the range of numbers from PositNumber spanning
 * address_count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    /// <summary>
    /// Static helpers with no state of their own. Data comes from the arguments and from the
    /// Globals lists (LineList, UgoList, UnitList), which the LinkObjects calls edit.
    /// </summary>
    class UtilsRenumber
    {
        /// <summary>
        /// The BusyNumbers list is shared by ref. When IsFull is false it is replaced by a fresh
        /// list from GetBusyNumbers. When IsFull is true, fixed UGOs at the found points are
        /// appended to the caller's list. Here oldName only decides which segments get their links
        /// edited.
        /// </summary>
        public static void RenumberUgoCascade(string DwgID, string MainHandle, Point3d MainPosition, string MainPath, string LineType, string LineName, ref List<UgoRecord> BusyNumbers, bool IsFull = true, string oldName = "")
        {
            // A string flag, "1" only for interface_485 lines; it selects the wider segment filter
            // below.
            string is485 = "0";
            if (LineType == "interface_485")
                is485 = "1";
            StructDwgParam DwgParams = XmlUtils.GetDwgParams(DwgID);
            double Scale = DwgParams.Scale;
            List<CabelRecord> Segments = new List<CabelRecord>();
            // Main position is passed as both search points; the result holds every segment of
            // LineType that the filter below then narrows.
            List<CabelRecord> AllSegments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, MainPosition, MainPosition, LineType);
            // For 485 lines a segment qualifies if it lies on the main path or already carries the
            // new name; for other types only the name counts.
            if (is485 == "1") {
                foreach (CabelRecord Seg in AllSegments)
                    if ((Seg.Path == MainPath) || (Seg.lsName == LineName))
                        Segments.Add(Seg);
            } else {
                foreach (CabelRecord Seg in AllSegments)
                    if (Seg.lsName == LineName)
                        Segments.Add(Seg);
            }
            List<string> FoundSegments = new List<string>();
            List<StructPoints> FoundPoints = new List<StructPoints>();
            // Start and came-from are both the main position, so the first step has no real
            // previous point to skip.
            ScanSegments(DwgID, MainPosition, MainPosition, LineType, LineName, Segments, ref FoundSegments, ref FoundPoints);
            // With no oldName, only segments already named LineName get their link edited. With an
            // oldName, every found segment of the line type does. Either way, the segment's
            // current name is passed as the old name.
            if (oldName == "") {
                foreach (string SegHandle in FoundSegments) {
                    // Handles are mapped back to records in Globals.LineList; a handle with no
                    // record there is skipped.
                    CabelRecord Cab = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                    if (Cab != null && Cab.type == LineType && Cab.lsName == LineName)
                        LinkObjects.EditLineLink(MainPath, Cab, LineType, Cab.lsName, LineName);
                }
            } else {
                foreach (string SegHandle in FoundSegments) {
                    CabelRecord Cab = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                    if (Cab != null && Cab.type == LineType)
                        LinkObjects.EditLineLink(MainPath, Cab, LineType, Cab.lsName, LineName);
                }
            }
            if (IsFull == false)
                BusyNumbers = GetBusyNumbers(Segments, MainHandle);
            else {
                foreach (StructPoints OnePoint in FoundPoints) {
                    // Matching here uses exact Point3d equality, unlike GetBusyNumbers, which
                    // allows a scale-based tolerance. The fixed UGOs are appended without a
                    // duplicate check.
                    UgoRecord UgoEd = Globals.UgoList.Find(Item => (Item.Position == OnePoint.Position && Item.DwgID == OnePoint.DwgID));
                    if (UgoEd != null)
                        if (UgoEd.IsFixed == "1")
                            BusyNumbers.Add(UgoEd);
                }
            }
            // Prev still equals MainPosition on the first iteration, so the main position's own
            // unit, riser and break links are renamed together with the first point whose name
            // differs.
            Point3d Prev = MainPosition;
            Point3d? Next = null;
            foreach (StructPoints SP in FoundPoints) {
                Next = SP.Position;
                string lsName = SP.LineNames;
                // Points reached from other drawings carry an empty LineNames, so they take this
                // branch whenever LineName is non-empty.
                if (lsName != LineName) {
                    if (Prev == MainPosition) {
                        LinkObjects.EditUnitLink(DwgID, Prev, lsName, LineName);
                        LinkObjects.EditRiserLink(DwgID, Prev, lsName, LineName);
                        LinkObjects.EditBreakLink(DwgID, Prev, lsName, LineName);
                    }
                    LinkObjects.EditUnitLink(SP.DwgID, Next.Value, lsName, LineName);
                    LinkObjects.EditRiserLink(SP.DwgID, Next.Value, lsName, LineName);
                    LinkObjects.EditBreakLink(SP.DwgID, Next.Value, lsName, LineName);
                }
                // Every found point goes to EditUgoLink in scan order with BusyNumbers by ref, so
                // numbers claimed at earlier points are seen by later ones.
                LinkObjects.EditUgoLink(SP.DwgID, Next.Value, LineType, lsName, LineName, MainPath, MainHandle, ref BusyNumbers, IsFull);
                Prev = SP.Position;
            }
        }
        
        /// <summary>
        /// Same flow as RenumberUgoCascade, with different filters. For 485 lines every segment of
        /// the type is a candidate. Other types take segments named LineName or those whose name
        /// IsLineFromMain rejects. When oldName is set, only segments named LineName or oldName are
        /// relinked; otherwise every segment of the type is.
        /// </summary>
        public static void RenumberUgoCascadeNEW(string DwgID, string MainHandle, Point3d MainPosition, string MainPath, string LineType, string LineName, ref List<UgoRecord> BusyNumbers, bool IsFull, bool IsNewNumber, string oldName = "")
        {
            string is485 = "0";
            if (LineType == "interface_485")
                is485 = "1";
            StructDwgParam DwgParams = XmlUtils.GetDwgParams(DwgID);
            double Scale = DwgParams.Scale;
            List<CabelRecord> Segments = new List<CabelRecord>();
            List<CabelRecord> AllSegments = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, MainPosition, MainPosition, LineType);
            if (is485 == "1") {
                // since there is only one 485 line, we need not to filter by name
                Segments = AllSegments;
            } else {
                // Besides the current name, segments whose name IsLineFromMain rejects are also
                // walked, so the scan can pass through them.
                foreach (CabelRecord Seg in AllSegments)
                    if ((Seg.lsName == LineName) || (!LineUtils.IsLineFromMain(Seg.lsName)))
                        Segments.Add(Seg);
            }
            List<string> FoundSegments = new List<string>();
            List<StructPoints> FoundPoints = new List<StructPoints>();
            ScanSegments(DwgID, MainPosition, MainPosition, LineType, LineName, Segments, ref FoundSegments, ref FoundPoints);
            
            if (oldName != "") {
                foreach (string SegHandle in FoundSegments) {
                    CabelRecord Cab = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                    if (Cab != null && Cab.type == LineType) {
                        // Only segments named with the new or the old name are relinked; other
                        // names on the same line type keep their links.
                        if ((Cab.lsName == LineName) || (Cab.lsName == oldName))
                            LinkObjects.EditLineLink(MainPath, Cab, LineType, Cab.lsName, LineName);
                    }
                }
            } else {
                foreach (string SegHandle in FoundSegments) {
                    CabelRecord Cab = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                    if (Cab != null && Cab.type == LineType)
                        LinkObjects.EditLineLink(MainPath, Cab, LineType, Cab.lsName, LineName);
                }
            }

            if (IsFull == false)
                BusyNumbers = GetBusyNumbers(Segments, MainHandle);
            else {
                foreach (StructPoints OnePoint in FoundPoints) {
                    UgoRecord UgoEd = Globals.UgoList.Find(Item => (Item.Position == OnePoint.Position && Item.DwgID == OnePoint.DwgID));
                    if (UgoEd != null)
                        if (UgoEd.IsFixed == "1")
                            BusyNumbers.Add(UgoEd);
                }
            }
            Point3d Prev = MainPosition;
            Point3d? Next = null;
            foreach (StructPoints SP in FoundPoints) {
                Next = SP.Position;
                string lsName = SP.LineNames;
                if (lsName != LineName) {
                    if (Prev == MainPosition) {
                        LinkObjects.EditUnitLink(DwgID, Prev, lsName, LineName);
                        LinkObjects.EditRiserLink(DwgID, Prev, lsName, LineName);
                        LinkObjects.EditBreakLink(DwgID, Prev, lsName, LineName);
                    }
                    LinkObjects.EditUnitLink(SP.DwgID, Next.Value, lsName, LineName);
                    LinkObjects.EditRiserLink(SP.DwgID, Next.Value, lsName, LineName);
                    LinkObjects.EditBreakLink(SP.DwgID, Next.Value, lsName, LineName);
                }
                LinkObjects.EditUgoLink(SP.DwgID, Next.Value, LineType, lsName, LineName, MainPath, MainHandle, ref BusyNumbers, IsFull);
                Prev = SP.Position;
            }
        }
        
        /// <summary>
        /// Entry point for the walk; it delegates to the depth-first ScanSegmentss. Results
        /// accumulate in the ref lists, so callers pass empty lists.
        /// </summary>
        public static void ScanSegments(string DwgID, Point3d StartPoint, Point3d PreviousPoint, string LineType, string NewLineName, List<CabelRecord> Segments, ref List<string> FoundSegments, ref List<StructPoints> FoundPoints)
        {
            ScanSegmentss(DwgID, StartPoint, PreviousPoint, LineType, NewLineName, Segments, ref FoundSegments, ref FoundPoints);
        }
        
        /// <summary>
        /// Breadth-first form of the walk. Each queue entry is a tuple: position (Item1), came-from
        /// point (Item2) and drawing id (Item3). Every queued entry records the root StartPoint as
        /// its came-from point, not the point it was reached from.
        /// </summary>
        public static void ScanSegmentsa(string DwgID, Point3d StartPoint, Point3d PreviousPoint, string LineType, string NewLineName, List<CabelRecord> Segments, ref List<string> FoundSegments, ref List<StructPoints> FoundPoints)
        {
            List<Tuple<Point3d,Point3d,string>> allPoints = new List<Tuple<Point3d,Point3d,string>>();
            allPoints.Add(new Tuple<Point3d,Point3d,string>(StartPoint, PreviousPoint, DwgID));
            // A point is added to FoundPoints before it is queued and is queued only if absent, so
            // each position and drawing pair enters the queue at most once. The loop ends when a
            // level adds nothing new.
            while (allPoints.Count > 0)
            {
                List<Tuple<Point3d, Point3d, string>> NewPoints = new List<Tuple<Point3d,Point3d,string>>();
                foreach (Tuple<Point3d,Point3d,string> point in allPoints) 
                {
                    Point3d? NextPoint = null;
                    // Search additional points if two lines from parallel DWG's connect each other
                    List<StructPoints> ExtraPoints = BaseUtils.GetPointsFromOtherDwg(point.Item3, Globals.SEARCH_ALL, point.Item1);
                    List<CabelRecord> Lines = BaseUtils.GetNearSegments(point.Item3, Segments, point.Item1, ExtraPoints, LineType);
                    //выяснить какая линия первая
                    Lines.Sort(delegate (CabelRecord Cab1, CabelRecord Cab2) {
                        int sort = 0;
                        Point3d? NextPoint1 = null;
                        Point3d? NextPoint2 = null;
                        if (Cab1.StartPoint == point.Item1)
                        {
                            NextPoint1 = Cab1.EndPoint;
                        } else
                        {
                            NextPoint1 = Cab1.StartPoint;
                        }
                        if (Cab2.StartPoint == point.Item1)
                        {
                            NextPoint2 = Cab2.EndPoint;
                        } else
                        {
                            NextPoint2 = Cab2.StartPoint;
                        }
                        if (NextPoint1 != null && NextPoint2 != null)
                        {
                            if (NextPoint1 != NextPoint2)
                            {
                                int Point1 = FindPositionNumber(point.Item3, NextPoint1.Value, point.Item1, LineType, Segments); //нашел позиционный номер для первой линии
                                int Point2 = FindPositionNumber(point.Item3, NextPoint2.Value, point.Item1, LineType, Segments); //нашел позиционный номер для второй линии
                                if (Point1 > Point2)
                                {
                                    sort = 1;
                                }
                                else if (Point1 < Point2)
                                {
                                    sort = -1;
                                }
                            }
                        }

                        return sort;
                    });
                    foreach (CabelRecord Seg in Lines)
                    {
                        string lsName = Seg.lsName;
                        // Each handle is recorded once even if the segment is met from both ends.
                        if (FoundSegments.IndexOf(Seg.Handle) < 0)
                            FoundSegments.Add(Seg.Handle);
                        // The segment must touch the current point exactly at one end; otherwise
                        // it gives no continuation.
                        if (Seg.StartPoint == point.Item1)
                            NextPoint = Seg.EndPoint;
                        else if (Seg.EndPoint == point.Item1)
                            NextPoint = Seg.StartPoint;
                        else
                            NextPoint = null;
                        if (NextPoint != null)
                        {
                            // Skips the came-from point, then any point already found in the same
                            // drawing; that check is what stops the walk on loops.
                            if (NextPoint != point.Item2)
                            {
                                StructPoints OldPoint = FoundPoints.Find(Item => ((Item.Position == NextPoint.Value) && (Item.DwgID == point.Item3)));
                                if (OldPoint == null)
                                {
                                    OldPoint = new StructPoints();
                                    OldPoint.Position = NextPoint.Value;
                                    OldPoint.DwgID = point.Item3;
                                    OldPoint.LineNames = lsName;
                                    if (FoundPoints.Contains(OldPoint) == false)
                                        FoundPoints.Add(OldPoint);
                                    NewPoints.Add(new Tuple<Point3d, Point3d, string>(NextPoint.Value, StartPoint, point.Item3));
                                }
                            }
                        }
                    }
                    // Matching points in parallel drawings are recorded with an empty LineNames
                    // and queued under their own drawing id.
                    foreach (StructPoints P in ExtraPoints)
                    {
                        StructPoints OldPoint = FoundPoints.Find(Item => ((Item.Position == P.Position) && (Item.DwgID == P.DwgID)));
                        if (OldPoint == null)
                        {
                            OldPoint = new StructPoints();
                            OldPoint.Position = P.Position;
                            OldPoint.DwgID = P.DwgID;
                            OldPoint.LineNames = "";
                            FoundPoints.Add(OldPoint);
                            NewPoints.Add(new Tuple<Point3d, Point3d, string>(P.Position, StartPoint, P.DwgID));
                        }
                    }
                }
                allPoints = NewPoints;
            }
        
        }
        
        /// <summary>
        /// Recursive depth-first walk. Recursion happens inside the loop, so FoundPoints ends up in
        /// preorder following the sorted branch order, and callers renumber in that order. For
        /// example, at M with branch A leading to number 3 and branch B to number 7, A and every
        /// point beyond it are recorded before B.
        /// </summary>
        public static void ScanSegmentss(string DwgID, Point3d StartPoint, Point3d PreviousPoint, string LineType, string NewLineName, List<CabelRecord> Segments, ref List<string> FoundSegments, ref List<StructPoints> FoundPoints)
        {
            // A single variable reused by each segment of the loop; it is reassigned for every
            // segment before use.
            Point3d? NextPoint = null;
            // Search additional points if two lines from parallel DWG's connect each other
            List<StructPoints> ExtraPoints = BaseUtils.GetPointsFromOtherDwg(DwgID, Globals.SEARCH_ALL, StartPoint);
            List<CabelRecord> Lines = BaseUtils.GetNearSegments(DwgID, Segments, StartPoint, ExtraPoints, LineType);
            //выяснить какая линия первая
            Lines.Sort(delegate (CabelRecord Cab1, CabelRecord Cab2) {
                int sort = 0;
                Point3d? NextPoint1 = null;
                Point3d? NextPoint2 = null;
                if (Cab1.StartPoint == StartPoint)
                {
                    NextPoint1 = Cab1.EndPoint;
                }
                else
                {
                    NextPoint1 = Cab1.StartPoint;
                }
                if (Cab2.StartPoint == StartPoint)
                {
                    NextPoint2 = Cab2.EndPoint;
                }
                else
                {
                    NextPoint2 = Cab2.StartPoint;
                }
                if (NextPoint1 != null && NextPoint2 != null)
                {
                    if (NextPoint1 != NextPoint2)
                    {
                        // The far end is the start and the current point is the one not to walk
                        // back to. Each comparison runs a fresh walk, so busy junctions repeat
                        // work.
                        int Point1 = FindPositionNumber(DwgID, NextPoint1.Value, StartPoint, LineType, Segments); //нашел позиционный номер для первой линии
                        int Point2 = FindPositionNumber(DwgID, NextPoint2.Value, StartPoint, LineType, Segments); //нашел позиционный номер для второй линии
                        if (Point1 > Point2)
                        {
                           sort = 1;
                        }
                        else if (Point1 < Point2)
                        {
                           sort = -1;
                        }
                    }
               }

                return sort;
            });
            foreach (CabelRecord Seg in Lines)
            {
                string lsName = Seg.lsName;
                if (FoundSegments.IndexOf(Seg.Handle) < 0)
                    FoundSegments.Add(Seg.Handle);
                if (Seg.StartPoint == StartPoint)
                    NextPoint = Seg.EndPoint;
                else if (Seg.EndPoint == StartPoint)
                    NextPoint = Seg.StartPoint;
                else
                    NextPoint = null;
                // Checking the came-from point stops bouncing back along the segment just used.
                // The FoundPoints lookup stops revisits through other paths, so recursion depth is
                // bounded by the number of distinct points.
                if (NextPoint != null) 
                    if (NextPoint != PreviousPoint) {
                    StructPoints OldPoint = FoundPoints.Find(Item => ((Item.Position == NextPoint.Value) && (Item.DwgID == DwgID)));
                    if (OldPoint == null) {
                        OldPoint = new StructPoints();
                        OldPoint.Position = NextPoint.Value;
                        OldPoint.DwgID = DwgID;
                        OldPoint.LineNames = lsName;
                        FoundPoints.Add(OldPoint);
                        ScanSegmentss(DwgID, NextPoint.Value, StartPoint, LineType, NewLineName, Segments, ref FoundSegments, ref FoundPoints);
                    }
                }
            }
            // Search other segments from parallel DWG's
            foreach (StructPoints P in ExtraPoints) {
                // Cross-drawing points are recorded with an empty line name and scanned in their
                // own drawing, with the current point as came-from.
                StructPoints OldPoint = FoundPoints.Find(Item => ((Item.Position == P.Position) && (Item.DwgID == P.DwgID)));
                if (OldPoint == null) {
                    OldPoint = new StructPoints();
                    OldPoint.Position = P.Position;
                    OldPoint.DwgID = P.DwgID;
                    OldPoint.LineNames = "";
                    FoundPoints.Add(OldPoint);
                    ScanSegmentss(P.DwgID, P.Position, StartPoint, LineType, NewLineName, Segments, ref FoundSegments, ref FoundPoints);
                }
            }
        }

        /// <summary>
        /// Collects the UGOs at either end of the given segments that are children of ParentHandle
        /// and hold a non-empty PositNumber. The parent itself is left out, and each UGO is listed
        /// once by handle. Ends are matched with IsSamePoint, using the tolerance of each segment's
        /// drawing scale. A non-numeric PositNumber or address_count makes int.Parse throw
        /// FormatException.
        /// </summary>
        public static List<UgoRecord> GetBusyNumbers(List<CabelRecord> Segments, string ParentHandle)
        {
            List<UgoRecord> BusyNumbers = new List<UgoRecord>();
            UgoRecord Ugo = null;
            string CurDwgID = "";
            double Scale = 0;
            foreach (CabelRecord Seg in Segments)
            {
                // Load Scale for selected DWG
                if ((CurDwgID == "") || (CurDwgID != Seg.DwgID))
                {
                    // Scale is reloaded only when the drawing changes, so segments grouped by
                    // drawing load their parameters fewer times.
                    CurDwgID = Seg.DwgID;
                    StructDwgParam DwgParams = XmlUtils.GetDwgParams(CurDwgID);
                    Scale = DwgParams.Scale;
                }
                // Search UGO by position
                Ugo = Globals.UgoList.Find(Item => UtilsGraphic.IsSamePoint(Item.Position, Seg.StartPoint.Value, Scale) && (Item.DwgID == Seg.DwgID));
                if (Ugo != null) {
                    if (Ugo.Handle != ParentHandle) {
                        // PositNumber is parsed only when it is non-empty. The parsed values are
                        // not used afterwards.
                        int PositNumber = Ugo.PositNumber != "" ? int.Parse( Ugo.PositNumber ) : 0;
                        int address_count = 1;
                        if (Ugo.address_count != "")
                            address_count = int.Parse(Ugo.address_count);
                        if ((Ugo.ParentHandle == ParentHandle) && (Ugo.PositNumber != "")) {
                            // A UGO shared by two segment ends, or found at both ends, is added
                            // only once.
                            if (BusyNumbers.Find(Item => (Item.Handle == Ugo.Handle)) == null) {
                                BusyNumbers.Add(Ugo);                                
                            }
                        }
                    }
                }
                // Repeats the start-point check for the segment's other end.
                Ugo = Globals.UgoList.Find(Item => UtilsGraphic.IsSamePoint(Item.Position, Seg.EndPoint.Value, Scale) && (Item.DwgID == Seg.DwgID));
                if (Ugo != null) {
                    if (Ugo.Handle != ParentHandle) {
                        int PositNumber = Ugo.PositNumber != "" ? int.Parse(Ugo.PositNumber) : 0;
                        int address_count = 1;
                        if (Ugo.address_count != "")
                            address_count = int.Parse(Ugo.address_count);
                        if ((Ugo.ParentHandle == ParentHandle) && (Ugo.PositNumber != "")) {
                            if (BusyNumbers.Find(Item => (Item.Handle == Ugo.Handle)) == null) {
                                BusyNumbers.Add(Ugo);
                            }
                        }
                    }
                }
            }
            return BusyNumbers;
        }

        /// <summary>
        /// Counts up from 1, or from 5 when PKU is set, and returns the first n whose range [n,
        /// n+address_count_ugo) overlaps no busy range [pos, pos+count). Example: busy 1 with count
        /// 2 and busy 4 with count 1, needing 2 numbers. Here n=1 and n=2 hit 1–2, n=3 needs 3–4
        /// and hits 4, and n=5 is free, so the result is 5.
        /// </summary>
        public static int FindFreeUgoNumber(List<UgoRecord> BusyNumbers, string self_number, bool PKU = false, int address_count_ugo = 1) {
            int MinNumber = 1;
            if(PKU)
                MinNumber = 5;
            for (int Number = MinNumber; Number < Int32.MaxValue; Number++) {
                bool IsBusy = false;
                foreach (UgoRecord BusyUgo in BusyNumbers) {
                    // A null self_number checks against every busy UGO. Otherwise only UGOs in the
                    // same group count, meaning both have a non-empty self_number or both have an
                    // empty one; the actual values are not compared.
                    if ((self_number == null) || (self_number != null && ((self_number != "" && BusyUgo.self_number != "") || (self_number == "" && BusyUgo.self_number == "")))) {
                        // Every busy entry that is checked must carry a numeric PositNumber;
                        // int.Parse throws on an empty or non-numeric one.
                        int pos_number = int.Parse(BusyUgo.PositNumber);
                        int BusyUgoCount = 1;
                        if (BusyUgo.address_count != "")
                            BusyUgoCount = int.Parse(BusyUgo.address_count);
                        if (Number < pos_number + BusyUgoCount && Number + address_count_ugo > pos_number) {
                            IsBusy = true;
                            break;
                        }
                    }
                }
                if (!IsBusy) {
                    return Number;
                }
            }
            // Reached only if every number up to Int32.MaxValue - 1 is busy.
            return MinNumber;
        }

        /// <summary>
        /// Returns fixed ("1") UGOs in the same self_number group, using the same emptiness rule as
        /// FindFreeUgoNumber. IndexOf prevents listing one entry twice.
        /// </summary>
        public static List<UgoRecord> GetFixedUgos(List<UgoRecord> UgoList, string self_number) {
            List<UgoRecord> FixedUgos = new List<UgoRecord>();
            foreach (UgoRecord nUgo in UgoList) {
                if (nUgo.IsFixed == "1") {
                    if ((self_number == null) || (self_number != null && ((self_number != "" && nUgo.self_number != "") || (self_number == "" && nUgo.self_number == "")))) {
                        if (FixedUgos.IndexOf(nUgo) < 0)
                            FixedUgos.Add(nUgo);
                    }
                }
            }
            return FixedUgos;
        }

        /// <summary>
        /// Expands each fixed UGO in the group into one record per number it occupies. For example,
        /// PositNumber 10 with address_count 3 yields 10, 11 and 12. When two UGOs claim the same
        /// number, the first in UgoList keeps it.
        /// </summary>
        public static List<FixedNumberRecord> GetFixedNumbers(List<UgoRecord> UgoList, string self_number) {
            List<FixedNumberRecord> FixedNumbers = new List<FixedNumberRecord>();
            foreach (UgoRecord nUgo in UgoList) {
                if (nUgo.IsFixed == "1") {
                    if ((self_number == null) || (self_number != null && ((self_number != "" && nUgo.self_number != "") || (self_number == "" && nUgo.self_number == "")))) {

                        int PositNumber = int.Parse(nUgo.PositNumber);
                        int address_count = 1;
                        if (nUgo.address_count != "")
                            address_count = int.Parse(nUgo.address_count);

                        for (int i = PositNumber; i < PositNumber + address_count; i++) {
                            // A linear search per number, so the cost grows with the square of the
                            // total numbers claimed.
                            FixedNumberRecord newFixedNumber = FixedNumbers.Find(Item => Item.Number == i);
                            if (newFixedNumber == null) {
                                newFixedNumber = new FixedNumberRecord();
                                newFixedNumber.UgoHandle = nUgo.Handle;
                                newFixedNumber.Number = i;
                                newFixedNumber.PositName = nUgo.PositName;
                                FixedNumbers.Add(newFixedNumber);
                            }
                        }
                    }  
                }
            }
            return FixedNumbers;
        }

        /// <summary>
        /// Returns the largest position number found on any path leading away from StartPoint
        /// without stepping back to EndPoint. For example, paths ending at 3 and 7 give 7. When no
        /// numbered object is reached the result is 0, and numbers of 0 or below never exceed the
        /// start value.
        /// </summary>
        public static int FindPositionNumber(string DwgID, Point3d StartPoint, Point3d EndPoint, string LineType, List<CabelRecord> Segments)
        {
            int MaxNumber = 0;
            List<int> Numbers = new List<int>();
            // The visited list is fresh for each call, so separate calls never share progress.
            List<Point3d> PointsChecked = new List<Point3d>();
            FindPositionNumberRecursive(DwgID, StartPoint, EndPoint, LineType, Segments, ref PointsChecked, ref Numbers);
            foreach (int number in Numbers) {
                if (number > MaxNumber) {
                    MaxNumber = number;
                }
            }
            return MaxNumber;
        }

        /// <summary>
        /// Walks outward until the first numbered object on each path, then adds that number and
        /// stops that branch. A UGO at the point takes priority: if its PositNumber is empty there
        /// is no number, and the unit at the same spot is not consulted. Only when there is no UGO
        /// is a unit's number used, which must parse.
        /// </summary>
        public static void FindPositionNumberRecursive(string DwgID, Point3d StartPoint, Point3d EndPoint, string LineType, List<CabelRecord> Segments, ref List<Point3d> PointsChecked, ref List<int> Numbers)
        {
            int? PositionNumber = null;
            // Visited points are compared by position alone, not by drawing, so a point is walked
            // at most once per call.
            if (PointsChecked.IndexOf(StartPoint) < 0)
                PointsChecked.Add(StartPoint);
            else
                return;
            UgoRecord Ugo = Globals.UgoList.Find(Item => ((Item.Position == StartPoint) && (Item.DwgID == DwgID)));
            if (Ugo != null)
            {
                if (Ugo.PositNumber != "")
                    PositionNumber = int.Parse(Ugo.PositNumber);
            }
            else
            {
                UnitRecord Unit = Globals.UnitList.Find(Item => ((Item.Position == StartPoint) && (Item.DwgID == DwgID)));
                if (Unit != null)
                {
                    PositionNumber = int.Parse(Unit.PositNumber);
                }
            }

            if (PositionNumber == null)
            {
                // Search additional points if two lines from parallel DWG's connect each other
                List<StructPoints> ExtraPoints = BaseUtils.GetPointsFromOtherDwg(DwgID, Globals.SEARCH_ALL, StartPoint);
                // Only unnumbered points continue, through the neighbouring segments of the line
                // type, including matches from parallel drawings.
                List<CabelRecord> Lines = BaseUtils.GetNearSegments(DwgID, Segments, StartPoint, ExtraPoints, LineType);


                foreach (CabelRecord Seg in Lines)
                {
                    Point3d? NextPoint = null;
                    if (Seg.StartPoint == StartPoint)
                    {
                        // A segment that leads straight back to the point just left is skipped.
                        if (Seg.EndPoint != EndPoint)
                            NextPoint = Seg.EndPoint;
                    }
                    else if (Seg.EndPoint == StartPoint)
                    {
                       if (Seg.StartPoint != EndPoint)
                            NextPoint = Seg.StartPoint;
                    }
                    if (NextPoint != null)
                    {
                        //и вот если нам нужно продолжить цикл, то обратно вызываем его функцию. 
                        FindPositionNumberRecursive(DwgID, NextPoint.Value, StartPoint, LineType, Segments, ref PointsChecked, ref Numbers);
                    }
                }
            } else
            {
                //если цикл не нужно продолжать, то добавляем позиционный номер, найденный в списке и возвращаемся.
                Numbers.Add(PositionNumber.Value);
                return;
            }

            return;
        }
    }
}
