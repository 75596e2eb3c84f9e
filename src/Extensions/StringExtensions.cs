using System.Security.Cryptography;
using System.Text;

namespace APP_FENROTIA_SignalR.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Decrypts a base64 AES value of the settings; key and IV are the SHA-256 of the given
        /// strings (the IV takes its first 16 bytes). A null value stays null.
        /// </summary>
        public static string Decrypt(this string value, string key, string iv)
        {
            if (value == null) return null;
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.IV = SHA256.HashData(Encoding.UTF8.GetBytes(iv))[..16];
            var bytes = aes.DecryptCbc(Convert.FromBase64String(value), aes.IV);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
