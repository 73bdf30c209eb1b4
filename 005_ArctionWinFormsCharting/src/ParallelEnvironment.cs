using System.Threading.Tasks;

internal static class ParallelEnvironment
{
	#region License uses parallel

	static ParallelEnvironment()
	{
		s_parallelOptions = new LimitedParallelOptions();
		// Setting this through the property also sets State.Mode to -1, so the initial mode is
		// memory only and not offline.
		IsOnline = false;
	}

	public struct ConnectionState
	{		
		/// <summary>
		/// -1 memory only
		///  0 offline
		///  1 online.
		/// </summary>
		public int Mode;
	}

	/// <summary>
	/// The value is maintained by the main LightningChart library.
	/// </summary>
	public static ConnectionState State;
	#endregion

	static bool s_online;
	public static bool IsOnline
	{
		get { return s_online; }
		set
		{
			s_online = value;
			// Only modes 1 and -1 are ever set here; 0 is never assigned through this property.
			State.Mode = (value) ? 1 : -1;
		}
	}

	static ParallelOptions s_parallelOptions;
	/// <summary>
	/// Static parallel options. Concurrency limitation per process.
	/// Store this in your own static variable and reuse it.
	/// </summary>
	public static ParallelOptions SharedParallelOptions
	{
		get
		{
			// One instance is shared by every caller in the process, so any change to it affects
			// all of them.
			return s_parallelOptions;
		}
	}
	/// <summary>
	/// New instance of ParallelOptions, Concurrency limitation per process.
	/// You don't have to store this.
	/// </summary>
	/// <returns>New parallel options</returns>
	public static ParallelOptions CreateParallelOptions()
	{
		return new LimitedParallelOptions();
	}

	/// <summary>
	/// New instance of ParallelOptions from given source: clone.
	/// You don't have to store this.
	/// </summary>
	/// <returns>Cloned parallel options</returns>
	public static ParallelOptions CloneParallelOptions(ParallelOptions source)
	{
		return new LimitedParallelOptions(source);
	}

}
