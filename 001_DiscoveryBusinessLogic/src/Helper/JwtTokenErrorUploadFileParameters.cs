namespace Discovery.BusinessLogic.Helper
{
    /// <summary>
    /// Handler called when no valid access token could be read for the upload.
    /// </summary>
    public sealed class JwtTokenErrorUploadFileParameters : BaseErrorUploadFileParameters
    {
        public JwtTokenErrorUploadFileParameters(string uploadFileName, Func<IUploadFileParameters, Task> callback)
            : base(uploadFileName, callback)
        {
        }
    }
}
