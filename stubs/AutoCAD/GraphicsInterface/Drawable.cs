// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.GraphicsInterface), written for this project.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Base of everything that can be drawn (database objects, transients).</summary>
    public abstract class Drawable : RXObject
    {
        protected Drawable() { }
    }
}
