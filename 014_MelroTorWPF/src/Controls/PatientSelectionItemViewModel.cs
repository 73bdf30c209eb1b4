/*
 * Bindable holder for one patient's Id, first name and last name, stored as plain auto-properties
 * on a Prism BindableBase.
 */
using MelroTor.WPF.ViewModels.PatientWindow;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using MelroTor.WPF.Controllers;
using Nordenix.Common.WPF.Views.PatientWindows;
using Prism.Mvvm;

namespace MelroTor.WPF.Controls;

public class PatientSelectionItemViewModel : BindableBase
{
    public int Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
