using RalvidorInterface.Helpers;
using System.Text;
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
            // Device and file texts of Ralvidor.Essentials are in code page 1251.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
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
