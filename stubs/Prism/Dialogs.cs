// Stand-in for Prism.Services.Dialogs (Prism library). The programs import the namespace but call none of its
// members, so it holds only the service's interface.
namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
    }
}
