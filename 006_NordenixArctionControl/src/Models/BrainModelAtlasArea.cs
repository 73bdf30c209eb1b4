/*
 * Names one atlas area and lists the voxel indices it covers.
 */
namespace Nordenix.Arction.Control.Models
{
    public class BrainModelAtlasArea
    {
        public int[] VoxelIndices { get; set; }

        public string Name { get; set; }
    }
}
