/*
 * Checks that a licence chosen in a folder form can still be used, by asking the SaaS folder
 * service whether the folder limit for PcfCode and that licence has been reached. The licence text
 * is read through a getter registered in OnInitialized, and each outcome is mirrored into the view
 * model's IsLicenceNotAvailable flag. Every ValidateField path ends by calling the
 * RefreshComponent callback. When something changed, the handlers store the errors, notify the
 * edit context and invoke the model's StateHasChanged. A second compiled getter reads the licence
 * directly from the view model's model.
 */
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.ViewModels.ViewModel;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;

namespace Discovery.Client.Components.Inputs;

public class FolderAvailableLicenceValidator : FieldValidatorBase<string>
{
    [Parameter]
    public Action RefreshComponent { get; set; }

    [Parameter]
    public IViewModel<object> ViewModel { get; set; }

    [Parameter, NotNull]
    public string LicenceFieldName { get; set; }

    [Parameter]
    public string PcfCode { get; set; }

    [Parameter]
    public string SelectLicenceError { get; set; }

    [Inject]
    private ISaasFolderService _saasFolderService { get; set; }

    private Func<IViewModel<object>, string> _getInitialLicenceFunc;

    protected override void OnInitialized()
    {
        // This check comes before anything else because GetModelType and the compiled getter both
        // dereference ViewModel.
        if (ViewModel is null)
        {
            throw new InvalidOperationException("Vous devez fournir une valeur au paramètre 'ViewModel'.");
        }

        base.OnInitialized();

        var fieldIdentifier = CurrentEditContext.Field(LicenceFieldName);
        var getFieldValueFunc = CompileFunc(ref fieldIdentifier);
        _getValueFuncs.Add(fieldIdentifier, getFieldValueFunc);

        CompileViewModelGetLicenceFunc();
    }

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

    private async void CurrentEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        FieldIdentifier fieldIdentifier = CurrentEditContext.Field(LicenceFieldName);
        MessageStore.Clear(fieldIdentifier);

        ClearErrors();

        OnValidationStart();
        var hasChanges = await ValidateField(fieldIdentifier);
        OnValidationEnd();

        var model = fieldIdentifier.Model;

        if (hasChanges)
        {
            StoreErrors();
            CurrentEditContext.NotifyValidationStateChanged();
            (model as IViewModel<object>)?.StateHasChanged.Invoke();
        }
    }

    private string GetInitialLicence()
        => _getInitialLicenceFunc(ViewModel);

    private void CompileViewModelGetLicenceFunc()
    {
        // Builds viewModel => ((TModel)viewModel.model).<LicenceFieldName>, where TModel comes
        // from GetModelType. Expression.Property throws if either property name is missing, and
        // the lambda can only be built when that property's type is string.
        var viewModelParam = Expression.Parameter(typeof(IViewModel<object>), "viewModel");

        var getAsViewModelModel = Expression.Property(viewModelParam, "model");
        var castedModel = Expression.Convert(getAsViewModelModel, GetModelType());

        var getDateTimeFunc = Expression.Property(castedModel, LicenceFieldName);

        var getLambda = Expression.Lambda<Func<IViewModel<object>, string>>(getDateTimeFunc, viewModelParam);

        _getInitialLicenceFunc = getLambda.Compile();
    }

    private Type GetModelType()
    {
        // Walks up from the runtime type to the nearest type that has generic arguments and takes
        // the first one. For a view model deriving from ViewModelBase<FolderModel> with no generic
        // parameters of its own, the result is FolderModel.
        var viewModelType = ViewModel.GetType();

        while (viewModelType is not null && !viewModelType.GetGenericArguments().Any())
        {
            viewModelType = viewModelType.BaseType;
        };

        if (viewModelType is null)
        {
            throw new InvalidOperationException($"Les ViewModel doivent hériter du type '{typeof(ViewModelBase<>)}'.");
        }

        return viewModelType.GetGenericArguments()[0];
    }

    private async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
    {
        MessageStore.Clear(fieldIdentifier);

        var hasChanges = ClearErrors(fieldIdentifier);

        string currentSelectedLicence = GetFieldValue(ref fieldIdentifier);

        (ViewModel as ICreateFolderViewModel).IsLicenceNotAvailable = false;

        if (string.IsNullOrEmpty(currentSelectedLicence))
        {
            hasChanges = PushError(fieldIdentifier, SelectLicenceError);

            (ViewModel as ICreateFolderViewModel).IsLicenceNotAvailable = true;

            refreshParentComponent();

            return hasChanges;
        }


        try
        {
            // The licence text is parsed as an int, so a non-numeric value such as "abc" throws
            // and lands in the catch below. That catch, like any service failure, pushes
            // ErrorMessage and marks the licence unavailable.
            if (await _saasFolderService.IsMaximumNumberFolderReached(this.PcfCode, int.Parse(currentSelectedLicence)))
            {
                hasChanges = PushError(fieldIdentifier, ErrorMessage);

                (ViewModel as ICreateFolderViewModel).IsLicenceNotAvailable = true;

                refreshParentComponent();
                return hasChanges;
            }
        }
        catch (Exception) 
        {
            hasChanges = PushError(fieldIdentifier, ErrorMessage);

            (ViewModel as ICreateFolderViewModel).IsLicenceNotAvailable = true;

            refreshParentComponent();

            return hasChanges;
        }
        
        refreshParentComponent();

        return hasChanges;
    }

    /// <summary>
    /// Events for other fields are ignored. The model comes from the event's identifier, so
    /// StateHasChanged is invoked only when that model is itself an IViewModel&lt;object&gt;.
    /// </summary>
    private async void CurrentEditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        var model = e.FieldIdentifier.Model;

        var fieldIdentifier = e.FieldIdentifier;
        if (fieldIdentifier.FieldName != LicenceFieldName)
        {
            return;
        }

        MessageStore.Clear(e.FieldIdentifier);
        ClearErrors();

        OnFieldValidationStart(e.FieldIdentifier);
        var hasChanges = await ValidateField(e.FieldIdentifier);
        OnFieldValidationEnd(e.FieldIdentifier);

        if (hasChanges)
        {
            StoreErrors();
            CurrentEditContext.NotifyValidationStateChanged();
            (model as IViewModel<object>)?.StateHasChanged.Invoke();
        }
    }

    public void refreshParentComponent()
    {
        RefreshComponent();
    }
}
