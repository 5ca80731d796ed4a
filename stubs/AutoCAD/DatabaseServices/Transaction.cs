// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A unit of changes to a database. Commit keeps them; Abort, or Dispose without Commit, takes
    /// out the objects added under it and puts back the fields of the objects it opened for write.
    /// </summary>
    public class Transaction : RXObject
    {
        private readonly TransactionManager manager;
        private readonly List<DBObject> added = new List<DBObject>();
        private readonly HashSet<DBObject> addedSet = new HashSet<DBObject>();
        private readonly List<DBObject> opened = new List<DBObject>();
        private readonly HashSet<DBObject> openedSet = new HashSet<DBObject>();
        // Objects opened for write, with a copy of their fields as they were before.
        private readonly Dictionary<DBObject, DBObject> snapshots = new Dictionary<DBObject, DBObject>();
        private readonly List<DBObject> written = new List<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public TransactionManager TransactionManager { get { return manager; } }

        internal bool IsEnded { get { return ended; } }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return GetObject(id, mode, openErased, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (ended) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            DBObject obj = id.Target;
            if (obj == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (obj.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            ObjectCopier.Revive(obj);
            if (openedSet.Add(obj)) opened.Add(obj);
            if (mode == OpenMode.ForWrite)
            {
                NoteWrite(obj);
                obj.openMode = OpenMode.ForWrite;
            }
            return obj;
        }

        /// <summary>Puts a new object (already appended to its owner) under this transaction.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (add)
            {
                if (obj.database == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
                NoteAdded(obj);
            }
            else if (addedSet.Remove(obj))
            {
                added.Remove(obj);
            }
        }

        internal void NoteAdded(DBObject obj)
        {
            if (addedSet.Add(obj)) added.Add(obj);
            if (openedSet.Add(obj)) opened.Add(obj);
        }

        internal bool Owns(DBObject obj)
        {
            return addedSet.Contains(obj) || snapshots.ContainsKey(obj);
        }

        /// <summary>Remembers the fields of an object about to change (once per transaction).</summary>
        internal void NoteWrite(DBObject obj)
        {
            if (addedSet.Contains(obj) || snapshots.ContainsKey(obj)) return;
            DBObject copy = (DBObject)ObjectCopier.NewInstance(obj.GetType());
            ObjectCopier.CopyFields(obj, copy, null);
            snapshots[obj] = copy;
            written.Add(obj);
            if (openedSet.Add(obj)) opened.Add(obj);
        }

        public void Commit()
        {
            if (ended) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            ended = true;
            Transaction outer = manager.Pop(this);
            if (outer != null)
            {
                // A nested commit hands its changes to the enclosing transaction.
                foreach (DBObject o in added) outer.NoteAdded(o);
                foreach (DBObject o in written)
                {
                    DBObject snap = snapshots[o];
                    if (snap != null && !outer.Owns(o)) { outer.snapshots[o] = snap; outer.written.Add(o); }
                }
                foreach (DBObject o in opened) if (outer.openedSet.Add(o)) outer.opened.Add(o);
                return;
            }
            foreach (DBObject o in opened) o.openMode = OpenMode.ForRead;
            foreach (DBObject o in written)
                if (o.database != null && !o.IsErased && !addedSet.Contains(o)) o.database.RaiseObjectModified(o);
        }

        public void Abort()
        {
            if (ended) return;
            ended = true;
            manager.Pop(this);
            for (int i = added.Count - 1; i >= 0; i--)
            {
                DBObject o = added[i];
                if (o.database != null) o.database.DropObject(o);
            }
            foreach (DBObject o in written)
            {
                DBObject snap = snapshots[o];
                if (snap != null && o.database != null) ObjectCopier.CopyFields(snap, o, null);
            }
            foreach (DBObject o in opened) o.openMode = OpenMode.ForRead;
        }

        protected override void Dispose(bool disposing)
        {
            if (!ended) Abort();
        }
    }

    /// <summary>A transaction of the open/close kind: the same changes, kept or dropped the same way.</summary>
    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }

    /// <summary>The stack of transactions of one database.</summary>
    public class TransactionManager : RXObject
    {
        private readonly Database database;
        private readonly List<Transaction> stack = new List<Transaction>();

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Database Database { get { return database; } }

        public Transaction StartTransaction()
        {
            Transaction tr = new Transaction(this);
            stack.Add(tr);
            return tr;
        }

        public OpenCloseTransaction StartOpenCloseTransaction()
        {
            OpenCloseTransaction tr = new OpenCloseTransaction(this);
            stack.Add(tr);
            return tr;
        }

        public Transaction TopTransaction
        {
            get { return stack.Count == 0 ? null : stack[stack.Count - 1]; }
        }

        /// <summary>Takes an ended transaction off the stack (with any left open above it); returns the one below.</summary>
        internal Transaction Pop(Transaction tr)
        {
            int i = stack.LastIndexOf(tr);
            if (i >= 0)
            {
                for (int k = stack.Count - 1; k > i; k--)
                {
                    Transaction inner = stack[k];
                    stack.RemoveAt(k);
                    if (!inner.IsEnded) inner.Abort();
                }
                stack.Remove(tr);
            }
            return stack.Count == 0 ? null : stack[stack.Count - 1];
        }
    }
}
