namespace Ralvidor.Essentials.Smart
{
	/// <summary>
	/// Contains packet types and so on compatible to SmartConst
	/// </summary>
	public static partial class SmartConst
	{
        #region Types
        /// <summary>
        /// Enumeration of Packet types
        /// </summary>
        public enum PacketType : byte
        {
            /// <summary>
            /// Values are the byte at PacketTypePosition; they must match the device firmware
            /// exactly.
            /// </summary>
            PACK_UNKNOWN = 0,
            PACK_COMMAND = 1,
            PACK_CONFIRM = 2,
            PACK_INFO = 3,
            PACK_SIGNALS = 4,
            PACK_IMPEDANCES_24 = 5,
            PACK_EVENT = 7,
            PACK_SIGNALSBTEX = 8,
            PACK_RESERVED = 9,
            PACK_SIGNALS_24 = 10,
            PACK_SIGNALS_32 = 11,
            PACK_SIGNALS_8  = 12,
            PACK_SIGNALS_16 = 13,
            PACK_SIGNALS_2 = 14,
            PACK_IMPEDANCES_32 = 16,
            PACK_SIGNALS_64 = 17,
            PACK_IMPEDANCES_64 = 18,
            PACK_SIGNALS_8x8 = 19,
            PACK_SIGNALS_64x8 = 20,
            PACK_SIGNALS_32x8 = 21,
            PACK_SIGNALS_24x2 = 22,
            PACK_SIGNALS_32x2 = 23,
            PACK_SIGNALS_32x4 = 24,
            PACK_SIGNALS_4 = 25,
            PACK_SIGNALS_8b = 26,
            PACK_SIGNALS_6 = 27,
            /// <summary>
            /// Codes 6 and 15 are not assigned.
            /// </summary>
            PACK_NONE = 255 // never sent
        };
        #endregion


        /// <summary>
        /// Event type enum
        /// </summary>
        public enum EventType : byte
        {
            EVENT_STATE = 0,
            EVENT_RECORD_STOP = 1,
            EVENT_INFO = 2,
            EVENT_STIM_STATE_CHANGED = 3,
            EVENT_INFO_2 = 4,
            EVENT_DRY_ELECTRODES_STATE_CHANGED = 5,
            EVENT_INFO_16 = 7,
            EVENT_BT_NAME = 10,
            /// <summary>
            /// Code 6 is not assigned; EVENT_UNDEFINED is also used locally for events with no
            /// parser.
            /// </summary>
            EVENT_UNDEFINED = 0xFF 
        }

        /// <summary>
        /// Info pack Type enum (INFO type constants)
        /// </summary>
        public enum InfoType : byte
        {
            INFO_TYPE_INFO = 0, //Is returned on CMD_SEND_INFO 
            INFO_TYPE_IDS = 1, //Is returned on CMD_SEND_IDS 
            INFO_TYPE_INFO_EXT = 2, //Is returned on CMD_SEND_INFO_EXT 
            INFO_TYPE_FILE_NAME = 3, //Is returned for record / playback commands 
            INFO_TYPE_FILE_HEADER = 4,
            INFO_TYPE_NUMBER = 5,
            INFO_TYPE_DEVICE = 6,
            INFO_TYPE_STATE = 7,    //Is returned continuously on data transmission. For common version >= 86
            INFO_TYPE_INFO_32 = 8, // Is returned on CMD_SEND_INFO_32
            INFO_TYPE_INFO_2 = 9, //Is returned on CMD_SEND_INFO_2 
            INFO_TYPE_ADS_GAINS = 11,   //Is returned on CMD_GET_ADS_GAINS
            INFO_TYPE_QUANTS_PER_UV = 12,
            INFO_TYPE_QCHANNELS = 13,
            INFO_TYPE_INFO_64 = 15, //Is returned on CMD_SEND_INFO_64 
            INFO_TYPE_HI_RES_CHANNELS = 16, //Is returned on CMD_GET_HI_RES_CHANNELS
            INFO_TYPE_INFO_DISK = 17,   //Is returned on CMD_GET_DISK_INFO
            INFO_TYPE_IDS_EX = 18,  //Is returned on CMD_SEND_IDS_EX
            INFO_TYPE_CONSOLE_LINES = 20,   //List of console lines
            INFO_TYPE_INFO_16 = 22,
            INFO_TYPE_INFO_BATTERY = 24,     // Additional battery info that follows INFO_TYPE_INFO_16 pack.
            INFO_TYPE_UNDEFINED = 0xFF
        }

        /// <summary>
        /// Command code enum
        /// </summary>
        public enum DeviceCommand : byte
        {
            /// <summary>
            /// Values are sent as the device command byte and come back in the confirm packet's
            /// data-type byte.
            /// </summary>
            CMD_NOP = 0x00,     // no action (timeout response) 
            CMD_START_SIGNALS = 0x83,     // start transmitting signals 
            CMD_START_TEST_ = 0x84,     // start transmitting test signals 
            CMD_SET_SHORTS_OLD = 0x85,     // set shorted channels (obsolete, see CMD_SET_SHORTS_NEW) 
            CMD_STOP = 0x86,     // stop signals transmission 
            CMD_SET_REFERENTS = 0x87,     // set referents bitmap (bit #0 - LM, #1 - RS, #2 - RM, #3 - PW) 
            CMD_START_RECORD = 0x8a,     // start saving signal to file 
            CMD_STOP_RECORD = 0x8b,     // stop saving signal to file 
            CMD_SEND_INFO = 0x8c,    // send Info to host (type byte is returned in response) 
            CMD_SEND_IDS = 0x8d,     // send Hardware IDs 
            CMD_NEW_IMPEDANCES_ENA = 0x90,     // enable new impedance measuring mode 
            CMD_NEW_IMPEDANCES_DIS = 0x91,     // disable new impedance measuring mode 
            CMD_SEND_INFO_EXT = 0x92,     // send extended Info (contains shorted channels bitmap) 
            CMD_ACCELEROMETER_ENA = 0x93,     // turn on 3 axis accelerometer 
            CMD_ACCELEROMETER_DIS = 0x94,     // turn off 3 axis accelerometer 
            CMD_STANDBY_TIMEOUT = 0x9a,     // switch-off timeout, used in auto-off mode only 
            CMD_SET_ADS_GAIN = 0x9b,     // select ADS gain on channel (index byte followed by new gain select byte) 
            CMD_GET_QUANTS_PER_UV = 0x9c,     // get A/D quants per 1.0uV quanted values for all available ADSGains 
            CMD_GET_ADS_GAINS = 0x9d,     // send current ADS gain values 
            CMD_NUMBER_OF_CHANNELS = 0x9e,     // get number of recordable channels 
            CMD_GET_HI_RES_CHANNELS = 0x9f,     // get values of recordable hi-res channels 
            CMD_START_TEST_1 = 0xa3,     // start transmitting test signals, new mode: 1000Hz transmitting mode with 2 step filter 
            CMD_GET_DISK_INFO = 0xa5,     // get info about disk free space 
            CMD_START_RECORD_HI_RES = 0xa6,     // start saving signal to file with high resolution 
            CMD_START_RECORD_EX_HI_RES = 0xa7,     // same as CMD_START_RECORD but using high resolution recording and sample rate of 500Hz 
            CMD_START_SIGNALS_500 = 0xa8,     // start transmitting 500Hz signals 
            CMD_SET_ALL_ADS_GAINS = 0xaa,     // bytecount + ads gains value for every channel 
            CMD_SEND_IDS_EX = 0xac,     // send Hardware IDs with item indexes
            CMD_SET_SHORTS_NEW = 0xae,     // set shorted inputs 
            CMD_BATTERY_INFO = 0xaf,         // send battery info (INFO_TYPE_INFO_BATTERY).
            CMD_FTDI_CONNECT = 0xb1,     // interrupt BT connection and switch to FTDI mode 
            CMD_FTDI_DISCONNECT = 0xb2,     // interrupt FTDI connection and switch to BT mode 
            CMD_STIMUL = 0xb3,     // set stimulation channels, magnitude and lenght 
            CMD_START_SIGNALS_32  = 0xb4,    // start transmitting 32 signals 
            CMD_FIRMWARE_UPDATE = 0xb5,     // firmware update command (data: 64 bytes block) 
            CMD_FIRMWARE_LENGTH = 0xb6,     // master device sends firmware filelength 
            CMD_FIRMWARE_RESET = 0xb7,     // reboot firmware 
            CMD_BT_DEINIT = 0xb8,     // switch off bluetooth module 
            CMD_IMP_THRESHOLD = 0xb9,     // set impedance values thresholds 
            CMD_START_SIGNALS_32x8 = 0xba,     // start transmitting 32 signals 
            CMD_SET_HI_RES_BAUDRATE = 0xbb,     // increase baudrate for hi-res transfer 
            CMD_START_TEST_HR_ = 0xbc,     // start transmitting test signals (hi-res) 
            CMD_START_TEST_HR_1 = 0xbd,     // start transmitting test signals, new mode: 500Hz transmitting mode with 2 step filter (hi-res) 
            CMD_SET_INTERFACE_93 = 0xc0,     // set device interface code to Smart93 (any event/info pack will use this interface) 
            CMD_SEND_DEVICE = 0xc1,     // query device name 
            CMD_SEND_STATE = 0xc2,     // send status-of-records (contains hardware flags) (INFO_TYPE_STATE) 
            CMD_STIMULS_START = 0xc3,     // start stimulation engine 
            CMD_STIMULS_STOP = 0xc4,     // stop stimulation engine 
            CMD_SINGLE_STIMUL = 0xc5,     // short single pulse (shortcut command, no magnitude, no associated channels, not logged) 
            CMD_STIMUL_PARAMS = 0xc6,     // set stimulation parameters
            CMD_STIMUL_PARAM = 0xc7,     // set stimulation parameter
            CMD_DOUBLE_STIMUL = 0xc8,     // double stimulant pulse (shortcut command) 
            CMD_SET_HEADER = 0xc9,     // packed string for setting recording header 
            CMD_APPEND_HEADER = 0xca,     // packed string for appending recording header 
            CMD_CANCEL_HEADER = 0xcb,     // cancel recording header 
            CMD_START_RECORD_EX = 0xcc,     // same as CMD_START_RECORD but using high resolution recording and sample rate of 400Hz 
            CMD_START_RECORD_500 = 0xcd,     // start saving signal to file at sample rate of 500Hz 
            CMD_START_RECORD_EX_500 = 0xce,     // same as CMD_START_RECORD but using high resolution recording and sample rate of 500Hz 
            CMD_SEND_INFO_32 = 0xd0,    // send extended Info (contains impedance filter flag) (type byte is returned in response) 
            CMD_SEND_INFO_2 = 0xd1,    // send info2 pack.
            CMD_SEND_FIRMWARE_VERSIONS = 0xd2, // send firmware versions for DSP and MSP 
            CMD_BFB_HI_RES_ON = 0xd3,   // set HI_RES mode on BFB module for EEG. 
            CMD_BFB_HI_RES_OFF = 0xd4,  // set HI_RES mode off BFB module for EEG. 
            CMD_SEND_INFO_64 = 0xd5,    // send info_64 pack.
            CMD_GET_WIFI_PARAMS = 0xd8, //Get WiFi params
            CMD_SET_WIFI_PARAMS = 0xd9, //Set WiFi params
            CMD_CONNECT_WIFI = 0xda,    //Connect WiFI
            CMD_DISCONNECT_WIFI = 0xdb, //Disconnect WiFi
            CMD_SET_SYMMETRIC_MODE = 0xde, // switch symmetric mode on or off
            CMD_START_SIGNALS_1000 = 0xe0,     // start transmitting 1000 Hz signals
            CMD_START_TEST_1000_ = 0xe1,     // start transmitting test signals with 1000 Hz
            CMD_START_TEST__1_1000 = 0xe2      // start transmitting test signals, new mode: 1000Hz transmitting mode with 2 step filter

        }
        
        /// <summary>
        /// Enumeration of Confirm codes
        /// </summary>
        public enum ConfirmStatus: byte
        {
            /// <summary>
            /// Read from the header status byte of a confirm packet.
            /// </summary>
            OK = 0,
            UNKNOWN = 1,
            IGNORE = 2,
            END_OF_FILES = 3, // downloading finished
            FILE_NOT_FOUND = 4,
            DISK_FULL = 5,
            TIMEOUT = 6,
            BUSY = 7,
            HEADER_OVERFLOW = 8,
            INVALID_DATA = 9,
            BLOCK_RECEIVED = 10, // FWU response received
            BLOCK_PROGRAMMED = 11, // FWU response programmed
            FIRMWARE_UPDATED = 12,
            FIRMWARE_RESETED = 13,
            PENDING = 127,
            /// <summary>
            /// 0xFF is the byte's maximum value, so it cannot collide with the other codes.
            /// </summary>
            ERROR = 0xFF
        };
    }
}
