/*
 * Defines the point value nodes used in chart settings. There are XY and XYZ points in double,
 * float and int forms, and a Smith point with real and imaginary parts built on an abstract round
 * point. Each type is a ChartNode that keeps its coordinates in internal fields, which other code
 * in the assembly can read or write directly without any notification. The public property setters
 * and SetValues methods write those fields and then call NotifyToParent, so SetValues reports a
 * whole point as one change instead of one change per coordinate. Constructors that take an
 * IChartNode set the owner; the rest pass null or use the base's parameterless constructor.
 */
using Arction.WinForms.Charting.TypeConverters;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Round chart point.")]
    public abstract class PointRound : ChartNode, IPointRound
    {
        protected double m_X;
        protected double m_Y;
        public abstract void SetValues(double X, double Y);
        public PointRound()
            : base(null) { }

        public PointRound(IChartNode owner)
            : base(owner) { }

        /// <summary>
        /// PointSmith uses this to set both coordinates with an optional owner, which is null when
        /// omitted.
        /// </summary>
        internal PointRound(double X, double Y, IChartNode Owner = null)
            : base(Owner)
        {
            m_X = X;
            m_Y = Y;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }
    }


    /// <summary>
    /// Chart point XY.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY point.")]
    public class PointDoubleXY : ChartNode
    {
        /// <summary>
        /// Other code in the assembly can write these fields directly. Such writes skip the
        /// NotifyToParent call that the X and Y setters make.
        /// </summary>
        internal double m_dX;
        internal double m_dY;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointDoubleXY(IChartNode owner, double x, double y)
        : base(owner)
        {
            m_dX = x;
            m_dY = y;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointDoubleXY(double x, double y)
        {
            m_dX = x;
            m_dY = y;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointDoubleXY()
        {
            m_dX = 0f;
            m_dY = 0f;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetValues(double x, double y)
        {
            m_dX = x;
            m_dY = y;
            // Notifying once after both writes, instead of going through the X and Y setters,
            // reports the pair as a single change.
            NotifyToParent(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X value")]
        [DefaultValue(typeof(double), "0")]
        public double X
        {
            get { return m_dX; }
            set { m_dX = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Y value")]
        [DefaultValue(typeof(double), "0")]
        public double Y
        {
            get { return m_dY; }
            set { m_dY = value; NotifyToParent(this, this, 0u, ""); }
        }
    }

    /// <summary>
    /// Chart double XYZ point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XYZ point.")]
    public class PointDoubleXYZ : ChartNode
    {
        internal double m_dX;
        internal double m_dY;
        internal double m_dZ;

        /// <summary>
        /// Chains to the owner overload with a null owner, so all three coordinates are assigned in
        /// one place.
        /// </summary>
        public PointDoubleXYZ(double x, double y, double z) : this(null, x, y, z)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointDoubleXYZ(IChartNode owner, double x, double y, double z)
            : base(owner)
        {
            m_dX = x;
            m_dY = y;
            m_dZ = z;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointDoubleXYZ()
        {
            m_dX = 0f;
            m_dY = 0f;
            m_dZ = 0f;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void SetValues(double x, double y, double z)
        {
            m_dX = x;
            m_dY = y;
            m_dZ = z;
            NotifyToParent(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X value")]
        [DefaultValue(typeof(double), "0")]
        public double X
        {
            get { return m_dX; }
            set { m_dX = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Y value")]
        [DefaultValue(typeof(double), "0")]
        public double Y
        {
            get { return m_dY; }
            set { m_dY = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Z value")]
        [DefaultValue(typeof(double), "0")]
        public double Z
        {
            get { return m_dZ; }
            set { m_dZ = value; NotifyToParent(this, this, 0u, ""); }
        }
    }

    /// <summary>
    /// Chart point XY.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY point.")]
    public class PointFloatXY : ChartNode
    {
        /// <summary>
        /// Single precision, so a double such as 0.1 must be cast to float and is stored rounded to
        /// the nearest float.
        /// </summary>
        internal float m_fX;
        internal float m_fY;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointFloatXY(IChartNode owner, float x, float y)
        : base(owner)
        {
            m_fX = x;
            m_fY = y;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointFloatXY()
        {
            m_fX = 0f;
            m_fY = 0f;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointFloatXY(float x, float y)
        {
            m_fX = x;
            m_fY = y;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetValues(float x, float y)
        {
            m_fX = x;
            m_fY = y;
            NotifyToParent(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X value")]
        [DefaultValue(typeof(float), "0")]
        public float X
        {
            get { return m_fX; }
            set { m_fX = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Y value")]
        [DefaultValue(typeof(float), "0")]
        public float Y
        {
            get { return m_fY; }
            set { m_fY = value; NotifyToParent(this, this, 0u, ""); }
        }
    }

    /// <summary>
    /// Chart float XYZ point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D point.")]
    public class PointFloatXYZ : ChartNode
    {
        internal float m_fX;
        internal float m_fY;
        internal float m_fZ;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointFloatXYZ(IChartNode owner, float x, float y, float z)
            : base(owner)
        {
            m_fX = x;
            m_fY = y;
            m_fZ = z;
        }

        /// <summary>
        /// Passes the null owner explicitly, which has the same effect as calling the owner
        /// overload with null.
        /// </summary>
        public PointFloatXYZ(float x, float y, float z)
            : base(null)
        {
            m_fX = x;
            m_fY = y;
            m_fZ = z;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointFloatXYZ()
        {
            m_fX = 0f;
            m_fY = 0f;
            m_fZ = 0f;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void SetValues(float x, float y, float z)
        {
            m_fX = x;
            m_fY = y;
            m_fZ = z;
            NotifyToParent(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X value")]
        [DefaultValue(typeof(float), "0")]
        public float X
        {
            get { return m_fX; }
            set { m_fX = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Y value")]
        [DefaultValue(typeof(float), "0")]
        public float Y
        {
            get { return m_fY; }
            set { m_fY = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Z value")]
        [DefaultValue(typeof(float), "0")]
        public float Z
        {
            get { return m_fZ; }
            set { m_fZ = value; NotifyToParent(this, this, 0u, ""); }
        }
    }

    /// <summary>
    /// Chart integer XY point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY point, integer.")]
    public class PointIntXY : ChartNode
    {
        /// <summary>
        /// Whole-number coordinates. They are written directly by internal code or through the
        /// setters, which notify.
        /// </summary>
        internal int m_iX;
        internal int m_iY;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointIntXY(IChartNode owner, int x, int y)
        : base(owner)
        {
            m_iX = x;
            m_iY = y;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointIntXY()
        {
            m_iX = 0;
            m_iY = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointIntXY(int x, int y)
        {
            m_iX = x;
            m_iY = y;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetValues(int x, int y)
        {
            m_iX = x;
            m_iY = y;
            NotifyToParent(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X value")]
        [DefaultValue(0)]
        public int X
        {
            get { return m_iX; }
            set { m_iX = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Y value")]
        [DefaultValue(0)]
        public int Y
        {
            get { return m_iY; }
            set { m_iY = value; NotifyToParent(this, this, 0u, ""); }
        }
    }


    /// <summary>
    /// Chart Smith point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Smith point.")]
    public class PointSmith :  PointRound, IPointSmith
    {
        /// <summary>
        /// Becomes true once Normalize has divided both parts by a magnitude. Normalize and
        /// DeNormalize both check it, so each scaling is applied at most once in each direction.
        /// </summary>
        internal bool m_bNormalized;
        /// <summary>
        /// True only for a point made by the parameterless constructor. Every other constructor,
        /// Set, and the RE and IM setters clear it.
        /// </summary>
        internal bool m_bDefaultState;
        /// <summary>
        /// Leaves both parts at 0 through the PointRound parameterless constructor, which passes a
        /// null owner, and marks the point as default.
        /// </summary>
        public PointSmith()
        {
            this.m_bDefaultState = true;
        }
        /// <summary>
        /// Resolves to the internal constructor with 0, 0 and not normalized, so unlike the
        /// parameterless constructor it leaves m_bDefaultState false.
        /// </summary>
        public PointSmith(IChartNode Owner = null) : this(0, 0, false, Owner)
        {
        }
        /// <summary>
        /// Copies only the real and imaginary values through the interface. The copy is not
        /// normalized and has no owner, whatever the state of the source.
        /// </summary>
        public PointSmith(IPointSmith src) : this(src.RealValue, src.ImgValue, false, null)
        { }
        /// <summary>
        /// Copies the raw fields, the normalized flag and the owner. A copy of a normalized point
        /// therefore stays normalized, and DeNormalize with the same magnitude gives back the
        /// source's unscaled values.
        /// </summary>
        public PointSmith(PointSmith src) : this(src.m_X, src.m_Y, src.m_bNormalized, src.Owner as IChartNode)
        { }

        /// <summary>
        /// Create new point.
        /// </summary>
        /// <param name="Real"></param>
        /// <param name="Img"></param>
        /// <param name="Owner"></param>
        public PointSmith(double Real, double Img, IChartNode Owner = null) : this(Real, Img, false, Owner)
        {
        }

        internal PointSmith(double RealValue, double ImgValue, bool Normalized, IChartNode Owner = null) 
            : base(RealValue, ImgValue, Owner)
        {
            m_bNormalized = Normalized;
            this.m_bDefaultState = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set values in one call.
        /// </summary>
        public override void SetValues(double RealValue, double ImgValue)
        {
            // Set writes both parts and clears the default state before the single notification.
            Set(RealValue, ImgValue);
            NotifyToParent(this, this, 0u, "");
        }

        /// <summary>
        /// Writes both parts and clears m_bDefaultState without calling NotifyToParent.
        /// m_bNormalized is left unchanged, so the new values are taken to be in whatever scale the
        /// flag states.
        /// </summary>
        internal void Set(double RealValue, double ImgValue)
        {
            this.m_bDefaultState = false;
            m_Y = ImgValue;
            m_X = RealValue;
        }
        public override string ToString()
        {
            // Gives the real part, then ",i", then the imaginary part, each in the current
            // culture's default number format. In an English culture, real 1.5 and imaginary -2
            // give "1.5,i-2".
            return m_X.ToString() + ",i" + m_Y.ToString();
        }

        public string ToString(string Format)
        {
            // Format is passed to double.ToString for both parts. With "F2", real 1.5 and
            // imaginary 2 give "1.50,i2.00".
            return m_X.ToString(Format) + ",i" + m_Y.ToString(Format);
        }
        /// <summary>
        /// Internal access to the imaginary part. The setter clears m_bDefaultState but does not
        /// notify the parent.
        /// </summary>
        internal double IM
        {
            [DebuggerStepThrough]
            get
            {
                return m_Y;
            }
            [DebuggerStepThrough]
            set
            {
                m_Y = value;
                this.m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Internal access to the real part, with the same rules as IM: the default state is
        /// cleared and no notification is sent.
        /// </summary>
        internal double RE
        {
            [DebuggerStepThrough]
            get
            {
                return m_X;
            }
            [DebuggerStepThrough]
            set
            {
                m_X = value;
                this.m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Divides both parts by Magn unless the point is already normalized. With real 50,
        /// imaginary 25 and Magn 50, the point becomes 1 and 0.5. A Magn of 0 follows double
        /// division and gives infinities or NaN, not an exception.
        /// </summary>
        internal void Normalize(double Magn)
        {
            if (!m_bNormalized)
            {
                m_X = m_X / Magn;
                m_Y = m_Y / Magn;
                m_bNormalized = true;
            }
        }

        /// <summary>
        /// Returns a normalized copy made through the PointSmith copy constructor and leaves this
        /// point unchanged. If this point is already normalized, the copy keeps its values.
        /// </summary>
        internal PointSmith Normalized(double Magn)
        {
            PointSmith p = new PointSmith(this);
            p.Normalize(Magn);
            return p;
        }
        /// <summary>
        /// Multiplies back by Magn only when the flag is set. For example, 1 and 0.5 with Magn 50
        /// return to 50 and 25, while a Magn different from the one given to Normalize gives
        /// different values.
        /// </summary>
        internal void DeNormalize(double Magn)
        {
            if (m_bNormalized)
            {
                m_X = m_X * Magn;
                m_Y = m_Y * Magn;
                m_bNormalized = false;
            }
        }

        /// <summary>
        /// Public access to the real part. The setter reports the change through NotifyToParent
        /// with a null final argument.
        /// </summary>
        [Description("Real value")]
        [DefaultValue(typeof(double), "0")]
        public double RealValue
        {
            get { return m_X; }
            set { m_X = value; NotifyToParent(this, this, 0u, null); }
        }

        [Description("Imaginary value")]
        [DefaultValue(typeof(double), "0")]
        public double ImgValue
        {
            get { return m_Y; }
            set { m_Y = value; NotifyToParent(this, this, 0u, null); }
        }
    }
}
