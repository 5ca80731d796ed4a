// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry), written for this project.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Growable list of points.</summary>
    public class Point3dCollection : DisposableWrapper, IList<Point3d>
    {
        private readonly List<Point3d> items = new List<Point3d>();

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public Point3d this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Add(Point3d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        void ICollection<Point3d>.Add(Point3d value) { items.Add(value); }
        public void Clear() { items.Clear(); }
        public bool Contains(Point3d value) { return items.Contains(value); }
        public int IndexOf(Point3d value) { return items.IndexOf(value); }
        public void Insert(int index, Point3d value) { items.Insert(index, value); }
        public bool Remove(Point3d value) { return items.Remove(value); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void CopyTo(Point3d[] array, int index) { items.CopyTo(array, index); }

        public IEnumerator<Point3d> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
