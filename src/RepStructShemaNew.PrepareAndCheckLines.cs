/*
 * Helpers that work on an open AutoCAD drawing through a transaction they are given. They look up
 * text styles with fallbacks to "Standard" or the current style, unlock all layers, add a named
 * layer, reverse every model-space line, and save and close open drawings other than the active
 * one. CheckLines sets the direction of the unvisited lines of one DwgBC entry so they leave the
 * block points they connect to. It first works through blocks with MasterLinesTrue, floor blocks
 * before those with a parent handle, passing each matching line to CheckLinesStack. It then queues
 * the points of blocks with only MasterLinesFalse into explorePoints, and CheckLinesUnusedLines
 * runs after each of these two stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Data.OleDb;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Reflection.Emit;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Turns a text style id into its name. A null or erased id, an id that does not open as a
        /// TextStyleTableRecord, or any exception while opening all give "Standard", so callers get
        /// a name instead of an error. The db parameter is not read.
        /// </summary>
        public static string GetTextStyleNameByObjectId(Database db, Transaction tr, ObjectId styleId)
        {
            if (styleId.IsNull || styleId.IsErased)
                return "Standard";

            try
            {
                TextStyleTableRecord styleRecord = tr.GetObject(styleId, OpenMode.ForRead) as TextStyleTableRecord;
                if (styleRecord != null)
                {
                    return styleRecord.Name;
                }
                else
                {
                    return "Standard";
                }
            }
            catch 
            {
                return "Standard";
            }
        }

        /// <summary>
        /// Finds a style id by name with a fallback in steps. A null or empty name returns
        /// db.Textstyle, the drawing's current style. A name in the style table returns its id.
        /// Otherwise the method returns "Standard" if the table has it, else the current style.
        /// Example: a missing "Arial" with "Standard" present gives the Standard id.
        /// </summary>
        public static ObjectId GetTextStyleIdByName(Database db, Transaction tr, string styleName)
        {
            if (string.IsNullOrEmpty(styleName))
                return db.Textstyle;

            TextStyleTable table = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

            if (table.Has(styleName))
            {
                return table[styleName];
            }

            // Стиль не найден — вернуть Standard или текущий
            if (table.Has("Standard"))
            {
                return table["Standard"];
            }
           
            return db.Textstyle; // fallback - текущий стиль
        }

        /// <summary>
        /// Clears IsLocked on every locked layer record, so that entities on those layers can be
        /// changed in the same transaction. Nothing is saved until the caller commits tr.
        /// </summary>
        public static void UnlockLayers(Database db, Transaction tr)
        {

            LayerTable layerTable = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

            List<string> res_list = new List<string>();

            foreach (ObjectId layerId in layerTable)
            {
                // Each record is opened for write even when it is not locked. A cast that gives
                // null is skipped.
                LayerTableRecord layerRec = tr.GetObject(layerId, OpenMode.ForWrite) as LayerTableRecord;
                if (layerRec != null)
                {
                    if (layerRec.IsLocked)
                    {
                        layerRec.IsLocked = false;
                    }
                }
            }

        }


        /// <summary>
        /// Adds the layer "BC-ОТЛАДКА" with default properties when the table lacks it. The Has
        /// check makes repeated calls add nothing. The table is opened for write even when no layer
        /// is added.
        /// </summary>
        public static void CreateNewLayer(Database db, Transaction tr)
        {
            LayerTable layerTable = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;

            if (!layerTable.Has("BC-ОТЛАДКА"))
            {
                // Создаем новый слой
                LayerTableRecord newLayer = new LayerTableRecord();
                newLayer.Name = "BC-ОТЛАДКА";

                // Добавляем слой в таблицу слоев
                layerTable.Add(newLayer);
                // The new record is registered with the transaction after Add, so it is committed
                // or rolled back together with tr.
                tr.AddNewlyCreatedDBObject(newLayer, true);

            }
        }


        /// <summary>
        /// Flips every Line in model space by swapping its start and end points through
        /// ReverseCurve, and leaves other entity types unchanged. The reversal has no condition, so
        /// two runs give back the first directions.
        /// </summary>
        public static void ReverseAllLines(Database db, Transaction tr)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (bt == null || bt.IsErased)
                return;

            BlockTableRecord modelSpace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            if (modelSpace == null || modelSpace.IsErased)
                return;

            // The total counts every model-space entity, not only lines. This makes the countdown
            // reach zero after the last entity of any type.
            int all_count = modelSpace.Cast<ObjectId>().Count();
            int step_count = 0;

            ProgressForm progressForm = new ProgressForm(all_count, step_count, "Изменение направления линий...");
            progressForm.Show();


            foreach (ObjectId objectId in modelSpace)
            {
                // Проверка объекта на существование/удаление
                DBObject obj = tr.GetObject(objectId, OpenMode.ForRead);
                if (obj == null || obj.IsErased)
                    continue;

                Line line = obj as Line;
                if (line != null)
                {
                    // A failure on one line is written to the command line, and the loop goes on
                    // with the next entity.
                    try
                    {
                        line.UpgradeOpen();
                        line.ReverseCurve();
                    }
                    catch (System.Exception ex)
                    {
                        doc.Editor.WriteMessage(ex.ToString());
                    }
                }

                // all_count serves as a countdown of entities still to go. With 3 entities,
                // UpdateProgress receives 2, 1 and then 0, while step_count stays 0.
                all_count = all_count - 1;

                progressForm.UpdateProgress(all_count);
            }

            progressForm.Close();
        }


        /// <summary>
        /// For each file name, looks for an open document at Globals.project_path\Dwg\&lt;name&gt;
        /// through BaseUtils.FindAcadDocByName. If that document is open but not active, it is
        /// saved and closed. Names with no open document are skipped, and the active drawing stays
        /// open. An exception on one document is shown in a message box before the next name is
        /// tried.
        /// </summary>
        public static void CloseUnActiveDocuments(List<string> dwgList)
        {
            foreach (string s in dwgList)
            {
                // Поиск, закрытие документа AutoCAD по имени файла
                Document documentforRead = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + s);

                if (documentforRead != null)
                {
                    if (documentforRead.IsActive == false)
                    {
                        try
                        {
                            // The document's own Name is passed to CloseAndSave, so the drawing is
                            // saved over its current file.
                            string filename = documentforRead.Name;
                            // Закрытие документа с сохранением
                            documentforRead.CloseAndSave(filename);
                        }
                        catch (System.Exception err)
                        {
                            System.Windows.Forms.MessageBox.Show(err.ToString());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Turns the unvisited lines of one DwgBC so that, at each block point, the matching lines
        /// start at that point, and then follows on from them through CheckLinesStack. Only entries
        /// whose Type is "BlockData" are split out here. Blocks with neither MasterLinesTrue nor
        /// MasterLinesFalse fall into neither group. Lines are opened through kvpDwgBC.Value.tr, so
        /// that transaction must still be open.
        /// </summary>
        private static void CheckLines(KeyValuePair<string, DwgBC> kvpDwgBC)
        {


            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
           
            // The progress total comes from GetTotalUnvisitedCount. The same form is passed to
            // CheckLinesStack and CheckLinesUnusedLines.
            int all_count = GetTotalUnvisitedCount();
            int step_count = 0;

            ProgressForm progressForm = new ProgressForm(all_count, step_count, "Проверка направления линий...");
            progressForm.Show();

            // Создаем коллекции.

            Dictionary<Point3d, BlockData> dic_MonolithPoint_BlockData = new Dictionary<Point3d, BlockData>(); // Отобрали все блоки с Masterlines

            Dictionary<Point3d, BlockData> dic_NotMonolithPoint_BlockData = new Dictionary<Point3d, BlockData>(); // Блоки только с MasterlinesFalse



            // Разделяем блоки с мастерлиниями от блоков без мастерлиний.
            foreach (var kvpDwgBC_dictionary_Point_BlockData in kvpDwgBC.Value.dictionary_Point_BlockData)
            {
                // A block with at least one MasterLinesTrue goes to the first group whatever
                // MasterLinesFalse holds. The second group takes blocks whose masterlines are all
                // in MasterLinesFalse.
                if (kvpDwgBC_dictionary_Point_BlockData.Value.Type == "BlockData")
                {
                    if (kvpDwgBC_dictionary_Point_BlockData.Value.MasterLinesTrue.Count > 0)
                    {
                        dic_MonolithPoint_BlockData[kvpDwgBC_dictionary_Point_BlockData.Key] = kvpDwgBC_dictionary_Point_BlockData.Value;
                    }
                    else if (kvpDwgBC_dictionary_Point_BlockData.Value.MasterLinesTrue.Count == 0 && kvpDwgBC_dictionary_Point_BlockData.Value.MasterLinesFalse.Count > 0)
                    {
                        dic_NotMonolithPoint_BlockData[kvpDwgBC_dictionary_Point_BlockData.Key] = kvpDwgBC_dictionary_Point_BlockData.Value;
                    }
                }
            }

            // Сортируем отобранные блоки с masterlines по принципу: 1-Этажные блоки; 2-подземные блоки

            Dictionary<Point3d, BlockData> dic_MonolithPoint_BlockData_Floor = new Dictionary<Point3d, BlockData>();
            Dictionary<Point3d, BlockData> dic_MonolithPoint_BlockData_Underground = new Dictionary<Point3d, BlockData>();
            // Разделяем блоки с мастерлиниями на подземку и не подземку
            foreach (var kvpDwgBC_dictionary_Point_BlockData_MonolithPoint in dic_MonolithPoint_BlockData)
            {
                // Если родительской ссылки нету, то это блоки-примитивы.
                if (kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value.ParentHandle == "")
                {
                    // Only an empty ParentHandle puts a block in the floor group. Any other value
                    // puts it in the underground group.
                    dic_MonolithPoint_BlockData_Floor[kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Key] = kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value;
                }
                // Если родительская ссылка есть, то это подземные блоки.
                else
                {
                    dic_MonolithPoint_BlockData_Underground[kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Key] = kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value;
                }
            }

            // Сначала идут блоки первого этажа поэтому  формируем новый список который начинается с блоков первого этажа и заканчивается блоками подземки

            Dictionary<Point3d, BlockData> dic_Floors_Underground = new Dictionary<Point3d, BlockData>();
            // Floor blocks are added before underground ones. A Dictionary that only receives Add
            // calls and has nothing removed enumerates in insertion order, which gives
            // floors-first processing. Both groups come from the keys of one dictionary, so the
            // ContainsKey check below never drops an entry.
            foreach (var kvp in dic_MonolithPoint_BlockData_Floor)
            {
                dic_Floors_Underground.Add(kvp.Key, kvp.Value);
            }
            foreach (var kvp in dic_MonolithPoint_BlockData_Underground)
            {
                if (!dic_Floors_Underground.ContainsKey(kvp.Key))
                {
                    dic_Floors_Underground.Add(kvp.Key, kvp.Value);
                }
            }


            // Сортированный список с масплайнами итерируем и проставляем их в очередь
            // Сначала обрабатываются блоки 1-го этажа, потом подземные блоки.
            foreach (var kvpDwgBC_dictionary_Point_BlockData_MonolithPoint in dic_Floors_Underground)
            {
                if (kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value.Type == "BlockData" && kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value.MasterLinesTrue.Count > 0)
                {
                    Point3d path = kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Key;

                    

                    // Отобрали все ObjectId всех линий с заданным path.
                    HashSet<ObjectId> hashSet_all_Ids_for_path = new HashSet<ObjectId>();
                    // Collects the lines the finder ties to the block point. IntersectWith works
                    // on a copy, so the set returned by FindLinesByPoint is not changed and only
                    // lines still in notvisitedLines_HashSet_idsAll remain.
                    hashSet_all_Ids_for_path = kvpDwgBC.Value.lineFinderAll.FindLinesByPoint(path);

                    HashSet<ObjectId> common_Ids_for_path_not_visited = new HashSet<ObjectId>(hashSet_all_Ids_for_path);
                    common_Ids_for_path_not_visited.IntersectWith(kvpDwgBC.Value.notvisitedLines_HashSet_idsAll);

                    List<ObjectId> notVisited_listObjectIdLinesInPoint_Out = new List<ObjectId>();
                    List<ObjectId> notVisited_listObjectIdLinesInPoint_In = new List<ObjectId>();

                    // Определяем входит или исходит линия из выбранной точки
                    foreach (ObjectId objectIdLine in common_Ids_for_path_not_visited)
                    {
                        Line line = new Line();
                        line = kvpDwgBC.Value.tr.GetObject(objectIdLine, OpenMode.ForRead) as Line;

                        // IsEqualTo uses the global default tolerance. A line that starts at the
                        // point is outgoing, and one that ends there is incoming. A zero-length
                        // line at the point counts as outgoing because the start test runs first.
                        // A line that touches the point at neither end is dropped.
                        if (line.StartPoint.IsEqualTo(path))
                        {
                            notVisited_listObjectIdLinesInPoint_Out.Add(objectIdLine);
                            continue;
                        }
                        else if (line.EndPoint.IsEqualTo(path))
                        {
                            notVisited_listObjectIdLinesInPoint_In.Add(objectIdLine);
                            continue;
                        }
                    }



                    // Запись в переменные линий. Out и In отдельно
                    List<LineData> lineDatalist_byPoint_listObjectIdLinesInPoint_Out = new List<LineData>();
                    // LineData entries are matched by id in lineDatalist, so a line with no
                    // LineData entry is left out from here on.
                    lineDatalist_byPoint_listObjectIdLinesInPoint_Out = kvpDwgBC.Value.lineDatalist
                        .Where(obj => notVisited_listObjectIdLinesInPoint_Out.Contains(obj.id)).ToList();

                    List<LineData> lineDatalist_byPoint_notVisited_listObjectIdLinesInPoint_In = new List<LineData>();
                    lineDatalist_byPoint_notVisited_listObjectIdLinesInPoint_In = kvpDwgBC.Value.lineDatalist
                        .Where(obj => notVisited_listObjectIdLinesInPoint_In.Contains(obj.id)).ToList();

                    // Сортируем линии по имени
                    lineDatalist_byPoint_listObjectIdLinesInPoint_Out = OrderByLineName(lineDatalist_byPoint_listObjectIdLinesInPoint_Out);
                    lineDatalist_byPoint_notVisited_listObjectIdLinesInPoint_In = OrderByLineName(lineDatalist_byPoint_notVisited_listObjectIdLinesInPoint_In);

                    // Outgoing lines come first, and each group keeps the order given by
                    // OrderByLineName. Lines that already point away from the block are therefore
                    // handled before lines that need reversing.
                    List<LineData> allLineDatalist_byPoint = new List<LineData>();
                    // Сначала идут линии исходящие из точки, затем линии входящие в точку.
                    allLineDatalist_byPoint.AddRange(lineDatalist_byPoint_listObjectIdLinesInPoint_Out);
                    allLineDatalist_byPoint.AddRange(lineDatalist_byPoint_notVisited_listObjectIdLinesInPoint_In);

 

                    // Итерируем по линиям собранным по точке
                    foreach (LineData lineData in allLineDatalist_byPoint)
                    {
                        // Итерируем по мастерлиниям цели
                        foreach (LineData targetLineData in kvpDwgBC_dictionary_Point_BlockData_MonolithPoint.Value.MasterLinesTrue)
                        {
                            // A line is taken only when both its lineName and its type match a
                            // masterline of this block. If several masterlines match, the same
                            // line is reached again, and the not-visited test below decides
                            // whether it is handled again.
                            if (lineData.lineName == targetLineData.lineName && lineData.type == targetLineData.type)
                            {
                                Line line = new Line();
                                line = kvpDwgBC.Value.tr.GetObject(lineData.id, OpenMode.ForWrite) as Line;
                                // The test is made for each line at this point, not only on the
                                // set built earlier. A line that is no longer listed as not
                                // visited when its turn comes is therefore passed over.
                                if (ContainsObjectIdInNotvisitedLinesListDwgBC(kvpDwgBC.Value, line.ObjectId)) // Если линия есть в нерассматриваемых, то переворачиваем
                                {
                                    // Example: an incoming line from A to the block point fails
                                    // this test and is reversed to run from the block point to A.
                                    // An outgoing line is left as it is. CheckLinesStack then
                                    // receives the line together with its DwgBC.
                                    if (!line.StartPoint.IsEqualTo(path))
                                    {
                                        
                                        line.ReverseCurve();
                                    }
                                    LineWithDwgBC lineWithDwgBC = new LineWithDwgBC();
                                    lineWithDwgBC.Line = line;
                                    lineWithDwgBC.DwgBC = kvpDwgBC.Value;
                                    CheckLinesStack(lineWithDwgBC, progressForm);
                                }
                            }
                        }
                    }


                }
            }
            // The first CheckLinesUnusedLines pass runs after all masterline blocks and before any
            // point of a block without masterlines is queued.
            CheckLinesUnusedLines(progressForm);


            List<string> list_riser_names = new List<string>();

            // С блоками без масплайнов подход такой же, сначала блоки без ссылки на родителя
            List<Point3d> dic_NotMonolithPoint_BlockData_toPrimitives = new List<Point3d>();
            List<Point3d> dic_NotMonolithPoint_BlockData_toUnderground = new List<Point3d>();

            // Points of blocks with only MasterLinesFalse are split by ParentHandle in the same
            // way. The two lists are then joined so that points with an empty handle come first.
            foreach (var kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint in dic_NotMonolithPoint_BlockData)
            {
                if (kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Value.ParentHandle == "")
                {
                    dic_NotMonolithPoint_BlockData_toPrimitives.Add(kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Key);
                }
                else
                {
                    dic_NotMonolithPoint_BlockData_toUnderground.Add(kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Key);
                }

                if (kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Value.Type == "Riser" && !list_riser_names.Contains(kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Value.Position_name))
                {
                    list_riser_names.Add(kvpDwgBC_dictionary_Point_BlockData_NotMonolithPoint.Value.Position_name);
                }
            }

            // Создать спиок с блоками nomonolith сотрированными по родителям
            dic_NotMonolithPoint_BlockData_toPrimitives.AddRange(dic_NotMonolithPoint_BlockData_toUnderground);
            // Проверка очереди для блоков не имеющих мастерлиний
            if (dic_NotMonolithPoint_BlockData_toPrimitives != null && dic_NotMonolithPoint_BlockData_toPrimitives.Count > 0)
            {
                // Each point is wrapped with its DwgBC and added to the shared explorePoints
                // queue, and this loop processes none of them. The second CheckLinesUnusedLines
                // call follows once every point is queued, and it does not run when there are no
                // such points.
                foreach (Point3d point in dic_NotMonolithPoint_BlockData_toPrimitives)
                {
                    PointWithDwgBC pointWithDwgBC = new PointWithDwgBC();
                    pointWithDwgBC.Point = point;
                    pointWithDwgBC.DwgBC = kvpDwgBC.Value;
                    explorePoints.Enqueue(pointWithDwgBC);
                }
                CheckLinesUnusedLines(progressForm);
            }

            foreach (string riser_name in list_riser_names)
            {
                RiserUtils.SetRiserLineNames(riser_name);
            }

            // The form is closed after both stages have finished.
            progressForm.Close();
        }
    }
}
