/*
 * Drives the program's service-backed features end to end through ProgramHost: signing in, the
 * update check, the catalogue's document links, the commercial offer and the watchdog's catalogue
 * refresh. Most tests first wait in Connected until the watchdog sets
 * Globals.Connection_successful. They then sign in through the real sign-in window with SignIn,
 * and undo that in a finally with SignOut so later tests start signed out. The offer test takes a
 * DrawingSnapshot first so the drawing can be put back afterwards. The catalogue test puts a
 * recording script first on PATH and restores PATH in its own finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using static TelroVex.Tests.ProgramHost;

namespace TelroVex.Tests
{
    // Sign-in, update, catalogue and the commercial offer: the maker's services, answered by stubs/VendorServices
    // (its services.xml), which the harness starts as the program's proxy.
    public class ServiceTests
    {
        /// <summary>Waits for the connection watchdog to reach the services (it tries every 15 s).</summary>
        private static void Connected()
        {
            ProgramHost.Start();
            // SpinUntil polls the flag for up to 30 s, room for about two of the watchdog's 15 s
            // attempts; on timeout the assertion fails with the message given.
            Assert.True(SpinWait.SpinUntil(() => Globals.Connection_successful, 30000), "the watchdog does not reach the services");
        }

        /// <summary>Types the demo account's login and the password into the sign-in window and clicks Войти.</summary>
        private static Autification SignIn(string password)
        {
            Connected();
            // Closing every form first leaves the window opened by the command below as the only
            // sign-in window for Form<Autification> to find.
            ProgramHost.CloseForms();
            ProgramHost.Run("tordezo-login");
            Autification f = ProgramHost.Form<Autification>();
            Field<TextBox>(f, "text_log").Text = "demo@telrovex.example";
            Field<TextBox>(f, "text_pas").Text = password;
            // Callers read the form's labels and Globals.hash_code straight after this returns,
            // with no waiting, so they rely on the click having finished the sign-in.
            Field<Button>(f, "Login").PerformClick();
            return f;
        }

        /// <summary>
        /// Clears the sign-in state in memory and then writes the empty values with Save_Settings,
        /// so the file no longer holds the demo account for the next start or Reload.
        /// </summary>
        private static void SignOut()
        {
            ProgramHost.CloseForms();
            // The chained assignment gives all four the empty string, the same value the refused
            // sign-in expects hash_code to have.
            Globals.login = Globals.password = Globals.hash_code = Globals.FIO = "";
            Globals.Save_Settings();
        }

        [Fact]
        public void SignIn_ShowsTheAccountsNameAndStoresTheLogin_AWrongPasswordShowsTheError()
        {
            // The finally signs out even when an assertion fails, so neither a stored login nor a
            // hash code reaches other tests.
            try
            {
                Autification f = SignIn("wrong");
                Label error = Field<Label>(f, "log_err");
                Assert.Equal("Ошибка авторизации, попробуйте еще раз", error.Text);
                // A refused sign-in must leave hash_code empty; the successful one below is
                // checked for the opposite.
                Assert.Equal("", Globals.hash_code);
                // Войти and the error line lie inside the window
                foreach (Control c in new Control[] { Field<Button>(f, "Login"), error })
                    Assert.True(f.ClientRectangle.Contains(f.RectangleToClient(c.RectangleToScreen(c.ClientRectangle))), c.Name);

                // SignIn closes the first window and opens a new one, so f must be taken again to
                // read the account's name.
                f = SignIn("demo2026");
                Assert.Equal("Демидов Дмитрий Олегович", Field<Label>(f, "auth_login").Text);
                Assert.NotEqual("", Globals.hash_code);
                XmlDocument settings = new XmlDocument();
                settings.Load(Globals.ProjectSettings);
                // The stored user attribute is encrypted; Decrypt must give text that begins with
                // the login in the <login>='...' form, which shows the sign-in wrote it to the
                // settings file.
                Assert.StartsWith("<login>='demo@telrovex.example'", Globals.Decrypt(settings.SelectSingleNode("//aut/@user").Value));
            }
            finally { SignOut(); }
        }

        [Fact]
        public void Update_ShowsTheServicesVersionAndItsChanges()
        {
            ProgramHost.Run("update");
            // Dialogs holds the text of the message boxes the command showed. One of them must
            // carry the installed version from Globals.Tordezo_verion, the stub's version and
            // change note, and the download link.
            Assert.Contains(ProgramHost.Dialogs, d => d.Contains("Установленная версия: " + Globals.Tordezo_verion) && d.Contains("1.2.0.0")
                && d.Contains("Онлайн-документация в окне выбора оборудования.") && d.Contains("https://vendor.example/support/cad/cad.html#download"));
        }

        [Fact]
        public void CatalogueWindow_SignedIn_ListsTheServicesDocumentsAndLinksOfTheDevice()
        {
            try
            {
                SignIn("demo2026");
                ProgramHost.Run("tordezo-equipment-insert");
                InsertBLocks f = ProgramHost.Form<InsertBLocks>();
                DataGridView list = Field<DataGridView>(f, "ListDevices");
                // Focusing the list and clearing its selection makes the row chosen below the only
                // selected one, so the info grid shows a single device.
                list.Focus();
                list.ClearSelection();
                // Each row carries its catalogue XmlNode in the first cell's Tag and is found by
                // that node's tag attribute; First throws if the device is not listed.
                list.Rows.Cast<DataGridViewRow>().First(r => ((XmlNode)r.Cells[0].Tag).Attributes["tag"].Value == "ИП 212-1").Selected = true;
                // Each info row is flattened to section | title | link, with the link taken from
                // the second cell's Tag, so a row without a link ends in " | ".
                List<string> rows = Field<DataGridView>(f, "Info_data").Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells[0].Value + " | " + r.Cells[1].Value + " | " + r.Cells[1].Tag).ToList();
                Assert.Contains("Документация | Руководство по эксплуатации ИП 212-1 | https://vendor.example/upload/docs/ip212-1-manual.pdf", rows);
                Assert.Contains("Сертификаты | Сертификат соответствия ИП 212-1 | https://vendor.example/upload/docs/ip212-1-cert.pdf", rows);
                Assert.Contains("База знаний | Часто задаваемые вопросы | https://vendor.example/support/faq/?tagsID=212", rows);
                Assert.Contains("Форум | Обсуждение ИП 212-1 | https://vendor.example/forum/?tid=212", rows);
                Assert.Contains("Видео | Монтаж дымовых извещателей | https://vendor.example/video/#webinars-212", rows);

                // a click on a row opens that row's link: here a recording xdg-open gets it
                string bin = Directory.CreateDirectory(Path.Combine(ProgramHost.Root, "bin")).FullName, opened = Path.Combine(bin, "opened");
                // The script appends its first argument to the file opened, one line per call. It
                // takes effect only because its directory goes first on PATH and chmod gives it
                // the executable bit.
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x " + bin + "/xdg-open").WaitForExit();
                string path = System.Environment.GetEnvironmentVariable("PATH");
                // Putting bin first makes this script shadow any system xdg-open; the finally
                // restores the old PATH even if a click times out.
                System.Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    DataGridView info = Field<DataGridView>(f, "Info_data");
                    // the later of two link rows first, then the earlier one
                    int[] links = info.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[1].Tag != null).Select(r => r.Index).Take(2).Reverse().ToArray();
                    // Each click must add one more line within 5 s before the next click, so the
                    // lines stay in click order.
                    for (int i = 0; i < links.Length; i++)
                    {
                        ProgramHost.Click(info, 1, links[i]);
                        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllLines(opened).Length > i, 5000));
                    }
                    // The recorded lines must equal the two rows' Tags in the reversed order they
                    // were clicked, which shows each click opened its own row's link.
                    Assert.Equal(links.Select(r => info.Rows[r].Cells[1].Tag.ToString()), File.ReadAllLines(opened));
                }
                finally { System.Environment.SetEnvironmentVariable("PATH", path); }
            }
            finally { SignOut(); }
        }

        [Fact]
        public void CommercialOffer_IsDrawnWithTheServicesPricesTotalNumberDateLinkAndQrCode()
        {
            // The snapshot is taken before anything is inserted, so the finally can return the
            // drawing to this state.
            DrawingSnapshot snapshot = new DrawingSnapshot();
            try
            {
                SignIn("demo2026");
                // a panel and a detector of their own (the demo's keep their names), joined by a cable
                CableTests.InsertDevices("2100000002", "30000,30000");
                CableTests.InsertDevices("2100000001", "30300,30000");
                CableTests.DrawLineFrom("30000,30000", "30300,30000");
                ProgramHost.Run("tordezo-documents");
                FrmDocuments docs = ProgramHost.Form<FrmDocuments>();
                TreeView tree = Field<TreeView>(docs, "TreeViewReports");
                // Single needs exactly one child of the first root node with this text; the report
                // button then opens FrmKP, and WithDialogsClosed dismisses any message box shown
                // meanwhile.
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Коммерческое предложение");
                ProgramHost.WithDialogsClosed(() => Field<Button>(docs, "btnReport").PerformClick());
                FrmKP kp = ProgramHost.Form<FrmKP>();
                // The export takes its input from CommandLine, which is cleared and then given the
                // single point 10000,0.
                CommandLine.Clear();
                CommandLine.Add("10000,0");
                ProgramHost.WithDialogsClosed(() => Field<Button>(kp, "btnExport").PerformClick());

                // Every block table record is walked, model space and block definitions alike, so
                // the check does not depend on where the offer was put. MText contents and table
                // rows are gathered as text, and the QR image's file is found by its name.
                List<string> texts = new List<string>();
                string qr = null;
                Database db = ProgramHost.Document.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                    foreach (ObjectId btr in (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))
                        foreach (ObjectId id in (BlockTableRecord)tr.GetObject(btr, OpenMode.ForRead))
                        {
                            DBObject o = tr.GetObject(id, OpenMode.ForRead);
                            if (o is MText m) texts.Add(m.Contents);
                            if (o is Table t)
                                for (int r = 0; r < t.Rows.Count; r++)
                                    texts.Add(string.Join(" | ", Enumerable.Range(0, t.Columns.Count).Select(c => t.Cells[r, c].Value)));
                            // Only an image whose definition's source file name contains qrcode_bd
                            // counts as the QR code; if there are several, the last one found is
                            // kept.
                            if (o is RasterImage i && ((RasterImageDef)tr.GetObject(i.ImageDefId, OpenMode.ForRead)).SourceFileName.Contains("qrcode_bd"))
                                qr = ((RasterImageDef)tr.GetObject(i.ImageDefId, OpenMode.ForRead)).SourceFileName;
                        }
                // the service's prices (services.xml; the cable per km), each line quantity × price, and the
                // service's total of them with its VAT (20 %) in it
                string[][] rows = texts.Where(t => t.Contains(" ₽ | ")).Select(t => t.Split(new[] { " | " }, System.StringSplitOptions.None)).ToArray();
                Assert.Contains(rows, r => r[1] == "Извещатель пожарный дымовой адресный ИП 212-1" && r[3] == "1 250 ₽");
                Assert.Contains(rows, r => r[1] == "Прибор приёмно-контрольный ППК-2" && r[3] == "26 500 ₽");
                Assert.Contains(rows, r => r[1] == "Кабель КПСнг(А)-FRLS 1х2х0,75" && r[3] == "47 000 ₽");
                // Each line's sum must equal quantity × price to 6 decimal places: a line of 2 at
                // 1 250 ₽ must show 2 500 ₽.
                foreach (string[] r in rows) Assert.Equal(Num(r[2]) * Num(r[3]), Num(r[4]), 6);
                // The VAT is contained in the total, so it is total × 20 / 120: a total of 120 000
                // ₽ holds 20 000 ₽ VAT and 100 000 ₽ without it. Both are rounded to whole
                // roubles.
                double total = System.Math.Round(rows.Sum(r => Num(r[4]))), vat = System.Math.Round(total * 20 / 120);
                // The three standalone texts ending in ₽ and without " | " must come in the order
                // net, VAT, total.
                Assert.Equal(new[] { total - vat, vat, total }, texts.Where(t => t.EndsWith(" ₽") && !t.Contains("|")).Select(Num));
                string title = texts.Single(t => t.StartsWith("Коммерческое предложение № "));
                // The number must lie between 1040 and 1099 and the date must be today's as
                // dd.MM.yyyy; the anchors reject any text around them.
                Assert.Matches("^Коммерческое предложение № 10[4-9][0-9] от " + System.DateTime.Today.ToString("dd.MM.yyyy") + " г.$", title);
                // The verbatim string keeps \L, the MText underline code, so the link's contents
                // start with that formatting group.
                string link = texts.Single(t => t.StartsWith(@"{\Lhttps://shop.vendor.example/kp/"));
                // The QR file's name after "qrcode_bd " (10 characters) must end the link just
                // before the closing brace, tying the image to this offer's link.
                Assert.EndsWith(qr.Substring(qr.LastIndexOf("qrcode_bd ") + 10) + "}", link);
                using (var png = System.Drawing.Image.FromStream(File.OpenRead(qr)))
                    Assert.True(png.Width > 100 && png.Width == png.Height);
            }
            finally { SignOut(); snapshot.Restore(); }
        }

        /// <summary>
        /// Num turns "26 500 ₽" into 26500 by dropping spaces and the rouble sign, then parses with
        /// the invariant culture, so a fraction must use a point, not a comma.
        /// </summary>
        private static double Num(string text) => double.Parse(text.Replace(" ", "").Replace("₽", ""), System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void Watchdog_TakesTheServicesNewerCatalogue()
        {
            // Start alone must be enough for the watchdog to have taken the service's newer
            // catalogue, both in Globals.xmlEquipment and in Xml/bcad.xml under the install path,
            // with the detector's price of 1250.
            ProgramHost.Start();
            Assert.Equal("01.03.2026", Globals.xmlEquipment.DocumentElement.GetAttribute("date"));
            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(ProgramHost.InstallPath, "Xml", "bcad.xml"));
            Assert.Equal("01.03.2026", saved.DocumentElement.GetAttribute("date"));
            Assert.Equal("1250", ((XmlElement)Globals.xmlEquipment.SelectSingleNode("//equipment[@id='2100000001']")).GetAttribute("price"));
        }
    }
}
