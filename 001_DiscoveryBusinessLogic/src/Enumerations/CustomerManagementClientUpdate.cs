/*
 * Two client update kinds: company name is 0 and contact is 1.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum CustomerManagementClientUpdate
{
    CompanyNameUpdate,
    ContactUpdate
}
