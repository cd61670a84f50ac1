namespace Discovery.Dto.Address;

/// <summary>
/// Result of an address search: the matching places.
/// </summary>
public class FeatureCollection
{
    public List<Feature> Features { get; set; } = new();
}
