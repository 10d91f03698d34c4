// Stand-in for the ELNELOR hospital group's REST API: its in-memory state, seeded from seed.json,
// and the work behind the calls (sessions, free slots from the weekly schedule, bookings, PDFs).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace DralaNor.Server;

// Catalogue item: hospital (UUID), appointment type (Type), insurance, specialty, professional, team, service (Code).
public class Item { public string Code, UUID, Type, Name, Title, Category, Service; public JsonNode Address; }
public class Record { public string UUID, Type, HospitalName, DateString, DoctorName, RelatedImageURL, Text; }
public class Permission { public string Login, Id, AccessType; }
public class Patient { public string Id, Name, FullName; public List<Record> Reports = new(), Tests = new(); public List<Permission> Shared = new(); }
public class Account
{
    public string Uid, Password, AccessLevel = "FULL", Active;
    public bool MustChangePassword;
    // Patients[0] is the account's own patient (its HisId).
    public List<string> Patients = new();
    public JsonObject User;
    public List<Notif> Notifications = new();
    public string Login => (string)User["Login"];
}
public class Notif
{
    public string Id, Type, IdPatient, PatientName, IdGroup, IdAppointment, IdNews, Title, Subtitle, Message, Url;
    public DateTime Timestamp;
    public bool IsUnread = true;
    public int? HoursAgo; // seed only
}
// One weekly opening: which days, hours and slot length a professional attends, and for what.
public class Entry
{
    public string Id, Hospital, Doctor, Specialty, Service, Team, Floor, Block, Office, From, To;
    public int Minutes = 30;
    public List<string> Types, Insurances;
    public List<int> Days;
}
public class Gap
{
    public string UUID, HospitalUUID, HospitalName, DoctorCode, DoctorName, SpecialtyCode, SpecialtyName, ServiceCode, ServiceName, TeamCode, TeamName, Situation, Storm;
    public Item Hospital, Professional, Specialty, Service, Team;
    public DateTime Date;
}
public class Appt
{
    public string UUID, HisId, Type, Observations, ProofUUID, State, InsuranceCode, InsuranceName, ButtonState = "NO", ConfirmationText, ConfirmationState = "NO";
    public bool Online, Updatable;
    public Item AppointmentType, Insurance;
    public Gap Gap;
    public List<object> AdditionalInfo = new();
    public JsonObject Ticket;
    public string Slot, Time; public int? Day; // seed only: schedule entry, days from today, hour (none = soon)
}
public class GapIn { public string GapUUID, Storm; }
public class ApptIn { public string UUID, HisId, Type; public GapIn Gap; public JsonObject Insured; }
public record Session(string Uid, string Device);
public record Lock(string Storm, string Device, DateTime Until);
public record Message(string Kind, string From, string Text);
public record Mail(string To, string Text);
public class Device { public JsonNode Info; public string Uid; public HashSet<string> Topics = new(); }

public class HospitalData
{
    public List<Account> Users;
    public List<Patient> Patients;
    public List<Item> Hospitals, Insurances, AppointmentTypes, Specialties, Professionals, Teams, Services;
    public List<Entry> Schedule;
    public List<Appt> Appointments;
    public Dictionary<string, string[]> Cities; // postal code -> province, towns
    public JsonObject Files; // language -> file name -> content
    public Dictionary<string, Session> Tokens = new();
    public Dictionary<string, Device> Devices = new();
    public Dictionary<string, Lock> Locks = new(); // gap UUID -> lock taken by a gap search
    public List<Message> Messages = new();
    public List<string> RecoveryRequests = new();
    public List<Mail> Outbox = new();
    int seq = 100;

    public static void Configure(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null;
        o.PropertyNameCaseInsensitive = true;
        o.IncludeFields = true;
        o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        o.Converters.Add(new LocalTime());
        o.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
    }

    // DateTime as ISO 8601 without offset (local time)
    class LocalTime : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => DateTime.Parse(r.GetString(), CultureInfo.InvariantCulture);
        public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
    }

    public static HospitalData Load()
    {
        var o = new JsonSerializerOptions();
        Configure(o);
        using var s = typeof(HospitalData).Assembly.GetManifestResourceStream("seed.json");
        var d = JsonSerializer.Deserialize<HospitalData>(s, o);
        var now = DateTime.Now;
        foreach (var n in d.Users.SelectMany(u => u.Notifications)) { n.Timestamp = now.AddHours(-n.HoursAgo ?? 0); n.HoursAgo = null; }
        var seed = d.Appointments;
        d.Appointments = new();
        foreach (var a in seed)
        {
            var t = a.Time == null ? now.Date.AddHours(Math.Min(now.Hour + 1, 23)).AddMinutes(30) : now.Date.AddDays(a.Day ?? 0) + TimeSpan.Parse(a.Time);
            d.Take(a, d.Schedule.Find(e => e.Id == a.Slot), t);
            a.Slot = a.Time = null; a.Day = null;
        }
        return d;
    }

    public Account User(string login) => Users.Find(u => string.Equals(u.Login, login?.Trim(), StringComparison.OrdinalIgnoreCase));
    public Patient Patient(string id) => Patients.Find(p => p.Id == id);
    public Device Dev(string id) => Devices.TryGetValue(id ?? "", out var v) ? v : Devices[id ?? ""] = new Device();

    public string NewToken(Account u, string dev)
    {
        var t = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        Tokens[t] = new Session(u.Uid, dev);
        Dev(dev).Uid = u.Uid;
        return t;
    }

    // The account's patients: its own (full access) and those shared with its HisId.
    public IEnumerable<(Patient P, string Access)> Mine(Account u) =>
        u.Patients.Select(id => (Patient(id), "ALLOWED")).Concat(Patients.Where(p => !u.Patients.Contains(p.Id))
            .SelectMany(p => p.Shared.Where(s => s.Id == u.Patients[0]).Select(s => (p, s.AccessType))));
    public bool Writable(Account u, string id) => Mine(u).Any(x => x.P.Id == id && x.Access == "ALLOWED");
    public Patient Active(Account u) => Mine(u).FirstOrDefault(x => x.P.Id == u.Active).P ?? Patient(u.Patients[0]);
    public object Show(Account u, Patient p) => new
    {
        p.Id, p.Name, p.FullName, IsSelected = p == Active(u), IsHolded = p.Id != u.Patients[0],
        IsReadonly = Mine(u).FirstOrDefault(x => x.P == p).Access == "ALLOWED_READ"
    };

    public Account Register(JsonObject user)
    {
        var u = new Account { Uid = "U" + ++seq, AccessLevel = "BASIC", MustChangePassword = true, Password = "Drala-" + RandomNumberGenerator.GetInt32(1000, 10000) };
        Patients.Add(new Patient { Id = "P" + ++seq });
        u.Patients.Add(Patients[^1].Id);
        SetUser(u, user);
        Users.Add(u);
        Outbox.Add(new Mail(u.Login, "Benvingut/da a ELNELOR. La vostra contrasenya provisional és " + u.Password));
        return u;
    }

    // Stores the user's data (login kept) and names the own patient after it; phones ordered by type.
    public void SetUser(Account u, JsonObject user)
    {
        if (u.User != null) user["Login"] = u.Login;
        if (user["Phones"] is JsonArray ph) user["Phones"] = new JsonArray(ph.OrderBy(x => (string)x?["Type"]).Select(x => x?.DeepClone()).ToArray());
        u.User = user;
        var p = Patient(u.Patients[0]);
        p.Name = (string)user["Name"];
        p.FullName = string.Join(" ", new[] { "Name", "Surname1", "Surname2" }.Select(k => (string)user[k]).Where(x => !string.IsNullOrEmpty(x)));
    }

    static string N(string s) => s is null or "" or "null" ? null : s;
    static bool Eq(string f, string v) => N(f) == null || f == v;
    static Item Find(List<Item> l, string code) => code == null ? null : l.Find(x => x.Code == code);

    // f: type, hospital, specialty, service, insurance, doctor, team; "null" = not chosen
    public IEnumerable<Entry> Entries(params string[] f) => Schedule.Where(e =>
        (N(f[0]) == null || e.Types.Contains(f[0])) && Eq(f[1], e.Hospital) && Eq(f[2], e.Specialty) && Eq(f[3], e.Service)
        && (N(f[4]) == null || e.Insurances == null || e.Insurances.Contains(f[4])) && Eq(f[5], e.Doctor) && Eq(f[6], e.Team));
    public static List<Item> Pick(List<Item> l, IEnumerable<Entry> es, Func<Entry, string> k) => l.Where(i => es.Any(e => k(e) == i.Code)).ToList();

    static IEnumerable<DateTime> Slots(Entry e, DateTime day)
    {
        if (!e.Days.Contains((int)day.DayOfWeek)) yield break;
        for (var t = day + TimeSpan.Parse(e.From); t < day + TimeSpan.Parse(e.To); t = t.AddMinutes(e.Minutes)) yield return t;
    }
    static string GapId(Entry e, DateTime t) => $"{e.Id}-{t:yyyyMMddHHmm}";

    public bool IsFree(string id, string dev) => !Appointments.Any(a => a.Gap.UUID == id)
        && !(Locks.TryGetValue(id, out var l) && l.Device != dev && l.Until > DateTime.Now);

    // Free future slots between two days (two months at most), by time.
    public List<Gap> Free(string dev, DateTime from, DateTime to, params string[] f)
    {
        var now = DateTime.Now;
        return Entries(f).SelectMany(e => Enumerable.Range(0, Math.Clamp((to.Date - from.Date).Days + 1, 0, 62))
                .SelectMany(i => Slots(e, from.Date.AddDays(i))).Where(t => t > now && IsFree(GapId(e, t), dev)).Select(t => G(e, t)))
            .OrderBy(g => g.Date).ToList();
    }

    // The slots found are held for this device for five minutes under a new code (Storm).
    public string LockGaps(List<Gap> gaps, string dev)
    {
        var storm = Guid.NewGuid().ToString("N")[..12];
        foreach (var g in gaps) { g.Storm = storm; Locks[g.UUID] = new Lock(storm, dev, DateTime.Now.AddMinutes(5)); }
        return storm;
    }
    public void Unlock(string storm)
    {
        foreach (var k in Locks.Where(x => x.Value.Storm == storm).Select(x => x.Key).ToList()) Locks.Remove(k);
    }

    Gap G(Entry e, DateTime t)
    {
        var h = Hospitals.Find(x => x.UUID == e.Hospital);
        var p = Find(Professionals, e.Doctor);
        var sp = Find(Specialties, e.Specialty);
        var sv = Find(Services, e.Service);
        var tm = Find(Teams, e.Team);
        return new Gap
        {
            UUID = GapId(e, t), Date = t, HospitalUUID = h.UUID, HospitalName = h.Name, Hospital = h,
            DoctorCode = p.Code, DoctorName = $"{p.Title} {p.Name}", Professional = p,
            SpecialtyCode = sp.Code, SpecialtyName = sp.Name, Specialty = sp, ServiceCode = sv.Code, ServiceName = sv.Name, Service = sv,
            TeamCode = tm?.Code, TeamName = tm?.Name, Team = tm, Situation = $"{e.Floor}, {e.Block}, {e.Office}"
        };
    }

    void Take(Appt a, Entry e, DateTime t)
    {
        a.UUID ??= "A" + ++seq;
        a.Gap = G(e, t);
        a.AppointmentType = AppointmentTypes.Find(x => x.Type == a.Type);
        a.Insurance = Find(Insurances, N(a.InsuranceCode));
        a.InsuranceName = a.Insurance?.Name;
        a.ProofUUID ??= "J" + a.UUID;
        a.Updatable = t > DateTime.Now;
        a.State ??= "PENDING";
        if (!Appointments.Contains(a)) Appointments.Add(a);
    }

    // Books a slot for a patient (or moves `old` to it); returns the reason when it cannot.
    public string Book(Account u, string pid, ApptIn b, string dev, Appt old = null)
    {
        if (!Writable(u, pid)) return "No podeu demanar cites per a aquest pacient.";
        var p = b.Gap?.GapUUID?.Split('-');
        var e = p?.Length == 2 ? Schedule.Find(x => x.Id == p[0]) : null;
        if (e == null || !DateTime.TryParseExact(p[1], "yyyyMMddHHmm", CultureInfo.InvariantCulture, 0, out var t) || !Slots(e, t.Date).Contains(t) || t <= DateTime.Now)
            return "L'hora triada no existeix.";
        var ins = (string)b.Insured?["Insurance"]?["Code"];
        if (b.Type == "INSURANCE" && N(ins) == null) return "Cal triar una asseguradora.";
        if (!Entries(b.Type, null, null, null, b.Type == "INSURANCE" ? ins : null, null, null).Contains(e))
            return "L'hora triada no és per a aquest tipus de cita o asseguradora.";
        if (old?.Gap.UUID != b.Gap.GapUUID && !IsFree(b.Gap.GapUUID, dev)) return "L'hora triada ja no està disponible.";
        var a = old ?? new Appt { HisId = pid };
        a.Type = b.Type;
        a.InsuranceCode = b.Type == "INSURANCE" ? ins : null;
        Take(a, e, t);
        Locks.Remove(a.Gap.UUID);
        if (b.Gap.Storm != null) Unlock(b.Gap.Storm);
        Notify(u, a, old == null ? "APPOINTMENT_NEW" : "APPOINTMENT_UPDATE", old == null ? "Cita programada" : "Cita modificada");
        return null;
    }

    public void Notify(Account u, Appt a, string type, string title) => u.Notifications.Insert(0, new Notif
    {
        Id = "N" + ++seq, Type = type, IdPatient = a.HisId, PatientName = Patient(a.HisId).FullName, IdAppointment = a.UUID, Title = title,
        Subtitle = a.Gap.SpecialtyName, Message = $"{a.Gap.DoctorName}, {a.Gap.Date:dd/MM/yyyy HH:mm}, {a.Gap.HospitalName}", Timestamp = DateTime.Now
    });

    // Today's appointments without a ticket can be confirmed (check-in).
    public Appt Fresh(Appt a)
    {
        if (a.Ticket == null) a.ButtonState = a.Gap.Date.Date == DateTime.Today ? "ENABLED" : "NO";
        // A visit that took place can be booked again (reused) from the past appointments.
        a.Updatable = (a.Gap.Date > DateTime.Now || a.State == "ATTENDED") && a.Ticket == null;
        return a;
    }

    public string CheckIn(Account u, Appt a)
    {
        if (a == null || !Writable(u, a.HisId)) return "Cita no trobada.";
        if (a.Gap.Date.Date != DateTime.Today || a.Ticket != null) return "Només es pot confirmar l'arribada el dia de la cita, una vegada.";
        var e = Schedule.Find(x => a.Gap.UUID.StartsWith(x.Id + "-"));
        a.Ticket = new JsonObject { ["Office"] = e.Office, ["Floor"] = e.Floor, ["Block"] = e.Block, ["Time"] = a.Gap.Date.ToString("HH:mm"), ["Message"] = "Espereu a la sala fins que us cridin per la pantalla." };
        a.ButtonState = "NO";
        a.ConfirmationState = "OK";
        a.ConfirmationText = "Heu confirmat la vostra arribada.";
        a.State = "CONFIRMED";
        return null;
    }

    // A one-page PDF (Helvetica, WinAnsi) with a title and lines of text.
    public static byte[] Pdf(string title, params string[] lines)
    {
        static string E(string s) => (s ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = $"BT /F1 16 Tf 50 780 Td ({E(title)}) Tj /F1 11 Tf" + string.Concat(lines.Select(l => $" 0 -22 Td ({E(l)}) Tj")) + " ET";
        string[] objs =
        {
            "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
            "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
            "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>",
            $"<</Length {text.Length}>>\nstream\n{text}\nendstream"
        };
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++) { offsets.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        var xref = sb.Length;
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) sb.Append($"{o:D10} 00000 n \n");
        sb.Append($"trailer\n<</Size {objs.Length + 1}/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(sb.ToString());
    }
}
