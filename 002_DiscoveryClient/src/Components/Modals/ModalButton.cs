using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.Client.Components.Modals;

/// <summary>
/// A button that runs a callback, stores its result in the modal options and decides whether the
/// modal stays visible.
/// </summary>
public class ModalButton : ComponentBase, IModalButton
{
    public ModalButton(string text, bool closeModal, [AllowNull]ModalButtonCallback callback
        ,string? cssClass = null)
    {
        Text = text;
        CloseModal = closeModal;
        Callback = callback;
        CssClass = cssClass ?? string.Empty;
        // Template is always null inside the constructor, so every button built in code renders
        // through its own BuildRenderTree.
        if (Template is null)
        {
            Template = CreateRenderBuilder();
        }
    }
    /// <summary>
    /// With this constructor, CloseModal stays false and closing depends on what CloseModalFunction
    /// returns.
    /// </summary>
    public ModalButton(string text, Func<IModalOptions, Task<bool>> closeModalFunction, [AllowNull] ModalButtonCallback callback
        , string? cssClass = null)
    {
        Text = text;
        CloseModalFunction = closeModalFunction;
        Callback = callback;
        CssClass = cssClass ?? string.Empty;
        if (Template is null)
        {
            Template = CreateRenderBuilder();
        }
    }

    public bool Visible { get; private set; } = true;

    [CascadingParameter]
    public IModal Modal { get; set; }

    /// <summary>
    /// Button display HTML code.
    /// </summary>
    [Parameter]
    public RenderFragment Template { get; set; }

    /// <summary>
    /// Button display text.
    /// </summary>
    [Parameter]
    public string Text { get; set; }

    [Parameter]
    [AllowNull]
    /// <summary>
    /// Callback that returns the modal result.
    /// </summary>
    public ModalButtonCallback Callback { get; set; }
    [Parameter]
    public Func<IModalOptions, Task<bool>> CloseModalFunction { get; set; }

    /// <summary>
    /// Additional attributes captured from HTML.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    /// <summary>
    /// Modal options.
    /// </summary>
    public IModalOptions Options { get; set; }

    /// <summary>
    /// Flag that tells if the modal will hide when clicking a button.
    /// </summary>
    public bool CloseModal { get; }

    /// <summary>
    /// Additional CSS classes.
    /// </summary>
    public string CssClass { get; }

    /// <summary>
    /// Action performed when the button is clicked.
    /// </summary>
    /// <returns></returns>
    public async Task Execute()
    {
        // When CloseModalFunction is set, it wins over CloseModal.
        if(CloseModalFunction != null)
        {
            var result_close = await CloseModalFunction(Options);
            var visible = !result_close;
            // If the function returns false, nothing else happens: the callback is not run,
            // Options is not finished and the modal stays open.
            if (!visible)
            {
                Options.Result = await Callback(Options, Modal);
                Modal.Visible = visible;
                Options.Finish();
            }
        }
        else
        {
            // Visibility is set before the callback runs, so the callback sees the modal already
            // hidden or still shown.
            Modal.Visible = !CloseModal;
            // Callback must be set before clicking, because a null callback throws here.
            Options.Result = await Callback(Options, Modal);
            Options.Finish();
        }
    }

    public void Show()
    {
        Visible = true;
    }

    public void Hide()
    {
        Visible = false;
    }

    protected RenderFragment CreateRenderBuilder() => BuildRenderTree;

    protected override void OnInitialized()
    {
        // Options falls back to the cascaded modal's options only if none were assigned, and the
        // check is repeated after render.
        Options ??= Modal.Options;
    }
    protected override void OnAfterRender(bool firstRender)
    {
        Options ??= Modal.Options;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", CssClass);
        // A button built in code is never attached, so the modal that shows it handles the click (given
        // as receiver: the factory would take the delegate's target, this button).
        builder.AddAttribute(2, "onclick", new EventCallback<MouseEventArgs>(Modal as IHandleEvent ?? this, new Func<Task>(Execute)));
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddContent(4, Text);
        builder.CloseElement();
    }

    /// <summary>
    /// Wraps a fixed bool in a callback, so a button can report a constant result.
    /// </summary>
    public static ModalButtonCallback BoolResult(bool result)
    {
        return async (options, modal) => await Task.FromResult(new ModalBoolResult(result));
    }
}
