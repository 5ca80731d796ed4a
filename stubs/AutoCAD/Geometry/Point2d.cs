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

        public Point2d(double[] xy) : this(xy[0], xy[1]) { }

        public double X { get { return x; } }
        public double Y { get { return y; } }

        public double this[int i] { get { return i == 0 ? x : i == 1 ? y : throw new IndexOutOfRangeException(); } }

        public static Point2d Origin { get { return new Point2d(0, 0); } }

        public Vector2d GetVectorTo(Point2d p) { return new Vector2d(p.x - x, p.y - y); }
        public Vector2d GetAsVector() { return new Vector2d(x, y); }
        public double GetDistanceTo(Point2d p) { return GetVectorTo(p).Length; }

        public Point2d Add(Vector2d v) { return this + v; }
        public Point2d Subtract(Vector2d v) { return this - v; }

        public Point2d RotateBy(double angle, Point2d center)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double dx = x - center.x, dy = y - center.y;
            return new Point2d(center.x + dx * c - dy * s, center.y + dx * s + dy * c);
        }

        public bool IsEqualTo(Point2d p) { return IsEqualTo(p, Tolerance.Global); }
        public bool IsEqualTo(Point2d p, Tolerance tolerance) { return GetDistanceTo(p) <= tolerance.EqualPoint; }

        public double[] ToArray() { return new[] { x, y }; }

        public static Point2d operator +(Point2d p, Vector2d v) { return new Point2d(p.x + v.X, p.y + v.Y); }
        public static Point2d operator -(Point2d p, Vector2d v) { return new Point2d(p.x - v.X, p.y - v.Y); }
        public static Vector2d operator -(Point2d a, Point2d b) { return new Vector2d(a.x - b.x, a.y - b.y); }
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
