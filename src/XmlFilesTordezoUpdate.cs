/*
 * Reports the installed version to an update service and offers a newer build when one exists.
 * UpdateFileToSite builds a check_updates XML with the login, OS and CAD version and posts it
 * through OutXmlAsync. HasVersion checks the reply before curr_ver is read. Both versions are
 * padded to four numeric parts and compared part by part, and a newer server version opens the
 * UpdateError dialog. The Sbor overloads serialize JsonOut or JsonIn with Newtonsoft.Json.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Xml;
using static TelroVex.Globals;




namespace TelroVex
{
    class XmlFilesTordezoUpdate
    {
        public static string Sbor(JsonOut myCollection)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(myCollection);

            return json;
        }

        public static string Sbor(JsonIn myCollection)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(myCollection);

            return json;
        }

        /// <summary>
        /// Gives false instead of throwing when the reply is not well-formed XML, so the finally
        /// block can test any reply; true needs a curr_ver element anywhere in the document.
        /// </summary>
        private static bool HasVersion(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                return doc.DocumentElement?.SelectSingleNode("//curr_ver") != null;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        // Универсальный POST-запрос
        public static async Task<string> OutXmlAsync(Uri site, string xml)
        {
            // The XML is sent as a single URL-encoded form field named xml; the reply body is
            // returned whatever the status code.
            var dict = new Dictionary<string, string>
            {
                { "xml", xml}
            };
            var content = new FormUrlEncodedContent(dict);
            HttpClient client = new HttpClient();

            HttpResponseMessage httpResponse = await client.PostAsync(site, content);

            string result = await httpResponse.Content.ReadAsStringAsync();
            return result;
        }

        public static void UpdateFileToSite()
        {
            string login_xml = "";
            string hash = "";
            // A login containing @ goes out as an email attribute, anything else as a phone
            // attribute.
            if (login.Contains("@"))
            {
                login_xml = login_xml + " email=\"" + login + "\"";
            }
            else
            {
                login_xml = login_xml + " phone=\"" + login + "\"";
            }

            if (FIO != "")
            {
                login_xml = login_xml + " username=\"" + FIO + "\"";
            }
            // The hash, when set, is passed in the query string, not in the XML body.
            if (hash_code !="")
                hash = "?hash=" + hash_code;
            // Получение сведений об операционной системе
            string AppDataOS = "";

            string AutoCADString = AutocadVer == "" ? "" : " <param p1=\"CAD\" p2=\"" + AutocadVer + "\" />";


            // Получаем строку с версией, билдом, UBR и архитектурой
            string os_name = "";
            // If the key cannot be opened, key is null and every value read below is null too.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                string productName = key?.GetValue("ProductName") as string;    // Windows 11 Pro
                string displayVersion = key?.GetValue("DisplayVersion") as string; // 24H2
                string releaseId = key?.GetValue("ReleaseId") as string;       // 2009 (старый тег)
                string currentBuild = key?.GetValue("CurrentBuild") as string; // 26100
                string ubr = key?.GetValue("UBR") as string;                   // 6584

                string arch = Environment.Is64BitOperatingSystem ? "64" : "32";

                // Without ProductName the OS text falls back to Environment.OSVersion, keeping the
                // same build and x64/x32 suffix.
                if (productName != null)
                {
                    AppDataOS = " <param p1=\"OS\" p2=\"" + productName + " " + displayVersion +" (Build " + currentBuild + "." + ubr + ") x" + arch + "\" />";
                }
                else
                {
                    AppDataOS = $" <param p1=\"OS\" p2=\"{Environment.OSVersion} (Build {currentBuild}.{ubr}) x{arch}\" />";
                }
            }

            // Date is local time; login attributes sit on the product element, and the OS and CAD
            // params sit inside appdata.
            string xmlout = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><products doctype=\"check_updates\" ver=\"3\" date=\"" + 
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\" > <product id=\"YOUR_PRODUCT_ID\" ver=\"" + 
                Globals.Tordezo_verion + "\"" + login_xml + "> <appdata>" + 
                AppDataOS + AutoCADString + "</appdata></product></products > ";

            Uri siteUri = new Uri("https://updates.example/services/version.php" + hash);

            string xml_stat = "";
            try
            {
                xml_stat = Task.Run(() => OutXmlAsync(siteUri, xmlout)).Result;
            }
            catch
            {
                // On failure xml_stat stays empty, so the finally block skips the version check.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка подключения к сервисам Tordezo.");
                Connection_successful = false;
            }
            finally
            {
                // Runs after either branch; an empty reply or one without curr_ver ends the method
                // with no dialog.
                if (xml_stat != "" && HasVersion(xml_stat))
                {
                    XmlDocument xmldoc2 = new System.Xml.XmlDocument();
                    xmldoc2.LoadXml(xml_stat);
                    bool new_vers = true;


                    string new_version = xmldoc2.DocumentElement.SelectSingleNode("//curr_ver").InnerText;


                    string[] vers = Tordezo_verion.Split('.');
                    string[] new_vers1 = new_version.Split('.');
                    if (Tordezo_verion.Split('.').Length > new_version.Split('.').Length)
                    {
                        new_vers1 = (new_version + ".0").Split('.');
                    }
                    else if (Tordezo_verion.Split('.').Length < new_version.Split('.').Length)
                    {
                        vers = (Tordezo_verion + ".0").Split('.');
                    }
                    else if (new_version.Split('.').Length == 3)
                    {
                        new_vers1 = (new_version + ".0").Split('.');
                        vers = (Tordezo_verion + ".0").Split('.');
                    }

                    // Settles equal versions as not newer, because the loop below then finds no
                    // differing part and leaves this value.
                    if (int.Parse(vers[0]) >= int.Parse(new_vers1[0]) &&
                    int.Parse(vers[1]) >= int.Parse(new_vers1[1]) &&
                    int.Parse(vers[2]) >= int.Parse(new_vers1[2]) &&
                    int.Parse(vers[3]) >= int.Parse(new_vers1[3]))
                    {
                        new_vers = false;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        if (int.Parse(vers[i]) < int.Parse(new_vers1[i]))
                        {
                            new_vers = true;
                            break;
                        }
                        else if (int.Parse(vers[i]) > int.Parse(new_vers1[i]))
                        {
                            new_vers = false;
                            break;
                        }
                    }
                    if (new_vers) //предлагаем обновление, если на сервере версия новее
                    {
                        string descr = xmldoc2.DocumentElement.SelectSingleNode("//descr").InnerText;

                        // The dialog gets the download link, a heading with installed and new
                        // versions, and the change list from descr.
                        UpdateError update_error = new UpdateError(
                            xmldoc2.DocumentElement.SelectSingleNode("//link_file").InnerText,
                            "TelroVex.\nУстановленная версия: " + Tordezo_verion + "\nНовая версия:                 " + new_version + "\nСписок изменений:",
                            descr);

                        // ShowDialog is modal, so the method returns only after the user closes
                        // it.
                        update_error.ShowDialog();
                    }
                }
            }
        }
    }
}
