using System.Text;
using System.Security.Cryptography;

namespace SolneZo.Core.Crypto {

    /// <summary>
    /// MD5 hashing helpers
    /// </summary>
    internal static class MD5Hasher {
        /// <summary>
        /// Hashes a string using MD5. This will always return the same result for a given input string
        /// </summary>
        /// <param name="input">The string to hash</param>
        /// <returns>MD5 hash of the input string</returns>
        internal static string Hash(string input) {
            // The hasher is disposed when the method returns.
            using var md5 = MD5.Create();
            // Under ASCII encoding, every non-ASCII character becomes '?'. Results therefore match
            // StringHash.MD5Hash, which uses UTF-8, only for ASCII input.
            var bytes = Encoding.ASCII.GetBytes(input);
            var hash = md5.ComputeHash(bytes);

            StringBuilder stringBuilder = new StringBuilder();
            for (var i = 0; i < hash.Length; i++) {
                // "X2" writes two hex digits per byte, so the 16-byte digest gives 32 characters.
                stringBuilder.Append(hash[i].ToString("X2"));
            }


            // Lowered so the output is lowercase hex, e.g. byte 0xAB becomes "ab".
            return stringBuilder.ToString().ToLower();
        }
    } // static internal class MD5Hasher

    /// <summary>
    /// This is the extension of <c>MD5Hasher</c>.  All this does to is write shorter code.
    /// You should use this to streamline your coding experience instead of <c>MD5Hasher</c>
    /// </summary>
    public static class StringHash {
        /// <summary>
        /// You could use this instead of <c>MD5Hasher</c> to hash your strings.
        /// </summary>
        /// <param name="input">String to hash.</param>
        /// <returns><c>(string)</c> Generated hash</returns>
        public static string MD5Hash(this string input) => BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty).ToLower();
    } // static class StringHash
} // namespace SolneZo.Core.Crypto
