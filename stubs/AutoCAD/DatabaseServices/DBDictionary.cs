// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One key and object id of a dictionary.</summary>
    public struct DBDictionaryEntry
    {
        private readonly string key;
        private readonly ObjectId value;

        public DBDictionaryEntry(string key, ObjectId value)
        {
            this.key = key;
            this.value = value;
        }

        public string Key { get { return key; } }
        public ObjectId Value { get { return value; } }
    }

    /// <summary>A plain entry of the dictionary's list (kept in a list so that it is saved like any field).</summary>
    internal sealed class DictionaryItem
    {
        public string Key;
        public ObjectId Value;
    }

    /// <summary>Objects by name (keys compare without case), in the order they were set.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>, IEnumerable
    {
        private List<DictionaryItem> items = new List<DictionaryItem>();

        public DBDictionary() { }

        private int IndexOf(string key)
        {
            for (int i = 0; i < items.Count; i++)
                if (string.Equals(items[i].Key, key, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        /// <summary>Entries whose object is gone or erased do not count.</summary>
        private bool Live(DictionaryItem item)
        {
            DBObject o = item.Value.Target;
            return o != null && !o.IsErased;
        }

        public int Count
        {
            get
            {
                int n = 0;
                foreach (DictionaryItem item in items) if (Live(item)) n++;
                return n;
            }
        }

        public bool Contains(string searchKey)
        {
            int i = IndexOf(searchKey);
            return i >= 0 && Live(items[i]);
        }

        public ObjectId GetAt(string entryName)
        {
            int i = IndexOf(entryName);
            if (i < 0 || !Live(items[i])) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No entry \"" + entryName + "\".");
            return items[i].Value;
        }

        /// <summary>Stores the object under the key (adding it to the database); an old entry of that key is erased.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue == null) throw new ArgumentNullException("newValue");
            if (searchKey == null) throw new Runtime.Exception(ErrorStatus.InvalidKey);
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            ObjectId id = Database.AddObject(newValue, ObjectId);
            int i = IndexOf(searchKey);
            if (i >= 0)
            {
                DBObject old = items[i].Value.Target;
                if (old != null && old != newValue && !old.IsErased) old.Erase();
                items[i].Value = id;
            }
            else
            {
                items.Add(new DictionaryItem { Key = searchKey, Value = id });
            }
            return id;
        }

        internal void SetId(string key, ObjectId id)
        {
            int i = IndexOf(key);
            if (i >= 0) items[i].Value = id;
            else items.Add(new DictionaryItem { Key = key, Value = id });
        }

        /// <summary>The key of an entry, or null.</summary>
        internal string NameAt(ObjectId id)
        {
            foreach (DictionaryItem item in items) if (item.Value == id) return item.Key;
            return null;
        }

        /// <summary>Takes the entry out of the dictionary; the object stays in the database without an owner.</summary>
        public ObjectId Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No entry \"" + key + "\".");
            ObjectId id = items[i].Value;
            items.RemoveAt(i);
            DBObject o = id.Target;
            if (o != null && o.OwnerId == ObjectId) o.OwnerId = ObjectId.Null;
            return id;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            List<DBDictionaryEntry> list = new List<DBDictionaryEntry>();
            foreach (DictionaryItem item in items) if (Live(item)) list.Add(new DBDictionaryEntry(item.Key, item.Value));
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override IEnumerable<ObjectId> OwnedIds()
        {
            foreach (ObjectId id in base.OwnedIds()) yield return id;
            foreach (DictionaryItem item in items) yield return item.Value;
        }

        internal override void RemoveOwned(ObjectId id)
        {
            base.RemoveOwned(id);
            items.RemoveAll(item => item.Value == id);
        }
    }

    /// <summary>A record of typed values stored in a dictionary.</summary>
    public class Xrecord : DBObject
    {
        private List<TypedValue> data = new List<TypedValue>();

        public Xrecord() { }

        /// <summary>A copy of the values; setting stores a copy of the buffer's values.</summary>
        public ResultBuffer Data
        {
            get { return new ResultBuffer(data.ToArray()); }
            set { data = value == null ? new List<TypedValue>() : new List<TypedValue>(value.AsArray()); }
        }
    }

    /// <summary>A table style: the stand-in keeps its name; tables take their look from their own cells.</summary>
    public class TableStyle : DBObject
    {
        private string name = "";

        public TableStyle() { }

        public string Name
        {
            get { return name; }
            set { name = value ?? ""; }
        }
    }
}
