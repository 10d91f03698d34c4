/*
 * Keeps the device's notifications as one JSON list in secure storage under the "notifications"
 * key, with an in-memory copy in Notifications. The constructor loads that copy once. Add and
 * MarkNotificationAsRead change the in-memory list and then call Save, which rewrites the stored
 * value from it, so both stay in step only through these methods.
 */
using DralaNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;

namespace DralaNor.Services
{
    public class NotificationsPersistentDataStore
    {
        public List<Notification> Notifications;

        // Secure Storage
        private SecureStorageService secureStorage;

        public NotificationsPersistentDataStore()
        {
            // Initialize secure storage located in the native side.
            secureStorage = DependencyService.Get<SecureStorageService>();

            //Get notifications from local memory
            Notifications = LoadLocalData();
        }
        /// <summary>
        /// Load the locally stored data.
        /// </summary>
        /// <returns></returns>
        public List<Notification> LoadLocalData()
        {
            List<Notification> notificationsList;

            if (secureStorage.HasKey("notifications"))
            {
                try
                {
                    // Load Notifications
                    notificationsList = JsonConvert.DeserializeObject<List<Notification>>(secureStorage.GetValue("notifications"));
                }
                catch (System.Exception)
                {
                    // Stored JSON that cannot be read is deleted, so the next load starts from an
                    // empty list instead of failing again.
                    secureStorage.DeleteKey("notifications");
                    notificationsList = new List<Notification>();
                }
            }
            else
                return new List<Notification>();

            return notificationsList;
        }

        public int GetUnreadNotificationsCount()
        {
            int count = 0;

            // Return count
            return count;
        }

        public void MarkNotificationAsRead(string _id)
        {
            // Compare the notifications' ID
            foreach (var item in Notifications)
            {
                // Every item with this id is updated, duplicates included; Save runs even when no
                // id matched.
                if (item.Id == _id)
                    item.IsUnread = false;
            }

            Save();
        }

        public void Add(Notification notification)
        {
            bool isIn = false;

            foreach (var item in Notifications)
            {
                if (item.Id == notification.Id) 
                {
                    isIn = true;
                }
            }

            // A notification whose id is already listed is dropped unchanged; a new one goes to
            // index 0, so the list runs newest first.
            if (!isIn) 
            {
                Notifications.Insert(0, notification);
                Save();
            }
        }

        private void Save()
        {
            // The whole list is serialized on each call and replaces the stored value.
            var json_notifications = JsonConvert.SerializeObject(Notifications);
            secureStorage.SetValue("notifications", json_notifications);
        }
    }
}
