using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// Renames a project. The caller sets old_project_name and old_project_path and shows the
    /// dialog modally; on save the new name is written to the global project list and to the
    /// project file, IsOK is set, and old_project_name/old_project_path then hold the values the
    /// caller puts back into its row.
    /// </summary>
    public partial class FrmProjectEdit : Form
    {
        public string old_project_name = "";
        public string old_project_path = "";
        public bool IsOK;

        public FrmProjectEdit()
        {
            InitializeComponent();
        }

        private void FrmProjectEdit_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            edtProjectName.Text = old_project_name;
            edtProjectPath.Text = old_project_path;
            edtProjectName.SelectAll();
            edtProjectName.Focus();
        }

        private void EdtProjectName_TextChanged(object sender, EventArgs e)
        {
            btnSave.Enabled = edtProjectName.Text.Trim() != "";
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string newName = edtProjectName.Text.Trim();
            if (newName != old_project_name)
            {
                try
                {
                    // The entry of this folder in the global project list.
                    foreach (XmlNode nodeProj in Globals.xmlGlobalBC.SelectNodes("//project"))
                    {
                        XmlNode folder = nodeProj.SelectSingleNode("project_folder");
                        if (folder != null && folder.InnerText == old_project_path)
                        {
                            XmlNode name = nodeProj.SelectSingleNode("project_name");
                            if (name == null)
                                name = nodeProj.AppendChild(Globals.xmlGlobalBC.CreateElement("project_name"));
                            name.InnerText = newName;
                            break;
                        }
                    }
                    Globals.xmlGlobalBC.Save(Globals.GlobalBC);

                    // The project file keeps its own copy of the name.
                    string projectFile = old_project_path + "\\" + Globals.ProjectFileName;
                    if (File.Exists(projectFile))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(projectFile);
                        XmlNode name = doc.SelectSingleNode("//project_name");
                        if (name != null)
                        {
                            name.InnerText = newName;
                            doc.Save(projectFile);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(@"Не удалось изменить проект: " + ex.Message, @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                old_project_name = newName;
            }
            IsOK = true;
            Close();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmProjectEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
