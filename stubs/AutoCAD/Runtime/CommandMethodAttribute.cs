// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        UsePickSet = 1,
        Session = 2,
    }

    /// <summary>Marks a method as a command that the host runs when its name is typed.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; private set; }
        public CommandFlags Flags { get; private set; }
    }
}
