/*
 * Minimal view contract with a single InvalidatePage call, which IDockingComponent inherits.
 */
namespace Nordenix.Common.WPF.ViewModels.Base
{
    public interface IViewComponent
    {
        void InvalidatePage();
    }
}
