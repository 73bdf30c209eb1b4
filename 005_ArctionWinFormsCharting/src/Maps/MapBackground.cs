/*
 * Holds the settings for an image drawn as a map background: the image, its longitude and latitude
 * bounds, its alpha and its visibility. Every property setter stores its value and then calls
 * xvryd with 16384u. ImageAlpha does so only when the value changes. When qqfec is set, xvryd
 * stores it as the owning Map, calls viwlq(false) on it and forwards to the base class. The Image
 * setter wraps a 32bppArgb form of the image in bitmap data and records its size. A native
 * resource handle of -1 means none is held; it is released through xcxem when the image or alpha
 * changes and on Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;

using Arction.WinForms.Charting.Native;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// Map background.
    /// </summary>
    [Description("Map background.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class MapBackground : ChartNode
    {
        /// <summary>
        /// Image object.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData = null;
        /// <summary>
        /// Original bitmap image resolution.
        /// </summary>
        [NonSerialized]
        internal int m_iOriginalWidth = 0;
        /// <summary>
        /// Set together with m_iOriginalWidth by the Image setter, and stays 0 until a non-null
        /// image is assigned.
        /// </summary>
        [NonSerialized]
        internal int m_iOriginalHeight = 0;

        /// <summary>
        /// Not serialized, so it is null after deserialization until ylogk or xvryd fills it from
        /// qqfec.
        /// </summary>
        [NonSerialized]
        internal Map m_owner = null;

        /// <summary>
        /// Leaves m_owner null; ylogk or xvryd later takes the owner from qqfec.
        /// </summary>
        public MapBackground()
        {
            Construct();
        }

        /// <summary>
        /// The owner goes both to the base node and to m_owner.
        /// </summary>
        public MapBackground(Map owner) : base(owner)
        {
            m_owner = owner;

            Construct();
        }

        /// <summary>
        /// Deserialization runs no field initializers, so the unserialized handle would read 0,
        /// which the &gt;= 0 checks treat as held; -1 restores the no-resource state.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_iResourceHandle = -1;
        }

        /// <summary>
        /// The handle is released only on an explicit dispose, but it is marked -1 in both paths so
        /// no later call releases it again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_iResourceHandle >= 0)
            {
                ExtensionsClass.xcxem(qqfed, ref m_iResourceHandle);
            }

            m_iResourceHandle = -1;


            m_owner = null;

            base.Dispose(disposing);
        }

        protected void Construct()
        {
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Any value &gt;= 0 is passed by reference to xcxem with qqfed on release.
        /// </summary>
        [NonSerialized]
        internal int m_iResourceHandle = -1;

        /// <summary>
        /// Does nothing while qqfec is null; otherwise it refreshes m_owner from qqfec and forwards
        /// with this node as sender.
        /// </summary>
        internal override void xvryd(object sender, object source, uint stateValue, string propertyName)
        {
            if (qqfec != null)
            {
                m_owner = qqfec as Map;
                m_owner.viwlq(false);

                base.xvryd(this, source, stateValue, propertyName);
            }
        }

        /// <summary>
        /// Keeps the base result, but forces true when this node had no owner yet, taking the owner
        /// from qqfec.
        /// </summary>
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool bEmptyOwner = base.ylogk(owner);

            if (m_owner == null)
            {
                bEmptyOwner = true;
                m_owner = qqfec as Map;
            }

            return bEmptyOwner;
        }

        /// <summary>
        /// Longitude bounds default to the full -180 to 180 range; setters store any value as
        /// given, without ordering min and max.
        /// </summary>
        internal double m_dLongitudeMin = -180.0;

        /// <summary>
        /// Minimum longitude.
        /// </summary>
        [Description("Minimum longitude.")]
        public double LongitudeMin
        {
            get
            {
                return m_dLongitudeMin;
            }

            set
            {
                m_dLongitudeMin = value;

                xvryd(this, this, 16384u, "");
            }
        }

        internal double m_dLongitudeMax = 180.0;

        /// <summary>
        /// Maximum longitude.
        /// </summary>
        [Description("Maximum longitude.")]
        public double LongitudeMax
        {
            get
            {
                return m_dLongitudeMax;
            }

            set
            {
                m_dLongitudeMax = value;

                xvryd(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Latitude bounds default to the full -90 to 90 range.
        /// </summary>
        internal double m_dLatitudeMin = -90.0;

        /// <summary>
        /// Minimum latitude.
        /// </summary>
        [Description("Minimum latitude.")]
        public double LatitudeMin
        {
            get
            {
                return m_dLatitudeMin;
            }

            set
            {
                m_dLatitudeMin = value;

                xvryd(this, this, 16384u, "");
            }
        }

        internal double m_dLatitudeMax = 90.0;

        /// <summary>
        /// Maximum latitude.
        /// </summary>
        [Description("Maximum latitude.")]
        public double LatitudeMax
        {
            get
            {
                return m_dLatitudeMax;
            }

            set
            {
                m_dLatitudeMax = value;

                xvryd(this, this, 16384u, "");
            }
        }

        internal Image m_image = null;

        /// <summary>
        /// Image object.
        /// </summary>
        [Description("Image object.")]
        public Image Image
        {
            get
            {
                return m_image;
            }

            set
            {
                m_image = value;

                // Any resource held for the previous image is released before new bitmap data is
                // built.
                if (m_iResourceHandle >= 0)
                {
                    ExtensionsClass.xcxem(qqfed, ref m_iResourceHandle);
                }

                // Assigning null clears m_image, but m_bitmapData and the original size keep their
                // earlier values.
                if (m_image != null)
                {
                    // For example, a 24bpp RGB image is converted to a 32bppArgb copy, wrapped,
                    // and the copy is disposed; a 32bppArgb image is wrapped directly.
                    if (m_image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                    {
                        Image image = ChartTools.ConvertImageToFormat32bppArgb(m_image);
                        m_bitmapData = new BitmapDataWinForms(image);
                        image.Dispose();
                    }
                    else
                    {
                        m_bitmapData = new BitmapDataWinForms(m_image);
                    }

                    m_iOriginalWidth = m_image.Width;
                    m_iOriginalHeight = m_image.Height;
                }

                xvryd(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Defaults to 255 (byte.MaxValue); the setter does not clamp, so values outside 0 to 255
        /// are stored as given.
        /// </summary>
        internal int m_iImageAlpha = byte.MaxValue;

        /// <summary>
        /// Image alpha. 0 is transparent, 255 fully visible (opaque).
        /// </summary>
        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        [DefaultValue(255)]
        public int ImageAlpha
        {
            get
            {
                return m_iImageAlpha;
            }

            set
            {
                // Setting the current value again neither releases the handle nor calls xvryd.
                if (value != m_iImageAlpha)
                {
                    m_iImageAlpha = value;

                    if (m_iResourceHandle >= 0)
                    {
                        ExtensionsClass.xcxem(qqfed, ref m_iResourceHandle);
                    }

                    xvryd(this, this, 16384u, "");
                }
            }
        }

        internal bool m_bVisible = true;

        /// <summary>
        /// Defines if visible.
        /// </summary>
        [Description("Defines if visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }

            // Unlike ImageAlpha, this setter calls xvryd even when the value is unchanged.
            set
            {
                m_bVisible = value;

                xvryd(this, this, 16384u, "");
            }
        }
    }
}
