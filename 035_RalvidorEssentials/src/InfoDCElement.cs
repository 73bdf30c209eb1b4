/*
 * Carries a DC reading packed into the info-channel word, stored bitwise inverted in 15 bits in
 * units of 1000. Decoding inverts and multiplies. GetLowPartData divides, inverts and masks, and
 * GetHighPartData always adds the DC attribute.
 */
namespace Ralvidor.Essentials
{
    /// <summary>
    /// Класс данных DC
    /// </summary>
    public class InfoDCElement : InfoChannelElement
    {
        private const int DCLimit = 0x7FFF;

        /// <summary>
        /// Возвращает признак, что состояние электрода определено
        /// </summary>
        public override bool Valid()
        {
            return ResultValue > 0;
        }

        protected void SetDefaults()
        {
            ResultValue = 0;
        }

        public InfoDCElement(int data)
        {
            SetDefaults();
            LogicalUID = (UID)(int)((data & _UIDMask) >> 16);
            // Stored inverted: raw 0x7FFE gives 1 and so 1000, while raw 0x7FFF gives 0, which
            // Valid reports as undetermined.
            uint value = (uint)(~data & DCLimit);
            ResultValue = value*1000u;
            Active = ((data & 0x40000000) > 0);
        }

        public InfoDCElement(UID uid, int ArrangeIndex)
        {
            SetDefaults();
            LogicalUID = uid;
            Active = true;
            this.ArrangeIndex = ArrangeIndex;
            ResultValue = 0;
        }

        public override uint GetHighPartData()
        {
            uint data = ((uint)LogicalUID) << 16;
            InfoChannelElementAttributes attr = InfoChannelElementAttributes.UpperData;
            attr |= InfoChannelElementAttributes.DC;
            if (Active)
                attr |= InfoChannelElementAttributes.Active;
            data |= (uint)attr;
            return data;
        }

        public override uint GetLowPartData()
        {
            // The sign is dropped, so -2000 and 2000 encode alike. The 1E-6 lets a quotient such
            // as 2.9999999 truncate to 3.
            int tmp = (int)((ResultValue > 0 ? ResultValue : - ResultValue)/1000.0 + 1E-6);
            uint data = 0;
            if (tmp > 0)
            {
                if (tmp > DCLimit) tmp = DCLimit;
                // Inverting and masking turns 1 into 0x7FFE, and the zero case yields 0x7FFF; both
                // decode back to the value that was encoded.
                data = (uint)~tmp;
            }
            else data = 0xFFFFFFFF;

            data &= _ValueMask; // наложить маску информативной части
            return data;
        }

        public override string ToExportString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(LogicalUID);
            sb.Append(":DC=");
            sb.Append(ResultValue);
            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(LogicalUID);
            sb.Append(" DC= ");
            sb.Append(ResultValue);
            return sb.ToString();
        }
    }
}
