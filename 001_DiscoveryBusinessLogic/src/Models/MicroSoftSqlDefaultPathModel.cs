namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A SQL Server instance found on the computer, with the database and licence installed in it.
/// </summary>
public class MicroSoftSqlDefaultPathModel
{
    public string? Name { get; set; }
    public string? DatabaseName { get; set; }
    public string? LicenceName { get; set; }

    /// <summary>
    /// True when the instance uses SQL Server authentication rather than Windows authentication.
    /// </summary>
    public bool SqlAuthentification { get; set; }
}
