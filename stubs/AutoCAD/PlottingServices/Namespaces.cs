// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.PlottingServices), written for this project.
// The program imports this namespace (a using line) but takes nothing from it: it holds one
// internal marker so that the import resolves against this assembly.

namespace Autodesk.AutoCAD.PlottingServices
{
    internal static class NamespaceMarker { }
}
