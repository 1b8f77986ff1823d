using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorraRo.WelnelorCore.Web.Interfaces;
using Newtonsoft.Json;

namespace DorraRo.WelnelorCore
{
    public static class Extensions
    {
        /// <summary>
        /// Passes a value on to a function, so a call chain can end in e.g. RequestResult.Successful.
        /// </summary>
        public static TResult Into<T, TResult>(this T value, Func<T, TResult> function)
        {
            return function(value);
        }

        /// <summary>
        /// Reads a JSON text as T; an empty text gives default(T).
        /// </summary>
        public static Task<T> FromJSON<T>(this string json)
        {
            return Task.FromResult(JsonConvert.DeserializeObject<T>(json));
        }

        /// <summary>
        /// Fills every {Name} of a URL pattern with the context's value for it; a name without a
        /// value becomes empty.
        /// </summary>
        public static string Replace(this string url, IDataContext dataContext, RegexOptions options)
        {
            return Regex.Replace(url, @"\{(\w+)\}", m => dataContext.ValueOf(m.Groups[1].Value) ?? string.Empty, options);
        }
    }
}
