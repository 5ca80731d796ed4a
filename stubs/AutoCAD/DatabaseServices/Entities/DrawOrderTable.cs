// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The draw order of the entities of one block (its owner), bottom first. Entities the list does
    /// not know yet are drawn in the block's own order above the ones it knows.
    /// </summary>
    public class DrawOrderTable : DBObject
    {
        private List<ObjectId> order = new List<ObjectId>();

        public DrawOrderTable() { }

        /// <summary>The entity ids of the owning block (not erased), in the block's order.</summary>
        private List<ObjectId> BlockEntities()
        {
            var ids = new List<ObjectId>();
            BlockTableRecord btr = EntityDatabase.Get(OwnerId) as BlockTableRecord;
            if (btr == null) return ids;
            foreach (ObjectId id in btr)
            {
                DBObject o = EntityDatabase.Get(id);
                if (o != null && !o.IsErased) ids.Add(id);
            }
            return ids;
        }

        /// <summary>Brings the list up to date with the block: drops ids that left it, adds new ones on top.</summary>
        private void Sync()
        {
            List<ObjectId> current = BlockEntities();
            var present = new HashSet<ObjectId>(current);
            order.RemoveAll(id => !present.Contains(id));
            var known = new HashSet<ObjectId>(order);
            foreach (ObjectId id in current) if (!known.Contains(id)) order.Add(id);
        }

        private List<ObjectId> Take(ObjectIdCollection ids)
        {
            if (ids == null) throw new System.ArgumentNullException("ids");
            Sync();
            var moving = new List<ObjectId>();
            foreach (ObjectId id in order)
                foreach (ObjectId m in ids)
                    if (m == id) { moving.Add(id); break; }
            if (moving.Count != ids.Count)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            order.RemoveAll(id => moving.Contains(id));
            return moving;
        }

        /// <summary>Draws the entities above all others (keeping their order among themselves).</summary>
        public void MoveToTop(ObjectIdCollection objectIds)
        {
            List<ObjectId> moving = Take(objectIds);
            order.AddRange(moving);
        }

        /// <summary>Draws the entities below all others (keeping their order among themselves).</summary>
        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            List<ObjectId> moving = Take(objectIds);
            order.InsertRange(0, moving);
        }

    }
}
