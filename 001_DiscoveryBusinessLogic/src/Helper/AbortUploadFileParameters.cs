namespace Discovery.BusinessLogic.Helper
{
    /// <summary>
    /// Handler called when the upload was aborted (the script's abort event).
    /// </summary>
    public sealed class AbortUploadFileParameters : BaseErrorUploadFileParameters
    {
        public AbortUploadFileParameters(string uploadFileName, Func<IUploadFileParameters, Task> callback)
            : base(uploadFileName, callback)
        {
        }
    }
}
