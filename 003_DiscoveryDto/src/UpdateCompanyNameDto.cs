namespace Discovery.Dto;

/// <summary>
/// Company name change request: the user who asks for it.
/// </summary>
public class UpdateCompanyNameDto
{
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
}
