using System.Windows.Forms;

namespace TelroVex.Панели
{
    /// <summary>
    /// The wait window of BaseUtils.ReadDwgFiles: the ProgressForm bar with a caption line above
    /// it, set directly through Progress_MaxValue, Progress_Value and Progress_Caption on the
    /// thread that shows it.
    /// </summary>
    public class FrmWait : ProgressForm
    {
        private readonly Label lblCaption;

        public FrmWait() : base(0, 0, "")
        {
            lblCaption = new Label();
            lblCaption.Dock = DockStyle.Top;
            lblCaption.Height = 22;
            lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            Controls.Add(lblCaption);
            // The window keeps ProgressForm's room for the bar and grows by the caption line.
            Height += lblCaption.Height;
        }

        public int Progress_MaxValue
        {
            get => progressBar.Maximum;
            set => progressBar.Maximum = value;
        }

        public int Progress_Value
        {
            get => progressBar.Value;
            set => progressBar.Value = value;
        }

        public string Progress_Caption
        {
            get => lblCaption.Text;
            set => lblCaption.Text = value;
        }
    }
}
