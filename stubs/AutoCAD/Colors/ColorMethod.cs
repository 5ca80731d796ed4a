// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Colors), written for this project.

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>How a colour is given: by layer, by block, by colour index (ACI) or as true colour.</summary>
    public enum ColorMethod
    {
        ByLayer,
        ByBlock,
        ByColor,
        ByAci,
        ByPen,
        Foreground,
        LayerOff,
        LayerFrozen,
        None,
    }
}
