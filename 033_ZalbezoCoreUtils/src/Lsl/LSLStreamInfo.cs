/*
 * Describes an LSL stream and moves that description between a liblsl StreamInfo, serialized XML
 * and an XDF file. The description covers name, type, channel count, rate, format, source id and
 * EEG metadata. The abstract base holds the shared fields and the format conversions, and writes
 * XDF files chunk by chunk. LSLStreamInfo adds the EEG description and supplies its own type for
 * serialization. Factory methods build fixed descriptions for defaults and tests.
 */
using System;
using Zalbezo.CoreUtils.Helpers;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.XDF;
using Zalbezo.Common.DataTypes.Analysis;



namespace Zalbezo.CoreUtils.Lsl
{
    [XmlType("info")]
    public class LSLStreamInfo : LSLStreamInfoBase // lslstreaminfo_t
    {
        [XmlElement("desc")]
        public LSLEEGMetaData Description { get; set; }

        /// <summary>
        /// Base fields are copied directly. The desc tree is searched only for channel entries, so
        /// reference and acquisition details are not read. With no channels element, Channels is
        /// left unassigned.
        /// </summary>
        public static LSLStreamInfo FromInletInfo(liblsl.StreamInfo info)
        {
            liblsl.XMLElement desc = info.desc();

            LSLEEGMetaData metaData = new LSLEEGMetaData();

            liblsl.XMLElement channels = desc.child("channels");
            if (!channels.empty())
            {
                List<EEGChannel> eegChs = new List<EEGChannel>();
                for (liblsl.XMLElement ch = channels.child("channel"); !ch.empty(); ch = ch.next_sibling())
                {
                    liblsl.XMLElement chLoc = ch.child("location");
                    // Stays null when the channel has no location element, so such a channel has
                    // no position rather than one at the origin.
                    ElectrodeLocation channelLocation = null;
                    if (!chLoc.empty())
                    {
                        // A missing or unparsable coordinate becomes 0 because the TryParse result
                        // is ignored. Invariant culture means '.' is always the decimal separator.
                        double.TryParse(chLoc.child("X").child_value(), NumberStyles.Float, CultureInfo.InvariantCulture, out double x);
                        double.TryParse(chLoc.child("Y").child_value(), NumberStyles.Float, CultureInfo.InvariantCulture, out double y);
                        double.TryParse(chLoc.child("Z").child_value(), NumberStyles.Float, CultureInfo.InvariantCulture, out double z);

                        channelLocation = new ElectrodeLocation { X = x, Y = y, Z = z };
                    }

                    var eegChannel = new EEGChannel
                    {
                        Label = ch.child("label").child_value(),
                        Unit = ch.child("unit").child_value(),
                        Location = channelLocation,
                    };

                    eegChs.Add(eegChannel);

                }

                metaData.Channels = eegChs.ToArray();
            }

            // The format conversion throws for any format other than double64, string, float32 and
            // int32.
            return new LSLStreamInfo
            {
                Name = info.name(),
                Type = info.type(),
                ChannelCount = info.channel_count(),
                NominalSamplingRate = info.nominal_srate(),
                SourceId = info.source_id(),
                ChannelFormat = GetLibLslChannelFormat(info.channel_format()),
                Description = metaData
            };
        }

        /// <summary>
        /// Default 19-channel, 250 Hz double64 EEG description, with metadata from
        /// LSLEEGMetaData.FactoryDefault.
        /// </summary>
        public static LSLStreamInfo FactoryDefault()
        {
            return new LSLStreamInfo
            {
                ChannelCount = 19,
                Type = "EEG",
                NominalSamplingRate = 250,
                Description = LSLEEGMetaData.FactoryDefault(),
                Name = "Default LSL EEG Stream Information",
                ChannelFormat = "double64",
                SourceId = "NoSourceId"
            };
        }

        /// <summary>
        /// Four-channel test description with generic labels, an A1A2 reference and generic
        /// acquisition details.
        /// </summary>
        public static LSLStreamInfo Factory4Channel()
        {
            var result = new LSLStreamInfo
            {
                Name = "TestStream4Ch",
                ChannelCount = 4,
                Type = "EEG",
                NominalSamplingRate = 250,
                ChannelFormat = "double64",
                SourceId = "UnitTest"
            };

            result.Description = new LSLEEGMetaData
            {
                Channels = new[] { new EEGChannel { Label = "Ch1", Unit = "micro-volts" }, new EEGChannel { Label = "Ch2", Unit = "micro-volts" }, new EEGChannel { Label = "Ch3", Unit = "micro-volts" }, new EEGChannel { Label = "Ch4", Unit = "micro-volts" } },
                Reference = new Reference { Label = "A1A2", CommonAverage = "No", Substracted = "Yes" },
                Acquisition = new Acquisition { Manufacturer = "Generic Manufacturer", Model = "Generic Model", Precision = 16, CompensatedLag = 0.0 }
            };

            return result;
        }


        /// <summary>
        /// Two-channel variant labelled T3 and T4, names that Generate1020Data can map to rows.
        /// </summary>
        public static LSLStreamInfo Factory2Channel()
        {
            var result = new LSLStreamInfo
            {
                Name = "TestStream2Ch",
                ChannelCount = 2,
                Type = "EEG",
                NominalSamplingRate = 250,
                ChannelFormat = "double64",
                SourceId = "UnitTest"
            };

            result.Description = new LSLEEGMetaData
            {
                Channels = new[] { new EEGChannel { Label = "T3", Unit = "micro-volts" }, new EEGChannel { Label = "T4", Unit = "micro-volts" } },
                Reference = new Reference { Label = "A1A2", CommonAverage = "No", Substracted = "Yes" },
                Acquisition = new Acquisition { Manufacturer = "Generic Manufacturer", Model = "Generic Model", Precision = 16, CompensatedLag = 0.0 }
            };

            return result;
        }



        static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }
        static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }


        /// <summary>
        /// Write default LSLEEGInfo object to xdf file, just for test purposes
        /// </summary>
        public static void CreateADefaultXDFFile(string path)
        {
            // One list entry per channel, 19 in all, matching the ChannelCount of FactoryDefault.
            List<double[]> samples = new List<double[]>();

            for (int i = 0; i < 19; i++) samples.Add(ArrayHelpers.Constant1DArr<double>(100, 1.0));
            FactoryDefault().SaveToXDF(samples, path);
        }

        /// <summary>
        /// Returns null when there is no channel metadata; otherwise Description.Channels must hold
        /// at least ChannelCount entries.
        /// </summary>
        public string[] ChannelNames()
        {
            if (Description?.Channels == null) return null;

            var result = new string[ChannelCount];
            for (int i = 0; i < ChannelCount; i++) result[i] = Description.Channels[i].Label;
            return result;
        }

        /// <summary>
        /// Description must be set, as FromInletInfo and the factories do.
        /// </summary>
        public override void DescriptionWrite2OutletDesc(liblsl.XMLElement xmlElement)
        {
            Description.Write2OutletDesc(xmlElement);
        }

        /// <summary>
        /// Passes its own type so the header XML uses LSLStreamInfo's element names, including
        /// desc.
        /// </summary>
        public override void WriteStreamHeaderChunk(int streamid, BinaryWriter xdfwriter)
        {
            WriteStreamHeaderChunk<LSLStreamInfo>(streamid,xdfwriter);
        }
    }


    //Base info for LSL Streams
    public abstract class LSLStreamInfoBase
    {
        public abstract void DescriptionWrite2OutletDesc(liblsl.XMLElement xmlElement);

        public abstract void WriteStreamHeaderChunk(int streamid, BinaryWriter xdfwriter);

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("channel_count")]
        public int ChannelCount { get; set; }

        [XmlElement("nominal_srate")]
        public double NominalSamplingRate { get; set; }

        [XmlElement("channel_format")]
        public string ChannelFormat { get; set; }

        [XmlElement("source_id")]
        public string SourceId { get; set; }

        /// <summary>
        /// Accepts only double64, string and float32. Any other text, including int32 or null,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        protected liblsl.channel_format_t GetLibLslChannelFormat()
        {
            switch (ChannelFormat)
            {
                case "double64":
                    return liblsl.channel_format_t.cf_double64;
                case "string":
                    return liblsl.channel_format_t.cf_string;
                case "float32":
                    return liblsl.channel_format_t.cf_float32;
            }
            throw new ArgumentOutOfRangeException("Unknown channel format");
        }

        /// <summary>
        /// Reverse mapping, which also knows int32; other formats such as int16 throw.
        /// </summary>
        protected static string GetLibLslChannelFormat(liblsl.channel_format_t channelFormat)
        {
            switch (channelFormat)
            {
                case liblsl.channel_format_t.cf_double64:
                    return "double64";
                case liblsl.channel_format_t.cf_string:
                    return "string";
                case liblsl.channel_format_t.cf_float32:
                    return "float32";
                case liblsl.channel_format_t.cf_int32:
                    return "int32";
            }
            throw new ArgumentOutOfRangeException("Unknown channel format");
        }

        /// <summary>
        /// Builds the base fields first, then lets the subclass append its description to the new
        /// desc node.
        /// </summary>
        public liblsl.StreamInfo ToInletInfo()
        {
            var info = new liblsl.StreamInfo(Name, Type, ChannelCount, NominalSamplingRate, GetLibLslChannelFormat(), SourceId);
            DescriptionWrite2OutletDesc(info.desc());
            return info;
        }

        /// <summary>
        /// Copies only the base fields; each subclass fills in its own description.
        /// </summary>
        protected static T FromInletInfo<T>(liblsl.StreamInfo info) where T:LSLStreamInfoBase,new()
        {
            T result = new T
            {
                Name = info.name(),
                Type = info.type(),
                ChannelCount = info.channel_count(),
                NominalSamplingRate = info.nominal_srate(),
                SourceId = info.source_id(),
                ChannelFormat = GetLibLslChannelFormat(info.channel_format())
            };

            return result;
        }

        /// <summary>
        /// Unlike LSLStreamInfo.FactoryDefault, this leaves SourceId and any subclass description
        /// unset.
        /// </summary>
        public static T FactoryDefault<T>() where T:LSLStreamInfoBase,new()
        {
            return new T
            {
                ChannelCount = 19,
                Type = "EEG",
                NominalSamplingRate = 250,
                Name = "Default LSL EEG Stream Information",
                ChannelFormat = "double64"
            };
        }

        /// <summary>
        /// Uses 1 as the XDF stream id.
        /// </summary>
        public void SaveToXDF(List<double[]> samples, string filename) { SaveToXDF(samples, filename, 1); }
        /// <summary>
        /// samples holds one array per channel and is written as a single chunk. The sample count
        /// comes from the first array, so the list must not be empty. FileMode.Create overwrites an
        /// existing file. Chunks go out as magic code, file header, stream header, a zero clock
        /// offset, then samples.
        /// </summary>
        public void SaveToXDF(List<double[]> samples, string filename, int streamId)
        {
            //create xdf file
            using (BinaryWriter xdfwriter = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None)))
            {
                XDFChunk.WriteMagicCode(xdfwriter);
                new FileHeaderChunk().WriteChunk(xdfwriter);
                WriteStreamHeaderChunk(streamId, xdfwriter);

                new ClockOffsetChunk { streamID = streamId, offsetValue = 0.0, collectionTime = 0.0 }.WriteChunk(xdfwriter);
                new SamplesChunk<double>((ulong)samples[0].Length, liblsl.channel_format_t.cf_double64) { StreamId = streamId, Samples = samples }.WriteChunk(xdfwriter);

                xdfwriter.Close();
            }
        }

        /// <summary>
        /// Serializes this object as type T into indented XML without a declaration and stores it
        /// as the text of a stream-header chunk.
        /// </summary>
        protected void WriteStreamHeaderChunk<T>(int streamid, BinaryWriter xdfwriter) where T:LSLStreamInfoBase,new()
        {
            StreamHeaderChunk xdfstreamheader = new StreamHeaderChunk { StreamID = streamid };
            //create namespace without a null namespace being printed
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding
            // xmlns:xsi and xmlns:xsd to the root element.
            ns.Add("", "");

            //have to get rid of the extra attributes on the root tag
            XmlSerializer xmlstreamheader = new XmlSerializer(typeof(T));
            XmlWriterSettings xmlSettings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (StringWriter stringwriter = new StringWriter())
            using (var xw = XmlWriter.Create(stringwriter, xmlSettings))
            {

                xmlstreamheader.Serialize(xw, this, ns);
                var unicodeString = stringwriter.ToString();
                xdfstreamheader.SetText(unicodeString);

            }
            xdfstreamheader.WriteChunk(xdfwriter);
        }
    }
}
