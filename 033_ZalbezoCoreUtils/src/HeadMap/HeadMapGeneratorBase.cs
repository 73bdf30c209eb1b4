/*
 * Interpolates per-channel values onto a square grid for a head map. The constructor fixes the
 * channel coordinates and builds the query grid once, and each GenerateHeadMapValues call reuses
 * them.
 */
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.HeadMap;

public class HeadMapGeneratorBase
{
    private readonly double[] _x;
    private readonly double[] _y;
    private readonly double[,] _xq;
    private readonly double[,] _yq;

    private readonly IGridHelper _gridHelper;

    public HeadMapGeneratorBase(IGridHelper gridHelper, PointXY[] channelLocations, HeadImageInfo info = null)
    {
        // When no info is given, the grid defaults to 100 points per axis spanning -10 to 10.
        info ??= new HeadImageInfo { Size = 100, PMax = 10, PMin = -10 };

        _x = PointXY.GetXY(channelLocations, out var y);
        _y = y;

        _gridHelper = gridHelper;
        _xq = _gridHelper.MeshGrid<double>(ArrayHelpers.LinSpace(info.PMin, info.PMax, info.Size), out var yq);
        _yq = yq;
    }

    public double[,] GenerateHeadMapValues(double[] dataValues)
    {
        // dataValues pairs by index with the channel locations given to the constructor.
        return _gridHelper.GridDataV4(_x, _y, dataValues, _xq, _yq);
    }
}
