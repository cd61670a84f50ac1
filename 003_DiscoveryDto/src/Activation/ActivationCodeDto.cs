namespace Discovery.Dto.Activation;

/// <summary>
/// The activation code of a licence.
/// </summary>
public class ActivationCodeDto
{
    public string? ActivationCode { get; set; }
}
