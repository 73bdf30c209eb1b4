/*
 * Describes an acquisition device's emitters and filters the data they deliver.
 * EmitterDescriptionFactory holds the device settings, the extra-channel flags and the ordered
 * list of EmitterDescription items, and pushes shared FIR coefficients into each emitter's display
 * measurement set. FilterCoefficientManager snaps requested cutoff and notch settings onto fixed
 * certified tables, with one row per FSI value. FilterManager builds IFilter objects from those
 * values, keeps one FilterGroup per filter index, and runs samples through them in place.
 * EmitterMeasureValueSet gathers running count, sum, square sum, min/max and an optional FIR
 * output range for a stream of values.
 */
using jitir;
using Ralvidor.Essentials.Acquisition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
	/// <summary>
	/// Keeps the device-level acquisition settings together with an ordered list of emitter
	/// descriptions; lookups by UID scan the list linearly and return the first match unless stated
	/// otherwise.
	/// </summary>
	[Serializable]
	public class EmitterDescriptionFactory : System.Collections.IEnumerable
	{
        public int DeviceIndex = 0;
        /// <summary>
        /// Starts as Unassigned until a caller sets a reference mode through RefMode.
        /// </summary>
        ReferentOperationMode _refMode = ReferentOperationMode.Unassigned;
		public ReferentOperationMode RefMode
		{
			get { return _refMode; }
			set { _refMode = value; }
		}

        /// <summary>
        /// Holds only what SetElectrodeList stores; it stays null until a non-null list is passed
        /// in.
        /// </summary>
        [XmlIgnore]
        public List<Electrode> _ElectrodeList = null;

        [XmlIgnore]
        public byte GainCodeEEG = 0;
        [XmlIgnore]
        public byte GainCodeREF = 0;
        [XmlIgnore]
        public byte GainCodePoly = 0;
        [XmlIgnore]
        public byte ImpedanceProbingMode = 0;
        [XmlIgnore]
        public List<Electrode> ElectrodeList
        {
            get { return _ElectrodeList; }
        }

        /// <summary>
        /// Builds a new list from each element's Clone() result, so the factory never keeps the
        /// caller's list object; passing null clears the stored list to null.
        /// </summary>
        public void SetElectrodeList(List<Electrode> _electrodeList)
        {
            if(_electrodeList != null)
            {
                _ElectrodeList = new List<Electrode>(); ;
                foreach(Electrode electrode in _electrodeList)
                {
                    _ElectrodeList.Add(electrode.Clone() as Electrode);
                }
            }
            else _ElectrodeList = null;
        }

        /// <summary>
        /// Defaults to 723 until a caller assigns SamplingFrequency; ToString prints this value as
        /// SF.
        /// </summary>
        double _practicalSamplingFrequency = 723.0;
        public double SamplingFrequency
        {
            set
            {
                _practicalSamplingFrequency = value;
            }
            get { return _practicalSamplingFrequency; }
        }

        double _carrierSamplingFrequency = 934.0;
        public double CarrierSamplingFrequency
        {
            set
            {
                _carrierSamplingFrequency = value;
            }
            get { return _carrierSamplingFrequency; }
        }

   /// <summary>
   /// Bit-flag set of optional channels, combined with | and &amp; in the methods below; the
   /// constructor sets its default value.
   /// </summary>
   [XmlIgnore]
   ExtraChannelConfig ExtraChannelConfig = ExtraChannelConfig.None;

        /// <summary>
        /// Turns on or off only the bits in config and leaves every other flag as it was, so
        /// several flags can be passed at once.
        /// </summary>
        public void SetExtraChannelConfigState(ExtraChannelConfig config, bool EnabledState)
        {
            if(EnabledState)
            {
                ExtraChannelConfig |= config;
            }
            else
            {
                ExtraChannelConfig &= ~config;
            }
        }

        public void ResetExtraChannelConfigState()
        {
            ExtraChannelConfig = ExtraChannelConfig.None;
        }

        /// <summary>
        /// Copies the whole flag set from another factory, replacing the current one rather than
        /// merging with it.
        /// </summary>
        public void SetExtraChannelConfigState(EmitterDescriptionFactory factory)
        {
            ExtraChannelConfig = factory.ExtraChannelConfig;
        }

        /// <summary>
        /// Returns true when any bit of flag is set, so a combined flag value passes if just one of
        /// its members is enabled.
        /// </summary>
        public bool IsExtraChannelConfigFlagSet(ExtraChannelConfig flag)
        {
            return (ExtraChannelConfig & flag) > 0;
        }

        /// <summary>
        /// Default enables the accelerometer, feedback and sync channels; pulse oximeter, PolyToEEG
        /// and the info-value flags start off.
        /// </summary>
        void SetDefaultExtraChannelConfigState()
        {
            ExtraChannelConfig = Ralvidor.Essentials.ExtraChannelConfig.AccelerometerChannelEnabled | 
                                 Ralvidor.Essentials.ExtraChannelConfig.FeedbackChannelEnabled |
                                 Ralvidor.Essentials.ExtraChannelConfig.SyncChannelsEnabled;
        }

        /// <summary>
        /// Produces one "name: True/False" line per known flag, for display or logging.
        /// </summary>
        public string ExtraChannelConfigToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Accell: " + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.AccelerometerChannelEnabled).ToString());
            sb.AppendLine("SyncChan: " + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.SyncChannelsEnabled).ToString());
            sb.AppendLine("Feedback: " + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.FeedbackChannelEnabled).ToString());
            sb.AppendLine("PulseOxy: " + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.PulseOximeterChannelsEnabled).ToString());
            sb.AppendLine("PolyToEEG: " + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.PolyToEEGModeEnabled).ToString());
            sb.AppendLine("*IV_IMP: \t" + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.InfoValue_ImpedancelDataEnabled).ToString());
            sb.AppendLine("*IV_DC: \t" + IsExtraChannelConfigFlagSet(Ralvidor.Essentials.ExtraChannelConfig.InfoValue_DCDataEnabled).ToString());
            return sb.ToString();
        }

   /// <summary>
   /// The order matters: the flags get their defaults first, then ClearAll empties the emitter list
   /// and drops any stored FIR coefficients.
   /// </summary>
   public EmitterDescriptionFactory()
   {
    SetDefaultExtraChannelConfigState();
    ClearAll();
   }

   /// <summary>
   /// Insertion order is kept; emitter indexes returned by the lookup methods are positions in this
   /// list.
   /// </summary>
   List<EmitterDescription> list = new List<EmitterDescription>();

   /// <summary>
   /// FIR coefficients and the sampling frequency they were made for, kept together so
   /// IsFirValidFor can tell whether they still apply.
   /// </summary>
   float[] firCoeff = null;
   int    FirFreq = 0;

   public void ClearEmitters()
   {
    list.Clear();
   }
        
   public void ClearAll()
   {
    ClearEmitters();
    ClearFir();
   }

      /// <summary>
      /// Clears each emitter's StatMsrValues where present; emitters with no stat set are skipped.
      /// </summary>
      public void ClearStats()
      {
       foreach (EmitterDescription emitter in list)
        {
           if (emitter.StatMsrValues != null) emitter.StatMsrValues.Clear();
        }
      }

       /// <summary>
       /// True only when coefficients are stored and were set for exactly this frequency; after
       /// ClearAll FirFreq is 0 and firCoeff null, so every frequency reports false.
       /// </summary>
       public bool IsFirValidFor(int Freq)
       {
         if (firCoeff == null) return false;
         return FirFreq == Freq;
       }

       void ClearFir()
       {
        firCoeff = null;
        FirFreq = 0;
       }

   /// <summary>
   /// Stores the coefficients and hands the same array to each current emitter's display set, which
   /// resizes its delay line to match; emitters added after this call do not receive them from
   /// here.
   /// </summary>
   public void SetFir(float[] firCoeff, int Freq)
   {
    this.firCoeff = firCoeff;
    FirFreq = Freq;
    foreach (EmitterDescription emitter in list)
    {
        if (emitter.DispMsrValues != null) emitter.DispMsrValues.SetFirCoefficients(this.firCoeff);
    }
   }


   /// <summary>
   /// Resets each emitter's display measurement set where one exists.
   /// </summary>
   public void InitDispStats(float[] firCoeff = null)
   {
    foreach (EmitterDescription emitter in list)
    {
        if (emitter.DispMsrValues != null)
                 emitter.DispMsrValues.Clear();
    }
   }

      public int EmitterCount
      {
       get { return list.Count() ; }
      }

      public void Add(EmitterDescription em)
      {
       list.Add(em);
      }

      /// <summary>
      /// An out-of-range index yields a new placeholder EmitterDescription with UID.NOP instead of
      /// null, so callers can read its fields without a null check.
      /// </summary>
      public EmitterDescription GetEmitterDescription(int Index)
      {
       if ((Index >= 0) && (Index < list.Count()))
       {
        return list[Index];
       }
       return new EmitterDescription(UID.NOP);
      }

      /// <summary>
      /// Returns the position of the first emitter with this UID, or -1; together with the backward
      /// search it locates both ends of a run of duplicate UIDs.
      /// </summary>
      public int GetEmitterDescriptionIndex(UID uid)
      {
       for (int i = 0; i < list.Count(); i++)
       {
        EmitterDescription em = list[i];
        if (em.UID == uid) return i;
       }
       return -1;
      }

      /// <summary>
      /// Scans from the end, so with duplicate UIDs this returns the last occurrence.
      /// </summary>
      public int GetEmitterDescriptionIndexBackward(UID uid)
      {
       for (int i = list.Count()-1; i >= 0; i--)
       {
        EmitterDescription em = list[i];
        if (em.UID == uid) return i;
       }
       return -1;
      }


      public bool IsUIDPresent(UID uid)
      {
       foreach (EmitterDescription em in list)
       {
        if (em.UID == uid) return true;
       }
       return false;
      }

      /// <summary>
      /// When the UID is absent the index stays -1, which the index overload turns into the UID.NOP
      /// placeholder.
      /// </summary>
      public EmitterDescription GetEmitterDescription(UID uid)
      {
       int index = -1;
       for (int i = 0; i < list.Count(); i++)
       {
        if (list[i].UID == uid) { index = i; break; }
       }
       return GetEmitterDescription(index);
      }

      /// <summary>
      /// Returns the HardwareIndex of the first emitter with this UID, or -1 when none matches.
      /// </summary>
      public int GetHardwareIndex(UID uid)
      {
       for (int i = 0; i < list.Count(); i++)
       {
        if (list[i].UID == uid) return list[i].HardwareIndex;
       }
       return -1;
      }

     #region IEnumerable Members

      /// <summary>
      /// Returning List's struct enumerator lets foreach over the factory run without boxing; the
      /// explicit interface method below serves non-generic callers.
      /// </summary>
      public List<EmitterDescription>.Enumerator GetEnumerator()
      {
       return list.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
       return list.GetEnumerator();
      }

      #endregion

      public string ShowList()
      {
       StringBuilder sb = new StringBuilder();
       foreach (EmitterDescription em in list)
       {
        sb.AppendLine(em.ToString());    
       }
        return sb.ToString();

      }

      /// <summary>
      /// Writes one line per emitter: its UID followed by the text of its StatMsrValues.
      /// </summary>
      public string ShowStats()
      {
       StringBuilder sb = new StringBuilder();
       foreach (EmitterDescription em in list)
       {
        sb.Append(em.UID.ToString() + " ");
        sb.AppendLine(em.StatMsrValues.ToString());
       }
        return sb.ToString();
      }

      /// <summary>
      /// Header line holds sampling frequency and reference mode, then one line per emitter.
      /// </summary>
      public override string ToString()
       {
        StringBuilder sb = new StringBuilder();
        sb.Append("SF= "); sb.Append(SamplingFrequency); sb.Append(" REF= "); sb.Append(RefMode); sb.AppendLine();
        foreach (EmitterDescription em in list)
        {
         sb.AppendLine(em.ToString());
        }
        return sb.ToString();
       }
    }

	/// <summary>
	/// Maps filter settings onto certified tables. Row 0 of each table holds the nominal values a
	/// user can pick; rows 1 to 14 hold what each nominal value becomes for that FSI, where 0 means
	/// the filter is dropped and -1 marks an unused slot.
	/// </summary>
	public class FilterCoefficientManager
	{
        /// <summary>
        /// Number of rows in each cutoff table; any FSI outside 0..14 is treated as row 0 by the
        /// getters.
        /// </summary>
        const int FSICount = 15;
        public const int LowPassCount = 10;
        public const int HighPassCount = 9;
        public const FilterFlags DefaultOrder = FilterFlags.Order_4;
        public const int NotchCount = 10;

  /// <summary>
  /// Low-pass cutoffs in Hz; only the first LowPassCount columns of each row are read.
  /// </summary>
  static double[,] CertifiedLowPass = 
  {
    /*0*/{0,           15,      	      30	,       -1,     70,         150,     175,          200,     500,        -1,         -1},
    /*1*/{0,           17, 	          57,	        0,      0,           -1,      -1,           -1,      -1,        -1,         -1},
    /*2*/{0,           17, 	          57,	        0,      0,           -1,      -1,           -1,      -1,        -1,         -1},
    /*3*/{0,          15.7, 	      38,       	 59,      0,           -1,      -1,           -1,      -1,        -1,         -1},    
    /*4*/{0,           17,    	      57,       	0,      0,           -1,      -1,           -1,      -1,        -1,         -1},   
    /*5*/{0,          15.7,	       35,         57,      0,           -1,      -1,           -1,      -1,        -1,         -1},    
    /*6*/{0,           17,      	    57,        	0,      0,           -1,      -1,           -1,      -1,        -1,         -1},
    /*7*/{0,          15.3, 	     33.3,        56,      0,           -1,      -1,           -1,      -1,        -1,         -1},
    /*8*/{0,          15.3   	,   33.3		     ,56	   ,0    ,          -1,      -1,           -1,      -1,        -1,         -1},
    /*9*/{0,            15      ,    30.5      , 52     ,74.5 ,      0,       -1,            -1,       -1,        -1,         -1},
    /*10*/{0,          15       ,   30.5        , 52   ,74.5 ,      0,      -1,           -1,      -1,        -1,         -1},
    /*11*/{0,          15       ,    30        , 50         ,70 ,      0,        -1,         -1,       -1,        -1,         -1},
    /*12*/{0,           15      ,   30           ,50       ,70 ,      150,      175,          -1,       0,         -1,         -1}, 
    /*13*/{0,           15      ,    30.5         , 50     ,70 ,      150,         -1,       200,       0,         -1,        -1},
    /*14*/{0,          15.1     ,    32.7            ,-1   ,70 ,      153,         -1,       200,       0,        -1,         -1}
  }; 


  /// <summary>
  /// High-pass values are time constants in seconds, not Hz; SecToHz and HzToSec convert between
  /// the two when a caller deals in Hz.
  /// </summary>
  static double[,] CertifiedHighPass =
  {
    /*0*/{0,        
   0.03     ,0.1     ,0.3     ,0.5     ,1       ,2      ,1000  ,        -1},

    /*1*/{0       ,0.03  , 0.1    ,0       ,       -1,      -1,       -1,         -1,         -1},
    /*2*/{0       ,0.03  ,0.1, 	0,              -1,      -1,       -1,         -1,         -1},
    /*3*/{0       ,0.03  ,0.1, 	0.4,      0,     -1,      -1,       -1,         -1},    
    /*4*/{0       ,0.03  ,0.1, 	0,        -1,     -1,      -1,       -1,         -1},   
    /*5*/{0       ,0.03  ,0.1,     0.4,      0,      -1,      -1,       -1,         -1},    
    /*6*/{0       ,0.03  ,0.1, 	0,        0,    -1,      -1,       -1,         -1},
    /*7*/{0       ,0.03  ,0.1	   ,0.32,  0.6,     0,      -1,       -1,         -1},
    /*8*/{0       ,0.03  ,0.1	   ,0.32,  0.6,     0,      -1,       -1,         -1},
    /*9*/{0       ,0.03  ,0.1	   ,0.3	   ,0.5     ,1       ,2       ,0,         -1},
    /*10*/{0      ,0.03  ,0.1      ,0.3    ,0.5     ,0,       -1,      -1,       -1},
    /*11*/{0      ,0.03  ,0.1      ,0.3    ,0.5     ,1       ,2       ,0,         -1},
    /*12*/{0      ,0.03  ,0.1      ,0.3    ,0.5     ,1       ,2       ,0,         -1},
    /*13*/{0      ,0.03  ,0.1      ,0.3    ,0.5     ,1       ,2       ,0,         -1},
    /*14*/{0      ,0.03  ,0.1      ,0.3    ,0.5     ,1       ,2       ,0,         -1}
  }; 

  /// <summary>
  /// Notch entries as frequency, width and order flags; entry 0 with zero frequency acts as the
  /// fallback, and the SecondaryComponent entries also notch the second harmonic.
  /// </summary>
  static SoftFilter[]  CertifiedNotch =
  {
    new SoftFilter (0,0,      FilterFlags.Order_Default),
    new SoftFilter(50 ,5 , FilterFlags.Order_4),
    new SoftFilter(50, 10, FilterFlags.Order_4),
    new SoftFilter(60 ,5,  FilterFlags.Order_4),   
    new SoftFilter(60 ,10, FilterFlags.Order_4), 

    new SoftFilter(50 ,5 , FilterFlags.Order_4 | FilterFlags.SecondaryComponent),
    new SoftFilter(50, 10, FilterFlags.Order_4 | FilterFlags.SecondaryComponent),
    new SoftFilter(60 ,5,  FilterFlags.Order_4 | FilterFlags.SecondaryComponent),   
    new SoftFilter(60 ,10, FilterFlags.Order_4 | FilterFlags.SecondaryComponent), 
    new SoftFilter(50 ,0 , FilterFlags.Order_1),
  };

  public enum FilterType
  {
   HighPass = 0,
   LowPass = 1,
   Notch = 2,
  }; 

  /// <summary>
  /// An invalid FSI falls back to row 0 (the nominal values) and an invalid index returns 0.
  /// </summary>
  public static double GetCertifiedLowPass(int Index, int FSI = 0)
  {
   if ((FSI < 0) || (FSI >= FSICount)) FSI = 0;
   if ((Index >= 0)&&(Index < LowPassCount)) return CertifiedLowPass[FSI,Index];
   return 0;
  }

  public static double GetCertifiedHighPass(int Index, int FSI = 0)
  {
   if ((FSI < 0) || (FSI >= FSICount)) FSI = 0;
   if ((Index >= 0)&&(Index < HighPassCount)) return CertifiedHighPass[FSI, Index];
   return 0;
  }

  /// <summary>
  /// Out-of-range indexes return entry 0.
  /// </summary>
  public static SoftFilter GetCertifiedNotch(int Index)
  {
   if ((Index >= 0) && (Index < 10)) return CertifiedNotch[Index];
    return CertifiedNotch[0];
  }

  /// <summary>
  /// Matches the filter frequency against row 0 with a 0.0001 tolerance; no match returns 0, the
  /// same as a match on the zero entry.
  /// </summary>
  public static byte GetLowPassIndex(SoftFilter flt)
  {
   for (int i = 0; i < LowPassCount; i++)
   {
       double freq = CertifiedLowPass[0, i];
       if (Math.Abs(freq - flt.Freq) < 0.0001 ) return (byte)i;
   }
   return 0;
  }

  /// <summary>
  /// Converts each nominal time constant to Hz before comparing, since SoftFilter frequencies are
  /// in Hz.
  /// </summary>
  public static byte GetHighPassIndex(SoftFilter flt)
  {
   for (int i = 0; i < HighPassCount; i++)
   {
       double freq = CertifiedHighPass[0, i];
       double hz = SecToHz(freq);
       if (Math.Abs(hz - flt.Freq) < 0.0001 ) return (byte)i;
   }
   return 0;
  }

  /// <summary>
  /// Compares whole SoftFilter values with ==, so frequency, width and flags all take part; no
  /// match returns 0.
  /// </summary>
  public static byte GetNotchIndex(SoftFilter flt)
  {
   for (int i= 0; i < NotchCount; i++)
   {
    SoftFilter item = CertifiedNotch[i];
    if (item == flt) return (byte)i;
   }
    return 0;
  }

  /// <summary>
  /// Returns the certified cutoff for a nominal one. Example: Value 30, FSI 3 matches column 2 of
  /// row 0, and row 3 column 2 gives 38. With FSI 1 and Value 70, column 4 holds 0, so the result
  /// is 0 (filter off). A value not found in row 0, such as 25, comes back unchanged.
  /// </summary>
  public static  double SubstituteLowPass(double Value, double ValueMax, int FSI)
  {
   // A non-zero ValueMax is a ceiling: a low-pass at or above it returns 0.
   if (ValueMax != 0) 
       if (Value >= ValueMax) return 0;  // frustrate

   if ((FSI >= 0) && (FSI < FSICount))
    {
        for (int i = 0; i < LowPassCount; i++)
        {
            double certifiedValue = CertifiedLowPass[0,i];
            if (Math.Abs(certifiedValue - Value) < 0.0001 ) // better than '==' 
            {
                double certValue = CertifiedLowPass[FSI,i];
                if (certValue > 0) return certValue;
                return 0;  // frustrate
            }
        }
    }
    return Value;
  }

  /// <summary>
  /// Works in Hz outside and seconds inside. Example: Value 0.53 Hz becomes 0.3 s, which matches
  /// column 3; with FSI 3 that column holds 0.4 s, which SecToHz turns into 0.397 Hz.
  /// </summary>
  public static double SubstituteHighPass(double Value, double ValueMax, int FSI)
  {
    // Here a non-zero ValueMax is a floor: a high-pass below it returns 0.
    if (ValueMax != 0) 
        if (Value < ValueMax) return 0;  // frustrate
   
    if ((FSI >= 0) && (FSI < FSICount))
        {
           double sec = HzToSec(Value);
           for (int i = 0; i < HighPassCount; i++)
           {
            double certifiedValue = CertifiedHighPass[0,i];
            if (Math.Abs(certifiedValue - sec) < 0.0001 )   // better than '=='
            {
             double certValue = CertifiedHighPass[FSI,i];
             if (certValue > 0) return SecToHz(certValue);
             return 0; // frustrate
            }
           }
        }
      return Value;
  }

  /// <summary>
  /// Converts a time constant to a cutoff with f = 1/(2πτ). Listed values return fixed rounded
  /// figures; any other value uses the formula truncated to three decimals, e.g. 0.4 s gives
  /// 1000/(2π·0.4) = 397.9, truncated to 397, then 0.397.
  /// </summary>
  public static double SecToHz(double Value)
  {
    // Zero maps to zero, avoiding a division by zero below.
    if (Value == 0) return 0;

    if (Value >= 1.0)
    {
        if (Value == 1.0) return  0.16;
        if (Value == 2.0) return  0.08;
        if (Value == 3) return  0.053;
        if (Value == 5) return  0.032;
        if (Value == 10) return 0.016;
    }
    else
    {
        // These checks use exact double equality, so only values equal to the literal take the
        // shortcut; near values go through the formula.
        if (Value == 0.3) return 0.53;
        if (Value == 0.1) return 1.6;
        if (Value == 0.16) return 1.0;
        if (Value == 0.5) return 0.32;
        if (Value == 0.03) return 5.3;
        if (Value == 0.033) return 5.3;
    }


    double hz = (int) (1000.0/(2*Math.PI*Value))/1000.0;
    return hz;
  }

  /// <summary>
  /// Reverse of SecToHz by the same relation τ = 1/(2πf): listed frequencies map back to the same
  /// table time constants, and others use the formula truncated to three decimals.
  /// </summary>
  public static double HzToSec(double Value)
  {
    if (Value == 0) return 0;
    if (Value == 5.3) return 0.03;
    if (Value == 1.6) return 0.1;
    if (Value == 0.53) return 0.3;
    if (Value == 0.32) return 0.5;
    if (Value == 0.16) return 1.0;
    if (Value == 0.08) return 2;
    if (Value == 0.053) return 3;
    if (Value == 0.032) return 5;
    if (Value == 0.016) return 10;
    double sec = (int) (1000.0/(2*Math.PI*Value))/1000.0;
    return sec;
  }

  /// <summary>
  /// Replaces a requested filter with the nearest certified one, in place. Ties keep the later
  /// candidate, because the aggregate keeps current only when it is strictly closer.
  /// </summary>
  public static  void GetNearest(FilterType type, ref SoftFilter _filter)
  {
    double Freq = _filter.Freq;
    double Delta = _filter.Delta;

   switch (type)
   {
   case FilterType.HighPass:
   case FilterType.LowPass:
        // Only row 0 (nominal values) is searched here; FSI-specific substitution is left to the
        // Substitute methods.
        double[,] table = (type == FilterType.HighPass)?
                             CertifiedHighPass : CertifiedLowPass;

        int len = (type == FilterType.HighPass)? HighPassCount : LowPassCount;
        double[] row = new double[len];
        for (int i = 0; i < len; i++) row[i] = table[0,i];
        // High-pass search happens in seconds, so the request is converted first and the result
        // converted back below.
        if (type == FilterType.HighPass) Freq = HzToSec(Freq);

        // Example for low-pass: a request of 60 is 30 away from 30 and 10 away from 70, so 70 is
        // chosen; the width is then reset to 0.
        Freq = row.Aggregate((current, next) =>
                         Math.Abs(current - Freq) < 
                          Math.Abs(next   - Freq) ? current : next);

        if (type == FilterType.HighPass)
            _filter.Freq   = SecToHz (Freq);
        else
            _filter.Freq   = Freq;
        _filter.Delta  = 0;
    break;

   case FilterType.Notch:

            // Two-stage search: first the nearest notch frequency, then among entries with that
            // frequency the nearest width.
            var nearest  = CertifiedNotch.Select(x => x.Freq);
            double nFreq = nearest.Aggregate((current, next) =>
                         Math.Abs(current - Freq) <
                          Math.Abs(next - Freq) ? current : next);

            // Example: Freq 55 and Delta 7. 50 and 60 are both 5 away, and the tie picks 60; the
            // widths for 60 are 5 and 10, and 5 is closer to 7.
            var nearest2 = CertifiedNotch.Where(n => n.Freq == nFreq).Select(n => n.Delta);
            double nDelta = nearest2.Aggregate((current, next) =>
                         Math.Abs(current - Delta) <
                          Math.Abs(next - Delta) ? current : next);

            // Takes the first entry with that pair, so for 60/5 this is the plain Order_4 entry,
            // not its SecondaryComponent twin.
            var item = CertifiedNotch.FirstOrDefault(n => n.Delta == nDelta && n.Freq == nFreq);

            _filter.Freq = item.Freq;
            _filter.Delta = item.Delta;
            _filter.Flags = item.Flags;

      break;
    }   
  }
}


/// <summary>
/// Owns one FilterGroup per filter index and runs sample buffers through each group's gain,
/// high-pass, low-pass and notch filters, changing the buffer in place.
/// </summary>
public class FilterManager
{
   public Ralvidor.Essentials.Filtering.FilterGroup[] filterGroup;

  /// <summary>
  /// Buffer geometry: RowCount values per tic (one per data index), and for the float path a ring
  /// of ColCount tics.
  /// </summary>
  protected long ColCount = 0;
  protected int RowCount = 0;
  protected int FilterCount = 0;

  /// <summary>
  /// Filter groups are allocated right away, empty, one per FilterCount.
  /// </summary>
  public FilterManager(int FilterCount, int RowCount, long ColCount)
  {
   this.FilterCount  = FilterCount;
   this.RowCount     = RowCount;
   this.ColCount     = ColCount;
   AllocateFilterGroups();
  }

  private void AllocateFilterGroups()
  {
   filterGroup = new Ralvidor.Essentials.Filtering.FilterGroup[FilterCount];
   for (int i = 0; i < FilterCount; i++)
        filterGroup[i] = new Ralvidor.Essentials.Filtering.FilterGroup();
  }

  /// <summary>
  /// Destroys each group and drops the array; a second call does nothing because the array is then
  /// null.
  /// </summary>
  public virtual void Destroy()
  {
   if (filterGroup != null)
   {
    for (int i = 0; i < filterGroup.Length; i++)
    {
     filterGroup[i].Destroy();
    }
    filterGroup = null;
   }
  }

  /// <summary>
  /// Marks existing high and low filters as Frustrated so the next ProcessDataChannel call reseeds
  /// their history from incoming samples before filtering.
  /// </summary>
  public void Flustrate(bool FlustrateLow, bool FlustrateHigh)
  {
    if (filterGroup != null)
   {
    for (int i = 0; i < filterGroup.Length; i++)
       {
        Ralvidor.Essentials.Filtering.FilterGroup group = filterGroup[i];
        if ((group.HighFilter != null)&&(FlustrateLow)) group.HighFilter.SetState(FilterState.Frustrated);
        if ((group.LowFilter  != null)&&(FlustrateHigh)) group.LowFilter.SetState(FilterState.Frustrated);
       }
   }
  }

  /// <summary>
  /// Returns null for a non-positive cutoff, a cutoff above Nyquist (e.g. above 361.5 at 723 Hz
  /// sampling), or when HighPrecision is false, since only double-precision filters are built.
  /// </summary>
  public static IFilter ComputeHigh(double SamplingFrequency, double Freq, bool HighPrecision = true)
  {
    if (Freq <= 0) return null;
    if (Freq > SamplingFrequency / 2) return null;
    IFilter cfltr = null;

    if (HighPrecision) cfltr = new HighPassFilter_double(SamplingFrequency);

    if (cfltr != null) cfltr.Compute(Freq);

    return cfltr;
  }

  /// <summary>
  /// Order 2 selects a second-order Bessel low-pass; any other order selects the plain
  /// LowPassFilter_double. The same null rules as ComputeHigh apply.
  /// </summary>
  public static IFilter ComputeLow(double SamplingFrequency, double Freq, int Order, bool HighPrecision = true)
  {
    if (Freq <= 0) return null;
    if (Freq > SamplingFrequency / 2) return null;
    IFilter cfltr = null;

    switch (Order)
    {
    case 2: // LowPassCoefficientMode.BESSEL:
        if (HighPrecision) cfltr = new LowPassSecondOrderFilter_double(SamplingFrequency, LowPassCoefficientMode.BESSEL);
        break;
    default:
        if (HighPrecision) cfltr = new LowPassFilter_double(SamplingFrequency);
        break;
    }

    if (cfltr != null) cfltr.Compute(Freq);

    return cfltr;
  }

  /// <summary>
  /// The whole notch band, Freq + Delta, must lie below Nyquist or no filter is made.
  /// </summary>
  static IFilter ComputeSingleNotch(double SamplingFrequency, double Freq, double Delta, int Order, bool HighPrecision = true)
  {
    if (Freq <= 0) return null;
    if (Freq + Delta >= SamplingFrequency / 2) return null;
    IFilter cfltr = null;

    // Orders above 1 go to the high-order notch with half the order passed as its section count;
    // order 1 or less uses the low-order notch.
    if (Order > 1)
        {
            if (HighPrecision) cfltr = new NotchHighOrderFilter_double(SamplingFrequency, Delta, Order/2);
        }
        else
        {
            if (HighPrecision) cfltr = new NotchLowOrderFilter_double(SamplingFrequency, Delta);
        }
    if (cfltr != null) cfltr.Compute(Freq);
    return cfltr;
  }

  /// <summary>
  /// Builds the fundamental notch plus optional second and third harmonics. If the fundamental
  /// can't be built the whole result is null; harmonics that don't fit are left out. Example: 60
  /// Hz, width 5 at 250 Hz sampling gives the 60 Hz notch, but 120 + 5 reaches Nyquist 125, so the
  /// harmonic is dropped.
  /// </summary>
  public static List<IFilter> ComputeNotchArray(double SamplingFrequency, SoftFilter Notch, bool HighPrecision = true)
  {
    IFilter cfltr = null;
    // The order is packed into the flag bits; Order_Mask isolates it from the harmonic flags.
    int Order =  ((int) Notch.Flags & (int)FilterFlags.Order_Mask);
    List<IFilter> nfltr = new List<IFilter>();

    double Freq = Notch.Freq;
     cfltr = ComputeSingleNotch(SamplingFrequency, Freq, Notch.Delta, Order, HighPrecision);
    if (cfltr != null)
        nfltr.Add(cfltr);
    else return null;

     if (((int)Notch.Flags & (int)FilterFlags.SecondaryComponent) > 0) // 2nd harm
     {
      double f2 = Notch.Freq*2;
      cfltr = ComputeSingleNotch(SamplingFrequency, f2, Notch.Delta, Order, HighPrecision);
      if (cfltr != null) nfltr.Add(cfltr);
     }

     if (((int)Notch.Flags & (int)FilterFlags.TertialyComponent) > 0) // 3rd harm
     {
      double f2 = Notch.Freq*3;
      cfltr = ComputeSingleNotch(SamplingFrequency, f2, Notch.Delta, Order, HighPrecision);
      if (cfltr != null) nfltr.Add(cfltr);
     }

    return nfltr;
}

/// <summary>
/// Filters one channel of an int buffer with no wraparound: sample IDX sits at IDX*RowCount +
/// DataIndex. The order per sample is gain, then high-pass, then low-pass, and the result is
/// written back as int.
/// </summary>
public void ProcessDataChannel(int[] Data, int ChannelIndex, int DataIndex, long StartTic, long StopTic)
   {
    // Out-of-range channels are ignored, and a channel with no gain and no filters is left
    // untouched.
    if ((ChannelIndex < 0)||(ChannelIndex >= filterGroup.Length)) return;
    if ((filterGroup[ChannelIndex].GainCorrection == 0f)&&
        (filterGroup[ChannelIndex].HighFilter == null)&&
        (filterGroup[ChannelIndex].LowFilter == null)) return;

    float res;

    for (long IDX = StartTic ; IDX < StopTic; IDX++)
    {
     long Index = IDX*RowCount + DataIndex;

     res = Data[Index];
     if (filterGroup[ChannelIndex].GainCorrection != 0f)
           res = res * filterGroup[ChannelIndex].GainCorrection;             

     if (filterGroup[ChannelIndex].HighFilter != null)
                {
                     IFilter flt = filterGroup[ChannelIndex].HighFilter;
                     // A frustrated high-pass is seeded with the current sample so it starts from
                     // this level rather than from stale history.
                     if (flt.IsFrustrated())
                     {
                      double[] history = new double[]{res,0 };
                      flt.SetHistoryData(history);
                      flt.SetState(FilterState.Adapted);
                     }
                    res = flt.Apply(res);
                }
       if (filterGroup[ChannelIndex].LowFilter != null)
                {
                    IFilter flt =  filterGroup[ChannelIndex].LowFilter;
                    // A frustrated low-pass is seeded with two halves of the current sample in its
                    // history.
                    if (flt.IsFrustrated())
                    {
                        double[] history = new double[]{res/2,res/2 };
                      flt.SetHistoryData(history);
                     flt.SetState(FilterState.Adapted);
                    }
                    res = flt.Apply(res);
                }

        // Limits the filtered value to ±1e11 before the int cast.
        if (res > 100000000000) res = 100000000000;
        if (res < -100000000000) res = -100000000000;
        

        Data[Index] = (int)res;
    }
   }

   
   /// <summary>
   /// Filters one data index of a float ring buffer holding ColCount tics of RowCount values. Any
   /// frustrated filters are primed first, then each sample from StartTic to StopTic goes through
   /// low-pass, notches and high-pass and is written back.
   /// </summary>
   public  void ProcessDataChannel(float[] Data, int FilterIndex, int DataIndex, long StartTic, long StopTic,
                                            bool LowEnabled, bool HighEnabled, bool NotchEnabled)
   {
       // Total ring size in values; indexes wrap by subtracting this.
       int ChannelCount = (int)(ColCount * RowCount);
       // Example: ColCount 1000, RowCount 8, StartTic 2500, DataIndex 3 starts at 500*8 + 3 =
       // 4003; stepping by 8, index 8003 wraps back to 3.
       long Index = (StartTic%ColCount)*(RowCount) + DataIndex;

       float res = Data[Index];
    
       if (LowEnabled)
       if (filterGroup[FilterIndex].LowFilter != null)
                {
                    IFilter flt =  filterGroup[FilterIndex].LowFilter;
                    if (flt.IsFrustrated())
                    {
                       // A frustrated low-pass gets four copies of the first sample, so it starts
                       // as if the signal had been steady at that level.
                       double[] history = new double[]{ res,res,res,res};
                       flt.SetHistoryData(history);
                       flt.SetState(FilterState.Adapted);
                    }
                }

        if (NotchEnabled)
            if (filterGroup[FilterIndex].NotchFilterList != null)
                foreach (IFilter flt in filterGroup[FilterIndex].NotchFilterList)
                {
                if (flt.IsFrustrated())
                    {
                       long I = Index;
                                long S = StartTic;
                                // A frustrated notch is settled by feeding it up to 500 upcoming
                                // samples, or fewer if the block is shorter; its outputs are
                                // thrown away, and those same samples are filtered again in the
                                // main loop.
                                long StartSkip = StartTic + 500;
                                if (StartSkip > StopTic) StartSkip = StopTic;
                                for (long IDX = S; IDX < StartSkip; IDX++)
                                {
                                    res = Data[I];
                                    flt.Apply(res);
                                    I += RowCount;
                                    if (I >= ChannelCount) I -= ChannelCount;
                                }
                      flt.SetState(FilterState.Adapted);
                    }
                }

        if (HighEnabled)
                if (filterGroup[FilterIndex].HighFilter != null)
                {
                    IFilter flt = filterGroup[FilterIndex].HighFilter;

                    if (flt.IsFrustrated())
                    {

                        long I = Index;
                        double sum = 0;

                        long S = StartTic;
                        // A frustrated high-pass is seeded with the mean of up to five upcoming
                        // samples, which limits the start-up step from a DC offset; with an empty
                        // block count stays 0 and the filter stays Frustrated.
                        long StartSkip = StartTic + 5;
                        if (StartSkip > StopTic) StartSkip = StopTic;
                        int count = 0;
                        for (long IDX = S; IDX < StartSkip; IDX++)
                        {
                            sum += (Data[I]);
                            I += RowCount;
                            if (I >= ChannelCount) I -= ChannelCount;
                            count++;
                        }
                        if (count > 0)
                        {
                            double hist = sum / count;

                            double[] history = new double[] { hist, 0 };
                            flt.SetHistoryData(history);
                            flt.SetState(FilterState.Adapted);
                        }
                    }
                }

       // The index is recomputed because the priming loops above used their own copies and did not
       // move it.
       Index = (StartTic%ColCount)*RowCount + DataIndex;

       for (long IDX = StartTic; IDX < StopTic; IDX++)
       {
        res = Data[Index];
        if (filterGroup[FilterIndex].LowFilter != null) res = filterGroup[FilterIndex].LowFilter.Apply(res);
        if (filterGroup[FilterIndex].NotchFilterList != null)
                foreach(IFilter flt in filterGroup[FilterIndex].NotchFilterList) res = flt.Apply(res);
        if (filterGroup[FilterIndex].HighFilter != null) res = filterGroup[FilterIndex].HighFilter.Apply(res);
        // Clamps to ±1e21 so extreme values stay finite in the float buffer.
        if (res > 1E21) res = 1E21f; else
        if (res < -1E21) res = -1E21f;

        // Inverted groups store the negated result; inversion is applied after all filters and the
        // clamp.
        Data[Index] = ((!filterGroup[FilterIndex].Inverted)? res : -res);

        Index += RowCount;
        if (Index >= ChannelCount) Index -= ChannelCount;
        
       }
   }

   public void ProcessDataChannelStraight(float[] Data, int FilterIndex, int DataIndex, long StartTic, long StopTic,
                                            bool LowEnabled, bool HighEnabled, bool NotchEnabled)
   {
   }
}

/// <summary>
/// Collects running statistics for a value stream, gated by scope flags: a statistic whose flag is
/// absent is never updated, so for example Mean stays 0 without the Count flag.
/// </summary>
public class EmitterMeasureValueSet
{
   public float Sum;
   public float SqrSum;

   public int   Count;
   public float ValueMax;
   public float ValueMin;
   public bool  Complete;

   public float ValueDelayLineMax;
   public float ValueDelayLineMin;

   public bool ScopeValid
   {
   get {
        return (scope != EmitterMeasureSetScope.None);
       }
   }

   public bool ScopeFir
   {
   get {
        return (scope & EmitterMeasureSetScope.Fir) > 0;
       }
   }


   /// <summary>
   /// Scope defaults to All but is always replaced by the constructor argument.
   /// </summary>
   EmitterMeasureSetScope scope = EmitterMeasureSetScope.All;

   float[] firCoeff = null;
   /// <summary>
   /// Ring buffer of recent values for the FIR, the same length as the coefficients;
   /// DelayLinePointer counts writes and wraps through modulo.
   /// </summary>
   float[] delayline = null;
   int     DelayLinePointer = 0;


   public EmitterMeasureValueSet(EmitterMeasureSetScope scope)
   {
    this.scope = scope;
    Clear();
   }

   /// <summary>
   /// Coefficients are kept only when the Fir scope flag is set, and the delay line is resized and
   /// the pointer reset on every call, so earlier history is dropped.
   /// </summary>
   public void SetFirCoefficients(float[] firCoeff)
   {
    if ((scope & EmitterMeasureSetScope.Fir) > 0)
    {
        this.firCoeff = firCoeff;
    }
    else
        this.firCoeff = null;
    if (firCoeff!=null) delayline = new float[firCoeff.Length];
    else delayline = null;
    DelayLinePointer = 0;
   }

   /// <summary>
   /// Writes the value, advances the pointer, then convolves from the oldest slot onward, so
   /// coefficient 0 multiplies the oldest sample and the last coefficient the newest. Until the
   /// line has filled, the unwritten slots still hold 0.
   /// </summary>
   void AddToDelayLine(float value)
   {
    if (delayline != null)
    {
      int ptr = DelayLinePointer % delayline.Length;

      delayline[ptr] = value;
      DelayLinePointer++;

    if (firCoeff != null)
        if (firCoeff.Length == delayline.Length) // should be
        {
            double val = 0;
            int ptr_ = DelayLinePointer;
            for (int i = 0; i < delayline.Length; i++) 
            {
                ptr = ptr_ % delayline.Length;
                val += delayline[ptr] * firCoeff[i];
                ptr_++;
            }

            // Only the range of FIR outputs is kept, not the outputs themselves; DelayLineSpread
            // reports it.
            if (val < ValueDelayLineMin) ValueDelayLineMin = (float)val;
            if (val > ValueDelayLineMax) ValueDelayLineMax = (float)val;
        }
    }

   }

   /// <summary>
   /// Returns false without recording anything when the scope is None; otherwise updates each
   /// statistic its flag selects.
   /// </summary>
   public bool AddValue(float value)
   {
    if (scope == EmitterMeasureSetScope.None) return false;
    
    if ((scope & EmitterMeasureSetScope.Count) > 0)
         Count++;
    
    if ((scope & EmitterMeasureSetScope.Spread) > 0)
    {
       if (value < ValueMin)
       ValueMin = value;
       if (value > ValueMax) 
       ValueMax = value;
    }
    
    if ((scope & EmitterMeasureSetScope.Sum) > 0)
        Sum += value;

    if ((scope & EmitterMeasureSetScope.SqrSum) > 0)
        SqrSum += value*value;

    if ((scope & EmitterMeasureSetScope.Fir) > 0)
        {
            if (delayline != null)
            AddToDelayLine(value);
        }
    return true;
   }
      
   public float Mean
   {
    get { if (Count>0) return Sum/Count; return 0;}
   }

   /// <summary>
   /// Before any value, ValueMax - ValueMin is float.MinValue - float.MaxValue, which overflows to
   /// negative infinity, so Spread reads 0 instead.
   /// </summary>
   public float Spread
   {
    get { float spread = ValueMax - ValueMin;
          if (!float.IsInfinity(spread)) return spread; else return 0;
        }
   }

   public float DelayLineSpread
   {
    get { float spread = ValueDelayLineMax - ValueDelayLineMin;
          if (!float.IsInfinity(spread)) return spread; else return 0;
        }
   }

   public float StandardDeviation
   {
    // Sample standard deviation from running sums; Abs keeps rounding error from producing a
    // negative under the root. Example: values 1, 2, 3 give Sum 6 and SqrSum 14, so (14 - 36/3)/2
    // = 1, and the result is 1.
    get { if (Count > 1) return (float)Math.Sqrt(Math.Abs((SqrSum-Sum*Sum/Count)/(Count-1))); else return 0;}
   }


   /// <summary>
   /// Min and max start at the opposite float extremes so the first added value replaces both; the
   /// FIR range is reset the same way.
   /// </summary>
   public void Clear()
   {
    Sum = 0;
    SqrSum = 0;
    Count = 0;
    ValueMax = float.MinValue;
    ValueMin = float.MaxValue;

    ValueDelayLineMax = float.MinValue;
    ValueDelayLineMin = float.MaxValue;

    Complete = false;
   }

   public override string ToString()
       {
        StringBuilder sb = new StringBuilder();
        sb.Append(" Mean=");
        sb.Append(Mean);
        sb.Append(" Spread=");
        sb.Append(Spread);

        sb.Append(" max=");
        sb.Append(ValueMax);
        sb.Append(" min=");
        sb.Append(ValueMin);

        return sb.ToString();
       }

}

}
