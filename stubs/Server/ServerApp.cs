// Stand-in for the ELNELOR hospital group's REST API: the routes the app calls, over HospitalData.
// User-scoped calls need "Authorization: Bearer <token>" from /auth and answer 401 without it.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace DralaNor.Server;

public static class ServerApp
{
    static readonly Regex Public = new(@"^/(auth|checkUser/[^/]+|[^/]+/register|recoverPassword/.+|catalog/.+|files/.+|device/saveInformation"
        + @"|notification/device/[^/]+/(subscribe|unsubscribe|subscriptions|restoreSubscriptions)|contact/[^/]+/anonymousMessage|appointment/justification/.+)$");
    static readonly Regex Email = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    static Account U(HttpContext c) => (Account)c.Items["user"];
    static object Ok(bool valid = true, string message = "") => new { Valid = valid, Message = message };
    static async Task<string> Raw(HttpContext c) => (await new StreamReader(c.Request.Body).ReadToEndAsync()).Trim().Trim('"');

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.AddSingleton(HospitalData.Load());
        builder.Services.ConfigureHttpJsonOptions(o => HospitalData.Configure(o.SerializerOptions));
        var app = builder.Build();
        var d = app.Services.GetRequiredService<HospitalData>();
        var gate = new SemaphoreSlim(1);

        // One request at a time over the shared state; the token names the user.
        app.Use(async (c, next) =>
        {
            await gate.WaitAsync();
            try
            {
                var auth = c.Request.Headers.Authorization.ToString();
                var token = auth.StartsWith("Bearer ") ? auth[7..].Trim() : "";
                var user = d.Tokens.TryGetValue(token, out var s) ? d.Users.Find(u => u.Uid == s.Uid) : null;
                if (user == null && !Public.IsMatch(c.Request.Path.Value ?? "")) { c.Response.StatusCode = 401; return; }
                (c.Items["user"], c.Items["token"]) = (user, token);
                if (c.Request.ContentLength > 0 && !c.Request.HasJsonContentType()) c.Request.ContentType = "application/json";
                await next();
            }
            finally { gate.Release(); }
        });

        // --- Session ---
        app.MapPost("/auth", object (JsonObject r) =>
        {
            var u = d.User((string)r["Username"]);
            if (u == null || u.Password != (string)r["Password"]) return Ok(false, "bad_credentials");
            var main = d.Patient(u.Patients[0]);
            return new
            {
                Valid = true, Message = "", Token = d.NewToken(u, (string)r["UUID"]), u.Uid, HisId = main.Id, u.AccessLevel, u.MustChangePassword,
                MainPatient = d.Show(u, main), ActivePatient = d.Show(u, d.Active(u))
            };
        });
        app.MapPost("/logout", (HttpContext c) => Ok(d.Tokens.Remove((string)c.Items["token"])));
        app.MapPost("/auth/renew", (HttpContext c) =>
        {
            // As with a real API, calls already on their way with the old token (the app renews
            // at start and resume while it loads) still pass for a few seconds.
            var old = (string)c.Items["token"];
            Task.Delay(5000).ContinueWith(_ => { gate.Wait(); d.Tokens.Remove(old); gate.Release(); });
            return new { Valid = true, Token = d.NewToken(U(c), d.Tokens[old].Device) };
        });
        app.MapPost("/recoverPassword/validate", (JsonObject r) =>
        {
            var u = d.User((string)r["Username"]);
            if (u == null) return Results.NotFound(Ok(false, "not_found"));
            d.RecoveryRequests.Add(u.Login);
            d.Outbox.Add(new Mail(u.Login, "Heu demanat canviar la contrasenya. Seguiu l'enllaç del correu per triar-ne una de nova."));
            return Results.Ok(Ok());
        });
        app.MapPost("/checkUser/{dev}", (JsonObject r) =>
        {
            var email = (string)r["email"] ?? "";
            return Ok(true, !Email.IsMatch(email) ? "email_not_valid" : d.User(email) == null ? "not_found" : "");
        });

        // --- Users ---
        app.MapPost("/{dev}/register", object (string dev, JsonObject r) =>
        {
            var user = r["User"] as JsonObject;
            var login = (string)user?["Login"] ?? "";
            if (!Email.IsMatch(login)) return new { Valid = false, HisId = "", Message = "El correu electrònic no és vàlid." };
            if (d.User(login) != null) return new { Valid = false, HisId = "", Message = "Aquest correu electrònic ja està registrat." };
            var u = d.Register((JsonObject)user.DeepClone());
            var gap = r["Gap"] == null ? null : new GapIn { GapUUID = (string)r["Gap"]["GapUUID"], Storm = (string)r["Gap"]["Storm"] };
            var msg = gap == null ? null : d.Book(u, u.Patients[0], new ApptIn { Type = (string)r["AppointmentType"], Gap = gap, Insured = r["Insured"]?.DeepClone() as JsonObject }, dev);
            return new { Valid = true, HisId = u.Patients[0], Message = msg == null ? "" : "No s'ha pogut reservar la cita: " + msg };
        });
        app.MapGet("/{dev}/user", (HttpContext c) => new { Valid = true, user = U(c).User });
        app.MapPut("/{dev}/user", (HttpContext c, JsonObject user) =>
        {
            // A document number belongs to one user only.
            if (d.Users.Any(o => o != U(c) && (string)o.User?["Nif"] == (string)user["Nif"])) return new { Valid = false, user = U(c).User };
            d.SetUser(U(c), user);
            return new { Valid = true, user = U(c).User };
        });
        app.MapPut("/{dev}/unsubscribeUser", (HttpContext c, JsonObject r) =>
        {
            var u = U(c);
            if ((string)r["HisId"] != u.Patients[0]) return Ok(false);
            d.Users.Remove(u);
            foreach (var t in d.Tokens.Where(x => x.Value.Uid == u.Uid).ToList()) d.Tokens.Remove(t.Key);
            d.Messages.Add(new Message("unsubscribe", u.Login, (string)r["Text"]));
            return Ok();
        });
        app.MapPut("/user/{dev}/changePasswordWhenLogged", (HttpContext c, JsonObject r) =>
        {
            var u = U(c);
            if (u.Password != (string)r["Old"]) return Ok(false, "bad_password");
            if (string.IsNullOrEmpty((string)r["New"])) return Ok(false, "empty_password");
            (u.Password, u.MustChangePassword) = ((string)r["New"], false);
            return Ok();
        });

        // --- Catalogue ("null" = not chosen) ---
        app.MapGet("/catalog/appointmentTypes/{dev}", () => new { Valid = true, d.AppointmentTypes });
        app.MapGet("/catalog/insurances/{dev}", () => new { Valid = true, d.Insurances });
        app.MapGet("/catalog/hospitals/{dev}", () => new { Valid = true, d.Hospitals });
        app.MapGet("/catalog/specialties/{dev}/{type}/{insurance}/{doctor}/{loggedIn}", (string type, string insurance, string doctor) =>
            new { Valid = true, Specialties = HospitalData.Pick(d.Specialties, d.Entries(type, null, null, null, insurance, doctor, null), e => e.Specialty) });
        app.MapGet("/catalog/professionals/{dev}/{type}/{insurance}/{specialty}/{team}/{loggedIn}", (string type, string insurance, string specialty, string team) =>
            new { Valid = true, Professionals = HospitalData.Pick(d.Professionals, d.Entries(type, null, specialty, null, insurance, null, team), e => e.Doctor) });
        app.MapGet("/catalog/services/{dev}/{type}/{specialty}/{insurance}/{doctor}/{team}/{loggedIn}", (string type, string specialty, string insurance, string doctor, string team) =>
            new { Valid = true, Services = HospitalData.Pick(d.Services, d.Entries(type, null, specialty, null, insurance, doctor, team), e => e.Service) });
        app.MapGet("/catalog/teams/{dev}/{type}/{specialty}/{professional}/{insurance}", (string type, string specialty, string professional, string insurance) =>
            new { Valid = true, Teams = HospitalData.Pick(d.Teams, d.Entries(type, null, specialty, null, insurance, professional, null), e => e.Team) });
        const string filters = "{from:long}/{to:long}/{type}/{hospital}/{specialty}/{service}/{insurance}/{doctor}/{team}/{loggedIn}";
        app.MapGet("/catalog/available_days/{dev}/" + filters, (string dev, long from, long to, string type, string hospital, string specialty, string service, string insurance, string doctor, string team) =>
            new { Valid = true, Days = d.Free(dev, new DateTime(from), new DateTime(to), type, hospital, specialty, service, insurance, doctor, team).Select(g => g.Date.Date).Distinct() });
        app.MapGet("/catalog/available_gaps/{dev}/" + filters, (string dev, long from, long to, string type, string hospital, string specialty, string service, string insurance, string doctor, string team) =>
        {
            var gaps = d.Free(dev, new DateTime(from), new DateTime(to), type, hospital, specialty, service, insurance, doctor, team);
            return new { Valid = true, Gaps = gaps, Storm = d.LockGaps(gaps, dev) };
        });
        app.MapPut("/catalog/unlock_gaps/{dev}/{loggedIn}", async (HttpContext c) => { d.Unlock(await Raw(c)); return Ok(); });
        app.MapGet("/catalog/cities/{postalCode}", (string postalCode) => new
        {
            Valid = true,
            Cities = d.Cities.TryGetValue(postalCode, out var v) ? v.Skip(1).Select(t => new { Province = v[0], CityName = t }).ToList() : new()
        });

        // --- Appointments of the active patient ---
        Appt Find(HttpContext c, string id) => d.Appointments.Find(a => a.UUID == id && d.Writable(U(c), a.HisId));
        IEnumerable<Appt> Of(HttpContext c) => d.Appointments.Where(a => a.HisId == d.Active(U(c)).Id).Select(d.Fresh);
        app.MapPost("/appointment/{dev}", object (string dev, HttpContext c, ApptIn b) =>
        {
            var error = d.Book(U(c), b.UUID, b, dev);
            return new { Valid = error == null, Message = error ?? "", Appointment = error == null ? d.Appointments[^1] : null };
        });
        app.MapPut("/appointment/{dev}", (string dev, HttpContext c, ApptIn b) =>
        {
            var a = Find(c, b.UUID);
            var error = a == null ? "Cita no trobada." : d.Book(U(c), a.HisId, b, dev, a);
            return Ok(error == null, error ?? "");
        });
        app.MapPut("/appointment/{dev}/cancel", async (HttpContext c) =>
        {
            var a = Find(c, await Raw(c));
            if (a == null || !d.Appointments.Remove(a)) return Ok(false, "Cita no trobada.");
            d.Notify(U(c), a, "APPOINTMENT_CANCEL", "Cita cancel·lada");
            return Ok();
        });
        app.MapPost("/appointment/{dev}/confirm", (HttpContext c, JsonObject r) =>
        {
            var a = Find(c, (string)r["UUID"]);
            var error = d.CheckIn(U(c), a);
            return new { Valid = error == null, Message = error ?? "", Appointment = a };
        });
        app.MapGet("/upcomingAppointments/{dev}", (HttpContext c) => new { Valid = true, Appointments = Of(c).Where(a => a.Gap.Date > DateTime.Now).OrderBy(a => a.Gap.Date).ToList() });
        app.MapGet("/archivedAppointments/{dev}", (HttpContext c) => new { Valid = true, Appointments = Of(c).Where(a => a.Gap.Date <= DateTime.Now).OrderByDescending(a => a.Gap.Date).ToList() });
        app.MapGet("/todayAppointments/{dev}", (HttpContext c) => new { Valid = true, Appointments = Of(c).Where(a => a.Gap.Date.Date == DateTime.Today).OrderBy(a => a.Gap.Date).ToList() });
        app.MapGet("/patient/{dev}/assistencestatus", (HttpContext c) => new { Valid = true, options = Of(c).Count(a => a.Gap.Date.Date == DateTime.Today && a.Ticket == null) });
        app.MapGet("/appointment/justification/{dev}/{proof}", (string proof) =>
        {
            var a = d.Appointments.Find(x => x.ProofUUID == proof);
            if (a == null) return Results.NotFound();
            var g = a.Gap;
            return Results.File(HospitalData.Pdf("Justificant de cita", "Pacient: " + d.Patient(a.HisId).FullName, $"Data: {g.Date:dd/MM/yyyy HH:mm}",
                "Centre: " + g.HospitalName, "Especialitat: " + g.SpecialtyName + ", " + g.ServiceName, "Professional: " + g.DoctorName, "Lloc: " + g.Situation,
                "Referència: " + a.UUID), "application/pdf", proof + ".pdf");
        });

        // --- Patients ---
        app.MapGet("/activePatient/{dev}", (HttpContext c) => new { Valid = true, Patient = d.Show(U(c), d.Active(U(c))) });
        app.MapGet("/patient/{dev}/patients", (HttpContext c) => new { Valid = true, Patients = d.Mine(U(c)).Select(x => d.Show(U(c), x.P)).ToList() });
        app.MapPost("/patient/{dev}/select", (HttpContext c, JsonObject r) =>
        {
            var id = (string)r["Id"];
            if (!d.Mine(U(c)).Any(x => x.P.Id == id)) return Ok(false);
            U(c).Active = id;
            return Ok();
        });
        app.MapGet("/patient/{dev}/reports", (HttpContext c) => new { Valid = true, d.Active(U(c)).Reports });
        app.MapGet("/patient/{dev}/diagnosisTests", (HttpContext c) => new { Valid = true, DiagnosisTests = d.Active(U(c)).Tests });
        IResult Document(HttpContext c, List<Record> list, string uuid)
        {
            var r = list.Find(x => x.UUID == uuid);
            return r == null ? Results.NotFound() : Results.File(HospitalData.Pdf(r.Type, "Pacient: " + d.Active(U(c)).FullName, "Data: " + r.DateString,
                "Centre: " + r.HospitalName, "Professional: " + r.DoctorName, r.Text, "Referència: " + r.UUID), "application/pdf", uuid + ".pdf");
        }
        app.MapGet("/patient/{dev}/report/{uuid}", (HttpContext c, string uuid) => Document(c, d.Active(U(c)).Reports, uuid));
        app.MapGet("/patient/{dev}/diagnosisTest/{uuid}", (HttpContext c, string uuid) => Document(c, d.Active(U(c)).Tests, uuid));

        // --- Clinical data shared by the active patient (Id = the other user's HisId) ---
        app.MapGet("/patient/{dev}/sharedPermissions/{login}/hisId", (string login) => Ok(true, d.User(login)?.Patients[0] ?? ""));
        app.MapGet("/patient/{dev}/sharedPermissions", (HttpContext c) => new { Valid = true, SharedPermissions = d.Active(U(c)).Shared });
        object Share(HttpContext c, Permission p, bool add)
        {
            var patient = d.Active(U(c));
            if (!d.Writable(U(c), patient.Id) || d.Patient(p?.Id) == null || p.AccessType is not ("ALLOWED" or "ALLOWED_READ")) return Ok(false);
            var old = patient.Shared.Find(x => x.Id == p.Id);
            if (old == null && !add) return Ok(false);
            if (old == null) patient.Shared.Add(new Permission { Login = d.User(p.Login)?.Login ?? p.Login, Id = p.Id, AccessType = p.AccessType });
            else old.AccessType = p.AccessType;
            return Ok();
        }
        app.MapPost("/patient/{dev}/addPermission", (HttpContext c, Permission p) => Share(c, p, true));
        app.MapPut("/patient/{dev}/updatePermission", (HttpContext c, Permission p) => Share(c, p, false));
        app.MapPut("/patient/{dev}/deletePermission", async (HttpContext c) =>
        {
            var patient = d.Active(U(c));
            var id = await Raw(c);
            return Ok(d.Writable(U(c), patient.Id) && patient.Shared.RemoveAll(x => x.Id == id) > 0);
        });

        // --- Contact ---
        app.MapPost("/contact/{dev}/message", (HttpContext c, JsonObject r) => Add(d, "message", U(c).Login, (string)r["Message"]));
        app.MapPost("/contact/{dev}/anonymousMessage", (JsonObject r) => Email.IsMatch((string)r["Email"] ?? "") && !string.IsNullOrWhiteSpace((string)r["Name"])
            ? Add(d, "anonymous", $"{r["Name"]} <{r["Email"]}>", (string)r["Message"]) : Ok(false));

        // --- Device ---
        app.MapPost("/device/saveInformation", (JsonObject info) => { d.Dev((string)info["Id"]).Info = info; return Ok(); });
        app.MapGet("/device/{dev}/sessionIsValid", (string dev, HttpContext c) => Ok(d.Dev(dev).Uid == U(c).Uid));
        app.MapGet("/device/{dev}/unbind", (string dev) =>
        {
            d.Dev(dev).Uid = null;
            foreach (var t in d.Tokens.Where(x => x.Value.Device == dev).ToList()) d.Tokens.Remove(t.Key);
            return Ok();
        });

        // --- Notifications and topic subscriptions ---
        const string nd = "/notification/device/{dev}/";
        app.MapPost(nd + "subscribe", (string dev, JsonObject r) => { d.Dev(dev).Topics.Add((string)r["Topic"]); return Ok(); });
        app.MapPost(nd + "unsubscribe", (string dev, JsonObject r) => { d.Dev(dev).Topics.Remove((string)r["Topic"]); return Ok(); });
        app.MapPost(nd + "restoreSubscriptions", (string dev, JsonObject r) =>
        {
            d.Dev(dev).Topics.UnionWith((r["Topics"] as JsonArray ?? new()).Select(t => (string)t));
            return Ok();
        });
        app.MapPost(nd + "subscriptions", (string dev) => new { Valid = true, Topics = d.Dev(dev).Topics.ToList() });
        app.MapPost(nd + "notifications", (HttpContext c) => new { Valid = true, U(c).Notifications, UnreadNotifications = U(c).Notifications.Count(n => n.IsUnread) });
        app.MapPost(nd + "markAsRead", (HttpContext c, JsonObject r) =>
        {
            var n = U(c).Notifications.Find(x => x.Id == (string)r["Id"]);
            if (n != null) n.IsUnread = false;
            return Ok(n != null);
        });

        // --- Files per language: elnelor_hospital, legal_notice, promotions ---
        app.MapGet("/files/{lang}/{name}", (string lang, string name) =>
        {
            var f = (d.Files[lang] ?? d.Files["ca"])[name];
            return f == null ? Results.NotFound() : Results.Json(f);
        });
        return app;
    }

    static object Add(HospitalData d, string kind, string from, string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return Ok(false, "empty_message");
        d.Messages.Add(new Message(kind, from, text));
        return Ok();
    }
}
