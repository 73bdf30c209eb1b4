/*
 * Carries value, point and extra-value arrays for several series plus shared properties, and keeps
 * one optional CustomDrawData slot for each entry of properties.Color. SetData swaps in new array
 * references and releases the previous slots.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using Arction.RenderingDefinitions;

    class MultiSeriesDrawData : CustomDrawData
    {
        internal double[][,] seriesValues;

        internal float[][][] seriesPoints;

        internal double[][][,] seriesExtraValues;

        internal MultiSeriesCommonProperties commonProperties;

        internal CustomDrawData[] subDrawData;

        public MultiSeriesDrawData(double[][,] values, float[][][] pointData, double[][][,] extraValues, MultiSeriesCommonProperties properties)
            : base(DrawType.CustomData)
        {
            SetData(values, pointData, extraValues, properties);
        }

        public void SetData(double[][,] values, float[][][] pointData, double[][][,] extraValues, MultiSeriesCommonProperties properties)
        {
            seriesValues = values;
            seriesPoints = pointData;
            seriesExtraValues = extraValues;
            commonProperties = properties;
            if (subDrawData != null)
            {
                DisposeSubDrawData();
            }

            // Slots start null and are sized by the color count, so three colors give three empty
            // slots; properties and its Color array must be non-null.
            subDrawData = new CustomDrawData[properties.Color.Length];
        }

        private void DisposeSubDrawData()
        {
            if (subDrawData != null)
            {
                for (int num = 0; num < subDrawData.Length; num++)
                {
                    if (subDrawData[num] != null)
                    {
                        subDrawData[num].Dispose();
                        subDrawData[num] = null;
                    }
                }

                subDrawData = null;
            }
        }

        #region ***Methods***
        /// <summary>
        /// Drops the array references and disposes every filled slot before the base Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            seriesValues = null;
            seriesPoints = null;
            seriesExtraValues = null;

            DisposeSubDrawData();

            base.Dispose(disposing);
        }

        #endregion
    }
}
