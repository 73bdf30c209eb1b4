/*
 * Program kinds: EEG, ERP or Feedback.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum ProgramType
    {
        EEG = 0,
        ERP = 1,
        Feedback = 2
    }
}
