/*
 * Carries one record keyed by id, with category, cabel_height and mount_height as text and a byte
 * UgoColor, all held in public fields that the constructor assigns.
 */
using System.Collections.Concurrent;

namespace TelroVex
{
    class UgoChanges
    {
        public string id;
        public string category;
        public string cabel_height;
        public string mount_height;
        public byte UgoColor;

        public UgoChanges(string iD, string category, string cabel_height, string mount_height, byte ugoColor)
        {
            id = iD;
            this.category = category;
            this.cabel_height = cabel_height;
            this.mount_height = mount_height;
            UgoColor = ugoColor;
        }
    }
}
