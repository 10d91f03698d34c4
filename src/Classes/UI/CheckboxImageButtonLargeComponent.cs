using Microsoft.Maui.Controls.Shapes;

namespace DralaNor.Classes.UI
{
    public class CheckboxImageButtonLargeComponent : ImageButtonLargeComponent
    {
        bool IsChecked;

        ImageButton SubscriptionButton;

        event EventHandler onCheckboxChanged;

        void ReloadSubscriptionButtonImage()
        {
            // The checked state is shown only through this icon, so it must be reloaded after
            // every change to IsChecked.
            SubscriptionButton.Source = IsChecked ? "icona_notificacio_activa_positiu" : "icona_notificacio_positiu";
        }

        /// <summary>
        /// Does not toggle immediately; the state changes only when the subscriber confirms through
        /// the callback.
        /// </summary>
        void onCheckboxChecked(object sender, EventArgs e)
        {

            ChangeGroupSubscriptionEventArgs args = new ChangeGroupSubscriptionEventArgs()
            {
                GroupId = buttonIndex,
                Subscribe = !IsChecked,
                ConfirmationCallback = new EventHandler((s, userResponse) =>
                {
                    // This cast fails for any EventArgs that is not a
                    // ChangeGroupSubscriptionConfirmationEventArgs.
                    if (((ChangeGroupSubscriptionConfirmationEventArgs)userResponse).Confirm)
                    {
                        // Flips relative to the state at confirmation time, so confirming the same
                        // request twice reverts it.
                        IsChecked = !IsChecked;
                        ReloadSubscriptionButtonImage();
                    }
                })
            };
            // With no subscriber the callback is never called and the tile stays as it was.
            onCheckboxChanged?.Invoke(this, args);

        }

        void MainButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}
