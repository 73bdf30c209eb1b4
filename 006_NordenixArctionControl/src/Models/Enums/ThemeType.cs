/*
 * Theme choices with explicit values, where Custom holds 0 and Default holds 2.
 */
namespace Nordenix.Arction.Control.Models.Enums;

public enum ThemeType
{
    Custom = 0,
    Rainbow = 1,
    Default = 2,
    Calm = 3,
}
