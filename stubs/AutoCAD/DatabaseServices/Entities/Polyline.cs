// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A lightweight polyline: 2D vertices at an elevation, each with a bulge and start/end widths.
    /// Segment i runs from vertex i to vertex i+1 (to vertex 0 for the last one of a closed polyline)
    /// and spans the parameters i..i+1. The stand-in keeps polylines in planes parallel to XY.
    /// </summary>
    public class Polyline : Curve
    {
        private List<Point2d> vertices = new List<Point2d>();
        private List<double> bulges = new List<double>();
        private List<double> startWidths = new List<double>();
        private List<double> endWidths = new List<double>();
        private bool closed;
        private double elevation;

        public Polyline() { }

        /// <summary>An empty polyline; the number only reserves room for that many vertices.</summary>
        public Polyline(int vertices)
        {
            this.vertices.Capacity = vertices;
            bulges.Capacity = vertices;
            startWidths.Capacity = vertices;
            endWidths.Capacity = vertices;
        }

        public int NumberOfVertices { get { return vertices.Count; } }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= vertices.Count)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
        }

        /// <summary>Inserts a vertex before the given index (index = NumberOfVertices appends). Negative widths mean 0.</summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > vertices.Count)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            vertices.Insert(index, pt);
            bulges.Insert(index, bulge);
            startWidths.Insert(index, startWidth < 0 ? 0 : startWidth);
            endWidths.Insert(index, endWidth < 0 ? 0 : endWidth);
        }

        public Point2d GetPoint2dAt(int index)
        {
            CheckIndex(index);
            return vertices[index];
        }

        private Point3d GetPoint3dAt(int index)
        {
            CheckIndex(index);
            return new Point3d(vertices[index].X, vertices[index].Y, elevation);
        }

        public void SetPointAt(int index, Point2d pt)
        {
            CheckIndex(index);
            vertices[index] = pt;
        }

        public void SetStartWidthAt(int index, double startWidth)
        {
            CheckIndex(index);
            startWidths[index] = startWidth;
        }

        public void SetEndWidthAt(int index, double endWidth)
        {
            CheckIndex(index);
            endWidths[index] = endWidth;
        }

        public bool Closed
        {
            get { return closed; }
            set { closed = value; }
        }

        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }

        /// <summary>Number of segments: one fewer than the vertices, or as many when closed.</summary>
        private int SegmentCount
        {
            get
            {
                int n = vertices.Count;
                if (n < 2) return 0;
                return closed ? n : n - 1;
            }
        }

        public SegmentType GetSegmentType(int index)
        {
            CheckIndex(index);
            if (vertices.Count == 1) return SegmentType.Point;
            if (index >= SegmentCount) return SegmentType.Empty;
            Point2d a = vertices[index], b = vertices[(index + 1) % vertices.Count];
            if (a.X == b.X && a.Y == b.Y) return SegmentType.Coincident;
            return bulges[index] == 0 ? SegmentType.Line : SegmentType.Arc;
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            CheckIndex(index);
            if (index >= SegmentCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % vertices.Count));
        }

        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            Seg s = Piece(index);
            return new CircularArc3d(s.Start, s.At(0.5), s.End);
        }

        private Seg Piece(int i)
        {
            Point3d a = GetPoint3dAt(i), b = GetPoint3dAt((i + 1) % vertices.Count);
            return Seg.Bulge(a, b, bulges[i], i, i + 1);
        }

        internal override List<Seg> Pieces()
        {
            var list = new List<Seg>();
            int n = SegmentCount;
            for (int i = 0; i < n; i++) list.Add(Piece(i));
            if (n == 0 && vertices.Count == 1)
            {
                Point3d p = GetPoint3dAt(0);
                list.Add(Seg.Line(p, p, 0, 0));
            }
            return list;
        }

        public override Point3d StartPoint
        {
            get { return vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); }
            set
            {
                CheckIndex(0);
                vertices[0] = new Point2d(value.X, value.Y);
            }
        }

        public override Point3d EndPoint
        {
            get
            {
                if (vertices.Count == 0) return Point3d.Origin;
                return closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1);
            }
            set
            {
                CheckIndex(0);
                int i = closed ? 0 : vertices.Count - 1;
                vertices[i] = new Point2d(value.X, value.Y);
            }
        }

        public double Length
        {
            get
            {
                double len = 0;
                foreach (Seg s in Pieces()) len += s.Length;
                return len;
            }
        }

        public override void ReverseCurve()
        {
            int n = vertices.Count;
            if (n < 2) return;
            // Segment i (vertex i to i+1) becomes the segment from vertex i+1 to i, with the bulge negated.
            var v = new List<Point2d>(n);
            var b = new List<double>(n);
            var sw = new List<double>(n);
            var ew = new List<double>(n);
            if (!closed)
            {
                for (int k = n - 1; k >= 0; k--)
                {
                    v.Add(vertices[k]);
                    int seg = k - 1; // the segment that now starts at vertex k
                    b.Add(seg >= 0 ? -bulges[seg] : 0);
                    sw.Add(seg >= 0 ? endWidths[seg] : 0);
                    ew.Add(seg >= 0 ? startWidths[seg] : 0);
                }
            }
            else
            {
                // Start stays at vertex 0: 0, n-1, n-2, ..., 1.
                for (int j = 0; j < n; j++)
                {
                    int k = (n - j) % n;
                    v.Add(vertices[k]);
                    int seg = (k - 1 + n) % n;
                    b.Add(-bulges[seg]);
                    sw.Add(endWidths[seg]);
                    ew.Add(startWidths[seg]);
                }
            }
            vertices = v; bulges = b; startWidths = sw; endWidths = ew;
        }

        public override void TransformBy(Matrix3d transform)
        {
            // Only the vertices' X and Y and the first vertex's Z are kept, so a transform that
            // tilts the plane does not tilt the polyline in this stub; in AutoCAD such a transform
            // also changes the polyline's Normal.
            bool mirror = SegMath.Mirrors(transform);
            double scale = SegMath.ScaleOf(transform);
            double z = elevation;
            for (int i = 0; i < vertices.Count; i++)
            {
                Point3d p = new Point3d(vertices[i].X, vertices[i].Y, elevation).TransformBy(transform);
                vertices[i] = new Point2d(p.X, p.Y);
                if (i == 0) z = p.Z;
                if (mirror) bulges[i] = -bulges[i];
                startWidths[i] *= scale;
                endWidths[i] *= scale;
            }
            if (vertices.Count == 0) z = new Point3d(0, 0, elevation).TransformBy(transform).Z;
            elevation = z;
        }
    }

    /// <summary>What kind of segment starts at a polyline vertex.</summary>
    public enum SegmentType
    {
        Line = 0,
        Arc = 1,
        Coincident = 2,
        Point = 3,
        Empty = 4,
    }
}
