/*
 * Holds a single selected area index, with a factory for the default of zero and a copy method
 * that returns a separate instance carrying the same index.
 */
namespace Nordenix.Common.Scenarios.DataProcessing
{
    public class SubLoretaOptions
    {
        public int SelectedAreaIndex { get; set; }

        public static SubLoretaOptions GetDefaultOptions()
        {
            return new SubLoretaOptions()
            {
                SelectedAreaIndex = 0,
            };
        }

        public SubLoretaOptions DeepCopy()
        {
            return new SubLoretaOptions()
            {
                SelectedAreaIndex = SelectedAreaIndex,
            };
        }
    }
}
