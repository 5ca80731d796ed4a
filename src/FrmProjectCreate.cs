using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    /// <summary>
    /// Creates a project: a folder named after the project under the chosen catalogue, with its
    /// Dwg, Docs, Xml and Backups subfolders and the project file; the project is added to the
    /// top of the global project list, made current and started. IsOK is set only when all of
    /// that was done; FrmProjectOpen reads it in its FormClosing handler and then closes too.
    /// </summary>
    public partial class FrmProjectCreate : Form
    {
        public bool IsOK;

        public FrmProjectCreate()
        {
            InitializeComponent();
        }

        private void FrmProjectCreate_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            // The global settings file may have been created on this start without being loaded.
            if (Globals.xmlGlobalBC.DocumentElement == null && File.Exists(Globals.GlobalBC))
                Globals.xmlGlobalBC.Load(Globals.GlobalBC);
            string folder = "";
            XmlNode node = Globals.xmlGlobalBC.SelectSingleNode("//default_project_folder");
            if (node != null)
                folder = node.InnerText;
            edtProjectFolder.Text = folder;
            CheckButtons();
            edtProjectName.Focus();
        }

        private void CheckButtons()
        {
            btnCreate.Enabled = edtProjectName.Text.Trim() != "" && edtProjectFolder.Text.Trim() != "";
            edtProjectPath.Text = ProjectDir();
        }

        /// <summary>
        /// The project's own folder: the chosen catalogue plus the project name.
        /// </summary>
        private string ProjectDir()
        {
            string name = edtProjectName.Text.Trim();
            string folder = edtProjectFolder.Text.Trim().TrimEnd('\\');
            if (name == "" || folder == "")
                return "";
            return folder + "\\" + name;
        }

        private void EdtProjectName_TextChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        private void EdtProjectFolder_TextChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        private void BtnSelectFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Каталог для проекта";
                if (Directory.Exists(edtProjectFolder.Text))
                    dlg.SelectedPath = edtProjectFolder.Text;
                if (dlg.ShowDialog() == DialogResult.OK)
                    edtProjectFolder.Text = dlg.SelectedPath;
            }
        }

        private void BtnCreate_Click(object sender, EventArgs e)
        {
            string projectName = edtProjectName.Text.Trim();
            string projectDir = ProjectDir();
            if (projectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(@"Имя проекта содержит недопустимые символы.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (File.Exists(projectDir + "\\" + Globals.ProjectFileName))
            {
                MessageBox.Show(@"В каталоге " + projectDir + @" уже есть проект.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                CreateProjectFiles(projectName, projectDir);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(@"Не удалось создать проект: " + ex.Message, @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The new project goes first in the list, as an opened one does, and becomes current.
            XmlElement root = Globals.xmlGlobalBC.DocumentElement;
            XmlNode nodeProjList = root.SelectSingleNode("//project_list");
            if (nodeProjList != null)
            {
                XmlElement elPrName = Globals.xmlGlobalBC.CreateElement("project_name");
                elPrName.InnerText = projectName;
                XmlElement elPrFolder = Globals.xmlGlobalBC.CreateElement("project_folder");
                elPrFolder.InnerText = projectDir;
                XmlElement elProj = Globals.xmlGlobalBC.CreateElement("project");
                elProj.AppendChild(elPrName);
                elProj.AppendChild(elPrFolder);
                nodeProjList.PrependChild(elProj);
            }
            Globals.project_path = projectDir;
            XmlNode curPathXmlNode = Globals.xmlGlobalBC.SelectSingleNode("//current_project");
            if (curPathXmlNode != null) curPathXmlNode.InnerText = Globals.project_path;
            Globals.xmlGlobalBC.Save(Globals.GlobalBC);

            IsOK = true;
            Visible = false;
            System.Windows.Forms.Application.DoEvents();
            try
            {
                Globals.StartProject(false);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
            Close();

            if (Globals.project_is_started)
            {
                var projMng = new FrmProjectManager();
                Application.ShowModelessDialog(projMng);
            }
        }

        /// <summary>
        /// Makes the folders and the project file. The catalogue files of the install folder's Xml
        /// folder are copied into the project's Xml folder, which the project keeps as its own.
        /// </summary>
        private static void CreateProjectFiles(string projectName, string projectDir)
        {
            Directory.CreateDirectory(projectDir);
            Directory.CreateDirectory(projectDir + "\\Dwg");
            Directory.CreateDirectory(projectDir + "\\Docs");
            Directory.CreateDirectory(projectDir + "\\Xml");
            Directory.CreateDirectory(projectDir + "\\Backups");

            string installXml = Globals.install_path + "\\Xml";
            if (Directory.Exists(installXml))
            {
                foreach (string file in Directory.GetFiles(installXml, "*.xml"))
                {
                    string target = projectDir + "\\Xml\\" + Path.GetFileName(file);
                    if (!File.Exists(target))
                        File.Copy(file, target);
                }
            }

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement project = doc.CreateElement("project");
            XmlElement name = doc.CreateElement("project_name");
            name.InnerText = projectName;
            project.AppendChild(name);
            XmlElement folder = doc.CreateElement("project_folder");
            folder.InnerText = projectDir;
            project.AppendChild(folder);
            doc.AppendChild(project);
            doc.Save(projectDir + "\\" + Globals.ProjectFileName);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmProjectCreate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
