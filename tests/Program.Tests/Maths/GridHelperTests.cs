using System;
using Xunit;
using Zalbezo.Common.ComplexOperations;

namespace Program.Tests.Maths
{
    public class GridHelperTests
    {
        [Fact]
        public void BiharmonicSplineThroughTwoPoints()
        {
            // Points (0,0) = 1 and (1,0) = 3, G(r) = r^2 (ln r - 1): G(0) = 0, G(1) = -1, so
            // [0 -1; -1 0] w = [1 3] gives w = (-3, -1). At a query point v = sum G(r_i) w_i:
            // (0,0): 0 - (-1) = 1; (0.5,0): G(0.5) (-4); (2,0): G(2) (-3) + G(1) (-1).
            var grid = new GridHelper().GridDataV4(new double[] { 0, 1 }, new double[] { 0, 0 }, new double[] { 1, 3 },
                new double[,] { { 0, 0.5, 2 } }, new double[,] { { 0, 0, 0 } });

            double G(double r) => r * r * (Math.Log(r) - 1);
            Assert.Equal(1, grid[0, 0], 9);
            Assert.Equal(-4 * G(0.5), grid[0, 1], 9);
            Assert.Equal(-3 * G(2) + 1, grid[0, 2], 9);
        }
    }
}
