namespace Discovery.Dto.Activation;

/// <summary>
/// One computer in the activation email: its seat number, from 1, its key and its code.
/// </summary>
public class ActivationSendEmailCodeActivationDto
{
    public int NumeroPoste { get; set; }
    public string? ClePc { get; set; }
    public string? CodeActivation { get; set; }
}
