/*
 * Three contact kinds valued 0 to 2, each with a shorter alias of the same value.
 */
namespace Discovery.BusinessLogic.Models;

public enum ContactType
{
    RvdContact = 0,
    Rvd = RvdContact,
    ExpertContact,
    Expert = ExpertContact,
    PrivivanContact,
    Commercial = PrivivanContact
}
