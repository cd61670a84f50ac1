namespace Discovery.Dto.Elearning;

/// <summary>
/// An extra field of an e-learning enrolment; none is sent for now.
/// </summary>
public class AdditionalFieldsDto
{
}
