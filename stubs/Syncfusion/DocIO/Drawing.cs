// Stand-in for Syncfusion.Drawing (colours and geometry of the Syncfusion document libraries): only the members
// that the callers use.
namespace Syncfusion.Drawing
{
    public struct Color
    {
        private readonly bool _set;

        private Color(byte a, byte r, byte g, byte b)
        {
            A = a; R = r; G = g; B = b; _set = true;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public bool IsEmpty => !_set;

        public static Color Empty => default;
        public static Color FromArgb(int r, int g, int b) => FromArgb(255, r, g, b);
        public static Color FromArgb(int a, int r, int g, int b) => new Color((byte)a, (byte)r, (byte)g, (byte)b);

        public static Color Black => FromArgb(0, 0, 0);
        public static Color Red => FromArgb(255, 0, 0);
        public static Color Green => FromArgb(0, 128, 0);
        public static Color Blue => FromArgb(0, 0, 255);
        public static Color Yellow => FromArgb(255, 255, 0);
        public static Color Orange => FromArgb(255, 165, 0);
        public static Color LightBlue => FromArgb(173, 216, 230);
        public static Color LightGreen => FromArgb(144, 238, 144);
        public static Color LightGray => FromArgb(211, 211, 211);
    }

    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Bottom => Y + Height;
    }
}
