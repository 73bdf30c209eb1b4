/*
 * Implements INFBCalculation without reading any signal. It sleeps for fixed times and returns
 * fixed labels, fixed [0, 1] statistics, random matrices and a 4 Hz sine as feedback. Only
 * LoadMultipleSessions keeps state, a file count that CompareMeasureAcrossSessions uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBSimCalculation : INFBCalculation
	{
		private double _time;

		private int _nMultipleSessions;

		public List<string> Wakeup()
		{
			Thread.Sleep(10000); // 10 sec
			return new List<string> { "A", "B", "C", "D", "E" };
		}

		public string CalculateBaselineParams(string xdfPath, out double[,] stats)
		{
			// stats is allocated before the file check so the out parameter is set on the error
			// path as well.
			stats = new double[1, 2];
			if (!File.Exists(xdfPath))
			{
				return "xdf file does not exist";
			}
			Thread.Sleep(10000);

			stats[0, 0] = 0.0;
			stats[0, 1] = 1.0;
			return string.Empty;
		}

		public string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats)
		{
			stats = new double[1, 2];
			stats[0, 0] = 0.0;
			stats[0, 1] = 1.0;
			Thread.Sleep(100);
			return string.Empty;
		}

		public double[,] SendBaselineData(double[,] chunk)
		{
			int nSamples = chunk.GetLength(1);
			return ArrayHelpers.Random2DArr(5, nSamples);
		}

		public double[,] SendSessionData(double[,] chunk, out double[,] chunkFilteredReferenced, out double[,] chunkClean)
		{
			// Time advances by samples / 256; for example, 16 samples add 0.0625 s, so the
			// returned sine has a 4 Hz period on that clock.
			_time += chunk.GetLength(1) / 256.0;
			int nChannels = chunk.GetLength(1);

			chunkFilteredReferenced = ArrayHelpers.Random2DArr(5, nChannels);
			chunkClean = ArrayHelpers.Random2DArr(5, nChannels);
			return new[,] { { Math.Sin(2 * Math.PI * 4.0 * _time) } };
		}

		public void LoadPreviousSession(string baselineXDFPath, string sessionXDFPath, string originalNFXFilePath)
		{
			throw new NotSupportedException();
		}

		public void LoadMultipleSessions(string workingFolder, string[] originalNFXPaths)
		{
			// Counts the matching baseline files in the folder, sleeping one second per file. That
			// count sets the rows returned by CompareMeasureAcrossSessions.
			var files = Directory.EnumerateFiles(workingFolder, "NFBaseline*.xdf");
			_nMultipleSessions = 0;
			foreach (string filePath in files)
			{
				_nMultipleSessions++;
				Thread.Sleep(1000);
			}
		}

		public NFBComparisonResult CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure)
		{
			// Each row holds two random values for one counted session; without an earlier
			// LoadMultipleSessions call the count is 0.
			double[,] basValues = ArrayHelpers.Random2DArr(_nMultipleSessions, 2);
			double[,] sessValues = ArrayHelpers.Random2DArr(_nMultipleSessions, 2);
			Thread.Sleep(1000 * _nMultipleSessions);
			return new NFBComparisonResult
			{
				BaselineValues = basValues,
				SessionValues = sessValues
			};
		}
	}
}
