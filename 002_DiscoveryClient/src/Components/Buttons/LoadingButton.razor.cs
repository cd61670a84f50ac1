/*
 * Renders a button whose label switches to LoadingText and which shows a Loader while a loading
 * flag is set. Callers toggle that flag through OnStartLoading and OnEndLoading, and each call
 * requests a re-render. Clicks are forwarded to subscribers of Clicked. The button registers
 * itself with LoadingButtonManager when it is initialized and removes itself when disposed.
 * Unmatched attributes supply an optional "class" and "disabled".
 */
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Discovery.Client.Components.Buttons;

public class LoadingButton : ComponentBase, IDisposable
{
    public event Func<LoadingButton, Task>? Clicked;
    private bool _isLoading = false;
    private bool _disposedValue;
    private string CurrentText
        => _isLoading ? LoadingText : Text;
    [Parameter]
    public string Id { get; set; }
    [Parameter]
    public bool IsWhite { get; set; } = false;
    [Parameter]
    public string? Text { get; set; } = null;
    private string CtaClass => IsWhite
        ? "cta-2"
        : "cta";
    [Parameter]
    public string? LoadingText { get; set; } = null;
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalParameters { get; set; } = null;
    private string CssClass
    {
        get
        {
            // Only a string "class" value is used; otherwise the result is empty, leaving a
            // trailing space in the class list.
            return AdditionalParameters != null && AdditionalParameters.TryGetValue("class", out var value) && value is string stringValue
                ? stringValue
                : string.Empty;
        }
    }
    private bool Disabled
    {
        get
        {
            // Only a bool counts, so a string "true" gives false.
            return AdditionalParameters != null && AdditionalParameters.TryGetValue("disabled", out var value) && value is bool booleanValue
                ? booleanValue
                : false;
        }
    }

    public async Task OnClicked()
    {
        if (Clicked == null)
        {
            return;
        }

        // With several subscribers, Invoke returns only the last handler's task, so only that one
        // is awaited.
        await Clicked.Invoke(this);
    }
    public void OnStartLoading()
    {
        _isLoading = true;
        // The flag changes outside this component's own event handling, so a render is requested
        // explicitly.
        StateHasChanged();
    }
    public void OnEndLoading()
    {
        _isLoading = false;
        StateHasChanged();
    }
    protected override void OnInitialized()
        => LoadingButtonManager.RegisterButton(this);
    protected virtual void Dispose(bool disposing)
    {
        // The guard makes repeated Dispose calls remove the button only once.
        if (!_disposedValue)
        {
            if (disposing)
            {
                LoadingButtonManager.RemoveButton(this);
            }
            _disposedValue = true;
        }
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", $"btn-2 {CtaClass} {CssClass}");
        // Loading disables the button whatever the "disabled" attribute says, which blocks repeat
        // clicks.
        builder.AddAttribute(2, "disabled", _isLoading || Disabled);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
        builder.AddContent(4, CurrentText);
        if (_isLoading)
        {
            builder.OpenComponent<Loader>(5);
            // The loader's colour is the inverse of the button's: white on the default button, not
            // white on a white one.
            builder.AddAttribute(6, "White", !IsWhite);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
