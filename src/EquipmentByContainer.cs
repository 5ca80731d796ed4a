using System.Collections.Generic;

namespace TelroVex
{
    /// <summary>
    /// What lies inside one container: the handles of its devices (Ugos) and of the cable
    /// segments with both ends inside it (Segments). Built by UtilsContainer.GetEquipmentByContainer.
    /// </summary>
    public class EquipmentByContainer
    {
        public string Handle = "";
        public string HashCode = "";
        public string Type = "";
        public string OwnerHandle = "";
        public string PositName = "";
        public List<string> Ugos = new List<string>();
        public List<string> Segments = new List<string>();
    }
}
