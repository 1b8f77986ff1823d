// CrmServer.cs: the HTTP side of CrmService, a small working replacement of the add-in's CRM
// REST service for running and testing here (not the real service). HttpListener, one lock
// over the in-memory store, a tiny router (verb + regex over the path under the prefix).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmService
{
    public partial class CrmServer : IDisposable
    {
        internal static readonly JsonSerializerSettings InSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };
        static readonly JsonSerializerSettings OutSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };

        readonly string prefix, prefixPath, pluginVersion;
        readonly object gate = new object();
        readonly Store store = new Store();
        readonly List<Route> routes = new List<Route>();
        HttpListener listener;

        /// <summary>Raised (under the lock) for each reset code the service "mails": email, code.</summary>
        internal event Action<string, string> ResetCodeMailed;

        public CrmServer(string prefix, string pluginVersion = "1.0.0.0")
        {
            if (string.IsNullOrEmpty(prefix)) throw new ArgumentNullException(nameof(prefix));
            this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            this.pluginVersion = pluginVersion ?? "";
            var hostless = Regex.Replace(this.prefix, @"^(\w+://)[^/]*", "$1localhost");
            prefixPath = new Uri(hostless).AbsolutePath;
            AddRoutes();
        }

        public void Start()
        {
            if (listener != null) return;
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var l = listener;
            new Thread(() => Loop(l)) { IsBackground = true, Name = "CrmServer" }.Start();
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() { Stop(); }

        /// <summary>Adds users and their records from JSON in the data-file format.</summary>
        public void Load(string json)
        {
            lock (gate) store.Load(json);
        }

        /// <summary>The reset code last mailed to that user, or null.</summary>
        public string ResetCodeFor(string email)
        {
            lock (gate)
            {
                string code;
                return store.Outbox.TryGetValue((email ?? "").Trim(), out code) ? code : null;
            }
        }

        void Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                Resp resp;
                try { resp = Dispatch(ReadRequest(ctx.Request)); }
                catch (JsonException e) { resp = Error(400, "Bad JSON: " + e.Message); }
                catch (Exception e) { resp = Error(500, e.GetType().Name + ": " + e.Message); }
                var o = ctx.Response;
                o.StatusCode = resp.Status;
                o.ContentType = resp.Type;
                foreach (var h in resp.Headers) o.Headers[h.Key] = h.Value;
                var body = resp.Body ?? new byte[0];
                o.ContentLength64 = body.Length;
                o.OutputStream.Write(body, 0, body.Length);
                o.Close();
            }
            catch (Exception)
            {
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        // ---- requests, responses, routing ----

        internal class Req
        {
            public string Method, Path, Base, Remote, UserAgent, ContentType;
            public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public NameValueCollection Headers;
            public byte[] Body;
            public User User;
            public string Q(string name) { string v; return Query.TryGetValue(name, out v) ? v : null; }
            public string H(string name) { return Headers[name]; }
            public string Text { get { return Encoding.UTF8.GetString(Body); } }
            public T Json<T>() { return JsonConvert.DeserializeObject<T>(Text, InSettings); }
            public bool Flag(string name) { return string.Equals(Q(name), "true", StringComparison.OrdinalIgnoreCase); }
        }

        internal class Resp
        {
            public int Status = 200;
            public string Type = "application/json; charset=utf-8";
            public byte[] Body;
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        class Route { public string Verb; public Regex Rx; public Func<Req, string[], Resp> Fn; }

        void On(string verb, string pattern, Func<Req, string[], Resp> fn)
        {
            routes.Add(new Route { Verb = verb, Rx = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), Fn = fn });
        }

        Req ReadRequest(HttpListenerRequest q)
        {
            var path = q.Url.AbsolutePath;
            path = path.StartsWith(prefixPath, StringComparison.OrdinalIgnoreCase) ? path.Substring(prefixPath.Length) : path.TrimStart('/');
            var r = new Req
            {
                Method = q.HttpMethod.ToUpperInvariant(),
                Path = path.Trim('/'),
                Base = q.Url.Scheme + "://" + (q.Headers["Host"] ?? q.Url.Authority) + prefixPath,
                Remote = q.RemoteEndPoint != null ? q.RemoteEndPoint.Address.ToString() : "",
                UserAgent = q.UserAgent,
                ContentType = q.ContentType ?? "",
                Headers = q.Headers,
            };
            foreach (var pair in q.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                var key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
                if (!r.Query.ContainsKey(key)) r.Query[key] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            using (var ms = new MemoryStream())
            {
                if (q.HasEntityBody) q.InputStream.CopyTo(ms);
                r.Body = ms.ToArray();
            }
            return r;
        }

        static readonly Regex UserPath = new Regex(@"^users/([^/]+)(/|$)", RegexOptions.IgnoreCase);

        Resp Dispatch(Req r)
        {
            var um = UserPath.Match(r.Path);
            if (um.Success && string.IsNullOrEmpty(r.H("X-Vxy-Key"))) return Error(403, "X-Vxy-Key header required");
            foreach (var route in routes)
            {
                var m = route.Rx.Match(r.Path);
                if (!m.Success || route.Verb != r.Method) continue;
                var args = m.Groups.Cast<Group>().Skip(1).Select(g => Unescape(g.Value)).ToArray();
                lock (gate)
                {
                    if (um.Success)
                    {
                        r.User = store.UserById(Unescape(um.Groups[1].Value));
                        if (r.User == null) return Error(404, "Unknown user");
                        if (!string.IsNullOrEmpty(r.User.SubStatus))
                        {
                            var denied = Error(403, "Account " + r.User.SubStatus);
                            denied.Headers["X-SubStatus"] = r.User.SubStatus;
                            return denied;
                        }
                    }
                    return route.Fn(r, args);
                }
            }
            return Error(404, "No route for " + r.Method + " /" + r.Path);
        }

        static string Unescape(string s)
        {
            try { return Uri.UnescapeDataString(s); } catch (Exception) { return s; }
        }

        internal static Resp Json(object o, int status = 200)
        {
            return new Resp { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o, OutSettings)) };
        }

        static Resp Text(string s, string type = "text/plain; charset=utf-8")
        {
            return new Resp { Type = type, Body = Encoding.UTF8.GetBytes(s ?? "") };
        }

        /// <summary>An error: JSON body {status:"error", message} and the message in the ErrorMessage header.</summary>
        internal static Resp Error(int status, string message)
        {
            var resp = Json(new { status = "error", message }, status);
            resp.Headers["ErrorMessage"] = new string(message.Select(c => c >= ' ' && c < 127 ? c : '?').ToArray());
            return resp;
        }

        /// <summary>
        /// A list, paged when size is given (zero-based page), with X-Total-Count and
        /// X-Total-Pages; without size the whole list and 1 (or 0 when empty) page.
        /// </summary>
        static Resp Paged<T>(Req r, IEnumerable<T> items, Func<T, object> shape)
        {
            var all = items.ToList();
            int size, page, pages;
            IEnumerable<T> shown = all;
            if (int.TryParse(r.Q("size"), out size) && size > 0)
            {
                if (!int.TryParse(r.Q("page"), out page) || page < 0) page = 0;
                pages = (int)((all.Count + (long)size - 1) / size);
                shown = all.Skip((int)Math.Min(int.MaxValue, (long)page * size)).Take(size);
            }
            else pages = all.Count > 0 ? 1 : 0;
            var resp = Json(shown.Select(shape).ToList());
            resp.Headers["X-Total-Count"] = all.Count.ToString();
            resp.Headers["X-Total-Pages"] = pages.ToString();
            return resp;
        }

        // ---- multipart/form-data (bytes) ----

        internal class Part { public string Name, FileName; public byte[] Data; }

        internal static List<Part> Multipart(byte[] body, string contentType)
        {
            var parts = new List<Part>();
            var bm = Regex.Match(contentType ?? "", @"boundary\s*=\s*(""[^""]+""|[^;\s]+)", RegexOptions.IgnoreCase);
            if (!bm.Success) return parts;
            var boundary = bm.Groups[1].Value.Trim('"');
            var delim = Encoding.ASCII.GetBytes("--" + boundary);
            var next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            var blank = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                if (start + 1 < body.Length && body[start] == '\r' && body[start + 1] == '\n') start += 2;
                int headEnd = IndexOf(body, blank, start);
                if (headEnd < 0) break;
                int end = IndexOf(body, next, headEnd + 4);
                if (end < 0) break;
                var head = Encoding.UTF8.GetString(body, start, headEnd - start);
                var data = new byte[end - headEnd - 4];
                Buffer.BlockCopy(body, headEnd + 4, data, 0, data.Length);
                var part = new Part { Data = data };
                var cd = head.Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .FirstOrDefault(h => h.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) ?? "";
                string fileName = null, fileNameStar = null;
                foreach (Match m in Regex.Matches(cd, @"(?:^|;)\s*(name|filename\*?)\s*=\s*(""(?:[^""\\]|\\.)*""|[^;]*)", RegexOptions.IgnoreCase))
                {
                    var v = m.Groups[2].Value.Trim();
                    if (v.Length >= 2 && v[0] == '"') v = v.Substring(1, v.Length - 2).Replace("\\\"", "\"");
                    switch (m.Groups[1].Value.ToLowerInvariant())
                    {
                        case "name": part.Name = v; break;
                        case "filename": fileName = v; break;
                        default: fileNameStar = v; break;
                    }
                }
                part.FileName = DecodeFileName(fileName, fileNameStar);
                parts.Add(part);
                pos = end + 2;
            }
            return parts;
        }

        /// <summary>filename* (RFC 5987) wins over filename (maybe MIME-encoded); the client also URI-escapes it.</summary>
        static string DecodeFileName(string plain, string star)
        {
            string name = null;
            if (!string.IsNullOrEmpty(star) && star.Contains("''")) name = Unescape(star.Substring(star.IndexOf("''") + 2));
            else if (!string.IsNullOrEmpty(plain))
            {
                var mime = Regex.Match(plain, @"^=\?([^?]+)\?B\?([^?]*)\?=$", RegexOptions.IgnoreCase);
                name = plain;
                if (mime.Success)
                    try { name = Encoding.GetEncoding(mime.Groups[1].Value).GetString(Convert.FromBase64String(mime.Groups[2].Value)); }
                    catch (Exception) { }
            }
            if (string.IsNullOrEmpty(name)) return null;
            name = Unescape(name).Replace('\\', '/');
            return name.Substring(name.LastIndexOf('/') + 1);
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = Math.Max(0, from); i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
