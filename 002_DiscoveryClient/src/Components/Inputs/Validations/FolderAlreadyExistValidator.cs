/*
 * Form validator that checks asynchronously whether a folder label already exists for the given
 * PcfCode and ArtShortName, using ISaasFolderService. At initialisation it compiles a getter for
 * the field named FolderFieldName. It then revalidates that field on every form-wide validation
 * request and whenever that field changes. The service is not called when ArtShortName is "None"
 * or when the value is empty or 100 characters or longer. When the folder exists or the service
 * call throws, ErrorMessage is pushed. When the errors changed, they are stored, the EditContext
 * is notified, and either the view model or ParentView is redrawn.
 */
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Client.Extensions;
using Discovery.Dto.Saas;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs.Validations;

public class FolderAlreadyExistValidator : FieldValidatorBase<string>
{
    [Parameter]
    public object Model { get; set; }
    [Parameter]
    public string FolderFieldName { get; set; }
    [Parameter]
    public string PcfCode { get; set; }
    [Parameter]
    public string ArtShortName { get; set; }

    [Parameter]
    public ComponentBase ParentView { get; set; }

    [Inject]
    private ISaasFolderService SaasFolderService { get; set; }
    protected override void OnInitialized()
    {
        if (Model == null)
        {
            // Model must be supplied before initialisation; a null value stops the component with
            // InvalidOperationException.
            throw new InvalidOperationException("Vous devez fournir une valeur au paramètre 'Model'.");
        }
        base.OnInitialized();
        // The identifier is built on the EditContext's model, not on the Model parameter, so
        // FolderFieldName must name a property of that model.
        FieldIdentifier refIdentifier = CurrentEditContext.Field(FolderFieldName);
        System.Func<object, string> getValueFunc = CompileFunc(ref refIdentifier);
        _getValueFuncs.Add(refIdentifier, getValueFunc);
    }

    /// <summary>
    /// Subscriptions here and removals in DisconnectEditContextEvents must list the same handlers,
    /// or a disposed validator would keep reacting to the form.
    /// </summary>
    protected override void ConnectEditContextEvents()
    {
        CurrentEditContext.OnValidationRequested += CurrentEditContext_OnValidationRequested;
        CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
    }


    protected override void DisconnectEditContextEvents()
    {
        CurrentEditContext.OnValidationRequested -= CurrentEditContext_OnValidationRequested;
        CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
    }

    /// <summary>
    /// As an async void handler, it returns to EditContext.Validate at the first await, so the
    /// folder error arrives later through NotifyValidationStateChanged and not in Validate's
    /// result.
    /// </summary>
    private async void CurrentEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        var fieldIdentifier = CurrentEditContext.Field(FolderFieldName);
        MessageStore.Clear(fieldIdentifier);
        var target = fieldIdentifier.Model;

        ClearErrors();
        OnValidationStart();
        bool hasChanges = await ValidateField(fieldIdentifier);
        if (hasChanges)
        {
            StoreErrors();
            CurrentEditContext.NotifyValidationStateChanged();

            // A view model is redrawn through IViewModel<object>.StateHasChanged; otherwise
            // ParentView, if set, is refreshed, and with neither nothing is redrawn.
            if (IsViewModel)
            {
                (target as IViewModel<object>)?.StateHasChanged();
            }
            else if (ParentView != null)
            {
                ParentView.Refresh();
            }
        }
        OnValidationEnd();
    }

    private async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
    {
        MessageStore.Clear(fieldIdentifier);

        var hasChanges = ClearErrors(fieldIdentifier);

        var value = GetFieldValue(ref fieldIdentifier);

        // Returning false here and below leaves hasChanges unused even if ClearErrors reported a
        // change.
        if (ArtShortName == "None")
        {
            return false;
        }

        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // Labels of 100 characters or more are not sent to the service; for example, 99 characters
        // are checked and 100 are skipped.
        if (value.Length >= 100)
        {
            return false;
        }

        try
        {
            var isRobotExist = await SaasFolderService.DoesFolderAlreadyExist(new DiscoveryFilteredSaasDossierDto
            {
                PcfCode = PcfCode,
                ArticleShortname = ArtShortName,
                FolderLabel = value
            });
            if (isRobotExist)
            {
                hasChanges |= PushError(fieldIdentifier, ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            // A failed service call is treated like an existing folder, so the field shows
            // ErrorMessage whenever the check cannot be completed.
            hasChanges |= PushError(fieldIdentifier, ErrorMessage);

        }

        return hasChanges;
    }


    private async void CurrentEditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        var target = e.FieldIdentifier.Model;
        // Only the field name is compared, so a same-named field on another model also triggers
        // this check.
        if (e.FieldIdentifier.FieldName != FolderFieldName)
        {
            return;
        }
        MessageStore.Clear(e.FieldIdentifier);

        ClearErrors();
        OnFieldValidationStart(e.FieldIdentifier);
        bool hasChanges = await ValidateField(e.FieldIdentifier);

        if (hasChanges)
        {
            StoreErrors();
            CurrentEditContext.NotifyValidationStateChanged();
            if (IsViewModel)
            {
                (target as IViewModel<object>)?.StateHasChanged();
            }
            else if (ParentView != null)
            {
                ParentView.Refresh();
            }
        }

        OnFieldValidationEnd(e.FieldIdentifier);
    }
}
