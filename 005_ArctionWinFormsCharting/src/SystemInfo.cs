using System;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Gets the system information.
	/// </summary>
	public struct SystemInfo
	{
		private string m_availableRam;

		private string m_usedRam;

		private string m_netFrameworkVersion;

		private float m_gen0HeapSize;

		private float m_gen1HeapSize;

		private float m_gen2HeapSize;

		private float m_finalizationSurvivors;

		private OperatingSystem m_os;

		private CultureInfo m_cultureInfo;

		/// <summary>
		/// Gets the available ram mb.
		/// </summary>
		public string AvailableRam => m_availableRam;

		/// <summary>
		/// Gets the used ram mb.
		/// </summary>
		public string UsedRam => m_usedRam;

		/// <summary>
		/// Gets the Gen 0 heap size in bytes.
		/// </summary>
		public float Gen0HeapSize => m_gen0HeapSize;

		/// <summary>
		/// Gets the Gen 1 heap size in bytes.
		/// </summary>
		public float Gen1HeapSize => m_gen1HeapSize;

		/// <summary>
		/// Gets the Gen 2 heap size in bytes.
		/// </summary>
		public float Gen2HeapSize => m_gen2HeapSize;

		/// <summary>
		/// Gets the statistic of how many bytes got finalized on last GC.
		/// </summary>
		public float FinalizationSurvivors => m_finalizationSurvivors;

		/// <summary>
		/// Gets the OS version.
		/// </summary>
		public OperatingSystem OS => m_os;

		/// <summary>
		/// Gets whether OS is 64bit.
		/// </summary>
		public bool Is64bit => Environment.Is64BitOperatingSystem;

		/// <summary>
		/// Gets the culture info of the system.
		/// </summary>
		public CultureInfo CultureInfo => m_cultureInfo;

		/// <summary>
		/// Gets the installed .Net framework version.
		/// </summary>
		public string NetFrameworkVersion => m_netFrameworkVersion;

		/// <summary>
		/// Gathers the system information.
		/// </summary>
		/// <remarks>System statistics that are gathered can be accessed via the <see cref="SystemInfo"/> properties. Gathering system statistics can consume some time.</remarks>
		public void GatherSystemInfo(bool gatherGCStats)
		{
			if (gatherGCStats)
			{
				GatherGCStats();
			}
			// Each value is gathered in its own try block, so one failure keeps the others. A
			// failing value gets a fallback string or null.
			try
			{
				// The performance counter value is a float; the unit suffix is appended to its
				// text.
				m_availableRam = new PerformanceCounter(eexkz.snhnm(56710), eexkz.snhnm(56765)).NextValue() + eexkz.snhnm(56750);
			}
			catch
			{
				m_availableRam = eexkz.snhnm(56738);
			}
			try
			{
				// Working set in bytes divided by 1024 twice gives MB. For example, 104857600
				// bytes gives 100.
				m_usedRam = (Process.GetCurrentProcess().WorkingSet64 / 1024f / 1024f).ToString() + eexkz.snhnm(56750);
			}
			catch
			{
				m_usedRam = eexkz.snhnm(56824);
			}
			try
			{
				m_cultureInfo = CultureInfo.CurrentCulture;
			}
			catch
			{
				m_cultureInfo = null;
			}
			try
			{
				m_os = Environment.OSVersion;
			}
			catch
			{
				m_os = null;
			}
			try
			{
				// This is the runtime version the assembly image targets, not a list of installed
				// frameworks.
				m_netFrameworkVersion = Assembly.GetExecutingAssembly().ImageRuntimeVersion;
			}
			catch
			{
				m_netFrameworkVersion = eexkz.snhnm(56601);
			}
		}

		/// <summary>
		/// Gathers the GC statistics.
		/// </summary>
		public void GatherGCStats()
		{
			// Each counter is read separately; a failing read gives NaN, so compare with
			// float.IsNaN, not ==.
			try
			{
				// The counter instance is named after the process, so it can fail or read another
				// process when several share that name.
				m_gen0HeapSize = new PerformanceCounter(eexkz.snhnm(56627), eexkz.snhnm(56611), Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch
			{
				m_gen0HeapSize = float.NaN;
			}
			try
			{
				m_gen1HeapSize = new PerformanceCounter(eexkz.snhnm(56627), eexkz.snhnm(56659), Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch
			{
				m_gen1HeapSize = float.NaN;
			}
			try
			{
				m_gen2HeapSize = new PerformanceCounter(eexkz.snhnm(56627), eexkz.snhnm(56643), Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch
			{
				m_gen2HeapSize = float.NaN;
			}
			try
			{
				m_finalizationSurvivors = new PerformanceCounter(eexkz.snhnm(56627), eexkz.snhnm(56691), Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch
			{
				m_finalizationSurvivors = float.NaN;
			}
		}

		/// <summary>
		/// Gets the string representation of the <see cref="SystemInfo"/>. 
		/// </summary>
		public override string ToString()
		{
			// Formatted the same way as the other info sections, starting on a new line.
			return ChartTools.wxpmp(Environment.NewLine + eexkz.snhnm(56474), this);
		}
	}
}
