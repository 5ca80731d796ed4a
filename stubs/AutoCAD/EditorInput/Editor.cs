// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput), written for this project.
// The editor of a document: its messages go to the command line output, and every prompt takes
// the next typed line (CommandLine): "x,y" or "x,y,z" (or "@dx,dy" from the base point) for a
// point, hexadecimal handles for objects, a keyword, a number or text; an empty line is Enter,
// "esc" cancels, and no line left cancels too.
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    /// <summary>Where the cursor is: the computed point (the point as given: the stand-in has no snaps).</summary>
    public class InputPointContext
    {
        internal InputPointContext(Point3d point)
        {
            ComputedPoint = point;
        }

        public Point3d ComputedPoint { get; private set; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context)
        {
            Context = context;
        }

        public InputPointContext Context { get; private set; }
    }

    public sealed class Editor
    {
        private readonly Document document;
        private ObjectId[] implied = new ObjectId[0];
        private Point3d lastPoint = Point3d.Origin;

        // The current view: centre, size and direction.
        private Point2d viewCenter = new Point2d(0, 0);
        private double viewHeight = 297, viewWidth = 420;
        private Vector3d viewDirection = Vector3d.ZAxis;
        private Point3d viewTarget = Point3d.Origin;
        private double viewTwist;

        internal Editor(Document document)
        {
            this.document = document;
        }

        public Document Document
        {
            get { return document; }
        }

        /// <summary>Raised for every point given as input (the cursor "moves" there).</summary>
        public event PointMonitorEventHandler PointMonitor;

        /// <summary>The UCS of model space (kept in the database's UCSORG/UCSXDIR/UCSYDIR), UCS to world.</summary>
        public Matrix3d CurrentUserCoordinateSystem
        {
            get
            {
                Database db = document.Database;
                Vector3d x = db.Ucsxdir, y = db.Ucsydir;
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    db.Ucsorg, x, y, x.CrossProduct(y));
            }
            set
            {
                CoordinateSystem3d cs = value.CoordinateSystem3d;
                Database db = document.Database;
                db.Ucsorg = cs.Origin;
                db.Ucsxdir = cs.Xaxis;
                db.Ucsydir = cs.Yaxis;
            }
        }

        /// <summary>The viewport in use: the paper space viewport of a layout; model space has none here.</summary>
        public ObjectId CurrentViewportObjectId
        {
            get { return document.Database.TileMode ? ObjectId.Null : document.Database.PaperSpaceVportId; }
        }

        // ---- messages ----

        public void WriteMessage(string message)
        {
            CommandLine.Write(message ?? "");
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            CommandLine.Write(parameter == null || parameter.Length == 0 ? message ?? "" : string.Format(message, parameter));
        }

        // ---- display (nothing to show in the stand-in) ----

        public void Regen() { }

        public void ApplyCurDwgLayerTableChanges() { }

        /// <summary>A copy of the current view; change it and give it to SetCurrentView.</summary>
        public ViewTableRecord GetCurrentView()
        {
            ViewTableRecord view = new ViewTableRecord();
            view.CenterPoint = viewCenter;
            view.Height = viewHeight;
            view.Width = viewWidth;
            view.ViewDirection = viewDirection;
            view.Target = viewTarget;
            view.ViewTwist = viewTwist;
            return view;
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            viewCenter = value.CenterPoint;
            viewHeight = value.Height;
            viewWidth = value.Width;
            viewDirection = value.ViewDirection;
            viewTarget = value.Target;
            viewTwist = value.ViewTwist;
        }

        // ---- running commands from code ----

        /// <summary>
        /// Runs a command with its input, as typed: REGEN and REGENALL regenerate; other names
        /// go to the host's commands (CommandLine.CommandResolver) with the rest as their first answers.
        /// </summary>
        public void Command(params object[] parameter)
        {
            if (parameter == null || parameter.Length == 0) return;
            string name = Convert.ToString(parameter[0], CultureInfo.InvariantCulture).Trim().TrimStart('_', '.', '-').ToUpperInvariant();
            List<string> answers = new List<string>();
            for (int i = 1; i < parameter.Length; i++) answers.Add(InputText(parameter[i]));
            if (name == "REGEN" || name == "REGENALL")
            {
                Regen();
                return;
            }
            if (!CommandLine.RunCommand(name, answers))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown command: " + name);
        }

        private static string InputText(object value)
        {
            if (value is Point3d) { Point3d p = (Point3d)value; return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.X, p.Y, p.Z); }
            if (value is Point2d) { Point2d p = (Point2d)value; return string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y); }
            if (value is ObjectId) return ((ObjectId)value).Handle.ToString();
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // ---- prompts ----

        /// <summary>Shows the prompt and takes the next line; null means Cancel (esc, or no input left).</summary>
        private static string Ask(string prompt)
        {
            CommandLine.Write(prompt ?? "");
            string line = CommandLine.ReadAnswer();
            if (line == null)
            {
                CommandLine.Write("*Cancel*\n");
                return null;
            }
            CommandLine.Write(line + "\n");
            if (string.Equals(line.Trim(), "esc", StringComparison.OrdinalIgnoreCase)) return null;
            return line;
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return AcquirePoint(options.PromptText(), options.Keywords, options.AllowNone, options.UseBasePoint, options.BasePoint);
        }

        internal PromptPointResult AcquirePoint(string prompt, KeywordCollection keywords, bool allowNone, bool useBasePoint, Point3d basePoint)
        {
            while (true)
            {
                string line = Ask(prompt);
                if (line == null) return new PromptPointResult(PromptStatus.Cancel, "", new Point3d());
                if (line.Trim().Length == 0)
                {
                    if (allowNone) return new PromptPointResult(PromptStatus.None, "", new Point3d());
                    continue;
                }
                Keyword k = keywords.Match(line);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, k.GlobalName, new Point3d());
                Point3d point;
                if (TryParsePoint(line, useBasePoint ? basePoint : lastPoint, out point))
                {
                    Point3d world = point.TransformBy(CurrentUserCoordinateSystem);
                    lastPoint = point;
                    PointMonitorEventHandler monitor = PointMonitor;
                    if (monitor != null) monitor(this, new PointMonitorEventArgs(new InputPointContext(world)));
                    return new PromptPointResult(PromptStatus.OK, "", point);
                }
                CommandLine.Write("Invalid point.\n");
            }
        }

        /// <summary>
        /// A number, or a point from which the number is taken relative to the base point (the
        /// angle of the direction, or the distance). Angles are typed in degrees and given in radians.
        /// </summary>
        internal PromptDoubleResult AcquireDouble(string prompt, KeywordCollection keywords, bool allowNone, bool angle, bool useBasePoint, Point3d basePoint)
        {
            while (true)
            {
                string line = Ask(prompt);
                if (line == null) return new PromptDoubleResult(PromptStatus.Cancel, "", 0);
                if (line.Trim().Length == 0)
                {
                    if (allowNone) return new PromptDoubleResult(PromptStatus.None, "", 0);
                    continue;
                }
                Keyword k = keywords.Match(line);
                if (k != null) return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
                double number;
                if (double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return new PromptDoubleResult(PromptStatus.OK, "", angle ? number * Math.PI / 180.0 : number);
                Point3d point;
                Point3d from = useBasePoint ? basePoint : lastPoint;
                if (TryParsePoint(line, from, out point))
                {
                    lastPoint = point;
                    PointMonitorEventHandler monitor = PointMonitor;
                    if (monitor != null) monitor(this, new PointMonitorEventArgs(new InputPointContext(point.TransformBy(CurrentUserCoordinateSystem))));
                    double value = angle ? Math.Atan2(point.Y - from.Y, point.X - from.X) : from.DistanceTo(point);
                    if (angle && value < 0) value += 2 * Math.PI;
                    return new PromptDoubleResult(PromptStatus.OK, "", value);
                }
                CommandLine.Write(angle ? "Requires a valid angle or a point.\n" : "Requires a distance or a point.\n");
            }
        }

        /// <summary>"x,y", "x,y,z", or "@dx,dy[,dz]" relative to the given point.</summary>
        private static bool TryParsePoint(string text, Point3d relativeTo, out Point3d point)
        {
            point = new Point3d();
            string t = text.Trim();
            bool relative = t.StartsWith("@");
            if (relative) t = t.Substring(1);
            string[] parts = t.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            double[] v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            point = relative ? new Point3d(relativeTo.X + v[0], relativeTo.Y + v[1], relativeTo.Z + v[2]) : new Point3d(v[0], v[1], v[2]);
            return true;
        }

        /// <summary>
        /// Text: the whole line, or, when spaces are not allowed, its first word (a space ends the
        /// input, so the other words wait as the next lines). Enter gives "".
        /// </summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Ask(options.PromptText());
            if (line == null) return new PromptResult(PromptStatus.Cancel, "");
            Keyword k = options.Keywords.Match(line);
            if (k != null) return new PromptResult(PromptStatus.Keyword, k.GlobalName);
            if (!options.AllowSpaces)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                line = words.Length == 0 ? "" : words[0];
                if (words.Length > 1) CommandLine.AddFirst(new List<string>(words).GetRange(1, words.Length - 1));
            }
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                string line = Ask(options.PromptText());
                if (line == null) return new PromptIntegerResult(PromptStatus.Cancel, "", 0);
                if (line.Trim().Length == 0)
                {
                    if (options.AllowNone) return new PromptIntegerResult(PromptStatus.None, "", 0);
                    continue;
                }
                Keyword k = options.Keywords.Match(line);
                if (k != null) return new PromptIntegerResult(PromptStatus.Keyword, k.GlobalName, 0);
                int value;
                if (!int.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    CommandLine.Write("Requires an integer value.\n");
                    continue;
                }
                return new PromptIntegerResult(PromptStatus.OK, "", value);
            }
        }

        // ---- jigs ----

        /// <summary>
        /// Runs the jig once: its Sampler takes the next input; on a point it accepts, the jig
        /// updates (EntityJig.Update or DrawJig.WorldDraw) and the result is OK. Enter, a keyword,
        /// Esc or a rejected sample ends the drag with that status.
        /// </summary>
        public PromptResult Drag(Jig jig)
        {
            JigPrompts prompts = new JigPrompts(this);
            SamplerStatus status = jig.RunSampler(prompts);
            PromptResult input = prompts.LastResult ?? new PromptResult(PromptStatus.OK, "");
            if (input.Status != PromptStatus.OK) return input;
            if (status == SamplerStatus.Cancel) return new PromptResult(PromptStatus.Cancel, "");
            if (status == SamplerStatus.OK) jig.Show();
            return input;
        }

        // ---- selections ----

        public PromptSelectionResult SelectImplied()
        {
            List<ObjectId> ids = new List<ObjectId>();
            foreach (ObjectId id in implied)
                if (!id.IsNull && !id.IsErased && id.Database == document.Database) ids.Add(id);
            return Result(ids, SelectionMethod.PickPoint);
        }

        /// <summary>Sets the objects selected before a command (the pickfirst set).</summary>
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = selectedObjects == null ? new ObjectId[0] : (ObjectId[])selectedObjects.Clone();
        }

        public PromptSelectionResult SelectAll()
        {
            return SelectAll(null);
        }

        /// <summary>Every entity of model space and of the layouts that passes the filter.</summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            if (filter != null && !filter.IsValid) return new PromptSelectionResult(PromptStatus.Error, null);
            List<ObjectId> ids = new List<ObjectId>();
            foreach (Entity e in LayoutEntities())
                if (filter == null || filter.Matches(e)) ids.Add(e.ObjectId);
            return Result(ids, SelectionMethod.NonGraphical);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2)
        {
            return SelectCrossingWindow(pt1, pt2, null);
        }

        /// <summary>The entities of the current space whose extents touch the window (corners in UCS).</summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            Matrix3d ucs = CurrentUserCoordinateSystem;
            Point3d a = pt1.TransformBy(ucs), b = pt2.TransformBy(ucs);
            double minX = Math.Min(a.X, b.X), maxX = Math.Max(a.X, b.X);
            double minY = Math.Min(a.Y, b.Y), maxY = Math.Max(a.Y, b.Y);
            return SelectByExtents(filter, SelectionMethod.Crossing,
                ext => ext.MinPoint.X <= maxX && ext.MaxPoint.X >= minX && ext.MinPoint.Y <= maxY && ext.MaxPoint.Y >= minY);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon)
        {
            return SelectCrossingPolygon(polygon, null);
        }

        /// <summary>The entities of the current space whose extents touch the polygon (vertices in UCS).</summary>
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            Matrix3d ucs = CurrentUserCoordinateSystem;
            List<Point2d> poly = new List<Point2d>();
            foreach (Point3d p in polygon)
            {
                Point3d w = p.TransformBy(ucs);
                poly.Add(new Point2d(w.X, w.Y));
            }
            if (poly.Count < 3) return new PromptSelectionResult(PromptStatus.Error, null);
            return SelectByExtents(filter, SelectionMethod.Crossing, ext => BoxTouchesPolygon(ext, poly));
        }

        public PromptSelectionResult SelectFence(Point3dCollection fence)
        {
            return SelectFence(fence, null);
        }

        /// <summary>The entities of the current space whose extents the fence line crosses (vertices in UCS).</summary>
        public PromptSelectionResult SelectFence(Point3dCollection fence, SelectionFilter filter)
        {
            Matrix3d ucs = CurrentUserCoordinateSystem;
            List<Point2d> line = new List<Point2d>();
            foreach (Point3d p in fence)
            {
                Point3d w = p.TransformBy(ucs);
                line.Add(new Point2d(w.X, w.Y));
            }
            if (line.Count < 2) return new PromptSelectionResult(PromptStatus.Error, null);
            return SelectByExtents(filter, SelectionMethod.Fence, ext => BoxTouchesFence(ext, line));
        }

        public PromptSelectionResult GetSelection()
        {
            return GetSelection(new PromptSelectionOptions(), null);
        }

        public PromptSelectionResult GetSelection(SelectionFilter filter)
        {
            return GetSelection(new PromptSelectionOptions(), filter);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            return GetSelection(options, null);
        }

        /// <summary>
        /// Takes a line of handles (hexadecimal, separated by spaces or commas), or "all" for every
        /// entity of the current space; the objects that pass the filter are selected.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            if (filter != null && !filter.IsValid) return new PromptSelectionResult(PromptStatus.Error, null);
            string message = string.IsNullOrEmpty(options.MessageForAdding) ? "\nSelect objects: " : options.MessageForAdding + ": ";
            string line = Ask(message);
            if (line == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            List<ObjectId> ids = new List<ObjectId>();
            SelectionMethod method = SelectionMethod.PickPoint;
            if (string.Equals(line.Trim(), "all", StringComparison.OrdinalIgnoreCase))
            {
                method = SelectionMethod.NonGraphical;
                foreach (Entity e in SpaceEntities())
                    if (filter == null || filter.Matches(e)) ids.Add(e.ObjectId);
            }
            else
            {
                foreach (string token in line.Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Entity e = FindEntity(token);
                    if (e == null)
                    {
                        CommandLine.Write("No object with handle " + token + ".\n");
                        continue;
                    }
                    if (filter != null && !filter.Matches(e)) continue;
                    if (ids.Contains(e.ObjectId)) continue;
                    ids.Add(e.ObjectId);
                    if (options.SingleOnly) break;
                }
            }
            CommandLine.Write(ids.Count + " found\n");
            return Result(ids, method);
        }

        private static PromptSelectionResult Result(List<ObjectId> ids, SelectionMethod method)
        {
            if (ids.Count == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids, method));
        }

        /// <summary>The entity of the active database with this hexadecimal handle, or null.</summary>
        private Entity FindEntity(string hex)
        {
            long value;
            if (!long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) || value <= 0) return null;
            Entity e = document.Database.Lookup(value) as Entity;
            return e == null || e.IsErased ? null : e;
        }

        private PromptSelectionResult SelectByExtents(SelectionFilter filter, SelectionMethod method, Func<Extents3d, bool> touches)
        {
            if (filter != null && !filter.IsValid) return new PromptSelectionResult(PromptStatus.Error, null);
            List<ObjectId> ids = new List<ObjectId>();
            foreach (Entity e in SpaceEntities())
            {
                Extents3d ext;
                try { ext = e.GeometricExtents; }
                catch (Runtime.Exception) { continue; }
                if (touches(ext) && (filter == null || filter.Matches(e))) ids.Add(e.ObjectId);
            }
            return Result(ids, method);
        }

        /// <summary>The entities of the current space (model space, or the current layout).</summary>
        private IEnumerable<Entity> SpaceEntities()
        {
            return Entities(document.Database.CurrentSpaceId);
        }

        /// <summary>The entities of model space and of every layout.</summary>
        private IEnumerable<Entity> LayoutEntities()
        {
            BlockTable table = document.Database.Lookup(document.Database.BlockTableId.Handle.Value) as BlockTable;
            if (table == null) yield break;
            foreach (ObjectId btrId in table)
            {
                BlockTableRecord btr = document.Database.Lookup(btrId.Handle.Value) as BlockTableRecord;
                if (btr == null || btr.IsErased || !btr.IsLayout) continue;
                foreach (Entity e in Entities(btrId)) yield return e;
            }
        }

        private IEnumerable<Entity> Entities(ObjectId spaceId)
        {
            BlockTableRecord space = document.Database.Lookup(spaceId.Handle.Value) as BlockTableRecord;
            if (space == null) yield break;
            List<ObjectId> ids = new List<ObjectId>();
            foreach (ObjectId id in space) ids.Add(id);
            foreach (ObjectId id in ids)
            {
                Entity e = document.Database.Lookup(id.Handle.Value) as Entity;
                if (e != null && !e.IsErased) yield return e;
            }
        }

        private static bool BoxTouchesPolygon(Extents3d ext, List<Point2d> poly)
        {
            double minX = ext.MinPoint.X, minY = ext.MinPoint.Y, maxX = ext.MaxPoint.X, maxY = ext.MaxPoint.Y;
            // A polygon vertex inside the box.
            foreach (Point2d p in poly)
                if (p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY) return true;
            // A box corner inside the polygon.
            Point2d[] corners = { new Point2d(minX, minY), new Point2d(maxX, minY), new Point2d(maxX, maxY), new Point2d(minX, maxY) };
            foreach (Point2d c in corners)
                if (InsidePolygon(c, poly)) return true;
            // An edge of the polygon crossing an edge of the box.
            for (int i = 0; i < poly.Count; i++)
            {
                Point2d p1 = poly[i], p2 = poly[(i + 1) % poly.Count];
                for (int j = 0; j < 4; j++)
                    if (SegmentsCross(p1, p2, corners[j], corners[(j + 1) % 4])) return true;
            }
            return false;
        }

        private static bool BoxTouchesFence(Extents3d ext, List<Point2d> line)
        {
            double minX = ext.MinPoint.X, minY = ext.MinPoint.Y, maxX = ext.MaxPoint.X, maxY = ext.MaxPoint.Y;
            foreach (Point2d p in line)
                if (p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY) return true;
            Point2d[] corners = { new Point2d(minX, minY), new Point2d(maxX, minY), new Point2d(maxX, maxY), new Point2d(minX, maxY) };
            for (int i = 0; i + 1 < line.Count; i++)
                for (int j = 0; j < 4; j++)
                    if (SegmentsCross(line[i], line[i + 1], corners[j], corners[(j + 1) % 4])) return true;
            return false;
        }

        private static bool InsidePolygon(Point2d p, List<Point2d> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y)
                    && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside;
        }

        private static bool SegmentsCross(Point2d a, Point2d b, Point2d c, Point2d d)
        {
            double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return d1 * d2 <= 0 && d3 * d4 <= 0
                && Math.Max(Math.Min(a.X, b.X), Math.Min(c.X, d.X)) <= Math.Min(Math.Max(a.X, b.X), Math.Max(c.X, d.X))
                && Math.Max(Math.Min(a.Y, b.Y), Math.Min(c.Y, d.Y)) <= Math.Min(Math.Max(a.Y, b.Y), Math.Max(c.Y, d.Y));
        }

        private static double Cross(Point2d o, Point2d a, Point2d b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
