/*
 * Turns a raw device event word into a compact set of event bits, and keeps selected events
 * visible for a number of later calls. GetData maps each recognized input bit to a fixed output
 * bit and, for some events, registers an EventSpread entry through Add. While any entry is active,
 * Spread ORs the entries' event values into the result, counts each entry down and drops expired
 * ones through Remove. The entry list and the _SpreadEventsActive mask are shared state, and each
 * GetData call is one tick of every countdown.
 */
using System.Collections.Generic;

namespace Ralvidor.Essentials.Format.Smart
{
    public class DataEventSpreader
    {
        /// <summary>
        /// Holds at most one entry per event, because Add only creates an entry when GetEventSpread
        /// finds none.
        /// </summary>
        private List<EventSpread> list;
        /// <summary>
        /// Number of GetData calls an entry lasts; the constructor always replaces this initial
        /// value.
        /// </summary>
        int SpreadTickCount = 10;
        /// <summary>
        /// Bits of the events that have a live entry. Add sets an event's bits, Remove clears them,
        /// and GetData skips Spread while this is zero.
        /// </summary>
        int _SpreadEventsActive = 0;

        public DataEventSpreader(int SamplingFrequency, int SpreadValuePercent = 5)
        {
            // Spread length is a percentage of the sampling rate. For example, 5 percent of 1000
            // Hz gives 50 ticks. Integer division can give 0; such an entry is still removed
            // after its first Spread pass.
            SpreadTickCount = SpreadValuePercent * SamplingFrequency / 100;
            list = new List<EventSpread>();
        }

        /// <summary>
        /// Linear search that returns the entry for Event, or null when there is none.
        /// </summary>
        private EventSpread GetEventSpread(DataEvent Event)
        {
            foreach (EventSpread ch in list)
            {
                if (ch.Event == Event)
                {
                    return ch;
                }
            }

            return null;
        }

        /// <summary>
        /// Registers or refreshes the countdown for Event. A new event gets SpreadTickCount ticks,
        /// and an enabled entry that is seen again restarts its countdown.
        /// </summary>
        private void Add(DataEvent Event)
        {
            EventSpread x = null;
            x = GetEventSpread(Event);

            if (x != null)
            {
                if (x.Enabled)
                {
                    // Seen exactly one tick after creation: with 50 ticks, the first GetData adds
                    // 50 and Spread lowers it to 49, so a second consecutive call finds 49 and
                    // disables the entry. A disabled entry reports nothing, is never refreshed and
                    // still counts down until it is removed.
                    if (x.RemainTicks == SpreadTickCount - 1)
                    {
                        x.Enabled = false;
                    }
                    else
                    {
                        x.Extend(SpreadTickCount);
                    }
                }
            }
            else
            {
                list.Add(new EventSpread(Event, SpreadTickCount));
                _SpreadEventsActive |= (int)Event;
            }
        }

        /// <summary>
        /// Drops every entry for Event and clears its bits from the active mask, so GetData stops
        /// calling Spread once nothing is left.
        /// </summary>
        private void Remove(DataEvent Event)
        {
            list.RemoveAll(x => x.Event == Event);
            _SpreadEventsActive &= ~((int)Event);
        }

        /// <summary>
        /// Returns the OR of the values of all enabled entries and advances each entry, enabled or
        /// not, by one tick.
        /// </summary>
        private int Spread()
        {
            int _eventData = 0;

            // Expired entries are removed after the loop, because removing from list while a
            // foreach walks it would throw.
            List<EventSpread> expired = null;
            foreach (EventSpread ch in list)
            {
                if (ch.Enabled)
                {
                    _eventData |= (int)ch.Event;
                }

                // The bit is taken before Decrement, so an entry still reports on the tick it
                // expires.
                if (ch.Decrement())
                {
                    if (expired == null)
                        expired = new List<EventSpread>();
                    expired.Add(ch);
                }
            }

            if (expired != null)
            {
                foreach (EventSpread ch in expired)
                {
                    Remove(ch.Event);
                }
            }

            return _eventData;
        }

        /// <summary>
        /// Builds the output word for one input sample. Video, user buttons 1 to 4, the sync bit
        /// and the exact audio pattern also start or refresh a spread. Pending spreads are applied
        /// even when eventdata is 0, so those events keep appearing on the following ticks.
        /// </summary>
        public int GetData(int eventdata)
        {
            int _eventData = 0;

            if (eventdata != 0)
            {
                // The mask is a uint literal, so the expression is evaluated as long and stays
                // positive when the sign bit of eventdata is set.
                if ((eventdata & 0x80000000) > 0)               // contain video control event 
                {
                    _eventData |= 0x80;                         // 1000 0000
                    Add(DataEvent.EventVideo);
                }

                if ((eventdata & 0x1000000) > 0)                // UserButton4
                {
                    _eventData |= 0x10;                         // 0001 0000
                    Add(DataEvent.UserButton4);
                }

                if ((eventdata & 0x2000000) > 0)                // UserButton3
                {
                    _eventData |= 0x8;                          // 0000 1000
                    Add(DataEvent.UserButton3);
                }
                if ((eventdata & 0x4000000) > 0)                 // UserButton2
                {
                    _eventData |= 0x4;                          // 0000 0100
                    Add(DataEvent.UserButton2);
                }

                if ((eventdata & 0x8000000) > 0)                // UserButton1
                {
                    _eventData |= 0x2;                          // 0000 0010
                    Add(DataEvent.UserButton1);
                }

                if ((eventdata & 0x800000) > 0)                 // ethernal sync 1 over 1.5ve
                {
                    _eventData |= 0x8000;                       // 1000 0000 0000 0000
                    Add(DataEvent.EventEnternalSync);
                }

                // Bits 28 and 29 form a two-bit code: 01 gives 0xC00, 11 gives 0x100, and 10 gives
                // 0x4000 plus an audio spread. For example, eventdata 0x20000000 returns 0x4000
                // ORed with whatever Spread reports.
                if ((eventdata & 0x30000000) > 0)               // --- contain audio control event
                {
                    if ((eventdata & 0x30000000) == 0x10000000)  // USER Button 5
                    {
                        _eventData |= 0xC00;                    // 1100 0000 0000 USER Button5
                    }
                    else if ((eventdata & 0x30000000) == 0x30000000)    // USER Button 8
                    {
                        _eventData |= 0x100;                    // 0001 0000 0000 USER Button8
                    }

                    if ((eventdata & 0x30000000) == 0x20000000)      // exact audio event
                    {
                        _eventData |= 0x4000;                   // 0100 0000 0000 0000 Ethernal Sync 2
                        Add(DataEvent.EventAudio);
                    }
                }

                // This bit is mapped without a spread, so it shows only on the tick it arrives.
                if ((eventdata & 0x40000000) > 0)                // event from panel box
                    _eventData |= 0x1;                           // 0000 0001 Ethernal Sync 1
            }

            if (_SpreadEventsActive != 0x00000000)
            {
                _eventData |= Spread();
            }

            return _eventData;
        }

        /// <summary>
        /// Countdown record for one event. Enabled decides whether Spread reports it, and
        /// RemainTicks decides how many more calls it stays listed.
        /// </summary>
        class EventSpread
        {
            public bool Enabled = true;
            public DataEvent Event
            {
                get; private set;
            } = DataEvent.None;
            public int RemainTicks
            {
                get; set;
            } = 0;

            public EventSpread(DataEvent Event, int RemainTicks)
            {
                this.Event = Event;
                this.RemainTicks = RemainTicks;
            }

            public override string ToString()
            {
                // Shows the event value as eight hex digits followed by the remaining ticks; value
                // 0x80 with 12 ticks gives "00000080  12".
                return ((int)Event).ToString("X8") + "  " + RemainTicks.ToString();
            }

            /// <summary>
            /// Counts one tick and reports expiry at zero or below.
            /// </summary>
            public bool Decrement()
            {
                RemainTicks--;
                return RemainTicks <= 0;
            }
            /// <summary>
            /// Resets the remaining count rather than adding to it.
            /// </summary>
            public void Extend(int RemainTicks)
            {
                this.RemainTicks = RemainTicks;
            }
        }
    }
}
