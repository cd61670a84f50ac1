/*
 * Three online access types: Saas is 0, Horizon is 1 and Hubbix is 2.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum OnlineSoftwareAccessTypeEnum
{
    Saas, Horizon, Hubbix
}
