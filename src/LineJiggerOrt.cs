/*
 * Previews an orthogonal two-leg routing while the user drags: a dashed polyline runs from the
 * start point through a corner vertex to the end point, drawn with any added entities under a
 * rotation and displacement. The constructor converts the UCS input points to world coordinates
 * and looks up or loads the dashed linetype. Jig() then hooks the editor's point monitor, which
 * picks the corner on the cursor's side of the start–end line, and runs Editor.Drag, whose Sampler
 * and WorldDraw callbacks refresh the preview. The monitor is detached when Jig returns.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
    public class LineJiggerOrt : DrawJig
    {
        /// <summary>
        /// Start and end as passed in, in world coordinates; mBaseStart is the reference from which
        /// Transformation measures its displacement.
        /// </summary>
        Point3d mBaseStart;
        Point3d mBaseEnd;
        public Point3d mStartPoint;
        public Point3d mEndPoint;
        /// <summary>
        /// Corner vertex of the preview, set only by Editor_PointMonitor; it stays at the origin
        /// until the cursor first moves.
        /// </summary>
        public Point3d mCenterPoint;
        public double mAngle;
        public double mScaleFactor;
        List<Entity> mEntities = new List<Entity>();
        /// <summary>
        /// Fixed at 1, so Sampler and WorldDraw always take their first-step branch.
        /// </summary>
        readonly int mCurJigFactorIndex = 1;
        readonly int mTotalJigFactorCount = 1;
        /// <summary>
        /// Stays ObjectId.Null when the linetype cannot be found or loaded, and WorldDraw then
        /// keeps the default linetype.
        /// </summary>
        ObjectId mDashedID = ObjectId.Null;
        public LineJiggerOrt(Point3d StartPoint, Point3d EndPoint, int MaxJigFactor, double ScaleFactor)
        {
            Document acDocument = Application.DocumentManager.MdiActiveDocument;

            // The document is locked because loading a linetype file writes to the database; any
            // failure is swallowed so the jig still runs with a continuous guide line.
            try
            {
                using (acDocument.LockDocument())
                {
                    ObjectId caselineType = BaseUtils.GetLineTypeByName(acDocument.Database, "штриховая");
                    // The linetype is loaded from the program's own .lin file only when the
                    // drawing lacks it, then looked up again to get its id.
                    if (caselineType == ObjectId.Null)
                    {
                        acDocument.Database.LoadLineTypeFile("штриховая", Globals.install_path + "\\Common\\TelroVex.lin");
                        caselineType = BaseUtils.GetLineTypeByName(acDocument.Database, "штриховая");
                    }

                    mDashedID = caselineType;
                }
            }
            catch
            {
            }
            // Inputs are UCS points that UCS maps into world coordinates; both current points
            // start equal to the bases, so Transformation begins with no displacement.
            mBaseStart = StartPoint.TransformBy(UCS);
            mBaseEnd = EndPoint.TransformBy(UCS);
            mStartPoint = mBaseStart;
            mEndPoint = mBaseEnd;

            mAngle = 0.0;
            mScaleFactor = ScaleFactor;
            mTotalJigFactorCount = MaxJigFactor;
        }

        public Point3d StartPoint
        {
            set => mStartPoint = value;
            get => mStartPoint;
        }

        public double Angle
        {
            set => mAngle = value;
            get => mAngle;
        }

        public double ScaleFactor
        {
            set => mScaleFactor = value;
            get => mScaleFactor;
        }

        public Point3d BaseStart
        {
            set => mBaseStart = value;
            get => mBaseStart;
        }

        public Point3d BaseEnd
        {
            set => mBaseEnd = value;
            get => mBaseEnd;
        }

        public Editor AcEditor
        {
            get
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                return doc.Editor;
            }
        }

        /// <summary>
        /// Builds the matrix taking the world axes onto the current UCS axes, which converts UCS
        /// coordinates to world ones; Z is derived as X cross Y so the frame is right-handed. With
        /// UCS origin (100,0,0) and world-aligned axes, UCS point (5,5,0) becomes (105,5,0).
        /// </summary>
        public Matrix3d UCS
        {
            get
            {

                Database db = HostApplicationServices.WorkingDatabase;
                Point3d origin;
                Vector3d xAxis;
                Vector3d yAxis;

                // Paper space keeps its own UCS in the Pucs variables.
                if (IsPaperSpace(db))
                {
                    origin = db.Pucsorg;
                    xAxis = db.Pucsxdir;
                    yAxis = db.Pucsydir;
                }
                else
                {
                    // Get the current UCS transformation matrix which
                    // transforms UCS points to World Coordinates
                    origin = db.Ucsorg;
                    xAxis = db.Ucsxdir;
                    yAxis = db.Ucsydir;
                }
                Vector3d zAxis = xAxis.CrossProduct(yAxis);
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, origin, xAxis, yAxis, zAxis);
            }
        }

        /// <summary>
        /// True only on a layout tab (TileMode off) while no floating viewport is active, that is,
        /// when the current viewport is the paper space viewport itself.
        /// </summary>
        public bool IsPaperSpace(Database db)
        {
            if (db.TileMode) return false;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;
            return (db.PaperSpaceVportId == ed.CurrentViewportObjectId);

        }

        /// <summary>
        /// Composes an identity scale, a rotation by mAngle about the UCS Z axis through
        /// mStartPoint, and a move from mBaseStart to mStartPoint. With mAngle 0 and mStartPoint 5
        /// units along X from mBaseStart, the result is a pure 5-unit translation.
        /// </summary>
        public Matrix3d Transformation
        {
            get
            {
                Matrix3d transformation;
                transformation = Matrix3d.Scaling(1, mStartPoint);
                transformation = transformation.PostMultiplyBy(Matrix3d.Rotation(mAngle, Vector3d.ZAxis.TransformBy(UCS), mStartPoint));
                return transformation.PostMultiplyBy(Matrix3d.Displacement(mBaseStart.GetVectorTo(mStartPoint)));
            }
        }
        public void AddEntity(Entity ent)
        {
            mEntities.Add(ent);
        }
        /// <summary>
        /// Applies the same matrix as the preview, so the real entities end where they were drawn
        /// during the drag.
        /// </summary>
        public void TransformEntities()
        {
            Matrix3d mtx = Transformation;
            foreach (Entity ent in mEntities)
                ent.TransformBy(mtx);
        }

        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            Matrix3d worldTransformation = Transformation;
            Autodesk.AutoCAD.GraphicsInterface.WorldGeometry geometry = draw.Geometry;
            if (geometry != null)
            {

                // Everything drawn before PopModelTransform, the guide polyline included, goes
                // through the jig transformation.
                geometry.PushModelTransform(worldTransformation);
                foreach (Entity ent in mEntities)
                    geometry.Draw(ent);
                if (mCurJigFactorIndex == 1)
                {
                    // Guide line with three vertices, start, corner and end, in colour index 50,
                    // dashed when the linetype is available, its dash length scaled by
                    // ScaleFactor.
                    using (Point3dCollection col = new Point3dCollection())
                    {
                        col.Add(mStartPoint);
                        col.Add(mCenterPoint);
                        col.Add(mEndPoint);
                        draw.SubEntityTraits.Color = 50;
                        draw.SubEntityTraits.LineTypeScale = ScaleFactor;

                        if (mDashedID != ObjectId.Null)
                            draw.SubEntityTraits.LineType = mDashedID;

                        Autodesk.AutoCAD.GraphicsInterface.WorldGeometry geo = draw.Geometry;

                        geo.Polyline(col, Vector3d.ZAxis, IntPtr.Zero);
                    }

                }
                geometry.PopModelTransform();
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts;

            // Asks for the corner vertex with rubber-banding from mStartPoint; ortho mode applies,
            // and Enter is accepted, which Drag reports as PromptStatus.None.
            switch (mCurJigFactorIndex)
            {
                case 1:
                    {
                        jigOpts = new JigPromptPointOptions("\nУкажите вершину угла ортогональной прокладки: ");
                        jigOpts.UseBasePoint = true;
                        jigOpts.BasePoint = mStartPoint;
                        jigOpts.UserInputControls = (Autodesk.AutoCAD.EditorInput.UserInputControls.GovernedByOrthoMode |
                                    UserInputControls.NullResponseAccepted |
                                    UserInputControls.GovernedByUCSDetect);
                        PromptPointResult pr = prompts.AcquirePoint(jigOpts);
                        if (pr.Status == PromptStatus.Cancel)
                            return SamplerStatus.Cancel;
                        // A sample equal to the start point returns NoChange, so no redraw is
                        // requested.
                        if (pr.Value.Equals(mStartPoint))
                            return SamplerStatus.NoChange;

                        return SamplerStatus.OK;
                    }
                default:
                    return SamplerStatus.OK;
            }
        }
        /// <summary>
        /// Chooses the corner on the cursor's side of the start–end diagonal. check is the Z of
        /// (end−start)×(cursor−start); which sign means which side depends on whether the diagonal
        /// rises or falls, hence two branches. Start (0,0), end (10,10), cursor (8,2): check = 10·2
        /// − 10·8 = −60, the diagonal rises, so the corner is (10,0). Z is forced to 0.
        /// </summary>
        private void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            Editor acDocEd = sender as Editor;
            double check = (mEndPoint.X - mStartPoint.X) * (e.Context.ComputedPoint.Y - mStartPoint.Y) - (mEndPoint.Y - mStartPoint.Y) * (e.Context.ComputedPoint.X - mStartPoint.X);
            if ((mEndPoint.X - mStartPoint.X) * (mEndPoint.Y - mStartPoint.Y) > 0)
            {
                if (check < 0) mCenterPoint = new Point3d(mEndPoint.X, mStartPoint.Y, 0);
                else mCenterPoint = new Point3d(mStartPoint.X, mEndPoint.Y, 0);
            }
            else
            {
                if (check > 0) mCenterPoint = new Point3d(mEndPoint.X, mStartPoint.Y, 0);
                else mCenterPoint = new Point3d(mStartPoint.X, mEndPoint.Y, 0);
            }
        }
        /// <summary>
        /// Runs the drag and returns true only when a point is accepted; Enter, cancel, error or an
        /// exception give false.
        /// </summary>
        public bool Jig()
        {
            Document acDocument = Application.DocumentManager.MdiActiveDocument;
            // Subscribed before dragging so the corner follows the cursor during the preview;
            // finally removes the handler on every exit path.
            acDocument.Editor.PointMonitor += Editor_PointMonitor;
            try
            {
                PromptResult pr;
                do
                {
                    pr = AcEditor.Drag(this);
                    // A keyword restarts the drag instead of ending it.
                    if (pr.Status == PromptStatus.Keyword)
                        continue;
                    if (pr.Status == PromptStatus.OK)
                        break;
                    if (pr.Status == PromptStatus.None)
                        return false;
                } while (!(pr.Status == PromptStatus.Cancel || pr.Status == PromptStatus.Error));
                if (pr.Status != PromptStatus.OK)
                    return false;
                else return true;

            }
            catch
            {
                return false;
            }
            finally
            {
                acDocument.Editor.PointMonitor -= Editor_PointMonitor;
            }
        }
    }

}
