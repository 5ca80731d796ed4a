/*
 * Reassigns the position numbers of devices (UGO records) found along a drawn cable line and
 * writes the result back to the drawing. When the renumber table form closes, its edits are copied
 * onto the global UGO records, and then `RenumberAddressAuto` runs in mode "3".
 * `RenumberAddressAuto` first locates the line's main device. In modes "1" and "3" it cascades
 * numbering through the main device's ports. In mode "2" it collects the numbers already used on
 * the line into a sorted pool and hands them out again in walk order through `RenumberOrdeUgo`.
 * Lines that are not from a main device go to `RenumberNoAddressLine`, and `RenumberAddressHand`
 * lets the user pick devices and type their numbers. Every path edits records in `Globals.UgoList`
 * in place, sets `IsChanged`, and then calls `UpdateDwg` to push the records into the drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using TelroVex;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices.Filters;

using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = System.Drawing.Color;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System.Drawing.Drawing2D;
using System.Runtime.Remoting.Messaging;
using System.Collections.Concurrent;
using Microsoft.Win32;
using System.Windows;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Application = System.Windows.Forms.Application;
using MigraDocCore.DocumentObjectModel;
using DocumentFormat.OpenXml;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using DocumentFormat.OpenXml.Spreadsheet;
using MigraDocCore.Rendering;
using DocumentFormat.OpenXml.Office2010.Drawing;
using DocumentFormat.OpenXml.Office2013.Drawing.ChartStyle;
using DocumentFormat.OpenXml.Wordprocessing;
using MigraDocCore.DocumentObjectModel.Tables;
using DocumentFormat.OpenXml.Office2013.Word;
using DocumentFormat.OpenXml.Math;
using Style = MigraDocCore.DocumentObjectModel.Style;
using A = DocumentFormat.OpenXml.Drawing;
using System.Net.Http;
using Microsoft.VisualBasic;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using System.Media;
using MsgBox = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// Runs when the renumber table dialog closes and applies its rows only if the dialog
        /// reports `IsOK`.
        /// </summary>
        private static void RenumberTable_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // The active document is read before any edits, because the automatic pass at the end
            // runs against this document.
            Document CurDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            FrmRenumberTable Dlg = sender as FrmRenumberTable;
            if (Dlg.IsOK)
            {
                // The dialog's line handle is matched against the global line list, and the first
                // record with that handle is used; if none matches, nothing is applied.
                CabelRecord SelectedLine = Globals.LineList.Find(delegate (CabelRecord Item) { return Item.Handle == Dlg.Line_Handle; });

                if (SelectedLine == null)
                {
                    return;
                }
                // Mode "3" goes down the same branch as mode "1" in `RenumberAddressAuto`, so only
                // ports named after this line are cascaded.
                OutLine OneLine = new OutLine();
                OneLine.Seg = SelectedLine;
                OneLine.RenumberMode = "3";

                foreach (RenumberRecord Rec in Dlg.RenumberList)
                {
                    UgoRecord RecUgo = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == Rec.UgoHandle; });
                    if (RecUgo != null)
                    {
                        // `&&` binds tighter than `||`, so a row is taken when it has a non-empty
                        // new number that differs, or when only the fixed flag changed. For
                        // example, old "4", new "" and a flag changed from "0" to "1" is taken and
                        // keeps "4".
                        if (RecUgo.PositNumber != Rec.NewNumber && Rec.NewNumber != "" && Rec.NewNumber != null || RecUgo.IsFixed != Rec.IsFixed)
                        {
                            if (!string.IsNullOrEmpty(Rec.NewNumber))
                            {
                                RecUgo.PositNumber = Rec.NewNumber;
                            }
                            else
                            {
                                // A null new number also takes this path and keeps the old
                                // number.
                                RecUgo.PositNumber = Rec.OldNumber;
                            }
                            // The fixed flag from the row is copied whenever the row is taken,
                            // even if only the number changed.
                            RecUgo.IsFixed = Rec.IsFixed;
                            RecUgo.IsChanged = true;
                        }
                    }
                }
                // `UpdateDwg` is called with no transaction and only the UGO list, so the table
                // edits are written before the cascade below recomputes names from them.
                UpdateDwg(null, null, Globals.UgoList, null, null, null);
                RenumberAddressAuto(CurDoc, OneLine);
            }
        }

        /// <summary>
        /// Earlier form of the automatic cascade. It has no mode switch, and it follows every port
        /// that names any line, not only the selected one.
        /// </summary>
        public static void RenumberAddressAutoOld(Document doc, OutLine OneLine)
        {
            XmlDocument UGO_XML = new XmlDocument();
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                Database db = doc.Database;

                // Lines that do not come from a main device have no main device to cascade from,
                // so they go to the same-type renumbering instead.
                if (LineUtils.IsLineFromMain(OneLine.Seg.lsName))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        bool ActionOK = true;
                        try
                        {
                            // The segment search starts and ends at the segment's start point and
                            // passes an empty name filter, so segments of every line name of this
                            // type are gathered.
                            List<CabelRecord> ListInLine = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, OneLine.Seg.StartPoint, OneLine.Seg.StartPoint, OneLine.Seg.type, "");
                            List<StructPoints> ListPoint = GetPointsOfLines(ListInLine);
                            // Returning here leaves the `using` block, which disposes the
                            // transaction without a commit, so nothing is written.
                            UgoRecord MainUGO = FindMainUGO_New(OneLine.Seg.type, OneLine.Seg.Path, ListPoint);
                            if (MainUGO == null)
                            {
                                return;
                            }
                            UGO_XML.LoadXml(MainUGO.XmlContent);
                            XmlNode rootNode = UGO_XML.DocumentElement;
                            string Master_Types = MainUGO.master_types;
                            string PositNumber = MainUGO.PositNumber;
                            string sPath = MainUGO.Path;
                            // Builds the child path prefix. For example, Path "1.2" with number
                            // "5" gives "1.2.5", and an empty Path with "5" gives "5".
                            if (sPath != "")
                            {
                                sPath = sPath + "." + PositNumber;
                            }
                            else
                            {
                                sPath = PositNumber;
                            }

                            if (Master_Types != "")
                            {
                                string[] ArrayMasterTypes = Master_Types.Split(';');

                                foreach (string TypeMaster in ArrayMasterTypes)
                                {
                                    // "//port" selects port elements at any depth of the main
                                    // device's XML, and the query is repeated for each master
                                    // type.
                                    XmlNodeList portList = rootNode.SelectNodes("//port");

                                    foreach (XmlNode SubItem in portList)
                                    {
                                        string uspTypes = XmlUtils.GetAttributValue(SubItem, "supported_types", "");
                                        string line_name = XmlUtils.GetAttributValue(SubItem, "line_name", "");
                                        // Any port with a non-empty line name is cascaded here.
                                        // The newer method requires the port's line name to equal
                                        // the selected line's name.
                                        if (line_name != "")
                                        {
                                            string[] ArrayslaveTypes = uspTypes.Split(';');
                                            foreach (string Typeslave in ArrayslaveTypes)
                                            {
                                                if (Typeslave == TypeMaster)
                                                {
                                                    List<UgoRecord> UGOList = new List<UgoRecord>();
                                                    // A fresh list is passed by ref for every matching
                                                    // port, and what the cascade puts into it is not
                                                    // read afterwards.
                                                    UtilsRenumber.RenumberUgoCascade(GetDwgID(doc.Name), MainUGO.Handle, MainUGO.Position, sPath, TypeMaster, line_name, ref UGOList, true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // One failure anywhere in the cascade aborts the whole transaction, so
                            // no partial numbering is committed.
                            ActionOK = false;
                            ed.WriteMessage("\n" + ex.Message);
                        }

                        if (ActionOK)
                        {
                            // All global lists are flushed through this transaction before the
                            // commit, so the cascade's edits land in one step.
                            UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                            tr.Commit();
                        }
                        else
                        {
                            tr.Abort();
                        }
                    }
                }
                else
                {
                    RenumberNoAddressLine(doc, OneLine);
                }
            }
        }

        /// <summary>
        /// Automatic renumbering of one line, where `OneLine.RenumberMode` picks the method: "1"
        /// and "3" cascade through the main device's ports, and "2" reorders the numbers already in
        /// use.
        /// </summary>
        public static void RenumberAddressAuto(Document doc, OutLine OneLine)
        {
            // The UGO list is cleared through `UgoUtils` before any lookup takes place.
            UgoUtils.ClearUgoList();
            XmlDocument UGO_XML = new XmlDocument();
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                Database db = doc.Database;

                if (LineUtils.IsLineFromMain(OneLine.Seg.lsName))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        bool ActionOK = true;
                        // Unlike the older method, the line's own name is passed as a filter, so
                        // only segments of this line are collected.
                        List<CabelRecord> ListInLine = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, OneLine.Seg.StartPoint, OneLine.Seg.StartPoint, OneLine.Seg.type, OneLine.Seg.lsName);
                        List<StructPoints> ListPoint = GetPointsOfLines(ListInLine);
                        if (OneLine.RenumberMode == "1" || OneLine.RenumberMode == "3")
                        {
                            try
                            {
                                UgoRecord MainUGO = FindMainUGO_New(OneLine.Seg.type, OneLine.Seg.Path, ListPoint);
                                if (MainUGO == null)
                                {
                                    // The transaction is aborted explicitly before the early
                                    // return.
                                    tr.Abort();
                                    return;
                                }
                                UGO_XML.LoadXml(MainUGO.XmlContent);
                                XmlNode rootNode = UGO_XML.DocumentElement;
                                string Master_Types = MainUGO.master_types;
                                string PositNumber = MainUGO.PositNumber;
                                string sPath = MainUGO.Path;
                                if (sPath != "")
                                {
                                    sPath = sPath + "." + PositNumber;
                                }
                                else
                                {
                                    sPath = PositNumber;
                                }

                                if (Master_Types != "")
                                {
                                    string[] ArrayMasterTypes = Master_Types.Split(';');

                                    foreach (string TypeMaster in ArrayMasterTypes)
                                    {
                                        XmlNodeList portList = rootNode.SelectNodes("//port");

                                        foreach (XmlNode SubItem in portList)
                                        {
                                            string uspTypes = XmlUtils.GetAttributValue(SubItem, "supported_types", "");
                                            string line_name = XmlUtils.GetAttributValue(SubItem, "line_name", "");
                                            // Only ports wired to the selected line are cascaded,
                                            // and the types must match exactly on both sides of
                                            // the ';' split.
                                            if (line_name == OneLine.Seg.lsName)
                                            {
                                                string[] ArrayslaveTypes = uspTypes.Split(';');
                                                foreach (string Typeslave in ArrayslaveTypes)
                                                {
                                                    if (Typeslave == TypeMaster)
                                                    {
                                                        List<UgoRecord> UGOList = new List<UgoRecord>();
                                                        UtilsRenumber.RenumberUgoCascade(GetDwgID(doc.Name), MainUGO.Handle, MainUGO.Position, sPath, TypeMaster, line_name, ref UGOList, true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                ActionOK = false;
                                ed.WriteMessage("\n" + ex.Message);
                            }

                            if (ActionOK)
                            {
                                UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                                tr.Commit();
                            }
                            else
                            {
                                tr.Abort();
                            }
                        }
                        else if (OneLine.RenumberMode == "2")
                        {
                            // Mode "2" keeps the numbers already used on the line and reassigns
                            // them in the order the line is walked from the main device.
                            UgoRecord MainUGO = FindMainUGO_New(OneLine.Seg.type, OneLine.Seg.Path, ListPoint);
                            if (MainUGO == null)
                            {
                                tr.Abort();
                                return;
                            }
                            string Master_Types = MainUGO.master_types;
                            string PositNumber = MainUGO.PositNumber;
                            string sPath = MainUGO.Path;
                            if (sPath != "")
                            {
                                sPath = sPath + "." + PositNumber;
                            }
                            else
                            {
                                sPath = PositNumber;
                            }
                            // These devices supply the pool of numbers. The walk further down
                            // decides which device receives which number.
                            List<UgoRecord> UgoInLine = GetListUgo(ListPoint);
                            List<int> ListAll = new List<int>();
                            List<int> ListFix = new List<int>();
                            foreach (UgoRecord UgoItem in UgoInLine)
                            {
                                // Fixed devices and devices of type "addressv" are excluded from
                                // the pool. Fixed numbers are collected apart and are not reused.
                                // A device without a number adds nothing to the pool.
                                if (UgoItem != MainUGO && UgoItem.PositType != "addressv" && UgoItem.PositNumber != "")
                                {
                                    if (UgoItem.IsFixed == "1")
                                    {
                                        // int.Parse throws on a non-numeric number. The second
                                        // branch has no try around it, so the exception leaves
                                        // the method.
                                        ListFix.Add(int.Parse(UgoItem.PositNumber));
                                    }
                                    else
                                    {
                                        ListAll.Add(int.Parse(UgoItem.PositNumber));
                                        // A multi-address device reserves a run of numbers. For
                                        // example, number "10" with address_count "3" adds 10, 11
                                        // and 12 to the pool.
                                        if (UgoItem.address_count != "" && UgoItem.IsFixed != "1" && int.Parse(UgoItem.address_count) > 1)
                                        {
                                            for (int i = 1; i < int.Parse(UgoItem.address_count); i++)
                                            {
                                                ListAll.Add(int.Parse(UgoItem.PositNumber) + i);
                                            }
                                        }
                                    }
                                }
                            }
                            // With an empty pool there is nothing to reassign, and the return
                            // disposes the transaction uncommitted.
                            if (ListAll.Count < 1)
                            {
                                return;
                            }
                            // Sorting ascending makes the copy below start as an ordered free
                            // list, so its first entry is always the lowest free number.
                            ListAll.Sort();

                            List<string> checkedSegments = new List<string>();
                            List<StructPoints> pointsToCheck = new List<StructPoints>();
                            // The walk is seeded with the main device's own point, and
                            // `ScanSegments` appends further points in the order it reaches them
                            // along the line.
                            StructPoints OnePoint = new StructPoints();
                            OnePoint.Position = MainUGO.Position;
                            OnePoint.DwgID = GetDwgID(doc.Name);
                            pointsToCheck.Add(OnePoint);
                            UtilsRenumber.ScanSegments(GetDwgID(doc.Name), MainUGO.Position, MainUGO.Position, OneLine.Seg.type, OneLine.Seg.lsName, ListInLine, ref checkedSegments, ref pointsToCheck);
                            try
                            {
                                int NumberUgo;
                                int shift = 0;
                                List<UgoRecord> AdrUgoList = new List<UgoRecord>();
                                foreach (StructPoints P in pointsToCheck)
                                {
                                    // Each walked point is matched to the first global record with
                                    // the same position and drawing id, which keeps the device
                                    // order equal to the walk order.
                                    UgoRecord RecordFound = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Position == P.Position && Item.DwgID == P.DwgID; });
                                    if (RecordFound != null && RecordFound != MainUGO)
                                    {
                                        AdrUgoList.Add(RecordFound);
                                    }
                                }
                                // `UgoSource` starts as a copy of the pool and acts as the free
                                // list, `UgoSourceNotUsed` starts empty and collects taken
                                // numbers, and `UgoPosition` maps each number to a device handle.
                                List<int> UgoSource = new List<int>();
                                UgoSource.AddRange(ListAll);
                                List<int> UgoSourceNotUsed = new List<int>();
                                Dictionary<int, string> UgoPosition = new Dictionary<int, string>();
                                // Every device found by the walk, fixed ones included, is given
                                // numbers from the pool. The loop below writes them back only for
                                // devices that are not fixed.
                                RenumberOrdeUgo(AdrUgoList, ListAll, ref UgoSource, ref UgoSourceNotUsed, ref UgoPosition);
                                foreach (UgoRecord NewUgo in AdrUgoList)
                                {
                                    if (NewUgo != null && NewUgo != MainUGO)
                                    {
                                        // A device with no number starts from 1, so if no pool
                                        // number is mapped to it, it is renamed to 1.
                                        NumberUgo = 1;
                                        if (NewUgo.PositNumber != "")
                                        {
                                            NumberUgo = int.Parse(NewUgo.PositNumber);
                                        }
                                        if (NewUgo.IsFixed != "1")
                                        {
                                            // For a multi-address device several keys hold the
                                            // same handle, and the first key met while enumerating
                                            // the dictionary is used.
                                            foreach (int Number in UgoPosition.Keys)
                                            {
                                                if (UgoPosition[Number] == NewUgo.Handle)
                                                {
                                                    NumberUgo = Number;
                                                    break;
                                                }
                                            }
                                            // The check compares strings, so a stored "05" that
                                            // maps to 5 is also rewritten as "5".
                                            if (NewUgo.PositNumber != NumberUgo.ToString())
                                            {
                                                string LineNamesInUgo = LinkObjects.GetUgoLinesByType(NewUgo.Handle, OneLine.Seg.type);
                                                string NewName = UgoUtils.GetUgoName(sPath, LineNamesInUgo, NewUgo.PositType, NewUgo.Acronym, NumberUgo.ToString(), NewUgo.address_count.ToString(), NewUgo.self_number);
                                                NewUgo.PositName = NewName;
                                                NewUgo.PositNumber = NumberUgo.ToString();
                                                NewUgo.IsChanged = true;
                                                // After the record changes, linked devices and lines
                                                // are updated through `LinkObjects`, using this
                                                // device's handle and path.
                                                LinkObjects.UpdateCascadeUgoAndLines(UGO_XML, NewUgo.Handle, NewUgo.Path, "", "", "");
                                            }
                                            if (NewUgo.address_count != "" && NewUgo.IsFixed != "1" && int.Parse(NewUgo.address_count) > 1)
                                            {
                                                shift = shift + int.Parse(NewUgo.address_count) - 1;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                ActionOK = false;
                                ed.WriteMessage("\n" + ex.Message);
                            }
                            if (ActionOK)
                            {
                                UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                                tr.Commit();
                            }
                            else
                            {
                                tr.Abort();
                            }
                        }
                    }
                }
                else
                {
                    RenumberNoAddressLine(doc, OneLine);
                }
            }
        }

        /// <summary>
        /// Hands pool numbers to devices in list order and records each one in `UgoPosition`. A
        /// single-address device takes the lowest free number. A multi-address device takes the
        /// first run of consecutive pool numbers long enough for it, displacing earlier owners if
        /// needed.
        /// </summary>
        public static void RenumberOrdeUgo(List<UgoRecord> eUgoList, List<int> UgoList, ref List<int> UgoListNotUsed, ref List<int> UgoListUsed, ref Dictionary<int, string> UgoPosition)
        {
            foreach (UgoRecord NewUgo in eUgoList) //перебирая по одному УГО
            {
                int Count = 1;
                int Number = 0;

                // A null or empty address_count means one address, and a non-numeric value makes
                // `int.Parse` throw.
                if (NewUgo.address_count != "" && NewUgo.address_count != null)
                {
                    Count = int.Parse(NewUgo.address_count);
                }
                if (Count == 1)//если количество адресов 1
                {
                    // For example, with free numbers [4, 7, 9] the device takes 4, the free list
                    // becomes [7, 9], and 4 maps to its handle. An empty free list makes the index
                    // throw, which mode "2" catches and turns into an abort.
                    Number = UgoListNotUsed[0];//берём любой свободный номер из списка подходящих для адресных блоков
                    UgoListNotUsed.Remove(Number);//удаляем из списка подходящих номеров
                    UgoListUsed.Add(Number);//помещаем его в список занятых
                    UgoPosition.Add(Number, NewUgo.Handle);//привязываем УГО к номеру
                }
                else
                {
                    // The search for a run starts at the position of the lowest free number within
                    // the full sorted pool.
                    int indLast = UgoList.IndexOf(UgoListNotUsed[0]);//получаем индекс первого свободного номера для адресного блока
                    bool SwiftBack = true;
                    while (Number == 0)
                    {
                        bool foundOK = true;
                        int FindFirst = UgoList[indLast];
                        // The run is checked against the full pool, not the free list. For
                        // example, with pool [1, 3, 4, 5], free [1, 3, 4, 5] and a count of 2,
                        // start 1 fails because 2 is missing, and start 3 succeeds because 3 and 4
                        // are both in the pool.
                        for (int i = 0; i < Count; i++) //определяем наличие подряд идущих свободных номеров для устройства, а именно проверяем существование этих номеров в полном списке номеров заданных для адресных блоков
                        {
                            if (!UgoList.Contains(FindFirst + i))
                            {
                                foundOK = false;
                                break;
                            }
                        }
                        if (!foundOK)
                        {
                            // When no run fits, the index moves to the next pool number. Running
                            // past the end of the pool throws `ArgumentOutOfRangeException`.
                            indLast++;
                        }
                        else
                        {
                            Number = FindFirst;
                        }
                    }
                    // When the run does not start at the lowest free number, every mapped number
                    // from that free number up to the run's start is released, and its owner is
                    // queued to be renumbered.
                    if (SwiftBack && Number != UgoListNotUsed[0])
                    {
                        List<UgoRecord> SwiftUgoList = new List<UgoRecord>();
                        // The loop index i is a position in UgoList, and UgoList[i] is the number
                        // key in UgoPosition.
                        for (int i = UgoList.IndexOf(UgoListNotUsed[0]); i <= UgoList.IndexOf(Number); i++)
                        {
                            string UgoHadle = "";
                            if (UgoPosition.TryGetValue(UgoList[i], out UgoHadle))
                            {
                                // A released number leaves the map and the taken list and returns
                                // to the free list. Its owning device is queued only once, even if
                                // it held several of these numbers.
                                UgoPosition.Remove(UgoList[i]);
                                UgoRecord SelectedUgo = eUgoList.Find(delegate (UgoRecord item) { return item.Handle == UgoHadle; });
                                if (!SwiftUgoList.Contains(SelectedUgo))
                                {
                                    SwiftUgoList.Add(SelectedUgo);
                                }
                                UgoListUsed.Remove(UgoList[i]);
                                UgoListNotUsed.Add(UgoList[i]);
                            }
                        }
                        // Sorting again restores the ascending order that the `[0]` lookups rely
                        // on.
                        UgoListNotUsed.Sort();
                        for (int i = 0; i < Count; i++)
                        {
                            UgoListNotUsed.Remove(Number + i);
                            UgoListUsed.Add(Number + i);
                            // `Dictionary.Add` throws if a number in the run is still a key in the
                            // map.
                            UgoPosition.Add(Number + i, NewUgo.Handle);
                        }
                        if (SwiftUgoList.Count > 0)
                        {
                            // The displaced devices are renumbered by recursion against the same
                            // shared lists, so they take whatever numbers are still free after
                            // this device's run.
                            RenumberOrdeUgo(SwiftUgoList, UgoList, ref UgoListNotUsed, ref UgoListUsed, ref UgoPosition);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            UgoListNotUsed.Remove(Number + i);
                            UgoListUsed.Add(Number + i);
                            UgoPosition.Add(Number + i, NewUgo.Handle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Interactive renumbering of a line. It zooms to the line's devices, then runs two passes
        /// in which the user picks each device and types its number. Each numbered device is fixed,
        /// and a cascade closes each pass.
        /// </summary>
        public static void RenumberAddressHand(Document doc, OutLine OneLine)
        {
            // The drawing's parameters are looked up by file name, and the scale is used later to
            // find the segments that touch the listed devices.
            StructDwgParam DwdInfo = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            double Scale = DwdInfo.Scale;
            List<CabelRecord> ListInLine = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, OneLine.Seg.StartPoint, OneLine.Seg.StartPoint, OneLine.Seg.type, "");
            List<StructPoints> ListPoint = GetPointsOfLines(ListInLine);
            UgoRecord MainUGO = FindMainUGO_New(OneLine.Seg.type, OneLine.Seg.Path, ListPoint);
            if (MainUGO == null)
            {
                return;
            }
            StructLineName LineName = LineUtils.DecodeLineName(OneLine.Seg.lsName);
            // Both lists are drawn from the same points and limited to the position types
            // "address" and "incr". They differ only by the -1 or 1 argument, and the first list
            // feeds pass 1 while the second feeds pass 2.
            List<UgoRecord> UgoToNumerateFixed = GetListUgo(ListPoint, -1, new string[] { "address", "incr" });
            List<UgoRecord> UgoToNumerateNotFixed = GetListUgo(ListPoint, 1, new string[] { "address", "incr" });
            string PositNumber = MainUGO.PositNumber;
            string sPath = MainUGO.Path;
            string mainHandle = MainUGO.Handle;

            if (sPath != "")
            {
                sPath = sPath + "." + PositNumber;
            }
            else
            {
                sPath = PositNumber;
            }
            // The main device is removed from the first list only, and only when it has a handle.
            if (mainHandle != "")
            {
                List<UgoRecord> UgoNew = new List<UgoRecord>();
                foreach (UgoRecord ugoNumerateFixed in UgoToNumerateFixed)
                {
                    if (ugoNumerateFixed.Handle != mainHandle)
                    {
                        UgoNew.Add(ugoNumerateFixed);
                    }
                }
                UgoToNumerateFixed = UgoNew;
            }
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    using (ObjectIdCollection acObjIdColl = new ObjectIdCollection())
                    {
                        foreach (UgoRecord ugoToSearch in UgoToNumerateFixed)
                        {
                            // Only devices in this drawing are added to the zoom set, and an
                            // ObjectId that is already in the collection is not added again.
                            if (ugoToSearch.DwgID == doc.Name)
                            {
                                ObjectId frozenUgo = GetObjectIDByHandle(doc.Database, ugoToSearch.Handle);
                                if (frozenUgo != ObjectId.Null && acObjIdColl.IndexOf(frozenUgo) < 0)
                                {
                                    acObjIdColl.Add(frozenUgo);
                                }
                            }
                        }
                        foreach (UgoRecord ugoToSearch in UgoToNumerateNotFixed)
                        {
                            if (ugoToSearch.DwgID == doc.Name)
                            {
                                ObjectId frozenUgo = GetObjectIDByHandle(doc.Database, ugoToSearch.Handle);
                                if (frozenUgo != ObjectId.Null && acObjIdColl.IndexOf(frozenUgo) < 0)
                                {
                                    acObjIdColl.Add(frozenUgo);
                                }
                            }
                        }
                        // The view zooms to the collected devices in a short transaction of its
                        // own, which commits before any prompt is shown.
                        ZoomObjects(doc, acTrans, acObjIdColl, 1);
                        acTrans.Commit();
                    }
                }
            }
            // Pass 1 works on the first list with an empty type filter, and pass 2 works on the
            // second list with filter "1". An empty list skips its pass entirely, including the
            // cascade at the end of it.
            for (int mode = 1; mode <= 2; mode++)
            {
                List<string> processedUgo = new List<string>();
                List<UgoRecord> UgoList;
                string TypeFind;
                if (mode == 1)
                {
                    UgoList = UgoToNumerateFixed;
                    TypeFind = "";
                    if (UgoToNumerateFixed.Count() <= 0)
                    {
                        continue;
                    }
                    doc.Editor.WriteMessage("\n" + "1. Переумерация подключенных УГО линии " + OneLine.Seg.lsName + ", ESC - отмена.");
                }
                else
                {
                    UgoList = UgoToNumerateNotFixed;
                    TypeFind = "1";
                    if (UgoToNumerateNotFixed.Count() <= 0)
                    {
                        continue;
                    }
                    doc.Editor.WriteMessage("\n" + "2. Переумерация свободных УГО линии " + OneLine.Seg.lsName + ", ESC - отмена.");
                }
                List<CabelRecord> FindedSegments = GetSegmentsByUgoList(ListInLine, doc.Name, UgoList, Scale);
                SelectOneLine(doc.Name, FindedSegments, true);
                // The fixed devices and their numbers drive the default number offered and the
                // clash check below.
                List<UgoRecord> FixedUgos = UtilsRenumber.GetFixedUgos(UgoList, TypeFind);
                List<FixedNumberRecord> FixedNumbers = UtilsRenumber.GetFixedNumbers(FixedUgos, TypeFind);
                int lastNumber = 1;
                while (true)
                {
                    SelectUgoList(doc.Name, UgoList, mainHandle, true);
                    UgoRecord UgoToEdit = null;
                    // The first device not yet processed is used only to choose the document to
                    // prompt in. The user may pick any device of the list, and the loop ends once
                    // every device is processed.
                    for (int i = 0; i < UgoList.Count; i++)
                    {
                        if (processedUgo.IndexOf(UgoList[i].Handle) < 0)
                        {
                            UgoToEdit = UgoList[i];
                            break;
                        }
                    }
                    if (UgoToEdit == null)
                    {
                        break;
                    }
                    // A device whose drawing is not open is marked as processed so that the loop
                    // can move past it.
                    Document DocToSearchUgo = FindAcadDocByName(UgoToEdit.DwgID);
                    if (DocToSearchUgo != null)
                    {
                        using (DocToSearchUgo.LockDocument())
                        {
                            using (Transaction acTrans = DocToSearchUgo.Database.TransactionManager.StartTransaction())
                            {
                                PromptSelectionOptions selArcOpts = new PromptSelectionOptions();
                                try
                                {
                                    selArcOpts.SingleOnly = true;
                                    selArcOpts.SinglePickInSpace = true;
                                    selArcOpts.MessageForAdding = "Выберите УГО, ESC - отмена";

                                    // Any status other than OK, such as ESC, breaks out of the
                                    // pass. The transaction is disposed uncommitted, and the
                                    // refresh and commit below are skipped.
                                    PromptSelectionResult acSSPromptRes = DocToSearchUgo.Editor.GetSelection(selArcOpts);
                                    if (acSSPromptRes.Status == PromptStatus.OK)
                                    {
                                        SelectionSet acSS = acSSPromptRes.Value;
                                        SelectedObject acSSObj = null;

                                        //Take the first item if there is one
                                        foreach (SelectedObject selObj in acSS)
                                        {
                                            if (selObj != null)
                                            {
                                                acSSObj = selObj;
                                                break;
                                            }
                                        }
                                        DBObject obj = null;
                                        if (acSSObj != null)
                                        {
                                            obj = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);
                                        }
                                        UgoRecord UgoToEditPlace = null;
                                        if (obj != null)
                                        {
                                            // Handles are compared as the decimal string of the
                                            // handle value.
                                            UgoToEditPlace = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == obj.ObjectId.Handle.Value.ToString(); });
                                        }
                                        if (UgoToEditPlace != null)
                                        {
                                            // Picking a device outside this pass's list shows a
                                            // message, and `continue` prompts again without
                                            // committing.
                                            if (UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == UgoToEditPlace.Handle; }) == null)
                                            {
                                                doc.Editor.WriteMessage("Выбранный УГО нельзя перенумеровать.");
                                                continue;
                                            }
                                            // The device is marked as processed before the number
                                            // prompt, so cancelling the prompt leaves it skipped
                                            // and unchanged.
                                            if (processedUgo.IndexOf(obj.ObjectId.Handle.Value.ToString()) < 0)
                                            {
                                                processedUgo.Add(obj.ObjectId.Handle.Value.ToString());
                                            }
                                            bool isOK;
                                            string newName;
                                            string UgoLineNames = LinkObjects.GetUgoLinesByType(UgoToEditPlace.Handle, OneLine.Seg.type);
                                            PromptIntegerResult acPromptInteger;

                                            do
                                            {
                                                newName = UgoUtils.GetUgoName(sPath, UgoLineNames, UgoToEditPlace.PositType, UgoToEditPlace.Acronym, lastNumber.ToString(), UgoToEditPlace.address_count.ToString(), UgoToEditPlace.self_number);
                                                // The default number offered comes from the current
                                                // fixed devices, and the name built just above is
                                                // replaced once a number is accepted.
                                                lastNumber = UtilsRenumber.FindFreeUgoNumber(FixedUgos, TypeFind, false, 1);
                                                PromptIntegerOptions NumParam = new PromptIntegerOptions("Введите номер УГО");
                                                NumParam.DefaultValue = lastNumber;
                                                acPromptInteger = doc.Editor.GetInteger(NumParam);
                                                if (acPromptInteger.Status != PromptStatus.OK)
                                                {
                                                    break;
                                                }
                                                isOK = true;
                                                // A typed number is checked against the fixed
                                                // numbers. A clash with another device of this list
                                                // asks the user to either take the number from that
                                                // device or type again.
                                                FixedNumberRecord FoundNumber = FixedNumbers.Find(delegate (FixedNumberRecord Item) { return Item.Number == acPromptInteger.Value; });
                                                if (FoundNumber != null)
                                                {
                                                    isOK = false;
                                                    UgoRecord FixedUgo = UgoList.Find(delegate (UgoRecord Item) { return Item.Handle == FoundNumber.UgoHandle; });
                                                    if (FixedUgo != null && UgoToEditPlace.Handle != FoundNumber.UgoHandle)
                                                    {
                                                        DialogResult Dir = DialogResult.No;
                                                        Dir = System.Windows.Forms.MessageBox.Show("Введённый номер (" + acPromptInteger.Value + ") совпадает с фиксированным номером\nдругого устройства на линии " + OneLine.Seg.lsName + ".\n\nOK - Назначить введённый номер текущему устройству, снять фиксацию номера у другого устройства.\nОтмена - Повторить ввод номера для текущего устройства.", "Сообщение", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                                                        if (Dir == DialogResult.OK)
                                                        {
                                                            // Taking the number clears the fixed flag of the
                                                            // other device and marks it changed, but its number
                                                            // stays as it was.
                                                            FixedUgo.IsFixed = "0";
                                                            FixedUgo.IsChanged = true;
                                                            isOK = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The number is accepted when it already belongs to
                                                        // this device, or when its fixed owner is not in
                                                        // this pass's list.
                                                        isOK = true;
                                                    }
                                                }
                                            } while (!isOK); //Попыток ввода номера УГО, пока не будет введен правильный номер attempt включительно
                                            // A number accepted by hand fixes the device, so later
                                            // automatic passes leave it alone.
                                            if (acPromptInteger.Status == PromptStatus.OK)
                                            {
                                                lastNumber = acPromptInteger.Value;
                                                newName = UgoUtils.GetUgoName(sPath, UgoLineNames, UgoToEditPlace.PositType, UgoToEditPlace.Acronym, lastNumber.ToString(), UgoToEditPlace.address_count.ToString(), UgoToEditPlace.self_number);
                                                Entity ent = obj as Entity;
                                                if (ent != null)
                                                {
                                                    ent.Unhighlight();
                                                }
                                                UgoToEditPlace.PositName = newName;
                                                UgoToEditPlace.PositNumber = lastNumber.ToString();
                                                UgoToEditPlace.IsFixed = "1";
                                                UgoToEditPlace.IsChanged = true;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                finally
                                {
                                    selArcOpts = null;
                                }
                                // The fixed lists are rebuilt after each pick, so the device just
                                // fixed counts toward the next default and the next clash check.
                                FixedUgos = UtilsRenumber.GetFixedUgos(UgoList, TypeFind);
                                FixedNumbers = UtilsRenumber.GetFixedNumbers(FixedUgos, TypeFind);
                                SelectUgoList(doc.Name, UgoList, MainUGO.Handle, true);
                                // The UGO records are flushed in the picking document's
                                // transaction after each pick.
                                UpdateDwg(acTrans, null, Globals.UgoList, null, null, null);
                                acTrans.Commit();
                            }
                        }
                    }
                    else
                    {
                        processedUgo.Add(UgoToEdit.Handle);
                    }
                }
                //раскрашиваем переумерованные УГО и линию
                SelectUgoList(doc.Name, UgoList, mainHandle, false);
                // Removes the highlight from the line's segments once the pass is over.
                SelectOneLine(doc.Name, FindedSegments, false);
                using (doc.LockDocument())
                {
                    using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                    {
                        List<UgoRecord> UGOList = new List<UgoRecord>();
                        // After each pass, numbering cascades from the main device using the
                        // line's own type and name, not the main device's master types, and every
                        // list is then flushed and committed.
                        UtilsRenumber.RenumberUgoCascade(GetDwgID(doc.Name), MainUGO.Handle, MainUGO.Position, sPath, OneLine.Seg.type, OneLine.Seg.lsName, ref UGOList,true);
                        UpdateDwg(acTrans, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                        acTrans.Commit();
                    }
                }
            }
        }
        //повторное назначение адресов только для однотипных устройств на выбранной линии.
        public static void RenumberNoAddressLine(Document doc, OutLine OneLine)
        {
            // Renumbers the devices of one line without a main device. It walks the line from the
            // lowest-numbered device and renames each device that is not fixed, either to a lower
            // unique number (mode "1") or to the next number in sorted order (mode "2").
            // `UpdateDwg` runs even if an exception stops the walk.
            XmlDocument UGO_XML = new XmlDocument();
            List<CabelRecord> ListInLine = GetListOfSegments(doc.Name, Globals.SEARCH_ALL, OneLine.Seg.StartPoint, OneLine.Seg.StartPoint, OneLine.Seg.type, "");
            List<StructPoints> ListPoint = GetPointsOfLines(ListInLine);
            List<UgoRecord> CurUgoList = GetListUgo(ListPoint);
            List<UgoRecord> NewUgoList = new List<UgoRecord>();
            foreach (UgoRecord CurUgo in CurUgoList)
            {
                // Copies of the records are sorted below, so the global records keep their values
                // while the copies act as the ordered number source.
                UgoRecord NewRecord = new UgoRecord(CurUgo.DwgID, CurUgo.EquipmentID, CurUgo.Handle, CurUgo.ParentHandle, CurUgo.ParentLine, CurUgo.ID, CurUgo.PositType, CurUgo.PositName, CurUgo.Acronym, CurUgo.PositNumber, CurUgo.Position, CurUgo.IsFixed, CurUgo.self_number, CurUgo.master_types, CurUgo.address_count, CurUgo.Path, CurUgo.Ports, CurUgo.XmlContent, "-1");
                NewUgoList.Add(NewRecord);
            }
            UgoRecord MinPoint = null;
            // Finds the device with the lowest number, where an empty number counts as 0 and the
            // first device wins a tie. For example, numbers "3", "", "1" pick the device with the
            // empty number.
            foreach (UgoRecord rec in NewUgoList)
            {
                if (MinPoint == null)
                {
                    MinPoint = rec;
                }
                else
                {
                    int NumberMin = 0;
                    int NumberCur = 0;
                    if (MinPoint.PositNumber != "")
                    {
                        NumberMin = int.Parse(MinPoint.PositNumber);
                    }
                    if (rec.PositNumber != "")
                    {
                        NumberCur = int.Parse(rec.PositNumber);
                    }

                    if (NumberCur < NumberMin)
                    {
                        MinPoint = rec;
                    }
                }
            }
            // A line with no devices ends here, and the drawing is not updated.
            if (MinPoint == null)
            {
                return;
            }
            // The copies are sorted by numeric number, with empty treated as 0. `List.Sort` is not
            // stable, so devices with equal numbers may appear in any order.
            NewUgoList.Sort(delegate (UgoRecord Ugo1, UgoRecord Ugo2)
            {
                int Result = 0;
                int NumberOne = 0;
                int NumberTwo = 0;
                if (Ugo1.PositNumber != "")
                {
                    NumberOne = int.Parse(Ugo1.PositNumber);
                }
                if (Ugo2.PositNumber != "")
                {
                    NumberTwo = int.Parse(Ugo2.PositNumber);
                }
                if (NumberOne > NumberTwo)
                {
                    Result = 1;
                }
                else if (NumberOne < NumberTwo)
                {
                    Result = -1;
                }
                return Result;
            });
            List<string> checkedSegments = new List<string>();
            List<StructPoints> pointsToCheck = new List<StructPoints>();
            StructPoints OnePoint = new StructPoints();
            OnePoint.Position = MinPoint.Position;
            OnePoint.DwgID = GetDwgID(doc.Name);
            pointsToCheck.Add(OnePoint);
            // The walk starts at the lowest-numbered device, so the devices come out in line order
            // from that end.
            UtilsRenumber.ScanSegments(GetDwgID(doc.Name), MinPoint.Position, MinPoint.Position, OneLine.Seg.type, OneLine.Seg.lsName, ListInLine, ref checkedSegments, ref pointsToCheck);
            try
            {
                int NumberUgo;
                int FlagIndex = 0;
                foreach (StructPoints P in pointsToCheck)
                {
                    // Each walked point is matched to the first global record at that position in
                    // that drawing, and the found record is edited in place.
                    UgoRecord RecordFound = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Position == P.Position && Item.DwgID == P.DwgID; });
                    if (RecordFound != null)
                    {
                        NumberUgo = 1;
                        if (RecordFound.PositNumber != "")
                        {
                            NumberUgo = int.Parse(RecordFound.PositNumber);
                        }
                        if (RecordFound.IsFixed != "1")
                        {
                            string LineNamesInUgo;
                            //режим полной переумерации адресов
                            if (OneLine.RenumberMode == "1")
                            {
                                // Mode "1" asks `UgoUtils` for a unique position, based on the
                                // acronym in the device's XML and its position type, and uses it
                                // only if it is lower than the current number.
                                UGO_XML.LoadXml(RecordFound.XmlContent);
                                XmlNode rootNode = UGO_XML.DocumentElement;
                                int NewNumber = int.Parse(UgoUtils.GetUniquePosition(XmlUtils.GetAttributValue(rootNode, "acronym", ""), RecordFound.PositType));
                                if (NewNumber < NumberUgo)
                                {
                                    NumberUgo = NewNumber;
                                }
                            }
                            //режим упорядоченной переумерации адресов по крайней мере
                            else if (OneLine.RenumberMode == "2")
                            {
                                // Mode "2" gives the k-th found device the k-th lowest number. For
                                // example, sorted numbers [2, 5, 9] and walk order A(9), B(2),
                                // C(5) give A=2, B=5, C=9. If the sorted entry is fixed or empty,
                                // the device keeps its own number.
                                if (NewUgoList[FlagIndex].IsFixed != "1" && NewUgoList[FlagIndex].PositNumber != "")
                                {
                                    NumberUgo = int.Parse(NewUgoList[FlagIndex].PositNumber);
                                }
                            }
                            if (RecordFound.PositNumber != NumberUgo.ToString())
                            {
                                // Only devices with no parent line, or whose parent line equals
                                // this line's type, are renamed.
                                if (RecordFound.ParentLine == "" || RecordFound.ParentLine == OneLine.Seg.type)
                                {
                                    LineNamesInUgo = LinkObjects.GetUgoLinesByType(RecordFound.Handle, OneLine.Seg.type);
                                    // The name is built with an empty path, unlike the main-device
                                    // methods, which prefix the main device's path.
                                    string NewName = UgoUtils.GetUgoName("", LineNamesInUgo, RecordFound.PositType, RecordFound.Acronym, NumberUgo.ToString(), RecordFound.address_count.ToString(), RecordFound.self_number);

                                    RecordFound.PositName = NewName;
                                    RecordFound.PositNumber = NumberUgo.ToString();
                                    RecordFound.IsChanged = true;
                                }
                            }
                        }
                        // The index advances for every found device, fixed ones included. Finding
                        // more devices than the sorted copy holds makes the index throw.
                        FlagIndex++;
                    }
                }
            }
            finally
            {
                // Because it sits in `finally`, the records changed so far are written even when
                // the walk stops with an exception, and the exception then continues to propagate.
                UpdateDwg(null, null, Globals.UgoList, null, null, null);
            }

        }
    }
}
