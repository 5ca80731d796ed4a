// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Scale factors along X, Y and Z (a block reference's ScaleFactors).</summary>
    public struct Scale3d : IEquatable<Scale3d>
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Scale3d(double factor) : this(factor, factor, factor) { }

        public Scale3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }

        public bool IsEqualTo(Scale3d s) { return IsEqualTo(s, Tolerance.Global); }
        public bool IsEqualTo(Scale3d s, Tolerance tolerance)
        {
            return Math.Abs(x - s.x) <= tolerance.EqualVector && Math.Abs(y - s.y) <= tolerance.EqualVector
                && Math.Abs(z - s.z) <= tolerance.EqualVector;
        }

        public static bool operator ==(Scale3d a, Scale3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Scale3d a, Scale3d b) { return !a.IsEqualTo(b); }
        public bool Equals(Scale3d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Scale3d && IsEqualTo((Scale3d)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", x, y, z);
        }
    }
}
