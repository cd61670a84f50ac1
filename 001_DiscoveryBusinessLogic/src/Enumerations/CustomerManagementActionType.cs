/*
 * Four customer actions valued 0 to 3: export, unlink, block update and terminate.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum CustomerManagementActionType
{
    Export,
    Unlink,
    BlockUpdate,
    TerminateContract
}
