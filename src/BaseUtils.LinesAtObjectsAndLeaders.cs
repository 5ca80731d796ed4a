/*
 * Collects symbol records (UgoRecord) and cable line names around drawing positions, and lets the
 * user place multileaders that label cables picked in the drawing. GetListUgo and GetListRadioUgo
 * filter the shared Globals.UgoList by position type and by whether self_number is set; the radio
 * variant follows handle lists stored in each record's XML. The three GetLinesOf methods share one
 * pattern. Each gathers the cable segments near a point through GetListOfSegments,
 * GetPointsFromOtherDwg and GetNearSegments, combines their line names with names kept in
 * Globals.RiserList or Globals.BreakList, and joins them with ";". InsertLeader drives an
 * interactive jig, writes the new leader's data to an Xrecord and registers it in Globals.Leaders
 * and Globals.CabelOfLeader; SearchRadioMaster finds nearby master or repeater blocks on the radio
 * layer.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using A = Autodesk.AutoCAD;
using AA = Autodesk.AutoCAD.Colors;
using AD = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// self_number=0 - все блоки без переферии и ретрансляторов
        /// self_number>0 - все блоки без ретрансляторов
        /// self_number<0 - все блоки без переферии
        /// </summary>
        public static List<UgoRecord> GetListUgo(List<StructPoints> Points, int self_number, string[] PostionTypes = null)
        {
            // The order of the result follows the first time each matching record is met while
            // walking Points; no match at all returns an empty list.
            List<UgoRecord> UgoList = new List<UgoRecord>();
            // b holds the DwgID of the previous point, so drawing parameters are reloaded only
            // when DwgID changes between consecutive points; Points grouped by DwgID need one
            // lookup per drawing.
            string b = "";
            double Scale = 0;
            foreach (StructPoints P in Points)
            {
                if (b == "" || b != P.DwgID)
                {
                    b = P.DwgID;
                    // Scale from the drawing's parameters is passed to IsSamePoint as its third
                    // argument, so each point is matched with the scale of its own drawing.
                    StructDwgParam dp_Temp = XmlUtils.GetDwgParams(b);
                    Scale = dp_Temp.Scale;
                }

                // A point matches a record only when the DwgID is equal and IsSamePoint accepts
                // the two positions; the first such record in Globals.UgoList is taken, and points
                // with no match are skipped.
                UgoRecord Ugo = Globals.UgoList.Find(delegate (UgoRecord Item)
                       {
                           return UtilsGraphic.IsSamePoint(Item.Position, P.Position, Scale) && Item.DwgID == P.DwgID;
                       });
                if (Ugo != null)
                {
                    bool trueKey = false;

                    // An absent or empty PostionTypes array lets every PositType through;
                    // otherwise Ugo.PositType must equal one entry exactly, with case-sensitive
                    // string comparison.
                    if (PostionTypes == null || PostionTypes.Count() == 0)
                        trueKey = true;
                    else
                    {
                        trueKey = false;

                        foreach (string item in PostionTypes)
                            if (item == Ugo.PositType)
                            {
                                trueKey = true;
                                break;
                            }
                    }

                    if (trueKey)
                    {
                        // Second filter on the sign of self_number: 0 keeps all, positive keeps
                        // only records whose self_number is non-empty, negative keeps only those
                        // with an empty self_number. Example: with self_number = -1 a record whose
                        // self_number is "5" is dropped.
                        trueKey = false;
                        if (self_number == 0)
                        {
                            trueKey = true;
                        }
                        else if (self_number > 0)
                        {
                            if (Ugo.self_number != "")
                                trueKey = true;
                        }
                        else if (self_number < 0)
                        {
                            if (Ugo.self_number == "")
                                trueKey = true;
                        }

                        // Records are de-duplicated by Handle, so two points resolving to the same
                        // record add it once.
                        if (trueKey)
                            if (UgoList.Find(delegate (UgoRecord Item)
                             {
                                 return Item.Handle == Ugo.Handle;
                             }) == null)
                                UgoList.Add(Ugo);
                    }
                }
            }
            return UgoList;
        }

        /// <summary>
        /// Recursively adds the radio slaves listed in MainUgo's "RadioSlave" attribute, separated
        /// by ";", to UgoList using the same type and self_number filters as GetListUgo. A slave
        /// already in UgoList or already visited is skipped entirely, which stops a repeater cycle
        /// from recursing forever.
        /// </summary>
        public static void GetListRadioUgo(UgoRecord MainUgo, int self_number, ref List<UgoRecord> UgoList, string[] PostionTypes = null)
        {
            // Starts the recursion with an empty visited set; the set is shared by every nested
            // call made from this top-level call.
            GetListRadioUgo(MainUgo, self_number, ref UgoList, PostionTypes, new HashSet<UgoRecord>());
        }

        /// <summary>
        /// visited is passed down unchanged, so every level of the recursion sees the slaves
        /// handled at every other level.
        /// </summary>
        private static void GetListRadioUgo(UgoRecord MainUgo, int self_number, ref List<UgoRecord> UgoList, string[] PostionTypes, HashSet<UgoRecord> visited)
        {
            XmlDocument xml = new XmlDocument();
            // LoadXml throws on malformed XmlContent, and the exception leaves this call with
            // whatever was added so far.
            xml.LoadXml(MainUgo.XmlContent);
            XmlNode Node = xml.DocumentElement;

            // A missing RadioSlave attribute yields "", which splits into one empty entry that the
            // check in the loop skips.
            string slavelist = XmlUtils.GetAttributValue(Node, "RadioSlave", "");
            if (slavelist.Split(new char[] { ';' }).Count() > 0)
            {
                string[] slaves = slavelist.Split(new char[] { ';' });
                for (int i = 0; i < slaves.Length; i++)
                {
                    string ugo = slaves[i];
                    // Empty entries, e.g. from a trailing ";" as in "A1;B2;", and single-space
                    // entries are ignored; other entries are compared to Handle without trimming,
                    // so " B2" does not match "B2".
                    if (ugo != "" && ugo != " ")
                    {
                        // Each slave is looked up by exact Handle in the global list, not in
                        // UgoList.
                        UgoRecord Ugo = Globals.UgoList.Find(delegate (UgoRecord Item)
                        {
                            return Item.Handle == ugo;
                        });
                        // visited.Add runs last and only when the first two tests pass, so a slave
                        // already in UgoList is not marked visited; a slave that fails the type or
                        // self_number filter below is still marked visited and can still lead to
                        // the recursive call.
                        if (Ugo != null && !UgoList.Contains(Ugo) && visited.Add(Ugo))
                        {
                            //Добавляем УГО в список
                            bool trueKey = false;

                            if (PostionTypes == null || PostionTypes.Count() == 0)
                                trueKey = true;
                            else
                            {
                                trueKey = false;
                                foreach (string item in PostionTypes)
                                    if (item == Ugo.PositType)
                                    {
                                        trueKey = true;
                                        break;
                                    }
                            }

                            if (trueKey)
                            {
                                trueKey = false;
                                if (self_number == 0)
                                {
                                    trueKey = true;
                                }
                                else if (self_number > 0)
                                {
                                    if (Ugo.self_number != "")
                                        trueKey = true;
                                }
                                else if (self_number < 0)
                                {
                                    if (Ugo.self_number == "")
                                        trueKey = true;
                                }

                                if (trueKey)
                                    if (UgoList.Find(delegate (UgoRecord Item)
                                    {
                                        return Item.Handle == Ugo.Handle;
                                    }) == null)
                                        UgoList.Add(Ugo);
                            }

                            // The repeater check reads radio_channel from Node, the XML of
                            // MainUgo, so when MainUgo is a repeater each newly visited slave is
                            // expanded in turn.
                            string action = XmlUtils.GetAttributValue(Node, "radio_channel", "");
                            if (action == "repeater")
                                BaseUtils.GetListRadioUgo(Ugo, self_number, ref UgoList, PostionTypes, visited);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает линии у контейнера
        /// </summary>
        public static string GetLinesOfContainer(string DwgID, Point3d Position)
        {
            // Built as a ";"-joined list of distinct non-empty line names in first-seen order.
            string result = "";

            // GetListOfSegments is given Position as both corners of its range, so the search
            // centres on that single point.
            List<CabelRecord> NodeSegments = GetListOfSegments(DwgID, Globals.SEARCH_ALL, Position, Position);
            List<StructPoints> Points = GetPointsFromOtherDwg(DwgID, Globals.SEARCH_ALL, Position);

            //Объекты привязанные к одному блоку
            List<CabelRecord> SegmentsOfLine = GetNearSegments(DwgID, NodeSegments, Position, Points);

            List<string> UsedNames = new List<string>();
            foreach (CabelRecord item in SegmentsOfLine)
            {
                // Example: segments named "L1", "", "L2", "L1" give UsedNames ["L1", "L2"] and the
                // string "L1;L2"; no segments give "".
                if (UsedNames.IndexOf(item.lsName) < 0)
                    if (item.lsName != "")
                        UsedNames.Add(item.lsName);
            }

            foreach (string name in UsedNames)
            {
                if (result == "")
                {
                    result += name;
                }
                else
                {
                    result = result + ";" + name;
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает строку linenames для указанного стояка
        /// </summary>
        public static List<string> GetLinesOfRiser(string DwgID, Point3d Position, string RiserName)
        {
            // Holds exactly two strings when the method returns: [0] the names on segments near
            // Position, [1] the outgoing names of every riser called RiserName.
            List<string> result = new List<string>();
            List<CabelRecord> NodeSegments = GetListOfSegments(DwgID, Globals.SEARCH_ALL, Position, Position);
            List<StructPoints> Points = GetPointsFromOtherDwg(DwgID, Globals.SEARCH_ALL, Position);

            //Объекты привязанные к одному блоку
            List<CabelRecord> SegmentsOfLine = GetNearSegments(DwgID, NodeSegments, Position, Points);

            List<string> UsedNames1 = new List<string>();
            List<string> UsedNames2 = new List<string>();

            int n = 0;
            // All risers sharing RiserName are merged, since the loop does not stop at the first
            // match; an empty RiserName matches none because of the first test.
            while (n < Globals.RiserList.Count)
            {
                if (Globals.RiserList[n].RiserName != "" && Globals.RiserList[n].RiserName == RiserName)
                {
                    string LinesOut = Globals.RiserList[n].LineNamesOut;
                    // LineNamesOut is itself ";"-separated; empty parts from doubled or trailing
                    // separators are dropped.
                    string[] names = LinesOut.Split(new char[] { ';' });

                    foreach (string s in names)
                    {
                        if (UsedNames2.IndexOf(s) < 0)
                            if (s != "")
                                UsedNames2.Add(s);
                    }
                }
                n++;
            }

            string branch1 = "";
            string branch2 = "";
            // The finally block appends both strings even when building them fails, keeping the
            // two-entry shape; an exception still leaves the method without returning result.
            try
            {
                foreach (CabelRecord item in SegmentsOfLine)
                {
                    if (item.lsName != "" && UsedNames1.IndexOf(item.lsName) < 0)
                    {
                        UsedNames1.Add(item.lsName);
                    }
                }

                // branch1 uses only the segment names near Position; the riser's names stay in
                // branch2 even when they repeat names in branch1.
                foreach (string name in UsedNames1)
                {
                    if (branch1 == "")
                    {
                        branch1 += name;
                    }
                    else
                    {
                        branch1 = branch1 + ";" + name;
                    }
                }

                // Example: risers with LineNamesOut "A;B" and "B;C" give branch2 "A;B;C".
                foreach (string name in UsedNames2)
                {
                    if (branch2 == "")
                    {
                        branch2 += name;
                    }
                    else
                    {
                        branch2 = branch2 + ";" + name;
                    }
                }
            }
            finally
            {
                result.Add(branch1);
                result.Add(branch2);
            }

            return result;
        }

        /// <summary>
        /// Возвращает LinesNames для извещателей привязанных к разветвителю
        /// </summary>
        /// <returns></returns>
        public static string GetLinesOfBreak(string DwgID, Point3d Position, string BreakName)
        {
            // Unlike GetLinesOfRiser, break names and segment names go into one list: names from
            // the break records come first, then segment names not yet present.
            string result = "";
            List<CabelRecord> NodeSegments = GetListOfSegments(DwgID, Globals.SEARCH_ALL, Position, Position);
            List<StructPoints> Points = GetPointsFromOtherDwg(DwgID, Globals.SEARCH_ALL, Position);

            //Объекты привязанные к одному блоку
            List<CabelRecord> SegmentsOfLine = GetNearSegments(DwgID, NodeSegments, Position, Points);

            List<string> UsedNames = new List<string>();

            int n = 0;
            // Every break whose BreakName equals the parameter contributes; matching is not
            // limited to one record, and an empty BreakName matches none.
            while (n < Globals.BreakList.Count)
            {
                if (Globals.BreakList[n].BreakName != "" && Globals.BreakList[n].BreakName == BreakName)
                {
                    string LinesOut = Globals.BreakList[n].LineNames;
                    string[] names = LinesOut.Split(new char[] { ';' });

                    foreach (string s in names)
                    {
                        if (UsedNames.IndexOf(s) < 0)
                            if (s != "")
                                UsedNames.Add(s);
                    }
                }
                n++;
            }

            // Example: break LineNames "A;B" and segments named "B", "C" give "A;B;C".
            foreach (CabelRecord item in SegmentsOfLine)
            {
                if (item.lsName != "" && UsedNames.IndexOf(item.lsName) < 0)
                {
                    UsedNames.Add(item.lsName);
                }
            }

            foreach (string name in UsedNames)
            {
                if (result == "")
                {
                    result += name;
                }
                else
                {
                    result = result + ";" + name;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies LineNames to every break named RiserName except the one whose Handle is
        /// RiserHandle, updating both the record fields and its stored XML and setting IsChanged.
        /// docxml is used as scratch space: on return it holds the last updated break's XML, or is
        /// untouched if no break matched.
        /// </summary>
        public static void SetNamesToOtherBreaks(XmlDocument docxml, string RiserHandle, string RiserName, string LineNames)
        {
            foreach (BreakRecord item in Globals.BreakList)
            {
                if (item.BreakName == RiserName && item.Handle != RiserHandle)
                {
                    // LoadXml replaces the whole content of docxml, so the previous break's edits
                    // do not carry into this one.
                    docxml.LoadXml(item.XmlContent);
                    XmlNode nodedoc = docxml.DocumentElement;
                    XmlUtils.SetAttributValue(nodedoc, "line_names", LineNames);

                    item.LineNames = LineNames;
                    // OuterXml of the root element becomes the new XmlContent, so an XML
                    // declaration in the old content is not kept.
                    item.XmlContent = nodedoc.OuterXml;
                    item.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Lets the user draw one multileader with MLeaderJig. The first pick snaps to the nearest
        /// point on an object, and the cables under the pick box fill the leader text: line names
        /// when IsLineName is true, cable brand names otherwise. Once the jig has two points the
        /// leader is added to model space and recorded. Cancelling ends the command; osmode is
        /// restored in the finally block in every case.
        /// </summary>
        public static void InsertLeader(Document doc, bool IsLineName)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            // The default of 5 is overwritten by the frames text height from
            // XmlUtils.GetTextSettings.
            double textHeight = 5;

            string DwgName = Path.GetFileName(doc.Name);
            StructDwgParam dp = XmlUtils.GetDwgParams(DwgName);
            // The drawing scale is looked up by file name only and sizes both the jig and the pick
            // box.
            double _scale = dp.Scale;

            // Declared outside the loops so the cables found at the first pick are still available
            // when the leader data is written.
            List<StructCabel> listCabel = new List<StructCabel>();

            StructTextSettings sts = XmlUtils.GetTextSettings();
            textHeight = sts.FramesTextHeight;

            //Запомним
            int _os = Convert.ToInt32(AD.GetSystemVariable("osmode"));

            //Запоминаем идетификать последней вставленной выноски
            ObjectId NewLeaderId = ObjectId.Null;

            try
            {
                using (doc.LockDocument())
                {
                    // flag ends the outer loop and is set on cancel and after a leader is created.
                    // When the inner loop breaks because nothing was picked, flag stays false and
                    // a fresh jig starts, so the user can pick again.
                    bool flag = false;
                    while (!flag)
                    {
                        //Получить текущий стиль текста
                        ObjectId idTextStyle = IdTextStyle(db);

                        //Создание экземпляра класса MLeaderJig, управляющего МУТк с помощью мыши
                        MLeaderJig leaderJig = new MLeaderJig(textHeight, idTextStyle, _scale, IsLineName);

                        // bEsc stays true while Drag returns OK or the "Space" string; bOnce
                        // becomes true when Drag returns None, ending the inner loop after that
                        // pass.
                        bool bEsc = true;
                        bool bOnce = false;

                        while (bEsc && !bOnce)
                        {
                            // Nearest-point snap is forced only while the jig has no points; later
                            // points use the user's saved osmode.
                            if (leaderJig.PointCount == 0)
                            {
                                AD.SetSystemVariable("osmode", 512); //Привязка к ближайшей точке
                            }
                            else
                            {
                                AD.SetSystemVariable("osmode", _os); //Вернуть обратно
                            }

                            PromptResult res = ed.Drag(leaderJig);

                            // Any status other than OK, unless the string result is "Space", sets
                            // flag and leaves both loops.
                            bEsc = res.Status == PromptStatus.OK || res.StringResult == "Space";
                            if (!bEsc || res.Status == PromptStatus.Cancel)
                            {
                                flag = true;
                                break;
                            }

                            bOnce = res.Status == PromptStatus.None;

                            // Cable lookup runs only while the jig has no text, so later picks
                            // keep the text found the first time.
                            if (leaderJig.Contents == "")
                            {
                                //Выбираем кабельную линию
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.Database.TransactionManager.StartTransaction())
                                {
                                    bool acessError = true;
                                    try
                                    {
                                        short pickboxLocal = (short)AD.GetSystemVariable("PICKBOX");
                                        // переводим локальный размер площадки в моделе
                                        double pickbox = pickboxLocal * _scale / 16;
                                        Vector3d transf = new Vector3d(pickbox / 2, pickbox / 2, 0);
                                        var originMainMDI = new Point3d(0.0, 0.0, 0.0).TransformBy(AD.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
                                        // tvec is the WCS position of the current UCS origin taken
                                        // as a vector; both window corners are shifted back by it.
                                        Vector3d tvec = Point3d.Origin.GetVectorTo(originMainMDI);

                                        PromptSelectionResult AcPromtRes = ed.SelectCrossingWindow(leaderJig.TempPoint - tvec - transf,
                                            leaderJig.TempPoint - tvec + transf);
                                        Point3dCollection pts = new Point3dCollection();
                                        Point3d pt = leaderJig.TempPoint;
                                        var pt1 = new A.Geometry.Point3d(pt.X - pickbox, pt.Y + pickbox, 0);
                                        var pt2 = new A.Geometry.Point3d(pt.X - pickbox, pt.Y - pickbox, 0);
                                        var pt3 = new A.Geometry.Point3d(pt.X + pickbox, pt.Y - pickbox, 0);
                                        var pt4 = new A.Geometry.Point3d(pt.X + pickbox, pt.Y + pickbox, 0);

                                        pts.Add(pt1);
                                        pts.Add(pt2);
                                        pts.Add(pt3);
                                        pts.Add(pt4);
                                        PromptSelectionResult selRes = ed.SelectCrossingPolygon(pts);

                                        // A failed or empty window selection breaks out of the
                                        // inner loop, and a new jig starts with flag still false.
                                        if (AcPromtRes.Status == PromptStatus.OK && AcPromtRes.Value.Count > 0)
                                        {
                                            ObjectId[] id = AcPromtRes.Value.GetObjectIds();

                                            // GetCabelsInfo reads the selected ids inside this
                                            // transaction; an empty result also breaks out and
                                            // restarts with a new jig.
                                            listCabel = GetCabelsInfo(tr, id);

                                            if (listCabel.Count > 0)
                                            {
                                                string MLContents = "";
                                                // One line per cable, each ending in "\n": its
                                                // lsname, or with IsLineName false the Name of its
                                                // cable type looked up by Cabel_ID.
                                                if (IsLineName)
                                                {
                                                    foreach (StructCabel item in listCabel)
                                                    {
                                                        MLContents += item.lsname + "\n";
                                                    }
                                                }
                                                else
                                                {
                                                    foreach (StructCabel item in listCabel)
                                                    {
                                                        StructCabelType sct = XmlUtils.GetDataCabelByID(item.Cabel_ID);
                                                        string brandCabel = sct.Name;
                                                        MLContents += brandCabel + "\n";
                                                    }
                                                }
                                                // Every occurrence of the literal "Кабель " is
                                                // removed from the text before it is shown in the
                                                // jig.
                                                leaderJig.Contents = MLContents.Replace("Кабель ", "");
                                            }
                                            else
                                                break;
                                        }
                                        else
                                            break;
                                    }
                                    catch
                                    {
                                        acessError = false;
                                    }
                                    finally
                                    {
                                        acessError = true;
                                    }

                                    //Регистрируем транзакцию
                                    if (acessError)
                                        tr.Commit();
                                    else
                                        tr.Abort();
                                }
                            }

                            //Добавить вершину мультивыноски
                            if (bEsc && (res.Status != PromptStatus.Keyword) && (res.StringResult != "Space"))
                            {
                                // A vertex is added only for a real point pick; keyword input and
                                // the "Space" string never add one.
                                leaderJig.AddVertex();
                            }

                            // Two vertices complete the leader; this pass then builds and stores
                            // it and leaves the inner loop.
                            if (leaderJig.PointCount >= 2)
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.Database.TransactionManager.StartTransaction())
                                {
                                    //Проверяем, успешно ли завершается транзакция
                                    bool bSuccess = true;
                                    try
                                    {
                                        BlockTable acBlkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                        // Model space is opened for write because the new leader
                                        // is appended to it.
                                        BlockTableRecord pSpace = (BlockTableRecord)tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                                        DBObject newMLeader = leaderJig.GetEntity();

                                        //Если MultiLeader не-нулевой объект
                                        if (newMLeader != null)
                                        {
                                            // The layer named for Globals.Const_Leads in the XML
                                            // settings is applied only when CheckLayer returns
                                            // true; otherwise the leader keeps its current layer.
                                            // Its color becomes ByLayer (256) in either case.
                                            StructLayer txt = XmlUtils.GetLayerFromXML(Globals.Const_Leads);
                                            if (CheckLayer(doc.Database, tr, txt.LayerName))
                                            {
                                                //Установка слоя
                                                Autodesk.AutoCAD.DatabaseServices.Entity ent = newMLeader as Autodesk.AutoCAD.DatabaseServices.Entity;
                                                ent.Layer = txt.LayerName;
                                            }
                                            ((Autodesk.AutoCAD.DatabaseServices.Entity)newMLeader).ColorIndex = 256;

                                            // AppendEntity must come before
                                            // AddNewlyCreatedDBObject and gives the leader its
                                            // ObjectId and handle, which the records below use.
                                            pSpace.AppendEntity((A.DatabaseServices.Entity)newMLeader);

                                            NewLeaderId = newMLeader.ObjectId;

                                            tr.AddNewlyCreatedDBObject(newMLeader, true);

                                            try
                                            {
                                                // keyvalue stores one "name&handle!" pair per cable,
                                                // e.g. "L1&1234!L2&5678!" for two cables; cabelIDS
                                                // keeps the handles alone as decimal strings.
                                                string keyvalue = string.Empty;
                                                List<string> cabelIDS = new List<string>();
                                                if (IsLineName)
                                                {
                                                    foreach (StructCabel item in listCabel)
                                                    {
                                                        keyvalue += item.lsname + "&" + item.ID.Handle.Value.ToString() + "!";
                                                        cabelIDS.Add(item.ID.Handle.Value.ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    foreach (StructCabel item in listCabel)
                                                    {
                                                        StructCabelType sct = XmlUtils.GetDataCabelByID(item.Cabel_ID);
                                                        keyvalue += sct.Name + "&" + item.ID.Handle.Value.ToString() + "!";
                                                        cabelIDS.Add(item.ID.Handle.Value.ToString());
                                                    }
                                                }

                                                string[] cabelnames = keyvalue.Split(new char[] { '!' });

                                                Autodesk.AutoCAD.DatabaseServices.MLeader MLNewLeader = tr.GetObject(newMLeader.ObjectId,
                                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MLeader;

                                                // The project's Dwg folder path plus the drawing's
                                                // file name, stored with the leader record.
                                                string ObjectDwgID = Globals.project_path + @"\Dwg\" + Path.GetFileName(doc.Name);

                                                //Запись данных выноски
                                                string xrecordKey = string.Empty;
                                                // The key depends on IsLineName; the buffer holds
                                                // the key, the displayed text and keyvalue in the
                                                // Text, AttributeTag and AttributePrompt DXF code
                                                // slots.
                                                if (IsLineName)
                                                {
                                                    xrecordKey = Globals.KeyLeaderNumCable;
                                                    SetXrecordByID(tr, newMLeader.Id, Globals.KeyLeaderNumCable, new ResultBuffer(
                                                        new TypedValue((int)DxfCode.Text, Globals.KeyLeaderNumCable),
                                                        new TypedValue((int)DxfCode.AttributeTag, leaderJig.Contents),
                                                        new TypedValue((int)DxfCode.AttributePrompt, keyvalue)));
                                                }
                                                else
                                                {
                                                    xrecordKey = Globals.KeyLeaderBrandCable;
                                                    SetXrecordByID(tr, newMLeader.Id, Globals.KeyLeaderBrandCable, new ResultBuffer(
                                                        new TypedValue((int)DxfCode.Text, Globals.KeyLeaderBrandCable),
                                                        new TypedValue((int)DxfCode.AttributeTag, leaderJig.Contents),
                                                        new TypedValue((int)DxfCode.AttributePrompt, keyvalue)));
                                                }

                                                //ВСегда записывать
                                                SetXrecordByID(tr, newMLeader.Id, xrecordKey, new ResultBuffer(
                                                    new TypedValue((int)DxfCode.Text, xrecordKey),
                                                    new TypedValue((int)DxfCode.AttributeTag, leaderJig.Contents),
                                                    new TypedValue((int)DxfCode.AttributePrompt, keyvalue)));

                                                // Globals.Leaders is keyed by the leader's handle
                                                // string; the record also keeps the first vertex,
                                                // the cable handles and the drawing path.
                                                Globals.Leaders.Add(MLNewLeader.ObjectId.Handle.Value.ToString(),
                                                    new LeaderRecord(newMLeader.ObjectId.Handle.Value.ToString(), xrecordKey, leaderJig.Contents, MLNewLeader.GetFirstVertex(0), cabelIDS, ObjectDwgID));

                                                // CabelOfLeader maps each cable handle to the set of
                                                // leader handles pointing at it; a new set is
                                                // created the first time a cable is seen, and a
                                                // leader handle is stored once per cable.
                                                foreach (StructCabel item in listCabel)
                                                {
                                                    string cabelHandel = item.ID.Handle.Value.ToString();
                                                    if (Globals.CabelOfLeader.ContainsKey(cabelHandel))
                                                    {
                                                        HashSet<string> IDs = Globals.CabelOfLeader[cabelHandel];
                                                        if (!IDs.Contains(MLNewLeader.ObjectId.Handle.Value.ToString()))
                                                            Globals.CabelOfLeader[cabelHandel].Add(MLNewLeader.ObjectId.Handle.Value.ToString());
                                                    }
                                                    else
                                                        Globals.CabelOfLeader.Add(cabelHandel, new HashSet<string>() { MLNewLeader.ObjectId.Handle.Value.ToString() });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Errors while writing leader data are printed to
                                                // the editor and do not stop the commit; the leader
                                                // itself stays in model space.
                                                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
                                            }
                                        }

                                        // Reaching this point ends the outer loop, so one call
                                        // places at most one leader.
                                        flag = true;
                                    }
                                    catch
                                    {
                                        bSuccess = false;
                                    }
                                    finally
                                    {
                                        bSuccess = true;
                                    }

                                    //Завершите операцию вручную
                                    if (bSuccess)
                                    {
                                        tr.Commit();
                                        break;
                                    }
                                    else
                                    {
                                        tr.Abort();
                                        break;
                                    }
                                }
                            }

                        }

                    }
                }
            }
            finally
            {
                // Restored here even when the command is cancelled or throws, undoing the forced
                // nearest snap.
                AD.SetSystemVariable("osmode", _os); //Вернуть обратно
            }
        }

        /// <summary>
        /// Returns the master and repeater radio blocks near UgoPOsition, each as a CItemWithValue
        /// built from position_name, the block handle and position_name again.
        /// </summary>
        public static List<CItemWithValue> SearchRadioMaster(Document doc, Point3d UgoPOsition)
        {
            StructDwgParam dwg = XmlUtils.GetDwgParams(doc.Name);
            List<CItemWithValue> radioMasters = new List<CItemWithValue>();

            // _scale is 10/DrawingRatioTo. With a ratio of 100 this gives 0.1, so the search box
            // is ±120000 units in both X and Y.
            double _scale = 10 / dwg.DrawingRatioTo;
            Point3d MinPoint = new Point3d(UgoPOsition.X - 1.2e6 * _scale,
                UgoPOsition.Y - 1.2e6 * _scale, 0);
            Point3d MaxPoint = new Point3d(UgoPOsition.X + 1.2e6 * _scale,
                UgoPOsition.Y + 1.2e6 * _scale, 0);

            //Блоки Системы Адресно-радиоканальной пожарно - охранной сигнализации
            TypedValue[] filList = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.LayerName, "BC-АДРЕСНАЯ_РАДИОКАНАЛЬНАЯ_ПОДСИСТЕМА"),
                new TypedValue((int)DxfCode.Operator, ">,>,*"),
                new TypedValue((int)DxfCode.XCoordinate, MinPoint),
                new TypedValue((int)DxfCode.Operator, "<,<,*"),
                new TypedValue((int)DxfCode.XCoordinate, MaxPoint),
                new TypedValue((int)DxfCode.Operator, "and>")
            };
            // Keeps block references (INSERT) on the radio subsystem layer whose insertion point
            // lies strictly inside the box in X and Y; the "*" in the operators makes Z ignored.
            SelectionFilter ssfilter = new SelectionFilter(filList);
            // SelectAll searches the whole drawing with this filter and asks the user nothing; any
            // status other than OK returns an empty list.
            PromptSelectionResult sel = doc.Editor.SelectAll(ssfilter);

            if (sel.Status == PromptStatus.OK)
            {
                foreach (SelectedObject id in sel.Value)
                {
                    if (id != null)
                    {
                        // Each object gets its own transaction that is never committed; it only
                        // reads, and disposal ends it without changes.
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.Database.TransactionManager.StartTransaction())
                        {
                            DBObject obj = tr.GetObject(id.ObjectId,
                              Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead
                            );

                            ObjectId extDictObj = obj.ExtensionDictionary;
                            // Blocks without an extension dictionary cannot hold the KeyUGO
                            // Xrecord and are skipped.
                            if (extDictObj != ObjectId.Null)
                            {

                                ResultBuffer xBuffer = GetXrecordByObject(tr, obj, Globals.KeyUGO);


                                //Если ключ существует
                                if (xBuffer != null)
                                {
                                    BlockReference bref = obj as BlockReference;

                                    TypedValue[] xBufferArr = xBuffer.AsArray();

                                    // The first value of the Xrecord is the block's XML; it must
                                    // parse, or LoadXml throws out of the method.
                                    string InsertXML = xBufferArr[0].Value.ToString();

                                    //Создать XmlDocument объекты
                                    XmlDocument doc1 = new XmlDocument();
                                    doc1.LoadXml(InsertXML);

                                    //Рассчитываем расстояние
                                   double range= Math.Sqrt(Math.Pow(UgoPOsition.X - bref.Position.X, 2) + Math.Pow(UgoPOsition.Y - bref.Position.Y, 2));
                                    
                                    // A block is kept only when range / _scale lies between 1 and
                                    // 120000. Example: DrawingRatioTo 100 gives _scale 0.1, so
                                    // only blocks from 0.1 to 12000 units away pass, a tighter
                                    // limit than the selection box; a block at UgoPOsition itself
                                    // is excluded by the lower bound.
                                    if (range / _scale > 120000 || range / _scale < 1)
                                        continue;

                                    //Устанавливаем результат
                                    string action = XmlUtils.GetAttributValue(doc1.DocumentElement, "radiochannel", "");
                                    // Only blocks whose radiochannel attribute is "master" or
                                    // "repeater" are returned.
                                    if (action == "master" || action == "repeater")
                                    {
                                        CItemWithValue citem = new CItemWithValue(
                                        XmlUtils.GetAttributValue(doc1.DocumentElement, "position_name", ""),
                                        obj.Handle.Value.ToString(),
                                        XmlUtils.GetAttributValue(doc1.DocumentElement, "position_name", ""));

                                        // Duplicates are dropped with IndexOf, which depends on
                                        // how CItemWithValue defines equality.
                                        if (radioMasters.IndexOf(citem)<0)
                                        radioMasters.Add(citem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return radioMasters;
        }

    }
}
