using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Map header class.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Map header.")]
	public class MapHeader
	{
		#region Private fields

		/// <summary>
		/// Only Description is filled by Load; Name and FileName keep whatever internal code
		/// assigns to these fields.
		/// </summary>
		internal string					m_strDescription;
		internal string					m_strName;
		internal string					m_strFileName;

		#endregion

		/// <summary>
		/// Map header description.
		/// </summary>
		[DescriptionAttribute("Map description.")]
		public string Description
		{ 
			get
			{
				return this.m_strDescription;
			}
			// Assignments are silently ignored, so the header can only be changed through the
			// internal fields.
			set
			{
			}
		}

		/// <summary>
		/// Map header name.
		/// </summary>
		[DescriptionAttribute("Map name.")]
		public string Name
		{ 
			get
			{
				return this.m_strName;
			}
			set
			{
			}
		}

		/// <summary>
		/// Map header file name.
		/// </summary>
		[DescriptionAttribute("Map file name.")]
		public string FileName
		{ 
			get
			{
				return this.m_strFileName;
			}
			set
			{
			}
		}

		#region Private methods

		/// <summary>
		/// The first string is read and discarded so the stream is positioned at the description
		/// that follows it.
		/// </summary>
		internal void Load(System.IO.BinaryReader reader)
		{
			reader.ReadString();	// Author.
			this.m_strDescription = reader.ReadString();	// Description.
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapHeader()
		{
		}

		#endregion
	}
}
