/*
 * Embeds a YouTube player through JavaScript interop. It renders a host div carrying the caller's
 * attributes, then after the first render calls the setupYoutubePlayer script with a .NET object
 * reference and the player settings. The script calls back OnPlayerEvent with state changes and
 * SetDuration with the video length, which are exposed as State and Duration. Each state change is
 * also forwarded to the PlayerEvent callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.Youtube;

public class YoutubePlayer : ComponentBase
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public string VideoId { get; set; }

    [Parameter]
    public int Width { get; set; }

    [Parameter]
    public int Height { get; set; }

    [Parameter]
    public bool AutoPlay { get; set; }

    [Parameter]
    public EventCallback<YoutubePlayer> PlayerEvent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    public int Duration { get; private set; }

    public YoutubePlayerState State { get; private set; }

    /// <summary>
    /// The id arrives through the unmatched attributes; SetParametersAsync rejects a missing or
    /// blank id before it is read.
    /// </summary>
    private string Id => AdditionalAttributes["id"] as string;

    private DotNetObjectReference<YoutubePlayer> _elementReference;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Validation runs before the base call, so an empty VideoId or id throws before any
        // parameter is assigned or any render happens.
        if (!parameters.TryGetValue(nameof(VideoId), out string videoId) || string.IsNullOrWhiteSpace(videoId))
        {
            throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre '{nameof(VideoId)}'");
        }

        if (!parameters.TryGetValue("id", out string id) || string.IsNullOrWhiteSpace(id))
        {
            throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre 'id'");
        }

        return base.SetParametersAsync(parameters);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        _elementReference = DotNetObjectReference.Create(this);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // The host div with the given id exists in the DOM only after the first render, so setup
        // waits until then and runs once.
        if (firstRender)
        {
            SetupPlayer();
        }
    }

    private void SetupPlayer()
    {
        // The synchronous call below relies on the in-process runtime of Blazor WebAssembly.
        YoutubePlayerInfo playerInfo = new()
        {
            VideoId = VideoId,
            ElementId = Id,
            Width = Width,
            Height = Height,
            AutoPlay = AutoPlay
        };

        (JSRuntime as IJSInProcessRuntime).InvokeVoid("setupYoutubePlayer", _elementReference, playerInfo);
    }

    [JSInvokable]
    public void OnPlayerEvent(int state)
    {
        State = (YoutubePlayerState)state;

        if (PlayerEvent.HasDelegate)
        {
            // The callback is started without being awaited.
            PlayerEvent.InvokeAsync(this);
        }
    }

    [JSInvokable]
    public void SetDuration(int duration)
    {
        Duration = duration;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "video-ctn");
        builder.OpenElement(2, "div");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class YoutubePlayerInfo
{
    public string ElementId { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public string VideoId { get; set; }

    public bool AutoPlay { get; set; }
}
