/*
 * Pairs a name with a string value.
 */
namespace TelroVex
{
    public struct StructNameValue
    {
        public string Name;
        public string Value;
    }
}
