// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Internal), written for this project.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>The last entity added to the current space of the active drawing (Null when it has none).</summary>
        public static ObjectId EntLast()
        {
            Document doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc != null ? doc.Database : HostApplicationServices.WorkingDatabase;
            if (db == null) return ObjectId.Null;
            BlockTableRecord space = db.Lookup(db.CurrentSpaceId.Handle.Value) as BlockTableRecord;
            if (space == null) return ObjectId.Null;
            ObjectId last = ObjectId.Null;
            foreach (ObjectId id in space)
            {
                Entity e = db.Lookup(id.Handle.Value) as Entity;
                if (e != null && !e.IsErased) last = id;
            }
            return last;
        }
    }
}
