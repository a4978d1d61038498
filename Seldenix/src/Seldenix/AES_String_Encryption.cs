using System;
using System.Security.Cryptography;
using System.Text;

namespace Seldenix
{
    /// <summary>
    /// The older password scheme of the config file, only read any more: AES-128-CBC with key and
    /// IV taken from PasswordDeriveBytes (PBKDF1, SHA-1, 100 rounds, fixed salt); base64 cipher text.
    /// </summary>
    public class AES_String_Encryption
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("MultiSendcon");

        public static string Decrypt(string ciphertext, string password)
        {
            byte[] cipher = Convert.FromBase64String(ciphertext);
            using (PasswordDeriveBytes kdf = new PasswordDeriveBytes(password, Salt, "SHA1", 100))
            using (Aes aes = Aes.Create())
            {
                aes.Key = kdf.GetBytes(16);
                aes.IV = kdf.GetBytes(16);
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
