using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.Forms;

/// <summary>
/// Base of the view models that are the model of an EditForm: the view hands over the form's
/// EditContext, and <see cref="ValidateForm"/> runs DataAnnotations and the async field validators.
/// </summary>
public abstract class FormViewModelBase<TModel> : ViewModelBase<TModel>, IWithFormViewModel
    where TModel : class
{
    public EditContext? EditContext { get; set; }

    /// <summary>Without a form (not rendered yet, or read-only view) there is nothing to reject.</summary>
    public virtual async Task<bool> ValidateForm()
    {
        if (EditContext is null)
        {
            return true;
        }

        var isValid = await EditContext.ValidateAsync();
        StateHasChanged();
        return isValid;
    }

    /// <summary>
    /// Lets the validation attributes declared on a model's properties apply to the properties of the
    /// same names on a view model, so the view model can be the form's model (EditForm Model="ViewModel")
    /// while the rules stay on the model. Every property of the model must exist on the view model.
    /// </summary>
    protected static void UseValidationOf<TViewModel, TMetadataModel>()
    {
        ValidationMetadata.Register(typeof(TViewModel), typeof(TMetadataModel));
    }

    private static class ValidationMetadata
    {
        private static readonly HashSet<Type> Registered = new();
        private static readonly object Sync = new();

        public static void Register(Type viewModelType, Type modelType)
        {
            lock (Sync)
            {
                if (!Registered.Add(viewModelType))
                {
                    return;
                }
            }

            TypeDescriptor.AddProviderTransparent(
                new AssociatedMetadataTypeTypeDescriptionProvider(viewModelType, modelType),
                viewModelType);
        }
    }
}
