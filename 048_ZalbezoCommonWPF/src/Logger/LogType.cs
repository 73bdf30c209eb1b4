/*
 * Four log message kinds. Normal is zero, which makes it the default.
 */
namespace Zalbezo.Common.WPF.Logger
{
    public enum LogType
    {
        Normal = 0,
        Warn = 1,
        Error = 2,
        Success = 3
    }
}
