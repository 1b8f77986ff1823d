/*
 * Defines a bindable email template whose setters all pass their backing field and value to
 * SetProperty from BindableBase; the Name setter also calls RaisePropertyChanged("Name") after it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorraRo.Helpers;
using DorraRo.Models;

namespace DorraRo
{
    public class Template : BindableBase
    {
        /// <summary>
        /// Backing fields start as 0, empty strings and an empty attachment list, so a fresh
        /// Template has no null members until one is set.
        /// </summary>
        private int id = 0;
        [JsonProperty("id")]
        public int Id { get { return id; } set { SetProperty(ref id, value); } }

        private string name = "";
        [JsonProperty("name")]
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
                RaisePropertyChanged("Name");
            }
        }

        private string subject = "";
        [JsonProperty("subject")]
        public string Subject { get { return subject; } set { SetProperty(ref subject, value); } }

        private string body = "";
        [JsonProperty("body")]
        public string Body { get { return body; } set { SetProperty(ref body, value); } }

        private List<Attachment> attachments = new List<Attachment>();
        [JsonProperty("attachments")]
        public List<Attachment> Attachments { get { return attachments; } set { SetProperty(ref attachments, value); } }
    }
}
