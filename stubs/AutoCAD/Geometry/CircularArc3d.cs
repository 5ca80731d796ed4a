// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Circular arc: center, normal, radius, and the angles (counter-clockwise about the normal,
    /// measured from the reference vector) where it starts and ends.
    /// </summary>
    public class CircularArc3d : Curve3d
    {
        private readonly double cx, cy, cz;
        private readonly double nx, ny, nz;
        private readonly double rx, ry, rz;
        private readonly double radius;
        private readonly double startAngle;
        private readonly double endAngle;

        /// <summary>Arc from the first point through the second to the third.</summary>
        public CircularArc3d(Point3d startPoint, Point3d pointOnArc, Point3d endPoint)
        {
            Vector3d ab = startPoint.GetVectorTo(pointOnArc), ac = startPoint.GetVectorTo(endPoint);
            Vector3d n = ab.CrossProduct(ac);
            double n2 = n.LengthSqrd;
            if (n2 == 0)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "The three points are on one line");
            Point3d center = startPoint + (n.CrossProduct(ab) * ac.LengthSqrd + ac.CrossProduct(n) * ab.LengthSqrd) / (2 * n2);
            Vector3d normal = n.GetNormal();
            Vector3d refv = center.GetVectorTo(startPoint).GetNormal();
            cx = center.X; cy = center.Y; cz = center.Z;
            nx = normal.X; ny = normal.Y; nz = normal.Z;
            rx = refv.X; ry = refv.Y; rz = refv.Z;
            radius = center.DistanceTo(startPoint);
            startAngle = 0;
            endAngle = refv.GetAngleTo(center.GetVectorTo(endPoint), normal);
        }

        public Point3d Center { get { return new Point3d(cx, cy, cz); } }
        public Vector3d Normal { get { return new Vector3d(nx, ny, nz); } }
        /// <summary>
        /// ReferenceVector and EvaluatePoint are private here, and the start and end angles sit
        /// only in private fields, whereas AutoCAD's CircularArc3d exposes ReferenceVector,
        /// StartAngle, EndAngle and EvaluatePoint publicly.
        /// </summary>
        private Vector3d ReferenceVector { get { return new Vector3d(rx, ry, rz); } }
        public double Radius { get { return radius; } }

        private double Sweep
        {
            get
            {
                double s = endAngle - startAngle;
                while (s < 0) s += 2 * Math.PI;
                return s > 2 * Math.PI ? 2 * Math.PI : s;
            }
        }

        private Point3d EvaluatePoint(double angle)
        {
            Vector3d x = ReferenceVector, y = Normal.CrossProduct(x);
            return Center + x * (radius * Math.Cos(angle)) + y * (radius * Math.Sin(angle));
        }

        public override Point3d StartPoint { get { return EvaluatePoint(startAngle); } }
        public override Point3d EndPoint { get { return EvaluatePoint(startAngle + Sweep); } }

        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            Vector3d v = Center.GetVectorTo(point);
            Vector3d inPlane = v - Normal * v.DotProduct(Normal);
            double sweep = Sweep;
            if (!inPlane.IsZeroLength())
            {
                double a = ReferenceVector.GetAngleTo(inPlane, Normal) - startAngle;
                while (a < 0) a += 2 * Math.PI;
                while (a >= 2 * Math.PI) a -= 2 * Math.PI;
                if (a <= sweep)
                    return new PointOnCurve3d(EvaluatePoint(startAngle + a));
            }
            // Off the arc's span (or over the center): the nearer end.
            Point3d s = StartPoint, e = EndPoint;
            return s.DistanceTo(point) <= e.DistanceTo(point)
                ? new PointOnCurve3d(s)
                : new PointOnCurve3d(e);
        }
    }
}
