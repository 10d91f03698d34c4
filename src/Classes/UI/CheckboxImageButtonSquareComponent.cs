/*
 * A square image tile whose content is replaced by a subscription toggle icon. A tap asks a
 * handler to confirm the change, and only a confirmed reply flips the stored state and swaps the
 * icon.
 */
using Microsoft.Maui.Controls.Shapes;

namespace DralaNor.Classes.UI
{
    public class CheckboxImageButtonSquareComponent : ImageButtonSquareComponent
    {
        bool IsChecked;

        ImageButton SubscriptionButton;

        event EventHandler onCheckboxChanged;

        /// <summary>
        /// A tile with a subscription icon showing isChecked; tapping the icon asks
        /// onCheckboxChanged to confirm the change.
        /// </summary>
        public CheckboxImageButtonSquareComponent(int _order, String _title, Image _bgImage, Color _bgColor, Color _textColor, string index, EventHandler onSelectEventHandler, bool isChecked, EventHandler onCheckboxChangedEventHandler) : base(_order, _title, _bgImage, _bgColor, _textColor, index, onSelectEventHandler)
        {
            IsChecked = isChecked;
            onCheckboxChanged = onCheckboxChangedEventHandler;
            SubscriptionButton = new ImageButton { BackgroundColor = Colors.Transparent, HeightRequest = 30, WidthRequest = 30 };
            SubscriptionButton.Clicked += onCheckboxChecked;
            // Sets the icon before the button becomes Content, so the starting state shows at
            // once.
            ReloadSubscriptionButtonImage();
            // Replaces any content the base Render produced with the toggle icon alone.
            Content = SubscriptionButton;
        }

        void ReloadSubscriptionButtonImage()
        {
            SubscriptionButton.Source = IsChecked ? "icona_notificacio_activa_positiu" : "icona_notificacio_positiu";
        }

        void onCheckboxChecked(object sender, EventArgs e)
        {

            // Subscribe is the requested state, the opposite of the current one. Nothing changes
            // until the handler calls ConfirmationCallback with Confirm true, and an args object
            // of any other type there throws InvalidCastException.
            ChangeGroupSubscriptionEventArgs args = new ChangeGroupSubscriptionEventArgs()
            {
                GroupId = buttonIndex,
                Subscribe = !IsChecked,
                ConfirmationCallback = (s, userResponse) =>
                {
                    if (((ChangeGroupSubscriptionConfirmationEventArgs)userResponse).Confirm)
                    {
                        // Flips relative to IsChecked at reply time, so two confirmed replies
                        // restore the starting state.
                        IsChecked = !IsChecked;
                        ReloadSubscriptionButtonImage();
                    }
                }
            };
            // With no handler the tap does nothing and the icon stays as it is.
            onCheckboxChanged?.Invoke(this, args);

        }

        /// <summary>
        /// Routes a click to the base OnClicked, which sends this tile's buttonIndex to the
        /// selection handler.
        /// </summary>
        void MainButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}
