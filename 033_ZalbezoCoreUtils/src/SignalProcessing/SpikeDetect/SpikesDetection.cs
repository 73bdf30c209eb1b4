/*
 * Detects spikes in one channel's filtered samples and exports collections of spikes to CSV.
 * SpikeDetection.Detect builds a shifted-window difference series and keeps strict local maxima of
 * absolute amplitude whose difference value reaches a threshold based on standard deviation. It
 * then merges spikes closer than the vicinity. When enabled, it also drops spikes whose
 * peak-to-peak stays below a second threshold taken from the samples outside all spike vicinities.
 * Each result is a Spikes list that refers to the detector's settings object; a BinSpikes holds
 * one list per channel index, and a RecordingSpikes holds the bins in order for
 * ExportWithSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using MathNet.Numerics.Statistics;
using Accord;
using Accord.Math;

using Accord.IO;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Events;

namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
	/// <summary>
	/// Index i holds the bin exported as bin number i+1; each bin's entries are indexed by channel.
	/// </summary>
	[Serializable]
	public class RecordingSpikes : List<BinSpikes>, IEquatable<RecordingSpikes>
    {
		public event EventHandler<ZalbezoProgressEventArgs> ProgressActionEvent;

        /// <summary>
        /// Writes next to FilePath: out/rec.csv gives out/recSettings.csv and, for a first channel
        /// named A1, out/recCh1A1.csv, overwriting existing files. Failures while writing are
        /// rethrown as a plain Exception carrying the original message; otherwise the method
        /// returns true.
        /// </summary>
        public bool ExportWithSettings( RecordExportInformation exportInformation )
        {            
            ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Starting...\n (Creating Spike files)", Percent = 0 } );
            
            var directoryName = System.IO.Path.GetDirectoryName( exportInformation.FilePath );
            var fileNameNoExtension = System.IO.Path.GetFileNameWithoutExtension( exportInformation.FilePath );
            var fileExtension = System.IO.Path.GetExtension( exportInformation.FilePath );

            var settingsPath = directoryName == null
                                   ? System.IO.Path.Combine( $"{fileNameNoExtension + "Settings" + fileExtension}" )
                                   : System.IO.Path.Combine( directoryName, fileNameNoExtension + "Settings" + fileExtension );

            try
            {
                System.IO.TextWriter tw = new System.IO.StreamWriter( settingsPath, false );
                // The first line contains the fields that represent the values of the settings in the file
                tw.WriteLine("Bin," + SpikeDetectionSettings.GenerateCSVHeader());

                // Integer division: with three channels this step reports 25 percent.
                ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Spike Settings File creating.", Percent = 100 / (exportInformation.ChannelNames.Count + 1) } );
            
                // With no channels the loop never runs, so the per-channel percentage below never
                // divides by zero and only the settings header is written.
                var channelCount = exportInformation.ChannelNames.Count;
                for ( var channelIndex = 0; channelIndex < channelCount; channelIndex++ )
                {
                    string fileName = directoryName != null
                                          ? System.IO.Path.Combine( directoryName, $"{fileNameNoExtension}Ch" + ( channelIndex + 1 ) + exportInformation.ChannelNames[channelIndex] + fileExtension )
                                          : System.IO.Path.Combine( new[] { $"{fileNameNoExtension}Ch" + ( channelIndex + 1 ) + exportInformation.ChannelNames[channelIndex] + fileExtension } );

                    // Thrown inside the try, so it reaches the caller wrapped in the 'Can not open
                    // csv file' exception.
                    if (exportInformation.FilePath == null) { throw new Exception("File Path null"); }

                    System.IO.TextWriter spikeFileWriter = new System.IO.StreamWriter(fileName, false);
                    spikeFileWriter.Write(Spike.GetCSVHeader());
                    for (int i = 0; i < Count; i++)
                    {
                        BinSpikes binSpikes = this[i];
                        // A bin that is not skipped must hold at least channelIndex+1 entries,
                        // since it is indexed by channel.
                        if ( binSpikes == null || binSpikes.Count == 0 || binSpikes[channelIndex].IsNullOrEmpty() ) continue;
                        // BinNumber is one-based and sets each spike's time offset in GetCSVLine.
                        SpikeExportInformation info = new SpikeExportInformation()
                        {
                            BinNumber = i + 1,
                            MaximumSamplingRate = exportInformation.MaximumSamplingRate
                        };
                        foreach (var spike in binSpikes[channelIndex])
                        {
                            spikeFileWriter.Write(spike.GetCSVLine(info));
                        }
                        // One settings row per non-empty bin per channel, so the settings file
                        // repeats channels across bins. GenerateCSVHeader leads with "Channel",
                        // and "Bin," is written in front of it, so each row starts with the bin
                        // number before the channel name.
                        tw.Write((i + 1) + "," + binSpikes[channelIndex].Settings.SerializeToCSVLine(exportInformation.ChannelNames[channelIndex]));
                    }
                    spikeFileWriter.Close();
                    // For example, channel 2 of 3 reports 66 percent.
                    ProgressActionEvent?.Invoke( this, new ZalbezoProgressEventArgs { Message = ( channelIndex + 1 ) + "/" + channelCount + " of Spike Files created.", Percent = 100 * ( channelIndex + 1 ) / channelCount } );
                }
                
                tw.Close();
            }
            catch (Exception e)
            {
                throw new Exception(
                    "Can not open csv file for writing, make sure that the path is valid and the file is not in use.\n"
                    + " " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// Each bin must be non-null here, unlike channel entries inside a bin, which
        /// BinSpikes.DeepCopy keeps as null.
        /// </summary>
        public RecordingSpikes DeepCopy()
        {
            var recordingSpikes = new RecordingSpikes();
            foreach ( var bin in this )
            {
                recordingSpikes.Add( bin.DeepCopy() );
            }

            return recordingSpikes;
        }

        /// <summary>
        /// Equal when both hold the same number of bins and each bin compares equal, through its
        /// own Equals, to the bin at the same position; a null other gives false.
        /// </summary>
        public bool Equals( RecordingSpikes other )
        {
            if ( other == null ) return false;
            if ( ReferenceEquals( this, other ) ) return true;
            if ( Count != other.Count ) return false;

            return !Enumerable.Range( 0, Count ).Any( x => !this[x].Equals( other[x] ) );
        }
    }
    
    /// <summary>
    /// One detected peak: its sample index in the channel data, the extremes of the data in its
    /// vicinity, and a standard deviation set during detection.
    /// </summary>
    [Serializable]
	public class Spike
	{
		public int SampleIndex { get; set; }
		public double PositiveAmplitude { get; set; }
		public double NegativeAmplitude { get; set; }
		/// <summary>
		/// For example, PositiveAmplitude 40 and NegativeAmplitude -25 give 65; Detect compares
		/// this value when merging and thresholding.
		/// </summary>
		public double PeakToPeakAmp { get{ return Math.Abs( PositiveAmplitude - NegativeAmplitude ); } }
		public double Std { get; set; }

		public static string GetCSVHeader()
		{
			// Column order matches GetCSVLine, and the trailing newline lets spike lines follow
			// directly.
			return "Bin,Time(Sec),Pos,Neg\n";
		}
		
		public string GetCSVLine(SpikeExportInformation exportInformation)
		{
			var sb = new System.Text.StringBuilder();
			
			sb.Append($"{exportInformation.BinNumber},");
			// Each bin counts as 3600 seconds: bin 2, sample 5000 at a rate of 1000 gives 3600 + 5
			// = 3605, written 3605.00; an amplitude of -25 is written -025.00.
			double time = (exportInformation.BinNumber - 1) * 3600.0 + (SampleIndex / ((double) exportInformation.MaximumSamplingRate));
			// The fixed format pads to three integer digits and two decimals and follows the
			// invariant culture's decimal separator.
			sb.Append(time.ToString("000.00", System.Globalization.CultureInfo.InvariantCulture) + ",");
			sb.Append(PositiveAmplitude.ToString("000.00", System.Globalization.CultureInfo.InvariantCulture) + ",");
			sb.AppendLine(NegativeAmplitude.ToString("000.00", System.Globalization.CultureInfo.InvariantCulture));

			return sb.ToString();
		}

		public Spike DeepCopy()
		{
			return new Spike
				   {
					   SampleIndex = SampleIndex,
					   PositiveAmplitude = PositiveAmplitude,
					   NegativeAmplitude = NegativeAmplitude,
					   Std = Std
				   };
		}
	}

    /// <summary>
    /// Uses one settings object for all Detect calls; each returned Spikes refers to that same
    /// instance, so later changes to it show in every result.
    /// </summary>
    public class SpikeDetection
    {
        private readonly SpikeDetectionSettings _settings;
        
		/// <summary>
		/// settings can be null.
		/// In that case we use the defaults settings
		/// </summary>
        public SpikeDetection( SpikeDetectionSettings settings )
        {
            if( settings == null )
            {
                // These defaults leave RawSignalThresholdingEnabled false, so Detect stops after
                // merging. They also leave RawSignalStdScheme null, which Detect reads only when
                // raw thresholding is enabled.
                settings = new SpikeDetectionSettings
                           {
                               DSignalThreshold = 7.0,
                               ShiftingWindowLength = 5,
                               FilteringSettings = null,
                               VicinityFactorSamples = 25.0
							   // Other params can be null as we check that explicitly in the code
                           };
            }

            // Detect reads DSignalStdScheme.Dynamic unconditionally, so a missing scheme becomes a
            // non-dynamic one and the fixed whole-series threshold applies. The caller's settings
            // object is changed here, not copied.
            if( settings.DSignalStdScheme == null ) settings.DSignalStdScheme = new StandardDeviationScheme();

            _settings = settings;
        }
        
        /// <summary>
        /// Returns the standard deviation of rawData from indexStart to indexEnd after removing
        /// every index inside the vicinity of any listed spike, including spikes outside the range,
        /// whose vicinities are clamped to the full data length.
        /// </summary>
        private double _calcStdWOVicinity( double[] rawData, int indexStart, int indexEnd, LinkedList<Spike> spikes, double halfVicinity )
        {
            var sampleIndecies = new List<int>( indexEnd - indexStart + 1 );
            
			for (int i = indexStart; i <= indexEnd; ++i)
            {
                sampleIndecies.Add(i);
            }

            foreach (var spike in spikes)
            {
                int offset, count;

                count = _getVicinityLengthAndOffset(spike.SampleIndex, rawData.Length, halfVicinity, out offset);

                for (int i = offset; i < offset + count; ++i)
                {
                    sampleIndecies.Remove(i);
                }
            }

            var newRawData = new List<double>(sampleIndecies.Count);
            foreach (var index in sampleIndecies)
            {
                newRawData.Add( rawData[index] );
            }

            return newRawData.StandardDeviation();
        }

        /// <summary>
        /// Centres a window of (int)(2*halfVicinity) samples on index and clamps it to the data:
        /// with halfVicinity 25 and 1000 samples, index 10 gives offset 0 and length 50 (0..49),
        /// and index 990 gives offset 965 and length 35 (965..999).
        /// </summary>
        private int _getVicinityLengthAndOffset( int index, int binLength, double halfVicinity, out int vicinityOffset )
        {
            vicinityOffset = index - (int) halfVicinity;
            int length = (int) (2*halfVicinity);
				
            if (vicinityOffset < 0) vicinityOffset = 0;
            if (vicinityOffset + length > binLength) length = binLength - vicinityOffset;

            return length;
        }
        
        /// <summary>
        /// filteredData must be longer than ShiftingWindowLength. The envelope is all zeros when
        /// raw thresholding is disabled; otherwise it holds the second threshold per sample, with
        /// each kept spike's own sample set to its data value.
        /// </summary>
        public Spikes Detect(double[] filteredData, out double[] envelope)
        {
            // length of one side of the vicinity in sampling points
            double vicinity = _settings.VicinityFactorSamples;

            // Shifting
            var differentialSeries = new double[filteredData.Length - _settings.ShiftingWindowLength];
            // Each entry compares the ShiftingWindowLength-sample window starting at i with the
            // one starting at i+1; the loop bound keeps the later window's last index at or below
            // the final sample.
            for ( int i = 0; i < filteredData.Length - _settings.ShiftingWindowLength; i++ )
            {
                var prevPart = ArrayHelpers.SubArray(filteredData, _settings.ShiftingWindowLength, i);
                var postPart = ArrayHelpers.SubArray(filteredData, _settings.ShiftingWindowLength, i + 1);
                differentialSeries[i] = ArrayHelpers.Magnitude( VectorHelper.Substract( postPart, prevPart ) );
            }

            // Amplitudes
            var amplitudes = filteredData.Abs();

            // Fixed scheme: one threshold for the whole bin, for example a difference-series
            // deviation of 0.4 with DSignalThreshold 7 gives 2.8.
            var threshold = 0.0;
            if ( !_settings.DSignalStdScheme.Dynamic )
                threshold = differentialSeries.StandardDeviation() * _settings.DSignalThreshold;
            
            // Every spike starts with this whole-bin deviation; only the dynamic raw scheme
            // replaces it.
            var stdAll = filteredData.StandardDeviation();

            var spikes = new LinkedList<Spike>();
            
			// Index i is shared by the difference series and the data; because the series is
			// shorter than the data, amplitudes[i + 1] stays in range.
			for ( int i = 1; i < differentialSeries.Length; i++ )
            {
                // Dynamic scheme: the threshold is recomputed from each full window of
                // WindowLength entries starting at i-1, so WindowLength must be positive. With
                // WindowLength 100 and 250 entries, windows start at i = 1 and 101; at 201 no full
                // window fits, so the threshold from 101 carries on. With fewer entries than one
                // window, the threshold stays 0.0.
                if (_settings.DSignalStdScheme.Dynamic 
                    && ((i - 1) % _settings.DSignalStdScheme.WindowLength == 0) 
                    && (i - 1 + _settings.DSignalStdScheme.WindowLength <= differentialSeries.Length ) )
                {
                    var dSignalStdSample =
                        ArrayHelpers.SubArray( differentialSeries, _settings.DSignalStdScheme.WindowLength, ( i - 1 ) ) ;
                    var dSignalStdSampleStd = dSignalStdSample.StandardDeviation() ;
                    threshold = dSignalStdSampleStd * _settings.DSignalThreshold;
                }
                // A spike needs a difference value at or above the threshold and a strict local
                // maximum of absolute amplitude at i.
                if( differentialSeries[i] >= threshold
                    && amplitudes[i - 1] < amplitudes[i]
                    && amplitudes[i + 1] < amplitudes[i] )
                {
                    int vicinityOffset, vicinityCount;
                    // The positive and negative amplitudes are the maximum and minimum of the data
                    // in the clamped vicinity around i.
                    vicinityCount = _getVicinityLengthAndOffset( i, filteredData.Length, vicinity, out vicinityOffset );

                    var data = ArrayHelpers.SubArray(filteredData, vicinityCount, vicinityOffset);
                    spikes.AddLast( new Spike
                                    {
                                        SampleIndex = i,
                                        PositiveAmplitude = data.Max(),
                                        NegativeAmplitude = data.Min(),
                                        Std = stdAll
                                    } );
                }
            }
            
			// Merges neighbours closer than the vicinity, keeping the larger peak-to-peak and the
			// earlier spike on a tie. The survivor is compared with its new neighbour again, so a
			// close run collapses step by step: spikes at 100 (50), 110 (80) and 140 (60) with
			// vicinity 25 leave 110 and 140.
			var spikesNode = spikes.First;
            while (spikesNode != null)
            {
                var nextNode = spikesNode.Next;
                if (nextNode == null)
                    break;
                if (nextNode.Value.SampleIndex - spikesNode.Value.SampleIndex < vicinity)
                {
                    double amp1 = spikesNode.Value.PeakToPeakAmp;
                    double amp2 = nextNode.Value.PeakToPeakAmp;

                    if (amp1 >= amp2)
                    {
                        spikes.Remove(nextNode);
                    }
                    else
                    {
                        spikes.Remove(spikesNode);
                        spikesNode = nextNode;
                    }
                }
                else
                {
                    spikesNode = nextNode;
                }
            }

			// We need to add the envelope because we might need it in the WaveForm calculation
            envelope = new double[filteredData.Length];
			
            if ( !_settings.RawSignalThresholdingEnabled )
                return new Spikes(spikes.ToList(), _settings);
            
            //second threshold
            var standardDeviation = _calcStdWOVicinity(filteredData, 0, filteredData.Length - 1, spikes, vicinity);
            // Integer half: a WindowLength of 101 gives 50, so a window spans 101 samples before
            // clamping.
            var halfWindow = _settings.RawSignalStdScheme.WindowLength/2;
            var threshold2 = standardDeviation * _settings.RawSignalThreshold;
            // The envelope starts at the global threshold everywhere; dynamic windows overwrite
            // their own spans below.
            for (int i = 0; i < filteredData.Length; ++i)
            {
                envelope[i] = threshold2;
            }
            spikesNode = spikes.First;

            while (spikesNode != null)
            {
                // Dynamic: each spike gets a deviation from its own clamped window, stores it in
                // Std and sets the threshold for the comparison below. Overlapping windows
                // overwrite the envelope in spike order, and spikes already removed in this walk
                // no longer mask their vicinities.
                if( _settings.RawSignalStdScheme.Dynamic )
				{
					var start = spikesNode.Value.SampleIndex - halfWindow;
					if( start < 0) start = 0;
					var end = spikesNode.Value.SampleIndex + halfWindow;
					if(end >= filteredData.Length) end = filteredData.Length - 1;
					standardDeviation = _calcStdWOVicinity( filteredData, start, end, spikes, vicinity );
					spikesNode.Value.Std = standardDeviation;
					threshold2 = standardDeviation*_settings.RawSignalThreshold;
					for (int j = start; j <= end; j++)
					{
						envelope[j] = threshold2;
					}
				}
                
                // Read before the current node may be removed.
                var nextSpikesNode = spikesNode.Next;
                
                // Spikes whose peak-to-peak falls below the current threshold are dropped; in
                // non-dynamic mode that is the single global value.
                if (spikesNode.Value.PeakToPeakAmp < threshold2)
                    spikes.Remove(spikesNode);

                spikesNode = nextSpikesNode;
            }

            // Marks each kept spike by replacing the threshold at its sample with the data value
            // there.
            spikesNode = spikes.First;
            while (spikesNode != null)
            {
                envelope[spikesNode.Value.SampleIndex] = filteredData[spikesNode.Value.SampleIndex];
                spikesNode = spikesNode.Next;
            }

            return new Spikes(spikes.ToList(), _settings);
        }
    }

	[Serializable]
	public class StandardDeviationScheme
	{
		public bool Dynamic { get; set; }
        public int WindowLength { get; set; }

        /// <summary>
        /// Compares both fields and needs a non-null argument; SpikeDetectionSettings.Equals checks
        /// for null first.
        /// </summary>
        public bool IsSame(StandardDeviationScheme stdScheme)
        {
            if ( Dynamic != stdScheme.Dynamic ) return false;
            if (WindowLength != stdScheme.WindowLength) return false;

            return true;
        }
	}

#pragma warning disable 1591
    /// <summary>
    /// Frequencies are kept as text, written unchanged into the settings CSV and compared with
    /// ordinal string equality in IsSame.
    /// </summary>
    [Serializable]
	public class CsvFilterString
    {
        public string LowPassFrequency { get; set; }
        public string HighPassFrequency { get; set; }
        public string NotchFrequency { get; set; }

        public bool IsSame(CsvFilterString csvFilterString)
        {
            if( LowPassFrequency != csvFilterString.LowPassFrequency) return false;
            if (HighPassFrequency != csvFilterString.HighPassFrequency) return false;
            if (NotchFrequency != csvFilterString.NotchFrequency) return false;

            return true;
        }
    }
#pragma warning restore 1591
    /// <summary>
    /// Detection parameters, serialized as one settings CSV row per exported bin and channel and
    /// compared field by field in Equals.
    /// </summary>
    [Serializable]
    public class SpikeDetectionSettings : IEquatable<SpikeDetectionSettings>
    {
        public double DSignalThreshold { get; set; }
        public int ShiftingWindowLength { get; set; }
		public double VicinityFactorSamples { get; set; }
		public StandardDeviationScheme DSignalStdScheme { get; set; }
        
		public bool RawSignalThresholdingEnabled { get; set; }
        public double RawSignalThreshold { get; set; }
        public StandardDeviationScheme RawSignalStdScheme { get; set; }
		
		public CsvFilterString FilteringSettings { get; set; }


		#region Serialization

        /// <summary>
        /// Ten column names with no trailing newline; ExportWithSettings puts Bin in front and ends
        /// the line with WriteLine. The order must match SerializeToCSVLine.
        /// </summary>
        public static string GenerateCSVHeader()
        {
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.Append("Channel,");
            stringBuilder.Append("DSignalThreshold,");
            stringBuilder.Append("VicinityFactor(Samples),");
            stringBuilder.Append("ShiftingWindowLength,");
            stringBuilder.Append("DSignalStdSchemeWindowLength,");
            stringBuilder.Append("RawSignalThreshold,");
            stringBuilder.Append("RawSignalStdSchemeWindowLength,");
            stringBuilder.Append("LowPassFrequency,");
            stringBuilder.Append("HighPassFrequency,");
            stringBuilder.Append("NotchFrequency");
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes the ten fields in header order and ends with a newline. Window lengths appear
        /// only for dynamic schemes, and RawSignalThreshold only when enabled; otherwise the field
        /// is empty. The SpikeDetection constructor defaults give the channel, 7, 25 and 5 followed
        /// by six empty fields.
        /// </summary>
        public string SerializeToCSVLine(string channelName)
        {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(channelName + ",");

            stringBuilder.Append(DSignalThreshold.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
            stringBuilder.Append(VicinityFactorSamples.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
            stringBuilder.Append(ShiftingWindowLength.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");

			// StdScheme
			string value = DSignalStdScheme == null
                               ? string.Empty
                               : DSignalStdScheme.Dynamic ? DSignalStdScheme.WindowLength.ToString() : string.Empty;
            stringBuilder.Append(value + ",");

            value = RawSignalThresholdingEnabled ? RawSignalThreshold.ToString( System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
            stringBuilder.Append(value + ",");

            // StdScheme
			value = RawSignalStdScheme == null ? string.Empty : RawSignalStdScheme.Dynamic ? RawSignalStdScheme.WindowLength.ToString() : string.Empty;
            stringBuilder.Append(value + ",");

            // Filterings
            value = FilteringSettings == null ? string.Empty : FilteringSettings.LowPassFrequency;
            stringBuilder.Append(value + ",");
            
			value = FilteringSettings == null ? string.Empty : FilteringSettings.HighPassFrequency;
            stringBuilder.Append(value + ",");
           
			value = FilteringSettings == null ? string.Empty : FilteringSettings.NotchFrequency;
            stringBuilder.AppendLine(value);

            return stringBuilder.ToString();
        }

        #endregion

        public bool Equals( SpikeDetectionSettings other )
        {
            // delegate to the Equals method. Look at "Implementing the Equals Method To Test for Value Equality" https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/statements-expressions-operators/how-to-define-value-equality-for-a-type#implementing-the-equals-method-to-test-for-value-equality

            if ( other == null ) return false;
            if( ReferenceEquals( this, other ) ) return true;

            // Doubles are compared exactly, and RawSignalThreshold is compared even when raw
            // thresholding is disabled.
            if ( this.DSignalThreshold != other.DSignalThreshold ) return false;
            if ( this.VicinityFactorSamples != other.VicinityFactorSamples ) return false;
            if ( this.ShiftingWindowLength != other.ShiftingWindowLength ) return false;

            if ( DSignalStdScheme == null && other.DSignalStdScheme != null ) return false;
            if ( DSignalStdScheme != null && other.DSignalStdScheme == null ) return false;
            if ( DSignalStdScheme != null &&  !DSignalStdScheme.IsSame( other.DSignalStdScheme ) ) return false;

            if( this.RawSignalThresholdingEnabled != other.RawSignalThresholdingEnabled ) return false;
            if (this.RawSignalThreshold != other.RawSignalThreshold) return false;

            if ( RawSignalStdScheme == null && other.RawSignalStdScheme != null ) return false;
            if ( RawSignalStdScheme != null && other.RawSignalStdScheme == null ) return false;
            if ( RawSignalStdScheme != null && !RawSignalStdScheme.IsSame( other.RawSignalStdScheme ) ) return false;

            if ( FilteringSettings == null && other.FilteringSettings != null ) return false;
            if ( FilteringSettings != null && other.FilteringSettings == null ) return false;
            if ( FilteringSettings == null ) return true;

            if( !FilteringSettings.IsSame( other.FilteringSettings ) ) return false;

            return true;
        }
    }

	/// <summary>
	/// BinNumber is one-based; GetCSVLine turns it into a 3600-second offset per bin.
	/// </summary>
	public class SpikeExportInformation
	{
		public int MaximumSamplingRate { get; set; }
		public int BinNumber { get; set; }
	}

	public class SpikesExportInformation : SpikeExportInformation
	{
		public string FilePath { get; set; }
	}
    

	[Serializable]
	public class Spikes : List<Spike>, IEquatable<Spikes>
	{
		/// <summary>
		/// Provides non-null default settings, so Equals does not return false for lack of
		/// settings.
		/// </summary>
		public Spikes()
		{
			Settings = new SpikeDetectionSettings();
		}
		
		public Spikes(IEnumerable<Spike> s, SpikeDetectionSettings settings) : base(s)
		{
			Settings = settings;
		}

		public SpikeDetectionSettings Settings { get; set; }
	
		/// <summary>
		/// Overwrites the file with the header and one line per spike, all using the same BinNumber
		/// and MaximumSamplingRate.
		/// </summary>
		public void Export( SpikesExportInformation exportInformation )
		{
			System.IO.TextWriter tw = new System.IO.StreamWriter(exportInformation.FilePath, false);

			// Header
			tw.Write(Spike.GetCSVHeader());
			foreach (var spike in this)
			{
				tw.Write(spike.GetCSVLine(exportInformation));
			}
            
			tw.Close();
		}

		public Spikes DeepCopy()
		{
            // Settings can be null and we check for that because Serializer.DeepClone clones null to an empty object
			var sp = new Spikes { Settings = Settings == null ? null : Settings.DeepClone() };
			foreach (var spike in this)
			{
				sp.Add(spike.DeepCopy());
			}
			return sp;
		}

		/// <summary>
		/// A null Settings gives false even for the same instance, because it is checked before the
		/// reference test. Otherwise the lists are equal when their settings match and their spikes
		/// match in order by SampleIndex alone; amplitudes and Std are not compared.
		/// </summary>
		public bool Equals( Spikes other )
		{
			if( other == null ) return false;
            if( Settings == null ) return false;
			if( ReferenceEquals( this, other ) ) return true;

			if ( !Settings.Equals( other.Settings ) ) return false;

			if ( this.Count != other.Count ) return false;
            
			for (int i = 0; i < this.Count; ++i)
			{
				if ( this.ElementAt( i ).SampleIndex != other.ElementAt( i ).SampleIndex ) return false;
			}

			return true;
		}
	}
}
