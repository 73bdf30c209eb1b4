/*
 * Builds three lists of SoftFilter choices (low-pass, high-pass and notch) from the certified
 * slots of FilterCoefficientManager, then maps a requested filter to an index in those lists.
 * Populate has to run before the GetValidated methods, because they search only the lists it left
 * and fall back to a fixed index when nothing matches. The populatedFor fields record the last
 * build's arguments and are compared at the start of a non-forced call.
 */
using System;

using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ralvidor.Essentials.Filtering {
  public class FilterContainer : ICloneable {
    /// <summary>
    /// XmlSerializer skips these lists, so a deserialized instance has empty lists until Populate
    /// runs.
    /// </summary>
    [XmlIgnore]
    public List<SoftFilter> LowPassList = new List<SoftFilter>();
    [XmlIgnore]
    public List<SoftFilter> HighPassList = new List<SoftFilter>();
    [XmlIgnore]
    public List<SoftFilter> NotchList = new List<SoftFilter>();

    #region Копируем начинку из Nonin (дублирование ради будущего)

    /// <summary>
    /// A value of -1 means no build is recorded. Populate resets these before clearing the lists
    /// and stores FSI and LowPassMax again only at the end, so a throw partway leaves no record
    /// matching half-built lists.
    /// </summary>
    int populatedForFSI = -1;
    double populatedForLowPassMax = -1;
    FilterListOptions populatedForOptions = FilterListOptions.None;

    /// <summary>
    /// Get the list values for the supplied parameters
    /// </summary>
    /// <remarks>
    /// <para>
    /// low path list - all values up to the first where the value is
    /// greater or equal to the LowPassMax if specified else all high-pass values
    /// </para>
    /// </remarks>

    public void Populate(Int32 FSI, Double LowPassMax, Boolean Forced, FilterListOptions Options) {
      if (Options == FilterListOptions.None) Options = FilterListOptions.Default;
      if (!Forced) {
        if ((this.populatedForFSI == FSI) && (this.populatedForLowPassMax == LowPassMax) && (this.populatedForOptions == Options)) return;
      }
      this.populatedForFSI = -1;
      this.populatedForLowPassMax = -1.0;

      LowPassList.Clear();
      if ((Options & FilterListOptions.LowPassMask) > 0) {
        // From here on a maximum of 100 is handled as 150, and 150 is the value that
        // populatedForLowPassMax records.
        if (LowPassMax == 100.0f) LowPassMax = 150.0f;        //The error in filter specs
        // Entries below or equal to the maximum are always added; of those above it, only the
        // first in slot order gets in, and only if no equal entry came earlier. With slot values
        // 30, 70, 150 and 300, a maximum of either 70 or 50 gives [30, 70].
        bool FoundBackup = false;
        for (int Cnt = 0; Cnt < 10; Cnt++) {
          double Temp = FilterCoefficientManager.GetCertifiedLowPass(Cnt, 0);
          // A slot is skipped when either lookup returns -1: the FSI 0 call supplies the
          // frequency, and the call with the requested FSI must succeed too.
          if (Temp == -1) continue;
          if (FilterCoefficientManager.GetCertifiedLowPass(Cnt, FSI) == -1) continue;
          if (Temp > 0.0f) {
            bool Add = false;

            if (LowPassMax == 0.0f) Add = true;
            if (Temp < LowPassMax) Add = true;
            else if (Temp == LowPassMax) {
              Add = true;
              FoundBackup = true;
            }
            else if (Temp > LowPassMax && !FoundBackup) {
              Add = true;
              FoundBackup = true;
            }

            if (Add) {
              SoftFilter LowPass = new SoftFilter(Temp);
              LowPass.AlternateValue = 0;
              LowPassList.Add(LowPass);
            }
          }
        }
      }

      HighPassList.Clear();
      if ((Options & FilterListOptions.HighPassMask) > 0) {
        for (int Cnt = 0; Cnt < 9; Cnt++) {
          double Temp = FilterCoefficientManager.GetCertifiedHighPass(Cnt, 0);
          if (Temp == -1) continue;
          if (FilterCoefficientManager.GetCertifiedHighPass(Cnt, FSI) == -1) continue;
          if (Temp > 0.0f) {
            // SecToHz turns the slot value into the frequency used for matching, and the raw value
            // is kept in AlternateValue.
            double FreqValue = FilterCoefficientManager.SecToHz(Temp);
            SoftFilter HighPass = new SoftFilter(FreqValue);
            HighPass.AlternateValue = Temp;
            HighPassList.Add(HighPass);
          }
        }
      }

      NotchList.Clear();
      if ((Options & FilterListOptions.NotchHzMask) == 0) Options |= FilterListOptions.Notch50HzEnabled;
      if ((Options & FilterListOptions.NotchMask) > 0) {
        for (int Cnt = 0; Cnt < 10; Cnt++) {
          SoftFilter Temp = FilterCoefficientManager.GetCertifiedNotch(Cnt);
          if (Temp.Freq == -1) continue;
          // A notch slot is dropped when its Flags high byte is non-zero without
          // NotchMultipleEnabled, when bit 0 is set without NotchWideEnabled, or when its Freq is
          // 50 or 60 with that enable bit clear.
          if ((Options & FilterListOptions.NotchMultipleEnabled) == 0 && ((int)Temp.Flags & 0xFF00) > 0) continue;
          if ((Options & FilterListOptions.NotchWideEnabled) == 0 && ((int)Temp.Flags & 0x0001) > 0) continue;
          if ((Options & FilterListOptions.Notch50HzEnabled) == 0 && Temp.Freq == 50) continue;
          if ((Options & FilterListOptions.Notch60HzEnabled) == 0 && Temp.Freq == 60) continue;

          NotchList.Add(Temp);
        }
      }

      populatedForFSI = FSI;
      populatedForLowPassMax = LowPassMax;
    }
    #endregion Копируем начинку из Nonin

    #region повторение из PresetBase.cs Nonin

    /// <summary>
    /// The value of the low pass filter that will be used is given by 
    /// the value in this.LowPassList. If the current value of
    /// this.LowpassrPass is too high (routers, naughty signals), force it
    /// down to the value in this list
    /// </summary>
    public int GetValidatedLowPassFilterIndex(double FreqValue) {
      // Takes the first exact Freq match. Any unmatched value, higher or lower, maps to the last
      // index, and an empty list gives -1; for example, [30, 70] with 100 gives 1.
      int Result = -1;
      for (int Cnt = 0; Cnt < LowPassList.Count; Cnt++) {
        if (LowPassList[Cnt].Freq == FreqValue) {
          Result = Cnt;
          break;
        }
      }
      if (Result == -1 || Result > LowPassList.Count - 1) Result = LowPassList.Count - 1;
      return Result;
    }

    public int GetValidatedLowPassFilterIndex(SoftFilter filter) {
      return this.GetValidatedLowPassFilterIndex(filter.Freq);
    }

    public int GetValidatedHighPassFilterIndex(double FreqValue) {
      int Result = -1;
      for (int Cnt = 0; Cnt < HighPassList.Count; Cnt++) {
        if (HighPassList[Cnt].Freq == FreqValue) {
          Result = Cnt;
          break;
        }
      }

      if (Result == -1 || Result > HighPassList.Count - 1) Result = HighPassList.Count - 1;
      return Result;
    }

    public int GetValidatedHighPassFilterIndex(SoftFilter filter) {
      return this.GetValidatedHighPassFilterIndex(filter.Freq);
    }

    public int GetValidatedNotchFilterIndex(SoftFilter? Value) {

      if (Value == null) return NotchList.Count - 1;
      int index = -1;
      for (int i = 0; i < NotchList.Count; i++) {
        if (NotchList[i] == (SoftFilter)Value) {
          index = i;
          break;
        }
      }
      // Unlike the null case, which gives the last index, an unmatched value gives 0, even when
      // NotchList is empty.
      if (index < 0 || index > NotchList.Count - 1) index = 0;
      return index;
    }
    #endregion Копированее


    #region Реализация IClonable  

    public object Clone() {
      // MemberwiseClone carries the populatedFor fields over. Each non-null list is then replaced
      // by a new list holding the same items, so adding or removing items in one object leaves the
      // other's lists alone.
      FilterContainer Result = this.MemberwiseClone() as FilterContainer;
      if (this.LowPassList != null) { Result.LowPassList = new List<SoftFilter>(); foreach (var item in LowPassList) Result.LowPassList.Add(item); }
      else Result.LowPassList = null;
      if (this.HighPassList != null) { Result.HighPassList = new List<SoftFilter>(); foreach (var item in HighPassList) Result.HighPassList.Add(item); }
      else Result.HighPassList = null;
      if (this.NotchList != null) { Result.NotchList = new List<SoftFilter>(); foreach (var item in NotchList) Result.NotchList.Add(item); }
      else Result.NotchList = null;
      return Result;
    }
    #endregion Реализация IClonable  

  }
}
