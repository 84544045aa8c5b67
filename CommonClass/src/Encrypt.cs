using System;
using System.Text;

namespace CommonClass
{
    public class Encrypt
    {

        //Shared/Public Variable declared for other project reference
        public const string sKey1 = "XOR_KEY_1_PLACEHOLDER";
        public const string sKey2 = "XOR_KEY_2_PLACEHOLDER";
        public static string XorC(string sData, string sKey)
        {


            string XorC = "";
            try
            {

                //To hold the Key character position
                long lKeyPos = 0;
                long lOutPos = 0;

                //To hold the characters for Encryption & Decryption
                byte[] bytData;
                byte[] bytKey;
                byte[] bytOut;

                //Check for the string & key length
                if (sData.Length == 0 | sKey.Length == 0)
                {
                    XorC = "Invalid argument(s) used";
                    return XorC;
                }

                //Clear password when not in use

                if (sData.Substring(0, 3) == "xxx")
                {
                    sData = sData.Substring(7, sData.Length - 6);
                }
                //Convert to unicode
                bytData = System.Text.Encoding.Unicode.GetBytes(sData);
                bytOut = System.Text.Encoding.Unicode.GetBytes(sData);
                bytKey = System.Text.Encoding.Unicode.GetBytes(sKey);

                lOutPos = bytData.GetLowerBound(0);
                while (lOutPos <= bytData.GetUpperBound(0) - 1)
                {

                    {
                        bytOut[lOutPos] = (byte)(bytData[lOutPos] ^ bytKey[lKeyPos]);
                        lKeyPos = lKeyPos + 2;
                        if (lKeyPos > bytKey.GetUpperBound(0))
                        {
                            lKeyPos = 0;
                        }

                    }
                    lOutPos = lOutPos + 2;

                }
                XorC = System.Text.Encoding.Unicode.GetString(bytOut);
            }
            catch (Exception ex)
            {
            }

            return XorC;
        }


        /// <summary>
        ///  It will return ID "#End#OtherPerameter#End#" for PDF File for URL
        /// </summary>
        /// <param name="OtherPer"></param>
        /// <returns></returns>
        public string GetCertificateIdentificationString(string OtherPer)
        {
            // Set the Id as #End# + OtherPerameter + #End#
            return "#End#" + OtherPer + "#End#";
        }

    }
}
