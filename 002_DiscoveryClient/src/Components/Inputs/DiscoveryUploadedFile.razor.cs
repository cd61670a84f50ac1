/*
 * Renders one file entry in an upload list: a progress bar and percentage while its Downloader
 * reports Uploading, the file name with its size in KB, and a status button. The component
 * subscribes to the Downloader's progress and state events and to media-query changes, and
 * re-renders on each. The Downloader parameter must therefore be set before initialization. The
 * remove button appears only when the file is neither uploading, uploaded nor aborted, and
 * clicking it hands Filename back to the parent through OnRemoveFile.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.Icon;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Discovery.Client.Components.Spacers;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Inputs;

public class DiscoveryUploadedFile : ComponentBase, IDisposable
{
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

    [Parameter] public EventCallback<string> OnRemoveFile { get; set; }
    [Parameter] public long TotalBytes { get; set; }
    [Parameter] public string Filename { get; set; }
    [Parameter] public Downloader Downloader { get; set; }
    /// <summary>
    /// Read live from the Downloader on every render, so the displayed progress follows the
    /// Downloader rather than a stored copy.
    /// </summary>
    public long BytesUploaded => Downloader.Uploaded;
    /// <summary>
    /// Integer division truncates, so 1536 bytes shows as 1 KB and anything under 1024 bytes shows
    /// as 0.
    /// </summary>
    private long BytesUploadedKb => BytesUploaded / 1024;
    private string BytesUploadedKbAsString => $"{BytesUploadedKb} /";
    private long TotalBytesKb => TotalBytes / 1024;

    private bool IsUploading => Downloader.State == DownloadState.Uploading;
    public bool IsUploaded => Downloader.State == DownloadState.Uploaded;
    /// <summary>
    /// Guarded against a zero total; otherwise multiplies before dividing, e.g. 512 of 2048 bytes
    /// gives 51200 / 2048 = 25, truncated toward zero.
    /// </summary>
    private int ProgressPercent => TotalBytes == 0 ? 0 : (int)(BytesUploaded * 100 / TotalBytes);
    public bool HasError => Downloader.State == DownloadState.Abort;

    private MediaQueries MediaQueries { get; set; }
    /// <summary>
    /// Adds extra classes to the remove button only on mobile; MediaQueries is first assigned in
    /// OnInitialized, so this is only valid after initialization.
    /// </summary>
    private string MobileRemoveButtonClass => !MediaQueries.IsMobile ? string.Empty : "cta-3 l";

    private void RemoveFile(MouseEventArgs mouseEventArgs)
    {
        // Without a parent handler the click does nothing; Filename lets the parent tell which
        // entry asked to be removed.
        if (OnRemoveFile.HasDelegate)
            OnRemoveFile.InvokeAsync(Filename);
    }

    /// <summary>
    /// The byte count is ignored, because the render reads Downloader.Uploaded directly; this only
    /// schedules a re-render so the bar and percentage move.
    /// </summary>
    private async Task UploadChange(long uploadedBytes)
    {
        StateHasChanged();
        await Task.CompletedTask;
    }

    protected override void OnInitialized()
    {
        // Subscriptions are made once, against the Downloader present at initialization.
        Downloader.UploadChange += UploadChange;
        Downloader.StateChange += Downloader_StateChange;

        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    private async Task Downloader_StateChange(DownloadState arg)
    {
        StateHasChanged();
        await Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each branch keeps fixed sequence numbers so the renderer can match elements across
        // renders as the upload state switches.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input-file-loaded");

        if (IsUploading)
        {
            builder.OpenElement(2, "progress");
            builder.AddAttribute(3, "class", "w3 yellow");
            builder.AddAttribute(4, "max", "100");
            builder.AddAttribute(5, "value", ProgressPercent);
            builder.CloseElement();

            builder.OpenComponent<Spacer2>(6);
            builder.AddAttribute(7, "Vertical", true);
            builder.CloseComponent();
        }

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "file-ctn");
        builder.AddMarkupContent(10, "<div class=\"photo-icon-mask\"><div class=\"material-icons photo-icon\">photo_size_select_actual</div></div>");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "file-info");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "file-name");
        builder.AddContent(15, Filename);
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "file-size");
        // While uploading this reads as "uploaded /total KB", e.g. 512 of 2048 bytes renders "0 /2
        // KB"; otherwise only the total shows.
        if (IsUploading)
            builder.AddContent(18, BytesUploadedKbAsString);
        builder.AddContent(19, TotalBytesKb);
        builder.AddContent(20, " KB");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "right-part");

        if (IsUploading)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "display-percent");
            builder.AddContent(25, ProgressPercent);
            builder.AddContent(26, "%");
            builder.CloseElement();
        }

        // An aborted state takes precedence over Uploaded, and while uploading no button is shown
        // at all, only the percentage.
        if (HasError)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "material-icons btn-round btn-red");
            builder.AddContent(29, IconsManager.GetSvg(Icons.Error));
            builder.CloseElement();
        }
        else if (IsUploaded)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "material-icons btn-round btn-green");
            builder.AddContent(32, IconsManager.GetSvg(Icons.Check));
            builder.CloseElement();
        }
        else if (!IsUploading)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveFile));
            builder.AddAttribute(35, "class", "material-icons btn-round btn-blue " + MobileRemoveButtonClass);
            builder.AddContent(36, IconsManager.GetSvg(Icons.Close));
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
