using System;


namespace Ralvidor.Essentials
{
	/// <summary>
	/// Extension predicates over UID. Each one delegates to UIDDefaultsEx, so the classification
	/// rules live there and not in this class.
	/// </summary>
	public static class UIDExtentions
	{
        /// <summary>
        /// Fixed identifier used for the battery channel. It sits outside the UID enum values that
        /// this file refers to.
        /// </summary>
        public const int BATTERY_UID = 997;

        /// <summary>
        /// BIO and EEG are tested by comparing the resolved type. The other predicates forward to
        /// dedicated UIDDefaultsEx checks, which may use different rules.
        /// </summary>
        public static bool IsBIO(this UID uid)
		{
			return UIDDefaultsEx.GetType(uid) == UTID.BIO;
		}
		public static bool IsBION(this UID uid)
		{
			return UIDDefaultsEx.IsBION(uid);
		}
		public static bool IsVOID(this UID uid)
		{
			return UIDDefaultsEx.IsVOID(uid);
		}
		public static bool IsAD(this UID uid)
		{
			return UIDDefaultsEx.IsAD(uid);
		}
		public static bool IsEEG(this UID uid)
		{
			return UIDDefaultsEx.GetType(uid) == UTID.EEG;
		}
		public static bool IsComplex(this UID uid)
		{
			return UIDDefaultsEx.IsComplex(uid);
		}
        public static bool IsPOLY(this UID uid)
        {
            return UIDDefaultsEx.IsPOLY(uid);
        }
        public static bool IsCentral(this UID uid)
        {
            return UIDDefaultsEx.IsCenterUID(uid);
        }
    }


    /// <summary>
    /// Immutable description of one channel: its type, its head position, montage ordering and
    /// display defaults.
    /// </summary>
    public struct UIDDescriptionEx
    {
        /// <summary>
        /// Unique channel identificator.
        /// </summary>
        public readonly UID uid;
        /// <summary>
        /// UTID types: EEG, EMG, ECG, etc.
        /// </summary>
        public readonly UTID Type;
        /// <summary>
        /// Subtypes of given UTID.
        /// </summary>
        public readonly USTID SubType;
        internal readonly String Name;
        /// <summary>
        /// Phi angle for position on 3D computer head model.
        /// </summary>
        public readonly float fPhi;
        /// <summary>
        /// Theta angle for position on 3D computer head model.
        /// </summary>
        public readonly float fTheta;
        /// <summary>
        /// Standard order for montage.
        /// </summary>
        public readonly int StandardOrder;
        /// <summary>
        /// Pinned one of head groups for complex channel. In all other casses is 0.
        /// </summary>
        public readonly int HeadOrder;
        /// <summary>
        /// Default alignment.
        /// </summary>
        public readonly GenericAlign DefaultAlign;
        /// <summary>
        /// Default MeasureUnit.
        /// </summary>
        public readonly MeasureUnits MeasureUnit;
        /// <summary>
        /// For VOID channels contain data about first channel.
        /// </summary>
        public readonly UID FirstUID;
        /// <summary>
        /// For VOID channels contain data about last channel.
        /// </summary>
        public readonly UID LastUID;
        public UIDDescriptionEx(UID uid, UTID Type, USTID SubType, String Name,
            float fPhi, float fTheta, int StandardOrder, int HeadOrder, GenericAlign DefaultAlign, MeasureUnits MeasureUnit,
            UID FirstUID, UID LastUID)
        {
            this.uid = uid;
            this.Type = Type;
            this.SubType = SubType;
            this.Name = Name;
            this.fPhi = fPhi;
            this.fTheta = fTheta;
            this.StandardOrder = StandardOrder;
            this.HeadOrder = HeadOrder;
            this.DefaultAlign = DefaultAlign;
            this.MeasureUnit = MeasureUnit;
            this.FirstUID = FirstUID;
            this.LastUID = LastUID;
        }
        /// <summary>
        /// Shorter form for single channels. FirstUID and LastUID both default to uid, so a range
        /// lookup over a non-VOID channel covers only itself.
        /// </summary>
        public UIDDescriptionEx(UID uid, UTID Type, USTID SubType, String Name,
            float fPhi, float fTheta, int StandardOrder, int HeadOrder, GenericAlign DefaultAlign, MeasureUnits MeasureUnit)
        {
            this.uid = uid;
            this.Type = Type;
            this.SubType = SubType;
            this.Name = Name;
            this.fPhi = fPhi;
            this.fTheta = fTheta;
            this.StandardOrder = StandardOrder;
            this.HeadOrder = HeadOrder;
            this.DefaultAlign = DefaultAlign;
            this.MeasureUnit = MeasureUnit;
            this.FirstUID = uid;
            this.LastUID = uid;
        }
    }
}
