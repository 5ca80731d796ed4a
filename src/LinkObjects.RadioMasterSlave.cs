/*
 * Keeps radio-channel links between Ugo records in Globals.UgoList consistent. Each record's
 * XmlContent holds a radiochannel role ("master", "slave", "repeater" or "none"), parent handles
 * in parent_handle and parent_handle_2, and a ';'-separated RadioSlave list of child handles.
 * UpdateBeforeCascade compares new parent handles with the stored ParentHandle and ParentHandle2.
 * It detaches links through UgoRemoveRadioSlave and attaches them through UgoAddRadioSlave; for
 * repeaters, CheckRepeater must pass first. It then reruns UgoRadioUpdateCascade from the master
 * that FindRadioMaster finds by climbing parent_handle links. FindFixedNumberRadio walks down
 * RadioSlave lists; most methods here write their own changes through BaseUtils.UpdateDwg in a
 * transaction.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace TelroVex
{
    static partial class LinkObjects
    {
        

        /// <summary>
        /// Мультилинки для УДО. Обновление записи после каскадирования
        /// </summary>
        /// <param name="List_Ugos">Ключ-хэндл объекта - Значение-хэндл(-ы) УДО для связи</param>
        public static void UpdateBeforeCascade(Dictionary<string, string> List_Ugos, List<Tuple<string, string, string, string, Point3d, string, string>> List_link)
        {
            // Each entry maps an Ugo handle to its new parents as "p1;p2". Handles with no record
            // in Globals.UgoList are skipped. Only the slave branch that clears a parent adds to
            // ChangedUgoRecords here; the remove, add and cascade helpers write their own changes
            // to the drawing.
            var ChangedUgoRecords = new List<UgoRecord>();
            foreach (var ugo in List_Ugos)
            {
                var Ugo = Globals.UgoList.Find(item => item.Handle == ugo.Key);
                if (Ugo != null)
                {
                    var xml = new XmlDocument();
                    xml.LoadXml(Ugo.XmlContent);
                    var root = xml.DocumentElement;
                    var rchannel = XmlUtils.GetAttributValue(root, "radiochannel", "");
                    // A record without a radiochannel attribute reads as "", which is not "none".
                    // It still runs the resolution below, but none of the role branches at the end
                    // act on it.
                    if(rchannel != "none")
                    {
                        if (rchannel == "slave" || rchannel == "repeater")
                        {
                            // Nulls become "" because every later test compares these handles with
                            // == and != against new parents taken from the split value, which are
                            // never null.
                            if (Ugo.ParentHandle == null) Ugo.ParentHandle = "";
                            if (Ugo.ParentHandle2 == null) Ugo.ParentHandle2 = "";
                        }
                        bool clear_handle = false;
                        // Value "A;B" gives new_parent1 "A" and new_parent2 "B". "A" alone gives
                        // an empty second parent, and an empty value gives new_parent1 "", since
                        // Split always returns at least one part.
                        string[] parents = ugo.Value.Split(';');
                        var new_parent1 = parents[0];
                        var new_parent2 = "";
                        if (parents.Count() > 1)
                        {
                            new_parent2 = parents[1];
                        }

                        // clear_handle marks a dropped link: a master or repeater whose first
                        // parent is now empty, or a slave or repeater that had a stored parent in
                        // a slot that is now empty. Example: stored ParentHandle "X" with new
                        // value ";Y" gives new_parent1 "" and sets it.
                        if (rchannel == "master" || rchannel == "repeater")
                        {
                            if(new_parent1 == "") clear_handle = true;
                        }
                        if (rchannel == "slave" || rchannel == "repeater")
                        {
                            if ((new_parent1 == "" && Ugo.ParentHandle != "") ||
                                (new_parent2 == "" && Ugo.ParentHandle2 != "")) clear_handle = true;
                        }

                        // The parent record is looked up from the first new parent; a slave or
                        // repeater with only a second parent falls back to that one. ParentUgo
                        // stays null when no record carries the searched handle.
                        var ParentUgo = Globals.UgoList.Find(item => item.Handle == new_parent1);
                        if (new_parent1 == "")
                            if(rchannel == "slave" || rchannel == "repeater")
                                ParentUgo = Globals.UgoList.Find(item => item.Handle == new_parent2);
                        var root2 = new XmlDocument();
                        if (ParentUgo != null) root2.LoadXml(ParentUgo.XmlContent);
                        var root_master = root2.DocumentElement;
                        UgoRecord ugo_master = null;
                        UgoRecord ugo_master_parent = null;
                        // Slaves and repeaters find their master by climbing from the new parent.
                        // When both new slots are empty, they climb from the stored parent
                        // instead, so the cascade calls below still reach the old master. Any
                        // other role is its own master and takes ParentUgo as the parent whose
                        // path it is named under.
                        if (rchannel == "slave")
                        {
                            if (new_parent1 == "" && new_parent2 == "")
                            {
                                if (Ugo.ParentHandle != "") ugo_master = FindRadioMaster(Ugo.ParentHandle);
                                else if (Ugo.ParentHandle2 != "") ugo_master = FindRadioMaster(Ugo.ParentHandle2);
                            }
                            else if (new_parent1 == "")
                                ugo_master = FindRadioMaster(new_parent2);
                            else
                                ugo_master = FindRadioMaster(new_parent1);
                        }
                        else if(rchannel == "repeater")
                        {
                            if (new_parent1 == "" && new_parent2 == "")
                            {
                                if (Ugo.ParentHandle != "") ugo_master = FindRadioMaster(Ugo.ParentHandle);
                                else if (Ugo.ParentHandle2 != "") ugo_master = FindRadioMaster(Ugo.ParentHandle2);
                            }
                            else if (new_parent1 == "")
                                ugo_master = FindRadioMaster(new_parent2);
                            else
                                ugo_master = FindRadioMaster(new_parent1);
                        }
                        else
                        {
                            ugo_master = Ugo;
                            
                            ugo_master_parent = ParentUgo;
                        }
                        // For slaves and repeaters, the path parent is the parent record of the
                        // master that was found.
                        if(ugo_master != null && ugo_master_parent == null)
                        {
                            ugo_master_parent = Globals.UgoList.Find(item => item.Handle == ugo_master.ParentHandle);
                        }
                        // path_ugo is the parent's Path plus its PositNumber: Path "1.2" with
                        // PositNumber "5" gives "1.2.5", and an empty Path gives just "5". ugoname
                        // is the first non-empty GetUgoLinesByType result for the master, tried
                        // over the parent's ';'-separated master_types in list order.
                        string path_ugo = "";
                        string ugoname = "";
                        if (ugo_master_parent != null)
                        {
                            var posit_number = ugo_master_parent.PositNumber;
                            path_ugo = ugo_master_parent.Path;
                            if (path_ugo != "") path_ugo = path_ugo + "." + posit_number;
                            else path_ugo = posit_number;
                            var allowed_ugos = ugo_master_parent.master_types.Split(';');
                            foreach (var types in allowed_ugos)
                            {
                                string lineType = GetUgoLinesByType(ugo_master.Handle, types);
                                if (lineType != "")
                                {
                                    ugoname = lineType;
                                    break;
                                }
                            }
                        }
                        
                        
                        if (rchannel == "slave")
                        {
                            // old_radio_handle keeps the path parent found before any detach and
                            // is passed to every cascade call in this branch.
                            string old_radio_handle = "";
                            if (ugo_master_parent != null) old_radio_handle = ugo_master_parent.Handle;
                            // Each stored parent that differs from its new slot is detached.
                            // UgoRemoveRadioSlave clears the matching ParentHandle or
                            // ParentHandle2 on this same record, so the tests below see the state
                            // after the detach.
                            if (clear_handle)
                            {
                                if(Ugo.ParentHandle != new_parent1)
                                    UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle);
                                if (Ugo.ParentHandle2 != new_parent2)
                                    UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle2);

                                // With both parents gone, the slave gets a new unique position
                                // number and a name built with no path and no line name.
                                if (Ugo.ParentHandle == "" && Ugo.ParentHandle2 == "")
                                {
                                    Ugo.ParentHandle = "";
                                    var pnumber_new = UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType);
                                    Ugo.PositNumber = pnumber_new;
                                    Ugo.PositName = UgoUtils.GetUgoName("", "",
                                        Ugo.PositType, Ugo.Acronym, pnumber_new, Ugo.address_count, Ugo.self_number);
                                }
                                else
                                {
                                    // One parent remains. The slave is renumbered, and the master,
                                    // path and line name are recomputed from the surviving parent
                                    // so the cascade call after this block uses them.
                                    var pnumber_new = UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType);
                                    Ugo.PositNumber = pnumber_new;
                                    // Only the second parent survives, so its path and line name
                                    // go into the new name.
                                    if (Ugo.ParentHandle == "")
                                    {
                                        ugo_master = FindRadioMaster(Ugo.ParentHandle2);
                                        if (ugo_master != null)
                                            ugo_master_parent = Globals.UgoList.Find(item => item.Handle == ugo_master.ParentHandle);
                                        if (ugo_master_parent != null)
                                        {
                                            var posit_number = ugo_master_parent.PositNumber;
                                            path_ugo = ugo_master_parent.Path;
                                            if (path_ugo != "") path_ugo = path_ugo + "." + posit_number;
                                            else path_ugo = posit_number;
                                            var allowed_ugos = ugo_master_parent.master_types.Split(';');
                                            foreach (var types in allowed_ugos)
                                            {
                                                string lineType = GetUgoLinesByType(ugo_master.Handle, types);
                                                if (lineType != "")
                                                {
                                                    ugoname = lineType;
                                                    break;
                                                }
                                            }
                                        }
                                        Ugo.ParentHandle = "";
                                        Ugo.PositName = UgoUtils.GetUgoName(path_ugo, ugoname,
                                            Ugo.PositType, Ugo.Acronym, pnumber_new, Ugo.address_count, Ugo.self_number);
                                    }
                                    else
                                    {
                                        // Only the first parent survives. The path is recomputed
                                        // for the later cascade, the name is built without path or
                                        // line name, and the second slot is emptied.
                                        ugo_master = FindRadioMaster(Ugo.ParentHandle);
                                        if (ugo_master != null)
                                            ugo_master_parent = Globals.UgoList.Find(item => item.Handle == ugo_master.ParentHandle);
                                        if (ugo_master_parent != null)
                                        {
                                            var posit_number = ugo_master_parent.PositNumber;
                                            path_ugo = ugo_master_parent.Path;
                                            if (path_ugo != "") path_ugo = path_ugo + "." + posit_number;
                                            else path_ugo = posit_number;
                                            var allowed_ugos = ugo_master_parent.master_types.Split(';');
                                            foreach (var types in allowed_ugos)
                                            {
                                                string lineType = GetUgoLinesByType(ugo_master.Handle, types);
                                                if (lineType != "")
                                                {
                                                    ugoname = lineType;
                                                    break;
                                                }
                                            }
                                        }
                                        Ugo.ParentHandle2 = "";
                                        Ugo.PositName = UgoUtils.GetUgoName("", "",
                                            Ugo.PositType, Ugo.Acronym, pnumber_new, Ugo.address_count, Ugo.self_number);
                                    }
                                }


                                // The slave's own record is queued for the write at the end of the
                                // method, and then the cascade renames from the master.
                                Ugo.IsChanged = true;
                                ChangedUgoRecords.Add(Ugo);
                                if(ugo_master != null)
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                            }
                            else
                            {
                                // No slot became empty here, so any changed new parent is a
                                // non-empty handle: an empty new slot with a stored parent would
                                // have set clear_handle. Stored parents that differ are detached
                                // before the new ones are added.
                                if ((Ugo.ParentHandle != new_parent1 && Ugo.ParentHandle != "") ||
                                    (Ugo.ParentHandle2 != (new_parent2) && Ugo.ParentHandle2 != ""))
                                {
                                    if (Ugo.ParentHandle != new_parent1)
                                        UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle);
                                    if (Ugo.ParentHandle2 != new_parent2 && Ugo.ParentHandle2 != "")
                                        UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle2);
                                    if(ugo_master != null)
                                        UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                                }

                                // This test is false only when both new parents equal the slave's
                                // own handle, so a slave that names itself in both slots is not
                                // added to itself.
                                if (new_parent1 != ugo.Key || new_parent2 != ugo.Key)
                                {
                                    
                                    // Only parents that changed receive this slave in their
                                    // RadioSlave list. UgoAddRadioSlave edits only the parent's
                                    // list, not Ugo.ParentHandle, and leaves a list that already
                                    // holds the handle as it is.
                                    if(Ugo.ParentHandle != new_parent1)
                                        UgoAddRadioSlave(new_parent1, ugo.Key);
                                    if(Ugo.ParentHandle2 != new_parent2)
                                        UgoAddRadioSlave(new_parent2, ugo.Key);
                                }
                                // With no master found, the cascade runs from the new parent
                                // itself with that parent's own parent handle. It also runs from
                                // the second parent's record when one was given.
                                if(ugo_master != null)
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                                else if(ParentUgo != null) 
                                {
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ParentUgo.Handle, ParentUgo.ParentHandle);
                                    if (new_parent2 != "")
                                    {
                                        var ugo_slave = Globals.UgoList.Find(item => item.Handle == new_parent2);
                                        if (ugo_slave != null)
                                        {
                                            UgoRadioUpdateCascade(path_ugo, ugoname, ugo_slave.Handle, ugo_slave.ParentHandle);
                                        }
                                    }
                                }
                            }
                        }
                        else if(rchannel == "repeater")
                        {
                            // old_radio_handle again holds the path parent found before detaching
                            // and is reused by each cascade call in this branch.
                            string old_radio_handle = "";
                            if (ugo_master_parent != null) old_radio_handle = ugo_master_parent.Handle;
                            // A repeater losing a parent is detached from the stored first parent
                            // if that one changed, otherwise from the second. It is then reset by
                            // a cascade from itself with empty path and name, before its master is
                            // refreshed.
                            if (clear_handle)
                            {
                                if (Ugo.ParentHandle != new_parent1) UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle);
                                else UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle2);
                                UgoRadioUpdateCascade("", "", Ugo.Handle);
                                if(ugo_master != null)
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                            }
                            else
                            {
                                // As for slaves, stored parents that differ are detached first,
                                // and the master is refreshed after the detach.
                                if ((Ugo.ParentHandle != new_parent1 && Ugo.ParentHandle != "") ||
                                    (Ugo.ParentHandle2 != new_parent2 && Ugo.ParentHandle2 != ""))
                                {
                                    if (Ugo.ParentHandle != new_parent1) UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle);
                                    else UgoRemoveRadioSlave(ugo.Key, Ugo.ParentHandle2);
                                    if (ugo_master!=null)
                                        UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                                }

                                
                                // Before each link, CheckRepeater checks that the repeater chain
                                // through the new parent stays within 8 repeaters. If the check
                                // fails, the link is not added and only an error message box is
                                // shown.
                                if (new_parent1 != ugo.Key && Ugo.ParentHandle != new_parent1)
                                    if (CheckRepeater(new_parent1, ugo.Key))
                                        UgoAddRadioSlave(new_parent1, ugo.Key);
                                    else
                                        MessageBox.Show("Превышено количество ретрансляторов в одном канале. Устройства будут отключены.", "Сообщение",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                if (new_parent2 != ugo.Key && Ugo.ParentHandle2 != new_parent2)
                                    if (CheckRepeater(new_parent2, ugo.Key))
                                        UgoAddRadioSlave(new_parent2, ugo.Key);
                                    else
                                        MessageBox.Show("Превышено количество ретрансляторов в одном канале. Устройства будут отключены.", "Сообщение",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // Renaming starts from the master when one was found; otherwise it
                                // runs from the new parent record and that record's parent handle.
                                if(ugo_master != null)
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, old_radio_handle);
                                else if (ParentUgo != null)
                                    UgoRadioUpdateCascade(path_ugo, ugoname, ParentUgo.Handle, ParentUgo.ParentHandle);
                            }
                        }
                        else if (rchannel == "master")
                        {
                            // A master always cascades from itself, since ugo_master is the record
                            // itself here. With a parent record it passes that parent's path, line
                            // name and handle; otherwise it passes empty values and no parent
                            // handle.
                            if (ugo_master_parent != null)
                            {
                                UgoRadioUpdateCascade(path_ugo, ugoname, ugo_master.Handle, ugo_master_parent.Handle);
                            }
                            else
                            {
                                UgoRadioUpdateCascade("", "", ugo_master.Handle);
                            }
                        }
                    }
                    
                }
            }
            // The records queued in this method are written in one transaction on the active
            // drawing. The document is locked for the write, and nothing is stored unless Commit
            // runs.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (Transaction tr = (doc.Database).TransactionManager.StartTransaction())
            {
                BaseUtils.UpdateDwg(tr, null, ChangedUgoRecords);
                tr.Commit();
            }
        }

        /// <summary>
        /// Detaches the Ugo record SlaveUgoHandle from one parent. With OldHandle empty, the first
        /// parent slot is cleared. Otherwise only the slot whose stored XML handle equals OldHandle
        /// is cleared; if neither slot matches, none is cleared, but OldHandle's record still drops
        /// the slave from its list. The slave record must exist in Globals.UgoList.
        /// </summary>
        public static void UgoRemoveRadioSlave(string SlaveUgoHandle, string OldHandle = "")
        {
            var ChangedUgoRecords = new List<UgoRecord>();
            var Ugo = Globals.UgoList.Find(item => item.Handle == SlaveUgoHandle);
            var xml = new XmlDocument();
            xml.LoadXml(Ugo.XmlContent);
            var root = xml.DocumentElement;
            // By default, the parent is the record named in the XML parent_handle attribute.
            var ParentUgo = Globals.UgoList.Find(item => item.Handle == XmlUtils.GetAttributValue(root, "parent_handle", ""));
            if(OldHandle != "")
            {
                ParentUgo = Globals.UgoList.Find(item => item.Handle == OldHandle);
                var parent1 = XmlUtils.GetAttributValue(root, "parent_handle", "");
                var parent2 = XmlUtils.GetAttributValue(root, "parent_handle_2", "");
                // If OldHandle has no record, the parent falls back to the record named by the
                // matching field on Ugo.
                if(OldHandle == parent1)
                {
                    if (ParentUgo == null)
                        ParentUgo = Globals.UgoList.Find(item => item.Handle == Ugo.ParentHandle);
                    XmlUtils.SetAttributValue(root, "parent_handle", "");
                    Ugo.ParentHandle = "";

                }
                else if(OldHandle == parent2)
                {
                    if (ParentUgo == null)
                        ParentUgo = Globals.UgoList.Find(item => item.Handle == Ugo.ParentHandle2);
                    XmlUtils.SetAttributValue(root, "parent_handle_2", "");
                    Ugo.ParentHandle2 = "";
                }
            }
            else
            {
                if (ParentUgo == null) 
                    ParentUgo = Globals.UgoList.Find(item => item.Handle == Ugo.ParentHandle);
                XmlUtils.SetAttributValue(root, "parent_handle", "");
                Ugo.ParentHandle = "";
            }
                
            // A slave or repeater that lost a parent gets a new unique position and a name with no
            // path; a master keeps its number and name.
            var master_link = XmlUtils.GetAttributValue(root, "radiochannel", "");
            if(master_link == "slave" || master_link == "repeater")
            {
                var p_number = UgoUtils.GetUniquePosition(Ugo.Acronym, Ugo.PositType);
                Ugo.PositNumber = p_number;
                Ugo.PositName = UgoUtils.GetUgoName("", "",
                                        Ugo.PositType, Ugo.Acronym, p_number, Ugo.address_count, Ugo.self_number);
            }
                
            // The slave's edited XML is stored on the record before the parent's list is edited,
            // and both records go into the same write.
            Ugo.XmlContent = root.OuterXml;
            Ugo.IsChanged = true;
            if (ParentUgo != null)
            {
                var xml_parent = new XmlDocument();
                xml_parent.LoadXml(ParentUgo.XmlContent);
                var root_parent = xml_parent.DocumentElement;
                var list_slaves = XmlUtils.GetAttributValue(root_parent, "RadioSlave", "");
                var radiochannel = XmlUtils.GetAttributValue(root_parent, "radiochannel", "");
                // Entries equal to the handle are removed, so "A;B;C" without B becomes
                // "A;C". A list that ends up as ";" is stored as empty.
                list_slaves = RemoveListEntry(list_slaves, SlaveUgoHandle);
                list_slaves = list_slaves.Replace(";;", ";");
                if(list_slaves == ";")
                    list_slaves = "";
                XmlUtils.SetAttributValue(root_parent, "RadioSlave", list_slaves);
                ParentUgo.XmlContent = root_parent.OuterXml;
                ParentUgo.IsChanged = true;
                ChangedUgoRecords.Add(ParentUgo);
            }
            ChangedUgoRecords.Add(Ugo);

            // A record that has its own RadioSlave list also releases its children. A plain slave
            // child loses its ParentHandle and is renumbered. A repeater or master child loses its
            // ParentHandle, and a cascade with empty path and name runs from the detached record.
            var master_slave = XmlUtils.GetAttributValue(root, "RadioSlave", "");
            master_slave = master_slave.Replace(";;", ";");
            var slaves = master_slave.Split(';');
            for (int i = 0; i < slaves.Length; i++)
            {
                var Ugo_Slave = slaves[i];
                if(Ugo_Slave != "")
                {
                    var ugo_S = Globals.UgoList.Find(item => item.Handle == Ugo_Slave);
                    if (ugo_S != null)
                    {
                        var xml_slave = new XmlDocument();
                        xml_slave.LoadXml(ugo_S.XmlContent);
                        var root_slave = xml_slave.DocumentElement;
                        var rchannel = XmlUtils.GetAttributValue(root_slave, "radiochannel", "");
                        if(rchannel == "slave")
                        {
                            ugo_S.ParentHandle = "";
                            var p_number = UgoUtils.GetUniquePosition(ugo_S.Acronym, ugo_S.PositType);
                            ugo_S.PositNumber = p_number;
                            ugo_S.PositName = UgoUtils.GetUgoName("", "", ugo_S.PositType, ugo_S.Acronym, p_number, ugo_S.address_count, ugo_S.self_number);
                            ugo_S.IsChanged = true;
                        }
                        else if(rchannel == "repeater" || rchannel == "master")
                        {
                            ugo_S.ParentHandle = "";
                            UgoRadioUpdateCascade("", "", Ugo.Handle);
                        }
                        ChangedUgoRecords.Add(ugo_S);
                    }
                }
            }
            // The slave, its old parent and any released children are written together in one
            // transaction on the locked active document.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (Transaction tr = (doc.Database).TransactionManager.StartTransaction())
            {
                BaseUtils.UpdateDwg(tr, null, ChangedUgoRecords);
                tr.Commit();
            }

        }

        /// <summary>
        /// Resets each child in root's RadioSlave attribute by running the cascade from it with
        /// empty path and name. Empty entries, such as the one before a leading ';', and handles
        /// without a record are skipped.
        /// </summary>
        public static void AllUgoRemoveRadioMaster(XmlNode root)
        {
            var ChangedUgoRecords = new List<UgoRecord>();
            var master_slave = XmlUtils.GetAttributValue(root, "RadioSlave", "");
            var slaves = master_slave.Split(';');
            for (int i = 0; i < slaves.Length; i++)
            {
                var Ugo_Slave = slaves[i];
                if (Ugo_Slave != "")
                {
                    var ugo_S = Globals.UgoList.Find(item => item.Handle == Ugo_Slave);
                    if (ugo_S != null)
                    {
                        UgoRadioUpdateCascade("", "", ugo_S.Handle);
                    }
                }
            }
            if (ChangedUgoRecords.Count > 0)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                using (Transaction tr = (doc.Database).TransactionManager.StartTransaction())
                {
                    BaseUtils.UpdateDwg(tr, null, ChangedUgoRecords);
                    tr.Commit();
                }
            }

        }

        /// <summary>
        /// Resets the single record ugo_Handle with a cascade using empty path and name. An empty
        /// handle does nothing.
        /// </summary>
        public static void UgoRemoveRadioMaster(XmlNode root, string ugo_Handle)
        {
            if( ugo_Handle != "")
            {
                var slave_Handle = ugo_Handle;

                var Ugo_Slave = Globals.UgoList.Find(item => item.Handle == slave_Handle);
                UgoRadioUpdateCascade("", "", Ugo_Slave.Handle);
            }
            
        }

        /// <summary>
        /// Adds UgoHandle to the RadioSlave list of record ParentHandle, which must exist, and
        /// writes that record only when the list changed. Example: "A;B" plus "C" gives "A;B;C",
        /// while adding "B" leaves "A;B" with no write.
        /// </summary>
        public static void UgoAddRadioSlave(string ParentHandle, string UgoHandle)
        {
            var ChangedUgoRecords = new List<UgoRecord>();
            var Ugo = Globals.UgoList.Find(item => item.Handle == ParentHandle);
            var xml = new XmlDocument();
            xml.LoadXml(Ugo.XmlContent);
            var root = xml.DocumentElement;
            var list_slaves = XmlUtils.GetAttributValue(root, "RadioSlave", "");
            list_slaves = list_slaves.Replace(";;", ";");
            // Duplicates are detected by exact entry, so a handle already in the list is not
            // appended again. Appending always adds a leading separator, so "" becomes ";H".
            if (!list_slaves.Split(';').Contains(UgoHandle))
            {
                list_slaves = list_slaves + ";" + UgoHandle;
                XmlUtils.SetAttributValue(root, "RadioSlave", list_slaves);
                Ugo.XmlContent = root.OuterXml;
                Ugo.IsChanged = true;
                ChangedUgoRecords.Add(Ugo);
            }
            if (ChangedUgoRecords.Count > 0)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                using (Transaction tr = (doc.Database).TransactionManager.StartTransaction())
                {
                    BaseUtils.UpdateDwg(tr, null, ChangedUgoRecords);
                    tr.Commit();
                }
            }
        }
        public static void UgoAddRadioMaster()
        {

        }

        /// <summary>
        /// Counts the records reachable downward from handle through RadioSlave lists and adds each
        /// one whose IsFixed is "1" to FixedUgos. AllHandles keeps a record from being counted
        /// twice and ends cycles. Recursive calls start at count 0, so each returns its own subtree
        /// size. Example: master M with slaves A and B, where A is a repeater holding C, gives 1 +
        /// 2 + 1 = 4.
        /// </summary>
        static public int FindFixedNumberRadio(string handle, ref List<UgoRecord> FixedUgos,
            ref List<string> AllHandles, int count = 0)
        {
            var Ugo = Globals.UgoList.Find(item => item.Handle == handle);
            if (Ugo == null)
                return count;
            var xml = new XmlDocument();
            xml.LoadXml(Ugo.XmlContent);
            var rchannel = XmlUtils.GetAttributValue(xml.DocumentElement, "radiochannel", "");
            // A missing or already seen record adds nothing, and the caller's count comes back
            // unchanged.
            if (FixedUgos.Contains(Ugo) || AllHandles.Contains(handle))
                return count;
            count++;
            AllHandles.Add(handle);
            // Slaves are leaves. Every other role, including repeaters and "", walks its
            // RadioSlave list and skips entries that are "" or " ".
            if (rchannel == "slave")
            {
                
                if (Ugo.IsFixed == "1")
                    FixedUgos.Add(Ugo);
            }
            else
            {
                if (Ugo.IsFixed == "1")
                    FixedUgos.Add(Ugo);
                var list_slaves = XmlUtils.GetAttributValue(xml.DocumentElement, "RadioSlave", "");
                var slaves = list_slaves.Split(';');
                foreach (var Ugo_Slave in slaves)
                {
                    if (Ugo_Slave != "" && Ugo_Slave != " ")
                        count += FindFixedNumberRadio(Ugo_Slave, ref FixedUgos, ref AllHandles);
                }
            }
            return count;
        }

        /// <summary>
        /// Returns false when hanging repeater handle_repeater under handle_parent would make a
        /// chain of more than 8 repeaters. The chain length is count_up, the repeaters above, plus
        /// count_down, the deepest repeater path below, counting the new repeater itself.
        /// </summary>
        static public bool CheckRepeater(string handle_parent, string handle_repeater)
        {
            bool result = true;
            bool IsNotFinish = true;
            string handle = handle_parent;
            int count_up = 0;
            int count_down = 0;
            var add_repeater = new Dictionary<string, int>();
            var visited_repeaters = new HashSet<string> { handle_repeater };
            var count_down_list = new List<int>();
            // This walks up parent_handle links while the symbols are repeaters, so count_up is
            // the number of repeaters above the new one. It stops at a missing symbol, a
            // non-repeater or an empty parent.
            // Past 8 repeaters the answer is already false, so a parent cycle cannot loop forever.
            while(IsNotFinish && count_up <= 8)
            {
                var Ugo = Globals.UgoList.Find(item => item.Handle == handle);
                if (Ugo != null)
                {
                    var xml = new XmlDocument();
                    xml.LoadXml(Ugo.XmlContent);
                    var rchannel_parent = XmlUtils.GetAttributValue(xml.DocumentElement, "radiochannel", "");
                    if(rchannel_parent != "repeater")
                    {
                        IsNotFinish = false;
                    }
                    else
                    {
                        count_up++;
                        var parent_handle_try = XmlUtils.GetAttributValue(xml.DocumentElement, "parent_handle", "");
                        if(parent_handle_try != "")
                        {
                            handle = parent_handle_try;
                        }
                        else
                            IsNotFinish = false;
                    }
                }
                else
                    IsNotFinish = false;
            }
            // A breadth-first walk runs down from the new repeater. add_repeater maps each pending
            // repeater to its depth, starting at 1, and a repeater child is queued at depth+1 only
            // the first time it is seen. visited_repeaters already holds the new repeater, so a
            // loop back to it stops.
            IsNotFinish = true;
            add_repeater.Add(handle_repeater, 1);
            while (IsNotFinish)
            {
                if (add_repeater.Keys.Count == 0)
                    break;
                var down_handle_repeater = add_repeater.Keys.First();
                var count = add_repeater[down_handle_repeater];
                add_repeater.Remove(down_handle_repeater);
                var Ugo = Globals.UgoList.Find(item => item.Handle == down_handle_repeater);
                if (Ugo != null)
                {
                    var xml = new XmlDocument();
                    xml.LoadXml(Ugo.XmlContent);
                    var rchannel_repeater = XmlUtils.GetAttributValue(xml.DocumentElement, "radiochannel", "");
                    if (rchannel_repeater == "repeater")
                    {
                        var slaves_rep = XmlUtils.GetAttributValue(xml.DocumentElement, "RadioSlave", "");
                        bool is_end = false;
                        var rep_slaves = slaves_rep.Split(';');
                        foreach (var Ugo_Slave in rep_slaves)
                        {
                            if (Ugo_Slave != "")
                            {
                                var ugo_S = Globals.UgoList.Find(item => item.Handle == Ugo_Slave);
                                if (ugo_S != null)
                                {
                                    var xml_slave = new XmlDocument();
                                    xml_slave.LoadXml(ugo_S.XmlContent);
                                    var root_slave = xml_slave.DocumentElement;
                                    var rchannel = XmlUtils.GetAttributValue(root_slave, "radiochannel", "");
                                    if (rchannel == "repeater")
                                    {
                                        is_end = true;
                                        if (visited_repeaters.Add(Ugo_Slave))
                                            add_repeater.Add(Ugo_Slave, count + 1);
                                        
                                    }
                                }
                            }
                        }
                        // A repeater with no repeater children ends a path, so its depth is
                        // recorded. If the new record is not itself a repeater, nothing is
                        // recorded and count_down stays 0.
                        if(!is_end)
                        {
                            count_down_list.Add(count);
                        }
                    }
                }
            }
            foreach (var item in count_down_list)
            {
                if (item > count_down) count_down = item;
            }
            // Example: 3 repeaters above, and a new repeater with one repeater child that has none
            // below, give count_up 3 and depths 1 and 2, so 3 + 2 = 5 passes. With 7 above and the
            // same below, the sum is 9 and the check fails.
            if((count_up + count_down) > 8)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Climbs parent_handle links from handle and returns the first record whose radiochannel
        /// is "master"; this can be the start record. It returns null for a missing record, an
        /// empty parent, or a record naming itself as parent, a check made before the master test.
        /// It also returns null once the step counter i reaches the record count, which ends longer
        /// cycles.
        /// </summary>
        static public UgoRecord FindRadioMaster(string handle, int i = 0)
        {
            var Ugo = Globals.UgoList.Find(item => item.Handle == handle);
            if (Ugo == null)
                return null;
            var xml = new XmlDocument();
            xml.LoadXml(Ugo.XmlContent);
            var rchannel = XmlUtils.GetAttributValue(xml.DocumentElement, "radiochannel", "");
            // The parent is read from the stored XML attribute, not from the ParentHandle field,
            // so the walk follows the last saved XmlContent.
            var parentHandle = XmlUtils.GetAttributValue(xml.DocumentElement, "parent_handle", "");
            if(parentHandle == Ugo.Handle)
            {
                return null;
            }
            xml = null;
            if (rchannel == "master")
                return Ugo;
            else if (parentHandle != "" && i < Globals.UgoList.Count)
                return FindRadioMaster(parentHandle, i + 1);
            else
                return null;
        }
    }
}
