using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Line properties window. RepStructShema.TreeHelpers.cs imports it with "using static"; nothing of it
    /// is called there, and no code opens it.
    /// </summary>
    public partial class LinePropertyForm : Form
    {
        public LinePropertyForm()
        {
            InitializeComponent();
        }
    }
}
