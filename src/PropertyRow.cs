namespace TelroVex
{
    /// <summary>
    /// Строка свойства для отображения в DataGrid
    /// </summary>
    public class PropertyRow
    {
        /// <summary>
        /// Row for a property grid; when IsHeader is true the row marks a group title rather than a
        /// name-value pair.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsHeader { get; set; }
    }
}
