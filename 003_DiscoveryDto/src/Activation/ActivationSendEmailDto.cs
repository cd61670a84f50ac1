namespace Discovery.Dto.Activation;

/// <summary>
/// Sends the activation codes of a licence to the support team by email.
/// </summary>
public class ActivationSendEmailDto
{
    /// <summary>
    /// Full name of the signed-in user who asks.
    /// </summary>
    public string? Contact { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }

    /// <summary>
    /// Address given in the wizard for the customer who is not a portal user.
    /// </summary>
    public string? EmailActivationHorsZcdeAide { get; set; }
    public string? NumeroLicense { get; set; }
    public string? CleWeb { get; set; }
    public ActivationSendEmailCodeActivationDto[] CodesActivation { get; set; } = Array.Empty<ActivationSendEmailCodeActivationDto>();
    public string? CodeArticle { get; set; }
    public string? NomArticle { get; set; }
    public string? CodeClient { get; set; }
    public string? RaisonSociale { get; set; }
    public int NombrePostes { get; set; }
}
