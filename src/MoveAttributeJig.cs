/*
 * Previews moving a set of entities from a start point to the cursor and draws a dashed line
 * between the two points. The constructor finds or loads the dashed linetype before the drag
 * starts. AddEntity collects the entities to preview. Jig runs Editor.Drag with a PointMonitor
 * handler attached, and both Sampler and that handler update mEndPoint. WorldDraw draws the
 * entities through Transformation, and TransformEntities applies the same matrix to them
 * afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace TelroVex
{
    public class MoveAttributeJig : DrawJig
    {
        /// <summary>
        /// The jig only draws these entities and transforms them in TransformEntities; it never
        /// adds them to the database.
        /// </summary>
        List<Entity> mEntities = new List<Entity>();
        /// <summary>
        /// Stays Null when the linetype can't be found or loaded, and WorldDraw then keeps the
        /// default linetype.
        /// </summary>
        ObjectId mDashedID = ObjectId.Null;
        public double mScaleFactor = new double();
        public Point3d mStartPoint = new Point3d();
        public Point3d mEndPoint = new Point3d();

        public MoveAttributeJig(Point3d StartPoint, double ScaleFactor)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            //gets preexisting line type or loads it in (before entering a jig)
            try
            {
                // Loading a linetype writes to the database, and the lock allows that here before
                // the jig begins.
                using (doc.LockDocument())
                {
                    ObjectId dashedID = BaseUtils.GetLineTypeByName(doc.Database, "штриховая");
                    if (dashedID == ObjectId.Null)
                    {
                        // The linetype is read from TelroVex.lin under the install path and then
                        // looked up again. Any exception lands in the empty catch and leaves
                        // mDashedID Null.
                        doc.Database.LoadLineTypeFile("штриховая", Globals.install_path + "\\Common\\TelroVex.lin");
                        dashedID = BaseUtils.GetLineTypeByName(doc.Database, "штриховая");
                    }
                    mDashedID = dashedID;
                }
            }
            catch { }

            mScaleFactor = ScaleFactor;
            // The start point is given in world coordinates (the attribute's Position), the space
            // the jig draws and samples in, so it is stored as it is.
            mStartPoint = StartPoint;
        }

        public Editor AcEditor
        {
            get
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return doc.Editor;
            }
        }

        /// <summary>
        /// True only on a layout tab (TileMode off) while paper space itself is current, not a
        /// model-space viewport on that layout.
        /// </summary>
        public bool IsPaperSpace(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            if (db.TileMode)
                return false;
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = curDoc.Editor;
            return (db.PaperSpaceVportId == ed.CurrentViewportObjectId);
        }

        /// <summary>
        /// Builds the matrix from WCS to the current UCS. It uses the paper-space UCS variables
        /// when in paper space and the model-space ones otherwise, with the Z axis taken as X cross
        /// Y.
        /// </summary>
        public Matrix3d UCS
        {
            get
            {
                Point3d origin;
                Vector3d right, up;
                Autodesk.AutoCAD.DatabaseServices.Database db = HostApplicationServices.WorkingDatabase;

                if (IsPaperSpace(db))
                {
                    origin = db.Pucsorg;
                    right = db.Pucsxdir;
                    up = db.Pucsydir;
                }
                else
                {
                    origin = db.Ucsorg;
                    right = db.Ucsxdir;
                    up = db.Ucsydir;
                }
                Vector3d normal = right.CrossProduct(up);
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                     origin, right, up, normal);
            }
        }

        /// <summary>
        /// The scaling by 1 and the rotation by 0 are identities, so the result is the displacement
        /// from start to end. For example, start (10,5,0) and end (14,2,0) give a move of (4,-3,0).
        /// </summary>
        public Matrix3d Transformation
        {
            get
            {

                Vector3d normal = Vector3d.ZAxis;
                double angle = 0;

                Matrix3d mat = Matrix3d.Scaling(1, mStartPoint);
                mat = mat.PostMultiplyBy(Matrix3d.Rotation(angle, normal.TransformBy(UCS), mStartPoint));
                mat = mat.PostMultiplyBy(Matrix3d.Displacement(mStartPoint.GetVectorTo(mEndPoint)));

                return mat;
            }
        }

        public void AddEntity(Entity ent)
        {
            mEntities.Add(ent);
        }

        /// <summary>
        /// Uses the current mEndPoint, so it should be called after Jig has set the final point.
        /// </summary>
        public void TransformEntities()
        {
            Matrix3d mat = Transformation;
            foreach (Entity ent in mEntities)
                ent.TransformBy(mat);
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            Matrix3d mat = Transformation;
            WorldGeometry geo = draw.Geometry;
            if (geo != null)
            {
                // Pushing the transform draws the entities moved without changing them. The pop
                // must pair with the push.
                geo.PushModelTransform(mat);
                foreach (Entity ent in mEntities)
                    geo.Draw(ent);
                geo.PopModelTransform();
            }

            //color
            draw.SubEntityTraits.Color = 50;

            //line type
            draw.SubEntityTraits.LineTypeScale = mScaleFactor;
            // These traits are set after the entities are drawn, so they apply to the start-to-end
            // line drawn below.
            if (mDashedID != ObjectId.Null)
                draw.SubEntityTraits.LineType = mDashedID;

            using (Point3dCollection points = new Point3dCollection())
            {
                points.Add(mStartPoint);
                points.Add(mEndPoint);
                draw.Geometry.Polyline(points, Vector3d.ZAxis, (System.IntPtr)0);
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions("\nEnter position:");

            try
            {
                // Only a blank response is allowed besides a point. Enter then ends Drag with
                // status None, which Jig treats as acceptance.
                jppo.UserInputControls = UserInputControls.NullResponseAccepted;
                PromptPointResult ppr = prompts.AcquirePoint(jppo);

                // An OK point is stored and returns OK even when it is unchanged. NoChange is
                // returned only for other non-cancel statuses that carry the same point.
                if (ppr.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;
                else if (ppr.Status == PromptStatus.OK)
                {
                    mEndPoint = ppr.Value;
                    return SamplerStatus.OK;
                }
                else if (ppr.Value.Equals(mEndPoint))
                    return SamplerStatus.NoChange;
                else
                    mEndPoint = ppr.Value;
                return SamplerStatus.OK;
            }
            finally
            {
                jppo = null;
            }
        }

        /// <summary>
        /// Fires on each cursor move and stores the computed point, so mEndPoint follows the
        /// cursor.
        /// </summary>
        void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            //get the ucs coordinate
            Autodesk.AutoCAD.EditorInput.Editor ed = sender as Autodesk.AutoCAD.EditorInput.Editor;
            mEndPoint = new Point3d(e.Context.ComputedPoint.X, e.Context.ComputedPoint.Y, e.Context.ComputedPoint.Z);
        }

        /// <summary>
        /// Returns true on OK or on None (Enter), keeping the last mEndPoint. It returns false on
        /// Cancel, Error or an exception. Other statuses repeat the drag.
        /// </summary>
        public bool Jig()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.Editor.PointMonitor += new PointMonitorEventHandler(Editor_PointMonitor);

            try
            {
                PromptResult pr;
                do
                {
                    pr = AcEditor.Drag(this);
                    PromptStatus status = pr.Status;
                    if (status == PromptStatus.OK)
                    { return true; }
                } while (pr.Status != PromptStatus.Cancel && pr.Status != PromptStatus.Error && pr.Status != PromptStatus.None);

                if (pr.Status == PromptStatus.None)
                { return true; }
                return false;
            }
            catch { return false; }
            finally
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method, so the handler is detached even on failure.
                doc.Editor.PointMonitor -= new PointMonitorEventHandler(Editor_PointMonitor);
            }
        }
    }
}
