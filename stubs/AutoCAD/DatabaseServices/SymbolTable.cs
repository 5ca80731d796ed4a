// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A table of named records (blocks, layers, linetypes...); names compare without case.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private List<ObjectId> records = new List<ObjectId>();

        protected SymbolTable() { }

        internal ObjectId Find(string name)
        {
            if (name == null) return ObjectId.Null;
            foreach (ObjectId id in records)
            {
                SymbolTableRecord r = id.Target as SymbolTableRecord;
                if (r != null && !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))
                    return id;
            }
            return ObjectId.Null;
        }

        public bool Has(string key)
        {
            return !Find(key).IsNull;
        }

        public bool Has(ObjectId id)
        {
            SymbolTableRecord r = id.Target as SymbolTableRecord;
            return r != null && !r.IsErased && records.Contains(id);
        }

        public ObjectId this[string key]
        {
            get
            {
                ObjectId id = Find(key);
                if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No record named \"" + key + "\".");
                return id;
            }
        }

        /// <summary>Adds a new record to the table (and so to the database); a name in use is refused.</summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            // Unlike AutoCAD, which needs the table open for write and a separate
            // AddNewlyCreatedDBObject call for the transaction, this stub checks neither and
            // registers the record with the database at once.
            if (value == null) throw new ArgumentNullException("value");
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (string.IsNullOrEmpty(value.Name)) throw new Runtime.Exception(ErrorStatus.InvalidSymbolTableName);
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "Duplicate record name \"" + value.Name + "\".");
            ObjectId id = Database.AddObject(value, ObjectId);
            records.Add(id);
            return id;
        }

        internal void AppendRecordId(ObjectId id)
        {
            if (!records.Contains(id)) records.Add(id);
        }

        internal override IEnumerable<ObjectId> OwnedIds()
        {
            foreach (ObjectId id in base.OwnedIds()) yield return id;
            foreach (ObjectId id in records) yield return id;
        }

        internal override void RemoveOwned(ObjectId id)
        {
            base.RemoveOwned(id);
            records.Remove(id);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public SymbolTableEnumerator GetEnumerator()
        {
            List<ObjectId> list = new List<ObjectId>();
            foreach (ObjectId id in records)
            {
                DBObject o = id.Target;
                if (o != null && !o.IsErased) list.Add(id);
            }
            return new SymbolTableEnumerator(list);
        }
    }

    public sealed class SymbolTableEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> ids;
        private int index = -1;

        internal SymbolTableEnumerator(List<ObjectId> ids) { this.ids = ids; }

        public ObjectId Current { get { return ids[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < ids.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }

    /// <summary>A named record of a symbol table.</summary>
    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";

        protected SymbolTableRecord() { }

        public string Name
        {
            get { return name; }
            set { name = value ?? ""; }
        }

    }
}
