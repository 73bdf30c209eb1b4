/*
 * Abstract base for filters that work on many channels at once. The constructor stores the shared
 * settings and sampling rate for subclasses, which must filter both 2D arrays and lists of
 * per-channel arrays, either returning a result or returning nothing.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.Contract
{
	public abstract class MultiChannelIIRFilterBase
	{
		protected readonly FilterPackIIRSettings Settings; 
		protected readonly double SamplingRate;

		public abstract void FilterInPlace(double[,] data);
        public abstract double[,] Filter(double[,] data);
        public abstract void FilterInPlace(List<double[]> inputData);
		public abstract List<double[]> Filter(List<double[]> data);

		protected MultiChannelIIRFilterBase(FilterPackIIRSettings settings, double fs)
		{
            Settings = settings;
            SamplingRate = fs;
		}
	}
}
