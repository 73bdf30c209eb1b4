/*
 * Builds and updates a head map of electrode impedances. Fixed canvas numbers place a head, two
 * ears and a nose triangle, and _createChannels lays out 21 electrode circles once, at
 * construction, most of them mirrored about the computed head centre. UpdateChannels takes
 * label/value pairs, hides Fpz or Oz when the data lacks them, and recolours each matched circle
 * by comparing its value with the red and yellow thresholds. The two threshold setters also keep
 * ImpedanceRedMin and ImpedanceYellowMax one unit beyond the other threshold.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.ComponentModel;
using System.Linq;
using System;
using Prism.Commands;
using System.Collections.Generic;

using RalvidorInterface.Models;
 

namespace RalvidorInterface.Impedance
{
    public class RalvidorImpedanceViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<ChannelDataModel> _channelDataList;
        public PointCollection _polygonPoints;
        /// <summary>
        /// Writing these fields directly bypasses the setters, so ImpedanceRedMin and
        /// ImpedanceYellowMax would not follow.
        /// </summary>
        public double _impedanceYellowValue, _impedanceRedValue;

        /// <summary>
        /// Half of each size (15) is subtracted from a centre point to get a circle's top-left
        /// corner.
        /// </summary>
        private const int _circleWidth = 30;
        private const int _circleHeight = 30;

        private const string _fpzChannelLabel = "Fpz";
        private const string _ozChannelLabel = "Oz";

        public DelegateCommand RalvidorInterfaceHelpCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<ChannelDataModel> ChannelDataList
        {
            get => _channelDataList;
            set
            {
                _channelDataList = value;
                OnPropertyChanged("ChannelDataList");
            }
        }
        /// <summary>
        /// Fixed canvas geometry in pixels. The head ellipse spans x 100–450 and y 50–400, so its
        /// centre is (275, 225). The left ear ends at 92 + 8 = 100 and the right ear starts at 450,
        /// so both touch the head, and both are centred at y 165 + 60 = 225.
        /// </summary>
        public int MainCanvasWidth { get => 500; }
        public int MainCanvasHeight { get => 500; }
        public int HeadX { get => 100; }
        public int HeadY { get => 50;  }
        public int HeadWidth { get => 350; }
        public int HeadHeight { get => 350; }
        public int LeftEarX { get => 92;  }
        public int LeftEarY { get => 165;  }
        public int LeftEarWidth { get => 8;  }
        public int LeftEarHeight { get => 120;  }
        public int RightEarX { get => 450;  }
        public int RightEarY { get => 165;  }
        public int RightEarWidth { get => 8;  }
        public int RightEarHeight { get => 120;  }
        public int PolygonX { get => 245;  }
        public int PolygonY { get => 10;  }

        public PointCollection PolygonPoints 
        { 
            get 
            { 
                // The triangle is 60 wide and 40 tall with its apex at (30, 0), so placed at
                // PolygonX 245 the apex lands on x 275, the head's centre line; it is created on
                // first read and the same instance is returned afterwards.
                if (_polygonPoints == null)
                {
                    _polygonPoints = new PointCollection() {
                        new System.Windows.Point(0, 40),
                        new System.Windows.Point(60, 40),
                        new System.Windows.Point(30, 0),
                       };
                }
                return _polygonPoints;
            } 
        }

        public double ImpedanceYellowMax { get; set; }
        public double ImpedanceRedMin { get; set; }
        /// <summary>
        /// Only ImpedanceRedMin is announced; this property itself raises no change notification.
        /// Setting 10 makes ImpedanceRedMin 11.
        /// </summary>
        public double ImpedanceYellowValue
        {
            get => _impedanceYellowValue;
            set
            {
                _impedanceYellowValue = value;
                ImpedanceRedMin = value + 1;
                OnPropertyChanged("ImpedanceRedMin");
            }
        }
        /// <summary>
        /// Setting 50 makes ImpedanceYellowMax 49; as with the yellow threshold, only the derived
        /// bound is announced.
        /// </summary>
        public double ImpedanceRedValue
        {
            get => _impedanceRedValue;
            set
            {
                _impedanceRedValue = value;
                ImpedanceYellowMax = value - 1;
                OnPropertyChanged("ImpedanceYellowMax");
            }
        }

        public RalvidorImpedanceViewModel()
        {
            // Circles are created gray and keep that colour until the first UpdateChannels call
            // includes their label.
            ChannelDataList = _createChannels();

            ImpedanceRedValue = 50;
            ImpedanceYellowValue = 10;
            RalvidorInterfaceHelpCommand = new DelegateCommand(_openHelpFile);
        }

        /// <summary>
        /// The shell opens the page with whatever handler the system has for .html. Any failure,
        /// such as a missing file, is written to the console and otherwise ignored.
        /// </summary>
        private void _openHelpFile()
        {
            try 
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "RalvidorInterfaceHelp.html",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        private ObservableCollection<ChannelDataModel> _createChannels()
        {
            // Integer arithmetic: ((200 + 350) / 2) - 15 = 260 and, for Y, ((100 + 350) / 2) - 15
            // = 210, which centres Cz inside the head ellipse.
            double cz_X = ((2 * HeadX + HeadWidth) / 2) - (_circleWidth / 2);
            double cz_Y = ((2 * HeadY + HeadHeight) / 2) - (_circleHeight / 2);

            ChannelDataModel fp1_model = new ChannelDataModel("Fp1", 195, 62, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel f7_model = new ChannelDataModel("F7", 129, 118, _circleWidth, _circleHeight, Brushes.Gray);

            ChannelDataModel f3_model = new ChannelDataModel("F3", 198, 137, _circleWidth, _circleHeight, Brushes.Gray);

            ChannelDataModel t3_model = new ChannelDataModel("T3", 100, 210, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel c3_model = new ChannelDataModel("C3", 180, 210, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel cz_model = new ChannelDataModel("Cz", cz_X, cz_Y, _circleWidth, _circleHeight, Brushes.Gray);
            // Fz and Pz reuse Cz's X, so the three sit on the vertical midline.
            ChannelDataModel fz_model = new ChannelDataModel("Fz", cz_model.X, 133, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel pz_model = new ChannelDataModel("Pz", cz_model.X, 294, _circleWidth, _circleHeight, Brushes.Gray);

            // Mirrored positions use 2 × centre − coordinate. For example, T5's Y is 420 − 118 =
            // 302, reflecting F7 top to bottom, and F8's X is 520 − 129 = 391, reflecting F7 left
            // to right.
            ChannelDataModel t5_model = new ChannelDataModel("T5", f7_model.X, (2 * cz_Y) - f7_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel t6_model = new ChannelDataModel("T6", (2 * cz_X) - f7_model.X, (2 * cz_Y) - f7_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel t4_model = new ChannelDataModel("T4", (2 * cz_X) - t3_model.X, t3_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel f8_model = new ChannelDataModel("F8", (2 * cz_X) - f7_model.X, f7_model.Y, _circleWidth, _circleHeight, Brushes.Gray);

            ChannelDataModel p4_model = new ChannelDataModel("P4", (2 * cz_X) - f3_model.X, (2 * cz_Y) - f3_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel o2_model = new ChannelDataModel("O2", (2 * cz_X) - fp1_model.X, (2 * cz_Y) - fp1_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel o1_model = new ChannelDataModel("O1", fp1_model.X, (2 * cz_Y) - fp1_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel c4_model = new ChannelDataModel("C4", (2 * cz_X) - c3_model.X, c3_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel f4_model = new ChannelDataModel("F4", (2 * cz_X) - f3_model.X, f3_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel p3_model = new ChannelDataModel("P3", f3_model.X, (2 * cz_Y) - f3_model.Y, _circleWidth, _circleHeight, Brushes.Gray);

            ChannelDataModel fp2_model = new ChannelDataModel("Fp2", (2 * cz_X) - fp1_model.X, fp1_model.Y, _circleWidth, _circleHeight, Brushes.Gray);
            // Fpz and Oz are fixed at X 260, the same as Cz, rather than derived from other
            // channels.
            ChannelDataModel fpz_model = new ChannelDataModel(_fpzChannelLabel, 260, 50, _circleWidth, _circleHeight, Brushes.Gray);
            ChannelDataModel oz_model = new ChannelDataModel(_ozChannelLabel, 260, 370, _circleWidth, _circleHeight, Brushes.Gray);

            // Labels are unique, so each label lookup in UpdateChannels finds at most one circle.
            return new ObservableCollection<ChannelDataModel>
            {
                pz_model, fz_model, cz_model,
                t5_model, t6_model, t3_model, t4_model, f8_model, f7_model,          
                p4_model, o2_model, o1_model, c4_model, p3_model, c3_model, f4_model, fp2_model, f3_model, fp1_model, 
                fpz_model, oz_model
            };
        }

        /// <summary>
        /// The Fpz/Oz presence test ignores case on incoming labels, but the lookup that hides the
        /// circle compares the stored label exactly.
        /// </summary>
        public void UpdateChannels(List<Tuple<string,double>> data)
        {
            //when montage type = mon_fpz, remove fpz channel from view
            if(!data.Any(d=>d.Item1.ToLower().Equals(_fpzChannelLabel.ToLower())))
            {
                // A missing Fpz or Oz in the data hides that circle until a later update includes
                // it again.
                ChannelDataList.Where(c => c.Label.Equals(_fpzChannelLabel)).FirstOrDefault().IsHidden = true;
            }

            //when montage type = Mon_Oz, remove oz channel from view
            if (!data.Any(d => d.Item1.ToLower().Equals(_ozChannelLabel.ToLower())))
            {
                ChannelDataList.Where(c => c.Label.Equals(_ozChannelLabel)).FirstOrDefault().IsHidden = true;
            }

            foreach (var channelData in data)
            {
                // The match ignores case. Incoming labels with no circle are skipped, and circles
                // absent from this update keep their previous value and colour.
                var channel = ChannelDataList.Where(c => c.Label.ToLower().Equals(channelData.Item1.ToLower())).FirstOrDefault();
                if (channel != null)
                {
                    channel.Value = channelData.Item2;
                    channel.IsHidden = false;
                    // The colour uses the thresholds in force at update time. Changing a threshold
                    // later does not recolour circles until the next update.
                    channel.Color = _generateColor(channel.Value);
                }
            }
        }
        /// <summary>
        /// Red is tested first and both comparisons are inclusive. With red 50 and yellow 10: 60
        /// and 50 give OrangeRed, 30 gives Yellow, and 9.9 gives LightGreen.
        /// </summary>
        private SolidColorBrush _generateColor(double value)
        {
            SolidColorBrush color = System.Windows.Media.Brushes.LightGreen;
            if (value >= ImpedanceRedValue)
                color = System.Windows.Media.Brushes.OrangeRed;
            else if (value >= ImpedanceYellowValue)
                color = System.Windows.Media.Brushes.Yellow;
            return color;
        }

    }
}
