// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Straight segment from StartPoint to EndPoint; the parameter runs 0..1 along it.</summary>
    public class LineSegment3d : Curve3d
    {
        private readonly double sx, sy, sz;
        private readonly double ex, ey, ez;

        public LineSegment3d(Point3d startPoint, Point3d endPoint)
        {
            sx = startPoint.X; sy = startPoint.Y; sz = startPoint.Z;
            ex = endPoint.X; ey = endPoint.Y; ez = endPoint.Z;
        }

        public override Point3d StartPoint { get { return new Point3d(sx, sy, sz); } }
        public override Point3d EndPoint { get { return new Point3d(ex, ey, ez); } }
        public Point3d MidPoint { get { return new Point3d((sx + ex) / 2, (sy + ey) / 2, (sz + ez) / 2); } }
        public double Length { get { return StartPoint.DistanceTo(EndPoint); } }
        public Vector3d Direction { get { return StartPoint.GetVectorTo(EndPoint).GetNormal(); } }

        public Point3d EvaluatePoint(double parameter)
        {
            return StartPoint + StartPoint.GetVectorTo(EndPoint) * parameter;
        }

        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            Vector3d d = StartPoint.GetVectorTo(EndPoint);
            double len2 = d.LengthSqrd;
            double t = len2 == 0 ? 0 : StartPoint.GetVectorTo(point).DotProduct(d) / len2;
            t = Math.Max(0, Math.Min(1, t));
            return new PointOnCurve3d(this, t, EvaluatePoint(t));
        }

        /// <summary>Crossing point of two segments, or an empty array (none, or overlapping).</summary>
        public Point3d[] IntersectWith(LineSegment3d other)
        {
            return IntersectWith(other, Tolerance.Global);
        }

        public Point3d[] IntersectWith(LineSegment3d other, Tolerance tolerance)
        {
            Point3d p = StartPoint, q = other.StartPoint;
            Vector3d r = p.GetVectorTo(EndPoint), s = q.GetVectorTo(other.EndPoint);
            Vector3d rxs = r.CrossProduct(s);
            double denom = rxs.LengthSqrd;
            if (denom <= tolerance.EqualVector * tolerance.EqualVector * r.LengthSqrd * s.LengthSqrd || denom == 0)
                return new Point3d[0];
            Vector3d qp = p.GetVectorTo(q);
            double t = qp.CrossProduct(s).DotProduct(rxs) / denom;
            double u = qp.CrossProduct(r).DotProduct(rxs) / denom;
            Point3d a = p + r * t, b = q + s * u;
            if (a.DistanceTo(b) > tolerance.EqualPoint) return new Point3d[0];
            double et = r.Length == 0 ? 0 : tolerance.EqualPoint / r.Length;
            double eu = s.Length == 0 ? 0 : tolerance.EqualPoint / s.Length;
            if (t < -et || t > 1 + et || u < -eu || u > 1 + eu) return new Point3d[0];
            return new[] { a };
        }
    }
}
