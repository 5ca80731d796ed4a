/*
 * Pairs a StructCabel record with an Extents3d box; the constructor sets both public fields.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Xml.Serialization;

namespace TelroVex
{
    public class CABELDATA
    {
        public StructCabel cabelRecord;
        public Extents3d extents;

        public CABELDATA(StructCabel cabelRecord, Extents3d extents)
        {
            this.cabelRecord = cabelRecord;
            this.extents = extents;
        }
    }
}
