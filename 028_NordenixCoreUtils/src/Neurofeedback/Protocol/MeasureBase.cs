/*
 * Defines what every protocol measure shares: a training direction, a Type that subclasses
 * override, and hooks for availability, summary, validation and serialization.
 * ElementChildSerialize writes Type as an int and then Uptrain, then calls the subclass's
 * MeasureChildSerialize, so each subclass writes only its own fields. Subclasses build IsAvailable
 * on either SitesAvailable, which matches channel names, or SourceReconstructionAvailable, which
 * only counts input channels. The XmlInclude attributes let XML serialization handle the listed
 * subclasses through a MeasureBase reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Zalbezo.Common.DataTypes.Results;
using Newtonsoft.Json;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// Base class of the measures within a feedback package. The binary stream holds the common
    /// element header, then Type and Uptrain, then the measure's own fields.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SurfaceBandPower)), XmlInclude(typeof(SurfacePowerRatio)), XmlInclude(typeof(SurfaceConnectivity))]
    [XmlInclude(typeof(SourceBandPower)), XmlInclude(typeof(SourcePowerRatio)), XmlInclude(typeof(SourceConnectivity))]
    [XmlInclude(typeof(PACMeasure)), XmlInclude(typeof(SurfaceSlowActivity)), XmlInclude(typeof(SourceSlowActivity))]
    public abstract class MeasureBase : ProtocolElementBase
    {
        /// <summary>
        /// Source reconstruction needs at least this many input channels.
        /// </summary>
        public const int MinSourceChannelCount = 14;

        /// <summary>
        /// Stays None unless a subclass overrides it; the value is written into the stream and
        /// decides IsSourceType.
        /// </summary>
        public virtual MeasureType Type => MeasureType.None;

        /// <summary>
        /// True trains the measure up, false trains it down.
        /// </summary>
        public bool Uptrain { get; set; }

        [JsonIgnore]
        public virtual bool ContainsRuntimeParameters => false;

        /// <summary>
        /// Counts PAC among the source-based types; FeedbackPackage uses this to mark a whole
        /// package as source-based.
        /// </summary>
        [JsonIgnore]
        public bool IsSourceType => Type == MeasureType.SourceBandPower || Type == MeasureType.SourcePowerRatio
            || Type == MeasureType.SourceConnectivity || Type == MeasureType.PAC || Type == MeasureType.SourceSlowActivity;

        public abstract Result IsAvailable(int sRate, List<string> inputChannelNames);

        public virtual string GetMeasureInfo() => string.Empty;

        public virtual string GetSummary()
        {
            return "  Training: " + (Uptrain ? "Uptrain" : "Down-train") + Environment.NewLine;
        }

        /// <summary>
        /// Starts successful with empty Information, so overrides can append messages and clear
        /// IsSuccessful.
        /// </summary>
        public virtual Result Validate()
        {
            var result = new Result { IsSuccessful = true, Information = string.Empty };
            if (string.IsNullOrEmpty(Name))
            {
                result.Information += "Measure name can not be empty. ";
                result.IsSuccessful = false;
            }
            return result;
        }

        protected override void ElementChildSerialize(BinaryWriter writer)
        {
            writer.Write((int)Type);
            writer.Write(Uptrain);
            MeasureChildSerialize(writer);
        }

        protected abstract void MeasureChildSerialize(BinaryWriter writer);

        /// <summary>
        /// 13 channels fail and 14 or more pass.
        /// </summary>
        protected static bool IsSourceTypeAvailable(int nChannels)
        {
            return nChannels >= MinSourceChannelCount;
        }

        protected static Result SourceReconstructionAvailable(int nChannels)
        {
            var result = new Result { IsSuccessful = IsSourceTypeAvailable(nChannels) };
            if (!result.IsSuccessful)
            {
                result.Information = $"Source reconstruction requires at least {MinSourceChannelCount} channels, but only {nChannels} were provided.";
            }
            return result;
        }

        /// <summary>
        /// Every site must be among the input channel names (exact, case-sensitive match).
        /// </summary>
        protected Result SitesAvailable(IEnumerable<string> sites, List<string> inputChannelNames)
        {
            // Nothing removes duplicates here, so a site that is listed twice and missing is named
            // twice in the message; an empty site list passes.
            var notfound = sites.Where(site => !inputChannelNames.Contains(site)).ToList();
            var result = new Result { IsSuccessful = !notfound.Any() };
            if (!result.IsSuccessful)
            {
                result.Information = " Measure Name: " + Name + ", Missing channels: " + string.Join(", ", notfound);
            }
            return result;
        }
    }
}
