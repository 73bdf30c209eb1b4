/*
 * Backs the settings interface with the user-scoped application Settings; each write is saved at
 * once, so AllocatedTime persists across runs, and Reset restores its declared default of 15.
 */
using Nordenix.GenesisSleep.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.Properties;

namespace Nordenix.GenesisSleep.WPF.Services;

public class GenesisSleepSettingsService : IGenesisSleepSettingsService
{
    public int AllocatedTime
    {
        get => Settings.Default.AllocatedTime;
        set
        {
            Settings.Default.AllocatedTime = value;
            Settings.Default.Save();
        }
    }

    public void Reset()
    {
        Settings.Default.Reset();
    }
}
