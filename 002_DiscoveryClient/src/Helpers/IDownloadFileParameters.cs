namespace Discovery.Client.Helpers;

/// <summary>
/// Parameters of one event of a download, found by the url of the downloaded file.
/// </summary>
public interface IDownloadFileParameters
{
    string DownloadFileUrl { get; }

    Task InvokeAsync(params object[] args);
}

public delegate Task DownloadProgressDelegate(ulong currentBytes, ulong totalBytes);

public delegate Task DownloadErrorDelegate();
