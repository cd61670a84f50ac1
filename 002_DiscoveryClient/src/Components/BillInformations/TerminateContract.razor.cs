/*
 * Shows a modal form that takes a phone number and asks the bill service to terminate the contract
 * of the bill stored in the cascading modal options. The modal then closes with a Validate, Error
 * or Cancel status. The render tree is built by hand: an EditForm wraps a phone validator, the
 * phone input with its validation message, and a button row whose order depends on the current
 * media queries. The class attribute wires the save button to SaveViewAsync and to the SaveStart
 * and SaveEnd events. That wiring is set up in OnInitialized and released in Dispose, together
 * with the media query subscription.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;

using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.UserInformations.PersonalInformations;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.BillInformations;

/// <summary>
/// Binds the LoadingButton carrying SaveLoadingButtonId to SaveViewAsync, and names the two events
/// that bracket the save call, so the button can show its loading text while the request runs.
/// </summary>
[LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(SaveStart), nameof(SaveEnd))]
public class TerminateContract : ComponentBase, IDisposable
{
    #region Constants

    /// <summary>
    /// Both LoadingButton instances in BuildFormContent use this id, so the save handler works with
    /// either the desktop or the other layout.
    /// </summary>
    public const string SaveLoadingButtonId = "8C1EA4EC-C08E-4A1F-B9B8-B9D4AD68AA29";

    #endregion

    #region Injects

    [Inject] private IModalService    ModalService    { get; set; }
    [Inject] private IBillService     BillService     { get; set; }
    [Inject] private IStringLocalizer<TerminateContract>     Loc    { get; set; }

    [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; }

    [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

    #endregion

    #region Parameters

    [CascadingParameter] public IModalOptions ModalOptions { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Wrapping the localized text in MarkupString means the "InfoText" resource is rendered as raw
    /// HTML instead of being escaped.
    /// </summary>
    private MarkupString   InfoText      => new MarkupString(Loc["InfoText"]);

    private MediaQueries MediaQueries { get; set; }
    #endregion

    #region Fields

    /// <summary>
    /// Pairs the model property name with the phone input instance and is handed to PhoneValidator
    /// as PairedFieldsName; the entry is added only in OnAfterRender, once the input reference
    /// exists.
    /// </summary>
    private Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields =
        new Dictionary<string, DiscoveryInputPhone>();

    private EditContext _editContext;
    private TerminateContractModel _terminateContractModel = new TerminateContractModel();

    private DiscoveryInputPhone _discoveryInputPhone;

    private bool _disposedValue;

    #endregion

    #region Events

    public event Action SaveStart;
    public event Action SaveEnd;

    #endregion

    #region Life cycle

    protected override void OnInitialized()
    {
        // Registers this component with the loading button manager so the attribute above takes
        // effect; DisposeComponent undoes it.
        LoadingButtonManager.SetupComponent(this);
        // The model is placed in the modal's properties so the code that opened the modal can
        // reach it; this is skipped when no modal options cascade down.
        if (ModalOptions != null)
        {
            ModalOptions.Properties["Model"] = _terminateContractModel;
        }
        base.OnInitialized();
        _editContext = new EditContext(_terminateContractModel);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        MediaQueries = MediaQueriesService.GetMediaQueries();
        // Layout changes, such as switching between mobile and desktop, arrive through this event
        // and trigger a re-render; the handler is removed in Dispose.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }
    
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }
    
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // The component reference is captured while the first render builds the input, so it is
        // available only from here on; Dictionary.Add would throw on a second add of the same key,
        // which is why this runs on the first render only.
        if (firstRender)
        {
            _phoneValidatorFields.Add(nameof(_terminateContractModel.PhoneNumber), _discoveryInputPhone);
        }
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals per source position so the renderer can diff frames;
        // the ChildContent lambda ignores its EditContext argument and returns BuildFormContent as
        // the fragment.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "terminate-contract modal-min-width");
        builder.OpenComponent<EditForm>(2);
        builder.AddAttribute(3, "EditContext", _editContext);
        builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PhoneValidator>(5);
        builder.AddAttribute(6, "PairedFieldsName", _phoneValidatorFields);
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\n        ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "header-fixed");
        builder.OpenElement(10, "div");
        builder.AddContent(11, InfoText);
        builder.CloseElement();
        builder.CloseElement();

        // Mobile layouts get an extra vertical spacer between the fixed header and the scrollable
        // content.
        if (MediaQueries.IsMobile)
        {
            builder.OpenComponent<Spacer5>(12);
            builder.AddAttribute(13, "Vertical", true);
            builder.CloseComponent();
        }

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "content-scrollable");

        builder.OpenComponent<DiscoveryInputPhone>(16);
        builder.AddAttribute(17, "Id", InputHelper.CreateId(nameof(_terminateContractModel.PhoneNumber), null));
        builder.AddAttribute(18, "Label", Loc["PhoneNumber"] + " *");
        builder.AddAttribute(19, "Value", _terminateContractModel.PhoneNumber);
        builder.AddAttribute(20, "ValueChanged",
                             EventCallback.Factory.Create<string>(this, (Action<string>)(value => _terminateContractModel.PhoneNumber = value)));
        builder.AddAttribute(21, "ValueExpression",
                             (Expression<Func<string>>)(() => _terminateContractModel.PhoneNumber));
        // Stores the rendered DiscoveryInputPhone instance, which OnAfterRender then registers
        // with the phone validator.
        builder.AddComponentReferenceCapture(22, value => _discoveryInputPhone = (DiscoveryInputPhone)value);
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\n            ");

        builder.OpenComponent<ValidationMessage<string>>(24);
        builder.AddAttribute(25, "For", (Expression<Func<string>>)(() => _terminateContractModel.PhoneNumber));
        builder.CloseComponent();
        builder.AddMarkupContent(26, "\n\n            ");

        builder.OpenComponent<Spacer4>(27);
        builder.AddAttribute(28, "Vertical", true);
        builder.CloseComponent();
        builder.AddMarkupContent(29, "\n\n            ");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "mandatory-fields");
        builder.AddContent(32, (string)Loc["RequiredField"]);
        builder.CloseElement();
        builder.CloseElement();

        // Desktop shows Cancel before Validate and returns early; other layouts fall through to
        // the block below, which shows Validate first. The two blocks use separate sequence
        // ranges, 33–43 and 44–54.
        if (MediaQueries.IsDesktop)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "btn-ctn");
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "btn-2 cta-2");
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
            builder.AddContent(38, (string)Loc["CancelButtonText"]);
            builder.CloseElement();
            builder.AddMarkupContent(39, "\n                ");
            builder.OpenComponent<LoadingButton>(40);
            builder.AddAttribute(41, "Text", (string)Loc["ValidButtonText"]);
            builder.AddAttribute(42, "LoadingText", (string)Loc["ValidButtonLoadingText"]);
            builder.AddAttribute(43, "Id", SaveLoadingButtonId);
            builder.CloseComponent();
            builder.CloseElement();

            return;
        }

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "btn-ctn");
        builder.OpenComponent<LoadingButton>(46);
        builder.AddAttribute(47, "Text", (string)Loc["ValidButtonText"]);
        builder.AddAttribute(48, "LoadingText", (string)Loc["ValidButtonLoadingText"]);
        builder.AddAttribute(49, "Id", SaveLoadingButtonId);
        builder.CloseComponent();
        builder.AddMarkupContent(50, "\n                ");
        builder.OpenElement(51, "button");
        builder.AddAttribute(52, "class", "btn-2 cta-2");
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
        builder.AddContent(54, (string)Loc["CancelButtonText"]);
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion

    #region Core

    private async Task SaveViewAsync()
    {
        // Validate runs every validator attached to the edit context, including PhoneValidator; on
        // failure the component only re-renders to show the messages, and neither event is raised.
        if (!_editContext.Validate())
        {
            StateHasChanged();

            return;
        }

        // Without a BillModel under "Bill", the method returns silently: the modal stays open and
        // no loading state starts.
        if (!ModalOptions.Properties.TryGetValue("Bill", out object property)
            || property is not BillModel bill)
        {
            return;
        }

        // SaveStart fires only after validation and the bill lookup succeed, so the loading state
        // covers just the service call.
        SaveStart?.Invoke();

        // Copies the bill's number, article codes and licence numbers onto the form model, so the
        // service receives them together with the entered phone number.
        _terminateContractModel.BillNumber   = bill.Number;
        _terminateContractModel.ArticleCodes = bill.ArticleCodes;
        _terminateContractModel.LicenceNumbers = bill.LicenceNumbers;

        // A true result maps to Validate and false to Error; SaveEnd is raised in both cases
        // before the modal closes.
        var isSuccess = await BillService.TerminateContractAsync(_terminateContractModel).ConfigureAwait(false);
        SaveEnd?.Invoke();
        var modalResult = new ModalResult<TerminateContractStatus>
                          {
                              TypedState = isSuccess
                                               ? TerminateContractStatus.Validate
                                               : TerminateContractStatus.Error
                          };
        await ModalService.CloseModal(modalResult).ConfigureAwait(false);
    }

    /// <summary>
    /// Cancel closes the modal straight away with the Cancel status, without validating or calling
    /// the bill service.
    /// </summary>
    private async Task OnCancelClick()
    {
        var modalResult = new ModalResult<TerminateContractStatus>() { TypedState = TerminateContractStatus.Cancel };

        await ModalService.CloseModal(modalResult);
    }

    #endregion

    #region Dispose

    protected virtual void Dispose(bool disposing)
    {
        // The _disposedValue flag makes repeated Dispose calls harmless; unsubscribing and
        // releasing the loading button registration happen only on the first call made with
        // disposing set to true.
        if (!_disposedValue)
        {
            if (disposing)
            {
                MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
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
