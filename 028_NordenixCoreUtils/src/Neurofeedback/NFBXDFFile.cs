/*
 * Adds fixed stream ids and type names to an XDF file, and looks up the NFB-events and
 * marker-events streams by type name, ignoring case.
 */
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.XDF;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBXDFFile : XDFFile<LSLStreamInfo>
	{
		public const int MarkerEventsStreamId = 2;
		public const int FeedbackStreamId = 3;
		public const int EventsStreamId = 4;

		public const string MarkerEventsStreamTypeName = "events";
		// ReSharper disable once InconsistentNaming
		public const string FeedbackStatStreamTypeName = "FeedbackStat";
		// ReSharper disable once InconsistentNaming
		public const string FeedbackEventsStreamTypeName = "NFBEvents";

		public LSLStream<string, LSLStreamInfo> GetNFBEventsStream()
		{
			// The matching stream is cast to a string-sample stream; a match with another sample
			// type makes the cast throw.
			return (LSLStream<string, LSLStreamInfo>)Streams.Find(s => s.StreamInfo.Type.Equals(FeedbackEventsStreamTypeName, System.StringComparison.InvariantCultureIgnoreCase));
		}

		public LSLStream<string, LSLStreamInfo> GetMarkerEventsStream()
		{
			return (LSLStream<string, LSLStreamInfo>)Streams.Find(s => s.StreamInfo.Type.Equals(MarkerEventsStreamTypeName, System.StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
