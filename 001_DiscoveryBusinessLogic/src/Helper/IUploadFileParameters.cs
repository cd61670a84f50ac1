/*
 * Exposes an upload file name and an async invoke method that takes any number of arguments.
 */
namespace Discovery.BusinessLogic.Helper;

public interface IUploadFileParameters
{
    string UploadFileName { get; }

    Task InvokeAsync(params object[] args);
}
