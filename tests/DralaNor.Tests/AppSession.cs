using DralaNor.Host;
using DralaNor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace DralaNor.Tests
{
    /// <summary>
    /// One run of the app as a user has it: the server stand-in in-process on a free loopback port,
    /// and the app started in the host stand-in on a fresh data folder.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        readonly WebApplication server;
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "dralanor-tests", Guid.NewGuid().ToString("N"));

        public HospitalData Data { get; }
        public AndroidHost Host { get; }
        public string Screen => Host.Screen();

        public AppSession()
        {
            // The server's seed days and hours are of the phone's time zone, which the host sets for the app.
            Environment.SetEnvironmentVariable("TZ", "Europe/Madrid");
            TimeZoneInfo.ClearCachedData();
            server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("DRALANOR_API_URL", server.Urls.First());
            Data = server.Services.GetRequiredService<HospitalData>();
            Host = AndroidHost.Start(dataDir);
            // The user looks at the screen before the first command.
            Host.Screen();
        }

        /// <summary>Types the commands one after the other; returns the screen after the last.</summary>
        public string Run(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = Host.Run(command);
            return screen;
        }

        /// <summary>The phone loses its network (false) or has it back (true).</summary>
        public void Network(bool on) =>
            Environment.SetEnvironmentVariable("DRALANOR_API_URL", on ? server.Urls.First() : "http://127.0.0.1:1");

        /// <summary>Signs in from the log-in page and sets up the PIN; returns the dashboard.</summary>
        public string SignIn(string email = "anna.puig@example.com", string password = "Anna-2026", string pin = "1234")
        {
            return Run("tap Ja estic registrat", "type 1 " + email, "tap Continuar", "type 2 " + password, "tap Entrar",
                "type 1 " + pin, "type 2 " + pin, "tap Registrar", "tap 1");
        }

        public void Dispose()
        {
            server.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
