/*
 * JSON-bindable settings for z-score calculation. With Json.NET, properties marked
 * Required.Default may be absent from the input and then keep their default values.
 */
using Newtonsoft.Json;

namespace Nordenix.CoreUtils.ZScoreProcessing {
    public class ZScoreCalculationSettingsBase {
        [JsonProperty(Required = Required.Default)]
        public ZScoreCorrectionMethod CorrectionMethod { get; set; }

        [JsonProperty(Required = Required.Default)]
        public double ZScoreRange { get; set; }

        [JsonProperty(Required = Required.Default)]
        public bool UseNFGenderAwareFitStats { get; set; } = false;
    }

	public class ZScoreCalculationSettings : ZScoreCalculationSettingsBase {
		
		/// <summary>
		/// These two properties have no JsonProperty attribute and bind by name under Json.NET's
		/// default rules.
		/// </summary>
		public bool UseNFStatsForLaplacian { get; set; }


		public bool UseNFStatsForDelta { get; set; }

		[JsonProperty(Required = Required.Default)]
		public bool UseNFAgeFitStats { get; set; }

	}
}
