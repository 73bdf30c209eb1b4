using System;

namespace Ralvidor.Essentials
{
	public enum ChannelImpedanceInfoMode : int
	{
		/// <summary>
		/// Нет импекданса
		/// </summary>
		None = 0,

		/// <summary>
		/// У каждого электрода свой импеданс R
		/// </summary>
		Single = 1,

		/// <summary>
		/// Каждый канал измеряется по 2 R: AADiff, и Ref
		/// R = AADiff/2 + Ref/2
		/// </summary>
		Double = 2,
	}
}
