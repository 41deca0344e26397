/*
 * Hosts a copy of the example site in a separate ASP.NET application domain and lets tests send
 * GET and multipart POST requests to it without a server. The lazy host starts on first use: Start
 * finds the nearest example folder above the test's base directory, rebuilds example-site from
 * that folder's top-level files, and puts the control library and this assembly in its bin. Each
 * request crosses into that domain as a call on Host. Host feeds a Worker to HttpRuntime and waits
 * for EndOfRequest to gather the status and bytes into a serializable Response. Post rebuilds a
 * browser-style form from a previous Response, so view state and selections pass from one request
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace DalvaRix.Controls.Web.Tests
{
    /// <summary>
    /// Runs the example site's pages in-process as ASP.NET runs them (no server, no port), from a
    /// copy of example/ (in the test's bin/, replaced on each run) with the built library and this
    /// assembly in its bin/.
    /// </summary>
    public static class ExampleSite
    {
        /// <summary>
        /// Creates the site copy and the host once per test process, on first Get or Post; Dir
        /// stays null until then.
        /// </summary>
        private static readonly Lazy<Host> host = new Lazy<Host>(Start);

        public static string Dir { get; private set; }

        private static Host Start()
        {
            string top = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up through parent folders; if none has an example folder, GetDirectoryName
            // reaches null at the root and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(top, "example")))
                top = Path.GetDirectoryName(top.TrimEnd(Path.DirectorySeparatorChar));
            Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example-site");
            // Removes the previous run's copy, including generated pages and uploaded files.
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            // GetFiles is not recursive, so only the top-level files of example are copied.
            foreach (string file in Directory.GetFiles(Path.Combine(top, "example"), "*.*"))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            File.Copy(typeof(DropList).Assembly.Location, Path.Combine(Dir, "bin", "DalvaRix.Controls.Web.dll"));
            // CreateApplicationHost loads the Host type inside the new domain, so its assembly
            // must sit in the site's bin.
            File.Copy(typeof(Host).Assembly.Location, Path.Combine(Dir, "bin", Path.GetFileName(typeof(Host).Assembly.Location)));
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Dir);
        }

        /// <summary>GET of a site address such as "/Default.aspx" or a WebResource.axd link taken from a page.</summary>
        public static Response Get(string url)
        {
            // Links scraped from HTML may hold entities such as &amp;. The path is split from the
            // query at the first '?' only, and the leading slash goes because the worker takes a
            // path relative to the application root.
            string[] parts = HttpUtility.HtmlDecode(url).TrimStart('/').Split(new[] { '?' }, 2);
            return host.Value.Process("GET", parts[0], parts.Length > 1 ? parts[1] : "", null, null);
        }

        /// <summary>
        /// Submits the page's form to its action as a browser does: its hidden and text inputs,
        /// checked boxes and each select's chosen option, with the given fields (name, value, ...)
        /// in their place, and an optional file for WebFileUpload.
        /// </summary>
        public static Response Post(Response page, string[] fields, string fileName = null, byte[] file = null)
        {
            var form = new List<KeyValuePair<string, string>>();
            foreach (Match m in Regex.Matches(page.Body, "<input ([^>]*)>"))
            {
                string type = Attr(m.Value, "type"), name = Attr(m.Value, "name");
                // Only hidden, text and checked checkbox inputs are sent; a checkbox counts as
                // checked if its tag contains "checked" anywhere. A missing value is sent as an
                // empty string.
                if (name != null && (type == "hidden" || type == "text" || (type == "checkbox" && m.Value.Contains("checked"))))
                    form.Add(new KeyValuePair<string, string>(name, Attr(m.Value, "value") ?? ""));
            }
            // Singleline lets a select's options span several lines.
            foreach (Match m in Regex.Matches(page.Body, "<select ([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                MatchCollection options = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>([^<]*)</option>");
                Match chosen = null;
                foreach (Match o in options)
                    if (chosen == null || o.Groups[1].Value.Contains("selected")) chosen = o;
                if (chosen != null)
                    form.Add(new KeyValuePair<string, string>(Attr(m.Value, "name"), Attr(chosen.Value, "value") ?? HttpUtility.HtmlDecode(chosen.Groups[2].Value)));
            }
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Given fields replace every scraped entry of the same name and go to the end; an
                // odd-length array throws on the missing value.
                form.RemoveAll(f => f.Key == fields[i]);
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            }

            // A fresh GUID keeps the boundary from appearing in the field values.
            string boundary = "----dalvarix" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); };
            foreach (var f in form)
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
            // The file part is always written under the fixed upload field name; a null fileName
            // becomes an empty filename.
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"WebFileUpload1$SeaFileUpload1\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            if (file != null) body.Write(file, 0, file.Length);
            write("\r\n--" + boundary + "--\r\n");
            // The form's action, such as "./Default.aspx", is reduced to a root-relative path; a
            // page without a form tag makes action null and this throws.
            string action = Attr(Regex.Match(page.Body, "<form [^>]*>").Value, "action");
            return host.Value.Process("POST", action.TrimStart('.', '/'), "", "multipart/form-data; boundary=" + boundary, body.ToArray());
        }

        /// <summary>The value of an attribute in a tag, HTML-decoded, or null when the tag has none.</summary>
        public static string Attr(string tag, string name)
        {
            // The name must follow whitespace, so looking up "id" does not match "data-id". Only
            // quoted values are found; exactly one of the two groups is filled and the other is
            // empty.
            Match m = Regex.Match(tag, "\\s" + name + "=(\"([^\"]*)\"|'([^']*)')");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[2].Value + m.Groups[3].Value) : null;
        }

        /// <summary>The text of the element with the given id (no nested elements).</summary>
        public static string TextOf(Response page, string id)
        {
            // Takes the first element with that id; the result is "" rather than null when the id
            // is missing or the text is followed by a nested tag.
            return HttpUtility.HtmlDecode(Regex.Match(page.Body, "id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value);
        }
    }

    /// <summary>
    /// Serializable, so the Response is copied by value when it returns from the site's domain.
    /// </summary>
    [Serializable]
    public class Response
    {
        public int Status;
        public byte[] Bytes;
        /// <summary>
        /// Decoded as UTF-8 on each read, so Bytes must already be set.
        /// </summary>
        public string Body { get { return Encoding.UTF8.GetString(Bytes); } }
    }

    /// <summary>Lives in the site's application domain and runs one request there.</summary>
    public class Host : MarshalByRefObject
    {
        public Response Process(string verb, string page, string query, string contentType, byte[] body)
        {
            var worker = new Worker(page, query, verb, contentType, body);
            HttpRuntime.ProcessRequest(worker);
            // Waits at most 30 seconds for EndOfRequest. On timeout Bytes may still be null and
            // reading Body then throws.
            worker.Done.WaitOne(30000);
            return worker.Response;
        }
    }

    internal class Worker : SimpleWorkerRequest
    {
        private readonly string verb, contentType;
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Stays 200 unless the runtime calls SendStatus.
        /// </summary>
        public readonly Response Response = new Response { Status = 200 };

        public Worker(string page, string query, string verb, string contentType, byte[] body)
            : base(page, query, TextWriter.Null)
        {
            this.verb = verb;
            this.contentType = contentType;
            this.body = body;
        }

        public override string GetHttpVerbName() { return verb; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        /// <summary>
        /// The whole body is handed over up front, so the runtime never asks to read more of it.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content headers are reported only for a request with a body; a GET falls through to
            // the base class.
            if (body != null && index == HeaderContentType) return contentType;
            if (body != null && index == HeaderContentLength) return body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

        /// <summary>
        /// Chunks are appended in the order the runtime sends them.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void EndOfRequest()
        {
            // Bytes is set before Done is signalled, so Process returns a complete response.
            Response.Bytes = output.ToArray();
            Done.Set();
        }
    }
}
