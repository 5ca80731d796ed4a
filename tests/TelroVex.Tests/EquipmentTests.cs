/*
 * Drives the equipment commands through their real forms and checks both sides of every change:
 * the in-memory lists (UgoList, zone, break, riser and line records) and what the drawing stores,
 * meaning the block, its label attribute and the Xrecord under Globals.KeyUGO. OpenInsert and
 * Place queue points on the command line and click the insert button, so later commands act on
 * blocks made the way the program makes them. Records keep handles as decimal text, and Hex turns
 * them into the hex a command is given. Tests that change shared project state save it first and
 * restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static TelroVex.Tests.ProgramHost;

namespace TelroVex.Tests
{
    // Equipment symbols (UGO) placed, edited, linked, replaced, found and numbered by the
    // program's own forms and commands. Each test places its own devices through the insert form,
    // far from the demo drawing and the other tests (x >= 20000).
    public class EquipmentTests
    {
        /// <summary>
        /// Catalogue equipment ids. They pick rows in the insert form's list and are compared with
        /// the id attribute stored in records and Xrecords. The break and riser ids used further
        /// down are written inline.
        /// </summary>
        private const string Smoke = "2100000001", Panel = "2100000002", Heat = "2100000006", RadioSlave = "2100000007", RadioMaster = "2100000008";

        /// <summary>
        /// Records keep the handle as decimal text; this parses it and formats it as upper-case
        /// hex, the form the commands here are given to select a device. For example, a stored
        /// handle of 419 becomes 1A3.
        /// </summary>
        private static string Hex(UgoRecord u) => long.Parse(u.Handle).ToString("X");
        /// <summary>
        /// Looks the device up again in the global list by handle, so an assertion after a command
        /// reads the list's current entry rather than the copy kept since placement; returns null
        /// when no record has that handle.
        /// </summary>
        private static UgoRecord Rec(UgoRecord u) => Globals.UgoList.Find(x => x.Handle == u.Handle);
        /// <summary>
        /// Reads one attribute from the root element of an XML string, passing an empty third
        /// argument to XmlUtils.GetAttributValue.
        /// </summary>
        private static string Attr(string xml, string name) => XmlUtils.GetAttributValue(Load(xml).DocumentElement, name, "");
        /// <summary>
        /// LoadXml throws on text that is not a single well-formed element, which is why the port
        /// strings further down are wrapped in a &lt;p&gt; element before loading.
        /// </summary>
        private static XmlDocument Load(string xml) { XmlDocument d = new XmlDocument(); d.LoadXml(xml); return d; }

        [Fact]
        public void EquipmentInsert_OnAFreshProfile_OpensAtItsDesignedSize()
        {
            // Reset puts the saved user settings back to their defaults, so a form size remembered
            // from an earlier run cannot hide the designed 1024 by 650.
            Properties.Settings.Default.Reset();
            ProgramHost.Run("tordezo-equipment-insert");
            // The finally closes the form even when the size check fails, so the next test does
            // not find a stray insert form.
            try { Assert.Equal(new System.Drawing.Size(1024, 650), ProgramHost.Form<InsertBLocks>().Size); }
            finally { ProgramHost.CloseForms(); }
        }

        /// <summary>Opens the insert form (tordezo-equipment-insert) with catalogue device <paramref name="id"/> selected.</summary>
        private static InsertBLocks OpenInsert(string id)
        {
            ProgramHost.Run("tordezo-equipment-insert");
            InsertBLocks f = ProgramHost.Form<InsertBLocks>();
            // Field reads a control from the form by its field name; ListDevices holds one row per
            // catalogue device.
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            list.Focus();
            list.ClearSelection();
            // Each row's first cell carries its catalogue XmlNode in Tag, so the row is matched by
            // the node's id attribute, and First throws when the id is not listed. The list is
            // focused and its selection cleared first, so exactly one row ends up selected, as
            // after a user click.
            list.Rows.Cast<DataGridViewRow>().First(r => ((XmlNode)r.Cells[0].Tag).Attributes["id"].Value == id).Selected = true;
            return f;
        }

        /// <summary>Clicks "Вставить" on the open insert form and picks the points (then Esc); returns the new records.</summary>
        private static List<UgoRecord> Place(InsertBLocks f, params string[] points)
        {
            // The snapshot is copied with ToList, so the records added by the click are exactly
            // those missing from it; the Except result is copied too before the list can change
            // again.
            List<UgoRecord> before = Globals.UgoList.ToList();
            CommandLine.Clear();
            foreach (string p in points) CommandLine.Add(p);
            // Each queued point is taken by one placement, and the closing esc ends the pick loop,
            // so a call places at most as many devices as points it is given.
            CommandLine.Add("esc");
            // The click runs inside WithDialogsClosed, so a message box shown during placement is
            // closed instead of blocking the test.
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "BtnInsertBlock").PerformClick());
            return Globals.UgoList.Except(before).ToList();
        }

        private static List<UgoRecord> Insert(string id, params string[] points)
        {
            // Place leaves the form open so a caller can place more; this shortcut closes it
            // straight after one click and returns the new records in placement order.
            List<UgoRecord> added = Place(OpenInsert(id), points);
            ProgramHost.CloseForms();
            return added;
        }

        /// <summary>The device's KeyUGO Xrecord as stored in the drawing.</summary>
        private static string Xrec(UgoRecord u) => Read(u, (br, tr) => (string)BaseUtils.GetXrecordByObject(tr, br, Globals.KeyUGO).AsArray()[0].Value);

        /// <summary>Lets the message loop run (the forms' timers) for a while.</summary>
        private static void Pump(int ms)
        {
            // Loops against a wall-clock deadline, handing the message queue to DoEvents and
            // sleeping 10 ms per pass; Pump(300) makes about 30 passes, giving timer ticks the
            // chance to reach their handlers.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        /// <summary>
        /// Opens a read-only transaction, resolves the record's decimal handle to the block
        /// reference and passes both to the selector. The transaction is disposed without Commit,
        /// so the drawing is left unchanged, and the selector must copy out what it needs before
        /// the transaction closes.
        /// </summary>
        private static T Read<T>(UgoRecord u, Func<BlockReference, Transaction, T> f)
        {
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return f((BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, u.Handle), OpenMode.ForRead), tr);
        }

        /// <summary>
        /// Name of the block definition, read through the reference's BlockTableRecord id.
        /// </summary>
        private static string BlockName(UgoRecord u) => Read(u, (br, tr) => ((BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead)).Name);

        /// <summary>
        /// Text of the first attribute whose tag is PSTN, the label that must match the record's
        /// PositName; null when the block has no such attribute.
        /// </summary>
        private static string Label(UgoRecord u) => Read(u, (br, tr) => br.AttributeCollection.Cast<ObjectId>()
            .Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).Where(a => a.Tag == "PSTN").Select(a => a.TextString).FirstOrDefault());

        [Fact]
        public void EquipmentInsert_ClickingInAndOutOfTheEmptySearchBox_KeepsTheDeviceList()
        {
            ProgramHost.Run("tordezo-equipment-insert");
            InsertBLocks f = ProgramHost.Form<InsertBLocks>();
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            TreeView tree = Field<TreeView>(f, "TreeViewGroups");
            // Find with searchAllChildren set to true matches the node key at any depth, and
            // Single fails the test unless exactly one group has that key.
            tree.SelectedNode = tree.Nodes.Find(",10,", true).Single();
            // The names are copied into an array before the focus moves, so the later comparison
            // sees the list as it was.
            string[] shown = list.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
            // Entering and leaving the empty search box is the step under test. Afterwards the
            // list must show the same three rows in the same order.
            Field<TextBox>(f, "edtFind").Focus();
            list.Focus();
            Assert.Equal(new[] { "ИП 101-1", "ИП 212-1", "ИП 212-1Р" }, shown);
            Assert.Equal(shown, list.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            ProgramHost.CloseForms();
        }

        [Fact]
        public void EquipmentInsert_PlacesNumberedBlocksWithRecordAndXrecord()
        {
            // Taken before the form opens, so the placements below cannot change the number
            // expected for the first device.
            string lowestFree = UgoUtils.GetUniquePosition("ИП", "address");
            InsertBLocks f = OpenInsert(Heat);
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            // When the form opens, before any group is chosen, the list shows every equipment node
            // of the catalogue.
            Assert.Equal(Globals.xmlEquipment.SelectNodes("//equipment").Count, list.Rows.Count);
            List<UgoRecord> added = Place(f, "20000,1000", "20050,1000");
            ProgramHost.CloseForms();

            Assert.Equal(2, added.Count);
            // The first queued point becomes the insertion point exactly, with Z at 0.
            Assert.Equal(new Point3d(20000, 1000, 0), Read(added[0], (br, tr) => br.Position));
            Assert.Equal("IP_101_1", BlockName(added[0]));
            Assert.Equal("ВС-ОПС", Read(added[0], (br, tr) => br.Layer));
            // The form offers the lowest free number and moves on after each placement.
            Assert.Equal(lowestFree, added[0].PositNumber);
            // After each placement the form moves on to another free number, so the two devices
            // never share one.
            Assert.NotEqual(added[0].PositNumber, added[1].PositNumber);
            foreach (UgoRecord u in added)
            {
                // Each name is the acronym followed by the number, and that name is also written
                // into the block's label; the Xrecord carries the catalogue id and the same
                // number.
                Assert.Equal("ИП" + u.PositNumber, u.PositName);
                Assert.Equal(u.PositName, Label(u));
                Assert.Equal(Heat, Attr(Xrec(u), "id"));
                Assert.Equal(u.PositNumber, Attr(Xrec(u), "position_number"));
            }
        }

        [Fact]
        public void CableCatalogue_ShowsTheChosenCablesProperties()
        {
            // This test builds the picker form itself rather than through a command, so the host
            // is started explicitly first.
            ProgramHost.Start();
            // the picker that the cable column of tordezo-cable-edit opens
            InsertBLocks f = new InsertBLocks("Cabel", "");
            f.Show();
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            list.Focus();
            // the user clicks the cable's row
            System.Drawing.Rectangle cell = list.GetCellDisplayRectangle(0, list.Rows.Cast<DataGridViewRow>().First(r => ((XmlNode)r.Cells[0].Tag).Attributes["id"].Value == "2200000001").Index, false);
            // The protected OnMouseDown is invoked through Call at a point 5 pixels inside the
            // row's first cell, the same path a real click takes. That click is what fills the
            // Info_data grid.
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0));
            // Each property row is flattened to name=value, so the expected pairs can be checked
            // with Contains.
            List<string> info = Field<DataGridView>(f, "Info_data").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToList();
            f.Close();
            Assert.Contains("Производитель=КПСнг(А)-FRLS", info);
            Assert.Contains("Сечение жилы, мм²=0,75", info);
        }

        [Fact]
        public void Properties_ChangedMountingHeight_IsWrittenToRecordAndDrawing()
        {
            UgoRecord u = Insert(Smoke, "20000,2000")[0];
            ProgramHost.Run("tordezo-properties", Hex(u));
            FrmUgoEdit f = ProgramHost.Form<FrmUgoEdit>();
            // The edit form lists the selected device under its position name.
            Assert.Equal(u.PositName, Field<ListView>(f, "ListViewDevices").Items[0].Text);

            // The user types 4.5 into "Высота установки, м" of the property grid, then saves.
            GridText(Field<PropertyGrid>(f, "propertyGrid1"), "mounting_height", "4.5");
            // Saving must close the form and write the value to both the list record and the
            // block's Xrecord; the next three asserts check all three.
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnSave").PerformClick());

            Assert.Null(ProgramHost.Form<FrmUgoEdit>());
            Assert.Equal("4.5", Attr(Rec(u).XmlContent, "mounting_height"));
            Assert.Equal("4.5", Attr(Xrec(u), "mounting_height"));
        }

        [Fact]
        public void FixNumber_ThenUnfixNumber_TogglesTheLockInRecordAndDrawing()
        {
            UgoRecord u = Insert(Smoke, "20000,3000")[0];
            ProgramHost.Run("tordezo-fix-number", Hex(u));
            Assert.Contains("Номера выбранных УГО зафиксированы.", ProgramHost.Output.ToString());
            // The lock is stored as the string 1 in both places, and unfixing sets it to 0 rather
            // than removing it.
            Assert.Equal("1", Rec(u).IsFixed);
            Assert.Equal("1", Attr(Xrec(u), "is_fixed"));

            ProgramHost.Run("tordezo-unfix-number", Hex(u));
            Assert.Contains("Снята фиксация номеров у выбранных УГО.", ProgramHost.Output.ToString());
            Assert.Equal("0", Rec(u).IsFixed);
            Assert.Equal("0", Attr(Xrec(u), "is_fixed"));
        }

        [Fact]
        public void RadioChannel_SlaveGetsTheMasterChosenInTheForm()
        {
            UgoRecord master = Insert(RadioMaster, "20000,4000")[0];
            UgoRecord slave = Insert(RadioSlave, "20030,4000")[0];
            // Both devices are passed to one run as hex handles separated by a space.
            ProgramHost.Run("tordezo-radiochannel", Hex(master) + " " + Hex(slave));
            RadioCannel f = ProgramHost.Form<RadioCannel>();
            DataGridView grid = Field<DataGridView>(f, "dgvUgo");
            // One grid row per selected radio device.
            Assert.Equal(2, grid.Rows.Count);
            // Single fails if the slave appears on more than one row; column 2 is its first-master
            // combo cell.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == slave.PositName);
            // The masters around the slave are offered in its first-master list.
            Assert.Contains(master.PositName, ((DataGridViewComboBoxCell)row.Cells[2]).Items.Cast<object>());
            // The value is one of the items just checked, so the combo cell accepts it.
            row.Cells[2].Value = master.PositName;
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnApply").PerformClick());

            Assert.Null(ProgramHost.Form<RadioCannel>());
            // Applying links the slave to the master through ParentHandle, both in the record and
            // as parent_handle in the Xrecord.
            Assert.Equal(master.Handle, Rec(slave).ParentHandle);
            Assert.Equal(master.Handle, Attr(Xrec(slave), "parent_handle"));
        }

        [Fact]
        public void FindUgo_FiltersByPositionNameAndShowsTheDevice()
        {
            UgoRecord u = Insert(Heat, "20000,5000")[0];
            ProgramHost.Run("tordezo-find-ugo");
            FindUGO f = ProgramHost.Form<FindUGO>();
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            // With the search box still empty, every record in the project is listed.
            Assert.Equal(Globals.UgoList.Count, list.Rows.Count);

            Field<TextBox>(f, "edtFind").Text = u.PositName;
            List<Items_list_handle> rows = list.Rows.Cast<DataGridViewRow>().Select(r => (Items_list_handle)r.Cells[0].Tag).ToList();
            Assert.Contains(rows, r => r.Handle == u.Handle);
            // The filter matches without regard to case in either the tag or the position name, so
            // every row left must contain the typed text in one of them.
            Assert.All(rows, r => Assert.Contains(u.PositName.ToLower(), (r.tag + " " + r.PositName).ToLower()));

            list.ClearSelection();
            list.Rows.Cast<DataGridViewRow>().First(r => ((Items_list_handle)r.Cells[0].Tag).Handle == u.Handle).Selected = true;
            // button1 is the find-on-drawing button; it runs with dialogs closed, and the form is
            // closed before the view is read.
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "button1").PerformClick());
            ProgramHost.CloseForms();
            // "Найти на чертеже" zooms the view to the device (its symbol and label).
            ViewTableRecord view = ProgramHost.Document.Editor.GetCurrentView();
            // The device at 20000,5000 must lie inside the current view, within half its width and
            // height of the centre. A width under 5000 shows the view was zoomed to it, not just
            // panned. On failure the message prints the centre and width.
            Assert.True(Math.Abs(view.CenterPoint.X - 20000) < view.Width / 2 && Math.Abs(view.CenterPoint.Y - 5000) < view.Height / 2, view.CenterPoint + " " + view.Width);
            Assert.True(view.Width < 5000, view.Width.ToString());
        }

        [Fact]
        public void Zkps_ListsTheProjectZoneWithItsDevicesAndSavesItsHatch()
        {
            // The project file and the zone's in-memory hatch are saved first and put back in the
            // finally block, because saving the zone form writes both.
            string projectFile = Globals.project_path + "\\" + Globals.ProjectFileName;
            string saved = System.IO.File.ReadAllText(projectFile);
            ZKPSRecord zone = Globals.ZKPSList.Single(z => z.Name == "ЗКСПС 1");
            string hatch = zone.Hatch;
            try
            {
                InsertBLocks ins = OpenInsert(Smoke);
                // Setting the zkps property in the form's property object assigns the next
                // placement to that zone.
                Field<CustomClass>(ins, "myProperties").GetPropertyByID("zkps").Value = "ЗКСПС 1";
                UgoRecord u = Place(ins, "20000,6000")[0];
                ProgramHost.CloseForms();
                Assert.Equal("ЗКСПС 1", Attr(Xrec(u), "zkps"));

                ProgramHost.Run("tordezo-ZKPS");
                SettingZKPS f = ProgramHost.Form<SettingZKPS>();
                DataGridViewRow row = Field<DataGridView>(f, "dgvZKPS").Rows[0];
                Assert.Equal("ЗКСПС 1", row.Cells[0].Value);
                // The device-count column is compared as text with the zone's own count, and the
                // zone's semicolon-separated handle list must include the new device.
                Assert.Equal(zone.CountUgo().ToString(), row.Cells[1].Value);
                Assert.Contains(u.Handle, zone.UgoHandle.Split(';'));
                row.Cells[2].Value = "ANSI31";
                ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnSave").PerformClick());

                XmlDocument project = new XmlDocument();
                project.Load(projectFile);
                // The XPath picks the zkps_range element whose name child is the zone name and
                // reads its hatch child, which must now hold the chosen pattern.
                Assert.Equal("ANSI31", project.SelectSingleNode("//zkps_range[name='ЗКСПС 1']/hatch").InnerText);
            }
            finally
            {
                ProgramHost.CloseForms();
                System.IO.File.WriteAllText(projectFile, saved);
                zone.Hatch = hatch;
            }
        }

        [Fact]
        public void EquipmentReplace1_SwapsTheBlockAndRecordKeepingTheNumber()
        {
            UgoRecord old = Insert(Smoke, "20000,7000")[0];
            string oldHandle = old.Handle, name = old.PositName;
            Point3d position = old.Position;
            ProgramHost.Run("tordezo-equipment-replace1", Hex(old));
            FrmUgoReplace f = ProgramHost.Form<FrmUgoReplace>();
            Field<ListView>(f, "ListViewDevices").Items[0].Selected = true;
            // Lets the form's timers act on the list selection before the new-device handler runs.
            Pump(300);
            // The "Новое устройство" button opens the catalogue of compatible devices.
            Call(f, "CustomEventItem_OnClick", null, EventArgs.Empty);
            InsertBLocks choice = ProgramHost.Form<InsertBLocks>();
            Assert.Equal("UGO_Replace", choice.Form_type);
            DataGridView list = Field<DataGridView>(choice, "ListDevices");
            // The catalogue opens in replace mode and offers only devices compatible with the
            // selected smoke detector; here that is the heat detector alone.
            Assert.Equal(new[] { Heat }, list.Rows.Cast<DataGridViewRow>().Select(r => ((XmlNode)r.Cells[0].Tag).Attributes["id"].Value));
            list.Focus();
            list.ClearSelection();
            list.Rows[0].Selected = true;
            ProgramHost.WithDialogsClosed(() => Field<Button>(choice, "BtnInsertBlock").PerformClick());
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnSave").PerformClick());
            ProgramHost.CloseForms();

            // A new block takes the old one's place; its record keeps the position number.
            Assert.True(BaseUtils.GetObjectIDByHandle(ProgramHost.Document.Database, oldHandle).IsErased);
            // Found by position, since the replacement has a new handle; Single holds because each
            // test places its devices at its own coordinates.
            UgoRecord now = Globals.UgoList.Single(x => x.Position == position);
            Assert.NotEqual(oldHandle, now.Handle);
            Assert.Equal("IP_101_1", BlockName(now));
            Assert.Equal(Heat, now.EquipmentID);
            Assert.Equal(Heat, Attr(now.XmlContent, "id"));
            Assert.Equal(Heat, Attr(Xrec(now), "id"));
            Assert.Equal(name, now.PositName);
            Assert.Equal(name, Label(now));
        }

        /// <summary>Draws a line through tordezo-cable-insert: starts at a device, adds a marking in its form, then picks the points.</summary>
        private static void DrawLine(string start, params string[] points)
        {
            // The start point selects the device the line begins at, and btnAdd adds a marking
            // before drawing.
            ProgramHost.Run("tordezo-cable-insert", start);
            FrmLineCreate f = ProgramHost.Form<FrmLineCreate>();
            Field<ToolStripButton>(f, "btnAdd").PerformClick();
            CommandLine.Clear();
            foreach (string p in points) CommandLine.Add(p);
            CommandLine.Add("esc");
            // btnDraw consumes the queued points, and the trailing esc ends the line.
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnDraw").PerformClick());
            ProgramHost.CloseForms();
        }

        [Fact]
        public void Renumber_Auto_NumbersTheLineFromThePanelOutwards()
        {
            UgoRecord panel = Insert(Panel, "20000,8000")[0];
            UgoRecord far = Insert(Smoke, "20200,8000")[0];
            DrawLine("20000,8000", "20200,8000");
            // A device placed on the line joins it, numbered after the devices already there.
            UgoRecord near = Insert(Smoke, "20100,8000")[0];
            // far was already on the line and got 1; near joined later and got 2, so the numbers
            // do not yet follow the line from the panel.
            Assert.Equal(new[] { "1", "2" }, new[] { Rec(far).PositNumber, Rec(near).PositNumber });
            Assert.Equal(panel.Handle, Rec(near).ParentHandle);

            // The line is the one that starts or ends on the panel's insertion point.
            CabelRecord line = Globals.LineList.First(l => l.EndPoint == new Point3d(20000, 8000, 0) || l.StartPoint == new Point3d(20000, 8000, 0));
            ProgramHost.Run("tordezo-renumber", long.Parse(line.Handle).ToString("X"));
            FrmRenumber f = ProgramHost.Form<FrmRenumber>();
            DataGridView lines = Field<DataGridView>(f, "dgvCabList");
            // Row 0 of the form's line list names that line; column 1 holds its name.
            Assert.Equal(line.lsName, lines.Rows[0].Cells[1].Value);
            // the only line starts ticked: the user looks at its mode's list, leaves it and clicks Автонумерация
            Click(lines, lines.Columns["RenumberMode"].Index, 0);
            // Press clicks the button the way a user would, rather than through PerformClick.
            ProgramHost.WithDialogsClosed(() => Press(Field<Button>(f, "btnRenumber")));

            Assert.Null(ProgramHost.Form<FrmRenumber>());
            // Autonumbering walks outwards from the panel: near at x 20100 becomes 1 and far at x
            // 20200 becomes 2, the reverse of before. The new number must reach far's Xrecord and
            // its label.
            Assert.Equal(new[] { "1", "2" }, new[] { Rec(near).PositNumber, Rec(far).PositNumber });
            Assert.Equal("2", Attr(Xrec(far), "position_number"));
            Assert.Equal(Rec(far).PositName, Label(far));
        }

        [Fact]
        public void BlocksClear_DisconnectsTheDeviceFromItsLine()
        {
            Insert(Panel, "20000,9000");
            UgoRecord u = Insert(Smoke, "20100,9000")[0];
            DrawLine("20000,9000", "20100,9000");
            // Ports holds port elements without a common root, so it is wrapped before loading;
            // the first port must name the line the device is on, and the device must have a
            // parent.
            string line = Load("<p>" + Rec(u).Ports + "</p>").SelectSingleNode("//port").Attributes["line_name"].Value;
            Assert.NotEqual("", line);
            Assert.NotEqual("", Rec(u).ParentHandle);

            // Clearing the device cuts it from its line. Its parent, path and port line name are
            // emptied in the record and the Xrecord, and its name falls back to acronym plus
            // number.
            ProgramHost.Run("tordezo-blocks-clear", Hex(u));

            Assert.Equal("", Rec(u).ParentHandle);
            Assert.Equal("", Rec(u).Path);
            Assert.Equal("ИП" + Rec(u).PositNumber, Rec(u).PositName);
            Assert.Equal("", Load("<p>" + Rec(u).Ports + "</p>").SelectSingleNode("//port").Attributes["line_name"].Value);
            Assert.Equal("", Load(Xrec(u)).SelectSingleNode("//port").Attributes["line_name"].Value);
            Assert.Equal(Rec(u).PositName, Label(u));
        }

        // ---- rules and branches the jobs rest on ----

        [Fact]
        public void EquipmentInsert_TypedNumberIsFixed_AndTheNextDeviceTakesTheLowestFreeNumber()
        {
            string lowestFree = UgoUtils.GetUniquePosition("ИП", "address");
            InsertBLocks f = OpenInsert(Heat);
            // A number typed into the form is fixed for the device placed next.
            Field<CustomClass>(f, "myProperties").GetPropertyByID("position_number").Value = 40;
            List<UgoRecord> added = Place(f, "20000,10000", "20050,10000");
            ProgramHost.CloseForms();

            Assert.Equal("40", added[0].PositNumber);
            Assert.Equal("1", Attr(Xrec(added[0]), "is_fixed"));
            // The typed 40 does not use up the lowest free number: the second device still gets
            // it, and unfixed.
            Assert.Equal(lowestFree, added[1].PositNumber);
            Assert.NotEqual("1", Attr(Xrec(added[1]), "is_fixed"));
        }

        [Fact]
        public void EquipmentInsert_IntoAFullZkps_LeavesTheDeviceOutOfTheZone()
        {
            ZKPSRecord zone = Globals.ZKPSList.Single(z => z.Name == "ЗКСПС 1");
            // Capacity comes from the devices_count attribute of the loaded settings. It is set to
            // the zone's current count so the zone is full (for example, 3 devices with capacity 3
            // refuses a fourth), and the finally block puts it back.
            XmlAttribute capacity = (XmlAttribute)Globals.xmlSettings.SelectSingleNode("//Ranges/ZKPS/@devices_count");
            string saved = capacity.Value;
            capacity.Value = zone.CountUgo().ToString();
            try
            {
                InsertBLocks f = OpenInsert(Smoke);
                Field<CustomClass>(f, "myProperties").GetPropertyByID("zkps").Value = "ЗКСПС 1";
                UgoRecord u = Place(f, "20000,11000")[0];
                // The refusal is reported in the output together with the capacity; the device is
                // still placed, but outside the zone.
                Assert.Contains("В данной ЗКСПС уже " + capacity.Value + " устройств(а)", ProgramHost.Output.ToString());
                Assert.Equal("", Attr(Xrec(u), "zkps"));
                Assert.DoesNotContain(u.Handle, zone.UgoHandle.Split(';'));
            }
            finally
            {
                ProgramHost.CloseForms();
                capacity.Value = saved;
            }
        }

        [Fact]
        public void RadioChannel_WithoutRadioDevicesSelected_OpensNoForm()
        {
            UgoRecord u = Insert(Smoke, "20000,12000")[0];
            // Only a smoke detector is selected, so the command finds no radio device and opens no
            // form.
            ProgramHost.Run("tordezo-radiochannel", Hex(u));
            Assert.Null(ProgramHost.Form<RadioCannel>());
        }

        [Fact]
        public void FindUgo_SearchByCodeOnly_IgnoresPositionNames()
        {
            UgoRecord u = Insert(Heat, "20000,13000")[0];
            ProgramHost.Run("tordezo-find-ugo");
            FindUGO f = ProgramHost.Form<FindUGO>();
            DataGridView list = Field<DataGridView>(f, "ListDevices");
            ComboBox by = Field<ComboBox>(f, "cmbTypeFiler");
            by.SelectedIndex = 1; // "шифру"
            // In code mode a position name matches nothing.
            Field<TextBox>(f, "edtFind").Text = u.PositName;
            Assert.Equal(0, list.Rows.Count);
            // Searching by code lists only devices of that model, the new heat detector among
            // them.
            Field<TextBox>(f, "edtFind").Text = "ИП 101";
            Assert.Contains(list.Rows.Cast<DataGridViewRow>(), r => ((Items_list_handle)r.Cells[0].Tag).Handle == u.Handle);
            Assert.All(list.Rows.Cast<DataGridViewRow>(), r => Assert.Equal("ИП 101-1", r.Cells[0].Value));
            ProgramHost.CloseForms();
        }

        [Fact]
        public void EquipmentInsert_Breaks_ComeInNamedPairs()
        {
            // This catalogue entry places breaks, whose placements are checked through
            // Globals.BreakList.
            InsertBLocks f = OpenInsert("2100000005");
            List<BreakRecord> before = Globals.BreakList.ToList();
            CustomProperty name = Field<CustomClass>(f, "myProperties").GetPropertyByID("break_name");
            // The name the form proposes before the first click.
            string first = name.Value.ToString();
            // A click places breaks until the name is used twice: the third point is not taken.
            Place(f, "20000,14000", "20100,14000", "20200,14000");
            List<BreakRecord> pair = Globals.BreakList.Except(before).ToList();
            // The first click leaves exactly two new breaks, both carrying the first name.
            Assert.Equal(new[] { first, first }, pair.Select(b => b.BreakName));
            // The form then offers the next name, and the next click places that pair.
            string second = name.Value.ToString();
            Assert.NotEqual(first, second);
            // The next name is the letter Р followed by digits.
            Assert.Matches("^Р[0-9]+$", second);
            Place(f, "20000,14500", "20100,14500");
            ProgramHost.CloseForms();
            Assert.Equal(new[] { first, first, second, second }, Globals.BreakList.Except(before).Select(b => b.BreakName));
            BreakRecord last = Globals.BreakList.Last();
            // A UgoRecord holding only the handle is enough for Read. The break's Xrecord is under
            // Globals.KeyBreak, and its position_name must be the second name.
            Assert.Equal(second, Read(new UgoRecord { Handle = last.Handle }, (br, tr) => Attr((string)BaseUtils.GetXrecordByObject(tr, br, Globals.KeyBreak).AsArray()[0].Value, "position_name")));
        }

        [Fact]
        public void Properties_EmptiedZkps_TakesTheDeviceOutOfItsZone()
        {
            ZKPSRecord zone = Globals.ZKPSList.Single(z => z.Name == "ЗКСПС 1");
            InsertBLocks ins = OpenInsert(Smoke);
            Field<CustomClass>(ins, "myProperties").GetPropertyByID("zkps").Value = "ЗКСПС 1";
            UgoRecord u = Place(ins, "20000,15000")[0];
            ProgramHost.CloseForms();
            // The zone lists the device after placement, so its absence later is due to the edit.
            Assert.Contains(u.Handle, zone.UgoHandle.Split(';'));

            ProgramHost.Run("tordezo-properties", Hex(u));
            FrmUgoEdit f = ProgramHost.Form<FrmUgoEdit>();
            // Blanking the zkps property and saving removes the device from the zone's handle list
            // and from its Xrecord.
            GridText(Field<PropertyGrid>(f, "propertyGrid1"), "zkps", "");
            ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnSave").PerformClick());

            Assert.DoesNotContain(u.Handle, zone.UgoHandle.Split(';'));
            Assert.Equal("", Attr(Xrec(u), "zkps"));
        }

        [Fact]
        public void BlocksClear_OnThePanel_GivesItsLineAFreeNameAndFreesTheDevicesOnIt()
        {
            UgoRecord panel = Insert(Panel, "20000,16000")[0];
            UgoRecord u = Insert(Smoke, "20100,16000")[0];
            DrawLine("20000,16000", "20100,16000");
            // Single fails unless exactly one line touches the device's insertion point at one
            // end.
            CabelRecord line = Globals.LineList.Single(l => l.StartPoint == new Point3d(20100, 16000, 0) || l.EndPoint == new Point3d(20100, 16000, 0));
            // The line's name is kept to show that clearing the panel changes it.
            string before = line.lsName;
            Assert.Equal(panel.Handle, Rec(u).ParentHandle);

            // This time the panel is cleared, not the device. The line must get a new free name
            // and lose its path, the panel's port is emptied, and the device's port follows the
            // renamed line while its parent is cleared.
            ProgramHost.Run("tordezo-blocks-clear", Hex(panel));

            Assert.NotEqual(before, line.lsName);
            Assert.Equal("", line.Path);
            Assert.Equal("", Load("<p>" + Rec(panel).Ports + "</p>").SelectSingleNode("//port").Attributes["line_name"].Value);
            Assert.Equal(line.lsName, Load("<p>" + Rec(u).Ports + "</p>").SelectSingleNode("//port").Attributes["line_name"].Value);
            Assert.Equal("", Rec(u).ParentHandle);
            Assert.Equal("ИП" + Rec(u).PositNumber, Rec(u).PositName);
        }

        [Fact]
        public void EquipmentInsert_Riser_IsRecordedUnderItsNameWithTheRiserDocCode()
        {
            InsertBLocks f = OpenInsert("2100000004");
            // The riser name the form proposes before placing.
            string name = Field<CustomClass>(f, "myProperties").GetPropertyByID("riser_name").Value.ToString();
            List<RiserRecord> before = Globals.RiserList.ToList();
            Place(f, "20000,17000");
            ProgramHost.CloseForms();

            // Exactly one riser is added by the click.
            RiserRecord riser = Globals.RiserList.Except(before).Single();
            Assert.Equal(name, riser.RiserName);
            // The riser's Xrecord is under Globals.KeyRiser; its position_name, doc_code and the
            // block label are checked.
            string xml = Read(new UgoRecord { Handle = riser.Handle }, (br, tr) => (string)BaseUtils.GetXrecordByObject(tr, br, Globals.KeyRiser).AsArray()[0].Value);
            Assert.Equal(name, Attr(xml, "position_name"));
            Assert.Equal("10001", Attr(xml, "doc_code"));
            Assert.Equal(name, Label(new UgoRecord { Handle = riser.Handle }));
        }

        [Fact]
        public void EquipmentInsert_RiserWithTopAndBottomText_LeavesDimblkAsItWas()
        {
            InsertBLocks f = OpenInsert("2100000004");
            Field<CustomClass>(f, "myProperties").GetPropertyByID("text_top").Value = "Верх";
            Field<CustomClass>(f, "myProperties").GetPropertyByID("text_bottom").Value = "Низ";
            Place(f, "20000,18000");
            ProgramHost.CloseForms();
            // Placing a riser with top and bottom text must not leave the DIMBLK system variable
            // set to _NONE.
            Assert.NotEqual("_NONE", Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DIMBLK"));
        }
    }
}
