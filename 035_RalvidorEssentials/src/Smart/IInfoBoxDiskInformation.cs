/*
 * Declares disk getters: cluster counts as long, byte sizes per cluster and per sample as int.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxDiskInformation
	{
		long GetTotalClusters();

		long GetFreeClusters();

		int GetBytesPerCluster();

		int GetBytesPerSample();
	}
}
