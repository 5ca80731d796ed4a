/*
 * Builds the per-section cable data for a report. GetDataBySections reads the drawings listed in
 * the project file and lets ReadCabels fill SectionRecords from each one. It then groups each
 * section's segments by line name, orients segment ends and sorts lines and UGOs, and finally
 * merges each line across sections to mark boundary UGOs and reorder each section's UGO list to
 * match. UGO objects are shared by reference between segments, section lists and merged lists, so
 * a flag set in one list shows in the others. GetUgoLineName decides whether a UGO belongs to a
 * line, GetUgoListByLine rebuilds one line's UGO order from ReportSectionList, and
 * DefineFirstLastUgo marks entry UGOs recursively along branch lines.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Xml;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using Section = MigraDocCore.DocumentObjectModel.Section;
using DocumentFormat.OpenXml;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;


namespace TelroVex
{
    #region Клас RepStructShema

    static partial class RepStructShema
    {
        /// <summary>
        /// Получение списка разделов с кабелем
        /// </summary>
        /// <returns></returns>
        public static List<SectionRecord> GetDataBySections()
        {
            // XmlDoc holds the project file. SectionList is filled by ReadCabels for every
            // readable drawing, then re-sorted and enriched in place, and is the value returned.
            XmlDocument XmlDoc = new XmlDocument();
            List<SectionRecord> SectionList = new List<SectionRecord>();

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // LineNames is reused and cleared for each section. FirstUgo serves only as a
            // temporary when two segment ends are swapped.
            List<string> LineNames = new List<string>();
            UGO FirstUgo = new UGO();

            #region   Читаем данные о кабелях  по разделам проекта

            //Обработка разделов проекта

            if (Globals.project_path != "" && System.IO.File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                //Если существует файл проекта

                //Читаем данные о кабелях
                XmlDoc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);

                // Every project_file element anywhere in the document is visited. Elements without
                // a file_name child are skipped, and each file_name is taken as a drawing name
                // under the project's Dwg folder.
                XmlElement root = XmlDoc.DocumentElement;
                XmlNodeList NodeItemList = root.SelectNodes("//project_file");

                foreach (XmlNode OneNode in NodeItemList)
                {
                    //Есть поле file_name
                    XmlNode FileNameNode = OneNode.SelectSingleNode("file_name");
                    if (FileNameNode != null)
                    {
                        //может произойти защита документа и ReadDwgFile вызовет exception
                        //исключительная ситуация будет перехвачена и сообщение об ошибки не выдаться.

                        string FileName = FileNameNode.InnerText;

                        // If the drawing is already open in the editor, its live database is read
                        // in the else branch; otherwise the file is read from disk into a separate
                        // database.
                        Autodesk.AutoCAD.ApplicationServices.Document ReadDoc = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + FileName);

                        if (ReadDoc == null)
                        {
                            ReadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                            // The active document stays locked for the whole disk read, while the
                            // drawing itself goes into a side database created with
                            // buildDefaultDrawing false and noDocument true, so that database is
                            // empty until ReadDwgFile fills it.
                            using (ReadDoc.LockDocument())
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Database LocalDb = new Autodesk.AutoCAD.DatabaseServices.Database(false, true))
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.Transaction LocalTr = LocalDb.TransactionManager.StartTransaction())
                                    {
                                        try
                                        {
                                            // A missing file triggers continue, which leaves the
                                            // try and all three using blocks: the transaction is
                                            // disposed without Commit, the side database is
                                            // disposed, the lock is released, and the loop moves
                                            // to the next project_file.
                                            if (!File.Exists(Globals.project_path + "\\Dwg\\" + FileName))
                                            {
                                                continue;
                                            }

                                            // The file is opened for shared read, with code-page
                                            // conversion allowed and an empty password. A
                                            // protected or unreadable drawing throws here, and the
                                            // empty catch below skips it without a message.
                                            LocalDb.ReadDwgFile(
                                                Globals.project_path + "\\Dwg\\" + FileName, System.IO.FileShare.Read, true, "");

                                            // ReadCabels gets the full path, the database and its
                                            // open transaction, and appends to SectionList through
                                            // ref. Anything it added before an exception stays in
                                            // the list.
                                            ReadCabels(Globals.project_path + "\\Dwg\\" + FileName, LocalDb, LocalTr, ref SectionList);
                                        }
                                        catch
                                        {

                                        }

                                        // Commit runs whether or not reading failed, closing the
                                        // transaction on the side database before the database is
                                        // disposed.
                                        LocalTr.Commit();
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Документ уже открыт, транзакции есть, по сути неважно ошибка или нет
                            using (ReadDoc.LockDocument())
                            {
                                // For an open drawing, the transaction is started on the
                                // document's own database under its document lock, and it is
                                // committed even if ReadCabels threw.
                                using (Transaction OnTransaction = ReadDoc.Database.TransactionManager.StartTransaction())
                                {
                                    try
                                    {
                                        ReadCabels(Globals.project_path + "\\Dwg\\" + FileName, ReadDoc.Database, OnTransaction, ref SectionList);
                                    }
                                    catch
                                    {

                                    }

                                    OnTransaction.Commit();
                                }
                            }
                        }
                    }
                }

            }
            #endregion

            //Список кабелей только по линиям связи в разделах
            foreach (SectionRecord OneSection in SectionList)
            {
                // From here each section is handled on its own. Its segments are grouped into one
                // CABEL_BY_LINE per distinct line name, UGOs are collected, segments are filtered
                // and oriented, and the result is sorted and stored in OneSection.Cabels.
                LineNames.Clear();

                //Уникальный список линий связи в разделе
                foreach (CabelLine OneCab in OneSection.CabelLines)
                {
                    // IndexOf keeps the names unique in first-seen order; for example, segments on
                    // lines A, B, A give LineNames A, B.
                    if (LineNames.IndexOf(OneCab.LineName) < 0)
                    {
                        LineNames.Add(OneCab.LineName);
                    }
                }

                List<CABEL_BY_LINE> LineCabList = new List<CABEL_BY_LINE>();

                foreach (string OneLineName in LineNames)
                {
                    //Разбиваем имя линии связи
                    StructLineName LineName = LineUtils.DecodeLineName(OneLineName);

                    //Нужно для последующей сортировки
                    int PathLength = ClassUtils.GetPathLength(LineName.Path);

                    // PathLength from the decoded path is the first key in the ordering of lines
                    // below.
                    CABEL_BY_LINE OneCab = new CABEL_BY_LINE();
                    OneCab.LineName = OneLineName;
                    OneCab.Path = LineName.Path;
                    OneCab.PathLength = PathLength;
                    OneCab.LineType = "";
                    OneCab.Layer = "";

                    // Every segment of the section with a matching LineName joins this line.
                    // LineType and Layer are overwritten on each match, so they come from the last
                    // matching segment.
                    foreach (CabelLine OneSegment in OneSection.CabelLines)
                    {
                        if (OneSegment.LineName == OneLineName)
                        {
                            OneCab.LineType = OneSegment.LineType;
                            OneCab.Layer = OneSegment.Layer;
                            OneCab.Segments.Add(OneSegment);
                        }
                    }
                    LineCabList.Add(OneCab);
                }

                //Необходимо составить список УГО из входящих сегментов для каждой линии связи
                foreach (CABEL_BY_LINE OneLine in LineCabList)
                {
                    foreach (CabelLine Seg in OneLine.Segments)
                    {
                        // A segment end with a null or empty handle is skipped, and an end whose
                        // handle is already in UGO_list is not added a second time.
                        if (Seg.UGO_1.Handle != null && Seg.UGO_1.Handle != "")
                        {
                            UGO FindUrc = OneLine.UGO_list.Find(delegate (UGO Item) { return Item.Handle == Seg.UGO_1.Handle; });
                            if (FindUrc == null)
                            {
                                //вот тут нужно уже смотреть - какой линии УГО принадлежит. Если общее количество УГО имеющих ссылки на нужную линию > 0, то УГО принадлежит своей линии
                                //а то получается так, что в списке УГО может появиться имя линии, которой УГО не принадлежит.
                                string Name1 = GetUgoLineName(Seg.UGO_1.Handle, Seg.LineName);
                                // GetUgoLineName returns the requested name, another line name
                                // (for a cabinet), or "". The UGO is added only on an exact match
                                // with this segment's line. The added object is the segment's own
                                // UGO instance, so setting LineName also changes the segment end.
                                if (Seg.LineName == Name1)
                                {
                                    Seg.UGO_1.LineName = Name1;
                                    OneLine.UGO_list.Add(Seg.UGO_1);
                                }
                            }
                        }

                        if (Seg.UGO_2.Handle != null && Seg.UGO_2.Handle != "")
                        {
                            UGO FindUrc = OneLine.UGO_list.Find(delegate (UGO Item) { return Item.Handle == Seg.UGO_2.Handle; });
                            if (FindUrc == null)
                            {
                                string Name1 = GetUgoLineName(Seg.UGO_2.Handle, Seg.LineName);
                                if (Seg.LineName == Name1)
                                {
                                    Seg.UGO_2.LineName = Name1;
                                    OneLine.UGO_list.Add(Seg.UGO_2);
                                }
                            }
                        }
                    }
                }

                //Удаление лишних сегментов
                foreach (CABEL_BY_LINE OneCab in LineCabList)
                {
                    // DeleteVoidCabels gets the section's DwgID and replaces the segment list.
                    // UGO_list was built before this step and is not rebuilt, so it still holds
                    // UGOs gathered from all original segments.
                    OneCab.Segments = DeleteVoidCabels(OneSection.DwgID, OneCab.Segments);
                }

                foreach (CABEL_BY_LINE OneCab in LineCabList)
                {
                    foreach (CabelLine Seg in OneCab.Segments)
                    {
                        // A line is marked IsAddress as soon as any remaining segment has an end
                        // whose PositType is "address"; break then stops scanning that line's
                        // segments.
                        if (Seg.UGO_1.PositType == "address" || Seg.UGO_2.PositType == "address")
                        {
                            OneCab.IsAddress = true;
                            break;
                        }
                    }
                }

                //проверка порядка концов линий
                //проверка УГО
                //чтобы последним в линии был устройтво типа МПТ, МДЛ, РИУ а не прибор

                foreach (CABEL_BY_LINE OneCab in LineCabList)
                {
                    foreach (CabelLine Seg in OneCab.Segments)
                    {
                        // Ends are swapped by reference. When UGO_2.ParentHandle is exactly "" and
                        // UGO_1's is anything else, null included, UGO_1 moves to UGO_2.
                        if (Seg.UGO_2.ParentHandle == "" && Seg.UGO_1.ParentHandle != "")
                        {
                            FirstUgo = Seg.UGO_1;
                            Seg.UGO_1 = Seg.UGO_2;
                            Seg.UGO_2 = FirstUgo;
                        }
                        else
                        {
                            // The master-type check applies only when the ParentHandle rule did
                            // not swap. Only a segment whose UGO_2 alone is a master type for the
                            // segment's LineType is swapped, so that end becomes UGO_1; two master
                            // ends or two non-master ends keep their order.
                            bool Flag1 = XmlUtils.IsMasterType(Seg.UGO_1.master_types, Seg.LineType);
                            bool Flag2 = XmlUtils.IsMasterType(Seg.UGO_2.master_types, Seg.LineType);
                            if (Flag2 == true && Flag1 == false)
                            {
                                FirstUgo = Seg.UGO_1;
                                Seg.UGO_1 = Seg.UGO_2;
                                Seg.UGO_2 = FirstUgo;
                            }
                        }
                    }
                }

                //Сортировка линий по длине маршрута
                LineCabList.Sort(delegate (CABEL_BY_LINE CabelLine1, CABEL_BY_LINE CabelLine2)
                {
                    // A line with a positive PathLength sorts before one with PathLength 0. After
                    // that, shorter paths come first, then String.Compare on LineType and
                    // LineName. Example: lengths 0, 2, 1 sort as 1, 2, 0.
                    int res;

                    //Для корректной работы функции Sort!!!!
                    if (CabelLine1.PathLength == 0 && CabelLine2.PathLength > 0)
                    {
                        res = 1;
                    }
                    else if (CabelLine1.PathLength > 0 && CabelLine2.PathLength == 0)
                    {
                        res = -1;
                    }
                    else if (CabelLine1.PathLength > CabelLine2.PathLength) //Сначала по длине
                    {
                        res = 1;
                    }
                    else if (CabelLine1.PathLength < CabelLine2.PathLength)
                    {
                        res = -1;
                    }
                    else
                    {
                        //Потом по типу кабеля
                        res = String.Compare(CabelLine1.LineType, CabelLine2.LineType);

                        //Потом по имени линии связи
                        if (res == 0)
                        {
                            res = String.Compare(CabelLine1.LineName, CabelLine2.LineName);

                            // When length, type and name are equal, lines are compared by the
                            // smallest UGO_1.PositNumber over their segments, then by the largest
                            // UGO_2.PositNumber. The maximums start at 0, so non-positive numbers
                            // leave them at 0. Example: segments 3→5 and 1→4 give min 1 and max 5.
                            if (res == 0)
                            {
                                //Несортированные линии
                                //Сравнивать нужно по минимальному номеру на линии и затем по максимуму
                                int FirstMin = Int32.MaxValue;
                                int FirstMax = 0;
                                int SecondMin = Int32.MaxValue;
                                int SecondMax = 0;

                                foreach (CabelLine OneSeg in CabelLine1.Segments)
                                {
                                    if (OneSeg.UGO_1.PositNumber < FirstMin)
                                    {
                                        FirstMin = OneSeg.UGO_1.PositNumber;
                                    }

                                    if (OneSeg.UGO_2.PositNumber > FirstMax)
                                    {
                                        FirstMax = OneSeg.UGO_2.PositNumber;
                                    }
                                }


                                foreach (CabelLine OneSeg in CabelLine2.Segments)
                                {
                                    if (OneSeg.UGO_1.PositNumber < SecondMin)
                                    {
                                        SecondMin = OneSeg.UGO_1.PositNumber;
                                    }

                                    if (OneSeg.UGO_2.PositNumber > SecondMax)
                                    {
                                        SecondMax = OneSeg.UGO_2.PositNumber;
                                    }
                                }

                                if (FirstMin > SecondMin)
                                {
                                    res = 1;
                                }
                                else if (FirstMin < SecondMin)
                                {
                                    res = -1;
                                }
                                else if (FirstMax > SecondMax)
                                {
                                    res = 1;
                                }
                                else if (FirstMax < SecondMax)
                                {
                                    res = -1;
                                }
                                else
                                {
                                    res = 0;
                                }

                            }
                        }
                    }

                    return res;
                });

                //Сортировка УГО по длине номера маршрута

                foreach (CABEL_BY_LINE OneCab in LineCabList)
                {
                    // UGOs within a line are ordered by PathLength, then PositNumber, both
                    // ascending. Ties return 0, and List.Sort is not stable, so tied UGOs may
                    // change places.
                    OneCab.UGO_list.Sort(delegate (UGO Ugo1, UGO Ugo2)
                    {
                        int res = 0;

                        if (Ugo1.PathLength > Ugo2.PathLength)
                        {
                            res = 1;
                        }
                        else if (Ugo1.PathLength < Ugo2.PathLength)
                        {
                            res = -1;
                        }
                        else
                        {
                            //В одной папке должны быть устройства, пересортируем их в соответствии с порядковыми номерами
                            if (Ugo1.PositNumber > Ugo2.PositNumber)
                            {
                                res = 1;
                            }
                            else if (Ugo1.PositNumber < Ugo2.PositNumber)
                            {
                                res = -1;
                            }
                        }

                        return res;
                    });

                    // With two or more UGOs, SortUgoByLine receives the first UGO of the sorted
                    // list, the line's segments and the list, and fills UgoOrdered. UGOs it did
                    // not place are then appended in their sorted order, matched by handle, so
                    // none is lost. A single UGO leaves the list unchanged.
                    if (OneCab.UGO_list.Count > 1)
                    {
                        //Дополнительная сортировка по линии связи
                        List<UGO> UgoOrdered = new List<UGO>();

                        SortUgoByLine(OneCab.LineName, OneCab.UGO_list[0], OneCab.Segments, OneCab.UGO_list, ref UgoOrdered);

                        foreach (UGO OneUgo in OneCab.UGO_list)
                        {
                            UGO FindUrc = UgoOrdered.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                            if (FindUrc == null)
                            {
                                UgoOrdered.Add(OneUgo);
                            }
                        }

                        OneCab.UGO_list = UgoOrdered;
                    }
                }

                // The section now holds the sorted line list. Later steps read these CABEL_BY_LINE
                // objects and reorder their UGO lists in place.
                OneSection.Cabels = LineCabList;
            }

            //Сортировка по шкафу
            if (SectionList.Count > 1)
            {
                // Sections are ordered by HouseName using String.Compare, then by FloorNumber
                // descending. Example: in one house, floors 1, 3, 2 become 3, 2, 1.
                SectionList.Sort(delegate (SectionRecord Section1, SectionRecord Section2)
                {
                    int res;

                    if (Section1.HouseName != Section2.HouseName)
                    {
                        res = String.Compare(Section1.HouseName, Section2.HouseName);
                    }
                    else
                    {
                        if (Section1.FloorNumber < Section2.FloorNumber)
                        {
                            res = 1;
                        }
                        else if (Section1.FloorNumber > Section2.FloorNumber)
                        {
                            res = -1;
                        }
                        else
                        {
                            res = 0;
                        }
                    }

                    return res;
                });
            }

            //Выходные данные - отделаный список кабелей по линиям 
            List<CABEL_BY_LINE> CableListByLine = new List<CABEL_BY_LINE>();

            //Подготовка
            foreach (SectionRecord OneSection1 in SectionList)
            {
                // The merged list gets one empty entry per distinct line name across all sections,
                // in sorted section order. Name, type, layer and path are copied from the first
                // section where the line appears.
                foreach (CABEL_BY_LINE Cab in OneSection1.Cabels)
                {
                    CABEL_BY_LINE FindedLineCab = CableListByLine.Find(delegate (CABEL_BY_LINE Item) { return Item.LineName == Cab.LineName; });

                    if (FindedLineCab == null)
                    {
                        CABEL_BY_LINE AddCab = new CABEL_BY_LINE();
                        AddCab.LineName = Cab.LineName;
                        AddCab.LineType = Cab.LineType;
                        AddCab.Layer = Cab.Layer;
                        AddCab.Path = Cab.Path;
                        AddCab.PathLength = Cab.PathLength;
                        AddCab.UGO_list = new List<UGO>();
                        AddCab.Segments = new List<CabelLine>();

                        CableListByLine.Add(AddCab);
                    }
                }
            }

            //Сортировка линий по длине маршрута
            CableListByLine.Sort(delegate (CABEL_BY_LINE CabelLine1, CABEL_BY_LINE CabelLine2)
            {
                int res;

                //Для корректной работы функции Sort!!!!
                if (CabelLine1.PathLength == 0 && CabelLine2.PathLength > 0)
                {
                    res = 1;
                }
                else if (CabelLine1.PathLength > 0 && CabelLine2.PathLength == 0)
                {
                    res = -1;
                }
                else if (CabelLine1.PathLength > CabelLine2.PathLength) //Сначала по длине
                {
                    res = 1;
                }
                else if (CabelLine1.PathLength < CabelLine2.PathLength)
                {
                    res = -1;
                }
                else
                {
                    //Потом по типу кабеля
                    res = String.Compare(CabelLine1.LineType, CabelLine2.LineType);

                    //Потом по имени линии связи
                    if (res == 0)
                    {
                        res = String.Compare(CabelLine1.LineName, CabelLine2.LineName);

                        if (res == 0)
                        {
                            //Несортированные линии
                            //Сравнивать нужно по минимальному номеру на линии и затем по максимуму
                            int FirstMin = Int32.MaxValue;
                            int FirstMax = 0;
                            int SecondMin = Int32.MaxValue;
                            int SecondMax = 0;

                            foreach (CabelLine OneSeg in CabelLine1.Segments)
                            {
                                if (OneSeg.UGO_1.PositNumber < FirstMin)
                                {
                                    FirstMin = OneSeg.UGO_1.PositNumber;
                                }

                                if (OneSeg.UGO_2.PositNumber > FirstMax)
                                {
                                    FirstMax = OneSeg.UGO_2.PositNumber;
                                }
                            }


                            foreach (CabelLine OneSeg in CabelLine2.Segments)
                            {
                                if (OneSeg.UGO_1.PositNumber < SecondMin)
                                {
                                    SecondMin = OneSeg.UGO_1.PositNumber;
                                }

                                if (OneSeg.UGO_2.PositNumber > SecondMax)
                                {
                                    SecondMax = OneSeg.UGO_2.PositNumber;
                                }
                            }

                            if (FirstMin > SecondMin)
                            {
                                res = 1;
                            }
                            else if (FirstMin < SecondMin)
                            {
                                res = -1;
                            }
                            else if (FirstMax > SecondMax)
                            {
                                res = 1;
                            }
                            else if (FirstMax < SecondMax)
                            {
                                res = -1;
                            }
                            else
                            {
                                res = 0;
                            }

                        }
                    }
                }

                return res;
            });

            //Формирование УГО и сегментов линии связи из всех разделов
            if (CableListByLine.Count > 0)
            {
                // For each merged line, UGOs from every section's line of that name are gathered
                // with duplicate handles dropped, and segments with duplicate SegmentID dropped,
                // in sorted section order. The objects are shared with the section lists, not
                // copied.
                foreach (CABEL_BY_LINE OneCabByLine in CableListByLine)
                {
                    List<UGO> OneCabelUgoList = new List<UGO>();
                    List<CabelLine> OneCabelSegmentList = new List<CabelLine>();

                    foreach (SectionRecord OneSection in SectionList)
                    {
                        foreach (CABEL_BY_LINE OneCabBySection in OneSection.Cabels)
                        {
                            if (OneCabBySection.LineName == OneCabByLine.LineName)
                            {
                                //Список УГО и сегментов кабелей для линии
                                foreach (UGO OneUgo in OneCabBySection.UGO_list)
                                {
                                    UGO FindUrc = OneCabelUgoList.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                                    if (FindUrc == null)
                                    {
                                        OneCabelUgoList.Add(OneUgo);
                                    }
                                }

                                foreach (CabelLine Seg in OneCabBySection.Segments)
                                {
                                    CabelLine FindLine = OneCabelSegmentList.Find(delegate (CabelLine Item) { return Item.SegmentID == Seg.SegmentID; });
                                    if (FindLine == null)
                                    {
                                        OneCabelSegmentList.Add(Seg);
                                    }
                                }
                            }
                        }
                    }

                    OneCabByLine.UGO_list = OneCabelUgoList;
                    OneCabByLine.Segments = OneCabelSegmentList;
                }

                foreach (CABEL_BY_LINE OneCab in CableListByLine)
                {
                    //Сортировка списка УГО в линии
                    if (OneCab.UGO_list.Count > 1)
                    {
                        // Merged UGO lists are sorted by the same PathLength-then-PositNumber rule
                        // used per section.
                        OneCab.UGO_list.Sort(delegate (UGO Ugo1, UGO Ugo2)
                        {
                            int res = 0;

                            if (Ugo1.PathLength > Ugo2.PathLength)
                            {
                                res = 1;
                            }
                            else if (Ugo1.PathLength < Ugo2.PathLength)
                            {
                                res = -1;
                            }
                            else
                            {
                                if (Ugo1.PositNumber > Ugo2.PositNumber)
                                {
                                    res = 1;
                                }
                                else if (Ugo1.PositNumber < Ugo2.PositNumber)
                                {
                                    res = -1;
                                }
                            }

                            return res;
                        });
                    }
                    else if (OneCab.UGO_list.Count == 1)
                    {
                        // A single UGO is both the first and the last of its line.
                        OneCab.UGO_list[0].IsFirst = true;
                        OneCab.UGO_list[0].IsLast = true;
                    }

                    //Для нулевого УГО определение неверных граничных УГО
                    if (OneCab.UGO_list.Count > 0)
                    {
                        // In any non-empty list, the first entry is marked IsFirst and the last
                        // IsLast. Because these objects are shared with the section lists, the
                        // flags appear there too.
                        OneCab.UGO_list[0].IsFirst = true;
                        OneCab.UGO_list[OneCab.UGO_list.Count - 1].IsLast = true;
                    }
                }

                //Передача информации о первых-последних УГО по линии с полных списков УГО в списки УГО отдельных разделов
                foreach (CABEL_BY_LINE Cab_full in CableListByLine)
                {
                    // Only merged lines with two or more UGOs are reconciled with the sections.
                    // The reorder below sits inside the section loop, so it runs once for each
                    // section that has the line, and the merged list can be reordered several
                    // times.
                    if (Cab_full.UGO_list.Count > 1)
                    {
                        //в полных списках должны определиться первые и последние УГО при сохранении порядка сортировки УГО в линиях (прямая-обратная)    
                        foreach (SectionRecord oneSection2 in SectionList)
                        {
                            foreach (CABEL_BY_LINE Cab_sub in oneSection2.Cabels)
                            {
                                if (Cab_sub.LineName == Cab_full.LineName)
                                {
                                    if (Cab_sub.UGO_list.Count > 0)
                                    {
                                        //3.Выбор узла, с которого начнется сортировка
                                        //    Найденные первые УГО в линии -> сортировка
                                        UGO StartUgo = null;

                                        if (Cab_full.UGO_list.Count > 0)
                                        {
                                            //определяем наиболее начальный УГО
                                            for (int posid = 0; posid < Cab_full.UGO_list.Count; posid++)
                                            {
                                                // StartUgo is the first UGO in merged order that
                                                // carries IsFirst. If none does, this section's list
                                                // is left as it is.
                                                UGO Ugo = Cab_full.UGO_list[posid];
                                                if (Ugo.IsFirst == true)
                                                {
                                                    StartUgo = Ugo;
                                                    break;
                                                }
                                            }
                                        }

                                        if (StartUgo != null)
                                        {
                                            List<UGO> TmpUgoList_out = new List<UGO>();
                                            // The merged list is reordered from StartUgo over the
                                            // merged segments, unplaced UGOs are appended, and the
                                            // new last entry is marked IsLast. An entry marked
                                            // IsLast earlier keeps that flag.
                                            SortUgoByLine(Cab_full.LineName, StartUgo, Cab_full.Segments, Cab_full.UGO_list, ref TmpUgoList_out);

                                            foreach (UGO OneUgo in Cab_full.UGO_list)
                                            {
                                                UGO FindUrc = TmpUgoList_out.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                                                if (FindUrc == null)
                                                {
                                                    TmpUgoList_out.Add(OneUgo);
                                                }
                                            }

                                            Cab_full.UGO_list = TmpUgoList_out;

                                            //Отметка последнего УГО в последовательности как граничного
                                            if (Cab_full.UGO_list.Count > 0)
                                            {
                                                Cab_full.UGO_list[Cab_full.UGO_list.Count - 1].IsLast = true;
                                            }

                                            //теперь нужно для частных линий задать порядок УГО такой же как определено в полной линии.
                                            //УГО нужно искать только по первому и последнему.
                                            TmpUgoList_out = new List<UGO>();

                                            // The section list is reordered from the first UGO of
                                            // the merged order that the section also has, matched
                                            // by handle. Its IsFirst is copied from the merged
                                            // entry before SortUgoByLine runs on the section's own
                                            // segments; leftovers are appended and break ends the
                                            // search. If no handle matches, the section list keeps
                                            // its order.
                                            foreach (UGO OneUgo in Cab_full.UGO_list)
                                            {
                                                UGO StartUgo_sub = Cab_sub.UGO_list.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                                                if (StartUgo_sub != null)
                                                {
                                                    //добавим индикацию первого УГО - т.к. в частном списке УГО разделяются по наличию IsFirst!!!
                                                    StartUgo_sub.IsFirst = OneUgo.IsFirst;
                                                    SortUgoByLine(Cab_sub.LineName, StartUgo_sub, Cab_sub.Segments, Cab_sub.UGO_list, ref TmpUgoList_out);

                                                    //подгружаем все УГО, которые могли быть введены искусственно (не по маршруту линии)
                                                    foreach (UGO OneUgo_sub in Cab_sub.UGO_list)
                                                    {
                                                        UGO FindUrc = TmpUgoList_out.Find(delegate (UGO Item) { return Item.Handle == OneUgo_sub.Handle; });
                                                        if (FindUrc == null)
                                                        {
                                                            TmpUgoList_out.Add(OneUgo_sub);
                                                        }
                                                    }

                                                    Cab_sub.UGO_list = TmpUgoList_out;
                                                    break;
                                                }
                                            }

                                            //изменяем граничные УГО
                                            if (Cab_full.UGO_list.Count > 0)
                                            {
                                                // The IsFirst and IsLast flags of the merged list's
                                                // first and last entries are copied onto section
                                                // UGOs with the same handles, when the section has
                                                // them. When both lists hold the same object, the
                                                // copy changes nothing.
                                                UGO BorderUgo = Cab_sub.UGO_list.Find(delegate (UGO Item) { return Item.Handle == Cab_full.UGO_list[0].Handle; });
                                                if (BorderUgo != null)
                                                {
                                                    BorderUgo.IsFirst = Cab_full.UGO_list[0].IsFirst;
                                                }

                                                BorderUgo = Cab_sub.UGO_list.Find(delegate (UGO Item) { return Item.Handle == Cab_full.UGO_list[Cab_full.UGO_list.Count - 1].Handle; });
                                                if (BorderUgo != null)
                                                {
                                                    BorderUgo.IsLast = Cab_full.UGO_list[Cab_full.UGO_list.Count - 1].IsLast;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns the sections, each with sorted and flagged Cabels. The merged
            // CableListByLine is not returned; it acts only through the shared UGO objects and the
            // reordered section lists.
            return SectionList;
        }


        /// <summary>
        /// Рекурсивное определение первых-последних УГО при отсутствии корректной привязки ВВОДА к ВЫВОДУ
        /// </summary>
        /// <param name="LineList"></param>
        /// <param name="ParentLineName"></param>
        /// <param name="PassedLines"></param>
        public static void DefineFirstLastUgo(List<CABEL_BY_LINE> LineList,
            string ParentLineName, ref List<string> PassedLines)
        {
            //Определение первого УГО в линии кабеля
            UGO UgoNext;
            UGO UgoStep;

            //Первое УГО в линии помечается как начальное ВВОД
            CABEL_BY_LINE CabLine = LineList.Find(delegate (CABEL_BY_LINE Item) { return Item.LineName == ParentLineName; });

            //в общем списке линий может не быть материнской линии
            //это случается, когда в списке ВВОДов имеются УГО из материнской линии и она может быть не внесена в LineList
            if (CabLine == null)
            {
                // A parent line missing from LineList ends this branch without marking anything.
                return;
            }

            // PassedLines serves as the visited set. The parent's first UGO is marked IsFirst only
            // on its first visit, and each child line is added before the recursive call, so every
            // line is descended into at most once and cycles between lines stop.
            if (PassedLines.IndexOf(ParentLineName) < 0)
            {
                if (CabLine.UGO_list.Count > 0)
                {
                    CabLine.UGO_list[0].IsFirst = true;
                }
                PassedLines.Add(ParentLineName);
            }

            // For each UGO of the parent line, TmpCabels collects the segments of every line in
            // LineList that touch it at either end. The list is cleared for each UGO and is local
            // to this call, so the recursion does not disturb it.
            List<CabelLine> TmpCabels = new List<CabelLine>();

            foreach (UGO OneUgoBegin in CabLine.UGO_list)
            {
                TmpCabels.Clear();
                UgoStep = OneUgoBegin;

                foreach (CABEL_BY_LINE OneLine in LineList)
                {
                    foreach (CabelLine Segment in OneLine.Segments)
                    {
                        if (Segment.UGO_1.Handle == UgoStep.Handle || Segment.UGO_2.Handle == UgoStep.Handle)
                        {
                            TmpCabels.Add(Segment);
                        }
                    }
                }

                foreach (CabelLine Seg in TmpCabels)
                {
                    // Segments of the parent line itself are skipped. On a segment of another
                    // line, the end opposite the shared UGO becomes that line's entry point.
                    if (Seg.LineName != ParentLineName)
                    {
                        UgoNext = null;

                        if (Seg.UGO_1.Handle == UgoStep.Handle)
                        {
                            UgoNext = Seg.UGO_2;
                        }
                        else if (Seg.UGO_2.Handle == UgoStep.Handle)
                        {
                            UgoNext = Seg.UGO_1;
                        }

                        // The entry UGO is flagged, and so is the object with the same handle in
                        // the child line's UGO_list, since the segment end and the list entry may
                        // be different objects. Example: line B meets A's UGO h1 on segment h1→h2;
                        // h2 becomes IsFirst in B, B is added to PassedLines, and B's own UGOs are
                        // searched next.
                        if (UgoNext != null && PassedLines.IndexOf(Seg.LineName) < 0)
                        {
                            //UGO, которое следует далее по маршруту
                            UgoNext.IsFirst = true;

                            //Нужно сразу же изменить ссылку в общем списке (который по очереди будет формировать списки в разделах)
                            CABEL_BY_LINE CabLineChild = LineList.Find(delegate (CABEL_BY_LINE Item) { return Item.LineName == Seg.LineName; });
                            if (CabLineChild != null)
                            {
                                UGO UgoFirstWrite = CabLineChild.UGO_list.Find(delegate (UGO Item) { return Item.Handle == UgoNext.Handle; });
                                if (UgoFirstWrite != null)
                                {
                                    UgoFirstWrite.IsFirst = true;
                                }
                            }

                            PassedLines.Add(Seg.LineName);

                            //В глубину по разветвлениям (а больше ничего и нельзя делать с этими УГО в этой функции, кроме как проматывать их
                            //, вызывая функцию DefineFirstLastUgo для разветвлений)
                            DefineFirstLastUgo(LineList, Seg.LineName, ref PassedLines);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получение полного списка УГО в линии из выбранных разделов проектов
        /// </summary>
        /// <param name="LineName"></param>
        /// <returns></returns>
        public static List<UGO> GetUgoListByLine(string LineName)
        {
            // Collects, from ReportSectionList, every section line with exactly this name. All
            // segments are added, duplicates included, while UGOs are deduplicated by handle with
            // the first occurrence kept. Sections whose Cabels is null are skipped.
            List<UGO> UgoList = new List<UGO>();
            List<CabelLine> SegmentList = new List<CabelLine>();

            foreach (SectionRecord OneSection in ReportSectionList)
            {
                if (OneSection.Cabels != null)
                {
                    foreach (CABEL_BY_LINE OneCabel in OneSection.Cabels)
                    {
                        if (OneCabel.LineName == LineName)
                        {
                            foreach (CabelLine Seg in OneCabel.Segments)
                            {
                                SegmentList.Add(Seg);
                            }

                            foreach (UGO U in OneCabel.UGO_list)
                            {
                                UGO Item = UgoList.Find(delegate (UGO Item1) { return Item1.Handle == U.Handle; });
                                if (Item == null)
                                {
                                    UgoList.Add(U);
                                }
                            }
                        }
                    }
                }
            }

            //дополнительная сортировка УГО в линии по длине пути и номерам УГО
            UgoList.Sort(delegate (UGO Ugo1, UGO Ugo2)
            {
                // Orders UGOs by PathLength, then PositNumber, as in GetDataBySections.
                int res = 0;

                if (Ugo1.PathLength > Ugo2.PathLength)
                {
                    res = 1;
                }
                else if (Ugo1.PathLength < Ugo2.PathLength)
                {
                    res = -1;
                }
                else
                {
                    //В одной папке должны быть устройства, пересортируем их в соответствии с порядковыми номерами
                    if (Ugo1.PositNumber > Ugo2.PositNumber)
                    {
                        res = 1;
                    }
                    else if (Ugo1.PositNumber < Ugo2.PositNumber)
                    {
                        res = -1;
                    }
                }

                return res;
            });

            // SortUgoByLine orders from the first sorted UGO over the collected segments, and any
            // UGO it did not place is appended afterwards. A list of zero or one UGO is returned
            // as sorted.
            if (UgoList.Count > 1)
            {
                //Дополнительная сортировка по линии связи
                List<UGO> UgoOrdered = new List<UGO>();

                SortUgoByLine(LineName, UgoList[0], SegmentList, UgoList, ref UgoOrdered);

                foreach (UGO OneUgo in UgoList)
                {
                    UGO FindUrc = UgoOrdered.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                    if (FindUrc == null)
                    {
                        UgoOrdered.Add(OneUgo);
                    }
                }
                UgoList = UgoOrdered;
            }

            return UgoList;
        }

        /// <summary>
        /// Вычисление имени линии для УГО
        /// Часто бывает так, что в Globals.UgoList есть несколько объектов с одинаковыми хэндлами,
        /// так как один объект УГО, защищенный внутренним блоком имеет вид объекта с набором в списке объекта 2 объекта с разными хэндлами
        /// </summary>
        /// <param name="UgoHandle">Хэндл УГО</param>
        /// <param name="LineName">Имя линии</param>
        /// <returns></returns>
        public static string GetUgoLineName(string UgoHandle, string LineName)
        {
            string LineName_out = "";
            XmlDocument XmlDoc = new XmlDocument();

            // An empty handle returns "" at once. A handle found in Globals.UgoList is checked
            // only there: if its XML is empty or no port names the line, "" is returned without
            // consulting Globals.UnitList.
            if (UgoHandle != "")
            {
                UgoRecord FindItem = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoHandle; });
                if (FindItem != null)
                {
                    if (FindItem.XmlContent != "")
                    {
                        // LoadXml throws XmlException on malformed content, and nothing in this
                        // method catches it, so the exception reaches the caller.
                        XmlDoc.LoadXml(FindItem.XmlContent);

                        // Every port element anywhere in the XML is checked. Its line_name may
                        // hold several names separated by ';', and an exact, case-sensitive match
                        // returns the requested name. Example: line_name "L1;L2" with LineName
                        // "L2" returns "L2".
                        XmlNodeList ports = XmlDoc.SelectNodes("//port");
                        foreach (XmlNode port_item in ports)
                        {
                            string CurrLineName = XmlUtils.GetAttributValue(port_item, "line_name", "");
                            if (CurrLineName != "")
                            {
                                string[] LineNames1 = CurrLineName.Split(';');

                                foreach (string OneLineName in LineNames1)
                                {
                                    if (OneLineName == LineName)
                                    {
                                        LineName_out = OneLineName;
                                        return LineName_out;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Может это шкаф с несколькими линиями
                    UnitRecord FindCab = Globals.UnitList.Find(delegate (UnitRecord Item) { return Item.Handle == UgoHandle; });
                    // A handle not in UgoList is looked up in Globals.UnitList. Only a unit of
                    // Type "cabinet" with non-empty XML is read, and its line_name is taken from
                    // the root element.
                    if (FindCab != null && FindCab.Type == "cabinet" && FindCab.XmlContent != "")
                    {
                        XmlDoc.LoadXml(FindCab.XmlContent);

                        XmlNode NodeRoot = XmlDoc.DocumentElement;
                        if (NodeRoot != null)
                        {
                            List<StructLineName> LinesForUgo = new List<StructLineName>();

                            string strBuf = XmlUtils.GetAttributValue(NodeRoot, "line_name", "");
                            string[] LineNames1 = strBuf.Split(';');

                            foreach (string OneLineName in LineNames1)
                            {
                                // Decoded names whose ParentPath is non-empty and equals the
                                // cabinet's Path are collected once each.
                                StructLineName LineCurr = LineUtils.DecodeLineName(OneLineName);
                                if (LineCurr.ParentPath != "" && LineCurr.ParentPath != null && LineCurr.ParentPath == FindCab.Path)
                                {
                                    StructLineName Find = LinesForUgo.Find(delegate (StructLineName Item) { return Item.LineName == OneLineName; });
                                    if (Find == null)
                                    {
                                        LinesForUgo.Add(LineCurr);
                                    }
                                }
                            }

                            // A single collected name is returned directly. With several, the one
                            // whose own Path equals the cabinet's Path wins. Example: for "A;B"
                            // where only B's ParentPath matches, B is returned.
                            if (LinesForUgo.Count > 0)
                            {
                                if (LinesForUgo.Count == 1)
                                {
                                    LineName_out = LinesForUgo[0].LineName;
                                    return LineName_out;
                                }
                                else
                                {
                                    foreach (StructLineName OneLineCur in LinesForUgo)
                                    {
                                        if (OneLineCur.Path == FindCab.Path)
                                        {
                                            LineName_out = OneLineCur.LineName;
                                            return LineName_out;
                                        }
                                    }
                                }
                            }

                            // If no collected name decided the result, the first non-empty name in
                            // line_name is returned, whatever line it is. A caller comparing the
                            // result with its own line name can therefore get a mismatch and leave
                            // the UGO out.
                            if (LineName_out == "")
                            {
                                foreach (string OneLineCur in LineNames1)
                                {
                                    if (OneLineCur != "")
                                    {
                                        LineName_out = OneLineCur;
                                        return LineName_out;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return LineName_out;
        }

    }

    #endregion

}
