/*
 * Turns text into base64 that carries its own random salt and IV ahead of the AES cipher text, so
 * Decrypt needs only that string and the password to rebuild the key. Both methods derive the key
 * from the shared Salt_size and Iterations, so changing either makes earlier output unreadable.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Seldenix
{
    /// <summary>
    /// Account passwords in the config file (since the EncryptionStandard2024 flag): AES-256-CBC,
    /// key from PBKDF2 (SHA-1, 10000 rounds) over the password and a random 16-byte salt.
    /// Base64 text of salt + IV + cipher text.
    /// </summary>
    public class AES_String_Encryption_2024
    {
        private const int Salt_size = 16;
        private const int Iterations = 10000;

        public static string Encrypt(string plaintext, string password)
        {
            // Null is stored as the empty text, so it comes back as "" and never as null.
            if (plaintext == null) plaintext = "";
            byte[] salt = new byte[Salt_size];
            // A new salt on each call gives a new key and so a different output every time, even
            // for the same text and password.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, Iterations))
            using (Aes aes = Aes.Create())
            {
                aes.Key = kdf.GetBytes(32);
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Leaving this block writes the last padded block and closes ms; ToArray still
                    // works on a closed MemoryStream.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plaintext);
                        cs.Write(data, 0, data.Length);
                    }
                    // For 5 bytes of text, padding gives 16 bytes of cipher text, so 16 + 16 + 16
                    // = 48 bytes, or 64 base64 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string ciphertext, string password)
        {
            byte[] all = Convert.FromBase64String(ciphertext);
            byte[] salt = new byte[Salt_size];
            Array.Copy(all, 0, salt, 0, Salt_size);

            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, Iterations))
            using (Aes aes = Aes.Create())
            {
                aes.Key = kdf.GetBytes(32);
                // AES blocks are 128 bits, so the IV is 16 bytes and the cipher text starts at
                // offset 32, as Encrypt wrote it.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, Salt_size, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = Salt_size + iv.Length;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // A wrong password usually ends in a CryptographicException on the padding,
                    // but it can also give garbled text.
                    byte[] plain = decryptor.TransformFinalBlock(all, offset, all.Length - offset);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
