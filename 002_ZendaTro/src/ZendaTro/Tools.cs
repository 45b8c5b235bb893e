using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text;
using ZendaTro.Conf;
using ZendaTro.Models;

namespace ZendaTro
{
    public static class Tools
    {
        /// <summary>
        /// The printers' code page has no Turkish letters, so each becomes its plain capital; the
        /// rest is upper-cased in the invariant culture. Null or empty text comes back as it was.
        /// </summary>
        public static string EnglishUpperCase(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder upper = new StringBuilder(text.Length);
            foreach (char letter in text)
            {
                int turkish = "çğıiöşüÇĞİÖŞÜ".IndexOf(letter);
                upper.Append(turkish >= 0 ? "CGIIOSUCGIOSU"[turkish] : char.ToUpperInvariant(letter));
            }
            return upper.ToString();
        }

        public static Bitmap Base64StringToBitmap(string base64String)
        {
            return new Bitmap(new MemoryStream(Convert.FromBase64String(base64String)));
        }

        /// <summary>
        /// Posts the error to the central system at the settings' error_url, with the token as its
        /// authorization. It is called from catch blocks, so a failed post does not throw.
        /// </summary>
        public static void sendError(string token, Error error)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                    client.PostAsync(Config.get().error_url, new StringContent(JsonConvert.SerializeObject(error), Encoding.UTF8, "application/json")).Wait();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
