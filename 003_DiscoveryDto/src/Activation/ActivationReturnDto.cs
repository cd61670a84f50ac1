namespace Discovery.Dto.Activation;

/// <summary>
/// Answer of an activation: Retour on success, Errors otherwise.
/// </summary>
public class ActivationReturnDto
{
    public List<ActivationReturnDtoError>? Errors { get; set; }
    public ActivationReturnDtoRetour? Retour { get; set; }
}
