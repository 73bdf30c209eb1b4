using System.Text;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;

namespace SelbeLor.Models
{
    [LayoutRenderer("buildConfiguration")]
    [ThreadAgnostic]
    public class BuildConfigLayoutRenderer : LayoutRenderer
    {
        private string buildconfig;

        private string GetBuildConfig()
        {
            if (buildconfig is not null)
            {
                return buildconfig;
            }

#if DEBUG
            buildconfig = "Debug";
#else
            buildconfig = "Release";
#endif

            return buildconfig;
        }

        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            builder.Append(GetBuildConfig());
        }
    }
}
