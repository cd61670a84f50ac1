/*
 * Ten termination reasons valued 0 to 9, so inserting one mid-list shifts every later value.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum TerminateContractReason
{
    StopActivity,
    NewEditor,
    ToAccounting,
    NoNeedForTechnicalSupport,
    NoMoney,
    SwitchToAnotherPrivivanSolution,
    ToRetailer,
    UnsatisfiedOfService,
    UnsatisfiedOfProduct,
    OtherProductRecommendedByMyAccountant
}
