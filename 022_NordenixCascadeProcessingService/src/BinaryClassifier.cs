#nullable disable
using Microsoft.ML;
using Microsoft.ML.Data;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;

namespace Nordenix.CascadeProcessingServices
{
    /// <summary>
    /// Binary classifier over a model saved as *.zip (an ML.NET model with a "Features" vector input and a
    /// "PredictedLabel" output); the feature count is taken from the model.
    /// </summary>
    public class BinaryClassifier : IBinaryClassifier
    {
        public class ModelInput
        {
            public float[] Features { get; set; }
        }

        public class ModelOutput
        {
            public bool PredictedLabel { get; set; }
        }

        private readonly MLContext _mlContext = new MLContext();
        private PredictionEngine<ModelInput, ModelOutput> _predictionEngine;

        public void Load(string modelpath)
        {
            var model = _mlContext.Model.Load(modelpath, out var inputSchema);
            var inputDefinition = SchemaDefinition.Create(typeof(ModelInput));
            inputDefinition[nameof(ModelInput.Features)].ColumnType = inputSchema[nameof(ModelInput.Features)].Type;
            _predictionEngine = _mlContext.Model.CreatePredictionEngine<ModelInput, ModelOutput>(model, inputSchemaDefinition: inputDefinition);
        }

        public bool Classify(float[] features)
        {
            return _predictionEngine.Predict(new ModelInput { Features = features }).PredictedLabel;
        }
    }
}
