/*
 * Three kinds of item selector, numbered implicitly from zero in declared order.
 */
namespace Nordenix.Arction.Control.Models.Enums;

public enum ItemSelectorType
{
    Surface,
    Source,
    QCheck,
}
