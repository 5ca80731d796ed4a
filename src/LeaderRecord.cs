/*
 * Holds the data of one leader: its handle value, type and text, its attachment point, the handle
 * values of its lines and a drawing name. The constructor sets every field, and the fields stay
 * public and writable. The list is stored by reference, so later changes the caller makes to it
 * show here.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

//Лидер

namespace TelroVex
{
    public class LeaderRecord
    {
        public string LeaderHandleValue;
        public string LeaderType;
        public string LeaderText;
        public Point3d AttachmentPoint;
        public List<string> LinesHandlesValues;
        public string DwgName;

        public LeaderRecord(string leaderHandleValue, string leaderType, string leaderText, Point3d attachmentPoint, List<string> linesHandlesValues, string dwgName)
        {
            LeaderHandleValue = leaderHandleValue;
            LeaderType = leaderType;
            LeaderText = leaderText;
            AttachmentPoint = attachmentPoint;
            LinesHandlesValues = linesHandlesValues;
            DwgName = dwgName;
        }
    }
}
