// Replacement for the PropertyGridEx control (namespace PropertyGridExEspace), written for this project.
// The properties a PropertyGridEx shows: CustomProperty (one row), CustomPropertyCollection (the
// grid's Item, which describes its rows to the grid as properties), CustomChoices (a drop-down list
// of allowed values) and UICustomEventEditor (a "..." button that calls the property's OnClick).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;

namespace PropertyGridExEspace
{
    /// <summary>One row of the grid.</summary>
    public class CustomProperty
    {
        public CustomProperty(string id, string category, string name, object value, bool isReadOnly, string description, bool visible)
        {
            ID = id;
            Category = category;
            Name = name;
            Value = value;
            IsReadOnly = isReadOnly;
            Description = description;
            Visible = visible;
        }

        public string ID { get; set; }
        public string Category { get; set; }
        /// <summary>The label shown in the grid.</summary>
        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsReadOnly { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }

        /// <summary>Converter used between the value and the text in the grid.</summary>
        public TypeConverter CustomTypeConverter { get; set; }

        /// <summary>When set, the value is picked from these in a drop-down list.</summary>
        public CustomChoices Choices { get; set; }

        /// <summary>
        /// When handled, the row gets a "..." button; a click calls the handler and the value it
        /// returns becomes the row's value.
        /// </summary>
        public event UICustomEventEditor.OnClick OnClick;

        internal bool HasOnClick => OnClick != null;

        internal object RaiseOnClick(object sender, EventArgs e)
        {
            return OnClick?.Invoke(sender, e);
        }

        /// <summary>The type the grid edits: the value's type, string when there is no value.</summary>
        internal Type ValueType => Value?.GetType() ?? typeof(string);
    }

    /// <summary>The rows of a PropertyGridEx, shown by the grid as the properties of this object.</summary>
    public class CustomPropertyCollection : CollectionBase, ICustomTypeDescriptor
    {
        public CustomProperty this[int index]
        {
            get => (CustomProperty)List[index];
            set => List[index] = value;
        }

        /// <summary>Adds a row and returns its index.</summary>
        public int Add(string id, string category, string name, object value, bool isReadOnly, string description, bool visible)
        {
            return List.Add(new CustomProperty(id, category, name, value, isReadOnly, description, visible));
        }

        /// <summary>The first row with this ID, or null.</summary>
        public CustomProperty GetPropertyByID(string id)
        {
            foreach (CustomProperty property in List)
            {
                if (property.ID == id)
                    return property;
            }
            return null;
        }

        #region ICustomTypeDescriptor

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            foreach (CustomProperty property in List)
            {
                if (property.Visible)
                    descriptors.Add(new CustomPropertyRowDescriptor(property));
            }
            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        public PropertyDescriptorCollection GetProperties() => GetProperties(null);
        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        public string GetClassName() => TypeDescriptor.GetClassName(this, true);
        public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);
        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        public PropertyDescriptor GetDefaultProperty() => null;
        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);
        public object GetPropertyOwner(PropertyDescriptor pd) => this;

        #endregion
    }

    /// <summary>Values offered in a drop-down list; sorted when asked.</summary>
    public class CustomChoices : ArrayList
    {
        public CustomChoices(string[] values, bool isSorted)
        {
            AddRange(values);
            if (isSorted)
                Sort();
        }
    }

    /// <summary>A "..." editor that calls the property's OnClick handler.</summary>
    public class UICustomEventEditor : UITypeEditor
    {
        /// <summary>Called on the button's click; returns the property's new value.</summary>
        public delegate object OnClick(object sender, EventArgs e);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context?.PropertyDescriptor is CustomPropertyRowDescriptor descriptor && descriptor.Property.HasOnClick)
                return descriptor.Property.RaiseOnClick(descriptor.Property, EventArgs.Empty);
            return value;
        }
    }

    /// <summary>Describes one CustomProperty to the grid.</summary>
    internal sealed class CustomPropertyRowDescriptor : PropertyDescriptor
    {
        public CustomPropertyRowDescriptor(CustomProperty property)
            : base(property.ID ?? property.Name ?? "", null)
        {
            Property = property;
        }

        public CustomProperty Property { get; }

        public override string DisplayName => Property.Name;
        public override string Category => Property.Category;
        public override string Description => Property.Description;
        public override Type ComponentType => typeof(CustomPropertyCollection);
        public override bool IsReadOnly => Property.IsReadOnly;
        public override Type PropertyType => Property.ValueType;

        public override TypeConverter Converter
        {
            get
            {
                if (Property.Choices != null)
                    return new ChoicesConverter(Property.Choices);
                return Property.CustomTypeConverter ?? TypeDescriptor.GetConverter(PropertyType);
            }
        }

        public override object GetEditor(Type editorBaseType)
        {
            if (editorBaseType == typeof(UITypeEditor) && Property.HasOnClick && Property.Choices == null)
                return new UICustomEventEditor();
            return base.GetEditor(editorBaseType);
        }

        public override bool CanResetValue(object component) => false;
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) => false;
        public override object GetValue(object component) => Property.Value;

        public override void SetValue(object component, object value)
        {
            Property.Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }
    }

    /// <summary>Offers the choices as the only values, in a drop-down list.</summary>
    internal sealed class ChoicesConverter : StringConverter
    {
        private readonly CustomChoices choices;

        public ChoicesConverter(CustomChoices choices)
        {
            this.choices = choices;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => new StandardValuesCollection(choices);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Picking from the list hands back the choice itself, so a string choice stays the same
            // string instance the list holds.
            if (value is string text)
            {
                object match = choices.Cast<object>().FirstOrDefault(c => string.Equals(Convert.ToString(c, culture), text, StringComparison.Ordinal));
                if (match != null)
                    return match;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
