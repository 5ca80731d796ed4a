using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace TelroVex
{
    /// <summary>
    /// Static geometry and colour helpers: AutoCAD colour index to RGB, point-on/inside tests for
    /// polylines, rectangle limits and the outline of a container.
    /// </summary>
    class UtilsGraphic
    {
        /// <summary>
        /// RGB of an AutoCAD colour index (ACI), as the host's colour gives it.
        /// </summary>
        public static StructRGB ColorByte_To_RGB(byte ColorIndex)
        {
            Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, ColorIndex);
            StructRGB rgb = new StructRGB();
            rgb.Red = color.Red;
            rgb.Green = color.Green;
            rgb.Blue = color.Blue;
            return rgb;
        }

        /// <summary>
        /// True when the point lies on one of the polyline's line or arc segments.
        /// </summary>
        public static bool IsPointOnPolyline(Polyline pl, Point3d pt)
        {
            return RepStructShemaNew.IsPointOnPolyline(pl, pt);
        }

        /// <summary>
        /// True when the point lies inside the closed outline of the polyline (its vertices taken
        /// in XY) or on the outline itself.
        /// </summary>
        public static bool IsPointInside(Point3d pt, Polyline pl)
        {
            if (IsPointOnPolyline(pl, pt))
                return true;

            bool inside = false;
            int n = pl.NumberOfVertices;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point2d a = pl.GetPoint2dAt(i);
                Point2d b = pl.GetPoint2dAt(j);
                if ((a.Y > pt.Y) != (b.Y > pt.Y) &&
                    pt.X < (b.X - a.X) * (pt.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// True when the two points are closer than 0.001 of the drawing scale.
        /// </summary>
        public static bool IsSamePoint(Point3d pt1, Point3d pt2, double Scale)
        {
            return pt1.DistanceTo(pt2) <= Scale * 0.001;
        }

        /// <summary>
        /// Limits of the polyline's vertices: the smallest and largest X and Y, whatever the order
        /// in which the corners were drawn.
        /// </summary>
        public static StructRectangle GetLimitsOfRectangle(Polyline pl)
        {
            StructRectangle rect = new StructRectangle();
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                Point2d p = pl.GetPoint2dAt(i);
                if (i == 0 || p.X < rect.Left) rect.Left = p.X;
                if (i == 0 || p.X > rect.Right) rect.Right = p.X;
                if (i == 0 || p.Y < rect.Bottom) rect.Bottom = p.Y;
                if (i == 0 || p.Y > rect.Top) rect.Top = p.Y;
            }
            return rect;
        }

        /// <summary>
        /// A closed rectangular polyline (not added to any drawing) along the container's stored
        /// corners, for geometric tests.
        /// </summary>
        public static Polyline CreatePolylineByContainer(ContainerRecord Container)
        {
            Polyline pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(Container.LeftTop.X, Container.LeftTop.Y), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(Container.RightBottom.X, Container.LeftTop.Y), 0, 0, 0);
            pl.AddVertexAt(2, new Point2d(Container.RightBottom.X, Container.RightBottom.Y), 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(Container.LeftTop.X, Container.RightBottom.Y), 0, 0, 0);
            pl.Closed = true;
            return pl;
        }

        /// <summary>
        /// Angle in radians of the direction from the first point to the second, measured in XY
        /// from the X axis.
        /// </summary>
        public static double GetAngleBetweenTwoPoints(Point3d pt1, Point3d pt2)
        {
            return Math.Atan2(pt2.Y - pt1.Y, pt2.X - pt1.X);
        }
    }
}
