/*
 * Six transfer states in the order declared, from NotSet at 0 to Uploaded at 5.
 */
namespace Discovery.BusinessLogic.Services;

public enum DownloadState
{
    NotSet,
    Abort,
    PendingUpload,
    Uploading,
    PendingResponse,
    Uploaded
}
