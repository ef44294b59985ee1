/*
 * Builds eight-character trial codes from lowercase letters and digits, drawing every character
 * from a cryptographic random generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace RalnoNex
{
    public static class KeyGenerator
    {
        private const uint STRING_LENGTH = 8;
        private const string CHARS = "abcdefghijklmnopqrstuvxwyz0123456789";

        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        public static string GenerateKey()
        {
            return RandomString(STRING_LENGTH);
        }

        private static string RandomString(uint length)
        {
            var stringBuilder = new char[length];
            var buffer = new byte[4];
            for (var i = 0; i < length; i++)
            {
                random.GetBytes(buffer);
                // Four random bytes form a uint that is reduced modulo the 36 characters; for
                // example, 1000 % 36 = 28 selects CHARS[28], which is '2'.
                stringBuilder[i] = CHARS[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)CHARS.Length)];
            }
            return new string(stringBuilder);
        }

    }
}
