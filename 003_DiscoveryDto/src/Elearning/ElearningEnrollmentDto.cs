namespace Discovery.Dto.Elearning;

/// <summary>
/// Enrols the signed-in user in a learning plan of the e-learning platform. ReferenceId is the
/// contact id; CountryCodeTier is the country of the company address.
/// </summary>
public class ElearningEnrollmentDto
{
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string? UserName { get; set; }
    public string? ReferenceId { get; set; }
    public string? LanguageCode { get; set; }
    public string? CountryCode { get; set; }
    public string? CountryCodeTier { get; set; }
    public int LearningPlanId { get; set; }
    public int BranchId { get; set; }
    public List<AdditionalFieldsDto> AdditionalFields { get; set; } = new();
}
