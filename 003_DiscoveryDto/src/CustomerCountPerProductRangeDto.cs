namespace Discovery.Dto;

/// <summary>
/// Number of customers of the partner in one product range.
/// </summary>
public class CustomerCountPerProductRangeDto
{
    public int CustomerCount { get; set; }
    public string? ProductRange { get; set; }
}
