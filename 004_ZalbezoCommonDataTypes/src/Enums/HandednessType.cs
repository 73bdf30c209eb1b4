namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Values start at 10; NotSelected (0) is the unset value.
    /// </summary>
    public enum HandednessType
    {
        NotSelected = 0,
        Left = 10,
        Right = 20,
        Ambidextrous = 21
    }
}
