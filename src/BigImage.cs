using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Floating preview of a symbol picture for the insert window (InsertBLocks). The owner sets
    /// Size, Location and Ygo_img.Image and shows or hides it; mouse is true while the pointer is
    /// over the preview, so that moving onto it from the thumbnail does not hide it.
    /// </summary>
    public partial class BigImage : Form
    {
        public bool mouse;

        public BigImage()
        {
            InitializeComponent();
        }

        // The preview is shown without taking the focus from the insert window.
        protected override bool ShowWithoutActivation => true;

        private void Ygo_img_MouseEnter(object sender, EventArgs e)
        {
            mouse = true;
        }

        private void Ygo_img_MouseLeave(object sender, EventArgs e)
        {
            mouse = false;
            // Leaving the preview ends it the same way leaving the thumbnail does.
            if (InsertBLocks.Big_Img_act != "Hide")
            {
                InsertBLocks.Big_Img_act = "Hide";
                InsertBLocks.last_pic_name = "";
                Hide();
            }
        }
    }
}
