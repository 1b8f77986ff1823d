/*
 * Supplies a shared default IHashcoder through a public static field that can be reassigned. The
 * hashcoder returns a lowercase hex HMAC-SHA1 of the current token followed by the UTC date and
 * hour, so its value changes every hour and with every new token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DorraRo;
using DorraRo.WelnelorCore.Web.Interfaces.Hashing;

namespace DorraRo.WelnelorCore.Web.Implementations.Hashing
{
    public static class IHashcoderFactory
    {
        public static IHashcoder Default = new SHA1AlgorythmHashcoder();
    }

    public class SHA1AlgorythmHashcoder : IHashcoder
    {
        public string Compute()
        {
            // Example: at 14:05 UTC the message is the token followed by a yyyyMMddHH stamp ending
            // in 14. Each of the 20 hash bytes becomes two hex digits, giving 40 characters.
            using (HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.ASCII.GetBytes("HMAC_KEY_PLACEHOLDER")))
                return hmacsha1.ComputeHash(Encoding.ASCII.GetBytes(WelnelorConfig.Token + DateTime.Now.ToUniversalTime().ToString("yyyyMMddHH"))).Aggregate(new StringBuilder(), (s, e) => s.Append(string.Format("{0:x2}", e)), s => s.ToString());
        }
    }
}
