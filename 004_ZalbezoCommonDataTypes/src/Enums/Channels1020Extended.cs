namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// This enum has order to signify the EEG channel order given by the
    /// fields Faults
    /// DO NOT REORDER as this could lead to headmaps be opened with channels being mislabeled
    /// </summary>
    public enum Channels1020Extended
    {
        Fp1 = 0,
        Fp2 = 1,
        F7 = 2,
        F8 = 3,
        F3 = 4,
        F4 = 5,
        T3 = 6,
        T4 = 7,
        C3 = 8,
        C4 = 9,
        T5 = 10,
        T6 = 11,
        P3 = 12,
        P4 = 13,
        O1 = 14,
        O2 = 15,
        Fz = 16,
        Cz = 17,
        Pz = 18,
        Fpz = 19,
        AF3 = 20
    };
}
