using System;
using System.Security.Cryptography;
using System.Text;

namespace Cylatra.Tools
{
    public static class Crypt
    {
        /// <summary>
        /// Decrypts Base64 AES (CBC, PKCS7) data whose key is the SHA-256 and whose IV is the MD5
        /// of the key string. A wrong key fails the padding check and throws.
        /// </summary>
        public static string DecryptString(string data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] cipher = Convert.FromBase64String(data);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(SHA256.Create().ComputeHash(keyBytes), MD5.Create().ComputeHash(keyBytes)))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
