// Stand-in for the LightningChart WPF chart control (Arction.Wpf.Charting.LightningChart): holds its views and
// settings and raises its events; it renders nothing. Its licence check stays in force: SetDeploymentKey refuses
// every key.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.Views.View3D;
using Arction.Wpf.Charting.Views.ViewPie3D;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting
{
    public delegate void ChartMessageEventHandler(ChartMessageInfo info);

    public class LightningChart : ContentControl, IDisposable
    {
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

        private int _updateDepth;

        public LightningChart() : this(new RenderingSettings()) { }

        public LightningChart(RenderingSettings renderingSettings)
        {
            RenderingSettings = renderingSettings;
            Content = new Canvas();
            ViewXY = new ViewXY(this);
            View3D = new View3D(this);
            ViewPie3D = new ViewPie3D(this);
            MouseUp += (sender, e) => MouseClick?.Invoke(this, e);
        }

        public static void SetDeploymentKey(string key)
        {
            // No deployment key is valid for this stand-in: the licence check refuses every key.
            throw new ArgumentException("The deployment key is not valid.", nameof(key));
        }

        public event AfterRenderingEventHandler AfterRendering;
        /// <summary>
        /// Never raised in this stub, so no renderer messages reach handlers; LightningChart uses
        /// this event to report errors and other messages.
        /// </summary>
        public event ChartMessageEventHandler ChartMessage;
        public event MouseButtonEventHandler MouseClick;

        public RenderingSettings RenderingSettings { get; }
        public ChartRenderOptions ChartRenderOptions { get; } = new ChartRenderOptions();
        public ActiveView ActiveView { get; set; } = ActiveView.ViewXY;
        public ViewXY ViewXY { get; }
        public View3D View3D { get; }
        public ViewPie3D ViewPie3D { get; }
        public ChartTitle Title { get; } = new ChartTitle();
        public Fill ChartBackground { get; } = new Fill();
        public ColorTheme ColorTheme { get; set; }
        public string ChartName { get; set; }
        public Stream OutputStream { get; set; }

        public void BeginUpdate() => _updateDepth++;

        public void EndUpdate()
        {
            if (_updateDepth > 0)
                _updateDepth--;
            // AfterRendering fires here, synchronously, whenever the nesting count ends at zero,
            // even after an EndUpdate with no matching BeginUpdate; LightningChart raises it once
            // a frame has been drawn, and this stub draws none.
            if (_updateDepth == 0)
                AfterRendering?.Invoke(this, new AfterRenderingEventArgs());
        }

        public void InitializeRenderingDevice(bool forceRecreateOfGraphicsResources = false) { }

        /// <summary>Captures the chart as 32-bit ARGB pixels; nothing is drawn, so the image is blank.</summary>
        public byte[] CaptureToByteArray(ref int width, ref int height, ref PixelFormat format)
        {
            width = Math.Max(1, (int)(double.IsNaN(Width) ? ActualWidth : Width));
            height = Math.Max(1, (int)(double.IsNaN(Height) ? ActualHeight : Height));
            format = PixelFormat.Format32bppArgb;
            return new byte[width * height * 4];
        }

        /// <summary>
        /// Only drops the stream reference, because the stub holds no graphics resources;
        /// LightningChart's Dispose releases its rendering resources.
        /// </summary>
        public void Dispose()
        {
            OutputStream = null;
        }
    }

    public class RenderingSettings
    {
        public bool HeadlessMode { get; set; }
    }

    public class ChartRenderOptions
    {
        public RendererDeviceType DeviceType { get; set; }
        public GPUPreference GPUPreference { get; set; }
    }

    public class ChartMessageInfo
    {
        public ChartMessageType MessageType { get; set; }
        public string Details { get; set; } = string.Empty;
        public override string ToString() => $"{MessageType}: {Details}";
    }

    public class AfterRenderingEventArgs : EventArgs { }

    public class ChartTitle
    {
        public bool Visible { get; set; } = true;
        public string Text { get; set; } = string.Empty;
        public ChartTitleAlignment Align { get; set; }
        public PointIntXY Offset { get; set; } = new PointIntXY();
        public bool AllowDragging { get; set; } = true;
        public Highlight Highlight { get; set; }
        public WpfFont Font { get; set; } = new WpfFont(12);
        public Color Color { get; set; } = Colors.White;
    }

    public static class ChartTools
    {
        /// <summary>Color between <paramref name="from"/> and <paramref name="to"/>, <paramref name="percent"/> of the way to the second.</summary>
        public static Color CalcGradient(Color from, Color to, double percent)
        {
            double t = percent / 100.0;
            byte Mix(byte a, byte b) => (byte)Math.Round(a + (b - a) * t);
            return Color.FromArgb(Mix(from.A, to.A), Mix(from.R, to.R), Mix(from.G, to.G), Mix(from.B, to.B));
        }
    }
}
