/*
 * Generates blocks of synthetic samples for channels keyed by UID and returns each channel's
 * block, optionally combined with a reference channel. SignalParameters holds one channel's
 * waveform settings plus its running phase x and sample counter. Both persist between calls, so
 * successive blocks continue where the previous one stopped. SignalGenerator keeps these in a list
 * with an index table rebuilt on each add. Generate(Count) must run before GetData, which reads
 * the arrays it fills and returns either a new combined array or the channel's own buffer.
 */
using System;
using System.Collections.Generic;
using Ralvidor.Essentials;

namespace Ralvidor.Essentials
{
    /// <summary>
    /// One channel's waveform and generation state; both constructors start x and Count at zero,
    /// PeriodShiftPercent at 0 and PeriodShiftDirection at 1, so a sweep begins at Frequency1 and
    /// moves toward Frequency2.
    /// </summary>
    public class SignalParameters
    {
        public UID uid;
        public SignalForm Form;
        /// <summary>
        /// Frequency1 sets the phase step for every periodic form; Frequency2 is read only by the
        /// variable Sin form, which sweeps the step between the two.
        /// </summary>
        public double Frequency1;
        public double Frequency2;
        public double Amp;
        public double Shift;
        /// <summary>
        /// Running phase in radians, advanced by the period step after each generated sample and
        /// kept across Generate calls.
        /// </summary>
        public double x;
        /// <summary>
        /// Sample counter used by the Delta form to place one pulse every SamplingFrequency /
        /// Frequency1 samples.
        /// </summary>
        public int Count;
        public bool Variable;

        /// <summary>
        /// Position of the variable Sin sweep, 0 at Frequency1 and 1 at Frequency2;
        /// PeriodShiftDirection is +1 while it rises and -1 while it falls.
        /// </summary>
        public double PeriodShiftPercent;
        public int PeriodShiftDirection;

        /// <summary>
        /// Output buffer written by Generate; it is reallocated only when the requested count
        /// changes, so an array returned earlier by GetData can be overwritten by the next block.
        /// </summary>
        public double[] data = null;
        /// <summary>
        /// Uses the one frequency for both Frequency1 and Frequency2, so a variable sweep would
        /// have no range to move across.
        /// </summary>
        public SignalParameters(UID uid, SignalForm Form, double Frequency, double Amp, double Shift = 0, bool Variable = false)
        {
            this.uid = uid;
            this.Form = Form;
            this.Frequency1 = Frequency;
            this.Frequency2 = Frequency;
            this.Amp = Amp;
            this.Shift = Shift;
            this.x = 0;
            this.Count = 0;
            PeriodShiftPercent = 0;
            PeriodShiftDirection = 1;
            this.Variable = Variable;
        }

        public SignalParameters(UID uid, SignalForm Form, double Frequency1, double Frequency2, double Amp, double Shift = 0, bool Variable = false)
        {
            this.uid = uid;
            this.Form = Form;
            this.Frequency1 = Frequency1;
            this.Frequency2 = Frequency2;
            this.Amp = Amp;
            this.Shift = Shift;
            this.x = 0;
            this.Count = 0;
            PeriodShiftPercent = 0;
            PeriodShiftDirection = 1;
            this.Variable = Variable;
        }

        public double GetPeriod1(double SamplingFrequency)
        {
            return GetPeriod(Frequency1, SamplingFrequency);
        }
        public double GetPeriod2(double SamplingFrequency)
        {
            return GetPeriod(Frequency2, SamplingFrequency);
        }

        /// <summary>
        /// Phase step in radians per sample, 2π·Freq/SamplingFrequency; Freq 50 with
        /// SamplingFrequency 1000 gives about 0.314, one full cycle every 20 samples.
        /// </summary>
        public static double GetPeriod(double Freq, double SamplingFrequency)
        {
            return Math.PI * 2 * Freq / SamplingFrequency;
        }

    }
    public class SignalGenerator
    {
        /// <summary>
        /// Channels in insertion order; IndexList maps (int)uid to a position in plist, with -1 for
        /// absent uids, and stays null until the first add.
        /// </summary>
        List<SignalParameters> plist;
        int[] IndexList;

        /// <summary>
        /// Uses IndexList once it is built and a linear search before that; returns null for an
        /// unknown uid or one beyond the table. With duplicate uids the table points at the last
        /// added entry.
        /// </summary>
        SignalParameters GetSignalParameters(UID uid)
        {
            if (IndexList != null)
            {
                int index = (int)uid;
                if (index >= 0 && index < IndexList.Length)
                {
                    int sindex = IndexList[index];
                    if (sindex >= 0 && sindex < plist.Count)
                        return plist[sindex];
                }
            }
            else 
            {
                foreach (SignalParameters p in plist)
                    if (p.uid == uid)
                        return p; 
            }
            return null;
        }

        /// <summary>
        /// Shared random source for the Random, variable Impulse and RandomEvent forms; Count holds
        /// the block length of the latest Generate call.
        /// </summary>
        Random rnd = null;
        double SamplingFrequency = 0;
        int Count = 0;
        public SignalGenerator(double SamplingFrequency)
        {
            this.SamplingFrequency = SamplingFrequency;
            plist = new List<SignalParameters>();
            rnd = new Random();
        }

        /// <summary>
        /// Rebuilds IndexList from scratch, sized to the largest uid value present but never
        /// smaller than (int)UID.RF + 1. Every slot starts at -1 and is filled in list order, so a
        /// later duplicate overwrites an earlier one.
        /// </summary>
        void RecalcualteIndices()
        {
            if (plist == null)
                return;

            if (plist.Count == 0)
                return;

            UID MaxUID = UID.RF;
            foreach (SignalParameters p in plist)
            {
                if ((int)p.uid > (int)MaxUID)
                    MaxUID = p.uid;
            }
             
            int count = (int)MaxUID + 1;
            if (count > 0)
            {
                IndexList = new int[count];
                for (int i = 0; i < IndexList.Length; i++) 
                    IndexList[i] = -1;
                for (int i = 0; i < plist.Count; i++)
                    IndexList[(int)plist[i].uid] = i;
            }
        }

        public void AddSignalParameters(SignalParameters Params)
        {
            plist.Add(Params);
            RecalcualteIndices();
        }

        /// <summary>
        /// Builds a fixed-frequency channel with Variable false.
        /// </summary>
        public void AddSignalParameters(UID uid, SignalForm Form, double Frequency, double Amp, double Shift)
        {
            AddSignalParameters(new SignalParameters(uid, Form, Frequency, Amp, Shift, false)); 
        }

        /// <summary>
        /// Marks the channel Variable and returns it so the caller can adjust its sweep fields.
        /// </summary>
        public SignalParameters AddSignalParameters(UID uid, SignalForm Form, double Frequency1, double Frequency2, double Amp, double Shift)
        {
            SignalParameters p = new SignalParameters(uid, Form, Frequency1, Frequency2, Amp, Shift, true);
            AddSignalParameters(p);
            return p;
        }

        /// <summary>
        /// Fills each channel's data with Count new samples. Each periodic form samples its
        /// waveform at the current phase and then advances x, so consecutive blocks join without a
        /// phase jump.
        /// </summary>
        public void Generate(int Count)
        {
            this.Count = Count;
            bool Ini = true;

            foreach (SignalParameters p in plist)
            {
                double Period = p.GetPeriod1(SamplingFrequency);

                // Reuses the buffer when the length matches, so repeated calls of the same size
                // allocate nothing.
                if (p.data == null || p.data.Length != Count)
                    p.data = new double[Count];

                switch (p.Form)
                {
                    case SignalForm.None:
                        for (int i = 0; i < Count; i++)
                        {
                            p.data[i] = 0;
                        }
                        break;
                    case SignalForm.Level:
                        for (int i = 0; i < Count; i++)
                        {
                            p.data[i] = p.Amp;
                        }
                        break;
                    case SignalForm.Sin:
                        if (!p.Variable)
                        {
                            for (int i = 0; i < Count; i++)
                            {
                                // V = Amp·sin(x) + Shift, so the output spans Shift - Amp to Shift
                                // + Amp.
                                double V = p.Amp * Math.Sin(p.x);
                                if (Ini) p.x += Period;
                                V += p.Shift;
                                p.data[i] = V;
                            }
                        }
                        else
                        {
                            double Period2 = p.GetPeriod2(SamplingFrequency);
                            for (int i = 0; i < Count; i++)
                            {
                                double V = p.Amp * Math.Sin(p.x);
                                if (Ini) 
                                {
                                    // The step is interpolated linearly, NP = Period + (Period2 -
                                    // Period)·PeriodShiftPercent. The percent moves by 0.0007 per
                                    // sample and reverses after crossing 1 or dropping below 0.
                                    // One sweep from Frequency1 to Frequency2 therefore takes
                                    // about 1429 samples, and the frequency then sweeps back.
                                    double NP = (Period2 - Period) * p.PeriodShiftPercent + Period;
                                    if (p.PeriodShiftDirection > 0)
                                    {
                                        p.PeriodShiftPercent += 0.0007;
                                        if (p.PeriodShiftPercent >= 1) p.PeriodShiftDirection = -1;
                                    }
                                    else
                                    {
                                        p.PeriodShiftPercent -= 0.0007;
                                        if (p.PeriodShiftPercent < 0) p.PeriodShiftDirection = 1;
                                    }
                                    p.x += NP;
                                }
                                V += p.Shift;
                                p.data[i] = V;
                            }
                        }
                        break;
                    case SignalForm.Square:
                        for (int i = 0; i < Count; i++)
                        {
                            // Only the sign of cos(x) matters: non-negative gives +Amp and
                            // negative gives -Amp, so the wave is high for the half cycle centred
                            // on each multiple of 2π.
                            double V = Math.Cos(p.x) * 10;
                            if (Ini) p.x += Period;
                            if (V >= 0) V = p.Amp; else V = -p.Amp;
                            p.data[i] = V;
                        }
                        break;
                    case SignalForm.Triangle:
                        break;
                    case SignalForm.Impulse:
                        if (!p.Variable)
                        {
                            for (int i = 0; i < Count; i++)
                            {
                                // cos(x)·10 > 9.8 means cos(x) > 0.98, which holds for about ±0.2
                                // rad around each cycle start. That gives a short pulse of height
                                // Amp once per period and 0 elsewhere.
                                double V = Math.Cos(p.x) * 10;
                                if (V > 9.8) V = p.Amp; else V = 0;
                                if (Ini) p.x += Period;
                                p.data[i] = V;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < Count; i++)
                            {
                                double V = Math.Cos(p.x) * 10;
                                // The variable form narrows the pulse to cos(x) > 0.99. It adds dd
                                // = (Next(1000) - 500)/5, between -100 and 99.8, to every sample,
                                // pulse or not.
                                if (V > 9.9) V = p.Amp; else V =  0;
                                double dd = (rnd.Next(1000) - 500.0) / 5.0;
                                V += dd;
                                double dx = 0;
                                if (Ini) p.x += Period + dx;
                                p.data[i] = V;
                            }
                        }
                        break;
                    case SignalForm.Saw:
                        break;
                    case SignalForm.WideImpulse:
                        break;
                    case SignalForm.PositiveImpulse:
                        for (int i = 0; i < Count; i++)
                        {
                            // sin(x) > 0.8 holds for roughly 0.93 to 2.21 rad of each cycle, where
                            // the output is 2·Amp passed through float; elsewhere it is 0.
                            double V = Math.Sin(p.x) * 10;
                            if (V > 8f) V = (float)(p.Amp * 2); else V = 0;
                            if (Ini) p.x += Period;
                            p.data[i] = V;
                        }
                        break;
                    case SignalForm.Mixture:
                        break;
                    case SignalForm.Random:
                        for (int i = 0; i < Count; i++)
                        {
                            // Integer values from -Amp up to Amp - 1, with Amp·2 truncated to int;
                            // Amp 10 gives -10 through 9.
                            double V = (rnd.Next((int)(p.Amp * 2)) - p.Amp);
                            p.data[i] = V;
                        }
                        break;
                    case SignalForm.Delta:
                        for (int i = 0; i < Count; i++)
                        {
                            double V = Math.Cos(p.x) * 1000;
                            // Emits Amp when the counter is 0 and 0 otherwise; the counter wraps
                            // once it reaches SamplingFrequency / Frequency1, so 1000 / 100 gives
                            // one Amp sample every 10 samples.
                            if (p.Count == 0) V = (float)p.Amp; else V = 0;
                            p.Count++;
                            if (p.Count >= (SamplingFrequency / p.Frequency1)) p.Count = 0;
                            if (Ini) p.x += Period;
                            p.data[i] = V;
                        }
                        break;
                    case SignalForm.RandomDelta:
                        break;
                    case SignalForm.RandomEvent:
                        for (int i = 0; i < Count; i++)
                        {
                            // Each sample is an event with probability 1/150. An event stores
                            // Next(65536) cast to short, so draws up to 32767 stay positive and
                            // larger ones wrap to -32768 through -1.
                            if (rnd.Next(150) == 5)
                            {
                                double V = (short)rnd.Next(65536);
                                p.data[i] = V;
                            }
                            else p.data[i] = 0;
                        }
                        break;

                    default:
                        for (int i = 0; i < Count; i++)
                        {
                            p.data[i] = 0;
                        }
                        break;
                }
            }
        }
        enum RefProcessMode
        {
            None,
            Add,
            Substruct,
            Generated
        }
        /// <summary>
        /// Returns null for an unknown uid. The reference uid comes from
        /// ReferentForge.GetReferentChannelUID. AADIFF uses the A1_ACT block for Left alignment and
        /// A2_ACT for Right, AARF uses (A1_ACT - A2_ACT)/2, and any other uid uses that channel's
        /// block.
        /// </summary>
        public double[] GetData(UID uid, GenericAlign Align = GenericAlign.None, ReferentOperationMode RefMode = ReferentOperationMode.Unassigned)
        {
            SignalParameters sp = GetSignalParameters(uid);

            if (sp == null) return null;
            // Subtraction is the default whenever a reference array is found.
            RefProcessMode ProcessMode = RefProcessMode.Substruct;
            double[] refarr = null;

            if (RefMode != ReferentOperationMode.Unassigned)
            {
                UID refuid = ReferentForge.GetReferentChannelUID(uid, Align, RefMode);
                if (refuid != UID.NOP)
                {
                    if (refuid == UID.AADIFF)
                    {
                        if (Align == GenericAlign.Left)
                        {
                            SignalParameters sp1 = GetSignalParameters(UID.A1_ACT);
                            if (sp1 != null) refarr = sp1.data;
                            ProcessMode = RefProcessMode.Substruct;
                        }
                        else if (Align == GenericAlign.Right)
                        {
                            SignalParameters sp2 = GetSignalParameters(UID.A2_ACT);
                            if (sp2 != null) refarr = sp2.data;
                            ProcessMode = RefProcessMode.Substruct;
                        }
                    }
                    else if (refuid == UID.AARF)
                    {
                        SignalParameters sp1 = GetSignalParameters(UID.A1_ACT);
                        SignalParameters sp2 = GetSignalParameters(UID.A2_ACT);
                        if (sp1 != null && sp2 != null)
                        {
                            // Takes the length from A1_ACT and reads A2_ACT at the same indices,
                            // so both blocks must be at least that long; this holds when both were
                            // filled by the same Generate call.
                            int count = sp1.data.Length;
                            refarr = new double[count];
                            for (int i = 0; i < count; i++) refarr[i] = (sp1.data[i] - sp2.data[i]) / 2;
                        }
                    }
                    else
                    {
                        SignalParameters sp1 = GetSignalParameters(refuid);
                        if (sp1 != null) refarr = sp1.data;

                    }
                }
                // A channel referenced to itself gets mode None, which copies its data unchanged
                // into a new array.
                if (refuid == uid) ProcessMode = RefProcessMode.None;
                // Requesting AADIFF itself replaces the output with A1_ACT - A2_ACT. Mode
                // Generated copies that difference and ignores the channel's own samples, and both
                // A1_ACT and A2_ACT must exist. A1 = [3, 5] and A2 = [1, 1] give [2, 4].
                if (uid == UID.AADIFF)
                {
                    SignalParameters sp1 = GetSignalParameters(UID.A1_ACT);
                    refarr = new double[sp1.data.Length];
                    for (int i = 0; i < sp.data.Length; i++)
                    {
                        refarr[i] = sp1.data[i];
                    }
                    ProcessMode = RefProcessMode.Substruct;

                    SignalParameters sp2 = GetSignalParameters(UID.A2_ACT);
                    for (int i = 0; i < sp.data.Length; i++)
                    {
                        refarr[i] = refarr[i] - sp2.data[i];
                    }
                    ProcessMode = RefProcessMode.Generated;
                }
            }
            if (sp == null)
            {
                sp = new SignalParameters(UID.NOP, SignalForm.None, 0, 0, 0, false);
                sp.data = new double[Count];
            }

            // A non-empty reference yields a new array of the channel's length; data [5, 7] minus
            // reference [1, 2] gives [4, 5]. Without a reference the channel's own buffer is
            // returned, which the next Generate overwrites.
            if (refarr != null && refarr.Length != 0)
            {
                double[] newarray = new double[sp.data.Length];
                if (ProcessMode == RefProcessMode.Substruct) for (int i = 0; i < sp.data.Length; i++) newarray[i] = sp.data[i] - refarr[i];
                else if (ProcessMode == RefProcessMode.Add) for (int i = 0; i < sp.data.Length; i++) newarray[i] = sp.data[i] + refarr[i];
                else if (ProcessMode == RefProcessMode.Generated) for (int i = 0; i < sp.data.Length; i++) newarray[i] = refarr[i];
                else for (int i = 0; i < sp.data.Length; i++) newarray[i] = sp.data[i];
                return newarray;
            }
            else return sp.data;
        }
    }
}
