/*
 * Lists evaluation task categories with fixed numeric values; None (0) means no category.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EvalTaskCategory
    {
        None = 0,
        Auditory_Attention = 1,
        Visual_Attention = 2,
        Auditory_Memory = 3,
        Reading_Memory = 4,
        Working_Memory = 5,
        Problem_Solving = 6,
        TBI_Analysis = 7
    }
}
