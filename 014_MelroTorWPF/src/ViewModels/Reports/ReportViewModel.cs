/*
 * Stores the Report control passed by the view's loaded command; once _control holds a control,
 * later loads keep the existing one.
 */
using Zalbezo.Common.ViewModels.Base;
using MelroTor.WPF.Models.ViewManagers;
using MelroTor.WPF.ViewModels.Base;
using MelroTor.WPF.Views.Reports;
using System.Windows.Input;

namespace MelroTor.WPF.ViewModels.Reports
{
    public class ReportViewModel : NordenixDocumentComponent<ReportViewManager>
    {
        #region Property definitio 

        /// <summary>
        /// Bound by the view so that the loaded Report control reaches OnLoadedCommand.
        /// </summary>
        public ICommand OnLoadedCommandDef { get; set; }

        #endregion
        public ReportViewModel() : base()
        {
            OnLoadedCommandDef = new RelayCommand<Report>(OnLoadedCommand);
        }

        #region data members
        private Report _control;
        #endregion
        private void OnLoadedCommand(Report control)
        {
            if (_control == null)
            {
                _control = control;
            }
        }



    }
}
