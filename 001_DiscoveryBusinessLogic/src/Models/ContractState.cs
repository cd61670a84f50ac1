/*
 * Four contract states: None 0, Active 1, Expired 2 and Terminated 3.
 */
namespace Discovery.BusinessLogic.Models
{
    public enum ContractState
    {
        None,
        Active,
        Expired,
        Terminated
    }
}
