/*
 * Holds four strings together (tag, position name, drawing id and handle), each set by the
 * constructor and left publicly writable.
 */
namespace TelroVex
{
    public class Items_list_handle
    {
        public string tag;
        public string PositName;
        public string DWGId;
        public string Handle;

        public Items_list_handle(string tag, string PositName, string DWGId, string handle)
        {
            this.tag = tag;
            this.PositName = PositName;
            this.DWGId = DWGId;
            this.Handle = handle;
        }
    }
}
