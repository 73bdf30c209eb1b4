/*
 * Pairs a sample index with event text; the list type adds no members of its own.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBSessionEvent
	{
		public int SampleIndex { get; set; }

		public string EventDescription { get; set; }

	}

	public class NFBSessionEvents : List<NFBSessionEvent>
	{
	}
}
