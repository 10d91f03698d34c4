/*
 * Keeps a local list of the notification topics the user is subscribed to, matched with the server
 * through NotificationsClientService. Reload replaces the list with the server's, and SubscribeTo
 * or UnsubscribeFrom change it only after a non-null reply.
 */
using DralaNor.Models;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.CloudMessaging.EventArgs;
using System;
using System.Collections.Generic;

namespace DralaNor.Services
{
    public class GroupSubscriptionsClientService
    {
        public List<string> SubscribedGroupTags;
        NotificationsClientService notificationsService;

        public GroupSubscriptionsClientService()
        {
            SubscribedGroupTags = new List<string>();
            notificationsService = DependencyService.Get<NotificationsClientService>();
        }

        /// <summary>
        /// Being async void, Reload can't be awaited. The list is cleared at once and stays empty
        /// until the reply arrives, and it stays empty if that reply is null.
        /// </summary>
        public async void Reload()
        {
            SubscribedGroupTags.Clear();
            List<string> subscribedGroupTags = await notificationsService.GetSubscribedTopics();
            if( subscribedGroupTags != null )
            {
                foreach (string tag in subscribedGroupTags)
                {
                    SubscribedGroupTags.Add(tag);
                }
            }
            
        }

        public bool IsSubscribed(string tag)
        {
            return SubscribedGroupTags.Contains(tag);
        }

        public async void SubscribeTo(string tag)
        {
            DefaultResponse response = await notificationsService.SubscribeToTopic(tag);
            if (response != null)
            {
                // Add doesn't check for an existing tag, so subscribing twice stores two copies,
                // and one UnsubscribeFrom removes only the first.
                SubscribedGroupTags.Add(tag);
            }
        }

        public async void UnsubscribeFrom(string tag)
        {
            DefaultResponse response = await notificationsService.UnsubscribeFromTopic(tag);
            if (response != null)
            {
                SubscribedGroupTags.Remove(tag);
            }
        }
    }
}
