// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Straight segment from StartPoint to EndPoint.</summary>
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

        /// <summary>
        /// EvaluatePoint is private here, unlike AutoCAD, where Curve3d.EvaluatePoint is public.
        /// </summary>
        private Point3d EvaluatePoint(double parameter)
        {
            return StartPoint + StartPoint.GetVectorTo(EndPoint) * parameter;
        }

        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            Vector3d d = StartPoint.GetVectorTo(EndPoint);
            double len2 = d.LengthSqrd;
            double t = len2 == 0 ? 0 : StartPoint.GetVectorTo(point).DotProduct(d) / len2;
            t = Math.Max(0, Math.Min(1, t));
            return new PointOnCurve3d(EvaluatePoint(t));
        }
    }
}
