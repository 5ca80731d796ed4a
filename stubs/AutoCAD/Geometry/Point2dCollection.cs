// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Growable list of points.</summary>
    public class Point2dCollection : DisposableWrapper, IList<Point2d>
    {
        private readonly List<Point2d> items = new List<Point2d>();

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public Point2d this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Add(Point2d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        void ICollection<Point2d>.Add(Point2d value) { items.Add(value); }
        public void Clear() { items.Clear(); }
        public bool Contains(Point2d value) { return items.Contains(value); }
        public int IndexOf(Point2d value) { return items.IndexOf(value); }
        public void Insert(int index, Point2d value) { items.Insert(index, value); }
        public bool Remove(Point2d value) { return items.Remove(value); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void CopyTo(Point2d[] array, int index) { items.CopyTo(array, index); }

        public IEnumerator<Point2d> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
