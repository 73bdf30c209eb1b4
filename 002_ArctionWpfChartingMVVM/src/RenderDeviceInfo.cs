namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Capabilities of the current render device; when Created is false only the DPI fields are
    /// reported.
    /// </summary>
    [System.ComponentModel.Description("Render device info structure.")]
    public struct RenderDeviceInfo
    {
        /// <summary>
        /// Is the device created. If false, the other fields of this structure are not valid.
        /// </summary>
        [System.ComponentModel.Description("Is the device created. If false, the other fields of this structure are not valid.")]
        public bool Created;

        /// <summary>
        /// Anti Alias Level.
        /// </summary>
        [System.ComponentModel.Description("Anti Alias Level.")]
        public System.Lazy<uint> MaxAntiAliasLevel;

        /// <summary>
        /// True if optimal pure device mode is supported.
        /// </summary>
        [System.ComponentModel.Description("True if optimal pure device mode is supported.")]
        public bool PureDevice;

        /// <summary>
        /// True if your graphics adapter supports fast vertex format.
        /// </summary>
        [System.ComponentModel.Description("True if your graphics adapter supports fast vertex format.")]
        public bool FastVertexFormat;

        /// <summary>
        /// True if your graphics adapter supports vertex processing in hardware (GPU).
        /// </summary>
        [System.ComponentModel.Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
        public bool HardwareVertexProcessing;

        /// <summary>
        /// True if anti-aliasing is supported.
        /// </summary>
        [System.ComponentModel.Description("True if anti-aliasing is supported.")]
        public bool AntiAliasingSupported;

        /// <summary>
        /// True if shader model 3 is supported.
        /// </summary>
        [System.ComponentModel.Description("True if shader model 3 is supported.")]
        public bool ShaderModel3;

        /// <summary>
        /// True 32-bit index buffers are supported.
        /// </summary>
        [System.ComponentModel.Description("True 32-bit index buffers are supported.")]
        public bool IndexBuffers32Bit;

        /// <summary>
        /// Maximum index buffer size.
        /// </summary>
        [System.ComponentModel.Description("Maximum index buffer size.")]
        public int IndexBufferMaxSize;

        /// <summary>
        /// Adapter Description.
        /// </summary>
        [System.ComponentModel.Description("Adapter Description.")]
        public string Description;

        /// <summary>
        /// GPU chip manufacturer ID.
        /// </summary>
        [System.ComponentModel.Description("GPU chip manufacturer ID.")]
        public int VendorID;

        /// <summary>
        /// Limited support for textures which size is not power of two.
        /// </summary>
        [System.ComponentModel.Description("Limited support for textures which size is not power of two.")]
        public bool TexturesSizesNonPowerOf2;

        /// <summary>
        /// Maximum texture width.
        /// </summary>
        [System.ComponentModel.Description("Maximum texture width.")]
        public int TextureMaxWidth;

        /// <summary>
        /// Maximum texture height.
        /// </summary>
        [System.ComponentModel.Description("Maximum texture height.")]
        public int TextureMaxHeight;

        /// <summary>
        /// DX Feature level of the current device.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("DX Feature level of the current device.")]
        public DXFeatureLevel RenderDeviceFeatureLevel;

        /// <summary>
        /// Current renderer device type.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Current renderer device type.")]
        public RendererDeviceType RendererDeviceType;

        /// <summary>
        /// Name of the renderer device type.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Name of the renderer device type.")]
        public string EngineName;

        /// <summary>
        /// Short name of the renderer device type.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Short name of the renderer device type.")]
        public string EngineNameShort;

        /// <summary>
        /// True if D2D v.1.1 is supported.
        /// </summary>
        [System.ComponentModel.Description("True if D2D v.1.1 is supported.")]
        public bool D2Dv11Supported;

        /// <summary>
        /// True if D3DImage was used in drawing of the last frame.
        /// </summary>
        [System.ComponentModel.Description("True if D3DImage was used in drawing of the last frame.")]
        public bool D3DImageUsed;

        /// <summary>
        /// True if software is DPI aware.
        /// </summary>
        [System.ComponentModel.Description("True if software is DPI aware.")]
        public bool DpiAware;

        /// <summary>
        /// DPI Factor in X direction.
        /// </summary>
        [System.ComponentModel.Description("DPI Factor in X direction.")]
        public float DpiXFactor;

        /// <summary>
        /// DPI Factor in Y direction.
        /// </summary>
        [System.ComponentModel.Description("DPI Factor in Y direction.")]
        public float DpiYFactor;

        /// <summary>
        /// DPI in X direction.
        /// </summary>
        [System.ComponentModel.Description("DPI in X direction.")]
        public int DpiX;

        /// <summary>
        /// DPI in Y direction.
        /// </summary>
        [System.ComponentModel.Description("DPI in Y direction.")]
        public int DpiY;

        /// <summary>
        /// Memory in the graphics card (if information is available).
        /// </summary>
        [System.ComponentModel.Description("Memory in the graphics card (if information is available).")]
        public long Memory;

        public string AllGPUs;

        public string ActiveObjects;


        public override string ToString()
        {
            if (Created)
            {
                string sAll = StringTable.Get(6768) + Description + StringTable.Get(6722);
                sAll += StringTable.Get(6720) + EngineName;
                sAll += StringTable.Get(6744) + RenderDeviceFeatureLevel.ToString();
                // MaxAntiAliasLevel is lazy and may be null; reading Value forces its evaluation.
                if (MaxAntiAliasLevel != null) sAll += StringTable.Get(6711) + MaxAntiAliasLevel.Value.ToString();
                sAll += StringTable.Get(6671) + VendorID.ToString(StringTable.Get(6672));
                // Created is already true inside this branch, so this text is always appended
                // here.
                if (Created) sAll += StringTable.Get(6686);
                if (PureDevice) sAll += StringTable.Get(6898); else sAll += StringTable.Get(6848);
                if (FastVertexFormat) sAll += StringTable.Get(6879); else sAll += StringTable.Get(6838);
                if (HardwareVertexProcessing) sAll += StringTable.Get(6798); else sAll += StringTable.Get(7021);
                if (AntiAliasingSupported) sAll += StringTable.Get(6989); else sAll += StringTable.Get(7001);
                if (ShaderModel3) sAll += StringTable.Get(6966); else sAll += StringTable.Get(6913);
                if (IndexBuffers32Bit) sAll += StringTable.Get(6941); else sAll += StringTable.Get(7158);
                sAll += StringTable.Get(7119) + (D2Dv11Supported ? StringTable.Get(7078) : StringTable.Get(7129));
                if (TexturesSizesNonPowerOf2) sAll += StringTable.Get(7074); else sAll += StringTable.Get(7054);
                sAll += StringTable.Get(6249) + (D3DImageUsed ? StringTable.Get(7078) : StringTable.Get(7129));
                sAll += StringTable.Get(6221) + TextureMaxWidth.ToString() + StringTable.Get(6672) + TextureMaxHeight.ToString();
                sAll += StringTable.Get(6179) + DpiAware.ToString();
                // Factors are printed as percentages, e.g. a factor of 1.25 prints as 125.
                sAll += StringTable.Get(6205) + DpiX.ToString() + StringTable.Get(6164) + (DpiXFactor * 100.0f).ToString(StringTable.Get(6161)) + StringTable.Get(6174) + DpiY.ToString() + StringTable.Get(6164) + (DpiYFactor * 100.0f).ToString(StringTable.Get(6161)) + StringTable.Get(6375);
                // Memory is in bytes; dividing by 1024 twice gives whole megabytes, e.g.
                // 2147483648 gives 2048. Zero or negative means unknown and is skipped.
                if (0 < Memory) sAll += StringTable.Get(6371) + (Memory / 1024 / 1024).ToString(System.Globalization.CultureInfo.InvariantCulture) + StringTable.Get(6392);
                sAll += StringTable.Get(6340) + AllGPUs;
                sAll += StringTable.Get(6366) + ActiveObjects;

                return sAll;
            }
            else
            {
                // When no device exists only DPI information is meaningful.
                string str = StringTable.Get(6316);
                str += StringTable.Get(6298);
                str += StringTable.Get(6179) + DpiAware.ToString();
                str += StringTable.Get(6205) + DpiX.ToString() + StringTable.Get(6164) + (DpiXFactor * 100.0f).ToString(StringTable.Get(6161)) + StringTable.Get(6174) + DpiY.ToString() + StringTable.Get(6164) + (DpiYFactor * 100.0f).ToString(StringTable.Get(6161)) + StringTable.Get(6375);
                return str;
            }
        }
    }

    /// <summary>
    /// Settings used when creating the renderer; anti-aliasing defaults to 4 and D2D is enabled by
    /// default.
    /// </summary>
    [System.ComponentModel.Description("Rendering settings.")]
    public class RenderingSettings
    {
        /// <summary>
        /// Anti-aliasing level.
        /// </summary>
        [System.ComponentModel.Description("Anti-aliasing level.")]
        public uint AntiAliasLevel = 4;

        /// <summary>
        /// Wait for next refresh, V-Sync.
        /// </summary>
        [System.ComponentModel.Description("Wait for next refresh, V-Sync.")]
        public bool WaitforVSync;

        public LightningChart.ChartMessageHandler ChartMessageDelegate;

        public RendererDeviceType DeviceType;

        public bool D2DEnabled = true;

        public bool HeadlessMode;
    }

    [System.Serializable]
    public struct RectangleXY
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// True only when all four fields are zero; a zero-size rectangle at a nonzero position is
        /// not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Width == 0 && Height == 0
                         && X == 0 && Y == 0);
            }
        }

        public RectangleXY(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct RectangleXYF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        /// <summary>
        /// Exact float comparison: true only when all four fields are exactly zero.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Width == 0.0f && Height == 0.0f
                         && X == 0.0f && Y == 0.0f);
            }
        }

        public RectangleXYF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
