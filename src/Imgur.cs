using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Obvotia
{
    static class Imgur
    {
        //Sends the image anonymously to imgurAddress, base64 in the form field image, and returns the link from the reply.
        public static JToken uploadImgur(string location)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Authorization", "Client-ID " + Properties.Settings.Default.imgurClientId);
                NameValueCollection values = new NameValueCollection();
                values["image"] = Convert.ToBase64String(File.ReadAllBytes(location));

                byte[] reply = client.UploadValues(Properties.Settings.Default.imgurAddress, values);
                return JObject.Parse(Encoding.UTF8.GetString(reply))["data"]["link"];
            }
        }
    }
}
