/*
 * Pairs a named line with its text and a flag marking it as a break.
 */
namespace TelroVex
{
    public struct BreakOfLine
    {
        public string LineName;
        public string Text;
        public bool IsBreak;
    }
}
