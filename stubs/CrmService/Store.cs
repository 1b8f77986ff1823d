// Store.cs: the in-memory data of CrmService, a small working replacement of the add-in's CRM
// REST service for running and testing here (not the real service). The records below are
// also the shapes of the data file that Load reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

// Json.NET fills the record fields, so the compiler sees no assignment.
#pragma warning disable 0649

namespace CrmService
{
    internal class User
    {
        public int Id;
        public string Name, Email, Password, SubStatus;
        [JsonIgnore] public string Token, ResetCode;
        public List<Lead> Leads = new List<Lead>();
        public List<Contact> Contacts = new List<Contact>();
        public List<Account> Accounts = new List<Account>();
        public List<Opportunity> Opportunities = new List<Opportunity>();
        public List<View> Views = new List<View>();
        public List<TemplateRec> Templates = new List<TemplateRec>();
        [JsonIgnore] public HashSet<string> Codes = new HashSet<string>();
        [JsonIgnore] public List<Mail> Mails = new List<Mail>();
        [JsonIgnore] public List<Unsub> Unsubs = new List<Unsub>();
        [JsonIgnore] public List<TaskRec> Tasks = new List<TaskRec>();
        [JsonIgnore] public List<EventRec> Events = new List<EventRec>();
        [JsonIgnore] public ProfileRec Profile;
        [JsonIgnore] public long? LastSync;
        [JsonIgnore] public Dictionary<string, Upload> Uploads = new Dictionary<string, Upload>();
        [JsonIgnore] public List<Scheduled> Scheduled = new List<Scheduled>();
    }

    internal class Lead { public int Id; public string Name, Email, Company, Status, PhysicalAddress; public long AddedDate; }
    internal class Contact { public string Id; public string Name, Email, Company, Source; public long AddedDate; }
    internal class Account { public string Id; public string Name, Address; }
    internal class Opportunity { public int Id; public string Name, StageName, UserEmail, UserName; public bool IsClosed; }
    internal class View { public string ExtId, Name, Type, Q; }
    internal class AttachmentRec { public string Key, Name, Type; }
    internal class TemplateRec { public int Id; public string Name, Subject, Body; public List<AttachmentRec> Attachments; }

    internal class Mail
    {
        public string Code, ClientExtId, Subject, Recipients;
        public int Counter;
        public long SentDate;
        public List<LogRec> Log = new List<LogRec>();
    }

    internal class LogRec { public string State, Device; public long Date; public string Type, City, Isp; }
    internal class Unsub { public string Token, Email, Name; public bool Unsubscribed; }
    internal class TaskRec { public string Subject, Description, ActivityDate, LeadId, ContactId, AccountId, OpportunityId; }
    internal class EventRec { public string Subject; }
    internal class Upload { public string Key, Name, Type; public byte[] Data; }

    internal class ProfileRec
    {
        public string Name, Email, Street, State, City, Country, PostalCode, EmailSignature, UnsubscribeText;
        public bool AddUnsubscribeLink, AddAddress, IsEmailConnected, IsBulkEmailEnabled;
    }

    /// <summary>The JSON the client's EmailInfo sends; sentDate stays text here.</summary>
    internal class EmailInfoIn { public int Counter; public string Subject, ClientExtId, Sender, Recipients, SentDate; }

    internal class ScheduleIn
    {
        public List<string> Tos;
        public string Subject, Content, CampaignName, IpAddress, Bcc, Cc;
        public bool AddUnsubscribeLink, AddAddress, AddSignature, AddTracking, CreateLead;
        public int CreateLeadNumber;
        public long SendAfter;
        public List<AttachmentRec> Attachments;
    }

    internal class Scheduled : ScheduleIn { public int Id; public string Status; }

    internal class DataFile { public List<User> Users; }

    /// <summary>All state; every member is used under the server's single lock.</summary>
    internal class Store
    {
        public readonly List<User> Users = new List<User>();
        public readonly Dictionary<string, User> CodeOwner = new Dictionary<string, User>();
        public readonly Dictionary<string, KeyValuePair<User, Unsub>> UnsubTokens = new Dictionary<string, KeyValuePair<User, Unsub>>();
        public readonly Dictionary<string, string> Outbox = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int nextUser = 1, nextLead = 1, nextContact = 1, nextAccount = 1, nextOpp = 1, nextTemplate = 1, nextScheduled = 1;

        public User UserById(string id) { return Users.FirstOrDefault(u => u.Id.ToString() == id); }
        public User UserByEmail(string email) { return Users.FirstOrDefault(u => Same(u.Email, email)); }

        public User AddUser(string name, string email, string password)
        {
            var u = new User { Id = nextUser++, Name = name ?? "", Email = email, Password = password ?? "", Token = Hex(16) };
            Users.Add(u);
            return u;
        }

        public Lead AddLead(User u, string name, string email, string company, string status = null, string address = null)
        {
            var l = new Lead { Id = nextLead++, Name = name ?? "", Email = email ?? "", Company = company ?? "",
                Status = string.IsNullOrEmpty(status) ? "Open" : status, PhysicalAddress = address ?? "", AddedDate = Now() };
            u.Leads.Add(l);
            return l;
        }

        public Contact AddContact(User u, string name, string email, string company, string source)
        {
            var c = new Contact { Id = (nextContact++).ToString(), Name = name ?? "", Email = email ?? "", Company = company ?? "",
                Source = string.IsNullOrEmpty(source) ? "crm" : source, AddedDate = Now() };
            u.Contacts.Add(c);
            return c;
        }

        public TemplateRec AddTemplate(User u, TemplateRec t)
        {
            t.Id = nextTemplate++;
            Fill(t);
            u.Templates.Add(t);
            return t;
        }

        public static void Fill(TemplateRec t)
        {
            t.Name = t.Name ?? ""; t.Subject = t.Subject ?? ""; t.Body = t.Body ?? "";
            t.Attachments = t.Attachments ?? new List<AttachmentRec>();
        }

        public int NextScheduledId() { return nextScheduled++; }

        /// <summary>Adds the data file's users; a user whose email exists gets the records added.</summary>
        public void Load(string json)
        {
            var data = JsonConvert.DeserializeObject<DataFile>(json, CrmServer.InSettings);
            foreach (var d in data?.Users ?? new List<User>())
            {
                if (d == null || string.IsNullOrEmpty(d.Email)) throw new FormatException("every user needs an email");
                var u = UserByEmail(d.Email) ?? AddUser(d.Name, d.Email, d.Password);
                if (d.Name != null) u.Name = d.Name;
                if (d.Password != null) u.Password = d.Password;
                u.SubStatus = string.IsNullOrEmpty(d.SubStatus) ? null : d.SubStatus;
                foreach (var l in d.Leads ?? new List<Lead>())
                    AddLead(u, l.Name, l.Email, l.Company, l.Status, l.PhysicalAddress);
                foreach (var c in d.Contacts ?? new List<Contact>())
                    AddContact(u, c.Name, c.Email, c.Company, c.Source);
                foreach (var a in d.Accounts ?? new List<Account>())
                    u.Accounts.Add(new Account { Id = (nextAccount++).ToString(), Name = a.Name ?? "", Address = a.Address ?? "" });
                foreach (var o in d.Opportunities ?? new List<Opportunity>())
                    u.Opportunities.Add(new Opportunity { Id = nextOpp++, Name = o.Name ?? "", StageName = o.StageName ?? "",
                        UserEmail = o.UserEmail ?? "", UserName = o.UserName ?? "", IsClosed = o.IsClosed });
                foreach (var v in d.Views ?? new List<View>())
                    u.Views.Add(new View { ExtId = v.ExtId ?? "", Name = v.Name ?? "", Type = (v.Type ?? "").ToLowerInvariant(), Q = v.Q ?? "" });
                foreach (var t in d.Templates ?? new List<TemplateRec>())
                    AddTemplate(u, t);
            }
        }

        /// <summary>Name of the user's lead, else contact, with that email; else "".</summary>
        public static string NameFor(User u, string email)
        {
            var l = u.Leads.FirstOrDefault(x => Same(x.Email, email) && !string.IsNullOrEmpty(x.Name));
            if (l != null) return l.Name;
            var c = u.Contacts.FirstOrDefault(x => Same(x.Email, email) && !string.IsNullOrEmpty(x.Name));
            return c != null ? c.Name : "";
        }

        public static bool Same(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Case-insensitive substring search over the given fields; an empty q matches all.</summary>
        public static bool Matches(string q, params string[] fields)
        {
            if (string.IsNullOrWhiteSpace(q)) return true;
            q = q.Trim();
            return fields.Any(f => f != null && f.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static readonly Regex AddressRx = new Regex(@"[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(?:\.[A-Za-z0-9\-]+)+");

        /// <summary>
        /// Every address in the text, in order, with its name: the text between the previous
        /// address (or the start, or the last line break) and it, without &lt;, &gt;, quotes and
        /// outer spaces or separators.
        /// </summary>
        public static List<KeyValuePair<string, string>> Addresses(string text)
        {
            var list = new List<KeyValuePair<string, string>>();
            int prev = 0;
            foreach (Match m in AddressRx.Matches(text ?? ""))
            {
                var seg = text.Substring(prev, m.Index - prev);
                int nl = seg.LastIndexOfAny(new[] { '\n', '\r' });
                if (nl >= 0) seg = seg.Substring(nl + 1);
                seg = seg.Replace("<", "").Replace(">", "").Replace("\"", "").Trim().Trim(',', ';', '\'').Trim();
                list.Add(new KeyValuePair<string, string>(seg, m.Value));
                prev = m.Index + m.Length;
            }
            return list;
        }

        public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        public static string Hex(int bytes)
        {
            var b = new byte[bytes];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return string.Concat(b.Select(x => x.ToString("x2")));
        }

        public static string Digits(int n)
        {
            var b = new byte[n];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return string.Concat(b.Select(x => (x % 10).ToString()));
        }
    }
}
