/*
 * Drags the end point of a Line while its start point stays fixed. Sampler reads the cursor point
 * relative to the start and keeps it in mEndPoint. Update then writes that point into the line's
 * EndPoint so the preview follows the cursor.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace TelroVex
{
    public class LineJigger : EntityJig
    {
        public Point3d mStartPoint = new Point3d();
        public Point3d mEndPoint = new Point3d();

        public LineJigger(Line ent, double Scale) : base(ent)
        {
            mStartPoint = ent.StartPoint;
        }

        /// <summary>
        /// Runs after Sampler returns OK. It copies the sampled point into the dragged line, and
        /// the redraw shows the line with that end.
        /// </summary>
        protected override bool Update()
        {
            (Entity as Line).EndPoint = mEndPoint;
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions("\nNext point:");
            try
            {
                // Using the line's start as base point gives a rubber-band line from it, and ortho
                // mode is applied relative to that start.
                jppo.BasePoint = (Entity as Line).StartPoint;
                jppo.UseBasePoint = true;
                jppo.UserInputControls = UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted | UserInputControls.Accept3dCoordinates | UserInputControls.AnyBlankTerminatesInput | UserInputControls.InitialBlankTerminatesInput | UserInputControls.GovernedByUCSDetect | UserInputControls.UseBasePointElevation;

                PromptPointResult ppr = prompts.AcquirePoint(jppo);

                // Cancel ends the drag. A point equal to the last sampled one returns NoChange, so
                // Update and the redraw are skipped.
                if (ppr.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;
                else if (ppr.Value.Equals(mEndPoint))
                    return SamplerStatus.NoChange;

                mEndPoint = ppr.Value;
                return SamplerStatus.OK;
            }
            finally
            {
                jppo = null;
            }
        }
    }
}
