/*
 * Builds random passwords of four lowercase letters followed by a four-digit number, such as
 * "kqtz4821", drawing every character and digit from the cryptographic RandomNumberGenerator.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonClass
{
    public class RandomPassword
    {
        private string RandomString(int size, bool lowerCase)
        {
            var stringBuilder = new StringBuilder();
            for (var i = 0; i < size; i = i + 1)
            {
                // 65 plus a value from 0 to 25 gives the uppercase letters 'A' to 'Z'.
                var value = Convert.ToChar(65 + RandomNumberGenerator.GetInt32(26));
                stringBuilder.Append(value);
            }
            if (lowerCase)
            {
                return stringBuilder.ToString().ToLower();
            }
            return stringBuilder.ToString();
        }

        public string GetPassword()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(RandomString(4, true));
            stringBuilder.Append(RandomNumber(1000, 9999));
            return stringBuilder.ToString();
        }

        private int RandomNumber(int min, int max)
        {
            // The upper bound is exclusive, so RandomNumber(1000, 9999) yields 1000 to 9998.
            return RandomNumberGenerator.GetInt32(min, max);
        }
    }
}
