// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The persistent number of an object inside its database; written in hexadecimal.</summary>
    [Serializable]
    public struct Handle : IEquatable<Handle>
    {
        private readonly long value;

        public Handle(long value)
        {
            this.value = value;
        }

        public long Value { get { return value; } }

        public bool IsNull { get { return value == 0; } }

        public override string ToString()
        {
            return value.ToString("X");
        }

        public bool Equals(Handle other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is Handle && Equals((Handle)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public static bool operator ==(Handle a, Handle b) { return a.value == b.value; }
        public static bool operator !=(Handle a, Handle b) { return a.value != b.value; }
    }
}
