// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Root of the runtime class tree: every object can tell its RXClass.</summary>
    public abstract class RXObject : DisposableWrapper
    {
        protected RXObject() { }

        public static RXClass GetClass(Type type)
        {
            return RXClass.GetClass(type);
        }

        public RXClass GetRXClass()
        {
            return RXClass.GetClass(GetType());
        }
    }
}
