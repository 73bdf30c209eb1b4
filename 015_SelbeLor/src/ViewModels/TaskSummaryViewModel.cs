/*
 * Turns a TaskSummary into display-ready strings and counts for a task summary panel. All values
 * are assigned once in the constructor and raise no change notifications, so later changes to the
 * source summary are not reflected. VideoText is recomputed from VideoPath and VideoOffset on each
 * read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Nordenix.CoreUtils.DataProcessing;
using Prism.Mvvm;

namespace SelbeLor.ViewModels;

public class TaskSummaryViewModel : BindableBase
{
    public string RecordLength { get; set; }
    public string RecordedOn { get; set; }
    public int NumberOfModalities { get; set; }
    public string Notch { get; set; }
    public string IsBandpassEnabled { get; set; }
    public string Frequencies { get; set; }
    public string NumberOfGo_NoGo { get; set; }
    public string TaskScheme { get; set; }
    public string IsWarningStimEnabled { get; set; }
    public string IsRippleEffectEnabled { get; set; }
    public int OddballPeriod { get; set; }
    public string VideoPath { get; set; }  
    public double VideoOffset { get; set; }
    /// <summary>
    /// For example, VideoPath "clips\run1.mp4" with offset 2.5 gives "run1, 2.5s"; the offset is
    /// formatted with the current culture.
    /// </summary>
    public string VideoText => Path.GetFileNameWithoutExtension(VideoPath) + ", " + VideoOffset+ "s";      


    public TaskSummaryViewModel(TaskSummary taskSummary)
    {

        // A null summary leaves the strings null and the numbers zero, so VideoText then reads ",
        // 0s".
        if (taskSummary == null)
            return;

        RecordLength = taskSummary.RecordLength + " sec.";
        // Invariant culture keeps the date text the same on every machine locale.
        RecordedOn = taskSummary.RecordedOn.ToString(CultureInfo.InvariantCulture);
        NumberOfModalities = taskSummary.TaskData.ModalityResults.Count;
        // Go results are counted first; for example, 3 Go and 2 non-Go results give "3 / 2".
        NumberOfGo_NoGo = (taskSummary.TaskData.ModalityResults.Count(x => x.Go)) + " / " +
         taskSummary.TaskData.ModalityResults.Count(x => !x.Go);
        TaskScheme = string.IsNullOrEmpty(taskSummary.TaskScheme) ? "Unknown" : taskSummary.TaskScheme;
        // Tri-state mapping: no value gives "Unknown", true gives "Enabled" and false gives
        // "Disabled".
        IsWarningStimEnabled = !taskSummary.IsWarningStimEnabled.HasValue ?
         "Unknown" : taskSummary.IsWarningStimEnabled.Value ? "Enabled" : "Disabled";
        IsRippleEffectEnabled = !taskSummary.IsRippleEffectEnabled.HasValue ?
         "Unknown" : taskSummary.IsRippleEffectEnabled.Value ? "Enabled" : "Disabled";
        VideoPath = taskSummary.VideoPath;
        VideoOffset = taskSummary.VideoOffset;
    }
}
