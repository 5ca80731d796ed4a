using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace TelroVex
{
    /// <summary>
    /// Carries the saved settings into the project's drawings: layers, the text style and the
    /// symbols' heights.
    /// </summary>
    public partial class FrmProjectSettings : Form
    {
        /// <summary>
        /// Runs the change on every listed drawing of the project (names in its Dwg folder): an
        /// open drawing is changed in memory (the active one regenerated, the others noted in
        /// ChangedDocuments), a closed one is read from its file, changed and saved back.
        /// </summary>
        private void ChangeEachDwg(List<string> DwgList, Action<Database> Change)
        {
            foreach (string nameDwg in DwgList)
            {
                string path = Globals.project_path + "\\Dwg\\" + nameDwg;
                Document doc = BaseUtils.FindAcadDocByName(path);
                if (doc == null)
                {
                    if (!System.IO.File.Exists(path))
                        continue;
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    using (doc.LockDocument())
                    {
                        using (Database acActDb = new Database(false, true))
                        {
                            acActDb.ReadDwgFile(path, System.IO.FileShare.ReadWrite, true, "");
                            Change(acActDb);
                            acActDb.SaveAs(path, Globals.DwgVersionTelrovex);
                        }
                    }
                }
                else
                {
                    using (doc.LockDocument())
                    {
                        Change(doc.Database);
                        Document curAcadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        if (doc == curAcadDoc)
                        {
                            doc.Editor.ApplyCurDwgLayerTableChanges();
                            doc.Editor.Regen();
                        }
                        else if (Globals.ChangedDocuments.IndexOf(doc.Name) < 0)
                        {
                            Globals.ChangedDocuments.Add(doc.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the layers of every drawing that have one of these names the colour, line type
        /// and weight of the settings (colours below 10 as colour indexes, others through the RGB
        /// table; symbol and "other" layers keep a continuous line).
        /// </summary>
        private void DoChangesInDwgFiles(List<string> DwgList, List<StructLayer> Layers)
        {
            ChangeEachDwg(DwgList, db =>
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    LinetypeTable ltt = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                    foreach (StructLayer layer in Layers)
                    {
                        if (string.IsNullOrEmpty(layer.LayerName) || !lt.Has(layer.LayerName))
                            continue;
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[layer.LayerName], OpenMode.ForWrite);

                        if (!string.IsNullOrEmpty(layer.Color) && int.TryParse(layer.Color, out int color))
                        {
                            if (color < 10)
                            {
                                ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)color);
                            }
                            else if (color <= 255)
                            {
                                StructRGB sr = UtilsGraphic.ColorByte_To_RGB((byte)color);
                                ltr.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(sr.Red, sr.Green, sr.Blue);
                            }
                        }

                        string lineType = (layer.Section == "УГО" || layer.Section == "Прочее")
                            ? BaseUtils.LineType_EnglishToRussian("Continuous")
                            : BaseUtils.LineType_EnglishToRussian(layer.LineType);
                        if (!string.IsNullOrEmpty(lineType))
                        {
                            if (!ltt.Has(lineType))
                            {
                                try
                                {
                                    db.LoadLineTypeFile(lineType, Globals.install_path + "\\Common\\TelroVex.lin");
                                }
                                catch (Autodesk.AutoCAD.Runtime.Exception) { }
                            }
                            if (ltt.Has(lineType))
                                ltr.LinetypeObjectId = ltt[lineType];
                        }

                        if (!string.IsNullOrEmpty(layer.Weight))
                            ltr.LineWeight = BaseUtils.GetLineWeight(layer.Weight);
                    }
                    tr.Commit();
                }
            });
        }

        /// <summary>
        /// Gives the "TelroVex" text style of every drawing the font, width factor, oblique angle
        /// and height of the text settings (the style is created when missing).
        /// </summary>
        private void DoChangesInDwgFonts(List<string> DwgList)
        {
            StructTextSettings TextSettings = XmlUtils.GetTextSettings();
            ChangeEachDwg(DwgList, db =>
            {
                BaseUtils.IdTextStyle(db);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    TextStyleTable tst = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    if (tst.Has("TelroVex"))
                    {
                        TextStyleTableRecord style = (TextStyleTableRecord)tr.GetObject(tst["TelroVex"], OpenMode.ForWrite);
                        if (!string.IsNullOrEmpty(TextSettings.TextName))
                            style.Font = new FontDescriptor(TextSettings.TextName, false, false, 0, 34);
                        style.XScale = TextSettings.TextCompression;
                        style.ObliquingAngle = TextSettings.TextAngle * Math.PI / 180;
                        style.TextSize = TextSettings.TextHeight;
                    }
                    tr.Commit();
                }
            });
        }

        /// <summary>
        /// Writes the new mounting and cabling heights of the changed symbol types into the XML of
        /// every placed symbol of those types in the listed drawings, and stores the symbols back.
        /// </summary>
        private void ChangeDwgFilesUGOs(List<string> DwgList, List<UgoChanges> Changes)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                List<string> paths = new List<string>();
                foreach (string nameDwg in DwgList)
                    paths.Add(BaseUtils.GetDwgID(Globals.project_path + "\\Dwg\\" + nameDwg).ToLowerInvariant());

                XmlDocument xml = new XmlDocument();
                bool changed = false;
                foreach (UgoRecord ugo in Globals.UgoList)
                {
                    if (ugo == null || !paths.Contains(ugo.DwgID.ToLowerInvariant()))
                        continue;
                    UgoChanges change = Changes.Find(item => item.id == ugo.EquipmentID);
                    if (change == null)
                        continue;
                    xml.LoadXml(ugo.XmlContent);
                    XmlNode node = xml.DocumentElement;
                    if (!string.IsNullOrEmpty(change.mount_height))
                        XmlUtils.SetAttributValue(node, "mounting_height", change.mount_height);
                    if (!string.IsNullOrEmpty(change.cabel_height))
                        XmlUtils.SetAttributValue(node, "cabling_height", change.cabel_height);
                    if (node.OuterXml != ugo.XmlContent)
                    {
                        ugo.XmlContent = node.OuterXml;
                        ugo.IsChanged = true;
                        changed = true;
                    }
                }
                if (changed)
                    BaseUtils.UpdateDwg(null, null, Globals.UgoList, null, null, null);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
