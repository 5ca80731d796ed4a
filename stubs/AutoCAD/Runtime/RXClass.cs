// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Runtime class of a type: one instance per .NET type, so classes compare by reference.</summary>
    public sealed class RXClass : RXObject
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        // DXF names of the classes, by the .NET class name.
        private static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>
        {
            { "Line", "LINE" }, { "Polyline", "LWPOLYLINE" }, { "Polyline2d", "POLYLINE" }, { "Polyline3d", "POLYLINE" },
            { "Circle", "CIRCLE" }, { "Arc", "ARC" }, { "DBText", "TEXT" }, { "MText", "MTEXT" },
            { "BlockReference", "INSERT" }, { "AttributeDefinition", "ATTDEF" }, { "AttributeReference", "ATTRIB" },
            { "Hatch", "HATCH" }, { "Leader", "LEADER" }, { "MLeader", "MULTILEADER" }, { "Table", "ACAD_TABLE" },
            { "DBPoint", "POINT" }, { "Ellipse", "ELLIPSE" }, { "Spline", "SPLINE" }, { "Wipeout", "WIPEOUT" },
            { "RasterImage", "IMAGE" }, { "Solid3d", "3DSOLID" }, { "Region", "REGION" }, { "Viewport", "VIEWPORT" },
            { "Xrecord", "XRECORD" }, { "DBDictionary", "DICTIONARY" }, { "Solid", "SOLID" }, { "Face", "3DFACE" },
            { "Ray", "RAY" }, { "Xline", "XLINE" }, { "Shape", "SHAPE" }, { "Trace", "TRACE" },
            { "RotatedDimension", "DIMENSION" }, { "AlignedDimension", "DIMENSION" }, { "DimStyleTableRecord", "DIMSTYLE" },
            { "BlockTableRecord", "BLOCK_RECORD" }, { "LayerTableRecord", "LAYER" }, { "LinetypeTableRecord", "LTYPE" },
            { "TextStyleTableRecord", "STYLE" }, { "RegAppTableRecord", "APPID" }, { "ViewTableRecord", "VIEW" },
            { "Layout", "LAYOUT" }, { "PlotSettings", "PLOTSETTINGS" }, { "RasterImageDef", "IMAGEDEF" },
            { "MLeaderStyle", "MLEADERSTYLE" }, { "TableStyle", "TABLESTYLE" }, { "DrawOrderTable", "SORTENTSTABLE" },
            { "Group", "GROUP" }, { "Body", "BODY" }, { "PolyFaceMesh", "POLYLINE" }, { "PolygonMesh", "POLYLINE" },
            { "Vertex2d", "VERTEX" }, { "PolylineVertex3d", "VERTEX" },
        };

        private readonly Type type;
        private readonly string name;
        private readonly string dxfName;

        private RXClass(Type type)
        {
            this.type = type;
            string ns = type.Namespace ?? "";
            name = ns.StartsWith("Autodesk.AutoCAD.DatabaseServices") ? "AcDb" + type.Name : type.Name;
            string dxf;
            // For a type missing from the table above, this stub makes the DXF name by
            // upper-casing the .NET type name, whereas AutoCAD reports the DXF name that the class
            // registered with the runtime.
            dxfName = dxfNames.TryGetValue(type.Name, out dxf) ? dxf : type.Name.ToUpperInvariant();
        }

        public static new RXClass GetClass(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            lock (classes)
            {
                RXClass cls;
                if (!classes.TryGetValue(type, out cls))
                {
                    cls = new RXClass(type);
                    classes.Add(type, cls);
                }
                return cls;
            }
        }

        /// <summary>The class name, "AcDb" + the type name for database classes.</summary>
        public string Name { get { return name; } }

        public string DxfName { get { return dxfName; } }

        public bool IsDerivedFrom(RXClass other)
        {
            return other != null && other.type.IsAssignableFrom(type);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
