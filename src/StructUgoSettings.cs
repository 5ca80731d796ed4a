namespace TelroVex
{
    public struct StructUgoSettings
    {
        /// <summary>
        /// The heights are kept as text, not numbers.
        /// </summary>
        public string ceilingHeight;    // Высота потолка
        public string mountingHeight;   // Высота монтажа
        public string cablingHeight;    // Высота подвеса кабеля
        public string acronym;          // Аббревиатура УГО 
        public string NoLetters;        // Без буквы в УГО
        public string LayerName;        // Имя слоя с УГО
    }
}
