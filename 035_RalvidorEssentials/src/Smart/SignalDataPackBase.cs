/*
 * Holds the layout that the signal decoders share: counts set through SetParameters, byte
 * positions in the raw packet, and the ServiceData and Signal arrays that SetData fills for
 * PacketSignals to read. The base SetData does nothing.
 */
namespace Ralvidor.Essentials.Smart
{
    public class SignalDataPackBase
    {
        protected int ChipCount;
        protected int ServiceChannelCount;
        protected int SignalChannelCount;
        protected int BPS;
        protected int Density;
        protected int TotalSignalChannelCount;

        public int PacketDataSize { get; protected set; }

        protected int SubTypePosition = 2;
        protected int ServiceDataPosition = 0;
        protected int SignalDataPosition = 5;
        
        internal int[] ServiceData;
        internal int[] Signal;
     
        public SignalDataPackBase() : base()
        {
            // With all counts at zero, the decoders' SetData returns early and the arrays stay
            // null, so a subclass must call SetParameters with real counts in its constructor.
            this.SetParameters(0, 0, 0, 0, 0);
        }

        public void SetParameters(int DeviceCount, int ServiceChannelCount, int SignalChannelCount, int BytesPerSampleCount, int Density)
        {
            ChipCount = DeviceCount;
            this.ServiceChannelCount = ServiceChannelCount;
            this.SignalChannelCount = SignalChannelCount;
            BPS = BytesPerSampleCount;
            this.Density = Density;
            // For example, 3 chips of 8 channels give 24 signals. SetData sizes Signal from this
            // value, so SetParameters must run first.
            TotalSignalChannelCount = ChipCount * SignalChannelCount;
        }

        public virtual void SetData(byte[] contents_)
        {
        }
    }
}
