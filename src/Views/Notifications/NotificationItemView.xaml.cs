/*
 * Shows one notification with a fixed avatar image; a binding reaches the Notification setter
 * through the change callback, and the setter stores the value and swaps the avatar only when
 * IdPatient is non-null.
 */
using DralaNor.ViewModels;


#pragma warning disable CS8618 // Non-nullable field 'AvatarContainer' must contain a non-null value when exiting constructor. Consider declaring it as nullable.
#pragma warning disable CS8618 // Non-nullable field 'ItemContainer' must contain a non-null value when exiting constructor. Consider declaring it as nullable.
namespace DralaNor.Views.Notifications;
public partial class NotificationItemView : ContentView
{
    NotificationExtended? _notification = null;

    /// <summary>
    /// The default is null and the binding is one-way; NotificationChanged runs on each value
    /// change, and that is how bound data reaches the plain field below.
    /// </summary>
    public static BindableProperty NotificationProperty =
        BindableProperty.Create(nameof(Notification), typeof(NotificationExtended), typeof(NotificationItemView), null, BindingMode.OneWay, null, NotificationChanged);


    public NotificationExtended? Notification {
        get => _notification;
        // Assigning this directly updates only the field, not NotificationProperty; a null
        // IdPatient leaves whatever avatar was already shown.
        set {
            _notification = value;
            if (_notification?.IdPatient is not null) {
                LoadAvatarPicture();
            }
        }
    }

    public NotificationItemView()
    {
        InitializeComponent();
    }

    static void NotificationChanged(BindableObject bindable, object oldValue, object newValue)
    {
        (bindable as NotificationItemView).Notification = (NotificationExtended)newValue;
    }


    void LoadAvatarPicture()
    {
        Image img = new Image {
            Source = ImageSource.FromFile("icona_perfil_usuari_anonim.png"),
            Margin = 0,
            HeightRequest = 28,
            MinimumHeightRequest = 28,
            WidthRequest = 28,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };

        // Clearing first keeps exactly one image, so repeated loads don't stack avatars.
        AvatarContainer.Children.Clear();
        AvatarContainer.Children.Add(img);
    }
}
