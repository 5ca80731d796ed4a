/*
 * Reads, writes and clears extended entity data (XData) held under one registered application
 * name, storing a single string per application. Every method starts its own transaction on the
 * active document's database; the ObjectId overloads open the entity inside that transaction,
 * while the Entity overloads work on the object as passed. Writing registers the application name
 * first when it is absent, and reading returns the first string entry found, or null.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex.Helpers
{
    internal class HelperEntityBase
    {
        public static string GetXData(ObjectId objectId, string nameAppXData)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                // The cast assumes the id refers to an Entity; any other object type throws
                // InvalidCastException.
                Entity ent = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
                ResultBuffer resBuff = ent.GetXDataForApplication(nameAppXData);

                if (resBuff != null)
                {
                    // Use enumerator to get value
                    ResultBufferEnumerator enumerator = resBuff.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        TypedValue val = enumerator.Current;
                        // Group code 1000 is the XData string; the 1001 application-name entry is
                        // skipped. For a buffer of (1001,"APP"),(1000,"abc") the loop returns
                        // "abc".
                        if (val.TypeCode == 1000)
                        {
                            return val.Value.ToString();
                        }
                    }
                }
            }
            // Null means the application has no XData on the entity or has no string entry. The
            // transaction ends without Commit, which is harmless because nothing was changed.
            return null;
        }

        public static string GetXData(Entity ent, string nameAppXData)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                // The entity is not opened through this transaction, so the value is read from the
                // object exactly as the caller holds it.
                ResultBuffer resBuff = ent.GetXDataForApplication(nameAppXData);

                if (resBuff != null)
                {
                    ResultBufferEnumerator enumerator = resBuff.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        TypedValue val = enumerator.Current;
                        if (val.TypeCode == 1000)
                        {
                            return val.Value.ToString();
                        }
                    }
                }
            }
            return null;
        }

        public static void AddXData(ObjectId objectId, string nameAppXData, string valueAppXData)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)trans.GetObject(objectId, OpenMode.ForWrite);
                RegAppTable regTable = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead);

                // AutoCAD rejects XData whose application name is not registered in the
                // RegAppTable, so the name is registered before assignment.
                if (!regTable.Has(nameAppXData))
                {
                    // The table is opened for read and upgraded only when a new record must be
                    // added.
                    regTable.UpgradeOpen();
                    RegAppTableRecord reg = new RegAppTableRecord();
                    reg.Name = nameAppXData;
                    regTable.Add(reg);
                    // Hands the new record to the transaction so it is saved on Commit.
                    trans.AddNewlyCreatedDBObject(reg, true);
                }

                // Assigning a buffer that starts with this application name replaces only that
                // application's XData. Any earlier value is overwritten, and other applications'
                // data on the entity is kept.
                ent.XData = new ResultBuffer(
                    new TypedValue(1001, nameAppXData),
                    new TypedValue(1000, valueAppXData)
                );

                trans.Commit();
            }
        }

        public static void AddXData(Entity ent, string nameAppXData, string valueAppXData)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                RegAppTable regTable = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead);

                if (!regTable.Has(nameAppXData))
                {
                    regTable.UpgradeOpen();
                    RegAppTableRecord reg = new RegAppTableRecord();
                    reg.Name = nameAppXData;
                    regTable.Add(reg);
                    trans.AddNewlyCreatedDBObject(reg, true);
                }

                // Setting XData requires the caller to have the entity open for write.
                ent.XData = new ResultBuffer(
                    new TypedValue(1001, nameAppXData),
                    new TypedValue(1000, valueAppXData)
                );

                trans.Commit();
            }
        }

        public static void RemoveXData(ObjectId objectId, string nameAppXData)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Opened for read so that entities without this XData are never opened for
                    // write.
                    Entity ent = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
                    ResultBuffer resBuffer = ent.GetXDataForApplication(nameAppXData);

                    if (resBuffer != null)
                    {
                        ent.UpgradeOpen();
                        // Setting only the application name clears that application's XData
                        ent.XData = new ResultBuffer(new TypedValue(1001, nameAppXData));
                        resBuffer.Dispose();
                    }
                    // Commits even when nothing changed. That case arises when the application had
                    // no XData on the entity.
                    trans.Commit();
                }
                catch
                {
                    // Any exception rolls back the change and is swallowed, so the caller gets no
                    // sign that the removal failed.
                    trans.Abort();
                }
            }
        }
    }
}
