using System;
using System.Collections.Generic;
using System.Xml;

namespace TelroVex
{
    internal static partial class LinkObjects
    {
        /// <summary>
        /// Numbers one level of a radio chain through NumberUgoList: the devices of the level get
        /// the next free numbers (fixed ones within the chain keep theirs), names after the main
        /// path and lines, and the devices under repeaters go to ListToCheck for the next level.
        /// The chain's root is the first handled device.
        /// </summary>
        private static void UgoRadioUpdate(string MainUgoPath, string MainLines, List<Tuple<UgoRecord, string>> ListCurrLevel,
            List<UgoRecord> ListRadioDevises, int start_fixed_number, ref int new_number,
            ref List<Tuple<UgoRecord, string>> ListToCheck, ref List<string> ListSelectedHandle,
            ref List<UgoRecord> UgoDicList, ref bool number_is_full)
        {
            UgoRecord MainUgo = null;
            if (ListSelectedHandle.Count > 0)
            {
                string rootHandle = ListSelectedHandle[0];
                MainUgo = Globals.UgoList.Find(item => item.Handle == rootHandle);
            }
            NumberUgoList(MainUgo, MainUgoPath, MainLines, MainUgoPath, MainLines, ListCurrLevel, ListRadioDevises,
                start_fixed_number, ref new_number, ref ListToCheck, ref ListSelectedHandle, ref UgoDicList, ref number_is_full);
        }

        /// <summary>
        /// After the segments of a line were renamed, gives the devices' ports of the cable's type
        /// the same new line name.
        /// </summary>
        private static void SetEqualsLineName(List<UgoRecord> UgoList, string Old_LineName, string New_LineName, ref StructCabel Cabel)
        {
            SetUgoPortsByLineName(new XmlDocument(), UgoList, Old_LineName, New_LineName, Cabel);
        }

        private static void SetEqualsLineName_Temp(List<UgoRecord> UgoList, string Old_LineName, string New_LineName, ref StructCabel Cabel)
        {
            SetUgoPortsByLineName(new XmlDocument(), UgoList, Old_LineName, New_LineName, Cabel);
        }
    }
}
