/*
 * Supplies the values of URL placeholders: ValueOf finds the public property whose name matches
 * the placeholder, ignoring case, and returns that property's value.
 */
using System;
using System.Linq;
using DorraRo.WelnelorCore.Web.Interfaces;

namespace DorraRo.WelnelorCore.Web
{
    /// <summary>
    /// The values of a URL pattern's placeholders; {UserID} is always the signed-in user.
    /// </summary>
    public class DataContext : IDataContext
    {
        /// <summary>
        /// Creates a new, unfilled context on each read.
        /// </summary>
        public static DataContext Empty => new DataContext();

        public string UserID => WelnelorConfig.Userid;
        public string TemlateId { get; set; }
        public string Email { get; set; }
        public string TrackingCode { get; set; }
        public string Contactid { get; set; }
        public string Leadid { get; set; }
        public string ItemPerPage { get; set; }
        public string CurrentPage { get; set; }

        public string ValueOf(string placeholder)
        {
            var property = GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, placeholder, StringComparison.OrdinalIgnoreCase));
            // A name with no matching property, or a null or non-string value, gives null; for
            // example, {itemperpage} finds ItemPerPage.
            return property?.GetValue(this) as string;
        }
    }
}
