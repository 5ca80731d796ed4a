// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// An insert of a block definition: position, rotation, scale, the attributes it owns and the
    /// values of its dynamic properties (names, values, read-only flags kept in parallel lists).
    /// </summary>
    public class BlockReference : Entity
    {
        private ObjectId blockTableRecord;
        private ObjectId dynamicBlockTableRecord;
        private Point3d position;
        private double rotation;
        private Scale3d scaleFactors = new Scale3d(1, 1, 1);
        private List<ObjectId> attributes = new List<ObjectId>();
        private List<string> dynamicNames = new List<string>();
        private List<string> dynamicValues = new List<string>();
        private List<string> dynamicTypes = new List<string>();
        private List<bool> dynamicReadOnly = new List<bool>();

        // Attributes appended before the reference was added to a database; they follow it in.
        [NonSerialized] private List<AttributeReference> pendingAttributes;

        protected BlockReference() { }

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            this.blockTableRecord = blockTableRecord;
        }

        public Point3d Position
        {
            get { return position; }
            set { position = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public Scale3d ScaleFactors
        {
            get { return scaleFactors; }
            set { scaleFactors = value; }
        }

        public ObjectId BlockTableRecord
        {
            get { return blockTableRecord; }
            set { blockTableRecord = value; }
        }

        /// <summary>The dynamic block definition this reference comes from; its own record when it is not dynamic.</summary>
        public ObjectId DynamicBlockTableRecord
        {
            get { return dynamicBlockTableRecord.IsNull ? blockTableRecord : dynamicBlockTableRecord; }
        }

        public bool IsDynamicBlock
        {
            get { return !dynamicBlockTableRecord.IsNull || dynamicNames.Count > 0; }
        }

        /// <summary>The name of the referenced block definition.</summary>
        public string Name
        {
            get { return EntityDatabase.RecordName(blockTableRecord) ?? ""; }
        }

        /// <summary>Block coordinates to world: from the block's origin, scale, rotate about Z, move to the position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = Point3d.Origin;
                BlockTableRecord btr = EntityDatabase.Get(blockTableRecord) as BlockTableRecord;
                if (btr != null) origin = btr.Origin;
                // The rotation is taken about world Z and no normal enters the matrix, so a
                // reference that does not lie in the world XY plane gets a different matrix here
                // than from AutoCAD, whose BlockTransform also carries the reference's normal.
                double c = Math.Cos(rotation), s = Math.Sin(rotation);
                return Matrix3d.AlignCoordinateSystem(
                    origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    position,
                    new Vector3d(c, s, 0) * scaleFactors.X,
                    new Vector3d(-s, c, 0) * scaleFactors.Y,
                    Vector3d.ZAxis * scaleFactors.Z);
            }
        }

        public AttributeCollection AttributeCollection
        {
            get { return new AttributeCollection(this); }
        }

        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection
        {
            get { return new DynamicBlockReferencePropertyCollection(this); }
        }

        internal List<ObjectId> AttributeIds { get { return attributes; } }

        internal ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (attribute == null) throw new ArgumentNullException("attribute");
            Database db = Database;
            if (db == null)
            {
                if (pendingAttributes == null) pendingAttributes = new List<AttributeReference>();
                pendingAttributes.Add(attribute);
                return ObjectId.Null;
            }
            db.AddObject(attribute, ObjectId);
            attributes.Add(attribute.ObjectId);
            return attribute.ObjectId;
        }

        internal override void OnAddedToDatabase()
        {
            base.OnAddedToDatabase();
            BlockTableRecord btr = EntityDatabase.Get(blockTableRecord) as BlockTableRecord;
            if (dynamicNames.Count == 0 && btr != null && btr.IsDynamicBlock) btr.FillDynamic(dynamicNames, dynamicValues, dynamicTypes, dynamicReadOnly);
            if (pendingAttributes == null) return;
            List<AttributeReference> pending = pendingAttributes;
            pendingAttributes = null;
            foreach (AttributeReference a in pending)
                if (a.Database == null) AppendAttribute(a);
        }

        internal override IEnumerable<ObjectId> OwnedIds()
        {
            foreach (ObjectId id in base.OwnedIds()) yield return id;
            foreach (ObjectId id in attributes) yield return id;
        }

        internal override void RemoveOwned(ObjectId id)
        {
            base.RemoveOwned(id);
            attributes.Remove(id);
        }

        // ---- dynamic properties ----

        internal int DynamicCount { get { return dynamicNames.Count; } }
        internal string DynamicName(int i) { return dynamicNames[i]; }
        internal bool DynamicReadOnly(int i) { return dynamicReadOnly[i]; }

        internal object DynamicValue(int i)
        {
            string v = dynamicValues[i];
            switch (dynamicTypes[i])
            {
                case "double": return double.Parse(v, CultureInfo.InvariantCulture);
                case "int": return int.Parse(v, CultureInfo.InvariantCulture);
                case "short": return short.Parse(v, CultureInfo.InvariantCulture);
                case "point": return ParsePoint(v);
                default: return v;
            }
        }

        internal void SetDynamicValue(int i, object value)
        {
            if (dynamicReadOnly[i]) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            if (value == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            // Setting a property changes the reference, opened for read or not, as in the host.
            if (Database != null && openMode != OpenMode.ForWrite) SetOpenMode(OpenMode.ForWrite);
            // Only the stored text of the value changes here; the geometry from DefinitionEntities
            // and BlockTableRecord stay as they were, whereas in AutoCAD setting a dynamic
            // property updates the geometry the reference shows.
            string type = dynamicTypes[i];
            try
            {
                switch (type)
                {
                    case "double": dynamicValues[i] = Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture); break;
                    case "int": dynamicValues[i] = Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); break;
                    case "short": dynamicValues[i] = Convert.ToInt16(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); break;
                    case "point":
                        if (!(value is Point3d)) throw new InvalidCastException();
                        Point3d p = (Point3d)value;
                        dynamicValues[i] = string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", p.X, p.Y, p.Z);
                        break;
                    default: dynamicValues[i] = Convert.ToString(value, CultureInfo.InvariantCulture); break;
                }
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            }
        }

        private static Point3d ParsePoint(string v)
        {
            string[] parts = v.Split(',');
            return new Point3d(double.Parse(parts[0], CultureInfo.InvariantCulture),
                               double.Parse(parts[1], CultureInfo.InvariantCulture),
                               double.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        // ---- geometry ----

        /// <summary>The entities of the definition that show in a reference (not the attribute definitions that are not constant).</summary>
        private IEnumerable<Entity> DefinitionEntities()
        {
            BlockTableRecord btr = EntityDatabase.Get(blockTableRecord) as BlockTableRecord;
            if (btr == null) yield break;
            foreach (ObjectId id in btr)
            {
                Entity e = EntityDatabase.Get(id) as Entity;
                if (e == null || e.IsErased) continue;
                AttributeDefinition ad = e as AttributeDefinition;
                if (ad != null && !ad.Constant) continue;
                yield return e;
            }
        }

        [ThreadStatic] private static int depth;

        internal override Extents3d? ComputeExtents()
        {
            if (depth > 32) return null;
            depth++;
            try
            {
                Matrix3d m = BlockTransform;
                Extents3d? box = null;
                foreach (Entity e in DefinitionEntities())
                    box = SegMath.Union(box, SegMath.Transform(e.ComputeExtents(), m));
                foreach (ObjectId id in attributes)
                {
                    AttributeReference a = EntityDatabase.Get(id) as AttributeReference;
                    if (a != null && !a.IsErased) box = SegMath.Union(box, a.ComputeExtents());
                }
                return box;
            }
            finally { depth--; }
        }

        internal override void CollectSegments(List<Seg> segments)
        {
            if (depth > 32) return;
            depth++;
            try
            {
                Matrix3d m = BlockTransform;
                var inner = new List<Seg>();
                foreach (Entity e in DefinitionEntities()) e.CollectSegments(inner);
                foreach (Seg s in inner) segments.Add(SegMath.TransformSeg(s, m));
            }
            finally { depth--; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale = SegMath.ScaleOf(transform);
            bool mirror = SegMath.Mirrors(transform);
            rotation = SegMath.TransformAngle(rotation, transform);
            position = position.TransformBy(transform);
            scaleFactors = new Scale3d(scaleFactors.X * scale * (mirror ? -1 : 1), scaleFactors.Y * scale, scaleFactors.Z * scale);
            if (mirror) rotation = SegMath.Norm(rotation + Math.PI);
            foreach (ObjectId id in attributes)
            {
                AttributeReference a = EntityDatabase.Get(id) as AttributeReference;
                if (a != null) a.TransformBy(transform);
            }
            if (pendingAttributes != null)
                foreach (AttributeReference a in pendingAttributes) a.TransformBy(transform);
        }
    }

    /// <summary>The attributes of a block reference, as ids.</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;

        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        public int Count { get { return owner.AttributeIds.Count; } }

        /// <summary>Adds the attribute to the reference (and to its database); AddNewlyCreatedDBObject follows.</summary>
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            return owner.AppendAttribute(attributeToAdd);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<ObjectId>(owner.AttributeIds).GetEnumerator();
        }
    }

    /// <summary>One dynamic property of a block reference; it reads and writes the reference's value.</summary>
    public class DynamicBlockReferenceProperty
    {
        private readonly BlockReference owner;
        private readonly int index;

        internal DynamicBlockReferenceProperty(BlockReference owner, int index)
        {
            this.owner = owner;
            this.index = index;
        }

        public string PropertyName { get { return owner.DynamicName(index); } }

        public bool ReadOnly { get { return owner.DynamicReadOnly(index); } }

        public object Value
        {
            get { return owner.DynamicValue(index); }
            set { owner.SetDynamicValue(index, value); }
        }
    }

    /// <summary>The dynamic properties of a block reference.</summary>
    public class DynamicBlockReferencePropertyCollection : IEnumerable
    {
        private readonly BlockReference owner;

        internal DynamicBlockReferencePropertyCollection(BlockReference owner) { this.owner = owner; }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < owner.DynamicCount; i++) yield return new DynamicBlockReferenceProperty(owner, i);
        }
    }
}
