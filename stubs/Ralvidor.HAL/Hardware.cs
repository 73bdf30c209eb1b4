// Stand-in for the Ralvidor amplifier SDK's hardware layer (Ralvidor.Hardware, Ralvidor.HAL.Constants): a machine with
// no amplifier attached. Enumerating finds no device, so opening, powering, starting and reading report DeviceNotFound;
// the data types the callers compute with hold what is put in them.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Ralvidor.Essentials;
using Ralvidor.Essentials.Calibration;

namespace Ralvidor.Hardware
{
    public enum HALErrorCode
    {
        Success = 0,
        DeviceNotFound = 0x0001_0001
    }

    public enum HALCoreErrorCode
    {
        Success = 0,
        Buffer_TICK_MISS = 0x0002_0001
    }

    public enum CalibrationProfileIOResult
    {
        Success = 0,
        NoData = 1,
        FormatError = 2
    }

    /// <summary>Last error of a device: the HAL code and the core (driver) code.</summary>
    public class HALError
    {
        public HALErrorCode Code { get; private set; }
        public HALCoreErrorCode CoreCode { get; private set; }

        public void Assign(DeviceDescription description, HALErrorCode code)
        {
            Code = code;
        }

        public void AssignCoreCode(HALCoreErrorCode code)
        {
            CoreCode = code;
        }
    }

    /// <summary>Battery and memory card state of a device.</summary>
    public class ParamStatus
    {
        public int BatteryPercent { get; set; }
        public int CardLoadPercent { get; set; }
    }

    /// <summary>Identification of a device, filled by Identify.</summary>
    public class Resource
    {
        public int Version { get; set; }
        public int ReservedVersion { get; set; }
        public string SerialNumber { get; set; }
        public int FirmwareVersionMajor { get; set; }
        public int FirmwareVersionMinor { get; set; }
    }

    /// <summary>Acquisition buffer: settings, and the samples of the last Grab interleaved by tick.</summary>
    public class DataBuffer
    {
        public int BytesPerTick { get; set; }
        public int TicksMin { get; set; }
        public int TicksMax { get; set; }
        public int TicksSkip { get; set; }
        public int TicksReady { get; set; }
        public int TicksReceived { get; set; }
        public int[] DataOut { get; set; } = new int[0];
    }

    /// <summary>A multichannel amplifier: its channels (emitters), modes, rates and buffer.</summary>
    public class Resource_MultiChannel : Resource
    {
        private readonly List<ReferentOperationMode> _referentModes = new List<ReferentOperationMode>();
        private readonly List<double> _samplingFrequencies = new List<double>();

        public InputDataType DataType { get; set; }
        public bool TestSignal { get; set; }
        public bool FrontLedEnabled { get; set; }
        public bool FrontLedThesholdEnabled { get; set; }
        public int FrontLedThesholdValue { get; set; }
        public int InputHardwareChannelCountExternal { get; set; }
        public EmitterDescriptionFactory EmitterFactory { get; } = new EmitterDescriptionFactory();
        public DataBuffer DataBuffer { get; } = new DataBuffer();
        public ImpedanceElementArray ImpedanceArray { get; set; }

        public List<ReferentOperationMode> GetReferentOperationModeList() => new List<ReferentOperationMode>(_referentModes);

        public ReferentOperationMode GetDefaultReferentOperationMode() =>
            _referentModes.Count > 0 ? _referentModes[0] : ReferentOperationMode.Undetermined;

        public List<double> GetSamplingFrequencyList(ProtocolClassID protocol, bool extended = false, bool includeCarrier = false) =>
            new List<double>(_samplingFrequencies);

        public bool IsROMSupported() => false;

        /// <summary>Bytes of one tick: one 32-bit word per external channel.</summary>
        public int Interface_GetBytesPerSample(UID uid) => 4 * InputHardwareChannelCountExternal;
    }

    /// <summary>Calibration of a device: its parameters, read from the device memory.</summary>
    public class CalibrationProfile
    {
        public CalibrationProfileParameters Parameters = new CalibrationProfileParameters();

        public void Clear()
        {
            Parameters = new CalibrationProfileParameters();
        }

        /// <summary>The memory image holds the parameters as XML.</summary>
        public static CalibrationProfileIOResult ReadFromBuffer(ref CalibrationProfile profile, Resource_MultiChannel resource, byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0) return CalibrationProfileIOResult.NoData;
            try
            {
                using var reader = new StringReader(Encoding.UTF8.GetString(buffer));
                var parameters = (CalibrationProfileParameters)new XmlSerializer(typeof(CalibrationProfileParameters)).Deserialize(reader);
                profile ??= new CalibrationProfile();
                profile.Parameters = parameters;
                return CalibrationProfileIOResult.Success;
            }
            catch (System.InvalidOperationException)
            {
                return CalibrationProfileIOResult.FormatError;
            }
        }
    }

    /// <summary>A device found by Enumerate.</summary>
    public class DeviceDescription
    {
        public HardwareClassID HardwareClass { get; set; }
        public string DriverName { get; set; }
        public Resource Resource { get; set; }
        public ParamStatus ParamStatus { get; set; }
        public CalibrationProfile Calibration = new CalibrationProfile();

        public string GetNameDescription() => $"{DriverName} {Resource?.SerialNumber}";

        public override string ToString() => GetNameDescription();
    }

    /// <summary>Base of the device classes: the HAL version and the last error.</summary>
    public class DeviceBase
    {
        public const int HALVersionMajor = 1;
        public const int HALVersionMinor = 0;

        public HALError HALError { get; } = new HALError();

        public void GetHALVersion(ref int major, ref int minor)
        {
            major = HALVersionMajor;
            minor = HALVersionMinor;
        }
    }

    /// <summary>
    /// An input device (amplifier). No amplifier is attached: Enumerate finds none, and every step that needs one
    /// fails with DeviceNotFound.
    /// </summary>
    public class DeviceInput : DeviceBase
    {
        public DeviceDescription ActiveDeviceDescription { get; private set; }
        public bool IsOpened { get; private set; }
        public bool IsPowered { get; private set; }
        public bool IsStarted { get; private set; }

        public void Enumerate(HardwareClassID hardwareClass, ProtocolClassID protocol, ref List<DeviceDescription> devices)
        {
            devices = new List<DeviceDescription>();
        }

        public bool Open(DeviceDescription description) => NotFound();

        public bool PowerOn() => NotFound();

        public bool Identify(bool full = true) => NotFound();

        public bool ReadMemory(ref byte[] bytes) => NotFound();

        public bool Start() => NotFound();

        public bool Scan() => NotFound();

        public bool Grab(int ticks = 0) => NotFound();

        public void Stop()
        {
            IsStarted = false;
        }

        public void PowerOff()
        {
            IsPowered = false;
        }

        public void Close(bool powerOff)
        {
            IsOpened = false;
        }

        private bool NotFound()
        {
            HALError.Assign(ActiveDeviceDescription, HALErrorCode.DeviceNotFound);
            return false;
        }
    }
}
