/*
 * Lays out and logs a tree of device and line nodes shown in a WinForms TreeView. MoveChildNodes
 * uses FindNodeRecursive to find two device nodes with the same X and Y, then pushes one of the
 * two branches down through MoveDownBranch. RepositionBranch recomputes Y values from where each
 * node sits under its parent. The logging methods append indented node text to a file under
 * C:\Logs\ named by today's date. When given an XmlDocument and a parent element, WriteLog and
 * WriteChildren also mirror the tree as nested line and device elements, filled from records in
 * Globals.LineList and Globals.UgoList.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using System.Xml;
using System.Linq;
using System.Data.OleDb;
using System.IO;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using static TelroVex.Globals;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
namespace TelroVex
{
    internal static partial class RepStructShema
    {
        public static List<SectionRecord> ReportSectionList = null;
        public static bool IsOutPage = false;
        public static List<StructUGOPosition[]> UgoList = new List<StructUGOPosition[]>();
        private static int FormType = 0;
        public class PageCounter
        {
            public int PageNumber;
            public double OffsetY;
            public string TopNodeHandle;
        }
        /// <summary>
        /// Walks Node's descendants depth-first and stops at the first overlap it resolves,
        /// returning true. Each call moves one branch down by exactly one unit, so a caller must
        /// call it repeatedly until it returns false to clear every overlap.
        /// </summary>
        public static bool MoveChildNodes(TreeNode TopNode, TreeNode Node)
        {
            bool IsMove = false;
            foreach (TreeNode MyNode in Node.Nodes)
            {
                if (MyNode.Tag != null && MyNode.Tag is StructUGOPosition)
                {
                    // The search starts at TopNode, so it covers the whole tree and not only this
                    // subtree, looking for a node with another handle at exactly this X and Y.
                    TreeNode NodeToFind = FindNodeRecursive(TopNode, MyNode);
                    if (NodeToFind != null)
                    {
                        IsMove = true;
                        double CurrentX = 0;
                        double FindBranchX = 0;
                        // A branch's X is the X of its parent device; when the parent is a line
                        // node, the line's first child device is used instead.
                        if (MyNode.Parent != null)
                        {
                            if (MyNode.Parent.Tag != null && MyNode.Parent.Tag is StructUGOPosition) CurrentX = (MyNode.Parent.Tag as StructUGOPosition).X;
                            else if (MyNode.Parent.Tag != null && MyNode.Parent.Tag is StructLinePosition)
                            {
                                TreeNode NextNode = MyNode.Parent.Nodes[0];
                                if (NextNode.Tag != null && NextNode.Tag is StructUGOPosition) CurrentX = (NextNode.Tag as StructUGOPosition).X;
                            }
                        }
                        if (NodeToFind.Parent != null)
                        {
                            if (NodeToFind.Parent.Tag != null && NodeToFind.Parent.Tag is StructUGOPosition) FindBranchX = (NodeToFind.Parent.Tag as StructUGOPosition).X;
                            else if (NodeToFind.Parent.Tag != null && NodeToFind.Parent.Tag is StructLinePosition)
                            {
                                TreeNode NextNodeToFind = NodeToFind.Parent.Nodes[0];
                                if (NextNodeToFind.Tag != null && NextNodeToFind.Tag is StructUGOPosition) FindBranchX = (NextNodeToFind.Tag as StructUGOPosition).X;
                            }
                        }
                        // Example: CurrentX 2 and FindBranchX 5 shifts MyNode's own branch. Equal
                        // X values fall to the else branch, so the found node's branch moves
                        // instead.
                        if (CurrentX < FindBranchX)
                        {
                            if (MyNode.Parent != null)
                            {
                                // This shifts every descendant of MyNode.Parent, so MyNode moves
                                // together with its siblings.
                                MoveDownBranch(MyNode.Parent, 1);
                                return IsMove;
                            }
                        }
                        else
                        {
                            if (NodeToFind.Parent != null)
                            {
                                // This shifts every descendant of NodeToFind's parent, so NodeToFind
                                // and its siblings move down together.
                                MoveDownBranch(NodeToFind.Parent, 1);
                                return IsMove;
                            }
                        }
                    }
                }
                // This is reached when there is no overlap or when the needed parent is null. The
                // recursive result replaces IsMove, so a match with null parents does not by
                // itself make this call return true.
                IsMove = MoveChildNodes(TopNode, MyNode);
                if (IsMove) return IsMove;
            }
            return IsMove;
        }
        /// <summary>
        /// Pre-order search that tests Node itself before its children and returns the first hit,
        /// or null when there is none. Coordinates are compared with exact double equality, so 1.0
        /// and 1.0000001 count as different positions.
        /// </summary>
        private static TreeNode FindNodeRecursive(TreeNode Node, TreeNode NodeToFind)
        {
            TreeNode FindNode = null;
            if (Node.Tag != null && Node.Tag is StructUGOPosition && NodeToFind.Tag != null && NodeToFind.Tag is StructUGOPosition)
            {
                double NodeToFind_X = (NodeToFind.Tag as StructUGOPosition).X;
                double NodeToFind_Y = (NodeToFind.Tag as StructUGOPosition).Y;
                string NodeToFind_Handle = (NodeToFind.Tag as StructUGOPosition).Handle;
                if ((Node.Tag as StructUGOPosition).X == NodeToFind_X && (Node.Tag as StructUGOPosition).Y == NodeToFind_Y &&
                    (Node.Tag as StructUGOPosition).Handle != NodeToFind_Handle)
                {
                    FindNode = Node;
                    return FindNode;
                }
            }
            foreach (TreeNode MyNode in Node.Nodes)
            {
                FindNode = FindNodeRecursive(MyNode, NodeToFind);
                if (FindNode != null) return FindNode;
            }
            return FindNode;
        }
        /// <summary>
        /// Rewrites Y and the display text of Node and all its descendants in pre-order, so each
        /// child reads its parent's already updated Y. A node without a device above it (after
        /// skipping one line level) keeps its Y, but its children are still visited.
        /// </summary>
        private static void RepositionBranch(TreeNode Node)
        {
            if (Node == null) return;
            if (Node.Tag != null && Node.Tag is StructUGOPosition)
            {
                TreeNode Parent = Node.Parent;
                // A line node sits between two devices, so the device above that line node is the
                // reference for Y.
                if (Parent != null && Parent.Tag != null && Parent.Tag is StructLinePosition) Parent = Parent.Parent;
                if (Parent != null && Parent.Tag != null && Parent.Tag is StructUGOPosition)
                {
                    // Link example: parent Y 3 and Node.Index 0 give Y 4, so links stack one row
                    // each below the device, in child order.
                    if ((Node.Tag as StructUGOPosition).IsLink)
                    {
                        (Node.Tag as StructUGOPosition).Y = (Parent.Tag as StructUGOPosition).Y + Node.Index + 1;
                        // Links show LineName in round brackets and devices show NAME in square
                        // brackets; MoveDownBranch keeps the same bracket styles.
                        Node.Text = (Node.Tag as StructUGOPosition).LineName + " (" + (Node.Tag as StructUGOPosition).X.ToString() + "," + (Node.Tag as StructUGOPosition).Y.ToString() + ")";
                    }
                    else
                    {
                        double Y = 0;
                        // Node.Parent here is the immediate parent, which may be the line node,
                        // not the Parent variable. A parent at tree level 0 pins Y to 0; otherwise
                        // the parent's sibling index is added to GetNodePositionY's value.
                        if (Node.Parent.Level == 0) Y = 0;
                        else Y = RepStructShema.GetNodePositionY(Node) + Node.Parent.Index;
                        (Node.Tag as StructUGOPosition).Y = Y;
                        Node.Text = (Node.Tag as StructUGOPosition).NAME + " [" + (Node.Tag as StructUGOPosition).X.ToString() + "," + (Node.Tag as StructUGOPosition).Y.ToString() + "]";
                    }
                }
            }
            foreach (TreeNode MyNode in Node.Nodes)
            {
                RepositionBranch(MyNode);
            }
        }
        /// <summary>
        /// Adds OffsetY to every device descendant of Node, but not to Node itself. Recursion also
        /// passes through line nodes, whose Y is left unchanged, so devices below them still move.
        /// </summary>
        private static void MoveDownBranch(TreeNode Node, double OffsetY)
        {
            foreach (TreeNode MyNode in Node.Nodes)
            {
                if (MyNode.Tag != null && MyNode.Tag is StructUGOPosition)
                {
                    (MyNode.Tag as StructUGOPosition).Y = (MyNode.Tag as StructUGOPosition).Y + OffsetY;
                    if ((MyNode.Tag as StructUGOPosition).IsLink) MyNode.Text = (MyNode.Tag as StructUGOPosition).NAME + " (" + (MyNode.Tag as StructUGOPosition).X.ToString() + "," + (MyNode.Tag as StructUGOPosition).Y.ToString() + ")";
                    else MyNode.Text = (MyNode.Tag as StructUGOPosition).NAME + " [" + (MyNode.Tag as StructUGOPosition).X.ToString() + "," + (MyNode.Tag as StructUGOPosition).Y.ToString() + "]";
                }
                MoveDownBranch(MyNode, OffsetY);
            }
        }
        
        /// <summary>
        /// Removes only the files directly inside C:\Logs\; subfolders and their contents stay.
        /// Nothing happens when the folder is missing.
        /// </summary>
        public static void DeleteLog()
        {
            System.IO.DirectoryInfo DirLog = new System.IO.DirectoryInfo(@"C:\Logs\");
            if (DirLog.Exists)
            {
                System.IO.FileInfo[] allFiles = DirLog.GetFiles();
                foreach (System.IO.FileInfo myFile in allFiles)
                {
                    myFile.Delete();
                }
            }
        }
        /// <summary>
        /// Passes a null document and parent, so WriteLog builds no XML here and only text is
        /// written, one line per node, with root lines unindented.
        /// </summary>
        public static void WriteTreeToFile(System.Windows.Forms.TreeView Tree, int Level, bool IsFull, string Number)
        {
            foreach (System.Windows.Forms.TreeNode node in Tree.Nodes)
            {
                XmlNode cn = RepStructShema.WriteLog(null, null, node.Text, node.Tag, IsFull, Number);
                RepStructShema.WriteChildren(null, cn, node, Level, IsFull, Number);
            }
        }
        public static void WriteChildren(XmlDocument docxml, System.Xml.XmlNode Parent, System.Windows.Forms.TreeNode ParentNode, int Level, bool IsFull, string Number)
        {
            // Example: Level 0 from the caller becomes 1, so children get four spaces of indent
            // and grandchildren get eight.
            Level = Level + 1;
            string pre = "";
            if ((Level) > 0)
            {
                for (int mylevel = 0; mylevel < Level; mylevel++)
                {
                    pre = pre + "    ";
                }
            }
            foreach (System.Windows.Forms.TreeNode node in ParentNode.Nodes)
            {
                string Ar = "";
                if (node.Tag is StructUGOPosition)
                {
                    // Device lines get their OffsetY and PageNumber appended after the node text.
                    Ar = " " + (node.Tag as StructUGOPosition).OffsetY.ToString() + " " + (node.Tag as StructUGOPosition).PageNumber.ToString();
                }
                XmlNode cn = RepStructShema.WriteLog(docxml, Parent, pre + node.Text + Ar, node.Tag, IsFull, Number);
                // cn is the element WriteLog appended, so XML nesting follows tree nesting. When
                // cn is null, the subtree still gets text lines but no XML.
                RepStructShema.WriteChildren(docxml, cn, node, Level, IsFull, Number);
            }
        }
        /// <summary>
        /// Appends strLog as one line to the log file. When IsFull is set and Parent is non-null,
        /// it also creates an element in docxml, which must then be non-null, appends it to Parent
        /// and returns it. Otherwise it returns null.
        /// </summary>
        public static XmlNode WriteLog(XmlDocument docxml, System.Xml.XmlNode Parent, string strLog, object Obj, bool IsFull, string Number)
        {
            XmlElement NewXmlNode = null;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            System.IO.StreamWriter sw;
            System.IO.FileStream fs = null;
            System.IO.DirectoryInfo Dir = null;
            string PathLog = @"C:\Logs\";
            // Number must be non-null because Trim is called on it. An empty Number gives
            // Log-<date>.txt; " 7 " gives Log-<date>_7.txt. The month-day-year date starts a new
            // file each calendar day.
            if (Number == "") PathLog = PathLog + "Log-" + DateTime.Today.ToString("MM-dd-yyyy") + ".txt";
            else PathLog = PathLog + "Log-" + DateTime.Today.ToString("MM-dd-yyyy") + "_" + Number.Trim() + ".txt";
            System.IO.FileInfo finfo = new System.IO.FileInfo(PathLog);
            Dir = new System.IO.DirectoryInfo(finfo.DirectoryName);
            // The folder is created if missing, and an existing file is opened for append, so each
            // call adds to the end.
            if (!Dir.Exists) Dir.Create();
            if (!finfo.Exists) fs = finfo.Create();
            else
            {
                fs = new System.IO.FileStream(PathLog, FileMode.Append);
            }

            sw = new System.IO.StreamWriter(fs);
            // Tags that are neither StructUGOPosition nor StructLinePosition produce no element,
            // so WriteLog returns null and that node's descendants get no XML.
            if (IsFull && Parent != null)
            {
                // Scratch document used only to parse stored XmlContent strings; anything taken
                // from it into docxml has to be imported.
                XmlDocument docxml2 = new XmlDocument();
                if (Obj is StructUGOPosition)
                {
                    // Link devices are logged as line elements, with the same attributes as the
                    // StructLinePosition branch.
                    if ((Obj as StructUGOPosition).IsLink)
                    {
                        NewXmlNode = docxml.CreateElement("line");
                        XmlUtils.SetAttributValue(NewXmlNode, "line_name", (Obj as StructUGOPosition).LineName);
                        CabelRecord cr = Globals.LineList.Find(Item => Item.lsName == (Obj as StructUGOPosition).LineName);
                        if (cr != null)
                        {
                            XmlUtils.SetAttributValue(NewXmlNode, "type", cr.type);
                            docxml2.LoadXml(cr.XmlContent);
                            XmlNode n = docxml2.DocumentElement;
                            if (n != null)
                            {
                                // cable_id comes from the id attribute on the root of the cable's
                                // stored XML, or an empty string when that attribute is absent.
                                XmlUtils.SetAttributValue(NewXmlNode, "cable_id", XmlUtils.GetAttributValue(n, "id", ""));
                            }
                        }
                    }
                    else
                    {
                        NewXmlNode = docxml.CreateElement("device");
                        // The lookup uses Globals.UgoList by handle, not this class's UgoList
                        // field. When no record matches, an empty device element is still
                        // appended.
                        UgoRecord UR = Globals.UgoList.Find(Item => Item.Handle == (Obj as StructUGOPosition).Handle);
                        if (UR != null)
                        {
                            docxml2.LoadXml(UR.XmlContent);
                            XmlNode n = docxml2.DocumentElement;
                            if (n != null)
                            {
                                foreach (XmlAttribute A in n.Attributes)
                                {
                                    // Only these nine root attributes are copied; all others are
                                    // dropped.
                                    if (A.Name == "tag" || A.Name == "max_address_count" || A.Name == "ugo_name" || A.Name == "master_types" || A.Name == "handle" || A.Name == "position_number" || A.Name == "position_name" || A.Name == "parent_handle" || A.Name == "parent_line")
                                    {
                                        XmlUtils.SetAttributValue(NewXmlNode, A.Name, A.Value);
                                    }
                                }
                                XmlNode nPorts = n.SelectSingleNode("ports");
                                if (nPorts != null)
                                {
                                    XmlNode IMPORTNODE;
                                    // A deep ImportNode is needed because the ports node belongs
                                    // to docxml2. Appending it directly to an element of docxml
                                    // would throw.
                                    IMPORTNODE = docxml.ImportNode(nPorts, true);
                                    NewXmlNode.AppendChild(IMPORTNODE);
                                }
                            }
                        }
                    }
                    Parent.AppendChild(NewXmlNode);
                }
                else if (Obj is StructLinePosition)
                {
                    NewXmlNode = docxml.CreateElement("line");
                    XmlUtils.SetAttributValue(NewXmlNode, "line_name", (Obj as StructLinePosition).LineName);
                    CabelRecord cr = Globals.LineList.Find(Item => Item.lsName == (Obj as StructLinePosition).LineName);
                    if (cr != null)
                    {
                        XmlUtils.SetAttributValue(NewXmlNode, "type", cr.type);
                        docxml2.LoadXml(cr.XmlContent);
                        XmlNode n = docxml2.DocumentElement;
                        if (n != null)
                        {
                            XmlUtils.SetAttributValue(NewXmlNode, "cable_id", XmlUtils.GetAttributValue(n, "id", ""));
                        }
                    }
                    Parent.AppendChild(NewXmlNode);
                }
            }
            sw.WriteLine(strLog);
            // Closing the writer also closes fs, which releases the file before the next call
            // reopens it.
            sw.Close();
            return NewXmlNode;
        }
        /// <summary>
        /// Uses the same file naming and append logic as WriteLog but writes only the text line,
        /// and it always returns null.
        /// </summary>
        public static XmlNode WriteLog2(string strLog, string Number)
        {
            XmlElement NewXmlNode = null;
            System.IO.StreamWriter sw;
            System.IO.FileStream fs = null;
            System.IO.DirectoryInfo Dir = null;
            string PathLog = @"C:\Logs\";
            if (Number == "") PathLog = PathLog + "Log-" + DateTime.Today.ToString("MM-dd-yyyy") + ".txt";
            else PathLog = PathLog + "Log-" + DateTime.Today.ToString("MM-dd-yyyy") + "_" + Number.Trim() + ".txt";
            System.IO.FileInfo finfo = new System.IO.FileInfo(PathLog);
            Dir = new System.IO.DirectoryInfo(finfo.DirectoryName);
            if (!Dir.Exists) Dir.Create();
            if (!finfo.Exists) fs = finfo.Create();
            else
            {
                fs = new System.IO.FileStream(PathLog, FileMode.Append);
            }
            sw = new System.IO.StreamWriter(fs);
            sw.WriteLine(strLog);
            sw.Close();
            return NewXmlNode;
        }
    }
}
