/*
 * Bundles per-channel point arrays, scales and value limits with shared multi-series properties
 * for paletted line drawing, together with an array of per-channel converted draw objects.
 * InitFrom replaces the inputs and rebuilds that array, first disposing any earlier converted
 * entries. Dispose drops the input references and disposes the converted entries before the base
 * cleanup runs.
 */
using System.Drawing;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    internal class DrawMultiChannel : DrawXYData
    {
        internal double[][,] m_points;
        internal float[][][] m_scales;
        internal double[][][,] m_valueLimits;
        internal Arction.RenderingDefinitions.MultiSeriesCommonProperties m_multiProperties;
        internal DrawXYData[] m_converted;

        public DrawMultiChannel(double[][,] points, float[][][] scales, double[][][,] valueLimits, 
                                Arction.RenderingDefinitions.MultiSeriesCommonProperties multiProperties) : base(DrawXYData.LineType.LinePaletted)
        {
            InitFrom(points, scales, valueLimits, multiProperties);
        }

        public void InitFrom(double[][,] points, float[][][] scales, double[][][,] valueLimits, Arction.RenderingDefinitions.MultiSeriesCommonProperties multiProperties)
        {
            this.m_points = points;
            this.m_scales = scales;
            this.m_valueLimits = valueLimits;
            this.m_multiProperties = multiProperties;

            if (this.m_converted != null)
            {
                DisposeArray();
            }

            // The array length follows the number of colors in the shared properties, so there is
            // one slot per color, and every slot starts null.
            this.m_converted = new DrawXYData[multiProperties.Color.Length];
        }

        private void DisposeArray()
        {
            if (this.m_converted != null)
            {
                for (int i = 0; i < m_converted.Length; i++)
                {
                    if (this.m_converted[i] != null)
                    {
                        m_converted[i].Dispose();
                        m_converted[i] = null;
                    }
                }
                // The array is set to null so a later call finds nothing to do, which lets both
                // InitFrom and Dispose call this without disposing an entry twice.
                m_converted = null;
            }
        }

        protected override void Dispose(bool bDisposing)
        {
            // Set null references for graceful dispose
            m_points = null;
            m_scales = null;
            m_valueLimits = null;

            DisposeArray();
            
            base.Dispose(bDisposing);
        }
    }
}
