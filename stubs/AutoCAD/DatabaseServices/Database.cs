// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject) { DBObject = dbObject; }
        public DBObject DBObject { get; private set; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject, bool erased) : base(dbObject) { Erased = erased; }
        public bool Erased { get; private set; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    /// <summary>Header variables of a drawing: saved with it (see DatabaseFile.cs).</summary>
    internal sealed class DatabaseHeader
    {
        public ObjectId BlockTableId, LayerTableId, LinetypeTableId, TextStyleTableId, RegAppTableId,
            ViewTableId, DimStyleTableId, NamedObjectsDictionaryId;
        public ObjectId Clayer, Celtype, Textstyle, Tablestyle, Dimstyle;
        public double Plinewid;
        public double Textsize = 2.5;
        public bool TileMode = true;
        public Point3d Ucsorg = Point3d.Origin;
        public Vector3d Ucsxdir = Vector3d.XAxis;
        public Vector3d Ucsydir = Vector3d.YAxis;
        public Point3d Pucsorg = Point3d.Origin;
        public Vector3d Pucsxdir = Vector3d.XAxis;
        public Vector3d Pucsydir = Vector3d.YAxis;
        public long NextHandle = 1;
    }

    /// <summary>
    /// A drawing: an in-memory table of DBObjects by handle, with its symbol tables, named-objects
    /// dictionary and header variables. Files are the stand-in's own format (DatabaseFile.cs).
    /// </summary>
    public partial class Database : RXObject
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal DatabaseHeader header = new DatabaseHeader();
        private readonly TransactionManager transactionManager;
        private string filename = "";
        private string originalFileName = "";

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        /// <summary>
        /// In AutoCAD, noDocument set to false ties the new database to the current document, and
        /// true keeps it apart from any document; this stub ignores the argument, and both values
        /// build the same database.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager { get { return transactionManager; } }

        // ---- the object table ----

        internal DBObject Lookup(long handle)
        {
            DBObject o;
            return objects.TryGetValue(handle, out o) ? o : null;
        }

        internal IEnumerable<DBObject> AllObjects { get { return new List<DBObject>(objects.Values); } }

        internal int ObjectCount { get { return objects.Count; } }

        /// <summary>Gives the object a handle in this database and makes ownerId its owner.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.database != null && obj.handle != 0)
            {
                if (obj.database != this) throw new Runtime.Exception(ErrorStatus.WrongObjectType, "The object belongs to another database.");
                obj.OwnerId = ownerId;
                return obj.ObjectId;
            }
            return AddObject(obj, ownerId, ReserveHandle());
        }

        internal long ReserveHandle()
        {
            return header.NextHandle++;
        }

        /// <summary>Adds a new object under a handle taken with ReserveHandle.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId, long h)
        {
            obj.database = this;
            obj.handle = h;
            obj.OwnerId = ownerId;
            obj.openMode = OpenMode.ForWrite;
            objects[h] = obj;
            Transaction tr = transactionManager.TopTransaction;
            if (tr != null) tr.NoteAdded(obj);
            obj.OnAddedToDatabase();
            ObjectEventHandler handler = ObjectAppended;
            if (handler != null) handler(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        /// <summary>Puts an object read from a file under its saved handle.</summary>
        internal void AddLoaded(DBObject obj, long h)
        {
            obj.database = this;
            obj.handle = h;
            obj.openMode = OpenMode.ForRead;
            objects[h] = obj;
            if (h >= header.NextHandle) header.NextHandle = h + 1;
        }

        /// <summary>Takes an object (with what it owns) out of the database and out of its owner.</summary>
        internal void DropObject(DBObject obj)
        {
            if (obj == null || obj.database != this) return;
            foreach (ObjectId owned in new List<ObjectId>(obj.OwnedIds()))
            {
                DBObject child = owned.Target;
                if (child != null && child.OwnerId == obj.ObjectId) DropObject(child);
            }
            DBObject owner = obj.OwnerId.Target;
            if (owner != null) owner.RemoveOwned(obj.ObjectId);
            objects.Remove(obj.handle);
            obj.database = null;
            obj.handle = 0;
            obj.OwnerId = ObjectId.Null;
        }

        internal void RaiseObjectModified(DBObject obj)
        {
            ObjectEventHandler handler = ObjectModified;
            if (handler != null) handler(this, new ObjectEventArgs(obj));
        }

        internal void RaiseObjectErased(DBObject obj, bool erased)
        {
            ObjectErasedEventHandler handler = ObjectErased;
            if (handler != null) handler(this, new ObjectErasedEventArgs(obj, erased));
        }

        // ---- symbol tables and dictionaries ----

        public ObjectId BlockTableId { get { return header.BlockTableId; } }
        public ObjectId LayerTableId { get { return header.LayerTableId; } }
        public ObjectId LinetypeTableId { get { return header.LinetypeTableId; } }
        public ObjectId TextStyleTableId { get { return header.TextStyleTableId; } }
        public ObjectId RegAppTableId { get { return header.RegAppTableId; } }
        public ObjectId ViewTableId { get { return header.ViewTableId; } }
        public ObjectId DimStyleTableId { get { return header.DimStyleTableId; } }
        public ObjectId NamedObjectsDictionaryId { get { return header.NamedObjectsDictionaryId; } }

        /// <summary>An entry of the named-objects dictionary (a sub-dictionary), or Null.</summary>
        internal ObjectId NamedDictionaryEntry(string key)
        {
            DBDictionary nod = header.NamedObjectsDictionaryId.Target as DBDictionary;
            if (nod == null || !nod.Contains(key)) return ObjectId.Null;
            return nod.GetAt(key);
        }

        public ObjectId LayoutDictionaryId { get { return NamedDictionaryEntry("ACAD_LAYOUT"); } }

        private ObjectId TableRecord(ObjectId tableId, string name)
        {
            SymbolTable table = tableId.Target as SymbolTable;
            return table == null ? ObjectId.Null : table.Find(name);
        }

        public ObjectId LayerZero { get { return TableRecord(header.LayerTableId, "0"); } }
        internal ObjectId ContinuousLinetype { get { return TableRecord(header.LinetypeTableId, "Continuous"); } }
        internal ObjectId ByLayerLinetype { get { return TableRecord(header.LinetypeTableId, "ByLayer"); } }

        internal ObjectId ModelSpaceId { get { return TableRecord(header.BlockTableId, BlockTableRecord.ModelSpace); } }
        internal ObjectId PaperSpaceId { get { return TableRecord(header.BlockTableId, BlockTableRecord.PaperSpace); } }

        // ---- header variables ----

        public ObjectId Clayer
        {
            get { return header.Clayer.IsValid ? header.Clayer : LayerZero; }
            set { header.Clayer = value; }
        }

        public ObjectId Celtype
        {
            get { return header.Celtype.IsValid ? header.Celtype : ByLayerLinetype; }
            set { header.Celtype = value; }
        }

        public ObjectId Textstyle
        {
            get { return header.Textstyle.IsValid ? header.Textstyle : TableRecord(header.TextStyleTableId, "Standard"); }
            set { header.Textstyle = value; }
        }

        public ObjectId Tablestyle
        {
            get { return header.Tablestyle; }
            set { header.Tablestyle = value; }
        }

        public double Plinewid { get { return header.Plinewid; } set { header.Plinewid = value; } }
        public double Textsize { get { return header.Textsize; } set { header.Textsize = value; } }
        public bool TileMode { get { return header.TileMode; } set { header.TileMode = value; } }
        public Point3d Ucsorg { get { return header.Ucsorg; } set { header.Ucsorg = value; } }
        public Vector3d Ucsxdir { get { return header.Ucsxdir; } set { header.Ucsxdir = value; } }
        public Vector3d Ucsydir { get { return header.Ucsydir; } set { header.Ucsydir = value; } }
        public Point3d Pucsorg { get { return header.Pucsorg; } set { header.Pucsorg = value; } }
        public Vector3d Pucsxdir { get { return header.Pucsxdir; } set { header.Pucsxdir = value; } }
        public Vector3d Pucsydir { get { return header.Pucsydir; } set { header.Pucsydir = value; } }

        /// <summary>Model space while TILEMODE is on, otherwise paper space.</summary>
        public ObjectId CurrentSpaceId
        {
            // AutoCAD also gives model space when TILEMODE is off but a floating viewport of the
            // layout is active (CVPORT other than 1). This stub looks only at TILEMODE, so in that
            // case it still gives paper space.
            get { return header.TileMode ? ModelSpaceId : PaperSpaceId; }
        }

        /// <summary>The paper-space viewport (the first viewport of paper space), or Null.</summary>
        public ObjectId PaperSpaceVportId
        {
            get
            {
                BlockTableRecord ps = PaperSpaceId.Target as BlockTableRecord;
                if (ps == null) return ObjectId.Null;
                foreach (ObjectId id in ps)
                {
                    if (id.Target is Viewport) return id;
                }
                return ObjectId.Null;
            }
        }

        public string Filename { get { return filename; } }

        public string OriginalFileName { get { return originalFileName; } }

        /// <summary>Files here carry no password or signature.</summary>
        public SecurityParameters SecurityParameters { get { return null; } }

        // ---- handles ----

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            if (createIfNotFound && objHandle.Value > 0)
            {
                if (objHandle.Value >= header.NextHandle) header.NextHandle = objHandle.Value + 1;
                return new ObjectId(this, objHandle.Value);
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput, "No object with handle " + objHandle.ToString() + ".");
        }

        /// <summary>
        /// In AutoCAD, disposing a database that the caller created frees the drawing it wraps, and
        /// later use of it fails. This empty body frees nothing, so a disposed Database keeps all
        /// its objects and goes on answering calls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The objects stay readable: a disposed wrapper of a document's database keeps serving it.
        }

        // ---- default contents ----

        /// <summary>The Model and Layout1 layouts of a new drawing (DatabaseLayouts.cs).</summary>
        partial void DefaultLayouts(BlockTableRecord modelSpace, BlockTableRecord paperSpace);

        private void BuildDefaultDrawing()
        {
            BlockTable bt = new BlockTable();
            header.BlockTableId = AddObject(bt, ObjectId.Null);
            LayerTable lt = new LayerTable();
            header.LayerTableId = AddObject(lt, ObjectId.Null);
            LinetypeTable ltt = new LinetypeTable();
            header.LinetypeTableId = AddObject(ltt, ObjectId.Null);
            TextStyleTable tst = new TextStyleTable();
            header.TextStyleTableId = AddObject(tst, ObjectId.Null);
            RegAppTable rat = new RegAppTable();
            header.RegAppTableId = AddObject(rat, ObjectId.Null);
            ViewTable vt = new ViewTable();
            header.ViewTableId = AddObject(vt, ObjectId.Null);
            DimStyleTable dst = new DimStyleTable();
            header.DimStyleTableId = AddObject(dst, ObjectId.Null);
            DBDictionary nod = new DBDictionary();
            header.NamedObjectsDictionaryId = AddObject(nod, ObjectId.Null);

            LinetypeTableRecord byBlock = new LinetypeTableRecord { Name = "ByBlock" };
            ltt.Add(byBlock);
            LinetypeTableRecord byLayer = new LinetypeTableRecord { Name = "ByLayer" };
            ltt.Add(byLayer);
            LinetypeTableRecord continuous = new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" };
            ltt.Add(continuous);

            LayerTableRecord zero = new LayerTableRecord { Name = "0" };
            zero.LinetypeObjectId = continuous.ObjectId;
            lt.Add(zero);
            header.Clayer = zero.ObjectId;
            header.Celtype = byLayer.ObjectId;

            TextStyleTableRecord standard = new TextStyleTableRecord { Name = "Standard", FileName = "txt", XScale = 1.0 };
            tst.Add(standard);
            header.Textstyle = standard.ObjectId;

            rat.Add(new RegAppTableRecord { Name = "ACAD" });

            DimStyleTableRecord dimStandard = new DimStyleTableRecord { Name = "Standard" };
            dst.Add(dimStandard);
            header.Dimstyle = dimStandard.ObjectId;

            BlockTableRecord ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            bt.Add(ms);
            BlockTableRecord ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            bt.Add(ps);

            foreach (string key in new[] { "ACAD_GROUP", "ACAD_LAYOUT", "ACAD_PLOTSETTINGS", "ACAD_TABLESTYLE", "ACAD_MLEADERSTYLE", "ACAD_MLINESTYLE" })
                nod.SetAt(key, new DBDictionary());

            DBDictionary tableStyles = NamedDictionaryEntry("ACAD_TABLESTYLE").Target as DBDictionary;
            TableStyle tableStandard = new TableStyle { Name = "Standard" };
            tableStyles.SetAt("Standard", tableStandard);
            header.Tablestyle = tableStandard.ObjectId;

            DefaultLayouts(ms, ps);

            foreach (DBObject o in objects.Values) o.openMode = OpenMode.ForRead;
        }
    }
}
