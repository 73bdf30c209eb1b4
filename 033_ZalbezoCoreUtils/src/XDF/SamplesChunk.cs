/*
 * Holds one stream's samples as one array per channel, plus optional per-sample timestamps, and
 * converts them to and from the binary samples chunk. Each sample is a marker byte (0, or 8
 * followed by a double timestamp), then one value per channel in the chunk's format. For writing,
 * the parameterless constructor derives the format from T, and WriteChunk sizes and writes the
 * whole chunk. For reading, the format-taking constructor is followed by ReadData, which starts at
 * the sample count. The three-argument constructor instead reads the stream id itself and decodes
 * doubles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.CoreUtils.XDF
{
    public class SamplesChunk<T> : XDFChunk
    {
        /// <summary>
        /// Set once in a constructor; it selects how values are decoded in ReadData and encoded and
        /// sized in WriteChunk.
        /// </summary>
        private readonly liblsl.channel_format_t _channelFormat;
        public int          StreamId    { get; set; }
        public List<T[]>    Samples     { get; set; } // Channel # , Sample #

        /// <summary>
        /// Can be null. if null, then implicit timestamp is used, which is sample index
        /// </summary>
        public double[] TimeStamps { get; set; }

        /// <summary>
        /// Taken from the first channel, so all channels are expected to be the same length; 0 when
        /// there are no channels.
        /// </summary>
        public ulong NumSamples
        {
            get
            {
                if (Samples == null || Samples.Count == 0)
                    return 0;

                return (ulong)Samples[0].Length;
            }
        }

        // This constructor is used only in writing
        public SamplesChunk()
            : base(ChunkTag.Samples)
        {
            _channelFormat = FormatOf(typeof(T));
        }

        /// <summary>
        /// Any other T maps to cf_undefined, for which ReadData throws and WriteChunk writes no
        /// channel values.
        /// </summary>
        private static liblsl.channel_format_t FormatOf(Type t)
        {
            if (t == typeof(double)) return liblsl.channel_format_t.cf_double64;
            if (t == typeof(float)) return liblsl.channel_format_t.cf_float32;
            if (t == typeof(int)) return liblsl.channel_format_t.cf_int32;
            if (t == typeof(string)) return liblsl.channel_format_t.cf_string;
            return liblsl.channel_format_t.cf_undefined;
        }

        /// <summary>
        /// Used for reading when the format is already known; call ReadData next to fill Samples.
        /// </summary>
        public SamplesChunk(ulong chunkLength, liblsl.channel_format_t format)
            : base(ChunkTag.Samples, chunkLength)
        {
            _channelFormat = format;
        }

        /// <summary>
        /// Rejects a count before any array is allocated from it. available is ChunkLength, capped
        /// further by the bytes left in a seekable stream. Dividing instead of multiplying count by
        /// bytesPerItem avoids overflow. For example, ChunkLength 100 with bytesPerItem 4 allows up
        /// to 25, and 26 throws.
        /// </summary>
        private void CheckLength(BinaryReader br, ulong count, ulong bytesPerItem)
        {
            ulong available = ChunkLength;
            var stream = br.BaseStream;
            if (stream.CanSeek)
                available = Math.Min(available, (ulong)Math.Max(0L, stream.Length - stream.Position));

            if (count > available / bytesPerItem)
                throw new ArgumentException("XDFFile is incorrectly formatted: length exceeds the chunk size.");
        }

        public void ReadData(BinaryReader br, int nChan)
        {
            ulong numSamples = ReadVariableLength(br);
            // Each sample takes at least a marker byte plus one byte per channel, so 1 + nChan is
            // a lower bound per sample.
            CheckLength(br, numSamples, (ulong)(1 + Math.Max(nChan, 0)));

            Samples = new List<T[]>();
            for (int chnl = 0; chnl < nChan; chnl++)
                Samples.Add(new T[numSamples]);

            for (ulong j = 0; j < numSamples; j++)
            {
                // read timestamps (optional)
                if (br.ReadByte() == 8)
                {
                    // Allocated at the first sample that carries a timestamp; samples without one
                    // keep 0.0 in the array.
                    TimeStamps = TimeStamps ?? new double[numSamples];
                    TimeStamps[j] = br.ReadDouble();
                }

                for (int chnl = 0; chnl < nChan; chnl++)
                {
                    switch (_channelFormat)
                    {
                        case liblsl.channel_format_t.cf_double64:
                            // ChangeType converts the decoded value to T, so T need not match the
                            // stored format; it throws when the conversion is impossible.
                            Samples[chnl][j] = (T)Convert.ChangeType(br.ReadDouble(), typeof(T));
                            break;
                        case liblsl.channel_format_t.cf_float32:
                            Samples[chnl][j] = (T)Convert.ChangeType(br.ReadSingle(), typeof(T));
                            break;
                        case liblsl.channel_format_t.cf_int32:
                            Samples[chnl][j] = (T)Convert.ChangeType(br.ReadInt32(), typeof(T));
                            break;
                        case liblsl.channel_format_t.cf_string:
                            {
                                // A string value is a variable-length byte count followed by that
                                // many UTF-8 bytes; CheckLength bounds the count before the buffer
                                // is allocated.
                                var length = ReadVariableLength(br);
                                CheckLength(br, length, 1);
                                var tempByteArray = new byte[length];
                                for (ulong k = 0; k < length; k++)
                                    tempByteArray[k] = br.ReadByte();
                                var s = Encoding.UTF8.GetString(tempByteArray);
                                Samples[chnl][j] = (T)Convert.ChangeType(s, typeof(T));
                            }
                            break;
                        default:
                            throw new Exception("Unknown chunk format");
                    }
                }
            }
        }

        public SamplesChunk(BinaryReader br, ulong chunkLength, int nChan) : base(ChunkTag.Samples, chunkLength)
        {
            // Fixed to doubles. Timestamps are skipped, so TimeStamps stays null.
            _channelFormat = liblsl.channel_format_t.cf_double64;
            StreamId = br.ReadInt32();
            ulong numSamples = ReadVariableLength(br);
            CheckLength(br, numSamples, (ulong)(1 + Math.Max(nChan, 0)));

            Samples = new List<T[]>();
            for (int chnl = 0; chnl < nChan; chnl++)
                Samples.Add(new T[numSamples]);

            for (ulong j = 0; j < numSamples; j++)
            {
                // read timestamps (optional)
                if (br.ReadByte() == 8)
                {
                    br.ReadDouble();
                }

                for (int chnl = 0; chnl < nChan; chnl++)
                {
                    if (_channelFormat == liblsl.channel_format_t.cf_double64)
                    {
                        Samples[chnl][j] = (T)Convert.ChangeType(br.ReadDouble(), typeof(T));
                    }
                    else
                    {
                        throw new Exception("Unknown chunk format");
                    }
                }
            }
        }
        public override string GetText()
        {
            return "Binary Data";
        }

        public override void SetText(string text)
        {
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            // Requires at least one channel, since Samples[0] throws on an empty list.
            ulong numSamples = (ulong)Samples[0].Length;
            byte length = GetLengthBytes(numSamples);
            int byteCount = 0; // count the channel sample bytes
            int timeStampByte = TimeStamps == null ? 0 : 8;

            switch (_channelFormat)
            {
                // String values vary in size, so each is counted: 1 size byte, its length bytes,
                // then one byte per char, matching the ASCII write below. For example, one channel
                // with no timestamps holding "ab" and "xyz" gives (1+1+1+2) + (1+1+1+3) = 11.
                case liblsl.channel_format_t.cf_string:
                    byteCount = 0;
                    for (int j = 0; j < Samples[0].Length; j++)
                    {
                        byteCount += 1;
                        byteCount += timeStampByte;
                        foreach (var chnl in Samples)
                        {
                            var s = (string)Convert.ChangeType(chnl[j], typeof(string));
                            var tempLength = s.Length;
                            byteCount += 1 + GetLengthBytes((ulong)tempLength) + s.Length;
                        }
                    }
                    break;
                case liblsl.channel_format_t.cf_double64:
                    // Fixed size per sample: marker, optional timestamp and 8 bytes per channel.
                    // For example, 10 samples with 4 channels and timestamps give 10 * (1 + 8 +
                    // 32) = 410.
                    byteCount = Samples[0].Length * (1 + timeStampByte + Samples.Count * 8);
                    break;
                case liblsl.channel_format_t.cf_float32:
                    byteCount = Samples[0].Length * (1 + timeStampByte + Samples.Count * 4);
                    break;
                case liblsl.channel_format_t.cf_int32:
                    byteCount = Samples[0].Length * (1 + timeStampByte + Samples.Count * 4);
                    break;
            }

            // 2 tag + 4 stream id + 1 size byte + the count's bytes + sample data, so ChunkLength
            // covers everything after its own length field. Continuing the example: 2 + 4 + 1 + 1
            // + 410 = 418.
            ChunkLength = (ulong)(2 + 4 + 1 + length + byteCount);
            base.WriteChunk(bw);
            bw.Write(StreamId);
            WriteVariableLength(bw, numSamples);

            for (ulong j = 0; j < NumSamples; j++)
            {
                if (TimeStamps == null)    // writing implicit timestamp, just collect time stamp data
                {
                    // Marker 0 tells the reader that no double follows.
                    bw.Write((byte)0);
                }
                else
                {
                    bw.Write((byte)8);
                    bw.Write(TimeStamps[j]);
                }

                for (int chnl = 0; chnl < Samples.Count; chnl++)
                {
                    switch (_channelFormat)
                    {
                        case liblsl.channel_format_t.cf_undefined:
                            break;
                        case liblsl.channel_format_t.cf_int16:
                            break;
                        case liblsl.channel_format_t.cf_int8:
                            break;
                        case liblsl.channel_format_t.cf_int64:
                            break;
                        case liblsl.channel_format_t.cf_float32:
                            bw.Write((float)Convert.ChangeType(Samples[chnl][j], typeof(float)));
                            break;
                        case liblsl.channel_format_t.cf_double64:
                            bw.Write((double)Convert.ChangeType(Samples[chnl][j], typeof(double)));
                            break;
                        case liblsl.channel_format_t.cf_string:
                            var s = (string)Convert.ChangeType(Samples[chnl][j], typeof(string));
                            var tempLength = s.Length;
                            WriteVariableLength(bw, (ulong)tempLength);
                            // ASCII emits exactly one byte per char, which keeps the output equal
                            // to the s.Length counted above; non-ASCII chars are written as '?'.
                            bw.Write(Encoding.ASCII.GetBytes(s));
                            break;
                        case liblsl.channel_format_t.cf_int32:
                            bw.Write((int)Convert.ChangeType(Samples[chnl][j], typeof(int)));
                            break;
                    }
                }
            }
        }
    }
}
