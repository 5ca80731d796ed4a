/*
 * Holds a name paired with an integer count as two public mutable fields, with no behavior or
 * validation.
 */
using System.Drawing.Drawing2D;
using System.Net.Http;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Newtonsoft.Json;

namespace TelroVex
{
    public class PortRecord
    {
        public string Name;
        /// <summary>
        /// Starts at zero and accepts any int, including negatives.
        /// </summary>
        public int Count;
    }
}
