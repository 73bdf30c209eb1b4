namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Order change action.
	/// </summary>
	[System.ComponentModel.Description("Order change action.")]
	public enum OrderChangeAction
	{
		/// <summary>
		/// Bring object to front.
		/// </summary>
		[System.ComponentModel.Description("Bring object to front.")]
		BringToFront,

		/// <summary>
		/// Send to back.
		/// </summary>
		[System.ComponentModel.Description("Send to back.")]
		SendToBack,

		/// <summary>
		/// Move one step backwards.
		/// </summary>
		[System.ComponentModel.Description("Move one step backwards.")]
		MoveBack,

		/// <summary>
		/// Move one step forward.
		/// </summary>
		[System.ComponentModel.Description("Move one step forward.")]
		MoveFront
	}
}
