/*
 * Byte codes carried in the first byte of EEG-source messages. Single-byte 0x00 and 0x01 are left
 * free for exit and heartbeat.
 */
namespace Zalbezo.Common.IPC
{
    public enum EEGSourceIPCMessageCodes : byte
    {
        Resolved = 2,
        Start = 3,
        EEGStream = 4,
        Pause = 5,
        Resume = 7,
        LoginResult = 8,
        StartImpedance = 9,
        ImpedanceStream = 16,
        Detect = 161,
        DetectResult = 162,
        GetLabels = 163,
        Labels = 164
    }
}
