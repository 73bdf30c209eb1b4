namespace Zalbezo.CoreUtils.Interfaces
{
    /// <summary>
    /// A data transfer object of the web services.
    /// </summary>
    public interface IDto
    {
    }
}
