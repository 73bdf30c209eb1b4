using System;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Evaluation
{
  public class EvalTask
  {
    /// <summary>
    /// AudioRecording starts empty rather than null, but Recordings starts null until it is
    /// assigned.
    /// </summary>
    public EvalTask ()
    {
      AudioRecording = new List<byte>();
    }

    public Int32 Id { get; set; }

    /// <summary>
    /// Task name e.g. Listening Comprehension (Male Voice)
    /// </summary>
    public String Name { get; set; }

    public EvalTaskType Type { get; set; }

    /// <summary>
    /// Task duration in seconds
    /// </summary>
    public Int32 DurationSeconds { get; set; }

    /// <summary>
    /// Path to the RTF format stimulus file
    /// </summary>
    public String RtfFilePath { get; set; }

    /// <summary>
    /// Path to the sound stimulus file
    /// </summary>
    public String SoundFilePath { get; set; }

    /// <summary>
    /// Path to the image file used for Image Ravens test
    /// </summary>
    public String ImageRavenFilePath { get; set; }

    public String PrintFilePath { get; set; }

    public Boolean SaveEEG { get; set; }

    /// <summary>
    /// EEG data recorded during the task | unit: microvolts
    /// </summary>
    public Dictionary<Int32, List<Double>> Recordings { get; set; }

    /// <summary>
    /// Raw audio bytes, which Reset replaces with a new empty list.
    /// </summary>
    public List<byte> AudioRecording { get; set; }

    public Int32 ScoreCorrect { get; set; }

    public Int32 ScoreWrong { get; set; }

    public Int32 ScoreMissed { get; set; }
    /// <summary>
    /// The task score. 
    /// 
    /// For Paragraph Listening or Readings Memory tasks this is the calculated auto score.
    /// </summary>
    public Decimal ScoreTotal { get; set; }

	  public Int32 ScoreDigits { get; set; }

    /// <summary>
    /// Total time spent solving problems, milliseconds
    /// </summary>
    public Int64 ScoreTotalTimeMs { get; set; }

    /// <summary>
    /// Only the four out-loud memory tasks record audio; the silent and encoding variants return
    /// false.
    /// </summary>
    public Boolean IsAudioRecordingTask()
    {
      switch ( Type ) 
      {
        case EvalTaskType.Auditory_Memory_DR_Outloud:
        case EvalTaskType.Auditory_Memory_IR_Outloud:
        case EvalTaskType.Reading_Memory_DR_Outloud:
        case EvalTaskType.Reading_Memory_IR_Outloud:
          return true;

        default:
          return false;
      }
    }

    /// <summary>
    /// Reset sets Recordings to null but gives AudioRecording a new empty list, so code that reads
    /// Recordings after a reset must handle null.
    /// </summary>
    public void Reset ()
    {
      Recordings = null;
      AudioRecording = new List<byte>();
      ScoreCorrect = 0;
      ScoreWrong = 0;
      ScoreMissed = 0;
      ScoreTotal = 0m;
	    ScoreDigits = 0;
      ScoreTotalTimeMs = 0; 
    }

    /// <summary>
    /// Any task type not listed here, such as encoding or silent memory tasks, gets an empty
    /// string.
    /// </summary>
    public String GetScoreAsText()
    {
      String text = String.Empty;
      switch ( Type )
      {
        case EvalTaskType.Auditory_Memory_IR_Outloud:
        case EvalTaskType.Auditory_Memory_DR_Outloud:
        case EvalTaskType.Reading_Memory_IR_Outloud:
        case EvalTaskType.Reading_Memory_DR_Outloud:
          text = "Total score: " + Convert.ToString( ScoreTotal );
          break;

        case EvalTaskType.Auditory_Attention:
        case EvalTaskType.Visual_Attention:
          text = String.Format( "Correct #: {0}, Missed #: {1}, Wrong #: {2}", ScoreCorrect, ScoreMissed, ScoreWrong );
          break;

        case EvalTaskType.Working_Memory:
          text = "Total score: " + Convert.ToString( ScoreTotal ) + ", Digit #: " + Convert.ToString( ScoreDigits );
          break;

        case EvalTaskType.Problem_Solving:
          // Time is shown in seconds, for example 12500 ms is shown as 12.5.
          text = String.Format( "Total score: {0}, Time: {1}", ScoreTotal, (double) ScoreTotalTimeMs / 1000 );
          break;
      }

      return text;
    }
  }
}
