/*
 * Copies every field of a Notification into a subclass that adds title styling for display, and
 * both added values follow IsUnread.
 */
using DralaNor.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DralaNor.ViewModels;

public class NotificationExtended : Notification
{
    public NotificationExtended(Notification notification)
    {
        Id = notification.Id;
        Type = notification.Type;
        IdPatient = notification.IdPatient;
        PatientName = notification.PatientName;
        IdGroup = notification.IdGroup;
        IdAppointment = notification.IdAppointment;
        IdNews = notification.IdNews;
        Title = notification.Title;
        Subtitle = notification.Subtitle;
        Message = notification.Message;
        Url = notification.Url;
        Timestamp = notification.Timestamp;
        IsUnread = notification.IsUnread;
    }

    /// <summary>
    /// The setter discards assignments, so the value always follows IsUnread: bold when unread,
    /// plain otherwise.
    /// </summary>
    public FontAttributes TitleFontAttribute
    {
        get => IsUnread ? FontAttributes.Bold : FontAttributes.None;
        set { }
    }

    public Color TitleTextColor
    {
        // Unread titles take the PrimaryColor application resource, and read ones take a fixed
        // color literal.
        get => IsUnread ? (Color)Application.Current.Resources["PrimaryColor"] : Color.FromArgb("#038cfc");
        set { }
    }
}
