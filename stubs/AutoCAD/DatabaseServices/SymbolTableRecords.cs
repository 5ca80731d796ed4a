// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class LayerTable : SymbolTable
    {
        public LayerTable() { }

        /// <summary>Works out IsUsed of every layer: used by an entity, current, or layer "0".</summary>
        public void GenerateUsageData()
        {
            Database db = Database;
            if (db == null) return;
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "0" };
            foreach (DBObject o in db.AllObjects)
            {
                Entity e = o as Entity;
                if (e != null && !e.IsErased) used.Add(e.Layer);
            }
            ObjectId current = db.Clayer;
            foreach (ObjectId id in this)
            {
                LayerTableRecord r = id.Target as LayerTableRecord;
                if (r != null) r.IsUsed = id == current || used.Contains(r.Name);
            }
        }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        private Color color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private ObjectId linetypeObjectId;
        private bool isOff;
        private bool isFrozen;
        private bool isLocked;
        private LineWeight lineWeight = LineWeight.ByLineWeightDefault;
        private Transparency transparency = new Transparency(TransparencyMethod.ByAlpha);

        public LayerTableRecord() { }

        public Color Color
        {
            get { return color; }
            set { color = value ?? Color.FromColorIndex(ColorMethod.ByAci, 7); }
        }

        /// <summary>The layer's linetype; Continuous when none was set.</summary>
        public ObjectId LinetypeObjectId
        {
            get
            {
                if (!linetypeObjectId.IsNull || Database == null) return linetypeObjectId;
                return Database.ContinuousLinetype;
            }
            set { linetypeObjectId = value; }
        }

        public bool IsOff { get { return isOff; } set { isOff = value; } }
        public bool IsFrozen { get { return isFrozen; } set { isFrozen = value; } }
        public bool IsLocked { get { return isLocked; } set { isLocked = value; } }
        public LineWeight LineWeight { get { return lineWeight; } set { lineWeight = value; } }
        public Transparency Transparency { get { return transparency; } set { transparency = value; } }

        /// <summary>Set by LayerTable.GenerateUsageData.</summary>
        public bool IsUsed { get { return isUsed; } internal set { isUsed = value; } }
        [NonSerialized] private bool isUsed = true;
    }

    public sealed class LinetypeTable : SymbolTable
    {
        public LinetypeTable() { }
    }

    /// <summary>A linetype: its description and dash pattern (dashes positive, gaps negative, dots 0).</summary>
    public class LinetypeTableRecord : SymbolTableRecord
    {
        private string asciiDescription = "";
        private List<double> dashes = new List<double>();

        public LinetypeTableRecord() { }

        /// <summary>
        /// AsciiDescription, NumDashes and SetDashLengthAt are internal here, while AutoCAD's
        /// LinetypeTableRecord makes them public.
        /// </summary>
        internal string AsciiDescription { get { return asciiDescription; } set { asciiDescription = value ?? ""; } }

        internal int NumDashes
        {
            get { return dashes.Count; }
            set
            {
                while (dashes.Count < value) dashes.Add(0);
                if (dashes.Count > value) dashes.RemoveRange(value, dashes.Count - value);
            }
        }

        internal void SetDashLengthAt(int index, double value) { dashes[index] = value; }
    }

    public sealed class TextStyleTable : SymbolTable
    {
        public TextStyleTable() { }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        private string fileName = "";
        private FontDescriptor font;
        private double textSize;
        private double xScale = 1.0;
        private double obliquingAngle;

        public TextStyleTableRecord() { }

        public string FileName { get { return fileName; } set { fileName = value ?? ""; } }

        /// <summary>The TrueType font of the style (an empty typeface when it uses a shape font).</summary>
        public FontDescriptor Font
        {
            get { return font; }
            set { font = value; }
        }

        public double TextSize { get { return textSize; } set { textSize = value; } }
        public double XScale { get { return xScale; } set { xScale = value; } }
        public double ObliquingAngle { get { return obliquingAngle; } set { obliquingAngle = value; } }
    }

    public sealed class RegAppTable : SymbolTable
    {
        public RegAppTable() { }
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord() { }
    }

    public sealed class DimStyleTable : SymbolTable
    {
        public DimStyleTable() { }
    }

    public class DimStyleTableRecord : SymbolTableRecord
    {
        /// <summary>
        /// This record carries only a name here, while AutoCAD's dimension style record also holds
        /// the dimension variables.
        /// </summary>
        public DimStyleTableRecord() { }
    }

    public sealed class ViewTable : SymbolTable
    {
        public ViewTable() { }
    }

    /// <summary>A view: the centre and size of the window on the drawing and the direction it looks.</summary>
    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        private Point2d centerPoint = Point2d.Origin;
        private double height = 1.0;
        private double width = 1.0;
        private Point3d target = Point3d.Origin;
        private Vector3d viewDirection = Vector3d.ZAxis;
        private double viewTwist;

        public Point2d CenterPoint { get { return centerPoint; } set { centerPoint = value; } }
        public double Height { get { return height; } set { height = value; } }
        public double Width { get { return width; } set { width = value; } }
        public Point3d Target { get { return target; } set { target = value; } }
        public Vector3d ViewDirection { get { return viewDirection; } set { viewDirection = value; } }
        public double ViewTwist { get { return viewTwist; } set { viewTwist = value; } }
    }

    public class ViewTableRecord : AbstractViewTableRecord
    {
        public ViewTableRecord() { }
    }
}
