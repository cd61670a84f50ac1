/*
 * Three outcomes valued 0 to 2. Validate and Saved alias Ok, Cancel aliases Cancelled, and
 * SaveError aliases Error.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum TerminateContractStatus
{
    Ok, Cancelled, Error,
    Validate = Ok,
    Saved = Ok,
    Cancel = Cancelled,
    SaveError = Error
}
