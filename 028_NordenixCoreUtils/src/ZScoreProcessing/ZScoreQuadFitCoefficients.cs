/*
 * Holds the three coefficient sets of a quadratic fit, each a list of float matrices read in P1,
 * P2, P3 order; NgFitMeasures indexes each list by page.
 */
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.ZScoreProcessing {
	public class ZScoreQuadFitCoefficients {
		public List<float[,]> P1 { get; set; }
		public List<float[,]> P2 { get; set; }
		public List<float[,]> P3 { get; set; }

		public ZScoreQuadFitCoefficients(BinaryReader reader) {
			P1 = ArrayHelpers.FromBinaryReader3DMatrix(reader);
			P2 = ArrayHelpers.FromBinaryReader3DMatrix(reader);
			P3 = ArrayHelpers.FromBinaryReader3DMatrix(reader);
		}
	}
}
