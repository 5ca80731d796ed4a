// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Services of the host application: the database commands work on.</summary>
    public abstract class HostApplicationServices
    {
        private static Database workingDatabase;

        /// <summary>The database of the active document (the host sets it when a document becomes active).</summary>
        public static Database WorkingDatabase
        {
            get { return workingDatabase; }
            set { workingDatabase = value; }
        }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database database)
        {
            if (database == null) throw new System.ArgumentNullException("database");
            return database.ModelSpaceId;
        }
    }
}
