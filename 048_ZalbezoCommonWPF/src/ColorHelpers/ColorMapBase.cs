/*
 * Base for 64-entry color maps. A subclass supplies rows of A, R, G and B ints from
 * GenerateColorMapValues. On the first GetColors or Map2Color call the base turns those rows into
 * a Color array, then reuses it on later calls. GenerateMapFitting helps subclasses build those
 * rows by linear interpolation between parsed color strings.
 */
using System.Windows.Media;
using Zalbezo.CoreUtils.Helpers;
using System;

namespace Zalbezo.Common.WPF.ColorHelpers
{
    public abstract class ColorMapBase
    {
        protected const int ColorMapLength = 64;
        protected const int AlphaValue = 255;
        private Color[] _cMap;
        protected abstract int[,] GenerateColorMapValues();

        protected ColorMapType CMapType { get; set; }

        protected ColorMapBase(ColorMapType type)
        {
            CMapType = type;
        }

        /// <summary>
        /// The byte casts keep only the low 8 bits, so values outside 0–255 wrap. The results array
        /// needs at least 64 rows.
        /// </summary>
        private void _generateCMap()
        {
            var results = GenerateColorMapValues();
            _cMap = new Color[ColorMapLength];

            for (var i = 0; i < ColorMapLength; i++)
            {
                _cMap[i] = new Color
                {
                    A = (byte)results[i, 0],
                    R = (byte)results[i, 1],
                    G = (byte)results[i, 2],
                    B = (byte)results[i, 3]
                };
            }
        }


        /// <summary>
        /// Returns the cached array itself, so changes made by a caller also show up in later
        /// Map2Color results.
        /// </summary>
        public Color[] GetColors()
        {
            if (_cMap == null)
            {
                _generateCMap();
            }
            return _cMap;
        }

        /// <summary>
        /// Each color string is parsed with ColorConverter, and its alpha is dropped in favour of
        /// AlphaValue. The anchors from LinSpace are rounded, and rows from one anchor up to the
        /// next are filled by linear interpolation. Example: red 0 to 255 over anchors 0 and 8
        /// gives row 4 = round(127.5) = 128. Equal anchors skip the loop, which avoids dividing by
        /// zero.
        /// </summary>
        protected int[,] GenerateMapFitting(string[] interpolationColors)
        {
            var cmapLength = interpolationColors.Length;
            var colors = new Color[cmapLength];
            for (var i = 0; i < cmapLength; i++)
            {
                colors[i] = (Color)ColorConverter.ConvertFromString(interpolationColors[i]);
            }
            var idx = ArrayHelpers.LinSpace(0, ColorMapLength - 1, cmapLength);

            var r = new double[cmapLength];
            var g = new double[cmapLength];
            var b = new double[cmapLength];
            for (var i = 0; i < cmapLength; i++)
            {
                r[i] = colors[i].R;
                g[i] = colors[i].G;
                b[i] = colors[i].B;
            }

            var retVal = new int[ColorMapLength, 4];
            for (var i = 1; i < cmapLength; i++)
            {
                idx[i] = Math.Round(idx[i]);
                var i0 = (int)Math.Round(idx[i - 1]);
                var i1 = (int)Math.Round(idx[i]);
                for (var j = i0; j < i1; j++)
                {
                    retVal[j, 0] = AlphaValue;
                    retVal[j, 1] = (int)Math.Round((j - i0) * (r[i] - r[i - 1]) / (i1 - i0) + r[i - 1]);
                    retVal[j, 2] = (int)Math.Round((j - i0) * (g[i] - g[i - 1]) / (i1 - i0) + g[i - 1]);
                    retVal[j, 3] = (int)Math.Round((j - i0) * (b[i] - b[i - 1]) / (i1 - i0) + b[i - 1]);
                }
            }
            // Row 63 is never reached by j < i1, so it is set to the last color here. With a
            // single color, only row 63 is filled and rows 0–62 stay zero, which is transparent
            // black.
            if (cmapLength > 0)
            {
                retVal[ColorMapLength - 1, 0] = AlphaValue;
                retVal[ColorMapLength - 1, 1] = (int)r[cmapLength - 1];
                retVal[ColorMapLength - 1, 2] = (int)g[cmapLength - 1];
                retVal[ColorMapLength - 1, 3] = (int)b[cmapLength - 1];
            }

            return retVal;
        }


        /// <summary>
        /// Lazily builds the map, then returns entry 0–63. Any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Color Map2Color(int index)
        {
            if (_cMap == null)
            {
                _generateCMap();
            }
            if (index >= 0 && index < ColorMapLength)
            {
                return _cMap[index];
            }
            throw new IndexOutOfRangeException();
        }

    }
}
