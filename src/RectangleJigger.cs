/*
 * Lets the user drag a rectangle in the AutoCAD editor. The constructor seeds a closed four-vertex
 * polyline at the first corner. The jig base class then calls Sampler, which stores each cursor
 * position as the opposite corner, and Update, which rebuilds the four corners and writes them
 * into the polyline. After the drag the caller reads Corner2 or Corners.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    /// <summary>
    /// Drags a rectangle from a first corner to the cursor. Corner1, Corner2 and the four
    /// Corners (in drag order: first corner, along X, opposite corner, along Y) are in UCS
    /// coordinates; UCS takes them to the drawing.
    /// </summary>
    public class RectangleJigger : EntityJig
    {
        public Point3d Corner1;
        public Point3d Corner2;
        public Point3dCollection Corners;
        public Matrix3d UCS;

        /// <summary>
        /// All four vertices start at the first corner, so the outline has no size until the first
        /// Update. The 2D vertices take only X and Y, and TransformBy then places the outline in
        /// the current UCS.
        /// </summary>
        public RectangleJigger(Point3d firstCorner) : base(new Polyline())
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            UCS = doc.Editor.CurrentUserCoordinateSystem;
            Corner1 = firstCorner;
            Corner2 = firstCorner;
            Corners = new Point3dCollection();
            for (int i = 0; i < 4; i++)
                Corners.Add(firstCorner);
            Polyline pl = (Polyline)Entity;
            pl.SetDatabaseDefaults();
            for (int i = 0; i < 4; i++)
                pl.AddVertexAt(i, new Point2d(firstCorner.X, firstCorner.Y), 0, 0, 0);
            pl.Closed = true;
            pl.TransformBy(UCS);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions("\nУгол2:");
            jppo.UseBasePoint = true;
            jppo.BasePoint = Corner1.TransformBy(UCS);
            jppo.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByUCSDetect;
            PromptPointResult ppr = prompts.AcquirePoint(jppo);
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            // Точка приходит в мировых координатах, углы хранятся в ПСК
            Point3d corner = ppr.Value.TransformBy(UCS.Inverse());
            // Returning NoChange for an unchanged point lets the jig skip Update and the redraw.
            if (corner.IsEqualTo(Corner2))
                return SamplerStatus.NoChange;
            Corner2 = corner;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            Corners[0] = Corner1;
            // The second corner keeps the first corner's Y and the fourth keeps its X, both at its
            // Z. For example, corners (0,0) and (10,5) give (0,0), (10,0), (10,5), (0,5).
            Corners[1] = new Point3d(Corner2.X, Corner1.Y, Corner1.Z);
            Corners[2] = Corner2;
            Corners[3] = new Point3d(Corner1.X, Corner2.Y, Corner1.Z);
            Polyline pl = (Polyline)Entity;
            Matrix3d toUcs = UCS.Inverse();
            pl.TransformBy(toUcs);
            for (int i = 0; i < 4; i++)
                pl.SetPointAt(i, new Point2d(Corners[i].X, Corners[i].Y));
            pl.TransformBy(UCS);
            return true;
        }
    }
}
