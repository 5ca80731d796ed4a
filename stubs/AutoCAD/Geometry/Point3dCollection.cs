// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Growable list of points.</summary>
    public class Point3dCollection : DisposableWrapper, IList<Point3d>, IList
    {
        private readonly List<Point3d> items = new List<Point3d>();

        public Point3dCollection() { }

        public Point3dCollection(Point3d[] points)
        {
            items.AddRange(points);
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return items; } }

        public Point3d this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        object IList.this[int index]
        {
            get { return items[index]; }
            set { items[index] = (Point3d)value; }
        }

        public int Add(Point3d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        void ICollection<Point3d>.Add(Point3d value) { items.Add(value); }
        int IList.Add(object value) { return Add((Point3d)value); }

        public void Clear() { items.Clear(); }
        public bool Contains(Point3d value) { return items.Contains(value); }
        bool IList.Contains(object value) { return value is Point3d && items.Contains((Point3d)value); }
        public int IndexOf(Point3d value) { return items.IndexOf(value); }
        int IList.IndexOf(object value) { return value is Point3d ? items.IndexOf((Point3d)value) : -1; }
        public void Insert(int index, Point3d value) { items.Insert(index, value); }
        void IList.Insert(int index, object value) { items.Insert(index, (Point3d)value); }
        public bool Remove(Point3d value) { return items.Remove(value); }
        void IList.Remove(object value) { if (value is Point3d) items.Remove((Point3d)value); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void CopyTo(Point3d[] array, int index) { items.CopyTo(array, index); }
        void ICollection.CopyTo(System.Array array, int index) { ((ICollection)items).CopyTo(array, index); }

        public IEnumerator<Point3d> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
