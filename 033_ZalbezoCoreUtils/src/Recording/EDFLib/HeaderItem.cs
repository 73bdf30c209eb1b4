/*
 * Renders EDF header fields as fixed-width ASCII text. Each item takes its Name and AsciiLength
 * from an EDFField. Scalar types give one field of AsciiLength characters, and array types give
 * one such field per element, joined in order. Values are left-aligned and padded with spaces, and
 * longer values are cut, except in FixedLengthInt.
 */
using System.Globalization;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    public abstract class HeaderItem
    {
        public string Name { get; set; }
        public int AsciiLength { get; set; }

        protected HeaderItem(EDFField info)
        {
            Name = info.Name;
            AsciiLength = info.AsciiLength;
        }

        public abstract string ToAscii();
    }

    public class FixedLengthString : HeaderItem
    {
        public string Value { get; set; }

        public FixedLengthString(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            var asciiValue = "";
            // A null Value gives AsciiLength spaces; a longer Value is cut to AsciiLength
            // characters.
            asciiValue = Value == null ? asciiValue.PadRight(AsciiLength, ' ') : (Value.Length > AsciiLength ? Value.Substring(0, AsciiLength) : Value.PadRight(AsciiLength, ' '));
            return asciiValue;
        }
    }
    public class FixedLengthInt : HeaderItem
    {
        public int Value { get; set; }

        public FixedLengthInt(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            // Nothing is cut here, so a number longer than AsciiLength, such as 123456 at width 4,
            // is returned whole and widens the field.
            return Value.ToString().PadRight(AsciiLength, ' ');
        }
    }
    public class FixedLengthDouble : HeaderItem
    {
        public double Value { get; set; }

        public FixedLengthDouble(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            var cultureInvariantAscii = Value.ToString(CultureInfo.InvariantCulture);
            // The invariant culture keeps '.' as the decimal point. Cutting drops digits without
            // rounding, so 123.456789 at width 8 gives 123.4567.
            return cultureInvariantAscii.Length < AsciiLength ? cultureInvariantAscii.PadRight(AsciiLength, ' ') : cultureInvariantAscii.Substring(0,AsciiLength);
        }
    }

    public class VariableLengthString : HeaderItem
    {
        public string[] Value { get; set; }

        public VariableLengthString(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            // Each element is cut or padded to AsciiLength characters; a null Value throws.
            return Value.Aggregate("", (current, strVal) => current + (strVal.Length > AsciiLength ? strVal.Substring(0, AsciiLength) : strVal.PadRight(AsciiLength, ' ')));
        }
    }
    public class VariableLengthInt : HeaderItem
    {
        public int[] Value { get; set; }

        public VariableLengthInt(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            var result = "";
            // A null Value throws NullReferenceException, and an empty array gives an empty
            // string. Cutting keeps the leading characters, so -12345 at width 4 becomes -123.
            foreach (var intValue in Value)
            {
                var temp = intValue.ToString();
                if (temp.Length > AsciiLength) { temp = temp.Substring(0, AsciiLength); }
                result += temp.PadRight(AsciiLength, ' ');
            }
            return result;
        }
    }
    public class VariableLengthDouble : HeaderItem
    {
        public double[] Value { get; set; }

        public VariableLengthDouble(EDFField info) : base(info)
        {
        }

        public override string ToAscii()
        {
            var result = "";
            foreach (var doubleValue in Value)
            {
                // Follows the same per-element rule as VariableLengthInt, formatted with the
                // invariant culture, so 0.5 at width 4 gives 0.5 plus one space.
                var temp = doubleValue.ToString(CultureInfo.InvariantCulture);
                if (temp.Length > AsciiLength) { temp = temp.Substring(0, AsciiLength); }
                result += temp.PadRight(AsciiLength, ' ');
            }
            return result;
        }
    }
}
