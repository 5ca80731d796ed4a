/*
 * Builds and queries an equipment-connection scheme in AutoCAD drawings. It declares shared static
 * acronym lists and record classes for drawing sections, containers, lines and equipment blocks,
 * plus a per-drawing context that bundles the document, database, transaction, lock and lookup
 * tables. A helper copies a block reference, found by its handle string, into another database
 * after checking its definition name. Several commands act on the active drawing: converting a
 * folder of DXF files to DWG, switching units to millimetres, and reading or writing Xrecords
 * stored under a key in entities' extension dictionaries. One of these commands searches model
 * space for blocks whose "BlockData" XML carries a given handle. The public static lists and
 * dictionaries are mutable state shared by every caller in the process.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;


namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Public static acronym lists are mutable and process-wide, so any change made by one
        /// caller is seen by all later callers.
        /// </summary>
        public static List<string> mainBlockDataAcronyms = new List<string>
        {
            "PU",       //ПУ1-30
            "URM"      //УРМ-2
    };
        public static List<string> secondLevelAcronyms = new List<string>
        {
            "ARK",      //ARK1-8
            "RFA",      //RFA1-16
            "CA"       //CA-3
    };

        /// <summary>
        /// "UG" is present both here and in powerAcronyms, so a membership test against either list
        /// succeeds for it.
        /// </summary>
        public static List<string> oneLineAcronyms = new List<string>
        {
            "SK",      //SK-1
            "UG"       //UG
    };

        public static List<string> powerAcronyms = new List<string>
        {
            "UG"       //UG
    };

        /// <summary>
        /// Two generators are created once, when the class is first used, so callers share their
        /// sequences instead of making a new Random per call.
        /// </summary>
        public static Random random = new Random();
        public static Random random10 = new Random();
        #region Структура подключения оборудования, новый
        #region новый
        /// <summary>
        /// Static collection shared across commands; the ObjectIds it holds are only meaningful for
        /// the database session they were taken from.
        /// </summary>
        public static ObjectIdCollection idsPolylines = new ObjectIdCollection();
        /// <summary>
        /// Maps a string key to the per-drawing context, so each open drawing can keep its own
        /// transaction and lookup tables.
        /// </summary>
        public static Dictionary<string, DwgBC> dict_dwgBC = new Dictionary<string, DwgBC>();
        /// <summary>
        /// One drawing section: a house name and floor number tied to an entity id and that
        /// entity's handle text.
        /// </summary>
        public class SectionRecord
        {
            public string HouseName;
            public int FloorNumber;
            public ObjectId ID;
            public string Handle;
        }
        /// <summary>
        /// One container entry; ParentHandle refers to another record's handle, which lets the
        /// records be linked into a hierarchy.
        /// </summary>
        public class ContainerRecord
        {
            public string Handle10;
            public string ParentHandle;
            public ObjectId ID;
            public string PositName;
        }
        /// <summary>
        /// A line entity with its name, type, layer and colour. There is no Equals or GetHashCode
        /// override, so sets and dictionaries compare instances by reference.
        /// </summary>
        public class LineData
        {
            public ObjectId id { get; set; }
            public string lineName { get; set; }
            public string type { get; set; }
            public string layerName { get; set; }
            public Color lineColor { get; set; }
        }
        /// <summary>
        /// One equipment block. Children and ChildrenRadio hold nested BlockData, so a root
        /// instance can carry a whole tree.
        /// </summary>
        public class BlockData
        {
            public string Type { get; set; }
            public string IdEquipment { get; set; }
            public string Acronym { get; set; }
            public string Handle10 { get; set; }
            public string Handle16 { get; set; }
            public string ParentHandle { get; set; }
            public string ParentHandle2 { get; set; }
            public string PositionNumber { get; set; }
            public string Position_name { get; set; }
            public string Line_names_in { get; set; }
            public string Line_names_out { get; set; }
            public string HouseName { get; set; }
            public int FloorNumber { get; set; }
            public Point3d Position { get; set; }
            public string Radiochannel { get; set; }
            public string LineName { get; set; }
            /// <summary>
            /// LineNames, Children, ChildrenRadio and both ClosedTo lists start empty, so callers
            /// can add to them without a null check.
            /// </summary>
            public List<string> LineNames { get; set; } = new List<string>();
            public List<BlockData> Children { get; set; } = new List<BlockData>();
            /// <summary>
            /// Computed on each read from Children only; entries in ChildrenRadio are not counted.
            /// </summary>
            public int ChildCount => Children.Count;
            public List<BlockData> ChildrenRadio { get; set; } = new List<BlockData>();
            /// <summary>
            /// MasterLinesTrue, MasterLinesFalse and ConnectedLines have no initializer, so they
            /// stay null until code assigns them.
            /// </summary>
            public List<LineData> MasterLinesTrue { get; set; }
            public List<LineData> MasterLinesFalse { get; set; }
            public List<LineData> ConnectedLines { get; set; }
            public bool IsHidden { get; set; }
            public string IsBranching { get; set; }
            public string BreakPosition { get; set; }
            public string Comment { get; set; }
            public List<ClosedTo> listClosedTo { get; set; } = new List<ClosedTo>();
            public List<ClosedTo> listClosedTo_NotExist { get; set; } = new List<ClosedTo>();
            public double Dx { get; set; }
            public double Dy { get; set; }
        }
        /// <summary>
        /// Context for one drawing, holding everything the scheme code needs to work on that
        /// drawing's database.
        /// </summary>
        public class DwgBC
        {
            public LineFinder lineFinderAll { get; set; }
            public Document doc { get; set; }
            public Database db { get; set; }
            /// <summary>
            /// The transaction and document lock are stored as properties rather than in a using
            /// block, so whichever code assigns them must commit and dispose them.
            /// </summary>
            public Transaction tr { get; set; }
            public DocumentLock docLock { get; set; }
            public DocumentType docType { get; set; }
            public HashSet<ObjectId> notvisitedLines_HashSet_idsAll { get; set; } = new HashSet<ObjectId>();
            /// <summary>
            /// Because LineData uses reference equality, two LineData objects describing the same
            /// entity both stay in this set.
            /// </summary>
            public HashSet<LineData> lineDatalist { get; set; } = new HashSet<LineData>();
            /// <summary>
            /// Two lookup tables for BlockData: one keyed by insertion point, one keyed by handle
            /// text.
            /// </summary>
            public Dictionary<Point3d, BlockData> dictionary_Point_BlockData { get; set; } = new Dictionary<Point3d, BlockData>();
            public Dictionary<string, BlockData> dictionary_Handle10_BlockData { get; set; } = new Dictionary<string, BlockData>();
            public List<ContainerRecord> unitsList { get; set; } = new List<ContainerRecord>();
            public List<SectionRecord> sectionList { get; set; } = new List<SectionRecord>();
        }
        public static partial class SmartBlockCopy
        {
            /// <summary>
            /// Умное копирование блока по логическому хэндлу
            /// </summary>
            public static ObjectId CopyBlockSmart(
               Database dbSource, Transaction trSource,
               Database dbDest, Transaction trDest,
               string blockHandle,
               Point3d insertionPointBl)
            {
                // Steps run in a fixed order: find the source reference, read its definition name,
                // reject names that fail CanCopyBlock, resolve a definition in the destination,
                // then insert the new reference. Any step that yields null or throws returns
                // ObjectId.Null, so the caller cannot tell which step failed.
                try
                {
                    BlockReference sourceBlock = GetBlockByHandle(dbSource, trSource, blockHandle);
                    if (sourceBlock == null)
                        return ObjectId.Null;

                    // The reference's own definition record is opened to get the block name; if
                    // the cast fails, the name falls back to "Unknown".
                    BlockTableRecord sourceBtr = trSource.GetObject(sourceBlock.BlockTableRecord,
                        OpenMode.ForRead) as BlockTableRecord;
                    // The "Unknown" fallback is non-empty, so it still goes through the
                    // system-block and anonymous-block checks in CanCopyBlock.
                    string blockName = sourceBtr?.Name ?? "Unknown";

                    if (!CanCopyBlock(blockName))
                        return ObjectId.Null;

                    // Both databases and transactions are passed, because the definition is read
                    // from the source and resolved or created in the destination.
                    ObjectId blockDefId = GetOrCreateBlockDefinition(
                        dbSource, trSource, dbDest, trDest, sourceBlock);

                    if (blockDefId.IsNull)
                        return ObjectId.Null;

                    // The source transaction is passed along with the source reference so the new
                    // reference can read data from the original.
                    return CreateBlockReference(
                        dbDest, trDest, blockDefId, sourceBlock, insertionPointBl, trSource);
                }
                catch (Exception ex)
                {
                    // Every exception is swallowed here and reported only as a null id.
                    return ObjectId.Null;
                }
            }

            /// <summary>
            /// Получение BlockReference по логическому хэндлу
            /// </summary>
            private static BlockReference GetBlockByHandle(
                Database db, Transaction tr, string handle)
            {
                // The handle text is converted to an ObjectId in the given database and the object
                // is opened for read. Only a BlockReference is returned.
                try
                {
                    // Missing database, missing transaction or empty handle text returns null
                    // before any lookup.
                    if (db == null || tr == null || string.IsNullOrEmpty(handle))
                        return null;

                    ObjectId blockId = RepStructShemaNew.HandleToObjectId(handle, db);

                    if (blockId.IsNull)
                        return null;

                    DBObject obj = tr.GetObject(blockId, OpenMode.ForRead);

                    if (obj is BlockReference blockRef)
                        return blockRef;

                    return null;
                }
                catch (System.FormatException)
                {
                    return null;
                }
                catch (Exception ex)
                {
                    return null;
                }
            }

            /// <summary>
            /// Проверка, можно ли копировать блок
            /// </summary>
            private static bool CanCopyBlock(string blockName)
            {
                // Empty names are rejected first, then system names, then anonymous names; only a
                // name that passes all three checks may be copied.
                if (string.IsNullOrEmpty(blockName))
                    return false;

                if (IsSystemBlock(blockName))
                {
                    return false;
                }

                if (IsAnonymousBlock(blockName))
                    return false;
                return true;
            }
        }
        #endregion
        #region найти самую левую, верхнюю точку в листе
        /// <summary>
        /// Finds the leftmost point in one pass, breaking ties on X by the larger Y. Example: for
        /// (5,1), (2,3), (2,7), the first point is the start; (2,3) replaces it because its X is
        /// smaller; (2,7) then wins because its X is equal within tolerance and 7 &gt; 3, so the
        /// result is (2,7).
        /// </summary>
        public static Point2d FindTopLeftPoint(List<Point2d> pts)
        {
            // A null or empty list returns (0,0), which cannot be told apart from a real point at
            // the origin.
            Point2d minLeftPoint = new Point2d(0, 0);
            if (pts != null && pts.Count > 0)
            {
                // Исходная точка
                minLeftPoint = pts[0];
                foreach (Point2d pt in pts)
                {
                    // Выбираем c минимальным X (самая левая)
                    // Если X одинаковые — берём с большим Y (самая верхняя)
                    if (pt.X < minLeftPoint.X || (Math.Abs(pt.X - minLeftPoint.X) < Tolerance.Global.EqualPoint && pt.Y > minLeftPoint.Y))
                    {
                        minLeftPoint = pt;
                    }
                }
            }           
            return minLeftPoint;
        }
        #endregion
        #region сортировка по имени линии
        /// <summary>
        /// Sorts in two passes, and because OrderBy is stable, the second pass keeps the
        /// alphabetical order inside each priority group. Example: "ШС2", "RS1", "X", "ДПЛС1",
        /// "ШС1" become "ДПЛС1", "RS1", "ШС1", "ШС2", "X".
        /// </summary>
        public static List<LineData> OrderByLineName(List<LineData> lineDatas)
        {
            List<string> lineNamesOrder = new List<string>() { "ДПЛС", "RS", "ШС", "P" };
            // A new list is produced and only the parameter is reassigned, so the caller's list is
            // left unchanged.
            lineDatas = lineDatas.OrderBy(obj => obj.lineName).ToList();
            lineDatas = lineDatas.OrderBy(d =>
            {
                for (int i = 0; i < lineNamesOrder.Count; i++)
                {
                    // The match is a case-insensitive substring test, and the first pattern in the
                    // list that matches wins. For example, a name containing both "RS" and "P"
                    // goes to the "RS" group.
                    if (d.lineName.IndexOf(lineNamesOrder[i], StringComparison.OrdinalIgnoreCase) >= 0)
                        return i; // чем меньше индекс, тем раньше обработка
                }
                return int.MaxValue; // если ничего не подошло — в конец
            }).ToList();
            return lineDatas;
        }
        #endregion
        #region my DXF
        /// <summary>
        /// Converts every *.dxf file in a chosen folder into a .dwg file next to it, with a .txt
        /// log for each file.
        /// </summary>
        [CommandMethod("my_dxf")]
        public static void my_dxf()
        {
            Document doc1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc1.Database;
            Editor ed = doc1.Editor;
            try
            {
                // If the folder dialog is cancelled, path keeps this initial value and the search
                // still runs against it.
                string path = "C:";
                int xxx = 0;
                FolderBrowserDialog browser = new FolderBrowserDialog();
                browser.Description = "Выберите папку с файлами *.dxf!";
                browser.ShowNewFolderButton = false;

                if (browser.ShowDialog() == DialogResult.OK)
                {
                    path = browser.SelectedPath;
                    MessageBox.Show(" browser.SelectedPath = " + path);
                }

                DirectoryInfo directory = new DirectoryInfo(path);
                FileInfo[] dxfs = directory.GetFiles("*.dxf");
                foreach (FileInfo dxf in dxfs)
                {
                    string fileName = System.IO.Path.GetFileName(dxf.FullName);
                    // Rebuilding the name from the folder and file name gives the same full path
                    // as dxf.FullName.
                    fileName = path + @"\" + fileName;
                    string dwgName = System.IO.Path.ChangeExtension(fileName, ".dwg");
                    string logName = System.IO.Path.ChangeExtension(fileName, ".txt");

                    // xxx counts the files converted so far, so each message shows the number of
                    // files processed before this one.
                    doc1.Editor.WriteMessage(xxx.ToString() + "fileName = " + dxf.Name + "\n");
                    // A database with no default drawing and no document attached gives DxfIn an
                    // empty target.
                    using (Database dbTemp = new Database(false, true))
                    {
                        dbTemp.DxfIn(fileName, logName);

                        // The DWG is written using the fixed DwgVersion value passed here, not the
                        // version of the active drawing.
                        dbTemp.SaveAs(dwgName, DwgVersion.AC1021);
                        xxx++;

                    }
                }
            }
            catch (Exception exx)
            {
                // One exception ends the whole loop, so the files left in the folder are not
                // converted.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(exx.ToString());
            }
        }
        #endregion
        #region Скрипт установки единиц чертежа в мм
        /// <summary>
        /// Sets four system variables in order; if one assignment fails, the ones after it are not
        /// set and the error message is printed instead.
        /// </summary>
        [CommandMethod("setMM")]
        public void SetMillimeterUnits()
        {
            try
            {
                // Устанавливаем систему измерений на метрическую
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MEASUREMENT", 1);
                // Устанавливаем единицы чертежа на миллиметры
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("INSUNITS", 4);
                // Устанавливаем формат отображения единиц измерения
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LUNITS", 2);
                // Устанавливаем точность измерений
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LUPREC", 2);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n✓ Единицы чертежа установлены в миллиметры.");
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n✗ Ошибка: " + ex.Message);
            }
        }
        #endregion
        #region my_print_xrecord
        /// <summary>
        /// Asks for a dictionary key and a selection, then prints the Xrecord text stored under
        /// that key for each selected entity.
        /// </summary>
        [CommandMethod("my_print_xrecord")]
        public static void my_print_xrecord()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;

                PromptStringOptions pso = new PromptStringOptions("\nИмя словаря: ");
                pso.AllowSpaces = true;
                // StringResult is used even when the prompt is not OK, so a cancelled prompt leads
                // to a lookup with whatever text the result holds.
                PromptResult pr = doc.Editor.GetString(pso);
                Application.ShowAlertDialog("Имя словаря: " + pr.StringResult);

                //#####################################################
                // Request for objects to be selected in the drawing area
                //#####################################################
                PromptSelectionResult selRes = doc.Editor.GetSelection();

                // If the prompt status is OK, objects were selected
                if ((selRes != null) && (selRes.Status == PromptStatus.OK))
                {
                    SelectionSet ss = selRes.Value;

                    List<string> attrValues = new List<string>();
                    foreach (SelectedObject so in ss)
                    {
                        if (so != null)
                        {
                            Entity e = tr.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                            if (e != null)
                            {
                                ObjectId oid = e.ObjectId;
                                // GetXrecord is given the key the user entered; entities with no
                                // matching Xrecord return null and are skipped.
                                ResultBuffer resBuf = GetXrecord(db, tr, oid, pr.StringResult);
                                if (resBuf != null)
                                {
                                    TypedValue[] Values = resBuf.AsArray();
                                    // Only the first TypedValue is read, so it must hold the XML
                                    // text.
                                    var stemp2 = Values[0].Value.ToString();

                                    // Create an XmlDocument object
                                    XmlDocument doc1 = new XmlDocument();
                                    // Load the XML content
                                    doc1.LoadXml(stemp2);

                                    ed.WriteMessage("\nXML Content: {0}", stemp2);
                                    XmlNode element = doc1.SelectSingleNode("//port");
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }
        #endregion
        #region my_change_xrecord
        /// <summary>
        /// Asks for a key, a text value and a selection, then stores the text as an Xrecord under
        /// that key on each selected entity.
        /// </summary>
        [CommandMethod("my_change_xrecord")]
        public static void my_change_xrecord()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                // имя словаря
                PromptStringOptions pso = new PromptStringOptions("\nИмя словаря: ");
                pso.AllowSpaces = true;
                PromptResult pr = doc.Editor.GetString(pso);
                Application.ShowAlertDialog("Имя словаря: " + pr.StringResult);
                string key1 = pr.StringResult;
                // данные
                PromptStringOptions pso2 = new PromptStringOptions("\nДанные для словаря: ");
                pso2.AllowSpaces = true;
                PromptResult pr2 = doc.Editor.GetString(pso2);
                Application.ShowAlertDialog("Данные для словаря: " + pr2.StringResult);
                string key2 = pr2.StringResult;
                // A single ResultBuffer with one text value is built once and handed to the write
                // for every selected entity.
                ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Text, key2));
                PromptSelectionResult selRes = doc.Editor.GetSelection();

                // If the prompt status is OK, objects were selected
                if ((selRes != null) && (selRes.Status == PromptStatus.OK))
                {
                    SelectionSet ss = selRes.Value;
                    foreach (SelectedObject so in ss)
                    {
                        if (so != null)
                        {
                            Entity e = tr.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                            if (e != null)
                            {
                                ObjectId oid = e.ObjectId;
                                if (rb != null)
                                {
                                    // SetXrecord_change starts its own transaction from the same
                                    // manager while this one is open. Its work is therefore nested
                                    // and only becomes permanent when this outer transaction
                                    // commits.
                                    ObjectId newDictItem = SetXrecord_change(oid, key1, rb);
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }
        #endregion
        #region SetXrecord change
        /// <summary>
        /// Makes sure the entity has an extension dictionary, then stores a new Xrecord under the
        /// key. SetAt replaces any existing entry with that key, so both branches end with resbuf
        /// stored as the current value. The id must belong to the active document, because that is
        /// the database used.
        /// </summary>
        public static ObjectId SetXrecord_change(ObjectId id, string key, ResultBuffer resbuf)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (doc.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //открываем объект что в параметре по блоку
                Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                if (ent != null)
                {
                    ObjectId dictId = ent.ExtensionDictionary;
                    if (dictId.IsNull)
                    {
                        // The entity was opened for read, so it is upgraded to write to create the
                        // dictionary and then downgraded again.
                        ent.UpgradeOpen();
                        ent.CreateExtensionDictionary();
                        ent.DowngradeOpen();
                    }
                    // ExtensionDictionary is read again here rather than using dictId, because
                    // dictId is still null when the dictionary was just created.
                    DBDictionary extDict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    if (!extDict.Contains(key))
                    {
                        try
                        {
                            extDict.UpgradeOpen();

                            Xrecord xRec = new Xrecord();
                            xRec.Data = resbuf;   //xRec object of dictionary
                            ObjectId newDictItem = extDict.SetAt(key, xRec);
                            // A new Xrecord must be registered with the transaction, or it is not
                            // committed together with the dictionary change.
                            tr.AddNewlyCreatedDBObject(xRec, true);

                            extDict.DowngradeOpen();

                            tr.Commit();
                            return newDictItem;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception exceptn)
                        {
                            // After an AutoCAD exception an alert is shown and execution falls
                            // through to return ObjectId.Null without committing.
                            Application.ShowAlertDialog("The following exception was caught: \n" + exceptn.Message + "\n Error adding Xrecord!\n");
                        }
                    }
                    else
                    {
                        extDict.UpgradeOpen();

                        Xrecord xRec = new Xrecord();
                        xRec.Data = resbuf;   //xRec object of dictionary
                        ObjectId newDictItem = extDict.SetAt(key, xRec);
                        tr.AddNewlyCreatedDBObject(xRec, true);

                        extDict.DowngradeOpen();

                        tr.Commit();
                        return newDictItem;
                    }
                }
                else tr.Dispose();
            }
            // Reached when the id is not an Entity or when the write failed; callers get a null id
            // in both cases.
            return ObjectId.Null;
        }
        #endregion
        #region my_FindParent
        /// <summary>
        /// Asks for a handle string and scans model-space block references that have a "BlockData"
        /// Xrecord. It prints the position of each block whose XML root "handle" attribute exactly
        /// equals the input.
        /// </summary>
        [CommandMethod("my_FindParent")]
        public void my_FindParent()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptStringOptions pso = new PromptStringOptions("\nПоиск блока по handle. Укажите handle блока(в 10 формате): ");
            pso.AllowSpaces = true;
            PromptResult pr = doc.Editor.GetString(pso);
            Application.ShowAlertDialog("поиск handle: " + pr.StringResult);
            string handleSearch = pr.StringResult;
            using (doc.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                string stemp2 = "";
                XmlDocument doc1 = new XmlDocument();
                BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // The transaction only reads, so returning early without a commit leaves the
                // drawing unchanged.
                if (blockTable == null || blockTable.IsErased) return;
                BlockTableRecord btr = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                if (btr == null || btr.IsErased) return;
                foreach (ObjectId btrId in btr)
                {
                    DBObject obj = tr.GetObject(btrId, OpenMode.ForRead);
                    if (obj == null || obj.IsErased) continue;
                    BlockReference blockReference = obj as BlockReference;
                    if (blockReference != null)
                    {
                        try
                        {
                            if (!blockReference.ExtensionDictionary.IsNull)
                            {
                                DBDictionary extDict = (DBDictionary)tr.GetObject(blockReference.ExtensionDictionary, OpenMode.ForRead, false);
                                if (extDict.Contains("BlockData"))
                                {
                                    // The id passed is the model-space entity currently being
                                    // scanned, so its own "BlockData" Xrecord is read.
                                    ResultBuffer rb = GetXrecord(db, tr, btrId, "BlockData");
                                    if (rb != null)
                                    {
                                        // handle10 is the entity's own handle as text from
                                        // Handle.ToString(), while the value compared against the
                                        // input comes from the XML attribute.
                                        string handle10 = blockReference.ObjectId.Handle.ToString();
                                        Point3d point_blf = new Point3d();
                                        point_blf = blockReference.Position;

                                        TypedValue[] Values = rb.AsArray();
                                        stemp2 = Values[0].Value.ToString();
                                        XmlDocument doc2 = new XmlDocument();
                                        doc2.LoadXml(stemp2);


                                        string handleXRecord = "";
                                        if (doc2.DocumentElement.HasAttribute("handle"))
                                        {
                                            handleXRecord = doc2.DocumentElement.Attributes["handle"].Value;
                                            // The comparison is ordinal and exact, and scanning
                                            // continues after a match, so every block carrying
                                            // that handle is printed. Nothing is printed if none
                                            // match.
                                            if (handleSearch == handleXRecord)
                                            {
                                                ed.WriteMessage("\nКоординаты блока handle16/handle10" + handle10 + "/" + handleXRecord +
                                                    " - " + blockReference.Position.X.ToString() + "," +
                                                    blockReference.Position.Y.ToString() + "," +
                                                    blockReference.Position.Z.ToString());
                                            }
                                        }
                                        else
                                        {
                                            // Blocks whose "BlockData" root has no "handle"
                                            // attribute are reported by their own handle and
                                            // skipped.
                                            ed.WriteMessage("\nУ объекта " + handle10 + " в словаре BlockData отсутствует атрибут handle!");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exx)
                        {
                            // The catch is inside the loop, so bad XML on one block is printed and
                            // the scan moves on to the next entity.
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(exx.ToString());
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
