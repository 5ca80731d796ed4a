// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Growable list of points.</summary>
    public class Point2dCollection : DisposableWrapper, IList<Point2d>, IList
    {
        private readonly List<Point2d> items = new List<Point2d>();

        public Point2dCollection() { }

        public Point2dCollection(Point2d[] points)
        {
            items.AddRange(points);
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return items; } }

        public Point2d this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        object IList.this[int index]
        {
            get { return items[index]; }
            set { items[index] = (Point2d)value; }
        }

        public int Add(Point2d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        void ICollection<Point2d>.Add(Point2d value) { items.Add(value); }
        int IList.Add(object value) { return Add((Point2d)value); }

        public void Clear() { items.Clear(); }
        public bool Contains(Point2d value) { return items.Contains(value); }
        bool IList.Contains(object value) { return value is Point2d && items.Contains((Point2d)value); }
        public int IndexOf(Point2d value) { return items.IndexOf(value); }
        int IList.IndexOf(object value) { return value is Point2d ? items.IndexOf((Point2d)value) : -1; }
        public void Insert(int index, Point2d value) { items.Insert(index, value); }
        void IList.Insert(int index, object value) { items.Insert(index, (Point2d)value); }
        public bool Remove(Point2d value) { return items.Remove(value); }
        void IList.Remove(object value) { if (value is Point2d) items.Remove((Point2d)value); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void CopyTo(Point2d[] array, int index) { items.CopyTo(array, index); }
        void ICollection.CopyTo(System.Array array, int index) { ((ICollection)items).CopyTo(array, index); }

        public IEnumerator<Point2d> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
