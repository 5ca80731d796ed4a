using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    /// <summary>
    /// In-memory copy of one box (junction box) block: the slim sibling of UnitRecord, kept in
    /// Globals.BoxList. Handle is the decimal form of the block reference's handle.
    /// </summary>
    public class BoxRecord
    {
        public string Handle;
        public string DwgID;
        public string PositName;
        public string Acronym;
        public string PositNumber;
        public Point3d Position;

        // конструктор
        public BoxRecord(string aHandle,
                         string aDwgID,
                         string aPositionName,
                         string aAcronym,
                         string aPositNumber,
                         Point3d aPosition)
        {
            Handle = aHandle;
            DwgID = aDwgID;
            PositName = aPositionName;
            Acronym = aAcronym;
            PositNumber = aPositNumber;
            Position = aPosition;
        }
    }
}
