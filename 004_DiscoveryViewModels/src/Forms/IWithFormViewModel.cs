using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.ViewModels.Forms;

/// <summary>
/// A view model whose view holds an EditForm: the view hands it the form's EditContext, and the page
/// that saves asks it to validate the form (field validators included) before saving.
/// </summary>
public interface IWithFormViewModel
{
    EditContext? EditContext { get; set; }

    /// <summary>Validates the form (data annotations and the async field validators); true when valid.</summary>
    Task<bool> ValidateForm();
}
