/*
 * Builds a UGO report for the active drawing, either as an AutoCAD table placed inside a frame
 * block or as a PDF, Excel or Word export. MakeReportUGO is the entry point: it stores its
 * arguments in the static fields, runs GetUGOList, and then either draws the table through
 * DrawReportUGO or hands the list to an exporter. GetUGOList reads the project XML and scans the
 * listed drawings that match SearchList. For each one, CopyBlocksFromBase collects tagged block
 * references that pass IsSearchObject and clones them into the active database. GetUgoBlock
 * prepares a recolored "-UGOList" copy of each block with a PNG preview, which table cells and
 * exports use. The static fields must be set by MakeReportUGO first, because the other methods
 * read them as defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.IO;
using System.Security.Policy;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using TelroVex;
using Newtonsoft.Json;
using DataTable = System.Data.DataTable;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
namespace TelroVex
{
    /// <summary>
    /// Holds report settings in static fields shared by every method, so only one report can be
    /// built at a time.
    /// </summary>
    class RepUgo
    {
        /// <summary>
        /// Base width for the table's third column: MakeTable sets it to wight - 30 - 40. The
        /// default 420 gives 350. Once a frame is accepted, it becomes the chosen frame's MaxX.
        /// </summary>
        static int wight = 420;
        
        /// <summary>
        /// 0 opens the FrmFrame5 dialog; any other value opens FrmFrame3.
        /// </summary>
        private static int FormType = 0;
        /// <summary>
        /// 1 draws the table in the drawing; 2, 3 and 4 export to PDF, Excel and Word. Any other
        /// value only collects the list and prepares block images.
        /// </summary>
        private static int FormatType = 1;
        /// <summary>
        /// Default mode for IsSearchObject: 1 accepts every tagged object; other values keep only
        /// objects inside the SearchList polylines.
        /// </summary>
        private static int SearchType = 1;
        /// <summary>
        /// Search areas for the report. GetUGOList also uses their DwgID values to decide which
        /// project drawings to scan at all.
        /// </summary>
        public static List<SearchResultRecord> SearchList = new List<SearchResultRecord>();
        /// <summary>
        /// True when the FrmFrame5 dialog was used. DrawReportUGO then reserves 50 units of sheet
        /// height for the frame, instead of 65.
        /// </summary>
        static bool IsForm5 = true;
      
        /// <summary>
        /// Returns false when the frame dialog or the placement jig is cancelled, or when an export
        /// call reports failure. The form, search list and format arguments replace the static
        /// state before anything else runs.
        /// </summary>
        public static bool MakeReportUGO(int Form, List<SearchResultRecord> Search, int Format, int SearchT)
        {
            FormType = Form; 
            FormatType = Format;
            SearchList = Search;
            SearchType = SearchT;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // Drawing parameters are looked up by the drawing's file name; their Scale drives the
            // jig and all table offsets.
            StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));

            string BlockName = "";
            // A fresh GUID in "N" format (32 hex digits, no hyphens) after Globals.KeyReport gives
            // the frame block a name that no other report uses.
            string NewBlockName = Globals.KeyReport + Guid.NewGuid().ToString("N");
            if (FormatType == 1)
            {
                using (doc.LockDocument())
                {
                    // Decides in the finally block whether the transaction is committed or
                    // aborted. Every early return sets it to false first, so a cancelled dialog or
                    // jig leaves no half-built frame block behind.
                    bool success = true;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                            // Any definition already using this name is erased before the new
                            // record is added under it.
                            if (bt.Has(NewBlockName)) 
                            {
                                BlockTableRecord blDel = (BlockTableRecord)tr.GetObject(bt[NewBlockName], OpenMode.ForWrite);
                                blDel.Erase();
                                blDel.Dispose();
                            }
                            // The new record becomes the frame block definition. The block table
                            // is upgraded to write before Add, because it was opened for read.
                            using (BlockTableRecord btrRecord = new BlockTableRecord())
                            {
                                btrRecord.Name = NewBlockName;
                                bt.UpgradeOpen();
                                ObjectId btrId = bt.Add(btrRecord);
                                tr.AddNewlyCreatedDBObject(btrRecord, true);
                                // Starting sheet size; the dialog's MaxX and MaxY replace it
                                // before anything is drawn.
                                int TableMaxX = 0, TableMaxY = 0;
                                TableMaxX = 420;
                                TableMaxY = 297;
                                ObjectId TextStyleID = BaseUtils.IdTextStyle(db);
                                // 31 empty entries stand in for the frame field values until the
                                // dialog returns its own ValueList.
                                List<ClassValueList> ValueList = new List<ClassValueList>();
                                for (int i = 0; i < 31; i++)
                                {
                                    ValueList.Add(new ClassValueList("", ""));
                                }
                                string format = "";
                                bool frameSelected = false;
                                // Reopens the chosen dialog until the selected width is at least
                                // 297. A narrower choice shows a message and loops again; Cancel
                                // leaves the method with false.
                                while (!frameSelected)
                                {
                                    if (FormType == 0)
                                    {
                                        FrmFrame5 fr = new FrmFrame5();
                                        fr.IsFrame = false;
                                        fr.ReportName = "Таблица УГО";
                                        if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(fr) != DialogResult.OK)
                                        {
                                            success = false;
                                            return false;
                                        }
                                        ValueList = fr.ValueList;
                                        TableMaxX = fr.MaxX;
                                        TableMaxY = fr.MaxY;
                                        format = fr.format;
                                        // A ReportDirection of 0 lays later pages out along X; any
                                        // other value offsets them along Y.
                                        Globals.ReportDirectionRight = fr.ReportDirection == 0;
                                        if (TableMaxX >= 297)
                                        {
                                            // Remembers the form and width for DrawReportUGO and
                                            // MakeTable, which read them from the static fields.
                                            IsForm5 = true;
                                            wight = TableMaxX;
                                            frameSelected = true;
                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                    }
                                    else
                                    {
                                        FrmFrame3 fr = new FrmFrame3();
                                        fr.IsFrame = false;
                                        fr.ReportName = "Таблица УГО";
                                        if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(fr) != DialogResult.OK)
                                        {
                                            success = false;
                                            return false;
                                        }

                                        ValueList = fr.ValueList;
                                        TableMaxX = fr.MaxX;
                                        TableMaxY = fr.MaxY;
                                        format = fr.format;
                                        Globals.ReportDirectionRight = fr.ReportDirection == 0;
                                        if (TableMaxX >= 297)
                                        {
                                            // Same as the FrmFrame5 branch, but it marks the
                                            // FrmFrame3 layout, which reserves 65 units of height.
                                            IsForm5 = false;
                                            wight = TableMaxX;
                                            frameSelected = true;
                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show("Отчёт не помещается на лист выбранного формата. Выберите другой формат.", "Сообщение", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                    }
                                }

                                // Draws the frame geometry into the new block definition, sized by
                                // TableMaxX and TableMaxY.
                                Rep_Select.Frame_Draw(doc.Database, tr, btrRecord, TableMaxX, TableMaxY, TextStyleID,
                                    ValueList, format);
                                if (bt.Has(NewBlockName))
                                {
                                    // The frame reference is appended to the current space, so it
                                    // needs write access.
                                    BlockTableRecord space = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                                    BlockTableRecord btrFrame = (BlockTableRecord)tr.GetObject(bt[NewBlockName], OpenMode.ForRead);
                                    // The reference starts at the origin; the jig lets the user
                                    // move, rotate and scale it at the drawing's Scale, and
                                    // mLocation holds the picked point.
                                    BlockReference br = new BlockReference(new Point3d(), btrFrame.ObjectId);
                                    MoveRotationScaleJig jigEx = new MoveRotationScaleJig(new Point3d(), 1, Params.Scale);
                                    jigEx.AddEntity(br);
                                    // True means the user confirmed a placement; false cancels the
                                    // whole report.
                                    if (jigEx.Jig() == true)
                                    {
                                        List<ObjectId> newbrs = null;
                                        // The wait cursor covers the slow part, which reads other
                                        // drawings and builds the tables; finally restores it even
                                        // if that throws.
                                        Cursor.Current = Cursors.WaitCursor;
                                        try
                                        {
                                            List<UgoReport> UGOList1 = GetUGOList();
                                            // Returns the ids of the extra page frames created
                                            // when the table splits across pages.
                                            newbrs = DrawReportUGO(jigEx.mLocation, tr, btrRecord,
                                                TableMaxX, TableMaxY, TextStyleID,
                                                ValueList, UGOList1);
                                        }
                                        finally
                                        {
                                            // The extra page frames are added to the jig, so that
                                            // TransformEntities applies the same placement
                                            // transform to them as to the main frame.
                                            if (newbrs != null)
                                            {
                                                foreach (ObjectId id in newbrs)
                                                {
                                                    BlockReference newbr = (BlockReference)tr.GetObject(id,
                                                        OpenMode.ForWrite);
                                                    jigEx.AddEntity(newbr);
                                                }
                                            }

                                            Cursor.Current = Cursors.Default;
                                        }

                                        // The frame goes on the frames layer from the XML only
                                        // when CheckLayer confirms that layer. ColorIndex 256 sets
                                        // the color to ByLayer.
                                        StructLayer st = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                        if (BaseUtils.CheckLayer(doc.Database, tr, st.LayerName)) br.Layer = st.LayerName;
                                        br.ColorIndex = 256;
                                        space.AppendEntity(br);
                                        tr.AddNewlyCreatedDBObject(br, true);
                                        // Title block attributes are filled from the dialog values
                                        // once the reference has been added to the database.
                                        Rep_Select.BigFrame_FillAtributes(doc.Database, tr, br, TextStyleID, ValueList,
                                            TableMaxX);
                                        // Applies the jig's move, rotation and scale to the frame,
                                        // which until now sat at the origin.
                                        jigEx.TransformEntities();
                                    }
                                    else
                                    {
                                        success = false;
                                        return false;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any exception while building the frame makes the finally block abort
                            // the transaction.
                            success = false;
                        }
                        finally
                        {
                            if (success)
                            {
                                tr.Commit();
                            }
                            else
                            {
                                tr.Abort();
                            }
                        }
                    }
                }
            }
            else
            {
                // Export path: the list is collected first, then a "-UGOList" block and PNG are
                // prepared for each entry with a block name, and committed before the exporter
                // runs.
                List<UgoReport> UGOList = GetUGOList();
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        foreach (UgoReport ugo in UGOList)
                        {
                            if (ugo.BlockName != "")
                            {
                                BlockName = ugo.BlockName;
                                GetUgoBlock(BlockName, ugo.BlockID, tr, doc, db, bt);
                                string TempDefault = Globals.project_path + "\\Docs\\" + ugo.BlockName + "-UGOList.png";
                            }
                        }
                        tr.Commit();
                    }
                }

                // Each exporter receives the collected list; a false result from it is passed back
                // to the caller as false.
                if (FormatType == 2)
                {
                    if (!TablePDF.PDF(UGOList, 4)) return false;
                }

                if (FormatType == 3)
                {
                    if (!TableExel.Exel(UGOList, 2)) return false;
                }

                if (FormatType == 4)
                {
                    if (!TableWord.Word(UGOList, 3)) return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns an empty list when no project path is set or the project file is missing.
        /// Otherwise each project_file whose file_name, joined to project_path\Dwg\, equals some
        /// SearchList DwgID is scanned. A drawing already open in the editor is used directly; any
        /// other is read from disk into a side database. The result is sorted by UGOName.
        /// </summary>
        public static List<UgoReport> GetUGOList()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            string DocName = doc.Name;
            List<UgoReport> UGOList = new List<UgoReport>();
            XmlDocument project = new XmlDocument();
            DocumentCollection dm = Application.DocumentManager;

            if (Globals.project_path != "" && File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                project.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = project.DocumentElement;
                // "//project_file" matches these elements at any depth in the project XML.
                XmlNodeList files = root.SelectNodes("//project_file");
                foreach (XmlNode file in files)
                {
                    XmlNode filename = file.SelectSingleNode("file_name");
                    if (filename != null)
                    {
                        string docname = filename.InnerText;
                        bool found_dwg = false;
                        // Linear match on full path, so drawings without a search entry are
                        // skipped even when SearchType is 1.
                        foreach (SearchResultRecord result in SearchList)
                        {
                            if (result.DwgID == (Globals.project_path + "\\Dwg\\" + docname))
                            {
                                found_dwg = true;
                                break;
                            }
                        }
                        if (found_dwg)
                        {
                            Document docProject = BaseUtils.FindAcadDocByName(
                                Globals.project_path + "\\Dwg\\" + docname);
                            // The drawing is not open in the editor. CopyBlocksFromBase clones
                            // into the active drawing's database, so the active document is locked
                            // while the file is read into an in-memory Database.
                            if (docProject == null)
                            {
                                docProject = Application.DocumentManager.MdiActiveDocument;
                                using (docProject.LockDocument())
                                {
                                    using (Database DbProject = new Database(false, true))
                                    {
                                        using (Transaction tr = DbProject.TransactionManager.StartTransaction())
                                        {
                                            bool success = true;
                                            try
                                            {
                                                // A listed file that no longer exists on disk is
                                                // skipped; continue still runs the finally block and
                                                // disposes the transaction and database.
                                                if (!File.Exists(Globals.project_path + "\\Dwg\\" + docname))
                                                    continue;
                                                // Opens the file with FileShare.Read and an empty
                                                // password, without attaching it to an editor
                                                // document.
                                                DbProject.ReadDwgFile(
                                                    Globals.project_path + "\\Dwg\\" + docname,
                                                    FileShare.Read, true, "");
                                                CopyBlocksFromBase(DbProject, tr, db,
                                                    Globals.project_path + "\\Dwg\\" + docname,
                                                    ref UGOList);
                                            }
                                            catch
                                            {
                                                success = false;
                                            }
                                            finally
                                            {
                                                if (success)
                                                {
                                                    tr.Commit();
                                                }
                                                else
                                                {
                                                    tr.Abort();
                                                }
                                            }
                                        }
                                    }
                                }
                                // Skips the open-document branch below, which would otherwise scan
                                // this drawing a second time.
                                continue;
                            }

                            // The drawing is open in the editor, so its own Database is read under
                            // that document's lock.
                            using (docProject.LockDocument())
                            {
                                using (Transaction tr = docProject.Database.TransactionManager.StartTransaction())
                                {
                                    bool success = true;
                                    try
                                    {
                                        CopyBlocksFromBase(docProject.Database, tr, db,
                                            Globals.project_path + "\\Dwg\\" + docname, ref UGOList);
                                    }
                                    catch
                                    {
                                        success = false;
                                    }
                                    finally
                                    {
                                        if (success)
                                        {
                                            tr.Commit();
                                        }
                                        else
                                        {
                                            tr.Abort();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // String.CompareTo is culture-sensitive, so the order follows the current culture's
            // rules for UGOName.
            UGOList.Sort((UGO1, UGO2) => UGO1.UGOName.CompareTo(UGO2.UGOName));

            return UGOList;
        }
        /// <summary>
        /// Scans only the source model space. UGOList carries entries from earlier drawings, so a
        /// doc_code and block name pair found there again is not added twice. References for new
        /// entries are collected and cloned in one WblockCloneObjects call at the end, with
        /// DuplicateRecordCloning.Replace, so same-named records in the destination are replaced.
        /// </summary>
        public static void CopyBlocksFromBase(Database sourceDb, Transaction trSource, Database destDb,
            string DwgName, ref List<UgoReport> UGOList)
        {
            RXClass classforblockreference = RXObject.GetClass(typeof(BlockReference));

            XmlDocument xml = new XmlDocument();
            ObjectIdCollection AllEntsToClone = new ObjectIdCollection();
            BlockTable BlockTable_Source = trSource.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btrModelSpace_Source = trSource.GetObject(BlockTable_Source[BlockTableRecord.ModelSpace],
                OpenMode.ForRead) as BlockTableRecord;
            foreach (ObjectId Id in btrModelSpace_Source)
            {
                DBObject obj = trSource.GetObject(Id, OpenMode.ForRead);
                // Null or erased model space entries are skipped before any type test.
                if (obj == null || obj.IsErased) continue;

                if (obj is BlockReference)
                {
                    bool IsSearch = false;
                    BlockReference br = obj as BlockReference;
                    if (obj != null && !obj.IsErased)
                    {
                        // Whether the reference lies inside a search area, using the static
                        // SearchType and SearchList, with Globals.KeyUGO selecting the
                        // block-position test.
                        IsSearch = IsSearchObject(sourceDb, trSource, obj, DwgName, Globals.KeyUGO);
                    }

                    if (br != null & IsSearch == true)
                    {
                        string doc_code = "";

                        BlockTableRecord btr;
                        // For a dynamic block, the reference points to an anonymous definition, so
                        // the name is taken from the dynamic base definition instead.
                        if (br.IsDynamicBlock)
                        {
                            btr = trSource.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead)
                                as BlockTableRecord;
                        }
                        else
                        {
                            btr = trSource.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                        }
                        string BlockName = btr.Name;
                        // Names containing "*" are anonymous definitions and are left out of the
                        // report.
                        if (BlockName.IndexOf("*") >= 0) continue;

                        // The xrecord stored under Globals.KeyUGO holds XML text in its first
                        // TypedValue. The same XmlDocument is reloaded for every reference.
                        ResultBuffer rb = BaseUtils.GetXrecordByObject(trSource, obj, Globals.KeyUGO);
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            string str = tvs[0].Value.ToString();
                            xml.LoadXml(str);
                            XmlNode root = xml.DocumentElement;
                            if (root != null)
                            {
                                // A root without an "id" attribute gives an empty doc_code, and
                                // that reference is skipped.
                                doc_code = XmlUtils.GetAttributValue(root, "id", "");
                                if (doc_code != "")
                                {
                                    // The first reference seen for a doc_code and block name pair
                                    // wins; its ObjectId and drawing are kept, and later copies
                                    // are ignored.
                                    UgoReport found_doc = UGOList.Find(Item => Item.doc_code == doc_code
                                        && Item.BlockName == BlockName);
                                    if (found_doc == null)
                                    {
                                        string EquipmentID = XmlUtils.GetAttributValue(root, "equipment_id", "");
                                        string category = XmlUtils.GetAttributValue(root, "category", "");
                                        string address_count = XmlUtils.GetAttributValue(root, "address_count", "");
                                        string position_type = XmlUtils.GetAttributValue(root, "position_type", "");
                                        string position_name = XmlUtils.GetAttributValue(root, "position_name", "");
                                        string position_number = XmlUtils.GetAttributValue(root, "position_number", "");
                                        string name = XmlUtils.GetAttributValue(root, "name", "");
                                        string self_number = XmlUtils.GetAttributValue(root, "self_number", "");
                                        string acronym = XmlUtils.GetAttributValue(root, "acronym", "");

                                        // When a param named position_name exists, its
                                        // default_value replaces the root's acronym attribute.
                                        XmlNode param1 = root.SelectSingleNode(".//param[@name='position_name']");
                                        if (param1 != null)
                                        {
                                            acronym = XmlUtils.GetAttributValue(param1, "default_value", "");
                                        }

                                        string blockPath = XmlUtils.GetAttributValue(root, "path", "");
                                        string UgoName = UgoUtils.GetUgoName(blockPath, "", position_type, acronym, position_number, 
                                            address_count, self_number);
                                        UgoReport newUGO = new UgoReport(Id, BlockName, acronym, 
                                            XmlUtils.GetAttributValue(root, "id", ""), 
                                            name, doc_code, BaseUtils.GetDwgID(DwgName));
                                        UGOList.Add(newUGO);
                                        AllEntsToClone.Add(Id);
                                    }
                                }
                            }
                        }
                    }
                }
                obj.Dispose();
            }

            IdMapping iMapping = new IdMapping();
            // The collected references are cloned with the destination block table as owner; an
            // empty collection still goes through the call.
            sourceDb.WblockCloneObjects(AllEntsToClone, destDb.BlockTableId, iMapping,
                                        DuplicateRecordCloning.Replace, false);
        }


        /// <summary>
        /// Builds the table page by page. After each data row, CheckRowCountAndChangeTable tests
        /// the measured height. On overflow it returns the filled table for insertion and swaps in
        /// a fresh headed table framed by a new LittleTable_Draw block. The last table also gets a
        /// merged legend row. Returns the ids of those extra page frames.
        /// </summary>
        public static List<ObjectId> DrawReportUGO(Point3d InsertPoint, Transaction tr,
            BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID,
            List<ClassValueList> ValueList, List<UgoReport> UGOList)
        {
            List<ObjectId> newbr = new List<ObjectId>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Counts pages from 1; each inserted table advances it, and it sets the next page's
            // offset.
            int PageNumber = 1;
            double MaxHeight = MaxY;
            int rowHeight = 8;
            int colWidth = 10;
            double DeltaX = 0;
            double DeltaY = 0;
            // Usable table height is the sheet height minus the frame allowance. For MaxY 297,
            // that is 247 on FrmFrame5 and 232 on FrmFrame3; pages after the first switch to MaxY
            // - Globals.SpaceY.
            if (!IsForm5)
            {
                MaxHeight = MaxHeight - 65;
            }
            else
            {
                MaxHeight = MaxHeight - 50;
            }

            // The configured table text height is used both to measure table height and to format
            // inserted tables.
            StructTextSettings TextSettings = XmlUtils.GetTextSettings();
            double TextSize = TextSettings.TableTextHeight;
            StructDwgParam Params = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            using (doc.LockDocument())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                Table tb = new Table();
                try
                {
                    // Uses the drawing's current table style; rows and columns are then sized
                    // explicitly.
                    tb.TableStyle = db.Tablestyle;
                    tb.SetRowHeight(rowHeight);
                    tb.SetColumnWidth(colWidth);
                    tb.VerticalCellMargin = 0.5;
                    tb.HorizontalCellMargin = 0.5;
                    MakeTable(ref tb);
                    // Fill in the table
                    int j = 0;
                    foreach (UgoReport obj in UGOList)
                    {
                        j++;
                        // Each report entry appends one row at the bottom of the current page's
                        // table.
                        tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                        try
                        {
                            Cell cell = tb.Cells[tb.Rows.Count - 1, 0];
                            if (cell != null)
                            {
                                cell.Alignment = CellAlignment.TopCenter;
                                if (obj.BlockName != "")
                                {
                                    string BlockName = obj.BlockName;
                                    // Makes sure the recolored "<BlockName>-UGOList" definition
                                    // exists before the cell refers to it through the block table.
                                    GetUgoBlock(BlockName, obj.BlockID, tr, doc, db, bt);
                                    // Removes a "<BlockName>.png" left in the project Docs folder;
                                    // the preview GetUgoBlock writes has the "-UGOList.png" name
                                    // and is kept.
                                    string TempDefault = Globals.project_path + "\\Docs\\" + obj.BlockName + ".png";
                                    if (File.Exists(TempDefault))
                                    {
                                        File.Delete(TempDefault);
                                    }

                                    cell.BlockTableRecordId = bt[BlockName + "-UGOList"];
                                    cell.Alignment = CellAlignment.MiddleCenter;
                                    // Shows the block in the cell; with IsAutoScale off, the block
                                    // keeps its own scale instead of being fitted to the cell.
                                    cell.ContentLayout = CellContentLayout.StackedHorizontal | CellContentLayout.StackedVertical;
                                    if (cell.Contents.Count > 0)
                                    {
                                        cell.Contents[0].IsAutoScale = false;
                                    }
                                }
                            }

                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, obj.PositName, CellAlignment.MiddleCenter);
                            Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, obj.UGOName, CellAlignment.MiddleLeft);
                        }
                        catch
                        {
                        }
                        // BottomCount 5 is the extra row allowance kept for the end of the report.
                        // A non-null result is the finished page, and tb already refers to the new
                        // page's table.
                        Table tb1 = CheckRowCountAndChangeTable(ref tb, j, UGOList.Count, 5, ref newbr);
                        if (tb1 != null)
                        {
                            // Page k is shifted by (k - 1) times (MaxX + Globals.PageOffset) along
                            // X, or by the same multiple of MaxY + PageOffset along Y. The shift
                            // is scaled by Params.Scale, with the top edge at MaxY - 5 above the
                            // insertion point.
                            if (Globals.ReportDirectionRight)
                            {
                                DeltaX = (PageNumber - 1) * (MaxX + Globals.PageOffset);
                                DeltaY = 0;
                            }
                            else
                            {
                                DeltaX = 0;
                                DeltaY = (PageNumber - 1) * (MaxY + Globals.PageOffset);
                            }
                            Rep_Select.InsertAndFormatTable(doc, db, tr, tb1, InsertPoint, new Point3d(
                                InsertPoint.X + (Globals.LeftMargin * Params.Scale) + (DeltaX * Params.Scale), 
                                InsertPoint.Y + ((MaxY - 5) * Params.Scale) - (DeltaY * 
                                Params.Scale), InsertPoint.Z), Params.Scale, TextStyleID, TextSize);
                            PageNumber++;
                        }
                    }
                    
                    string TextForTable = "";
                    // Legend explaining the address notation shown in the designation column,
                    // added as the table's last row.
                    TextForTable = "\nХ / Буквенное обозначение / Y.Z, где:\n\nХ – «Родительский» адрес устройства.\nМожет состоять из:\n - одного числа(1 ARK Y.Z), что означает подключение устройства к Сириус/ С2000М;\n - нескольких чисел(1.3 BTH Y.Z), где первый адрес Сириуса/ пульта С2000М, следующий адрес контроллера, блока, к которому непосредственно подключено устройство.\n\nY – Номер линии связи.\nМожет состоять из:\n - одного числа(Х ARK 1.Z), что означает подключение устройства к одной линии связи;\n - нескольких чисел(Х ARK 1, 2.Z), что означает подключение устройства к двум линиям связи.\n\nZ – Порядковый номер устройства.Номер занятый устройством в линии связи.\nМожет состоять из:\n - одного числа(Х BTH Y. 10) означает, что подключенное устройство занимает один адрес;\n - нескольких чисел(Х SK Y. 10..14) означает, что подключенное устройство занимает несколько адресов.\n";
                    tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                    // The legend row is merged across all three columns, so its text spans the
                    // full table width.
                    tb.MergeCells(CellRange.Create(tb, tb.Rows.Count - 1, 0, tb.Rows.Count - 1, 2));
                    Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, TextForTable, CellAlignment.TopLeft);
                    if (Globals.ReportDirectionRight)
                    {
                        DeltaX = (PageNumber - 1) * (MaxX + Globals.PageOffset);
                        DeltaY = 0;
                    }
                    else
                    {
                        DeltaX = 0;
                        DeltaY = (PageNumber - 1) * (MaxY + Globals.PageOffset);
                    }
                    // The final table, which may be the only one, is placed on the current page
                    // with the same offset rule as the earlier pages.
                    Rep_Select.InsertAndFormatTable(doc, db, tr, tb, InsertPoint, new Point3d(
                        InsertPoint.X + (Globals.LeftMargin * Params.Scale) + (DeltaX * Params.Scale), 
                        InsertPoint.Y + ((MaxY - 5) * Params.Scale) - (DeltaY * Params.Scale), 
                        InsertPoint.Z), Params.Scale, TextStyleID, TextSize);
                }
                catch (System.Exception)
                {
                    // If building failed, three columns of 30, 40 and 200 are appended, so the
                    // width adjustment in finally has a column index 2 to set.
                    tb.InsertColumns(tb.Columns.Count, 30, 1);
                    tb.InsertColumns(tb.Columns.Count, 40, 1);
                    tb.InsertColumns(tb.Columns.Count, 200, 1);
                }
                finally
                {
                    double FirstColumnWidth = tb.ColumnWidth(0);
                    double SecondColumnWidth = tb.ColumnWidth(1);
                    // The third column fills what is left of the scaled sheet width after a
                    // 25-unit allowance. For example, MaxX 420, Scale 1 and columns 30 and 40 give
                    // 325.
                    double NewThirdColumnWidth = MaxX * Params.Scale - FirstColumnWidth - SecondColumnWidth - 25 * 
                        Params.Scale;
                    tb.Columns[2].Width = NewThirdColumnWidth;
                }
            }
            return newbr;

            // Local function sharing the outer locals: PageNumber, MaxHeight, DeltaX and DeltaY.
            // It returns null while the current page still fits. On a page break it draws the next
            // page frame, adds its id to newbrList, returns the full table, and through ref leaves
            // tb set to a new table that holds only the header.
            Table CheckRowCountAndChangeTable(ref Table tb, int RowNumber, int RowCount, int BottomCount, ref List<ObjectId> newbrList)
            {
                Table tbPart1 = null;
                if (PageNumber > 1)
                {
                    MaxHeight = MaxY - Globals.SpaceY;
                }

                // The table's rendered height, measured with the configured text style and height.
                double TableHeight = BaseUtils.CheckHeightTable(tb, TextSettings.TextName, 
                    TextSettings.TableTextHeight);
                bool isChangeTable = false;
                // The average row height is TableHeight / Rows.Count, and the page breaks when one
                // more average row would exceed MaxHeight. For example, 30 rows totalling 240 give
                // an average of 8, and 248 > 247 breaks on FrmFrame5.
                if (TableHeight + (1 * TableHeight / tb.Rows.Count) > MaxHeight)
                {
                    isChangeTable = true;
                }
                else
                {
                    // On the last or second-to-last row, BottomCount + 2 average rows are reserved
                    // for the legend. For example, 200 + 7 × 8 = 256 > 247, so the remaining rows
                    // and the legend move to a new page.
                    if (RowCount - RowNumber < 2)
                    {
                        if (TableHeight + ((BottomCount + 2) * TableHeight / tb.Rows.Count) > MaxHeight)
                        {
                            isChangeTable = true;
                        }
                    }
                }
                if (isChangeTable)
                {
                    // The new page uses PageNumber itself, not PageNumber - 1, because the outer
                    // loop only increments PageNumber after inserting the returned table.
                    if (Globals.ReportDirectionRight)
                    {
                        DeltaX = PageNumber * (MaxX + Globals.PageOffset);
                        DeltaY = 0;
                    }
                    else
                    {
                        DeltaX = 0;
                        DeltaY = -PageNumber * (MaxY + Globals.PageOffset);
                    }
                    // Draws the frame for the continuation page, numbered with PageNumber and
                    // filled from the dialog values.
                    ObjectId newbr1 = Rep_Select.LittleTable_Draw(new Point3d(DeltaX, DeltaY, InsertPoint.Z), tr, 
                        db, PageNumber, MaxX, MaxY, Params.Scale, TextStyleID, ValueList);
                    newbrList.Add(newbr1);
                    // The replacement table gets the same style, sizes and header as the first
                    // one, positioned on the new page.
                    Table tb1 = new Table();
                    try
                    {
                        tb1.TableStyle = db.Tablestyle;
                        tb1.SetRowHeight(rowHeight);
                        tb1.SetColumnWidth(colWidth);
                        tb1.VerticalCellMargin = 0.5;
                        tb1.HorizontalCellMargin = 0.5;
                        tb1.Position = new Point3d(InsertPoint.X + (Globals.LeftMargin * Params.Scale) + (DeltaX * 
                            Params.Scale), InsertPoint.Y + ((MaxY - 5) * Params.Scale) 
                            - (DeltaY * Params.Scale), InsertPoint.Z);
                        MakeTable(ref tb1);
                    }
                    finally
                    {
                        double FirstColumnWidth = tb.ColumnWidth(0);
                        double SecondColumnWidth = tb.ColumnWidth(1);
                        // The finished page's third column is sized from the unscaled MaxX with a
                        // 25-unit allowance; for MaxX 420 and columns 30 and 40, that gives 325.
                        double NewThirdColumnWidth = MaxX - FirstColumnWidth - SecondColumnWidth - 25;
                        tb.Columns[2].Width = NewThirdColumnWidth;
                        tbPart1 = tb;
                        tb = tb1;
                    }
                }
                return tbPart1;
            }

            // Shapes a new table into the header: a 16-high title row, columns of 30, 40 and wight
            // - 70, a row numbering the columns 1 to 3, then one empty row before the data. For
            // wight 420, the third column is 350.
            void MakeTable(ref Table tb)
            {
                tb.InsertRows(tb.Rows.Count, 16, 1);
                double cellThirdWidth = wight - 30 - 40;
                tb.InsertColumns(tb.Columns.Count, 30, 1);
                tb.InsertColumns(tb.Columns.Count, 40, 1);
                tb.InsertColumns(tb.Columns.Count, cellThirdWidth, 1);
                // Deleting the first column and row drops the table's starting cells, so only the
                // inserted columns and the title row remain.
                tb.DeleteColumns(0, 1);
                tb.DeleteRows(0, 1);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "УГО", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "Позиционное обозначение", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "Наименование оборудования", CellAlignment.MiddleCenter);
                tb.InsertRows(tb.Rows.Count, rowHeight, 1);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 0, "1", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 1, "2", CellAlignment.MiddleCenter);
                Rep_Select.InnerCell(tb, tb.Rows.Count - 1, 2, "3", CellAlignment.MiddleCenter);
                tb.InsertRows(tb.Rows.Count, rowHeight, 1);
            }
        }


        /// <summary>
        /// Makes sure the active drawing has a "&lt;BlockName&gt;-UGOList" definition whose
        /// entities all carry the report color, refreshes its preview icon, and saves it as a PNG
        /// in the project Docs folder. Any exception ends the method silently, so callers cannot
        /// tell whether the block or image was produced.
        /// </summary>
        public static void GetUgoBlock(string BlockName, string BlockID, Transaction tr, Document doc, Database db,
            BlockTable bt)
        {
            try
            {
                bool NewBlock = false;
                // The equipment entry for BlockID names a layer; that layer's color and color_f
                // attributes in the settings give the default colors.
                string color = XmlUtils.GetAttributValue(Globals.xmlSettings.SelectSingleNode("//layer[@id='" + 
                    XmlUtils.GetAttributValue(Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + 
                    BlockID + "']"), "layer", "") + "']"), "color", "");
                string color_font = XmlUtils.GetAttributValue(Globals.xmlSettings.SelectSingleNode("//layer[@id='" +
                    XmlUtils.GetAttributValue(Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + 
                    BlockID + "']"), "layer", "") + "']"), "color_f", "");

                // A UGO entry for the same id overrides either color, unless that value is "256"
                // or the attribute is missing.
                XmlNode color_word = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + BlockID + "']");
                if (color_word != null)
                {
                    string new_color = XmlUtils.GetAttributValue(color_word, "color", "256");
                    if (new_color != "256")
                    {
                        color = new_color;
                    }

                    string new_color_word = XmlUtils.GetAttributValue(color_word, "color_f", "256");
                    if (new_color_word != "256")
                    {
                        color_font = new_color_word;
                    }
                }


                // When the block name matches the base library block file for this id, the color_f
                // value is used instead of color.
                bool IsBase = (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlBlockName(BlockID, true)) == BlockName);

                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                ObjectId DestId = ObjectId.Null;
                // Starts as a record outside the database; a found or inserted definition replaces
                // it.
                BlockTableRecord BlockTableExists = new BlockTableRecord();
                if (IsBase)
                {
                    color = color_font;
                }

                if (bt.Has(BlockName + "-UGOList"))
                {
                    DestId = bt[BlockName + "-UGOList"];
                    BlockTableExists = (BlockTableRecord)tr.GetObject(bt[BlockName + "-UGOList"], OpenMode.ForRead);
                    // Comments records the last color applied to this copy; a different color
                    // updates the marker. The entity recoloring below runs either way.
                    if (BlockTableExists.Comments != color)
                    {
                        BlockTableExists.UpgradeOpen();
                        BlockTableExists.Comments = color;
                        NewBlock = true;
                    }
                }
                else
                {
                    string NameBlockXml = "";
                    if (IsBase)
                    {
                        NameBlockXml = XmlUtils.GetXmlBlockName(BlockID, true);
                    }
                    else
                    {
                        NameBlockXml = XmlUtils.GetXmlBlockName(BlockID, false);
                    }

                    string PathForBoundleFiles = Globals.install_path + "\\Blocks\\" + NameBlockXml;
                    using (Database dbLib = new Database(false, true))
                    {
                        if (File.Exists(PathForBoundleFiles))
                        {
                            try
                            {
                                dbLib.ReadDwgFile(PathForBoundleFiles, FileShare.Read, true, "");
                                // Database.Insert copies the library drawing into the active
                                // database as a block definition named "<BlockName>-UGOList".
                                ObjectId DestIdUgo = db.Insert(BlockName + "-UGOList", dbLib, true);
                                BlockTableExists = (BlockTableRecord)tr.GetObject(bt[BlockName + "-UGOList"],
                                   OpenMode.ForWrite);
                            }
                            catch (System.Exception e)
                            {
                                // A library file that cannot be read is reported on the command
                                // line; the method then continues with whatever BlockTableExists
                                // holds.
                                doc.Editor.WriteMessage("error - " + e.Message);
                            }
                        }
                    }
                }

                Color UgoColor = new Color();
                // Values below 10 are used as color indexes; larger ones must fit in a byte and
                // are turned into RGB by ColorByte_To_RGB. An empty, non-numeric or out-of-byte
                // value throws and ends the method.
                if (int.Parse(color) < 10)
                {
                    UgoColor = Color.FromColorIndex(ColorMethod.ByAci, Int16.Parse(color));
                }
                else
                {
                    byte NumColor = Byte.Parse(color);
                    StructRGB rgb_value = UtilsGraphic.ColorByte_To_RGB(NumColor);
                    UgoColor = Color.FromRgb(rgb_value.Red, rgb_value.Green, rgb_value.Blue);
                }


                // Every entity directly in the definition gets the same color, so all references
                // to it show the report color.
                foreach (ObjectId objId in BlockTableExists)
                {
                    Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForWrite);
                    ent.Color = UgoColor;
                }

                // The definition is upgraded to write if needed, because its PreviewIcon is
                // replaced with the image rendered by GetImageUgo.
                System.Drawing.Bitmap image = BlockTableExists.PreviewIcon;
                if (!BlockTableExists.IsWriteEnabled)
                    BlockTableExists.UpgradeOpen();
                image = BaseUtils.GetImageUgo(BlockTableExists);
                BlockTableExists.PreviewIcon = image;
                if (image != null)
                {
                    // File.Create overwrites an earlier "<BlockName>-UGOList.png" of the same
                    // name.
                    using (FileStream png = File.Create(Globals.project_path + "\\Docs\\" + BlockName + "-UGOList.png"))
                        image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// A SearchType_F of 123 means use the static SearchType, and a null list means use the
        /// static SearchList. Mode 1 accepts any object; otherwise the first search entry for the
        /// same DwgID whose polyline contains the object gives true. A key other than
        /// Globals.KeyUGO or Globals.KeyCabel never matches.
        /// </summary>
        public static bool IsSearchObject(Database db, Transaction tr, DBObject obj, string DwgID, string Key, 
            int SearchType_F = 123, List<SearchResultRecord> SearchList_F = null)
        {
            bool result = false;
            if (SearchType_F == 123) SearchType_F = SearchType;
            if (SearchList_F == null) SearchList_F = SearchList;
            if (SearchType_F == 1)
            {
                result = true;
            }
            else
            {
                foreach (SearchResultRecord item in SearchList_F)
                {
                    // Only search areas drawn in the same drawing as the object are considered.
                    if (item.DwgID != DwgID) continue;

                    Polyline search_polyline = null;
                    // An entry with a handle is resolved in this database and must be a live
                    // Polyline. An entry without a handle uses its stored polyline entity
                    // directly.
                    if (item.Handle != "")
                    {
                        ObjectId search_id = BaseUtils.GetObjectIDByHandle(db, item.Handle);
                        if (search_id != ObjectId.Null && !search_id.IsErased)
                        {
                            DBObject search_obj = tr.GetObject(search_id, OpenMode.ForRead);
                            if (search_obj != null && !search_obj.IsErased && search_obj is Polyline)
                            {
                                search_polyline = search_obj as Polyline;
                            }
                        }
                    }
                    else
                    {
                        search_polyline = item.ent;
                    }
                    if (search_polyline != null)
                    {
                        // For UGO blocks, only the insertion point is tested, so a block that
                        // sticks out of the area still counts.
                        if (Key == Globals.KeyUGO)
                        {
                            if (!(obj is BlockReference))
                                continue;
                            BlockReference br = (BlockReference)obj;
                            Point3d UGO_Point = br.Position;
                            bool found_inside = UtilsGraphic.IsPointInside(UGO_Point, search_polyline);
                            if (!found_inside)
                                continue;
                            result = true;
                            break;
                        }
                        else if (Key == Globals.KeyCabel && obj is Line)
                        {
                            Line line = obj as Line;
                            Point3d startPt = line.StartPoint;
                            Point3d endPt = line.EndPoint;
                            bool found_inside_start = UtilsGraphic.IsPointInside(startPt, search_polyline);
                            bool found_inside_end = UtilsGraphic.IsPointInside(endPt, search_polyline);
                            if (!found_inside_start || !found_inside_end)
                                continue;
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
