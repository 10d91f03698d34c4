/*
 * Event data for a requested group subscription change, plus the yes-or-no reply that is passed
 * back through ConfirmationCallback.
 */
namespace DralaNor.Classes.UI
{
    public class ChangeGroupSubscriptionEventArgs : EventArgs
    {

        public string GroupId { get; set; }
        public bool Subscribe { get; set; }
        public EventHandler ConfirmationCallback { get; set; }

    }

    public class ChangeGroupSubscriptionConfirmationEventArgs : EventArgs
    {
        public bool Confirm { get; set; }

    }

}
