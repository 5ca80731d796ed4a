// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// 4x4 transformation matrix acting on column vectors: p' = M * p.
    /// Kept as sixteen plain fields, row by row.
    /// </summary>
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        // The fields hold the difference from the identity, so that default(Matrix3d) is the identity.
        private readonly double d00, d01, d02, d03;
        private readonly double d10, d11, d12, d13;
        private readonly double d20, d21, d22, d23;
        private readonly double d30, d31, d32, d33;

        private Matrix3d(double[,] m)
        {
            d00 = m[0, 0] - 1; d01 = m[0, 1]; d02 = m[0, 2]; d03 = m[0, 3];
            d10 = m[1, 0]; d11 = m[1, 1] - 1; d12 = m[1, 2]; d13 = m[1, 3];
            d20 = m[2, 0]; d21 = m[2, 1]; d22 = m[2, 2] - 1; d23 = m[2, 3];
            d30 = m[3, 0]; d31 = m[3, 1]; d32 = m[3, 2]; d33 = m[3, 3] - 1;
        }

        /// <summary>
        /// Entries can be read only through this private Grid, whereas AutoCAD's Matrix3d offers a
        /// public row and column indexer and ToArray.
        /// </summary>
        private double[,] Grid()
        {
            return new double[4, 4]
            {
                { d00 + 1, d01, d02, d03 },
                { d10, d11 + 1, d12, d13 },
                { d20, d21, d22 + 1, d23 },
                { d30, d31, d32, d33 + 1 },
            };
        }

        public CoordinateSystem3d CoordinateSystem3d
        {
            get
            {
                return new CoordinateSystem3d(new Point3d(d03, d13, d23),
                    new Vector3d(d00 + 1, d10, d20), new Vector3d(d01, d11 + 1, d21));
            }
        }

        private static Matrix3d FromColumns(Vector3d x, Vector3d y, Vector3d z, Vector3d t)
        {
            return new Matrix3d(new double[4, 4]
            {
                { x.X, y.X, z.X, t.X },
                { x.Y, y.Y, z.Y, t.Y },
                { x.Z, y.Z, z.Z, t.Z },
                { 0, 0, 0, 1 },
            });
        }

        public static Matrix3d Displacement(Vector3d v)
        {
            return FromColumns(Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, v);
        }

        /// <summary>Rotation by angle (radians, counter-clockwise seen from the tip of the axis) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d n = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = n.X, y = n.Y, z = n.Z;
            var r = new double[4, 4]
            {
                { t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0 },
                { t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0 },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0 },
                { 0, 0, 0, 1 },
            };
            // Keep the center in place: p' = R (p - c) + c.
            for (int i = 0; i < 3; i++)
                r[i, 3] = center[i] - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
            return new Matrix3d(r);
        }

        public static Matrix3d Scaling(double scaleAll, Point3d center)
        {
            var s = new double[4, 4]
            {
                { scaleAll, 0, 0, center.X * (1 - scaleAll) },
                { 0, scaleAll, 0, center.Y * (1 - scaleAll) },
                { 0, 0, scaleAll, center.Z * (1 - scaleAll) },
                { 0, 0, 0, 1 },
            };
            return new Matrix3d(s);
        }

        /// <summary>Matrix taking the "from" coordinate system onto the "to" coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            Matrix3d from = FromColumns(fromXAxis, fromYAxis, fromZAxis, fromOrigin.GetAsVector());
            Matrix3d to = FromColumns(toXAxis, toYAxis, toZAxis, toOrigin.GetAsVector());
            return to * from.Inverse();
        }

        /// <summary>
        /// From the coordinates of the plane through the origin with this normal to world coordinates;
        /// the plane's X axis follows the arbitrary-axis rule.
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d z = normal.GetNormal();
            Vector3d x = z.GetPerpendicularVector();
            Vector3d y = z.CrossProduct(x).GetNormal();
            return FromColumns(x, y, z, new Vector3d(0, 0, 0));
        }

        public Matrix3d Inverse()
        {
            var a = Grid();
            var inv = new double[4, 4];
            for (int i = 0; i < 4; i++) inv[i, i] = 1;
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-300)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "Singular matrix");
                if (pivot != col)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
                        t = inv[col, k]; inv[col, k] = inv[pivot, k]; inv[pivot, k] = t;
                    }
                }
                double p = a[col, col];
                for (int k = 0; k < 4; k++) { a[col, k] /= p; inv[col, k] /= p; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r, k] -= f * a[col, k]; inv[r, k] -= f * inv[col, k]; }
                }
            }
            return new Matrix3d(inv);
        }

        /// <summary>this * m: m is applied first, then this.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d m) { return this * m; }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var x = a.Grid();
            var y = b.Grid();
            var r = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += x[i, k] * y[k, j];
                    r[i, j] = s;
                }
            return new Matrix3d(r);
        }

        public static Point3d operator *(Matrix3d m, Point3d p)
        {
            var g = m.Grid();
            double x = g[0, 0] * p.X + g[0, 1] * p.Y + g[0, 2] * p.Z + g[0, 3];
            double y = g[1, 0] * p.X + g[1, 1] * p.Y + g[1, 2] * p.Z + g[1, 3];
            double z = g[2, 0] * p.X + g[2, 1] * p.Y + g[2, 2] * p.Z + g[2, 3];
            double w = g[3, 0] * p.X + g[3, 1] * p.Y + g[3, 2] * p.Z + g[3, 3];
            if (w != 1 && w != 0) { x /= w; y /= w; z /= w; }
            return new Point3d(x, y, z);
        }

        public static Vector3d operator *(Matrix3d m, Vector3d v)
        {
            var g = m.Grid();
            return new Vector3d(
                g[0, 0] * v.X + g[0, 1] * v.Y + g[0, 2] * v.Z,
                g[1, 0] * v.X + g[1, 1] * v.Y + g[1, 2] * v.Z,
                g[2, 0] * v.X + g[2, 1] * v.Y + g[2, 2] * v.Z);
        }

        public bool IsEqualTo(Matrix3d m) { return IsEqualTo(m, Tolerance.Global); }

        public bool IsEqualTo(Matrix3d m, Tolerance tolerance)
        {
            var a = Grid();
            var b = m.Grid();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    if (Math.Abs(a[i, j] - b[i, j]) > tolerance.EqualVector) return false;
            return true;
        }

        public static bool operator ==(Matrix3d a, Matrix3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Matrix3d a, Matrix3d b) { return !a.IsEqualTo(b); }
        public bool Equals(Matrix3d other) { return IsEqualTo(other); }
        public override bool Equals(object obj) { return obj is Matrix3d && IsEqualTo((Matrix3d)obj); }
        public override int GetHashCode() { return d03.GetHashCode() ^ d13.GetHashCode() ^ d23.GetHashCode(); }

        public override string ToString()
        {
            var g = Grid();
            var rows = new string[4];
            for (int i = 0; i < 4; i++)
                rows[i] = string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", g[i, 0], g[i, 1], g[i, 2], g[i, 3]);
            return "(" + string.Join(",", rows) + ")";
        }
    }
}
