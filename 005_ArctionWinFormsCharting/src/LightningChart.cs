/*
 * Declares part of a WinForms chart control: a static constructor that sets the class's shared
 * static fields once, two events whose add and remove accessors update their backing delegate
 * fields without a lock, and a parameterless constructor that forwards to another constructor with
 * null rendering settings. Both events keep their handlers in a single delegate field (dsvdi and
 * dsvdj). Each accessor builds a new delegate and publishes it with a compare-and-exchange,
 * retrying whenever another thread changed the field first.
 */
namespace Arction.WinForms.Charting
{
    using System;
    using Arction.RenderingDefinitions;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The runtime runs this once, before the first instance is created or a static member is
        /// used, so every chart instance shares these values.
        /// </summary>
        static LightningChart()
        {
            AssemblySimpleName = typeof(LightningChart).Namespace;
            LC_NAME = "LightningChart";
            m_KeyDebugZoom = eexek.mbrcc;
            m_iEngineInitFailCountLimit = 10;
            dsuxq = "keyNoRenderingEnginesLicensed";
            dsuxr = "keyWpfOverlayDebug";
            dsuxu = IntPtr.Zero;
            // This one static array is shared by all charts, so a change to one of its elements is
            // seen by every instance.
            ColorSpectrumArray = new ColorRD[] {ColorRD.Red, ColorRD.Yellow, ColorRD.Green, ColorRD.Blue, ColorRD.Violet};
            // An alpha of 200 out of 255 makes this color partly transparent.
            dsvau = ColorRD.FromArgb(200, 247, 194, 0);
            dsvbw = 1f;
            dsvcq = 0x320;
            dsvcr = eexee.ewvsn;
            dsvct = 0;
            dsvcu = 0;
            dsvcv = 0;
            dsvcw = 0;
            dsvcx = 0;
            dsvee = 4000;
            TotalChartCountChanged = null;
            DeploymentKey = string.Empty;
            HasDeploymentKeyChanged = false;
            DeploymentKeyLock = new object();
        }

        [Category("Chart"), Description("RendererDevice has changed.")]
        public event RenderingEngineChangedHandler RenderingEngineChanged
        {
            add
            {
                RenderingEngineChangedHandler handler2;
                RenderingEngineChangedHandler current = this.dsvdi;
                // CompareExchange writes handler3 only if the field still holds handler2 and
                // returns what it found; a different value means another thread changed the field
                // meanwhile, so the loop retries from that value.
                do
                {
                    handler2 = current;
                    RenderingEngineChangedHandler handler3 = (RenderingEngineChangedHandler) Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<RenderingEngineChangedHandler>(ref this.dsvdi, handler3, handler2);
                }
                while (!ReferenceEquals(current, handler2));
            }
            remove
            {
                RenderingEngineChangedHandler handler2;
                RenderingEngineChangedHandler current = this.dsvdi;
                do
                {
                    handler2 = current;
                    // If value is not in the list, Delegate.Remove returns the list unchanged, so
                    // the exchange still succeeds and nothing is removed.
                    RenderingEngineChangedHandler handler3 = (RenderingEngineChangedHandler) Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<RenderingEngineChangedHandler>(ref this.dsvdi, handler3, handler2);
                }
                while (!ReferenceEquals(current, handler2));
            }
        }

        /// <summary>
        /// Uses the same retrying compare-and-exchange pattern as RenderingEngineChanged, on the
        /// field dsvdj.
        /// </summary>
        internal event eexex hdebc
        {
            add
            {
                eexex handler2;
                eexex dsvdk = this.dsvdj;
                do
                {
                    handler2 = dsvdk;
                    eexex handler3 = (eexex) Delegate.Combine(handler2, value);
                    dsvdk = Interlocked.CompareExchange<eexex>(ref this.dsvdj, handler3, handler2);
                }
                while (!ReferenceEquals(dsvdk, handler2));
            }
            remove
            {
                eexex handler2;
                eexex dsvdk = this.dsvdj;
                do
                {
                    handler2 = dsvdk;
                    eexex handler3 = (eexex) Delegate.Remove(handler2, value);
                    dsvdk = Interlocked.CompareExchange<eexex>(ref this.dsvdj, handler3, handler2);
                }
                while (!ReferenceEquals(dsvdk, handler2));
            }
        }

        /// <summary>
        /// The cast picks the RenderingSettings overload; how null is handled is up to that
        /// constructor.
        /// </summary>
        public LightningChart() : this((RenderingSettings)null) {}
    }
}
