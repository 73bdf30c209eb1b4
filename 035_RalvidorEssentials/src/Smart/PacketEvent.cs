/*
 * Decodes an event packet whose kind comes from the base DataType. After PacketData copies the
 * payload into Data, the constructor picks one parser for that kind and passes it Data and the
 * reported length. It stores the parser in the matching field and records the kind in
 * containedEventType. Each public property checks containedEventType and reads from that parser,
 * or returns a fixed default when the packet carried a different kind, so callers can query any
 * property on any event without checking its type first. ToString adds the parser's own text for
 * the same kinds.
 */
using System.Text;

namespace Ralvidor.Essentials.Smart
{
    public class PacketEvent : PacketData
    {
        /// <summary>
        /// The constructor assigns only the field that matches containedEventType; the others stay
        /// at their defaults.
        /// </summary>
        InfoState infostate__;
        InfoStateLight infostatelight__;
        RecordState recordstate__;
        InfoStimState infostimstate__;
        DryElectrode dryElectrode__;
        Info2Event info2__;
        Info16Event info16__;

        /// <summary>
        /// Every property below checks this value. It stays EVENT_UNDEFINED for kinds the
        /// constructor has no case for, such as EVENT_BT_NAME, and then all properties return their
        /// defaults.
        /// </summary>
        private SmartConst.EventType containedEventType = SmartConst.EventType.EVENT_UNDEFINED;

        /// <summary>
        /// Read straight from the base DataType, so it reports the raw kind even when
        /// containedEventType is EVENT_UNDEFINED.
        /// </summary>
        public SmartConst.EventType EventType { get { return (SmartConst.EventType)DataType; } }

        public long FreeClusters
        {
            get
            {
                // Only EVENT_STATE carries disk and record values; other kinds report 0 here and
                // in the two record length properties below.
                if (containedEventType == SmartConst.EventType.EVENT_STATE)
                    return infostate__.FreeClusters;
                return 0;
            }
        }

        public int RecordLengthSeconds
        {
            get
            {
                if (containedEventType == SmartConst.EventType.EVENT_STATE)
                    return infostate__.RecordSize;
                return 0;
            }
        }

        public int RecordLengthLimitSeconds
        {
            get
            {
                if (containedEventType == SmartConst.EventType.EVENT_STATE)
                    return infostate__.RecordLimit;
                return 0;
            }
        }

        public SDCardState SDState
        {
            get
            {
                // EVENT_STATE and EVENT_INFO both carry the card state; every other kind reports
                // SD_UNSUPPORTED.
                if (containedEventType == SmartConst.EventType.EVENT_STATE)
                    return infostate__.SDState;
                if (containedEventType == SmartConst.EventType.EVENT_INFO)
                    return infostatelight__.SDState;

                return SDCardState.SD_UNSUPPORTED;
            }
        }

        public int BatteryPercents
        {
            get
            {
                // Four kinds carry the main battery level: EVENT_STATE, EVENT_INFO, EVENT_INFO_2
                // and EVENT_INFO_16. Other kinds give 0, which callers cannot tell apart from an
                // empty battery.
                if (containedEventType == SmartConst.EventType.EVENT_STATE)
                    return infostate__.BatteryPercent;
                if (containedEventType == SmartConst.EventType.EVENT_INFO)
                    return infostatelight__.BatteryPercent;
                if (containedEventType == SmartConst.EventType.EVENT_INFO_2)
                    return this.info2__.BatteryPercent;
                if (containedEventType == SmartConst.EventType.EVENT_INFO_16)
                    return this.info16__.BatteryPercent;

                return 0;
            }
        }

        public int StimBatteryPercents
        {
            get
            {
                // The stimulator battery comes from EVENT_STIM_STATE_CHANGED or EVENT_INFO.
                // StimState below reads only EVENT_STIM_STATE_CHANGED, so an EVENT_INFO packet
                // yields a battery level but STIM_DISCONNECTED.
                if (containedEventType == SmartConst.EventType.EVENT_STIM_STATE_CHANGED)
                    return infostimstate__.StimBatteryPercent;
                if (containedEventType == SmartConst.EventType.EVENT_INFO)
                    return infostatelight__.StimBatteryPercent;

                return 0;
            }
        }

        public StimulatorState StimState
        {
            get
            {
                if (containedEventType == SmartConst.EventType.EVENT_STIM_STATE_CHANGED)
                    return infostimstate__.StimState;

                return StimulatorState.STIM_DISCONNECTED;
            }
        }

        public ElectrodeHardwareFlags ElectodeFlags
        {
            get
            {
                // The raw DryState value is cast to ElectrodeHardwareFlags without a check, so
                // bits with no named flag pass through unchanged. Kinds other than
                // EVENT_DRY_ELECTRODES_STATE_CHANGED report Standard.
                if (containedEventType == SmartConst.EventType.EVENT_DRY_ELECTRODES_STATE_CHANGED)
                    return (ElectrodeHardwareFlags)dryElectrode__.DryState;

                return ElectrodeHardwareFlags.Standard;
            }
        }

        public bool UdpateMode
        {
            get
            {
                // Only the EVENT_INFO_2 and EVENT_INFO_16 parsers supply the update flag and the
                // battery flags; other kinds give false and None.
                if (containedEventType == SmartConst.EventType.EVENT_INFO_2)
                    return this.info2__.UpdateMode;
                if (containedEventType == SmartConst.EventType.EVENT_INFO_16)
                    return this.info16__.UpdateMode;

                return false;
            }
        }

        public BatteryExtraFlags BatteryFlags
        {
            get
            {
                if (containedEventType == SmartConst.EventType.EVENT_INFO_2)
                    return this.info2__.BatteryFlags;
                if (containedEventType == SmartConst.EventType.EVENT_INFO_16)
                    return this.info16__.BatteryFlags;

                return BatteryExtraFlags.None;
            }
        }

        public PacketEvent(byte[] contents) : base(contents)
        {
            // Reset before the switch so that a kind with no case leaves the packet in the
            // fallback state the properties expect.
            containedEventType = SmartConst.EventType.EVENT_UNDEFINED;

            // Each parser gets the reported payload length along with Data; Data is null when that
            // length is zero or less.
            var datalen = GetDataLength();
            switch (this.EventType)
            {
                case SmartConst.EventType.EVENT_STATE:
                    {
                        infostate__ = new InfoState(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_STATE;
                        break;
                    }
                case SmartConst.EventType.EVENT_RECORD_STOP:
                    {
                        // The parsed record-stop contents are reported through ToString.
                        recordstate__ = new RecordState(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_RECORD_STOP;
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO:
                    {
                        infostatelight__ = new InfoStateLight(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_INFO;
                        break;
                    }
                case SmartConst.EventType.EVENT_STIM_STATE_CHANGED:
                    {
                        infostimstate__ = new InfoStimState(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_STIM_STATE_CHANGED;
                        break;
                    }
                case SmartConst.EventType.EVENT_DRY_ELECTRODES_STATE_CHANGED:
                    {
                        dryElectrode__ = new DryElectrode(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_DRY_ELECTRODES_STATE_CHANGED;
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO_2:
                    {
                        info2__ = new Info2Event(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_INFO_2;
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO_16:
                    {
                        info16__ = new Info16Event(Data, datalen);
                        containedEventType = SmartConst.EventType.EVENT_INFO_16;
                        break;
                    }
            }
        }

        public override string ToString()
        {
            var strbld = new StringBuilder();
            strbld.Append(packetType);
            strbld.Append(" ");
            var evtype = (SmartConst.EventType)DataType;
            strbld.Append(evtype);
            strbld.Append(" ");
            // Switches on DataType again rather than on containedEventType. The two agree because
            // the constructor set the matching field for exactly these kinds. An unhandled kind
            // gets only the packet type and the kind name, each followed by a space.
            switch (evtype)
            {
                case SmartConst.EventType.EVENT_STATE:
                    {
                        strbld.Append(infostate__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO:
                    {
                        strbld.Append(infostatelight__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_RECORD_STOP:
                    {
                        strbld.Append(recordstate__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_STIM_STATE_CHANGED:
                    {
                        strbld.Append(infostimstate__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_DRY_ELECTRODES_STATE_CHANGED:
                    {
                        strbld.Append(dryElectrode__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO_2:
                    {
                        strbld.Append(info2__.ToString());
                        break;
                    }
                case SmartConst.EventType.EVENT_INFO_16:
                    {
                        strbld.Append(info16__.ToString());
                        break;
                    }
            }
            return strbld.ToString();
        }
    }
}
