// Stand-in for the AutoCAD .NET API (Autodesk.Windows, Autodesk.Windows.ACSp), written for this project.
// The program imports these namespaces (a using line or an alias each) but takes nothing from them:
// each holds one internal marker so that the imports resolve against this assembly.

namespace Autodesk.Windows
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Windows.ACSp
{
    internal static class NamespaceMarker { }
}
