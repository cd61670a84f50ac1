/*
 * Ten software management choices valued 0 to 9 in the order declared, so inserting one shifts
 * every later value.
 */
namespace Discovery.BusinessLogic.Enumerations
{
    public enum ManageSoftwareChoiceEnum
    {
        AddUsersComputerCompagny,
        Update,
        RenewService,
        ChangeOffer,
        RecoverData,
        AddUsers,
        AddComputers,
        AddCompagny,
        PcChange,
        RequestUpdate
    }
}
