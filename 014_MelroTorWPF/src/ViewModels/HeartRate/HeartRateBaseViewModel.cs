/*
 * Base view model for the heart-rate views, generic over the view manager type. It holds the
 * heart-rate metric values, the signal colour names and the Division/Center scale shared by its
 * charts. Setting Division raises its change notification and calls TextChanged on
 * DivisionAndCenterAssistant. When that assistant raises Idled, the current Division and Center
 * are pushed to the HeartRateProcessor chart. SetDefaultProps configures the channels of the
 * Intensity and HeartRateProcessor charts from the current Division and Center, so derived classes
 * must assign those charts first. Dispose releases the base component and then the four child
 * chart and spectrum view models.
 */
using System;
using System.Runtime.CompilerServices;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.HeartSpectrumMetrics;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.Arction.Control.PowerSpectralDensity;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.Annotations;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.ViewModels.Base;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;
using System.Collections.Generic;
using System.Windows.Media;


namespace MelroTor.WPF.ViewModels.HeartRate
{
    public class HeartRateBaseViewModel<T> : NordenixDocumentComponent<T> where T : NFViewManagerBase
    {
        /// <summary>
        /// Created in the constructor with 100 and a 250 ms wait. Only the Division setter feeds
        /// it, and its Idled event drives DivisionAndCenterAssistantIdled.
        /// </summary>
        protected readonly TypeAssistant DivisionAndCenterAssistant;
        /// <summary>
        /// These metric and colour properties are plain auto-properties and raise no change
        /// notification of their own; SignalStatusColor is announced by hand in SetDefaultProps.
        /// </summary>
        public double RMSSD { get; set; }
        public double SDNN { get; set; }
        public string SignalStatusColor { get; set; }
        public string BadSignalColor { get; set; }

        public double PeakULF { get; set; }
        public double PeakVLF { get; set; }
        public double PeakLF { get; set; }
        public double PeakHF { get; set; }

        /// <summary>
        /// Writing this field directly, as a derived class can, skips both the notification and the
        /// assistant; go through Division to get both.
        /// </summary>
        protected double _division;

        public double Division
        {
            get => _division;

            set
            {
                _division = value;
                RaisePropertyChanged(nameof(Division));
                DivisionAndCenterAssistant.TextChanged();
            }
        }

        /// <summary>
        /// The Division setter stores any value as given and does not consult these bounds.
        /// </summary>
        [UsedImplicitly] public int MaxDivision { get; set; }
        [UsedImplicitly] public int MinDivision { get; set; }
        /// <summary>
        /// Center raises no notification and does not call TextChanged, so a new value is only read
        /// when the assistant next raises Idled.
        /// </summary>
        public int Center { get; set; }
        [UsedImplicitly] public int MaxCenter { get; set; }
        [UsedImplicitly] public int MinCenter { get; set; }

        [UsedImplicitly] public SeriesChartViewModel Intensity { get; set; }
        [UsedImplicitly] public SeriesChartViewModel HeartRateProcessor { get; set; }

        [UsedImplicitly] public PowerSpectralDensityViewModel PSDVM { get; set; }
        [UsedImplicitly] public HeartSpectrumMetricsViewModel HSMVM { get; set; }

        public HeartRateBaseViewModel()
        {
            DivisionAndCenterAssistant = new TypeAssistant(100) { WaitingMilliSeconds = 250 };
            DivisionAndCenterAssistant.Idled += DivisionAndCenterAssistantIdled;
        }

        public void ChartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }

        /// <summary>
        /// Derived classes may override this; the null-conditional call makes it a no-op while
        /// HeartRateProcessor is unassigned.
        /// </summary>
        protected virtual void DivisionAndCenterAssistantIdled(object sender, EventArgs e)
        {
            HeartRateProcessor?.UpdateDivisionAndCenter(Division, Center);
        }

        /// <summary>
        /// Intensity and HeartRateProcessor are dereferenced without a check, so both must be
        /// assigned before this call. Division and Center must already hold their intended values,
        /// because each channel copies them at this point.
        /// </summary>
        protected void SetDefaultProps()
        {
            SignalStatusColor = "Gray";

            Intensity.SetChannels(new List<ChannelInfo>
            {
                new ChannelInfo
                {
                    Name = "Intensity (µV)",
                    IsAllowedDivisionChange = true,
                    Color = (Color)ColorConverter.ConvertFromString("#ff00ff"),
                    Division = Division,
                    ChannelIndex = 0
                }
            }, true);

            // Channel 0 is the heart-rate trace and is the only one here that takes Center.
            // Channels 1 to 4 (ULF, VLF, LF, HF) are fixed at Center 0 with center changes
            // disallowed.
            HeartRateProcessor.SetChannels(new List<ChannelInfo>
            {
                new ChannelInfo
                {
                    Name = "Heart Rate",
                    IsAllowedDivisionChange = true,
                    Division = Division,
                    Color = Colors.LightBlue,
                    Center = Center,
                    ChannelIndex = 0
                },
                new ChannelInfo
                {
                    Name = "ULF",
                    IsAllowedCenterChange = false,
                    Division = Division,
                    Color = Colors.Red,
                    Center = 0,
                    ChannelIndex = 1
                },
                new ChannelInfo
                {
                    Name = "VLF",
                    IsAllowedCenterChange = false,
                    Division = Division,
                    Color = Colors.Orange,
                    Center = 0,
                    ChannelIndex = 2
                },
                new ChannelInfo
                {
                    Name = "LF",
                    IsAllowedCenterChange = false,
                    Division = Division,
                    Color = Colors.Yellow,
                    Center = 0,
                    ChannelIndex = 3
                },
                new ChannelInfo
                {
                    Name = "HF",
                    IsAllowedCenterChange = false,
                    Division = Division,
                    Color = Colors.LightGreen,
                    Center = 0,
                    ChannelIndex = 4
                }
            }, false);

            // The change to SignalStatusColor is announced by hand after it is reset
            // to Gray.
            RaisePropertyChanged(nameof(SignalStatusColor));
        }

        /// <summary>
        /// The base is disposed first, then PSDVM, Intensity, HeartRateProcessor and HSMVM. All
        /// four must have been assigned, since none is checked for null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            PSDVM.Dispose();
            Intensity.Dispose();
            HeartRateProcessor.Dispose();
            HSMVM.Dispose();
        }

    }
}
