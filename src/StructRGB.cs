/*
 * Holds a color as red, green and blue bytes, each 0 to 255.
 */
namespace TelroVex
{
    public struct StructRGB
    {
        public byte Red;
        public byte Green;
        public byte Blue;
    }
}
