/*
 * Plain data holder for one item shown in a WPF list, with a drawing handle, names and texts, a
 * BitmapImage and the XML kept with it. It has no behaviour; every property is a public get/set.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Drawing;
using System.IO.Compression;
using System.Net.Http;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Xml.XPath;
using ListView = System.Windows.Controls.ListView;

namespace TelroVex
{
    public class ImageItem
    {
        public string Handle { get; set; }
        public string Name { get; set; }

        public string equipmentId { get; set; }
        public string Tag { get; set; }
        public string Description { get; set; }
        public BitmapImage Image { get; set; }
        public string Acronym { get; set; }
        public string ImageFileNameWithoutExtension { get; set; }
        public string XmlContent { get; set; }
    }




}
