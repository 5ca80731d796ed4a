// Stands for the maker's web services, written for this project.
//
//   mono VendorServices.exe PORT SERVER.pfx [PID]     (PORT 0: any free port; it ends with process PID)
//
// Listens on 127.0.0.1:PORT as the HTTP proxy that http_proxy / https_proxy name, and prints
// "listening on 127.0.0.1:PORT" once it is ready. A "CONNECT host:443" is answered with 200;
// then it speaks TLS as that host with the certificate from SERVER.pfx (made by certs.sh for the
// maker's host names), reads one HTTP request and answers it by host and path from services.xml
// beside it: the accounts (sign-in), the version list (update check), the catalogue with prices
// (catalogue update, commercial offer) and the online data of the catalogue's tags.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace VendorServices
{
    internal static class Program
    {
        private static XmlDocument data = new XmlDocument();
        private static X509Certificate2 certificate;
        /// <summary>Hash handed out at sign-in -> login.</summary>
        private static readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
        private static int offerNumber;

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: VendorServices.exe PORT SERVER.pfx [PID]");
                return 2;
            }
            data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.xml"));
            offerNumber = int.Parse(data.SelectSingleNode("//kp/@number").Value);
            certificate = new X509Certificate2(args[1], "");
            if (args.Length > 2)
            {
                Process parent = Process.GetProcessById(int.Parse(args[2]));
                // Mono's WaitForExit does not wait for a process that is not its child.
                new Thread(() => { while (!parent.HasExited) Thread.Sleep(1000); Environment.Exit(0); }) { IsBackground = true }.Start();
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream net = client.GetStream())
                {
                    string[] connect = ReadLine(net).Split(' ');
                    while (ReadLine(net) != "") { }
                    if (connect[0] != "CONNECT" || !connect[1].EndsWith(":443"))
                    {
                        Write(net, 405, "text/plain", "only CONNECT host:443");
                        return;
                    }
                    Write(net, "HTTP/1.1 200 Connection established\r\n\r\n");
                    using (SslStream ssl = new SslStream(net))
                    {
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        Answer(ssl, connect[1].Substring(0, connect[1].Length - 4));
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("VendorServices: " + e.Message);
            }
        }

        private static void Answer(Stream s, string host)
        {
            string[] request = ReadLine(s).Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line = ReadLine(s); line != ""; line = ReadLine(s))
                headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
            if (headers.TryGetValue("Expect", out string expect) && expect == "100-continue")
                Write(s, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length) : 0];
            for (int read = 0; read < body.Length;)
                read += s.Read(body, read, body.Length - read);

            string method = request[0], target = request[1];
            string path = target.Split('?')[0];
            Dictionary<string, string> query = Form(target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "");
            string url = host + path;
            lock (data) // the requests' threads read the one XmlDocument in turn
            if (method == "GET" && path == "/" && (host == "www.cadvendor.example" || host == "vendor.example"))
                Write(s, 200, "text/html", data.SelectSingleNode("//page").InnerText);
            else if (method == "POST" && url == "services.cadvendor.example/auth/")
                Write(s, 200, "application/json", SignIn(Form(Encoding.UTF8.GetString(body))));
            else if (method == "GET" && url == "services.cadvendor.example/telrovex/xml_tag/")
                Write(s, 200, "application/xml", OnlineData(query));
            else if (method == "GET" && url == "updates.example/services/cad/bcad.xml")
                Write(s, 200, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + data.SelectSingleNode("//telrovex").OuterXml);
            else if (method == "POST" && url == "updates.example/services/version.php")
                Write(s, 200, "application/xml", Version(Form(Encoding.UTF8.GetString(body))));
            else if (method == "POST" && url == "services.vendor.example/kp/" && sessions.ContainsKey((string)JObject.Parse(Encoding.UTF8.GetString(body))["hash"] ?? ""))
                Write(s, 200, "application/json", Offer(JObject.Parse(Encoding.UTF8.GetString(body))));
            else
                Write(s, 404, "text/plain", "not found: " + method + " " + url);
        }

        /// <summary>AUTH_USER / AUTH_PW against the accounts; a new hash per sign-in.</summary>
        private static string SignIn(Dictionary<string, string> form)
        {
            form.TryGetValue("AUTH_USER", out string user);
            form.TryGetValue("AUTH_PW", out string password);
            XmlElement account = data.SelectNodes("//accounts/account").Cast<XmlElement>()
                .FirstOrDefault(a => a.GetAttribute("login") == user && a.GetAttribute("password") == password);
            if (account == null)
                return new JObject { ["status"] = "error" }.ToString();
            string hash = Guid.NewGuid().ToString("N");
            sessions[hash] = user;
            return new JObject { ["status"] = "ok", ["User_ID"] = int.Parse(account.GetAttribute("User_ID")), ["hash"] = hash, ["FIO"] = account.GetAttribute("FIO") }.ToString();
        }

        /// <summary>The documents, forum, video and articles of one tag, for a signed-in hash.</summary>
        private static string OnlineData(Dictionary<string, string> query)
        {
            query.TryGetValue("tag", out string tag);
            XmlElement product = data.SelectNodes("//products/product").Cast<XmlElement>().FirstOrDefault(p => p.GetAttribute("tag") == tag);
            if (!query.TryGetValue("hash", out string hash) || !sessions.ContainsKey(hash) || product == null)
                return "";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><products>" + product.OuterXml + "</products>";
        }

        /// <summary>The newest release, and the changes of every release later than the product's ver.</summary>
        private static string Version(Dictionary<string, string> form)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(form["xml"]);
            Version have = new Version(((XmlElement)request.SelectSingleNode("//product")).GetAttribute("ver"));
            XmlNode versions = data.SelectSingleNode("//versions");
            List<XmlElement> releases = versions.ChildNodes.OfType<XmlElement>().OrderByDescending(r => new Version(r.GetAttribute("ver"))).ToList();
            string descr = string.Join("\n", releases.Where(r => new Version(r.GetAttribute("ver")) > have)
                .Select(r => r.GetAttribute("ver") + ":\n" + r.InnerText.Trim()));
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<check_updates><curr_ver/><descr/><link_file/></check_updates>");
            reply.SelectSingleNode("//curr_ver").InnerText = releases[0].GetAttribute("ver");
            reply.SelectSingleNode("//descr").InnerText = descr;
            reply.SelectSingleNode("//link_file").InnerText = versions.Attributes["link_file"].Value;
            return reply.OuterXml;
        }

        /// <summary>Prices the products from the catalogue: total, VAT in it, number, date, guid, QR code.</summary>
        private static string Offer(JObject order)
        {
            double rate = double.Parse(data.SelectSingleNode("//kp/@vat").Value, CultureInfo.InvariantCulture);
            JArray prices = new JArray();
            double total = 0;
            foreach (JObject product in order["products"].OfType<JObject>())
            {
                string id = (string)product["product"];
                XmlElement item = data.SelectNodes("//telrovex/*/*[@id]").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("id") == id);
                if (item == null || item.GetAttribute("price") == "")
                    continue;
                double price = double.Parse(item.GetAttribute("price"), CultureInfo.InvariantCulture);
                prices.Add(new JObject { ["id"] = id, ["price"] = price });
                total += double.Parse(((string)product["quant"]).Replace(',', '.'), CultureInfo.InvariantCulture) * price;
            }
            int itogo = (int)Math.Round(total);
            string guid = Guid.NewGuid().ToString();
            byte[] png;
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData code = generator.CreateQrCode("https://shop.vendor.example/kp/" + guid, QRCodeGenerator.ECCLevel.M))
                png = new PngByteQRCode(code).GetGraphic(10);
            return new JObject
            {
                ["itogo"] = itogo,
                ["nds"] = (int)Math.Round(itogo * rate / (100 + rate)),
                ["number"] = Interlocked.Increment(ref offerNumber).ToString(),
                ["date"] = DateTime.Today.ToString("dd.MM.yyyy"),
                ["guid"] = guid,
                ["qrcode"] = Convert.ToBase64String(png),
                ["products"] = prices,
            }.ToString();
        }

        private static Dictionary<string, string> Form(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return form;
        }

        private static string ReadLine(Stream s)
        {
            var line = new List<byte>();
            for (int b = s.ReadByte(); b != '\n'; b = s.ReadByte())
            {
                if (b < 0) throw new IOException("connection closed");
                if (b != '\r') line.Add((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        private static void Write(Stream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
            s.Flush();
        }

        private static void Write(Stream s, int status, string type, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            Write(s, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Error") + "\r\nContent-Type: " + type + "; charset=utf-8\r\nContent-Length: "
                + bytes.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(bytes, 0, bytes.Length);
            s.Flush();
        }
    }
}
