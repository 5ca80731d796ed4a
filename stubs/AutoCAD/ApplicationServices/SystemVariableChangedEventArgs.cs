// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices), written for this project.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    /// <summary>Tells which system variable was set and whether the set took effect.</summary>
    public class SystemVariableChangedEventArgs : EventArgs
    {
        internal SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; private set; }

        public bool Changed { get; private set; }
    }
}
