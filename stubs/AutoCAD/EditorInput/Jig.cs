// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput), written for this project.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2,
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 0x80,
        AcceptMouseUpAsPoint = 0x100,
        AcceptOtherInputString = 0x800,
        AnyBlankTerminatesInput = 0x200,
        DoNotEchoCancelForCtrlC = 4,
        DoNotUpdateLastPoint = 8,
        GovernedByOrthoMode = 1,
        GovernedByUCSDetect = 0x4000,
        InitialBlankTerminatesInput = 0x400,
        NoDwgLimitsChecking = 0x10,
        NoNegativeResponseAccepted = 0x40,
        NoZDirectionOrtho = 0x2000,
        NoZeroResponseAccepted = 0x20,
        NullResponseAccepted = 2,
        UseBasePointElevation = 0x1000,
    }

    /// <summary>A drag: the editor asks the jig's Sampler for input and lets the jig show the result.</summary>
    public abstract class Jig
    {
        protected Jig() { }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal SamplerStatus RunSampler(JigPrompts prompts)
        {
            return Sampler(prompts);
        }

        /// <summary>Brings the jig's preview up to date after a new sample.</summary>
        internal abstract void Show();
    }

    /// <summary>A jig that draws what it likes in WorldDraw.</summary>
    public abstract class DrawJig : Jig
    {
        protected DrawJig() { }

        protected abstract bool WorldDraw(WorldDraw draw);

        internal override void Show()
        {
            WorldDraw(new WorldDraw());
        }
    }

    /// <summary>A jig that changes one entity in Update.</summary>
    public abstract class EntityJig : Jig
    {
        private readonly Entity entity;

        protected EntityJig(Entity entity)
        {
            this.entity = entity;
        }

        protected Entity Entity
        {
            get { return entity; }
        }

        protected abstract bool Update();

        internal override void Show()
        {
            Update();
        }
    }

    /// <summary>The input a jig's Sampler asks for, taken from the command line.</summary>
    public class JigPrompts
    {
        private readonly Editor editor;

        internal JigPrompts(Editor editor)
        {
            this.editor = editor;
        }

        /// <summary>The result of the last input asked for in this sample.</summary>
        internal PromptResult LastResult { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            PromptPointResult result = editor.AcquirePoint(options.PromptText(), options.Keywords,
                (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0,
                options.UseBasePoint, options.BasePoint);
            LastResult = result;
            return result;
        }

        /// <summary>An angle in radians: typed in degrees, or the direction from the base point to a typed point.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            PromptDoubleResult result = editor.AcquireDouble(options.PromptText(), options.Keywords,
                (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0,
                true, options.UseBasePoint, options.BasePoint);
            LastResult = result;
            return result;
        }

        /// <summary>A distance: typed, or from the base point to a typed point.</summary>
        public PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options)
        {
            PromptDoubleResult result = editor.AcquireDouble(options.PromptText(), options.Keywords,
                (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0,
                false, options.UseBasePoint, options.BasePoint);
            LastResult = result;
            return result;
        }
    }

    public class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public class JigPromptDistanceOptions : JigPromptOptions
    {
        public JigPromptDistanceOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public abstract class JigPromptOptions : PromptOptions, IDisposable
    {
        protected JigPromptOptions(string message) : base(message) { }

        public UserInputControls UserInputControls { get; set; }

        public void Dispose() { }
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() : base("") { }

        public JigPromptPointOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }
}
