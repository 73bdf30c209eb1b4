/*
 * Holds one electrode's mapping from a physical UID on a device index to a logical UID, along with
 * a name, a state and optional sphere coordinates. XmlSerializer sees State as an int attribute
 * and sees the coordinates only through the Phi and Theta string attributes, which create Coords
 * on the first successful parse. Static lookups search a list of such mappings by logical or
 * physical UID. They return either a clone of the matching entry with Default false, or a new
 * instance whose UIDs show whether the requested UID is already taken. The result can optionally
 * be normalized by ValidateParameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    [Serializable()]
    public class Electrode : ICloneable, IComparable
    {
        public const int ElectrodeNameLengthMax = 16;

        //structure of class          
        [XmlAttribute(AttributeName = "Name")]
        public string Name = null;
        [XmlIgnore]
        public string StandardPhysicalName = null;                      // только для HelpDescribeProvider

        [XmlAttribute(AttributeName = "UID")]
        public UID LogicalUID = UID.NOP;
        [XmlAttribute(AttributeName = "PhUID")]
        public UID PhysicalUID = UID.NOP;

        [XmlAttribute(AttributeName = "DeviceIndex")]
        public int DeviceIndex;

        /// <summary>
        /// The XML attribute holds the raw int, so any value deserializes. Only ValidateParameters
        /// maps states other than Enabled and Disabled back to Enabled.
        /// </summary>
        [XmlAttribute(AttributeName = "State")]
        public int __state = (int)ElectrodeState.Enabled;// used to serialize and deserialize ElectrodeState
        [XmlIgnore]
        public ElectrodeState State
        {
            get { return (ElectrodeState)__state; }
            set { __state = (int)value; }
        }

        [XmlAttribute(AttributeName = "Phi")]
        public string _PhiStr
        {
            // Returns null when there are no coordinates, so XmlSerializer writes no Phi
            // attribute. The setter ignores null and unparseable text. Whichever of Phi or Theta
            // parses first creates Coords, and the other fills the same instance. R never reaches
            // XML, because Coords itself is ignored.
            get { if (Coords != null) return Coords.Phi.ToString(); else return null; }
            set
            {
                if (value != null)
                {
                    double? dObj = value.StringToDoubleUniversal();
                    if (dObj.HasValue)
                    {
                        if (Coords == null) Coords = new Coordinate();
                        Coords.Phi = dObj.Value;
                    }
                }

            }
        }

        [XmlAttribute(AttributeName = "Theta")]
        public string _ThetaStr
        {
            get { if (Coords != null) return Coords.Theta.ToString(); else return null; }
            set
            {
                if (value != null)
                {
                    double? dObj = value.StringToDoubleUniversal();
                    if (dObj.HasValue)
                    {
                        if (Coords == null) Coords = new Coordinate();
                        Coords.Theta = dObj.Value;
                    }
                }
            }
        }

        [XmlIgnore]
        public bool HardwareReferent = false;                           // только в runtime регистрируется факт обнаружения 'земли'

        /// <summary>
        /// Clone copies this flag. The lookups set it to false when the instance comes from a
        /// matching list entry.
        /// </summary>
        [XmlIgnore]
        public bool Default = true;                                     // Указатель на тот факт, что данные позиции не определены в списке
        [XmlIgnore]
        public Coordinate Coords = null;



        public Electrode() { }
        /// <summary>
        /// Uses uid for both logical and physical, device 0, and no name. The -1 angles leave
        /// Coords null.
        /// </summary>
        public Electrode(UID uid) { SetParameters(uid, uid, null, 0, ElectrodeState.Enabled, -1, -1, null); }
        public Electrode(UID LogicalUID, UID PhysicalUID, int DeviceIndex, string Name = null, ElectrodeState State = ElectrodeState.Enabled, string Description = null)
        {
            SetParameters(LogicalUID, PhysicalUID, Name, DeviceIndex, State, -1, -1, Description);
        }
        public Electrode(UID LogicalUID, UID PhysicalUID, int DeviceIndex, string Name, ElectrodeState State, float Phi, float Theta, string Description)
        {
            SetParameters(LogicalUID, PhysicalUID, Name, DeviceIndex, State, Phi, Theta, Description);
        }

        /// <summary>
        /// A PhysicalUID of UID.NOP falls back to the logical UID. Coords is created only when
        /// neither angle is -1; a single -1 is enough to leave it null.
        /// </summary>
        private void SetParameters(UID LogicalUID, UID PhysicalUID, string Name, int DeviceIndex, ElectrodeState State, float Phi, float Theta, string Description)
        {
            this.LogicalUID = LogicalUID;
            this.PhysicalUID = PhysicalUID;
            if (this.PhysicalUID == UID.NOP) this.PhysicalUID = LogicalUID;

            this.Name = Name;
            this.State = State;
            this.DeviceIndex = DeviceIndex;
            if (Phi != -1 && Theta != -1)
            {
                this.Coords = new Coordinate(Phi, Theta);
            }
            else
                this.Coords = null;
        }

        /// <summary>
        /// Normalizes in place. It fills an empty PhysicalUID, forces State to Enabled unless it is
        /// Enabled or Disabled, and resets a DeviceIndex outside 0..10 to 0.
        /// </summary>
        public void ValidateParameters()
        {
            if (PhysicalUID == UID.NOP) PhysicalUID = LogicalUID;

            switch (State)
            {
                case ElectrodeState.Disabled:
                case ElectrodeState.Enabled:
                    break;
                default:
                    State = ElectrodeState.Enabled; break;
            }

            if (DeviceIndex < 0 || DeviceIndex > 10) DeviceIndex = 0;

            UTID type = UIDDefaultsEx.GetType(LogicalUID);
            USTID subtype = LogicalUID.GetSubType();

            // Missing coordinates come from the UID only when the subtype has all bits of EEGBase
            // or all bits of EEGSphereOuter. Otherwise -1/-1 marks them as unknown.
            if (Coords == null)
            {
                Coords = new Coordinate();

                if ((subtype & USTID.EEGBase) == USTID.EEGBase || (subtype & USTID.EEGSphereOuter) == USTID.EEGSphereOuter)
                {
                    Coords.Phi = LogicalUID.GetPhi();
                    Coords.Theta = LogicalUID.GetTheta();
                }
                else
                {
                    Coords.Phi = -1;
                    Coords.Theta = -1;
                }
            }

            // For EEG types, inner-sphere subtypes (any shared bit) and extended subtypes (all
            // EEGExt bits, except exactly EEGSup) have angles outside 0..360, including the -1
            // marker, replaced by 90, and get a radius of 100.
            if (type == UTID.EEG)
            {
                if ((subtype & USTID.EEGSphereInner) != 0)
                {
                    if (Coords.Phi < 0 || Coords.Phi > 360) Coords.Phi = 90;
                    if (Coords.Theta < 0 || Coords.Theta > 360) Coords.Theta = 90;
                    Coords.R = 100;

                }

                if ((subtype & USTID.EEGExt) == USTID.EEGExt && subtype != USTID.EEGSup)
                {
                    if (Coords.Phi < 0 || Coords.Phi > 360) Coords.Phi = 90;
                    if (Coords.Theta < 0 || Coords.Theta > 360) Coords.Theta = 90;
                    Coords.R = 100;
                }
            }
        }

        /// <summary>
        /// Finds the entry whose logical UID matches and returns a clone with Default false. A null
        /// list yields an instance on device 0 that maps the UID to itself, with Default true.
        /// </summary>
        public static Electrode GetElectrodeInstanceForLogical(List<Electrode> Electrodes, UID LogicalUID, bool ValidateParameters)
        {
            int DeviceIndex = 0;
            Electrode electrode = null;

            if (Electrodes == null)
            {
                electrode = new Electrode(LogicalUID, LogicalUID, DeviceIndex, null, ElectrodeState.Enabled, null);
                electrode.Default = true;
                if (ValidateParameters) electrode.ValidateParameters();
                return electrode;
            }

            // The scan stops early only on a match, so whenever nothing matches, maxIDXvalue has
            // covered the whole list; that is the only case that reads it.
            int maxIDXvalue = 0;
            for (int i = 0; i < Electrodes.Count; i++)
            {
                if (Electrodes[i].DeviceIndex > maxIDXvalue)
                    maxIDXvalue = Electrodes[i].DeviceIndex;
                if (Electrodes[i].LogicalUID == LogicalUID)
                {
                    electrode = (Electrode)Electrodes[i].Clone();
                    electrode.Default = false;
                    break;
                }
            }

            // With no match, the logical UID is tried as its own physical UID. If no device index
            // is above 0, any entry already using that physical UID turns it into UID.INVALID.
            // Otherwise it becomes INVALID only when more entries use it than maxIDXvalue. Worked:
            // a highest index of 1 with two such entries gives count 2 > 1, so INVALID; a single
            // entry keeps it.
            if (electrode == null)      // Non-air
            {
                UID puid = LogicalUID;

                if (maxIDXvalue == 0)
                {
                    for (int i = 0; i < Electrodes.Count; i++)
                    {
                        if (Electrodes[i].PhysicalUID == puid)
                        {
                            puid = UID.INVALID;
                            break;
                        }
                    }
                }
                else
                {
                    int count = 0;
                    for (int i = 0; i < Electrodes.Count; i++)
                    {
                        if (Electrodes[i].PhysicalUID == puid)
                        {
                            count++;
                            if (count > maxIDXvalue)
                            {
                                puid = UID.INVALID;
                                break;
                            }
                        }
                    }
                }
                electrode = new Electrode(LogicalUID, puid, DeviceIndex);
                // Parsed as (puid == UID.INVALID) == false. Default is true when a usable physical
                // UID was kept and false when it was set to INVALID. The new instance is always on
                // device 0.
                electrode.Default = puid == UID.INVALID == false;
            }
            if (ValidateParameters) electrode.ValidateParameters();

            return electrode;
        }

        /// <summary>
        /// Matches physical UID and device index together, skipping entries on other devices. A
        /// match is cloned with Default false. A null list returns an instance mapping the UID to
        /// itself, with Default left true.
        /// </summary>
        public static Electrode GetElectrodeInstance(List<Electrode> Electrodes, UID PhysicalUID, int DeviceIndex = 0, bool ValidateParameters = false)
        {
            Electrode electrode = null;

            if (Electrodes == null)
            {
                electrode = new Electrode(PhysicalUID, PhysicalUID, DeviceIndex);// remapping - determined 'air' functionality
                if (ValidateParameters) electrode.ValidateParameters();
                return electrode;
            }

            for (int i = 0; i < Electrodes.Count; i++)
            {
                if (Electrodes[i].DeviceIndex != DeviceIndex) continue;
                if (Electrodes[i].PhysicalUID == PhysicalUID)
                {
                    electrode = (Electrode)Electrodes[i].Clone();// Причем не важно сопоставляли ли объеты в карте 
                                                                 // или остались невыясненные ремаппинги - в любом случае извлекаем
                    break;
                }
            }

            // Without a match, the physical UID is reused as the logical one, unless a same-device
            // entry already claims it as its logical UID; in that case luid becomes UID.INVALID.
            if (electrode == null)      // Non-air
            {
                UID luid = PhysicalUID;
                for (int i = 0; i < Electrodes.Count; i++)
                {
                    if (Electrodes[i].DeviceIndex != DeviceIndex) continue;
                    if (Electrodes[i].LogicalUID == PhysicalUID)
                    {
                        luid = UID.INVALID;
                        break;
                    }
                }

                // Passing UID.NOP makes SetParameters copy luid into PhysicalUID, so both UIDs end
                // up equal to luid, even when it is INVALID. Default stays true.
                if (electrode == null) electrode = new Electrode(luid, UID.NOP, DeviceIndex);
            }
            else electrode.Default = false;

            if (ValidateParameters) electrode.ValidateParameters();

            return electrode;
        }

        /// <summary>
        /// Works like the overload above with two differences. A logical-UID clash blocks reuse
        /// only when resource is null or supports the clashing entry's physical UID for DataSignal.
        /// The new instance also keeps the requested PhysicalUID.
        /// </summary>
        public static Electrode GetElectrodeInstance(List<Electrode> Electrodes, UID PhysicalUID, int DeviceIndex, bool ValidateParameters, IHardwareResource resource)
        {
            Electrode electrode = null;

            if (Electrodes == null)
            {
                electrode = new Electrode(PhysicalUID, PhysicalUID, DeviceIndex);// remapping - determined 'air' functionality
                if (ValidateParameters) electrode.ValidateParameters();
                return electrode;
            }

            for (int i = 0; i < Electrodes.Count; i++)
            {
                if (Electrodes[i].DeviceIndex != DeviceIndex) continue;
                if (Electrodes[i].PhysicalUID == PhysicalUID)
                {
                    electrode = (Electrode)Electrodes[i].Clone();// Причем не важно сопоставляли ли объеты в карте 
                                                                 // или остались невыясненные ремаппинги - в любом случае извлекаем
                    break;
                }
            }

            if (electrode == null)      // Non-air
            {
                UID luid = PhysicalUID;
                for (int i = 0; i < Electrodes.Count; i++)
                {
                    if (Electrodes[i].DeviceIndex != DeviceIndex) continue;
                    if (Electrodes[i].LogicalUID == PhysicalUID)
                    {
                        bool canReplace = true;
                        if (resource != null)
                        {
                            // An unsupported clashing entry does not stop the scan, so a later
                            // same-device entry with that logical UID can still set INVALID.
                            if (resource.IsSupported(Electrodes[i].PhysicalUID, InputDataType.DataSignal) == false)
                            {
                                canReplace = false;
                            }
                        }

                        if (canReplace)
                        {
                            luid = UID.INVALID;
                            break;
                        }
                    }
                }

                if (electrode == null) electrode = new Electrode(luid, PhysicalUID, DeviceIndex);
            }
            else electrode.Default = false;

            if (ValidateParameters) electrode.ValidateParameters();

            return electrode;
        }


        /// <summary>
        /// Orders descending: a smaller PhysicalUID returns 1, so sorting puts larger UIDs first,
        /// then larger device indices. Anything that is not an Electrode, including null, compares
        /// as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            Electrode electrode = obj as Electrode;

            if (electrode != null)
            {
                if (PhysicalUID < electrode.PhysicalUID) return 1;
                else if (PhysicalUID > electrode.PhysicalUID) return -1;
                if (DeviceIndex < electrode.DeviceIndex) return 1;
                else if (DeviceIndex > electrode.DeviceIndex) return -1;
            }
            return 0;
        }

        /// <summary>
        /// Angles are compared only when both sides have Coords, so a missing Coords on either side
        /// matches any coordinates. R, Default and HardwareReferent are not compared.
        /// </summary>
        public bool EqualTo(Electrode electrode)
        {
            if (electrode == null) return false;
            if (electrode.PhysicalUID != PhysicalUID) return false;
            if (electrode.LogicalUID != LogicalUID) return false;
            if (electrode.DeviceIndex != DeviceIndex) return false;
            if (electrode.Name != Name) return false;
            if (electrode.State != State) return false;

            if (electrode.Coords != null && Coords != null)
            {
                if (electrode.Coords.Theta != Coords.Theta) return false;
                if (electrode.Coords.Phi != Coords.Phi) return false;
            }
            return true;
        }

        /// <summary>
        /// MemberwiseClone shares reference fields, so Coords is replaced with its own Clone, which
        /// keeps the copy's coordinates separate from the original's.
        /// </summary>
        public object Clone()
        {
            Electrode electrode = (Electrode)MemberwiseClone();
            if (Coords != null)
                electrode.Coords = (Coordinate)Coords.Clone();
            else
                electrode.Coords = null;
            return electrode;
        }



        /// <summary>
        /// Diagnostic text: the physical UID and device, the logical UID, the quoted name or NULL,
        /// the device index again, Phi:Theta only when Coords exists, then Default, State and
        /// HardwareReferent.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0} #{1}", this.PhysicalUID.ToString(), this.DeviceIndex);// + Hardware
            sb.Append(" remapped to ");
            sb.Append(LogicalUID.ToString()); sb.Append(" as ("); if (Name == null) sb.Append("NULL"); else { sb.Append("'"); sb.Append(Name); sb.Append("'"); } sb.Append(")");
            sb.Append(" ["); sb.Append(DeviceIndex.ToString()); sb.Append("]  ");
            if (Coords != null) { sb.Append(Coords.Phi.ToString()); sb.Append(":"); sb.Append(Coords.Theta.ToString()); }
            sb.Append(" Default="); sb.Append(Default.ToString());
            sb.Append(" State="); sb.Append(State.ToString());
            sb.Append(" HardRef="); sb.Append(HardwareReferent.ToString());

            return sb.ToString();
        }

    }
}
