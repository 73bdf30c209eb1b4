/*
 * Checks whether a path string holds characters outside printable ASCII and supplies warning
 * messages for that case.
 */
using System.Linq;

namespace Zalbezo.CoreUtils.Validators
{

    public class PathValidator
    {
        public static string ContainsNonAsciiCharactersMessageMultiPath =>
            "The Path(s) contain(s) one or more region specific characters. " +
            "Please only use standard ASCII characters (a-Z, A-Z, _-…) in the path string. " +
            "Otherwise, Matlab runtime might fail.";
        
        public static string ContainsNonAsciiCharactersMessageSinglePath =>
            "The Path contains one or more region specific characters. " +
            "Please only use standard ASCII characters (a-Z, A-Z, -,_,...) in the path string. " +
            "Otherwise, Matlab runtime might fail.";
        
        public static bool ContainsNonAsciiCharacters(string input)
        {
            // True if any character is below space (0x20) or above tilde (0x7E), so tabs and
            // newlines count too; null input throws.
            return input.Any(c => c > '~' || c < ' ') ;
        }
        
        public static int[] GetNonAsciiCharacters(string input)
        {
            // Holds the UTF-16 code of every character of input, in order, one entry per
            // character.
            int[] nonAsciiCharacters = new int[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                nonAsciiCharacters[i] = input[i];
            }

            return nonAsciiCharacters;
        }
    }
}
