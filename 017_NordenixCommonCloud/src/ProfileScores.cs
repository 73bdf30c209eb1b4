/*
 * Holds a double score and a message string per profile, plus Alzheimer, FTD and estimated age.
 * The class reads and writes them in a fixed binary layout and looks up a score by assistant type.
 * Serialize and Deserialize walk the same eleven message/score pairs in the same order. Any
 * reorder or insertion must change both methods together, or previously written streams stop
 * matching.
 */
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace Nordenix.Common.Cloud
{
    public class ProfileScores : IExternalSerializable
    {
        /// <summary>
        /// Static lookup built once and shared by all instances. It covers the eight assistant
        /// types only, so Alzheimer, FTD and EstimatedAge cannot be reached through it. The
        /// selectors return double? although the properties are double; the values lift implicitly
        /// and are never null.
        /// </summary>
        private static readonly Dictionary<NFProfileAssistantType, Func<ProfileScores, double?>> ScoreSelectors = new()
        {
            [NFProfileAssistantType.Degenerative] = s => s.DegenerativeScore,
            [NFProfileAssistantType.Mood] = s => s.MoodScore,
            [NFProfileAssistantType.TBI] = s => s.TBIScore,
            [NFProfileAssistantType.PTSD] = s => s.PTSDScore,
            [NFProfileAssistantType.ADHD] = s => s.ADHDScore,
            [NFProfileAssistantType.Developmental] = s => s.DevelopmentalScore,
            [NFProfileAssistantType.Substance] = s => s.SubstanceScore,
            [NFProfileAssistantType.Personality] = s => s.PersonalityScore,
        };
        public double AlzheimerScore { get; set; }
        public string AlzheimerMessage { get; set; }
        public double FTDScore { get; set; }
        public string FTDMessage { get; set; }
        public double DegenerativeScore { get; set; }
        public string DegenerativeMessage { get; set; }
        public double TBIScore { get; set; }
        public string TBIMessage { get; set; }
        public double MoodScore { get; set; }
        public string MoodMessage { get; set; }
        public double PTSDScore { get; set; }
        public string PTSDMessage { get; set; }
        public double DevelopmentalScore { get; set; }
        public string DevelopmentalMessage { get; set; }
        public double ADHDScore { get; set; }
        public string ADHDMessage { get; set; }
        public double SubstanceScore { get; set; }
        public string SubstanceMessage { get; set; }
        public double PersonalityScore { get; set; }
        public string PersonalityMessage { get; set; }
        public double EstimatedAge { get; set; }
        public string EstimatedAgeMessage { get; set; }

        /// <summary>
        /// Layout: eleven pairs of (message via ExternalSerializationHelper, then 8-byte double),
        /// in this order: Alzheimer, FTD, Degenerative, TBI, Mood, PTSD, Developmental, ADHD,
        /// Substance, Personality, EstimatedAge. Within each pair the message precedes the score,
        /// the reverse of the property declaration order.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            ExternalSerializationHelper.SerializeString(writer, this.AlzheimerMessage);
            // BinaryWriter.Write(double) emits exactly 8 bytes, which Deserialize reads back with
            // ReadDouble.
            writer.Write(this.AlzheimerScore);

            ExternalSerializationHelper.SerializeString(writer, this.FTDMessage);
            writer.Write(this.FTDScore);

            ExternalSerializationHelper.SerializeString(writer, this.DegenerativeMessage);
            writer.Write(this.DegenerativeScore);

            ExternalSerializationHelper.SerializeString(writer, this.TBIMessage);
            writer.Write(this.TBIScore);

            ExternalSerializationHelper.SerializeString(writer, this.MoodMessage);
            writer.Write(this.MoodScore);

            ExternalSerializationHelper.SerializeString(writer, this.PTSDMessage);
            writer.Write(this.PTSDScore);

            ExternalSerializationHelper.SerializeString(writer, this.DevelopmentalMessage);
            writer.Write(this.DevelopmentalScore);

            ExternalSerializationHelper.SerializeString(writer, this.ADHDMessage);
            writer.Write(this.ADHDScore);

            ExternalSerializationHelper.SerializeString(writer, this.SubstanceMessage);
            writer.Write(this.SubstanceScore);

            ExternalSerializationHelper.SerializeString(writer, this.PersonalityMessage);
            writer.Write(this.PersonalityScore);

            // EstimatedAge is the last pair. Anything appended after it must also be read after
            // EstimatedAge in Deserialize.
            ExternalSerializationHelper.SerializeString(writer, this.EstimatedAgeMessage);
            writer.Write(this.EstimatedAge);
        }

        /// <summary>
        /// Exact mirror of Serialize, consuming each message and then its score. If the stream ends
        /// early, BinaryReader.ReadDouble throws EndOfStreamException, and the object is left
        /// partly overwritten.
        /// </summary>
        public void Deserialize(BinaryReader stream)
        {
            this.AlzheimerMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.AlzheimerScore = stream.ReadDouble();

            this.FTDMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.FTDScore = stream.ReadDouble();

            this.DegenerativeMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.DegenerativeScore = stream.ReadDouble();

            this.TBIMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.TBIScore = stream.ReadDouble();

            this.MoodMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.MoodScore = stream.ReadDouble();

            this.PTSDMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.PTSDScore = stream.ReadDouble();

            this.DevelopmentalMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.DevelopmentalScore = stream.ReadDouble();

            this.ADHDMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.ADHDScore = stream.ReadDouble();

            this.SubstanceMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.SubstanceScore = stream.ReadDouble();

            this.PersonalityMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.PersonalityScore = stream.ReadDouble();

            this.EstimatedAgeMessage = ExternalSerializationHelper.DeserializeString(stream);
            this.EstimatedAge = stream.ReadDouble();
        }

        /// <summary>
        /// For example, Mood returns MoodScore, which is 0.0 if it was never set, since double
        /// defaults to zero. A type with no selector throws rather than returning null, so a
        /// returned value is never null.
        /// </summary>
        public double? GetScoreByNFProfileAssistantType(NFProfileAssistantType type)
        {
            if (ScoreSelectors.TryGetValue(type, out var selector))
            {
                return selector(this);
            }

            // Reached for any enum value outside the eight keys of ScoreSelectors, including
            // Alzheimer-style scores that have no assistant type.
            throw new NotImplementedException();
        }
    }
}
