namespace TelroVex
{
    /// <summary>
    /// Every field is text, including the counts and cross-sections, so any numeric use needs
    /// parsing.
    /// </summary>
    public struct StructCabelType
    {
        public string ID;
        public string doc_code;            // код в документооборте
        public string Tag;                 // тег для поиска
        public string Brand;               // Марка кабеля
        /// <summary>
        /// Cable line-up.
        /// </summary>
        public string GroupCount;          // Линейка кабелей
        public string CoresCount;          // Количество жил
        public string Cross;               // Размеры жил
        public string FullName;            // Полное наименование для Excel или Word 
        public string Name;                // Обозначение для Х (или СПДС)
        public string Units;               // Единицы измерения
    }
}
