/*
 * Parses an XDF recording into typed LSL stream objects and looks streams up by type, id and
 * sample format. Load checks the "XDF:" magic code, then walks length-prefixed, tagged chunks.
 * Each stream header becomes an LSLStream whose sample type follows the header's channel format,
 * and each samples chunk is appended to the stream with the same id. Header, clock-offset,
 * boundary and footer chunks are read past but not kept. Streams stays null until Load meets a
 * stream header or a caller assigns it, so the getters need one of these first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.XDF
{
    /// <summary>
    /// T is the stream-info type that StreamInfoFactory parses each stream header into.
    /// </summary>
    public class XDFFile<T> where T : LSLStreamInfoBase
    {
        /// <summary>
        /// Kept in file order; the getters do not check it for null.
        /// </summary>
        public List<LSLStreamBase<T>> Streams { get; set; }

        public List<LSLStream<double, T>> GetStreams(string streamType = "eeg")
        {
            List<LSLStream<double, T>> result = new List<LSLStream<double, T>>();
            foreach (var stream in Streams)
            {
                // Type matching ignores case, so "EEG" and "eeg" both match the default.
                if (stream.StreamInfo.Type.Equals(streamType, StringComparison.InvariantCultureIgnoreCase))
                {
                    // A matching stream whose samples are not double makes the as cast yield null,
                    // and that null is still added.
                    result.Add(stream as LSLStream<double, T>);
                }
            }

            return result;
        }

        public LSLStream<double, T> GetDoubleStreamByStreamId(int streamId)
        {
            // When ids repeat, the first stream in file order is taken.
            var foundStream = Streams.FirstOrDefault(s => s.StreamId == streamId);
            if (foundStream == null)
            {
                return null;
            }

            // Only a channel format of exactly "double64" (ordinal, case-sensitive) returns the
            // stream; float32 and every other format give null.
            if (foundStream.StreamInfo.ChannelFormat == "float32")
            {
                return null;
            }

            if (foundStream.StreamInfo.ChannelFormat == "double64")
            {
                return foundStream as LSLStream<double, T>;
            }

            return null;
        }

        public LSLStream<float, T> GetFloatStreamByStreamId(int streamId)
        {
            var foundStream = Streams.FirstOrDefault(s => s.StreamId == streamId);
            if (foundStream == null)
            {
                return null;
            }

            // Same lookup as the double getter, for the float32 format only.
            if (foundStream.StreamInfo.ChannelFormat == "float32")
            {
                return foundStream as LSLStream<float, T>;
            }

            return null;
        }

        public LSLStream<string, T> GetStringStreamByStreamId(int streamId)
        {
            // No format check here: the as cast gives null when the stream holds another sample
            // type, or when no stream has that id.
            return Streams.FirstOrDefault(s => s.StreamId == streamId) as LSLStream<string, T>;
        }

        public LSLStream<int, T> GetIntStreamByStreamId(int streamId)
        {
            return Streams.FirstOrDefault(s => s.StreamId == streamId) as LSLStream<int, T>;
        }

        public LSLStream<string, T> GetEventsStream()
        {
            // Takes the first stream whose lower-cased type is "events". The direct cast throws
            // InvalidCastException if that stream's samples are not strings, and no match returns
            // null.
            return (LSLStream<string, T>)Streams.Find(s => s.StreamInfo.Type.ToLower().Equals("events"));
        }

        /// <summary>
        /// Load data from a file into the XDFFile instance
        /// </summary>
        /// <param name="filename">Path to the file to be loaded</param>
        /// <exception cref="ArgumentException">File can not be found</exception>
        /// <exception cref="FileLoadException">File header does not contain content of a valid XDF file.</exception>
        public Result Load(string filename)
        {
            // IsSuccessful is set only after every chunk has been read; a truncated samples chunk
            // returns res with Exception set instead.
            Result res = new Result();
            // A missing file gives ArgumentException rather than FileNotFoundException.
            if (!File.Exists(filename))
                throw new ArgumentException(filename + " does not exist.");

            Stream stream;
            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped here; UnauthorizedAccessException, which does not
                // derive from it, propagates unchanged.
                throw ExceptionHelper.CreateNFException("Can not open file", ex);
            }

            // The reader owns the stream, so disposing it in the finally block also closes the
            // file on every path, including exceptions and the early return.
            var fileReader = new BinaryReader(stream);

            try
            {
                // The file must begin with the four characters "XDF:"; anything else throws
                // FileLoadException after the finally block runs.
                string magicCode = new string(fileReader.ReadChars(4));
                if (!magicCode.Equals("XDF:"))
                {
                    throw new FileLoadException("File is not an XDF file.");
                }

                // read chunks
                while (fileReader.BaseStream.Position < fileReader.BaseStream.Length)
                {
                    // Each chunk is a variable-length size followed by a 16-bit tag. Every handler
                    // below must leave the reader at the next chunk's first byte, since the loop
                    // reads the next size from the current position.
                    ulong chunkLength = XDFChunk.ReadVariableLength(fileReader);
                    ChunkTag tag = (ChunkTag)fileReader.ReadUInt16();
                    switch (tag)
                    {
                        case ChunkTag.FileHeader:
                            {
                                // Built only to read past its bytes; the file header content is
                                // not kept.
                                FileHeaderChunk chunk = new FileHeaderChunk(fileReader, chunkLength);
                                break;
                            }
                        case ChunkTag.StreamHeader:
                            {
                                var chunk = new StreamHeaderChunk(fileReader, chunkLength);
                                // Streams is created lazily, so a file without stream headers
                                // leaves it null.
                                if (Streams == null)
                                {
                                    Streams = new List<LSLStreamBase<T>>();
                                }
                                
                                // The header's XML decides the sample type. double64, float32,
                                // int32 and string map to LSLStream of double, float, int and
                                // string, and any other format throws.
                                var streamInfo = StreamInfoFactory.FromXMLString<T>(chunk.GetText());
                                LSLStreamBase<T> lslStream;
                                switch (streamInfo.ChannelFormat)
                                {
                                    case "double64":
                                        lslStream = new LSLStream<double, T>
                                        {
                                            StreamId = chunk.StreamID,
                                            StreamInfo = streamInfo
                                        };
                                        break;
                                    case "float32":
                                        lslStream = new LSLStream<float, T>
                                        {
                                            StreamId = chunk.StreamID,
                                            StreamInfo = streamInfo
                                        };
                                        break;
                                    case "int32":
                                        lslStream = new LSLStream<int, T>
                                        {
                                            StreamId = chunk.StreamID,
                                            StreamInfo = streamInfo
                                        };
                                        break;
                                    case "string":
                                        lslStream = new LSLStream<string, T>
                                        {
                                            StreamId = chunk.StreamID,
                                            StreamInfo = streamInfo
                                        };
                                        break;
                                    default:
                                        throw new Exception("unsupported format");
                                }

                                Streams.Add(lslStream);
                                break;
                            }
                        case ChunkTag.Samples:
                            {
                                // Samples chunks start with a 4-byte stream id that is matched
                                // against headers already read. An id with no earlier header
                                // leaves foundStream null, and the format access below throws.
                                int id = fileReader.ReadInt32();
                                var foundStream = Streams.Find(s => s.StreamId == id);
                                try
                                {
                                    // The stream's channel format picks both the sample type to
                                    // decode and the concrete stream type to cast to. ChannelCount
                                    // is passed to ReadData along with the reader.
                                    switch (foundStream.StreamInfo.ChannelFormat)
                                    {
                                        case "double64":
                                            {
                                                var chunk = new SamplesChunk<double>(chunkLength,
                                                    channel_format_t.cft_double64);
                                                chunk.ReadData(fileReader, foundStream.StreamInfo.ChannelCount);
                                                ((LSLStream<double, T>)foundStream).AddNewChunk2Samples(chunk);
                                                break;
                                            }
                                        case "float32":
                                            {
                                                var chunk = new SamplesChunk<float>(chunkLength,
                                                    channel_format_t.cft_float32);
                                                chunk.ReadData(fileReader, foundStream.StreamInfo.ChannelCount);
                                                ((LSLStream<float, T>)foundStream).AddNewChunk2Samples(chunk);
                                                break;
                                            }
                                        case "int32":
                                            {
                                                var chunk = new SamplesChunk<int>(chunkLength,
                                                    channel_format_t.cft_int32);
                                                chunk.ReadData(fileReader, foundStream.StreamInfo.ChannelCount);
                                                ((LSLStream<int, T>)foundStream).AddNewChunk2Samples(chunk);
                                                break;
                                            }
                                        case "string":
                                            {
                                                var chunk = new SamplesChunk<string>(chunkLength,
                                                    channel_format_t.cft_string);
                                                chunk.ReadData(fileReader, foundStream.StreamInfo.ChannelCount);
                                                ((LSLStream<string, T>)foundStream).AddNewChunk2Samples(chunk);
                                                break;
                                            }
                                    }
                                }
                                catch (EndOfStreamException exc)
                                {
                                    // A truncated samples chunk ends loading early. Streams and
                                    // samples read so far stay in Streams, and the caller sees the
                                    // exception in the result instead of a throw.
                                    res.Exception = exc;
                                    return res;
                                }

                                break;
                            }
                        case ChunkTag.ClockOffset:
                            {
                                // Read past and discarded, like the file header.
                                ClockOffsetChunk chunk = new ClockOffsetChunk(fileReader, chunkLength);
                                break;
                            }
                        case ChunkTag.Boundary:
                            {
                                // Read past and discarded, like the file header.
                                BoundaryChunk chunk = new BoundaryChunk(fileReader, chunkLength);
                                break;
                            }
                        case ChunkTag.StreamFooter:
                            {
                                // Read past and discarded, like the file header.
                                StreamFooterChunk chunk = new StreamFooterChunk(fileReader, chunkLength);
                                break;
                            }
                        default:
                            // An unknown tag stops loading with ArgumentException, so the rest of
                            // the file is not read.
                            throw new ArgumentException("UnrecognizedChunk\n");
                    }
                }

                // Closes the stream on success; the finally block then disposes the reader too,
                // and disposing a stream twice is harmless.
                stream.Dispose();
                res.IsSuccessful = true;
                return res;
            }
            finally
            {
                fileReader?.Dispose();
            }
        }
    }
}
