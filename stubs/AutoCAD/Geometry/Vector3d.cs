// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }

        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        public double Length { get { return Math.Sqrt(x * x + y * y + z * z); } }
        public double LengthSqrd { get { return x * x + y * y + z * z; } }

        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : new Vector3d(x / len, y / len, z / len);
        }

        public Vector3d Negate() { return new Vector3d(-x, -y, -z); }

        public double DotProduct(Vector3d v) { return x * v.x + y * v.y + z * v.z; }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        /// <summary>Angle in [0, pi] between the two vectors.</summary>
        public double GetAngleTo(Vector3d v)
        {
            double l = Length * v.Length;
            if (l == 0) return 0;
            double c = DotProduct(v) / l;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, c)));
        }

        /// <summary>Angle in [0, 2pi) from this vector to v, counter-clockwise seen from the tip of the reference vector.</summary>
        public double GetAngleTo(Vector3d v, Vector3d referenceVector)
        {
            double a = GetAngleTo(v);
            if (CrossProduct(v).DotProduct(referenceVector) < 0) a = 2 * Math.PI - a;
            if (a >= 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }

        public Vector3d GetPerpendicularVector()
        {
            // Arbitrary-axis rule: a vector at right angles to this one.
            Vector3d n = GetNormal();
            Vector3d axis = (Math.Abs(n.x) < 1.0 / 64 && Math.Abs(n.y) < 1.0 / 64) ? YAxis : ZAxis;
            return axis.CrossProduct(n).GetNormal();
        }

        public Vector3d TransformBy(Matrix3d m) { return m * this; }

        public bool IsZeroLength() { return IsZeroLength(Tolerance.Global); }
        public bool IsZeroLength(Tolerance tolerance) { return Length <= tolerance.EqualVector; }

        public bool IsEqualTo(Vector3d v) { return IsEqualTo(v, Tolerance.Global); }
        public bool IsEqualTo(Vector3d v, Tolerance tolerance) { return (this - v).Length <= tolerance.EqualVector; }

        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3d operator -(Vector3d a) { return new Vector3d(-a.x, -a.y, -a.z); }
        public static Vector3d operator *(Vector3d a, double f) { return new Vector3d(a.x * f, a.y * f, a.z * f); }
        public static Vector3d operator *(double f, Vector3d a) { return new Vector3d(a.x * f, a.y * f, a.z * f); }
        public static Vector3d operator /(Vector3d a, double f) { return new Vector3d(a.x / f, a.y / f, a.z / f); }
        public static bool operator ==(Vector3d a, Vector3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Vector3d a, Vector3d b) { return !a.IsEqualTo(b); }

        public bool Equals(Vector3d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Vector3d && IsEqualTo((Vector3d)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", x, y, z);
        }
    }
}
