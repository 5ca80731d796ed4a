using System.Collections.Generic;

namespace TelroVex
{
    /// <summary>
    /// What a tree node or list item of the edit forms stands for: the object's handle, the key of
    /// its record kind (a Globals.Key* value), its XML, its id (line, section or area name), the
    /// XML of the lines attached to it, and whether it was edited.
    /// </summary>
    public class ItemData
    {
        public string Handle = "";
        public string KeyCode = "";
        public string XmlContent = "";
        public string ID = "";
        public List<string> ChildList = new List<string>();
        public bool IsChanged = false;
    }
}
