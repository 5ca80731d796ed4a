/*
 * Exercises the options window and the stored sign-in against the real settings file through
 * ProgramHost. Each test copies the file's text first and, in its finally, writes it back and
 * reloads Globals.xmlSettings. The in-memory timer and backup count are put back the same way, so
 * edits made here do not reach other tests. Changes are made as a user would, through the property
 * grid, grid cells and buttons, and are checked by reading the saved file fresh with Load. Reload
 * unloads and initializes the plug-in again, so the sign-in test can show values coming back from
 * the file.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex.Tests
{
    // The settings file: what the options window and the sign-in keep in Settings.xml.
    public class SettingsTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so Start is called before each one.
        /// </summary>
        public SettingsTests()
        {
            ProgramHost.Start();
        }

        [Fact]
        public void ProgramOptions_RefusesTextAsANumber_SavesAChangedSettingAndSetsTheBackupTimer()
        {
            string settings = File.ReadAllText(Globals.ProjectSettings);
            // The timer interval and backup count live in memory as well as in the file, so both
            // are kept here for the finally.
            int interval = Globals.aTimer.Interval, count = Globals.BackupCount;
            try
            {
                ProgramHost.Run("tordezo-program-options");
                FrmProjectSettings f = ProgramHost.Form<FrmProjectSettings>();
                Assert.NotNull(f);
                PropertyGrid general = ProgramHost.Field<PropertyGrid>(f, "pgGeneral");
                // Text in an integer setting must be refused with a message box. WithDialogsClosed
                // dismisses it so the test can go on, and Dialogs still holds its text.
                ProgramHost.WithDialogsClosed(() => ProgramHost.GridText(general, "backup_interval", "abc"));
                Assert.Contains(ProgramHost.Dialogs, d => d.Contains("Введите целое число"));
                ProgramHost.GridText(general, "backup_interval", "7");
                ProgramHost.GridText(general, "backup_count", "3");
                ProgramHost.WithDialogsClosed(() => ProgramHost.Field<Button>(f, "btnSave").PerformClick());

                XmlDocument saved = Load(Globals.ProjectSettings);
                Assert.Equal("7", saved.SelectSingleNode("//common/backup_interval").InnerText);
                Assert.Equal("3", saved.SelectSingleNode("//common/backup_count").InnerText);
                // The setting is in minutes and the timer in milliseconds: 7 becomes 7 × 60000 =
                // 420000 ms.
                Assert.Equal(7 * 60000, Globals.aTimer.Interval);
                Assert.Equal(3, Globals.BackupCount);
                // Saving closes the window, so no FrmProjectSettings may be left open.
                Assert.Null(ProgramHost.Form<FrmProjectSettings>());
            }
            finally
            {
                File.WriteAllText(Globals.ProjectSettings, settings);
                // Writing the file back is not enough on its own, since the program keeps its own
                // loaded copy in xmlSettings.
                Globals.xmlSettings.Load(Globals.ProjectSettings);
                Globals.aTimer.Interval = interval;
                Globals.BackupCount = count;
                ProgramHost.CloseForms();
            }
        }

        [Fact]
        public void ProgramOptions_LayersTab_PaintsWithEachSwatchStyledInItsLayersColour()
        {
            ProgramHost.Run("tordezo-program-options");
            FrmProjectSettings f = ProgramHost.Form<FrmProjectSettings>();
            try
            {
                ProgramHost.Field<TabControl>(f, "tabControl1").SelectedTab = ProgramHost.Field<TabPage>(f, "tabPage3");
                DataGridView layers = ProgramHost.Field<DataGridView>(f, "dgvLayers");
                // Painting into a throwaway bitmap runs the grid's paint code; afterwards every
                // row's ColorBox cell must have a back colour set.
                layers.DrawToBitmap(new Bitmap(layers.Width, layers.Height), new Rectangle(Point.Empty, layers.Size));
                Assert.All(layers.Rows.Cast<DataGridViewRow>(), r => Assert.NotEqual(Color.Empty, r.Cells["ColorBox"].Style.BackColor));
            }
            finally { ProgramHost.CloseForms(); }
        }

        [Fact]
        public void ProgramOptions_LayersTab_KeepsTheLineTypesAndColoursLeftOrPickedInItsLists()
        {
            string settings = File.ReadAllText(Globals.ProjectSettings);
            ProgramHost.Run("tordezo-program-options");
            FrmProjectSettings f = ProgramHost.Form<FrmProjectSettings>();
            try
            {
                ProgramHost.Field<TabControl>(f, "tabControl1").SelectedTab = ProgramHost.Field<TabPage>(f, "tabPage3");
                DataGridView layers = ProgramHost.Field<DataGridView>(f, "dgvLayers");
                // Row finds a layer's row by its name and throws unless exactly one row matches.
                int areas = Row(layers, "ВС-Области"), frames = Row(layers, "ВС-Рамки");
                // the user opens the areas' line type list and leaves it; picks the frames' own line type and colour again
                ProgramHost.Click(layers, layers.Columns["LayerLineType"].Index, areas);
                ProgramHost.Click(layers, layers.Columns["LayerLineType"].Index, frames);
                ((ComboBox)layers.EditingControl).SelectedIndex = 0;   // "Сплошная"
                ProgramHost.Click(layers, layers.Columns["LayerColor"].Index, frames);
                ((ComboBox)layers.EditingControl).SelectedIndex = 7;   // "Белый"
                ProgramHost.WithDialogsClosed(() => ProgramHost.Press(ProgramHost.Field<Button>(f, "btnSave")));
                XmlDocument saved = Load(Globals.ProjectSettings);
                // The areas' list was opened but not changed, so its dash line type must survive.
                // The frames' row must keep the continuous type and colour 7 that were picked.
                Assert.Equal("dash", saved.SelectSingleNode("//layer[@code='ВС-Области']/@line_type").Value);
                Assert.Equal("continuous", saved.SelectSingleNode("//layer[@code='ВС-Рамки']/@line_type").Value);
                Assert.Equal("7", saved.SelectSingleNode("//layer[@code='ВС-Рамки']/@color").Value);
            }
            finally
            {
                File.WriteAllText(Globals.ProjectSettings, settings);
                Globals.xmlSettings.Load(Globals.ProjectSettings);
                ProgramHost.CloseForms();
            }
        }

        [Fact]
        public void ProgramOptions_UgoTab_KeepsAHeightTypedForTwoDevicesWithoutSettingsUnderTheirOwnCategories()
        {
            string settings = File.ReadAllText(Globals.ProjectSettings);
            ProgramHost.Run("tordezo-program-options");
            FrmProjectSettings f = ProgramHost.Form<FrmProjectSettings>();
            try
            {
                ProgramHost.Field<TabControl>(f, "tabControl1").SelectedTab = ProgramHost.Field<TabPage>(f, "tabUGOSettings");
                DataGridView devices = ProgramHost.Field<DataGridView>(f, "ListDevices");
                // the user clicks "КР-4" and takes the next row ("ППК-2") too with Shift+Down
                ProgramHost.Click(devices, 0, devices.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "КР-4").Index);
                // OnKeyDown is protected, hence the call through ProgramHost.Call; Shift+Down
                // extends the selection to the next row, giving two selected rows.
                ProgramHost.Call(devices, "OnKeyDown", new KeyEventArgs(Keys.Shift | Keys.Down));
                Assert.Equal(2, devices.SelectedRows.Count);
                TextBox height = ProgramHost.Field<TextBox>(f, "txtB_mounting_height");
                // The box gets focus before its text changes, as when a user types into it.
                height.Focus();
                height.Text = "2.5";
                ProgramHost.WithDialogsClosed(() => ProgramHost.Press(ProgramHost.Field<Button>(f, "btnSave")));
                XmlDocument saved = Load(Globals.ProjectSettings);
                // Each of the two devices must now have a UGO entry with the typed height and the
                // category copied from its equipment entry in the catalogue.
                foreach (string id in new[] { "2100000003", "2100000002" })
                {
                    XmlElement ugo = (XmlElement)saved.SelectSingleNode("//UGO[@id='" + id + "']");
                    Assert.Equal("2.5", ugo.GetAttribute("mounting_height"));
                    Assert.Equal(Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + id + "']/@category").Value, ugo.GetAttribute("category"));
                }
            }
            finally
            {
                File.WriteAllText(Globals.ProjectSettings, settings);
                Globals.xmlSettings.Load(Globals.ProjectSettings);
                ProgramHost.CloseForms();
            }
        }

        private static int Row(DataGridView grid, string layer) => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["LayerName"].Value == layer).Index;

        [Fact]
        public void SavedSignIn_IsReadBackByInitializeWithoutCallingTheServer()
        {
            // The previous default proxy is kept so the finally can put it back.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            try
            {
                // WebClient requests (the start-up check, the watchdog) go to a closed port of this machine.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
                // The flag is cleared first, so the check after Reload shows that start-up did not
                // connect.
                Globals.Connection_successful = false;
                Globals.login = "user@mail.test";
                Globals.password = "pa$$ word";
                Globals.Save_Settings();
                string user = Load(Globals.ProjectSettings).SelectSingleNode("//aut/@user").Value;
                Assert.NotEqual("", user);
                // The stored user value must be neither empty nor the login in plain text.
                Assert.DoesNotContain("user@mail.test", user);

                // The fields are emptied before Reload, so the values checked next can only have
                // come from the file.
                Globals.login = Globals.password = "";
                Reload();
                Assert.Equal("user@mail.test", Globals.login);
                Assert.Equal("pa$$ word", Globals.password);
                // With the server unreachable, no connection is made and neither a hash code nor a
                // name is set.
                Assert.False(Globals.Connection_successful);
                Assert.Equal("", Globals.hash_code);
                Assert.Equal("", Globals.FIO);
            }
            finally
            {
                Globals.login = Globals.password = "";
                // Saving empty values clears the stored user, which the check after the finally
                // confirms.
                Globals.Save_Settings();
                WebRequest.DefaultWebProxy = proxy;
                ProgramHost.CloseForms();
                ProjectTests.RestoreDemo();
            }
            // This runs after the finally, so it checks the file the cleanup wrote.
            Assert.Equal("", Load(Globals.ProjectSettings).SelectSingleNode("//aut/@user").Value);
        }

        /// <summary>Unloads and loads the plug-in again, as the host does.</summary>
        internal static void Reload()
        {
            ProgramHost.Commands.Terminate();
            // Initialize runs with dialogs dismissed, so any message box it shows cannot stop the
            // test.
            ProgramHost.WithDialogsClosed(() => ProgramHost.Commands.Initialize());
            // Terminate leaves the COLORTHEME handler subscribed; keep it once.
            AcadApp.SystemVariableChanged -= ProgramHost.Commands.VariableChanged;
            ProgramHost.CloseForms();
        }

        private static XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }
    }
}
