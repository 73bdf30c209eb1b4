namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Connector A and B combined view: 37 channels, 0 to 36.
    /// </summary>
    public enum NordenixChannelOrderViewAB
    {
        Fp1 = 0,    // Fp1
        Fp2 = 1,    // Fp2
        AF3 = 2,    // AF3
        AF4 = 3,    // AF4

        F3 = 4,     // F3
        F4 = 5,     // F4
        FC1 = 6,    // FC1 
        FC2 = 7,    // FC2 

        C3 = 8,     // C3
        C4 = 9,     // C4
        CP1 = 10,   // CP1 
        CP2 = 11,   // CP2

        P3 = 12,    // P3
        P4 = 13,    // P4
        PO3 = 14,   // PO3
        PO4 = 15,   // PO4

        O1 = 16,    // O1
        O2 = 17,    // O2
        F7 = 18,    // F7
        F8 = 19,    // F8

        FC5 = 20,   // FC5 
        FC6 = 21,   // FC6 
        T3 = 22,    // T3
        T4 = 23,    // T4

        CP5 = 24,   // CP5
        CP6 = 25,   // CP6 
        T5 = 26,    // T5
        T6 = 27,    // T6

        FT9 = 28,   // FT9
        FT10 = 29,  // FT10

        TP9 = 30,   // TP9
        TP10 = 31,  // TP10

        Fpz = 32,  // Fpz
        Fz = 33,   // Fz
        Cz = 34,   // Cz
        Pz = 35,   // Pz

        Oz = 36,  // Oz
    }
}
