using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    /// <summary>
    /// In-memory copy of one container (a rectangle drawn around a unit), kept in
    /// Globals.ContainerList. HashCode is the string form of the drawing name's GetHashCode(),
    /// Handle the decimal handle of the polyline, OwnerHandle the handle of the unit that owns it
    /// and CaptionHandle the handle of its caption text. LeftTop holds the minimum X and maximum Y,
    /// RightBottom the maximum X and minimum Y.
    /// </summary>
    public class ContainerRecord
    {
        public string HashCode;
        public string Handle;
        public ObjectId ID;
        public string PositName;
        public string Acronym;
        public string PositNumber;
        public string Type;
        public string OwnerHandle;
        public string CaptionHandle;
        public Point3d LeftTop;
        public Point3d RightBottom;

        // конструктор
        public ContainerRecord(string aHashCode,
                               string aHandle,
                               ObjectId aID,
                               string aPositName,
                               string aAcronym,
                               string aPositNumber,
                               string aType,
                               string aOwnerHandle,
                               string aCaptionHandle,
                               Point3d aLeftTop,
                               Point3d aRightBottom)
        {
            HashCode = aHashCode;
            Handle = aHandle;
            ID = aID;
            PositName = aPositName;
            Acronym = aAcronym;
            PositNumber = aPositNumber;
            Type = aType;
            OwnerHandle = aOwnerHandle;
            CaptionHandle = aCaptionHandle;
            LeftTop = aLeftTop;
            RightBottom = aRightBottom;
        }
    }
}
