/*
 * Acknowledgement results, visualizer command codes and node identifiers. CmdID is uint and has
 * two unbroken runs, 0–9 and 32–40. CMD_STOP (2) and CMD_STOP_ (32) are distinct codes. NodeID
 * uses -1 for an unknown node and has no member for 4.
 */
namespace Ralvidor.Essentials.Flow
{
    public enum AckResult
    {
        OK,
        FAIL,
    };

    /// <summary>Коды команд визуализатора</summary>
    public enum CmdID : uint
    {
        CMD_1298_WRITE_REG = 0x00,
        CMD_START = 1,
        CMD_STOP = 2,
        CMD_1299_WRITE_REG = 3,
        CMD_1299_2_WRITE_REG = 4,
        CMD_GET_VERSION = 5,
        CMD_READ_FLASH_TABLE = 6,
        CMD_WRITE_FLASH_TABLE = 7,
        CMD_SET_DATE_TIME = 8,
        CMD_GET_DATE_TIME = 9,
        CMD_STOP_ = 32,
        CMD_PLAY = 33,
        CMD_ID = 34,
        CMD_WRITE = 35,
        CMD_READ = 36,
        CMD_STIMUL = 37,
        CMD_LEDS = 38,
        CMD_REG_PACKET = 39,
        CMD_WATCHDOG = 40,
    };

    public enum NodeID
    {
        NODE_UNKNOWN = -1,
        NODE_CENTRAL = 0,
        NODE_SSECG = 1,
        NODE_SSEEG = 2,
        NODE_SPO2 = 3,
        NODE_SSX = 5,
        NODE_202T = 32,
    }
}
