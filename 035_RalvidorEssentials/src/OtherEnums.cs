namespace Ralvidor.Essentials
{
    //============================================================================================

    public enum ReferentOperationMode : uint // не совпадает с чехлом!
    {
        /// <summary>
        /// The processing mode lives in the high 16 bits (ProcessingModeMask). For CustomElectrode
        /// modes the low 16 bits (CustomElectrodeUID_Mask) hold a UID value.
        /// </summary>
        Joined = 0,
        Separated = 0x10000000,
        Grounded = 0x20000000,
        RefElectrode = 0x10 << 16,
        A1Electrode = 0x11 << 16,
        A2Electrode = 0x12 << 16,
        LinkedElectrodes = 0x15 << 16,
        LinkedElectrodesEx = 0x16 << 16,
        LinkedCH2CH4 = 0x17 << 16,
        RefAuxElectrode = 0x20 << 16,
        /// <summary>
        /// Example: CustomElectrode_Cz = 0x01000000 | 137, and 137 is UID.CZ. Masking with
        /// CustomElectrodeUID_Mask gives back the UID.
        /// </summary>
        CustomElectrode = 0x100 << 16, // mask
        CustomElectrode_Cz = 0x100 << 16 | 0x89, // 0x89=137=CZ
        CustomElectrode_BIO1 = 0x100 << 16 | 0x1f5, // 0x1f5=501=BIO1
        CustomElectrode_BIO2 = 0x100 << 16 | 0x1f6, // 0x1f6=502=BIO2
        CustomElectrode_BIO3 = 0x100 << 16 | 0x1f7, // 0x1f7=503=BIO3
        CustomElectrode_BIO4 = 0x100 << 16 | 0x1f8, // 0x1f8=504=BIO4
        CustomElectrode_BIO5 = 0x100 << 16 | 0x1f9, // 0x1f9=505=BIO5
        CustomElectrode_BIO1N = 0x100 << 16 | 0x028b, // 0x28b=651=BIO1N
        CustomElectrode_BIO2N = 0x100 << 16 | 0x028c, // 0x28c=652=BIO2N
        CustomElectrodeUID_Mask = 0xFFFF,
        /// <summary>
        /// Automatic, Unassigned, Undetermined and Complicated all fall within the
        /// ProcessingModeMask bits. Complicated &amp; ProcessingModeMask equals ProcessingModeMask
        /// itself.
        /// </summary>
        Automatic = 0x80000000,
        Complicated = 0xFFFF_FFFF, // used in `CalibrationProfileInfo` as a placeholder for a special setting
        Unassigned = 0xFFFE0000,
        Undetermined = 0xFFFD0000,
        ProcessingModeMask = 0xFFFF0000,
    };

    public enum ReferentOverrideFlags
    {
        None = 0,
        StandaloneEnabled = 1, // disables of `01` mode
        HistoryEnabled = 2,    // turns the mode I or mode II with HistoryFlag
        Any = 4,               // means `03` instead `01 | 02`
        Forced = 0x10,
        /// <summary>
        /// All covers bits 0..3 only, so Forced (0x10) is not part of All.
        /// </summary>
        All = 0b_0000_1111,
    }

    public enum InfoChannelElementAttributes : uint
    {
        None = 0,
        UpperData = 0x80000000,
        Active = 0x40000000,
        /// <summary>
        /// Referent and Charging share the same bit 0x20000000, so what that bit means depends on
        /// the element type.
        /// </summary>
        Referent = 0x20000000,
        Charging = 0x20000000,
        DC = 0x04000000,
        /// <summary>
        /// DataTypeUndetermined contains the DC bit. Testing with HasFlag(DC) is also true for an
        /// undetermined value.
        /// </summary>
        DataTypeUndetermined = 0x0C000000,
    }

    public enum InfoChannelElementType : uint
    {
        Undetermined = 0,
        Impedance = 1,
        DC = 2,
        Battery = 3,
    }

    public enum InfoValueChannelFlag
    {
        Unknown = 0,
        ExtendedVersion = 1,
        ImpedanceData = 0x02,
        DCData = 0x04,
        BatteryData = 0x08,
    }

    //============================================================================================

    public enum IntervalComposition : uint
    {
        /// <summary>
        /// The low bits give the side (Left = 1, Right = 2), and IntersectMask (0xF000) gives the
        /// kind of overlap. Example: OverlapsLeft = Overlaps | Left = 0x1001.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Overlaps = 0x1000,
        OverlapsLeft = 0x1001,
        OverlapsRight = 0x1002,
        Included = 0x2000,
        Contains = 0x4000,
        Coincide = 0x8000,
        IntersectMask = 0xF000,
        /// <summary>
        /// Apart uses bit 19, outside IntersectMask, so apart intervals are recognised by that bit
        /// and not by the overlap nibble.
        /// </summary>
        Apart = 0x8_0000,
        ApartLeft = 0x8_0001,
        ApartRight = 0x8_0002,
    };

    //============================================================================================

    /// <summary>Коды состояния режима питания.</summary>
    public enum PowerSupplyMode : uint
    {
        /// <summary>Отключено</summary>
        Disabled = 0,
        /// <summary>Кабельное электрическое от блока AC.</summary>
        WiredAC = 0x10000,
        /// <summary>Подключено к порту USB.</summary>
        WiredUSB = 0x20000,
        /// <summary>Кабель подключен <b>но</b> запитывания нет.</summary>
        NoPower = 0x40000,
        /// <summary>Питание не определено из-за отсутствия в концентраторе датчика напряжения.</summary>
        NotDetected = 0x80000,
        /// <summary>Маска для статических состояний.</summary>
        StaticMask = 0xF0000,
        /// <summary>Режим питания от батареи большой ёмкости.</summary>
        BatteryHigh = 0x10000000,
        /// <summary>Режим питания от батареи используется.</summary>
        BatteryUsed = 0x18000000,
        /// <summary>Режим использования батареи средней ёмкости.</summary>
        BatteryMed = 0x20000000,
        /// <summary>Режим питания от маленькой батареи.</summary>
        BatteryLow = 0x40000000,
        /// <summary>Режим критического питания от батареи.</summary>
        BatteryCritical = 0x80000000,
        /// <summary>Маска режимов батареи.</summary>
        BatteryMask = 0xFF000000,
        /// <summary>Батаре заряженна (внешнее кабельное питание подключено)</summary>
        ExternalPower = 0x00100000,
        /// <summary>Маска всех нормируемых состояний.</summary>
        ConditionMask = 0xFFFF0000,
        /// <summary>Маска для получения процента 0..100.</summary>
        PercentMask = 0xFF,
        /// <summary>Проценты правильные.</summary>
        RealPercent = 0x00000080,
        /// <summary>Режим по умолчанию при неизвестно.</summary>
        Unknown = 0xFFFE0000,
    }

    //============================================================================================

    public enum StimMode
    {
        Off = 0,
        Periodic = 1,
        Double = 2,
        Single = 3,
    }

    public enum StimPattern
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        /// <summary>
        /// Full is int.MaxValue, so it takes part in every pattern bit rather than naming one
        /// numbered pattern.
        /// </summary>
        Full = 0x7FFF_FFFF,
    }

    public enum StimPower
    {
        /// <summary>
        /// The values are an index 0..3, not the percentage. P25 is 0.
        /// </summary>
        P25 = 0,
        P50 = 1,
        P75 = 2,
        P100 = 3,
    }
}
