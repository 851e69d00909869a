/*
 * Supplies string helpers: a character-code sum, Guid parsing that returns Guid.Empty instead of
 * throwing, and splitting of key=value&key=value text into a dictionary.
 */
using System;
using System.Collections.Generic;

namespace SolneZo.Core.Utilities
{
    public static class StringUtils
    {
        /// <summary>
        /// Adds each character's UTF-16 code, so "ab" gives 97 + 98 = 195; UUID's hash code uses
        /// this sum.
        /// </summary>
        public static int GetSum(this string str)
        {
            int sum = 0;

            foreach (var ch in str)
            {
                sum += ch;
            }

            return sum;
        }

        public static Guid ParseGuid(this string str)
        {
            GuidParseType parseType = GuidParseType.None;
            
            // Only lengths 32 and 36 are tried; any other length, including empty, yields
            // Guid.Empty.
            if(str.Length == 32) parseType = GuidParseType.NonEscaping;
            if(str.Length == 36) parseType = GuidParseType.Escaping;

            return ParseGuid(parseType, str);
        }

        public static Guid ParseGuid(GuidParseType parseType, string str)
        {
            if (parseType == GuidParseType.NonEscaping) return ParseNonEscapingGuid(str);
            if (parseType == GuidParseType.Escaping) return ParseEscapingGuid(str);

            return Guid.Empty;
        }

        private static Guid ParseNonEscapingGuid(string str)
        {
            // Regroups the 32 digits into the 8-4-4-4-12 hyphenated form before parsing.
            var strGuid = $"{str.Substring(0, 8)}-{str.Substring(8, 4)}-{str.Substring(12, 4)}-{str.Substring(16, 4)}-{str.Substring(20, 12)}";
            if (!Guid.TryParse(strGuid, out Guid guid)) return Guid.Empty;
            return guid;
        }
        
        private static Guid ParseEscapingGuid(string str)
        {
            if (!Guid.TryParse(str, out Guid guid)) return Guid.Empty;
            return guid;
        }

        public static Dictionary<string, string> ParseFromKvp(this string str)
        {
            var dictionary = new Dictionary<string, string>();
            var values = str.Split("&");
            if (values.Length == 0) values = new[] {str};
            foreach (var value in values)
            {
                var keyValuePair = value.Split("=");
                // "b" maps to an empty string, "a=1=2" keeps only "1", and a repeated key makes
                // Dictionary.Add throw.
                dictionary.Add(keyValuePair[0], keyValuePair.Length > 1 ? keyValuePair[1] : "");
            }

            return dictionary;
        }
    }
}
