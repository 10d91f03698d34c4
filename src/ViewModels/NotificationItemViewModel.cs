/*
 * Keeps the NotificationExtended it is given in a private field.
 */
namespace DralaNor.ViewModels;

public class NotificationItemViewModel : BaseViewModel
{
    private NotificationExtended notification;
    public NotificationItemViewModel(NotificationExtended _notification)
    {
        notification = _notification;
    }
}
