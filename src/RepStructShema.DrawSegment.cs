/*
 * Draws one cable segment between two symbol positions on a multi-page structural diagram as
 * AutoCAD lines, or marks the pair as a page-break link when the two positions sit on different
 * pages. DrawSegment looks up both positions by handle in the flat position list and in the
 * section tree, then works through dedup, link and short-run checks before choosing a horizontal,
 * same-page or cross-page case. The tree helpers below find the Y limits for vertical runs and
 * decide whether an up-break is drawn. Every new line is appended to the current space inside the
 * caller's transaction and recorded in Lines, and each segment key is recorded in
 * SegmentPositions, so calls for one sheet must share those lists.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using TelroVex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroVex
{
    internal static partial class RepStructShema
    {
        /// <summary>
        /// Draw gates every drawing call and, in the same-page and cross-page branches, also every
        /// change to break flags, so a call with Draw false only records the segment key. The ref
        /// lists are accumulators that persist across calls: SegmentPositions prevents the same
        /// pair from being drawn twice, and LinePositions and Lines collect what was produced.
        /// </summary>
        public static void DrawSegment(bool Draw, TreeView tree_section,
            Document doc, Transaction tr, SectionRecord Section, string LineName,
            string Ugo1_Handle, string Ugo2_Handle, double Scale, ObjectId TextStyleID,
            string PositionLayer, bool IsFull, string Coeff,
            List<StructUGOPosition> UGOPositions, ref List<string> SegmentPositions,
            ref List<StructLinePosition> LinePositions, ref List<StructLines> Lines)
        {
            Database acCurDb = doc.Database;
            // Entities go into whichever space is current (model or a layout), opened for write
            // through the caller's transaction; an erased record makes the call do nothing at all.
            BlockTableRecord acBlkTblRec = (BlockTableRecord)tr.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
            if (acBlkTblRec == null || acBlkTblRec.IsErased)
            {
                return;
            }

            // Set when the start symbol heads the cable's symbol list but is not flagged as first
            // on this line, and passed through to CreateLinePosition.
            bool IsInsLDuble = false;
            
            // A coefficient of exactly "1" skips parsing; any other text is parsed and scales only
            // the vertical margin, so "1.5" makes deltaY 1.5 times Globals.DeltaY times Scale.
            double coefmarg = 1;
            if (Coeff != "1")
            {
                coefmarg = LineUtils.StringToDouble(Coeff);
            }

            // deltax is the horizontal stub length used before the end symbol; deltaY is the
            // minimum vertical clearance above it in the cross-page case.
            double deltax = Globals.DeltaX * Scale;
            double deltaY = Globals.DeltaY * Scale * coefmarg;
            

            string LineType = "";
            // Layer "0" is the fallback when no cable record matches LineName; an empty cable
            // layer leaves the entity's own layer unchanged.
            string Autolayer = "0";

            StructUGOPosition StartUgo = null;
            StructUGOPosition EndUgo = null;

            // Both positions must be present in the flat list for anything to happen; the tree
            // lookups only add context such as siblings, children and break state.
            StartUgo = UGOPositions.Find(Item => Item.Handle == Ugo1_Handle);
            EndUgo = UGOPositions.Find(Item => Item.Handle == Ugo2_Handle);

            TreeNode Node1 = null;
            StructUGOPosition StartUgoTree = null;
            Node1 = FindTreeNodeByHandle(Ugo1_Handle, tree_section);


            if (Node1 != null && Node1.Tag != null && Node1.Tag is StructUGOPosition)
            {
                StartUgoTree = Node1.Tag as StructUGOPosition;
            }

            TreeNode Node2 = null;
            StructUGOPosition EndUgoTree = null;
            Node2 = FindTreeNodeByHandle(Ugo2_Handle, tree_section);


            if (Node2 != null && Node2.Tag != null && Node2.Tag is StructUGOPosition)
            {
                EndUgoTree = Node2.Tag as StructUGOPosition;
            }
            

            // Symbols sharing an X coordinate are skipped entirely, since every branch below draws
            // or links from one column to another.
            if (StartUgo != null && EndUgo != null && StartUgo.Position.X != EndUgo.Position.X)
            {
                // The key is a plain concatenation of both handles and the line name, checked in
                // both orders, so A→B and B→A on the same line count as one segment.
                if (SegmentPositions.IndexOf( StartUgo.Handle + EndUgo.Handle + LineName) >= 0 ||
                    SegmentPositions.IndexOf(EndUgo.Handle + StartUgo.Handle + LineName) >= 0)
                {
                    return;
                }

                // The key is stored before the link checks below, so a pair rejected by those
                // checks is also not retried by later calls that share this list.
                SegmentPositions.Add(StartUgo.Handle + EndUgo.Handle + LineName);


                CABEL_BY_LINE Cabel = Section.Cabels.Find(Item => Item.LineName == LineName);
                if (Cabel != null)
                {
                    LineType = Cabel.LineType;
                    Autolayer = Cabel.Layer;

                    if (Cabel.UGO_list.Count > 0)
                    {
                        // IsInsLDuble is true only when the start handle equals the first symbol
                        // in the cable's list while the start position is not marked IsFirst and
                        // belongs to this same line.
                        if (StartUgo.Handle == Cabel.UGO_list[0].Handle && StartUgo.IsFirst == false && StartUgo.LineName == LineName)
                        {
                            IsInsLDuble = true;
                        }
                    }
                }

                bool has_short = false;
                // The shortened form applies only in non-full mode, between symbols of the same
                // acronym, and only when IsDrawShort finds them far apart in numbering and not
                // adjacent in the cable list.
                if (IsFull == false)
                {
                    if (StartUgo.Acronym == EndUgo.Acronym)
                    {
                        if (IsDrawShort(Section, StartUgo, EndUgo))
                        {
                            has_short = true;
                        }
                    }
                }

                // A start node that is itself a link, or that has a child link on this same line,
                // ends the call; the connection is then shown by that link rather than by a drawn
                // segment.
                if ( Node1 != null && Node1.Tag is StructUGOPosition)
                {
                    StructUGOPosition _u = Node1.Tag as StructUGOPosition;
                    if (_u.IsLink == true)
                    {
                        return;
                    }
                    else
                    {
                        foreach (TreeNode nd in Node1.Nodes)
                        {
                            if (nd.Tag != null && nd.Tag is StructUGOPosition)
                            {
                                StructUGOPosition _uu = nd.Tag as StructUGOPosition;

                                if (_uu.IsLink == true && _uu.LineName == LineName)
                                {
                                    return;
                                }

                            }
                        }
                    }

                }
              

                // The same link test for the end node, so a link at either end suppresses the
                // segment.
                if (Node2 != null && Node2.Tag is StructUGOPosition)
                {
                    StructUGOPosition _u = Node2.Tag as StructUGOPosition;
                    if (_u.IsLink == true)
                    {
                        return;
                    } else
                    {
                        foreach (TreeNode nd in Node2.Nodes)
                        {
                            if (nd.Tag != null && nd.Tag is StructUGOPosition)
                            {
                                StructUGOPosition _uu = nd.Tag as StructUGOPosition;

                                if (_uu.IsLink == true && _uu.LineName == LineName)
                                {
                                    return;
                                }
                               
                            }
                        }
                    }
                   
                }

                #region Прорисовка горизантальной линии
                // Horizontal case: same Y and same page gives one straight line, after which the
                // method returns.
                if (StartUgo.Position.Y == EndUgo.Position.Y && StartUgo.PageNumber == EndUgo.PageNumber)
                {
                    if (Draw)
                    {
                        using (Line lineString = new Line(new Point3d(StartUgo.Position.X, StartUgo.Position.Y, 0), new Point3d(EndUgo.Position.X, EndUgo.Position.Y, 0)))
                        {
                            // Colour index 256 is ByLayer, so the cable layer decides the colour.
                            lineString.ColorIndex = 256;
                            if (Autolayer != "")
                            {
                                lineString.Layer = Autolayer;
                            }


                            // In the shortened form the line takes the named linetype looked up
                            // from the drawing, and LinetypeScale follows the sheet scale so the
                            // pattern stays readable.
                            if (has_short)
                            {
                                lineString.LinetypeId = BaseUtils.GetLineTypeByName(doc.Database, "штриховая");
                            }

                            lineString.LinetypeScale = Scale;

                            // The entity has to be appended to the block record and registered
                            // with the transaction; without the second call it is not committed
                            // with the transaction.
                            acBlkTblRec.AppendEntity(lineString);
                            tr.AddNewlyCreatedDBObject(lineString, true);

                            Lines.Add(new StructLines( lineString, StartUgo.PageNumber, Section.Handle, ""));
                        }
                    }

                    if (Draw)
                    {
                        // The label is the count of positions covered, inclusive: numbers 3 and 7
                        // give |3−7|+1 = 5, placed half a stub left of the end symbol and 3×Scale
                        // below it.
                        if (has_short == true)
                        {
                            BaseUtils.InsertTextAtPoint2(acBlkTblRec, tr, new Point3d(EndUgo.Position.X - deltax / 2, EndUgo.Position.Y - 3*Scale, 0),
                                (System.Math.Abs(StartUgo.PositNumber - EndUgo.PositNumber) + 1).ToString(),
                                TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, 0, Scale, PositionLayer);
                        }
                    }

                    if (Draw)
                    {
                        // The start X and end Y are passed, which for this branch is the whole
                        // horizontal run.
                        CreateLinePosition(Draw, GetSectionName(Section.HouseName, Section.FloorNumber), LineName, StartUgo.PageNumber, Section.FloorNumber,
                        StartUgo.Position.X, EndUgo.Position.Y, EndUgo.Position.X, EndUgo.Position.Y, StartUgo.Handle, EndUgo.Handle, deltax, IsInsLDuble, ref LinePositions);
                    }
                    return;
                }
                #endregion


                #region Прорисовка линии на одном листе
                // Same-page case with differing Y: only drawn when the end lies right of the start
                // by less than two stubs; any other same-page layout falls through and draws
                // nothing.
                if (StartUgo.PageNumber == EndUgo.PageNumber)
                {
                    if (Draw)
                    {
                        if (StartUgo.Position.X < EndUgo.Position.X && (EndUgo.Position.X-StartUgo.Position.X) < (deltax * 2))
                        {

                            // The vertical drop runs at the start X from the lowest suitable
                            // sibling Y found under the start node down to the end Y; both tree
                            // entries are required because the Y limit is read from the start
                            // node's children.
                            if (StartUgoTree != null && EndUgoTree != null )
                            {
                                double _X = Ugo_GetPositionY1(Node1, StartUgo.Position.Y, EndUgo.Position.Y, StartUgo.PageNumber, EndUgo.PageNumber);
                                using (Line lineString = new Line(new Point3d(StartUgo.Position.X, _X, 0),
                                    new Point3d(StartUgo.Position.X, EndUgo.Position.Y, 0)))
                                {
                                    lineString.ColorIndex = 256;
                                    if (Autolayer != "")
                                    {
                                        lineString.Layer = Autolayer;
                                    }

                                    acBlkTblRec.AppendEntity(lineString);
                                    tr.AddNewlyCreatedDBObject(lineString, true);
                                    Lines.Add(new StructLines(lineString, StartUgo.PageNumber, Section.Handle, ""));
                                }

                            }


                            // The short horizontal stub into the end symbol is left out when the
                            // end symbol has a left break, since that break already marks the
                            // entry.
                            if (EndUgoTree != null && EndUgoTree.BreakLeft.IsBreak == false)
                            {

                                using (Line lineString = new Line(new Point3d(EndUgo.Position.X - deltax, EndUgo.Position.Y, 0),
                                    new Point3d(EndUgo.Position.X, EndUgo.Position.Y, 0)))
                                {
                                    lineString.ColorIndex = 256;
                                    if (Autolayer != "")
                                    {
                                        lineString.Layer = Autolayer;
                                    }

                                    acBlkTblRec.AppendEntity(lineString);
                                    tr.AddNewlyCreatedDBObject(lineString, true);
                                    Lines.Add(new StructLines(lineString, EndUgo.PageNumber, Section.Handle, ""));
                                }
                            }

                            if (Draw)
                            {
                                // Only the stub from X−deltax to the end X is recorded as the line
                                // position for this branch.
                                CreateLinePosition(Draw, GetSectionName(Section.HouseName, Section.FloorNumber), LineName, EndUgo.PageNumber, Section.FloorNumber,
                                EndUgo.Position.X - deltax, EndUgo.Position.Y, EndUgo.Position.X, EndUgo.Position.Y, StartUgo.Handle, EndUgo.Handle, deltax, IsInsLDuble, ref LinePositions);
                            }


                            return;

                        }
                    }
                }
                #endregion

                #region Прорисовка горизантальной линии на разных листах
                else
                {
                    // Cross-page case: no segment is drawn between pages; instead break flags and
                    // link text are set on the shared position objects so later drawing shows "to
                    // page N" markers.
                    if (Draw)
                    {
                        if (StartUgoTree != null && EndUgoTree!= null)
                        {
                            // An existing right break on this same line gets its text pointed at
                            // the end symbol's page number.
                            if ( StartUgo.BreakRight.IsBreak && StartUgo.BreakRight.LineName == LineName)
                            {
                                 StartUgo.BreakRight.Text = "на лист " + EndUgo.PageNumber.ToString();
                            }


                            
                            // First time a down break is considered for the start symbol on this
                            // call path.
                            if (StartUgo.BreakDown.IsBreak == false)
                            {
                                bool IsDrawBreak = true;
                               

                                // When the nodes sit at different tree depths and the end node's
                                // first sibling is already on the start page, the start symbol
                                // gets no down break, since that sibling already carries the line
                                // onto the start page.
                                if (Node1.Level != Node2.Level )
                                {
                                    TreeNode node_use = UtilsTreeViewList.GetFirstSiblingNode(Node2);
                                    if (node_use != null &&
                                       node_use.Tag != null && node_use.Tag is StructUGOPosition &&
                                       (node_use.Tag as StructUGOPosition).PageNumber == StartUgoTree.PageNumber)
                                    {
                                        IsDrawBreak = false;
                                    }
                                }

                                // A right break on the same line already shows the page change, so
                                // a down break would duplicate it.
                                if (StartUgo.BreakRight.IsBreak && StartUgo.BreakRight.LineName == LineName)
                                {
                                    IsDrawBreak = false;
                                }



                                if (IsDrawBreak)
                                {
                            
                                    StartUgo.BreakDown.IsBreak = true;
                                    StartUgo.BreakDown.LineName = LineName;
                                    StartUgo.Ver_LinkText = "на лист " + EndUgo.PageNumber.ToString();
                                    StartUgo.Ver_LinkHandle = EndUgo.Handle;
                                }
                                

                                // The end symbol always gets an up break and becomes the leader
                                // when the start had no down break, whether or not the start's
                                // break was drawn.
                                EndUgo.BreakUp.IsBreak = true;
                                EndUgo.BreakUp.LineName = LineName;
                                EndUgo.Ver_LinkText = "на лист " + StartUgo.PageNumber.ToString();
                                EndUgo.Ver_LinkHandle = StartUgo.Handle;
                                EndUgo.IsLeader = true;
                         
                            } else 
                            {
                                // The start already has a down break, so this end is one of
                                // several continuing symbols; only the first of them on its page
                                // (no previous sibling on the same page) is the leader.
                                bool is_leader = true;
                                if (Node2.PrevNode != null && Node2.PrevNode.Tag != null 
                                    && Node2.PrevNode.Tag is StructUGOPosition && (Node2.PrevNode.Tag as StructUGOPosition).PageNumber == EndUgo.PageNumber)
                                {
                                    is_leader = false;
                                }

                                EndUgo.IsLeader = is_leader;


                                if (StartUgo.BreakDown.IsBreak && is_leader)
                                {
                                    // Even a leader gets an up break only if GetFlagUp finds no
                                    // link or higher listed symbol among its parent's children on
                                    // the same page.
                                    bool is_up = GetFlagUp(Node2, EndUgo, UGOPositions);

                                    if (is_up)
                                    {
                                        EndUgo.BreakUp.IsBreak = true;
                                        EndUgo.BreakUp.LineName = LineName;
                                        EndUgo.Ver_LinkText = "на лист " + StartUgo.PageNumber.ToString();
                                        EndUgo.Ver_LinkHandle = StartUgo.Handle;
                                    }
                                }

                                // For the first child without an up break, the line is drawn on
                                // the end page itself: a vertical from the nearest symbol above
                                // the end down to it, then the stub into the end.
                                if (Node2.PrevNode == null && EndUgo.BreakUp.IsBreak == false)
                                {
                                    // Ugo_GetPositionY2 returns 0 when nothing qualifies, so the
                                    // clamp below lifts it to at least end Y + deltaY; e.g. end Y
                                    // 100, deltaY 8, result 0 gives a vertical starting at 108.
                                    double pos = Ugo_GetPositionY2(Node1, EndUgo.Position.Y, EndUgo.PageNumber);

                                    if (pos < EndUgo.Position.Y + deltaY)
                                    {
                                        pos = EndUgo.Position.Y + deltaY;
                                    }

                                    using (Line lineStringDown = new Line(new Point3d(EndUgo.Position.X - deltax, pos, 0),
                                    new Point3d(EndUgo.Position.X - deltax, EndUgo.Position.Y, 0)))
                                    {
                                        lineStringDown.ColorIndex = 256;
                                        if (Autolayer != "")
                                        {
                                            lineStringDown.Layer = Autolayer;
                                        }

                                        acBlkTblRec.AppendEntity(lineStringDown);
                                        tr.AddNewlyCreatedDBObject(lineStringDown, true);
                                        Lines.Add(new StructLines(lineStringDown, EndUgo.PageNumber, Section.Handle, ""));
                                    }

                                    using (Line lineString = new Line(new Point3d(EndUgo.Position.X - deltax, EndUgo.Position.Y, 0),
                                    new Point3d(EndUgo.Position.X, EndUgo.Position.Y, 0)))
                                    {
                                        lineString.ColorIndex = 256;
                                        if (Autolayer != "")
                                        {
                                            lineString.Layer = Autolayer;
                                        }

                                        acBlkTblRec.AppendEntity(lineString);
                                        tr.AddNewlyCreatedDBObject(lineString, true);
                                        Lines.Add(new StructLines(lineString, EndUgo.PageNumber, Section.Handle, ""));
                                    }
                                }

                            }

                            if (Draw)
                            {
                                CreateLinePosition(Draw, GetSectionName(Section.HouseName, Section.FloorNumber), LineName, EndUgo.PageNumber, Section.FloorNumber,
                                EndUgo.Position.X - deltax, EndUgo.Position.Y, EndUgo.Position.X, EndUgo.Position.Y, StartUgo.Handle, EndUgo.Handle, deltax, IsInsLDuble, ref LinePositions);
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Returns true only for symbols at least two numbers apart on the same line whose cable
        /// record exists and does not list them next to each other. Numbers 2 and 3 give false at
        /// once; numbers 2 and 5 give true unless 5 is directly before or after 2 in the cable's
        /// symbol list. Differing line names or a missing cable record give false, while a cable
        /// whose list lacks Ugo1 leaves the result true.
        /// </summary>
        public static bool IsDrawShort(SectionRecord Section, StructUGOPosition Ugo1, StructUGOPosition Ugo2)
        {
            // The difference is taken in both directions through Abs, so argument order does not
            // matter here.
            bool IsShort = (System.Math.Abs(Ugo1.PositNumber - Ugo2.PositNumber)) < 2;
            if (IsShort)
            {
                return false;
            }

            if (Ugo1.LineName == Ugo2.LineName)
            {
                CABEL_BY_LINE cbl = Section.Cabels.Find(Item => Item.LineName == Ugo1.LineName);
                if (cbl != null)
                {
                    // Assumed short until Ugo1 is found in the list with Ugo2 as a neighbour; the
                    // loop stops at the first match of Ugo1 either way.
                    IsShort = true;
                    for (int i = 0; i < cbl.UGO_list.Count; i++)
                    {
                        if (cbl.UGO_list[i].Handle == Ugo1.Handle)
                        {
                            bool b1 = false;
                            bool b2 = false;

                            // стоит ли Ugo2 в списке рядом с Ugo1?
                            if ( (i-1 >= 0 && cbl.UGO_list[i-1].Handle == Ugo2.Handle) )
                            {
                                b1 = true;
                            }
                            if ( (i + 1 < cbl.UGO_list.Count && cbl.UGO_list[i + 1].Handle == Ugo2.Handle) )
                            {
                                b2 = true;
                            }
                            if (! (b1 || b2))
                            {
                                break;
                            }
                            IsShort = false;
                            break;
                        }
                    }
                }
            }

            return IsShort;
        }

        /// <summary>
        /// Walks up the ancestors of Node and returns the nearest one tagged with a symbol
        /// position, skipping folder nodes in between; the node itself is not checked, and null is
        /// returned at the root. Node must not be null.
        /// </summary>
        public static TreeNode GetParentUgo(TreeNode Node)
        {
            TreeNode Node2 = null;
            TreeNode Node1 = Node;

            while (Node1.Parent != null)
            {
                Node1 = Node1.Parent;
                if (Node1 != null)
                {
                    if (Node1.Tag != null && Node1.Tag is StructUGOPosition)
                    {
                        Node2 = Node1;
                        break;
                    }
                }
            }

            return Node2;
        }

        /// <summary>
        /// Decides whether the end symbol should show an up break: true unless one of its parent
        /// symbol's children on the same page, directly or inside a line-position folder, is a link
        /// or is a listed position lying higher than it. Without a parent symbol the answer is
        /// true.
        /// </summary>
        public static bool GetFlagUp(TreeNode Node2, StructUGOPosition Ugo2, List<StructUGOPosition> UGOPositions)
        {
            bool IsUp = true;
            TreeNode Node3 = GetParentUgo(Node2);

            if (Node3 != null)
            {

                foreach (TreeNode folder in Node3.Nodes)
                {
                    if (folder.Tag != null)
                    {
                        if (folder.Tag is StructLinePosition)
                        {
                            foreach (TreeNode node in folder.Nodes)
                            {
                                if (node.Tag != null && node.Tag is StructUGOPosition)
                                {
                                    StructUGOPosition Data = node.Tag as StructUGOPosition;

                                    // Higher siblings count only when they are also in the flat
                                    // position list, so tree entries not placed on the sheet do
                                    // not block the up break.
                                    bool is_ugo = UGOPositions.Find(Item => Item.Handle == Data.Handle) != null;


                                    // Node2 is excluded by comparing TreeNode handles, so the end
                                    // symbol never blocks itself.
                                    if (Data.PageNumber == Ugo2.PageNumber && Node2.Handle != node.Handle)
                                    {
                                        if (Data.IsLink)
                                        {
                                            return false;
                                        }
                                        if (is_ugo && Data.Position.Y > Ugo2.Position.Y)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        else if (folder.Tag is StructUGOPosition)
                        {
                            StructUGOPosition Data = folder.Tag as StructUGOPosition;

                            bool is_ugo = UGOPositions.Find(Item => Item.Handle == Data.Handle) != null;

                            if (Data.PageNumber == Ugo2.PageNumber && Node2.Handle != folder.Handle)
                            {
                                if (Data.IsLink)
                                {
                                    return false;
                                }

                                if (is_ugo && Data.Position.Y > Ugo2.Position.Y)
                                {
                                    return false;
                                }
                            }

                        }
                    }

                }
            }


            return IsUp;
        }


        /// <summary>
        /// Returns the top Y for a vertical drop from the start symbol: the lowest Y, below
        /// UgoPositionY1, among the start node's children on the first page, restricted on a
        /// same-page segment to children above UgoPositionY2. For example, start Y 100 and end Y 40
        /// with children at 70 and 30 gives 70, since 30 is below the end. With no node or no match
        /// it returns UgoPositionY1 unchanged.
        /// </summary>
        public static double Ugo_GetPositionY1(TreeNode NodeUgo1, double UgoPositionY1, double UgoPositionY2, int PageNumber1, int PageNumber2)
        {
            double _Y1 = UgoPositionY1;

            if (NodeUgo1 == null) return _Y1;

            foreach (TreeNode folder in NodeUgo1.Nodes)
            {
                if (folder.Tag != null)
                {
                    // Inside a line-position folder only the first symbol child is examined; the
                    // unconditional break after it means later children in that folder never
                    // affect the result.
                    if (folder.Tag is StructLinePosition)
                    {
                        foreach (TreeNode node in folder.Nodes)
                        {
                            if (node.Tag != null && node.Tag is StructUGOPosition)
                            {
                                StructUGOPosition Data = node.Tag as StructUGOPosition;

                                // A first child on a different page ends the scan of that folder.
                                if (Data.PageNumber != PageNumber1)
                                {
                                    break;
                                }
                                else
                                {
                                    bool bc = true;
                                    // On a cross-page call any child on the start page qualifies;
                                    // on a same-page call it must lie above the end Y so the drop
                                    // does not overshoot the end.
                                    if (PageNumber1 == PageNumber2)
                                    {
                                        bc = false;
                                        if (Data.Position.Y > UgoPositionY2)
                                        {
                                            bc = true;
                                        }
                                    }
                                    if (bc && Data.Position.Y < _Y1)
                                    {
                                        _Y1 = Data.Position.Y;
                                        break;
                                    }
                                }

                                break;
                            }
                        }
                    }
                    else if (folder.Tag is StructUGOPosition)
                    {
                        StructUGOPosition Data = folder.Tag as StructUGOPosition;

                        if (Data.PageNumber == PageNumber1)
                        {
                            bool bc = true;
                            if (PageNumber1 == PageNumber2)
                            {
                                bc = false;
                                if (Data.Position.Y > UgoPositionY2)
                                {
                                    bc = true;
                                }
                            }
                            if (bc && Data.Position.Y < _Y1)
                            {
                                _Y1 = Data.Position.Y;
                            }
                        }
                    }
                }
            }

            return _Y1;
        }

        /// <summary>
        /// Returns the lowest Y strictly above UgoPositionY2 among the node's children on the given
        /// page, with 0 meaning nothing was found; e.g. end Y 20 with children at 50 and 35 gives
        /// 35. Folders again contribute only their first symbol child.
        /// </summary>
        public static double Ugo_GetPositionY2(TreeNode NodeUgo1, double UgoPositionY2, int PageNumber2)
        {
            // 0 doubles as the "not found yet" marker, so the first qualifying Y is always taken
            // and later ones replace it only if lower.
            double _Y2 = 0;

            if (NodeUgo1 == null) return _Y2;

            foreach (TreeNode folder in NodeUgo1.Nodes)
            {
                if (folder.Tag != null)
                {
                    if (folder.Tag is StructLinePosition)
                    {
                        foreach (TreeNode node in folder.Nodes)
                        {
                            if (node.Tag != null && node.Tag is StructUGOPosition)
                            {
                                StructUGOPosition Data = node.Tag as StructUGOPosition;

                                if (Data.PageNumber != PageNumber2)
                                {
                                    break;
                                }
                                else if (Data.Position.Y > UgoPositionY2 && (Data.Position.Y < _Y2 || _Y2 == 0))
                                {
                                    _Y2 = Data.Position.Y;
                                    break;
                                }

                                break;
                            }
                        }
                    }
                    else if (folder.Tag is StructUGOPosition)
                    {
                        StructUGOPosition Data = folder.Tag as StructUGOPosition;

                      if (Data.PageNumber == PageNumber2)
                       {
                            if (Data.Position.Y > UgoPositionY2)
                            {
                                if (Data.Position.Y < _Y2 || _Y2 == 0)
                                {
                                    _Y2 = Data.Position.Y;
                                }
                            }
                        }
                    }
                }
            }

            return _Y2;
        }

        public static double Ugo_GetPositionBelow(double PosX, double PosY, int PageNumber, ref List<StructLines> Lines)
        {
            double _Y = PosY;
            bool bl;
            do
            {
                bl = false;
                foreach (StructLines Item in Lines)
                {
                    if (Item.PageNumber == PageNumber)
                    {
                        // Coordinates are compared exactly, so lines only join when their
                        // endpoints were built from identical values, as the drawing code above
                        // does.
                        if (Item.OneLine.StartPoint.X == PosX)
                        {
                            if (Item.OneLine.StartPoint.Y == _Y)
                            {
                                if (Item.OneLine.EndPoint.Y < _Y && Item.OneLine.EndPoint.X == PosX)
                                {
                                    _Y = Item.OneLine.EndPoint.Y;
                                    bl = true;
                                    break;
                                }
                                // A line whose start matches the current point but does not go
                                // down is skipped without checking its end point, since both its
                                // ends cannot then extend the chain downward.
                                continue;
                            }
                        }

                        // Lines drawn bottom-to-top are handled by matching the end point and
                        // stepping to the start point instead.
                        if (Item.OneLine.EndPoint.X == PosX)
                        {
                            if (Item.OneLine.EndPoint.Y == _Y)
                            {
                                if (Item.OneLine.StartPoint.Y < _Y)
                                {
                                    if (Item.OneLine.StartPoint.X == PosX)
                                    {
                                        _Y = Item.OneLine.StartPoint.Y;
                                        bl = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            } while (bl == true);

            return _Y;
        }



    }

}
