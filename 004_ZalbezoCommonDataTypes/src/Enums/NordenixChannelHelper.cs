using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Enums
{
	public static class NordenixChannelHelper
	{
		/// <summary>
		/// Each enum value is used as an index into data, so data must be ordered by
		/// NordenixChannelOrder. An empty channel list gives 0/0, which is NaN.
		/// </summary>
		public static double Average( IReadOnlyList<double> data, List<NordenixChannelOrder> channels )
		{
			var count = channels.Count;
			var retVal = 0.0;
			foreach ( var ch in channels )
			{
				retVal += data[ ( int ) ch ];
			}
			return retVal / count;
		}
	}
}
