/*
 * Defines two small mutable records. StyleState holds a text, X and Y format strings read from
 * StringTable, a last value and a scale. ChangeRecord holds a point, low and high values, an
 * index, a rectangle, a selection flag and an optional array of values. Both have Copy methods
 * that return new instances, and ChangeRecord bases its equality on Rectangle and Selected only.
 */
using Arction.RenderingDefinitions;
using System;

namespace Arction.Wpf.ChartingMVVM
{
    class StyleState
    {
        public double Scale;

        /// <summary>
        /// Reset sets only LastValue, to double.MinValue, and Scale, to 1. Text and both formats
        /// stay unchanged.
        /// </summary>
        public void Reset()
        {
            LastValue = double.MinValue;
            Scale = 1d;
        }

        public string Text = "";

        public string XFormat = StringTable.Get(7801);

        public string YFormat = StringTable.Get(7749);

        public double LastValue = double.MinValue;

        public StyleState()
        {
            Reset();
        }

        /// <summary>
        /// The object initializer runs after the constructor's Reset, so all five copied fields
        /// overwrite the reset values.
        /// </summary>
        internal StyleState Copy()
        {
            return new StyleState() { Text = Text, LastValue = LastValue, XFormat = XFormat, YFormat = YFormat, Scale = Scale };
        }
    }

    class ChangeRecord
    {
        public double X;

        public double Y;

        public double Low;

        public double High;

        public int Index;

        [NonSerialized]
        public RectangleRD Rectangle;

        public bool Selected;

        public double[] Values;

        public ChangeRecord()
        {
            // Index starts at -1 rather than 0 until it is assigned, and Copy carries it over.
            Index = -1;
        }

        public override string ToString()
        {
            return X.ToString() + StringTable.Get(7756) + Y.ToString();
        }

        /// <summary>
        /// Only Rectangle and Selected are compared, so records with different X, Y, Low, High,
        /// Index or Values still compare equal when those two fields match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if ((object)this == obj)
                return true;
            ChangeRecord other = obj as ChangeRecord;
            return other != null && other.Rectangle == Rectangle && other.Selected == Selected;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The cast to object checks for null without calling this operator again; null equals only
        /// null.
        /// </summary>
        public static bool operator ==(ChangeRecord a, ChangeRecord b)
        {
            if ((object)a == null)
                return (object)b == null;
            return a.Equals(b);
        }

        public static bool operator !=(ChangeRecord a, ChangeRecord b)
        {
            return !(a == b);
        }

        internal ChangeRecord Copy()
        {
            ChangeRecord copy = new ChangeRecord();
            copy.Rectangle = Rectangle;
            copy.Selected = Selected;
            copy.High = High;
            copy.Low = Low;
            // A null Values array stays null in the copy. Otherwise the elements go into a new
            // array, so changing the copy's array does not affect this record.
            if (Values != null)
            {
                copy.Values = new double[Values.Length];
                Array.Copy(Values, copy.Values, Values.Length);
            }
            copy.Y = Y;
            copy.X = X;
            copy.Index = Index;
            return copy;
        }
    }
}
