namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Values start at 10; 0 is not a member.
    /// </summary>
    public enum HandednessType
    {
        Left = 10,
        Right = 20,
        Ambidextrous = 21
    }
}
