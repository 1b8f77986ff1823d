// Handlers.cs: the endpoints of CrmService, a small working replacement of the add-in's CRM
// REST service for running and testing here (not the real service). Each answer is computed
// from what earlier requests (or the data file) stored. Handlers run under the server's lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace CrmService
{
    public partial class CrmServer
    {
        const string U = @"users/[^/]+/";

        /// <summary>A 1x1 transparent PNG.</summary>
        static readonly byte[] Pixel = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        void AddRoutes()
        {
            // sign-in, sign-up, password reset (no X-Vxy-Key)
            On("POST", "local/signup", (r, a) => Signup(r));
            On("POST", "local/login", (r, a) => Login(r));
            On("POST", "reset/gencode", (r, a) => GenCode(r));
            On("POST", "reset/checkcode", (r, a) => CheckCode(r));
            On("GET", "outlook/version", (r, a) => Text(pluginVersion));

            // open tracking and unsubscribe links (opened by mail recipients)
            On("GET", "tracking/baseurl", (r, a) => Text(r.Base + "tracking/email/1.png"));
            On("GET", @"tracking/email/1\.png", (r, a) => TrackOpen(r));
            On("GET", "unsubscribe/([^/]+)", (r, a) => UnsubscribePage(a[0]));

            // templates
            On("GET", U + "emailtemplates", (r, a) => Json(r.User.Templates));
            On("POST", U + "emailtemplates", (r, a) => Json(store.AddTemplate(r.User, r.Json<TemplateRec>() ?? new TemplateRec())));
            On("PATCH", U + "emailtemplates/([^/]+)", (r, a) => UpdateTemplate(r, a[0]));
            On("DELETE", U + "emailtemplates/([^/]+)", (r, a) => DeleteTemplate(r, a[0]));

            // names, tracking codes and tracked mails
            On("GET", U + "name", (r, a) => Text(Store.NameFor(r.User, r.Q("q"))));
            On("GET", U + "trackingcode", (r, a) => NewTrackingCode(r.User));
            On("PUT", U + "emailtracking/([^/]+)", (r, a) => PutMail(r, a[0]));
            On("GET", U + "emailtracking", (r, a) => ListMails(r));
            On("DELETE", U + "emailtracking/([^/]+)", (r, a) =>
                r.User.Mails.RemoveAll(m => m.Code == a[0]) > 0 ? Json(new { }) : Error(404, "Unknown tracking code"));
            On("GET", U + "emailTrackingStats", (r, a) => Stats(r.User, r.Q("email")));
            On("GET", U + "contacts/([^/]+)/emailTrackingStats", (r, a) =>
                WithContact(r, a[0], c => Stats(r.User, c.Email)));
            On("GET", U + "leads/([^/]+)/emailTrackingStats", (r, a) =>
                WithLead(r, a[0], l => Stats(r.User, l.Email)));
            On("POST", U + "startsync", (r, a) => { r.User.LastSync = Store.Now(); return Json(new { }); });

            // recipients' details and unsubscribes
            On("POST", U + "emailInfosV2", (r, a) => EmailInfos(r));
            On("GET", U + "unsubscribes", (r, a) => Json(r.User.Unsubs.Where(x => x.Unsubscribed).Select(x => UnsubOut(r, x)).ToList()));

            // leads, contacts, accounts, opportunities, views
            On("GET", U + "leads", (r, a) => Paged(r, r.User.Leads.Where(l => LeadMatches(l, r.Q("q"), r.Flag("emailOnly"))), l => LeadOut(r, l)));
            On("GET", U + "leads/([^/]+)", (r, a) => WithLead(r, a[0], l => Json(LeadDetail(r, l))));
            On("POST", U + "leads", (r, a) => CreateLead(r));
            On("GET", U + "leads/([^/]+)/tasks", (r, a) => WithLead(r, a[0], l => Json(r.User.Tasks.Where(t => t.LeadId == l.Id.ToString()).ToList())));
            On("GET", U + "contacts", (r, a) => Paged(r, r.User.Contacts.Where(c =>
                ContactMatches(c, r.Q("q"), r.Flag("emailOnly")) && (!r.Flag("crmOnly") || c.Source == "crm")), c => ContactOut(r, c)));
            On("GET", U + "contacts/([^/]+)", (r, a) => WithContact(r, a[0], c => Json(ContactDetail(c))));
            On("POST", U + "contacts", (r, a) => CreateContact(r));
            On("GET", U + "contacts/([^/]+)/tasks", (r, a) => WithContact(r, a[0], c => Json(r.User.Tasks.Where(t => t.ContactId == c.Id).ToList())));
            On("GET", U + "accounts", (r, a) => Paged(r, r.User.Accounts.Where(x => Store.Matches(r.Q("q"), x.Name, x.Address)),
                x => new { id = x.Id, name = x.Name, address = x.Address }));
            On("GET", U + "opportunities", (r, a) => Paged(r, r.User.Opportunities.Where(o =>
                Store.Matches(r.Q("q"), o.Name, o.StageName, o.UserEmail, o.UserName)), o => OpportunityOut(r, o)));
            On("GET", U + "views/(lead|contact)", (r, a) => Json(r.User.Views
                .Where(v => v.Type == a[0].ToLowerInvariant()).Select(v => new { extId = v.ExtId, name = v.Name }).ToList()));
            On("GET", U + "views/(lead|contact)/([^/]+)", (r, a) => ViewRecords(r, a[0].ToLowerInvariant(), a[1]));

            // tasks, notifications
            On("POST", U + "tasks", (r, a) => CreateTasks(r));
            On("POST", U + "notifications", (r, a) =>
            {
                var e = r.Json<EventRec>();
                if (e == null || string.IsNullOrWhiteSpace(e.Subject)) return Error(400, "Subject is required");
                r.User.Events.Add(e);
                return Json(e);
            });

            // email profile, capabilities
            On("GET", U + "emailProfile", (r, a) => Json(r.User.Profile ?? DefaultProfile(r.User)));
            On("PUT", U + "emailProfile", (r, a) =>
            {
                var p = r.Json<ProfileRec>();
                if (p == null) return Error(400, "Profile is required");
                return Json(r.User.Profile = p);
            });
            On("GET", U + "capabilities", (r, a) => Json(new
            {
                userId = r.User.Id,
                encryptedUserId = "",
                accounts = new { outlook = true, devicelocal = false, google = false, veloxylogin = false, salesforce = false, exchange = false, veloxycrm = false },
                turnOffList = new { },
                authStatus = new { outlook = "ok" },
                exchangeUsername = (string)null,
                exchangeDomain = (string)null,
            }));

            // scheduled sends, attachments
            On("POST", U + "singleemail/send", (r, a) => Schedule(r));
            On("GET", U + "singleemail", (r, a) => Json(r.User.Scheduled));
            On("POST", U + "attachments", (r, a) => UploadAttachment(r));
            On("GET", U + "attachments/([^/]+)", (r, a) =>
            {
                Upload up;
                if (!r.User.Uploads.TryGetValue(a[0], out up)) return Error(404, "Unknown attachment");
                return new Resp { Type = up.Type, Body = up.Data };
            });
        }

        // ---- accounts of the add-in's users ----

        static object Profile(User u, string status, string message)
        {
            return new { status, id = u.Id.ToString(), name = u.Name, username = u.Email, token = u.Token, message };
        }

        Resp Signup(Req r)
        {
            if (string.IsNullOrEmpty(r.H("token"))) return Error(403, "token header required");
            var n = r.Json<User>();
            if (n == null || string.IsNullOrWhiteSpace(n.Email) || string.IsNullOrEmpty(n.Password))
                return Error(400, "Email and password are required");
            if (store.UserByEmail(n.Email) != null) return Error(409, "A user with email " + n.Email.Trim() + " already exists");
            var u = store.AddUser(n.Name, n.Email.Trim(), n.Password);
            return Json(Profile(u, "success", "User created"));
        }

        Resp Login(Req r)
        {
            var u = store.UserByEmail(r.H("username"));
            if (u == null || u.Password != (r.H("password") ?? "")) return Error(403, "Wrong username or password");
            return Json(Profile(u, "success", "Logged in"));
        }

        Resp GenCode(Req r)
        {
            var u = store.UserByEmail(r.H("username"));
            if (u == null) return Error(404, "Unknown user");
            u.ResetCode = Store.Digits(6);
            store.Outbox[u.Email] = u.ResetCode;
            var mailed = ResetCodeMailed;
            if (mailed != null) mailed(u.Email, u.ResetCode);
            return Json(new { status = "success", message = "code sent" });
        }

        Resp CheckCode(Req r)
        {
            var u = store.UserByEmail(r.H("username"));
            if (u == null) return Error(404, "Unknown user");
            if (string.IsNullOrEmpty(u.ResetCode) || u.ResetCode != (r.H("code") ?? "").Trim()) return Error(403, "Wrong code");
            if (string.IsNullOrEmpty(r.H("password"))) return Error(400, "A new password is required");
            u.Password = r.H("password");
            u.ResetCode = null;
            u.SubStatus = null; // a new password ends an expired or locked password
            return Json(Profile(u, "success", "Password changed"));
        }

        // ---- templates ----

        Resp UpdateTemplate(Req r, string id)
        {
            var t = r.User.Templates.FirstOrDefault(x => x.Id.ToString() == id);
            if (t == null) return Error(404, "Unknown template");
            var n = r.Json<TemplateRec>() ?? new TemplateRec();
            if (n.Name != null) t.Name = n.Name;
            if (n.Subject != null) t.Subject = n.Subject;
            if (n.Body != null) t.Body = n.Body;
            if (n.Attachments != null) t.Attachments = n.Attachments;
            return Json(t);
        }

        Resp DeleteTemplate(Req r, string id)
        {
            return r.User.Templates.RemoveAll(x => x.Id.ToString() == id) > 0 ? Json(new { }) : Error(404, "Unknown template");
        }

        // ---- open tracking ----

        Resp NewTrackingCode(User u)
        {
            string code;
            do code = Store.Hex(8); while (store.CodeOwner.ContainsKey(code));
            store.CodeOwner[code] = u;
            u.Codes.Add(code);
            return Text(code);
        }

        Resp PutMail(Req r, string code)
        {
            if (!r.User.Codes.Contains(code)) return Error(404, "Tracking code not issued to this user");
            var info = r.Json<EmailInfoIn>() ?? new EmailInfoIn();
            var mail = r.User.Mails.FirstOrDefault(m => m.Code == code);
            if (mail == null) r.User.Mails.Add(mail = new Mail { Code = code, Counter = info.Counter });
            mail.Subject = info.Subject ?? "";
            mail.ClientExtId = info.ClientExtId ?? "";
            mail.Recipients = info.Recipients ?? "";
            mail.SentDate = ParseDate(info.SentDate);
            return Json(new { });
        }

        static long ParseDate(string s)
        {
            long ms;
            DateTime dt;
            if (string.IsNullOrWhiteSpace(s)) return Store.Now();
            if (long.TryParse(s.Trim(), out ms)) return ms;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal, out dt)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal, out dt))
                return new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
            return Store.Now();
        }

        Resp ListMails(Req r)
        {
            int gt;
            bool filter = int.TryParse(r.Q("countergt"), out gt);
            var mails = Enumerable.Reverse(r.User.Mails)
                .Where(m => (!filter || m.Counter > gt) && Store.Matches(r.Q("q"), m.Subject, m.Recipients))
                .OrderByDescending(m => filter ? m.Log.LastOrDefault()?.Date ?? 0 : m.SentDate);
            return Paged(r, mails, m => m);
        }

        Resp TrackOpen(Req r)
        {
            User u;
            var code = r.Q("token") ?? "";
            var mail = store.CodeOwner.TryGetValue(code, out u) ? u.Mails.FirstOrDefault(m => m.Code == code) : null;
            if (mail != null)
            {
                mail.Counter++;
                mail.Log.Add(new LogRec { State = "", City = "", Type = "Open", Date = Store.Now(),
                    Device = string.IsNullOrEmpty(r.UserAgent) ? "unknown" : r.UserAgent, Isp = r.Remote });
                int needed;
                if (r.Q("cl") == "1" && int.TryParse(r.Q("clt"), out needed) && mail.Counter >= needed)
                    foreach (var p in Store.Addresses(mail.Recipients))
                        if (!u.Leads.Any(l => Store.Same(l.Email, p.Value)))
                        {
                            var name = p.Key != "" ? p.Key : Store.NameFor(u, p.Value);
                            store.AddLead(u, name != "" ? name : p.Value, p.Value, "");
                        }
            }
            var resp = new Resp { Type = "image/png", Body = Pixel };
            resp.Headers["Cache-Control"] = "no-cache, no-store";
            return resp;
        }

        static Resp Stats(User u, string email)
        {
            var mails = string.IsNullOrWhiteSpace(email) ? new List<Mail>()
                : u.Mails.Where(m => (m.Recipients ?? "").IndexOf(email.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            return Json(new { tracked = mails.Count, opened = mails.Count(m => m.Counter > 0) });
        }

        // ---- recipients' details and unsubscribe links ----

        Resp EmailInfos(Req r)
        {
            var text = r.Text;
            if (text.TrimStart().StartsWith("\""))
                try { text = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(text) ?? ""; } catch (Newtonsoft.Json.JsonException) { }
            var list = new List<object>();
            foreach (var p in Store.Addresses(text))
            {
                var name = p.Key != "" ? p.Key : Store.NameFor(r.User, p.Value);
                list.Add(UnsubOut(r, UnsubFor(r.User, p.Value, name)));
            }
            return Json(list);
        }

        Unsub UnsubFor(User u, string email, string name)
        {
            var x = u.Unsubs.FirstOrDefault(s => Store.Same(s.Email, email));
            if (x == null)
            {
                string token;
                do token = Store.Hex(12); while (store.UnsubTokens.ContainsKey(token));
                u.Unsubs.Add(x = new Unsub { Token = token, Email = email, Name = name ?? "" });
                store.UnsubTokens[token] = new KeyValuePair<User, Unsub>(u, x);
            }
            else if (string.IsNullOrEmpty(x.Name)) x.Name = name ?? "";
            return x;
        }

        static object UnsubOut(Req r, Unsub x)
        {
            var name = x.Name != "" ? x.Name : Store.NameFor(r.User, x.Email);
            int sp = name.IndexOf(' ');
            return new
            {
                name,
                firstName = sp < 0 ? name : name.Substring(0, sp),
                lastName = sp < 0 ? "" : name.Substring(sp + 1).Trim(),
                email = x.Email,
                unsubscribeLink = r.Base + "unsubscribe/" + x.Token,
                isUnsubscribed = x.Unsubscribed,
            };
        }

        Resp UnsubscribePage(string token)
        {
            KeyValuePair<User, Unsub> owner;
            if (!store.UnsubTokens.TryGetValue(token, out owner))
            {
                var missing = Text("<html><body><p>This unsubscribe link is not known.</p></body></html>", "text/html; charset=utf-8");
                missing.Status = 404;
                return missing;
            }
            owner.Value.Unsubscribed = true;
            return Text("<html><head><title>Unsubscribed</title></head><body><p>" + WebUtility.HtmlEncode(owner.Value.Email) +
                " has been unsubscribed and will get no more emails from " + WebUtility.HtmlEncode(owner.Key.Name) +
                ".</p></body></html>", "text/html; charset=utf-8");
        }

        // ---- leads, contacts, opportunities, views ----

        static List<object> Links(Req r, string path)
        {
            return new List<object> { new { rel = "self", href = r.Base + path } };
        }

        static bool LeadMatches(Lead l, string q, bool emailOnly)
        {
            return (!emailOnly || !string.IsNullOrWhiteSpace(l.Email)) && Store.Matches(q, l.Name, l.Email, l.Company, l.Status, l.PhysicalAddress);
        }

        static bool ContactMatches(Contact c, string q, bool emailOnly)
        {
            return (!emailOnly || !string.IsNullOrWhiteSpace(c.Email)) && Store.Matches(q, c.Name, c.Email, c.Company);
        }

        static object LeadOut(Req r, Lead l)
        {
            return new { id = l.Id, name = l.Name, email = l.Email, company = l.Company, status = l.Status, physicalAddress = l.PhysicalAddress,
                addedDate = l.AddedDate, modifiedDate = l.AddedDate, editDisabled = false, links = Links(r, "users/" + r.User.Id + "/leads/" + l.Id) };
        }

        object LeadDetail(Req r, Lead l)
        {
            return new { id = l.Id, name = l.Name, realName = l.Name, email = l.Email, company = l.Company, status = l.Status,
                physicalAddress = l.PhysicalAddress, addedDate = l.AddedDate, modifiedDate = l.AddedDate, extModifiedDate = l.AddedDate,
                source = "crm", isConverted = false, tasks = r.User.Tasks.Where(t => t.LeadId == l.Id.ToString()).ToList() };
        }

        static object ContactOut(Req r, Contact c)
        {
            return new { id = c.Id, name = c.Name, email = c.Email, company = c.Company, links = Links(r, "users/" + r.User.Id + "/contacts/" + c.Id) };
        }

        static object ContactDetail(Contact c)
        {
            return new { id = int.Parse(c.Id), name = c.Name, realName = c.Name, email = c.Email, company = c.Company, source = c.Source,
                physicalAddress = "", extModifiedDate = c.AddedDate };
        }

        static object OpportunityOut(Req r, Opportunity o)
        {
            return new { id = o.Id, name = o.Name, stageName = o.StageName, userEmail = o.UserEmail, userName = o.UserName, userId = r.User.Id,
                physicalAddress = "", isClosed = o.IsClosed, currencyCode = (string)null, editDisabled = false,
                links = Links(r, "users/" + r.User.Id + "/opportunities/" + o.Id) };
        }

        static Resp WithLead(Req r, string id, Func<Lead, Resp> fn)
        {
            var l = r.User.Leads.FirstOrDefault(x => x.Id.ToString() == id);
            return l == null ? Error(404, "Unknown lead") : fn(l);
        }

        static Resp WithContact(Req r, string id, Func<Contact, Resp> fn)
        {
            var c = r.User.Contacts.FirstOrDefault(x => x.Id == id);
            return c == null ? Error(404, "Unknown contact") : fn(c);
        }

        Resp CreateLead(Req r)
        {
            var n = r.Json<Lead>();
            if (n == null || string.IsNullOrWhiteSpace(n.Email)) return Error(400, "Email is required");
            if (r.User.Leads.Any(l => Store.Same(l.Email, n.Email))) return Error(409, "A lead with email " + n.Email.Trim() + " already exists");
            store.AddLead(r.User, n.Name, n.Email.Trim(), n.Company);
            return Json(new { });
        }

        Resp CreateContact(Req r)
        {
            var n = r.Json<Contact>();
            if (n == null || string.IsNullOrWhiteSpace(n.Email)) return Error(400, "Email is required");
            if (r.User.Contacts.Any(c => Store.Same(c.Email, n.Email))) return Error(409, "A contact with email " + n.Email.Trim() + " already exists");
            store.AddContact(r.User, n.Name, n.Email.Trim(), n.Company, "crm");
            return Json(new { });
        }

        static Resp ViewRecords(Req r, string type, string extId)
        {
            var v = r.User.Views.FirstOrDefault(x => x.Type == type && x.ExtId == extId);
            if (v == null) return Error(404, "Unknown view");
            if (type == "lead")
                return Json(r.User.Leads.Where(l => LeadMatches(l, v.Q, r.Flag("emailOnly"))).Select(l => LeadOut(r, l)).ToList());
            return Json(r.User.Contacts.Where(c => ContactMatches(c, v.Q, r.Flag("emailOnly"))).Select(c => ContactOut(r, c)).ToList());
        }

        // ---- tasks ----

        Resp CreateTasks(Req r)
        {
            var tasks = r.Json<List<TaskRec>>();
            if (tasks == null || tasks.Count == 0 || tasks.Any(t => t == null)) return Error(400, "No tasks");
            var u = r.User;
            foreach (var t in tasks)
            {
                if (new[] { t.LeadId, t.ContactId, t.AccountId, t.OpportunityId }.All(string.IsNullOrWhiteSpace))
                    return Error(400, "A task needs a lead, contact, account or opportunity");
                if (!string.IsNullOrWhiteSpace(t.LeadId) && !u.Leads.Any(x => x.Id.ToString() == t.LeadId.Trim()))
                    return Error(400, "Unknown lead " + t.LeadId);
                if (!string.IsNullOrWhiteSpace(t.ContactId) && !u.Contacts.Any(x => x.Id == t.ContactId.Trim()))
                    return Error(400, "Unknown contact " + t.ContactId);
                if (!string.IsNullOrWhiteSpace(t.AccountId) && !u.Accounts.Any(x => x.Id == t.AccountId.Trim()))
                    return Error(400, "Unknown account " + t.AccountId);
                if (!string.IsNullOrWhiteSpace(t.OpportunityId) && !u.Opportunities.Any(x => x.Id.ToString() == t.OpportunityId.Trim()))
                    return Error(400, "Unknown opportunity " + t.OpportunityId);
            }
            foreach (var t in tasks)
            {
                t.LeadId = Blank(t.LeadId); t.ContactId = Blank(t.ContactId);
                t.AccountId = Blank(t.AccountId); t.OpportunityId = Blank(t.OpportunityId);
            }
            u.Tasks.AddRange(tasks);
            return Json(tasks);
        }

        static string Blank(string s) { return string.IsNullOrWhiteSpace(s) ? null : s.Trim(); }

        // ---- email profile, scheduled sends, attachments ----

        static ProfileRec DefaultProfile(User u)
        {
            return new ProfileRec { Name = u.Name, Email = u.Email, Street = "", State = "", City = "", Country = "", PostalCode = "",
                EmailSignature = "", UnsubscribeText = "Unsubscribe" };
        }

        Resp Schedule(Req r)
        {
            var s = r.Json<Scheduled>();
            if (s == null || s.Tos == null || s.Tos.All(string.IsNullOrWhiteSpace)) return Error(400, "No recipients");
            foreach (var a in s.Attachments ?? new List<AttachmentRec>())
                if (a == null || string.IsNullOrEmpty(a.Key) || !r.User.Uploads.ContainsKey(a.Key))
                    return Error(400, "Attachment " + (a == null ? "" : a.Name + " (" + a.Key + ")") + " was not uploaded");
            s.Id = store.NextScheduledId();
            s.Status = "scheduled";
            s.Attachments = s.Attachments ?? new List<AttachmentRec>();
            r.User.Scheduled.Add(s);
            return Json(new { id = s.Id, status = s.Status, sendAfter = s.SendAfter });
        }

        Resp UploadAttachment(Req r)
        {
            var part = Multipart(r.Body, r.ContentType).FirstOrDefault(p => p.Name == "file");
            if (part == null) return Error(400, "A multipart/form-data part named file is required");
            var name = string.IsNullOrEmpty(part.FileName) ? "file" : part.FileName;
            string type = "application/octet-stream";
            string key;
            do key = Store.Hex(10); while (r.User.Uploads.ContainsKey(key));
            r.User.Uploads[key] = new Upload { Key = key, Name = name, Type = type, Data = part.Data };
            return Json(new { key, name, type });
        }
    }
}
