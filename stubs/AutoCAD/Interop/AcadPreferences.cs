// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Interop: the COM preferences object), written for this project.
// A plain class: the code reads it through dynamic.

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>The host's options, as Application.Preferences returns them.</summary>
    public class AcadPreferences
    {
        private readonly AcadPreferencesDisplay display = new AcadPreferencesDisplay();

        public AcadPreferencesDisplay Display
        {
            get { return display; }
        }
    }

    /// <summary>The display options: colours are OLE colours (0x00BBGGRR).</summary>
    public class AcadPreferencesDisplay
    {
        public AcadPreferencesDisplay()
        {
            GraphicsWinModelBackgrndColor = 0;
        }

        /// <summary>Background colour of model space: black (0) by default.</summary>
        public uint GraphicsWinModelBackgrndColor { get; set; }
    }
}
