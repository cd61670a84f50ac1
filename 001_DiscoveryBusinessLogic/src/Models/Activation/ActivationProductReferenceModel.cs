namespace Discovery.BusinessLogic.Models.Activation;

/// <summary>
/// Product step of the desktop activation wizard: the name the software is registered to.
/// </summary>
public class ActivationProductReferenceModel
{
    public string? UserName { get; set; }
}
