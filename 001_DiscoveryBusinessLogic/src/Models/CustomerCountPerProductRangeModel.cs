namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Number of customers of the partner in one product range.
/// </summary>
public class CustomerCountPerProductRangeModel
{
    public int CustomerCount { get; set; }
    public string? ProductRange { get; set; }
}
