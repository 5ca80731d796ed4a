// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The plug-in's entry class: the host calls Initialize on load and Terminate on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
