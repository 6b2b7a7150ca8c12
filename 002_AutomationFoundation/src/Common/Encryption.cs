/*
 * Offers two separate ways to hide text. ProtectString and UnprotectString give bytes that only
 * DPAPI on this machine opens. Encrypt and Decrypt give Base64 text that opens wherever the same
 * SettingsService values exist, since CreateAes rebuilds the key and IV from them on every call.
 * Neither pair can read the other's output.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// ProtectString and UnprotectString use DPAPI for this machine; Encrypt and Decrypt use AES
    /// with a key derived from the product's salt.
    /// </summary>
    public class Encryption
    {
        public static byte[] ProtectString(string value)
        {
            // LocalMachine scope lets any account on this machine unprotect the bytes, but no
            // other machine can. Null is stored as empty text, so it comes back as "" rather than
            // null.
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? string.Empty), null, DataProtectionScope.LocalMachine);
        }

        public static string UnprotectString(byte[] value)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(value, null, DataProtectionScope.LocalMachine));
        }

        public static string Encrypt(string clearText, bool useSalt)
        {
            using (Aes aes = CreateAes(useSalt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] clear = Encoding.UTF8.GetBytes(clearText ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(clear, 0, clear.Length));
            }
        }

        /// <summary>
        /// useSalt must match the value Encrypt used, since it changes both the key and the IV.
        /// Decrypt defaults it to true, while Encrypt has no default.
        /// </summary>
        public static string Decrypt(string cipherText, bool useSalt = true)
        {
            using (Aes aes = CreateAes(useSalt))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        /// <summary>
        /// A random token, Base64 text of 32 bytes.
        /// </summary>
        public static string GetToken()
        {
            byte[] token = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(token);
            }
            // 32 bytes give 44 Base64 characters, ending in one '=' pad.
            return Convert.ToBase64String(token);
        }

        private static Aes CreateAes(bool useSalt)
        {
            byte[] salt = useSalt ? Encoding.UTF8.GetBytes(SettingsService.EmailPasswordSalt) : new byte[8];
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(SettingsService.Manufacturer + SettingsService.KeyKey, salt, 1000))
            {
                Aes aes = Aes.Create();
                aes.Key = derived.GetBytes(32);
                // The key and IV are the first 32 and the next 16 bytes of one PBKDF2 stream, so
                // Encrypt and Decrypt rebuild the same pair for the same useSalt. The 32-byte key
                // makes this AES-256.
                aes.IV = derived.GetBytes(16);
                return aes;
            }
        }
    }
}
