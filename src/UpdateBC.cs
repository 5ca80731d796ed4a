/*
 * Fetches an XML text from a fixed address over HTTP GET and returns it. On any exception it
 * writes a message to the active document's command line, sets Globals.Connection_successful to
 * false and returns null.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using PdfSharpCore.Pdf;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using static TelroVex.Globals;

namespace TelroVex
{
    class UpdateBC
    {

        public static bool check_xml = true;

        //сбор xml для отправки стандартного
        public static string UpdateEqup()
        {
            string xml_stat = null;
            try
            {
                // The call runs on the thread pool and is awaited by blocking on Result; a
                // non-success status still yields the response body.
                xml_stat = Task.Run(() => OutJsonXnodeAsync("https://updates.example/services/cad/bcad.xml")).Result;
            }
            catch
            (Exception)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Ошибка подключения к сервисам Tordezo.");
                Connection_successful = false;
            }
            return xml_stat;
        }

        public static async Task<string> OutJsonXnodeAsync(string site)
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage httpResponse = await client.GetAsync(site);
            string result = await httpResponse.Content.ReadAsStringAsync();
            return result;
        }
    }
}
