/*
 * Describes a layer by its name, color, weight, line type and section, all held as strings.
 */
namespace TelroVex
{
    public struct StructLayer
    {
        public string LayerName;
        public string Color;
        public string Weight;
        public string LineType;     // Тип линии
        public string Section;
    }
}
