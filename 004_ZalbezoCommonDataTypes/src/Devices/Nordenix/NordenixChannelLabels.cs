/*
 * Returns the twenty labels for each cap connector and joins them, connector after connector, into
 * one flat label array for a chain of devices.
 */
using System;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Devices.Nordenix
{
	public static class NordenixChannelLabels
	{
		/// <summary>
		/// Every connector list has exactly this many labels, and GetDeviceChannelLabels uses it as
		/// the stride between devices.
		/// </summary>
		public const int Q21ChannelCount = 20;
		public static List<String> GetChannelLabels( NordenixCapConnector connector )
		{
			switch ( connector )
			{
				case NordenixCapConnector.A:
					return new List<String>
					{
						"Fp1", "Fp2", "F3", "F4", "C3", "C4", "P3", "P4", "O1", "O2",
						"F7", "F8", "T3", "T4", "T5", "T6", "Fz", "Cz", "Pz", "HR"
					};

				case NordenixCapConnector.B:
					return new List<String>
					{
						"AF3", "AF4", "FC5", "FC6", "CP5", "CP6", "CP1", "CP2", "Oz", "CzB",
						"FT9", "FT10", "TP9", "TP10", "PO3", "PO4", "Fpz", "FC1", "FC2", "HRB"
					};

				default:
					throw new ArgumentOutOfRangeException( nameof( connector ), connector, null );
			}
		}

		/// <summary>
		/// Given the number of connected EEG devices, returns the labels in order.  The resulting array will
		/// have 20 * number of devices elements.
		/// </summary>
		public static String[] GetDeviceChannelLabels( Int32 deviceCount )
		{
			var retArr = new String[ deviceCount * Q21ChannelCount ];

			for ( var x = 0; x < deviceCount; x++ )
			{
				// The loop index is cast straight to the connector enum, so device x gets the
				// connector whose numeric value is x; a value with no case throws
				// ArgumentOutOfRangeException.
				var labels = GetChannelLabels( ( NordenixCapConnector ) x );
				for ( var y = 0; y < Q21ChannelCount; y++ )
				{
					// Device x fills slots x*20 through x*20+19; for example, deviceCount 2 gives
					// 40 labels, and slot 25 holds the sixth label of the second device.
					retArr[ ( x * Q21ChannelCount ) + y ] = labels[ y ];
				}
			}

			return retArr;
		}
	}
}
