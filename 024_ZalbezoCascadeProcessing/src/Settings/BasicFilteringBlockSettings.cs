/*
 * Settings for a single-port filtering block. They hold an IIR filter pack configuration and a
 * bypass flag, delegate validation to the filter settings, and create a BasicFilteringEngine with
 * a DSP service obtained from the processing services.
 */
using System;
using System.ComponentModel;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Zalbezo.CascadeProcessing.Settings
{
	public class BasicFilteringBlockSettings : ProcessingBlockSettingsBase, IEquatable<BasicFilteringBlockSettings>
	{
		public override string Description => @"A basic filtering block that allows notch and band pass filtering of the input time domain data.
Bandpass filter is implemented using a single stage second order IIR butterworth filter.
Notch Filter is also implemented using a single stage second order filter.";

		public override bool HasIndicator => false;

		public override int MaxPortCount => 1;

		public override bool HasOutput => true;

		public FilterPackIIRSettings FilterSettings { get; set; }

		public bool ByPassThisBlock { get; set; }

		public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
		{
			// Reached through FromSettingsBase, which records the services before calling this.
			return new BasicFilteringEngine(this, services.CreateDspService());
		}

		public override bool Validate(out string message)
		{
			if (!FilterSettings.Validate(out var m))
			{
				message = m;
				return false;
			}

			message = "";
			return true;
		}

		public override void SetDefaults()
		{
			FilterSettings = FilterPackIIRSettings.FactoryDefault();
		}

		/// <summary>
		/// Equality compares only FilterSettings; ByPassThisBlock and base properties such as Id
		/// and Tag play no part.
		/// </summary>
		public bool Equals(BasicFilteringBlockSettings other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return FilterSettings.Equals(other.FilterSettings);
		}

		/// <summary>
		/// The copy carries a deep copy of the filter settings and the bypass flag; base properties
		/// such as Id, Tag and StartDelay keep their constructor values.
		/// </summary>
		public BasicFilteringBlockSettings DeepCopy()
		{
			return new BasicFilteringBlockSettings()
			{
				FilterSettings = FilterSettings.DeepCopy(),
				ByPassThisBlock = ByPassThisBlock,
			};
		}
	}
}
