/*
 * A WPF user control that draws hours, minutes and seconds as six seven-segment digits by filling
 * Polylines, in one of two modes read from TimerType when IsRunning turns true. In Time mode it
 * draws the current wall-clock hour on a 12-hour basis, and a one-second DispatcherTimer keeps the
 * digits current. In StopWatch mode the digits follow Timer as a count of seconds: a rise while
 * running is added digit by digit with carries, and a fall redraws from scratch. Every digit goes
 * through PassControls, and the Seconds/Minutes/Hours strings and Secs/Mins/Hrs arrays hold what
 * was last drawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Zalbezo.Common.WPF.Controls.Graphic.StopWatch
{
    /// <summary>
    /// Interaction logic for StopWatch
    /// </summary>
    public partial class StopWatch : UserControl
    {
        #region Properties
        /// <summary>
        /// gets or sets the visibility of the hour digits
        /// </summary>
        public bool ShowHour
        {
            get { return (bool)GetValue(ShowHourProperty); }
            set { SetValue(ShowHourProperty, value); }
        }
        /// <summary>
        /// Only read when IsRunning turns true and when Timer changes, so it selects how the next
        /// start behaves.
        /// </summary>
        public TimerType TimerType
        {
            get { return (TimerType)GetValue(TimerTypeProperty); }
            set { SetValue(TimerTypeProperty, value); }
        }

        /// <summary>
        /// Backed by a string dependency property, so the int is stored as text. An unset (null)
        /// value reads as 0, and a non-numeric string makes Convert.ToInt32 throw.
        /// </summary>
        public int Timer
        {
            get
            {
                return Convert.ToInt32(GetValue(TimerProperty));
            }
            set
            {
                SetValue(TimerProperty, value.ToString());
            }
        }
        /// <summary>
        /// Dependency properties skip the change callback when the value is unchanged, so setting
        /// true twice does not restart anything. Setting false clears the stopwatch base and stops
        /// the clock timer.
        /// </summary>
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
        #endregion
        #region NotifyProperty
        //--------------------------------------[Show Hour ]-----------------

        public static readonly DependencyProperty ShowHourProperty =
            DependencyProperty.Register("ShowHour", typeof(bool), typeof(StopWatch), new
PropertyMetadata(OnShowHourChanged));
        //--------------------------------------[Timer Type ]-----------------

        public static readonly DependencyProperty TimerTypeProperty =
            DependencyProperty.Register("TimerType", typeof(TimerType), typeof(StopWatch), new
PropertyMetadata(OnTimerTypeChanged));
        //--------------------------------------[Timer ]-----------------

        public static readonly DependencyProperty TimerProperty =
            DependencyProperty.Register("Timer", typeof(string), typeof(StopWatch), new
PropertyMetadata(OnTimerChanged));
        //--------------------------------------[IsRunning ]-----------------

        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(StopWatch), new
PropertyMetadata(OnIsRunningChanged));
        //---Clock-------------
        public string Seconds;
        /// <summary>
        /// Together with Seconds above and Hours below, holds the last value drawn for that part.
        /// The StopWatch path keeps these two characters long; Time mode stores them unpadded.
        /// </summary>
        public string Minutes;
        public string Hours;
        #endregion
        /// <summary>
        /// Converted once per instance. Initiate_Color_Schemes copies them into the brushes only in
        /// the constructor, so reassigning these fields later does not change the display.
        /// </summary>
        public System.Windows.Media.Color Grid_Enabled_Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("Black");
        public System.Windows.Media.Color Grid_Disabled_Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("Transparent");
        public System.Windows.Media.Color SegmentEnabledColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF00F2FF");
        public System.Windows.Media.Color SegmentDisabledColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#0000FFFF");
        /// <summary>
        /// Every segment of every digit is filled with one of these shared brush instances, so
        /// changing a brush's Color recolors all segments using it at once.
        /// </summary>
        public System.Windows.Media.SolidColorBrush Grid_Enabled_Color_Brush = new System.Windows.Media.SolidColorBrush();
        public System.Windows.Media.SolidColorBrush Grid_Disabled_Color_Brush = new System.Windows.Media.SolidColorBrush();
        public System.Windows.Media.SolidColorBrush SegmentEnabledColor_Brush = new System.Windows.Media.SolidColorBrush();
        public System.Windows.Media.SolidColorBrush SegmentDisabledColor_Brush = new System.Windows.Media.SolidColorBrush();
        /// <summary>
        /// Replaced wholesale by ToCharArray in the Set_ methods. The Incremental methods index [0]
        /// and [1], so they rely on the two-character arrays left by Initiate_StopWatch.
        /// </summary>
        public char[] Secs = new char[2];
        public char[] Mins = new char[2];
        public char[] Hrs = new char[2];

        public StopWatch()
        {
            InitializeComponent();
            // Brushes must carry their colors before any PassControls call, or segments would be
            // filled with the brushes' default color.
            Initiate_Color_Schemes();
            // At construction ShowHour still has its default false, so the hour digits start
            // hidden until OnShowHourChanged shows them.
            Hours_0.Visibility = (ShowHour) ? Visibility.Visible : Visibility.Hidden;
            Hours_1.Visibility = (ShowHour) ? Visibility.Visible : Visibility.Hidden;
            HMColon.Visibility = (ShowHour) ? Visibility.Visible : Visibility.Hidden;
            _oldTimerValue = 0;
        }
        #region StopWatch Methods
        private void Initiate_Color_Schemes()
        {
            Grid_Enabled_Color_Brush.Color = Grid_Enabled_Color;
            Grid_Disabled_Color_Brush.Color = Grid_Disabled_Color;
            SegmentDisabledColor_Brush.Color = SegmentDisabledColor;
            SegmentEnabledColor_Brush.Color = SegmentEnabledColor;

        }
        /// <summary>
        /// clock method
        /// </summary>
        private void Initiate_Time()
        {
            DateTime Time_Now = System.DateTime.Now;
            Hours = Time_Now.Hour.ToString();
            // Hour 0 stays 0 and 12 stays 12; 13 to 23 become 1 to 11, e.g. 15 gives "3".
            if (int.Parse(Hours) > 12) { Hours = (int.Parse(Hours) - 12).ToString(); }
            Set_Hours(Hours);
            Minutes = Time_Now.Minute.ToString();
            Set_Minutes(Minutes);
            Seconds = Time_Now.Second.ToString();
            Set_Seconds(Seconds);
        }
        /// <summary>
        /// Draws Timer as hh:mm:ss, each part padded to two characters. For example, 3725 gives
        /// 01:02:05. The padding gives the Incremental methods their two-character strings. The
        /// base value is set to Timer here.
        /// </summary>
        private void Initiate_StopWatch()
        {
            // Recording the base first means the diff that OnTimerChanged computes right after a
            // redraw is 0.
            _oldTimerValue = Timer;
            Seconds = (Timer % 60).ToString();
            if (Seconds.Length == 1)
            {
                Seconds = "0" + Seconds;
            }
            Set_Seconds(Seconds);
            Minutes = ((Timer / 60) % 60).ToString();
            if (Minutes.Length == 1)
            {
                Minutes = "0" + Minutes;
            }
            Set_Minutes(Minutes);
            Hours = ((Timer / 3600) % 60).ToString();
            if (Hours.Length == 1)
            {
                Hours = "0" + Hours;
            }
            Set_Hours(Hours);
        }
        /// <summary>
        /// Accepts one- or two-character strings. For "7" or "07" the tens digit is drawn as '0'
        /// and the units as '7'; for "42" they are '4' and '2'. int.Parse throws on non-numeric
        /// text, and Secs takes the length of the string passed in.
        /// </summary>
        private void Set_Seconds(string seconds)
        {
            
            Secs = seconds.ToCharArray();
            if (int.Parse(seconds) > 9)
            {
                PassControls("S_0_P_1", Secs[0]);
                PassControls("S_1_P_1", Secs[1]);
            }
            else
            {
                PassControls("S_0_P_1", '0');
                PassControls("S_1_P_1", Secs[Secs.Length - 1]);
            }
        }
        /// <summary>
        /// Same rule as Set_Seconds for the minute digits. Drawing units before tens here changes
        /// nothing, since each call fills a separate digit.
        /// </summary>
        private void Set_Minutes(string minutes)
        {
            Mins = minutes.ToCharArray();
            if (int.Parse(minutes) > 9)
            {
                PassControls("M_0_P_1", Mins[0]);
                PassControls("M_1_P_1", Mins[1]);
            }
            else
            {
                PassControls("M_1_P_1", Mins[Mins.Length - 1]);
                PassControls("M_0_P_1", '0');
            }
        }
        private void Set_Hours(string hours)
        {
            Hrs = hours.ToCharArray();
            if (int.Parse(hours) > 9)
            {
                PassControls("H_0_P_1", Hrs[0]);
                PassControls("H_1_P_1", Hrs[1]);
            }
            else
            {
                PassControls("H_1_P_1", Hrs[Hrs.Length - 1]);
                PassControls("H_0_P_1", '0');
            }
        }
        /// <summary>
        /// Builds the per-tick handler and creates a fresh _clockTimer. OnIsRunningChanged calls it
        /// just after Initiate_Time has drawn the starting time.
        /// </summary>
        private void Dispatcher_Timer()
        {
            // Runs once per second. It first repaints the digits that can have changed. The seconds
            // units digit is drawn every tick. The seconds tens digit is drawn when the units
            // digit turns '0'. Minutes are drawn at seconds 0 to 9. Hours are drawn in
            // the seconds-0 tick of minutes 0 to 9. Then every digit is drawn from the current
            // time, so a late tick leaves no digit stale.
            EventHandler handler = (o, e) =>
            {
                // These strings are unpadded, so any value below 10 yields a one-character array.
                Seconds = System.DateTime.Now.Second.ToString();
                Secs = Seconds.ToCharArray();
                Minutes = System.DateTime.Now.Minute.ToString();
                Mins = Minutes.ToCharArray();
                Hours = System.DateTime.Now.Hour.ToString();
                // Same 12-hour reduction as Initiate_Time, e.g. 23 gives "11".
                if (int.Parse(Hours) > 12)
                {
                    Hours = (int.Parse(Hours) - 12).ToString();
                }
                Hrs = Hours.ToCharArray();
                if (int.Parse(Seconds) > 9)
                {
                    // A units character of '0' with a two-digit second means 10, 20, 30, 40 or 50,
                    // the only ticks in this branch where the tens digit changes.
                    if (Secs[1] == '0')
                    {
                        PassControls("S_0_P_1", Secs[0]);
                    }
                    PassControls("S_1_P_1", Secs[1]);
                }
                else
                {
                    // Secs[0] is '0' only when the second is 0, so the minute digits are redrawn
                    // in this branch only on the first tick of each minute.
                    if (Secs[0] == '0')
                    {
                        if (int.Parse(Minutes) > 9)
                        {
                            // As with seconds, the minutes tens digit is redrawn here only at
                            // minutes 10, 20, 30, 40 and 50.
                            if (Mins[1] == '0')
                            {
                                PassControls("M_0_P_1", Mins[0]);
                            }
                            PassControls("M_1_P_1", Mins[1]);
                        }
                        else
                        {
                            // Minutes is unpadded, so this holds only at minute 0. At 10:00:00 the
                            // hours branch draws '1' and '0'; at 2:05:00 Mins[0] is '5' and the
                            // hours are left as they were.
                            if (Mins[0] == '0')
                            {
                                if (int.Parse(Hours) > 9)
                                {
                                    PassControls("H_0_P_1", Hrs[0]);
                                    PassControls("H_1_P_1", Hrs[1]);
                                }
                                else
                                {
                                    // An hour below 10 has one character, so Hrs[0] is the units
                                    // digit and the tens digit is drawn as '0'.
                                    PassControls("H_1_P_1", Hrs[0]);
                                    PassControls("H_0_P_1", '0');
                                }
                            }
                            // Here the minute is below 10, so its single character goes to the
                            // units digit.
                            PassControls("M_1_P_1", Mins[0]);
                            PassControls("M_0_P_1", '0');

                        }
                    }
                    PassControls("S_1_P_1", Secs[0]);
                    PassControls("S_0_P_1", '0');
                }
                Set_Seconds(Seconds);
                Set_Minutes(Minutes);
                Set_Hours(Hours);

            };
            // This DispatcherTimer constructor starts the timer straight away on this control's
            // dispatcher. Each switch of IsRunning to true in Time mode stops the previous one first.
            if (_clockTimer != null)
            {
                _clockTimer.Stop();
            }
            // The new timer replaces the field, so only the latest one can be stopped through
            // _clockTimer later.
            _clockTimer = new DispatcherTimer(new
            TimeSpan(0, 0, 0, 1), DispatcherPriority.Normal, handler, Dispatcher);
        }
        /// <summary>
        /// Holds the running clock timer so a restart in Time mode or IsRunning turning false can
        /// stop it.
        /// </summary>
        private DispatcherTimer _clockTimer;
        /// <summary>
        /// Adds diff seconds to the drawn time, handing each part's carry to the next. At 00:00:58
        /// with diff 125, seconds become "03" with carry 3, and minutes go from 00 to 03 with carry
        /// 0. The result is 00:03:03, which is 183 seconds, or 58 plus 125.
        /// </summary>
        private void AddTimeToStopWatch(int diff)
        {
            // A zero diff, as happens right after Initiate_StopWatch re-bases, leaves every digit
            // untouched.
            if (diff == 0)
            {
                return;
            }
            int R1 = IncrementalSet_Seconds(diff);
            if(R1 != 0)
            {
                int R2 = IncrementalSet_Minutes(R1);
                if(R2 != 0)
                {
                    IncrementalSet_Hours(R2);
                }
            }
        }
        /// <summary>
        /// Assumes Seconds and Secs hold two digits. With "58" and diff 5: Sum is 8+5=13, so the
        /// units digit is '3' and the carry is 1. If the carry is 0, the tens digit is neither
        /// changed nor redrawn.
        /// </summary>
        private int IncrementalSet_Seconds(int diff)
        {
            int Sum = int.Parse(Seconds) % 10 + diff;
            Secs[1] = (Sum % 10).ToString()[0];
            int Rem = Sum / 10;
            PassControls("S_1_P_1", Secs[1]);
            if( Rem > 0)
            {
                // The tens digit counts in base 6. Continuing the example, 5+1=6 gives tens '0'
                // and returns carry 1 into the minutes, leaving "03".
                Sum = int.Parse(Seconds) / 10 + Rem;
                Secs[0] = (Sum % 6).ToString()[0];
                Rem = Sum / 6;
                PassControls("S_0_P_1", Secs[0]);
            }
            // Rebuilds the two-character string that the next call parses.
            Seconds = Secs[0] + "" + Secs[1];
            return Rem;
        }
        /// <summary>
        /// Same carry scheme as IncrementalSet_Seconds, applied to Minutes and Mins; its return
        /// value is the carry passed on to IncrementalSet_Hours.
        /// </summary>
        private int IncrementalSet_Minutes(int diff)
        {
            int Sum = int.Parse(Minutes) % 10 + diff;
            Mins[1] = (Sum % 10).ToString()[0];
            int Rem = Sum / 10;
            PassControls("M_1_P_1", Mins[1]);
            if (Rem > 0)
            {
                Sum = int.Parse(Minutes) / 10 + Rem;
                Mins[0] = (Sum % 6).ToString()[0];
                Rem = Sum / 6;
                PassControls("M_0_P_1", Mins[0]);
            }
            Minutes = Mins[0] + "" + Mins[1];
            return Rem;
        }
        /// <summary>
        /// Same digit-by-digit carry as the two methods above, applied to Hours and Hrs.
        /// </summary>
        private int IncrementalSet_Hours(int diff)
        {
            int Sum = int.Parse(Hours) % 10 + diff;
            Hrs[1] = (Sum % 10).ToString()[0];
            int Rem = Sum / 10;
            PassControls("H_1_P_1", Hrs[1]);
            if (Rem > 0)
            {
                Sum = int.Parse(Hours) / 10 + Rem;
                Hrs[0] = (Sum % 6).ToString()[0];
                Rem = Sum / 6;
                PassControls("H_0_P_1", Hrs[0]);
            }
            Hours = Hrs[0] + "" + Hrs[1];
            return Rem;
        }
        /// <summary>
        /// Common Change method for each section of the clock
        /// </summary>
        public void PassControls(string Place_Value, char Time_Value)
        {
            // Place_Value is the name of a digit's first Polyline. Callers pass S_0_P_1 for the
            // seconds tens and S_1_P_1 for the seconds units, and likewise M_ and H_ for minutes
            // and hours.
            Polyline P1;
            Polyline P2;
            Polyline P3;
            Polyline P4;
            Polyline P5;
            Polyline P6;
            Polyline P7;
            // Any key not listed falls to the default case and draws on the same seven H_1
            // polylines as "H_1_P_1".
            switch (Place_Value)
            {
                case "S_0_P_1":
                    {
                        P1 = S_0_P_1;
                        P2 = S_0_P_2;
                        P3 = S_0_P_3;
                        P4 = S_0_P_4;
                        P5 = S_0_P_5;
                        P6 = S_0_P_6;
                        P7 = S_0_P_7;
                        break;
                    }
                case "S_1_P_1":
                    {
                        P1 = S_1_P_1;
                        P2 = S_1_P_2;
                        P3 = S_1_P_3;
                        P4 = S_1_P_4;
                        P5 = S_1_P_5;
                        P6 = S_1_P_6;
                        P7 = S_1_P_7;
                        break;
                    }
                case "M_0_P_1":
                    {
                        P1 = M_0_P_1;
                        P2 = M_0_P_2;
                        P3 = M_0_P_3;
                        P4 = M_0_P_4;
                        P5 = M_0_P_5;
                        P6 = M_0_P_6;
                        P7 = M_0_P_7;
                        break;
                    }
                case "M_1_P_1":
                    {
                        P1 = M_1_P_1;
                        P2 = M_1_P_2;
                        P3 = M_1_P_3;
                        P4 = M_1_P_4;
                        P5 = M_1_P_5;
                        P6 = M_1_P_6;
                        P7 = M_1_P_7;
                        break;
                    }
                case "H_0_P_1":
                    {
                        P1 = H_0_P_1;
                        P2 = H_0_P_2;
                        P3 = H_0_P_3;
                        P4 = H_0_P_4;
                        P5 = H_0_P_5;
                        P6 = H_0_P_6;
                        P7 = H_0_P_7;
                        break;
                    }
                case "H_1_P_1":
                    {
                        P1 = H_1_P_1;
                        P2 = H_1_P_2;
                        P3 = H_1_P_3;
                        P4 = H_1_P_4;
                        P5 = H_1_P_5;
                        P6 = H_1_P_6;
                        P7 = H_1_P_7;
                        break;
                    }
                default:
                    {
                        P1 = H_1_P_1;
                        P2 = H_1_P_2;
                        P3 = H_1_P_3;
                        P4 = H_1_P_4;
                        P5 = H_1_P_5;
                        P6 = H_1_P_6;
                        P7 = H_1_P_7;
                        break;
                    }
            }
            // Each digit character lights its own subset of the seven segments. A character
            // outside '0' to '9' matches no branch and leaves all seven fills as they were.
            if (Time_Value == '1')
            {
                P1.Fill = SegmentDisabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentDisabledColor_Brush;
                P4.Fill = SegmentDisabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentDisabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '2')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentDisabledColor_Brush;
                P5.Fill = SegmentDisabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentEnabledColor_Brush;
            }
            else if (Time_Value == '3')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentDisabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '4')
            {
                P1.Fill = SegmentDisabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentDisabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '5')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentDisabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '6')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentDisabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentEnabledColor_Brush;
            }
            else if (Time_Value == '7')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentDisabledColor_Brush;
                P4.Fill = SegmentDisabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentDisabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '8')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentEnabledColor_Brush;
            }
            else if (Time_Value == '9')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentEnabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentDisabledColor_Brush;
            }
            else if (Time_Value == '0')
            {
                P1.Fill = SegmentEnabledColor_Brush;
                P2.Fill = SegmentEnabledColor_Brush;
                P3.Fill = SegmentDisabledColor_Brush;
                P4.Fill = SegmentEnabledColor_Brush;
                P5.Fill = SegmentEnabledColor_Brush;
                P6.Fill = SegmentEnabledColor_Brush;
                P7.Fill = SegmentEnabledColor_Brush;
            }
        }
        private static void OnShowHourChanged(DependencyObject sender, DependencyPropertyChangedEventArgs
e)
        {
            var s = sender as StopWatch;
            // Hidden, unlike Collapsed, keeps the layout space of the hour digits and the colon
            // between hours and minutes.
            s.Hours_0.Visibility = (s.ShowHour) ? Visibility.Visible : Visibility.Hidden;
            s.Hours_1.Visibility = (s.ShowHour) ? Visibility.Visible : Visibility.Hidden;
            s.HMColon.Visibility = (s.ShowHour) ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Changing TimerType has no immediate effect; the new mode is used when OnIsRunningChanged
        /// or OnTimerChanged next run.
        /// </summary>
        private static void OnTimerTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs
e)
        {
           
        }
        /// <summary>
        /// Timer value the digits last reflected; 0 at construction and after IsRunning turns
        /// false.
        /// </summary>
        private int _oldTimerValue { get; set; }
        private static void OnTimerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs
e)
        {
            var s = sender as StopWatch;
            // Timer changes are ignored in Time mode and while stopped; the base is not moved, and
            // starting redraws from Timer anyway.
            if (s != null && s.IsRunning && s.TimerType == Common.WPF.Controls.Graphic.StopWatch.TimerType.StopWatch )
            {
                // A lower Timer, such as a reset from 90 to 0, cannot be reached by adding, so the
                // digits are redrawn from Timer. This also sets _oldTimerValue to Timer, which
                // makes the diff below 0.
                if (s.Timer < s._oldTimerValue)
                {
                    s.Initiate_StopWatch();
                }
                // Only the increase is drawn; e.g. old 58 and new 183 give diff 125, traced in
                // AddTimeToStopWatch.
                s.AddTimeToStopWatch(s.Timer - s._oldTimerValue);
                s._oldTimerValue = s.Timer;
            }
        }


        private static void OnIsRunningChanged(DependencyObject sender, DependencyPropertyChangedEventArgs
e)
        {
            var s = sender as StopWatch;
            if (s != null)
            {
                if (s.IsRunning)
                {
                    if (s.TimerType == Common.WPF.Controls.Graphic.StopWatch.TimerType.Time)
                    {
                        // Draws the time at once, because the DispatcherTimer's first tick comes
                        // only after one interval.
                        s.Initiate_Time();
                        s.Dispatcher_Timer();
                    }
                    else if (s.TimerType == Common.WPF.Controls.Graphic.StopWatch.TimerType.StopWatch)
                    {
                        // Draws the current Timer and makes it the base, so later increases only
                        // add their difference.
                        s.Initiate_StopWatch();
                    }
                }
                else
                {
                    // The digits keep their last values. Only the stopwatch base is cleared, and
                    // the clock timer is stopped so Time mode stops updating.
                    s._oldTimerValue = 0;
                    if (s._clockTimer != null)
                    {
                        s._clockTimer.Stop();
                    }
                }
            }
        }
        #endregion
    }
}
