/*
 * Describes one setting change as the name of the target block settings, a property name and the
 * new value.
 */
namespace Zalbezo.CascadeProcessing
{
    public interface IPlayTimeEditableBlockSetting
    {
        string BlockSettingsName { get; set; }
        string PropertyName { get; set; }
        object Value { get; set; }
    }

}
