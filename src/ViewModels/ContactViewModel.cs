/*
 * Drives the contact screen, which lists FAQ items and sends a message either as the signed-in
 * patient or anonymously. Whether a "main_patient" key exists in secure storage decides the mode.
 * It sets IsAnonymous at construction and is checked again on every send, so the required fields
 * follow the stored state rather than the flag. Sending validates the fields and calls the contact
 * REST client through the dependency service. On success it pushes a confirmation page onto the
 * main navigation stack, and each early return hides the loading indicator first.
 */
using Acr.UserDialogs;

using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Views;

using Microsoft.Maui.Controls;

using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DralaNor.ViewModels
{
    public class ContactViewModel : BaseViewModel
    {
        private double buttonWidth = (Microsoft.Maui.Controls.Application.Current.MainPage.Width - 40);
        private ContactPage PageDelegate;

        private string PatientId = string.Empty;

        public bool NotLoggedUser { get; set; }

        public ObservableCollection<FaqItem> FAQS { get; } = new ObservableCollection<FaqItem>();

        private bool _isAnonymous;

        public bool IsAnonymous
        {
            get => _isAnonymous;
            set => SetProperty(ref _isAnonymous, value);
        }
        private bool _showRequestForm;

        public bool ShowRequestForm
        {
            get => _showRequestForm;
            set => SetProperty(ref _showRequestForm, value);
        }
        private bool _requestSent;

        public bool RequestSent
        {
            get => _requestSent;
            set
            {
                // ShowRequestForm is always set to the opposite of the new value, even when
                // RequestSent keeps its value and raises no notification.
                ShowRequestForm = !value;
                SetProperty(ref _requestSent, value);
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        
        private string _email;

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        
        private string _message;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public double ButtonWidth
        {
            get => buttonWidth;
            set => SetProperty(ref buttonWidth, value);
        }

        public Command SendContacteMessageCommand { get; set; }

        public ContactViewModel(ContactPage _pageDelegate, bool _notLoggedUser)
        {
            // True when either the "pin" key or the "main_patient" key is missing from secure
            // storage.
            NotLoggedUser = !DependencyService.Get<SecureStorageService>().HasKey("pin") || !DependencyService.Get<SecureStorageService>().HasKey("main_patient");
            PageDelegate = _pageDelegate;
            // Setting RequestSent to false already makes ShowRequestForm true; the next line sets
            // it again explicitly.
            RequestSent = false;
            ShowRequestForm = true;
            IsAnonymous = !DependencyService.Get<SecureStorageService>().HasKey("main_patient");
            SendContacteMessageCommand = new Command(async () => await SendContactMessage());
        }

        public async Task InitializeFAQS()
        {
            var faqs = await FaqProvider.LoadAsync();
            // Clearing happens after the load completes, so the old list stays visible while
            // loading and is left untouched if loading throws.
            FAQS.Clear();

            foreach (var faq in faqs)
            {
                FAQS.Add(faq);
            }
        }

        public async Task SendContactMessage()
        {
            Dialog.ShowLoading(Translations.Translations.SendingMessage);
            DefaultResponse resp;
            if (DependencyService.Get<SecureStorageService>().HasKey("main_patient"))
            {
                // A signed-in patient only needs a message; name and email are not checked on this
                // path.
                if (string.IsNullOrEmpty(Message))
                {
                    Dialog.HideLoading();
                    await PageDelegate.DisplayAlert(Translations.Translations.Error, Translations.Translations.CannotSendBecauseMessageBlank, Translations.Translations.Continue);
                    return;
                }

                resp = await SendUserMessageRequest(this.Message);
            }
            else
            {
                // Anonymous senders must fill all three fields. An empty string counts as blank,
                // but a whitespace-only value passes.
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Message))
                {
                    Dialog.HideLoading();
                    await PageDelegate.DisplayAlert(Translations.Translations.Error, Translations.Translations.CannotSendBecauseSomeFieldsBlank, Translations.Translations.Continue);
                    return;
                }

                resp = await SendAnonymousMessageRequest(this.Name, this.Email, this.Message);
            }
            
            // A null response ends the send silently, with no alert.
            if (resp == null)
            {
                Dialog.HideLoading();
                return;
            }
            
            if (!resp.Valid)
            {
                Dialog.HideLoading();
                await PageDelegate.DisplayAlert("Error", "No s'ha pogut enviar el missatge. Disculpeu les molèsties.", Translations.Translations.Continue);
                return;
            }

            Dialog.HideLoading();
            // Only a response marked valid reaches this point.
            await Application.Current.MainPage.Navigation.PushAsync(new SuccessContactMessageSend());
        }

        public async Task<DefaultResponse> SendUserMessageRequest(string msg)
        {
            ContactRestAPIClientService service = DependencyService.Get<ContactRestAPIClientService>();
            // The request built here carries only the message text.
            UserMessageRequest request = new UserMessageRequest() { Message = msg };
            DefaultResponse resp = await service.SendUserMessage(request);
            return resp;
        }
        
        public async Task<DefaultResponse> SendAnonymousMessageRequest(string name, string email, string msg)
        {
            ContactRestAPIClientService service = DependencyService.Get<ContactRestAPIClientService>();
            // Field values are passed through unchanged, with no trimming and no format check on
            // the email.
            AnonymousMessageRequest request = new AnonymousMessageRequest() { Name = name, Email = email, Message = msg };
            DefaultResponse resp = await service.SendAnonymousMessage(request);
            return resp;
        }
    }
}
