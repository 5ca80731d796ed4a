/*
 * Traces cable segments through drawings and offers helpers that filter, merge, split and test
 * lists of CabelRecord segments held in the Globals collections. GetListOfSegmentsByDwgs walks
 * connected segments outward from a start point. At each newly reached point it asks
 * GetPointsFromOtherDwg for linked points (unit container outlines, same-named risers and breaks),
 * and it recurses into other drawings while sharing the Segments and FoundPoints lists. The
 * remaining methods either work on segment lists built this way or read cable lines straight from
 * the current space of a database inside the caller's transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Xml;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        // Получить список сегментов по базе DwgID
        public static List<CabelRecord> GetListOfSegmentsByDwgs(
            string DwgID,
            int SearchType,
            Point3d? StartPoint,
            Point3d? EndPoint,
            string LineType,
            string LineName,
            List<CabelRecord> Segments,
            List<Point3d> FoundPoints,
            List<string> FoundRisers
            )
        {

            // Segments, FoundPoints and FoundRisers are shared with the recursive calls into other
            // drawings; a null argument starts a fresh list, which is then passed down and
            // returned.
            if (Segments == null)
            {
                Segments = new List<CabelRecord>();
            }
            if (FoundPoints == null)
            {
                FoundPoints = new List<Point3d>();
            }
            if (FoundRisers == null)
            {
                FoundRisers = new List<string>();
            }
            // Candidate pool: segments of this drawing whose type and line name match, where an
            // empty LineType or LineName matches anything. A segment is removed from this pool
            // once taken, so each is added to the result at most once per call.
            var cabels_in_dwg = Globals.LineList.FindAll(item => {
                if ((LineType == "" || (LineType != "" && LineType == item.type)) &&
                (LineName == "" || (LineName != "" && LineName == item.lsName)) &&
                    item.DwgID == DwgID) return true;
                return false;
            });
            bool repeat = true;

            // Frontier entries are (point to search from, point just arrived from); Item2 keeps
            // the walk from heading straight back along the segment it came by.
            List<Tuple<Point3d?, Point3d?>> find_points = new List<Tuple<Point3d?, Point3d?>>();

            find_points.Add(new Tuple<Point3d?, Point3d?>(StartPoint, EndPoint));

            // Breadth-first walk: each round processes the whole frontier and builds the next one
            // in find_points2, and the walk ends when a round queues nothing. Example: with A
            // (0,0)-(10,0) and B (10,0)-(10,5), start (0,0), end null: round 1 takes A and queues
            // ((10,0),(0,0)); round 2 takes B and queues ((10,5),(10,0)); round 3 finds nothing
            // and stops.
            while (repeat)
            {

                List<Tuple<Point3d?, Point3d?>> find_points2 = new List<Tuple<Point3d?, Point3d?>>();

                foreach (var point in find_points)
                {
                    // Candidates may touch either tuple point, but only those whose start or end
                    // equals Item1 are accepted below.
                    var items = cabels_in_dwg.FindAll(item =>
                    {
                        if (item.DwgID == DwgID &&
                        (item.StartPoint == point.Item1 ||
                        item.StartPoint == point.Item2 ||
                        item.EndPoint == point.Item1 ||
                        item.EndPoint == point.Item2))
                        {
                            return true;
                        }
                        return false;
                    });
                    foreach (var item in items)
                    {
                        bool ok = (LineType == "" || (LineType != "" && LineType == item.type)) &&
                            (LineName == "" || (LineName != "" && LineName == item.lsName));
                        // Exception here is the Autodesk runtime exception through the alias at
                        // the top, so only that type is swallowed.
                        try
                        {
                            // The segment leaves Item1 forwards, so its far end becomes the next
                            // search point, with this start as the point not to go back to.
                            if (ok &&
                            item.StartPoint == point.Item1 &&
                            item.EndPoint != point.Item2
                            )
                            {
                                Segments.Add(new CabelRecord(item.SegID, item.Handle, item.DwgID, item.lsName, item.type, item.StartPoint, item.EndPoint, item.Path, item.Cabel_ID, item.XmlContent));
                                find_points2.Add(new Tuple<Point3d?, Point3d?>(item.EndPoint, item.StartPoint));
                                cabels_in_dwg.Remove(item);

                            }
                            // Same step for a segment drawn the other way round, whose end lies on
                            // the search point.
                            if (ok &&
                            item.EndPoint == point.Item1 &&
                            item.StartPoint != point.Item2
                            )
                            {
                                Segments.Add(new CabelRecord(item.SegID, item.Handle, item.DwgID, item.lsName, item.type, item.StartPoint, item.EndPoint, item.Path, item.Cabel_ID, item.XmlContent));
                                find_points2.Add(new Tuple<Point3d?, Point3d?>(item.StartPoint, item.EndPoint));
                                cabels_in_dwg.Remove(item);
                            }
                        }
                        catch (Exception) { }
                    }


                    // Each point is handed to GetPointsFromOtherDwg only once across the whole
                    // recursion because FoundPoints is shared, which also stops two drawings from
                    // recursing into each other endlessly. Item1 is read with .Value, so the first
                    // frontier entry needs a non-null StartPoint.
                    if (FoundPoints.IndexOf(point.Item1.Value) < 0)
                    {
                        FoundPoints.Add(point.Item1.Value);

                        // Linked points: segment ends on a unit's container outline, a container's
                        // owning unit, or every same-named counterpart of a riser or break.
                        var other_points = GetPointsFromOtherDwg(DwgID, SearchType, point.Item1.Value);
                        foreach (var other_point in other_points)
                        {
                            // Whether the linked point was already searched; consulted only for
                            // points in the same drawing.
                            bool find_exist = FoundPoints.Contains(other_point.Position);

                            if (other_point.DwgID != DwgID)
                            {
                                // Points in another drawing are followed by a recursive call that
                                // appends to the same Segments list and returns it. The result is
                                // added with AddRange only when it is a different list, so entries
                                // are not doubled.
                                var new_segments = GetListOfSegmentsByDwgs(
                                   other_point.DwgID, SearchType,
                                   other_point.Position, other_point.Position,
                                   LineType, LineName,
                                   Segments, FoundPoints, FoundRisers);

                                if (!ReferenceEquals(new_segments, Segments))
                                    Segments.AddRange(new_segments);
                            }
                            else
                            {
                                // A linked point in the same drawing is queued for the next round
                                // with itself as both tuple items, so any segment leaving it is
                                // accepted; Tuple equality compares the points by value, so it is
                                // queued once.
                                if (
                                !find_points2.Contains(new Tuple<Point3d?, Point3d?>(other_point.Position, other_point.Position)) &&
                                !find_exist)
                                    find_points2.Add(new Tuple<Point3d?, Point3d?>(other_point.Position, other_point.Position));

                            }

                        }
                    }
                }
                // The next round searches only the points reached in this one.
                find_points = find_points2;
                if (find_points.Count == 0)
                {
                    repeat = false;
                }
            }
            // This is the same list instance that was passed in as Segments, when one was given.
            return Segments;
        }


        public static List<StructPoints> GetPointsFromOtherDwg(string DwgID, int SearchType, Point3d StartPoint)
        {
            // Collects linked points for StartPoint from up to four sources; before a new
            // StructPoints is created, OtherPoints is searched for an entry with the same drawing
            // and position.
            List<StructPoints> OtherPoints = new List<StructPoints>();
            // Handles of risers and breaks already expanded in this call; the list starts empty on
            // every call and is separate from the caller's FoundRisers.
            List<string> FoundRisers = new List<string>();

            StructPoints other_point;


            // SearchType is a bit mask: a source is searched when its flag bit is set, or when
            // SearchType equals SEARCH_ALL exactly.
            if ((SearchType & Globals.SEARCH_UNITS) == Globals.SEARCH_UNITS
            || (SearchType == Globals.SEARCH_ALL))
            {
                foreach (var unit in Globals.UnitList)
                {
                    // For a unit at the start point, the ends of segments lying on its container
                    // outline become linked points carrying the unit's line names.
                    if (unit.Position == StartPoint)
                    {
                        foreach (var container in Globals.ContainerList)
                        {
                            if (container.OwnerHandle == unit.Handle)
                            {
                                var polyline = UtilsGraphic.CreatePolylineByContainer(container);
                                foreach (var Seg in Globals.LineList)
                                {
                                    // A segment belongs to the container's drawing when the
                                    // container's stored HashCode string equals the hash of the
                                    // segment's DwgID.
                                    if (Seg.DwgID.GetHashCode().ToString() == container.HashCode)
                                    {


                                        if (UtilsGraphic.IsPointOnPolyline(polyline, Seg.StartPoint.Value))
                                        {

                                            other_point = OtherPoints.Find(Item => Item.DwgID == DwgID && Item.Position == Seg.StartPoint.Value);
                                            if (other_point == null)
                                            {
                                                other_point = new StructPoints();
                                                other_point.Position = Seg.StartPoint.Value;
                                                other_point.DwgID = Seg.DwgID;
                                                other_point.LineNames = unit.LineNames;
                                                OtherPoints.Add(other_point);
                                            }

                                        }

                                        if (UtilsGraphic.IsPointOnPolyline(polyline, Seg.EndPoint.Value))
                                        {

                                            other_point = OtherPoints.Find(Item => Item.DwgID == Seg.DwgID && Item.Position == Seg.EndPoint.Value);
                                            if (other_point == null)
                                            {
                                                other_point = new StructPoints();
                                                other_point.Position = Seg.EndPoint.Value;
                                                other_point.DwgID = Seg.DwgID;
                                                other_point.LineNames = unit.LineNames;
                                                OtherPoints.Add(other_point);
                                            }

                                        }
                                    }
                                }
                                // Only the first container owned by the unit is used.
                                break;
                            }
                        }
                        // Only the first unit positioned at StartPoint is used.
                        break;
                    }
                }
            }

            if ((SearchType & Globals.SEARCH_RISERS) == Globals.SEARCH_RISERS
            || (SearchType == Globals.SEARCH_ALL))
            {
                foreach (var Riser in Globals.RiserList)
                {
                    // For a riser of the given drawing at the start point, every other riser with
                    // the same RiserName (different handle) becomes a linked point, with line
                    // names fetched for that riser.
                    if (Riser.Position == StartPoint && Riser.DwgID == DwgID && FoundRisers.IndexOf(Riser.Handle) < 0)
                    {
                        FoundRisers.Add(Riser.Handle);
                        foreach (var Riser2 in Globals.RiserList)
                        {
                            if (Riser2.RiserName == Riser.RiserName && Riser2.Handle != Riser.Handle)
                            {

                                other_point = OtherPoints.Find(Item => Item.DwgID == Riser.DwgID && Item.Position == Riser2.Position);
                                if (other_point == null)
                                {
                                    other_point = new StructPoints();
                                    other_point.Position = Riser2.Position;
                                    other_point.DwgID = Riser2.DwgID;
                                    other_point.LineNames = RiserUtils.GetRisersLineNamesIn(Riser2.Handle, Riser2.RiserName);
                                    OtherPoints.Add(other_point);
                                }
                            }
                        }
                    }
                }
            }

            if ((SearchType & Globals.SEARCH_BREAKS) == Globals.SEARCH_BREAKS
            || (SearchType == Globals.SEARCH_ALL))
            {
                foreach (var Break in Globals.BreakList)
                {
                    // Breaks are paired the same way by BreakName, reusing the break's own
                    // LineNames, and their handles go into the same FoundRisers list.
                    if (Break.Position == StartPoint && Break.DwgID == DwgID && FoundRisers.IndexOf(Break.Handle) < 0)
                    {
                        FoundRisers.Add(Break.Handle);
                        foreach (var Break2 in Globals.BreakList)
                        {
                            if (Break2.BreakName == Break.BreakName && Break2.Handle != Break.Handle)
                            {

                                other_point = OtherPoints.Find(Item => Item.DwgID == Break2.DwgID && Item.Position == Break2.Position);
                                if (other_point == null)
                                {
                                    other_point = new StructPoints();
                                    other_point.Position = Break2.Position;
                                    other_point.DwgID = Break2.DwgID;
                                    other_point.LineNames = Break2.LineNames;
                                    OtherPoints.Add(other_point);
                                }
                            }
                        }
                    }
                }
            }


            // Runs for every SearchType: when StartPoint lies on a container's outline, the
            // position of its owning unit becomes a linked point, the reverse of the unit search
            // above.
            foreach (var Container in Globals.ContainerList)
            {
                var polyline = UtilsGraphic.CreatePolylineByContainer(Container);
                if (UtilsGraphic.IsPointOnPolyline(polyline, StartPoint))
                {

                    // A container whose owner is not in UnitList adds nothing.
                    UnitRecord Unit = Globals.UnitList.Find(Item => Item.Handle == Container.OwnerHandle);

                    if (Unit != null)
                    {

                        other_point = OtherPoints.Find(Item => Item.DwgID == Unit.DwgID && Item.Position == Unit.Position);
                        if (other_point == null)
                        {
                            other_point = new StructPoints();
                            other_point.Position = Unit.Position;
                            other_point.DwgID = Unit.DwgID;
                            other_point.LineNames = Unit.LineNames;
                            OtherPoints.Add(other_point);
                        }

                    }

                }
            }

            return OtherPoints;
        }


        public static List<string> GetUgoInContainers()
        {
            // Handles of Globals.UgoList items lying inside containers owned by units of type
            // "cabinet", each handle listed once.
            List<string> UgoIn = new List<string>();
            foreach (var unit in Globals.UnitList)
            {
                if (unit.Type == "cabinet")
                {
                    foreach (var container in Globals.ContainerList)
                    {
                        if (container.OwnerHandle == unit.Handle)
                        {
                            foreach (var ugo in Globals.UgoList)
                            {
                                // Uses the same hash link between drawing and container as
                                // GetPointsFromOtherDwg.
                                if (ugo.DwgID.GetHashCode().ToString() == container.HashCode)
                                {
                                    // Inclusive box test in which LeftTop holds the minimum X and
                                    // maximum Y and RightBottom holds the maximum X and minimum Y.
                                    // Example: with LeftTop (0,10) and RightBottom (20,0), (5,5)
                                    // and (20,0) pass and (25,5) fails.
                                    if ((ugo.Position.X >= container.LeftTop.X && ugo.Position.X <= container.RightBottom.X &&
                                         ugo.Position.Y >= container.RightBottom.Y && ugo.Position.Y <= container.LeftTop.Y)
                                         &&
                                         UgoIn.IndexOf(ugo.Handle) < 0)
                                    {
                                        UgoIn.Add(ugo.Handle);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return UgoIn;
        }


        // Функция получает отрезки около определенной точки
        public static List<CabelRecord> GetNearSegments(string DwgID, List<CabelRecord> Segments, Point3d StartPoint, List<StructPoints> OtherPoints, string LineType = "")
        {
            // Results go into a new list; Segments itself is not changed.
            List<CabelRecord> NewSegments = new List<CabelRecord>();
            Point3d? other_start_point;
            // other_start_point works only as a flag: it is set when the segment lies in DwgID and
            // one of its ends is StartPoint.
            foreach (var Seg in Segments)
            {
                if (Seg.StartPoint == StartPoint && Seg.DwgID == DwgID)
                {
                    other_start_point = Seg.EndPoint;
                }
                else
                if (Seg.EndPoint == StartPoint && Seg.DwgID == DwgID)
                {
                    other_start_point = Seg.StartPoint;
                }
                else
                {
                    other_start_point = null;
                }

                // An empty LineType accepts every segment; otherwise the segment type must be
                // non-empty and equal to it.
                bool ok = (LineType == "" || (LineType != "" && Seg.type != "" && Seg.type == LineType)) ? true : false;

                if (ok && !NewSegments.Contains(Seg))
                {
                    if (other_start_point != null)
                    {
                        NewSegments.Add(Seg);
                    }
                    else
                    if (OtherPoints != null)
                    {
                        // A segment that does not touch StartPoint in this drawing is kept only
                        // when it lies in another drawing and one of its ends is a position in
                        // OtherPoints.
                        foreach (StructPoints OP in OtherPoints)
                        {
                            if (Seg.StartPoint != OP.Position && Seg.EndPoint != OP.Position) continue;
                            if (Seg.DwgID != DwgID) NewSegments.Add(Seg);
                        }
                    }
                }
            }
            return NewSegments;
        }


        // Функция объединяет Сегменты из списка Segment2 в Segment1
        public static List<CabelRecord> UnifySegments(List<CabelRecord> Segments1, List<CabelRecord> Segments2)
        {
            // Appends in place: Segments1 is changed and returned as the same instance, and
            // duplicates are kept; DeleteSameSegments can remove them afterwards.
            foreach (var Segment2 in Segments2)
            {
                Segments1.Add(Segment2);
            }
            return Segments1;
        }


        // Функция удаляет одинаковые сегменты
        public static List<CabelRecord> DeleteSameSegments(List<CabelRecord> Segments)
        {
            // Keeps the first segment for each pair of endpoints, taken in either direction, and
            // keeps the input order. Example: (0,0)-(1,0), (1,0)-(0,0), (0,0)-(2,0) gives the
            // first and third. Each entry is checked against all kept ones, so work grows with the
            // square of the count.
            List<CabelRecord> NewSegments = new List<CabelRecord>();
            foreach (var Seg1 in Segments)
            {
                var check1 = NewSegments.Find(Seg => Seg.StartPoint == Seg1.StartPoint && Seg.EndPoint == Seg1.EndPoint);
                var check2 = NewSegments.Find(Seg => Seg.StartPoint == Seg1.EndPoint && Seg.EndPoint == Seg1.StartPoint);
                if (check1 == null && check2 == null)
                {
                    NewSegments.Add(Seg1);
                }
            }
            return NewSegments;
        }


        // Разбитие отрезка на точке и удаление исходного отрезка
        public static List<CabelRecord> DivideSegmentAtPoint(List<CabelRecord> Segments, ObjectId BreakLineID, Point3d pt1)
        {
            // NewSegments is the same list as Segments, so the input list is changed in place and
            // returned.
            var NewSegments = Segments;
            CabelRecord DivideSeg = null;
            // With a null id, or an id that is not in the list, the list comes back unchanged.
            if (BreakLineID != ObjectId.Null)
            {
                foreach (var Seg in Segments)
                {
                    if (Seg.SegID == BreakLineID)
                    {
                        DivideSeg = Seg;
                        break;
                    }
                }
                if (DivideSeg != null)
                {
                    CabelRecord tSeg = DivideSeg;
                    CabelRecord delSeg = Segments.Find(Item => Item.SegID == tSeg.SegID);
                    if (delSeg != null)
                    {
                        // The original is removed and both halves are appended at the end, so the
                        // list order changes.
                        Segments.Remove(delSeg);
                    }
                    // The first half keeps the original id and a handle string built from it,
                    // running from the start to pt1. Example: (0,0)-(10,0) split at (4,0) gives
                    // (0,0)-(4,0) here and (4,0)-(10,0) below. pt1 is not checked to lie on the
                    // segment.
                    Segments.Add(new CabelRecord(tSeg.SegID, tSeg.SegID.Handle.Value.ToString(), tSeg.DwgID, tSeg.lsName, tSeg.type, tSeg.StartPoint, pt1, tSeg.Path, tSeg.Cabel_ID, tSeg.XmlContent));
                    // The second half is tied to no database object: its id is ObjectId.Null and
                    // its handle is null.
                    Segments.Add(new CabelRecord(ObjectId.Null, null, tSeg.DwgID, tSeg.lsName, tSeg.type, pt1, tSeg.EndPoint, tSeg.Path, tSeg.Cabel_ID, tSeg.XmlContent));
                }
            }
            return NewSegments;
        }


        public static List<CabelRecord> GetSegmentsOfType(List<CabelRecord> Segments, string LineType)
        {
            // Returns new CabelRecord copies of segments whose type matches exactly
            // (case-sensitive), with the handle string rebuilt from SegID rather than copied.
            var NewSegments = new List<CabelRecord>();
            foreach (CabelRecord Seg in Segments)
            {
                if (Seg.type == LineType)
                {
                    NewSegments.Add(new CabelRecord(Seg.SegID, Seg.SegID.Handle.Value.ToString(), Seg.DwgID, Seg.lsName, Seg.type, Seg.StartPoint, Seg.EndPoint, Seg.Path, Seg.Cabel_ID, Seg.XmlContent));
                }
            }


            return NewSegments;
        }


        public static bool GetDependency(Point3d? StartPoint, Point3d? EndPoint, string SegmentType, List<CabelRecord> Segments, Point3dCollection Points)
        {
            // Depth-first walk from StartPoint along segments of SegmentType, never stepping back
            // to EndPoint, the point just come from; it returns true as soon as a point already in
            // Points is reached again, meaning the walk has closed a loop.
            bool result = false;

            // Points is shared through the recursion and records visited points; a null argument
            // gives a fresh collection used only by this call and the calls it makes.
            if (Points == null) Points = new Point3dCollection();
            // Example: for the triangle A-B, B-C, C-A, starting at A with EndPoint null, A, B and
            // C are added in turn, then from C the segment C-A leads back to A, and true is
            // returned all the way up.
            if (Points.IndexOf(StartPoint.Value) >= 0) return true;

            Points.Add(StartPoint.Value);


            foreach (var Seg in Segments)
            {

                if (Seg.StartPoint == StartPoint)
                {
                    if (Seg.EndPoint != EndPoint && Seg.type == SegmentType) result = GetDependency(Seg.EndPoint, Seg.StartPoint, SegmentType, Segments, Points);
                }
                if (Seg.EndPoint == StartPoint)
                {
                    if (Seg.StartPoint != EndPoint && Seg.type == SegmentType) result = GetDependency(Seg.StartPoint, Seg.EndPoint, SegmentType, Segments, Points);
                }
                // A later segment would overwrite result, so a true result is returned at once.
                if (result)
                {
                    return result;
                }
            }
            return result;
        }



        public static ObjectIdCollection GetSegmentsOfPoint(Database db, Transaction tr, Point3d? CabelPoint, string LineName)
        {
            // Collects ids of Line entities in the current space whose cable XML line_name equals
            // LineName and one of whose ends equals CabelPoint; tr must be an open transaction on
            // db.
            ObjectIdCollection SelColl = new ObjectIdCollection();

            // One XmlDocument is reused, and each LoadXml replaces its previous content.
            XmlDocument doc = new XmlDocument();

            var cur = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);

            foreach (ObjectId id in cur)
            {
                int pos = SelColl.IndexOf(id);
                if (pos == -1)
                {
                    string line_name;
                    DBObject dbObject = tr.GetObject(id, OpenMode.ForRead);
                    if (dbObject != null)
                    {
                        try
                        {
                            var ext_id = dbObject.ExtensionDictionary;
                            if (ext_id != ObjectId.Null)
                            {
                                var dbDic = (DBDictionary)tr.GetObject(ext_id, OpenMode.ForRead);
                                if (dbDic.Contains(Globals.KeyCabel))
                                {
                                    // The first value of the cable xrecord holds the XML text.
                                    ResultBuffer xrecordRb = GetXrecordByObject(tr, dbObject, Globals.KeyCabel);
                                    if (xrecordRb != null)
                                    {
                                        var args = xrecordRb.AsArray();
                                        string xmlstr = (args[0].Value).ToString();
                                        doc.LoadXml(xmlstr);
                                        var rootNode = doc.DocumentElement;
                                        // The leading // searches the whole document, so the first
                                        // cable element at any depth is used.
                                        var xmlCabelLine = rootNode.SelectSingleNode("//cable");
                                        if (xmlCabelLine != null)
                                        {
                                            // A missing line_name attribute reads as empty and so
                                            // matches only an empty LineName.
                                            line_name = XmlUtils.GetAttributValue(xmlCabelLine, "line_name", "");
                                            if (line_name == LineName)
                                            {
                                                // For an entity that is not a Line the cast gives
                                                // null and the member access throws; the catch below
                                                // then skips the object, and the same catch also
                                                // covers unparsable XML or an empty xrecord.
                                                if ((dbObject as Line).StartPoint == CabelPoint)
                                                {
                                                    SelColl.Add(dbObject.ObjectId);
                                                }
                                                if ((dbObject as Line).EndPoint == CabelPoint)
                                                {
                                                    SelColl.Add(dbObject.ObjectId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            //скипаем
                        }
                    }
                }
            }
            return SelColl;
        }
    }
}
