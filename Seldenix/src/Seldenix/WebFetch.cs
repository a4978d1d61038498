using System;
using System.IO;
using System.Net;

namespace Seldenix
{
    public class WebFetch
    {
        /// <summary>
        /// HTTP GET through the system's proxy setting; returns the page text, or "" when the
        /// request fails.
        /// </summary>
        public static string GetWebPage(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = WebRequest.GetSystemWebProxy();
                request.Timeout = 60000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
