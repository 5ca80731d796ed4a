/*
 * Builds a Windows Forms TreeView that shows how the cable lines of one section run through its
 * devices (UGO objects), then lays that tree out on a grid. BuildTreeOfLine first lets
 * GetShortUgoList fill each line's Short_UGO_list, then calls Build_Line once per line with two
 * lists shared by all lines: the handles of devices already expanded and the BuildLine records of
 * attachments already made. Build_Line passes device pairs to BuildSegment when BuildLines is true
 * and to BuildLink otherwise; BuildLink hands the chosen nodes to BuildLinkInternal. Node tags
 * carry the shape: StructLinePosition for line nodes, StructUGOPosition for device and link nodes,
 * and null for the "<tree>" roots. CalcNodePositions visits each root depth-first, parent before
 * children and earlier siblings first, because GetNodePositionX and GetNodePositionY read X and Y
 * values already stored on nodes above and before the current one.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TelroVex
{
    /// <summary>
    /// Здесь формируется структура схемы и из неё можно построить дерево TreeView для дальнейшего использования
    /// </summary>
    static partial class RepStructShema
    {
        /// <summary>
        /// Returns the given tree, or a new one when Tree is null, after adding the structure of
        /// every cable line of Section. BuildLines picks BuildSegment over BuildLink for each pair,
        /// and IsFull keeps every device of a line instead of the shortened list.
        /// </summary>
        public static TreeView BuildTreeOfLine(SectionRecord Section,bool BuildLines,bool IsFull,TreeView Tree)
        {
            if (Tree == null)
                Tree = new TreeView();
            List<BuildLine> SegmentPositions = new List<BuildLine>();
            List<string> UgoOfLine = new List<string>();
            // With no Cabels list nothing is added, so the result is the passed tree unchanged, or
            // an empty new one.
            if (Section.Cabels != null)
            {
                // All short device lists are filled before any line is built. GetShortUgoList
                // appends to each record's Short_UGO_list and skips handles already there, so
                // calling this again on the same section adds no duplicates.
                foreach (CABEL_BY_LINE OneLine in Section.Cabels)
                    GetShortUgoList(Section, OneLine.LineName,IsFull);
                // Both lists are created once per call and passed by ref to every line. A device
                // expanded, or an attachment recorded, while one line is built is therefore seen
                // as done when later lines are built. Because the tree grows line by line, lines
                // earlier in Cabels decide where later ones hang.
                foreach (CABEL_BY_LINE OneLine in Section.Cabels)
                    Build_Line(ref Tree, Section,
                                OneLine.LineName,
                                BuildLines,
                                ref SegmentPositions,
                                ref UgoOfLine);
            }
            return Tree;
        }
        /// <summary>
        /// Делаем имя секции из имени дома и номера этажа
        /// </summary>
        public static string GetSectionName(string HouseName, int FloorNumber)
        {
            // For example, HouseName "Block 2" and FloorNumber 5 give "Block 2, этаж 5". A null
            // HouseName becomes empty under string concatenation, giving ", этаж 5".
            return HouseName + ", этаж " + FloorNumber.ToString();
        }
        /// <summary>
        /// Adds one cable line to the tree in two phases. First it tries to hang the line's first
        /// short-list device off a device of another line that has already been expanded. Then it
        /// walks the short list pair by pair, building each pair and fanning out from every newly
        /// seen device to the segments of other lines that touch it. UgoOfLine and SegmentPositions
        /// are read and extended here and persist across the lines of one BuildTreeOfLine call.
        /// </summary>
        public static void Build_Line(ref TreeView Tree,
            SectionRecord Section,
            string LineName,
            bool BuildLines,
            ref List<BuildLine> SegmentPositions,
            ref List<string> UgoOfLine)
        {
            // There are three early exits: no cables in the section, no record named LineName, or
            // a short list that GetShortUgoList left empty. The last exit keeps the
            // Short_UGO_list[0] reads below in range.
            if (Section.Cabels.Count < 1)
                return;
            CABEL_BY_LINE OneLine = Section.Cabels.Find(delegate (CABEL_BY_LINE Item) { return Item.LineName == LineName; });
            if (OneLine == null)
                return;
            if (OneLine.Short_UGO_list.Count < 1)
                return;
            UGO UgoFirst;
            UGO UgoNext;
            List<CabelLine> UGO_1_Links = new List<CabelLine>();
            // Phase one: only the first device of the short list is checked for a parent on
            // another line.
            if (OneLine.Short_UGO_list.Count > 0)
            {
                UgoFirst = OneLine.Short_UGO_list[0];
                UGO_1_Links.Clear();
                // Every segment of every line whose either end has UgoFirst's handle is collected,
                // including segments of this line, so the loop below sees both outside and inside
                // connections.
                foreach (CABEL_BY_LINE Line in Section.Cabels)
                {
                    foreach (CabelLine ChainLine in Line.Segments)
                    {
                        if (ChainLine.UGO_1.Handle == UgoFirst.Handle ||
                            ChainLine.UGO_2.Handle == UgoFirst.Handle)
                            UGO_1_Links.Add(ChainLine);
                    }
                }
                if (UGO_1_Links.Count > 0)
                {
                    // Segments are tried in turn. The first one that reaches the internal-link
                    // block ends the loop through one of its break statements, so phase one hangs
                    // a line from at most one parent.
                    foreach (CabelLine OneChainLine in UGO_1_Links)
                    {
                        UGO UgoParent = null;
                        bool IsInternalLink = false;
                        //Если мы не создаем отпечаток схемы, надо выбирать узел с наиболее коротким путем
                        int PathLengthOfActualUgo = ClassUtils.GetPathLength(UgoFirst.Path);
                        // A segment of another line with UgoFirst at its UGO_1 end offers its
                        // UGO_2 end as parent. For example, with UgoFirst at path length 3, an end
                        // at length 2 is taken, one at 4 is not, and one at 0 is taken regardless.
                        if (OneChainLine.UGO_1.Handle == UgoFirst.Handle && OneChainLine.LineName != LineName)
                        {
                            int NewPathLength = ClassUtils.GetPathLength(OneChainLine.UGO_2.Path);
                            if (NewPathLength > 0)
                            {
                                if (NewPathLength < PathLengthOfActualUgo)
                                    UgoParent = OneChainLine.UGO_2;
                            }
                            else
                                UgoParent = OneChainLine.UGO_2;
                        }
                        else if (OneChainLine.UGO_2.Handle == UgoFirst.Handle && OneChainLine.LineName != LineName)
                        {
                            // This mirrors the case above for a segment whose UGO_2 end is
                            // UgoFirst; it offers the UGO_1 end under the same length rule.
                            int NewPathLength = ClassUtils.GetPathLength(OneChainLine.UGO_1.Path);
                            if (NewPathLength > 0)
                            {
                                if (NewPathLength < PathLengthOfActualUgo)
                                    UgoParent = OneChainLine.UGO_1;
                            }
                            else
                                UgoParent = OneChainLine.UGO_1;
                        }
                        else if (!BuildLines &&
                                OneChainLine.UGO_1.Handle != "" &&
                                OneChainLine.UGO_2.Handle != "" &&
                                OneChainLine.UGO_1.Handle != null &&
                                OneChainLine.UGO_2.Handle != null &&
                                OneChainLine.UGO_1.ParentHandle == "" &&
                                OneChainLine.UGO_2.ParentHandle == "")
                        {
                            // Only segments of this same line reach this branch, since every
                            // collected segment touches UgoFirst. In link mode, a same-line
                            // segment whose ends both have non-empty handles and empty
                            // ParentHandle values gives its other end as parent, with no path
                            // comparison.
                            if (OneChainLine.UGO_1.Handle == UgoFirst.Handle)
                                UgoParent = OneChainLine.UGO_2;
                            else
                                UgoParent = OneChainLine.UGO_1;
                        }
                        if (UgoParent != null)
                        {
                            // A candidate parent counts only if an earlier step already expanded
                            // it, meaning its handle is in UgoOfLine. Otherwise IsInternalLink
                            // stays false and the next segment is tried.
                            if (UgoOfLine.IndexOf(UgoParent.Handle) >= 0)
                            {
                                // A parent flagged IsFirst is accepted only while no recorded
                                // attachment touches it under a line other than the parent's own
                                // LineName. A parent not flagged IsFirst is accepted at once.
                                if (UgoParent.IsFirst)
                                {
                                    BuildLine Item = SegmentPositions.Find(delegate (BuildLine Item1)
                                    { return (Item1.Ugo1 == UgoParent.Handle
                                        || Item1.Ugo2 == UgoParent.Handle ) && Item1.LineName != UgoParent.LineName; });
                                    if (Item == null)
                                        IsInternalLink = true;
                                }
                                else
                                    IsInternalLink = true;
                            }
                            if (IsInternalLink)
                            {
                                // A record for this line with the parent as Ugo1, or UgoFirst as
                                // Ugo2, means the attachment already exists. The loop then ends
                                // without building anything.
                                BuildLine Item = SegmentPositions.Find(delegate (BuildLine Item1)
                                { return (Item1.Ugo1 == UgoParent.Handle
                                    || Item1.Ugo2 == UgoFirst.Handle) && Item1.LineName == LineName; });
                                if (Item != null)
                                    break;
                                // The parent is passed as the first device. The line name used is
                                // the segment's own, which differs from LineName in the two
                                // other-line cases above.
                                if (BuildLines)
                                    BuildSegment(ref Tree, Section, OneChainLine.LineName,
                                        UgoParent, UgoFirst);
                                else
                                    BuildLink(ref Tree, Section, OneChainLine.LineName,
                                        UgoParent, UgoFirst);
                                // The record is stored only when both devices have tree nodes
                                // after the build. If either lookup fails the loop still ends but
                                // nothing is recorded, so a later line can try the same pair
                                // again.
                                TreeNode T_1 = FindTreeNodeByHandle(UgoParent.Handle, Tree);
                                TreeNode T_2 = FindTreeNodeByHandle(UgoFirst.Handle, Tree);
                                if (T_1 == null || T_2 == null)
                                    break;
                                // The record holds the parent handle, the first-device handle and
                                // this line's name, which are the fields the Find calls above
                                // match on.
                                Item = new BuildLine();
                                Item.Ugo1 = UgoParent.Handle;
                                Item.Ugo2 = UgoFirst.Handle;
                                Item.LineName = LineName;
                                SegmentPositions.Add(Item);
                                break;
                            }
                        }
                    }
                }
            }
            // Phase two builds the line itself from its short list; i indexes the left device of
            // each consecutive pair.
            int i = 0;
            if (OneLine.Short_UGO_list.Count > 0)
            {
                UgoFirst = OneLine.Short_UGO_list[0];
                // A one-device line has no pair to build, so its device is only expanded: it is
                // marked in UgoOfLine and joined to the far end of every segment touching it. This
                // is skipped if an earlier line already expanded the device.
                if (OneLine.Short_UGO_list.Count < 2)
                {
                    if (UgoOfLine.IndexOf(UgoFirst.Handle) < 0)
                    {
                        UgoOfLine.Add(UgoFirst.Handle);
                        //будем присоединять здесь все линии по контрольному устройству
                        UGO_1_Links.Clear();
                        // Collects the segments of every line, this one included, that touch the
                        // single device. The list from phase one is cleared and reused.
                        foreach (CABEL_BY_LINE Line in Section.Cabels)
                        {
                            foreach (CabelLine ChainLine in Line.Segments)
                            {
                                if (ChainLine.UGO_1.Handle == UgoFirst.Handle ||
                                    ChainLine.UGO_2.Handle == UgoFirst.Handle)
                                    UGO_1_Links.Add(ChainLine);
                            }
                        }
                        if (UGO_1_Links.Count > 0)
                        {
                            foreach (CabelLine OneChainLine in UGO_1_Links)
                            {
                                UGO UgoChild = null;
                                if (OneChainLine.UGO_1.Handle == UgoFirst.Handle)
                                    UgoChild = OneChainLine.UGO_2;
                                else if (OneChainLine.UGO_2.Handle == UgoFirst.Handle)
                                    UgoChild = OneChainLine.UGO_1;
                                // The other end becomes a child built from UgoFirst under the
                                // segment's own line name. A segment with the same handle at both
                                // ends is skipped, so a device is never joined to itself.
                                if (UgoChild != null && UgoChild.Handle != UgoFirst.Handle)
                                {
                                    if (BuildLines)
                                        BuildSegment(ref Tree, Section, OneChainLine.LineName,
                                        UgoFirst, UgoChild);
                                    else
                                        BuildLink(ref Tree, Section, OneChainLine.LineName,
                                        UgoFirst, UgoChild);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A short list of n devices gives n - 1 pairs; for example, [A, B, C] builds
                    // A-B and then B-C. B is marked as expanded while it is UgoNext of the first
                    // pair, so the second pair does not fan out from B again.
                    while (i < OneLine.Short_UGO_list.Count - 1)
                    {
                        UgoFirst = OneLine.Short_UGO_list[i];
                        UgoNext = OneLine.Short_UGO_list[i + 1];
                        // The pair is built under this line's name before either device fans out
                        // to other lines.
                        if (BuildLines)
                            BuildSegment(ref Tree, Section, OneLine.LineName,
                                UgoFirst, UgoNext);
                        else
                            BuildLink(ref Tree, Section, OneLine.LineName,
                                UgoFirst, UgoNext);
                        // UgoFirst fans out only the first time it is seen in this BuildTreeOfLine
                        // call. Segments back to itself, and to UgoNext, are skipped because the
                        // pair was just built.
                        if (UgoOfLine.IndexOf(UgoFirst.Handle) < 0)
                        {
                            UgoOfLine.Add(UgoFirst.Handle);
                            //будем присоединять здесь все линии по контрольному устройству
                            UGO_1_Links.Clear();
                            foreach (CABEL_BY_LINE Line in Section.Cabels)
                            {
                                foreach (CabelLine ChainLine in Line.Segments)
                                {
                                    if (ChainLine.UGO_1.Handle == UgoFirst.Handle ||
                                        ChainLine.UGO_2.Handle == UgoFirst.Handle)
                                        UGO_1_Links.Add(ChainLine);
                                }
                            }
                            if (UGO_1_Links.Count > 0)
                            {
                                foreach (CabelLine OneChainLine in UGO_1_Links)
                                {
                                    UGO UgoChild = null;
                                    if (OneChainLine.UGO_1.Handle == UgoFirst.Handle)
                                        UgoChild = OneChainLine.UGO_2;
                                    else if (OneChainLine.UGO_2.Handle == UgoFirst.Handle)
                                        UgoChild = OneChainLine.UGO_1;
                                    // The UgoNext exclusion keeps the pair just built from being
                                    // built a second time under another line name.
                                    if (UgoChild != null && UgoChild.Handle != UgoFirst.Handle && UgoChild.Handle != UgoNext.Handle)
                                    {
                                        if (BuildLines)
                                            BuildSegment(ref Tree, Section, OneChainLine.LineName,
                                            UgoFirst, UgoChild);
                                        else
                                            BuildLink(ref Tree, Section, OneChainLine.LineName,
                                            UgoFirst, UgoChild);
                                    }
                                }
                            }
                        }
                        // UgoNext usually reaches this block new. From the second pair on,
                        // UgoFirst is the previous pair's UgoNext and is already marked, so most
                        // fan-out happens here.
                        if (UgoOfLine.IndexOf(UgoNext.Handle) < 0)
                        {
                            UgoOfLine.Add(UgoNext.Handle);
                            UGO_1_Links.Clear();
                            foreach (CABEL_BY_LINE Line in Section.Cabels)
                            {
                                foreach (CabelLine ChainLine in Line.Segments)
                                {
                                    if (ChainLine.UGO_1.Handle == UgoNext.Handle ||
                                        ChainLine.UGO_2.Handle == UgoNext.Handle)
                                        UGO_1_Links.Add(ChainLine);
                                }
                            }
                            if (UGO_1_Links.Count > 0)
                            {
                                foreach (CabelLine OneChainLine in UGO_1_Links)
                                {
                                    UGO UgoChild = null;
                                    if (OneChainLine.UGO_1.Handle == UgoNext.Handle)
                                        UgoChild = OneChainLine.UGO_2;
                                    else if (OneChainLine.UGO_2.Handle == UgoNext.Handle)
                                        UgoChild = OneChainLine.UGO_1;
                                    if (UgoChild != null && UgoChild.Handle != UgoNext.Handle && UgoChild.Handle != UgoFirst.Handle)
                                    {
                                        if (BuildLines)
                                            BuildSegment(ref Tree, Section, OneChainLine.LineName,
                                            UgoNext, UgoChild);
                                        else
                                            BuildLink(ref Tree, Section, OneChainLine.LineName,
                                            UgoNext, UgoChild);
                                    }
                                }
                            }
                        }
                        // Advances by one, so the right device of this pair becomes the left
                        // device of the next.
                        i++;
                    }
                }

            }
        }
        /// <summary>
        /// Places one segment of LineName between two devices in line mode. A device with an empty
        /// Path is taken as the parent end, and the line node is found or created. A new line node
        /// is hung under the parent device, between the other device and the parent, or under a
        /// fresh "&lt;tree&gt;" root. Devices that belong to this line, or are flagged IsFirst, are
        /// then added through AddUGO_to_Tree when they had no node.
        /// </summary>
        public static void BuildSegment(ref TreeView Tree,
           SectionRecord Section,
           string LineName,
           UGO UGO_1,
           UGO UGO_2)
        {
            TreeNode TreeNode_UGO_1;
            TreeNode TreeNode_UGO_2;
            TreeNode TreeNode_UGO_Parent = null;
            bool IsNewLine = false;
            UGO UGO_Parent = null;
            UGO UGO_Child = null;
            // Both lookups happen before this call adds any node, and the checks near the end
            // still use these values. A device node created in between therefore does not count as
            // found there.
            TreeNode_UGO_1 = FindTreeNodeByHandle(UGO_1.Handle, Tree);
            TreeNode_UGO_2 = FindTreeNodeByHandle(UGO_2.Handle, Tree);
            // UGO_1 wins when both paths are empty. When neither path is empty there is no parent,
            // and the code below treats the line as unconnected.
            if (UGO_1.Path == "")
            {
                UGO_Parent = UGO_1;
                UGO_Child = UGO_2;
            }
            else if (UGO_2.Path == "")
            {
                UGO_Parent = UGO_2;
                UGO_Child = UGO_1;
            }
            // The node for LineName is reused when FindLineByName returns one. Otherwise a new
            // node labelled with braces, for example "{L1}" for line L1, is made and attached by
            // the branches below; an existing node is left where it is.
            TreeNode NodeLine = FindLineByName(LineName,Tree);
            if (NodeLine == null)
            {
                StructLinePosition LinePosition = new StructLinePosition();
                NodeLine = new TreeNode();
                NodeLine.Text = "{" + LineName + "}";
                LinePosition.LineName = LineName;
                NodeLine.Tag = LinePosition;
                IsNewLine = true;
            }
            if (IsNewLine)
            {
                //В TreeView нет ещё даже этой линии. Признак того, что мы начинаем отрисовывать весь лист
                if (UGO_Parent == null)
                {
                    // With no parent end, a head branch is made only when the tree is still empty.
                    // It consists of a "<tree>" root, a device node with empty text under it, and
                    // the line node under that.
                    if (Tree.Nodes.Count == 0)
                    {
                        //Линия ни по какому УГО не подключена (того УГО тоже нет). Создаём эту линию как головную ветку.
                        StructUGOPosition UGO_Position = new StructUGOPosition();
                        TreeNode NodeUgo = new TreeNode();
                        NodeUgo.Text = "";
                        // This head device node has a null Handle. GetNodePositionY counts a line
                        // under a device only when that device's handle is not null, so this line
                        // adds no row.
                        UGO_Position.Handle = null;
                        UGO_Position.NAME = "";
                        UGO_Position.IsFirst = false;
                        UGO_Position.IsLast = false;
                        UGO_Position.IsLink = false;
                        UGO_Position.LineName = LineName;
                        UGO_Position.SectionHandle = Section.Handle;
                        UGO_Position.Lines.Add(LineName);
                        NodeUgo.Tag = UGO_Position;
                        TreeNode UGO_Root_Node = new TreeNode();
                        UGO_Root_Node.Tag = null;
                        UGO_Root_Node.Text = "<tree>";
                        Tree.Nodes.Add(UGO_Root_Node);
                        UGO_Root_Node.Nodes.Add(NodeUgo);
                        NodeUgo.Nodes.Add(NodeLine);
                    }
                }
                else
                {
                    // The parent device keeps its existing node when it has one, and the line is
                    // added beneath it. Otherwise a device node is built from the parent's fields,
                    // with X and Y zeroed until CalcNodePositions sets them.
                    TreeNode NodeUgo = FindTreeNodeByHandle(UGO_Parent.Handle, Tree);
                    if (NodeUgo == null)
                    {

                        StructUGOPosition UGO_Position = new StructUGOPosition();
                        NodeUgo = new TreeNode();
                        NodeUgo.Text = UGO_Parent.Name;
                        UGO_Position.Handle = UGO_Parent.Handle;
                        UGO_Position.NAME = UGO_Parent.Name;
                        UGO_Position.IsFirst = UGO_Parent.IsFirst;
                        UGO_Position.IsLast = UGO_Parent.IsLast;
                        UGO_Position.Acronym = UGO_Parent.Acronym;
                        UGO_Position.PositNumber = UGO_Parent.PositNumber;
                        UGO_Position.X = 0;
                        UGO_Position.Y = 0;
                        UGO_Position.OffsetY = 0;
                        UGO_Position.IsLink = false;
                        UGO_Position.LineName = LineName;
                        UGO_Position.SectionHandle = Section.Handle;
                        UGO_Position.Lines.Add(LineName);
                        NodeUgo.Tag = UGO_Position;
                        // The other end's node is looked up only when its handle is not empty. If
                        // it is found, the layout is inverted: the line goes under the child's
                        // node, and the new parent device node goes under the line.
                        if (UGO_Child != null && UGO_Child.Handle != "")
                            TreeNode_UGO_Parent = FindTreeNodeByHandle(UGO_Child.Handle, Tree);
                        // Neither device is in the tree yet, so the pair starts a new "<tree>"
                        // root holding the parent device, with the line below it.
                        if (TreeNode_UGO_Parent == null)
                        {
                            TreeNode UGO_Root_Node = new TreeNode();
                            UGO_Root_Node.Tag = null;
                            UGO_Root_Node.Text = "<tree>";
                            Tree.Nodes.Add(UGO_Root_Node);
                            UGO_Root_Node.Nodes.Add(NodeUgo);
                            NodeUgo.Nodes.Add(NodeLine);
                        }
                        else
                        {
                            TreeNode_UGO_Parent.Nodes.Add(NodeLine);
                            if (UGO_Parent.Handle != null)
                                NodeLine.Nodes.Add(NodeUgo);
                        }
                    }
                    else
                    {
                        NodeUgo.Nodes.Add(NodeLine);
                    }
                }
            }
            // A device is added by AddUGO_to_Tree only if it belongs to this line or is flagged
            // IsFirst. It must also have had no node at the lookups made at the start of the call.
            if (UGO_1.LineName == LineName || UGO_1.IsFirst)
            {
                if (TreeNode_UGO_1 == null)
                {
                    AddUGO_to_Tree(Tree, UGO_1, Section, LineName);
                }
            }
            if (UGO_2.LineName == LineName || UGO_2.IsFirst)
            {
                if (TreeNode_UGO_2 == null)
                {
                    AddUGO_to_Tree(Tree, UGO_2, Section, LineName);
                }
            }
            // When no parent was found, every other line touching either device is passed to
            // AddLineNodeToUgo for that device.
            if (UGO_Parent == null)
            {
                //Если мы не строим схему с подключением, значит надо для всех иных линий, по которым зацеплены наши УГО
                //Построить отдельные линии, идущие по этим УГО
                foreach (CABEL_BY_LINE Line in Section.Cabels)
                {
                    foreach (CabelLine ChainLine in Line.Segments)
                    {
                        // Segments of this line are skipped. AddLineNodeToUgo is called once per
                        // matching segment, so another line with several segments on the same
                        // device is passed once for each. A segment touching both devices gives
                        // one call for each device.
                        if (ChainLine.LineName != LineName)
                        {
                            if (ChainLine.UGO_1.Handle == UGO_1.Handle ||
                                ChainLine.UGO_2.Handle == UGO_1.Handle)
                            {
                                AddLineNodeToUgo(UGO_1, ChainLine.LineName, Tree);
                            }
                            if (ChainLine.UGO_1.Handle == UGO_2.Handle ||
                                ChainLine.UGO_2.Handle == UGO_2.Handle)
                                AddLineNodeToUgo(UGO_2, ChainLine.LineName, Tree);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Link-mode counterpart of BuildSegment. Instead of nesting lines between devices, it
        /// decides which device is the parent and which the child, then lets BuildLinkInternal hang
        /// "(LineName)" link nodes under their nodes. It creates no device nodes itself, so a link
        /// appears only under a device that already has a node.
        /// </summary>
        public static void BuildLink(ref TreeView Tree,
            SectionRecord Section,
            string LineName,
            UGO UGO_1,
            UGO UGO_2)
        {
            bool IsZero = false;
            UGO UGO_Parent = null;
            UGO UGO_Child = null;
            TreeNode TreeNode_UGO_Parent = null;
            TreeNode TreeNode_UGO_Child = null;
            string UGO_Parent_NAME = "";
            TreeNode TreeNode_UGO_1 = FindTreeNodeByHandle(UGO_1.Handle, Tree);
            TreeNode TreeNode_UGO_2 = FindTreeNodeByHandle(UGO_2.Handle, Tree);
            // The condition is false only when both devices belong to LineName. In that case no
            // parent or child is picked, and unless the zero case below applies, both nodes stay
            // null and nothing is added.
            if (UGO_1.LineName != UGO_2.LineName ||
                (UGO_1.LineName == UGO_2.LineName &&
                (UGO_1.LineName != LineName ||
                UGO_2.LineName != LineName)))
            {
                // GetLinesByUGO gives the line names found for each device in the section's
                // cables. The two flags below record whether LineName is among them.
                List<string> LinesForUGO_1 = GetLinesByUGO(UGO_1.Handle, Section.Cabels);
                List<string> LinesForUGO_2 = GetLinesByUGO(UGO_2.Handle, Section.Cabels);
                bool MyLineForUGO_1 = false;
                foreach (string LineName1 in LinesForUGO_1)
                {
                    if (LineName1 == LineName)
                    {
                        MyLineForUGO_1 = true;
                        break;
                    }
                }
                bool MyLineForUGO_2 = false;
                foreach (string LineName1 in LinesForUGO_2)
                {
                    if (LineName1 == LineName)
                    {
                        MyLineForUGO_2 = true;
                        break;
                    }
                }
                // If exactly one device is on LineName, it becomes the parent. For example, if
                // only UGO_2 lists LineName, UGO_2 is the parent and UGO_1 the child.
                if (MyLineForUGO_1 && !MyLineForUGO_2)
                {
                    UGO_Parent = UGO_1;
                    UGO_Child = UGO_2;
                }
                else if (MyLineForUGO_2 && !MyLineForUGO_1)
                {
                    UGO_Parent = UGO_2;
                    UGO_Child = UGO_1;
                }
                else if ((MyLineForUGO_1 && MyLineForUGO_2) || ((!MyLineForUGO_1 && !MyLineForUGO_2)))
                {
                    // When both devices or neither list LineName, ties are broken in order. First,
                    // the only device already in the tree becomes the parent. Next, the device
                    // whose own LineName matches becomes the parent. Failing that, with both nodes
                    // present, UGO_1 becomes a child with no parent if its stored Lines lack
                    // LineName.
                    if (TreeNode_UGO_1 != null && TreeNode_UGO_2 == null)
                    {
                        UGO_Parent = UGO_1;
                        UGO_Child = UGO_2;
                    }
                    else if (TreeNode_UGO_1 == null && TreeNode_UGO_2 != null)
                    {
                        UGO_Parent = UGO_2;
                        UGO_Child = UGO_1;
                    }
                    else if (UGO_1.LineName == LineName)
                    {
                        UGO_Parent = UGO_1;
                        UGO_Child = UGO_2;
                    }
                    else if (UGO_2.LineName == LineName)
                    {
                        UGO_Parent = UGO_2;
                        UGO_Child = UGO_1;
                    }
                    else if (TreeNode_UGO_1 != null)
                    {
                        // Lines on the stored position, not the device record, decides this case.
                        StructUGOPosition Position1 = TreeNode_UGO_1.Tag as StructUGOPosition;
                        if (Position1 != null && Position1.Lines.IndexOf(LineName) < 0)
                            UGO_Child = UGO_1;
                    }
                    else if (TreeNode_UGO_2 != null)
                    {
                        StructUGOPosition Position1 = TreeNode_UGO_2.Tag as StructUGOPosition;
                        if (Position1 != null && Position1.Lines.IndexOf(LineName) < 0)
                            UGO_Child = UGO_2;
                    }
                }
                // Tree nodes are looked up after the choice, so BuildLinkInternal receives nodes
                // rather than devices. A chosen device with no node still yields null here.
                if (UGO_Parent != null)
                {
                    TreeNode_UGO_Parent = FindTreeNodeByHandle(UGO_Parent.Handle, Tree);
                    UGO_Parent_NAME = UGO_Parent.Name;
                }
                if (UGO_Child != null)
                {
                    TreeNode_UGO_Child = FindTreeNodeByHandle(UGO_Child.Handle, Tree);
                }
            }
            // Two devices with empty ParentHandle form a zero link, which overrides the choice
            // above. UGO_1's node becomes the parent and UGO_2's the child, and the parent name is
            // cleared. IsZero also lets BuildLinkInternal add a link even when the device's Lines
            // already hold LineName.
            if (UGO_1.ParentHandle == "" && UGO_2.ParentHandle == "")
            {
                IsZero = true;
                UGO_Parent_NAME = "";
                TreeNode_UGO_Parent = FindTreeNodeByHandle(UGO_1.Handle, Tree);
                TreeNode_UGO_Child = FindTreeNodeByHandle(UGO_2.Handle, Tree);
            }
            // The nodes are passed by ref, but BuildLinkInternal only adds children to them.
            BuildLinkInternal(LineName, UGO_Parent_NAME, ref TreeNode_UGO_Parent, ref TreeNode_UGO_Child, IsZero);
        }
        /// <summary>
        /// Hangs a link node labelled "(LineName)" first under the parent node, then under the
        /// child node. Each link requires a device node whose handle makes GetUgoLineName return
        /// LineName. Its Lines must lack LineName, unless IsZero is set, and it must have no child
        /// line or link for LineName yet. Each new link gets a fresh GUID handle, IsLink set, and a
        /// Ver_LinkHandle pointing back to the device it hangs under.
        /// </summary>
        public static void BuildLinkInternal(string LineName, string UGO_Parent_NAME, ref TreeNode UGO_Parent, ref TreeNode UGO_Child, bool IsZero)
        {
            TreeNode Node;
            if (UGO_Parent != null && UGO_Parent.Tag != null && UGO_Parent.Tag is StructUGOPosition)
            {
                StructUGOPosition Position = UGO_Parent.Tag as StructUGOPosition;
                // GetUgoLineName is called with the device's handle and LineName. Any other result
                // leaves this node without a link.
                string LineNameUGO = GetUgoLineName(Position.Handle, LineName);
                if (LineNameUGO == LineName)
                {
                    // Lines on the device position serves as the record of links already made.
                    // Adding LineName to it below blocks a second link for the same line on a
                    // later call, except in the zero case.
                    if ((Position != null && Position.Lines.IndexOf(LineName) < 0) || IsZero)
                    {
                        // These child checks catch a line or link for LineName already under the
                        // node, even when Lines does not list it.
                        if (FindLineByName_Children(UGO_Parent, LineName) == null &&
                            FindChildLink(UGO_Parent, LineName) == null)
                        {
                            Position.Lines.Add(LineName);
                            StructUGOPosition Position1 = new StructUGOPosition();
                            Node = new TreeNode();
                            Node.Text = "(" + LineName + ")";
                            // Each link node gets a handle of its own, so two links for the same
                            // line under different devices never share one.
                            Position1.Handle = Guid.NewGuid().ToString();
                            Position1.NAME = "";
                            Position1.X = 0;
                            Position1.Y = 0;
                            Position1.OffsetY = 0;
                            Position1.IsLink = true;
                            Position1.Ver_LinkHandle = Position.Handle;
                            Position1.LineName = LineName;
                            Position1.SectionHandle = Position.SectionHandle;
                            if (Position1.Lines.IndexOf(LineName) < 0)
                                Position1.Lines.Add(LineName);
                            Node.Tag = Position1;
                            UGO_Parent.Nodes.Add(Node);
                        }
                    }
                }
            }
            // The child node is handled by the same rules as the parent, after it, so a LineName
            // added to Lines above is already visible if both nodes carry the same position.
            if (UGO_Child != null && UGO_Child.Tag != null && UGO_Child.Tag is StructUGOPosition)
            {
                StructUGOPosition Position = UGO_Child.Tag as StructUGOPosition;
                string LineNameUGO = GetUgoLineName(Position.Handle, LineName);
                if (LineNameUGO == LineName)
                {
                    if ((Position != null && Position.Lines.IndexOf(LineName) < 0) || IsZero)
                    {
                        if (FindLineByName_Children(UGO_Child, LineName) == null &&
                            FindChildLink(UGO_Child, LineName) == null)
                        {
                            Position.Lines.Add(LineName);
                            StructUGOPosition Position1 = new StructUGOPosition();
                            Node = new TreeNode();
                            Node.Text = "(" + LineName + ")";
                            Position1.Handle = Guid.NewGuid().ToString();
                            // Unlike the parent's link, the child's link stores the parent's name.
                            // BuildLink clears that name in the zero case, so a zero link's NAME
                            // is empty.
                            Position1.NAME = UGO_Parent_NAME;
                            Position1.X = 0;
                            Position1.Y = 0;
                            Position1.OffsetY = 0;
                            Position1.IsLink = true;
                            Position1.Ver_LinkHandle = Position.Handle;
                            Position1.LineName = LineName;
                            Position1.SectionHandle = Position.SectionHandle;
                            if (Position1.Lines.IndexOf(LineName) < 0)
                                Position1.Lines.Add(LineName);
                            Node.Tag = Position1;
                            UGO_Child.Nodes.Add(Node);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Добавляем нулевое соединение для пустых веток 
        /// </summary>
        public static TreeView BuildVoidLineLink(SectionRecord Section,TreeView Tree)
        {
            // Turns every empty line node into a link node without moving it. Its tag becomes a
            // new StructUGOPosition with IsLink set, and its braces become parentheses, so "{L2}"
            // becomes "(L2)", the same form BuildLinkInternal uses. From then on, position code
            // counts the node as a link.
            string ParentUGO_Handle = "";
            // Traversal uses the first-node and next-node helpers of UtilsTreeViewList. The loop
            // changes only the tag and text of the current node, never the set of nodes.
            for (TreeNode Node = UtilsTreeViewList.Tree_GetFirstNode(Tree); Node != null; Node = UtilsTreeViewList.Tree_GetNextNode(Node))
            {
                // Only line nodes with no children and a parent qualify; an empty line node at the
                // root level is left as it is.
                if (Node.Tag != null &&
                    Node.Tag is StructLinePosition &&
                    Node.Nodes.Count == 0 && //Empty line
                    Node.Parent != null)
                {
                    ParentUGO_Handle = "";
                    // Ver_LinkHandle points at the parent device, and stays empty when the parent
                    // is not a device node.
                    if (Node.Parent.Tag != null &&
                        Node.Parent.Tag is StructUGOPosition)
                        ParentUGO_Handle = (Node.Parent.Tag as StructUGOPosition).Handle;
                    StructUGOPosition UGO_Position = new StructUGOPosition();
                    TreeNode NodeUgo = new TreeNode();
                    NodeUgo.Text = "";
                    UGO_Position.Handle = System.Guid.NewGuid().ToString();
                    UGO_Position.NAME = "";
                    UGO_Position.IsFirst = false;
                    UGO_Position.IsLast = false;
                    UGO_Position.IsLink = true;
                    UGO_Position.Hor_LinkHandle = "";
                    UGO_Position.Ver_LinkHandle = ParentUGO_Handle;
                    UGO_Position.X = 0;
                    UGO_Position.Y = 0;
                    UGO_Position.OffsetY = 0;
                    // The line name is read from the old tag, which is replaced a few lines below.
                    UGO_Position.LineName = (Node.Tag as StructLinePosition).LineName;
                    UGO_Position.SectionHandle = Section.Handle;
                    if (UGO_Position.Lines.IndexOf(UGO_Position.LineName) < 0)
                        UGO_Position.Lines.Add(UGO_Position.LineName);
                    Node.Text = Node.Text.Replace("{", "(");
                    Node.Text = Node.Text.Replace("}", ")");
                    Node.Tag = UGO_Position;
                }
            }
            return Tree;
        }
        /// <summary>
        /// Computes X and Y for every device and link node, one root at a time. The values come
        /// from sibling indexes and stored positions in the tree as it stands at call time.
        /// </summary>
        public static void CalcNodePositions(TreeView Tree)
        {
            foreach (TreeNode Node in Tree.Nodes)
            {
                CalcNodePositionsBranch(Node);
            }
        }
        /// <summary>
        /// Рекурсивный расчет позиций ветки
        /// </summary>
        private static void CalcNodePositionsBranch(TreeNode Node)
        {
            // The node's own X and Y are set before its children are visited, and earlier siblings
            // are finished before later ones. GetNodePositionX reads a parent's X for links, and
            // GetNodePositionY reads Y values from earlier branches, so this order ensures those
            // reads see finished values.
            if (Node.Tag != null && Node.Tag is StructUGOPosition)
            {
                StructUGOPosition UGOPosition = (StructUGOPosition)Node.Tag;
                UGOPosition.X = GetNodePositionX(Node);
                UGOPosition.Y = GetNodePositionY(Node);
                // Coordinates are appended to the label, for example "D1 [2,3]". The text is
                // extended rather than rebuilt, so each further call adds another bracket.
                Node.Text = Node.Text + " [" + UGOPosition.X.ToString() + "," + UGOPosition.Y.ToString() + "]";
            }
            foreach (TreeNode ChildNode in Node.Nodes)
            {
                CalcNodePositionsBranch(ChildNode);
            }
        }
        /// <summary>
        /// Получаем положение ветви по Х
        /// </summary>
        public static int GetNodePositionX(TreeNode Node)
        {
            // Counts columns by walking from the node up to the root: each device node on the way
            // adds its Index among its siblings, and each line node below the root level adds 1.
            // Example: with root "<tree>", device D at index 0, line L under D, and device E at
            // index 1 under L, E gets 1 + 1 + 0 = 2.
            int Result = 0;
            // Non-device nodes, including line nodes and the null-tag roots, get 0.
            if (Node.Tag != null && Node.Tag is StructUGOPosition)
            {
                while (true)
                {
                    if (Node.Tag != null)
                    {
                        if (Node.Tag is StructUGOPosition)
                        {
                            // The first link met on the way up that sits under a device discards
                            // the sum so far and takes that device's stored X plus 1. A link under
                            // E above therefore ends at 3 whatever its own index, provided E's X
                            // is already set.
                            Result = Result + Node.Index;
                            if ((Node.Tag as StructUGOPosition).IsLink &&
                                Node.Parent != null &&
                                Node.Parent.Tag != null &&
                                Node.Parent.Tag is StructUGOPosition)
                            {
                                //Линки всегда на одном уровне с УГО
                                Result = (int)(Node.Parent.Tag as StructUGOPosition).X + 1;
                                break;
                            }
                        }
                        else if (Node.Level > 0 && Node.Tag is StructLinePosition)
                            Result++;
                    }
                    // The walk stops at a root. Tags other than device and line add nothing.
                    if (Node.Parent == null)
                        break;
                    else
                        Node = Node.Parent;
                }
            }
            return Result;
        }
        /// <summary>
        /// Получаем номер линии по вертикали
        /// </summary>
        /// <param name="Node"></param>
        public static int GetNodePositionY(TreeNode Node)
        {
            // Counts rows by walking backwards through the tree from the node: to each previous
            // sibling in turn, and up to the parent when none is left, until past the root. Null
            // nodes, tagless nodes and non-device nodes get 0.
            int Result = 0;
            if (Node == null)
                return Result;
            if (Node.Tag == null)
                return Result;
            if (!(Node.Tag is StructUGOPosition))
                return Result;
            // Set when the walk steps onto a previous sibling, so that sibling's whole branch
            // height is added. It is cleared when stepping up, so an ancestor's own branch is
            // never measured.
            bool CameFromNextNode = false;
            TreeNode ActualNode = Node;
            while (ActualNode != null)
            {
                if (ActualNode.Tag != null)
                {
                    if (ActualNode.Tag is StructLinePosition)
                    {
                        // A line node adds one row when it sits under a device with a non-null
                        // handle, so a line under the handle-less head device made by BuildSegment
                        // adds none. Link nodes always add one.
                        if (ActualNode.Parent != null &&
                            ActualNode.Parent.Tag != null &&
                            ActualNode.Parent.Tag is StructUGOPosition &&
                            (ActualNode.Parent.Tag as StructUGOPosition).Handle != null)
                        {
                            // В этот случай с пустой линией не попадём, играет роль Parent. Это старый код
                            Result++;
                        }
                    }
                    else if (ActualNode.Tag is StructUGOPosition && (ActualNode.Tag as StructUGOPosition).IsLink)
                    {
                        //Linkы выводим одинаково
                        Result++;
                    }
                }
                if (CameFromNextNode) //если мы поднялись к предку не с первого ребёнка,то нужно учесть возможное смещение
                {
                    int PreviousNodesY = 0;
                    int StartY = 0;
                    TreeNode PositionNode = ActualNode;
                    // This is the height of an earlier sibling branch. For a line node it is
                    // measured from its first device child's Y. For a device node it is the
                    // tallest of its line children, each measured from the device's own Y through
                    // the shared StartY.
                    if (PositionNode.Nodes.Count > 0)
                    {
                        if (PositionNode.Tag != null && PositionNode.Tag is StructLinePosition)
                        {
                            TreeNode NodeFirstChild = PositionNode.Nodes[0];
                            if (NodeFirstChild.Tag != null && NodeFirstChild.Tag is StructUGOPosition)
                            {
                                StartY = (int)(NodeFirstChild.Tag as StructUGOPosition).Y;
                                int ThisHeight = GetBranchHeight(PositionNode, ref StartY);
                                if (ThisHeight > PreviousNodesY)
                                    PreviousNodesY = ThisHeight;
                            }
                        }
                        else if (PositionNode.Tag != null && PositionNode.Tag is StructUGOPosition)
                        {
                            StartY = (int)(PositionNode.Tag as StructUGOPosition).Y;
                            foreach (TreeNode OneChild in PositionNode.Nodes)
                            {
                                if (OneChild.Tag != null && OneChild.Tag is StructLinePosition)
                                {
                                    int ThisHeight = GetBranchHeight(OneChild, ref StartY);
                                    if (ThisHeight > PreviousNodesY)
                                        PreviousNodesY = ThisHeight;
                                }
                            }
                        }
                    }
                    // A non-zero height adds one extra row plus the height. For example, an
                    // earlier line whose first device is at Y 3, and for which GetMaxY_Children
                    // returns 5, has height 2 and adds 3 here. That is on top of the row the line
                    // node itself adds when it sits under a device with a handle.
                    if (PreviousNodesY > 0)
                        Result++;
                    Result = Result + PreviousNodesY;
                }
                // Trying PrevNode before Parent makes the walk visit every earlier sibling at each
                // level, so a node's Y grows with everything placed before it.
                TreeNode PrevNode = ActualNode.PrevNode;
                if (PrevNode != null)
                {
                    CameFromNextNode = true;
                    ActualNode = PrevNode;
                }
                else
                {
                    CameFromNextNode = false;
                    ActualNode = ActualNode.Parent;
                }
            }
            return Result;
        }
        /// <summary>
        /// Returns how many rows a branch reaches beyond StartY: the Y that GetMaxY_Children
        /// reports for the node minus StartY, or 0 when that Y is not larger. StartY is used only
        /// as a fallback when it is 0.
        /// </summary>
        public static int GetBranchHeight(TreeNode Node, ref int StartY)
        {
            int Result = 0;
            int FirstY = 0;
            int MaxChildY;
            if (Node != null && Node.Tag != null)
            {
                if (Node.Tag is StructUGOPosition)
                    FirstY = (int)(Node.Tag as StructUGOPosition).Y;
                else if (Node.Tag is StructLinePosition)
                {
                    if (Node.Nodes.Count > 0)
                    {
                        TreeNode NodeFirstChild = Node.Nodes[0];
                        if (NodeFirstChild.Tag != null && NodeFirstChild.Tag is StructUGOPosition)
                            FirstY = (int)(NodeFirstChild.Tag as StructUGOPosition).Y;
                    }
                }
            }
            // A StartY of 0 counts as unset and is replaced by the node's own Y, or for a line
            // node by its first device child's Y. Because StartY is passed by ref, the caller's
            // later calls keep the replaced value. Example: StartY 0, first child Y 3 and largest
            // child Y 5 give StartY 3 and a height of 2.
            if (StartY == 0)
                StartY = FirstY;
            MaxChildY = (int)GetMaxY_Children(Node, null);
            if (MaxChildY > StartY)
                Result = MaxChildY - StartY;
            return Result;
        }
        /// <summary>
        /// Fills the line record's Short_UGO_list. With IsFull, every device of UGO_list is copied.
        /// Otherwise, runs of neighbouring devices with the same Acronym and consecutive
        /// PositNumber are reduced to the devices where the run starts and ends, and a device
        /// touched by another line's segment ends a run. A device is appended only when none with
        /// the same handle is already in the list.
        /// </summary>
        public static void GetShortUgoList(
            SectionRecord Section,
            string LineName,
            bool IsFull)
        {
            // Missing cables or a missing record leave Short_UGO_list untouched.
            if (Section.Cabels.Count < 1)
                return;
            UGO UgoStart;
            UGO UgoNext;
            UGO UgoOfCabelStart;
            CABEL_BY_LINE OneLine = Section.Cabels.Find(delegate (CABEL_BY_LINE Item) { return Item.LineName == LineName; });
            if (OneLine == null)
                return;
            // Full mode keeps all devices in their order and returns before any shortening.
            if (IsFull)
            {
                foreach (UGO OneUgo in OneLine.UGO_list)
                {
                    UGO UGO_Finded = OneLine.Short_UGO_list.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                    if (UGO_Finded == null)
                        OneLine.Short_UGO_list.Add(OneUgo);
                }
                return;
            }
            List<string> ShortAcronimus = new List<string>();
            List<CabelLine> Local_Short_Links_First_UGO = new List<CabelLine>();
            List<CabelLine> Local_Short_Links_Next_UGO = new List<CabelLine>();
            List<CabelLine> Local_Short_Links_Next_UGO_Next = new List<CabelLine>();
            bool bInLine = false;
            int i;
            if (OneLine.UGO_list.Count > 0)
            {
                UgoStart = OneLine.UGO_list[0];
                UgoOfCabelStart = OneLine.UGO_list[0];
                // Shortening runs only for three or more devices; one or two devices fall through
                // to the copy at the end.
                if (OneLine.UGO_list.Count > 2)
                {
                    i = 0;
                    // Stops one short of the end, since each step looks at the pair (i, i + 1).
                    // UgoStart stays fixed while bInLine is set, marking where the current run
                    // began. Example with a1, b1, b2, b3, c1 (acronyms a, b, b, b, c; numbers 1,
                    // 1, 2, 3, 1; no other lines): a1-b1 differ, so both are kept; b1-b2 looks
                    // ahead to b3 and stays in the run; b2-b3 looks ahead to c1 and closes the
                    // run, keeping b1 and b3; b3-c1 differ. The result is a1, b1, b3, c1.
                    while (i < OneLine.UGO_list.Count - 1)
                    {
                        if (!bInLine)
                            UgoStart = OneLine.UGO_list[i];
                        UgoOfCabelStart = OneLine.UGO_list[i];
                        if (i < OneLine.UGO_list.Count - 1)
                            UgoNext = OneLine.UGO_list[i + 1];
                        else
                            UgoNext = null;
                        if (UgoOfCabelStart != null && UgoNext != null)
                        {
                            bool BuildSegment = false;
                            if (IsFull)
                                BuildSegment = true;
                            // A change of Acronym, a PositNumber gap of two or more, or UgoNext
                            // being the last device each keep the pair. The last rule means the
                            // final device is always kept.
                            if (!BuildSegment && UgoOfCabelStart.Acronym != UgoNext.Acronym)
                                BuildSegment = true;
                            if (!BuildSegment && Math.Abs(UgoOfCabelStart.PositNumber - UgoNext.PositNumber) >= 2)
                                BuildSegment = true;
                            if (!BuildSegment && i + 1 >= OneLine.UGO_list.Count - 1)
                                BuildSegment = true;
                            // Looks ahead when neighbours are similar. The pair is kept if UgoNext
                            // is touched by a segment of another line. It is also kept if the
                            // device after UgoNext differs in Acronym, jumps in PositNumber by two
                            // or more, or is itself touched by another line.
                            if (!BuildSegment && !IsFull)
                            {
                                if (i + 1 < OneLine.UGO_list.Count - 1)
                                {
                                    if (UgoOfCabelStart.Acronym == UgoNext.Acronym)
                                    {
                                        Local_Short_Links_Next_UGO.Clear();
                                        foreach (CABEL_BY_LINE Line in Section.Cabels)
                                        {
                                            foreach (CabelLine ChainLine in Line.Segments)
                                            {
                                                if (ChainLine.LineName != OneLine.LineName)
                                                {
                                                    if (ChainLine.UGO_1.Handle == UgoNext.Handle ||
                                                        ChainLine.UGO_2.Handle == UgoNext.Handle)
                                                        Local_Short_Links_Next_UGO.Add(ChainLine);
                                                }
                                            }
                                        }
                                        if (Local_Short_Links_Next_UGO.Count > 0)
                                            BuildSegment = true;
                                        else if (i + 2 <= OneLine.UGO_list.Count - 1)
                                        {
                                            // The bounds test holds here, because i + 1 < Count -
                                            // 1 was checked above, so UGO_3 is within the list.
                                            UGO UGO_3 = OneLine.UGO_list[i + 2];
                                            if (UgoNext.Acronym != UGO_3.Acronym ||
                                            Math.Abs(UgoNext.PositNumber - UGO_3.PositNumber) >= 2)
                                                BuildSegment = true;
                                            else
                                            {
                                                Local_Short_Links_Next_UGO.Clear();
                                                foreach (CABEL_BY_LINE Line in Section.Cabels)
                                                {
                                                    foreach (CabelLine ChainLine in Line.Segments)
                                                    {
                                                        if (ChainLine.LineName != OneLine.LineName)
                                                        {
                                                            if (ChainLine.UGO_1.Handle == UGO_3.Handle ||
                                                                ChainLine.UGO_2.Handle == UGO_3.Handle)
                                                                Local_Short_Links_Next_UGO.Add(ChainLine);
                                                        }
                                                    }
                                                }
                                                if (Local_Short_Links_Next_UGO.Count > 0)
                                                    BuildSegment = true;
                                            }
                                        }
                                    }
                                }
                            }
                            // A kept pair adds the device where the run started, plus UgoNext.
                            // UgoStart equals the current device unless pairs were being skipped.
                            if (BuildSegment)
                            {
                                UGO Item = OneLine.Short_UGO_list.Find(delegate (UGO Item1) { return Item1.Handle == UgoStart.Handle; });
                                if (Item == null)
                                    OneLine.Short_UGO_list.Add(UgoStart);
                                Item = OneLine.Short_UGO_list.Find(delegate (UGO Item1) { return Item1.Handle == UgoNext.Handle; });
                                if (Item == null)
                                    OneLine.Short_UGO_list.Add(UgoNext);
                            }
                            // ShortAcronimus collects the handle of each device visited, once
                            // each.
                            if (ShortAcronimus.IndexOf(UgoOfCabelStart.Handle) < 0)
                                ShortAcronimus.Add(UgoOfCabelStart.Handle);
                            if (ShortAcronimus.IndexOf(UgoNext.Handle) < 0)
                                ShortAcronimus.Add(UgoNext.Handle);
                            // Either way, i ends up one higher for the next pass. The difference
                            // is bInLine, which holds UgoStart at the start of the run while pairs
                            // are skipped. The else branch always sees i + 1 < Count - 1, since
                            // the last pair is always kept.
                            if (BuildSegment)
                                bInLine = false;
                            else
                            {
                                if (i + 1 < OneLine.UGO_list.Count - 1)
                                {
                                    i++;
                                    UgoNext = OneLine.UGO_list[i + 1];
                                    bInLine = true;
                                    continue;
                                }
                                else
                                    break;
                            }
                        }
                        i++;
                    }
                }
            }
            // Copies all devices when shortening produced nothing, which covers lines of one or
            // two devices. For three or more devices the last pair is always kept, so the list is
            // not empty.
            if (OneLine.Short_UGO_list.Count == 0)
            {
                foreach (UGO OneUgo in OneLine.UGO_list)
                {
                    UGO UGO_Finded = OneLine.Short_UGO_list.Find(delegate (UGO Item) { return Item.Handle == OneUgo.Handle; });
                    if (UGO_Finded == null)
                        OneLine.Short_UGO_list.Add(OneUgo);
                }
            }
        }
        /// <summary>
        /// Repeats MoveChildNodes on every root node until it reports no more work, capped at 1001
        /// calls per root per pass. The outer foreach runs this whole pass once for each root node.
        /// </summary>
        public static void MoveTreeBranches(ref TreeView Tree)
        {
            foreach (TreeNode Node in Tree.Nodes)
            {
                foreach (TreeNode Node2 in Tree.Nodes)
                {
                    bool IsBuzy = true;
                    int CheckCount = 0;
                    while (IsBuzy)
                    {
                        // MoveChildNodes gets the same root as both arguments. The loop treats a
                        // true result as a call for another run, and CheckCount ends it if true
                        // keeps coming back.
                        IsBuzy = MoveChildNodes(Node2, Node2);
                        CheckCount++;
                        if (CheckCount > 1000)
                            break;
                    }
                }
            }
        }
    }
}
