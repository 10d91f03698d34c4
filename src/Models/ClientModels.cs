/*
 * Defines the client-side data shapes that the app exchanges as JSON through Json.NET and binds to
 * MAUI views: request bodies, response envelopes that mostly pair a Valid flag with a payload, and
 * the entities those envelopes carry. Many entities add read-only computed properties, such as
 * labels, icon names, opacities and visibility flags, that are derived from their serialized
 * fields. Most of these have empty setters that discard any assigned value, so the getter always
 * recomputes. Members marked JsonIgnore are never read from or written to JSON. Promotion,
 * LanguageConfig and FaqItem raise PropertyChanged when their observable property is set, so bound
 * views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;

namespace DralaNor.Models
{
    public class PatientsGroup
    {
        public string Id { get; set; }
        public string OneSignalId { get; set; }
        public string Name { get; set; }
        public string Thumbnail { get; set; }
        public bool image1_enabled { get; set; }
        public bool image2_enabled { get; set; }
        public bool image3_enabled { get; set; }
        public bool image4_enabled { get; set; }
        public List<string> Images { get; set; }
        public List<ContentTypeList> Contents { get; set; }

        /// <summary>
        /// Builds a new dictionary on every call that maps the keys "1" to "4" to the four image
        /// flags in order. Editing the returned dictionary does not change the flags.
        /// </summary>
        public Dictionary<string, bool> GetEnabledImages()
        {
            return new Dictionary<string, bool>
            {
                { "1", image1_enabled },
                { "2", image2_enabled },
                { "3", image3_enabled },
                { "4", image4_enabled }
            };
        }
    }

    /// <summary>
    /// Groups content items under one type. ContentTypeText and ContentTypeImage derive a display
    /// label and an icon name from ContentType on each read.
    /// </summary>
    public class ContentTypeList
    {
        public string ContentType { get; set; }
        public List<Content> Items { get; set; }
        public string ContentTypeText
        {
            get
            {
                // Starts empty, so any ContentType outside the four handled values, including
                // null, yields an empty label.
                string returnedText = "";
                // Matching is exact and case-sensitive: "Video" falls through every case and
                // returns "".
                switch (ContentType)
                {
                    case "document":
                        returnedText = "Documents";
                        break;
                    case "link":
                        returnedText = "Enllaços";
                        break;
                    case "app":
                        returnedText = "Apps";
                        break;
                    case "video":
                        returnedText = "Vídeos";
                        break;
                }
                return returnedText;
            }

            // The empty setter discards writes, so the label always follows ContentType.
            set { }
        }
        public string ContentTypeImage
        {
            get
            {
                // Uses the same fallback as ContentTypeText: an unknown or null ContentType gives
                // an empty icon name.
                string returnedText = "";
                switch (ContentType)
                {
                    case "document":
                        returnedText = "document_icon";
                        break;
                    case "link":
                        returnedText = "link_icon";
                        break;
                    case "app":
                        returnedText = "app_icon";
                        break;
                    case "video":
                        returnedText = "video_icon";
                        break;
                }
                return returnedText;
            }

            // The empty setter ignores assigned values.
            set { }
        }
    }

    public class Content
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Link { get; set; }

        /// <summary>
        /// The height grows in whole-line steps through integer division of the title length, so
        /// Title must be non-null when this is read. Example: a 31-character title gives
        /// (31/32)*26+48 = 48. A 32-character title gives 74, and a 70-character title gives
        /// 2*26+48 = 100.
        /// </summary>
        public int Height
        {
            get
            {
                // Every 32 chars should generate a new line. Each line should be 26 tall
                return ((Title.Length / 32) * 26) + 48;
            }
        }
    }

    public class PendingRequest
    {
        public string Name { get; set; }
        public string MedicalSpecialty { get; set; }
    }

    public class PendingRequestsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<PendingRequest> PendingRequests { get; set; }
    }

    public class PendingRequestResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public PendingRequest PendingRequest { get; set; }
    }

    public class Professional
    {
        public string Code { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Service { get; set; }
        public string Selected { get; set; }
    }

    public class ProfessionalsResponse
    {
        public bool Valid { get; set; }
        public List<Professional> Professionals { get; set; }
    }

    public class Project
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
    }

    /// <summary>
    /// Only ImageView raises PropertyChanged. The other properties change silently, so a bound view
    /// sees their new values only when it is rebound.
    /// </summary>
    public class Promotion : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for ImageView. It is written only through the setter, so every change
        /// notifies.
        /// </summary>
        private ImageSource _imageView;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When propertyName is omitted, CallerMemberName fills it with the calling member's name.
        /// ImageView passes nameof explicitly instead.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Excluded from JSON, so DescriptionHTML is null after deserialization until it is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public HtmlWebViewSource DescriptionHTML { get; set; }
        public string Image { get; set; }
        public int Order { get; set; }
        public string Link { get; set; }
        public string ButtonText { get; set; }
        public ImageSource ImageView
        {
            get => _imageView;
            set
            {
                _imageView = value;
                // Notifies on every assignment, even when the new source is the same object as the
                // old one.
                OnPropertyChanged(nameof(ImageView));
            }
        }
    }

    public class RecoverPasswordRequest : IReturnVoid
    {
        public string Username { get; set; }
    }

    public class ValidateRecoverPasswordRequest : IReturnVoid
    {
        public string Username { get; set; }
    }

    public class UpdatePasswordRequest : IReturnVoid
    {
        public string RequestId { get; set; }
        public string Password { get; set; }
    }

    public class ChangePasswordRequest : IReturnVoid
    {
        public string Old { get; set; }
        public string New { get; set; }
    }

    /// <summary>
    /// Section is a plain holder. Selection state and styling live in settable properties that do
    /// not raise change notifications.
    /// </summary>
    public class Section
    {
        public SectionIdentificator Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public int BadgeValue { get; set; }
        public bool IsRoot { get; set; }
        public bool IsRestricted { get; set; }
        public bool IsSelected { get; set; }
        //El color de fons de l'etiqueta de lelement de l'item seleccionat
        public Microsoft.Maui.Graphics.Color SelectedBgColor { get; set; }

        public FontAttributes selectedBold { get; set; }

        /// <summary>
        /// Stores a System.Type object, not an instance of that type.
        /// </summary>
        public Type TargetType { get; set; }
    }

    public class Service
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class ServicesResponse
    {
        public bool Valid { get; set; }
        public List<Service> Services { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Settings nest two levels deep. Groups holds SettingsGroup entries, and each of those holds a
    /// List of Setting items identified by a SettingIdentificator.
    /// </summary>
    public class Settings
    {
        public List<SettingsGroup> Groups { get; set; }
    }

    public class SettingsGroup
    {
        public string Title { get; set; }
        public List<Setting> List { get; set; }
    }

    public class Setting
    {
        public SettingIdentificator Type { get; set; }
        public string Title { get; set; }
        public bool IsToggle { get; set; }
        public bool IsRestricted { get; set; }
    }

    /// <summary>
    /// Declares PropertyChanged and OnPropertyChanged, but no property setter in this class calls
    /// OnPropertyChanged.
    /// </summary>
    public class SharedPermission
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Login { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// True only when AccessType is exactly "ALLOWED_READ". The == comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        [JsonIgnore]
        public bool ReadOnly { get { return this.AccessType == "ALLOWED_READ"; } }

        /// <summary>
        /// True only when AccessType is exactly "ALLOWED". ReadOnly and Edition are never both
        /// true, and both are false for any other value, including the default "".
        /// </summary>
        [JsonIgnore]
        public bool Edition { get { return this.AccessType == "ALLOWED"; } }

        /// <summary>
        /// Requires both Login and AccessType to contain non-whitespace text. With the default
        /// AccessType of "", CanSave stays false until an access type is set.
        /// </summary>
        [JsonIgnore]
        public bool CanSave { get { return (!String.IsNullOrWhiteSpace(Login) && !String.IsNullOrWhiteSpace(AccessType)); } }

        /// <summary>
        /// Starts as "" rather than null, so the three computed flags begin false. JSON can still
        /// assign null, which also leaves all three false.
        /// </summary>
        public string AccessType { get; set; } = "";
    }

    public class SharedPermissionsResponse
    {
        public List<SharedPermission> SharedPermissions { get; set; }
        public bool Valid { get; set; }
    }

    public class Specialty
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
    public class SpecialtiesResponse
    {
        public bool Valid { get; set; }
        public List<Specialty> Specialties { get; set; }
    }

    public class Survey
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }

        /// <summary>
        /// Each read of OpenSurvey creates a new Command. The command ignores its parameter p and
        /// always opens this survey's own Link.
        /// </summary>
        public Command OpenSurvey
        {
            get
            {
                return new Command(p =>
                {
                    // Remove "\n" and spaces arround the link send by server
                    char[] charsToTrim = { '"', ' ', '\n' };
                    // Trim strips runs of double quotes, as well as spaces and newlines, from both
                    // ends only; characters inside the link are kept. A null Link throws before
                    // the Uri is built. new Uri throws if the trimmed text is not an absolute URI.
                    Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(Link.Trim(charsToTrim)));
                });
            }
        }
    }

    public class SurveysResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Survey> Surveys { get; set; }
    }

    public class Team : ICloneable
    {
        public string Code { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Team has only string members, and strings are
        /// immutable, so the copy behaves independently.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    public class TeamsResponse
    {
        public bool Valid { get; set; }
        public List<Team> Teams { get; set; }
    }

    public class TestRequest : IReturn<DefaultResponse>
    {
        public string test { get; set; }
    }

    public class User : ICloneable
    {
        public string Login { get; set; }
        public string Name { get; set; }
        public string Surname1 { get; set; }
        public string Surname2 { get; set; }
        public string DocumentType { get; set; }
        public string Nif { get; set; }
        public Address Address { get; set; }
        public List<Phone> Phones { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Sex { get; set; }
        public string Locale { get; set; }
        public DateTime? LastActivity { get; set; }
        public Insured Insured { get; set; }

        /// <summary>
        /// Joins the three parts with single spaces. A null part becomes empty, so a missing
        /// Surname2 leaves a trailing space.
        /// </summary>
        [JsonIgnore]
        public string FullName { get { return this.Name + " " + this.Surname1 + " " + this.Surname2; } }

        //Inicialitza la informació buida per evitar crides a null
        public void initializeEmptyData()
        {
            // Overwrites any existing Insured, Address and Phones, so calling this on a loaded
            // user discards that data. Insured.Insurance stays null.
            this.Insured = new Insured();

            this.Address = new Address();
            // Only StreetType gets a default. The other address strings stay null, and
            // Address.Position stays null.
            Address.StreetType = "Carrer";

            this.Address.Location = new Location();

            // Phones ends with exactly two entries, MOBILE first and LANDLINE second, both with
            // null numbers.
            this.Phones = new List<Phone>();
            this.Phones.Add(new Phone() { Type = "MOBILE" });
            this.Phones.Add(new Phone() { Type = "LANDLINE" });
        }

        /// <summary>
        /// Shallow copy: Address, Phones and Insured are shared between the original and the clone.
        /// Editing clone.Address.Street also changes the original; only reassigning those
        /// properties on the clone separates them.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Insured appears here and also inside User.Insured. They are independent references unless
    /// both are set to the same object.
    /// </summary>
    public class RegisterModel
    {
        public User User { get; set; }
        public string AppointmentType { get; set; }
        public GapFormattedMW Gap { get; set; }
        public Insured Insured { get; set; }
    }

    public class SignUpResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public string HisId { get; set; }
        public string Message { get; set; }
    }

    public class UserResponse : IReturnVoid 
    {
        public bool Valid { get; set; }
        public User user { get; set; }
    }

    public class UnsubscribeUser 
    {
        public string HisId { get; set; }
        public string Text { get; set; }
    }

    public class CheckUserRequest
    {
        public string email { get; set; }
    }

    public class DefaultResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public string Message { get; set; }
    }

    public class WaitingRoomSubscription
    {
        public string Fullname { get; set; }
        public string Image { get; set; }
        public string Type { get; set; }
        public string Reference { get; set; }
        public bool Selected { get; set; }

        public bool HasImage
        {
            // Only the empty string counts as having no image. A null Image compares unequal to ""
            // and so reports true.
            get { return Image != ""; }
            set { }
        }

        public bool HasNoImage
        {
            // Always the inverse of HasImage. The empty setter ignores writes.
            get { return !HasImage; }
            set { }
        }
    }

    public class WaitingRoomTimeline
    {
        public string Code { get; set; }
        public string Date { get; set; }
        public string ActivityReference { get; set; }
        public string AppointmentReference { get; set; }
        public string MedicalSpeciality { get; set; }
        public string TimeIn { get; set; }
        public string TimeStart { get; set; }
        public string TimeEnd { get; set; }
        public string TimeOut { get; set; }

        /// <summary>
        /// The checks run from the earliest stage to the latest, and each non-null timestamp
        /// overwrites the previous result. The furthest recorded stage wins even if earlier
        /// timestamps are null: with TimeIn null and TimeOut set, the result is
        /// LEAVE_INTERVENTION_ROOM. An empty string counts as recorded, because only null is
        /// tested.
        /// </summary>
        public WaitingRoomTimelineStep Step
        {
            get
            {
                var step = WaitingRoomTimelineStep.NOT_STARTED;

                if (TimeIn != null)
                    step = WaitingRoomTimelineStep.ENTER_INTERVENTION_ROOM;

                if (TimeStart != null)
                    step = WaitingRoomTimelineStep.START_INTERVENTION;

                if (TimeEnd != null)
                    step = WaitingRoomTimelineStep.END_INTERVENTION;

                if (TimeOut != null)
                    step = WaitingRoomTimelineStep.LEAVE_INTERVENTION_ROOM;

                return step;
            }
            // The empty setter makes Step read-only in practice; it is always derived from the
            // four timestamps.
            set { }
        }

        public float OpacityStepOne
        {
            get
            {
                // The >= comparison uses the enum's underlying values, so the stages must be
                // numbered in increasing order. Example: with Step at START_INTERVENTION, steps
                // one and two show at opacity 1, and steps three and four show at 0.5.
                if (this.Step >= WaitingRoomTimelineStep.ENTER_INTERVENTION_ROOM)
                    return 1;
                else
                    return 0.5f;
            }

            set { }
        }

        public float OpacityStepTwo
        {
            get
            {
                // Opacity is 1 from START_INTERVENTION onward and 0.5 before it.
                if (this.Step >= WaitingRoomTimelineStep.START_INTERVENTION)
                    return 1;
                else
                    return 0.5f;
            }

            set { }
        }

        public float OpacityStepThree
        {
            get
            {
                // Opacity is 1 from END_INTERVENTION onward and 0.5 before it.
                if (this.Step >= WaitingRoomTimelineStep.END_INTERVENTION)
                    return 1;
                else
                    return 0.5f;
            }

            set { }
        }

        public float OpacityStepFour
        {
            get
            {
                // Opacity is 1 only at LEAVE_INTERVENTION_ROOM, the last stage Step can return.
                if (this.Step >= WaitingRoomTimelineStep.LEAVE_INTERVENTION_ROOM)
                    return 1;
                else
                    return 0.5f;
            }

            set { }
        }
    }

    public class WaitingRoomTimelineResponse : IReturnVoid 
    {
        public bool Valid { get; set; }
        public WaitingRoomTimeline Timeline { get; set; }
    }

    public class WaitingRoomTimelineRequest
    {
        public string ReferenceId { get; set; }
    }

    public class WaitingRoomSubscribeRequest
    {
        public string Code { get; set; }
    }

    public class WaitingRoomSubscribeResponse : IReturnVoid 
    {
        public bool Valid { get; set; }
        public bool CodeIsValid { get; set; }
        public string ReferenceId { get; set; }
    }

    public class WaitingRoomSubscriptionsResponse : IReturnVoid 
    {
        public bool Valid { get; set; }
        public List<WaitingRoomSubscription> Subscriptions { get; set; }
    }

    public class WaitingTime
    {
        public string Area { get; set; }
        public bool Available { get; set; }
        public string Time { get; set; }
        public string PatientsCount { get; set; }
        public string LastUpdate { get; set; }
        public string Description { get; set; }
        public bool NotAvailable
        {
            // Always the inverse of Available. The setter ignores writes.
            get { return !this.Available; }
            set { }
        }
        public bool HasDescription
        {
            // Treats both null and "" as having no description.
            get { return !string.IsNullOrEmpty(this.Description); }
            set { }
        }
        public bool HasPatientsCountAndIsAvailable
        {
            // True only when PatientsCount is non-empty and Available is true.
            get { return HasPatientsCount && Available; }
            set { }
        }
        public bool HasPatientsCount
        {
            get { return !string.IsNullOrEmpty(this.PatientsCount); }
            set { }
        }

        public string PatientsCountText
        {
            // Only exactly "0" is replaced by the fixed phrase. Other text such as "00" or " 0" is
            // shown as is, and a null PatientsCount leaves just the prefix.
            get { return "Pacients en espera: " + (PatientsCount == "0" ? "Sense pacients" : PatientsCount); }
            set { }
        }

        public string LastUpdateText
        {
            get
            {
                // Unavailable areas return before parsing, so LastUpdate may be null or malformed
                // for them.
                if (!Available) return "";

                // DateTime.Parse uses the current culture and throws on null or unparsable text,
                // so an available area needs a parsable LastUpdate.
                DateTime lastUpdate = DateTime.Parse(LastUpdate);

                // Shows the date as two-digit day, two-digit month and four-digit year. The time
                // is in 24-hour hours and minutes, followed by "h".
                return "Darrera actualització: " + lastUpdate.ToString("dd/MM/yyyy") + " a les " + lastUpdate.ToString("HH:mm") + "h";
            }
            set { }
        }
    }

    public class HospitalWaitingTimesResponse : IReturnVoid 
    {
        public bool Valid { get; set; }
        /// <summary>
        /// Keyed by string, with each key mapping to its own list of WaitingTime rows.
        /// </summary>
        public Dictionary<string, List<WaitingTime>> Hospitals { get; set; }
    }

    public class Patient
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public bool IsSelected { get; set; }
        public bool IsReadonly { get; set; }
        public bool IsHolded { get; set; }
        /// <summary>
        /// IsNotReadonly and IsNotSelected are excluded from JSON and recomputed on each read as
        /// inverses of the stored flags.
        /// </summary>
        [JsonIgnore]
        public bool IsNotReadonly { get { return !IsReadonly; } }
        [JsonIgnore]
        public bool IsNotSelected { get { return !IsSelected; } }
    }

    public class PatientResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public Patient Patient { get; set; }
    }

    public class PatientsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Patient> Patients { get; set; }
    }

    public class SelectPatientRequest : IReturnVoid
    {
        public string Id { get; set; }
    }

    public class PatientUnsubscribeRequest : IReturnVoid
    {
    }

    public class AssistenceStatusResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public int options { get; set; }
    }

    public class AssistanceStatus
    {
        // options counts the patient's appointments waiting to be confirmed today.
        public bool teCitesPerConfirmar { get; set; }

        /// <summary>
        /// Any count above zero sets the flag, and zero or a negative value clears it. For example,
        /// options 2 gives true and options 0 gives false.
        /// </summary>
        public AssistanceStatus(int options)
        {
            teCitesPerConfirmar = options > 0;
        }
    }

    public class ClinicalReport
    {
        public string UUID { get; set; }
        public string Type { get; set; }
        public string HospitalName { get; set; }
        public string DateString { get; set; }
        public string DoctorName { get; set; }
        public string RelatedImageURL { get; set; }
    }

    /// <summary>
    /// Has the same members as ClinicalReport but is a separate type, so the two are not
    /// interchangeable.
    /// </summary>
    public class DiagnosticTest
    {
        public string UUID { get; set; }
        public string Type { get; set; }
        public string HospitalName { get; set; }
        public string DateString { get; set; }
        public string DoctorName { get; set; }
        public string RelatedImageURL { get; set; }
    }

    public class ClinicalReportsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<ClinicalReport> Reports { get; set; }
    }

    public class DiagnosticTestsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        /// <summary>
        /// The JSON member is named DiagnosisTests, not DiagnosticTests.
        /// </summary>
        public List<DiagnosticTest> DiagnosisTests { get; set; }
    }

    public class AppointmentType
    {
        public string Type { get; set; }
        public string Name { get; set; }
    }

    public class AppointmentTypesResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        /// <summary>
        /// Declared as IEnumerable, so callers can enumerate the types but need a conversion to add
        /// to them or index into them.
        /// </summary>
        public IEnumerable<AppointmentType> AppointmentTypes { get; set; }
    }

    public class Insurance
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class InsurancesResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Insurance> Insurances { get; set; }
    }

    public class Insured
    {
        public Insurance Insurance { get; set; }
        public string Policy { get; set; }
    }

    public class Hospital
    {
        public string UUID { get; set; }
        public string Name { get; set; }
        public Address Address { get; set; }
    }

    public class HospitalsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Hospital> Hospitals { get; set; }
    }

    public class AvailableAppointmentDaysResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public IEnumerable<DateTime> Days { get; set; }
    }

    public class AvailableGapsInDayResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public IEnumerable<Gap> Gaps { get; set; }
        public string Storm { get; set; }
    }

    public class AppointmentsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Appointment> Appointments { get; set; }
    }

    public class AppointmentResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public string Message { get; set; }
        public Appointment Appointment { get; set; }
    }

    public class City
    {
        public string Province { get; set; }
        public string CityName { get; set; }
    }

    public class CitiesResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<City> Cities { get; set; }
    }

    public class Address
    {
        public string StreetType { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Floor { get; set; }
        public string Letter { get; set; }
        public string PostalCode { get; set; }
        public Location Location { get; set; }
        public Position Position { get; set; }
    }

    public class Location
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string State { get; set; }
        public string Town { get; set; }
    }

    /// <summary>
    /// Lat and Lon are doubles and default to 0 when absent from JSON.
    /// </summary>
    public class Position
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    public class Phone
    {
        public string Type { get; set; }
        public string Number { get; set; }
    }

    public class MarkNotificationAsReadRequest : IReturnVoid
    {
        public string Id { get; set; }
        public string UserId { get; set; }
    }

    public class IsSubscribedToTopicRequest : IReturnVoid
    {
        public string Topic { get; set; }
    }

    public class IsSubscribedToTopicResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public bool IsSubscribed { get; set; }
    }

    public class SubscribeToTopicRequest : IReturnVoid
    {
        public string Topic { get; set; }
    }

    public class UnsubscribeFromTopicRequest : IReturnVoid
    {
        public string Topic { get; set; }
    }

    public class RestoreSubscriptionsRequest : IReturnVoid
    {
        public List<string> Topics { get; set; }
    }

    public class UpdateNotificationsTokenRequest : IReturnVoid
    {
        public string Token { get; set; }
    }

    public class GetSubscribedTopicsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<string> Topics { get; set; }
    }

    public class GetPatientNotificationsRequest : IReturnVoid
    {
        public string UserId { get; set; }
    }

    public class GetPatientNotificationsResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public List<Notification> Notifications { get; set; }
        public int UnreadNotifications { get; set; }
    }

    public class AuthRequest : IReturnVoid
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string UUID { get; set; }
    }

    public class AuthResponse : IReturnVoid
    {
        public bool Valid { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public string Uid { get; set; }
        public string HisId { get; set; }
        public string AccessLevel { get; set; }
        public bool MustChangePassword { get; set; }
        public Patient MainPatient { get; set; }
        public Patient ActivePatient { get; set; }
    }

    /// <summary>
    /// Every field, including IsDevice, is a string, so boolean-like values travel as text.
    /// </summary>
    public class DeviceInfo
    {
        public string Id { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string VersionNumber { get; set; }
        public string AppVersion { get; set; }
        public string AppBuild { get; set; }
        public string Platform { get; set; }
        public string Idiom { get; set; }
        public string IsDevice { get; set; }
        public string NotificationToken { get; set; }
    }

    public class UsernameDeviceBindingRequest : IReturnVoid
    {
    }

    public class UsernameDeviceBindingResponse : IReturnVoid
    {
    }

    public class UserMessageRequest : IReturnVoid
    {
        public string Message { get; set; }
    }

    public class AnonymousMessageRequest : IReturnVoid
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Message { get; set; }
    }

    public class ComplaintRequest : IReturnVoid
    {
    }

    public class OpinionRequest : IReturnVoid
    {
    }

    public class LegalNotice
    {
        public string Description { get; set; }
        /// <summary>
        /// Excluded from JSON, so DescriptionHTML is null after deserialization until it is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public HtmlWebViewSource DescriptionHTML { get; set; }
    }

    public class ELNELOR_Hospital
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Sidebar { get; set; }
        [JsonIgnore]
        public HtmlWebViewSource DescriptionHTML { get; set; }
        /// <summary>
        /// Latitude and Longitude are strings here, unlike Position's doubles, so they need parsing
        /// before numeric use.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// ImageView is excluded from JSON, so it stays null until it is assigned. Unlike
        /// Promotion.ImageView, it raises no change notification.
        /// </summary>
        [JsonIgnore]
        public ImageSource ImageView { get; set; }
    }

    public class LanguageConfig : INotifyPropertyChanged
    {
        private bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string language { get; set; }
        public string keyLang { get; set; }
        public bool selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // Raises PropertyChanged on every set, even when the value is unchanged. The
                // property name passed is "selected".
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(selected)));
            }
        }
    }

    public class FaqItem : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Question { get; set; }
        public string Answer { get; set; }
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                // Raises PropertyChanged on every set, including when IsExpanded is set to its
                // current value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }
    }
}
