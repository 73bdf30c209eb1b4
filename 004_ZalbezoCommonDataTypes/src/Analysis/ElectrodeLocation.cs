/*
 * Maps EEG channels to 3D electrode coordinates. Before the type is first used, a static
 * constructor reads an embedded channel location resource once into a table keyed by lowercase
 * channel name. The string Factory looks names up in that table and falls back to the fixed Fp1
 * position. The enum Factory overloads need no table: each returns a new object with hard-coded X,
 * Y and Z for 10-20, Emotiv EPOC+ or Emotiv Insight channels. Instances can also be written as XML
 * "location" elements with X, Y and Z child elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Zalbezo.Common.DataTypes.Devices.Emotiv;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Analysis
{
    [XmlRoot(ElementName = "location")]
    public class ElectrodeLocation
    {
        /// <summary>
        /// Filled only by the static constructor and read only by the string Factory. Keys are
        /// lowercased with the invariant culture, so lookups ignore case.
        /// </summary>
        [XmlIgnore]
        static private Dictionary<string, ElectrodeLocation> _channelLocations;

        [XmlElement]
        public double X
        {
            get;
            set;
        }

        [XmlElement]
        public double Y
        {
            get;
            set;
        }

        [XmlElement]
        public double Z
        {
            get;
            set;
        }
        
        /// <summary>
        /// Runs once, before the first use of the type. Any exception here surfaces as a
        /// TypeInitializationException, for example a missing resource, a row with fewer than seven
        /// fields or a non-numeric coordinate. After that, every later use of the type throws
        /// again.
        /// </summary>
        static ElectrodeLocation()
        {
            var assembly = Assembly.GetExecutingAssembly();
            _channelLocations = new Dictionary<string,ElectrodeLocation>();
            using (var stream = assembly.GetManifestResourceStream( "Zalbezo.Common.DataTypes.chanlocs10-5.ced" ))
            using (var reader = new StreamReader(stream))
            {
                // The first line is not parsed as data. Every later non-empty line must have at
                // least seven fields.
                reader.ReadLine();
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(line))
                        continue;
                    // Tabs and runs of spaces both separate fields, and RemoveEmptyEntries
                    // collapses repeated separators. Field 1 is therefore the name and fields 4 to
                    // 6 are X, Y and Z whatever the spacing; for example, the row "3  Cz  0  0
                    // 1.0  2.0  3.0" gives Cz at (1.0, 2.0, 3.0).
                    var lexed = line.Split(new [] {'\t', ' '}, StringSplitOptions.RemoveEmptyEntries);
                    var stringName = lexed[1];
                    // InvariantCulture makes '.' the decimal separator whatever the machine's
                    // locale.
                    var x = double.Parse(lexed[4], CultureInfo.InvariantCulture);
                    var y = double.Parse(lexed[5], CultureInfo.InvariantCulture);
                    var z = double.Parse(lexed[6], CultureInfo.InvariantCulture);
                    // Names are stored lowercased so Factory(string) matches any casing. A
                    // repeated name makes Add throw instead of overwriting, which fails the whole
                    // static constructor.
                    _channelLocations.Add(stringName.ToLower(CultureInfo.InvariantCulture), new ElectrodeLocation(){X = x, Y = y, Z = z});
                }
            }
        }

        /// <summary>
        /// Returns the table's own instance, not a copy, so changing its X, Y or Z changes what
        /// later lookups of that name return.
        /// </summary>
        public static ElectrodeLocation Factory(string ch)
        {
            try
            {
                return _channelLocations[ch.ToLower(CultureInfo.InvariantCulture)];
            }
            catch (Exception)
            {
                // Any failure, including an unknown name or a null ch, returns the fixed Fp1
                // position instead of throwing, so a caller cannot tell a miss from a real Fp1.
                return Factory(Channels1020.Fp1);
            }
        }

        /// <summary>
        /// Returns a new instance on each call. Left and right pairs differ only in the sign of X
        /// (Fp1 at -26.1, Fp2 at 26.1), front and back pairs only in the sign of Y (F3 at 57.6, P3
        /// at -57.6), and Fz, Cz and Pz have X 0.
        /// </summary>
        public static ElectrodeLocation Factory(Channels1020 chan)
        {
            switch (chan)
            {
                case Channels1020.Fp1:
                    return new ElectrodeLocation() { Y = 80.8, X = -26.1, Z = -4 };
                case Channels1020.Fp2:
                    return new ElectrodeLocation() { Y = 80.8, X = 26.1, Z = -4 };
                case Channels1020.F7:
                    return new ElectrodeLocation() { Y = 49.9, X = -68.4, Z = -7.49 };
                case Channels1020.F8:
                    return new ElectrodeLocation() { Y = 49.9, X = 68.4, Z = -7.49 };

                case Channels1020.F3:
                    return new ElectrodeLocation() { Y = 57.6, X = -48.2, Z = 39.9 };
                case Channels1020.F4:
                    return new ElectrodeLocation() { Y = 57.6, X = 48.2, Z = 39.9 };
                case Channels1020.T3:
                    return new ElectrodeLocation() { Y = 0, X = -84.5, Z = -8.85 };
                case Channels1020.T4:
                    return new ElectrodeLocation() { Y = 0, X = 84.5, Z = -8.85 };

                case Channels1020.C3:
                    return new ElectrodeLocation() { Y = 0, X = -63.2, Z = 56.9 };
                case Channels1020.C4:
                    return new ElectrodeLocation() { Y = 0, X = 63.2, Z = 56.9 };
                case Channels1020.T5:
                    return new ElectrodeLocation() { Y = -49.9, X = -68.4, Z = -7.49 };
                case Channels1020.T6:
                    return new ElectrodeLocation() { Y = -49.9, X = 68.4, Z = -7.49 };

                case Channels1020.P3:
                    return new ElectrodeLocation() { Y = -57.6, X = -48.2, Z = 39.9 };
                case Channels1020.P4:
                    return new ElectrodeLocation() { Y = -57.6, X = 48.2, Z = 39.9 };
                case Channels1020.O1:
                    return new ElectrodeLocation() { Y = -80.8, X = -26.1, Z = -4 };
                case Channels1020.O2:
                    return new ElectrodeLocation() { Y = -80.8, X = 26.1, Z = -4 };

                case Channels1020.Fz:
                    return new ElectrodeLocation() { Y = 60.7, X = 0, Z = 59.5 };
                case Channels1020.Cz:
                    return new ElectrodeLocation() { Y = 0, X = 0, Z = 85 };
                case Channels1020.Pz:
                    return new ElectrodeLocation() { Y = -60.7, X = 0, Z = 59.5 };
                // Any other value, such as one cast from an out-of-range integer, throws rather
                // than returning a default position.
                default:
                    throw new Exception("Invalid Channel");
            }
        }

        /// <summary>
        /// Covers 14 channels. F7, F3, F4, F8, O1 and O2 reuse the 10-20 values, T7 and T8 match T3
        /// and T4, and P7 and P8 match T5 and T6; AF3, AF4, FC5 and FC6 have positions of their
        /// own.
        /// </summary>
        public static ElectrodeLocation Factory(EmotivEpocPlusChannel chan)
        {
            switch (chan)
            {
                case EmotivEpocPlusChannel.AF3:
                    return new ElectrodeLocation() { Y = 76.2, X = -31.5, Z = 20.8 };
                case EmotivEpocPlusChannel.F7:
                    return new ElectrodeLocation() { Y = 49.9, X = -68.4, Z = -7.49 };
                case EmotivEpocPlusChannel.F3:
                    return new ElectrodeLocation() { Y = 57.6, X = -48.2, Z = 39.9 };
                case EmotivEpocPlusChannel.FC5:
                    return new ElectrodeLocation() { Y = 28.8, X = -76.2, Z = 24.2 };

                case EmotivEpocPlusChannel.T7:
                    return new ElectrodeLocation() { Y = 0, X = -84.5, Z = -8.85 };

                case EmotivEpocPlusChannel.P7:
                    return new ElectrodeLocation() { Y = -49.9, X = -68.4, Z = -7.49 };
                case EmotivEpocPlusChannel.O1:
                    return new ElectrodeLocation() { Y = -80.8, X = -26.1, Z = -4 };

                case EmotivEpocPlusChannel.O2:
                    return new ElectrodeLocation() { Y = -80.8, X = 26.1, Z = -4 };
                case EmotivEpocPlusChannel.P8:
                    return new ElectrodeLocation() { Y = -49.9, X = 68.4, Z = -7.49 };

                case EmotivEpocPlusChannel.T8:
                    return new ElectrodeLocation() { Y = 0, X = 84.5, Z = -8.85 };

                case EmotivEpocPlusChannel.FC6:
                    return new ElectrodeLocation() { Y = 28.8, X = 76.2, Z = 24.2 };
                case EmotivEpocPlusChannel.F4:
                    return new ElectrodeLocation() { Y = 57.6, X = 48.2, Z = 39.9 };
                case EmotivEpocPlusChannel.F8:
                    return new ElectrodeLocation() { Y = 49.9, X = 68.4, Z = -7.49 };
                case EmotivEpocPlusChannel.AF4:
                    return new ElectrodeLocation() { Y = 76.2, X = 31.5, Z = 20.8 };

                default:
                    throw new Exception("Invalid Channel");
            }

        }

        /// <summary>
        /// Covers five channels: AF3, AF4, T7 and T8 have the same values as the matching EPOC+
        /// channels, and Pz matches 10-20 Pz. Any other value throws.
        /// </summary>
        public static ElectrodeLocation Factory(EmotivInsightChannel chan)
        {
            switch (chan)
            {
                case EmotivInsightChannel.AF3:
                    return new ElectrodeLocation() { Y = 76.2, X = -31.5, Z = 20.8 };
                case EmotivInsightChannel.AF4:
                    return new ElectrodeLocation() { Y = 76.2, X = 31.5, Z = 20.8 };

                case EmotivInsightChannel.T7:
                    return new ElectrodeLocation() { Y = 0, X = -84.5, Z = -8.85 };

                case EmotivInsightChannel.T8:
                    return new ElectrodeLocation() { Y = 0, X = 84.5, Z = -8.85 };

                case EmotivInsightChannel.Pz:
                    return new ElectrodeLocation() { Y = -60.7, X = 0, Z = 59.5 };


                default:
                    throw new Exception("Invalid Channel");
            }

        }
    }
}
