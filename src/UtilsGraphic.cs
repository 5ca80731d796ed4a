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
        /// RGB of an AutoCAD colour index (ACI). 1–9 are the standard colours, 10–249 run through
        /// 24 hues in groups of ten (even: full colour, odd: half-saturated, at five brightness
        /// steps), 250–255 are greys. 0 (ByBlock) gives black.
        /// </summary>
        public static StructRGB ColorByte_To_RGB(byte ColorIndex)
        {
            StructRGB rgb = new StructRGB();
            int[][] standard =
            {
                new[] { 0, 0, 0 }, new[] { 255, 0, 0 }, new[] { 255, 255, 0 }, new[] { 0, 255, 0 },
                new[] { 0, 255, 255 }, new[] { 0, 0, 255 }, new[] { 255, 0, 255 }, new[] { 255, 255, 255 },
                new[] { 128, 128, 128 }, new[] { 192, 192, 192 }
            };
            int[] greys = { 51, 80, 105, 130, 190, 255 };

            if (ColorIndex < 10)
            {
                rgb.Red = (byte)standard[ColorIndex][0];
                rgb.Green = (byte)standard[ColorIndex][1];
                rgb.Blue = (byte)standard[ColorIndex][2];
                return rgb;
            }
            if (ColorIndex >= 250)
            {
                rgb.Red = rgb.Green = rgb.Blue = (byte)greys[ColorIndex - 250];
                return rgb;
            }

            double[] values = { 255, 204, 153, 127, 76 };
            double hue = (ColorIndex / 10 - 1) * 15.0; // 0..345 градусов
            int step = ColorIndex % 10;
            double max = values[step / 2];
            double min = (step % 2 == 1) ? max / 2 : 0;

            double sector = hue / 60.0;
            int i = (int)Math.Floor(sector);
            double f = sector - i;
            double rising = min + (max - min) * f;
            double falling = max - (max - min) * f;
            double r, g, b;
            switch (i)
            {
                case 0: r = max; g = rising; b = min; break;
                case 1: r = falling; g = max; b = min; break;
                case 2: r = min; g = max; b = rising; break;
                case 3: r = min; g = falling; b = max; break;
                case 4: r = rising; g = min; b = max; break;
                default: r = max; g = min; b = falling; break;
            }
            rgb.Red = (byte)r;
            rgb.Green = (byte)g;
            rgb.Blue = (byte)b;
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
