using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static TelroVex.Tests.ProgramHost;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex.Tests
{
    // The project's life, the sign-in window, the menu and the view/debug commands, and the
    // reactions that keep the project's lists in line with its drawings.
    public class ProjectTests
    {
        public ProjectTests()
        {
            ProgramHost.Start();
        }

        /// <summary>
        /// Runs the action; a modal form that <paramref name="answer"/> takes (returns true) is
        /// answered by it, any other modal form is closed and its text kept in Dialogs.
        /// </summary>
        internal static void Answering(Func<Form, bool> answer, Action action)
        {
            ProgramHost.Answer = answer;
            try { ProgramHost.WithDialogsClosed(action); }
            finally { ProgramHost.Answer = null; }
        }

        /// <summary>Types the path into the host's file dialog and presses Open.</summary>
        internal static bool ChooseFile(Form f, string path)
        {
            List<Control> all = Descendants(f).ToList();
            ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown);
            Button open = all.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
            if (name == null || open == null) return false;
            name.Text = path;
            open.PerformClick();
            return true;
        }

        private static IEnumerable<Control> Descendants(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));

        /// <summary>
        /// Makes the demo project current again (GlobalBC and memory) with Plan1 open and active,
        /// as the other tests expect it.
        /// </summary>
        internal static void RestoreDemo()
        {
            ProgramHost.CloseForms();
            XmlDocument bc = new XmlDocument();
            bc.Load(Globals.GlobalBC);
            bc.SelectSingleNode("//project_list").InnerXml = "<project><project_name>Demo</project_name><project_folder>" + ProgramHost.ProjectPath + "</project_folder></project>";
            bc.SelectSingleNode("//current_project").InnerText = ProgramHost.ProjectPath;
            bc.Save(Globals.GlobalBC);
            Globals.xmlGlobalBC.Load(Globals.GlobalBC);
            AcadApp.DocumentManager.Open(ProgramHost.DrawingPath, false);
            if (Globals.project_path != ProgramHost.ProjectPath || !Globals.project_is_started)
                Globals.StartProject(false);
            if (!Globals.project_is_started || ProgramHost.Document.Name != ProgramHost.DrawingPath)
                throw new InvalidOperationException("demo project not restored");
        }

        /// <summary>
        /// Places the catalogue's smoke detector (IP_212_1) in Plan1 as the program places it
        /// (block from the install folder, UGO record in its extension dictionary), saves the
        /// drawing and reads it into the project's lists. Returns the block's handle (decimal).
        /// </summary>
        internal static string InsertSavedDevice(double x, double y)
        {
            Document doc = ProgramHost.Document;
            XmlNode eq = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='2100000001']");
            XmlNode file = eq.SelectSingleNode("files/*[@file_type='3']");
            string block = file.Attributes["name"].Value.Replace("-", "_").Replace(".dwg", "");
            string handle;
            using (doc.LockDocument())
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectId id = BaseUtils.InsertBlockAtPoint(doc, tr, new Point3d(x, y, 0), block, Globals.install_path + "\\Blocks\\" + block + ".dwg",
                    file.Attributes["hash"].Value, XmlUtils.GetAttributValue(eq, "layer"), 1, 0);
                BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                handle = br.Handle.Value.ToString();
                string xml = "<ugo equipment_id=\"2100000001\" handle=\"" + handle + "\" acronym=\"ИП\" position_number=\"1\" position_type=\"simple\" position_name=\"ИП1\" path=\"\" radiochannel=\"none\" />";
                BaseUtils.SetXrecordByObject(tr, br, Globals.KeyUGO, new ResultBuffer(new TypedValue(1, xml)));
                tr.Commit();
            }
            BaseUtils.SaveDocument(doc);
            BaseUtils.ReadOneDwgFile(doc.Name, true);
            return handle;
        }

        /// <summary>Runs a plain host command (not the plug-in's) in the active drawing.</summary>
        internal static void UserCommand(string name, Action<Transaction, Database> body)
        {
            Document doc = ProgramHost.Document;
            CommandLine.Run(doc, name, () =>
            {
                using (doc.LockDocument())
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    body(tr, doc.Database);
                    tr.Commit();
                }
            });
        }

        internal static ObjectId IdOf(string handle) => BaseUtils.GetObjectIDByHandle(ProgramHost.Document.Database, handle);

        /// <summary>Erases the objects as the user does (ERASE) and saves Plan1 again.</summary>
        internal static void EraseAndSave(params string[] handles)
        {
            UserCommand("ERASE", (tr, db) =>
            {
                foreach (string h in handles)
                {
                    ObjectId id = IdOf(h);
                    if (id != ObjectId.Null && !id.IsErased) tr.GetObject(id, OpenMode.ForWrite).Erase();
                }
            });
            BaseUtils.SaveDocument(ProgramHost.Document);
        }

        // ---------------------------------------------------------------- start and stop

        [Fact]
        public void Terminate_StopsTheProjectAndUnhooksTheDocumentEvents()
        {
            Document plan = ProgramHost.Document;
            try
            {
                ProgramHost.Commands.Terminate();
                Assert.False(Globals.project_is_started);
                Assert.False(Globals.aTimer.Enabled);
                Assert.Empty(Globals.DwgList);

                // DocumentActivated no longer reaches BaseUtils.OnDocumentActivated.
                Globals.ChangedDocuments.Add(plan.Name);
                Document other = AcadApp.DocumentManager.Add("");
                AcadApp.DocumentManager.MdiActiveDocument = plan;
                Assert.Contains(plan.Name, Globals.ChangedDocuments);
                other.CloseAndDiscard();
            }
            finally
            {
                Globals.ChangedDocuments.Clear();
                ProgramHost.WithDialogsClosed(() => ProgramHost.Commands.Initialize());
                // Terminate leaves the COLORTHEME handler subscribed; keep it once.
                AcadApp.SystemVariableChanged -= ProgramHost.Commands.VariableChanged;
                RestoreDemo();
            }
            Assert.True(Globals.aTimer.Enabled);
        }

        // ---------------------------------------------------------------- reading drawings

        [Fact]
        public void ProjectDrawingClosedUnsaved_IsReadAgainFromItsFile()
        {
            string handle = InsertSavedDevice(50, 50);
            Document other = AcadApp.DocumentManager.Add("");
            try
            {
                Document plan = AcadApp.DocumentManager.Open(ProgramHost.DrawingPath, false);
                // The lists drift from the file, and the drawing has unsaved changes.
                Globals.UgoList.RemoveAll(u => u.Handle == handle);
                using (plan.LockDocument())
                using (Transaction tr = plan.TransactionManager.StartTransaction())
                {
                    ((BlockReference)tr.GetObject(IdOf(handle), OpenMode.ForWrite)).Position = new Point3d(60, 60, 0);
                    tr.Commit();
                }
                plan.CloseAndDiscard();
                UgoRecord ugo = Globals.UgoList.Find(u => u.Handle == handle);
                Assert.NotNull(ugo);
                Assert.Equal(new Point3d(50, 50, 0), ugo.Position);
                Assert.Empty(Globals.NotSavedDocuments);

                // A drawing outside the project is not read.
                int count = Globals.UgoList.Count;
                using (other.LockDocument())
                using (Transaction tr = other.TransactionManager.StartTransaction())
                {
                    var ms = (BlockTableRecord)tr.GetObject(other.Database.CurrentSpaceId, OpenMode.ForWrite);
                    var line = new Line(Point3d.Origin, new Point3d(1, 1, 0));
                    ms.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                    tr.Commit();
                }
                AcadApp.DocumentManager.Open(ProgramHost.DrawingPath, false);
                other.CloseAndDiscard();
                Assert.Equal(count, Globals.UgoList.Count);
            }
            finally
            {
                if (AcadApp.DocumentManager.Cast<Document>().Contains(other)) other.CloseAndDiscard();
                RestoreDemo();
                EraseAndSave(handle);
            }
            Assert.DoesNotContain(Globals.UgoList, u => u.Handle == handle);
        }

        [Fact]
        public void ProjectDrawingReadAgain_IsNotWrittenAgain()
        {
            CableTests.InsertDevices("2100000002", "100,300");
            string handle = Globals.UgoList.Last().Handle;
            CableTests.DrawLineFrom("100,300", "600,300");
            string line = Globals.LineList.Last().Handle;
            try
            {
                BaseUtils.SaveDocument(ProgramHost.Document);
                BaseUtils.ReadOneDwgFile(ProgramHost.DrawingPath, true);
                DateTime written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc(ProgramHost.DrawingPath, written);
                BaseUtils.ReadOneDwgFile(ProgramHost.DrawingPath, true);
                Assert.Equal(written, File.GetLastWriteTimeUtc(ProgramHost.DrawingPath));
            }
            finally
            {
                EraseAndSave(handle, line);
            }
        }

        // ---------------------------------------------------------------- drawing events

        [Fact]
        public void ErasingADeviceBlock_RemovesItsRecord()
        {
            string handle = InsertSavedDevice(10, 10);
            Assert.Contains(Globals.UgoList, u => u.Handle == handle);
            EraseAndSave(handle);
            Assert.DoesNotContain(Globals.UgoList, u => u.Handle == handle);
        }

        [Fact]
        public void CopyingADeviceBlock_GivesTheCopyItsOwnRecord()
        {
            string handle = InsertSavedDevice(20, 20);
            string copy = null;
            try
            {
                UserCommand("COPY", (tr, db) =>
                {
                    var ids = new ObjectIdCollection { IdOf(handle) };
                    var map = new IdMapping();
                    db.DeepCloneObjects(ids, db.CurrentSpaceId, map, false);
                    ObjectId cloneId = map[IdOf(handle)].Value;
                    var clone = (BlockReference)tr.GetObject(cloneId, OpenMode.ForWrite);
                    clone.Position = new Point3d(30, 20, 0);
                    copy = clone.Handle.Value.ToString();
                });
                Assert.NotEqual(handle, copy);
                UgoRecord rec = Globals.UgoList.Find(u => u.Handle == copy);
                Assert.NotNull(rec);
                Assert.Single(Globals.UgoList, u => u.Handle == handle);
                Assert.Contains("handle=\"" + copy + "\"", rec.XmlContent);
                Assert.NotEqual(Globals.UgoList.Find(u => u.Handle == handle).PositName, rec.PositName);
            }
            finally
            {
                EraseAndSave(handle, copy ?? handle);
            }
            Assert.DoesNotContain(Globals.UgoList, u => u.Handle == copy);
        }

        [Fact]
        public void ChangesMadeOutsideAUserCommand_AreNotTreatedAsUserEdits()
        {
            // The program's own commands (tordezo-...) keep their records themselves.
            string handle = InsertSavedDevice(40, 40);
            try
            {
                Document doc = ProgramHost.Document;
                CommandLine.Run(doc, "TORDEZO-REGEN", () =>
                {
                    using (doc.LockDocument())
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        tr.GetObject(IdOf(handle), OpenMode.ForWrite).Erase();
                        tr.Commit();
                    }
                });
                Assert.Contains(Globals.UgoList, u => u.Handle == handle);
            }
            finally
            {
                BaseUtils.ReadOneDwgFile(ProgramHost.DrawingPath, true);
                EraseAndSave(handle);
                BaseUtils.ReadOneDwgFile(ProgramHost.DrawingPath, true);
            }
            Assert.DoesNotContain(Globals.UgoList, u => u.Handle == handle);
        }

        // ---------------------------------------------------------------- open, create, edit and delete

        [Fact]
        public void ProjectOpen_OpensTheListedProject()
        {
            try
            {
                BaseUtils.CloseProject();
                var f = new FrmProjectOpen();
                ProgramHost.WithDialogsClosed(() => f.Show());
                var grid = Field<DataGridView>(f, "dgvDwg");
                Assert.Equal(ProgramHost.ProjectPath, grid[2, 0].Value);
                ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnOpen").PerformClick());
                Assert.True(Globals.project_is_started);
                Assert.Equal(ProgramHost.ProjectPath, Globals.project_path);
                Assert.Contains("Plan1.dwg", Globals.DwgList);
                Assert.Contains(ProgramHost.ProjectPath, File.ReadAllText(Globals.GlobalBC).Split(new[] { "<current_project>" }, 0)[1]);
                Assert.NotNull(ProgramHost.Form<FrmProjectManager>());
            }
            finally
            {
                RestoreDemo();
            }
        }

        [Fact]
        public void ProjectOpen_OpensAProjectFromItsFile()
        {
            string moved = Path.Combine(ProgramHost.Root, "Moved");
            Directory.CreateDirectory(moved + "/Dwg");
            File.Copy(ProgramHost.ProjectPath + "/BCP.bcad", moved + "/BCP.bcad");
            File.Copy(ProgramHost.DrawingPath.Replace('\\', '/'), moved + "/Dwg/Plan1.dwg");
            try
            {
                var f = new FrmProjectOpen();
                f.Show();
                Answering(d => ChooseFile(d, moved + "/BCP.bcad"), () => Field<ToolStripButton>(f, "btnAddProject").PerformClick());
                Assert.Equal(moved, Globals.project_path);
                Assert.True(Globals.project_is_started);
                XmlDocument bc = new XmlDocument();
                bc.Load(Globals.GlobalBC);
                Assert.Equal(moved, bc.SelectSingleNode("//project_list/project[1]/project_folder").InnerText);
                Assert.Equal(moved, bc.SelectSingleNode("//current_project").InnerText);
                // The project file follows the folder it was found in.
                XmlDocument bcad = new XmlDocument();
                bcad.Load(moved + "/BCP.bcad");
                Assert.Equal(moved, bcad.SelectSingleNode("//project_folder").InnerText);
            }
            finally
            {
                RestoreDemo();
            }
        }

        [Fact]
        public void ProjectCreate_MakesTheFolderTheProjectFileAndStartsIt()
        {
            try
            {
                var f = new FrmProjectCreate();
                ProgramHost.WithDialogsClosed(() => f.Show());
                Field<TextBox>(f, "edtProjectFolder").Text = ProgramHost.Root;
                Field<TextBox>(f, "edtProjectName").Text = "Новый";
                ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnCreate").PerformClick());
                string dir = ProgramHost.Root + "\\Новый";
                Assert.True(Directory.Exists(dir + "\\Dwg"));
                Assert.True(File.Exists(dir + "\\Xml\\bcad.xml"));
                XmlDocument bcad = new XmlDocument();
                bcad.Load(dir + "\\BCP.bcad");
                Assert.Equal("Новый", bcad.SelectSingleNode("//project_name").InnerText);
                Assert.Equal(dir, Globals.project_path);
                Assert.True(Globals.project_is_started);
                Assert.Equal(dir, Globals.xmlGlobalBC.SelectSingleNode("//current_project").InnerText);
                Assert.NotNull(ProgramHost.Form<FrmProjectManager>());

                // A second project of the same name in the same place is refused.
                var again = new FrmProjectCreate();
                ProgramHost.WithDialogsClosed(() => again.Show());
                Field<TextBox>(again, "edtProjectFolder").Text = ProgramHost.Root;
                Field<TextBox>(again, "edtProjectName").Text = "Новый";
                ProgramHost.WithDialogsClosed(() => Field<Button>(again, "btnCreate").PerformClick());
                Assert.Contains(ProgramHost.Dialogs, d => d.Contains("уже есть проект"));
                Assert.False(again.IsOK);
            }
            finally
            {
                RestoreDemo();
            }
        }

        [Fact]
        public void ProjectEdit_RenamesTheProjectInTheListAndItsFile()
        {
            string bcadPath = ProgramHost.ProjectPath + "\\BCP.bcad";
            string bcadText = File.ReadAllText(bcadPath);
            try
            {
                var f = new FrmProjectOpen();
                ProgramHost.WithDialogsClosed(() => f.Show());
                Answering(d =>
                {
                    if (!(d is FrmProjectEdit)) return false;
                    Field<TextBox>(d, "edtProjectName").Text = "Переименован";
                    Field<Button>(d, "btnSave").PerformClick();
                    return true;
                }, () => Field<ToolStripButton>(f, "btnEditProject").PerformClick());
                Assert.Equal("Переименован", Field<DataGridView>(f, "dgvDwg")[1, 0].Value);
                Assert.Equal("Переименован", Globals.xmlGlobalBC.SelectSingleNode("//project[project_folder='" + ProgramHost.ProjectPath + "']/project_name").InnerText);
                XmlDocument bcad = new XmlDocument();
                bcad.Load(bcadPath);
                Assert.Equal("Переименован", bcad.SelectSingleNode("//project_name").InnerText);
            }
            finally
            {
                File.WriteAllText(bcadPath, bcadText);
                RestoreDemo();
            }
        }

        [Fact]
        public void ProjectDelete_RemovesTheProjectFromTheListAndFromDisk()
        {
            string other = Path.Combine(ProgramHost.Root, "Other");
            Directory.CreateDirectory(other + "/Dwg");
            File.WriteAllText(other + "/BCP.bcad", "<project><project_name>Other</project_name></project>");
            XmlElement p = Globals.xmlGlobalBC.CreateElement("project");
            p.InnerXml = "<project_name>Other</project_name><project_folder>" + other + "</project_folder>";
            Globals.xmlGlobalBC.SelectSingleNode("//project_list").PrependChild(p);
            Globals.xmlGlobalBC.Save(Globals.GlobalBC);
            try
            {
                var f = new FrmProjectOpen();
                ProgramHost.WithDialogsClosed(() => f.Show());
                var grid = Field<DataGridView>(f, "dgvDwg");
                Assert.Equal(other, grid[2, 0].Value);
                grid.CurrentCell = grid[1, 0];
                Answering(d =>
                {
                    if (!(d is FrmProjectDelete)) return false;
                    Field<CheckBox>(d, "cbDeleteFiles").Checked = true;
                    Field<Button>(d, "btnDelete").PerformClick();
                    return true;
                }, () => Field<ToolStripButton>(f, "btnDeleteProject").PerformClick());
                Assert.False(Directory.Exists(other));
                Assert.Equal("none", Globals.project_path);
                XmlDocument bc = new XmlDocument();
                bc.Load(Globals.GlobalBC);
                Assert.Null(bc.SelectSingleNode("//project[project_folder='" + other + "']"));
                Assert.Equal("none", bc.SelectSingleNode("//current_project").InnerText);
                Assert.Equal(1, grid[0, 0].Value);
                Assert.Equal(ProgramHost.ProjectPath, grid[2, 0].Value);

                // Cancel leaves everything in place.
                grid.CurrentCell = grid[1, 0];
                Answering(d => false, () => Field<ToolStripButton>(f, "btnDeleteProject").PerformClick());
                Assert.True(Directory.Exists(ProgramHost.ProjectPath));
                Assert.Equal(1, grid.RowCount);
            }
            finally
            {
                RestoreDemo();
            }
        }

        [Fact]
        public void ProjectManager_ListsTheDrawingsAndAddsOne()
        {
            string bcadPath = ProgramHost.ProjectPath + "\\BCP.bcad";
            string bcadText = File.ReadAllText(bcadPath);
            string outside = Path.Combine(ProgramHost.Root, "Plan2.dwg");
            using (Database db = new Database(true, true)) db.SaveAs(outside, DwgVersion.Current);
            try
            {
                var f = new FrmProjectManager();
                ProgramHost.WithDialogsClosed(() => f.Show());
                var grid = Field<DataGridView>(f, "dgvDwg");
                Assert.Equal(1, grid.RowCount);
                Assert.Equal("Plan1.dwg", grid[1, 0].Value);
                Assert.Equal("1:100", grid[3, 0].Value);

                Answering(d => ChooseFile(d, outside), () => Field<ToolStripButton>(f, "btnAddDwg").PerformClick());
                Assert.Equal(2, grid.RowCount);
                Assert.Contains("Plan2.dwg", Globals.DwgList);
                Assert.True(File.Exists(ProgramHost.ProjectPath + "\\Dwg\\Plan2.dwg"));
                Assert.Contains("Plan2.dwg", XmlUtils.GetDwgList());
            }
            finally
            {
                File.WriteAllText(bcadPath, bcadText);
                File.Delete(ProgramHost.ProjectPath + "\\Dwg\\Plan2.dwg");
                Globals.DwgList.Remove("Plan2.dwg");
                ProgramHost.CloseForms();
            }
        }

        // ---------------------------------------------------------------- close

        [Fact]
        public void ProjectClose_ClosesTheDrawingsAndTheProject()
        {
            Document other = AcadApp.DocumentManager.Add("");
            try
            {
                AcadApp.DocumentManager.Open(ProgramHost.DrawingPath, false);
                BaseUtils.SaveDocument(ProgramHost.Document);
                ProgramHost.Run("tordezo-project-close");
                Assert.DoesNotContain(AcadApp.DocumentManager.Cast<Document>(), d => d.Name == ProgramHost.DrawingPath);
                Assert.Contains(other, AcadApp.DocumentManager.Cast<Document>());
                Assert.Equal("none", Globals.project_path);
                Assert.False(Globals.project_is_started);
                XmlDocument bc = new XmlDocument();
                bc.Load(Globals.GlobalBC);
                Assert.Equal("none", bc.SelectSingleNode("//current_project").InnerText);
            }
            finally
            {
                RestoreDemo();
                other.CloseAndDiscard();
            }
        }

        [Fact]
        public void ProjectCloseDialog_SavesTheTickedDrawingsAndClosesTheProject()
        {
            // The dialog CloseAll opens for drawings changed since their last save.
            string handle = InsertSavedDevice(80, 80);
            try
            {
                Document plan = ProgramHost.Document;
                using (plan.LockDocument())
                using (Transaction tr = plan.TransactionManager.StartTransaction())
                {
                    ((BlockReference)tr.GetObject(IdOf(handle), OpenMode.ForWrite)).Position = new Point3d(85, 80, 0);
                    tr.Commit();
                }
                var f = new FrmProjectClose { DwgList = new List<string> { plan.Name } };
                ProgramHost.WithDialogsClosed(() => f.Show());
                Assert.True(Field<CheckedListBox>(f, "checkedListBoxDwgs").GetItemChecked(0));
                ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnOk").PerformClick());
                Assert.Equal("none", Globals.project_path);
                Assert.False(Globals.project_is_started);
                Assert.DoesNotContain(AcadApp.DocumentManager.Cast<Document>(), d => d.Name == ProgramHost.DrawingPath);
                RestoreDemo();
                Assert.Equal(new Point3d(85, 80, 0), Globals.UgoList.Find(u => u.Handle == handle).Position);
            }
            finally
            {
                RestoreDemo();
                EraseAndSave(handle);
            }
        }

        // ---------------------------------------------------------------- save and backup

        [Fact]
        public void ProjectSave_WritesTheChangedDrawing()
        {
            string handle = InsertSavedDevice(90, 90);
            try
            {
                Document plan = ProgramHost.Document;
                using (plan.LockDocument())
                using (Transaction tr = plan.TransactionManager.StartTransaction())
                {
                    ((BlockReference)tr.GetObject(IdOf(handle), OpenMode.ForWrite)).Position = new Point3d(95, 90, 0);
                    tr.Commit();
                }
                ProgramHost.Run("tordezo-project-save");
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(ProgramHost.DrawingPath, FileOpenMode.OpenForReadAndAllShare, true, "");
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                        Assert.Equal(new Point3d(95, 90, 0), ((BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, handle), OpenMode.ForRead)).Position);
                }
            }
            finally
            {
                EraseAndSave(handle);
            }
        }

        [Fact]
        public void BackupTimer_ZipsTheProjectAndKeepsBackupCountArchives()
        {
            int count = Globals.BackupCount;
            string backups = Path.Combine(ProgramHost.ProjectPath, "Backups");
            MethodInfo tick = typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                Globals.BackupCount = 1;
                tick.Invoke(Globals.aTimer, new object[] { EventArgs.Empty });
                System.Threading.Thread.Sleep(1100);
                tick.Invoke(Globals.aTimer, new object[] { EventArgs.Empty });
                string zip = Assert.Single(Directory.GetFiles(backups, "*.zip"));
                using (var archive = new System.IO.Compression.ZipArchive(File.OpenRead(zip)))
                    Assert.Contains(archive.Entries, e => e.FullName.Replace('\\', '/') == "Dwg/Plan1.dwg");
                Assert.False(Directory.Exists(Path.Combine(backups, "temp")));
            }
            finally
            {
                Globals.BackupCount = count;
                if (Directory.Exists(backups)) Directory.Delete(backups, true);
            }
        }

        // ---------------------------------------------------------------- project check

        [Fact]
        public void ProjectCheck_ListsADeviceWithoutALine()
        {
            string handle = InsertSavedDevice(90, 90);
            try
            {
                ProgramHost.Run("tordezo-project-check");
                FrmProjectCheck f = ProgramHost.Form<FrmProjectCheck>();
                // "uncheck all" leaves no drawing to check, "check all" ticks them again
                Field<ToolStripButton>(f, "btnUnCheckAll").PerformClick();
                Assert.False(Field<Button>(f, "btnVerify").Enabled);
                Field<ToolStripButton>(f, "btnCheckAll").PerformClick();
                ProgramHost.WithDialogsClosed(() => Field<Button>(f, "btnVerify").PerformClick());
                FrmErrorList list = ProgramHost.Form<FrmErrorList>();
                Assert.NotNull(list);
                Assert.Contains(list.ErrorList, e => e.Handle == handle && e.DwgName == ProgramHost.DrawingPath);
                DataGridView grid = Field<DataGridView>(list, "dgvErrorList");
                Assert.True(grid.RowCount > 0);
                // Find (as a double-click) zooms to the device: the placeholder symbol has extents
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[4].Value.ToString() == handle).Selected = true;
                int written = ProgramHost.Output.ToString().Length;
                Field<Button>(list, "btnFind").PerformClick();
                Assert.DoesNotContain("error", ProgramHost.Output.ToString().Substring(written));
                Point2d center = ProgramHost.Document.Editor.GetCurrentView().CenterPoint;
                Assert.True(center.GetDistanceTo(new Point2d(90, 90)) < 1, center.ToString());
            }
            finally
            {
                ProgramHost.CloseForms();
                RestoreDemo();
                EraseAndSave(handle);
            }
        }

        [Fact]
        public void ProjectCheck_ListsAnUnreadableDrawing_AndFindOnItDoesNothing_AndSavesARepairInADrawingNotOpen()
        {
            string bcadPath = ProgramHost.ProjectPath + "\\BCP.bcad";
            string bcadText = File.ReadAllText(bcadPath);
            string broken = Path.Combine(ProgramHost.Root, "Broken.dwg");
            File.WriteAllText(broken, "not a drawing");
            // a drawing that is not open, with a cable segment of no length, which the check erases
            string shortLine = Path.Combine(ProgramHost.Root, "Short.dwg"), handle;
            using (Database db = new Database(true, true))
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Line line = new Line(new Point3d(10, 10, 0), new Point3d(10, 10, 0));
                    ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite)).AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                    BaseUtils.SetXrecordByObject(tr, line, Globals.KeyCabel, new ResultBuffer(new TypedValue(1, "<cable line_name=\"ШС9\" type=\"alarm_loop\" id=\"0\" />")));
                    handle = line.Handle.Value.ToString();
                    tr.Commit();
                }
                db.SaveAs(shortLine, Globals.DwgVersionTelrovex);
            }
            try
            {
                var manager = new FrmProjectManager();
                ProgramHost.WithDialogsClosed(() => manager.Show());
                Answering(d => ChooseFile(d, broken), () => Field<ToolStripButton>(manager, "btnAddDwg").PerformClick());
                Answering(d => ChooseFile(d, shortLine), () => Field<ToolStripButton>(manager, "btnAddDwg").PerformClick());
                ProgramHost.CloseForms();
                ProgramHost.Run("tordezo-project-check");
                ProgramHost.WithDialogsClosed(() => Field<Button>(ProgramHost.Form<FrmProjectCheck>(), "btnVerify").PerformClick());
                FrmErrorList list = ProgramHost.Form<FrmErrorList>();
                Assert.NotNull(list);
                DataGridViewRow row = Field<DataGridView>(list, "dgvErrorList").Rows.Cast<DataGridViewRow>()
                    .Single(r => r.Cells[2].Value.ToString() == "Не удалось проверить чертеж");
                Assert.Equal("Broken.dwg", row.Cells[0].Value);
                row.Selected = true;
                Field<Button>(list, "btnFind").PerformClick();
                Assert.Equal(ProgramHost.DrawingPath, ProgramHost.Document.Name);
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(ProgramHost.ProjectPath + "\\Dwg\\Short.dwg", FileShare.Read, true, "");
                    ObjectId id = BaseUtils.GetObjectIDByHandle(db, handle);
                    Assert.True(id.IsNull || id.IsErased);
                }
            }
            finally
            {
                ProgramHost.CloseForms();
                File.WriteAllText(bcadPath, bcadText);
                File.Delete(ProgramHost.ProjectPath + "\\Dwg\\Broken.dwg");
                BaseUtils.ClearGlobalList(ProgramHost.ProjectPath + "\\Dwg\\Short.dwg");
                File.Delete(ProgramHost.ProjectPath + "\\Dwg\\Short.dwg");
                Globals.DwgList.Remove("Broken.dwg");
                Globals.DwgList.Remove("Short.dwg");
                RestoreDemo();
            }
        }

        // ---------------------------------------------------------------- project drawings only

        [Fact]
        public void CommandsNeedingAProjectDrawing_RefuseAnotherDrawing()
        {
            Document other = AcadApp.DocumentManager.Add("");
            try
            {
                ProgramHost.Run("tordezo-find-ugo");
                Assert.Contains(ProgramHost.Dialogs, d => d.Contains("Текущий DWG-файл не является частью открытого проекта"));
                Assert.Null(ProgramHost.Form<FindUGO>());

                // Project-wide commands only need the project.
                ProgramHost.Run("tordezo-project-check");
                Assert.Empty(ProgramHost.Dialogs);
                Assert.NotNull(ProgramHost.Form<FrmProjectCheck>());
                ProgramHost.CloseForms();

                BaseUtils.CloseProject();
                ProgramHost.Run("tordezo-project-check");
                Assert.Contains(ProgramHost.Dialogs, d => d.Contains("сначала создайте новый проект"));
            }
            finally
            {
                ProgramHost.CloseForms();
                RestoreDemo();
                other.CloseAndDiscard();
            }
        }

        // ---------------------------------------------------------------- sign-in

        [Fact]
        public void Login_OpensTheSignInWindowWithoutCallingTheServer()
        {
            string login = Globals.login;
            try
            {
                Globals.login = "user@mail.test";
                Globals.Connection_successful = false;
                ProgramHost.Run("tordezo-login");
                Autification f = ProgramHost.Form<Autification>();
                Assert.NotNull(f);
                Assert.Equal("user@mail.test", Field<TextBox>(f, "text_log").Text);
                Assert.Equal("Ошибка соединения", Field<Label>(f, "log_err").Text);
                Assert.Equal("", Globals.hash_code);
            }
            finally
            {
                Globals.login = login;
                ProgramHost.CloseForms();
            }
        }

        // ---------------------------------------------------------------- menu and view

        [Fact]
        public void Cui_LoadsTheMenuAndReloadsItOnAColourThemeChange()
        {
            string cuix = Globals.install_path + "\\bin\\TelroVex.cuix";
            try
            {
                ProgramHost.Run("Tordezo-CUI");
                var main = new Autodesk.AutoCAD.Customization.CustomizationSection("acad.cuix");
                Assert.Contains(cuix, main.PartialCuiFiles);
                int before = ProgramHost.Output.ToString().Split(new[] { "Меню TelroVex выгружено." }, 0).Length;
                AcadApp.SetSystemVariable("COLORTHEME", Convert.ToInt16(AcadApp.GetSystemVariable("COLORTHEME")) == 0 ? 1 : 0);
                Assert.Equal(before + 1, ProgramHost.Output.ToString().Split(new[] { "Меню TelroVex выгружено." }, 0).Length);
                Assert.Single(main.PartialCuiFiles, cuix);
            }
            finally
            {
                AcadApp.SetSystemVariable("COLORTHEME", 0);
            }
        }

        // ---------------------------------------------------------------- view commands

        [Fact]
        public void FixZoom_SetsTheViewHeightFromTheDrawingScale()
        {
            ProgramHost.Run("FixZoom");
            using (ViewTableRecord v = ProgramHost.Document.Editor.GetCurrentView())
            {
                Assert.Equal(100 * 100, v.Height, 6);
                Assert.Equal(100 * 100 * 1.9, v.Width, 6);
            }
            ProgramHost.Run("UnFixZoom");
            using (ViewTableRecord v = ProgramHost.Document.Editor.GetCurrentView())
            {
                Assert.Equal(100, v.Height, 6);
                Assert.Equal(100, v.Width, 6);
            }
        }

        [Fact]
        public void FrameOffOn_SetTheImageFrameOfTheDrawing()
        {
            ProgramHost.Run("Tordezo-FrameOff");
            Assert.Equal(FrameSetting.ImageFrameOff, ImageFrame());
            ProgramHost.Run("Tordezo-FrameOn");
            Assert.Equal(FrameSetting.ImageFrameAbove, ImageFrame());
        }

        private static FrameSetting ImageFrame()
        {
            Database db = ProgramHost.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                return ((RasterVariables)tr.GetObject(dict.GetAt("ACAD_IMAGE_VARS"), OpenMode.ForRead)).ImageFrame;
            }
        }

        [Fact]
        public void I_ResetsTheUcsToWorld()
        {
            ProgramHost.Document.Editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(5, 5, 0));
            ProgramHost.Run("I");
            Assert.Equal(new Point3d(1, 2, 0), new Point3d(1, 2, 0).TransformBy(ProgramHost.Document.Editor.CurrentUserCoordinateSystem));
        }

        [Fact]
        public void SetMM_SetsMillimetreUnits()
        {
            AcadApp.SetSystemVariable("MEASUREMENT", 0);
            AcadApp.SetSystemVariable("INSUNITS", 1);
            AcadApp.SetSystemVariable("LUPREC", 4);
            ProgramHost.Run("setMM");
            Assert.Equal(1, Convert.ToInt32(AcadApp.GetSystemVariable("MEASUREMENT")));
            Assert.Equal(4, Convert.ToInt32(AcadApp.GetSystemVariable("INSUNITS")));
            Assert.Equal(2, Convert.ToInt32(AcadApp.GetSystemVariable("LUNITS")));
            Assert.Equal(2, Convert.ToInt32(AcadApp.GetSystemVariable("LUPREC")));
        }

        // ---------------------------------------------------------------- debug commands

        [Fact]
        public void ChangeAndPrintXrecord_RoundTripOnASelectedEntity()
        {
            Document doc = ProgramHost.Document;
            string handle;
            using (doc.LockDocument())
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                var line = new Line(Point3d.Origin, new Point3d(5, 0, 0));
                ms.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                handle = line.Handle.ToString();
                tr.Commit();
            }
            try
            {
                ProgramHost.Run("my_change_xrecord", "BlockData", "<block handle=\"77\" />", handle, "");
                ProgramHost.Run("my_print_xrecord", "BlockData", handle, "");
                Assert.Contains("XML Content: <block handle=\"77\" />", ProgramHost.Output.ToString());

                ProgramHost.Run("my_change_xrecord", "BlockData", "<block handle=\"78\" />", handle, "");
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    ResultBuffer rb = BaseUtils.GetXrecordByObject(tr, tr.GetObject(BaseUtils.GetObjectIDByHandle(doc.Database, Convert.ToInt64(handle, 16).ToString()), OpenMode.ForRead), "BlockData");
                    Assert.Equal("<block handle=\"78\" />", rb.AsArray()[0].Value);
                }
            }
            finally
            {
                using (doc.LockDocument())
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    tr.GetObject(BaseUtils.GetObjectIDByHandle(doc.Database, Convert.ToInt64(handle, 16).ToString()), OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
            }
        }

        [Fact]
        public void FindParent_ListsTheBlocksWhoseBlockDataNamesTheHandle()
        {
            string handle = InsertSavedDevice(100, 100);
            Document doc = ProgramHost.Document;
            try
            {
                using (doc.LockDocument())
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    BaseUtils.SetXrecordByObject(tr, tr.GetObject(IdOf(handle), OpenMode.ForRead), "BlockData", new ResultBuffer(new TypedValue(1, "<block handle=\"4242\" />")));
                    tr.Commit();
                }
                ProgramHost.Run("my_FindParent", "4242");
                Assert.Contains("/4242 - 100,100,0", ProgramHost.Output.ToString());
            }
            finally
            {
                EraseAndSave(handle);
            }
        }

        [Fact]
        public void Aaa_PrintsTheHandlesOnlyInDebugMode()
        {
            XmlNode debug = Globals.xmlSettings.SelectSingleNode("//common/debug_mode");
            Document doc = ProgramHost.Document;
            string handle;
            using (doc.LockDocument())
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                var line = new Line(Point3d.Origin, new Point3d(5, 0, 0));
                ms.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                handle = line.Handle.ToString();
                tr.Commit();
            }
            try
            {
                string value = Convert.ToInt64(handle, 16).ToString();
                ProgramHost.Run("aaa", handle, "");
                Assert.DoesNotContain(" - " + handle + " - " + value, ProgramHost.Output.ToString());
                debug.InnerText = "true";
                ProgramHost.Run("aaa", handle, "");
                Assert.Contains(" - " + handle + " - " + value, ProgramHost.Output.ToString());
            }
            finally
            {
                debug.InnerText = "false";
                using (doc.LockDocument())
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    tr.GetObject(BaseUtils.GetObjectIDByHandle(doc.Database, Convert.ToInt64(handle, 16).ToString()), OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
            }
        }
    }
}
