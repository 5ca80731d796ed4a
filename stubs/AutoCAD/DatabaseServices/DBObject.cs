// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Base of every object a database holds. Its instance fields (in this class and in every
    /// subclass) are what the stand-in saves, copies and restores, except those marked [NonSerialized].
    /// </summary>
    public abstract class DBObject : Drawable
    {
        [NonSerialized] internal Database database;
        [NonSerialized] internal long handle;
        [NonSerialized] internal OpenMode openMode = OpenMode.ForRead;

        private ObjectId ownerId;
        private bool isErased;
        private ObjectId extensionDictionary;
        private List<TypedValue> xdata;

        protected DBObject() { }

        public ObjectId ObjectId { get { return new ObjectId(database, handle); } }

        public ObjectId Id { get { return ObjectId; } }

        public Handle Handle { get { return new Handle(handle); } }

        public Database Database { get { return database; } }

        public ObjectId OwnerId
        {
            get { return ownerId; }
            internal set { ownerId = value; }
        }

        public bool IsErased { get { return isErased; } }

        internal bool IsPersistent { get { return database != null && handle != 0; } }

        internal void SetOpenMode(OpenMode mode)
        {
            if (mode == OpenMode.ForWrite && database != null)
            {
                Transaction tr = database.TransactionManager.TopTransaction;
                if (tr != null) tr.NoteWrite(this);
            }
            openMode = mode == OpenMode.ForWrite ? OpenMode.ForWrite : openMode;
        }

        public bool IsWriteEnabled { get { return openMode == OpenMode.ForWrite; } }

        public void UpgradeOpen()
        {
            SetOpenMode(OpenMode.ForWrite);
        }

        public void DowngradeOpen()
        {
            openMode = OpenMode.ForRead;
        }

        public void Erase()
        {
            Erase(true);
        }

        /// <summary>Erases (true) or unerases (false) the object; an erased object stays in the table until the file is saved.</summary>
        public void Erase(bool erasing)
        {
            if (isErased == erasing) return;
            if (database != null && openMode != OpenMode.ForWrite) SetOpenMode(OpenMode.ForWrite);
            isErased = erasing;
            if (database != null) database.RaiseObjectErased(this, erasing);
        }

        // ---- extension dictionary ----

        public ObjectId ExtensionDictionary
        {
            get
            {
                DBObject d = extensionDictionary.Target;
                return d == null || d.IsErased ? ObjectId.Null : extensionDictionary;
            }
        }

        /// <summary>Creates the object's extension dictionary if it has none (the object must be in a database).</summary>
        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            if (database == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            DBDictionary dict = new DBDictionary();
            database.AddObject(dict, ObjectId);
            extensionDictionary = dict.ObjectId;
        }

        // ---- extended data ----

        /// <summary>
        /// All the object's xdata, or null when it has none. Setting it replaces the data of each
        /// application named (1001) in the buffer; an application given with no data loses its data.
        /// </summary>
        public ResultBuffer XData
        {
            get
            {
                if (xdata == null || xdata.Count == 0) return null;
                return new ResultBuffer(xdata.ToArray());
            }
            set
            {
                if (value == null) return;
                List<TypedValue> current = xdata ?? new List<TypedValue>();
                TypedValue[] incoming = value.AsArray();
                int i = 0;
                while (i < incoming.Length)
                {
                    if (incoming[i].TypeCode != (short)DxfCode.ExtendedDataRegAppName) { i++; continue; }
                    string app = Convert.ToString(incoming[i].Value);
                    int end = i + 1;
                    while (end < incoming.Length && incoming[end].TypeCode != (short)DxfCode.ExtendedDataRegAppName) end++;
                    RemoveApp(current, app);
                    if (end > i + 1)
                        for (int k = i; k < end; k++) current.Add(incoming[k]);
                    i = end;
                }
                xdata = current;
            }
        }

        private static void RemoveApp(List<TypedValue> list, string app)
        {
            int start = FindApp(list, app);
            if (start < 0) return;
            int end = start + 1;
            while (end < list.Count && list[end].TypeCode != (short)DxfCode.ExtendedDataRegAppName) end++;
            list.RemoveRange(start, end - start);
        }

        private static int FindApp(List<TypedValue> list, string app)
        {
            for (int i = 0; i < list.Count; i++)
                if (list[i].TypeCode == (short)DxfCode.ExtendedDataRegAppName
                    && string.Equals(Convert.ToString(list[i].Value), app, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>The xdata of one application (starting with its 1001 name), or null.</summary>
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            if (xdata == null) return null;
            int start = FindApp(xdata, applicationName);
            if (start < 0) return null;
            int end = start + 1;
            while (end < xdata.Count && xdata[end].TypeCode != (short)DxfCode.ExtendedDataRegAppName) end++;
            return new ResultBuffer(xdata.GetRange(start, end - start).ToArray());
        }

        // ---- copies ----

        /// <summary>A copy of the object that belongs to no database.</summary>
        public virtual object Clone()
        {
            DBObject copy = (DBObject)ObjectCopier.CopyObject(this, null);
            copy.database = null;
            copy.handle = 0;
            copy.ownerId = ObjectId.Null;
            copy.extensionDictionary = ObjectId.Null;
            copy.openMode = OpenMode.ForWrite;
            return copy;
        }

        /// <summary>Called after the object got its database and handle (appended or read).</summary>
        internal virtual void OnAddedToDatabase() { }

        /// <summary>The ids this object owns (dropped with it, copied with it by deep clones).</summary>
        internal virtual IEnumerable<ObjectId> OwnedIds()
        {
            if (!extensionDictionary.IsNull) yield return extensionDictionary;
        }

        internal ObjectId RawExtensionDictionary
        {
            get { return extensionDictionary; }
            set { extensionDictionary = value; }
        }

        /// <summary>Drops an owned id from this container (when the owned object is dropped).</summary>
        internal virtual void RemoveOwned(ObjectId id)
        {
            if (extensionDictionary == id) extensionDictionary = ObjectId.Null;
        }

        /// <summary>Disposing closes the object (it stays in its database); an object opened for write without a transaction reports its change.</summary>
        protected override void Dispose(bool disposing)
        {
            if (database != null && openMode == OpenMode.ForWrite && database.TransactionManager.TopTransaction == null)
                database.RaiseObjectModified(this);
            openMode = OpenMode.ForRead;
        }
    }
}
