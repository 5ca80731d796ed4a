/*
 * Collects a house name, a floor number and a floor height, and rechecks them on every edit so the
 * create button stays off while the pair is already in Globals.SectionList or the height is not a
 * positive number. Shown fills the sorted list from that shared list. BtnCreate_Click reads the
 * values, closes the form, and then asks for the rectangle in the active drawing. It writes the
 * polyline, its caption, the app name, the XData and the Xrecord in one transaction, and records
 * the new floor in Globals.SectionList before committing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    /// <summary>
    /// Floors (sections) of the structure schema (command tordezo-floor). A floor is a
    /// rectangle in the plan with the KeyFloor XData &lt;floor&gt; holding the house name, the floor
    /// number, its height and the handle of its caption, the text "house, этаж N" placed above
    /// the rectangle's top-left corner; it is listed in Globals.SectionList. The list shows the
    /// floors already there, and a house and floor number can be used once.
    /// </summary>
    public partial class FrmFloorCreate : Form
    {
        public FrmFloorCreate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A name already in the list is skipped, so several records with the same house and floor
        /// show once. The house name is taken from the first record only while the box is still
        /// empty. The closing CheckButtons call covers an empty list, where no TextChanged fires.
        /// </summary>
        private void FrmFloorCreate_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            listFloors.BeginUpdate();
            try
            {
                foreach (SectionRecord section in Globals.SectionList)
                {
                    string name = RepStructShema.GetSectionName(section.HouseName, section.FloorNumber);
                    if (listFloors.Items.IndexOf(name) < 0)
                        listFloors.Items.Add(name);
                    if (edtHouseName.Text == "")
                        edtHouseName.Text = section.HouseName;
                }
            }
            finally
            {
                listFloors.EndUpdate();
            }
            CheckButtons();
        }

        private void CheckButtons()
        {
            string house = edtHouseName.Text.Trim();
            // The comparison is exact and case-sensitive, with trimmed input against the stored
            // names. For example, "A " with floor 2 matches a record "A", 2.
            bool exists = Globals.SectionList.Exists(item => item.HouseName == house && item.FloorNumber == (int)nudFloorNumber.Value);
            lblExists.Visible = exists;
            // TryParse uses the current culture and runs only when the earlier tests pass. Under
            // this rule "0", "-1" or "abc" leave the button disabled, while the default "3"
            // enables it once the house name is filled in.
            btnCreate.Enabled = house != "" && !exists && double.TryParse(edtFloorHeight.Text, out double height) && height > 0;
        }

        /// <summary>
        /// The three input handlers all route to CheckButtons, so the warning label and the button
        /// follow every edit.
        /// </summary>
        private void EdtHouseName_TextChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        private void NudFloorNumber_ValueChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        private void EdtFloorHeight_TextChanged(object sender, EventArgs e)
        {
            CheckButtons();
        }

        /// <summary>
        /// The form closes first; then the two corners of the floor's rectangle are picked in the
        /// active drawing.
        /// </summary>
        private void BtnCreate_Click(object sender, EventArgs e)
        {
            string houseName = edtHouseName.Text.Trim();
            int floorNumber = (int)nudFloorNumber.Value;
            // Parse reads the same text, in the same culture, that CheckButtons accepted before
            // enabling the button.
            double floorHeight = double.Parse(edtFloorHeight.Text);
            Close();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The scale comes from the drawing parameters keyed by file name and multiplies both
            // the caption offset and its text height.
            double scale = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name)).Scale;
            // This code runs from a form event rather than inside a command, so the document is
            // locked for the picks and the transaction.
            using (doc.LockDocument())
            {
                PromptPointResult pr1 = ed.GetPoint(new PromptPointOptions("\nУгол1:"));
                // Cancelling either pick returns before anything is written to the drawing.
                if (pr1.Status != PromptStatus.OK) return;
                var jig = new RectangleJigger(pr1.Value);
                if (ed.Drag(jig).Status != PromptStatus.OK) return;

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        var cs = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        var plRect = new Polyline();
                        plRect.SetDatabaseDefaults();
                        // Only X and Y of each jig corner are kept, in the jig's order.
                        // TransformBy afterwards moves the finished closed outline by jig.UCS.
                        for (int i = 0; i < jig.Corners.Count; i++)
                        {
                            Point3d item = jig.Corners[i];
                            plRect.AddVertexAt(i, new Point2d(item.X, item.Y), 0, db.Plinewid, db.Plinewid);
                        }
                        plRect.Closed = true;
                        plRect.TransformBy(jig.UCS);
                        // Colour index 256 means ByLayer; the caption uses it too.
                        plRect.ColorIndex = 256;
                        cs.AppendEntity(plRect);
                        tr.AddNewlyCreatedDBObject(plRect, true);

                        // The caption goes above the top-left corner, as a container's does.
                        Extents3d ext = plRect.GeometricExtents;
                        double textHeight = XmlUtils.GetTextSettings().BlocksTextHeight;
                        // With a height of 0 from the settings and a scale of 100, the text is 250
                        // units high and sits 200 units above the top edge.
                        if (textHeight <= 0) textHeight = 2.5;
                        string caption = RepStructShema.GetSectionName(houseName, floorNumber);
                        string captionHandle;
                        using (MText mText = new MText())
                        {
                            mText.SetDatabaseDefaults();
                            mText.Location = new Point3d(ext.MinPoint.X, ext.MaxPoint.Y + 2 * scale, 0);
                            mText.Contents = caption;
                            mText.Attachment = AttachmentPoint.BottomLeft;
                            mText.TextHeight = textHeight * scale;
                            mText.Layer = plRect.Layer;
                            mText.ColorIndex = 256;
                            cs.AppendEntity(mText);
                            tr.AddNewlyCreatedDBObject(mText, true);
                            // The handle is read before the MText is disposed. It is written as
                            // the decimal form of the handle value, the same form used for
                            // section.Handle.
                            captionHandle = mText.ObjectId.Handle.Value.ToString();
                        }

                        XmlDocument xml = new XmlDocument();
                        XmlElement root = xml.CreateElement("floor");
                        xml.AppendChild(root);
                        AddChild(xml, root, "name", houseName);
                        AddChild(xml, root, "number", floorNumber.ToString());
                        // The height is written with the current culture's number format.
                        AddChild(xml, root, "height", floorHeight.ToString());
                        AddChild(xml, root, "caption", captionHandle);
                        string strXml = xml.OuterXml;

                        // XData under an app name needs that name in the RegAppTable, so the name
                        // is added the first time it is used.
                        RegAppTable regAppTable = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                        if (!regAppTable.Has(Globals.KeyFloor))
                        {
                            regAppTable.UpgradeOpen();
                            using (RegAppTableRecord rat = new RegAppTableRecord())
                            {
                                rat.Name = Globals.KeyFloor;
                                regAppTable.Add(rat);
                                tr.AddNewlyCreatedDBObject(rat, true);
                            }
                        }
                        // The same XML goes into the XData, which the drawing reader looks at, and
                        // into the Xrecord, as when a floor is changed.
                        plRect.XData = new ResultBuffer(new TypedValue(1001, Globals.KeyFloor), new TypedValue(1000, strXml));
                        BaseUtils.SetXrecordByObject(tr, plRect, Globals.KeyFloor, new ResultBuffer(new TypedValue(1, strXml)));

                        // The record is added only after every drawing write has succeeded, so an
                        // exception before this point leaves Globals.SectionList unchanged.
                        SectionRecord section = new SectionRecord();
                        section.DwgID = BaseUtils.GetDwgID(doc.Name);
                        section.ID = plRect.ObjectId;
                        section.Handle = plRect.ObjectId.Handle.Value.ToString();
                        section.HouseName = houseName;
                        section.FloorNumber = floorNumber;
                        section.FloorHeight = floorHeight;
                        Globals.SectionList.Add(section);
                        tr.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        // Abort rolls back the polyline, the caption and any new app record
                        // together.
                        ed.WriteMessage("\nerror:" + ex.Message);
                        tr.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// InnerText escapes markup, so a house name containing "&lt;" or "&amp;" still yields
        /// well-formed XML.
        /// </summary>
        private static void AddChild(XmlDocument xml, XmlElement parent, string name, string value)
        {
            XmlElement child = xml.CreateElement(name);
            child.InnerText = value;
            parent.AppendChild(child);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// KeyPreview is on, so Escape closes the form whichever control has focus.
        /// </summary>
        private void FrmFloorCreate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
