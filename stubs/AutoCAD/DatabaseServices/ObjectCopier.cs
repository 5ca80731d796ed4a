// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// Not part of the API: the field walker that the stand-in's copies (Clone, WblockCloneObjects,
// DeepCloneObjects, Insert), the transaction undo and the file format share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class ObjectCopier
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainValueCache = new Dictionary<Type, bool>();

        /// <summary>
        /// The stored fields of a type: for a DBObject those declared from its class down to DBObject,
        /// for any other object all its instance fields; never [NonSerialized] ones, delegates or databases.
        /// </summary>
        public static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] result;
                if (fieldCache.TryGetValue(type, out result)) return result;
                List<FieldInfo> list = new List<FieldInfo>();
                bool isDbObject = typeof(DBObject).IsAssignableFrom(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (typeof(Database).IsAssignableFrom(f.FieldType)) continue;
                        if (typeof(Transaction).IsAssignableFrom(f.FieldType)) continue;
                        if (f.FieldType.IsPointer || f.FieldType == typeof(IntPtr)) continue;
                        list.Add(f);
                    }
                    if (isDbObject && t == typeof(DBObject)) break;
                }
                result = list.ToArray();
                fieldCache[type] = result;
                return result;
            }
        }

        /// <summary>True for values copied as they are: immutable or holding no ids and no references.</summary>
        public static bool IsPlainValue(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(Handle) || type == typeof(TimeSpan))
                return true;
            if (type == typeof(ObjectId)) return false;
            if (!type.IsValueType) return false;
            lock (plainValueCache)
            {
                bool known;
                if (plainValueCache.TryGetValue(type, out known)) return known;
                plainValueCache[type] = true; // guards recursion
            }
            bool plain = true;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!IsPlainValue(f.FieldType)) { plain = false; break; }
            lock (plainValueCache) plainValueCache[type] = plain;
            return plain;
        }

        /// <summary>Objects that are shared rather than copied (resources such as images and fonts).</summary>
        public static bool IsShared(Type type)
        {
            if (typeof(MarshalByRefObject).IsAssignableFrom(type)) return true;
            if (typeof(Type).IsAssignableFrom(type)) return true;
            string ns = type.Namespace ?? "";
            return !type.IsValueType && (ns.StartsWith("System.Drawing") || ns.StartsWith("System.Windows") || ns.StartsWith("System.IO"));
        }

        /// <summary>Copies every stored field of one object into another of the same type.</summary>
        public static void CopyFields(object from, object to, Func<ObjectId, ObjectId> map)
        {
            Dictionary<object, object> seen = new Dictionary<object, object>(ReferenceComparer.Instance);
            seen[from] = to;
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, seen));
        }

        /// <summary>A deep copy of an object (a DBObject keeps its runtime fields from its constructor).</summary>
        public static object CopyObject(object source, Func<ObjectId, ObjectId> map)
        {
            return Copy(source, map, new Dictionary<object, object>(ReferenceComparer.Instance), true);
        }

        private static object Copy(object value, Func<ObjectId, ObjectId> map, Dictionary<object, object> seen)
        {
            return Copy(value, map, seen, false);
        }

        private static object Copy(object value, Func<ObjectId, ObjectId> map, Dictionary<object, object> seen, bool top)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is ObjectId) return map == null ? value : map((ObjectId)value);
            if (IsPlainValue(type)) return value;
            if (IsShared(type)) return value;
            object done;
            if (!type.IsValueType && seen.TryGetValue(value, out done)) return done;
            if (!top && value is DBObject && ((DBObject)value).IsPersistent)
                return value; // a reference to another database-resident object stays a reference

            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                seen[value] = dst;
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map, seen), i);
                return dst;
            }
            if (type.IsGenericType && value is IList && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                seen[value] = dst;
                foreach (object item in (IList)value) dst.Add(Copy(item, map, seen));
                return dst;
            }
            if (type.IsGenericType && value is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary dst = (IDictionary)Activator.CreateInstance(type);
                seen[value] = dst;
                foreach (DictionaryEntry e in (IDictionary)value) dst[Copy(e.Key, map, seen)] = Copy(e.Value, map, seen);
                return dst;
            }

            object copy = NewInstance(type);
            if (!type.IsValueType) seen[value] = copy;
            foreach (FieldInfo f in Fields(type))
            {
                object fv = Copy(f.GetValue(value), map, seen);
                if (type.IsValueType) f.SetValue(copy, fv); // boxed: SetValue changes the box
                else f.SetValue(copy, fv);
            }
            return copy;
        }

        /// <summary>A new object of the type: through its parameterless constructor when it has one.</summary>
        public static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null && !type.IsAbstract) return ctor.Invoke(null);
            return FormatterServices.GetUninitializedObject(type);
        }

        private static readonly FieldInfo disposedFlag = typeof(Runtime.DisposableWrapper).GetField("isDisposed", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A database-resident object opened again is a fresh wrapper in the real API: one disposed
        /// after an earlier open reads as not disposed when it is opened anew.
        /// </summary>
        public static void Revive(DBObject obj)
        {
            if (obj.IsDisposed && disposedFlag != null && disposedFlag.FieldType == typeof(bool)) disposedFlag.SetValue(obj, false);
        }

        internal sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
