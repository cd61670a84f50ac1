/*
 * Address kinds valued 0, 1, 2, 4 and 8, with each alias sharing its target's value.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum AddressTypes
{
    Error,
    Bill,
    Billing = Bill,
    Delivery = 2,
    Company = 4,
    HeadQuarter = Company,
    PrincipalAddress = Company,
    PrivateAddress = 8
}
