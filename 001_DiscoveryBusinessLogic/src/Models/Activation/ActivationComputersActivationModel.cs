namespace Discovery.BusinessLogic.Models.Activation;

/// <summary>
/// Computers step of the desktop activation wizard: where to send the codes and which SQL Server
/// instance and database the software uses. UseMicrosoftSqlServer holds the chosen install mode
/// as text.
/// </summary>
public class ActivationComputersActivationModel
{
    public string? SendActivationCodeByMailTo { get; set; }
    public string? UseMicrosoftSqlServer { get; set; }
    public string? InstanceName { get; set; }
    public string? SqlServerUserId { get; set; }
    public string? SqlServerPassword { get; set; }
    public string? DatabaseName { get; set; }
}
