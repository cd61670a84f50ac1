/*
 * Collects the computer keys for the wizard's computers step; only the first key's presence is
 * validated, through the read-only FirstKey.
 */
using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardComputersActivationModel
    {
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";

        /// <summary>
        /// Starts with one blank key so the step always shows at least one entry and FirstKey has
        /// something to read.
        /// </summary>
        public ActivationWizardComputersActivationModel()
        {
            ComputerKeys = new ActivationWizardComputerKeyModel[] { new ActivationWizardComputerKeyModel() };
        }

        /// <summary>
        /// Returns the first entry's Key, or null when ComputerKeys is null or empty; keys after
        /// the first are not checked here.
        /// </summary>
        [LocalizedRequired("FirstComputerKeyMandatory", ClientResourceQualifiedName)]
        public string? FirstKey
        {
            get
            {
                if (ComputerKeys == null)
                {
                    return null;
                }
                return ComputerKeys.Select(ck => ck.Key).FirstOrDefault();
            }
        }

        public ActivationWizardComputerKeyModel[] ComputerKeys { get; set; }
    }
}
