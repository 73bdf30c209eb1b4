/*
 * Maps each eexea font kind to a family, a point size and bold and italic flags, and turns them
 * into a SharedFont. CreateFont calls GetFontParameters, measures the line height with a temporary
 * System.Drawing font and disposes that font before returning, so callers receive only the
 * SharedFont. Every kind shares the one family name; only the size and the two flags vary. Sizes
 * range from 9 to 14, and 10-point regular is the fallback for kinds not listed.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Fonts
{
    #region --- class FontCreator ---
    /// <summary>
    /// Default fonts.
    /// </summary>
    [global::System.ComponentModel.Description("Default fonts.")]
    internal static class FontCreator
    {
        /// <summary>
        /// Every branch assigns size and returns at once, which satisfies the out-parameter rule;
        /// bold and italic are preset below, so a branch only has to set the flags it turns on.
        /// </summary>
        internal static void GetFontParameters(eexea fontKind, out string family, out float size, out bool bold, out bool italic)
        {
            bold = false;
            italic = false;
            // The family is the same for every kind, so changing it here changes all the fonts
            // this class produces.
            family = eexkz.snhnm(54487);
            
            switch (fontKind)
            {
                // The bold kinds are rdaje at 13, rdajh and rdajk at 14, rdalf and rdale at 12,
                // rdald at 11, rdakx, rdaky, rdakw, rdaki and rdalc at 10, and rdakz, rdala and
                // rdalb at 9.
                case eexea.rdaje:
                    size = 13;
                    bold = true;
                    return;
                    
                case eexea.rdajf:
                    size = 12;
                    return;

                case eexea.rdajg:
                    size = 10;
                    bold = false;
                    return;

                case eexea.rdajh:
                    size = 14;
                    bold = true;
                    return;

                case eexea.rdajk:
                    size = 14;
                    bold = true;
                    return;

                // The italic kinds are rdaji, rdajj and rdalg at 10, and rdalh and rdali at 9; no
                // kind is both bold and italic.
                case eexea.rdaji:
                    size = 10;
                    bold = false;
                    italic = true;
                    return;

                case eexea.rdajj:
                    size = 10;
                    bold = false;
                    italic = true;
                    return;

                // From here on, most kinds keep the regular style and differ only in size, for
                // example rdakp at 12, rdakq at 10 and rdakv at 9.
                case eexea.rdakp:
                    size = 12;
                    return;

                case eexea.rdakq:
                    size = 10;
                    return;

                case eexea.rdakx:
                    size = 10;
                    bold = true;
                    return;

                case eexea.rdaky:
                    size = 10;
                    bold = true;
                    return;

                case eexea.rdako:
                    size = 12;
                    return;

                case eexea.rdakw:
                    size = 10;
                    bold = true;
                    return;

                case eexea.rdakb:
                    size = 12;
                    return;

                case eexea.rdaks:
                    size = 10;
                    return;

                case eexea.rdakv:
                    size = 9;
                    return;

                case eexea.rdaku:
                    size = 9;
                    return;

                case eexea.rdakt:
                    size = 10;
                    return;

                case eexea.rdaki:
                    size = 10;
                    bold = true;
                    return;

                case eexea.rdakl:
                    size = 12;
                    return;

                case eexea.rdaka:
                    size = 9;
                    return;

                case eexea.rdakd:
                    size = 12;
                    return;

                case eexea.rdakg:
                    size = 10;
                    return;

                case eexea.rdakh:
                    size = 10;
                    return;

                case eexea.rdake:
                    size = 10;
                    return;

                case eexea.rdakc:
                    size = 10;
                    return;

                case eexea.rdakn:
                    size = 10;
                    return;

                case eexea.rdakm:
                    size = 10;
                    return;

                case eexea.rdakj:
                    size = 10;
                    return;

                case eexea.rdakk:
                    size = 12;
                    return;

                case eexea.rdalf:
                    size = 12;
                    bold = true;
                    return;

                case eexea.rdalg:
                    size = 10;
                    italic = true;
                    return;

                case eexea.rdalh:
                    size = 9;
                    italic = true;
                    return;

                case eexea.rdali:
                    size = 9;
                    italic = true;
                    return;

                case eexea.rdalj:
                    size = 9;
                    return;

                case eexea.rdalk:
                    size = 10;
                    return;

                case eexea.rdakz:
                    size = 9;
                    bold = true;
                    return;

                case eexea.rdala:
                    size = 9;
                    bold = true;
                    return;

                case eexea.rdalb:
                    size = 9;
                    bold = true;
                    return;

                case eexea.rdalc:
                    size = 10;
                    bold = true;
                    return;

                case eexea.rdald:
                    size = 11;
                    bold = true;
                    return;

                case eexea.rdale:
                    size = 12;
                    bold = true;
                    return;

                case eexea.rdakr:
                    size = 9;
                    return;

                case eexea.rdajn:
                    size = 10;
                    return;

                case eexea.rdajl:
                    size = 9;
                    return;

                case eexea.rdajm:
                    size = 9;
                    return;

                case eexea.rdajo:
                    size = 9;
                    return;

                case eexea.rdajp:
                    size = 12;
                    return;

                case eexea.rdajq:
                    size = 10;
                    return;

                case eexea.rdajr:
                    size = 9;
                    return;

                case eexea.rdajs:
                    size = 10;
                    return;

                case eexea.rdajt:
                    size = 9;
                    return;

                case eexea.rdaju:
                    size = 9;
                    return;

                case eexea.rdajv:
                    size = 9;
                    return;

                case eexea.rdajw:
                    size = 12;
                    return;

                case eexea.rdajx:
                    size = 10;
                    return;

                case eexea.rdajy:
                    size = 12;
                    return;

                case eexea.rdajz:
                    size = 10;
                    return;

                case eexea.rdall:
                    size = 9;
                    return;

                    case eexea.rdalm:
                    size = 12;
                    return;

                // rdaln is the only regular kind at 14; the other 14-point kinds are bold.
                case eexea.rdaln:
                    size = 14;
                    return;

                case eexea.rdalo:
                    size = 12;
                    return;


                // Any eexea value without its own case, including any member not listed above,
                // gets 10-point regular text.
                default:
                    size = 10;
                    return;
            }
        }

        /// <summary>
        /// Builds the shared font description for one kind; the result carries the line height
        /// measured at creation, so it has to be rebuilt if the parameters change.
        /// </summary>
        internal static SharedFont CreateFont(
            eexea fontKind)
        {
            string family;
            float size;
            bool bold;
            bool italic;

            // For example, rdaje yields size 13, bold true and italic false, which becomes
            // SharedFontWeight.Bold with SharedFontStyle.Default.
            GetFontParameters(fontKind, out family, out size, out bold, out italic);

            // The GDI+ font is built from family and size only, in points, so the measured height
            // is that of the regular face even for bold or italic kinds.
            var font = new Font(family, size);
            // Italic maps to SharedFontStyle.Italic and bold to SharedFontWeight.Bold, otherwise
            // Default and Normal are passed; the last argument is the line spacing from GetHeight.
            var sharedFont = new SharedFont(family, size, italic 
                ? SharedFontStyle.Italic 
                : SharedFontStyle.Default,
                bold ? SharedFontWeight.Bold : SharedFontWeight.Normal,
                font.GetHeight());
            // The GDI+ font is disposed as soon as its height is read, because only plain values
            // are passed to the SharedFont.
            font.Dispose();

            // Each call returns a new SharedFont and nothing is cached here, so repeated calls
            // with the same kind create separate objects.
            return sharedFont;
        }
    }
    #endregion --- class FontCreator ---
}
