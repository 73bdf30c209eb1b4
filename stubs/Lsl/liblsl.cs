// Stand-in for the LSL binding (Zalbezo.CoreUtils.Lsl.liblsl) and its native library, loopback only.
// An outlet listens on the first free TCP port of a fixed range on 127.0.0.1; resolving asks each port of
// that range for its stream info, so outlets of this and other programs on this machine are found.
// An inlet connects to its outlet and receives every sample pushed after it was created, in order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

namespace Zalbezo.CoreUtils.Lsl
{
    public static class liblsl
    {
        public const double IRREGULAR_RATE = 0.0;
        public const double FOREVER = 32000000.0;
        private const int FirstPort = 16572;
        private const int PortCount = 64;

        public enum channel_format_t
        {
            cf_undefined = 0,
            cf_float32 = 1, cft_float32 = 1,
            cf_double64 = 2, cft_double64 = 2,
            cf_string = 3, cft_string = 3,
            cf_int32 = 4, cft_int32 = 4,
            cf_int16 = 5, cft_int16 = 5,
            cf_int8 = 6, cft_int8 = 6,
            cf_int64 = 7, cft_int64 = 7,
            cft_char8 = 8
        }

        private static readonly string[] FormatNames = { "undefined", "float32", "double64", "string", "int32", "int16", "int8", "int64", "char8" };

        /// <summary>Seconds of the machine's monotonic clock, the same in every program on this machine.</summary>
        public static double local_clock() => Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency;

        public class LostException : Exception
        {
            public LostException(string message) : base(message) { }
        }

        public class XMLElement
        {
            private readonly XElement _element;

            internal XMLElement(XElement element) { _element = element; }

            public bool empty() => _element == null;

            public XMLElement child(string name) => new XMLElement(_element?.Element(name));

            public XMLElement next_sibling() => new XMLElement(_element?.ElementsAfterSelf().FirstOrDefault());

            public string child_value() => _element?.Nodes().OfType<XText>().FirstOrDefault()?.Value ?? "";

            public XMLElement append_child(string name)
            {
                var child = new XElement(name);
                _element.Add(child);
                return new XMLElement(child);
            }

            public XMLElement append_child_value(string name, string value)
            {
                _element.Add(new XElement(name, value ?? ""));
                return this;
            }
        }

        public class StreamInfo
        {
            internal readonly XElement Xml;
            internal int Port;

            public StreamInfo(string name, string type, int channel_count = 1, double nominal_srate = IRREGULAR_RATE,
                channel_format_t channel_format = channel_format_t.cf_float32, string source_id = "")
            {
                Xml = new XElement("info",
                    new XElement("name", name), new XElement("type", type),
                    new XElement("channel_count", channel_count), new XElement("nominal_srate", nominal_srate),
                    new XElement("channel_format", FormatNames[(int)channel_format]), new XElement("source_id", source_id ?? ""),
                    new XElement("created_at", local_clock()), new XElement("uid", Guid.NewGuid().ToString()),
                    new XElement("hostname", Dns.GetHostName()), new XElement("desc"));
            }

            internal StreamInfo(XElement xml, int port)
            {
                Xml = xml;
                Port = port;
            }

            private string Field(string name) => Xml.Element(name)?.Value ?? "";

            public string name() => Field("name");
            public string type() => Field("type");
            public int channel_count() => int.Parse(Field("channel_count"), CultureInfo.InvariantCulture);
            public double nominal_srate() => double.Parse(Field("nominal_srate"), CultureInfo.InvariantCulture);
            public string source_id() => Field("source_id");
            public string hostname() => Field("hostname");
            internal string uid() => Field("uid");

            public channel_format_t channel_format()
            {
                int index = Array.IndexOf(FormatNames, Field("channel_format"));
                return (channel_format_t)Math.Max(0, index);
            }

            public XMLElement desc() => new XMLElement(Xml.Element("desc"));

            public string as_xml() => "<?xml version=\"1.0\"?>\n" + Xml;
        }

        public class StreamOutlet : IDisposable
        {
            private readonly StreamInfo _info;
            private readonly TcpListener _listener;
            private readonly bool _strings;
            private readonly List<BinaryWriter> _consumers = new List<BinaryWriter>();
            private bool _closed;

            public StreamOutlet(StreamInfo info)
            {
                _info = info;
                _strings = info.channel_format() == channel_format_t.cf_string;
                for (int port = FirstPort; port < FirstPort + PortCount && _listener == null; port++)
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    try
                    {
                        listener.Start();
                        _listener = listener;
                        info.Port = port;
                    }
                    catch (SocketException)
                    {
                    }
                }
                if (_listener == null)
                    throw new IOException("No free LSL port on 127.0.0.1.");
                new Thread(Accept) { IsBackground = true }.Start();
            }

            private void Accept()
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }

            // A request "info" gets the stream info; "stream" gets it too, then every sample pushed after it.
            private void Serve(TcpClient client)
            {
                try
                {
                    client.NoDelay = true;
                    var stream = client.GetStream();
                    stream.ReadTimeout = 2000;
                    var request = new BinaryReader(stream).ReadString();
                    var writer = new BinaryWriter(stream);
                    lock (_consumers)
                    {
                        writer.Write(_info.as_xml());
                        writer.Flush();
                        if (request == "stream" && !_closed)
                        {
                            _consumers.Add(writer);
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                }
                client.Dispose();
            }

            private void Send<T>(int count, Func<int, double> timeStamp, Func<int, int, T> value, int channels)
            {
                lock (_consumers)
                {
                    for (int c = _consumers.Count - 1; c >= 0; c--)
                    {
                        var writer = _consumers[c];
                        try
                        {
                            for (int s = 0; s < count; s++)
                            {
                                writer.Write(timeStamp(s));
                                for (int ch = 0; ch < channels; ch++)
                                {
                                    // Every non-string format, int64 included, goes over the wire
                                    // as a double here, so integers beyond 2^53 lose precision.
                                    // LSL sends each channel in its declared format.
                                    if (_strings)
                                        writer.Write(Convert.ToString(value(s, ch), CultureInfo.InvariantCulture) ?? "");
                                    else
                                        writer.Write(Convert.ToDouble(value(s, ch), CultureInfo.InvariantCulture));
                                }
                            }
                            writer.Flush();
                        }
                        catch (Exception)
                        {
                            writer.Dispose();
                            _consumers.RemoveAt(c);
                        }
                    }
                }
            }

            public void push_sample<T>(T[] data, double timestamp = 0.0)
            {
                if (timestamp == 0.0) timestamp = local_clock();
                Send(1, _ => timestamp, (_, ch) => data[ch], data.Length);
            }

            /// <summary>Rows are samples; the time stamp is that of the last one, earlier ones go back by the sampling period.</summary>
            public void push_chunk<T>(T[,] data, double timestamp = 0.0)
            {
                if (timestamp == 0.0) timestamp = local_clock();
                int count = data.GetLength(0);
                double rate = _info.nominal_srate();
                Send(count, s => rate > 0 ? timestamp - (count - 1 - s) / rate : timestamp, (s, ch) => data[s, ch], data.GetLength(1));
            }

            public void Dispose()
            {
                lock (_consumers)
                {
                    if (_closed) return;
                    _closed = true;
                    _listener.Stop();
                    foreach (var writer in _consumers) writer.Dispose();
                    _consumers.Clear();
                }
            }
        }

        public class StreamInlet : IDisposable
        {
            private readonly Queue<(double timeStamp, object[] values)> _samples = new Queue<(double, object[])>();
            private readonly int _maxSamples;
            private StreamInfo _info;
            private TcpClient _client;
            private bool _lost;

            /// <summary>
            /// Connects at once, so every sample pushed after this returns is received (the queue starts empty,
            /// which is what flush asks for). Older samples are dropped beyond max_buflen seconds.
            /// </summary>
            public StreamInlet(StreamInfo info, int max_buflen = 360, bool flush = false)
            {
                _info = info;
                double rate = info.nominal_srate();
                _maxSamples = Math.Max(1, (int)(max_buflen * (rate > 0 ? rate : 100)));
                try
                {
                    _client = new TcpClient();
                    if (!_client.ConnectAsync(IPAddress.Loopback, info.Port).Wait(2000))
                        throw new IOException("timeout");
                    _client.NoDelay = true;
                    var stream = _client.GetStream();
                    new BinaryWriter(stream).Write("stream");
                    var reader = new BinaryReader(stream);
                    _info = new StreamInfo(XElement.Parse(reader.ReadString()), info.Port);
                    new Thread(() => Receive(reader)) { IsBackground = true }.Start();
                }
                catch (Exception)
                {
                    _client.Dispose();
                    _lost = true;
                }
            }

            private void Receive(BinaryReader reader)
            {
                bool strings = _info.channel_format() == channel_format_t.cf_string;
                int channels = _info.channel_count();
                try
                {
                    while (true)
                    {
                        double timeStamp = reader.ReadDouble();
                        var values = new object[channels];
                        for (int ch = 0; ch < channels; ch++)
                            values[ch] = strings ? reader.ReadString() : reader.ReadDouble();
                        lock (_samples)
                        {
                            _samples.Enqueue((timeStamp, values));
                            if (_samples.Count > _maxSamples) _samples.Dequeue();
                            Monitor.PulseAll(_samples);
                        }
                    }
                }
                catch (Exception)
                {
                    lock (_samples)
                    {
                        _lost = true;
                        Monitor.PulseAll(_samples);
                    }
                }
            }

            public StreamInfo info() => _info;

            /// <summary>Both ends run on this machine's clock.</summary>
            public double time_correction() => 0.0;

            // Waits under the lock until a sample is queued, the stream is lost or the deadline passes.
            private bool Next(DateTime deadline, out (double timeStamp, object[] values) sample)
            {
                while (_samples.Count == 0 && !_lost)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) break;
                    Monitor.Wait(_samples, left.TotalMilliseconds > int.MaxValue ? int.MaxValue : (int)left.TotalMilliseconds + 1);
                }
                return _samples.TryDequeue(out sample);
            }

            private static T Convert2<T>(object value) => (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);

            /// <summary>Returns the sample's time stamp, or 0.0 when none came within the timeout.</summary>
            public double pull_sample<T>(T[] sample, double timeout = FOREVER)
            {
                lock (_samples)
                {
                    if (!Next(Deadline(timeout), out var next))
                    {
                        // This stub never reconnects: once the connection drops, a pull that finds
                        // the queue empty throws. LSL inlets with recovery on, which is their
                        // default, resolve the stream again and keep waiting.
                        if (_lost) throw new LostException("The stream has been lost.");
                        return 0.0;
                    }
                    for (int ch = 0; ch < sample.Length && ch < next.values.Length; ch++)
                        sample[ch] = Convert2<T>(next.values[ch]);
                    return next.timeStamp;
                }
            }

            /// <summary>Fills rows (samples) until the buffer is full or the timeout passes; returns the rows filled.</summary>
            public int pull_chunk<T>(T[,] data_buffer, double[] timestamp_buffer, double timeout = 0.0)
            {
                var deadline = Deadline(timeout);
                int rows = data_buffer.GetLength(0), channels = data_buffer.GetLength(1), filled = 0;
                lock (_samples)
                {
                    while (filled < rows && Next(deadline, out var next))
                    {
                        for (int ch = 0; ch < channels && ch < next.values.Length; ch++)
                            data_buffer[filled, ch] = Convert2<T>(next.values[ch]);
                        timestamp_buffer[filled++] = next.timeStamp;
                    }
                    if (filled == 0 && _lost) throw new LostException("The stream has been lost.");
                }
                return filled;
            }

            public void close_stream()
            {
                // Closing is final here: Receive then ends and marks the inlet lost, so later
                // pulls throw once the queue is empty. In LSL, a closed inlet connects again on a
                // later open_stream or pull.
                _client.Dispose();
            }

            public void Dispose() => close_stream();
        }

        private static DateTime Deadline(double timeout) =>
            timeout >= FOREVER ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(Math.Max(0, timeout));

        private static IEnumerable<StreamInfo> Probe()
        {
            for (int port = FirstPort; port < FirstPort + PortCount; port++)
            {
                StreamInfo info = null;
                try
                {
                    using var client = new TcpClient();
                    if (client.ConnectAsync(IPAddress.Loopback, port).Wait(200))
                    {
                        var stream = client.GetStream();
                        stream.ReadTimeout = 500;
                        new BinaryWriter(stream).Write("info");
                        // Info read here already carries the desc element. In LSL, resolved stream
                        // info lacks the description, and only an inlet's info() returns it.
                        info = new StreamInfo(XElement.Parse(new BinaryReader(stream).ReadString()), port);
                    }
                }
                catch (Exception)
                {
                }
                if (info != null) yield return info;
            }
        }

        /// <summary>Streams whose info field prop equals value; waits until minimum are found or the timeout passes.</summary>
        public static StreamInfo[] resolve_stream(string prop, string value, int minimum = 1, double timeout = FOREVER)
        {
            var deadline = Deadline(timeout);
            while (true)
            {
                var found = Probe().Where(i => i.Xml.Element(prop)?.Value == value).ToArray();
                if (found.Length >= minimum || DateTime.UtcNow >= deadline) return found;
                Thread.Sleep(50);
            }
        }

        /// <summary>All streams seen within wait_time seconds.</summary>
        public static StreamInfo[] resolve_streams(double wait_time = 1.0)
        {
            var deadline = Deadline(wait_time);
            var found = new Dictionary<string, StreamInfo>();
            do
            {
                foreach (var info in Probe()) found[info.uid()] = info;
                Thread.Sleep(50);
            } while (DateTime.UtcNow < deadline);
            return found.Values.ToArray();
        }
    }
}
