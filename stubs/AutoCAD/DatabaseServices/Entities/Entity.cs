// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Base of everything drawn in a block: layer, colour, linetype and lineweight kept by name or
    /// value in plain fields, geometry in the subclasses. Highlighting only sets a flag (nothing is drawn).
    /// </summary>
    public abstract class Entity : DBObject
    {
        private string layer = "0";
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private string linetype = "ByLayer";
        private double linetypeScale = 1.0;
        private LineWeight lineWeight = LineWeight.ByLayer;
        private bool visible = true;
        [NonSerialized] private bool highlighted;
        private AnnotativeStates annotative = AnnotativeStates.False;
        private List<string> hyperlinks = new List<string>();

        protected Entity() { }

        /// <summary>The database the entity lives in, or the working database while it is not yet added.</summary>
        internal Database DatabaseOrWorking
        {
            get { return Database ?? HostApplicationServices.WorkingDatabase; }
        }

        public string Layer
        {
            get { return layer; }
            set
            {
                if (string.IsNullOrEmpty(value)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidLayer);
                Database db = Database;
                if (db != null && EntityDatabase.FindRecord(db, db.LayerTableId, value).IsNull)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
                layer = value;
            }
        }

        public ObjectId LayerId
        {
            get
            {
                Database db = DatabaseOrWorking;
                return db == null ? ObjectId.Null : EntityDatabase.FindRecord(db, db.LayerTableId, layer);
            }
            set
            {
                string name = EntityDatabase.RecordName(value);
                if (name == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidLayer);
                layer = name;
            }
        }

        public Color Color
        {
            get { return color; }
            set { color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256); }
        }

        /// <summary>256 is ByLayer, 0 ByBlock, 1..255 the ACI colours.</summary>
        public int ColorIndex
        {
            get { return color.ColorIndex; }
            set
            {
                if (value < 0 || value > 256) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.OutOfRange);
                if (value == 256) color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                else if (value == 0) color = Color.FromColorIndex(ColorMethod.ByBlock, 0);
                else color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
            }
        }

        public string Linetype
        {
            get { return linetype; }
            set { linetype = string.IsNullOrEmpty(value) ? "ByLayer" : value; }
        }

        public ObjectId LinetypeId
        {
            get
            {
                Database db = DatabaseOrWorking;
                return db == null ? ObjectId.Null : EntityDatabase.FindRecord(db, db.LinetypeTableId, linetype);
            }
            set
            {
                string name = EntityDatabase.RecordName(value);
                if (name == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                linetype = name;
            }
        }

        public double LinetypeScale
        {
            get { return linetypeScale; }
            set
            {
                if (!(value > 0)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.OutOfRange);
                linetypeScale = value;
            }
        }

        public LineWeight LineWeight
        {
            get { return lineWeight; }
            set { lineWeight = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public AnnotativeStates Annotative
        {
            get { return annotative; }
            set { annotative = value; }
        }

        /// <summary>Marks the entity highlighted (the stand-in draws nothing).</summary>
        public void Highlight() { highlighted = true; }

        public void Unhighlight() { highlighted = false; }

        /// <summary>The block (space) that owns the entity.</summary>
        public ObjectId BlockId { get { return OwnerId; } }

        public string BlockName
        {
            get
            {
                string name = EntityDatabase.RecordName(OwnerId);
                return name ?? "";
            }
        }

        public HyperLinkCollection Hyperlinks
        {
            get { return new HyperLinkCollection(hyperlinks); }
        }

        /// <summary>
        /// Takes the database's current layer and linetype; colour and lineweight become ByLayer and
        /// the linetype scale 1 (the stand-in's drawings keep no other current values for them).
        /// </summary>
        public void SetDatabaseDefaults()
        {
            SetDatabaseDefaults(DatabaseOrWorking);
        }

        public virtual void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            string clayer = EntityDatabase.RecordName(db.Clayer);
            if (clayer != null) layer = clayer;
            string celtype = EntityDatabase.RecordName(db.Celtype);
            if (celtype != null) linetype = celtype;
            color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            linetypeScale = 1.0;
            lineWeight = LineWeight.ByLayer;
        }

        /// <summary>Moves, rotates, scales or mirrors the entity's geometry.</summary>
        public abstract void TransformBy(Matrix3d transform);

        /// <summary>The box around the geometry, null when the entity has none.</summary>
        internal abstract Extents3d? ComputeExtents();

        public Extents3d GeometricExtents
        {
            get
            {
                Extents3d? e = ComputeExtents();
                if (e == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidExtents);
                return e.Value;
            }
        }

        public Extents3d? Bounds { get { return ComputeExtents(); } }

        /// <summary>The entity's linework (lines and arcs) in world coordinates, for intersections.</summary>
        internal virtual void CollectSegments(List<Seg> segments) { }

        /// <summary>Whether the linework of this entity can be extended (a single line or arc).</summary>
        internal virtual bool CanExtend { get { return false; } }

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            if (entityPointer == null) throw new ArgumentNullException("entityPointer");
            if (points == null) throw new ArgumentNullException("points");
            var mine = new List<Seg>();
            var other = new List<Seg>();
            CollectSegments(mine);
            entityPointer.CollectSegments(other);
            bool extendThis = (intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth) && CanExtend;
            bool extendOther = (intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth) && entityPointer.CanExtend;
            var found = new List<Point3d>();
            foreach (Seg a in mine)
                foreach (Seg b in other)
                    SegMath.Intersect(a, b, extendThis, extendOther, found);
            foreach (Point3d p in found) points.Add(p);
        }
    }

    /// <summary>Whether an object takes part in annotation scaling.</summary>
    public enum AnnotativeStates
    {
        NotApplicable = 0,
        True = 1,
        False = 2,
    }

    /// <summary>A hyperlink attached to an entity: its address.</summary>
    public class HyperLink
    {
        public HyperLink() { Name = ""; }

        public string Name { get; set; }
    }

    /// <summary>The hyperlinks of one entity; it writes through to the entity's list of addresses.</summary>
    public class HyperLinkCollection
    {
        private readonly List<string> names;

        internal HyperLinkCollection(List<string> names)
        {
            this.names = names;
        }

        public void Add(HyperLink value)
        {
            if (value == null) throw new ArgumentNullException("value");
            names.Add(value.Name ?? "");
        }
    }
}
