/*
 * Holds one cable segment's data as a plain record: drawing and entity identifiers, the segment's
 * ObjectId, names, optional end points, a path, a cable id, XML content and a change flag.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    public class CabelRecord
    {

        public string DwgID;
        public string Handle;
        public ObjectId SegID;
        public string lsName;
        public string type;
        public Point3d? StartPoint;
        public Point3d? EndPoint;
        public string Path;
        /// <summary>
        /// Starts false and is not set by the constructor.
        /// </summary>
        public bool IsChanged = false;
        public string XmlContent;
        public string Cabel_ID;
        /// <summary>
        /// Copies each argument into its field as given, with no checks, so null strings and absent
        /// points are kept.
        /// </summary>
        public CabelRecord(ObjectId aSegID, string aHandle, string aDwgID, string aLsName, string aType,
                           Point3d? aStartPoint, Point3d? aEndPoint,string aPath, string aCabel_ID, string aXmlContent)
        {
            DwgID = aDwgID;
            Handle = aHandle;
            SegID = aSegID;
            lsName = aLsName;
            type = aType;
            StartPoint = aStartPoint;
            EndPoint = aEndPoint;
            Path = aPath;
            Cabel_ID = aCabel_ID;
            XmlContent = aXmlContent;
        }
    }
}
