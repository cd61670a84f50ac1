namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Counters and customer codes behind the quick-access cards of the customer list. The lists
/// start empty, so a model read from a failed call counts 0 everywhere.
/// </summary>
public class CustomerManagementQuickAccessCardModel
{
    public int CustomerToUpdate { get; set; }
    public int CustomerWithoutServices { get; set; }
    public int CustomerAlert { get; set; }
    public List<string> CustomerToUpdatePcfCodes { get; set; } = new();
    public List<string> CustomerWithoutServicesPcfCodes { get; set; } = new();
    public List<string> EndOfServicePcfCodes { get; set; } = new();
    public List<string> EndOfTaciteServicePcfCodes { get; set; } = new();
}
