/*
 * Carries the result of the wizard's software activation step: the keys used, the activation code,
 * and the credentials or links the software needs.
 */
namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardSoftwareActivationModel
    {
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        /// <summary>
        /// Nullable and not filled by a constructor, unlike the computers step, so readers must
        /// handle null.
        /// </summary>
        public ActivationWizardComputerKeyModel[]? ComputerKeys { get; set; }

        public string ActivationCode { get; set; } = string.Empty;

        /// <summary>
        /// What the licence server hands out once the software is activated.
        /// </summary>
        public string? DownloadLink { get; set; }
        public string? Serial { get; set; }
        public string? Email { get; set; }
        public string? Password { get; set; }
        public string? PhoenixKey { get; set; }
        public bool IsSaas { get; set; }
    }
}
