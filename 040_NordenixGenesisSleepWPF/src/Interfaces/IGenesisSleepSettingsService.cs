/*
 * Contract for reading, writing and resetting the persisted allocated-time setting.
 */
namespace Nordenix.GenesisSleep.WPF.Interfaces;

public interface IGenesisSleepSettingsService
{
    int AllocatedTime { get; set; }

    void Reset();
}
