/*
 * Draws break markers, link lines and their labels for one section into the drawing's current
 * space, inside the caller's open transaction. Each walk over the section's TreeView maps a node's
 * StructUGOPosition tag to the UGOPositions record with the same Handle, and finds that record's
 * cable in Section.Cabels by LineName. DrawLink records cross-page links by setting BreakDown on
 * the parent record and BreakUp, IsLeader and Ver_LinkText on the linked record.
 * DrawSection_Breaks draws from those fields, so they only show if DrawLink ran first.
 * CreateLeaders then turns each IsLeader record into a break position. Every drawn line is
 * appended to Lines with its page and the section handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using acWinFrms = Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TelroVex
{
    internal static partial class RepStructShema
    {
        /// <summary>
        /// Hands the children of each top-level node to DrawTree_Left_Right at depth 0, so the
        /// top-level nodes themselves are not drawn here.
        /// </summary>
        private static void DrawSection_Left_Right(bool Draw, TreeView tree_section, Document doc, Transaction tr, SectionRecord Section, double Scale, string Coeff, ref List<StructUGOPosition> UGOPositions, ref List<StructLines> Lines)
        {
            foreach (TreeNode n in tree_section.Nodes)
            {
                DrawTree_Left_Right(Draw, n.Nodes, doc, tr, Section, Scale, Coeff, 0, UGOPositions, ref Lines);
            }
        }
        /// <summary>
        /// Draws, for each UGO node, the left break at a cable's start, the right break at its end,
        /// explicit right breaks, and the vertical down and up breaks recorded in the UGO's fields.
        /// With Draw false the loop still walks the whole tree but draws nothing.
        /// </summary>
        public static void DrawSection_Breaks(bool Draw, TreeView tree_section, Document doc, Transaction tr, SectionRecord Section, double Scale, double MaxX, double TextHeight, ObjectId TextStyleID, string Coeff
            , ref List<StructUGOPosition> UGOPositions, ref List<StructLines> Lines)
        {
            Database db = doc.Database;
            // A missing or erased space record aborts the pass with nothing drawn.
            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            if (btr == null || btr.IsErased) return;

            // Only LayerName is used from this, as the layer of the vertical link labels.
            StructLayer MyLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

            double dCoeff = 1.0;

            // Coeff arrives as text, and the literal "1" skips parsing. If it parses to 1.5 with
            // DeltaY 10 and Scale 2, DY is 30, while DX ignores Coeff.
            if (Coeff != "1")
            {
                dCoeff = LineUtils.StringToDouble(Coeff);
            }

            double DX = Globals.DeltaX * Scale;
            double DY = Globals.DeltaY * Scale * dCoeff;

            // Every continue path below advances Node first; without that the loop would revisit
            // the same node forever.
            TreeNode Node = UtilsTreeViewList.Tree_GetFirstNode(tree_section);
            while (Node != null)
            {
                if (!Draw) 
                {
                    Node = UtilsTreeViewList.Tree_GetNextNode(Node); 
                    continue;
                }

                // Only nodes tagged with a StructUGOPosition carry a drawable UGO; other nodes are
                // passed over.
                if (Node.Tag == null || !(Node.Tag is StructUGOPosition))
                {
                    Node = UtilsTreeViewList.Tree_GetNextNode(Node);
                    continue;
                }

				// Position, flags and labels are read from the UGOPositions record with the tag's
				// Handle; only PageNumber comes from the tag itself.
				StructUGOPosition UgoData = UGOPositions.Find(
				delegate (StructUGOPosition Item) {
					return Item.Handle == ((StructUGOPosition)Node.Tag).Handle;
				});
				if (UgoData == null)
                {
                    Node = UtilsTreeViewList.Tree_GetNextNode(Node);
                    continue;
                }

				double X = UgoData.Position.X;
				double Y = UgoData.Position.Y;
				int PageNumber = ((StructUGOPosition)Node.Tag).PageNumber;

				// If this UGO's cable is absent the method returns, ending the pass for all
				// remaining nodes rather than skipping only this one.
				CABEL_BY_LINE CabelData = Section.Cabels.Find(
                    delegate (CABEL_BY_LINE Item) {
                        return Item.LineName == UgoData.LineName;
                    });
				if (CabelData == null)
                {
                    return;
                }
                string Layer = CabelData.Layer;


				// Left break applies only to a UGO that is neither a link nor the lower end of an
				// up break. A non-first UGO qualifies when it is the cable's first listed UGO. A
				// first UGO qualifies when its Y is below 2, its parent node is a line position,
				// and its grandparent is a UGO with a null Handle.
				if (!UgoData.IsLink && !UgoData.BreakUp.IsBreak)
				{
					bool B = false;
					if (!UgoData.IsFirst)
					{
						if (UgoData.Handle == CabelData.UGO_list[0].Handle)
							B = true;
					}
					else
					{
						if (UgoData.Y < 2 && Node.Parent != null && Node.Parent.Tag != null && Node.Parent.Tag is StructLinePosition
							&& Node.Parent.Parent != null && Node.Parent.Parent.Tag != null && Node.Parent.Parent.Tag is StructUGOPosition
								&& ((StructUGOPosition)Node.Parent.Parent.Tag).Handle == null)
						{
							B = true;
						}
					}

					if (B)
					{

						// The break block sits three quarters of DX left of the UGO; with X 100
						// and DX 20 it lands at 85. The connecting line uses the cable's layer and
						// colour ByLayer (256).
						BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(X - DX * 3 / 4, Y, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 180);

						using (Line Ln = new Line(new Point3d(X, Y, 0), new Point3d(X - DX * 3 / 4, Y, 0)))
						{
							Ln.ColorIndex = 256;
							if (Layer != "") Ln.Layer = Layer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							// Lines is later given to Ugo_GetPositionBelow when placing down
							// breaks.
							Lines.Add(new StructLines(Ln, UgoData.PageNumber, Section.Handle));
						}

						// The label sits 2*Scale left of the block, right-aligned so it grows away
						// from it; an empty result draws no label.
						string Text = GetPreviousFloor(UgoData.Handle, UgoData.LineName);
						if (Text != "")
						{
							BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(X - 3 * DX / 4 - 2 * Scale, Y, 0), Text, TextStyleID, AttachmentPoint.MiddleRight, DX / 2, 5, 0, Scale, "0");
						}
						// Marks this UGO for CreateLeaders, which adds a break position for it.
						UgoData.IsLeader = true;
					}
				}


				if (!UgoData.IsLink)
				{
					// This UGO is the cable's last listed UGO, and that entry is not marked
					// IsLast. The Count > 0 test keeps the last-index lookup off an empty list.
					if (CabelData.UGO_list.Count > 0 && UgoData.Handle == CabelData.UGO_list[CabelData.UGO_list.Count - 1].Handle
						&& CabelData.UGO_list[CabelData.UGO_list.Count - 1].IsLast == false)
					{

						// A negative Index means the UGO's own line name is not in its Lines.
						// DrawLink adds linked child line names there, so a match means the
						// continuation was drawn as link rows.
						int Index = UgoData.Lines.IndexOf(UgoData.LineName);
						if (Index < 0)
						{
							// A cable with a single listed UGO gets no right break here.
							if (CabelData.UGO_list.Count > 1)
							{
								string NextFloor = GetNextFloor(UgoData.Handle, UgoData.LineName);

								BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(X + DX * 3 / 4, Y, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 180);

								using (Line Ln = new Line(new Point3d(X, Y, 0), new Point3d(X + DX * 3 / 4, Y, 0)))
								{
									Ln.ColorIndex = 256;
									if (Layer != "") Ln.Layer = Layer;
									btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
									Lines.Add(new StructLines(Ln, UgoData.PageNumber, Section.Handle));
								}

								if (NextFloor != "")
								{
									BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(X + DX * 3 / 4 + 2 * Scale, Y, 0), NextFloor, TextStyleID, AttachmentPoint.MiddleLeft, DX * 3 / 4, 5, 0, Scale, "0");
								}
							}
						}
						else
						{
							// Each link child row gets the next-floor text for its own line,
							// 2*Scale past three quarters of DX right of the child.
							foreach (TreeNode ChildNode in Node.Nodes)
							{
								if (ChildNode.Tag == null || !(ChildNode.Tag is StructUGOPosition)) continue;
								StructUGOPosition ChildData = ChildNode.Tag as StructUGOPosition;
								if (ChildData is null || !ChildData.IsLink) continue;


								string NextFloor2 = GetNextFloor(UgoData.Handle, ChildData.LineName);


								BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(ChildData.Position.X + DX * 3 / 4 + 2 * Scale, ChildData.Position.Y, 0), NextFloor2, TextStyleID, AttachmentPoint.MiddleLeft, DX / 2, 5, 0, Scale, "0");
							}
						}
					}



					// Breaks flagged without text draw nothing here.
					if (UgoData.BreakRight.IsBreak)
					{
						if (UgoData.BreakRight.Text != "" && UgoData.BreakRight.Text != null)
						{
							BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(X + DX * 3 / 4, Y, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 180);

							using (Line Ln = new Line(new Point3d(X, Y, 0), new Point3d(X + DX * 3 / 4, Y, 0)))
							{
								Ln.ColorIndex = 256;
								if (Layer != "") Ln.Layer = Layer;
								btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
								Lines.Add(new StructLines(Ln, UgoData.PageNumber, Section.Handle));
							}

							BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(X + DX * 3 / 4 + 2 * Scale, Y, 0), UgoData.BreakRight.Text, TextStyleID, AttachmentPoint.MiddleLeft, DX * 3 / 4, 5, 0, Scale, "0");
						}
					}


					if (UgoData.BreakDown.IsBreak)
					{
						// Looked up by the node's own handle, so this is the record for this same
						// UGO.
						StructUGOPosition NextUgoData = UGOPositions.Find(
						delegate (StructUGOPosition Item) {
							return Item.Handle == ((StructUGOPosition)Node.Tag).Handle;
						});
						if (NextUgoData == null)
						{
							Node = UtilsTreeViewList.Tree_GetNextNode(Node);
							continue;
						}

						// When the right break already carries the same line, the down break is
						// dropped. The node is finished here, which also skips the up-break step
						// below.
						bool NextUgo_Brek = UgoData.BreakRight.IsBreak && UgoData.BreakRight.LineName == UgoData.BreakDown.LineName && !UgoData.IsLink;
						if (NextUgo_Brek)
						{
							Node = UtilsTreeViewList.Tree_GetNextNode(Node); 
							continue;
						}

						// The down line takes the layer of the cable named by BreakDown, or "0"
						// when that cable is not in the section.
						string NextLayer = "0";
						CABEL_BY_LINE NextCabelData = Section.Cabels.Find(
						delegate (CABEL_BY_LINE Item) {
							return Item.LineName == UgoData.BreakDown.LineName;
						});
						if (NextCabelData != null)
						{
							NextLayer = NextCabelData.Layer;
						}

						// The stub starts from the Y that Ugo_GetPositionBelow returns from the
						// recorded Lines, not from the UGO's own Y.
						double Y2 = Ugo_GetPositionBelow(NextUgoData.Position.X, NextUgoData.Position.Y, NextUgoData.PageNumber, ref Lines);

						// The stub length is DeltaY/2*Scale without Coeff. With Y2 50, DeltaY 10
						// and Scale 1 it runs to 45, where the quarter-turned block goes; the
						// label is at 42 and the leader is anchored at 47.5.
						using (Line Ln = new Line(new Point3d(NextUgoData.Position.X, Y2, 0), new Point3d(NextUgoData.Position.X, Y2 - Globals.DeltaY / 2 * Scale, 0)))
						{
							Ln.ColorIndex = 256;
							if (NextLayer != "") Ln.Layer = NextLayer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							Lines.Add(new StructLines(Ln, NextUgoData.PageNumber, Section.Handle));
						}

						BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(NextUgoData.Position.X, Y2 - Globals.DeltaY / 2 * Scale, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 2);
						BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(NextUgoData.Position.X, Y2 - (Globals.DeltaY / 2 + 3) * Scale, 0), UgoData.Ver_LinkText, TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, 0, Scale, MyLayer.LayerName);


						InsertLeaderAtPoint(btr, tr, new Point3d(NextUgoData.Position.X, Y2 - Globals.DeltaY / 4 * Scale, 0), 5, -1, Scale, TextHeight, UgoData.BreakDown.LineName, true, true, false);

					}
				}



				// Up breaks are drawn only for nodes at tree level 2 or deeper.
				if (UgoData.BreakUp.IsBreak && Node.Level > 1)
                {
					StructUGOPosition NextUgoData = UGOPositions.Find(
					delegate (StructUGOPosition Item) {
						return Item.Handle == UgoData.Handle ;
                    });
                    if (NextUgoData == null)
                    {
                        Node = UtilsTreeViewList.Tree_GetNextNode(Node);
                        continue;
                    }

					// For a link, only the quarter-turned block at DeltaY/2*Scale above the UGO
					// and its label 3*Scale higher are placed here.
					if (UgoData.IsLink)
					{
						double PgX;
						if (Globals.ReportDirectionRight)
							PgX = NextUgoData.Position.X + MaxX * Scale + Globals.PageOffset * Scale;
						else PgX = NextUgoData.Position.X;

						BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(NextUgoData.Position.X, UgoData.Position.Y + Globals.DeltaY / 2 * Scale, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 2);
						BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(NextUgoData.Position.X, UgoData.Position.Y + (Globals.DeltaY / 2 + 3) * Scale, 0), UgoData.Ver_LinkText, TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, 0, Scale, MyLayer.LayerName);
					}
					else //здесь начало обрыва
					{
						// Draws an L-shaped connection: a vertical leg DX left of the UGO rises
						// DY/2 to a quarter-turned block labelled 4*Scale higher, and a horizontal
						// leg on the UGO's own cable layer returns to the UGO. With X 100, Y 50,
						// DX 20, DY 10 and Scale 1, the leg runs from 80,50 to 80,55 and the text
						// sits at 80,59.
						string NextLayer = "0";
						CABEL_BY_LINE NextCabelData = Section.Cabels.Find(
                        delegate (CABEL_BY_LINE Item) {
                            return Item.LineName == UgoData.BreakUp.LineName;
                        });
                        if (NextCabelData != null)
						{
							NextLayer = NextCabelData.Layer;
						}

						using (Line Ln = new Line(new Point3d(NextUgoData.Position.X - DX, NextUgoData.Position.Y + DY / 2, 0), new Point3d(NextUgoData.Position.X - DX, NextUgoData.Position.Y, 0)))
						{
							Ln.ColorIndex = 256;
							if (NextLayer != "") Ln.Layer = NextLayer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							Lines.Add(new StructLines(Ln, NextUgoData.PageNumber, Section.Handle));
						}

						BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(NextUgoData.Position.X - DX, NextUgoData.Position.Y + DY / 2, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 2);
						BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(NextUgoData.Position.X - DX, NextUgoData.Position.Y + DY / 2 + 4 * Scale, 0), UgoData.Ver_LinkText, TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, 0, Scale, MyLayer.LayerName);
						

						using (Line Ln = new Line(new Point3d(NextUgoData.Position.X - DX, NextUgoData.Position.Y, 0), new Point3d(NextUgoData.Position.X, NextUgoData.Position.Y, 0)))
						{
							Ln.ColorIndex = 256;
							if (Layer != "") Ln.Layer = Layer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							Lines.Add(new StructLines(Ln, NextUgoData.PageNumber, Section.Handle));
						}
					}
                }

                Node = UtilsTreeViewList.Tree_GetNextNode(Node);
            }
        }

        /// <summary>
        /// Second walk that turns each level-2-or-deeper UGO flagged IsLeader into a break
        /// position, so it must run after the steps that set the flag. As in DrawSection_Breaks, a
        /// UGO whose cable is missing ends the walk.
        /// </summary>
        public static void CreateLeaders(bool Draw, TreeView tree_section, Document doc, Transaction tr, SectionRecord Section, double Scale, string Coeff,
			ref List<StructUGOPosition> UGOPositions, ref List<StructLinePosition> BreakPositions)
        {
			Database db = doc.Database;
			BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
			if (btr == null || btr.IsErased) return;

			StructLayer MyLayer = XmlUtils.GetLayerFromXML(Globals.Const_PositName);

			double dCoeff = 1.0;

			if (Coeff != "1")
			{
				dCoeff = LineUtils.StringToDouble(Coeff);
			}

			double DX = Globals.DeltaX * Scale;
			double DY = Globals.DeltaY * Scale * dCoeff;


			TreeNode Node = UtilsTreeViewList.Tree_GetFirstNode(tree_section);
            while (Node != null)
            {
                if (Draw == false) 
				{
					Node = UtilsTreeViewList.Tree_GetNextNode(Node); 
					continue;
				}

				if (Node.Tag == null || !(Node.Tag is StructUGOPosition) || Node.Level < 2)
				{
					Node = UtilsTreeViewList.Tree_GetNextNode(Node);
					continue;
				}

				StructUGOPosition UgoData = UGOPositions.Find(
				delegate (StructUGOPosition Item) {
					return Item.Handle == ((StructUGOPosition)Node.Tag).Handle;
				});
				if (UgoData == null)
				{
					Node = UtilsTreeViewList.Tree_GetNextNode(Node);
					continue;
				}

				CABEL_BY_LINE CabelData = Section.Cabels.Find(
				delegate (CABEL_BY_LINE Item) {
					return Item.LineName == UgoData.LineName;
				});
				if (CabelData == null)
				{
					return;
				}
				string Layer = CabelData.Layer;

				double X = UgoData.Position.X;
				double Y = UgoData.Position.Y;


				if (UgoData.IsLeader)
				{
					// The break segment runs from DX left of the UGO to the UGO at its Y, with
					// empty texts. It is filed under the section's house and floor and the UGO's
					// page.
					CreateBreakPosition(Draw, Section.HouseName, CabelData.LineName, UgoData.PageNumber, Section.FloorNumber, X - DX, Y, X, Y, "", "", DX, ref BreakPositions);
				}

				Node = UtilsTreeViewList.Tree_GetNextNode(Node);
			}
		}

		/// <summary>
		/// Draws the link rows hanging off one parent UGO. For each link child whose line name is
		/// not yet in the parent's Lines, it either stacks a row below the parent on the same page,
		/// or draws an entry on the child's page and records the break pair. The parent's Lines
		/// count sets row depth, so child order and earlier entries decide where rows land.
		/// </summary>
		public static void DrawLink(Document doc, Transaction tr, BlockTableRecord btr, SectionRecord Section, double MaxX, double Scale, string Coeff, double TextHeight, ObjectId TextStyleID, string PositionLayer,
			TreeNode ParentNode, List<StructUGOPosition> UGOPositions, ref List<StructLines> Lines)
		{
			if (ParentNode == null || ParentNode.Tag == null || !(ParentNode.Tag is StructUGOPosition)) return;

			StructUGOPosition UgoData = UGOPositions.Find(
			delegate (StructUGOPosition Item) {
				return Item.Handle == ((StructUGOPosition)ParentNode.Tag).Handle;
			});
			if (UgoData == null) return;

			int PageNumber = ((StructUGOPosition)ParentNode.Tag).PageNumber;

			double dCoeff = 1.0;

			if (Coeff != "1")
			{
				dCoeff = LineUtils.StringToDouble(Coeff);
			}

			// StepY and BreakLen stay unscaled and are multiplied by Scale at each use.
			double StepY = Globals.DeltaY * dCoeff;
			double BreakLen = Globals.DeltaX * 3 / 4;
			int LinkCount = 0;

			foreach (TreeNode Child in ParentNode.Nodes)
			{
				if (Child.Tag == null || !(Child.Tag is StructUGOPosition)) continue;
				StructUGOPosition ChildData = Child.Tag as StructUGOPosition;
				if (!ChildData.IsLink) continue;

				string NextLayer = "0";
				CABEL_BY_LINE NextCabelData = Section.Cabels.Find(
				delegate (CABEL_BY_LINE Item) {
					return Item.LineName == ChildData.LineName;
				});
				if (NextCabelData != null)
				{
					NextLayer = NextCabelData.Layer;
				}

				// In right-running reports, cross-page children are shifted one page width (MaxX)
				// plus the page gap to the right. Same-page children and left-running reports use
				// the parent's X.
				double LinkX;
				if (UgoData.PageNumber == ChildData.PageNumber)
					LinkX = UgoData.Position.X;
				else if (Globals.ReportDirectionRight)
					LinkX = UgoData.Position.X + MaxX * Scale + Globals.PageOffset * Scale;
				else LinkX = UgoData.Position.X;

				// A line name already listed for the parent is drawn only once. Adding it also
				// lets DrawSection_Breaks find it through Lines.IndexOf.
				if (UgoData.Lines.IndexOf(ChildData.LineName) >= 0) continue;

				UgoData.Lines.Add(ChildData.LineName);
				int LineCount = UgoData.Lines.Count;

				if (UgoData.PageNumber == ChildData.PageNumber)
				{
					// Rows stack downward. With Y 100, StepY 10 and Scale 1, the first new line
					// (count 1) drops from 100 to 90, then a horizontal stub follows; the second
					// drops from 90 to 80. Entries already in Lines push the first row lower.
					double LinkY = UgoData.Position.Y - StepY * LineCount * Scale;

					using (Line Ln = new Line(new Point3d(UgoData.Position.X, UgoData.Position.Y - StepY * (LineCount - 1) * Scale, 0), new Point3d(UgoData.Position.X, LinkY, 0)))
					{
						Ln.ColorIndex = 256;
						if (NextLayer != "") Ln.Layer = NextLayer;
						btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
						Lines.Add(new StructLines(Ln, UgoData.PageNumber, Section.Handle));
					}

					using (Line Ln = new Line(new Point3d(UgoData.Position.X, LinkY, 0), new Point3d(UgoData.Position.X + BreakLen * Scale, LinkY, 0)))
					{
						Ln.ColorIndex = 256;
						if (NextLayer != "") Ln.Layer = NextLayer;
						btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
						Lines.Add(new StructLines(Ln, UgoData.PageNumber, Section.Handle));
					}

					// An unrotated break block marks the stub end, a leader sits at half DeltaX
					// along the stub, and the child's NAME, if any, goes 2*Scale past the block.
					BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(UgoData.Position.X + BreakLen * Scale, LinkY, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, 0);
					InsertLeaderAtPoint(btr, tr, new Point3d(UgoData.Position.X + Globals.DeltaX / 2 * Scale, LinkY, 0), 0, 10, Scale, TextHeight, ChildData.LineName, true, true, true);

					if (ChildData.NAME != "")
					{
						BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(UgoData.Position.X + (BreakLen + 2) * Scale, LinkY, 0), ChildData.NAME, TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Scale, PositionLayer);
					}
				}
				else
				{
					// LinkCount counts only cross-page children, so the first gets a labelled
					// half-step stub and later ones a full-step connector.
					LinkCount++;

					// Records the parent's down break and the child record's up break, each with a
					// page label naming the other side's page. Once the parent has a down break,
					// later cross-page links leave these fields unchanged.
					if (!UgoData.BreakDown.IsBreak)
					{
						UgoData.BreakDown.IsBreak = true;
						UgoData.BreakDown.LineName = ChildData.LineName;
						UgoData.Ver_LinkText = "на лист " + ChildData.PageNumber.ToString();
						UgoData.Ver_LinkHandle = ChildData.Handle;

						StructUGOPosition LinkData = UGOPositions.Find(
						delegate (StructUGOPosition Item) {
							return Item.Handle == ChildData.Handle;
						});
						if (LinkData != null)
						{
							LinkData.BreakUp.IsBreak = true;
							LinkData.BreakUp.LineName = ChildData.LineName;
							LinkData.Ver_LinkText = "на лист " + PageNumber.ToString();
							LinkData.Ver_LinkHandle = ((StructUGOPosition)ParentNode.Tag).Handle;
							LinkData.IsLeader = true;
						}
					}

					if (LinkCount == 1)
					{
						// Draws a vertical stub DeltaY/2*Scale above the child row at LinkX,
						// topped by a quarter-turned block and a label naming the parent's page;
						// these lines are filed under the child's page.
						using (Line Ln = new Line(new Point3d(LinkX, ChildData.Position.Y, 0), new Point3d(LinkX, ChildData.Position.Y + Globals.DeltaY / 2 * Scale, 0)))
						{
							Ln.ColorIndex = 256;
							if (NextLayer != "") Ln.Layer = NextLayer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							Lines.Add(new StructLines(Ln, ChildData.PageNumber, Section.Handle));
						}

						BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(LinkX, ChildData.Position.Y + Globals.DeltaY / 2 * Scale, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 2);
						BaseUtils.InsertTextAtPoint2(btr, tr, new Point3d(LinkX, ChildData.Position.Y + (Globals.DeltaY / 2 + 3) * Scale, 0), "на лист " + PageNumber.ToString(), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, 0, Scale, PositionLayer);
					}
					else
					{
						// Later cross-page rows get a plain connector one StepY*Scale upward
						// instead of a labelled break.
						using (Line Ln = new Line(new Point3d(LinkX, ChildData.Position.Y, 0), new Point3d(LinkX, ChildData.Position.Y + StepY * Scale, 0)))
						{
							Ln.ColorIndex = 256;
							if (NextLayer != "") Ln.Layer = NextLayer;
							btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
							Lines.Add(new StructLines(Ln, ChildData.PageNumber, Section.Handle));
						}
					}

					// Every cross-page row ends in a horizontal stub of BreakLen with a break
					// block and a leader naming the line.
					using (Line Ln = new Line(new Point3d(LinkX, ChildData.Position.Y, 0), new Point3d(LinkX + BreakLen * Scale, ChildData.Position.Y, 0)))
					{
						Ln.ColorIndex = 256;
						if (NextLayer != "") Ln.Layer = NextLayer;
						btr.AppendEntity(Ln); tr.AddNewlyCreatedDBObject(Ln, true);
						Lines.Add(new StructLines(Ln, ChildData.PageNumber, Section.Handle));
					}

					BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(LinkX + BreakLen * Scale, ChildData.Position.Y, 0), Globals.BreakBlockName, Globals.BreakBlockPath, Globals.BreakBlockHash, Globals.Const_Breaks, Scale, Math.PI / 180);
					InsertLeaderAtPoint(btr, tr, new Point3d(LinkX + Globals.DeltaX * Scale / 2, ChildData.Position.Y, 0), 0, 10, Scale, TextHeight, ChildData.LineName, true, true, true);
				}
			}
		}
	}
}
