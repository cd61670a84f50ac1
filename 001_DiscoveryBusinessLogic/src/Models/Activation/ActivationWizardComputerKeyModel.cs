/*
 * Holds one computer key typed in the activation wizard, along with the activation details and
 * active licences tied to it. Key and ComputerKey read and write the same value.
 */
using System.Text.RegularExpressions;
using Discovery.BusinessLogic.Models.TechnicalSupport;

namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardComputerKeyModel
    {
        private const string computerKeyRegex = "^[0-9]{6}-[0-9]{6}$";
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        /// <summary>
        /// An empty key counts as valid; otherwise it must be two groups of six digits joined by a
        /// hyphen, e.g. "123456-654321".
        /// </summary>
        public bool IsValid => string.IsNullOrEmpty(Key) || Regex.IsMatch(Key, computerKeyRegex);
        /// <summary>
        /// Yields "hidden" while the key is valid and an empty string otherwise, so markup can
        /// toggle an error display with it.
        /// </summary>
        public string IsValidClass => IsValid ? "hidden" : "";
        public string Key { get; set; } = string.Empty;
        public string ActivationCode { get; set; } = string.Empty;

        /// <summary>
        /// The key as the licence search and the licence server name it: the same value as Key.
        /// </summary>
        public string? ComputerKey { get => Key; set => Key = value ?? string.Empty; }
        public string? LockCode { get; set; }
        public List<ActiveLicenceModel> ActiveLicences { get; set; } = new();
        public bool IsSaas { get; set; }

    }
}
