/*
 * The nineteen channels numbered 0 to 18; QeegVariable casts them to int and uses them directly as
 * mask and score indices.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum Channels1020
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
        Pz = 18
    }
}
