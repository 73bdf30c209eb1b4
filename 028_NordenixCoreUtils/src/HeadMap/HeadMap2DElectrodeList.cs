/*
 * Builds three fixed electrode layouts once, in the static constructor, and hands them out by view
 * type through Factory. Positions are X/Y offsets around Cz at (0, 0). Negative X is one side and
 * positive Y is the front. Most electrodes are mirror images of another electrode, or midpoints of
 * two others. GetXY turns a layout into parallel X and Y arrays for plotting and interpolation.
 * Factory returns the same static instances on every call, and the ViewA, ViewB and combined lists
 * share electrode objects. A caller that edits a returned list or one of its electrodes changes it
 * for every later caller.
 */
using System;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.HeadMap
{
    public class HeadMap2DElectrodeList : List<HeadMap2DElectrode>
    {
        #region Private Methods

        /// <summary>
        /// Holds the 19 first-ring electrodes, Fp1 through Pz.
        /// </summary>
        private static HeadMap2DElectrodeList _channelOffsetsViewA;
        /// <summary>
        /// Holds the 18 derived electrodes. None of them is in the ViewA list.
        /// </summary>
        private static HeadMap2DElectrodeList _channelOffsetsViewB;
        /// <summary>
        /// Holds all 37 electrodes, 19 plus 18. It uses the same objects as the two lists above, in
        /// a different order.
        /// </summary>
        private static HeadMap2DElectrodeList _channelOffsetsViewAB;
        /// <summary>
        /// Right-hand electrodes negate the X of their left-hand partner, and rear electrodes
        /// negate the Y of a frontal one. For example, Fp1 (-11, 27) gives Fp2 (11, 27), O1 (-11,
        /// -27) and O2 (11, -27). Later electrodes read earlier ones, so the order of the
        /// definitions matters.
        /// </summary>
        private static void _createChannels()
        {
            var fp1 = new HeadMap2DElectrode { Label = "Fp1", X = -11, Y=27};
            var fp2 = new HeadMap2DElectrode
            {
                Label = "Fp2",
                X = -1 * fp1.X,
                Y= fp1.Y
            };
            var f3 = new HeadMap2DElectrode {Label = "F3", X = -12, Y=14 };
            var f4 = new HeadMap2DElectrode
            {
                Label = "F4",
                X = -1 * f3.X,
                Y = f3.Y
            };
            var c3 = new HeadMap2DElectrode{ Label = "C3", X = -14, Y= 0};
            var c4 = new HeadMap2DElectrode
            {
                Label = "C4",
                X = -1 * c3.X,
                Y = c3.Y
            };
            var p3 = new HeadMap2DElectrode { Label = "P3", X = f3.X, Y = -1*f3.Y};
            var p4 = new HeadMap2DElectrode { Label = "P4", X = -1*f3.X, Y = -1*f3.Y };
            var o1 = new HeadMap2DElectrode { Label = "O1", X = fp1.X, Y = -1*fp1.Y };
            var o2 = new HeadMap2DElectrode { Label = "O2", X = -1*fp1.X, Y = -1 * fp1.Y };
          
            var f7 = new HeadMap2DElectrode{Label = "F7", X = -25, Y=14};
            var f8 = new HeadMap2DElectrode{ Label = "F8", X = -1*f7.X, Y = f7.Y };
            var t3 = new HeadMap2DElectrode { Label = "T3", X = -27, Y = 0 };
            var t4 = new HeadMap2DElectrode { Label = "T4", X = -1*t3.X, Y = t3.Y };
            var t5 = new HeadMap2DElectrode { Label = "T5", X =f7.X, Y = -1*f7.Y};
            var t6 = new HeadMap2DElectrode { Label = "T6", X =-1*f7.X, Y = -1 * f7.Y };

            var fz = new HeadMap2DElectrode { Label = "Fz", X = 0, Y = 14 };
            var cz = new HeadMap2DElectrode { Label = "Cz", X = 0, Y = 0 };
            var pz = new HeadMap2DElectrode { Label = "Pz", X = fz.X, Y = -1 * fz.Y };
            

            _channelOffsetsViewA = new HeadMap2DElectrodeList(new List<HeadMap2DElectrode>
            {
                fp1,
                fp2,
                f3,
                f4,
                c3,
                c4,
                p3,
                p4,
                o1,
                o2,
                f7,
                f8,
                t3,
                t4,
                t5,
                t6,
                fz,
                cz,
                pz
            });

            // Each second-ring electrode sits at the midpoint of two first-ring electrodes. The
            // outer ones are pushed 2 or 4 units further out. For example, AF3 is ((-11 + -12) /
            // 2, (27 + 14) / 2) = (-11.5, 20.5), and FT9 is ((-25 + -27) / 2 - 4, (14 + 0) / 2) =
            // (-30, 7).
            var fpz = new HeadMap2DElectrode { Label = "Fpz", X = 0, Y = fp1.Y };
            var af3 = new HeadMap2DElectrode{ Label = "AF3", X = (fp1.X + f3.X)/2, Y=(fp2.Y+f3.Y)/2};
            var af4 = new HeadMap2DElectrode { Label = "AF4", X = (fp2.X + f4.X) / 2, Y = (fp2.Y + f4.Y) / 2 };
            var ft9 = new HeadMap2DElectrode { Label = "FT9", X = (f7.X + t3.X)/2 - 4, Y = (f7.Y + t3.Y)/2};
            // FC5 works out to ((-25 + -12) / 2 - 2, 7 - 2) = (-20.5, 5). CP5 below mirrors it to
            // (-20.5, -5).
            var fc5 = new HeadMap2DElectrode { Label = "FC5", X = (f7.X + f3.X) / 2 - 2, Y = (f7.Y + t3.Y) / 2 - 2 };
            var fc1 = new HeadMap2DElectrode { Label = "FC1", X = (f3.X + fz.X)/2, Y = (f3.Y + c3.Y)/2};
            var fc2 = new HeadMap2DElectrode { Label = "FC2", X = (fz.X + f4.X) / 2, Y = (f4.Y + c4.Y) / 2 };
            var fc6 = new HeadMap2DElectrode { Label = "FC6", X = (f4.X + f8.X) / 2 + 2, Y = (f8.Y + t4.Y) / 2 - 2 };

            var ft10 = new HeadMap2DElectrode { Label = "FT10", X = (f8.X + t4.X) / 2 + 4, Y = (f8.Y + t4.Y) / 2 };
            var tp9 = new HeadMap2DElectrode { Label = "TP9", X = (t3.X + t5.X) / 2 - 4, Y = (t3.Y + t5.Y) / 2 };
            var cp5 = new HeadMap2DElectrode{Label = "CP5", X = (t5.X + p3.X)/2 - 2, Y = (t3.Y + t5.Y)/2+2 };
            var cp1 = new HeadMap2DElectrode { Label = "CP1", X = (p3.X + pz.X) / 2, Y = (p3.Y + c3.Y) / 2 };
            var cp2 = new HeadMap2DElectrode { Label = "CP2", X = (pz.X + p4.X) / 2, Y = (c4.Y + p4.Y) / 2 };
            var cp6 = new HeadMap2DElectrode { Label = "CP6", X = (p4.X + t6.X) / 2 + 2, Y = (t4.Y + t6.Y) / 2 + 2 };
            var tp10 = new HeadMap2DElectrode { Label = "TP10", X = (t6.X + t4.X) / 2 + 4, Y = (t6.Y + t4.Y) / 2 };
            var po3 = new HeadMap2DElectrode { Label = "PO3", X = (o1.X + p3.X) / 2, Y = (o1.Y + p3.Y) / 2 };
            var po4 = new HeadMap2DElectrode { Label = "PO4", X =(o2.X+ p4.X)/2, Y= (o2.Y+ p4.Y)/2 };
            var oz = new HeadMap2DElectrode {Label = "Oz", X=(o1.X +o2.X)/2, Y = (o1.Y+o2.Y)/2 };

            _channelOffsetsViewB = new HeadMap2DElectrodeList(new List<HeadMap2DElectrode>
            {
                af3,
                af4,
                fc1,
                fc2,
                cp1,
                cp2,
                po3,
                po4,
                fc5,
                fc6,
                cp5,
                cp6,
                ft9,
                ft10,
                tp9,
                tp10,
                fpz,
                oz
            });

            // This list reuses the instances already placed in the ViewA and ViewB lists, so the
            // combined list holds no copies.
            _channelOffsetsViewAB = new HeadMap2DElectrodeList(new List<HeadMap2DElectrode>
            {
                fp1,
                fp2,
                af3,
                af4,
                f3,
                f4,
                fc1,
                fc2,
                c3,
                c4,
                cp1,
                cp2,
                p3,
                p4,
                po3,
                po4,
                o1,
                o2,
                f7,
                f8,
                fc5,
                fc6,
                t3,
                t4,
                cp5,
                cp6,
                t5,
                t6,
                ft9,
                ft10,
                tp9,
                tp10,
                fpz,
                fz,
                cz,
                pz,
                oz
            });
        }

        #endregion

        /// <summary>
        /// Runs once before the first use of the type, so Factory can return the prebuilt lists
        /// without any null checks.
        /// </summary>
        static HeadMap2DElectrodeList()
        {
            _createChannels();
        }

        /// <summary>
        /// Copies the given electrodes into the new list. Being private, it lets only this class
        /// create layouts.
        /// </summary>
        private HeadMap2DElectrodeList(IEnumerable<HeadMap2DElectrode> list) : base(list)
        {
        }

        /// <summary>
        /// Returns the X values and passes out the Y values. Both arrays follow the list's order,
        /// and an empty list gives two empty arrays.
        /// </summary>
        public double[] GetXY(out double[] y)
        {
            var Count = this.Count;
            var resultX = new double[Count];
            y = new double[Count];
            for (var i = 0; i < Count; i++)
            {
                resultX[i] = this[i].X;
                y[i] = this[i].Y;
            }
            return resultX;
        }

        /// <summary>
        /// Returns the shared static layout for the view, not a copy.
        /// </summary>
        public static HeadMap2DElectrodeList Factory(ChannelViewType viewType)
        {
            switch (viewType)
            {
                case ChannelViewType.ViewA:
                    return _channelOffsetsViewA;
                case ChannelViewType.ViewB:
                    return _channelOffsetsViewB;
                case ChannelViewType.ViewAAndB:
                    return _channelOffsetsViewAB;
                default:
                    // Values such as ViewRaw have no layout and throw here.
                    throw new ArgumentOutOfRangeException("viewType", viewType, null);
            }
        }
    }
}
