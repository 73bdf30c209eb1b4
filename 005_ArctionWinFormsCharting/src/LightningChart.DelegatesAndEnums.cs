using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    #region --- class LightningChart ---
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region --- defs ---

        /// <summary>
        /// Members have explicit values, Large is 11 and Small is 9. default(SizeLimit) is 0, which
        /// matches neither member, so an unassigned field of this type holds a value with no name.
        /// </summary>
        private enum SizeLimit
        {
            Large = 11,
            Small = 9,
        }

        /// <summary>
        /// Values run 0 to 2, so default(SelectionState) is First.
        /// </summary>
        private enum SelectionState
        {
            First = 0,
            Second = 1,
            Third = 2,
            /// <summary>
            /// Default is an alias of First, both 0. They compare equal, a switch cannot list both
            /// as case labels, and ToString on the value 0 may return either name.
            /// </summary>
            Default = 0,
        }

        /// <summary>
        /// This has the same values as the three stages of SelectionState but is a separate type,
        /// so converting between the two needs an explicit cast.
        /// </summary>
        private enum StageKind
        {
            First = 0,
            Second = 1,
            Third = 2,
        }

        /// <summary>
        /// Values run from 0 to 23 with no gaps, each equal to the number in its name, and
        /// default(OperationKind) is Operation0. Every value is set explicitly, so inserting a
        /// member mid-list does not renumber the others.
        /// </summary>
        internal enum OperationKind
        {
            Operation0 = 0,
            Operation1 = 1,
            Operation2 = 2,
            Operation3 = 3,
            Operation4 = 4,
            Operation5 = 5,
            Operation6 = 6,
            Operation7 = 7,
            Operation8 = 8,
            Operation9 = 9,
            Operation10 = 10,
            Operation11 = 11,
            Operation12 = 12,
            Operation13 = 13,
            Operation14 = 14,
            Operation15 = 15,
            Operation16 = 16,
            Operation17 = 17,
            Operation18 = 18,
            Operation19 = 19,
            Operation20 = 20,
            Operation21 = 21,
            Operation22 = 22,
            Operation23 = 23,
        }

        /// <summary>
        /// Values are set explicitly and run 0 to 6 with no gaps; default(PhaseKind) is Phase0.
        /// </summary>
        internal enum PhaseKind
        {
            Phase0 = 0,
            Phase1 = 1,
            Phase2 = 2,
            Phase3 = 3,
            Phase4 = 4,
            Phase5 = 5,
            Phase6 = 6,
        }

        /// <summary>
        /// Only two values, 0 and 1; default(UpdateKind) is Update0.
        /// </summary>
        internal enum UpdateKind
        {
            Update0 = 0,
            Update1 = 1,
        }
        /// <summary>
        /// Values are set explicitly and run 0 to 7 with no gaps.
        /// </summary>
        internal enum StepKind
        {
            Step0 = 0,
            Step1 = 1,
            Step2 = 2,
            Step3 = 3,
            Step4 = 4,
            Step5 = 5,
            Step6 = 6,
            Step7 = 7,
        }

        /// <summary>
        /// Four values, 0 to 3; default(QuarterKind) is First.
        /// </summary>
        internal enum QuarterKind
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3,
        }

        /// <summary>
        /// Values are set explicitly and run 0 to 20 with no gaps, each equal to the number in its
        /// name.
        /// </summary>
        internal enum ChangeKind
        {
            Change0 = 0,
            Change1 = 1,
            Change2 = 2,
            Change3 = 3,
            Change4 = 4,
            Change5 = 5,
            Change6 = 6,
            Change7 = 7,
            Change8 = 8,
            Change9 = 9,
            Change10 = 10,
            Change11 = 11,
            Change12 = 12,
            Change13 = 13,
            Change14 = 14,
            Change15 = 15,        
            Change16 = 16,
            Change17 = 17,
            Change18 = 18,
            Change19 = 19,
            Change20 = 20,
        }

        internal enum LayerKind
        {
            Layer0 = 0,
            Layer1 = 1,
            Layer2 = 2,
            Layer3 = 3,
            Layer4 = 4,
            Layer5 = 5,
            /// <summary>
            /// Layer6 is 4 and Layer7 is 5, the same values as Layer4 and Layer5. Each pair
            /// compares equal and cannot appear as two case labels in one switch. ToString on 4 or
            /// 5 may return either name, and the highest value in the type is 5.
            /// </summary>
            Layer6 = 4,
            Layer7 = 5,
        }

        /// <summary>
        /// The rectangle structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            /// <summary>
            /// The x-coordinate of the upper-left corner of the rectangle.
            /// </summary>
            public int left;

            /// <summary>
            /// The y-coordinate of the upper-left corner of the rectangle.
            /// </summary>
            public int top;

            /// <summary>
            /// The x-coordinate of the lower-right corner of the rectangle.
            /// </summary>
            public int right;

            /// <summary>
            /// The y-coordinate of the lower-right corner of the rectangle.
            /// </summary>
            public int bottom;
        }

        /// <summary>
        /// Takes no parameters and returns nothing. ActionCallback has the same signature but is a
        /// distinct delegate type, so an instance of one cannot be assigned to the other without
        /// wrapping it.
        /// </summary>
        private delegate void InvokeCallback();
        #endregion --- defs ---

        #region --- enum AlfErrorLevel ---
        /// <summary>
        /// Status of licensing.
        /// </summary>
        public enum AlfErrorLevel
        {
            /// <summary>
            /// License is ok.
            /// </summary>
            Ok,
            /// <summary>
            /// No license available.
            /// </summary>
            NoLicenseAvailable,
            /// <summary>
            /// Licensing prevents chart from running when running in debugger.
            /// </summary>
            Debugger,
            /// <summary>
            /// Licensing prevents chart from running in designer.
            /// </summary>
            Designer,
            /// <summary>
            /// License data is invalid in some way.
            /// </summary>
            LicenseDataInvalid,
            /// <summary>
            /// UpdatebaleTill parameter is missing in the license data.
            /// </summary>
            UpdateableTillMissing,
            /// <summary>
            /// License data is for a newer version than current one.
            /// </summary>
            UpdateableTillInvalid,
            /// <summary>
            /// Assembly is newer than the date defined in  license data.
            /// </summary>
            AssemblyTooNew,
            /// <summary>
            /// The license code is incorrect for some reason.
            /// </summary>
            InvalidLicenseCode,
            /// <summary>
            /// Failed to use floatin license.
            /// </summary>
            FloatingFailed,
            /// <summary>
            /// License has expired. 
            /// </summary>
            DateExpired,
            /// <summary>
            /// Evaluation license has expired. 
            /// </summary>
            EvaluationExpired,
            /// <summary>
            /// License is not activated.
            /// </summary>
            NotActivated,
            /// <summary>
            /// License has been activated to different machine.
            /// </summary>
            NotActivatedToThisMachine,
            /// <summary>
            /// License has been deactivated.
            /// </summary>
            Deactivated,
            /// <summary>
            /// License error.
            /// </summary>
            MonkeyBusiness,
            /// <summary>
            /// License error.
            /// </summary>
            InvalidStatus,
            /// <summary>
            /// Licensing requires approval of the entried data.
            /// </summary>
            Revalidate,    
            /// <summary>
            /// Connection to the vendor's server failed.
            /// </summary>
            ArctionServerPingFailed,
            /// <summary>
            /// Connection to customer server failed.
            /// </summary>
            CustomerServerPingFailed,
            /// <summary>
            /// Connection to the internet failed.
            /// </summary>
            InternetServerPingFailed,
            /// <summary>
            /// User has to do the confirm dialog popup check.
            /// </summary>
            AsyncOperStarted,

            /// <summary>
            /// The members above get their values from their position, Ok being 0 and
            /// AsyncOperStarted 21, so an unassigned AlfErrorLevel reads as Ok. Inserting or
            /// reordering members above changes their numbers. Setting this one to Int32.MaxValue
            /// keeps it clear of that range as members are added.
            /// </summary>
            NotImplemented = Int32.MaxValue
        }
        #endregion --- enum AlfErrorLevel ---

        #region --- event RenderingEngineChanged ---
        /// <summary>
        /// Delegate for ChartError event.
        /// </summary>
        [Description("Delegate for ChartError event.")]
        public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);
        #endregion --- event RenderingEngineChanged ---

        #region --- ChartMessage ---
        /// <summary>
        /// The delegate to use for handlers that receive chart messages.
        /// </summary>
        public delegate void ChartMessageHandler(ChartMessageInfo info);
        #endregion --- ChartMessage ---

        #region --- DPIChanged ---
        /// <summary>
        /// Delegate for DPI changed event.
        /// </summary>
        [Description("Delegate for DPI changed event.")]
        public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);
        #endregion --- DPIChanged ---

        #region --- event TotalChartCountChanged ---
        /// <summary>
        /// The delegate to use for handlers that receive the TotalChartCountChanged event.
        /// </summary>
        public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);
        #endregion --- event TotalChartCountChanged ---

        #region --- Capture ---
        /// <summary>
        /// The delegate to use for handlers that receive the Capture event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Capture event.")]
        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);
        #endregion --- Capture ---

        #region --- MultiTouchDown ---
        /// <summary>
        /// The delegate to use for handlers that receive the MultiTouchDown event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MultiTouchDown event.")]
        public delegate void MultiTouchDownEventHandler(object sender, MultiTouchEventArgs e);
        #endregion --- MultiTouchDown ---

        #region --- MultiTouchMove ---
        /// <summary>
        /// The delegate to use for handlers that receive the MultiTouchMove event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MultiTouchMove event.")]
        public delegate void MultiTouchMoveEventHandler(object sender, MultiTouchEventArgs e);
        #endregion --- MultiTouchMove ---

        #region --- MultiTouchUp ---
        /// <summary>
        /// The delegate to use for handlers that receive the MultiTouchUp event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MultiTouchUp event.")]
        public delegate void MultiTouchUpEventHandler(object sender, MultiTouchEventArgs e);
        #endregion --- MultiTouchUp ---

        #region --- BeforeRendering ---
        /// <summary>
        /// The delegate to use for handlers that receive the BeforeRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
        public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);
        #endregion --- BeforeRendering ---

        #region --- AfterRendering ---
        /// <summary>
        /// The delegate to use for handlers that receive the AfterRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AfterRendering event.")]
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);
        #endregion --- AfterRendering ---

        #region --- internals ---
        /// <summary>
        /// Same shape as InvokeCallback; the two types are not interchangeable.
        /// </summary>
        internal delegate void ActionCallback();

        /// <summary>
        /// The default of -1 for pointIndex comes from this delegate's signature, not from the
        /// target method. A call through the delegate that omits the argument passes -1, whatever
        /// default the target method declares.
        /// </summary>
        internal delegate LineSeriesCoordinateSolveResult CoordinateSolveCallback(float coordinate, int seriesIndex, int pointIndex = -1);
        internal delegate RectangleRD TextMeasureCallback(string text, SharedFont font);
        #endregion --- internals ---
    }
    #endregion --- class LightningChart ---
}
