/*
 * Rescales an N×3 array of x, y, z points by 1/2.1, flips the sign of x and y, and shifts y by −5
 * and z by −18.
 */
namespace Zalbezo.Common.WPF.Helpers
{
    public static class BrainModel3DHelper
    {
        public static double[ ,] NormalizeAndSetLocations(double[ ,] locations)
        {
            var returnedLocations = new double[locations.Length / 3, 3];
            // The row count assumes three columns. For example, the point (21, 21, 21) becomes
            // (−10, −15, −8).
            for (var i = 0; i < locations.Length / 3; i++)
            {
                returnedLocations[i, 1] = (locations[i, 1] / 2.1 * -1) - 5;
                returnedLocations[i, 2] = (locations[i, 2] / 2.1) - 18;
                returnedLocations[i, 0] = -1 * (locations[i, 0] / 2.1);
            }
            return returnedLocations;
        }
    }
}
