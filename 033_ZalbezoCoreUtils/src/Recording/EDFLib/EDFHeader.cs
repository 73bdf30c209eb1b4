namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    /// <summary>
    /// The fields of an EDF header that the reader keeps, with their fixed ASCII widths.
    /// The Variable* fields hold one value a signal.
    /// </summary>
    public class EDFHeader
    {
        public FixedLengthString StartDate { get; } = new FixedLengthString(new EDFField("StartDate", 8));
        public FixedLengthString StartTime { get; } = new FixedLengthString(new EDFField("StartTime", 8));
        public FixedLengthInt NumberOfBytesInHeader { get; } = new FixedLengthInt(new EDFField("NumberOfBytesInHeader", 8));
        public FixedLengthInt NumberOfDataRecords { get; } = new FixedLengthInt(new EDFField("NumberOfDataRecords", 8));
        public FixedLengthDouble DurationOfDataRecord { get; } = new FixedLengthDouble(new EDFField("DurationOfDataRecord", 8));
        public FixedLengthInt NumberOfSignals { get; } = new FixedLengthInt(new EDFField("NumberOfSignals", 4));
        public VariableLengthString Labels { get; } = new VariableLengthString(new EDFField("Labels", 16));
        public VariableLengthInt NumberOfSamplesInDataRecord { get; } = new VariableLengthInt(new EDFField("NumberOfSamplesInDataRecord", 8));
    }
}
