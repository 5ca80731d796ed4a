// Replacement for the ObjectListView library (namespace BrightIdeasSoftware), written for this project.
// OLVColumn: a list column that reads its cell text from the row object, by the column's
// AspectGetter or else by the member named in AspectName (property, field or parameterless
// method, found by reflection; "A.B" walks a chain), and writes an edited text back to that member.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Returns the value a column shows for a row object.</summary>
    public delegate object AspectGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        private bool isVisible = true;

        public OLVColumn()
        {
        }

        /// <summary>Name of the row object's member that this column shows.</summary>
        public string AspectName { get; set; }

        /// <summary>When set, gives the shown value instead of AspectName.</summary>
        public AspectGetterDelegate AspectGetter { get; set; }

        /// <summary>The cell editor covers the whole cell.</summary>
        public bool CellEditUseWholeCell { get; set; }

        /// <summary>
        /// A hidden column stays in AllColumns but is taken out of the shown columns.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                if (ListView is ObjectListView olv)
                    olv.RebuildColumns();
            }
        }

        /// <summary>The value of this column for the row object.</summary>
        internal object GetValue(object rowObject)
        {
            if (rowObject == null)
                return null;
            if (AspectGetter != null)
                return AspectGetter(rowObject);
            if (string.IsNullOrEmpty(AspectName))
                return null;
            object current = rowObject;
            foreach (string part in AspectName.Split('.'))
            {
                if (current == null)
                    return null;
                current = ReadMember(current, part);
            }
            return current;
        }

        /// <summary>The text this column shows for the row object.</summary>
        internal string GetStringValue(object rowObject)
        {
            object value = GetValue(rowObject);
            if (value == null)
                return "";
            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.CurrentCulture);
            return value.ToString();
        }

        /// <summary>
        /// Whether the row object's member behind this column can be written: a public settable
        /// property or a public non-readonly field of the last part of AspectName.
        /// </summary>
        internal bool CanPutValue(object rowObject)
        {
            if (AspectGetter != null || string.IsNullOrEmpty(AspectName) || rowObject == null)
                return false;
            object target = GetTarget(rowObject, out string member);
            if (target == null)
                return false;
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
                return property.GetSetMethod() != null;
            FieldInfo field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
            return field != null && !field.IsInitOnly;
        }

        /// <summary>
        /// Converts the text to the member's type and writes it into the row object. Returns false
        /// (and leaves the object as it was) when the member can't be written or the text does not
        /// convert.
        /// </summary>
        internal bool PutValue(object rowObject, string text)
        {
            if (!CanPutValue(rowObject))
                return false;
            object target = GetTarget(rowObject, out string member);
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            FieldInfo field = property == null ? type.GetField(member, BindingFlags.Public | BindingFlags.Instance) : null;
            Type valueType = property != null ? property.PropertyType : field.FieldType;
            object value;
            try
            {
                value = ConvertText(text, valueType);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex.InnerException is FormatException)
            {
                return false;
            }
            if (property != null)
                property.SetValue(target, value, null);
            else
                field.SetValue(target, value);
            return true;
        }

        private object GetTarget(object rowObject, out string member)
        {
            string[] parts = AspectName.Split('.');
            object current = rowObject;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = ReadMember(current, parts[i]);
            member = parts[parts.Length - 1];
            return current;
        }

        private static object ConvertText(string text, Type valueType)
        {
            if (valueType == typeof(string) || valueType == typeof(object))
                return text;
            Type underlying = Nullable.GetUnderlyingType(valueType);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(text))
                    return null;
                valueType = underlying;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(valueType);
            return converter.ConvertFromString(null, CultureInfo.CurrentCulture, text);
        }

        private static object ReadMember(object target, string name)
        {
            Type type = target.GetType();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
                return property.GetValue(target, null);
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(target);
            MethodInfo method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (method != null)
                return method.Invoke(target, null);
            return null;
        }
    }
}
