/*
 * Returns the MD5 digest of a byte array as Base64, so the 16 hash bytes become 24 characters.
 */
using System;
using System.Security.Cryptography;

namespace SolneZo.Core
{
    public static class FileHash
    {
        public static string CreateHash(byte[] fileBytes)
        {
            using MD5 service = MD5.Create();
            byte[] hashedBytes = service.ComputeHash(fileBytes);
            return Convert.ToBase64String(hashedBytes);
        }
    }
}
