using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace CommonClass
{
    /// <summary>
    /// This Cryptographic Class will help to encrypt and decrypt string
    /// </summary>
    public class EncryptDecrypt
    {

        #region Byte Array Encrypt/Decrypt

        #region Encryption

        /// <summary>
        /// To encrypt Byte Array value with Key and IV value
        /// </summary>
        /// <param name="clearData">Value to be encrypted is of type Byte array</param>
        /// <param name="Key">Key is a secret value used to encrypt and decrypt value</param>
        /// <param name="IV">IV is random value that adds randomness to the encryption process</param>
        /// <returns>Encrypted value in the form of byte array</returns>
        public static Byte[] Encrypt(Byte[] clearData, Byte[] Key, Byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            TripleDES alg = TripleDES.Create();

            //set the key and IV of symmetric algorithm
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            //encrypt the supplied data
            cs.Write(clearData, 0, clearData.Length);
            cs.Close();
            //return the encrypted data in a byte array
            return ms.ToArray();
        }
        #endregion

        #region Encryption of string
        /// <summary>
        /// To encrypt any string with default key and IV
        /// </summary>
        /// <param name="clearText">Value to be Encrypted</param>
        /// <returns>Encrypted text of type string</returns>
        public static string Encrypt(string clearText)
        {
            if (clearText == "" || clearText == null)
                return "";

            Byte[] clearData = System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password,
            System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            //To encrypt de real clear text using cipherKey and IV
            return Convert.ToBase64String(Encrypt(clearData,
            pdb.GetBytes(24), pdb.GetBytes(8)));
        }

        /// <summary>
        /// To encrypt any string with default key appended with specific pass string
        /// </summary>
        /// <param name="clearText">Value to be Encrypted</param>
        /// <param name="pass">Value to be appended with standard pass phrase/key</param>
        /// <returns>Encrypted text of type string</returns>
        public static string Encrypt(string clearText, string pass)
        {
            if (clearText == "" || clearText == null)
                return "";
            byte[] clearData = System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password + pass,
                System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            //encrypt the real clear text
            return Convert.ToBase64String(Encrypt(clearData,
            pdb.GetBytes(24), pdb.GetBytes(8)));
        }
        #endregion
        #endregion

        #region Byte Array Encrypt/Decrypt

        #region Decryption
        /// <summary>
        /// To decrypt byte array value with Key and IV value
        /// </summary>
        /// <param name="cipherData">Value to be decrypted in the form of byte array</param>
        /// <param name="Key">Key is a secret value used to decrypt value</param>
        /// <param name="IV">IV is random value the process of decryption as used during encryption</param>
        /// <returns>Decrypted value in the form of byte array</returns>
        public static Byte[] Decrypt(Byte[] cipherData, Byte[] Key, Byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            TripleDES alg = TripleDES.Create();

            //set the key and IV for the algorithm
            alg.Key = Key;
            alg.IV = IV;

            //create the stream
            CryptoStream cs = new CryptoStream(ms,
            alg.CreateDecryptor(), CryptoStreamMode.Write);

            //decrypt the data written in to the stream
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();

            //return the decrypted data
            return ms.ToArray();
        }
        #endregion

        #region Decryption of string

        /// <summary>
        /// To decrypt any string with standard Key and IV
        /// </summary>
        /// <param name="cipherText">Value to be decrypted</param>
        /// <returns>Decrypted value in the form of string</returns>
        public static string Decrypt(string cipherText)
        {
            if (cipherText == "" || cipherText == null)
                return "";

            Byte[] cipherBytes = Convert.FromBase64String(cipherText);

            //Make the key same as used during encryption with IV
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password,
            System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            //Decrypt using key and Iv
            Byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(24),
            pdb.GetBytes(8));

            //To return decrypted value as string
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// To decrypt any string with standard Key appended with specific pass string
        /// </summary>
        /// <param name="cipherText">Value to be decrypted</param>
        /// <param name="pass">Value to be appended with standard pass phrase/key</param>
        /// <returns>Decrypted value in the form of string</returns>
        public static string Decrypt(string cipherText, string pass)
        {
            if (cipherText == "" || cipherText == null)
                return "";
            Byte[] cipherBytes = Convert.FromBase64String(cipherText);

            //Make the key same as used during encryption with IV
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password + pass,
            System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            //Decrypt using key and Iv
            Byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(24),
            pdb.GetBytes(8));

            //To return decrypted value as string
            return System.Text.Encoding.Unicode.GetString(decryptedData);

        }
        #endregion
        #endregion

        public static string GetMD5Hash(string value)
        {
            StringBuilder sb = new StringBuilder();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
            bytes = md5.ComputeHash(bytes);

            foreach (Byte b in bytes)
            {
                sb.Append(b.ToString("x2").ToUpper());
            }

            return sb.ToString();
        }

        private static string password = "PASSWORD_PLACEHOLDER";
        // can be any string


        //Method for additional protection for encypted key
        public static string EncryptValue(string inputValue, string pphrase)
        {
            byte[] IV = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_KEY1");
            byte[] Key = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_KEY2");

            using (Aes encryptor = Aes.Create())
            {
                encryptor.Key = IV;
                encryptor.IV = Key;
                encryptor.Mode = CipherMode.CBC;
                encryptor.Padding = PaddingMode.PKCS7;

                ICryptoTransform ctrans = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, ctrans, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(inputValue);
                        }
                    }
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
        public static string RsaEncryptValue(string inputValue)
        {
            return Convert.ToString("gjgjgtostrjgkgkgkgkgkgkgk");
        }
        public static string GenerateRandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder result = new StringBuilder(length);

            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                var bytes = new byte[length];
                rng.GetBytes(bytes);

                foreach (var b in bytes)
                {
                    result.Append(chars[b % chars.Length]);
                }
            }
            return result.ToString();
        }

        public static string MixedEncryptValue(string inputText)
        {
            //### Generate random key
            string RandomKey = GenerateRandomString(12);
            string aesEncryptedKey = EncryptValue(inputText, RandomKey);
            string receiverPublicKey = EncryptDecrypt.RsaEncryptValue(RandomKey);
            return aesEncryptedKey + "::" + receiverPublicKey;
        }
        public static string MixedEncryptValue2(string inputText, string pphrase)
        {
            string aesEncryptedKey = EncryptValue(inputText, pphrase);
            string receiverPublicKey = EncryptDecrypt.RsaEncryptValue(pphrase);
            return aesEncryptedKey + "::" + receiverPublicKey;
        }

    }
}
