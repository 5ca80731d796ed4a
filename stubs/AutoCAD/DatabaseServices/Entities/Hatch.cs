// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A hatch: pattern settings and boundary loops. Each loop is kept as 2D vertices with bulges at
    /// the hatch's elevation (loops are told apart by their first vertex index); an associative hatch
    /// also keeps the ids of the boundary objects of each loop and re-reads them in EvaluateHatch.
    /// The pattern lines themselves are not generated (nothing is drawn).
    /// </summary>
    public class Hatch : Entity
    {
        private HatchPatternType patternType = HatchPatternType.PreDefined;
        private string patternName = "SOLID";
        private double patternAngle;
        private double patternSpace = 1;
        private bool associative;
        private double elevation;
        private Vector3d normal = new Vector3d(0, 0, 1);

        private List<int> loopTypes = new List<int>();
        private List<int> loopStarts = new List<int>();
        private List<Point2d> loopVertices = new List<Point2d>();
        private List<double> loopBulges = new List<double>();
        private List<ObjectId> boundaryIds = new List<ObjectId>();
        private List<int> boundaryLoop = new List<int>();

        public Hatch() { }

        public void SetHatchPattern(HatchPatternType patType, string patName)
        {
            if (string.IsNullOrEmpty(patName)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            patternType = patType;
            patternName = patName;
        }

        public double PatternAngle
        {
            get { return patternAngle; }
            set { patternAngle = value; }
        }

        public double PatternSpace
        {
            get { return patternSpace; }
            set
            {
                if (!(value > 0)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                patternSpace = value;
            }
        }

        public bool Associative
        {
            get { return associative; }
            set { associative = value; }
        }

        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }

        public Vector3d Normal
        {
            get { return normal; }
            set { normal = value; }
        }

        /// <summary>Adds a loop bounded by the given curves (taken in order); an associative hatch remembers them.</summary>
        public void AppendLoop(int loopType, ObjectIdCollection dbObjIds)
        {
            if (dbObjIds == null || dbObjIds.Count == 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            var pieces = new List<Seg>();
            foreach (ObjectId id in dbObjIds)
            {
                Curve c = EntityDatabase.Get(id) as Curve;
                if (c == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                pieces.AddRange(c.Pieces());
            }
            int loop = loopStarts.Count;
            AddLoop(loopType, pieces);
            if (associative)
                foreach (ObjectId id in dbObjIds) { boundaryIds.Add(id); boundaryLoop.Add(loop); }
        }

        private void AddLoop(int loopType, List<Seg> pieces)
        {
            loopTypes.Add(loopType);
            loopStarts.Add(loopVertices.Count);
            foreach (Seg s in pieces)
            {
                loopVertices.Add(new Point2d(s.X0, s.Y0));
                loopBulges.Add(s.IsArc ? Math.Tan(s.S / 4) : 0);
            }
        }

        /// <summary>
        /// Brings the loops of an associative hatch up to date with their boundary objects (erased
        /// boundaries drop out of their loop). The stand-in draws no pattern lines.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            if (!associative || boundaryIds.Count == 0) return;
            var types = new List<int>(loopTypes);
            var starts = new List<int>(loopStarts);
            var vertices = new List<Point2d>(loopVertices);
            var bulges = new List<double>(loopBulges);
            loopTypes.Clear(); loopStarts.Clear(); loopVertices.Clear(); loopBulges.Clear();
            for (int loop = 0; loop < types.Count; loop++)
            {
                var pieces = new List<Seg>();
                bool linked = false;
                for (int k = 0; k < boundaryIds.Count; k++)
                {
                    if (boundaryLoop[k] != loop) continue;
                    linked = true;
                    Curve c = EntityDatabase.Get(boundaryIds[k]) as Curve;
                    if (c != null && !c.IsErased) pieces.AddRange(c.Pieces());
                }
                if (linked) { AddLoop(types[loop], pieces); continue; }
                // A loop without boundary objects keeps its vertices.
                loopTypes.Add(types[loop]);
                loopStarts.Add(loopVertices.Count);
                int end = loop + 1 < starts.Count ? starts[loop + 1] : vertices.Count;
                for (int i = starts[loop]; i < end; i++) { loopVertices.Add(vertices[i]); loopBulges.Add(bulges[i]); }
            }
        }

        private List<Seg> LoopPieces()
        {
            var list = new List<Seg>();
            for (int loop = 0; loop < loopStarts.Count; loop++)
            {
                int start = loopStarts[loop];
                int end = loop + 1 < loopStarts.Count ? loopStarts[loop + 1] : loopVertices.Count;
                for (int i = start; i < end; i++)
                {
                    int j = i + 1 < end ? i + 1 : start;
                    Point3d a = new Point3d(loopVertices[i].X, loopVertices[i].Y, elevation);
                    Point3d b = new Point3d(loopVertices[j].X, loopVertices[j].Y, elevation);
                    list.Add(Seg.Bulge(a, b, loopBulges[i], 0, 1));
                }
            }
            return list;
        }

        internal override void CollectSegments(List<Seg> segments)
        {
            segments.AddRange(LoopPieces());
        }

        internal override Extents3d? ComputeExtents()
        {
            return SegMath.Box(LoopPieces());
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = SegMath.Mirrors(transform);
            double scale = SegMath.ScaleOf(transform);
            // Normal is left unchanged, each vertex keeps only its transformed X and Y, and the
            // elevation comes from the first vertex, so a transform that tilts the hatch out of
            // its plane is not followed; AutoCAD transforms the hatch's normal as well.
            double z = new Point3d(0, 0, elevation).TransformBy(transform).Z;
            for (int i = 0; i < loopVertices.Count; i++)
            {
                Point3d p = new Point3d(loopVertices[i].X, loopVertices[i].Y, elevation).TransformBy(transform);
                loopVertices[i] = new Point2d(p.X, p.Y);
                if (i == 0) z = p.Z;
                if (mirror) loopBulges[i] = -loopBulges[i];
            }
            elevation = z;
            patternAngle = SegMath.Norm(patternAngle + SegMath.RotationOf(transform));
            patternSpace *= scale;
        }
    }

    public enum HatchPatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2,
    }

    [Flags]
    public enum HatchLoopTypes
    {
        Default = 0,
        External = 1,
        Polyline = 2,
        Derived = 4,
        Textbox = 8,
        Outermost = 16,
        NotClosed = 32,
        SelfIntersecting = 64,
        TextIsland = 128,
        Duplicate = 256,
    }
}
