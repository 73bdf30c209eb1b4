/*
 * Wraps an Info64 decoded from an info payload and answers the SD-state, battery and referent
 * queries that PacketInfoEx makes when the info type is INFO_TYPE_INFO_64.
 */
namespace Ralvidor.Essentials.Smart
{
		public class InfoBoxInfo64 : InfoBox, IInfoBoxSDState, IInfoBoxBatteryState, IInfoBoxReferents
		{
			Info64 info64__;

			public InfoBoxInfo64(byte[] contents_, long DataLength)
			{
				info64__ = new Info64(contents_, DataLength);
			}

			public SDCardState GetSDState()
			{
				return info64__.SDState;
			}

			public int GetBatteryPercent()
			{
				return HealthToPercent(info64__.BatteryHealth);
			}

			public unsafe byte[] GetReferentBytes()
			{
				// Copies the first eight bytes of info64__.referents into a new array through a
				// pinned pointer.
				byte[] buf = new byte[8];
				fixed (byte* _src = info64__.referents)
				{
					for (int i = 0; i < buf.Length; i++)
						buf[i] = _src[i];
				}
				return buf;
			}

			public override string ToString()
			{
				return info64__.ToString();
			}
		}
}
