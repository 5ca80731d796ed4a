// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput), written for this project.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    internal enum SelectionMethod
    {
        NonGraphical = 0,
        PickPoint = 1,
        Window = 2,
        Crossing = 3,
        Fence = 4,
    }

    /// <summary>One object of a selection set.</summary>
    public class SelectedObject
    {
        internal SelectedObject(ObjectId id)
        {
            ObjectId = id;
        }

        public ObjectId ObjectId { get; private set; }
    }

    /// <summary>The objects a selection took, in the order they were taken.</summary>
    public class SelectionSet : IEnumerable
    {
        private readonly List<SelectedObject> objects = new List<SelectedObject>();

        /// <summary>
        /// This stub ignores the method argument, so no selected object records how it was picked,
        /// unlike AutoCAD, whose SelectedObject reports its SelectionMethod.
        /// </summary>
        internal SelectionSet(IEnumerable<ObjectId> ids, SelectionMethod method)
        {
            foreach (ObjectId id in ids) objects.Add(new SelectedObject(id));
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public SelectedObject this[int index]
        {
            get { return objects[index]; }
        }

        public ObjectId[] GetObjectIds()
        {
            ObjectId[] ids = new ObjectId[objects.Count];
            for (int i = 0; i < ids.Length; i++) ids[i] = objects[i].ObjectId;
            return ids;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }
}
