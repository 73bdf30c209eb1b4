/*
 * Holds impedance elements and turns raw readings into stored results, overriding them when the
 * ground reading looks broken or an input looks shorted. SetValue records the raw value, applies
 * the ground-based overrides, stores the result (through Pacify for median elements) and then
 * calls UpdateOutData. The latest referent and N1 results are kept in HardwareReferentValue and
 * GNDValue and read by later calls, so the order in which elements are updated changes the
 * outcome.
 */
namespace Ralvidor.Essentials
{
    using System;
    using System.Collections.Generic;

    public class ImpedanceElementArray : InfoChannelElementArray<ImpedanceElement>
    {
        private List<Electrode> ElectrodeList = null;

        public ImpedanceRestrictionCode ImpedanceRestrictions = ImpedanceRestrictionCode.None;
        public int ActiveImpedanceThresholdValue = -1;

        /// <summary>
        /// Array class for impedance channel data
        /// </summary>
        /// <param name="ElectrodeList">Electrode list reference. See GetElectrodeInstanceFor[Logical|Physical|Arrange]UID functions.</param>
        /// <param name="outdata">data array</param>
        /// <param name="OutDataLength">length of outdata valid data</param>
        public ImpedanceElementArray(List<Electrode> ElectrodeList, uint[] outdata = null, int OutDataLength = 0)
            : base(outdata, OutDataLength)
        {
            this.ElectrodeList = ElectrodeList;
        }

        public double HardwareReferentValue { get; private set; }

        public double GNDValue { get; private set; }

        /// <summary>
        /// HardwareReferentValue and GNDValue keep their values; only the restrictions, the
        /// threshold and each element's Over_Critical flag are cleared.
        /// </summary>
        public void Reset()
        {
            ImpedanceRestrictions = ImpedanceRestrictionCode.None;
            ActiveImpedanceThresholdValue = -1;
            foreach (ImpedanceElement el in this)
            {
                el.Over_Critical = null;
            }
        }

        /// <summary>
        /// True only when v1 is at least 2 above v2: (7, 5) passes, while (6.9, 5) and (5, 5) do
        /// not.
        /// </summary>
        private bool CanSubstruct(double v1, double v2)
        {
            if (v1 == v2)
                return false;
            else if (v1 < v2 + 2)
                return false;
            else
                return true;
        }

        public void SetValue(float Value, int ArrangeIndex, bool Active, bool GNDIncludesRef)
        {
            int index = GetElementIndex(ArrangeIndex);
            // Indices outside aindex are skipped silently.
            if (index >= 0 && index < aindex.Length)
            {
                ImpedanceElement el = elementList[index];
                el.Active = Active;
                SetValue(Value, el, GNDIncludesRef);
            }
        }

        public void SetAllValues(float Value, bool Active)
        {
            foreach (ImpedanceElement el in elementList)
            {
                el.Active = Active;
                // GNDIncludesRef is always false here, so N1 never has the referent subtracted on
                // this path.
                SetValue(Value, el, false);
            }
        }

        public void SetValue(float Value, ImpedanceElement el, bool GNDIncludesRef)
        {
            if (el == null) return;
            // Holds the unadjusted reading, taken before clamping and overrides.
            el.PreliminaryValue = Value;

            // Negative readings count as 0. The overrides below read GNDValue from the latest N1
            // update: above 200, every element except N1 is set to 255.
            if (Value < 0) Value = 0;

            // compensate for connection troubles
            if (GNDValue > 200)
            {
                // clear all except N/REF
                if (el.LogicalUID != UID.N1)
                    Value = 255;
            }
            else
            {
                // With a usable ground, a non-referent electrode reading below 1 becomes 254, and
                // one reading exactly 1 becomes 255 when GNDValue exceeds 10.
                if (el.LogicalUID != UID.N1)
                {
                    // clear all electrodes if GND impedance looks shorted
                    if (Value < 1)
                    {
                        // clear all except reference
                        if (!el.HardwareReferent)
                            Value = 254;
                    }
                    else if (Value == 1)
                    {
                        if (GNDValue > 10)
                        {
                            // clear all except reference
                            if (!el.HardwareReferent)
                                Value = 255;
                        }
                    }
                }
            }

            // Median elements pass the value through Pacify before storing it. Otherwise the same
            // referent and N1 branching stores the value directly.
            var median = el as ImpedanceElementMedian;
            if (median != null)
            {
                if (median.HardwareReferent)
                {
                    median.ResultValue = median.Pacify(Value);
                    HardwareReferentValue = median.ResultValue;
                }
                else
                {
                    if (median.LogicalUID == UID.N1)
                    {
                        var N = median.Pacify(Value);
                        median.ResultValue = N;
                        // With a referent of 5 and N1 at 20, 20 >= 7 so GND becomes 15; an N1 of 6
                        // stays 6.
                        if (GNDIncludesRef)
                        {
                            if (CanSubstruct(N, HardwareReferentValue))
                                median.ResultValue = N - HardwareReferentValue;
                        }
                        GNDValue = median.ResultValue;
                    }
                    else
                        median.ResultValue = median.Pacify(Value);
                }
            }
            else
            {
                if (el.HardwareReferent)
                {
                    el.ResultValue = Value;
                    HardwareReferentValue = el.ResultValue;
                }
                else
                {
                    if (el.LogicalUID == UID.N1)
                    {
                        el.ResultValue = Value;

                        if (GNDIncludesRef)
                        {
                            if (CanSubstruct(Value, HardwareReferentValue))
                                el.ResultValue = Value - HardwareReferentValue;
                        }
                        GNDValue = el.ResultValue;
                    }
                    else
                        el.ResultValue = Value;
                }
            }
            // Runs on every path after ResultValue has been set.
            UpdateOutData(el);
        }
    }
}
