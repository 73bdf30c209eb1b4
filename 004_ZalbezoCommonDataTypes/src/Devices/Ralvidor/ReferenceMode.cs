/*
 * Uint codes split into two halves: CustomElectrodeUID_Mask selects the low 16 bits for an
 * electrode id, and ProcessingModeMask selects the high 16 bits for the mode.
 */
namespace Zalbezo.Common.DataTypes.Devices.Ralvidor
{
    public enum ReferenceMode : uint
    {
        Joined = 0x00000000,
        CustomElectrodeUID_Mask = 0x0000ffff,
        RefElectrode = 0x00100000,
        A1Electrode = 0x00110000,
        A2Electrode = 0x00120000,
        LinkedElectrodes = 0x00150000,
        LinkedElectrodesEx = 0x00160000,
        LinkedCH2CH4 = 0x00170000,
        RefAuxElectrode = 0x00200000,
        CustomElectrode = 0x01000000,
        /// <summary>
        /// CustomElectrode | 0x0089 gives 0x01000089; masking with ProcessingModeMask returns
        /// 0x01000000 and masking with CustomElectrodeUID_Mask returns 0x0089.
        /// </summary>
        CustomElectrode_Cz = CustomElectrode | 0x0089,
        CustomElectrode_BIO1 = CustomElectrode | 0x01f5,
        CustomElectrode_BIO2 = CustomElectrode | 0x01f6,
        CustomElectrode_BIO3 = CustomElectrode | 0x01f7,
        CustomElectrode_BIO4 = CustomElectrode | 0x01f8,
        CustomElectrode_BIO5 = CustomElectrode | 0x01f9,
        CustomElectrode_BIO1N = CustomElectrode | 0x028b,
        CustomElectrode_BIO2N = CustomElectrode | 0x028c,
        Separated = 0x10000000,
        Grounded = 0x20000000,
        Automatic = 0x80000000,
        Undetermined = 0xfffd0000,
        Unassigned = 0xfffe0000,
        ProcessingModeMask = 0xffff0000,
        Complicated = 0xffffffff
    }
}
