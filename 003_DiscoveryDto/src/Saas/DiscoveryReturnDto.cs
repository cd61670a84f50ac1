namespace Discovery.Dto.Saas;

/// <summary>
/// Envelope of some SaaS answers: Success tells whether the server handled the request and
/// Retour holds its result.
/// </summary>
public class DiscoveryReturnDto<T>
{
    public bool Success { get; set; }
    public T Retour { get; set; } = default!;
}
