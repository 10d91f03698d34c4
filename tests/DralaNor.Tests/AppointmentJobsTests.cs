/*
 * Drives the appointment flows end to end through AppSession scripts: booking when signed in or as
 * a guest, browsing upcoming and past visits, and changing, cancelling, reusing and checking in.
 * The helpers read control numbers off the rendered screen instead of fixing them, because days,
 * time pickers and buttons shift with the calendar month and the free slots. Several tests turn
 * the network off with app.Network(false) to check three things: the failure is shown, app.Data
 * stays unchanged, and the same step succeeds once the network is back. CalendarStore and
 * app.Host.Opened are read directly to see the event added and the links opened.
 */
using System.Text.RegularExpressions;
using Plugin.Maui.CalendarStore;

namespace DralaNor.Tests
{
    public class AppointmentJobsTests
    {
        // The number of the last line of the screen that matches (a day, a picker, a button).
        static string No(string screen, string pattern) =>
            Regex.Matches(screen, @"\[(\d+)\] " + pattern).Last().Groups[1].Value;

        // Taps the last marked day of the calendar's month, or of the next month when none is left.
        static string TapMarkedDay(AppSession app, string screen)
        {
            // When no marked day is left in the shown month, > moves to the next month, and the
            // screen after that tap is the one searched.
            if (!screen.Contains("(marked)"))
                screen = app.Run("tap >");
            // No takes the last match, so the latest marked day is tapped. For example, with "[31]
            // day "12" (marked)" and "[35] day "20" (marked)" it taps 35; if even the next month
            // has none, Last throws and the test fails.
            return app.Run("tap " + No(screen, @"day ""\d+"" \(marked\)"));
        }

        // From the dashboard: a Mútua (Mútua del Vallès) knee-team visit with Dra. Núria Roca Pons,
        // on the last marked day, at its first free time; returns the screen with the confirm overlay.
        static string FillBooking(AppSession app)
        {
            // In this form, 2, 6, 8 and 10 are the insurance, specialty, team and doctor pickers;
            // choosing a specialty fills the team picker with its units and a blank choice.
            var screen = app.Run("tap Demanar cita", "tap Nova cita", "pick 2 Mútua", "pick 6 Traumatologia");
            Assert.Contains("( | Unitat de genoll | Unitat d'espatlla)", screen);
            // Choosing a team narrows the doctor picker to that team's doctors.
            screen = app.Run("pick 8 Unitat de genoll", "pick 10 Núria Roca Pons");
            Assert.Contains("( | Núria Roca Pons)", screen);
            screen = TapMarkedDay(app, screen);
            // The time picker's number is read from the screen after the day tap, because its
            // position depends on the calendar above it.
            screen = app.Run($"pick {No(screen, "picker")} a les");
            // The first tap on the confirm button only opens the confirmation overlay; the caller
            // taps again to book.
            return app.Run("tap " + No(screen, @"button ""Confirmar la cita"""));
        }

        [Fact]
        public void J9_BookAnAppointment()
        {
            using var app = new AppSession();
            app.SignIn();
            // Counting first shows that exactly one appointment was added.
            var before = app.Data.Appointments.Count;

            var confirm = FillBooking(app);
            Assert.Contains("Ja gairebé tens la cita demanada", confirm);
            // The overlay adds a second confirm button after the form's, so the last match is the
            // overlay's own.
            var screen = app.Run("tap " + No(confirm, @"button ""Confirmar la cita"""));

            Assert.Contains("=== SuccessfulAppointmentScheduledPage", screen);
            var booked = app.Data.Appointments.Last();
            // The overlay showed the booked gap's time as hours and minutes.
            Assert.Contains($"a les {booked.Gap.Date:HH:mm}", confirm);
            Assert.Equal(before + 1, app.Data.Appointments.Count);
            // The booking carries the signed-in patient's HIS id and the chosen doctor, team and
            // insurance codes.
            Assert.Equal(("P1", "D3", "TG", "MV"), (booked.HisId, booked.Gap.DoctorCode, booked.Gap.TeamCode, booked.InsuranceCode));
            // The booked slot is no longer free when another caller asks for it.
            Assert.False(app.Data.IsFree(booked.Gap.UUID, "another phone"));
            screen = app.Run("tap 1", "tap Cites");
            // Two list items now match this doctor and visit kind, so the new booking appears
            // beside the one the data already had.
            Assert.Equal(2, Regex.Matches(screen, "Núria Roca Pons Primera visita").Count);
        }

        [Fact]
        public void J9_ABookingThatFailsCanBeConfirmedAgain()
        {
            using var app = new AppSession();
            app.SignIn();
            var before = app.Data.Appointments.Count;
            var confirm = FillBooking(app);

            // With the network off, confirming shows a failure popup and nothing is posted.
            app.Network(false);
            var screen = app.Run("tap " + No(confirm, @"button ""Confirmar la cita"""));
            Assert.Contains("\"No s'ha pogut demanar la cita | Alguna cosa ha fallat en demanar la cita. Torna-ho a provar. | D'acord\"", screen);
            Assert.Equal(before, app.Data.Appointments.Count);
            app.Network(true);
            // Once the popup is dismissed, the overlay's confirm button, at the number read
            // earlier, books the slot on the retry.
            screen = app.Run("tap D'acord", "tap " + No(confirm, @"button ""Confirmar la cita"""));

            Assert.Contains("=== SuccessfulAppointmentScheduledPage", screen);
            Assert.Equal(before + 1, app.Data.Appointments.Count);
        }

        [Fact]
        public void J9_AnUnmarkedDayIsUnavailable()
        {
            using var app = new AppSession();
            app.SignIn();
            // For a private visit the pickers at 2, 4, 6 and 8 are type, specialty, doctor and
            // visit kind.
            var screen = app.Run("tap Demanar cita", "tap Nova cita", "pick 2 Privada", "pick 4 Dermatologia", "pick 6 Marc Serra Puig", "pick 8 Primera visita");

            // Tapping the last unmarked day raises an alert that only marked dates can be chosen.
            screen = app.Run("tap " + No(screen, @"day ""\d+"" \(unmarked\)"));

            Assert.Contains("! alert \"Data no disponible\": \"Només estan disponibles les dates marcades.\"", screen);
            // After the alert is dismissed no time picker appears, so no day was selected.
            Assert.DoesNotContain("\"Hora\"", app.Run("answer yes"));
        }

        [Fact]
        public void J10_AGuestBookingIsPostedOnceSignedIn()
        {
            using var app = new AppSession();
            // A guest reaches the same form without signing in.
            var screen = app.Run("tap Demanar cita sense registrar-se", "pick 2 Privada", "pick 4 Dermatologia", "pick 6 Marc Serra Puig", "pick 8 Primera visita");
            Assert.Contains("! alert \"Data no disponible\"", app.Run("tap " + No(screen, @"day ""\d+"" \(unmarked\)")));
            screen = TapMarkedDay(app, app.Run("answer yes"));
            screen = app.Run($"pick {No(screen, "picker")} a les");
            screen = app.Run("tap " + No(screen, @"button ""Confirmar la cita"""));
            // The count is taken before the final confirm because a guest's booking is held back
            // and not posted yet.
            var before = app.Data.Appointments.Count;

            // Confirming as a guest leads to an offer to sign in, and following it posts nothing
            // yet.
            screen = app.Run("tap " + No(screen, @"button ""Confirmar la cita"""), "tap Iniciar sessió");
            Assert.Equal(before, app.Data.Appointments.Count);
            // After password sign-in and PIN setup, tap 1 goes on to the dashboard, where the held
            // booking is posted and announced.
            screen = app.Run("type 1 anna.puig@example.com", "tap Continuar", "type 2 Anna-2026", "tap Entrar", "type 1 1234", "type 2 1234", "tap Registrar", "tap 1");
            Assert.Contains("! alert \"Cita desada correctament\"", screen);
            app.Run("answer yes");

            var booked = app.Data.Appointments.Last();
            Assert.Equal(before + 1, app.Data.Appointments.Count);
            // The held booking is posted for the signed-in patient, with the chosen private doctor
            // and the private type.
            Assert.Equal(("P1", "D2", "PRIVATE"), (booked.HisId, booked.Gap.DoctorCode, booked.Type));
        }

        [Fact]
        public void J10_AGuestBookingOutlivesASignUpThatFailsAndIsPostedOnceSignedIn()
        {
            using var app = new AppSession();
            var screen = app.Run("tap Demanar cita sense registrar-se", "pick 2 Privada", "pick 4 Dermatologia", "pick 6 Marc Serra Puig", "pick 8 Primera visita");
            screen = TapMarkedDay(app, screen);
            screen = app.Run($"pick {No(screen, "picker")} a les");
            screen = app.Run("tap " + No(screen, @"button ""Confirmar la cita"""));
            // This time the guest chooses to sign up instead of signing in.
            screen = app.Run("tap " + No(screen, @"button ""Confirmar la cita"""), "tap Registrar-se");
            app.Run("type 1 laia.ferrer@example.com", "tap Següent",
                "type 2 Laia", "type 3 Ferrer", "type 4 Roca", "type 7 12345679S", "type 8 Carrer Major", "type 9 12",
                "type 13 08201", "type 17 612345678", "pick 20 1990-05-17", "pick 22 Dona");
            // The count is taken before the failing sign-up, so the final check sees only the post
            // made at sign-in.
            var before = app.Data.Appointments.Count;

            // Without network the postal code finds nothing and the sign-up fails, sent twice with the second phone empty.
            app.Network(false);
            // The town field keeps the value it got online, and no error shows.
            screen = app.Run("type 13 08201");
            Assert.Contains("[14] entry \"\": \"Sabadell\"", screen);
            Assert.DoesNotContain("! error", screen);
            // The first failure is dismissed with D'acord before the second try, and the second
            // try ends on the same retry popup.
            screen = app.Run("tap Nou compte", "tap D'acord", "tap Nou compte");
            Assert.Contains("tap \"No s'ha pogut fer l'operació. Torna-ho a provar més tard. | D'acord\"", screen);
            Assert.DoesNotContain("! error", screen);
            app.Network(true);

            // The user signs in instead, and the booking is posted then.
            app.Run("tap D'acord", "back");
            // The saved-booking alert after SignIn shows that the guest booking survived the
            // failed sign-up; the server never created that user.
            Assert.Contains("! alert \"Cita desada correctament\"", app.SignIn());
            Assert.Null(app.Data.User("laia.ferrer@example.com"));
            Assert.Equal(before + 1, app.Data.Appointments.Count);
        }

        [Fact]
        public void J11_UpcomingAppointmentsCalendarMapAndDocument()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap Cites");
            Assert.Contains("Porteu la ressonància.", screen);
            Assert.DoesNotContain("Pau Puig", screen);
            // The item's number anchors its actions: with the item at n, the document is n+1, the
            // calendar n+2, the map n+3, modify n+4 and cancel n+5. For example, an item at [40]
            // makes tap 42 add the visit to the calendar.
            var item = No(screen, @"item ""Traumatologia[^\n]*Porteu");
            var n = int.Parse(item);

            screen = app.Run($"tap {n + 2}");
            // Exactly one event reaches the calendar store, with the specialty as its title and
            // the centre as its location.
            var ev = Assert.Single(CalendarStore.Events);
            Assert.Equal(("1", "Traumatologia", "Hospital ELNELOR Barcelona"), (ev.CalendarId, ev.Title, ev.Location));
            Assert.Contains("La cita s'ha afegit al calendari correctament.", screen);

            app.Run("tap D'acord", $"tap {n + 3}");
            // The map action opens a maps link built from the centre's coordinates, which
            // Host.Opened records.
            Assert.Contains("http://maps.google.com/maps?&z=10&q=41.387+2.149&ll=41.387+2.149", app.Host.Opened);
            app.Run($"tap {n + 1}");
            // The document action opens the visit's preparation PDF, the latest entry in
            // Host.Opened.
            Assert.EndsWith("Preparació de la visita.pdf", app.Host.Opened.Last());
        }

        [Fact]
        public void J12_ChangeAnAppointmentAndBackWithUnsavedChangesAsks()
        {
            using var app = new AppSession();
            app.SignIn();
            // A3 is the visit this test reschedules; its gap UUID is kept to check that the old
            // slot is released.
            var a3 = app.Data.Appointments.Find(a => a.UUID == "A3");
            var old = a3.Gap.UUID;

            var screen = app.Run("tap Cites");
            // Modify is four controls after the visit's list item.
            var modify = $"tap {int.Parse(No(screen, @"item ""Traumatologia[^\n]*Porteu")) + 4}";
            // The calendar moves one month forward before a marked day is picked, so the new date
            // falls in a later month.
            screen = TapMarkedDay(app, app.Run(modify, "tap >"));
            // back after choosing a time asks before dropping unsaved changes, and nothing has
            // been saved yet.
            screen = app.Run($"pick {No(screen, "picker")} a les", "back");
            Assert.Contains("Si tornes enrere, perdràs els canvis. N'estàs segur?", screen);
            Assert.Equal(old, a3.Gap.UUID);

            // No keeps the form; the first modify tap opens the overlay, and the second tap saves.
            screen = app.Run("tap No", "tap " + No(screen, @"button ""Modificar la cita"""));
            screen = app.Run("tap " + No(screen, @"button ""Modificar la cita"""));

            Assert.Contains("=== SuccessfulAppointmentScheduledPage", screen);
            Assert.NotEqual(old, a3.Gap.UUID);
            // Saving moved A3 to a new gap and freed the old one for other callers.
            Assert.True(app.Data.IsFree(old, "another phone"));
            // Reopened, the calendar shows the appointment's later month, its day selected.
            Assert.Contains($"day \"{a3.Gap.Date.Day}\" (selected)", app.Run("tap 1", "tap Cites", modify));
        }

        [Fact]
        public void J12_CancelAnAppointmentFreesItsSlot()
        {
            using var app = new AppSession();
            app.SignIn();
            var a3 = app.Data.Appointments.Find(a => a.UUID == "A3");

            var screen = app.Run("tap Cites");
            // Cancel is five controls after the visit's list item.
            var cancel = $"tap {int.Parse(No(screen, @"item ""Traumatologia[^\n]*Porteu")) + 5}";
            // Without network the cancellation fails, is told so, and the appointment stays.
            app.Network(false);
            screen = app.Run(cancel);
            // The cancel action asks for confirmation, and its button is found on the screen it
            // opened.
            screen = app.Run("tap " + No(screen, @"button ""Anul·lar la cita"""));
            Assert.Contains("=== PopUpPage", screen);
            Assert.Contains("\"No s'ha pogut fer l'operació. Torna-ho a provar més tard.\"", screen);
            Assert.Contains(a3, app.Data.Appointments);
            app.Network(true);

            screen = app.Run("tap D'acord", cancel);
            // The retry runs the same two taps, now with the network on.
            screen = app.Run("tap " + No(screen, @"button ""Anul·lar la cita"""));

            Assert.DoesNotContain(a3, app.Data.Appointments);
            // The cancelled visit is gone from the data, and its slot is free again.
            Assert.True(app.Data.IsFree(a3.Gap.UUID, "another phone"));
        }

        [Fact]
        public void J12_ReuseAPastAppointment()
        {
            using var app = new AppSession();
            app.SignIn();
            var before = app.Data.Appointments.Count;

            // Past appointments are reached from the menu.
            var screen = app.Run("tap 1", "tap Cites anteriors");
            // Asking for a new visit from a past one fills in the form, with the past specialty
            // already selected.
            screen = app.Run("tap Vols una nova cita?", "tap Nova cita");
            Assert.Contains("\"Cardiologia\" of", screen);
            screen = TapMarkedDay(app, screen);
            screen = app.Run($"pick {No(screen, "picker")} a les");
            screen = app.Run("tap " + No(screen, @"button ""Confirmar la cita"""));
            app.Run("tap " + No(screen, @"button ""Confirmar la cita"""));

            var booked = app.Data.Appointments.Last();
            Assert.Equal(before + 1, app.Data.Appointments.Count);
            // The new booking reuses the past visit's doctor, specialty and insurance.
            Assert.Equal(("D1", "CAR", "MV"), (booked.Gap.DoctorCode, booked.Gap.SpecialtyCode, booked.InsuranceCode));
        }

        [Fact]
        public void J13_PastAppointmentsSearchAndReceipt()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("tap 1", "tap Cites anteriors");
            Assert.Contains("Laia Ferrer Costa", screen);
            Assert.Contains("Marc Serra Puig", screen);

            // The search bar's number is read from the screen; typing filters the list so only the
            // cardiology visit stays.
            screen = app.Run("type " + No(screen, "searchbar") + " Cardio");
            Assert.Contains("Laia Ferrer Costa", screen);
            Assert.DoesNotContain("Marc Serra Puig", screen);

            // Tapping the receipt icon online opens a PDF.
            app.Run("tap " + No(screen, @"tap ""\[document.png\]"""));
            Assert.EndsWith(".pdf", app.Host.Opened.Last());
            // Without network the receipt cannot be had, and the user is told so.
            app.Network(false);
            // Offline, the same tap shows an error alert, and no loading indicator is left on
            // screen.
            screen = app.Run("tap " + No(screen, @"tap ""\[document.png\]"""));
            Assert.Contains("! alert \"\": \"No s'ha pogut obtenir el document.\"", screen);
            Assert.DoesNotContain("! loading", screen);
        }

        [Fact]
        public void J14_CheckInForTodaysAppointment()
        {
            using var app = new AppSession();
            app.SignIn();
            // A4 is the visit the check-in page offers for today.
            var a4 = app.Data.Appointments.Find(a => a.UUID == "A4");

            var screen = app.Run("tap Confirmació de la cita");
            Assert.Contains("=== ImmediateAppointmentsPage", screen);
            var checkIn = "tap " + No(screen, @"button ""Confirmar la cita""");
            // Without network nothing is checked in.
            app.Network(false);
            // Offline, the check-in shows no error and leaves A4's state unchanged.
            Assert.DoesNotContain("! error", app.Run(checkIn));
            Assert.NotEqual("CONFIRMED", a4.State);
            app.Network(true);
            screen = app.Run(checkIn);

            // Online, check-in marks A4 confirmed, issues a ticket and shows the room and the
            // visit's time.
            Assert.Equal("CONFIRMED", a4.State);
            Assert.NotNull(a4.Ticket);
            Assert.Contains("Consulta 12", screen);
            Assert.Contains($"Hora de la cita: {a4.Gap.Date:HH:mm}", screen);
        }
    }
}
