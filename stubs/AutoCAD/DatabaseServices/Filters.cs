// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Base of the filters a drawing can keep (spatial and layer filters); the program only imports the namespace.</summary>
    public abstract class Filter : DBObject
    {
        protected Filter() { }
    }
}
