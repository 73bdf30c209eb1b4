/*
 * A disposable view component that registers view manager events, or unregisters them when
 * shallUnRegister is true, and invalidates its page.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Base
{
    public interface INordenixViewComponent : IDisposable
    {
        void RegisterViewManagerEvents(bool shallUnRegister);
        void InvalidatePage();
    }
}
