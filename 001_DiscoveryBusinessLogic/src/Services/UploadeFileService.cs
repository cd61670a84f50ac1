using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Sends browser files to the web API, one multipart POST per file to
/// api/v1/files/{groupKey}, the form field being named after the file's key. Each file's Downloader
/// follows its upload (PendingUpload, Uploading, then Uploaded or Abort).
/// </summary>
public class UploadeFileService : IUploadeFileService
{
    private readonly HttpClient _httpClient;
    private readonly ILoggerService _loggerService;

    public UploadeFileService(HttpClient httpClient, ILoggerService loggerService)
    {
        _httpClient = httpClient;
        _loggerService = loggerService;
    }

    /// <summary>
    /// Returns 200 when every file arrived, otherwise the status of the first failed upload (503
    /// when the server could not be reached); the files after it are not sent.
    /// </summary>
    public async Task<int> Upload(Dictionary<string, (IBrowserFile file, Downloader dlg)> files, string groupKey)
    {
        if (files is null || string.IsNullOrWhiteSpace(groupKey))
        {
            return (int)HttpStatusCode.BadRequest;
        }

        foreach (var (key, (file, downloader)) in files)
        {
            downloader?.ChangeState(DownloadState.PendingUpload);

            try
            {
                await using var stream = file.OpenReadStream(file.Size);
                using var fileContent = new StreamContent(stream);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);

                using var content = new MultipartFormDataContent { { fileContent, key, file.Name } };

                downloader?.ChangeState(DownloadState.Uploading);
                using var response = await _httpClient.PostAsync($"api/v1/files/{Uri.EscapeDataString(groupKey)}", content);

                if (!response.IsSuccessStatusCode)
                {
                    downloader?.ChangeState(DownloadState.Abort);
                    return (int)response.StatusCode;
                }

                if (downloader is not null)
                {
                    downloader.Uploaded = file.Size;
                    downloader.ChangeState(DownloadState.Uploaded);
                }
            }
            catch (Exception e)
            {
                downloader?.ChangeState(DownloadState.Abort);
                await _loggerService.LogAsync(Microsoft.Extensions.Logging.LogLevel.Error, e, "Upload of {0} failed", file.Name);
                return e is HttpRequestException ? (int)HttpStatusCode.ServiceUnavailable : (int)HttpStatusCode.InternalServerError;
            }
        }

        return (int)HttpStatusCode.OK;
    }
}
