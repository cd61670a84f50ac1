/*
 * A single licence status, UNLIMITED, whose value is 0.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum LicenceStatus
{
    UNLIMITED
}
