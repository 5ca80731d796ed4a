// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }

        public double this[int i] { get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException(); } }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

        public Vector3d GetVectorTo(Point3d p) { return new Vector3d(p.x - x, p.y - y, p.z - z); }
        public Vector3d GetAsVector() { return new Vector3d(x, y, z); }

        public double DistanceTo(Point3d p) { return GetVectorTo(p).Length; }


        public Point3d TransformBy(Matrix3d m) { return m * this; }

        public bool IsEqualTo(Point3d p) { return IsEqualTo(p, Tolerance.Global); }
        public bool IsEqualTo(Point3d p, Tolerance tolerance) { return DistanceTo(p) <= tolerance.EqualPoint; }

        public static Point3d operator +(Point3d p, Vector3d v) { return new Point3d(p.x + v.X, p.y + v.Y, p.z + v.Z); }
        public static Point3d operator -(Point3d p, Vector3d v) { return new Point3d(p.x - v.X, p.y - v.Y, p.z - v.Z); }
        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static bool operator ==(Point3d a, Point3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Point3d a, Point3d b) { return !a.IsEqualTo(b); }

        public bool Equals(Point3d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Point3d && IsEqualTo((Point3d)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", x, y, z);
        }
    }
}
