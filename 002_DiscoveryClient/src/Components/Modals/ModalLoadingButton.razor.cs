/*
 * Defines a button inside a modal that shows a loading state while an async callback runs and then
 * decides whether the modal stays open. It can be created by Blazor from parameters or directly
 * through the constructor; in both cases Template renders a LoadingButton with the same settings.
 * On initialization it registers with LoadingButtonManager under its ButtonId, naming Execute and
 * its two events, and Dispose unregisters it. Execute raises LoadStart and LoadEnd around the
 * work, stores the callback result in Options, and sets the modal's visibility.
 */
using Discovery.Client.Components.Buttons;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Modals;

public class ModalLoadingButton : ComponentBase, IModalButton, IDisposable
{
    private bool _disposedValue;

    /// <summary>
    /// Defaults to a new GUID string, so each instance gets a distinct id unless one is supplied.
    /// </summary>
    [Parameter]
    public string ButtonId { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    #region Properties

    /// <summary>
    /// Toggled by Show and Hide; nothing in this class reads it.
    /// </summary>
    public bool Visible { get; private set; } = true;

    #endregion

    #region Constructor(s)

    /// <summary>
    /// Marks the constructor that dependency-injection activation uses, so the parameterized one
    /// runs only when called directly.
    /// </summary>
    [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
    public ModalLoadingButton()
        : base()
    {
        // Template points at this instance's BuildRenderTree, so rendering the fragment anywhere
        // shows this button with its current settings.
        Template = CreateRenderBuilder();
    }

    public ModalLoadingButton(string buttonId, string text, string loadingText, bool isWhite, bool closeModal, ModalButtonCallback callback, string cssClass = null)
    {
        this.ButtonId = buttonId;
        this.Text = text;
        this.LoadingText = loadingText;
        this.IsWhite = isWhite;
        this.CloseModal = closeModal;
        this.Callback = callback;
        this.CssClass = cssClass ?? string.Empty;

        Template = CreateRenderBuilder();
    }

    #endregion
    #region Evenements(s)

    public event Action LoadStart;
    public event Action LoadEnd;

    #endregion
    #region Parameters

    [CascadingParameter]
    public IModal Modal { get; set; }

    [Parameter]
    public RenderFragment Template { get; set; }

    [Parameter]
    public string Text { get; set; }

    [Parameter]
    public string LoadingText { get; set; }

    [Parameter]
    public bool IsWhite { get; set; }

    [Parameter]
    public bool CloseModal { get; set; }

    [Parameter]
    public ModalButtonCallback Callback { get; set; }

    [Parameter]
    public Func<IModalOptions, Task<bool>> CloseModalFunction { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    #endregion
    /// <summary>
    /// Options that receive the callback result and are finished after each close. When left unset,
    /// they come from the cascading modal.
    /// </summary>
    public IModalOptions Options { get; set; }

    public async Task Execute()
    {
        //Ancienne méthode d'execution
        if (CloseModalFunction != null)
        {
            LoadStart?.Invoke();
            // A true return closes the modal: the callback runs, its result is stored, and the
            // modal is hidden. A false return only ends the loading state, leaving the modal open
            // without calling the callback.
            bool defaultState = await CloseModalFunction(Options);  //=> true donc on ferme la modale

            bool visible = defaultState == false;
            if (visible == false)
            {
                Options.Result = await Callback(Options, Modal);
                LoadEnd?.Invoke();
                Modal.Visible = visible;
                Options.Finish();
            }
            else
            {
                LoadEnd?.Invoke();
            }
        }
        //Nouvelle méthode d'éxecution
        else
        {
            LoadStart?.Invoke();

            Options.Result = await Callback(Options, Modal);
            LoadEnd?.Invoke();

            // CloseModal true hides the modal after the callback; false keeps it visible.
            Modal.Visible = !CloseModal;
            Options.Finish();
        }
    }

    public void Show() => Visible = true;

    public void Hide() => Visible = false;

    #region Overrides

    protected override void OnInitialized()
    {
        //Si on rapelle la modale sans options, il faut en recrée des par défault
        if (Options == null)
        {
            Options = Modal.Options;
        }

        // Registers Execute, LoadStart and LoadEnd by name under ButtonId, so the manager can
        // start execution and follow the loading state.
        var bindModalLoadingButton = new LoadingButtonManager.ComponentBinding(this, null, ButtonId, nameof(Execute), nameof(LoadStart), nameof(LoadEnd));
        LoadingButtonManager.SetupComponent(bindModalLoadingButton);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        //Si on rapelle la modale sans options, il faut en recrée des par défault
        if (Options == null)
        {
            Options = Modal.Options;
        }
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<Buttons.LoadingButton>(0);
        builder.AddAttribute(1, "class", this.CssClass);
        builder.AddAttribute(2, "Id", this.ButtonId);
        builder.AddAttribute(3, "Text", this.Text);
        builder.AddAttribute(4, "LoadingText", this.LoadingText);
        builder.AddAttribute(5, "IsWhite", this.IsWhite);
        // Unmatched attributes are forwarded to the inner button after the named ones.
        builder.AddMultipleAttributes(6, AdditionalAttributes);

        builder.CloseComponent();
    }

    private RenderFragment CreateRenderBuilder() => BuildRenderTree;

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls do nothing after the first, so the component is
        // unregistered once.
        if (!_disposedValue)
        {
            if (disposing)
            {
                LoadingButtonManager.DisposeComponent(this);
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
