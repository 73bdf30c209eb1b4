/*
 * Point and grid-setting types for head maps. PointXY holds 2D coordinates, converts point arrays
 * into parallel coordinate arrays and builds locations from electrode labels, and NFDataPoint adds
 * a value to each point.
 */
using System;
using Zalbezo.Common.DataTypes.Analysis;

namespace Zalbezo.CoreUtils.HeadMap;

public class HeadImageInfo
{
    /// <summary>
    /// Size is the number of grid points per axis, and PMin and PMax bound both axes.
    /// </summary>
    public int Size { get; set; }
    public int PMin { get; set; }
    public int PMax { get; set; }
}

public class PointXY
{
    public double X { get; set; }
    public double Y { get; set; }

    public double GetDistanceTo(double targetX, double targetY)
    {
        // This is the Euclidean distance, e.g. from (0,0) to (3,4) it gives 5.
        return Math.Sqrt((X - targetX) * (X - targetX) + (Y - targetY) * (Y - targetY));
    }

    /// <summary>
    /// Splits the points into parallel arrays in input order: X values are returned and Y values
    /// come back through the out parameter.
    /// </summary>
    public static double[] GetXY(PointXY[] dataPoints, out double[] y)
    {
        var n = dataPoints.Length;
        var x = new double[n];
        y = new double[n];


        for (var i = 0; i < n; i++)
        {
            x[i] = dataPoints[i].X;
            y[i] = dataPoints[i].Y;
        }

        return x;
    }

    public static PointXY[] GenerateChannelLocationsFromChannelNames(string[] inputChannelLabels)
    {
        var n = inputChannelLabels.Length;
        var locations = new PointXY[n];

        for (var i = 0; i < n; i++)
        {
            // Each label is resolved by ElectrodeLocation.Factory, and only its X and Y are kept,
            // in label order.
            var channelLocation = ElectrodeLocation.Factory(inputChannelLabels[i]);
            locations[i] = new PointXY 
            {
                X = channelLocation.X, 
                Y = channelLocation.Y
            };
        }

        return locations;
    }
}

public class NFDataPoint : PointXY
{
    public double Value { get; set; }

    /// <summary>
    /// The ref arrays are replaced with new arrays rather than filled, so arrays the caller passed
    /// in are not written to; the values are returned.
    /// </summary>
    public static double[] GetXYV(NFDataPoint[] dataPoints, ref double[] x, ref double[] y)
    {
        var n = dataPoints.Length;
        x = new double[n];
        y = new double[n];
        var v = new double[n];

        for (var i = 0; i < n; i++)
        {
            x[i] = dataPoints[i].X;
            y[i] = dataPoints[i].Y;
            v[i] = dataPoints[i].Value;
        }

        return v;
    }
}
