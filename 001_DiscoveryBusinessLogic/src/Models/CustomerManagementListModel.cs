namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A customer row as the list layouts render it; it carries the same data as a customer of the
/// customer list.
/// </summary>
public class CustomerManagementListModel : CustomerManagementModel
{
}
