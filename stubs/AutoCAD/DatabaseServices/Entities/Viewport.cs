// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// A viewport stores its window on paper and the part of the model it shows; nothing is drawn.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A paper-space window on the model: CenterPoint, Width and Height on paper; ViewCenter and
    /// ViewHeight in the model. CustomScale is paper units per model unit (Height / ViewHeight).
    /// </summary>
    public class Viewport : Entity
    {
        private Point3d centerPoint;
        private double width = 1;
        private double height = 1;
        private Point2d viewCenter;
        private double viewHeight = 1;
        private Point3d viewTarget;
        private Vector3d viewDirection = new Vector3d(0, 0, 1);
        private bool gridOn;
        private bool on;
        private bool locked;

        public Viewport() { }

        public Point3d CenterPoint
        {
            get { return centerPoint; }
            set { centerPoint = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public Point2d ViewCenter
        {
            get { return viewCenter; }
            set { viewCenter = value; }
        }

        public double ViewHeight
        {
            get { return viewHeight; }
            set { viewHeight = value; }
        }

        public double CustomScale
        {
            get { return viewHeight == 0 ? 0 : height / viewHeight; }
            set
            {
                if (!(value > 0)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                viewHeight = height / value;
            }
        }

        public Point3d ViewTarget
        {
            get { return viewTarget; }
            set { viewTarget = value; }
        }

        public Vector3d ViewDirection
        {
            get { return viewDirection; }
            set { viewDirection = value; }
        }

        public bool GridOn
        {
            get { return gridOn; }
            set { gridOn = value; }
        }

        public bool On
        {
            get { return on; }
            set { on = value; }
        }

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        internal override Extents3d? ComputeExtents()
        {
            return new Extents3d(new Point3d(centerPoint.X - width / 2, centerPoint.Y - height / 2, centerPoint.Z),
                                 new Point3d(centerPoint.X + width / 2, centerPoint.Y + height / 2, centerPoint.Z));
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale = SegMath.ScaleOf(transform);
            centerPoint = centerPoint.TransformBy(transform);
            width *= scale;
            height *= scale;
        }
    }
}
