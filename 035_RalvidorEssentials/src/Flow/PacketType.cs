/*
 * Byte-sized packet kind codes, numbered 0 to 3 in declaration order.
 */
namespace Ralvidor.Essentials.Flow
{
	public enum PacketType : byte
	{
		PCKT_STREAM = 0,
		PCKT_ACK,
		PCKT_POLL,
		PCKT_CONTROL
	}
}
