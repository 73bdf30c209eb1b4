/*
 * Pairs a field name with a length in ASCII characters; both are plain settable properties, and
 * nothing here checks them.
 */
namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    public class EDFField
    {
        public string Name { get; set; }

        public int AsciiLength { get; set; }

        public EDFField()
        {        
        }

        public EDFField(string name, int asciiLength)
        {
            Name = name;
            AsciiLength = asciiLength;
        }
    }
}
