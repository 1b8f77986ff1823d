/*
 * Data-transfer and UI model classes for the web API. Attachment and ScheduleEmailModel carry
 * Newtonsoft.Json attributes that fix each serialized name to the current lowercase property name,
 * so renaming a property in C# does not change the JSON. CapabilitiesModel nests Accounts,
 * Turnofflist and Authstatus, which hold per-service flags, lists and status strings. These
 * classes have no attributes, so any serializer maps them by property name. TemplateUI adds
 * bindable display flags to Template, and the remaining classes are plain property bags.
 */
using System;
using System.Collections.Generic;
using DorraRo.Models.Interfaces;

namespace DorraRo.Models
{
    public class Attachment
    {
        [Newtonsoft.Json.JsonProperty("key")]
        public string key { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string name { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string type { get; set; }
    }

    public class FileModel
    {
        public string FileName { get; set; }
        public string Base64Content { get; set; }
    }

    /// <summary>
    /// Scheduled-send payload. tos is a list of addresses, while cc and bcc are single strings.
    /// Attachments are referred to by key, name and type rather than by content.
    /// </summary>
    public class ScheduleEmailModel
    {
        [Newtonsoft.Json.JsonProperty("tos")]
        public System.Collections.Generic.List<string> tos { get; set; }
        [Newtonsoft.Json.JsonProperty("subject")]
        public string subject { get; set; }
        [Newtonsoft.Json.JsonProperty("content")]
        public string content { get; set; }
        [Newtonsoft.Json.JsonProperty("addUnsubscribeLink")]
        public bool addUnsubscribeLink { get; set; }
        [Newtonsoft.Json.JsonProperty("addAddress")]
        public bool addAddress { get; set; }
        [Newtonsoft.Json.JsonProperty("addSignature")]
        public bool addSignature { get; set; }
        [Newtonsoft.Json.JsonProperty("addTracking")]
        public bool addTracking { get; set; }
        [Newtonsoft.Json.JsonProperty("createLead")]
        public bool createLead { get; set; }
        /// <summary>
        /// Paired with createLead. The int and bool here match the shape of the two static settings
        /// in CreateLeadConfig.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("createLeadNumber")]
        public int createLeadNumber { get; set; }
        [Newtonsoft.Json.JsonProperty("sendAfter")]
        public long sendAfter { get; set; }
        [Newtonsoft.Json.JsonProperty("campaignName")]
        public string campaignName { get; set; }
        [Newtonsoft.Json.JsonProperty("ipAddress")]
        public string ipAddress { get; set; }
        [Newtonsoft.Json.JsonProperty("bcc")]
        public string bcc { get; set; }
        [Newtonsoft.Json.JsonProperty("cc")]
        public string cc { get; set; }
        [Newtonsoft.Json.JsonProperty("attachments")]
        public System.Collections.Generic.List<Attachment> attachments { get; set; }
    }
    /// <summary>
    /// userId is numeric here, while the stored login id checked in Auth is a string.
    /// encryptedUserId carries a separate string form.
    /// </summary>
    public class CapabilitiesModel
    {
        public int userId { get; set; }
        public string encryptedUserId { get; set; }
        public Accounts accounts { get; set; }
        public Turnofflist turnOffList { get; set; }
        public Authstatus authStatus { get; set; }
        public string exchangeUsername { get; set; }
        public string exchangeDomain { get; set; }
    }

    public class Accounts
    {
        public bool outlook { get; set; }
        public bool devicelocal { get; set; }
        public bool google { get; set; }
        public bool veloxylogin { get; set; }
        public bool salesforce { get; set; }

        public bool exchange { get; set; }
        public bool veloxycrm { get; set; }
    }

    /// <summary>
    /// Element types differ by service. devicelocal and exchange are string arrays, while the other
    /// five are object arrays, so their entries keep whatever shape the deserializer produces.
    /// </summary>
    public class Turnofflist
    {
        public object[] outlook { get; set; }
        public string[] devicelocal { get; set; }
        public object[] google { get; set; }
        public object[] veloxylogin { get; set; }
        public object[] salesforce { get; set; }
        public string[] exchange { get; set; }
        public object[] veloxycrm { get; set; }
    }

    /// <summary>
    /// Holds status strings for only four services. Accounts and Turnofflist also list devicelocal,
    /// veloxylogin and veloxycrm.
    /// </summary>
    public class Authstatus
    {
        public string outlook { get; set; }
        public string google { get; set; }
        public string salesforce { get; set; }
        public string exchange { get; set; }
    }
    public class RecipientModel
    {
        public string Email { get; set; }
        public int Index { get; set; }
    }
    public class Signature
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Body { get; set; }
    }
    /// <summary>
    /// Visibility starts true, so a template shows by default, while selection and sample flags
    /// start false. SetProperty must come from Template's hierarchy, because this class does not
    /// declare it.
    /// </summary>
    public class TemplateUI : Template, IUIBase
    {
        private bool visibility = true;
        private bool isSelected = false;
        private bool isSample = false;

        public bool Visibility { get => visibility; set => SetProperty(ref visibility, value); }
        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value); }
        public bool IsSample { get => isSample; set => SetProperty(ref isSample, value); }
    }

    /// <summary>
    /// Like EmailModel, but it holds separate first and last names alongside Name and has no
    /// company field.
    /// </summary>
    public class UnsubscribeUser
    {
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UnsubscribeLink { get; set; }
        public bool IsUnsubscribed { get; set; }
    }
}
