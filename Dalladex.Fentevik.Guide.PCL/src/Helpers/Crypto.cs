using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Encrypts the password kept in the device settings: AES with a key derived from the app's
    /// passphrase and a fresh random IV in front of each cipher text, all in Base64.
    /// </summary>
    public static class Crypto
    {
        private const string Passphrase = "Dalladex.Fentevik.Guide.StoredCredentials";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Fentevik.Guide.Salt.v1");
        private const int KeyIterations = 10000;

        private static byte[] _key;

        private static byte[] Key => _key ?? (_key = new Rfc2898DeriveBytes(Passphrase, Salt, KeyIterations).GetBytes(32));

        /// <summary>
        /// An empty text stays empty, so a signed-out user stores nothing.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            try
            {
                if (string.IsNullOrEmpty(plainText))
                {
                    return string.Empty;
                }

                using (var aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.GenerateIV();
                    using (var encryptor = aes.CreateEncryptor())
                    using (var output = new MemoryStream())
                    {
                        output.Write(aes.IV, 0, aes.IV.Length);
                        using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                        {
                            var plainBytes = Encoding.UTF8.GetBytes(plainText);
                            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                        }

                        return Convert.ToBase64String(output.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty or unreadable cipher text gives an empty string, which reads as signed out.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            try
            {
                if (string.IsNullOrEmpty(cipherText))
                {
                    return string.Empty;
                }

                var cipherBytes = Convert.FromBase64String(cipherText);
                using (var aes = Aes.Create())
                {
                    var iv = new byte[aes.BlockSize / 8];
                    Array.Copy(cipherBytes, iv, iv.Length);
                    aes.Key = Key;
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    using (var input = new MemoryStream(cipherBytes, iv.Length, cipherBytes.Length - iv.Length))
                    using (var cryptoStream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }
    }
}
