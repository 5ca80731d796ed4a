/*
 * Builds a multileader interactively with an AutoCAD EntityJig. The constructor prepares a hidden
 * MLeader carrying an MText label, with its scale, dogleg and frame settings. Sampler picks its
 * prompt from how many points have been committed and stores each sampled point in TempPoint.
 * Update then moves the leader line's last vertex there and picks the dogleg direction. AddVertex
 * commits TempPoint to the point list, and a Space keyword flips a flag that Update reads to
 * choose the landing side.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex {
    class MLeaderJig : EntityJig {
        Point3dCollection m_pts;
        Point3d m_tempPoint;
        readonly int m_leaderIndex;
        int m_leaderLineIndex;
        readonly double m_TextHeight;
        MLeader ml;
        MText mt;
        readonly double m_Scale;
        private Point3d new_point;
        string m_contents = "";

        /// <summary>
        /// Flipped by the Space keyword in Sampler; Update reads it only when the leader's first
        /// and last vertices share the same X.
        /// </summary>
        bool _mode = true;

        public MLeaderJig(double TextHeight, ObjectId style, double Scale, bool IsFrame) : base(new MLeader()) {
            m_contents = Contents;
            m_TextHeight = TextHeight;
            m_Scale = Scale;
            m_pts = new Point3dCollection();
            ml = this.Entity as MLeader;
            ml.SetDatabaseDefaults();
            ml.ContentType = ContentType.MTextContent;
            // Set the scale factor for the multileader
            ml.EnableAnnotationScale = false;
            // If setting Scale throws, the scale-dependent properties are reset instead, so
            // construction still completes.
            try { ml.Scale = m_Scale; } catch { ml.ResetScaleDependentProperties(); }
            // Create and set the MText object we'll display
            mt = new MText();
            mt.SetDatabaseDefaults();
            mt.Contents = m_contents;
            mt.ColorIndex = 256;
            mt.TextStyleId = style;
            ml.MText = mt;

            ml.TextHeight = m_TextHeight;
            ml.TextAlignmentType = TextAlignmentType.LeftAlignment;
            ml.TextAttachmentType = TextAttachmentType.AttachmentBottomOfTop;
            ml.EnableDogleg = true;
            ml.EnableFrameText = IsFrame;
            ml.EnableLanding = true;
            ml.LandingGap = 1d;
            ml.ArrowSize = m_TextHeight;
            ml.ColorIndex = 256;
            // The returned leader index is needed by AddLeaderLine; -1 marks that no leader line
            // exists until the first AddVertex call.
            m_leaderIndex = ml.AddLeader();
            m_leaderLineIndex = -1;

            // With a frame the default dogleg length is cut to a third before scaling; e.g. a
            // default of 8 with scale 2 gives 8/3*2 ≈ 5.33 framed, or 16 unframed.
            if (IsFrame) { ml.DoglegLength = ml.DoglegLength / 3d * m_Scale; }
            else { ml.DoglegLength = ml.DoglegLength * m_Scale; }
            // Kept hidden until Sampler reaches the second point, so nothing is drawn before a
            // first vertex exists.
            ml.Visible = false;
        }

        public string Contents {
            get {
                return m_contents;
            }
            // Pushes the text into the MText, reassigns it to the leader and then reapplies the
            // jig's own text height.
            set {
                m_contents = value;
                if (mt != null && ml != null) {
                    mt.Contents = value;
                    ml.MText = mt;
                }
                if (ml != null)
                    ml.TextHeight = m_TextHeight;
            }
        }

        public Point3d TempPoint {
            get { return m_tempPoint; }
            set { m_tempPoint = value; }
        }

        public int PointCount {
            get { return m_pts.Count; }
        }

        /// <summary>
        /// Clears only the point list and the text field; the MText contents and the leader's
        /// vertices stay as they are.
        /// </summary>
        public void Restart() {
            m_pts.Clear();
            m_contents = "";
        }

        protected override SamplerStatus Sampler(JigPrompts prompts) {
            var opts = new JigPromptPointOptions();
            opts.UserInputControls = (UserInputControls.Accept3dCoordinates
                                     | UserInputControls.NoNegativeResponseAccepted);
            opts.Keywords.Add("Space", " ", "space");


            // The prompt depends on the committed point count: the first point accepts empty
            // input, the second is rubber-banded from the first, and later ones also offer End.
            if (m_pts.Count == 0) {
                //first point
                opts.UserInputControls |= UserInputControls.NullResponseAccepted;
                opts.Message = "\nУкажите первую точку выноски: ";
                opts.UseBasePoint = false;
            }
            else if (m_pts.Count == 1) {
                //first point -> second point
                MLeader mLeader = this.Entity as MLeader;
                if (mLeader != null && !mLeader.Visible) {
                    mLeader.Visible = true;
                }
                opts.BasePoint = m_pts[m_pts.Count - 1];
                opts.UseBasePoint = true;
                opts.Message = "\nУкажите вторую точку выноски: ";
            }
            else if (m_pts.Count > 1) {
                opts.UserInputControls |= UserInputControls.NullResponseAccepted;
                opts.BasePoint = m_pts[m_pts.Count - 1];
                opts.UseBasePoint = true;
                opts.SetMessageAndKeywords("\nSpecify multileader vertex or [End]: ", "End");
            }
            else
                return SamplerStatus.Cancel;

            var result = prompts.AcquirePoint(opts);

            // Space toggles _mode and returns NoChange, so the drag continues without moving the
            // vertex.
            if (result.Status == PromptStatus.Keyword && result.StringResult == "Space") {
                _mode = !_mode;
                return SamplerStatus.NoChange;
            }

            if (result.Status == PromptStatus.Keyword && result.StringResult == "End") {
                return SamplerStatus.Cancel;
            }

            // This check runs before the status check, so any result whose value equals the
            // previous sample gives NoChange.
            if (m_tempPoint == result.Value)
                return SamplerStatus.NoChange;
            else if (result.Status == PromptStatus.OK) {
                m_tempPoint = result.Value;
                return SamplerStatus.OK;
            }

            return SamplerStatus.Cancel;
        }

        protected override bool Update() {
            try {
                // Before the first commit no leader line exists, so there is no vertex to move.
                if (m_pts.Count > 0) {
                    MLeader mLeader = this.Entity as MLeader;

                    mLeader.SetLastVertex(m_leaderLineIndex, m_tempPoint);
                    Point3d last_point = mLeader.GetLastVertex(0);
                    Point3d first_point = mLeader.GetFirstVertex(0);
                    double dY = last_point.Y - first_point.Y;

                    Vector3d v1 = first_point - last_point;

                    // v is +X when the first vertex lies right of or level with the last. Example:
                    // first X=10, last X=0 gives v=(1,0,0), and the negated dogleg points -X. With
                    // equal X, _mode true keeps +X and false gives -X.
                    Vector3d v = new Vector3d(first_point.X >= last_point.X ? 1 : -1, 0, 0);

                    if (last_point.X == first_point.X) {
                        if (_mode) {
                            mLeader.SetDogleg(m_leaderLineIndex, v);
                        }
                        else {
                            mLeader.SetDogleg(m_leaderLineIndex, v.Negate());
                        }
                    }
                    else {
                        mLeader.SetDogleg(m_leaderLineIndex, v.Negate());
                    }
                }
            }
            catch (System.Exception ex) {
                var doc = ApplicationServices.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("\nException: " + ex.Message);
                return false;
            }
            return true;
        }

        public void AddVertex() {
            MLeader mLeader = this.Entity as MLeader;

            // The scale is reapplied on every commit; a failure is ignored.
            try { mLeader.Scale = m_Scale; } catch { }

            // The first commit creates the leader line with first and last vertex at the same
            // point, giving Update's SetLastVertex a vertex to move. Later commits only append to
            // m_pts.
            if (m_pts.Count == 0) {
                m_leaderLineIndex = mLeader.AddLeaderLine(m_leaderIndex);
                mLeader.AddFirstVertex(m_leaderLineIndex, m_tempPoint);
                mLeader.AddLastVertex(m_leaderLineIndex, m_tempPoint);
            }

            mLeader.TextAttachmentType = TextAttachmentType.AttachmentBottomOfTop;

            m_pts.Add(m_tempPoint);
        }

        public void RemoveLastVertex() {
            MLeader leader = this.Entity as MLeader;

            // Removes the leader's last vertex, but m_pts keeps its count.
            if (m_pts.Count >= 1) {
                leader.RemoveLastVertex(m_leaderLineIndex);
            }
        }

        public Entity GetEntity() {
            return this.Entity;
        }
    }
}
