using RalvidorInterface.Helpers;
using System.Windows;

namespace RalvidorInterface
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a field so the single-instance check stays alive for the whole lifetime of the
        /// application.
        /// </summary>
        private RalvidorInterfaceSecondInstancePrevent _instancePrevent;
       
        public App()
        {
            _instancePrevent = new RalvidorInterfaceSecondInstancePrevent(
               @"{RalvidorInterfaceGUID1}",
               @"{RalvidorInterfaceGUID2}",
               this);
            // Runs in the constructor so a second launch is handled before the main window is
            // created.
            _instancePrevent.CheckSecondInstance();           
        }
    }
}
