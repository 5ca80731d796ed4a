/*
 * Drives the program's area, floor and zone commands the way a user would, then checks the
 * drawing's entities, their xdata and the Globals lists. Each test runs a command through
 * ProgramHost, fills fields of the form it opens, queues prompt answers in CommandLine and clicks
 * a button. xunit builds a new AreaTests for every test and calls Dispose after it, so each test
 * gets a fresh DrawingSnapshot, and Restore erases what the test added to model space and trims
 * the project lists back. Each test picks its points in its own band of Y (20000, 22000, 24000,
 * 26000, 50000 and so on) in the shared drawing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static TelroVex.Tests.ProgramHost;

namespace TelroVex.Tests
{
    // Areas, floors and detector zones, through the program's own forms and commands.
    public class AreaTests : IDisposable
    {
        /// <summary>
        /// Built with the test instance, before the test body runs, so it records the drawing and
        /// the lists as they stood before the test.
        /// </summary>
        private readonly DrawingSnapshot snapshot = new DrawingSnapshot();
        public void Dispose() => snapshot.Restore();

        /// <summary>Types a name in FrmAreaCreate, picks the way ("Рамка" 0, "Замкнутая полилиния" 1) and the points.</summary>
        internal static void CreateArea(string name, int selectType, params string[] points)
        {
            // The command opens FrmAreaCreate, which the next line fetches from ProgramHost.
            ProgramHost.Run("tordezo-area");
            FrmAreaCreate f = ProgramHost.Form<FrmAreaCreate>();
            Assert.NotNull(f);
            // Controls are looked up by their field name as a string, so renaming a control in a
            // form breaks these tests at run time, not at compile time.
            Field<TextBox>(f, "edtAreaName").Text = name;
            Field<ComboBox>(f, "cmbSelectType").SelectedIndex = selectType;
            // Cleared first so that only this call's answers are queued; each string is one answer
            // to a prompt, such as a point "x,y", "esc" or a keyword.
            CommandLine.Clear();
            foreach (string p in points) CommandLine.Add(p);
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnSelectArea").PerformClick());
            ProgramHost.CloseForms();
        }

        /// <summary>The model-space polylines whose KeyArea xdata names this area.</summary>
        private static Polyline[] AreaOutlines(string name)
        {
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                // Erased outlines are skipped. Item 1 of the KeyArea xdata holds the area's XML,
                // and the match is a substring test on "<name>" + name + "</name>", so "Склад"
                // does not match an outline named "Склад 2".
                return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Polyline>()
                    .Where(p => !p.IsErased && p.GetXDataForApplication(Globals.KeyArea) != null
                        && p.GetXDataForApplication(Globals.KeyArea).AsArray()[1].Value.ToString().Contains("<name>" + name + "</name>"))
                    .ToArray();
            }
        }

        [Fact]
        public void Area_ByRectangle_DrawsTheOutlineAndListsTheArea()
        {
            // Two opposite corners, (0,20000) and (1000,20500), should give four vertices in the
            // order lower-left, lower-right, upper-right, upper-left, as the assertion below
            // expects.
            CreateArea("Склад", 0, "0,20000", "1000,20500");
            AreaRecord rec = Globals.AreaList.Single(a => a.AreaName == "Склад");
            Polyline outline = AreaOutlines("Склад").Single();
            // The record keeps the handle in decimal (Handle.Value.ToString()), while
            // tordezo-properties in the next test takes it in hex ("X").
            Assert.Equal(outline.Handle.Value.ToString(), rec.Handle);
            Assert.True(outline.Closed);
            Assert.Equal(BaseUtils.LayerName(Globals.Const_Area), outline.Layer);
            // Point2d compares through IsEqualTo, so each vertex needs only to be within
            // Tolerance.Global of the expected point.
            Assert.Equal(new[] { new Point2d(0, 20000), new Point2d(1000, 20000), new Point2d(1000, 20500), new Point2d(0, 20500) },
                Enumerable.Range(0, outline.NumberOfVertices).Select(outline.GetPoint2dAt).ToArray());
            // esc at the second corner: nothing is drawn or listed
            CreateArea("Склад 2", 0, "0,21000", "esc");
            Assert.Empty(AreaOutlines("Склад 2"));
            Assert.DoesNotContain(Globals.AreaList, a => a.AreaName == "Склад 2");
        }

        [Fact]
        public void Area_ByPolyline_ClosesOnlyWithMoreThanFourVertices()
        {
            // Four vertices, then the "Замкнуть" keyword: the assertions expect no outline and no
            // record.
            CreateArea("Коридор", 1, "0,22000", "500,22000", "500,22500", "0,22500", "Замкнуть");
            Assert.Empty(AreaOutlines("Коридор"));
            Assert.DoesNotContain(Globals.AreaList, a => a.AreaName == "Коридор");
            // The same steps with five vertices give a closed outline with all five vertices kept.
            CreateArea("Холл", 1, "0,23000", "500,23000", "800,23300", "500,23600", "0,23600", "Замкнуть");
            Polyline outline = AreaOutlines("Холл").Single();
            Assert.True(outline.Closed);
            Assert.Equal(5, outline.NumberOfVertices);
            Assert.Contains(Globals.AreaList, a => a.AreaName == "Холл");
            // tordezo-properties on the outline lists the area (found by its handle)
            ProgramHost.Run("tordezo-properties", outline.Handle.Value.ToString("X"));
            Assert.Equal("Холл", Field<ListView>(ProgramHost.Form<FrmUgoEdit>(), "ListViewDevices").Items[0].Text);
        }

        [Fact]
        public void Area_RenameByFrmAreaEdit_AndDelete_ChangeTheOutlinesAndTheList()
        {
            CreateArea("Офис", 0, "0,24000", "600,24400");
            ProgramHost.Run("tordezo-area");
            FrmAreaCreate f = ProgramHost.Form<FrmAreaCreate>();
            ListBox list = Field<CheckedListBox>(f, "listArea");
            // The renamed area is the selected row of listArea, so it is selected before
            // btnChangeName is clicked.
            list.SelectedIndex = list.Items.IndexOf("Офис");
            // the user types the new name in the modal FrmAreaEdit and presses OK
            ProgramHost.Answer = form =>
            {
                // The handler returns true only for FrmAreaEdit, after filling in the new name and
                // clicking OK; for any other form it returns false.
                FrmAreaEdit edit = form as FrmAreaEdit;
                if (edit == null) return false;
                Field<TextBox>(edit, "edtAreaName").Text = "Офис 2";
                Field<Button>(edit, "btnOk").PerformClick();
                return true;
            };
            try { ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnChangeName").PerformClick()); }
            finally { ProgramHost.Answer = null; }
            Assert.Contains("Офис 2", list.Items.Cast<string>());
            Assert.Contains(Globals.AreaList, a => a.AreaName == "Офис 2");
            // The rename must reach the outline's xdata as well: exactly one outline carries the
            // new name, and none the old one.
            Assert.Single(AreaOutlines("Офис 2"));
            Assert.Empty(AreaOutlines("Офис"));

            // btnDelete acts on checked items, not on the selected one, so the renamed row is
            // checked first.
            Field<CheckedListBox>(f, "listArea").SetItemChecked(list.Items.IndexOf("Офис 2"), true);
            Field<Button>(f, "btnDelete").PerformClick();
            ProgramHost.CloseForms();
            Assert.Empty(AreaOutlines("Офис 2"));
            Assert.DoesNotContain(Globals.AreaList, a => a.AreaName == "Офис 2");
        }

        [Fact]
        public void Floor_CreatesOutlineCaptionAndSection_AndRefusesTheSameFloorTwice()
        {
            ProgramHost.Run("tordezo-floor");
            FrmFloorCreate f = ProgramHost.Form<FrmFloorCreate>();
            Field<TextBox>(f, "edtHouseName").Text = "Корпус 7";
            Field<NumericUpDown>(f, "nudFloorNumber").Value = 2;
            // The height is typed as text; "3" has to come back as FloorHeight 3.0 on the section
            // record.
            Field<TextBox>(f, "edtFloorHeight").Text = "3";
            // With house, number and height filled in, btnCreate is enabled.
            Assert.True(Field<Button>(f, "btnCreate").Enabled);
            CommandLine.Clear();
            CommandLine.Add("0,26000");
            CommandLine.Add("800,26500");
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnCreate").PerformClick());
            ProgramHost.CloseForms();

            SectionRecord section = Globals.SectionList.Single(x => x.HouseName == "Корпус 7");
            Assert.Equal(2, section.FloorNumber);
            Assert.Equal(3.0, section.FloorHeight);
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The section record's Handle leads to the floor outline.
                Polyline outline = (Polyline)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, section.Handle), OpenMode.ForRead);
                Assert.True(outline.Closed);
                XmlDocument xml = new XmlDocument();
                // Item 1 of the KeyFloor xdata is an XML document with /floor/name, /floor/number
                // and /floor/caption, the last holding the caption's handle.
                xml.LoadXml(outline.GetXDataForApplication(Globals.KeyFloor).AsArray()[1].Value.ToString());
                Assert.Equal("Корпус 7", xml.SelectSingleNode("/floor/name").InnerText);
                Assert.Equal("2", xml.SelectSingleNode("/floor/number").InnerText);
                MText caption = (MText)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, xml.SelectSingleNode("/floor/caption").InnerText), OpenMode.ForRead);
                Assert.Equal(RepStructShema.GetSectionName("Корпус 7", 2), caption.Contents);
                // The caption is placed above the outline's top edge, which is at Y 26500.
                Assert.True(caption.Location.Y > 26500);
            }

            // A second run lists the floor under RepStructShema.GetSectionName and disables
            // btnCreate for the same house and number; changing only the number to 3 enables it
            // again.
            ProgramHost.Run("tordezo-floor");
            f = ProgramHost.Form<FrmFloorCreate>();
            Assert.Contains(RepStructShema.GetSectionName("Корпус 7", 2), Field<ListBox>(f, "listFloors").Items.Cast<string>());
            Field<TextBox>(f, "edtHouseName").Text = "Корпус 7";
            Field<NumericUpDown>(f, "nudFloorNumber").Value = 2;
            Assert.False(Field<Button>(f, "btnCreate").Enabled);
            Field<NumericUpDown>(f, "nudFloorNumber").Value = 3;
            Assert.True(Field<Button>(f, "btnCreate").Enabled);
            ProgramHost.CloseForms();
        }
    
        [Fact]
        public void ZoneToggles_SetTheDrawingWideFlagsAndReportOnOff()
        {
            // The zone flags are static globals that DrawingSnapshot does not restore, so they are
            // saved here and put back in finally.
            bool s0 = Globals.IsSZones, d0 = Globals.IsDZones, z0 = Globals.IsZones;
            try
            {
                ProgramHost.Run("tordezo-static-range-add");
                Assert.True(Globals.IsSZones);
                // Output keeps text from earlier commands, so only the end of the trimmed text is
                // checked, which is the last command's on/off report.
                Assert.EndsWith("on", ProgramHost.Output.ToString().TrimEnd());
                // the detectors' dynamic property shows their zone, and the saved drawing keeps it
                Assert.All(ZoneVis(), v => Assert.Equal("vis_circle", v));
                ProgramHost.Run("tordezo-project-save");
                // The file at DrawingPath is read as plain text and must hold the zone_vis value
                // in the saved XML.
                Assert.Contains("<i v=\"vis_circle\" />", File.ReadAllText(ProgramHost.DrawingPath));
                // tordezo-zones turns the static zones off again.
                ProgramHost.Run("tordezo-zones");
                Assert.False(Globals.IsSZones);
                Assert.EndsWith("off", ProgramHost.Output.ToString().TrimEnd());
                Assert.All(ZoneVis(), v => Assert.Equal("vis_off", v));
                ProgramHost.Run("tordezo-dynamic-range-add");
                Assert.True(Globals.IsDZones);
                ProgramHost.Run("tordezo-dynamic-range-remove");
                Assert.False(Globals.IsDZones);
                // The "all" commands set or clear all three flags together.
                ProgramHost.Run("tordezo-all-range-add");
                Assert.True(Globals.IsZones && Globals.IsSZones && Globals.IsDZones);
                ProgramHost.Run("tordezo-all-range-remove");
                Assert.False(Globals.IsZones || Globals.IsSZones || Globals.IsDZones);
                Assert.EndsWith("off", ProgramHost.Output.ToString().TrimEnd());
            }
            finally
            {
                Globals.IsSZones = s0; Globals.IsDZones = d0; Globals.IsZones = z0;
            }
        }

        /// <summary>zone_vis of the drawing's detectors that show zones (at least the demo's).</summary>
        private static string[] ZoneVis()
        {
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Each key of RangeUgoList is resolved to its block reference by handle; Single
                // fails the test if a block does not have exactly one zone_vis property.
                string[] values = Globals.RangeUgoList.Keys.Select(u => (BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, u.Handle), OpenMode.ForRead))
                    .Select(br => br.DynamicBlockReferencePropertyCollection.Cast<DynamicBlockReferenceProperty>().Single(p => p.PropertyName == "zone_vis").Value.ToString()).ToArray();
                // Assert.All passes on an empty array, so this check keeps the callers' assertions
                // from passing with no detectors at all.
                Assert.NotEmpty(values);
                return values;
            }
        }

        private static string UgoAttribute(UgoRecord ugo, string name)
        {
            XmlDocument xml = new XmlDocument();
            // Finds the record again in Globals.UgoList by handle, so the XML read is the one the
            // program last stored. Single fails if the handle is missing or appears twice.
            xml.LoadXml(Globals.UgoList.Single(u => u.Handle == ugo.Handle).XmlContent);
            // GetAttribute gives "" for an attribute that is not there, which is what the checks
            // for "no zone" rely on.
            return xml.DocumentElement.GetAttribute(name);
        }

        [Fact]
        public void RangeCreate_DrawsTheDetectorsZone_NamesBlocksWithoutParameters_AndRangeRemoveErasesIt()
        {
            // Devices are inserted by catalogue id, 30000 units apart; Last() takes the record
            // each insert appended.
            CableTests.InsertDevices("2100000001", "0,50000");
            UgoRecord detector = Globals.UgoList.Last();
            CableTests.InsertDevices("2100000002", "30000,50000");
            UgoRecord panel = Globals.UgoList.Last();
            // Both handles go in hex, separated by a space, as one answer.
            ProgramHost.Run("tordezo-range-create", CableTests.Hex(detector.Handle) + " " + CableTests.Hex(panel.Handle));
            // the panel has no zone_type: it is named in the warning
            Assert.Contains(ProgramHost.Dialogs, d => d.Contains("нет параметров установки") && d.Contains(panel.PositName));
            // Circle_Handle on the detector's XML names the zone entity drawn for it.
            string circle = UgoAttribute(detector, "Circle_Handle");
            Assert.NotEqual("", circle);
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity zone = (Entity)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, circle), OpenMode.ForRead);
                Assert.False(zone.IsErased);
                // The layer name expected for the zone is the code of the layer with id
                // Const_Hatch_Smoke in the program's settings XML.
                Assert.Equal(Globals.xmlSettings.SelectSingleNode("//layer[@id='" + Globals.Const_Hatch_Smoke + "']/@code").Value, zone.Layer);
                Assert.NotNull(zone.GetXDataForApplication("OwnerHandle"));
                // smoke detector at 3 m: radius 6.4 m, drawing units of 1 mm
                Assert.Equal(6400, zone.GeometricExtents.MaxPoint.X, 0);
            }
            // The panel is refused a zone, so its Circle_Handle stays empty.
            Assert.Equal("", UgoAttribute(panel, "Circle_Handle"));

            ProgramHost.Run("tordezo-range-remove", CableTests.Hex(detector.Handle));
            Assert.Equal("", UgoAttribute(detector, "Circle_Handle"));
            // The id is looked up by the handle saved before the removal; the zone entity must now
            // be erased.
            Assert.True(BaseUtils.GetObjectIDByHandle(db, circle).IsErased);
        }
    }

    /// <summary>
    /// What a test adds to the shared drawing and project lists: entities created after the
    /// snapshot are erased and their records dropped again when the test ends.
    /// </summary>
    internal sealed class DrawingSnapshot
    {
        /// <summary>
        /// Model-space ids present at construction; anything else found at Restore was added by the
        /// test.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<ObjectId> ids;
        /// <summary>
        /// List lengths at construction. Restore cuts each list back to this length, so it relies
        /// on the program appending new records at the end.
        /// </summary>
        private readonly int ugo, line, box, area, section;
        private readonly System.Collections.Generic.HashSet<string> leaders;

        public DrawingSnapshot()
        {
            // Start comes first, since the snapshot reads ProgramHost.Document and the Globals
            // lists.
            ProgramHost.Start();
            ids = new System.Collections.Generic.HashSet<ObjectId>(ModelSpace());
            ugo = Globals.UgoList.Count; line = Globals.LineList.Count; box = Globals.BoxList.Count;
            area = Globals.AreaList.Count; section = Globals.SectionList.Count;
            leaders = new System.Collections.Generic.HashSet<string>(Globals.Leaders.Keys);
        }

        private static ObjectId[] ModelSpace()
        {
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>().ToArray();
        }

        public void Restore()
        {
            // Forms are closed and queued answers dropped before the cleanup, so nothing left from
            // the test acts on the drawing while it is restored.
            ProgramHost.CloseForms();
            CommandLine.Clear();
            Document doc = ProgramHost.Document;
            // The document is locked for the write transaction. Without Commit the erasures would
            // be rolled back when the transaction is disposed.
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Ids that are already erased are skipped, since a test may erase entities it
                // added itself.
                foreach (ObjectId id in ModelSpace().Where(id => !ids.Contains(id) && !id.IsErased))
                    tr.GetObject(id, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
            // Min and Max keep RemoveRange in bounds if the test removed records. With a saved
            // count of 5 and 8 records now, this calls RemoveRange(5, 3); with 3 records now,
            // RemoveRange(3, 0) removes nothing.
            Globals.UgoList.RemoveRange(Math.Min(ugo, Globals.UgoList.Count), Math.Max(0, Globals.UgoList.Count - ugo));
            Globals.LineList.RemoveRange(Math.Min(line, Globals.LineList.Count), Math.Max(0, Globals.LineList.Count - line));
            Globals.BoxList.RemoveRange(Math.Min(box, Globals.BoxList.Count), Math.Max(0, Globals.BoxList.Count - box));
            Globals.AreaList.RemoveRange(Math.Min(area, Globals.AreaList.Count), Math.Max(0, Globals.AreaList.Count - area));
            Globals.SectionList.RemoveRange(Math.Min(section, Globals.SectionList.Count), Math.Max(0, Globals.SectionList.Count - section));
            // ToList takes the new keys first, so the dictionary is not changed while its Keys are
            // being enumerated.
            foreach (string key in Globals.Leaders.Keys.Where(k => !leaders.Contains(k)).ToList()) Globals.Leaders.Remove(key);
            // Drops zone entries whose device record no longer exists in UgoList. This has to run
            // after the UgoList trim above, or the entries of the test's devices would survive.
            foreach (UgoRecord key in Globals.RangeUgoList.Keys.Where(k => !Globals.UgoList.Contains(k)).ToList()) Globals.RangeUgoList.Remove(key);
        }
    }
}
