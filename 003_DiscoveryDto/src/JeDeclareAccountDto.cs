namespace Discovery.Dto;

/// <summary>
/// The JeDeclare account of a customer: its login on the JeDeclare site and its state there.
/// </summary>
public class JeDeclareAccountDto
{
    public int Id { get; set; }
    public string? JdcLogin { get; set; }
    public string? JdcPassword { get; set; }
    public string? PcfCode { get; set; }
    public string? Status { get; set; }
}
