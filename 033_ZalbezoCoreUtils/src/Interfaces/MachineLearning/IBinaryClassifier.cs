/*
 * Loads a model from a path, then returns a bool for each float feature vector.
 */
namespace Zalbezo.CoreUtils.Interfaces.MachineLearning
{
    public interface IBinaryClassifier
    {
        void Load(string modelpath);
        bool Classify(float[] features);
    }
}
