namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Connector B only: the channels of ViewAB that are not in NordenixChannelOrder.
    /// </summary>
    public enum NordenixChannelOrderViewB
    {
        AF3 = 0,    // AF3
        AF4 = 1,    // AF4

        FC1 = 2,    // FC1 
        FC2 = 3,    // FC2 

        CP1 = 4,   // CP1 
        CP2 = 5,   // CP2

        PO3 = 6,   // PO3
        PO4 = 7,   // PO4

        FC5 = 8,   // FC5 
        FC6 = 9,   // FC6 

        CP5 = 10,   // CP5
        CP6 = 11,   // CP6 

        FT9 = 12,  // FT9
        FT10 = 13,  // FT10

        TP9 = 14,  // TP9
        TP10 = 15,  // TP10

        Fpz = 16,  // Fpz
        Oz = 17,  // Oz
    }
}
