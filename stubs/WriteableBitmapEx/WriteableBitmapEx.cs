// Stand-in for WriteableBitmapEx: creates 32-bit premultiplied BGRA bitmaps and draws into their pixels
// (clear, filled and outlined rectangles, clipped lines).
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(Math.Max(pixelWidth, 1), Math.Max(pixelHeight, 1), 96, 96, PixelFormats.Pbgra32, null);
        }
    }

    /// <summary>
    /// The bitmap's back buffer, locked while at least one context is open; when the last one is disposed the
    /// whole bitmap is marked changed and unlocked.
    /// </summary>
    public sealed unsafe class BitmapContext : IDisposable
    {
        private static readonly Dictionary<WriteableBitmap, int> OpenCounts = new Dictionary<WriteableBitmap, int>();
        private readonly WriteableBitmap _bitmap;
        private bool _disposed;

        internal BitmapContext(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            OpenCounts.TryGetValue(bitmap, out var count);
            if (count == 0) bitmap.Lock();
            OpenCounts[bitmap] = count + 1;
            Width = bitmap.PixelWidth;
            Height = bitmap.PixelHeight;
            Pixels = (int*)bitmap.BackBuffer;
            Stride = bitmap.BackBufferStride / 4;
        }

        public int Width { get; }
        public int Height { get; }
        internal int* Pixels { get; }
        internal int Stride { get; }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            var count = OpenCounts[_bitmap] - 1;
            if (count > 0)
            {
                OpenCounts[_bitmap] = count;
                return;
            }
            OpenCounts.Remove(_bitmap);
            _bitmap.AddDirtyRect(new Int32Rect(0, 0, Width, Height));
            _bitmap.Unlock();
        }
    }

    public static unsafe class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp) => new BitmapContext(bmp);

        /// <summary>The colour as one premultiplied ARGB pixel.</summary>
        private static int ToPixel(Color color)
        {
            var a = color.A + 1;
            return color.A << 24 | (color.R * a >> 8) << 16 | (color.G * a >> 8) << 8 | color.B * a >> 8;
        }

        public static void Clear(this WriteableBitmap bmp, Color color)
        {
            using (var context = bmp.GetBitmapContext())
                Fill(context, 0, 0, context.Width, context.Height, ToPixel(color));
        }

        /// <summary>Fills the pixels from (x1, y1) up to, not including, (x2, y2), clipped to the bitmap.</summary>
        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            using (var context = bmp.GetBitmapContext())
                Fill(context, x1, y1, x2, y2, ToPixel(color));
        }

        /// <summary>Outlines the rectangle whose corners are (x1, y1) and (x2, y2), clipped to the bitmap.</summary>
        public static void DrawRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            using (var context = bmp.GetBitmapContext())
            {
                var pixel = ToPixel(color);
                Fill(context, x1, y1, x2 + 1, y1 + 1, pixel);
                Fill(context, x1, y2, x2 + 1, y2 + 1, pixel);
                Fill(context, x1, y1, x1 + 1, y2 + 1, pixel);
                Fill(context, x2, y1, x2 + 1, y2 + 1, pixel);
            }
        }

        /// <summary>Draws the line from (x1, y1) to (x2, y2) in an ARGB colour; the parts outside the bitmap are cut off.</summary>
        public static void DrawLine(this BitmapContext context, int pixelWidth, int pixelHeight, int x1, int y1, int x2, int y2, int color)
        {
            var w = Math.Min(pixelWidth, context.Width);
            var h = Math.Min(pixelHeight, context.Height);
            if (!Clip(ref x1, ref y1, ref x2, ref y2, w - 1, h - 1)) return;

            int dx = Math.Abs(x2 - x1), sx = x1 < x2 ? 1 : -1;
            int dy = -Math.Abs(y2 - y1), sy = y1 < y2 ? 1 : -1;
            var error = dx + dy;
            while (true)
            {
                context.Pixels[y1 * context.Stride + x1] = color;
                if (x1 == x2 && y1 == y2) break;
                var e2 = 2 * error;
                if (e2 >= dy) { error += dy; x1 += sx; }
                if (e2 <= dx) { error += dx; y1 += sy; }
            }
        }

        private static void Fill(BitmapContext context, int x1, int y1, int x2, int y2, int pixel)
        {
            x1 = Math.Max(Math.Min(x1, x2), 0);
            y1 = Math.Max(Math.Min(y1, y2), 0);
            x2 = Math.Min(Math.Max(x1, x2), context.Width);
            y2 = Math.Min(Math.Max(y1, y2), context.Height);
            for (var y = y1; y < y2; y++)
            {
                var row = context.Pixels + y * context.Stride;
                for (var x = x1; x < x2; x++) row[x] = pixel;
            }
        }

        /// <summary>Cuts the line to the box 0..maxX, 0..maxY (Liang-Barsky); false when nothing of it is inside.</summary>
        private static bool Clip(ref int x1, ref int y1, ref int x2, ref int y2, int maxX, int maxY)
        {
            if (maxX < 0 || maxY < 0) return false;
            double t0 = 0, t1 = 1, dx = x2 - x1, dy = y2 - y1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1, maxX - x1, y1, maxY - y1 };
            for (var i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0) return false;
                    continue;
                }
                var t = q[i] / p[i];
                if (p[i] < 0) t0 = Math.Max(t0, t);
                else t1 = Math.Min(t1, t);
                if (t0 > t1) return false;
            }
            int nx1 = (int)Math.Round(x1 + t0 * dx), ny1 = (int)Math.Round(y1 + t0 * dy);
            int nx2 = (int)Math.Round(x1 + t1 * dx), ny2 = (int)Math.Round(y1 + t1 * dy);
            x1 = nx1; y1 = ny1; x2 = nx2; y2 = ny2;
            return true;
        }
    }
}
