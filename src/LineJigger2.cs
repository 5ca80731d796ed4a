using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace TelroVex {

    /// <summary>
    /// Previews a set of entities and a dashed guide line from the start point to the cursor while
    /// a second point is picked.
    /// </summary>
    public class LineJigger2 : DrawJig {

        // Some private members to store our data
        private Point3d mBase;
        private List<Entity> mEntities = new List<Entity>();

        public Point3d mStartPoint ;
        public double mAngle = 0.0;
        public double mScaleFactor;
        public Point3d mEndPoint; //точка внедрения
        readonly int mCurJigFactorIndex = 1, mTotalJigFactorCount = 1;
        ObjectId mDashedID = ObjectId.Null;
        /// <summary>
        /// The dashed linetype is loaded from the add-in's .lin file if the drawing lacks it; any
        /// failure leaves mDashedID null and the guide line is drawn with default linetype.
        /// </summary>
        public LineJigger2(Point3d basePt, int MaxJigFactor, double ScaleFactor) {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try {
                // Loading a linetype writes to the database, so the document is locked for it.
                using (doc.LockDocument()) {
                    ObjectId lid = BaseUtils.GetLineTypeByName(doc.Database, "штриховая");
                    if (lid == ObjectId.Null) {
                        doc.Database.LoadLineTypeFile("штриховая", Globals.install_path + @"\Common\TelroVex.lin");
                        lid = BaseUtils.GetLineTypeByName(doc.Database, "штриховая");
                    }
                    mDashedID = lid;
                }
            }
            catch { }
            mBase = basePt.TransformBy(UCS);   // Store the original position
            mStartPoint = mBase;               // Set the starting point to it, for now
            mAngle = 0.0;                      // And the angle is nill
            mScaleFactor = ScaleFactor;
            // Only factor index 1 is handled in Sampler, so this count changes no prompt sequence.
            mTotalJigFactorCount = MaxJigFactor; // The number of vectors we're jigging
        }

        // Access to our jigged start point

        public Point3d StartPoint {
            get { return mStartPoint; }
            set { mStartPoint = value; }
        }

        // Access to our jigged angle
        public double Angle {
            get { return mAngle; }
            set { mAngle = value; }
        }

        // Access to our jigged scale factor
        public double ScaleFactor {
            get { return mScaleFactor; }
            set { mScaleFactor = value; }
        }

        // Access to the original base-point

        public Point3d Base { get { return mBase; } set { mBase = value; } }

        // A shortcut to the active AutoCAD editor
        public Editor AcEditor { get { Document doc = Application.DocumentManager.MdiActiveDocument; return doc.Editor; } }

        // Builds and returns a UCS matrix based on the current AutoCAD one
        public Matrix3d UCS {
            get {
                Point3d ucsOrg;
                Vector3d ucsX, ucsY;
                Database db = HostApplicationServices.WorkingDatabase;

                // Fetch the appropriate elements based on which space we're in
                if (IsPaperSpace(db)) {
                    ucsOrg = db.Pucsorg;
                    ucsX = db.Pucsxdir;
                    ucsY = db.Pucsydir;
                }
                else {
                    ucsOrg = db.Ucsorg;
                    ucsX = db.Ucsxdir;
                    ucsY = db.Ucsydir;
                }
                // Z is derived from the UCS X and Y axes so the matrix stays right-handed.
                Vector3d ucsZ = ucsX.CrossProduct(ucsY);

                // Maps world axes onto the current UCS, taking paper-space UCS values when in a
                // paper-space layout.
                return Matrix3d.AlignCoordinateSystem(
                    Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    ucsOrg, ucsX, ucsY, ucsZ
                );
            }
        }

        // Checks to see if we are in paper space
        public bool IsPaperSpace(Database db) {
            // In model tab mode the drawing is in model space whatever viewport is active.
            if (db.TileMode)
                return false;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // In a layout, paper space is active only when the current viewport is the paper-space
            // viewport itself, not a floating viewport.
            return (db.PaperSpaceVportId == ed.CurrentViewportObjectId);
        }

        // Build the transformation matrix to scale, rotate then
        // translate our objects to their final locations
        public Matrix3d Transformation {
            get {
                // Scaling by 1.0 leaves size unchanged; the chain rotates about the start point,
                // then moves from mBase to it.
                Matrix3d mat = Matrix3d.Scaling(1.0, mStartPoint);
                mat = mat.PostMultiplyBy(Matrix3d.Rotation(mAngle, Vector3d.ZAxis.TransformBy(UCS), mStartPoint));
                return mat.PostMultiplyBy(Matrix3d.Displacement(mBase.GetVectorTo(mStartPoint)));
            }
        }

        // Adds an entity to our list
        public void AddEntity(Entity ent) {
            mEntities.Add(ent);
        }

        // Applies the current transformation to our entities
        public void TransformEntities() {
            Matrix3d mat = Transformation;
            foreach (Entity ent in mEntities)
                ent.TransformBy(mat);
        }

        // Draws our entities by first transforming them to their
        // jigged position and orientation
        protected override bool WorldDraw(WorldDraw draw) {
            // Transform our matrix
            Matrix3d mat = Transformation;

            // Draw our stuff
            WorldGeometry geo = draw.Geometry;
            if (geo != null) {
                // The guide line is drawn under the same model transform as the entities, so it
                // moves with them.
                geo.PushModelTransform(mat);
                foreach (Entity ent in mEntities)
                    geo.Draw(ent);
                //линия интеграции
                if (mCurJigFactorIndex == 1) {
                    using (var pts = new Point3dCollection()) {
                        pts.Add(mStartPoint);
                        pts.Add(mEndPoint);
                        draw.SubEntityTraits.Color = 50;
                        // Linetype scale follows the drawing scale so the dashes keep a readable
                        // size.
                        draw.SubEntityTraits.LineTypeScale = ScaleFactor;
                        if (mDashedID != ObjectId.Null)
                            draw.SubEntityTraits.LineType = mDashedID;
                        draw.Geometry.Polyline(pts, Vector3d.ZAxis, IntPtr.Zero);
                    }
                }
                geo.PopModelTransform();
            }


            return true;
        }


        // Queries for the positions of our vectors, in an
        // appropriate sequence

        protected override SamplerStatus Sampler(JigPrompts prompts) {

            switch (mCurJigFactorIndex) {

                case 1:
                    using (JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nУкажите вторую точку:")) {
                        jigOpts.UseBasePoint = true;
                        jigOpts.BasePoint = mStartPoint;
                        // The cursor is governed by UCS detection and ortho, and Enter alone is
                        // accepted and ends the drag.
                        jigOpts.UserInputControls = UserInputControls.GovernedByUCSDetect | UserInputControls.NullResponseAccepted | UserInputControls.GovernedByOrthoMode;
                        PromptPointResult res = prompts.AcquirePoint(jigOpts);
                        if (res.Status == PromptStatus.Cancel) {
                            return SamplerStatus.Cancel;
                        }
                        else if (res.Value.Equals(mStartPoint))
                            return SamplerStatus.NoChange;
                        else
                            return SamplerStatus.OK;
                    }
                default:
                    break;

            }
            return SamplerStatus.OK;
        }

        private void Editor_PointMonitor(object sender, PointMonitorEventArgs e) {
            var editor = sender as Editor;
            // The monitor records the computed cursor point on every move, giving the end of the
            // guide line between samples.
            mEndPoint = new Point3d(e.Context.ComputedPoint.X, e.Context.ComputedPoint.Y, e.Context.ComputedPoint.Z);
        }

        // Our main routine that does all the work
        public bool Jig() {

            // Track the cursor position for the guide line
            var doc = Application.DocumentManager.MdiActiveDocument;
            // The handler is added on every call and removed when the drag ends, however it ends.
            doc.Editor.PointMonitor += new PointMonitorEventHandler(Editor_PointMonitor);

            try {
                PromptResult pr;
                do {
                    // Get the position of the objects. This will call our
                    // overridden Sampler() and WorldDraw() functions

                    pr = AcEditor.Drag(this);
                    // Handle keywords, success and empty input
                    if (pr.Status == PromptStatus.Keyword) {
                        continue; // continues doing this
                    }
                    else if (pr.Status == PromptStatus.OK) {
                        break; // the point has been picked
                    }
                    else if (pr.Status == PromptStatus.None) {
                        // An empty response ends the jig as not placed, the same result as Esc.
                        return false;
                    }
                } while (pr.Status != PromptStatus.Cancel && pr.Status != PromptStatus.Error); // stops when Esc is pressed or an error occurs

                return (pr.Status == PromptStatus.OK);
            }
            catch {
                return false;
            }
            finally {
                doc.Editor.PointMonitor -= new PointMonitorEventHandler(Editor_PointMonitor);
            }
        }
    }
}
