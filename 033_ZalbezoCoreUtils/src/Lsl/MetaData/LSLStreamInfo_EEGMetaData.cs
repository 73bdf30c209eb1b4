/*
 * Defines the acquisition and channel parts of the EEG metadata. Each maps to XML elements for
 * serialization and can append itself to a liblsl description tree. EEGChannel factories build
 * channel lists from 10-20 enum values, label lists, a fixed set of 19 names with an optional
 * heart-rate channel, and Emotiv channel enums. Electrode positions come from ElectrodeLocation.
 */
using System.Collections.Generic;
using System.Globalization;
using Zalbezo.CoreUtils.Helpers;
using System;
using Zalbezo.Common.DataTypes.Analysis;
using Zalbezo.Common.DataTypes.Devices.Emotiv;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Lsl.Filtering;

namespace Zalbezo.CoreUtils.Lsl.MetaData
{
    using System.Xml.Serialization;

    [XmlType("acquisition")]
    public class Acquisition
    {
        //Description about acquisition system: required
        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; }

        [XmlElement("model")]
        public string Model { get; set; }

        //Description about signal properties
        [XmlElement("precision")]
        public int Precision { get; set; }

        [XmlElement("compensated_lag")]
        public double CompensatedLag { get; set; }

        /// <summary>
        /// A missing manufacturer or model is written as Unknown, so the node always has both
        /// children. The lag uses invariant culture, so the decimal point does not depend on the
        /// locale.
        /// </summary>
        public void Write2OutletDesc(liblsl.XMLElement desc)
        {
            liblsl.XMLElement acq = desc.append_child("acquisition");
            acq.append_child_value("manufacturer", Manufacturer ?? "Unknown");
            acq.append_child_value("model", Model ?? "Unknown");
            acq.append_child_value("precision", Precision.ToString());
            acq.append_child_value("compensated_lag", CompensatedLag.ToString(CultureInfo.InvariantCulture));
        }
    }


    [XmlType("channel")]
    public class EEGChannel
    {
        [XmlElement("label")]
        public string Label { get; set; }

        [XmlElement("location")]
        public ElectrodeLocation Location { get; set; }

        [XmlElement("unit")]
        public string Unit { get; set; }

        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("filtering")]
        public FilteringInfo Filtering { get; set; }

        public static EEGChannel[] Factory1020Channels()
        {
            // Casting 0 to 18 makes each array position equal its Channels1020 value, the same row
            // index that Generate1020Data uses.
            EEGChannel[] channels = new EEGChannel[19];
            for (int i = 0; i < 19; i++)
            {
                channels[i] = Factory((Channels1020)i);
            }

            return channels;
        }

        public static EEGChannel Factory(Channels1020 ch)
        {
            return new EEGChannel
            {
                Label = ch.ToString(),
                Location = ElectrodeLocation.Factory(ch),
                Unit = "microvolts"
            };
        }

        /// <summary>
        /// One channel per label, in list order, with the position looked up from the label text.
        /// </summary>
        public static EEGChannel[] Factory(List<string> channelList)
        {
            int nofch = channelList.Count;
            EEGChannel[] channels = new EEGChannel[nofch];
            for (int i = 0; i < nofch; i++)
            {
                channels[i] = new EEGChannel
                {
                    Label = channelList[i],
                    Unit = "microvolts",
                    Location = ElectrodeLocation.Factory(channelList[i])
                };
            }

            return channels;
        }

        /// <summary>
        /// Produces 19 channels, or 20 when a heart-rate channel without a location is added at
        /// index 19.
        /// </summary>
        public static EEGChannel[] FactoryNordenixChannels(bool includeHRChannel = false)
        {
            EEGChannel[] channels = new EEGChannel[includeHRChannel ? 20 : 19];

            var nordeNixNames = EEG1020Helper.NordenixChannelNames19;

            for (int i = 0; i < nordeNixNames.Count; i++)
            {
                channels[i] = new EEGChannel
                {
                    Label = nordeNixNames[i],
                    Unit = "microvolts",
                    Location = ElectrodeLocation.Factory(nordeNixNames[i])
                };
            }

            if (includeHRChannel)
            {
                channels[19] = new EEGChannel
                {
                    Label = "HR",
                    Unit = "microvolts"
                };
            }

            return channels;
        }

        public static EEGChannel Factory(EmotivEpocPlusChannel ch)
        {
            return new EEGChannel
            {
                Label = ch.ToString(),
                Location = ElectrodeLocation.Factory(ch),
                Unit = "microvolts"
            };
        }

        public static EEGChannel Factory(EmotivInsightChannel ch)
        {
            return new EEGChannel
            {
                Label = ch.ToString(),
                Location = ElectrodeLocation.Factory(ch),
                Unit = "microvolts"
            };
        }

        /// <summary>
        /// Writes unit (if any), type, label, location and filtering in that order. Type is always
        /// written as EEG, not taken from the Type property. An empty label throws after unit and
        /// type have already been appended to the tree.
        /// </summary>
        public void Write2OutletChannels(liblsl.XMLElement channels)
        {
            liblsl.XMLElement thisChannel = channels.append_child("channel");

            if (!string.IsNullOrEmpty(Unit))
                thisChannel.append_child_value("unit", Unit);
            thisChannel.append_child_value("type", "EEG");

            if (string.IsNullOrEmpty(Label))
            {
                throw new Exception("Channel label cannot be null");
            }
            thisChannel.append_child_value("label", Label);


            if (Location != null)
            {
                liblsl.XMLElement location = thisChannel.append_child("location");
                // Uses the same invariant format that FromInletInfo parses, so the coordinates
                // read back unchanged.
                location.append_child_value("X", Location.X.ToString(CultureInfo.InvariantCulture));
                location.append_child_value("Y", Location.Y.ToString(CultureInfo.InvariantCulture));
                location.append_child_value("Z", Location.Z.ToString(CultureInfo.InvariantCulture));
            }

            Filtering?.Write2OutletChannel(thisChannel);
        }
    }
}
