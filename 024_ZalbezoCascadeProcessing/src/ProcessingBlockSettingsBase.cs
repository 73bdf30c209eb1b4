using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing
{
    /// <summary>
    /// Base class for the processing block pipeline config/setting objects.
    /// The object holds user settings and creates the block engine.
    /// </summary>
    public abstract class ProcessingBlockSettingsBase
    {
        /// <summary>
        /// One entry per input port; the base class keeps only port 0.
        /// </summary>
        protected List<ProcessingBlockLabels> InputLabels;

        [XmlIgnore]
        public abstract string Description { get; }

        [XmlIgnore]
        public abstract bool HasIndicator { get; }

        [XmlIgnore]
        public abstract int MaxPortCount { get; }

        [XmlIgnore]
        public abstract bool HasOutput { get; }

        public abstract ProcessingBlockBase FromSettings(ICascadeProcessingServices services);

        public abstract bool Validate(out string msg);

        public abstract void SetDefaults();

        [XmlIgnore]
        protected ICascadeProcessingServices ProcessingServices { get; set; }

        public string Tag { get; set; }

        public int Id { get; set; }

        [Description("Number of active ports")]
        public int CurrPortCount { get; set; }

        [XmlIgnore]
        public bool IgnoreDataIndexMismatch { get; set; } = false;

        /// <summary>
        /// if true, the work method will be called by framework even when block state
        /// is in pause.
        /// </summary>
        public bool WorkDuringPauseAllowed { get; set; } = false;

        protected ProcessingBlockSettingsBase()
        {
            // MinPortCount is virtual, so this runs a subclass override before the subclass
            // constructor has run.
            CurrPortCount = MinPortCount;
            InputLabels = new List<ProcessingBlockLabels>();
        }

        /// <summary>
        /// Records the given services and creates the block engine
        /// from the settings.
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        public ProcessingBlockBase FromSettingsBase(ICascadeProcessingServices services)
        {
            // Services are stored before FromSettings so an engine created there can reach them
            // through ProcessingServices.
            ProcessingServices = services;
            return FromSettings(services);
        }

        [XmlIgnore] public virtual int MinPortCount => 1;

        public double InitialDataDiscardTime { get; set; }

        /// <summary>
        /// Start delay time (ms) from the start of the processing
        /// to start this particular block. Must greater than or
        /// equal to zero.
        /// </summary>
        public int StartDelay { get; set; }

        /// <summary>
        /// Default output labels is the same as the first input labels.
        /// OutputLabels = InputLabels[0];
        /// </summary>
        [XmlIgnore]
        public virtual ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (InputLabels.Any())
                {
                    // Returns a copy, so callers can change it without touching the stored input
                    // labels.
                    return new ProcessingBlockLabels(InputLabels[0]);
                }

                return null;
            }
        }

        /// <summary>
        /// For blocks with more than one input port (MaxPortCount > 1), override this.
        /// </summary>
        /// <param name="portNo"></param>
        /// <param name="labels"></param>
        /// <param name="reset">Set to true to indicate this is the first labels being provided. All ports get instructions to reset.</param>
        /// <returns></returns>
        public virtual bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            // Source blocks with no input ports take no labels.
            if (MaxPortCount <= 0)
                return false;

            // The port number and reset flag are ignored, and any earlier labels are replaced. The
            // return value is always false.
            InputLabels = labels != null
                ? new List<ProcessingBlockLabels> { new ProcessingBlockLabels(labels) }
                : new List<ProcessingBlockLabels>();

            return false;
        }

        public virtual ProcessingBlockLabels GetInputLabels(int portNo)
        {
            return InputLabels.Any() ? InputLabels[0] : null;
        }

        public virtual void CloneInputLabels(ProcessingBlockSettingsBase from)
        {
            var fromHisInp = from.InputLabels;
            InputLabels = new List<ProcessingBlockLabels>();
            foreach (var p in fromHisInp)
            {
                // Null entries stay null, so port positions keep their places.
                InputLabels.Add(p == null ? null : new ProcessingBlockLabels(p));
            }
        }

        public virtual CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            return new CascadeConnectionError() { AnyError = false, Message = "" };
        }

        /// <summary>
        /// Passes labels along a straight chain in list order: each block's output feeds port 0 of
        /// the next block.
        /// </summary>
        public static void PropagateLabels(List<ProcessingBlockSettingsBase> settings)
        {
            var last = settings.Count - 1;
            for (var i = 0; i < last; i++)
            {
                settings[i + 1].SetInputLabels(0, settings[i].OutputLabels, false);
            }
        }




    }
}
