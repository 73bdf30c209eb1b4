/*
 * Defines frequency bands as a label with lower and upper bounds in hertz, plus fixed band sets
 * built anew on each call. Bands are compared by bounds alone or by label and bounds, and
 * BandDefinitions compares whole sets position by position, so order within a set matters.
 */
using System;
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Eeg
{
	/// <summary>
	/// Information about a frequency band 
	/// </summary>
	[Serializable]
	public class BandDefinition
	{
		/// <summary>
		/// Index 3 matches Alpha1 only in NordenixBandDefinitions, so that list must keep its
		/// order.
		/// </summary>
		public static int NordenixAlpha1BandIndex = 3; // used for hardwiring
		/// <summary>
		/// Nothing checks that FMinHz is below FMaxHz. Neighbouring bands share an edge (Delta ends
		/// at 4, Theta starts at 4), so whether a bound is inclusive is left to the code that uses
		/// them.
		/// </summary>
		public double FMinHz { get; set; }
		public double FMaxHz { get; set; }
		public string Label { get; set; }

		/// <summary>
		/// Returns a plain list, not a BandDefinitions wrapper: five contiguous bands covering 0 to
		/// 64 Hz.
		/// </summary>
		public static List<BandDefinition> GardalorBandDefinitions()
		{
			return new List<BandDefinition>()
			{
				new BandDefinition() { Label = "Delta", FMinHz = 0, FMaxHz = 4 },
				new BandDefinition() { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
				new BandDefinition() { Label = "Alpha", FMinHz = 8, FMaxHz = 13 },
				new BandDefinition() { Label = "Beta1", FMinHz = 13, FMaxHz = 32 },
				new BandDefinition() { Label = "Beta2", FMinHz = 32, FMaxHz = 64 }
			};
		}

        /// <summary>
        /// Beta (12 to 25 Hz) overlaps Beta1 to Beta3, which split the same range, so a frequency
        /// can fall in more than one band of this set.
        /// </summary>
        public static BandDefinitions NordenixVRMSNormBandDefinitions()
		{
			var bandDefinitions = new List<BandDefinition>()
			{
				new BandDefinition() { Label = "Delta", FMinHz = 1, FMaxHz = 4 },
				new BandDefinition() { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
				new BandDefinition() { Label = "Alpha", FMinHz = 8, FMaxHz = 12 },
				new BandDefinition() { Label = "Beta", FMinHz = 12, FMaxHz = 25 },
				new BandDefinition() { Label = "Beta1", FMinHz = 12, FMaxHz = 15 },
				new BandDefinition() { Label = "Beta2", FMinHz = 15, FMaxHz = 18 },
				new BandDefinition() { Label = "Beta3", FMinHz = 18, FMaxHz = 25 },
				new BandDefinition() { Label = "High Beta", FMinHz = 25, FMaxHz = 30 },
			};

			return new BandDefinitions(){ Bands = bandDefinitions };
		}

		/// <summary>
		/// Alpha1 must stay at index 3 to match NordenixAlpha1BandIndex; inserting or removing a
		/// band before it breaks that index. Alpha and Beta also overlap their sub-bands here.
		/// </summary>
		public static BandDefinitions NordenixBandDefinitions()
		{
			var bandDefinitions = new List<BandDefinition>()
			{
				new BandDefinition() { Label = "Delta", FMinHz = 1, FMaxHz = 4 },
				new BandDefinition() { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
				new BandDefinition() { Label = "Alpha", FMinHz = 8, FMaxHz = 12 },
				new BandDefinition() { Label = "Alpha1", FMinHz = 8, FMaxHz = 10 },
				new BandDefinition() { Label = "Alpha2", FMinHz = 10, FMaxHz = 12 },
				new BandDefinition() { Label = "Beta", FMinHz = 12, FMaxHz = 25 },
				new BandDefinition() { Label = "Beta1", FMinHz = 12, FMaxHz = 15 },
				new BandDefinition() { Label = "Beta2", FMinHz = 15, FMaxHz = 18 },
				new BandDefinition() { Label = "Beta3", FMinHz = 18, FMaxHz = 25 },
				new BandDefinition() { Label = "High Beta", FMinHz = 25, FMaxHz = 30 },
				new BandDefinition() { Label = "Gamma", FMinHz = 30, FMaxHz = 60 }
			};
			return new BandDefinitions() { Bands = bandDefinitions };
		}

		/// <summary>
		/// Five contiguous bands from 1 to 30 Hz with no sub-bands.
		/// </summary>
		public static BandDefinitions ZScoreSummaryBandDefinitions()
		{
			var bandDefinitions = new List<BandDefinition>()
			{
				new BandDefinition() { Label = "Delta", FMinHz = 1, FMaxHz = 4 },
				new BandDefinition() { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
				new BandDefinition() { Label = "Alpha", FMinHz = 8, FMaxHz = 12 },
				new BandDefinition() { Label = "Beta", FMinHz = 12, FMaxHz = 25 },
				new BandDefinition() { Label = "High Beta", FMinHz = 25, FMaxHz = 30 },
			};
			return new BandDefinitions() { Bands = bandDefinitions };
		}

		/// <summary>
		/// There is no Delta band here, and Gamma stops at 50 Hz, unlike the 60 Hz used in the
		/// Nordenix set.
		/// </summary>
		public static BandDefinitions AtasoyBandDefinitions()
		{
			var bandDefinitions = new List<BandDefinition>()
			{
				new BandDefinition() { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
				new BandDefinition() { Label = "Alpha", FMinHz = 8, FMaxHz = 12 },
				new BandDefinition() { Label = "Beta", FMinHz = 12, FMaxHz = 30 },
				new BandDefinition() { Label = "Gamma", FMinHz = 30, FMaxHz = 50 },
			};
			return new BandDefinitions() { Bands = bandDefinitions };
		}

		/// <summary>
		/// Compares both bounds with exact double equality and ignores the label; a null def
		/// throws.
		/// </summary>
		public bool IsCompatible( BandDefinition def )
		{
			if ( FMinHz != def.FMinHz ) return false;
			return FMaxHz == def.FMaxHz;
		}

		public bool IsSame( BandDefinition def )
		{
			// Label comparison is case-sensitive, so "Beta" and "beta" differ; a null Label
			// throws.
			var sameName = Label.Equals( def.Label, StringComparison.InvariantCulture );
			return sameName && IsCompatible( def );
		}
	}

	public class BandDefinitions
	{
		public List<BandDefinition> Bands { get; set; }
		/// <summary>
		/// Counts must match and each band must be the same as the one at the same index; null
		/// Bands on either side throws.
		/// </summary>
		public bool IsSame( BandDefinitions definitions )
		{
			var bandCount = Bands.Count;
			if (bandCount != definitions.Bands.Count) return false;
			for ( var x = 0; x < bandCount; x++ )
			{
				if ( !Bands[ x ].IsSame( definitions.Bands[ x ] ) ) return false;
			}
			return true;
		}

		public BandDefinitions DeepCopy()
		{
			// The new list holds the same BandDefinition instances, so changing a band's bounds
			// through either set shows in both; only adding or removing bands stays separate.
			return new BandDefinitions { Bands = new List<BandDefinition>( Bands ) };
		}
	}
}
