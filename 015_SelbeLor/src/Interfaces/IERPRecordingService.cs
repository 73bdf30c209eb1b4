/*
 * Extends the recording service with ERP task setup (environment, stimulus presenter, settings),
 * subject clicks, cancellation status, and events for a finished modality and a completed task.
 */
using Nordenix.CoreUtils.ERPProcessing;
using MelroTor.Presenter.Interfaces;
using System;

namespace SelbeLor.Interfaces
{
    public interface IERPRecordingService:IRecordingService
    {
        event EventHandler<ERPModalityFinishedArgs> ModalityFinishedEvent;
        event EventHandler<ERPTaskCompletedArgs> TaskCompletedEvent;
        void SetTaskEnvironment(string appName, string saveDirectoryPath, IERPStimulusPresenter stim);
        void SetTaskSettings(ERPTaskSettings taskSettings);
        void SubjectClicked(object value);
        bool IsCancelled();
    }
}
