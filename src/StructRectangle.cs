namespace TelroVex
{
    /// <summary>
    /// Структура прямоугольник, представляющая стороны прямоугольника.
    /// </summary>
    public struct StructRectangle
    {
        /// <summary>
        /// Nothing enforces Left ≤ Right or Bottom ≤ Top.
        /// </summary>
        public double Left;
        public double Bottom;
        public double Right;
        public double Top;
    }
}
