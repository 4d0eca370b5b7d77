/*
 * Provides string helpers: clipping text from either end, taking the text between two markers,
 * splitting on a whole string, and RSA encryption with a key held in a named key container.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obsalin
{
    public static class StringExtensions
    {
        /// <summary>
        /// A string no longer than length comes back unchanged; for example, "hello".Right(3) gives
        /// "llo".
        /// </summary>
        public static string Right(this string s, int length) => s.Length > length ? s.Substring(s.Length - length) : s;

        public static string Left(this string s, int length) => s.Length > length ? s.Substring(0, length) : s;

        public static string GetBetween(this string s, string start, string end)
        {
            int i = s.IndexOf(start, StringComparison.Ordinal);
            // The search for end starts after start, so "a]b[c]".GetBetween("[", "]") gives "c". A
            // missing marker yields "".
            int j = i < 0 ? -1 : s.IndexOf(end, i + start.Length, StringComparison.Ordinal);
            return j < 0 ? "" : s.Substring(i + start.Length, j - i - start.Length);
        }

        public static string[] Split(this string s, string separator, StringSplitOptions options) => s.Split(new[] { separator }, options);

        public static string EncryptRSA(this string s, string key) => Convert.ToBase64String(Rsa(key).Encrypt(Encoding.UTF8.GetBytes(s), true));

        public static string DecryptRSA(this string s, string key) => Encoding.UTF8.GetString(Rsa(key).Decrypt(Convert.FromBase64String(s), true));

        /// <summary>
        /// An empty key falls back to a fixed container name. Both calls pass true for OAEP
        /// padding, so decryption needs the same container.
        /// </summary>
        static RSACryptoServiceProvider Rsa(string key) =>
            new RSACryptoServiceProvider(new CspParameters { KeyContainerName = key == "" ? "Obsalin" : key });
    }
}
