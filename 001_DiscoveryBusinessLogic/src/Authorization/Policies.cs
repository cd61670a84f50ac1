namespace Discovery.BusinessLogic.Authorization;

/// <summary>
/// Names of the policies registered in the client's Program, for code that checks one by name.
/// </summary>
public static class Policies
{
    /// <summary>
    /// A collaborator of the software administration console: the console's access policy.
    /// </summary>
    public const string IsCollaborator = "CheckTiersCanAccessSaasConsole";
}
