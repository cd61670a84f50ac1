/*
 * Two actions: association is 0 and dissociation is 1.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum AssignmentsActions
{
    Association,
    Dissociation
}
