/*
 * Backs the password recovery page. The user enters a username, and RecoverPassword sends it
 * through SendRecoverPasswordRequest. On an HTTP 200 reply the page switches from the request form
 * to a sent confirmation by flipping ShowRequestForm and RequestSent. The constructor starts in
 * the form state, and errors are shown through the page's DisplayAlert.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DralaNor.ViewModels
{
    public class RecoverPasswordPageViewModel : BaseViewModel
    {    
        private RecoverPasswordPage PageDelegate;

        private string username = string.Empty;

        private bool _showRequestForm;
        private bool _requestSent;
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }
        public bool ShowRequestForm 
        {
            get { return _showRequestForm; }
            set { SetProperty(ref _showRequestForm, value); }
        }

        public bool RequestSent
        {
            get { return _requestSent; }
            set { SetProperty(ref _requestSent, value); }
        }
        
       

        public RecoverPasswordPageViewModel(RecoverPasswordPage _pageDelegate)
        {
            PageDelegate = _pageDelegate;
            
            RequestSent = false;
            ShowRequestForm = true;
        }

        public Command RecoverPassword
        {
            get
            {
                // Each read builds a new command. Only an exactly empty Username is rejected;
                // whitespace or null values go on to the server.
                return new Command<RecoverPasswordPage>(async (_delegate) => {
                if (Username == string.Empty)
                {
                    await PageDelegate.DisplayAlert(Translations.Translations.Error, Translations.Translations.FirstIntroduceValidMail, Translations.Translations.Continue);
                    return;
                }
						Dialog.ShowLoading(Translations.Translations.SendingRequest);

						HttpResponseMessage response = await SendRecoverPasswordRequest(Username);

                // A null response shows no message, and the overlay is simply hidden below.
                if(response != null)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        await PageDelegate.DisplayAlert(Translations.Translations.Error, Translations.Translations.CannotDoOperationSorry, Translations.Translations.Continue);
                    }
                    else
                    {
                        // Waits one second before switching to the confirmation state.
                        await Task.Delay(1000);
                        ShowRequestForm = false;
                        RequestSent = true;
                    }                     
                    
                }

                Dialog.HideLoading();
            });
            }
        }

        /// <summary>
        /// Wraps the username in a ValidateRecoverPasswordRequest and returns the global client's
        /// HTTP response as it is, so checking the status is left to the caller.
        /// </summary>
        public async Task<HttpResponseMessage?> SendRecoverPasswordRequest(string _username)
        {
            RecoverPasswordRestAPIClientService _client = DependencyService.Get<RecoverPasswordRestAPIClientService>(DependencyFetchTarget.GlobalInstance);
            ValidateRecoverPasswordRequest _request = new ValidateRecoverPasswordRequest()
            {
                Username = _username,
            }; 

            return await _client.ValidateRecoverPasswordRequest(_request);
                
        }
    }
}
