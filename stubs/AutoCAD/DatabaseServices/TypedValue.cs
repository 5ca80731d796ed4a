// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A DXF group code with its value.</summary>
    public struct TypedValue : IEquatable<TypedValue>
    {
        private readonly short typeCode;
        private readonly object value;

        public TypedValue(int typeCode, object value)
        {
            this.typeCode = (short)typeCode;
            this.value = value;
        }

        public short TypeCode { get { return typeCode; } }

        public object Value { get { return value; } }

        public bool Equals(TypedValue other)
        {
            return typeCode == other.typeCode && Equals(value, other.value);
        }

        public override bool Equals(object obj) { return obj is TypedValue && Equals((TypedValue)obj); }

        public override int GetHashCode() { return typeCode ^ (value == null ? 0 : value.GetHashCode()); }

        public override string ToString()
        {
            return "(" + typeCode + "," + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) + ")";
        }
    }

    /// <summary>A list of TypedValues (xdata, xrecord data, selection filters).</summary>
    public sealed class ResultBuffer : Runtime.DisposableWrapper, IEnumerable<TypedValue>, IEnumerable
    {
        /// <summary>
        /// The values live in a managed list in this stub, whereas AutoCAD's ResultBuffer keeps
        /// them in a native resbuf chain that it frees on Dispose.
        /// </summary>
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            if (values != null) this.values.AddRange(values);
        }

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(values);
        }

        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly List<TypedValue> values;
        private int index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }

        public TypedValue Current { get { return values[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < values.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }
}
