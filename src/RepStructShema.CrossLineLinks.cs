using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Tree building and the cross-line links of the structure schema.
    /// </summary>
    static partial class RepStructShema
    {
        // Узел УГО для дерева схемы, как его строит BuildSegment
        private static TreeNode NewUgoNode(UGO Ugo, SectionRecord Section, string LineName)
        {
            StructUGOPosition UGO_Position = new StructUGOPosition();
            TreeNode NodeUgo = new TreeNode();
            NodeUgo.Text = Ugo.Name;
            UGO_Position.Handle = Ugo.Handle;
            UGO_Position.NAME = Ugo.Name;
            UGO_Position.IsFirst = Ugo.IsFirst;
            UGO_Position.IsLast = Ugo.IsLast;
            UGO_Position.Acronym = Ugo.Acronym;
            UGO_Position.PositNumber = Ugo.PositNumber;
            UGO_Position.X = 0;
            UGO_Position.Y = 0;
            UGO_Position.OffsetY = 0;
            UGO_Position.IsLink = false;
            UGO_Position.LineName = LineName;
            UGO_Position.SectionHandle = Section.Handle;
            UGO_Position.Lines.Add(LineName);
            NodeUgo.Tag = UGO_Position;
            return NodeUgo;
        }

        /// <summary>
        /// Puts a device that is not yet in the tree under the node of its line, or, when the line
        /// is not in the tree either, at the head of a new "&lt;tree&gt;" root.
        /// </summary>
        public static void AddUGO_to_Tree(TreeView Tree, UGO Ugo, SectionRecord Section, string LineName)
        {
            if (Ugo == null || string.IsNullOrEmpty(Ugo.Handle) || FindTreeNodeByHandle(Ugo.Handle, Tree) != null)
                return;
            TreeNode NodeUgo = NewUgoNode(Ugo, Section, LineName);
            TreeNode NodeLine = FindLineByName(LineName, Tree);
            if (NodeLine != null)
            {
                NodeLine.Nodes.Add(NodeUgo);
            }
            else
            {
                TreeNode UGO_Root_Node = new TreeNode();
                UGO_Root_Node.Tag = null;
                UGO_Root_Node.Text = "<tree>";
                Tree.Nodes.Add(UGO_Root_Node);
                UGO_Root_Node.Nodes.Add(NodeUgo);
            }
        }

        /// <summary>
        /// Hangs another line that passes through the device under the device's node, as a line
        /// node of its own, once.
        /// </summary>
        public static void AddLineNodeToUgo(UGO Ugo, string LineName, TreeView Tree)
        {
            if (Ugo == null || string.IsNullOrEmpty(Ugo.Handle))
                return;
            TreeNode NodeUgo = FindTreeNodeByHandle(Ugo.Handle, Tree);
            if (NodeUgo == null)
                return;
            if (FindLineByName_Children(NodeUgo, LineName) != null)
                return;
            StructLinePosition LinePosition = new StructLinePosition();
            LinePosition.LineName = LineName;
            TreeNode NodeLine = new TreeNode();
            NodeLine.Text = "{" + LineName + "}";
            NodeLine.Tag = LinePosition;
            NodeUgo.Nodes.Add(NodeLine);
            if (NodeUgo.Tag is StructUGOPosition position && !position.Lines.Contains(LineName))
                position.Lines.Add(LineName);
        }

        /// <summary>
        /// Keeps one segment per other line among the segments gathered at a device, so that each
        /// other line is linked to it once.
        /// </summary>
        public static void DeleteSegments(ref List<CabelLine> Segments, string UGO_Handle)
        {
            List<CabelLine> kept = new List<CabelLine>();
            List<string> lines = new List<string>();
            foreach (CabelLine Segment in Segments)
            {
                if (Segment.UGO_1.Handle != UGO_Handle && Segment.UGO_2.Handle != UGO_Handle)
                    continue;
                if (lines.Contains(Segment.LineName))
                    continue;
                lines.Add(Segment.LineName);
                kept.Add(Segment);
            }
            Segments = kept;
        }

        /// <summary>
        /// Links a device to the other lines that pass through it: for each such line (once) a
        /// segment is drawn from the device to the first device of that line's short list.
        /// </summary>
        public static void DrawNeighbor(bool Draw, TreeNode NodeUGO, TreeView tree_section, Document doc, Transaction tr,
            SectionRecord Section, double Scale, ObjectId TextStyleID, bool IsFull, string Coeff,
            List<StructUGOPosition> UGOPositions, ref List<string> SegmentPositions,
            ref List<StructLinePosition> LinePositions, ref List<StructLines> Lines)
        {
            if (!(NodeUGO.Tag is StructUGOPosition))
                return;
            string UGO_Handle = ((StructUGOPosition)NodeUGO.Tag).Handle;
            if (string.IsNullOrEmpty(UGO_Handle))
                return;
            StructUGOPosition own = (StructUGOPosition)NodeUGO.Tag;
            StructLayer PositionLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

            List<CabelLine> CloseSegments = new List<CabelLine>();
            foreach (CABEL_BY_LINE CurrentSection in Section.Cabels)
            {
                foreach (CabelLine Segment in CurrentSection.Segments)
                {
                    if (Segment.LineName != own.LineName &&
                        (Segment.UGO_1.Handle == UGO_Handle || Segment.UGO_2.Handle == UGO_Handle))
                    {
                        CloseSegments.Add(Segment);
                    }
                }
            }
            DeleteSegments(ref CloseSegments, UGO_Handle);

            foreach (CabelLine Close in CloseSegments)
            {
                CABEL_BY_LINE cCabel = Section.Cabels.Find(Item => Item.LineName == Close.LineName);
                if (cCabel != null && cCabel.Short_UGO_list.Count > 0 && cCabel.Short_UGO_list[0].Handle != UGO_Handle)
                {
                    DrawSegment(Draw, tree_section, doc, tr, Section, Close.LineName, UGO_Handle, cCabel.Short_UGO_list[0].Handle, Scale, TextStyleID, PositionLayer.LayerName, IsFull, Coeff, UGOPositions, ref SegmentPositions, ref LinePositions, ref Lines);
                }
            }
        }
    }
}
