namespace Discovery.BusinessLogic.Helper
{
    /// <summary>
    /// Handler called when the upload failed on the network (the script's error event).
    /// </summary>
    public sealed class ErrorUploadFileParameters : BaseErrorUploadFileParameters
    {
        public ErrorUploadFileParameters(string uploadFileName, Func<IUploadFileParameters, Task> callback)
            : base(uploadFileName, callback)
        {
        }
    }
}
