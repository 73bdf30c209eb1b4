/*
 * Converts points between sphere angles in degrees and a plane disk using the Lambert azimuthal
 * equal-area projection, forward and inverse, in a centered form and in a form with a shifted
 * center, and also converts between spherical and Cartesian coordinates. Projections are scaled by
 * R/√2, so a point 90° from the center lands at radius R. SphereToTopPoleSphere chains the forward
 * projection into angles around the disk center. Every method is static and returns its results
 * through ref parameters.
 */
using System;

namespace Ralvidor.Essentials
{
    public static class CoordinateTransformation
    {

        /// <summary>
        /// LC is √2. Dividing by R/LC normalizes plane coordinates so the projected radius equals
        /// 2·sin(c/2) for an angular distance c from the center; c = 90° therefore gives exactly
        /// LC.
        /// </summary>
        static public double LC = Math.Sqrt(2.0d);
        static public double pi_2 = (Math.PI / 2.0);
        private static readonly double TORAD = Math.PI / 180.0;
        private static readonly double TODEG = 180.0 / Math.PI;

        public static void SphereToLambertProjection(double R, double phi, double theta, ref double x, ref double y)
        {
            // phi = 90, theta = 90 is the projection center: both offsets become zero there, and
            // that point maps to (0, 0).
            double a = (phi - 90) * TORAD;
            double b = (theta - 90) * TORAD;

            double cb = Math.Cos(b);

            // e1 is the square of the Lambert scale factor. Worked: phi = 180, theta = 90 gives a
            // = 90°, b = 0, e1 = 2 and k = R, so x = R, y = 0.
            double e1 = 2.0 / (1.0 + cb * Math.Cos(a));

            double k = R / LC * Math.Sqrt(e1);

            x = k * cb * Math.Sin(a);
            y = k * Math.Sin(b);

        }

        public static void LambertProjectionToSphere(double R, double x, double y, ref double theta, ref double phi)
        {
            // Inverse of SphereToLambertProjection. Z is the normalized radius and is capped at
            // LC, so any point beyond radius R is read as lying on the rim, 90° from the center.
            double koef = R / LC;
            double X = x / koef;
            double Y = y / koef;

            double Z = Math.Sqrt(X * X + Y * Y);
            if (Z > LC) Z = LC;

            // l recovers the angular distance from the center; Z = LC gives l = 90°.
            double l = 2.0 * Math.Asin(Z / 2.0);
            double sin_l = Math.Sin(l);

            if (Z != 0)
            {
                // arg is kept inside [-1, 1] before Asin. theta covers 0..180, and the exact ends
                // are used when rounding pushes arg past them.
                double arg = Y * sin_l / Z;

                if (arg <= -1.0) theta = 0.0d;
                else
                if (arg >= 1.0) theta = 180.0d;
                else theta = (Math.Asin(arg) * TODEG + 90.0);
            }
            else
            {
                theta = 90;
            }

            bool cond4 = false;
            if (theta > 0 && theta < 180.0d)
            {
                // Atan rather than Atan2 limits phi to the open range 0..180. When the denominator
                // is within 1e-6 of zero, phi is taken from the sign of X instead. Worked: x = R,
                // y = 0 gives Z = LC, l = 90°, arg = 0 and cb ≈ 0, so theta = 90 and phi = 180,
                // which inverts the forward example.
                double cb = Z * Math.Cos(l);
                if (Math.Abs(cb) < 0.000001) cb = 0;
                if (cb != 0) phi = (Math.Atan(X * sin_l / cb) * TODEG) + 90.0;
                else cond4 = true;
            }
            else cond4 = true;

            if (cond4)
            {
                if (X < 0)
                    phi = 0;
                else if (X > 0)
                    phi = 180;
                else
                    phi = 90;

            }
        }

        /// <summary>
        /// Oblique form. phi_Shift acts as the latitude of the projection center against the
        /// theta-derived angle b, and theta_Shift is subtracted from the phi-derived angle a. With
        /// both shifts at zero, the formulas reduce to SphereToLambertProjection.
        /// </summary>
        public static void SphereToLambertProjectionFull(double R, double phi, double theta, double theta_Shift, double phi_Shift, ref double x, ref double y)
        {
            double a_ = Math.PI * (phi - 90) / 180.0;
            double b_ = Math.PI * (theta - 90) / 180.0;

            double c_ = phi_Shift * Math.PI / 180.0;
            double d_ = theta_Shift * Math.PI / 180.0;

            double cb = 2.0 / (1.0 + Math.Sin(c_) * Math.Sin(b_) + Math.Cos(c_) * Math.Cos(b_) * Math.Cos(a_ - d_));

            double k = R / LC * Math.Sqrt(cb);

            x = k * Math.Cos(b_) * Math.Sin(a_ - d_);
            y = k * (Math.Cos(c_) * Math.Sin(b_) - Math.Sin(c_) * Math.Cos(b_) * Math.Cos(a_ - d_));
        }

        // Переход для смещенного полюса
        public static void LambertProjectionToSphereFull(double R, double x, double y, double theta_Shift, double phi_Shift, ref double t_, ref double p_)
        {
            // Inverse of SphereToLambertProjectionFull. A normalized radius more than 0.01 beyond
            // LC sets both outputs to -1 instead of computing angles.
            double koef = R / LC;

            double X = x / koef;
            double Y = y / koef;

            double c_ = phi_Shift * Math.PI / 180.0;
            double d_ = theta_Shift * Math.PI / 180.0;

            double r = Math.Sqrt(X * X + Y * Y);

            if (r > (LC + 0.01))
            {
                t_ = -1.0;
                p_ = -1.0;
            }
            else
            {
                // C is the angular distance from the center. At r = 0, t_ is taken as 0 before the
                // +90 offset, so theta comes out as 90 whatever the shift.
                double C = 2.0 * Math.Asin(r / 2.0);

                if (r > 0)
                {
                    double KK = Math.Cos(C) * Math.Sin(c_) + Y * Math.Sin(C) * Math.Cos(c_) / r;
                    t_ = Math.Asin(KK);
                }
                else t_ = 0;

                t_ = t_ * 180d / Math.PI + 90.0;

                bool cond3 = false;
                // At the exact poles 0 and 180, or when the denominator is within 1e-7 of zero,
                // longitude is undefined. phi is then picked from the sign of x: 0, 180, or 90 on
                // the axis.
                if (t_ == 0 || t_ == 180.0d)
                {
                    cond3 = true;
                }
                else
                {
                    double cb = r * Math.Cos(c_) * Math.Cos(C) - Y * Math.Sin(c_) * Math.Sin(C);
                    if (Math.Abs(cb) < 0.0000001) cb = 0;
                    if (cb != 0)
                    {
                        // theta_Shift (d_) is added back in radians before conversion, which
                        // reverses the subtraction made by the forward function.
                        p_ = Math.Atan(X * Math.Sin(C) / cb) + d_;
                        p_ = p_ * 180d / Math.PI + 90.0;
                    }
                    else cond3 = true;
                }

                if (cond3)
                {
                    if (x < 0)
                        p_ = 0;
                    else if (x > 0)
                        p_ = 180;
                    else
                        p_ = 90;
                }
            }
        }

        // сферические координаты phi, theta, R => в декартовы координаты X, Y, Z
        public static void SphereToDecart(double phi, double theta, double r, ref int x, ref int y, ref int z)
        {
            // Angles are in degrees. The x axis is the polar axis that theta is measured from, and
            // phi turns in the y–z plane. The int overload truncates each component toward zero
            // through its casts.
            phi = (Math.PI * phi) / 180.0f;
            theta = (Math.PI * theta) / 180.0f;

            z = (int)(r * Math.Sin(theta) * Math.Sin(phi));
            y = (int)(r * Math.Sin(theta) * Math.Cos(phi));
            x = (int)(r * Math.Cos(theta));
        }
        public static void SphereToDecart(double phi, double theta, double r, ref double x, ref double y, ref double z)
        {
            phi = (Math.PI * phi) / 180.0f;
            theta = (Math.PI * theta) / 180.0f;

            z = (r * Math.Sin(theta) * Math.Sin(phi));
            y = (r * Math.Sin(theta) * Math.Cos(phi));
            x = (r * Math.Cos(theta));
        }

        /// <summary>
        /// Treats (x, y) as lying in the plane z = 0, so theta is 90 for every point off the origin
        /// and 0 at the origin. phi comes from Atan2 and lies in -180..180.
        /// </summary>
        public static void DecartToSphere(double x, double y, ref double p_phi, ref double p_theta, double r)
        {
            double X = x, Y = y;
            double Z = 0;//(X, Y) in Z= 0

            double len = Math.Sqrt(X * X + Y * Y + Z * Z);
            double R = Math.Sqrt(X * X + Y * Y);
            double theta = Math.Atan2(R, Z);
            double phi = Math.Atan2(Y, X);

            p_theta = theta * 180.0d / Math.PI;
            p_phi = phi * 180.0d / Math.PI;
        }

        /// <summary>
        /// Projects a point and re-expresses its plane position as angles around the disk center.
        /// p_phi is the clockwise angle from +x folded into [0, 360). p_theta scales the projected
        /// radius linearly, so radius r gives 90.
        /// </summary>
        public static void SphereToTopPoleSphere(double phi_deg, double theta_deg, ref double p_phi, ref double p_theta, double r)
        {
            double _x = 0, _y = 0;

            SphereToLambertProjection(r, phi_deg, theta_deg, ref _x, ref _y);

            double rr = Math.Sqrt(_x * _x + _y * _y);
            if (rr > r) rr = r;

            // Negation makes the angle clockwise. y >= 0 adds 360, and the exact 360 produced by y
            // = 0, x > 0 is folded to 0. Worked: phi = 180, theta = 90 projects to (r, 0), giving
            // p_phi 0 and p_theta 90.
            p_phi = -1.0d * (Math.Atan2(_y, _x) * 180.0f / Math.PI);

            if (_y >=

            0) p_phi = 360.0d + p_phi;

            if (p_phi == 360) p_phi = 0;

            // rr was capped at r, so p_theta never exceeds 90. It is linear in projected radius,
            // not in angle.
            p_theta = 90 * (rr / r);

        }

    }
}
