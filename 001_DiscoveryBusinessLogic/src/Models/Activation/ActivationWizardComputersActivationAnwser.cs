namespace Discovery.BusinessLogic.Models.Activation;

/// <summary>
/// How the customer chose to activate their computers in the wizard.
/// </summary>
public enum ActivationWizardComputersActivationAnwser
{
    DontHaveLicence,
    Mail,
    ComputersCodes,
    Online
}
