/*
 * Bundles seven application services resolved from Prism's ContainerLocator and uses them to build
 * view managers by reflection. Factory resolves every service again on each call.
 * GenerateViewManager calls Factory each time, so every view manager gets its own bundle, although
 * the services inside may still be shared instances, depending on how they are registered.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence.Interfaces;
using MelroTor.Presenter.Interfaces;
using Prism.Ioc;
using System;

namespace Nordenix.Common.WPF.Models.DocumentManagers
{
    public class NFServices
    {
        public IDataProcessingService DataProcessingService { get; set; }
        public IDocumentService DocumentService { get; set; }
        public IRecordingService RecordingService { get; set; }
        public IDeviceService DeviceService { get; set; }
        public ICommonSettingsService SettingsService { get; set; }
        public IMessageBoxService MessageBoxService { get; set; }
        public IPatientService PatientService { get; set; }

        /// <summary>
        /// Every service listed here must be registered in the container before this is called, or
        /// resolution fails.
        /// </summary>
        public static NFServices Factory()
        {
            return new NFServices()
            {
                SettingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>(),
                DataProcessingService = ContainerLocator.Current.Resolve<IDataProcessingService>(),
                RecordingService = ContainerLocator.Current.Resolve<IRecordingService>(),
                DeviceService = ContainerLocator.Current.Resolve<IDeviceService>(),
                DocumentService = ContainerLocator.Current.Resolve<IDocumentService>(),
                MessageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>(),
                PatientService = ContainerLocator.Current.Resolve<IPatientService>()
            };
        }

        public static NFViewManagerBase GenerateViewManager(Type viewManagerType)
        {
            // viewManagerType needs a public constructor that takes NFServices, otherwise
            // Activator.CreateInstance throws MissingMethodException. The result is null if the
            // type does not derive from NFViewManagerBase.
            var viewManager = Activator.CreateInstance(viewManagerType, Factory()) as NFViewManagerBase;

            return viewManager;
        }
    }
}
