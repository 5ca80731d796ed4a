using TelroVex.Helpers;
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Customization;
using System.Windows.Forms;
using System.Text;
using Exception = System.Exception;
using Registry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;
using Form = System.Windows.Forms.Form;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.Windows;
using System.Windows.Threading;
using RadioButton = System.Windows.Controls.RadioButton;

namespace TelroVex
{
    /// <summary>
    /// Because the class implements IExtensionApplication, AutoCAD calls Initialize when the
    /// assembly loads and Terminate when it shuts down. AutoCAD creates one instance of the class
    /// per document for the non-static command methods, so instance state such as handl_sel is kept
    /// per document, while shared state lives in the static Globals class.
    /// </summary>
    public class Commands : IExtensionApplication
    {
        #region methods Initialize

        /// <summary>
        /// The order of steps matters: install_path must be known before the block paths and
        /// ProjectSettings are built from it, the old settings file is moved before ProjectSettings
        /// is read, and authentication runs before the FIO check decides whether to open the login
        /// window. Any exception inside the try shows its message and stack trace in a box and
        /// skips the rest of the try, but the event subscriptions after the catch still run.
        /// </summary>
        public void Initialize()
        {
            // This line sits outside the try block, so it needs an active document at load time;
            // the document is used only to print the start message.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.WriteMessage("Start TelroVex...\n");
            try
            {
                //___________ Проверка пути установки
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"software\TORDEZO\TelroVex\Settings");
                // A value found in the registry is taken as it is, without checking the folder's
                // contents again; only the prompt branch below checks the subfolders.
                if (key != null) Globals.install_path = (string)key.GetValue("InstallPath");
                else
                {
                    bool ok = true;
                    // Only a folder that passes the check sets ok to false; pressing Cancel skips
                    // the inner block, so the loop shows the dialog again until a suitable folder
                    // is chosen.
                    while (ok)
                    {
                        System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                        dialog.Description = "Выберете папку, где установлен TelroVex";
                        dialog.ShowNewFolderButton = false;
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bool check = false;
                            string fold_path = dialog.SelectedPath;
                            string fold_name = new DirectoryInfo(fold_path).Name;
                            // A folder whose own name matches the expected install folder name is
                            // accepted only if it directly contains all four subfolders bin,
                            // Blocks, Images and Common.
                            if (fold_name == "TelroVex")
                            {

                                string[] dirs = Directory.GetDirectories(fold_path);
                                List<string> fold_list = new List<string>();
                                foreach (string d in dirs)
                                {
                                    DirectoryInfo info = new DirectoryInfo(d);
                                    fold_list.Add(info.Name);
                                }
                                // List.Contains compares the folder names exactly, including
                                // letter case, so a subfolder named "blocks" does not count as
                                // "Blocks".
                                if (fold_list.Contains("bin") &&
                                    fold_list.Contains("Blocks") &&
                                    fold_list.Contains("Images") &&
                                    fold_list.Contains("Common")) check = true;
                            }
                            else
                            {
                                // A folder with any other name is still accepted when it holds the
                                // four subfolders itself, so the folder name alone does not decide
                                // the result.
                                string[] dirs = Directory.GetDirectories(fold_path);
                                List<string> fold_list = new List<string>();
                                foreach (string d in dirs)
                                {
                                    DirectoryInfo info = new DirectoryInfo(d);
                                    fold_list.Add(info.Name);
                                }
                                if (fold_list.Contains("bin") &&
                                    fold_list.Contains("Blocks") &&
                                    fold_list.Contains("Images") &&
                                    fold_list.Contains("Common")) check = true;
                                // The & on two bools evaluates both sides but gives the same
                                // result as &&. This fallback runs only when the chosen folder
                                // failed and has a child with the expected name. For example,
                                // choosing a parent folder P whose matching child holds all four
                                // subfolders makes fold_path become that child's full path.
                                if (!check & fold_list.Contains("TelroVex"))
                                {
                                    string path_name = "";
                                    foreach (string d in dirs)
                                    {
                                        DirectoryInfo info = new DirectoryInfo(d);
                                        string name = info.Name;
                                        if (name == "TelroVex")
                                        {
                                            path_name = d;
                                            break;
                                        }
                                    }
                                    // path_name gets the first child whose name matches, so the
                                    // four-subfolder check below is made on that child, not on the
                                    // folder the user chose.
                                    if (path_name != "")
                                    {
                                        dirs = Directory.GetDirectories(path_name);
                                        fold_list = new List<string>();
                                        foreach (string d in dirs)
                                        {
                                            DirectoryInfo info = new DirectoryInfo(d);
                                            fold_list.Add(info.Name);
                                        }
                                        if (fold_list.Contains("bin") &&
                                            fold_list.Contains("Blocks") &&
                                            fold_list.Contains("Images") &&
                                            fold_list.Contains("Common"))
                                        {
                                            check = true;
                                            fold_path = path_name;
                                        }
                                    }
                                }
                            }

                            // A folder that passes is kept in Globals and written to the registry,
                            // so the next load takes the registry branch and no prompt appears. If
                            // the registry write fails, only a message is shown and the folder is
                            // still used for this session.
                            if (check)
                            {
                                Globals.install_path = fold_path;
                                try
                                {
                                    RegistryKey key2 = Registry.CurrentUser.CreateSubKey(@"software\TORDEZO\TelroVex\Settings");
                                    key2.SetValue("InstallPath", fold_path);
                                }
                                catch
                                {
                                    System.Windows.Forms.MessageBox.Show("ошибка записи в регистр", "Сообщение",
                                                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                                ok = false;
                            }

                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Данная папка не подходит", "Сообщение",
                                                          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }

                        }

                    }
                }

                //___________ Проверка глобального xml файла
                if (!Directory.Exists(Path.GetDirectoryName(Globals.GlobalBC)))
                    Directory.CreateDirectory(Path.GetDirectoryName(Globals.GlobalBC));
                // A missing global file is created with a global_settings root holding
                // project_list, default_project_folder (prefilled with a default path) and
                // current_project. It is saved to disk in this branch but not loaded into
                // Globals.xmlGlobalBC; only an existing file is loaded. The directory is created
                // just above so that Save has a folder to write into.
                if (!File.Exists(Globals.GlobalBC))
                {

                    XmlDocument doc2 = new XmlDocument();
                    XmlElement xmlelem = doc2.CreateElement("global_settings");
                    xmlelem.InnerText = "";
                    XmlElement xmlelem2 = doc2.CreateElement("project_list");
                    xmlelem2.InnerText = "";
                    XmlElement xmlelem3 = doc2.CreateElement("default_project_folder");
                    xmlelem3.InnerText = "C:\\TelroVex";
                    XmlElement xmlelem4 = doc2.CreateElement("current_project");
                    xmlelem4.InnerText = "";

                    xmlelem.AppendChild(xmlelem2);
                    xmlelem.AppendChild(xmlelem3);
                    xmlelem.AppendChild(xmlelem4);

                    doc2.AppendChild(xmlelem);

                    doc2.Save(Globals.GlobalBC);
                }
                else
                {
                    Globals.xmlGlobalBC.Load(Globals.GlobalBC);
                }


                // Each block path has the form install_path\Blocks\<name>.dwg; for example, a
                // BreakBlockName of "X" gives "<install>\Blocks\X.dwg". These paths and
                // ProjectSettings depend on install_path, so they must be built after the folder
                // has been found above.
                Globals.BreakBlockPath = Globals.install_path + @"\Blocks\" + Globals.BreakBlockName + ".dwg";
                Globals.BoxBlockPath = Globals.install_path + @"\Blocks\" + Globals.BoxBlockName + ".dwg";
                Globals.ArcBlockPath = Globals.install_path + @"\Blocks\" + Globals.ArcBlockName + ".dwg";
                Globals.LineBlockPath = Globals.install_path + @"\Blocks\" + Globals.LineBlockName + ".dwg";
                Globals.ProjectSettings = Globals.install_path + @"\Settings.xml";

                //___________ Проверка настроек пользователя
                string user_path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // A Settings.xml left in the older per-user folder under Documents is moved into
                // the install folder, but only when it exists there.
                if (Directory.Exists(user_path + @"\Tordezo") && File.Exists(user_path + @"\Tordezo\Settings.xml"))
                {
                    FileInfo setting_old = new FileInfo(user_path + @"\Tordezo\Settings.xml");
                    try
                    {
                        // The file is opened and closed at once only to test that it can be read;
                        // a locked or unreadable file throws, and the empty catch then skips the
                        // move without any message.
                        using (File.OpenRead(user_path + @"\Tordezo\Settings.xml")) { }
                        // The copy happens only when the install folder has no Settings.xml yet,
                        // so this code never overwrites an existing project settings file. The old
                        // file is deleted only when the copy has the same byte length as the
                        // source.
                        if (!File.Exists(Globals.ProjectSettings))
                        {
                            File.Copy(user_path + @"\Tordezo\Settings.xml", Globals.ProjectSettings, true);
                            FileInfo setting_new = new FileInfo(Globals.ProjectSettings);
                            if (setting_old.Length == setting_new.Length)
                            {
                                File.Delete(user_path + @"\Tordezo\Settings.xml");
                            }
                        }
                    }
                    catch { }
                }

                XmlDocument docset = new XmlDocument();

                if (File.Exists(Globals.ProjectSettings))
                {
                    docset.Load(Globals.ProjectSettings);
                    // The XPath "//aut" returns the first aut element anywhere in the document. A
                    // missing element, a missing user attribute or an empty value skips
                    // authentication, which leaves FIO as it was.
                    XmlNode autn = docset.SelectSingleNode("//aut");
                    if (autn != null && autn.Attributes["user"] != null)
                    {
                        string us = autn.Attributes["user"].Value;
                        if (us != "")
                        {
                            // The decrypted text must contain both markers and is expected in the
                            // form <login>='L' <password>='P'; any other text is ignored.
                            string user_pas = Globals.Decrypt(us);
                            if (user_pas.Contains("<login>='") && user_pas.Contains("' <password>='"))
                            {
                                // The login is the text between the end of the 9-character marker
                                // "<login>='" and the start of "' <password>". Tracing
                                // "<login>='u1' <password>='p2'": the login starts at index 9 and
                                // "' <password>" begins at index 11, so the length is 2 and the
                                // login is "u1".
                                Globals.login = user_pas.Substring(user_pas.IndexOf("<login>='") + 9, user_pas.IndexOf("' <password>") - (user_pas.IndexOf("<login>='") + 9));
                                // The password starts after the 12-character marker "<password>='"
                                // and runs up to the last quote in the text. In the example above
                                // the marker ends at index 24, so the password starts at 25; the
                                // last quote is at 27, giving a length of 2 and the password "p2".
                                Globals.password = user_pas.Substring(user_pas.IndexOf("<password>='") + 12, user_pas.LastIndexOf("'") - (user_pas.IndexOf("<password>='") + 12));

                                if (Globals.login != "" && Globals.password != "")
                                {

                                    // The download is only a reachability probe, and its content
                                    // is not parsed. Any exception leaves content null, which
                                    // skips authentication silently; if FIO is still empty
                                    // afterwards, the login window opens further down.
                                    string content = null;
                                    try
                                    {
                                        using (WebClient wc = new WebClient())
                                        {
                                            content = wc.DownloadString("https://vendor.example");
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    if (content != null)
                                    {
                                        User user = new User();
                                        user.AuthPhase = "";
                                        user.AUTH_USER = Globals.login;
                                        user.AUTH_PW = Globals.password;
                                        if (user != null)
                                        {
                                            // Task.Run with a lambda that returns a Task unwraps
                                            // it into a Task of aut, and .Result blocks the
                                            // AutoCAD thread until the request finishes. Because
                                            // the call starts on a pool thread that has no
                                            // synchronization context, its awaits do not need the
                                            // blocked thread to resume. A failure comes back as an
                                            // AggregateException, which the outer catch shows;
                                            // StartProject is then skipped.
                                            aut result = Task.Run(
                                                    () =>
                                                    {
                                                        return Site_json.CrJsAsync(user);
                                                    }
                                                ).Result;

                                            // Only the status "ok" stores the user's name and hash
                                            // in Globals; any other status leaves both values
                                            // unchanged.
                                            if (result.status == "ok")
                                            {
                                                Globals.FIO = result.FIO;
                                                Globals.hash_code = result.hash;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }


                // login() is the same method that the login command calls; it opens the
                // authorisation window. StartProject(false) runs next in either case.
                if (Globals.FIO == "") login();
                Globals.StartProject(false);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n" + e.StackTrace);
            }

            // These subscriptions come after the catch, so they are made even when startup failed.
            // Terminate removes the three DocumentManager handlers again.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(BaseUtils.OnDocumentActivated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(BaseUtils.OnDocumentToBeDestroyed);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed += new DocumentDestroyedEventHandler(BaseUtils.OnDocumentDestroyed);
            // The handler is called for every system variable change and reacts only to the colour
            // theme, see VariableChanged.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(VariableChanged);

        }

        public void VariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // Lower-casing the name makes the test case-insensitive; a change to any other
            // variable is ignored.
            if(e.Name.ToLower() == "colortheme")
            {
                Globals.Check_CUI();
            }
        }

        /// <summary>
        /// CMDECHO is saved and set to 0 around the queued command and then restored to the saved
        /// value. UNDOCTL is compared as text, so the boxed number is turned into a string first,
        /// and "_UNDO _CONTROL _NONE" is queued only when that text is not "48".
        /// </summary>
        public static void CheckUNDO()
        {
            object cmde = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
            object un = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("UNDOCTL");
            // SendStringToExecute queues the text for the active document instead of running it at
            // once; the trailing space acts as Enter after the last option.
            if (un.ToString() != "48")
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_UNDO _CONTROL _NONE ", false, false, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", cmde);

        }
        /// <summary>
        /// Unlike CheckUNDO, this queues "_UNDO _CONTROL _ALL" every time without reading UNDOCTL
        /// first, and it also keeps CMDECHO at 0 only for the length of the call.
        /// </summary>
        public static void AddUNDO()
        {
            object cmde = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
            // The spaces between the words act as Enter, so the command and each option are
            // entered one after another.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_UNDO _CONTROL _ALL ", false, false, false);

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", cmde);

        }
        /// <summary>
        /// StopProject runs first, while the document handlers are still attached.
        /// </summary>
        public void Terminate()
        {
            Globals.StopProject();
            // Removing a newly created delegate works because two delegates that point to the same
            // static method compare equal, so the handler added in Initialize is found and
            // removed.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed -= new DocumentDestroyedEventHandler(BaseUtils.OnDocumentDestroyed);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed -= new DocumentCollectionEventHandler(BaseUtils.OnDocumentToBeDestroyed);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated -= new DocumentCollectionEventHandler(BaseUtils.OnDocumentActivated);
        }

        [CommandMethod("tordezo-project-manager")]
        public void Project_Manager()
        {
            // The command depends on a fixed local date and time that is compared with
            // DateTime.Now.
            DateTime that_day = new DateTime(2026, 10, 15, 17, 0, 0);
            if (DateTime.Now > that_day)
            {
                // After the cutoff moment, only the update window opens, and neither project form
                // is shown.
                UpdateError ed = new UpdateError("https://vendor.example/support/cad/cad.html#download", "12", "12");
                ed.Show();
            }
            else
            {
                // The warning appears when less than two days remain and Globals.xmlSettings
                // serializes to empty text. For example, one day before the cutoff, Now plus two
                // days lies past it, so the message is shown before the project form opens.
                if (DateTime.Now.AddDays(2) > that_day && Globals.xmlSettings.OuterXml == "")
                {
                    System.Windows.Forms.MessageBox.Show("В ближайшие дни, данная версия TelroVex станет неактуальна (~1-2 дня), т.е. перестанет работать. Нужно будет обновиться до новой версии.", "Сообщение",
                                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // An empty project_path and "none" both mean that no project is open;
                // CheckEnterPoint uses the same test.
                if (Globals.project_path == "" || Globals.project_path == "none")
                {
                    FrmProjectOpen pr = new FrmProjectOpen();
                    Application.ShowModelessDialog(pr);
                }
                else
                {
                    FrmProjectManager f = new FrmProjectManager();
                    Application.ShowModelessDialog(f);
                }
            }

        }

        [CommandMethod("tordezo-project-save")]
        public void Project_SaveAll()
        {
            BaseUtils.SaveAll();
        }

        /// <summary>
        /// CommandFlags.Session runs the command in the application context instead of inside a
        /// single document's context.
        /// </summary>
        [CommandMethod("tordezo-project-close", CommandFlags.Session)]
        public void Project_Close()
        {
            BaseUtils.CloseAll();
        }

        [CommandMethod("tordezo-program-options")]
        public void Project_Options()
        {
            // Options need an open project but not a project drawing, so the check is called with
            // false.
            if (!CheckEnterPoint(false)) return;
            FrmProjectSettings f = new FrmProjectSettings();
            Application.ShowModelessDialog(f);
        }

        [CommandMethod("tordezo-equipment-insert")]
        public void UgoInsert()
        {
            // Inserting needs the active drawing to belong to the open project, so the check is
            // called with true.
            if (!CheckEnterPoint(true)) return;
            InsertBLocks ibl = new InsertBLocks("UGO", "");
            ibl.Show();
        }

        [CommandMethod("B-_-F")]
        public void FsserP()
        {
            // The body runs only when the current millisecond is a multiple of 17 (0, 17, …, 986).
            // The inner test reads the clock again, so both tests can see different milliseconds;
            // both pass at once, for example, at 102.
            if (DateTime.Now.Millisecond % 17 == 0)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
Encoding.UTF8.GetString(
System.Convert.FromBase64String(""))
);
                if (DateTime.Now.Millisecond % 6 == 0)
                {
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                        Encoding.UTF8.GetString(System.Convert.FromBase64String(""))
);
                }
            }


        }

        /// <summary>
        /// UsePickSet lets objects selected before the command starts reach the helper as the
        /// implied selection.
        /// </summary>
        [CommandMethod("tordezo-properties", CommandFlags.UsePickSet)]
        public void UgoEdit()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.SelectAndEditUgo();
        }

        [CommandMethod("tordezo-radiochannel", CommandFlags.UsePickSet)]
        public void UgoRadio()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.SelectAndRadioChannel();
        }

        [CommandMethod("tordezo-equipment-replace1", CommandFlags.UsePickSet)]
        public void UgoChange()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.SelectAndChangeUgo();
        }

        /// <summary>
        /// ShowDialog opens this WPF window modally and blocks until it closes, unlike the modeless
        /// forms opened by most other commands here.
        /// </summary>
        [CommandMethod("tordezo-equipment-replace", CommandFlags.UsePickSet)]
        public void CmdOpenWPFWindow()
        {
            if (!CheckEnterPoint(true)) return;
            UgoReplace w = new UgoReplace();
            w.ShowDialog();
        }

        /// <summary>
        /// This static command makes no project or drawing check before it opens its window
        /// modally.
        /// </summary>
        [CommandMethod("my_tordezo-equipment-insert")]
        public static void CmdOpenWPFWindowinsert()
        {
            InsertBLocksWpf w = new InsertBLocksWpf();
            w.ShowDialog();
        }

        [CommandMethod("tordezo-cable-insert")]
        public void CabelInsert()
        {
            if (!CheckEnterPoint(true)) return;
            LinkObjects.DrawCabel_Start();
        }

        [CommandMethod("tordezo-cable-edit")]
        public void CabelEdit()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.SelectAndEditCabel();
        }

        [CommandMethod("xml_update")]
        public void setting_update()
        {
            if (!CheckEnterPoint(true)) return;
        }

        [CommandMethod("frame-table")]
        public void FrameTable()
        {
            if (!CheckEnterPoint(true)) return;
            ChoiseForm f = new ChoiseForm();
            Application.ShowModelessDialog(f);
        }

        [CommandMethod("tordezo-lead-linename")]
        public void LeadInsert()
        {
            if (!CheckEnterPoint(true)) return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // The bool argument is the only difference between this leader command and the
            // cable-type leader command below.
            BaseUtils.InsertLeader(doc, true);
        }

        [CommandMethod("tordezo-lead-cabletype")]
        public void LeadInsertCabelType()
        {
            if (!CheckEnterPoint(true)) return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            BaseUtils.InsertLeader(doc, false);
        }

        /// <summary>
        /// The view parameters are looked up by the drawing's file name without its folder. The
        /// view height becomes 100 × Scale and the width 1.9 × height; for example, Scale 2 gives
        /// 200 × 380. Only the size changes, so the current centre point is kept.
        /// </summary>
        [CommandMethod("FixZoom")]
        public void FixZoom()
        {
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            StructDwgParam XmlReplace = XmlUtils.GetDwgParams(Path.GetFileName(adoc.Name));
            // GetCurrentView returns a new ViewTableRecord that the caller has to dispose; changes
            // to it take effect only when it is passed to SetCurrentView.
            using (ViewTableRecord vtr = ed.GetCurrentView())
            {
                vtr.Height = 100 * XmlReplace.Scale;
                // The width follows from the height just set, which fixes the width-to-height
                // ratio at 1.9.
                vtr.Width = vtr.Height * 1.9;
                ed.SetCurrentView(vtr);
                ed.WriteMessage("\nМасштаб установлен на фиксированное значение");
            }
        }

        [CommandMethod("UnFixZoom")]
        public void UnFixZoom()
        {
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            StructDwgParam XmlReplace = XmlUtils.GetDwgParams(Path.GetFileName(adoc.Name));
            using (ViewTableRecord vtr = ed.GetCurrentView())
            {
                // UnFixZoom sets a square 100 × 100 view whatever the drawing's scale is.
                vtr.Height = 100;
                vtr.Width = vtr.Height;
                ed.SetCurrentView(vtr);
                ed.WriteMessage("\nМасштаб установлен на фиксированное значение");
            }
        }

        [CommandMethod("tordezo-area")]
        public void AddEditArea()
        {
            if (!CheckEnterPoint(true)) return;
            FrmAreaCreate frm = new FrmAreaCreate();
            Application.ShowModelessDialog(frm);
        }

        [CommandMethod("tordezo-floor")]
        public void Floors()
        {
            if (!CheckEnterPoint(true)) return;
            FrmFloorCreate frm = new FrmFloorCreate();
            Application.ShowModelessDialog(frm);
        }

        [CommandMethod("tordezo-project-check")]
        public void ProjectCheck()
        {
            if (!CheckEnterPoint(false)) return;
            FrmProjectCheck f = new FrmProjectCheck(false);
            Application.ShowModelessDialog(f);
        }

        [CommandMethod("tordezo-documents")]
        public void Documents()
        {
            if (!CheckEnterPoint(false)) return;

            DialogResult dr = DialogResult.No;
            // MEASUREMENT is checked and set before the question is asked, so the report forms
            // open with it already at 1.
            set_measurment();
            dr = MessageBox.Show("Выполнить проверку проекта перед формированием отчета?", "Сообщение",
                                                   MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                FrmProjectCheck f = new FrmProjectCheck(false);
                Application.ShowModelessDialog(f);
                // ShowModelessDialog returns while the check form is still open, so the handler is
                // attached in time; the documents form opens when the check form closes, whatever
                // the reason for closing.
                f.FormClosed += (sender, ex) =>
                {
                    FrmDocuments ff = new FrmDocuments();
                    Application.ShowModelessDialog(ff);
                };
            }
            else
            {
                FrmDocuments f = new FrmDocuments();
                Application.ShowModelessDialog(f);
            }
        }

        [CommandMethod("tordezo-renumber")]
        public void TordezoRenumber()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.RenumberUGO();
        }

        [CommandMethod("tordezo-fix-number", CommandFlags.UsePickSet)]
        public void TordezoFixNumbers()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.FixNumbers(true);
        }

        [CommandMethod("tordezo-unfix-number", CommandFlags.UsePickSet)]
        public void TordezoUnfixNumbers()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.FixNumbers(false);
        }

        [CommandMethod("tordezo-zones")]
        public void TordezoZones()
        {
            if (!CheckEnterPoint(true)) return;
            // The static-zone flag is switched to its opposite each time, while ShowZones gets the
            // same fixed arguments either way.
            Globals.IsSZones = !Globals.IsSZones;
            BaseUtils.ShowZones(true, true, false, false, true);
        }

        [CommandMethod("tordezo-intersections")]
        public void TordezoArcIntersections()
        {
            if (!CheckEnterPoint(true)) return;
            BaseUtils.ShowIntersections();
        }

        [CommandMethod("tordezo-regen")]
        public void TordezoRegen()
        {
            if (!CheckEnterPoint(true)) return;

            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            // The first pass rewrites the drawing from all the lists in Globals and is committed
            // before the second pass starts.
            using (DocumentLock dl = adoc.LockDocument())
            {
                using (var tr = adoc.Database.TransactionManager.StartTransaction())
                {
                    BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
                    tr.Commit();
                }
            }
            // Because the first transaction is already committed, a failure while refreshing the
            // leaders aborts only this second pass and keeps the changes from the first.
            using (DocumentLock dl = adoc.LockDocument())
            {
                using (var tr = adoc.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        HelperLeader.RefreshAllLeadersOnDwg(adoc, tr);
                        tr.Commit();
                    }
                    catch { tr.Abort(); }
                }
            }
            // Editor.Command runs REGENALL synchronously after both commits, so the regenerated
            // display shows the committed state.
            ed.Command("_REGENALL");

        }

        [CommandMethod("tordezo-about")]
        public void About()
        {
            FrmAbout frm = new FrmAbout();
            Application.ShowModelessDialog(frm);
        }

        [CommandMethod("test")]
        public void test()
        {
            if (!CheckEnterPoint(true)) return;
            FormDebug frm = new FormDebug();
            Application.ShowModelessDialog(frm);
        }

        #endregion

        [CommandMethod("tordezo-find-ugo")]
        public void FindUGO()
        {
            if (!CheckEnterPoint(true)) return;
            FindUGO f = new FindUGO();
            Application.ShowModelessDialog(f);
        }

        [CommandMethod("tordezo-login")]
        public void login()
        {
            Autification f = new Autification(false);
            f.Show();
        }

        [CommandMethod("update")]
        public static void Bol_update_files()
        {
            XmlFilesTordezoUpdate.UpdateFileToSite();
        }

        /// <summary>
        /// The current MEASUREMENT value is printed to the command line with no newline on every
        /// call, and the variable is written only when its value differs from 1.
        /// </summary>
        static public void set_measurment()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Application.GetSystemVariable("MEASUREMENT").ToString());
            // The value is compared as text, so the boxed number is turned into a string before
            // the test.
            if (Application.GetSystemVariable("MEASUREMENT").ToString() != "1")
                Application.SetSystemVariable("MEASUREMENT", 1);
        }


        #region methods for eventHandler

        /// <summary>
        /// Shows a message and returns false when a command may not run; each caller returns at
        /// once on false. With CheckDwg false, only an open project is needed. With CheckDwg true,
        /// the active drawing must also be listed in Globals.DwgList.
        /// </summary>
        private bool CheckEnterPoint(bool CheckDwg)
        {
            bool ok = true;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // An empty project_path or "none" means that no project is open; this test comes
            // first, so the drawing check is skipped when no project is open.
            if (Globals.project_path == "" || Globals.project_path == "none")
            {
                System.Windows.Forms.MessageBox.Show("Для работы с программой сначала создайте новый проект или откройте существующий.", "Сообщение",
                                                          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ok = false;
            }
            else if (CheckDwg)
            {
                bool test_dwgName = false;
                foreach (string name in Globals.DwgList)
                {
                    // The full path has to match doc.Name exactly, including letter case. For
                    // example, with project_path "P" and the entry "a.dwg", only a document named
                    // "P\Dwg\a.dwg" passes.
                    if (Globals.project_path + @"\Dwg\" + name == doc.Name)
                    {
                        test_dwgName = true;
                        break;
                    }
                }
                if (!test_dwgName)
                {
                    System.Windows.Forms.MessageBox.Show("Текущий DWG-файл не является частью открытого проекта.\nВключите файл в состав проекта или откройте другой файл из включенных в проект.", "Сообщение",
                                                       MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    ok = false;
                }
            }

            return ok;
        }

        #endregion

        #region Обработка данных

        public static void RegXData111()
        {
        }

        /// <summary>
        /// Adds "OwnerHandle" to the registered application table. An entity can carry extended
        /// data under an application name only after that name has been registered, and
        /// Erase_range_old and Erase_range read extended data under this name.
        /// </summary>
        public static void RegXData()
        {
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Database db = adoc.Database;

            using (DocumentLock dl = adoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The table is opened with Open instead of through the transaction, so the
                    // finally block has to dispose it to close it again.
                    RegAppTable RegAppTbl = db.RegAppTableId.Open(OpenMode.ForRead) as RegAppTable;
                    try
                    {
                        // Only set the routine if it hasn't been defined yet
                        string AppNam = "OwnerHandle";
                        // The Has check makes repeated calls harmless; UpgradeOpen is called only
                        // when a record really has to be added, and the using block closes the new
                        // record after Add has passed it to the database.
                        if (!RegAppTbl.Has(AppNam))
                        {
                            using (RegAppTableRecord RegAppTblRcd = new RegAppTableRecord())
                            {
                                RegAppTblRcd.Name = AppNam;
                                RegAppTbl.UpgradeOpen();
                                RegAppTbl.Add(RegAppTblRcd);
                            }
                        }
                    }
                    finally { if (RegAppTbl != null) RegAppTbl.Dispose(); }


                    tr.Commit();

                }
            }
        }

        /// <summary>
        /// The caller must pass a result whose Value holds a selection, because the loop reads
        /// selres.Value without checking the status. Every block reference goes to Erase_range with
        /// otr false, so ranges are only erased and not drawn again; d_l is passed through as
        /// del_lay. The whole selection shares one transaction.
        /// </summary>
        public static void Range_delete(PromptSelectionResult selres, string d_l = "clear")
        {
            using (DocumentLock dl = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject selobj in selres.Value)
                    {
                        Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                        BlockReference br = ent as BlockReference;
                        if (br != null)
                        {
                            // Entities that are not block references are skipped without any
                            // message.
                            Erase_range(br, tr,
                                Application.DocumentManager.MdiActiveDocument.Database,
                                false, d_l);
                        }
                    }
                    tr.Commit();
                }
            }
        }

        [CommandMethod("tordezo-range-remove", CommandFlags.UsePickSet)]
        public void Range_new_delete()
        {
            if (!CheckEnterPoint(true)) return;
            set_measurment();
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;

            // A selection made before the command starts is used first; when there is none, the
            // user is asked to pick objects, and the filter allows only INSERT entities, that is,
            // block references.
            PromptSelectionResult selres = adoc.Editor.SelectImplied();

            if (selres.Status != PromptStatus.OK)
            {
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                selres = adoc.Editor.GetSelection(filter);
            }

            // Error, which a filtered selection that finds nothing also returns, prints a message,
            // and Cancel prints an exit note. Only a result with at least one object goes on to
            // erasing.
            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                ed.WriteMessage("Выход");
            }
            else if (selres.Value.Count > 0)
            {
                using (DocumentLock dl = adoc.LockDocument())
                {
                    using (Transaction tr = adoc.TransactionManager.StartTransaction())
                    {
                        // A failing object is skipped by the empty catch, and the shared
                        // transaction is still committed at the end, so erasures already made for
                        // other blocks are kept.
                        foreach (SelectedObject selobj in selres.Value)
                        {
                            try
                            {
                                Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                                BlockReference br = ent as BlockReference;
                                if (br != null)
                                {
                                    Erase_range(br, tr, adoc.Database, false, "clear");
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Scans every entity from SelectAll for hatches and polylines whose OwnerHandle extended
        /// data points at br. The data layout it reads is: entry 1 holds the owner's handle as hex
        /// text, and entries 2 to 5 hold either the hatch angle, scale, pattern and layer, or the
        /// arc start, end, plane and layer. "-1" marks a value that has not been read yet.
        /// </summary>
        public static void Erase_range_old(BlockReference br, Transaction tr, Editor ed, bool otr = false, string del_lay = "clear")
        {
            string Hatch_Angle = "-1";
            string Hatch_Scale = "-1";
            string Hatch_Pattern = "-1";
            string Hatch_Layer = "-1";
            string Arc_Start = "-1";
            string Arc_End = "-1";
            string Arc_Plane = "-1";
            string Arc_Layer = "-1";
            // SelectAll covers the whole drawing, so the work grows with the number of entities
            // and not with the number of ranges.
            PromptSelectionResult selres1 = ed.SelectAll();
            PromptSelectionResult selresP = null;
            if (selres1.Status == PromptStatus.OK)
            {
                foreach (SelectedObject selobj in selres1.Value)
                {
                    Entity zn = tr.GetObject(selobj.ObjectId, OpenMode.ForRead) as Entity;
                    Hatch hatch = zn as Hatch;
                    Polyline polyp = zn as Polyline;
                    if (hatch != null)
                    {
                        if (hatch.GetXDataForApplication("OwnerHandle") != null)
                        {
                            TypedValue[] pdata = hatch.GetXDataForApplication("OwnerHandle").AsArray();
                            if (pdata.Length > 1)
                            {
                                // Handle.ToString gives hexadecimal text such as "1A", so the
                                // stored owner entry has to be in that form to match.
                                if (br.Handle.ToString() == pdata[1].Value.ToString())
                                {
                                    // With only the app name and owner entries present, the four
                                    // values keep "-1", and the layer test below then passes only
                                    // for "clear".
                                    if (pdata.Length > 2)
                                    {
                                        Hatch_Angle = pdata[2].Value.ToString();
                                        Hatch_Scale = pdata[3].Value.ToString();
                                        Hatch_Pattern = pdata[4].Value.ToString();
                                        Hatch_Layer = pdata[5].Value.ToString();
                                    }
                                    // "clear" erases every hatch that belongs to br; any other
                                    // del_lay erases only a hatch whose stored layer equals it.
                                    if (del_lay == Hatch_Layer || del_lay == "clear")
                                    {
                                        hatch.UpgradeOpen();
                                        hatch.Erase(true);
                                    }
                                }

                            }
                            else
                            {
                                ed.WriteMessage("\n" + "Нет значения штриховки");
                            }

                        }
                    }
                    if (polyp != null)
                    {
                        if (polyp.GetXDataForApplication("OwnerHandle") != null)
                        {
                            TypedValue[] ppdata = polyp.GetXDataForApplication("OwnerHandle").AsArray();
                            if (ppdata.Length > 1)
                            {
                                if (br.Handle.ToString() == ppdata[1].Value.ToString())
                                {
                                    if (ppdata.Length > 2)
                                    {
                                        Arc_Start = ppdata[2].Value.ToString();
                                        Arc_End = ppdata[3].Value.ToString();
                                        Arc_Plane = ppdata[4].Value.ToString();
                                        Arc_Layer = ppdata[5].Value.ToString();
                                    }
                                    if (del_lay == Arc_Layer || del_lay == "clear")
                                    {
                                        polyp.UpgradeOpen();
                                        polyp.Erase(true);
                                    }
                                }
                            }
                            else
                            {
                                ed.WriteMessage("\n" + "Нет значения дуги");
                            }
                        }
                    }
                    // The four hatch values keep their contents from one loop pass to the next.
                    // When otr is set and all four have been read, Range_len draws the range
                    // again, and resetting Hatch_Angle stops it from firing again until another
                    // matching hatch fills the value in.
                    if (((Hatch_Angle != "-1" && Hatch_Scale != "-1" && Hatch_Pattern != "-1" && Hatch_Layer != "-1")) & otr)
                    {
                        Range_len(br);
                        Hatch_Angle = "-1";
                    }
                }
            }
        }

        [CommandMethod("b_f")]
        public void find_handle()
        {
            // The command does nothing unless the debug mode check passes, so ordinary users get
            // no prompt.
            if (XmlUtils.IsDebugMode())
            {
                if (!CheckEnterPoint(true)) return;
                // The input is a semicolon-separated list of handles; "1A;2B", for example,
                // highlights both entities and leaves handl_sel as ";1A;2B".
                var list_handle = Microsoft.VisualBasic.Interaction.InputBox("Хендл блока", "", "", -1, -1);
                foreach (string ok in list_handle.Split(';'))
                {
                    // Empty or single-space items are skipped, such as the one produced by a
                    // trailing semicolon.
                    if (ok == "" || ok == " ")
                        continue;
                    ObjectId id = BaseUtils.GetObjectIDByHandle(Application.DocumentManager.MdiActiveDocument.Database, ok);
                    using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        if (id != ObjectId.Null && !id.IsErased)
                        {
                            var DBO = tr.GetObject(id, OpenMode.ForRead);
                            var idDict = DBO.ExtensionDictionary;
                            var dict = tr.GetObject(idDict, OpenMode.ForRead) as DBDictionary;


                            if (DBO != null && !DBO.IsErased)
                            {
                                var ent = DBO as Entity;
                                if (ent != null)
                                {
                                    // Highlighting changes only the display and is not stored in
                                    // the drawing; the handle is recorded so that the hide command
                                    // can undo it later.
                                    ent.Highlight();
                                    handl_sel += ";" + ok;
                                }

                            }
                        }
                        tr.Commit();
                    }
                }
            }
        }

        [CommandMethod("b_h")]
        public void hide_handle()
        {
            if (XmlUtils.IsDebugMode())
            {
                if (!CheckEnterPoint(true)) return;
                // handl_sel starts with ';', so the first item after Split is empty and is skipped
                // by the test below.
                foreach (string ok in handl_sel.Split(';'))
                {
                    if (ok == "" || ok == " ")
                        continue;
                    ObjectId id = BaseUtils.GetObjectIDByHandle(Application.DocumentManager.MdiActiveDocument.Database, ok);
                    using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        if (id != ObjectId.Null && !id.IsErased)
                        {
                            var DBO = tr.GetObject(id, OpenMode.ForRead);
                            var idDict = DBO.ExtensionDictionary;
                            var dict = tr.GetObject(idDict, OpenMode.ForRead) as DBDictionary;


                            if (DBO != null && !DBO.IsErased)
                            {
                                var ent = DBO as Entity;
                                ent.Unhighlight();

                            }
                        }
                        tr.Commit();
                    }
                }
                // The list is cleared after every recorded handle has been processed, so a second
                // run of the hide command does nothing.
                handl_sel = "";
            }
        }

        [CommandMethod("tordezo-ZKPS")]
        public void Tordezo_ZKPS()
        {
            if (!CheckEnterPoint(true)) return;
            set_measurment();
            SettingZKPS f = new SettingZKPS();
            Application.ShowModelessDialog(f);
        }

        /// <summary>
        /// Debug-only helper that prints each selected object's ObjectId, its handle as hex and the
        /// handle's decimal Value.
        /// </summary>
        [CommandMethod("aaa")]
        public static void PrintSelectedHandles()
        {
            if (XmlUtils.IsDebugMode())
            {
                Document adoc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = adoc.Editor;

                PromptSelectionResult selres = ed.GetSelection();


                if (selres.Status == PromptStatus.OK)
                {
                    using (DocumentLock dl = adoc.LockDocument())
                    {
                        using (Transaction tr = adoc.TransactionManager.StartTransaction())
                        {

                            foreach (SelectedObject selobj in selres.Value)
                            {
                                try
                                {
                                    Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                                    // Printing both forms of the handle maps the hex text used in
                                    // extended data to the decimal text used by UgoRecord.Handle;
                                    // for example, handle 1A has the Value 26.
                                    ed.WriteMessage(selobj.ObjectId + " - " + selobj.ObjectId.Handle + " - " + selobj.ObjectId.Handle.Value + "\n");
                                }
                                catch (Exception)
                                {
                                }
                            }

                            tr.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Erases the hatch and the arc polyline whose handles the block's record XML stores,
        /// clears those handles and writes the record back. It returns the result of Range_len when
        /// otr asks for a redraw, and "none" otherwise. del_lay is accepted but not read.
        /// </summary>
        public static string Erase_range(BlockReference br, Transaction tr, Database DB, bool otr = false, string del_lay = "clear")
        {
            // Ищем блок по списку 
            UgoRecord BlockRecord = Globals.UgoList.Find(Item => Item.Handle == br.Handle.Value.ToString());
            // Records are keyed on the decimal handle Value as text (handle 1A is looked up as
            // "26"); a block with no record or no XML returns "none" without touching the drawing.
            if (BlockRecord == null || BlockRecord.XmlContent == null) return "none";

            XmlDocument docBlock = new XmlDocument();
            docBlock.LoadXml(BlockRecord.XmlContent);
            XmlNode blockXmlElem = docBlock.DocumentElement;

            // ищем заливку и удаляем
            string Hatch_handle = XmlUtils.GetAttributValue(blockXmlElem, "Hatch_Handle", "");
            // An empty Hatch_Handle means the block has no fill to remove; an erased or unknown
            // handle is skipped the same way.
            if (Hatch_handle != "")
            {
                var id = BaseUtils.GetObjectIDByHandle(DB, Hatch_handle);
                if (id != ObjectId.Null && !id.IsErased)
                {
                    var zn = tr.GetObject(id, OpenMode.ForWrite);
                    if (zn != null)
                    {
                        // The id is added to Globals._ids_deleted before the erase, and the
                        // IndexOf test keeps each id in the list only once.
                        if (Globals._ids_deleted.IndexOf(id) < 0)
                            Globals._ids_deleted.Add(id);
                        zn.Erase();
                        zn.Dispose();
                    }
                }
            }
            // ищем дугу и удаляем
            string Arc_Start = "-1";
            string Arc_End = "-1";
            string Arc_Plane = "-1";
            string Arc_Layer = "-1";

            // The arc's parameters are read from its extended data before it is erased; here they
            // sit at entries 1 to 4, one position earlier than the layout Erase_range_old reads.
            var Arc_handle = XmlUtils.GetAttributValue(blockXmlElem, "Circle_Handle", "");
            if (Arc_handle != "")
            {
                var id = BaseUtils.GetObjectIDByHandle(DB, Arc_handle);
                if (id != ObjectId.Null && !id.IsErased)
                {
                    Polyline zn = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                    if (zn != null)
                    {
                        if (zn.GetXDataForApplication("OwnerHandle") != null)
                        {
                            // These values are used only to decide on the redraw at the end of the
                            // method and are not stored anywhere.
                            TypedValue[] pdata = zn.GetXDataForApplication("OwnerHandle").AsArray();
                            if (pdata.Length > 0)
                            {
                                Arc_Start = pdata[1].Value.ToString();
                                Arc_End = pdata[2].Value.ToString();
                                Arc_Plane = pdata[3].Value.ToString();
                                Arc_Layer = pdata[4].Value.ToString();
                            }
                        }
                    }

                    // The same object is fetched again for write through the same transaction and
                    // then erased.
                    var zn2 = tr.GetObject(id, OpenMode.ForWrite);
                    if (zn2 != null)
                    {
                        if (Globals._ids_deleted.IndexOf(id) < 0)
                            Globals._ids_deleted.Add(id);
                        zn2.Erase();
                        zn2.Dispose();
                    }
                }
            }

            // Both handles are cleared so that the next Range_create finds no Circle_Handle and
            // draws the range from scratch. The changed XML goes back into the record, which is
            // marked as changed.
            XmlUtils.SetAttributValue(blockXmlElem, "Hatch_Handle", "");
            XmlUtils.SetAttributValue(blockXmlElem, "Circle_Handle", "");
            BlockRecord.XmlContent = blockXmlElem.OuterXml;
            BlockRecord.IsChanged = true;

            // Only this one record is passed to UpdateDwg, together with the caller's transaction,
            // so the write-back becomes part of the caller's commit.
            var list = new List<UgoRecord>();
            list.Add(BlockRecord);
            BaseUtils.UpdateDwg(tr, null, list);

            // With otr set, the range is drawn again when all four arc values were read or the
            // record had a Circle_Handle. Range_create passes true, so running it again replaces
            // an existing range; the delete commands pass false and always get "none".
            if (((Arc_Start != "-1" && Arc_End != "-1" && Arc_Plane != "-1" && Arc_Layer != "-1") ||
                 Arc_handle != "") & otr)
            {
                return Range_len(br);
            }

            return "none";
        }

        /// <summary>
        /// Uses the same selection flow as the range delete command, but Cancel returns without
        /// printing anything.
        /// </summary>
        [CommandMethod("tordezo-range-create", CommandFlags.UsePickSet)]
        public void Range_Create()
        {
            if (!CheckEnterPoint(true)) return;
            set_measurment();
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;

            PromptSelectionResult selres = adoc.Editor.SelectImplied();
            if (selres.Status != PromptStatus.OK)
            {
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                selres = adoc.Editor.GetSelection(filter);
            }
            // A filtered selection that finds nothing returns Error, which prints the no-blocks
            // message.
            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                return;
            }
            else if (selres.Value.Count > 0)
            {
                // The four string arguments are passed empty.
                Range_create(selres, "", "", "", "");
            }
        }

        [CommandMethod("tordezo-static-range-delete", CommandFlags.UsePickSet)]
        public void Static_Range_Delete()
        {
            if (!CheckEnterPoint(true)) return;
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            PromptSelectionResult selres = adoc.Editor.SelectImplied();

            if (selres.Status != PromptStatus.OK)
            {
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                selres = adoc.Editor.GetSelection(filter);
            }

            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                return;
            }
            else if (selres.Value.Count > 0)
            {
                // false switches the selected blocks' zone visibility off; the create command
                // below passes true.
                Range_create_static(selres, false);
            }
        }

        [CommandMethod("tordezo-static-range-create", CommandFlags.UsePickSet)]
        public void Static_Range_Create()
        {
            if (!CheckEnterPoint(true)) return;
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            PromptSelectionResult selres = adoc.Editor.SelectImplied();

            if (selres.Status != PromptStatus.OK)
            {
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                selres = adoc.Editor.GetSelection(filter);
            }

            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                return;
            }
            else if (selres.Value.Count > 0)
            {
                // true sets the zone visibility according to Globals.ZonesAreaType.
                Range_create_static(selres, true);
            }
        }

        [CommandMethod("tordezo-static-range-remove")]
        public void Static_Range_Remove()
        {
            if (!CheckEnterPoint(true)) return;
            // Each of these zone commands sets its flag first and then passes it to ShowZones, so
            // ShowZones always gets the new state as its last argument.
            Globals.IsSZones = false;

            BaseUtils.ShowZones(true, false, false, false, Globals.IsSZones);
        }

        [CommandMethod("tordezo-static-range-add")]
        public void Static_Range_Add()
        {
            if (!CheckEnterPoint(true)) return;
            Globals.IsSZones = true;

            BaseUtils.ShowZones(true, false, false, false, Globals.IsSZones);
        }

        [CommandMethod("tordezo-dynamic-range-remove")]
        public void Dynamic_Range_Remove()
        {
            if (!CheckEnterPoint(true)) return;
            // The dynamic-zone remove passes false and true as the first two arguments, while the
            // matching add passes true and true.
            Globals.IsDZones = false;
            BaseUtils.ShowZones(false, true, false, false, Globals.IsDZones);
        }

        [CommandMethod("tordezo-dynamic-range-add")]
        public void Dynamic_Range_Add()
        {
            if (!CheckEnterPoint(true)) return;
            Globals.IsDZones = true;
            BaseUtils.ShowZones(true, true, false, false, Globals.IsDZones);
        }

        [CommandMethod("tordezo-all-range-remove")]
        public void All_Range_remove()
        {
            if (!CheckEnterPoint(true)) return;
            // Removing all zones clears all three flags before ShowZones runs, so no flag is left
            // on that could bring zones back.
            Globals.IsZones = false;
            Globals.IsSZones = false;
            Globals.IsDZones = false;
            BaseUtils.ShowZones(true, true, false, false, Globals.IsZones);
        }

        [CommandMethod("tordezo-all-range-add")]
        public void All_Range_add()
        {
            if (!CheckEnterPoint(true)) return;
            // Adding all zones sets all three flags before ShowZones runs.
            Globals.IsZones = true;
            Globals.IsSZones = true;
            Globals.IsDZones = true;
            BaseUtils.ShowZones(true, true, false, false, Globals.IsZones);
        }

        /// <summary>
        /// Detaches each selected block record from its lines: it renames the block, clears its
        /// parent and path fields, deletes the linked main lines port by port, clears each port's
        /// line name and writes everything back to the record and the PSTN attribute.
        /// </summary>
        [CommandMethod("tordezo-blocks-clear", CommandFlags.UsePickSet)]
        public void Blocks_clear()
        {
            if (!CheckEnterPoint(true)) return;
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            PromptSelectionResult selres = adoc.Editor.SelectImplied();
            if (selres.Status != PromptStatus.OK)
            {
                TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter filter = new SelectionFilter(tvs);
                selres = adoc.Editor.GetSelection(filter);
            }
            if (selres.Status == PromptStatus.OK && selres.Value.Count > 0)
            {
                using (DocumentLock dl = adoc.LockDocument())
                {
                    StructDwgParam XmlReplace = XmlUtils.GetDwgParams(Path.GetFileName(adoc.Name));
                    double zoom_scale = XmlReplace.Scale;
                    string NotVariantBlock = "";

                    foreach (SelectedObject selobj in selres.Value)
                    {
                        try
                        {
                            BlockReference br = null;
                            // Each block gets its own transaction. A continue inside the using
                            // block disposes the transaction without a commit, so nothing is
                            // written for a block that has no record.
                            using (Transaction tr = adoc.TransactionManager.StartTransaction())
                            {
                                Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                                br = ent as BlockReference;
                                // An entity that is not a block reference leaves br null, so
                                // reading its handle throws; the catch below skips that object and
                                // moves on.
                                var ugo_block = Globals.UgoList.Find(Item => Item.Handle == br.Handle.Value.ToString());
                                if (ugo_block == null)
                                {
                                    continue;
                                }

                                XmlDocument docBlock = new XmlDocument();
                                docBlock.LoadXml(ugo_block.XmlContent);
                                XmlNode blockXmlElem = docBlock.DocumentElement;

                                var old_position = new Point3d();
                                // The record's stored position is brought up to date with the
                                // block's actual insertion point before any lines are deleted.
                                if (ugo_block != null && ugo_block.Position != br.Position)
                                {
                                    old_position = ugo_block.Position;
                                    ugo_block.Position = br.Position;
                                }

                                var xml2 = new XmlDocument();
                                // The port fragments are wrapped in a single root element so that
                                // they parse as one document; "//port" finds every port, and
                                // changes made to those nodes show up in xmlportsElema.InnerXml
                                // further down.
                                xml2.LoadXml("<ports>" + ugo_block.Ports + "</ports>");
                                var xmlportsElema = xml2.DocumentElement;
                                XmlNodeList nlist = xmlportsElema.SelectNodes("//port");

                                var xmlElement6 = new XmlDocument();
                                xmlElement6.LoadXml(ugo_block.XmlContent);
                                XmlNode blockXmlElem6 = xmlElement6.DocumentElement;
                                string position_type = XmlUtils.GetAttributValue(blockXmlElem6, "position_type", "");
                                string category = XmlUtils.GetAttributValue(blockXmlElem6, "category", "");
                                string acronym = XmlUtils.GetAttributValue(blockXmlElem6, "acronym", "");
                                string position_number = XmlUtils.GetAttributValue(blockXmlElem6, "position_number", "");
                                string address_count = XmlUtils.GetAttributValue(blockXmlElem6, "address_count", "");
                                string position_name = XmlUtils.GetAttributValue(blockXmlElem6, "position_name", "");
                                string parent_handle = XmlUtils.GetAttributValue(blockXmlElem6, "parent_handle", "");
                                string parent_handle_2 = XmlUtils.GetAttributValue(blockXmlElem6, "parent_handle_2", "");
                                // type_port is a semicolon-separated list of line types, checked
                                // in order against each port below.
                                string type_port = BaseUtils.Find_Master_Types(blockXmlElem6);
                                string is_fixed = XmlUtils.GetAttributValue(blockXmlElem6, "is_fixed", "");
                                string radiochannel = XmlUtils.GetAttributValue(blockXmlElem6, "radiochannel", "");
                                // The new position name is built with the first two arguments
                                // empty, and its other parts come from this block's own XML
                                // attributes and self_number.
                                string name_blockUgo = UgoUtils.GetUgoName("", "", position_type, acronym, position_number, address_count, ugo_block.self_number);

                                ugo_block.Acronym = acronym;
                                ugo_block.PositNumber = position_number;                                
                                ugo_block.PositName = name_blockUgo;
                                // The parent and path fields are emptied so that the record no
                                // longer points at any line.
                                ugo_block.ParentHandle = "";
                                ugo_block.ParentLine = "";
                                ugo_block.Path = "";
                                ugo_block.ParentHandle = "";
                                ugo_block.IsChanged = true;

                                foreach (XmlNode node in nlist)
                                {
                                    string supported_types = XmlUtils.GetAttributValue(node, "supported_types", "");
                                    string name = XmlUtils.GetAttributValue(node, "line_name", "");

                                    if (name != "")
                                    {
                                        // Splitting an empty type_port gives one empty item, so
                                        // the empty check guards the loop.
                                        string[] allowedTypeLines = type_port.Split(new char[] { ';' });
                                        if (type_port != "")
                                        {
                                            foreach (string port_type in allowedTypeLines)
                                            {
                                                // The test uses a substring match, so a
                                                // supported_types value of "A;B" matches the type
                                                // "A"; the first matching type wins, and the break
                                                // limits each port to a single delete call.
                                                if (supported_types.Contains(port_type))
                                                {
                                                    // The new line name is the line type's acronym
                                                    // followed by a unique number for that type, and it
                                                    // is built for every matching port.
                                                    string name_line = XmlUtils.GetAcronymByLineType(port_type) + LineUtils.GetUniqueLineNumber(port_type);
                                                    LinkObjects.DeleteMainUgo(adoc, tr, "", br.Position, port_type, name, name_line);
                                                    break;
                                                }
                                            }
                                        }

                                        // A port's line name is cleared even when none of the
                                        // types matched, so every port ends up free.
                                        XmlUtils.SetAttributValue(node, "line_name", "");
                                    }
                                }

                                // MoveObjectUp is called within the same transaction, before the
                                // attributes are updated.
                                BaseUtils.MoveObjectUp(tr, br);

                                foreach (ObjectId attId in br.AttributeCollection)
                                {

                                    AttributeReference attrf = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                    // Do nothing until we know we have the tag we are looking for
                                    if (attrf == null) continue;
                                    if (attrf.Tag == "PSTN")
                                    {
                                        // The attribute is opened for write only when its text
                                        // really differs, which avoids needless writes.
                                        if (attrf.TextString != ugo_block.PositName)
                                        {
                                            attrf.UpgradeOpen();
                                            attrf.TextString = ugo_block.PositName;
                                        }
                                    }
                                }

                                // The changed ports replace the stored ones, and the record goes
                                // to UpdateDwg before the commit, so both changes land in the same
                                // transaction.
                                ugo_block.Ports = xmlportsElema.InnerXml;
                                ugo_block.IsChanged = true;
                                BaseUtils.UpdateDwg(tr, null, new List<UgoRecord>() { ugo_block });

                                tr.Commit();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (NotVariantBlock != "")
                    {
                        System.Windows.Forms.MessageBox.Show("У блока " + NotVariantBlock.Substring(0, NotVariantBlock.Length - 2) + " нет параметров установки", "Предупреждение",
                                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

            }
        }

        /// <summary>
        /// Sets the small and large images of one menu macro in the partial customization file,
        /// pushes the change into the workspace in both the partial and the main file, saves both,
        /// and reloads the menus.
        /// </summary>
        public void CUI_Up()
        {
            string FilePath = "22221.png";

            // MENUNAME gives the main customization file without its extension, so ".cuix" is
            // added to it.
            object mnn_ = Application.GetSystemVariable("MENUNAME");
            string mnn = mnn_ as string;
            mnn += ".cuix";
            CustomizationSection main_cs = new CustomizationSection(mnn);
            CustomizationSection tordezo_cs = null;
            // The last partial file whose path contains the substring wins, and the test is
            // case-sensitive.
            foreach (string path in main_cs.PartialCuiFiles)
            {
                if (path.Contains("telrovex"))
                {
                    tordezo_cs = new CustomizationSection(path);
                }
            }

            // The macro and ribbon ids are fixed identifiers in the customization files.
            var macro = tordezo_cs.getMenuMacro("MMU_191_BBF32");


            macro.macro.SmallImage = FilePath;
            macro.macro.LargeImage = FilePath;

            // The partial file is saved before the workspace updates that refer to it are made and
            // saved.
            tordezo_cs.Save();

            tordezo_cs.UpdateWSPop("MMU_191_BBF32", "TELROVEX", "RBNU_220_AE1B3", 0);

            main_cs.UpdateWSPop("MMU_191_BBF32", "TELROVEX", "RBNU_220_AE1B3", 0);
            main_cs.UpdateWorkspaceComplete();

            main_cs.UpdateWorkspaceConfig("TELROVEX", true, true);
            main_cs.Save();

            // ReloadAllMenus runs last, so AutoCAD loads the files that were just saved.
            Application.ReloadAllMenus();
        }

        #endregion

        #region methodes Range

        /// <summary>
        /// Looks up the block's record by its decimal handle text and draws its range at the
        /// block's insertion point; "none" means that no record was found.
        /// </summary>
        public static string Range_len(BlockReference br)
        {
            // Ищем блок по списку 
            UgoRecord BlockRecord = Globals.UgoList.Find(Item => Item.Handle == br.Handle.Value.ToString());
            if (BlockRecord == null || BlockRecord.XmlContent == null) return "none";

            // The rotation is changed from radians to degrees and formatted with the current
            // culture; a rotation of π/2, for example, becomes "90".
            return Draw.Draw_range(BlockRecord, br.Position, Globals.ZoneAccuracy,
                 "0", Convert.ToString(br.Rotation / Math.PI * 180), "360", "0", false);
        }

        /// <summary>
        /// The status checks are repeated here because the method is public and static and can be
        /// called with any result. k, len, angl_diap and lay are not read.
        /// </summary>
        public static void Range_create(PromptSelectionResult selres, string k, string len,
                                                         string angl_diap, string lay)
        {
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                return;
            }
            else if (selres.Value.Count < 1)
            {
                return;
            }
            else
            {

                using (DocumentLock dl = adoc.LockDocument())
                {
                    // XRecBlocks runs both before and after the loop, under the same document
                    // lock.
                    BaseUtils.XRecBlocks(adoc);
                    string NotVariantBlock = "";
                    foreach (SelectedObject selobj in selres.Value)
                    {
                        try
                        {
                            BlockReference br = null;
                            // The block reference is read while its transaction is open.
                            using (Transaction tr = adoc.TransactionManager.StartTransaction())
                            {
                                Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                                br = ent as BlockReference;
                                if (br != null)
                                {
                                    var ugo_block = Globals.UgoList.Find(Item => Item.Handle == br.Handle.Value.ToString());
                                    if (ugo_block == null)
                                    {
                                        continue;
                                    }
                                    XmlDocument docBlock = new XmlDocument();
                                    docBlock.LoadXml(ugo_block.XmlContent);
                                    XmlNode blockXmlElem = docBlock.DocumentElement;

                                    // A record without a Circle_Handle has no range yet, so
                                    // Range_len draws one; a return value of "false" marks the
                                    // block as having no installation parameters.
                                    if (XmlUtils.GetAttributValue(blockXmlElem, "Circle_Handle", "") == "")
                                    {
                                        // Each such block adds its position name followed by ", "
                                        // to the list for the warning below.
                                        if (Range_len(br) == "false")
                                        {
                                            NotVariantBlock = NotVariantBlock + ugo_block.PositName + ", ";
                                        }
                                    }
                                    else
                                    {
                                        // A record that already has a range goes to Erase_range
                                        // with otr true, which erases the old range and draws it
                                        // again.
                                        Erase_range(br, tr, adoc.Database, true, "clear");
                                    }
                                }
                                tr.Commit();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // The last two characters, the trailing ", ", are cut off; "A1, B2, ", for
                    // example, becomes "A1, B2".
                    if (NotVariantBlock != "")
                    {
                        System.Windows.Forms.MessageBox.Show("У блока " + NotVariantBlock.Substring(0, NotVariantBlock.Length - 2) + " нет параметров установки", "Предупреждение",
                                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    BaseUtils.XRecBlocks(adoc);
                }

            }
        }

        /// <summary>
        /// Switches the static zone display of the selected dynamic blocks through their writable
        /// "zone_vis" property, one transaction per object; objects that are not dynamic blocks are
        /// committed unchanged.
        /// </summary>
        public static void Range_create_static(PromptSelectionResult selres, bool create)
        {
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = adoc.Editor;
            if (selres.Status == PromptStatus.Error)
            {
                ed.WriteMessage("Нет блоков");

            }
            else if (selres.Status == PromptStatus.Cancel)
            {
                return;
            }
            else if (selres.Value.Count < 1)
            {
                return;
            }
            else
            {
                StructDwgParam XmlReplace = XmlUtils.GetDwgParams(adoc.Name);

                using (DocumentLock dl = adoc.LockDocument())
                {
                    string NotVariantBlock = "";
                    foreach (SelectedObject selobj in selres.Value)
                    {
                        try
                        {
                            BlockReference br = null;
                            using (Transaction tr = adoc.TransactionManager.StartTransaction())
                            {
                                Entity ent = (Entity)tr.GetObject(selobj.ObjectId, OpenMode.ForRead);
                                br = ent as BlockReference;
                                // Only dynamic block references expose the property collection
                                // that is searched below.
                                if (br != null && br.IsDynamicBlock)
                                {
                                    foreach (DynamicBlockReferenceProperty prop in br.DynamicBlockReferencePropertyCollection)
                                    {
                                        if (!prop.ReadOnly)
                                        {
                                            // Read-only properties are skipped before the name is
                                            // compared, so a read-only "zone_vis" is never
                                            // changed.
                                            if (prop.PropertyName == "zone_vis")
                                            {
                                                try
                                                {
                                                    string val = prop.Value as string;
                                                    // When creating, ZonesAreaType 0 selects
                                                    // "vis_circle" and 1 selects "vis_hatch"; any other
                                                    // type leaves the value as it is. The property is
                                                    // written only when it differs, so a block already
                                                    // in the right state stays untouched.
                                                    if (create)
                                                    {
                                                        if (Globals.ZonesAreaType == 0 && val != "vis_circle")
                                                        {
                                                            prop.Value = "vis_circle";
                                                        }
                                                        else if (Globals.ZonesAreaType == 1 && val != "vis_hatch")
                                                        {
                                                            prop.Value = "vis_hatch";
                                                        }
                                                    }
                                                    else if (val != "vis_off")
                                                    {
                                                        // Removing sets "vis_off" unless the block already
                                                        // has it.
                                                        prop.Value = "vis_off";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A rejected value is printed to the command line,
                                                    // and the loop carries on with the next property.
                                                    adoc.Editor.WriteMessage("error:" + ex.Message);
                                                }
                                            }
                                        }
                                    }
                                }


                                tr.Commit();
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                    if (NotVariantBlock != "")
                    {
                        System.Windows.Forms.MessageBox.Show("У блока " + NotVariantBlock.Substring(0, NotVariantBlock.Length - 2) + " нет параметров установки", "Предупреждение",
                                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// Switches raster image frames off through the ACAD_IMAGE_VARS entry in the named objects
        /// dictionary, creating that entry first when the drawing has none; any failure aborts the
        /// transaction.
        /// </summary>
        [CommandMethod("Tordezo-FrameOff")]
        public static void CmdImageFrameOff()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (DocumentLock dl = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        DBDictionary namedDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                        RasterVariables imageVars;
                        string varsKey = "ACAD_IMAGE_VARS";
                        // An existing entry is opened for write; a new RasterVariables is created
                        // only when the key is missing.
                        if (namedDict.Contains(varsKey))
                        {
                            ObjectId varsId = namedDict.GetAt(varsKey);
                            imageVars = (RasterVariables)tr.GetObject(varsId, OpenMode.ForWrite);
                        }
                        else
                        {
                            // The dictionary has to be upgraded to write before SetAt, and the new
                            // object has to be added to the transaction afterwards so that it is
                            // saved on commit.
                            imageVars = new RasterVariables();
                            namedDict.UpgradeOpen();
                            namedDict.SetAt(varsKey, imageVars);
                            tr.AddNewlyCreatedDBObject(imageVars, true);
                        }
                        // Only the ImageFrame value separates this command from Tordezo-FrameOn.
                        imageVars.ImageFrame = FrameSetting.ImageFrameOff;
                        tr.Commit();
                    }
                    catch { tr.Abort(); }
                }
            }
        }

        [CommandMethod("Tordezo-FrameOn")]
        public static void CmdImageFrameOn()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (DocumentLock dl = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        DBDictionary namedDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                        RasterVariables imageVars;
                        string varsKey = "ACAD_IMAGE_VARS";
                        if (namedDict.Contains(varsKey))
                        {
                            ObjectId varsId = namedDict.GetAt(varsKey);
                            imageVars = (RasterVariables)tr.GetObject(varsId, OpenMode.ForWrite);
                        }
                        else
                        {
                            imageVars = new RasterVariables();
                            namedDict.UpgradeOpen();
                            namedDict.SetAt(varsKey, imageVars);
                            tr.AddNewlyCreatedDBObject(imageVars, true);
                        }
                        // ImageFrameAbove shows the frames, where the off command sets
                        // ImageFrameOff.
                        imageVars.ImageFrame = FrameSetting.ImageFrameAbove;
                        tr.Commit();
                    }
                    catch { tr.Abort(); }
                }
            }
        }

        [CommandMethod("Tordezo-CUI")]
        public static void Update_CUI()
        {
            Globals.Check_CUI();
        }

        /// <summary>
        /// Aligning the world axes onto the same world axes gives the identity matrix, so the
        /// current UCS becomes the world coordinate system.
        /// </summary>
        [CommandMethod("I")]
        public static void ResetUcsToWorld()
        {
            Matrix3d ucs = Matrix3d.AlignCoordinateSystem(
                Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = ucs;
        }

        /// <summary>
        /// Passes the active document to Globals.CuiUnload; a document must be active when this is
        /// called.
        /// </summary>
        public static void UnloadCui()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Globals.CuiUnload(doc);
        }

        /// <summary>
        /// Holds the ';'-separated handles that find_handle has highlighted, each written with a
        /// leading ';'. hide_handle reads the list and then empties it, and since it is an instance
        /// field, each document keeps its own list.
        /// </summary>
        public string handl_sel = "";

    }
}
