namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardSoftwareActivationModel
    {
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        /// <summary>
        /// Nullable, unlike the computers step, whose array starts with one row.
        /// </summary>
        public ActivationWizardComputerKeyModel[]? ComputerKeys { get; set; }

        public string ActivationCode { get; set; } = string.Empty;
    }
}
