/*
 * Three product codes: ACC is 0, INV is 1 and PAY is 2.
 */
namespace Discovery.BusinessLogic.Models;

public enum ProductShortName
{
    ACC,
    INV,
    PAY,
}
