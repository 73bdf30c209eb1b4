/*
 * Lets a component report the live processing kinds it needs, as a combination of
 * EEGLiveProcessing flags.
 */
namespace MelroTor.WPF.Interfaces
{
    public interface IEEGLiveProcessingConsumer
    {
        EEGLiveProcessing RequiredLiveProcessing { get; }
    }
}
