/*
 * Declares two data holders with no behaviour of their own. NFBUpdateArgs is an event payload
 * carrying a time value, the filtered-referenced and clean sample matrices, and the protocol
 * statistics for one update. FeedbackSessionSettings holds the tunable values for a feedback
 * session, such as smoothing, trim range, normalized-range mode and recording length.
 */
using System;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.Common.DataTypes;

namespace Nordenix.CoreUtils.Neurofeedback
{
	// ReSharper disable once InconsistentNaming
	public class NFBUpdateArgs : EventArgs
	{
		public double Time { get; set; }

		public double[,] FilteredReferencedData { get; set; }

		public double[,] CleanData { get; set; }

		public ProtocolStatistics Feedbacks { get; set; }
	}

	public class FeedbackSessionSettings 
	{
		public double AbsoluteRangeStdFactor { get; set; }
		
		public double Smoothing { get; set; }
		
		public Tuple<double, double> FinalFeedbackTrimRange { get; set; }

		public NormalizedRangeMode NormalizedRangeMode { get; set; }

		public Tuple<double, double> NormalizedRangeManual { get; set; }

		public int MarginUpdateInterval { get; set; }

		public ProtocolBand SlowActivityBand { get; set; }

		public int SessionRecordingLengthSec { get; set; }
	}
}
