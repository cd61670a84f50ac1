namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A quick-access card of the customer list: its name (the list of codes it filters on) and
/// whether it is the selected one.
/// </summary>
public class QuickAccessCardModel
{
    public string? Name { get; set; }
    public bool IsSelected { get; set; }
}
