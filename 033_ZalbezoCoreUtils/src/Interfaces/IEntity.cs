namespace Zalbezo.CoreUtils.Interfaces
{
    /// <summary>
    /// A database entity, keyed by Id.
    /// </summary>
    public interface IEntity
    {
        int Id { get; set; }
    }
}
