namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Channel order used by Nordenix devices; it differs from Channels1020, where F7 is 2 rather
    /// than 10.
    /// </summary>
    public enum NordenixChannelOrder
    {
        Fp1 = 0,
        Fp2 = 1,
        F3 = 2,
        F4 = 3,

        C3 = 4,
        C4 = 5,
        P3 = 6,
        P4 = 7,

        O1 = 8,
        O2 = 9,
        F7 = 10,
        F8 = 11,

        T3 = 12,
        T4 = 13,
        T5 = 14,
        T6 = 15,

        Fz = 16,
        Cz = 17,
        Pz = 18,
    }
}
