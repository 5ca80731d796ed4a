/*
 * Lays out and draws a sectioned structure diagram into the current AutoCAD space in two passes.
 * BuildStructShema turns each section's cables into a TreeView and computes grid positions for its
 * nodes. DrawStructShema reads those trees and, for each top-level node, DrawSection_Ugo loads its
 * descendants into the shared UgoList grid. DrawTreeLine then converts grid cells into drawing
 * coordinates, wrapping rows that pass the right border through CutLineToRightBorder and
 * ShiftNodesLeft, and opening a new page when content passes the bottom. Page state is shared
 * through the PageCounter list and UGOPositions, which holds every placed marker plus reserved
 * counter rows that push later content down. BuildStructShema must run first, since drawing reads
 * Section.tree_section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.IO;

namespace TelroVex
{
    internal static partial class RepStructShema
    {
        //построение схемы (пересчет)
        public static void BuildStructShema(bool IsFull)
        {
            // Each section is rebuilt from scratch, so calling this again replaces every tree
            // built by an earlier pass.
            foreach (SectionRecord Section in ReportSectionList)
            {
                // A section whose Cabels is null still gets this empty TreeView, so the drawing
                // pass finds a tree with no nodes instead of an old one.
                TreeView tree_section = new TreeView();
                
                // The build steps run in a fixed order because each takes the tree returned by the
                // previous one: lines first, then main branches, then empty lines, then the link
                // reordering.
                if (Section.Cabels != null)
                {
                    //вызов рекурс функции для рисования линий
                    tree_section = BuildTreeOfLine(Section, true, IsFull, tree_section);
                    //вызов рекурс функции для заполнения основных ответвлений
                    tree_section = BuildTreeOfLine(Section, false, IsFull, tree_section);
                    //вызов рекурс функции для рисования пустых линий
                    tree_section = BuildVoidLineLink(Section, tree_section);
                    //если в узле с LinkHandle заполнния после него, а сам линк в конец, то меняем их местами
                    //иначе при рисовании будет путаница
                    Move_Links_Up(ref tree_section);

                    // Positions are computed last, after Move_Links_Up has reordered the nodes, so
                    // the grid X/Y values follow the final node order.
                    CalcNodePositions(tree_section);
                }
                // Every section gets this assignment, including sections with no cables.
                Section.tree_section = tree_section;
            }
        }
        //построение схемы (вывод в чертеж)
        public static List<ObjectId> DrawStructShema(bool Draw, Document doc, Transaction tr, Point3d InsertPoint, double MaxX, double MaxY, double Scale, ObjectId TextStyleID, bool IsFull, string Coeff, List<ClassValueList> ValueList, ref List<StructUGOPosition> UGOPositions, ref int PageCount)
        {
            // Collects the ObjectIds of the title-block tables that DrawSection_Ugo creates for
            // new pages, across all sections.
            List<ObjectId> newbrs = new List<ObjectId>();

            // With no sections the result is null, not an empty list. Null is also returned for an
            // erased current space and when IsOutPage is set, so callers must test for null.
            if (ReportSectionList.Count == 0)
                return null;

            string LayerName = "0";
            // The "0" default is replaced by the layer configured for tables; that layer is used
            // for every separator line and section caption below.
            StructLayer Layer = XmlUtils.GetLayerFromXML(Globals.Const_Tables);
            LayerName = Layer.LayerName;
            //проверим наличие слоя для линий разделов шины (на случай изменения имен)
            BaseUtils.CheckLayer(doc.Database, tr, LayerName, null);

            //координаты узла-под-узлов
            UGOPositions.Clear();

            // These lists are shared by all sections. LineList gathers line records tagged with
            // SectionHandle and PageNumber, which are later used to count pages and to find the
            // lowest line on each page.
            List<string> ArrLines = new List<string>();
            List<StructLinePosition> LinesPositionList = new List<StructLinePosition>();
            List<StructLinePosition> LeaderPositionList = new List<StructLinePosition>();
            List<StructLines> LineList = new List<StructLines> { };

            StructDwgParam dwgp = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
            StructTextSettings textp = XmlUtils.GetTextSettings();

            //ссылки
            Database DocDB = doc.Database;
            Editor ed = doc.Editor;

            

            // One text height from the settings is passed to every section drawer and to the
            // leaders.
            double TableTextHeight = textp.TableTextHeight;

            // Reused by the per-section caption block and by the frame loop at the end.
            double MinLinePosY;

            //текущая область чертежа
            BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(DocDB.CurrentSpaceId, OpenMode.ForWrite);
            // Returns null before anything is drawn if the current space cannot be written.
            if (curSpace == null || curSpace.IsErased)
                return null;

            //количество страниц (список нужен, чтобы выдяить уникальные номера)
            List<int> PageList = new List<int> { };

            //список для особой схемы
            List<PageCounter> TopNodePageList = new List<PageCounter>();
            // Passed by ref to every section, so a later section continues on the page where the
            // previous one ended.
            int PageNumber = 1;

            foreach (SectionRecord Section in ReportSectionList)
            {
                // The tree comes from BuildStructShema; null here skips all drawing for the
                // section, but its pages are still counted from LineList.
                TreeView tree_section = Section.tree_section;
                //построение узла данной секции
                //отрисовка ответвлений узла
                if (tree_section != null)
                {
                    //список ответвлений
                    List<ObjectId> newbrsUgo = DrawSection_Ugo(Draw, ref tree_section, doc, tr, InsertPoint, Section, MaxX, MaxY, Scale, TextStyleID, Coeff, ValueList, TableTextHeight, ref PageNumber, ref TopNodePageList, ref UGOPositions);
                    // Only blocks actually created are kept; a null or empty result adds nothing.
                    if (newbrsUgo != null && newbrsUgo.Count > 0)
                        newbrs.AddRange(newbrsUgo);

                    //прерывание вывода из за выхода за формат
                    if (IsOutPage)
                        return null;

                    //вставка нумератора для нулевых линий
                    if (Section.Cabels != null && Section.Cabels.Count > 0)
                    {
                        // Reserves one row below everything already on the current page, so
                        // anything placed later on that page starts underneath.
                        AddVoidCounter(UGOPositions, PageNumber);
                    }

                    //рисуем соединения
                    DrawSection_Links(Draw, ref tree_section, doc, tr, Section, MaxX, Scale, Coeff, TableTextHeight, TextStyleID, ref UGOPositions, ref LineList);

                    //рисуем линии ответвлений
                    DrawSection_Lines(Draw, tree_section, doc, tr, Section, Scale, TextStyleID, IsFull, Coeff, ref UGOPositions, ref ArrLines, ref LinesPositionList, ref LineList);

                    //рисуем обрывы
                    DrawSection_Breaks(Draw, tree_section, doc, tr, Section, Scale, MaxX, TableTextHeight, TextStyleID, Coeff, ref UGOPositions, ref LineList);

                    //рисуем выноски линий
                    CreateLeaders(Draw, tree_section, doc, tr, Section, Scale, Coeff, ref UGOPositions, ref LeaderPositionList);

                    //вывод стрелок в начале и конце страницы
                    DrawSection_Left_Right(Draw, tree_section, doc, tr, Section, Scale, Coeff, ref UGOPositions, ref LineList);
                }

                //Определяем количество страниц по факту
                foreach (StructLines OneLine in LineList)
                {
                    // Only this section's lines are read. PageList is declared outside the section
                    // loop, so it keeps pages from earlier sections as well, and PageCount ends as
                    // the number of distinct pages over all sections.
                    if (OneLine.SectionHandle == Section.Handle)
                    {
                        if (PageList.IndexOf(OneLine.PageNumber) < 0)
                            PageList.Add(OneLine.PageNumber);
                    }
                }

                //отсортируем по возрастанию
                PageList.Sort(new Comparison<int>(delegate (int Page1, int Page2)
                {
                    // Ascending order by page number: for example {3, 1, 2} becomes {1, 2, 3}.
                    int ret = 0;
                    if (Page1 > Page2)
                    {
                        ret = 1;
                    }
                    else if (Page1 < Page2)
                    {
                        ret = -1;
                    }
                    return ret;
                }));

                // Captions and separators are created only when drawing and when there are line
                // records at all.
                if (Draw && LineList.Count > 0)
                {
                    //для каждой страницы добавим нумератор
                    foreach (int Page in PageList)
                    {
                        Point3d InsertPage;
                        double OffX;
                        double Height;
                        double OffY;

                        // Page 1 carries the big title frame, so the reserved height at the page
                        // bottom is larger there.
                        if (Page == 1)
                        {
                            Height = Globals.FrameHeightBig_New * Scale;
                        }
                        else
                        {
                            Height = Globals.FrameHeightLittle * Scale;
                        }

                        //положение нумератора
                        if (Globals.ReportDirectionRight)
                        {
                            // Pages run left to right, and page n starts
                            // (n-1)*(MaxX+PageOffset)*Scale to the right of InsertPoint. Example:
                            // MaxX=420, PageOffset=20, Scale=1, Page 3 gives an X offset of 880,
                            // with the caption anchor at the page's top edge InsertPoint.Y+MaxY.
                            InsertPage = new Point3d(InsertPoint.X + (Page - 1) * (MaxX) * Scale + Globals.PageOffset * (Page - 1) * Scale, InsertPoint.Y + MaxY * Scale, 0);
                            OffX = InsertPoint.X + (Page - 1) * MaxX * Scale + Globals.PageOffset * (Page - 1) * Scale;

                            // OffY is the lowest Y the separator may reach: 10*Scale above the
                            // page bottom plus the title-frame height.
                            OffY = InsertPoint.Y + 10 * Scale + Height;
                        }
                        else
                        {
                            // Pages stack downward, each (MaxY+PageOffset)*Scale below the
                            // previous one, with the anchor 20*Scale in from the left edge.
                            InsertPage = new Point3d(InsertPoint.X + 20 * Scale, InsertPoint.Y + MaxY * Scale - (Page - 1) * MaxY * Scale - Globals.PageOffset * (Page - 1) * Scale, 0);
                            OffX = InsertPoint.X;

                            // The same limit, measured from this page's bottom edge (the anchor's
                            // top edge minus MaxY*Scale).
                            OffY = InsertPage.Y - MaxY * Scale + 10 * Scale + Height;
                        }

                        //поиск минимальной Y и назначение ее Нумератору
                        MinLinePosY = GetMinLinePositionY(LineList, InsertPage.X, InsertPage.Y, Page, Section.Handle);
                        //генерим линию перед нумератором
                        if (MinLinePosY < InsertPage.Y)
                        {
                            if (MinLinePosY - Globals.BottomMargin * Scale < OffY)
                            {
                                MinLinePosY = OffY + Globals.BottomMargin * Scale;
                            }
                            else
                            {
                                // The separator spans the page from 25 to MaxX-10 drawing units,
                                // the same width as the frame lines drawn at the end.
                                InnerAddLine(curSpace, tr, new Point3d(OffX + 25 * Scale, MinLinePosY - Globals.BottomMargin * Scale, 0), new Point3d(OffX + (MaxX - 10) * Scale, MinLinePosY - Globals.BottomMargin * Scale, 0), LayerName, 1);
                            }
                            // The section name is rotated a quarter turn and starts 10*Scale below
                            // the lowest line, 30 units in from the page's left edge.
                            BaseUtils.InsertTextAtPoint2(curSpace, tr, new Point3d(OffX + 30 * Scale, MinLinePosY - 10 * Scale, 0), GetSectionName(Section.HouseName, Section.FloorNumber), TextStyleID, AttachmentPoint.BottomLeft, 0, 0, Math.PI / 2, Scale, LayerName);
                        }
                    }
                }
                // Reassigned after every section, so the value left is the one computed after the
                // last section.
                PageCount = PageList.Count;
            }

            //частный случай - найдем линию, на конце которой мб 2 обрыва, нарисуем пояснение в начале
            if (Draw && UGOPositions.Count > 0)
            {
                //не хочу выносить в отдельную функцию, места жалко
                foreach (StructLinePosition OneLine in LinesPositionList)
                {
                    // Line positions join the leader list unless an entry with the same LeaderX,
                    // LeaderY and LeaderText is already there, so the same leader is not inserted
                    // twice.
                    StructLinePosition ExistsLine = LeaderPositionList.Find(delegate (StructLinePosition Item) { return Item.LeaderX == OneLine.LeaderX && Item.LeaderY == OneLine.LeaderY && Item.LeaderText == OneLine.LeaderText; });
                    if (ExistsLine == null)
                        LeaderPositionList.Add(OneLine);
                }

                foreach (StructLinePosition OneLine in LeaderPositionList)
                {
                    // Leaders whose text was cleared by an earlier merge are skipped, so each
                    // merged group is drawn once.
                    if (OneLine.LeaderText != "")
                    {
                        string NewLeader = OneLine.LeaderText;

                        //сбор однотипных линий
                        //сейчас меняем невсегда, только если совпали полностью, а значит одинаковые обрывы ошибочно добавились
                        foreach (StructLinePosition OneLine2 in LeaderPositionList)
                            if (OneLine2.LeaderText != "" && OneLine2.LeaderText != OneLine.LeaderText && OneLine2.X1 == OneLine.X1 && OneLine2.Y1 == OneLine.Y1 && OneLine2.X2 == OneLine.X2 && OneLine2.Y2 == OneLine.Y2)
                            {
                                // Leaders on exactly the same segment (equal X1, Y1, X2, Y2) with
                                // different text are joined on separate lines, and their text is
                                // cleared. For example, breaks "A" and "B" on one segment give a
                                // single leader "A\nB".
                                NewLeader = NewLeader + "\n" + OneLine2.LeaderText;
                                OneLine2.LeaderText = "";
                            }

                        // The leader is placed at its stored anchor; the numeric arguments are the
                        // layout values this helper takes.
                        InsertLeaderAtPoint(curSpace, tr, new Point3d(OneLine.LeaderX, OneLine.LeaderY, 0), 0, 10, Scale, TableTextHeight, NewLeader, true, true, true);
                    }
                }

                //для каждой страницы добавим разделительные линии сверху и снизу
                for (int Page = 1; Page <= PageList.Count; Page++)
                {
                    Point3d InsertPage;
                    // Frame lines are drawn for pages 1 through PageList.Count, in the same page
                    // layout as the captions.
                    if (Globals.ReportDirectionRight)
                    {
                        InsertPage = new Point3d(InsertPoint.X + (Page - 1) * MaxX * Scale + (Page - 1) * Globals.PageOffset * Scale, InsertPoint.Y, 0);

                        // On every page but the last, the frame bottom is fixed just above the
                        // title frame, because content continues on the next page.
                        if (Page < PageList.Count)
                        {
                            //линия может быть над нумератором первой страницы
                            double Height;
                            if (Page == 1)
                            {
                                Height = Globals.FrameHeightBig_New * Scale;
                            }
                            else
                            {
                                Height = Globals.FrameHeightLittle * Scale;
                            }
                            // Example: Scale=1, FrameHeightLittle=40 on page 2 gives a bottom at
                            // InsertPoint.Y+50.
                            MinLinePosY = InsertPoint.Y + 10 * Scale + Height;
                        }
                        else
                        {
                            //найдем минимальный у в последней странице
                            MinLinePosY = GetMinLinePositionY(LineList, InsertPage.X, InsertPoint.Y + MaxY * Scale, Page, "");

                            // On the last page the frame ends BottomMargin below the lowest line
                            // actually drawn there.
                            MinLinePosY = MinLinePosY - Globals.BottomMargin * Scale;
                        }
                    }
                    else
                    {
                        // In the downward layout the bottom always comes from the lowest line on
                        // that page, with no margin subtracted.
                        InsertPage = new Point3d(InsertPoint.X, InsertPoint.Y - (Page - 1) * MaxY * Scale - (Page - 1) * Globals.PageOffset * Scale, 0);
                        //найдем минимальный у в последней странице
                        MinLinePosY = GetMinLinePositionY(LineList, InsertPage.X, InsertPage.Y + MaxY * Scale, Page, "");
                    }


                    // на всю страницу
                    InnerAddLine(curSpace, tr, new Point3d(InsertPage.X + 25 * Scale, InsertPage.Y + (MaxY - 10) * Scale, 0), new Point3d(InsertPage.X + (MaxX - 10) * Scale, InsertPage.Y + (MaxY - 10) * Scale, 0), LayerName, 1);

                    //от верхней линии наружу
                    //от нижней линии рамки до левого обреза
                    InnerAddLine(curSpace, tr, new Point3d(InsertPage.X + 25 * Scale, InsertPage.Y + (MaxY - 10) * Scale, 0), new Point3d(InsertPage.X + 25 * Scale, MinLinePosY, 0), LayerName, 1);
                    // Together with the line at 25 units, this forms a narrow left strip running
                    // from the top line down to MinLinePosY.
                    InnerAddLine(curSpace, tr, new Point3d(InsertPage.X + 33 * Scale, InsertPage.Y + (MaxY - 10) * Scale, 0), new Point3d(InsertPage.X + 33 * Scale, MinLinePosY, 0), LayerName, 1);

                    //от верхней линии рамки до правого обреза
                    InnerAddLine(curSpace, tr, new Point3d(InsertPage.X + (MaxX - 10) * Scale, InsertPage.Y + (MaxY - 10) * Scale, 0), new Point3d(InsertPage.X + (MaxX - 10) * Scale, MinLinePosY, 0), LayerName, 1);

                    //если не последняя, то нижняя  до правого обреза
                    if (Page < PageList.Count)
                        InnerAddLine(curSpace, tr, new Point3d(InsertPage.X + 25 * Scale, MinLinePosY, 0), new Point3d(InsertPage.X + (MaxX - 10) * Scale, MinLinePosY, 0), LayerName, 1);
                }
            }
            // Holds only the table blocks created while drawing; markers and lines are written
            // straight into the current space.
            return newbrs;
        }





        //отрисовка Ответвлений из УГО-полей
        public static List<ObjectId> DrawSection_Ugo(bool Draw, ref TreeView tree_section, Document doc, Transaction tr, Point3d InsertPoint, SectionRecord Section, double MaxX, double MaxY, double Scale, ObjectId TextStyleID, string Coeff, List<ClassValueList> ValueList, double TextHeight, ref int PageNumber, ref List<PageCounter> PageList, ref List<StructUGOPosition> UGOPositions)
        {
            // Gathers the table blocks created by DrawTreeLine for every top-level node of this
            // section.
            List<ObjectId> newbrs = new List<ObjectId>();

            Database DocDB = doc.Database;
            // The position-marker layer is checked only when drawing, so a layout-only pass leaves
            // the drawing's layers untouched.
            StructLayer UgoLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
            if (Draw)
                BaseUtils.CheckLayer(DocDB, tr, UgoLayer.LayerName, null);

            // Each top-level node is laid out on its own: the shared grid is rebuilt for it,
            // filled, used, and read back before the next node.
            foreach (TreeNode Node in tree_section.Nodes)
            {
                //формируем временную матрицу УГО-полей узла
                Node.Tag = System.Guid.NewGuid().ToString();

                // UgoList is a shared grid of rows. Clearing it here means the grid only ever
                // holds one top-level node's descendants at a time.
                UgoList.Clear();

                // The grid is sized from the subtree. For example, a greatest X of 4 and a
                // greatest Y of 2 give a width of 5 and a height of 3, and the loop allocates 4
                // rows, one spare.
                int GridWidth = (int)GetNodeMaxX(Node) + 1;
                int GridHeight = (int)GetMaxY_Children(Node, null) + 1;
                for (int i = 0; i < GridHeight + 1; i++)
                {
                    StructUGOPosition[] Ugo = new StructUGOPosition[GridWidth];
                    UgoList.Add(Ugo);
                }

                //в матрицу массива УГО вставим текущий. параметры выноски и блоки УГО беругся из своих полей
                TreeNode Node1 = Node;
                double PosX;
                double PosY;
                // Walks nodes in the order Tree_GetNextNode returns them and stops at the next
                // level-0 node, so only this node's descendants are written. The node itself now
                // holds a string Tag, so the type check skips it.
                while (Node1 != null)
                {
                    if (Node1.Tag != null && Node1.Tag is StructUGOPosition)
                    {
                        StructUGOPosition Pos = Node1.Tag as StructUGOPosition;
                        PosX = Pos.X;
                        PosY = Pos.Y;
                        // Each marker is stored in the grid cell given by its X and Y, truncated
                        // to integers.
                        WriteUgo((int)PosX, (int)PosY, Pos);
                    }

                    Node1 = UtilsTreeViewList.Tree_GetNextNode(Node1);
                    //вложенные узлы рисовать не будем
                    if (Node1 != null && Node1.Level == 0)
                        break;
                }


                //вставка товарных позиций рекурсивно
                List<ObjectId> newbrsUgo = new List<ObjectId>();
                // DrawTreeLine returns the highest page reached, so the next top-level node and
                // the next section continue from there.
                PageNumber = DrawTreeLine(Draw, doc, tr, Section, UgoLayer.LayerName, InsertPoint, Node.Nodes, MaxX, MaxY, Scale, TextStyleID, Coeff, ValueList, TextHeight, 0, PageNumber, ref PageList, ref UGOPositions, ref newbrsUgo);
                if (newbrsUgo != null && newbrsUgo.Count > 0)
                    newbrs.AddRange(newbrsUgo);

                //после отрисовки УГО добавим нумератор обрывов
                AddVoidCounter(UGOPositions, PageNumber);

                //Из матрицы массива УГО добавить в Node-узлы параметры выноски, блоки УГО
                Node1 = Node;
                // The second walk copies grid coordinates back into the node tags, because row
                // wrapping changes the grid entries rather than the tags.
                while (Node1 != null)
                {
                    if (Node1.Tag != null && Node1.Tag is StructUGOPosition)
                    {
                        //достанем по хэндлу
                        StructUGOPosition NewUgo = ReadUgo((Node1.Tag as StructUGOPosition).Handle);

                        if (NewUgo != null)
                        {
                            (Node1.Tag as StructUGOPosition).X = NewUgo.X;
                            (Node1.Tag as StructUGOPosition).Y = NewUgo.Y;
                            // Break flags set during wrapping are copied to the marker record
                            // already placed in UGOPositions, where later drawing steps read them.
                            StructUGOPosition pos1 = UGOPositions.Find(delegate (StructUGOPosition Item) { return Item.Handle == (Node1.Tag as StructUGOPosition).Handle; });
                            if (pos1 != null)
                            {
                                pos1.BreakLeft = NewUgo.BreakLeft;
                                pos1.BreakRight = NewUgo.BreakRight;
                                pos1.BreakDown = NewUgo.BreakDown;
                                pos1.BreakUp = NewUgo.BreakUp;
                            }
                        }
                    }

                    Node1 = UtilsTreeViewList.Tree_GetNextNode(Node1);
                    //вложенные узлы рисовать не будем
                    if (Node1 != null && Node1.Level == 0)
                        break;
                }
            }
            // Contains only tables created for new pages; it is empty when nothing overflowed or
            // Draw is false.
            return newbrs;
        }


        //рекурсивно
        static int DrawTreeLine(bool Draw, Document doc, Transaction tr, SectionRecord Section, string PositionLayerName, Point3d InsertPoint, TreeNodeCollection Nodes, double MaxX, double MaxY, double Scale, ObjectId TextStyleID, string Coeff, List<ClassValueList> ValueList, double TextHeight, int Level, int PageNumber, ref List<PageCounter> PageList, ref List<StructUGOPosition> UGOPositions, ref List<ObjectId> newbrs)
        {
            // Returns the highest page number reached by this collection and its descendants. An
            // empty collection or an unavailable block table or space returns the incoming page
            // unchanged.
            int ret = PageNumber;
            if (Nodes.Count <= 0)
                return ret;

            Database DocDB = doc.Database;
            BlockTable bt = (BlockTable)tr.GetObject(DocDB.BlockTableId, OpenMode.ForRead);
            if (bt == null || bt.IsErased)
            {
                return ret;
            }

            //текущая область чертежа
            BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(DocDB.CurrentSpaceId, OpenMode.ForWrite);
            if (curSpace == null || curSpace.IsErased)
            {
                return ret;
            }

            // Coeff scales only the vertical step DeltaY; the string "1" skips parsing and keeps a
            // factor of 1.
            double Coeff_Double = 1;
            if (Coeff != "1")
            {
                Coeff_Double = LineUtils.StringToDouble(Coeff);
            }

            // LeftPositionIndex counts markers placed in the current row since the last wrap.
            // LastBreakPos_Left and LastBreakPos_Right are sibling indexes bounding the row handed
            // to CutLineToRightBorder.
            int LeftPositionIndex = 0;
            int MaxLeftPositionIndex = 0;
            int LastBreakPos_Left = 0;
            int LastBreakPos_Right = 0;

            //горизонталь
            double Left = Globals.LeftMargin * Scale;
            // MaxHeight holds the top margin and MaxWidth the bottom margin; both are used only as
            // vertical allowances in the bottom test.
            double Right = Globals.RightMargin * Scale;
            double MaxHeight = Globals.TopMargin * Scale;
            double MaxWidth = Globals.BottomMargin * Scale;


            // DeltaX and DeltaY give the size of one grid cell in drawing units.
            double DeltaX = Globals.DeltaX * Scale;
            double DeltaY = Globals.DeltaY * Scale * Coeff_Double;
            double HoriPageDelta = Globals.PageOffset * Scale;

            TreeNode TopNode = null;
            TreeNode Node;
            for (int NodeIndex = 0; NodeIndex < Nodes.Count; NodeIndex++)
            {
                Node = Nodes[NodeIndex];

                //необходимо использовать позиционные маркеры, иначе натягивает и линии-связки которых не созхдавал, и обрывы
                if (Node.Tag is StructUGOPosition && (Node.Tag as StructUGOPosition).Handle != null && (Node.Tag as StructUGOPosition).Handle != "")
                {
                    // A marker whose handle is already in UGOPositions is not positioned again,
                    // but its children are still visited below.
                    StructUGOPosition pos = UGOPositions.Find(delegate (StructUGOPosition Item) { return Item.Handle == (Node.Tag as StructUGOPosition).Handle; });
                    if (pos == null)
                    {
                        Point3d InsertPage;
                        if (Globals.ReportDirectionRight)
                        {
                            // InsertPage is where grid cell (0,0) lands on the current page:
                            // DeltaX inside the left margin and one top margin below the page's
                            // top edge.
                            InsertPage = new Point3d(InsertPoint.X + (PageNumber - 1) * MaxX * Scale + (PageNumber - 1) * HoriPageDelta + Left + DeltaX, InsertPoint.Y + MaxY * Scale - MaxHeight, 0);
                        }
                        else
                        {
                            InsertPage = new Point3d(InsertPoint.X + Left + DeltaX, InsertPoint.Y + MaxY * Scale - (PageNumber - 1) * MaxY * Scale - (PageNumber - 1) * HoriPageDelta - MaxHeight, 0);
                        }

                        //найдем в матрице элемент, в котором X,Y уже размещены, получим их координаты
                        StructUGOPosition UgoArea = Node.Tag as StructUGOPosition;
                        // The grid copy holds X/Y after any earlier wraps. If it is missing,
                        // nothing is placed for this node.
                        StructUGOPosition NewUgo = ReadUgo(UgoArea.Handle);
                        if (NewUgo != null)
                        {
                            //если левая линия следующего тапа в таблице стоит у правой границы, то перейдем на новую страницу,
                            //иначе данные будут заняты новым талицей, а генерация связки линконов выполнится без нее
                            TreeNode NextNode = Node.NextNode;
                            if (NextNode != null)
                            {
                                if (Node.Nodes.Count > 0)
                                {
                                    if (NextNode.Tag != null && NextNode.Tag is StructUGOPosition)
                                    {
                                        StructUGOPosition LastUgo = ReadUgo((NextNode.Tag as StructUGOPosition).Handle);
                                        if (LastUgo != null)
                                        {
                                            double NextLeftPosX = Left + DeltaX + LastUgo.X * DeltaX + DeltaX + Right;
                                            if (NextLeftPosX > MaxX * Scale)
                                            {
                                                TopNode = Node;
                                            }
                                        }
                                    }
                                }
                            }

                            double posX = NewUgo.X;
                            // Right-border test: Left + (X+2)*DeltaX + Right. Example: Left=20,
                            // DeltaX=30, Right=10, X=12 gives 20+420+10=450, which is past a
                            // 420-unit page, so the row wraps.
                            double LeftPosX = Left + DeltaX + posX * DeltaX + DeltaX + Right;
                            if (LeftPosX > MaxX * Scale)
                            {
                                int BreakXPos;
                                // For the first marker of a row LeftPositionIndex is 0, so the
                                // break column is 0.
                                if (LeftPositionIndex - 1 < 0)
                                {
                                    BreakXPos = 0;
                                    LeftPositionIndex = 0;
                                }
                                else
                                {
                                    BreakXPos = LeftPositionIndex;
                                }
                                if (BreakXPos > MaxLeftPositionIndex)
                                    MaxLeftPositionIndex = BreakXPos;
                                // The row end advances by the longest row seen so far; siblings
                                // from that index onward are moved into a new grid row.
                                LastBreakPos_Right += MaxLeftPositionIndex;
                                //изменим координаты звеньев под узлом Node
                                //обрыв размещается перед первым звеном в горизонтали
                                //но первое звено может быть в шаблоне занято, поэтому входные звенья, одного узла а разных страницах стоят в разных по X позиций
                                //формируем новый список в текущей горизонатди
                                CutLineToRightBorder(Nodes, LastBreakPos_Left, LastBreakPos_Right);
                                //начало новой строки с левого отступа
                                LastBreakPos_Left = LastBreakPos_Right;
                                // After a wrap, counting starts again for the new row.
                                LeftPositionIndex = 0;
                            }
                            else
                            {
                                // A marker that fits extends the current row by one.
                                LeftPositionIndex = LeftPositionIndex + 1;
                            }


                            double FrameHeight;
                            // Page 1 reserves the big title frame, and later pages the small one.
                            if (PageNumber < 2)
                            {
                                FrameHeight = Globals.FrameHeightBig_New * Scale;
                            }
                            else
                            {
                                FrameHeight = Globals.FrameHeightLittle * Scale;
                            }

                            //вычислим смещение по высоте
                            //смещение по высоте определим по старшему верхнему узлу, размещенному на странице
                            string TopNodeHandle;
                            // TopNodeHandle is the level-0 ancestor's window handle as text. It
                            // tells whether a page began with this same top-level node.
                            TreeNode TopOfTopNode = UtilsTreeViewList.GetTopNode(Node);

                            if (TopOfTopNode != null)
                            {
                                TopNodeHandle = TopOfTopNode.Handle.ToString();
                            }
                            else
                            {
                                TopNodeHandle = "";
                            }

                            double OfssetByTop = 0;
                            PageCounter CurPage = GetPageCounter(ref PageList, PageNumber);
                            // A page's OffsetY is applied only when the page started with this
                            // same top-level node; otherwise rows count from the page top.
                            if (CurPage.TopNodeHandle == TopNodeHandle)
                            {
                                OfssetByTop = CurPage.OffsetY;
                            }
                            double TmpMaxCounterY;

                            // The bottom test adds the rows occupied on this page by other
                            // top-level nodes and by reserved counters. Example: Y=10, counters 0,
                            // DeltaY=15, frame 55, margins 30 gives 150+55+30+10=245, which fits a
                            // 297 page. Y=15 gives 320, which starts a new page.
                            double BottomY = NewUgo.Y + GetMaxCounterY(UGOPositions, PageNumber, TopNodeHandle);
                            BottomY = BottomY * DeltaY + FrameHeight + (MaxHeight + MaxWidth + 10 * Scale) - OfssetByTop * DeltaY;

                            if (BottomY > MaxY * Scale)
                            {
                                // The page advances and becomes the return value, but this marker
                                // is still placed using the coordinates recomputed below.
                                PageNumber = PageNumber + 1;
                                ret = PageNumber;
                                //добавление шаблона и определение node-узлов, как сдвигаемых
                                if (Draw)
                                {
                                    if (Globals.ReportDirectionRight)
                                    {
                                        // Each new page gets its small title table, and its id is
                                        // stored once.
                                        ObjectId newbr = Rep_Select.LittleTable_Draw(new Point3d((PageNumber - 1) * (MaxX + Globals.PageOffset), 0, 0), tr, DocDB, PageNumber, MaxX, MaxY, Scale, TextStyleID, ValueList);
                                        if (!newbrs.Contains(newbr))
                                            newbrs.Add(newbr);                                        
                                    }
                                    else
                                    {
                                        ObjectId newbr = Rep_Select.LittleTable_Draw(new Point3d(0, -(PageNumber - 1) * (MaxY + Globals.PageOffset), 0), tr, DocDB, PageNumber, MaxX, MaxY, Scale, TextStyleID, ValueList);
                                        if (!newbrs.Contains(newbr))
                                            newbrs.Add(newbr);
                                    }
                                }

                                // The page origin is recomputed so the marker lands on the new
                                // page.
                                if (Globals.ReportDirectionRight)
                                {
                                    InsertPage = new Point3d(InsertPoint.X + (PageNumber - 1) * MaxX * Scale + (PageNumber - 1) * HoriPageDelta + Left + DeltaX, InsertPoint.Y + MaxY * Scale - MaxHeight, 0);
                                }
                                else
                                {
                                    InsertPage = new Point3d(InsertPoint.X + Left + DeltaX, InsertPoint.Y + MaxY * Scale - (PageNumber - 1) * MaxY * Scale - (PageNumber - 1) * HoriPageDelta - MaxHeight, 0);
                                }

                                //сдвинем node-узлы с новой страницей
                                CurPage = GetPageCounter(ref PageList, PageNumber);
                                // The first node that overflows onto a page claims it. Its Y
                                // becomes OffsetY, so subtracting it puts this row at the page
                                // top: with Y=15 and no counters, newPosY works out to
                                // InsertPage.Y.
                                CurPage.TopNodeHandle = TopNodeHandle;
                                if (CurPage.OffsetY == 0)
                                    CurPage.OffsetY = NewUgo.Y;
                            }

                            //смещение по высоте определим по старшему верхнему узлу, размещенному на странице
                            
                            
                            OfssetByTop = 0;
                            // Read again because the page may have changed above.
                            CurPage = GetPageCounter(ref PageList, PageNumber);
                            if (CurPage.TopNodeHandle == TopNodeHandle)
                            {
                                OfssetByTop = CurPage.OffsetY;
                            }


                            posX = NewUgo.X;
                            // TmpMaxCounterY is the marker's row on the page before the OffsetY
                            // shift.
                            TmpMaxCounterY = NewUgo.Y + GetMaxCounterY(UGOPositions, PageNumber, TopNodeHandle);

                            double newPosX, newPosY;
                            newPosX = InsertPage.X + posX * DeltaX;
                            // Example: InsertPage.Y=270, TmpMaxCounterY=4, OffsetY 0, DeltaY=15
                            // gives newPosY=210; X moves right by DeltaX per grid column.
                            newPosY = InsertPage.Y - TmpMaxCounterY * DeltaY + OfssetByTop * DeltaY;

                            // The computed position and page are kept on the tag for the later
                            // line, link and break drawing steps.
                            UgoArea.Position = new Point3d(newPosX, newPosY, 0);
                            UgoArea.PageNumber = PageNumber;

                            //отрисуем позиционный маркер в новой позиции
                            Draw_Ugo(Draw, Node, doc, tr, curSpace, bt, Section, newPosX, newPosY, Scale, TextHeight, PositionLayerName, PageNumber, posX, TmpMaxCounterY - OfssetByTop, TopNodeHandle, ref UGOPositions);
                        }
                    }
                }

                //дочернии узлы
                if (Node.Nodes.Count > 0)
                {
                    // Children start on this call's current page; their result only raises the
                    // return value, and this loop's PageNumber is not advanced by it.
                    int TmpPage = DrawTreeLine(Draw, doc, tr, Section, PositionLayerName, InsertPoint, Node.Nodes, MaxX, MaxY, Scale, TextStyleID, Coeff, ValueList, TextHeight, Level, PageNumber, ref PageList, ref UGOPositions, ref newbrs);
                    if (TmpPage > ret)
                        ret = TmpPage;
                }
            }
            return ret;
        }

        //max счетчик для новой выноски 
        public static int GetMaxCounterY(List<StructUGOPosition> UGOPositions, int PageNumber, string TopNodeHandle)
        {
            // Highest truncated Y among entries on the page that belong to other top-level nodes.
            // A page with no such entries gives 0, and a node's own group never pushes itself
            // down.
            int ret = 0;
            foreach (StructUGOPosition OneUgo in UGOPositions)
            {
                if (OneUgo.PageNumber == PageNumber && OneUgo.TopNodeHandle != TopNodeHandle)
                    if ((int)OneUgo.Y > ret)
                        ret = (int)OneUgo.Y;
            }
            return ret;
        }

        //массив смещений для начала узла
        //по номеру страницы найдем хэндл верхнего элемента
        public static PageCounter GetPageCounter(ref List<PageCounter> Pages, int PageNumber)
        {
            // A page counter is created on first request. Its random TopNodeHandle matches no real
            // handle, so no OffsetY applies until a node claims the page.
            PageCounter ret = Pages.Find(delegate (PageCounter Item) { return Item.PageNumber == PageNumber; });
            if (ret == null)
            {
                ret = new PageCounter();
                ret.PageNumber = PageNumber;
                ret.OffsetY = 0;
                ret.TopNodeHandle = System.Guid.NewGuid().ToString();
                Pages.Add(ret);
            }
            return ret;
        }


        //добавить нумератор для обрывов на текущей странице
        public static void AddVoidCounter(List<StructUGOPosition> UGOPositions, int PageNumber)
        {
            //в текущей странице размещается нумератор - сформируем новый хэндл
            string NewHandle = System.Guid.NewGuid().ToString();
            //получим максимальное значение по высоте
            int MaxItem = GetMaxCounterY(UGOPositions, PageNumber, NewHandle);

            //и добавим в конец списка
            StructUGOPosition UgoArea = UGOPositions.Find(Item => Item.Handle == NewHandle);
            // A fresh GUID matches no TopNodeHandle, so the maximum above covers every entry on
            // the page and the Find below always misses, which means a row is always added.
            StructUGOPosition NewUgo = new StructUGOPosition();
            try
            {
                if (UgoArea == null)
                {
                    // The new entry reserves row max+1 (for example, 6 becomes 7). Its empty
                    // TopNodeHandle makes it count for every real top-level node in later
                    // GetMaxCounterY calls.
                    NewUgo.Handle = NewHandle;
                    NewUgo.Position = new Point3d(0, 0, 0);
                    NewUgo.NAME = "";
                    NewUgo.PageNumber = PageNumber;
                    NewUgo.LineName = "";
                    NewUgo.FloorNumber = 0;
                    NewUgo.IsFirst = false;
                    NewUgo.IsLast = false;
                    NewUgo.IsLink = false;
                    NewUgo.Ver_LinkHandle = "";
                    NewUgo.X = 0;
                    NewUgo.Y = MaxItem + 1;
                    NewUgo.TopNodeHandle = "";
                    NewUgo.OffsetY = 0;
                    NewUgo.Acronym = "";
                    NewUgo.PositNumber = 0;
                    NewUgo.DrawHandle = "";
                    UGOPositions.Add(NewUgo);
                }
            }
            finally
            {
                NewUgo = null;
            }
        }


        //перенос звеньев, вышедших за правую границу, с установкой обрывов
        public static void CutLineToRightBorder(TreeNodeCollection Nodes, int StartIndex, int CutIndex)
        {
            //StartIndex - начнем перебор линий
            TreeNode Tmp_First_Node = null;
            // StartIndex is the first sibling of the row being wrapped and CutIndex the first
            // sibling past the right border. An index outside the collection ends the call without
            // changes.
            if (StartIndex < Nodes.Count)
                Tmp_First_Node = Nodes[StartIndex];
            if (Tmp_First_Node == null)
                return;

            //Узлы под-узлы в первую обрывную колонку страницы
            TreeNode Tmp_Cut_Node = null;
            if (CutIndex < Nodes.Count)
                Tmp_Cut_Node = Nodes[CutIndex];
            // Only a marker node can carry the left break, so any other Tag stops the wrap.
            if (Tmp_Cut_Node == null || Tmp_Cut_Node.Tag == null || !(Tmp_Cut_Node.Tag is StructUGOPosition))
                return;


            //возмем предыдущий узел для правого обрыва
            TreeNode PrevNode = Tmp_Cut_Node.PrevNode;
            // When the cut node is a first child, the break partner is its parent, or the
            // grandparent when the parent holds a line position rather than a marker.
            if (PrevNode == null)
            {
                PrevNode = Tmp_Cut_Node.Parent;

                if (PrevNode.Tag != null && PrevNode.Tag is StructLinePosition)
                    PrevNode = PrevNode.Parent;
            }

            // The partner must also be a marker, since the right break is stored on it.
            if (PrevNode == null || PrevNode.Tag == null || !(PrevNode.Tag is StructUGOPosition))
                return;


            //если запись стоит не строго в первой колонке, т.е. уже вылезла формат на новую страницу
            if (Tmp_First_Node.Index <= Tmp_Cut_Node.Index)
            {
                //если установлен обрыв, то генерить его нет смысла, так как уже сгенерен ранее
                if ((Tmp_Cut_Node.Tag as StructUGOPosition).BreakLeft.IsBreak)
                    return;

                //сгенерим правые обрывы в нужных позициях
                if (Tmp_Cut_Node.PrevNode == PrevNode)
                {
                    (PrevNode.Tag as StructUGOPosition).BreakRight.IsBreak = true;
                    (PrevNode.Tag as StructUGOPosition).BreakRight.LineName = (Tmp_Cut_Node.Tag as StructUGOPosition).LineName;
                    (PrevNode.Tag as StructUGOPosition).Hor_LinkHandle = (Tmp_Cut_Node.Tag as StructUGOPosition).Handle;
                    // Break flags and link handles are written both to the tag and to the grid
                    // entry found by handle, because DrawSection_Ugo copies break flags from the
                    // grid.
                    string UGOHandle = (PrevNode.Tag as StructUGOPosition).Handle;
                    StructUGOPosition Item = ReadUgo(UGOHandle);
                    if (Item != null)
                    {
                        Item.BreakRight.IsBreak = true;
                        Item.BreakRight.LineName = (Tmp_Cut_Node.Tag as StructUGOPosition).LineName;
                        Item.Hor_LinkHandle = (Tmp_Cut_Node.Tag as StructUGOPosition).Handle;
                    }
                }

                (Tmp_Cut_Node.Tag as StructUGOPosition).BreakLeft.IsBreak = true;
                (Tmp_Cut_Node.Tag as StructUGOPosition).BreakLeft.LineName = (Tmp_Cut_Node.Tag as StructUGOPosition).LineName;
                (Tmp_Cut_Node.Tag as StructUGOPosition).Hor_LinkHandle = (PrevNode.Tag as StructUGOPosition).Handle;
                // The cut node gets the left break and is linked back to its partner's handle, so
                // the two ends of the break refer to each other.
                string UGBreakHandle = (Tmp_Cut_Node.Tag as StructUGOPosition).Handle;
                StructUGOPosition ItemBreak = ReadUgo(UGBreakHandle);
                if (ItemBreak != null)
                {
                    ItemBreak.BreakLeft.IsBreak = true;
                    ItemBreak.BreakLeft.LineName = (Tmp_Cut_Node.Tag as StructUGOPosition).LineName;
                    ItemBreak.Hor_LinkHandle = (PrevNode.Tag as StructUGOPosition).Handle;
                }


                //находим крайнее верхнее звено в ответвлении под узлом
                int PrevPosIndex = 0;
                if (Tmp_First_Node.Tag is StructUGOPosition)
                {
                    StructUGOPosition Item = ReadUgo((Tmp_First_Node.Tag as StructUGOPosition).Handle);
                    if (Item != null)
                    {
                        // The grid X of the first node in the row; the cut node is shifted back to
                        // this column.
                        PrevPosIndex = (int)Item.X;
                    }
                }

                //позиция узла обрыва
                int PosIndex = 0;
                if (Tmp_Cut_Node.Tag is StructUGOPosition)
                {
                    StructUGOPosition Item = ReadUgo((Tmp_Cut_Node.Tag as StructUGOPosition).Handle);
                    if (Item != null)
                    {
                        PosIndex = (int)Item.X;
                    }
                }

                //определим смещение обрывов в пределах одной строки
                int Offset_Left = Math.Abs(PosIndex - PrevPosIndex);


                //определим максимальный верхний узел-под-узлов
                double MinY = (Tmp_First_Node.Tag as StructUGOPosition).Y;
                // Despite its name, MinY ends as the greatest Y among the row's siblings before
                // the cut.
                TreeNode Node = Tmp_First_Node;
                for (; Node != null; Node = Node.NextNode)
                {
                    if (Node.Index == CutIndex)
                        break;
                    if (Node.Tag != null && Node.Tag is StructUGOPosition)
                        if ((Node.Tag as StructUGOPosition).Y > MinY)
                            MinY = (Node.Tag as StructUGOPosition).Y;
                }

                //в зависимости от наличия узла-под-узлов определим смещения линии
                double MaxY = MinY;
                // The range is widened to the deepest descendant row under those siblings, limited
                // by the cut node's X, so the new row goes below all of their children.
                if (Tmp_Cut_Node != PrevNode)
                {
                    Node = Tmp_First_Node;
                    for (; Node != null; Node = Node.NextNode)
                    {
                        if (Node.Index == CutIndex)
                            break;
                        if (Node.Tag != null && Node.Tag is StructUGOPosition)
                        {
                            double MaxY_Children = GetMaxY_Children(Node, (int)(Tmp_Cut_Node.Tag as StructUGOPosition).X);
                            if (MaxY < MaxY_Children)
                                MaxY = MaxY_Children;
                        }
                    }
                }



                //по завершению добавим строку в таблице
                int TmpPos = -1;
                Node = Tmp_Cut_Node;
                if (Node != null && Node.Tag != null && Node.Tag is StructUGOPosition)
                    TmpPos = (int)(Node.Tag as StructUGOPosition).Y;

                // Example: cut node Y=2, MinY=2, MaxY=4 gives TmpPos=2+1+4-2=5, the first row
                // below the deepest child.
                if (TmpPos != -1)
                {
                    TmpPos = TmpPos + 1;
                    TmpPos = TmpPos + (int)MaxY - (int)MinY;
                    // A row is inserted into the grid, and the grid is reindexed from that row,
                    // before any nodes are moved into it.
                    InsertRow(TmpPos);
                    ReindexUgoList(TmpPos);
                }

                //все элементы, которые в шаблоне находились правее правой контрольной границы нужно перестроить в новой строке
                if (TmpPos > 0)
                {
                    // Every sibling from the cut node to the end of the collection moves into the
                    // new row.
                    for (; Node != null; Node = Node.NextNode)
                    {
                        if (Node.Tag != null && Node.Tag is StructUGOPosition)
                        {
                            string UGOHandle = (Node.Tag as StructUGOPosition).Handle;
                            StructUGOPosition Item = ReadUgo(UGOHandle);
                            if (Item != null)
                            {
                                //удалим из шаблона и добавим в новую строку
                                DeleteUgo(UGOHandle);
                                // The marker keeps its X and takes the new row, then the whole
                                // subtree is shifted left by the distance between the cut column
                                // and the row's first column.
                                Item.Y = TmpPos;
                                WriteUgo((int)Item.X, TmpPos, Item);

                                //сдвинем узел влево на смещение обрывов
                                ShiftNodesLeft(Node, Offset_Left);
                            }
                        }
                    }
                }
            }

        }

        //сдвигает узел и все вложенные узлы в таблице влево на OffsetX
        static void ShiftNodesLeft(TreeNode Node, double OffsetX)
        {
            // Shifts a node's grid X and, recursively, the grid X of all its descendants by the
            // same amount. For example, X=7 with an offset of 6 becomes 1.
            if (Node == null)
                return;

            if (Node.Tag != null && Node.Tag is StructUGOPosition)
            {
                // Only the grid entry found by handle changes; a node without a grid entry is
                // skipped, but its children are still shifted.
                StructUGOPosition UGO = ReadUgo((Node.Tag as StructUGOPosition).Handle);
                if (UGO != null)
                {
                    UGO.X = UGO.X - OffsetX;
                }
            }

            // Recursion covers the full subtree, so children stay aligned relative to their parent
            // after a wrap.
            foreach (TreeNode ChildNode in Node.Nodes)
            {
                ShiftNodesLeft(ChildNode, OffsetX);
            }
        }
    }
}
