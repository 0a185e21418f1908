/*
 * Wraps an HttpClient that talks to the running site at a base address taken from BRIVARIX_URL. It
 * sends fields as a query string for GET or as a url-encoded body for POST, and turns each
 * response into a Reply of status, body text and headers. Redirects are not followed and cookies
 * are dropped unless asked for, so each call shows exactly what the server sent. EncryptPassword
 * is separate: it runs a JavaScript snippet under node and returns what it prints.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace BrivaRix.Tests
{
    /// <summary>Calls the running site the way the browser client does.</summary>
    public class Site : IDisposable
    {
        public static readonly string BaseUrl =
            (Environment.GetEnvironmentVariable("BRIVARIX_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/') + "/";

        public const string Handler = "AjaxEmbedHandler.aspx";

        readonly HttpClient client;

        /// <param name="keepCookies">true keeps the session cookie between calls.</param>
        /// <param name="referrer">the page the call comes from (the site checks it); null sends none.</param>
        public Site(bool keepCookies = false, string referrer = "")
        {
            // Automatic redirects are off so tests can check a 302 and its Location header;
            // without keepCookies each request is sent with no session cookie.
            var handler = new HttpClientHandler { UseCookies = keepCookies, AllowAutoRedirect = false };
            if (keepCookies) handler.CookieContainer = new CookieContainer();
            client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(120) };
            // An empty referrer means the site's own base address, which the site accepts as the
            // calling page.
            if (referrer != null) client.DefaultRequestHeaders.Referrer = new Uri(referrer == "" ? BaseUrl : referrer);
        }

        public class Reply
        {
            public HttpStatusCode Status;
            public string Body;
            /// <summary>
            /// Header lookups ignore case, so "content-type" and "Content-Type" find the same
            /// entry.
            /// </summary>
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public Reply Get(params (string Name, string Value)[] fields) => GetPath(Handler, fields);

        public Reply GetPath(string path, params (string Name, string Value)[] fields)
        {
            // Names and values are percent-escaped and a null value is sent as empty, so ("a","x
            // y") gives "a=x%20y"; with no fields no "?" is added.
            var query = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Name) + "=" + Uri.EscapeDataString(f.Value ?? "")));
            var url = BaseUrl + path + (query.Length > 0 ? "?" + query : "");
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public Reply Post(params (string Name, string Value)[] fields) => PostPath(Handler, fields);

        public Reply PostPath(string path, params (string Name, string Value)[] fields)
        {
            var content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value ?? "")));
            return Send(new HttpRequestMessage(HttpMethod.Post, BaseUrl + path) { Content = content });
        }

        Reply Send(HttpRequestMessage request)
        {
            // The call blocks on the async send, so each test runs its requests one after another.
            using (var response = client.SendAsync(request).GetAwaiter().GetResult())
            {
                var reply = new Reply { Status = response.StatusCode, Body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult() };
                // Response and content headers are merged into one table; each header's values are
                // joined with ", ", and a name found in both keeps the content header's value.
                foreach (var h in response.Headers.Concat(response.Content.Headers))
                    reply.Headers[h.Key] = string.Join(", ", h.Value);
                return reply;
            }
        }

        /// <summary>Runs the getEncAl script with node: the JS variable <c>password</c> holds
        /// <paramref name="password"/>, and <paramref name="call"/> is the JS expression whose value
        /// is printed (e.g. "encrypt(password)", with the script's own function).</summary>
        public static string EncryptPassword(string script, string password, string call)
        {
            // A GUID in the file name keeps tests that run at the same time from overwriting each
            // other's scripts.
            var file = Path.Combine(Path.GetTempPath(), "brivarix-enc-" + Guid.NewGuid().ToString("N") + ".js");
            // JavaScriptStringEncode with quotes turns the password into a quoted JS string
            // literal, so quotes or backslashes in it cannot break the script.
            File.WriteAllText(file, script + "\nvar password = " + System.Web.HttpUtility.JavaScriptStringEncode(password, true)
                + ";\nconsole.log(" + call + ");\n");
            try
            {
                // node must be on the PATH; the file path is quoted in case the temp folder
                // contains spaces.
                var psi = new ProcessStartInfo("node", "\"" + file + "\"")
                {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
                };
                using (var p = Process.Start(psi))
                {
                    var output = p.StandardOutput.ReadToEnd();
                    var error = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    // A non-zero exit becomes an exception that carries node's error output, so a
                    // failing script fails the test instead of returning partial output.
                    if (p.ExitCode != 0) throw new InvalidOperationException("node failed: " + error);
                    return output.Trim();
                }
            }
            finally { File.Delete(file); }
        }

        public void Dispose() => client.Dispose();
    }
}
