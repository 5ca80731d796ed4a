/*
 * Drives the program's cable commands the way a user would and checks what they leave behind. Each
 * scenario places catalogue devices through the InsertBLocks form and draws lines through
 * FrmLineCreate. The points each command prompts for are queued on CommandLine beforehand, and the
 * checks read Globals.LineList, UgoList and Leaders together with the XML kept in the entities'
 * extension dictionaries. The helpers here (InsertDevices, DrawLinesFrom, Xrecord, Hex,
 * BlocksNamed) are internal static, so other test classes can build their drawings the same way.
 * The drawing captured when the class is constructed is put back in Dispose.
 */
using System;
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
    // Communication lines drawn by the program's own forms and commands.
    public class CableTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every Fact, so each one takes its own snapshot and
        /// Dispose restores it afterwards; changes made to Globals.xmlEquipment are outside it and
        /// are undone by hand where made.
        /// </summary>
        private readonly DrawingSnapshot snapshot = new DrawingSnapshot();
        public void Dispose() => snapshot.Restore();

        /// <summary>Places catalogue device <paramref name="id"/> at the points through the insert form.</summary>
        internal static void InsertDevices(string id, params string[] points)
        {
            // The command opens the insert form, which is then fetched. The row is found by the id
            // attribute of the XmlNode in its first cell's Tag; First throws when the catalogue
            // has no such device, failing the caller.
            ProgramHost.Run("tordezo-equipment-insert");
            InsertBLocks f = ProgramHost.Form<InsertBLocks>();
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            DataGridViewRow row = list.Rows.Cast<DataGridViewRow>().First(r => ((XmlNode)r.Cells[0].Tag).Attributes["id"].Value == id);
            // The selection is cleared before the target row is selected, so that this row is the
            // only one selected when the insert button is clicked.
            list.Focus();
            list.ClearSelection();
            row.Selected = true;
            // Each queued point answers one point prompt in order; the trailing "esc" is queued
            // after them so the prompting stops after the last point.
            CommandLine.Clear();
            foreach (string p in points) CommandLine.Add(p);
            CommandLine.Add("esc");
            // The click runs inside WithDialogsClosed so that a message box raised while inserting
            // closes instead of blocking; the merge scenario at the end reads such texts from
            // ProgramHost.Dialogs.
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "BtnInsertBlock").PerformClick());
            // Closes the insert form so that the next Run and Form call find a fresh one.
            ProgramHost.CloseForms();
        }

        /// <summary>Starts a line at a device, adds one marking in FrmLineCreate and draws it through the points.</summary>
        internal static void DrawLineFrom(string start, params string[] points) => DrawLinesFrom(1, start, points);

        /// <summary>
        /// Each btnAdd click adds one marking row, and all rows are drawn along the same points;
        /// with count 2 this gives two lines with different names over one path.
        /// </summary>
        internal static void DrawLinesFrom(int count, string start, params string[] points)
        {
            // The start point is passed as the command's pick, so the form opens for the device
            // lying there; the NotNull check fails when no device lies at start.
            ProgramHost.Run("tordezo-cable-insert", start);
            FrmLineCreate f = ProgramHost.Form<FrmLineCreate>();
            Assert.NotNull(f);
            for (int i = 0; i < count; i++) Field<ToolStripButton>(f, "btnAdd").PerformClick();
            CommandLine.Clear();
            foreach (string p in points) CommandLine.Add(p);
            CommandLine.Add("esc");
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnDraw").PerformClick());
            ProgramHost.CloseForms();
        }

        /// <summary>The XML kept under the key in the entity's extension dictionary (handle as a decimal string).</summary>
        internal static XmlElement Xrecord(string handle, string key)
        {
            // Null when the entity has no xrecord under the key; otherwise the stored text is
            // parsed and its root element is returned.
            string text = XrecordText(handle, key);
            if (text == null) return null;
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(text);
            return xml.DocumentElement;
        }

        /// <summary>
        /// Reads the raw text under the key: the handle is resolved to an ObjectId, and the first
        /// value of the xrecord's result buffer is returned as a string. The transaction is only
        /// read from and is disposed without a commit.
        /// </summary>
        internal static string XrecordText(string handle, string key)
        {
            Document doc = ProgramHost.Document;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(BaseUtils.GetObjectIDByHandle(doc.Database, handle), OpenMode.ForRead);
                ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, obj, key);
                // A missing xrecord gives null rather than an exception, which lets callers assert
                // presence with NotNull.
                return rb?.AsArray()[0].Value.ToString();
            }
        }

        [Fact]
        public void CableInsert_FromDeviceToDevice_RecordsTheLineAndLinksTheDevice()
        {
            InsertDevices("2100000002", "100,100");
            InsertDevices("2100000001", "300,100");
            // The detector is the last device inserted; it is captured before drawing because its
            // record is checked afterwards for the new line.
            UgoRecord detector = Globals.UgoList.Last();
            int lines = Globals.LineList.Count;
            DrawLineFrom("100,100", "300,100");
            Assert.Equal(lines + 1, Globals.LineList.Count);
            CabelRecord line = Globals.LineList.Last();
            Assert.Equal("alarm_loop", line.type);
            // Only the "ШС" prefix is checked here; the full name is fixed by the panel's
            // numbering (see the next Fact).
            Assert.StartsWith("ШС", line.lsName);
            XmlElement cabel = Xrecord(line.Handle, Globals.KeyCabel);
            Assert.Equal(line.lsName, cabel.GetAttribute("line_name"));
            // 2200000001 is the cable the alarm_loop line type carries, so a line drawn without
            // picking a cable gets it.
            Assert.Equal("2200000001", cabel.GetAttribute("id"));
            // the detector's port now carries the line and the panel is its parent
            Assert.Equal(line.lsName, ((XmlElement)Xrecord(detector.Handle, Globals.KeyUGO).SelectSingleNode("//port")).GetAttribute("line_name"));
            // UgoList[Count - 2] is the panel, which was inserted just before the detector; this
            // holds only if drawing the line added no entry to UgoList.
            Assert.Equal(Globals.UgoList[Globals.UgoList.Count - 2].Handle, detector.ParentHandle);
        }

        [Fact]
        public void CableInsert_AtAPanel_NamesTheLinesAfterThePanelsPorts()
        {
            // The panel is master of its alarm loops: its lines are numbered from its own number.
            InsertDevices("2100000002", "100,700");
            // The panel's position number is the base of its loop names: with n = "5", the offered
            // items would be "ШС5.1" and "ШС5.2".
            string n = Globals.UgoList.Last().PositNumber;
            ProgramHost.Run("tordezo-cable-insert", "100,700");
            ComboBox marks = Field<ComboBox>(ProgramHost.Form<FrmLineCreate>(), "cmbMarking");
            // The form is closed before the assert so that a failing check leaves no form open;
            // the ComboBox object still holds its items afterwards.
            ProgramHost.CloseForms();
            Assert.Equal(new[] { "ШС" + n + ".1", "ШС" + n + ".2" }, marks.Items.Cast<object>().Select(i => i.ToString()));
        }

        [Fact]
        public void CableInsert_AtTheLooseEndOfOneLine_ContinuesItWithoutAsking()
        {
            InsertDevices("2100000002", "100,1500");
            DrawLineFrom("100,1500", "600,1500");
            CabelRecord first = Globals.LineList.Last();
            // A pick at the first line's loose end (600,1500), followed by one more point and esc,
            // with no form fetched or answered.
            ProgramHost.Run("tordezo-cable-insert", "600,1500", "600,2000", "esc");
            // A single line ending at the pick is continued directly, so no FrmLineContinue is
            // left open.
            Assert.Null(ProgramHost.Form<FrmLineContinue>());
            CabelRecord next = Globals.LineList.Last();
            Assert.NotSame(first, next);
            Assert.Equal(first.lsName, next.lsName);
            // The continuation carries the same name, and one of its ends is the new point.
            Assert.Contains(new Point3d(600, 2000, 0), new[] { next.StartPoint, next.EndPoint });
        }

        [Fact]
        public void CableInsert_UnderAMovedUcs_ContinuesOnlyTheLineAtThePick()
        {
            InsertDevices("2100000002", "100,12500");
            DrawLineFrom("100,12500", "600,12500");
            CabelRecord first = Globals.LineList.Last();
            int lines = Globals.LineList.Count;
            // The world UCS is saved so that the finally block can restore it for later scenarios.
            Matrix3d world = ProgramHost.Document.Editor.CurrentUserCoordinateSystem;
            // The UCS is displaced by (5000,5000), so a UCS point maps to world by adding 5000 to
            // x and y: the loose end at world 600,12500 is -4400,7500 in this UCS.
            ProgramHost.Document.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(5000, 5000, 0));
            try
            {
                // the user picks 2000 units beside the loose end (-4400,7500 in this UCS), where nothing lies
                ProgramHost.Run("tordezo-cable-insert", "-2400,7500", "-2400,8000", "esc");
                // -2400,7500 in the UCS is world 2600,12500, 2000 units from the loose end, so the
                // run must add no record.
                Assert.Equal(lines, Globals.LineList.Count);
                // -4400,7500 maps back to world 600,12500, the loose end, so this run continues
                // the line.
                ProgramHost.Run("tordezo-cable-insert", "-4400,7500", "-4400,8000", "esc");
                Assert.NotSame(first, Globals.LineList.Last());
                Assert.Equal(first.lsName, Globals.LineList.Last().lsName);
            }
            finally { ProgramHost.Document.Editor.CurrentUserCoordinateSystem = world; }
        }

        [Fact]
        public void CableInsert_AtTheEndOfTwoLines_OffersThemInFrmLineContinue()
        {
            InsertDevices("2100000002", "100,2500");
            // Two markings drawn over one path give two lines ending at 600,2500; their names are
            // sorted so that the comparisons below ignore order.
            DrawLinesFrom(2, "100,2500", "600,2500");
            string[] names = Globals.LineList.Skip(Globals.LineList.Count - 2).Select(l => l.lsName).OrderBy(n => n).ToArray();
            Assert.NotEqual(names[0], names[1]);
            // The pick touches both loose ends, so the command opens FrmLineContinue listing them
            // instead of continuing one.
            ProgramHost.Run("tordezo-cable-insert", "600,2500");
            FrmLineContinue f = ProgramHost.Form<FrmLineContinue>();
            Assert.NotNull(f);
            DataGridView grid = Field<DataGridView>(f, "dgvCabList");
            Assert.Equal(names, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["NameLC"].Value.ToString()).OrderBy(n => n).ToArray());
            // The count is taken after the form opened, so Skip(lines) below covers only the
            // records added by btnDraw.
            int lines = Globals.LineList.Count;
            // the user ticks both lines ("check all")
            Field<ToolStripButton>(f, "btnCheckAll").PerformClick();
            CommandLine.Clear();
            CommandLine.Add("600,3000");
            CommandLine.Add("esc");
            ProgramHost.WithDialogsClosed(() => Press(Field<Button>(f, "btnDraw")));
            ProgramHost.CloseForms();
            // Each ticked line gets one new record carrying its name, so the sorted names match
            // the two originals.
            Assert.Equal(names, Globals.LineList.Skip(lines).Select(l => l.lsName).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void CableInsert_AnotherCablePickedInTheRow_IsTheLinesCable()
        {
            InsertDevices("2100000002", "100,3500");
            ProgramHost.Run("tordezo-cable-insert", "100,3500");
            FrmLineCreate f = ProgramHost.Form<FrmLineCreate>();
            Field<ToolStripButton>(f, "btnAdd").PerformClick();
            Field<ToolStripButton>(f, "btnAdd").PerformClick();
            DataGridView grid = Field<DataGridView>(f, "dgvCabList");
            // the user opens the first row's cable list and leaves it, picks "Кабель КИПЭнг(А)-LS
            // 1х2х0,6" in the second row's, then clicks Чертить
            Click(grid, grid.Columns["CabelDescription"].Index, 0);
            Click(grid, grid.Columns["CabelDescription"].Index, 1);
            ComboBox list = (ComboBox)grid.EditingControl;
            // FindIndex gives -1 when the catalogue lacks 2200000002, which leaves nothing
            // selected and fails the final check.
            list.SelectedIndex = list.Items.Cast<CItemWithValue>().ToList().FindIndex(c => c.ID == "2200000002");
            CommandLine.Clear();
            CommandLine.Add("600,3500");
            CommandLine.Add("esc");
            // the pick also becomes the line type's cable (for the next tests: as it was)
            XmlNode typeCable = Globals.xmlEquipment.SelectSingleNode("//line_types//alarm_loop/cable_id");
            // The finally block writes 2200000001 back into the line type's cable_id, because the
            // pick also changes Globals.xmlEquipment, which the drawing snapshot does not restore.
            try
            {
                ProgramHost.WithDialogsClosed(() => Press(Field<Button>(f, "btnDraw")));
                ProgramHost.CloseForms();
                // The two newest records are the two markings; sorted, their ids show one line
                // with the default cable and one with the picked cable.
                Assert.Equal(new[] { "2200000001", "2200000002" }, Globals.LineList.Skip(Globals.LineList.Count - 2).Select(l => Xrecord(l.Handle, Globals.KeyCabel).GetAttribute("id")).OrderBy(id => id));
            }
            finally { typeCable.InnerText = "2200000001"; }
        }

        /// <summary>
        /// Command arguments take handles in hexadecimal while the records hold decimal strings:
        /// "255" becomes "ff", then "FF".
        /// </summary>
        internal static string Hex(string decimalHandle) => Convert.ToString(long.Parse(decimalHandle), 16).ToUpperInvariant();

        /// <summary>Opens FrmLineEdit on the segment, ticks it and sets the scope ("Сегмент линии" 0 / "Вся линия связи" 1).</summary>
        private static FrmLineEdit EditSegment(CabelRecord seg, int region)
        {
            // The scope index picks "Сегмент линии" (0) or "Вся линия связи" (1) in cmbRegion
            // after the row is ticked; the row check confirms that the form listed the picked
            // segment first.
            ProgramHost.Run("tordezo-cable-edit", Hex(seg.Handle));
            FrmLineEdit f = ProgramHost.Form<FrmLineEdit>();
            Assert.NotNull(f);
            DataGridView grid = Field<DataGridView>(f, "dgvCabList");
            Assert.Equal(seg.lsName, grid.Rows[0].Cells["NameLC"].Value);
            Click(grid, 0, 0);   // the user ticks the row: the form enables Сохранить and Удалить
            Field<ComboBox>(f, "cmbRegion").SelectedIndex = region;
            return f;
        }

        [Fact]
        public void CableEdit_WholeLine_WritesTheNewCableOnEverySegment()
        {
            InsertDevices("2100000002", "100,4000");
            // The bend at 600,4000 splits one line into two segment records, the two newest in
            // LineList, sharing one name.
            DrawLineFrom("100,4000", "600,4000", "600,4500");
            CabelRecord[] segs = Globals.LineList.Skip(Globals.LineList.Count - 2).ToArray();
            Assert.Equal(segs[0].lsName, segs[1].lsName);
            Assert.Equal("2200000001", Xrecord(segs[0].Handle, Globals.KeyCabel).GetAttribute("id"));
            // Only the second segment is opened, with scope 1, so the first segment changes only
            // if the whole-line edit reaches it.
            FrmLineEdit f = EditSegment(segs[1], 1);
            // the cable picked in the row, as the catalogue picker (InsertBLocks "Cabel") hands it back
            XmlNode cable = Globals.xmlEquipment.SelectSingleNode("//cable[@id='2200000002']");
            // The cell's Tag is set directly to what the catalogue picker would return (name, node
            // XML, id) instead of opening the picker.
            Field<DataGridView>(f, "dgvCabList").Rows[0].Cells["CabelDescription"].Tag = new CItemWithValue(cable.Attributes["name"].Value, cable.OuterXml, "2200000002");
            Press(Field<Button>(f, "btnEdit"));
            ProgramHost.CloseForms();
            Assert.All(segs, seg => Assert.Equal("2200000002", Xrecord(seg.Handle, Globals.KeyCabel).GetAttribute("id")));
        }

        [Fact]
        public void CableEdit_DeleteOneSegment_ErasesItAndDropsItsRecord()
        {
            InsertDevices("2100000002", "100,5000");
            DrawLineFrom("100,5000", "600,5000", "600,5500");
            CabelRecord first = Globals.LineList[Globals.LineList.Count - 2], last = Globals.LineList.Last();
            // Both segment handles go to the command, so the form lists two rows whose order is
            // found below rather than assumed.
            ProgramHost.Run("tordezo-cable-edit", Hex(first.Handle) + " " + Hex(last.Handle));
            FrmLineEdit f = ProgramHost.Form<FrmLineEdit>();
            DataGridView grid = Field<DataGridView>(f, "dgvCabList");
            // Rows are matched by the ObjectId kept in the LineObjectId Tag, whose handle value,
            // printed in decimal, is compared with the record's handle; Single throws unless
            // exactly one row matches.
            int row = grid.Rows.Cast<DataGridViewRow>().Single(r => ((ObjectId)r.Cells["LineObjectId"].Tag).Handle.Value.ToString() == last.Handle).Index;
            // the user ticks the other segment, unticks all, checks all (each row shows ticked) and
            // unticks the other one
            Click(grid, 0, 1 - row);
            Field<ToolStripButton>(f, "btnUnCheckAll").PerformClick();
            Field<ToolStripButton>(f, "btnCheckAll").PerformClick();
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(true, r.Cells[0].FormattedValue));
            Click(grid, 0, 1 - row);
            ProgramHost.WithDialogsClosed(() => Press(Field<Button>(f, "btnDelete")));
            ProgramHost.CloseForms();
            Assert.Contains(Globals.LineList, l => l.Handle == first.Handle);
            Assert.DoesNotContain(Globals.LineList, l => l.Handle == last.Handle);
            // The record is dropped from LineList, and the entity itself is erased in the drawing.
            Assert.True(BaseUtils.GetObjectIDByHandle(ProgramHost.Document.Database, last.Handle).IsErased);
        }

        [Fact]
        public void LeadLineName_OnALine_PutsTheLineNameInAnMLeader()
        {
            InsertDevices("2100000002", "100,6000");
            DrawLineFrom("100,6000", "600,6000");
            CabelRecord line = Globals.LineList.Last();
            // The first point lies on the line midway between its ends, the second places the
            // leader; the empty answer and esc end the remaining prompts.
            ProgramHost.Run("tordezo-lead-linename", "350,6000", "400,6100", "", "esc");
            LeaderRecord leader = Globals.Leaders.Values.Last();
            Assert.Equal(line.lsName, leader.LeaderText.Trim());
            Assert.Contains(line.Handle, leader.LinesHandlesValues);
            Assert.NotNull(XrecordText(leader.LeaderHandleValue, Globals.KeyLeaderNumCable));
            using (Transaction tr = ProgramHost.Document.Database.TransactionManager.StartTransaction())
                Assert.Equal(BaseUtils.LayerName(Globals.Const_Leads), ((Entity)tr.GetObject(BaseUtils.GetObjectIDByHandle(ProgramHost.Document.Database, leader.LeaderHandleValue), OpenMode.ForRead)).Layer);
            // The line-name leader's text is framed; the cable-type leader in the next Fact is
            // not.
            Assert.True(LeaderOf(leader).EnableFrameText);
        }

        [Fact]
        public void LeadCableType_OnALine_PutsTheCableBrandInAnMLeader()
        {
            InsertDevices("2100000002", "100,6500");
            DrawLineFrom("100,6500", "600,6500");
            CabelRecord line = Globals.LineList.Last();
            ProgramHost.Run("tordezo-lead-cabletype", "350,6500", "400,6600", "", "esc");
            LeaderRecord leader = Globals.Leaders.Values.Last();
            // the line carries the line type's cable (line_types/alarm_loop/cable_id)
            Assert.Equal(Globals.xmlEquipment.SelectSingleNode("//cable[@id='2200000001']/@code").Value, leader.LeaderText.Trim());
            Assert.Contains(line.Handle, leader.LinesHandlesValues);
            Assert.NotNull(XrecordText(leader.LeaderHandleValue, Globals.KeyLeaderBrandCable));
            // only the line-name leader has its text in a frame
            Assert.False(LeaderOf(leader).EnableFrameText);
        }

        /// <summary>Block references of this name in model space, by position.</summary>
        internal static Point3d[] BlocksNamed(string name)
        {
            // Reads model space in a transaction disposed without a commit, keeping non-erased
            // block references of the name and returning their insertion points.
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                    .Where(b => !b.IsErased && b.Name == name).Select(b => b.Position).ToArray();
            }
        }

        [Fact]
        public void Intersections_MarksARealCrossingAndTheSecondRunRemovesTheMark()
        {
            InsertDevices("2100000002", "100,7000");
            // The first line runs along y = 7000 from x 100 to 600; the second turns at 350,7500
            // and goes down to 350,6800, so its vertical part crosses the first at 350,7000.
            DrawLineFrom("100,7000", "600,7000");
            InsertDevices("2100000002", "800,7500");
            DrawLineFrom("800,7500", "350,7500", "350,6800");
            Point3d crossing = new Point3d(350, 7000, 0);
            // IsIntersections is saved because each run of the command flips it: the first run
            // marks the crossings, the second removes the marks.
            bool was = Globals.IsIntersections;
            ProgramHost.Run("tordezo-intersections");
            Assert.Contains(crossing, BlocksNamed(Globals.ArcBlockName));
            Assert.NotEqual(was, Globals.IsIntersections);
            // ends that only touch (the corner at 350,7500) are no crossing
            Assert.DoesNotContain(new Point3d(350, 7500, 0), BlocksNamed(Globals.ArcBlockName));
            ProgramHost.Run("tordezo-intersections");
            Assert.DoesNotContain(crossing, BlocksNamed(Globals.ArcBlockName));
            Assert.Equal(was, Globals.IsIntersections);
        }

        private static MLeader LeaderOf(LeaderRecord leader)
        {
            // Opens the leader for read in a transaction that is disposed when the method returns;
            // callers only read properties from the returned object.
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return (MLeader)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, leader.LeaderHandleValue), OpenMode.ForRead);
        }

        private static string LeaderContents(LeaderRecord leader) => LeaderOf(leader).MText.Contents.Trim();

        [Fact]
        public void Regen_RunsToItsEndAndRefreshesALeaderAfterTheCableChanged()
        {
            InsertDevices("2100000002", "100,8000");
            DrawLineFrom("100,8000", "600,8000");
            CabelRecord line = Globals.LineList.Last();
            ProgramHost.Run("tordezo-lead-cabletype", "350,8000", "400,8100", "", "esc");
            LeaderRecord leader = Globals.Leaders.Values.Last();
            // Scope 0 edits only this segment, giving it cable 2200000002 while the cable-type
            // leader still shows the old brand.
            FrmLineEdit f = EditSegment(line, 0);
            XmlNode cable = Globals.xmlEquipment.SelectSingleNode("//cable[@id='2200000002']");
            Field<DataGridView>(f, "dgvCabList").Rows[0].Cells["CabelDescription"].Tag = new CItemWithValue(cable.Attributes["name"].Value, cable.OuterXml, "2200000002");
            Press(Field<Button>(f, "btnEdit"));
            ProgramHost.CloseForms();
            Assert.StartsWith("КПСнг", LeaderContents(leader));   // the edit alone leaves the leader as it was
            // Regen rewrites the leader from the line's current cable, so its text now ends with
            // the new cable's code.
            ProgramHost.Run("tordezo-regen");
            // the refresh writes the catalogue name (insertion strips "Кабель ", the refresh does not)
            Assert.EndsWith(cable.Attributes["code"].Value, LeaderContents(leader));
        }

        [Fact]
        public void CableInsert_IntoAPanelWithOneBusyPort_LetsFrmLineSelectPickTheFreeOne()
        {
            InsertDevices("2100000002", "1000,9000");
            UgoRecord panel = Globals.UgoList.Last();
            InsertDevices("2100000001", "1000,9500");
            // The first line from the panel takes one of its alarm_loop ports; the detector line
            // at 3000,9000 is drawn so that another line also holds a number before the panel is
            // entered again.
            DrawLineFrom("1000,9000", "1000,9500");            // the panel's first loop
            InsertDevices("2100000001", "3000,9000");
            DrawLineFrom("3000,9000", "3000,9600");            // a detector's own line takes the first free number
            InsertDevices("2100000001", "1500,9000");
            string offered = null;
            // the user picks the free port's line in the modal FrmLineSelect
            ProgramHost.Answer = form =>
            {
                FrmLineSelect select = form as FrmLineSelect;
                if (select == null) return false;
                ListView lv = Field<ListView>(select, "lvLines");
                offered = string.Join(";", lv.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text));
                lv.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "свободна").Selected = true;
                Field<Button>(select, "btnOk").PerformClick();
                return true;
            };
            // The finally block clears Answer so that no later scenario gets its forms answered by
            // this callback.
            try { DrawLineFrom("1500,9000", "1000,9000"); }    // into the panel
            finally { ProgramHost.Answer = null; }
            string[] ports = Xrecord(panel.Handle, Globals.KeyUGO).SelectNodes("//port[@supported_types='alarm_loop']").Cast<XmlElement>().Select(p => p.GetAttribute("line_name")).ToArray();
            // The panel's alarm_loop ports are read in document order: the first, taken by the
            // loop to 1000,9500, must be offered as busy, and the second as free.
            Assert.Equal(ports[0] + "=занята;" + ports[1] + "=свободна", offered);
            CabelRecord line = Globals.LineList.Last();
            Assert.Equal(ports[1], line.lsName);
            Assert.Contains(new Point3d(1000, 9000, 0), new[] { line.StartPoint, line.EndPoint });
        }

        [Fact]
        public void CableInsert_OntoADeviceOfAnotherLine_AsksToMerge_AndCancelDrawsNothing()
        {
            InsertDevices("2100000002", "1000,11000");
            InsertDevices("2100000001", "1000,11500");
            DrawLineFrom("1000,11000", "1000,11500");          // the panel's loop ends at this detector
            InsertDevices("2100000001", "2000,11000");
            int lines = Globals.LineList.Count;
            // Drawing onto a detector that ends another line raises a merge question;
            // WithDialogsClosed answers it with Cancel, so nothing is drawn.
            DrawLineFrom("2000,11000", "1000,11500");          // another detector's line drawn onto it; the question is closed (Cancel)
            // With no record added, LineList[lines - 1] is still the panel's loop; the Same check
            // confirms that it stays the last record.
            CabelRecord loop = Globals.LineList[lines - 1];
            Assert.Contains(ProgramHost.Dialogs, d => d.Contains("Объединить линию связи") && d.Contains("с уже построенной?"));
            Assert.Equal(lines, Globals.LineList.Count);
            Assert.Same(loop, Globals.LineList.Last());
        }
    }
}
