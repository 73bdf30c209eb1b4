/*
 * Carries axis offsets and angle tolerances for classifying body position from accelerometer
 * bytes.
 */
namespace Ralvidor.Essentials
{
    public class AccelerometerDetectParameters
    {
        public int GYCorr = 0;
        public int GXCorr = 0;
        public int GZCorr = 0;
        public int VerticalThreshold = 20;
        public int SideThreshold = 30;
        public int FlatThreshold = 40;

        /// <summary>
        /// The constructor overrides the field initializers, so new instances get vertical 15, side
        /// 45 and flat 45.
        /// </summary>
        public AccelerometerDetectParameters()
        {
            GXCorr = 0;
            GYCorr = 0;
            GZCorr = 0;
            VerticalThreshold = 15;
            SideThreshold = 45;
            FlatThreshold = 45;
        }
    }
}
