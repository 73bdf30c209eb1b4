/*
 * Reads the fixed ASCII header of an EDF file from the start of the stream. It keeps the fields
 * that EDFHeader holds and skips the rest by reading past them. Field widths come from each
 * EDFHeader field's AsciiLength. Each per-signal field is read as ns consecutive entries, one per
 * signal. Numbers are parsed with the invariant culture, so a decimal point parses the same on
 * every machine.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    /// <summary>
    /// Reads the ASCII header of an EDF file and, as a BinaryReader, its 16-bit data records.
    /// </summary>
    public class EDFReader : BinaryReader
    {
        public EDFReader(Stream stream) : base(stream, Encoding.ASCII)
        {
        }

        /// <summary>
        /// Trim drops the space padding that fills each fixed-width field.
        /// </summary>
        private string ReadAscii(int length) => Encoding.ASCII.GetString(ReadBytes(length)).Trim();

        /// <summary>
        /// Reads count fields of the same width back to back, because EDF stores one field for all
        /// signals before the next field begins.
        /// </summary>
        private string[] ReadAscii(int length, int count) => Enumerable.Range(0, count).Select(_ => ReadAscii(length)).ToArray();

        public EDFHeader ReadHeader()
        {
            var header = new EDFHeader();
            SeekWrtOrigin(0);
            // The 8+80+80 = 168 bytes are read and discarded.
            ReadAscii(8 + 80 + 80); // version, patient, recording
            header.StartDate.Value = ReadAscii(header.StartDate.AsciiLength);
            header.StartTime.Value = ReadAscii(header.StartTime.AsciiLength);
            header.NumberOfBytesInHeader.Value = int.Parse(ReadAscii(header.NumberOfBytesInHeader.AsciiLength), CultureInfo.InvariantCulture);
            ReadAscii(44); // reserved
            header.NumberOfDataRecords.Value = int.Parse(ReadAscii(header.NumberOfDataRecords.AsciiLength), CultureInfo.InvariantCulture);
            header.DurationOfDataRecord.Value = double.Parse(ReadAscii(header.DurationOfDataRecord.AsciiLength), CultureInfo.InvariantCulture);
            // ns sets how many entries each following per-signal read takes; a non-numeric field
            // makes int.Parse throw FormatException.
            int ns = int.Parse(ReadAscii(header.NumberOfSignals.AsciiLength), CultureInfo.InvariantCulture);
            header.NumberOfSignals.Value = ns;
            header.Labels.Value = ReadAscii(header.Labels.AsciiLength, ns);
            // transducer, physical dimension, physical and digital minimum and maximum, prefiltering
            ReadAscii(80 + 8 + 8 + 8 + 8 + 8 + 80, ns);
            // Holds each signal's sample count per data record, one int per signal.
            header.NumberOfSamplesInDataRecord.Value = ReadAscii(header.NumberOfSamplesInDataRecord.AsciiLength, ns)
                .Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return header;
        }

        /// <summary>
        /// The offset counts from the start of the file, whatever the current position is.
        /// </summary>
        public void SeekWrtOrigin(long offset)
        {
            BaseStream.Seek(offset, SeekOrigin.Begin);
        }
    }
}
