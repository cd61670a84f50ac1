namespace Discovery.Dto.Licences;

/// <summary>
/// One computer seat of a licence; IsActive tells whether a computer currently uses it.
/// </summary>
public class DiscoveryActiveLicenceDto
{
    public bool IsActive { get; set; }
}
