/*
 * MD5 hashing of files and strings, with hashes stored as uppercase hex in a side file named after
 * the file plus ".hash". CreateHashFile hashes a file with GetFileHash, formats the result with
 * GetHashString and writes it next to the file. ReadHashFile parses that 32-character text back
 * into 16 bytes, and Compare checks two hashes byte by byte.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class HashHelper
    {
        /// <summary>
        /// "C:\d\a.bin" gives "C:\d\a.bin.hash"; a bare file name gives just that name plus
        /// ".hash".
        /// </summary>
        public static string GetHashFilePath(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            var hashFileName = Path.GetFileName(filePath) + ".hash";
            return CollectionHelper.IsNullOrEmpty(dir) ? hashFileName : Path.Combine(dir, hashFileName);
        }

        /// <summary>
        /// The file is hashed first, so a missing file throws before anything is written. The
        /// method returns the raw hash bytes, while the side file gets their hex form.
        /// </summary>
        public static byte[] CreateHashFile(string fPath)
        {
            var hash = GetFileHash(fPath);
            var hashString = GetHashString(hash);

            if (CollectionHelper.IsNullOrEmpty(GetHashFilePath(fPath)))
            {
                return null;
            }

            File.WriteAllText(GetHashFilePath(fPath), hashString);
            return hash;
        }

        public static byte[] ReadHashFile(string filePath)
        {
            string txt = File.ReadAllText(filePath);
            if (string.IsNullOrEmpty(txt))
            {
                throw new ArgumentNullException(nameof(txt));
            }

            // Requires exactly 32 characters, so a trailing newline or space makes the length 33
            // or more and fails.
            if (txt.Length != 32)
            {
                throw new ArgumentException("Hex string must be 32 characters long (representing 16 bytes).", nameof(txt));
            }

            byte[] bytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                // Reads each byte from two hex digits, in order.
                string byteString = txt.Substring(i * 2, 2);
                bytes[i] = byte.Parse(byteString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }

        public static byte[] GetFileHash(string fPath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fPath))
            {
                return md5.ComputeHash(stream);
            }
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into "?", so strings that differ only in
        /// such characters share a hash.
        /// </summary>
        public static byte[] GetStringHash(string str)
        {
            var bytes = Encoding.ASCII.GetBytes(str);

            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(bytes);
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so 0x0A gives "0A" and the text is twice as
        /// long as the input.
        /// </summary>
        public static string GetHashString(IReadOnlyCollection<byte> arrInput)
        {
            var stringBuilder = new StringBuilder(arrInput.Count);
            foreach (var item in arrInput)
            {
                stringBuilder.Append(item.ToString("X2"));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A length mismatch gives false. Otherwise i counts the leading equal bytes, and the
        /// hashes match only if i reaches the length. Two empty arrays compare equal.
        /// </summary>
        public static bool Compare(byte[] hash1, byte[] hash2)
        {
            if (hash1.Length != hash2.Length)
            {
                return false;
            }

            var same = false;
            var i = 0;
            while (i < hash1.Length)
            {
                if (hash1[i] == hash2[i])
                {
                    i++;
                }
                else
                {
                    break;
                }
            }

            if (i == hash1.Length)
            {
                same = true;
            }

            return same;
        }
    }
}
