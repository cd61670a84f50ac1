namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The JeDeclare account of the customer. An empty model (Id 0) means it has none.
/// </summary>
public class JeDeclareAccountModel
{
    public int Id { get; set; }
    public string? JdcLogin { get; set; }
    public string? JdcPassword { get; set; }
    public string? PcfCode { get; set; }
    public string? Status { get; set; }
}
