/*
 * Re-links a placed UGO record to the cable lines around it, and keeps multileader texts in step
 * with the lines they point at. LinkUgoOnPosition finds the record by handle in Globals.UgoList
 * and selects lines in a small window around its position. For a radio channel of "none" or
 * "master", it clears the device's port bindings, matches nearby lines to free port types, may
 * snap the block onto the first matched line, splits lines at the device and renumbers devices
 * along each line; afterwards it clears radio parents that no longer resolve. All these edits
 * share one transaction: the global lists are written to the drawing on success or reverted on
 * failure. RefreshAllLeaders calls RefreshLeaderAfterModifying for each registered leader, which
 * rebuilds the leader text from its lines and then calls RefreshLeaderLists to sync the leader and
 * cable-to-leader maps in Globals.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.VisualBasic.FileIO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

using AcadApp = Autodesk.AutoCAD.ApplicationServices;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// Scale multiplies PICKBOX into the half-width of the search window. Position is compared
        /// with the record's position only near the end, to decide whether radio parents must be
        /// re-checked. Any exception inside the transaction is swallowed and becomes an abort plus
        /// revert, so callers get no error signal.
        /// </summary>
        public static void LinkUgoOnPosition(Document doc, string UgoHandle, Double Scale, Point3d Position)
        {
            Editor Editor = doc.Editor;
            XmlDocument docxml = new XmlDocument();

            // Задание области выбора около блока
            // Начальные координаты берутся из хитбокса
            // Расстояние между начальными координатами и выбранным местом для вставки далее добавляется
            // к конечным координатам
            Int16 PICKBOX = Convert.ToInt16(AcadApp.Application.GetSystemVariable("PICKBOX"));
            // Half-size of the square crossing window in drawing units; e.g. PICKBOX 3 at Scale
            // 100 gives 300, so the window spans 600 by 600 around the device.
            Double Selection_Area = PICKBOX * Scale;
            Vector3d Aperture = new Vector3d(Selection_Area, Selection_Area, 0);
            Point3d temp_point = new Point3d();
            temp_point = Point3d.Origin.TransformBy(AcadApp.Application.DocumentManager.
                MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
            // The UCS origin offset is subtracted from both corners of the window, because the crossing
            // window is given in current UCS coordinates while the record position is in world
            // coordinates.
            Vector3d UcsOffset = Point3d.Origin.GetVectorTo(temp_point);

            // Cleared only by the catch block; the finally block uses it to choose between commit
            // and abort.
            bool Ok = true;
            // Set only when the block is snapped onto a line; otherwise it is still null when
            // passed to MoveObjectUp.
            BlockReference objDBRef = null;

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) //запрос на транзакцию
            {
                try //конструкция для того, чтобы везде уточнить транзакцию
                {
                    // A missing record leaves Ok true, so the unused transaction is still
                    // committed and the global lists still written.
                    UgoRecord r = Globals.UgoList.Find(Item => Item.Handle == UgoHandle);
                    if (r != null)
                    {
                        PromptSelectionResult res = Editor.SelectCrossingWindow(r.Position - UcsOffset - Aperture,
                            r.Position - UcsOffset + Aperture);

                        // An empty or cancelled selection skips all relinking, and also the
                        // radio-parent check further down.
                        if (res.Status == PromptStatus.OK && res.Value.Count > 0)
                        {
                            ObjectId[] acObjIds = res.Value.GetObjectIds();
                            // Per-line info (type, name, end points, path) for every selected
                            // object; filtered below into CabelsListByMasterPorts.
                            List<StructCabel> CablesWithinSelection = BaseUtils.GetCabelsInfo(tr, acObjIds);//все линии выбранные, их координаты
                            List<StructCabel> CabelsListByMasterPorts = new List<StructCabel>();//пустой лист на будущее под линии пригодные
                            // Maps each port's supported_types string to how many ports still
                            // accept it; e.g. two ports with the same type string give a count of
                            // 2, and each matched line takes one away.
                            Dictionary<string, int> MainLineTypeName = new Dictionary<string, int>();//словарь типов линий и их кол-ва

                            // загрузка в отдельный XML-документ списка портов master с их линиями; в каждом такой - types и line_name
                            XmlDocument docports = new XmlDocument();
                            // The stored ports are a bare sequence of port elements, so they are
                            // wrapped in a root element to parse; the wrapper is dropped again
                            // when InnerXml is written back.
                            docports.LoadXml("<ports>" + r.Ports + "</ports>");
                            XmlNode portsNone = docports.DocumentElement;
                            // The descendant query finds port elements at any depth under the
                            // temporary root.
                            XmlNodeList topports = portsNone.SelectNodes("//port");

                            // загрузка из записи в XML есть описание мастера
                            docxml.LoadXml(r.XmlContent);
                            XmlNode elemUGO = docxml.DocumentElement;

                            // переменные всех элементов xml
                            string posit_type = XmlUtils.GetAttributValue(elemUGO, "position_type", "");
                            string category = XmlUtils.GetAttributValue(elemUGO, "category", "");
                            string acr = XmlUtils.GetAttributValue(elemUGO, "acronym", "");
                            string pos_number = XmlUtils.GetAttributValue(elemUGO, "position_number", "");

                            string address_count = XmlUtils.GetAttributValue(elemUGO, "address_count", "");
                            string posit_name = XmlUtils.GetAttributValue(elemUGO, "position_name", "");
                            string Parent = XmlUtils.GetAttributValue(elemUGO, "parent_handle", "");
                            string Parent2 = XmlUtils.GetAttributValue(elemUGO, "parent_handle_2", "");
                            // Semicolon-separated list of master line types, split per port below.
                            string L_N = BaseUtils.Find_Master_Types(elemUGO);
                            string is_fixed = XmlUtils.GetAttributValue(elemUGO, "is_fixed", "");
                            string RadioKanal = XmlUtils.GetAttributValue(elemUGO, "radiochannel", "");



                            // работаем по прибору master
                            if (RadioKanal == "none" || RadioKanal == "master")
                            {
                                // Only "none" and "master" devices get here. The position name is
                                // rebuilt from the XML attributes and the record's own number, and
                                // the parent links and path are cleared, so the device is relinked
                                // as a root.
                                string UgoName = UgoUtils.GetUgoName("", "", posit_type, acr, pos_number, address_count, r.self_number);
                                r.Acronym = acr;
                                r.PositNumber = pos_number;
                                r.PositName = UgoName;
                                r.ParentHandle = "";
                                r.ParentLine = "";
                                r.Path = "";
                                r.ParentHandle = "";
                                r.IsChanged = true;

                                // эти линии в массив типов и названий линий
                                string tn, ln;
                                string[] MType;
                                string type;
                                // Each port is visited once: its type is counted, and if it was
                                // bound to a line, the line's main-device binding is removed and
                                // the port's line_name is cleared.
                                foreach (XmlNode tp in topports)
                                {
                                    tn = XmlUtils.GetAttributValue(tp, "supported_types", "");//допустимые типы
                                    if (tn != "")
                                    {
                                        if (MainLineTypeName.ContainsKey(tn))
                                        {
                                            MainLineTypeName[tn] += 1;//добавляем тип в словарь
                                        }
                                        else
                                        {
                                            MainLineTypeName.Add(tn, 1);
                                        }
                                    }

                                    ln = XmlUtils.GetAttributValue(tp, "line_name", "");//линии у порта
                                    if (ln != "")
                                    {
                                        //Основных линий может быть несколько.
                                        MType = L_N.Split(';');
                                        // An empty L_N splits into one empty string, which
                                        // Contains would match for any port type, so this check
                                        // keeps DeleteMainUgo from running when no master types
                                        // exist.
                                        if (L_N != "")
                                        {
                                            foreach (string mt in MType)
                                            {
                                                // Only the first master type found inside the port's
                                                // type string is used; type is a fresh
                                                // acronym-plus-number name passed to DeleteMainUgo
                                                // along with the old line name.
                                                if (tn.Contains(mt))
                                                {
                                                    type = XmlUtils.GetAcronymByLineType(mt) + LineUtils.GetUniqueLineNumber(mt);
                                                    DeleteMainUgo(doc, tr, "", Position, mt, ln, type);//mt = тип line_name = линия
                                                    break;
                                                }
                                            }
                                        }
                                        // Cleared whether or not a master type matched.
                                        XmlUtils.SetAttributValue(tp, "line_name", "");
                                    }
                                }
                                // Writes back the edited ports without the temporary root element.
                                r.Ports = portsNone.InnerXml;//переделка портов
                                r.IsChanged = true;

                                //теперь надо перепривязать линии
                                bool CanChange;
                                // Greedy matching in selection order: an exact type key is tried
                                // first, then the first key whose string contains the line type.
                                // Each match consumes one port and a key is removed at zero, so no
                                // more lines are taken than there are ports. E.g. key "A;B" with
                                // count 1 and a line of type "B": no exact key, "A;B" contains
                                // "B", so the line is taken and the key removed.
                                foreach (StructCabel c in CablesWithinSelection)
                                {
                                    // Lines that CanChangeUgo rejects for this device are left out
                                    // entirely.
                                    CanChange = CanChangeUgo(r.Handle, c.Type, c.lsname);
                                    if (CanChange)
                                    {
                                        if (MainLineTypeName.ContainsKey(c.Type))
                                        {
                                            CabelsListByMasterPorts.Add(c);
                                            MainLineTypeName[c.Type] -= 1;
                                            if (MainLineTypeName[c.Type] < 1)
                                            {
                                                MainLineTypeName.Remove(c.Type);
                                            }
                                        }
                                        else
                                        {
                                            // Removing a key during this enumeration is followed
                                            // straight away by break, so the enumerator is never
                                            // advanced after the change.
                                            foreach (string T in MainLineTypeName.Keys)
                                            {
                                                if (T.Contains(c.Type))
                                                {
                                                    CabelsListByMasterPorts.Add(c);
                                                    MainLineTypeName[T] -= 1;
                                                    if (MainLineTypeName[T] >= 1)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        MainLineTypeName.Remove(T);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // это если прибор sl_ & sh_ линию и привязать В большинстве случаев master прибор шины ЧИСТЫЕ
                                foreach (StructCabel Item in CabelsListByMasterPorts)
                                {
                                    // Only the first matched line that does not already end at the
                                    // device and has both end points is considered: the loop
                                    // breaks after it, and also stops at once if that object is
                                    // not a Line. A missing nullable end point compares unequal to
                                    // the position, which is why the HasValue check follows.
                                    if (Item.StartPoint != r.Position & Item.EndPoint != r.Position)
                                    {
                                        if (Item.StartPoint.HasValue && Item.EndPoint.HasValue)
                                        {
                                            DBObject obj = tr.GetObject(Item.ID, OpenMode.ForRead);
                                            if (!(obj.Id != ObjectId.Null && obj is Line))
                                            {
                                                break;
                                            }

                                            // Projection of the device position onto the extended
                                            // line; the block is moved there only when it is off
                                            // the line and Globals.PullLine is set.
                                            Point3d temp = ((Line)obj).GetClosestPointTo(r.Position, true);
                                            int index = -1;

                                            if (r.Position != temp && Globals.PullLine)
                                            {
                                                // If the handle no longer resolves, the block is
                                                // left in place but the record still takes the
                                                // snapped position.
                                                ObjectId id = BaseUtils.GetObjectIDByHandle(doc.Database, r.Handle);
                                                if (id != ObjectId.Null)
                                                {
                                                    DBObject dbid = tr.GetObject(id, OpenMode.ForWrite);
                                                    if (dbid is BlockReference)
                                                    {
                                                        objDBRef = dbid as BlockReference;

                                                        // Attributes are shifted by the same offset before
                                                        // the block moves, because the offset is measured
                                                        // from the block's old position; e.g. a block at
                                                        // (0,0) with foot point (5,2) moves each attribute
                                                        // by (5,2).
                                                        foreach (ObjectId objRef in objDBRef.AttributeCollection)
                                                        {
                                                            Entity subEntity =
                                                                        (Entity)tr.GetObject(
                                                                            objRef, OpenMode.ForWrite);

                                                            if (subEntity is AttributeReference)
                                                            {
                                                                AttributeReference objRefTxt = subEntity as AttributeReference;
                                                                objRefTxt.Position += (temp - objDBRef.Position);
                                                            }
                                                        }
                                                        objDBRef.Position = temp;
                                                    }
                                                }

                                                // The record follows the block, so the splitting and
                                                // numbering below use the snapped position.
                                                r.Position = temp;
                                                r.IsChanged = true;
                                            }
                                            break;
                                        }
                                    }
                                }
                                // это актуально для не мастер прибора рассчитано что у него инфа о линиях будет нормальной
                                foreach (StructCabel CurrentCabel in CabelsListByMasterPorts)
                                {
                                    // Runs after the snap, so r.Position here may already be the
                                    // projected point.
                                    StructCabel Cabel = CurrentCabel;
                                    #region LineMove
                                    // A line that does not already end at the device is split
                                    // there, so the device sits on a segment end before numbering.
                                    if (Cabel.StartPoint != r.Position & Cabel.EndPoint != r.Position)
                                    {
                                        if (Cabel.StartPoint.HasValue && Cabel.EndPoint.HasValue)
                                        {
                                            StructSelectedLine SelectedLineToPull = new StructSelectedLine();
                                            SelectedLineToPull.ID = Cabel.ID;
                                            SelectedLineToPull.SelectedLineType = Cabel.Type;
                                            SelectedLineToPull.SelectedLineName = Cabel.lsname;

                                            BreakLineAtPoint(doc, tr, r.Position, SelectedLineToPull);
                                        }
                                    }
                                    #endregion
                                    //теперь нумеруем мои тепеперь по сегментам удаляемые Ugo id 

                                    List<CabelRecord> Records = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL,
                                        Cabel.StartPoint, Cabel.StartPoint, Cabel.Type, "");
                                    // Points come from the stored segments found at the line's
                                    // start point; if none are stored, the line's own two end
                                    // points are used with the current drawing's id.
                                    List<StructPoints> Line_Points = new List<StructPoints>();
                                    List<UgoRecord> Ugo_Records = new List<UgoRecord>();

                                    // массив всех точек всех линий
                                    if (Records.Count > 0)
                                    {
                                        Line_Points = BaseUtils.GetPointsOfLines(Records);
                                    }
                                    // либо создание по старой линии пустых точек
                                    else
                                    {
                                        StructPoints temp_sp = new StructPoints();
                                        temp_sp.Position = Cabel.StartPoint.Value;
                                        temp_sp.DwgID = BaseUtils.GetDwgID(doc.Name);
                                        Line_Points.Add(temp_sp);

                                        temp_sp = new StructPoints();
                                        temp_sp.Position = Cabel.EndPoint.Value;
                                        temp_sp.DwgID = BaseUtils.GetDwgID(doc.Name);
                                        Line_Points.Add(temp_sp);
                                    }

                                    // собираем все подходящие удо
                                    // с координатами точек 
                                    // с активными для этого типа линии портами
                                    // без привязанных самих к себе
                                    // без привязанных к родительскому прибору выше
                                    // это вся нумерация
                                    Ugo_Records = BaseUtils.GetListUgo(Line_Points, 0);

                                    #region SetMainUgo
                                    // поиск 
                                    UgoRecord MainUgo = new UgoRecord();
                                    // The main device is searched among the devices on the line's
                                    // points; GetMainUgoInfo is called whether or not one was
                                    // found.
                                    MainUgo = BaseUtils.FindMainUGO_New(Cabel.Type, Cabel.Path, Line_Points, Ugo_Records);
                                    // нашел или не нашел
                                    StructMainUGO MainUgoInfo = BaseUtils.GetMainUgoInfo(MainUgo, Cabel.Type, Cabel.lsname, Cabel.Cabel_ID);

                                    // если один такой, он же основной, он может быть изменен
                                    string new_ls_name = Cabel.lsname;
                                    // The line name is taken from the main device only when it has
                                    // XML and its name is a main-line name; otherwise the cable
                                    // keeps its own name.
                                    if (MainUgoInfo.Xml_UGO != "" && MainUgoInfo.Xml_UGO != null &&
                                        LineUtils.IsLineFromMain(MainUgoInfo.lsName))
                                    {
                                        new_ls_name = MainUgoInfo.lsName;
                                    }
                                    // Numbering path for the cascade: the main device's path
                                    // extended by its position number, e.g. path "1.2" and number
                                    // "3" give "1.2.3", an empty path gives "3"; with no main
                                    // device, the path from MainUgoInfo is used.
                                    string mpath = "";
                                    if (MainUgo != null)
                                    {
                                        if (MainUgo.Path!="")
                                        {
                                            mpath = MainUgo.Path+"."+MainUgo.PositNumber;
                                        }
                                        else
                                        {
                                            mpath=MainUgo.PositNumber;
                                        }
                                    }
                                    else
                                    {
                                        mpath = MainUgoInfo.Path;
                                    }

                                    //нумерация если нашел в списке
                                    List<UgoRecord> _PreUgo = new List<UgoRecord>();
                                    if (MainUgoInfo.Xml_UGO == "" && MainUgoInfo.Xml_UGO == null)
                                    {
                                        UgoSetPortByHandle(r.Handle, Cabel.Type, Cabel.lsname);
                                    }
                                    else if (MainUgo != null)
                                    {

                                        //  если вдруг пришло в лучший ugo по линии
                                        if (LineUtils.IsLineFromMain(Cabel.lsname) == false || r.Handle == MainUgo.Handle)
                                        {
                                            // Reached when the cable name is not a main-line name
                                            // or this device is the main one: segments at the
                                            // device with the cable's name are renamed to
                                            // new_ls_name, device records on the line follow, and
                                            // numbering restarts from this device.
                                            bool	Changed	=	false;
                                            List<CabelRecord> records = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, r.Position, r.Position, Cabel.Type, Cabel.lsname);
                                            foreach (CabelRecord Record in records)
                                            {
                                                // A segment is renamed only if it has the cable's
                                                // type and name, that name is non-empty and not a
                                                // main-line name, and it differs from the target
                                                // name.
                                                if (Record.type == Cabel.Type && LineUtils.IsLineFromMain(Record.lsName) == false
                                                    && Record.lsName != "" && Record.lsName != null
                                                    && Record.lsName == Cabel.lsname && Record.lsName != new_ls_name)
                                                {
                                                    Set_Ls_Name(Record.Handle, Record.lsName, new_ls_name, ref Cabel);
                                                    Changed = true;
                                                }
                                            }
                                            if(Changed)
                                            {
                                                SetEqualsLineName(Ugo_Records, Cabel.lsname, new_ls_name, ref Cabel);
                                            }

                                            // нумерация
                                            UtilsRenumber.RenumberUgoCascade(BaseUtils.GetDwgID(doc.Name), r.Handle, r.Position, mpath, Cabel.Type, new_ls_name, ref _PreUgo);
                                        }
                                        else
                                        {
                                            // Otherwise the cascade starts from the main device at
                                            // its stored position, with the final flag set to
                                            // false.
                                            UtilsRenumber.RenumberUgoCascade(BaseUtils.GetDwgID(doc.Name), MainUgoInfo.Handle, (Point3d)MainUgoInfo.Position, mpath, Cabel.Type, 
                                                new_ls_name, ref _PreUgo, false);
                                        }
                                    }
                                    #endregion
                                    else if (!LineUtils.IsLineFromMain(Cabel.lsname))
                                    {
                                        // With no main device and a non-main cable name, the same
                                        // rename runs through the _Temp setters and numbering
                                        // starts from this device; with a main-line name and no
                                        // main device, nothing is renumbered for this line.
                                        bool Changed = false;
                                        List<CabelRecord> records = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, r.Position, r.Position, Cabel.Type, Cabel.lsname);
                                        foreach (CabelRecord Record in records)
                                        {
                                            if (Record.type == Cabel.Type && LineUtils.IsLineFromMain(Record.lsName) == false
                                                && Record.lsName != "" && Record.lsName != null
                                                && Record.lsName == Cabel.lsname && Record.lsName != new_ls_name)
                                            {
                                                Set_Ls_Name_Temp(Record.Handle, Record.lsName, new_ls_name, ref Cabel);
                                                Changed = true;
                                            }
                                        }
                                        if (Changed)
                                        {
                                            SetEqualsLineName_Temp(Ugo_Records, Cabel.lsname, new_ls_name, ref Cabel);
                                        }

                                        UtilsRenumber.RenumberUgoCascade(BaseUtils.GetDwgID(doc.Name), r.Handle, r.Position, mpath, Cabel.Type, new_ls_name, ref _PreUgo);
                                    }
                                }
                            }
                            // переопределяем парента родительского устройства кроме none и master 
                            // так как все родительские устройства задаются с master 
                            bool changed = false;
                            // Reached for every radio channel once a selection was made; parents
                            // are re-checked only when the requested Position differs from the
                            // record's position, which the snap above may have changed.
                            if (Position != r.Position)
                            {
                                if (RadioKanal == "slave")
                                {
                                    // A slave's parents are checked only when both are set; each
                                    // one not among the radio masters found at Position is
                                    // cleared.
                                    List<CItemWithValue> AvailableMasters = BaseUtils.SearchRadioMaster(doc, Position);
                                    if (Parent != "" && Parent2 != "")
                                    {
                                        CItemWithValue Item = AvailableMasters.Find(item => item.Value == Parent);
                                        if (Item == null)
                                        {
                                            Parent = ""; changed = true;
                                        }
                                        Item = AvailableMasters.Find(item => item.Value == Parent2);
                                        if (Item == null)
                                        {
                                            Parent2 = ""; changed = true;
                                        }
                                    }
                                }
                                else if (RadioKanal == "repeater")
                                {
                                    // A repeater has a single parent, cleared when no radio master
                                    // found at Position has its handle.
                                    List<CItemWithValue> AvailableMasters = BaseUtils.SearchRadioMaster(doc, Position);
                                    if (Parent != "")
                                    {
                                        CItemWithValue Item = AvailableMasters.Find(item => item.Value == Parent);
                                        if (Item == null)
                                        {
                                            Parent = ""; changed = true;
                                        }
                                    }
                                }
                            }

                            // The update maps the device handle read from its XML to the possibly
                            // cleared Parent.
                            if (RadioKanal != "none" & changed)
                                UpdateBeforeCascade(new Dictionary<string, string>()
                                {{XmlUtils.GetAttributValue(elemUGO,
                                        "handle", ""), Parent}}, null);
                        }
                    }
                }
                catch
                {
                    // Every exception ends here; its only effect is the abort and revert below.
                    Ok = false;
                }
                finally
                {
                    // The drawing is written from all global lists before commit; on failure the
                    // transaction is aborted first and then the lists are reverted from it.
                    if (Ok)
                    {
                        // Also reached when no block was snapped, in which case objDBRef is null.
                        BaseUtils.MoveObjectUp(tr, objDBRef);
                        BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                        tr.Commit();
                    }
                    else
                    {
                        tr.Abort();
                        BaseUtils.CancelDwg(Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a multileader's text from the lines recorded for it in Globals.Leaders: line
        /// names for the cable-number leader type, brands for any other type. The text, an Xrecord
        /// on the leader and the Globals maps are updated; errors are written to the editor, not
        /// thrown. tr must be open and able to write to the leader.
        /// </summary>
        public static void RefreshLeaderAfterModifying(Document doc, Transaction tr, ObjectId lead_id, string typeOfLeader)
        {
                try
                {
                    Editor Editor = doc.Editor;
                    string AllLineNames = string.Empty;
                    string AllLinesAndHandles = string.Empty;
                    MLeader leader = tr.GetObject(lead_id, OpenMode.ForWrite) as MLeader;
                    if (leader != null)
                    {
                        StructDwgParam DwgParams = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                        Double Scale = DwgParams.Scale;
                        Int16 PICKBOX = Convert.ToInt16(AcadApp.Application.GetSystemVariable("PICKBOX"));
                        // A sixteenth of PICKBOX times the drawing scale, halved again for each
                        // side of the window; e.g. PICKBOX 4 at scale 100 gives 25 and a
                        // half-width of 12.5.
                        double selArea = PICKBOX * Scale / 16;

                        Vector3d aperture = new Vector3d(selArea / 2, selArea / 2, 0);

                        Point3d temp_point = new Point3d();
                        temp_point = Point3d.Origin.TransformBy(AcadApp.Application.DocumentManager.
                            MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
                        Vector3d ucsOffset = Point3d.Origin.GetVectorTo(temp_point);
                        // The window is centred on the leader's first vertex, shifted by the UCS
                        // origin as in LinkUgoOnPosition.
                        Point3d v1 = leader.GetFirstVertex(0);

                        PromptSelectionResult selectionRes = Editor.SelectCrossingWindow(v1 - ucsOffset - aperture, v1 - ucsOffset + aperture);

                        // The indexer throws for an unregistered leader; the exception lands in
                        // the catch below and nothing is changed.
                        LeaderRecord leaderRecord = Globals.Leaders[lead_id.Handle.Value.ToString()];
                        List<string> lineHandles = leaderRecord.LinesHandlesValues;
                        List<ObjectId> lineIds = new List<ObjectId>();
                        
                        // Handles that no longer resolve, or whose objects are erased, are
                        // dropped, so only live lines feed the text.
                        foreach (var handle in lineHandles)
                        {
                            ObjectId id = BaseUtils.GetObjectIDByHandle(doc.Database, handle);
                            if (id != ObjectId.Null && !id.IsErased)
                            {
                                lineIds.Add(id);
                            }
                        }

                        ObjectId[] Ids = new ObjectId[lineIds.Count];
                        for (int i = 0; i < lineIds.Count; i++)
                        {
                            Ids[i] = lineIds[i];
                        }


                        List<StructCabel> Cabels = BaseUtils.GetCabelsInfo(tr, Ids);
                        if (Cabels.Count > 0 && typeOfLeader != null && typeOfLeader != string.Empty)
                        {
                            // Per line, the text gets the name plus a newline, and the second
                            // string gets "name&handle!" with the handle's decimal value; e.g.
                            // lines "A" and "B" with handle values 26 and 27 give "A\nB\n" and
                            // "A&26!B&27!".
                            if (typeOfLeader.Equals(Globals.KeyLeaderNumCable) ? true : false)
                            {
                                foreach (var cabel in Cabels)
                                {
                                    AllLineNames += cabel.lsname + "\n";
                                    AllLinesAndHandles += cabel.lsname + "&" + cabel.ID.Handle.Value.ToString() + "!";
                                }
                                // The text is edited on a clone and assigned back, which is how a
                                // change to the MText reaches the leader.
                                MText mText = leader.MText;
                                mText = mText.Clone() as MText;
                                mText.Contents = AllLineNames;
                                leader.MText = mText;
                                // The Xrecord is keyed by the leader type and stores the type, the
                                // display text and the name-handle pairs under group codes 1, 2
                                // and 3.
                                BaseUtils.SetXrecordByID(tr, lead_id, typeOfLeader, new ResultBuffer(new TypedValue(1, typeOfLeader), new TypedValue(2, AllLineNames), new TypedValue(3, AllLinesAndHandles)));
                                RefreshLeaderLists(lead_id, Cabels, AllLineNames);
                            }
                            else
                            {
                                // Same as the branch above, but each line's Brand replaces its
                                // name.
                                foreach (var cabel in Cabels)
                                {
                                    AllLineNames += cabel.Brand + "\n";
                                    AllLinesAndHandles += cabel.Brand + "&" + cabel.ID.Handle.Value.ToString() + "!";
                                }
                                MText mText = leader.MText;
                                mText = mText.Clone() as MText;
                                mText.Contents = AllLineNames;
                                leader.MText = mText;
                                BaseUtils.SetXrecordByID(tr, lead_id, typeOfLeader, new ResultBuffer(new TypedValue(1, typeOfLeader), new TypedValue(2, AllLineNames), new TypedValue(3, AllLinesAndHandles)));
                                RefreshLeaderLists(lead_id, Cabels, AllLineNames);
                            }
                        }
                    }
                    // Also applied when no lines were found, in which case the text becomes
                    // "Пусто"; with lines it repeats the text already set.
                    if (leader.MText != null && typeOfLeader != null && typeOfLeader != string.Empty)
                    {

                        MText newMtext = leader.MText.Clone() as MText;
                        newMtext.Contents = !string.IsNullOrWhiteSpace(AllLineNames) ? AllLineNames : "Пусто";
                        leader.MText = newMtext;

                    }

                }
                catch (System.Exception ex)
                {
                    AcadApp.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());

                }
        }


        /// <summary>
        /// Records the current text and line handles for a registered leader and adds the leader to
        /// each cable's set in Globals.CabelOfLeader, creating the set the first time a cable is
        /// seen.
        /// </summary>
        public static void RefreshLeaderLists(ObjectId lead_id, List<StructCabel> Cabels, string leaderText)
        {
            try
            {

                string HandleLead = lead_id.Handle.Value.ToString();
                if (Globals.Leaders.ContainsKey(HandleLead))
                {
                    LeaderRecord leader = Globals.Leaders[HandleLead];
                    leader.LeaderText = leaderText;
                    List<string> lineHandles = new List<string>();
                    foreach (var cabel in Cabels)
                    {
                        lineHandles.Add(cabel.ID.Handle.Value.ToString());
                    }
                    // The list is replaced as a whole, so lines not passed in drop out of the
                    // leader's record.
                    leader.LinesHandlesValues = lineHandles;
                }

                // Runs even when the leader is not in Globals.Leaders. Links are only added here;
                // a cable no longer on this leader keeps the leader handle in its set.
                foreach (var cabel in Cabels)
                {
                    string HandleCabel = cabel.ID.Handle.Value.ToString();
                    if (Globals.CabelOfLeader.ContainsKey(HandleCabel))
                    {
                        HashSet<string> LeaderRecords = Globals.CabelOfLeader[HandleCabel];
                        if (!LeaderRecords.Contains(HandleLead))
                        {
                            LeaderRecords.Add(HandleLead);
                        }
                    }
                    else
                    {
                        Globals.CabelOfLeader.Add(HandleCabel, new HashSet<string>() { HandleLead });
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcadApp.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Refreshes every registered leader within the caller's transaction, skipping those whose
        /// object has been erased; the leader type comes from each record.
        /// </summary>
        public static void RefreshAllLeaders(Document doc, Transaction tr)
        {

            foreach (var Leader in Globals.Leaders)
            {
                ObjectId leadId = BaseUtils.GetObjectIDByHandle(doc.Database, Leader.Key);
                if (!leadId.IsErased)
                {
                    RefreshLeaderAfterModifying(doc, tr, leadId, Leader.Value.LeaderType);
                }
            }
        }

        /// <summary>
        /// Renames one segment in Globals.LineList, found by handle, only if it has the cable's
        /// type and still carries Old_LineName; an unknown handle does nothing. The segment is
        /// flagged as changed, like the UGO record above, so it is written along with the global
        /// lists; the cable is passed by ref but only read.
        /// </summary>
        private static void Set_Ls_Name(string SegHandle, string Old_LineName, string New_LineName, ref StructCabel _StructCabel)
        {
            CabelRecord SegmentWithLine = Globals.LineList.Find(Item => Item.Handle == SegHandle);
            if (SegmentWithLine != null && SegmentWithLine.type == _StructCabel.Type && SegmentWithLine.lsName == Old_LineName)
            {
                SegmentWithLine.lsName = New_LineName;
                SegmentWithLine.IsChanged = true;
            }
        }

        /// <summary>
        /// Same checks and effect as Set_Ls_Name; called from the branch where no main device was
        /// found for the line.
        /// </summary>
        private static void Set_Ls_Name_Temp(string SegHandle, string Old_LineName, string New_LineName, ref StructCabel _StructCabel)
        {
            CabelRecord SegmentWithLine = Globals.LineList.Find(Item => Item.Handle == SegHandle);
            if (SegmentWithLine != null && SegmentWithLine.type == _StructCabel.Type && SegmentWithLine.lsName == Old_LineName)
            {
                SegmentWithLine.lsName = New_LineName;
                SegmentWithLine.IsChanged = true;
            }
        }
    }
}
