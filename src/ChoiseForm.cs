using System;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    /// <summary>
    /// Choice of the frame to insert (command frame-table): Form 3 or Form 5. The chosen frame
    /// dialog opens with its defaults (IsFrame = true) and inserts the frame itself.
    /// </summary>
    public partial class ChoiseForm : Form
    {
        public ChoiseForm()
        {
            InitializeComponent();
        }

        private void ChoiseForm_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            rbForm3.Checked = true;
            btnOk.Focus();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            bool form3 = rbForm3.Checked;
            Close();
            // The frame dialogs close through their buttons' DialogResult, so they are shown
            // modally.
            if (form3)
            {
                FrmFrame3 frame = new FrmFrame3();
                Application.ShowModalDialog(frame);
            }
            else
            {
                FrmFrame5 frame = new FrmFrame5();
                Application.ShowModalDialog(frame);
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ChoiseForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
