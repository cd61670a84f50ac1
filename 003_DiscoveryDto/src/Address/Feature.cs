namespace Discovery.Dto.Address;

/// <summary>
/// One place found by an address search.
/// </summary>
public class Feature
{
    public FeatureProperties Properties { get; set; } = new();
}
