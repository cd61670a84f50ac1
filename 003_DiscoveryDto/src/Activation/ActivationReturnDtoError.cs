namespace Discovery.Dto.Activation;

/// <summary>
/// One reason why an activation was refused, as text for the user.
/// </summary>
public class ActivationReturnDtoError
{
    public string? Error { get; set; }
}
