/*
 * Holds shared state and data shapes for a form that assembles product blocks, plus helpers that
 * exchange them with a remote service as JSON. CrJsAsync serializes a JsonOut with its Blocks
 * entries, posts it through OutJsAsync and deserializes the reply into a JsonIn, whose PriseBlocks
 * entries Price then searches by id. Around this sit a fixed ceiling-height choice list, a
 * six-field row record, a source-list lookup, a random digit generator and two-decimal formatters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Threading.Tasks;
using Newtonsoft.Json;




namespace TelroVex
{
    public partial class InsertBLocks : System.Windows.Forms.Form
    {

        public static string Big_Img_act = "Hide";
        public static string last_pic_name = "";

        /// <summary>
        /// The third argument of each entry counts up from 0 to 4 in the same order as the height
        /// bands, lowest band first.
        /// </summary>
        private static List<CItemWithValue> CeilingHeightList = new List<CItemWithValue>()
        {
            new CItemWithValue("до 3,5 метров", "", "0"),
            new CItemWithValue("от 3,5 до 6 метров", "", "1"),
            new CItemWithValue("от 6 до 10 метров", "", "2"),
            new CItemWithValue("от 10 до 12 метров", "", "3"),
            new CItemWithValue("выше 12 метров", "", "4")
        };

        private static readonly object _locker = new object();

        public class times_csv
        {
            public times_csv(string valueBrand, string v1, string v2, string v3, string v4, string v5)
            {
                this.name = valueBrand;
                this.dow = v1;
                this.par = v2;
                this.tab = v3;
                this.cou = v4;
                this.time = v5;
            }

            public string name { get; set; }
            public string dow { get; set; }
            public string par { get; set; }
            public string tab { get; set; }
            public string cou { get; set; }
            public string time { get; set; }
        }

        private enum MoveDirection
        {
            /// <summary>
            /// The underlying values are signed steps, -1 for Up and 1 for Down.
            /// </summary>
            Up = -1,
            Down = 1
        }
    }

    public class Items_list_with_image
    {
        public string name;
        public XmlNode tag;
        public Bitmap FavImage;
        public string FavState;

        public Items_list_with_image(string name, XmlNode tag, Bitmap FavImage, string FavState)
        {
            this.name = name;
            this.tag = tag;
            this.FavImage = FavImage;
            this.FavState = FavState;
        }
    }

    class Souse_List
    {
        public string name;
        public string url;
        public string url_name;

        public Souse_List(string name, string url, string url_name)
        {
            this.name = name;
            this.url = url;
            this.url_name = url_name;
        }

        /// <summary>
        /// Returns true if at least one entry matches on name and url_name and the prefix checks
        /// pass; the loop keeps scanning after a hit, so duplicates give the same result, and an
        /// empty list gives false.
        /// </summary>
        public static Boolean Source_list_find(List<Souse_List> list, string name, string url_name, string url)
        {
            Boolean act = false;
            foreach (Souse_List line in list)
            {
                // The url argument and the entry's url are each tested against a different prefix,
                // and both checks must hold together with the two name matches.
                if (line.name == name && line.url_name == url_name && url.StartsWith("https://vendor.example/") && line.url.StartsWith("https://shop.vendor.example/"))
                {
                    act = true; //если есть в списке то истина
                }
            }
            return act;
        }
    }

    public class Blocks
    {
        /// <summary>
        /// Serialized under the JSON key "product" rather than "name".
        /// </summary>
        [JsonProperty("product")]
        public string name { get; set; }
        public string quant { get; set; }
        public string meas { get; set; }
    }

    public class JsonOut
    {
        public double ver { get; set; }
        public string hash { get; set; }
        public string id { get; set; }
        [JsonProperty("products")]
        public Blocks[] products { get; set; }
    }

    public class PriseBlocks
    {
        public string id { get; set; }
        public double price { get; set; }
    }

    public class JsonIn
    {
        public int itogo { get; set; }
        public int nds { get; set; }
        public string qrcode { get; set; }
        /// <summary>
        /// The reply's "number" field is read into act.
        /// </summary>
        [JsonProperty("number")]
        public string act { get; set; }
        public string date { get; set; }
        public string guid { get; set; }
        public PriseBlocks[] products { get; set; }

    }

    class Create
    {
        public static string RandomDigits(int len)
        {
            // The GUID hash is cast to uint and written in decimal, giving at most ten digits; for
            // len 4, a result such as "123" is too short, so a new GUID is drawn and tried again.
            var ret = Convert.ToString((uint)Guid.NewGuid().GetHashCode());
            if (ret.Length < len) { ret = RandomDigits(len); }
            return ret.Substring(0, len);
        }
    }

    class JsonRec
    {

        public static string Sbor(JsonOut myCollection)
        {
            return JsonConvert.SerializeObject(myCollection);
        }

        public static string Sbor(JsonIn myCollection)
        {
            return JsonConvert.SerializeObject(myCollection);
        }
        /// <summary>
        /// When several entries share the id, the last one wins; an id with no match yields 0.
        /// </summary>
        public static double Price(JsonIn myCollection, string id)
        {
            double price = 0;
            foreach (var prise in myCollection.products)
            {
                if (prise.id == id) { price = prise.price; }
            }
            return price;
        }

        /// <summary>
        /// PostAsync does not throw on an error status, so the body is returned whatever the status
        /// code.
        /// </summary>
        public static async Task<string> OutJsAsync(Uri site, string json)
        {
            var content = new StringContent(json, encoding: Encoding.UTF8, mediaType: "application/json");
            var client = new HttpClient();
            var response = await client.PostAsync(site, content);
            return await response.Content.ReadAsStringAsync();
        }
        public static async Task<JsonIn> CrJsAsync(JsonOut myCollection)
        {
            string myJsonString = JsonConvert.SerializeObject(myCollection);
            Uri site = new Uri("https://services.vendor.example/kp/");
            var reply = await OutJsAsync(site, myJsonString);
            return JsonConvert.DeserializeObject<JsonIn>(reply);
        }
    }
    class JsRet
    {
        /// <summary>
        /// Rounds to two decimals, so 3.456 becomes "3.46", using the current culture's decimal
        /// separator.
        /// </summary>
        public static string DoubleFormat(double number)
        {
            return string.Format("{0:0.00}", number);
        }
        public static string DoubleFormat(string number)
        {
            // Parsing also follows the current culture, so whether "3,5" or "3.5" is accepted
            // depends on it; text that cannot be parsed throws a FormatException.
            return string.Format("{0:0.00}", Convert.ToDouble(number));
        }
    }
}
