/*
 * FolderCreated is 0, so an unset field of this type reads as FolderCreated.
 */
namespace Discovery.BusinessLogic.Models;

public enum SaasTrialVersionsStatus
{
    FolderCreated,
    FolderNotCreated
}
