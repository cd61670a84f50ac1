namespace Discovery.Dto.Activation;

/// <summary>
/// Asks the licence server to activate the software of the licence proved by its web key on the
/// given computers, for a company and its contact details.
/// </summary>
public class ActivationSoftwareDto
{
    public List<ActivationSoftwareComputerDto> Computers { get; set; } = new();
    public string? CompanyNumber { get; set; }
    public string? CleWeb { get; set; }
    public string? CompanyName { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
}

/// <summary>
/// A computer key and the lock code the licence holds for it.
/// </summary>
public class ActivationSoftwareComputerDto
{
    public string? ComputerKey { get; set; }
    public string? LockCode { get; set; }
}
