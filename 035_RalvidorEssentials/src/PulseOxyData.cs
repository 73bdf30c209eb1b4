/*
 * Holds pulse-oximetry state: saturation and heart-rate value bunches plus several 16-bit values
 * assembled from byte pairs. ResetShort must run before the typed getters return anything. It
 * builds both bunches with short values seeded from the defaults and clears the split values.
 */
namespace Ralvidor.Essentials
{
    public class PulseOxyData
    {
        BunchValueBase VSat_;
        BunchValueBase VCHR_;
        public HalfSplitValue HR;
        public HalfSplitValue HR_D;
        public HalfSplitValue E_HR;
        public HalfSplitValue E_HR_D;
        public HalfSplitValue TMR;
        
        /// <summary>
        /// Seed values used for both bunches in ResetShort.
        /// </summary>
        public const short SatDefault = 90;
        public const short CHRDefault = 60;

        public const short SatMin = 10;
        public const short SatMax = 100;
        public const short CHRMin = 1;
        public const short CHRMax = 500;
        
        /// <summary>
        /// The as-cast returns null before ResetShort has run, or if the bunch holds another type.
        /// </summary>
        public BunchValue<short, BunchOperations_short> GetCHRBunchValueShort()
        {
            return VCHR_ as BunchValue<short, BunchOperations_short>;
        }

        public BunchValue<short, BunchOperations_short> GetSatBunchValueShort()
        {
            return VSat_ as BunchValue<short, BunchOperations_short>;
        }

        public void ResetShort(int SatValuesCount, int CHRValuesCount, int ValuesInterval)
        {
            VSat_ = new BunchValue<short, BunchOperations_short>(SatValuesCount, ValuesInterval);
            (VSat_ as BunchValue<short, BunchOperations_short>).SetEntireValues(new short[] {SatDefault, SatDefault, SatDefault, SatDefault});

            VCHR_ = new BunchValue<short, BunchOperations_short>(CHRValuesCount, ValuesInterval);
            (VCHR_ as BunchValue<short, BunchOperations_short>).SetEntireValues(new short[] {CHRDefault, CHRDefault, CHRDefault, CHRDefault});

            // The split values are struct fields, so Reset changes them in place rather than
            // copies.
            HR.Reset();
            HR_D.Reset();
            E_HR.Reset();
            E_HR_D.Reset();
            TMR.Reset();
        }

        public int BunchValueIndex = 1;
        public int BunchEValueIndex = 2;
        public int BunchDValueIndex = 3;
        public int BunchEDValueIndex = 4;

    }
}
