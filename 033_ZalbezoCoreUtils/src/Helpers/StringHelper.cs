/*
 * String extension helpers that cut text at a dash, take text after a single quote, match word
 * lists against each other, sanitize identifiers, write strings into byte buffers and read them
 * back, and build initials. The list-matching methods share one pattern: for each item of the
 * second list they scan the first list until an item matches, record where it matched in indexMap,
 * and return false as soon as any item finds no match. Flatten and UnFlattenString work as a pair:
 * the first writes a four-byte length followed by ASCII bytes, and the second reads that layout
 * back from the same offset.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Returns the trimmed text before the first dash, so "abc - x" gives "abc". Null or empty
        /// input is returned as is, and input with no dash is returned untrimmed.
        /// </summary>
        public static string RemovePostfixAfterDash(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            int dashIndex = input.IndexOf('-');
            if (dashIndex < 0)
                return input;

            return input.Substring(0, dashIndex).Trim();
        }

        /// <summary>
        /// Classic dynamic-programming edit distance: matrix[i, j] holds the cost of turning the
        /// first i characters of source into the first j characters of target. A null string counts
        /// as empty.
        /// </summary>
        private static int LevenshteinDistance(string source, string target)
        {
            if (source == null)
                return target?.Length ?? 0;

            if (target == null)
                return source.Length;

            // One extra row and column hold the cost of building from or reducing to the empty
            // string.
            var matrix = new int[source.Length + 1, target.Length + 1];

            // Initialize matrix
            for (var i = 0; i <= source.Length; i++)
                matrix[i, 0] = i;

            for (var j = 0; j <= target.Length; j++)
                matrix[0, j] = j;

            // Calculate distances
            for (var i = 1; i <= source.Length; i++)
            {
                for (var j = 1; j <= target.Length; j++)
                {
                    var cost = source[i - 1] == target[j - 1] ? 0 : 1;
                    // Takes the cheapest of deletion, insertion and substitution. Substitution is
                    // free when the characters are equal, so "cat" against "cut" ends at 1.
                    matrix[i, j] = Math.Min(Math.Min(matrix[i - 1, j] + 1, matrix[i, j - 1] + 1), matrix[i - 1, j - 1] + cost);
                }
            }

            return matrix[source.Length, target.Length];
        }

        /// <summary>
        /// Captures everything after the first single quote up to the next quote or the end of the
        /// string, so "say 'hi' now" gives "hi". The closing quote is not required, so "it's" gives
        /// "s". Returns "" when there is no quote.
        /// </summary>
        public static string GetSingleQuotesText(this string str)
        {
            const string regExPattern = @"'([^']*)";
            var match = Regex.Match(str, regExPattern);
            return !match.Success ? "" : match.Groups[1].Value;
        }

        /// <summary>
        /// The receiver is the text searched and the argument is the pattern. Case-insensitive
        /// matching is the default.
        /// </summary>
        public static Match RegexMatch(this string input, string pattern, RegexOptions regexOptions = RegexOptions.IgnoreCase)
        {
            return Regex.Match(input, pattern, regexOptions);
        }

        /// <summary>
        /// When exact is false, each list2 item is a regex pattern tried against each lowercased
        /// list1 item, and indexMap[i] gets the first matching list1 index. On failure indexMap is
        /// left partly filled, with zeros after the failing item. An empty list2 returns true.
        /// </summary>
        public static bool Contains(this List<string> list1, List<string> list2, out int[] indexMap, bool exact = false)
        {
            var list2Count = list2.Count;
            indexMap = new int[list2Count];

            for (var i = 0; i < list2.Count; i++)
            {
                bool isMatch = false;

                for (int j = 0; j < list1.Count; j++)
                {
                    // Lowercasing keeps regex metacharacters in list2 active, and a match anywhere
                    // counts, so "art" matches "start".
                    if (exact ? list1[j].Equals(list2[i]) :
                        RegexMatch(list1[j].ToLower(), list2[i].ToLower()).Success)
                    {
                        isMatch = true;
                        indexMap[i] = j;
                        break;
                    }

                }

                if (!isMatch)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Every synonym in every non-null array must match some list1 item, not just one synonym
        /// per array. indexMap records (array index, synonym index) for each matched synonym rather
        /// than list1 positions.
        /// </summary>
        public static bool Contains(this List<string> list1, List<string[]> list2, out List<Tuple<int, int>> indexMap, bool exact = false)
        {
            indexMap = new List<Tuple<int, int>>();
            for (var typeI = 0; typeI < list2.Count; typeI++)
            {
                var arrayOfSynonyms = list2[typeI];
                if (arrayOfSynonyms == null)
                    continue;
                for (var words2I = 0; words2I < arrayOfSynonyms.Length; words2I++)
                {
                    bool isMatch = false;

                    for (var words1I = 0; words1I < list1.Count; words1I++)
                    {
                        if (exact ? list1[words1I].Equals(arrayOfSynonyms[words2I]) :
                            RegexMatch(list1[words1I].ToLower(), arrayOfSynonyms[words2I].ToLower()).Success)
                        {
                            isMatch = true;
                            indexMap.Add(new Tuple<int, int>(typeI, words2I));
                            break;
                        }

                    }

                    if (!isMatch)
                        return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Here one synonym is enough: for each list2 word, the arrays are searched in order, with
        /// the word as the pattern and each synonym as the text searched. The first hit adds its
        /// (array index, synonym index).
        /// </summary>
        public static bool Contains(this List<string[]> list1, List<string> list2, out List<Tuple<int, int>> indexMap, bool exact = false)
        {
            indexMap = new List<Tuple<int, int>>();
            for (var actionI = 0; actionI < list2.Count; actionI++)
            {
                bool isMatch = false;

                for (var actionTypeI = 0; actionTypeI < list1.Count; actionTypeI++)
                {
                    var arrayOfSynonyms = list1[actionTypeI];
                    if (arrayOfSynonyms == null)
                        continue;

                    for (var synonymI = 0; synonymI < arrayOfSynonyms.Length; synonymI++)
                    {
                        if (exact ? list1[actionTypeI][synonymI].Equals(list2[actionI]) :
                            RegexMatch(list1[actionTypeI][synonymI].ToLower(), list2[actionI].ToLower()).Success)
                        {
                            isMatch = true;
                            indexMap.Add(new Tuple<int, int>(actionTypeI, synonymI));
                            break;
                        }
                    }

                    // Leaving the outer loop after a hit keeps indexMap at exactly one tuple per
                    // list2 word.
                    if (isMatch)
                        break;
                }

                if (!isMatch)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// When exact is false, a list1 item matches when it begins with the list2 item, ignoring
        /// case, so "Hello" matches "he". Unlike Contains, no regex is involved.
        /// </summary>
        public static bool StartsWith(this List<string> list1, List<string> list2, out int[] indexMap, bool exact = false)
        {
            var list2Count = list2.Count;
            indexMap = new int[list2Count];

            for (var i = 0; i < list2.Count; i++)
            {
                bool isMatch = false;

                for (var j = 0; j < list1.Count; j++)
                {
                    var item1 = list1[j];
                    var item2 = list2[i];

                    if (exact)
                    {
                            if (item1.Equals(item2))
                            {
                                isMatch = true;
                                indexMap[i] = j;
                                break;
                            }
                            continue;
                    }
                    
                    // Items shorter than the prefix are skipped, so the Substring below cannot run
                    // past the end.
                    if (item1.Length < item2.Length)
                        continue;

                    
                    if (item1.Substring(0, item2.Length).Equals(item2, StringComparison.OrdinalIgnoreCase))
                    {
                        isMatch = true;
                        indexMap[i] = j;
                        break;
                    }

                }

                if (!isMatch)
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// When exact is false, each list1 item is split into tokens and a whole token must equal
        /// the list2 item, ignoring case. For example "open-door now" matches "door" but not "doo".
        /// When exact is true, the whole element is compared ordinally and the tokens go unused.
        /// </summary>
        public static bool Find(this List<string> list1, List<string> list2, out int[] indexMap, bool exact = false)
        {
            indexMap = new int[list2.Count];
            // Splits on runs of commas, question marks, exclamation marks, dashes, whitespace and
            // underscores. The regex is built once per call.
            var delimRegex = new Regex("[,\\?\\!\\-\\s_]+");
            
            for (var i = 0; i < list2.Count; i++)
            {
                var isMatch = false;
                var element2 = list2[i];

                for (var j = 0; j < list1.Count; j++)
                {
                    var element1 = list1[j];
                    
                    var parts = delimRegex.Split(element1).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                    
                    var hasMatch =
                        exact
                            ? element1.Equals(element2, StringComparison.Ordinal)
                            : parts.Any(t => t.Equals(element2, StringComparison.OrdinalIgnoreCase));
                    
                    if (hasMatch)
                    {
                        isMatch = true;
                        indexMap[i] = j;
                        break;
                    }
                }

                if (!isMatch)
                    return false;
            }
            return true;
        }
       
        /// <summary>
        /// Keeps only letters and digits, stopping once maxLength is reached, so "a-b c!" gives
        /// "abc". When nothing survives, defaultValue is used instead.
        /// </summary>
        public static string Sanitize(string input, string defaultValue = "default", int maxLength = 16)
        {
            if (string.IsNullOrEmpty(input))
                return defaultValue.Substring(0, Math.Min(maxLength, defaultValue.Length));

            var sb = new StringBuilder(input.Length);
            foreach (var c in input)
            {
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                    if (sb.Length == maxLength) break;
                }
            }

            var result = sb.ToString();
            if (string.IsNullOrEmpty(result))
                result = defaultValue;

            // The final cut matters when defaultValue is longer than maxLength.
            return result.Substring(0, Math.Min(maxLength, result.Length));
        }


        /// <summary>
        /// Writes the character count as four bytes in BitConverter's platform byte order, then the
        /// ASCII bytes. It returns the index just past the data so calls can be chained. For
        /// example "abc" at index 10 fills 10 through 16 and returns 17.
        /// </summary>
        public static int Flatten(this string str, byte[] buffer, int startingIndex)
        {
            var nStringLength = str.Length;
            if (buffer.Length < startingIndex + sizeof(int) + str.Length)
                throw new DataException("string won't fit this buffer.");


            var bytesInt = BitConverter.GetBytes(nStringLength);
            for (var i = 0; i < sizeof(int); i++)
                buffer[startingIndex + i] = bytesInt[i];

            var bytesStr = System.Text.Encoding.ASCII.GetBytes(str);
            for (var i = 0; i < bytesStr.Length; i++)
                buffer[startingIndex + sizeof(int) + i] = bytesStr[i];

            return startingIndex + sizeof(int) + bytesStr.Length;
        }

        /// <summary>
        /// Reads the layout Flatten writes and throws DataException when the stored length runs
        /// past the buffer. It does not return the next offset, so callers step by 4 plus the
        /// length.
        /// </summary>
        public static string UnFlattenString(this byte[] buffer, int startingIndex)
        {
            // read length.
            var nStringLength = BitConverter.ToInt32(buffer, startingIndex);
            if (buffer.Length < startingIndex + sizeof(int) + nStringLength)
                throw new DataException("string won't fit this buffer or invalid string length.");

            var stringBytes = new byte[nStringLength];
            for (var i = 0; i < nStringLength; i++)
                stringBytes[i] = buffer[startingIndex + sizeof(int) + i];
            return System.Text.Encoding.ASCII.GetString(stringBytes);
        }

        /// <summary>
        /// Joins the first two characters, uppercased, of the first two space-separated words, so
        /// "alpha beta" gives "ALBE". Any further words are ignored, and a single word gives only
        /// its own part.
        /// </summary>
        public static string GetInitials(this string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
                return string.Empty;

            var names = fullName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var firstName = names.Length >= 1 ? GetFirstTwoUpper(names[0]) : string.Empty;
            var lastName = names.Length > 1 ? GetFirstTwoUpper(names[1]) : string.Empty;

            return firstName + lastName;
        }

        /// <summary>
        /// Words shorter than two characters are used whole.
        /// </summary>
        private static string GetFirstTwoUpper(string word)
        {
            var length = Math.Min(2, word.Length);
            return word.Substring(0, length).ToUpper();
        }
    }
}
