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
    }

    /// <summary>A point on a curve.</summary>
    public class PointOnCurve3d
    {
        private readonly double x, y, z;

        public PointOnCurve3d(Point3d point)
        {
            x = point.X; y = point.Y; z = point.Z;
        }

        public Point3d Point { get { return new Point3d(x, y, z); } }
    }
}
