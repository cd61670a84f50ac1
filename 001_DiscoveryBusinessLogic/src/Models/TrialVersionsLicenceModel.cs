namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The trial-version licence page's model. No caller reads its fields yet, so it carries none.
/// </summary>
public class TrialVersionsLicenceModel
{
}
