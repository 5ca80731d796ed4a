namespace TelroVex
{
    // Свойства Dwg документа
    public struct StructDwgParam
    {
        public string FileName;
        /// <summary>
        /// Stored as text, not a bool, so it is compared as a string.
        /// </summary>
        public string IsDwgNew;                                // true - файл новый, false - из шаблонов
        /// <summary>
        /// Each From and To pair holds the two sides of a ratio.
        /// </summary>
        public int DrawingRatioFrom;
        public int DrawingRatioTo;
        public int PrintRatioFrom;                            // Формат печати
        public int PrintRatioTo;
        public double Scale;                                    // Масштаб
    }
}
