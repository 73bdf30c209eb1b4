// Stand-in for the Windows API Code Pack's common file dialog (Microsoft.WindowsAPICodePack.Dialogs): hands on
// to WPF's open-folder and open-file dialogs.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                var folderDialog = new Microsoft.Win32.OpenFolderDialog { Title = Title, InitialDirectory = InitialDirectory };
                if (folderDialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
                FileName = folderDialog.FolderName;
                return CommonFileDialogResult.Ok;
            }
            var fileDialog = new Microsoft.Win32.OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory };
            if (fileDialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
