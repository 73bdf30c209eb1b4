using System;
using Nordenix.Common.WPF.Models.Enums;

namespace SelbeLor.Models.Studies;

/// <summary>
/// Contains the information about a task that is not analysed.
/// </summary>
public class TaskStudy
{
    /// <summary>
    /// Task's type.
    /// </summary>
    public ERPTaskType TaskType { get; set; }

    /// <summary>
    /// When the task was recorded.
    /// </summary>
    public DateTime RecordedOn { get; set; }

    /// <summary>
    /// Number of go for visual.
    /// </summary>
    public int NumberOfGo { get; set; }

    /// <summary>
    /// Number of no go for visual.
    /// </summary>
    public int NumberOfNoGo { get; set; }

    /// <summary>
    /// Average reaction time for visual task.
    /// </summary>
    public double AverageReactionTime { get; set; }

    /// <summary>
    /// Standard deviation of reaction time for visual task.
    /// </summary>
    public double StdReactionTime { get; set; }

    /// <summary>
    /// Correct percentage for visual task.
    /// </summary>
    public double CorrectPercentage { get; set; }

    /// <summary>
    /// The _Audio and _Visual values are read only for Mixed tasks, through the getters below.
    /// </summary>
    public double AverageReactionTime_Audio { get; set; }

    public double StdReactionTime_Audio { get; set; }

    public double CorrectPercentage_Audio { get; set; }

    public double AverageReactionTime_Visual { get; set; }

    public double StdReactionTime_Visual { get; set; }

    public double CorrectPercentage_Visual { get; set; }

    /// <summary>
    /// Gets the value for one modality of a Mixed task; a null taskType, or any non-Mixed task,
    /// returns the combined value.
    /// </summary>
    public double GetAverageReactionTime(ERPTaskType? taskType = null)
    {
        // For a non-Mixed task the argument is ignored, so Audio on a Visual task still returns
        // AverageReactionTime.
        if (TaskType != ERPTaskType.Mixed || taskType == null)
            return AverageReactionTime;

        return taskType switch
        {
            ERPTaskType.Audio => AverageReactionTime_Audio,
            ERPTaskType.Visual => AverageReactionTime_Visual,
            ERPTaskType.Mixed => AverageReactionTime,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Follows the same rules as GetAverageReactionTime, applied to the standard deviation.
    /// </summary>
    public double GetStdReactionTime(ERPTaskType? taskType = null)
    {
        if (TaskType != ERPTaskType.Mixed || taskType == null)
            return StdReactionTime;

        return taskType switch
        {
            ERPTaskType.Audio => StdReactionTime_Audio,
            ERPTaskType.Visual => StdReactionTime_Visual,
            ERPTaskType.Mixed => StdReactionTime,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Follows the same rules as GetAverageReactionTime, applied to the correct percentage.
    /// </summary>
    public double GetCorrectPercentage(ERPTaskType? taskType = null)
    {
        if (TaskType != ERPTaskType.Mixed || taskType == null)
            return CorrectPercentage;

        return taskType switch
        {
            ERPTaskType.Audio => CorrectPercentage_Audio,
            ERPTaskType.Visual => CorrectPercentage_Visual,
            ERPTaskType.Mixed => CorrectPercentage,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
