/*
 * Backs a dialog that creates or edits one neurofeedback measure. Nine templates each pair a
 * measure-specific view model with a template name. Given an existing measure, the template whose
 * measure type matches is selected and filled from a MeasureLoadModel; otherwise the first
 * template is selected. OK copies Name and Description into the selected measure and asks its view
 * model to build it. The dialog closes with IsConfirmed set only if that build succeeds, so
 * callers read IsConfirmed after the window closes.
 */
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Nordenix.Feedback.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System.Collections.ObjectModel;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.PowerRatioBandSelectionViewModels;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.CoherenceMeasureViewModels;
using Nordenix.Feedback.Controllers;
using System.Windows.Controls;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using System.Diagnostics;
using Prism.Ioc;

namespace Nordenix.Feedback.ViewModels
{
    public class MeasureWindowViewModel : NordenixCommonDocumentComponent<NFViewManagerBase>
    {

        private TemplateItem _selectedTemplateItem;
        private string _name;
        private string _description;

        public DelegateCommand<Window> OkCommand { get; }
        public DelegateCommand<Window> CloseCommand { get; }
        public DelegateCommand InfoButtonCommand { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        /// <summary>
        /// The order matters: the first entry is the default selection when no measure is loaded.
        /// </summary>
        public ObservableCollection<TemplateItem> Templates { get; }

        public List<string> SelectedItems { get; private set; }
        public TemplateItem SelectedTemplateItem
        {
            get => _selectedTemplateItem;
            set
            {
                _selectedTemplateItem = value;
                RaisePropertyChanged(nameof(SelectedTemplateItem));
            }

        }

        public MeasureWindowViewModel(MeasureBase measure)
        {
            OkCommand = new DelegateCommand<Window>(_okCommandHandlerWindow);
            CloseCommand = new DelegateCommand<Window>(_closeCommandHandlerWindow);
            InfoButtonCommand = new DelegateCommand(_infoButtonCommandHandler);

            SelectedItems = new List<string>();
            // Only the two coherence view models receive the MessageBoxService.
            Templates = new ObservableCollection<TemplateItem>
            {
                new TemplateItem(new SurfaceBandPowerSelectionViewModel(), "SurfaceBandPowerTemplate"),
                new TemplateItem(new SurfacePowerRatioBandSelectionViewModel(), "SurfacePowerRatioTemplate"),
                new TemplateItem(new SurfaceCoherenceMeasureViewModel(MessageBoxService), "SurfaceCoherenceTemplate"),
                new TemplateItem(new SurfaceSlowActivityViewModel(), "SurfaceSlowActivityTemplate"),

                new TemplateItem(new SourceBandPowerSelectionViewModel(), "SourceBandPowerTemplate"),
                new TemplateItem(new SourcePowerRatioBandSelectionViewModel(), "SourcePowerRatioTemplate"),
                new TemplateItem(new SourceCoherenceMeasureViewModel(MessageBoxService), "SourceCoherenceTemplate"),
                new TemplateItem(new SourceSlowActivityViewModel(), "SourceSlowActivityTemplate"),

                new TemplateItem(new PACMeasureViewModel(), "PACTemplate"),
            };

            // isLoaded stays false when measure is null or when no template has a matching type,
            // and in both cases Templates[0] is selected.
            var isLoaded = false;
            if (measure != null)
            {
                isLoaded = _loadMeasure(measure);
            }

            if (isLoaded == false)
                SelectedTemplateItem = Templates[0];

        }

        private void _infoButtonCommandHandler()
        {
            // InfoPath comes from the selected template's view model; a null or empty path shows
            // an error instead of opening anything.
            var infoPath = SelectedTemplateItem.MeasureBaseViewModel.InfoPath;
            if (string.IsNullOrEmpty(infoPath))
            {
                MessageBoxService.ShowError("No information available for this measure type.");
                return;
            }
            //Activate the page.
            var ps = new ProcessStartInfo(infoPath)
            {
                UseShellExecute = true,
                Verb = "open"
            };
            // With UseShellExecute, the shell opens the path with whatever program is associated
            // with it.
            Process.Start(ps);
        }


        /// <summary>
        /// Set to true only in the OK handler, after SetMeasure succeeds.
        /// </summary>
        public bool IsConfirmed { get; private set; } = false;

        private bool _loadMeasure(MeasureBase measure)
        {
            // Each template's view model already holds a Measure instance, and the first one whose
            // Type equals the incoming measure's Type is chosen.
            var measureTemplate = Templates.Where(t => t.MeasureBaseViewModel.Measure.Type == measure.Type).FirstOrDefault();
            if (measureTemplate == null)
            {
                return false;
            }

            SelectedTemplateItem = measureTemplate;

            MeasureLoadModel model = new MeasureLoadModel();
            // Uptrain true maps to Uptrain and false to Downtrain.
            model.TrainingType = measure.Uptrain ? Models.Enums.TrainingType.Uptrain : Models.Enums.TrainingType.Downtrain;

            // These type checks are independent ifs, not else-ifs. A measure matching more than
            // one would have Band1 and the site fields overwritten by the later checks.
            if (measure is BandPowerMeasure bandPowerMeasure)
            {
                model.Band1 = bandPowerMeasure.Band;
                model.Items = bandPowerMeasure.Sites;
            }

            if (measure is PowerRatioMeasure powerRatioMeasure)
            {
                model.Band1 = powerRatioMeasure.Band1;
                model.Band2 = powerRatioMeasure.Band2;
                model.Items = powerRatioMeasure.Sites;
            }

            if (measure is ConnectivityMeasure coherenceMeasure)
            {
                model.Band1 = coherenceMeasure.Band;
                model.SitePairs = coherenceMeasure.Pairs;
                model.ConnectivityType = coherenceMeasure.ConnectivitySetting;
            }

            if (measure is SlowActivityMeasureBase sourceSlowActivityMeasure)
            {
                model.Band1 = sourceSlowActivityMeasure.Band;
                model.Items = sourceSlowActivityMeasure.Sites;
                model.SlowActivityMethod = sourceSlowActivityMeasure.Method;
            }

            if (measure is PACMeasure pacMeasure)
            {
                // PAC has no band object, so its low and high frequencies become the band limits;
                // for example, FLow 4 and FHigh 8 give Band1 with FMin 4 and FMax 8.
                model.Band1 = new ProtocolBand() { FMin = pacMeasure.FLow, FMax = pacMeasure.FHigh };
                model.Items = pacMeasure.ROIs;
            }

            // SelectedTemplateItem was set to the matched template above, so the model reaches the
            // view model whose type fits it.
            SelectedTemplateItem.MeasureBaseViewModel.Load(model);
            Name = measure.Name;
            Description = measure.Description;
            return true;
        }

        private void _okCommandHandlerWindow(Window window)
        {
            // Name and Description are written into the measure before SetMeasure, so the built
            // measure carries the user's text.
            SelectedTemplateItem.MeasureBaseViewModel.Measure.Name = Name;
            SelectedTemplateItem.MeasureBaseViewModel.Measure.Description = Description;
            var result = SelectedTemplateItem.MeasureBaseViewModel.SetMeasure();
            // On failure the error is shown, IsConfirmed stays false and the window remains open
            // for corrections.
            if (!result.IsSuccessful)
            {
                MessageBoxService.ShowError(result.Information);
                return;
            }

            IsConfirmed = true;
            _closeWindow(window);

        }
        private void _closeCommandHandlerWindow(Window window)
        {
            _closeWindow(window);
        }

        private void _closeWindow(Window window)
        {
            // A null window parameter is tolerated and simply does nothing.
            window?.Close();

        }


    }
}
