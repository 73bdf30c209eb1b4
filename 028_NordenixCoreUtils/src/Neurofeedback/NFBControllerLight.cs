/*
 * Computes neurofeedback values from surface EEG. Each incoming chunk is filtered per channel,
 * pushed into a two-second sliding buffer per channel, turned into a power spectrum per channel,
 * and reduced to one value per protocol measure by averaging power over chosen channels and
 * frequency bins. WakeUp must run first to create the filters. CalculateBaselineParams then
 * derives the baseline ranges, per-measure masks, session buffers and FFT that
 * FeedChunkGetFeedback relies on. Only band-power and power-ratio measures are accepted, and
 * source protocols are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using Zalbezo.Common.FFTAccord;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.XDF;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CascadeProcessing.Contracts;

namespace Nordenix.CoreUtils.Neurofeedback
{
	/// <summary>
	/// Precomputed indices for one measure. ChannelMask selects buffer rows and FreqMask selects
	/// frequency bins. FreqMask2 is filled only for power ratios, where it picks the denominator
	/// band.
	/// </summary>
	public class MeasureParameters
	{
		public int[] FreqMask { get; set; }
		public int[] FreqMask2 { get; set; }
		public int[] ChannelMask { get; set; }
	}

	public class NFBControllerLight : NFBControllerBase
	{
		private WindowedRealFFT _wFft;
		private List<float[]> _bufferPower;
		private List<float[]> _bufferPhase;
		/// <summary>
		/// Seconds held in each session buffer, and the epoch length used for the baseline
		/// spectrum; at 256 Hz the buffer holds 2 × 256 = 512 samples.
		/// </summary>
		private const int SessionBufLength = 2;
		private RecordingSpectrumPackage _baselineSpectrumPackage;
		private List<string> _usedChannelNames;

		private double[,] _baselineRangesArr;

		/// <summary>
		/// Per-channel window of the most recent filtered samples. It starts zero-filled, so the
		/// first spectra include those zeros until two seconds of data have arrived.
		/// </summary>
		private List<double[]> _sessionBuffer;
		private List<SimpleFeedbackFilterIIR> _eegFilters;
		private List<MeasureParameters> _measureParameters;

		public NFBControllerLight(IEEGDataSource eegDataSource) : base(eegDataSource)
		{
		}

		protected override string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats)
		{
			throw new NotSupportedException();
		}

		protected override FilterIIRBase GetSmoothingFilter(double smoothingCutOffFreq)
		{
			FilterPackIIRSettings settings = new FilterPackIIRSettings(NotchType.None, true, -1, smoothingCutOffFreq, false, 3);
			// The smoothing filter runs on one value per chunk, so its rate is the chunk rate; for
			// example, 256 Hz with 16 samples per chunk gives 16 Hz. The cast keeps a fractional
			// rate from being truncated.
			return new SimpleFilterIIR(settings, (double)CalculatorSettings.SamplingRate / SamplesPerChunk); 
		}

		/// <summary>
		/// Creates one filter per configured channel. FeedChunkGetFilteredReferencedData picks
		/// filters by row index, so incoming chunks may not have more rows than this list holds.
		/// </summary>
		protected override List<string> WakeUp()
		{
			List<string> actualCNames = CalculatorSettings.ChannelNames;
			int nChannels = actualCNames.Count;

			_eegFilters = new List<SimpleFeedbackFilterIIR>(nChannels);
			for (int iChannel = 0; iChannel < nChannels; iChannel++)
			{
				var iirFilter = new SimpleFeedbackFilterIIR(CalculatorSettings.SamplingRate);
				_eegFilters.Add(iirFilter);
			}

			_usedChannelNames = actualCNames;


			return actualCNames;
		}

		/// <summary>
		/// Builds one [min, max] pair per measure and one MeasureParameters entry per measure, in
		/// feedback-then-measure order; _calcFeedback walks the same order and indexes both by that
		/// running index.
		/// </summary>
		private void _calculateBaselineRanges(NFBProtocol protocol)
		{

			int numMeasures = protocol.NTotalMeasures;

			// One row of Min,Max pairs in measure order, the layout ExtractBaselineRanges reads.
			_baselineRangesArr = new double[1, 2 * numMeasures];

			int nfb = protocol.Feedbacks.Count;

			_measureParameters = new List<MeasureParameters>(numMeasures);

			int index = 0;

			for (int iFB = 0; iFB < nfb; iFB++)
			{

				int totalMes = protocol.Feedbacks[iFB].Measures.Count;
				for (int iMes = 0; iMes < totalMes; iMes++)
				{
					MeasureBase measure = protocol.Feedbacks[iFB].Measures[iMes];

					if (measure.Type != MeasureType.SurfaceBandPower && measure.Type != MeasureType.SurfacePowerRatio)
					{
						throw new Exception("Only SurfaceBandPower and SurfacePowerRatio is supported for now.");
					}
					switch (measure.Type)
					{
						case MeasureType.SurfaceBandPower:
							MeasureParameters mParameters = new MeasureParameters();
							var spbMeasure = (Nordenix.CoreUtils.Neurofeedback.Protocol.SurfaceBandPower)measure;
							// Masks come from the baseline spectrum but are later used as indices
							// into the session power arrays, so both spectra must share the same
							// bin layout.
							mParameters.FreqMask = _baselineSpectrumPackage.GetFreqMask(spbMeasure.Band.FMin, spbMeasure.Band.FMax);
							mParameters.ChannelMask =  ChannelHelper.GetChannelMask(_usedChannelNames, spbMeasure.Sites);
							// Averaging first over the masked channels and then over the band's
							// bins leaves one value per baseline epoch. The range is their mean
							// plus or minus one standard deviation; for example, mean 4 and std
							// 1.5 give [2.5, 5.5].
							var bands = _baselineSpectrumPackage.MeanOverChannels(mParameters.ChannelMask);
							var meanBand = RecordingSpectrumPackage.MeanOverFrequencies(bands, mParameters.FreqMask);
							var stdBand = meanBand.StandardDeviation();
							var meanOfBand = meanBand.Mean();

							var minBand = meanOfBand - stdBand;
							// Power cannot be negative, so a low bound below zero is clamped: mean
							// 1 and std 1.5 give [0, 2.5].
							if (minBand < 0)
							{
								minBand = 0;
							}
							double maxBand = meanOfBand + stdBand;
							_baselineRangesArr[0, 2 * index] = minBand;
							_baselineRangesArr[0, 2 * index + 1] = maxBand;
							_measureParameters.Add(mParameters);
							break;

						case MeasureType.SurfacePowerRatio:
							MeasureParameters mParameters2 = new MeasureParameters();
							var sprMeasure = (Nordenix.CoreUtils.Neurofeedback.Protocol.SurfacePowerRatio)measure;
							mParameters2.FreqMask = _baselineSpectrumPackage.GetFreqMask(sprMeasure.Band1.FMin, sprMeasure.Band1.FMax);
							mParameters2.FreqMask2 = _baselineSpectrumPackage.GetFreqMask(sprMeasure.Band2.FMin, sprMeasure.Band2.FMax);
							mParameters2.ChannelMask = ChannelHelper.GetChannelMask(_usedChannelNames, sprMeasure.Sites);

							var bands2 = _baselineSpectrumPackage.MeanOverChannels(mParameters2.ChannelMask);
							var meanBand2 = RecordingSpectrumPackage.MeanOverFrequencies(bands2, mParameters2.FreqMask);
							var meanBand22 = RecordingSpectrumPackage.MeanOverFrequencies(bands2, mParameters2.FreqMask2);

							var stdBand2 = (meanBand2.StandardDeviation());
							var meanOfBand2 = meanBand2.Mean();

							var stdBand22 = (meanBand22.StandardDeviation());
							var meanOfBand22 = meanBand22.Mean();

							var minBand2 = meanOfBand2 - stdBand2;
							// Here a negative low bound falls back to half the mean instead of
							// zero. This keeps the lower denominator bound non-zero whenever its
							// mean is, so the upper ratio stays finite.
							if (minBand2 < 0)
							{
								minBand2 = meanOfBand2 / 2.0;
							}
							double maxBand2 = meanOfBand2 + stdBand2;

							var minBand22 = meanOfBand22 - stdBand22;
							if (minBand22 < 0)
							{
								minBand22 = (meanOfBand22) / 2.0;
							}
							double maxBand22 = meanOfBand22 + stdBand22;

							// The ratio range pairs opposite extremes: numerator [2, 6] and
							// denominator [1, 3] give a min of 2/3 ≈ 0.67 and a max of 6/1 = 6.
							var min = minBand2 / maxBand22;
							var max = maxBand2 / minBand22;

							_baselineRangesArr[0, 2 * index] = min;
							_baselineRangesArr[0, 2 * index + 1] = max;
							_measureParameters.Add(mParameters2);

							break;

						default:
							throw new NotSupportedException();
					}
					index++;
				}
			}
		}


		protected override string CalculateBaselineParams(string baselineXDFPath, out double[,] stats)
		{
			int samplingRate = CalculatorSettings.SamplingRate;

			RecordingChunkXDFMetaData<Zalbezo.CoreUtils.Lsl.LSLStreamInfo> data;
			// The baseline file is opened here only to count its channels, which sets how many
			// session buffers are created; the settings' channel list is not used for this.
			RecordingChunk recording = RecordingChunk.FromXDFFile(baselineXDFPath, out data);
			
			int nChannels = recording.GetData().Count;

			// All the baseline data calculations are performed in the function below.
			_baselineSpectrumPackage = RecordingSpectrumPackage.FromXDFFile(new AccordFFT(), baselineXDFPath, SessionBufLength);
			NFBProtocol protocol = CalculatorSettings.NFBProtocol;

			// A source protocol returns a message instead of throwing. It returns before the
			// session buffers and FFT exist, so feedback cannot be computed after this path.
			if (protocol.IsSourceProtocol)
			{
				stats = null;
				return "Source Protocol is not supported in the light version.";
			}
			_calculateBaselineRanges(protocol);
			stats = _baselineRangesArr;

			int fftDurationSec = SessionBufLength;

			int fftSampleCounts = fftDurationSec * samplingRate;

			_sessionBuffer = new List<double[]>(nChannels);
			for (int iChannel = 0; iChannel < nChannels; iChannel++)
			{
				_sessionBuffer.Add(new double[fftSampleCounts]);
			}

			MultipleEpochPowerSpectrumCalculator.GetNfftAndDf(samplingRate, fftDurationSec, out int nfft);
			var fftAccord = new AccordFFT { FFTLength = nfft };
			_wFft = new WindowedRealFFT(fftSampleCounts, nfft, fftAccord);
			return String.Empty;
		}

		/// <summary>
		/// Runs each row through the filter created for that channel in WakeUp and writes the
		/// result into a new matrix of the same shape, leaving the input untouched.
		/// </summary>
		protected override double[,] FeedChunkGetFilteredReferencedData(double[,] data)
		{
			int nRows = data.GetLength(0);
			var filteredCombined = new double[nRows, data.GetLength(1)];
			for (int iChannel = 0; iChannel < nRows; iChannel++)
			{
				double[] row = ArrayHelpers.GetRow(data, iChannel);
				double[] combined;
				combined = _eegFilters[iChannel].Filter(row);

				ArrayHelpers.ReplaceRow(filteredCombined, combined, iChannel);
			}
			return filteredCombined;
		}

		/// <summary>
		/// Slides each channel's buffer left by the chunk length and appends the chunk at the end.
		/// With 512 slots and 16 new samples, slots 16–511 move to 0–495 and the chunk fills
		/// 496–511. Array.Copy handles the overlapping shift correctly, and the chunk length must
		/// not exceed the buffer length.
		/// </summary>
		private void _updateSessionBuffer(double[,] data)
		{
			int nRows = data.GetLength(0);
			int lenRow = data.GetLength(1);
			int lenBufferRow = _sessionBuffer[0].Length;
			for (int iRow = 0; iRow < nRows; iRow++)
			{
				double[] bufferRow = _sessionBuffer[iRow];
				Array.Copy(bufferRow, lenRow, bufferRow, 0, lenBufferRow - lenRow);
				double[] dataRow = ArrayHelpers.GetRow(data, iRow);
				Array.Copy(dataRow, 0, bufferRow, lenBufferRow - lenRow, lenRow);
			}
		}

		private double _meanBufferPowerOverChannelsAndFrequencies(int[] channelMask, int[] freqMask)
		{
			// Sums the masked bins over the masked channels and divides by both counts, giving a
			// plain mean. The arithmetic is done in float, so an empty mask gives NaN instead of
			// throwing.
			return freqMask.Sum(iFreq => channelMask.Sum(iChannel => _bufferPower[iChannel][iFreq])) / channelMask.Length / freqMask.Length;
		}

		/// <summary>
		/// Produces one row with one value per measure, reusing _measureParameters by running
		/// index. The protocol must be the same one the baseline was computed from, or masks and
		/// measures no longer line up.
		/// </summary>
		private double[,] _calcFeedback()
		{
			NFBProtocol protocol = CalculatorSettings.NFBProtocol;

			int nMeasuresTot = protocol.NTotalMeasures;
			var feedback = new double[1, nMeasuresTot];

			int nfb = protocol.Feedbacks.Count;

			int index = 0;

			for (int iFB = 0; iFB < nfb; iFB++)
			{

				int totalMes = protocol.Feedbacks[iFB].Measures.Count;
				for (int iMes = 0; iMes < totalMes; iMes++)
				{
					MeasureBase measure = protocol.Feedbacks[iFB].Measures[iMes];

					if (measure.Type != MeasureType.SurfaceBandPower && measure.Type != MeasureType.SurfacePowerRatio)
					{
						throw new Exception("Only SurfaceBandPower is supported for now.");
					}

					MeasureParameters mParameters = _measureParameters[index];
					switch (measure.Type)
					{
						case MeasureType.SurfaceBandPower:
							feedback[0, index] = _meanBufferPowerOverChannelsAndFrequencies(mParameters.ChannelMask, mParameters.FreqMask);
							break;

						case MeasureType.SurfacePowerRatio:
							double a1 = _meanBufferPowerOverChannelsAndFrequencies(mParameters.ChannelMask, mParameters.FreqMask);
							double b1 = _meanBufferPowerOverChannelsAndFrequencies(mParameters.ChannelMask, mParameters.FreqMask2);
							// A ratio of mean powers; a zero denominator yields infinity or NaN
							// rather than an exception.
							feedback[0, index] = a1 / b1;
							break;

						default:
							throw new NotSupportedException();
					}
					index++;
				}
			}
			return feedback;
		}

		/// <summary>
		/// Per chunk, the steps are: filter, slide into the buffers, FFT every channel's full
		/// two-second buffer, then compute the measures. No cleaned data is produced, so chunkClean
		/// is always null.
		/// </summary>
		protected override double[,] FeedChunkGetFeedback(double[,] data, out double[,] chunkFilteredReferenced, out double[,] chunkClean)
		{
			chunkFilteredReferenced = FeedChunkGetFilteredReferencedData(data);
			chunkClean = null; 


			_updateSessionBuffer(chunkFilteredReferenced);

			int nChannels = _sessionBuffer.Count;
			_bufferPower = new List<float[]>(nChannels);
			_bufferPhase = new List<float[]>(nChannels);

			for (int iChannel = 0; iChannel < nChannels; iChannel++)
			{
				_wFft.FFT(_sessionBuffer[iChannel]);
				_bufferPower.Add(_wFft.GetPower());
				_bufferPhase.Add(_wFft.GetPhase());
			}


			return _calcFeedback();
		}
	}
}
