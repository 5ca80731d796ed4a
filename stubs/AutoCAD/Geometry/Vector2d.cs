// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector2d : IEquatable<Vector2d>
    {
        private readonly double x;
        private readonly double y;

        public Vector2d(double x, double y)
        {
            this.x = x; this.y = y;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }

        public static Vector2d XAxis { get { return new Vector2d(1, 0); } }
        public static Vector2d YAxis { get { return new Vector2d(0, 1); } }

        public double Length { get { return Math.Sqrt(x * x + y * y); } }

        /// <summary>Angle from the X axis, in [0, 2pi).</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(y, x);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        public Vector2d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : new Vector2d(x / len, y / len);
        }

        public double DotProduct(Vector2d v) { return x * v.x + y * v.y; }

        /// <summary>Angle in [0, pi] between the two vectors.</summary>
        public double GetAngleTo(Vector2d v)
        {
            double l = Length * v.Length;
            if (l == 0) return 0;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, DotProduct(v) / l)));
        }

        public Vector2d Negate() { return new Vector2d(-x, -y); }
        public Vector2d MultiplyBy(double f) { return new Vector2d(x * f, y * f); }
        public Vector2d GetPerpendicularVector() { return new Vector2d(-y, x); }

        public bool IsZeroLength() { return Length <= Tolerance.Global.EqualVector; }
        public bool IsEqualTo(Vector2d v) { return IsEqualTo(v, Tolerance.Global); }
        public bool IsEqualTo(Vector2d v, Tolerance tolerance) { return (this - v).Length <= tolerance.EqualVector; }

        public double[] ToArray() { return new[] { x, y }; }

        public static Vector2d operator +(Vector2d a, Vector2d b) { return new Vector2d(a.x + b.x, a.y + b.y); }
        public static Vector2d operator -(Vector2d a, Vector2d b) { return new Vector2d(a.x - b.x, a.y - b.y); }
        public static Vector2d operator -(Vector2d a) { return new Vector2d(-a.x, -a.y); }
        public static Vector2d operator *(Vector2d a, double f) { return new Vector2d(a.x * f, a.y * f); }
        public static Vector2d operator *(double f, Vector2d a) { return new Vector2d(a.x * f, a.y * f); }
        public static Vector2d operator /(Vector2d a, double f) { return new Vector2d(a.x / f, a.y / f); }
        public static bool operator ==(Vector2d a, Vector2d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Vector2d a, Vector2d b) { return !a.IsEqualTo(b); }

        public bool Equals(Vector2d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Vector2d && IsEqualTo((Vector2d)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1})", x, y);
        }
    }
}
