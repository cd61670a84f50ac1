namespace Discovery.Dto.Address;

/// <summary>
/// What is known of a found place. Street is empty for a place that is not a street address, in
/// which case Name holds its label.
/// </summary>
public class FeatureProperties
{
    public string? Name { get; set; }
    public string? Housenumber { get; set; }
    public string? Street { get; set; }
    public string? Postcode { get; set; }
    public string? City { get; set; }
}
