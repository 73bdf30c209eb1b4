/*
 * Carries a battery reading packed into the shared info-channel word: a 15-bit level plus active
 * and charging flags. The int constructor decodes it, and the part getters encode it back, writing
 * the charging flag through the Referent attribute.
 */
namespace Ralvidor.Essentials
{
    /// <summary>
    /// Класс данных батареи
    /// </summary>
    public class InfoBatteryElement : InfoChannelElement
    {
        public bool Charging;

        /// <summary>
        /// Возвращает признак, что состояние батареи определено
        /// </summary>
        public override bool Valid()
        {
            // A zero level, the default, counts as undetermined.
            return ResultValue > 0;
        }

        protected void SetDefaults()
        {
            ResultValue = 0;
            Charging = false;
        }

        public InfoBatteryElement(int data)
        {
            SetDefaults();
            LogicalUID = UID.BAR;
            // The low 15 bits are the level, bit 30 is the active flag and bit 29 the charging
            // flag.
            uint value = (uint)(data & 32767);
            ResultValue = value;
            Active = (data & 0x40000000) > 0;
            Charging = (data & 0x20000000) > 0;
        }

        public InfoBatteryElement(UID uid, int ArrangeIndex)
        {
            SetDefaults();
            // Both constructors set LogicalUID to BAR.
            LogicalUID = UID.BAR;
            Active = true;
            Charging = false;
            this.ArrangeIndex = ArrangeIndex;
        }

        public override uint GetHighPartData()
        {
            uint data = ((uint)LogicalUID) << 16;
            InfoChannelElementAttributes attr = InfoChannelElementAttributes.UpperData;
            if (Active)
                attr |= InfoChannelElementAttributes.Active;
            if (Charging)
                attr |= InfoChannelElementAttributes.Referent;
            data |= (uint)attr;
            return data;
        }

        public override uint GetLowPartData()
        {
            int tmp = (int)ResultValue;
            // Clamped to 0..100 before masking, so 130 encodes as 100 and -5 as 0.
            if (tmp < 0) tmp = 0;
            if (tmp > 100) tmp = 100;
            uint data = (uint)tmp;

            data &= _ValueMask; // наложить маску информативной части
            return data;
        }

        public override string ToExportString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("BAT=");
            sb.Append(ResultValue);
            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(LogicalUID);
            sb.Append(" BAT= ");
            sb.Append(ResultValue);
            sb.Append(" Active= ");
            sb.Append(Active);
            sb.Append(" Charging= ");
            sb.Append(Charging);
            return sb.ToString();
        }
    }
}
