/*
 * Declares, inside the settings form, two small holder types and a set of static option lists.
 * UgoChanges carries one element's name, id, category, two heights as text and two short colour
 * values, and Items_List pairs a display name with such a record. Each static list pairs a Russian
 * caption with a fixed value string. Because the lists are static, every instance of the form
 * shares the same list objects.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroVex
{
    public partial class FrmProjectSettings : Form
    {
        /// <summary>
        /// The two heights are kept as strings rather than numbers, so any parsing is left to the
        /// code that reads them; the two colours are shorts.
        /// </summary>
        public class UgoChanges
        {
            public string name;
            public string id;
            public string category;
            public string cabel_height;
            public string mount_height;
            public short UgoColor;
            public short UgoColorF;

            /// <summary>
            /// Each argument is copied into its matching field; the parameters Name and iD fill the
            /// lowercase fields name and id.
            /// </summary>
            public UgoChanges(string Name, string iD, string category, string cabel_height, string mount_height, short ugoColor, short ugoColorF)
            {
                this.name = Name;
                this.id = iD;
                this.category = category;
                this.cabel_height = cabel_height;
                this.mount_height = mount_height;
                this.UgoColor = ugoColor;
                this.UgoColorF = ugoColorF;
            }
        }

        /// <summary>
        /// Holds a shown name together with the UgoChanges record it stands for, so a list entry
        /// carries its data along with its caption.
        /// </summary>
        public class Items_List
        {
            public string name;
            public UgoChanges tag;

            public Items_List(string name, UgoChanges tag)
            {
                this.name = name;
                this.tag = tag;
            }
        }

        /// <summary>
        /// The captions for "right" and "down" map to the values right and down.
        /// </summary>
        static List<CItemWithValue> DirectionList = new List<CItemWithValue>()
                                                        {
                                                            new CItemWithValue("Направо", "" , "right" ),
                                                            new CItemWithValue("Вниз", ""  , "down")
                                                        };

        static List<CItemWithValue> ZoneVisibleList = new List<CItemWithValue>()
                                                        {
                                                            new CItemWithValue("Нет", "" , "zone_off" ),
                                                            new CItemWithValue("Да", "" , "zone_vis" )
                                                        };

        /// <summary>
        /// The circle caption maps to vis_circle and the hatching caption to vis_hatch.
        /// </summary>
        static List<CItemWithValue> ZoneTypeList = new List<CItemWithValue>()
                                                        {
                                                            new CItemWithValue("Окружность", "" , "vis_circle" ),
                                                            new CItemWithValue("Штриховка", ""  , "vis_hatch" )
                                                        };

        /// <summary>
        /// The value strings are the text forms false and true, not bool values.
        /// </summary>
        static List<CItemWithValue> YesNoList = new List<CItemWithValue>()
                                                        {
                                                            new CItemWithValue("Нет", "" , "false" ),
                                                            new CItemWithValue("Да", "" , "true" )
                                                        };

        /// <summary>
        /// The first entry has an empty caption and the value -1. The five ranges map in order to 0
        /// through 4, so the range from 6 to 10 metres yields "2".
        /// </summary>
        static List<CItemWithValue> CeilingHeightList = new List<CItemWithValue>()
                                                        {
                                                            new CItemWithValue("", "" , "-1" ),
                                                            new CItemWithValue("до 3,5 метров", "" , "0" ),
                                                            new CItemWithValue("от 3,5 до 6 метров", "" , "1" ),
                                                            new CItemWithValue("от 6 до 10 метров", "" , "2" ),
                                                            new CItemWithValue("от 10 до 12 метров", "" , "3" ),
                                                            new CItemWithValue("выше 12 метров", "" , "4" )
                                                        };

        /// <summary>
        /// This list holds no entries when the class loads.
        /// </summary>
        static List<CItemWithValue> LayerList = new List<CItemWithValue>();


    }
}
