/*
 * Assigns position numbers and display names to each record in a list of (record, parent handle)
 * pairs, and queues the slaves of radio repeaters for a later pass. For each pair it parses the
 * record's XML, decides which parent slot takes the pair's handle, and takes the path and lines
 * from the radio master's parent when no shared path and lines were given. It then picks a number:
 * a kept fixed number, a unique position, or the first free run counting up from numberS. numberS,
 * BusyNumbersS and UgosHandleS are passed by ref, so successive calls continue one numbering and
 * leave already named records alone. SetUgoPortsByLineName applies a port rename to every record
 * of a list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TelroVex.DataBaseRecords;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// When MainUgoPathS and MainLinesS are both non-empty, numbers run up from numberS; if
        /// either is empty, path and lines come from the radio master and numbers from
        /// GetUniquePosition. Item2 of each pair is the handle that becomes the record's parent,
        /// and RepeaterList receives repeater slaves paired with their repeater's handle.
        /// </summary>
        private static void NumberUgoList(UgoRecord Ugo, string MainUgoPath, string MainLines, string MainUgoPathS, string MainLinesS, List<Tuple<UgoRecord, string>> UGOList, List<UgoRecord> FixedNumbers, int ugo_count, ref int numberS, ref List<Tuple<UgoRecord, string>> RepeaterList, ref List<string> UgosHandleS, ref List<UgoRecord> BusyNumbersS, ref bool number_is_full_q)
        {
            foreach (Tuple<UgoRecord, string> ugo in UGOList)
            {
                int number = 0;
                string ugoPath = MainUgoPath;
                string ugoLines = MainLines;
                XmlDocument doc = new XmlDocument();
                // Parent handles are read both from the stored XML and from the record's
                // properties, and the two are compared separately below.
                doc.LoadXml(ugo.Item1.XmlContent);
                XmlNode root = doc.DocumentElement;
                string radioChannel = XmlUtils.GetAttributValue(root, "radiochannel", "");
                if (radioChannel == "slave" || radioChannel == "repeater")
                {
                    // An empty Item2 leaves the parent links of a radio record unchanged.
                    if (ugo.Item2 != "")
                    {
                        string parentHandle = XmlUtils.GetAttributValue(root, "parent_handle", "");
                        string parentHandle2 = XmlUtils.GetAttributValue(root, "parent_handle_2", "");
                        // A second parent equal to the first counts as absent, both in the XML
                        // value and in the record.
                        if (parentHandle == parentHandle2)
                        {
                            parentHandle2 = "";
                        }
                        if (ugo.Item1.ParentHandle == ugo.Item1.ParentHandle2)
                        {
                            ugo.Item1.ParentHandle2 = "";
                        }
                        // The first slot takes Item2 when both first-slot values are empty or it
                        // already holds Item2; for example, ParentHandle "A" with Item2 "A" stays
                        // "A".
                        if ((parentHandle == "" && ugo.Item1.ParentHandle == "") || ugo.Item1.ParentHandle == ugo.Item2)
                        {
                            ugo.Item1.ParentHandle = ugo.Item2;
                        }
                        else
                        {
                            // A second slot already holding another handle skips the record
                            // entirely, so it gets no number and is not marked busy; for example,
                            // parents "A" and "B" with Item2 "C".
                            if ((parentHandle2 != "" || ugo.Item1.ParentHandle2 != "") && ugo.Item1.ParentHandle2 != ugo.Item2)
                            {
                                continue;
                            }
                            ugo.Item1.ParentHandle2 = ugo.Item2;
                        }
                    }
                    if (MainUgoPathS == "" || MainLinesS == "")
                    {
                        // The master is looked up through the first parent, then through the
                        // second if the first gives none.
                        UgoRecord RadioMasterUgo = FindRadioMaster(ugo.Item1.ParentHandle, 0);
                        if (RadioMasterUgo == null)
                        {
                            RadioMasterUgo = FindRadioMaster(ugo.Item1.ParentHandle2, 0);
                        }
                        UgoRecord masterParent = null;
                        if (RadioMasterUgo != null)
                        {
                            masterParent = Globals.UgoList.Find(item => item.Handle == RadioMasterUgo.ParentHandle);
                        }
                        if (masterParent != null)
                        {
                            string positNumber = masterParent.PositNumber;
                            ugoPath = masterParent.Path;
                            // A parent path "1.2" with position number "5" gives "1.2.5"; an empty
                            // parent path gives just "5".
                            if (ugoPath != "")
                            {
                                ugoPath = ugoPath + "." + positNumber;
                            }
                            else
                            {
                                ugoPath = positNumber;
                            }
                            // The first master type that yields non-empty lines wins; if none
                            // does, ugoLines stays MainLines.
                            foreach (string masterType in masterParent.master_types.Split(';'))
                            {
                                string lines = GetUgoLinesByType(RadioMasterUgo.Handle, masterType);
                                if (lines != "")
                                {
                                    ugoLines = lines;
                                    break;
                                }
                            }
                        }
                    }
                }
                bool countNumber = true;
                bool isFixedNumber = false;
                // Membership in FixedNumbers is tested both by reference and by handle.
                if (FixedNumbers.Contains(ugo.Item1) || FixedNumbers.Find(item => item.Handle == ugo.Item1.Handle) != null)
                {
                    // A fixed number is kept only in sequential mode and only up to Ugo's number
                    // plus ugo_count, so with 10 and 5 fixed numbers up to 15 are kept; larger
                    // ones fall through to a computed number.
                    if (MainUgoPathS != "" && MainLinesS != "" && Convert.ToInt32(ugo.Item1.PositNumber) <= Convert.ToInt32(Ugo.PositNumber) + ugo_count)
                    {
                        number = Convert.ToInt32(ugo.Item1.PositNumber);
                        countNumber = false;
                        isFixedNumber = true;
                    }
                }
                if (!isFixedNumber)
                {
                    if (MainUgoPathS == "" || MainLinesS == "")
                    {
                        // A unique position clears the fixed flag and does not advance numberS.
                        number = Convert.ToInt32(UgoUtils.GetUniquePosition(ugo.Item1.Acronym, ugo.Item1.PositType));
                        ugo.Item1.IsFixed = "";
                        countNumber = false;
                    }
                    else
                    {
                        // A record using several addresses needs that many consecutive numbers
                        // free.
                        int addressCount = 1;
                        if (ugo.Item1.address_count != "")
                        {
                            addressCount = Convert.ToInt32(ugo.Item1.address_count);
                        }
                        bool searching = true;
                        number = numberS;
                        // With numberS 4, addressCount 2 and only 5 busy, 4 fails on 5, 5 fails,
                        // and 6 is taken because 6 and 7 are free.
                        while (searching)
                        {
                            bool isFree = true;
                            for (int i = 0; i < addressCount; i++)
                            {
                                // A number counts as used if any fixed or busy record holds it,
                                // compared as text.
                                if (FixedNumbers.Find(item => item.PositNumber == (number + i).ToString()) != null || BusyNumbersS.Find(item => item.PositNumber == (number + i).ToString()) != null)
                                {
                                    isFree = false;
                                    break;
                                }
                            }
                            if (isFree)
                            {
                                searching = false;
                            }
                            else
                            {
                                number++;
                            }
                        }
                    }
                }
                if (radioChannel != "slave" && radioChannel != "repeater")
                {
                    // Non-radio records take Item2 as their parent directly, even when it is
                    // empty.
                    ugo.Item1.ParentHandle = ugo.Item2;
                }
                // A handle already numbered keeps its number and name, and numberS stays where it
                // is.
                if (!UgosHandleS.Contains(ugo.Item1.Handle))
                {
                    ugo.Item1.PositNumber = number.ToString();
                    ugo.Item1.PositName = UgoUtils.GetUgoName(ugoPath, ugoLines, ugo.Item1.PositType, ugo.Item1.Acronym, ugo.Item1.PositNumber, ugo.Item1.address_count, ugo.Item1.self_number);
                    ugo.Item1.IsChanged = true;
                    // numberS moves past the assigned number by the address count, or by 1 when none is given.
                    if (countNumber)
                    {
                        if (ugo.Item1.address_count != "")
                        {
                            numberS = number + Convert.ToInt32(ugo.Item1.address_count);
                        }
                        else
                        {
                            numberS = number + 1;
                        }
                    }
                }
                // The record is marked busy even when it was not renamed, so later searches step
                // over its number.
                if (!BusyNumbersS.Contains(ugo.Item1))
                {
                    BusyNumbersS.Add(ugo.Item1);
                }
                if (!UgosHandleS.Contains(ugo.Item1.Handle))
                {
                    UgosHandleS.Add(ugo.Item1.Handle);
                }
                if (radioChannel == "repeater")
                {
                    List<string> missingHandles = new List<string>();
                    // Each repeater's slave list is a semicolon-separated handle list; entries
                    // that are empty or a single space are ignored.
                    foreach (string handle in XmlUtils.GetAttributValue(root, "RadioSlave", "").Split(';'))
                    {
                        if (handle != "" && handle != " ")
                        {
                            UgoRecord slaveUgo = Globals.UgoList.Find(item => item.Handle == handle);
                            if (slaveUgo != null)
                            {
                                XmlDocument slaveDoc = new XmlDocument();
                                slaveDoc.LoadXml(slaveUgo.XmlContent);
                                XmlNode slaveRoot = slaveDoc.DocumentElement;
                                string slaveChannel = XmlUtils.GetAttributValue(slaveRoot, "radiochannel", "");
                                if (slaveChannel == "slave" || slaveChannel == "repeater" && !UgosHandleS.Contains(handle))
                                {
                                    // Queued slaves are paired with this repeater's handle so that
                                    // a later pass sets the repeater as their parent.
                                    RepeaterList.Add(new Tuple<UgoRecord, string>(slaveUgo, ugo.Item1.Handle));
                                }
                            }
                            else
                            {
                                // Handles not found among the global records are collected for
                                // removal from the slave list.
                                missingHandles.Add(handle);
                            }
                        }
                    }
                    string radioSlave = XmlUtils.GetAttributValue(root, "RadioSlave", "");
                    foreach (string handle in missingHandles)
                    {
                        // The attribute is read again, and each missing handle is removed from it
                        // through RemoveListEntry.
                        radioSlave = RemoveListEntry(radioSlave, handle);
                    }
                    // Doubled separators already stored, for example "a;;c", become "a;c".
                    radioSlave = radioSlave.Replace(";;", ";");
                    XmlUtils.SetAttributValue(root, "RadioSlave", radioSlave);
                }
            }
        }

        /// <summary>
        /// Every record in the list gets the same old-to-new line-name port change, keyed by the
        /// cable's type.
        /// </summary>
        private static void SetUgoPortsByLineName(XmlDocument docxml, List<UgoRecord> UgoList, string Old_LineName, string New_LineName, StructCabel Cabel)
        {
            foreach (UgoRecord ugo in UgoList)
            {
                UgoSetPortByLineName(docxml, ugo.Handle, Cabel.Type, Old_LineName, New_LineName);
            }
        }
    }
}
