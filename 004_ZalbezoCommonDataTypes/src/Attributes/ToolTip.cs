/*
 * Attribute that carries a tooltip string. The parameterless constructor sets it to an empty
 * string rather than null.
 */
using System;

namespace Zalbezo.Common.DataTypes.Attributes
{
    /// <summary>
    ///     Enum tooltip information.
    /// </summary>
    public class ToolTipAttribute : Attribute
    {
        public string ToolTip { get; set; }

        public ToolTipAttribute()
        {
            ToolTip = "";
        }

        public ToolTipAttribute(string toolTip)
        {
            ToolTip = toolTip;
        }
    }
}
