/*
 * Holds one symbol's data as read from its XML entry in a drawing, together with the drawing
 * object's id, handle and insertion point. UgoUtils builds these records and keeps them in
 * Globals.UgoList.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    public class UgoRecord
    {
        public string DwgID;
        public string EquipmentID;
        /// <summary>
        /// Decimal string of the object's handle value. UgoUtils finds and removes records by
        /// comparing against this exact form.
        /// </summary>
        public string Handle;
        public string ParentHandle;
        public string ParentHandle2;
        public string ParentLine;
        public ObjectId ID;
        public string Acronym;
        public string PositNumber;
        public string PositName;
        public string PositType;
        public string master_types;
        public Point3d Position;
        public string address_count;
        public string Path;
        public string Ports;

        public bool IsChanged;
        public string self_number;

        /// <summary>
        /// A PositName containing a dot excludes the record from the uniqueness and position
        /// searches in UgoUtils.
        /// </summary>
        public string IsFixed;

        /// <summary>
        /// The raw XML text the record was parsed from; DeleteUgoByID parses it again to find the
        /// zkps attribute.
        /// </summary>
        public string XmlContent;
        // An empty record, filled in field by field.
        public UgoRecord() { }
        public UgoRecord(string aDwgID, string aEquipmentID, string aHandle, string aParentHandle, string aParentLine, ObjectId aID,
                         string aPositType, string aPositName, string aAcronym, string aNumber, Point3d aPosition, string aIsFixed, string aSelfNumber, string aMaster_types,
                         string aAddress_count, string aPath, string aPorts, string aXmlContent, string aParentHandle2 = "-1")
        {
            this.DwgID = aDwgID;
            this.EquipmentID = aEquipmentID;
            this.Handle = aHandle;
            this.ParentHandle = aParentHandle;
            this.ParentLine = aParentLine;
            this.ID = aID;
            this.PositType = aPositType;
            this.PositName = aPositName;
            this.Acronym = aAcronym;
            this.PositNumber = aNumber;
            this.Position = aPosition;
            this.master_types = aMaster_types;
            this.address_count = aAddress_count;
            this.Path = aPath;
            this.Ports = aPorts;
            IsChanged = false;
            this.self_number = aSelfNumber;
            this.IsFixed = aIsFixed;
            this.XmlContent = aXmlContent;
            // The default "-1" means there is no second parent, and then ParentHandle2 stays null
            // rather than holding "-1".
            if (aParentHandle2 != "-1")
            {
                this.ParentHandle2 = aParentHandle2;
            }
        }
    }
}
