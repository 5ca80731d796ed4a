using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace TelroVex
{
    /// <summary>
    /// A set of properties built at run time and shown in a PropertyGrid (as its SelectedObject):
    /// the grid sees one property per visible CustomProperty, with its category, label,
    /// description, type, read-only state and converter.
    /// </summary>
    public class CustomClass : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(CustomProperty Value)
        {
            List.Add(Value);
        }

        public void Remove(string Name)
        {
            CustomProperty prop = GetPropertyByName(Name);
            if (prop != null)
                List.Remove(prop);
        }

        public CustomProperty this[int index]
        {
            get { return (CustomProperty)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// The property with this id, or null.
        /// </summary>
        public CustomProperty GetPropertyByID(string ID)
        {
            foreach (CustomProperty prop in List)
                if (prop.ID == ID)
                    return prop;
            return null;
        }

        /// <summary>
        /// The property with this label (display name), or null.
        /// </summary>
        public CustomProperty GetPropertyByName(string Name)
        {
            foreach (CustomProperty prop in List)
                if (prop.Name == Name)
                    return prop;
            return null;
        }

        #region ICustomTypeDescriptor
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();
            foreach (CustomProperty prop in List)
            {
                if (prop.Visible)
                    props.Add(new CustomPropertyDescriptor(prop, attributes));
            }
            return new PropertyDescriptorCollection(props.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(new Attribute[0]);
        }
        #endregion
    }

    /// <summary>
    /// One row of a CustomClass: id, category, label, description, value and its type, read-only
    /// and visible flags and the converter the grid edits it with (null for the type's own).
    /// </summary>
    public class CustomProperty
    {
        public string ID;
        public string Category;
        public string Name;
        public string Description;
        public object Value;
        public Type Type;
        public bool ReadOnly;
        public bool Visible;
        public TypeConverter Converter;

        public CustomProperty(string sID, string sCategory, string sName, string sDescription, object value, Type type, bool bReadOnly, bool bVisible, TypeConverter converter = null)
        {
            ID = sID;
            Category = sCategory;
            Name = sName;
            Description = sDescription;
            Value = value;
            Type = type;
            ReadOnly = bReadOnly;
            Visible = bVisible;
            Converter = converter;
        }
    }

    /// <summary>
    /// How the PropertyGrid sees a CustomProperty; m_Property is the row behind it.
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        public CustomProperty m_Property;

        public CustomPropertyDescriptor(CustomProperty myProperty, Attribute[] attrs) : base(myProperty.ID, attrs)
        {
            m_Property = myProperty;
        }

        public override bool CanResetValue(object component) { return false; }
        public override Type ComponentType { get { return typeof(CustomClass); } }
        public override object GetValue(object component) { return m_Property.Value; }
        public override bool IsReadOnly { get { return m_Property.ReadOnly; } }
        /// <summary>
        /// A list's value is its item, as .NET's grid sets it: Mono's grid converts the picked
        /// text only for a property whose type is not string.
        /// </summary>
        public override Type PropertyType { get { return m_Property.Converter is ObjectStringConverter ? typeof(CItemWithValue) : m_Property.Type ?? typeof(string); } }
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value)
        {
            // Mono's grid hands a string property the typed text as it is, where .NET's grid runs
            // the converter on it first: the property's own converter checks it here and says why
            // it refuses it. (Mono's grid sets the property only when it keeps the text it gave.)
            if (value is string text && m_Property.Converter != null)
            {
                try { m_Property.Converter.ConvertFromString(text); }
                catch (ArgumentException e) { System.Windows.Forms.MessageBox.Show(e.Message, DisplayName); return; }
            }
            m_Property.Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }
        public override bool ShouldSerializeValue(object component) { return false; }
        public override string Category { get { return m_Property.Category; } }
        public override string DisplayName { get { return m_Property.Name; } }
        public override string Description { get { return m_Property.Description; } }
        public override TypeConverter Converter { get { return m_Property.Converter ?? base.Converter; } }
    }

    /// <summary>
    /// Drop-down list of CItemWithValue items: the grid shows their text, the value becomes the
    /// chosen item.
    /// </summary>
    public class ObjectStringConverter : TypeConverter
    {
        public List<CItemWithValue> Items;

        public ObjectStringConverter(List<CItemWithValue> items)
        {
            Items = items ?? new List<CItemWithValue>();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Items);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                CItemWithValue item = Items.Find(Item => Item.Text == text);
                if (item != null)
                    return item;
                throw new ArgumentException("Значение не из списка: " + text);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Drop-down list of strings (font names, areas); other text may be typed too.
    /// </summary>
    public class FormatStringConverter : StringConverter
    {
        private readonly List<string> Items;

        public FormatStringConverter(List<string> items)
        {
            Items = items ?? new List<string>();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Items);
        }
    }

    /// <summary>
    /// Text that must be a number: a comma is read as the decimal point. A property of type
    /// string keeps the text, any other gets the number.
    /// </summary>
    public class FloatTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim().Replace(',', '.');
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                    throw new ArgumentException("Введите число");
                if (context?.PropertyDescriptor?.PropertyType == typeof(string))
                    return text;
                return number;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Text that must be a whole number. A property of type string keeps the text, any other
    /// gets the number.
    /// </summary>
    public class IntTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    throw new ArgumentException("Введите целое число");
                if (context?.PropertyDescriptor?.PropertyType == typeof(string))
                    return text;
                return number;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
