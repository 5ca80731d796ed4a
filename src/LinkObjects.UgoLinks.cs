/*
 * Updates the in-memory device records and break records when a communication line attached to
 * them is renamed, connected or removed. EditBreakLink rewrites the joined line names on one break
 * record. EditUgoLink and EditUgoLinkNEW follow the same path: find the device by drawing ID and
 * position, read its XML attributes, and decide whether it should be numbered under a parent
 * device, asking the user in one case. They then take a number through the caller's BusyNumbers
 * list, rebuild the path and name, and finish with UpdateCascadeUgoAndLines. ClearUgoLink either
 * detaches a device and gives it a standalone position, or finds its parent again from another
 * main line and renumbers from that parent. All shared state lives in Globals.UgoList,
 * Globals.BreakList and Globals.LineList, and every change is marked with IsChanged.
 */
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace TelroVex
{
    static partial class LinkObjects
    {

        /// <summary>
        /// Renames one line inside the LineNames of the first break record whose position and
        /// drawing ID both match. IsChanged is set only when the resulting string really differs.
        /// If no record matches, nothing happens.
        /// </summary>
        public static void EditBreakLink(string DwgID, Point3d Position, string old_line_name, string new_line_name)
        {
            // When both names are main lines, their numbers are extracted with the same second
            // argument. A rename that changes that number is ignored entirely, and the break
            // record is left as it was.
            if (LineUtils.IsLineFromMain(old_line_name) && LineUtils.IsLineFromMain(new_line_name))
            {
                string old_line_number = LineUtils.GetLineNumberFromName(old_line_name, "1");
                string new_line_number = LineUtils.GetLineNumberFromName(new_line_name, "1");
                if (old_line_number != new_line_number)
                {
                    return;
                }
            }
            // List.Find returns the first match or null, so a break at a position that is not
            // recorded is silently skipped.
            BreakRecord bc = Globals.BreakList.Find(Item => Item.Position == Position && Item.DwgID == DwgID);
            if (bc != null)
            {
                string lsNames = bc.LineNames;
                // An empty old name skips the replacement, so lsNames still equals LineNames and
                // the record is not flagged.
                if (old_line_name.Length > 0)
                {
                    // Only whole entries of the joined names that equal the old name are replaced.
                    lsNames = ReplaceLineName(lsNames, old_line_name, new_line_name);
                }
                // Comparing before assigning keeps IsChanged untouched when the old name was not
                // present in the list.
                if (bc.LineNames != lsNames)
                {
                    bc.LineNames = lsNames;
                    bc.IsChanged = true;
                }
            }
        }
        /// <summary>
        /// The device is found by position and drawing ID, and its XML decides whether it is
        /// numbered under ParentHandle. BusyNumbers is shared with the caller across calls and
        /// collects each numbered device. A non-empty PositionName replaces numbering with that
        /// exact value. The method returns before touching ports or running the cascade when the
        /// device has its own main-line link elsewhere, or when the user declines the numbering
        /// prompt.
        /// </summary>
        public static void EditUgoLink(string DwgID, Point3d UgoPosition, string line_type, string old_line_name, string new_line_name, string MainPath, string ParentHandle, ref List<UgoRecord> BusyNumbers, bool IsFull, string PositionName = "")
        {
            // If no device matches, the method does nothing at all, not even the cascade update.
            UgoRecord Ugo = Globals.UgoList.Find(Item => Item.Position == UgoPosition && Item.DwgID == DwgID);
            XmlDocument docxml;
            string acronym;
            if (Ugo != null)
            {
                docxml = new XmlDocument();
                // The document parsed here from XmlContent is the one handed to
                // UpdateCascadeUgoAndLines at the end.
                docxml.LoadXml(Ugo.XmlContent);
                XmlNode root = docxml.DocumentElement;
                //Тип изделия
                string position_type = XmlUtils.GetAttributValue(root, "position_type", "");
                //Акроним изделия
                acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                //Номер изделия на схеме
                string position_number = XmlUtils.GetAttributValue(root, "position_number", "");
                //Количество адресов, занимаемое устройством
                string address_count = XmlUtils.GetAttributValue(root, "address_count", "");
                //Является ли устройство мастер-устройством?
                string master_types = BaseUtils.Find_Master_Types(root);
                // An is_fixed value of "1" makes a non-simple device keep its XML position_number
                // instead of a newly found free number.
                string is_fixed = XmlUtils.GetAttributValue(root, "is_fixed", "");
                // RadioSlave holds ';'-joined handles of slave devices that are renamed after this
                // device with consecutive numbers.
                string radio_slaves = XmlUtils.GetAttributValue(root, "RadioSlave", "");

                // A missing address count defaults to 1 so int.Parse has a value. Any other
                // non-numeric text still throws a FormatException here.
                if (address_count == "" || address_count == null) address_count = "1";

                int addr_count = int.Parse(address_count);
                int found_new_number = 0;
                int next_number = 0;

                // A master device for this line type skips the whole numbering decision and the
                // naming block. It still gets its port set, an optional interface_485 name
                // refresh, and the cascade.
                bool is_ugo_master = XmlUtils.IsMasterType(master_types, line_type);
                // The method goes on past the check below only if empty_branch or force_link is
                // still true. empty_branch means the device may take numbering under the new
                // parent, and force_link makes it take that numbering even when it already has a
                // parent.
                bool empty_branch = true;
                bool force_link = false;

                // Stays null when ParentHandle is empty or unknown. In that case both flags keep
                // their defaults and the device proceeds to numbering.
                UgoRecord ParentUgo = Globals.UgoList.Find(Item => Item.Handle == ParentHandle);
                // Lowercases the parent's whole XML text and looks for that tag attribute. The
                // result only feeds the flag passed to FindFreeUgoNumber.
                bool is_sirius = ParentUgo != null && ParentUgo.XmlContent.ToLower().Contains("tag=\"сириус\"");
                // Each XPath here starts with //, so it searches the whole device document and not
                // only below ports. old_port and new_port match only a port whose line_name equals
                // the name exactly, not one entry of a ';'-joined list.
                XmlNode ports = root.SelectSingleNode("//ports");
                XmlNode old_port = ports.SelectSingleNode("//port[@line_name='" + old_line_name + "']");
                XmlNode new_port = ports.SelectSingleNode("//port[@line_name='" + new_line_name + "']");
                int port_count = 0;
                // Counts ports whose supported_types contains line_type as a substring. The count
                // is only used in the condition below.
                foreach (XmlNode port in ports.SelectNodes("//port"))
                {
                    if (XmlUtils.GetAttributValue(port, "supported_types", "").Contains(line_type))
                    {
                        port_count++;
                    }
                }

                if (!is_ugo_master)
                {
                    // Because && binds tighter than ||, this reads: no parent yet, OR (same parent
                    // AND the old or new port is missing AND more than one port supports the
                    // type).
                    if (Ugo.ParentHandle == "" || Ugo.ParentHandle == ParentHandle && (old_port == null || new_port == null) && port_count > 1)
                    {
                        if (ParentUgo != null)
                        {
                            // Only ports that list line_type exactly, after splitting on ';', are
                            // examined. The loop stops at the first port that proves a main-line
                            // link.
                            XmlNodeList port_nodes = root.SelectNodes("//port");
                            foreach (XmlNode port_node in port_nodes)
                            {
                                if (!empty_branch) break;
                                string[] types = XmlUtils.GetAttributValue(port_node, "supported_types", "").Split(';');
                                foreach (string lt in types)
                                {
                                    if (lt == line_type)
                                    {
                                        string port_line = XmlUtils.GetAttributValue(port_node, "line_name", "");
                                        if (port_line != "")
                                        {
                                            // A single main-line name sets force_link as well. A
                                            // main line found inside a ';'-joined list only clears
                                            // empty_branch, which leads to the early return below.
                                            if (port_line.IndexOf(";") < 0)
                                            {
                                                if (LineUtils.IsLineFromMain(port_line))
                                                {
                                                    empty_branch = false;
                                                    force_link = true;
                                                }
                                            }
                                            else
                                            {
                                                foreach (string port_line_name in port_line.Split(';'))
                                                {
                                                    if (LineUtils.IsLineFromMain(port_line_name))
                                                    {
                                                        empty_branch = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // A device of the simple position type is never treated as an empty
                            // branch here, so without a main-line link it returns early.
                            if (empty_branch)
                            {
                                empty_branch = position_type != Globals.SimplePositionType;
                            }

                            // force_link is always false at this point, because it is only set
                            // together with clearing empty_branch. So answering No in the prompt
                            // below ends the method.
                            if (empty_branch)
                            {
                                bool need_Ask = true;
                                bool new_ugo = true;
                                // new_ugo stays true only if no port lists line_type exactly. Only
                                // such a device triggers the question to the user.
                                foreach (XmlNode port_node in port_nodes)
                                {
                                    if (!need_Ask) break;
                                    string[] types = XmlUtils.GetAttributValue(port_node, "supported_types", "").Split(';');
                                    foreach (string lt in types)
                                    {
                                        if (!need_Ask) break;
                                        if (lt == line_type)
                                        {
                                            new_ugo = false;
                                            need_Ask = false;
                                        }
                                    }
                                }
                                if (empty_branch && new_ugo)
                                {
                                    DialogResult rs;
                                    rs = MessageBox.Show("На линию связи " + new_line_name + " подключено новое устройство: " + Ugo.PositName + ".\nВыполнить иерархическую нумерацию устройства?", "TelroVex - Подключение устройства", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                    // Yes keeps numbering enabled. No turns empty_branch off, and
                                    // the method then returns without touching ports.
                                    empty_branch = (rs == DialogResult.Yes);
                                }
                            }
                        }
                    }
                    else if (ParentUgo != null && Ugo.ParentHandle != ParentHandle)
                    {
                        // For a device already under a different parent, an unassigned port that
                        // supports the type forces re-linking. A port already on a main line
                        // blocks it. The first of these met in document order decides.
                        foreach (XmlNode port_node in root.SelectNodes("//port"))
                        {
                            // The non-short-circuit | evaluates both flags. The loop exits as soon
                            // as either condition is reached.
                            if (!empty_branch | force_link) break;
                            string supported_types = XmlUtils.GetAttributValue(port_node, "supported_types", "");
                            string port_line = XmlUtils.GetAttributValue(port_node, "line_name", "");
                            if (port_line == "")
                            {
                                if (supported_types.Contains(line_type))
                                {
                                    force_link = true;
                                }
                            }
                            else if (LineUtils.IsLineFromMain(port_line))
                            {
                                empty_branch = false;
                                break;
                            }
                        }
                        if (empty_branch)
                        {
                            empty_branch = position_type != Globals.SimplePositionType;
                        }
                    }
                }

                // Nothing has been modified before this return: no port, name or cascade update.
                if (!empty_branch && !force_link) return;

                // CanChangeUgo is evaluated before UgoSetPortByHandle puts new_line_name on the
                // port. Every GetUgoLinesByType call below runs after the port is set.
                bool update_position = CanChangeUgo(Ugo.Handle, line_type, new_line_name);
                bool set_port = UgoSetPortByHandle(Ugo.Handle, line_type, new_line_name);
                bool update_path = false;
                bool name_updated = false;

                if (!is_ugo_master & update_position)
                {
                    // Proceeds when the device has no parent, already belongs to this parent, or
                    // linking was forced.
                    if ((Ugo.ParentHandle == "" || Ugo.ParentHandle == ParentHandle) | force_link)
                    {
                        // An explicit position name is used as is. The name is built with an empty
                        // path and the record's own type, acronym and address count, and the
                        // parent fields are left unchanged on this path.
                        if (PositionName != "")
                        {
                            string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                            Ugo.PositName = UgoUtils.GetUgoName("", lines, Ugo.PositType, Ugo.Acronym, PositionName, Ugo.address_count.ToString(), Ugo.self_number);
                            Ugo.PositNumber = PositionName;
                            Ugo.IsChanged = true;
                        }
                        else if (Ugo.ParentHandle == "" | IsFull | force_link)
                        {
                            // The flag is true only for a parent with that tag, an interface_485
                            // line and a device type other than "addressv". For a simple-type
                            // device the found number is not used.
                            found_new_number = UtilsRenumber.FindFreeUgoNumber(BusyNumbers, Ugo.self_number, is_sirius && line_type == "interface_485" && Ugo.PositType != "addressv", addr_count);
                            if (position_type == Globals.SimplePositionType)
                            {
                                // A simple-type device always takes the number in its XML. An
                                // empty position_number makes int.Parse throw.
                                next_number = int.Parse(position_number);
                            }
                            else
                            {
                                next_number = found_new_number;
                                // Example: found_new_number 3, is_fixed "1", position_number "7"
                                // gives 7. With is_fixed absent, the result is 3.
                                if (is_fixed == "1" && position_number != "" && position_number != null)
                                {
                                    next_number = int.Parse(position_number);
                                }
                                // Added at most once per handle. The list holds this same record
                                // object, so the PositNumber set below is what it shows to later
                                // calls.
                                if (BusyNumbers.Find(Item => Item.Handle == Ugo.Handle) == null)
                                {
                                    BusyNumbers.Add(Ugo);
                                }
                            }
                            Ugo.ParentHandle = ParentHandle;
                            Ugo.ParentLine = line_type;
                            if (Ugo.PositNumber != next_number.ToString())
                            {
                                Ugo.PositNumber = next_number.ToString();
                            }
                            // The record is flagged even when the number did not change, because
                            // the parent fields were just rewritten.
                            Ugo.IsChanged = true;
                        }
                        // Simple-type devices carry no path. Every other device takes MainPath,
                        // and update_path is forced true even when the path was already equal.
                        if (position_type == Globals.SimplePositionType)
                        {
                            if (Ugo.Path != "")
                            {
                                Ugo.Path = "";
                                update_path = true;
                            }
                        }
                        else
                        {
                            Ugo.Path = MainPath;
                            update_path = true;
                        }
                        if (update_path)
                        {
                            UgoUpdatePath(Ugo.Handle);
                            Ugo.IsChanged = true;
                        }
                        // IsChanged is never reset in this method. A record flagged by an earlier
                        // call is therefore renamed here too.
                        if (Ugo.IsChanged)
                        {
                            string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                            // Unlike the PositionName branch, the name is built from the XML
                            // position_type, acronym and address_count together with MainPath.
                            Ugo.PositName = UgoUtils.GetUgoName(MainPath, lines, position_type, acronym, Ugo.PositNumber, address_count, Ugo.self_number);
                            // Slaves are numbered after the master: PositNumber "5" with
                            // RadioSlave "h1;h2" names h1 with 6 and h2 with 7. Handles without a
                            // record are skipped without using up a number. Only the slave names
                            // change, not their PositNumber.
                            if (radio_slaves.Split(';').Count() > 0 && radio_slaves != "" && radio_slaves != ";")
                            {
                                // This requires PositNumber to be an integer string. A non-numeric
                                // PositionName stored above would make int.Parse throw.
                                int slave_number = int.Parse(Ugo.PositNumber);
                                foreach (string slave_handle in radio_slaves.Split(';'))
                                {
                                    if (slave_handle != "")
                                    {
                                        UgoRecord slave = Globals.UgoList.Find(item => item.Handle == slave_handle);
                                        if (slave != null)
                                        {
                                            slave_number++;
                                            slave.PositName = UgoUtils.GetUgoName(MainPath, lines, slave.PositType, slave.Acronym, slave_number.ToString(), slave.address_count, slave.self_number);
                                            slave.IsChanged = true;
                                        }
                                    }
                                }
                            }
                        }
                        // Set whenever this branch was entered, even if nothing changed, which
                        // suppresses the interface_485 refresh below.
                        name_updated = true;
                    }
                }
                // For interface_485 lines whose device was not renamed above, for example a
                // master, the name is rebuilt from the current number and the updated port lines.
                if (!name_updated && line_type == "interface_485" && update_position)
                {
                    string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                    Ugo.PositName = UgoUtils.GetUgoName(MainPath, lines, position_type, acronym, Ugo.PositNumber, address_count, Ugo.self_number);
                    // As in the check above, only the empty and ";" checks actually filter here.
                    if (radio_slaves.Split(';').Count() > 0 && radio_slaves != "" && radio_slaves != ";")
                    {
                        int slave_number = int.Parse(Ugo.PositNumber);
                        foreach (string slave_handle in radio_slaves.Split(';'))
                        {
                            if (slave_handle != "")
                            {
                                UgoRecord slave = Globals.UgoList.Find(item => item.Handle == slave_handle);
                                if (slave != null)
                                {
                                    slave_number++;
                                    slave.PositName = UgoUtils.GetUgoName(MainPath, lines, slave.PositType, slave.Acronym, slave_number.ToString(), slave.address_count, slave.self_number);
                                    slave.IsChanged = true;
                                }
                            }
                        }
                    }
                }

                // Runs on every path that passed the early return, with the document parsed at the
                // start.
                UpdateCascadeUgoAndLines(docxml, Ugo.Handle, MainPath, line_type, old_line_name, new_line_name);
            }
        }
        /// <summary>
        /// Follows the same flow as EditUgoLink, with these differences: the first branch applies
        /// only to devices without a parent, and any main-line port sets both flags. Radio slaves
        /// are not renamed, and the interface_485 name refresh does not depend on CanChangeUgo.
        /// </summary>
        public static void EditUgoLinkNEW(string DwgID, Point3d UgoPosition, string line_type, string old_line_name, string new_line_name, string MainPath, string ParentHandle, ref List<UgoRecord> BusyNumbers, bool IsFull, string PositionName = "")
        {
            UgoRecord Ugo = Globals.UgoList.Find(Item => Item.Position == UgoPosition && Item.DwgID == DwgID);
            if (Ugo != null)
            {
                XmlDocument docxml = new XmlDocument();
                docxml.LoadXml(Ugo.XmlContent);
                XmlNode root = docxml.DocumentElement;
                string acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                string position_number = XmlUtils.GetAttributValue(root, "position_number", "");
                string address_count = XmlUtils.GetAttributValue(root, "address_count", "");
                string position_type = XmlUtils.GetAttributValue(root, "position_type", "");
                string master_types = BaseUtils.Find_Master_Types(root);
                string is_fixed = XmlUtils.GetAttributValue(root, "is_fixed", "");

                if (address_count == "" || address_count == null) address_count = "1";

                int addr_count = int.Parse(address_count);
                int found_new_number = 0;
                int next_number = 0;

                bool is_ugo_master = XmlUtils.IsMasterType(master_types, line_type);
                bool empty_branch = true;
                bool force_link = false;

                UgoRecord ParentUgo = Globals.UgoList.Find(Item => Item.Handle == ParentHandle);
                bool is_sirius = ParentUgo != null && ParentUgo.XmlContent.ToLower().Contains("tag=\"сириус\"");

                if (!is_ugo_master)
                {
                    if (Ugo.ParentHandle == "")
                    {
                        if (ParentUgo != null)
                        {
                            // The XPath contains() is a substring test on supported_types. Only
                            // ports mentioning line_type are scanned, both here and in the prompt
                            // check.
                            XmlNodeList port_nodes = root.SelectNodes("//port[contains(@supported_types, '" + line_type + "')]");
                            foreach (XmlNode port_node in port_nodes)
                            {
                                if (!empty_branch) break;
                                string port_line = XmlUtils.GetAttributValue(port_node, "line_name", "");
                                string[] types = XmlUtils.GetAttributValue(port_node, "supported_types", "").Split(';');
                                // The inner loop repeats the same port_line test for every type,
                                // so its outcome depends only on port_line. A ';'-joined line_name
                                // is passed whole to IsLineFromMain.
                                foreach (string lt in types)
                                {
                                    if (port_line != "" && LineUtils.IsLineFromMain(port_line))
                                    {
                                        // Unlike EditUgoLink, a main-line port sets force_link, so
                                        // such a device is always re-linked instead of returning
                                        // early.
                                        force_link = true;
                                        empty_branch = false;
                                        break;
                                    }
                                }
                            }

                            if (empty_branch)
                            {
                                empty_branch = position_type != Globals.SimplePositionType;
                            }

                            if (empty_branch)
                            {
                                bool need_Ask = true;
                                bool new_ugo = true;
                                // Since port_nodes is already filtered, new_ugo turns false only
                                // when a port lists line_type exactly after the split. Otherwise
                                // the user is asked.
                                foreach (XmlNode port_node in port_nodes)
                                {
                                    if (!need_Ask) break;
                                    string supported_types = XmlUtils.GetAttributValue(port_node, "supported_types", "");
                                    if (supported_types.Contains(line_type))
                                    {
                                        foreach (string lt in supported_types.Split(';'))
                                        {
                                            if (!need_Ask) break;
                                            if (lt == line_type)
                                            {
                                                new_ugo = false;
                                                need_Ask = false;
                                            }
                                        }
                                    }
                                }
                                if (empty_branch && new_ugo)
                                {
                                    DialogResult rs;
                                    rs = MessageBox.Show("На линию связи " + new_line_name + " подключено новое устройство: " + Ugo.PositName + ".\nВыполнить иерархическую нумерацию устройства?", "TelroVex - Подключение устройства", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                    empty_branch = (rs == DialogResult.Yes);
                                }
                            }
                        }
                    }
                    else if (ParentUgo != null && Ugo.ParentHandle != ParentHandle)
                    {
                        // Same scan as in EditUgoLink for a device already under a different
                        // parent. An empty port supporting the type forces linking, and a
                        // main-line port blocks it.
                        foreach (XmlNode port_node in root.SelectNodes("//port"))
                        {
                            if (!empty_branch | force_link) break;
                            string supported_types = XmlUtils.GetAttributValue(port_node, "supported_types", "");
                            string port_line = XmlUtils.GetAttributValue(port_node, "line_name", "");
                            if (port_line == "")
                            {
                                if (supported_types.Contains(line_type))
                                {
                                    force_link = true;
                                }
                            }
                            else if (LineUtils.IsLineFromMain(port_line))
                            {
                                empty_branch = false;
                                break;
                            }
                        }
                        if (empty_branch)
                        {
                            empty_branch = position_type != Globals.SimplePositionType;
                        }
                    }
                }

                // As in EditUgoLink, nothing has been changed yet when the method leaves here.
                if (!empty_branch && !force_link) return;

                bool update_position = CanChangeUgo(Ugo.Handle, line_type, new_line_name);
                bool set_port = UgoSetPortByHandle(Ugo.Handle, line_type, new_line_name);
                bool update_path = false;
                bool name_updated = false;

                if (!is_ugo_master & update_position)
                {
                    if ((Ugo.ParentHandle == "" || Ugo.ParentHandle == ParentHandle) | force_link)
                    {
                        if (PositionName != "")
                        {
                            string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                            Ugo.PositName = UgoUtils.GetUgoName("", lines, Ugo.PositType, Ugo.Acronym, PositionName, Ugo.address_count.ToString(), Ugo.self_number);
                            Ugo.PositNumber = PositionName;
                            Ugo.IsChanged = true;
                        }
                        else if (Ugo.ParentHandle == "" | IsFull | force_link)
                        {
                            // The same flag rule as in EditUgoLink applies. The number is ignored
                            // for simple-type devices, which keep their XML position_number.
                            found_new_number = UtilsRenumber.FindFreeUgoNumber(BusyNumbers, Ugo.self_number, is_sirius && line_type == "interface_485" && Ugo.PositType != "addressv", addr_count);
                            if (position_type == Globals.SimplePositionType)
                            {
                                next_number = int.Parse(position_number);
                            }
                            else
                            {
                                next_number = found_new_number;
                                if (is_fixed == "1" && position_number != "" && position_number != null)
                                {
                                    next_number = int.Parse(position_number);
                                }
                                if (BusyNumbers.Find(Item => Item.Handle == Ugo.Handle) == null)
                                {
                                    BusyNumbers.Add(Ugo);
                                }
                            }
                            Ugo.ParentHandle = ParentHandle;
                            Ugo.ParentLine = line_type;
                            if (Ugo.PositNumber != next_number.ToString())
                            {
                                Ugo.PositNumber = next_number.ToString();
                            }
                            Ugo.IsChanged = true;
                        }
                        if (position_type == Globals.SimplePositionType)
                        {
                            if (Ugo.Path != "")
                            {
                                Ugo.Path = "";
                                update_path = true;
                            }
                        }
                        else
                        {
                            // Non-simple devices always take MainPath, and the path refresh runs
                            // even when the value is unchanged.
                            Ugo.Path = MainPath;
                            update_path = true;
                        }
                        if (update_path)
                        {
                            UgoUpdatePath(Ugo.Handle);
                            Ugo.IsChanged = true;
                        }
                        if (Ugo.IsChanged)
                        {
                            string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                            Ugo.PositName = UgoUtils.GetUgoName(MainPath, lines, position_type, acronym, Ugo.PositNumber, address_count, Ugo.self_number);
                        }
                        // Suppresses the interface_485 refresh below whenever this branch ran.
                        name_updated = true;
                    }
                }
                // Unlike EditUgoLink, this refresh also runs when CanChangeUgo returned false.
                if (!name_updated && line_type == "interface_485")
                {
                    string lines = GetUgoLinesByType(Ugo.Handle, line_type);
                    Ugo.PositName = UgoUtils.GetUgoName(MainPath, lines, position_type, acronym, Ugo.PositNumber, address_count, Ugo.self_number);
                }

                UpdateCascadeUgoAndLines(docxml, Ugo.Handle, MainPath, line_type, old_line_name, new_line_name);
            }
        }
        /// <summary>
        /// The port that held OldLsName is moved to NewLsName. If the device then has no line of
        /// LineType left, it either attaches to the parent found through another main line on its
        /// ports, or is detached with a standalone unique position. The caller's docxml is
        /// overwritten and ends up passed to UpdateCascadeUgoAndLines.
        /// </summary>
        public static void ClearUgoLink(XmlDocument docxml, string UgoHandle, string ParentHandle, string LineType, string OldLsName, string NewLsName)
        {
            string ParentPath;
            string ugo_type, ugo_acronym, ugo_number, address_count, ugo_fixed, ugo_position_names;
            string master_types;
            string line_name;
            bool IsMaster;
            bool UpdatePath;
            bool update_position;
            bool update_name;
            // The list is cleared before the device lookup, so the search below runs on the list
            // as ClearUgoList leaves it.
            UgoUtils.ClearUgoList();
            UgoRecord currUgo = Globals.UgoList.Find(Item => Item.Handle == UgoHandle);
            if (currUgo != null)
            {
                // The caller's document is replaced with the device XML. It may be replaced again
                // with the ports wrapper further down.
                docxml.LoadXml(currUgo.XmlContent);
                XmlNode root = docxml.DocumentElement;
                ugo_type = XmlUtils.GetAttributValue(root, "position_type", "");
                ugo_acronym = XmlUtils.GetAttributValue(root, "acronym", "");
                ugo_number = XmlUtils.GetAttributValue(root, "position_number", "");
                address_count = XmlUtils.GetAttributValue(root, "address_count", "");
                master_types = BaseUtils.Find_Master_Types(root);
                ugo_fixed = XmlUtils.GetAttributValue(root, "is_fixed", "");
                ugo_position_names = XmlUtils.GetAttributValue(root, "RadioSlave", "");

                IsMaster = XmlUtils.IsMasterType(master_types, LineType);
                // By default the device keeps its current path. Only detaching or finding a new
                // parent changes ParentPath.
                ParentPath = currUgo.Path; //дефолтное
                UpdatePath = false;

                // CanChangeUgo is checked before the port is switched from the old to the new line
                // name.
                update_position = CanChangeUgo(currUgo.Handle, LineType, NewLsName);
                UgoSetPortByLineName(docxml, UgoHandle, LineType, OldLsName, NewLsName);

                line_name = "";
                update_name = true;
                if (!IsMaster & update_position)
                {
                    string main_line_of_ugo = GetUgoLinesByType(currUgo.Handle, LineType);
                    // An empty result means the device has no line of this type left, so another
                    // main line is searched on its ports.
                    if (main_line_of_ugo == "")
                    {
                        UgoUpdatePath(currUgo.Handle);
                        // Ports is wrapped in one root element so the fragment parses as a
                        // document. Its direct children are then scanned.
                        docxml.LoadXml("<ports>" + currUgo.Ports + "</ports>");
                        XmlNode root1 = docxml.DocumentElement;
                        foreach (XmlNode port_node1 in root1)
                        {
                            if (port_node1.Attributes["line_name"] != null)
                            {
                                // Only a device that is master for no line type looks for another
                                // main line. The first non-empty main-line port wins.
                                if (port_node1.Attributes["line_name"].Value != "" && master_types == "")
                                {
                                    if (LineUtils.IsLineFromMain(port_node1.Attributes["line_name"].Value))
                                    {
                                        line_name = port_node1.Attributes["line_name"].Value;
                                        break;
                                    }
                                }
                            }
                        }
                        // Only a found line with a non-empty Path triggers re-parenting. If the
                        // line record is missing or has no path, the device is renamed with its
                        // current path and its parent fields are cleared.
                        if (line_name != "")
                        {
                            CabelRecord cbr = Globals.LineList.Find(Item => Item.lsName == line_name);
                            if (cbr != null && cbr.Path != "")
                            {
                                update_name = false;
                            }
                        }
                        else
                        {
                            // No main line remains: the path is cleared, and a non-fixed device
                            // whose position is not unique gets a new one from GetUniquePosition.
                            ParentPath = "";
                            if (ugo_fixed != "1" && !UgoUtils.IsUniquePosition(currUgo.Handle))
                            {
                                ugo_number = UgoUtils.GetUniquePosition(ugo_acronym, ugo_type);
                            }
                        }
                    }
                    // This branch is also reached when the device still has a line of this type.
                    // It then keeps its path and takes the XML position_number.
                    if (update_name)
                    {
                        string ugo_name_label = UgoUtils.GetUgoName(ParentPath, main_line_of_ugo, ugo_type, ugo_acronym, ugo_number, address_count, currUgo.self_number);
                        currUgo.Acronym = ugo_acronym;
                        // PositNumber is overwritten with the XML number, or with the unique
                        // number found above.
                        currUgo.PositNumber = ugo_number;
                        currUgo.PositName = ugo_name_label;

                        string[] curr_position_names;
                        // Each radio slave gets its own unique position, not numbers following the
                        // master. Entries without a matching record are skipped.
                        curr_position_names = ugo_position_names.Split(';');
                        for (int i = 0; i < curr_position_names.Length; i++)
                        {
                            UgoRecord slave = Globals.UgoList.Find(item => item.Handle == curr_position_names[i]);
                            if (slave != null)
                            {
                                slave.PositName = UgoUtils.GetUgoName(ParentPath, main_line_of_ugo, slave.PositType, slave.Acronym, UgoUtils.GetUniquePosition(slave.Acronym, slave.PositType), slave.address_count, slave.self_number);
                                slave.IsChanged = true;
                            }
                        }
                        if (currUgo.Path != ParentPath)
                        {
                            currUgo.Path = ParentPath;
                            UpdatePath = true;
                        }
                        // Parent fields are cleared only when the device no longer has a line of
                        // this type.
                        if (main_line_of_ugo == "")
                        {
                            currUgo.ParentHandle = "";
                            currUgo.ParentLine = "";
                        }
                        if (UpdatePath)
                        {
                            UgoUpdatePath(currUgo.Handle);
                        }
                        currUgo.IsChanged = true;
                    }
                    else
                    {
                        // Re-parent branch. bb is the same record found above, which got here only
                        // with a non-empty Path, so the check below holds.
                        List<UgoRecord> UgoList = new List<UgoRecord>();
                        List<StructPoints> Points = new List<StructPoints>();
                        List<CabelRecord> segments1;
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        CabelRecord bb = Globals.LineList.Find(Item => Item.lsName == line_name);
                        if (bb.Path != "")
                        {
                            // Segments are collected from the line's start point, with that point
                            // passed twice, and turned into points. With no segments Points stays
                            // empty before the devices are looked up.
                            segments1 = BaseUtils.GetListOfSegments(doc.Name, Globals.SEARCH_ALL, bb.StartPoint, bb.StartPoint, LineUtils.GetLineTypeByName(line_name), "");
                            if (segments1.Count > 0)
                            {
                                Points = BaseUtils.GetPointsOfLines(segments1);
                            }
                            List<UgoRecord> ParentUgoList = BaseUtils.GetListUgo(Points, 0, null);
                            // LineType becomes the type of the found line, which may differ from
                            // the type passed in. The renumbering and the parent fields use this
                            // new type.
                            LineType = LineUtils.GetLineTypeByName(line_name);
                            UgoRecord ParentUgo = BaseUtils.FindMainUGO_New(LineType, bb.Path, Points, ParentUgoList);
                            // Example: parent Path "1.2" with PositNumber "3" gives "1.2.3". A
                            // parent with an empty path and number "4" gives "4".
                            if (ParentUgo.Path != "")
                            {
                                ParentPath = ParentUgo.Path + "." + ParentUgo.PositNumber;
                            }
                            else
                            {
                                ParentPath = ParentUgo.PositNumber;
                            }
                            currUgo.ParentHandle = ParentUgo.Handle;
                            currUgo.ParentLine = LineType;
                            if (currUgo.Path != ParentPath)
                            {
                                currUgo.Path = ParentPath;
                            }

                            // Renumbering starts from the new parent with a fresh UgoList, so this
                            // device is numbered as its child. The cascade update below is skipped
                            // on this path.
                            UtilsRenumber.RenumberUgoCascade(BaseUtils.GetDwgID(doc.Name), ParentUgo.Handle, ParentUgo.Position, ParentPath, LineType, line_name, ref UgoList, true, "");
                        }
                    }
                }
                // Also runs when the device is a master or CanChangeUgo returned false, because
                // update_name starts true.
                if (update_name)
                {
                    UpdateCascadeUgoAndLines(docxml, currUgo.Handle, ParentPath, LineType, OldLsName, NewLsName);
                }
            }
        }
    }
}
