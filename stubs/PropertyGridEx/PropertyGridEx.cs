// Replacement for the PropertyGridEx control (namespace PropertyGridExEspace), written for this project.
// PropertyGridEx: a WinForms PropertyGrid that, with ShowCustomProperties, shows the properties
// added to its Item collection (id, category, label, value, read-only, description, visible)
// instead of an object's own properties. Edits go back into the CustomProperty values.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PropertyGridExEspace
{
    public class PropertyGridEx : PropertyGrid
    {
        private readonly CustomPropertyCollection item = new CustomPropertyCollection();
        private bool showCustomProperties;
        private bool drawFlatToolbar;
        private Label docCommentTitle;
        private Label docCommentDescription;
        private ToolStrip toolStrip;

        /// <summary>The properties the grid shows when ShowCustomProperties is set.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomPropertyCollection Item => item;

        /// <summary>Shows the Item collection as the grid's object.</summary>
        public bool ShowCustomProperties
        {
            get => showCustomProperties;
            set
            {
                showCustomProperties = value;
                if (value)
                    SelectedObject = item;
            }
        }

        /// <summary>Draws the toolbar flat (system look) instead of with gradients.</summary>
        public bool DrawFlatToolbar
        {
            get => drawFlatToolbar;
            set
            {
                drawFlatToolbar = value;
                ToolStrip.RenderMode = value ? ToolStripRenderMode.System : ToolStripRenderMode.ManagerRenderMode;
            }
        }

        /// <summary>The grid's toolbar.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolStrip ToolStrip
        {
            get
            {
                if (toolStrip == null)
                    toolStrip = Controls.OfType<ToolStrip>().FirstOrDefault() ?? new ToolStrip();
                return toolStrip;
            }
        }

        /// <summary>The title label of the help area.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Label DocCommentTitle
        {
            get
            {
                FindDocCommentLabels();
                return docCommentTitle;
            }
        }

        /// <summary>The description label of the help area.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Label DocCommentDescription
        {
            get
            {
                FindDocCommentLabels();
                return docCommentDescription;
            }
        }

        /// <summary>An image for the help area, beside its title and description.</summary>
        public Image DocCommentImage { get; set; }

        /// <summary>
        /// The help area is the grid's panel holding two labels, title then description; a grid
        /// built without one gets labels of its own.
        /// </summary>
        private void FindDocCommentLabels()
        {
            if (docCommentTitle != null)
                return;
            foreach (Control control in Controls)
            {
                Label[] labels = control.Controls.OfType<Label>().ToArray();
                if (!(control is ToolStrip) && labels.Length >= 2)
                {
                    docCommentTitle = labels[0];
                    docCommentDescription = labels[1];
                    return;
                }
            }
            docCommentTitle = new Label();
            docCommentDescription = new Label();
        }

        /// <summary>Shows the current Item values again.</summary>
        public override void Refresh()
        {
            // Selecting the collection anew makes the grid read its properties and values again.
            if (showCustomProperties)
            {
                SelectedObject = null;
                SelectedObject = item;
            }
            base.Refresh();
        }
    }
}
