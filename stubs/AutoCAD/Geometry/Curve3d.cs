// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>A bounded 3D curve of the geometry library (here: line segments and circular arcs).</summary>
    public abstract class Curve3d
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }

        /// <summary>The point of the curve nearest to the given point.</summary>
        public abstract PointOnCurve3d GetClosestPointTo(Point3d point);

        public bool IsOn(Point3d point) { return IsOn(point, Tolerance.Global); }

        public bool IsOn(Point3d point, Tolerance tolerance)
        {
            return GetClosestPointTo(point).Point.DistanceTo(point) <= tolerance.EqualPoint;
        }

        public double GetDistanceTo(Point3d point)
        {
            return GetClosestPointTo(point).Point.DistanceTo(point);
        }
    }

    /// <summary>A point on a curve with its parameter.</summary>
    public class PointOnCurve3d
    {
        private readonly Curve3d curve;
        private readonly double parameter;
        private readonly double x, y, z;

        public PointOnCurve3d(Curve3d curve, double parameter, Point3d point)
        {
            this.curve = curve;
            this.parameter = parameter;
            x = point.X; y = point.Y; z = point.Z;
        }

        public Curve3d Curve { get { return curve; } }
        public double Parameter { get { return parameter; } }
        public Point3d Point { get { return new Point3d(x, y, z); } }
        public Point3d GetPoint() { return Point; }
        public double GetParameter() { return parameter; }
    }
}
