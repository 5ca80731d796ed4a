// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class BlockTable : SymbolTable
    {
        public BlockTable() { }
    }

    /// <summary>A block definition, model space or paper space: an ordered list of entity ids.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<ObjectId> entities = new List<ObjectId>();
        private Point3d origin = Point3d.Origin;
        private string comments = "";
        private string pathName = "";
        private bool isFromExternalReference;
        private bool isUnloaded;
        private bool isDynamicBlock;
        // A dynamic block's properties as a new reference of it takes them: names, default values, types.
        private List<string> dynamicNames = new List<string>();
        private List<string> dynamicValues = new List<string>();
        private List<string> dynamicTypes = new List<string>();
        private ObjectId layoutId;
        private ObjectId drawOrderTableId;
        private byte[] previewIcon;

        public BlockTableRecord() { }

        public Point3d Origin { get { return origin; } set { origin = value; } }

        public string Comments { get { return comments; } set { comments = value ?? ""; } }

        public ObjectId LayoutId { get { return layoutId; } set { layoutId = value; } }

        /// <summary>The draw order of this block's entities (made on first use).</summary>
        public ObjectId DrawOrderTableId
        {
            get
            {
                DBObject d = drawOrderTableId.Target;
                if (d != null && !d.IsErased) return drawOrderTableId;
                if (Database == null) return ObjectId.Null;
                drawOrderTableId = Database.AddObject(new DrawOrderTable(), ObjectId);
                drawOrderTableId.Target.openMode = OpenMode.ForRead;
                return drawOrderTableId;
            }
        }

        /// <summary>The block's preview image, kept as PNG bytes so that it is saved with the drawing.</summary>
        public System.Drawing.Bitmap PreviewIcon
        {
            get
            {
                if (previewIcon == null || previewIcon.Length == 0) return null;
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(previewIcon))
                using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(ms))
                    return new System.Drawing.Bitmap(b);
            }
            set
            {
                if (value == null) { previewIcon = null; return; }
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    value.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    previewIcon = ms.ToArray();
                }
            }
        }

        public bool IsLayout
        {
            get
            {
                return !layoutId.IsNull
                    || string.Equals(Name, ModelSpace, StringComparison.OrdinalIgnoreCase)
                    || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>Anonymous blocks have names starting with '*' ("*U12", "*D3"), layouts aside.</summary>
        public bool IsAnonymous
        {
            get { return Name.StartsWith("*") && !IsLayout; }
        }

        /// <summary>The file of an external reference.</summary>
        internal string PathName { get { return pathName; } }

        public bool IsFromExternalReference { get { return isFromExternalReference; } }
        public bool IsUnloaded { get { return isUnloaded; } internal set { isUnloaded = value; } }

        public bool IsDynamicBlock { get { return isDynamicBlock; } }

        /// <summary>Takes the dynamic properties of another definition (Insert of a dynamic block's drawing).</summary>
        internal void CopyDynamicFrom(BlockTableRecord other)
        {
            isDynamicBlock = other.isDynamicBlock;
            dynamicNames = new List<string>(other.dynamicNames);
            dynamicValues = new List<string>(other.dynamicValues);
            dynamicTypes = new List<string>(other.dynamicTypes);
        }

        /// <summary>A new reference's dynamic properties: this definition's, at their default values.</summary>
        internal void FillDynamic(List<string> names, List<string> values, List<string> types, List<bool> readOnly)
        {
            names.AddRange(dynamicNames);
            values.AddRange(dynamicValues);
            types.AddRange(dynamicTypes);
            foreach (string n in dynamicNames) readOnly.Add(false);
        }

        /// <summary>Adds an entity at the end of this block (and so to the database).</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (entity.Database != null && entity.Database != Database)
                throw new Runtime.Exception(ErrorStatus.WrongObjectType, "The entity belongs to another database.");
            // Unlike AutoCAD, this stub never checks the record's open mode. AutoCAD throws
            // eNotOpenForWrite when the record is open only for read. An entity that is already in
            // this database does not throw here, while AutoCAD throws eAlreadyInDb. Instead the
            // entity gets this record as its owner, and its existing id is returned.
            ObjectId id = Database.AddObject(entity, ObjectId);
            if (!entities.Contains(id)) entities.Add(id);
            return id;
        }

        internal void AppendEntityId(ObjectId id)
        {
            if (!entities.Contains(id)) entities.Add(id);
        }

        internal List<ObjectId> EntityIds { get { return entities; } set { entities = value; } }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public BlockTableRecordEnumerator GetEnumerator()
        {
            List<ObjectId> list = new List<ObjectId>(entities.Count);
            foreach (ObjectId id in entities)
            {
                DBObject o = id.Target;
                if (o != null && !o.IsErased) list.Add(id);
            }
            return new BlockTableRecordEnumerator(list);
        }

        internal override IEnumerable<ObjectId> OwnedIds()
        {
            foreach (ObjectId id in base.OwnedIds()) yield return id;
            foreach (ObjectId id in entities) yield return id;
            if (!drawOrderTableId.IsNull) yield return drawOrderTableId;
        }

        internal override void RemoveOwned(ObjectId id)
        {
            base.RemoveOwned(id);
            entities.Remove(id);
            if (drawOrderTableId == id) drawOrderTableId = ObjectId.Null;
        }
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> ids;
        private int index = -1;

        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }

        public ObjectId Current { get { return ids[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < ids.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }
}
