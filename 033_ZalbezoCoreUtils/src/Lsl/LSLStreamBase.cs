namespace Zalbezo.CoreUtils.Lsl
{
    /// <summary>
    /// Shared base for parsed or generated streams; StreamId matches stream chunks to their header
    /// in an XDF file.
    /// </summary>
    public class LSLStreamBase<TInfo> where TInfo : LSLStreamInfoBase
    {
        //used for parsing xdf file
        public int StreamId { get; set; }

        //stream info (in xml format)
        public TInfo StreamInfo { get; set; }

        public LSLStreamBase() { }
    }
}
