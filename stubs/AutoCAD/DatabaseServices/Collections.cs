// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An ordered list of object ids.</summary>
    public class ObjectIdCollection : Runtime.DisposableWrapper, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        /// <summary>
        /// Only the empty constructor is offered here, while the library's class can also be built
        /// from an ObjectId array.
        /// </summary>
        public ObjectIdCollection() { }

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
        public void Clear() { ids.Clear(); }

        public IEnumerator<ObjectId> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    /// <summary>A source id and the id of its copy, made by a clone operation.</summary>
    public struct IdPair
    {
        /// <summary>
        /// The library's IdPair also carries IsCloned, IsPrimary and IsOwnerXlated flags and a
        /// public constructor, but this stub keeps only the two ids.
        /// </summary>
        private readonly ObjectId key;
        private readonly ObjectId value;

        internal IdPair(ObjectId key, ObjectId value)
        {
            this.key = key;
            this.value = value;
        }

        public ObjectId Key { get { return key; } }
        public ObjectId Value { get { return value; } }
    }

    /// <summary>The source-to-copy map of a clone operation, keyed by the source id.</summary>
    public class IdMapping : Runtime.DisposableWrapper
    {
        private readonly Dictionary<ObjectId, IdPair> pairs = new Dictionary<ObjectId, IdPair>();

        public IdMapping() { }

        public IdPair this[ObjectId key]
        {
            get
            {
                IdPair p;
                if (!pairs.TryGetValue(key, out p)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound);
                return p;
            }
        }

        internal bool Contains(ObjectId key) { return pairs.ContainsKey(key); }

        internal bool TryGet(ObjectId key, out ObjectId value)
        {
            IdPair p;
            if (pairs.TryGetValue(key, out p)) { value = p.Value; return true; }
            value = ObjectId.Null;
            return false;
        }

        internal void Add(IdPair pair)
        {
            pairs[pair.Key] = pair;
        }
    }
}
