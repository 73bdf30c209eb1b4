/*
 * Reads nested per-feedback, per-measure baseline and session ranges from a binary stream, and
 * prints each measure as a score with its two ranges. The stream holds a feedback count, then a
 * measure count for each feedback, then four doubles for each measure.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBProtocolStatistics : List<NFBFeedbackStatistics>
	{
		/// <summary>
		/// The count only presizes the list; Deserialize adds the entries.
		/// </summary>
		public NFBProtocolStatistics(int nFeedback) : base(nFeedback) { }


		public static NFBProtocolStatistics Deserialize(BinaryReader reader)
		{
			int nFeedback = reader.ReadInt32();
			var statistics = new NFBProtocolStatistics(nFeedback);
			for (int i = 0; i < nFeedback; i++)
			{
				statistics.Add(NFBFeedbackStatistics.Deserialize(reader));
			}
			return statistics;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (var fbS in this)
			{
				sb.Append(fbS.ToString());
			}
			return sb.ToString();
		}
	}

	public class NFBFeedbackStatistics : List<NFBMeasureStatistics>
	{
		public NFBFeedbackStatistics(int nMeasure) : base(nMeasure) { }

		public static NFBFeedbackStatistics Deserialize(BinaryReader reader)
		{
			int nMeasure = reader.ReadInt32();
			var statistics = new NFBFeedbackStatistics(nMeasure);
			for (int i = 0; i < nMeasure; i++)
			{
				statistics.Add(NFBMeasureStatistics.Deserialize(reader));
			}
			return statistics;
		}


		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (NFBMeasureStatistics measureS in this)
			{
				sb.Append(measureS);
			}
			return sb.ToString();
		}
	}

	public class NFBMeasureStatistics
	{
		public System.Tuple<double, double> BaselineRange { get; set; }

		public System.Tuple<double, double> SessionRange { get; set; }

		public static NFBMeasureStatistics Deserialize(BinaryReader reader)
		{
			// Order within a measure: baseline min, baseline max, session min, session max.
			double blMin = reader.ReadDouble();
			double blMax = reader.ReadDouble();

			double SessMin = reader.ReadDouble();
			double SessMax = reader.ReadDouble();

			return new NFBMeasureStatistics
			{
				BaselineRange = new System.Tuple<double, double>(blMin, blMax),
				SessionRange = new System.Tuple<double, double>(SessMin, SessMax)
			};

		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			// Scores where the session midpoint falls in the baseline range, clamped to 0–100:
			// baseline [2, 6] and session [3, 5] give midpoint 4 and a score of 50. With equal
			// baseline bounds the midpoint is either at or above the max or below the min, so the
			// division is never reached.
			double score = 0;
			double sessionMean = (SessionRange.Item1 + SessionRange.Item2) / 2.0;

			if (sessionMean >= BaselineRange.Item2)
			{
				score = 100;
			}
			else if (sessionMean < BaselineRange.Item1)
			{
				score = 0;
			}
			else
			{
				score = 100 * (sessionMean - BaselineRange.Item1) / (BaselineRange.Item2 - BaselineRange.Item1);
			}

			sb.AppendLine(string.Format("Score: {0:F1}, Baseline: [{1:F2}-{2:F2}], Session: [{3:F2}-{4:F2}]", score, BaselineRange.Item1, BaselineRange.Item2, SessionRange.Item1, SessionRange.Item2));
			return sb.ToString();
		}
	}
}
