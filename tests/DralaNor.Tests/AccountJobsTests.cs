/*
 * Drives the app through scripted sessions to check the account flows end to end. Each test opens
 * its own AppSession and feeds it commands such as tap, type, pick, answer, back, restart, sleep
 * and resume through Run or SignIn. Each test then checks the screen text that comes back against
 * the fake server data in app.Data. Stored reads what the app kept in secure storage, so a test
 * can check what survives a sign-in, a PIN reset or a restart. Each session is disposed when its
 * test ends, so no state is shared between tests.
 */
using DralaNor.Services;
using Microsoft.Maui.Controls;

namespace DralaNor.Tests
{
    /// <summary>J2-J8: sign in, PIN, sign up, password recovery, lock and unlock, PIN and password changes.</summary>
    public class AccountJobsTests
    {
        /// <summary>
        /// Runs the lookup through the host's dispatcher and returns null when HasKey reports the
        /// key absent instead of calling GetValue, so a test can assert that a flow removed a key.
        /// </summary>
        static string Stored(AppSession app, string key) => app.Host.Dispatcher.Invoke(() =>
        {
            // The service is resolved inside the dispatcher call on every read, so each assertion
            // sees storage as it is at that moment.
            var storage = DependencyService.Get<SecureStorageService>();
            return storage.HasKey(key) ? storage.GetValue(key) : null;
        });

        [Fact]
        public void J2_SignInStoresTheSessionAndThePinAndGreetsTheActivePatient()
        {
            using var app = new AppSession();

            // SignIn runs the whole sign-in path and returns the screen it ends on, which here is
            // the dashboard with its toolbar and greeting.
            var screen = app.SignIn();

            Assert.Contains("Anna Puig Soler", screen);
            Assert.Contains("[1] toolbar [sidebar_menu_icon]", screen);
            // The stored JWT is the key into the fake server's token table, so this proves the
            // phone kept a token that the server issued for user U1.
            Assert.Equal("U1", app.Data.Tokens[Stored(app, "jwt")].Uid);
            Assert.Equal("U1", Stored(app, "uid"));
            Assert.Contains("Anna Puig Soler", Stored(app, "main_patient"));
            Assert.Contains("Anna Puig Soler", Stored(app, "active_patient"));
            // Sign-in also keeps the patient's HIS id, the access level and the must-change flag,
            // all as strings; the flag holds the text of a bool, hence "False".
            Assert.Equal("P1", Stored(app, "HisId"));
            Assert.Equal("FULL", Stored(app, "AccessLevel"));
            Assert.Equal("False", Stored(app, "MustChangePassword"));
            // This is the PIN typed twice during SignIn, which the PIN and lock screens later
            // compare against, as J5 and J7 show.
            Assert.Equal("1234", Stored(app, "pin"));
        }

        [Fact]
        public void J2_UnknownEmailWrongPasswordAndDifferentPinsAreRefused()
        {
            using var app = new AppSession();

            // An address the server does not know ends on the not-found page and never reaches the
            // password step.
            var screen = app.Run("tap Ja estic registrat", "type 1 nobody@example.com", "tap Continuar");
            Assert.Contains("=== EmailNotFoundPage", screen);

            // back returns to the email step; a wrong password raises an alert, and the server
            // issues no token and the phone stores none.
            screen = app.Run("back", "type 1 anna.puig@example.com", "tap Continuar", "type 2 Wrong-1", "tap Entrar");
            Assert.Contains("! alert \"\": \"Usuari o contrasenya incorrectes.\"", screen);
            Assert.Empty(app.Data.Tokens);
            Assert.Null(Stored(app, "jwt"));

            // answer yes dismisses the alert; after the right password, PIN setup refuses two
            // different entries and stores no PIN.
            screen = app.Run("answer yes", "type 2 Anna-2026", "tap Entrar", "type 1 1234", "type 2 4321", "tap Registrar");
            Assert.Contains("=== SetupPINPage", screen);
            Assert.Contains("Els PIN no coincideixen.", screen);
            Assert.Null(Stored(app, "pin"));
        }

        [Fact]
        public void J3_SignUpCreatesTheUserWithTheFormsFields()
        {
            using var app = new AppSession();

            // The numbers are the control indices printed in brackets on the screen; the town is
            // never typed, because the postal code fills it, as checked next.
            var screen = app.Run("tap Usuari nou", "type 1 laia.ferrer@example.com", "tap Següent",
                "type 2 Laia", "type 3 Ferrer", "type 4 Roca", "type 7 12345678Z", "type 8 Carrer Major", "type 9 12",
                "type 13 08201", "type 17 612345678", "pick 20 1990-05-17", "pick 22 Dona", "pick 24 Mútua del Vallès");
            // Index 14 gets its town from the postal code typed into index 13, and this is checked
            // before submitting.
            Assert.Contains("[14] entry \"\": \"Sabadell\"", screen);
            screen = app.Run("tap Nou compte");

            Assert.Contains("=== SuccessSignUpPage", screen);
            // Each form field is checked in the user record the fake server received, including
            // the nested address, phone and insurance objects.
            var user = app.Data.User("laia.ferrer@example.com").User;
            Assert.Equal("Laia", (string)user["Name"]);
            Assert.Equal("Roca", (string)user["Surname2"]);
            Assert.Equal("12345678Z", (string)user["Nif"]);
            Assert.Equal("Sabadell", (string)user["Address"]["Location"]["Town"]);
            Assert.Equal("612345678", (string)user["Phones"][0]["Number"]);
            // Only the start is compared, so a time part after the picked day does not matter.
            Assert.StartsWith("1990-05-17", (string)user["BirthDate"]);
            Assert.Equal("Mútua del Vallès", (string)user["Insured"]["Insurance"]["Name"]);

            // After success, tapping 1 leads to the sign-in screen, where the new address is shown
            // and cannot be edited.
            screen = app.Run("tap 1");
            Assert.Contains("\"laia.ferrer@example.com\" (disabled)", screen);
        }

        [Fact]
        public void J3_EmptyFieldsAreListedAndAKnownEmailIsOfferedTheLogIn()
        {
            using var app = new AppSession();
            // The count is taken first to prove that neither refused attempt created a user.
            var users = app.Data.Users.Count;

            // An address whose domain ends in four letters is a valid one.
            var screen = app.Run("tap Usuari nou", "type 1 nova@example.info", "tap Següent", "type 2 Laia", "tap Nou compte");
            // Only the missing field is listed: the name was typed, the first surname was not.
            Assert.Contains("No s'ha pogut completar el registre | Cal omplir el primer cognom.", screen);
            Assert.DoesNotContain("Cal omplir el nom.", screen);

            // An address that is already registered is stopped at the first step, and the user
            // count stays the same.
            screen = app.Run("tap Tornar", "type 1 anna.puig@example.com", "tap Següent");
            Assert.Contains("Aquest correu electrònic ja existeix al nostre sistema.", screen);
            Assert.Equal(users, app.Data.Users.Count);
        }

        [Fact]
        public void J4_RecoverPasswordRecordsTheRequestAndAnEmptyEmailIsRefused()
        {
            using var app = new AppSession();

            // Sending with the email field empty raises an error alert, and no recovery request
            // reaches the server.
            var screen = app.Run("tap Ja estic registrat", "tap He oblidat la contrasenya", "tap Enviar");
            Assert.Contains("! alert \"Error\": \"Primer introdueix un correu electrònic vàlid.\"", screen);
            Assert.Empty(app.Data.RecoveryRequests);

            // After the alert is dismissed, field 2 takes the address and the server records
            // exactly that one request.
            screen = app.Run("answer yes", "type 2 anna.puig@example.com", "tap Enviar");

            Assert.Contains("Sol·licitud enviada correctament", screen);
            Assert.Equal(new[] { "anna.puig@example.com" }, app.Data.RecoveryRequests);
        }

        [Fact]
        public void J5_PinSignInAfterRestart()
        {
            using var app = new AppSession();
            app.SignIn();

            // restart reopens the app on the PIN screen because a session is stored; a wrong PIN
            // shows an error and keeps the patient's data hidden.
            var screen = app.Run("restart", "type 1 9999", "tap OK");
            Assert.Contains("PIN incorrecte", screen);
            Assert.DoesNotContain("Anna Puig Soler", screen);

            // Going back to PIN entry and typing the stored PIN reaches the dashboard.
            screen = app.Run("tap Tornar enrere", "type 1 1234", "tap OK");
            Assert.Contains("Anna Puig Soler", screen);

            // Asking for a new PIN clears the stored PIN, token and main patient and leads to
            // password sign-in, recognised by its forgotten-password link.
            screen = app.Run("restart", "tap Has oblidat el PIN?", "tap Nou PIN");
            Assert.Contains("He oblidat la contrasenya", screen);
            Assert.Null(Stored(app, "pin"));
            Assert.Null(Stored(app, "jwt"));
            Assert.Null(Stored(app, "main_patient"));
        }

        [Fact]
        public void J6_ResumeLocksARestrictedPageAndUnlockReturnsToIt()
        {
            using var app = new AppSession();
            app.SignIn();
            // Opens the personal data page from the menu, which is the page the resume below
            // locks.
            app.Run("tap 1", "tap Les meves dades");

            // sleep followed by resume puts the lock screen over that page.
            var screen = app.Run("sleep", "resume");
            Assert.Contains("=== LockScreenPage", screen);

            screen = app.Run("type 1 9999", "tap OK");
            Assert.Contains("=== LockScreenPage", screen);
            Assert.Contains("PIN incorrecte", screen);

            // After a wrong PIN the lock screen stays; the right PIN returns to the locked page
            // with its navigation path intact.
            screen = app.Run("tap Tornar enrere", "type 1 1234", "tap OK");
            Assert.Contains("=== PersonalDataPage \"Les meves dades\"   [MySpacePage > PersonalDataPage]", screen);

            // Once a fingerprint is enrolled, resume shows the fingerprint prompt, and accepting
            // it unlocks without a PIN.
            screen = app.Run("enrol", "sleep", "resume");
            Assert.Contains("! fingerprint", screen);
            screen = app.Run("answer yes");
            Assert.Contains("=== PersonalDataPage \"Les meves dades\"   [MySpacePage > PersonalDataPage]", screen);
        }

        [Fact]
        public void J7_ChangePinAndTheNewOneUnlocks()
        {
            using var app = new AppSession();
            app.SignIn();

            // Two different PINs are refused, and the stored PIN keeps its old value.
            var screen = app.Run("tap 1", "tap Canviar la contrasenya", "tap Canviar el PIN", "type 1 5678", "type 2 5679", "tap Desar");
            Assert.Contains("Els PIN no coincideixen.", screen);
            Assert.Equal("1234", Stored(app, "pin"));

            // D'acord dismisses the mismatch message; two matching PINs replace the stored one,
            // and the restart proves the new PIN unlocks.
            app.Run("tap D'acord", "type 1 5678", "type 2 5678", "tap Desar");
            Assert.Equal("5678", Stored(app, "pin"));

            screen = app.Run("restart", "type 1 5678", "tap OK");
            Assert.Contains("Anna Puig Soler", screen);
        }

        [Fact]
        public void J8_ChangePasswordOnTheServer()
        {
            using var app = new AppSession();
            app.SignIn();

            // Fields 2 to 4 take the current, new and repeated password, and 5 saves; the new
            // password must reach the server's user record.
            var screen = app.Run("tap 1", "tap Canviar la contrasenya", "type 2 Anna-2026", "type 3 Nova-2027", "type 4 Nova-2027", "tap 5");

            Assert.Contains("=== SuccessChangePasswordPage", screen);
            Assert.Equal("Nova-2027", app.Data.User("anna.puig@example.com").Password);
        }

        [Fact]
        public void J8_WrongCurrentDifferentRepeatSameOrRefusedPasswordChangesNothing()
        {
            using var app = new AppSession();
            app.SignIn();
            // The server's record is kept so its password can be checked, and later changed
            // without the app knowing.
            var user = app.Data.User("anna.puig@example.com");

            // A wrong current password is refused with an error message.
            var screen = app.Run("tap 1", "tap Canviar la contrasenya", "type 2 Wrong-1", "type 3 Nova-2027", "type 4 Nova-2027", "tap 5");
            Assert.Contains("Contrasenya no és correcta", screen);

            // tap 8 dismisses that message; field 3 still holds the earlier new password, so only
            // the repeat differs and a mismatch alert appears.
            screen = app.Run("tap 8", "type 2 Anna-2026", "type 4 Nova-2028", "tap 5");
            Assert.Contains("! alert \"Les contrasenyes no coincideixen\"", screen);

            // A new password equal to the current one is refused as well, and the server still has
            // the original.
            screen = app.Run("answer yes", "type 3 Anna-2026", "type 4 Anna-2026", "tap 5");
            Assert.Contains("! alert \"Mateixa contrasenya\"", screen);
            Assert.Equal("Anna-2026", user.Password);

            // The password was changed elsewhere: the server refuses the one this phone knows.
            user.Password = "Other-2027";
            // The app sends the current password it knows, the server refuses it, and the success
            // page never appears, so the password set elsewhere stays.
            screen = app.Run("answer yes", "type 3 Nova-2027", "type 4 Nova-2027", "tap 5");
            Assert.Contains("Contrasenya no és correcta", screen);
            Assert.DoesNotContain("SuccessChangePasswordPage", screen);
            Assert.Equal("Other-2027", user.Password);
        }
    }
}
