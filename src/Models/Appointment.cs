/*
 * Models an appointment and its slot for display and for sending back to the server. Appointment
 * holds the raw fields and derives read-only flags, texts, icon names and colours for binding from
 * Type, State, ButtonState, ConfirmationState and Ticket. Gap does the same for its date, hour and
 * specialty. Appointment.formatData calls Gap.formatData to build the flat AppointmentFormattedMW
 * and GapFormattedMW payloads, and getConfirmData builds the smaller ConfirmAppointmentData.
 * getMockAppointment returns a filled-in sample whose flags its arguments can steer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace DralaNor.Models
{
    public class Appointment : ICloneable
    {
        public string UUID { get; set; }
        public string HisId { get; set; }
        /// <summary>
        /// Defaults to an empty string so the ToLower calls in the two type flags below work before
        /// any value is set.
        /// </summary>
        public string Type { get; set; } = "";
        public AppointmentType AppointmentType { get; set; }
        public string Observations { get; set; }
        public bool Online { get; set; }
        public string ProofUUID { get; set; }
        public bool Updatable { get; set; }
        public string State { get; set; }
        public string InsuranceCode { get; set; }
        public string InsuranceName { get; set; }
        public Insurance Insurance { get; set; }
        public Gap Gap { get; set; }
        public List<AdditionalInfo> AdditionalInfo { get; set; }
        public bool IsUpcoming { get; set; }
        /// <summary>
        /// True only when Type is insurance in any letter case. A Type that is neither insurance
        /// nor private leaves both this flag and NotInsuranceAppointment false.
        /// </summary>
        public bool IsInsuranceAppointment
        {
            get
            {
                return (Type.ToLower() == "insurance");
            }
        }
        public bool NotInsuranceAppointment
        {
            get
            {
                return (Type.ToLower() == "private");
            }
        }
        /// <summary>
        /// False both when AdditionalInfo is null, as getMockAppointment can leave it, and when the
        /// list is empty.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return AdditionalInfo != null && AdditionalInfo.Count > 0;
            }
        }
        public bool NotAttended {
            get
            {
                return State == "NOT_ATTENDED";
            }
        }

        /// <summary>
        /// Drives the confirm button: NO hides it, ENABLED shows it enabled, and any other value
        /// shows it disabled.
        /// </summary>
        public StatusConfirmAppointment ButtonState { get; set; }
        public bool ConfirmBtnIsVisible
        {
            get
            {
                return ButtonState != StatusConfirmAppointment.NO;
            }
        }
        public bool ConfirmBtnIsEnabled
        {
            get
            {
                return ButtonState == StatusConfirmAppointment.ENABLED;
            }
        }

        public string ConfirmationText { get; set; }
        public StatusConfirmAppointment ConfirmationState { get; set; }
        public bool ConfirmationStateIsVisible
        {
            get
            {
                return ConfirmationState != StatusConfirmAppointment.NO;

            }
        }

        /// <summary>
        /// Maps the confirmation state to an icon name. NO and any state not listed fall back to
        /// the same icon as ERROR.
        /// </summary>
        public string ConfirmationStateIconStr
        {
            get
            {
                switch (ConfirmationState)
                {
                    case StatusConfirmAppointment.ERROR:
                        return "warning_icon";
                    case StatusConfirmAppointment.OUTHOUR:
                        return "info_icon";
                    case StatusConfirmAppointment.OK:
                        return "check_icon";
                    default:
                        return "warning_icon";
                }
            }
        }

        public bool HasTicket
        {
            get
            {
                return this.Ticket != null;
            }
        }

        public bool HasNoTicket
        {
            get
            {
                return this.Ticket == null;
            }
        }

        public bool TicketWithMessage
        {
            get
            {
                // HasTicket is checked first, and the && stops there, so Ticket.Message is never
                // read on a null ticket.
                return HasTicket && !String.IsNullOrEmpty(this.Ticket.Message);
            }
        }

        public string ConfirmationStateText
        {
            get
            {
                switch (ConfirmationState)
                {
                    case StatusConfirmAppointment.OK:
                        return Translations.Translations.ConfirmedAppointment.ToUpper();
                    case StatusConfirmAppointment.ERROR:
                        return Translations.Translations.Error.ToUpper();
                    case StatusConfirmAppointment.OUTHOUR:
                        return Translations.Translations.Outhour.ToUpper();
                    default:
                        // Any state other than OK, ERROR or OUTHOUR, including NO, gets a fixed
                        // literal rather than a translated text.
                        return "Estat desconegut";
                }
            }
        }

        /// <summary>
        /// Looks up a colour resource by key in the running application's resources, so
        /// Application.Current must be set. If the key is missing, TryGetValue leaves colorObject
        /// null; if the value is not a Color, the as cast gives null. Either way the result is
        /// null.
        /// </summary>
        public Microsoft.Maui.Graphics.Color ConfirmationStateColor
        {
            get
            {
                Object colorObject;
                switch (ConfirmationState)
                {
                    case StatusConfirmAppointment.OK:
                        Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("VerdCheckIn", out colorObject);
                        break;
                    case StatusConfirmAppointment.ERROR:
                        Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("TaronjaCheckIn", out colorObject);
                        break;
                    case StatusConfirmAppointment.OUTHOUR:
                        Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("LilaCheckIn", out colorObject);
                        break;
                    default:
                        Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("GrocCheckIn", out colorObject);
                        break;
                }
                return colorObject as Color;
            }
        }

        public Ticket Ticket { get; set; }

        /// <summary>
        /// Creates Gap and AdditionalInfo so formatData and HasDocument work on a new instance,
        /// while IsUpcoming stays false. A call with no arguments binds here and not to the
        /// constructor below, because C# prefers the overload without defaulted parameters.
        /// </summary>
        public Appointment()
        {
            this.Gap = new Gap();
            this.AdditionalInfo = new List<AdditionalInfo>();
        }

        /// <summary>
        /// Sets only IsUpcoming and leaves Gap and AdditionalInfo null. formatData calls
        /// Gap.formatData without a null check, so Gap must be assigned before it runs.
        /// </summary>
        public Appointment(bool _isUpcoming=true)
        {
            IsUpcoming = _isUpcoming;
        }

        public bool hasProof
        {
            get
            {
                return !string.IsNullOrEmpty(ProofUUID);
            }
        }

        /// <summary>
        /// Builds the server payload: Type goes into both AppointmentType and Type. Insured comes
        /// from the flat InsuranceCode and InsuranceName, not from the Insurance property. Example:
        /// code X and name Y give an Insured whose Insurance has Code X and Name Y, with an empty
        /// Policy. A null or empty code gives Insured null.
        /// </summary>
        internal AppointmentFormattedMW formatData()
        {
            AppointmentFormattedMW app = new AppointmentFormattedMW();

            app.UUID = UUID;
            app.HisId = HisId;
            app.AppointmentType = Type;
            app.Type = Type;
            app.Gap = this.Gap.formatData();

            if (!string.IsNullOrEmpty(InsuranceCode))
            {
                app.Insured = new Insured()
                {
                    Insurance = new Insurance()
                    {
                        Code = InsuranceCode,
                        Name = InsuranceName
                    },
                    Policy = ""
                };
            } else
            {
                app.Insured = null;
            }

            return app;
        }

        internal ConfirmAppointmentData getConfirmData()
        {
            // Gap?.UUID leaves GapUUID null instead of throwing when no Gap is set.
            return new ConfirmAppointmentData()
            {
                HisId = HisId,
                UUID = UUID,
                GapUUID = this.Gap?.UUID
            };
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Gap, AdditionalInfo list and Ticket instances,
        /// so changing them through one copy shows in the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Builds a sample appointment. isInsurance picks the Type, and withAdditionalInfo chooses
        /// between null and a two-item list, so HasDocument follows it. The object initializer runs
        /// after the parameterless constructor, so the Gap and AdditionalInfo it sets replace the
        /// constructor's defaults.
        /// </summary>
        internal static Appointment getMockAppointment(StatusConfirmAppointment buttonState = StatusConfirmAppointment.NO, 
            StatusConfirmAppointment confirmState = StatusConfirmAppointment.NO, 
            bool isInsurance=false, bool withAdditionalInfo=false, 
            bool hasTicket=false, bool ticketAmbMissatge=true)
        {
            Appointment a = new Appointment()
            {
                HisId = "qweqeq",
                UUID = "edlksjklesd8",
                Type = isInsurance ? "insurance" : "private",
                InsuranceName = isInsurance ? "Mutua De Proves" : null,
                Gap = new Gap()
                {
                    UUID = "asklfasl83776",
                    SpecialtyName = "Dermatologia123",
                    DoctorName = "Marc Serra Puig",
                    ServiceName = "Primera visita",
                    HospitalName = "Hospital Central de Proves",
                    Date = DateTime.Now,
                    Situation = "Planta 1, Mostrador X",
                },
                AdditionalInfo = !withAdditionalInfo ? null : new List<AdditionalInfo>()
                    {
                        new AdditionalInfo(),
                        new AdditionalInfo()
                    },
                Observations = "PLE PEL KKFLD EFDWS Va Bé ehehehhe",
                ButtonState = buttonState,
                ConfirmationText = "Si us plau, dirigiu-vos al mostrador per confirmar la vostra arribada a la sala d'espera del centre",
                ConfirmationState = confirmState,
                
            };
            
            // A ticket is added only when hasTicket is true. With ticketAmbMissatge false its
            // Message is empty, so TicketWithMessage and HasMessage are false.
            if (hasTicket)
            {
                a.Ticket = new Ticket()
                {
                    Office = "Oficina de Marc",
                    Block = "Mostrador: G",
                    Floor = "Planta: 3ra",
                    Message = ticketAmbMissatge ? "Fa pinta que hauràs d'anar a la planta 2 i demanar per l'Anna, encarregada del taulell." : "",
                    Time = "10:47",
                };
            }
            return a;
        }
    }

    /// <summary>
    /// The slot of an appointment, held twice: as flat code and name strings, which formatData
    /// sends, and as nested objects, which SpecialtyString reads.
    /// </summary>
    public class Gap : ICloneable
    {
        public string UUID { get; set; }
        public string HospitalUUID { get; set; }
        public string HospitalName { get; set; }
        public Hospital Hospital { get; set; }
        public string DoctorCode { get; set; }
        public string DoctorName { get; set; }
        public Professional Professional { get; set; }
        public DateTime Date { get; set; }
        public string DateString
        {
            get
            {
                // Formats Date with the current culture as weekday, day, month name and year, then
                // upper-cases only the first character. A lowercase day name such as monday
                // becomes Monday, and the rest keeps its case.
                char[] charArray = Date.ToString("dddd dd MMMM 'de' yyyy").ToCharArray();
                charArray[0] = charArray[0].ToString().ToUpper().ToCharArray()[0];
                return new string(charArray);
            }
        }
        public string HourString
        {
            get
            {
                // ConvertTimeToUtc treats a Local or Unspecified Date as device local time and
                // leaves a Utc Date as it is.
                DateTime utcDateTime = TimeZoneInfo.ConvertTimeToUtc(Date);
                // Year 1 means Date is at or near DateTime.MinValue, as for an unset Date. The
                // zone conversion is skipped there and the UTC value is shown.
                if (utcDateTime.Year > 1)
                {
                    // Converts to Madrid time by IANA zone id. Example: 08:30 UTC in July becomes
                    // 10:30, giving the At text followed by 10:30.
                    var cetZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Madrid");
                    utcDateTime = TimeZoneInfo.ConvertTime(utcDateTime, cetZone);
                }
                return Translations.Translations.At + utcDateTime.ToString("HH:mm");
            }
        }

        public string SpecialtyString
        {
            get
            {
                // A team with a non-blank Code takes precedence and its Name is returned, even
                // when that Name is null. Otherwise the Specialty name is returned, or an empty
                // string when there is no Specialty.
                if (Team != null && !String.IsNullOrWhiteSpace(Team.Code))
                {
                    return Team.Name;
                } else
                {
                    if (Specialty == null) { return ""; }
                    return Specialty.Name;
                }
            }
        }
        public string SpecialtyCode { get; set; }
        public string SpecialtyName { get; set; }
        public Specialty Specialty { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceName { get; set; }
        public Service Service { get; set; }
        public string TeamCode { get; set; }
        public string TeamName { get; set; }
        public Team Team { get; set; }

        public string Situation { get; set; }
        public string Storm { get; set; }

        /// <summary>
        /// Copies only the flat string fields and renames them: UUID becomes GapUUID, and each Name
        /// field becomes the bare noun, such as HospitalName to Hospital. The nested Hospital,
        /// Professional, Specialty, Service and Team objects are not sent.
        /// </summary>
        internal GapFormattedMW formatData()
        {
            return new GapFormattedMW()
            {
                GapUUID = UUID,
                HospitalUUID = HospitalUUID,
                Hospital = HospitalName,
                DoctorCode = DoctorCode,
                Doctor = DoctorName,
                Date = Date,
                SpecialtyCode = SpecialtyCode,
                Specialty = SpecialtyName,
                ServiceCode = ServiceCode,
                Service = ServiceName,
                TeamCode = TeamCode,
                Team = TeamName,
                Situation = Situation,
                Storm = Storm

            };
        }

        /// <summary>
        /// Shallow copy: the nested Hospital, Professional, Specialty, Service and Team objects are
        /// shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public class AdditionalInfo
    {
        public string UUID { get; set; }
        public string InfoType { get; set; }
        public string Description { get; set; }
        public string B64Value { get; set; }
    }

    public class Ticket
    {
        public string Office { get; set; }
        public string Floor { get; set; }
        public string Block { get; set; }
        public string Time { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// True for a non-null, non-empty Message.
        /// </summary>
        public bool HasMessage { get
            {
                return !String.IsNullOrEmpty(Message);
            } }
    }

    /// <summary>
    /// Payload shape filled by Gap.formatData.
    /// </summary>
    public class GapFormattedMW
    {
        public string GapUUID { get; set; }
        public string HospitalUUID { get; set; }
        public string Hospital { get; set; }
        public string DoctorCode { get; set; }
        public string Doctor { get; set; }
        public DateTime Date { get; set; }
        public string SpecialtyCode { get; set; }
        public string Specialty { get; set; }
        public string ServiceCode { get; set; }
        public string Service { get; set; }
        public string TeamCode { get; set; }
        public string Team { get; set; }
        public string Situation { get; set; }
        public string Storm { get; set; }
    }

    /// <summary>
    /// Payload shape filled by Appointment.formatData. Insured is null for appointments without an
    /// insurance code.
    /// </summary>
    public class AppointmentFormattedMW
    {
        public string UUID { get; set; }
        public string HisId { get; set; }
        public string AppointmentType { get; set; }
        public string Type { get; set; }
        public GapFormattedMW Gap { get; set; }
        public Insured Insured { get; set; }
    }

    /// <summary>
    /// Identifiers filled by Appointment.getConfirmData. GapUUID is null when the appointment has
    /// no Gap.
    /// </summary>
    public class ConfirmAppointmentData
    {
        public string HisId { get; set; }
        public string UUID { get; set; }
        public string GapUUID { get; set; }
    }
}
