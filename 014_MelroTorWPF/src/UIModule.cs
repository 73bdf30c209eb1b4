/*
 * Declares a Prism module whose registration and initialization hooks are both empty.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace MelroTor.WPF
{
    public class UIModule : IModule
    {
        /// <summary>
        /// Runs after RegisterTypes and adds nothing.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
