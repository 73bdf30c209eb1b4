/*
 * Binds the report options to the shared settings service: every property reads and writes
 * ICommonSettingsService directly, so no separate copy is kept here. The two commands open file
 * dialogs. A chosen template is stored by its path as is. A chosen logo is copied into a Resources
 * folder under the current directory, and the path of that copy is stored. ResetReportSettings
 * restores the service defaults and refreshes the bindings. OnClosingCommandHandler switches
 * template use off when no template path was chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.WPF.Interfaces;
using Prism.Ioc;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.ViewModels.Options
{
    public class ReportOptionsViewModel : BindableBase
	{
        private ICommonSettingsService _settingService { get; set; }
        private IMessageBoxService _messageBoxService { get; set; }
        public string Title
        {
            get { return _settingService.ReportTitle; }
            set { _settingService.ReportTitle = value; }
        }
        public bool IsIncludeTabular
        {
            get
            {
                return _settingService.IsIncludeTabularReport;
            }
            set
            {
                _settingService.IsIncludeTabularReport = value;
                RaisePropertyChanged("IsIncludeTabular");
            }
        }
        public bool IsIncludeZScores
        {
            get
            {
                return _settingService.IsIncludeZScoreReport;
            }
            set
            {
                _settingService.IsIncludeZScoreReport = value;
                RaisePropertyChanged("IsIncludeZScores");
            }
        }
        public bool IsIncludeHR
        {
            get
            {
                return _settingService.IsIncludeHR;
            }
            set
            {
                _settingService.IsIncludeHR = value;
                RaisePropertyChanged("IsIncludeHR");
            }
        }
        /// <summary>
        /// Switching template use off also clears the template-font setting; switching it on leaves
        /// that setting alone.
        /// </summary>
        public bool UseReportTemplate
        {
            get
            {
                return _settingService.UseReportTemplate;
            }
            set
            {
                _settingService.UseReportTemplate = value;
                if (!value)
                {
                    UseFontsFromTemplate = false;
                }
                RaisePropertyChanged("UseReportTemplate");
            }
        }
        public bool UseFontsFromTemplate
        {
            get
            {
                return _settingService.UseFontsFromTemplate;
            }
            set
            {
                _settingService.UseFontsFromTemplate = value;
                RaisePropertyChanged("UseFontsFromTemplate");
            }
        }
        public string LogoPath
        {
            get
            {
                return _settingService.ReportLogoPath;
            }
        }
        public string TemplatePath
        {
            get
            {
                return _settingService.ReportTemplatePath;
            }
        }
        /// <summary>
        /// Only the file-name part of the stored path, e.g. C:\x\logo.png gives logo.png; a null
        /// path gives null.
        /// </summary>
        public string LogoName
        {
            get
            {
                return Path.GetFileName(LogoPath);
            }
        }
        public string TemplateName
        {
            get
            {
                return Path.GetFileName(TemplatePath);
            }
        }
        public RelayCommand SelectLogoCommand { get; private set; }
        public RelayCommand SelectTemplateCommand { get; private set; }

        public ReportOptionsViewModel()
        {
            _settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            SelectLogoCommand = new RelayCommand(SelectLogoHandler);
            SelectTemplateCommand = new RelayCommand(SelectTemplateHandler);
        }
        /// <summary>
        /// Cancelling the dialog leaves the setting unchanged. The chosen template is referenced
        /// where it is, not copied.
        /// </summary>
        private void SelectTemplateHandler()
        {
            var diag = new OpenFileDialog();
            diag.Title = "Select Report Template";
            diag.Filter = "Word Templates / Documents|*.doc;*.docx;*.docm;*.dot;*.dotx;*.dotm;*.rtf;*.txt;*.xml;*.md;*.html";
            if (diag.ShowDialog() != true) return;
            _settingService.ReportTemplatePath = diag.FileName;
            RaisePropertyChanged("TemplateName");
            RaisePropertyChanged("TemplatePath");
        }
        private void SelectLogoHandler()
        {
            var diag = new OpenFileDialog();
            diag.Title = "Select Report Logo";
            // Builds one filter entry from every installed GDI+ encoder. Each FilenameExtension is
            // already a list such as *.BMP;*.DIB;*.RLE, so the result reads Image
            // Files|*.BMP;*.DIB;*.RLE;*.JPG;... and so on.
            var codecs = ImageCodecInfo.GetImageEncoders();
            string filter = "Image Files|";
            foreach(var codec in codecs)
            {
                filter += $"{codec.FilenameExtension};";
            }
            diag.Filter = filter;
            if(diag.ShowDialog() != true) return;
            // The copy keeps the picked file's name. Picking a different file with the same name
            // as an existing file in Resources replaces that file.
            var path = Path.Combine(Environment.CurrentDirectory, "Resources", diag.SafeFileName);
            var selectedPath = diag.FileName;
            // Exact string comparison with the stored copy's path, so it catches picking the
            // stored copy itself by that same path.
            if(selectedPath == _settingService.ReportLogoPath)
            {
                _messageBoxService.ShowError("The same logo file cannot be selected. Please choose another logo.");
                return;
            }
            // A file already at the destination, possibly the source itself, is first copied to a
            // uniquely named backup; when it is the source, the copy is made from that backup so
            // deleting the destination does not delete the source.
            if (File.Exists(path))
            {
                var oldFilename = Path.Combine(Environment.CurrentDirectory,"Resources", $"report_backup_{Guid.NewGuid()}_" + diag.SafeFileName);
                using (var origin = new FileStream(path, FileMode.Open))
                {
                    using (var destination = new FileStream(oldFilename, FileMode.Create))
                    {
                        // Locks the destination's byte range for the copy, so other processes
                        // cannot use that region meanwhile.
                        destination.Lock(0, origin.Length);
                        origin.CopyTo(destination);
                    }
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (string.Equals(Path.GetFullPath(selectedPath), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
                {
                    selectedPath = oldFilename;
                }
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using (var origin = new FileStream(selectedPath, FileMode.Open))
            {
                using (var destination = new FileStream(path, FileMode.Create))
                {
                    destination.Lock(0, origin.Length);
                    origin.CopyTo(destination);
                }
            }            
            // The setting points at the copy in Resources, not at the picked file, so the logo
            // stays available if the original is moved.
            _settingService.ReportLogoPath = path;
            RaisePropertyChanged("LogoPath");
            RaisePropertyChanged("LogoName");
        }
        /// <summary>
        /// The service resets the values; the notifications here make the bound controls re-read
        /// them.
        /// </summary>
        public void ResetReportSettings()
        {
            _settingService.ResetReportSettings();
            RaisePropertyChanged("UseReportTemplate");
            RaisePropertyChanged("UseFontsFromTemplate");
            RaisePropertyChanged("IsIncludeTabular");
            RaisePropertyChanged("IsIncludeZScores");
            RaisePropertyChanged("Title");
            RaisePropertyChanged("TemplatePath");
            RaisePropertyChanged("TemplateName");
            RaisePropertyChanged("LogoName");
            RaisePropertyChanged("LogoPath");
        }
        /// <summary>
        /// An enabled template with a null or empty path is switched off, which through the setter
        /// also clears template fonts.
        /// </summary>
        public void OnClosingCommandHandler()
        {
            if (!UseReportTemplate) return;
            if (!string.IsNullOrEmpty(TemplatePath))
                return;
            UseReportTemplate = false;
        }
    }
}
