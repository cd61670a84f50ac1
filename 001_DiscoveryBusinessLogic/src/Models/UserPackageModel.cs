namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A package of a user in the SaaS console. No caller reads its fields yet, so it carries none.
/// </summary>
public class UserPackageModel
{
}
