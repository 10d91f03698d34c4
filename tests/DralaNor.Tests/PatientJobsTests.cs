/*
 * Drives patient tasks end to end through an AppSession: each test seeds server data on app.Data
 * where needed, signs in, plays scripted commands through Run and checks both the returned screen
 * text and the server state afterwards. Commands such as "tap 5", "type 2 text" or "toggle 3"
 * address elements by the bracketed index the screen dump prints, as in "[14] entry". Dump lines
 * starting "===" name the page, "! alert" shows a dialog that "answer yes" or "answer no" closes,
 * and "! error" marks an unhandled failure. Network(false) cuts the connection partway through a
 * test, and those tests check that no "! error" line appears.
 */
using System.Text.Json.Nodes;
using DralaNor.Server;

namespace DralaNor.Tests
{
    public class PatientJobsTests
    {
        [Fact]
        public void J15_AnotherPatientBecomesActiveOnTheServerAndOnTheDashboard()
        {
            // The using declaration disposes the session when the test ends, so every test starts
            // from fresh server data.
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Usuaris", "tap 5", "tap Canviar de pacient");

            // Active holds the id of the selected patient on the server's user record, so this
            // shows the switch reached the server and not only the screen.
            Assert.Equal("P2", app.Data.User("anna.puig@example.com").Active);
            Assert.Contains("=== MySpacePage", screen);
            Assert.Contains("tap \"Pau Puig Vidal\"", screen);
        }

        [Fact]
        public void J16_APermissionIsAddedChangedAndRemovedOnTheServer()
        {
            using var app = new AppSession();
            app.SignIn();
            // The list is captured once and read again after each Run, so these assertions depend
            // on the server changing this same collection in place.
            var shared = app.Data.Patient("P1").Shared;

            var screen = app.Run("tap Usuaris", "tap Compartir dades clíniques", "type 2 jordi.vila@example.com", "toggle 3", "tap Desar");
            Assert.Contains("! alert \"Compartit correctament\"", screen);
            // The success alert stays on screen until it is answered, so it is closed before the
            // next step.
            app.Run("answer yes");
            Assert.Equal("ALLOWED_READ", Assert.Single(shared, p => p.Id == "P4").AccessType);

            screen = app.Run("tap 8", "toggle 4", "tap Desar", "answer yes");
            // Editing the permission changes its access type in place, so the list still holds one
            // entry and not a second one.
            Assert.Equal("ALLOWED", Assert.Single(shared).AccessType);
            Assert.Contains("item \"jordi.vila@example.com", screen);

            // The pop-up's NO keeps the permission, SÍ removes it.
            screen = app.Run("tap 7", "tap NO");
            Assert.DoesNotContain("Segur que vols eliminar", screen);
            Assert.Single(shared);
            screen = app.Run("tap 7", "tap SÍ");
            Assert.Empty(shared);
            // Removing the last permission leaves the page's empty-list message.
            Assert.Contains("En aquest moment no comparteixes les teves dades amb cap usuari.", screen);
        }

        [Fact]
        public void J16_AnUnknownUserIsNotFoundAndNothingIsShared()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Usuaris", "tap Compartir dades clíniques", "type 2 nobody@example.com", "toggle 3", "tap Desar");

            // An address the server does not know gives this alert, and nothing is added to the
            // shared list.
            Assert.Contains("! alert \"No s'ha pogut compartir\": \"No s'ha trobat l'usuari.\"", screen);
            app.Run("answer yes");
            Assert.Empty(app.Data.Patient("P1").Shared);
        }

        [Fact]
        public void J16_WhatTheServerRefusesIsToldAndStaysListed()
        {
            // Jordi shares his data with Anna, read-only: she may not share, change or remove his permissions.
            using var app = new AppSession();
            // The permission is added before SignIn so that the account already holds it when the
            // app first loads its data.
            app.Data.Patient("P4").Shared.Add(new Permission { Login = "anna.puig@example.com", Id = "P1", AccessType = "ALLOWED_READ" });
            app.SignIn();
            // Switching to the other patient before opening the sharing page means each later
            // operation acts on that patient's permissions, which only allow reading.
            var screen = app.Run("tap Usuaris", "tap 9", "tap Canviar de pacient", "tap Usuaris", "tap Compartir dades clíniques");
            Assert.Contains("item \"anna.puig@example.com", screen);

            screen = app.Run("type 2 anna.puig@example.com", "toggle 4", "tap Desar");
            // A refused share shows the server's generic message inside the share alert.
            Assert.Contains("! alert \"No s'ha pogut compartir\": \"No s'ha pogut fer l'operació. Torna-ho a provar més tard.\"", screen);

            screen = app.Run("answer yes", "tap 8", "toggle 4", "tap Desar");
            // A refused change shows the same message under an "Error" title instead.
            Assert.Contains("! alert \"Error\": \"No s'ha pogut fer l'operació. Torna-ho a provar més tard.\"", screen);

            screen = app.Run("answer yes", "tap 7", "tap SÍ");
            // A refused removal leaves the entry listed and the server permission unchanged.
            Assert.Contains("item \"anna.puig@example.com", screen);
            Assert.Equal("ALLOWED_READ", Assert.Single(app.Data.Patient("P4").Shared).AccessType);

            // Without network the page opens and nothing is shared.
            app.Network(false);
            // With the network off, opening the page and saving must neither crash nor raise an
            // error line.
            Assert.DoesNotContain("! error", app.Run("back", "tap Compartir dades clíniques"));
            Assert.DoesNotContain("! error", app.Run("type 2 anna.puig@example.com", "toggle 4", "tap Desar"));
        }

        [Fact]
        public void J17_PhoneAndAddressChangeOnTheServerAndThePostalCodeGivesTheCity()
        {
            using var app = new AppSession();
            app.SignIn();

            // A postal code the catalogue does not know leaves the town as it was.
            var screen = app.Run("tap Canviar les dades personals", "type 13 99999");
            // Entry 14 holds the town; a postal code the catalogue lacks leaves its earlier value
            // and raises no error.
            Assert.Contains("[14] entry \"\": \"Barcelona\"", screen);
            Assert.DoesNotContain("! error", screen);
            screen = app.Run("type 17 699111222", "type 8 Gran de Sant Andreu", "type 13 08201");
            // A known postal code fills the town as soon as it is typed, before saving.
            Assert.Contains("[14] entry \"\": \"Sabadell\"", screen);
            screen = app.Run("tap Desar");

            Assert.Contains("=== PopUpPage", screen);
            Assert.Contains("Les teves dades personals s'han modificat correctament.", screen);
            var user = app.Data.User("anna.puig@example.com").User;
            Assert.Equal("Gran de Sant Andreu", (string)user["Address"]["Street"]);
            Assert.Equal("Sabadell", (string)user["Address"]["Location"]["Town"]);
            // The number typed into entry 17 is stored on the server as a phone of type MOBILE.
            Assert.Contains(user["Phones"].AsArray(), p => (string)p["Number"] == "699111222" && (string)p["Type"] == "MOBILE");
        }

        [Fact]
        public void J17_AnEmptiedRequiredFieldIsNamedAndNothingIsSent()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Canviar les dades personals", "type 2 ", "tap Desar");

            // Blanking entry 2 makes the validation message name the missing field, and the server
            // name stays unchanged.
            Assert.Contains("No s'han pogut actualitzar les dades personals | Cal omplir el nom.", screen);
            Assert.Equal("Anna", (string)app.Data.User("anna.puig@example.com").User["Name"]);
        }

        [Fact]
        public void J17_WithAFieldMissingOnTheServerAndTheBlankInsurancePickedBackLeaves()
        {
            using var app = new AppSession();
            // Blanking the second surname on the server before sign-in makes the form load with a
            // required field already empty.
            app.Data.User("anna.puig@example.com").User["Surname2"] = "";
            app.SignIn();

            var screen = app.Run("tap Canviar les dades personals", "pick 25", "tap Desar");
            Assert.Contains("Cal omplir el segon cognom.", screen);

            // Closing the validation message and going back must return to the main page without
            // an error.
            screen = app.Run("tap Tornar", "back");
            Assert.Contains("=== MySpacePage", screen);
            Assert.DoesNotContain("! error", screen);
        }

        [Fact]
        public void J17_ADocumentNumberTheServerRefusesIsToldAsAFailure()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Canviar les dades personals", "type 7 87654321X", "tap Desar");

            Assert.Contains("No s'han pogut actualitzar les dades personals", screen);
            Assert.DoesNotContain("s'han modificat correctament", screen);
            // The document number on the server keeps its old value after the server refuses the
            // new one.
            Assert.Equal("12345678Z", (string)app.Data.User("anna.puig@example.com").User["Nif"]);
        }

        [Fact]
        public void J17_NoPhonesAndAnInsuranceOutsideTheCatalogueStillSave()
        {
            using var app = new AppSession();
            var user = app.Data.User("anna.puig@example.com").User;
            // With no phones and an insurance code the form's choices do not list, the form must
            // still save once a mobile is given.
            user["Phones"] = new JsonArray();
            user["Insured"]["Insurance"]["Code"] = "OLD";
            app.SignIn();

            var screen = app.Run("tap Canviar les dades personals", "tap Desar");
            Assert.Contains("Cal omplir el telèfon mòbil.", screen);
            screen = app.Run("tap Tornar", "type 17 699111222", "tap Desar");

            Assert.Contains("Les teves dades personals s'han modificat correctament.", screen);
            user = app.Data.User("anna.puig@example.com").User;
            // The unknown insurance code reaches the server unchanged instead of being replaced.
            Assert.Equal("OLD", (string)user["Insured"]["Insurance"]["Code"]);
            Assert.Equal("MOBILE", (string)Assert.Single(user["Phones"].AsArray())["Type"]);
        }

        [Fact]
        public void J18_ReportsAndTestsAreFilteredAndOpenedAsPdf()
        {
            using var app = new AppSession();
            app.SignIn();

            // Without network the lists are empty, and come once it is back.
            app.Network(false);
            var screen = app.Run("tap Documents");
            // Offline, the documents page shows the empty-list message rather than an error.
            Assert.Contains("En aquest moment no tens cap informe.", screen);
            Assert.DoesNotContain("! error", screen);
            app.Network(true);
            // The page is left and opened again so the lists load now that the network is back;
            // the filter typed into entry 11 leaves only matching reports.
            screen = app.Run("back", "tap Documents", "type 11 Alta");
            Assert.Contains("item \"Informe d'alta", screen);
            Assert.DoesNotContain("Informe de consulta", screen);
            app.Run("tap 13");
            // Host.Opened records what the app handed to the platform to open, and the last entry
            // is the chosen report's file.
            Assert.EndsWith("R1.pdf", app.Host.Opened.Last());
            // Without network, opening one tells so and the loading ends.
            app.Network(false);
            screen = app.Run("tap 13");
            // Offline, opening a document shows a message with one button, and no loading
            // indicator stays behind.
            Assert.Contains("tap \"No s'ha pogut obtenir el document. | D'acord\"", screen);
            Assert.DoesNotContain("! loading", screen);
            Assert.DoesNotContain("! error", screen);
            app.Network(true);

            // Toggling element 10 switches from reports to tests, and the filter applies to that
            // list too.
            screen = app.Run("tap D'acord", "toggle 10");
            Assert.Contains("Analítica de sang", screen);
            Assert.Contains("Ressonància magnètica", screen);
            app.Run("type 11 Sang", "tap 13");
            Assert.EndsWith("T1.pdf", app.Host.Opened.Last());
            app.Network(false);
            screen = app.Run("tap 13");
            Assert.Contains("tap \"No s'ha pogut obtenir el document. | D'acord\"", screen);
            Assert.DoesNotContain("! error", screen);
        }

        [Fact]
        public void J19_ThePromotionsOfTheLanguageAndOneInDetail()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Notícies");
            // Only the promotions in the user's language are expected, each listed as title and
            // subtitle.
            Assert.Contains("Revisió cardiològica | Cuida el teu cor", screen);
            Assert.Contains("Fisioteràpia | Bons de cinc sessions", screen);

            screen = app.Run("tap 2");
            Assert.Contains("=== PromotionDetailsPage", screen);
            Assert.Contains("Inclou electrocardiograma", screen);
        }

        [Fact]
        public void J20_TheHospitalPageOpensTheMapAddress()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap 1", "tap El teu hospital");
            Assert.Contains("\"Hospital ELNELOR Barcelona\"", screen);
            Assert.Contains("Carrer de Provença, 120", screen);

            app.Run("tap Com arribar-hi");
            // The directions button hands a maps query to the platform instead of showing a map in
            // the app.
            Assert.Contains("maps.google.com/maps?&z=10&q=41.3870+2.1490", app.Host.Opened.Last());
        }

        [Fact]
        public void J21_TheLegalNoticeOfTheLanguageFromTheLogInPage()
        {
            using var app = new AppSession();

            // The notice opens from the log-in page without signing in.
            var screen = app.Run("tap Avís legal");

            Assert.Contains("=== LegalNoticePage", screen);
            Assert.Contains("Aquesta aplicació és del grup hospitalari ELNELOR.", screen);

            // Started without network, the notice comes from the phone.
            app.Network(false);
            // Restarting offline still shows the notice, so it must come from what the phone
            // stored on an earlier start.
            Assert.Contains("Aquesta aplicació és del grup hospitalari ELNELOR.", app.Run("restart", "tap Avís legal"));
        }
    }
}
