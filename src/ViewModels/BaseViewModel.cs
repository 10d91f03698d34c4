/*
 * Provides the shared base for view models: a change-notification helper that skips equal values,
 * the PropertyChanged event, and a dialog service taken from the library's shared instance, so
 * every subclass can show loading indicators and alerts.
 */
namespace DralaNor.ViewModels
{
    using Acr.UserDialogs;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class BaseViewModel : INotifyPropertyChanged
    {
        public BaseViewModel()
        {
            Dialog = UserDialogs.Instance;
        }

        protected IUserDialogs Dialog;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // The callback runs after the field is stored but before PropertyChanged fires. An
            // equal value skips both and returns false.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
