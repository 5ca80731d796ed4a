// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Windows), written for this project.
// The program imports this namespace (a using line) but takes nothing from it: it holds one
// internal marker so that the imports resolve against this assembly.

namespace Autodesk.AutoCAD.Windows
{
    internal static class NamespaceMarker { }
}
