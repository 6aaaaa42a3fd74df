/*
 * Drives the started example over HTTP the way a browser would, for the tests. Every request goes
 * through Send, which uses one shared cookie container so a sign-in session carries across calls.
 * Send also keeps the final address, headers and body of the last response. Post builds its form
 * from the Html of that last response, so it must follow a Get or an earlier Post.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Frame.Tests
{
    /// <summary>
    /// A browser-like client of the started example: keeps its cookies, follows redirects and
    /// posts a page's form back with its hidden fields.
    /// </summary>
    internal sealed class Browser
    {
        /// <summary>
        /// Matches only inputs written with type first, then name, then value, all in double
        /// quotes; hidden fields written any other way are not posted back.
        /// </summary>
        private static readonly Regex Hidden = new Regex("<input type=\"hidden\" name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"");

        /// <summary>
        /// Shared by every request, so a cookie set by one response, such as the sign-in session,
        /// is sent with the next request.
        /// </summary>
        private readonly CookieContainer mCookies = new CookieContainer();

        public Uri Address { get; set; }
        public string Html { get; set; }
        public WebHeaderCollection Headers { get; private set; }
        public byte[] Body { get; private set; }

        public Browser Get(string path)
        {
            return Send(new Uri(new Uri(ConfigurationManager.AppSettings["ExampleUrl"]), path), null);
        }

        /// <summary>
        /// Posts the current page's form: its hidden fields, then the given name and value pairs.
        /// </summary>
        public Browser Post(params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Hidden.Matches(Html))
            {
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            }
            // fields is read as name, value pairs, which replace hidden fields of the same name;
            // an odd count throws on the missing value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in form)
            {
                body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
            }
            // Address is the final URI of the last response, so the form goes back to the page it
            // came from.
            return Send(Address, body.ToString());
        }

        /// <summary>
        /// A click on one of the grid's command buttons, with the edit form's field and value pairs.
        /// </summary>
        public string Grid(string argument, params string[] editors)
        {
            string[] fields = { "__EVENTTARGET", "gridView", "__EVENTARGUMENT", argument };
            // Editors at even positions are field names and get the gridView$DXEditor_ prefix, and
            // odd positions are their values, so ("name", "x") posts gridView$DXEditor_name=x.
            return Post(fields.Concat(editors.Select((v, i) => i % 2 == 0 ? "gridView$DXEditor_" + v : v)).ToArray()).Html;
        }

        public Browser SignIn(string name, string password)
        {
            // Loads the login page first, so that its hidden fields go back with the name, the
            // password and the button's text.
            return Get("login.aspx").Post("UserName", name, "Password", password, "SignInButton", "登录");
        }

        private Browser Send(Uri address, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.CookieContainer = mCookies;
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (MemoryStream content = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(content);
                // ResponseUri is the address reached after any redirects.
                Address = response.ResponseUri;
                Headers = response.Headers;
                Body = content.ToArray();
                Html = Encoding.UTF8.GetString(Body);
            }
            return this;
        }
    }
}
