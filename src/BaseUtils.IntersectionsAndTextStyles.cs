/*
 * Provides drawing helpers that work on the active AutoCAD database and the plugin's XML settings.
 * The helpers toggle crossing symbols where cable lines cross communication lines, make sure the
 * "TelroVex" text style exists, find the block reference nearest a point, collect distinct segment
 * endpoints, read equipment symbol data from extension dictionaries into a report list, and keep
 * the segments that touch a symbol. ShowIntersections first reads cables through
 * GetDataFromDrawing, then builds a layer filter from the settings, and then inserts or deletes a
 * symbol at each crossing, driven by the shared Globals.IsIntersections flag. IdTextStyle depends
 * on LoadTextStyles to create the style when the drawing lacks it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;



using System.Windows.Media.Media3D;

namespace TelroVex
{
    public static partial class BaseUtils
    {

        /// <summary>
        /// Works as a toggle. While Globals.IsIntersections is false, it inserts
        /// Globals.ArcBlockName at each new crossing. While the flag is true, it deletes the block
        /// at each crossing instead. The flag is flipped only after every cable is processed, so
        /// consecutive calls alternate between adding and removing the symbols.
        /// </summary>
        public static void ShowIntersections()
        {
            Document dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Drawing parameters are looked up by the drawing's file name. The scale is later
            // passed to InsertBlockAtPoint for each symbol.
            StructDwgParam curDwgParam = XmlUtils.GetDwgParams(Path.GetFileName(dm.Name));
            double mScale = curDwgParam.Scale;

            using (DocumentLock l = dm.LockDocument())
            {
                Editor editor1 = dm.Editor;
                Database objDb = dm.Database;
                List<StructCabel> CabelDataList = new List<StructCabel>();
                List<UgoRecord> UgoList = new List<UgoRecord>();
                // cpoints collects crossing points across all cables, so a point found from two
                // different cables is handled only once. points is a scratch buffer that is
                // refilled for each pair of lines.
                Point3dCollection cpoints = new Point3dCollection();
                Point3dCollection points = new Point3dCollection();

                //находим все типы слоев, где пометить крестами

                using (Transaction objTrans = objDb.TransactionManager.StartTransaction())
                {
                    // Any failure while reading the drawing data is swallowed. CabelDataList may
                    // then be empty or partial, and the later loop simply handles fewer cables.
                    // The transaction is disposed without Commit.
                    try
                    {
                        GetDataFromDrawing(GetDwgID(dm.Name), objDb, objTrans, ref CabelDataList, ref UgoList);
                    }
                    catch { }
                }


                // Builds the list of communication layers: a layer from the settings counts only
                // if its section is "Линия коммуникации" and the drawing actually has that layer.
                // scommunc joins their names with commas, because the layer-name selection filter
                // treats a comma-separated string as a list of alternatives.
                List<string> lcommunc = new List<string>();
                string scommunc = "";
                using (Transaction objTrans1 = objDb.TransactionManager.StartTransaction())
                {
                    LayerTable objLTable = (LayerTable)objTrans1.GetObject(objDb.LayerTableId, OpenMode.ForRead);
                    XmlNodeList lst_xnl = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers").ChildNodes;
                    foreach (XmlNode xn in lst_xnl)
                    {
                        string code_line = XmlUtils.GetAttributValue(xn, "code", "");
                        string code_section = XmlUtils.GetAttributValue(xn, "section", "");
                        if (objLTable.Has(code_line) && code_section == "Линия коммуникации")
                        {
                            lcommunc.Add(code_line);
                            scommunc = scommunc + code_line + ",";
                        }
                    }
                }
                // Drops the trailing comma, so "A,B," becomes "A,B". An empty string stays empty.
                if (scommunc.Length > 0) scommunc = scommunc.Substring(0, scommunc.Length - 1);


                foreach (StructCabel cabel in CabelDataList)
                {
                    // Cables with no drawing object have nothing to intersect and are skipped.
                    if (cabel.ID != ObjectId.Null)
                    {
                        // Each cable gets its own transaction. A failure on one cable aborts only
                        // that cable's changes, and the loop moves on to the next cable.
                        using (Transaction objTrans = objDb.TransactionManager.StartTransaction())
                        //уже есть объект находим пересечения

                        {
                            try
                            {
                                Line mline = objTrans.GetObject(cabel.ID, OpenMode.ForRead) as Line;
                                Point3dCollection mpoints = new Point3dCollection();

                                // len is the planar length between the cable's stored start and
                                // end points. Z is ignored.
                                double len = Math.Sqrt((cabel.StartPoint.Value.X - cabel.EndPoint.Value.X) * (cabel.StartPoint.Value.X - cabel.EndPoint.Value.X) +
                                   (cabel.StartPoint.Value.Y - cabel.EndPoint.Value.Y) * (cabel.StartPoint.Value.Y - cabel.EndPoint.Value.Y));

                                // Offsets each endpoint by one drawing unit along the unit normal
                                // (-dy, dx)/len, on both sides. For a cable from (0,0) to (10,0),
                                // len is 10 and the points are (0,1), (0,-1), (10,1), (10,-1). The
                                // fence below passes through them in that order.
                                mpoints.Add(new Point3d(cabel.StartPoint.Value.X - (cabel.EndPoint.Value.Y - cabel.StartPoint.Value.Y) / len,
                                    cabel.StartPoint.Value.Y + (cabel.EndPoint.Value.X - cabel.StartPoint.Value.X) / len, 0));
                                mpoints.Add(new Point3d(cabel.StartPoint.Value.X + (cabel.EndPoint.Value.Y - cabel.StartPoint.Value.Y) / len,
                                    cabel.StartPoint.Value.Y - (cabel.EndPoint.Value.X - cabel.StartPoint.Value.X) / len, 0));
                                mpoints.Add(new Point3d(cabel.EndPoint.Value.X - (cabel.EndPoint.Value.Y - cabel.StartPoint.Value.Y) / len,
                                    cabel.EndPoint.Value.Y + (cabel.EndPoint.Value.X - cabel.StartPoint.Value.X) / len, 0));
                                mpoints.Add(new Point3d(cabel.EndPoint.Value.X + (cabel.EndPoint.Value.Y - cabel.StartPoint.Value.Y) / len,
                                     cabel.EndPoint.Value.Y - (cabel.EndPoint.Value.X - cabel.StartPoint.Value.X) / len, 0));

                                TypedValue[] tvs;

                                // With communication layers found, the filter ANDs "entity is a
                                // LINE" with "layer is one of scommunc". Without them, any LINE on
                                // any layer qualifies.
                                if (lcommunc.Count > 0)
                                {
                                    tvs = new TypedValue[4] { new TypedValue((int)DxfCode.Operator, "<and"),
                                                         new TypedValue((int)DxfCode.Start, "LINE"),
                                                         new TypedValue((int)DxfCode.LayerName, scommunc),new TypedValue((int)DxfCode.Operator, "and>")};

                                }
                                else
                                {
                                    tvs = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "LINE") }; 
                                }

                                

                                SelectionFilter sfil = new SelectionFilter(tvs);

                                PromptSelectionResult lassoResRec = editor1.SelectCrossingPolygon(mpoints, sfil);
                                // The fence selection returns every matching line the path
                                // touches, including the cable's own line, which is excluded
                                // further down.
                                PromptSelectionResult psr = editor1.SelectFence(mpoints, sfil);

                                if (psr.Status == PromptStatus.OK)
                                {
                                    foreach (SelectedObject sobj in psr.Value)
                                    {
                                        DBObject objcross = objTrans.GetObject(sobj.ObjectId, OpenMode.ForRead);
                                        if (objcross != null)
                                        {
                                            Line lcross = objcross as Line;

                                            // Skips the cable's own line and any polyline, so only
                                            // other lines are intersected with the cable.
                                            if (mline != lcross && !(objcross is Autodesk.AutoCAD.DatabaseServices.Polyline))
                                            {
                                                points.Clear();
                                                // OnBothOperands reports only points that lie on
                                                // both actual segments, not on their extensions.
                                                mline.IntersectWith(lcross, Intersect.OnBothOperands, points, IntPtr.Zero, IntPtr.Zero);

                                                foreach (Point3d p in points)
                                                {
                                                    // A point equal to an endpoint of either line is
                                                    // ignored, so lines that only meet end to end get no
                                                    // symbol. The cpoints check keeps one symbol per
                                                    // crossing.
                                                    if (p != mline.StartPoint && p != mline.EndPoint && p != lcross.StartPoint && p != lcross.EndPoint && cpoints.IndexOf(p) < 0)
                                                    {
                                                        cpoints.Add(p);
                                                        if (!Globals.IsIntersections)//вставляем символ
                                                        {
                                                            // WIPEOUTFRAME is set to 0 before each insert, which
                                                            // hides the frames of wipeout objects.
                                                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("WIPEOUTFRAME", 0);
                                                            // The symbol is rotated to the cable's direction,
                                                            // placed on the cable's layer, and scaled by the
                                                            // drawing scale read at the start.
                                                            double ang = UtilsGraphic.GetAngleBetweenTwoPoints(mline.StartPoint, mline.EndPoint);
                                                            InsertBlockAtPoint(dm, objTrans, p, Globals.ArcBlockName, Globals.ArcBlockPath, Globals.ArcBlockHash, mline.Layer, mScale, ang);
                                                        }
                                                        else
                                                        {//удаляем символ
                                                            DeleteBlockAtPosition(dm, p, Globals.ArcBlockName);
                                                        }
                                                    }
                                                }
                                                // The crossing line is passed to MoveObjectDown
                                                // after its crossings with this cable are handled.
                                                MoveObjectDown(objTrans, objcross as Line);

                                            }
                                        }
                                    }
                                }

                                MoveObjectDown(objTrans, mline);

                                // Commit is reached only when nothing above threw. Otherwise the
                                // catch aborts, and every symbol inserted or deleted for this
                                // cable is rolled back.
                                objTrans.Commit();
                            }
                            catch
                            {
                                objTrans.Abort();
                            }
                        }
                    }
                }
            }
            // The message reports the new state: "on" after a run that inserted symbols, "off"
            // after a run that deleted them.
            Globals.IsIntersections = !Globals.IsIntersections;
            if (Globals.IsIntersections)
                dm.Editor.WriteMessage("on \n");
            else dm.Editor.WriteMessage("off \n");
        }


        /// <summary>
        /// Returns the id of the "TelroVex" text style, creating it from the settings first when the
        /// drawing lacks it.
        /// </summary>
        public static ObjectId IdTextStyle(Database DB)
        {
            ObjectId ObjRezID = ObjectId.Null;
            using (Transaction tr = DB.TransactionManager.StartTransaction())
            {
                TextStyleTable objTSTable = (TextStyleTable)tr.GetObject(DB.TextStyleTableId, OpenMode.ForRead);


                if (objTSTable.Has("TelroVex"))
                {
                    ObjRezID = objTSTable["TelroVex"];
                }
                else
                {
                    // LoadTextStyles opens its own transaction, nested in tr, and commits it only
                    // if it added the style. The table is then read again so the new record is
                    // visible.
                    LoadTextStyles(DB);
                    objTSTable = (TextStyleTable)tr.GetObject(DB.TextStyleTableId, OpenMode.ForRead);
                    // If LoadTextStyles returned without creating the style, for example because
                    // the settings are empty, this indexer lookup of a missing name throws rather
                    // than returning Null.
                    ObjRezID = objTSTable["TelroVex"];
                }
                tr.Commit();
            }
            return ObjRezID;
        }
        /// <summary>
        /// Creates the "TelroVex" style from the text settings, with Arial as its font; an existing
        /// style of that name is left as it is.
        /// </summary>
        public static void LoadTextStyles(Database DB)
        {
            bool shouldCommit = false;
            TextStyleTableRecord tstrec;
            string sname = "TelroVex";
            XmlNode _xml = Globals.xmlSettings;
            // Empty settings mean no text parameters, so the method leaves the drawing untouched.
            if (_xml.InnerText == null || _xml.InnerText == "") 
                return;
            StructTextSettings TextSettings = XmlUtils.GetTextSettings();
            double th = TextSettings.TextHeight;
            double angl = TextSettings.TextAngle;
            // TextCompression becomes the style's width factor (XScale). TextAngle is given in
            // degrees and converted below.
            double fact = TextSettings.TextCompression;
            string font = "Arial";


            using (Transaction pTrans = DB.TransactionManager.StartTransaction())
            {
                BlockTable pblTbl = (BlockTable)pTrans.GetObject(DB.BlockTableId, OpenMode.ForRead);
                BlockTableRecord acBlkTblRec = (BlockTableRecord)pTrans.GetObject(pblTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);



                TextStyleTable textTable = (TextStyleTable)pTrans.GetObject(DB.TextStyleTableId, OpenMode.ForRead);
                // Only a missing style is created. An existing "TelroVex" style keeps its current
                // font, height and slant.
                if (!textTable.Has(sname))
                {

                    // The table was opened for read and must be upgraded to write before Add.
                    textTable.UpgradeOpen();
                    using (tstrec = new TextStyleTableRecord())
                    {
                        tstrec.Font = new FontDescriptor(font, false, false, 0, 34);
                        tstrec.Name = sname;
                        tstrec.XScale = fact;
                        // Degrees to radians. For example, 15° becomes 15·π/180 ≈ 0.2618.
                        tstrec.ObliquingAngle = angl * Math.PI / 180;
                        tstrec.TextSize = th;
                        textTable.Add(tstrec);
                        pTrans.AddNewlyCreatedDBObject(tstrec, true);
                        shouldCommit = true;
                    }
                }
                // Committing only when a record was added; otherwise aborting, which leaves the
                // database unchanged.
                if (shouldCommit)
                    pTrans.Commit();
                else
                    pTrans.Abort();
            }
        }
        /// <summary>
        /// Scans the current space, not necessarily model space, for the block reference whose
        /// insertion point is closest to ppr. Only references within MAX_DISTANCE·Scale count; with
        /// Scale 100 the radius is 300 units. Returns ObjectId.Null when no reference is that
        /// close.
        /// </summary>
        public static ObjectId GetNearestObject(Database db, Transaction tr, Point3d ppr, double Scale)
        {
            const double MAX_DISTANCE = 3.0;
            ObjectId blocid = ObjectId.Null;
            RXClass blkRef = RXObject.GetClass(typeof(BlockReference));
            BlockTableRecord ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
            double dist = 0;
            foreach (ObjectId id in ms)
            {
                // Comparing the class of the id avoids opening entities that are not block
                // references.
                if (id.ObjectClass == blkRef)
                {
                    BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (br != null)
                    {
                        double fi = br.Position.DistanceTo(ppr);

                        if (fi < MAX_DISTANCE * Scale)
                        {
                            if (blocid == ObjectId.Null)
                            {
                                blocid = br.ObjectId;
                                dist = fi;
                            }
                            else
                                if (dist > fi)
                            {
                                blocid = br.ObjectId;
                                dist = fi;
                            }
                        }
                    }
                }
            }
            return blocid;
        }
        /// <summary>
        /// Collects each distinct segment endpoint once, comparing positions exactly. A point takes
        /// the names and drawing id of the first segment that contributes it. For segments A
        /// (0,0)-(5,0) and B (5,0)-(9,0), the result is three points, and (5,0) carries A's names.
        /// Null endpoints are skipped.
        /// </summary>
        public static List<StructPoints> GetPointsOfLines(List<CabelRecord> Segments)
        {
            List<StructPoints> points = new List<StructPoints>();

            foreach (CabelRecord Seg in Segments)
            {
                if (Seg.StartPoint != null)
                {
                    StructPoints cur_point = points.Find(delegate (StructPoints Item) { return Item.Position == Seg.StartPoint; });
                    if (cur_point == null)
                    {
                        StructPoints _struct_Point = new StructPoints();
                        _struct_Point.Position = (Point3d)Seg.StartPoint;
                        _struct_Point.LineNames = Seg.lsName;
                        _struct_Point.DwgID = Seg.DwgID;
                        points.Add(_struct_Point);

                    }
                }
                if (Seg.EndPoint != null)
                {
                    StructPoints cur_point = points.Find(delegate (StructPoints Item) { return Item.Position == Seg.EndPoint; });
                    if (cur_point == null)
                    {
                        StructPoints _struct_Point = new StructPoints();
                        _struct_Point.Position = (Point3d)Seg.EndPoint;
                        _struct_Point.LineNames = Seg.lsName;
                        _struct_Point.DwgID = Seg.DwgID;
                        points.Add(_struct_Point);

                    }

                }
            }

            return points;
        }
        
        /// <summary>
        /// Builds UGOList from the model-space block references that carry symbol data. Each
        /// reference's extension dictionary entry under Globals.KeyUGO holds an XML string. Its
        /// "id" attribute is looked up in Globals.xmlEquipment, and a report is added once per pair
        /// of equipment id and block name.
        /// </summary>
        public static void ReadUGOs(string DwgName , Database db, Transaction tr, ref List<UgoReport> UGOList)
        {
            // The drawing parameters read here are not used later in the method.
            StructDwgParam curDwgParam = XmlUtils.GetDwgParams(Path.GetFileName(DwgName));
            XmlDocument objXml = new XmlDocument();


            BlockTable objBT = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord objBlkRec = (BlockTableRecord)tr.GetObject(objBT[BlockTableRecord.ModelSpace], OpenMode.ForRead);

            // Only model space is scanned, regardless of which space is current.
            foreach (ObjectId id in objBlkRec)
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj == null) continue;
                if (obj.IsErased) continue;


                if (obj is BlockReference)
                {
                    BlockReference brefnew = obj as BlockReference;
                    if (brefnew != null)
                    {
                        BlockTableRecord btr;

                        // References to dynamic blocks are resolved to the dynamic definition, so
                        // the name checked below is the block's own name rather than that of its
                        // anonymous variant.
                        if (brefnew.IsDynamicBlock)
                        {
                            btr = tr.GetObject(brefnew.DynamicBlockTableRecord, OpenMode.ForRead)as BlockTableRecord;
                        }
                        else
                        {
                            btr = tr.GetObject(brefnew.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                        }

                        string BlockName = btr.Name;
                        // Names containing "*" are anonymous blocks and are skipped.
                        if (BlockName.IndexOf("*") >= 0) continue;

                        XmlNode ugoData = null;
                        //UGO

                        string doc_code = "";

                        ObjectId extdicId = obj.ExtensionDictionary;

                        if (extdicId != ObjectId.Null)
                        {
                            DBDictionary extdic = (DBDictionary)tr.GetObject(extdicId, OpenMode.ForRead);
                            if (extdic.Contains(Globals.KeyUGO))
                            {
                                // Only the first value of the xrecord is used, as an XML string. A
                                // string that is not valid XML makes LoadXml throw out of the
                                // method.
                                ResultBuffer rb = GetXrecordByObject(tr, obj, Globals.KeyUGO);

                                if (rb != null)
                                {
                                    TypedValue[] resbuf = rb.AsArray();
                                    string data = resbuf[0].Value.ToString();
                                    // objXml is reused for every block. LoadXml replaces its
                                    // previous content, so ugoData always belongs to the current
                                    // reference.
                                    objXml.LoadXml(data);
                                    ugoData = objXml.DocumentElement;
                                    if (ugoData != null)
                                    {
                                        doc_code = XmlUtils.GetAttributValue(ugoData, "id", "");
                                    }

                                }

                                if (doc_code != "")
                                {
                                    //записываем только если в словаре оборудования найден код виды имя блока совпадают
                                    UgoReport frep = UGOList.Find(delegate (UgoReport Item) { return Item.doc_code == doc_code && Item.BlockName == BlockName; });
                                    if (frep == null)
                                    {
                                        // Codes with no matching equipment entry produce no
                                        // report.
                                        XmlNode anode = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + doc_code + "']");
                                        if (anode != null)
                                        {
                                            //есть 
                                            string category = XmlUtils.GetAttributValue(anode, "category", "");
                                            string address_count = XmlUtils.GetAttributValue(anode, "address_count", "");
                                            string position_type = XmlUtils.GetAttributValue(anode, "position_type", "");
                                            string position_number = XmlUtils.GetAttributValue(anode, "position_number", "");
                                            string position_name = XmlUtils.GetAttributValue(anode, "position_name", "");
                                            string self_number = XmlUtils.GetAttributValue(anode, "self_number", "");
                                            string full_name = XmlUtils.GetAttributValue(anode, "name", "");
                                            string short_name = XmlUtils.GetAttributValue(anode, "acronym", "");
                                            // A position_name parameter, when present, replaces
                                            // the acronym with its default_value as the short
                                            // name.
                                            XmlNode pos_name = anode.SelectSingleNode(".//param[@name='position_name']");
                                            if (pos_name != null)
                                            {
                                                short_name = XmlUtils.GetAttributValue(pos_name, "default_value", "");
                                            }

                                            string path = XmlUtils.GetAttributValue(anode, "path", "");
                                            string sTh = UgoUtils.GetUgoName(path, "", position_type, short_name, position_number, 
                                                address_count, self_number);
                                            // The first argument is the ObjectId of the block
                                            // reference from the enclosing loop.
                                            UgoReport curr_rep = new UgoReport(id, BlockName,short_name, XmlUtils.GetAttributValue(anode, "id", ""), full_name, doc_code, GetDwgID(DwgName));
                       
                                            UGOList.Add(curr_rep);
                                        }
                                    }
                                }
                            
                            }
                        }

                        
                    }
                }
            }
        }
        
        
        
        /// <summary>
        /// Returns the segments of drawing DwgID whose start or end lies on a symbol of the same
        /// drawing, with closeness decided by UtilsGraphic.IsSamePoint at the given Scale. Segments
        /// of other drawings are dropped, and a handle already in the result is not added twice.
        /// </summary>
        public static List<CabelRecord> GetSegmentsByUgoList(List<CabelRecord> Segments,  string DwgID, List<UgoRecord> UgoList, double Scale)
        {
            List<CabelRecord> SegList = new List<CabelRecord>();
            foreach (CabelRecord Seg in Segments)
            {
                if (Seg.DwgID == DwgID)
                {
                    UgoRecord ugo_record = UgoList.Find(delegate (UgoRecord Item) {
                        // A missing start or end point matches no symbol.
                        return Seg.StartPoint != null && UtilsGraphic.IsSamePoint(Item.Position, (Point3d)Seg.StartPoint, Scale) && Item.DwgID == DwgID;
                    });

                    // Same match as above, but for the end point. A null end point matches
                    // nothing.
                    UgoRecord ugo_record1 = UgoList.Find(delegate (UgoRecord Item) {
                        return Seg.EndPoint != null && UtilsGraphic.IsSamePoint(Item.Position, (Point3d)Seg.EndPoint, Scale) && Item.DwgID == DwgID;
                    });
                    bool curok = false;


                    if (ugo_record != null && ugo_record1 !=null)
                    { if (ugo_record.self_number == ugo_record1.self_number) 
                            curok = true;  }
                    // A match at either end is enough to keep the segment. Because this check also
                    // covers the case where both ends match, the self_number comparison above does
                    // not change the result.
                    if (ugo_record != null || ugo_record1 != null)
                        curok = true;
                    if (curok)
                    {
                        // The handle comparison keeps the first segment for each handle and
                        // preserves the input order.
                        if (SegList.Find(delegate (CabelRecord Item) {
                            return Item.Handle == Seg.Handle;
                        }) == null)
                        {
                            SegList.Add(Seg);
                        }
                    }
                }
            }
            return SegList;
        }

    }
}
