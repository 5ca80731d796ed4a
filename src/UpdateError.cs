using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Tells the user that this version has to be replaced: the message, the list of changes and
    /// the download link. It only informs; closing it is the only action, and it lets nothing
    /// else go on.
    /// </summary>
    public partial class UpdateError : Form
    {
        private readonly string DownloadLink;
        private readonly string MessageText;
        private readonly string Description;

        public UpdateError(string downloadLink, string message, string description)
        {
            InitializeComponent();
            DownloadLink = downloadLink ?? "";
            MessageText = message ?? "";
            Description = description ?? "";
        }

        private void UpdateError_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            lblMessage.Text = MessageText;
            txtDescription.Text = Description;
            linkDownload.Text = DownloadLink;
            btnClose.Focus();
        }

        private void LinkDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (DownloadLink == "")
                return;
            linkDownload.LinkVisited = true;
            // The link opens in the system's browser.
            Process.Start(Globals.ShellStartInfo(DownloadLink));
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void UpdateError_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
