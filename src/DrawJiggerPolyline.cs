using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace TelroVex
{
    /// <summary>
    /// Picks the vertices of a polyline one drag at a time: each drag gives mLastVertex, which
    /// the caller adds to mAllVertexes; the keyword "Замкнуть" ends the outline. Vertices are in
    /// UCS coordinates; UCS takes them to the drawing. The preview shows the outline so far with
    /// the cursor point.
    /// </summary>
    public class DrawJiggerPolyline : DrawJig
    {
        public Point3dCollection mAllVertexes = new Point3dCollection();
        public Point3d mLastVertex;
        public Matrix3d UCS;

        public DrawJiggerPolyline()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            UCS = doc.Editor.CurrentUserCoordinateSystem;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions(mAllVertexes.Count == 0
                ? "\nПервая точка:"
                : "\nСледующая точка или [Замкнуть]:");
            if (mAllVertexes.Count > 0)
            {
                jppo.Keywords.Add("Замкнуть");
                jppo.UseBasePoint = true;
                jppo.BasePoint = mAllVertexes[mAllVertexes.Count - 1].TransformBy(UCS);
            }
            jppo.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByUCSDetect;
            PromptPointResult ppr = prompts.AcquirePoint(jppo);
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            if (ppr.Status != PromptStatus.OK)
                return SamplerStatus.OK;
            Point3d vertex = ppr.Value.TransformBy(UCS.Inverse());
            if (vertex.IsEqualTo(mLastVertex))
                return SamplerStatus.NoChange;
            mLastVertex = vertex;
            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            using (Point3dCollection points = new Point3dCollection())
            {
                foreach (Point3d p in mAllVertexes)
                    points.Add(p.TransformBy(UCS));
                points.Add(mLastVertex.TransformBy(UCS));
                if (points.Count > 1)
                    draw.Geometry.Polyline(points, Vector3d.ZAxis, System.IntPtr.Zero);
            }
            return true;
        }
    }
}
