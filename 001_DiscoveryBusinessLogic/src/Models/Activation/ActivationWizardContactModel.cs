/*
 * Holds the contact and address details entered in the activation wizard. Validation attributes
 * carry message keys looked up under the wizard modal's resource name.
 */
using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardContactModel
    {
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        public int ContactId { get; set; }
        public int? CidID { get; set; }
        public string? Statut { get; set; }
        public string? Civilite { get; set; }
        /// <summary>
        /// Five digits whose first two lie between 01 and 98: "75001" passes, while "00123" and
        /// "99000" fail.
        /// </summary>
        [LocalizedRequired("ContactPostalCodeMandatory", ClientResourceQualifiedName)]
        [LocalizedRegex("^(?:0[1-9]|[1-8]\\d|9[0-8])\\d{3}$", "ContactPostalCodeWrongFormat", ClientResourceQualifiedName)]
        public string? CodePostal { get; set; }
        public string? Complement { get; set; }
        public string? Email { get; set; }

        /// <summary>
        /// At most 40 characters, limited to ASCII letters, the listed accented letters,
        /// apostrophes, whitespace and hyphens, so "Jean2" is rejected. The regex accepts an empty
        /// string, leaving emptiness to the required check.
        /// </summary>
        [LocalizedMaxLength("ContactFirstNameTooLong", ClientResourceQualifiedName, 40)]
        [LocalizedRegex(@"^[a-zA-Z'\s\-àáâãäåçèéêëìíîïðòóôõöùúûüýÿÀÁÂÃÄÅÇÈÉÊËÌÍÎÏÐÒÓÔÕÖÙÚÛÜÝŸ]*$", "ContactFirstNameWrongFormat", ClientResourceQualifiedName)]
        [LocalizedRequired("ContactFirstNameMandatory", ClientResourceQualifiedName)]
        public string Prenom { get; set; } = string.Empty;

        /// <summary>
        /// Same length and character rules as Prenom, so "O'Brien-Durand" passes while any digit
        /// fails.
        /// </summary>
        [LocalizedMaxLength("ContactLastNameTooLong", ClientResourceQualifiedName, 40)]
        [LocalizedRegex(@"^[a-zA-Z'\s\-àáâãäåçèéêëìíîïðòóôõöùúûüýÿÀÁÂÃÄÅÇÈÉÊËÌÍÎÏÐÒÓÔÕÖÙÚÛÜÝŸ]*$", "ContactLastNameWrongFormat", ClientResourceQualifiedName)]
        [LocalizedRequired("ContactLastNameMandatory", ClientResourceQualifiedName)]
        public string? Nom { get; set; }
        public string? PcfCode { get; set; }
        [LocalizedRequired("ContactStreetMandatory", ClientResourceQualifiedName)]
        public string? Rue { get; set; }
        /// <summary>
        /// Only the business phone is required here; TelD and TelM have no validation.
        /// </summary>
        [LocalizedRequired("ContactProfessionalPhoneMandatory", ClientResourceQualifiedName)]
        public string? TelB { get; set; }
        public string? TelD { get; set; }
        public string? TelM { get; set; }
        public string? Type { get; set; }
        [LocalizedRequired("ContactCityMandatory", ClientResourceQualifiedName)]
        public string? Ville { get; set; }
        /// <summary>
        /// The country code is required, while the Pays text beside it is not validated.
        /// </summary>
        [LocalizedRequired("ContactCountryMandatory", ClientResourceQualifiedName)]
        public string? CodePays { get; set; }
        public string? CodeLangue { get; set; }
        public string? CctType { get; set; }
        [LocalizedRequired("ContactSocialReasonMandatory", ClientResourceQualifiedName)]
        public string? RaisonSociale { get; set; }
        public string? Batiment { get; set; }
        public string? Pays { get; set; }
        public string? PcfCodeCabinet { get; set; }
        public string? NomCabinet { get; set; }
        public string? TelephoneCabinet { get; set; }
        public string? CodePostalCabinet { get; set; }
    }
}
