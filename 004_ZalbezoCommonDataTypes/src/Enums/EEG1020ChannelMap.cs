/*
 * Builds an index map from standard 10-20 channel slots to positions in a recording's label array,
 * and finds any ear-reference labels. Generate1020ChanIndexMap tries an exact enum match for each
 * label, then a substring match, writing the label's index into the matched slot. The ear search
 * leaves A1 and A2 at -1 when absent, and EEG1020ChannelMap turns those two indices into an
 * ear-channel scheme. Fixed lists give Nordenix cap channel names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Analysis;

namespace Zalbezo.Common.DataTypes.Enums
{
	public class EEG1020ChannelMap
	{
		public int[] Map { get; set; }
		public int A1 { get; set; }
		public int A2 { get; set; }
		/// <summary>
		/// -1 means absent; any index of zero or more counts as present.
		/// </summary>
		public bool EarChannelExists => A1 >= 0 || A2 >= 0;
		public bool DoubleEarChannel => A1 >= 0 && A2 >= 0;
		public EarChanScheme EarChanScheme 
		{
			get
			{
				if ( DoubleEarChannel ) return EarChanScheme.DoubleEarChannel;
				if ( A1 >= 0 ) return EarChanScheme.A1Channel;
				return A2 >= 0 ? EarChanScheme.A2Channel : EarChanScheme.NoEarChannel;
			} 
		}
	}

	public static class EEG1020Helper
	{

		public static EEG1020ChannelMap Generate1020ChanIndexMap( string[] strarr )
		{
			// defaults for top level array
			var outmap = new int[ DataProc.NCHAN1020 ];

			// Slots that no label matches keep their own index, so a missing channel y maps to
			// column y rather than to a marker; for example, with no match for slot 5, outmap[5]
			// stays 5.
			for ( var x = 0; x < DataProc.NCHAN1020; x++ )
			{
				outmap[ x ] = x;
			}

			for ( var x = 0; x < strarr.Length; x++ )
			{
				// Parsing ignores case and is range-checked. A later label naming the same channel
				// overwrites the earlier index.
				if ( Enum.TryParse( strarr[x], true, out Channels1020 en ) && ( int ) en >= 0 && ( int ) en < DataProc.NCHAN1020 )
				{
					outmap[ ( int ) en ] = x;
				}
				else
				{
					// fuzzy matching
					for ( var y = 0; y < DataProc.NCHAN1020; y++ )
					{
						// The first slot in enum order whose name occurs anywhere in the label
						// wins; a label matching no name is left out of the map.
						if ( strarr[ x ].ToLower().Contains( ( ( Channels1020 ) y ).ToString().ToLower() ) )
						{
							outmap[ y ] = x;
							break;
						}
					}
				}
			}

			var a1 = -1;
			var a2 = -1;

			// The last label that contains "a1" or "a2" and no scalp channel name wins.
			for ( var x = 0; x < strarr.Length; x++ )
			{
				// Any label that holds a scalp channel name is skipped, so that name is never read
				// as an ear reference.
				if ( Enumerable.Range( 0, DataProc.NCHAN1020 ).Any( y => strarr[ x ].ToLower().Contains( ( ( Channels1020 ) y ).ToString().ToLower() ) ) ) continue;
				// A label with both "a1" and "a2" sets both indices.
				if ( strarr[ x ].ToLower().Contains( "a1" ) ) a1 = x;
				if ( strarr[ x ].ToLower().Contains( "a2" ) ) a2 = x;
			}

			return new EEG1020ChannelMap { Map = outmap, A1 = a1, A2 = a2 };
		}

		/// <summary>
		/// Channel names for Nordenix 19 channels
		/// </summary>
		public static List<String> NordenixChannelNames19
		{
			get
			{
				// Each get builds a new list, so callers may change the result without affecting
				// later calls.
				return new List<String>()
				{
					"Fp1", "Fp2", "F3", "F4", "C3", "C4", "P3", "P4", "O1", "O2",
					"F7", "F8", "T3", "T4", "T5", "T6", "Fz", "Cz", "Pz"
				};
			}
		}

		/// <summary>
		/// Channel names for Nordenix group B channels
		/// </summary>
		public static List<String> NordenixChannelNamesGroupB
		{
			get
			{
				return new List<String>()
				{
					"AF3", "AF4", "FC1", "FC2", "CP1", "CP2", "PO3", "PO4", "FC5", "FC6",
					"CP5", "CP6", "FT9", "FT10", "TP9", "TP10", "Fpz", "Oz"
				};
			}
		}

		/// <summary>
		/// Channel names for Nordenix 37 channels
		/// </summary>
		public static List<String> NordenixChannelNames37
		{
			get
			{
				return new List<String>()
				{
					"Fp1", "Fp2", "AF3", "AF4", "F3", "F4", "FC1", "FC2", "C3", "C4", 
					"CP1", "CP2", "P3", "P4", "PO3", "PO4", "O1", "O2", "F7", "F8",
					"FC5", "FC6", "T3", "T4", "CP5", "CP6", "T5", "T6", "FT9", "FT10",
					"TP9", "TP10", "Fpz", "Fz", "Cz", "Pz", "Oz"
				};
			}
		}
	}
}
