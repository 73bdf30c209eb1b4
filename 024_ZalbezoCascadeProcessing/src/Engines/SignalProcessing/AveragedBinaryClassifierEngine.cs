/*
 * Extends the per-epoch binary classifier by pooling several epochs into one output. Each chunk
 * goes through the base class's epoch buffer. When an epoch completes, it is stored either as an
 * artifact, if tracking is on and the amplitude tracker flagged something, or as a classified
 * result with its features. After NEpochs2Average epochs, the clean ones are combined into one
 * column: the percentage of positive scores, then the mean of each feature. The pool then starts
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Artifact;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;


namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class AveragedBinaryClassifierEngine:BinaryClassifierEngine
    {
        /// <summary>
        /// Outcome of one epoch. Artifact epochs carry only ArtifactInfo, so Score stays false and
        /// Features stays null.
        /// </summary>
        private class SingleEpochResult
        {
            public ArtifactInfo ArtifactInfo { get; set; }
            public bool Score { get; set; }
            public float[] Features { get; set; }
        }


        private List<SingleEpochResult>  _epochResults;
        private AmplitudeTracker _amplitudeTracker;
        private List<ArtifactInfo[]> _artifactInfos;

        public AveragedBinaryClassifierEngine(AveragedBinaryClassifierSettings settings, IBinaryClassifier classifier)
            :base(settings, classifier)
        {
            _epochResults = new List<SingleEpochResult>(settings.NEpochs2Average);
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            double[,] data = inputData[0];
            AveragedBinaryClassifierSettings settings = (AveragedBinaryClassifierSettings)Settings;
            
            // The first chunk goes to the tracker's constructor rather than to
            // TickForMarkingArtifacts, so no artifact marks are added for it.
            if (CheckFirstDataReceived(data))
            {
                int dataRate = (int)InputMetaData[0].ProcMetaData.DataRate;
                if (settings.TrackArtifact)
                {
                    _amplitudeTracker = new AmplitudeTracker(dataRate, data, 3);
                    _artifactInfos = new List<ArtifactInfo[]>(ChunksPerEpoch);
                }
            }
            else
            {
                if (settings.TrackArtifact)
                    _artifactInfos.Add(_amplitudeTracker.TickForMarkingArtifacts(data));
            }

            float[] features = TickFeatureCalculation(data);
            // Null means the epoch buffer has not filled in this chunk, so nothing is emitted.
            if (features == null)
                return null;

            // Marks from all chunks of the epoch are reduced to one. The list is then reset for
            // the next epoch whether or not tracking is on.
            ArtifactInfo epochArtifactInfo = settings.TrackArtifact ? _artifactInfos.SelectMostImportantArtifactInfo() : ArtifactInfo.NoArtifact;
            _artifactInfos = new List<ArtifactInfo[]>(ChunksPerEpoch);

            if (epochArtifactInfo != ArtifactInfo.NoArtifact)
            {
                _epochResults.Add(new SingleEpochResult()
                {
                    ArtifactInfo = epochArtifactInfo
                });
               
            }
            else
            {
                bool score = Classifier.Classify(features);

                _epochResults.Add(new SingleEpochResult()
                {
                    Score = score,
                    Features = features,
                    ArtifactInfo = ArtifactInfo.NoArtifact
                });

            }
            


            // Artifact epochs count toward NEpochs2Average, even though they are left out of the
            // average.
            if (_epochResults.Count >= settings.NEpochs2Average)
            {
                double[,] averagedFeatures = _averageEpochResults();
                _epochResults = new List<SingleEpochResult>(settings.NEpochs2Average);
                return averagedFeatures;
            }
            else
            {
                return null;
            }

        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            // One result is output per NEpochs2Average epochs, not per epoch.
            MetaDataEventArgs metaData = base.GenerateMetaData();
            metaData.ProcMetaData.DataRate /= ((AveragedBinaryClassifierSettings)Settings).NEpochs2Average;
            return metaData;
        }

        /// <summary>
        /// Only artifact-free epochs are used, both for the score percentage and for the features.
        /// Example: 5 epochs with one artifact and 3 of the 4 clean ones scored true give row 0 =
        /// round(100*3/4) = 75, followed by the feature means in rows 1..n.
        /// </summary>
        private double[,] _averageEpochResults()
        {
            var allFeatures = new List<float[]>(_epochResults.Count);            

            int scoreSum = 0;

            foreach (SingleEpochResult eResult in _epochResults)
            {
                if (eResult.ArtifactInfo == ArtifactInfo.NoArtifact)
                {
                    allFeatures.Add(eResult.Features);
                    if (eResult.Score)
                        scoreSum++;
                }
            }

            // The result has one value per feature index, and its length sets the number of output
            // rows after the score row.
            float[] averaged = allFeatures.Average();
            int nFeatures = averaged.Length;
            var averagedOutput = new double[nFeatures + 1, 1];
            averagedOutput[0, 0] = Math.Round(100*(double)scoreSum/allFeatures.Count);

            for (int i = 0; i < nFeatures; i++)
            {
                averagedOutput[i + 1, 0] = averaged[i];
            }
                

            return averagedOutput;
        }
    }
}
