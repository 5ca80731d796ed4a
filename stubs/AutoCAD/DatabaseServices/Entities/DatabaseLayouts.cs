// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        /// <summary>A new drawing has the layouts "Model" (model space) and "Layout1" (paper space).</summary>
        partial void DefaultLayouts(BlockTableRecord modelSpace, BlockTableRecord paperSpace)
        {
            DBDictionary layouts = LayoutDictionaryId.Target as DBDictionary;
            if (layouts == null) return;
            modelSpace.LayoutId = layouts.SetAt("Model", new Layout("Model", 0, modelSpace.ObjectId, true));
            paperSpace.LayoutId = layouts.SetAt("Layout1", new Layout("Layout1", 1, paperSpace.ObjectId, false));
        }
    }
}
