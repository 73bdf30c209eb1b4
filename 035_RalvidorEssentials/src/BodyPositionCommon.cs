/*
 * Classifies body position from three accelerometer bytes, one per axis. Each byte is scaled to a
 * 0–360 angle and compared, with wraparound, against 90 and 270 plus a per-axis correction. The Y
 * axis is tested first, then X, then Z, and the first match wins. Thresholds and corrections come
 * from the caller's parameters or from a shared default instance. GetSymbol turns the result into
 * a one-letter code.
 */
namespace Ralvidor.Essentials
{
    public class BodyPositionCommon
    {
        /// <summary>
        /// Default parameters, created on the first call that passes none and reused by later such
        /// calls.
        /// </summary>
        private static AccelerometerDetectParameters LocalParams;

        /// <summary>
        /// Integer scaling of 0–255 to 0–360: 64 gives 64*360/255 = 90, and 191 gives 269.
        /// </summary>
        private static int ByteToAngle_(byte value) { return value * 360 / 255; }
        private static bool Directed(byte GValue, int Angle, int Threshold)
        {
            int locGraw = ByteToAngle_(GValue);
            if (locGraw < 0) locGraw = -locGraw;
            int dd = locGraw - Angle;
            // Folds the difference into 0–180: raw 350 against 10 gives 340, folded to 20; raw 10
            // against 350 gives -340, also folded to 20.
            if (dd > 180) dd = 360 - dd;
            else if (dd < -180) dd = 360 + dd;
            else if (dd < 0) dd = -dd;
            return dd < Threshold;
        }

        public static GeneralizedBodyPosition CalculateteBodyPosition(uint g, AccelerometerDetectParameters Params = null)
        {
            // Unpacks x from bits 16–23, y from 8–15 and z from 0–7; bits 24–31 are ignored.
            byte x = (byte)((g & 0xFF0000) >> 16);
            byte y = (byte)((g & 0x00FF00) >> 8);
            byte z = (byte)(g & 0x0000FF);
            return CalculateteBodyPosition(x, y, z, Params);
        }

        public static GeneralizedBodyPosition CalculateteBodyPosition(byte Gx, byte Gy, byte Gz, AccelerometerDetectParameters Params = null)
        {
            if (Params == null)
            {
                if (LocalParams == null) LocalParams = new AccelerometerDetectParameters();
                Params = LocalParams;
            }
            GeneralizedBodyPosition bodypos = GeneralizedBodyPosition.Undetermined;

            // Example with defaults: Gy = 64 is angle 90 and distance 0, which is below 15, so the
            // result is HeadDown and X and Z are never checked.
            if (Directed(Gy, 90 + Params.GYCorr, Params.VerticalThreshold)) bodypos = GeneralizedBodyPosition.HeadDown;
            else if (Directed(Gy, 270 + Params.GYCorr, Params.VerticalThreshold)) bodypos = GeneralizedBodyPosition.HeadUp;
            else
            {
                bodypos = GeneralizedBodyPosition.UndeterminedHead;
                if (Directed(Gx, 90 + Params.GXCorr, Params.SideThreshold)) bodypos = GeneralizedBodyPosition.ChestLeft;
                else if (Directed(Gx, 270 + Params.GXCorr, Params.SideThreshold)) bodypos = GeneralizedBodyPosition.ChestRight;
                else
                {
                    bodypos = GeneralizedBodyPosition.UndeterminedChest;
                    if (Directed(Gz, 90 + Params.GZCorr, Params.FlatThreshold)) bodypos = GeneralizedBodyPosition.ChestUp;
                    else if (Directed(Gz, 270 + Params.GZCorr, Params.FlatThreshold)) bodypos = GeneralizedBodyPosition.ChestDown;
                }
            }
            return bodypos;
        }

        /// <summary>
        /// Undetermined results fall through to "?", while NotAvailable gives an empty string.
        /// </summary>
        public static string GetSymbol(GeneralizedBodyPosition bodypos)
        {
            switch (bodypos)
            {
                case GeneralizedBodyPosition.HeadUp: return "U"; 
                case GeneralizedBodyPosition.HeadDown: return "D"; 
                case GeneralizedBodyPosition.ChestUp: return "S"; 
                case GeneralizedBodyPosition.ChestDown: return "P"; 
                case GeneralizedBodyPosition.ChestLeft: return "L"; 
                case GeneralizedBodyPosition.ChestRight: return "R"; 
                case GeneralizedBodyPosition.NotAvailable: return ""; 
            }
            return "?";
        }
    }
}
