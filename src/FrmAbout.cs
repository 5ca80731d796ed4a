using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// О программе: the program name, its version and the folders it works with.
    /// </summary>
    public partial class FrmAbout : Form
    {
        public FrmAbout()
        {
            InitializeComponent();
        }

        private void FrmAbout_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            lblVersion.Text = "Версия: " + Globals.Tordezo_verion;
            edtInstallPath.Text = Globals.install_path;
            // "" and "none" both mean that no project is open.
            edtProjectPath.Text = (Globals.project_path == "" || Globals.project_path == "none") ? "Проект не открыт" : Globals.project_path;
            btnOk.Focus();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmAbout_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
