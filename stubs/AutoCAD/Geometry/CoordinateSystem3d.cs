// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Origin and axes of a coordinate system (the X and Y axes keep their lengths).</summary>
    public struct CoordinateSystem3d
    {
        private readonly double originX, originY, originZ;
        private readonly double xAxisX, xAxisY, xAxisZ;
        private readonly double yAxisX, yAxisY, yAxisZ;

        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            originX = origin.X; originY = origin.Y; originZ = origin.Z;
            xAxisX = xAxis.X; xAxisY = xAxis.Y; xAxisZ = xAxis.Z;
            yAxisX = yAxis.X; yAxisY = yAxis.Y; yAxisZ = yAxis.Z;
        }

        public Point3d Origin { get { return new Point3d(originX, originY, originZ); } }
        public Vector3d Xaxis { get { return new Vector3d(xAxisX, xAxisY, xAxisZ); } }
        public Vector3d Yaxis { get { return new Vector3d(yAxisX, yAxisY, yAxisZ); } }
    }
}
