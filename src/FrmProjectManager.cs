/*
 * Shows the current project and keeps its drawing list and the project file in step. Each action
 * that changes drawings loads the project file, edits it and saves it at once, then calls
 * FillDwgList, which reads the list back through XmlUtils and rebuilds both the grid and
 * Globals.DwgList. Because the file is always the source, the grid never holds changes that are
 * not already saved. CheckButtons reruns after each rebuild and on each selection change, so the
 * open and remove buttons follow the grid. Drawings are opened through OpenDwg, whether from a
 * button or a double-click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    /// <summary>
    /// The open project: its name and folder and the list of its drawings (the project_file
    /// entries of the project file, files in project_path\Dwg). Drawings are created, added,
    /// opened and taken out of the project here, and each drawing's units and print scale are
    /// edited as "from:to" ratios, which GetDwgParams turns into the drawing's Scale.
    /// </summary>
    public partial class FrmProjectManager : Form
    {
        public FrmProjectManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Built from Globals.project_path on every read, so it always points into whatever project
        /// is current at that moment.
        /// </summary>
        private string ProjectFile
        {
            get { return Globals.project_path + "\\" + Globals.ProjectFileName; }
        }

        private string DwgFolder
        {
            get { return Globals.project_path + "\\Dwg"; }
        }

        private void FrmProjectManager_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            edtProjectPath.Text = Globals.project_path;
            // The last folder of the path is the fallback name; for example, a path ending in
            // "\Plant" gives "Plant". A non-empty project_name in the project file replaces it.
            edtProjectName.Text = Path.GetFileName(Globals.project_path);
            if (File.Exists(ProjectFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(ProjectFile);
                XmlNode node = doc.SelectSingleNode("//project_name");
                if (node != null && node.InnerText != "")
                    edtProjectName.Text = node.InnerText;
            }
            FillDwgList();
        }

        /// <summary>
        /// One row per drawing of the project file, in its order; Globals.DwgList is brought in
        /// line with the file at the same time.
        /// </summary>
        private void FillDwgList()
        {
            List<string> dwgList = XmlUtils.GetDwgList();
            Globals.DwgList.Clear();
            Globals.DwgList.AddRange(dwgList);

            dgvDwg.Rows.Clear();
            foreach (string dwgName in dwgList)
            {
                StructDwgParam dwgParam = XmlUtils.GetDwgParams(dwgName);
                // Rows are numbered from the grid's row count before each add, so the numbers
                // follow the list order.
                dgvDwg.Rows.Add(dgvDwg.Rows.Count + 1, dwgName,
                    dwgParam.DrawingRatioFrom + ":" + dwgParam.DrawingRatioTo,
                    dwgParam.PrintRatioFrom + ":" + dwgParam.PrintRatioTo,
                    dwgParam.Scale.ToString());
            }
            CheckButtons();
        }

        private void CheckButtons()
        {
            // A row counts as chosen when rows are selected or a current cell exists; on an empty
            // grid all three buttons are off.
            bool selected = dgvDwg.SelectedRows.Count > 0 || dgvDwg.CurrentCell != null;
            btnOpenDwg.Enabled = selected && dgvDwg.Rows.Count > 0;
            btnOpen.Enabled = btnOpenDwg.Enabled;
            btnRemoveDwg.Enabled = btnOpenDwg.Enabled;
        }

        /// <summary>
        /// The file names of the selected rows, or of the current row when no row is selected.
        /// </summary>
        private List<string> SelectedDwgNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewRow row in dgvDwg.SelectedRows)
                names.Add((string)row.Cells[colFileName.Index].Value);
            // The fallback covers a grid where a cell is focused but no whole row is selected.
            if (names.Count == 0 && dgvDwg.CurrentCell != null)
                names.Add((string)dgvDwg[colFileName.Index, dgvDwg.CurrentCell.RowIndex].Value);
            return names;
        }

        /// <summary>
        /// Appends a project_file entry with every parameter SetDwgParamByName may later change:
        /// drawing units 1:1 and print scale 1:100.
        /// </summary>
        private void AddDwgEntry(string dwgName, bool isNew)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ProjectFile);
            XmlElement entry = doc.CreateElement("project_file");
            AddChild(doc, entry, "file_name", dwgName);
            AddChild(doc, entry, "is_dwg_new", isNew ? "true" : "false");
            AddChild(doc, entry, "drawing_ratio_from", "1");
            AddChild(doc, entry, "drawing_ratio_to", "1");
            AddChild(doc, entry, "print_ratio_from", "1");
            AddChild(doc, entry, "print_ratio_to", "100");
            // The entry goes last under the root, so a new drawing appears at the end of the list.
            doc.DocumentElement.AppendChild(entry);
            doc.Save(ProjectFile);
        }

        private static void AddChild(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement child = doc.CreateElement(name);
            child.InnerText = value;
            parent.AppendChild(child);
        }

        private void RemoveDwgEntry(string dwgName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ProjectFile);
            // Only the first entry with this file name is removed. The file is saved even when no
            // entry matched.
            foreach (XmlNode entry in doc.SelectNodes("//project_file"))
            {
                XmlNode name = entry.SelectSingleNode("file_name");
                if (name != null && name.InnerText == dwgName)
                {
                    entry.ParentNode.RemoveChild(entry);
                    break;
                }
            }
            doc.Save(ProjectFile);
        }

        /// <summary>
        /// Opens a drawing of the Dwg folder, or makes it the active one when it is already open.
        /// A drawing opened here gets the plug-in's event handlers, as the other project
        /// drawings do.
        /// </summary>
        private void OpenDwg(string dwgName)
        {
            string fullPath = DwgFolder + "\\" + dwgName;
            if (!File.Exists(fullPath))
            {
                MessageBox.Show(@"Файл " + fullPath + @" не найден.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Document doc = BaseUtils.FindAcadDocByName(fullPath);
            if (doc == null)
            {
                // The second argument false opens the drawing for writing, not read-only.
                doc = Application.DocumentManager.Open(fullPath, false);
                Globals.LinkEventsToDocument(doc, true);
            }
            else if (Application.DocumentManager.MdiActiveDocument != doc)
            {
                Application.DocumentManager.MdiActiveDocument = doc;
            }
        }

        private void BtnNewDwg_Click(object sender, EventArgs e)
        {
            string dwgName = tbNewDwgName.Text.Trim();
            if (dwgName == "")
            {
                MessageBox.Show(@"Введите имя нового чертежа.", @"Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tbNewDwgName.Focus();
                return;
            }
            // The extension check ignores case, so "Plan" becomes "Plan.dwg" and "Plan.DWG" stays
            // as typed.
            if (!dwgName.ToLower().EndsWith(".dwg"))
                dwgName += ".dwg";
            // The check runs after the extension is added, so the name tested is the final file
            // name.
            if (dwgName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(@"Имя чертежа содержит недопустимые символы.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string fullPath = DwgFolder + "\\" + dwgName;
            // A clash with either a file on disk or a listed name stops the creation, so no
            // existing file is overwritten.
            if (File.Exists(fullPath) || XmlUtils.GetDwgList().Contains(dwgName))
            {
                MessageBox.Show(@"Чертёж " + dwgName + @" уже есть в проекте.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Directory.CreateDirectory(DwgFolder);
            // Builds a default empty drawing with no editor document and writes it in the
            // plug-in's DWG version before the entry is added.
            using (Database db = new Database(true, true))
            {
                db.SaveAs(fullPath, Globals.DwgVersionTelrovex);
            }
            // The flag is true here, while drawings added from outside get false.
            AddDwgEntry(dwgName, true);
            tbNewDwgName.Text = "";
            FillDwgList();
            // The list is refreshed before opening, so the new row is already there when the
            // drawing becomes active.
            OpenDwg(dwgName);
        }

        /// <summary>
        /// Drawings from elsewhere are copied into the Dwg folder; a file of the same name there
        /// is not overwritten. Each added drawing is read into the project's lists.
        /// </summary>
        private void BtnAddDwg_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Добавить чертежи в проект";
                dlg.Filter = "Чертежи (*.dwg)|*.dwg";
                dlg.Multiselect = true;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                Directory.CreateDirectory(DwgFolder);
                List<string> inProject = XmlUtils.GetDwgList();
                foreach (string file in dlg.FileNames)
                {
                    string dwgName = Path.GetFileName(file);
                    string target = DwgFolder + "\\" + dwgName;
                    // Names are compared as typed, so a name already in the project or picked
                    // twice in one dialog is skipped.
                    if (inProject.Contains(dwgName))
                    {
                        MessageBox.Show(@"Чертёж " + dwgName + @" уже есть в проекте.", @"Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        continue;
                    }
                    // A file picked from inside the Dwg folder itself needs no copy. The paths are
                    // compared in full and without case, so "dwg\A.dwg" and "DWG\a.dwg" match.
                    if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                    {
                        if (File.Exists(target))
                        {
                            MessageBox.Show(@"В каталоге проекта уже есть файл " + dwgName + @".", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            continue;
                        }
                        File.Copy(file, target);
                    }
                    AddDwgEntry(dwgName, false);
                    // Adding the name here makes a second file of the same name later in this
                    // selection fall into the skip above.
                    inProject.Add(dwgName);
                    BaseUtils.ReadOneDwgFile(target, true);
                }
            }
            // The grid is refreshed once after the loop, even if every file was skipped.
            FillDwgList();
        }

        private void BtnOpenDwg_Click(object sender, EventArgs e)
        {
            // Each chosen drawing is opened in turn, so the last one opened ends up as the active
            // document.
            foreach (string dwgName in SelectedDwgNames())
                OpenDwg(dwgName);
        }

        private void DgvDwg_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (row -1) and clicks on other columns do nothing.
            if (e.RowIndex < 0 || e.ColumnIndex != colFileName.Index)
                return;
            OpenDwg((string)dgvDwg[colFileName.Index, e.RowIndex].Value);
        }

        /// <summary>
        /// Takes the drawings out of the project file; the files stay in the Dwg folder. The
        /// project's lists are then read again from the drawings that remain.
        /// </summary>
        private void BtnRemoveDwg_Click(object sender, EventArgs e)
        {
            List<string> names = SelectedDwgNames();
            if (names.Count == 0)
                return;
            if (MessageBox.Show(@"Исключить из проекта: " + string.Join(", ", names) + @"? Файлы останутся в каталоге проекта.",
                    @"Сообщение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            foreach (string dwgName in names)
                RemoveDwgEntry(dwgName);
            FillDwgList();
            // Runs after the entries are gone, so the re-read covers only the drawings still
            // listed.
            BaseUtils.ReadDwgFiles();
        }

        /// <summary>
        /// A ratio cell takes "from:to" with two positive whole numbers; anything else puts the
        /// stored ratio back.
        /// </summary>
        private void DgvDwg_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            string prefix;
            if (e.ColumnIndex == colDrawingRatio.Index)
                prefix = "drawing_ratio_";
            else if (e.ColumnIndex == colPrintRatio.Index)
                prefix = "print_ratio_";
            else
                return;

            string dwgName = (string)dgvDwg[colFileName.Index, e.RowIndex].Value;
            // Spaces are removed first, so " 1 : 50 " is read as "1:50". An empty cell becomes ""
            // and is rejected.
            string text = Convert.ToString(dgvDwg[e.ColumnIndex, e.RowIndex].Value).Replace(" ", "");
            string[] parts = text.Split(':');
            // "1:100" gives from=1 and to=100. "0:5", "1:2:3" and "1:x" fail, the first because
            // zero is not allowed and the others by part count or parse.
            if (parts.Length == 2 && int.TryParse(parts[0], out int from) && int.TryParse(parts[1], out int to) && from > 0 && to > 0)
            {
                // Both halves are written under the column's prefix, for example
                // drawing_ratio_from and drawing_ratio_to.
                XmlUtils.SetDwgParamByName(dwgName, prefix + "from", from.ToString());
                XmlUtils.SetDwgParamByName(dwgName, prefix + "to", to.ToString());
            }
            else
            {
                MessageBox.Show(@"Масштаб задаётся в виде 1:100.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The row is rewritten from the stored values in both branches. A bad entry shows the
            // old ratio again, and a good one brings its new Scale into the Scale column.
            StructDwgParam dwgParam = XmlUtils.GetDwgParams(dwgName);
            dgvDwg[colDrawingRatio.Index, e.RowIndex].Value = dwgParam.DrawingRatioFrom + ":" + dwgParam.DrawingRatioTo;
            dgvDwg[colPrintRatio.Index, e.RowIndex].Value = dwgParam.PrintRatioFrom + ":" + dwgParam.PrintRatioTo;
            dgvDwg[colScale.Index, e.RowIndex].Value = dwgParam.Scale.ToString();
        }

        private void DgvDwg_SelectionChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        private void BtnCloseProject_Click(object sender, EventArgs e)
        {
            // The form closes before BaseUtils.CloseAll is called.
            Close();
            BaseUtils.CloseAll();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmProjectManager_KeyDown(object sender, KeyEventArgs e)
        {
            // While a cell is being edited, Escape is left to the grid to cancel the edit, and the
            // form stays open.
            if (e.KeyCode == Keys.Escape && !dgvDwg.IsCurrentCellInEditMode)
                Close();
        }
    }
}
