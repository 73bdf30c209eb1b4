/*
 * Two scroll modes with fixed values: a whole page or a set step.
 */
namespace Nordenix.Arction.Control.Models;

public enum EEGScrollType
{
    OnePageAtATime = 0,
    SetStep = 1,
}
