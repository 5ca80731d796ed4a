// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        private readonly double x;
        private readonly double y;

        public Point2d(double x, double y)
        {
            this.x = x; this.y = y;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }

        public static Point2d Origin { get { return new Point2d(0, 0); } }

        public double GetDistanceTo(Point2d p) { return Math.Sqrt((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y)); }

        public bool IsEqualTo(Point2d p) { return IsEqualTo(p, Tolerance.Global); }
        public bool IsEqualTo(Point2d p, Tolerance tolerance) { return GetDistanceTo(p) <= tolerance.EqualPoint; }

        public static bool operator ==(Point2d a, Point2d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Point2d a, Point2d b) { return !a.IsEqualTo(b); }

        public bool Equals(Point2d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Point2d && IsEqualTo((Point2d)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1})", x, y);
        }
    }
}
