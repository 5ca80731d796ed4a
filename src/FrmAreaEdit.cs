using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Renames an area. The caller sets AreaName, shows the dialog modally and reads AreaName
    /// back: OK stores the typed name, Cancel leaves AreaName as it was given.
    /// </summary>
    public partial class FrmAreaEdit : Form
    {
        public string AreaName = "";

        public FrmAreaEdit()
        {
            InitializeComponent();
        }

        private void FrmAreaEdit_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            edtAreaName.Text = AreaName;
            edtAreaName.SelectAll();
            edtAreaName.Focus();
        }

        private void EdtAreaName_TextChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = edtAreaName.Text.Trim().Length > 0;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            AreaName = edtAreaName.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FrmAreaEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
