/*
 * Turns a JSON array into a list of StatusLead objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace DorraRo
{
    public class WelnelorRequestHandle
    {
        public static List<StatusLead> GetStatusList(string json)
        {
            try
            {
                // A literal JSON null yields null rather than an empty list.
                return JsonConvert.DeserializeObject<List<StatusLead>>(json);
            }
            catch(Exception)
            {
                // Any parse failure yields an empty list instead of an exception.
                return new List<StatusLead>();
            }

        }
    }
}
