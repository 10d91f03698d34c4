/*
 * Manages who the active patient shares clinical data with. GetPermissions refills
 * ShareInfoPermissionList in place from PatientsRestAPIClientService. CurrentShareInfoPermission
 * is the single form object used for both adding and editing, and IsEdit decides which request
 * AddPermission sends. Deleting takes two steps: DeletePermissionCommand remembers the target and
 * shows a confirmation, then ConfirmDeletePermissionCommand sends the delete. Every operation ends
 * by resetting the form and calling updateView, because these properties raise no change of their
 * own.
 */
using Acr.UserDialogs;
using DralaNor.Models;
using DralaNor.Services;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DralaNor.ViewModels.MySpace
{
    public class ShareClinicalDataViewModel : BaseViewModel
    {
        public Patient Patient { get; set; }
        /// <summary>
        /// Computed from the list; its change is raised only by updateView.
        /// </summary>
        public bool SharingData { get { return ShareInfoPermissionList != null && ShareInfoPermissionList.Count > 0; } }
        public bool NotSharingData { get { return !SharingData; } }
        /// <summary>
        /// Set by DeletePermissionCommand and read by DeletePermission, so the confirm step must
        /// come after it.
        /// </summary>
        public SharedPermission ShareInfoPermissionToBeRemoved { get; set; }
        public ObservableCollection<SharedPermission> ShareInfoPermissionList { get; set; } = new ObservableCollection<SharedPermission>();
        public SharedPermission CurrentShareInfoPermission { get; set; } = new SharedPermission();
        
        public Command AddPermissionCommand { get; set; }
        public Command EditPermissionCommand { get; set; }
        public Command DeletePermissionCommand { get; set; }
        public Command CancelDeletePermissionCommand { get; set; }
        public Command ConfirmDeletePermissionCommand { get; set; }

        /// <summary>
        /// When true, the next AddPermission sends an update instead of an add, then clears the
        /// flag.
        /// </summary>
        public bool IsEdit { get; set; }
        public bool NotEditing { get { return !IsEdit; } }
        public bool DeletePermissionClicked { get; set; }

        public ShareClinicalDataViewModel()
        {
            DeletePermissionClicked = false;
            // The stored patient JSON is deserialised once here; Patient is not refreshed later.
            var userInfoJson = DependencyService.Get<SecureStorageService>().GetValue("active_patient");
            Patient = JsonConvert.DeserializeObject<Patient>(userInfoJson);
            AddPermissionCommand = new Command(obj => { AddPermission(); });
            EditPermissionCommand = new Command(p => { EditPermission((SharedPermission)p); });
            DeletePermissionCommand = new Command(p =>
            {
                ShareInfoPermissionToBeRemoved = (SharedPermission)p;
                DeletePermissionClicked = true;
                OnPropertyChanged("DeletePermissionClicked");
            });
            CancelDeletePermissionCommand = new Command(obj => { DeletePermissionClicked = false; OnPropertyChanged("DeletePermissionClicked"); });
            ConfirmDeletePermissionCommand = new Command(p => { DeletePermission(); });

            // Started without awaiting; the list fills and the views update when the response
            // arrives.
            GetPermissions();
        }

        /// <summary>
        /// Checking "READ" sets ALLOWED_READ, and checking any other type sets ALLOWED. Unchecking
        /// either clears the value to "", so the last box toggled wins: checking "READ" and then
        /// unchecking another box leaves "".
        /// </summary>
        internal void changeAccessType(string type, bool value)
        {
            if (value)
            {
                if (type == "READ") { CurrentShareInfoPermission.AccessType = "ALLOWED_READ"; }
                else { CurrentShareInfoPermission.AccessType = "ALLOWED"; }
            }
            else { CurrentShareInfoPermission.AccessType = ""; }
            OnPropertyChanged("CurrentShareInfoPermission");
        }

        private async void AddPermission()
        {
            // The update sends the form object exactly as edited.
            if (IsEdit)
            {
                IsEdit = false;
                UserDialogs.Instance.ShowLoading(Translations.Translations.UpdatingPermission);
                DefaultResponse response = await UpdateSharedPermission();
                if (response?.Valid == true)
                    await Application.Current.MainPage.DisplayAlert(Translations.Translations.PermissionUpdated, Translations.Translations.PermissionUpdatedSuccessfully, Translations.Translations.OK);
                else
                    await Application.Current.MainPage.DisplayAlert(Translations.Translations.Error, Translations.Translations.CannotDoOperationTryAgainLater, Translations.Translations.OK);
            } else if (!string.IsNullOrEmpty(CurrentShareInfoPermission.Login))
            {
                // When not editing and no login is entered, no request is sent and only the reset
                // below runs. The lookup returns the user's id in Message: an empty Message means
                // no user has that login, and an invalid response shows no alert at all.
                DefaultResponse hisIdResponse = await GetHisIdFromMail(CurrentShareInfoPermission.Login);
                if (hisIdResponse?.Valid == true)
                {
                    if (hisIdResponse.Message != "")
                    {
                        // The id found for the login becomes the permission's id before it is
                        // added.
                        CurrentShareInfoPermission.Id = hisIdResponse.Message;
                        UserDialogs.Instance.ShowLoading(Translations.Translations.AddingPermission);
                        DefaultResponse response = await AddSharedPermission();
                        if (response?.Valid == true)
                            await Application.Current.MainPage.DisplayAlert(Translations.Translations.SharedSuccessfully, Translations.Translations.YouShareYourClinicalDataToUser, Translations.Translations.OK);
                        else
                            await Application.Current.MainPage.DisplayAlert(Translations.Translations.CannotShare, Translations.Translations.CannotDoOperationTryAgainLater, Translations.Translations.OK);
                    } else
                    {
                        await Application.Current.MainPage.DisplayAlert(Translations.Translations.CannotShare, Translations.Translations.UserNotFound, Translations.Translations.OK);
                    }
                }
            }
            // Runs after every branch: the form is cleared, the list is refetched in the
            // background, and the loading indicator is hidden even if none was shown.
            CurrentShareInfoPermission = new SharedPermission();
            GetPermissions();
            updateView();
            UserDialogs.Instance.HideLoading();
        }

        private void EditPermission(SharedPermission p)
        {
            // IsEdit makes the next AddPermission send UpdateSharedPermission for this item.
            IsEdit = true;
            CurrentShareInfoPermission = p;
            updateView();
        }

        private async void DeletePermission()
        {
            UserDialogs.Instance.ShowLoading(Translations.Translations.DeletingPermission);
            DefaultResponse response = await DeleteSharedPermission();
            // Removed locally without refetching, once the server has removed it.
            if (response?.Valid == true)
                ShareInfoPermissionList.Remove(ShareInfoPermissionToBeRemoved);
            // On failure the item stays in the list. Either way, the confirmation closes and the
            // form is cleared.
            CurrentShareInfoPermission = new SharedPermission();
            DeletePermissionClicked = false;
            updateView();
            UserDialogs.Instance.HideLoading();
        }

        private async void GetPermissions()
        {
            // On an invalid response, the current list and view are left as they were.
            SharedPermissionsResponse sharedPermissionsResponse = await DependencyService.Get<PatientsRestAPIClientService>().GetSharedPermissions();
            if (sharedPermissionsResponse?.Valid == true)
            {
                // Cleared and refilled rather than replaced, so bindings on the same collection
                // see the new items.
                ShareInfoPermissionList.Clear();
                foreach (SharedPermission sp in sharedPermissionsResponse.SharedPermissions)
                {
                    ShareInfoPermissionList.Add(sp);
                }
                updateView();
            }
        }

        /// <summary>
        /// Raises every flag the page binds to, including SharingData, NotSharingData and
        /// NotEditing, which are computed and have no setters.
        /// </summary>
        internal void updateView()
        {
            OnPropertyChanged("DeletePermissionClicked");
            OnPropertyChanged("CurrentShareInfoPermission");
            OnPropertyChanged("NotSharingData");
            OnPropertyChanged("SharingData");
            OnPropertyChanged("IsEdit");
            OnPropertyChanged("NotEditing");
        }

        private async Task<DefaultResponse> AddSharedPermission()
        {
            return await DependencyService.Get<PatientsRestAPIClientService>().AddSharedPermission(CurrentShareInfoPermission);
        }

        private async Task<DefaultResponse> UpdateSharedPermission()
        {
            return await DependencyService.Get<PatientsRestAPIClientService>().UpdateSharedPermission(CurrentShareInfoPermission);
        }

        private async Task<DefaultResponse> DeleteSharedPermission()
        {
            // Deletes by the id of the item chosen through DeletePermissionCommand.
            return await DependencyService.Get<PatientsRestAPIClientService>().DeleteSharedPermission(ShareInfoPermissionToBeRemoved.Id);
        }

        private async Task<DefaultResponse> GetHisIdFromMail(string login)
        {
            return await DependencyService.Get<PatientsRestAPIClientService>().GetHisIdFromMail(login);
        }
    }
}
