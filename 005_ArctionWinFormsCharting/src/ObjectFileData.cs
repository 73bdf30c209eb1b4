using System;

namespace Arction.WinForms.Charting
{
	/// <summary> Object file data.
	/// 
	/// </summary>
	public class ObjectFileData : Arction.RenderingEngine.ObjectFileDataBase
	{
		/// <summary> Constructor.
		/// 
		/// </summary>
		public ObjectFileData(int count)
			: base(count)
		{
		}
	}
}
