using Microsoft.Maui.Controls.Shapes;

namespace DralaNor.Classes.UI
{
    public class CheckboxImageButtonSquareComponent : ImageButtonSquareComponent
    {
        bool IsChecked;

        ImageButton SubscriptionButton;

        event EventHandler onCheckboxChanged;

        void ReloadSubscriptionButtonImage()
        {
            SubscriptionButton.Source = IsChecked ? "icona_notificacio_activa_positiu" : "icona_notificacio_positiu";
        }

        /// <summary>
        /// Same confirm-before-toggle flow as the large tile: nothing changes until the callback
        /// reports Confirm.
        /// </summary>
        void onCheckboxChecked(object sender, EventArgs e)
        {

            ChangeGroupSubscriptionEventArgs args = new ChangeGroupSubscriptionEventArgs()
            {
                GroupId = buttonIndex,
                Subscribe = !IsChecked,
                ConfirmationCallback = new EventHandler((s, userResponse) =>
                {
                    // Requires ChangeGroupSubscriptionConfirmationEventArgs; any other argument
                    // type throws here.
                    if (((ChangeGroupSubscriptionConfirmationEventArgs)userResponse).Confirm)
                    {
                        IsChecked = !IsChecked;
                        ReloadSubscriptionButtonImage();
                    }
                })
            };
            // With no handler attached the request is dropped and the icon keeps its current
            // state.
            onCheckboxChanged?.Invoke(this, args);

        }

        void MainButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}
