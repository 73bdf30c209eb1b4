/*
 * Shared enumerations for device transport, filtering, display, measurement units, signal forms,
 * vendors and WAVE-parsing errors. Several of them are bit layouts rather than plain lists.
 * FilterFlags keeps an order number in the low byte and component flags in the next byte.
 * LeadDisplayType keeps a data kind in the low four bits, with a separate event bit. WaveCoreError
 * codes occupy only bits 16 and above.
 */
namespace Ralvidor.Essentials
{
    //============================================================================================

    public enum GainType
    {
        Default,
        BIO,
        REF,
    }

    public enum LowLevelDeviceMode
    {
        Unknown = 0,
        Bluetooth = 1,
        LAN = 2,
        Silabs = 3,
        VCOM = 4,
    }

    public enum LowLevelLibraryEnumerateResult
    {
        /// <summary>
        /// Unknown comes first and is therefore 0, while Ok is 1, so success must be tested against
        /// Ok rather than against zero.
        /// </summary>
        Unknown,
        Ok,
        InternalError,
        NoDevices,
        NoService,
        ServiceFail,
    };

    //============================================================================================

    public enum FilterFlags
    {
        /// <summary>
        /// Order values are plain numbers, not single bits, so read them by masking with Order_Mask
        /// (255) and comparing. For example, Order_4 | SecondaryComponent is 260, and 260 &amp; 255
        /// gives 4.
        /// </summary>
        Order_Default = 0,
        Order_1 = 1,
        Order_2 = 2,
        Order_4 = 4,
        Order_6 = 6,
        Order_8 = 8,
        Order_Mask = 255,
        /// <summary>
        /// ComponentMask (65280, 0xFF00) covers bits 8–15, where SecondaryComponent (256) and
        /// TertialyComponent (512) lie, so component flags never overlap the order byte.
        /// </summary>
        SecondaryComponent = 256,
        TertialyComponent = 512,
        ComponentMask = 65280,
    }

    /// <summary>Коды состояний фильтра.</summary>
    public enum FilterState
    {
        /// <summary>Нефильтрованное состояние.</summary>
        Frustrated,
        /// <summary>Адаптированное состояние.</summary>
        Adapted,
    }

    /// <summary>Мода расчета коэффициентов фильтра</summary>
    public enum LowPassCoefficientMode
    {
        BESSEL = 0,
        TCHEBYSHEV0_5 = 1,
        TCHEBYSHEV1 = 2,
        TCHEBYSHEV2 = 3,
        TCHEBYSHEV3 = 4,
        BATTERWORD = 5,
    }

    /// <summary>Коды состояния ответа на запрос доступного оборудования.</summary>
    public enum GetAvailableStatus
    {
        /// <summary>Все в порядке.</summary>
        OK,
        /// <summary>Нет поддерживаемых опросных устройств.</summary>
        NoDataPoll,
        /// <summary>Нет поддерживаемых устройств для нативного чтения.</summary>
        NoDataRead,
        /// <summary>Фатальная ошибка.</summary>
        /// <remarks>Программа логически не должна входить в это состояние.</remarks>
        Fail,
        /// <summary>Не удается использовать нативное чтение через фильтр.</summary>
        ReadFail,
        /// <summary>Не удается использовать управляющую линию интерфейса.</summary>
        AdapterFail,
        /// <summary>Вычислительный ресурс исчерпан.</summary>
        Exceed,
        /// <summary>Внутреняя ошибка.</summary>
        Exception,
    }

    //============================================================================================

    /// <summary>Код типа отображения леды.</summary>
    public enum LeadDisplayType
    {
        None = 0,
        /// <summary>Дорожка как сигнал</summary>
        Wave = 1,
        /// <summary>Дорожка в числовой форме</summary>
        Numeric = 2,
        /// <summary>
        /// DataMask (15) keeps the low four bits that hold Wave or Numeric, and Event (65536, bit
        /// 16) lies outside it. For example, Event | Numeric is 65538, and 65538 &amp; 15 still
        /// gives Numeric (2).
        /// </summary>
        DataMask = 15,
        Event = 65536,
    }

    //============================================================================================

    /// <summary>Тип входных данных.</summary>
    public enum InputDataType
    {
        DataSignal = 0,
        ImpedanceSignal = 1,
    }

    /// <summary>Единицы измерения.</summary>
    public enum MeasureUnits
    {
        None = 0,
        Default = 1,
        V = 2,
        Ohm = 3,
        Frequency = 4,
        Degree = 5,
        Angle = 6,
        Newton = 7,
        Db = 8,
        Temperature = 9,
        Pressure = 10,
        Humidity = 11,
        Saturation = 12,
        CHR = 13,
        V_SQR = 14,
        V_SQRT = 15,
        bpm = 16,
        Percent = 17,
        Quantity = 18,
        TimeLine = 19,
        Seconds = 20,
        Ratio = 21,
        VPerCM = 22,
        VPerMM = 23,
        Trigger = 99,
    }

    /// <summary>Форма сигнала.</summary>
    public enum SignalForm
    {
        None = 0,
        Sin = 1,
        Square = 2,
        Triangle = 3,
        Impulse = 4,
        Saw = 5,
        WideImpulse = 6,
        PositiveImpulse = 7,
        Mixture = 8,
        Random = 9,
        Delta = 10,
        /// <summary>
        /// Values 11–16 have no member, so casting those numbers yields an unnamed SignalForm.
        /// </summary>
        RandomDelta = 17,
        RandomEvent = 18,
        Level = 19,
    }

    /// <summary>Производитель оборудования.</summary>
    public enum VendorID : byte
    {
        /// <summary>
        /// The byte base type limits every vendor code to 0–255, and Unknown (0) is what
        /// default(VendorID) holds.
        /// </summary>
        Unknown = 0,
        Ralvidor = 1,
        BrainMaster = 2,
        MKS = 3,
        Goodwin = 4,
        Nonin = 5,
        Farmed = 6,
        Shimmer = 7,
        Calibri = 8,
        RalvidorRD = 9,
        Windows = 99,
    }

    /// <summary>Коды ошибок разбора WAVE-файла.</summary>
    public enum WaveCoreError : uint
    {
        /// <summary>
        /// Each code is n &lt;&lt; 16, running 1–9 and then jumping to 16 for ChunkHeaderCorrupted
        /// (0x100000), so the low 16 bits of every member are zero.
        /// </summary>
        WrongRIFFSignature = 0x10000,
        WrongWAVESignature = 0x20000,
        WrongFORMATSignature = 0x30000,
        WrongDATASignature = 0x40000,
        NotSupported = 0x50000,
        PCMNotSupported = 0x60000,
        SamplingRateNotSupported = 0x70000,
        BitsPerSampleNotSupported = 0x80000,
        ChannelNumberNotSupported = 0x90000,
        ChunkHeaderCorrupted = 0x100000,
    }
}
