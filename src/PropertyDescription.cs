using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace UserGraph
{
    /// <summary>
    /// How one XML attribute of a device, line, riser, break or unit is shown in the property
    /// grid: id (the attribute name), category, label, type, read-only flag and converter.
    /// </summary>
    public class PropertyDescription
    {
        public string ID;
        public string Category;
        public string Name;
        public Type PropType;
        public bool ReadOnly;
        public TypeConverter Converter;

        public PropertyDescription(string id, string category, string name, Type propType, bool readOnly, TypeConverter converter)
        {
            ID = id;
            Category = category;
            Name = name;
            PropType = propType;
            ReadOnly = readOnly;
            Converter = converter;
        }
    }

    /// <summary>
    /// One attribute shared by all selected elements: its id, the common value (null when the
    /// elements differ), its descriptions, and whether differing values clear it.
    /// </summary>
    public class OneProperty
    {
        public string PropID = "";
        public object PropValue;
        public List<PropertyDescription> DescriptionList;
        public bool DoClear = true;
    }
}
