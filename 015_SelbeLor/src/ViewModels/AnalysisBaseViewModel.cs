using System;
using Prism.Mvvm;
using Prism.Regions;
using Nordenix.Common.WPF.Models.Enums;
using SelbeLor.Controllers;

namespace SelbeLor.ViewModels
{
    /// <summary>
    /// Base class should be derived from for any ViewModels used as Analysis view models.
    /// </summary>
    public abstract class AnalysisBaseViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Task type used to create these analysis pages
        /// </summary>
        protected ERPTaskType TaskType { get; set; }

        /// <summary>
        /// Called when the implementer has been navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public virtual void OnNavigatedTo( NavigationContext navigationContext )
        {
            // Navigation must supply the task type parameter; without it navigation fails with
            // ArgumentNullException.
            if ( navigationContext.Parameters[ NavigationController.TaskType ] == null )
            {
                throw new ArgumentNullException();
            }

            // The cast throws InvalidCastException if the parameter is not an ERPTaskType. Derived
            // overrides should call this base method to get TaskType set.
            TaskType = ( ERPTaskType ) navigationContext.Parameters[ NavigationController.TaskType ];
        }

        /// <summary>
        /// Derived classes decide whether an existing instance is reused for a navigation request.
        /// </summary>
        public abstract bool IsNavigationTarget( NavigationContext navigationContext );

        public abstract void OnNavigatedFrom( NavigationContext navigationContext );
    }
}
