/*
 * String and time helpers for device data. One helper adds milliseconds to the current culture's
 * long time pattern. Fixed-length byte fields are decoded by blanking unprintable bytes and
 * everything after the first zero, converting from code page 1251 and trimming. Encoding writes
 * text into a zero-padded field of fixed length, and a zero-separated buffer can be split into
 * strings.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{    
    public static class DateTimeExtentions
    {
        public static string ToDetailedTimeString(this DateTime time, bool AddDate = false)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            if (AddDate)
            {
                sb.Append(time.ToShortDateString());
                sb.Append(" ");
            }            
            string ltp = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            string decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "fff";
            // Appends the separator and fff after the seconds field, so "HH:mm:ss" becomes
            // "HH:mm:ss.fff" with a dot separator. ":ss" is tried before ":s", so the longer field
            // is never split, and patterns without seconds stay unchanged.
            ltp = Regex.Replace(ltp, "(:ss|:s)", "$1" + decimalSeparator);
            sb.Append(time.ToString(ltp));
            return sb.ToString();
        }
    }

    public static class StringOperations
    {
        /// <summary>
        /// Letters, digits, punctuation and symbols pass; anything else becomes a space.
        /// </summary>
        static char ValidateChar(char c)
        {
            if (Char.IsLetterOrDigit(c)) return c;
            if (Char.IsPunctuation(c)) return c;
            if (Char.IsSymbol(c)) return c;
            return ' ';
        }

        public unsafe static string DecodeString(byte* buf, int Length)
        {
            return DecodeString(buf, 0, Length);
        }

        public unsafe static string DecodeString(byte* buf, int StartIndex, int Length)
        {
            byte[] v = new byte[Length];
            if (StartIndex < 0) StartIndex = 0;
            if (Length <= 0) return null;
            bool end = false;
            for (int i = 0; i < Length; i++)
            {
                // Each byte is classified as the char with the same code, before the code page
                // conversion.
                byte cv = buf[StartIndex + i];
                // Once a zero byte is seen, every later byte becomes a space, which the final Trim
                // removes.
                if (cv == 0) end = true;
                if (!end)
                    v[i] = (byte)ValidateChar((Char)cv);
                else
                    v[i] = (byte)' ';
            }
            return DecodeString(v);
        }

        public static string DecodeString(byte[] buf)
        {
            System.Text.Encoding defEncoding = Encoding.Default;
            byte[] newTextBuffer = Encoding.Convert(Encoding.GetEncoding(1251), defEncoding, buf);
            string eString = defEncoding.GetString(newTextBuffer);
            return eString.Trim();
        }

        /// <summary>
        /// Always writes exactly Length bytes: "AB" with Length 4 gives A, B, 0, 0. Longer text is
        /// cut to Length, and null or empty text gives all zeros.
        /// </summary>
        public unsafe static void EncodeString(byte* Start, string Text, int Length, Encoding encoding = null)
        {
            byte[] b = null;
            if (!String.IsNullOrEmpty(Text))
                b = (encoding ?? Encoding.Default).GetBytes(Text);
            else
                b = new byte[Length];
            int index = 0;
            for (; index < Math.Min(b.Length, Length); index++) Start[index] = b[index];
            for (int i = index; i < Length; i++) Start[i] = 0;
        }

        /// <summary>
        /// Each zero byte ends a string, and the tail after the last zero is added too. So "a\0b\0"
        /// gives "a", "b", "", and an empty buffer gives one empty string. Characters past 255 in
        /// one string are dropped.
        /// </summary>
        public static List<string> BytesToStrings(byte[] buffer)
        {
            if (buffer == null) return null;
            List<string> list = new List<string>();
            char[] buf = new char[255];
            Action<int, int> update = (index, length) =>
            {
                string val = "";
                if (length > 0) val = new String(buf, 0, length);
                list.Add(val);
            };
            int charIndex = 0;
            int strCount = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                if (buffer[i] == 0)
                {
                    update(strCount, charIndex);
                    strCount++;
                    charIndex = 0;
                }
                else
                {
                    if (charIndex < 255)
                        buf[charIndex++] = (char)buffer[i];
                }
            }
            update(strCount, charIndex);
            return list;
        }

    }

}
