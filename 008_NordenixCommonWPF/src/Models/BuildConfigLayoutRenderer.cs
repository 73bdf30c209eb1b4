using NLog;
using NLog.Config;
using NLog.LayoutRenderers;
using System.Text;

namespace Nordenix.Common.WPF.Models
{
    [LayoutRenderer("buildConfiguration")]
    [ThreadAgnostic]
    public class BuildConfigLayoutRenderer : LayoutRenderer
    {
        private string buildconfig;

        private string GetBuildConfig()
        {
            if (buildconfig != null)
            {
                return buildconfig;
            }
            
            buildconfig = "Release";
#if DEBUG
            buildconfig = "Debug";
#endif

            return buildconfig;
        }

        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            builder.Append(GetBuildConfig());
        }
    }
}
