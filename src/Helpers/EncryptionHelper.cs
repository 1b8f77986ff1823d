using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorraRo.Helpers
{
    /// <summary>
    /// Decrypts AES-128 ECB with PKCS7 padding, using the one UTF-8 key string for both key and IV.
    /// </summary>
    public static class EncryptionHelper
    {
        private static byte[] keyAndIvBytes;
        static EncryptionHelper()
        {
            // The string must encode to exactly 16 UTF-8 bytes to match KeySize 128.
            keyAndIvBytes = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
        }

        public static string AesDecrypt(byte[] inputBytes)
        {
            byte[] encryptedBytes = inputBytes;
            string plaintext = String.Empty;

            using (MemoryStream memoryStream = new MemoryStream(encryptedBytes))
            {
                // The IV argument has no effect in ECB mode.
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, GetCryptoAlgorithm().CreateDecryptor(keyAndIvBytes, keyAndIvBytes),
                    CryptoStreamMode.Read))
                {
                    // Plaintext is decoded as UTF-8 by default. A wrong key or bad padding throws
                    // to the caller, since nothing is caught here.
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        plaintext = reader.ReadToEnd();
                    }
                }
            }
            return plaintext;
        }

        private static RijndaelManaged GetCryptoAlgorithm()
        {
            RijndaelManaged algorithm = new RijndaelManaged();
            // ECB mode does not require initialization vector
            // IMPORTANT: Significantly less secure than CBC or CFB modes
            // also, in ECB mode the same blocks of plaintext always translate
            // into the same blocks of cypertext
            algorithm.Padding = PaddingMode.PKCS7;
            algorithm.Mode = CipherMode.ECB;
            algorithm.KeySize = 128;
            algorithm.BlockSize = 128;


            return algorithm;
        }
    }
}
