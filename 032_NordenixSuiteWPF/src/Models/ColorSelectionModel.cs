/*
 * Plain holder pairing a display name with a hex colour code, both set by the constructor.
 */
namespace Nordenix.Suite.WPF.Models
{
    public class ColorSelectionModel
    {
        public ColorSelectionModel(string name, string hexCode)
        {
            Name = name;
            HexCode = hexCode;
        }

        public string Name { get; set; } = null!;
        public string HexCode { get; set; } = null!;
    }
}
