/*
 * Request sources valued 0 to 20 in the order declared, with None at 0. The values are implicit,
 * so inserting a member mid-list changes the number of every member after it, which matters
 * wherever these are compared as integers.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum ZendeskFrom
{
    None,
    AppointmentTicketCommercialPrivivan,
    AppointmentTicketExpert,
    AppointmentTicketRvd,
    UpdateCompanyName,
    ChangePaymentMode,
    AssociateExpert,
    AssociateRvd,
    AssociateClient,
    CustomerManagementUpdateContact,
    CustomerManagementDetachCustomers,
    CustomerManagementSorftwareTicket,
    CustomerManagementTerminateContract,
    CustomerManagementTerminateContractAdv,
    TerminateContract,
    TerminateContractAdv,
    ManageSorftwareBuyUpdate,
    ManageSorftwareTicket,
    ManageSorftwareUsersOrCompanies,
    ManageSorftwareMoveActivation,
    ManageSorftwareUpdateSetNumber
}
