using System;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace DynamicTemplateMaker.Droid
{
    public class WebApiHelper
    {
        /// <summary>
        /// Callers cannot await this call, and the response status is not read; a failed post is
        /// dropped here, as nothing can observe it.
        /// </summary>
        public async static void PostUserDataToBackEnd(string posturl, object data)
        {
            using HttpClient client = new HttpClient();

            // Caps the response body at 256000 bytes. A larger body makes PostAsync throw.
            client.MaxResponseContentBufferSize = 256000;

            Uri uri = new Uri(string.Format(posturl));

            StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            try
            {
                await client.PostAsync(uri, content);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Lowercase names are kept because JsonConvert writes them unchanged as JSON keys.
    /// </summary>
    public class userInfo
    {
        public string provider { get; set; }
        public string providerkey { get; set; }
        public string name { get; set; }
        public string email { get; set; }
    }

    public class userFeedback
    {
        public string feedback { get; set; }
        public string email { get; set; }
    }
}
