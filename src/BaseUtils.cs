/*
 * Rebuilds the shared project data in Globals from the drawings listed in the project's XML file,
 * while a modeless wait dialog shows progress. ReadDwgFiles clears the Globals lists and resets
 * XRefs, counts the file_name entries to size the progress bar, then passes each named file in the
 * project's Dwg folder to ReadOneDwgFile. FindAcadDocByName looks up an open AutoCAD document by
 * its exact name.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO;
using System.Xml;
using Color = System.Drawing.Color;
using TelroVex.Панели;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        /// <summary>
        /// Returns the first open document whose Name equals DocName by ordinal, case-sensitive
        /// comparison, or null when none matches.
        /// </summary>
        public static Document FindAcadDocByName(string DocName)
        {
            DocumentCollection docs = Core.Application.DocumentManager;
            Document doc = null;
            foreach (Document docitem in docs)
            {
                if (DocName == docitem.Name)
                {
                    doc = docitem;
                    break;
                }
            }
            return doc;
        }

        public static void ReadDwgFiles()
        {
            // Everything is emptied before the project file is checked, so a blank project_path or
            // a missing file leaves all lists empty.
            Globals.UgoList.Clear();
            Globals.RangeUgoList.Clear();
            Globals.LineList.Clear();
            Globals.RiserList.Clear();
            Globals.UnitList.Clear();
            Globals.BreakList.Clear();
            Globals.BoxList.Clear();
            Globals.SectionList.Clear();
            Globals.AreaList.Clear();
            Globals.ContainerList.Clear();
            Globals.Leaders.Clear();
            Globals.CabelOfLeader.Clear();
            XRefs = new ObjectIdCollection();
            XmlDocument doc = new System.Xml.XmlDocument();
            if ((Globals.project_path != "") && System.IO.File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = doc.DocumentElement;
                // The "//" path matches project_file elements at any depth, not only direct
                // children of the root.
                XmlNodeList elems = root.SelectNodes("//project_file");
                XmlNode node_file;
                string fileName;
                int num = 0;
                // Only nodes with a file_name child are counted, the same test the reading loop
                // uses, so the bar's maximum equals the files read; three project_file nodes with
                // one lacking file_name give num 2.
                foreach (XmlNode item in elems)
                {
                    node_file = item.SelectSingleNode("file_name");
                    if (node_file != null)
                        num += 1;
                }
                FrmWait formWait = new FrmWait()
                {
                    StartPosition = FormStartPosition.CenterScreen,
                    Text = "Чтение файлов проекта",
                    Progress_MaxValue = num,
                    Progress_Value = 0
                };
                Application.ShowModelessDialog(formWait);
                formWait.Refresh();
                // Reading runs on the UI thread, so DoEvents is needed for the dialog to paint
                // before and between files.
                System.Windows.Forms.Application.DoEvents();
                try
                {
                    foreach (XmlNode item in elems)
                    {
                        node_file = item.SelectSingleNode("file_name");
                        if (node_file != null)
                        {
                            fileName = node_file.InnerText;
                            formWait.Progress_Caption = "Файл: " + fileName + "...";
                            formWait.Progress_Value += 1;
                            formWait.Refresh();
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(200);
                            ReadOneDwgFile(Globals.project_path + "\\Dwg\\" + fileName, false);
                        }
                    }
                }
                finally
                {
                    // Runs even if ReadOneDwgFile throws, filling the bar and closing the dialog
                    // so it is not left open.
                    formWait.Progress_Value = num;
                    formWait.Refresh();
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(150);
                    formWait.Close();
                }
            }
        }
    }
}
