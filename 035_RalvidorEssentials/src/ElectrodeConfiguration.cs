using System;

namespace Ralvidor.Essentials
{
    /// <summary>
    /// Типизированный перечень конфигураций электродов.
    /// </summary>
    [Flags]
    public enum ElectrodeConfiguration : long
    {
        None = 0, // Конфигурация пуста
        ChannelSetBIO_1 = 0x00000001, // 0x00000 0001 Набор каналов BIO из одного канала
        ChannelSetBIO_4 = 0x00000002, // 0x00000 0002 Набор каналов BIO из четырёх каналов
        ChannelSetBIO_8 = 0x00000004, // 0x00000 0004 Набор каналов BIO из восьми каналов
        ChannelSetBIO_16 = 0x00000008, // 0x00000 0008 Набор каналов BIO из шестнадцати каналов
        /// <summary>
        /// This covers the four BIO channel-set bits. Test a configuration with &amp;
        /// ChannelSetBIO_Mask.
        /// </summary>
        ChannelSetBIO_Mask = 0x0000000F, // 0x00000 000F Маска набора каналов BIO.
        ChannelSetEEG_Base_X_2 = 0x00000010, // 0x00000 0010 Набор базовых электродов ЭЭГ - две ячейки
        ChannelSetEEG_Base_X_10 = 0x00000020, // 0x00000 0020 Набор базовых электродов ЭЭГ - десять ячеек
        ChannelSetEEG_X_Reserved = 0x00000040, // 0x00000 0040   Резерв
        ChannelSetEEG_X_64 = 0x00000080, // 0x00000 0080   Набор расширенных электродов ЭЭГ - шестьдесят четыре ячейки
        ChannelSetEEG_Base = 0x00000100, // 0x00000 0100 Набор базовых электродов ЭЭГ - одна ячейка
        ChannelSetEEG_ExtFpzOz = 0x00000200, // 0x00000 0200 Набор расширенных электродов ЭЭГ FpzOz
        ChannelSetEEG_ExtPg1Pg2 = 0x00000400, // 0x00000 0400 Набор расширенных электродов ЭЭГ Pg1Pg2
        ChannelSetEEG_ExtFt7_TP8 = 0x00000800, // 0x00000 0800 Набор расширенных электродов ЭЭГ FT7-TP8
        ChannelSetEEG_Ext1 = 0x00001000, // 0x00000 1000 Набор расширенных электродов ЭЭГ 1
        ChannelSetEEG_Ext2 = 0x00002000, // 0x00000 2000 Набор расширенных электродов ЭЭГ 2
        ChannelSetEEG_Reserved = 0x00004000, // 0x00000 4000   Резерв
        ChannelSetEEG_1010 = 0x00008000, // 0x00000 8000 Набор расширенных электродов ЭЭГ - одна ячейка
        /// <summary>
        /// This covers bits 4 to 15, including the two Reserved bits.
        /// </summary>
        ChannelSetEEG_Mask = 0x0000FFF0, // 0x00000 FFF0 Маска проверочных кодов для набора электродов ЭЭГ.
        /// <summary>
        /// The advanced channel sets start at bit 36, above AlignMode and RefMode. They only fit
        /// because the type is long.
        /// </summary>
        ChannelSetBioAdv_Pulse = 0x1000000000, // 0x00010 0000 0000 Один неэггениальный канал: пульс
        ChannelSetAdv_BFB2 = 0x2000000000, // 0x00020 0000 0000 Набор одного канала BFB.
        ChannelSetAdv_BFB4 = 0x4000000000, // 0x00040 0000 0000 Набор двух каналов BFB.
        ChannelSetAdv_BFB6 = 0x8000000000, // 0x00080 0000 0000 Набор двух каналов BFB.
        ChannelSetAdv_BFB8 = 0x10000000000, // 0x00100 0000 0000 Набор двух каналов BFB.
        ChannelSetAdv_BFB16 = 0x20000000000, // 0x00200 0000 0000 Набор двух каналов BFB.
        /// <summary>
        /// This spans 0xFE000000000. ChannelSetBioAdv_Pulse at 0x1000000000 lies below it, so it is
        /// not included.
        /// </summary>
        ChannelSetAdv_BFB_Mask = 0xFE000000000, // 0x00FE0 0000 0000 Маска набора каналов ТБС.
        AlignMode201 = 0x00010000, // 0x00001 0000 Выравнивание электродов по ячейкам 2-0-1
        AlignMode202 = 0x00020000, // 0x00002 0000 Выравнивание электродов по ячейкам 2-0-2
        AlignModeFree = 0x00040000, // 0x00004 0000 Выравнивание электродов не по ячейкам
        AlignModeLeft = 0x00080000, // 0x00008 0000 Выравнивание электродов по левому краю
        AlignMode_Mask = 0x000F0000, // 0x0000F 0000 Маска кодов выравнивания электродов
        /// <summary>
        /// The RefMode bits use bits 24 to 31. RefModeGND is 0x80000000, which is only valid here
        /// because the type is long.
        /// </summary>
        RefModeAA = 0x10000000, // 0x10000 0000 Режим опорного окна (электрода) AA
        RefModeAdv1 = 0x20000000, // 0x20000 0000 Режим опорного окна (электрода) AAP(расширенный)
        RefModeAdv2 = 0x40000000, // 0x40000 0000 Режим опорного окна (электрода) R,RS
        RefModeGND = 0x80000000, // 0x80000 0000 Режим опорного окна (электрода) GND
        RefModeFree = 0x01000000, // 0x01000 0000 Местоположение электрода заземления (для режимов AA и AAP) не определено
        RefMode_Mask = 0xFF000000,  // 0xFF000 0000 Маска опорного режимов
        /// <summary>
        /// The value is 0xFE00000FFF0. It leaves out BIO, alignment, reference and Pulse bits.
        /// </summary>
        ChannelElectrodeConfigMask = ChannelSetEEG_Mask | ChannelSetAdv_BFB_Mask
    }
}
