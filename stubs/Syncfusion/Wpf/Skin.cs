// Stand-in for Syncfusion.SfSkinManager (themes of the Syncfusion controls): the setting is kept; no theme exists.
namespace Syncfusion.SfSkinManager
{
    public static class SfSkinManager
    {
        public static bool ApplyStylesOnApplication { get; set; }
    }
}
