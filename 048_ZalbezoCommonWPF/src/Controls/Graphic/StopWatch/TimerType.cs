/*
 * Two timer kinds numbered from 1, so default(TimerType) matches neither.
 */
namespace Zalbezo.Common.WPF.Controls.Graphic.StopWatch
{
    public enum TimerType
    {
        StopWatch = 1,
        Time = 2
    }
}
