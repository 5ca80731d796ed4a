/*
 * Lets the user draw a rectangular container, unit or cabinet outline in the current drawing and
 * label it, and fills and handles the device info grid of this form. AddContainer works inside the
 * caller's transaction. It prompts for a first point, then drags a RectangleJigger to size the
 * rectangle. It adds a closed polyline and an MText caption to the given block table record. It
 * records the container in Globals.ContainerList and stores an XML description of it as the
 * polyline's XData. AddInfoRow fills Info_data with plain or link rows, and Info_data_CellClick
 * opens a link row's tag through the shell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;


namespace TelroVex
{
    public partial class InsertBLocks: Form
    {
        /// <summary>
        ///вставка контейнера в модель
        /// </summary>
        private bool AddContainer(Document doc, Transaction tr, BlockTableRecord btr, string sPositName, string Type, string OwnerHandle, string Layer, double Scale, ObjectId TextStyleID)
        {
            // Only the exception path sets this false; a cancelled prompt returns false directly.
            bool bRes = true;
            string strAnswer;

            Autodesk.AutoCAD.DatabaseServices.Database pDB = doc.Database;
            string strPathID = BaseUtils.GetDwgID(doc.Name);

            string strItem = "";
            // The acronym and position number come from the form's property set and are blank when
            // that property is absent.
            CustomProperty cp = myProperties.GetPropertyByID("acronym");
            if (cp != null)
                strItem = cp.Value.ToString();

            string strNumPosition = "";
            cp = myProperties.GetPropertyByID("position_number");
            if (cp != null)
                strNumPosition = cp.Value.ToString();

            // Any Type other than "unit" or "cabinet" gets the container caption prefix.
            if (Type == "unit")
                strAnswer = "Узел";
            else if (Type == "cabinet")
                strAnswer = "Шкаф сборный";
            else
                strAnswer = "Контейнер";

            try
            {
                PromptPointOptions opts = new PromptPointOptions("\nПервая точка:");
                PromptPointResult pPtRes = doc.Editor.GetPoint(opts);
                // Cancelling either the point prompt or the drag ends the command before anything
                // is added to the drawing.
                if (pPtRes.Status != PromptStatus.OK)
                    return false;

                RectangleJigger jigger = new RectangleJigger(pPtRes.Value);
                PromptResult dragRes = doc.Editor.Drag(jigger);
                if (dragRes.Status != PromptStatus.OK)
                    return false;

                Polyline polyline = new Polyline();
                polyline.SetDatabaseDefaults();

                // Every vertex gets the drawing's default polyline width at both ends and no
                // bulge, so the outline has straight edges.
                for (int i = 0; i < jigger.Corners.Count; i++)
                {
                    Point3d pt = jigger.Corners[i];
                    Point2d pt2d = new Point2d(pt.X, pt.Y);
                    polyline.AddVertexAt(i, pt2d, 0, pDB.Plinewid, pDB.Plinewid);
                }

                polyline.Closed = true;
                // The jigger's corners are in UCS coordinates, so the finished outline is moved
                // into world coordinates.
                polyline.TransformBy(jigger.UCS);

                // The layer is assigned only when CheckLayer accepts it; otherwise the database
                // default layer set above stays. Colour 256 is ByLayer.
                if (BaseUtils.CheckLayer(pDB, tr, Layer))
                    polyline.Layer = Layer;
                polyline.ColorIndex = 256;

                // The handle read into the XML below exists only once the polyline has been added
                // to the database, so this must come first.
                btr.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);

                //выводим xData

                XmlDocument doc_xml = new XmlDocument();
                XmlElement nodeRoot = doc_xml.CreateElement("Container");
                doc_xml.AppendChild(nodeRoot);

                XmlAttribute xa2 = doc_xml.CreateAttribute("dwgId");
                xa2.Value = doc.Name.GetHashCode().ToString();
                nodeRoot.Attributes.Append(xa2);

                XmlAttribute xa = doc_xml.CreateAttribute("handle");
                xa.Value = polyline.ObjectId.Handle.Value.ToString();
                nodeRoot.Attributes.Append(xa);

                XmlElement nodeItem = doc_xml.CreateElement("acronym");
                nodeItem.InnerText = strItem;
                nodeRoot.AppendChild(nodeItem);

                XmlElement nodeName = doc_xml.CreateElement("name");
                nodeName.InnerText = sPositName;
                nodeRoot.AppendChild(nodeName);

                XmlElement nodeNumb = doc_xml.CreateElement("numb");
                nodeNumb.InnerText = strNumPosition;
                nodeRoot.AppendChild(nodeNumb);

                XmlElement nodeType = doc_xml.CreateElement("type");
                nodeType.InnerText = Type;
                nodeRoot.AppendChild(nodeType);

                XmlElement nodeOwner = doc_xml.CreateElement("owner");
                nodeOwner.InnerText = OwnerHandle;
                nodeRoot.AppendChild(nodeOwner);

                RegAppTable rat = (RegAppTable)tr.GetObject(pDB.RegAppTableId, OpenMode.ForRead);
                // An application name must be registered in the RegAppTable before XData can be
                // attached under it. It is added only once per drawing.
                if (!rat.Has(Globals.KeyContainer))
                {
                    rat.UpgradeOpen();
                    using (RegAppTableRecord ratr = new RegAppTableRecord())
                    {
                        ratr.Name = Globals.KeyContainer;

                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }

                StructRectangle rect = UtilsGraphic.GetLimitsOfRectangle(polyline);

                double min_x, top_y;
                // These two tests pick the rectangle's top-left corner in UCS whichever way it was
                // dragged. For example, corners (10,5) and (4,12) with Scale 1 give min_x 4 and
                // top_y 12, so the caption sits at (4,14) before the transform.
                if (jigger.Corner1.X < jigger.Corner2.X)
                    min_x = jigger.Corner1.X;
                else
                    min_x = jigger.Corner2.X;

                if (jigger.Corner1.Y > jigger.Corner2.Y)
                    top_y = jigger.Corner1.Y;
                else
                    top_y = jigger.Corner2.Y;

                Point3d pt_text = new Point3d(min_x, top_y + 2 * Scale, 0).TransformBy(jigger.UCS);

                //Текст
                string strHandelCaption = "";

                //получаем высоту текста
                XmlNode nodeText = Globals.xmlSettings.SelectSingleNode("//text");
                // The configured text height is multiplied by Scale below, so captions grow with
                // the drawing scale.
                double heightText = double.Parse(nodeText.SelectSingleNode("//text_height").InnerText);


                using (MText mText = new MText())
                {
                    mText.SetDatabaseDefaults();
                    mText.Location = pt_text;
                    mText.Contents = strAnswer + " " + sPositName;
                    mText.ColorIndex = 0;
                    mText.Rotation = 0;
                    mText.Attachment = AttachmentPoint.MiddleCenter;
                    mText.TextHeight = heightText * Scale;
                    mText.ColorIndex = 256;

                    if (BaseUtils.CheckLayer(pDB, tr, Layer))
                        mText.Layer = Layer;
                    if (TextStyleID != ObjectId.Null)
                        mText.TextStyleId = TextStyleID;

                    btr.AppendEntity(mText);
                    tr.AddNewlyCreatedDBObject(mText, true);

                    // The caption's handle is read after it is added to the database. It goes into
                    // both the XML and the ContainerRecord, which links the outline to its label.
                    strHandelCaption = mText.ObjectId.Handle.Value.ToString();

                    XmlElement nodeCaption = doc_xml.CreateElement("caption");
                    nodeCaption.InnerText = strHandelCaption;
                    nodeRoot.AppendChild(nodeCaption);
                }

                // The record keeps the outline's bounds from GetLimitsOfRectangle as two corner
                // points, Left/Top and Right/Bottom.
                ContainerRecord cr = new ContainerRecord(strPathID.GetHashCode().ToString(), polyline.Id.Handle.Value.ToString(),
                    polyline.Id, sPositName, strItem, strNumPosition, Type, OwnerHandle, strHandelCaption,
                    new Point3d(rect.Left, rect.Top, 0), new Point3d(rect.Right, rect.Bottom, 0)
                    );
                Globals.ContainerList.Add(cr);

                // strAnswer is reused here to hold the finished XML, which by now includes the
                // caption node.
                strAnswer = nodeRoot.OuterXml;

                //используем XData для возможности фильтрации запросов к объектам.
                polyline.XData = new ResultBuffer(
                    new TypedValue(1001, Globals.KeyContainer),
                    new TypedValue(1000, strAnswer)
                    );
            }
            catch (System.Exception ex)
            {
                // Any failure is reported on the active document's command line instead of being
                // thrown. The caller learns of it only through the false result.
                bRes = false;
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString() + "\n");
            }
            return bRes;
        }

        private void ListViewDevices_Enter(object sender, System.EventArgs e)
        {
            // Each of these focus and tab handlers refreshes the info panel the same way. They
            // pass null sender and args, so DeviceList_SelectionChanged must not rely on them.
            DeviceList_SelectionChanged(null, null);
        }

        private void ListFavoriteDevices_Enter(object sender, System.EventArgs e)
        {
            DeviceList_SelectionChanged(null, null);
        }

        private void ListViewLastUsed_Enter(object sender, System.EventArgs e)
        {
            DeviceList_SelectionChanged(null, null);
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            DeviceList_SelectionChanged(null, null);
        }

        public void AddInfoRow(string name, string value = "", string tag = "", string tag_name = "")
        {
            // An empty tag makes a plain text row; a non-empty tag makes a link row.
            if (tag == "")
            {
                DataGridViewCell cell1 = new DataGridViewTextBoxCell();
                cell1.Value = name;
                DataGridViewCell cell2 = new DataGridViewTextBoxCell();
                cell2.Value = value;

                // A row with an empty value is styled as a section heading, with a dark background
                // and a bold name.
                if (value == "")
                {
                    cell1.Style.BackColor = System.Drawing.SystemColors.ControlDark;
                    cell1.Style.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Bold);
                    cell2.Style.BackColor = System.Drawing.SystemColors.ControlDark;
                }

                DataGridViewRow row = new DataGridViewRow();
                row.Cells.AddRange(cell1, cell2);
                this.Info_data.Rows.Add(row);
            }
            else
            {
                DataGridViewCell cell1 = new DataGridViewTextBoxCell();
                cell1.Value = name;
                // In a link row the tag is the target and tag_name is the visible text, so the
                // value argument is not shown.
                DataGridViewCell cell2 = new DataGridViewLinkCell();
                cell2.Tag = tag;
                cell2.Value = tag_name;
                DataGridViewRow row = new DataGridViewRow();
                row.Cells.AddRange(cell1, cell2);
                this.Info_data.Rows.Add(row);
            }
        }

        private void Info_data_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            object objTag = null;
            try
            {
                // The tag comes from the clicked row (Mono raises the click before it selects that
                // row); a click outside the rows throws and is ignored.
                objTag = Info_data.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
            }
            catch { return; }
            // Plain text rows have no tag, so clicking them does nothing.
            if (objTag == null) return;

            string uri = objTag.ToString();

            if (uri != null)
            {
                // The shell (xdg-open under Mono) opens whatever the tag holds, a web link or a file
                // path, with its associated program.
                Process proc = new Process();

                // Globals.ShellStartInfo builds the start settings from the tag text; the process
                // is started without waiting for it.
                proc.StartInfo = Globals.ShellStartInfo(uri);

                proc.Start();
            }
        }

    }
}
