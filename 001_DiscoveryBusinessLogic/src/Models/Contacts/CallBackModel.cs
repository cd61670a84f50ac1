/*
 * Form data for a callback request, with localized validation on each field the user fills in. Two
 * nested enums list the callback kinds and service codes.
 */
using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.Contacts
{
    public class CallBackModel
    {
        private const string ClientResourceQualifiedName = "Components.Ressources.Contacts.CallBackCreateModalContent";

        public enum CallbackType
        {
            Classic,
            Premium
        }

        public enum CallBackService
        {
            RVD,
            EXP,
            ENT,
            DIR,
            TEC
        }

        [LocalizedRequired("FieldPhoneNumberMandatory", ClientResourceQualifiedName)]
        [LocalizedPhone("FieldPhoneNumberInvalid", ClientResourceQualifiedName)]
        public string? PhoneNumber
        {
            get; set;
        }

        [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
        [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
        public string? Email
        {
            get; set;
        }

        [LocalizedRequired("FieldCommentariesMandatory", ClientResourceQualifiedName)]
        public string? Commentaries
        {
            get; set;
        }

        [LocalizedRequired("FieldLicenceMandatory", ClientResourceQualifiedName)]
        public string? LicenceNumber
        {
            get; set;
        }

        /// <summary>
        /// Nullable so that leaving the date unpicked is distinguishable from a real date and can
        /// be caught by the required check.
        /// </summary>
        [LocalizedRequired("FieldAppDateMandatory", ClientResourceQualifiedName)]
        public DateTime? AppointmentDate
        {
            get; set;
        }

        /// <summary>
        /// The time slot is kept as free text, apart from AppointmentDate, and both must be given.
        /// </summary>
        [LocalizedRequired("FieldAppScheduleMandatory", ClientResourceQualifiedName)]
        public string? AppointementSchedule
        {
            get; set;
        }
    }
}
