// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Password and signature settings of a drawing file; the stand-in's files carry none.</summary>
    public class SecurityParameters
    {
    }
}
