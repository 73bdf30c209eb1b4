/*
 * Builds Smart amplifier recordings in memory and reads them back with SmartEEGFile. It checks the
 * parsed header fields, how 24-bit samples are decoded, that a packet with a bad checksum is
 * skipped, and the exception raised at the end of the file. ReadHeader must be called before
 * ReadPacketSignal, which then reads one packet per call.
 */
using System;
using System.IO;
using Ralvidor.Essentials.Smart;
using Xunit;

namespace Program.Tests.Devices
{
    public class SmartEEGFileTests
    {
        private const int PacketDataSize = 81;

        /// <summary>A 24-channel signal packet: 3 chips of one service word and 8 samples, 3 bytes each.</summary>
        private static byte[] SignalPacket(int tick)
        {
            // The 81 data bytes get 5 framing bytes in front and 1 after: start marker, type, a
            // zero byte, length, and checksum, then the end marker.
            var packet = new byte[PacketDataSize + 6];
            var type = (byte)SmartConst.PacketType.PACK_SIGNALS;
            packet[0] = 0xA5;
            packet[1] = type;
            packet[2] = 0;
            packet[3] = PacketDataSize;
            // The checksum is the type plus the length, truncated to a byte. Raising this byte by
            // one is how MakeFile breaks a packet.
            packet[4] = (byte)(type + PacketDataSize);
            for (int chip = 0; chip < 3; chip++)
            {
                for (int channel = 0; channel < 8; channel++)
                {
                    int value = tick * 100 + chip * 8 + channel - 50;
                    // Each chip block is 27 bytes, starting with a 3-byte service word left at
                    // zero. For chip 1, channel 1 this gives p = 5 + 27 + 3 + 3 = 38.
                    int p = 5 + chip * 27 + 3 + channel * 3;
                    // Big-endian 24-bit two's complement. For tick 0, chip 0, channel 0 the value
                    // -50 is written as FF FF CE.
                    packet[p] = (byte)(value >> 16);
                    packet[p + 1] = (byte)(value >> 8);
                    packet[p + 2] = (byte)value;
                }
            }
            packet[packet.Length - 1] = 0x5A;
            return packet;
        }

        /// <summary>A recording as the amplifier writes it: the 512-byte header, then signal packets.</summary>
        private static unsafe MemoryStream MakeFile(DateTime recorded, int packets, int brokenPacket)
        {
            // The header is unsafe to read because header.Contents is indexed byte by byte in the
            // copy below.
            var header = new SmartFileHeaderEx();
            header.UpdateSignature();
            header.HeaderDateTime = recorded;
            header.HeaderSize = SmartFileHeaderEx.BaseContentsLength;
            var file = new MemoryStream();
            var headerBytes = new byte[SmartFileHeaderEx.BaseContentsLength];
            for (int i = 0; i < headerBytes.Length; i++)
                headerBytes[i] = header.Contents[i];
            file.Write(headerBytes);
            for (int tick = 0; tick < packets; tick++)
            {
                var packet = SignalPacket(tick);
                // A brokenPacket of -1 never matches a tick, so the file has no bad packets.
                if (tick == brokenPacket) packet[4]++;
                file.Write(packet);
            }
            file.Position = 0;
            return file;
        }

        [Fact]
        public void ReadsTheHeaderAndSamplesOfARecording()
        {
            var recorded = new DateTime(2024, 5, 17, 13, 45, 30);
            var reader = new SmartEEGFile();

            Assert.True(reader.ReadHeader(MakeFile(recorded, 100, -1)));
            Assert.Equal(SmartHeaderMode.Customized, reader.Mode);
            Assert.Equal(recorded, reader.HeaderDateTime);
            Assert.Equal(250, reader.SamplingFrequency);
            Assert.Equal(92, reader.DeviceVersion);
            Assert.Equal(PacketDataSize + 6, reader.SignalPacketSize);

            int depth = 0;
            var first = reader.ReadPacketSignal(ref depth);
            var second = reader.ReadPacketSignal(ref depth);
            // Samples are 24-bit, returned in the top three bytes of an int.
            Assert.Equal(-50 * 256, first.GetSignalData(0));
            // Channel 23 is chip 2, channel 7: 16 + 7 - 50 = -27, returned as -27 * 256 = -6912.
            Assert.Equal((23 - 50) * 256, first.GetSignalData(23));
            Assert.Equal((100 + 9 - 50) * 256, second.GetSignalData(9));
        }

        [Fact]
        public void SkipsAPacketWithABadChecksumAndStopsAtTheEnd()
        {
            var reader = new SmartEEGFile();
            reader.ReadHeader(MakeFile(new DateTime(2024, 1, 1), 100, 1));

            int depth = 0;
            Assert.Equal(-50 * 256, reader.ReadPacketSignal(ref depth).GetSignalData(0));
            // Packet 1 has a bad checksum, so the second read returns tick 2: 200 - 50 = 150,
            // shifted to 38400.
            Assert.Equal((200 - 50) * 256, reader.ReadPacketSignal(ref depth).GetSignalData(0));
            // The reader raises depth while skipping the broken packet.
            Assert.True(depth > 0);

            Action readToEnd = () =>
            {
                while (true)
                {
                    // Depth is reset before each read so that only the end of the file, not a skip
                    // count, can stop the loop.
                    depth = 0;
                    reader.ReadPacketSignal(ref depth);
                }
            };
            var end = Assert.Throws<Exception>(readToEnd);
            Assert.Equal(SmartEEGFile.ExceptionMessage_SmartHeader_SignalPacket_EndOfFile, end.Message);
        }
    }
}
