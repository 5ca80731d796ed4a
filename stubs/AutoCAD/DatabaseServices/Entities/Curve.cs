// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A curve made of straight and arc pieces (see Seg). The parameter runs over the pieces and grows
    /// in proportion to the length inside each piece; distances, points and closest points are computed
    /// from the pieces.
    /// </summary>
    public abstract class Curve : Entity
    {
        protected Curve() { }

        /// <summary>The pieces of the curve in order, with their parameter ranges.</summary>
        internal abstract List<Seg> Pieces();

        internal override void CollectSegments(List<Seg> segments)
        {
            segments.AddRange(Pieces());
        }

        internal override Extents3d? ComputeExtents()
        {
            return SegMath.Box(Pieces());
        }

        public virtual Point3d StartPoint
        {
            get { return GetPointAtParameter(StartParam); }
            set { throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable); }
        }

        public virtual Point3d EndPoint
        {
            get { return GetPointAtParameter(EndParam); }
            set { throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable); }
        }

        public virtual double StartParam
        {
            get { List<Seg> p = Pieces(); return p.Count == 0 ? 0 : p[0].P0; }
        }

        public virtual double EndParam
        {
            get { List<Seg> p = Pieces(); return p.Count == 0 ? 0 : p[p.Count - 1].P1; }
        }

        public virtual Point3d GetPointAtParameter(double value)
        {
            List<Seg> pieces = Pieces();
            if (pieces.Count == 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            int i = PieceAt(pieces, value);
            Seg s = pieces[i];
            return s.At(Fraction(s, value));
        }

        public virtual double GetDistanceAtParameter(double value)
        {
            List<Seg> pieces = Pieces();
            if (pieces.Count == 0) return 0;
            CheckParameter(pieces, value);
            double dist = 0;
            foreach (Seg s in pieces)
            {
                if (value >= s.P1) { dist += s.Length; continue; }
                dist += s.Length * Fraction(s, value);
                break;
            }
            return dist;
        }

        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            List<Seg> pieces = Pieces();
            if (pieces.Count == 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            bool ext = extend && CanExtend;
            Point3d best = pieces[0].Start;
            double bestDist = double.MaxValue;
            foreach (Seg s in pieces)
            {
                Point3d p = s.At(s.ClosestFraction(givenPoint, ext));
                double d = p.DistanceTo(givenPoint);
                if (d < bestDist) { bestDist = d; best = p; }
            }
            return best;
        }

        /// <summary>Turns the curve round so that it runs from its end to its start.</summary>
        public abstract void ReverseCurve();

        private static int PieceAt(List<Seg> pieces, double value)
        {
            CheckParameter(pieces, value);
            for (int i = 0; i < pieces.Count; i++)
                if (value <= pieces[i].P1) return i;
            return pieces.Count - 1;
        }

        private static void CheckParameter(List<Seg> pieces, double value)
        {
            double lo = pieces[0].P0, hi = pieces[pieces.Count - 1].P1;
            double tol = 1e-9 * Math.Max(1, Math.Abs(hi - lo));
            if (value < lo - tol || value > hi + tol)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        }

        private static double Fraction(Seg s, double value)
        {
            if (s.P1 == s.P0) return 0;
            double t = (value - s.P0) / (s.P1 - s.P0);
            return Math.Max(0, Math.Min(1, t));
        }
    }
}
