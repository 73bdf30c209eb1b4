using System;
using Ralvidor.Data.UDC;

namespace Ralvidor.Essentials
{
    /// <summary>
    /// The marker is the neutral value of T, for example 0 when the values carry a sign.
    /// </summary>
    public interface IBunchOperations<T>
    {
        /// <summary>Определяет маркерное значение.</summary>
        /// <remarks>Пример: если в типе подразумевается + или -, то маркерное значение - это 0.</remarks>
        /// <param name="a"></param>
        /// <returns></returns>
        bool IsMarker(T a);
        /// <summary>Получает маркер</summary>
        /// <returns>Неопределённый маркер.</returns>
        T GetMarker();
    }

    /// <summary>Interface for mechanism of packages with a heartbeat dispatch (timing).</summary>
    /// <remarks>Used for packages that are served by the end user when manually during traverse.</remarks>
    public interface IThreadablePacket
    {
        int GetPacketTypeCode();
        int GetPacketSubTypeCode();
    }

    /// <summary>
    /// Predicate used to filter packets by their type and subtype codes.
    /// </summary>
    public delegate bool IsPacketValid(IThreadablePacket p);

    /// <summary>Интерфейс к отложенному методу декодирования отсчёта</summary>
    /// <typeparam name="T">Тип декодируемого значения: float, int, complex и т.п.</typeparam>
    public interface IBunchDecodeCaller<T>
    {
        /// <summary>Функция декодирования одного значения</summary>
        /// <param name="d">Кодированное представление значения</param>
        /// <param name="Index">Индекс дорожки, для получения диапазона значений</param>
        /// <returns>Декодированное значение в виде <typeparamref name="T"/></returns>
        T DecodeValue(T d, int Index);
    }

    //============================================================================================

    /// <summary>Идентификаторы каналов.</summary>
    [Serializable]
    public enum UID
    {
        RF = 0,
        AV = 1,
        AVL = 2,
        AVR = 3,
        AVW = 4,
        N = 7,
        N1 = 8,
        N2 = 9,
        A1 = 10,
        A2 = 11,
        AARF = 12,
        /// <summary>
        /// AD0..AD23 take 20..43. The explicit R0 = 44 right after requires exactly 24 AD members.
        /// </summary>
        AD0 = 20,
        AD1,
        AD2,
        AD3,
        AD4,
        AD5,
        AD6,
        AD7,
        AD8,
        AD9,
        AD10,
        AD11,
        AD12,
        AD13,
        AD14,
        AD15,
        AD16,
        AD17,
        AD18,
        AD19,
        AD20,
        AD21,
        AD22,
        AD23,
        /// <summary>
        /// R0..R31 take 44..75, and 76..79 are unused before EVENT = 80.
        /// </summary>
        R0 = 44,
        R1,
        R2,
        R3,
        R4,
        R5,
        R6,
        R7,
        R8,
        R9,
        R10,
        R11,
        R12,
        R13,
        R14,
        R15,
        R16,
        R17,
        R18,
        R19,
        R20,
        R21,
        R22,
        R23,
        R24,
        R25,
        R26,
        R27,
        R28,
        R29,
        R30,
        R31,
        EVENT = 80,
        INFO = 81,
        AADIFF = 82,
        A1_ACT = 83,
        A2_ACT = 84,
        /// <summary>
        /// X0..X31 take 90..121.
        /// </summary>
        X0 = 90,
        X1,
        X2,
        X3,
        X4,
        X5,
        X6,
        X7,
        X8,
        X9,
        X10,
        X11,
        X12,
        X13,
        X14,
        X15,
        X16,
        X17,
        X18,
        X19,
        X20,
        X21,
        X22,
        X23,
        X24,
        X25,
        X26,
        X27,
        X28,
        X29,
        X30,
        X31,
        /// <summary>
        /// The 10-20 / 10-10 electrodes start at 128. The explicit checkpoints (CZ = 137, TP7 =
        /// 157, ...) hold the numbering against accidental insertions and end at IZ = 206.
        /// </summary>
        FP1 = 128,
        FP2,
        F7,
        F3,
        FZ,
        F4,
        F8,
        T3,
        C3,
        CZ = 137,
        C4,
        T4,
        T5,
        P3,
        PZ,
        P4,
        T6,
        O1,
        O2,
        FPZ = 147,
        OZ,
        PG1,
        PG2,
        NZ,
        FT7,
        FC3,
        FCZ,
        FC4,
        FT8,
        TP7 = 157,
        CP3,
        CPZ,
        CP4,
        TP8,
        FC5,
        FC6,
        C5,
        C1,
        C2,
        C6 = 167,
        CP5,
        CP1,
        CP2,
        CP6,
        P5,
        P1,
        P2,
        P6,
        PO7,
        PO3 = 177,
        POZ,
        PO4,
        PO8,
        AF7,
        AF3,
        AFZ,
        AF4,
        AF8,
        F5,
        F1 = 187,
        F2,
        F6,
        FC1,
        FC2,
        F9 = 192,
        F10,
        FT9,
        FT10,
        T9,
        T10,
        TP9,
        TP10,
        P9,
        P10,
        PO9 = 202,
        PO10,
        I9,
        I10,
        IZ = 206,
        /// <summary>
        /// BIOn = 500 + n for n = 0..69. Example: BIO1 = 501, as used in
        /// ReferentOperationMode.CustomElectrode_BIO1.
        /// </summary>
        BIO0 = 500,
        BIO1,
        BIO2,
        BIO3,
        BIO4,
        BIO5,
        BIO6,
        BIO7,
        BIO8,
        BIO9,
        BIO10 = 510,
        BIO11,
        BIO12,
        BIO13,
        BIO14,
        BIO15,
        BIO16,
        BIO17,
        BIO18,
        BIO19,
        BIO20 = 520,
        BIO21,
        BIO22,
        BIO23,
        BIO24,
        BIO25,
        BIO26,
        BIO27,
        BIO28,
        BIO29,
        BIO30 = 530,
        BIO31,
        BIO32,
        BIO33,
        BIO34,
        BIO35,
        BIO36,
        BIO37,
        BIO38,
        BIO39,
        BIO40 = 540,
        BIO41,
        BIO42,
        BIO43,
        BIO44,
        BIO45,
        BIO46,
        BIO47,
        BIO48,
        BIO49,
        BIO50 = 550,
        BIO51,
        BIO52,
        BIO53,
        BIO54,
        BIO55,
        BIO56,
        BIO57,
        BIO58,
        BIO59,
        BIO60 = 560,
        BIO61,
        BIO62,
        BIO63,
        BIO64,
        BIO65,
        BIO66,
        BIO67,
        BIO68,
        BIO69,
        /// <summary>
        /// POLYn = 570 + n for n = 0..69. POLYUID gives named meanings to the same numbers (ECG1 =
        /// 570 = POLY0).
        /// </summary>
        POLY0 = 570,
        POLY1,
        POLY2,
        POLY3,
        POLY4,
        POLY5,
        POLY6,
        POLY7,
        POLY8,
        POLY9,
        POLY10 = 580,
        POLY11,
        POLY12,
        POLY13,
        POLY14,
        POLY15,
        POLY16,
        POLY17,
        POLY18,
        POLY19,
        POLY20 = 590,
        POLY21,
        POLY22,
        POLY23,
        POLY24,
        POLY25,
        POLY26,
        POLY27,
        POLY28,
        POLY29,
        POLY30 = 600,
        POLY31,
        POLY32,
        POLY33,
        POLY34,
        POLY35,
        POLY36,
        POLY37,
        POLY38,
        POLY39,
        POLY40 = 610,
        POLY41,
        POLY42,
        POLY43,
        POLY44,
        POLY45,
        POLY46,
        POLY47,
        POLY48,
        POLY49,
        POLY50 = 620,
        POLY51,
        POLY52,
        POLY53,
        POLY54,
        POLY55,
        POLY56,
        POLY57,
        POLY58,
        POLY59,
        POLY60 = 630,
        POLY61,
        POLY62,
        POLY63,
        POLY64,
        POLY65,
        POLY66,
        POLY67,
        POLY68,
        POLY69,
        /// <summary>
        /// CHR and SAT keep fixed numbers, so USTID.BIODeter can rely on them.
        /// </summary>
        CHR = 640,
        SAT = 641,
        /// <summary>
        /// BIOnN = 650 + n for n = 0..47. Example: BIO1N = 651.
        /// </summary>
        BIO0N = 650,
        BIO1N,
        BIO2N,
        BIO3N,
        BIO4N,
        BIO5N,
        BIO6N,
        BIO7N,
        BIO8N,
        BIO9N,
        BIO10N = 660,
        BIO11N,
        BIO12N,
        BIO13N,
        BIO14N,
        BIO15N,
        BIO16N,
        BIO17N,
        BIO18N,
        BIO19N,
        BIO20N = 670,
        BIO21N,
        BIO22N,
        BIO23N,
        BIO24N,
        BIO25N,
        BIO26N,
        BIO27N,
        BIO28N,
        BIO29N,
        BIO30N = 680,
        BIO31N,
        BIO32N,
        BIO33N,
        BIO34N,
        BIO35N,
        BIO36N,
        BIO37N,
        BIO38N,
        BIO39N,
        BIO40N = 690,
        BIO41N,
        BIO42N,
        BIO43N,
        BIO44N,
        BIO45N,
        BIO46N,
        BIO47N,
        /// <summary>
        /// COMPLEXn = 700 + n for n = 0..128, which ends at 828.
        /// </summary>
        COMPLEX0 = 700,
        COMPLEX1,
        COMPLEX2,
        COMPLEX3,
        COMPLEX4,
        COMPLEX5,
        COMPLEX6,
        COMPLEX7,
        COMPLEX8,
        COMPLEX9,
        COMPLEX10 = 710,
        COMPLEX11,
        COMPLEX12,
        COMPLEX13,
        COMPLEX14,
        COMPLEX15,
        COMPLEX16,
        COMPLEX17,
        COMPLEX18,
        COMPLEX19,
        COMPLEX20 = 720,
        COMPLEX21,
        COMPLEX22,
        COMPLEX23,
        COMPLEX24,
        COMPLEX25,
        COMPLEX26,
        COMPLEX27,
        COMPLEX28,
        COMPLEX29,
        COMPLEX30 = 730,
        COMPLEX31,
        COMPLEX32,
        COMPLEX33,
        COMPLEX34,
        COMPLEX35,
        COMPLEX36,
        COMPLEX37,
        COMPLEX38,
        COMPLEX39,
        COMPLEX40 = 740,
        COMPLEX41,
        COMPLEX42,
        COMPLEX43,
        COMPLEX44,
        COMPLEX45,
        COMPLEX46,
        COMPLEX47,
        COMPLEX48,
        COMPLEX49,
        COMPLEX50 = 750,
        COMPLEX51,
        COMPLEX52,
        COMPLEX53,
        COMPLEX54,
        COMPLEX55,
        COMPLEX56,
        COMPLEX57,
        COMPLEX58,
        COMPLEX59,
        COMPLEX60 = 760,
        COMPLEX61,
        COMPLEX62,
        COMPLEX63,
        COMPLEX64,
        COMPLEX65,
        COMPLEX66,
        COMPLEX67,
        COMPLEX68,
        COMPLEX69,
        COMPLEX70 = 770,
        COMPLEX71,
        COMPLEX72,
        COMPLEX73,
        COMPLEX74,
        COMPLEX75,
        COMPLEX76,
        COMPLEX77,
        COMPLEX78,
        COMPLEX79,
        COMPLEX80 = 780,
        COMPLEX81,
        COMPLEX82,
        COMPLEX83,
        COMPLEX84,
        COMPLEX85,
        COMPLEX86,
        COMPLEX87,
        COMPLEX88,
        COMPLEX89,
        COMPLEX90 = 790,
        COMPLEX91,
        COMPLEX92,
        COMPLEX93,
        COMPLEX94,
        COMPLEX95,
        COMPLEX96,
        COMPLEX97,
        COMPLEX98,
        COMPLEX99,
        COMPLEX100 = 800,
        COMPLEX101,
        COMPLEX102,
        COMPLEX103,
        COMPLEX104,
        COMPLEX105,
        COMPLEX106,
        COMPLEX107,
        COMPLEX108,
        COMPLEX109,
        COMPLEX110 = 810,
        COMPLEX111,
        COMPLEX112,
        COMPLEX113,
        COMPLEX114,
        COMPLEX115,
        COMPLEX116,
        COMPLEX117,
        COMPLEX118,
        COMPLEX119,
        COMPLEX120 = 820,
        COMPLEX121,
        COMPLEX122,
        COMPLEX123,
        COMPLEX124,
        COMPLEX125,
        COMPLEX126,
        COMPLEX127,
        COMPLEX128,
        /// <summary>
        /// VOIDn = 900 + n for n = 0..15.
        /// </summary>
        VOID0 = 900,
        VOID1,
        VOID2,
        VOID3,
        VOID4,
        VOID5,
        VOID6,
        VOID7,
        VOID8,
        VOID9,
        VOID10 = 910,
        VOID11,
        VOID12,
        VOID13,
        VOID14,
        VOID15,
        /// <summary>
        /// These special codes sit at the top of the range, 990..999, away from every electrode
        /// block.
        /// </summary>
        NOP = 990,
        NOREF = 991,
        SmartCheckStand = 992, // the SmartCheck stand itself
        BAR = 997, // battery charge of the info channel
        SEP = 998,
        INVALID = 999,
    }

    /// <summary>Тип символического имени идентификатора.</summary>
    public enum UIDNameType
    {
        Default = -1,
        Signal = 0,
        Impedance = 1,
        AlternateSignal = 2,
        Test = 3,
        Numeric = 4,
        Appearance = 5,
    }

    /// <summary>Идентификаторы полиграфических каналов.</summary>
    public enum POLYUID : uint
    {
        /// <summary>
        /// Each POLYUID number equals the matching UID.POLYn, so a cast between the two enums keeps
        /// the channel. Example: RESP_CHEST = 591 = POLY21.
        /// </summary>
        ECG1 = 570,
        ECG2 = 571,
        ECG3 = 572,
        ECG4 = 573,
        DC4 = 574,
        DC5 = 575,
        DC6 = 576,
        DC7 = 577,
        SNORE = 578,
        BODY = 579,
        EMG_CHIN_L = 580,
        EMG_CHIN_R = 581,
        EMG_CHIN_M = 582,
        EMG_LEG_L1 = 583,
        EMG_LEG_L2 = 584,
        EMG_LEG_R1 = 585,
        EMG_LEG_R2 = 586,
        EMG_HAND_L1 = 587,
        EMG_HAND_L2 = 588,
        EMG_HAND_R1 = 589,
        EMG_HAND_R2 = 590,
        RESP_CHEST = 591,
        RESP_ABD = 592,
        FLOW_AIR = 593,
        FLOW_CANULA = 594,
        /// <summary>
        /// From here on, DCn = 570 + n, up to DC69 = 639, which ends where UID.CHR = 640 begins.
        /// </summary>
        DC25 = 595,
        DC26,
        DC27,
        DC28,
        DC29,
        DC30 = 600,
        DC31,
        DC32,
        DC33,
        DC34,
        DC35,
        DC36,
        DC37,
        DC38,
        DC39,
        DC40 = 610,
        DC41,
        DC42,
        DC43,
        DC44,
        DC45,
        DC46,
        DC47,
        DC48,
        DC49,
        DC50 = 620,
        DC51,
        DC52,
        DC53,
        DC54,
        DC55,
        DC56,
        DC57,
        DC58,
        DC59,
        DC60 = 630,
        DC61,
        DC62,
        DC63,
        DC64,
        DC65,
        DC66,
        DC67,
        DC68,
        DC69,
    }

    /// <summary>Типы каналов.</summary>
    public enum UTID : uint
    {
        NOP = 0,
        EEG = 0x10,
        BIO = 0x20,
        EXTRA = 0x40,
        PULSE = 0x100,
        AD = 0x200,
        SLOW = 0x400,
        FAST = 0x800,
        SRV = 0x10000,
        REF = 0x20000,
        /// <summary>
        /// EMI covers the low 16 bits, so it matches EEG..FAST but not SRV or REF.
        /// </summary>
        EMI = 0xFFFF,
        ANY = 0xFFFF_FFFF,
    }

    //============================================================================================

    public enum USTID : uint // kinds of electrode sets
    {
        None = 0,
        EEGCentral = 0x100, // central electrodes of standard scull only
        /// <summary>
        /// Each set combines its own low bit with a sphere bit (EEGSphereInner or EEGSphereOuter).
        /// A test for a sphere bit therefore matches several sets.
        /// </summary>
        EEGSup = 0x0000_0001 | EEGSphereOuter, // additional electrodes
        EEGBase = 0x0000_0002 | EEGSphereInner, // basic set of 10-20
        EEGExt = 0x0000_0004 | EEGSphereInner, // traditional extended set
        EEGExtOut = 0x0000_0008 | EEGSphereOuter,
        EEGExtPg = 0b_0000_0000_0000_0000_0000_0000_0001_0000,// pg1/pg2
        EEGExtFTP = 0x0000_0020 | EEGSphereInner, // 2nd ring
        EEGExtLo = 0x0000_0040 | EEGSphereInner, // A1/A2
        EEGExtHi = 0x0000_0080 | EEGSphereInner, // F9/F10
        EEGRef = 0x0000_0200, // may serve as the referent
        EEGDefRef = 0x0000_0400, // referent by default
        EEGSphereInner = 0x1000_0000, // all what inside the 3D sphere
        EEGSphereOuter = 0x2000_0000, // outer subject part (head)
        /// <summary>
        /// EEGMask keeps bits 0..11 and the sphere nibble. Average, Ears and the BIO/Pulse bits
        /// fall outside it.
        /// </summary>
        EEGMask = 0xF000_0FFF,
        BIOBase = 0x1000, // standard BIO electrode set
        BIOSup = 0x2000, // extended BIO electrode set
        BIODeter = 0x4000, // BIO intervalID number is fixed (UID 640/641=CHR/SAT)
        PulseBase = 0x1_0000, // people pulse
        Average = 0x0100_0000, // a separate `pseudo-electrode`
        Ears = 0x0200_0000, // ears hardware
        /// <summary>
        /// DigitalBase is bit 20 (0x100000).
        /// </summary>
        DigitalBase = 0b_0001_0000__0000_0000__0000_0000, // сигналы не являются электродными следами
        Any = 0xFFFF_FFFF,
    }

    //============================================================================================

    /// <summary>Типы коммуникационных портов</summary>
    public enum ProtocolClassID : uint
    {
        /// <summary>
        /// The high bits mark the transport family (the *_MASK_ members at the end), and the low
        /// bits identify the concrete protocol.
        /// </summary>
        INVALID = 0,
        VOID = 1,
        COM = 0x10, // порт COM (таких для данного типа ПК может быть до <b>256</b>)
        COM_OLD = 0x11, // устаревший интерфейс порта COM
        COM_FTDI = 0x1000_0015,
        COM_VIRTUAL = 0x0100_0016,
        USBN = 0x20, // USB с низким уровнем доступа
        FTDI = 0x1000_0001, //для драйверов КТС
        FTDI_BRAINMASTER = 0x1000_0101,
        MKS_NVX = 0x202, // MKS с шаринговым интерфейсом
        MKS_FSS = 0x203, // MKS с мьютексным интерфейсом
        /// <summary>
        /// BLE classes carry BLE_MASK_ (0x02000000). BLUETOOTH_ANY_MASK_ adds it to the classic
        /// Bluetooth bit, so one test covers both.
        /// </summary>
        MKS_BLE = 0x0200_0204,
        GOODWINFLOW = 0x210, // счетчик расхода воздуха Goodwin
        SMART_LOWLEVEL_BT = 0x2000_0220, // Bluetooth
        SMART_LOWLEVEL_IP = 0x4000_0221, // IP-адресуемый ресурс
        /// <summary>
        /// VCOM carries 0x00100000, not VIRTUAL_COM_MASK_, so a test with that mask does not match
        /// it.
        /// </summary>
        SMART_LOWLEVEL_VCOM = 0x0010_0222, // интерфейс, зависимый от COM
        SMART_LOWLEVEL_SILABS = 0x8000_0223, // компонента SILABS
        /// <summary>
        /// SMART_BLE shares the low code 0x223 with SMART_LOWLEVEL_SILABS and differs only in the
        /// family bit.
        /// </summary>
        SMART_BLE = 0x0200_0223,
        SmartLowLevelC = 0x4000_0224, // SmartLowLevel library over TCP
        SmartCheck0 = 0x0000_0225, // first SmartCheck stand
        NONIN_LOWLEVEL_BT = 0x2000_0240,
        NONIN_BLE = 0x0200_0241,
        CALIBRI_BLE_LIB = 0x0200_0260,
        WINDOWSAUDIO = 0x300, // устройства аудио выхода/входа
        BLUETOOTH = 0x2000_0400, // устройство Bluetooth.
        IP = 0x4000_0500, // устройство с адресуемым ресурсом.
        REMOTE = 0x600, // удалённый ресурс.
        PARASITE = 0x601, // ресурс-паразит (пример: `.rdb`-письменный токер).
        SIM = 0x990, // устройство, работающее в автономном режиме.
        // dbg
        ZERO = 0x991,
        // маски
        FTDI_MASK_ = 0x1000_0000,
        BLUETOOTH_MASK_ = 0x2000_0000,
        BLUETOOTH_ANY_MASK_ = 0x2200_0000,
        LAN_MASK_ = 0x4000_0000,
        SILABS_MASK_ = 0x8000_0000,
        VIRTUAL_COM_MASK_ = 0x0100_0000,
        BLE_MASK_ = 0x0200_0000,
    }

    //============================================================================================

    /// <summary>Virtual device models</summary>
    public enum ProtocolMode
    {
        /// <summary>Unknown mode</summary>
        Undefined = 0,
        /// <summary>Standard mode [DDBBDS/DDBBDR]</summary>
        Standard = 16,
        /// <summary>Extended mode [DxDDBBDDS/DxDDBBDR-DxDDBB]</summary>
        /// <remarks>`DxDD` in the last block are additional samples (`D` - normal sample word, `x` - ignore code or flags word at this point).</remarks>
        Extended = 32,
        /// <summary>Modified mode</summary>
        /// <remarks>[DDByDDBBDS/DDByDDBBDR], at UL 0.5 uV]</remarks>
        Modified = 48,
        /// <summary>Modified values with extended convolution</summary>
        /// <remarks>[uDDByyDDBBDS/uDDByyDDBBDR, at UL 0.5 uV]</remarks>
        Flow = 64,
        /// <summary>Fast mode</summary>
        /// <remarks>[DDBBDDBBDDBBDS/DDBBDDBBDDBBDR]</remarks>
        Fast = 256,
        Smart = 512, // bit shared by the Smart modes
        /// <summary>Modified for TTL handling (e.g. external hypnocomputer)</summary>
        SmartOriginal = 513,
        /// <summary>Modified for TTL handling (e.g. external hypnocomputer)</summary>
        Smart201 = 514,
        /// <summary>Modified for TTL handling (e.g. external hypnocomputer)</summary>
        SmartBFB = 515,
    }

    //============================================================================================

    /// <summary>Коды обобщённого положения тела.</summary>
    public enum GeneralizedBodyPosition : uint
    {
        /// <summary>Положение недоступно.</summary>
        NotAvailable = 0,
        /// <summary>Голова вверх</summary>
        HeadUp = 0x01,
        /// <summary>Голова вниз</summary>
        HeadDown = 0x02,
        /// <summary>Голова влево</summary>
        HeadLeft = 0x04,
        /// <summary>Голова вправо</summary>
        HeadRight = 0x08,
        /// <summary>Позиция головы неопределена.</summary>
        UndeterminedHead = 0x01_0000,
        /// <summary>Грудь вверх</summary>
        ChestUp = 0x0100,
        /// <summary>Грудь вниз</summary>
        ChestDown = 0x0200,
        /// <summary>Грудь влево</summary>
        ChestLeft = 0x0400,
        /// <summary>Грудь вправо</summary>
        ChestRight = 0x0800,
        /// <summary>Позиция груди неопределена.</summary>
        UndeterminedChest = 0x02_0000,
        /// <summary>Неопределенное положение.</summary>
        Undetermined = 0xFFFF0000,
    }

    /// <summary>Коды атрибутов выравнивания элемента при рисовании.</summary>
    public enum GenericAlign
    {
        None = 0,
        Left = 1,
        /// <summary>Right side align</summary>
        Right = 2,
        /// <summary>Vertical align (by value AlignLevel)</summary>
        Special = 3,
        Free = 9,
    }

    public enum HardwareClassID
    {
        /// <summary>
        /// INVALID and ANY share the value 0. Comparing against either name tests for the same
        /// number.
        /// </summary>
        INVALID = 0,
        ANY = 0,
        EEG = 0x01, // user electrodes
        BIOFB = 0x02, // BIO channels
        S24 = 0x04, // S24 amplifier
        REO = 0x08, // emergency REO channel ID(InfoArea)
        PULSE = 0x40, // pulse oxymetria devices
        POLY = 0x80, // user additional electrodes
        /// <summary>
        /// FLASH carries both stimulator masks, while AUDIO and SENSOR carry only STIMULATOR_MASK,
        /// so the light mask picks out FLASH alone.
        /// </summary>
        FLASH = 0x0001_0000 | STIMULATOR_MASK | STIMULATOR_LIGHT_MASK,
        AUDIO = 0x0010_0000 | STIMULATOR_MASK,
        SENSOR = 0x0080_0000 | STIMULATOR_MASK,
        /// <summary>
        /// MASTER_DEVICE_MASK (0x0F) covers EEG, BIOFB and REO. EMITTER_MASK (0xFF) also covers
        /// PULSE and POLY.
        /// </summary>
        MASTER_DEVICE_MASK = 0x0F,
        EMITTER_MASK = 0xFF,
        STIMULATOR_MASK = 0x1000_0000,
        STIMULATOR_LIGHT_MASK = 0x20000000, // only light sources
    }


    //============================================================================================

    public enum ReferentOperationModeSupportMask : uint // Индикаторная маска режимов, поддерживаемых опорным электродом
    {
        /// <summary>
        /// One bit per supported mode. A device reports the OR of all the modes it supports.
        /// </summary>
        AAOn = 0x00000001,    // Отсылка к АА               
        AAOff = 0x00000002,   // Дифф                      
        Ground = 0x00000004,  // Земля
        A1 = 0x00000010,      // Отсылка к А1
        A2 = 0x00000020,      // Отсылка к А2
        REF = 0x00000100,     // Отсылка к REF
        AASum_ = 0x00000200,   // Дифф, ЭПФ - Алиасный режим для сопоставления с БН6
        AASumEx = 0x00000400, // Дифф, следы которых лежат в интервале BIO00-BIO03
        REFAUX = 0x00000800,   // Отсылка к REFAUX
        CustomCz = 0x00001000, // Привязка к Cz
        CustomAny = 0x10000000, // Диффузия как таковая по произвольным следам
        CustomLimited = 0x20000000, // Диффузия как таковая по произвольным следам последовательно лежащим в диапазоне BIO00-BIO03
        CH1_2 = 0x00080000,  // Комбинированный DV
        Auto = 0x80000000, // Автоматический режим
    };
}
