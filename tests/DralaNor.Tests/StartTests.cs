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
            Assert.NotNull(DependencyService.Get<HospitalPersistentDataStore>().GetELNELOR_Hospital());
        }

        [Fact]
        public void J1_StoredSessionStartsOnThePinView()
        {
            using var app = new AppSession();
            app.Run("tap Ja estic registrat", "type 3 anna.puig@example.com", "tap Continuar", "type 4 Anna-2026", "tap Entrar",
                "type 1 1234", "type 2 1234", "tap Registrar", "tap 1");

            var screen = app.Run("restart");

            Assert.Contains("=== MySpacePage", screen);
            Assert.Contains("\"PIN\"", screen);
            Assert.Contains("Has oblidat el PIN?", screen);
        }
    }
}
