// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An ordered list of object ids.</summary>
    public class ObjectIdCollection : Runtime.DisposableWrapper, IList<ObjectId>, IList
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection() { }

        public ObjectIdCollection(ObjectId[] values)
        {
            if (values != null) ids.AddRange(values);
        }

        public int Count { get { return ids.Count; } }

        public ObjectId this[int index]
        {
            get { return ids[index]; }
            set { ids[index] = value; }
        }

        public int Add(ObjectId value)
        {
            ids.Add(value);
            return ids.Count - 1;
        }

        public void Remove(ObjectId value) { ids.Remove(value); }
        public bool Contains(ObjectId value) { return ids.Contains(value); }
        public int IndexOf(ObjectId value) { return ids.IndexOf(value); }
        public void Insert(int index, ObjectId value) { ids.Insert(index, value); }
        public void RemoveAt(int index) { ids.RemoveAt(index); }
        public void Clear() { ids.Clear(); }
        public void CopyTo(ObjectId[] array, int index) { ids.CopyTo(array, index); }

        public IEnumerator<ObjectId> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }

        void ICollection<ObjectId>.Add(ObjectId item) { ids.Add(item); }
        bool ICollection<ObjectId>.Remove(ObjectId item) { return ids.Remove(item); }
        bool ICollection<ObjectId>.IsReadOnly { get { return false; } }

        int IList.Add(object value) { return Add((ObjectId)value); }
        bool IList.Contains(object value) { return value is ObjectId && ids.Contains((ObjectId)value); }
        int IList.IndexOf(object value) { return value is ObjectId ? ids.IndexOf((ObjectId)value) : -1; }
        void IList.Insert(int index, object value) { ids.Insert(index, (ObjectId)value); }
        void IList.Remove(object value) { if (value is ObjectId) ids.Remove((ObjectId)value); }
        object IList.this[int index] { get { return ids[index]; } set { ids[index] = (ObjectId)value; } }
        bool IList.IsReadOnly { get { return false; } }
        bool IList.IsFixedSize { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)ids).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return ids; } }
    }

    /// <summary>An ordered list of database objects (often not yet in a database, as from Explode).</summary>
    public class DBObjectCollection : Runtime.DisposableWrapper, IList<DBObject>, IList
    {
        private readonly List<DBObject> items = new List<DBObject>();

        public DBObjectCollection() { }

        public int Count { get { return items.Count; } }

        public DBObject this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Add(DBObject value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public void Remove(DBObject value) { items.Remove(value); }
        public bool Contains(DBObject value) { return items.Contains(value); }
        public int IndexOf(DBObject value) { return items.IndexOf(value); }
        public void Insert(int index, DBObject value) { items.Insert(index, value); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Clear() { items.Clear(); }
        public void CopyTo(DBObject[] array, int index) { items.CopyTo(array, index); }

        public IEnumerator<DBObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

        void ICollection<DBObject>.Add(DBObject item) { items.Add(item); }
        bool ICollection<DBObject>.Remove(DBObject item) { return items.Remove(item); }
        bool ICollection<DBObject>.IsReadOnly { get { return false; } }

        int IList.Add(object value) { return Add((DBObject)value); }
        bool IList.Contains(object value) { return items.Contains(value as DBObject); }
        int IList.IndexOf(object value) { return items.IndexOf(value as DBObject); }
        void IList.Insert(int index, object value) { items.Insert(index, (DBObject)value); }
        void IList.Remove(object value) { items.Remove(value as DBObject); }
        object IList.this[int index] { get { return items[index]; } set { items[index] = (DBObject)value; } }
        bool IList.IsReadOnly { get { return false; } }
        bool IList.IsFixedSize { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return items; } }
    }

    /// <summary>A source id and the id of its copy, made by a clone operation.</summary>
    public struct IdPair
    {
        private readonly ObjectId key;
        private readonly ObjectId value;
        private readonly bool isCloned;
        private readonly bool isPrimary;
        private readonly bool isOwnerXlated;

        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        {
            this.key = key;
            this.value = value;
            this.isCloned = isCloned;
            this.isPrimary = isPrimary;
            this.isOwnerXlated = isOwnerXlated;
        }

        public ObjectId Key { get { return key; } }
        public ObjectId Value { get { return value; } }
        public bool IsCloned { get { return isCloned; } }
        public bool IsPrimary { get { return isPrimary; } }
        public bool IsOwnerXlated { get { return isOwnerXlated; } }
    }

    /// <summary>The source-to-copy map of a clone operation, keyed by the source id.</summary>
    public class IdMapping : Runtime.DisposableWrapper, IEnumerable<IdPair>, IEnumerable
    {
        private readonly Dictionary<ObjectId, IdPair> pairs = new Dictionary<ObjectId, IdPair>();
        private readonly List<ObjectId> order = new List<ObjectId>();

        public IdMapping() { }

        public Database OriginalDatabase { get; internal set; }
        public Database DestinationDatabase { get; internal set; }
        public DuplicateRecordCloning DuplicateRecordCloning { get; internal set; }

        public IdPair this[ObjectId key]
        {
            get
            {
                IdPair p;
                if (!pairs.TryGetValue(key, out p)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound);
                return p;
            }
        }

        public bool Contains(ObjectId key) { return pairs.ContainsKey(key); }

        internal bool TryGet(ObjectId key, out ObjectId value)
        {
            IdPair p;
            if (pairs.TryGetValue(key, out p)) { value = p.Value; return true; }
            value = ObjectId.Null;
            return false;
        }

        public void Add(IdPair pair)
        {
            if (!pairs.ContainsKey(pair.Key)) order.Add(pair.Key);
            pairs[pair.Key] = pair;
        }

        public IEnumerator<IdPair> GetEnumerator()
        {
            foreach (ObjectId k in order) yield return pairs[k];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
