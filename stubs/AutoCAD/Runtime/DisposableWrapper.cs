// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Base of the API's wrapper objects: a disposable object that knows whether it was disposed.</summary>
    public abstract class DisposableWrapper : IDisposable
    {
        private bool isDisposed;

        protected DisposableWrapper() { }

        public bool IsDisposed { get { return isDisposed; } }

        public void Dispose()
        {
            if (isDisposed) return;
            Dispose(true);
            isDisposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>Overridden by the wrappers that release something when disposed.</summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
