/*
 * Holds a point in spherical form (Phi, Theta, R); only these fields are written to XML. It also
 * carries cached Cartesian X/Y/Z filled by SphereToDecart, plus runtime-only impedance, index and
 * identifier.
 */
using System;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    [Serializable]
    public class Coordinate : ICloneable
    {
        [XmlAttribute(AttributeName = "Phi")] public double Phi;
        [XmlAttribute(AttributeName = "Theta")] public double Theta;
        [XmlAttribute(AttributeName = "R")] public double R;
        public const double TightElectrodePhiFactor = 2.0;
        public const double TightElectrodeThetaFactor = 2.0;
        [XmlIgnore] public float X;
        [XmlIgnore] public float Y;
        [XmlIgnore] public float Z;
        [XmlIgnore] public double Impedance;
        [XmlIgnore] public int Index;
        [XmlIgnore] public UID uid;

        public Coordinate()
        {
        }

        public Coordinate(double Phi, double Theta)
        {
            this.Phi = Phi;
            this.Theta = Theta;
        }

        /// <summary>
        /// Converts in double precision and narrows the result to float. X, Y and Z stay stale
        /// until this runs again after Phi, Theta or R change.
        /// </summary>
        public void SphereToDecart()
        {
            double dx = 0, dy = 0, dz = 0;
            CoordinateTransformation.SphereToDecart(Phi, Theta, R, ref dx, ref dy, ref dz);
            this.X = (float)dx;
            this.Y = (float)dy;
            this.Z = (float)dz;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of every field.
        /// </summary>
        public object Clone()
        {
            Coordinate Coordinate = (Coordinate)MemberwiseClone();
            return Coordinate;
        }

        public override string ToString()
        {
            return Phi.ToString() + ":" + Theta.ToString() + "    " + Index.ToString() + " " + uid.ToString() +  "    " + X.ToString() + ":" + Y.ToString();
        }
    }

}
