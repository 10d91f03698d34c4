/*
 * Covers contact messages, notifications, language and topic settings, unsubscribing, logging out
 * and token renewal, each through an AppSession whose fake server records the results. Assertions
 * read app.Data for messages, users, tokens and devices, and for JWT checks read the app's own
 * SecureStorageService through DependencyService. Lifecycle commands such as "sleep", "resume",
 * "restart" and "pushtap" act on the app as a whole, so the expected next page depends on the
 * order of these calls.
 */
using DralaNor.Server;
using DralaNor.Services;
using Microsoft.Maui.Controls;

namespace DralaNor.Tests
{
    public class ServiceJobsTests
    {
        [Fact]
        public void J22_SignedInMessageReachesTheServerAndABlankOneIsRefused()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Run("tap 1", "tap Formulari de contacte");
            // Tapping the second element opens a preset question, and × removes it.
            Assert.Contains("Com puc demanar una cita? | ×", app.Run("tap 2"));

            // Sending with an empty message shows a warning and keeps the contact page; nothing is
            // recorded on the server.
            Assert.Contains("No es pot enviar perquè el missatge és buit.", app.Run("tap Enviar"));
            Assert.Contains("=== ContactPage", app.Run("answer yes"));
            Assert.Empty(app.Data.Messages);

            var screen = app.Run("type 6 Voldria canviar de metge.", "tap Enviar");

            Assert.Contains("=== SuccessContactMessageSend", screen);
            // Message compares by value: its kind, the sender's address and the text.
            Assert.Equal(new Message("message", "anna.puig@example.com", "Voldria canviar de metge."), Assert.Single(app.Data.Messages));
        }

        [Fact]
        public void J22_AnonymousMessageFromTheSignUpPage()
        {
            using var app = new AppSession();
            app.Run("tap Usuari nou", "tap Tens problemes?", "type 6 Laia Serra", "type 7 laia.serra@example.com");

            var screen = app.Run("type 8 No em puc registrar.", "tap Enviar");

            Assert.Contains("=== SuccessContactMessageSend", screen);
            // A message sent without signing in is of kind anonymous, with the sender written as
            // the typed name followed by the address in angle brackets.
            Assert.Equal(new Message("anonymous", "Laia Serra <laia.serra@example.com>", "No em puc registrar."), Assert.Single(app.Data.Messages));
        }

        [Fact]
        public void J23_OpeningMarksReadAndAPrivatePushOpensBehindTheLock()
        {
            using var app = new AppSession();
            app.SignIn();
            // The push arrives while the app is in the foreground and adds an unread item to the
            // list.
            var screen = app.Run("push id=N9 type=GENERIC title=\"Nou horari\" message=\"Obrim dissabtes.\"", "tap 2");
            Assert.Contains("[1] toolbar \"1\"", screen);
            Assert.Contains("[2] item \"Nou horari\"", screen);
            Assert.Contains("[4] item \"Anna Puig Soler | Cita programada\"", screen);

            // An appointment's notification opens the upcoming appointments, listed.
            screen = app.Run("tap 4");
            Assert.Contains("=== AppointmentsPage \"Les teves cites\"", screen);
            Assert.Contains("item \"Cardiologia |", screen);
            // Opening the notification clears the unread flag for every one of the user's
            // notifications.
            Assert.DoesNotContain(app.Data.User("anna.puig@example.com").Notifications, n => n.IsUnread);

            // The push is tapped while the app sleeps, so the app opens it only after it resumes
            // and the PIN has been entered.
            app.Run("back", "back", "sleep", "pushtap id=N10 type=APPOINTMENT_NEW id_patient=P1 id_appointment=A3 title=Cita message=\"Teniu una nova cita.\"");
            Assert.Contains("=== LockScreenPage", app.Run("resume"));
            screen = app.Run("type 1 1234", "tap OK");
            Assert.Contains("snackbar \"Teniu una nova cita.\"", screen);
            Assert.Contains("=== AppointmentsPage", app.Run("tap Veure"));
        }

        [Fact]
        public void J24_LanguageSwitchSavesTheLocaleAndRestartsOnMySpace()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Run("tap 1", "tap Configuració");
            // The language choices act as a pair: turning on element 3 turns element 2 off.
            Assert.Contains("[2] checkbox off", app.Run("toggle 3"));

            var screen = app.Run("tap Desar");

            Assert.Contains("=== MySpacePage \"Inicio\"", screen);
            // Saving stores the locale on the server and restarts on the main page with the new
            // language title.
            Assert.Equal("es_ES", (string)app.Data.User("anna.puig@example.com").User["Locale"]);

            screen = app.Run("tap 1", "tap Configuración", "toggle 2", "tap Guardar");

            Assert.Contains("=== MySpacePage \"Inici\"", screen);
            Assert.Equal("ca_ES", (string)app.Data.User("anna.puig@example.com").User["Locale"]);

            // Without network only the phone's language changes.
            app.Network(false);
            screen = app.Run("tap 1", "tap Configuració", "toggle 3", "tap Desar");
            Assert.Contains("=== MySpacePage \"Inicio\"", screen);
            Assert.DoesNotContain("! error", screen);
            // Offline, the screen changes language but the server locale stays as it was.
            Assert.Equal("ca_ES", (string)app.Data.User("anna.puig@example.com").User["Locale"]);
            app.Network(true);
            app.Run("tap 1", "tap Configuración", "toggle 2", "tap Guardar");

            // The single registered device carries the topics, which are compared against the
            // switch at element 5.
            var topics = Assert.Single(app.Data.Devices.Values).Topics;
            // The loop starts from the switch's current state and toggles it twice, so it ends
            // where it began whichever state it found.
            var on = app.Run("tap 1", "tap Configuració").Contains("[5] switch on");
            // Opened again, the page shows what was switched and changes nothing by itself.
            foreach (var state in new[] { !on, on })
            {
                app.Run("toggle 5");
                Assert.Contains($"[5] switch {(state ? "on" : "off")}", app.Run("back", "tap 1", "tap Configuració"));
                // Leaving the page applies the switch, and reopening it shows the same state
                // without changing the topics again.
                Assert.Equal(state, topics.Contains("news"));
            }
        }

        [Fact]
        public void J25_UnsubscribeRemovesTheUserAndWipesTheSession()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Run("tap 1", "tap Donar-se de baixa", "type 2 anna@example.com", "type 3 Canvio de ciutat.");

            // A confirmation address that is not the signed-in user's is refused and the account
            // remains.
            Assert.Contains("No és el teu usuari", app.Run("tap 4", "tap 1"));
            Assert.NotNull(app.Data.User("anna.puig@example.com"));

            var screen = app.Run("tap 6", "type 2 anna.puig@example.com", "tap 4", "tap 1");

            Assert.Contains("=== LogInPage", screen);
            Assert.Null(app.Data.User("anna.puig@example.com"));
            // A successful unsubscribe deletes the user, records the given reason as a message and
            // removes every session token.
            Assert.Equal(new Message("unsubscribe", "anna.puig@example.com", "Canvio de ciutat."), Assert.Single(app.Data.Messages));
            Assert.Empty(app.Data.Tokens);
        }

        [Fact]
        public void J25_WithoutNetworkNothingIsUnsubscribed()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Run("tap 1", "tap Donar-se de baixa", "type 2 anna.puig@example.com");

            app.Network(false);
            var screen = app.Run("tap 4", "tap 1");

            Assert.DoesNotContain("! error", screen);
            // Offline, the request is not sent and the account remains on the server.
            Assert.NotNull(app.Data.User("anna.puig@example.com"));
        }

        [Fact]
        public void J26_LogOutOnlyWhenConfirmed()
        {
            using var app = new AppSession();
            app.SignIn();

            app.Run("tap 1", "tap Tancar sessió");
            // Answering no keeps the session and its token.
            Assert.Contains("=== MySpacePage", app.Run("answer no"));
            Assert.Single(app.Data.Tokens);

            app.Run("tap 1", "tap Tancar sessió");
            Assert.Contains("=== LogInPage", app.Run("answer yes"));
            Assert.Empty(app.Data.Tokens);
            // Logging out unlinks the device from the user as well as dropping the token.
            Assert.Null(Assert.Single(app.Data.Devices.Values).Uid);
        }

        [Fact]
        public void J27_RenewedOnStartAndResumeAndClosedWhenTheServerRevokes()
        {
            using var app = new AppSession();
            app.SignIn();
            // The test reads the same storage service the app uses, so it sees the JWT the app
            // keeps.
            var storage = DependencyService.Get<SecureStorageService>();
            var token = storage.GetValue("jwt");

            // A restart with a stored session renews the token: the new value differs and the
            // server knows it.
            Assert.Contains("Has oblidat el PIN?", app.Run("restart"));
            var renewed = storage.GetValue("jwt");
            Assert.NotEqual(token, renewed);
            Assert.Contains(renewed, app.Data.Tokens.Keys);

            app.Run("type 1 1234", "tap OK", "sleep", "resume");
            Assert.NotEqual(renewed, storage.GetValue("jwt"));

            // Clearing the server's tokens revokes the session, so the next renewal fails, the app
            // returns to log-in and the stored JWT is deleted.
            app.Data.Tokens.Clear();
            var screen = app.Run("sleep", "resume");

            Assert.Contains("=== LogInPage", screen);
            Assert.False(storage.HasKey("jwt"));
        }
    }
}
