// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// Extents3d sits with the geometry types but, as its callers expect, in the DatabaseServices namespace.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Axis-aligned box. Like the API's, it is changed in place by AddPoint, AddExtents, TransformBy.
    /// A default (new Extents3d()) box is empty: the first point added sets it.
    /// </summary>
    public struct Extents3d : IEquatable<Extents3d>
    {
        private double minX, minY, minZ;
        private double maxX, maxY, maxZ;
        private bool isSet;

        public Extents3d(Point3d min, Point3d max)
        {
            minX = min.X; minY = min.Y; minZ = min.Z;
            maxX = max.X; maxY = max.Y; maxZ = max.Z;
            isSet = true;
        }

        public Point3d MinPoint { get { return new Point3d(minX, minY, minZ); } }
        public Point3d MaxPoint { get { return new Point3d(maxX, maxY, maxZ); } }

        public void AddPoint(Point3d p)
        {
            if (!isSet)
            {
                this = new Extents3d(p, p);
                return;
            }
            minX = Math.Min(minX, p.X); minY = Math.Min(minY, p.Y); minZ = Math.Min(minZ, p.Z);
            maxX = Math.Max(maxX, p.X); maxY = Math.Max(maxY, p.Y); maxZ = Math.Max(maxZ, p.Z);
        }

        public void AddExtents(Extents3d e)
        {
            if (!e.isSet) return;
            AddPoint(e.MinPoint);
            AddPoint(e.MaxPoint);
        }

        /// <summary>Transforms the eight corners and takes the box around them.</summary>
        public void TransformBy(Matrix3d m)
        {
            if (!isSet) return;
            Point3d lo = MinPoint, hi = MaxPoint;
            isSet = false;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Point3d((i & 1) == 0 ? lo.X : hi.X, (i & 2) == 0 ? lo.Y : hi.Y, (i & 4) == 0 ? lo.Z : hi.Z);
                AddPoint(m * corner);
            }
        }

        public bool IsEqualTo(Extents3d e) { return IsEqualTo(e, Tolerance.Global); }
        public bool IsEqualTo(Extents3d e, Tolerance tolerance)
        {
            return MinPoint.IsEqualTo(e.MinPoint, tolerance) && MaxPoint.IsEqualTo(e.MaxPoint, tolerance);
        }

        public static bool operator ==(Extents3d a, Extents3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Extents3d a, Extents3d b) { return !a.IsEqualTo(b); }
        public bool Equals(Extents3d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Extents3d && IsEqualTo((Extents3d)obj); }
        public override int GetHashCode() { return MinPoint.GetHashCode() ^ MaxPoint.GetHashCode(); }

        public override string ToString()
        {
            return "(" + MinPoint + "," + MaxPoint + ")";
        }
    }
}
