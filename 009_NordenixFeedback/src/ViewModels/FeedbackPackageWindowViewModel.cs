/*
 * View model for a dialog that edits a feedback package: its name, its description and a list of
 * measure rows, each with a weight. An existing package is loaded by pairing Measures[i] with
 * Weights[i]. Add and edit open a modal MeasureWindow; on confirmation, a new row is appended or
 * the edited row's measure is replaced. OK builds a new FeedbackPackage from the rows and
 * validates it. On failure it shows the error and leaves the dialog open. On success it stores the
 * package, sets IsConfirmed and closes the window, which is passed as the command parameter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Feedback.Views;
using Prism.Commands;
using System.Windows;

namespace Nordenix.Feedback.ViewModels
{
    public class FeedbackPackageWindowViewModel : NordenixCommonDocumentComponent<Nordenix.Common.WPF.Models.ViewManagers.Base.NFViewManagerBase>
    {
        private IAppService _appService;

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged();
            }
        }

        public FeedbackPackage FeedbackPackage { get; set; }
        public bool IsConfirmed { get; private set; }

        public ObservableCollection<FeedbackPackageMeasureModel> FeedbackPackageMeasureModels { get; }

        /// <summary>
        /// Passing a null package opens an empty dialog.
        /// </summary>
        public FeedbackPackageWindowViewModel(IAppService appService, FeedbackPackage feedbackPackage)
        {
            _appService = appService;

            AddMeasureCommand = new DelegateCommand(_addMeasureCommandHandler);
            OkCommand = new DelegateCommand<Window>(_okCommandHandlerWindow);
            CloseCommand = new DelegateCommand<Window>(_closeCommandHandlerWindow);
            EditMeasureCommand = new DelegateCommand<FeedbackPackageMeasureModel>(_editCommandHandler);
            RemoveMeasureCommand = new DelegateCommand<FeedbackPackageMeasureModel>(_removeMeasure);

            FeedbackPackageMeasureModels = new ObservableCollection<FeedbackPackageMeasureModel>();

            if (feedbackPackage != null)
                _loadFeedback(feedbackPackage);
        }

        private void _loadFeedback(FeedbackPackage feedbackPackage)
        {
            Name = feedbackPackage.Name;
            Description = feedbackPackage.Description;
            // The loop is bounded by Measures.Count and indexes Weights with the same index, so
            // Weights must have at least as many entries as Measures.
            for (var i = 0; i < feedbackPackage.Measures.Count; i++)
            {
                FeedbackPackageMeasureModels.Add(new FeedbackPackageMeasureModel(feedbackPackage.Measures[i], feedbackPackage.Weights[i]));
            }
            RaisePropertyChanged(nameof(FeedbackPackageMeasureModels));
        }

        private void _openMeasureWindow()
        {
            _openMeasureWindow(null);
        }

        private void _openMeasureWindow(FeedbackPackageMeasureModel feedbackPackageMeasureModel)
        {
            // With no row to edit, a null measure is passed, meaning a new measure.
            var vm = new MeasureWindowViewModel(feedbackPackageMeasureModel?.Measure);
            var wnd = new MeasureWindow { DataContext = vm };
            // ShowDialog blocks until the window closes, so IsConfirmed is read only after the
            // user has finished.
            wnd.ShowDialog();

            if (!vm.IsConfirmed)
                return;

            if (feedbackPackageMeasureModel == null)
            {
                // The first measure added to an empty list gets weight 100 and every later one
                // gets 0; for example, adding two measures to an empty package gives weights 100
                // and 0.
                var count = FeedbackPackageMeasureModels.Count;
                FeedbackPackageMeasureModels.Add(
                    new FeedbackPackageMeasureModel(vm.SelectedTemplateItem.MeasureBaseViewModel.Measure,
                    count == 0 ? 100 : 0));
            }
            else
            {
                // The edit is applied only to a row that is still in the collection; otherwise the
                // result is dropped.
                if (FeedbackPackageMeasureModels.IndexOf(feedbackPackageMeasureModel) < 0)
                    return;
                // The measure is replaced in place and the row keeps its weight.
                feedbackPackageMeasureModel.Measure = vm.SelectedTemplateItem.MeasureBaseViewModel.Measure;
            }
        }

        private void _addMeasureCommandHandler()
        {
            _openMeasureWindow();
        }
        private void _editCommandHandler(FeedbackPackageMeasureModel feedbackPackageMeasureModel)
        {
            _openMeasureWindow(feedbackPackageMeasureModel);
        }
        private void _removeMeasure(FeedbackPackageMeasureModel feedbackPackageMeasureModel)
        {
            // Removing a row that is not in the collection does nothing.
            FeedbackPackageMeasureModels.Remove(feedbackPackageMeasureModel);
        }

        public DelegateCommand AddMeasureCommand { get; }

        private void _okCommandHandlerWindow(Window window)
        {
            // Weights and measures are both taken in row order, so index i in each list refers to
            // the same row.
            var weights = FeedbackPackageMeasureModels.Select(m => m.Weight).ToList();
            var feedbackPackage = new FeedbackPackage
            {
                Name = Name,
                Description = Description,
                Measures = FeedbackPackageMeasureModels.Select(m => m.Measure).ToList(),
                Weights = weights
            };

            var result = feedbackPackage.Validate();
            // On failure, FeedbackPackage and IsConfirmed are left unchanged and the window stays
            // open.
            if (!result.IsSuccessful)
            {
                MessageBoxService.ShowError(result.Information);
                return;
            }

            FeedbackPackage = feedbackPackage;
            IsConfirmed = true;

            _closeWindow(window);
        }

        public DelegateCommand<Window> OkCommand { get; }

        private void _closeCommandHandlerWindow(Window window)
        {
            _closeWindow(window);
        }

        private void _closeWindow(Window window)
        {
            // A null window is skipped rather than closed.
            window?.Close();
        }

        public DelegateCommand<Window> CloseCommand { get; }

        public DelegateCommand<FeedbackPackageMeasureModel> EditMeasureCommand { get; }
        public DelegateCommand<FeedbackPackageMeasureModel> RemoveMeasureCommand { get; }
    }
}
