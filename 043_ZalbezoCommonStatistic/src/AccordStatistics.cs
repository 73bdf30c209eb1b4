/*
 * Exposes Accord.Statistics measures and t-tests through IStatistics, adding an iterative outlier
 * search. MarkOutliers re-sorts the remaining values each pass, picks the one farthest from their
 * mean, and removes it while that distance exceeds 1.5 times the interquartile range from
 * CalculateIQR. The t-test methods return a significance verdict and give false if the test
 * throws.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.Statistics;
using Accord.Statistics.Testing;
using Accord.Statistics.Distributions.Univariate;

namespace Zalbezo.Common.Statistic
{
	public class AccordStatistics : IStatistics
	{
		public double Mean(double[] data)
		{
			return Measures.Mean(data);
		}

		public double Median(double[] data, bool alreadySorted = false)
		{
			return Measures.Median(data, alreadySorted);
		}

		public double StandardDeviation(double[] data, double mean)
		{
			// The true flag asks Accord for the unbiased (n-1) estimate.
			return Measures.StandardDeviation(data, mean, true);
		}

		public int[] MarkOutliers(double[] data)
		{
			var pairs = data.Select((x, i) => new KeyValuePair<int, double>(i, x)).ToList();

			bool allOutliersFound = false;
			var foundOutliersIndexes = new List<int>();
			while (!allOutliersFound)
			{
				double maxDiff = 0;
				int maxIndex = -1;
				// Sorting is required because CalculateIQR splits the list by position and tells
				// Median it is already sorted.
				pairs = pairs.OrderBy(x => x.Value).ToList();
				var mean = Measures.Mean(pairs.Select(x => x.Value).ToArray());
				for (int i = 0; i < pairs.Count; i++)
				{
					double diff = Math.Abs(pairs[i].Value - mean);
					if (diff > maxDiff)
					{
						maxDiff = diff;
						maxIndex = i;
					}
				}

				var IQR = CalculateIQR(pairs);
				if (maxDiff > 1.5 * IQR)
				{
					// Key keeps the original input index, so results survive sorting and removal.
					foundOutliersIndexes.Add(pairs[maxIndex].Key);
					pairs.RemoveAt(maxIndex);
				}
				else
				{
					allOutliersFound = true;
				}
			}

			return foundOutliersIndexes.ToArray();
		}

		private static double CalculateIQR(List<KeyValuePair<int, double>> data)
		{
			// With 5 values, Q1 uses the first 2 and Q3 the last 2, leaving the middle one out.
			var Q1 = Measures.Median(data.Take(data.Count / 2).Select(x => x.Value).ToArray(), true);
			var Q3 = Measures.Median(data.Skip((data.Count + 1) / 2).Select(x => x.Value).ToArray(), true);
			return Q3 - Q1;
		}

		public bool PairedTTest(double[] sampleDifferences, double pValue)
		{
			try
			{
				Accord.Statistics.Testing.TTest test = new TTest(sampleDifferences);
				// A p-value at or below the threshold counts as significant.
				return test.PValue <= pValue;
			}
			catch (Exception e)
			{
				return false;
			}
		}

		public bool IndependentTTest(double[] samples1, double[] samples2, double pValue)
		{
			try
			{
				Accord.Statistics.Testing.TwoSampleTTest test = new TwoSampleTTest(samples1, samples2);
				return test.PValue <= pValue;
			}
			catch (Exception e)
			{
				return false;
			}
		}
	}
}
