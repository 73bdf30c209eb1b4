/*
 * Describes signal filters as XML-serialisable objects and copies them into an LSL stream
 * description. FilteringInfo.Write2OutletChannel adds a "filtering" element to a channel and
 * passes it to each high-pass, low-pass and notch filter that is set. Each filter appends its own
 * child element holding its type, design, numeric parameters and order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.Lsl.Filtering
{
    [XmlType("filter")]
    public class Filter
    {
        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("design")]
        public string Design { get; set; }

        [XmlElement("lower")]
        public Double Lower { get; set; }

        [XmlElement("upper")]
        public double Upper { get; set; }

        [XmlElement("order")]
        public int Order { get; set; }

        public void Write2OutletFiltering(XMLElement filtering, bool fHigh)
        {
            // The same Filter class serves both bands, and fHigh alone chooses the element name.
            XMLElement ff = fHigh ? filtering.append_child("highpass") : filtering.append_child("lowpass");

            // Null strings are written as "Unknown". Numbers use ToString with the current
            // culture, so the decimal separator may be a comma on some machines.
            ff.append_child_value("type", Type == null ? "Unknown" : Type);
            ff.append_child_value("design", Design == null ? "Unknown" : Design);
            ff.append_child_value("lower", Lower.ToString());
            ff.append_child_value("upper", Upper.ToString());
            ff.append_child_value("order", Order.ToString());
        }
    }

    [XmlType("filtering")]
    public class FilteringInfo
    {
        [XmlElement("highpass")]
        public Filter HighPass {get; set;}

        [XmlElement("lowpass")]
        public Filter LowPass { get; set; }

        [XmlElement("notch")]
        public Notch Notch { get; set; }

        public void Write2OutletChannel(XMLElement channel)
        {
            // The filtering element is appended even when all three filters are null, which leaves
            // it empty. Children are added in the order high-pass, low-pass, notch.
            XMLElement filtering = channel.append_child("filtering");
            if (HighPass != null)
            {
                HighPass.Write2OutletFiltering(filtering, true);
            }
            if (LowPass != null)
            {
                LowPass.Write2OutletFiltering(filtering, false);
            }
            if (Notch != null)
            {
                Notch.Write2OutletFiltering(filtering);
            }
        }
    }

    [XmlType("notch")]
    public class Notch
    {
        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("design")]
        public string Design { get; set; }

        [XmlElement("center")]
        public Double Center { get; set; }

        [XmlElement("bandwidth")]
        public double Bandwidth { get; set; }

        [XmlElement("order")]
        public int Order { get; set; }

        /// <summary>
        /// Follows the same steps as Filter.Write2OutletFiltering, with center and bandwidth in
        /// place of lower and upper.
        /// </summary>
        public void Write2OutletFiltering(XMLElement filtering)
        {
            XMLElement notch = filtering.append_child("notch");
            notch.append_child_value("type", Type == null ? "Unknown" : Type);
            notch.append_child_value("design", Design == null ? "Unknown" : Design);
            notch.append_child_value("center", Center.ToString());
            notch.append_child_value("bandwidth", Bandwidth.ToString());
            notch.append_child_value("order", Order.ToString());
        }
    }
}
