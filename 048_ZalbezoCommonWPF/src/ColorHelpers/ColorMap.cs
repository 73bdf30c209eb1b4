using System;
using System.Windows.Media;

namespace Zalbezo.Common.WPF.ColorHelpers
{
    /// <summary>
    /// This class generates an array of color objects that can be used to map data values to a colormap (aka. colorbar / palette).
    /// </summary>
    public class ColorMap
    {
        #region Fields

        /// <summary>
        /// Indices run from 0 to 63, so each colour table used here is expected to have this many
        /// entries.
        /// </summary>
        private const int ColorMapLength = 64;

        private readonly ColorMapBase _colorMap;

        #endregion Fields

        #region Construct/Destruct

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorMap"/> class.
        /// </summary>
        /// <param name="type">The type of colormap.</param>
        public ColorMap(ColorMapType type)
        {
            switch (type)
            {
                case ColorMapType.BlueRedYellow:
                case ColorMapType.Jet:
                    {
                        _colorMap = new ARGBColorMap(type);
                        break;
                    }
                case ColorMapType.WarmSaturatedMap:
                    {
                        _colorMap = new WarmSaturatedMap(type);
                        break;
                    }
                case ColorMapType.RedToGreenGradient:
                    {
                        _colorMap = new RedToGreenGradient(type);
                        break;
                    }
            }
        }

        #endregion Construct/Destruct

        #region Public Methods

        /// <summary>
        /// Colormap colors
        /// </summary>
        /// <returns>
        /// An array of Color objects
        /// </returns>
        public Color[] GetColors()
        {
            return _colorMap.GetColors();
        }

        /// <summary>
        /// Maps a value to a colour.
        /// </summary>
        /// <param name="val">
        /// The value. 
        /// </param>
        /// <param name="min">
        /// The min. 
        /// </param>
        /// <param name="max">
        /// The max. 
        /// </param>
        /// <returns>
        /// A color object
        /// </returns>
        public Color Map2Color(double val, double min, double max)
        {
            int clrIndex = FindMapColorIndex(val, min, max);
            return _colorMap.Map2Color(clrIndex);
        }

        /// <summary>
        /// Maps values to colours.
        /// </summary>
        /// <param name="vals">
        /// The values. 
        /// </param>
        /// <param name="min">
        /// The min. 
        /// </param>
        /// <param name="max">
        /// The max. 
        /// </param>
        /// <returns>
        /// A 2D array of colors
        /// </returns>
        public Color[,] Map2Color(double[,] vals, double min, double max)
        {
            int numRows = vals.GetLength(0);
            int numCols = vals.GetLength(1);
            Color[,] clrs = new Color[numRows, numCols];

            int[,] clrIndex = FindMapColorIndex(vals, min, max);

            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    clrs[i, j] = _colorMap.Map2Color(clrIndex[i, j]);
                }
            }

            return clrs;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps a value to a colormap index.
        /// </summary>
        /// <param name="val">
        /// The val. 
        /// </param>
        /// <param name="min">
        /// The min. 
        /// </param>
        /// <param name="max">
        /// The max. 
        /// </param>
        /// <returns>
        /// </returns>
        private int FindMapColorIndex(double val, double min, double max)
        {
            // NaN gets the same lowest colour as values at or below min.
            if (double.IsNaN(val))
            {
                return 0;
            }
            
            // Out-of-range values are clamped to the two end colours. When min equals max, every
            // value hits one of these two checks, so the division below never sees a zero range.
            if (val <= min)
            {
                return 0;
            }
            
            if (val >= max)
            {
                return ColorMapLength - 1;
            }

            // The value is scaled linearly onto 0..63. With min 0 and max 10, a value of 5 gives
            // 31.5, which Math.Round rounds to the even index 32.
            return (int)Math.Round((val - min) * (ColorMapLength - 1) / (max - min));
        }

        /// <summary>
        /// Maps an array of values to an array of colormap indices.
        /// </summary>
        /// <param name="vals">
        /// The vals. 
        /// </param>
        /// <param name="min">
        /// The min. 
        /// </param>
        /// <param name="max">
        /// The max. 
        /// </param>
        /// <returns>
        /// </returns>
        private int[,] FindMapColorIndex(double[,] vals, double min, double max)
        {
            int numRows = vals.GetLength(0);
            int numCols = vals.GetLength(1);
            int[,] clrIndex = new int[numRows, numCols];

            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    clrIndex[i, j] = FindMapColorIndex(vals[i, j], min, max); // clrIndex is 0-63
                }
            }

            return clrIndex;
        }

        #endregion Private Methods
    }
}
