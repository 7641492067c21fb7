/*
 * Converts strings to and from Base64 ciphertext with Triple DES. Create builds the algorithm
 * object with the fixed key and IV below, the encryptor runs over the UTF-8 bytes, and the
 * decryptor reverses this. Text round-trips because both directions use the same Create.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// Encoding of stored passwords: Triple DES with the class's own key, Base64 text.
    /// </summary>
    public static class TripleDESEncryption
    {
        /// <summary>
        /// Its 24 ASCII characters give the 24 key bytes that Triple DES takes.
        /// </summary>
        private const string PredefinedKey = "FG500-DeviceInfo-Key-24B";
        /// <summary>
        /// Eight ASCII bytes, one Triple DES block, which is the length the IV must have.
        /// </summary>
        private const string PredefinedIV = "FG500-IV";

        public static string EncryptWithPreDefinedKey(string plainText)
        {
            using (var des = Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                // TransformFinalBlock pads the last block (PKCS7 by default), so input of any
                // length works.
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptWithPredefinedKey(string cipherText)
        {
            using (var des = Create())
            {
                byte[] data = Convert.FromBase64String(cipherText);
                // Throws if the text is not valid Base64 or if the padding does not check out
                // after decryption.
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static TripleDES Create()
        {
            var des = TripleDES.Create();
            des.Key = Encoding.ASCII.GetBytes(PredefinedKey);
            des.IV = Encoding.ASCII.GetBytes(PredefinedIV);
            return des;
        }
    }
}
