// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A straight line between two points; its parameter is the distance from the start.</summary>
    public class Line : Curve
    {
        private Point3d startPoint;
        private Point3d endPoint;

        public Line() { }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            startPoint = pointer1;
            endPoint = pointer2;
        }

        /// <summary>
        /// These setters, like TransformBy and ReverseCurve, change the line with no open-for-write
        /// check, unlike AutoCAD, which throws eNotOpenForWrite on a line opened for read.
        /// </summary>
        public override Point3d StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public override Point3d EndPoint
        {
            get { return endPoint; }
            set { endPoint = value; }
        }

        public double Length { get { return startPoint.DistanceTo(endPoint); } }

        internal override List<Seg> Pieces()
        {
            return new List<Seg> { Seg.Line(startPoint, endPoint, 0, Length) };
        }

        internal override bool CanExtend { get { return true; } }

        public override void ReverseCurve()
        {
            Point3d p = startPoint;
            startPoint = endPoint;
            endPoint = p;
        }

        public override void TransformBy(Matrix3d transform)
        {
            startPoint = startPoint.TransformBy(transform);
            endPoint = endPoint.TransformBy(transform);
        }
    }
}
