/*
 * Abstract view-model base that creates a FeedbackSeriesChartViewModel from the given model and
 * forwards style, sampling rate, protocol, series creation, data feeding, axis position and
 * clearing calls to it. Messages raised by the chart view-model are raised again from this object,
 * so listeners subscribe here rather than to the chart. Dispose removes that relay before calling
 * the base Dispose.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Charts.Series.Feedback;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.Neurofeedback;
using System;

namespace Nordenix.Arction.Control.Feedback
{
    public abstract class FeedbackGraphBaseViewModel : BaseViewModel
    {
        public System.Windows.Input.ICommand OnLoadedCommandDef { get; set; }
        public FeedbackSeriesChartViewModel FeedbackChartViewModel { get; set; }
        /// <summary>
        /// Both this and SeriesCreated are read from the chart view-model on each access, so they
        /// follow whichever instance FeedbackChartViewModel holds at that moment.
        /// </summary>
        public int DefaultXLen => FeedbackChartViewModel.DefaultXLen;
        public bool SeriesCreated => FeedbackChartViewModel.SeriesCreated;
        public event EventHandler<string> ChartMessageHandler;

        public FeedbackGraphBaseViewModel(FeedbackControlModel model)
        {
            FeedbackChartViewModel = new FeedbackSeriesChartViewModel(model);
            // Dispose removes this subscription; until then the chart view-model holds a reference
            // to this object through the handler.
            FeedbackChartViewModel.ChartMessageHandler += _chartMessageHandler;
        }

        public void _chartMessageHandler(object sender, string e)
        {
            // The sender becomes this wrapper; the message string is passed through unchanged.
            ChartMessageHandler?.Invoke(this, e);
        }

        public void UpdateChartStyle(ChartStyleDto styleDto)
        {
            FeedbackChartViewModel.UpdateStyle(styleDto);
        }

        public void SetSamplingFrequency(double feedbackSamplingRate)
        {
            FeedbackChartViewModel.SetSamplingFrequency(feedbackSamplingRate);
        }

        public void SetNFBProtocol(NFBProtocol nFBProtocol)
        {
            FeedbackChartViewModel.SetNFBProtocol(nFBProtocol);
        }

        public void CreateSeries()
        {
            FeedbackChartViewModel.CreateSeries();
        }

        /// <summary>
        /// Unlike the other forwarding methods, the three feed methods use a null-conditional call
        /// and do nothing when FeedbackChartViewModel is null. With no await in the body, each
        /// returned Task has already finished by the time the forwarded call returns.
        /// </summary>
        public async Task FeedData(ProtocolStatistics loadedData)
        {
            FeedbackChartViewModel?.FeedData(loadedData);
        }

        public async Task FeedData(List<ProtocolStatistics> loadedData)
        {
            FeedbackChartViewModel?.FeedData(loadedData);
        }

        public async Task FeedFeedbackTrimRangeData(double start, double end)
        {
            FeedbackChartViewModel?.FeedFeedbackTrimRangeData(start, end);
        }

        public void SetXAxisPosition(double e)
        {
            // The second argument to the chart's SetXAxisPosition is always false here.
            FeedbackChartViewModel.SetXAxisPosition(e, false);
        }

        public void ClearChannelData()
        {
            FeedbackChartViewModel.ClearChannelData();
        }

        public override void Dispose()
        {
            // The null check avoids an exception if the public setter has cleared the chart
            // view-model.
            if (FeedbackChartViewModel != null)
            {
                FeedbackChartViewModel.ChartMessageHandler -= _chartMessageHandler;
            }
            base.Dispose();
        }
    }
}
