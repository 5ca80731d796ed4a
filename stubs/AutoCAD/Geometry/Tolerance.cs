// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Tolerances for comparing points (distance) and vectors (length of the difference, angles).</summary>
    public struct Tolerance
    {
        private readonly double equalPoint;
        private readonly double equalVector;

        public Tolerance(double equalVector, double equalPoint)
        {
            this.equalVector = equalVector;
            this.equalPoint = equalPoint;
        }

        public double EqualPoint { get { return equalPoint; } }
        public double EqualVector { get { return equalVector; } }

        public static Tolerance Global { get { return new Tolerance(1e-12, 1e-10); } }
    }
}
