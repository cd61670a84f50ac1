/*
 * Root model of the activation wizard, combining the product reference, contact, computer key and
 * software activation steps under one email address. The constructor creates all four step models,
 * so none is null on a new instance.
 */
using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.Activation
{
    public class ActivationWizardModel
    {
        private const string ClientResourceQualifiedName = "Components.Activation.ActivationWizardModal";
        public ActivationWizardModel()
        {
            ProductReference = new ActivationWizardProductReferenceModel();
            Contact = new ActivationWizardContactModel();
            ComputersActivation = new ActivationWizardComputersActivationModel();
            SoftwareActivation = new ActivationWizardSoftwareActivationModel();
        }

        /// <summary>
        /// Must be present and pass the email format check; failing either shows the wizard's
        /// localized message.
        /// </summary>
        [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
        [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
        public string? Email { get; set; }
        public ActivationWizardProductReferenceModel ProductReference { get; set; }
        public ActivationWizardContactModel Contact { get; set; }
        public ActivationWizardComputersActivationModel ComputersActivation { get; set; }
        public ActivationWizardSoftwareActivationModel SoftwareActivation { get; set; }

    }
}
