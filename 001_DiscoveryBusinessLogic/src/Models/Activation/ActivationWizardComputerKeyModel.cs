using System.Text.RegularExpressions;

namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardComputerKeyModel
    {
        private const string computerKeyRegex = "^[0-9]{6}-[0-9]{6}$";
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        /// <summary>
        /// An empty key counts as valid so blank rows show no error; otherwise two six-digit
        /// groups, e.g. "123456-654321".
        /// </summary>
        public bool IsValid => string.IsNullOrEmpty(Key) || Regex.IsMatch(Key, computerKeyRegex);
        public string IsValidClass => IsValid ? "hidden" : "";
        public string Key { get; set; } = string.Empty;
        public string ActivationCode { get; set; } = string.Empty;

    }
}
