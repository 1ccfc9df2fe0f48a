/*
 * Decrypts a Base64 string with Triple DES in ECB mode and PKCS7 padding, using the MD5 hash of
 * the key text as the cipher key, and returns the UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    public class CommonMethods
    {
        public static string DecryptTDES(string cipherText, string key)
        {
            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                // Input that is not valid Base64 throws here, before any decryption.
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
