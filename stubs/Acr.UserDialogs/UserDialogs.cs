// Stand-in for Acr.UserDialogs: alerts and confirms show through the current page's DisplayAlert
// (with no page they complete at once, a confirm answering false); the loading indicator is a
// state the host shows.
//
// Hooks: UserDialogs.Instance; UserDialogs.LoadingTitle is the loading text while one shows, null
// when hidden (ShowLoading/HideLoading and IProgressDialog set it).
using Microsoft.Maui.Controls;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Has no members, where the library's MaskType offers Black, Clear, Gradient and None.
    /// </summary>
    public enum MaskType
    {
    }

    public class AlertConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
    }

    public class ConfirmConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new Dialogs();

        public static string LoadingTitle { get; private set; }

        private class Dialogs : IUserDialogs
        {
            private ProgressDialog loading;

            public void ShowLoading(string title = null, MaskType? maskType = null)
            {
                loading?.Hide();
                loading = (ProgressDialog)Loading(title);
            }

            public void HideLoading()
            {
                loading?.Hide();
                loading = null;
            }

            public void Alert(string message, string title = null, string okText = null)
                => _ = AlertAsync(message, title, okText);

            public async Task AlertAsync(string message, string title = null, string okText = null)
            {
                var page = Application.Current?.MainPage;
                if (page != null)
                    await page.DisplayAlert(title, message, okText ?? AlertConfig.DefaultOkText);
            }

            public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
            {
                var page = Application.Current?.MainPage;
                return page != null && await page.DisplayAlert(title, message, okText ?? ConfirmConfig.DefaultOkText, cancelText ?? ConfirmConfig.DefaultCancelText);
            }

            /// <summary>
            /// The onCancel, cancelText and maskType arguments are ignored, so no cancel button
            /// appears, where the library shows one that calls onCancel.
            /// </summary>
            public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            {
                var dialog = new ProgressDialog { Title = title };
                if (show)
                    dialog.Show();
                return dialog;
            }
        }

        // One indicator shows at a time: the dialog shown last owns LoadingTitle.
        private class ProgressDialog : IProgressDialog
        {
            private static ProgressDialog showing;
            private string title;

            public string Title
            {
                get => title;
                set
                {
                    title = value;
                    if (IsShowing)
                        LoadingTitle = value ?? string.Empty;
                }
            }

            public bool IsShowing => showing == this;

            public void Show()
            {
                showing = this;
                LoadingTitle = title ?? string.Empty;
            }

            public void Hide()
            {
                if (!IsShowing)
                    return;
                showing = null;
                LoadingTitle = null;
            }

            public void Dispose() => Hide();
        }
    }
}
