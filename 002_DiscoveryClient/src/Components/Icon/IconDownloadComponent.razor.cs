/*
 * Shows an icon that, once clicked, runs the caller's OnClick and, if a download URL is set,
 * switches to a progress display tied to FileDownloadHelper for that URL. The helper's progress
 * callback turns bytes into a whole percentage and redraws only when that percentage changes. The
 * display returns to the icon at 100%, on a download error, or when StopDownload is not refused by
 * OnDownloadCancellationRequested. While in progress mode, _isBlocked makes clicks do nothing, as
 * the "disabled" attribute does.
 */
using Privivan.Blazor.Components.Icon;
using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Discovery.BusinessLogic.Extensions;
using Discovery.Client.Helpers;

namespace Discovery.Client.Components.Icon;

public partial class IconDownloadComponent
{
    private bool _isBlocked;
    [Parameter] public Icons Icon { get; set; }
    [Parameter] public IconStyle IconStyle { get; set; }
    [Parameter] public IconSize Size { get; set; } = IconSize.Default;

    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }
    [Parameter] public EventCallback OnClick { get; set; }

    [Parameter] public string FileDownloadUrl { get; set; }

    [Parameter] public Func<string, Task<bool>> OnDownloadCancellationRequested { get; set; }

    private string CssClass => AdditionalAttributes.GetAttribute("class", string.Empty);
    private string SizeClass => $"icon-{Size.ToString().ToLower()}";

    private string CursorStyle => _isBlocked || Disabled
        ? "cursor: default;"
        : string.Empty;

    private string DownloadProgressString => $"{DownloadStep}%";

    private bool FileDownloader => !string.IsNullOrWhiteSpace(FileDownloadUrl);
    private int DownloadStep { get; set; }
    private bool Disabled => AdditionalAttributes.GetAttribute("disabled", false);

    /// <summary>
    /// Null when no attributes were captured; otherwise every captured attribute except "class",
    /// which CssClass handles separately.
    /// </summary>
    private IReadOnlyDictionary<string, object> InternalAdditionalAttributes => AdditionalAttributes?.Where(w => w.Key != "class").ToDictionary(k => k.Key, v => v.Value);

    private async Task InternalOnClick()
    {
        if (_isBlocked || Disabled)
        {
            return;
        }

        if (OnClick.HasDelegate)
        {
            await OnClick.InvokeAsync();

            // Download mode starts only after OnClick has finished and only when an OnClick
            // handler exists, so a URL with no handler never shows progress.
            if (FileDownloader)
            {
                SwitchToDownloadCircle();
            }
        }
    }

    private void SwitchToDownloadCircle()
    {
        FileDownloadHelper.BindProgress(FileDownloadUrl, FileDownloadProgressCallback, FileDownloadErrorCallback);
        // Until SwitchToIcon clears this flag, InternalOnClick returns early and CursorStyle gives
        // the default cursor.
        _isBlocked = true;
    }

    private void SwitchToIcon()
    {
        // Passes the same URL and callback methods as BindProgress so the helper can find the pair
        // to remove.
        FileDownloadHelper.UnbindProgress(FileDownloadUrl, FileDownloadProgressCallback, FileDownloadErrorCallback);
        _isBlocked = false;
    }

    private Task FileDownloadProgressCallback(ulong currentBytes, ulong totalBytes)
    {
        // Whole-number percentage truncated toward zero, e.g. 512 of 2048 bytes gives 0.25 * 100 =
        // 25, and 2047 of 2048 gives 99.
        var currentStepBytes = (int)((double)currentBytes / totalBytes * 100);


        // An unchanged percentage skips StateHasChanged, so small byte updates do not force a
        // redraw.
        if (currentStepBytes == DownloadStep)
        {
            return Task.CompletedTask;
        }

        DownloadStep = currentStepBytes;

        // Reaching 100 unbinds the callbacks and resets the step, so the icon shows again and the
        // next download starts from 0%.
        if (DownloadStep == 100)
        {
            SwitchToIcon();
            DownloadStep = 0;
        }

        StateHasChanged();
        return Task.CompletedTask;
    }

    private Task FileDownloadErrorCallback()
    {
        DownloadStep = 0;
        SwitchToIcon();
        StateHasChanged();
        return Task.CompletedTask;
    }

    private async Task StopDownload(MouseEventArgs args)
    {
        // With no handler the stop always goes ahead; otherwise the handler's result, combined
        // with (a, b) => a && b, must be true, and a false result leaves the progress display
        // bound.
        if (OnDownloadCancellationRequested != null
            && !await OnDownloadCancellationRequested!.InvokeAsync(FileDownloadUrl, (a, b) => a && b))
        {
            return;
        }

        DownloadStep = 0;
        SwitchToIcon();
        StateHasChanged();
    }
}
