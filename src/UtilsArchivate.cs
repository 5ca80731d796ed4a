/*
 * Backs up an AutoCAD project folder into a timestamped zip, and keeps an MD5 fingerprint of the
 * project's drawings and two XML files. Archiving first deletes the Dwg .bak files. It then copies
 * every file outside Backups into Backups\temp, zips that copy and deletes temp. Last, it prunes
 * the oldest archives beyond BackupCount. SaveHashCode writes the fingerprint to Xml\_, and
 * IsHashCode recomputes it and compares; IsHashCode returns false until that file exists. Every
 * path is built from Globals.project_path.
 */
namespace TelroVex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.ConstrainedExecution;
    using System.Security.Cryptography;
    using System.Security.Policy;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;

    internal class UtilsArchivate
    {

        public static void ArchivateProjectFiles()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var dt = System.DateTime.Now;
            doc.Editor.WriteMessage("Архивирование файлов проекта...\n");
            if (Globals.project_path == "") { return; }
            // The name uses the format yyyy-MM-dd HH_mm_ss with zero padding, so alphabetical
            // order equals chronological order, which the Sort before pruning relies on.
            string backup_file_name = dt.Year.ToString("D4")+"-"+ dt.Month.ToString("D2")+ "-" + dt.Day.ToString("D2") + " " + dt.Hour.ToString("D2") + "_" + dt.Minute.ToString("D2") + "_" + dt.Second.ToString("D2");
            string backup_file = Globals.project_path + @"\Backups\"+ backup_file_name + ".zip";
            string ExcludePath = Path.GetFullPath(Globals.project_path + @"\Backups");
            //удаляем bak-файлы в каталоге Dwg перед архивацией
            var bakFiles = System.IO.Directory.GetFiles(Globals.project_path + @"\Dwg\", "*.bak");
            foreach (var bakFile in bakFiles)
            {
                File.Delete(bakFile);
            }

            // Only files sitting directly in Backups are skipped, because the filter compares each
            // file's immediate directory to ExcludePath.
            List<string> files = Directory.GetFiles(Globals.project_path, "*.*", SearchOption.AllDirectories)
                .Where(file => Path.GetDirectoryName(file) != ExcludePath).ToList();
            string target = Globals.project_path + @"\Backups" + @"\temp";
            Directory.CreateDirectory(target);
            foreach (string file in files) {
                // relapath keeps its leading separator: with project path P, the file P\Dwg\a.dwg
                // gives \Dwg\a.dwg. Its folder \Dwg is then created under temp, and the file is
                // copied to P\Backups\temp\Dwg\a.dwg.
                string relapath = file.Replace(Globals.project_path, "");
                if (relapath.Contains(Path.DirectorySeparatorChar)) {
                    Directory.CreateDirectory(target + relapath.Substring(0, relapath.LastIndexOf(Path.DirectorySeparatorChar)));
                }
                System.IO.File.Copy(file,target+relapath, true);
            }
            files = Directory.GetFiles(target, "*.*", SearchOption.AllDirectories)
                .Where(file => Path.GetDirectoryName(file) != ExcludePath).ToList();
            using (FileStream zipToOpen = new FileStream(backup_file, FileMode.Create))
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create, false, System.Text.Encoding.UTF8))
            {
                foreach (string file in files)
                {
                    // Strips temp and the following separator, so P\Backups\temp\Dwg\a.dwg becomes
                    // the entry Dwg\a.dwg.
                    string entryName = file.Substring(target.Length + 1);
                    // A file that cannot be added is reported in the editor, and the remaining
                    // files are still archived.
                    try
                    {
						archive.CreateEntryFromFile(file, entryName);
					}
                    catch (System.Exception ex)
                    {
                        doc.Editor.WriteMessage("\nОшибка: \""+ex.Message+"\"");

                    }
                }
            }
            Directory.Delete(target, true);
            //Удаляем архивы, если их кол-во больше, чем задано свойством BackupCount
            var files_list = Directory.GetFiles(Globals.project_path + @"\Backups\", "*.zip", SearchOption.AllDirectories).ToList();
            files_list.Sort();
            int files_count = files_list.Count;
            if (Globals.BackupCount != 0 && files_count > Globals.BackupCount) {
                // With 7 archives and BackupCount 5, i runs from 1 down to 0, so the two oldest
                // are deleted and 5 remain. A BackupCount of 0 keeps every archive.
                for (int i = files_list.Count- Globals.BackupCount - 1; i >= 0; i--)
                {
                    System.IO.File.Delete(files_list[i]);
                }
            }

        }

        public static bool IsHashCode() {
            bool check = false;
			string hash_file = Globals.project_path + @"\Xml\_";
			if (!File.Exists(hash_file)){
                return check;
            }
            string code = File.ReadAllText(hash_file);
            var project_code = GetProjectHashCode(Globals.project_path);
            // An empty stored code or an empty computed code counts as a mismatch, even if the two
            // are equal.
            bool res = project_code.Equals(code) && code != "" && project_code != "";
            return res;
        }
        /// <summary>
        /// The hashed set is each drawing listed by XmlUtils.GetDwgList that exists in Dwg, plus
        /// bcad.xml and Cables.xml when present. The set is sorted so the hash does not depend on
        /// list order.
        /// </summary>
        private static string GetProjectHashCode(string project_path)
        {
            string hash_code = "";
            List<string> ProjectFilesArr = new List<string>();
            List<string> DwgList = XmlUtils.GetDwgList();
            foreach (var dwg in DwgList)
            {
                if (File.Exists(project_path + @"\Dwg\" + dwg))
                {
                    ProjectFilesArr.Add(project_path + @"\Dwg\" + dwg);
                }
            }
            if (File.Exists(project_path + @"\Xml\bcad.xml"))
            {
                ProjectFilesArr.Add(project_path + @"\Xml\bcad.xml");
            }
            if (File.Exists(project_path + @"\Xml\Cables.xml"))
            {
                ProjectFilesArr.Add(project_path + @"\Xml\Cables.xml");
            }
            ProjectFilesArr.Sort();
            hash_code = ComputeHashCode(ProjectFilesArr);
            return hash_code;
        }
        /// <summary>
        /// Each file feeds its full path and then its contents into the hash. Moving the project
        /// folder therefore changes the result, which is 32 lowercase hex characters.
        /// </summary>
        private static string ComputeHashCode(List<string> ProjectFiles)
        {
            string hashString = "";
            using (MD5 md5 = MD5.Create())
            {
                foreach (string filePath in ProjectFiles)
                {
                    byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(filePath);
                    md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);
                    byte[] fileData = File.ReadAllBytes(filePath);
                    md5.TransformBlock(fileData, 0, fileData.Length, fileData, 0);
                }
                // The empty final block completes the hash; md5.Hash can only be read after this
                // call.
                md5.TransformFinalBlock(new byte[0], 0, 0);
                hashString = BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
            }
            return hashString;
        }
        public static void SaveHashCode() {
            // Nothing is written unless a project path is set, is not "none", and the project has
            // been started.
            if (Globals.project_path != "" && Globals.project_path != "none" && Globals.project_is_started == true)
            {
                string hash_file = Globals.project_path + @"\Xml\_";
                string code =GetProjectHashCode(Globals.project_path);
                System.IO.File.WriteAllText(hash_file, code);
            }
        }
    }


}
