/*
 * Stores the attributes of one line type for later lookup: its visual name, line type, acronym,
 * layer, cable ID, a supported-types string and an XML port node. Each value is exposed through a
 * public read/write property, and ToString returns the visual name.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace TelroVex
{
    public class CRSLineTypeRecord
    {
        private string LineName { get; set; }
        private string _LineType { get; set; }
        private string LsTypes { get; set; }
        private string Acronim { get; set; }
        private string LayerLC { get; set; }
        private string CabelID { get; set; }
        private System.Xml.XmlNode XmlPort { get; set; }
        /// <summary>
        /// The parameter order differs from the property order: LsTypes comes after Cabel_ID, and
        /// Port is last. The XmlNode is stored by reference, so changes to that node are seen
        /// through Port.
        /// </summary>
        public CRSLineTypeRecord(string Visual_name, string LineType, string Acronym, string LayerLC, string Cabel_ID, string LsTypes, System.Xml.XmlNode Port)
        {
            this.LineName = Visual_name;
            this._LineType = LineType;
            this.LsTypes = LsTypes;
            this.Acronim = Acronym;
            this.LayerLC = LayerLC;
            // This goes through the public Cabel_ID setter, which writes CabelID.
            this.Cabel_ID = Cabel_ID;
            this.XmlPort = Port;
        }
        public string Text
        {
            get { return LineName; }
            set { LineName = value; }
        }
        public string LineType
        {
            get { return _LineType; }
            set { _LineType = value; }
        }
        /// <summary>
        /// The raw LsTypes string is returned exactly as it was passed in, without being split or
        /// checked.
        /// </summary>
        public string supported_typess
        {
            get { return LsTypes; }
            set { LsTypes = value; }
        }
        public string Acronym
        {
            get { return Acronim; }
            set { Acronim = value; }
        }
        public string Layer
        {
            get { return LayerLC; }
            set { LayerLC = value; }
        }
        public string Cabel_ID
        {
            get { return CabelID; }
            set { CabelID = value; }
        }
        /// <summary>
        /// Only the visual name is shown; the other fields play no part in the text.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }
        public System.Xml.XmlNode Port
        {
            get { return XmlPort; }
            set { XmlPort = value; }
        }
    }
}
