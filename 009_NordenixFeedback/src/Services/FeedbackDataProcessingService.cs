/*
 * Keeps the feedback app's EEG processing settings: filtering, montage, sLORETA and power-map
 * options, plus the selected feedback filter type and session type. The constructor fills every
 * option set with a default, so the properties are usable as soon as the service exists. Montage
 * options go through DeepCopy both when stored by SetMontageOptions and when handed out by
 * GetFilteringAndMontageOptions, so callers work on their own copy. Filtering options are handed
 * out as the stored instance. The filter and session types are plain fields with getters and
 * setters.
 */
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Models;
using MelroTor.Scenarios.DataProcessing;
using Nordenix.Feedback.Interfaces;
using System;

namespace Nordenix.Feedback.Services
{
    public class FeedbackDataProcessingService : IFeedbackDataProcessingService
    {
        #region Private Variables

        private FeedbackEEGFilterType _feedbackEEGFilterType;
        private FeedbackEEGSessionType _feedbackEEGSessionType;

        #endregion

        #region Events

        public event EventHandler FilteringOptionsChangedEvent;
        public event EventHandler MontageOptionsChangedEvent;
        public event EventHandler ScrollTypeOptionsChangedEvent;
        public event EventHandler SubLoretaOptionsChangedEvent;
        public event EventHandler PowerMapOptionsChangedEvent;

        #endregion

        #region Constructors

        public FeedbackDataProcessingService()
        {
            // Filtering starts from the library's default filtering options.
            FilteringOptions = BasicFilteringOptions.DefaultOptions();

            // Goes through SetMontageOptions rather than assigning the property, so the stored
            // montage is a DeepCopy of this literal, the same as any later montage the service is
            // given. The default is an average-reference montage that includes HR and shows both
            // channel views A and B.
            SetMontageOptions(new MontageOptions()
            {
                MontageType = MontageType.AverageReference,
                OutputSetting = new MontageOutputSetting()
                {
                    IncludeHR = true,
                    OutputView = ChannelViewType.ViewAAndB
                }
            });

            SubLoretaOptions = new SubLoretaOptions();

            // Power maps default to log amplitude as the spectral variable.
            PowerMapOptions = new PowerMapOptions()
            {
                Type = Zalbezo.Common.DataTypes.Enums.PowerSpectralVariableType.LogAmplitude
            };
        }

        #endregion

        #region Public Properties

        public MontageOptions MontageOptions { get; private set; }

        public PowerMapOptions PowerMapOptions { get; private set; }

        public SubLoretaOptions SubLoretaOptions { get; private set; }

        public BasicFilteringOptions FilteringOptions { get; private set; }

        #endregion

        #region Public Actions

        public void SetMontageOptions(MontageOptions options)
        {
            // The caller's object is not stored, so later edits to it do not reach MontageOptions.
            MontageOptions = options.DeepCopy();
        }

        /// <summary>
        /// Pairs the current filtering and montage settings into one object for the polygraph
        /// display.
        /// </summary>
        public PolyGraphFilteringAndMontageOptions GetFilteringAndMontageOptions()
        {
            // Used as is, with no copy, unlike the montage settings below.
            var filteringSettings = FilteringOptions;

            // Copied so that a caller editing the returned montage does not change the stored
            // MontageOptions.
            var montageSettings = MontageOptions.DeepCopy();

            return new PolyGraphFilteringAndMontageOptions()
            {
                FilteringSettings = filteringSettings,
                MontageSettings = montageSettings
            };
        }

        public void UpdateByPassingOption(bool isByPassing)
        {
        }

        #endregion

        #region IDocumentService Public Actions        

        public void SetFilteringOptions(BasicFilteringOptions options)
        {
        }

        public void SetPowerMapOptions(PowerMapOptions options)
        {
        }

        public void SetSubLoretaOptions(SubLoretaOptions options)
        {
        }

        /// <summary>
        /// Stays at the enum's default value until SetFeedbackEEGFilterType is called; the session
        /// type below behaves the same way.
        /// </summary>
        public FeedbackEEGFilterType GetFeedbackEEGFilterType()
        {
            return _feedbackEEGFilterType;
        }

        public void SetFeedbackEEGFilterType(FeedbackEEGFilterType feedbackEEGFilterType)
        {
            _feedbackEEGFilterType = feedbackEEGFilterType;
        }

        public FeedbackEEGSessionType GetFeedbackEEGSessionType()
        {
            return _feedbackEEGSessionType;
        }

        public void SetFeedbackEEGSessionType(FeedbackEEGSessionType feedbackEEGSessionType)
        {
            _feedbackEEGSessionType = feedbackEEGSessionType;
        }

        #endregion
    }
}
