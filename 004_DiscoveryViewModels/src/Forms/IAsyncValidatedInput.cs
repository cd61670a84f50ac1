using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.ViewModels.Forms;

/// <summary>
/// An input that shows a loading state while an async validator of its EditContext checks one of its
/// fields (see <see cref="EditContextExtensions.RegisterAsyncValidatedInput"/>).
/// </summary>
public interface IAsyncValidatedInput
{
    FieldIdentifier[] FieldIdentifiers { get; }

    bool IsLoading { get; set; }
}
