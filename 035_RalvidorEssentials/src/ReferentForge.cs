/*
 * Translates between reference operation modes and the electrode UIDs that implement them.
 * GetPhysicalUIDListForReferentOperationMode turns a mode into enabled physical electrodes.
 * GetReferentOperationModeForUIDList and GetReferentOperationModeForUID go the other way, choosing
 * among the modes listed by the caller. The remaining methods say which UID is the hardware
 * reference, or give the default secondary or reference channel for an EEG UID. Custom modes carry
 * a UID in their value: CreateCustomReferentOperationMode ORs it in, and
 * IsUIDHardwareRerefentElectrode reads the low 16 bits back.
 */
namespace Ralvidor.Essentials
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Монтажные функции данных канала (ReferentOperationMode)
    /// </summary>
    public static class ReferentForge
    {
        /// <summary>
        /// The default lets a single electrode be added with one argument; NOP in uid2 selects the
        /// single-electrode path.
        /// </summary>
        private delegate void AddUID(UID uid1, UID uid2 = UID.NOP);

        public static List<UID> GetPhysicalUIDListForReferentOperationMode(ReferentOperationMode RefMode, List<Electrode> Electrodes, int DeviceIndex)
        {
            List<UID> uidlist = null;
            // Appends to the enclosing method's uidlist, creating it on the first match.
            AddUID AddUIDOrPair = (uid1, uid2) =>
            {
                if (uid2 == UID.NOP)
                {
                    var el = Electrode.GetElectrodeInstanceForLogical(Electrodes, uid1, false);
                    if (el != null && el.PhysicalUID != UID.INVALID && el.State == ElectrodeState.Enabled)
                    {
                        if (uidlist == null) uidlist = new List<UID>();
                        uidlist.Add(el.PhysicalUID);
                    }
                }
                else
                {
                    // A pair is added only when both electrodes are found, have a valid physical
                    // UID and are Enabled. Both physical UIDs are then added, uid1 first.
                    var el1 = Electrode.GetElectrodeInstanceForLogical(Electrodes, uid1, false);
                    var el2 = Electrode.GetElectrodeInstanceForLogical(Electrodes, uid2, false);
                    if (el1 != null && el1.PhysicalUID != UID.INVALID && el1.State == ElectrodeState.Enabled &&
                        el2 != null && el2.PhysicalUID != UID.INVALID && el2.State == ElectrodeState.Enabled)
                    {
                        if (uidlist == null) uidlist = new List<UID>();
                        uidlist.Add(el1.PhysicalUID);
                        uidlist.Add(el2.PhysicalUID);
                    }
                }
            };
            // The switch works on the processed mode, while the CustomElectrode branch reads its
            // UID from RefMode itself.
            ReferentOperationMode refCode = RefMode.ProcessingMode();
            switch (refCode)
            {
                // These modes, any mode not listed, and an electrode that fails the checks all
                // leave the list null.
                case ReferentOperationMode.Grounded:
                case ReferentOperationMode.Joined:
                case ReferentOperationMode.Undetermined:
                case ReferentOperationMode.Unassigned:
                    break;
                case ReferentOperationMode.RefElectrode:
                    AddUIDOrPair(UID.RF);
                    break;
                case ReferentOperationMode.CustomElectrode:
                    AddUIDOrPair(RefMode.GetUID());
                    break;
                case ReferentOperationMode.A1Electrode:
                    AddUIDOrPair(UID.A1_ACT);
                    break;
                case ReferentOperationMode.A2Electrode:
                    AddUIDOrPair(UID.A2_ACT);
                    break;
                case ReferentOperationMode.RefAuxElectrode:
                    AddUIDOrPair(UID.BIO1);
                    break;
                case ReferentOperationMode.LinkedElectrodes:
                case ReferentOperationMode.LinkedElectrodesEx:
                    // Linked modes need both A1_ACT and A2_ACT to pass the checks; if either
                    // fails, nothing is added.
                    AddUIDOrPair(UID.A1_ACT, UID.A2_ACT);
                    break;
                case ReferentOperationMode.Separated:
                    break;
            }
            return uidlist;
        }


        /// <summary>
        /// Classifies UIDs, looked up through GetElectrodeInstance, as a reference mode, checking
        /// RefModeList for the modes it may return.
        /// </summary>
        public static ReferentOperationMode GetReferentOperationModeForUIDList(List<UID> UIDList, List<ReferentOperationMode> RefModeList, List<Electrode> Electrodes)
        {
            // A null list is Undetermined, while an empty list or one with three or more UIDs is
            // Complicated.
            if (UIDList == null) return ReferentOperationMode.Undetermined;

            if (UIDList.Count == 1)
            {
                // A missing electrode, or one in Undetermined state, falls through to
                // Undetermined.
                var el = Electrode.GetElectrodeInstance(Electrodes, UIDList[0]);
                if (el != null && el.State != ElectrodeState.Undetermined)
                {
                    if (el.LogicalUID == UID.A1_ACT)
                        return ReferentOperationMode.A1Electrode;
                    if (el.LogicalUID == UID.A2_ACT)
                        return ReferentOperationMode.A2Electrode;
                    // Any other single electrode is classified by its logical UID through
                    // GetReferentOperationModeForUID.
                    if (el.LogicalUID != UID.INVALID)
                        return GetReferentOperationModeForUID(RefModeList, el.LogicalUID);
                }
            }
            else if (UIDList.Count == 2)
            {
                var el1 = Electrode.GetElectrodeInstance(Electrodes, UIDList[0]);
                var el2 = Electrode.GetElectrodeInstance(Electrodes, UIDList[1]);
                if (el1 != null && el2 != null && el1.State != ElectrodeState.Undetermined && el2.State != ElectrodeState.Undetermined)
                {
                    if (((el1.LogicalUID == UID.A1_ACT) && (el2.LogicalUID == UID.A2_ACT)) ||
                        ((el2.LogicalUID == UID.A1_ACT) && (el1.LogicalUID == UID.A2_ACT)))
                    {
                        // When the A1_ACT/A2_ACT pair is present but LinkedElectrodesEx is not
                        // listed, the result falls through to Undetermined.
                        if (RefModeList.Contains(ReferentOperationMode.LinkedElectrodesEx))
                            return ReferentOperationMode.LinkedElectrodesEx;
                    }
                    else
                        return ReferentOperationMode.Complicated;
                }
            }
            else
                return ReferentOperationMode.Complicated;
            return ReferentOperationMode.Undetermined;
        }

        public static void Test()
        {
        }

        /// <summary>
        /// Returns Unassigned when the UID needs a mode that RefList lacks, and RefList must be
        /// non-null for RF, AARF, AADIFF and BIO1. A1 and A2 map without checking the list, and N
        /// always gives Grounded.
        /// </summary>
        public static ReferentOperationMode GetReferentOperationModeForUID(List<ReferentOperationMode> RefList, UID uid)
        {
            ReferentOperationMode retval = ReferentOperationMode.Unassigned;
            switch (uid)
            {
                case UID.N:
                    retval = ReferentOperationMode.Grounded;
                    break;
                case UID.RF:
                    // RefElectrode wins over Joined when both are listed.
                    if (RefList.Contains(ReferentOperationMode.RefElectrode))
                        retval = ReferentOperationMode.RefElectrode;
                    else if (RefList.Contains(ReferentOperationMode.Joined))
                        retval = ReferentOperationMode.Joined;
                    break;
                case UID.A1:
                    retval = ReferentOperationMode.A1Electrode;
                    break;
                case UID.A2:
                    retval = ReferentOperationMode.A2Electrode;
                    break;
                case UID.AARF:
                    // Tried in the order LinkedElectrodes, LinkedElectrodesEx, LinkedCH2CH4, and
                    // the first one listed wins.
                    if (RefList.Contains(ReferentOperationMode.LinkedElectrodes))
                        retval = ReferentOperationMode.LinkedElectrodes;
                    else if (RefList.Contains(ReferentOperationMode.LinkedElectrodesEx))
                        retval = ReferentOperationMode.LinkedElectrodesEx;
                    else if (RefList.Contains(ReferentOperationMode.LinkedCH2CH4))
                        retval = ReferentOperationMode.LinkedCH2CH4;
                    break;
                case UID.AADIFF:
                    if (RefList.Contains(ReferentOperationMode.Separated))
                        retval = ReferentOperationMode.Separated;
                    break;
                case UID.BIO1:
                    if (RefList.Contains(ReferentOperationMode.RefAuxElectrode))
                        retval = ReferentOperationMode.RefAuxElectrode;
                    else if (RefList.Contains(ReferentOperationMode.CustomElectrode_BIO1))
                        retval = ReferentOperationMode.CustomElectrode_BIO1;
                    break;
                default:
                    // Any other UID becomes a custom mode carrying that UID.
                    retval = CreateCustomReferentOperationMode(uid);
                    break;
            }
            return retval;
        }


        /// <summary>
        /// Linked, joined and separated modes count all four A1/A2 variants as reference, grounded
        /// counts N and N1, and modes not listed give false.
        /// </summary>
        public static bool IsUIDHardwareRerefentElectrode(UID uid, ReferentOperationMode refMode)
        {
            switch (refMode.ProcessingMode())
            {
                case ReferentOperationMode.A1Electrode:
                    return (uid == UID.A1 || uid == UID.A1_ACT);
                case ReferentOperationMode.A2Electrode:
                    return (uid == UID.A2 || uid == UID.A2_ACT);
                case ReferentOperationMode.Joined:
                case ReferentOperationMode.LinkedElectrodes:
                case ReferentOperationMode.LinkedElectrodesEx:
                case ReferentOperationMode.Separated:
                    return (uid == UID.A1 || uid == UID.A1_ACT || uid == UID.A2 || uid == UID.A2_ACT);
                case ReferentOperationMode.Grounded:
                    return (uid == UID.N || uid == UID.N1);
                case ReferentOperationMode.RefAuxElectrode:
                    return (uid == UID.BIO1);
                case ReferentOperationMode.CustomElectrode:
                    {
                        // Uses refMode itself rather than its processed form, reading from the low
                        // 16 bits the UID that CreateCustomReferentOperationMode ORed in.
                        UID rfuid = (UID)((uint)refMode & 0xffff);
                        return (rfuid == uid);
                    }
                case ReferentOperationMode.CustomElectrode_BIO1:
                    return (uid == UID.BIO1);
                case ReferentOperationMode.CustomElectrode_BIO1N:
                    return (uid == UID.BIO1N);
                case ReferentOperationMode.CustomElectrode_BIO2:
                    return (uid == UID.BIO2);
                case ReferentOperationMode.CustomElectrode_BIO2N:
                    return (uid == UID.BIO2N);
                case ReferentOperationMode.RefElectrode:
                    return (uid == UID.RF);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Non-EEG UIDs get NOREF. For EEG, modes not listed fall to the default case and give RF.
        /// </summary>
        public static UID GetDefaultSecondaryUID(UID uid, ReferentOperationMode RefMode, GenericAlign Align)
        {
            UID retval = UID.NOREF;
            if (UIDDefaultsEx.GetType(uid) == UTID.EEG)
            {
                switch (RefMode.ProcessingMode())
                {
                    case ReferentOperationMode.RefElectrode:
                    case ReferentOperationMode.Joined:
                    default:
                        retval = UID.RF;
                        break;
                    case ReferentOperationMode.Separated:
                        // Separated splits by side: Right gives A2, Left gives A1, and any other
                        // alignment gives RF.
                        switch (Align)
                        {
                            case GenericAlign.Right:
                                retval = UID.A2;
                                break;
                            case GenericAlign.Left:
                                retval = UID.A1;
                                break;
                            default:
                                retval = UID.RF;
                                break;
                        }
                        break;
                    case ReferentOperationMode.Grounded:
                        retval = UID.N;
                        break;
                    case ReferentOperationMode.A1Electrode:
                        retval = UID.A1;
                        break;
                    case ReferentOperationMode.A2Electrode:
                        retval = UID.A2;
                        break;
                    case ReferentOperationMode.LinkedElectrodes:
                    case ReferentOperationMode.LinkedElectrodesEx:
                        retval = UID.AARF;
                        break;
                    case ReferentOperationMode.CustomElectrode:
                        retval = RefMode.GetUID();
                        // An electrode that is itself the custom reference gets NOP instead of
                        // referencing itself.
                        if (uid == retval) return UID.NOP;
                        break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Unlike GetDefaultSecondaryUID, single-ear modes return A1_ACT or A2_ACT, and
        /// LinkedElectrodesEx and Separated return AARF and AADIFF. Non-EEG UIDs and modes not
        /// listed, including Grounded, Joined and LinkedElectrodes, give NOP.
        /// </summary>
        public static UID GetReferentChannelUID(UID uid, GenericAlign Align, ReferentOperationMode RefMode)
        {
            if (UIDDefaultsEx.GetType(uid) == UTID.EEG)
            {
                switch (RefMode.ProcessingMode())
                {
                    case ReferentOperationMode.CustomElectrode:
                        return RefMode.GetUID();
                    case ReferentOperationMode.A1Electrode:
                        return UID.A1_ACT;
                    case ReferentOperationMode.A2Electrode:
                        return UID.A2_ACT;
                    case ReferentOperationMode.RefAuxElectrode:
                        return UID.BIO1;
                    case ReferentOperationMode.RefElectrode:
                        return UID.RF;
                    case ReferentOperationMode.LinkedElectrodesEx:
                        return UID.AARF;
                    case ReferentOperationMode.Separated:
                        return UID.AADIFF;
                    default:
                        break;
                }
            }
            return UID.NOP;
        }


        public static ReferentOperationMode CreateCustomReferentOperationMode(UID uid)
        {
            return (ReferentOperationMode)((uint)ReferentOperationMode.CustomElectrode | ((uint)uid));
        }
    }

}
