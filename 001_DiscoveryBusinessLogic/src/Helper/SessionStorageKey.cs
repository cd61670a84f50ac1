namespace Discovery.BusinessLogic.Helper;

/// <summary>
/// Names of entries of the browser's session storage.
/// </summary>
public static class SessionStorageKey
{
    public const string SelectedCompany = "SelectedCompany";
}
