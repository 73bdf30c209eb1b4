/*
 * Provides the shared base for the view models: property change notification, a virtual no-op
 * Dispose for subclasses to override, and RunCommandAsync, which guards an async command with a
 * boolean property so the command cannot start again while it is still running.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.ViewModels.Expressions;

namespace Zalbezo.Common.ViewModels.Base
{
    public class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        private EventHandler<ChannelVisibilityEventArgs> channelVisibilitySetter;

        public EventHandler<ChannelVisibilityEventArgs> ChannelVisibilitiesChangedEvent
        {
            get => channelVisibilitySetter;
            set
            {
                if (Equals(ChannelVisibilitiesChangedEvent, value))
                    return;
                channelVisibilitySetter = value;
                OnPropertyChanged(nameof(ChannelVisibilitiesChangedEvent));
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// The flag must be a property access such as () =&gt; IsBusy. If the flag is already true,
        /// the call returns at once. Otherwise it sets the flag to true and awaits the action, and
        /// the finally block sets the flag back to false even when the action throws.
        /// </summary>
        protected static async Task RunCommandAsync(Expression<Func<bool>> updatingFlag, Func<Task> action)
        {
            if (updatingFlag.GetPropertyValue())
                return;

            updatingFlag.SetPropertyValue(true);
            try
            {
                await action?.Invoke();
            }
            finally
            {
                updatingFlag.SetPropertyValue(false);
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
