/*
 * Places the blocks of a device tree on sheet pages in the target drawing and draws the links
 * between them. PrintBlockTreeStack pops BlockContext entries one at a time. For each one it picks
 * an insertion point from the parent's recorded point and the layout fields shared by the class
 * (insertionPoint, originPoint, originPointMaxX, maxPositionY, maxPage, bl_x, bl_y), moves to a
 * new row or page column when a limit or a frame edge is near, copies the block, and records its
 * point in shema_Handle10_Point. It then adds labels, draws the parent link and the ring closures,
 * and pushes the children. Because all of this state lives in static fields, values left by one
 * block steer the next, and they carry over into later calls. The polyline being built is shared
 * through list_Point2d, which has to be empty whenever a new link starts.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;


namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Lays out the structural diagram by walking the device tree depth-first with an explicit
        /// stack. For each block it picks an insertion point, copies the block into the target
        /// drawing, draws its connecting polylines and ring closures, and adds labels. lineNumber
        /// is incremented once for every line name that gets a numbered label, and newbrs is passed
        /// on to every IsDrawBorder call.
        /// </summary>
        public static void PrintBlockTreeStack(Database db, Transaction tr, DwgBC dwgBC, List<BlockData> rootBlocks, Point3d startPoint, ref int lineNumber, ref List<ObjectId> newbrs)
        {
            // With no active document MdiActiveDocument is null and reading doc.Editor throws a
            // NullReferenceException, so that error comes before any layout work starts. The
            // drawing itself goes through db, tr, CURDB and dwgBC, not through this document.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // levels and queue are declared but nothing here reads or fills them.
            List<List<BlockData>> levels = new List<List<BlockData>>();

            // Each pop takes the context pushed most recently. That makes the walk depth-first:
            // once a block's children are pushed they sit on top, so the whole subtree is laid out
            // before the block's next sibling is reached.
            Stack<BlockContext> stack = new Stack<BlockContext>();
            Queue<BlockContext> queue = new Queue<BlockContext>();

            // list_Point2d is shared state that builds the polyline currently being drawn. It is
            // reset here so leftover points from an earlier call never join the first line.
            list_Point2d = new List<Point2d>();

            bool bol_next_maxpage = false;

            // Read only at the ring-closure step, where it is cleared; nothing in this method adds
            // to it.
            Dictionary<string, int> dict_LineName_Number = new Dictionary<string, int>();
            // Maps a line name to the number it was given. A name present here is not labelled
            // again, so each name gets one leader per group. Box blocks and row wraps replace or
            // reset it, which starts a new group.
            Dictionary<string, int> dict_LineName_Number_Boxes = new Dictionary<string, int>();


            // A null root list produces nothing. An empty list skips the loop, so
            // rootBlocks.First() below is only reached when there is at least one root.
            if (rootBlocks != null)
            {
                // Roots are pushed last-to-first so the stack pops them in their original order.
                // Each root gets a fresh BlockData as parent, and later branches test
                // Parent.Handle10 == null to recognise a top-level context.
                for (int i = rootBlocks.Count - 1; i >= 0; i--)
                {
                    // Roots after the first get neither CurrentPoint nor ParentPoint. Point3d is a
                    // value type, so both start at (0,0,0) until placement writes CurrentPoint.
                    // Their X and Y come from the later-root branch below, which reads originPoint
                    // and maxPositionY, not from the context.
                    if (i > 0)
                    { 
                        stack.Push(new BlockContext { Current = rootBlocks[i], Parent = new BlockData() });
                    }
                    else if (i == 0)
                    {
                        // Only the first root carries startPoint as its CurrentPoint; the other
                        // roots get their position from the row logic below.
                        stack.Push(new BlockContext { Current = rootBlocks[i], CurrentPoint = startPoint, Parent = new BlockData() }); 
                    }
                }

                // Counts popped contexts. The loop stops at 300000 as a guard against a tree that
                // keeps pushing.
                int counter = 1;
                // Starts at 2 so that a link with no collapsed blocks prints nothing; the number
                // is only written when it is above 2.
                int counterBranching = 2;

                // Each pass handles one popped context, and no context is pushed back. The stack
                // only grows again when a placed block pushes its children, so the loop ends once
                // every subtree is exhausted or the counter reaches its limit.
                while (stack.Count > 0)
                {
                    BlockContext BC = new BlockContext();
                    BC = stack.Pop();
                     
                    // Compact mode (isFull false) merges a run of identical devices into one link.
                    if (!isFull)
                    {
                        // Collapse a chain: a plain block with no branching flag, the same
                        // equipment as its parent, and exactly one child of the same equipment is
                        // not drawn. Its child is pushed with the original parent and parent point
                        // instead. For example, three identical detectors in a row become one
                        // line, and counterBranching goes from 2 to 3 or higher; that value is
                        // later printed beside the line.
                        if (BC.Current.Type == "BlockData"
                            && BC.Parent.Type == "BlockData"
                            && BC.Current.IdEquipment == BC.Parent.IdEquipment
                            && string.IsNullOrEmpty(BC.Current.IsBranching)
                            && string.IsNullOrEmpty(BC.Parent.IsBranching)
                            && BC.Current.Children.Count == 1
                            && BC.Current.IdEquipment == BC.Current.Children.First().IdEquipment)
                        {
                            // The skipped block is never placed, so nothing gets written to
                            // shema_Handle10_Point for its Handle10.
                            stack.Push(new BlockContext { Current = BC.Current.Children.First(), Parent = BC.Parent, ParentPoint = BC.ParentPoint });
                            // The counter is shared across the whole walk and goes back to 2 only
                            // when some link prints it, or in full mode. Runs collapsed in
                            // separate chains therefore add up until a drawn link consumes the
                            // value. For example, two collapsed blocks give 4, and the next
                            // printed label shows 4.
                            counterBranching++;
                            // continue jumps straight to the next pop. It skips the counter
                            // increment at the bottom of the loop, so collapsed contexts are not
                            // counted toward the 300000 stop.
                            continue;
                        }
                    }
                    else
                    {
                        // Full mode draws every block, so the collapse counter stays at its base
                        // value.
                        counterBranching = 2;
                    }

                    // lineNamesString is built but not read further on.
                    string lineNamesString = string.Join(";", BC.Current.LineNames);

                    // A BlockData that already has a point in shema_Handle10_Point is not placed
                    // again and goes straight to its closures and children. Riser, Break and Box
                    // nodes go through placement every time they are popped.
                    if (!(shema_Handle10_Point.TryGetValue(BC.Current.Handle10, out Point3d skipPoint) && BC.Current.Type == "BlockData"))
                    {

                        // Разбивка на многовыводные по ветвям
                        if (BC.Current.Type == "Box" || BC.Current.Children.Count > 1)
                        {
                            // Splits the children so plain children come first and branching ones
                            // last. Children are pushed in reverse further down, so the first
                            // child here is the first one laid out. Plain runs therefore continue
                            // on the parent's row, and boxes and branches are placed after them.
                            List<BlockData> List_boxes = new List<BlockData>();
                            // Both lists are filled in one pass over the original Children, so
                            // each group keeps the relative order its members had before the
                            // split.
                            List<BlockData> List_nonBranchElektra = new List<BlockData>();
                            foreach (BlockData child in BC.Current.Children)
                            {
                                // A child counts as a branch when it is a Box or has any non-empty
                                // IsBranching. That includes the value this method writes for
                                // second-level acronyms, but only when that child was already
                                // visited earlier in this walk or an earlier call.
                                if (child.Type == "Box" || !string.IsNullOrEmpty(child.IsBranching))
                                {
                                    List_boxes.Add(child);
                                }
                                else
                                {
                                    List_nonBranchElektra.Add(child);
                                }
                            }
                            // The list is rebuilt in place, so the reordering stays on the shared
                            // BlockData and is seen by any later context that holds the same node.
                            BC.Current.Children.Clear();
                            BC.Current.Children.AddRange(List_nonBranchElektra);

                            // Only the plain children are sorted by depth. Boxes and branching
                            // children keep their original relative order after them.
                            SortChildrenByDepth(BC.Current);
                            BC.Current.Children.AddRange(List_boxes);
                        }

                        if (BC.Current.Type == "Box")
                        {
                            // A Box takes the next line number under its own LineName, which
                            // counts as already labelled. Two boxes with the same LineName
                            // overwrite the entry with the newer number.
                            dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++;

                            // del_EndOfPage is the stagger that row wraps add near a page edge.
                            // Starting a Box starts the stagger from zero again.
                            del_EndOfPage = 0;
                        }

                        // Marking the block as branching affects what comes after it: its children
                        // see a branching parent when the placement branches below are chosen, and
                        // the chain-collapse test refuses to merge through it.
                        if (secondLevelAcronyms.Contains(BC.Current.Acronym))
                        {
                            // The flag is written onto the shared BlockData, not onto the context.
                            // It therefore stays for every later visit of this node, in this call
                            // and in later calls, and it also makes this node count as a branching
                            // child in its parent's reordering.
                            BC.Current.IsBranching = "secondLevelAcronym";
                        }

                        ///////////////////////  Определение очерендного узла где будет размещен блок ///////////////////////
                        if (Globals.ReportDirectionRight)
                        {
                            (double startX, double endX, int counter_interval) = GetInterval(insertionPoint.X);
                            // Вычисляем координаты для текущей страницы

                            Point3d temp = new Point3d(startX + 50 * scale, originPoint.Y, originPoint.Z);

                            // originPointMaxX only grows. Once the layout has moved to a later
                            // column, originPoint never goes back to an earlier one, even when
                            // GetInterval returns a lower start.
                            if (temp.X > originPointMaxX)
                            {
                                // temp lies 50*scale inside the page that the current insertion
                                // point falls in. For example, at scale 1 a page starting at X
                                // 1000 gives 1050. If originPointMaxX was 600 it becomes 1050; if
                                // it was already 1450 it stays 1450 and the origin is pinned
                                // there.
                                originPointMaxX = temp.X;
                                // originPoint takes its Y from bl_y, the row last worked on, not
                                // from the previous origin. Row wraps and second-level rows
                                // measured from originPoint therefore start from the current row.
                                originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                            }
                            else if (temp.X <= originPointMaxX)
                            {
                                // When the current page is not further right than the furthest
                                // column reached, the origin is still rebuilt at originPointMaxX
                                // with the current row's Y, so an earlier page never becomes the
                                // origin again.
                                originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                            }
                        }

                        // The first root stays at the current Y and only snaps X to the column
                        // origin.
                        if (BC.Current.Type == "BlockData" && BC.Parent.Handle10 == null && rootBlocks.First().Handle10 == BC.Current.Handle10)
                        {
                            // bl_x is set as well as insertionPoint because the row-wrap test
                            // further down reads bl_x. Without it a stale bl_x from the previous
                            // block could trigger or miss a wrap for the first root.
                            bl_x = originPoint.X;
                            insertionPoint = new Point3d(bl_x, insertionPoint.Y, insertionPoint.Z);
                        }
                        else if (BC.Current.Type == "BlockData" && BC.Parent.Handle10 == null && rootBlocks.First().Handle10 != BC.Current.Handle10)
                        {
                            // Any later root starts a fresh row one block height below the lowest
                            // point placed so far (maxPositionY).
                            bl_x = originPoint.X;
                            insertionPoint = new Point3d(bl_x, maxPositionY - distanceBetweenBlocks_y, insertionPoint.Z);
                        }
                        else if ((secondLevelAcronyms.Contains(BC.Current.Acronym) && BC.Parent.Type == "Break" && BC.Parent.ParentHandle == "" && BC.Parent.Children.Count > 0 && BC.Parent.Children.First().Handle10 == BC.Current.Handle10)
                              || (secondLevelAcronyms.Contains(BC.Current.Acronym) && BC.Parent.Type == "Riser" && BC.Parent.ParentHandle == "" && BC.Parent.Children.Count > 0 && BC.Parent.Children.First().Handle10 == BC.Current.Handle10)
                              || (secondLevelAcronyms.Contains(BC.Current.Acronym) && BC.Parent.Type == "BlockData" && BC.Parent.ParentHandle == "" && BC.Parent.Children.Count > 0 && BC.Parent.Children.First().Handle10 == BC.Current.Handle10))
                        {
                            // A second-level device that is the first child of a Break, Riser or
                            // plain block with an empty ParentHandle stays on the parent's row,
                            // one step right of the column origin rather than right of the parent.
                            // maxPositionY is left as it is in this branch.
                            insertionPoint = new Point3d(originPoint.X + distanceBetweenBlocks_x, BC.ParentPoint.Y, insertionPoint.Z);
                        }
                        else if (secondLevelAcronyms.Contains(BC.Current.Acronym))
                        {
                            // Any other second-level device starts a new row one step right of the
                            // origin.
                            insertionPoint = new Point3d(originPoint.X + distanceBetweenBlocks_x, maxPositionY - distanceBetweenBlocks_y, insertionPoint.Z);
                        }
                        else if (BC.Parent.Radiochannel != "none" && BC.Parent.Radiochannel != null)
                        {
                            // This branch covers children of a radio block, meaning any
                            // Radiochannel other than "none" or null. The child goes straight
                            // below the parent, and maxPositionY is set to that row outright, even
                            // when an earlier block had already gone lower.
                            bl_x = BC.ParentPoint.X;
                            bl_y = BC.ParentPoint.Y - distanceBetweenBlocks_y;
                            maxPositionY = bl_y;
                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                        }
                        else if (!secondLevelAcronyms.Contains(BC.Parent.Acronym) || BC.Current.Type != "Riser")
                        {
                            // КЛЕМ
                            if (
                                (BC.Current.Type == "Riser" && BC.Current.ParentHandle == "" && BC.Parent.Handle10 == null)
                                || (BC.Current.Type == "Break" && BC.Current.ParentHandle == "" && BC.Parent.Handle10 == null)
                                || (BC.Current.Type == "BlockData" && BC.Current.MasterLinesTrue.Count > 0 && !secondLevelAcronyms.Contains(BC.Current.Acronym))
                                || (BC.Current.Type == "BlockData" && BC.Parent.Handle10 == null && rootBlocks.First().Handle10 != BC.Current.Handle10)
                            )
                            {
                                // The test above catches risers and breaks with an empty
                                // ParentHandle and no parent context, plain blocks that carry
                                // master lines but are not second-level devices, and later roots.
                                // In vertical mode all of them open in the furthest column reached
                                // (originPointMaxX).
                                if (Globals.ReportDirectionRight)
                                {
                                    bl_x = originPointMaxX;
                                    // This exact double comparison finds the very first slot of a
                                    // sheet (20*scale below the user point, at the column origin).
                                    // That slot is reused rather than moved down, so several
                                    // parentless blocks can share the first row.
                                    if (insertionPoint.Y == pointUser.Y - 20 * scale
                                        && insertionPoint.X == bl_x) // Если несколько блоков начинаются но нет их родителя (БЖ)
                                    {
                                        // In this case nothing moves: insertionPoint is rebuilt
                                        // with the same coordinates, and bl_y takes its Y so that
                                        // the later steps that read bl_y (frame checks and wraps)
                                        // start from this first row.
                                        insertionPoint = new Point3d(bl_x, insertionPoint.Y, insertionPoint.Z);
                                        bl_y = insertionPoint.Y;
                                    }
                                    else
                                    {
                                        // In every other case the block opens a new row below the
                                        // lowest placed block.
                                        bl_y = maxPositionY - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }
                                }
                                else
                                {
                                    bl_x = originPoint.X;
                                    double startY = 0;
                                    (startY, _,_) = GetInterval(insertionPoint.Y);
                                    // In horizontal mode pages are stacked by Y, so the first-slot
                                    // test uses the page start that GetInterval returns for the
                                    // current Y instead of pointUser. For example, a page starting
                                    // at Y 600 at scale 1 makes 580 the first slot.
                                    if (insertionPoint.Y == startY - 20 * scale 
                                        && insertionPoint.X == bl_x) // Если несколько блоков начинаются но нет их родителя (БЖ)
                                    {
                                        // Unlike the vertical branch, bl_y is not reassigned here,
                                        // so it keeps whatever value the previous block left while
                                        // insertionPoint stays where it is.
                                        insertionPoint = new Point3d(bl_x, insertionPoint.Y, insertionPoint.Z);
                                    }
                                    else
                                    {
                                        bl_y = maxPositionY - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }
                                    
                                }
                            }
                            // КОНЕЦ КЛЕМ
                            // Разрыв
                            else if (BC.Current.Type == "Break")
                            {
                                // showBreaks decides whether a Break is a visible step on the row
                                // (the else branch) or is merged away. With breaks hidden, only
                                // the same-Position_name pair below changes the context; every
                                // other Break keeps the current insertionPoint.
                                if (!showBreaks)
                                {
                                    // bol_next_maxpage is set here, but nothing in this method
                                    // reads it.
                                    bol_next_maxpage = true;
                                    // Only a Break whose single child is another Break with the
                                    // same Position_name is collapsed. Any other Break falls
                                    // through with no new position, so it is placed at the current
                                    // insertionPoint.
                                    if (BC.Current.Children.Count == 1
                                        && BC.Current.Children.First().Type == "Break"
                                        && BC.Current.Position_name == BC.Current.Children.First().Position_name)
                                    {
                                        // What lies beyond the pair decides how it is merged. If
                                        // the second break has children, the context moves on to
                                        // the first of them; otherwise, if the second break has
                                        // closures, those closures are moved onto the parent and
                                        // placement is skipped.
                                        if (BC.Current.Children.First().Children.Count > 0)
                                        {
                                            // The first grandchild behind the pair takes the place
                                            // of this context. Its other grandchildren are not
                                            // pushed from this context.
                                            BC.Current = BC.Current.Children.First().Children[0];

                                            // ConnectedLines is rebuilt from the lines that appear
                                            // on both sides of the break. A line counts only when
                                            // its name and its type both match between the
                                            // grandchild's master lines and the parent's.
                                            BC.Current.ConnectedLines.Clear();

                                            // Собираем все строки
                                            List<LineData> allCurrentLines = new List<LineData>();
                                            // The null checks let a block that has only one of the
                                            // two master lists still be matched; a missing list
                                            // simply contributes no lines.
                                            if (BC.Current.MasterLinesTrue != null) allCurrentLines.AddRange(BC.Current.MasterLinesTrue);
                                            if (BC.Current.MasterLinesFalse != null) allCurrentLines.AddRange(BC.Current.MasterLinesFalse);

                                            // The parent side is the block before the first break,
                                            // so the match keeps only the lines that run through
                                            // both breaks from that block to the grandchild.
                                            List<LineData> allOldLines = new List<LineData>();
                                            if (BC.Parent.MasterLinesTrue != null) allOldLines.AddRange(BC.Parent.MasterLinesTrue);
                                            if (BC.Parent.MasterLinesFalse != null) allOldLines.AddRange(BC.Parent.MasterLinesFalse);

                                            // Проходим по всем комбинациям
                                            foreach (var newline in allCurrentLines)
                                            {
                                                // Null entries in either master list are skipped
                                                // rather than compared.
                                                if (newline == null) continue;

                                                foreach (var oneline in allOldLines)
                                                {
                                                    if (oneline == null) continue;

                                                    if (newline.lineName == oneline.lineName && newline.type == oneline.type)
                                                    {
                                                        if (BC.Current.ConnectedLines == null)
                                                            BC.Current.ConnectedLines = new List<LineData>();

                                                        LineData foundLine = new LineData();
                                                        // The LineData instance is taken from
                                                        // dwgBC.lineDatalist by name and type, so every
                                                        // block connected through the same line shares one
                                                        // object. If no entry matches, null is added, and
                                                        // the draw loops skip null lines.
                                                        foundLine = dwgBC.lineDatalist.FirstOrDefault(lineData => lineData.lineName == newline.lineName && lineData.type == newline.type);

                                                        // Contains stops a line being added twice when it
                                                        // appears in both the true and false master lists.
                                                        if (!BC.Current.ConnectedLines.Contains(foundLine))
                                                        {
                                                            BC.Current.ConnectedLines.Add(foundLine);
                                                        }
                                                    }
                                                }
                                            }
                                            // LineName becomes the matched names joined by ';'.
                                            // For example, l1 and l3 give "l1;l3", and an empty
                                            // match gives "".
                                            string lineNames = string.Join(";",
                                                            BC.Current.ConnectedLines
                                                                .Select(b => b.lineName));
                                            // LineName is what the link code further down writes
                                            // in the leader beside the incoming line, and it is
                                            // the key used in dict_LineName_Number_Boxes to decide
                                            // whether that name is numbered again.
                                            BC.Current.LineName = lineNames;
                                        }
                                        else if (BC.Current.Children.First().listClosedTo.Count > 0)
                                        {
                                            // listClosedTo is read from the second break.
                                            // newClosedToList collects, for each of its closures,
                                            // only the lines that this first break also carries in
                                            // ConnectedLines.
                                            List<ClosedTo> newClosedToList = new List<ClosedTo>();
                                            List<ClosedTo> listClosedTo = new List<ClosedTo>();

                                            listClosedTo = BC.Current.Children.First().listClosedTo;

                                            foreach (ClosedTo closedTo in listClosedTo)
                                            {
                                                // Each closure is rebuilt with the same target
                                                // handle and a new, empty line list, so the second
                                                // break's own ClosedTo objects and their line lists
                                                // are left unchanged.
                                                ClosedTo newClosedTo = new ClosedTo();
                                                newClosedTo.Handle10 = closedTo.Handle10;
                                                newClosedTo.listLineData = new List<LineData>();

                                                foreach (LineData oldLine in closedTo.listLineData)
                                                {
                                                    // The first break's ConnectedLines are the reference
                                                    // set. A closure line whose name and type are not
                                                    // found there is dropped, so the parent inherits
                                                    // only rings that really pass through this break.
                                                    foreach (LineData newLine in BC.Current.ConnectedLines)
                                                    {
                                                        // Lines are compared by name and type. The stored
                                                        // instance is the one from ConnectedLines, and each
                                                        // is added at most once per closure.
                                                        if (oldLine.lineName == newLine.lineName && oldLine.type == newLine.type && !newClosedTo.listLineData.Contains(newLine))
                                                        {
                                                            newClosedTo.listLineData.Add(newLine);
                                                        }
                                                    }
                                                }

                                                // A closure left with no matching line is dropped.
                                                if (newClosedTo.listLineData.Count > 0)
                                                {
                                                    newClosedToList.Add(newClosedTo);
                                                }
                                            }


                                            // The context switches to the parent, and its children
                                            // and closures are replaced. Because Children is
                                            // cleared, nothing under this branch is pushed again
                                            // from here.
                                            BC.Current = BC.Parent;
                                            BC.Current.Children.Clear(); // Обязательно очищаем!
                                            // listClosedTo is emptied before the filtered closures
                                            // are added, so the parent ends up with only the rings
                                            // that pass through both breaks and none of its
                                            // previous closures.
                                            BC.Current.listClosedTo.Clear();
                                            BC.Current.listClosedTo.AddRange(newClosedToList);

                                            // Jumps past placement, tagging and line drawing to
                                            // the ring-closure step, so the parent's new closures
                                            // are drawn from its existing point.
                                            goto whereNotToPlaceTheBlock;
                                        }
                                    }
                                }
                                else
                                {
                                    // With breaks shown, a Break sits one step to the right on the
                                    // same row.
                                    bl_x = insertionPoint.X + distanceBetweenBlocks_x;
                                    bl_y = insertionPoint.Y;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                }
                            }
                            else if (BC.Current.Type == "Break" && BC.Current.BreakPosition == "end")
                            {

                            }
                            else if (BC.Parent.Type == "Break" && BC.Parent.ParentHandle == "")
                            {
                                // Under a top-level Break, a child whose Position_name differs
                                // from the first child's moves bl_y down one row. insertionPoint
                                // is not rebuilt here, so only later steps that read bl_y see the
                                // change.
                                if (BC.Parent != null && BC.Parent.Children != null && BC.Parent.Children.Count > 0)
                                {
                                    if (BC.Parent.Children.First().Position_name != BC.Current.Position_name)
                                    {
                                        bl_y = bl_y - distanceBetweenBlocks_y;
                                    }
                                }
                            }
                            else if (BC.Current.Type == "Riser" 
                                     && !string.IsNullOrEmpty(BC.Current.Line_names_out) 
                                     && string.IsNullOrEmpty(BC.Current.Line_names_in)
                                     && BC.Current.listClosedTo.Count > 0)
                            {

                            }
                            else if (BC.Current.Radiochannel != "none" && BC.Current.Radiochannel != null)
                            {

                            }
                            else if (BC.Parent.Type == "Box" || !string.IsNullOrEmpty(BC.Parent.IsBranching) || BC.Parent.Children.Count > 1 )
                            {
                                // The first of several children goes one row below the parent. It
                                // is shifted one step right when the parent is a top-level Riser
                                // or Break, a second-level device, or its direct parent by handle;
                                // otherwise it stays in the parent's column.
                                if (BC.Parent.Children.Count > 1 && BC.Parent.Children.First() == BC.Current)
                                {
                                    if ((BC.Parent.Type == "Riser" && BC.Parent.ParentHandle == "") || (BC.Parent.Type == "Break" && BC.Parent.ParentHandle == "") || secondLevelAcronyms.Contains(BC.Parent.Acronym))
                                    {
                                        // For example, a parent at (100, 500) with a horizontal
                                        // step of 40 and a vertical step of 30 puts this child at
                                        // (140, 470), diagonally right and below.
                                        bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                        bl_y = BC.ParentPoint.Y - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }
                                    else if (BC.Current.ParentHandle == BC.Parent.Handle10)
                                    {
                                        bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                        bl_y = BC.ParentPoint.Y - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }
                                    else
                                    {
                                        // For example, a parent at (100, 500) with a vertical step
                                        // of 30 puts the child at (100, 470), directly below the
                                        // parent in the same column.
                                        bl_x = BC.ParentPoint.X;
                                        bl_y = BC.ParentPoint.Y - distanceBetweenBlocks_y;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }

                                    // The collision probe works on a separate point, so
                                    // insertionPoint keeps the chosen slot unless the probe finds
                                    // it taken and a replacement is picked.
                                    Point3d new_insertionPoint = new Point3d();
                                    new_insertionPoint = new Point3d(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);

                                    // The slot is already used by another block. A leaf child goes
                                    // half a row below the parent instead, and that point is not
                                    // checked for collisions again until the final scan.
                                    if (DictionaryContainsValuePoint(shema_Handle10_Point, new_insertionPoint))
                                    {
                                        // A childless child takes the half-row slot below the
                                        // parent. A child with children of its own goes to the
                                        // rightward scan instead, which always ends on a point
                                        // that is not yet in shema_Handle10_Point.
                                        if (BC.Current.Children.Count == 0)
                                        {
                                            // For example, a parent at (100, 500) with a vertical
                                            // step of 30 puts a leaf child at (100, 485), halfway
                                            // between the parent's row and the next one.
                                            bl_y = BC.ParentPoint.Y - distanceBetweenBlocks_y / 2;
                                            bl_x = BC.ParentPoint.X;
                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        }
                                        else
                                        {
                                            // Scans right one step at a time. Past limitX it wraps
                                            // to a new row starting two steps right of the origin.
                                            // The loop only ends on a free point, and points are
                                            // compared exactly.
                                            do
                                            {
                                                // For example, with a 40-unit step and limitX 200, a
                                                // probe 120 right of the origin tries 160 and then
                                                // 200; at 200 it wraps to origin + 80 one row under
                                                // maxPositionY, and the scan continues from there if
                                                // that point is taken too.
                                                new_insertionPoint = new Point3d(new_insertionPoint.X + distanceBetweenBlocks_x, new_insertionPoint.Y, 0);
                                                if (new_insertionPoint.X - originPoint.X >= limitX)
                                                {
                                                    bl_x = originPoint.X + 2 * distanceBetweenBlocks_x;
                                                    bl_y = maxPositionY - distanceBetweenBlocks_y;
                                                    new_insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                                    // The new row is always lower than maxPositionY, so
                                                    // this test always updates it.
                                                    if (bl_y <= maxPositionY)
                                                    {
                                                        maxPositionY = bl_y;
                                                    }
                                                }
                                            } while (DictionaryContainsValuePoint(shema_Handle10_Point, new_insertionPoint));

                                            bl_x = new_insertionPoint.X;
                                            bl_y = new_insertionPoint.Y;

                                            // maxPositionY tracks the lowest Y used so far; lower
                                            // rows have smaller Y.
                                            if (bl_y <= maxPositionY) { maxPositionY = bl_y; }
                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        }

                                    }
                                    else
                                    {
                                        // The slot is free, so the child keeps it; maxPositionY
                                        // drops to this row when it is the lowest row placed so
                                        // far, and otherwise stays.
                                        bl_y = new_insertionPoint.Y;
                                        bl_x = new_insertionPoint.X;
                                        if (bl_y <= maxPositionY)
                                        {
                                            maxPositionY = bl_y;
                                        }
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    }
                                }

                                // Если ветвление идет из шлейфа А BC.Parent имеет тип Riser или Break
                                else if (BC.Parent.Type == "Riser" && BC.Parent.ParentHandle == "" && BC.Parent.Children.Last() != BC.Current
                                || BC.Parent.Type == "Break" && BC.Parent.ParentHandle == "" && BC.Parent.Children.Last() != BC.Current)
                                {
                                    // A child that is not the last one of a Riser or Break with an
                                    // empty ParentHandle opens a new row below everything placed
                                    // so far, one step right of the parent. maxPositionY is not
                                    // changed here; it moves when the block is copied further
                                    // down.
                                    bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                    bl_y = maxPositionY - distanceBetweenBlocks_y;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                }

                                else if (BC.Parent.Children.Count > 1 && BC.Parent.Children.Last() == BC.Current || BC.Parent.Children.Count == 1 && BC.Parent.Children.First() == BC.Current)
                                {

                                    // startInterval is the parent's page index, read along X in
                                    // vertical mode and along Y in horizontal mode. It is compared
                                    // with maxPage below to tell whether a later page already
                                    // exists.
                                    int startInterval = 0;

                                    if (Globals.ReportDirectionRight)
                                    {
                                        (_, _, startInterval) = GetInterval(BC.ParentPoint.X);
                                    }
                                    else
                                    {
                                        (_, _, startInterval) = GetInterval(BC.ParentPoint.Y);
                                    }

                                    // Checks whether the slot right of the parent is free. Z is 0
                                    // here, so the lookup depends on how
                                    // DictionaryContainsValuePoint treats Z.
                                    Point3d parentInsertPoint = new Point3d(BC.ParentPoint.X + distanceBetweenBlocks_x, BC.ParentPoint.Y, 0);

                                    if (DictionaryContainsValuePoint(shema_Handle10_Point, parentInsertPoint))
                                    {

                                        // Проверка на то чтобы в окне был только 1 ШС
                                        if (Globals.ReportDirectionRight) // Вертикальный вывод
                                        {
                                            (double startX, _, int end_interval) = GetInterval(parentInsertPoint.X);
                                            (double startIntervalPart, _) = GetIntervalByPage(maxPage);

                                            // The parent sits in an earlier page column than
                                            // maxPage. The block moves to the latest column at the
                                            // same offset inside the column. For example, if
                                            // parentInsertPoint.X - startX is 30, the block goes
                                            // to startIntervalPart + 30, one row below the lowest
                                            // point on that page.
                                            if (maxPage > end_interval)
                                            {
                                                double dt = parentInsertPoint.X - startX;
                                                // maxPositionY is replaced by the value
                                                // GetMaxPositionYOnPage returns for maxPage, so the
                                                // new row is measured from that page's lowest point
                                                // rather than from the lowest point overall.
                                                maxPositionY = GetMaxPositionYOnPage(maxPage);

                                                bl_x = startIntervalPart + dt;
                                                bl_y = maxPositionY - distanceBetweenBlocks_y;
                                                insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                                // originPoint follows the move so that wraps and new
                                                // rows on this page start at the correct column.
                                                originPoint = new Point3d(startIntervalPart + 50 * scale, originPoint.Y, originPoint.Z);
                                            }
                                            else
                                            {
                                                // The slot is taken on the current page, so the
                                                // block opens a new row below everything else and
                                                // the lowest point moves down with it.
                                                bl_y = maxPositionY - distanceBetweenBlocks_y;
                                                maxPositionY = bl_y;

                                                bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                                insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                            }

                                        }
                                        else // Горизонтальный вывод
                                        {
                                            // Horizontal mode has no page-column test in this
                                            // branch, so a taken slot opens a new row below
                                            // everything, one step right of the parent, and
                                            // maxPositionY moves down with it.
                                            bl_y = maxPositionY - distanceBetweenBlocks_y;
                                            maxPositionY = bl_y;

                                            bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        }
                                    }
                                    else
                                    {
                                        // The slot is free. The block stays on the parent's row
                                        // when the parent is already lower than anything else, or
                                        // when a later page exists.
                                        if (maxPositionY < BC.ParentPoint.Y || maxPage > startInterval)
                                        {
                                            // For example, a parent at (100, 470) with
                                            // maxPositionY 440 and a step of 40 keeps the parent's
                                            // row: the block goes to (140, 470).
                                            bl_y = BC.ParentPoint.Y;
                                            bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        }
                                        else
                                        {
                                            // Otherwise it goes on the lowest row. This test is
                                            // always true here because it is the negation of the
                                            // first half of the condition above.
                                            if (maxPositionY >= BC.ParentPoint.Y)
                                            {
                                                bl_y = maxPositionY;
                                                bl_x = BC.ParentPoint.X + distanceBetweenBlocks_x;
                                                insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A middle child of a Box or branching parent gets no new
                                    // position. It only starts a new labelling group by replacing
                                    // the dictionary.
                                    dict_LineName_Number_Boxes = new Dictionary<string, int>();
                                }
                            }
                            else
                            {
                                // Горизонтальный случай
                                if (insertionPoint.X - originPoint.X < limitX)
                                {
                                    // This is the plain continuation of a single line. The block
                                    // steps one slot right of the previous insertion point and
                                    // takes the parent's Y, so it lines up with the parent even if
                                    // insertionPoint had drifted to another row. For example, X
                                    // 140 with a 40 step gives X 180.
                                    bl_x = insertionPoint.X + distanceBetweenBlocks_x;
                                    bl_y = BC.ParentPoint.Y;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                }
                                // Вертикальный случай
                                else
                                {
                                    // Past limitX it still steps right while keeping the current
                                    // Y. The wrap below then moves it to the next row.
                                    bl_x = insertionPoint.X + distanceBetweenBlocks_x;
                                    bl_y = insertionPoint.Y;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                }
                            }
                        }

                        // These flags tell the wrap code whether the turn happens on an earlier
                        // page than the latest one (X and Y) or only below the current lowest row
                        // (X only).
                        bool drXgr = false; // надо ли перезаписать позицию Х для рамки
                        bool drYgr = false; // надо ли перезаписать позицию Y для рамки

                        if (Globals.ReportDirectionRight)
                        {

                            int positionOnThePage = 0;
                            (_, _, positionOnThePage) = GetInterval(insertionPoint.X);
                            // The block is on a page before maxPage, so the wrap has to carry the
                            // line over to the latest page.
                            if (positionOnThePage < maxPage)
                            {
                                drXgr = true;
                                drYgr = true;
                            }
                            else if (positionOnThePage == maxPage && maxPositionY < insertionPoint.Y)
                            {
                                // Only X is flagged when the block is on the latest page but above
                                // its lowest row. The wrap then staggers its vertical run sideways
                                // by del_EndOfPage so that it does not overlap earlier runs on
                                // that page.
                                drXgr = true;
                            }
                        }
                        else
                        {
                            // In horizontal mode the X flag only means the block is above the
                            // lowest row.
                            if (maxPositionY < insertionPoint.Y)
                            {
                                drXgr = true;
                            }

                            int positionOnThePage = 0;
                            (_,_, positionOnThePage) = GetInterval(insertionPoint.Y);
                            if (positionOnThePage < maxPage)
                            {
                                drYgr = true;
                            }
                        }

                        // Координаты Gr и параметры рамки отностиельно которой будем проверять грани рамки

                        string curHosueName = BC.Current.HouseName;
                        // These values select which frame IsDrawBorder checks and draws for the
                        // block's house and floor.
                        int curFloorNumber = BC.Current.FloorNumber;

                        double valueCurOrigin;

                        // Vertical pages are found by X (the column origin) and horizontal pages
                        // by Y (the row).
                        if (Globals.ReportDirectionRight)
                        {
                            valueCurOrigin = originPoint.X;
                        }
                        else
                        {
                            valueCurOrigin = insertionPoint.Y;
                        }

                        // IsDrawBorder returns the frame interval the value falls in, or null when
                        // no frame applies, in which case the bottom-edge check is skipped. Layout
                        // sizes are passed in unscaled units.
                        Interval Gr_intervals = IsDrawBorder(db, tr, valueCurOrigin, curHosueName, curFloorNumber, LayoutX/scale, LayoutY/scale, ref newbrs);
                        // Если есть близость к нижней грани рамке то перепрыгиваем на следующую колонку
                        if (Gr_intervals != null)
                        {

                            double lengthPageOffset;
                            double endPageOffset;

                            // The first frame keeps a wider bottom margin than the following ones:
                            // 70 versus 30 drawing units, plus the page offset, all times scale.
                            if (Gr_intervals.Index == 1)
                            {
                                // For example, scale 2 and PageOffset 5 give a margin of 150 on
                                // the first frame and 70 on later ones. A block whose Y lies
                                // within that distance of the bottom edge is moved to the next
                                // column.
                                lengthPageOffset = 70 * scale + Globals.PageOffset * scale;
                            }
                            else
                            {
                                lengthPageOffset = 30 * scale + Globals.PageOffset * scale; 
                            }

                            if (Globals.ReportDirectionRight)
                            {
                                // In vertical mode the bottom edge is the sheet height below the
                                // user point, plus the page offset. In horizontal mode it is the
                                // end of the frame interval.
                                endPageOffset = pointUser.Y - LayoutY - Globals.PageOffset * scale;
                            }
                            else
                            {
                                endPageOffset = Gr_intervals.End;
                            }

                            if (Globals.ReportDirectionRight)
                            {
                                // A block this close to the bottom edge moves to the top of the
                                // next page column. It keeps its offset inside the column and sits
                                // 25*scale below the top.
                                if (Math.Abs(endPageOffset - insertionPoint.Y) <= lengthPageOffset)
                                {
                                    // bl_x moves one sheet width plus the page gap to the right.
                                    // For example, LayoutX 420, PageOffset 10 and scale 1 move a
                                    // block at X 150 to X 580.
                                    bl_x = bl_x + LayoutX + Globals.PageOffset*scale;
                                    bl_y = pointUser.Y - 25 * scale;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    double startX = 0;
                                    double endX = 0;
                                    int counter_interval = 0;
                                    (startX, endX, counter_interval) = GetInterval(insertionPoint.X);
                                    Point3d temp = new Point3d(startX + 50 * scale, originPoint.Y, originPoint.Z);

                                    // Same rule as above: the column origin only ever moves
                                    // forward.
                                    if (temp.X > originPointMaxX)
                                    {
                                        originPointMaxX = temp.X;
                                        originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                    }
                                    else if (temp.X <= originPointMaxX)
                                    {
                                        originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                    }
                                    // The new page starts empty, so its first block becomes the
                                    // lowest point.
                                    maxPositionY = insertionPoint.Y;
                                    // A second-level device on the new page is placed one step
                                    // right of the column origin, not at its old X offset.
                                    if (secondLevelAcronyms.Contains(BC.Current.Acronym))
                                    {
                                        bl_x = originPoint.X + distanceBetweenBlocks_x;
                                    }
                                    // insertionPoint is rebuilt after the second-level adjustment
                                    // so that it carries the final X, whichever of the two X
                                    // values was chosen.
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                }
                            }
                            else
                            {
                                if (Math.Abs(endPageOffset - insertionPoint.Y) <= lengthPageOffset)
                                {
                                    if (secondLevelAcronyms.Contains(BC.Current.Acronym))
                                    {
                                        bl_x = originPoint.X + distanceBetweenBlocks_x;
                                    }
                                    // In horizontal mode the block jumps to 25*scale below the
                                    // frame's end, on the same X.
                                    bl_y = Gr_intervals.End - 25 * scale;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    if (insertionPoint.Y <= maxPositionY)
                                    {
                                        maxPositionY = insertionPoint.Y;
                                    }
                                }
                            }
                        }
                        // Конец если есть близость к нижней грани рамке

                        double dx = 0;
                        // These hold 0 unless a row wrap happens below. referenceX is only read by
                        // the draw_reference calls inside the wrap code.
                        double dy = 0;
                        double referenceX = 0;
                        // Переменная отступа для следующего блока
                        if (Globals.ReportDirectionRight)
                        {
                            double startX = 0;
                            double endX = 0;
                            int counter_interval = 0;
                            (startX, endX, counter_interval) = GetInterval(insertionPoint.X);
                            // The column origin is snapped again to the page that insertionPoint
                            // ended up on.
                            originPoint = new Point3d(startX + 50 * scale, originPoint.Y, originPoint.Z);
                        }

                        // flagNextRow set to 1 means this block's link was drawn by the wrap code,
                        // and the normal line drawing further down is skipped.
                        flagNextRow = 0;                        

                        // Вертикальный cлучай

                        // Костыль если c horizontal mode перешли на vertical mode
                        if (bl_x - originPoint.X >= limitX)
                        {
                            // A wrapped row starts a new labelling group, so the first line on it
                            // is labelled again.
                            dict_LineName_Number_Boxes = new Dictionary<string, int>();

                            // заворачиваем влево
                            //////////////////////////////////////////////////
                            flagNextRow = 1;
                            // TempList_Point2d collects finished pieces of the wrap line that end
                            // at a page bottom. list_Point2d holds the piece that is still open
                            // and is drawn last.
                            List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();
                            // The parent point is added three times. Other polylines here start
                            // and end the same way.
                            list_Point2d.Add(new Point2d(BC.ParentPoint.X, BC.ParentPoint.Y));
                            list_Point2d.Add(new Point2d(BC.ParentPoint.X, BC.ParentPoint.Y));
                            list_Point2d.Add(new Point2d(BC.ParentPoint.X, BC.ParentPoint.Y));


                            if (drXgr)
                            {
                                // Each wrap on a crowded page shifts its vertical run another
                                // 2*scale to the right so parallel runs do not overlap. For
                                // example, the third wrap since the last Box turns down at 10 + 6
                                // = 16*scale right of the parent.
                                del_EndOfPage += 2 * scale;

                                bl_x = BC.ParentPoint.X + 10 * scale + del_EndOfPage;
                                list_Point2d.Add(new Point2d(bl_x, BC.ParentPoint.Y));
                            }
                            else
                            {
                                bl_x = BC.ParentPoint.X + 10 * scale;
                                // Without the X flag the run turns down a fixed 10*scale right of
                                // the parent, with no stagger. For example, a parent at X 500 at
                                // scale 1 turns at 510.
                                list_Point2d.Add(new Point2d(bl_x, BC.ParentPoint.Y));
                            }                          

                            // dx keeps the X of the first vertical run before bl_x is moved by a
                            // page crossing. It becomes the reference X when the wrap spans two
                            // pages.
                            dx = bl_x;

                            if (drXgr)
                            {
                                if (Globals.ReportDirectionRight)
                                {
                                    if (drYgr)
                                    {
                                        // When the turn happens on an earlier page, the run is cut
                                        // 5*scale above the bottom of the sheet. That piece is
                                        // stored as a finished segment in TempList_Point2d.
                                        list_Point2d.Add(new Point2d(bl_x, pointUser.Y - LayoutY + 5 * scale));

                                        // The piece is copied into a new list before the shared
                                        // list is cleared; without the copy the stored piece would
                                        // be emptied by that Clear.
                                        List<Point2d> tempList = new List<Point2d>(list_Point2d);

                                        TempList_Point2d.Add(tempList);
                                        list_Point2d.Clear();

                                        (double startIntervalPart, _) = GetIntervalByPage(maxPage);
                                        (double startX, _, _) = GetInterval(bl_x);
                                        // The second piece resumes 5*scale below the top of the
                                        // latest page, at the same offset inside the column, and
                                        // drops to just below that page's lowest point.
                                        double dt = bl_x - startX;

                                        // For example, a run 60 units into a column that starts at
                                        // 1000 resumes at startIntervalPart + 60, 5*scale below
                                        // the top of the latest page.
                                        list_Point2d.Add(new Point2d(startIntervalPart + dt, pointUser.Y - 5 * scale));
                                        maxPositionY = GetMaxPositionYOnPage(maxPage);
                                        bl_x = startIntervalPart + dt;
                                        // The new row sits one horizontal line spacing below the
                                        // latest page's lowest point. No room is added for notes
                                        // in this case.
                                        bl_y = maxPositionY - distanceHorizontalLines;
                                        list_Point2d.Add(new Point2d(bl_x, bl_y)); 

                                        // originPoint moves to the latest page so that the return
                                        // leg, which is measured from originPoint.X, ends in that
                                        // page's column.
                                        originPoint = new Point3d(startIntervalPart + 50 * scale, originPoint.Y, originPoint.Z);
                                    }
                                    else
                                    {
                                        // A normal wrap drops below the lowest row plus the
                                        // tallest note on it, so leader notes are not crossed.
                                        // maxHeightNote is cleared after the wrap.
                                        bl_y = maxPositionY - distanceHorizontalLines - maxHeightNote * scale;
                                    }
                                }
                                else
                                {
                                    // For example, maxPositionY 300, a line spacing of 20 and a
                                    // tallest note of 4 at scale 1 give a row at Y 276.
                                    bl_y = maxPositionY - distanceHorizontalLines - maxHeightNote * scale;
                                }

                            }
                            else
                            {
                                // When the block is already on the lowest row the drop is measured
                                // from that row; when the block is higher it is measured from the
                                // block's own Y.
                                if (maxPositionY == bl_y)
                                {
                                    bl_y = maxPositionY - distanceHorizontalLines - maxHeightNote * scale;
                                }
                                else if (maxPositionY > bl_y)
                                {
                                    bl_y = bl_y - distanceHorizontalLines - maxHeightNote * scale;
                                }
                            }

                            // This corner ends the vertical drop. The next point turns the line
                            // back toward the start of the column, where the block will sit.
                            list_Point2d.Add(new Point2d(bl_x, bl_y));
                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                            // The return leg ends 10*scale before two steps right of the origin,
                            // and the +10*scale below completes it. For example, with a 40-unit
                            // step the block lands at origin + 80, the same X that the collision
                            // scans wrap to.
                            bl_x = originPoint.X + distanceBetweenBlocks_x * 2 - 10 * scale;
                            list_Point2d.Add(new Point2d(bl_x, bl_y));
                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                            // dx and dy here both hold X values. They become the reference X
                            // passed to draw_reference.
                            dy = bl_x;

                            
                            // Проверка, ставим ли переход на другую страницу или нет
                            curHosueName = BC.Current.HouseName;
                            curFloorNumber = BC.Current.FloorNumber;

                            if (Globals.ReportDirectionRight)
                            {
                                // After the wrap the frame check follows bl_x in vertical mode,
                                // not the column origin used at the first check, because the line
                                // may now be in another column.
                                valueCurOrigin = bl_x;
                            }
                            else
                            {
                                valueCurOrigin = bl_y;
                            }

                            // The frame is checked again at the new row, because the drop may have
                            // reached the bottom of the page.
                            Gr_intervals = IsDrawBorder(db, tr, valueCurOrigin, curHosueName, curFloorNumber, LayoutX/scale, LayoutY / scale, ref newbrs);

                            // When the turn crosses pages, the reference X is the first vertical
                            // run (dx); otherwise it is the return leg (dy).
                            if (drYgr)
                            {
                                referenceX = dx;
                            }
                            else
                            {
                                referenceX = dy;
                            }

                            if (Gr_intervals != null)
                            {
                                double lengthPageOffset;
                                double endPageOffset;

                                // The margins here are wider than at the first check, 90 and 50,
                                // because the wrap still needs room for the horizontal line.
                                if (Gr_intervals.Index == 1)
                                {
                                    // For example, scale 1 and PageOffset 10 give a margin of 100
                                    // on the first frame and 60 on later ones, larger than the 80
                                    // and 40 used before the wrap.
                                    lengthPageOffset = 90 * scale + Globals.PageOffset * scale;
                                }
                                else
                                {
                                    lengthPageOffset = 50 * scale + Globals.PageOffset * scale;
                                }

                                if (Globals.ReportDirectionRight)
                                {
                                    endPageOffset = pointUser.Y - LayoutY - Globals.PageOffset * scale;
                                }
                                else
                                {
                                    endPageOffset = Gr_intervals.End;
                                }

                                // The row would come too close to the bottom edge. In vertical
                                // mode the first half is drawn now and the wrap continues on the
                                // next page.
                                if (Math.Abs(endPageOffset - bl_y - distanceHorizontalLines) < lengthPageOffset )
                                {
                                    if (Globals.ReportDirectionRight)
                                    {
                                        //Завернули на новый лист до горизонтальной линии 
                                        list_Point2d.Add(new Point2d(bl_x, pointUser.Y - LayoutY + 5 * scale));

                                        // The half drawn here is the part on the current page. The
                                        // continuation from the next page's top is added to
                                        // list_Point2d and drawn with the rest of the wrap line
                                        // further down.
                                        if (BC.Current.ConnectedLines != null)
                                        {
                                            foreach (var line in BC.Current.ConnectedLines)
                                            {
                                                if (line != null)
                                                {
                                                    // The first half is drawn once for each connected
                                                    // line, using that line's colour and layer.
                                                    // draw_reference is only added when the block has
                                                    // children.
                                                    draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);

                                                    if (BC.Current.Children.Count > 0)
                                                    {
                                                        // This draw_reference call passes the first child's
                                                        // handle and this block's handle, unlike the later
                                                        // wrap calls, which pass this block and its parent.
                                                        draw_reference(db, tr, dwgBC, BC.Current.Children.First().Handle10, BC.Current.Handle10, insertionPoint, BC.ParentPoint, bl_x, line.lineColor, line.layerName);
                                                    }
                                                }
                                            }
                                            // The collapsed-chain count is printed once, halfway
                                            // between the block and its parent, 1*scale above the
                                            // line, and then reset.
                                            if (!isFull)
                                            {
                                                if (counterBranching > 2)
                                                {
                                                    // под линией факт. ветвление
                                                    mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                    // Resetting to 2 keeps the same count from being
                                                    // printed a second time when the continuation of
                                                    // this line is drawn.
                                                    counterBranching = 2;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A block with no connected lines is drawn with colour
                                            // index 1 on layer "0".
                                            Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                            Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                            1);
                                            draw_polyline(db, tr, list_Point2d, color, "0");
                                        }

                                        // The first half has already been drawn, so the list is
                                        // emptied before the continuation on the next page is
                                        // started.
                                        list_Point2d.Clear();

                                        // The continuation starts on the next page column, from
                                        // 5*scale below the top down to the 25*scale slot. That
                                        // column's lowest point starts at this row.
                                        bl_x = bl_x + LayoutX + Globals.PageOffset * scale;
                                        bl_y = pointUser.Y - 5 * scale;
                                        list_Point2d.Add(new Point2d(bl_x, bl_y));
                                        // For example, with pointUser.Y 800 at scale 1 the
                                        // continuation starts at Y 795 and the block sits at Y 775
                                        // on the next column.
                                        bl_y = pointUser.Y - 25 * scale;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        list_Point2d.Add(new Point2d(bl_x, bl_y));
                                        // The new origin is taken from the frame end here, not
                                        // from GetInterval as in the other page jumps.
                                        originPoint = new Point3d(Gr_intervals.End + 50 * scale, pointUser.Y, 0);
                                        maxPositionY = insertionPoint.Y;
                                    }
                                    else
                                    {
                                        // In horizontal mode the row moves to 25*scale below the
                                        // frame's end on the same X.
                                        bl_y = Gr_intervals.End - 25 * scale;
                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                        list_Point2d.Add(new Point2d(bl_x, bl_y));
                                        maxPositionY = insertionPoint.Y;
                                    }

                                }
                                else
                                {
                                    // There is room on the page, so the row drops one more line
                                    // spacing.
                                    bl_y -= distanceHorizontalLines;
                                    list_Point2d.Add(new Point2d(bl_x, bl_y));
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                    maxPositionY = insertionPoint.Y;
                                }
                            }


                            // The notes measured on the old row no longer apply to the new row.
                            maxHeightNote = 0;

                            // This final 10*scale step lands the block at two steps right of the
                            // origin.
                            bl_x = bl_x + 10 * scale;
                            // For example, origin 1050 with a 40-unit step at scale 1: the return
                            // leg stopped at 1120, and this step puts the block at 1130.
                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                            list_Point2d.Add(new Point2d(bl_x, bl_y));

                            list_Point2d.Add(new Point2d(bl_x, bl_y));
                            list_Point2d.Add(new Point2d(bl_x, bl_y));

                            // ЛИНИЯ ВЕРТИКАЛЬНАЯ!!!!
                            if (BC.Parent.Type != "Box" || BC.Parent.Children.Count <= 1 || BC.Parent.Children.Last() == BC.Current)
                            {
                                // Only the last child of a Box that has several children draws the
                                // wrap line. Earlier children of such a Box skip the drawing, but
                                // their points are still cleared below.
                                if (BC.Current.ConnectedLines != null)
                                {
                                    foreach (var line in BC.Current.ConnectedLines)
                                    {
                                        if (line != null)
                                        {
                                            if (list_Point2d.Count > 0)
                                            {
                                                draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                // referenceX is the vertical run chosen after the
                                                // page check: dx when the wrap crossed pages, dy
                                                // otherwise.
                                                draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, insertionPoint, BC.ParentPoint, referenceX, line.lineColor, line.layerName);
                                            }
                                        

                                            // Every stored segment from a page crossing is drawn
                                            // with the same line's colour and layer.
                                            if (TempList_Point2d.Count > 0)
                                            {
                                                foreach (List<Point2d> temp_list in TempList_Point2d)
                                                {
                                                    draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, insertionPoint, BC.ParentPoint, referenceX, line.lineColor, line.layerName);
                                                }
                                            }
                                        }
                                    }
                                    if (!isFull)
                                    {
                                        if (counterBranching > 2)
                                        {
                                            // под линией факт. ветвление
                                            mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                            counterBranching = 2;
                                        }
                                    } 
                                }
                                else
                                {
                                    // With no connected lines the wrap line is drawn with colour
                                    // index 1 on layer "0", the same fallback as the first half
                                    // above.
                                    Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                    Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                    1);
                                    draw_polyline(db, tr, list_Point2d, color, "0");
                                }
                            }

                            // The points must be cleared here, or the next polyline would start
                            // with this one.
                            list_Point2d.Clear();

                            // Обновление переменной, чтобы можно было отслеживать переход на следующий ряд
                            if (Globals.ReportDirectionRight)
                            {
                                double startX = 0;
                                double endX = 0;
                                int counter_interval = 0;
                                (startX, endX, counter_interval) = GetInterval(insertionPoint.X);

                                // Вычисляем координаты для текущей страницы
                                Point3d temp = new Point3d(startX + 50 * scale, originPoint.Y, originPoint.Z);

                                if (temp.X > originPointMaxX)
                                {
                                    originPointMaxX = temp.X;
                                    originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                }
                                else if (temp.X <= originPointMaxX)
                                {
                                    originPoint = new Point3d(originPointMaxX, bl_y, insertionPoint.Z);
                                }
                            }
                        }
                        // Нет закручивания влево

                        Point3d next_insertionPoint = new Point3d(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);

                        // This is the last collision scan, run for every placement whether or not
                        // the row wrapped. While the point is taken, the probe steps right along
                        // maxPositionY (the lowest row), not along the block's own row, and past
                        // limitX it wraps to a new row.
                        while (DictionaryContainsValuePoint(shema_Handle10_Point, next_insertionPoint))
                        {
                            next_insertionPoint = new Point3d(next_insertionPoint.X + distanceBetweenBlocks_x, maxPositionY, 0);
                            if (next_insertionPoint.X - originPoint.X >= limitX)
                            {
                                // For example, origin 1050, step 40, limitX 200: a probe at 1250
                                // is 200 past the origin, so it wraps to X 1130 one row below the
                                // lowest point.
                                bl_x = originPoint.X + 2 * distanceBetweenBlocks_x;
                                bl_y = maxPositionY - distanceBetweenBlocks_y;
                                // maxPositionY moves with every wrap, so each further wrap in the
                                // same scan goes one row lower.
                                maxPositionY = bl_y;
                                next_insertionPoint = new Point3d(bl_x, bl_y, 0);
                            }
                        }
                        // Each probe is built with Z 0, so once the scan has moved the final point
                        // carries Z 0 rather than the earlier insertion Z.
                        insertionPoint = new Point3d(next_insertionPoint.X, next_insertionPoint.Y, next_insertionPoint.Z);

                        // A hidden block is not copied and gets no position here, so links and
                        // children that rely on its point are skipped.
                        if (!(BC.Current.IsHidden))
                        {
                            // A top-level Riser that closes a ring is placed on the row of its
                            // first closure target, at the column start (or the origin X in
                            // horizontal mode). This keeps the closing line short.
                            if (BC.Current.Type == "Riser" && BC.Current.ParentHandle == "" && BC.Current.listClosedTo.Count > 0)
                            {
                                // Кольцевой шс
                                Point3d firstPoint = new Point3d();
                                Point3d currentPoint = new Point3d();

                                // Only the first closure target decides the riser's row; the other
                                // closures play no part in where it is placed.
                                if (shema_Handle10_Point.TryGetValue(BC.Current.listClosedTo.First().Handle10, out currentPoint))
                                {
                                    if (Globals.ReportDirectionRight)
                                    {
                                        double startX = 0;
                                        double endX = 0;
                                        int counter_interval = 0;
                                        (startX, endX, counter_interval) = GetInterval(currentPoint.X);

                                        // For example, a target at X 1170 on a page starting at
                                        // 1000, at scale 1, puts the riser at X 1050 on the
                                        // target's Y.
                                        firstPoint = new Point3d(startX + 50 * scale, currentPoint.Y, currentPoint.Z);
                                    }
                                    else
                                    {
                                        firstPoint = new Point3d(originPoint.X, currentPoint.Y, originPoint.Z);
                                    }
                                }
                                else
                                {
                                    // If that target has not been placed yet, the riser falls back
                                    // to the insertion point chosen above.
                                    firstPoint = new Point3d(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                                }

                                ObjectId objectId = new ObjectId();
                                // The block is copied from dwgBC's drawing by its Handle16 into
                                // CURDB, while everything else in this method keys the block by
                                // Handle10.
                                objectId = CopyBlockUniversal(dwgBC.db, dwgBC.tr, CURDB, CURTR, BC.Current.Handle16, firstPoint);
                                objectIdsBlocks.Add(objectId);

                                // The ring riser's point is written over the placement, and
                                // maxPositionY is not updated for it.
                                shema_Handle10_Point[BC.Current.Handle10] = firstPoint; // Перезаписываем точку первый раз
                            }
                            else if (BC.Current.Radiochannel == "master")
                            {
                                // A radio master with no radio children copies nothing and records
                                // no point in this branch.
                                if (BC.Current.ChildrenRadio.Count > 0)
                                {
                                    // The radio group opens on a new row one step right of the
                                    // column origin, below everything placed so far.
                                    bl_x = originPoint.X + distanceBetweenBlocks_x;
                                    bl_y = maxPositionY - distanceBetweenBlocks_y;
                                    insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                                    List<BlockData> radioBlockList = new List<BlockData>();
                                    // The radio blocks are collected from the master by
                                    // createListRadioChanelBFS and are placed as a group starting
                                    // at this point.
                                    radioBlockList = createListRadioChanelBFS(BC.Current);

                                    if (radioBlockList != null && radioBlockList.Count > 0)
                                    {
                                        insertRadioChanel(db, tr, dwgBC, radioBlockList, insertionPoint); // radiochannel
                                    }
                                }

                            }

                            else
                            {
                                ObjectId objectId = new ObjectId();

                                // Both branches make the same call. The source is always the
                                // block's own drawing (dwgBC), and the target is CURDB.
                                if (CURDB == dwgBC.db)
                                {
                                    objectId = CopyBlockUniversal(dwgBC.db, dwgBC.tr, CURDB, CURTR, BC.Current.Handle16, insertionPoint);
                                    objectIdsBlocks.Add(objectId);
                                }
                                else
                                {
                                    objectId = CopyBlockUniversal(dwgBC.db, dwgBC.tr, CURDB, CURTR, BC.Current.Handle16, insertionPoint);
                                    objectIdsBlocks.Add(objectId);
                                }

                                // CurrentPoint is only set here. Ring risers and radio masters
                                // keep whatever value they came with.
                                BC.CurrentPoint = insertionPoint;

                                if (insertionPoint.Y <= maxPositionY)
                                {
                                    maxPositionY = insertionPoint.Y;
                                }

                                // Writing the point is what allows this block's children to be
                                // pushed, and what makes it a valid endpoint for lines and
                                // closures.
                                shema_Handle10_Point[BC.Current.Handle10] = insertionPoint; // Перезаписываем точку первый раз
                            }

                            int positionOnThePage = 0;
                            if (Globals.ReportDirectionRight)
                            {
                                valueCurOrigin = insertionPoint.X;
                                (_,_, positionOnThePage) = GetInterval(insertionPoint.X);
                            }
                            else
                            {
                                valueCurOrigin = insertionPoint.Y;
                                (_,_, positionOnThePage) = GetInterval(insertionPoint.Y);
                            }
                            // maxPage is the furthest page reached. The wrap and column code
                            // treats anything before it as an earlier page.
                            if (positionOnThePage > maxPage)
                            {
                                // For example, a block landing on page 3 while maxPage is 2 raises
                                // maxPage to 3; a block on page 1 leaves it unchanged.
                                maxPage = positionOnThePage;
                            }

                            // This call draws or extends the frame for the page the block finally
                            // landed on. Its return value is not used.
                            IsDrawBorder(db, tr, valueCurOrigin, curHosueName, curFloorNumber, LayoutX/scale, LayoutY / scale, ref newbrs);                        
                        }

                        // Тегинг АЛС
                        if (BC.Current.Type == "Riser")
                        {
                            // Labels go at the recorded point, which for a ring riser is its moved
                            // point (firstPoint), not insertionPoint.
                            if (shema_Handle10_Point.TryGetValue(BC.Current.Handle10, out Point3d outPoint))
                            {
                                if (BC.Current.Line_names_in != null || BC.Current.Line_names_out != null)
                                {
                                    string tempLineName = "";
                                    string tempLine_names_in = "";
                                    string tempLine_names_out = "";

                                    if (dict_LineName_Number.Count > 0 && BC.Current.LineNames.Count > 0)
                                    {
                                        tempLineName = BC.Current.LineNames.First(); // например l5
                                    }

                                    string curLine_names_in = BC.Current.Line_names_in ?? ""; // например l1;l2;l3;l5
                                    string curLine_names_out = BC.Current.Line_names_out ?? ""; // например l1;l2;l3;l5

                                    // Both name fields are split; a missing one is treated as
                                    // empty, since the guard above only requires one of them.
                                    string[] curLine_names_in_Array = curLine_names_in.Split(';');
                                    string[] curLine_names_out_Array = curLine_names_out.Split(';');

                                    // Проверяем, присутствует ли любое из слов-линий в списке строк
                                    bool containsAny_in = BC.Current.LineNames.Any(word => curLine_names_in_Array.Contains(word));
                                    // A riser line name must equal one of the split parts exactly,
                                    // so "l1" does not match "l10;l2". Each flag decides whether
                                    // floors are collected for that direction.
                                    bool containsAny_out = BC.Current.LineNames.Any(word => curLine_names_out_Array.Contains(word));

                                    // The riser's own house and floor are read before the search,
                                    // because the search overwrites HouseName and FloorNumber on
                                    // every matching riser, and that may include this riser's own
                                    // entry.
                                    string currentHouseName = BC.Current.HouseName;
                                    int currentFloorNumber = BC.Current.FloorNumber;

                                    // dictDwgBCPoints maps each drawing to the points of its
                                    // risers that share this riser's Position_name.
                                    Dictionary<DwgBC, List<Point3d>> dictDwgBCPoints = new Dictionary<DwgBC, List<Point3d>>();

                                    // The search runs over every entry of dict_dwgBC, not only
                                    // dwgBC, so matching risers in other drawings are found as
                                    // well.
                                    foreach (var kvp in dict_dwgBC)
                                    {
                                        List<Point3d> riserPoints = new List<Point3d>();
                                        foreach (var pair in kvp.Value.dictionary_Point_BlockData)
                                        {
                                            // Only the positions of matching risers are collected
                                            // first. They are looked up again below to get the
                                            // BlockData.
                                            if (pair.Value.Type == "Riser" && pair.Value.Position_name == BC.Current.Position_name)
                                            {
                                                riserPoints.Add(pair.Key);
                                            }
                                        }
                                        dictDwgBCPoints[kvp.Value] = riserPoints;
                                    }

                                    if (dictDwgBCPoints.Count > 0)
                                    {
                                        foreach (var kvp in dictDwgBCPoints)
                                        {
                                            foreach (Point3d pt in kvp.Value)
                                            {
                                                // The point is used as a key again to fetch the
                                                // BlockData. A Dictionary holds one value per key,
                                                // so two blocks at the same point cannot both be
                                                // found this way.
                                                if (kvp.Key.dictionary_Point_BlockData.TryGetValue(pt, out BlockData outBC))
                                                {
                                                    ObjectId objectId = new ObjectId();
                                                    // Every section record of that drawing is opened and
                                                    // tested against the riser's point; only sections in
                                                    // another house or floor can contribute a label.
                                                    foreach (SectionRecord sectionRecord in kvp.Key.sectionList)
                                                    {                                                       
                                                        // Every section is opened as a Polyline through the
                                                        // section's own drawing and transaction, so that
                                                        // transaction must still be open.
                                                        objectId = GetObjectIDByHandle(kvp.Key.db, sectionRecord.Handle);

                                                        Polyline polyline = new Polyline();
                                                        // The cast expects the handle to name a Polyline;
                                                        // any other entity type makes it throw an
                                                        // InvalidCastException.
                                                        polyline = (Polyline)kvp.Key.tr.GetObject(objectId, OpenMode.ForRead);

                                                        string temp_house_Name = sectionRecord.HouseName;
                                                        int temp_Floor_Number = sectionRecord.FloorNumber;
                                                        // Sections of this riser's own house and floor are
                                                        // skipped, so only other floors are listed.
                                                        if (temp_house_Name == currentHouseName && temp_Floor_Number == currentFloorNumber)
                                                        {
                                                            continue;
                                                        }

                                                        // Проверка пересечения
                                                        if (IsPoitInsidePolyline(polyline, pt))
                                                        {
                                                            // The house and floor of the other riser are
                                                            // overwritten with those of the section that
                                                            // contains it.
                                                            outBC.HouseName = sectionRecord.HouseName;
                                                            outBC.FloorNumber = sectionRecord.FloorNumber;

                                                            if (containsAny_in)
                                                            {
                                                                // Each floor is added once, as "N эт. ". For
                                                                // example, floors 3 then 5 give "3эт. 5эт. ".
                                                                if (!(" " + tempLine_names_in).Contains(" " + outBC.FloorNumber.ToString() + "эт. "))
                                                                {
                                                                    tempLine_names_in += outBC.FloorNumber.ToString() + "эт. ";
                                                                }
                                                            }

                                                            if (containsAny_out)
                                                            {
                                                                if (!(" " + tempLine_names_out).Contains(" " + outBC.FloorNumber.ToString() + "эт. "))
                                                                {
                                                                    // The out list follows the same rule, so a riser
                                                                    // named in both directions can appear under both
                                                                    // labels with the same floors.
                                                                    tempLine_names_out += outBC.FloorNumber.ToString() + "эт. ";
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Both strings start as "" and are never set to null, so this
                                    // first branch is always the one taken. The label is skipped
                                    // when its list is empty.
                                    if (tempLine_names_in != null && tempLine_names_out != null)
                                    {
                                        // Тегинг шлейфов
                                        if (tempLine_names_in != "")
                                        {
                                            // The "на" (to) label sits 3*scale below the block and
                                            // the "от" (from) label 6*scale below it, both
                                            // 3.5*scale to the right.
                                            mytext(db, tr, "на " + tempLine_names_in, outPoint.X + 3.5 * scale, outPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                        }
                                        if (tempLine_names_out != "")
                                        {
                                            // For example, out floors 2 and 4 give the text "от
                                            // 2эт. 4эт. " 6*scale below the riser and 3.5*scale to
                                            // its right.
                                            mytext(db, tr, "от " + tempLine_names_out, outPoint.X + 3.5 * scale, outPoint.Y - 6 * scale, 0, 2 * scale, 7, "left", "0");
                                        }
                                    }
                                    else if (tempLine_names_out != null && tempLine_names_in == null)
                                    {
                                        if (tempLine_names_out != "")
                                        {
                                            mytext(db, tr, "от " + tempLine_names_out, outPoint.X + 3.5 * scale, outPoint.Y - 6 * scale, 0, 2 * scale, 7, "left", "0");
                                        }
                                    }
                                    else if (tempLine_names_in != null && tempLine_names_out == null)
                                    {
                                        if (tempLine_names_in != "")
                                        {
                                            mytext(db, tr, "на " + tempLine_names_in, outPoint.X + 3.5 * scale, outPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                        }
                                    }
                                }
                            }
                        }


                        // Тегинг Разрыв
                        if (BC.Current.Type == "Break")
                        {
                            string positionName = BC.Current.Position_name;
                            string currentBreakPosition = BC.Current.BreakPosition;
                            string currentHouseName = BC.Current.HouseName;
                            int currentFloorNumber = BC.Current.FloorNumber;

                            // The temp values hold the opposite end found by the search.
                            // FlagChange records that one was found at all, since a floor number
                            // of 0 could also be real.
                            string tempPositionName = "";
                            string tempBreakPosition = "";
                            string tempHouseName = "";
                            int tempFloorNumber = 0;
                            bool FlagChange = false;

                            // Break tagging. The label names the floor of the opposite end of the
                            // same break: the break with the same Position_name and the other
                            // BreakPosition.
                            foreach (var kvp in dict_dwgBC) 
                            {
                                // Every block of every drawing is scanned with no early exit, so
                                // the cost grows with the total number of blocks loaded.
                                foreach (var pair in kvp.Value.dictionary_Point_BlockData)
                                {
                                    // The same end of the same break, which includes this break
                                    // itself, is skipped.
                                    if (pair.Value.Type == "Break" 
                                        && pair.Value.Position_name == positionName
                                        && pair.Value.BreakPosition == currentBreakPosition)
                                    {
                                        continue;
                                    }

                                    if (pair.Value.Type == "Break"
                                        && pair.Value.Position_name == positionName
                                        && pair.Value.BreakPosition != currentBreakPosition)
                                      
                                    {
                                        // If several opposite ends exist in the loaded drawings,
                                        // the last one found decides the label.
                                        tempPositionName = pair.Value.Position_name;
                                        tempBreakPosition = pair.Value.BreakPosition;
                                        tempHouseName = pair.Value.HouseName;
                                        tempFloorNumber = pair.Value.FloorNumber;

                                        FlagChange = true;
                                    }
                                }
                            }

                            if (FlagChange)
                            {
                                // Within the same house only the floor is written, closer to the
                                // block. In another house the house name is added on a second line
                                // 6*scale below.
                                if (currentHouseName == tempHouseName)
                                {
                                    // A start break is labelled "на" (to) and an end break "от"
                                    // (from). Any other BreakPosition value gets no text.
                                    if (currentBreakPosition == "start")
                                    {
                                        // For example, an opposite end on floor 5 in the same
                                        // house gives "на 5эт. " 1.7*scale right of the block and
                                        // 3*scale below it.
                                        mytext(db, tr, "на " + tempFloorNumber.ToString() + "эт. ", insertionPoint.X + 1.7 * scale, insertionPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                    }
                                    else if (currentBreakPosition == "end")
                                    {
                                        mytext(db, tr, "от " + tempFloorNumber.ToString() + "эт. ", insertionPoint.X + 1.7 * scale, insertionPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                    }
                                }
                                else
                                {
                                    if (currentBreakPosition == "start")
                                    {
                                        // In the other-house case the text starts 3.5*scale right
                                        // of the block, further out than the 1.7*scale used when
                                        // the house is the same.
                                        mytext(db, tr, "на " + tempFloorNumber.ToString() + "эт. ", insertionPoint.X + 3.5 * scale, insertionPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                        mytext(db, tr, tempHouseName, insertionPoint.X + 3.5 * scale, insertionPoint.Y - 6 * scale, 0, 2 * scale, 7, "left", "0");
                                    }
                                    else if (currentBreakPosition == "end")
                                    {
                                        mytext(db, tr, "от " + tempFloorNumber.ToString() + "эт. ", insertionPoint.X + 3.5 * scale, insertionPoint.Y - 3 * scale, 0, 2 * scale, 7, "left", "0");
                                        mytext(db, tr, tempHouseName, insertionPoint.X + 3.5 * scale, insertionPoint.Y - 6 * scale, 0, 2 * scale, 7, "left", "0");
                                    }
                                }
                            }
                        }

                        // Текстовая аннотация
                        if (!String.IsNullOrEmpty(BC.Current.Comment))
                        {
                            // The leader starts 25/scale left of the block, with scale as divisor,
                            // and 7*scale below it, and points 2.5*scale under the block. For
                            // example, scale 2 gives a start 12.5 left and 14 below.
                            Point3d start_point = new Point3d(insertionPoint.X - 25 / scale, insertionPoint.Y - 7 * scale, insertionPoint.Z);
                            Point3d end_point = new Point3d(insertionPoint.X, insertionPoint.Y - 2.5 * scale, insertionPoint.Z);

                            // The tallest note on the current row is kept so that the next row
                            // wrap can leave room for it.
                            double height = AddLeaderAnnotationCustom(db, tr, BC.Current.Comment, start_point, end_point, "LEFT", scale);
                            if (height > maxHeightNote)
                            {
                                maxHeightNote = height;
                            }
                        }


                        /////////////////////// РИСОВАНИЕ ЛИНИЙ ///////////////////////

                        Point3d insertionPointTemp = new Point3d(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                        // insertionPointTemp, handle10IndexTemp and the offsets below are computed
                        // but not used by the drawing code.
                        string handle10IndexTemp = BC.Current.Handle16;

                        double offsetX = 0;
                        double offsetY = 0;

                        double curX = 0;
                        double parX = 0;

                        (curX, _, _) = GetInterval(BC.CurrentPoint.X);
                        (parX, _, _) = GetInterval(BC.ParentPoint.X);

                        offsetX = curX - BC.CurrentPoint.X;
                        offsetY = parX - BC.ParentPoint.X; // Можно ли здесь сквозную пробежку строить?!


                        // Both points are read back from shema_Handle10_Point, so a link to a ring
                        // riser uses the riser's moved point, not the slot chosen earlier.
                        Point3d temp_Current_Coordinates = new Point3d();
                        Point3d temp_Prev_Coordinates = new Point3d();

                        // A link is drawn only when both the block and its parent have recorded
                        // points. A collapsed or hidden parent leaves the block without an
                        // incoming line.
                        if (BC.Parent.Handle10 != null && BC.Current.Handle10 != null && shema_Handle10_Point.TryGetValue(BC.Current.Handle10, out temp_Current_Coordinates) 
                                                        && shema_Handle10_Point.TryGetValue(BC.Parent.Handle10, out temp_Prev_Coordinates))
                        {
                            // АЛС
                            if ((BC.Parent.Type == "Riser" && !string.IsNullOrEmpty(BC.Parent.Line_names_out)
                             && string.IsNullOrEmpty(BC.Parent.Line_names_in))
                             || (BC.Parent.Type == "Break" && BC.Parent.ParentHandle == "" && BC.Parent.BreakPosition == "end" && BC.Current.Type != "Break")
                             || (BC.Parent.Type == "BlockData" && BC.Parent.ParentHandle == "" && BC.Current.ParentHandle != ""))
                            {
                                // xOffset is the X passed to draw_reference. It stays 0 in the
                                // same-row routes, which set no run of their own.
                                double xOffset = 0;

                                List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();

                                if (Globals.ReportDirectionRight)
                                {
                                    double temp_Current_Coordinates_startX = 0;
                                    double temp_Current_Coordinates_endX = 0;
                                    int temp_Current_Coordinates_counter_interval = 0;
                                    (temp_Current_Coordinates_startX, temp_Current_Coordinates_endX, temp_Current_Coordinates_counter_interval) = GetInterval(temp_Current_Coordinates.X);

                                    double temp_Prev_Coordinates_startX = 0;
                                    double temp_Prev_Coordinates_endX = 0;
                                    int temp_Prev_Coordinates_counter_interval = 0;
                                    (temp_Prev_Coordinates_startX, temp_Prev_Coordinates_endX, temp_Prev_Coordinates_counter_interval) = GetInterval(temp_Prev_Coordinates.X);

                                    // The two ends are in different page columns. The line is
                                    // drawn as two segments that leave the parent's page at the
                                    // bottom and enter the block's page at the top.
                                    if (temp_Current_Coordinates_counter_interval != temp_Prev_Coordinates_counter_interval)
                                    {

                                        // The polyline starts at the parent, repeated three times,
                                        // and runs down to 5*scale above the sheet bottom on the
                                        // parent's page.
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));

                                        // Each link routed from the same parent shifts its
                                        // vertical run left by another distLineX. The shift is
                                        // stored on the parent node, so it builds up across
                                        // siblings.
                                        BC.Parent.Dx += distLineX;
                                        // For example, if BC.Parent.Dx reaches 4 after this
                                        // increment, a parent at X 500 at scale 1 has its run at X
                                        // 506.
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                        xOffset = temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx;

                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx , pointUser.Y - LayoutY + 5 * scale));

                                        List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                        TempList_Point2d.Add(tempList);
                                        list_Point2d.Clear();


                                        // The vertical run keeps the same offset inside its column
                                        // on both pages. For example, if the run is 40 units into
                                        // the parent's column, it resumes 40 units into the
                                        // block's column.
                                        double interval_dx = temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx - temp_Prev_Coordinates_startX;
                                        // The second piece starts 5*scale below the top of the
                                        // block's page, in the same column offset, and ends at the
                                        // block along its row.
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                        tempList = new List<Point2d>(list_Point2d);
                                        TempList_Point2d.Add(tempList);
                                        list_Point2d.Clear();


                                        // The line name is labelled once per group. Later links
                                        // with the same name skip both the leader and the number.
                                        if (BC.Current.LineName != null && (!(dict_LineName_Number_Boxes.ContainsKey(BC.Current.LineName))))
                                        {
                                            // AddLeaderAnnotation writes the name at the block's
                                            // point, and lineNumber goes up by one for each new
                                            // name.
                                            AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                            dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                        }
                                        

                                    }
                                    else
                                    {
                                        // Same-page links are built from the block back to the
                                        // parent: three block points, the route's bends, then
                                        // three parent points.
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                        // A block exactly one row below the parent in the same
                                        // column is a straight segment, and its leader sits at the
                                        // midpoint.
                                        if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X)
                                        && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                        {
                                            // The link is a straight drop, so the shared column X
                                            // is the reference X.
                                            xOffset = temp_Current_Coordinates.X;

                                            Point3d newVector = new Point3d((temp_Current_Coordinates.X + temp_Prev_Coordinates.X) / 2, (temp_Current_Coordinates.Y + temp_Prev_Coordinates.Y) / 2, 0);
                                            Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);


                                            // The leader points at the midpoint, with its text
                                            // 5*scale up and right. No entry is stored, so the
                                            // same name can be labelled again on a later link.
                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        }
                                        else if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X))
                                        {
                                            // Same column but not adjacent: the line runs 10*scale
                                            // left of the column between the two rows and returns
                                            // to the parent.
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 10 * scale, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 10 * scale, temp_Prev_Coordinates.Y));

                                            xOffset = temp_Current_Coordinates.X - 10 * scale;

                                            Point3d newVector = new Point3d(temp_Current_Coordinates.X - 10 * scale, (temp_Current_Coordinates.Y + temp_Prev_Coordinates.Y) / 2, 0);
                                            Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        }
                                        else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y)
                                            && Math.Abs(temp_Current_Coordinates.X - temp_Prev_Coordinates.X) == distanceBetweenBlocks_x)
                                        {
                                            Point3d newVector = new Point3d((temp_Prev_Coordinates.X + temp_Current_Coordinates.X) / 2, temp_Current_Coordinates.Y, 0);
                                            Point3d plusVector = new Point3d(newVector.X, newVector.Y + 10 * scale, 0);

                                            // A neighbour on the same row gets a numbered entry
                                            // every time, with no ContainsKey test, so repeated
                                            // names take new numbers.
                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);

                                            dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                        }
                                        else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y))
                                        {
                                            // Same row but further apart: the line goes over the
                                            // top, hBl plus BC.Parent.Dy above the row, and comes
                                            // down at the parent's X plus BC.Parent.Dx.
                                            BC.Parent.Dy  += distLineY;
                                            BC.Parent.Dx  += distLineX;

                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                            Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                            Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        }
                                        else
                                        {
                                            // Every other layout runs across the block's row and
                                            // reaches the parent on a run 10*scale right of the
                                            // parent minus BC.Parent.Dx, which moves further left
                                            // as Dx grows.
                                            BC.Parent.Dx += distLineX;
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                            xOffset = temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx;

                                            Point3d newVector = new Point3d((temp_Prev_Coordinates.X + temp_Current_Coordinates.X) / 2, temp_Current_Coordinates.Y, 0);
                                            Point3d plusVector = new Point3d(newVector.X, newVector.Y + 10 * scale, 0);

                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);

                                            dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                        }

                                        // The polyline ends at the parent point, which is added
                                        // three times like the start.
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                    }

                                }
                                else
                                {
                                    // Horizontal mode has no page-column crossing here and uses
                                    // the same-page routes of vertical mode.
                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                    if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X)
                                        && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                    {
                                        xOffset = temp_Current_Coordinates.X;

                                        Point3d newVector = new Point3d((temp_Current_Coordinates.X + temp_Prev_Coordinates.X) / 2, (temp_Current_Coordinates.Y + temp_Prev_Coordinates.Y) / 2, 0);
                                        Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                    }
                                    else if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X))
                                    {
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 10 * scale, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 10 * scale, temp_Prev_Coordinates.Y));

                                        xOffset = temp_Current_Coordinates.X - 10 * scale;

                                        // Here the leader tip sits 10*scale right of the column,
                                        // while the run is 10*scale left of it.
                                        Point3d newVector = new Point3d(temp_Current_Coordinates.X + 10 * scale , (temp_Prev_Coordinates.Y + temp_Current_Coordinates.Y ) / 2, 0);
                                        Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                    }
                                    else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y)
                                            && Math.Abs(temp_Current_Coordinates.X - temp_Prev_Coordinates.X) == distanceBetweenBlocks_x)
                                    {
                                        Point3d newVector = new Point3d((temp_Prev_Coordinates.X + temp_Current_Coordinates.X) / 2, temp_Current_Coordinates.Y, 0);
                                        Point3d plusVector = new Point3d(newVector.X, newVector.Y + 10 * scale, 0);

                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                    }
                                    else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y))
                                    {
                                        BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                        BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                        Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                        Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                    }
                                    else
                                    {
                                        BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                        xOffset = temp_Prev_Coordinates.X + 10 * scale - BC.Parent.Dx;

                                        Point3d newVector = new Point3d((temp_Prev_Coordinates.X + temp_Current_Coordinates.X) / 2, temp_Current_Coordinates.Y, 0);
                                        Point3d plusVector = new Point3d(newVector.X, newVector.Y + 10 * scale, 0);

                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                    }

                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                }                                

                                // Each connected line is drawn as its own polyline with its own
                                // colour and layer, so several lines between the same pair of
                                // blocks lie on top of each other.
                                if (BC.Current.ConnectedLines != null)
                                {
                                    foreach (var line in BC.Current.ConnectedLines)
                                    {
                                        if (line != null)
                                        {
                                            if (list_Point2d.Count > 0)
                                            {
                                                draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, temp_Current_Coordinates, temp_Prev_Coordinates, xOffset, line.lineColor, line.layerName);
                                            }

                                            // Each page-crossing piece is drawn as a separate
                                            // polyline with its own draw_reference call.
                                            if (TempList_Point2d.Count > 0)
                                            {
                                                foreach (List<Point2d> temp_list in TempList_Point2d)
                                                {
                                                    draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, temp_Current_Coordinates, temp_Prev_Coordinates, xOffset, line.lineColor, line.layerName);
                                                }
                                            }
                                        }
                                    }
                                    if (!isFull)
                                    {
                                        if (counterBranching > 2)
                                        {
                                            // под линией факт. ветвление
                                            mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                            counterBranching = 2;
                                        }
                                    }
                                }
                                else
                                {
                                    // A link with no connected lines is drawn with colour index 3
                                    // on layer "0", which sets it apart from the other fallback
                                    // colours used in this method.
                                    Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                    Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                    3
                                    );
                                    draw_polyline(db, tr, list_Point2d, color, "0");
                                }

                                // Cleared so that the next link starts empty.
                                list_Point2d.Clear();
                            }
                            // Разрыв 
                            else if (BC.Current.Type != "Break" || BC.Parent.Type != "Break")
                            {
                                // ЛС
                                if (BC.Parent.Handle10 != null && BC.Current.Handle10 != null && flagNextRow == 0)
                                {
                                    // A link where both blocks are Breaks is not drawn here. Any
                                    // other pair is drawn unless the wrap code has already drawn
                                    // it (flagNextRow is 1).
                                    double xOffset = 0;

                                    List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();

                                    if (Globals.ReportDirectionRight)
                                    {
                                        double temp_Current_Coordinates_startX = 0;
                                        double temp_Current_Coordinates_endX = 0;
                                        int temp_Current_Coordinates_counter_interval = 0;
                                        (temp_Current_Coordinates_startX, temp_Current_Coordinates_endX, temp_Current_Coordinates_counter_interval) = GetInterval(temp_Current_Coordinates.X);

                                        double temp_Prev_Coordinates_startX = 0;
                                        double temp_Prev_Coordinates_endX = 0;
                                        int temp_Prev_Coordinates_counter_interval = 0;
                                        (temp_Prev_Coordinates_startX, temp_Prev_Coordinates_endX, temp_Prev_Coordinates_counter_interval) = GetInterval(temp_Prev_Coordinates.X);

                                        if (temp_Current_Coordinates_counter_interval != temp_Prev_Coordinates_counter_interval)
                                        {

                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));

                                            // Unlike the loop case above, a page crossing here
                                            // moves the run right of the parent and raises both Dx
                                            // and Dy.
                                            BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                            BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                            // The run leaves right of the parent by BC.Parent.Dx.
                                            // For example, parent X 500 and Dx 4 put it at X 504.
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));
                                            xOffset = temp_Prev_Coordinates.X + BC.Parent.Dx;

                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, pointUser.Y - LayoutY + 5*scale));

                                            List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                            TempList_Point2d.Add(tempList);
                                            list_Point2d.Clear();

                                            // For example, a run at 504 on a page starting at 400
                                            // is 104 into its column; on a page starting at 900 it
                                            // resumes at X 1004.
                                            double interval_dx = temp_Prev_Coordinates.X + BC.Parent.Dx - temp_Prev_Coordinates_startX;
                                            // This piece is built from the block outward, so it
                                            // ends at the top of the block's page and meets the
                                            // first piece across the page break.
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                            // The first child enters its page along its own row.
                                            // Other children come in over the top of the block at
                                            // half a step to its left, so they do not merge with
                                            // the first child's line.
                                            if (BC.Parent.Children.Count > 0 && BC.Parent.Children.First() == BC.Current)
                                            {
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, temp_Current_Coordinates.Y));
                                            }
                                            else
                                            {
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y));
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                            }

                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));

                                            // Page-crossing plain links always get a numbered
                                            // label, even if the name was labelled before.
                                            AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                            dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++;

                                            tempList = new List<Point2d>(list_Point2d);
                                            TempList_Point2d.Add(tempList);
                                            list_Point2d.Clear();
                                        }
                                        else
                                        {
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                            if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X)
                                            && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                            {
                                                xOffset = temp_Current_Coordinates.X;

                                                Point3d newVector = new Point3d((temp_Current_Coordinates.X + temp_Prev_Coordinates.X) / 2, (temp_Current_Coordinates.Y + temp_Prev_Coordinates.Y) / 2, 0);
                                                Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                                AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                            }
                                            else if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X))
                                            {
                                                // Same column, not adjacent: the line leaves 2*scale
                                                // above the block and comes back 2*scale below the
                                                // parent on a run 7*scale to the left.
                                                xOffset = temp_Current_Coordinates.X - 7 * scale;

                                                // For example, a block at Y 400 and a parent at Y
                                                // 460 at scale 1: the line leaves at 402, runs at X
                                                // minus 7, and meets the parent at 458.
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 2 * scale));
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 7 * scale, temp_Current_Coordinates.Y + 2 * scale));
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 7 * scale, temp_Prev_Coordinates.Y - 2 * scale));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 2 * scale));

                                                // The leader tip sits on the side run, 10*scale
                                                // above the block, with its text 5*scale to the
                                                // right.
                                                Point3d newVector = new Point3d(temp_Current_Coordinates.X - 7 * scale, temp_Current_Coordinates.Y + 10 * scale, 0);
                                                Point3d plusVector = new Point3d(temp_Current_Coordinates.X - 2 * scale, temp_Current_Coordinates.Y + 10 * scale, 0);

                                                AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                            }
                                            else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y)
                                                && Math.Abs(temp_Current_Coordinates.X - temp_Prev_Coordinates.X) == distanceBetweenBlocks_x)
                                            {
                                                // A neighbour on the same row gets a number only the
                                                // first time its name appears in the group.
                                                if (BC.Current.LineName != null && (!(dict_LineName_Number_Boxes.ContainsKey(BC.Current.LineName))))
                                                {
                                                    AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                    dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung

                                                }
                                            }
                                            else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y))
                                            {
                                                BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                                BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                                Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                                Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                                AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                            }
                                            else
                                            {
                                                // The first child sitting one row lower and to the
                                                // left of the parent goes up 10*scale and across,
                                                // with no number.
                                                if (BC.Parent.Children.Count > 0 && BC.Parent.Children.First() == BC.Current
                                                    && BC.ParentPoint.X > BC.CurrentPoint.X
                                                    && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                                {
                                                    // The route rises 10*scale above the block and runs
                                                    // across to the parent's column; the shared end
                                                    // points then close it at the parent.
                                                    xOffset = temp_Prev_Coordinates.X;
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale));

                                                    Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale, 0);
                                                    Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                                    AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                                }
                                                else if (BC.Parent.Children.Count > 0 && BC.Parent.Children.First() == BC.Current
                                                    && BC.ParentPoint.X < BC.CurrentPoint.X
                                                    && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                                {
                                                    // The first child right of the parent and one row
                                                    // lower goes across at its own row to the parent's
                                                    // column and then up, and gets a numbered label.
                                                    xOffset = temp_Prev_Coordinates.X;
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y));

                                                    AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                    dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                                }
                                                else if (BC.Parent.Children.Count == 1)
                                                {
                                                    // Equal X and equal Y were handled above, so exactly
                                                    // one of the four strict quadrant tests holds for an
                                                    // only child. Each route uses a 13*scale side run
                                                    // and bends 1*scale and 8.5*scale off the two rows.
                                                    if (temp_Prev_Coordinates.X < temp_Current_Coordinates.X && temp_Prev_Coordinates.Y < temp_Current_Coordinates.Y)
                                                    {
                                                        // For example, parent (100, 400) and block (180,
                                                        // 460) at scale 1: (180, 459), (167, 459), (167,
                                                        // 408.5), then (100, 408.5) at the parent.
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y - 1 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 13 * scale, temp_Current_Coordinates.Y - 1 * scale));
                                                        xOffset = temp_Current_Coordinates.X - 13 * scale;
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 13 * scale, temp_Prev_Coordinates.Y + 8.5 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale));

                                                        Point3d newVector = new Point3d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                        Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                    }
                                                    else if (temp_Prev_Coordinates.X < temp_Current_Coordinates.X && temp_Prev_Coordinates.Y > temp_Current_Coordinates.Y)
                                                    {
                                                        // Block right of and below the parent: the bend is
                                                        // 8.5*scale above the block and the run 13*scale
                                                        // right of the parent.
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 13 * scale, temp_Current_Coordinates.Y + 8.5 * scale));
                                                        xOffset = temp_Prev_Coordinates.X + 13 * scale;
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 13 * scale, temp_Prev_Coordinates.Y - 1 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 1 * scale));

                                                        Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                        Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                    }
                                                    else if (temp_Prev_Coordinates.X > temp_Current_Coordinates.X && temp_Prev_Coordinates.Y < temp_Current_Coordinates.Y)
                                                    {
                                                        // Block left of and above the parent: the mirror of
                                                        // the first case, with the run 13*scale right of the
                                                        // block.
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y - 1 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X + 13 * scale, temp_Current_Coordinates.Y - 1 * scale));
                                                        xOffset = temp_Current_Coordinates.X + 13 * scale;
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X + 13 * scale, temp_Prev_Coordinates.Y + 8.5 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale));

                                                        Point3d newVector = new Point3d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                        Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                    }
                                                    else if (temp_Prev_Coordinates.X > temp_Current_Coordinates.X && temp_Prev_Coordinates.Y > temp_Current_Coordinates.Y)
                                                    {
                                                        // Block left of and below the parent: the bend is
                                                        // 8.5*scale above the block and the run 13*scale
                                                        // left of the parent.
                                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X - 13 * scale, temp_Current_Coordinates.Y + 8.5 * scale));
                                                        xOffset = temp_Prev_Coordinates.X - 13 * scale;
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X - 13 * scale, temp_Prev_Coordinates.Y - 1 * scale));
                                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 1 * scale));

                                                        Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                        Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                        AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                    }

                                                }
                                                else if (BC.Parent.Children.Count == 2)
                                                {
                                                    // With exactly two children, a non-first child runs
                                                    // across at its own row to the parent's column,
                                                    // drops to the parent, and gets a numbered label.
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));

                                                    xOffset = temp_Prev_Coordinates.X;

                                                    AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                    dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                                }
                                                else
                                                {
                                                    // With three or more children the line climbs at
                                                    // half a step left of the block, crosses above the
                                                    // row, and drops on the parent's run at
                                                    // BC.Parent.Dx.
                                                    BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                                    BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));

                                                    xOffset = temp_Prev_Coordinates.X + BC.Parent.Dx;

                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));
                                                    AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                    dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                                }
                                            }

                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        }                                        
                                    }
                                    else
                                    {
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));

                                        if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X)
                                            && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                        {
                                            xOffset = temp_Current_Coordinates.X;

                                            Point3d newVector = new Point3d((temp_Current_Coordinates.X + temp_Prev_Coordinates.X) / 2, (temp_Current_Coordinates.Y + temp_Prev_Coordinates.Y) / 2, 0);
                                            Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        }
                                        else if (temp_Prev_Coordinates.X.Equals(temp_Current_Coordinates.X))
                                        {
                                            xOffset = temp_Current_Coordinates.X - 7 * scale;

                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 2 * scale));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 7 * scale, temp_Current_Coordinates.Y + 2 * scale));
                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 7 * scale, temp_Prev_Coordinates.Y - 2 * scale));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 2 * scale));

                                            // The leader tip here sits 7*scale above the block,
                                            // where the vertical-mode case uses 10*scale.
                                            Point3d newVector = new Point3d(temp_Current_Coordinates.X - 7 * scale, temp_Current_Coordinates.Y + 7 * scale, 0);
                                            Point3d plusVector = new Point3d(temp_Current_Coordinates.X - 2 * scale, temp_Current_Coordinates.Y + 10 * scale, 0);
                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);


                                        }
                                        else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y)
                                            && Math.Abs(temp_Current_Coordinates.X - temp_Prev_Coordinates.X) == distanceBetweenBlocks_x)
                                        {
                                            if (BC.Current.LineName != null && (!(dict_LineName_Number_Boxes.ContainsKey(BC.Current.LineName))))
                                            {
                                                AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                            }

                                            // In horizontal mode the collapsed-chain count is
                                            // printed on neighbour links as well.
                                            if (!isFull)
                                            {
                                                if (counterBranching > 2)
                                                {
                                                    // над линией мечет порядковый номер блока
                                                    mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                    counterBranching = 2;
                                                }
                                            }

                                        }
                                        else if (temp_Prev_Coordinates.Y.Equals(temp_Current_Coordinates.Y))
                                        {
                                            BC.Parent.Dy  += distLineY;
                                            BC.Parent.Dx  += distLineX;

                                            list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                            list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                            Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                            Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                            AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                        }
                                        else
                                        {

                                            if (BC.Parent.Children.Count > 0 && BC.Parent.Children.First() == BC.Current
                                                && BC.ParentPoint.X > BC.CurrentPoint.X 
                                                && Math.Abs(temp_Current_Coordinates.Y - temp_Prev_Coordinates.Y) == distanceBetweenBlocks_y)
                                            {
                                                xOffset = temp_Prev_Coordinates.X;
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale));

                                                Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 10 * scale, 0);
                                                Point3d plusVector = new Point3d(newVector.X + 5 * scale, newVector.Y + 5 * scale, 0);

                                                AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "RIGHT", scale);
                                            }
                                            else if (BC.Parent.Children.Count > 0 && BC.Parent.Children.First() == BC.Current
                                                && BC.ParentPoint.X < BC.CurrentPoint.X)
                                            {
                                                // Unlike the vertical case, this test has no
                                                // row-distance condition, so any first child to the
                                                // right of the parent takes it.
                                                xOffset = temp_Prev_Coordinates.X;
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y));

                                                AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                            }
                                            else if (BC.Parent.Children.Count == 1)
                                            {
                                                // The four quadrant routes repeat those of the
                                                // vertical case with the same offsets.
                                                if (temp_Prev_Coordinates.X < temp_Current_Coordinates.X && temp_Prev_Coordinates.Y < temp_Current_Coordinates.Y)
                                                {
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y - 1 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 13 * scale, temp_Current_Coordinates.Y - 1 * scale));
                                                    xOffset = temp_Current_Coordinates.X - 13 * scale;
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - 13 * scale, temp_Prev_Coordinates.Y + 8.5 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale));

                                                    Point3d newVector = new Point3d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                    Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                    AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                }
                                                else if (temp_Prev_Coordinates.X < temp_Current_Coordinates.X && temp_Prev_Coordinates.Y > temp_Current_Coordinates.Y)
                                                {
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 13 * scale, temp_Current_Coordinates.Y + 8.5 * scale));
                                                    xOffset = temp_Prev_Coordinates.X + 13 * scale;
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + 13 * scale, temp_Prev_Coordinates.Y - 1 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 1 * scale));

                                                    Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                    Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                    AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                }
                                                else if (temp_Prev_Coordinates.X > temp_Current_Coordinates.X && temp_Prev_Coordinates.Y < temp_Current_Coordinates.Y)
                                                {
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y - 1 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X + 13 * scale, temp_Current_Coordinates.Y - 1 * scale));
                                                    xOffset = temp_Current_Coordinates.X + 13 * scale;
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X + 13 * scale, temp_Prev_Coordinates.Y + 8.5 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale));

                                                    Point3d newVector = new Point3d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                    Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                    AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                }
                                                else if (temp_Prev_Coordinates.X > temp_Current_Coordinates.X && temp_Prev_Coordinates.Y > temp_Current_Coordinates.Y)
                                                {
                                                    list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X - 13 * scale, temp_Current_Coordinates.Y + 8.5 * scale));
                                                    xOffset = temp_Prev_Coordinates.X - 13 * scale;
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X - 13 * scale, temp_Prev_Coordinates.Y - 1 * scale));
                                                    list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y - 1 * scale));

                                                    Point3d newVector = new Point3d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y + 8.5 * scale, temp_Current_Coordinates.Z);
                                                    Point3d plusVector = new Point3d(newVector.X - 5 * scale, newVector.Y + 5 * scale, temp_Current_Coordinates.Z);

                                                    AddLeaderAnnotationCustom(db, tr, BC.Current.LineName, plusVector, newVector, "LEFT", scale);
                                                }

                                            }
                                            else if (BC.Parent.Children.Count == 2)
                                            {
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X, temp_Current_Coordinates.Y));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Current_Coordinates.Y));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));

                                                xOffset = temp_Prev_Coordinates.X;

                                                AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                            }
                                            else
                                            {
                                                BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                                BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y));
                                                list_Point2d.Add(new Point2d(temp_Current_Coordinates.X - distanceBetweenBlocks_x / 2, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));
                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Current_Coordinates.Y + hBl + BC.Parent.Dy));

                                                xOffset = temp_Prev_Coordinates.X + BC.Parent.Dx;

                                                list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X + BC.Parent.Dx, temp_Prev_Coordinates.Y));

                                                AddLeaderAnnotation(db, tr, BC.Current.LineName, temp_Current_Coordinates, scale);
                                                dict_LineName_Number_Boxes[BC.Current.LineName] = lineNumber++; //ahtung
                                            }
                                        }

                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                        list_Point2d.Add(new Point2d(temp_Prev_Coordinates.X, temp_Prev_Coordinates.Y));
                                    }

                                    if (BC.Current.ConnectedLines != null)
                                    {
                                        foreach (var line in BC.Current.ConnectedLines)
                                        {
                                            if (line != null)
                                            {
                                                if (list_Point2d.Count > 0)
                                                {
                                                    draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, temp_Current_Coordinates, temp_Prev_Coordinates, xOffset, line.lineColor, line.layerName);
                                                }
                                                
                                                if (TempList_Point2d.Count > 0)
                                                {
                                                    foreach (List<Point2d> temp_list in TempList_Point2d)
                                                    {
                                                        draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                        draw_reference(db, tr, dwgBC, BC.Current.Handle10, BC.Parent.Handle10, temp_Current_Coordinates, temp_Prev_Coordinates, xOffset, line.lineColor, line.layerName);
                                                    }
                                                }
                                            }
                                        }
                                        if (!isFull)
                                        {
                                            if (counterBranching > 2)
                                            {
                                                // над линией мечет порядковый номер блока
                                                mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                counterBranching = 2;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no connected lines this link is drawn with colour
                                        // index 2 on layer "0".
                                        Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                        Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                        2);
                                        draw_polyline(db, tr, list_Point2d, color, "0");
                                    }

                                    // Cleared so that the ring closures below start from an empty
                                    // list.
                                    list_Point2d.Clear();

                                }
                            }
                        }

                        // The collapsed-break branch jumps here, skipping placement and line
                        // drawing but still processing the closures and children.
                        whereNotToPlaceTheBlock:


                        if (BC.Current.listClosedTo_NotExist != null && BC.Current.listClosedTo_NotExist.Count > 0)
                        {
                            // Closures that were deferred by blocks placed before this one are
                            // merged in, so the ring line is drawn from this end.
                            BC.Current.listClosedTo.AddRange(BC.Current.listClosedTo_NotExist);
                        }

                        // ShS отдельный случай, так как:
                        if (BC.Current.listClosedTo.Count > 0)
                        {
                            double xOffset = 0;
                            double block_xOffset = 1 * scale;

                            // del_Riser, step and xOffset are computed but not read when the lines
                            // are drawn.
                            double del_Riser = (bChildren / 2) - (block_xOffset / 2);
                            double step = (bChildren - block_xOffset) / (BC.Current.listClosedTo.Count + 1);

                            // Each closure is handled on its own. A target without a recorded
                            // point is deferred onto that target and skipped here.
                            foreach (var closedTo in BC.Current.listClosedTo)
                            {
                                // The closure target has no point yet. The closure is registered
                                // in reverse on the target, pointing back to this block with the
                                // same lines, and it is drawn when the target is placed.
                                if (!(shema_Handle10_Point.ContainsKey(closedTo.Handle10)))
                                {
                                    // If the target is not in this drawing's dictionary, nothing
                                    // is deferred. The placed-point test below then fails, and
                                    // nothing is drawn for this closure.
                                    BlockData BC1 = new BlockData();

                                    if (dwgBC.dictionary_Handle10_BlockData.TryGetValue(closedTo.Handle10, out BC1))
                                    {
                                        if (BC1 == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // The list is also replaced when it exists but is
                                            // empty, which loses nothing.
                                            if ((BC1.listClosedTo_NotExist == null) || (BC1.listClosedTo_NotExist.Count == 0))
                                            {
                                                BC1.listClosedTo_NotExist = new List<ClosedTo>();
                                            }

                                            ClosedTo closedTo_1 = new ClosedTo();
                                            closedTo_1.Handle10 = BC.Current.Handle10;
                                            // The deferred entry reuses the same listLineData
                                            // list, so both ends share one line list object.
                                            closedTo_1.listLineData = closedTo.listLineData;
                                            BC1.listClosedTo_NotExist.Add(closedTo_1);
                                            continue;
                                        }
                                    }
                                    
                                }

                                Point3d prev_Coordinates = new Point3d();
                                Point3d current_Coordinates = new Point3d();

                                // The closure is drawn only when both ends have recorded points in
                                // shema_Handle10_Point.
                                if (closedTo.Handle10 != null && BC.Current.Handle10 != null
                                    && shema_Handle10_Point.TryGetValue(closedTo.Handle10, out current_Coordinates) && shema_Handle10_Point.TryGetValue(BC.Current.Handle10, out prev_Coordinates))
                                {
                                    // BCS is the target's BlockData; its Type, Acronym and Dx and
                                    // Dy values pick and shift the routes below.
                                    BlockData BCS = new BlockData();
                                    if (dwgBC.dictionary_Handle10_BlockData.TryGetValue(closedTo.Handle10, out BCS))
                                    {

                                        // line_names joins the closure's line names with ';', for
                                        // example "l2;l4", and is the text of every ring leader
                                        // below.
                                        string line_names = String.Join(";",
                                                                        closedTo.listLineData.Select(item => item.lineName)
                                                                               .ToList());

                                        if (BCS != null)
                                        {
                                            // АЛС
                                            if (BC.Current.Type == "Riser" && !string.IsNullOrEmpty(BC.Current.Line_names_out)
                                            && string.IsNullOrEmpty(BC.Current.Line_names_in))
                                            {

                                            
                                                List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();

                                                if (Globals.ReportDirectionRight)
                                                {
                                                    double prev_Coordinates_startX = 0;
                                                    double prev_Coordinates_endX = 0;
                                                    int prev_Coordinates_counter_interval = 0;
                                                    (prev_Coordinates_startX, prev_Coordinates_endX, prev_Coordinates_counter_interval) = GetInterval(prev_Coordinates.X);

                                                    double current_Coordinates_startX = 0;
                                                    double current_Coordinates_endX = 0;
                                                    int current_Coordinates_counter_interval = 0;
                                                    (current_Coordinates_startX, current_Coordinates_endX, current_Coordinates_counter_interval) = GetInterval(current_Coordinates.X);

                                                    // A ring from an out-only riser to another page is
                                                    // split at the sheet bottom and continued from the
                                                    // top of the target's page.
                                                    if (prev_Coordinates_counter_interval != current_Coordinates_counter_interval)
                                                    {
                                                        // This first piece starts with a single riser point,
                                                        // not the three repeated points used by the other
                                                        // polylines.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        // The vertical run sits one step minus 10*scale
                                                        // right of the riser, pulled left by
                                                        // del_ClosedToRiser for each later ring so the runs
                                                        // do not overlap.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, pointUser.Y - LayoutY + 5 * scale));

                                                        // The run is continued on the target's page at the
                                                        // same offset inside the column. For example, 30
                                                        // units into the riser's column becomes 30 units
                                                        // into the target's column.
                                                        double interval_dx = prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser - prev_Coordinates_startX;

                                                        List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                        TempList_Point2d.Add(tempList);
                                                        
                                                        list_Point2d.Clear();

                                                        list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));
                                                        list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                        tempList = new List<Point2d>(list_Point2d);
                                                        TempList_Point2d.Add(tempList);
                                                        list_Point2d.Clear();

                                                    }
                                                    else
                                                    {
                                                        // On the same page the ring leaves right of the
                                                        // riser, runs to the target's row, and goes across
                                                        // to the target.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, current_Coordinates.Y));

                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));



                                                    }


                                                }
                                                else if (current_Coordinates.X != 0 && current_Coordinates.Y != 0)
                                                {
                                                    // In horizontal mode the same route is built only
                                                    // when neither target coordinate is exactly 0.
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, current_Coordinates.Y));

                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                }




                                                // bl_x moves to the target's X, and insertionPoint
                                                // follows it with the current bl_y.
                                                bl_x = current_Coordinates.X;
                                                insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                                                
                                                if (closedTo.listLineData != null && closedTo.listLineData.Count > 0)
                                                {
                                                    foreach (var line in closedTo.listLineData)
                                                    {
                                                        if (line != null)
                                                        {
                                                            if (list_Point2d.Count > 0)
                                                            {
                                                                draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                                // The reference X is the riser's vertical run,
                                                                // computed the same way as in the route.
                                                                draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, line.lineColor, line.layerName);
                                                            }

                                                            if (TempList_Point2d.Count > 0)
                                                            {
                                                                foreach (List<Point2d> temp_list in TempList_Point2d)
                                                                {
                                                                    draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, prev_Coordinates.X + distanceBetweenBlocks_x - 10 * scale - del_ClosedToRiser, line.lineColor, line.layerName);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (!isFull)
                                                    {
                                                        if (counterBranching > 2)
                                                        {
                                                            // над линией мечет порядковый номер блока
                                                            mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                            counterBranching = 2;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                                    Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                                    2
                                                    );
                                                    draw_polyline(db, tr, list_Point2d, color, "0");
                                                }

                                                

                                                list_Point2d.Clear();

                                                // The stagger grows by the truncated scale. For
                                                // example, scale 2.5 adds 2, and a scale below 1
                                                // adds nothing.
                                                del_ClosedToRiser += (int)scale;
                                            }
                                            // КОД для АС (Закольцовка - разрыв)
                                            else if (BC.Current.Type == "Break" && BCS.Type == "Break")
                                            {
                                                if (BCS != null)
                                                {
                                                    List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();

                                                    if (Globals.ReportDirectionRight)
                                                    {
                                                        double prev_Coordinates_startX = 0;
                                                        double prev_Coordinates_endX = 0;
                                                        int prev_Coordinates_counter_interval = 0;
                                                        (prev_Coordinates_startX, prev_Coordinates_endX, prev_Coordinates_counter_interval) = GetInterval(prev_Coordinates.X);

                                                        double current_Coordinates_startX = 0;
                                                        double current_Coordinates_endX = 0;
                                                        int current_Coordinates_counter_interval = 0;
                                                        (current_Coordinates_startX, current_Coordinates_endX, current_Coordinates_counter_interval) = GetInterval(current_Coordinates.X);

                                                        // Break-to-break rings across pages leave 7*scale
                                                        // left of this break, pulled further left by
                                                        // del_ClosedToRightPart.
                                                        if (prev_Coordinates_counter_interval != current_Coordinates_counter_interval)
                                                        {
                                                            //  Основное отличие - dx
                                                            if (prev_Coordinates_counter_interval < current_Coordinates_counter_interval)
                                                            {
                                                                // When the target's page comes later, the first
                                                                // piece ends at the sheet bottom and the second
                                                                // enters from the top of the target's page.
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X - 7 * scale - del_ClosedToRightPart, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X - 7 * scale - del_ClosedToRightPart, pointUser.Y - LayoutY + 5 * scale));

                                                                double interval_dx = prev_Coordinates.X - 7 * scale - del_ClosedToRightPart - prev_Coordinates_startX;

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                
                                                                list_Point2d.Clear(); 

                                                                list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, pointUser.Y - 5 * scale));
                                                                list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();
                                                            }
                                                            else if (prev_Coordinates_counter_interval > current_Coordinates_counter_interval)
                                                            {
                                                                // When the target's page comes earlier, the pieces
                                                                // are reversed: up to the top of this page, then in
                                                                // from the bottom of the target's page.
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X - 7 * scale - del_ClosedToRightPart, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X - 7 * scale - del_ClosedToRightPart, pointUser.Y - 5 * scale));
                                                                
                                                                double interval_dx = prev_Coordinates.X - 7 * scale - del_ClosedToRightPart - prev_Coordinates_startX;

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();

                                                                list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, pointUser.Y - LayoutY + 5 * scale));
                                                                list_Point2d.Add(new Point2d(current_Coordinates_startX + interval_dx, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();
                                                            }

                                                        }
                                                        else
                                                        {
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                            // On the same page the loop goes out to a shared run
                                                            // 320*scale right of the origin, which moves right
                                                            // 1*scale per ring, and comes back 10*scale above
                                                            // the target.
                                                            list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y));
                                                            // For example, with origin X 1050 at scale 1 and
                                                            // del_ClosedToRightPart at 2, the shared run is at X
                                                            // 1372.
                                                            list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y + 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                        }
                                                    }
                                                    else if (current_Coordinates.X != 0 && current_Coordinates.Y != 0)
                                                    {
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y + 10 * scale));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + 10 * scale));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    }

                                                    if (Globals.ReportDirectionRight)
                                                    {
                                                        double currentCoord_X_startX = 0;
                                                        double currentCoord_X_endX = 0;
                                                        int currentCoord_X_counter_interval = 0;
                                                        (currentCoord_X_startX, currentCoord_X_endX, currentCoord_X_counter_interval) = GetInterval(bl_x);

                                                        double originPoint_X_startX = 0;
                                                        double originPoint_X_endX = 0;
                                                        int originPoint_X_counter_interval = 0;
                                                        (originPoint_X_startX, originPoint_X_endX, originPoint_X_counter_interval) = GetInterval(originPointMaxX);

                                                        // bl_x is moved to the same offset inside the latest
                                                        // column (originPointMaxX).
                                                        double xOffset1 = bl_x - currentCoord_X_startX;
                                                        // For example, bl_x 1130 on a page starting at 1000
                                                        // gives an offset of 130, which is then added to the
                                                        // start of the furthest page.
                                                        bl_x = originPoint_X_startX + xOffset1;
                                                    }
                                                    else
                                                    {
                                                        bl_x = current_Coordinates.X;
                                                    }

                                                    // This is the only place where dict_LineName_Number
                                                    // is touched, and it only empties it.
                                                    dict_LineName_Number.Clear();

                                                    // Общая черта есть
                                                    if (BC.Current.ConnectedLines != null && BC.Current.ConnectedLines.Count > 0)
                                                    {
                                                        Point3d newVector = new Point3d(prev_Coordinates.X + 15 * scale, prev_Coordinates.Y - 5 * scale, prev_Coordinates.Z);
                                                        Point3d plusVector = new Point3d(prev_Coordinates.X + 15 * scale, prev_Coordinates.Y, prev_Coordinates.Z);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, newVector, plusVector, "RIGHT", scale);

                                                        // заносим значения в mapping для 1 блочного ветвления
                                                        dict_LineName_Number_Boxes[line_names] = lineNumber++;
                                                    }

                                                    if (closedTo.listLineData != null && closedTo.listLineData.Count > 0)
                                                    {
                                                        foreach (var line in closedTo.listLineData)
                                                        {
                                                            if (line != null)
                                                            {
                                                                if (list_Point2d.Count > 0)
                                                                {
                                                                    draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                                    // The reference X is the shared right-hand run, even
                                                                    // for page-crossing rings whose runs sit left of the
                                                                    // break.
                                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, originPoint.X + 320 * scale + del_ClosedToRightPart, line.lineColor, line.layerName);
                                                                }

                                                                if (TempList_Point2d.Count > 0)
                                                                {
                                                                    foreach (List<Point2d> temp_list in TempList_Point2d)
                                                                    {
                                                                        draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                                        draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, originPoint.X + 320 * scale + del_ClosedToRightPart, line.lineColor, line.layerName);
                                                                    }
                                                                }
                                                                
                                                            }
                                                        }
                                                        if (!isFull)
                                                        {
                                                            if (counterBranching > 2)
                                                            {
                                                                // над линией мечет порядковый номер блока
                                                                mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                                counterBranching = 2;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With no closure lines this ring is drawn with
                                                        // colour index 9 on layer "0".
                                                        Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                                            Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                                            9
                                                            );
                                                        draw_polyline(db, tr, list_Point2d, color, "0");
                                                    }

                                                    list_Point2d.Clear();

                                                    del_ClosedToRightPart += 1 * scale;
                                                }
                                            }
                                            else // ZAMKlKA
                                            {
                                                // All remaining rings come here. The route depends
                                                // on the pages of both ends, on whether this block
                                                // has children or no parent, and on the target's
                                                // type.
                                                double xOffset1 = 0;

                                                List<List<Point2d>> TempList_Point2d = new List<List<Point2d>>();

                                                Point3d new_Coord1 = new Point3d();
                                                Point3d new_Coord = new Point3d();

                                                if (Globals.ReportDirectionRight)
                                                {
                                                    // In this block the prev_ values hold the target's
                                                    // page and the current_ values hold this block's
                                                    // page, the reverse of their use elsewhere.
                                                    double prev_Coordinates_startX = 0;
                                                    double prev_Coordinates_endX = 0;
                                                    int prev_Coordinates_counter_interval = 0;
                                                    (prev_Coordinates_startX, prev_Coordinates_endX, prev_Coordinates_counter_interval) = GetInterval(current_Coordinates.X);

                                                    double current_Coordinates_startX = 0;
                                                    double current_Coordinates_endX = 0;
                                                    int current_Coordinates_counter_interval = 0;
                                                    (current_Coordinates_startX, current_Coordinates_endX, current_Coordinates_counter_interval) = GetInterval(prev_Coordinates.X);

                                                    if (prev_Coordinates_counter_interval != current_Coordinates_counter_interval)
                                                    {
                                                        // A page-crossing ring from a block that has
                                                        // children, or from a top-level block, goes out
                                                        // 10*scale above or below the block and meets the
                                                        // target's side 10*scale away, on the target's page.
                                                        if (BC.Current.Children.Count > 0 || BC.Current.ParentHandle == "")
                                                        {
                                                            // prev_Coordinates_counter_interval is the target's
                                                            // page index here. This first case has the target on
                                                            // an earlier page with a smaller in-column offset
                                                            // than this block, so the line climbs 10*scale and
                                                            // is split at the top of this page.
                                                            if (prev_Coordinates_counter_interval < current_Coordinates_counter_interval && (current_Coordinates.X - prev_Coordinates_startX) < (prev_Coordinates.X - current_Coordinates_startX))
                                                            {
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                                // Если нужно с новой строки спускаться
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale));

                                                                new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale, prev_Coordinates.Z);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                                // xOffset1 puts the target's in-column offset on
                                                                // this block's page, 10*scale further right. For
                                                                // example, a target 90 into its column and this page
                                                                // starting at 1000 give 1100 at scale 1.
                                                                xOffset1 = current_Coordinates_startX + (current_Coordinates.X - prev_Coordinates_startX) + 10 * scale;
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y + 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, pointUser.Y - 5 * scale));

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();
                                                                
                                                                // The second piece starts at the target and runs
                                                                // 10*scale right of it down to the bottom of the
                                                                // target's page.
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X + 10 * scale, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X + 10 * scale, pointUser.Y - LayoutY + 5 * scale));

                                                            }
                                                            else if (prev_Coordinates_counter_interval > current_Coordinates_counter_interval && (current_Coordinates.X - prev_Coordinates_startX) < (prev_Coordinates.X - current_Coordinates_startX))
                                                            {
                                                                // Target on a later page: the line leaves 10*scale
                                                                // below this block and reaches this page's bottom,
                                                                // and the target's piece rises to the top of its
                                                                // page.
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale));

                                                                new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                                xOffset1 = current_Coordinates_startX + (current_Coordinates.X - prev_Coordinates_startX) + 10 * scale;
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, pointUser.Y - LayoutY + 5 * scale));

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X + 10 * scale, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X + 10 * scale, pointUser.Y - 5 * scale));
                                                            }
                                                            else if (prev_Coordinates_counter_interval > current_Coordinates_counter_interval && (current_Coordinates.X - prev_Coordinates_startX) > (prev_Coordinates.X - current_Coordinates_startX))
                                                            {
                                                                // Target on a later page with a larger in-column
                                                                // offset: as above, but both runs sit 10*scale to
                                                                // the left instead of the right.
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale));

                                                                new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                                xOffset1 = current_Coordinates_startX + (current_Coordinates.X - prev_Coordinates_startX) - 10 * scale;
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, pointUser.Y - LayoutY + 5 * scale));

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, pointUser.Y - 5 * scale));
                                                            }
                                                            else if (prev_Coordinates_counter_interval < current_Coordinates_counter_interval && (current_Coordinates.X - prev_Coordinates_startX) > (prev_Coordinates.X - current_Coordinates_startX))
                                                            {
                                                                // Target on an earlier page with the larger offset:
                                                                // the line leaves upward as in the first case, with
                                                                // the runs 10*scale to the left.
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale));

                                                                new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale, prev_Coordinates.Z);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                                xOffset1 = current_Coordinates_startX + (current_Coordinates.X - prev_Coordinates_startX) - 10 * scale;
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y + 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, pointUser.Y - 5 * scale));

                                                                List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                                TempList_Point2d.Add(tempList);
                                                                list_Point2d.Clear();

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                                list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, current_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, pointUser.Y - LayoutY + 5 * scale));

                                                            }



                                                        }
                                                        else
                                                        {
                                                            // A leaf on another page is labelled once per group.
                                                            // It drops 10*scale, crosses to just left of the
                                                            // target (half a child width plus 1*scale), and
                                                            // comes down from the top of the target's page.
                                                            if (line_names != null && (!(dict_LineName_Number_Boxes.ContainsKey(line_names))))
                                                            {
                                                                
                                                                new_Coord1 = new Point3d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y, 0);
                                                                new_Coord = new Point3d(new_Coord1.X + 5 * scale, new_Coord1.Y + 5 * scale, 0);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord, new_Coord1, "RIGHT", scale);
                                                                dict_LineName_Number_Boxes[line_names] = lineNumber++;
                                                            }

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y - 10 * scale));

                                                            double tempX = current_Coordinates.X - prev_Coordinates_startX;

                                                            // tempX is the target's offset inside its column.
                                                            // The crossing point on this page sits at that
                                                            // offset, minus half a child width and 1*scale. For
                                                            // example, bChildren 10 and an offset of 90 at scale
                                                            // 1 give the page start plus 84.
                                                            list_Point2d.Add(new Point2d(current_Coordinates_startX + tempX - bChildren / 2 - 1 * scale, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates_startX + tempX - bChildren / 2 - 1 * scale, pointUser.Y - 5 * scale));

                                                            List<Point2d> tempList = new List<Point2d>(list_Point2d);
                                                            TempList_Point2d.Add(tempList);
                                                            list_Point2d.Clear();

                                                            // On the target's page the run comes up from the
                                                            // sheet bottom to the target's row, just left of the
                                                            // target.
                                                            xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                            list_Point2d.Add(new Point2d(xOffset1, pointUser.Y - LayoutY + 5 * scale));
                                                            list_Point2d.Add(new Point2d(xOffset1, current_Coordinates.Y));

                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                            tempList = new List<Point2d>(list_Point2d);
                                                            TempList_Point2d.Add(tempList);
                                                            list_Point2d.Clear();


                                                            // This path uses one more strip below the lowest
                                                            // row, so the next row starts 10*scale lower.
                                                            bl_y = maxPositionY - 10 * scale;
                                                            maxPositionY = bl_y;
                                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                                        }
                                                    }
                                                    else if (BC.Current.Children.Count > 0 || BC.Current.ParentHandle == "")
                                                    {
                                                        // Same page, for a block with children or no parent:
                                                        // the route is chosen by where the target lies
                                                        // relative to this block.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        // On the same page the route depends on where the
                                                        // target lies. Each route moves the target's or the
                                                        // parent's Dx/Dy so that later rings to the same
                                                        // node use parallel tracks.
                                                        if (current_Coordinates.X < prev_Coordinates.X && current_Coordinates.Y < prev_Coordinates.Y)
                                                        {
                                                            // Target left of and below this block: down
                                                            // 10*scale, across to the target's X plus BCS.Dx,
                                                            // then down to the target.
                                                            BCS.Dx = BCS.Dx + distLineX;
                                                            BCS.Dy = BCS.Dy + distLineY;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                        }
                                                        else if (current_Coordinates.X < prev_Coordinates.X && current_Coordinates.Y > prev_Coordinates.Y)
                                                        {
                                                            // Target left of and above this block: up hBl plus
                                                            // BCS.Dy, across to the target's X plus BCS.Dx, then
                                                            // to the target's row.
                                                            BCS.Dx = BCS.Dx + distLineX;
                                                            BCS.Dy = BCS.Dy + distLineY;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, prev_Coordinates.Y + hBl + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BCS.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                        }
                                                        else if (current_Coordinates.X > prev_Coordinates.X && current_Coordinates.Y < prev_Coordinates.Y)
                                                        {

                                                            // Target right of and below this block: down
                                                            // 10*scale and across to 10*scale left of the
                                                            // target; no offsets are changed.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - 10 * scale, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                        }
                                                        else if (current_Coordinates.X > prev_Coordinates.X && current_Coordinates.Y > prev_Coordinates.Y)
                                                        {
                                                            // Target right of and above this block: up 8*scale,
                                                            // across to 12*scale left of the target, and in at
                                                            // 2*scale below it.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 8 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - 12 * scale, prev_Coordinates.Y + 8 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - 12 * scale, current_Coordinates.Y - 2 * scale));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y - 2 * scale));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 8 * scale, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                        }
                                                        else if (prev_Coordinates.Y == current_Coordinates.Y
                                                            && Math.Abs(prev_Coordinates.X - current_Coordinates.X) == distanceBetweenBlocks_x)
                                                        {
                                                            // Adjacent on the same row: a straight line lifted
                                                            // by BCS.Dy.
                                                            BCS.Dy = BCS.Dy + distLineY;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, prev_Coordinates.Y + BCS.Dy));

                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2 + BCS.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X, new_Coord.Y + 3 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.Y.Equals(prev_Coordinates.Y))
                                                        {
                                                            // Same row but not adjacent: the route goes over the
                                                            // top using BC.Parent's offsets rather than the
                                                            // target's.
                                                            BC.Parent.Dy  += distLineY;
                                                            BC.Parent.Dx  += distLineX;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (prev_Coordinates.X == current_Coordinates.X
                                                            && Math.Abs(prev_Coordinates.Y - current_Coordinates.Y) == distanceBetweenBlocks_y)
                                                        {
                                                            // Adjacent in the same column: a vertical line
                                                            // beside both blocks at BCS.Dx.
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                            // The Y offset uses BCS.Dx, not Dy, so the leader
                                                            // moves down-left as more rings reach this node.
                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2 + BCS.Dx, (prev_Coordinates.Y + current_Coordinates.Y) / 2 - BCS.Dx, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.X == prev_Coordinates.X)
                                                        {
                                                            // Two second-level devices in the same column are
                                                            // joined by a short side run. Other pairs go out to
                                                            // the shared run 320*scale right of the origin.
                                                            if (secondLevelAcronyms.Contains(BCS.Acronym) && secondLevelAcronyms.Contains(BC.Current.Acronym))
                                                            {
                                                                BCS.Dx = BCS.Dx + distLineX;

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                                xOffset1 = prev_Coordinates.X + BCS.Dx;

                                                                new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2 + BCS.Dx, (prev_Coordinates.Y + current_Coordinates.Y) / 2 - BCS.Dx, 0);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);


                                                            }
                                                            else
                                                            {
                                                                // Other same-column pairs loop out to the right-hand
                                                                // run. Going up, the line leaves 9*scale above this
                                                                // block and enters 3*scale below the target; going
                                                                // down, it does the reverse.
                                                                if (current_Coordinates.Y > prev_Coordinates.Y)
                                                                {
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 9 * scale));
                                                                    new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 9 * scale, 0);
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y + 9 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y - 3 * scale));
                                                                }
                                                                else
                                                                {
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y + 9 * scale));
                                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + 9 * scale));
                                                                    new_Coord = new Point3d(current_Coordinates.X, current_Coordinates.Y + 9 * scale, 0);
                                                                }
                                                                xOffset1 = originPoint.X + 320 * scale + del_ClosedToRightPart;
                                                                del_ClosedToRightPart += 1 * scale;

                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                            }
                                                        }


                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                    }
                                                    else if (BCS.Type == "Break")
                                                    {
                                                        // An end on a Break uses the shared right-hand run
                                                        // above this block, rising by Dy per ring.
                                                        BC.Current.Dy += distLineY;

                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        // The rise uses this block's own Dy, so each further
                                                        // ring from this block to a break climbs higher.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                        list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                        list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y));

                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                        xOffset1 = originPoint.X + 320 * scale + del_ClosedToRightPart;
                                                        del_ClosedToRightPart += 1 * scale;

                                                        // The leader sits where the line leaves this block.
                                                        new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Current.Dy, prev_Coordinates.Z);
                                                        new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                    }
                                                    else
                                                    {
                                                        // Leaf blocks on the same page. The four special
                                                        // routes below skip a target that is the direct
                                                        // parent, and such a target takes the last route
                                                        // instead.
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        // closedTo.Handle10 != BC.Parent.Handle10 prevents a
                                                        // ring back to the direct parent from redrawing the
                                                        // normal link route.
                                                        if (prev_Coordinates.Y == current_Coordinates.Y
                                                            && Math.Abs(prev_Coordinates.X - current_Coordinates.X) == distanceBetweenBlocks_x
                                                            && closedTo.Handle10 != BC.Parent.Handle10)
                                                        {
                                                            // Adjacent on the row: the polyline is a straight
                                                            // line, and a leader is added at the midpoint.
                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X, new_Coord.Y + 10 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.Y.Equals(prev_Coordinates.Y) && closedTo.Handle10 != BC.Parent.Handle10)
                                                        {
                                                            BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                                            BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (prev_Coordinates.X == current_Coordinates.X
                                                            && Math.Abs(prev_Coordinates.Y - current_Coordinates.Y) == distanceBetweenBlocks_y
                                                            && closedTo.Handle10 != BC.Parent.Handle10)
                                                        {
                                                            // Adjacent in the column: a straight line with a
                                                            // leader at the midpoint.
                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                        }
                                                        else if (prev_Coordinates.X.Equals(current_Coordinates.X) && closedTo.Handle10 != BC.Parent.Handle10)
                                                        {
                                                            // Same column but not adjacent: a run 10*scale left
                                                            // of the column, with the leader 10*scale toward the
                                                            // target.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - 10 * scale, current_Coordinates.Y));
                                                            if (prev_Coordinates.Y < current_Coordinates.Y)
                                                            {
                                                                new_Coord = new Point3d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y + 10 * scale, prev_Coordinates.Z);
                                                            }
                                                            else
                                                            {
                                                                new_Coord = new Point3d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                            }
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);

                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else
                                                        {
                                                            
                                                            // Everything else leaves 10*scale right of this
                                                            // block and returns through a strip below the rows.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y));

                                                            // Вычисляем координаты для текущей страницы
                                                            (_,_, int positionOnThePage) = GetInterval(insertionPoint.X);

                                                            // On the latest page the return leg runs just below
                                                            // the lowest row, unless this is a radio block.
                                                            // Otherwise it stays 10*scale below this block.
                                                            if (maxPage == positionOnThePage)
                                                            {
                                                                if (BC.Current.Radiochannel != "none" && BC.Current.Radiochannel != null)
                                                                {
                                                                    xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y - 10 * scale));
                                                                    list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                                }
                                                                else
                                                                {
                                                                    xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                                    // For example, maxPositionY 300 at scale 1 puts the
                                                                    // return leg at Y 290.
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, maxPositionY - 10 * scale));
                                                                    list_Point2d.Add(new Point2d(xOffset1, maxPositionY - 10 * scale));
                                                                }


                                                            }
                                                            else
                                                            {
                                                                xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y - 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                            }

                                                            // The return leg takes a strip below the lowest row,
                                                            // so maxPositionY moves down 10*scale.
                                                            bl_y = maxPositionY - 10 * scale;
                                                            maxPositionY = bl_y;
                                                            insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                                                            // Добавляем точку перегиба
                                                            xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                            // The final bend is at the target's row, half a
                                                            // child width plus 1*scale left of the target; the
                                                            // shared end points then reach the target.
                                                            list_Point2d.Add(new Point2d(xOffset1, current_Coordinates.Y));

                                                            if (line_names != null
                                                                && (!(dict_LineName_Number_Boxes.ContainsKey(line_names))))
                                                            {
                                                                new_Coord1 = new Point3d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y, 0);
                                                                new_Coord = new Point3d(new_Coord1.X + 5 * scale, new_Coord1.Y + 5 * scale, 0);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord, new_Coord1, "RIGHT", scale);
                                                                dict_LineName_Number_Boxes[line_names] = lineNumber++;
                                                            }
                                                        }

                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    }
                                                }
                                                else if ((BC.Current.Children.Count > 0 && BCS.Type != "Riser" && BCS.Type != "Break" && BC.Current.Type != "Break")
                                                            || (BC.Current.Type == "BlockData" && BC.Current.ParentHandle == ""))
                                                {
                                                    // In horizontal mode, rings from a block with
                                                    // children to a target that is neither a Riser nor a
                                                    // Break (with this block not a Break), or from a
                                                    // plain block with an empty ParentHandle, are routed
                                                    // here.
                                                    int prev_Coordinates_counter_interval = 0;
                                                    (_, _, prev_Coordinates_counter_interval) = GetInterval(prev_Coordinates.Y);
                                                    int current_Coordinates_counter_interval = 0;
                                                    (_, _, current_Coordinates_counter_interval) = GetInterval(current_Coordinates.Y);

                                                    // Pages are compared using Y here, whatever the
                                                    // direction mode.
                                                    if (prev_Coordinates_counter_interval != current_Coordinates_counter_interval)
                                                    {
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        if (secondLevelAcronyms.Contains(BCS.Acronym) && secondLevelAcronyms.Contains(BC.Current.Acronym))
                                                        {
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                            xOffset1 = prev_Coordinates.X + BCS.Dx;

                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2 + BCS.Dx, (prev_Coordinates.Y + current_Coordinates.Y) / 2 - BCS.Dx, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else
                                                        {
                                                            // Across pages the line rises 10*scale and uses the
                                                            // shared right-hand run, entering 10*scale above the
                                                            // target.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 10 * scale, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                            // del_ClosedToRightPart is not advanced here, so the
                                                            // next ring may use the same run.
                                                            xOffset1 = originPoint.X + 320 * scale + del_ClosedToRightPart;
                                                            list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y + 10 * scale));
                                                            list_Point2d.Add(new Point2d(xOffset1, current_Coordinates.Y + 10 * scale));

                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + 10 * scale));
                                                        }

                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        

                                                    }
                                                    else
                                                    {
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                        // The diagonal cases move both ends' offsets so that
                                                        // the start and end of each ring sit on separate
                                                        // tracks.
                                                        if (current_Coordinates.X < prev_Coordinates.X && current_Coordinates.Y < prev_Coordinates.Y)
                                                        {
                                                            BC.Current.Dx += distLineX;
                                                            BC.Current.Dy += distLineY;
                                                            BCS.Dy = BCS.Dy + distLineY;
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            // Target left of and below this block: out on this
                                                            // block's left side, down past hBl plus Dy, across
                                                            // to the target's right side, and in Dy above the
                                                            // target.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - BC.Current.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - BC.Current.Dx, prev_Coordinates.Y - hBl - BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + hBl + BCS.Dx, prev_Coordinates.Y - hBl - BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + hBl + BCS.Dx, current_Coordinates.Y + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + BCS.Dy));

                                                            new_Coord = new Point3d(current_Coordinates.X + hBl + BCS.Dx, current_Coordinates.Y + hBl + BCS.Dy, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 2 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.X < prev_Coordinates.X && current_Coordinates.Y > prev_Coordinates.Y)
                                                        {
                                                            BC.Current.Dx += distLineX;
                                                            BC.Current.Dy += distLineY;
                                                            BCS.Dy = BCS.Dy + distLineY;
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            // Target left of and above this block: the same
                                                            // shape as the case before, mirrored upward.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - BC.Current.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X - BC.Current.Dx, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + hBl + BCS.Dx, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + hBl + BCS.Dx, current_Coordinates.Y - BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y - BCS.Dy));

                                                            new_Coord = new Point3d(current_Coordinates.X + hBl + BCS.Dx, current_Coordinates.Y - hBl - BCS.Dy, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 2 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.X > prev_Coordinates.X && current_Coordinates.Y < prev_Coordinates.Y)
                                                        {
                                                            BC.Current.Dx += distLineX;
                                                            BC.Current.Dy += distLineY;
                                                            BCS.Dy = BCS.Dy + distLineY;
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            // Target right of and below this block: out on the
                                                            // right side of this block, down, and in on the
                                                            // target's left side.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BC.Current.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BC.Current.Dx, prev_Coordinates.Y - hBl - BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - hBl - BCS.Dx, prev_Coordinates.Y - hBl - BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - hBl - BCS.Dx, current_Coordinates.Y + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + BCS.Dy));

                                                            new_Coord = new Point3d(current_Coordinates.X - hBl - BCS.Dx, current_Coordinates.Y + hBl + BCS.Dy, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 2 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.X > prev_Coordinates.X && current_Coordinates.Y > prev_Coordinates.Y)
                                                        {
                                                            BC.Current.Dx += distLineX;
                                                            BC.Current.Dy += distLineY;
                                                            BCS.Dy = BCS.Dy + distLineY;
                                                            BCS.Dx = BCS.Dx + distLineX;

                                                            // Target right of and above this block: out on the
                                                            // right side of this block, up, and in on the
                                                            // target's left side.
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BC.Current.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BC.Current.Dx, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - hBl - BCS.Dx, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X - hBl - BCS.Dx, current_Coordinates.Y - BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y - BCS.Dy));

                                                            // This leader sits 10*scale right of this block's
                                                            // up-run, unlike the other three, which mark the
                                                            // target's side.
                                                            new_Coord = new Point3d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y + hBl + BC.Current.Dy, prev_Coordinates.Z);
                                                            new_Coord1 = new Point3d(new_Coord.X, new_Coord.Y - 3 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (prev_Coordinates.Y == current_Coordinates.Y
                                                           && Math.Abs(prev_Coordinates.X - current_Coordinates.X) == distanceBetweenBlocks_x)
                                                        {
                                                            BCS.Dy = BCS.Dy + distLineY;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + BCS.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X, prev_Coordinates.Y + BCS.Dy));

                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2 + BCS.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X, new_Coord.Y + 3 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (current_Coordinates.Y.Equals(prev_Coordinates.Y))
                                                        {
                                                            BC.Parent.Dy = BC.Parent.Dy + distLineY;
                                                            BC.Parent.Dx = BC.Parent.Dx + distLineX;

                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, prev_Coordinates.Y + hBl + BC.Parent.Dy));
                                                            list_Point2d.Add(new Point2d(current_Coordinates.X + BC.Parent.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Parent.Dy, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                        }
                                                        else if (prev_Coordinates.X == current_Coordinates.X
                                                            && Math.Abs(prev_Coordinates.Y - current_Coordinates.Y) == distanceBetweenBlocks_y)
                                                        {
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, prev_Coordinates.Y));
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                            new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2 + BCS.Dx, (prev_Coordinates.Y + current_Coordinates.Y) / 2 - BCS.Dx, 0);
                                                            new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 2 * scale, prev_Coordinates.Z);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);

                                                            // Here BCS.Dx is raised after the line is drawn, so
                                                            // the first ring uses the offset as it was and the
                                                            // next one is shifted.
                                                            BCS.Dx = BCS.Dx + distLineX;
                                                        }
                                                        else if (current_Coordinates.X == prev_Coordinates.X)
                                                        {
                                                            if (secondLevelAcronyms.Contains(BCS.Acronym) && secondLevelAcronyms.Contains(BC.Current.Acronym))
                                                            {
                                                                BCS.Dx = BCS.Dx + distLineX;

                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, prev_Coordinates.Y));
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                                xOffset1 = prev_Coordinates.X + BCS.Dx;

                                                                new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2 + BCS.Dx, (prev_Coordinates.Y + current_Coordinates.Y) / 2 - BCS.Dx, 0);
                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 2 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                            }
                                                            else
                                                            {
                                                                if (current_Coordinates.Y > prev_Coordinates.Y)
                                                                {
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + 9 * scale));
                                                                    new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + 9 * scale, 0);
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y + 9 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y - 3 * scale));
                                                                }
                                                                else
                                                                {
                                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y - 3 * scale));
                                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y + 9 * scale));
                                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y + 9 * scale));
                                                                    new_Coord = new Point3d(current_Coordinates.X, current_Coordinates.Y + 9 * scale, 0);
                                                                }
                                                                xOffset1 = originPoint.X + 320 * scale + del_ClosedToRightPart;
                                                                del_ClosedToRightPart += 1 * scale;

                                                                new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                                AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                            }
                                                        }

                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    }
                                                }
                                                else if (BCS.Type == "Break")
                                                {
                                                    // A horizontal-mode ring to a Break target takes the
                                                    // same route as the vertical-mode break case.
                                                    BC.Current.Dy += distLineY;

                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, prev_Coordinates.Y + hBl + BC.Current.Dy));
                                                    list_Point2d.Add(new Point2d(originPoint.X + 320 * scale + del_ClosedToRightPart, current_Coordinates.Y));

                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));

                                                    xOffset1 = originPoint.X + 320 * scale + del_ClosedToRightPart;
                                                    del_ClosedToRightPart += 1 * scale;

                                                    new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BC.Current.Dy, prev_Coordinates.Z);
                                                    new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                    AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                }
                                                else
                                                {
                                                    // The remaining horizontal-mode rings reuse the leaf
                                                    // routes of vertical mode.
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y));

                                                    if (prev_Coordinates.Y == current_Coordinates.Y 
                                                        && Math.Abs(prev_Coordinates.X - current_Coordinates.X) == distanceBetweenBlocks_x
                                                        && closedTo.Handle10 != BC.Parent.Handle10)
                                                    {
                                                        new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2, prev_Coordinates.Z);
                                                        new_Coord1 = new Point3d(new_Coord.X, new_Coord.Y + 10 * scale, prev_Coordinates.Z);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                    }
                                                    else if (current_Coordinates.Y.Equals(prev_Coordinates.Y) && closedTo.Handle10 != BC.Parent.Handle10)
                                                    {
                                                        // Here the target's offsets are raised, where the
                                                        // vertical same-row route raises the parent's.
                                                        BCS.Dy = BCS.Dy + distLineY;
                                                        BCS.Dx = BCS.Dx + distLineX;

                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BCS.Dy));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, prev_Coordinates.Y + hBl + BCS.Dy));
                                                        list_Point2d.Add(new Point2d(current_Coordinates.X + BCS.Dx, current_Coordinates.Y));

                                                        new_Coord = new Point3d(prev_Coordinates.X, prev_Coordinates.Y + hBl + BCS.Dy, 0);
                                                        new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, 0);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                    }
                                                    else if (prev_Coordinates.X.Equals(current_Coordinates.X)
                                                        && Math.Abs(prev_Coordinates.Y - current_Coordinates.Y) == distanceBetweenBlocks_y
                                                        && closedTo.Handle10 != BC.Parent.Handle10)
                                                    {
                                                        xOffset1 = prev_Coordinates.X;
                                                        new_Coord = new Point3d((prev_Coordinates.X + current_Coordinates.X) / 2, (prev_Coordinates.Y + current_Coordinates.Y) / 2, prev_Coordinates.Z);
                                                        new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                    }
                                                    else if (prev_Coordinates.X.Equals(current_Coordinates.X) && closedTo.Handle10 != BC.Parent.Handle10)
                                                    {
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y));
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X - 10 * scale, current_Coordinates.Y));

                                                        xOffset1 = prev_Coordinates.X - 10 * scale;
                                                        if (prev_Coordinates.Y < current_Coordinates.Y)
                                                        {
                                                            new_Coord = new Point3d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y + 10 * scale, prev_Coordinates.Z);
                                                        }
                                                        else
                                                        {
                                                            new_Coord = new Point3d(prev_Coordinates.X - 10 * scale, prev_Coordinates.Y - 10 * scale, prev_Coordinates.Z);
                                                        }
                                                        new_Coord1 = new Point3d(new_Coord.X + 5 * scale, new_Coord.Y + 5 * scale, prev_Coordinates.Z);
                                                        AddLeaderAnnotationCustom(db, tr, line_names, new_Coord1, new_Coord, "RIGHT", scale);
                                                    }
                                                    else
                                                    {
                                                        list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y));
                                                       
                                                        if (line_names != null && (!(dict_LineName_Number_Boxes.ContainsKey(line_names))))
                                                        {
                                                            new_Coord1 = new Point3d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y, 0);
                                                            new_Coord = new Point3d(new_Coord1.X + 5 * scale, new_Coord1.Y + 5 * scale, 0);
                                                            AddLeaderAnnotationCustom(db, tr, line_names, new_Coord, new_Coord1, "RIGHT", scale);
                                                            dict_LineName_Number_Boxes[line_names] = lineNumber++;
                                                        }

                                                        (_, _, int maxPositionPage) = GetInterval(maxPositionY);
                                                        (_, _, int insertionPage) = GetInterval(insertionPoint.Y);

                                                        // Both page indices come from GetInterval on Y
                                                        // values.
                                                        if (maxPositionPage == insertionPage)
                                                        {
                                                            if (BC.Current.Radiochannel != "none" && BC.Current.Radiochannel != null)
                                                            {
                                                                xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y - 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                            }
                                                            else
                                                            {
                                                                xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                                list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, maxPositionY - 10 * scale));
                                                                list_Point2d.Add(new Point2d(xOffset1, maxPositionY - 10 * scale));
                                                            }

                                                        }
                                                        else
                                                        {
                                                            xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                            list_Point2d.Add(new Point2d(prev_Coordinates.X + 10 * scale, prev_Coordinates.Y - 10 * scale));
                                                            list_Point2d.Add(new Point2d(xOffset1, prev_Coordinates.Y - 10 * scale));
                                                        }

                                                        bl_y = maxPositionY - 10 * scale;
                                                        maxPositionY = bl_y;
                                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);

                                                        // Добавляем точку перегиба
                                                        xOffset1 = current_Coordinates.X - bChildren / 2 - 1 * scale;
                                                        list_Point2d.Add(new Point2d(xOffset1, current_Coordinates.Y));
                                                    }
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                    list_Point2d.Add(new Point2d(current_Coordinates.X, current_Coordinates.Y));
                                                }

                                                // Если parent.parent != null || es ne
                                                if (BC.Current.ParentHandle != "")
                                                {
                                                    // After each ring from a block that has a parent,
                                                    // the next insertion point drops one row and returns
                                                    // to two steps right of the column start. With
                                                    // several rings, it drops one row per ring.
                                                    if (Globals.ReportDirectionRight)
                                                    {
                                                        double currentCoord_X_startX = 0;
                                                        double currentCoord_X_endX = 0;
                                                        int currentCoord_X_counter_interval = 0;
                                                        (currentCoord_X_startX, currentCoord_X_endX, currentCoord_X_counter_interval) = GetInterval(insertionPoint.X);

                                                        // For example, a page starting at 1000 at scale 1
                                                        // with a 40-unit step gives X 1130.
                                                        bl_x = currentCoord_X_startX + 50 * scale + 2 * distanceBetweenBlocks_x;
                                                        bl_y = insertionPoint.Y - distanceBetweenBlocks_y;
                                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                                    }
                                                    else
                                                    {
                                                        // Horizontal mode measures this position from
                                                        // pointUser instead of from a page start.
                                                        bl_x = pointUser.X + 50 * scale + 2 * distanceBetweenBlocks_x;
                                                        bl_y = insertionPoint.Y - distanceBetweenBlocks_y;
                                                        insertionPoint = new Point3d(bl_x, bl_y, insertionPoint.Z);
                                                    }
                                                }

                                                if (closedTo.listLineData != null && closedTo.listLineData.Count > 0)
                                                {
                                                    foreach (var line in closedTo.listLineData)
                                                    {
                                                        if (line != null)
                                                        {
                                                            if (list_Point2d.Count > 0)
                                                            {
                                                                draw_polyline(db, tr, list_Point2d, line.lineColor, line.layerName);
                                                                // xOffset1 stays 0 when the chosen route set no side
                                                                // run.
                                                                draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, xOffset1, line.lineColor, line.layerName);
                                                            }

                                                            if (TempList_Point2d.Count > 0)
                                                            {
                                                                foreach (List<Point2d> temp_list in TempList_Point2d)
                                                                {
                                                                    draw_polyline(db, tr, temp_list, line.lineColor, line.layerName);
                                                                    draw_reference(db, tr, dwgBC, BC.Current.Handle10, closedTo.Handle10, prev_Coordinates, current_Coordinates, xOffset1, line.lineColor, line.layerName);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (!isFull)
                                                    {
                                                        if (counterBranching > 2)
                                                        {
                                                            // над линией мечет порядковый номер блока
                                                            mytext(CURDB, CURTR, counterBranching.ToString(), (BC.CurrentPoint.X + BC.ParentPoint.X) / 2, (BC.CurrentPoint.Y + BC.ParentPoint.Y) / 2 + 1 * scale, 0, 2 * scale, 7, "right", "0");
                                                            counterBranching = 2;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A ring with no lines is drawn with colour index 7
                                                    // on layer "0".
                                                    Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
                                                        Autodesk.AutoCAD.Colors.ColorMethod.ByAci,
                                                        7
                                                        );
                                                    draw_polyline(db, tr, list_Point2d, color, "0");
                                                }
                                            }
                                            // Cleared after every closure so that rings are never
                                            // joined.
                                            list_Point2d.Clear();

                                            xOffset += step;
                                        }
                                    }
                                }
                            }
                        }

                        BlockData currentBlock = new BlockData();

                        currentBlock = BC.Current;
                        Point3d skip_Point;
                        // Children are pushed only when this block has a recorded point. A hidden
                        // block, a block that was never placed, or a radio master without a point
                        // drops its whole subtree.
                        if (shema_Handle10_Point.TryGetValue(BC.Current.Handle10, out skip_Point))
                        {
                            // The ?. check treats a null Children list as empty, because null > 0
                            // is false.
                            if (BC.Current.Children?.Count > 0)
                            {
                                // Children are pushed last-to-first so the first child, a plain
                                // one after the reordering above, is laid out first.
                                for (int i = BC.Current.Children.Count - 1; i >= 0; i--)
                                {
                                    // Each child gets this block as its parent and this block's
                                    // recorded point as the point its line starts from.
                                    stack.Push(new BlockContext { Current = BC.Current.Children[i], Parent = BC.Current, ParentPoint = skip_Point });
                                }
                            }
                        }

                        // This step, like the child pushes above, sits inside the branch for
                        // contexts that were not skipped as already placed, so a skipped BlockData
                        // context leaves the pass without being counted.
                        counter++;
                        // Hard stop after 300000 contexts. The layout ends without an error, so
                        // anything still on the stack is left out.
                        if (counter == 300000)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
}
