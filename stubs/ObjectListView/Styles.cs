// Replacement for the ObjectListView library (namespace BrightIdeasSoftware), written for this project.
// Style and renderer components that a form's designer creates and configures (FrmUgoEdit).
// They hold their settings for the lists that use them; here no list is given them, so they draw nothing.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Font and colours of a cell.</summary>
    public class CellStyle
    {
        public Font Font { get; set; }
        public FontStyle FontStyle { get; set; }
        public Color ForeColor { get; set; }
    }

    /// <summary>How hyperlink cells look: normal, under the mouse, visited.</summary>
    public class HyperlinkStyle : Component
    {
        public CellStyle Normal { get; set; } = new CellStyle();
        public CellStyle Over { get; set; } = new CellStyle();
        public CellStyle Visited { get; set; } = new CellStyle();
        public Cursor OverCursor { get; set; } = Cursors.Hand;
    }

    /// <summary>A renderer that draws a cell's value as a row of images (the form only creates it).</summary>
    public class MultiImageRenderer : Component
    {
    }
}
