/*
 * Patient age groups numbered 0 to 5.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum PatientAgeGroup
    {
        Grade1 = 0,
        Grade2 = 1,
        Grade3 = 2,
        Grade4 = 3,
        Adult_10_14 = 4,
        Adult_14_Plus = 5
    }
}
