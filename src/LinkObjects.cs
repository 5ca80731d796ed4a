/*
 * Starts drawing a communication line. The user picks a point, the code identifies the block or
 * polyline near it, and it works out which line names or cables may start there. The object's role
 * comes from the first xrecord found in its extension dictionary under the UGO, riser, branch
 * point, unit or box key. When no object is returned near the point, the role comes instead from
 * container XData on a polyline, or from cables crossing the pick window. Candidates are matched
 * against the shared Globals.LineList, UnitList, UgoList and RiserList. One candidate goes
 * straight to DrawCabel_Continue, several open the modeless FrmLineContinue, and a UGO symbol
 * opens FrmLineCreate; in each case the read transaction is committed first and OSMODE is restored
 * in a finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using System.Linq;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        #region Соединение кабелей с прибором

        /// <summary>
        /// Начало соединения кабелей к прибору
        /// </summary>
        public static void DrawCabel_Start()
        {
            // masterType and UGO_Xml are filled only by the UGO branch, where masterType is also
            // written back into the symbol XML before that XML is handed to FrmLineCreate.
            string masterType = "";
            string UGO_Xml = ""; // компонент УГО, его значение
            string ID_Unit = "";

            ObjectId selectedObjectId = ObjectId.Null;

            Document doc = Application.DocumentManager.MdiActiveDocument;

            // The drawing parameters are looked up by the drawing's file name without its folder.
            // Their Scale is both the radius passed to GetNearestObject and the factor that sizes
            // the pick windows below.
            StructDwgParam eleCadParams = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));

            double selectRadius = eleCadParams.Scale;

            // The user's object snap setting is saved here and put back in the outer finally, so
            // early returns and exceptions leave the drawing with its previous snap modes.
            int old = Convert.ToInt32(Application.GetSystemVariable("osmode"));

            // This snap value applies only while the start point is prompted and this command
            // runs.
            Application.SetSystemVariable("osmode", 193);

            PromptPointOptions pro = new PromptPointOptions("");

            try
            {
                // Добавление первой точки
                pro.Message = "\nВведите начальную точку: ";
                // With AllowNone, pressing Enter returns a None status instead of repeating the
                // prompt; the status check below ends the command on that, as it does on Cancel.
                pro.AllowNone = true;                
                // Запрос на первую точку
                PromptPointResult ppr = doc.Editor.GetPoint(pro);
                Point3d StartPoint = ppr.Value;
                // Any status other than OK returns before anything is selected; the outer finally
                // still restores the snap setting.
                if (ppr.Status != PromptStatus.OK)
                {
                    return;
                }
                // Определение параметров области по текущим размерам области захвата автокада
                short picksize = (short)Application.GetSystemVariable("PICKBOX");
                // Transforming the origin by the current UCS matrix gives the UCS origin's
                // position in WCS; the vector to it is the shift between the two systems used by
                // the searches below.
                Point3d pickboxOffestToWcs = Point3d.Origin.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
                // Worked example: with PICKBOX 3 and a drawing Scale of 100 the search area is 3 *
                // 100 / 20 = 15 units, so pickboxOffset is (7.5, 7.5, 0) and the first window
                // below spans 0.67 * 7.5 = 5.025 units on each side of the picked point.
                double cabelSearchArea = picksize * selectRadius / 20;
                Vector3d pickboxOffset = new Vector3d(cabelSearchArea / 2.0, cabelSearchArea / 2.0, 0.0);
                Vector3d zeroPickboxOffset = Point3d.Origin.GetVectorTo(pickboxOffestToWcs);
                // pickboxOffset is only the half window size. Window corners are taken in the UCS,
                // so the picked (UCS) point is used as is, and a WCS block position is shifted back
                // by zeroPickboxOffset.
                // Поиск объекта для прорисовки начала линии связи
                PromptSelectionResult selRes = doc.Editor.SelectCrossingWindow(StartPoint - pickboxOffset * 0.67, StartPoint + pickboxOffset * 0.67);

                // sob receives the symbol XML after master_types has been set, and that string is
                // what FrmLineCreate gets.
                string sob = "";
                
                // Список выбранных кабелей на случай, если это не условные обозначения а кабели связи
                List<StructSelectedLine> cablesSelected = new List<StructSelectedLine>();

                // The document lock covers the transaction and every database read below. It is
                // released when the using block ends, including on the early returns inside it.
                using (doc.LockDocument())
                {
                    Editor ed = doc.Editor;
                    // Only a default case exists, so the code below runs whatever status the first
                    // selection had.
                    switch (selRes.Status)
                    {
                        default:
                            {
                                // tr1 is only used to read objects. Each branch that hands work
                                // on, to DrawCabel_Continue or to a modeless form, commits it
                                // first and sets gg; the outer finally disposes it on every path.
                                Transaction tr1 = doc.Database.TransactionManager.StartTransaction();
                                try
                                {
                                    // gg becomes true as soon as a branch has committed tr1. The
                                    // check after the inner try reads it so the transaction is not
                                    // committed a second time.
                                    bool IsAddedToTrans = true;
                                    bool gg = false;
                                    try
                                    {
                                        // Adding zeroPickboxOffset moves the UCS pick by the
                                        // offset between the UCS and WCS origins before the
                                        // nearest-object search. When the search returns Null, the
                                        // else part further down looks under the pick window
                                        // instead.
                                        selectedObjectId = BaseUtils.GetNearestObject(doc.Database, tr1, StartPoint + zeroPickboxOffset, selectRadius);

                                        // When an object is found, the xrecords in its extension
                                        // dictionary pick the branch. Otherwise the else part
                                        // looks for a container polyline, then for cables crossing
                                        // the window.
                                        if (selectedObjectId != ObjectId.Null)
                                        {
                                            DBObject UnitGraph = tr1.GetObject(selectedObjectId, OpenMode.ForRead);
                                            if (UnitGraph != null)
                                            {
                                                ObjectId EXTid = UnitGraph.ExtensionDictionary;
                                                // The cast expects the nearest object to be a block
                                                // reference. Its insertion point replaces the picked
                                                // point, so every following branch starts the line
                                                // exactly at the block position instead of where the
                                                // user clicked.
                                                StartPoint = ((BlockReference)UnitGraph).Position;
                                                // A block without an extension dictionary skips
                                                // every branch and falls through to the commit check
                                                // after the inner try, so nothing is drawn.
                                                if (EXTid != ObjectId.Null)
                                                {
                                                    ResultBuffer rb1;
                                                    #region Условное обозначение
                                                    // The xrecord keys are tried in a fixed order: UGO,
                                                    // riser, branch point, unit, box. The first key
                                                    // found decides the role, and every branch except
                                                    // the box branch returns, so later keys are not
                                                    // checked.
                                                    rb1 = BaseUtils.GetXrecordByObject(tr1, UnitGraph, Globals.KeyUGO);
                                                    if (rb1 != null)
                                                    {
                                                        // Изменить положение в объекте УГО в списке УГО объектов
                                                        UgoRecord UgoRec = Globals.UgoList.Find(Item => Item.Handle == (UnitGraph).Id.Handle.Value.ToString());
                                                        if (UgoRec != null)
                                                        {
                                                            UgoRec.Position =((BlockReference)UnitGraph).Position;
                                                        }
                                                        // Значения созданного xrecord
                                                        TypedValue[] rb1Type = rb1.AsArray();

                                                        // Only the first typed value of the xrecord is read,
                                                        // and it must hold the XML text of the symbol.
                                                        // LoadXml throws on anything else, and the inner
                                                        // catch absorbs that exception.
                                                        UGO_Xml = rb1Type[0].Value.ToString();

                                                        System.Xml.XmlDocument xmlDoc3 = new System.Xml.XmlDocument();
                                                        xmlDoc3.LoadXml(UGO_Xml);
                                                        XmlNode UGO_node = xmlDoc3.DocumentElement;

                                                        masterType = BaseUtils.Find_Master_Types(UGO_node);

                                                        string support_types;
                                                        List<string> types = new List<string>();
                                                        // The XPath //port matches port elements at any
                                                        // depth of the symbol XML, not only direct children
                                                        // of the root.
                                                        XmlNodeList port_elements = UGO_node.SelectNodes(@"//port");
                                                        foreach (XmlNode port_element in port_elements)
                                                        {
                                                            support_types = XmlUtils.GetAttributValue(port_element, "supported_types", "");
                                                            // Split keeps empty entries, so an empty
                                                            // supported_types value still adds one empty string;
                                                            // types therefore stays empty only when the symbol
                                                            // has no port element at all. Example: ports with
                                                            // "A;B" and "B;C" give the types A, B, C, each once.
                                                            var portypes = support_types.Split(';');
                                                            foreach (var portype in portypes)
                                                            {
                                                                int res = types.IndexOf(portype);
                                                                if (res < 0)
                                                                {
                                                                    types.Add(portype);
                                                                }
                                                            }
                                                        }
                                                        // With no supported types no form opens, and the
                                                        // return below still ends the command without
                                                        // checking the other keys.
                                                        if (types.Count > 0)
                                                        {
                                                            // The commit comes before the dialog is shown
                                                            // because a modeless dialog keeps running after this
                                                            // method has returned and tr1 has been disposed.
                                                            tr1.Commit();
                                                            gg = true;
                                                            FrmLineCreate form1 = new FrmLineCreate();
                                                            form1.doc = doc;
                                                            form1.StartPoint = ((BlockReference)UnitGraph).Position;
                                                            // master_types is set on the root element before it
                                                            // is serialized, so the XML passed to the form
                                                            // carries the value computed by Find_Master_Types.
                                                            XmlUtils.SetAttributValue(UGO_node, "master_types", masterType);
                                                            sob = UGO_node.OuterXml;
                                                            form1.Xml_UGO = sob;
                                                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(form1);
                                                        }
                                                        // This return skips the commit check after the inner
                                                        // try. If tr1 was not committed above, the Dispose
                                                        // in the outer finally ends it.
                                                        return;
                                                    }
                                                    #endregion
                                                    #region стояк
                                                    rb1 = BaseUtils.GetXrecordByObject(tr1, UnitGraph, Globals.KeyRiser);
                                                    if (rb1 != null)
                                                    {
                                                        // Значения созданного xrecord
                                                        TypedValue[] rb1Type = rb1.AsArray();

                                                        string mainData = rb1Type[0].Value.ToString();
                                                        System.Xml.XmlDocument xmlRiser = new System.Xml.XmlDocument();
                                                        xmlRiser.LoadXml(mainData);
                                                        XmlNode Riser_node = xmlRiser.DocumentElement;

                                                        string buildingName = XmlUtils.GetAttributValue(Riser_node, "position_name", "");

                                                        List<string> usedLineNames = new List<string>();
                                                        List<CabelRecord> buildingLines = new List<CabelRecord>();

                                                        // Поиск ранее использованных в стояке имён и линий, поиск самого стояка в списке и копирование его.Если стояк сам удалять, то либо не должно остаться ни одного соединения на другом конце, либо этот удалить потом вручную.
                                                        RiserRecord riser = Globals.RiserList.Find(item => item.Handle == UnitGraph.Handle.Value.ToString());

                                                        foreach (CabelRecord item in Globals.LineList)
                                                        {
                                                            // Only lines whose end point equals the riser
                                                            // position exactly are counted; lines that only
                                                            // start at the riser are not. The first record of
                                                            // each name puts that name into usedLineNames.
                                                            if (item.EndPoint==riser.Position)
                                                            {
                                                                if (usedLineNames.IndexOf(item.lsName) < 0)
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                    usedLineNames.Add(item.lsName);
                                                                }
                                                                else
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                }
                                                            }
                                                        }

                                                        foreach (CabelRecord item in buildingLines)
                                                        {
                                                            Globals.LineList.Remove(item);
                                                        }

                                                        // поиск в настройках линий с таким составом, которые ещё не используются
                                                        List<string> LineNames = new List<string>();
                                                        try
                                                        {

                                                            string attrValue;
                                                            // line_names_out holds the line names the riser may
                                                            // carry out, separated by semicolons.
                                                            attrValue = XmlUtils.GetAttributValue(Riser_node, "line_names_out", "");

                                                            string[] sLineNames = attrValue.Split(';');
                                                            foreach (string LN in sLineNames)
                                                            {
                                                                // A name becomes a candidate only when it is
                                                                // non-empty, not yet listed and not already ending
                                                                // at the riser. Example: "L1;L2;;L3" with L2 in use
                                                                // leaves L1 and L3, so the selection form opens.
                                                                if (LineNames.IndexOf(LN) < 0 && LN != "" && usedLineNames.IndexOf(LN) < 0)
                                                                {
                                                                    LineNames.Add(LN);
                                                                }
                                                            }
                                                            // With no free name the user gets a message and the
                                                            // command ends. The return skips the commit check,
                                                            // leaving tr1 to the Dispose in the outer finally.
                                                            if (LineNames.Count == 0)
                                                            {
                                                                MessageBox.Show("Нет ни одной свободной линии связи.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                                return;
                                                            }
                                                            else if (LineNames.Count == 1)
                                                            {
                                                                // FindLineByName gives an index into
                                                                // Globals.LineList. When the name has no record,
                                                                // nothing is drawn and no message is shown.
                                                                int lineIndex = LineUtils.FindLineByName(LineNames[0]);
                                                                if (lineIndex >= 0)
                                                                {
                                                                    StructSelectedLine cableData = new StructSelectedLine();
                                                                    cableData.SelectedLineName = LineNames[0];
                                                                    cableData.SelectedLineType = Globals.LineList[lineIndex].type;
                                                                    // No existing segment ObjectId is passed here. The
                                                                    // type, cable id and path come from the line's
                                                                    // record in LineList.
                                                                    cableData.ID = ObjectId.Null;
                                                                    cableData.Cabel_ID = Globals.LineList[lineIndex].Cabel_ID;
                                                                    cableData.Path = Globals.LineList[lineIndex].Path;
                                                                    cablesSelected.Add(cableData);
                                                                    tr1.Commit();
                                                                    gg = true;
                                                                    // tr1 is committed before the call, so
                                                                    // DrawCabel_Continue runs with no transaction of
                                                                    // this method still open. StartPoint is the block
                                                                    // insertion point set above.
                                                                    DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                                }
                                                            }
                                                            else if (LineNames.Count > 1)
                                                            {
                                                                // Each free name contributes the SegID of its first
                                                                // LineList record. Names without a record are
                                                                // dropped, so the form may list fewer entries than
                                                                // there are free names.
                                                                List<ObjectId> cabsinesIDNames = new List<ObjectId>();
                                                                foreach (var LN in LineNames)
                                                                {
                                                                    CabelRecord Tmp = Globals.LineList.Find(Item => Item.lsName == LN);
                                                                    if (Tmp != null)
                                                                    {
                                                                        cabsinesIDNames.Add(Tmp.SegID);
                                                                    }
                                                                }
                                                                tr1.Commit();
                                                                gg = true;
                                                                // отрисовать окно для выбора линий связи
                                                                FrmLineContinue FrmLine = new FrmLineContinue();
                                                                FrmLine.doc = doc;
                                                                FrmLine.StartPoint = StartPoint;
                                                                // The form receives segment ids, not names, together
                                                                // with the riser insertion point held in StartPoint.
                                                                FrmLine.ids = cabsinesIDNames.ToArray();
                                                                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            LineNames = null;
                                                        }

                                                        return;
                                                    }
                                                    #endregion
                                                    #region точка ветвления
                                                    rb1 = BaseUtils.GetXrecordByObject(tr1, UnitGraph, Globals.KeyBreak);
                                                    if (rb1 != null)
                                                    {
                                                        // Значения созданного xrecord
                                                        TypedValue[] rb1Type = rb1.AsArray();

                                                        string mainData = rb1Type[0].Value.ToString();
                                                        System.Xml.XmlDocument xmlRiser = new System.Xml.XmlDocument();
                                                        xmlRiser.LoadXml(mainData);
                                                        XmlNode Riser_node = xmlRiser.DocumentElement;

                                                        // position_name links this branch point block to the
                                                        // break records that GetBreakByName returns.
                                                        string position_name = XmlUtils.GetAttributValue(Riser_node, "position_name", "");

                                                        // линии связи, входящие в эти точки ветвления, их имена
                                                        var breakInfo = BreakUtils.GetBreakByName(position_name);
                                                        List<string> allLines = new List<string>();
                                                        List<string> mypath = new List<string>();
                                                        try
                                                        {
                                                            // Every break record with that name contributes its
                                                            // semicolon-separated line names, with duplicates
                                                            // and empty entries skipped. Example: two records
                                                            // listing "A;B" and "B;C" give A, B, C.
                                                            foreach (var item in breakInfo)
                                                            {
                                                                string[] linenames = item.LineNames.Split(';');
                                                                foreach (var linename in linenames)
                                                                {
                                                                    if (allLines.IndexOf(linename) < 0 && linename != "")
                                                                    {
                                                                        allLines.Add(linename);
                                                                    }
                                                                }
                                                            }

                                                            string attrValue;
                                                            attrValue = XmlUtils.GetAttributValue(Riser_node, "line_names", "");

                                                            string[] sLineNames = attrValue.Split(';');
                                                            foreach (string LN in sLineNames)
                                                            {
                                                                if (mypath.IndexOf(LN) < 0 && LN != "")
                                                                {
                                                                    mypath.Add(LN);
                                                                }
                                                            }

                                                            // The candidates are all names from the break
                                                            // records, with no check against lines already
                                                            // drawn. No name gives the message, one name is
                                                            // continued at once, and more names open the form.
                                                            if (allLines.Count == 0)
                                                            {
                                                                MessageBox.Show("Нет ни одной свободной линии связи.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                                return;
                                                            }
                                                            else if (allLines.Count == 1)
                                                            {
                                                                // As in the riser branch, the single name is
                                                                // continued only when LineList has a record for it;
                                                                // otherwise the method returns with nothing drawn.
                                                                int lineIndex = LineUtils.FindLineByName(allLines[0]);
                                                                if (lineIndex >= 0)
                                                                {
                                                                    StructSelectedLine cableData = new StructSelectedLine();
                                                                    cableData.SelectedLineName = allLines[0];
                                                                    cableData.SelectedLineType = Globals.LineList[lineIndex].type;
                                                                    cableData.ID = ObjectId.Null;
                                                                    cableData.Cabel_ID = Globals.LineList[lineIndex].Cabel_ID;
                                                                    cableData.Path = Globals.LineList[lineIndex].Path;
                                                                    cablesSelected.Add(cableData);
                                                                    tr1.Commit();
                                                                    gg = true;
                                                                    DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                                }
                                                            }
                                                            else if (allLines.Count > 1)
                                                            {
                                                                // Each candidate name contributes the SegID of its
                                                                // first LineList record, and names without a record
                                                                // are left out of the form.
                                                                List<ObjectId> cabsinesIDNames = new List<ObjectId>();
                                                                foreach (var LN in allLines)
                                                                {
                                                                    CabelRecord Tmp = Globals.LineList.Find(Item => Item.lsName == LN);
                                                                    if (Tmp != null)
                                                                    {
                                                                        cabsinesIDNames.Add(Tmp.SegID);
                                                                    }
                                                                }
                                                                tr1.Commit();
                                                                gg = true;
                                                                // отрисовать окно для выбора линий связи
                                                                FrmLineContinue FrmLine = new FrmLineContinue();
                                                                FrmLine.doc = doc;
                                                                FrmLine.StartPoint = StartPoint;
                                                                FrmLine.ids = cabsinesIDNames.ToArray();
                                                                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            breakInfo = null;
                                                            allLines = null;
                                                            mypath = null;
                                                        }
                                                        return;
                                                    }
                                                    #endregion
                                                    #region Прибор

                                                    rb1 = BaseUtils.GetXrecordByObject(tr1, UnitGraph, Globals.KeyUnit);
                                                    if (rb1 != null)
                                                    {
                                                        // Значения созданного xrecord
                                                        TypedValue[] rb1Type = rb1.AsArray();

                                                        // The unit xrecord's first value holds the unit XML,
                                                        // whose line_names attribute lists the lines the
                                                        // unit can take.
                                                        string mainData = rb1Type[0].Value.ToString();
                                                        System.Xml.XmlDocument xmlUnit = new System.Xml.XmlDocument();
                                                        xmlUnit.LoadXml(mainData);
                                                        XmlNode Unit_node = xmlUnit.DocumentElement;

                                                        // Поиск ранее использованных у прибора имён линий
                                                        List<string> usedLineNames = new List<string>();
                                                        List<CabelRecord> buildingLines = new List<CabelRecord>();

                                                        // Existing lines attached to the unit are those
                                                        // whose start or end point equals the block position
                                                        // exactly. The first record of a name marks that
                                                        // name as used, and each later record with the same
                                                        // name is gathered into buildingLines.
                                                        foreach (CabelRecord item in Globals.LineList)
                                                        {
                                                            if (item.StartPoint == ((BlockReference)UnitGraph).Position || item.EndPoint == ((BlockReference)UnitGraph).Position)
                                                            {
                                                                if (usedLineNames.IndexOf(item.lsName) < 0)
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                    usedLineNames.Add(item.lsName);
                                                                }
                                                                else
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                    buildingLines.Add(item);
                                                                }
                                                            }
                                                        }

                                                        // The duplicates are removed only after the loop,
                                                        // because removing from Globals.LineList while the
                                                        // foreach enumerates it would throw. Afterwards the
                                                        // list keeps only the first record of each name
                                                        // attached at this unit.
                                                        foreach (CabelRecord item in buildingLines)
                                                        {
                                                            Globals.LineList.Remove(item);
                                                        }

                                                        // поиск в настройках линий с таким составом, которые ещё не используются
                                                        List<string> used = new List<string>();
                                                        List<string> usedLineNames1 = new List<string>();
                                                        string lsNames;
                                                        lsNames = XmlUtils.GetAttributValue(Unit_node, "line_names", "");
                                                        var lsN = lsNames.Split(';');

                                                        // Example: line_names "A;B;C" with A and B already
                                                        // attached gives used = [C] and usedLineNames1 = [A,
                                                        // B, C].
                                                        foreach (var Tmp in lsN)
                                                        {
                                                            if (Tmp != "")
                                                            {
                                                                if (usedLineNames.IndexOf(Tmp) < 0 && used.IndexOf(Tmp) < 0)
                                                                {
                                                                    used.Add(Tmp);
                                                                }
                                                                if (usedLineNames1.IndexOf(Tmp) < 0)
                                                                {
                                                                    usedLineNames1.Add(Tmp);
                                                                }
                                                            }
                                                        }

                                                        // The checks run in order. No configured name gives
                                                        // a message. A single configured name is continued
                                                        // at once, even if it is already attached. With
                                                        // several names, a single free one is continued
                                                        // without asking. Otherwise the form lists all
                                                        // configured names.
                                                        if (usedLineNames1.Count == 0)
                                                        {
                                                            MessageBox.Show("Нет ни одной свободной линии связи.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                            return;
                                                        }
                                                        else if (usedLineNames1.Count == 1)
                                                        {
                                                            int lineIndex = LineUtils.FindLineByName(usedLineNames1[0]);
                                                            if (lineIndex >= 0)
                                                            {
                                                                StructSelectedLine cableData = new StructSelectedLine();
                                                                cableData.SelectedLineName = usedLineNames1[0];
                                                                cableData.SelectedLineType = Globals.LineList[lineIndex].type;
                                                                cableData.Cabel_ID = Globals.LineList[lineIndex].Cabel_ID;
                                                                cableData.Path = Globals.LineList[lineIndex].Path;
                                                                cableData.ID = ObjectId.Null;
                                                                cablesSelected.Add(cableData);
                                                                tr1.Commit();
                                                                gg = true;
                                                                DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                            }
                                                        }
                                                        else if (used.Count == 1)
                                                        {
                                                            int lineIndex = LineUtils.FindLineByName(used[0]);
                                                            if (lineIndex >= 0)
                                                            {
                                                                StructSelectedLine cableData = new StructSelectedLine();
                                                                cableData.SelectedLineName = used[0];
                                                                cableData.SelectedLineType = Globals.LineList[lineIndex].type;
                                                                cableData.Cabel_ID = Globals.LineList[lineIndex].Cabel_ID;
                                                                cableData.Path = Globals.LineList[lineIndex].Path;
                                                                cableData.ID = ObjectId.Null;
                                                                cablesSelected.Add(cableData);

                                                                tr1.Commit();
                                                                gg = true;
                                                                DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                            }
                                                        }
                                                        else if (usedLineNames1.Count > 1)
                                                        {
                                                            List<ObjectId> cabsinesIDNames = new List<ObjectId>();

                                                            foreach (var LN in usedLineNames1)
                                                            {
                                                                CabelRecord Tmp = Globals.LineList.Find(Item => Item.lsName == LN);
                                                                if (Tmp != null)
                                                                {
                                                                    cabsinesIDNames.Add(Tmp.SegID);
                                                                }
                                                            }
                                                            tr1.Commit();
                                                            gg = true;
                                                            // отрисовать окно для выбора линий связи
                                                            FrmLineContinue FrmLine = new FrmLineContinue();
                                                            FrmLine.doc = doc;
                                                            FrmLine.StartPoint = StartPoint;
                                                            FrmLine.ids = cabsinesIDNames.ToArray();
                                                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                        }

                                                        return;
                                                    }
                                                    #endregion
                                                    #region Коробка
                                                    rb1 = BaseUtils.GetXrecordByObject(tr1, UnitGraph, Globals.KeyBox);
                                                    if (rb1 != null)
                                                    {
                                                        TypedValue[] rb1Type = rb1.AsArray();
                                                        // Значения созданного xrecord
                                                        string mainData = rb1Type[0].Value.ToString();

                                                        // The empty default lets GetCabelsInfo run on an
                                                        // empty array when the window selection fails.
                                                        ObjectId[] ids = new ObjectId[] { };

                                                        // StartPoint is the block's WCS insertion point
                                                        // here, so subtracting zeroPickboxOffset moves it
                                                        // back into the UCS for the window. This window uses
                                                        // the full half size: in the 15-unit example it
                                                        // spans 7.5 units each way.
                                                        PromptSelectionResult psr = ed.SelectCrossingWindow(StartPoint - zeroPickboxOffset - pickboxOffset, StartPoint - zeroPickboxOffset + pickboxOffset);


                                                        if (psr.Status == PromptStatus.OK)
                                                        {
                                                            ids = psr.Value.GetObjectIds();
                                                        }

                                                        List<StructCabel> tmp_pl_list = null;
                                                        // GetCabelsInfo builds the StructCabel list from the
                                                        // selected ids. When the list is empty nothing
                                                        // happens, and control falls through to the commit
                                                        // check after the inner try.
                                                        tmp_pl_list = BaseUtils.GetCabelsInfo(tr1, ids);

                                                        if (tmp_pl_list.Count > 0)
                                                        {
                                                            // Вариант ГУ, окончание начатой ветви из графелемента коробки кабельной
                                                            if (tmp_pl_list.Count == 1)
                                                            {
                                                                StructSelectedLine cableData = new StructSelectedLine();
                                                                // With exactly one entry, that cable's own ObjectId,
                                                                // name, type, cable id and path are continued
                                                                // directly.
                                                                cableData.ID = tmp_pl_list[0].ID;
                                                                cableData.SelectedLineName = tmp_pl_list[0].lsname;
                                                                cableData.SelectedLineType = tmp_pl_list[0].Type;
                                                                cableData.Cabel_ID = tmp_pl_list[0].Cabel_ID;
                                                                cableData.Path = tmp_pl_list[0].Path;
                                                                cablesSelected.Add(cableData);
                                                                tr1.Commit();
                                                                gg = true;
                                                                DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                            }
                                                            else // Выбор одного или нескольких кабелей для продолжения в графических элементах
                                                            {
                                                                // Several entries open the form with every id from
                                                                // the window selection, not just the entries of
                                                                // tmp_pl_list, and with the drawing name in
                                                                // Segs_DwgID.
                                                                tr1.Commit();
                                                                gg = true;
                                                                FrmLineContinue FrmLine = new FrmLineContinue();
                                                                FrmLine.doc = doc;
                                                                FrmLine.StartPoint = StartPoint;
                                                                FrmLine.ids = ids.ToArray();
                                                                FrmLine.Segs_DwgID = doc.Name;
                                                                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                            }
                                                        }
                                                    }
                                                    #endregion
                                                }

                                            }
                                        }
                                        else
                                        {
                                            //поиск линий у графелеемента коробки кабельной
                                            ObjectId[] ids = new ObjectId[] { };

                                            // StartPoint is still the picked UCS point here, so
                                            // the window is taken around it with no origin shift
                                            // and the full half size.
                                            PromptSelectionResult psr = ed.SelectCrossingWindow(StartPoint - pickboxOffset, StartPoint + pickboxOffset);

                                            if (psr.Status == PromptStatus.OK)
                                            {
                                                ids = psr.Value.GetObjectIds();
                                            }

                                            // Контейнер прибора или шкафа
                                            if (ids.Length > 0)
                                            {
                                                // Only the first selected object is checked for
                                                // container XData, so the order of the selection
                                                // decides which object that is.
                                                DBObject containerObj = tr1.GetObject(ids[0], OpenMode.ForRead);
                                                if (containerObj != null)
                                                {
                                                    Entity containerEnt = (Entity)containerObj;
                                                    // Registered-application XData starts with the
                                                    // application name, so the container XML is expected
                                                    // in the second typed value. Fewer than two values
                                                    // end the command.
                                                    ResultBuffer rbContainer = containerEnt.GetXDataForApplication(Globals.KeyContainer);
                                                    if (rbContainer != null)
                                                    {
                                                        string containerXml = "";
                                                        XmlNode container_node;
                                                        TypedValue[] rbContainerType = rbContainer.AsArray();
                                                        if (rbContainerType.Length >= 2)
                                                        {
                                                            containerXml = rbContainerType[1].Value.ToString();
                                                            System.Xml.XmlDocument xmlContainer = new System.Xml.XmlDocument();
                                                            xmlContainer.LoadXml(containerXml);
                                                            container_node = xmlContainer.DocumentElement;
                                                        }
                                                        else
                                                        {
                                                            return;
                                                        }

                                                        // type and owner are read from child elements of the
                                                        // container XML, not from attributes. owner holds
                                                        // the handle string that is matched against
                                                        // UnitList.
                                                        string ownerType = XmlUtils.GetChildNodeValue(container_node, "type", "");
                                                        string owner_handle = XmlUtils.GetChildNodeValue(container_node, "owner", "");
                                                        string ownerLineNames = "";
                                                        // Only unit and cabinet owners supply line names.
                                                        // Any other type leaves ownerLineNames empty and
                                                        // leads to the message below.
                                                        if (ownerType == "unit" || ownerType == "cabinet")
                                                        {
                                                            UnitRecord owner = Globals.UnitList.Find(Item => Item.Handle == owner_handle);
                                                            ownerLineNames = owner.LineNames;
                                                        }
                                                        if (ownerLineNames == "")
                                                        {
                                                            MessageBox.Show("Нет ни одной свободной линии связи.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                            return;
                                                        }

                                                        List<string> usedLineNames = new List<string>();
                                                        List<CabelRecord> buildingLines = new List<CabelRecord>();
                                                        // The container object is cast to a polyline. A line
                                                        // counts as attached when its start or end point
                                                        // lies on that polyline.
                                                        Autodesk.AutoCAD.DatabaseServices.Polyline containerLine = (Autodesk.AutoCAD.DatabaseServices.Polyline)containerObj;

                                                        foreach (CabelRecord item in Globals.LineList)
                                                        {
                                                            if (UtilsGraphic.IsPointOnPolyline(containerLine, item.StartPoint.Value) || UtilsGraphic.IsPointOnPolyline(containerLine, item.EndPoint.Value))
                                                            {
                                                                if (usedLineNames.IndexOf(item.lsName) < 0)
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                    usedLineNames.Add(item.lsName);
                                                                }
                                                                else
                                                                {
                                                                    BaseUtils.GetObjectIDByHandle(doc.Database, item.Handle);
                                                                }
                                                            }
                                                        }

                                                        foreach (CabelRecord item in buildingLines)
                                                        {
                                                            Globals.LineList.Remove(item);
                                                        }

                                                        List<string> LineNames = new List<string>();
                                                        // The owner's semicolon-separated names are
                                                        // deduplicated and empty entries dropped. Names
                                                        // already attached to the container stay in this
                                                        // list.
                                                        string[] sLineNames = ownerLineNames.Split(';');
                                                        foreach (string LN in sLineNames)
                                                        {
                                                            if (LineNames.IndexOf(LN) < 0 && LN != "")
                                                            {
                                                                LineNames.Add(LN);
                                                            }
                                                        }
                                                        // This message can still appear when ownerLineNames
                                                        // holds only separators, such as ";;".
                                                        if (LineNames.Count == 0)
                                                        {
                                                            MessageBox.Show("Нет ни одной свободной линии связи.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                            return;
                                                        }

                                                        if (LineNames.Count == 1)
                                                        {
                                                            // The first LineList record with the name supplies
                                                            // the data, and here the segment's SegID is passed
                                                            // as ID. A name with no record ends the command with
                                                            // nothing drawn.
                                                            CabelRecord lineRecord = Globals.LineList.Find(Item => Item.lsName == LineNames[0]);
                                                            if (lineRecord != null)
                                                            {
                                                                StructSelectedLine cableData = new StructSelectedLine();
                                                                cableData.ID = lineRecord.SegID;
                                                                cableData.SelectedLineName = lineRecord.lsName;
                                                                cableData.SelectedLineType = lineRecord.type;
                                                                cableData.Cabel_ID = lineRecord.Cabel_ID;
                                                                cableData.Path = lineRecord.Path;
                                                                cablesSelected.Add(cableData);
                                                                tr1.Commit();
                                                                gg = true;
                                                                DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                            }
                                                        }
                                                        else if (LineNames.Count > 1)
                                                        {
                                                            List<ObjectId> cabsinesIDNames = new List<ObjectId>();
                                                            foreach (var LN in LineNames)
                                                            {
                                                                CabelRecord Tmp = Globals.LineList.Find(Item => Item.lsName == LN);
                                                                // Records with a null SegID, and SegIDs already
                                                                // listed, are skipped, so two names sharing a
                                                                // segment appear once in the form.
                                                                if (Tmp != null && Tmp.SegID != ObjectId.Null && cabsinesIDNames.IndexOf(Tmp.SegID) < 0)
                                                                {
                                                                    cabsinesIDNames.Add(Tmp.SegID);
                                                                }
                                                            }
                                                            // When no name has a usable segment, no form opens.
                                                            // tr1 is not committed on this path, and the return
                                                            // below leaves it to the Dispose in the outer
                                                            // finally.
                                                            if (cabsinesIDNames.Count > 0)
                                                            {
                                                                // отрисовать окно для выбора линий связи
                                                                FrmLineContinue FrmLine = new FrmLineContinue();
                                                                try
                                                                {
                                                                    FrmLine.doc = doc;
                                                                    FrmLine.StartPoint = StartPoint;
                                                                    FrmLine.ids = cabsinesIDNames.ToArray();
                                                                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                                }
                                                                finally
                                                                {
                                                                    cabsinesIDNames = null;
                                                                }
                                                            }
                                                        }
                                                        // The container path ends here whatever its outcome,
                                                        // so the cable search below is never tried for a
                                                        // container.
                                                        return;
                                                    }
                                                }
                                            }

                                            // Reached when the window selected nothing, or when
                                            // the first object has no container XData. The cables
                                            // crossing the window are then used as in the box
                                            // branch.
                                            List<StructCabel> tmp_pl_list = null;
                                            tmp_pl_list = BaseUtils.GetCabelsInfo(tr1, ids);

                                            if (tmp_pl_list.Count > 0)
                                            {

                                                // A single cable is continued directly with its own
                                                // ObjectId, so the new line picks up from that
                                                // existing segment.
                                                if (tmp_pl_list.Count == 1)
                                                {
                                                    StructSelectedLine cableData = new StructSelectedLine();
                                                    cableData.ID = tmp_pl_list[0].ID;
                                                    cableData.SelectedLineName = tmp_pl_list[0].lsname;
                                                    cableData.SelectedLineType = tmp_pl_list[0].Type;
                                                    cableData.Cabel_ID = tmp_pl_list[0].Cabel_ID;
                                                    cableData.Path = tmp_pl_list[0].Path;
                                                    cablesSelected.Add(cableData);
                                                    tr1.Commit();
                                                    gg = true;
                                                    DrawCabel_Continue(doc, StartPoint, cablesSelected);
                                                }
                                                else
                                                {
                                                    // Several cables open the form with the whole window
                                                    // selection and the drawing name, after tr1 has been
                                                    // committed.
                                                    tr1.Commit();
                                                    gg = true;
                                                    FrmLineContinue FrmLine = new FrmLineContinue();
                                                    FrmLine.doc = doc;
                                                    FrmLine.StartPoint = StartPoint;
                                                    FrmLine.ids = ids.ToArray();
                                                    FrmLine.Segs_DwgID = doc.Name;
                                                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(FrmLine);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception from the branches is caught here and not
                                        // rethrown, such as one from malformed xrecord XML or from
                                        // casting an object of another type. The command then ends
                                        // without a message.
                                        IsAddedToTrans = false;
                                    }
                                    finally
                                    {
                                        IsAddedToTrans = true;
                                    }

                                    // This check runs only when no branch returned early: after
                                    // the box branch, after the cable fallback, for a block
                                    // without a matching xrecord, or after a caught exception. gg
                                    // keeps a transaction that was already committed from being
                                    // committed again.
                                    if (IsAddedToTrans)
                                    {
                                        if (!gg)
                                        {
                                            tr1.Commit();
                                        }
                                    }
                                    else
                                    {
                                        tr1.Abort();
                                    }

                                }
                                finally
                                {
                                    // The Dispose runs on every path, including the early returns
                                    // that skip the check above. An AutoCAD transaction that was
                                    // neither committed nor aborted is aborted when it is
                                    // disposed.
                                    if (tr1 != null)
                                    {
                                        tr1.Dispose();
                                    }
                                }
                            }
                            break;
                    }
                }


            }
            finally
            {
                pro = null;
                // The snap setting saved at the start is restored on every exit from the try,
                // including a cancelled prompt, the early returns and exceptions not caught
                // inside.
                Application.SetSystemVariable("osmode", old);
            }
        }

        #endregion
    }
}
