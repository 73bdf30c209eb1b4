/*
 * Maps a docking-document identifier to its view model type and builds an instance of that type.
 * An identifier matches either a NavigationController constant or the class name, so the dashboard
 * navigation key and "DashboardViewModel" give the same type. Any other identifier throws
 * ArgumentException.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.GenesisSleep.WPF.Controllers;
using System;

namespace Nordenix.GenesisSleep.WPF.ViewModels.Base
{
    public class GenesisSleepDocumentFactory
    {
        public static Type GetViewModelType(string typeIdentifier)
        {
            if (typeIdentifier == NavigationController.NavigateToDashboard || typeIdentifier == typeof(DashboardViewModel).Name)
            {
                return typeof(DashboardViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToOptions || typeIdentifier == typeof(OptionsViewModel).Name)
            {
                return typeof(OptionsViewModel);
            }

            throw new ArgumentException(typeIdentifier + " is not an identifier of any NordenixDockingComponentBase type");
        }

        public static IDockingComponent Create(string typeIdentifier)
        {
            var vmType = GetViewModelType(typeIdentifier);
            return Create(vmType);
        }

        public static IDockingComponent Create(Type type)
        {
            // Activator.CreateInstance builds the object; if it is not an IDockingComponent, an
            // Exception is thrown rather than null being returned.
            if (Activator.CreateInstance(type) is not IDockingComponent dockingComponent)
            {
                throw new Exception(type.Name + " is not of type NordenixDockingComponentBase");
            }

            return dockingComponent;
        }
    }
}
