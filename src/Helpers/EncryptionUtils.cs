/*
 * Encrypts text with AES-128 in ECB mode under a fixed key held in a public static field, then
 * writes the ciphertext as unpadded URL-safe Base64. The public Encrypt converts the text to
 * UTF-8, builds a fresh cipher and passes both to the private byte overload.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DorraRo.Helpers
{
    public class EncryptionUtils
    {
        /// <summary>
        /// The cipher is rebuilt from this field on every call, so reassigning it affects each
        /// later Encrypt. Its UTF-8 bytes must form a valid AES key length, such as 16 bytes.
        /// </summary>
        public static string PWD_ENCRYPT_KEY = "KEY_PLACEHOLDER_";

        private static RijndaelManaged GetRijndaelManaged()
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(PWD_ENCRYPT_KEY);
            return new RijndaelManaged
            {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7, 
                KeySize = 128,
                BlockSize = 128,
                Key = keyBytes
            };
        }

        private static byte[] Encrypt(byte[] plainBytes, RijndaelManaged rijndaelManaged)
        {
            return rijndaelManaged.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
        }

        public static string Encrypt(string text)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(text);
            return Base64UrlEncode(Encrypt(plainBytes, GetRijndaelManaged()));
        }

        private static string Base64UrlEncode(byte[] inputBytes)
        {
            // Example: Base64 "ab+/cw==" becomes "ab-_cw". A decoder must restore the dropped
            // padding from the length.
            return Convert.ToBase64String(inputBytes).Replace('+', '-').Replace('/', '_').Replace("=", "");
        }
    }
}
