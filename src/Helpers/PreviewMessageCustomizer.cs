/*
 * Rewrites preview text by applying each find-and-replace pair from a shared public map, which
 * turns HTML line breaks into a character entity.
 */
using System.Collections.Generic;

namespace DorraRo.Helpers
{
    public static class PreviewMessageCustomizer
    {
        public static Dictionary<string,string> ReplacementList = new Dictionary<string, string>
        {
            {"<br>", "&#13;"}
        };

        public static string PerformReplacement(string sourceString)
        {
            foreach (var item in ReplacementList)
            {
                // Each pair works on the result of the previous one; a null source throws.
                sourceString = sourceString.Replace(item.Key, item.Value);
            }
            return sourceString;
        }
    }
}
