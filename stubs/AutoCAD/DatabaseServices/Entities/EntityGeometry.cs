// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// The plane math behind the curves: straight segments and circular arcs (arcs lie in planes parallel
// to XY), their lengths, points, closest points, boxes and intersections.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// One piece of a curve: a straight segment (X0..Z1) or an arc (centre Cx,Cy at height Z0, radius R,
    /// start angle A0, signed sweep S, counter-clockwise positive). P0..P1 is the curve parameter range
    /// of the piece; the parameter grows in proportion to the length along it.
    /// </summary>
    internal struct Seg
    {
        public bool IsArc;
        public double X0, Y0, Z0, X1, Y1, Z1;
        public double Cx, Cy, R, A0, S;
        public double P0, P1;

        public static Seg Line(Point3d a, Point3d b, double p0, double p1)
        {
            return new Seg { X0 = a.X, Y0 = a.Y, Z0 = a.Z, X1 = b.X, Y1 = b.Y, Z1 = b.Z, P0 = p0, P1 = p1 };
        }

        public static Seg Arc(double cx, double cy, double z, double r, double a0, double sweep, double p0, double p1)
        {
            var s = new Seg { IsArc = true, Cx = cx, Cy = cy, Z0 = z, Z1 = z, R = r, A0 = a0, S = sweep, P0 = p0, P1 = p1 };
            s.X0 = cx + r * Math.Cos(a0); s.Y0 = cy + r * Math.Sin(a0);
            s.X1 = cx + r * Math.Cos(a0 + sweep); s.Y1 = cy + r * Math.Sin(a0 + sweep);
            return s;
        }

        /// <summary>The arc of a polyline segment from a to b with the given bulge (tan of a quarter of the sweep).</summary>
        public static Seg Bulge(Point3d a, Point3d b, double bulge, double p0, double p1)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double c = Math.Sqrt(dx * dx + dy * dy);
            if (bulge == 0 || c == 0) return Line(a, b, p0, p1);
            double s = c / 2;
            double d = s * (1 - bulge * bulge) / (2 * bulge);
            double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2;
            double nx = -dy / c, ny = dx / c;
            double cx = mx + nx * d, cy = my + ny * d;
            double r = s * (1 + bulge * bulge) / (2 * Math.Abs(bulge));
            double a0 = Math.Atan2(a.Y - cy, a.X - cx);
            var seg = Arc(cx, cy, a.Z, r, a0, 4 * Math.Atan(bulge), p0, p1);
            seg.X0 = a.X; seg.Y0 = a.Y; seg.X1 = b.X; seg.Y1 = b.Y;
            return seg;
        }

        public double Length
        {
            get
            {
                if (IsArc) return R * Math.Abs(S);
                double dx = X1 - X0, dy = Y1 - Y0, dz = Z1 - Z0;
                return Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
        }

        public Point3d Start { get { return new Point3d(X0, Y0, Z0); } }
        public Point3d End { get { return new Point3d(X1, Y1, Z1); } }

        /// <summary>The point at fraction t (0 at the start, 1 at the end) of the piece.</summary>
        public Point3d At(double t)
        {
            if (IsArc)
            {
                double a = A0 + S * t;
                return new Point3d(Cx + R * Math.Cos(a), Cy + R * Math.Sin(a), Z0);
            }
            return new Point3d(X0 + (X1 - X0) * t, Y0 + (Y1 - Y0) * t, Z0 + (Z1 - Z0) * t);
        }

        /// <summary>Fraction of the point on the piece (or its extension) nearest to p.</summary>
        public double ClosestFraction(Point3d p, bool extend)
        {
            if (IsArc)
            {
                if (R == 0 || S == 0) return 0;
                double ang = Math.Atan2(p.Y - Cy, p.X - Cx);
                double d = SegMath.Norm((ang - A0) * Math.Sign(S));
                double t = d / Math.Abs(S);
                if (t <= 1 || extend) return t;
                // Beyond the arc's end: whichever end is nearer.
                double toEnd = d - Math.Abs(S), toStart = 2 * Math.PI - d;
                return toEnd < toStart ? 1 : 0;
            }
            double dx = X1 - X0, dy = Y1 - Y0, dz = Z1 - Z0;
            double len2 = dx * dx + dy * dy + dz * dz;
            if (len2 == 0) return 0;
            double u = ((p.X - X0) * dx + (p.Y - Y0) * dy + (p.Z - Z0) * dz) / len2;
            if (!extend) u = Math.Max(0, Math.Min(1, u));
            return u;
        }

        public void AddToBox(ref double minX, ref double minY, ref double minZ, ref double maxX, ref double maxY, ref double maxZ)
        {
            SegMath.Add(X0, Y0, Z0, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
            SegMath.Add(X1, Y1, Z1, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
            if (!IsArc) return;
            for (int k = 0; k < 4; k++)
            {
                double q = k * Math.PI / 2;
                if (SegMath.AngleOnArc(q, A0, S, 0))
                    SegMath.Add(Cx + R * Math.Cos(q), Cy + R * Math.Sin(q), Z0, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
            }
        }
    }

    internal static class SegMath
    {
        private const double Eps = 1e-9;

        /// <summary>The angle brought into [0, 2π).</summary>
        public static double Norm(double a)
        {
            double twoPi = 2 * Math.PI;
            a %= twoPi;
            if (a < 0) a += twoPi;
            if (a >= twoPi) a -= twoPi;
            return a;
        }

        /// <summary>Whether angle a lies on the arc from a0 with signed sweep s (tol in radians).</summary>
        public static bool AngleOnArc(double a, double a0, double s, double tol)
        {
            if (Math.Abs(s) >= 2 * Math.PI - tol) return true;
            double d = Norm((a - a0) * Math.Sign(s == 0 ? 1 : s));
            return d <= Math.Abs(s) + tol || d >= 2 * Math.PI - tol;
        }

        public static void Add(double x, double y, double z, ref double minX, ref double minY, ref double minZ, ref double maxX, ref double maxY, ref double maxZ)
        {
            if (x < minX) minX = x; if (y < minY) minY = y; if (z < minZ) minZ = z;
            if (x > maxX) maxX = x; if (y > maxY) maxY = y; if (z > maxZ) maxZ = z;
        }

        /// <summary>The box around the pieces, null for none.</summary>
        public static Extents3d? Box(List<Seg> segs)
        {
            if (segs.Count == 0) return null;
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
            foreach (Seg s in segs) s.AddToBox(ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
            return new Extents3d(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ));
        }

        public static Extents3d? Box(IEnumerable<Point3d> points)
        {
            bool any = false;
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
            foreach (Point3d p in points)
            {
                any = true;
                Add(p.X, p.Y, p.Z, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
            }
            if (!any) return null;
            return new Extents3d(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ));
        }

        /// <summary>Joins two optional boxes.</summary>
        public static Extents3d? Union(Extents3d? a, Extents3d? b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return Box(new[] { a.Value.MinPoint, a.Value.MaxPoint, b.Value.MinPoint, b.Value.MaxPoint });
        }

        /// <summary>The box of a box after a transform (its eight corners transformed).</summary>
        public static Extents3d? Transform(Extents3d? box, Matrix3d m)
        {
            if (box == null) return null;
            Point3d a = box.Value.MinPoint, b = box.Value.MaxPoint;
            var corners = new List<Point3d>();
            for (int i = 0; i < 8; i++)
                corners.Add(new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z).TransformBy(m));
            return Box(corners);
        }

        /// <summary>How much the transform scales lengths in the XY plane (square root of the area factor).</summary>
        public static double ScaleOf(Matrix3d m)
        {
            Vector3d x = new Vector3d(1, 0, 0).TransformBy(m);
            Vector3d y = new Vector3d(0, 1, 0).TransformBy(m);
            double cross = x.X * y.Y - x.Y * y.X;
            double s = Math.Sqrt(Math.Abs(cross));
            if (s == 0) s = Math.Sqrt(x.X * x.X + x.Y * x.Y + x.Z * x.Z);
            return s;
        }

        /// <summary>True when the transform mirrors the XY plane.</summary>
        public static bool Mirrors(Matrix3d m)
        {
            Vector3d x = new Vector3d(1, 0, 0).TransformBy(m);
            Vector3d y = new Vector3d(0, 1, 0).TransformBy(m);
            return x.X * y.Y - x.Y * y.X < 0;
        }

        /// <summary>The angle of the X axis after the transform, in the XY plane.</summary>
        public static double RotationOf(Matrix3d m)
        {
            Vector3d x = new Vector3d(1, 0, 0).TransformBy(m);
            return Math.Atan2(x.Y, x.X);
        }

        /// <summary>Transforms an angle measured in the XY plane (a direction).</summary>
        public static double TransformAngle(double angle, Matrix3d m)
        {
            Vector3d v = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0).TransformBy(m);
            return Norm(Math.Atan2(v.Y, v.X));
        }

        /// <summary>A piece after a transform (an arc is rebuilt through its transformed start, middle and end).</summary>
        public static Seg TransformSeg(Seg s, Matrix3d m)
        {
            if (!s.IsArc) return Seg.Line(s.Start.TransformBy(m), s.End.TransformBy(m), s.P0, s.P1);
            Point3d a = s.Start.TransformBy(m), b = s.At(0.5).TransformBy(m), c = s.End.TransformBy(m);
            Point3d center = new Point3d(s.Cx, s.Cy, s.Z0).TransformBy(m);
            double r = Math.Sqrt((a.X - center.X) * (a.X - center.X) + (a.Y - center.Y) * (a.Y - center.Y));
            double a0 = Math.Atan2(a.Y - center.Y, a.X - center.X);
            double am = Math.Atan2(b.Y - center.Y, b.X - center.X);
            double a1 = Math.Atan2(c.Y - center.Y, c.X - center.X);
            // The direction follows the middle point: a mirror turns a counter-clockwise arc clockwise.
            bool ccw = Math.Abs(s.S) >= 2 * Math.PI - 1e-12 ? !Mirrors(m) : Norm(am - a0) <= Norm(a1 - a0);
            double sweep;
            if (Math.Abs(s.S) >= 2 * Math.PI - 1e-12) sweep = ccw ? 2 * Math.PI : -2 * Math.PI;
            else sweep = ccw ? Norm(a1 - a0) : -Norm(a0 - a1);
            var t = Seg.Arc(center.X, center.Y, center.Z, r, a0, sweep, s.P0, s.P1);
            t.X0 = a.X; t.Y0 = a.Y; t.X1 = c.X; t.Y1 = c.Y;
            return t;
        }

        /// <summary>Adds the intersections of two pieces to found, skipping points already there.</summary>
        public static void Intersect(Seg a, Seg b, bool extendA, bool extendB, List<Point3d> found)
        {
            var pts = new List<double[]>(); // {ta, tb}
            if (!a.IsArc && !b.IsArc) LineLine(a, b, pts);
            else if (!a.IsArc) LineArc(a, b, extendB, pts, false);
            else if (!b.IsArc) LineArc(b, a, extendA, pts, true);
            else ArcArc(a, b, extendA, extendB, pts);
            foreach (double[] t in pts)
            {
                if (!a.IsArc && !extendA && (t[0] < -Eps || t[0] > 1 + Eps)) continue;
                if (!b.IsArc && !extendB && (t[1] < -Eps || t[1] > 1 + Eps)) continue;
                Point3d pa = a.At(t[0]);
                Point3d pb = b.At(t[1]);
                double tolZ = 1e-6 * Math.Max(1, Math.Abs(pa.Z) + Math.Abs(pb.Z));
                if (Math.Abs(pa.Z - pb.Z) > tolZ) continue;
                bool dup = false;
                foreach (Point3d f in found)
                    if (Math.Abs(f.X - pa.X) < 1e-9 && Math.Abs(f.Y - pa.Y) < 1e-9 && Math.Abs(f.Z - pa.Z) < 1e-9) { dup = true; break; }
                if (!dup) found.Add(pa);
            }
        }

        private static void LineLine(Seg a, Seg b, List<double[]> pts)
        {
            double dax = a.X1 - a.X0, day = a.Y1 - a.Y0;
            double dbx = b.X1 - b.X0, dby = b.Y1 - b.Y0;
            double den = dax * dby - day * dbx;
            double scale = Math.Max(1e-300, Math.Sqrt((dax * dax + day * day) * (dbx * dbx + dby * dby)));
            double ex = b.X0 - a.X0, ey = b.Y0 - a.Y0;
            if (Math.Abs(den) <= 1e-12 * scale)
            {
                // Parallel: collinear pieces meet only where an end of one touches an end of the other.
                double la = dax * dax + day * day;
                if (la == 0) return;
                double off = Math.Abs(ex * day - ey * dax) / Math.Sqrt(la);
                if (off > 1e-9) return;
                Point3d[] ends = { a.Start, a.End };
                Point3d[] bends = { b.Start, b.End };
                int touches = 0; double[] hit = null;
                for (int i = 0; i < 2; i++)
                    for (int j = 0; j < 2; j++)
                        if (Math.Abs(ends[i].X - bends[j].X) < 1e-9 && Math.Abs(ends[i].Y - bends[j].Y) < 1e-9) { touches++; hit = new double[] { i, j }; }
                // Overlapping collinear pieces have no single intersection point.
                if (touches == 1)
                {
                    double ta = hit[0], tb = hit[1];
                    double ua = (((b.X0 - a.X0) * dax + (b.Y0 - a.Y0) * day) / la);
                    double ub = (((b.X1 - a.X0) * dax + (b.Y1 - a.Y0) * day) / la);
                    double lo = Math.Min(ua, ub), hi = Math.Max(ua, ub);
                    // The other piece must lie beyond the touching end, not over this one.
                    if ((ta == 0 && hi <= Eps) || (ta == 1 && lo >= 1 - Eps)) pts.Add(new[] { ta, tb });
                }
                return;
            }
            double t = (ex * dby - ey * dbx) / den;
            double u = (ex * day - ey * dax) / den;
            pts.Add(new[] { t, u });
        }

        private static void LineArc(Seg l, Seg c, bool extendArc, List<double[]> pts, bool swapped)
        {
            double dx = l.X1 - l.X0, dy = l.Y1 - l.Y0;
            double fx = l.X0 - c.Cx, fy = l.Y0 - c.Cy;
            double qa = dx * dx + dy * dy;
            if (qa == 0) return;
            double qb = 2 * (fx * dx + fy * dy);
            double qc = fx * fx + fy * fy - c.R * c.R;
            double disc = qb * qb - 4 * qa * qc;
            double tolDisc = 1e-9 * Math.Max(qb * qb, Math.Abs(4 * qa * qc));
            if (disc < -tolDisc) return;
            var ts = new List<double>();
            if (Math.Abs(disc) <= tolDisc) ts.Add(-qb / (2 * qa));
            else
            {
                double sq = Math.Sqrt(disc);
                ts.Add((-qb - sq) / (2 * qa));
                ts.Add((-qb + sq) / (2 * qa));
            }
            foreach (double t in ts)
            {
                double px = l.X0 + dx * t, py = l.Y0 + dy * t;
                double ang = Math.Atan2(py - c.Cy, px - c.Cx);
                if (!extendArc && !AngleOnArc(ang, c.A0, c.S, 1e-9)) continue;
                double u = c.S == 0 ? 0 : Norm((ang - c.A0) * Math.Sign(c.S)) / Math.Abs(c.S);
                if (u > 1 + 1e-9 && !extendArc && Norm((ang - c.A0) * Math.Sign(c.S)) >= 2 * Math.PI - 1e-9) u = 0;
                pts.Add(swapped ? new[] { u, t } : new[] { t, u });
            }
        }

        private static void ArcArc(Seg a, Seg b, bool extendA, bool extendB, List<double[]> pts)
        {
            double dx = b.Cx - a.Cx, dy = b.Cy - a.Cy;
            double d = Math.Sqrt(dx * dx + dy * dy);
            if (d == 0) return;
            if (d > a.R + b.R + 1e-9 || d < Math.Abs(a.R - b.R) - 1e-9) return;
            double x = (d * d + a.R * a.R - b.R * b.R) / (2 * d);
            double h2 = a.R * a.R - x * x;
            double h = h2 > 0 ? Math.Sqrt(h2) : 0;
            double bx = a.Cx + dx * x / d, by = a.Cy + dy * x / d;
            var cand = new List<double[]> { new[] { bx - dy * h / d, by + dx * h / d } };
            if (h > 1e-12) cand.Add(new[] { bx + dy * h / d, by - dx * h / d });
            foreach (double[] p in cand)
            {
                double angA = Math.Atan2(p[1] - a.Cy, p[0] - a.Cx);
                double angB = Math.Atan2(p[1] - b.Cy, p[0] - b.Cx);
                if (!extendA && !AngleOnArc(angA, a.A0, a.S, 1e-9)) continue;
                if (!extendB && !AngleOnArc(angB, b.A0, b.S, 1e-9)) continue;
                double ua = a.S == 0 ? 0 : Norm((angA - a.A0) * Math.Sign(a.S)) / Math.Abs(a.S);
                double ub = b.S == 0 ? 0 : Norm((angB - b.A0) * Math.Sign(b.S)) / Math.Abs(b.S);
                if (ua > 1 + 1e-9) ua = 0;
                if (ub > 1 + 1e-9) ub = 0;
                pts.Add(new[] { ua, ub });
            }
        }
    }

    /// <summary>Finding symbol table records and other objects without a transaction.</summary>
    internal static class EntityDatabase
    {
        public static DBObject Get(ObjectId id)
        {
            return id.IsNull ? null : id.Target;
        }

        /// <summary>The id of the named record in the symbol table, null when it is missing.</summary>
        public static ObjectId FindRecord(Database db, ObjectId tableId, string name)
        {
            SymbolTable table = Get(tableId) as SymbolTable;
            if (table == null || string.IsNullOrEmpty(name) || !table.Has(name)) return ObjectId.Null;
            return table[name];
        }

        /// <summary>The name of a symbol table record, null when the id is not one.</summary>
        public static string RecordName(ObjectId id)
        {
            SymbolTableRecord rec = Get(id) as SymbolTableRecord;
            return rec == null ? null : rec.Name;
        }
    }
}
