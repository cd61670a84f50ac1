/*
 * Four activation steps valued 0 to 3 in the order declared.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum ActivationStep
{
    ProductReferences,
    CustomerInformations,
    ComputersActivation,
    SoftwareActivation,

}
