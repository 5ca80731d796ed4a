// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Id of an object in an open database: the database and the object's handle.
    /// Two ids are equal when they name the same handle of the same database.
    /// </summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database database;
        private readonly long handle;

        internal ObjectId(Database database, long handle)
        {
            this.database = handle == 0 ? null : database;
            this.handle = database == null ? 0 : handle;
        }

        public static readonly ObjectId Null = new ObjectId();

        public bool IsNull { get { return database == null || handle == 0; } }

        public Database Database { get { return database; } }

        public Handle Handle { get { return new Handle(handle); } }

        internal DBObject Target
        {
            get { return database == null ? null : database.Lookup(handle); }
        }

        /// <summary>True when the id names an object that its database still holds.</summary>
        public bool IsValid { get { return Target != null; } }

        /// <summary>Erased, or gone from the database (dropped by an aborted transaction, not saved because erased).</summary>
        public bool IsErased
        {
            get
            {
                if (IsNull) return false;
                DBObject o = Target;
                return o == null || o.IsErased;
            }
        }

        public RXClass ObjectClass
        {
            get
            {
                DBObject o = Target;
                return o == null ? null : RXClass.GetClass(o.GetType());
            }
        }

        /// <summary>Opens the object through the top transaction of its database.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            Transaction tr = database.TransactionManager.TopTransaction;
            if (tr == null) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return tr.GetObject(this, mode);
        }

        /// <summary>Opens the object without a transaction (open/close style).</summary>
        public DBObject Open(OpenMode mode)
        {
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            DBObject o = Target;
            if (o == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (o.IsErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            Transaction tr = database.TransactionManager.TopTransaction;
            if (tr != null) return tr.GetObject(this, mode);
            ObjectCopier.Revive(o);
            o.SetOpenMode(mode);
            return o;
        }

        public bool Equals(ObjectId other)
        {
            return handle == other.handle && ReferenceEquals(database, other.database);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && Equals((ObjectId)obj);
        }

        public override int GetHashCode()
        {
            return database == null ? 0 : (handle.GetHashCode() * 397) ^ database.GetHashCode();
        }

        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }

        public override string ToString()
        {
            return "(" + handle.ToString() + ")";
        }
    }
}
