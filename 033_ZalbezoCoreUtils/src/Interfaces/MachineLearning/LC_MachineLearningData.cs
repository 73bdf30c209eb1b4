/*
 * Holds the data exchanged with a multi-class classifier through binary files, and turns its
 * accuracy results into text. Training samples are written by
 * MultiClassClassificationData.Save2File and training options by
 * MultiClassTrainingOptions.SaveToBinaryFile. Classifier output is read back by
 * MultiClassClassificationOutput.FromFile, which passes each pairwise record to
 * SingleCombinationOutput.Deserialize. Each file starts with its own Int32 header constant, and
 * fields are read back in the same order they were written. CombinationResult and
 * ModelGenerationResult format pairwise and overall accuracies as percentages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Interfaces.MachineLearning
{
    [Serializable]
    public class CombinationResult
    {
        public CombinationResult()
        {
        }

        public int Score1 { get; set; }
        public int Score2 { get; set; }
        public double Accuracy { get; set; }

        public string GetMessage()
        {
            // Accuracy is a fraction scaled to a percentage: Score1 1, Score2 2 and Accuracy
            // 0.8567 give "1/2 Accuracy: 85.67%" followed by a newline.
            return Score1.ToString() + "/" + Score2.ToString() + " Accuracy: " + Math.Round(Accuracy * 100, 2) + "%\n";
        }
    }

    [Serializable]
    public class ModelGenerationResult
    {
        public ModelGenerationResult()
        {
        }

        public double OverallAccuracy { get; set; }
        public List<CombinationResult> CombinationResults { get; set; }

        public List<string> GetMessages()
        {
            // Produces one line per combination in list order, then the overall heading and
            // percentage; a null CombinationResults makes Select throw.
            var messages = CombinationResults.Select(stage => stage.GetMessage()).ToList();
            messages.Add("\nOverall Accuracy\n");
            messages.Add(Math.Round(OverallAccuracy * 100, 2) + "%\n");

            return messages;
        }

        private string GetScoreMessage(int score)
        {
            // Averages the accuracy of every pair that has the score on either side: pairs
            // (1,2,0.8) and (1,3,0.6) give 0.7, printed as "1 Accuracy: 70%". A score found in no
            // pair makes Average throw InvalidOperationException.
            double d = CombinationResults.Where(x => x.Score1 == score || x.Score2 == score).Average(x => x.Accuracy);
            return score + " Accuracy: " + Math.Round(d * 100, 2) + "%\n";
        }

        public ModelGenerationResult DeepCopy()
        {            
            // A new CombinationResult is built per entry, so the copy's list and items can be
            // changed without affecting this instance.
            return new ModelGenerationResult()
            {
                OverallAccuracy = OverallAccuracy,
                CombinationResults = CombinationResults.Select(x => new CombinationResult() 
                                     { Score1 = x.Score1, 
                                       Score2 = x.Score2, 
                                       Accuracy = x.Accuracy }).ToList()
            };
        }
    }

    public class MultiClassClassificationData
    {
        protected const int HEADER = 9834;

        public List<MultiClassClassificationElement> Epochs { get; set; }

        /// <summary>
        /// The layout is the header, the epoch count, the feature count taken from the first epoch,
        /// then each epoch's score and features. Every epoch must have that same feature count
        /// because the count is stored only once, and an empty Epochs list throws at Epochs[0].
        /// </summary>
        public virtual void Save2File(string filename)
        {
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                using (var bw = new BinaryWriter(fs))
                {
                    bw.Write(HEADER);
                    bw.Write(Epochs.Count);

                    bw.Write(Epochs[0].Features.Length);

                    foreach (var epoch in Epochs)
                    {
                        epoch.Serialize(bw);
                    }

                }
            }
        }

        public static MultiClassClassificationData GenerateRandoMultiClassClassificationData(int nclass, int nfeatures, int ndata)
        {
            Random r = new Random();

            var l = new List<MultiClassClassificationElement>(ndata);
            for (int i = 0; i < ndata; i++)
            {
                // r.Next(nclass + 1) yields 0 through nclass inclusive, so nclass 3 gives scores
                // 0, 1, 2 or 3, which are then cast to sbyte.
                l.Add(new MultiClassClassificationElement()
                {
                    Score = (sbyte)r.Next(nclass + 1),
                    Features = ArrayHelpers.Random1DSingleArr(nfeatures),
                });
            }

            return new MultiClassClassificationData()
            {
                Epochs = l
            };
        }
    }

    public class MultiClassClassificationElement
    {
        public sbyte Score { get; set; }
        public float[] Features { get; set; }

        /// <summary>
        /// Writes one sbyte score followed by four bytes per feature with no length prefix, so the
        /// reader must be given the feature count separately.
        /// </summary>
        public void Serialize(BinaryWriter bw)
        {
            bw.Write(Score);
            foreach (var val in Features)
            {
                bw.Write(val);
            }
        }

        /// <summary>
        /// Reads back what Serialize wrote. nfeatures must match the written count, otherwise
        /// reading drifts into the next element's bytes.
        /// </summary>
        public void DeSerialize(BinaryReader br, int nfeatures)
        {
            Score = br.ReadSByte();
            Features = new float[nfeatures];
            for (int i = 0; i < nfeatures; i++)
            {
                Features[i] = br.ReadSingle();
            }
        }
    }

    public class MultiClassClassificationOutput
    {
        public List<SingleCombinationOutput> Combinations { get; set; }

        public static MultiClassClassificationOutput FromFile(string filePath)
        {
            using (var fs = new FileStream(filePath, FileMode.Open))
            {
                using (var br = new BinaryReader(fs))
                {
                    int header = br.ReadInt32();
                    // A file without this header yields null instead of an exception, so callers
                    // must check the result.
                    if (header != 9835)
                    {
                        return null;
                    }

                    int nCombinations = br.ReadInt32();
                    // Zero or negative counts throw, unlike a wrong header, which returns null.
                    if (nCombinations <= 0)
                    {
                        throw new Exception("Number of combinations read from the MultiClassClassificationOutput file is: "
                            + nCombinations.ToString());
                    }

                    var combinations = new List<SingleCombinationOutput>(nCombinations);
                    for (int i = 0; i < nCombinations; i++)
                    {
                        combinations.Add(SingleCombinationOutput.Deserialize(br));
                    }

                    return new MultiClassClassificationOutput()
                    {
                        Combinations = combinations
                    };
                }
            }
        }

        /// <summary>
        /// Maps every label that appears as Label1 or Label2 to a dense index in ascending label
        /// order. For example, labels 5, -1, 3 and 5 become -1 to 0, 3 to 1 and 5 to 2.
        /// </summary>
        public Dictionary<sbyte, int> GetUniqueLabels()
        {
            var labelSet = new HashSet<sbyte>();
            foreach(var c in Combinations)
            {
                labelSet.Add(c.Label1);
                labelSet.Add(c.Label2);
            }

            var l = new List<sbyte>(labelSet);
            l.Sort();

            var labelDict = new Dictionary<sbyte, int>();
            int nx = 0;
            foreach(var label in l)
            {
                labelDict[label] = nx++;
            }

            return labelDict;
        }
    }

    [Serializable]
    public class MultiClassTrainingOptions
    {
        public int TimePerComparison { get; set; }
        public int MaximumNumberOfFeatures { get; set; }
        public MatlabSensitivityScheme SensitivityScheme { get; set; }
        public string RecycledClassifierPath { get; set; }
        public string ClassifierOutputPath { get; set; }

        /// <summary>
        /// Writes header 6745, the two paths, the feature limit and the sensitivity scheme as an
        /// Int32, in that order; TimePerComparison is not part of the file.
        /// </summary>
        public void SaveToBinaryFile(string optionsFilePath)
        {
            using (var fs = new FileStream(optionsFilePath, FileMode.Create))
            {
                using (var bw = new BinaryWriter(fs))
                {
                    bw.Write(6745);
                    bw.WriteASCIIString(RecycledClassifierPath);
                    bw.WriteASCIIString(ClassifierOutputPath);
                    bw.Write(MaximumNumberOfFeatures);
                    bw.Write((Int32)SensitivityScheme);
                }
            }
        }
    }

    public class SingleCombinationOutput
    {
        public sbyte Label1 { get; set; }
        public sbyte Label2 { get; set; }
        public double ClassLoss { get; set; }
        public Int16[] FeatureIndices { get; set; }
        public sbyte[] Sensitivities { get; set; }
        public sbyte[] Labels { get; set; }
        public Int32[] Scores { get; set; }

        /// <summary>
        /// The record layout is two label sbytes, a double class loss and an Int16 feature count.
        /// Next come that many Int16 indices and that many sbyte sensitivities, then an Int32 label
        /// count, that many sbyte labels and that many Int32 scores.
        /// </summary>
        public static SingleCombinationOutput Deserialize(BinaryReader reader)
        {
            //first get the 2 sbytes for labels
            sbyte label1 = reader.ReadSByte();
            sbyte label2 = reader.ReadSByte();

            //next get getDouble's for the class loss
            double classLoss = reader.ReadDouble();

            //Now get nfeatures
            Int16 nfeatures = reader.ReadInt16();

            //Now get feature indices and sensitivities
            Int16[] f_indices = new Int16[nfeatures];
            for (int i = 0; i < nfeatures; i++)
            {
                f_indices[i] = reader.ReadInt16();
            }

            // Sensitivities line up by position with f_indices because both are sized by the same
            // nfeatures. A negative count makes the array allocation throw.
            sbyte[] sensitivities = new sbyte[nfeatures];
            for (int i = 0; i < nfeatures; i++)
            {
                sensitivities[i] = reader.ReadSByte();
            }

            Int32 nlabels = reader.ReadInt32();

            //Now get nlabels and label ids
            sbyte[] labels = new sbyte[nlabels];
            for (int i = 0; i < nlabels; i++)
            {
                labels[i] = reader.ReadSByte();
            }

            //Now get nlabels and scores
            Int32[] scores = new Int32[nlabels];
            // Scores is parallel to labels, so scores[i] belongs to labels[i].
            for (int i = 0; i < nlabels; i++)
            {
                scores[i] = reader.ReadInt32();
            }

            return new SingleCombinationOutput()
            {
                Label1 = label1,
                Label2 = label2,
                ClassLoss = classLoss,
                FeatureIndices = f_indices,
                Labels = labels,
                Sensitivities = sensitivities,
                Scores = scores
            };
        }
    }
}
