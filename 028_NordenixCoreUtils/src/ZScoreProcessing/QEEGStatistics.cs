/*
 * Reads two float matrices of the same size, means and then standard deviations, from a binary
 * stream; the row and column counts are read once, before the means.
 */
using System.IO;

namespace Nordenix.CoreUtils.ZScoreProcessing {
	public class QEEGStatistics {
		public float[,] Means { get; private set; }
		public float[,] Stds { get; private set; }

		public QEEGStatistics(BinaryReader reader) 
		{
			float[,] stds;
			Means = _readMeansAndStdsFromBinaryFile2D(reader, out stds);
			Stds = stds;
		}

		private static float[,] _readMeansAndStdsFromBinaryFile2D(BinaryReader reader, out float[,] stds) {
			int nRows = reader.ReadInt32();
			int nCols = reader.ReadInt32();

			var means = new float[nRows, nCols];
			// Values are stored column by column, so the row index changes fastest: a 2×3 matrix
			// is read as [0,0], [1,0], [0,1], and so on.
			for (int iCol = 0; iCol < nCols; iCol++) {
				for (int iRow = 0; iRow < nRows; iRow++) {
					means[iRow, iCol] = reader.ReadSingle();
				}
			}

			// The stds block has no header of its own and reuses the means' dimensions.
			stds = new float[nRows, nCols];
			for (int iCol = 0; iCol < nCols; iCol++) {
				for (int iRow = 0; iRow < nRows; iRow++) {
					stds[iRow, iCol] = reader.ReadSingle();
				}
			}

			return means;
		}
	}
}
