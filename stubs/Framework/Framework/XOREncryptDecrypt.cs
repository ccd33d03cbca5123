// Replacement for the launcher framework's symmetric XOR encoding of stored passwords.
using System.Text;

namespace Nokia.CareSuite.Framework
{
    /// <summary>
    /// Encodes and decodes text with a symmetric XOR, so that the same call does both.
    /// </summary>
    public static class XOREncryptDecrypt
    {
        private const int Key = 129;

        /// <summary>
        /// Encodes the text; decoding it again gives the original.
        /// </summary>
        public static string Encrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            var result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                result.Append((char)(c ^ Key));
            }
            return result.ToString();
        }

        /// <summary>
        /// Decodes text made by <see cref="Encrypt"/>.
        /// </summary>
        public static string Decrypt(string text)
        {
            return Encrypt(text);
        }
    }
}
