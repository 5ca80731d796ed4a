/*
 * Talks to remote web services over HTTP and records reachability in shared Globals state.
 * CrJsAsync posts credentials as a form and maps the JSON reply onto aut. CrJsonXNode fetches an
 * XML fragment by tag and hash and wraps its root element in Tordezo_block. reg_site polls a site
 * forever and sets the connection flags. Request failures in the first two paths write a message
 * to the active document's editor and set Globals.Connection_successful to false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Xml;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

using System.Threading;
using System.Net;

namespace TelroVex
{
    /// <summary>
    /// Target of the auth reply. Json.NET fills these properties by matching them to the JSON field
    /// names.
    /// </summary>
    class aut
    {
        public string status { get; set; }
        public int User_ID { get; set; }
        public string hash { get; set; }
        public string FIO { get; set; }

        public aut()
        {
            
        }
    }

    /// <summary>
    /// CrJsAsync sends only AUTH_USER and AUTH_PW; AuthPhase is not read here.
    /// </summary>
    class User
    {
        public string AuthPhase { get; set; }
        public string AUTH_USER { get; set; }
        public string AUTH_PW { get; set; }
        public User()
        {
            
        }

    }

    class Tordezo_block
    {
        public XmlNode block { get; set; }
    }



    class Site_json
    {
        /// <summary>
        /// Returns the response body as text whatever the HTTP status code; network exceptions
        /// propagate to the caller.
        /// </summary>
        static public async Task<string> OutJsAsync(Uri site, Dictionary<string, string> par)
        {
            var formContent = new FormUrlEncodedContent(par);

            var httpClient = new HttpClient();
            var response = await httpClient.PostAsync(site, formContent);
            string responseContent = await response.Content.ReadAsStringAsync();



            return responseContent;
        }
                static public async Task<aut> CrJsAsync(User myCollection)
        {
            var formContent = new Dictionary<string, string>
            {
                { "AUTH_USER", myCollection.AUTH_USER },
                { "AUTH_PW", myCollection.AUTH_PW }
            };
            Uri site = new Uri("https://services.cadvendor.example/auth/");

            string rever = "";
            // On a failed request rever stays empty, and the deserialization below still runs on
            // that empty string.
            try
            {
                rever = await OutJsAsync(site, formContent);
            }
            catch
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка подключения к сервисам Tordezo.");
                Globals.Connection_successful=false;
            }


            aut den;
  
            den = JsonConvert.DeserializeObject<aut>(rever);


            return den;
        }

        static public async Task<string> OutJsonXnodeAsync(string site)
        {
            var httpClient = new HttpClient();
            // When a request exceeds 500 ms, HttpClient throws TaskCanceledException, which
            // becomes an empty string; other exceptions propagate.
            httpClient.Timeout = TimeSpan.FromMilliseconds(500);

            string responseContent = "";
            try
            {
                var response = await httpClient.GetAsync(site);
                responseContent = await response.Content.ReadAsStringAsync();
            }
            catch (TaskCanceledException)
            {
                return "";
            }


            return responseContent;
        }

        static public Tordezo_block CrJsonXNode(string tag, string hash)
        {
            string text = "https://services.cadvendor.example/telrovex/xml_tag/?hash=" + hash + "&tag=" + tag;
            // This decodes percent-escapes across the whole URL, including any in hash and tag.
            string siteUri = Uri.UnescapeDataString(text);

            string rever = "";
            try
            {
                // Task.Run runs the await on a pool thread, so blocking on Result does not wait on
                // the caller's context. Faults arrive wrapped in AggregateException and are
                // handled by the catch below.
                rever = Task.Run(() => OutJsonXnodeAsync(siteUri)).Result;
            }
            catch
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка подключения к сервисам Tordezo.");
                Globals.Connection_successful = false;
            }

            


            // An empty string from a timeout or failure gives null. Otherwise LoadXml throws on
            // malformed XML, and only the root element is returned.
            if (rever!="")
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(rever);

                Tordezo_block den = new Tordezo_block();
                den.block = xml.DocumentElement;
                return den;
            }
                
            else return null;



        }



        /// <summary>
        /// Never returns and blocks the calling thread. Each pass downloads the page. On success it
        /// clears the failure count and calls Globals.ChecksUpdate; on failure it sets the count to
        /// 15.
        /// </summary>
        static public void reg_site()
        {
            while (true)
            { 
                string siteToCheck = null;
                try
                {
                    using (var client = new WebClient())
                    {
                        siteToCheck = client.DownloadString("https://www.cadvendor.example");
                        
                    }
                }
                catch {
                   
                }
                // Null here means DownloadString threw, because the empty catch leaves siteToCheck
                // unassigned.
                if (siteToCheck != null)
                    { 
                        Globals.Connection_successful = true;
                        Globals.Connection_failed = 0;
                        Globals.ChecksUpdate();
                    }
                    else
                {
                    Globals.Connection_successful = false;
                        Globals.Connection_failed = 15;
                        
                    }
                    // Waits 15000 ms, so probes run about every 15 seconds.
                    System.Threading.Thread.Sleep(15000);

            }


        }
    }

}
