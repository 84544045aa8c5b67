using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelmeTro.Models
{
    /// <summary>
    /// Password-based AES in the OpenSSL / CryptoJS "Salted__" format used by the pages' script:
    /// Base64("Salted__" + 8-byte salt + AES-256-CBC/PKCS7 ciphertext), key and IV from
    /// EVP_BytesToKey with MD5 and one iteration
    /// (same as "openssl enc -aes-256-cbc -md md5 -salt -base64 -A -pass pass:...").
    /// </summary>
    public class ClsSSLEncDec
    {
        /// <summary>
        /// Encrypts the text with the pass phrase
        /// </summary>
        /// <param name="plainText">text to encrypt</param>
        /// <param name="passphrase">pass phrase</param>
        /// <returns>Base64 of "Salted__" + salt + ciphertext</returns>
        public string OpenSSLEncrypt(string plainText, string passphrase)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(8);
            byte[] key, iv;
            DeriveKeyAndIV(passphrase, salt, out key, out iv);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv, PaddingMode.PKCS7);
                return Convert.ToBase64String(Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipher).ToArray());
            }
        }

        /// <summary>
        /// Decrypts a text made by OpenSSLEncrypt (or openssl / CryptoJS) with the pass phrase
        /// </summary>
        /// <param name="encrypted">Base64 of "Salted__" + salt + ciphertext</param>
        /// <param name="passphrase">pass phrase</param>
        /// <returns>the plain text</returns>
        public string OpenSSLDecrypt(string encrypted, string passphrase)
        {
            byte[] encryptedBytes = Convert.FromBase64String(encrypted);
            byte[] salt = encryptedBytes.Skip(8).Take(8).ToArray();
            byte[] key, iv;
            DeriveKeyAndIV(passphrase, salt, out key, out iv);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(encryptedBytes.Skip(16).ToArray(), iv, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// EVP_BytesToKey with MD5, one iteration: D_i = MD5(D_(i-1) + pass + salt) until 32 key
        /// bytes and 16 IV bytes are had
        /// </summary>
        private static void DeriveKeyAndIV(string passphrase, byte[] salt, out byte[] key, out byte[] iv)
        {
            byte[] pass = Encoding.UTF8.GetBytes(passphrase);
            byte[] derived = new byte[0];
            byte[] block = new byte[0];
            while (derived.Length < 48)
            {
                block = MD5.HashData(block.Concat(pass).Concat(salt).ToArray());
                derived = derived.Concat(block).ToArray();
            }
            key = derived.Take(32).ToArray();
            iv = derived.Skip(32).Take(16).ToArray();
        }
    }
}
