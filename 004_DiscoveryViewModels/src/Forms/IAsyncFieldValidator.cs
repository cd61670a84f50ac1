using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.ViewModels.Forms;

/// <summary>
/// A field validator whose checks may run asynchronously (e.g. a remote lookup). It registers itself
/// on its EditContext (<see cref="EditContextExtensions.RegisterAsyncValidator"/>) and reports when a
/// whole-form validation or a single-field validation starts and ends, so that
/// <see cref="EditContextExtensions.ValidateAsync"/> can wait for it and the inputs can show a loader.
/// </summary>
public interface IAsyncFieldValidator
{
    event Action ValidationStart;

    event Action ValidationEnd;

    event Action<FieldIdentifier> FieldValidationStart;

    event Action<FieldIdentifier> FieldValidationEnd;
}
