namespace Discovery.Dto.Elearning;

/// <summary>
/// Assigns an e-learning course (TierServiceId) to a contact of the account. EmailAppCall is the
/// e-mail of the user who makes the assignment.
/// </summary>
public class ElearningAssignementDto
{
    public string? PcfCode { get; set; }
    public int TierServiceId { get; set; }
    public string? ArtFormParcoursId { get; set; }
    public int ContactId { get; set; }
    public string? EmailAppCall { get; set; }
}
