namespace Nordenix.CoreUtils.Neurofeedback
{
    /// <summary>
    /// Represents the current state of the Neurofeedback controller/app
    /// </summary>
    public enum NFBState
    {
        /// <summary>
        /// Member order sets the values; inserting a state shifts every later value.
        /// </summary>
        Idle,
        SettingSourceInfo,
        ReadyForBaseline,
        BaselineRecording,
        BaselineAnalysis,
        ReadyForFeedback,
        FeedbackRecording,
        Paused,
        Done,
        // Phases that the controller does not go through.
        PreInfo,
        Countdown,
        Count,
        Skip,
        PauseStoppedPlayer
    }

    /// <summary>
    /// Auto is 0 and thus the default mode.
    /// </summary>
    public enum NormalizedRangeMode
    {
        Auto,
        Manual
    }


    public enum SlowActivityMethod
    {
        None,
        RealValue,
        AbsoluteValue,
        BandPower
    }
    
    public enum UsedRangeType
    {
        Auto,
        Relaxed,
        Aggressive

    }
}
