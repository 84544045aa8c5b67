/*
 * Decrypts Base64 RSA ciphertext with a private key that is read lazily from iDealConfig.xml. The
 * key pair sits in the first active Row named RsaKeyPair as two attributes, each encrypted with a
 * passphrase. LoadKeyPair decrypts both through EncryptDecrypt and caches them in static fields,
 * so the file is read again only while a requested cached key is still empty. RsaDecrypt gets its
 * key through GetPrivateKey, and UpdateRsaKeyPair writes encrypted values back into the same row
 * and attributes that LoadKeyPair reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using CommonClass;

namespace WelmeTro.Models
{
    public class ClsRSAOperations
    {
        /// <summary>
        /// Decrypted key XML cached for the process; empty until the first Get call runs
        /// LoadKeyPair, which fills both fields together.
        /// </summary>
        private static string rsaPublicKey;
        private static string rsaPrivateKey;
        /// <summary>
        /// Passphrase shared by LoadKeyPair and UpdateRsaKeyPair, so values written by one decrypt
        /// in the other only while both use this same value.
        /// </summary>
        private static readonly string passValue = "<KEY_PAIR_PASSPHRASE>";
        public static string GetPrivateKey()
        {
            if (string.IsNullOrEmpty(rsaPrivateKey))
            {
                LoadKeyPair();
            }
            return rsaPrivateKey;
        }
        public static string GetPublicKey()
        {
            if (string.IsNullOrEmpty(rsaPublicKey))
            {
                LoadKeyPair();
            }
            return rsaPublicKey;
        }
        private static void LoadKeyPair()
        {
            // iDealConfig.xml
            var iDealConfigXmlPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "iDealConfig.xml";
            if (!File.Exists(iDealConfigXmlPath))
            {
                throw new FileNotFoundException("Ideal configuration file not found");
            }
            var xmlValues = XDocument.Load(iDealConfigXmlPath);
            // Matching is exact and case-sensitive, so IsActive must be the string "true". A Row
            // missing IsActive or Name throws NullReferenceException from .Value.
            var RsaKeyPairElement = (from e in xmlValues.Descendants("Row")
                                     where e.Attribute("IsActive").Value.Equals("true") && e.Attribute("Name").Value.Equals("RsaKeyPair")
                                     select e
                               ).FirstOrDefault();
            if (RsaKeyPairElement == null)
            {
                throw new ArgumentNullException("RSA Key pair value not found.");
            }

            // By the end of the method, the RsaPublicKey attribute lands in rsaPublicKey and
            // RsaPrivateKey in rsaPrivateKey, whatever the local variable names say.
            var encryptedrsaPrivateKey = RsaKeyPairElement.Attribute("RsaPublicKey").Value;
            var encryptedRsaPublicKey = RsaKeyPairElement.Attribute("RsaPrivateKey").Value;

            if (string.IsNullOrEmpty(encryptedrsaPrivateKey) || string.IsNullOrEmpty(encryptedRsaPublicKey))
            {
                throw new ArgumentNullException("RSA Key pair value not found.");
            }

            rsaPublicKey = EncryptDecrypt.Decrypt(encryptedrsaPrivateKey, passValue);
            rsaPrivateKey = EncryptDecrypt.Decrypt(encryptedRsaPublicKey, passValue);
        }

        private static void GenerateAndUpdateKeyPair()
        {
        }

        private static void UpdateRsaKeyPair()
        {
            var key = "<RSA_PRIVATE_KEY_XML>";
            var publicKey = "<RSA_PUBLIC_KEY_XML>";
            // iDealConfig.xml
            var iDealConfigXmlPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "iDealConfig.xml";
            if (!File.Exists(iDealConfigXmlPath))
            {
                throw new FileNotFoundException("Ideal configuration file not found");
            }
            var xmlDoc = XDocument.Load(iDealConfigXmlPath);
            var RsaKeyPairElement = (from e in xmlDoc.Descendants("Row")
                                     where e.Attribute("IsActive").Value.Equals("true") && e.Attribute("Name").Value.Equals("RsaKeyPair")
                                     select e
                               ).FirstOrDefault();
            // If no active RsaKeyPair row exists, nothing is written and no error is raised.
            if (RsaKeyPairElement != null)
            {
                var encryptedPrivateKey = EncryptDecrypt.Encrypt(key, passValue);
                var encryptedPublicKey = EncryptDecrypt.Encrypt(publicKey, passValue);
                RsaKeyPairElement.SetAttributeValue("RsaPrivateKey", encryptedPrivateKey);
                RsaKeyPairElement.SetAttributeValue("RsaPublicKey", encryptedPublicKey);
                xmlDoc.Save(iDealConfigXmlPath);
            }
        }

        /// <summary>
        /// Expects Base64 ciphertext made with the matching public key and PKCS#1 v1.5 padding, and
        /// reads the plaintext bytes as UTF-8. A new RSACryptoServiceProvider is built on each call
        /// and loaded from the cached private key XML, so the first call may also read the config
        /// file.
        /// </summary>
        public static string RsaDecrypt(string encryptedMessage)
        {
            // Ensure the Base64 string is properly padded
            int mod4 = encryptedMessage.Length % 4;
            // Restores '=' padding that was stripped off. For example, a 10-character input has
            // mod4 2 and gets "==" appended, making 12 characters. Input whose length is already a
            // multiple of 4 is left as is.
            if (mod4 > 0)
            {
                encryptedMessage += new string('=', 4 - mod4);
            }
            // Create an RSA instance
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();

            // Import the RSA key information from the private key
            rsaProvider.FromXmlString(ClsRSAOperations.GetPrivateKey());

            // Convert the base64 encoded string to bytes
            byte[] encryptedBytes = Convert.FromBase64String(encryptedMessage);

            // Decrypt the bytes using the private key
            byte[] decryptedBytes = rsaProvider.Decrypt(encryptedBytes, RSAEncryptionPadding.Pkcs1);

            // Convert the decrypted bytes to a string
            string decryptedMessage = Encoding.UTF8.GetString(decryptedBytes);

            return decryptedMessage;
        }
    }
}
