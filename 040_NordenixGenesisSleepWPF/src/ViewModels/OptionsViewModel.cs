/*
 * Backs the options window. AllocatedTime is read from and written straight to the settings
 * service, with no copy kept here. Reset restores the service's values and then raises the
 * property so the view reloads.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Prism.Commands;
using System;

namespace Nordenix.GenesisSleep.WPF.ViewModels
{
    public class OptionsViewModel : NordenixDockingComponentBase
    {
        private IGenesisSleepSettingsService _genesisSleepSettingsService;

        public DelegateCommand ResetCommand { get; }

        public int AllocatedTime
        {
            get { return _genesisSleepSettingsService.AllocatedTime; }
            set 
            { 
                _genesisSleepSettingsService.AllocatedTime = value;
                RaisePropertyChanged("AllocatedTime");
            }
        }
        public OptionsViewModel
        (
            IGenesisSleepSettingsService genesisSleepSettingsService
        ) 
        {
            _genesisSleepSettingsService = genesisSleepSettingsService;
            ResetCommand = new DelegateCommand(new Action( _resetCommandHandler ));
        }

        private void _resetCommandHandler()
        {
            _genesisSleepSettingsService.Reset();
            // This is needed because Reset changes the value inside the service, which raises no
            // change on this view model.
            RaisePropertyChanged("AllocatedTime");
        }

        public override string Header
        {
            get { return "Options"; }
        }
    }
}
