/*
 * Checks the first start and a restart with a stored session through an AppSession, reading the
 * fake server's device records and the app's local data stores through DependencyService.
 */
using DralaNor.Services;
using Microsoft.Maui.Controls;

namespace DralaNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void J1_FreshStartSavesTheDeviceSubscribesAndShowsTheLogInPage()
        {
            using var app = new AppSession();

            Assert.Contains("=== LogInPage", app.Screen);
            var device = Assert.Single(app.Data.Devices.Values);
            Assert.Equal("Pixel 7", (string)device.Info["Model"]);
            Assert.Contains("news", device.Topics);
            Assert.Contains("events", device.Topics);
            // A fresh start fills the local hospital, legal notice and promotion stores so later
            // offline starts can show them.
            Assert.NotNull(DependencyService.Get<HospitalPersistentDataStore>().GetELNELOR_Hospital());
            Assert.NotNull(DependencyService.Get<LegalNoticePersistentDataStore>().GetLegalNotice());
            Assert.NotEmpty(DependencyService.Get<PromotionPersistentDataStore>().GetPromotions());
        }

        [Fact]
        public void J1_StoredSessionStartsOnThePinView()
        {
            using var app = new AppSession();
            app.SignIn();

            var screen = app.Run("restart");

            Assert.Contains("=== MySpacePage", screen);
            Assert.Contains("\"PIN\"", screen);
            Assert.Contains("Has oblidat el PIN?", screen);
            // The PIN view shows no toolbar, so nothing past the lock can be reached before the
            // PIN is entered.
            Assert.DoesNotContain("toolbar", screen);
        }
    }
}
