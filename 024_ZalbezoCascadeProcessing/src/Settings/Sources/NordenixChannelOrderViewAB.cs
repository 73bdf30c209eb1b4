namespace Zalbezo.CascadeProcessing.Settings.Sources
{
    /// <summary>
    /// Index order of 37 channels, 0 to 36, with every value used once.
    /// </summary>
    public enum NordenixChannelOrderViewAB
    {
        Fp1 = 0,
        Fp2 = 1,
        AF3 = 2,
        AF4 = 3,
        F3 = 4,
        F4 = 5,
        FC1 = 6,
        FC2 = 7,
        C3 = 8,
        C4 = 9,
        CP1 = 10,
        CP2 = 11,
        P3 = 12,
        P4 = 13,
        PO3 = 14,
        PO4 = 15,
        O1 = 16,
        O2 = 17,
        F7 = 18,
        F8 = 19,
        FC5 = 20,
        FC6 = 21,
        T3 = 22,
        T4 = 23,
        CP5 = 24,
        CP6 = 25,
        T5 = 26,
        T6 = 27,
        FT9 = 28,
        FT10 = 29,
        TP9 = 30,
        TP10 = 31,
        Fpz = 32,
        Fz = 33,
        Cz = 34,
        Pz = 35,
        Oz = 36
    }

    /// <summary>
    /// All 18 names here also appear in NordenixChannelOrderViewAB, but at other indices (AF3 is 0
    /// here, 2 there). Convert between the two by name, not by casting the number.
    /// </summary>
    public enum NordenixChannelOrderViewB
    {
        AF3 = 0,
        AF4 = 1,
        FC1 = 2,
        FC2 = 3,
        CP1 = 4,
        CP2 = 5,
        PO3 = 6,
        PO4 = 7,
        FC5 = 8,
        FC6 = 9,
        CP5 = 10,
        CP6 = 11,
        FT9 = 12,
        FT10 = 13,
        TP9 = 14,
        TP10 = 15,
        Fpz = 16,
        Oz = 17,
    }
}
