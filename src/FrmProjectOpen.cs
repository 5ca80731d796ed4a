/*
 * Lists the registered projects from the shared global settings XML and lets the user open, add,
 * create, edit or delete them, using AutoCAD's dialog hosting for the child forms. On Shown, the
 * grid is filled from the `project` entries in `Globals.xmlGlobalBC`. The action methods all work
 * on the grid's current row and on that same XML document, and they save it back to the path
 * `Globals.GlobalBC` after changing it. Opening or adding a project sets `Globals.project_path`,
 * writes it into `current_project`, calls `Globals.StartProject(false)`, closes this form and
 * shows the project manager if `Globals.project_is_started` became true.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TelroVex.Properties;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    public partial class FrmProjectOpen : Form
    {
        /// <summary>
        /// The Designer code wires the toolbar buttons, the bottom buttons, grid double-click,
        /// Shown and KeyDown to the handlers below.
        /// </summary>
        public FrmProjectOpen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the grid only once the form is on screen. Column 0 gets a running number starting
        /// at 1, column 1 the name and column 2 the folder.
        /// </summary>
        private void FrmProjectOpen_Shown(object sender, EventArgs e)
        {
            Icon = Resources.favicon;
            // When the global file is absent, no rows are added, the grid stays empty, and the
            // open, edit and delete actions find no current cell.
            if (File.Exists(Globals.GlobalBC))
            {
                XmlUtils.CheckGlobalBC();

                XmlNode node;
                XmlElement root = Globals.xmlGlobalBC.DocumentElement;
                XmlNodeList nodeList = root.SelectNodes("//project");
                foreach (XmlNode nodeProj in nodeList)
                {
                    string projectName = "";
                    string projectFolder = "";

                    node = nodeProj.SelectSingleNode("project_name");
                    if (node != null)
                        projectName = node.InnerText;

                    node = nodeProj.SelectSingleNode("project_folder");
                    if (node != null)
                        projectFolder = node.InnerText;

                    // An entry is skipped if its name or folder is empty or its folder no longer
                    // exists on disk. The number for each row is the count of rows added so far
                    // plus one, so the numbering has no gaps for skipped entries.
                    if (projectName != "" && projectFolder != "" && Directory.Exists(projectFolder))
                    {
                        this.dgvDwg.Rows.Add(this.dgvDwg.Rows.Count + 1, projectName, projectFolder);
                    }
                }
            }
            // Selecting the first cell makes it the current cell, which the open, edit and delete
            // actions rely on.
            if (this.dgvDwg.RowCount > 0)
                this.dgvDwg[0, 0].Selected = true;
        }

        /// <summary>
        /// The Designer sets KeyPreview, so this form sees keys before the focused control does.
        /// </summary>
        private void FrmProjectOpen_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                return;
            }

            // The Add, Enter and Delete shortcuts work only while the grid has focus, so they do
            // not fire while another control has focus.
            if (ActiveControl == dgvDwg)
            {
                // Keys.Add is the numeric keypad plus key, not the main keyboard plus key.
                if (e.KeyCode == Keys.Add)
                {
                    CreateProject();
                }
                else if (e.KeyCode == Keys.Enter)
                {
                    OpenProject();
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    ProjectDelete();
                }
            }
        }

        private void BtnCreateProject_Click(object sender, EventArgs e)
        {
            CreateProject();
        }

        /// <summary>
        /// This handler is wired to the toolbar's add-existing button and runs AddProject, not
        /// OpenProject.
        /// </summary>
        private void BtnOpenProject_Click(object sender, EventArgs e)
        {
            AddProject();
        }

        /// <summary>
        /// Closes this list only when the create form reports success. Cancelling the create form
        /// leaves this list open.
        /// </summary>
        private void ProjectCreate_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            FrmProjectCreate projForm = sender as FrmProjectCreate;
            if (projForm.IsOK)
            {
                Close();
            }
        }

        private void TvProjects_DoubleClick(object sender, EventArgs e)
        {
            OpenProject();
        }

        private void BtnOpen_Click(object sender, EventArgs e)
        {
            OpenProject();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnDeleteProject_Click(object sender, EventArgs e)
        {
            ProjectDelete();
        }

        private void BtnEditProject_Click(object sender, EventArgs e)
        {
            ProjectEdit();
        }

        /// <summary>
        /// The create form is modeless, so this call returns at once. Whether this form closes is
        /// decided later, in the FormClosing handler.
        /// </summary>
        private void CreateProject()
        {
            var projForm = new FrmProjectCreate();
            projForm.FormClosing += ProjectCreate_OnFormClosing;
            Application.ShowModelessDialog(projForm);
        }

        /// <summary>
        /// Registers an existing .bcad project file in the global list, makes it current and starts
        /// it.
        /// </summary>
        private void AddProject()
        {
            using (OpenFileDialog projDlg = new OpenFileDialog())
            {
                // The list form is hidden before the file dialog is shown, and it is not shown
                // again in this method.
                Hide();

                projDlg.Title = "Открыть проект";
                projDlg.Filter = "Files (*.bcad) | *.bcad";

                if (projDlg.ShowDialog() == DialogResult.OK)
                {
                    XmlNode node;
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(projDlg.FileName);

                    string projectDir = "";
                    node = xmlDoc.SelectSingleNode("//project_folder");
                    // Surrounding double quotes are stripped from the stored folder and name.
                    if (node != null)
                        projectDir = node.InnerText.Trim('"');

                    string projectName = "";
                    node = xmlDoc.SelectSingleNode("//project_name");
                    if (node != null)
                        projectName = node.InnerText.Trim('"');

                    //Если проект был перемещён, то перезапишем путь проекта
                    if (projDlg.FileName != projectDir + @"BCP.bcad")
                    {
                        // Reached when the chosen file path is not the stored folder plus
                        // BCP.bcad. For example, stored C:\P\ and chosen C:\P\BCP.bcad match, so
                        // the file is left alone. Stored C:\P gives C:\PBCP.bcad, which does not
                        // match, so the folder is reset to C:\P and the .bcad file is saved.
                        projectDir = Path.GetDirectoryName(projDlg.FileName);
                        node = xmlDoc.SelectSingleNode("//project_folder");
                        if (node != null)
                            node.InnerText = projectDir;
                        xmlDoc.Save(projDlg.FileName);
                    }

                    XmlElement root = Globals.xmlGlobalBC.DocumentElement;
                    // If the global file has no project_list element, the project is neither
                    // registered nor started, and the form just closes.
                    XmlNode nodeProjList = root.SelectSingleNode("//project_list");
                    if (nodeProjList != null)
                    {
                        bool hasExist = false;
                        XmlNodeList nodeList = root.SelectNodes("//project_list//project_folder");
                        if (nodeList != null)
                        {
                            foreach (XmlNode nodeProj in nodeList)
                            {
                                // Folders are compared case-insensitively, so C:\P and c:\p count
                                // as the same project and no second entry is added.
                                if (projectDir.ToLower() == nodeProj.InnerText.ToLower())
                                {
                                    hasExist = true;
                                    break;
                                }
                            }
                        }

                        Globals.project_path = projectDir;
                        if (!hasExist)
                        {
                            XmlElement elPrName = Globals.xmlGlobalBC.CreateElement("project_name");
                            elPrName.InnerText = projectName;
                            XmlElement elPrFolder = Globals.xmlGlobalBC.CreateElement("project_folder");
                            elPrFolder.InnerText = projectDir;
                            XmlElement elProj = Globals.xmlGlobalBC.CreateElement("project");
                            elProj.InnerText = "";
                            elProj.AppendChild(elPrName);
                            elProj.AppendChild(elPrFolder);
                            // The new entry goes first, so the grid, which follows document order,
                            // shows the newest project at the top.
                            if (nodeProjList.ChildNodes.Count == 0)
                                nodeProjList.AppendChild(elProj);
                            else
                                nodeProjList.InsertBefore(elProj, nodeProjList.ChildNodes[0]);
                        }

                        XmlNode curPathXmlNode = Globals.xmlGlobalBC.SelectSingleNode("//current_project");
                        if (curPathXmlNode != null) curPathXmlNode.InnerText = Globals.project_path;
                        Globals.xmlGlobalBC.Save(Globals.GlobalBC);
                        // A failure while starting is shown with its stack trace rather than
                        // thrown. The form still closes afterwards.
                        try
                        {
                            Globals.StartProject(false);
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                        }
                    }

                    Close();

                    // The project manager is shown only if StartProject set the started flag. This
                    // check runs after this form has closed.
                    if (Globals.project_is_started)
                    {
                        var projMng = new FrmProjectManager();
                        Application.ShowModelessDialog(projMng);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the edit form for the current row. It passes the row's name and folder from
        /// columns 1 and 2 in the edit form's old_project_name and old_project_path fields.
        /// </summary>
        private void ProjectEdit()
        {
            // CurrentCell is null when the grid has no rows.
            if (dgvDwg.CurrentCell == null)
                return;

            var row_index = dgvDwg.CurrentCell.RowIndex;
            if (row_index >= 0)
            {
                FrmProjectEdit projForm = new FrmProjectEdit();
                projForm.old_project_name = (string)dgvDwg[1, row_index].Value;
                projForm.old_project_path = (string)dgvDwg[2, row_index].Value;
                projForm.FormClosing += ProjectEdit_OnFormClosing;
                Application.ShowModalDialog(projForm);
            }
        }

        /// <summary>
        /// On a successful edit, the current row is set to whatever values the edit form holds in
        /// its old_project_name and old_project_path fields when it closes. The global XML is not
        /// touched here.
        /// </summary>
        private void ProjectEdit_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            FrmProjectEdit projForm = sender as FrmProjectEdit;
            if (projForm.IsOK)
            {
                string oldProjName = projForm.old_project_name;
                string oldProjPath = projForm.old_project_path;

                var row_index = dgvDwg.CurrentCell.RowIndex;
                if (row_index >= 0)
                {
                    dgvDwg[1, row_index].Value = oldProjName;
                    dgvDwg[2, row_index].Value = oldProjPath;
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the current project from the global list and the grid, and
        /// optionally deletes its folder from disk.
        /// </summary>
        private void ProjectDelete()
        {
            if (dgvDwg.CurrentCell == null)
                return;

            var row_index = dgvDwg.CurrentCell.RowIndex;
            if (row_index >= 0)
            {
                var frmDel = new FrmProjectDelete();
                frmDel.Text = @"TelroVex - Удаление проекта";
                frmDel.CheckBoxText = @"Удалить проект с диска";
                // The project name is read from column 1 and shown in upper case in the
                // confirmation text.
                frmDel.MessageText =
                    @"Проект " + dgvDwg[1, row_index].Value.ToString().ToUpper() +
                    @" и все его файлы будет удалён. Продолжить выполнение действия?";
                Application.ShowModalDialog(frmDel);

                // The dialog is modal, so its IsDelete and DeleteFiles results are ready when the
                // call returns. Declining leaves everything unchanged.
                bool isDelete = frmDel.IsDelete;
                if (!isDelete)
                    return;

                bool deleteFiles = frmDel.DeleteFiles;

                string projDir = (string)dgvDwg[2, row_index].Value;

                DirectoryInfo diPath = new DirectoryInfo(projDir);
                if (diPath != null)
                {
                    // Deletes top-level files first, then each subfolder with its contents, then
                    // the folder itself. If the folder is already gone, disk deletion is skipped
                    // silently.
                    if (deleteFiles && Directory.Exists(projDir))
                    {
                        foreach (FileInfo file in diPath.GetFiles())
                        {
                            file.Delete();
                        }

                        foreach (DirectoryInfo subDir in diPath.GetDirectories())
                        {
                            subDir.Delete(true);
                        }

                        diPath.Delete(true);
                    }
                }

                if (File.Exists(Globals.GlobalBC))
                {
                    XmlNode node;
                    XmlElement root = Globals.xmlGlobalBC.DocumentElement;
                    XmlNodeList nodeList = root.SelectNodes("//project");

                    foreach (XmlNode nodeProj in nodeList)
                    {
                        string projectFolder = "";
                        node = nodeProj.SelectSingleNode("project_folder");
                        if (node != null)
                            projectFolder = node.InnerText;
                        // This match is exact and case-sensitive, unlike AddProject's duplicate
                        // check. Only the first matching entry is removed.
                        if (projectFolder == projDir)
                        {
                            nodeProj.ParentNode.RemoveChild(nodeProj);
                            break;
                        }
                    }
                    Globals.xmlGlobalBC.Save(Globals.GlobalBC);
                }

                // Deleting any project clears the current project to none, even if another project
                // was current, and the global file is saved again.
                Globals.project_path = "none";
                XmlNode curPathXmlNode = Globals.xmlGlobalBC.SelectSingleNode("//current_project");
                if (curPathXmlNode != null) curPathXmlNode.InnerText = Globals.project_path;
                Globals.xmlGlobalBC.Save(Globals.GlobalBC);

                if (row_index >= 0)
                {
                    dgvDwg.Rows.RemoveAt(row_index);
                }

                // Renumbers column 0 so numbering stays gap-free. For example, deleting row 2 of
                // rows 1, 2 and 3 leaves rows numbered 1 and 2.
                if (dgvDwg.Rows.Count > 0)
                {
                    for (int i = 0; i < dgvDwg.Rows.Count; i++)
                    {
                        dgvDwg[0, i].Value = i + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the current row's project current, moves its entry to the front of the global
        /// list, saves, starts it, and hands over to the project manager.
        /// </summary>
        private void OpenProject()
        {
            // With no rows there is no current cell, so an error message is shown instead.
            if (dgvDwg.CurrentCell == null)
            {
                MessageBox.Show(@"Нет проектов. Создайте проект.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var row_index = dgvDwg.CurrentCell.RowIndex;
            if (row_index >= 0)
            {
                // Hides the form and pumps pending messages so the window disappears before the
                // possibly long StartProject call.
                Visible = false;
                System.Windows.Forms.Application.DoEvents();

                try
                {
                    // The wait cursor is reset in the finally block, even if saving or starting
                    // throws.
                    Cursor.Current = Cursors.WaitCursor;

                    // The folder in column 2 becomes both Globals.project_path and the
                    // current_project value saved in the global file.
                    Globals.project_path = (string)dgvDwg[2, row_index].Value;
                    XmlNode curPathXmlNode = Globals.xmlGlobalBC.SelectSingleNode("//current_project");
                    if (curPathXmlNode != null) curPathXmlNode.InnerText = Globals.project_path;

                    XmlNode node;
                    XmlElement root = Globals.xmlGlobalBC.DocumentElement;
                    //Удаляем из GlobalBC
                    XmlNode nodeProjList = root.SelectSingleNode("//project_list");
                    XmlNodeList nodeList = root.SelectNodes("//project");
                    foreach (XmlNode nodeProj in nodeList)
                    {
                        string projectName = "";
                        string projectFolder = "";

                        node = nodeProj.SelectSingleNode("project_name");
                        if (node != null)
                            projectName = node.InnerText;

                        node = nodeProj.SelectSingleNode("project_folder");
                        if (node != null)
                            projectFolder = node.InnerText;

                        // Folder match is exact and case-sensitive. If no entry matches, the list
                        // order is left unchanged.
                        if (projectFolder == Globals.project_path)
                        {
                            // The entry is removed and replaced by a new one at the front that
                            // holds only project_name and project_folder. If project_list is
                            // missing, the entry is removed but not re-added.
                            nodeProj.ParentNode.RemoveChild(nodeProj);
                            if (nodeProjList == null)
                                break;

                            XmlElement elPrName = Globals.xmlGlobalBC.CreateElement("project_name");
                            elPrName.InnerText = projectName;
                            XmlElement elPrFolder = Globals.xmlGlobalBC.CreateElement("project_folder");
                            elPrFolder.InnerText = projectFolder;
                            XmlElement elProj = Globals.xmlGlobalBC.CreateElement("project");
                            elProj.InnerText = "";
                            elProj.AppendChild(elPrName);
                            elProj.AppendChild(elPrFolder);
                            nodeProjList.PrependChild(elProj);
                            break;
                        }
                    }

                    Globals.xmlGlobalBC.Save(Globals.GlobalBC);
                    try
                    {
                        Globals.StartProject(false);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                    }

                    // Closing happens before the project manager appears, whether or not
                    // StartProject threw.
                    Close();

                    if (Globals.project_is_started)
                    {
                        var projMng = new FrmProjectManager();
                        Application.ShowModelessDialog(projMng);
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }
    }
}
