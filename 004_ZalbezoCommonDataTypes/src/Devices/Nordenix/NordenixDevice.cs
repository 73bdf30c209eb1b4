/*
 * Describes devices found on interface chains, and compares, copies and searches lists of those
 * chains. Each chain pairs an interface handle with an ordered device list. The chain list
 * compares chains by position, builds a copy that keeps only type and serial, finds a chain by
 * handle, and picks the first EEG-type device of each chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.Common.DataTypes.Devices.Nordenix
{
	public class NordenixDevice
	{
		public NordenixDeviceType Type { get; set; }
		public Byte Serial { get; set; }
		public String FirmwareVersion { get; set; }

		/// <summary>
		/// Only the 13- and 15-channel EEG types report impedance capability; every other type
		/// gives false.
		/// </summary>
		public Boolean ImpedanceCapable
		{
			get
			{
				switch ( Type )
				{
					case NordenixDeviceType.Eeg13Channel:
					case NordenixDeviceType.Eeg15Channel:
						return true;

					default: return false;
				}
			}
		}
		
		/// <summary>
		/// Identity is serial plus type, and FirmwareVersion is not compared; a null dev2 throws
		/// NullReferenceException.
		/// </summary>
		public Boolean IsSame( NordenixDevice dev2 )
		{
			if ( dev2.Serial != Serial )
				return false;
			if ( dev2.Type != Type )
				return false;
			return true;
		}
	}

	public class NordenixDeviceChain
	{
		public UInt16 InterfaceHandle { get; set; }
		public List<NordenixDevice> Devices { get; set; }
	}

	public class NordenixDeviceChainList : List<NordenixDeviceChain>
	{
		public NordenixDeviceChainList()
		{
		}

		public NordenixDeviceChainList( Int32 capacity ) : base( capacity )
		{
		}

		/// <summary>
		/// Chains are compared position by position, so the same chains in another order are not
		/// the same; within a chain only handle, device count, type and serial are compared.
		/// </summary>
		public Boolean Same( NordenixDeviceChainList deviceChainList )
		{
			if ( deviceChainList == null )
				return false;
			if ( Count != deviceChainList.Count )
				return false;
			for ( var x = 0; x < Count; x++ )
			{
				if ( this[ x ].InterfaceHandle != deviceChainList[ x ].InterfaceHandle )
					return false;
				// A null device list counts as zero devices, so a chain with a null list equals
				// one with an empty list.
				var thisDevCount = this[ x ].Devices == null ? 0 : this[ x ].Devices.Count;
				var listDevCount = deviceChainList[ x ].Devices == null ? 0 : deviceChainList[ x ].Devices.Count;
				if ( thisDevCount != listDevCount )
					return false;
				for ( var y = 0; y < thisDevCount; y++ )
				{
					if ( this[ x ].Devices?[ y ].Type != deviceChainList[ x ].Devices?[ y ].Type )
						return false;
					if ( this[ x ].Devices?[ y ].Serial != deviceChainList[ x ].Devices?[ y ].Serial )
						return false;
				}
			}
			return true;
		}

		public NordenixDeviceChainList DeepCopy()
		{
			var ret = new NordenixDeviceChainList( Count );
			for ( var x = 0; x < Count; x++ )
			{
				var cnt = this[ x ].Devices == null ? 0 : this[ x ].Devices.Count;
				// A chain with no devices gets a null list, not an empty one; Same still treats
				// the copy as equal. FirmwareVersion is not copied.
				var devices = cnt > 0 ? new List<NordenixDevice>( cnt ) : null;
				for ( var y = 0; y < cnt; y++ )
				{
					devices.Add( new NordenixDevice
					{
						Serial = this[ x ].Devices[ y ].Serial,
						Type = this[ x ].Devices[ y ].Type
					} );
				}

				ret.Add( new NordenixDeviceChain
				{
					InterfaceHandle = this[ x ].InterfaceHandle,
					Devices = devices
				} );
			}
			return ret;
		}

		/// <summary>
		/// Returns the device chain for a given PCAN handle
		/// </summary>
		public NordenixDeviceChain GetChain( UInt16 pcanHandle )
		{
			// Returns the first chain whose handle matches, or null if none does.
			foreach ( var chain in this )
			{
				if ( chain.InterfaceHandle == pcanHandle )
				{
					return chain;
				}
			}
			return null;
		}

		/// <summary>
		/// Determines the leftmost EEG-type device for each PCAN chain in the device chain list
		/// </summary>
		public List<NordenixDevice> GetQ21Devices()
		{
			var eegDeviceCodes = new List<NordenixDeviceType>()
			{
				NordenixDeviceType.Eeg4Channel, NordenixDeviceType.Eeg8Channel,
				NordenixDeviceType.Eeg10Channel, NordenixDeviceType.Eeg12Channel,
				NordenixDeviceType.Eeg13Channel, NordenixDeviceType.Eeg15Channel,
			};

			var retList = new List<NordenixDevice>();
			foreach ( var chain in this )
			{
				// Null or empty chains are skipped, so the result can hold fewer entries than
				// there are chains.
				if ( chain?.Devices == null || chain.Devices.Count == 0 )
					continue;

				// The first EEG-type device in list order is taken; a chain with no EEG device
				// adds nothing.
				var firstEegDevice = chain.Devices.FirstOrDefault( d => eegDeviceCodes.Contains( d.Type ) );
				if ( firstEegDevice != null )
					retList.Add( firstEegDevice );
			}

			return retList;
		}
	}
}
