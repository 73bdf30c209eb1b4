/*
 * Picks filtered, clean or both signals; Description attributes give the display text and explicit
 * values fix numbering.
 */
namespace Nordenix.Arction.Control.Models.Enums;
using System.ComponentModel;

public enum FeedbackEEGFilterType
{
    [Description("Filtered Only")]FilteredOnly = 0,
    [Description("Clean Only")]CleanOnly = 1,
    [Description("Filtered and Clean")]FilteredAndClean = 2,
}
