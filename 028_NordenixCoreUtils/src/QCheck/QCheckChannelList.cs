/*
 * List of QCheckChannel items with two copy helpers: FromList copies references only, while
 * DeepCopy also clones each channel.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.QCheck {
	public class QCheckChannelList : List<QCheckChannel> {
		
		/// <summary>
		/// Size is only the initial capacity; the list starts empty.
		/// </summary>
		public QCheckChannelList(int size) : base(size)
		{
		}

		public static QCheckChannelList FromList(List<QCheckChannel> list) {
			var result = new QCheckChannelList(list.Count);
			foreach (var chan in list) {
				result.Add(chan);
			}

			return result;
		}

		public QCheckChannelList DeepCopy()
		{
			var newList = new QCheckChannelList(this.Count);
			foreach (var chan in this)
			{
				newList.Add(chan.DeepCopy());
			}
			return newList;
		}
	}
}
