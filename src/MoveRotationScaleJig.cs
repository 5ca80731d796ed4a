/*
 * A jig that previews entities under a move, optional rotation and optional scale, then lets the
 * caller apply the same matrix to them. The caller adds entities with AddEntity and calls Jig,
 * which runs one Editor.Drag per step. During a drag, Sampler reads a point, angle or distance,
 * chosen by the current step index, into mLocation, mAngle or mScaleFactor. WorldDraw draws the
 * entities under Transformation, built from those three fields. After Jig returns true,
 * TransformEntities applies the same Transformation, so the result matches the last preview.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Generic;

namespace TelroVex
{
    /// <summary>
    /// Places a set of entities drawn around a base point: first the new location is picked
    /// (mLocation), then, when the jig is made with two or three steps, the rotation about it and
    /// then the scale. The entities are moved from the base point to the location, rotated, and
    /// scaled by the scale factor about the location, so parts drawn at the origin at sheet size
    /// end up at drawing scale.
    /// </summary>
    public class MoveRotationScaleJig : DrawJig
    {
        /// <summary>
        /// Only TransformEntities changes these entities; WorldDraw draws them under a pushed
        /// transform and leaves them as they are.
        /// </summary>
        private readonly List<Entity> mEntities = new List<Entity>();
        private readonly Point3d mBase;
        private readonly int mTotalJigFactorCount;
        /// <summary>
        /// The step index starts at 1: step 1 asks for the point, step 2 for the angle, and any
        /// later step falls to the default case, which asks for the scale. With MaxJigFactor 1 only
        /// the point is asked.
        /// </summary>
        private int mCurJigFactorIndex = 1;

        public Point3d mLocation;
        public double mAngle = 0.0;
        public double mScaleFactor;

        public MoveRotationScaleJig(Point3d basePt, int MaxJigFactor, double ScaleFactor)
        {
            // The base point is taken as UCS coordinates and turned into WCS. mLocation starts
            // there, so the displacement is zero until a point is picked.
            mBase = basePt.TransformBy(UCS);
            mLocation = mBase;
            mTotalJigFactorCount = MaxJigFactor;
            mScaleFactor = ScaleFactor;
        }

        public Editor AcEditor
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor; }
        }

        public Matrix3d UCS
        {
            get { return AcEditor.CurrentUserCoordinateSystem; }
        }

        // Перенос в точку вставки, поворот и масштаб относительно нее
        public Matrix3d Transformation
        {
            get
            {
                // PostMultiplyBy puts the new matrix on the right, so it acts first. A point is
                // displaced, then rotated about mLocation, then scaled about it. With base
                // (0,0,0), location (10,0,0), angle 0 and scale 2, the point (1,0,0) moves to
                // (11,0,0) and is then scaled to (12,0,0).
                Matrix3d mat = Matrix3d.Scaling(mScaleFactor, mLocation);
                // The rotation axis is the UCS Z axis expressed in WCS.
                mat = mat.PostMultiplyBy(Matrix3d.Rotation(mAngle, Vector3d.ZAxis.TransformBy(UCS), mLocation));
                return mat.PostMultiplyBy(Matrix3d.Displacement(mBase.GetVectorTo(mLocation)));
            }
        }

        public void AddEntity(Entity ent)
        {
            mEntities.Add(ent);
        }

        public void TransformEntities()
        {
            // The matrix is built once here, so every entity gets the same transform.
            Matrix3d mat = Transformation;
            foreach (Entity ent in mEntities)
                ent.TransformBy(mat);
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            WorldGeometry geo = draw.Geometry;
            if (geo != null)
            {
                geo.PushModelTransform(Transformation);
                foreach (Entity ent in mEntities)
                    geo.Draw(ent);
                // The pop matches the push above, so the model transform applies only to these
                // entities.
                geo.PopModelTransform();
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch (mCurJigFactorIndex)
            {
                case 1:
                    {
                        JigPromptPointOptions opts = new JigPromptPointOptions("\nТочка вставки:");
                        opts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByUCSDetect;
                        PromptPointResult res = prompts.AcquirePoint(opts);
                        if (res.Status == PromptStatus.Cancel)
                            return SamplerStatus.Cancel;
                        // An unchanged point returns NoChange, so the preview is not redrawn.
                        if (res.Value.IsEqualTo(mLocation))
                            return SamplerStatus.NoChange;
                        mLocation = res.Value;
                        return SamplerStatus.OK;
                    }
                case 2:
                    {
                        JigPromptAngleOptions opts = new JigPromptAngleOptions("\nУгол поворота:");
                        opts.UseBasePoint = true;
                        opts.BasePoint = mLocation;
                        opts.UserInputControls = UserInputControls.NullResponseAccepted | UserInputControls.GovernedByUCSDetect;
                        PromptDoubleResult res = prompts.AcquireAngle(opts);
                        if (res.Status == PromptStatus.Cancel)
                            return SamplerStatus.Cancel;
                        // Enter gives a status other than OK, which counts as NoChange and keeps
                        // the angle. Jig still treats that step as finished.
                        if (res.Status != PromptStatus.OK || res.Value == mAngle)
                            return SamplerStatus.NoChange;
                        mAngle = res.Value;
                        return SamplerStatus.OK;
                    }
                default:
                    {
                        JigPromptDistanceOptions opts = new JigPromptDistanceOptions("\nМасштаб:");
                        opts.UseBasePoint = true;
                        opts.BasePoint = mLocation;
                        opts.UserInputControls = UserInputControls.NullResponseAccepted | UserInputControls.GovernedByUCSDetect;
                        PromptDoubleResult res = prompts.AcquireDistance(opts);
                        if (res.Status == PromptStatus.Cancel)
                            return SamplerStatus.Cancel;
                        // A zero or negative distance is ignored and the previous factor stays, so
                        // the entities are never collapsed or mirrored by the scale.
                        if (res.Status != PromptStatus.OK || res.Value <= 0 || res.Value == mScaleFactor)
                            return SamplerStatus.NoChange;
                        mScaleFactor = res.Value;
                        return SamplerStatus.OK;
                    }
            }
        }

        /// <summary>
        /// Runs the steps in turn; Enter at a step keeps its current value.
        /// True when all steps are done, false when cancelled.
        /// </summary>
        public bool Jig()
        {
            while (mCurJigFactorIndex <= mTotalJigFactorCount)
            {
                PromptResult pr = AcEditor.Drag(this);
                // Any other status, including None from Enter, moves on to the next step.
                if (pr.Status == PromptStatus.Cancel || pr.Status == PromptStatus.Error)
                    return false;
                mCurJigFactorIndex++;
            }
            return true;
        }
    }
}
