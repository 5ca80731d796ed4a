/*
 * Deletes one drawing object and brings the plugin's in-memory registries and linked drawing
 * objects in line with the deletion. DeleteObjectFromDrawing handles only lines, lightweight
 * polylines, block references and multileaders. It opens the object in the caller's transaction,
 * erased objects included, and picks a branch by the key the object carries. Lines, devices (UGO),
 * boxes, risers, breaks and units are keyed by extension-dictionary xrecords; areas, floors and
 * containers are polylines keyed by XData. Each branch reads the XML stored with the object,
 * removes its record through the matching utility class, then deletes or refreshes dependents such
 * as segments, boxes, captions, top/bottom objects and leaders. Block references that reach the
 * tail may also lose their report block definition, and multileaders are removed from the shared
 * leader maps in Globals.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using TelroVex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// Класс менеджера связей объектов
    /// </summary>
    static partial class LinkObjects
    {

        /// <summary>
        /// Удаление объекта чертежа
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="tr"></param>
        /// <param name="ID"></param>

        public static void DeleteObjectFromDrawing(Document doc, Transaction tr, ObjectId ID)
        {
            // A null id has nothing behind it to delete, so the method leaves at once.
            if (ID == ObjectId.Null)
            {
                return;
            }

            // The four classes below are compared by exact RXClass equality, so only these exact
            // entity types go on; any other class returns at once.
            RXClass classLine = RXObject.GetClass(typeof(Line));
            RXClass classBref = RXObject.GetClass(typeof(BlockReference));
            RXClass classPline = RXObject.GetClass(typeof(Polyline));
            RXClass classMleader = RXObject.GetClass(typeof(MLeader));
            if (ID.ObjectClass != classLine && ID.ObjectClass != classPline && ID.ObjectClass != classBref && ID.ObjectClass != classMleader)
            {
                return;
            }
            DBObject obj = null;
            try
            {
                // The third argument lets an already erased object be opened, so its stored data
                // can still be read. A runtime exception from GetObject is swallowed and leaves
                // obj null, which the next check handles.
                obj = tr.GetObject(ID, OpenMode.ForRead, true);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }

            // The object could not be opened, so there is no stored data to clean up.
            if (obj == null)
            {
                return;
            }
            // This one XmlDocument is reused across branches. The device branch later scans its
            // ports, and the riser and break branches hand it to DeleteRiserLinks and
            // DeleteBreakLinks after loading their own XML into it.
            XmlDocument xmlDoc = new XmlDocument();
            string XmlContent = "";

            //проверка является ли объект линией поскольку теперь объект может быть у хаба или линия
            //если это линия то получим запись кабеля если она есть
            //если это не линия то это юго хаб
            ObjectId idd = obj.ExtensionDictionary;
            // Cable, device, box, riser, break and unit data live as keyed xrecords in the
            // extension dictionary. Polyline data is read from XData further down.
            if (idd != ObjectId.Null)
            {
                DBDictionary exdic = (DBDictionary)tr.GetObject(idd, OpenMode.ForRead, true);
                if (exdic != null)
                {
                    string NameLine = "";
                    string strLine = "";
                    string LinkMark = "";
                    List<string> ListSegmentHandles = new List<string>();
                    // Cable line branch. A line without the cable key falls through to the tail
                    // checks, none of which apply to a Line, so nothing more happens.
                    if (ID.ObjectClass == classLine)
                    {
                        if (exdic.Contains(Globals.KeyCabel))
                        {
                            Line line = obj as Line;
                            if (line != null)
                            {
                                // The first value of the xrecord is XML text that contains a cable
                                // element.
                                ResultBuffer xrec = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                                if (xrec != null)
                                {
                                    TypedValue[] tv_arr = xrec.AsArray();
                                    XmlContent = tv_arr[0].Value.ToString();
                                    xmlDoc.LoadXml(XmlContent);
                                    XmlNode xnode = xmlDoc.DocumentElement;
                                    // The XPath "//cable" takes the first cable element anywhere
                                    // in the document.
                                    XmlNode lineNode = xnode.SelectSingleNode("//cable");
                                    // strLine holds the line name and NameLine the line type. Both
                                    // are passed on to the segment-breaking calls below.
                                    strLine = XmlUtils.GetAttributValue(lineNode, "line_name");
                                    NameLine = XmlUtils.GetAttributValue(lineNode, "type");
                                    // The segment handles are read before DeleteLineByID runs. The
                                    // same list is later given to RefreshLineWithLeaders.
                                    ListSegmentHandles = HelperLeader.GetSegmentsListByLineID(ID);
                                    LineUtils.DeleteLineByID(ID);
                                }
                                else
                                {
                                    // Without an xrecord the line gets no segment breaking, box
                                    // removal or leader refresh.
                                    return;
                                }
                                // The link mark joins the acronym for the line's type with a
                                // unique number generated for that type. It is passed to whichever
                                // break routine runs next.
                                LinkMark = XmlUtils.GetAcronymByLineType(NameLine) + LineUtils.GetUniqueLineNumber(NameLine);

                                // Lines coming from the main run use the address-aware break
                                // routine, and other lines use the one without addresses. Both get
                                // the deleted line's two endpoints.
                                if (LineUtils.IsLineFromMain(strLine))
                                {
                                    BreakSegmentsAddress(doc, tr, line.StartPoint, line.EndPoint, NameLine, strLine, LinkMark);
                                }
                                else
                                    BreakSegmentsNoAddress(doc, tr, line.StartPoint, line.EndPoint, NameLine, strLine, LinkMark);

                                // Box blocks between the two endpoints of the deleted line are
                                // removed as well.
                                BaseUtils.DeleteBoxes(doc, line.StartPoint, line.EndPoint, Globals.BoxBlockName);
                            }

                            // This test is always true here, because the code already sits inside
                            // the Line branch.
                            if (ID.ObjectClass == classLine)
                            {
                                // Leaders attached to the deleted line are refreshed using the
                                // segment list captured before the line record was removed.
                                TelroVex.Helpers.HelperLeader.RefreshLineWithLeaders(doc, tr, ID, ListSegmentHandles);
                            }

                            return;
                        }
                    }

                    else if (ID.ObjectClass == classBref)
                    {
                        string KeysPort = "";
                        string masterTypes = "";
                        // Device (UGO) branch. It always returns, whether or not an xrecord was
                        // found.
                        if (exdic.Contains(Globals.KeyUGO))
                        {
                            ResultBuffer xrec = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                            if (xrec != null)
                            {
                                TypedValue[] tv_arr = xrec.AsArray();
                                XmlContent = tv_arr[0].Value.ToString();
                                xmlDoc.LoadXml(XmlContent);
                                XmlNode xu = xmlDoc.DocumentElement;
                                // position_name is stored in strLine, but the port loop below
                                // overwrites strLine before it is used.
                                strLine = XmlUtils.GetAttributValue(xu, "position_name");
                                // masterTypes is a ';'-separated list. When it is empty, the port
                                // scan further down is skipped.
                                masterTypes = BaseUtils.Find_Master_Types(xu);
                                // Registry entries are matched on the handle's numeric value
                                // written as a decimal string, and every lookup in this method
                                // uses that same form.
                                UgoRecord ugo = Globals.UgoList.Find(item => item.Handle == obj.Handle.Value.ToString());
                                if (ugo != null)
                                {
                                    // radiochannel takes the values none, master, repeater or
                                    // slave. Only the last three start the radio update below.
                                    // RadioSlave lists the handles of the device's slaves.
                                    string useRadio = XmlUtils.GetAttributValue(xu, "radiochannel");
                                    string RadioSlaveHandles = XmlUtils.GetAttributValue(xu, "RadioSlave");
                                    if (useRadio != "none")
                                    {
                                        string masterHandle = "";
                                        if (useRadio == "master")
                                        {
                                            // A deleted master loses its parent link, so the
                                            // parent lookup below finds nothing for it.
                                            ugo.ParentHandle = "";
                                        }
                                        else if (useRadio == "repeater")
                                        {
                                            masterHandle = XmlUtils.GetAttributValue(xu, "parent_handle");
                                            // A repeater is first removed from the slave list of
                                            // its master, then its master is looked up through
                                            // parent_handle.
                                            UgoRemoveRadioSlave(obj.Handle.Value.ToString());
                                        }
                                        else if (useRadio == "slave")
                                        {
                                            masterHandle = XmlUtils.GetAttributValue(xu, "parent_handle");
                                        }
                                        UgoRecord ugoMaster = null;
                                        UgoRecord prevRadioUgo = null;

                                        // An empty masterHandle means master role, or a missing
                                        // parent_handle, and the deleted device is then treated as
                                        // the master itself.
                                        if (masterHandle != "")
                                        {
                                            ugoMaster = FindRadioMaster(masterHandle);
                                        }
                                        else
                                            ugoMaster = ugo;

                                        // prevRadioUgo is always null at this point. The check
                                        // finds the master's own parent through its ParentHandle.
                                        if (ugoMaster != null && prevRadioUgo == null && ugoMaster.ParentHandle != "")
                                        {
                                            prevRadioUgo = Globals.UgoList.Find(item => item.Handle == ugoMaster.ParentHandle);
                                        }

                                        string lines = "";

                                        string superPositionName = "";
                                        if (prevRadioUgo != null)
                                        {
                                            // линии родителя
                                            string superPositionNumber = prevRadioUgo.PositNumber;
                                            // The parent's full position name is its path plus its
                                            // number. For example, path "1.2" and number "3" give
                                            // "1.2.3", and an empty path gives just "3".
                                            superPositionName = prevRadioUgo.Path;
                                            if (superPositionName != "")
                                                superPositionName += "." + superPositionNumber;
                                            else
                                                superPositionName = superPositionNumber;

                                            // Each of the parent's master types is tried in order.
                                            // The first one for which the master has a non-empty
                                            // line name sets lines, and the loop stops there.
                                            foreach (string type in prevRadioUgo.master_types.Split(';'))
                                            {
                                                string oldLineName = "";

                                                string newLineName = GetUgoLinesByType(ugoMaster.Handle, type);
                                                if (newLineName != "")
                                                {
                                                    oldLineName += newLineName;
                                                    lines = oldLineName;
                                                    break;
                                                }
                                            }
                                        }

                                        List<UgoRecord> list = new List<UgoRecord>();

                                        if (prevRadioUgo != null)
                                        {
                                            // With a parent, the cascade from the master receives
                                            // the parent's position name, lines and handle.
                                            // Without a parent it receives empty position and
                                            // lines.
                                            UgoRadioUpdateCascade(superPositionName, lines, ugoMaster.Handle, prevRadioUgo.Handle);
                                        }
                                        else if (ugoMaster != null)
                                        {
                                            UgoRadioUpdateCascade("", "", ugoMaster.Handle);
                                        }

                                        // The master is written back together with any detached
                                        // slaves in one UpdateDwg call.
                                        list.Add(ugoMaster);

                                        // найти список radioslaves
                                        if (RadioSlaveHandles != "" && RadioSlaveHandles != ";")
                                        {
                                            string[] slaves = RadioSlaveHandles.Split(';');
                                            for (int i = 0; i < slaves.Length; i++)
                                            {
                                                var handle = slaves[i];
                                                // Splitting can yield empty entries, for example
                                                // from a trailing ';', and those are skipped.
                                                if (handle != "")
                                                {
                                                    var ugoslave = Globals.UgoList.Find(item => item.Handle == handle);
                                                    if (ugoslave != null)
                                                    {
                                                        XmlDocument xmlR = new XmlDocument();
                                                        xmlR.LoadXml(ugoslave.XmlContent);
                                                        XmlNode xNodeR = xmlR.DocumentElement;
                                                        // Each slave is detached both in memory and in its
                                                        // stored XML. IsChanged marks it for the UpdateDwg
                                                        // write below.
                                                        ugoslave.ParentHandle = "";

                                                        XmlUtils.SetAttributValue(xNodeR, "parent_handle", "");
                                                        ugoslave.XmlContent = xNodeR.OuterXml;

                                                        ugoslave.IsChanged = true;
                                                        list.Add(ugoslave);
                                                    }
                                                }
                                            }
                                        }

                                        // The updated records are written in a separate
                                        // transaction under a document lock and committed there,
                                        // independently of the caller's transaction tr.
                                        using (doc.LockDocument())
                                        {
                                            using (Transaction trT = doc.Database.TransactionManager.StartTransaction())
                                            {
                                                BaseUtils.UpdateDwg(trT, null, list, null, null, null);
                                                trT.Commit();
                                            }
                                        }
                                    }
                                }
                                // The device record is deleted whenever the xrecord exists,
                                // whatever its radio role.
                                UgoUtils.DeleteUgoByID(ID);
                            }
                            // masterTypes holds the device's master types, separated by ';'. Only ports
                            // whose supported_types share a type with it lead to line cleanup.
                            if (masterTypes != "")
                            {
                                // The ports come from the device XML loaded above. If no xrecord
                                // was found, masterTypes stays empty and this scan never runs.
                                XmlNodeList portNodes = xmlDoc.SelectNodes("//port");
                                foreach (XmlNode xNodePort in portNodes)
                                {
                                    string supportedTypes = XmlUtils.GetAttributValue(xNodePort, "supported_types");
                                    string[] portTypes = supportedTypes.Split(';');
                                    // Every port type is checked against every master type, and
                                    // each equal pair triggers its own cleanup pass.
                                    string[] masterTypeList = masterTypes.Split(';');
                                    foreach (string portType in portTypes)
                                    {
                                        foreach (string masterType in masterTypeList)
                                        {
                                            if (portType == masterType)
                                            {

                                                {

                                                    // NameLine now holds a fresh link mark for the
                                                    // matched master type: the acronym plus a unique
                                                    // number.
                                                    NameLine = XmlUtils.GetAcronymByLineType(masterType) + LineUtils.GetUniqueLineNumber(masterType);
                                                    strLine = XmlUtils.GetAttributValue(xNodePort, "line_name");

                                                    List<string> FoundLineNames = new List<string>();

                                                    // line_name may list several ';'-separated names.
                                                    // Only non-empty names coming from the main run are
                                                    // kept, each one once.
                                                    string[] lines = strLine.Split(';');
                                                    foreach (string line in lines)
                                                    {
                                                        if (line != "" && LineUtils.IsLineFromMain(line))
                                                        {
                                                            if (FoundLineNames.IndexOf(line) < 0)
                                                            {
                                                                FoundLineNames.Add(line);
                                                            }
                                                        }
                                                    }
                                                    foreach (string st in FoundLineNames)
                                                    {
                                                        ListSegmentHandles = HelperLeader.GetSegmentsListByLine(st);
                                                        // For every main line on the port, DeleteMainUgo
                                                        // gets the device handle, its insertion point, the
                                                        // matched type, the line name and the fresh mark.
                                                        // Leaders on that mark are refreshed afterwards.
                                                        DeleteMainUgo(doc, tr, obj.Handle.Value.ToString(), (obj as BlockReference).Position, masterType, st, NameLine);
                                                        TelroVex.Helpers.HelperLeader.RefreshLeadersOnLineWithCrossPolygon(doc, tr, NameLine);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            return;
                        }
                        else if (exdic.Contains(Globals.KeyBox))
                        {
                            ResultBuffer xrec = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBox);
                            if (xrec != null)
                            {
                                // The box record is deleted only when the box xrecord can actually
                                // be read.
                                UtilsBox.DeleteBoxByID(ID);
                            }
                            return;
                        }
                        else if (exdic.Contains(Globals.KeyRiser))
                        {
                            // Risers are found in the registry by the decimal handle string. If no
                            // record exists, nothing is deleted.
                            RiserRecord riser = Globals.RiserList.Find(Item => Item.Handle == ID.Handle.Value.ToString());
                            if (riser != null)
                            {
                                // A new RiserRecord is built from the found record's fields before
                                // DeleteRiserByID runs, so DeleteRiserLinks still receives the
                                // riser's data.
                                RiserRecord removedRiser = new RiserRecord(riser.DwgID, riser.EquipmentID, riser.Handle,
                                    riser.ID, riser.RiserName, riser.Acronym, riser.RiserNumber, riser.LineNamesIn, riser.LineNamesOut,
                                    riser.Position, riser.TextTop, riser.TextBottom, riser.Height, riser.XmlContent);

                                {
                                    ResultBuffer xrec = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyRiser);
                                    if (xrec != null)
                                    {
                                        TypedValue[] tv_arr = xrec.AsArray();
                                        XmlContent = tv_arr[0].Value.ToString();
                                        xmlDoc.LoadXml(XmlContent);
                                        XmlNode xmlNode = xmlDoc.DocumentElement;
                                        // top_handle and bottom_handle name companion objects, and
                                        // each non-empty one is deleted by handle.
                                        string TopHandle = XmlUtils.GetAttributValue(xmlNode, "top_handle");
                                        string BottomHandle = XmlUtils.GetAttributValue(xmlNode, "bottom_handle");
                                        if (TopHandle != "")
                                        {
                                            DeleteObjectByHandle(doc.Database, tr, TopHandle);
                                        }
                                        if (BottomHandle != "")
                                        {
                                            DeleteObjectByHandle(doc.Database, tr, BottomHandle);
                                        }
                                    }
                                }
                                RiserUtils.DeleteRiserByID(ID);
                                // If no xrecord was read, xmlDoc is still empty when it is passed
                                // here.
                                DeleteRiserLinks(doc, tr, xmlDoc, removedRiser);
                            }
                            return;

                        }
                        else if (exdic.Contains(Globals.KeyBreak))
                        {
                            // Breaks follow the same pattern as risers. A copy of the record is
                            // kept for DeleteBreakLinks, and the companion objects are deleted by
                            // handle.
                            BreakRecord brk = Globals.BreakList.Find(Item => Item.Handle == ID.Handle.Value.ToString());
                            if (brk != null)
                            {
                                // The last two constructor arguments are passed as empty strings.
                                BreakRecord removedBreak = new BreakRecord(brk.DwgID, brk.EquipmentID, brk.Handle, brk.ID, brk.BreakName,
                                    brk.Acronym, brk.BreakNumber,brk.LineNames, brk.Position,
                                    brk.TextTop, brk.TextBottom, brk.BreakLength, brk.XmlContent,"","");

                                ResultBuffer xrec = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyBreak);
                                if (xrec != null)
                                {
                                    TypedValue[] tv_arr = xrec.AsArray();
                                    XmlContent = tv_arr[0].Value.ToString();
                                    xmlDoc.LoadXml(XmlContent);
                                    XmlNode xmlNode = xmlDoc.DocumentElement;
                                    string TopHandle = XmlUtils.GetAttributValue(xmlNode, "top_handle");
                                    string BottomHandle = XmlUtils.GetAttributValue(xmlNode, "bottom_handle");
                                    if (TopHandle != "")
                                    {
                                        DeleteObjectByHandle(doc.Database, tr, TopHandle);
                                    }
                                    if (BottomHandle != "")
                                    {
                                        DeleteObjectByHandle(doc.Database, tr, BottomHandle);
                                    }
                                }
                                BreakUtils.DeleteBreakByID(ID);
                                DeleteBreakLinks(doc, tr, xmlDoc, removedBreak);
                            }
                            return;

                        }
                        else if (exdic.Contains(Globals.KeyUnit))
                        {
                            UnitRecord FoundUnit = Globals.UnitList.Find(Item => Item.Handle == ID.Handle.Value.ToString());
                            if (FoundUnit != null)
                            {
                                // The unit record is deleted first, then the container it owns.
                                UnitUtils.DeleteUnitByID(ID);

                                // Only the first container whose OwnerHandle equals the unit's
                                // handle is handled. Its polyline and its caption are both deleted
                                // by handle.
                                ContainerRecord FoundContainer = Globals.ContainerList.Find(Item => Item.OwnerHandle == FoundUnit.Handle);
                                if (FoundContainer != null)
                                {
                                    DeleteObjectByHandle(doc.Database, tr, FoundContainer.Handle);
                                    DeleteObjectByHandle(doc.Database, tr, FoundContainer.CaptionHandle);

                                }
                            }
                            return;
                        }

                    }
                }
            }

            // Polylines are told apart by XData application names rather than extension-dictionary
            // keys, and each XData branch returns once handled.
            if (ID.ObjectClass == classPline)
            {

                // The first XData value is the application name and the XML sits at index 1, so
                // fewer than two values means there is nothing to parse.
                ResultBuffer xrec = obj.GetXDataForApplication(Globals.KeyArea);
                if (xrec != null)
                {

                    TypedValue[] tv_arr = xrec.AsArray();

                    XmlNode xRoot;
                    if (tv_arr.Count() >= 2)
                    {
                        XmlContent = tv_arr[1].Value.ToString();
                        xmlDoc.LoadXml(XmlContent);
                        xRoot = xmlDoc.DocumentElement;
                    }
                    else
                    {
                        return;
                    }
                    // The area's name is the inner XML of the first name element found anywhere in
                    // the document.
                    XmlNode xPropertys = xRoot.SelectSingleNode("//name");
                    if (xPropertys != null)
                    {
                        string AreaName = xPropertys.InnerXml;
                        // Only the first area with that name is removed from the registry.
                        AreaRecord Area = Globals.AreaList.Find(Item => Item.AreaName == AreaName);
                        if (Area != null)
                        {
                            Globals.AreaList.Remove(Area);
                        }
                    }
                    return;
                }
                // A floor polyline carries a house name and a floor number in its XML.
                xrec = obj.GetXDataForApplication(Globals.KeyFloor);
                if (xrec != null)
                {
                    string HouseName = "";
                    int FloorNumber = 0;
                    TypedValue[] tv_arr = xrec.AsArray();


                    XmlNode xRoot;
                    if (tv_arr.Count() >= 2)
                    {
                        XmlContent = tv_arr[1].Value.ToString();
                        xmlDoc.LoadXml(XmlContent);
                        xRoot = xmlDoc.DocumentElement;
                    }
                    else
                    {
                        return;
                    }

                    XmlNode xPropertys = xRoot.SelectSingleNode("//name");
                    if (xPropertys != null)
                    {
                        HouseName = xPropertys.InnerXml;
                    }
                    // Empty number text leaves FloorNumber at 0. Non-numeric text makes int.Parse
                    // throw a FormatException.
                    xPropertys = xRoot.SelectSingleNode("//number");
                    if (xPropertys != null)
                    {
                        xPropertys = xRoot.SelectSingleNode("//number");
                        if (xPropertys != null)
                        {
                            if (xPropertys.InnerText != "")
                            {
                                FloorNumber = int.Parse(xPropertys.InnerText);
                            }
                        }
                    }

                    // The section must match both values. For example, a house name of "A" with
                    // number text "3" removes the first section whose HouseName is "A" and whose
                    // FloorNumber is 3.
                    SectionRecord Section = Globals.SectionList.Find(Item => (Item.HouseName == HouseName && Item.FloorNumber == FloorNumber));
                    if (Section != null)
                    {
                        Globals.SectionList.Remove(Section);

                    }
                    // The caption child holds the handle of the floor's caption object, which is
                    // deleted here.
                    DeleteObjectByHandle(doc.Database, tr, XmlUtils.GetChildNodeValue(xRoot, "caption"));
                    return;
                }
                xrec = obj.GetXDataForApplication(Globals.KeyContainer);
                if (xrec != null)
                {
                    // A container polyline without a registry record is left alone, apart from the
                    // return.
                    ContainerRecord Container = Globals.ContainerList.Find(Item => Item.Handle == ID.Handle.Value.ToString());
                    if (Container != null)
                    {
                        // The boundary is built from the record before DeleteContainerByID removes
                        // it, and it is used afterwards to find the lines touching the container.
                        Polyline boundaryContainer = UtilsGraphic.CreatePolylineByContainer(Container);

                        UtilsContainer.DeleteContainerByID(ID);
                        DeleteObjectByHandle(doc.Database, tr, Container.CaptionHandle);
                        // The unit that owns the container is deleted by its handle too.
                        UnitRecord unit = Globals.UnitList.Find(Item => Item.Handle == Container.OwnerHandle);
                        if (unit != null)
                        {
                            DeleteObjectByHandle(doc.Database, tr, unit.Handle);
                        }
                        List<string> matchingLines = new List<string>();
                        foreach (CabelRecord line in Globals.LineList)
                        {
                            // Any line with its start point or end point on the boundary counts as
                            // belonging to the container.
                            if (UtilsGraphic.IsPointOnPolyline(boundaryContainer, line.StartPoint.Value) || UtilsGraphic.IsPointOnPolyline(boundaryContainer, line.EndPoint.Value))
                            {
                                if (matchingLines.IndexOf(line.Handle) < 0)
                                {
                                    matchingLines.Add(line.Handle);
                                }
                            }
                        }
                        // Handles are collected in a first pass over LineList and deleted in a
                        // second one. Each handle is looked up again, and any that is no longer
                        // found is skipped.
                        foreach (string SegHandle in matchingLines)
                        {
                            CabelRecord LineSeg = Globals.LineList.Find(Item => Item.Handle == SegHandle);
                            if (LineSeg != null)
                            {
                                DeleteObjectByHandle(doc.Database, tr, LineSeg.Handle);
                            }
                        }
                    }
                    return;
                }

            }

            // Block references reach this point only when no handled key applied or they have no
            // extension dictionary. Any exception here is swallowed.
            if (obj is BlockReference)
            {
                try
                {
                    string ReportName = (obj as BlockReference).Name;
                    // When the block name contains the report key, the block definition of that
                    // name is erased as well.
                    if (ReportName.Contains(Globals.KeyReport))
                    {
                        BlockTable bl = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                        if (bl.Has((obj as BlockReference).Name))
                        {
                            BlockTableRecord tbR = (BlockTableRecord)tr.GetObject(bl[ReportName], OpenMode.ForWrite, false);
                            tbR.Erase();
                            tbR.Dispose();
                        }
                    }
                }
                catch
                {

                }
            }

            // Multileader branch: the leader is unregistered from the shared leader maps.
            if (ID.ObjectClass == classMleader)
            {
                //удаление фласо-ведущей

                try
                {
                    if (Globals.Leaders.ContainsKey(ID.Handle.Value.ToString()))
                    {
                        // The Leaders entry for this handle lists the handles of the lines the
                        // leader is attached to.
                        List<string> linesHands = Globals.Leaders[ID.Handle.Value.ToString()].LinesHandlesValues;
                        foreach (var LineWithLeaderHandle in linesHands)
                        {
                            // CabelOfLeader maps a line handle to the set of leader handles on
                            // that line. If a line handle is missing, the indexer throws, and the
                            // catch below reports the exception.
                            HashSet<string> handles = Globals.CabelOfLeader[LineWithLeaderHandle];
                            if (handles.Contains(ID.Handle.Value.ToString()))
                            {
                                Globals.CabelOfLeader[LineWithLeaderHandle].Remove(ID.Handle.Value.ToString());
                                // A line whose last leader is gone is removed from the map, so no
                                // entry is left with an empty set.
                                if (Globals.CabelOfLeader[LineWithLeaderHandle].Count == 0)
                                {
                                    Globals.CabelOfLeader.Remove(LineWithLeaderHandle);
                                }
                            }
                        }
                        // The leader's own entry is removed after every line that referenced it
                        // has been updated.
                        Globals.Leaders.Remove(ID.Handle.Value.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception text goes to the editor of the currently active document,
                    // which need not be doc.
                    Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
                }
            }
        }

    }

}
